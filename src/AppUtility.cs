/*
 * Provides tiered rate lookup and proportional distribution over the program's matrix and table
 * types. FindInterval finds which ascending boundary a value falls in. FindRateOfMatchedInterval
 * and CalcEffectiveRate both read a two-column amount/rate matrix, sort the amounts, reorder the
 * rates to match, and call FindInterval to pick the slab. CalcEffectiveRate can also build a
 * commission slab by slab. SimpleDistribution joins a source table to a key table, sums the key
 * figure into a new column, then hands each row to DistributeSourceAmountToTarget to split the
 * source amount in proportion.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    public sealed class AppUtility
    {

        /// <summary>
        /// Returns the index of the last boundary that is at or below X, or -1 when X is below the
        /// first boundary. For example, with V = [0, 1000, 2000] and X = 1500, the index becomes 0,
        /// then 1, and the loop stops at 2000, so the result is 1. With X = -5 the loop stops at i
        /// = 0 and returns -1. Any X at or above the last boundary returns the last index. Order is
        /// checked only for the elements read before the loop stops.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FindInterval(KeyVector V, double X)
        {
            if (V == null || V.IsEmpty) throw new Exception("Error AppUtility109. Invalid KeyVector V");

            int ReturnValue = 0;
            // Starting one below the first element lets the first comparison pass.
            double LastLowestBoundary = (double)V[0] - 1;//assume first element is the lowest boundary
            for (int i = 0; i < V.nLength; i++)
            {
                double Amt = V[i];
                //check the parameters specified are strictly in ascending order
                if (Amt <= LastLowestBoundary)
                {
                    // Equal neighbours also land here, because the order must be strictly
                    // ascending.
                    throw new Exception("Error AppUtility125. AppUtility.FindInterval(): parameters not in ascending order");
                }
                else LastLowestBoundary = Amt;

                if (X < Amt)
                {//found where to stop
                    // X lies below boundary i, so the previous boundary is its slab. When i is 0
                    // this gives -1.
                    ReturnValue = i - 1;
                    break;
                }
                else ReturnValue = i;//set the found index as current
            }
            return ReturnValue;
        }//end function

        /// <summary>
        /// Column 0 holds the slab start amounts and column 1 holds their rates. Rows may arrive in
        /// any order. For example, rows (1000, 0.13), (0, 0.1), (2000, 0.17) with X = 1500 sort to
        /// amounts [0, 1000, 2000] and rates [0.1, 0.13, 0.17], which match index 1 and return
        /// 0.13.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double FindRateOfMatchedInterval(KeyMatrix RateMatrix, double X)
        {
            if (RateMatrix == null || RateMatrix.IsEmpty) throw new Exception("Error AppUtility186. AppUtility.FindRateOfMatchedInterval: RateMatrix null or IsEmpty");
            if (RateMatrix.nCols != 2) throw new Exception("Error AppUtility187. AppUtility.FindRateOfMatchedInterval: only matrix with exactly 2 columns can be processed by this routine");
            if (RateMatrix.nRows < 1) throw new Exception("Error AppUtility188. AppUtility.FindRateOfMatchedInterval: matrix with no rows can't be determined");
            KeyVector RateAmounts = RateMatrix.ColumnToVector(0);//1st column contains the Rate Amounts
            KeyVector Rates = RateMatrix.ColumnToVector(1);//2nd column contains the Rates
            NumVector SortedArrangement;
            // Reordering the rates by the same arrangement keeps each rate paired with its amount.
            // FindInterval throws on duplicate amounts.
            RateAmounts = RateAmounts.Sort1(out SortedArrangement);
            Rates = Rates.SelectElements(SortedArrangement);
            int MatchedIndex = FindInterval(RateAmounts, X);
            // A value below every slab earns a rate of 0, not an error.
            if (MatchedIndex == -1) return 0;

            double ReturnRate = Rates[MatchedIndex];
            return ReturnRate;
        }//end function

        /// <summary>
        /// Without level logic the commission is a flat IntervalRate * X. With it, each lower slab
        /// contributes its full width times its rate, and the matched slab contributes only the
        /// part of X above its start. For example, with amounts [0, 1000, 2000], rates [0.1, 0.13,
        /// 0.17] and X = 2500, the commission is 100 + 130 + 85 = 315 and the effective rate is
        /// 0.126. Any part of X below the first boundary earns nothing in this mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CalcEffectiveRate(KeyMatrix RateMatrix, double X, out double IntervalRate, out double EffectiveRate, out double Commission, bool ApplyLevelLogic = true)
        {
            if (RateMatrix == null || RateMatrix.IsEmpty) throw new Exception("Error AppUtility223. AppUtility.CalcEffectiveRate: RateMatrix null or IsEmpty");
            if (RateMatrix.nCols != 2) throw new Exception("Error AppUtility224. AppUtility.CalcEffectiveRate: only matrix with exactly 2 columns can be processed by this routine");
            if (RateMatrix.nRows < 1) throw new Exception("Error AppUtility226. AppUtility.CalcEffectiveRate: matrix with no rows can't be determined");

            KeyVector RateAmounts = RateMatrix.ColumnToVector(0);//1st column contains the Rate Amounts
            KeyVector Rates = RateMatrix.ColumnToVector(1);//2nd column contains the Rates
            NumVector SortedArrangement;
            // The sort must be ascending, or FindInterval throws.
            RateAmounts = RateAmounts.Sort1(out SortedArrangement);
            Rates = Rates.SelectElements(SortedArrangement);
            int MatchedIndex = FindInterval(RateAmounts, X);
            IntervalRate = (MatchedIndex == -1) ? 0 : Rates[MatchedIndex];

            if (!ApplyLevelLogic)
            {//apply simple rates
                EffectiveRate = IntervalRate;
                Commission = IntervalRate * X;
                return;
            }
            //this code applies if the logic looks like: if upto 1000, rate = 0.1; if upto 2000, then additional 1000 = 0.13; after 2000 additional 0.17 is charged.

            Commission = 0;
            // IntervalRate is 0 here, so both outputs are 0.
            if (MatchedIndex == -1)
            {//below all rate slabs specified
                Commission = IntervalRate * X;
                EffectiveRate = IntervalRate;
                return;
            }

            for (int i = 0; i <= MatchedIndex; i++)
            {
                if (i == MatchedIndex)
                {
                    Commission += (X - RateAmounts[i]) * Rates[i];
                }
                else
                {
                    Commission += (RateAmounts[i + 1] - RateAmounts[i]) * Rates[i];
                }
            }
            // When X is 0 and the first boundary is at or below 0, this is 0/0, which gives NaN in
            // double arithmetic.
            EffectiveRate = Commission / X;

        }//end function

        /// <summary>
        /// Any failure inside is rethrown as a new exception that keeps only the original message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        public static MatrixTable SimpleDistribution(MatrixTable SourceTable, MatrixTable KeyTable, string ResultKeyFig, string KeySumKeyFig)
        {
            try
            {
                if (SourceTable == null || SourceTable.IsEmpty || SourceTable.RowCount == 0)
                    throw new Exception("Error AppUtility312. AppUtility.SimpleDistribution: SourceTable can't be empty");
                if (KeyTable == null || KeyTable.IsEmpty || KeyTable.RowCount == 0)
                    throw new Exception("Error AppUtility313. AppUtility.SimpleDistribution: KeyTable can't be empty");

                TextVector CommonColumns = TextVector.Intersection(SourceTable.ColumnNames, KeyTable.ColumnNames);
                if (CommonColumns.nLength == 0)
                    throw new Exception("Error AppUtility315. AppUtility.SimpleDistribution: non common columns in SourceTable AND KeyTable");

                if (SourceTable.KeyFigureFields.nLength != 1)
                    throw new Exception("Error AppUtility319. AppUtility.SimpleDistribution: SourceTable must contain exactly 1 Key Figure column");
                if (KeyTable.KeyFigureFields.nLength != 1)
                    throw new Exception("Error AppUtility321. AppUtility.SimpleDistribution: KeyTable must contain exactly 1 Key Figure column");
                if (SourceTable.metaData != KeyTable.metaData)
                    throw new Exception("Error AppUtility324. AppUtility.SimpleDistribution: SourceTable and KeyTable meta Data are not same. Ensure that both tables contain the same column names");
                if (ResultKeyFig == null || ResultKeyFig == "")
                    throw new Exception("Error AppUtility341. AppUtility.SimpleDistribution: ResultKeyFig can't be null or blank");
                if (KeySumKeyFig == null || KeySumKeyFig == "")
                    throw new Exception("Error AppUtility342. AppUtility.SimpleDistribution: KeySumKeyFig can't be null or blank");

                MetaData TableMetaData = SourceTable.metaData;
                // This adds the two result fields to the shared metadata before the key-figure
                // name checks below, so it takes effect even if those checks throw.
                TableMetaData.AddFieldIfNew(ResultKeyFig, FieldType.KeyFigure);
                TableMetaData.AddFieldIfNew(KeySumKeyFig, FieldType.KeyFigure);

                string SourceKeyFig = SourceTable.KeyFigureFields[0];
                string TargetKeyFig = KeyTable.KeyFigureFields[0];

                if (SourceKeyFig == ResultKeyFig || SourceKeyFig == KeySumKeyFig)
                    throw new Exception("Error AppUtility335. AppUtility.SimpleDistribution: Source Key Figure can't be same as ResultKeyFig or KeySumKeyFig");
                if (TargetKeyFig == ResultKeyFig || TargetKeyFig == KeySumKeyFig)
                    throw new Exception("Error AppUtility336. AppUtility.SimpleDistribution: Target Key Figure can't be same as ResultKeyFig or KeySumKeyFig");

                NumVector FilteredTargetsLookupMatchedIndices, SourceMatchedIndices;

                // KeyTable is passed first. The output indices are then used to keep only the rows
                // that CombineTables reported as matched.
                MatrixTable CombinedTable = MatrixTable.CombineTables(KeyTable, SourceTable,
                    null,
                    null,
                    null,
                    out FilteredTargetsLookupMatchedIndices,
                    out SourceMatchedIndices, ThrowErrorOnDuplicateKeys: false,
                    NewAttribName: "Attrib_Use_Code", NewAttribValue: 0);

                CombinedTable = MatrixTable.SelectRows(CombinedTable, FilteredTargetsLookupMatchedIndices);
                // The call sums the key table's figure into KeySumKeyFig, grouped by the common
                // columns, and passes KeySumKeyFig as the total for DistributeSourceAmountToTarget
                // to divide by.
                CombinedTable = MatrixTable.AggregateSelectedKeyFigure_B(CombinedTable, CommonColumns, TargetKeyFig, KeySumKeyFig, AggregateOption.nSum);
                // The zero column makes sure ResultKeyFig exists in each row's KeyFigDic before
                // the transform writes to it.
                CombinedTable = MatrixTable.InsertNewColumn(CombinedTable, ResultKeyFig, 0d);
                // The four names must stay in this order, because DistributeSourceAmountToTarget
                // reads them by position.
                CombinedTable = MatrixTable.TransformRowsDic(CombinedTable, DistributeSourceAmountToTarget, ResultKeyFig, SourceKeyFig, TargetKeyFig, KeySumKeyFig);
                return CombinedTable;
            }
            catch (Exception ex)
            {
                throw new Exception("Error AppUtility344. AppUtility.SimpleDistribution: " + ex.Message + " AppUtility.SimpleDistribution unsuccessful");
            }
        }//end function

        /// <summary>
        /// This is called once per row by TransformRowsDic. It writes the row's share of the source
        /// amount into the result field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DistributeSourceAmountToTarget(ref Dictionary<string, string> TextAttribDic, ref Dictionary<string, int> NumAttribDic, ref Dictionary<string, double> KeyFigDic, params object[] OtherParameters)
        {
            string ResultKeyFig, SourceKeyFig, TargetKeyFig, KeySumKeyFig;
            try
            {
                // A missing or non-string parameter is rethrown here under one error code.
                ResultKeyFig = (string)OtherParameters[0];
                SourceKeyFig = (string)OtherParameters[1];
                TargetKeyFig = (string)OtherParameters[2];
                KeySumKeyFig = (string)OtherParameters[3];
            }
            catch (Exception ex)
            {
                throw new Exception("Error AppUtility372. AppUtility.DistributeSourceAmountToTarget: " + ex.Message);
            }
            // For example, a source of 900, a target of 30 and a key sum of 90 give 300. A key sum
            // of 0 makes the double division return infinity or NaN.
            KeyFigDic[ResultKeyFig] = KeyFigDic[SourceKeyFig] * KeyFigDic[TargetKeyFig] / KeyFigDic[KeySumKeyFig];
        }//end function
    }//end class
}//end namespace
