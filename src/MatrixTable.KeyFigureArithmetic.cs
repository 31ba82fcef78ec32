/*
 * Performs arithmetic on the key figures of a MatrixTable. There are three kinds: table-by-table
 * operations that pair each row of one table with a row of a second table by attribute matching,
 * scalar operations, and one-argument transforms, the last two applied to every key figure or from
 * one input column into one output column. It also rebuilds a table row by row through a caller's
 * row function. Public wrappers and operators pick a Utility scalar function and defaults, then
 * call internal workers. All workers except the UnaryOperationOnKeyFigures overload taking
 * TwoScalarArgumentFunc_OP run between HelpCalcs.Wait_SemaTableFunc and Release_SemaTableFunc,
 * keyed by the worker's name. Each worker rethrows any failure as a plain Exception with a
 * prefixed message. New output columns are registered in the input table's metaData before the
 * result is built.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace NorviMex
{
    public sealed partial class MatrixTable
    {

        /// <summary>
        /// Hands both tables, Utility.ScalarDivide, DivideRestBy and the joker settings unchanged
        /// to BinaryOperationOnAllKeyFigures and returns its table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable DivideAllKeyFigures(MatrixTable tbl1, MatrixTable tbl2, double DivideRestBy = 1.0, Boolean JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            // The cast gives the method group Utility.ScalarDivide the
            // TwoScalarArgumentFunc<double> delegate type that the worker's parameter list
            // expects.
            return BinaryOperationOnAllKeyFigures(tbl1, tbl2,
                  (TwoScalarArgumentFunc<double>)Utility.ScalarDivide,
                  DivideRestBy, JokerMatchesAllvalues, TextJoker, NumJoker);
        }

        /// <summary>
        /// Table-by-table division operator; it uses every default of DivideAllKeyFigures, so a
        /// caller of tbl1 / tbl2 gets DivideRestBy 1.0 and no joker matching, with no way to change
        /// them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable operator /(MatrixTable tbl1, MatrixTable tbl2)
        {
            return DivideAllKeyFigures(tbl1, tbl2);
        }

        /// <summary>
        /// For each tbl1 row, writes MyFunc(tbl1 InputKeyFigTbl1 value, tbl2 InputKeyFigTbl2 value)
        /// into OutputKeyFig, taking the tbl2 row found by exact attribute matching. When no row
        /// matches, it writes MyFunc(tbl1 value, ApplyToRest) instead. The Add, Subtract, Multiply
        /// and Divide selected wrappers below only choose MyFunc and the rest operand.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MatrixTable BinaryOperationOnSelectedKeyFigures(MatrixTable tbl1, MatrixTable tbl2,
            TwoScalarArgumentFunc<double> MyFunc,
            string InputKeyFigTbl1, string InputKeyFigTbl2, string OutputKeyFig,
            double ApplyToRest, Boolean JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            // NoInlining keeps MethodBase.GetCurrentMethod from reporting a caller's name. The
            // same name string is passed to both Wait_SemaTableFunc and Release_SemaTableFunc, so
            // the two calls stay paired.
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The wait sits before the try, so if it throws, the finally block below does not
            // release a wait that never completed.
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                if (tbl1 == null || tbl1.IsEmpty) throw new Exception("Empty or null table tbl1 detected");
                if (tbl2 == null || tbl2.IsEmpty) throw new Exception("Empty or null table tbl2 detected");
                // Both tables must hold the very same metaData object, not an equal one; because
                // of that, registering OutputKeyFig in tbl1.metaData below also shows up in tbl2's
                // metadata.
                if (Object.ReferenceEquals(tbl1.metaData, tbl2.metaData) == false) throw new Exception("metaData should be identical");
                // Null names are rejected here, before IfFieldExists or AddFieldIfNew ever receive
                // them.
                if (InputKeyFigTbl1 == null || InputKeyFigTbl2 == null || OutputKeyFig == null)
                    throw new Exception("Null value detected that is not allowed");
                if (tbl1.IfFieldExists(InputKeyFigTbl1) == false) throw new Exception("Input key figure " + InputKeyFigTbl1 + " not found in tbl1");
                if (tbl2.IfFieldExists(InputKeyFigTbl2) == false) throw new Exception("Input key figure " + InputKeyFigTbl2 + " not found in tbl2");

                // Registers the output name as a key figure in the shared metadata; this change
                // stays even if a later check throws. If the name already exists with another
                // field type, the type check below rejects the call.
                tbl1.metaData.AddFieldIfNew(OutputKeyFig, FieldType.KeyFigure);
                if (tbl1.metaData.GetFieldType(OutputKeyFig) != FieldType.KeyFigure)
                    throw new Exception("Output key figure " + OutputKeyFig + " could not be made a keyfigure");

                // tbl2 must not repeat an attribute combination. The loop below reads only the
                // first exact match of each tbl1 row, so duplicated tbl2 rows would make the
                // chosen operand depend on row order.
                if (tbl2.IsUniqueAttributeRows == false)
                    throw new Exception("Cross reference matrix must have unique attributes in all rows");

                // Text and numeric attribute field lists are both tested with IfV2containsV1, with
                // tbl2's list as the first argument; a false result for either list rejects the
                // pair.
                if (Vector<string>.IfV2containsV1(tbl2.TextAttributeFields, tbl1.TextAttributeFields) == false ||
                    Vector<string>.IfV2containsV1(tbl2.NumAttributeFields, tbl1.NumAttributeFields) == false)
                    throw new Exception("matrices have different attributes, one matrix misses an attribute");

                // Results go into result, built from tbl1. A column for OutputKeyFig filled with
                // 0.0 is inserted only when result lacks it, and the table returned by
                // InsertNewColumn replaces result from then on.
                MatrixTable result = new MatrixTable(tbl1);
                if (result.IfFieldExists(OutputKeyFig) == false)
                {
                    result = result.InsertNewColumn(OutputKeyFig, 0.0);
                }
                // AttributeMatchToTable fills one list of tbl2 row indices per tbl1 row, with the
                // joker settings forwarded. Only exact_match_index_list is read below, indexed by
                // tbl1 row number.
                List<int>[] local_match_index_list, exact_match_index_list; // tbl1 indices that match rows in tbl2
                tbl1.AttributeMatchToTable(tbl2, out local_match_index_list, out exact_match_index_list,
                            JokerMatchesAllvalues, TextJoker, NumJoker);
                MatrixTable mat = tbl2;

                TextVector MyKeyFigureFields = mat.KeyFigureFields;
                double keyfigval;
                for (int t1TableRowNumber = 0; t1TableRowNumber < result.RowCount; ++t1TableRowNumber)
                {
                    // Example through AddSelectedKeyFigures: a tbl1 row with InputKeyFigTbl1 = 10
                    // whose first exact tbl2 match holds InputKeyFigTbl2 = 4 gets
                    // Utility.ScalarAdd(10, 4) in OutputKeyFig. A row with no exact match gets
                    // Utility.ScalarAdd(10, AddToRest), which is ScalarAdd(10, 0) with the
                    // default.
                    if (exact_match_index_list[t1TableRowNumber].Count > 0)
                    {
                        // The first operand is read from result, which was built from tbl1. The
                        // second comes from the tbl2 row at index [0] of the match list; any
                        // further matches are ignored.
                        keyfigval = MyFunc(result.GetKeyFigValue(InputKeyFigTbl1, t1TableRowNumber),
                                           mat.GetKeyFigValue(InputKeyFigTbl2, exact_match_index_list[t1TableRowNumber][0]));
                        result.SetKeyFigValue(OutputKeyFig, t1TableRowNumber, keyfigval);
                    }
                    else
                    {
                        // Unmatched rows are still written, so every row of result receives an
                        // OutputKeyFig value, with the rest operand standing in for the missing
                        // tbl2 value.
                        keyfigval = MyFunc(result.GetKeyFigValue(InputKeyFigTbl1, t1TableRowNumber), ApplyToRest);
                        result.SetKeyFigValue(OutputKeyFig, t1TableRowNumber, keyfigval);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Every failure, including the validation throws above, reaches the caller as a
                // plain Exception with this prefix and the inner message. The original exception
                // type and stack trace are not kept.
                throw new Exception("Failure in binary keyfigure operation with function pointer: " + ex.Message);
            }
            finally
            {
                // Runs on both return and throw, so each wait that completed is released exactly
                // once.
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }
        }

        /// <summary>
        /// Same worker with Utility.ScalarAdd; AddToRest (default 0) becomes the second operand for
        /// tbl1 rows that have no exact match in tbl2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AddSelectedKeyFigures(MatrixTable tbl1, MatrixTable tbl2,
            string InputKeyFigTbl1, string InputKeyFigTbl2, string OutputKeyFig,
            double AddToRest = 0, Boolean JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            return BinaryOperationOnSelectedKeyFigures(tbl1, tbl2,
                        (TwoScalarArgumentFunc<double>)Utility.ScalarAdd, InputKeyFigTbl1, InputKeyFigTbl2, OutputKeyFig,
                        AddToRest, JokerMatchesAllvalues, TextJoker, NumJoker);
        }


        /// <summary>
        /// Same worker with Utility.ScalarSubtract: a matched row computes ScalarSubtract(tbl1
        /// value, tbl2 value), and an unmatched row computes ScalarSubtract(tbl1 value,
        /// SubtractFromRest), with SubtractFromRest defaulting to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable SubtractSelectedKeyFigures(MatrixTable tbl1, MatrixTable tbl2,
            string InputKeyFigTbl1, string InputKeyFigTbl2, string OutputKeyFig,
            double SubtractFromRest = 0, Boolean JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            return BinaryOperationOnSelectedKeyFigures(tbl1, tbl2,
                        (TwoScalarArgumentFunc<double>)Utility.ScalarSubtract,
                        InputKeyFigTbl1, InputKeyFigTbl2, OutputKeyFig,
                        SubtractFromRest, JokerMatchesAllvalues, TextJoker, NumJoker);
        }

        /// <summary>
        /// Same worker with Utility.ScalarMultiply; MultiplyRestWith defaults to 1.0 and is the
        /// second operand for rows without an exact match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable MultiplySelectedKeyFigures(MatrixTable tbl1, MatrixTable tbl2,
            string InputKeyFigTbl1, string InputKeyFigTbl2, string OutputKeyFig,
            double MultiplyRestWith = 1.0, Boolean JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            return BinaryOperationOnSelectedKeyFigures(tbl1, tbl2,
                (TwoScalarArgumentFunc<double>)Utility.ScalarMultiply, InputKeyFigTbl1, InputKeyFigTbl2, OutputKeyFig,
                MultiplyRestWith, JokerMatchesAllvalues, TextJoker, NumJoker);
        }

        /// <summary>
        /// Same worker with Utility.ScalarDivide. The tbl2 value is the second operand, so a
        /// matched row computes ScalarDivide(tbl1 value, tbl2 value); an unmatched row uses
        /// DivideRestBy, default 1.0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable DivideSelectedKeyFigures(MatrixTable tbl1, MatrixTable tbl2,
            string InputKeyFigTbl1, string InputKeyFigTbl2, string OutputKeyFig,
            double DivideRestBy = 1.0, Boolean JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            return BinaryOperationOnSelectedKeyFigures(tbl1, tbl2,
                (TwoScalarArgumentFunc<double>)Utility.ScalarDivide, InputKeyFigTbl1, InputKeyFigTbl2, OutputKeyFig,
                DivideRestBy, JokerMatchesAllvalues, TextJoker, NumJoker);
        }






        /// <summary>
        /// Applies MyFunc(value, x, OtherParameters) in one of two ways. With both names null, it
        /// runs over every key figure of every row. With both names given, it reads InputKeyFig and
        /// writes OutputKeyFig. Giving one name without the other throws. This overload has no
        /// Wait_SemaTableFunc/Release_SemaTableFunc pair.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable UnaryOperationOnKeyFigures(double x, TwoScalarArgumentFunc_OP<double> MyFunc,
                        string InputKeyFig = null, string OutputKeyFig = null, params object[] OtherParameters)
        {
            try
            {
                // EmptyTableException is raised here, but the catch below turns it into a plain
                // Exception carrying only its message.
                if (IsEmpty) throw new EmptyTableException();
                if (InputKeyFig != null || OutputKeyFig != null)
                {
                    if (InputKeyFig == null || OutputKeyFig == null)
                        throw new Exception("null values not allowed here");
                }
                // In the selected case the input must be one of this table's key figures.
                // OutputKeyFig is registered in this table's own metaData, and that change
                // persists even if the work below fails.
                if (InputKeyFig != null)
                {
                    if (TextVector.IfValueFoundInSet(InputKeyFig, KeyFigureFields, "input keyfig, # of occurrences") == false)
                        throw new Exception("Inpute key figure not found in table");
                    this.metaData.AddFieldIfNew(OutputKeyFig, FieldType.KeyFigure);
                    if (metaData.GetFieldType(OutputKeyFig) != FieldType.KeyFigure)
                        throw new Exception("Output key figure name " + OutputKeyFig + " could not be identified as a keyfigure");
                }

                // result, built from this table, is the only table written to. The source values
                // are always read from mat, which is this table.
                MatrixTable result = new MatrixTable(this);
                MatrixTable mat = this;
                TextVector keyfigs = mat.KeyFigureFields;
                // Example: a row with key figures Qty = 3 and Price = 5 and x = 2 ends up in
                // result holding MyFunc(3, 2, OtherParameters) and MyFunc(5, 2, OtherParameters);
                // attributes keep their copied values.
                if (InputKeyFig == null)
                {
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        for (int kf = 0; kf < keyfigs.nLength; ++kf)
                        {
                            keyfigval = MyFunc(mat.GetKeyFigValue(keyfigs[kf], row), x, OtherParameters);
                            result.SetKeyFigValue(keyfigs[kf], row, keyfigval);
                        }
                    }
                }
                if (InputKeyFig != null)
                {
                    // If OutputKeyFig is not yet a column, result is replaced by
                    // mat.InsertNewColumn(OutputKeyFig, 0.0), built from this table rather than
                    // from the earlier copy. Otherwise the copy is kept and its existing column is
                    // overwritten.
                    if (result.IfFieldExists(OutputKeyFig) == false)
                    {
                        result = mat.InsertNewColumn(OutputKeyFig, 0.0);
                    }
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        // Only OutputKeyFig is written in this branch; the other key figures of
                        // result keep the values they were built with.
                        keyfigval = MyFunc(mat.GetKeyFigValue(InputKeyFig, row), x, OtherParameters);
                        result.SetKeyFigValue(OutputKeyFig, row, keyfigval);
                    }
                }
                return result;

            }
            catch (Exception ex)
            {
                // Callers see a plain Exception with this prefix, whatever type was thrown inside.
                throw new Exception("Failure in linear unary operation on keyfigures: " + ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the overload above, but MyFunc receives only (value, x), and the work runs
        /// between Wait_SemaTableFunc and Release_SemaTableFunc keyed by this method's name. The
        /// public scalar wrappers below all call this overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable UnaryOperationOnKeyFigures(double x, TwoScalarArgumentFunc<double> MyFunc,
                        string InputKeyFig = null, string OutputKeyFig = null)
        {
            // GetCurrentMethod supplies the key; both UnaryOperationOnKeyFigures overloads share
            // the name, but only this one waits on it.
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                if (IsEmpty) throw new EmptyTableException();
                // The names must both be null (all key figures) or both be set (one input into one
                // output); the mixed case throws before any metadata change.
                if (InputKeyFig != null || OutputKeyFig != null)
                {
                    if (InputKeyFig == null || OutputKeyFig == null)
                        throw new Exception("null values not allowed here");
                }
                if (InputKeyFig != null)
                {
                    if (TextVector.IfValueFoundInSet(InputKeyFig, KeyFigureFields, "input keyfig, # of occurrences") == false)
                        throw new Exception("Inpute key figure not found in table");
                    // The output name is added to this table's metaData before the copy below is
                    // made, and the type check rejects a name that already exists as a
                    // non-key-figure field.
                    this.metaData.AddFieldIfNew(OutputKeyFig, FieldType.KeyFigure);
                    if (metaData.GetFieldType(OutputKeyFig) != FieldType.KeyFigure)
                        throw new Exception("Output key figure name " + OutputKeyFig + " could not be identified as a keyfigure");
                }

                MatrixTable result = new MatrixTable(this);
                MatrixTable mat = this;
                TextVector keyfigs = mat.KeyFigureFields;
                // Example through MultiplyAllKeyFiguresWithScalar with x = 2: a row holding Qty =
                // 3 and Price = 5 gets Utility.ScalarMultiply(3, 2) and Utility.ScalarMultiply(5,
                // 2) in result, in place of 3 and 5.
                if (InputKeyFig == null)
                {
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        for (int kf = 0; kf < keyfigs.nLength; ++kf)
                        {
                            keyfigval = MyFunc(mat.GetKeyFigValue(keyfigs[kf], row), x);
                            result.SetKeyFigValue(keyfigs[kf], row, keyfigval);
                        }
                    }
                }
                if (InputKeyFig != null)
                {
                    // A missing output column is first inserted with 0.0 in every row, and the
                    // loop then overwrites each row with MyFunc(input value, x).
                    if (result.IfFieldExists(OutputKeyFig) == false)
                    {
                        result = mat.InsertNewColumn(OutputKeyFig, 0.0);
                    }
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        keyfigval = MyFunc(mat.GetKeyFigValue(InputKeyFig, row), x);
                        result.SetKeyFigValue(OutputKeyFig, row, keyfigval);
                    }
                }
                return result;

            }
            catch (Exception ex)
            {
                // The caught exception is flattened to its message under this prefix; the finally
                // block still releases the wait.
                throw new Exception("Failure in linear unary operation on keyfigures: " + ex.Message);
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }
        }

        /// <summary>
        /// Passes no key figure names, so every key figure of every row of tbl becomes
        /// Utility.ScalarAdd(value, x) in the returned table.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AddScalarToAllKeyFigures(MatrixTable tbl, double x)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarAdd);
        }

        /// <summary>
        /// Operator form of AddScalarToAllKeyFigures; it takes the table on the left and the scalar
        /// on the right.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable operator +(MatrixTable tbl, double x)
        {
            return AddScalarToAllKeyFigures(tbl, x);
        }

        /// <summary>
        /// Every key figure becomes Utility.ScalarSubtract(value, x), with the table value as the
        /// first operand.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable SubtractScalarFromAllKeyFigures(MatrixTable tbl, double x)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarSubtract);
        }

        /// <summary>
        /// Operator form of SubtractScalarFromAllKeyFigures, with the table on the left.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable operator -(MatrixTable tbl, double x)
        {
            return SubtractScalarFromAllKeyFigures(tbl, x);
        }

        /// <summary>
        /// Every key figure becomes Utility.ScalarMultiply(value, x).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable MultiplyAllKeyFiguresWithScalar(MatrixTable tbl, double x)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarMultiply);
        }

        /// <summary>
        /// Operator form of MultiplyAllKeyFiguresWithScalar, with the table on the left.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable operator *(MatrixTable tbl, double x)
        {
            return MultiplyAllKeyFiguresWithScalar(tbl, x);
        }

        /// <summary>
        /// Every key figure becomes Utility.ScalarDivide(value, x); x = 0 reaches ScalarDivide
        /// unchecked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable DivideAllKeyFiguresByScalar(MatrixTable tbl, double x)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarDivide);
        }

        /// <summary>
        /// Operator form of DivideAllKeyFiguresByScalar, with the table on the left.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable operator /(MatrixTable tbl, double x)
        {
            return DivideAllKeyFiguresByScalar(tbl, x);
        }



        /// <summary>
        /// Both names are required here. OutputKeyFig may be an existing key figure, which is
        /// overwritten, or a new name, which is registered and inserted as a 0.0 column before
        /// Utility.ScalarAdd(input value, x) fills it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AddScalarToSelectedKeyFigure(MatrixTable tbl, double x, string InputKeyFig, string OutputKeyFig)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarAdd,
                                        InputKeyFig, OutputKeyFig);
        }

        /// <summary>
        /// Writes Utility.ScalarSubtract(InputKeyFig value, x) into OutputKeyFig in each row;
        /// passing the same name for both overwrites the input column in the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable SubtractScalarFromSelectedKeyFigure(MatrixTable tbl, double x, string InputKeyFig, string OutputKeyFig)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarSubtract,
                                        InputKeyFig, OutputKeyFig);
        }

        /// <summary>
        /// Writes Utility.ScalarMultiply(InputKeyFig value, x) into OutputKeyFig in each row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable MultiplySelectedKeyFigureByScalar(MatrixTable tbl, double x, string InputKeyFig, string OutputKeyFig)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarMultiply,
                                        InputKeyFig, OutputKeyFig);
        }

        /// <summary>
        /// Writes Utility.ScalarDivide(InputKeyFig value, x) into OutputKeyFig in each row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable DivideSelectedKeyFigureByScalar(MatrixTable tbl, double x, string InputKeyFig, string OutputKeyFig)
        {
            return tbl.UnaryOperationOnKeyFigures(x,
                                        (TwoScalarArgumentFunc<double>)Utility.ScalarDivide,
                                        InputKeyFig, OutputKeyFig);
        }




        /// <summary>
        /// One-argument transform with extra arguments: each processed value becomes MyFunc(value,
        /// OtherParameters), either for every key figure or from InputKeyFig into OutputKeyFig,
        /// under the same both-or-neither rule for the names.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable TransformKeyFigures(SingleScalarArgumentFunc_OP<double> MyFunc,
                        string InputKeyFig, string OutputKeyFig, params object[] OtherParameters)
        {
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                // An empty table is rejected here; the catch adds the transform prefix to this
                // message.
                if (IsEmpty) throw new Exception("TransformKeyKeyFigures not defined for empty tables");
                if (InputKeyFig != null || OutputKeyFig != null)
                {
                    if (InputKeyFig == null || OutputKeyFig == null)
                        throw new Exception("if any of InputKeyFig or OutputKeyFig are not null then both should be non-null");
                }
                if (InputKeyFig != null)
                {
                    if (TextVector.IfValueFoundInSet(InputKeyFig, KeyFigureFields, "input keyfig, # of occurrences") == false)
                        throw new Exception("Input key figure not found in table");
                    // Registering the output name changes this table's metaData even if the
                    // transform later throws.
                    this.metaData.AddFieldIfNew(OutputKeyFig, FieldType.KeyFigure);
                    if (metaData.GetFieldType(OutputKeyFig) != FieldType.KeyFigure)
                        throw new Exception("Output key figure name " + OutputKeyFig + " could not be identified as a keyfigure");
                }

                MatrixTable result = new MatrixTable(this);
                MatrixTable mat = this;
                TextVector keyfigs = mat.KeyFigureFields;
                if (InputKeyFig == null)
                {
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        for (int kf = 0; kf < keyfigs.nLength; ++kf)
                        {
                            // The same OtherParameters array is passed to every call, so MyFunc
                            // sees identical extra arguments for every row and key figure.
                            keyfigval = MyFunc(mat.GetKeyFigValue(keyfigs[kf], row), OtherParameters);
                            result.SetKeyFigValue(keyfigs[kf], row, keyfigval);
                        }
                    }
                }
                if (InputKeyFig != null)
                {
                    if (result.IfFieldExists(OutputKeyFig) == false)
                    {
                        // As in the scalar workers, a missing output column makes result a new
                        // table built from mat with the column filled with 0.0.
                        result = mat.InsertNewColumn(OutputKeyFig, 0.0);
                    }
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        keyfigval = MyFunc(mat.GetKeyFigValue(InputKeyFig, row), OtherParameters);
                        result.SetKeyFigValue(OutputKeyFig, row, keyfigval);
                    }
                }
                return result;

            }
            catch (Exception ex)
            {
                throw new Exception("Failure in unary keyfig transform: " + ex.Message);
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }
        }

        /// <summary>
        /// Static entry point; a null tbl throws NullReferenceException at the instance call,
        /// before any wait is taken.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable TransformKeyFigures(MatrixTable tbl, SingleScalarArgumentFunc_OP<double> MyFunc,
                                            string InputKeyFig, string OutputKeyFig, params object[] OtherParameters)
        {
            return tbl.TransformKeyFigures(MyFunc, InputKeyFig, OutputKeyFig, OtherParameters);
        }


        /// <summary>
        /// One-argument transform without extra arguments; both names default to null, so calling
        /// it with only MyFunc transforms every key figure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable TransformKeyFigures(SingleScalarArgumentFunc<double> MyFunc,
                        string InputKeyFig = null, string OutputKeyFig = null)
        {
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                if (IsEmpty) throw new Exception("TransformKeyKeyFigures not defined for empty tables");
                if (InputKeyFig != null || OutputKeyFig != null)
                {
                    if (InputKeyFig == null || OutputKeyFig == null)
                        throw new Exception("if any of InputKeyFig or OutputKeyFig are not null then both should be non-null");
                }
                if (InputKeyFig != null)
                {
                    if (TextVector.IfValueFoundInSet(InputKeyFig, KeyFigureFields, "input keyfig, # of occurrences") == false)
                        throw new Exception("Input key figure not found in table");
                    this.metaData.AddFieldIfNew(OutputKeyFig, FieldType.KeyFigure);
                    if (metaData.GetFieldType(OutputKeyFig) != FieldType.KeyFigure)
                        throw new Exception("Output key figure name " + OutputKeyFig + " could not be identified as a keyfigure");
                }

                MatrixTable result = new MatrixTable(this);
                MatrixTable mat = this;
                TextVector keyfigs = mat.KeyFigureFields;
                // Example: with both names null, a row holding Qty = 3 and Price = 5 gets
                // MyFunc(3) and MyFunc(5) in result.
                if (InputKeyFig == null)
                {
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        for (int kf = 0; kf < keyfigs.nLength; ++kf)
                        {
                            keyfigval = MyFunc(mat.GetKeyFigValue(keyfigs[kf], row));
                            result.SetKeyFigValue(keyfigs[kf], row, keyfigval);
                        }
                    }
                }
                if (InputKeyFig != null)
                {
                    if (result.IfFieldExists(OutputKeyFig) == false)
                    {
                        result = mat.InsertNewColumn(OutputKeyFig, 0.0);
                    }
                    double keyfigval;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        // Each output value depends only on the input value in the same row of
                        // mat.
                        keyfigval = MyFunc(mat.GetKeyFigValue(InputKeyFig, row));
                        result.SetKeyFigValue(OutputKeyFig, row, keyfigval);
                    }
                }
                return result;

            }
            catch (Exception ex)
            {
                throw new Exception("Failure in unary keyfig transform: " + ex.Message);
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }
        }

        /// <summary>
        /// Static entry point with optional names; it forwards to the instance overload taking
        /// SingleScalarArgumentFunc&lt;double&gt;.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable TransformKeyFigures(MatrixTable tbl, SingleScalarArgumentFunc<double> MyFunc,
                                    string InputKeyFig = null, string OutputKeyFig = null)
        {
            return tbl.TransformKeyFigures(MyFunc, InputKeyFig, OutputKeyFig);
        }


        //*********************************************************************************
        // functionals with function arguments to manipulate the rows of a matrix
        //*********************************************************************************

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable TransformRows(TransformRowFunc MyFunc)
        {
            // Builds a new table with this table's tableFields and appends MyFunc(row) for each
            // row in order. Every returned row must pass IfIdenticalFields against its source row,
            // or the whole call fails and no partial table is returned.
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                MatrixTable mat = this;
                // An empty table yields new MatrixTable(), while a non-empty table with zero rows
                // yields a table that keeps its fields; the code treats these as separate cases.
                if (mat == null || mat.IsEmpty) return new MatrixTable();
                if (mat.RowCount == 0)
                {
                    return new MatrixTable(mat.tableFields);
                }
                else
                {
                    MatrixTable result = new MatrixTable(mat.tableFields);
                    TableRow tblrow, newtblrow;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        tblrow = mat.GetTableRow(row);
                        // MyFunc must return a row with the same fields as its input; values may
                        // change, but the field layout may not.
                        newtblrow = MyFunc(tblrow);
                        if (tblrow.IfIdenticalFields(newtblrow, false) == false)
                        {
                            throw new Exception("Invalid transform with different TableFields");
                        }
                        // AddRowToTable returns the table kept for the next row, so rows appear in
                        // the result in source order.
                        result = result.AddRowToTable(newtblrow);
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failure in TransformRows operation: " + ex.Message);
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }

        }


        /// <summary>
        /// Static entry point; a null tbl throws at the instance call, before any wait is taken.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable TransformRows(MatrixTable tbl, TransformRowFunc MyFunc)
        {
            return tbl.TransformRows(MyFunc);
        }


        /// <summary>
        /// Same row-by-row rebuild, but OtherParameters goes to every MyFunc call alongside the
        /// row.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable TransformRows(TransformRowFunc_OP MyFunc, params object[] OtherParameters)
        {
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                MatrixTable mat = this;
                if (mat == null || mat.IsEmpty) return new MatrixTable();
                if (mat.RowCount == 0)
                {
                    return new MatrixTable(mat.tableFields);
                }
                else
                {
                    MatrixTable result = new MatrixTable(mat.tableFields);
                    TableRow tblrow, newtblrow;
                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        tblrow = mat.GetTableRow(row);
                        newtblrow = MyFunc(tblrow, OtherParameters);
                        if (tblrow.IfIdenticalFields(newtblrow, false) == false)
                        {
                            throw new Exception("Invalid transform with different TableFields");
                        }
                        result = result.AddRowToTable(newtblrow);
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failure in TransformRows operation: " + ex.Message);
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }
        }

        /// <summary>
        /// Static entry point forwarding the parameters array unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable TransformRows(MatrixTable tbl, TransformRowFunc_OP MyFunc, params object[] OtherParameters)
        {
            return tbl.TransformRows(MyFunc, OtherParameters);
        }


        /// <summary>
        /// Copies each row's text attributes, numeric attributes and key figures into three
        /// name-keyed dictionaries, lets MyFunc edit them by ref, writes the values back into the
        /// row, and appends that row to a new table with the same tableFields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable TransformRowsDic(TransformRowFuncDic MyFunc)
        {
            String myMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(myMethodName);
            try
            {
                MatrixTable mat = this;
                if (mat == null || mat.IsEmpty) return new MatrixTable();
                if (mat.RowCount == 0)
                {
                    return new MatrixTable(mat.tableFields);
                }
                else
                {
                    MatrixTable result = new MatrixTable(mat.tableFields);
                    TableRow tblrow;
                    // The three field-name lists are read once from tableFields and drive both the
                    // copy into the dictionaries and the copy back.
                    TextVector txt_attrib = mat.tableFields.TextAttributes, num_attrib = mat.tableFields.NumAttributes,
                                key_fig = mat.tableFields.KeyFigures;

                    // The dictionaries are created once and reused for every row. Each row
                    // overwrites every table field key before MyFunc runs; keys that MyFunc adds
                    // carry over to later rows but are never written back.
                    Dictionary<String, String> dic_txt_attrib = new Dictionary<String, String>();
                    Dictionary<String, int> dic_num_attrib = new Dictionary<String, int>();
                    Dictionary<String, double> dic_key_fig = new Dictionary<String, double>();

                    for (int row = 0; row < mat.RowCount; ++row)
                    {
                        tblrow = mat.GetTableRow(row);

                        for (int i = 0; i < txt_attrib.nLength; ++i)
                            dic_txt_attrib[txt_attrib[i]] = tblrow.GetTextAttrib(txt_attrib[i]);
                        for (int i = 0; i < num_attrib.nLength; ++i)
                            dic_num_attrib[num_attrib[i]] = tblrow.GetNumAttrib(num_attrib[i]);
                        for (int i = 0; i < key_fig.nLength; ++i)
                            dic_key_fig[key_fig[i]] = tblrow.GetKeyFigure(key_fig[i]);

                        try
                        {
                            // Because the dictionaries are passed by ref, MyFunc may replace them.
                            // The copy back then reads the replacement, and every table field name
                            // must still be present, or the indexer throws KeyNotFoundException.
                            MyFunc(ref dic_txt_attrib, ref dic_num_attrib, ref dic_key_fig);
                        }
                        catch (Exception ex)
                        {
                            // This message is wrapped again by the outer catch, so a MyFunc
                            // failure reads "Failure in TransformRowsDic operation: MyFunc use
                            // within TransformRowsDic failed: " followed by the original message.
                            throw new Exception("MyFunc use within TransformRowsDic failed: " + ex.Message);
                        }

                        // Values are written back into tblrow, the object returned by GetTableRow,
                        // field by field in the same order they were copied out.
                        for (int i = 0; i < txt_attrib.nLength; ++i)
                            tblrow.SetTextAttrib(txt_attrib[i], dic_txt_attrib[txt_attrib[i]]);
                        for (int i = 0; i < num_attrib.nLength; ++i)
                            tblrow.SetNumAttrib(num_attrib[i], dic_num_attrib[num_attrib[i]]);
                        for (int i = 0; i < key_fig.nLength; ++i)
                            tblrow.SetKeyFigure(key_fig[i], dic_key_fig[key_fig[i]]);

                        // The edited row is appended, and the returned table replaces result for
                        // the next iteration.
                        result = result.AddRowToTable(tblrow);
                    }
                    return result;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failure in TransformRowsDic operation: " + ex.Message);
            }
            finally
            {
                // Runs on return and on throw, releasing the wait keyed by this method's name.
                HelpCalcs.Release_SemaTableFunc(myMethodName);
            }
        }

    }
}
