/*
 * Routes MatrixTable data through caller-supplied functions, one call per subtable or per selected
 * set of rows, and stacks the results into a single output table. TransformSubMatrices splits a
 * table, hands each subtable's numeric and key-figure matrices to a matrix function, checks the
 * shape of what comes back, and reattaches that subtable's identifying row. TransformSubTables
 * does the same with whole subtables and a table function. The FunctionRouterA, B and C methods
 * validate their inputs, build one row selection per condition, and pass them to
 * TransformSubTablesByIndex_sec. A matches against a condition table, B applies ConditionList
 * objects, and C converts a condition cell table into ConditionLists and forwards to B; each
 * public method forwards to its internal _sec core, and the two Transform cores hold a semaphore
 * named after the method for their whole run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    /// <summary>
    /// Function that tranforms a submatrix by a matrix function 
    /// </summary>
    /// <param name="NumAttributesOut">numeric attribute names of output matrix</param>
    /// <param name="KeyFiguresOut">key figure names of output matrix</param>
    /// <param name="MyMatrixFunc">Pointer to matrix function</param>
    /// <param name="OtherParameters">other parameters of matrix function</param>
    public sealed partial class MatrixTable
    {

        //---------------------------------------------------------------------
        // (1) core function for public static method MatrixTable.TransformSubMatrices
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable TransformSubMatrices_sec(MatrixTable Tbl,
            TextVector NumAttributesIn, TextVector KeyFiguresIn,
            TextVector NumAttributesOut, TextVector KeyFiguresOut,
            TransformSubMatrixFunc_OP MyMatrixFunc,
            params object[] OtherParameters)
        {
            // semaphore that protects "TransformSubMatrices_sec"
            //------------------------------
            string MyThreadName = MethodInfo.GetCurrentMethod().Name;
            // The semaphore is keyed by this method's name, read through reflection. NoInlining
            // keeps GetCurrentMethod reporting this method instead of a caller it could be inlined
            // into. Every path after the wait leaves through the finally block, so a validation
            // throw still releases it.
            HelpCalcs.Wait_SemaTableFunc(MyThreadName);
            try
            {

                // check existence of data in MatrixTable
                if (Tbl == null || Tbl.IsEmpty)
                {
                    // A null table and an empty table are rejected alike, before any field lists
                    // are touched.
                    throw new Exception("таблица входных данных - пустая");
                }

                //check correct specification of field names
                //------------
                if (NumAttributesIn == null) { NumAttributesIn = new TextVector(); } 
                // Null name lists are treated as empty, so a caller may pass only numeric
                // attributes or only key figures. The check on the combined vector below rejects
                // the case where both end up empty.
                if (KeyFiguresIn == null) { KeyFiguresIn = new TextVector(); }

                // Names are lowered before the uniqueness and containment checks, so "Sales" and
                // "sales" count as duplicates. The lowered vectors are also the ones that later
                // build the subtable fields.
                NumAttributesIn = TextVector.ToLowerLetters(NumAttributesIn);
                KeyFiguresIn = TextVector.ToLowerLetters(KeyFiguresIn);
                TextVector NumKeyFieldsIn = TextVector.Append(NumAttributesIn, KeyFiguresIn);

                if (NumKeyFieldsIn.IsEmpty){throw new Exception("нет входных физических данных");}

                //check correct specification of input field names
                //------------
                if (!NumAttributesIn.IsEmpty && !TextVector.IsUnique(NumAttributesIn))
                {throw new Exception("названия входных числовых полей должны быть уникальными (без учета регистра!"); }
                // Uniqueness is tested within each list separately, not across the appended
                // NumKeyFieldsIn.
                if (!KeyFiguresIn.IsEmpty && !TextVector.IsUnique(KeyFiguresIn))
                { throw new Exception("названия входных показателей должны быть уникальными (без учета регистра!"); }

                // Each chosen numeric attribute must be among the table's numeric attribute
                // columns, and each key figure among its key figure columns; an empty list passes
                // trivially.
                if (!Vector<string>.IfV2containsV1(NumAttributesIn, Tbl.NumAttributeFields))
                { throw new Exception("не все выбранные числовые поля присутствуют среди числовых столбцов таблицы"); }
                if (!Vector<string>.IfV2containsV1(KeyFiguresIn, Tbl.KeyFigureFields))
                { throw new Exception("не все выбранные показатели присутствуют среди показателей таблицы"); }

                //------------
                if (NumAttributesOut == null){NumAttributesOut = new TextVector();}
                // Output name lists get the same null-to-empty and lowering treatment as the
                // inputs, so all later comparisons are case-insensitive.
                if (KeyFiguresOut == null){KeyFiguresOut = new TextVector();}

                NumAttributesOut = TextVector.ToLowerLetters(NumAttributesOut);
                KeyFiguresOut = TextVector.ToLowerLetters(KeyFiguresOut);
                TextVector NumKeyFieldsOut = TextVector.Append(NumAttributesOut, KeyFiguresOut);

                // At least one output column is required, numeric or key figure.
                if (NumKeyFieldsOut.IsEmpty) throw new Exception("нет выходных данных");


                // check correct specification of output field names
                //------------
                if (!NumAttributesOut.IsEmpty && !TextVector.IsUnique(NumAttributesOut))
                {throw new Exception("названия выходных числовых полей должны быть уникальными (без учета регистра!"); }

                if (!KeyFiguresOut.IsEmpty && !TextVector.IsUnique(KeyFiguresOut))
                {throw new Exception("названия выходных показателей должны быть уникальными (без учета регистра!"); }

                // Output numeric names are checked against the metadata's integer and date
                // attributes rather than against the table's columns. An output may therefore
                // introduce a column the table does not have, provided the metadata defines it.
                if (!Vector<string>.IfV2containsV1(NumAttributesOut, TextVector.Append(Tbl.metaData.IntegerAttributes, Tbl.metaData.DateAttributes)))
                { throw new Exception("среди выходных числовых полей есть недопустимые поля"); }
                // (Integer is converted to float and Date to DateTime at the box output of matrix function)

                if (!Vector<string>.IfV2containsV1(KeyFiguresOut, Tbl.metaData.KeyFigures))
                {throw new Exception("не все выходные показатели присутствуют среди показателей в исходной таблице"); }

                // check that columns for the output matrix don't already exist and aren't used as input fields
                TextVector myTextFields = TextVector.SetDifference(Tbl.ColumnNames, NumKeyFieldsIn);
                // myTextFields holds every column of Tbl except the input fields, and these are
                // the columns an output must not reuse. Input names may reappear as outputs
                // because they are consumed by the function. Example: columns {region, sales} with
                // input {sales} give myTextFields {region}, so output {sales} passes and an output
                // containing region is rejected here.
                if (!TextVector.Intersection(myTextFields, NumKeyFieldsOut).IsEmpty){
                    throw new Exception("одно или несколько имен выходных столбцов уже есть в качестве текства (или они используются как входные данные)!");
                }

                //---------------------------------------------------
                // create TableFields of the input submatrices and split the table into subtables
                TableFields mySubTableFields = TableFields.CreateTableFields(Tbl.metaData, new TextVector(), NumAttributesIn, KeyFiguresIn);
                MatrixTable mySub_Tbl; MatrixTable[] SubTbl_List;
                // GetSubTables_sec fills both out values from the field set built above. The loop
                // pairs subtable SubTbl_List[iS] with row iS of mySub_Tbl, so the two must line up
                // index for index.
                GetSubTables_sec(Tbl, mySubTableFields, out mySub_Tbl, out SubTbl_List);

                //------------
                NumMatrix ValuesIn, ValuesOut;
                KeyMatrix KeyFigs_In, KeyFigs_Out;

                //------------------------
                MatrixTable OutTbl_sec;
                // The result starts as an empty table and grows by row appends, so an empty
                // SubTbl_List returns an empty table.
                MatrixTable Outtbl = new MatrixTable();

                for (int iS = 0; iS < SubTbl_List.Length; iS++)
                {
                    // Only the numeric-attribute and key-figure matrices of each subtable reach
                    // the function; its text columns are not passed.
                    ValuesIn = SubTbl_List[iS].NumAttribValues;
                    KeyFigs_In = SubTbl_List[iS].KeyFigValues;

                    // call function on subtable of input data
                    MyMatrixFunc(ValuesIn, KeyFigs_In, out ValuesOut, out KeyFigs_Out, OtherParameters);

                    // Null outputs are replaced by empty matrices, so a function may leave one
                    // side null. The column-count checks then require the matching output name
                    // list to be empty as well.
                    if (ValuesOut == null) { ValuesOut = new NumMatrix(); }
                    if (KeyFigs_Out == null) { KeyFigs_Out = new KeyMatrix(); }

                    //---------------------
                    // check consistency of output data
                    if (ValuesOut.nCols != NumAttributesOut.nLength)
                    { throw new Exception("выходной числовой массив из функции должен иметь конкретное число столбцов"); }

                    // Column counts must equal the number of declared output names, because names
                    // are assigned to matrix columns by position when the output subtable is
                    // built.
                    if (KeyFigs_Out.nCols != KeyFiguresOut.nLength)
                    { throw new Exception("выходной массив показателей из функции должен иметь конкретное число столбцов"); }

                    // Row counts are compared only when both sides are non-empty: 5 key-figure
                    // rows with 0 numeric rows passes, while 5 against 4 throws. After the checks,
                    // the matrices become a table with the lowered output names and no text
                    // columns. Each of its rows then gets row iS of mySub_Tbl appended through
                    // AppendColumnsWithRepeatedRows before being stacked onto Outtbl.
                    if (ValuesOut.nRows != 0 && KeyFigs_Out.nRows != 0 && ValuesOut.nRows != KeyFigs_Out.nRows)
                    { throw new Exception("выходные числовые данные и показатели должны иметь одинаковое число строк"); }

                    // create output subtable:
                    OutTbl_sec = new MatrixTable(Tbl.metaData, TextVector.Append(NumAttributesOut, KeyFiguresOut),
                        new TextMatrix(), ValuesOut, KeyFigs_Out);

                    //-----------------
                    Outtbl = AppendRowsToTable(Outtbl, OutTbl_sec.AppendColumnsWithRepeatedRows(mySub_Tbl.GetTableRow(iS)));
                }

                // The stacked table holds the function outputs of all subtables in SubTbl_List
                // order.
                return Outtbl;
            }
            catch (Exception e)
            {
                // Only the message of the caught exception is carried into the new one; its type
                // and stack trace are not attached as an inner exception.
                throw new Exception("FormulaCalcs.MatrixTable.TransformSubMatrices_seq error: " + e.Message + "__");
            }
            finally
            {
                // semaphore that protects "MatrixTable KeyValues.TransformSubMatrices_sec"
                HelpCalcs.Release_SemaTableFunc(MyThreadName);
            }
        }


        /// <summary>
        /// NoInlining on this wrapper, as on the core, keeps each method a distinct frame, so the
        /// reflection-based semaphore name inside the core is not affected by inlining.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable TransformSubMatrices(MatrixTable Tbl,
            TextVector NumAttributesIn, TextVector KeyFiguresIn,
            TextVector NumAttributesOut, TextVector KeyFiguresOut,
            TransformSubMatrixFunc_OP MyMatrixFunc,
            params object[] OtherParameters)
        {
            // Pure forwarding: all validation, locking and error wrapping happen in the core.
            return TransformSubMatrices_sec(Tbl, 
                NumAttributesIn, KeyFiguresIn, NumAttributesOut, KeyFiguresOut,
                MyMatrixFunc, OtherParameters);
        }


        //---------------------------------------------------------------------
        // (2) core function for public static method MatrixTable.TransformSubTables_seq
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable TransformSubTables_sec(MatrixTable Tbl,
            TableFields SubTableFields,
            TransformTableFunc_OP MyTableFunc,
            params object[] OtherParameters)
        {
            // semaphore that protects "TransformSubTables_seq"
            //------------------------------
            string MyThreadName = MethodInfo.GetCurrentMethod().Name;
            // This method uses its own semaphore name, separate from the one used by
            // TransformSubMatrices_sec.
            HelpCalcs.Wait_SemaTableFunc(MyThreadName);
            try
            {

                if (Tbl == null || Tbl.IsEmpty)
                {throw new Exception("массив входных данных - пустой");}

                // SubTableFields defines how Tbl is split, so a null or empty field set is
                // rejected before any splitting.
                if (SubTableFields == null || SubTableFields.IsEmpty)
                {throw new Exception("схема ключа субматриц данных - пустая"); }


                TextVector mySubColNames = SubTableFields.ColumnNames;
                // Every column named by SubTableFields must exist in Tbl before it is split.
                if (!Vector<string>.IfV2containsV1(mySubColNames, Tbl.ColumnNames))
                { throw new Exception("не все структурные ключи из выбранного массива отсутствуют во входном массиве"); }

                MatrixTable mySub_Tbl; MatrixTable[] SubTbl_List;
                // Splits Tbl by SubTableFields, giving the table of subtable keys (mySub_Tbl) and
                // the subtables in matching index order.
                GetSubTables_sec(Tbl, SubTableFields, out mySub_Tbl, out SubTbl_List);

                MatrixTable OutTbl = new MatrixTable();

                // check logical correctness of input data
                // -------------------
                MatrixTable OutTbl_sec;
                TextVector myOutputAttributes;
                // Set once the first non-empty function output has passed the column collision
                // check below.
                bool TextOutputIsSet = false;

                for (int iS = 0; iS < SubTbl_List.Length; iS++)
                {
                    // Each subtable is passed whole, and the same OtherParameters array is reused
                    // for every call.
                    OutTbl_sec = MyTableFunc(SubTbl_List[iS], OtherParameters);
                    // A null result is treated as an empty table, which the append step below
                    // skips.
                    if (OutTbl_sec == null) { OutTbl_sec = new MatrixTable(); }

                    // check logical consistency of output data (by comparison with the first found output)
                    if (!OutTbl_sec.IsEmpty && !TextOutputIsSet)
                    {
                        // The columns checked against are those of Tbl that are not subtable key
                        // columns. Example: Tbl {region, product, sales} with key {region} gives
                        // {product, sales}, so a first output containing product throws. The check
                        // runs on the first non-empty output only; later outputs are not compared.
                        myOutputAttributes = TextVector.SetDifference(Tbl.ColumnNames, SubTableFields.ColumnNames);
                        if (!TextVector.Intersection(myOutputAttributes, OutTbl_sec.ColumnNames).IsEmpty)
                        {
                              throw new Exception("по крайней мере одно текстовое поле создается собственной функцией, но уже есть в моделируемой таблице как текст (пересечение возникает в процессе построения таблицы как вертикальное объединение подтаблиц)");
                        }
                        TextOutputIsSet = true;
                    }

                    //-----  
                    if (!OutTbl_sec.IsEmpty)
                    {
                        // Empty outputs add no rows, so subtables for which the function returns
                        // nothing leave no trace in the result, not even their key row.
                        OutTbl = AppendRowsToTable(OutTbl, OutTbl_sec.AppendColumnsWithRepeatedRows(mySub_Tbl.GetTableRow(iS)));
                    }
                }
                // Returns an empty table when every function call produced an empty or null
                // result.
                return OutTbl;
            }
            catch (Exception e)
            {
                // The message is wrapped with a fixed prefix; the original exception is not kept
                // as an inner exception.
                throw new Exception("FormulaCalcs.MatrixTable.TransformSubTables_seq error: " + e.Message + "__");
            }
            finally
            {
                // semaphore that protects "TransformSubTables_seq"
                HelpCalcs.Release_SemaTableFunc(MyThreadName);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable TransformSubTables(MatrixTable Tbl,
            TableFields SubTableFields,
            TransformTableFunc_OP MyTableFunc,
            params object[] OtherParameters)
        {
            // Forwards unchanged to the core, which takes the semaphore.
            return TransformSubTables_sec(Tbl, SubTableFields, MyTableFunc, OtherParameters);
        }


        //---------------------------------------------------------------------
        // (3) core function for public static FormulaCalcs.MatrixTable.FunctionRouterA


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable FunctionRouterA_sec(MatrixTable BaseTbl, TableFields SubTableFields,
            MatrixTable CondTbl, TransformTableFunc_OP[] MyTableFuncList, MatrixTable AssocTbl,
            bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0,
            bool FirstMatchOnly = false,
            params object[][] OtherParametersList)
        {
            try
            {
                if (BaseTbl == null || BaseTbl.IsEmpty)
                {
                    // Validation runs inside the try, so each failure reaches the caller wrapped
                    // with the FunctionRouterA prefix.
                    throw new Exception("входной массив пустой");
                }

                if (SubTableFields == null || SubTableFields.IsEmpty)
                {
                    throw new Exception("схема ключа субмассивов пустой");
                }

                // The condition table needs at least one row and at least one text or numeric
                // attribute column to match on; key-figure columns alone do not count.
                if (CondTbl == null || CondTbl.IsEmpty || CondTbl.RowCount == 0 || TextVector.Append(CondTbl.TextAttributeFields, CondTbl.NumAttributeFields).nLength == 0)
                {
                    throw new Exception("массив условий пустой");
                }


                //------------
                TextVector subTableColumns_ = SubTableFields.ColumnNames;
                if (!Vector<string>.IfV2containsV1(subTableColumns_, BaseTbl.ColumnNames))
                { throw new Exception("не все столбцы из схемы ключа субмассивов отсутствуют во входном массиве"); }

                //---------------
                // check that meta data are consistent
                if (!Object.ReferenceEquals(BaseTbl.metaData, CondTbl.metaData))
                {
                    // Metadata must be the same object instance, not merely equal in content. Two
                    // tables built from separate but identical metadata are rejected.
                    throw new Exception("метаданные базы и условий различаются");
                }
                //-----------
                if (!Object.ReferenceEquals(BaseTbl.metaData, SubTableFields.metaData))
                {
                    throw new Exception("метаданные базы и схемы ключа субмасивов различаются");
                }
                //--------
                if (AssocTbl != null && !AssocTbl.IsEmpty && !Object.ReferenceEquals(BaseTbl.metaData, AssocTbl.metaData))
                {
                    // AssocTbl is optional: null or empty skips the metadata check and the
                    // row-count check further down.
                    throw new Exception("метаданные базы и ассоциированной таблицы различаются");
                }

                //-------------
                // check that output is not input for condition attributes
                //----------
                TextVector myActiveInputAttributes
                    = TextVector.Append(BaseTbl.TextAttributeFields, BaseTbl.NumAttributeFields);

                TextVector myCondAttributes
                    = TextVector.Append(CondTbl.TextAttributeFields, CondTbl.NumAttributeFields);

                TextVector mySubKeyAttributes
                    = TextVector.Append(SubTableFields.TextAttributes, SubTableFields.NumAttributes);

                // myAssocAttributes stays null when AssocTbl is null. The overlap check later also
                // skips it when it is an empty vector.
                TextVector myAssocAttributes = (AssocTbl == null) ? null
                    : TextVector.Append(AssocTbl.TextAttributeFields, AssocTbl.NumAttributeFields);

                //------
                TextVector myValueAttributes = TextVector.SetDifference(myActiveInputAttributes, mySubKeyAttributes);

                // Value attributes are the base table's text and numeric attributes minus the
                // subtable key attributes. Example: text {region, product} plus numeric {year},
                // with key {region}, gives {product, year}.
                if (myValueAttributes.IsEmpty) { throw new Exception("базовая таблица имеет только ключевые поля (без данных)"); }

                //----
                if (!Vector<string>.IfV2containsV1(myCondAttributes, myValueAttributes))
                {
                    // Conditions may only refer to value attributes. Continuing the example, a
                    // CondTbl on product passes, while one on region is rejected because region is
                    // a key attribute.
                    throw new Exception("по крайней мере одно поле условий не принадлежит числу полей базовой таблицы");
                }

                //-------------
                // check that function list is correct
                if (MyTableFuncList == null || (MyTableFuncList.Length != 1 && MyTableFuncList.Length != CondTbl.RowCount))
                { throw new Exception("список функций массива выходных данных должен иметь один или правильное число записей"); }

                // OtherParametersList may be null. Otherwise it needs either one entry or one
                // entry per condition row, matching the rule for MyTableFuncList.
                if (OtherParametersList != null && OtherParametersList.Length != 1 && OtherParametersList.Length != CondTbl.RowCount)
                { throw new Exception("список параметров функций массива выходных данных должен иметь один или правильное число записей"); }

                // AssocTbl, when non-empty, needs one row or one row per function. Its attribute
                // names also must not overlap the value attributes, which the next check enforces.
                if (AssocTbl != null && !AssocTbl.IsEmpty && AssocTbl.RowCount != 1 && AssocTbl.RowCount != MyTableFuncList.Length)
                { throw new Exception("таблица функций массива выходных данных должна иметь один или правильное число записей"); }

                //-------------------
                // check that the attributes of the associated table are not used as input data in the base table to be transformed 
                //-------------
                if (myAssocAttributes != null && !myAssocAttributes.IsEmpty
                                && !TextVector.Intersection(myValueAttributes, myAssocAttributes).IsEmpty)
                { throw new Exception("поля ассоциированной таблицы не должны совпадать с текстовыми полями обрабатываемой таблицы (так как они могут быть созданы функциями в процессе трансформации таблицы)"); }

                //-------------------
                List<int>[] RowSelectionList, RowSelectionList_LeftToRight;
                // Matches each base row against the condition rows; the jokers set the wildcard
                // text and number and whether they match any value. RowSelectionList is the result
                // used here, and RowSelectionList_LeftToRight is not passed on.
                BaseTbl.AttributeMatchToTable(CondTbl, out RowSelectionList, out RowSelectionList_LeftToRight,
                    JokerMatchesAllvalues, TextJoker, NumJoker);

                // The row selections, functions, associated table and parameters go to
                // TransformSubTablesByIndex_sec, which produces the result.
                return TransformSubTablesByIndex_sec(BaseTbl, SubTableFields,  
                    RowSelectionList, MyTableFuncList, AssocTbl,
                    FirstMatchOnly, OtherParametersList);
            }
            catch (Exception e)
            {
                // All validation failures and failures inside the forwarded call reach the caller
                // under this single prefix.
                throw new Exception("MatrixTable.FunctionRouterA error: " + e.Message);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable FunctionRouterA(MatrixTable BaseTbl, TableFields SubTableFields,
            MatrixTable CondTbl, TransformTableFunc_OP[] MyTableFuncList, MatrixTable AssocTbl,
            bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0,
            bool FirstMatchOnly = false,
            params object[][] OtherParametersList)
        {
            // Forwards unchanged; there is no semaphore on this path.
            return FunctionRouterA_sec(BaseTbl, SubTableFields, 
                CondTbl, MyTableFuncList, AssocTbl, JokerMatchesAllvalues, TextJoker, NumJoker,
                FirstMatchOnly, OtherParametersList);
        }



        //---------------------------------------------------------------------
        // (4) core function for public static FormulaCalcs.MatrixTable.FunctionRouterB_

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable FunctionRouterB_sec(MatrixTable BaseTbl, TableFields SubTableFields,
            ConditionList[] ConditionListArray, TransformTableFunc_OP[] MyTableFuncList, MatrixTable AssocTbl,
            bool FirstMatchOnly = false,
            bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false,
            params object[][] OtherParametersList)
        {
            try
            {
                // Validation mirrors FunctionRouterA, except that the conditions come as
                // ConditionList objects instead of a metadata-sharing condition table.
                if (BaseTbl == null || BaseTbl.IsEmpty)
                {throw new Exception("входной массив пустой"); }

                if (SubTableFields == null || SubTableFields.IsEmpty)
                {throw new Exception("ключ дочерних субмассивов пустой"); }

                //------------
                TextVector subTableColumns_ = SubTableFields.ColumnNames;
                if (!Vector<string>.IfV2containsV1(subTableColumns_, BaseTbl.ColumnNames))
                { throw new Exception("не все столбцы входящего в ключа субмассивов отсутствуют во входном массиве"); }

                // check that meta data are consistent
                if (AssocTbl!=null && !AssocTbl.IsEmpty && !Object.ReferenceEquals(BaseTbl.metaData, AssocTbl.metaData))
                {
                    // Metadata identity is again checked by reference, for the associated table
                    // and the subtable key.
                    throw new Exception("метаданные базы и ассоциированной таблицы различаются");
                }
                //-----------
                if (!Object.ReferenceEquals(BaseTbl.metaData, SubTableFields.metaData))
                {
                    throw new Exception("метаданные базы данных и ключа субмассивов различаются");
                }

                // At least one ConditionList is required, because the function list and parameter
                // counts are sized against it.
                if (ConditionListArray == null || ConditionListArray.Length == 0)
                {
                    throw new Exception("список условий пустой");
                }


                //-------------
                // check that output is not input for condition attributes
                //----------
                TextVector myActiveInputAttributes
                    = TextVector.Append(BaseTbl.TextAttributeFields, BaseTbl.NumAttributeFields);

                TextVector mySubKeyAttributes
                    = TextVector.Append(SubTableFields.TextAttributes, SubTableFields.NumAttributes);

                TextVector myAssocAttributes = (AssocTbl == null) ? null
                    : TextVector.Append(AssocTbl.TextAttributeFields, AssocTbl.NumAttributeFields);

                //------
                TextVector myInputValueAttributes
                    = TextVector.SetDifference(myActiveInputAttributes, mySubKeyAttributes);

                // A base table whose attributes are all subtable keys leaves nothing for the
                // conditions to test.
                if (myInputValueAttributes.IsEmpty)
                { throw new Exception("базовая таблица имеет только ключевые поля (без данных)"); }


                //---------------
                // check that column and row function lists have the correct form
                // check that function list is correct
                if (MyTableFuncList == null || (MyTableFuncList.Length != 1 && MyTableFuncList.Length != ConditionListArray.Length))
                { throw new Exception("список функций массива выходных данных должен иметь один или правильное число записей"); }

                // Unlike FunctionRouterA, OtherParametersList further down is sized against
                // MyTableFuncList.Length, not the condition count. With 3 conditions and 1
                // function, a parameter list of 3 entries is rejected.
                if (AssocTbl != null && !AssocTbl.IsEmpty && AssocTbl.RowCount != 1 && AssocTbl.RowCount != MyTableFuncList.Length)
                { throw new Exception("таблица функций массива выходных данных должна иметь один или правильное число записей"); }

                //-------------------
                // check that the attributes of the associated table are not used as input data in the base table to be transformed 
                //-------------
                if (myAssocAttributes != null && !myAssocAttributes.IsEmpty
                                && !TextVector.Intersection(myInputValueAttributes, myAssocAttributes).IsEmpty)
                { throw new Exception("поля ассоциированной таблицы не должны совпадать с текстовыми полями обрабатываемой таблицы (так как они могут быть созданы функциями в процессе трансформации таблицы)"); }


                //-------------------
                if (OtherParametersList != null && OtherParametersList.Length != 1 && OtherParametersList.Length != MyTableFuncList.Length)
                { throw new Exception("список параметров функций массива выходных данных должен иметь один или правильное число записей"); }


                // One row list per ConditionList, in the same order as ConditionListArray.
                List<int>[] RowSelectionList = new List<int>[ConditionListArray.Length];
                NumVector mySelectedRows;
                // Conditions see only the value columns; subtable key columns are removed before
                // evaluation.
                MatrixTable InputValues = BaseTbl.SelectColumns(myInputValueAttributes);
                for (int iCC = 0; iCC < ConditionListArray.Length; iCC++)
                {
                   // IgnoreHierarchy and ErrorIfConditionNotRelevant pass straight through to
                   // ApplyConditionListToTable for each condition.
                   mySelectedRows = ConditionList.ApplyConditionListToTable(ConditionListArray[iCC], InputValues,
                        IgnoreHierarchy, ErrorIfConditionNotRelevant);

                    // The selected row numbers are copied from the NumVector into a List of int.
                    // They are handed on with BaseTbl, so this relies on InputValues keeping
                    // BaseTbl's row order.
                    RowSelectionList[iCC] = new List<int>(mySelectedRows.toArray);
                }

                // Same sink as FunctionRouterA: the per-condition row lists drive the per-function
                // subtable transforms.
                return TransformSubTablesByIndex_sec(BaseTbl, SubTableFields,
                    RowSelectionList, MyTableFuncList, AssocTbl,
                    FirstMatchOnly, OtherParametersList);
            }
            catch (Exception e)
            {
                // Errors are rethrown with only their message; FunctionRouterC calls this core
                // directly and so surfaces this prefix.
                throw new Exception("MatrixTable.FunctionRouterB_Sec error: " + e.Message);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable FunctionRouterB(MatrixTable BaseTbl, TableFields SubTableFields,
            ConditionList[] ConditionListArray, TransformTableFunc_OP[] MyTableFuncList, MatrixTable AssocTbl,
            bool FirstMatchOnly = false,
            bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false,
            params object[][] OtherParametersList)
        {
            // Forwards unchanged to the core.
            return FunctionRouterB_sec(BaseTbl, SubTableFields, 
                ConditionListArray, MyTableFuncList, AssocTbl, 
                FirstMatchOnly, IgnoreHierarchy, ErrorIfConditionNotRelevant, 
                OtherParametersList);
        }


        //---------------------------------------------------------------------
        // (5) core function for public static FormulaCalcs.MatrixTable.FunctionRouterC

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable FunctionRouterC_sec(MatrixTable BaseTbl, TableFields SubTableFields,
            MatrixTable CondCellTbl, TransformTableFunc_OP[] MyTableFuncList, MatrixTable AssocTbl,
            bool FirstMatchOnly = false, 
            bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false,
            params object[][] OtherParametersList)
        {

            // This core has no try block of its own, so its validation errors are thrown
            // unwrapped. Errors from the FunctionRouterB_sec call below arrive with that method's
            // prefix.
            if (BaseTbl == null || BaseTbl.IsEmpty)
            { throw new Exception("входной массив пустой"); }

            if (SubTableFields == null || SubTableFields.IsEmpty)
            { throw new Exception("ключ дочерних субмассивов пустой"); }

            TextVector subTableColumns_ = SubTableFields.ColumnNames;
            if (!Vector<string>.IfV2containsV1(subTableColumns_, BaseTbl.ColumnNames))
            { throw new Exception("не все столбцы входящего в ключа субмассивов отсутствуют во входном массиве"); }

            // check that meta data are consistent
            if (AssocTbl != null && !AssocTbl.IsEmpty && !Object.ReferenceEquals(BaseTbl.metaData, AssocTbl.metaData))
            {
                throw new Exception("метаданные базы и ассоциированной таблицы различаются");
            }
            //-----------
            if (!Object.ReferenceEquals(BaseTbl.metaData, SubTableFields.metaData))
            {
                throw new Exception("метаданные базы данных и ключа субмассивов различаются");
            }

            // The condition cell table must be non-null and non-empty before it is converted into
            // ConditionLists.
            if (CondCellTbl == null || CondCellTbl.IsEmpty)
            {
                throw new Exception("ячейки массива правил пустые");
            }

            //-------------
            // check that output is not input for condition attributes
            //----------
            TextVector myActiveInputAttributes
                = TextVector.Append(BaseTbl.TextAttributeFields, BaseTbl.NumAttributeFields);

            TextVector mySubKeyAttributes
                = TextVector.Append(SubTableFields.TextAttributes, SubTableFields.NumAttributes);

            TextVector myAssocAttributes = (AssocTbl == null) ? null
                : TextVector.Append(AssocTbl.TextAttributeFields, AssocTbl.NumAttributeFields);


            TextVector myInputValueAttributes
                = TextVector.SetDifference(myActiveInputAttributes, mySubKeyAttributes);

            // Same value-attribute rule as FunctionRouterB, checked here before the conversion so
            // failures occur early.
            if (myInputValueAttributes.IsEmpty)
            { throw new Exception("базовая таблица имеет только ключевые поля (без данных)"); }

            //---------------
            // check that column and row function lists have the correct form
            // check that function list is correct
            if (MyTableFuncList == null || (MyTableFuncList.Length != 1 &&  MyTableFuncList.Length != CondCellTbl.RowCount))
            { throw new Exception("список функций массива выходных данных должен иметь один или правильное число записей"); }

            // The function list is sized against CondCellTbl.RowCount here. FunctionRouterB_sec
            // re-checks it against the converted ConditionListArray.Length, so both counts must
            // agree with the function list.
            if (AssocTbl != null && !AssocTbl.IsEmpty && AssocTbl.RowCount != 1 && AssocTbl.RowCount != MyTableFuncList.Length)
            { throw new Exception("таблица функций массива выходных данных должна иметь один или правильное число записей"); }


            //-------------------
            // check that the attributes of the associated table are not used as input data in the base table to be transformed 
            //-------------
            if (myAssocAttributes != null && !myAssocAttributes.IsEmpty
                            && !TextVector.Intersection(myInputValueAttributes, myAssocAttributes).IsEmpty)
            { throw new Exception("поля ассоциированной таблицы не должны совпадать с текстовыми полями обрабатываемой таблицы (так как они могут быть созданы функциями в процессе трансформации таблицы)"); }


            //-------------------
            if (OtherParametersList != null && OtherParametersList.Length != 1 && OtherParametersList.Length != MyTableFuncList.Length)
            { throw new Exception("список параметров функций массива выходных данных должен иметь один или правильное число записей"); }

            //----------------------------
            ConditionList[] ConditionListArray = ConditionList.CreateConditionListArray(CondCellTbl, ConditionLogic.Intersect);


            // CondCellTbl is turned into ConditionLists combined with Intersect logic, then
            // FunctionRouterB_sec runs its own full validation again before applying them.
            return FunctionRouterB_sec(BaseTbl, SubTableFields, 
                ConditionListArray, MyTableFuncList, AssocTbl, 
                FirstMatchOnly, IgnoreHierarchy, ErrorIfConditionNotRelevant, 
                OtherParametersList);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable FunctionRouterC(MatrixTable BaseTbl, TableFields SubTableFields,
            MatrixTable ConditionMatrixTbl, TransformTableFunc_OP[] MyTableFuncList, MatrixTable AssocTbl,
            bool FirstMatchOnly = false,
            bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false,
            params object[][] OtherParametersList)
        {
            // The public parameter ConditionMatrixTbl becomes CondCellTbl in the core; all other
            // arguments pass through in the same order.
            return FunctionRouterC_sec(BaseTbl, SubTableFields,
                ConditionMatrixTbl, MyTableFuncList, AssocTbl, FirstMatchOnly,
                IgnoreHierarchy, ErrorIfConditionNotRelevant, OtherParametersList);
        }
    }
}
