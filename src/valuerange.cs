/*
 * Holds a read-only pair of comparable limits, which only code in the same assembly can create.
 */
using System;

namespace NorviMex
{
    public class ValueRange<T> where T : IComparable<T>
    {
        T _lowerlimit;
        T _upperlimit;
        
        /// <summary>
        /// Leaves both limits at default(T), for example 0 for int.
        /// </summary>
        internal ValueRange()
        {
        }

        internal ValueRange(T lowlimit, T uplimit)
        {
            // Equal limits pass, so 5..5 is a valid range.
            if(lowlimit.CompareTo(uplimit) > 0)
            {
                throw new Exception($"Error: Upper limit is lower than the lower (inappropriate pattern)");
            }
            _lowerlimit = lowlimit;
            _upperlimit = uplimit;
        }
        
        public T LowerLimit => _lowerlimit;

        public T UpperLimit => _upperlimit;
    }
}
