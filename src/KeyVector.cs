/*
 * KeyVector is a vector of doubles that adds factory methods, element-wise arithmetic, reshaping,
 * sorting, selection, set operations, simple statistics and comparison searches on top of the
 * generic Vector<double> base. Most operations check their inputs, then write into a KeyVector
 * built for the result and return it. Many operations hand the work to a static Vector<double>
 * method and wrap the returned toArray in a new KeyVector, so KeyVector callers get KeyVector
 * results back. Grouped aggregation builds a map with NumVector.RowMap, selects each group's
 * elements, reduces them to one number and appends it. Failures are raised as plain Exception
 * objects with a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex
{
    /// <summary>
    /// The element storage is the base class field V_in, and the length is nLength; constructors
    /// here either size the storage through a base constructor and fill V_in, or assign V_in
    /// directly.
    /// </summary>
    public class KeyVector : Vector<double>
    {
        // Constructors:

        public KeyVector() : base() { }

        public KeyVector(int nLen) : base(nLen) { }

        /// <summary>
        /// This copy constructor is internal, and the scalar operations below use it to start their
        /// result from the input vector before changing each element.
        /// </summary>
        internal KeyVector(KeyVector V) : base(V) { }

        public KeyVector(double[] arr) : base(arr) { }

        /// <summary>
        /// Each element is computed from its index instead of by adding Interval again and again,
        /// so rounding error does not build up along the vector. For example, StartValue 1,
        /// Interval 0.5 and nLen 4 give [1, 1.5, 2, 2.5].
        /// </summary>
        internal KeyVector(double StartValue, double Interval, int nLen) : base(nLen)
        {
            for (int i = 0; i < nLen; i++) { V_in[i] = (StartValue + Interval * i); }
        }

        public static KeyVector CreateEmptyVector()
        { return new KeyVector(); }

        /// <summary>
        /// ConstantValue defaults to 0. Every position is set in the loop, so the result does not
        /// depend on how the base constructor initialises storage.
        /// </summary>
        public static KeyVector CreateConstantVector(int nLength, double ConstantValue = 0)
        { KeyVector V = new KeyVector(nLength); for (int i = 0; i < nLength; i++) { V[i] = ConstantValue; } return V; }

        public static KeyVector CreateSequenceVector(double StartValue, double Interval, int nLength)
        { return new KeyVector(StartValue, Interval, nLength); }

        internal KeyVector(int nLen, int nRandomSeed) : base(nLen)
        {
            // A Random created with a fixed seed repeats the same sequence within the same
            // runtime, so equal nRandomSeed values give equal vectors. NextDouble returns values
            // in [0, 1).
            Random rnd = new Random(nRandomSeed);
            for (int i = 0; i < nLen; i++) { V_in[i] = rnd.NextDouble(); }
        }

        public static KeyVector CreateRandomVector_A(int nLen, int nRandomSeed)
        { return new KeyVector(nLen, nRandomSeed); }

        /// <summary>
        /// Each draw in [0, 1) is scaled onto [LowerLimit, UpperLimit). For example, limits 2 and 5
        /// with a draw of 0.5 give 2 + 0.5 * 3 = 3.5. Equal limits give a constant vector. Only
        /// LowerLimit &gt; UpperLimit is rejected.
        /// </summary>
        internal KeyVector(int nLen, int nRandomSeed, double LowerLimit, double UpperLimit) : base(nLen)
        {
            if (LowerLimit > UpperLimit) { throw new Exception("The lower bound of the range cannot be greater than the upper bound!"); }
            Random rnd = new Random(nRandomSeed);
            for (int i = 0; i < nLen; i++) { V_in[i] = LowerLimit + rnd.NextDouble() * (UpperLimit - LowerLimit); }
        }

        public static KeyVector CreateRandomVector_B(int nLen, int nRandomSeed, double LowerLimit, double UpperLimit)
        { return new KeyVector(nLen, nRandomSeed, LowerLimit, UpperLimit); }

        /// <summary>
        /// This builds a temporary vector with the bounds constructor and takes over its V_in.
        /// Because of that, it uses the same range check and the same seeded values as
        /// CreateRandomVector_B for equal arguments.
        /// </summary>
        internal KeyVector(int nLen, int nRandomSeed, KeyValueRange vrange) : base(nLen)
        { V_in = new KeyVector(nLen, nRandomSeed, vrange.LowerLimit, vrange.UpperLimit).V_in; }

        public static KeyVector CreateRandomVector_C(int nLen, int nRandomSeed, KeyValueRange ValueRange)
        { return new KeyVector(nLen, nRandomSeed, ValueRange); }

        /// <summary>
        /// FirstElement is always stored, so the vector has at least one element. If Elements is
        /// null or empty, the result holds only FirstElement. For example, (3, 4, 5) gives [3, 4,
        /// 5].
        /// </summary>
        internal KeyVector(double FirstElement, params double[] Elements)
        {
            int nelen;
            if (Elements == null || Elements.Length == 0) { nelen = 0; }
            else { nelen = Elements.Length; }
            // The array is sized here because this constructor does not chain to a sizing base
            // constructor.
            V_in = new double[1 + nelen];
            V_in[0] = FirstElement;
            for (int i = 0; i < nelen; i++) { V_in[1 + i] = Elements[i]; }
        }

        /// <summary>
        /// A null or empty argument list returns a parameterless-constructed vector instead of a
        /// zero-length sized one.
        /// </summary>
        public static KeyVector CreateVectorWithElements(params double[] Elements)
        {
            if (Elements == null || Elements.Length == 0) { return new KeyVector(); }
            KeyVector V = new KeyVector(Elements.Length);
            for (int i = 0; i < Elements.Length; i++) { V[i] = Elements[i]; }
            return V;
        }

        // Formatting functions:

        internal static string FormatVector(double[] arr)
        {
            // Each element is printed with four decimals and right-aligned in a 15-character
            // field, and the fields are joined without separators. For example, 3.14159 becomes
            // "3.1416" padded with nine spaces. PadLeft never truncates, so wider numbers take
            // more room. ToString uses the current culture for the decimal mark.
            int nlen = 15;
            // A null array prints as "[]", while a zero-length array falls through the loop and
            // returns "".
            if (arr == null) { return "[]"; }
            int i, n = arr.Length;
            string ostr, outstr = "";
            for (i = 0; i < n; i++) { ostr = arr[i].ToString("F4").PadLeft(nlen, ' '); outstr += ostr; }
            return outstr;
        }

        internal static string FormatVector(KeyVector V)
        { return FormatVector(V.V_in); }

        public override string ToString()
        { return FormatVector(V_in); }

        /// <summary>
        /// Clone goes through the public array constructor, using this vector's V_in as the
        /// argument.
        /// </summary>
        public KeyVector Clone()
        { return new KeyVector(V_in); }

        // Cast one type of array to vector:

        public static KeyVector ArrayToVector(double[] arr)
        { Vector<double> vec = Vector<double>.ArrayToVector(arr); return new KeyVector(vec.toArray); }

        // Element-wise adding numbers to vectors:

        public static KeyVector AddScalarToVector(KeyVector Vin, double x)
        {
            // A null or empty input throws. The result starts from the copy constructor, and then
            // x is added to each element in turn.
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Vin cannot be null or empty!"); }
            KeyVector V = new KeyVector(Vin);
            for (int i = 0; i < Vin.nLength; i++) { V[i] = V[i] + x; }
            return V;
        }

        public KeyVector AddScalar(double x)
        { return AddScalarToVector(this, x); }

        public static KeyVector operator +(KeyVector Vin, double x)
        { return AddScalarToVector(Vin, x); }

        // Element-wise adding two vector objects:

        public static KeyVector AddTwoVectors(KeyVector V1, KeyVector V2)
        {
            // Both vectors must be non-null, non-empty and the same length, or an exception is
            // thrown. For example, [1, 2] + [3, 4] gives [4, 6].
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty)
            { throw new Exception("Neither Input vector can be null or empty!"); }
            if (V1.nLength != V2.nLength)
            { throw new Exception("Both Input vectors must have the same length!"); }
            KeyVector V = new KeyVector(V1.nLength); for (int i = 0; i < V1.nLength; i++) { V[i] = V1[i] + V2[i]; }
            return V;
        }

        public KeyVector AddVector(KeyVector V2)
        { return AddTwoVectors(this, V2); }

        public static KeyVector operator +(KeyVector V1, KeyVector V2)
        { return AddTwoVectors(V1, V2); }

        // Element-wise subtraction on vector objects:

        public static KeyVector SubtractVector(KeyVector V1, KeyVector V2)
        {
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty)
            { throw new Exception("Neither Input vector can be null or empty!"); }
            if (V1.nLength != V2.nLength)
            { throw new Exception("Both Input vectors must have the same length!"); }
            // The order of the operands matters: each result element is V1[i] - V2[i].
            KeyVector V = new KeyVector(V1.nLength); for (int i = 0; i < V1.nLength; i++) { V[i] = V1[i] - V2[i]; }
            return V;
        }

        public static KeyVector operator -(KeyVector V1, KeyVector V2)
        { return SubtractVector(V1, V2); }

        // Element-wise multiplying with scalars:

        public static KeyVector MultiplyVectorWithScalar(KeyVector Vin, double x)
        {
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Vin cannot be null or empty!"); }
            KeyVector V = new KeyVector(Vin);
            // Each element is multiplied by x. With x = 0 the result is all zeros, except that NaN
            // and infinite elements give NaN.
            for (int i = 0; i < Vin.nLength; i++) { V[i] = V[i] * x; }
            return V;
        }

        public static KeyVector operator *(KeyVector Vin, double x)
        { return MultiplyVectorWithScalar(Vin, x); }

        // Element-wise dividing with scalars:

        public static KeyVector DivideVectorByScalar(KeyVector Vin, double x)
        {
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Vin cannot be null or empty!"); }
            KeyVector V = new KeyVector(Vin);
            // This uses IEEE double division, so x = 0 does not throw. A positive element gives
            // +Infinity, a negative one gives -Infinity, and 0/0 gives NaN.
            for (int i = 0; i < Vin.nLength; i++) { V[i] = V[i] / x; }
            return V;
        }

        public static KeyVector operator /(KeyVector Vin, double x)
        { return DivideVectorByScalar(Vin, x); }

        // Element-wise multiplying with another vector:

        public static KeyVector MultiplyElementwise(KeyVector V1, KeyVector V2)
        {
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty)
            { throw new Exception("Neither Input vector can be null or empty!"); }
            if (V1.nLength != V2.nLength)
            { throw new Exception("Both Input vectors must have the same length!"); }
            // This computes the element-wise (Hadamard) product and has the same null, empty and
            // length checks as addition. For example, [2, 3] and [4, 5] give [8, 15].
            KeyVector V = new KeyVector(V1.nLength); for (int i = 0; i < V1.nLength; i++) { V[i] = V1[i] * V2[i]; }
            return V;
        }

        /// <summary>
        /// The products of matching elements are added into s. For example, [1, 2, 3] and [4, 5, 6]
        /// give 4 + 10 + 18 = 32.
        /// </summary>
        public static double DotProduct(KeyVector V1, KeyVector V2)
        {
            double s = 0;
            if (V1 == null || V2 == null || V1.IsEmpty || V2.IsEmpty)
            { throw new Exception("Neither Input vector can be null or empty!"); }
            if (V1.nLength != V2.nLength)
            { throw new Exception("Both Input vectors must have the same length!"); }
            for (int i = 0; i < V1.nLength; i++)
            { s += V1[i] * V2[i]; }
            return s;
        }

        public static double SumOfAllElements(KeyVector Vin)
        {
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Input vector cannot be null or empty!"); }
            // This uses LINQ Sum over the backing array. One NaN element makes the whole sum NaN.
            return Vin.V_in.Sum();
        }

        public double Sum()
        { return KeyVector.SumOfAllElements(this); }

        /// <summary>
        /// The reshape is done by Vector&lt;double&gt;.ToMatrix with the chosen fill direction, and
        /// its array is wrapped in a KeyMatrix.
        /// </summary>
        public static KeyMatrix VectorToMatrix(KeyVector Vin, RowColDirection FillOpt, int nRows, int nCols)
        { KeyMatrix A = new KeyMatrix(Vector<double>.ToMatrix(Vin, FillOpt, nRows, nCols).toArray); return A; }

        public KeyMatrix ToMatrix(RowColDirection FillOpt, int nRows, int nCols)
        { return KeyVector.VectorToMatrix(this, FillOpt, nRows, nCols); }

        /// <summary>
        /// This uses the ToMatrix overload without sizes; the fill direction picks the
        /// one-dimensional shape.
        /// </summary>
        public static KeyMatrix VectorToOneDimMatrix(KeyVector Vin, RowColDirection FillOpt)
        { KeyMatrix A = new KeyMatrix(Vector<double>.ToMatrix(Vin, FillOpt).toArray); return A; }

        public static KeyVector Sort1(KeyVector Vin, out NumVector Vind)
        {
            // Sorting a null or empty vector throws instead of returning an empty result.
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Vin cannot be null or empty!"); }
            double[] atmp = new double[Vin.nLength];
            // Each value is replaced by its rank, and equal values are ranked in their original
            // index order, so equal values sort in their original index order and the keys are exact.
            int[] order = Enumerable.Range(0, Vin.nLength).OrderBy(k => Vin[k]).ThenBy(k => k).ToArray();
            // order[i] is the index of the i-th smallest value, so this turns position into rank.
            // For example, Vin = [3, 1, 3] gives order [1, 0, 2] and atmp = [1, 0, 2]. The ranks
            // are distinct integers, so QuickSort never sees ties, and its stability does not
            // matter.
            for (int i = 0; i < Vin.nLength; i++) { atmp[order[i]] = i; }
            // Vind is built with NumVector's three-argument constructor from 0, 1 and the length,
            // and it is the index vector that QuickSort rearranges.
            Vind = new NumVector(0, 1, Vin.nLength);
            KeyVector temp;
            // Both bounds are inclusive, which is why the upper bound is nLength - 1.
            Vector<double>.QuickSort(ref atmp, ref Vind.V_in, 0, Vin.nLength - 1);
            // Values are read back from a copy of the input through Vind, which the sort reordered
            // alongside atmp. The ranks therefore never reach the result.
            temp = new KeyVector(Vin); return (KeyVector.SelectElements(temp, Vind));
        }

        public KeyVector Sort1(out NumVector Vind)
        { return KeyVector.Sort1(this, out Vind); }

        /// <summary>
        /// Vind lists positions of Vin to pick. The selection itself is done by
        /// Vector&lt;double&gt;.Partition, and the result is wrapped in a new KeyVector.
        /// </summary>
        public static KeyVector SelectElements(KeyVector Vin, NumVector Vind)
        { Vector<double> Vout; Vout = Vector<double>.Partition(Vin, Vind); return new KeyVector(Vout.toArray); }

        /// <summary>
        /// This has the same body as SelectElements. The Obsolete attribute makes the compiler warn
        /// callers so they move to SelectElements.
        /// </summary>
        [Obsolete]
        public static KeyVector Partition(KeyVector Vin, NumVector Vind)
        { Vector<double> Vout; Vout = Vector<double>.Partition(Vin, Vind); return new KeyVector(Vout.toArray); }

        public KeyVector SelectElements(NumVector Vind)
        { KeyVector Vout = new KeyVector(); Vout = KeyVector.SelectElements(this, Vind); return Vout; }

        /// <summary>
        /// This is the instance form of the obsolete Partition and gives the same result as
        /// SelectElements(Vind).
        /// </summary>
        [Obsolete]
        public KeyVector Partition(NumVector Vind)
        {   KeyVector Vout = new KeyVector();  Vout = KeyVector.SelectElements(this, Vind);  return Vout; }

        /// <summary>
        /// The assignment is done by Vector&lt;double&gt;.AssignToPartition, which gets the
        /// positions in Vind and the replacement vector V2, and its array is wrapped in a new
        /// KeyVector.
        /// </summary>
        public static KeyVector AssignToPartition(KeyVector V1, NumVector Vind, KeyVector V2)
        { Vector<double> V; V = Vector<double>.AssignToPartition(V1, Vind, V2); return new KeyVector(V.toArray); }

        /// <summary>
        /// This overload passes a single value x to the base method in place of a vector.
        /// </summary>
        public static KeyVector AssignToPartition(KeyVector V1, NumVector Vind, double x)
        { Vector<double> V; V = Vector<double>.AssignToPartition(V1, Vind, x); return new KeyVector(V.toArray); }

        /// <summary>
        /// The reversal is done by Vector&lt;double&gt;.Reverse, and its array is wrapped in a new
        /// KeyVector.
        /// </summary>
        public static KeyVector Reverse(KeyVector Vin)
        { Vector<double> V; V = Vector<double>.Reverse(Vin); return (new KeyVector(V.toArray)); }

        public KeyVector Reverse()
        { return KeyVector.Reverse(this); }

        public static KeyVector Append(KeyVector V1, KeyVector V2)
        {
            Vector<double> Vout;
            // The joining is done by Vector<double>.Append, and its output is wrapped again so the
            // result stays a KeyVector.
            Vout = Vector<double>.Append(V1, V2); return (new KeyVector(Vout.toArray));
        }

        public KeyVector AppendVector(KeyVector V2)
        { return Append(this, V2); }

        public static KeyVector AppendVectors(params KeyVector[] VecList)
        {
            // A null or empty list returns a parameterless-constructed vector.
            if (VecList == null || VecList.Length == 0) { return new KeyVector(); }
            // The result starts from the first vector through the copy constructor. Each remaining
            // vector is then passed to Append in list order, and every step builds a new
            // KeyVector.
            KeyVector V = new KeyVector(VecList[0]);
            for (int i = 1; i < VecList.Length; i++)
            { V = KeyVector.Append(V, VecList[i]); }
            return V;
        }

        /// <summary>
        /// This forwards directly to the base class. Vind and V2containsV1 are filled by
        /// Vector&lt;double&gt;.FindIndices.
        /// </summary>
        public static void FindIndices(KeyVector V1, KeyVector V2, out NumVector Vind, out bool V2containsV1)
        { Vector<double>.FindIndices(V1, V2, out Vind, out V2containsV1); }

        // Set operations:

        public static KeyVector Union(KeyVector V1, KeyVector V2)
        {
            Vector<double> V;
            V = Vector<double>.Union(V1, V2);
            // If the base method returns a null array, it is turned into a
            // parameterless-constructed vector instead of being passed to the array constructor.
            // Intersection and SetDifference below do the same.
            if (V.toArray == null) { return new KeyVector(); }
            return new KeyVector(V.toArray);
        }

        public static KeyVector Intersection(KeyVector V1, KeyVector V2)
        {
            Vector<double> V;
            V = Vector<double>.Intersection(V1, V2); if (V.toArray == null) { return new KeyVector(); }
            return new KeyVector(V.toArray);
        }

        public static KeyVector SetDifference(KeyVector V1, KeyVector V2)
        {
            Vector<double> V;
            V = Vector<double>.SetDifference(V1, V2); if (V.toArray == null) { return new KeyVector(); }
            return new KeyVector(V.toArray);
        }

        // SIMPLE STATISTICS: --------------------------

        public static double Aggregate(KeyVector Vin, AggregateOption AggrOpt)
        {
            // Null or empty input throws before the switch. For example, [1, 2, 6] gives nSum 9,
            // nMin 1, nMax 6 and nAvg 3. Any other AggregateOption value reaches the default
            // branch and throws.
            double ans;
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Input vector was null or empty!"); }
            switch (AggrOpt)
            {
                case AggregateOption.nSum: { ans = Vin.V_in.Sum(); return ans; }
                case AggregateOption.nMin: { ans = Vin.V_in.Min(); return ans; }
                case AggregateOption.nMax: { ans = Vin.V_in.Max(); return ans; }
                case AggregateOption.nAvg: { ans = Vin.V_in.Average(); return ans; }
                default: { throw new Exception("This method is not implemented!"); }
            }//End of switch statement.
        }

        /// <summary>
        /// An empty vector throws before MyFunc is called. Otherwise the delegate gets the whole
        /// vector and its return value is passed back unchanged.
        /// </summary>
        internal double Aggregate(AggregateVector MyFunc)
        { double ans; KeyVector Vin = this; if (Vin == null || Vin.IsEmpty) { throw new Exception("Input vector was null or empty!"); } ans = MyFunc(Vin); return ans; }

        public static double Aggregate_MyFunc(KeyVector Vin, AggregateVector MyFunc)
        { return Vin.Aggregate(MyFunc); }

        internal static KeyVector Aggregate(KeyVector V, NumVector RowID, AggregateOption AggrOpt)
        {
            // An empty V gives an empty result before RowID is looked at. Otherwise V and RowID
            // must have equal lengths.
            if (V.IsEmpty) { return new KeyVector(); }
            if (V.nLength != RowID.nLength) { throw new Exception("The length of the input Vectors must be the same!"); }
            // Each NumVector value in the map is used as the index set into V. The result has one
            // element per key, in the order the dictionary returns its keys.
            Dictionary<int, NumVector> dict = NumVector.RowMap(RowID);
            KeyVector res = new KeyVector(); KeyVector temp;
            foreach (int ky in dict.Keys)
            {
                temp = KeyVector.SelectElements(V, dict[ky]);
                // The group is reduced with the static AggregateOption overload, so an empty group
                // throws there. The single-element vector is then appended to the growing result.
                res = KeyVector.Append(res, new KeyVector(new double[] { Aggregate(temp, AggrOpt) }));
            }
            return res;
        }

        internal static KeyVector Aggregate(KeyVector V, NumVector RowID, AggregateVector MyFunc)
        {
            if (V.IsEmpty) { return new KeyVector(); }
            if (V.nLength != RowID.nLength) { throw new Exception("The length of the input Vectors must be the same!"); }
            Dictionary<int, NumVector> dict = NumVector.RowMap(RowID);
            KeyVector res = new KeyVector(); KeyVector temp;
            foreach (int ky in dict.Keys)
            {
                temp = KeyVector.SelectElements(V, dict[ky]);
                // This is the same grouping as the overload above, but each group is passed to the
                // caller's delegate instead of a built-in option.
                res = KeyVector.Append(res, new KeyVector(new double[] { MyFunc(temp) }));
            }
            return res;
        }

        /// <summary>
        /// The generic output type lets the same loop give double results (Sin, Round) or int
        /// results (Sign). opr is called once per element, in index order.
        /// </summary>
        internal static Vector<Tout> MathOperation<Tout>(KeyVector V, SingleArgMathOperation<Tout, double> opr)
        { if (V == null || V.IsEmpty) { throw new Exception("Input vector was null or empty!"); }  Vector<Tout> outV; outV = new Vector<Tout>(V.nLength); for (int i = 0; i < V.nLength; i++) { outV[i] = opr(V[i]); } return outV; }

        internal static KeyVector MathOprSin(KeyVector V)
        { KeyVector outV; outV = new KeyVector(MathOperation<double>(V, Math.Sin).toArray); return outV; }

        internal static KeyVector MathOprAbs(KeyVector V)
        { KeyVector outV; outV = new KeyVector(MathOperation<double>(V, Math.Abs).toArray); return outV; }

        internal static KeyVector MathOprCeiling(KeyVector V)
        { KeyVector outV; outV = new KeyVector(MathOperation<double>(V, Math.Ceiling).toArray); return outV; }

        internal static KeyVector MathOprFloor(KeyVector V)
        { KeyVector outV; outV = new KeyVector(MathOperation<double>(V, Math.Floor).toArray); return outV; }

        /// <summary>
        /// Math.Round with one argument rounds halves to the nearest even number, so 2.5 becomes 2
        /// and 3.5 becomes 4.
        /// </summary>
        internal static KeyVector MathOprRound(KeyVector V)
        { KeyVector outV; outV = new KeyVector(MathOperation<double>(V, Math.Round).toArray); return outV; }

        /// <summary>
        /// Math.Sign gives -1, 0 or 1, which fits a NumVector. It throws ArithmeticException for a
        /// NaN element.
        /// </summary>
        internal static NumVector MathOprSign(KeyVector V)
        { NumVector outV; outV = new NumVector(MathOperation<int>(V, Math.Sign).toArray); return outV; }

        public static KeyVector OperationOnElements(KeyVector Vin, OperationOnScalar<double> MathOpr)
        {
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Input vector was null or empty!"); }
            KeyVector Vout = new KeyVector(Vin.nLength);
            for (int i = 0; i < Vin.nLength; i++) { Vout[i] = MathOpr(Vin[i]); }
            return Vout;
        }

        /// <summary>
        /// The same OtherParameters array is passed to every call of MathOpr, so the delegate sees
        /// identical extra arguments for each element.
        /// </summary>
        public static KeyVector OperationOnElements_OP(KeyVector Vin, OperationOnScalar_OP<double> MathOpr, params object[] OtherParameters)
        {
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Input vector was null or empty!"); }
            KeyVector Vout = new KeyVector(Vin.nLength);
            for (int i = 0; i < Vin.nLength; i++) { Vout[i] = MathOpr(Vin[i], OtherParameters); }
            return Vout;
        }

        /// <summary>
        /// Each case scans Vin in order with exact double comparisons. The matching indices go into
        /// Vind in ascending order, and their values go into Vval. For example, [5, 2, 7] with
        /// Larger and 4 gives Vind [0, 2] and Vval [5, 7]. A NaN element matches only NotEqual, and
        /// SearchValue NaN never matches Equal.
        /// </summary>
        public static void FindElements(KeyVector Vin, ComparisonOption comp, double SearchValue, out NumVector Vind, out KeyVector Vval, out bool IfFound)
        {
            if (Vin == null || Vin.IsEmpty) { throw new Exception("Input vector was null or empty!"); }
            IfFound = false;
            List<int> ires = new List<int>();
            List<double> vres = new List<double>();
            switch (comp)
            {
                case ComparisonOption.Equal:
                    {
                        for (int i = 0; i < Vin.nLength; i++)
                        {
                            if (Vin[i] == SearchValue)
                            {
                                ires.Add(i);
                                vres.Add(Vin[i]);
                            }
                        }
                        break;
                    }

                case ComparisonOption.NotEqual:
                    {
                        for (int i = 0; i < Vin.nLength; i++)
                        {
                            if (Vin[i] != SearchValue)
                            {
                                ires.Add(i);
                                vres.Add(Vin[i]);
                            }
                        }
                        break;
                    }

                case ComparisonOption.Larger:
                    {
                        for (int i = 0; i < Vin.nLength; i++)
                        {
                            if (Vin[i] > SearchValue)
                            {
                                ires.Add(i);
                                vres.Add(Vin[i]);
                            }
                        }
                        break;
                    }

                case ComparisonOption.Smaller:
                    {
                        for (int i = 0; i < Vin.nLength; i++)
                        {
                            if (Vin[i] < SearchValue)
                            {
                                ires.Add(i);
                                vres.Add(Vin[i]);
                            }
                        }
                        break;
                    }

                case ComparisonOption.LargerOrEqual:
                    {
                        for (int i = 0; i < Vin.nLength; i++)
                        {
                            if (Vin[i] >= SearchValue)
                            {
                                ires.Add(i);
                                vres.Add(Vin[i]);
                            }
                        }
                        break;
                    }

                case ComparisonOption.SmallerOrEqual:
                    {
                        for (int i = 0; i < Vin.nLength; i++)
                        {
                            if (Vin[i] <= SearchValue)
                            {
                                ires.Add(i);
                                vres.Add(Vin[i]);
                            }
                        }
                        break;
                    }

                default: { throw new Exception("Selected comparison option is not available!"); }

            }//End of switch statement.
            // If nothing matched, IfFound stays false and both outputs are
            // parameterless-constructed vectors, not null.
            if (ires.Count() > 0)
            {
                IfFound = true;
                Vind = new NumVector(ires.ToArray());
                Vval = new KeyVector(vres.ToArray());
            }
            else { Vind = new NumVector(); Vval = new KeyVector(); }
        }

        public static void CompareElements(KeyVector V1, KeyVector V2, ComparisonOption comp, out NumVector Vres, out NumVector MatchedInd)
        {
            // Unlike the other checks in this class, this one tests the backing arrays for null
            // instead of calling IsEmpty.
            if (V1 == null || V2 == null || V1.V_in == null || V2.V_in == null) { throw new Exception("Input vectors were null or empty!"); }
            if (V1.nLength != V2.nLength) { throw new Exception("The length of the two vectors must be the same!"); }
            // Vres is a 0/1 mask with one entry per position, and MatchedInd lists the positions
            // holding 1. For example, V1 [1, 5], V2 [2, 5] and LargerOrEqual give Vres [0, 1] and
            // MatchedInd [1].
            Vres = new NumVector(V1.nLength);
            List<int> indexes = new List<int>();
            switch (comp)
            {
                case ComparisonOption.Equal:
                    {
                        for (int i = 0; i < V1.nLength; i++)
                        {
                            if (V1[i] == V2[i]) { Vres[i] = 1; indexes.Add(i); }
                            else { Vres[i] = 0; }
                        }
                        break;
                    }
                case ComparisonOption.NotEqual:
                    {
                        for (int i = 0; i < V1.nLength; i++)
                        {
                            if (V1[i] != V2[i]) { Vres[i] = 1; indexes.Add(i); }
                            else { Vres[i] = 0; }
                        }
                        break;
                    }
                case ComparisonOption.Larger:
                    {
                        for (int i = 0; i < V1.nLength; i++)
                        {
                            if (V1[i] > V2[i]) { Vres[i] = 1; indexes.Add(i); }
                            else { Vres[i] = 0; }
                        }
                        break;
                    }
                case ComparisonOption.Smaller:
                    {
                        for (int i = 0; i < V1.nLength; i++)
                        {
                            if (V1[i] < V2[i]) { Vres[i] = 1; indexes.Add(i); }
                            else { Vres[i] = 0; }
                        }
                        break;
                    }
                case ComparisonOption.LargerOrEqual:
                    {
                        for (int i = 0; i < V1.nLength; i++)
                        {
                            if (V1[i] >= V2[i]) { Vres[i] = 1; indexes.Add(i); }
                            else { Vres[i] = 0; }
                        }
                        break;
                    }
                case ComparisonOption.SmallerOrEqual:
                    {
                        for (int i = 0; i < V1.nLength; i++)
                        {
                            if (V1[i] <= V2[i]) { Vres[i] = 1; indexes.Add(i); }
                            else { Vres[i] = 0; }
                        }
                        break;
                    }
                default: { throw new Exception("Selected comparison option is not available!"); }

            }//End of switch statement.
            if (indexes.Count() > 0) { MatchedInd = new NumVector(indexes.ToArray()); }
            else { MatchedInd = new NumVector(); }
        }

        public static KeyVector ExcludeElements(KeyVector Vin, NumVector Vind)
        {
            // Vind is reduced to unique values and sorted with NumVector.Sort1 before the scan.
            // The scan keeps a cursor, iter, into that sorted list.
            if (Vin.V_in == null) { throw new Exception("No input vector object was provided!"); }
            // When there are no indices to drop, this returns the same Vin object and not a new
            // vector.
            if (Vind.toArray == null) { return Vin; }
            List<double> Vret = new List<double>();
            Vind = NumVector.Unique(Vind);
            NumVector V1; Vind = NumVector.Sort1(Vind, out V1);
            int iter = 0;
            try
            {
                for (int i = 0; i < Vin.nLength; i++)
                {
                    // When position i reaches the next excluded index, the element is skipped and
                    // the cursor moves on. For example, Vin [a, b, c, d] with Vind [2, 0] sorts to
                    // [0, 2]. Positions 0 and 2 are skipped, so the result is [b, d]. Indices past
                    // the end are never reached and have no effect.
                    if (iter < Vind.nLength) { if (i >= Vind[iter]) { iter++; continue; } }
                    Vret.Add(Vin[i]);
                }
            }
            catch (Exception ex) { throw new Exception("Exception occurred during vector element exclusion: " + ex.Message + "\nMake sure the first vector is the crossref and the second one is targetref, not vice versa."); }
            // If every element was excluded, the result is a parameterless-constructed vector.
            if (Vret.Count() > 0) { return new KeyVector(Vret.ToArray()); }
            return new KeyVector();
        }

        public static bool IfValueFoundInSet(double Val, KeyVector Set, double NullReplacement = 0)
        {
            // A null or empty set never contains any value.
            if (Set == null || Set.IsEmpty) { return false; }
            // If the first element equals NullReplacement (0 by default), the method returns true
            // for any Val. For example, Set [0, 4] and Val 9 give true, while Set [3, 4] and Val 9
            // give false.
            if (Set[0] == NullReplacement) { return true; }
            for (int i = 0; i < Set.nLength; i++) { if (Set[i] == Val) { return true; } }
            return false;
        }

        internal static TextVector ToStringVector(KeyVector V)
        {
            // An empty input gives a parameterless-constructed TextVector.
            if (V.IsEmpty) { return new TextVector(); }
            TextVector T = new TextVector(V.nLength);
            // Each element uses the default double.ToString format and the current culture, unlike
            // the fixed "F4" layout used by FormatVector.
            for (int i = 0; i < V.nLength; i++) { T[i] = V[i].ToString(); }
            return T;
        }

    }
}
