using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    /// <summary>
    /// Represents advanced matrix-based operations for financial data tables.
    /// This class provides methods for storing, manipulating, and performing calculations on matrix-like data.
    /// </summary>
    public sealed partial class MatrixTable
    {
        #region overall matrix operations
        /// <summary>
        /// Router A checks the In/Out vectors, CondTbl, AssocTbl and the function and parameter
        /// counts, matches BaseTbl rows to CondTbl rows, then transforms and combines the matched
        /// subsets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable MatrixFunctionRouterA_sec(
            MatrixTable BaseTbl,
            TextVector NumAttributesIn,
            TextVector KeyFiguresIn,
            TextVector NumAttributesOut,
            TextVector KeyFiguresOut,
            MatrixTable CondTbl,
            TransformSubMatrixFunc_OP[] MyMatrixFuncList,
            MatrixTable AssocTbl,
            bool JokerMatchesAllvalues = false,
            string TextJoker = "ALL",
            int NumJoker = 0,
            bool FirstMatchOnly = false,
            params Object[][] OtherParametersList)
        {
            try
            {
                // Table must not be empty
                if (BaseTbl == null || BaseTbl.IsEmpty)
                {
                    throw new Exception("Table must not be empty.");
                }


                // 1.1 set empty vectors if null, to lowercase letters
                // 1.2 NumAttributesIn and KeyFigures must not be empty but must be unique
                // 1.3 NumAttributesIn and KeyFigures must existed in table

                #region 1. Check type matching for In vector
                if (NumAttributesIn == null) { NumAttributesIn = new TextVector(); }
                if (KeyFiguresIn == null) { KeyFiguresIn = new TextVector(); }
                // The lowered vectors replace the arguments, and they are what every later check
                // and the transform receive.
                NumAttributesIn = TextVector.ToLowerLetters(NumAttributesIn);
                KeyFiguresIn = TextVector.ToLowerLetters(KeyFiguresIn);
                TextVector AllAttrFigIn = TextVector.Append(NumAttributesIn, KeyFiguresIn);

                // Only the combined vector has to be non-empty. Either NumAttributesIn or
                // KeyFiguresIn may be empty on its own.
                if (AllAttrFigIn.IsEmpty)
                {
                    throw new Exception("Input vectors must not be empty.");
                }

                // CondTbl needs at least one row and at least one text or num attribute column,
                // since its attributes are the conditions.
                if (CondTbl == null || CondTbl.IsEmpty ||
                    (CondTbl.RowCount) == 0 ||
                    TextVector.Append(CondTbl.TextAttributeFields, CondTbl.NumAttributeFields).nLength == 0)
                {
                    throw new Exception("Condtion table must not be empty.");
                }

                // Uniqueness is tested within each vector separately. The empty case is skipped
                // and is already covered by the combined check.
                if (!NumAttributesIn.IsEmpty && !TextVector.IsUnique(NumAttributesIn))
                {
                    throw new Exception("NumAttributesIn must be unique.");
                }
                if (!KeyFiguresIn.IsEmpty && !TextVector.IsUnique(KeyFiguresIn))
                {
                    throw new Exception("KeyFiguresIn must be unique.");
                }

                if (!(Vector<string>.IfV2containsV1(NumAttributesIn, BaseTbl.NumAttributeFields)))
                {
                    throw new Exception("Some of the NumAttributes input vector is not a NumAttribute field in the table.");
                }

                if (!(Vector<string>.IfV2containsV1(KeyFiguresIn, BaseTbl.KeyFigureFields)))
                {
                    throw new Exception("Some of the KeyFigures input vector is not a KeyFigure field in the table.");
                }
                #endregion 1. Check type matching for In vector


                #region 2. Check type matching for Out vector
                // 2.1 set empty vectors if null, to lowercase letters
                if (NumAttributesOut == null) { NumAttributesOut = new TextVector(); }
                if (KeyFiguresOut == null) { KeyFiguresOut = new TextVector(); }
                // Output names are lowered the same way, so the In/Out name comparisons in step 3
                // use one letter case.
                NumAttributesOut = TextVector.ToLowerLetters(NumAttributesOut);
                KeyFiguresOut = TextVector.ToLowerLetters(KeyFiguresOut);
                TextVector AllAttrFigOut = TextVector.Append(NumAttributesOut, KeyFiguresOut);

                // 2.2 NumAttributesOut and KeyFiguresOut must not be empty, each of them and the output result must be unique
                if (AllAttrFigOut.IsEmpty)
                {
                    throw new Exception("Output vectors must not be empty.");
                }

                if (!NumAttributesOut.IsEmpty && !TextVector.IsUnique(NumAttributesOut))
                {
                    throw new Exception("NumAttributesOut vector must be unique.");
                }

                if (!KeyFiguresOut.IsEmpty && !TextVector.IsUnique(KeyFiguresOut))
                {
                    throw new Exception("KeyFigures must be unique.");
                }

                // 2.3. To define a num output attribute, it must have a name that existed in the metadata's IntegerAttributes or DateAttributes member
                if (!(Vector<string>.IfV2containsV1(
                    NumAttributesOut,
                    TextVector.Append(BaseTbl.metaData.IntegerAttributes, BaseTbl.metaData.DateAttributes))))
                {
                    // Output num attributes are checked against the metadata, not the table, so
                    // they may be new columns as long as the metadata lists them as integer or
                    // date attributes.
                    throw new Exception("Some of the NumAttributes output vector is not an attribute in the metadata.");
                }

                // 2.4. To define a KeyFigure, it must have a name that existed in the metadata's KeyFigures member
                if (!(Vector<string>.IfV2containsV1(KeyFiguresOut, BaseTbl.metaData.KeyFigures)))
                {
                    // Output key figures are likewise checked against metadata KeyFigures, so a
                    // key figure not yet in BaseTbl can be produced.
                    throw new Exception("Some of the KeyFigures output vector is not an key figure in the metadata.");
                }
                #endregion 2. Check type matching for Out vector


                #region 3. Check unique column names
                // Column names (ColumnNames property) of BaseTbl excluding the In vector columns must not intersect with the Out vector columns.
                var OtherColumnNames = TextVector.SetDifference(BaseTbl.ColumnNames, AllAttrFigIn);

                // In columns are taken out of BaseTbl's names before the clash test, so an output
                // may reuse an input name but not any other column. Example: columns {region,
                // year, amount} with KeyFiguresIn {amount} accept KeyFiguresOut {amount} and
                // reject {region}.
                if (!TextVector.Intersection(OtherColumnNames, AllAttrFigOut).IsEmpty)
                {
                    throw new Exception("Some of the added column names by the output vectors already exist in the Base Table or in the input vectors.");
                }
                #endregion 3. Check unique column names


                // 4.1. The metadata field of BaseTbl and CondTbl are the same object.
                // 4.2. If AssocTbl is not empty, the metadata field of BaseTbl and AssocTbl are the same object.
                // 4.3. To define a condition for a subset of data, the CondTbl must have attributes with the same name and type (num or text) as some
                //      attributes present in the datatable.

                #region 4. check compatibility with MetaData
                // 4.1
                if (!Object.ReferenceEquals(BaseTbl.metaData, CondTbl.metaData))
                {
                    // Reference equality: two metadata objects with identical content still fail.
                    // Both tables must be built on the same metadata instance.
                    throw new Exception("The MetaData object member of BaseTbl and CondTbl must be the same object.");
                }

                // 4.2 
                if (AssocTbl != null && !AssocTbl.IsEmpty)
                {
                    if (!Object.ReferenceEquals(BaseTbl.metaData, AssocTbl.metaData))
                    {
                        throw new Exception("If AssocTbl is not empty, the MetaData object member of BaseTbl and AssocTbl must be the same object.");
                    }
                }

                // 4.3
                // BaseTbl and AssocTbl attributes field with the same name must have identical type and should be same values.
                // NumAttributesIn and NumAttributesOut attribute field should have the same name if they are intended to have the same value

                TextVector BaseTblAllAttFields = TextVector.Append(BaseTbl.TextAttributeFields, BaseTbl.NumAttributeFields);
                TextVector CondTblAllAttFields = TextVector.Append(CondTbl.TextAttributeFields, CondTbl.NumAttributeFields);
                // Unlike routers B and C, this one takes the fields of any non-null AssocTbl, even
                // an empty one, so the overlap check in step 5 applies to an empty AssocTbl as
                // well.
                TextVector AssocTblAllAttrFields = AssocTbl != null ?
                    TextVector.Append(AssocTbl.TextAttributeFields, AssocTbl.NumAttributeFields) : new TextVector();
                // The attributes left after removing NumAttributesIn are the ones that tell the
                // subsets apart. Example: text {region}, num {year, period} and NumAttributesIn
                // {period} leave {region, year}.
                TextVector RemainedAttributesIn = TextVector.SetDifference(BaseTblAllAttFields, NumAttributesIn);

                // With no attribute left outside NumAttributesIn, nothing remains to split the
                // rows into subsets.
                if (RemainedAttributesIn.IsEmpty)
                {
                    throw new Exception("There must be at least one attribute column no included in the NumAttributesIn, so it can be taken as condition to calculate the matrix part wise.");
                }

                if (!Vector<string>.IfV2containsV1(CondTblAllAttFields, RemainedAttributesIn))
                {
                    throw new Exception("For MatrixFunctionRouter to work, the Condition Matrix Table must have all the columns except the NumAttributesIn input vector.");
                }


                #endregion 4. check compatibility with metadata


                #region 5. Check matching MyMatrixFuncList and condition matrix table rows

                // && binds tighter than ||, so this reads null OR (length is not 1 AND not the row
                // count). Testing null first keeps .Length from being read on a null array.
                // Example: with 3 CondTbl rows, lengths 1 and 3 pass and 2 throws.
                if (MyMatrixFuncList == null || MyMatrixFuncList.Length != 1 && MyMatrixFuncList.Length != CondTbl.RowCount)
                {
                    throw new Exception("The MyMatrixFuncList array must either hold 1 element or the same number of the row count of the CondTbl.");
                }

                // A null OtherParametersList skips this check. Otherwise it needs one entry shared
                // by all rows or one entry per CondTbl row.
                if (OtherParametersList != null && OtherParametersList.Length != 1 && OtherParametersList.Length != CondTbl.RowCount)
                {
                    throw new Exception("The OtherParametersList array must either hold 1 element or the same number of the row count of the CondTbl.");
                }

                // The row count is compared with the function count, not the CondTbl row count.
                // Example: 3 CondTbl rows with a single function allow only a 1-row AssocTbl; with
                // 3 functions, 1 or 3 rows pass.
                if (AssocTbl != null && !AssocTbl.IsEmpty && (AssocTbl.RowCount != 1 && AssocTbl.RowCount != MyMatrixFuncList.Length))
                {
                    throw new Exception("The AssocTbl must either contain 1 row, or the same number of rows as the MyMatrixFuncList function array.");
                }

                // AssocTbl columns are added to every transformed subset, so they must not repeat
                // an attribute that stays in the result. They may share names with
                // NumAttributesIn.
                if (AssocTblAllAttrFields != null && !AssocTblAllAttrFields.IsEmpty &&
                    !TextVector.Intersection(RemainedAttributesIn, AssocTblAllAttrFields).IsEmpty)
                {
                    throw new Exception("The attribute fields of the AssocTbl must not overlap with the attribute fields of the Base Table outside the NumAttributesIn vector.");
                }

                #endregion 5 Check matching MyMatrixFuncList and condition matrix table rows


                #region 6. Create the condition index list array from the ConditionList Array
                // first get the condition index list array
                List<int>[] RowIndexListArray;
                List<int>[] ImpliedRowIndexListArray;
                // Rows are matched against each CondTbl row using the joker settings. Only
                // RowIndexListArray goes on to the transform.
                BaseTbl.AttributeMatchToTable(CondTbl, out RowIndexListArray, out ImpliedRowIndexListArray,
                    JokerMatchesAllvalues, TextJoker, NumJoker);
                #endregion 6. Create the condition index list array from the ConditionList Array


                #region 7. TransformSubMatrices and return the combined result.

                // FirstMatchOnly is passed through, so overlap between matched row lists is
                // settled inside the transform, not here.
                MatrixTable resultTable = MatrixTable.TransformSubMatricesPerRowGroup(
                    BaseTbl,
                    NumAttributesIn,
                    KeyFiguresIn,
                    NumAttributesOut,
                    KeyFiguresOut,
                    RowIndexListArray,
                    MyMatrixFuncList,
                    AssocTbl,
                    FirstMatchOnly,
                    OtherParametersList);

                return resultTable;
                #endregion 7. TransformSubMatrices and return the combined result.
            }
            catch (Exception ex)
            {
                // Only the message is carried on. The original exception type and stack are not
                // kept, and each router level adds its own prefix.
                throw new Exception("Error at MatrixFunctionRouter, " + ex.Message);
            }
        }

        /// <summary>
        /// Router function to distribute the job to sub matrices in rows. Apply different functions conditionally. 
        /// </summary>
        /// <param name="BaseTbl">Base table that contains NumAttributes, KeyFigures and other attributes.</param>
        /// <param name="NumAttributesIn">The NumAttribute names selected as input of the function.</param>
        /// <param name="KeyFiguresIn">The KeyFigure names selected as input of the function.</param>
        /// <param name="NumAttributesOut">The NumAttribute names selected as output of the function.</param>
        /// <param name="KeyFiguresOut">The KeyFigure names selected as output of the function.</param>
        /// <param name="CondTbl">The condition table as the routing mechanism to select proper function by row with each attribute in the table
        /// being a condition term.</param>
        /// <param name="MyMatrixFuncList">Holds either a single element array for all cases, or same number of functions as the condition table row count,
        /// where each function is to be called depending on the row's condition.</param>
        /// <param name="AssocTbl">An attribute table holding the output function parameter data. Each row corresponds to a row in the CondTbl, or just a single
        /// row to be apply to all rows in the CondTbl table.</param>
        /// <param name="JokerMatchesAllvalues">This affects which row of the CondTbl is to be assigned to each row of the BaseTbl. 
        /// If set to true, the joker allows the condition to be applied to all rows that hold other attribute that match other attributes other than the joker row
        /// Therefore, this basically overrules previous functions, without having to add complexity to a function.
        /// If set to false, each row in BaseTbl with hold a unique function to parocess the data on the row. Multiple calculation will still be performed across rows in the same
        /// hierarchy anyway to ensure data consistency in different slices, e.g, no inconcistency in accumulated value in BOY, EOY or middle. </param>
        /// <param name="TextJoker">The joker value that may appear in each column of the condition table.
        /// For a given row in the BaseTbl to match one the condition, each value must be the same, or match to the Joker of the condition table, if a Joker exists.</param>
        /// <param name="NumJoker">The numeric joker value to represent jokers in num attributes.</param>
        /// <param name="FirstMatchOnly">If multiple conditions match on a single row in the BaseTbl, only the first condition found is applied.
        /// So one may put falsely lower level conditions before higher level conditions in the CondTbl.</param>
        /// <param name="OtherParametersList">Variable parameters to be passed to the function in the future.</param>
        /// <returns>A new table holding the function result of the input arguments, with user defined In-Out columns matched correctly, and keeping
        /// all the attrbutes column as is.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable MatrixFunctionRouterA(
            MatrixTable BaseTbl,
            TextVector NumAttributesIn,
            TextVector KeyFiguresIn,
            TextVector NumAttributesOut,
            TextVector KeyFiguresOut,
            MatrixTable CondTbl,
            TransformSubMatrixFunc_OP[] MyMatrixFuncList,
            MatrixTable AssocTbl,
            bool JokerMatchesAllvalues = false,
            string TextJoker = "ALL",
            int NumJoker = 0,
            bool FirstMatchOnly = false,
            params Object[][] OtherParametersList)
        {
            // Forwards every argument unchanged. Validation and error wrapping happen in
            // MatrixFunctionRouterA_sec.
            return MatrixFunctionRouterA_sec(BaseTbl, NumAttributesIn, KeyFiguresIn, NumAttributesOut, KeyFiguresOut,  CondTbl, MyMatrixFuncList, AssocTbl,
                JokerMatchesAllvalues, TextJoker, NumJoker, FirstMatchOnly, OtherParametersList);
        }

        /// <summary>
        /// Router function to distribute the job to sub matrices in rows. Apply different functions conditionally. 
        /// </summary>
        /// <param name="BaseTbl">Base table that contains NumAttributes, KeyFigures and other attributes.</param>
        /// <param name="NumAttributesIn">The NumAttribute names selected as input of the function.</param>
        /// <param name="KeyFiguresIn">The KeyFigure names selected as input of the function.</param>
        /// <param name="NumAttributesOut">The NumAttribute names selected as output of the function.</param>
        /// <param name="KeyFiguresOut">The KeyFigure names selected as output of the function.</param>
        /// <param name="ConditionListArray">Conditions for the whole table. </param>
        /// <param name="MyMatrixFuncList">Holds either a single element array for all cases, or same number of functions as the condition table row count,
        /// where each function is to be called depending on the row's condition.</param>
        /// <param name="AssocTbl">An attribute table holding the output function parameter data. Each row corresponds to a row in the CondTbl, or just a single
        /// row to be apply to all rows in the CondTbl table.</param>
        /// <param name="FirstMatchOnly">If multiple conditions match on a single row in the BaseTbl, only the first condition found is applied.
        /// So one may put falsely lower level conditions before higher level conditions in the CondTbl.</param>
        /// <param name="IgnoreHierarchy">If true, the NumLevel and AttributeValues is just looked at individually.
        /// If false, two condition lists are equal if and only if his NumLevel are the same and the same column has the same selected attributes.
        /// For two condition lists, the first ones will take precedence over the later ones if and only if its NumLevel is greater.
        /// If they are equal and any of the listed attribute is identical with any of the listed attribute on the other list, then the first one
        /// will take precendence.
        /// Other wise, i.e. NumLevel are equal and any attributes maximal intersection size is 0, one is unable
        /// to say which one takes precedence, thrown out an exception.</param>
        /// <param name="ErrorIfConditionNotRelevant">If true, both attributes must each appear in corresponding BaseTbl or Condition list to be relevant.
        /// If false, the condition on a new attribute will be treated as JokerAll, so it will be auto added to the condition list.</param>
        /// <param name="OtherParametersList">Variable parameters to be passed to the function in the future.</param>
        /// <returns>A new table holding the function result of the input arguments, with user defined In-Out columns matched correctly, and keeping
        /// all the attrbutes column as is.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable MatrixFunctionRouterB_sec(
                    MatrixTable BaseTbl,
                    TextVector NumAttributesIn,
                    TextVector KeyFiguresIn,
                    TextVector NumAttributesOut,
                    TextVector KeyFiguresOut,
                    ConditionList[] ConditionListArray,
                    TransformSubMatrixFunc_OP[] MyMatrixFuncList,
                    MatrixTable AssocTbl,
                    bool FirstMatchOnly = false,
                    bool IgnoreHierarchy = true,
                    bool ErrorIfConditionNotRelevant = false,
                    params Object[][] OtherParametersList)
                    {
                    try
                {
                    // Table must not be empty
                    if (BaseTbl == null || BaseTbl.IsEmpty)
                    {
                        throw new Exception("Table must not be empty.");
                    }


                    // 1.1 set empty vectors if null, to lowercase letters
                    // 1.2 NumAttributesIn and KeyFigures must not be empty but must be unique
                    // 1.3 NumAttributesIn and KeyFigures must existed in table

                    #region 1. Check type matching for In vector
                    if (NumAttributesIn == null) { NumAttributesIn = new TextVector(); }
                    if (KeyFiguresIn == null) { KeyFiguresIn = new TextVector(); }
                    NumAttributesIn = TextVector.ToLowerLetters(NumAttributesIn);
                    KeyFiguresIn = TextVector.ToLowerLetters(KeyFiguresIn);
                    TextVector AllAttrFigIn = TextVector.Append(NumAttributesIn, KeyFiguresIn);

                    if (AllAttrFigIn.IsEmpty)
                    {
                        throw new Exception("Input vectors must not be empty.");
                    }

                    if (!NumAttributesIn.IsEmpty && !TextVector.IsUnique(NumAttributesIn))
                    {
                        throw new Exception("NumAttributesIn must be unique.");
                    }
                    if (!KeyFiguresIn.IsEmpty && !TextVector.IsUnique(KeyFiguresIn))
                    {
                        throw new Exception("KeyFiguresIn must be unique.");
                    }

                    if (!(Vector<string>.IfV2containsV1(NumAttributesIn, BaseTbl.NumAttributeFields)))
                    {
                        throw new Exception("Some of the NumAttributes input vector is not a NumAttribute field in the table.");
                    }

                    if (!(Vector<string>.IfV2containsV1(KeyFiguresIn, BaseTbl.KeyFigureFields)))
                    {
                        throw new Exception("Some of the KeyFigures input vector is not a KeyFigure field in the table.");
                    }
                    #endregion 1. Check type matching for In vector


                    #region 2. Check type matching for Out vector
                    // 2.1 set empty vectors if null, to lowercase letters
                    if (NumAttributesOut == null) { NumAttributesOut = new TextVector(); }
                    if (KeyFiguresOut == null) { KeyFiguresOut = new TextVector(); }
                    NumAttributesOut = TextVector.ToLowerLetters(NumAttributesOut);
                    KeyFiguresOut = TextVector.ToLowerLetters(KeyFiguresOut);
                    TextVector AllAttrFigOut = TextVector.Append(NumAttributesOut, KeyFiguresOut);

                    // 2.2 NumAttributesOut and KeyFiguresOut must not be empty, each of them and the output result must be unique
                    if (AllAttrFigOut.IsEmpty)
                    {
                        throw new Exception("Output vectors must not be empty.");
                    }

                    if (!NumAttributesOut.IsEmpty && !TextVector.IsUnique(NumAttributesOut))
                    {
                        throw new Exception("NumAttributesOut vector must be unique.");
                    }

                    if (!KeyFiguresOut.IsEmpty && !TextVector.IsUnique(KeyFiguresOut))
                    {
                        throw new Exception("KeyFigures must be unique.");
                    }

                    // 2.3. To define a num output attribute, it must have a name that existed in the metadata's IntegerAttributes or DateAttributes member
                    if (!(Vector<string>.IfV2containsV1(
                        NumAttributesOut,
                        TextVector.Append(BaseTbl.metaData.IntegerAttributes, BaseTbl.metaData.DateAttributes))))
                    {
                        throw new Exception("Some of the NumAttributes output vector is not an attribute in the metadata.");
                    }

                    // 2.4. To define a KeyFigure, it must have a name that existed in the metadata's KeyFigures member
                    if (!(Vector<string>.IfV2containsV1(KeyFiguresOut, BaseTbl.metaData.KeyFigures)))
                    {
                        throw new Exception("Some of the KeyFigures output vector is not an key figure in the metadata.");
                    }
                    #endregion 2. Check type matching for Out vector

                    #region 2.5

                    // A null or empty array throws here, before any index list is built.
                    if (ConditionListArray == null || ConditionListArray.Length == 0)
                    {
                        throw new Exception("The condition list array must not be empty.");
                    }

                    #endregion 2.5

                    #region 3. Check unique column names
                    // Column names (ColumnNames property) of BaseTbl excluding the In vector columns must not intersect with the Out vector columns.
                    var OtherColumnNames = TextVector.SetDifference(BaseTbl.ColumnNames, AllAttrFigIn);

                    if (!TextVector.Intersection(OtherColumnNames, AllAttrFigOut).IsEmpty)
                    {
                        throw new Exception("Some of the added column names by the output vectors already exist in the Base Table or in the input vectors.");
                    }
                    #endregion 3. Check unique column names

                    #region 5. Check index-based operation related data

                    // Each ConditionList gets its own function, or one function is shared by all
                    // of them.
                    if (MyMatrixFuncList == null || MyMatrixFuncList.Length != 1 && MyMatrixFuncList.Length != ConditionListArray.Length)
                    {
                        throw new Exception("The MyMatrixFuncList array must either hold 1 element or the same number of the row count of the CondTbl.");
                    }

                    #endregion 5.Check index-based operation related data

                    #region 4.1

                    // 4.2. If AssocTbl is not empty, the metadata field of BaseTbl and AssocTbl are the same object.


                    #region 4. check compatibility with MetaData

                    // 4.2 
                    if (AssocTbl != null && !AssocTbl.IsEmpty)
                    {
                        if (!Object.ReferenceEquals(BaseTbl.metaData, AssocTbl.metaData))
                        {
                            throw new Exception("If AssocTbl is not empty, the MetaData object member of BaseTbl and AssocTbl must be the same object.");
                        }
                    }

                    // 4.3
                    // BaseTbl and AssocTbl attributes field with the same name must have identical type and should be same values.
                    // NumAttributesIn and NumAttributesOut attribute field should have the same name if they are intended to have the same value

                    TextVector BaseTblAllAttFields = TextVector.Append(BaseTbl.TextAttributeFields, BaseTbl.NumAttributeFields);
                    // An empty AssocTbl contributes no fields here, so the overlap check below is
                    // skipped for it.
                    TextVector AssocTblAllAttrFields = AssocTbl != null && !AssocTbl.IsEmpty ?
                        TextVector.Append(AssocTbl.TextAttributeFields, AssocTbl.NumAttributeFields) : new TextVector();
                    TextVector RemainedAttributesIn = TextVector.SetDifference(BaseTblAllAttFields, NumAttributesIn);

                    if (RemainedAttributesIn.IsEmpty)
                    {
                        throw new Exception("There must be at least one attribute column no included in the NumAttributesIn, so it can be taken as condition to calculate the matrix part wise.");
                    }

                    // Unlike router A, the parameter count here is tied to the function count.
                    // With one shared function only a single parameter array passes.
                    if (OtherParametersList != null && OtherParametersList.Length != 1 && OtherParametersList.Length != MyMatrixFuncList.Length)
                    {
                        throw new Exception("The OtherParametersList array must either hold 1 element or the same number of elements as the MyMatrixFuncList function array.");
                    }

                    if (AssocTbl != null && !AssocTbl.IsEmpty && (AssocTbl.RowCount != 1 && AssocTbl.RowCount != MyMatrixFuncList.Length))
                    {
                        throw new Exception("The AssocTbl must either contain 1 row, or the same number of rows as the MyMatrixFuncList function array.");
                    }

                    if (AssocTblAllAttrFields != null && !AssocTblAllAttrFields.IsEmpty &&
                        !TextVector.Intersection(RemainedAttributesIn, AssocTblAllAttrFields).IsEmpty)
                    {
                        throw new Exception("The attribute fields of the AssocTbl must not overlap with the attribute fields of the Base Table outside the NumAttributesIn vector.");
                    }


                    #endregion 4. check compatibility with metadata

                    #endregion 4.1


                    #region 9. Applying all conditions in the condition list to the AttributeSelectedSubTbl
                    //for each ConditionList in ConditionListArray:
                    // use ConditionList.ApplyConditionListToTable function to get back an NumVector holding the indices of the
                    // rows in the AttributeSelectedSubTbl (also the BaseTbl) that match all the conditions in the condition list.
                    // Convert each NumVector to a List<int>, put all of them into a List<int> array as the main function argument to pass in.
                    List<int>[] ConditionIndxListArray = new List<int>[ConditionListArray.Length];

                    NumVector IndxVec;

                    // Conditions are evaluated only on attribute columns outside NumAttributesIn,
                    // so In columns and key figures can never be filtered on. The indices found
                    // here are used as BaseTbl row positions in step 10, so this selection must
                    // keep every row in place and in order.
                    MatrixTable AttributeSelectedSubTbl = BaseTbl.SelectColumns(RemainedAttributesIn);

                    // One index list per ConditionList, kept in the same order, so position Indx
                    // lines up with MyMatrixFuncList, the OtherParametersList entry and the
                    // AssocTbl row that the transform picks for it.
                    for (int Indx = 0; Indx < ConditionListArray.Length; Indx++)
                    {
                        IndxVec = ConditionList.ApplyConditionListToTable(ConditionListArray[Indx], AttributeSelectedSubTbl, IgnoreHierarchy, ErrorIfConditionNotRelevant);
                        ConditionIndxListArray[Indx] = new List<int>(IndxVec.toArray);
                    }


                    #endregion 9

                    #region 10. Driving the sub-matrix operation with index list
                    MatrixTable x = MatrixTable.TransformSubMatricesPerRowGroup(BaseTbl, NumAttributesIn, KeyFiguresIn, NumAttributesOut, KeyFiguresOut, ConditionIndxListArray,
                        MyMatrixFuncList, AssocTbl, FirstMatchOnly, OtherParametersList);
                    return x;

                    #endregion 10. Driving the sub-matrix operation with index list

                }
                catch (Exception ex)
                {
                    // Router C calls this method and adds its own prefix in front of this one.
                    throw new Exception("Error at MatrixFunctionRouterB, " + ex.Message);
                }

            }

        /// <summary>
        /// Router function to distribute the job to sub matrices in rows. Apply different functions conditionally. 
        /// </summary>
        /// <param name="BaseTbl">Base table that contains NumAttributes, KeyFigures and other attributes.</param>
        /// <param name="NumAttributesIn">The NumAttribute names selected as input of the function.</param>
        /// <param name="KeyFiguresIn">The KeyFigure names selected as input of the function.</param>
        /// <param name="NumAttributesOut">The NumAttribute names selected as output of the function.</param>
        /// <param name="KeyFiguresOut">The KeyFigure names selected as output of the function.</param>
        /// <param name="ConditionListArray">Conditions for the whole table. </param>
        /// <param name="MyMatrixFuncList">Holds either a single element array for all cases, or same number of functions as the condition table row count,
        /// where each function is to be called depending on the row's condition.</param>
        /// <param name="AssocTbl">An attribute table holding the output function parameter data. Each row corresponds to a row in the CondTbl, or just a single
        /// row to be apply to all rows in the CondTbl table.</param>
        /// <param name="FirstMatchOnly">If multiple conditions match on a single row in the BaseTbl, only the first condition found is applied.
        /// So one may put falsely lower level conditions before higher level conditions in the CondTbl.</param>
        /// <param name="IgnoreHierarchy">If true, the NumLevel and AttributeValues is just looked at individually.
        /// If false, two condition lists are equal if and only if his NumLevel are the same and the same column has the same selected attributes.
        /// For two condition lists, the first ones will take precedence over the later ones if and only if its NumLevel is greater.
        /// If they are equal and any of the listed attribute is identical with any of the listed attribute on the other list, then the first one
        /// will take precendence.
        /// Other wise, i.e. NumLevel are equal and any attributes maximal intersection size is 0, one is unable
        /// to say which one takes precedence, thrown out an exception.</param>
        /// <param name="ErrorIfConditionNotRelevant">If true, both attributes must each appear in corresponding BaseTbl or Condition list to be relevant.
        /// If false, the condition on a new attribute will be treated as JokerAll, so it will be auto added to the condition list.</param>
        /// <param name="OtherParametersList">Variable parameters to be passed to the function in the future.</param>
        /// <returns>A new table holding the function result of the input arguments, with user defined In-Out columns matched correctly, and keeping
        /// all the attrbutes column as is.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable MatrixFunctionRouterB(
                    MatrixTable BaseTbl,
                    TextVector NumAttributesIn,
                    TextVector KeyFiguresIn,
                    TextVector NumAttributesOut,
                    TextVector KeyFiguresOut,
                    ConditionList[] ConditionListArray,
                    TransformSubMatrixFunc_OP[] MyMatrixFuncList,
                    MatrixTable AssocTbl,
                    bool FirstMatchOnly = false,
                    bool IgnoreHierarchy = true,
                    bool ErrorIfConditionNotRelevant = false,
                    params Object[][] OtherParametersList)
        {
            // Forwards every argument unchanged. Validation and error wrapping happen in
            // MatrixFunctionRouterB_sec.
            return MatrixFunctionRouterB_sec(BaseTbl, NumAttributesIn, KeyFiguresIn, NumAttributesOut, KeyFiguresOut, ConditionListArray, MyMatrixFuncList, AssocTbl,
                FirstMatchOnly, IgnoreHierarchy, ErrorIfConditionNotRelevant, OtherParametersList);
        }


        /// <summary>
        /// Router function to distribute the job to sub matrices in rows. Apply different functions conditionally. 
        /// </summary>
        /// <param name="BaseTbl">Base table that contains NumAttributes, KeyFigures and other attributes.</param>
        /// <param name="NumAttributesIn">The NumAttribute names selected as input of the function.</param>
        /// <param name="KeyFiguresIn">The KeyFigure names selected as input of the function.</param>
        /// <param name="NumAttributesOut">The NumAttribute names selected as output of the function.</param>
        /// <param name="KeyFiguresOut">The KeyFigure names selected as output of the function.</param>
        /// <param name="ConditionMatrixTbl">The table holding the conditions. Each row corresponds to a condition.
        /// So each column corresponds to an AttributeName,  the Cell holds a ConditionOperator class, holding union and intersected
        /// NumAttribute and KeyFigure conditions for a given ColumnName.</param>
        /// <param name="MyMatrixFuncList">Holds either a single element array for all cases, or same number of functions as the condition table row count,
        /// where each function is to be called depending on the row's condition.</param>
        /// <param name="AssocTbl">An attribute table holding the output function parameter data. Each row corresponds to a row in the CondTbl, or just a single
        /// row to be apply to all rows in the CondTbl table.</param>
        /// <param name="FirstMatchOnly">If multiple conditions match on a single row in the BaseTbl, only the first condition found is applied.
        /// So one may put falsely lower level conditions before higher level conditions in the CondTbl.</param>
        /// <param name="IgnoreHierarchy">If true, the NumLevel and AttributeValues is just looked at individually.
        /// If false, two condition lists are equal if and only if his NumLevel are the same and the same column has the same selected attributes.
        /// For two condition lists, the first ones will take precedence over the later ones if and only if its NumLevel is greater.
        /// If they are equal and any of the listed attribute is identical with any of the listed attribute on the other list, then the first one
        /// will take precendence.
        /// Other wise, i.e. NumLevel are equal and any attributes maximal intersection size is 0, one is unable
        /// to say which one takes precedence, thrown out an exception.</param>
        /// <param name="ErrorIfConditionNotRelevant">If true, both attributes must each appear in corresponding BaseTbl or Condition list to be relevant.
        /// If false, the condition on a new attribute will be treated as JokerAll, so it will be auto added to the condition list.</param>
        /// <param name="OtherParametersList">Variable parameters to be passed to the function in the future.</param>
        /// <returns>A new table holding the function result of the input arguments, with user defined In-Out columns matched correctly, and keeping
        /// all the attrbutes column as is.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable MatrixFunctionRouterC_sec(
                    MatrixTable BaseTbl,
                    TextVector NumAttributesIn,
                    TextVector KeyFiguresIn,
                    TextVector NumAttributesOut,
                    TextVector KeyFiguresOut,
                    MatrixTable ConditionMatrixTbl,
                    TransformSubMatrixFunc_OP[] MyMatrixFuncList,
                    MatrixTable AssocTbl,
                    bool FirstMatchOnly = false,
                    bool IgnoreHierarchy = true,
                    bool ErrorIfConditionNotRelevant = false,
                    params Object[][] OtherParametersList)
        {
            try
            {
                // Table must not be empty
                if (BaseTbl == null || BaseTbl.IsEmpty)
                {
                    throw new Exception("Table must not be empty.");
                }


                // 1.1 set empty vectors if null, to lowercase letters
                // 1.2 NumAttributesIn and KeyFigures must not be empty but must be unique
                // 1.3 NumAttributesIn and KeyFigures must existed in table

                #region 1. Check type matching for In vector
                if (NumAttributesIn == null) { NumAttributesIn = new TextVector(); }
                if (KeyFiguresIn == null) { KeyFiguresIn = new TextVector(); }
                NumAttributesIn = TextVector.ToLowerLetters(NumAttributesIn);
                KeyFiguresIn = TextVector.ToLowerLetters(KeyFiguresIn);
                TextVector AllAttrFigIn = TextVector.Append(NumAttributesIn, KeyFiguresIn);

                if (AllAttrFigIn.IsEmpty)
                {
                    throw new Exception("Input vectors must not be empty.");
                }

                if (!NumAttributesIn.IsEmpty && !TextVector.IsUnique(NumAttributesIn))
                {
                    throw new Exception("NumAttributesIn must be unique.");
                }
                if (!KeyFiguresIn.IsEmpty && !TextVector.IsUnique(KeyFiguresIn))
                {
                    throw new Exception("KeyFiguresIn must be unique.");
                }

                if (!(Vector<string>.IfV2containsV1(NumAttributesIn, BaseTbl.NumAttributeFields)))
                {
                    throw new Exception("Some of the NumAttributes input vector is not a NumAttribute field in the table.");
                }

                if (!(Vector<string>.IfV2containsV1(KeyFiguresIn, BaseTbl.KeyFigureFields)))
                {
                    throw new Exception("Some of the KeyFigures input vector is not a KeyFigure field in the table.");
                }
                #endregion 1. Check type matching for In vector


                #region 2. Check type matching for Out vector
                // 2.1 set empty vectors if null, to lowercase letters
                if (NumAttributesOut == null) { NumAttributesOut = new TextVector(); }
                if (KeyFiguresOut == null) { KeyFiguresOut = new TextVector(); }
                NumAttributesOut = TextVector.ToLowerLetters(NumAttributesOut);
                KeyFiguresOut = TextVector.ToLowerLetters(KeyFiguresOut);
                TextVector AllAttrFigOut = TextVector.Append(NumAttributesOut, KeyFiguresOut);

                // 2.2 NumAttributesOut and KeyFiguresOut must not be empty, each of them and the output result must be unique
                if (AllAttrFigOut.IsEmpty)
                {
                    throw new Exception("Output vectors must not be empty.");
                }

                if (!NumAttributesOut.IsEmpty && !TextVector.IsUnique(NumAttributesOut))
                {
                    throw new Exception("NumAttributesOut vector must be unique.");
                }

                if (!KeyFiguresOut.IsEmpty && !TextVector.IsUnique(KeyFiguresOut))
                {
                    throw new Exception("KeyFigures must be unique.");
                }

                // 2.3. To define a num output attribute, it must have a name that existed in the metadata's IntegerAttributes or DateAttributes member
                if (!(Vector<string>.IfV2containsV1(
                    NumAttributesOut,
                    TextVector.Append(BaseTbl.metaData.IntegerAttributes, BaseTbl.metaData.DateAttributes))))
                {
                    throw new Exception("Some of the NumAttributes output vector is not an attribute in the metadata.");
                }

                // 2.4. To define a KeyFigure, it must have a name that existed in the metadata's KeyFigures member
                if (!(Vector<string>.IfV2containsV1(KeyFiguresOut, BaseTbl.metaData.KeyFigures)))
                {
                    throw new Exception("Some of the KeyFigures output vector is not an key figure in the metadata.");
                }
                #endregion 2. Check type matching for Out vector

                #region 2.5

                // Checked before conversion, since an empty table would produce no condition list.
                if (ConditionMatrixTbl == null || ConditionMatrixTbl.IsEmpty)
                {
                    throw new Exception("The condition matrix table must not be empty.");
                }

                #endregion 2.5

                #region 3. Check unique column names
                // Column names (ColumnNames property) of BaseTbl excluding the In vector columns must not intersect with the Out vector columns.
                var OtherColumnNames = TextVector.SetDifference(BaseTbl.ColumnNames, AllAttrFigIn);

                if (!TextVector.Intersection(OtherColumnNames, AllAttrFigOut).IsEmpty)
                {
                    throw new Exception("Some of the added column names by the output vectors already exist in the Base Table or in the input vectors.");
                }
                #endregion 3. Check unique column names

                #region 5. Check index-based operation related data

                // Checked against ConditionMatrixTbl rows before conversion, so a bad count fails
                // here without building any condition list.
                if (MyMatrixFuncList == null || MyMatrixFuncList.Length != 1 && MyMatrixFuncList.Length != ConditionMatrixTbl.RowCount)
                {
                    throw new Exception("The MyMatrixFuncList array must either hold 1 element or the same number of the row count of the CondTbl.");
                }

                #endregion 5.Check index-based operation related data

                #region 4.1

                // 4.2. If AssocTbl is not empty, the metadata field of BaseTbl and AssocTbl are the same object.


                #region 4. check compatibility with MetaData

                // 4.2 
                if (AssocTbl != null && !AssocTbl.IsEmpty)
                {
                    if (!Object.ReferenceEquals(BaseTbl.metaData, AssocTbl.metaData))
                    {
                        throw new Exception("If AssocTbl is not empty, the MetaData object member of BaseTbl and AssocTbl must be the same object.");
                    }
                }

                // 4.3
                // BaseTbl and AssocTbl attributes field with the same name must have identical type and should be same values.
                // NumAttributesIn and NumAttributesOut attribute field should have the same name if they are intended to have the same value

                TextVector BaseTblAllAttFields = TextVector.Append(BaseTbl.TextAttributeFields, BaseTbl.NumAttributeFields);
                TextVector AssocTblAllAttrFields = AssocTbl != null && !AssocTbl.IsEmpty ?
                    TextVector.Append(AssocTbl.TextAttributeFields, AssocTbl.NumAttributeFields) : new TextVector();
                TextVector RemainedAttributesIn = TextVector.SetDifference(BaseTblAllAttFields, NumAttributesIn);

                if (RemainedAttributesIn.IsEmpty)
                {
                    throw new Exception("There must be at least one attribute column no included in the NumAttributesIn, so it can be taken as condition to calculate the matrix part wise.");
                }

                // Same rule as router B: one shared parameter array, or one per function.
                if (OtherParametersList != null && OtherParametersList.Length != 1 && OtherParametersList.Length != MyMatrixFuncList.Length)
                {
                    throw new Exception("The OtherParametersList array must either hold 1 element or the same number of elements as the MyMatrixFuncList function array.");
                }

                if (AssocTbl != null && !AssocTbl.IsEmpty && (AssocTbl.RowCount != 1 && AssocTbl.RowCount != MyMatrixFuncList.Length))
                {
                    throw new Exception("The AssocTbl must either contain 1 row, or the same number of rows as the MyMatrixFuncList function array.");
                }

                if (AssocTblAllAttrFields != null && !AssocTblAllAttrFields.IsEmpty &&
                    !TextVector.Intersection(RemainedAttributesIn, AssocTblAllAttrFields).IsEmpty)
                {
                    throw new Exception("The attribute fields of the AssocTbl must not overlap with the attribute fields of the Base Table outside the NumAttributesIn vector.");
                }


                #endregion 4. check compatibility with metadata

                #endregion 4.1


                #region 6. Creating the condition list using CreateConditionListArray

                // Each ConditionMatrixTbl row becomes one ConditionList, and the column conditions
                // in it are combined with ConditionLogic.Intersect. B_sec then checks the function
                // count against the number of lists produced.
                ConditionList[] MyConditionListArray = ConditionList.CreateConditionListArray(ConditionMatrixTbl, ConditionLogic.Intersect);

                #endregion 6

                #region 10. Driving the sub-matrix operation with index list
                // B_sec runs all of these checks again and adds its own prefix, so a failure reads
                // like "Error at MatrixFunctionRouterC, Error at MatrixFunctionRouterB, Output
                // vectors must not be empty."
                MatrixTable x = MatrixTable.MatrixFunctionRouterB_sec(BaseTbl, NumAttributesIn, KeyFiguresIn, NumAttributesOut, KeyFiguresOut, MyConditionListArray,
                    MyMatrixFuncList, AssocTbl, FirstMatchOnly, IgnoreHierarchy, ErrorIfConditionNotRelevant, OtherParametersList);
                return x;

                #endregion 10. Driving the sub-matrix operation with index list

            }
            catch (Exception ex)
            {
                // Failures from router B arrive here already prefixed by it.
                throw new Exception("Error at MatrixFunctionRouterC, " + ex.Message);
            }
        }

        /// <summary>
        /// Router function to distribute the job to sub matrices in rows. Apply different functions conditionally. 
        /// </summary>
        /// <param name="BaseTbl">Base table that contains NumAttributes, KeyFigures and other attributes.</param>
        /// <param name="NumAttributesIn">The NumAttribute names selected as input of the function.</param>
        /// <param name="KeyFiguresIn">The KeyFigure names selected as input of the function.</param>
        /// <param name="NumAttributesOut">The NumAttribute names selected as output of the function.</param>
        /// <param name="KeyFiguresOut">The KeyFigure names selected as output of the function.</param>
        /// <param name="ConditionMatrixTbl">The table holding the conditions. Each row corresponds to a condition.
        /// So each column corresponds to an AttributeName,  the Cell holds a ConditionOperator class, holding union and intersected
        /// NumAttribute and KeyFigure conditions for a given ColumnName.</param>
        /// <param name="MyMatrixFuncList">Holds either a single element array for all cases, or same number of functions as the condition table row count,
        /// where each function is to be called depending on the row's condition.</param>
        /// <param name="AssocTbl">An attribute table holding the output function parameter data. Each row corresponds to a row in the CondTbl, or just a single
        /// row to be apply to all rows in the CondTbl table.</param>
        /// <param name="FirstMatchOnly">If multiple conditions match on a single row in the BaseTbl, only the first condition found is applied.
        /// So one may put falsely lower level conditions before higher level conditions in the CondTbl.</param>
        /// <param name="IgnoreHierarchy">If true, the NumLevel and AttributeValues is just looked at individually.
        /// If false, two condition lists are equal if and only if his NumLevel are the same and the same column has the same selected attributes.
        /// For two condition lists, the first ones will take precedence over the later ones if and only if its NumLevel is greater.
        /// If they are equal and any of the listed attribute is identical with any of the listed attribute on the other list, then the first one
        /// will take precendence.
        /// Other wise, i.e. NumLevel are equal and any attributes maximal intersection size is 0, one is unable
        /// to say which one takes precedence, thrown out an exception.</param>
        /// <param name="ErrorIfConditionNotRelevant">If true, both attributes must each appear in corresponding BaseTbl or Condition list to be relevant.
        /// If false, the condition on a new attribute will be treated as JokerAll, so it will be auto added to the condition list.</param>
        /// <param name="OtherParametersList">Variable parameters to be passed to the function in the future.</param>
        /// <returns>A new table holding the function result of the input arguments, with user defined In-Out columns matched correctly, and keeping
        /// all the attrbutes column as is.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable MatrixFunctionRouterC(
                    MatrixTable BaseTbl,
                    TextVector NumAttributesIn,
                    TextVector KeyFiguresIn,
                    TextVector NumAttributesOut,
                    TextVector KeyFiguresOut,
                    MatrixTable ConditionMatrixTbl,
                    TransformSubMatrixFunc_OP[] MyMatrixFuncList,
                    MatrixTable AssocTbl,
                    bool FirstMatchOnly = false,
                    bool IgnoreHierarchy = true,
                    bool ErrorIfConditionNotRelevant = false,
                    params Object[][] OtherParametersList)
        {
            // Forwards every argument unchanged. MatrixFunctionRouterC_sec converts the condition
            // table and then goes through router B.
            return MatrixFunctionRouterC_sec(BaseTbl, NumAttributesIn, KeyFiguresIn, NumAttributesOut, KeyFiguresOut, ConditionMatrixTbl, MyMatrixFuncList, AssocTbl,
                FirstMatchOnly, IgnoreHierarchy, ErrorIfConditionNotRelevant, OtherParametersList);
        }


        /**
		 * Executes transformations of subtables of a table, by indices.
		 * 
		 * @param BaseTbl			The table to apply transformations in sub-tables
		 * @param TblFields			Column/Field names where transformations are to occur.
		 * @param IndexListArray	Row indices of BaseTbl that define the subtables
		 * @param MyTblFuncList		transformations to be applied to each subtable as matched by the indices.
		 * @param AssocTbl			table of values to be added to transformed subtables.
		 * @param RowsUsedOnce		If true, a row of BaseTbl is only used by the first index list that holds it,
		 * if false, rows can be used by more than one index list. Rows held by no index list are left out in both cases.
		 * @return	A transformed matrix with subtables transformed.
		 *
		 */
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MatrixTable TransformSubTablesByIndex_sec(MatrixTable BaseTbl, TableFields TblFields, List<int>[] IndexListArray, TransformTableFunc_OP[] MyTblFuncList, MatrixTable AssocTbl, bool RowsUsedOnce = false, params Object[][] OtherParametersList)
        {
            try
            {
                if (BaseTbl == null || BaseTbl.IsEmpty)
                {
                    throw new Exception("The MatrixTable cannot be at least one row long.");
                }

                if (TblFields == null || TblFields.IsEmpty)
                {
                    throw new Exception("The MatrixTableFields cannot be empty.");
                }

                if (IndexListArray == null || IndexListArray.Length == 0)
                {
                    throw new Exception("The list of lists of indexes cannot be empty.");
                }

                // Here AssocTbl rows are tied to the number of index lists: one row shared by all
                // lists, or one row per list.
                if (AssocTbl != null && !AssocTbl.IsEmpty && AssocTbl.RowCount != 1 && AssocTbl.RowCount != IndexListArray.Length)
                {
                    throw new Exception("The AssocTbl must either contain 1 row, or the same number of rows as the MyTblFuncList function array.");
                }

                // Pool of BaseTbl row indices not yet handed to a list. It is only shrunk when
                // RowsUsedOnce is set.
                NumVector rAllRowsAvailable = NumVector.CreateSequenceVector(0, 1, BaseTbl.RowCount);

                MatrixTable rMatchedTable;
                MatrixTable rMatchedTableTranformed;
                // Starts empty and grows by one transformed subset per non-empty list.
                MatrixTable rMatchedTranformedAppended = new MatrixTable();

                TransformTableFunc_OP MyTransformTableFunc;

                // process indexes to get NumVectors with indexes for each one of the transformations

                object[] MyParameters = null;



                for (int i = 0; i < IndexListArray.Length; i++)
                {
                    // A null or empty list is skipped without using any rows, function or AssocTbl
                    // row. Position i still refers to the same slot for later lists.
                    if (IndexListArray[i] == null || IndexListArray[i].Count == 0)
                    {
                        continue;
                    }

                    NumVector rColumnValues = new NumVector(IndexListArray[i].ToArray());

                    if (RowsUsedOnce)
                    {
                        // Intersect first, then remove what was taken, so each row goes to the
                        // first non-empty list holding it. Example: lists [0,1,2] and [1,3] give
                        // [0,1,2] to the first and only [3] to the second.
                        rColumnValues = NumVector.Intersection(rColumnValues, rAllRowsAvailable);

                        rAllRowsAvailable = NumVector.SetDifference(rAllRowsAvailable, rColumnValues);
                    }

                    // Every row of this list was already taken by an earlier list, so it adds
                    // nothing.
                    if (rColumnValues.IsEmpty)
                        continue;

                    rMatchedTable = BaseTbl.SelectRows(rColumnValues);

                    // A single function is shared by all lists. Otherwise the function at position
                    // i belongs to list i.
                    if (MyTblFuncList.Length == 1)
                        MyTransformTableFunc = MyTblFuncList[0];
                    else
                        MyTransformTableFunc = MyTblFuncList[i];

                    // With a null or empty OtherParametersList, MyParameters stays null for every
                    // call. One entry is shared, and with more entries position i is used.
                    if (OtherParametersList != null && OtherParametersList.Length == 1)
                    {
                        MyParameters = OtherParametersList[0];
                    }
                    else if (OtherParametersList != null && OtherParametersList.Length > 1)
                    {
                        MyParameters = OtherParametersList[i];
                    }

                    rMatchedTableTranformed = TransformSubTables_sec(rMatchedTable, TblFields, MyTransformTableFunc, MyParameters);

                    // Whenever AssocTbl is not null its column names are tested, even if it has no
                    // rows, and any shared name with the transformed subset throws.
                    if (!rMatchedTableTranformed.IsEmpty && AssocTbl != null && !TextVector.Intersection(AssocTbl.ColumnNames, rMatchedTableTranformed.ColumnNames).IsEmpty)
                    {
                        throw new Exception("One or more of the added column names clash with that in the assoctbl vector, thus cannot be completed");
                    }

                    if (!rMatchedTableTranformed.IsEmpty)
                        try
                        {
                            // Without an AssocTbl the transformed subset is appended as it is.
                            if (AssocTbl == null || AssocTbl.IsEmpty)
                            {
                                // Subsets are appended in list order, not BaseTbl order. When
                                // RowsUsedOnce is false, a row in several lists appears once for
                                // each list.
                                rMatchedTranformedAppended = MatrixTable.AppendRowsToTable(rMatchedTranformedAppended, rMatchedTableTranformed);
                            }
                            else if (AssocTbl.RowCount == 1)
                            {
                                // The single AssocTbl row is repeated onto every row of the
                                // subset. Example: a 4-row subset and an AssocTbl row {rate} give
                                // 4 rows that all carry that rate.
                                rMatchedTranformedAppended = MatrixTable.AppendRowsToTable(rMatchedTranformedAppended,
                                    rMatchedTableTranformed.AppendColumnsWithRepeatedRows(AssocTbl.GetTableRow(0)));
                            }
                            else if (AssocTbl.RowCount > 1)
                                rMatchedTranformedAppended = MatrixTable.AppendRowsToTable(rMatchedTranformedAppended,
                                    rMatchedTableTranformed.AppendColumnsWithRepeatedRows(AssocTbl.GetTableRow(i)));
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Failed to add the column associated to current subselection" + ex.Message);
                        }
                }

                // If every list was empty or fully taken, this is the empty table created at the
                // start, not null.
                return rMatchedTranformedAppended;

            }
            catch (Exception ex)
            {
                // Inner failures, including the AssocTbl append failure, arrive here with their
                // messages joined under this prefix.
                throw new Exception("Failed to transform sub-tables of the given matrix table given the function and indexes given. Err: " + ex.Message);
            }
        }

        #endregion overall matrix operations
    }



}
