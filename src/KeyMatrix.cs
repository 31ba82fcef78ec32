/*
 * Provides a dense matrix of double values that serve as keys, built on the generic Matrix<double>
 * base and working directly on that base's two-dimensional array M_in. Structural work such as
 * transpose, partitioning, appending, vector conversion and row matching is passed to static
 * Matrix<double> methods, and the array they return is wrapped in a new KeyMatrix so callers keep
 * this type. Arithmetic, determinant, inverse, aggregation, element mapping and element search are
 * computed here with explicit row and column loops. Grouped aggregation chains three steps:
 * SelectRows picks each group's rows, AggregateMatrix reduces them to one row, and AppendMatrix
 * stacks those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex
{
    // since double values are keys in matrices, use special 
    // matrix class with (double) ID keys instead of generic approach
    // to avoid key matching problems related to numbers
    public partial class KeyMatrix : Matrix<double>
    {
        #region Construction

        /// <summary>
        /// Creates a matrix with no rows or columns. The aggregation methods return this form when
        /// their input is null or empty.
        /// </summary>
        public KeyMatrix()
        { }

        /// <summary>
        /// Factory wrapper for the parameterless constructor; it gives callers a named way to ask
        /// for an empty matrix.
        /// </summary>
        public static KeyMatrix CreateEmptyMatrix()
        {
            return new KeyMatrix();
        }

        // Creates Identity Matrix if nRows == nCols
        public KeyMatrix(int nRows)
            : base(nRows, nRows)
        {
            // The base constructor sizes the array as nRows by nRows, so this loop only has to set
            // the diagonal to 1. For example, nRows = 3 sets [0,0], [1,1] and [2,2].
            for (int i = 0; i < nRows; i++)
            {
                this.M_in[i, i] = 1.0; // initialize unit matrix
            }
        }

        // Creates Identity Matrix if nRows == nCols
        public static KeyMatrix CreateIdentityMatrix(int nRows)
        {
            // Delegates to the single-argument constructor, so the result is always square.
            return new KeyMatrix(nRows);
        }

        /// <summary>
        /// Allocates an nRows by nCols matrix through the base constructor and sets no values
        /// itself.
        /// </summary>
        public KeyMatrix(int nRows, int nCols)
            : base(nRows, nCols)
        { }

        public static KeyMatrix CreateConstantMatrix(int nRows, int nCols, double ConstValue=0)
        {
            // Negative sizes are rejected here, before the base constructor allocates anything. A
            // size of zero passes and gives a matrix with no elements.
            if (nRows < 0 || nCols < 0) { throw new Exception("Matrix number of rows or columns can not be negative!"); }
            KeyMatrix _M = new KeyMatrix(nRows, nCols);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    // Each element is written through the indexer, row by row. With the default
                    // ConstValue the matrix is filled with 0.
                    _M[r, c] = ConstValue;
                }
            }
            return _M;
        }

        /// <summary>
        /// Builds from another KeyMatrix through the base copy-style constructor. It is internal,
        /// so outside callers go through CloneMatrix.
        /// </summary>
        internal KeyMatrix(KeyMatrix M) : base(M)
        { }

        public static KeyMatrix CloneMatrix(KeyMatrix M)
        {
            return new KeyMatrix(M);
        }

        /// <summary>
        /// Wraps a caller-supplied two-dimensional array. Most operations in this class use it to
        /// turn a base-class result's toArray back into a KeyMatrix.
        /// </summary>
        public KeyMatrix(double[,] arr)
            : base(arr)
        { }

        internal KeyMatrix(int nRows, int nCols, double StartValue, double Interval)
            : base(nRows, nCols)
        {
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    // The value comes from the element's row-major position. For example, with
                    // nCols = 3, StartValue = 1 and Interval = 0.5, element [1,2] has position
                    // 1*3+2 = 5 and gets 1 + 0.5*5 = 3.5.
                    this.M_in[r, c] = StartValue + Interval * (r * nCols + c);
                }
            }
        }
        public static KeyMatrix CreateSequentielMatrix(int nRows, int nCols, double StartValue,
                                                double Interval)
        {
            return new KeyMatrix(nRows, nCols, StartValue, Interval);
        }


        /// <summary>
        /// Fills the matrix from a seeded System.Random, so the same seed and size always produce
        /// the same matrix.
        /// </summary>
        internal KeyMatrix(int nRows, int nCols, int nRandomSeed)
            : base(nRows, nCols)
        {
            Random RandGen = new Random(nRandomSeed);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    // NextDouble returns values in [0, 1). The draws are taken in row-major order,
                    // so changing the loop order would change which value lands in which cell.
                    this.M_in[r, c] = RandGen.NextDouble();
                }
            }
        }

        public static KeyMatrix CreateRandomMatrix(int nRows, int nCols, int nRandSeed)
        {
            return new KeyMatrix(nRows, nCols, nRandSeed);
        }

        /// <summary>
        /// Lays out the params values as nRows by nCols, reading them row by row. For example, 2, 3
        /// with the values 1 to 6 gives rows (1,2,3) and (4,5,6).
        /// </summary>
        public static KeyMatrix CreateMatrixWithElements(int nRows, int nCols,
                                           params double[] Elements)
        {
            return OneDimArrayToMatrix(Elements, nRows, nCols, true);
        }

        #region Construct From Vector(s)

        public KeyMatrix(List<KeyVector> VectorList, RowColDirection option)
        {
            // A null or empty list gives a 0 by 0 matrix instead of reaching the base vector
            // constructor.
            if (VectorList == null || VectorList.Count == 0)
            {
                this.M_in = new double[0, 0];
                return;
            }
            // Converts the list to an array, reuses the params-array constructor and takes over
            // that temporary matrix's M_in.
            this.M_in = new KeyMatrix(option, VectorList.ToArray()).M_in;
        }

        internal KeyMatrix(RowColDirection option, params KeyVector[] VectorArr)
        {
            // The base Matrix<double> constructor arranges the vectors according to option, and
            // its array becomes this matrix's storage.
            this.M_in = new Matrix<double>(option, VectorArr).toArray;
        }

        public static KeyMatrix VectorsToMatrix(RowColDirection RowColOpt,
                                   params KeyVector[] VectorArr)
        {
            return new KeyMatrix(RowColOpt, VectorArr);
        }

        #endregion



        #endregion

        #region Summation

        /// <summary>
        /// Sums the elements along the chosen direction. RowByRow gives a 1 by nCols row of column
        /// totals, ColByCol gives an nRows by 1 column of row totals, and AllElements gives a 1 by
        /// 1 grand total. For [[1,2],[3,4]] these are [4,6], [3;7] and [10].
        /// </summary>
        public KeyMatrix SumOfElements(RowColDirection rcd)
        {

            int RowCount, ColumnCount;
            double Sum;
            KeyMatrix result;
            // TargetMat is only another reference to this matrix, not a copy, and it is only read.
            KeyMatrix TargetMat = this;
            TargetMat.MatrixSize(out RowCount, out ColumnCount);

            switch (rcd)
            {
                case RowColDirection.RowByRow:
                    result = new KeyMatrix(1, ColumnCount);//空矩阵
                    for (int J = 0; J < ColumnCount; J++)//列数
                    {
                        // Sum is reset before each column, so every output cell holds only its own
                        // column's total. With zero rows, each cell is 0.
                        Sum = 0;//赋予结果矩阵result的每个值进行初始化
                        for (int i = 0; i < RowCount; i++)//行数
                        {
                            Sum += TargetMat[i, J];//对矩阵中的每一列求和，空矩阵中的每一个元素等于每一列求和的结果
                        }
                        result[0, J] = Sum;//返回结果矩阵

                    }

                    break;
                case RowColDirection.ColByCol:
                    result = new KeyMatrix(RowCount, 1);//空矩阵
                    for (int i = 0; i < RowCount; i++)//行数
                    {
                        // Reset for each row, so each entry of the nRows by 1 result holds only
                        // that row's total.
                        Sum = 0;//赋予结果矩阵result的每个值进行初始化
                        for (int J = 0; J < ColumnCount; J++)//列数
                        {
                            Sum += TargetMat[i, J];//对矩阵中的每一行求和，空矩阵中的每一个元素等于每一行求和的结果
                        }
                        result[i, 0] = Sum;
                    }

                    break;
                case RowColDirection.AllElements:
                    result = new KeyMatrix(1, 1);//空矩阵
                    // A single running total over all elements. A matrix with no elements gives 0.
                    Sum = 0;//赋予结果矩阵result的每个值进行初始化
                    for (int i = 0; i < RowCount; i++)//行数
                    {
                        for (int J = 0; J < ColumnCount; J++)//列数
                        {
                            Sum += TargetMat[i, J];//对矩阵中的每一个数求和，空矩阵中的结果等于之前的求和结果
                        }

                    }
                    result[0, 0] = Sum;//返回结果矩阵
                    break;
                default:
                    // Any RowColDirection value not handled above ends here.
                    throw new Exception("Invalid option for calculation!");
            }

            return result;
        }

        public double Sum()
        {
            // Takes the single cell of the AllElements result.
            return SumOfElements(RowColDirection.AllElements)[0, 0];
        }

        #endregion

        #region Formatting

        /// <summary>
        /// Renders each element with the G8 format, right-aligned in a 15-character field, and ends
        /// each row with Environment.NewLine. For example, 3.14159265358979 becomes "3.1415927"
        /// with six spaces in front. A null array gives "null"; a zero-row array gives an empty
        /// string.
        /// </summary>
        internal static string FormatMatrix(double[,] arr)
        {
            int Width = 15;
            string delimiter = Environment.NewLine;
            if (arr == null) { return "null"; }
            string result = "";
            // GetUpperBound plus one gives the length of each dimension, so a 2 by 3 array gives z
            // = 2 rows and s = 3 columns.
            int z = arr.GetUpperBound(0) + 1;
            int s = arr.GetUpperBound(1) + 1;
            for (int i = 0; i < z; i++)
            {
                for (int j = 0; j < s; j++)
                {
                    string f = arr[i, j].ToString("G8").PadLeft(Width, ' ');
                    // Strings are joined by repeated concatenation, one per element.
                    result = result + f;
                }
                result = result + delimiter;
            }
            return result;
        }

        internal static string FormatMatrix(KeyMatrix Mat)
        {
            return FormatMatrix(Mat.M_in);
        }

        public override string ToString()
        {
            return FormatMatrix(this.M_in);
        }

        public KeyMatrix Clone()
        {
            // Builds the new matrix from this matrix's M_in through the array constructor.
            return new KeyMatrix(this.M_in);
        }

        #endregion

        #region Math operations

        /// <summary>
        /// Converts through Matrix&lt;double&gt;.ArrayToMatrix_sec and then re-wraps the resulting
        /// array as a KeyMatrix.
        /// </summary>
        public static KeyMatrix ArrayToMatrix(double[,] arr)
        {
            Matrix<double> result = Matrix<double>.ArrayToMatrix_sec(arr);
            return new KeyMatrix(result.toArray);
        }

        /// <summary>
        /// ReadElementsRowByRow decides whether the flat array fills the matrix row by row or
        /// column by column. The shaping itself is done by the base OneDimArrayToMatrix_sec.
        /// </summary>
        public static KeyMatrix OneDimArrayToMatrix(double[] arr, int RowCount, int ColumnCount,
                                     bool ReadElementsRowByRow = true)
        {
            Matrix<double> result = Matrix<double>.OneDimArrayToMatrix_sec(arr, RowCount, ColumnCount,
                                                    ReadElementsRowByRow);
            return new KeyMatrix(result.toArray);
        }


        /// <summary>
        /// Transposes through the base method. A KeyMatrix is passed where a Matrix&lt;double&gt;
        /// is expected, and the result array is wrapped again.
        /// </summary>
        public static KeyMatrix Transpose(KeyMatrix M) // transpose matrix
        {
            Matrix<double> result = Matrix<double>.Transpose(M);
            return new KeyMatrix(result.toArray);
        }

        public KeyMatrix Transpose()
        {
            return KeyMatrix.Transpose(this);
        }

        /// <summary>
        /// Flattens the matrix into a single KeyVector in the order RCopt gives, using the base
        /// ToVector.
        /// </summary>
        public static KeyVector MatrixToVector(KeyMatrix M, RowColDirection RCopt)
        {
            Vector<double> result =
            Matrix<double>.ToVector(M, RCopt);

            return new KeyVector(result.toArray);
        }

        public KeyVector ToVector(RowColDirection RCopt)
        {
            return MatrixToVector(this, RCopt);
        }

        /// <summary>
        /// Uses the base single-argument ToVector, which is for a matrix that has only one row or
        /// one column.
        /// </summary>
        public static KeyVector OneDimMatrixToVector(KeyMatrix M)
        {
            Vector<double> result =
            Matrix<double>.ToVector(M);

            return new KeyVector(result.toArray);
        }

        /// <summary>
        /// Takes one row (nHorizontal) or one column (nVertical) at position ind as a KeyVector.
        /// The aggregation methods below use it to get each row or column.
        /// </summary>
        public static KeyVector ToVector(KeyMatrix M, MatrixAlignment rc, int ind)
        {
            Vector<double> result =
                Matrix<double>.ToVector(M, rc, ind);

            return new KeyVector(result.toArray);
        }

        //将某行转换成向量
        public static KeyVector RowToVector(KeyMatrix M, int ind)
        {
            // Checks the input before delegating: null or empty matrices, negative indices and
            // indices at or past nRows each throw with their own message.
            if (M == null || M.IsEmpty) { throw new Exception("Input Matrix is empty object"); }
            if (ind < 0) { throw new Exception("Specified index can not be negative!"); }
            if (ind >= M.nRows) { throw new Exception("Specified index is beyond matrix boundaries!"); }
            return KeyMatrix.ToVector(M, MatrixAlignment.nHorizontal, ind);
        }
        public KeyVector RowToVector(int ind)
        {
            return RowToVector(this, ind);
        }


        //将某列转换成向量
        public static KeyVector ColumnToVector(KeyMatrix M, int ind)
        {
            // Same checks as RowToVector, but the upper bound is nCols because a column is
            // selected.
            if (M == null || M.IsEmpty) { throw new Exception("Input Matrix is empty object"); }
            if (ind < 0) { throw new Exception("Specified index can not be negative!"); }
            if (ind >= M.nCols) { throw new Exception("Specified index is beyond matrix boundaries!"); }
            return KeyMatrix.ToVector(M, MatrixAlignment.nVertical, ind);
        }
        public KeyVector ColumnToVector(int ind)
        {
            return ColumnToVector(this, ind);
        }

        /// <summary>
        /// Selects the cells where the row indices in iVrows meet the column indices in iVcols,
        /// using the base Partition.
        /// </summary>
        public static KeyMatrix MatrixPartition(KeyMatrix M, NumVector iVrows, NumVector iVcols)
        {
            Matrix<double> result = Matrix<double>.Partition(M, iVrows, iVcols);
            return new KeyMatrix(result.toArray);
        }

        // Returns true division of matrix along its rows (no dividing in the middle of a row), basically partitioning to several small matrices based on group variables saved in vector
        public static KeyMatrix SelectRows(KeyMatrix M, NumVector iVrows)  // IVr: vector containing row data
        {
            // Returns a new matrix built from the rows listed in iVrows, using the base
            // RowPartition. The grouped aggregation methods use this to gather one group's rows.
            Matrix<double> result = Matrix<double>.RowPartition(M, iVrows);
            return new KeyMatrix(result.toArray);
        }
        public KeyMatrix SelectRows(NumVector iVrows)
        {
            return SelectRows(this, iVrows);
        }
        [Obsolete]
        public static KeyMatrix RowPartition(KeyMatrix M, NumVector iVrows)
        {
            // Makes the same call as SelectRows, and is marked [Obsolete].
            Matrix<double> result = Matrix<double>.RowPartition(M, iVrows);
            return new KeyMatrix(result.toArray);
        }

        //取不同列上的矩阵
        // Column version of RowPartition
        public static KeyMatrix SelectColumns(KeyMatrix M, NumVector iVcols)
        {
            // Column version of SelectRows: keeps the columns whose indices are in iVcols.
            Matrix<double> result = Matrix<double>.ColPartition(M, iVcols);
            return new KeyMatrix(result.toArray);
        }
        public KeyMatrix SelectColumns(NumVector iVcols)
        {
            return SelectColumns(this, iVcols);
        }

        [Obsolete]
        public static KeyMatrix ColPartition(KeyMatrix M, NumVector iVcols)
        {
            // Makes the same call as SelectColumns, and is marked [Obsolete].
            Matrix<double> result = Matrix<double>.ColPartition(M, iVcols);
            return new KeyMatrix(result.toArray);
        }


        /// <summary>
        /// Places M2 into M1 at the cells where RowInd meets ColInd, through the base
        /// AssignToPartition, and wraps the resulting array.
        /// </summary>
        public static KeyMatrix AssignMatrixToPartition(KeyMatrix M1, NumVector RowInd, NumVector ColInd, KeyMatrix M2)
        {
            Matrix<double> result = Matrix<double>.AssignToPartition(M1, RowInd, ColInd, M2);
            return new KeyMatrix(result.toArray);
        }
        public static KeyMatrix AssignScalarToPartition(KeyMatrix M1, NumVector RowInd, NumVector ColInd, double x)
        {
            // Scalar version: the base AssignToPartition overload writes the value x into every
            // selected cell.
            Matrix<double> result = Matrix<double>.AssignToPartition(M1, RowInd, ColInd, x);
            return new KeyMatrix(result.toArray);
        }


        // Each element of the first matrix is multiplied by the corresponding element of 
        //the second matrix and placed accordingly in the result matrix
        public static KeyMatrix MultiplyElementWise(KeyMatrix M1, KeyMatrix M2)
        {
            int nRows, nCols;

            // Null or empty operands throw before the size check, because reading nRows from a
            // null matrix would fail.
            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new Exception("Can NOT multiply empty matrices !");
            }
            else if (M1.nRows != M2.nRows || M1.nCols != M2.nCols)
            {
                throw new Exception("For element-wise multiplication matrix sizes should be identical!");
            }
            else
            {
                nRows = M1.nRows;
                nCols = M1.nCols;
            }

            KeyMatrix result = new KeyMatrix(nRows, nCols);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    // Multiplies element by element (Hadamard product), not as a matrix product.
                    // For example, [[1,2]] and [[3,4]] give [[3,8]].
                    result[r, c] = M1[r, c] * M2[r, c];
                }
            }
            return result;
        }


        // Each element of the first matrix is divided by the corresponding element of 
        //the second matrix and placed accordingly in the result matrix
        public static KeyMatrix DivideElementWise(KeyMatrix M1, KeyMatrix M2)
        {
            int nRows, nCols;

            // Same checks and result shape as MultiplyElementWise.
            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new Exception("Can NOT multiply empty matrices !");
            }
            else if (M1.nRows != M2.nRows || M1.nCols != M2.nCols)
            {
                throw new Exception("For element-wise multiplication matrix sizes should be identical!");
            }
            else
            {
                nRows = M1.nRows;
                nCols = M1.nCols;
            }

            KeyMatrix result = new KeyMatrix(nRows, nCols);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    // Uses floating-point division, so a zero divisor gives infinity or NaN rather
                    // than an exception.
                    result[r, c] = M1[r, c] / M2[r, c];
                }
            }
            return result;
        }

        public static KeyMatrix AddMatrices(KeyMatrix M1, KeyMatrix M2)
        {
            int nRows, nCols;

            // Both operands must be non-empty and the same size; otherwise the method throws
            // before any result is allocated.
            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new Exception("Can NOT add empty matrices !");
            }
            else if (M1.nRows != M2.nRows || M1.nCols != M2.nCols)
            {
                throw new Exception("Matrices should be of the same size: nRows & nCols !");
            }
            else
            {
                nRows = M1.nRows;
                nCols = M1.nCols;
            }

            KeyMatrix result = new KeyMatrix(nRows, nCols);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    result[r, c] = M1[r, c] + M2[r, c];
                }
            }
            return result;
        }
        /// <summary>
        /// The + operator uses AddMatrices, so it has the same checks and exceptions.
        /// </summary>
        public static KeyMatrix operator +(KeyMatrix M1, KeyMatrix M2)
        {
            return AddMatrices(M1, M2);
        }


        public static KeyMatrix AddScalarToMatrix(KeyMatrix M, double x)
        {
            int nRows, nCols;

            // Only an empty or null matrix is rejected; x can be any double.
            if (M == null || M.IsEmpty) { throw new Exception("Can NOT transpose empty matrix !"); }
            nRows = M.nRows;
            nCols = M.nCols;

            KeyMatrix result = new KeyMatrix(nRows, nCols);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    result[r, c] = M[r, c] + x;
                }
            }
            return result;
        }
        public KeyMatrix AddScalar(double x)
        {
            return KeyMatrix.AddScalarToMatrix(this, x);
        }


        /// <summary>
        /// The matrix + double operator only; there is no double + matrix form here.
        /// </summary>
        public static KeyMatrix operator +(KeyMatrix M, double x)
        {
            return AddScalarToMatrix(M, x);
        }

        public static KeyMatrix MultiplyMatrixWithScalar(KeyMatrix M, double x)
        {
            int nRows, nCols;

            if (M == null || M.IsEmpty) { throw new Exception("Can NOT multiply empty matrix !"); }
            nRows = M.nRows;
            nCols = M.nCols;

            KeyMatrix result = new KeyMatrix(nRows, nCols);
            for (int r = 0; r < nRows; r++)
            {
                for (int c = 0; c < nCols; c++)
                {
                    result[r, c] = M[r, c] * x;
                }
            }
            return result;
        }
        /// <summary>
        /// Only matrix * double is defined; writing double * matrix would not use this operator.
        /// </summary>
        public static KeyMatrix operator *(KeyMatrix M, double x)
        {
            return MultiplyMatrixWithScalar(M, x);
        }

        public static KeyMatrix MultiplyMatrices(KeyMatrix M1, KeyMatrix M2)
        {
            KeyMatrix result;

            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new Exception("Can NOT multiply empty matrices !");
            }
            else if (M1.nCols != M2.nRows)
            {
                throw new Exception("For multiplication columns of 1st matrix"
                                    + " should match rows of 2nd matrix !");
            }
            else
            {
                result = new KeyMatrix(M1.nRows, M2.nCols);
            }


            for (int r = 0; r < M1.nRows; r++)
            {
                for (int c = 0; c < M2.nCols; c++)
                {
                    double s = 0;
                    // Each result cell is the dot product of row r of M1 and column c of M2. For
                    // example, [[1,2]] times [[3],[4]] gives 1*3+2*4 = 11.
                    for (int i = 0; i < M1.nCols; i++)
                    {
                        s = s + M1[r, i] * M2[i, c];
                    }
                    result[r, c] = s;
                }
            }
            return result;
        }
        public static KeyMatrix operator *(KeyMatrix M1, KeyMatrix M2)
        {
            return MultiplyMatrices(M1, M2);
        }

        /// <summary>
        /// Scales the rows or the columns of M by the entries of V. RowByRow multiplies every cell
        /// of row r by V[r] and needs V's length to equal nRows. ColByCol multiplies every cell of
        /// column c by V[c] and needs it to equal nCols. For [[1,2],[3,4]] with V = (10,100),
        /// RowByRow gives [[10,20],[300,400]].
        /// </summary>
        public static KeyMatrix MultiplyWithVector(KeyMatrix M, KeyVector V, RowColDirection MultiplyOption)
        {
            KeyMatrix result;
            if (M == null || M.IsEmpty) { throw new Exception("Can NOT multiply empty matrix !"); }
            if (V == null || V.IsEmpty) { throw new Exception("Can NOT multiply empty vector !"); }
            result = new KeyMatrix(M.nRows, M.nCols);
            switch (MultiplyOption)
            {
                case RowColDirection.RowByRow:
                    if (M.nRows != V.nLength)
                    {
                        throw new Exception("Number of rows in Matrix and vector should be same !");
                    }
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            result[r, c] = M[r, c] * V[r];
                        }
                    }
                    break;
                case RowColDirection.ColByCol:
                    if (M.nCols != V.nLength)
                    {
                        throw new Exception("Number of columns in Matrix and vector should be same !");
                    }
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            result[r, c] = M[r, c] * V[c];
                        }
                    }
                    break;
                default:
                    // For any other option the freshly allocated result is returned without these
                    // loops writing to it.
                    break;
            }
            return result;
        }


        /// <summary>
        /// Computes the determinant by Gaussian elimination on a clone of M_in, so M itself is not
        /// changed. The pivots are multiplied together, and the sign flips for each column swap.
        /// </summary>
        public static double Determinant(KeyMatrix M)
        {
            if (M == null || M.IsEmpty) { throw new Exception("Can NOT calculate determinant of empty matrix !"); }
            int r, c, p;
            double[,] arr;
            double temp, det;

            int nRows = M.nRows;
            int nCols = M.nCols;
            if (nRows != nCols)
            {
                throw new Exception("Matrix should be square to find determinant !");
            }
            int N = nCols;
            //-----------
            // Init.
            //-----------
            int max = N - 1;
            // The elimination overwrites arr, so it works on a clone instead of the matrix's own
            // storage.
            arr = (double[,])M.M_in.Clone();
            det = 1;
            //-----------
            // Calculation
            //-----------
            for (c = 0; c < N; c++)
            {
                // A zero pivot is handled by searching along row c for a nonzero entry and
                // swapping that whole column with column c from row c down. Each swap flips the
                // sign of det. For [[0,2],[3,4]], columns 0 and 1 swap to give [[2,0],[4,3]], and
                // det becomes -1.
                if (arr[c, c] == 0) // if diagonal element is 0, interchange rows 
                {
                    p = c;
                    // p stops at max, so when the scan ends on a zero the check below returns 0
                    // straight away.
                    while (p < max && arr[c, p] == 0)
                    {
                        p++;
                    }
                    if (arr[c, p] == 0)     // if all elements below in the collumn are zero 
                    {                       // determinant becomes zero
                        return 0;
                    }
                    for (r = c; r <= max; r++)
                    {
                        temp = arr[r, p];
                        arr[r, p] = arr[r, c];
                        arr[r, c] = temp;
                    }
                    det = -det;
                }
                double x = arr[c, c];
                // det collects the product of the pivots. In the [[0,2],[3,4]] example, the pivots
                // 2 and 3 give -1*2*3 = -6, which equals 0*4 - 2*3.
                det = det * x;

                // sweep
                if (c < max)
                {
                    int s = c + 1;
                    for (r = s; r <= max; r++)
                    {
                        for (p = s; p <= max; p++)
                        {
                            // Subtracts a multiple of pivot row c from each lower row so that
                            // column c below the pivot is zero in effect. Only columns after c are
                            // updated, because column c is not read again.
                            arr[r, p] = arr[r, p] - arr[r, c] * (arr[c, p] / x);
                        }

                    }
                }
            }
            //----------
            // output
            //----------
            return det;
        }

        public double Determinant()
        {
            return KeyMatrix.Determinant(this);
        }


        /// <summary>Calculate inverse of a square matrix using Gauss-Jordan Method
        /// </summary>
        public static KeyMatrix Inverse(KeyMatrix M)
        {
            // Checks that M is non-empty and square, and that its determinant is not exactly 0,
            // before any elimination starts.
            if (M == null || M.IsEmpty) { throw new Exception("Can NOT calculate inverse of empty matrix !"); }
            int nRows = M.nRows;
            int nCols = M.nCols;
            if (nRows != nCols)
            {
                throw new Exception("Matrix should be square to invert !");
            }
            if (KeyMatrix.Determinant(M) == 0)
            {
                throw new Exception("Determinant is zero.  Matrix is not invertible !");
            }
            double[,] a = (double[,])M.M_in.Clone();  // converting to 2-D undeRowColDirection array to facilitate matrix manupulation
            int r_c;
            r_c = nRows - 1;
            // b starts as the identity. Every column operation applied to a is applied to b as
            // well, so when a has become the identity, b holds the inverse.
            double[,] b = new double[r_c + 1, r_c + 1];
            for (int i = 0; i <= r_c; i++)
            {
                for (int j = 0; j <= r_c; j++)
                {
                    b[j, i] = 0;
                }
                b[i, i] = 1;
            }

            double t;  // temp value
            for (int i = 0; i <= r_c; i++)
            {
                // A pivot smaller than 1e-10 in size is repaired by adding to column i the first
                // later column j whose entry in row i is above that threshold. The same column is
                // added in b.
                if (Math.Abs(a[i, i]) < 1e-10)
                {
                    for (int j = i + 1; j <= r_c; j++)
                    {
                        if (i != j)
                        {
                            if (Math.Abs(a[i, j]) > 1e-10)
                            {
                                for (int k = 0; k <= r_c; k++)
                                {
                                    a[k, i] = a[k, i] + a[k, j];
                                    b[k, i] = b[k, i] + b[k, j];
                                }
                                break;
                            }
                        }
                    }
                }
                //compute inverse	
                t = 1 / a[i, i];
                for (int j = 0; j <= r_c; j++)
                {
                    a[j, i] = t * a[j, i];
                    b[j, i] = t * b[j, i];
                }
                for (int j = 0; j <= r_c; j++)
                {
                    if (j != i)
                    {
                        // Removes row i's entry from every other column j by subtracting t times
                        // column i. After all i, a is the identity and b is the inverse of M.
                        t = a[i, j];
                        for (int k = 0; k <= r_c; k++)
                        {
                            a[k, j] = a[k, j] - t * a[k, i];
                            b[k, j] = b[k, j] - t * b[k, i];
                        }
                    }
                }
            }
            return new KeyMatrix(b);
        }

        public KeyMatrix Inverse()
        {
            return Inverse(this);
        }

        /// <summary>
        /// Appends M2 beside or below M1 according to malign, using the base Append. The grouped
        /// aggregation methods use the vertical form to stack group results.
        /// </summary>
        public static KeyMatrix AppendMatrix(KeyMatrix M1, KeyMatrix M2, MatrixAlignment malign)
        {
            Matrix<double> result = Matrix<double>.Append(M1, M2, malign);
            return new KeyMatrix(result.toArray);
        }

        public KeyMatrix AppendMatrix(KeyMatrix M2, MatrixAlignment malign)
        {
            return AppendMatrix(this, M2, malign);
        }


        # endregion

        #region Aggregation

        //  Aggr Options: Sum, Min, Max, Average
        public static KeyMatrix AggregateMatrix(KeyMatrix M, RowColDirection RowColDir, AggregateOption AggrOpt)
        {
            // Reduces each row, each column, or the whole matrix with Sum, Min, Max or Average.
            // RowByRow gives an nRows by 1 column (for [[1,2],[3,4]] with nSum, [3;7]), ColByCol
            // gives a 1 by nCols row ([4,6]), and AllElements gives 1 by 1 ([10]). RowByRow here
            // is oriented opposite to SumOfElements.
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Can NOT calculate aggregation for empty matrix !");
            }
            KeyMatrix result;
            double[] MatrixRowColValues;
            int Index;
            switch (RowColDir)
            {
                case RowColDirection.RowByRow:
                    result = new KeyMatrix(M.nRows, 1);
                    for (Index = 0; Index < M.nRows; Index++)  // aggregration is to produce one value, therefore only 1 loop needed.
                    {
                        // Each row is taken out as a plain array so that the LINQ Sum, Min, Max
                        // and Average methods can reduce it.
                        MatrixRowColValues = ToVector(M, MatrixAlignment.nHorizontal, Index).toArray;
                        switch (AggrOpt)
                        {
                            case AggregateOption.nSum:
                                result[Index, 0] = MatrixRowColValues.Sum();
                                break;
                            case AggregateOption.nMin:
                                result[Index, 0] = MatrixRowColValues.Min();
                                break;
                            case AggregateOption.nMax:
                                result[Index, 0] = MatrixRowColValues.Max();
                                break;
                            case AggregateOption.nAvg:
                                result[Index, 0] = MatrixRowColValues.Average();
                                break;
                            default:
                                throw new Exception("Invalid option for calculation !");
                        }
                    }
                    break;
                case RowColDirection.ColByCol:
                    result = new KeyMatrix(1, M.nCols);
                    for (Index = 0; Index < M.nCols; Index++)  // aggregration is to produce one value, therefore only 1 loop needed.
                    {
                        MatrixRowColValues = ToVector(M, MatrixAlignment.nVertical, Index).toArray;
                        switch (AggrOpt)
                        {
                            case AggregateOption.nSum:
                                result[0, Index] = MatrixRowColValues.Sum();
                                break;
                            case AggregateOption.nMin:
                                result[0, Index] = MatrixRowColValues.Min();
                                break;
                            case AggregateOption.nMax:
                                result[0, Index] = MatrixRowColValues.Max();
                                break;
                            case AggregateOption.nAvg:
                                result[0, Index] = MatrixRowColValues.Average();
                                break;
                            default:
                                throw new Exception("Invalid option for calculation !");
                        }
                    }
                    break;
                case RowColDirection.AllElements:
                    result = new KeyMatrix(1, 1);
                    // Flattens the matrix row by row into one array, so all elements go through a
                    // single LINQ reduction.
                    MatrixRowColValues = MatrixToVector(M, RowColDirection.RowByRow).toArray;
                    switch (AggrOpt)
                    {
                        case AggregateOption.nSum:
                            result[0, 0] = MatrixRowColValues.Sum();
                            break;
                        case AggregateOption.nMin:
                            result[0, 0] = MatrixRowColValues.Min();
                            break;
                        case AggregateOption.nMax:
                            result[0, 0] = MatrixRowColValues.Max();
                            break;
                        case AggregateOption.nAvg:
                            result[0, 0] = MatrixRowColValues.Average();
                            break;
                        default:
                            throw new Exception("Invalid option for calculation !");
                    }
                    break;
                default:
                    throw new Exception("Invalid option for calculation !");
            }
            return result;
        }

        /// <summary>
        /// Reduces each column to one value with its own option, giving a 1 by nCols row. A null or
        /// empty matrix gives an empty matrix.
        /// </summary>
        public static KeyMatrix AggregateMatrix(KeyMatrix M, AggregateOption[] AggrOptPerColumn)
        {
            if (M == null || M.IsEmpty)
            {
                return new KeyMatrix();
            }

            // A non-empty option array must have exactly one option per column.
            if (AggrOptPerColumn != null && AggrOptPerColumn.Length > 0)
            {
                if (M.nCols != AggrOptPerColumn.Length)
                {
                    throw new Exception("Size mismatch between matrix and Aggregation Options !");
                }
            }

            // With no options at all, every column is summed through the ColByCol overload.
            if (AggrOptPerColumn == null || AggrOptPerColumn.Length==0)
            {
                return AggregateMatrix(M: M, RowColDir: RowColDirection.ColByCol, AggrOpt: AggregateOption.nSum);
            }

            
            KeyMatrix result = new KeyMatrix(1, M.nCols);
            for (int i = 0; i < M.nCols; i++)
            {
                KeyVector Vec = ToVector(M, MatrixAlignment.nVertical, i);
                // Each column becomes a KeyVector and is reduced by KeyVector.Aggregate with the
                // option at the same position.
                result[0, i] = KeyVector.Aggregate(Vec, AggrOptPerColumn[i]);
            }
            return result;
       }
         
       /// <summary>
       /// Like the per-column option overload, but each column is passed to a caller-supplied
       /// AggregateVector delegate. Here a null delegate array is a size mismatch and throws,
       /// instead of falling back to sums.
       /// </summary>
       internal static KeyMatrix AggregateMatrixUserFunc(KeyMatrix M, AggregateVector[] AggrFuncPerColumn)
       {
            if (M == null || M.IsEmpty)
            {
                return new KeyMatrix();
            }

            if (AggrFuncPerColumn == null || M.nCols != AggrFuncPerColumn.Length)
            {
                throw new Exception("Size mismatch between matrix and Aggregation function vector !");
            }

            KeyMatrix result = new KeyMatrix(1, M.nCols);
            for (int i = 0; i < M.nCols; i++)
            {
                KeyVector Vec = KeyMatrix.ToVector(M, MatrixAlignment.nVertical, i);
                result[0, i] = AggrFuncPerColumn[i](Vec);
            }
            return result;
       }
            

       /// <summary>
       /// Aggregates M group by group. RowID holds one group ID per row; NumVector.RowMap turns it
       /// into a dictionary keyed by group, where each value is used as the list of row indices for
       /// SelectRows. Each group's rows are reduced to a single row, so the result has one row per
       /// dictionary key.
       /// </summary>
       internal static KeyMatrix AggregateSubMatrices(KeyMatrix M, NumVector RowID,
                                                      AggregateOption[] AggrOptPerColumn)
       {
            if (M == null || M.IsEmpty)
            {
                return new KeyMatrix();
            }

            // RowID must have one entry per row of M.
            if (M.nRows != RowID.nLength)
            {
                throw new Exception("Size mismatch between matrix and Ungrouped vector of group IDs !");
            }

            if (AggrOptPerColumn != null && AggrOptPerColumn.Length != 0)
            {
                if (M.nCols != AggrOptPerColumn.Length)
                {
                    throw new Exception("Size mismatch between matrix and Aggregation Options !");
                }
            }

            Dictionary<int, NumVector> rowMap = NumVector.RowMap(RowID);
            // Begins as an empty matrix; each group's 1 by nCols aggregate is appended below the
            // rows collected so far. Rows follow the order in which rowMap.Keys is enumerated.
            KeyMatrix result = new KeyMatrix();
            foreach (var item in rowMap.Keys)
            {
                KeyMatrix partMatrix = KeyMatrix.SelectRows(M, rowMap[item]);
                result = KeyMatrix.AppendMatrix(result,
                                KeyMatrix.AggregateMatrix(partMatrix, AggrOptPerColumn),
                                MatrixAlignment.nVertical);
            }
            return result;
        }

        /// <summary>
        /// The same group-by-group process as AggregateSubMatrices, but each group's columns are
        /// reduced by the caller-supplied delegates through AggregateMatrixUserFunc.
        /// </summary>
        internal static KeyMatrix AggregateSubMatricesUserFunc(KeyMatrix M, NumVector RowID, AggregateVector[] AggrFuncPerColumn)
        {
            if (M == null || M.IsEmpty)
            {
                return new KeyMatrix();
            }

            if (M.nRows != RowID.nLength)
            {
                throw new Exception("Size mismatch between matrix and Ungrouped vector of group IDs !");
            }

            // The delegate array is required here and must match the column count; without it
            // there would be nothing to apply to each group.
            if (AggrFuncPerColumn == null || M.nCols != AggrFuncPerColumn.Length)
            {
                throw new Exception("Size mismatch between matrix and Aggregation Function array !");
            }

            Dictionary<int, NumVector> rowMap = NumVector.RowMap(RowID);
            KeyMatrix result = new KeyMatrix();
            foreach (var item in rowMap.Keys)
            {
                KeyMatrix partMatrix = KeyMatrix.SelectRows(M, rowMap[item]);
                result = KeyMatrix.AppendMatrix(result,
                                KeyMatrix.AggregateMatrixUserFunc(partMatrix, AggrFuncPerColumn),
                                MatrixAlignment.nVertical);
            }
            return result;
        }

        #endregion

        #region Math. Operations

        /// <summary>
        /// Passes the row matching to the base Matrix&lt;double&gt;.MatchRows, with the option to
        /// treat JokerValue as a wildcard.
        /// </summary>
        internal static NumVector MatchRows(KeyMatrix M, KeyVector V, bool JokerMatchesAllValues, double JokerValue = 0.0)
        {
            return Matrix<double>.MatchRows(M, V, JokerMatchesAllValues, JokerValue);
        }

        internal static NumMatrix MatchRows(KeyMatrix M1, KeyMatrix M2, bool JokerMatchesAllValues, double JokerValue=0.0)
        {
            return Matrix<double>.MatchRows(M1, M2, JokerMatchesAllValues, JokerValue);
        }


        /// <summary>
        /// Delegate for a single-argument function that maps a TIn element to a Tout result.
        /// MathOperation uses it with double input.
        /// </summary>
        internal delegate Tout SingleArgMathOperation<Tout, TIn>(TIn x);

        /// <summary>
        /// Applies opr to every element and collects the results in a Matrix&lt;Tout&gt; of the
        /// same size, so the output type can differ from double.
        /// </summary>
        internal static Matrix<Tout> MathOperation<Tout>(KeyMatrix M, SingleArgMathOperation<Tout,double> opr)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Input Matrix can NOT be empty !");
            }
            Matrix<Tout> result = new Matrix<Tout>(M.nRows, M.nCols);
            for (int r = 0; r < M.nRows; r++)
            {
                for (int c = 0; c < M.nCols; c++)
                {
                    // Each result cell depends only on the matching input cell, so the order in
                    // which cells are visited does not change the result.
                    result[r, c] = opr(M[r, c]);
                }
            }
            return result;
        }

        internal static KeyMatrix MathOprSin(KeyMatrix M)
        {
            // The method group Math.Sin is converted to the delegate type, and the result is
            // wrapped back into a KeyMatrix.
            return new KeyMatrix(MathOperation<double>(M, Math.Sin).toArray);
        }

        internal static KeyMatrix MathOprAbs(KeyMatrix M)
        {
            return new KeyMatrix(MathOperation<double>(M, Math.Abs).toArray);
        }

        internal static KeyMatrix MathOprCeiling(KeyMatrix M)
        {
            return new KeyMatrix(MathOperation<double>(M, Math.Ceiling).toArray);
        }

        internal static KeyMatrix MathOprFloor(KeyMatrix M)
        {
            return new KeyMatrix(MathOperation<double>(M, Math.Floor).toArray);
        }

        internal static KeyMatrix MathOprRound(KeyMatrix M)
        {
            // This uses the Math.Round(double) overload, which rounds midpoints to the nearest
            // even number. For example, 2.5 becomes 2 and 3.5 becomes 4.
            return new KeyMatrix(MathOperation<double>(M, Math.Round).toArray);
        }

        /// <summary>
        /// Maps every element through a caller-supplied OperationOnScalar delegate, casting each
        /// result to double.
        /// </summary>
        public static KeyMatrix OperationOnElements(KeyMatrix M, OperationOnScalar<double> MathOpr)
        {
            KeyMatrix result;
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Input matrix can NOT be empty !");
            }
            result = new KeyMatrix(M.nRows, M.nCols);
            for (int r = 0; r < M.nRows; r++)
            {
                for (int c = 0; c < M.nCols; c++)
                {
                    result[r, c] = (double)MathOpr(M[r, c]);
                }
            }
            return result;
        }

        public static KeyMatrix OperationOnElements_OP(KeyMatrix M, OperationOnScalar_OP<double> MathOpr,
                                                       params Object[] OtherParameters)
        {
            KeyMatrix result;
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Input matrix can NOT be empty !");
            }
            result = new KeyMatrix(M.nRows, M.nCols);
            for (int r = 0; r < M.nRows; r++)
            {
                for (int c = 0; c < M.nCols; c++)
                {
                    // The same OtherParameters array is passed for every element, so extra
                    // arguments act as settings shared by all cells.
                    result[r, c] = (double)MathOpr(M[r, c], OtherParameters);
                }
            }
            return result;
        }


        #endregion

        #region Matching

        /// <summary>
        /// Scans M in row-major order and records the row and column of every element that meets
        /// the comparison with SearchValue, in two parallel index vectors. For [[1,5],[7,2]] with
        /// Larger than 4, RowInd is (0,1) and ColInd is (1,0), and IfFound is true.
        /// </summary>
        public static void FindElements(KeyMatrix M, ComparisonOption comp, double SearchValue,
                                        out NumVector RowInd, out NumVector ColInd, out bool IfFound)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Can NOT find elements in empty matrices !");
            }
            // IfFound is set before the search so that it stays false when nothing matches.
            IfFound = false;
            List<int> RowIndList = new List<int>();
            List<int> ColIndList = new List<int>();
            switch (comp)
            {
                case ComparisonOption.Equal:
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            // Exact equality of doubles: values that differ only by rounding do
                            // not match, and a NaN element never equals anything.
                            if (M[r, c] == SearchValue)
                            {
                                RowIndList.Add(r);
                                ColIndList.Add(c);
                            }
                        }
                    }
                    break;
                case ComparisonOption.NotEqual:
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            // Because NaN never compares equal, NaN elements always count as
                            // NotEqual.
                            if (M[r, c] != SearchValue)
                            {
                                RowIndList.Add(r);
                                ColIndList.Add(c);
                            }
                        }
                    }
                    break;
                case ComparisonOption.Larger:
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            if (M[r, c] > SearchValue)
                            {
                                RowIndList.Add(r);
                                ColIndList.Add(c);
                            }
                        }
                    }
                    break;
                case ComparisonOption.Smaller:
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            if (M[r, c] < SearchValue)
                            {
                                RowIndList.Add(r);
                                ColIndList.Add(c);
                            }
                        }
                    }
                    break;
                case ComparisonOption.LargerOrEqual:
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            if (M[r, c] >= SearchValue)
                            {
                                RowIndList.Add(r);
                                ColIndList.Add(c);
                            }
                        }
                    }
                    break;
                case ComparisonOption.SmallerOrEqual:
                    for (int r = 0; r < M.nRows; r++)
                    {
                        for (int c = 0; c < M.nCols; c++)
                        {
                            if (M[r, c] <= SearchValue)
                            {
                                RowIndList.Add(r);
                                ColIndList.Add(c);
                            }
                        }
                    }
                    break;
                default:
                    throw new Exception("Unknown search option !");
            }
            // The two lists always grow together, so checking one of them is enough.
            if (RowIndList.Count() > 0)
            {
                IfFound = true;
                RowInd = new NumVector(RowIndList.ToArray());
                ColInd = new NumVector(ColIndList.ToArray());
            }
            else
            {
                // When nothing matches, both outputs are set to new empty NumVectors, never null,
                // so callers can use them without a null check.
                RowInd = new NumVector();
                ColInd = new NumVector();
            }
        }

        public void FindElements(ComparisonOption comp, double SearchValue,
                                        out NumVector RowInd, out NumVector ColInd, out bool IfFound)
        {
            KeyMatrix.FindElements(this, comp, SearchValue, out RowInd, out ColInd, out IfFound);
        }

        #endregion

        #region Combination

        /// <summary>
        /// Joins V to M as repeated columns, on the left when AppendToLeft is true, using the base
        /// method. An empty base result becomes a fresh empty KeyMatrix instead of being wrapped.
        /// </summary>
        internal static KeyMatrix AppendVectorAsRepeatedColumns(KeyMatrix M,
                                        KeyVector V, bool AppendToLeft = true)
        {
            Matrix<double> result =
                Matrix<double>.AppendVectorAsRepeatedColumns(M, V, AppendToLeft);
            if (result.IsEmpty) { return new KeyMatrix(); }
            else { return new KeyMatrix(result.toArray); }
        }

        /// <summary>
        /// Builds a matrix from combinations of the given value sets, using the base
        /// GenerateMatrixByCombinations.
        /// </summary>
        public static KeyMatrix GenerateMatrixByCombinations(params KeyVector[] ValueSets)
        {
            Matrix<double> result =
                Matrix<double>.GenerateMatrixByCombinations<double>(ValueSets);
            return new KeyMatrix(result.toArray);
        }

        #endregion
    }
}
