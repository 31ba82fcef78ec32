/*
 * Declares the enumerations that name modes, options and categories used across the namespace;
 * they carry no logic, so their meaning lives in the code that switches on them. Members without
 * an explicit value are numbered from zero in declaration order, so inserting or reordering
 * members changes the integers behind them wherever values are cast or stored.
 */
using System;
using LogicNP.CryptoLicensing;
using System.ComponentModel;
namespace NorviMex
{
    #region Non-LicenseManager enumerations
    public enum RowColDirection
    {
        RowByRow,
        ColByCol,
        AllElements
    }

    public enum MatrixAlignment
    {
        nHorizontal,
        nVertical
    }

    /// <summary>
    /// None is member zero, so an unset InputMode field or default(InputMode) reads as None.
    /// </summary>
    public enum InputMode
    {
        None,
        DataStore,
        CustomReader,
        FeederNodeOutput
    }
    internal enum MatrixType
    {
        Random
    }
    internal enum BaseCondMatchOption
    {

        BaseMustContainAllCondFields,
        BaseMayNotContainAllCondFields

    }

    internal enum BaseDate
    {
        ExcelRef,
        MatlabRef
    }
    #endregion
    #region Enumerations used by LicenseManager verification methods
    /// <summary>
    /// Undefined is last with value 4, so default(FieldType) is TextAttribute rather than
    /// Undefined.
    /// </summary>
    public enum FieldType
    {
        TextAttribute,
        IntegerAttribute,
        DateAttribute,
        KeyFigure,
        Undefined

    }

    public enum DatePeriod
    {

        Day,
        Month,
        Quarter,
        HalfYear,
        Year


    }


    public enum SortOrder
    {

        Ascending,
        Descending

    }
    public enum DateRelation
    {
        DayOfWeek,
        DayOfMonth,
        DayOfQuarter,
        DayOfYear,
        Month,
        Quarter,
        Year
    }


    /// <summary>
    /// None is declared last, so default(PeriodCondition) is SameMonth, not None.
    /// </summary>
    public enum PeriodCondition
    {
        SameMonth, SameQuarter, SameHalfYear, SameYear, None
    }

    public enum ConditionFieldType
    {
        String,
        Number

    }
    public enum ConditionLogic
    {
        Include,
        Intersect,
        Exclude
    }


    public enum ConditionCellType
    {
        ValueList,
        Range_OpenOpen,
        Range_OpenClosed,
        Range_ClosedOpen,
        Range_ClosedClosed,
        LargerThanOrEqual,
        LargerThan,
        SmallerThanOrEqual,
        SmallerThan,
        /// <summary>
        /// Undefined has value 9, so a default ConditionCellType is ValueList, not Undefined.
        /// </summary>
        Undefined
    }

    public enum ComparisonOption
    {
        Equal,
        NotEqual,
        Larger,
        Smaller,
        LargerOrEqual,
        SmallerOrEqual
    }

    internal enum FieldMeta
    {
        AnyValue,
        Attribute,
        KeyFigure,
        Date,
        Numeric,
        Text,
        Integer,
        Double,
        String,
        /// <summary>
        /// Explicit values jump from String at 8 to 15, leaving 9 through 14 unnamed, and
        /// HigherAttribute is 16.
        /// </summary>
        BaseAttribute = 15,
        HigherAttribute = 16
    }
    internal enum FieldMetaClass
    {
        FieldType,
        DataClass,
        DataType,
        Level
    }

    public enum SearchLogic
    {
        Previous,
        Next,
        Nearest,
        Exact
    }
    public enum AggregateOption
    {
        nSum,
        nMin,
        nMax,
        nAvg
    }

    #endregion
}
