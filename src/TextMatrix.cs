using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex
{
    /// <summary>
    /// An instance of a <see cref="Matrix_NS.Matrix{T}"/> with elements of type <see cref="string"/>.
    /// </summary>
    public partial class TextMatrix : Matrix<string>
    {
        #region constructors

        /// <summary>
        /// Constructor. Initializes a default instance (without elements).
        /// </summary>
        public TextMatrix() : base() { }
        /// <summary>
        /// Constructor. Initializes a matrix with the specified number of
        /// rows and columns.
        /// </summary>
        /// <param name="nRows">Number of rows.</param>
        /// <param name="nCols">Number of columns.</param>
        public TextMatrix(int nRows, int nCols) : base(nRows, nCols) { }
        /// <summary>
        /// Constructor. Assigns to the matrix to be constructed 
        /// a clone of the input matrix.
        /// </summary>
        /// <param name="M">Input matrix</param>
        internal TextMatrix(TextMatrix M) : base(M) { }
        /// <summary>
        /// Constructor. Initializes a matrix from a rectangular array of type <see cref="string"/>.
        /// </summary>
        /// <param name="arr">Array from which the matrix is built.</param>
        internal TextMatrix(string[,] arr) : base(arr) { }
        /// <summary>
        /// Constructor. Initializes a matrix from a list of vectors of type
        /// TextVector. Depending on the direction, the vectors will be converted to
        /// rows, or columns of the output matrix.
        /// </summary>
        /// <param name="VectorList">A list of vectors.</param>
        /// <param name="option">Option specifying if the vectors are considered 
        /// as row vectors, or column vectors, in the construction of the matrix.</param>
        internal TextMatrix(List<TextVector> VectorList, RowColDirection option)
        {
            // A null or empty list yields a 0x0 matrix before the list is turned into an array for
            // the params constructor.
            if (VectorList==null || VectorList.Count==0)
            {
                M_in = new string[0, 0];
                return;
            }
            // Only the element array of the temporary matrix is kept. The row or column build
            // itself happens in the params constructor.
            M_in = (new TextMatrix(option, VectorList.ToArray())).M_in;
        }
        /// <summary>
        /// Constructor. Initializes a matrix from a list of vectors of type
        /// TextVector. Depending on the direction, the vectors will be converted to
        /// rows, or columns of the output matrix.
        /// </summary>
        /// <param name="option">Option specifying if the vectors are considered as row
        /// vectors, or column vectors, in the construction of the matrix.</param>
        /// <param name="VectorArr">An array of vectors.</param>
        internal TextMatrix(RowColDirection option, params TextVector[] VectorArr)
        {
            // The direction-dependent layout is done by the generic base constructor, and only its
            // element array is taken over.
            M_in = (new Matrix<string>(option, VectorArr)).toArray;
        }
        #endregion constructors

        /// <summary>
        /// Generates empty matrix (default constructor TextMatrix()).
        /// </summary>
        /// <returns>Empty matrix.</returns>
        public static TextMatrix CreateEmptyMatrix()
        {
            return new TextMatrix();
        }

        /// <summary>
        /// Creates a matrix with constant elements.
        /// </summary>
        /// <param name="nRows">Number of rows.</param>
        /// <param name="nCols">Number of columns.</param>
        /// <param name="ConstValue">Value of the constant elements.</param>
        /// <returns>Matrix of specified dimensions with constant elements equal to the
        /// value of the specified value of the variable "ConstValue".</returns>
        public static TextMatrix CreateConstantMatrix(int nRows, int nCols, string ConstValue = "")
        {
            // Zero rows or columns pass the check and give an empty matrix, since neither loop
            // runs. Only negative sizes throw.
            if (nRows<0 || nCols<0) throw new Exception("Invalid number of rows or columns. Public static TextMatrix CreateConstantMatrix(int nRows, int nCols, T ConstValue)");
            TextMatrix M = new TextMatrix(nRows, nCols);
            for(int i=0; i<nRows; i++)
            {
                for(int j=0; j<nCols; j++)
                {
                    // Every cell gets the same string reference, which is harmless since .NET
                    // strings are immutable.
                    M[i,j] = ConstValue;
                }
            }
            return M;
        }

        /// <summary>
        /// Creates a deep copy of a matrix.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <returns>A deep copy of the input matrix.</returns>
        public static TextMatrix CloneMatrix(TextMatrix M)
        {
            return new TextMatrix(M);
        }

        /// <summary>
        /// Generates a matrix with elements given by the parameters <see cref="Elements"/>.
        /// The elements of the input matrix are set from left to right 
        /// (following the order given by the elements of the list "Elements")
        /// and in row by row fashion.
        /// </summary>
        /// <param name="nRows">Number of rows.</param>
        /// <param name="nCols">Number of columns.</param>
        /// <param name="Elements">Specifies the elements of the 
        /// matrix.</param>
        /// <returns>Matrix with elements given by "Elements".</returns>
        public static TextMatrix CreateMatrixWithElements(int nRows, int nCols, 
                                                          params string[] Elements)
        {
            return OneDimArrayToMatrix(Elements,nRows,nCols,true);
        }

        /// <summary>
        /// Constructs a matrix with the elements of the vectors
        /// specified as the input of the  method. 
        /// </summary>
        /// <param name="RowColOpt">Option specifying if the vectors in the input are
        /// row vectors or column vectores.</param>
        /// <param name="VectorArr">Vectors loaded to the output matrix. The number 
        /// of elements of each vector is the length of each
        /// row or column in the output matrix, depending on the
        /// input value of the direction parameter "RowColOpt".</param>
        /// <returns>Matrix obtained from the input vectors.</returns>
        public static TextMatrix VectorsToMatrix(RowColDirection RowColOpt, 
                                                             params TextVector[] VectorArr)
        {
            return new TextMatrix(RowColOpt, VectorArr);
        }

        /// <summary>
        /// Generates a suitable output to inspect a matrix of type <see cref="string"/> in "table form".
        /// </summary>
        /// <param name="arr">Input matrix to be formatted.</param>
        /// <returns>Formatted rectangular array.</returns>
        internal static string FormatMatrix(string[,] arr)
        {
            // PadLeft is responsible to add empty spaces in case the length of the
            // elements of the matrix is less that the minimum length passed as the 
            // argument of PadLeft.
            int MinElementLength = 15;
            // Ending of each row. In this application, since the elements of the matrix
            // must have the same length, we use a simple '\n'.
            string RowEndTag = "\n";
            // A null array gives the text "null". A 0x0 array gives an empty string, since
            // GetUpperBound returns -1 for an empty dimension and both loops are skipped.
            if (arr == null) return "null";
            int nRows = arr.GetUpperBound(0) + 1;
            int nCols = arr.GetUpperBound(1) + 1;
            string s = "";
            for (int i = 0; i < nRows; i++)
            {
                for (int j = 0; j < nCols; j++)
                {
                    string ss;
                    // Null cells print as "null" so that every cell has text and the padding stays
                    // uniform.
                    if (arr[i, j] == null) ss=("null").PadLeft(MinElementLength, ' ');
                    else ss = arr[i, j].PadLeft(MinElementLength, ' ');
                    // PadLeft only widens. "abc" becomes twelve spaces plus "abc" (15 characters),
                    // while a value longer than 15 is kept whole and shifts the rest of its row.
                    s += ss;
                }
                // Rows are separated by a line break, so each matrix row comes out on its own
                // line.
                s += RowEndTag;
            }
            return s;
        }
        /// <summary>
        /// Generates a suitable output to inspect a matrix of type <see cref="string"/> in "table form".
        /// </summary>
        /// <param name="Mat">Input matrix to be formatted.</param>
        /// <returns>Formatted matrix as a "rectangular array", 
        /// according to the method <see cref="FormatMatrix(T[,] arr)"/>.</returns>
        internal static string FormatMatrix(TextMatrix Mat)
        {
            return FormatMatrix(Mat.M_in);
        }
        /// <summary>
        /// Inherited method from object. Converts the matrix to its 
        /// textual representation.
        /// </summary>
        /// <returns>Textual representation of the matrix.</returns>
        public override string ToString()
        {
            return FormatMatrix(this.M_in);
        }
        /// <summary>
        /// Clones the matrix.
        /// </summary>
        /// <returns>The a deep copy of the matrix</returns>
        public TextMatrix Clone()
        {
            return new TextMatrix(this.M_in);
        }
        
        /// <summary>
        /// Transforms a rectangular array to a matrix of the same dimensions.
        /// </summary>
        /// <param name="arr">Rectangular array specifying the matrix.</param>
        /// <returns>Matrix with elements specified by the entries of the 
        /// rectangular array.</returns>
        public static TextMatrix ArrayToMatrix(string[,] arr)
        {
            // The generic base methods return Matrix<string>, not TextMatrix. The result's element
            // array is therefore wrapped in a new TextMatrix to keep the derived type, and the
            // same pattern recurs in the methods below.
            Matrix<string> M =Matrix<string>.ArrayToMatrix_sec(arr);
            return new TextMatrix(M.toArray);
        }

        /// <summary>
        /// Transforms a "flat" array to a matrix of the specified dimensions.
        /// </summary>
        /// <param name="arr">Input "flat" array.</param>
        /// <param name="RowCount">Number of rows.</param>
        /// <param name="ColumnCount">Number of columns.</param>
        /// <param name="ReadElementsRowByRow">Order to read the arrangement of elements: 
        /// rows first or columns first.</param>
        /// <returns></returns>
        public static TextMatrix OneDimArrayToMatrix(string[] arr, int RowCount, 
                                                     int ColumnCount, bool ReadElementsRowByRow = true)
        {
            // Example with arr = {a,b,c,d,e,f}, 2 rows and 3 columns: reading rows first gives
            // rows [a,b,c] and [d,e,f], while reading columns first gives [a,c,e] and [b,d,f].
            Matrix<string> M =Matrix<string>.OneDimArrayToMatrix_sec(arr,RowCount,ColumnCount,ReadElementsRowByRow);
            return new TextMatrix(M.toArray);
        }
        /// <summary>
        /// Calculates the transpose of a matrix. The transpose of a matrix can also 
        /// seen as a reflection 
        /// of the matrix on its "main diagonal".
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <returns>Transposed matrix.</returns>
        public static TextMatrix Transpose(TextMatrix M)
        {
            Matrix<string> N = Matrix<string>.Transpose(M);
            return new TextMatrix(N.toArray);
        }
        
        /// <summary>
        /// Calculates the transpose matrix of a matrix. The transpose of a 
        /// matrix can also be seen as its reflection with respect to its 
        /// main diagonal. 
        /// </summary>
        /// <returns>Transposed matrix.</returns>
        public TextMatrix Transpose()
        {
            return TextMatrix.Transpose(this);
        }
        
        /// <summary>
        /// Returns the elements of the matrix arranged as a vector.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="RCopt">Direction in which the elements of the input matrix 
        /// should be parsed in order to define the resulting vector. A choice to
        /// be made between row-wise (<see cref="RowColDirection.nHorizontal"/>) or column-wise 
        /// (<see cref="RowColDirection.nVertical"/>).</param>
        /// <returns>The output vector.</returns>
        public static TextVector MatrixToVector(TextMatrix M, RowColDirection RCopt)
        {
            Vector<string> V = Matrix<string>.ToVector(M,RCopt);
            return new TextVector(V.toArray);
        }
        /// <summary>
        /// Converts a one dimensional matrix into a vector.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <returns>The vector obtained from the one dimensional matrix.</returns>
        public static TextVector OneDimMatrixToVector(TextMatrix M)
        {
            Vector<string> V = Matrix<string>.ToVector(M);
            return new TextVector(V.toArray);
        }
        /// <summary>
        /// Takes a selected row or column of a matrix and arranges the 
        /// row or column elements as an horizontal or vertical vector.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="rc">Option determinig if choice is for a row or a column of the
        /// input matrix.</param>
        /// <param name="ind">Index specifying the row or column of the matrix "M".</param>
        /// <returns>Vector obtained from the specified matrix row or column.</returns>
        public static TextVector ToVector(TextMatrix M, MatrixAlignment rc, int ind)
        {
            Vector<string> V = Matrix<string>.ToVector(M, rc, ind);
            return new TextVector(V.toArray);
        }
        /// <summary>
        /// calculates the vector from either the rows or the columns of the 
        /// input matrix. From 
        /// the given matrix.
        /// </summary>
        /// <param name="RCopt">Direction parameter to specify if the output vector
        /// is to be obtained 
        /// by selecting either a row or a columm of the input matrix.</param>
        /// <returns>Output vector.</returns>
        public TextVector ToVector(RowColDirection RCopt)
        {
            // Flattens the whole matrix in the RCopt direction through MatrixToVector. It does not
            // pick out a single row or column.
            return TextMatrix.MatrixToVector(this,RCopt);
        }
        
        /// <summary>
        /// Gets a row of the matrix arranged as an vector (default orientation is horizontal).
        /// </summary>
        /// <param name="ind">Index specifying the row of the input matrix "M".</param>
        /// <param name="M">Input matrix.</param>
        /// <returns>The output vector.</returns>
        public static TextVector RowToVector(TextMatrix M, int ind)
        {
            // The matrix is checked before the index so that M.nRows is read only on a non-null,
            // non-empty matrix. Valid indexes run from 0 to nRows - 1, so a 3-row matrix accepts
            // 0, 1 and 2.
            if (M == null || M.IsEmpty) throw new Exception("Invalid matrix. public static TextVector RowToVector(TextMatrix M, int ind)");
            if (ind < 0) throw new Exception("Invalid index. public static TextVector RowToVector(TextMatrix M, int ind)");
            if (ind >= M.nRows) throw new Exception("Index larger than number of rows in matrix. public static TextVector RowToVector(TextMatrix M, int ind)");
            return ToVector(M, MatrixAlignment.nHorizontal, ind);

        }
        /// <summary>
        /// Gets a row of the matrix arranged as an vector (default orientation is horizontal).
        /// </summary>
        /// <param name="ind">Index specifying the row of the matrix.</param>
        /// <returns>The output vector.</returns>
        public TextVector RowToVector(int ind)
        {
            return TextMatrix.RowToVector(this, ind);

        }
        /// <summary>
        /// Get a column of the matrix arranged as an vector (default orientation is vertical).
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="ind">Index specifying the column of the input matrix.</param>
        /// <returns>The output vector.</returns>
        public static TextVector ColumnToVector(TextMatrix M, int ind)
        {
            // Same checks as RowToVector, bounded by nCols instead of nRows.
            if (M == null || M.IsEmpty) throw new Exception("Invalid matrix. public static TextVector ColumnToVector(TextMatrix M, int ind)");
            if (ind < 0) throw new Exception("Invalid index. public static TextVector ColumnToVector(TextMatrix M, int ind)");
            if (ind >= M.nCols ) throw new Exception("Index larger than number of columns in matrix. public static TextVector ColumnToVector(TextMatrix M, int ind)");
            return ToVector(M, MatrixAlignment.nVertical, ind);

        }
        /// <summary>
        /// Get a column of the matrix arranged as an horizontal vector (default orientation is vertical).
        /// </summary>
        /// <param name="ind">Index specifying the column of the input matrix.</param>
        /// <returns>The output vector.</returns>
        public TextVector ColumnToVector(int ind)
        {
            return TextMatrix.ColumnToVector(this, ind);

        }
        /// <summary>
        /// Selects a submatrix of a given matrix.
        /// </summary>
        /// <param name="M">Matrix from which a submatrix will be selected.</param>
        /// <param name="iVrows">Vector specifying the rows to be selected.</param>
        /// <param name="iVcols">Vector specifying the columns to be selected.</param>
        /// <returns></returns>
        public static TextMatrix MatrixPartition(TextMatrix M, 
                                                 NumVector iVrows, 
                                                 NumVector iVcols)
        {
            Matrix<string> N = Matrix<string>.Partition(M,iVrows,iVcols);
            return new TextMatrix(N.toArray);
        }
        /// <summary>
        /// Selects a submatrix with all rows of "M" obtained from the given indexes.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="iVrows">Vector of rows to be selected.</param>
        /// <returns>The matrix with the rows selecte</returns>
        public static TextMatrix SelectRows(TextMatrix M, NumVector iVrows)
        {
            // Same body as the obsolete RowPartition below, and this is the name to call.
            Matrix<string> N =Matrix<string>.RowPartition(M,iVrows);
            return new TextMatrix(N.toArray);
        }
        /// <summary>
        /// Selects a submatrix with all rows of "M" obtained from the given indexes.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="iVrows">Vector of rows to be selected.</param>
        /// <returns>The matrix with the rows selecte</returns>
        [Obsolete]
        public static TextMatrix RowPartition(TextMatrix M, NumVector iVrows)
        {
            // Marked Obsolete. It behaves exactly like SelectRows.
            Matrix<string> N =Matrix<string>.RowPartition(M,iVrows);
            return new TextMatrix(N.toArray);
        }
        /// <summary>
        /// Selects a submatrix with all rows of "M" obtained from the given indexes.
        /// </summary>
        /// <param name="iVrows">Vector of rows to be selected.</param>
        /// <returns>The matrix with the rows selecte</returns>
        public TextMatrix SelectRows(NumVector iVrows)
        {
            return TextMatrix.SelectRows(this, iVrows);
        }
        /// <summary>
        /// Selects columns of type NumVector from a given matrix.
        /// </summary>
        /// <param name="iVcols">Vector specifying the indexes of the columns to be 
        /// selected from M.</param>
        /// <param name="M">Input matrix.</param>
        /// <returns>Matrix of selected columns of M.</returns>
        public static TextMatrix SelectColumns(TextMatrix M, NumVector iVcols)
        {
            Matrix<string> N = Matrix<string>.ColPartition(M, iVcols);
            return new TextMatrix(N.toArray);
        }
        /// <summary>
        /// Selects columns of type NumVector from a given matrix.
        /// </summary>
        /// <param name="iVcols">Vector specifying the indexes of the columns to be 
        /// selected from M.</param>
        /// <returns>Matrix of selected columns of M.</returns>
        public TextMatrix SelectColumns(NumVector iVcols)
        {
            return TextMatrix.SelectColumns(this, iVcols);
        }
        
        /// <summary>
        /// Assigns a matrix to the selected rows and columns of the input (target) matrix.
        /// </summary>
        /// <param name="M1">Target matrix.</param>
        /// <param name="RowInd">Indexes specifying the selected rows to be assigned.</param>
        /// <param name="ColInd">Indexes specifying the selected columns to be assigned.</param>
        /// <param name="M2">Input matrix to be assigned.</param>
        /// <returns>The target matrix after assignment.</returns>
        public static TextMatrix AssignMatrixToPartition(TextMatrix M1, NumVector RowInd, 
                                                         NumVector ColInd, TextMatrix M2)
        {
            // The explicit casts make the call resolve to the base overloads on Matrix<string>.
            Matrix<string> N = Matrix<string>.AssignToPartition((Matrix<string>)M1, RowInd, ColInd, (Matrix<string>)M2);
            return new TextMatrix(N.toArray);
        }
        /// <summary>
        /// Assigns a "value" to the selected rows and columns of the input (target) matrix.
        /// </summary>
        /// <param name="M1">Target matrix.</param>
        /// <param name="RowInd">Indexes specifying the selected rows to be assigned.</param>
        /// <param name="ColInd">Indexes specifying the selected columns to be assigned.</param>
        /// <param name="x">Scalar to be assigned.</param>
        /// <returns>The target matrix after assignment.</returns>
        public static TextMatrix AssignScalarToPartition(TextMatrix M1,
                                                         NumVector RowInd, 
                                                         NumVector ColInd, 
                                                         string x)
        {
            // Passing a string as the fourth argument selects the scalar overload, so x is
            // assigned to every selected cell.
            Matrix<string> N = Matrix<string>.AssignToPartition((Matrix<string>)M1, 
                                                                 RowInd, ColInd, x);
            return new TextMatrix(N.toArray);
        }
        
        /// <summary>
        /// Identification of the rows of the matrix with repeated elements in the columns.
        /// </summary>
        /// <param name="M1">Input matrix.</param>
        /// <param name="Mu">Matrix with only unique rows.</param>
        /// <param name="RowInd1">Indexes of the rows corresponding to the output of
        /// the variable <see cref="Mu"/>.</param>
        /// <param name="RowIndU">Indexes telling what rows (original of the matrix 
        /// "M1") were deemed unique.</param>
        public static void UniqueRows(TextMatrix M1, out TextMatrix Mu, out NumVector RowInd1, out NumVector RowIndU)
        {
            Matrix<string> Mu1 = new Matrix<string>();
            // Only the matrix needs rewrapping. RowInd1 and RowIndU are already NumVector and go
            // straight to the caller.
            Matrix<string>.UniqueRows<string>(M1, out Mu1, out RowInd1, out RowIndU);
            Mu = new TextMatrix(Mu1.toArray);
        }
        /// <summary>
        /// Transform a matrix of type string to matrix of type int in 
        /// which the elements are replaced according to the dictionary passed to 
        /// the method.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="DicStrToNum">Dictionary will function with key given by 
        /// strings of the input matrix "M" and value the numbers to which the 
        /// values are to be replaced.</param>
        /// <param name="ReplaceNull">If this parameter is true, the "null" items will be
        /// replaced by the input "value" value <see cref="NullReplacement"/>.</param>
        /// <param name="NullReplacement">If the input parameter "ReplaceNull" is true,
        /// then the elements that are null will be replaced by this value.</param>
        /// <returns>Transformed matrix.</returns>
        internal static NumMatrix ToNumbers(TextMatrix M, Dictionary<string, int>[] DicStrToNum, bool ReplaceNull, int NullReplacement=0)
        {
            if (M == null || M.IsEmpty) throw new Exception("Invalid matrix. internal NumVector StringVectorToNumbers(Dictionary<string,int>DicStrToNum, bool ReplaceNull, int NullReplacement=0)");
            // At least one dictionary per column is required, and dictionaries past index nCols -
            // 1 are never read. This check comes after the matrix test so that M.nCols is read
            // only on a non-empty matrix.
            if (DicStrToNum == null || DicStrToNum.Length<M.nCols) throw new Exception("Invalid dictionary array, Dictionary<string,int>DicStrToNum[]. internal NumVector StringVectorToNumbers(Dictionary<string,int>DicStrToNum, bool ReplaceNull, int NullReplacement=0)");
            NumMatrix MN = new NumMatrix(M.nRows, M.nCols);
            for(int i=0; i<M.nRows; i++)
            {
                for(int j=0; j<M.nCols; j++)
                {
                    // The null test runs before the dictionary lookup because
                    // Dictionary<string,int>.ContainsKey throws ArgumentNullException for a null
                    // key. With ReplaceNull true a null cell becomes NullReplacement and skips the
                    // lookup. With ReplaceNull false the method stops with an exception at the
                    // first null.
                    if (M[i,j]==null && ReplaceNull)
                    {
                        // NullReplacement is written as it is. If it equals a code already used in
                        // DicStrToNum[j], nulls and that text cannot be told apart afterwards.
                        // With the default 0, any entry mapped to 0 collides with null.
                        MN[i,j] = NullReplacement;
                        continue;
                    }
                    if (M[i,j]==null && !ReplaceNull) throw new Exception("Data contains unknown element \"null\". Should be replaced by constant using bool parameter ReplaceNull, or extend to a larger dictionary. internal NumVector StringVectorToNumbers(Dictionary<string,int>DicStrToNum, bool ReplaceNull, int NullReplacement=0)");
                    // Column j is looked up only in DicStrToNum[j], so the same text can map to
                    // different numbers in different columns. Example: with DicStrToNum[0] =
                    // {"A":1,"B":2}, a "B" in column 0 becomes 2. A value missing from its
                    // column's dictionary aborts the whole conversion, and no partial matrix is
                    // returned.
                    if (DicStrToNum[j].ContainsKey(M[i,j])) MN[i,j] = DicStrToNum[j][M[i,j]];
                    else throw new Exception("There are elements in the input vector that have no correspondence in the dictionary Dictionary<string,int>DicStrToNum. internal NumVector StringVectorToNumbers(Dictionary<string,int>DicStrToNum, bool ReplaceNull, int NullReplacement=0)");
                }
            }
            return MN;
        }

        /// <summary>
        /// Identifies the indexes of the matrix rows whose columns elements belong to the columns of another matrix.
        /// </summary>
        /// <param name="M">Target matrix.</param>
        /// <param name="V">Input vector to be matched with the columns of the target matrix.</param>
        /// <param name="JokerMatchesAllValues">If this parameter "true", then the variable "JokerValue"
        /// will let all elements of the target matrix match; if this parameter
        /// is "false" then "Jocker" will not have any special meaning.</param>
        /// <param name="JokerValue">See comment for the variable "JokerMatchesAllValues".</param>
        /// <returns>Indexes of the matched rows.</returns>
        internal static NumVector MatchRows(TextMatrix M,
                             TextVector V,  bool JokerMatchesAllValues, string JokerValue = "ALL")
        {
            // JokerValue has its special meaning only when JokerMatchesAllValues is true.
            // Otherwise "ALL" is compared like any other text.
            return Matrix<string>.MatchRows(M, V, JokerMatchesAllValues, JokerValue);
        }
        /// <summary>
        /// Identifies the indexes of the matrix rows whose columns elements belong to another matrix in
        /// a row-by-row fashion.
        /// </summary>
        /// <param name="M1">First input matrix to be matched.</param>
        /// <param name="M2">Second input matrix to be matched.</param>
        /// <param name="JokerMatchesAllValues">If this parameter "true", then the variable "JokerValue"
        /// will let all elements of the target matrix match; if this parameter
        /// is "false" then "Jocker" will not have any special meaning.</param>
        /// <param name="JokerValue">See comment for the variable "JokerMatchesAllValues".</param>
        /// <returns>Matrix with rows of matched indexes.</returns>
        internal static NumMatrix MatchRows(TextMatrix M1,
                                            TextMatrix M2, 
                                            bool JokerMatchesAllValues, 
                                            string JokerValue = "ALL")
        {
            return Matrix<string>.MatchRows(M1, M2, JokerMatchesAllValues, JokerValue);
        }
     
        /// <summary>
        /// Transform a matrix of type string to matrix of type int in 
        /// which the elements are replaced by "consecutive 
        /// natural numbers". 
        /// </summary>
        /// <param name="M">Input matrix of type string.</param>
        /// <param name="DicStrToNumArr">Array of dictionaries for the columns of "M"
        /// to be filled in with the correspondence of the values in the input 
        /// and the elements in the output.</param>
        /// <param name="DicNumToStrArr">Array of dictionaries for the columns of "M"
        /// to be filled in with the correspondence of the values in the output
        /// and the elements in the input.</param>
        /// <param name="SortColumnsFirst">If "true", the strings values in each column
        /// will be sorted and replaced in the dictionary etc. in alphabetcal order; if
        /// "false", sorting will be applied not for the elements of each column but
        /// to the columns vector as a whole.</param>
        /// <param name="NullReplacement">Value to replace "null" elements in 
        /// the target matrix "M".</param>
        /// <returns></returns>
        internal static NumMatrix ToNumbers(TextMatrix M, 
                                            out Dictionary<string,int>[] DicStrToNumArr, 
                                            out Dictionary<int, string>[] DicNumToStrArr, 
                                            bool SortColumnsFirst, 
                                            int NullReplacement = 0)
        {
            // The encoding dictionaries are built here rather than supplied, so only a null or
            // empty matrix is rejected.
            if (M == null || M.IsEmpty) throw new Exception("Invalid vector. public static NumMatrix ToNumbers(TextMatrix M, out Dictionary<string,int>[] DicStrToNumArr, out Dictionary<int, string>[] DicNumToStrArr, bool SortColumnsFirst, int NullReplacement = 0)");
            DicStrToNumArr = new Dictionary<string,int>[M.nCols];
            DicNumToStrArr = new Dictionary<int,string>[M.nCols];
            NumMatrix MN = new NumMatrix(M.nRows, M.nCols);
            // loop iterates over the columns of the matrix and gets the corresponding
            // numeric vector nV for each column vector.
            for(int j=0; j<M.nCols; j++)
            {
                TextVector Vc = TextMatrix.ToVector(M, MatrixAlignment.nVertical,j);
                Dictionary<string,int> d;
                // Both output arrays are sized nCols above, so slot j exists for every column.
                // DicNumToStrArr[j] is filled in place, since an array element can be passed as an
                // out argument.
                NumVector nV = TextVector.ToNumbers(Vc, SortColumnsFirst, out d, out DicNumToStrArr[j], NullReplacement);
                DicStrToNumArr[j] = d;
                // target matrix "MN" is filled in by columns with the numeric vectors
                // obtyained above.
                for(int i=0; i<M.nRows; i++)
                {
                    // nV is read for every row index, so the vector returned for a column must
                    // keep one entry per row, in the original row order.
                    MN[i,j] = nV[i];
                }
            }
            return MN;
        }
        /// <summary>
        /// Transform a matrix of type string to matrix of type int in
        /// which the elements are replaced according to the array of 
        /// dictionaries passed to 
        /// the method.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="DicStrToNum">Array of dictionaries: one dictionary for 
        /// each column
        /// of the input matrix. Dictionary will function with key given by 
        /// strings of the input matrix "M" and value the numbers to which the 
        /// values are to be replaced.</param>
        /// <param name="NullReplacement">Value to replace "null" elements in 
        /// the target matrix "M".</param>
        /// <returns>Transformed matrix.</returns>
        internal static NumMatrix ToNumbers(TextMatrix M, Dictionary<string, int>[] DicStrToNum, int NullReplacement = 0)
        {
            if (M == null || M.IsEmpty) throw new Exception("Invalid vector input. public static NumMatrix ToNumbers(TextMatrix M, Dictionary<string, int>[] DicStrToNum, int NullReplacement = 0)");
            // Same rule as in the ReplaceNull overload: at least one dictionary per column, with
            // extra entries ignored.
            if (DicStrToNum == null || DicStrToNum.Length<M.nCols) throw new Exception("Invalid dictionary array. public static NumMatrix ToNumbers(TextMatrix M, Dictionary<string, int>[] DicStrToNum, int NullReplacement = 0)");
            NumMatrix MN =new NumMatrix(M.nRows, M.nCols); 
            for(int j=0; j<M.nCols; j++)
            {
                TextVector Vc =TextMatrix.ToVector(M,MatrixAlignment.nVertical, j);
                Dictionary<string, int> d = DicStrToNum[j];
                // Null cells are handled inside TextVector.ToNumbers with NullReplacement. This
                // overload has no switch to reject them.
                NumVector nV = TextVector.ToNumbers(Vc, d, NullReplacement);
                // Target matriz "MN" is fileld in by columns, using
                // the numberic vectores of the column specified by "j".
                for(int i=0; i<M.nRows; i++)
                {
                    MN[i,j] = nV[i];
                }
            }
            return MN;
        }
        /// <summary>
        /// Transform a matrix of type string to matrix of type int in 
        /// which the elements are replaced by "consecutive 
        /// natural numbers". 
        /// </summary>
        /// <param name="M">Input matrix of type string.</param>
        /// <param name="DicStrToNumArr">Array of dictionaries with:
        /// One  for the columns of "M"
        /// to be filled in with the correspondence of the values in the input 
        /// and the elements in the output.</param>
        /// <param name="DicNumToStrArr">Array of dictionaries for the columns of "M"
        /// to be filled in with the correspondence of the values in the output
        /// and the elements in the input.</param>
        /// <param name="NullReplacement">Value to replace "null" elements in 
        /// the target matrix "M".</param>
        /// <returns></returns>
        internal static NumMatrix ToNumbers(TextMatrix M,
                                            Dictionary<string, int>[] DicStrToNumArr,
                                            out Dictionary<int, string>[] DicNumToStrArr,
                                            int NullReplacement = 0)
        {
            if (M == null || M.IsEmpty) throw new Exception("Invalid matrix input arguemnt. public static NumMatrix ToVector(TextMatrix M, Dictionary<string, int>[] DicStrToNumArr, out Dictionary<int, string>[] DicNumToStrArr,int NullReplacement = 0)");
            if (DicStrToNumArr == null || DicStrToNumArr.Length<M.nCols) throw new Exception("Invalid dictionary input arguemnt. public static NumMatrix ToVector(TextMatrix M, Dictionary<string, int>[] DicStrToNumArr, out Dictionary<int, string>[] DicNumToStrArr,int NullReplacement = 0)");
            // Sized to nCols whatever DicStrToNumArr.Length is, so dictionaries past the last
            // column get no reverse map.
            DicNumToStrArr = new Dictionary<int, string>[M.nCols];
            NumMatrix MN = new NumMatrix(M.nRows, M.nCols);
            for(int j=0; j<M.nCols; j++)
            {
                TextVector Vc = TextMatrix.ToVector(M, MatrixAlignment.nVertical, j);
                // Get the dictionary for the specific column vector.
                Dictionary<string, int>  d = DicStrToNumArr[j];
                // The vector in question is transformed according to the numeric
                // assignment expressed by the dictionary.
                NumVector nV = TextVector.ToNumbers(Vc, d, out DicNumToStrArr[j], NullReplacement);
                // Columns of the matrix are filled int by the numeric vectors
                // obtained above.
                for (int i = 0; i < M.nRows; i++)
                {
                    // As above, the column's numeric vector must hold one entry per row, in row
                    // order.
                    MN[i, j] = nV[i];
                }
            }
            return MN;
        }
        
        /// <summary>
        /// Assumes that all elements of the matrix are given as "digits" in
        /// which case the index of the element tells what is the value of the
        /// digit.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="NullReplacement">Value to replace "null" elements in 
        /// the input matrix.</param>
        /// <returns>Numeric matrix corresponding to thbe digits.</returns>
        internal static NumMatrix StringDigitsToNumbers(TextMatrix M, int NullReplacement = 0)
        {
            try
            {
                // Unlike the ToNumbers overloads, a null or empty matrix yields an empty NumMatrix
                // instead of an exception.
                if (M==null || M.IsEmpty) return new NumMatrix();
                NumMatrix N = new NumMatrix(M.nRows, M.nCols);
                int i; int j;
                for(i=0; i<M.nRows; i++)
                {
                    for(j=0; j<M.nCols; j++)
                    {
                        // Null is handled here because Convert.ToInt32 would turn a null string
                        // into 0 rather than into NullReplacement.
                        if (M[i,j]==null) N[i,j]=NullReplacement;
                        else N[i,j] = Convert.ToInt32(M[i,j]);
                    }
                }
                return N;
            }
            catch(Exception exc)
            {
                // Every failure, including those from Convert.ToInt32, surfaces as a plain
                // Exception. Only the message of the original is carried over, not the exception
                // itself.
                throw new Exception("Non valid string digits inside the matrix. public static NumMatrix StringDigitsToNumbers(TextMatrix M)"+
                    exc.Message);
            }
        }

        /// <summary>
        /// From an attribute matrix generates unique rows-submatrices and lists of
        /// indexes per submatrix
        /// </summary>
        /// <param name="Attributes">Attributes matrix.</param>
        /// <param name="SubColumnInd">Indexes of columns to be used to
        /// generated row-submatrices and lists of indexes per submatrix.</param>
        /// <param name="UniqueMatrix">Unique sub-matrices.</param>
        /// <param name="SubMatrices">Unique row-wise sub-matrices</param>
        /// <param name="MapRows">Dictionaries that map rows to sub-IDs</param>
        internal static void GenerateSubmatrices(TextMatrix Attributes, NumVector SubColumnInd,
                                        out TextMatrix UniqueMatrix,
                                        out TextMatrix[] SubMatrices,
                                        out Dictionary<int, NumVector> MapRows)
        {
            // Rows are grouped by their values in the columns not listed in SubColumnInd. Each
            // distinct combination becomes one row of UniqueMatrix, and SubMatrices[i] holds the
            // listed columns of the rows in group i. SubColumnInd may hold no repeats and no value
            // outside 0 to nCols - 1.
            if (Attributes == null || Attributes.IsEmpty) throw new Exception("Invalid attributes matrix. internal static void GenerateSubmatrices(TextMatrix Attributes,	NumVector SelectedColumnInd,out TextMatrix UniqueMatrix,	out TextMatrix[] SubMatrices,out Dictionary<int, NumVector> MapRows)\n");
            // returns false if SubColumnInd contains repeated elements.
            if (!NumVector.IsUnique(SubColumnInd)) throw new Exception("Vector must contain only numbers with no repetitions: internal static void GenerateSubmatrices(TextMatrix Attributes,	NumVector SelectedColumnInd,	out TextMatrix UniqueMatrix,	out TextMatrix[] SubMatrices,	out Dictionary<int, NumVector> MapRows)\n");
            // Holds every column index of Attributes. It is used both to bound SubColumnInd and to
            // build its complement below.
            NumVector iAllcols = new NumVector(0, 1, Attributes.nCols);
            if (!NumVector.IfV2containsV1(SubColumnInd, iAllcols)) throw new Exception("Vector must contain only numbers between 0 and less than Attributes.nCols: internal static void GenerateSubmatrices(TextMatrix Attributes,	NumVector SelectedColumnInd,	out TextMatrix UniqueMatrix,	out TextMatrix[] SubMatrices,	out Dictionary<int, NumVector> MapRows)\n");
            NumVector AllElementsExceptSel = NumVector.SetDifference(iAllcols, SubColumnInd);
            // selecting submatrix from attribs with the remaining columns (i.e. from all columns, selecton out the ones in the SubColumnInd, i.e. get the complementing columns)
            TextMatrix AttrbRemColumns = TextMatrix.SelectColumns(Attributes, AllElementsExceptSel);

            // from the remaining attributes, only unique rows (respecting selected input columns)
            NumVector RowInd1; NumVector RowIndU;
            // Uniqueness is judged only on the complementing columns, so rows that differ only in
            // the selected columns fall into the same group.
            TextMatrix.UniqueRows(AttrbRemColumns, out UniqueMatrix, out RowInd1, out RowIndU);
            // MapRows[i] is read below for every i from 0 to UniqueMatrix.nRows - 1. The map built
            // here must therefore have a key for each unique row, or the dictionary indexer throws
            // KeyNotFoundException.
            MapRows = NumVector.RowMap(RowInd1);
            // submatrices from attrib, with rows assigned to seselected group IDs.
            TextMatrix AttribSelectedColumns = TextMatrix.SelectColumns(Attributes, SubColumnInd);
            // There is one submatrix per unique row, so SubMatrices and UniqueMatrix share their
            // indexing.
            SubMatrices = new TextMatrix[UniqueMatrix.nRows];
            for (int i = 0; i < UniqueMatrix.nRows; i++)
            {
                // Example: take a 4x3 matrix with SubColumnInd = {2}, where rows 0 and 2 agree in
                // columns 0 and 1 and rows 1 and 3 agree on other values there. UniqueMatrix then
                // has 2 rows. One SubMatrices entry holds column 2 of rows 0 and 2, the other
                // column 2 of rows 1 and 3.
                SubMatrices[i] = TextMatrix.SelectRows(AttribSelectedColumns, MapRows[i]);
            }
        }

        /// <summary>
        /// Appends a vector to a matrix - matrix vector columns or row-wise append.
        /// </summary>
        /// <param name="M">Input matrix.</param>
        /// <param name="V">Vector to be appended to the matrix.</param>
        /// <param name="AppendToLeft">Direction in which the append of the
        /// vector to the matrix columns should be performed.</param>
        /// <returns>Matrix with vector row-wise appended.</returns>
        internal static TextMatrix AppendVectorAsRepeatedColumns(TextMatrix M,
                                                                 TextVector V,
                                                                 bool AppendToLeft = true)
        {
            Matrix<string> N = Matrix<string>.AppendVectorAsRepeatedColumns(M, V, AppendToLeft);
            // An empty result gives a default-constructed TextMatrix instead of wrapping N's
            // array, matching CreateEmptyMatrix.
            if (N.IsEmpty) return new TextMatrix();
            return new TextMatrix(N.toArray);
        }

        /// <summary>
        /// Creates a matrix from the combination of any number of input vectors.
        /// </summary>
        /// <param name="ValueSets">Vectors to create combinations.</param>
        /// <returns>Matrix with all combinations of the input vectors.</returns>
        public static TextMatrix GenerateMatrixByCombinations(params TextVector[] ValueSets)
        {
            // Example: vectors {"a","b"} and {"x","y","z"} give all 2 × 3 = 6 combinations, each a
            // row with one element from every vector.
            Matrix<string> M = Matrix<string>.GenerateMatrixByCombinations(ValueSets);
            return new TextMatrix(M.toArray);
        }

        /// <summary>
        /// Appends two matrices.
        /// </summary>
        /// <param name="M1">First input matrix.</param>
        /// <param name="M2">Second input matrix.</param>
        /// <param name="malign">Direction in which to stack up the matrices. It can
        /// be performed column-wise (<see cref="MatrixAlignment.nVertical"/>) or
        /// row-wise (<see cref="MatrixAlignment.nHorizontal"/>).</param>
        /// <returns>Matrix with vectors oriented acoordingtho the direction specified.</returns>
        public static TextMatrix AppendMatrix(TextMatrix M1, TextMatrix M2, MatrixAlignment malign)
        {
            return new TextMatrix(Matrix<string>.Append(M1, M2, malign).toArray);
        }
        /// <summary>
        /// Appends two matrices.
        /// </summary>
        /// <param name="M2">Input matrix.</param>
        /// <param name="malign">Direction in which to stack up the matrices. It can
        /// be performed column-wise (<see cref="MatrixAlignment.nVertical"/>) or
        /// row-wise (<see cref="MatrixAlignment.nHorizontal"/>).</param>
        /// <returns>Matrix with vectors oriented acoordingtho the direction specified.</returns>
        public TextMatrix AppendMatrix(TextMatrix M2, MatrixAlignment malign)
        {
            return AppendMatrix(this, M2, malign);
        }
    }
}
