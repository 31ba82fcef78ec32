using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using LogicNP.CryptoLicensing;

namespace NorviMex
{
    /// <summary>
    /// Provides functions for converting date numbers to date strings, calculations with dates...
    /// The underlying system for representing days: Dalsato date system.
    /// This system works exactly in the same way as the date system of Excel, with the exception that the
    /// Excel leap year system is corrected: in Excel, February 29, 1900 is included, but this is incorrect, 
    /// as 1900 was not a leap year.
    /// In Dalsato, day 0 is defined as 1899-12-30. From this day on, date calculations work just like in Excel, 
    /// so that eg. day 60 is 1900-02-28, day 61 is 1900-03-01, day 367 is 1901-01-01, etc...
    /// </summary>
    public sealed class DateFunctions
    {

        /// <summary>
        /// Calculates the difference between two dates in days. If the difference is not integer, it rounds 
        /// it down.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DateDifferenceInDays(DateTime d1, DateTime d2)
        {
            // TimeSpan.Days keeps only whole days and drops any fraction toward zero. For dates
            // without a time part the result is the exact day count. The order matters: it is d1
            // minus d2.
            return (d1 - d2).Days;
        }

        /// <summary>
        /// Converts a DateTime to a normal dd/mm/yyyy formatted string, following the date format of the
        /// present culture.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DateToString(DateTime d)
        {
            // Uses the regional date setting instead of a fixed format.
            return d.ToShortDateString();
        }

        /// <summary>
        /// Converts a DateTime to a normal dd/mm/yyyy formatted string, following the date format of the
        /// present culture. It takes a day number (defined in the title) as input.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NumberToDateString(int DateNum)
        {
            return DateToString(NumberToDate(DateNum));
        }

        /// <summary>
        /// Adds a specified number of days to a DateTime.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime DateAddDays(DateTime d, Int32 days)
        {
            return d + TimeSpan.FromDays(days);
        }

        /// <summary>
        /// Converts a normal DateTime to a day number in the defined in the title.
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DateToNumber(DateTime d)
        {
            // 1899-12-30 is day 0. Because DateTime has no 1900-02-29, day 60 is 1900-02-28 and
            // day 61 is 1900-03-01.
            DateTime d0 = new DateTime(1899, 12, 30);
            return DateDifferenceInDays(d, d0);
        }

        /// <summary>
        /// Converts day, month, year numbers to day numbers, defined in the title.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DayToNumber(Int32 nDay, Int32 nMonth, Int32 nYear)
        {
            DateTime d;
            d = new DateTime(nYear, nMonth, nDay);
            return DateToNumber(d);
        }

        /// <summary>
        /// Converts a day number, defined in the title, to a normal DateTime.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DateTime NumberToDate(Int32 DateNum)
        {
            DateTime d0 = new DateTime(1899, 12, 30);
            // A negative DateNum gives a date before 1899-12-30. A DateNum past DateTime's range
            // throws.
            return d0 + TimeSpan.FromDays(DateNum);
        }

        /// <summary>
        /// Calculates the month corresponding to a day number, defined in the title.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Month(Int32 DateNum)
        {
            return NumberToDate(DateNum).Month;
        }

        /// <summary>
        /// Calculates the quarter corresponding to a day number, defined in the title.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Quarter(Int32 DateNum)
        {
            decimal d;
            // Decimal division avoids integer truncation. For example, month 5 gives 5/3 ≈ 1.67,
            // and the ceiling is quarter 2.
            d = NumberToDate(DateNum).Month / (decimal)3;
            return (int)Math.Ceiling(d); // Converting decimal to int
        }

        /// <summary>
        /// Calculates the half year corresponding to a day number, defined in the title.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 HalfYear(Int32 DateNum)
        {
            decimal d;
            // For example, month 7 gives 7/6 ≈ 1.17, and the ceiling is half-year 2.
            d = NumberToDate(DateNum).Month / (decimal)6;
            return (int)Math.Ceiling(d); // Converting decimal to int
        }

        /// <summary>
        /// Calculates the year corresponding to a day number, defined in the title.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 Year(Int32 DateNum)
        {
            return NumberToDate(DateNum).Year;
        }


        /// <summary>
        /// Adds a specified number of months to a date (defined by a day number, its definition is in the title). 
        /// Returns the day number of the resulting date.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 AddMonthsToDay(Int32 DateNum, Int32 Months)
        {
            // AddMonths clamps to the end of a shorter month. For example, adding 1 month to
            // January 31 gives the last day of February, and adding 1 again does not return to the
            // 31st.
            return DateToNumber(NumberToDate(DateNum).AddMonths(Months));
        }

        /// <summary>
        /// Adds a specified number of quarters to a date (defined by a day number, its definition is in the title). 
        /// Returns the day number of the resulting date.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 AddQuartersToDay(Int32 DateNum, Int32 Quarters)
        {
            return DateToNumber(NumberToDate(DateNum).AddMonths(Quarters * 3));
        }

        /// <summary>
        /// Adds a specified number of half years to a date (defined by a day number, its definition is in the title). 
        /// Returns the day number of the resulting date.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 AddHalfYearsToDay(Int32 DateNum, Int32 HalfYears)
        {
            return DateToNumber(NumberToDate(DateNum).AddMonths(HalfYears * 6));
        }

        /// <summary>
        /// Adds a specified number of years to a date (defined by a day number, its definition is in the title). 
        /// Returns the day number of the resulting date.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 AddYearsToDay(Int32 DateNum, Int32 Years)
        {
            return DateToNumber(NumberToDate(DateNum).AddMonths(Years * 12));
        }

        /// <summary>
        /// Adds a specified number of DatePeriods to a date (defined by a day number, its definition is in the title). 
        /// Returns the day number of the resulting date.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 AddPeriodsToDay(Int32 DateNum, Int32 NumPeriods, DatePeriod Period)
        {
            Int32 Result = 0;
            switch (Period)
            {
                case (DatePeriod.Day):
                    // Day is plain integer addition on the serial number, with no calendar
                    // conversion.
                    Result = DateNum + NumPeriods;
                    break;
                case (DatePeriod.Month):
                    Result = AddMonthsToDay(DateNum, NumPeriods);
                    break;
                case (DatePeriod.Quarter):
                    Result = AddQuartersToDay(DateNum, NumPeriods);
                    break;
                case (DatePeriod.HalfYear):
                    Result = AddHalfYearsToDay(DateNum, NumPeriods);
                    break;
                case (DatePeriod.Year):
                    Result = AddYearsToDay(DateNum, NumPeriods);
                    break;
            }

            // A Period not covered by the switch returns 0, which is day 1899-12-30, not DateNum.
            return Result;

        }

        /// <summary>
        /// Calculates the last day number corresponding to a specific month.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 LastDayOfMonth(Int32 Month, Int32 Year)
        {
            Int32 Result;
            try
            {
                // Return date of first day in next month -1
                Result = DateToNumber(new DateTime(Year, Month, 1).AddMonths(1)) - 1;            

                return Result;

            }
            catch (Exception e)
            {
                throw new Exception("Error in LastDayOfMonth(): " + e.Message);
            }
        }

        /// <summary>
        /// Calculates the last day number corresponding to a specific quarter.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 LastDayOfQuarter(Int32 Quarter, Int32 Year)
        {
            Int32 Result;
            try
            {
                // Return date of first day in next month -1
                Result = DateToNumber(new DateTime(Year, Quarter * 3, 1).AddMonths(1)) - 1;            

                return Result;

            }
            catch (Exception e)
            {
                throw new Exception("Error in LastDayOfQuarter(): " + e.Message);
            }
        }

        /// <summary>
        /// Calculates the last day number corresponding to a specific half year.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 LastDayOfHalfYear(Int32 HalfYear, Int32 Year)
        {
            Int32 Result;
            try
            {
                // Return date of first day in next month -1
                Result = DateToNumber(new DateTime(Year, HalfYear * 6, 1).AddMonths(1)) - 1;            

                return Result;

            }
            catch (Exception e)
            {
                throw new Exception("Error in LastDayOfHalfYear(): " + e.Message);
            }
        }

        /// <summary>
        /// Calculates the last day number corresponding to a specific year.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 LastDayOfYear(Int32 Year)
        {
            Int32 Result;
            try
            {
                // Return date of first day in next month -1
                Result = DateToNumber(new DateTime(Year, 12, 1).AddMonths(1)) - 1;            

                return Result;

            }
            catch (Exception e)
            {
                throw new Exception("Error in LastDayOfYear(): " + e.Message);
            }
        }

        /// <summary>
        /// Calculates the week day number corresponding to a day number (defined in the title).
        /// Monday=1, Tuesday=2, etc., during weekend Saturday=6, Sunday=7.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 WeekDay(Int32 DateNum)
        {
            // .NET numbers Sunday as 0. The switch remaps the days so the week runs Monday=1
            // through Sunday=7.
            DayOfWeek WeekDay = NumberToDate(DateNum).DayOfWeek;

            Int32 Result = 0;
            switch (WeekDay)
            {
                case DayOfWeek.Monday:	// Mo.
                    Result = 1;
                    break;

                case DayOfWeek.Saturday:	// Sa.
                    Result = 6;
                    break;

                case DayOfWeek.Sunday:	// Su.
                    Result = 7;
                    break;

                case DayOfWeek.Thursday:	// Thur.
                    Result = 4;
                    break;

                case DayOfWeek.Friday:	// Fr.
                    Result = 5;
                    break;

                case DayOfWeek.Tuesday:	// Tu.
                    Result = 2;
                    break;

                case DayOfWeek.Wednesday:	// We.
                    Result = 3;
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Returns which day of the month this date falls on. The value returned can be 
        /// from 1 to 31.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DayOfMonth(Int32 DateNum)
        {
            return NumberToDate(DateNum).Day;
        }

        /// <summary>
        /// Returns which day of the quarter this date falls on. The value returned can be 
        /// from 1 to 92.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DayOfQuarter(Int32 DateNum)
        {
            if (Month(DateNum) <= 3)
            {
                return DateNum - DayToNumber(1, 1, Year(DateNum)) + 1;
            }
            else
            {
                // Subtracting the previous quarter's last day numbers the days from 1. For
                // example, in quarter 2, April 1 minus March 31 gives 1. Months 1 to 3 take the
                // branch above because there is no previous quarter in the same year.
                return DateNum - LastDayOfQuarter((int)Math.Ceiling(Month(DateNum) / (double)3) - 1, Year(DateNum));
            }
        }

        /// <summary>
        /// Returns which day of the half year this date falls on. The value returned can be 
        /// from 1 to 184.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DayOfHalfYear(Int32 DateNum)
        {
            if (Month(DateNum) <= 6)
            {
                return DateNum - DayToNumber(1, 1, Year(DateNum)) + 1;
            }
            else
            {
                // Counting from June 30 makes July 1 day 1 of the second half-year.
                return DateNum - DayToNumber(30, 6, Year(DateNum));
            }
        }

        /// <summary>
        /// Returns which day of the year this date falls on. The value returned can be 
        /// from 1 to 366.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Int32 DayOfYear(Int32 DateNum)
        {
            return NumberToDate(DateNum).DayOfYear;
        }

        /// <summary>
        /// Checks if two day numbers (defined in the title) are in the same period (defined by PeriodCondition).
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Boolean IsSamePeriod(Int32 d1, Int32 d2, PeriodCondition o)
        {
            // The year is compared first because HalfYear, Quarter and Month repeat every year.
            switch (o)
            {
                case PeriodCondition.SameHalfYear:
                    if (Year(d1) == Year(d2) && HalfYear(d1) == HalfYear(d2))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case PeriodCondition.SameQuarter:
                    if (Year(d1) == Year(d2) && Quarter(d1) == Quarter(d2))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case PeriodCondition.SameYear:
                    if (Year(d1) == Year(d2))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                case PeriodCondition.SameMonth:
                    if (Year(d1) == Year(d2) && Month(d1) == Month(d2))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                // None accepts any pair of dates, so only MaxDistance can reject a candidate.
                case PeriodCondition.None:
                    return true;

                // A PeriodCondition value not listed here rejects every candidate.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Finds a date (SourceDate) in a set of dates (defined by Dates).
        /// If no SearchLogic is defined, the function
        /// just goes up to the date TargetDate, and finds 
        /// the first smaller or equal date which is in the set of dates (define SourceDate). 
        /// If SearchLogic is Previous, it finds the day or records the earlier; if it's Next, it finds the later day.
        /// If MaxDistance is defined, IfSourceFound will be set to false when
        /// distance SourceDate-TargetDate is
        /// larger than the value given with MaxDistance.
        /// If there is no previous or equal date in the set, 
        /// ValidCurveSourceDateFound is set to false.
        /// PeriodCond defines the condition in which the SourceDate needs to be relative to TargetDate. For example,
        /// None means no condition, SameYear means that TargetDate and SourceDate need to be within the same year
        /// for it to be valid. This only applies if SearchLogic is not Exact.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FindSourceDate(NumVector Dates, Int32 TargetDate, SearchLogic SearchLog, PeriodCondition PeriodCond, 
            Int32 MaxDistance, out Int32 SourceDate, out Int32 SourceDateInd, out Boolean IfSourceFound, out String Warning, Boolean IfDatesSorted = false)
        {
            try
            {
                // Both checks run before the out parameters are assigned; when they throw, the
                // catch below rewraps the message and nothing is returned.
                if (Dates == null || Dates.IsEmpty)
                {
                    throw new Exception("Dates not yet defined.");
                }

                if (!NumVector.IsUnique(Dates))
                {
                    throw new Exception("Dates does not contain unique values.");
                }

                SourceDate = 0;
                SourceDateInd = 0;
                IfSourceFound = false;
                Warning = "";
                
                Boolean ifElementFound;
                // The exact match is tried before any sorting, so an exact hit returns its
                // position in Dates as given and skips both the period condition and MaxDistance,
                // whatever SearchLog is.
                Int32 ElementInd = Vector<Int32>.FindElementInSet<Int32>(TargetDate,Dates,out ifElementFound);

                // If TargetDate is found in the set ValidCurveDates just 
                // return. Otherwise continue
                if (ifElementFound)
                {
                    IfSourceFound = true;
                    SourceDate = TargetDate;
                    SourceDateInd = ElementInd;
                    return;
                }
                else
                {
                    #region Finding the source date, based on constraint
                    NumVector DatesSorted;
                    NumVector TempVector;

                    // With IfDatesSorted the caller promises ascending order, and the identity
                    // sequence makes SourceDateInd the position within Dates itself. Otherwise
                    // Sort1 returns the permutation, so TempVector[k] is the original index of the
                    // k-th smallest date.
                    if (IfDatesSorted)
                    {
                        DatesSorted = Dates;
                        TempVector = NumVector.CreateSequenceVector(0, 1, Dates.nLength);  // Only sequence numbers
                    }
                    else
                    {
                        DatesSorted = NumVector.Sort1(Dates, out TempVector);
                    }

                    // SourceDateInd goes up to the SourceDate in applicable vectors
                    Int32 ctr = 0;
                    Int32 nLength = DatesSorted.nLength;
                    switch (SearchLog)
                    {
                        case SearchLogic.Previous:

                            // If TargetDate is smaller or equal than the smallest SensDate then
                            // a smaller date than the smallest date in the set can't fill the
                            // conditions (we only look for a date Previous to TargetDate) and we therefore give up
                            if (DatesSorted[0] > TargetDate)
                            {
                                IfSourceFound = false;
                                return;
                            }

                            ctr = nLength-1;
                            // The scan walks down from the largest date to the first one not after
                            // TargetDate. For example, with sorted [10, 20, 30] and TargetDate 25
                            // it stops at index 1 (20).
                            while (DatesSorted[ctr] > TargetDate && ctr > 0)
                            {
                                ctr = ctr - 1;
                            }

                            break;

                        case SearchLogic.Next:

                            // If TargetDate is larger or equal than the largest SensDate then
                            // a larger date than the largest date in the set can't fill the
                            // conditions (we only look for a date Next to TargetDate) and we therefore give up
                            if (TargetDate > DatesSorted[nLength-1])
                            {
                                IfSourceFound = false;
                                return;
                            }

                            ctr = 0;
                            // For example, with sorted [10, 20, 30] and TargetDate 25 the scan
                            // stops at index 2 (30).
                            while (DatesSorted[ctr] < TargetDate && ctr < nLength-1)
                            {
                                ctr = ctr + 1;
                            }

                            break;

                        case SearchLogic.Nearest:

                            // A target outside the span of the set has only one neighbour, so that
                            // neighbour is taken here. The period and distance checks further down
                            // can still reject it.
                            if (DatesSorted[0] > TargetDate)
                            {
                                // Source date is the nearest, i.e. the first date in the set:
                                ctr = 0;
                                break;
                            }

                            if (TargetDate > DatesSorted[nLength - 1])
                            {
                                // Source date is the nearest, i.e. the last date in the set:
                                ctr = nLength - 1;
                                break;
                            }

                            // Find the first smaller date
                            ctr = nLength - 1;

                            // An exact hit was handled above and both bounds were just excluded,
                            // so the scan ends with DatesSorted[ctr] < TargetDate <
                            // DatesSorted[ctr+1], and ctr+1 is in range.
                            while (DatesSorted[ctr] > TargetDate && ctr > 0)
                            {
                                ctr = ctr - 1;
                            }

                            // Now TargetDate > DatesSorted[ctr] and TargetDate < DatesSorted[ctr+1] (at least tehre exist next value)

                            Int32 PrevNearestInd;
                            Int32 NextNearestInd;

                            // If one of the dates does not fulfil the PeriodCondition, the other one is chosen.
                            // But if both dates apply, the nearest one is chosen.

                            if (TargetDate - DatesSorted[ctr] <= DatesSorted[ctr + 1] - TargetDate)
                            {
                                PrevNearestInd = ctr;
                                NextNearestInd = ctr+1;
                            }
                            else
                            {
                                PrevNearestInd = ctr + 1;
                                NextNearestInd = ctr;
                            }

                            // The farther neighbour wins only when the closer one fails PeriodCond
                            // and the farther one meets it. In every other case the closer one
                            // stays and the check below decides.
                            if (!IsSamePeriod(DatesSorted[PrevNearestInd], TargetDate, PeriodCond) && IsSamePeriod(DatesSorted[NextNearestInd], TargetDate, PeriodCond))
                            {
                                ctr = NextNearestInd;
                            }
                            else
                            {
                                ctr = PrevNearestInd;
                            }
                            
                            break;

                        case SearchLogic.Exact:
                            
                            // Exact never falls back to a neighbour; reaching here means the exact
                            // lookup above already failed.
                            Warning = "No valid source period or exact match found.";
                            IfSourceFound = false;
                            return;
                    }

                    // Mapping through TempVector turns a position in the sorted vector into an
                    // index of the Dates argument.
                    SourceDate = DatesSorted[ctr];
                    SourceDateInd = TempVector[ctr];

                    // SourceDate and SourceDateInd are filled before this rejection, so a caller
                    // sees the rejected candidate even though IfSourceFound is false.
                    if (SearchLog != SearchLogic.Exact && !IsSamePeriod(SourceDate, TargetDate, PeriodCond))
                    {
                        // Condition not fulfilled
                        IfSourceFound = false;
                        Warning = "Source period is not in the right period, relative to target period.";
                        return;
                    }

                    // Distance is measured in whole days in both directions, so MaxDistance 0
                    // accepts only an exact hit. This method does not itself reject a negative
                    // MaxDistance; SimpleDateSampler and FindDateRange_sec do.
                    if (SearchLog != SearchLogic.Exact && Math.Abs(SourceDate - TargetDate) > MaxDistance)
                    {
                        IfSourceFound = false;
                        Warning = "Distance between source and target period exceeds maximum allowed value.";
                    }
                    else
                    {
                        IfSourceFound = true;
                    }
                #endregion
                }

            }

            catch (Exception e)
            {
                // Every failure, including the input checks above, leaves this method as a plain
                // Exception whose message carries the inner message.
                throw new Exception("Error in FindSourceDate(), src.function "  + "; ErrMsg: " + e.Message);
            }
        }

        /// <summary>
        /// Calculates sample day numbers, source day numbers, and source date indices (i.e. sample date, the closest date to
        /// the sample date, and its index number in the vector of dates) for a set of days (SampleDates) given in relation to
        /// a set of dates (Source dates). Dates can be equal or Previous or Next, depending
        /// on the SearchLogic. These vector cab eb used to build e.g. NumVector references that can then be used to directly
        /// reference data series.
        /// Once these vectors are calculated, the rest becomes simple. For
        /// instance, if each date in the set of Source Dates can be found
        /// in the set of Sample Dates, the vector v=R[SourceIndices]
        /// where R is a large set of dates for a specific series SR
        /// gives the values SR for the dates in Source Dates.
        /// Then the rest can be done using common functions.
        /// Warnings is
        /// a string in which all possible warnings are stored.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SimpleDateSampler(NumVector Dates, NumVector TargetDates, SearchLogic SearchLog, 
            PeriodCondition PeriodCond, Int32 MaxDistance, out NumVector SourceDates, out NumVector SourceDateIndices,
            out Boolean IfAllSourcesFound, out String Warnings)
        {
            try
            {
                if (Dates == null || Dates.IsEmpty)
                {
                    throw new Exception("Dates not yet defined.");
                }

                if (!NumVector.IsUnique(Dates))
                {
                    throw new Exception("Dates does not contain unique values.");
                }

                if (TargetDates == null || TargetDates.IsEmpty)
                {
                    throw new Exception("TargetDates not yet defined.");
                }

                if (MaxDistance < 0)
                {
                    throw new Exception("MaxDistance must be positive.");
                }

                // Set up the return values

                SourceDates = new NumVector(TargetDates.nLength);
                SourceDateIndices = new NumVector(TargetDates.nLength);

                Warnings = "";
                IfAllSourcesFound = true;
                
                Int32 TargetDate,SourceDate,SourceDateInd;
                Boolean IfThisSourceFound;
                String Warning;
                    
                // Sort dates
                NumVector DatesSorted;
                
                NumVector TempVector;
                // Sorting once here lets each FindSourceDate call skip its own sort by passing
                // IfDatesSorted true.
                DatesSorted=NumVector.Sort1(Dates, out TempVector);

                // Get source dates etc for each target date
                for (Int32 i=0;i<TargetDates.nLength;i++)
                {
                    TargetDate=TargetDates[i];
                                             
                    // Because DatesSorted is passed with IfDatesSorted true, the returned
                    // SourceDateInd is a position in DatesSorted, for an exact hit as well as a
                    // neighbour.
                    FindSourceDate(DatesSorted, TargetDate, SearchLog, PeriodCond, MaxDistance, 
                        out SourceDate,out SourceDateInd,out IfThisSourceFound,out Warning,true);
                        
                    if (IfThisSourceFound)
                    {
                        SourceDates[i] = SourceDate;
                        // TempVector maps the sorted position back to the index in the caller's
                        // Dates, which is what SourceDateIndices must hold.
                        SourceDateIndices[i] = TempVector[SourceDateInd];
                    }
                    else
                    {
                        // The index is set to -1 as the "not found" marker. SourceDate is still
                        // copied, so it may be 0 or a rejected candidate rather than a usable
                        // date.
                        SourceDates[i] = SourceDate;
                        SourceDateIndices[i] = -1;
                        IfAllSourcesFound = false;
                        // Each failed target adds one line to Warnings, so the number of lines
                        // equals the number of missing sources.
                        Warnings = Warnings + "Date: " + NumberToDateString(TargetDate) + " - " + 
                            Warning + Environment.NewLine;
                    }
                }
            }

            catch (Exception e)
            {
                throw new Exception("Error in SimpleDateSampler(): " + e.Message);
            }
        }

        /// <summary>
        /// Generates a vector of day numbers (SampleDates) within a given range of dates (defined by StartPeriodNo, 
        /// StartYear, EndPeriodNo, EndYear, Period), plus corresponding start and end
        /// dates are returned optionally in the variables PeriodStartDays and PeriodEndDays. 
        /// The range goes from the first day of 
        /// the StartPeriodNo of StartYear to the last day of PeriodNo of EndYear.
        /// Period is: Day,Month,Quarter,HalfYear,Year.
        /// DaysInPeriod is a vector that defines which sample dates are chosen: 
        /// e.g. day 3 (e.g. the 3rd business day),
        /// day 10 (e.g. the 10th business day), day -1 (the last day in the period), etc...
        /// If Period is Day, the function returns all dates within the range.
        /// If AllowWeekDays is empty, all days are considered OK.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateSampleDates_sec(Int32 StartPeriodNo, Int32 StartYear, Int32 EndPeriodNo,
            Int32 EndYear, DatePeriod Period, NumVector DaysInPeriod, NumVector AllowWeekDays, 
            out NumVector SampleDates, out NumVector PeriodStartDays, out NumVector PeriodEndDays)
        {
            try
            {
                Int32 FirstTargetDay=0; Int32 LastTargetDay=0;

                // DaysInPeriod is required unless Period is Day
                if (Period!=DatePeriod.Day)
                {
                    if (DaysInPeriod == null || DaysInPeriod.IsEmpty)
                    {
                        throw new Exception("DaysInPeriod not yet defined, and Period not Day.");
                    }
                }

                if (DaysInPeriod == null || DaysInPeriod.IsEmpty)
                    DaysInPeriod = new NumVector();   // For null vector
                else
                    DaysInPeriod = NumVector.Unique(DaysInPeriod);

                if (AllowWeekDays == null || AllowWeekDays.IsEmpty)
                    AllowWeekDays = new NumVector();  // For null vector
                else
                    AllowWeekDays = NumVector.Unique(AllowWeekDays);

                switch (Period)
                {
                    case (DatePeriod.Day):

                        // For Day, the period numbers are day-of-year offsets from January 1. For
                        // example, StartPeriodNo 32 gives January 1 + 31 days = February 1.
                        FirstTargetDay = DayToNumber(1, 1, StartYear) + StartPeriodNo - 1;
                        LastTargetDay = DayToNumber(1, 1, EndYear) + EndPeriodNo - 1;

                        break;

                    case (DatePeriod.Month):

                        FirstTargetDay = DayToNumber(1, StartPeriodNo, StartYear);
                        LastTargetDay = LastDayOfMonth(EndPeriodNo, EndYear);

                        break;

                    case (DatePeriod.Quarter):

                        // Quarter n starts in month (n-1)*3+1. For example, quarter 3 starts on
                        // the first of month 7.
                        FirstTargetDay = DayToNumber(1, (StartPeriodNo - 1) * 3 + 1, StartYear);
                        LastTargetDay = LastDayOfQuarter(EndPeriodNo, EndYear);

                        break;

                    case (DatePeriod.HalfYear):

                        // Half-year n starts in month (n-1)*6+1, so half-year 2 starts on the
                        // first of month 7.
                        FirstTargetDay = DayToNumber(1, (StartPeriodNo - 1) * 6 + 1, StartYear);
                        LastTargetDay = LastDayOfHalfYear(EndPeriodNo, EndYear);

                        break;

                    case (DatePeriod.Year):

                        FirstTargetDay = DayToNumber(1, 1, StartYear);
                        LastTargetDay = LastDayOfYear(EndYear);

                        break;

                }

                // With no matching case, for example an undefined Period value, both bounds stay 0
                // and pass this check.
                if (FirstTargetDay > LastTargetDay)
                {
                    throw new Exception("Date ranges defined in the wrong order -> FirstTargetDay>LastTargetDay.");
                }

                List<Int32> AllAvailableDates = new List<Int32>();

                List<Int32> AllStartDates = new List<Int32>();
                List<Int32> AllEndDates = new List<Int32>();


                if (Period == DatePeriod.Day) // All dates will be considered
                {
                    // For Day every date in the inclusive range is kept, LastTargetDay -
                    // FirstTargetDay + 1 values. DaysInPeriod plays no part, and the period loop
                    // below never runs.
                    AllAvailableDates = new List<Int32>((NumVector.CreateSequenceVector(FirstTargetDay, 1, LastTargetDay - FirstTargetDay + 1).toArray));
                }

                Int32 StartDate;
                Int32 EndDate;

                StartDate = FirstTargetDay;
                // EndDate is the day before the next period begins. For a Month period starting on
                // January 1 it is January 31.
                EndDate = AddPeriodsToDay(FirstTargetDay, 1, Period) - 1;

                // Maximum absolute value of DaysInPeriod for each period
                Dictionary<DatePeriod, Int32> dictSum = new Dictionary<DatePeriod, Int32>();
                // Caps on |DaysInPeriod| per period type. They equal the length of the shortest
                // such period (February, a 90-day first quarter, a non-leap year), so for Month,
                // Quarter and Year a valid index never leaves the period. Day has no entry because
                // the loop never runs for Day.
                dictSum.Add(DatePeriod.Month, 28);
                dictSum.Add(DatePeriod.Quarter, 90);
                dictSum.Add(DatePeriod.HalfYear, 180);
                dictSum.Add(DatePeriod.Year, 365);

                // Only whole periods are produced. The loop stops once a period's last day would
                // pass LastTargetDay, and StartPeriodNo / EndPeriodNo alignment determines where
                // that happens.
                while (Period != DatePeriod.Day && EndDate <= LastTargetDay)
                {

                    AllStartDates.Add(StartDate);
                    AllEndDates.Add(EndDate);

                    for (Int32 i = 0; i < DaysInPeriod.nLength; i++)
                    {
                        // DaysInPeriod is checked inside the loop, so a bad value is reported only
                        // if at least one period is generated.
                        if (DaysInPeriod[i] == 0)
                        {
                            throw new Exception("DaysInPeriod has an index value 0, which is not allowed.");
                        }

                        if (Math.Abs(DaysInPeriod[i]) > dictSum[Period])
                        {
                            throw new Exception("Values in DaysInPeriod may not exceed: " + dictSum[Period] + " for Period " + Period.ToString() + ".");
                        }

                        // Positive values count forward from the first day and negative ones back
                        // from the last. For example, in a 31-day month 3 gives StartDate + 2 and
                        // -1 gives EndDate.
                        if (DaysInPeriod[i]>0)
                        {
                            AllAvailableDates.Add(StartDate + DaysInPeriod[i] - 1);
                        }
                        else
                        {
                            AllAvailableDates.Add(EndDate + DaysInPeriod[i] + 1);
                        }

                    }

                    // Each period starts the day after the previous one ended, so periods neither
                    // overlap nor leave gaps.
                    StartDate = EndDate + 1;
                    EndDate = AddPeriodsToDay(StartDate, 1, Period) - 1;

                }


                // For Day both of these are empty, since no period is ever recorded.
                PeriodStartDays=new NumVector(AllStartDates.ToArray());
                PeriodEndDays=new NumVector(AllEndDates.ToArray());

                List<Int32> FinalWeekDays = new List<Int32>();

                if (AllowWeekDays.IsEmpty)
                {
                    // With no weekday filter the candidate list is used as is, in period order,
                    // and duplicates are possible only if distinct DaysInPeriod values land on the
                    // same day.
                    FinalWeekDays = AllAvailableDates;
                }
                else
                {
                    for (Int32 i = 0; i < AllAvailableDates.Count; i++)
                    {
                        // The values in AllowWeekDays must use WeekDay's numbering, Monday=1
                        // through Sunday=7.
                        if (NumVector.IfValueFoundInSet(WeekDay(AllAvailableDates[i]), AllowWeekDays))
                        {
                            FinalWeekDays.Add(AllAvailableDates[i]);
                        }
                    }

                }

                if (FinalWeekDays.Count > 0)
                {
                    SampleDates = new NumVector(FinalWeekDays.ToArray());
                }
                else
                {
                    SampleDates=new NumVector();
                }
                  
            }
            catch (Exception e)
            {
                throw new Exception("Error in GenerateSampleDates(): " + e.Message);
            }
        }

        /// <summary>
        /// Generates a vector of day numbers (SampleDates) within a given range of dates (FirstDayOfRange, 
        /// LastDayOfRange), so that only the ones that match the
        /// 'criteria' are included:
        /// 1) AllowMonthDays: Only sample days which are on AllowMonthDays are included. E.g
        /// if AllowMonthDays=[1,-1], only day 1 and the last day of the month are considered.
        /// If AllowMonthDays is empty, all days are considered OK.
        /// 2) AllowWeekDays: if the resulting date is not on AllowWeekDays, it is excluded
        /// If AllowWeekDays is empty, all days are considered OK.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateMonthlySampleDates_sec(Int32 FirstDayOfRange, Int32 LastDayOfRange, 
            NumVector AllowMonthDays, NumVector AllowWeekDays, out NumVector SampleDates)
        {
            try
            {

                if (FirstDayOfRange > LastDayOfRange)
                {
                    throw new Exception("Date ranges defined in the wrong order -> FirstDayOfRange>LastDayOfRange).");
                }

                if (AllowMonthDays == null || AllowMonthDays.IsEmpty)
                    AllowMonthDays = new NumVector(); // For null vector
                else
                    AllowMonthDays = NumVector.Unique(AllowMonthDays);

                if (AllowWeekDays == null || AllowWeekDays.IsEmpty)
                    AllowWeekDays = new NumVector(); // For null vector
                else
                    AllowWeekDays = NumVector.Unique(AllowWeekDays);

                // Create a list of dates which will hold the results.
                List<Int32> FinalDates = new List<Int32>();  // These variables hold the final dates

                Boolean ifAllowedInMonthDays;
                Boolean ifAllowedInWeekDays;

                // Every day in the inclusive range is tested, so the cost grows with the range
                // length times the number of allowed day values.
                for (Int32 dn = FirstDayOfRange; dn <= LastDayOfRange; dn++)
                {
                    ifAllowedInMonthDays = false; ifAllowedInWeekDays = false;

                    // Find out if day number dn fulfils the conditions AllowMonthDays

                    if (AllowMonthDays.IsEmpty) // No month days defined
                    {
                        ifAllowedInMonthDays = true;
                    }
                    else
                    {
                        for (Int32 i = 0; i < AllowMonthDays.nLength; i++)
                        {
                            if (AllowMonthDays[i] == 0)
                            {
                                throw new Exception("AllowMonthDays has an index value 0, which is not allowed.");
                            }

                            // No month is shorter than 28 days, so with this cap every allowed
                            // index exists in every month.
                            if (Math.Abs(AllowMonthDays[i]) > 28)
                            {
                                throw new Exception("Values in AllowMonthDays may not exceed 28.");
                            }

                            if (AllowMonthDays[i] > 0 && DayOfMonth(dn) == AllowMonthDays[i])
                            {
                                ifAllowedInMonthDays = true;
                                break;
                            }
                            else if (AllowMonthDays[i] < 0 && dn == LastDayOfMonth(Month(dn), Year(dn)) + AllowMonthDays[i] + 1)
                            {
                                ifAllowedInMonthDays = true;
                                break;
                            }
                        }
                    }

                    // Find out if day number dn fulfils the conditions AllowWeekDays
                    if (ifAllowedInMonthDays)
                    {

                        // WeekDay numbering applies here as well: Monday=1 through Sunday=7.
                        if (AllowWeekDays.IsEmpty)  // No week days defined
                        {
                            ifAllowedInWeekDays = true;
                        }
                        else if (NumVector.IfValueFoundInSet(WeekDay(dn), AllowWeekDays))
                        {
                            ifAllowedInWeekDays = true;
                        }

                        // Find out if day number dn fulfils the conditions AllowMonthDays and AllowWeekDays
                        if (ifAllowedInMonthDays == true)
                        {
                            if (ifAllowedInWeekDays == true)
                            {
                                // If ifAllowed make day number dn to a member of FinalWeekDays
                                if (ifAllowedInMonthDays == true) // And
                                {
                                     FinalDates.Add(dn);
                                }
                            }
                        }
                    }
                }

                if (FinalDates.Count > 0)
                {
                     SampleDates=new NumVector(FinalDates.ToArray());
                }
                else
                {
                    SampleDates=new NumVector();
                }

            }
            catch (Exception e)
            {
                throw new Exception("Error in GenerateMonthlySampleDates(): " + e.Message);
            }
        }

        /// <summary>
        /// Calls GenerateMonthlySampleDates_sec.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateMonthlySampleDates(Int32 FirstDayOfRange, Int32 LastDayOfRange,
            NumVector AllowMonthDays, NumVector AllowWeekDays, out NumVector SampleDates)
        {
            GenerateMonthlySampleDates_sec(FirstDayOfRange, LastDayOfRange, AllowMonthDays,
                AllowWeekDays, out SampleDates);
        }

        /// <summary>
        /// Generates a vector of day numbers (SampleDates) within a given range of dates (FirstDayOfRange, 
        /// LastDayOfRange), so that only the ones that sats the
        /// 'criteria' are included:
        /// 1) AllowQuarterDays: Only sample days which are on AllowQuarterDays are included. 
        /// If AllowQuarterDays is empty, all days are considered OK.
        /// 2) AllowWeekDays: if the resulting date is not on AllowWeekDays, it is excluded
        /// If AllowWeekDays is empty, all days are considered OK.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateQuarterlySampleDates_sec(Int32 FirstDayOfRange, Int32 LastDayOfRange, 
            NumVector AllowQuarterDays, NumVector AllowWeekDays, out NumVector SampleDates)
        {
            try
            {

                if (FirstDayOfRange > LastDayOfRange)
                {
                    throw new Exception("Date ranges defined in the wrong order -> FirstDayOfRange>LastDayOfRange).");
                }

                if (AllowQuarterDays == null || AllowQuarterDays.IsEmpty)
                    AllowQuarterDays = new NumVector(); // For null vector
                else
                    AllowQuarterDays = NumVector.Unique(AllowQuarterDays);

                if (AllowWeekDays == null || AllowWeekDays.IsEmpty)
                    AllowWeekDays = new NumVector(); // For null vector
                else
                    AllowWeekDays = NumVector.Unique(AllowWeekDays);

                // Create a list of dates which will hold the results.
                List<Int32> FinalDates = new List<Int32>();  // These variables hold the final dates

                Boolean ifAllowedInQuarterDays;
                Boolean ifAllowedInWeekDays;

                for (Int32 dn = FirstDayOfRange; dn <= LastDayOfRange; dn++)
                {
                    ifAllowedInQuarterDays = false; ifAllowedInWeekDays = false;

                    // Find out if day number dn fulfils the conditions AllowQuarterDays

                    if (AllowQuarterDays.IsEmpty) // No quarter days defined
                    {
                        ifAllowedInQuarterDays = true;
                    }
                    else
                    {
                        for (Int32 i = 0; i < AllowQuarterDays.nLength; i++)
                        {
                            if (AllowQuarterDays[i] == 0)
                            {
                                throw new Exception("AllowQuarterDays has an index value 0, which is not allowed.");
                            }

                            // The shortest quarter has 90 days, so with this cap every index
                            // refers to a day inside any quarter.
                            if (Math.Abs(AllowQuarterDays[i]) > 90)
                            {
                                throw new Exception("Values in AllowQuarterDays may not exceed 90.");
                            }

                            // DayOfQuarter counts from 1 on the quarter's first day. For example,
                            // April 1 is day 1 of quarter 2.
                            if (AllowQuarterDays[i] > 0 && DayOfQuarter(dn) == AllowQuarterDays[i])
                            {
                                ifAllowedInQuarterDays = true;
                                break;
                            }
                            else if (AllowQuarterDays[i] < 0 && dn == LastDayOfQuarter(Quarter(dn), Year(dn)) + AllowQuarterDays[i] + 1)
                            {
                                ifAllowedInQuarterDays = true;
                                break;
                            }
                        }
                    }

                    // Find out if day number dn fulfils the conditions AllowWeekDays
                    if (ifAllowedInQuarterDays)
                    {

                        if (AllowWeekDays.IsEmpty)  // No week days defined
                        {
                            ifAllowedInWeekDays = true;
                        }
                        else if (NumVector.IfValueFoundInSet(WeekDay(dn), AllowWeekDays))
                        {
                            ifAllowedInWeekDays = true;
                        }

                        // Find out if day number dn fulfils the conditions AllowQuarterDays and AllowWeekDays
                        if (ifAllowedInQuarterDays == true)
                        {
                            if (ifAllowedInWeekDays == true)
                            {
                                // If ifAllowed make day number dn to a member of FinalWeekDays
                                if (ifAllowedInQuarterDays == true) // And
                                {
                                    FinalDates.Add(dn);
                                }
                            }
                        }
                    }
                }

                if (FinalDates.Count > 0)
                {
                    SampleDates = new NumVector(FinalDates.ToArray());
                }
                else
                {
                    SampleDates = new NumVector();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error in GenerateQuarterlySampleDates(): " + e.Message);
            }
        }

        /// <summary>
        /// Calls GenerateQuarterlySampleDates_sec.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateQuarterlySampleDates(Int32 FirstDayOfRange, Int32 LastDayOfRange,
            NumVector AllowQuarterDays, NumVector AllowWeekDays, out NumVector SampleDates)
        {
            GenerateQuarterlySampleDates_sec(FirstDayOfRange, LastDayOfRange, AllowQuarterDays,
                AllowWeekDays, out SampleDates);
        }

        /// <summary>
        /// Generates a vector of day numbers (SampleDates) within a given range of dates (FirstDayOfRange, 
        /// LastDayOfRange), so that only the ones that sats the
        /// 'criteria' are included:
        /// 1) AllowYearDays: Only sample days which are on AllowYearDays are included. 
        /// If AllowYearDays is empty, all days are considered OK.
        /// 2) AllowWeekDays: if the resulting date is not on AllowWeekDays, it is excluded
        /// If AllowWeekDays is empty, all days are considered OK.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GenerateYearlySampleDates_sec(Int32 FirstDayOfRange, Int32 LastDayOfRange, 
            NumVector AllowYearDays, NumVector AllowWeekDays, out NumVector SampleDates)
        {
            try
            {
                if (FirstDayOfRange > LastDayOfRange)
                {
                    throw new Exception("Date ranges defined in the wrong order -> FirstDayOfRange>LastDayOfRange).");
                }

                if (AllowYearDays == null || AllowYearDays.IsEmpty)
                    AllowYearDays = new NumVector(); // For null vector
                else
                    AllowYearDays = NumVector.Unique(AllowYearDays);

                if (AllowWeekDays == null || AllowWeekDays.IsEmpty)
                    AllowWeekDays = new NumVector(); // For null vector
                else
                    AllowWeekDays = NumVector.Unique(AllowWeekDays);

                // Create a list of dates which will hold the results.
                List<Int32> FinalDates = new List<Int32>();  // These variables hold the final dates

                Boolean ifAllowedInYearDays;
                Boolean ifAllowedInWeekDays;

                for (Int32 dn = FirstDayOfRange; dn <= LastDayOfRange; dn++)
                {
                    ifAllowedInYearDays = false; ifAllowedInWeekDays = false;

                    // Find out if day number dn fulfils the conditions AllowYearDays

                    if (AllowYearDays.IsEmpty) // No year days defined
                    {
                        ifAllowedInYearDays = true;
                    }
                    else
                    {
                        for (Int32 i = 0; i < AllowYearDays.nLength; i++)
                        {
                            if (AllowYearDays[i] == 0)
                            {
                                throw new Exception("AllowYearDays has an index value 0, which is not allowed.");
                            }

                            // A non-leap year has 365 days, so with this cap every index refers to
                            // a day inside any year.
                            if (Math.Abs(AllowYearDays[i]) > 365)
                            {
                                throw new Exception("Values in AllowYearDays may not exceed 365.");
                            }

                            if (AllowYearDays[i] > 0 && DayOfYear(dn) == AllowYearDays[i])
                            {
                                ifAllowedInYearDays = true;
                                break;
                            }
                            else if (AllowYearDays[i] < 0 && dn == LastDayOfYear(Year(dn)) + AllowYearDays[i] + 1)
                            {
                                ifAllowedInYearDays = true;
                                break;
                            }
                        }
                    }

                    // Find out if day number dn fulfils the conditions AllowWeekDays
                    if (ifAllowedInYearDays)
                    {

                        if (AllowWeekDays.IsEmpty)  // No week days defined
                        {
                            ifAllowedInWeekDays = true;
                        }
                        else if (NumVector.IfValueFoundInSet(WeekDay(dn), AllowWeekDays))
                        {
                            ifAllowedInWeekDays = true;
                        }

                        // Find out if day number dn fulfils the conditions AllowYearDays and AllowWeekDays
                        if (ifAllowedInYearDays == true)
                        {
                            if (ifAllowedInWeekDays == true)
                            {
                                // If ifAllowed make day number dn to a member of FinalWeekDays
                                if (ifAllowedInYearDays == true) // And
                                {
                                    FinalDates.Add(dn);
                                }
                            }
                        }
                    }
                }

                if (FinalDates.Count > 0)
                {
                    SampleDates = new NumVector(FinalDates.ToArray());
                }
                else
                {
                    SampleDates = new NumVector();
                }
            }
            catch (Exception e)
            {
                throw new Exception("Error in GenerateYearlySampleDates(): " + e.Message);
            }
        }

        /// <summary>
        /// Calls GenerateYearlySampleDates_sec.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GenerateYearlySampleDates(Int32 FirstDayOfRange, Int32 LastDayOfRange,
            NumVector AllowYearDays, NumVector AllowWeekDays, out NumVector SampleDates)
        {
            GenerateYearlySampleDates_sec(FirstDayOfRange, LastDayOfRange, AllowYearDays,
                AllowWeekDays, out SampleDates);
        }

        /// <summary>
        /// Returns the indices of the dates in Dates that fall in the range FirstDayOfRange - LastDayOfRange
        /// (inclusive) and fit the following criteria: the day of the month is in the vector AllowMonthDays,
        /// and the week day is in the vector AllowWeekDays. Empty vectors mean no condition.
        /// </summary>
        /// <param name="Dates"></param>
        /// <param name="FirstDayOfRange"></param>
        /// <param name="LastDayOfRange"></param>
        /// <param name="AllowMonthDays"></param>
        /// <param name="AllowWeekDays"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector FilterDatesMonthly_sec(NumVector Dates, Int32 FirstDayOfRange,
            Int32 LastDayOfRange, NumVector AllowMonthDays, NumVector AllowWeekDays)
        {
                try
                {
                    // An empty or null Dates gives an empty result before the range order is
                    // checked, so a reversed range passes silently in that case.
                    if (Dates == null || Dates.IsEmpty)
                    {
                        return new NumVector();
                    }

                    if (FirstDayOfRange > LastDayOfRange)
                    {
                        throw new Exception("Date ranges defined in the wrong order -> FirstDayOfRange>LastDayOfRange).");
                    }

                    if (AllowMonthDays == null || AllowMonthDays.IsEmpty)
                        AllowMonthDays = new NumVector(); // For null vector
                    else
                        AllowMonthDays = NumVector.Unique(AllowMonthDays);

                    if (AllowWeekDays == null || AllowWeekDays.IsEmpty)
                        AllowWeekDays = new NumVector(); // For null vector
                    else
                        AllowWeekDays = NumVector.Unique(AllowWeekDays);

                    // Create a list which will hold the indices of the resulting dates.
                    List<Int32> FinalDates = new List<Int32>();  // These variables hold the final dates

                    Boolean ifAllowedInMonthDays, ifAllowedInWeekDays, ifInRange;

                    // The result holds indices into Dates, not day numbers, in the order of Dates,
                    // so Dates need not be sorted.
                    for (Int32 i=0; i < Dates.nLength; i++)
                    {
                        ifAllowedInMonthDays = false; ifAllowedInWeekDays = false;
                        ifInRange = false;

                        if (Dates[i] >= FirstDayOfRange && Dates[i] <= LastDayOfRange)
                        {
                            ifInRange = true;

                            // Find out if day number dn fulfils the conditions AllowMonthDays
                            if (AllowMonthDays.IsEmpty) // No month days defined
                            {
                                ifAllowedInMonthDays = true;
                            }
                            else
                            {
                                for (Int32 j = 0; j < AllowMonthDays.nLength; j++)
                                {
                                    if (AllowMonthDays[j] == 0)
                                    {
                                        throw new Exception("AllowMonthDays has an index value 0, which is not allowed.");
                                    }

                                    // The same 28-day cap as in GenerateMonthlySampleDates_sec
                                    // keeps every index inside every month.
                                    if (Math.Abs(AllowMonthDays[j]) > 28)
                                    {
                                        throw new Exception("Values in AllowMonthDays may not exceed 28.");
                                    }

                                    if (AllowMonthDays[j] > 0 && DayOfMonth(Dates[i]) == AllowMonthDays[j])
                                    {
                                        ifAllowedInMonthDays = true;
                                        break;
                                    }
                                    else if (AllowMonthDays[j] < 0 && Dates[i] == LastDayOfMonth(Month(Dates[i]), Year(Dates[i])) + AllowMonthDays[j] + 1)
                                    {
                                        ifAllowedInMonthDays = true;
                                        break;
                                    }
                                }
                            }

                            // Find out if day number dn fulfils the conditions AllowWeekDays
                            if (ifAllowedInMonthDays)
                            {

                                if (AllowWeekDays.IsEmpty)  // No week days defined
                                {
                                    ifAllowedInWeekDays = true;
                                }
                                else if (NumVector.IfValueFoundInSet(WeekDay(Dates[i]), AllowWeekDays))
                                {
                                    ifAllowedInWeekDays = true;
                                }

                                // Find out if day number dn fulfils the conditions AllowMonthDays and AllowWeekDays
                                if (ifAllowedInMonthDays == true)
                                {
                                    if (ifAllowedInWeekDays == true)
                                    {
                                        // If ifAllowed make day number dn to a member of FinalWeekDays
                                        if (ifAllowedInMonthDays == true && ifInRange == true) // And
                                        {
                                            FinalDates.Add(i);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (FinalDates.Count > 0)
                    {
                        return new NumVector(FinalDates.ToArray());
                    }
                    else
                    {
                        return new NumVector();
                    }

                }
                catch (Exception e)
                {
                    throw new Exception("Error in FilterDatesMonthly(): " + e.Message);
                }
        }

        /// <summary>
        /// Returns the indices of the dates in Dates that fall in the range FirstDayOfRange - LastDayOfRange
        /// (inclusive) and fit the following criteria: the day of the quarter is in the vector AllowQuarterDays,
        /// and the week day is in the vector AllowWeekDays. Empty vectors mean no condition.
        /// </summary>
        /// <param name="Dates"></param>
        /// <param name="FirstDayOfRange"></param>
        /// <param name="LastDayOfRange"></param>
        /// <param name="AllowQuarterDays"></param>
        /// <param name="AllowWeekDays"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector FilterDatesQuarterly_sec(NumVector Dates, Int32 FirstDayOfRange,
            Int32 LastDayOfRange, NumVector AllowQuarterDays, NumVector AllowWeekDays)
        {
            try
            {
                if (Dates == null || Dates.IsEmpty)
                {
                    return new NumVector();
                }

                if (FirstDayOfRange > LastDayOfRange)
                {
                    throw new Exception("Date ranges defined in the wrong order -> FirstDayOfRange>LastDayOfRange).");
                }

                if (AllowQuarterDays == null || AllowQuarterDays.IsEmpty)
                    AllowQuarterDays = new NumVector(); // For null vector
                else
                    AllowQuarterDays = NumVector.Unique(AllowQuarterDays);

                if (AllowWeekDays == null || AllowWeekDays.IsEmpty)
                    AllowWeekDays = new NumVector(); // For null vector
                else
                    AllowWeekDays = NumVector.Unique(AllowWeekDays);

                // Create a list which will hold the indices of the resulting dates.
                List<Int32> FinalDates = new List<Int32>();  // These variables hold the final dates

                Boolean ifAllowedInQuarterDays, ifAllowedInWeekDays, ifInRange;

                for (Int32 i = 0; i < Dates.nLength; i++)
                {
                    ifAllowedInQuarterDays = false; ifAllowedInWeekDays = false;
                    ifInRange = false;

                    // Dates outside the inclusive range are skipped before any AllowQuarterDays
                    // checks, so the validation of AllowQuarterDays runs only when at least one
                    // date is in range.
                    if (Dates[i] >= FirstDayOfRange && Dates[i] <= LastDayOfRange)
                    {
                        ifInRange = true;

                        // Find out if day number dn fulfils the conditions AllowQuarterDays
                        if (AllowQuarterDays.IsEmpty) // No quarter days defined
                        {
                            ifAllowedInQuarterDays = true;
                        }
                        else
                        {
                            for (Int32 j = 0; j < AllowQuarterDays.nLength; j++)
                            {
                                if (AllowQuarterDays[j] == 0)
                                {
                                    throw new Exception("AllowQuarterDays has an index value 0, which is not allowed.");
                                }

                                if (Math.Abs(AllowQuarterDays[j]) > 90)
                                {
                                    throw new Exception("Values in AllowQuarterDays may not exceed 90.");
                                }

                                if (AllowQuarterDays[j] > 0 && DayOfQuarter(Dates[i]) == AllowQuarterDays[j])
                                {
                                    ifAllowedInQuarterDays = true;
                                    break;
                                }
                                else if (AllowQuarterDays[j] < 0 && Dates[i] == LastDayOfQuarter(Quarter(Dates[i]), Year(Dates[i])) + AllowQuarterDays[j] + 1)
                                {
                                    ifAllowedInQuarterDays = true;
                                    break;
                                }
                            }
                        }

                        // Find out if day number dn fulfils the conditions AllowWeekDays
                        if (ifAllowedInQuarterDays)
                        {

                            if (AllowWeekDays.IsEmpty)  // No week days defined
                            {
                                ifAllowedInWeekDays = true;
                            }
                            else if (NumVector.IfValueFoundInSet(WeekDay(Dates[i]), AllowWeekDays))
                            {
                                ifAllowedInWeekDays = true;
                            }

                            // Find out if day number dn fulfils the conditions AllowQuarterDays and AllowWeekDays
                            if (ifAllowedInQuarterDays == true)
                            {
                                if (ifAllowedInWeekDays == true)
                                {
                                    // If ifAllowed make day number dn to a member of FinalWeekDays
                                    if (ifAllowedInQuarterDays == true && ifInRange == true) // And
                                    {
                                        FinalDates.Add(i);
                                    }
                                }
                            }
                        }
                    }
                }

                if (FinalDates.Count > 0)
                {
                    return new NumVector(FinalDates.ToArray());
                }
                else
                {
                    return new NumVector();
                }

            }
            catch (Exception e)
            {
                throw new Exception("Error in FilterDatesQuarterly(): " + e.Message);
            }
        }

        /// <summary>
        /// Returns the indices of those elements of the input vector that fall
        /// in the range FirstDayOfRange - LastDayOfRange (inclusive).
        /// </summary>
        /// <param name="Dates"></param>
        /// <param name="FirstDayOfRange"></param>
        /// <param name="LastDayOfRange"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector FilterDateRange_sec(NumVector Dates, Int32 FirstDayOfRange, Int32 LastDayOfRange)
        {
                try
                {
                    if (Dates == null || Dates.IsEmpty)
                    {
                        return new NumVector();
                    }

                    if (FirstDayOfRange > LastDayOfRange)
                    {
                        throw new Exception("Date ranges defined in the wrong order -> FirstDayOfRange>LastDayOfRange.");
                    }

                    
                    // Create a list which will hold the indices of the resulting dates.
                    List<Int32> FinalDates = new List<Int32>();  // These variables hold the final dates

                    
                    for (Int32 i = 0; i < Dates.nLength; i++)
                    {
                        // Both ends are inclusive, and the indices come out in the order of Dates.
                        if (Dates[i] >= FirstDayOfRange && Dates[i] <= LastDayOfRange)
                        {
                            FinalDates.Add(i);
                        }
                    }

                    if (FinalDates.Count > 0)
                    {
                        return new NumVector(FinalDates.ToArray());
                    }
                    else
                    {
                        return new NumVector();
                    }

                }
                catch (Exception e)
                {
                    throw new Exception("Error in FilterDateRange(): " + e.Message);
                }
        }

        /// <summary>
        /// Finds the dates that match the ranges, for both filter dates and target dates.
        /// Note that target date range is in the Period format, whereas the filter
        /// range is in the format day numbers.
        /// </summary>
        /// <param name="Period"></param>
        /// <param name="StartPeriodNo"></param>
        /// <param name="StartYear"></param>
        /// <param name="EndPeriodNo"></param>
        /// <param name="EndYear"></param>
        /// <param name="SearchLog"></param>
        /// <param name="MaxDistance"></param>
        /// <param name="FirstFilterDay"></param>
        /// <param name="LastFilterDay"></param>
        /// <param name="FirstTargetDay"></param>
        /// <param name="LastTargetDay"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void FindDateRange_sec(DatePeriod Period, Int32 StartPeriodNo, Int32 StartYear,
            Int32 EndPeriodNo, Int32 EndYear, SearchLogic SearchLog, Int32 MaxDistance, out Int32 FirstFilterDay,
            out Int32 LastFilterDay, out Int32 FirstTargetDay, out Int32 LastTargetDay)
        {
            try
            {
                // The order checks compare only year and period numbers. They do not check that a
                // period number fits the Period type, so a month 13 is left to the date arithmetic
                // below.
                if (StartYear > EndYear)
                {
                    throw new Exception("Date ranges defined in the wrong order -> StartYear>EndYear.");
                }
                if (StartYear == EndYear)
                {
                    if (StartPeriodNo > EndPeriodNo)
                    {
                        throw new Exception("Date ranges defined in the wrong order -> StartPeriodNo>EndPeriodNo.");
                    }
                }
                if (MaxDistance < 0)
                {
                    throw new Exception("MaxDistance must be positive.");
                }
                if (StartPeriodNo < 0 || EndPeriodNo < 0)
                {
                    throw new Exception("StartPeriodNo and EndPeriodNo must be positive.");
                }

                // Initialize return values
                FirstTargetDay=0;LastTargetDay=0;FirstFilterDay=0;LastFilterDay=0;

                switch (Period)
                {
                    case (DatePeriod.Day):

                        // For Day, period numbers are days of the year. For example, StartPeriodNo
                        // 1 is January 1 and EndPeriodNo 365 is day 365 of EndYear.
                        FirstTargetDay = DayToNumber(1, 1, StartYear) + StartPeriodNo - 1;
                        LastTargetDay = DayToNumber(1, 1, EndYear) + EndPeriodNo - 1;

                        break;

                    case(DatePeriod.Month):
                
                        // The start is period StartPeriodNo's first day. For example,
                        // StartPeriodNo 3 gives January 1 + 2 months = March 1.
                        FirstTargetDay = DateFunctions.AddMonthsToDay(DayToNumber(1, 1, StartYear), StartPeriodNo-1);
                        // The end is the day before period EndPeriodNo+1 begins. For example,
                        // EndPeriodNo 5 gives January 1 + 5 months = June 1, minus 1, which is May
                        // 31.
                        LastTargetDay = DateFunctions.AddMonthsToDay(DayToNumber(1, 1, EndYear), EndPeriodNo)-1;

                        break;

                    case (DatePeriod.Quarter):

                        FirstTargetDay = DateFunctions.AddQuartersToDay(DayToNumber(1, 1, StartYear), StartPeriodNo - 1);
                        // For example, EndPeriodNo 2 gives January 1 + 6 months = July 1, minus 1,
                        // which is June 30.
                        LastTargetDay = DateFunctions.AddQuartersToDay(DayToNumber(1, 1, EndYear), EndPeriodNo) - 1;

                        break;

                    case (DatePeriod.HalfYear):

                        FirstTargetDay = DateFunctions.AddHalfYearsToDay(DayToNumber(1, 1, StartYear), StartPeriodNo - 1);
                        LastTargetDay = DateFunctions.AddHalfYearsToDay(DayToNumber(1, 1, EndYear), EndPeriodNo) - 1;

                        break;

                    case (DatePeriod.Year):

                        FirstTargetDay = DayToNumber(1, 1, StartYear);
                        // Year ignores StartPeriodNo and EndPeriodNo and always covers whole
                        // calendar years.
                        LastTargetDay = DayToNumber(31, 12, EndYear);

                        break;
                }

                switch (SearchLog)
                {
                    case (SearchLogic.Previous):

                        // A Previous search may take a source up to MaxDistance days before the
                        // first target, so the filter window reaches back that far.
                        FirstFilterDay = FirstTargetDay - MaxDistance;
                        LastFilterDay = LastTargetDay;

                        break;

                    case (SearchLogic.Next):

                        FirstFilterDay = FirstTargetDay;
                        // A Next search may take a source up to MaxDistance days after the last
                        // target, so the filter window reaches forward that far.
                        LastFilterDay = LastTargetDay + MaxDistance;

                        break;

                    case (SearchLogic.Nearest):

                        // Nearest can go either way, so the filter window is widened by
                        // MaxDistance on both sides.
                        FirstFilterDay = FirstTargetDay - MaxDistance;
                        LastFilterDay = LastTargetDay + MaxDistance;

                        break;

                    case (SearchLogic.Exact):

                        // Exact needs no margin, because a source must equal a target.
                        FirstFilterDay = FirstTargetDay;
                        LastFilterDay = LastTargetDay;

                        break;
                }      
            }
            catch (Exception e)
            {
                throw new Exception("Error in FindDateRange(): " + e.Message);
            }
        }

        /// <summary>
        /// Calls FindDateRange_sec.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FindDateRange(DatePeriod Period, Int32 StartPeriodNo, Int32 StartYear,
            Int32 EndPeriodNo, Int32 EndYear, SearchLogic SearchLog, Int32 MaxDistance, out Int32 FirstFilterDay,
            out Int32 LastFilterDay, out Int32 FirstTargetDay, out Int32 LastTargetDay)
        {
            FindDateRange_sec(Period, StartPeriodNo, StartYear,
                EndPeriodNo, EndYear, SearchLog, MaxDistance, out FirstFilterDay,
                out LastFilterDay, out FirstTargetDay, out LastTargetDay);
        }

    }
}
