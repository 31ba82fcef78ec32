/*
 * Generic one-dimensional container around a T array, with static helpers for converting to
 * matrices, selecting and assigning by index vectors, concatenation, set operations, searching,
 * sorting and shuffling. Every constructor runs HelpCalcs.CheckLicense before filling V_in, and
 * the copying constructors clone their source so a new vector never shares storage with its input.
 * Most static helpers build and return a new vector rather than changing their arguments. The
 * exceptions are QuickSort, which rearranges the arrays it is given, and SwapElements,
 * SwapVectorElements and MixVectorElements, which change a vector in place. Index results come
 * back as NumVector, and several methods hash elements in a Dictionary, so T's equality and hash
 * code decide what counts as a duplicate.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using LogicNP.CryptoLicensing;
using NorviMex;

namespace NorviMex
{
    /// <summary>
    /// An empty vector is a zero-length backing array; every constructor assigns V_in, so none of
    /// them leaves it null.
    /// </summary>
    public class Vector<T>
    {
        /// <summary>
        /// Backing array, internal so the static helpers can read and clone it directly; nLength
        /// and IsEmpty also treat a null array as empty.
        /// </summary>
        internal T[] V_in;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Vector ()
        {
            HelpCalcs.CheckLicense(true, false);
            V_in = new T[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Vector (int nLen)
        {
            HelpCalcs.CheckLicense(true, false);
            // Only a negative length is rejected; a length of 0 passes and yields an empty vector,
            // the same as the parameterless constructor.
            if (nLen < 0)
            {
                throw new Exception("Vector: Can not initialize vector with zero length.");
            }
            V_in = new T[nLen];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Vector (T[] arr)
        {
            HelpCalcs.CheckLicense(true, false);
            // Null and empty input both end as a fresh zero-length array, so V_in is not null
            // after construction.
            if (arr == null || arr.Length == 0)
            {
                V_in = new T[0];
                return;
            }
            // Clone makes a shallow copy: later writes to arr don't reach the vector, though
            // reference-type elements are still shared.
            V_in = (T[])arr.Clone ();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Vector (Vector<T> V)
        {
            HelpCalcs.CheckLicense(true, false);
            // A null or empty source gives an empty vector; otherwise the source's backing array
            // is cloned so the two vectors can be changed independently.
            if (V == null || V.IsEmpty)
            {
                V_in = new T[0];
                return;
            }
            V_in = (T[])V.V_in.Clone ();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Vector (T FirstElement, params T[] Elements)
        {
            HelpCalcs.CheckLicense(true, false);
            int nLen;
            // A null or empty params array still gives a vector of length 1 holding only
            // FirstElement; for example (5, 6, 7) gives [5, 6, 7] and (5) gives [5].
            if (Elements == null || Elements.Length == 0)
            {
                nLen = 0;
            }
            else
            {
                nLen = Elements.Length;
            }
            V_in = new T[1 + nLen];
            V_in[0] = FirstElement;
            for (int i = 0; i < nLen; i++)
            {
                V_in[i + 1] = Elements[i];
            }
        }

        /// <summary>
        /// Reads and writes V_in directly with no checks of its own, so an out-of-range Ind throws
        /// the array's IndexOutOfRangeException.
        /// </summary>
        public T this [int Ind]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return V_in[Ind]; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { V_in[Ind] = value; }
        }

        public int nLength
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Guards against a null V_in, which the constructors don't produce but code with
                // access to the internal field could set.
                if (V_in != null)
                {
                    return V_in.Length;
                }
                return 0;
            }
        }

        public T[] toArray
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the backing array itself, not a copy, so writing into the returned array
                // changes this vector.
                return V_in;
            }
        }

        public bool IsEmpty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this == null || V_in == null || V_in.Length == 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary> 
        /// <remarks>
        /// Converts vector to matrix. As if all elements are ordered by rows or columns
        /// </remarks>
        /// </summary>
        /// <param name="V"> -vector </param>
        /// <param name="FillOpt"> - result matrix is filled row by row or column by column </param>
        /// <param name="nRows"> - number of rows in resulting matrix </param>
        /// <param name="nCols"> - number of columns in resulting matrix </param>
        /// <returns> - matrix </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Matrix<T> ToMatrix (Vector<T> V, RowColDirection FillOpt, int nRows, int nCols)
        {
            if (V == null) {
                throw new Exception("Vector is null.");
            }
            // An empty vector returns an empty matrix before the row and column counts are
            // checked, so invalid sizes pass unnoticed in that case.
            if (V.IsEmpty) {
                return new Matrix<T>();
            }
            if (nRows < 1 || nCols < 1) {
                throw new Exception("Number of rows and columns in the matrix should be more than zero.");
            }
            Matrix<T> outM = new Matrix<T>(nRows, nCols);
            int nLen = V.nLength;
            switch (FillOpt) {
                case (RowColDirection.RowByRow):
                    for (int i = 0; i < nRows; i++) {
                        for (int j = 0; j < nCols; j++) {
                            // k is the cell's position in row-major order, and k % nLen wraps
                            // around when the matrix has more cells than the vector, reusing
                            // elements from the start. For V = [a, b, c] and a 2 by 2 matrix, k
                            // runs 0 to 3 and the rows become [a, b] and [c, a].
                            int k = i * nCols + j;
                            outM[i, j] = V[k % nLen];
                        }
                    }
                    break;
                case (RowColDirection.ColByCol):
                    for (int j = 0; j < nCols; j++) {
                        for (int i = 0; i < nRows; i++) {
                            // Column-major position: with V = [a, b, c] and 2 by 2, column 0 takes
                            // k = 0, 1 (a, b) and column 1 takes k = 2, 3 (c, a). When nRows*nCols
                            // is smaller than the vector, the trailing elements go unused.
                            int k = j * nRows + i;
                            outM[i, j] = V[k % nLen];
                        }
                    }
                    break;
                default:
                    throw new Exception("Fill method is invalid.");
            }
            return outM;
        }

        /// <summary> 
        /// <remarks>
        /// Converts vector to matrix 1 by n or n by 1.
        /// </remarks>
        /// </summary>
        /// <param name="V"> -vector </param>
        /// <param name="FillOpt"> - result matrix is filled row by row or column by column. Vector length defines matrix size. </param>
        /// <returns> - matrix </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Matrix<T> ToMatrix (Vector<T> V, RowColDirection FillOpt)
        {
            if (V == null) {
                throw new Exception("Vector is null.");
            }
            if (V.IsEmpty) {
                return new Matrix<T>();
            }
            int nLen = V.nLength;
            Matrix<T> outM;
            switch (FillOpt) {
                case (RowColDirection.RowByRow):
                    // RowByRow gives a single 1 by n row and ColByCol a single n by 1 column; both
                    // copy the elements in order, with no wrapping.
                    outM = new Matrix<T>(1, nLen);
                    for (int j = 0; j < nLen; j++) {
                        outM[0, j] = V[j];
                    }
                    break;
                case (RowColDirection.ColByCol):
                    outM = new Matrix<T>(nLen, 1);
                    for (int i = 0; i < nLen; i++) {
                        outM[i, 0] = V[i];
                    }
                    break;
                default:
                    throw new Exception("Fill method is invalid.");
            }
            return outM;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Partition (Vector<T> V, NumVector Vind)
        {
            // An empty source throws here, while an empty index vector returns an empty result.
            if (V == null || V.IsEmpty) {
                throw new Exception("Data is null.");
            }
            if (Vind == null || Vind.IsEmpty) {
                return new Vector<T>();
            }
            // The result has one element per index, so indices may repeat or come in any order: V
            // = [a, b, c] with Vind = [2, 0, 2] gives [c, a, c].
            Vector<T> outV = new Vector<T>(Vind.nLength);
            // Any failure inside the loop, such as an index outside V, is rethrown as a general
            // Exception carrying the original message.
            try {
                for (int i = 0; i < Vind.nLength; i++) {
                    outV[i] = V[Vind[i]];
                }
            }
            catch (Exception ex) {
                throw new Exception("Index numbers are out of range... Error message: " + ex.Message + ".");
            }
            return outV;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> AssignToPartition (Vector<T> V1, NumVector Vind, Vector<T> V2)
        {
            if (V1.V_in == null || V2.V_in == null || Vind.V_in == null) {
                throw new Exception("Arguments is null of empty.");
            }
            // V2[i] goes to position Vind[i], so Vind and V2 must have the same length, and Vind
            // cannot be longer than V1.
            if (Vind.nLength != V2.nLength || Vind.nLength > V1.nLength) {
                throw new Exception("Indices vector has wrong size or starget vector is too small.");
            }
            // Every index is range-checked up front, before any element is written, so a bad index
            // leaves nothing half assigned.
            if (Vind.V_in.Min () < 0 || Vind.V_in.Max () >= V1.nLength) {
                throw new Exception("Can not set values... Indices vector conatins negative indices of is too large.");
            }
            // Duplicate indices are rejected, since two values aimed at one slot would leave only
            // the later one.
            if (!NumVector.IsUnique (Vind)) {
                throw new Exception("Can not set values of target vector because indicies have dublicates.");
            }
            // Works on a copy of V1, so the caller's vector is unchanged. Example: V1 = [a, b, c,
            // d], Vind = [3, 1] and V2 = [x, y] give [a, y, c, x].
            Vector<T> outV = new Vector<T>(V1);
            for (int i = 0; i < Vind.nLength; i++) {
                outV[Vind[i]] = V2[i];
            }
            return outV;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> AssignToPartition (Vector<T> V, NumVector Vind, T x)
        {
            if (V.V_in == null || Vind.V_in == null) {
                throw new Exception("Arguments are null.");
            }
            if (Vind.V_in.Min () < 0 || Vind.V_in.Max () >= V.nLength) {
                throw new Exception("Invalid vector of indices.");
            }
            if (!NumVector.IsUnique (Vind)) {
                throw new Exception("Can not set values of target vector because indicies have dublicates.");
            }
            // Every listed position of the copy is set to the same value x: V = [a, b, c] with
            // Vind = [0, 2] gives [x, b, x].
            Vector<T> outV = new Vector<T>(V);
            for (int i = 0; i < Vind.nLength; i++) {
                outV[Vind[i]] = x;
            }
            return outV;
        }

        /// <summary>
        /// Sorts vArray[inLow..inHi] into ascending order in place and applies every swap to IndArr
        /// too. If IndArr starts as 0, 1, 2, ..., it ends up recording where each sorted value came
        /// from. Both bounds are inclusive and must be valid indices into both arrays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void QuickSort (ref double[] vArray, ref int[] IndArr, int inLow, int inHi)
        {
            int lo = inLow;
            int hi = inHi;
            // The pivot value is copied from the middle position before partitioning, so later
            // swaps don't change it.
            double mid = vArray[(inLow + inHi) / 2];
            while (lo <= hi) {
                // The lo < inHi and hi > inLow guards keep both scans inside the range.
                while (vArray[lo] < mid && lo < inHi) {
                    lo++;
                }
                while (mid < vArray[hi] && hi > inLow) {
                    hi--;
                }
                // Elements equal to the pivot are swapped too, and both pointers step past the
                // swapped pair, so the loop ends once lo passes hi.
                if (lo <= hi) {
                    double arrVal = vArray[lo];
                    int indVal = IndArr[lo];
                    vArray[lo] = vArray[hi];
                    IndArr[lo] = IndArr[hi];
                    vArray[hi] = arrVal;
                    IndArr[hi] = indVal;
                    lo++;
                    hi--;
                }
            }
            // After partitioning, inLow..hi holds values no larger than the pivot and lo..inHi
            // values no smaller; each side is sorted recursively only if it has more than one
            // element. Example: [3, 1, 2] with IndArr [0, 1, 2] ends as [1, 2, 3] with IndArr [1,
            // 2, 0].
            if (inLow < hi) {
                QuickSort (ref vArray, ref IndArr, inLow, hi);
            }
            if (lo < inHi) {
                QuickSort (ref vArray, ref IndArr, lo, inHi);
            }
        }

        /// <summary>
        /// Same algorithm for any element type, with cmp deciding the order. A negative result
        /// means the first argument sorts before the second, and only the sign of cmp's result is
        /// used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void QuickSort<T0> (ref T0[] vArray, ref int[] IndArr, int inLow, int inHi, CompareValues<T0> cmp)
        {
            int lo = inLow;
            int hi = inHi;
            T0 mid = vArray[(inLow + inHi) / 2];
            while (lo <= hi) {
                while (cmp (vArray[lo], mid) < 0 && lo < inHi) {
                    lo++;
                }
                while (cmp (mid, vArray[hi]) < 0 && hi > inLow) {
                    hi--;
                }
                if (lo <= hi) {
                    T0 arrVal = vArray[lo];
                    int indVal = IndArr[lo];
                    vArray[lo] = vArray[hi];
                    IndArr[lo] = IndArr[hi];
                    vArray[hi] = arrVal;
                    IndArr[hi] = indVal;
                    lo++;
                    hi--;
                }
            }
            if (inLow < hi) {
                QuickSort (ref vArray, ref IndArr, inLow, hi, cmp);
            }
            if (lo < inHi) {
                QuickSort (ref vArray, ref IndArr, lo, inHi, cmp);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Reverse (Vector<T> V)
        {
            // Empty input throws rather than returning an empty vector.
            if (V == null || V.IsEmpty) {
                throw new Exception("Vector is null or empty.");
            }
            Vector<T> outV = new Vector<T>(V.nLength);
            for (int i = 0; i < V.nLength; i++) {
                // Position i takes the element mirrored from the end, so [a, b, c] becomes [c, b,
                // a].
                outV[i] = V[V.nLength - 1 - i];
            }
            return outV;
        }

        /// <summary> 
        /// <remarks>
        /// Concatenates two vectors. 
        /// </remarks>
        /// </summary>
        /// <param name="V1">Original vector</param>
        /// <param name="V2">Vector to be concatenated</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Append (Vector<T> V1, Vector<T> V2)
        {
            // A null vector and a vector with a null backing array both count as missing. Two
            // missing inputs give an empty vector, and one missing input gives a copy of the
            // other.
            if (V1 == null || V1.V_in == null) {
                if (V2 == null || V2.V_in == null) {
                    return new Vector<T>();
                }
            }
            if (V1 == null || V1.V_in == null) {
                return new Vector<T>((T[])V2.V_in.Clone());
            }
            if (V2 == null || V2.V_in == null) {
                return new Vector<T>((T[])V1.V_in.Clone());
            }
            int nLenV1 = V1.nLength;
            int nLenV2 = V2.nLength;
            // The result length is the sum of both lengths; V1's elements fill the front and V2's
            // follow, so [a, b] and [c] give [a, b, c]. A non-null empty array contributes
            // nothing.
            Vector<T> outV = new Vector<T>(nLenV1 + nLenV2);
            for (int i = 0; i < nLenV1; i++) {
                outV[i] = V1[i];
            }
            for (int i = 0; i < nLenV2; i++) {
                outV[i + nLenV1] = V2[i];
            }
            return outV;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Append (params Vector<T>[] VecList)
        {
            if (VecList == null || VecList.Length == 0) {
                return new Vector<T>();
            }
            // Starts from a copy of the first vector, so the caller's vectors are not changed even
            // when only one is passed, then appends the rest from left to right. The two-vector
            // Append passes over null entries, and a null first entry becomes an empty start.
            Vector<T> outV = new Vector<T>(VecList[0]);
            for (int i = 1; i < VecList.Length; i++) {
                outV = Append (outV, VecList[i]);
            }
            return outV;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FindIndices (Vector<T> V1, Vector<T> V2, out NumVector Vind, out bool V2containsV1)
        {
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty) {
                throw new Exception("One of the vectors is null or empty.");
            }
            V2containsV1 = true;
            System.Collections.Generic.Dictionary<T, int> dic = new System.Collections.Generic.Dictionary<T, int> ();
            Vind = new NumVector(V1.nLength);
            // Only the first position of each value in V2 is stored, so duplicates in V2 resolve
            // to their earliest index.
            for (int i = 0; i < V2.nLength; i++) {
                if (!dic.ContainsKey (V2[i])) {
                    dic.Add (V2[i], i);
                }
            }
            // Vind is aligned with V1: each slot holds where that element first occurs in V2, or
            // -1 if it is absent, which also sets V2containsV1 to false. V1 = [b, x] and V2 = [a,
            // b, b] give Vind = [1, -1] and false.
            for (int i = 0; i < V1.nLength; i++) {
                if (dic.ContainsKey (V1[i])) {
                    Vind[i] = dic[V1[i]];
                } else {
                    Vind[i] = -1;
                    V2containsV1 = false;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> ArrayToVector (T[] arr)
        {
            // Null or empty arrays give an empty vector; any other array is cloned by the
            // constructor, and a failure there is rethrown with the original message.
            try {
                if (arr == null || arr.Length == 0) {
                    return new Vector<T>();
                }
                return new Vector<T>(arr);
            }
            catch (Exception ex) {
                throw new Exception("Can not convert array to vector, message: " + ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static NumVector FindElementsInSet (Vector<T> V1, Vector<T> Vset, out bool SetContainsV1)
        {
            if (V1 == null || Vset == null || V1.IsEmpty || Vset.IsEmpty) {
                throw new Exception("One of the vectors is null or empty.");
            }
            // The set must hold distinct values so each value maps to one index; the dictionary
            // Add below would throw on a repeated key.
            if (!Vector<T>.IsUnique (Vset)) {
                throw new Exception("All elements of the set shoud be distinct.");
            }
            SetContainsV1 = true;
            System.Collections.Generic.Dictionary<T, int> dic = new System.Collections.Generic.Dictionary<T, int> ();
            System.Collections.Generic.List<int> indL = new System.Collections.Generic.List<int>();
            // V1 is reduced to its distinct values first, so the result has at most one entry per
            // distinct value and can be shorter than V1. Values missing from the set add nothing
            // and only set SetContainsV1 to false. Example: V1 = [c, c, z] and Vset = [a, b, c]
            // yield [2] and false.
            V1 = Vector<T>.Unique (V1);
            for (int i = 0; i < Vset.nLength; i++) {
                dic.Add (Vset[i], i);
            }
            for (int i = 0; i < V1.nLength; i++) {
                if (dic.ContainsKey (V1[i])) {
                    indL.Add (dic[V1[i]]);
                } else {
                    SetContainsV1 = false;
                }
            }
            return new NumVector(indL.ToArray ());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindElementInSet<T0> (T0 Value, Vector<T0> Set, out bool IfFound) where T0:IComparable<T0>
        {
            // Linear scan with CompareTo, so equality here follows the type's ordering rather than
            // Equals. The first matching index is returned, or -1 with IfFound set to false.
            if (Set.IsEmpty) {
                IfFound = false;
                return -1;
            }
            for (int i = 0; i < Set.nLength; i++) {
                if (Value.CompareTo (Set[i]) == 0) {
                    IfFound = true;
                    return i;
                }
            }
            IfFound = false;
            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IfV2containsV1 (Vector<T> V1, Vector<T> V2)
        {
            // An empty or null V1 counts as contained in anything, including an empty V2; a
            // non-empty V1 is never contained in an empty V2.
            if (V1 == null || V1.IsEmpty) {
                //V1 is empty
                if (V2 == null || V2.IsEmpty) {
                    return true;
                }
            }
            if (V1 == null || V1.IsEmpty) {
                if (V2 != null && !V2.IsEmpty) {
                    return true;
                }
            }
            if ((V2 == null || V2.IsEmpty) && V1 != null && !V1.IsEmpty) {
                return false;
            }
            // V2's values go into a dictionary used as a set. The answer is true only if every V1
            // element is a key, with duplicates and order ignored, so [b, b] is contained in [a,
            // b].
            System.Collections.Generic.Dictionary<T, bool> dic = new System.Collections.Generic.Dictionary<T, bool> ();
            for (int i = 0; i < V2.nLength; i++) {
                if (!dic.ContainsKey (V2[i])) {
                    dic.Add (V2[i], true);
                }
            }
            for (int i = 0; i < V1.nLength; i++) {
                if (!dic.ContainsKey (V1[i])) {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IfVectorContainsValue<T0> (Vector<T0> V, T0 Value) where T0:IComparable<T0>
        {
            // A null or empty vector never contains the value; otherwise the scan stops at the
            // first element whose CompareTo gives 0.
            if (V == null || V.IsEmpty) {
                return false;
            }
            for (int i = 0; i < V.nLength; i++) {
                if (V[i].CompareTo (Value) == 0) {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Unique (Vector<T> V)
        {
            // Only a null backing array is rejected; an empty vector yields an empty result, since
            // Distinct uses the default equality comparer on whatever is there.
            if (V.V_in == null) {
                throw new Exception("Vector is null.");
            }
            var dis = V.V_in.Distinct ();
            return new Vector<T>(dis.ToArray ());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Unique (Vector<T> Vin, out NumVector Vind)
        {
            if (Vin == null || Vin.IsEmpty) {
                throw new Exception("Vector is null or empty.");
            }
            System.Collections.Generic.Dictionary<T, bool> dic = new System.Collections.Generic.Dictionary<T, bool> ();
            System.Collections.Generic.List<int> indL = new System.Collections.Generic.List<int>();
            // Records the position where each value first appears, so Vind is strictly increasing,
            // and Partition then picks those positions. [a, b, a, c] gives [a, b, c] with Vind =
            // [0, 1, 3].
            for (int i = 0; i < Vin.nLength; i++) {
                if (!dic.ContainsKey (Vin[i])) {
                    indL.Add (i);
                    dic[Vin[i]] = true;
                }
            }
            Vind = new NumVector(indL.ToArray ());
            return Vector<T>.Partition (Vin, Vind);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsUnique (Vector<T> V)
        {
            // Empty input throws rather than counting as unique.
            if (V == null || V.IsEmpty) {
                throw new Exception("Vector is null or empty.");
            }
            System.Collections.Generic.Dictionary<T, bool> dic = new System.Collections.Generic.Dictionary<T, bool> ();
            for (int i = 0; i < V.nLength; i++) {
                // Returns false at the first repeated value; the dictionary lets the whole check
                // finish in one pass.
                if (dic.ContainsKey (V[i])) {
                    return false;
                }
                dic[V[i]] = true;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool Match<T0> (Vector<T0> V1, Vector<T0> V2, bool JokerMatchesAllValues, T0 JokerValue = default(T0)) where T0:IComparable<T0>
        {
            if (V1.V_in == null || V2.V_in == null) {
                throw new Exception("One of the vectors is null.");
            }
            // Lengths must agree; vectors of different sizes throw instead of returning false.
            if (V1.nLength != V2.nLength) {
                throw new Exception("Vectors are of different sizes.");
            }
            // With the joker enabled, any position where V2 holds JokerValue is accepted whatever
            // V1 holds there, and every other position must compare equal. V1 = [1, 2, 3] matches
            // V2 = [1, 0, 3] with JokerValue 0, but not [1, 0, 4].
            if (JokerMatchesAllValues) {
                for (int i = 0; i < V1.nLength; i++) {
                    if (V2[i].CompareTo (JokerValue) != 0 && V1[i].CompareTo (V2[i]) != 0) {
                        return false;
                    }
                }
            } else {
                for (int i = 0; i < V1.nLength; i++) {
                    if (V1[i].CompareTo (V2[i]) != 0) {
                        return false;
                    }
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Union (Vector<T> V1, Vector<T> V2)
        {
            // A null backing array on one side is treated as empty. The result holds the distinct
            // values of both inputs together, so [a, b] and [b, c] give the values a, b and c.
            if (V1.V_in == null && V2.V_in == null) {
                return new Vector<T>();
            }
            if (V1.V_in == null) {
                return new Vector<T>(V2.V_in.Distinct().ToArray ());
            }
            if (V2.V_in == null) {
                return new Vector<T>(V1.V_in.Distinct ().ToArray ());
            }
            return new Vector<T>(Append (V1, V2).toArray.Distinct ().ToArray ());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> Intersection (Vector<T> V1, Vector<T> V2)
        {
            // Any null or empty input gives an empty vector.
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty) {
                return new Vector<T>();
            }
            var e1 = V1.V_in.AsEnumerable ();
            var e2 = V2.V_in.AsEnumerable ();
            // LINQ Intersect returns each shared value once, so duplicates collapse: [a, a, b] and
            // [a, c] give [a].
            T[] outArr = e1.Intersect (e2).ToArray ();
            if (outArr.Length == 0) {
                return new Vector<T>();
            }
            return new Vector<T>(outArr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T> SetDifference (Vector<T> V1, Vector<T> V2)
        {
            // A null V1 gives an empty result, and a null V2 only removes duplicates from V1.
            if (V1.V_in == null) {
                return new Vector<T>();
            }
            if (V2.V_in == null) {
                return new Vector<T>(V1.V_in.Distinct ().ToArray ());
            }
            var e1 = V1.V_in.AsEnumerable ();
            var e2 = V2.V_in.AsEnumerable ();
            // Except returns the distinct values of V1 that are absent from V2, so [a, a, b, c]
            // minus [b] gives a and c.
            T[] outArr = e1.Except (e2).ToArray ();
            if (outArr.Length == 0) {
                return new Vector<T>();
            }
            return new Vector<T>(outArr);
        }

        /// <summary>
        /// Uses the IComparer&lt;T0&gt; constraint by calling each element's Compare with the
        /// element itself and SearchValue as arguments, so the element's own type supplies the
        /// ordering. Matches are collected in vector order together with their positions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FindElements<T0> (Vector<T0> V, ComparisonOption comp, T0 SearchValue, out NumVector Vind, out Vector<T0> Vval, out bool IfFound) where T0:System.Collections.Generic.IComparer<T0>
        {
            if (V == null || V.IsEmpty) {
                throw new Exception("Vector is null or empty.");
            }
            IfFound = false;
            System.Collections.Generic.List<int> indL = new System.Collections.Generic.List<int>();
            System.Collections.Generic.List<T0> outL = new System.Collections.Generic.List<T0>();
            // Each case keeps the elements whose comparison with SearchValue has the required
            // sign; LargerOrEqual and SmallerOrEqual combine the strict test with the equality
            // test.
            switch (comp) {
                case ComparisonOption.Equal:
                    for (int i = 0; i < V.nLength; i++) {
                        if (V[i].Compare (V[i], SearchValue) == 0) {
                            indL.Add (i);
                            outL.Add (V[i]);
                        }
                    }
                    break;
                case ComparisonOption.NotEqual:
                    for (int i = 0; i < V.nLength; i++) {
                        if (V[i].Compare (V[i], SearchValue) != 0) {
                            indL.Add (i);
                            outL.Add (V[i]);
                        }
                    }
                    break;
                case ComparisonOption.Larger:
                    for (int i = 0; i < V.nLength; i++) {
                        if (V[i].Compare (V[i], SearchValue) > 0) {
                            indL.Add (i);
                            outL.Add (V[i]);
                        }
                    }
                    break;
                case ComparisonOption.Smaller:
                    for (int i = 0; i < V.nLength; i++) {
                        if (V[i].Compare (V[i], SearchValue) < 0) {
                            indL.Add (i);
                            outL.Add (V[i]);
                        }
                    }
                    break;
                case ComparisonOption.LargerOrEqual:
                    for (int i = 0; i < V.nLength; i++) {
                        if (V[i].Compare (V[i], SearchValue) > 0 || V[i].Compare (V[i], SearchValue) == 0) {
                            indL.Add (i);
                            outL.Add (V[i]);
                        }
                    }
                    break;
                case ComparisonOption.SmallerOrEqual:
                    for (int i = 0; i < V.nLength; i++) {
                        if (V[i].Compare (V[i], SearchValue) < 0 || V[i].Compare (V[i], SearchValue) == 0) {
                            indL.Add (i);
                            outL.Add (V[i]);
                        }
                    }
                    break;
                default:
                    throw new Exception("Wewrong comparison option selected.");
            }
            // When nothing matches, both outputs are empty vectors rather than null, and IfFound
            // stays false.
            if (indL.Count () > 0) {
                IfFound = true;
                Vind = new NumVector(indL.ToArray ());
                Vval = new Vector<T0>(outL.ToArray ());
                return;
            }
            Vind = new NumVector();
            Vval = new Vector<T0>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IfValueFoundInSet<T0> (T0 Val, Vector<T0> Set, T0 NullReplacement) where T0:System.Collections.Generic.IComparer<T0>
        {
            if (Set == null || Set.IsEmpty) {
                return false;
            }
            // If the set's first element equals NullReplacement, the set acts as a wildcard and
            // any Val is accepted without scanning.
            if (Set[0].Compare (Set[0], NullReplacement) == 0) {
                return true;
            }
            for (int i = 0; i < Set.nLength; i++) {
                if (Set[i].Compare (Set[i], Val) == 0) {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Vector<T0> Sort<T0> (Vector<T0> V)
        {
            // An empty vector is returned as the same instance. Otherwise a new vector is built
            // from a sorted List copy, so the input keeps its order.
            if (V.IsEmpty) {
                return V;
            }
            System.Collections.Generic.List<T0> L = new System.Collections.Generic.List<T0>(V.toArray);
            // List.Sort uses the default comparer, so it throws InvalidOperationException if T0
            // has no comparison.
            L.Sort ();
            return new Vector<T0>(L.ToArray ());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsEqual<T0> (Vector<T0> V1, Vector<T0> V2, bool IgnoreOrderOfElements) where T0:IComparable<T0>
        {
            // The same reference, or both sides null or empty, counts as equal; one empty side and
            // one non-empty side does not.
            if (object.ReferenceEquals (V1, V2)) {
                return true;
            }
            if (V1 == null || V1.IsEmpty) {
                if (V2 == null || V2.IsEmpty) {
                    return true;
                }
            }
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty) {
                return false;
            }
            if (V1.nLength != V2.nLength) {
                return false;
            }
            // Sort returns new vectors, so comparing without regard to order leaves the callers'
            // vectors as they were; [b, a] and [a, b] are then equal.
            if (IgnoreOrderOfElements) {
                V1 = Vector<T>.Sort (V1);
                V2 = Vector<T>.Sort (V2);
            }
            // Compares position by position with CompareTo, so equality follows the type's
            // ordering.
            for (int i = 0; i < V1.nLength; i++) {
                if (V1[i].CompareTo (V2[i]) != 0) {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SwapElements<T0> (int ind1, int ind2)
        {
            // Both indices are range-checked against nLength before the swap, which changes this
            // vector in place.
            if (ind1 < 0 || ind1 >= nLength || ind2 < 0 || ind2 >= nLength) {
                throw new Exception("One of indices is out of range.");
            }
            T tmpElem = this[ind1];
            this[ind1] = this[ind2];
            this[ind2] = tmpElem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SwapVectorElements<T0> (Vector<T0> Vin, int ind1, int ind2)
        {
            Vin.SwapElements<T0> (ind1, ind2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MixVectorElements<T0> (int N, int nRandomSeed = 100)
        {
            // On an empty vector with N > 0, rd.Next(0) returns 0 and the swap's range check
            // throws.
            int nLen = this.nLength;
            // Performs N swaps between randomly chosen positions; a fixed seed makes the same
            // vector and seed always produce the same shuffle. A pair may pick the same index
            // twice, in which case that swap changes nothing.
            System.Random rd = new System.Random(nRandomSeed);
            for (int i = 0; i < N; i++) {
                this.SwapElements<T0> (rd.Next (nLen), rd.Next (nLen));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MixVectorElements<T0> (Vector<T0> V, int N, int nRandomSeed = 100)
        {
            // Static form of the same seeded shuffle, changing V in place.
            int nLen = V.nLength;
            System.Random rd = new System.Random(nRandomSeed);
            for (int i = 0; i < N; i++) {
                V.SwapElements<T0> (rd.Next (nLen), rd.Next (nLen));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindMaxElement<T0> (Vector<T0> V) where T0:IComparable<T0>
        {
            if (V == null || V.IsEmpty) {
                throw new Exception("Vector is null or empty.");
            }
            int outInd = 0;
            T0 outMax = V[0];
            // Starts from element 0 and replaces it only on a strictly larger value, so ties
            // return the earliest index: [2, 5, 5] gives 1.
            for (int i = 1; i < V.nLength; i++) {
                if (V[i].CompareTo (outMax) > 0) {
                    outMax = V[i];
                    outInd = i;
                }
            }
            return outInd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindMinElement<T0> (Vector<T0> V) where T0:IComparable<T0>
        {
            if (V == null || V.IsEmpty) {
                throw new Exception("Vector is null or empty.");
            }
            int outInd = 0;
            T0 outMin = V[0];
            // Replaces only on a strictly smaller value, so ties return the earliest index: [4, 1,
            // 1] gives 1.
            for (int i = 1; i < V.nLength; i++) {
                if (V[i].CompareTo (outMin) < 0) {
                    outMin = V[i];
                    outInd = i;
                }
            }
            return outInd;
        }
    }
}
