/*
 * Implements integer matrices on top of Matrix<int>, keeping the cells in the inherited M_in
 * array. Creation and arithmetic methods here check their arguments and write every result cell
 * into a new NumMatrix. Structural work such as partitioning, appending, transposing and
 * flattening is done by Matrix<int> statics, and each result's toArray is wrapped back into a
 * NumMatrix or NumVector. The row-level methods (FindElements, MatchRows, UniqueRows, SortRows)
 * pull rows out with ToVector and compare or order them with NumVector.Match and NumVector.Sort1.
 * MatchRows pads with -1 where a row has no further match, and MatchMatrixToMatchList reads that
 * padding back. The TextMatrix conversions at the end map one chosen integer to null strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex
{
    public partial class NumMatrix : Matrix<int>
    {
        /// <summary>
        /// Leaves the shape entirely to the base parameterless constructor; UniqueRows, SortRows
        /// and AppendVectorAsRepeatedColumns return a matrix made this way as their empty result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix() : base() { }

        #region Creating matrix
        /// <summary>
        /// Asks the base for an nRows by nRows matrix and then writes 1 on the main diagonal; cells
        /// off the diagonal keep whatever the base constructor stored. For nRows = 3 the loop sets
        /// [0,0], [1,1] and [2,2].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix(int nRows) : base(nRows, nRows)
        {
            for (int i0 = 0; i0 < nRows; i0++)
            {
                this.M_in[i0, i0] = 1;
            }
        }

        /// <summary>
        /// The arithmetic methods below use this as a blank result buffer and then write every cell
        /// themselves, so their results do not depend on how the base initialises cells.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix(int nRows, int nCols) : base(nRows, nCols) { }

        /// <summary>
        /// CloneMatrix and the one-row case of UniqueRows build their results through this
        /// constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumMatrix(NumMatrix M) : base(M) { }

        /// <summary>
        /// Every wrapper below that calls a Matrix&lt;int&gt; static turns its toArray result back
        /// into a NumMatrix through this constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumMatrix(int[,] arr) : base(arr) { }

        /// <summary>
        /// Fills an arithmetic sequence in row-major order; the arithmetic is plain int, so large
        /// sizes or intervals can exceed the int range.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumMatrix(int nRows, int nCols, int StartValue, int Interval) : base(nRows, nCols)
        {
            for (int i0 = 0; i0 < nRows; i0++)
            {
                for (int i1 = 0; i1 < nCols; i1++)
                {
                    // The index i0 * nCols + i1 counts cells from the top left. With nRows = 2,
                    // nCols = 3, StartValue = 10 and Interval = 5 the rows are 10 15 20 and 25 30
                    // 35. Interval 0 gives a constant matrix, which MatchRows uses to pre-fill -1.
                    this.M_in[i0, i1] = StartValue + Interval * (i0 * nCols + i1);
                }
            }
        }

        /// <summary>
        /// Seeds System.Random with nRandomSeed and draws cells in row-major order, so the same
        /// seed, size and bounds reproduce the same matrix on the same runtime.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumMatrix(int nRows, int nCols, int nRandomSeed, int minValue, int maxValue) : base(nRows, nCols)
        {
            System.Random rGenerator = new System.Random(nRandomSeed);

            for (int i0 = 0; i0 < nRows; i0++)
            {
                for (int i1 = 0; i1 < nCols; i1++)
                {
                    // Random.Next treats maxValue as exclusive, so values lie in [minValue,
                    // maxValue). It returns minValue when the two bounds are equal and throws when
                    // minValue is greater than maxValue.
                    this.M_in[i0, i1] = rGenerator.Next(minValue, maxValue);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumMatrix(List<NumVector> VectorList, RowColDirection option)
        {
            // A null or empty list yields a 0 by 0 array instead of reaching the vector
            // constructor.
            if (VectorList == null || VectorList.Count == 0)
            {
                M_in = new int[0, 0];
                return;
            }

            // A non-empty list is copied to an array and built by the params constructor; only
            // that matrix's backing array is kept.
            M_in = new NumMatrix(option, VectorList.ToArray()).M_in;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal NumMatrix(RowColDirection option, params NumVector[] VectorArr)
        {
            // The Matrix<int> constructor lays the vectors out as rows or as columns according to
            // option; this constructor only adopts the resulting array.
            M_in = new Matrix<int>(option, VectorArr).toArray;
        }
        #endregion

        #region Matrix initialising functions

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CreateEmptyMatrix()
        {
            return new NumMatrix();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CreateIdentityMatrix(int nRows)
        {
            return new NumMatrix(nRows);
        }

        /// <summary>
        /// Checks for negative sizes before allocating. A size of zero gives empty loops and a
        /// matrix without cells.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CreateConstantMatrix(int nRows, int nCols, int ConstValue = 0)
        {
            if (nRows < 0 || nCols < 0)
            {
                throw new System.Exception("Negative matrix size parameter.");
            }
            NumMatrix M = new NumMatrix(nRows, nCols);
            for (int i0 = 0; i0 < nRows; i0++)
            {
                for (int i1 = 0; i1 < nCols; i1++)
                {
                    // Writes every cell explicitly, so ConstValue = 0 does not rely on the base
                    // constructor zeroing memory.
                    M[i0, i1] = ConstValue;
                }
            }
            return M;
        }

        /// <summary>
        /// Builds through the NumMatrix-taking constructor, whereas the instance Clone below builds
        /// through the int[,] constructor from M_in.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CloneMatrix(NumMatrix M)
        {
            return new NumMatrix(M);
        }

        /// <summary>
        /// CreateSequentielMatrix(2, 2, 0, 1) gives rows 0 1 and 2 3; see the sequence constructor
        /// for the index formula.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CreateSequentielMatrix(int nRows, int nCols, int StartValue, int Interval)
        {
            return new NumMatrix(nRows, nCols, StartValue, Interval);
        }

        /// <summary>
        /// Returns the same matrix for the same seed and bounds; maxVal is exclusive, as in
        /// Random.Next.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CreateRandomMatrix(int nRows, int nCols, int nRandSeed, int minVal, int maxVal)
        {
            return new NumMatrix(nRows, nCols, nRandSeed, minVal, maxVal);
        }

        /// <summary>
        /// Elements are read row by row, so CreateMatrixWithElements(2, 3, 1, 2, 3, 4, 5, 6) gives
        /// rows 1 2 3 and 4 5 6. How a mismatched element count is handled is decided by
        /// OneDimArrayToMatrix_sec.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix CreateMatrixWithElements(int nRows, int nCols, params Int32[] Elements)
        {
            return OneDimArrayToMatrix(Elements, nRows, nCols, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix VectorsToMatrix(RowColDirection RowColOpt, params NumVector[] VectorArr)
        {
            return new NumMatrix(RowColOpt, VectorArr);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix SumOfElements(RowColDirection rcd)
        {
            // s is an int, so every sum here is accumulated in int and can exceed its range before
            // Sum converts it to double.
            int s = 0;
            int nr, nc;
            NumMatrix Mt;
            NumMatrix M = this; //current matrix reference for cross checking
            M.MatrixSize(out nr, out nc);

            // For M = [[1,2],[3,4]], RowByRow adds down each column and returns the 1 by 2 matrix
            // [4, 6]. ColByCol adds along each row and returns the 2 by 1 matrix [3; 7].
            // AllElements returns [10]. AggregateMatrix with nSum gives the opposite orientation
            // for the first two options.
            switch (rcd)
            {
                case RowColDirection.RowByRow:
                    Mt = new NumMatrix(1, nc);
                    for (int j = 0; j < nc; j++)
                    {
                        s = 0;
                        for(int i=0; i < nr; i++)
                        {
                            s += M[i, j];
                        }
                        Mt[0, j] = s;
                    }
                    break;
                case RowColDirection.ColByCol:
                    Mt = new NumMatrix(nr, 1);
                    for (int i = 0; i < nr; i++)
                    {
                        s = 0;
                        for (int j = 0; j < nc; j++)
                        {
                            s += M[i, j];
                        }
                        Mt[i, 0] = s;
                    }
                    break;
                case RowColDirection.AllElements:
                    Mt = new NumMatrix(1, 1);
                    s = 0;
                    for (int i = 0; i < nr; i++)
                    {
                        for (int j = 0; j < nc; j++)
                        {
                            s += M[i, j];
                        }
                    }
                    Mt[0, 0] = s;
                    break;
                // Any option value other than the three handled above throws instead of returning
                // a matrix.
                default:
                    throw new System.Exception("Unrecognisable matrix direction option.");
            }

            return Mt;
        }

        /// <summary>
        /// Reads the single cell of the AllElements result; the addition is done in int and only
        /// the final value is widened to double.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double Sum()
        {
            return this.SumOfElements(RowColDirection.AllElements)[0, 0];
        }
        #endregion

        #region Convert to string
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatMatrix(int[,] arr)
        {
            // Each value is right-aligned in a 12-character field. The longest int text,
            // -2147483648, is 11 characters, so columns stay aligned for every value.
            int col_width = 12;
            string endline = "\n";
            // A null array formats as the literal text NULL rather than throwing.
            if (arr == null)
                return "NULL";

            // GetUpperBound(d) + 1 is the length of dimension d; a dimension of length 0 has upper
            // bound -1, so an empty array formats as an empty string.
            int nr = arr.GetUpperBound(0) + 1;
            int nc = arr.GetUpperBound(1) + 1;

            String s = "";
            for (int i0 = 0; i0 < nr; i0++)
            {
                for (int i1 = 0; i1 < nc; i1++)
                {
                    // The "d" format writes plain decimal digits; 42 becomes ten spaces followed
                    // by 42.
                    String p = arr[i0, i1].ToString("d").PadLeft(col_width, ' ');
                    s += p;
                }
                // Every row ends with "\n", the last row included, whatever the platform's newline
                // is.
                s += endline;
            }
            return s;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string FormatMatrix(NumMatrix Mat)
        {
            return FormatMatrix(Mat.M_in);
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return FormatMatrix(this.M_in);
        }
        #endregion

        #region Array <=> Matrix conversions
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix Clone()
        {
            // Builds through the int[,] constructor from this matrix's backing array; CloneMatrix
            // takes the NumMatrix-constructor route instead.
            return new NumMatrix(M_in);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix ArrayToMatrix(int[,] arr)
        {
            // The conversion wrappers in this region follow one pattern: a Matrix<int> static does
            // the work, and its toArray is wrapped so callers get NumMatrix or NumVector types
            // back.
            Matrix<int> Mt = Matrix<int>.ArrayToMatrix_sec(arr);
            return new NumMatrix(Mt.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix OneDimArrayToMatrix(int[] arr, int RowCount, int ColumnCount, bool ReadElementsRowByRow = true)
        {
            // ReadElementsRowByRow = true reads the flat array in row-major order; the other order
            // is implemented by OneDimArrayToMatrix_sec.
            Matrix<int> Mt = Matrix<int>.OneDimArrayToMatrix_sec(arr, RowCount, ColumnCount, ReadElementsRowByRow);
            return new NumMatrix(Mt.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix Transpose(NumMatrix M)
        {
            Matrix<int> Mt = Matrix<int>.Transpose(M);
            return new NumMatrix(Mt.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix Transpose()
        {
            return Transpose(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector MatrixToVector(NumMatrix M, RowColDirection RCopt)
        {
            // AggregateMatrix uses this with RowByRow to gather every cell of a matrix into one
            // vector.
            Vector<int> Vec = Matrix<int>.ToVector(M, RCopt);
            return new NumVector(Vec.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector ToVector(RowColDirection RCopt)
        {
            return MatrixToVector(this, RCopt);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector OneDimMatrixToVector(NumMatrix M)
        {
            Vector<int> Vec = Matrix<int>.ToVector(M);
            return new NumVector(Vec.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector ToVector(NumMatrix M, MatrixAlignment rc, int ind)
        {
            // MatrixAlignment.nHorizontal with ind takes row ind and nVertical takes column ind,
            // as RowToVector and ColumnToVector show. No range checks are done here; those two
            // methods add them. The row-comparison methods below call this repeatedly.
            Vector<int> Vec = Matrix<int>.ToVector(M, rc, ind);
            return new NumVector(Vec.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector RowToVector(NumMatrix M, int ind)
        {
            // Checks run in order: null or empty matrix, negative index, then index past the last
            // row. For a 3-row matrix, ind = 3 fails the third check.
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Empty or null matrix.");
            }
            if (ind < 0)
            {
                throw new System.Exception("Negative row index.");
            }
            if (ind >= M.nRows)
            {
                throw new System.Exception("Row index is above the range of row indices.");
            }
            return NumMatrix.ToVector(M, MatrixAlignment.nHorizontal, ind);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector RowToVector(int ind)
        {
            return RowToVector(this, ind);
        }
        

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector ColumnToVector(NumMatrix M, int ind)
        {
            // Applies the same checks as RowToVector, but against nCols for the column index.
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Empty or null matrix.");
            }
            if (ind < 0)
            {
                throw new System.Exception("Negative column index.");
            }
            if (ind >= M.nCols)
            {
                throw new System.Exception("Coulumn index is above the range of column indices.");
            }
            return ToVector(M, MatrixAlignment.nVertical, ind);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector ColumnToVector(int ind)
        {
            return ColumnToVector(this, ind);
        }
        #endregion

        #region Matrix operations

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix MatrixPartition(NumMatrix M, NumVector iVrows, NumVector iVcols)
        {
            // Keeps the rows listed in iVrows and the columns listed in iVcols, through
            // Matrix<int>.Partition.
            Matrix<int> Mout = Matrix<int>.Partition(M, iVrows, iVcols);
            return new NumMatrix(Mout.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix SelectRows(NumMatrix M, NumVector iVrows)
        {
            // The order of iVrows sets the order of the output rows; SortRows and UniqueRows rely
            // on this to reorder rows and to pick representatives.
            Matrix<int> Mout = Matrix<int>.RowPartition(M, iVrows);
            return new NumMatrix(Mout.toArray);
        }

        [Obsolete("Instead this please use the SelectRows() function. Same function can be used for selecting rows and rearranging them in a desired order.")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix RowPartition(NumMatrix M, NumVector iVrows)
        {
            // Calls the same Matrix<int>.RowPartition as SelectRows, so both return the same
            // matrix for the same inputs.
            Matrix<int> Mout = Matrix<int>.RowPartition(M, iVrows);
            return new NumMatrix(Mout.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix SelectRows(NumVector iVrows)
        {
            return SelectRows(this, iVrows);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix SelectColumns(NumMatrix M, NumVector iVcols)
        {
            // The order of iVcols sets the order of the output columns; SortRows uses this to pull
            // its key columns out in ColInd order.
            Matrix<int> Mout = Matrix<int>.ColPartition(M, iVcols);
            return new NumMatrix(Mout.toArray);
        }

        [Obsolete("Instead this please use the SelectColumns() function. Same function can be used for selecting columns and rearranging them in a desired order.")]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix ColumnPartition(NumMatrix M, NumVector iVcols)
        {
            // Calls the same Matrix<int>.ColPartition as SelectColumns, so both return the same
            // matrix for the same inputs.
            Matrix<int> Mout = Matrix<int>.ColPartition(M, iVcols);
            return new NumMatrix(Mout.toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix SelectColumns(NumVector iVcols)
        {
            return SelectColumns(this, iVcols);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix AssignMatrixToPartition(NumMatrix M1, NumVector RowInd, NumVector ColInd, NumMatrix M2)
        {
            // Matrix<int>.AssignToPartition writes M2 into the cells of M1 addressed by RowInd and
            // ColInd; the value returned here is a new NumMatrix built from that result's array.
            Matrix<int> M3 = Matrix<int>.AssignToPartition(M1, RowInd, ColInd, M2);
            return new NumMatrix(M3.toArray);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix AssignScalarToPartition(NumMatrix M1, NumVector RowInd, NumVector ColInd, int x)
        {
            // Scalar variant: x is written to every cell addressed by RowInd and ColInd, through
            // the scalar overload of AssignToPartition.
            Matrix<int> M3 = Matrix<int>.AssignToPartition(M1, RowInd, ColInd, x);
            return new NumMatrix(M3.toArray);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix MultiplyElementWise(NumMatrix M1, NumMatrix M2)
        {
            int nRow, nCol;
            NumMatrix M3;

            // The null and empty checks come before the size comparison, so nRows is never read
            // from a null matrix.
            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new System.Exception("One of the matrices is null or empty.");
            }

            if (M1.nRows != M2.nRows || M1.nCols != M2.nCols)
            {
                throw new System.Exception("The two matrices are not of same size.");
            }

            nRow = M1.nRows;
            nCol = M1.nCols;
            // Element-wise product: [[1,2],[3,4]] times [[5,6],[7,8]] gives [[5,12],[21,32]];
            // neither input is changed.
            M3 = new NumMatrix(nRow, nCol);

            for (int i0 = 0; i0 < nRow; i0++)
            {
                for (int i1 = 0; i1 < nCol; i1++)
                {
                    M3[i0, i1] = M1[i0, i1] * M2[i0,i1];  // element by element multiplication
                }
            }
            return M3;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix AddMatrices(NumMatrix M1, NumMatrix M2)
        {
            int nRow, nCol;
            NumMatrix M3;

            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new System.Exception("One of the matrices is null or empty.");
            }

            if (M1.nRows != M2.nRows || M1.nCols != M2.nCols)
            {
                throw new System.Exception("The two matrices are not of same size.");
            }

            nRow = M1.nRows;
            nCol = M1.nCols;
            // Both matrices must have exactly the same shape; [[1,2]] + [[3,4]] gives [[4,6]] in a
            // new matrix.
            M3 = new NumMatrix(nRow, nCol);

            for (int i0 = 0; i0 < nRow; i0++)
            {
                for (int i1 = 0; i1 < nCol; i1++)
                {
                    M3[i0, i1] = M1[i0, i1] + M2[i0, i1];
                }
            }
            return M3;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix operator +(NumMatrix M1, NumMatrix M2)
        {
            // Forwards to AddMatrices, so it throws the same exceptions for null, empty or
            // mismatched operands.
            return AddMatrices(M1, M2);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix AddScalarToMatrix(NumMatrix M, int x)
        {
            int nr, nc;
            NumMatrix Mx;

            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("One of the matrix is null or empty.");
            }

            nr = M.nRows; //number of rows;
            nc = M.nCols; //number of columns;
            // The result is a new matrix and M is left unchanged: [[1,2]] with x = 3 gives
            // [[4,5]].
            Mx = new NumMatrix(nr, nc);

            for (int i = 0; i < nr; i++)
            {
                for (int j = 0; j < nc; j++)
                {
                    Mx[i, j] = M[i, j] + x;  // adding scalar value x to all elements of matrix
                }
            }
            return Mx;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix AddScalar(int x)
        {
            return AddScalarToMatrix(this, x);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix operator +(NumMatrix M, int x)
        {
            // Only the NumMatrix + int order is declared here; the call forwards to
            // AddScalarToMatrix.
            return AddScalarToMatrix(M, x);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix MultiplyMatrixWithScalar(NumMatrix M, int x)
        {
            int nr, nc;
            NumMatrix Mx;

            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("One of the matrix is null or empty.");
            }

            nr = M.nRows; //number of rows;
            nc = M.nCols; //number of columns;
            // Each cell is multiplied by x in int arithmetic into a new matrix: [[1,-2]] with x =
            // 3 gives [[3,-6]].
            Mx = new NumMatrix(nr, nc);

            for (int i = 0; i < nr; i++)
            {
                for (int j = 0; j < nc; j++)
                {
                    Mx[i, j] = M[i, j] * x;  //multiplying all elements of matrix with scalar value x
                }
            }
            return Mx;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix operator *(NumMatrix M, int x)
        {
            // Forwards to MultiplyMatrixWithScalar, with the same empty-matrix exception.
            return MultiplyMatrixWithScalar(M, x);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix MultiplyMatrices(NumMatrix M1, NumMatrix M2)
        {
            NumMatrix M3;
            int temp;

            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new System.Exception("One of the matrices is null or empty.");
            }

            // M1 must have as many columns as M2 has rows: a 2×3 times a 3×2 passes and gives a
            // 2×2, while a 2×3 times a 2×3 throws.
            if (M1.nCols != M2.nRows)
            {
                throw new System.Exception("One of the matrices is of inapropriate size.");
            }

            // new matrix is created with number of rows of first
            // matrix and number of columns of second matrix
            M3 = new NumMatrix(M1.nRows, M2.nCols);

            for (int i = 0; i < M1.nRows; i++)
            {
                for (int j = 0; j < M2.nCols; j++)
                {
                    // Each result cell starts from 0 and adds M1.nCols products in int; for
                    // [[1,2]] times [[3],[4]] it reaches 1*3 + 2*4 = 11.
                    temp = 0;
                    for (int k = 0; k < M1.nCols; k++)
                    {
                        // single matrix element calculated by summing up product of elements of 
                        // respective row of first matrix and respective column of second matrix
                        temp += M1[i, k] * M2[k, j];
                    }
                    M3[i, j] = temp;
                }
            }

            return M3;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix operator *(NumMatrix M1, NumMatrix M2)
        {
            // Here * between two matrices is the matrix product; MultiplyElementWise gives the
            // cell-by-cell product.
            return MultiplyMatrices(M1, M2);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix MultiplyWithVector(NumMatrix M, NumVector V, RowColDirection MultiplyOption)
        {
            NumMatrix M3;

            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Null or empty matrix argument.");
            }

            if (V == null || V.IsEmpty)
            {
                throw new System.Exception("Null or empty vector argument.");
            }

            // The result always has M's shape; the vector only scales rows or columns and never
            // changes the dimensions.
            M3 = new NumMatrix(M.nRows, M.nCols);
            
            switch (MultiplyOption)
            {
                case RowColDirection.RowByRow:
                    // RowByRow multiplies every cell of row i by V[i]: [[1,2],[3,4]] with V = [10,
                    // 100] gives [[10,20],[300,400]].
                    if (M.nRows != V.nLength)
                        throw new System.Exception("Vector length does not match number of rows in matrix.");
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            M3[i, j] = M[i, j] * V[i];
                        }
                    }
                    break;
                case RowColDirection.ColByCol:
                    // ColByCol multiplies every cell of column j by V[j]: the same inputs give
                    // [[10,200],[30,400]].
                    if (M.nCols != V.nLength)
                        throw new System.Exception("Vector length does not match number of columns in matrix.");
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            M3[i, j] = M[i, j] * V[j];
                        }
                    }
                    break;
            }
            return M3;

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static double Determinant(NumMatrix M)
        {
            int nR, nC;
            double[,] A;
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Null or empty matrix argument.");
            }
            nR = M.nRows;
            nC = M.nCols;
            if (nR != nC) throw new System.Exception("Determinant of rectangular matrix is not defined.");
            // Cells are copied into a double array so that division by the pivot keeps fractions
            // and M itself is not modified; the result is floating point and may differ slightly
            // from the exact integer determinant.
            A = new double[nR, nC];
            for (int r = 0; r < nR; r++)
            {
                for (int c = 0; c < nC; c++)
                {
                    A[r, c] = M[r, c];
                }
            }
            // n is the last index, which is why every loop below uses <= n.
            int n = nR - 1;
            // Sgn starts as the sign and ends as the determinant: it is negated at every column
            // swap and multiplied by every pivot.
            double Sgn = 1;
            for (int i = 0; i <= n; i++)
            {
                if (A[i, i] == 0)
                {
                    int k = i;
                    // Find pivot
                    for (; k < n && A[i, k] == 0; k++) { };
                    if (A[i, k] == 0)
                        return 0; //determinant is zero

                    // Only rows i to n are swapped, because rows above i are never read again.
                    // Swapping two columns flips the sign of the determinant.
                    for (int j = i; j <= n; j++)
                    {
                        double temp = A[j, i];
                        A[j, i] = A[j, k];
                        A[j, k] = temp;
                    }
                    Sgn = -Sgn;
                }

                double pivot = A[i, i];
                Sgn *= pivot;

                // The last pivot needs no elimination. Only cells to the right of and below the
                // pivot are updated; column i below the pivot is left stale because later steps
                // read only rows and columns past i.
                if (i < n)
                {
                    for (int rowPiv = i + 1; rowPiv <= n; rowPiv++)
                    {
                        for (int colPiv = i + 1; colPiv <= n; colPiv++)
                        {
                            // Subtracts A[rowPiv, i] / pivot times the pivot row. Dividing A[i,
                            // colPiv] first gives the same value in exact arithmetic.
                            A[rowPiv, colPiv] = A[rowPiv, colPiv] - A[rowPiv, i] * (A[i, colPiv] / pivot);
                        }
                    }
                }
            }
            // Trace for [[0,2],[3,4]]: the zero pivot causes a swap of columns 0 and 1, giving
            // rows [2,0] and [4,3] and Sgn = -1. Pivot 2 makes Sgn = -2 and leaves A[1,1] = 3 -
            // 4*(0/2) = 3. Pivot 3 then gives -6, which equals 0*4 - 2*3.
            return Sgn;

          }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public double Determinant()
        {
            return Determinant(this);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix AppendMatrix(NumMatrix M1, NumMatrix M2, MatrixAlignment malign)
        {
            // Matrix<int>.Append joins M2 to M1 on the side chosen by malign; size rules and empty
            // operands are handled there.
            Matrix<int> M3 = Matrix<int>.Append(M1, M2, malign);
            return new NumMatrix(M3.toArray);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumMatrix AppendMatrix(NumMatrix M2, MatrixAlignment malign)
        {
            return AppendMatrix(this, M2, malign);
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix AggregateMatrix(NumMatrix M, RowColDirection RowColDir, AggregateOption AggrOpt)
        {
            int i;      //general counter
            NumMatrix Mr;
            int[] ArrTemp;
          
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Null or empty matrix argument.");
            }

            switch (RowColDir)
            {
                case RowColDirection.RowByRow:
                    // RowByRow reduces each row to one value in an nRows by 1 result. For
                    // [[1,2,4],[3,5,6]] with nSum this gives [7; 14].
                    Mr = new NumMatrix(M.nRows, 1);
                    for (i = 0; i < M.nRows; i++)
                    {
                        ArrTemp = ToVector(M, MatrixAlignment.nHorizontal, i).toArray;
                        switch (AggrOpt)
                        {
                            case AggregateOption.nSum:
                                // Enumerable.Sum over int uses checked arithmetic, so a row whose
                                // sum exceeds the int range throws OverflowException rather than
                                // wrapping.
                                Mr[i, 0] = Enumerable.Sum(ArrTemp);
                                break;
                            case AggregateOption.nMin:
                                Mr[i, 0] = Enumerable.Min(ArrTemp);
                                break;
                            case AggregateOption.nMax:
                                Mr[i, 0] = Enumerable.Max(ArrTemp);
                                break;
                            case AggregateOption.nAvg:
                                // Average is computed in double and the cast truncates toward
                                // zero: [1,2,4] averages 2.33 and stores 2, and [-1,-2] averages
                                // -1.5 and stores -1.
                                Mr[i, 0] = (int)Enumerable.Average(ArrTemp);
                                break;
                            default:
                                throw new System.Exception("Unknown aggregation option.");
                        }
                    }
                    break;
                case RowColDirection.ColByCol:
                    // ColByCol reduces each column to one value in a 1 by nCols result. The same
                    // matrix with nMax gives [3, 5, 6].
                    Mr = new NumMatrix(1, M.nCols);
                    for (i = 0; i < M.nCols; i++)
                    {
                        ArrTemp = ToVector(M, MatrixAlignment.nVertical, i).toArray;
                        switch (AggrOpt)
                        {
                            case AggregateOption.nSum:
                                Mr[0, i] = Enumerable.Sum(ArrTemp);
                                break;
                            case AggregateOption.nMin:
                                Mr[0, i] = Enumerable.Min(ArrTemp);
                                break;
                            case AggregateOption.nMax:
                                Mr[0, i] = Enumerable.Max(ArrTemp);
                                break;
                            case AggregateOption.nAvg:
                                Mr[0, i] = (int)Enumerable.Average(ArrTemp);
                                break;
                            default:
                                throw new System.Exception("Unknown aggregation option.");
                        }
                    }
                    break;
                case RowColDirection.AllElements:
                    {
                        Mr = new NumMatrix(1, 1);
                        // AllElements flattens the whole matrix row by row and reduces it to a 1
                        // by 1 result; the braces only scope this case.
                        ArrTemp = MatrixToVector(M, RowColDirection.RowByRow).toArray;
                        switch (AggrOpt)
                        {
                            case AggregateOption.nSum:
                                Mr[0, 0] = Enumerable.Sum(ArrTemp);
                                break;
                            case AggregateOption.nMin:
                                Mr[0, 0] = Enumerable.Min(ArrTemp);
                                break;
                            case AggregateOption.nMax:
                                Mr[0, 0] = Enumerable.Max(ArrTemp);
                                break;
                            case AggregateOption.nAvg:
                                Mr[0, 0] = (int)Enumerable.Average(ArrTemp);
                                break;
                            default:
                                throw new System.Exception("Unknown aggregation option.");
                        }
                        break;
                    }
                default:
                    // Unknown direction options throw here, and unknown aggregation options throw
                    // inside each case.
                    throw new System.Exception("Unknown matrix direction option.");
            }
            return Mr;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Matrix<Tout> MathOperation<Tout>(NumMatrix M, SingleArgMathOperation<Tout, int> opr)
        {
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Calculation on empty matrix undefined.");
            }
            // The output element type Tout can differ from int, so the result is a Matrix<Tout> of
            // the same shape and not a NumMatrix.
            Matrix<Tout> Mr = new Matrix<Tout>(M.nRows, M.nCols);
            for (int i = 0; i < M.nRows; i++)
            {
                for (int j = 0; j < M.nCols; j++)
                {
                    Mr[i, j] = opr(M[i, j]);
                }
            }
            return Mr;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumMatrix MathOprAbs(NumMatrix M)
        {
            // Math.Abs throws OverflowException for int.MinValue, because its magnitude does not
            // fit in an int.
            return new NumMatrix(MathOperation<int>(M, Math.Abs).toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumMatrix MathOprSign(NumMatrix M)
        {
            // Math.Sign maps each cell to -1, 0 or 1.
            return new NumMatrix(MathOperation<int>(M, Math.Sign).toArray);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix OperationOnElements(NumMatrix M, OperationOnScalar<int> MathOpr)
        {
            NumMatrix Mr;
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Calculation on empty matrix undefined.");
            }
            // Same cell-by-cell mapping as MathOperation, but fixed to int output so a NumMatrix
            // comes back directly; passing x => x * x squares every cell.
            Mr = new NumMatrix(M.nRows, M.nCols);
            for (int i = 0; i < M.nRows; i++)
            {
                for (int j = 0; j < M.nCols; j++)
                {
                    Mr[i, j] = MathOpr(M[i, j]);
                }
            }
            return Mr;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void FindElements(NumMatrix M, ComparisonOption comp, int SearchValue, out NumVector RowInd, out NumVector ColInd, out bool IfFound)
        {
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Searching in empty matrix.");
            }
            
            // Out parameters must be set on every path, so IfFound starts false and both vectors
            // are assigned at the end.
            IfFound = false;
            List<int> ListRow = new List<int>();
            List<int> ListCol = new List<int>();

            switch (comp)
            {
                case ComparisonOption.Equal:
                    // Each comparison scans row by row, so matches come out in row-major order,
                    // and RowInd[k] with ColInd[k] locate the k-th match. For [[1,5],[5,2]], Equal
                    // 5 gives RowInd [0,1] and ColInd [1,0].
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            if (M[i, j] == SearchValue)
                            {
                                ListRow.Add(i);
                                ListCol.Add(j);
                            }
                        }
                    }
                    break;
                case ComparisonOption.NotEqual:
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            if (M[i, j] != SearchValue)
                            {
                                ListRow.Add(i);
                                ListCol.Add(j);
                            }
                        }
                    }
                    break;
                case ComparisonOption.Larger:
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            if (M[i, j] > SearchValue)
                            {
                                ListRow.Add(i);
                                ListCol.Add(j);
                            }
                        }
                    }
                    break;
                case ComparisonOption.Smaller:
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            if (M[i, j] < SearchValue)
                            {
                                ListRow.Add(i);
                                ListCol.Add(j);
                            }
                        }
                    }
                    break;
                case ComparisonOption.LargerOrEqual:
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            if (M[i, j] >= SearchValue)
                            {
                                ListRow.Add(i);
                                ListCol.Add(j);
                            }
                        }
                    }
                    break;
                case ComparisonOption.SmallerOrEqual:
                    for (int i = 0; i < M.nRows; i++)
                    {
                        for (int j = 0; j < M.nCols; j++)
                        {
                            if (M[i, j] <= SearchValue)
                            {
                                ListRow.Add(i);
                                ListCol.Add(j);
                            }
                        }
                    }
                    break;
                default:
                    throw new Exception("Unrecognised comparison option.");
            }

            // No match gives IfFound false and two empty vectors instead of null, so callers can
            // test IfFound or the vector lengths.
            if (ListRow.Count() > 0)
            {
                IfFound = true;
                RowInd = new NumVector(ListRow.ToArray());
                ColInd = new NumVector(ListCol.ToArray());
            }
            else
            {
                RowInd = new NumVector();
                ColInd = new NumVector();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void FindElements(ComparisonOption comp, int SearchValue, out NumVector RowInd, out NumVector ColInd, out bool IfFound)
        {
            NumMatrix.FindElements(this, comp, SearchValue, out RowInd, out ColInd, out IfFound);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector MatchRows(NumMatrix M, NumVector V, bool JokerMatchesAllValues, int JokerValue = 0)
        {
            if (M == null || M.IsEmpty)
            {
                throw new System.Exception("Searching in empty matrix.");
            }

            if (V == null || V.IsEmpty)
            {
                throw new System.Exception("Vector is null or empty.");
            }

            // Rows are compared whole by NumVector.Match, so V must be exactly one row long; the
            // joker arguments are passed through unchanged.
            if (M.nCols != V.nLength)
            {
                throw new System.Exception("Vector must have same length as matrix rows.");
            }

            List<int> ListRows = new List<int>();
            NumVector RowVec;
            for (int i = 0; i < M.nRows; i++)
            {
                RowVec = ToVector(M, MatrixAlignment.nHorizontal, i);
                if (NumVector.Match(RowVec, V, JokerMatchesAllValues, JokerValue))
                {
                    ListRows.Add(i);
                }
            }

            // Returns the matching row indices in ascending order, or an empty NumVector when no
            // row matches.
            if (ListRows.Count() > 0)
            {
                return new NumVector(ListRows.ToArray());
            }
            else
            {
                return new NumVector();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumMatrix MatchRows(NumMatrix M1, NumMatrix M2, bool JokerMatchesAllValues, int JokerValue = 0)
        {
            if (M1 == null || M1.IsEmpty || M2 == null || M2.IsEmpty)
            {
                throw new System.Exception("One of the matrices are null or empty.");
            }

            if (M1.nCols != M2.nCols)
            {
                throw new System.Exception("Both matrices must have same number of colums.");
            }

            // The sequence constructor with start -1 and step 0 pre-fills M3 with -1. It has one
            // row per row of M2 and M1.nRows columns, the most matches any row can have.
            NumMatrix M3 = new NumMatrix(M2.nRows, M1.nRows, -1, 0);
            NumVector V;
            for (int i = 0; i < M2.nRows; i++)
            {
                V = ToVector(M2, MatrixAlignment.nHorizontal, i);
                NumVector Vret = MatchRows(M1, V, JokerMatchesAllValues, JokerValue);
                // Matches are written from the left and the rest of the row stays -1. If row 0 of
                // M2 matches rows 0 and 2 of a 3-row M1, M3 row 0 becomes [0, 2, -1].
                for (int j = 0; j < Vret.nLength; j++)
                {
                    M3[i, j] = Vret[j];
                }
            }

            return M3;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void MatchMatrixToMatchList(NumMatrix MatchMatrix, out List<int>[] MatchedRowsOfM1, out List<int>[] MatchedRowsOfM2)
        {
            if (MatchMatrix.IsEmpty)
            {
                // An empty match matrix gives two zero-length arrays.
                MatchedRowsOfM1 = new List<int>[0];
                MatchedRowsOfM2 = new List<int>[0];
            }
            else
            {
                MatchedRowsOfM1 = new List<int>[MatchMatrix.nRows];
                // The second array is sized as the largest entry plus 1 so that every entry can
                // index it. A matrix holding only -1 gives a maximum of -1 and a length of 0.
                // Entries other than -1 must be non-negative.
                MatchedRowsOfM2 = new List<int>[NumMatrix.AggregateMatrix(MatchMatrix, RowColDirection.AllElements, AggregateOption.nMax)[0, 0]+1];
                for (int i = 0; i < MatchMatrix.nRows; i++)
                {
                    for (int j = 0; j < MatchMatrix.nCols; j++)
                    {
                        // -1 is the padding that MatchRows leaves after the last match of a row.
                        if (MatchMatrix[i, j] != -1)
                        {
                            // Lists are created only when first needed, so a row or a value with
                            // no match stays null in the arrays rather than holding an empty list.
                            if (MatchedRowsOfM1[i] == null)
                            {
                                MatchedRowsOfM1[i] = new List<int>();
                            }
                            if (MatchedRowsOfM2[MatchMatrix[i, j]] == null)
                            {
                                MatchedRowsOfM2[MatchMatrix[i, j]] = new List<int>();
                            }
                            // For the match matrix [[0,2,-1],[2,-1,-1]] the first array becomes
                            // [[0,2],[2]], and the second, of length 3, becomes [[0], null,
                            // [0,1]].
                            MatchedRowsOfM1[i].Add(MatchMatrix[i, j]);
                            MatchedRowsOfM2[MatchMatrix[i, j]].Add(i);
                        }
                    }
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void UniqueRows(NumMatrix M1, out NumMatrix Mu, out NumVector RowInd1, out NumVector RowIndU)
        {
            // Null or empty input returns empty outputs rather than throwing, unlike IfUniqueRows.
            if (M1 == null || M1.IsEmpty)
            {
                Mu = new NumMatrix();
                RowInd1 = new NumVector();
                RowIndU = new NumVector();
                return;
            }
            
            if (M1.nRows == 1)
            {
                // A single row is unique by definition: Mu is built from M1 and both index vectors
                // are [0].
                Mu = new NumMatrix(M1);
                RowInd1 = new NumVector(new int[] {0});
                RowIndU = new NumVector(new int[] {0});
                return;
            }

            int count = 0;
            List<int> Indices = new List<int>();
            // RowInd1[r] will hold the position in Mu of the group that row r belongs to; the loop
            // reads -1 as not yet assigned.
            RowInd1 = new NumVector(-1, 0, M1.nRows);
            for (int r0 = 0; r0 < M1.nRows; r0++)
            {
                if (RowInd1[r0] == -1) //mark rows which are still not found
                {
                    // Each unassigned row opens a new group numbered count and becomes its
                    // representative in Indices.
                    RowInd1[r0] = count;
                    Indices.Add(r0);
                    count++;

                    NumVector Row0Vec = NumMatrix.ToVector(M1, MatrixAlignment.nHorizontal, r0);
                    // Only later rows that are still unassigned are compared, so each row is
                    // labelled once. All-distinct rows cost n(n-1)/2 comparisons.
                    for (int r1 = r0 + 1; r1 < M1.nRows; r1++)
                    {
                        if (RowInd1[r1] == -1)
                        {
                            NumVector Row1Vec = NumMatrix.ToVector(M1, MatrixAlignment.nHorizontal, r1);
                            if (NumVector.Match(Row0Vec, Row1Vec, false, 0))
                            {
                                RowInd1[r1] = RowInd1[r0];
                            }
                        }
                    }
                }
            }
            // For rows A, B, A, C: RowInd1 = [0,1,0,2], RowIndU = [0,1,3] and Mu = A, B, C. M1 row
            // r equals Mu row RowInd1[r], and Mu row u equals M1 row RowIndU[u].
            RowIndU = new NumVector(Indices.ToArray());
            Mu = NumMatrix.SelectRows(M1, RowIndU);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IfUniqueRows(NumMatrix M)
        {
            NumVector Row0Vec, Row1Vec;    

            if (M == null || M.IsEmpty)
            {
                // Unlike UniqueRows, an empty matrix throws here.
                throw new Exception("Checking uniqeness for empty matrix.");
            }

            if (M.nRows == 1)
            {
                return true;
            }

            for (int r0 = 0; r0 < M.nRows; r0++)
            {
                Row0Vec = NumMatrix.ToVector(M, MatrixAlignment.nHorizontal, r0);

                for (int r1 = r0+1; r1 < M.nRows; r1++)
                {
                    Row1Vec = NumMatrix.ToVector(M, MatrixAlignment.nHorizontal, r1);
                    // Returns false at the first identical pair found; true means every pair of
                    // rows was compared and none matched.
                    if (NumVector.Match(Row0Vec, Row1Vec, false, 0))
                    {
                        return false;
                    }
                }

            }

            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SortRows(NumMatrix M1, NumVector ColInd, out NumMatrix Ms, out NumVector RowInd)
        {
            if (M1 == null || M1.IsEmpty)
            {
                Ms = new NumMatrix();
                RowInd = new NumVector();
                return;
            }

            // This null check comes after the empty-matrix return, so an empty M1 gives empty
            // outputs even when ColInd is null.
            if (ColInd == null || ColInd.toArray == null)
            {
                throw new System.Exception("Vector must not be null.");
            }

            // check for errors in ColInd
            Dictionary<int, bool> CheckDict = new Dictionary<int,bool>();
            // ColInd holds 1-based column numbers whose sign picks the direction; the absolute
            // values are used for the range and repeat checks.
            NumVector PosAbsColInd = new NumVector(ColInd.nLength);
            for (int i=0; i<ColInd.nLength; i++)
            {
                PosAbsColInd[i] = Math.Abs(ColInd[i]);
            }
            for (int i = 0; i < ColInd.nLength; i++)
            {
                // Accepted absolute values run from 1 to nCols; 0 is rejected because it points to
                // no column.
                if (PosAbsColInd[i]>M1.nCols || PosAbsColInd[i]== 0)
                {
                    throw new Exception("Number in ColNo vector refers to columns which doe not exist.");
                }
                // Keys are absolute values, so 2 and -2 in the same ColInd count as a repeat.
                if (CheckDict.ContainsKey(PosAbsColInd[i]))
                {
                    throw new Exception("Repeating references of one column in ColNo vector.");
                }
                CheckDict.Add(Math.Abs(ColInd[i]), true);
            }

            // Reordering starts here
            RowInd = new NumVector(0, 1, M1.nRows);
            // Subtracting 1 turns the column numbers into 0-based indices, so Mcol holds only the
            // key columns, in ColInd order; column p of Mcol is key p.
            NumMatrix Mcol = SelectColumns(M1, PosAbsColInd + -1);
            int n = ColInd.nLength;
            // Keys are processed from last to first, so with passes that keep ties in order the
            // first key ends up primary. Rows [2,5], [1,7], [2,3] with ColInd [1,-2]: the first
            // pass, column 2 descending, gives the order 1, 0, 2; the second pass, column 1
            // ascending, keeps it, giving [1,7], [2,5], [2,3].
            for (int i = 0; i < n; i++)
            {
                NumVector SortingVec = ToVector(Mcol, MatrixAlignment.nVertical, n - i - 1);
                NumVector IndVec;
                // A negative column number sorts the negated values, so ties keep their order.
                NumVector.Sort1(ColInd[n - i - 1] < 0 ? SortingVec * -1 : SortingVec, out IndVec);
                // IndVec is a permutation of the current order. Applying it to both RowInd and
                // Mcol keeps them aligned, so Ms takes M1's rows in RowInd order and RowInd[k] is
                // the original index of output row k.
                RowInd = NumVector.SelectElements(RowInd, IndVec); // rearrange row indices
                Mcol = NumMatrix.SelectRows(Mcol, IndVec); //rearrange all rows; in last iteration we do not have to do this but is irrelevant
            }

            // select rows in RowInd order
            Ms = NumMatrix.SelectRows(M1, RowInd);

            return;            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static TextMatrix ToStringMatrix(NumMatrix M, Dictionary<int, String>[] dic, int NullReplacement = 0)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Cannot convert matrix to string. Matrix is empty.");
            }
            // dic needs one dictionary per column, since column j is translated only through
            // dic[j].
            if (dic == null || dic.Length != M.nCols)
            {
                throw new Exception("Dictionary must exist and must have size of number of columns in matrix.");
            }

            TextMatrix TM = new TextMatrix(M.nRows, M.nCols);
            for (int j = 0; j < M.nCols; j++)
            {
                for (int i = 0; i < M.nRows; i++)
                {
                    // Cells equal to NullReplacement become null before any lookup, so that value
                    // never needs a dictionary entry; with the default of 0, every 0 cell becomes
                    // null.
                    if (M[i,j]==NullReplacement)
                    {
                        TM[i, j] = null;
                        continue;
                    }
                    // A value missing from its column's dictionary throws. The scan goes column by
                    // column, so the first missing value in the leftmost column is the one that
                    // stops it.
                    if (dic[j].ContainsKey(M[i, j]))
                    {
                        TM[i, j] = dic[j][M[i, j]];
                    }
                    else
                    {
                        throw new Exception("Dictionary entry for particular field not found.");
                    }
                }
            }

            return TM;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static TextMatrix NumbersToStringDigits(NumMatrix M, int NullReplacement = 0)
        {
            if (M == null || M.IsEmpty)
            {
                // Null or empty input returns an empty TextMatrix, whereas ToStringMatrix throws
                // for the same input.
                return new TextMatrix();
            }

            TextMatrix TM = new TextMatrix(M.nRows, M.nCols);
            for (int i = 0; i < M.nRows; i++)
            {
                for (int j = 0; j < M.nCols; j++)
                {
                    if (M[i, j] == NullReplacement)
                    {
                        TM[i, j] = null;
                        continue;
                    }
                    // Convert.ToString writes the integer in decimal; with the default
                    // NullReplacement, [[0,12]] becomes [null, "12"].
                    TM[i, j] = Convert.ToString(M[i, j]);
                }
            }

            return TM;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumMatrix AppendVectorAsRepeatedColumns(NumMatrix M, NumVector V, bool AppendToLeft = true)
        {
            Matrix<int> Mat = Matrix<int>.AppendVectorAsRepeatedColumns(M, V, AppendToLeft);
            // An empty result from the base is replaced by a parameterless NumMatrix instead of
            // wrapping its array.
            if (Mat.IsEmpty)
            {
                return new NumMatrix();
            }
            else
            {
                return new NumMatrix(Mat.toArray);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumMatrix GenerateMatrixByCombinations(params NumVector[] ValueSets)
        {
            // Matrix<int>.GenerateMatrixByCombinations builds the rows from ValueSets; this
            // wrapper only converts the result array into a NumMatrix.
            Matrix<int> Mat = Matrix<int>.GenerateMatrixByCombinations<int>(ValueSets);
            return new NumMatrix(Mat.toArray);
        }

        #endregion
    }
}
