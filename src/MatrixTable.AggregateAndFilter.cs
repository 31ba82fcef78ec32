/*
 * Filters a table's rows by matching them against a condition table, a condition cell or a
 * condition list, and aggregates key-figure columns over groups of rows that share the same
 * attribute values. Each filter builds a vector of row indices, optionally complements it against
 * 0..RowCount-1, and then either hands it to SelectRows or, in FindRows, returns it as is. Each
 * aggregation first drops the excluded columns and groups the remaining rows with
 * UniqueAttributeRows. It then picks an aggregate option or function for each key figure, by name
 * from a dictionary or else a default, and appends the aggregated key matrix to the unique
 * attribute rows. FilterTableA, FilterTableB and FilterTableC, and both instance
 * AggregateAllKeyFigures methods, wait on a HelpCalcs semaphore keyed by their own method name and
 * release it in finally. Most methods catch failures and rethrow a new Exception with the inner
 * message appended.
 */
namespace NorviMex {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    public sealed partial class MatrixTable {
        /// <summary>
        /// Splits the input rows into the groups in RowIndexGroups and runs
        /// TransformSubMatrices_sec on each group's sub-table. Each group's output can be widened
        /// with columns from AddColumnsTbl, and the outputs are stacked with AppendRowsToTable. A
        /// single transform function or a single parameter array is shared by all groups; longer
        /// arrays are indexed by group position i.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static MatrixTable TransformSubMatricesPerRowGroup(MatrixTable InputTbl, TextVector TextAttribs, TextVector NumAttribs, TextVector InputKeyFigs, TextVector OutputKeyFigs, List<int>[] RowIndexGroups, TransformSubMatrixFunc_OP[] TransformFuncs, MatrixTable AddColumnsTbl, bool ExclusiveRows = false, params object[][] OtherParametersList) {
            try {
                // The input table must have rows; the check throws before any group is processed.
                if (InputTbl == null || InputTbl.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(201574));
                }
                if (RowIndexGroups == null || RowIndexGroups.Length == 0) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(201730));
                }
                // AddColumnsTbl, when given and non-empty, must have either one row, which is
                // repeated for every group, or exactly one row per entry of RowIndexGroups.
                if (AddColumnsTbl != null && !AddColumnsTbl.IsEmpty && AddColumnsTbl.RowCount != 1 && AddColumnsTbl.RowCount != RowIndexGroups.Length) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(201890));
                }
                NumVector rowIndices;
                // Starts as 0,1,...,RowCount-1 and shrinks only when ExclusiveRows is set. A row
                // then goes to the first group that lists it: groups {0,1,2} and {1,3} become
                // {0,1,2} and {3}.
                NumVector remainingRows = NumVector.CreateSequenceVector(0, 1, InputTbl.RowCount);
                MatrixTable subTbl, transformedTbl;
                MatrixTable resultTbl = new MatrixTable();
                TransformSubMatrixFunc_OP func;
                // Stays null when OtherParametersList is null or has no entries, and the null is
                // then passed through to the transform.
                object[] otherParams = null;
                for (int i = 0; i < RowIndexGroups.Length; i++) {
                    // Null or empty groups are skipped. The index i still advances, so later
                    // groups keep their positions for TransformFuncs, OtherParametersList and
                    // AddColumnsTbl.
                    if (RowIndexGroups[i] != null && RowIndexGroups[i].Count != 0) {
                        rowIndices = new NumVector(RowIndexGroups[i].ToArray());
                        if (ExclusiveRows) {
                            // Drops rows already claimed by earlier groups, then removes this
                            // group's rows from the pool for the groups that follow.
                            rowIndices = NumVector.Intersection(rowIndices, remainingRows);
                            remainingRows = NumVector.SetDifference(remainingRows, rowIndices);
                        }
                        // A group emptied by the exclusive filtering contributes no rows and calls
                        // no transform.
                        if (!rowIndices.IsEmpty) {
                            subTbl = InputTbl.SelectRows(rowIndices);
                            // A single function applies to every group; otherwise the function at
                            // the group's own position is used.
                            if (TransformFuncs.Length == 1) {
                                func = TransformFuncs[0];
                            } else {
                                func = TransformFuncs[i];
                            }
                            if (OtherParametersList != null && OtherParametersList.Length == 1) {
                                otherParams = OtherParametersList[0];
                            } else if (OtherParametersList != null && OtherParametersList.Length > 1) {
                                otherParams = OtherParametersList[i];
                            }
                            transformedTbl = TransformSubMatrices_sec(subTbl, TextAttribs, NumAttribs, InputKeyFigs, OutputKeyFigs, func, otherParams);
                            // The added columns must not share a name with any column the
                            // transform produced; a clash throws before anything is appended for
                            // this group.
                            if (!transformedTbl.IsEmpty && AddColumnsTbl != null && !TextVector.Intersection(AddColumnsTbl.ColumnNames, transformedTbl.ColumnNames).IsEmpty) {
                                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(202208));
                            }
                            // An empty transform result adds nothing. resultTbl starts as an empty
                            // table, so if every group yields nothing, the method returns an empty
                            // table.
                            if (!transformedTbl.IsEmpty) {
                                try {
                                    if (AddColumnsTbl == null || AddColumnsTbl.IsEmpty) {
                                        resultTbl = AppendRowsToTable(resultTbl, transformedTbl);
                                    } else if (AddColumnsTbl.RowCount == 1) {
                                        // With a one-row AddColumnsTbl, that same row is appended
                                        // to the output of every group.
                                        resultTbl = AppendRowsToTable(resultTbl, transformedTbl.AppendColumnsWithRepeatedRows(AddColumnsTbl.GetTableRow(0)));
                                    } else if (AddColumnsTbl.RowCount > 1) {
                                        // Row i of AddColumnsTbl belongs to group i by position,
                                        // even when earlier groups were skipped as null or empty.
                                        resultTbl = AppendRowsToTable(resultTbl, transformedTbl.AppendColumnsWithRepeatedRows(AddColumnsTbl.GetTableRow(i)));
                                    }
                                } catch (Exception ex) {
                                    // Wrapped here, and wrapped again by the outer catch, so the
                                    // final message carries both texts followed by the original
                                    // one.
                                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(202532) + ex.Message);
                                }
                            }
                        }
                    }
                }
                return resultTbl;
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(202904) + ex.Message);
            }
        }
        /// <summary>
        /// Keeps the rows of this table whose values match some row of CondTbl on the attribute
        /// columns both tables share. The joker arguments are passed unchanged to
        /// AttributeMatchToTable. The semaphore named after this method is held for the whole call
        /// and released in finally, even when a check throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MatrixTable FilterTableA(MatrixTable CondTbl, bool ExcludeMatchedRows = false, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(methodName);
            try {
                MatrixTable baseTbl = this;
                // CondTbl must have at least one row and at least one text or numeric attribute
                // field; key figures alone do not qualify.
                if (CondTbl == null || CondTbl.IsEmpty || CondTbl.RowCount == 0 || TextVector.Append(CondTbl.TextAttributeFields, CondTbl.NumAttributeFields).nLength == 0) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(202992));
                }
                // Both tables must carry equal metaData as judged by the != operator; otherwise
                // the method throws.
                if (baseTbl.metaData != CondTbl.metaData) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(203184));
                }
                // Only attributes present in both tables take part in matching. If there are none,
                // the method throws instead of returning every row or no rows.
                TextVector commonAttribs = FindCommonAttributes(baseTbl, CondTbl);
                if (commonAttribs.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(203350));
                }
                // CondTbl is cut down to the shared attributes, so its other columns, including
                // key figures, play no part in the match.
                MatrixTable condAttribTbl = SelectColumns(CondTbl, commonAttribs);
                List<int>[] matchedRows, matchedConds;
                // Fills matchedRows with lists of row indices into this table; matchedConds is not
                // used by this method.
                baseTbl.AttributeMatchToTable(condAttribTbl, out matchedRows, out matchedConds, JokerMatchesAllvalues, TextJoker, NumJoker);
                NumVector rowIndices = new NumVector();
                // All non-empty lists are merged with NumVector.Union into one index vector; null
                // or empty lists are skipped.
                for (int i = 0; i < matchedRows.Length; i++) {
                    if (matchedRows[i] != null && matchedRows[i].Count != 0) {
                        rowIndices = NumVector.Union(rowIndices, new NumVector(matchedRows[i].ToArray()));
                    }
                }
                if (ExcludeMatchedRows) {
                    // Complements the match against every row index. Example: RowCount 5 and
                    // matched {1,3} give {0,2,4}.
                    rowIndices = NumVector.SetDifference(NumVector.CreateSequenceVector(0, 1, baseTbl.RowCount), rowIndices);
                }
                return baseTbl.SelectRows(rowIndices);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(203598) + ex.Message);
            } finally {
                HelpCalcs.Release_SemaTableFunc(methodName);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable FilterTableA(MatrixTable BaseTbl, MatrixTable CondTbl, bool ExcludeMatchedRows = false, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0) {
            // Validates the base table here, because the instance method never checks its own
            // emptiness before matching.
            if (BaseTbl == null || BaseTbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(203656));
            }
            return BaseTbl.FilterTableA(CondTbl, ExcludeMatchedRows, JokerMatchesAllvalues, TextJoker, NumJoker);
        }
        /// <summary>
        /// Uses the same matching steps as FilterTableA but returns the row indices instead of a
        /// table. It does not wait on the HelpCalcs semaphore.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NumVector FindRows(MatrixTable CondTbl, bool ExcludeMatchedRows = false, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0) {
            try {
                MatrixTable baseTbl = this;
                if (CondTbl == null || CondTbl.IsEmpty || CondTbl.RowCount == 0 || TextVector.Append(CondTbl.TextAttributeFields, CondTbl.NumAttributeFields).nLength == 0) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(203782));
                }
                if (baseTbl.metaData != CondTbl.metaData) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(203966));
                }
                TextVector commonAttribs = FindCommonAttributes(baseTbl, CondTbl);
                if (commonAttribs.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204124));
                }
                MatrixTable condAttribTbl = SelectColumns(CondTbl, commonAttribs);
                List<int>[] matchedRows, matchedConds;
                baseTbl.AttributeMatchToTable(condAttribTbl, out matchedRows, out matchedConds, JokerMatchesAllvalues, TextJoker, NumJoker);
                NumVector rowIndices = new NumVector();
                for (int i = 0; i < matchedRows.Length; i++) {
                    if (matchedRows[i] != null && matchedRows[i].Count != 0) {
                        rowIndices = NumVector.Union(rowIndices, new NumVector(matchedRows[i].ToArray()));
                    }
                }
                if (ExcludeMatchedRows) {
                    rowIndices = NumVector.SetDifference(NumVector.CreateSequenceVector(0, 1, baseTbl.RowCount), rowIndices);
                }
                // These are positions in this table, usable later with SelectRows. With
                // ExcludeMatchedRows they are the unmatched positions.
                return rowIndices;
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204364) + ex.Message);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static NumVector FindRows(MatrixTable BaseTbl, MatrixTable CondTbl, bool ExcludeMatchedRows = false, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0) {
            // Rejects a null or empty base table before delegating to the instance FindRows.
            if (BaseTbl == null || BaseTbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204414));
            }
            return BaseTbl.FindRows(CondTbl, ExcludeMatchedRows, JokerMatchesAllvalues, TextJoker, NumJoker);
        }
        /// <summary>
        /// Filters rows with a single ConditionCell. The IgnoreHierarchy and
        /// ErrorIfConditionNotRelevant flags go straight to ConditionCell.ApplyConditionToTable,
        /// which produces the matched row indices.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MatrixTable FilterTableB(ConditionCell CondCell, bool ExcludeMatchedRows = false, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(methodName);
            try {
                MatrixTable baseTbl = this;
                if (baseTbl == null || baseTbl.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204532));
                }
                // A null or empty condition returns a copy of the whole table. ExcludeMatchedRows
                // is not applied in that case, so no rows are dropped.
                if (CondCell == null || CondCell.IsEmpty) {
                    return new MatrixTable(this);
                }
                NumVector rowIndices = ConditionCell.ApplyConditionToTable(CondCell, baseTbl, IgnoreHierarchy, ErrorIfConditionNotRelevant);
                if (ExcludeMatchedRows) {
                    // Complements the matched indices against 0..RowCount-1 in the same way
                    // FilterTableA does.
                    rowIndices = NumVector.SetDifference(NumVector.CreateSequenceVector(0, 1, baseTbl.RowCount), rowIndices);
                }
                return baseTbl.SelectRows(rowIndices);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204642) + ex.Message);
            } finally {
                HelpCalcs.Release_SemaTableFunc(methodName);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable FilterTableB(MatrixTable BaseTbl, ConditionCell CondCell, bool ExcludeMatchedRows = false, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false) {
            if (BaseTbl == null || BaseTbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204700));
            }
            return BaseTbl.FilterTableB(CondCell, ExcludeMatchedRows, IgnoreHierarchy, ErrorIfConditionNotRelevant);
        }
        /// <summary>
        /// Filters rows with a ConditionList through ConditionList.ApplyConditionListToTable. This
        /// filter has no option to exclude the matched rows.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MatrixTable FilterTableC(ConditionList CondList, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(methodName);
            try {
                MatrixTable baseTbl = this;
                // A null or empty list returns a copy of the whole table.
                if (CondList == null || CondList.IsEmpty) {
                    return new MatrixTable(this);
                }
                NumVector rowIndices = ConditionList.ApplyConditionListToTable(CondList, baseTbl, IgnoreHierarchy, ErrorIfConditionNotRelevant);
                return baseTbl.SelectRows(rowIndices);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204826) + ex.Message);
            } finally {
                HelpCalcs.Release_SemaTableFunc(methodName);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable FilterTableC(MatrixTable BaseTbl, ConditionList CondList, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false) {
            if (BaseTbl == null || BaseTbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(204884));
            }
            return BaseTbl.FilterTableC(CondList, IgnoreHierarchy, ErrorIfConditionNotRelevant);
        }
        /// <summary>
        /// Turns CondCellTbl into an array of condition lists built with ConditionLogic.Intersect.
        /// A base row is kept when any one of those lists selects it. The argument checks sit
        /// outside the try, so their exceptions reach the caller without the wrapping message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable FilterTableD(MatrixTable BaseTbl, MatrixTable CondCellTbl, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false) {
            if (BaseTbl == null || BaseTbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205010));
            }
            if (CondCellTbl == null || CondCellTbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205136));
            }
            try {
                ConditionList[] condLists = ConditionList.CreateConditionListArray(CondCellTbl, ConditionLogic.Intersect);
                NumVector rowIndices = new NumVector();
                for (int i = 0; i < condLists.Length; i++) {
                    // Each list is applied to the full base table, and the resulting index sets
                    // are merged with NumVector.Union.
                    rowIndices = NumVector.Union(rowIndices, ConditionList.ApplyConditionListToTable(condLists[i], BaseTbl, IgnoreHierarchy, ErrorIfConditionNotRelevant));
                }
                // When nothing matches, an empty table built from BaseTbl.tableFields is returned,
                // so the result keeps the base table's columns.
                if (rowIndices.nLength == 0) {
                    return CreateEmptyTable(BaseTbl.tableFields);
                }
                return BaseTbl.SelectRows(rowIndices);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205270) + ex.Message);
            }
        }
        /// <summary>
        /// Builds a block with the same number of rows as this table. Every row of the block
        /// repeats the given text values, numeric values and key-figure values, and the block is
        /// appended to this table as new columns. Example: 3 rows and AttribValues ["A","B"] give a
        /// 3x2 text matrix whose rows all read A, B.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable AppendColumnsWithRepeatedRows(TableFields TFields, TextVector AttribValues, NumVector DateValues, KeyVector KeyFigValues) {
            try {
                // A table without columns is returned as a copy, and no columns are added.
                if (ColumnNames.IsEmpty) {
                    return new MatrixTable(this);
                }
                int rowCount = RowCount;
                TextMatrix textMatrix = new TextMatrix();
                NumMatrix numMatrix = new NumMatrix();
                KeyMatrix keyMatrix = new KeyMatrix();
                int rowT, colT;
                // An empty value vector leaves its matrix as the empty default, so that kind of
                // column is simply not added.
                if (!AttribValues.IsEmpty) {
                    textMatrix = new TextMatrix(rowCount, AttribValues.nLength);
                    for (rowT = 0; rowT < rowCount; rowT++) {
                        for (colT = 0; colT < AttribValues.nLength; colT++) {
                            textMatrix[rowT, colT] = AttribValues[colT];
                        }
                    }
                }
                int rowN, colN;
                // DateValues fill the numeric matrix; the TableRow overload passes the row's
                // numeric attribute values here.
                if (!DateValues.IsEmpty) {
                    numMatrix = new NumMatrix(rowCount, DateValues.nLength);
                    for (rowN = 0; rowN < rowCount; rowN++) {
                        for (colN = 0; colN < DateValues.nLength; colN++) {
                            numMatrix[rowN, colN] = DateValues[colN];
                        }
                    }
                }
                int rowK, colK;
                if (!KeyFigValues.IsEmpty) {
                    keyMatrix = new KeyMatrix(rowCount, KeyFigValues.nLength);
                    for (rowK = 0; rowK < rowCount; rowK++) {
                        for (colK = 0; colK < KeyFigValues.nLength; colK++) {
                            keyMatrix[rowK, colK] = KeyFigValues[colK];
                        }
                    }
                }
                // TFields names the new columns, and the three matrices supply their values in
                // text, numeric and key-figure order.
                return AppendColumns(new MatrixTable(TFields, textMatrix, numMatrix, keyMatrix));
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205326) + ex.Message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205418));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable AppendColumnsWithRepeatedRows(TableRow trow) {
            if (trow == null || trow.IsEmpty) {
                return CloneTable(this);
            }
            return AppendColumnsWithRepeatedRows(trow.GetTableFields, trow.TextAttribValues, trow.NumAttribValues, trow.KeyFigValues);
        }
        /// <summary>
        /// Collapses rows with equal values in all attribute columns through UniqueAttributeRows
        /// and aggregates every key-figure column within each group. The rowGroups output of
        /// UniqueAttributeRows defines the groups handed to KeyMatrix.AggregateSubMatrices.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateAllKeyFigures(Dictionary<string, AggregateOption> AggrOptPerKeyFig, AggregateOption DefaultAggregateOpt = AggregateOption.nSum) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(methodName);
            try {
                // An empty table returns an empty table here. The static overload throws on the
                // same input instead.
                if (IsEmpty) {
                    return new MatrixTable();
                }
                NumVector rowGroups, uniqueRows;
                MatrixTable uniqueTbl = this.UniqueAttributeRows(out rowGroups, out uniqueRows);
                TextVector textFields, numFields, keyFigFields;
                GetFieldNames(out textFields, out numFields, out keyFigFields);
                // Without key figures there is nothing to aggregate, so the unique attribute rows
                // are the result.
                if (keyFigFields.IsEmpty) {
                    return uniqueTbl;
                }
                AggregateOption[] aggrOpts = new AggregateOption[keyFigFields.nLength];
                int i, k;
                // aggrOpts[i] applies to the i-th key figure in GetFieldNames order. Example: key
                // figures [Qty, Price] and a dictionary holding only Price give
                // [DefaultAggregateOpt, the Price option]. Dictionary names that are not key
                // figures are ignored, and a null or empty dictionary gives the default
                // everywhere.
                if (AggrOptPerKeyFig != null && AggrOptPerKeyFig.Count > 0) {
                    for (i = 0; i < keyFigFields.nLength; i++) {
                        if (AggrOptPerKeyFig.ContainsKey(keyFigFields[i])) {
                            aggrOpts[i] = AggrOptPerKeyFig[keyFigFields[i]];
                        } else {
                            aggrOpts[i] = DefaultAggregateOpt;
                        }
                    }
                } else {
                    for (k = 0; k < keyFigFields.nLength; k++) {
                        aggrOpts[k] = DefaultAggregateOpt;
                    }
                }
                // The full key-figure matrix is used, and its rows line up with this table's rows,
                // which rowGroups indexes.
                KeyMatrix keyFigs = keyFigMatrix;
                KeyMatrix aggrKeyFigs = KeyMatrix.AggregateSubMatrices(keyFigs, rowGroups, aggrOpts);
                // The aggregated block carries only key-figure fields, with empty text and numeric
                // parts and this table's metaData, so that AppendColumns can attach it to
                // uniqueTbl.
                TableFields keyFigTblFields = new TableFields(new TextVector(), new TextVector(), keyFigFields, metaData);
                MatrixTable keyFigTbl = new MatrixTable(keyFigTblFields, new TextMatrix(), new NumMatrix(), aggrKeyFigs);
                return uniqueTbl.AppendColumns(keyFigTbl);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205424) + ex.Message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205500));
            } finally {
                HelpCalcs.Release_SemaTableFunc(methodName);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateAllKeyFigures(MatrixTable Tbl, Dictionary<string, AggregateOption> AggrOptPerKeyFig, AggregateOption DefaultAggregateOpt = AggregateOption.nSum) {
            // Rejects a null or empty table before delegating, so callers of this overload get an
            // exception rather than an empty result.
            if (Tbl == null || Tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205506));
            }
            return Tbl.AggregateAllKeyFigures(AggrOptPerKeyFig, DefaultAggregateOpt);
        }
        /// <summary>
        /// Works like AggregateAllKeyFigures, but each key figure is reduced by an AggregateVector
        /// delegate through KeyMatrix.AggregateSubMatricesUserFunc instead of an AggregateOption.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateAllKeyFigures_UserFunc(Dictionary<string, AggregateVector> AggrFuncPerKeyFig, AggregateVector DefaultAggrFunc = null) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(methodName);
            try {
                if (IsEmpty) {
                    return new MatrixTable();
                }
                // A missing default becomes Utility.Aggregate_Sum wrapped in an AggregateVector.
                // This happens after the empty-table check and before the functions are assigned.
                if (DefaultAggrFunc == null) {
                    DefaultAggrFunc = new AggregateVector(Utility.Aggregate_Sum);
                }
                NumVector rowGroups, uniqueRows;
                MatrixTable uniqueTbl = this.UniqueAttributeRows(out rowGroups, out uniqueRows);
                TextVector textFields, numFields, keyFigFields;
                GetFieldNames(out textFields, out numFields, out keyFigFields);
                if (keyFigFields.IsEmpty) {
                    return uniqueTbl;
                }
                AggregateVector[] aggrFuncs = new AggregateVector[keyFigFields.nLength];
                int i, k;
                // A function is picked for each key figure by name, falling back to the default,
                // in the same way as the option lookup in AggregateAllKeyFigures.
                if (AggrFuncPerKeyFig != null && AggrFuncPerKeyFig.Count > 0) {
                    for (i = 0; i < keyFigFields.nLength; i++) {
                        if (AggrFuncPerKeyFig.ContainsKey(keyFigFields[i])) {
                            aggrFuncs[i] = AggrFuncPerKeyFig[keyFigFields[i]];
                        } else {
                            aggrFuncs[i] = DefaultAggrFunc;
                        }
                    }
                } else {
                    for (k = 0; k < keyFigFields.nLength; k++) {
                        aggrFuncs[k] = DefaultAggrFunc;
                    }
                }
                KeyMatrix keyFigs = keyFigMatrix;
                KeyMatrix aggrKeyFigs = KeyMatrix.AggregateSubMatricesUserFunc(keyFigs, rowGroups, aggrFuncs);
                // As in the option-based version, only key-figure fields are declared, so the
                // aggregated columns attach beside the unique attribute columns.
                TableFields keyFigTblFields = new TableFields(new TextVector(), new TextVector(), keyFigFields, metaData);
                MatrixTable keyFigTbl = new MatrixTable(keyFigTblFields, new TextMatrix(), new NumMatrix(), aggrKeyFigs);
                return uniqueTbl.AppendColumns(keyFigTbl);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205636) + ex.Message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205730));
            } finally {
                HelpCalcs.Release_SemaTableFunc(methodName);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateAllKeyFigures_UserFunc(MatrixTable Tbl, Dictionary<string, AggregateVector> AggrFuncPerKeyFig, AggregateVector DefaultAggrFunc = null) {
            if (Tbl == null || Tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205736));
            }
            return Tbl.AggregateAllKeyFigures_UserFunc(AggrFuncPerKeyFig, DefaultAggrFunc);
        }
        /// <summary>
        /// The text and numeric attribute lists name columns to drop (exclusions), while the
        /// key-figure list names the key figures to keep (inclusions). After the drop, rows are
        /// aggregated over the attributes that remain. Example: key figures [Qty, Price, Cost] with
        /// inclusions [Qty] drop Price and Cost. An empty inclusion list drops every key figure, so
        /// only the unique attribute rows come back.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateTable_sec(TextVector AggrTextAttributesExcl, TextVector AggrNumAttributesExcl, TextVector AggrKeyFiguresIncl, Dictionary<string, AggregateOption> AggrOptPerKeyFig, AggregateOption DefaultAggregateOpt = AggregateOption.nSum) {
            try {
                MatrixTable tbl = this;
                if (tbl == null || tbl.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205884));
                }
                // Null lists become empty vectors, so null means exclude no attributes or include
                // no key figures.
                if (AggrTextAttributesExcl == null) {
                    AggrTextAttributesExcl = new TextVector();
                }
                if (AggrNumAttributesExcl == null) {
                    AggrNumAttributesExcl = new TextVector();
                }
                if (AggrKeyFiguresIncl == null) {
                    AggrKeyFiguresIncl = new TextVector();
                }
                // Each list is checked with IfV2containsV1 against the table's own fields of the
                // same kind; a failed check throws before any column is removed.
                if (!Vector<string>.IfV2containsV1(AggrTextAttributesExcl, tbl.TextAttributeFields)) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(205998));
                }
                if (!Vector<string>.IfV2containsV1(AggrNumAttributesExcl, tbl.NumAttributeFields)) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206172));
                }
                if (!Vector<string>.IfV2containsV1(AggrKeyFiguresIncl, tbl.KeyFigureFields)) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206352));
                }
                // Key figures not named for inclusion are turned into exclusions, so a single
                // ExcludeColumns call removes everything unwanted.
                TextVector excludedKeyFigs = TextVector.SetDifference(tbl.KeyFigureFields, AggrKeyFiguresIncl);
                TextVector excludedFields = TextVector.AppendVectors(new TextVector[]{AggrTextAttributesExcl, AggrNumAttributesExcl, excludedKeyFigs});
                MatrixTable reducedTbl = tbl.ExcludeColumns(excludedFields);
                // Grouping happens only over the attributes left after the exclusions, which makes
                // the result coarser the more attributes are dropped.
                return reducedTbl.AggregateAllKeyFigures(AggrOptPerKeyFig, DefaultAggregateOpt);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206518) + ex.Message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206578));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateTable(MatrixTable Tbl, TextVector AggrTextAttributesExcl, TextVector AggrNumAttributesExcl, TextVector AggrKeyFiguresIncl, Dictionary<string, AggregateOption> AggrOptPerKeyFig, AggregateOption DefaultAggregateOpt = AggregateOption.nSum) {
            if (Tbl == null || Tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206584));
            }
            return Tbl.AggregateTable_sec(AggrTextAttributesExcl, AggrNumAttributesExcl, AggrKeyFiguresIncl, AggrOptPerKeyFig, DefaultAggregateOpt);
        }
        /// <summary>
        /// Takes the three field lists from a TableFields. Its text and numeric attributes act as
        /// exclusions, while its key figures act as inclusions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateTable(MatrixTable Tbl, TableFields AggrSubTableFields, Dictionary<string, AggregateOption> AggrOptPerKeyFig, AggregateOption DefaultAggregateOpt = AggregateOption.nSum) {
            if (Tbl == null || Tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206698));
            }
            return Tbl.AggregateTable_sec(AggrSubTableFields.TextAttributes, AggrSubTableFields.NumAttributes, AggrSubTableFields.KeyFigures, AggrOptPerKeyFig, DefaultAggregateOpt);
        }
        /// <summary>
        /// Mirrors AggregateTable_sec, but hands the reduced table to
        /// AggregateAllKeyFigures_UserFunc. A null DefaultAggrFunc passes through and is replaced
        /// by the sum function there.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateTable_UserFunc_sec(TextVector AggrTextAttributesExcl, TextVector AggrNumAttributesExcl, TextVector AggrKeyFiguresIncl, Dictionary<string, AggregateVector> AggrFuncPerKeyFig, AggregateVector DefaultAggrFunc = null) {
            try {
                MatrixTable tbl = this;
                // Same validation and defaulting as the option-based version, so both paths accept
                // and reject the same field lists.
                if (tbl == null || tbl.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206812));
                }
                if (AggrTextAttributesExcl == null) {
                    AggrTextAttributesExcl = new TextVector();
                }
                if (AggrNumAttributesExcl == null) {
                    AggrNumAttributesExcl = new TextVector();
                }
                if (AggrKeyFiguresIncl == null) {
                    AggrKeyFiguresIncl = new TextVector();
                }
                if (!Vector<string>.IfV2containsV1(AggrTextAttributesExcl, tbl.TextAttributeFields)) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(206944));
                }
                if (!Vector<string>.IfV2containsV1(AggrNumAttributesExcl, tbl.NumAttributeFields)) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(207136));
                }
                if (!Vector<string>.IfV2containsV1(AggrKeyFiguresIncl, tbl.KeyFigureFields)) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(207334));
                }
                TextVector excludedKeyFigs = TextVector.SetDifference(tbl.KeyFigureFields, AggrKeyFiguresIncl);
                TextVector excludedFields = TextVector.AppendVectors(new TextVector[]{AggrTextAttributesExcl, AggrNumAttributesExcl, excludedKeyFigs});
                MatrixTable reducedTbl = tbl.ExcludeColumns(excludedFields);
                return reducedTbl.AggregateAllKeyFigures_UserFunc(AggrFuncPerKeyFig, DefaultAggrFunc);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(207518) + ex.Message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(207596));
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateTable_UserFunc(MatrixTable Tbl, TextVector AggrTextAttributesExcl, TextVector AggrNumAttributesExcl, TextVector AggrKeyFiguresIncl, Dictionary<string, AggregateVector> AggrFuncPerKeyFig, AggregateVector DefaultAggrFunc = null) {
            // Rejects a null or empty table, then forwards the three field lists unchanged to
            // AggregateTable_UserFunc_sec.
            if (Tbl == null || Tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(207602));
            }
            return Tbl.AggregateTable_UserFunc_sec(AggrTextAttributesExcl, AggrNumAttributesExcl, AggrKeyFiguresIncl, AggrFuncPerKeyFig, DefaultAggrFunc);
        }
        /// <summary>
        /// The TableFields overload splits the fields the same way as the option-based
        /// AggregateTable: attributes are excluded and key figures are included.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateTable_UserFunc(MatrixTable Tbl, TableFields AggrSubTableFields, Dictionary<string, AggregateVector> AggrFuncPerKeyFig, AggregateVector DefaultAggrFunc = null) {
            if (Tbl == null || Tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(207734));
            }
            return Tbl.AggregateTable_UserFunc_sec(AggrSubTableFields.TextAttributes, AggrSubTableFields.NumAttributes, AggrSubTableFields.KeyFigures, AggrFuncPerKeyFig, DefaultAggrFunc);
        }
    }
}
