/*
 * Combines two tables that share one metadata instance by matching rows on their common attribute
 * fields, and filters or resamples a table by a date attribute. CombineTables_sec does the
 * matching work and reports which result rows and which reference rows took part in a match; the
 * public CombineTables variants choose the default values, duplicate handling and row selection on
 * top of it. The date filters and the monthly and quarterly samplers check the date field first,
 * then hand the date column to DateFunctions helpers. Those helpers return row positions or target
 * dates, and the table is rebuilt from them. Each filter and sampler holds a per-method-name
 * semaphore from HelpCalcs and releases it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NorviMex
    {
    public sealed partial class MatrixTable
        {
        /// <summary>
        /// Passes an empty default dictionary, so key figures added from tbl2 default to whatever
        /// CombineKeyFigures_sec assigns. Only the result rows listed in MatchedRowsTbl1 are
        /// returned, so rows of tbl1 without a match are left out.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable CombineKeyFigures(MatrixTable tbl1, MatrixTable tbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
            {
            // Kept empty on purpose; no per-field defaults are supplied on this path.
            Dictionary<string, double> DefaultKeyFigValues = new Dictionary<string, double>();

            NumVector MatchedRowsTbl1, MatchedRowsTbl2;
            MatrixTable tbl = CombineKeyFigures_sec(tbl1, tbl2, DefaultKeyFigValues, out MatchedRowsTbl1, out MatchedRowsTbl2, JokerMatchesAllvalues, TextJoker, NumJoker);

            // MatchedRowsTbl2 is produced but not used by this wrapper.
            return tbl.SelectRows(MatchedRowsTbl1);
            }

        /// <summary>
        /// Left-joins tbl1 (master) with tbl2 (reference). Every master row appears at least once.
        /// A master row with several reference matches appears once per match, unless
        /// CombineFirstMatchedRowOfTbl2Only keeps only the first. Unmatched master rows keep the
        /// per-field defaults. MatchedRowsTbl1 holds result-row positions that came from a match.
        /// MatchedRowsTbl2 holds the distinct tbl2 rows that were used.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombineTables_sec(MatrixTable tbl1, MatrixTable tbl2, Dictionary<string, string> DefaultTextAttribValues, Dictionary<string, int> DefaultNumAttribValues, Dictionary<string, double> DefaultKeyFigValues, out NumVector MatchedRowsTbl1, out NumVector MatchedRowsTbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0, bool CombineFirstMatchedRowOfTbl2Only = false)
            {
            // Any failure below, including the argument checks, is rethrown as a plain Exception
            // that carries only the prefixed message of the cause.
            try
                {
                // checks
                if (tbl1 == null || tbl1.IsEmpty || tbl1.RowCount == 0)
                    throw new Exception("Master table is not allowed to be empty");
                if (tbl2 == null || tbl2.IsEmpty || tbl2.RowCount == 0)
                    throw new Exception("Reference table is not allowed to be empty");
                // Reference equality: two separately built but identical metadata objects are
                // still rejected.
                if (tbl1.metaData != tbl2.metaData)
                    throw new Exception("Table field re-name not yet implemented. Tables must have the same metadata instance.");

                // extract meta data
                TextVector TA_1 = tbl1.textAttribFields;
                TextVector TA_2 = tbl2.textAttribFields;
                TextVector NA_1 = tbl1.NumAttributeFields;
                TextVector NA_2 = tbl2.NumAttributeFields;
                TextVector KF_1 = tbl1.keyFigFields;
                TextVector KF_2 = tbl2.keyFigFields;

                // there should be no overlap between key figures of the two tables
                TextVector overlap = TextVector.Intersection(KF_1, KF_2);
                // A key figure present in both tables would have no single column to land in, so
                // overlap is refused.
                if (!overlap.IsEmpty)
                    throw new Exception("Tables may not have overlapping key figure fields.");

                // determine the fields for matching
                TextVector MatchTAFields = TextVector.Intersection(TA_1, TA_2);
                TextVector MatchNAFields = TextVector.Intersection(NA_1, NA_2);
                
                // At least one shared text or numeric attribute is needed to form a match key.
                if((MatchTAFields.IsEmpty) && (MatchNAFields.IsEmpty))
                    throw new Exception("The tables have no matching attribute fields.");

                // which fields should we keep:
                TextVector DropTAFields2 = TextVector.SetDifference(TA_2, MatchTAFields);
                TextVector DropNAFields2 = TextVector.SetDifference(NA_2, MatchNAFields);
                // All reference key figures are kept; the overlap check above guarantees they are
                // new to the master.
                TextVector KeepKF_2 = KF_2;

                // matching                
                List<Int32>[] FoundMatches1, FoundMatches2;
                TextVector MatchFields = TextVector.Append(MatchTAFields, MatchNAFields);
                // Only the match columns of tbl2 are passed. FoundMatches2[ii] is then read as the
                // list of tbl2 row indices matching master row ii, with joker values handled
                // according to JokerMatchesAllvalues, TextJoker and NumJoker.
                tbl1.AttributeMatchToTable(tbl2.SelectColumns(MatchFields), out FoundMatches1, out FoundMatches2, JokerMatchesAllvalues, TextJoker, NumJoker);

                // create the resulting table
                MatrixTable tbl1v4; // hard-wired to master = table1
                // Working copy of the master. Columns are added to this copy, and tbl1 itself is
                // not changed by the inserts below.
                tbl1v4 = new MatrixTable(tbl1); // parameterized = clone of master = tbl1
                MatrixTable reftbl2 = tbl2; // reference = tbl2
                double default_value;
                // Each new key-figure column starts at its dictionary default or 0. This default
                // is what unmatched master rows keep.
                for (int j = 0; j < KeepKF_2.nLength; j++)
                    {
                    if (DefaultKeyFigValues != null && DefaultKeyFigValues.ContainsKey(KeepKF_2[j]))
                        default_value = DefaultKeyFigValues[KeepKF_2[j]];
                    else
                        default_value = 0;
                    tbl1v4 = tbl1v4.InsertNewColumn(KeepKF_2[j], default_value);
                    }
                int default_int;
                // New numeric attribute columns default to the dictionary value or 0.
                for (int j = 0; j < DropNAFields2.nLength; j++)
                    {
                    if (DefaultNumAttribValues != null && DefaultNumAttribValues.ContainsKey(DropNAFields2[j]))
                        default_int = DefaultNumAttribValues[DropNAFields2[j]];
                    else
                        default_int = 0;
                    tbl1v4 = tbl1v4.InsertNewColumn(DropNAFields2[j], default_int);
                    }
                string default_string;
                // New text attribute columns default to the dictionary value or the empty string.
                for (int j = 0; j < DropTAFields2.nLength; j++)
                    {
                    if (DefaultTextAttribValues != null && DefaultTextAttribValues.ContainsKey(DropTAFields2[j]))
                        default_string = DefaultTextAttribValues[DropTAFields2[j]];
                    else
                        default_string = "";
                    tbl1v4 = tbl1v4.InsertNewColumn(DropTAFields2[j], default_string);
                    }


                List<Int32> MatchedRows1 = new List<Int32>();
                List<Int32> MatchedRows2 = new List<Int32>();

                double val;
                string val2;
                int val3;
                // The result starts empty but with the widened field layout, so rows cloned from
                // tbl1v4 fit it.
                MatrixTable NewTable = CreateEmptyTable(tbl1v4.tableFields);

                // counter tracks the position of the next row in NewTable. It advances for
                // unmatched rows too, so MatchedRowsTbl1 records real result positions rather than
                // master positions.
                int counter = 0;
                // Example: master rows 0, 1 and 2. Row 0 matches tbl2 rows 4 and 7, row 1 matches
                // nothing, and row 2 matches row 4. The result rows are 0 and 1 (from row 0), 2
                // (row 1 with defaults) and 3 (row 2). MatchedRows1 becomes 0, 1, 3, and
                // MatchedRows2 becomes 4, 7, 4 before Unique.
                for (int ii = 0; ii < tbl1v4.RowCount; ii++)
                    {
                    TableRow row1 = tbl1v4.GetTableRow(ii);
                    // No match: the row keeps the defaults inserted above. Its position is
                    // deliberately not added to MatchedRows1.
                    if (FoundMatches2[ii].Count < 1)
                        {
                        // use tbl1 and add defaults
                        NewTable = NewTable.AddRowToTable(row1);
                        counter++;
                        }
                    else
                        {
                        // With the first-match flag, master row 0 in the example above yields one
                        // row filled from tbl2 row 4 only.
                        int MatchCount;
                        // is this a duplicating matching which just uses the first match of table 2?
                        if (CombineFirstMatchedRowOfTbl2Only)
                            MatchCount = 1; // dont create any duplicates as in the else block
                        else
                            MatchCount = FoundMatches2[ii].Count;  // if we have multiple matches in tbl2 we create multiple combined rows in the resulting table

                        // loop over all multiple matches (including fuzzy matches)
                        for(int lfm = 0; lfm != MatchCount; lfm++) 
                            {
                            // Reference rows can repeat here across master rows; Unique later
                            // collapses them.
                            MatchedRows2.Add(FoundMatches2[ii][lfm]); // so each row in tbl2 is added

                            // use tbl1 and add key figs from tbl2 if needed                     
                            TableRow NewRow2 = TableRow.CloneTableRow(row1);
                            for (int jj = 0; jj < KeepKF_2.nLength; jj++)
                                {
                                // Values are read from the unwidened tbl2 at the matched row
                                // index, one column per added field.
                                val = reftbl2.GetKeyFigValue(KeepKF_2[jj], FoundMatches2[ii][lfm]);
                                NewRow2.SetKeyFigure(KeepKF_2[jj], val);
                                }
                            for (int jj = 0; jj < DropTAFields2.nLength; jj++)
                                {
                                val2 = reftbl2.GetTextAttribValue(DropTAFields2[jj], FoundMatches2[ii][lfm]);
                                NewRow2.SetTextAttrib(DropTAFields2[jj], val2);
                                }
                            for (int jj = 0; jj < DropNAFields2.nLength; jj++)
                                {
                                val3 = reftbl2.GetNumAttribValue(DropNAFields2[jj], FoundMatches2[ii][lfm]);
                                NewRow2.SetNumAttrib(DropNAFields2[jj], val3);
                                }
                            
                            NewTable = NewTable.AddRowToTable(NewRow2);

                            // The position recorded is the one this row takes in NewTable, which
                            // is the current counter value.
                            MatchedRows1.Add(counter);
                            counter++;
                            }
                        }
                    }
                MatchedRowsTbl1 = new NumVector(MatchedRows1.ToArray());
                // Only distinct reference rows are reported, so its length can be smaller than the
                // number of combined rows.
                MatchedRowsTbl2 = NumVector.Unique(new NumVector(MatchedRows2.ToArray()));

                return NewTable;
                }
            catch (Exception e)
                {
                // The original exception type and stack trace are not kept; only the message text
                // is passed on.
                throw new Exception("Combination of DALSATO-tables failed. Cause: " + e.Message);
                }
            }

        /// <summary>
        /// Runs the full left join with the given defaults and returns every master row, matched or
        /// not. All matches of a master row are kept, because the first-match flag is not passed.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable CombineTables(MatrixTable tbl1, MatrixTable tbl2, Dictionary<string, string> DefaultTextAttribValues, Dictionary<string, int> DefaultNumAttribValues, Dictionary<string, double> DefaultKeyFigValues, out NumVector MatchedRowsTbl1, out NumVector MatchedRowsTbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
            {
            return CombineTables_sec(tbl1, tbl2, DefaultTextAttribValues, DefaultNumAttribValues, DefaultKeyFigValues, out MatchedRowsTbl1, out MatchedRowsTbl2, JokerMatchesAllvalues, TextJoker, NumJoker);
            }

        /// <summary>
        /// As above; with ThrowErrorOnDuplicateKeys a tbl1 row that matches more than one tbl2 row
        /// throws. A NewAttribName adds an integer attribute of that name, registered in the
        /// metadata, holding NewAttribValue in every row.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable CombineTables(MatrixTable tbl1, MatrixTable tbl2, Dictionary<string, string> DefaultTextAttribValues, Dictionary<string, int> DefaultNumAttribValues, Dictionary<string, double> DefaultKeyFigValues, out NumVector MatchedRowsTbl1, out NumVector MatchedRowsTbl2, bool ThrowErrorOnDuplicateKeys, string NewAttribName, int NewAttribValue, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
            {
            // Same left join as the overload above, then the optional checks and the extra column.
            MatrixTable tbl = CombineTables_sec(tbl1, tbl2, DefaultTextAttribValues, DefaultNumAttribValues, DefaultKeyFigValues, out MatchedRowsTbl1, out MatchedRowsTbl2, JokerMatchesAllvalues, TextJoker, NumJoker);
            // Every tbl1 row gives one result row unless it matched several tbl2 rows.
            if (ThrowErrorOnDuplicateKeys && tbl.RowCount > tbl1.RowCount)
                throw new Exception("Combination of tables failed. Cause: the reference table has duplicate keys.");
            // An empty or null name means no extra column is added.
            if (NewAttribName != null && NewAttribName != "")
                {
                // The field is registered in the result's metadata as an integer attribute before
                // the column is inserted with the constant value.
                tbl.metaData.AddFieldIfNew(NewAttribName, FieldType.IntegerAttribute);
                tbl = tbl.InsertNewColumn(NewAttribName, NewAttribValue);
                }
            return tbl;
            }

        /// <summary>
        /// Inner-join form: empty default dictionaries, all matches kept, and only result rows that
        /// came from a match are returned through SelectRows(m1).
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable CombineTables(MatrixTable tbl1, MatrixTable tbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
            {
            NumVector m1, m2;
            // Empty dictionaries make the added columns start at 0 or the empty string. This has
            // no effect on the returned rows, because unmatched rows are filtered out.
            Dictionary<string, string> sttr = new Dictionary<string, string>();
            Dictionary<string, int> stinr = new Dictionary<string, int>();
            Dictionary<string, double> stfd = new Dictionary<string, double>();

            MatrixTable tbl = CombineTables_sec(tbl1, tbl2, sttr, stinr, stfd, out m1, out m2, JokerMatchesAllvalues, TextJoker, NumJoker);

            return tbl.SelectRows(m1);
            }

        /// <summary>
        /// Like the inner-join CombineTables, but each master row pairs with at most its first
        /// reference match. The result therefore has at most as many rows as tbl1.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable CombineTablesFirstMatch(MatrixTable tbl1, MatrixTable tbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
            {
            NumVector m1, m2;
            Dictionary<string, string> sttr = new Dictionary<string, string>();
            Dictionary<string, int> stinr = new Dictionary<string, int>();
            Dictionary<string, double> stfd = new Dictionary<string, double>();

            // The trailing true sets CombineFirstMatchedRowOfTbl2Only.
            MatrixTable tbl = CombineTables_sec(tbl1, tbl2, sttr, stinr, stfd, out m1, out m2, JokerMatchesAllvalues, TextJoker, NumJoker, true);

            return tbl.SelectRows(m1);
            }

        /// <summary>
        /// Keeps the rows whose date attribute FilterDateRange_sec puts within
        /// FirstDayOfRange..LastDayOfRange, or the other rows when ExcludeDateRange is set. Field
        /// checks run before the semaphore is taken, so they throw unwrapped and need no release.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal MatrixTable DateRangeFilter(string DateField, int FirstDayOfRange, int LastDayOfRange, bool ExcludeDateRange = false)
            {
            if (DateField == null || DateField == "")
                throw new Exception("DateField name must not be empty");

            // check the existence and the type of the date field
            if (!(this.IfFieldExists(DateField)))
                throw new Exception("The date attribute '" + DateField + "' that you are looking for does not exists in the table");

            MetaData meta = this.metaData;
            // The field must be declared as a DateAttribute in the metadata. Being numeric is not
            // enough.
            if (meta.GetFieldType(DateField) != FieldType.DateAttribute)
                throw new Exception("The numeric field '" + DateField + "' must be of type: DateAttribute");


            // A table with fields but no rows returns an empty table with the same fields, without
            // taking the semaphore.
            if (this.RowCount == 0)
                return MatrixTable.CreateEmptyTable(tableFields);

            string methodname = MethodBase.GetCurrentMethod().Name;  // use this for SEMA
            // Calls with the same method name wait on each other. Every return or throw past this
            // point goes through the finally block that releases it.
            HelpCalcs.Wait_SemaTableFunc(methodname);

            try
                {
                NumVector NumMat = this.GetColumnNumericAttribute(DateField);

                // The helper returns the row positions of the in-range dates. These positions are
                // used directly as row indices, because the date column keeps the table's row
                // order.
                NumVector indices = DateFunctions.FilterDateRange_sec(NumMat, FirstDayOfRange, LastDayOfRange);

                // Exclusion removes the in-range positions from a sequence starting at 0 with step
                // 1, sized by the date column, so the remaining positions are the out-of-range
                // rows.
                if (ExcludeDateRange)
                    indices = NumVector.SetDifference(NumVector.CreateSequenceVector(0, 1, NumMat.nLength), indices);

                return MatrixTable.SelectRows(this, indices);
                }
            catch (Exception e)
                {
                // Errors from the helpers and the row selection come out with this prefix.
                throw new Exception("Filter on dates failed. Cause: " + e.Message);
                }
            finally
                {
                HelpCalcs.Release_SemaTableFunc(methodname); // use this for SEMA
                }
            }

        /// <summary>
        /// Rejects a null or empty table before delegating; the instance method's own checks then
        /// apply.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable DateRangeFilter(MatrixTable Tbl, string DateField, int FirstDayOfRange, int LastDayOfRange, bool ExcludeDateRange = false)
            {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Cannot perform a DateRangeFilter() on an empty table");
            return Tbl.DateRangeFilter(DateField, FirstDayOfRange, LastDayOfRange, ExcludeDateRange);
            }


        /// <summary>
        /// Keeps the rows whose dates pass FilterDatesMonthly_sec for the range with the allowed
        /// month days and weekdays. Here the semaphore is taken before the checks, so a bad field
        /// name is also wrapped as "Filter on dates failed".
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal MatrixTable FilterDatesMonthly(string DateField, int FirstDayOfRange, int LastDayOfRange, NumVector AllowMonthDays, NumVector AllowWeekDays)
            {
            string methodname = MethodBase.GetCurrentMethod().Name;  // use this for SEMA
            HelpCalcs.Wait_SemaTableFunc(methodname);

            try
                {
                if (DateField == null || DateField == "")
                    throw new Exception("DateField name must not be empty");

                // check the existence and the type of the date field
                if (!(this.IfFieldExists(DateField)))
                    throw new Exception("The date attribute '" + DateField + "' that you are looking for does not exists in the table");

                MetaData meta = this.metaData;
                if (meta.GetFieldType(DateField) != FieldType.DateAttribute)
                    throw new Exception("The numeric field '" + DateField + "' must be of type: DateAttribute");


                // The date column is passed as is; the returned row positions select the kept rows
                // in order.
                NumVector indices = DateFunctions.FilterDatesMonthly_sec(this.GetColumnNumericAttribute(DateField), FirstDayOfRange, LastDayOfRange, AllowMonthDays, AllowWeekDays);

                // Unlike DateRangeFilter, there is no separate shortcut for a table without rows.
                return this.SelectRows(indices);
                }
            catch (Exception e)
                {
                throw new Exception("Filter on dates failed. Cause: " + e.Message);
                }
            finally
                {
                HelpCalcs.Release_SemaTableFunc(methodname); // use this for SEMA
                }
            }


        /// <summary>
        /// Null or empty tables are refused here before the instance filter runs.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable FilterDatesMonthly(MatrixTable Tbl, string DateField, int FirstDayOfRange, int LastDayOfRange, NumVector AllowMonthDays, NumVector AllowWeekDays)
            {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Cannot perform a FilterDatesMonthly() on an empty table");
            return Tbl.FilterDatesMonthly(DateField, FirstDayOfRange, LastDayOfRange, AllowMonthDays, AllowWeekDays);
            }


        /// <summary>
        /// Quarterly counterpart of FilterDatesMonthly, with the same checks inside the semaphore
        /// and the same wrapping of errors. Allowed quarter days replace the allowed month days.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal MatrixTable FilterDatesQuarterly(string DateField, int FirstDayOfRange, int LastDayOfRange, NumVector AllowQuarterDays, NumVector AllowWeekDays)
            {
            string methodname = MethodBase.GetCurrentMethod().Name;  // use this for SEMA
            HelpCalcs.Wait_SemaTableFunc(methodname);

            try
                {
                if (DateField == null || DateField == "")
                    throw new Exception("DateField name must not be empty");

                // check the existence and the type of the date field
                if (!(this.IfFieldExists(DateField)))
                    throw new Exception("The date attribute '" + DateField + "' that you are looking for does not exists in the table");

                MetaData meta = this.metaData;
                if (meta.GetFieldType(DateField) != FieldType.DateAttribute)
                    throw new Exception("The numeric field '" + DateField + "' must be of type: DateAttribute");


                // FilterDatesQuarterly_sec picks the row positions; this method only validates and
                // selects.
                NumVector indices = DateFunctions.FilterDatesQuarterly_sec(this.GetColumnNumericAttribute(DateField), FirstDayOfRange, LastDayOfRange, AllowQuarterDays, AllowWeekDays);

                return this.SelectRows(indices);
                }
            catch (Exception e)
                {
                throw new Exception("Filter on dates failed. Cause: " + e.Message);
                }
            finally
                {
                HelpCalcs.Release_SemaTableFunc(methodname); // use this for SEMA
                }
            }


        /// <summary>
        /// Guards against a null or empty table, then delegates.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable FilterDatesQuarterly(MatrixTable Tbl, string DateField, int FirstDayOfRange, int LastDayOfRange, NumVector AllowQuarterDays, NumVector AllowWeekDays)
            {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Cannot perform a FilterDatesQuarterly() on an empty table");
            return Tbl.FilterDatesQuarterly(DateField, FirstDayOfRange, LastDayOfRange, AllowQuarterDays, AllowWeekDays);
            }


        /// <summary>
        /// Builds a new table in which each group of rows, split off by the attributes other than
        /// the source date, is sampled at generated monthly target dates. Each output row carries
        /// the target date, the sampled source date, the sampled key figures and the group's
        /// attribute values. The target field must not exist yet in the table but is registered in
        /// the shared metadata.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal MatrixTable SampleDatesMonthly_A(string SourceDateField, string TargetDateField,
                         int FirstDayOfRange, int LastDayOfRange,
                         SearchLogic search_logic, int MaxDistance,
                         NumVector AllowMonthDays, NumVector AllowWeekDays,
                         PeriodCondition PeriodCond = PeriodCondition.None)
            {
            // first checks
            if (SourceDateField == null || SourceDateField == "")
                throw new Exception("Source DateField name must not be empty");
            if (TargetDateField == null || TargetDateField == "")
                throw new Exception("Target DateField name must not be empty");

            // check the existence and the type of the date field
            if (!(this.IfFieldExists(SourceDateField)))
                throw new Exception("The source date attribute '" + SourceDateField + "' that you are looking for does not exists in the table");
            // The target must be a new column in this table, even if the metadata already knows
            // the name.
            if (this.IfFieldExists(TargetDateField))
                throw new Exception("The target date attribute '" + TargetDateField + "' already exists in the table");

            MetaData meta = this.metaData;
            if (meta.GetFieldType(SourceDateField) != FieldType.DateAttribute)
                throw new Exception("The numeric field '" + SourceDateField + "' must be of type: DateAttribute");
            // This registration happens before sampling, so the metadata keeps the target field
            // even if a later step throws. The type check after it rejects a name already
            // registered with another type.
            meta.AddFieldIfNew(TargetDateField, FieldType.DateAttribute);
            if (meta.GetFieldType(TargetDateField) != FieldType.DateAttribute)
                throw new Exception("The numeric field '" + TargetDateField + "' must be of type: DateAttribute");

            // check the sufficient nr of columns
            if ((this.TextAttributeFields.nLength + this.NumAttributeFields.nLength) < 2)
                throw new Exception("The table must contain at least two columns for SampleDatesMonthly()");


            string methodname = MethodBase.GetCurrentMethod().Name;  // use this for SEMA
            // Validation above runs outside the semaphore; from here the finally block guarantees
            // release.
            HelpCalcs.Wait_SemaTableFunc(methodname);

            //
            // Do the main job
            //
            try
                {
                // Generate sampling dates
                NumVector TargetDates;    // will be returned by the function
                NumMatrix m;              // will be returned by the function

                // Target dates depend only on the range and the allow lists, so they are computed
                // once and shared by all groups.
                DateFunctions.GenerateMonthlySampleDates(FirstDayOfRange, LastDayOfRange, AllowMonthDays, AllowWeekDays, out TargetDates);
                if (TargetDates == null || TargetDates.IsEmpty)
                    throw new Exception("Some parameter must have been wrong to calculate target dates. Please check allow_sequence and allow_weekdays.");

                // split table into sub-tables
                MatrixTable t, orig_tbl = this;
                // nf lists the columns that vary inside a group: the source date and all key
                // figures. The remaining columns define the groups.
                TableFields nf = TableFields.CreateEmptyTableFields(meta);
                nf.AddNewField(SourceDateField);
                TextVector keyfigs = this.keyFigFields;
                foreach (string fig in keyfigs.toArray)
                    nf.AddNewField(fig);

                MatrixTable[] SubTables;  // output parameters
                MatrixTable rt;
                // The loop below treats row i of rt as the attribute values of SubTables[i], so
                // the two outputs must stay aligned by index.
                GetSubTables_sec(orig_tbl, nf, out rt, out SubTables);

                MatrixTable newtable = new MatrixTable(); // table returned by the function
                TextVector supsett = TextVector.SetDifference(orig_tbl.ColumnNames, nf.ColumnNames);


                // Iterate over all sub-tables
                bool result_ok = true;
                string result_message = "";
                // Column order here, target then source, matches the order of the two columns
                // built into m.
                TableFields nh = TableFields.CreateEmptyTableFields(meta);  // tablefields for new tables
                nh.AddNewField(TargetDateField);
                nh.AddNewField(SourceDateField);
                for (int i = 0; i < SubTables.Length; i++)
                    {
                    // Get dates
                    NumVector CompareDate = SubTables[i].GetColumnNumericAttribute(SourceDateField);

                    // Samples
                    NumVector dt;
                    NumVector sample_indices;
                    // For each target date the sampler picks a source date from this group
                    // according to search_logic, MaxDistance and PeriodCond. It returns those
                    // dates in dt and their row positions in sample_indices. A failure is reported
                    // through result_ok rather than an exception.
                    DateFunctions.SimpleDateSampler(CompareDate, TargetDates, search_logic, PeriodCond, MaxDistance, out dt, out sample_indices, out result_ok, out result_message);

                    // One failing group aborts the whole sampling; no partial table is returned.
                    if (!result_ok)
                        throw new Exception("Sampling dates failed. Cause: " + result_message + ". -SimpleDateSampler()");

                    // Construct data matrix for the new columns
                    m = NumMatrix.AppendMatrix(NumVector.VectorToOneDimMatrix(TargetDates, RowColDirection.ColByCol), NumVector.VectorToOneDimMatrix(dt, RowColDirection.ColByCol), MatrixAlignment.nHorizontal);
							// Note that in the current version the first column is the TargetDate and the second column is the SourceDate, however since all the needed data will be extracted by their respective fields, there shouldn't be any problems caused by this.



                    // Construct table from sub table given the sample indices
                    if (!keyfigs.IsEmpty && keyfigs.nLength > 0)
                        t = SubTables[i].SelectRows(sample_indices).SelectColumns(keyfigs);
                    else
                        t = new MatrixTable();

                    // Only numeric data is supplied; the text and key matrices are empty because
                    // the two new columns are date attributes.
                    MatrixTable mt = CreateTableWithMatrices_A(nh, new TextMatrix(), m, new KeyMatrix());
                    // The group's attribute row is repeated onto every sampled row. With 3 target
                    // dates and 2 groups, and one sample per target, the result has 6 rows. An
                    // empty mt skips the group entirely.
                    if (!mt.IsEmpty)
                        newtable = AppendRowsToTable(newtable, mt.AppendColumns(t).AppendColumnsWithRepeatedRows(rt.GetTableRow(i)));

                    }

                return newtable;
                }
            catch (Exception e)
                {
                // Validation errors raised before the try are not wrapped; only errors from the
                // sampling steps get this prefix.
                throw new Exception("Sampling dates failed. Cause: " + e.Message);
                }
            finally
                {
                // VERY IMPORTANT > Releaase the SEMA
                HelpCalcs.Release_SemaTableFunc(methodname);
                }
            }

        /// <summary>
        /// Refuses a null or empty table, then runs the instance sampler with the same arguments.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable SampleDatesMonthly_A(MatrixTable Tbl, string SourceDateField, string TargetDateField,
                         int FirstDayOfRange, int LastDayOfRange,
                         SearchLogic search_logic, int MaxDistance,
                         NumVector AllowMonthDays, NumVector AllowWeekDays,
                         PeriodCondition PeriodCond = PeriodCondition.None)
            {
            // The instance method assumes a non-null table; this guard gives the clearer message.
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Cannot perform a SampleDatesMonthly_A() on an empty table");
            return Tbl.SampleDatesMonthly_A(SourceDateField, TargetDateField, FirstDayOfRange, LastDayOfRange, search_logic, MaxDistance, AllowMonthDays, AllowWeekDays, PeriodCond);
            }

        /// <summary>
        /// Quarterly form of SampleDatesMonthly_A. Target dates come from
        /// GenerateQuarterlySampleDates with the allowed quarter days, and grouping, sampling and
        /// assembly are the same.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal MatrixTable SampleDatesQuarterly_A(string SourceDateField, string TargetDateField,
                         int FirstDayOfRange, int LastDayOfRange,
                         SearchLogic search_logic, int MaxDistance,
                         NumVector AllowQuarterDays, NumVector AllowWeekDays,
                         PeriodCondition PeriodCond = PeriodCondition.None)
            {
            // first checks
            if (SourceDateField == null || SourceDateField == "")
                throw new Exception("Source DateField name must not be empty");
            if (TargetDateField == null || TargetDateField == "")
                throw new Exception("Target DateField name must not be empty");

            // check the existence and the type of the date field
            if (!(this.IfFieldExists(SourceDateField)))
                throw new Exception("The source date attribute '" + SourceDateField + "' that you are looking for does not exists in the table");
            // As in the monthly sampler, the target field must be absent from the table's columns.
            if (this.IfFieldExists(TargetDateField))
                throw new Exception("The target date attribute '" + TargetDateField + "' already exists in the table");

            MetaData meta = this.metaData;
            if (meta.GetFieldType(SourceDateField) != FieldType.DateAttribute)
                throw new Exception("The numeric field '" + SourceDateField + "' must be of type: DateAttribute");
            // The target name is added to the shared metadata before any sampling, with the same
            // persistence as in the monthly sampler.
            meta.AddFieldIfNew(TargetDateField, FieldType.DateAttribute);
            if (meta.GetFieldType(TargetDateField) != FieldType.DateAttribute)
                throw new Exception("The numeric field '" + TargetDateField + "' must be of type: DateAttribute");

            // check the sufficient nr of columns
            if ((this.TextAttributeFields.nLength + this.NumAttributeFields.nLength) < 2)
                throw new Exception("The table must contain at least two columns for SampleDatesQuarterly()");


            string methodname = MethodBase.GetCurrentMethod().Name;  // use this for SEMA
            // Everything after this point is inside try/finally, so the semaphore is released on
            // every path.
            HelpCalcs.Wait_SemaTableFunc(methodname);

            //
            // Do the main job
            //
            try
                {
                // Generate sampling dates
                NumVector TargetDates;    // will be returned by the function
                NumMatrix m;              // will be returned by the function

                // Computed once; every group is sampled against the same quarterly target dates.
                DateFunctions.GenerateQuarterlySampleDates(FirstDayOfRange, LastDayOfRange, AllowQuarterDays, AllowWeekDays, out TargetDates);
                if (TargetDates == null || TargetDates.IsEmpty)
                    throw new Exception("Some parameter must have been wrong to calculate target dates. Please check allow_sequence and allow_weekdays.");

                // split table into sub-tables
                MatrixTable t, orig_tbl = this;
                TableFields nf = TableFields.CreateEmptyTableFields(meta);
                nf.AddNewField(SourceDateField);
                TextVector keyfigs = this.keyFigFields;
                foreach (string fig in keyfigs.toArray)
                    nf.AddNewField(fig);

                MatrixTable[] SubTables;  // output parameters
                MatrixTable rt;
                // Groups come back as sub-tables with their attribute values in the matching row
                // of rt.
                GetSubTables_sec(orig_tbl, nf, out rt, out SubTables);
                
                MatrixTable newtable = new MatrixTable(); // table returned by the function
                TextVector supsett = TextVector.SetDifference(orig_tbl.ColumnNames, nf.ColumnNames);


                // Iterate over all sub-tables
                bool result_ok = true;
                string result_message = "";
                TableFields nh = TableFields.CreateEmptyTableFields(meta);  // tablefields for new tables
                nh.AddNewField(TargetDateField);
                nh.AddNewField(SourceDateField);
                for (int i = 0; i < SubTables.Length; i++)
                    {
                    // Get dates
                    NumVector CompareDate = SubTables[i].GetColumnNumericAttribute(SourceDateField);

                    // Samples
                    NumVector dt;
                    NumVector sample_indices;
                    // Sampling per group, with the same outputs and failure reporting as in the
                    // monthly version.
                    DateFunctions.SimpleDateSampler(CompareDate, TargetDates, search_logic, PeriodCond, MaxDistance, out dt, out sample_indices, out result_ok, out result_message);

                    if (!result_ok)
                        throw new Exception("Sampling dates failed. Cause: " + result_message + ". -SimpleDateSampler()");

                    // Construct data matrix for the new columns
                    m = NumMatrix.AppendMatrix(NumVector.VectorToOneDimMatrix(TargetDates, RowColDirection.ColByCol), NumVector.VectorToOneDimMatrix(dt, RowColDirection.ColByCol), MatrixAlignment.nHorizontal);
							// Note that in the current version the first column is the TargetDate and the second column is the SourceDate, however since all the needed data will be extracted by their respective fields, there shouldn't be any problems caused by this.



                    // Construct table from sub table given the sample indices
                    if (!keyfigs.IsEmpty && keyfigs.nLength > 0)
                        t = SubTables[i].SelectRows(sample_indices).SelectColumns(keyfigs);
                    else
                        t = new MatrixTable();

                    // The numeric matrix alone fills both date columns of nh.
                    MatrixTable mt = CreateTableWithMatrices_A(nh, new TextMatrix(), m, new KeyMatrix());
                    // Groups whose sampled table is empty add no rows. The others get their
                    // grouping attributes repeated onto each row.
                    if (!mt.IsEmpty)
                        newtable = AppendRowsToTable(newtable, mt.AppendColumns(t).AppendColumnsWithRepeatedRows(rt.GetTableRow(i)));

                    }

                return newtable;
                }
            catch (Exception e)
                {
                // Errors raised inside the sampling steps reach the caller with this prefix.
                throw new Exception("Sampling dates failed. Cause: " + e.Message);
                }
            finally
                {
                // VERY IMPORTANT > Releaase the SEMA
                HelpCalcs.Release_SemaTableFunc(methodname);
                }
            }


        /// <summary>
        /// Null or empty input is rejected before the quarterly sampler runs.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static public MatrixTable SampleDatesQuarterly_A(MatrixTable Tbl, string SourceDateField, string TargetDateField,
                         int FirstDayOfRange, int LastDayOfRange,
                         SearchLogic search_logic, int MaxDistance,
                         NumVector AllowQuarterDays, NumVector AllowWeekDays,
                         PeriodCondition PeriodCond = PeriodCondition.None)
            {
            // Same guard as the other static wrappers, with this method's name in the message.
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Cannot perform a SampleDatesQuarterly_A() on an empty table");
            return Tbl.SampleDatesQuarterly_A(SourceDateField, TargetDateField, FirstDayOfRange, LastDayOfRange, search_logic, MaxDistance, AllowQuarterDays, AllowWeekDays, PeriodCond);
            }


        }

    }
