using System;

namespace NorviMex
{
    /// <summary>
    /// Decimal values range limits
    /// </summary>
    public class KeyValueRange : ValueRange<double> 
    {
        /// <summary>
		/// Creates a value range 
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal KeyValueRange() { }

        /// <summary>
        /// Creates a value range specifying expected upper and lower limits
        /// </summary>
        /// <param name="lowlimit">Lower limit</param>
        /// <param name="uplimit">Upper limit</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal KeyValueRange(double lowlimit, double uplimit) : base(lowlimit, uplimit) { }

        /// <summary>
		/// Creates a value range 
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static KeyValueRange CreateRange(double LowerLimit, double UpperLimit)
        {
            // No ordering check is made here: the limits are passed to the base range exactly as
            // given, so a lower limit above the upper limit is not rejected at this point.
            return new KeyValueRange(LowerLimit, UpperLimit);
        }
    }

    /// <summary>
    /// Integer values range limits
    /// </summary>
    public class NumValueRange : ValueRange<int>
    {
        /// <summary>
		/// Creates a value range 
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumValueRange() { }

        /// <summary>
        /// Creates a value range specifying expected upper and lower limits
        /// </summary>
        /// <param name="lowlimit">Lower limit</param>
        /// <param name="uplimit">Upper limit</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumValueRange(int lowlimit, int uplimit) : base(lowlimit, uplimit) { }

        /// <summary>
        /// Public entry point for whole-number ranges, since both constructors are internal and
        /// code outside this assembly cannot call them directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumValueRange CreateRange(int LowerLimit, int UpperLimit)
        {
            // The limits are handed to the base range unchanged and in the order given, so
            // CreateRange(10, 5) keeps 10 as the lower limit and 5 as the upper limit.
            return new NumValueRange(LowerLimit, UpperLimit);
        }
    }
}
