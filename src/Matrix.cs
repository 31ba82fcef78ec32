using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviMex
{
    public class Matrix<T>
    {
        // для создания через Matrix<double> M = new Matrix<double>();
        protected T[,] M_in;          //m is basic matrix

        internal Matrix()
        {
            // Every constructor runs the licence check before anything else. Helpers that build
            // intermediate matrices, such as Transpose, Partition and Append, therefore repeat it
            // on each allocation.
            HelpCalcs.CheckLicense(true, false);

            // The parameterless matrix is 0x0, so IsEmpty is true and nRows and nCols are 0.
            M_in = new T[0, 0];
        }


        internal Matrix(Int32 nRows, Int32 nCols)
        {
            HelpCalcs.CheckLicense(true, false);


            // Zero sizes are allowed and give an empty matrix.
            if (nRows < 0 || nCols < 0)
            {
                throw new Exception("Attempt to creare a Matrix with negative size");
            }

            M_in = new T[nRows, nCols];
        }

        internal Matrix(Int32 nRows, Int32 nCols, T ConstValue)
        {
            HelpCalcs.CheckLicense(true, false);

            if (nRows < 0 || nCols < 0)
            {
                throw new Exception("Attempt to creare a Matrix with negative size");
            }

            // Every cell receives the same ConstValue, so for reference types all cells point to
            // one object.
            M_in = new T[nRows, nCols];

            for (int ir = 0; ir < nRows; ir++)
            {
                for (int ic = 0; ic < nCols; ic++)
                {
                    M_in[ir, ic] = ConstValue;
                }//inner for
            }//outer for
        }

        internal Matrix(Matrix<T> M)
        {
            HelpCalcs.CheckLicense(true, false);

            if ((M == null) || M.IsEmpty)
            {
                M_in = new T[0, 0];
                return;
            }

            // Array.Clone makes a new array, so later writes to either matrix do not affect the
            // other. Reference-type elements are still shared.
            this.M_in = (T[,])M.M_in.Clone();
        }

        internal Matrix(T[,] arr)
        {
            HelpCalcs.CheckLicense(true, false);

            if ((arr == null) || arr.Length == 0)
            {
                this.M_in = new T[0, 0];
                return;
            }

            // The array is cloned, so the caller's array and this matrix do not share storage.
            this.M_in = (T[,])arr.Clone();
        }

        //индексатор
        public T this[Int32 nRows, Int32 nCols]
        {
            get
            {
                return M_in[nRows, nCols];
            }
            set
            {
                M_in[nRows, nCols] = value;
            }
        }

        internal Matrix(List<Vector<T>> VectorList, RowColDirection option)
        {
            HelpCalcs.CheckLicense(true, false);

            if ((VectorList == null) || (VectorList.Count == 0))
            {
                M_in = new T[0, 0];
                return;
            }

            // This delegates to the params constructor, which runs the licence check a second
            // time, and keeps that constructor's array. The size and length checks happen there.
            this.M_in = new Matrix<T>(option, VectorList.ToArray()).M_in;
        }

        internal Matrix(RowColDirection option, params Vector<T>[] VectorArr)
        {
            HelpCalcs.CheckLicense(true, false);

            if ((VectorArr == null) || (VectorArr.Length) == 0)
            {
                M_in = new T[0, 0];
                return;
            }

            if ((VectorArr[0] == null) || (VectorArr[0].IsEmpty))
            {
                throw new Exception("Атрибут VectorArr содержит пустой Vector.");
            }

            // All vectors must be non-empty and of this same length.
            int nnpEach = VectorArr[0].nLength;

            for (int i = 1; i < VectorArr.Length; i++)
            {
                if ((VectorArr[i] == null) || (VectorArr[i].IsEmpty))
                {
                    throw new Exception("Атрибут VectorArr содержит пустой Vector.");
                }

                if (VectorArr[i].nLength != nnpEach)
                {
                    throw new Exception("Элементы атрибута VectorArr определяют векторы различной длины - невозможно создать матрицу. ");
                }
            }//for (int i = 1; i < VectorArr.Length; i++)


            switch (option)
            {
                // Each vector becomes a row, so 3 vectors of length 4 give a 3x4 matrix. ColByCol
                // below gives 4x3 instead.
                case RowColDirection.RowByRow:
                    {
                        //число строк = число элементов массива VectorArr;
                        this.M_in = new T[VectorArr.Length, nnpEach];
                        for (int iVectorArr = 0; iVectorArr < VectorArr.Length; iVectorArr++)
                        {
                            for (int ic = 0; ic < nnpEach; ic++)
                            {
                                this.M_in[iVectorArr, ic] = VectorArr[iVectorArr][ic];
                            }
                        }
                    };
                    break;
                case RowColDirection.ColByCol:
                    {
                        //число столбцов = число элементов массива VectorArr;
                        this.M_in = new T[nnpEach, VectorArr.Length];
                        for (int iVectorArr = 0; iVectorArr < VectorArr.Length; iVectorArr++)
                        {
                            for (int ir = 0; ir < nnpEach; ir++)
                            {
                                M_in[ir, iVectorArr] = VectorArr[iVectorArr][ir];
                            }
                        }
                    };
                    break;
                // AllElements is rejected for matrices, and only RowByRow or ColByCol build one.
                case RowColDirection.AllElements:
                    {
                        throw new Exception("Неиспользуемая опция AllElements.");
                    };
                default:
                    {
                        throw new Exception("Неизвестный атрибут - для матриц разрешены только опции RowByRow или ColByCol.");
                    };
            }//switch
        }//internal Matrix(RowColDirection option, params Vector<T>[] VectorArr)

        //эти две замены классу Matrix
        public Int32 nRows
        {
            // GetUpperBound(0) + 1 is the length of the dimension. A null array reports 0.
            get { return M_in == null ? 0 : M_in.GetUpperBound(0) + 1; }
        }
        public Int32 nCols
        {
            get { return M_in == null ? 0 : M_in.GetUpperBound(1) + 1; }
        }

        /// <summary>
        /// Property for implicti access to the internal array in Matrix class
        /// </summary>
        public T[,] toArray
        {
            // This returns the internal array itself, not a copy, so writes through it change the
            // matrix.
            get { return M_in; }
        }
        public int ElementCount
        {
            get { return M_in == null ? 0 : M_in.Length; }
        }

        /// <summary>
        /// Empty means zero elements, so a matrix built as 0x5 counts as empty even though nCols is
        /// 5.
        /// </summary>
        public bool IsEmpty
        {
            get { return this==null || (M_in == null) || (M_in.Length == 0); ; }
        }
        internal bool IsNull
        {
            get { return this==null || (M_in == null); }
        }

        //вычислить размер для матрицы на основе result
        //Вычислить размер Матрицы или выдать ошибку Exception
        internal void MatrixSize(out Int32 nRows, out Int32 nCols)
        {
            nRows = M_in.GetUpperBound(0) + 1;      //размер по первому измерению
            nCols = M_in.GetUpperBound(1) + 1;     //размер по второму измерению
        }

        // транспонирование матрицы
        internal static Matrix<T> Transpose(Matrix<T> M)
        {
            Matrix<T> Rez = new Matrix<T>();

            if (M.M_in == null)
            {
                return Rez;
            }

            //Create result Matrix
            Rez = new Matrix<T>(M.nCols, M.nRows);

            for (int i = 0; i < M.nRows; i++)
            {
                for (int j = 0; j < M.nCols; j++)
                {
                    Rez[j, i] = M[i, j];
                }
            }

            return Rez;
        }


        //Коллапс матрицы в вектор (выравнивание).
        internal static Vector<T> ToVector(Matrix<T> M, RowColDirection RCopt)
        {
            if (M == null || M.IsEmpty)
            {
                return new Vector<T>();
            }
            Int32 nr;
            Int32 nc;
            M.MatrixSize(out nr, out nc);
            Vector<T> V = new Vector<T>(nr * nc);
            switch (RCopt)
            {
                case RowColDirection.RowByRow:
                    {
                        for (int iRow = 0; iRow < nr; iRow++)
                        {
                            for (int iCol = 0; iCol < nc; iCol++)
                            {
                                // Row-major layout: [iRow, iCol] goes to iCol + iRow * nc. In a
                                // 2x3 matrix, [1,0] goes to index 3.
                                V[iCol + iRow * nc] = M[iRow, iCol];
                            }
                        }
                    }
                    break;
                case RowColDirection.ColByCol:
                    {

                        for (int iCol = 0; iCol < nc; iCol++)
                        {
                            for (int ir = 0; ir < nr; ir++)
                            {
                                // Column-major layout: [ir, iCol] goes to ir + iCol * nr. In a 2x3
                                // matrix, [1,0] goes to index 1.
                                V[ir + iCol * nr] = M[ir, iCol];
                            }
                        }
                    }
                    break;
                default:
                    {
                        throw new Exception("Недопустимая опция матрицы. Допустимы только RowByRow или ColByCol.");
                    }
            }//switch for Option

            return V;
        }//public static Vector<T> Matrix<T>.ToVector(Matrix M, RowColDirection MatrixOption)

        //перегруженная версия для матрицы из одной строки или одного столбца
        internal static Vector<T> ToVector(Matrix<T> M)
        {
            if (M.IsEmpty)
            {
                return new Vector<T>();
            }
            Int32 nr;
            Int32 nc;
            M.MatrixSize(out nr, out nc);
            // Only a single row or a single column can be flattened without a direction. A 1x1
            // matrix takes the nr == 1 branch.
            if (nr > 1 && nc > 1)
            {
                throw new Exception("Матрица содержит более одной строки и более одного столбца - невозможно создать единственный вектор.");
            }
            Vector<T> V = new Vector<T>(nr * nc);

            if (nr == 1)
            {
                for (int ic = 0; ic < nc; ic++)
                {
                    V[ic] = M[0, ic];
                }
            }
            else
            {
                for (int ir = 0; ir < nr; ir++)
                {
                    V[ir] = M[ir, 0];
                }
            }
            return V;
        }

        //vector is returned = column or row of the matrix with index val
        //RightCol determines type of returned vectors= RowByRow or ColByCol
        internal static Vector<T> ToVector(Matrix<T> M, MatrixAlignment rc, Int32 ind)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Атрибут M представляет пустую матрицу.");
            }
            Vector<T> V;

            // nHorizontal returns row ind and nVertical returns column ind. ind is not
            // range-checked here, so a bad value throws IndexOutOfRangeException from the array.
            switch (rc)
            {
                case MatrixAlignment.nHorizontal:
                    {
                        V = new Vector<T>(M.nCols);
                        for (int i = 0; i < M.nCols; i++)
                        {
                            V[i] = M[ind, i];
                        }
                    }
                    break;
                case MatrixAlignment.nVertical:
                    {
                        V = new Vector<T>(M.nRows);
                        for (int i = 0; i < M.nRows; i++)
                        {
                            V[i] = M[i, ind];
                        }//for (int i = 0; i < rows; i++)
                    }
                    break;
                default:
                    {
                        throw new Exception("Недопустимая опция матрицы. Допустимы только RowByRow или ColByCol.");
                    }
            }//switch

            return V;
        }

        internal static Matrix<T> Partition(Matrix<T> M, NumVector iVrows, NumVector iVcols)
        {
            if (M.M_in == null || M.IsEmpty)
            {
                throw new Exception("Атриубт метода M представляет пустую матрицу.");
            }

            // An empty or null index vector yields an empty matrix rather than an error, but an
            // empty M is still an error.
            if ((iVrows == null) || (iVrows.IsEmpty) || (iVcols == null) || (iVcols.IsEmpty))
            {
                return new Matrix<T>();
            }



            //здесь они точно не нулевые
            Matrix<T> MRez = new Matrix<T>(iVrows.nLength, iVcols.nLength);

            try
            {
                for (Int32 i = 0; i < iVrows.nLength; i++)
                {
                    for (Int32 j = 0; j < iVcols.nLength; j++)
                    {
                        // Indices are taken in the order given, so this can reorder or repeat rows
                        // and columns. An index out of range only surfaces as the wrapped
                        // exception below, which keeps the inner message but not the original
                        // exception type.
                        MRez[i, j] = M[iVrows[i], iVcols[j]];
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка в методе Matrix<T>.Partition: " + ex.Message + "/n Возможно в атрибутыах метода неверные индексы.");
            }

            return MRez;
        }

        internal static Matrix<T> RowPartition(Matrix<T> M, NumVector iVrows)
        {
            if (M.M_in == null || M.IsEmpty)
            {
                throw new Exception("Атриубт метода M представляет пустую матрицу.");
            }
            NumVector iVcols = new NumVector(0, 1, M.nCols);
            return Matrix<T>.Partition(M, iVrows, iVcols);
        }

        internal static Matrix<T> ColPartition(Matrix<T> M, NumVector iVcols)
        {
            if (M.M_in == null || M.IsEmpty)
            {
                throw new Exception("Атриубт метода M представляет пустую матрицу.");
            }
            NumVector iVrows = new NumVector(0, 1, M.nRows);
            return Matrix<T>.Partition(M, iVrows, iVcols);
        }

        internal static Matrix<T> AssignToPartition(Matrix<T> M1, NumVector RowInd, NumVector ColInd, Matrix<T> M2)
        {
            if ((M1 == null) || (M2 == null) || M1.IsEmpty || M2.IsEmpty)
            {
                throw new Exception("Один из атрибутов M1 или M2 - пустая Матрица");
            }

            if ((RowInd == null) || RowInd.IsEmpty || (ColInd == null) || ColInd.IsEmpty)
            {
                throw new Exception("Векторы индексов не могут быть пустыми.");
            }

            // M2 must be exactly RowInd.nLength by ColInd.nLength. Its row i goes to target row
            // RowInd[i], in that order.
            if (RowInd.nLength != M2.nRows || ColInd.nLength != M2.nCols)
            {
                throw new Exception("Несоответствие размеров присваиваемой подматрицы и  диапазонов индексов");
            }

            if ((RowInd.toArray.Min() < 0) || (RowInd.toArray.Max() >= M1.nRows) ||
                (ColInd.toArray.Min() < 0) || (ColInd.toArray.Max() >= M1.nCols))
            {
                throw new Exception("Ошибка в индексах для присваивания");
            }

            // Duplicate indices are rejected, so each target cell is written exactly once. Unlike
            // Partition, this method cannot repeat rows or columns.
            if ((!NumVector.IsUnique(RowInd)) || (!NumVector.IsUnique(ColInd)))
            {
                throw new Exception("Напрасный вызов функции AssignToPartition - в векторах индексов есть повтаряющиеся значения.");
            }

            //копия
            Matrix<T> RezM = new Matrix<T>(M1);

            for (int i = 0; i < M2.nRows; i++)
            {
                for (int j = 0; j < M2.nCols; j++)
                {
                    RezM[RowInd[i], ColInd[j]] = M2[i, j];
                }
            }

            return RezM;

        }//internal static Matrix<T> AssignToPartition(Matrix<T> M1, NumVector RowInd, NumVector ColInd, Matrix<T> M2)

        internal static Matrix<T> AssignToPartition(Matrix<T> M1, NumVector RowInd, NumVector ColInd, T x)
        {
            if (M1 == null || M1.IsEmpty)
            {
                throw new Exception("Атрибут M1 - пустая Матрица");
            }

            if ((RowInd == null) || RowInd.IsEmpty || (ColInd == null) || ColInd.IsEmpty)
            {
                throw new Exception("Векторы индексов не могут быть пустыми.");
            }

            if ((RowInd.toArray.Min() < 0) || (RowInd.toArray.Max() >= M1.nRows) ||
                (ColInd.toArray.Min() < 0) || (ColInd.toArray.Max() >= M1.nCols))
            {
                throw new Exception("Ошибка в индексах для присваивания");
            }

            if ((!NumVector.IsUnique(RowInd)) || (!NumVector.IsUnique(ColInd)))
            {
                throw new Exception("В векторах индексов есть повтаряющиеся значения.");
            }

            //копия
            Matrix<T> RezM = new Matrix<T>(M1);

            // Every addressed cell gets the same x, so no shape check against a second matrix is
            // needed here.
            for (int i = 0; i < RowInd.nLength; i++)
            {
                for (int j = 0; j < ColInd.nLength; j++)
                {
                    RezM[RowInd[i], ColInd[j]] = x;
                }
            }

            return RezM;

        }//public static Matrix AssignToPartition

        //объединяет матрицы (M1, M2) 
        /// <summary>
        /// объединяет матрицы (M1, M2) 
        /// </summary>
        /// <param name="M1">левая матрица</param>
        /// <param name="M2">правая матрица</param>
        /// <param name="malign">значение MatrixAlignment.nVertical означает, что строки M2 добавляются под M1; значение MatrixAlignment.nHorizontal означает, что столбцы M2 добавляются справа от M1</param>
        /// <returns>Объединение матрицв M1 и M2</returns>
        internal static Matrix<T> Append(Matrix<T> M1, Matrix<T> M2, MatrixAlignment malign)
        {
            if (M1 == null || M1.IsEmpty)
            {
                if (M2 == null || M2.IsEmpty)
                {
                    return new Matrix<T>();
                }
            }

            // If only one side is empty, the other is returned as a copy whatever malign says, and
            // no size check applies. The clone here and the clone in the array constructor both
            // copy only the array, so reference-type elements stay shared.
            if (M1 == null || M1.IsEmpty)
            {
                return new Matrix<T>((T[,])M2.M_in.Clone());
            }

            if (M2 == null || M2.IsEmpty)
            {
                return new Matrix<T>((T[,])M1.M_in.Clone());
            }

            Int32 nR1 = 0, nC1 = 0, nR2 = 0, nC2 = 0, nRrez = 0, nCrez = 0;
            nR1 = M1.nRows;
            nC1 = M1.nCols;

            nR2 = M2.nRows;
            nC2 = M2.nCols;

            Matrix<T> M_rez;

            switch (malign)
            {
                case MatrixAlignment.nHorizontal:
                    {
                        //число строк привостойновке М2 дотжно совпадать с числом строкы М1 за исключением случая, когда М2 пустая матрица
                        if (nR1 != nR2)
                        {
                            throw new Exception("ошибка RowsNumbersAreDifferent - атрибуты должны иметь одинаковое число строк для присоединения. ");
                        }

                        // The result is nR1 x (nC1 + nC2), and M2 column j lands at column j +
                        // nC1. For example, 2x3 joined with 2x1 gives 2x4, with M2 in column 3.
                        nRrez = nR1;
                        nCrez = (nC2 + nC1);

                        M_rez = new Matrix<T>(nRrez, nCrez);

                        //строки общие
                        for (int i = 0; i < nRrez; i++)
                        {
                            for (int j = 0; j < nC1; j++)
                            {
                                M_rez[i, j] = M1[i, j]; //в результирующую матрицу записываю сначала спервого атрибута
                            }

                            for (int j = 0; j < nC2; j++)
                            {
                                M_rez[i, j + nC1] = M2[i, j]; //потом сдвигая на число столбцов в первом атрибуте записываю второй атрибут
                            }
                        }
                    }
                    break;

                case MatrixAlignment.nVertical:
                    {
                        //число столбцов привостойновке М2 должно совпадать с числом строкы М1 за исключением случая, когда М2 пустая матрица
                        if (nC1 != nC2)
                        {
                            throw new Exception("ошибка ColumnsNumbersAreDifferent - атрибуты должны иметь одинаковое число столбцов для присоединения. ");
                        }
                        // The result is (nR1 + nR2) x nC1, and M2 row i lands at row i + nR1.
                        nRrez = (nR2 + nR1);
                        nCrez = nC1;

                        M_rez = new Matrix<T>(nRrez, nCrez);

                        for (int j = 0; j < nCrez; j++)
                        {
                            for (int i = 0; i < nR1; i++)
                            {
                                M_rez[i, j] = M1[i, j]; //в результирующую матрицу записываю сначала спервого атрибута - первые строки
                            }

                            for (int i = 0; i < nR2; i++)
                            {
                                M_rez[i + nR1, j] = M2[i, j]; //потом сдвигая на число cтрок в первом атрибуте записываю второй атрибут
                            }
                        }
                    }
                    break;
                default:
                    {
                        throw new Exception("Неверно указан атрибут перечислимого типа MatrixAlignment: должен быть один из MatrixAlignment.nHorizontal или MatrixAlignment.nVertical");
                    }
            }
            return M_rez;
        }//internal static Matrix<T> Append(Matrix<T> M1, Matrix<T> M2, MatrixAlignment malign)

        //разделяет матрицу на уникальные строки и матрицу индексов
        //результирующие матрицы Mu (со строками без дублирования) 
        // и RowInd1 - матрица, в каждую строку которой записаны индексы (соответствующие строкам Mu) всех строк
        //RowIndU - исходные строки, которые в Mu
        internal static void UniqueRows<T0>(Matrix<T0> M1, out Matrix<T0> Mu, out NumVector RowInd1, out NumVector RowIndU) where T0 : IComparable<T0>
        {
            // A null internal array gives three empty outputs.
            if (M1.M_in == null)
            {
                Mu = new Matrix<T0>();
                RowInd1 = new NumVector();
                RowIndU = new NumVector();
                return;
            }

            if (M1.nRows == 1)
            {
                Mu = new Matrix<T0>(M1);
                RowInd1 = new NumVector(new Int32[] { 0 });
                RowIndU = new NumVector(new Int32[] { 0 });
                return;
            }

            int iU_ind = 0;

            List<int> RowIndU_TMP = new List<int>();

            // Every entry starts at -1, which marks a row not yet assigned to a group. After the
            // loop, RowInd1[k] is the group number of row k, which is also its row position in Mu.
            // For example, rows [a, b, a, c] give RowInd1 {0, 1, 0, 2} and RowIndU {0, 1, 3}.
            RowInd1 = new NumVector(-1, 0, M1.nRows);
            for (int i = 0; i < M1.nRows; i++)
            {
                //если еще не рассматривалась
                if (RowInd1[i] == -1)
                {
                    RowInd1[i] = iU_ind;

                    // Groups are numbered in order of first appearance, so RowIndU holds the first
                    // original row of each group in ascending order, and Mu keeps that order.
                    RowIndU_TMP.Add(i); //добавить исходный индекс в список уникальных
                    iU_ind++;

                    Vector<T0> Vi = Matrix<T0>.ToVector(M1, MatrixAlignment.nHorizontal, i);
                    //теперь остальные строки

                    for (int j = i + 1; j < M1.nRows; j++)
                    {
                        // Rows already placed in a group are skipped, so a row joins the group of
                        // the first earlier unassigned row it matches and is never reassigned.
                        // Each comparison copies both rows into vectors, so the cost grows with
                        // the square of the row count.
                        if (RowInd1[j] == -1)
                        {
                            Vector<T0> Vj = Matrix<T0>.ToVector(M1, MatrixAlignment.nHorizontal, j);
                            // Rows are compared with the joker option off.
                            if (Vector<T0>.Match<T0>(Vi, Vj, false, default(T0)))
                            {
                                RowInd1[j] = RowInd1[i];
                            }
                        }
                    }
                }
            }//for (int i = 0; i < M1.nRows; i++)

            RowIndU = new NumVector(RowIndU_TMP.ToArray());

            //в результате получим матрицу уникальных строк
            Mu = Matrix<T0>.RowPartition(M1, RowIndU);
        }//internal static void UniqueRows(Matrix<T> M1, out Matrix<T> Mu, out NumVector RowInd1, out NumVector RowIndU)


        //вернуть индексы строк состоящих из значений V (или jocker првило вхождения)
        //==1, if JokerMatchesAllValues==false; ==0, if V[i]==M[jMatched,i] || V[i]==JokerValue                           
        //==2, if JokerMatchesAllValues==true; match if V[i]==JokerValue ||V[i]==M[jMatched,i]  
        //если совпадений нет, возвращается пустой вектор
        internal static NumVector MatchRows<T0>(Matrix<T0> M, Vector<T0> V, bool JokerMatchesAllValues, T0 JokerValue = default(T0))
            where T0 : IComparable<T0>
        {
            // An empty matrix or vector is an error here, not a no-match.
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Атрибут M представляет пустую матрицу.");
            }


            if (V == null || V.IsEmpty)
            {
                throw new Exception("Атрибут V представляет пустой вектор.");
            }

            if (M.nCols != V.nLength)
            {
                throw new Exception("Длины вектора V и строк матрицы M должны совпадать.");
            }

            List<int> MatchRowInd = new List<int>();


            for (int i = 0; i < M.nRows; i++)
            {
                Vector<T0> Vi = Matrix<T0>.ToVector(M, MatrixAlignment.nHorizontal, i);
                // The row is passed first and V second. Indices are collected in ascending row
                // order, and no match gives an empty NumVector rather than an error.
                if (Vector<T0>.Match<T0>(Vi, V, JokerMatchesAllValues, JokerValue))
                {
                    MatchRowInd.Add(i);
                }
            }

            if (MatchRowInd.Count() > 0)
            {
                return new NumVector(MatchRowInd.ToArray());
            }

            return new NumVector();
        }//internal static NumVector MatchRows<T0>(Matrix<T0> M, Vector<T0> V, bool JokerMatchesAllValues)
                               


        //Для каждой строки M2 вернуть индексы строк в M1, которые состоят из значений этой строки в соотвествии с параметром JokerMatchesAllValues
        //JokerMatchesAllValues  имеет знацеие
        //==1, if JokerMatchesAllValues==false; ==0, if V[i]==M[iRow,i] || V[i]==JokerValue                           
        //==2, if JokerMatchesAllValues==true; match if V[i]==JokerValue ||V[i]==M[iRow,i]                           

        //если нет, то индекс равен -1
        internal static NumMatrix MatchRows<T0>(Matrix<T0> M1, Matrix<T0> M2, bool JokerMatchesAllValues, T0 JokerValue = default(T0))
            where T0 : IComparable<T0>
        {
            // Both matrices must be non-empty and have equal column counts, because each M2 row is
            // matched against the rows of M1.
            if (M1 == null || M2 == null || M1.IsEmpty || M2.IsEmpty)
            {
                throw new Exception("Один из атрибутов M1 или M2 представляет пустую матрицу.");
            }

            if (M1.nCols != M2.nCols)
            {
                throw new Exception("Матрицы M1 and M2 должны иметь одинаковое число столбцов.");
            }

            // The result has one row per row of M2 and M1.nRows columns, which is the most matches
            // a row can have. Matching M1 row indices fill each row from the left in ascending
            // order, and the remaining cells keep -1. For example, if M2 row 0 matches M1 rows 1
            // and 4 out of 5, row 0 becomes {1, 4, -1, -1, -1}.
            NumMatrix MatchRowInd = new NumMatrix(M2.nRows, M1.nRows, -1, 0);

            for (int iRowM2 = 0; iRowM2 < M2.nRows; iRowM2++)
            {
                Vector<T0> VM2 = Matrix<T0>.ToVector(M2, MatrixAlignment.nHorizontal, iRowM2);

                NumVector matchedelements = MatchRows<T0>(M1, VM2, JokerMatchesAllValues, JokerValue);

                //в NumMatrix
                for (int jj = 0; jj < matchedelements.nLength; jj++)
                {
                    MatchRowInd[iRowM2, jj] = matchedelements[jj];
                }

            }

            return MatchRowInd;
        }

        //добавить вектор V в качестве повторяющихся столбцов в конец или начало матрицы M
        internal static Matrix<T> AppendVectorAsRepeatedColumns(Matrix<T> M, Vector<T> V, bool AppendToLeft = true)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Атрибут M представляет пустую матрицу.");
            }

            // An empty V gives a copy of M, so the result never shares storage with M.
            if (V.IsEmpty)
            {
                return new Matrix<T>(M);
            }

            Matrix<T> rez = new Matrix<T>(M.nRows, M.nCols + V.nLength);


            Int32 nChangeRezInd = 0; //cдвиг индекса при переборе матрицы M для записи в результирующую
            Int32 nChangeVInd = 0; //сдвиг индекса при перборе элементов вектора V для записи в результирующую
            if (AppendToLeft)
            {
                nChangeRezInd = V.nLength;
                nChangeVInd = 0;
            }
            else
            {
                nChangeRezInd = 0;
                nChangeVInd = M.nCols;
            }
            for (int i = 0; i < M.nRows; i++)
            {
                for (int j = 0; j < M.nCols; j++)
                {
                    rez[i, j + nChangeRezInd] = M[i, j];
                } //for j

                for (int j = 0; j < V.nLength; j++)
                {
                    rez[i, j + nChangeVInd] = V[j];
                }
            }

            return rez;
        }


        //проверка равенства для матриц
        internal static bool IsEqual(Matrix<T> M1, Matrix<T> M2)
        {
            //сначала проверить, что не М1, ни М2 не пустые Матрицы
            if (M1.IsEmpty && M2.IsEmpty)
            {
                return true; //оба пустые
            }
            else
            {
                if (M1.IsEmpty || M2.IsEmpty) //ровно одна(!) пустая
                {
                    return false; // то есть хоть одна пустая, а вторая непустая
                }
            }
            //обе матрицы непустые

            if ((M1.nRows != M2.nRows) || (M1.nCols != M2.nCols))
            { return false; }

            //случай непустых матриц с совпавшим числом строк и объемом

            for (int i = 0; i < M1.nRows; i++)
            {
                for (int j = 0; j < M1.nCols; j++)
                {
                    //в случае, если хоть как - то элементы матриц не равны, то матрицы не равны
                    if (!(M1[i, j].Equals(M2[i, j])))
                    {
                        return false;
                    }
                }//j
            }//i

            return true;
        }//public static bool IsEqual(Matrix<T> M1, Matrix<T> M2)

        // метод публичного типа с тем же именем, что и статического метода, для Объекта
        public Boolean IsEqual(Matrix<T> M2)
        {
            Matrix<T> M1 = this;

            // A null argument is always unequal, even when this matrix is empty. Two empty
            // matrices, by contrast, compare equal below.
            if (M2 == null)
            {
                return false; //объекты разные или просто уже по определению # 
            }

            // Matrix<T> declares no == operator, so this is reference equality, a shortcut for
            // comparing an object with itself.
            if (M1 == M2)
            {
                return true; //объекты совпали - суссумируют значения                   
            }
            //else пошли дальше, чтобы найти что они не равны



            //теперь сначала проверить, что не М1, ни М2 не пустые Матрицы
            if (M1.IsEmpty && M2.IsEmpty)
            {
                return true; //оба пустые
            }
            else
            {
                if (M1.IsEmpty || M2.IsEmpty) //ровно одна(!) пустая
                {
                    return false; // то есть хоть одна пустая, а вторая непустая
                }
            }
            //обе матрицы непустые

            if ((M1.nRows != M2.nRows) || (M1.nCols != M2.nCols)) 
            { return false; }

            //случай непустых матриц с совпавшим числом строк и объемом

            for (int i = 0; i < M1.nRows; i++)
            {
                for (int j = 0; j < M1.nCols; j++)
                {
                    //в случае, если хоть как - то элементы матриц не равны, то матрицы не равны
                    if (!(M1[i, j].Equals(M2[i, j])))
                    {
                        return false;
                    }
                }//j
            }//i

            return true;
        }//public bool IsEqual(Matrix<T> M2)

        //порождает матрицу c строками=всем комбинациям, можно получить из аргументов-векторов
        internal static Matrix<T0> GenerateMatrixByCombinations<T0>(params Vector<T0>[] ValueSets)
        {
            if (ValueSets == null || ValueSets.Length == 0)
            {
                throw new Exception("Ничего для генерации");
            }

            //nеличины для итерирования Мультииндекса (индекса для многих переменных)
            NumVector Dimensions = new NumVector(ValueSets.Length);
            Int32 ir;
            Int32 RowCount = 1; //число строк образуемой матрицы

            for (ir = 0; ir < ValueSets.Length; ir++)
            {
                if (ValueSets[ir] == null || ValueSets[ir].IsEmpty)
                {
                    throw new Exception("Аргументы представляют пустые векторы и им нельщя порождать матрицу.");
                }

                // Dimensions holds the largest index of each set (length minus 1). RowCount is the
                // product of the lengths, so sets of length 2, 3 and 2 give 12 rows and 3 columns.
                Dimensions[ir] = ValueSets[ir].nLength - 1;

                //приращение для счетчика строк образуемой матрицы
                RowCount = RowCount * (Dimensions[ir] + 1);
            }


            //Мультииндекс
            NumVector CurrentIndexSet = new NumVector();
            bool OverCounted = false;

            Matrix<T0> M_rez = new Matrix<T0>(RowCount, ValueSets.Length);

            // The counter is advanced before each row is filled, starting from an empty index set.
            // The loop also ends once the counter reports overflow, and the row from that call is
            // still written. Row order is whatever IncrementMDCounter produces. Column ic always
            // takes its value from ValueSets[ic].
            for (ir = 0; !OverCounted && ir < RowCount; ir++)
            {
                NumVector.IncrementMDCounter(ref CurrentIndexSet, Dimensions, out OverCounted);

                //заполняю матрицу
                for (int ic = 0; ic < ValueSets.Length; ic++)
                {
                    //каждый из аргументов дает свой столбец  - число столбцов равно числу аргументов, а числу строк равно ColProduct
                    M_rez[ir, ic] = ValueSets[ic][CurrentIndexSet[ic]];
                }
            }

            return M_rez;
        }//public static Matrix<T0> GenerateMatrixByCombinations<T0>(params Vector<T0> [] ValueSets)

        //функция преобразования двумерного массива в  матрицу.
        //M_in имеет тип T[,]. Насколько я поняла M_in - базовый тип в котором хранятся матрицы. Соответственно
        //нужна фукция, которая из двумерного массива (T[,]) сформирует матрицу, но при этом НЕ будет разделяемых объектов в памяти
        //(так неразделяемых массивов (чтобы изменение М приводило к изменению массива (Array). И НАОБОРОТ!))
        internal static Matrix<T> ArrayToMatrix_sec(T[,] Array)
        {
            try
            {
                // The constructor below also handles null and empty input. Any exception is
                // rethrown with the "-nD" prefix, and only its message is kept.
                if (Array == null || Array.Length == 0)
                {
                    return new Matrix<T>();
                }

                return new Matrix<T>(Array);
            }
            catch (Exception ex)
            {
                throw new Exception("-nD" + ex.Message);
            }
        }

        //способ задания числа столоцов и строк для результирующей (читаемой) матрицы
        internal static Matrix<T> OneDimArrayToMatrix_sec(T[] Array, Int32 RowCount, Int32 ColumnCount, Boolean ReadElementsRowByRow = true)
        {


            if (Array == null || Array.Length == 0)
            {
                throw new Exception("В Array нет элементов.");
            }

            // Both dimensions must be at least 1.
            if ((RowCount < 1) || (ColumnCount < 1))
            {
                throw new Exception("Число строк или число столбцов должно быть > 0.");
            }

            // The element count must match exactly. For example, 6 elements fit 2x3 or 3x2, but
            // not 2x2.
            if ((RowCount * ColumnCount) != Array.Length)
            {
                throw new Exception("Число элементов в одномерном массиве Array не совпадает с заданным сочетанием строк/столбцов.");
            }

            //теперь размер результирующей матрицы известен
            Matrix<T> M_rez = new Matrix<T>(RowCount, ColumnCount);

            //подобрал эффективный вариант перебора
            int i, j;

            if (ReadElementsRowByRow)
            {
                for (i = 0; i < RowCount; i++)
                {
                    for (j = 0; j < ColumnCount; j++)
                    {
                        // Row by row: element [i, j] reads Array[i * ColumnCount + j]. For a 2x3
                        // matrix from {a, b, c, d, e, f}, [0,1] reads b.
                        M_rez[i, j] = Array[i * ColumnCount + j];
                    }
                }
            }
            else
            {
                //заполнение столбец за столбцом - значительно медленно
                for (j = 0; j < ColumnCount; j++)
                {
                    for (i = 0; i < RowCount; i++)
                    {
                        // Column by column: element [i, j] reads Array[j * RowCount + i]. For the
                        // same input, [0,1] reads c.
                        M_rez[i, j] = Array[j * RowCount + i];
                    }
                }
            }

            return M_rez;
        }

    }//END class Matrix
}
