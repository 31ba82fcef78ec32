using System;
using System.Collections.Generic;
using System.Linq;

// Standard approach here
// Get input arguments, do all input checks and argument processing first. THEN, set up container for output
// var containers. At the end, assign to out arguments.

namespace NorviMex
{
    /// <summary> 
    ///   Vectors of Integer elements.
    /// <para> This file implements vectors of Integer elements in C#. </para>
    /// 
    /// <para> Unlike most matrix or vector libraries, OperationsLibrary provides little functionality for arithmetic operations and their related features, such as dot product, max, min, or abs, etc. OperationsLibrary focuses on data processing functions that enables programming in MatLab-like style. </para>
    /// 
    /// <para> In addition to basic vector functions, this file has a set of methods for indexing, label-based or value-based search, rearranging elements, or concate vectors, etc. Although the file NumVector focuses on processing vectors of integers, most of these features are generalized to general vectors by the master class Vector, and available to any element type. All types can be inputted as variable of type object, through a process known as "cast". Although this comes with a possible risk that we may pass a wrong type in, the corresponding method must be able to check this and throw exception to identify the error. </para>        
    /// </summary>
    /// <remarks> implicit casting is used a lot. This is for code simplification, to avoid excessive type casting. Also, it makes the code reusable to other types.</remarks>
    /// <see cref="Vector{T}"/>
    /// <seealso cref="TextVector"/>
    /// <seealso cref="NumMatrix"/>
    /// <seealso cref="Matrix{T}"/>
    public class NumVector : Vector<int>
    {
        #region constructors
        /// <summary> Constructor provided for an empty vector of unspecified length.
        /// <para> Initializes a vector of zero length. </para>
        /// </summary>
        /// <remarks />
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector() { }

        /// <summary> Initializes a vector of given length with all elements zero.</summary>
        /// <remarks /> 
        /// All elements will be zero.
        ///
        /// <para> The following constructors serve basically as method wrappers, for ease of use and to provide the corresponding methods with specific names, hence meaning, and increase human readability.</para>
        ///
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector(Int32 nLen) : base(nLen) { }

        /// <summary> Initializes a vector by copying another vector. </summary>
        /// <remarks />
        /// This wrapper is typically used to force passing a vector by value rather than by name, a practice to avoid accidentally modified the original arguments
        /// 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumVector(NumVector V) : base(V) { }

        /// <summary> Initializes a vector from an integer array.</summary>
        /// <param name="arr">An integer array, it can be deemed as a C# integer vector.</param>
        /// <remarks />
        ///
        /// <returns>A Vector.</returns>
        /// <example>
        /// <code>
        /// // Create an empty vector.
        /// NumVector Vec1 = new NumVector(); // Vec1 is an empty vector
        /// // Create a vector of 10 elements using its length.
        /// NumVector Vec2 = new NumVector(10);
        /// // Create a vector of 10 elements of value 456.
        /// NumVector Vec3 = NumVector.CreateConstantVector(10, 456);
        /// // Create a vector of 10 random integer elements in [50,150) using random seed 100.
        /// NumVector Vec4 = NumVector.CreateRandomVector(10, 100, 100, 50);
        /// // Create a vector of length 11 starting from 10 with interval 1.
        /// NumVector Vec5 = NumVector.CreateSequenceVector(10, 1, 11);
        /// </code>
        /// </example>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector(int[] arr) : base(arr) { } // relies entirely on Vector-based constructor

        /// <summary> Create an integer vector that starts from the first value, ends with a computed last value from the given chaining interval, including both the first and the last value.</summary>
        /// <param name="StartValue">Start of value in the sequential vector.</param>
        /// <param name="Interval">The difference between two adjacent values in the sequential vector.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumVector(int StartValue, int Interval, int nLen) : base(nLen)
        {
            // Element i is StartValue + Interval * i, so the last value is StartValue + Interval *
            // (nLen - 1). Example: (10, 1, 11) gives 10 through 20. A negative Interval gives a
            // descending sequence.
            for (int i = 0; i < nLen; i++)
            {
                V_in[i] = StartValue + Interval * i;
            }
        }

        /// <summary>Create a vector randomly sampled from a given value range.</summary>
        /// <remarks />
        /// <param name="nRandomRange">Range of value.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumVector(int nLen, Int32 nRandomSeed, Int32 nRandomRange, int StartValue) : base(nLen)
        {
            // A given seed always gives the same sequence, so results are repeatable.
            // Random.Next(n) returns 0..n-1, so elements lie in [StartValue, StartValue +
            // nRandomRange). A range of 0 gives all StartValue, and a negative range throws
            // ArgumentOutOfRangeException. Example: range 100 with start 50 gives values 50 to
            // 149.
            Random rnd = new Random(nRandomSeed);
            for (int i = 0; i < nLen; i++)
            {
                V_in[i] = rnd.Next(nRandomRange) + StartValue;
            }
            return;
        }

        /// <summary>Create a vector randomly sampled from a given value range.</summary>
        /// <remarks />
        /// <param name="vrange">Range of value.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumVector(int nLen, Int32 nRandomSeed, NumValueRange vrange) : base(nLen)
        {
            // UpperLimit is excluded, so values lie in [LowerLimit, UpperLimit). An UpperLimit
            // below LowerLimit makes the range negative and Next throws.
            Random rnd = new Random(nRandomSeed);
            for (int i = 0; i < nLen; i++)
            {
                V_in[i] = vrange.LowerLimit + rnd.Next(vrange.UpperLimit - vrange.LowerLimit);
            }
            return;
        }

        /// <summary>This method returns a vector made of the first element followed by the given elements.</summary>
        /// <param name="FirstElement">The first element.</param>
        /// <param name="Elements">The following elements.</param>
        /// <seealso cref="NumVector()"/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumVector( int FirstElement, params Int32[] Elements)
        {
            int len;
            // A null or empty params array still yields a one-element vector holding FirstElement.
            if (Elements == null || Elements.Length == 0) len = 0; else len = Elements.Length;

            V_in = new int[len + 1];
            V_in[0] = FirstElement;
            for (int i = 0; i < len; i++)
            {
                V_in[i + 1] = Elements[i];
            }
        }

        /// <summary>This method creates an empty vector.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector CreateEmptyVector()
        {
            return new NumVector();
        }

        /// <summary>This method creates a vector of elements of constant value.</summary>
        /// <param name="nLength">Length of the vector.</param>
        /// <param name="ConstantValue">The value. Default to zero</param>
        /// <example>
        /// <code>
        /// NumVector V3 = NumVector.CreateConstantVector(10, 100);
        /// // this vector has 10 elements of value 100
        /// </code>
        /// </example>
        /// <seealso cref="CreateSequenceVector"/>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector CreateConstantVector(int nLength, int ConstantValue = 0)
        {
            NumVector Vout = new NumVector(nLength);
            for (int i = 0; i < nLength; i++)
            {
                Vout[i] = ConstantValue;
            }
            return Vout;
        }


        /// <summary> Create an  vector that starts from the first value, ends with a computed last value from the given chaining interval, including both the first and the last value.</summary>
        /// <param name="StartValue">Start of value in the sequential vector.</param>
        /// <param name="Interval">The difference between two adjacent values in the sequential vector.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector CreateSequenceVector(Int32 StartValue, Int32 Interval, int nLength)
        {
            return new NumVector(StartValue, Interval, nLength);
        }

        /// <summary> Create a randomly sampled vector starting from a given value.</summary>
        /// <remarks />
        /// <param name="nLen">Length of vector.</param>
        /// <param name="nRandomRange">Range of value.</param>
        /// <param name="StartValue">The starting value.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector CreateRandomVector(int nLen, Int32 nRandomSeed, Int32 nRandomRange, int StartValue)
        {
            return new NumVector(nLen, nRandomSeed, nRandomRange, StartValue);
        }

        /// <summary>Create a vector randomly sampled from a given value range.</summary>
        /// <param name="nRandomRange">Range of value.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector CreateRandomVector(int nLen, int nRandomSeed, NumValueRange nRandomRange)
        {
            return new NumVector(nLen, nRandomSeed, nRandomRange);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector CreateVectorWithElements(params int[] Elements)
        {
            // Null and empty both give an empty vector, unlike the params constructor, which
            // always holds at least one element.
            if (Elements == null || Elements.Length == 0)
                return new NumVector();
            NumVector Vec = new NumVector(Elements.Length);
            // Elements are copied one by one, so later changes to the caller's array do not reach
            // the vector.
            for (int i = 0; i < Elements.Length; i++)
                Vec[i] = Elements[i];
            return Vec;
        }
        #endregion


        // Method provided for converting a vector into a formatted string.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatVector(Int32[] arr)
        {
            // Each value is right-aligned in 13 characters with no separator. The longest Int32
            // text, "-2147483648", has 11 characters, so neighbouring values always keep at least
            // two spaces between them. Example: 456 becomes ten spaces followed by "456".
            const int Interval = 13;

            // Null and empty arrays get different fixed labels, so they can be told apart when
            // printed.
            if (arr == null) return "(null vector)";
            else if (arr.Length == 0) return "(empty vector)";

            int nLen = arr.Length;

            string Value;
            string OneValue = "";
            for (int i = 0; i < nLen; i++)
            {
                Value = arr[i].ToString().PadLeft(Interval, ' ');
                OneValue += Value;
            }

            return OneValue;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatVector(NumVector V)
        {
            return FormatVector(V.V_in);
        }

        /// <summary> An overloaded method to convert a vector into a formatted string. </summary>
        /// <remarks>Every element is 13-character long. </remarks>
        /// <returns>A string.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return FormatVector(V_in);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector Clone()
        {
            return new NumVector(V_in);
        }

        #region query methods
        // Methods to turn an array object to a Vector object.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector ArrayToVector(int[] arr)
        {
            // The generic conversion is wrapped again as a NumVector so integer-specific methods
            // stay available on the result.
            Vector<int> Vec = Vector<int>.ArrayToVector(arr);
            return new NumVector(Vec.toArray);
        }
        #endregion

        #region vectorized arithmetics
        // Section for basic math operators

        // *** Addition operations

        // Vector + scalar
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector AddScalarToVector(NumVector Vin, Int32 x)
        {
            // An empty vector throws rather than returning an empty result.
            if (Vin == null || Vin.IsEmpty) throw new Exception("No input vector provided.");
            NumVector Vout = new NumVector(Vin);
            for (int i = 0; i < Vin.nLength; i++)
            {
                Vout[i] = Vout[i] + x;
            }
            return Vout;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector AddScalar(Int32 x)
        {
            return AddScalarToVector(this, x);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector operator +(NumVector Vin, Int32 x)
        {
            return AddScalarToVector(Vin, x);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector AddTwoVectors(NumVector V1, NumVector V2)
        {
            // Both vectors must be non-empty and of equal length; a shorter vector is never
            // stretched to match.
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty) throw new Exception("Invalid vector provided.");
            if (V1.nLength != V2.nLength) throw new Exception("Length mismatch.  The lengths of two vectors are not equal. The elementwise operator cannot be applied.");

            NumVector Vout = new NumVector(V1.nLength);
            for (int i = 0; i < V1.nLength; i++)
            {
                Vout[i] = V1[i] + V2[i];
            }
            return Vout;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector AddVector(NumVector V2)
        {
            return AddTwoVectors(this, V2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector operator +(NumVector V1, NumVector V2)
        {
            return AddTwoVectors(V1, V2);
        }

        // Multiplication
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector MultiplyVectorWithScalar(NumVector Vin, Int32 x)
        {
            if (Vin == null || Vin.IsEmpty) throw new Exception("No input vector provided.");
            NumVector Vout = new NumVector(Vin);
            for (int i = 0; i < Vin.nLength; i++)
            {
                Vout[i] = Vout[i] * x;
            }
            return Vout;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector operator *(NumVector Vin, Int32 x)
        {
            return MultiplyVectorWithScalar(Vin, x);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector MultiplyElementwise(NumVector V1, NumVector V2)
        {
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty) throw new Exception("Invalid vector provided.");
            if (V1.nLength != V2.nLength) throw new Exception("Length mismatch.  The lengths of two vectors are not equal. The elementwise operator cannot be applied.");

            NumVector Vout = new NumVector(V1.nLength);
            for (int i = 0; i < V1.nLength; i++)
            {
                Vout[i] = V1[i] * V2[i];
            }
            return Vout;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public Int32 DotProduct(NumVector V1, NumVector V2) //dot product
        {
            Int32 Prod = 0;
            // Empty vectors throw here, so a dot product of 0 always comes from actual elements.
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty) throw new Exception("Invalid vector provided.");
            if (V1.nLength != V2.nLength) throw new Exception("Length mismatch.  The lengths of two vectors are not equal. The elementwise operator cannot be applied.");

            for (int i = 0; i < V1.nLength; i++)
            {
                Prod += V1[i] * V2[i];
            }
            return Prod;
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public Int32 SumOfAllElements(NumVector Vin)
        {
            if (Vin == null || Vin.IsEmpty) throw new Exception("Invalid vector provided.");
            // Enumerable.Sum on int uses checked arithmetic and throws OverflowException when the
            // total leaves the Int32 range. The loops in AddTwoVectors, MultiplyElementwise and
            // DotProduct use ordinary int arithmetic instead.
            return Vin.V_in.Sum();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Int32 Sum()
        {
            return NumVector.SumOfAllElements(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumMatrix VectorToMatrix(NumVector V, RowColDirection FillOpt, Int32 nRows, Int32 nCols)
        {
            Matrix<int> M = Vector<int>.ToMatrix(V, FillOpt, nRows, nCols);
            return new NumMatrix(M.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix ToMatrix(RowColDirection FillOpt, Int32 nRows, Int32 nCols)
        {
            return VectorToMatrix(this, FillOpt, nRows, nCols);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumMatrix VectorToOneDimMatrix(NumVector V, RowColDirection FillOpt)
        {
            Matrix<int> M = Vector<int>.ToMatrix(V, FillOpt);
            return new NumMatrix(M.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix ToOneDimMatrix(RowColDirection FillOpt)
        {
            return VectorToOneDimMatrix(this, FillOpt);
        }

        #region arrange methods
        // Methods to sort and rearrange a vector

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Sort1(NumVector Vin, out NumVector Vind)
        {
            if (Vin == null || Vin.IsEmpty) throw new Exception("Invalid input vectors provided.");

            // Equal integers are made distinct by adding i * Epsilon / nLength. Because i <
            // nLength, the added amount stays below Epsilon, so the order between different
            // integers never changes, while equal values sort by their original index. Example
            // with Vin = [5, 3, 5]: Frac is about 3.3e-7, the keys are 5, 3 + 3.3e-7 and 5 +
            // 6.7e-7, and Vind comes out [1, 0, 2].
            double[] TempV = new double[Vin.nLength];
            double Epsilon = 0.000001;
            double Frac = Epsilon / Vin.nLength;
            for (int i = 0; i < Vin.nLength; i++)
            {
                TempV[i] = Vin[i] + i * Frac;
            }
            // Vind starts as 0, 1, ..., n-1 and is permuted by QuickSort along with the keys, so
            // afterwards Vind[k] is the original position of the k-th smallest value.
            Vind = new NumVector(0, 1, Vin.nLength);

            Vector<int>.QuickSort(ref TempV, ref Vind.V_in, 0, Vin.nLength - 1);
            // The result is read from Vin in Vind order rather than from the double keys, so the
            // offsets never reach the returned integers.
            NumVector Vout = new NumVector(Vin);
            return SelectElements(Vout, Vind);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector Sort1(out NumVector Vind)
        {
            return Sort1(this, out Vind);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Sort1(NumVector Vin, out NumVector Vind, SortOrder Order)
        {
            NumVector Vres = Sort1(Vin, out Vind);
            if (Order == SortOrder.Descending)
            {
                Vres = Reverse(Vres);
                Vind = Reverse(Vind);
            }
            return Vres;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Sort2(NumVector Vin, out NumVector Vind)
        {
            if (Vin.V_in == null) throw new Exception("Invalid input vectors provided.");

            // These are the same tie-break keys as in Sort1. Every key is distinct, so the order
            // Array.Sort produces does not depend on whether that sort is stable.
            double[] TempV = new double[Vin.nLength];
            double Epsilon = 0.000001;
            double Frac = Epsilon / Vin.nLength;
            for (int i = 0; i < Vin.nLength; i++)
            {
                TempV[i] = Vin[i] + i * Frac;
            }
            Vind = new NumVector(0, 1, Vin.nLength);
            // Array.Sort(keys, items) reorders Vind.V_in in step with TempV, leaving the original
            // positions in ascending value order.
            Array.Sort(TempV, Vind.V_in);
            NumVector Vout = new NumVector(Vin);
            return SelectElements(Vout, Vind);
        }
        #endregion

        #region vector arrange methods
        // Methods to sort and rearrange a vector
        // These are helper functions
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector SelectElements(NumVector V, NumVector Vind)
        {
            // The base result is wrapped in a new NumVector so callers keep the integer-specific
            // methods.
            Vector<int> Res = Vector<int>.Partition(V, Vind);
            return new NumVector(Res.toArray);
        }

        // Type conversion functions, sometimes more straightforward to use
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Partition(NumVector V, NumVector Vind)
        {
            Vector<int> Res = Vector<int>.Partition(V, Vind);
            return new NumVector(Res.toArray);
        }

        // API
        // Used to select or delete rows or columns from a Matrix object
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Obsolete]
        public NumVector Partition(NumVector Vind)
        {
            return SelectElements(this, Vind);
        }

        // Used to select or delete rows or columns from a Matrix object
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector SelectElements(NumVector Vind)
        {
            return SelectElements(this, Vind);
        }

        // Type conversion functions, sometimes more straightforward to use
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector AssignToPartition(NumVector V1, NumVector Vind, NumVector V2)
        {
            Vector<int> Res = Vector<int>.AssignToPartition(V1, Vind, V2);
            return new NumVector(Res.toArray);
        }

        // Type conversion functions, sometimes more straightforward to use
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector AssignToPartition(NumVector V1, NumVector Vind, Int32 x)
        {
            Vector<int> Res = Vector<int>.AssignToPartition(V1, Vind, x);
            return new NumVector(Res.toArray);
        }

        // Type conversion functions, sometimes more straightforward to use
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Reverse(NumVector V)
        {
            Vector<int> Res = Vector<int>.Reverse(V);
            return new NumVector(Res.toArray);
        }

        // API
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector Reverse()
        {
            return Reverse(this);
        }
        #endregion

        #region vector complementing method

        /// <summary>The Mod function.
        /// Mod(N, v) takes each element v_i of v and finds its remainder modulo integer N, and returns the remainders in a vector.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector Mod(NumVector V, int Divisor)
        {
            if (V.V_in == null || V.IsEmpty) throw new Exception("Invalid input vectors provided.");
            NumVector Res = new NumVector(V.nLength);
            // C# % keeps the sign of the dividend, so -7 with divisor 3 gives -1, not 2. A divisor
            // of 0 throws DivideByZeroException.
            for (int i = 0; i < V.nLength; i++) Res[i] = V[i] % Divisor;
            return Res;
        }
        #endregion


        #region vectorized arithmetics
        // Concate vectors.  If vectors have a different type, error will be thrown.

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Append(NumVector V1, NumVector V2)
        {
            Vector<int> Res = Vector<int>.Append(V1, V2);
            return new NumVector(Res.toArray);
        }
        // API
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector AppendVector(NumVector V2)
        {
            return Append(this, V2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector AppendVectors(params NumVector[] VecList)
        {
            // No vectors gives an empty vector. One vector gives a new NumVector built from it,
            // not the argument itself.
            if (VecList == null || VecList.Length == 0) return new NumVector();
            NumVector V = new NumVector(VecList[0]);
            for (int i = 1; i < VecList.Length; i++)
            {
                // Vectors are joined left to right, so the result starts with the elements of
                // VecList[0].
                V = NumVector.Append(V, VecList[i]);
            }
            return V;
        }
        #endregion

        #region search methods


        // Methods checks if one vector is in another
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public void FindIndices(NumVector V1, NumVector V2, out NumVector Vind, out bool V2containsV1)
        {
            Vector<int>.FindIndices(V1, V2, out Vind, out V2containsV1);
        }

        // Methods checks if one vector is in another
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public bool IfV2containsV1(NumVector V1, NumVector V2)
        {
            return Vector<int>.IfV2containsV1(V1, V2);
        }

        // Three sets of functions to unique, replace, and remove elements in a vector

        #region unique

        /// <summary> Return unique elements of a vector.</summary>
        /// <param name="V">Input vector.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Unique(NumVector V)
        {
            if (V == null || V.IsEmpty) throw new Exception("Invalid input vectors provided.");
            IEnumerable<int> Uniq = V.V_in.Distinct();
            return new NumVector(Uniq.ToArray());
        }

        /// <summary>Return unique elements of this vector.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector Unique()
        {
            if (IsEmpty) throw new Exception("Invalid input vectors provided.");
            return NumVector.Unique(this);
        }

        /// <summary>Return unique elements of a vector with the indices of the first occurence they are. See also Unique.</summary>
        /// <param name="Vind">represents the indices, where it returns the index of the first occurance of the unique element.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal NumVector Unique(NumVector Vin, out NumVector Vind)
        {
            if (Vin.V_in == null || Vin.IsEmpty) throw new Exception("Invalid input vectors provided.");
            // The dictionary records values already seen. Only the first position of each value
            // goes to Vind, so the result keeps first-occurrence order. Example: [4, 2, 4, 7, 2]
            // gives Vind [0, 1, 3] and values [4, 2, 7].
            Dictionary<int, bool> M = new Dictionary<int, bool>();
            List<int> Indices = new List<int>();
            for (int i = 0; i < Vin.nLength; i++)
            {
                if (!M.ContainsKey(Vin[i]))
                {
                    Indices.Add(i);
                    M[Vin[i]] = true;
                }
            }
            Vind = new NumVector(Indices.ToArray());
            return NumVector.SelectElements(Vin, Vind);
        }

        /// <summary>Return if all elements in a vector are unique.</summary>
        /// <param name="V">Input vector.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public bool IsUnique(NumVector V)
        {
            if (V == null || V.IsEmpty) throw new Exception("Invalid input vectors provided.");
            Dictionary<int, bool> M = new Dictionary<int, bool>();
            for (int i = 0; i < V.nLength; i++)
            {
                if (!M.ContainsKey(V[i]))
                {
                    M[V[i]] = true;
                }
                else
                {
                    // Returns at the first repeated value without scanning the rest.
                    return false;
                }
            }
            return true;
        }

        /// <summary>Return if all elements of this vector are unique.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsUnique()
        {
            if (IsEmpty) throw new Exception("Invalid input vectors provided.");
            return NumVector.IsUnique(this);
        }
        #endregion

        #region set methods
        // Set method union, intersection, and set difference
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Union(NumVector V1, NumVector V2)
        {
            Vector<int> U = Vector<int>.Union(V1, V2);
            // A null array from the base set operation becomes an empty NumVector, so callers
            // never receive a null-backed result.
            if (U.toArray == null) return new NumVector();
            return new NumVector(U.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector Intersection(NumVector V1, NumVector V2)
        {
            Vector<int> U = Vector<int>.Intersection(V1, V2);
            if (U.toArray == null) return new NumVector();
            return new NumVector(U.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector SetDifference(NumVector V1, NumVector V2)
        {
            Vector<int> U = Vector<int>.SetDifference(V1, V2);
            if (U.toArray == null) return new NumVector();
            return new NumVector(U.toArray);
        }
        #endregion

        #region Checking multiple values against multiple sets
        // returns whether all values are found in their corresponding input sets.
        // This method checks multiple values against multiple value sets, each same column. 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool IfValuesFoundInSets(NumVector Vals, NumVector[] Sets, int NullReplacement = 0)
        {


            if (Vals == null || Vals.IsEmpty) throw new Exception("Input is invalid.");
            if (Sets == null || Sets.Length < 1) throw new Exception("Input is invalid.");

            // Vals[i] is checked only against Sets[i], so the two counts must agree.
            if (Sets.Length != Vals.nLength)
                throw new Exception("The lengths of value vector and value sets must be the same. The procedure cannot continue.");

            for (int i = 0; i < Vals.nLength; i++)
            {
                #region
                // Function 1: check if V1[i] is found in V2i
                bool IfFound = IfValueFoundInSet(Vals[i], Sets[i], NullReplacement);
                // The check stops at the first value not found. Each pair follows the
                // IfValueFoundInSet rules, including the wildcard first element.
                if (!IfFound) return false;
                #endregion
            }
            return true;
        }
        #endregion

        #region vectorized type-specific calculations

        // Method to perform vectorized math calculations. 
        // Vector -> Vector
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector OperationOnElements(NumVector Vin, OperationOnScalar<int> MathOpr)
        {
            if (Vin == null || Vin.IsEmpty) throw new Exception("Input is an invalid vector.");

            NumVector Vout = new NumVector(Vin.nLength);
            for (int i = 0; i < Vin.nLength; i++)
            {
                // MathOpr is called once per element in index order, and its results fill a new
                // vector.
                Vout[i] = MathOpr(Vin[i]);
            }
            return Vout;
        }
        #endregion


        #region value check methods

        /// <summary>Returns if a value is found in a set.</summary>
        /// <param name="Set"> A set of values. NullReplacement can be included in the set.</param>      
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public bool IfValueFoundInSet(Int32 Val, NumVector Set, Int32 NullReplacement = 0)
        {
            // A null or empty set never matches anything, not even through the wildcard rule.
            if (Set == null || Set.IsEmpty) return false;
            // A set whose first element equals NullReplacement acts as a wildcard and accepts any
            // value. NullReplacement in a later position only matches itself.
            if (Set[0] == NullReplacement) return true;
            for (int i = 0; i < Set.nLength; i++)
                if (Set[i] == Val) return true;
            return false;
        }
        #endregion

        #region vector value-based search methods

        /// <summary>A generalized value-based search.</summary>
        /// <param name="comp">Comparison option.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public void FindElements(NumVector Vin, ComparisonOption comp, Int32 SearchValue, out NumVector Vind, out NumVector Vval, out bool IfFound)
        {
            if (Vin == null || Vin.IsEmpty) throw new Exception("Search failed. No input vector provided.");
            // IfFound stays false unless at least one element passes. Vind and Vval are parallel,
            // with Vval[k] equal to Vin[Vind[k]], and both are empty vectors, never null, when
            // nothing matches.
            IfFound = false;

            List<int> Vind0 = new List<int>();
            List<int> Vval0 = new List<int>();

            switch (comp)
            {
                #region
                case ComparisonOption.Equal:
                    for (int i = 0; i < Vin.nLength; i++)
                    {
                        if (Vin[i] == SearchValue)
                        {
                            Vind0.Add(i);
                            Vval0.Add(Vin[i]);
                        }
                    }
                    break;
                case ComparisonOption.NotEqual:
                    for (int i = 0; i < Vin.nLength; i++)
                    {
                        if (Vin[i] != SearchValue)
                        {
                            Vind0.Add(i);
                            Vval0.Add(Vin[i]);
                        }
                    }
                    break;
                case ComparisonOption.Larger:
                    for (int i = 0; i < Vin.nLength; i++)
                    {
                        if (Vin[i] > SearchValue)
                        {
                            Vind0.Add(i);
                            Vval0.Add(Vin[i]);
                        }
                    }
                    break;
                case ComparisonOption.Smaller:
                    for (int i = 0; i < Vin.nLength; i++)
                    {
                        if (Vin[i] < SearchValue)
                        {
                            Vind0.Add(i);
                            Vval0.Add(Vin[i]);
                        }
                    }
                    break;
                case ComparisonOption.LargerOrEqual:
                    for (int i = 0; i < Vin.nLength; i++)
                    {
                        if (Vin[i] >= SearchValue)
                        {
                            Vind0.Add(i);
                            Vval0.Add(Vin[i]);
                        }
                    }
                    break;
                case ComparisonOption.SmallerOrEqual:
                    for (int i = 0; i < Vin.nLength; i++)
                    {
                        if (Vin[i] <= SearchValue)
                        {
                            Vind0.Add(i);
                            Vval0.Add(Vin[i]);
                        }
                    }
                    break;            
                default:
                    // An unknown ComparisonOption throws before any output is assigned.
                    throw new Exception("Invalid input for code option.");
                #endregion
            }

            if (Vind0.Count() > 0)
            {
                IfFound = true;
                Vind = new NumVector(Vind0.ToArray());
                Vval = new NumVector(Vval0.ToArray());
                return;
            }
            else
            {
                Vind = new NumVector();
                Vval = new NumVector();
            }
        }
        #endregion

        #region
        // This method creates a matrix of element-wise comparison result and returns all matched pairs of vector, non-zero elements in another vector.
        // V1 is input, V2 is pattern, such as base pattern
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public void CompareElements(NumVector V1, NumVector V2, ComparisonOption comp, out NumVector Vres, out NumVector MatchedInd)
        {
            if (V1.V_in == null || V2.V_in == null || V1.IsEmpty || V2.IsEmpty) throw new Exception("No input vectors provided.");
            // Positions are compared pairwise, so the lengths must agree.
            if (V1.nLength != V2.nLength) throw new Exception("The lengths and types of vector must be the same for comparison.");

            // Vres is a 0/1 mask over every position, and MatchedInd lists the positions holding 1
            // in ascending order. Example: V1 [1, 5, 3] and V2 [2, 5, 1] with Larger give Vres [0,
            // 0, 1] and MatchedInd [2].
            Vres = new NumVector(V1.nLength);
            List<int> v0 = new List<int>();

            switch (comp)
            {
                case ComparisonOption.Equal:
                    for (int i = 0; i < V1.nLength; i++)
                    {
                        if (V1[i] == V2[i])
                        {
                            Vres[i] = 1;
                            v0.Add(i);
                        }
                        else
                        {
                            Vres[i] = 0;
                        }
                    }
                    break;
                case ComparisonOption.NotEqual:
                    for (int i = 0; i < V1.nLength; i++)
                    {
                        if (V1[i] != V2[i])
                        {
                            Vres[i] = 1;
                            v0.Add(i);
                        }
                        else
                        {
                            Vres[i] = 0;
                        }
                    }
                    break;
                case ComparisonOption.Larger:
                    for (int i = 0; i < V1.nLength; i++)
                    {
                        if (V1[i] > V2[i])
                        {
                            Vres[i] = 1;
                            v0.Add(i);
                        }
                        else
                        {
                            Vres[i] = 0;
                        }
                    }
                    break;
                case ComparisonOption.Smaller:
                    for (int i = 0; i < V1.nLength; i++)
                    {
                        if (V1[i] < V2[i])
                        {
                            Vres[i] = 1;
                            v0.Add(i);
                        }
                        else
                        {
                            Vres[i] = 0;
                        }
                    }
                    break;
                case ComparisonOption.LargerOrEqual:
                    for (int i = 0; i < V1.nLength; i++)
                    {
                        if (V1[i] >= V2[i])
                        {
                            Vres[i] = 1;
                            v0.Add(i);
                        }
                        else
                        {
                            Vres[i] = 0;
                        }
                    }
                    break;
                case ComparisonOption.SmallerOrEqual:
                    for (int i = 0; i < V1.nLength; i++)
                    {
                        if (V1[i] <= V2[i])
                        {
                            Vres[i] = 1;
                            v0.Add(i);
                        }
                        else
                        {
                            Vres[i] = 0;
                        }
                    }
                    break;
                default:
                    throw new Exception("Invalid input for code option.");
            }
            if (v0.Count() > 0)
            {
                MatchedInd = new NumVector(v0.ToArray());
                return;
            }
            else
                MatchedInd = new NumVector();
        }
        #endregion

        // Returns a vector with all element in V1 object and excluded from those in Vind
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static public NumVector ExcludeElements(NumVector V, NumVector Vind)
        {
            if (V.V_in == null) throw new Exception("No input object provided.");
            // A null index array returns the same V instance, not a new vector.
            if (Vind.V_in == null) return V; // no need to remove anything. Not invalid.

            List<int> V_rem = new List<int>();// no duplicate remover included.
            // Duplicates are removed and the indices sorted ascending, so a single forward pass
            // can skip each excluded position once. An allocated but empty Vind reaches Unique,
            // which throws.
            Vind = Unique(Vind); // Vind must be ordered, so first order...
            Vind = Sort1(Vind, out NumVector Vind0); // Also get a strict order from it.
            // j points at the next index to exclude. V[i] is kept while i is below it, and indices
            // at or beyond V.nLength never match, so they are ignored. Example: V of length 5 with
            // Vind [3, 1, 3] becomes [1, 3], and positions 0, 2 and 4 are kept.
            int j = 0;
            try
            {
                for (int i = 0; i < V.nLength; i++)
                {
                    if (j >= Vind.nLength || i < Vind[j])
                    {
                        V_rem.Add(V[i]);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure inside the pass is rethrown as a plain Exception carrying only the
                // original message; the original exception is not attached as an inner exception.
                throw new Exception("Exclude elements failed due to bugs. Program message: " + e.Message + " Please correct the bug and try again.");
            }

            // When every element is excluded, the result is an empty vector, not null.
            if (V_rem.Count() > 0)
            {
                return new NumVector(V_rem.ToArray());
            }
            return new NumVector();
        }

        /// <summary>This method considers an element in V1 equal to the corresponding element in V2, if the latter is JokerValue</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool Match(NumVector V1, NumVector V2, bool JokerMatchesAllValues, Int32 JokerValue = 0)
        {
            if (V1.V_in == null || V2.V_in == null) throw new Exception("Invalid input vector provided.");
            if (V1.nLength != V2.nLength) throw new Exception("Length mismatch. The condition matrix and the data matrix do not have the same length in rows.");
            // With JokerMatchesAllValues, a JokerValue in V2 accepts any V1 value at that
            // position; a JokerValue in V1 gets no such treatment. Without the flag, the vectors
            // must be equal element by element and JokerValue is ignored.
            if (JokerMatchesAllValues)
            {
                for (int i = 0; i < V1.nLength; i++)
                    if (V2[i] != JokerValue && V1[i] != V2[i]) return false; // return when found an imperfect match.
            }
            else
            {
                for (int i = 0; i < V1.nLength; i++)
                    if (V1[i] != V2[i]) return false; // return when found an imperfect match.

            }
            return true;
        }

        #endregion

        #region iterative control
        /// <summary>
        /// Odometer-style counter. Position k runs from 0 to VcounterLimits[k] inclusive, the last
        /// position changes fastest, and positions whose limit is 0 never change. Example with
        /// limits [1, 2]: [0,0], [0,1], [0,2], [1,0], [1,1], [1,2], and IfLimitAchieved turns true
        /// on [1,2].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]        
        static public void IncrementMDCounter(ref NumVector Vcounter, NumVector VcounterLimits, out bool IfLimitAchieved)         
        {            
            if (VcounterLimits == null || VcounterLimits.IsEmpty) throw new Exception("Invalid input vector provided.");

            // A missing or empty counter is started at all zeros without incrementing, so the
            // first call yields the starting state [0, ..., 0].
            if (Vcounter == null || Vcounter.IsEmpty)
            {
                Vcounter = new NumVector(VcounterLimits.nLength);
                IfLimitAchieved = false;
                return;
            }
            else if (Vcounter.nLength != VcounterLimits.nLength)
            {
                throw new VectorLengthException();
            }

            for (int k = 0; k < VcounterLimits.nLength; k++)
            {
                // Every digit must already lie in 0..limit; a counter out of range throws instead
                // of being clamped.
                if (Vcounter[k] > VcounterLimits[k] || Vcounter[k] < 0 || VcounterLimits[k] < 0) throw new Exception("Invalid range found in vector for the current iteration state.");
            }

            int i = VcounterLimits.nLength - 1;
            // Used to find the right shift position. 
            bool Found = false;
            // The scan runs from the last position toward the first. A digit at its limit is reset
            // to 0 and the carry moves one position left.
            while (i >= 0 && Found == false)
            {
                if (VcounterLimits[i] == 0)
                {
                    i--;
                    continue; // skip
                }
                else if (Vcounter[i] < VcounterLimits[i])
                {
                    // Incrementing a single digit ends the carry, so positions to its left keep
                    // their values.
                    Vcounter[i]++;
                    Found = true; //Once found one, stop checking upper digits.
                }
                else // if no upper digit can be moved
                {
                    Vcounter[i] = 0;
                    i--; // lower digit
                }
            }
            
            // The limit counts as reached only when every digit equals its limit. Calling again
            // from that state resets every digit to 0, and the flag turns false again unless all
            // limits are 0.
            IfLimitAchieved = true;
            for (int k = 0; k < VcounterLimits.nLength; k++)
            {
                if (Vcounter[k] < VcounterLimits[k]) IfLimitAchieved = false;
            }
        }

        #endregion


        #region map
        // These methods map each element value to the indices where it occurs.

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal Dictionary<Int32, List<Int32>> VectorToDictionaryList(NumVector V)
        {
            // this function returns a map from each value to the indices where it occurs.

            if (V.V_in == null || V.IsEmpty) throw new Exception("Invalid input vector provided.");

            // Each value maps to its positions in ascending order. Example: [5, 3, 5] gives {5:
            // [0, 2], 3: [1]}.
            Dictionary<int, List<int>> Map = new Dictionary<int, List<int>>();
            for (int i = 0; i < V.nLength; i++)
            {
                if (!Map.ContainsKey(V[i]))
                {
                    Map.Add(V[i], new List<int> { i });
                }
                else
                {
                    Map[V[i]].Add(i);
                }
            }
            return Map;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal Dictionary<Int32, NumVector> VectorToDictionaryVec(NumVector V)
        {
            Dictionary<int, List<int>> Mlist = VectorToDictionaryList(V);
            Dictionary<int, NumVector> M = new Dictionary<int, NumVector>();
            foreach (int key in Mlist.Keys)
            {
                M[key] = new NumVector(Mlist[key].ToArray());
            }
            return M;
        }

        /// <summary>API of MapRows</summary>
        /// <param name="V"> Input base data matrix or a vector of element labels</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal Dictionary<Int32, NumVector> RowMap(NumVector V)
        {
            return NumVector.VectorToDictionaryVec(V);
        }

        #endregion

        #region
        // improved tranform, now with only row numbers, and no indices.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal NumVector[] MatchedBaseRowsPerCondition(NumVector[] MatchedCondRowsPerBase)
        {
            // This inverts a list of row numbers. Input entry i lists values k, and output entry k
            // lists every i whose entry contains k, in ascending i. Example: [[0, 2], [2]] gives
            // [[0], [], [0, 1]].
            if (MatchedCondRowsPerBase == null || MatchedCondRowsPerBase.Length < 1) throw new Exception("No Input provided.");
            // Record all element values, among all vectors, find the maximum, and create the corresponding container for all non-zero values
            int MaxVa = 0;
            // The output has MaxVa + 1 entries so each value can index it directly. Values must be
            // non-negative, because a negative one indexes the array out of range and throws.
            // MaxVa starts at 0, so the result has at least one entry even when all inputs are
            // empty.
            for (int i = 0; i < MatchedCondRowsPerBase.Length; i++)
                for (int j = 0; j < MatchedCondRowsPerBase[i].nLength; j++)
                    MaxVa = Math.Max(MaxVa, MatchedCondRowsPerBase[i][j]);

            List<int>[] MatchedBaseRerMatchedCondRow = new List<int>[MaxVa + 1];
            for (int i = 0; i < MatchedCondRowsPerBase.Length; i++)
            {
                for (int j = 0; j < MatchedCondRowsPerBase[i].nLength; j++)
                {
                    int k = MatchedCondRowsPerBase[i][j];
                    if (MatchedBaseRerMatchedCondRow[k] == null)
                    {
                        MatchedBaseRerMatchedCondRow[k] = new List<int>();
                    }
                    // A value repeated inside one input entry adds that i twice.
                    MatchedBaseRerMatchedCondRow[k].Add(i);
                }
            }

            // Values that never occur get an empty vector, never null, so callers can read nLength
            // on every entry.
            NumVector[] Vec = new NumVector[MaxVa + 1];
            for (int i = 0; i < Vec.Length; i++)
            {
                if (MatchedBaseRerMatchedCondRow[i] != null && MatchedBaseRerMatchedCondRow[i].Count > 0)
                {
                    Vec[i] = new NumVector(MatchedBaseRerMatchedCondRow[i].ToArray());
                }
                else
                {
                    Vec[i] = new NumVector();
                }
            }
            return Vec;
        }
        #endregion

        #region string and vector
        /// <summary>Converts a vector of numbers into a vector of text for printing.</summary>
        /// <param name="NullReplacement">An integer value that is considered a null value. This value will replace null value.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal TextVector ToStringVector(NumVector V, Dictionary<Int32, string> DicNumToStr, Int32 NullReplacement = 0)
        {
            // If DicNumToStr is null, this method throws exception.
            if (V.V_in == null) throw new Exception("No Numeric Input provided.");
            // The lookup must contain key 1 even when no element has that value; a missing key 1
            // is rejected before any conversion.
            if (DicNumToStr == null || !DicNumToStr.ContainsKey(1)) throw new Exception("Invalid Lookup Dictionary Input.");

            TextVector S = new TextVector(V.nLength);
            for (int i = 0; i < V.nLength; i++)
            {
                // NullReplacement is tested before the lookup, so it needs no dictionary entry and
                // always becomes a null string, even if the dictionary maps it.
                if (V[i] == NullReplacement)
                {
                    S[i] = null;
                    continue;
                }
                else if (DicNumToStr.ContainsKey(V[i]))
                {
                    S[i] = DicNumToStr[V[i]];
                }
                else
                {
                    // One unmapped value fails the whole conversion; no partial TextVector is
                    // returned.
                    throw new Exception("Given number not found in the lookup. ");
                }
            }
            return S;
        }
        /// <summary>Converts a vector of numbers into a vector of text for printing.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal TextVector ToStringVector(NumVector V)
        {
            // Unlike the lookup overload, an empty input returns an empty TextVector instead of
            // throwing. Each value is written with int.ToString().
            if (V.IsEmpty) return new TextVector();

            TextVector S = new TextVector(V.nLength);
            for (int i = 0; i < V.nLength; i++)
            {
                S[i] = V[i].ToString();
            }
            return S;
        }
        #endregion

        #region Index Check
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool CheckAllIndices(NumVector Vindices, int HigherLimit, int LowerLimit = 0)
        {
            if (Vindices == null || Vindices.IsEmpty) throw new Exception("No input provided.");
            for (int i = 0; i < Vindices.nLength; i++)
            {
                // Both limits are inclusive, so for a vector of length n, pass n - 1 as
                // HigherLimit. Returns false at the first index outside the range.
                if (Vindices[i] < LowerLimit || Vindices[i] > HigherLimit) return false;
            }
            return true;
        }
        #endregion
    }
}
