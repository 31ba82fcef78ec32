/*
 * Builds single-field filter conditions over tabular data and evaluates them into vectors of
 * matching indices. A condition comes either from a condition string such as "[10, 20)" or ">= 5",
 * or from typed values plus an explicit cell type. Each factory ends in Initiate, which checks the
 * field against the MetaData, validates value count and order, and stores the values as strings
 * with the field name lowercased. The Apply methods then parse those strings to integers or
 * doubles according to the column type and collect the indices that pass. When the condition's
 * field is not a column of the target table, ApplyConditionToTable can call TranslateCondition to
 * turn it, through a hierarchy table, into a value list on a related column the table does hold.
 */
using System;
using System.Collections.Generic;

namespace NorviMex
{
    public sealed partial class ConditionCell
    {
        /// <summary>
        /// Kind of test the cell applies; Undefined is set before Initiate runs and makes IsEmpty
        /// true, and Initiate leaves it Undefined when asked for that type.
        /// </summary>
        ConditionCellType mType;
        /// <summary>
        /// Condition values are kept as strings for every field type, and the Apply methods parse
        /// them again on each call. A ValueList holds deduplicated values, a range exactly two
        /// values with the lower bound first, and a comparison exactly one.
        /// </summary>
        TextVector mStrValues;

        /// <summary>
        /// Initiate stores this lowercased, but TranslateCondition assigns its TargetField
        /// unchanged, so a translated cell can hold a mixed-case name.
        /// </summary>
        string mFieldName;        
        /// <summary>
        /// Passed on by the copy constructor and TranslateCondition; none of the Apply methods in
        /// this class read it.
        /// </summary>
        ConditionLogic mLogic;
        /// <summary>
        /// md is set by Initiate, the copy constructor or TranslateCondition; CondFieldType and
        /// IfNumberField read it.
        /// </summary>
        MetaData md;

        /// <summary>
        /// Leaves an Undefined cell with an empty value vector, so IsEmpty is true. The typed
        /// constructors chain here before Initiate, and TranslateCondition fills the fields of such
        /// a cell directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ConditionCell()
        {
            mType= ConditionCellType.Undefined;
            mStrValues = new TextVector();
        }

        /// <summary>
        /// Copies type, values, name, logic and metadata from a non-empty source. An empty source
        /// gives a new empty cell rather than an error, and any exception, such as from a null
        /// source, is rethrown with a constructor prefix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ConditionCell(ConditionCell CondCell)
        {
            mType= ConditionCellType.Undefined;
            mStrValues = new TextVector();

            try
            {
                // IsEmpty is checked first, so an Undefined source never reaches the Clone call on
                // a field name that may not be set.
                if (!CondCell.IsEmpty)
                {
                    mType = CondCell.mType;
                    mStrValues = new TextVector(CondCell.mStrValues);
                    mFieldName = (string)CondCell.mFieldName.Clone();
                    mLogic = CondCell.mLogic;
                    // The same MetaData object is assigned, so both cells look up field types in
                    // one place.
                    md = CondCell.md;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("ConditionCell Constructor:\n" + ex.Message);
            }
        }

        /// <summary>
        /// Text values go to Initiate unchanged, and Initiate rejects them for numeric fields if
        /// any one of them is not a decimal number.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ConditionCell(string FieldName, TextVector FieldValues, ConditionCellType CType,
            ConditionLogic CondLogic, MetaData md) : this()
        {
            Initiate(FieldName, FieldValues, CType, CondLogic, md);
        }

        /// <summary>
        /// Integers are turned into strings with NumVector.ToStringVector, and Initiate then parses
        /// them back as decimals for its type and order checks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ConditionCell(string FieldName, NumVector FieldValues, ConditionCellType CType,
            ConditionLogic CondLogic, MetaData md) : this()
        {
            Initiate(FieldName, NumVector.ToStringVector(FieldValues), CType, CondLogic, md);
        }

        /// <summary>
        /// Key-figure doubles take the same string round trip through KeyVector.ToStringVector
        /// before Initiate validates them.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ConditionCell(string FieldName, KeyVector FieldValues, ConditionCellType CType,
            ConditionLogic CondLogic, MetaData md) : this()
        {
            Initiate(FieldName, KeyVector.ToStringVector(FieldValues), CType, CondLogic, md);
        }

        /// <summary>
        /// Parses the condition string: "a, b, c" or "a" gives a ValueList; "[x, y]", "(x, y)",
        /// "[x, y)" and "(x, y]" the four ranges, a square bracket closing its end; ">= x", "> x",
        /// "<= x" and "< x" the comparisons.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ConditionCell(string FieldName, string ConditionStr, ConditionLogic CondLogic, MetaData md) : this()
        {
            // TrimWhiteSpaces runs before the prefix and bracket tests, because those tests look
            // only at the first and last characters.
            string str = Utility.TrimWhiteSpaces(ConditionStr);
            ConditionCellType CType = ConditionCellType.ValueList;
            // Each two-character prefix is tested before its one-character form. Testing ">" first
            // would turn ">= 5" into LargerThan with the value "= 5". The arrays are parallel, so
            // prefixes[i] selects comparisons[i].
            string[] prefixes = { ">=", ">", "<=", "<" };
            ConditionCellType[] comparisons = { ConditionCellType.LargerThanOrEqual, ConditionCellType.LargerThan,
                ConditionCellType.SmallerThanOrEqual, ConditionCellType.SmallerThan };
            for (int i = 0; i < prefixes.Length; i++)
            {
                if (str.StartsWith(prefixes[i]))
                {
                    // The text after the prefix is trimmed and becomes the single value. For
                    // example "< 3" gives SmallerThan with "3", and the method returns before any
                    // bracket handling.
                    Initiate(FieldName, new TextVector(Utility.TrimWhiteSpaces(str.Substring(prefixes[i].Length))), comparisons[i], CondLogic, md);
                    return;
                }
            }
            // The length must be above one so that a lone "(" or "]" is not read as both opener
            // and closer. Only a string that both starts and ends with a bracket becomes a range;
            // for example "(0, 100]" gives Range_OpenClosed.
            if (str.Length > 1 && (str[0] == '[' || str[0] == '(') && (str[str.Length - 1] == ']' || str[str.Length - 1] == ')'))
            {
                bool lowerClosed = str[0] == '[', upperClosed = str[str.Length - 1] == ']';
                CType = lowerClosed ? (upperClosed ? ConditionCellType.Range_ClosedClosed : ConditionCellType.Range_ClosedOpen)
                    : (upperClosed ? ConditionCellType.Range_OpenClosed : ConditionCellType.Range_OpenOpen);
                // Strips both brackets, so "(0, 100]" leaves "0, 100" for splitting.
                str = str.Substring(1, str.Length - 2);
            }
            // A comma decides splitting whether or not brackets were present. "a, b, c" with no
            // brackets is a three-value ValueList, while "[5]" becomes a one-value range that
            // Initiate rejects because ranges need exactly two values.
            TextVector values = str.Contains(",") ? Utility.ParseDelimitedValues(str) : new TextVector(Utility.TrimWhiteSpaces(str));
            Initiate(FieldName, values, CType, CondLogic, md);
        }

        /// <summary>
        /// Validates a condition and stores it. Any failure throws, and the catch adds a prefix, so
        /// callers see "Error: ConditionCell.Initiate: Failed to create ConditionCell:" followed by
        /// the specific cause. Checks run in this order: name, values, field known to md, numeric
        /// parsability, then the count and order rules for the cell type. Name, logic and md are
        /// assigned only after every check has passed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void Initiate(string FieldName, TextVector FieldValues, ConditionCellType CType, 
            ConditionLogic CondLogic, MetaData md)
        {
            try
            {                
                // Both null and "" count as missing.
                if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.Initiate: Field Name is empty-");

                // Zero values are rejected here for every cell type, so the per-type rules below
                // can index element 0 safely.
                if (FieldValues == null || FieldValues.IsEmpty)
                    throw new Exception("Error: ConditionCell.Initiate: Field Values are empty-");

                bool nFieldIsNumeric=false;
                // md is looked up with the name as passed; the name is lowercased only when it is
                // stored at the end.
                FieldType fld= md.GetFieldType(FieldName);
                if (fld == FieldType.Undefined)
                    throw new Exception("Error: ConditionCell.Initiate: Field " + FieldName + 
                        " is not defined in metadata-");

                // Integer, date and key-figure fields need every value to parse as a decimal.
                // Other types skip this check, and their range bounds are later compared as
                // strings.
                switch (fld)
                {                    
                    case FieldType.IntegerAttribute:
                    case FieldType.DateAttribute:
                    case FieldType.KeyFigure:
                        for (int i = 0; i < FieldValues.nLength; i++)
                        {
                            if (!Utility.CheckIfDecimalNumber(FieldValues[i]))
                                throw new Exception("Error:  ConditionCell.Initiate: Field is of number type " + 
                                    "while the condition values are not convertible to the appropriate number type");
                        }                            
                        // Selects numeric rather than string ordering for the range bound check
                        // below.
                        nFieldIsNumeric = true;
                        break;                   
                }

                switch (CType)
                {
                    case ConditionCellType.ValueList:
                        // Duplicates are removed before the blank scan, so "a, a, b" stores {a,
                        // b}; a single blank entry still makes the whole cell fail.
                        TextVector FieldValues_sec = TextVector.Unique(FieldValues);
                        for (int i = 0; i < FieldValues_sec.nLength; i++)
                        {
                            if (FieldValues_sec[i] == null || FieldValues_sec[i] == "")
                                throw new Exception("Error: ConditionCell.Initiate: Field Values are empty-");
                        }

                        mType = CType;
                        mStrValues = new TextVector(FieldValues_sec);
                        break;

                    case ConditionCellType.Range_OpenOpen:
                    case ConditionCellType.Range_OpenClosed:
                    case ConditionCellType.Range_ClosedOpen:
                    case ConditionCellType.Range_ClosedClosed:
                        // A range needs exactly two bounds; for example "[1, 2, 3]" from the
                        // string constructor fails here.
                        if (FieldValues.nLength != 2)
                            throw new Exception("Error: ConditionCell.Initiate: This type of conditioncell " +
                                    "must be defined with two field values: Either open range or closed range- ");
                        else
                        {
                            if (nFieldIsNumeric)
                            {
                                // On a numeric field the bounds must be strictly increasing as
                                // numbers, so "[5, 5]" and "[10, 9]" both throw.
                                if (!(Convert.ToDouble(FieldValues[1]) > Convert.ToDouble(FieldValues[0])))
                                    throw new Exception("Error: ConditionCell.Initiate: Field Values must be defined in increasing order-");
                            }
                            else
                            {
                                // On a text field the order is string order through CompareTo.
                                // Equal bounds give 0, which is below 1, and throw. The same "[10,
                                // 9]" passes here because "9" sorts after "10".
                                if (FieldValues[1].CompareTo(FieldValues[0]) < 1)
                                {
	                                throw new Exception("Error: ConditionCell.Initiate: Field Values must be defined in increasing order-");
                                }
                            }
                        }
                        mType = CType;
                        mStrValues = new TextVector(FieldValues);                        
                        break;

                    case ConditionCellType.LargerThanOrEqual:
                    case ConditionCellType.LargerThan:
                    case ConditionCellType.SmallerThanOrEqual:
                    case ConditionCellType.SmallerThan:
                        // Zero values were already rejected above, so this check leaves exactly
                        // one value.
                        if (FieldValues.nLength > 1)
                            throw new Exception("Error: ConditionCell.Initiate: This type of conditioncell " +
                                    "must be defined with one field value- ");
                        // The single value must not be blank, in the same way as ValueList
                        // entries.
                        if (FieldValues[0] == null || FieldValues[0] == "")
                            throw new Exception("Error: ConditionCell.Initiate: Field Value is empty-");

                        mType = CType;
                        mStrValues = new TextVector(FieldValues);                        
                        break;
                    // No type or values are stored, so the finished cell reports IsEmpty even
                    // though name, logic and md are set below.
                    case ConditionCellType.Undefined:
                        break;
                }
                // Stored lowercase, so CondFieldName and later lookups use the lowercase form.
                this.mFieldName = FieldName.ToLower();
                this.mLogic = CondLogic;
                this.md = md;
            }            
            catch (Exception ex)
            {
                // A failing cell leaves this constructor only through this exception, so no
                // half-validated cell reaches a caller.
                throw new Exception("Error: ConditionCell.Initiate: Failed to create ConditionCell: \n" + ex.Message);
            }
        }
        
        /// <summary>
        /// Checks its inputs and then passes the condition string to the parsing constructor.
        /// Failures from there arrive wrapped twice, as "Error:
        /// ConditionCell.CreateConditionCell_A: \nError: ConditionCell.Initiate: Failed to create
        /// ConditionCell: \n…", with the original cause last. Logic defaults to Intersect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_A(MetaData md, string FieldName, string ConditionStr,
            ConditionLogic CondLogic = ConditionLogic.Intersect)
        {
            try
            {
                // md must be non-null and non-empty before IfFieldExists or the constructor use
                // it; the else-if chain stops at the first check that fails.
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_A: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_A: Field Name is empty-");
                else if (ConditionStr == null || ConditionStr == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_A: Condition string is empty-");
                else if (!md.IfFieldExists(FieldName))
                    throw new Exception("Error: ConditionCell.CreateConditionCell_A: Field " + FieldName
                        + " is not defined in metadata-");

                return new ConditionCell(FieldName, ConditionStr, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_A: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Builds a cell from text values and an explicit cell type, for TextAttribute fields only.
        /// The type test uses GetFieldType, so an unknown field fails here too. Passing
        /// ConditionCellType.Undefined returns an empty cell instead of throwing, because Initiate
        /// has no rule that rejects it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_B(MetaData md, string FieldName, TextVector FieldValues, ConditionCellType CType,
            ConditionLogic CondLogic = ConditionLogic.Intersect)
        {
            try
            {
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field Name is empty-");
                else if (FieldValues == null || FieldValues.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field Values are empty-");
                else if (md.GetFieldType(FieldName) != FieldType.TextAttribute)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field " + FieldName
                        + " is not of text type-");

                return new ConditionCell(FieldName, FieldValues, CType, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_B: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Integer-vector variant, limited to integer and date fields; key-figure fields go through
        /// the KeyVector overload. The values reach Initiate as strings and are parsed back for
        /// validation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_B(MetaData md, string FieldName, NumVector FieldValues, ConditionCellType CType,
            ConditionLogic CondLogic = ConditionLogic.Intersect)
        {
            try
            {
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field Name is empty-");
                else if (FieldValues == null || FieldValues.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field Values are empty-");
                else if (md.GetFieldType(FieldName) != FieldType.DateAttribute && md.GetFieldType(FieldName) != FieldType.IntegerAttribute)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field " + FieldName
                        + " is not of number type type-");
                
                return new ConditionCell(FieldName, FieldValues, CType, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_B: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Key-figure variant: any other field type is rejected before the KeyVector is converted
        /// to strings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_B(MetaData md, string FieldName, KeyVector FieldValues, ConditionCellType CType,
            ConditionLogic CondLogic = ConditionLogic.Intersect)
        {
            try
            {
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field Name is empty-");
                else if (FieldValues == null || FieldValues.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field Values are empty-");
                else if (md.GetFieldType(FieldName) != FieldType.KeyFigure)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_B: Field " + FieldName
                        + " is not of key figure type type-");

                return new ConditionCell(FieldName, FieldValues, CType, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_B: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Params form of the text variant, so a caller can write CreateConditionCell_C(md,
        /// "region", ConditionCellType.ValueList, ConditionLogic.Intersect, "north", "south"). The
        /// array becomes a TextVector and then follows the same constructor path.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_C(MetaData md, string FieldName, ConditionCellType CType, ConditionLogic CondLogic,
            params string[] FieldValues)
        {
            try
            {
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field Name is empty-");
                else if (FieldValues == null || FieldValues.Length==0)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field Values are empty-");
                else if (md.GetFieldType(FieldName) != FieldType.TextAttribute)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field " + FieldName
                        + " is not of text type-");
                
                TextVector FieldValues_sec = new TextVector(FieldValues);
                return new ConditionCell(FieldName, FieldValues_sec, CType, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_C: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Integer params for integer and date fields. For example (…,
        /// ConditionCellType.Range_ClosedClosed, logic, 1, 10) keeps both bounds, and two equal
        /// bounds would be rejected by Initiate.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_C(MetaData md, string FieldName, ConditionCellType CType, ConditionLogic CondLogic,
            params int[] FieldValues)
        {
            try
            {
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field Name is empty-");
                else if (FieldValues == null || FieldValues.Length == 0)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field Values are empty-");
                else if (md.GetFieldType(FieldName) != FieldType.DateAttribute 
                    && md.GetFieldType(FieldName) != FieldType.IntegerAttribute)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field " + FieldName
                        + " is not of number type type-");
                                
                // The int array becomes a NumVector, so the integer constructor handles the string
                // conversion.
                NumVector Dbl_FieldValues = new NumVector( FieldValues);                                
                return new ConditionCell(FieldName, Dbl_FieldValues, CType, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_C: \n" + ex.Message);
            }
        }
        /// <summary>
        /// Double params for key-figure fields. Because of params, a call whose values are all int
        /// literals binds to the int overload, and that overload rejects key-figure fields.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static ConditionCell CreateConditionCell_C(MetaData md, string FieldName, ConditionCellType CType, ConditionLogic CondLogic,
            params double[] FieldValues)
        {
            try
            {
                if (md == null || md.IsEmpty)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Metadata object is empty-");
                else if (FieldName == null || FieldName == "")
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field Name is empty-");
                else if (FieldValues == null || FieldValues.Length == 0)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field Values are empty-");
                else if (md.GetFieldType(FieldName) != FieldType.KeyFigure)
                    throw new Exception("Error: ConditionCell.CreateConditionCell_C: Field " + FieldName
                        + " is not of key figure type type-");

                // The doubles are wrapped in a KeyVector for the key-figure constructor.
                KeyVector Dbl_FieldValues = new KeyVector(FieldValues);
                return new ConditionCell(FieldName, Dbl_FieldValues, CType, CondLogic, md);
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.CreateConditionCell_C: \n" + ex.Message);
            }
        }
        /// <summary>
        /// True for an Undefined type or an empty value list. A translated cell whose condition
        /// matched no rows also counts as empty, because its values are empty.
        /// </summary>
        public bool IsEmpty
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return mType== ConditionCellType.Undefined || mStrValues.IsEmpty;
            }
        }
        public string CondFieldName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return mFieldName; 
            }
        }
        /// <summary>
        /// Looked up in md on every read rather than cached, so it needs a cell whose md was set.
        /// </summary>
        public FieldType CondFieldType 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return md.GetFieldType(mFieldName); 
            }
        }
        /// <summary>
        /// Integer, date and key-figure fields count as numeric; the same three types trigger the
        /// decimal check in Initiate.
        /// </summary>
        public bool IfNumberField
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                FieldType fld = md.GetFieldType(mFieldName);
                return fld == FieldType.DateAttribute || fld == FieldType.IntegerAttribute || fld == FieldType.KeyFigure;
            }
        }
        public ConditionCellType CellType 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return mType; 
            }
        }
        public ConditionLogic CondLogic 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return mLogic;
            }
        }
        /// <summary>
        /// Values as strings; for a range, the lower bound is at index 0 and the upper bound at
        /// index 1.
        /// </summary>
        public TextVector ConditionValues
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return mStrValues;
            }
        }

        /// <summary>
        /// Renders the cell for messages and for ToString, for example "{ FieldName: price,
        /// FieldType: dbl, Type: LargerThan, FieldValues:: …, Logic: Intersect }". FieldType shows
        /// "dbl" for the three numeric types and "text" otherwise, which makes this method read md
        /// as well.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string ConditionCellToStr()
        {
            string nVal = "text";
            if (this.IfNumberField)
                nVal = "dbl";
            return 
                "{" +
                    " FieldName: " + mFieldName +
                    ", FieldType: " + nVal +
                    ", Type: " + this.mType.ToString() +
                    ", FieldValues:: " + this.mStrValues.ToString() +
                    ", Logic: " + this.mLogic.ToString() +
                " }";

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return this.ConditionCellToStr();
        }

        /// <summary>
        /// Rewrites a condition on one column of a hierarchy table as a ValueList on another column
        /// of that table. ApplyConditionToTable finds the rows that satisfy CondCell, and the
        /// TargetField entries of those rows are gathered and deduplicated. For example, with
        /// columns city and country, a condition city in {Paris, Lyon} that matches rows 0 and 3,
        /// both with country France, yields country in {France}.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ConditionCell TranslateCondition(ConditionCell CondCell, string TargetField, MatrixTable HierarchyTable)
        {
            try
            {
                // Unlike TranslateCondition_OLD, an empty condition here is an error, not an empty
                // result.
                if (CondCell == null || CondCell.IsEmpty)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: CondCell object is emtpy-");
                else if (TargetField == null || TargetField == "")
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: TargetField is emtpy-");

                // A target with the same name returns a copy without needing a table. The test is
                // case-sensitive against the stored lowercase name, so "City" falls through to the
                // table path.
                if (TargetField == CondCell.mFieldName)
                    return new ConditionCell(CondCell);

                else if (HierarchyTable == null || HierarchyTable.IsEmpty)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Table of hierarchy-attribute-relations is empty-");
                
                // Both the source and the target name must be columns of the hierarchy table, and
                // each missing one gets its own message.
                TextVector TableColumns= HierarchyTable.ColumnNames;
                bool BB;
                TextVector.FindElementInSet(CondCell.mFieldName, TableColumns, out BB);
                
                if (!BB)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Column '" + 
                        CondCell.mFieldName + "' is not " +
                        "defined in the table of hierarchy-attribute-relations- ");
                
                TextVector.FindElementInSet(TargetField, TableColumns, out BB);
                if (!BB)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Column '" + TargetField + "' is not " +
                        "defined in the table of hierarchy-attribute-relations- ");

                // The target's type comes from the source cell's metadata. The new cell shares
                // that metadata and keeps the logic, but its field name is not lowercased.
                MetaData iMD= CondCell.md;
                FieldType flType = iMD.GetFieldType(TargetField);

                ConditionCell SCell = new ConditionCell();
                SCell.mFieldName = TargetField;
                SCell.mType = ConditionCellType.ValueList;
                SCell.mLogic = CondCell.mLogic;
                SCell.md = CondCell.md;

                // HierarchyTable must carry the same metadata as CondCell, because
                // ApplyConditionToTable checks that before matching.
                NumVector icLst = ApplyConditionToTable(CondCell, HierarchyTable);

                // Each branch reads the target column in its own vector type and turns it into
                // strings, so the new values are text whatever the column type. A type outside
                // these branches leaves the values empty from the default constructor.
                switch (flType)
                {
                    case FieldType.TextAttribute:
                        // No matching rows returns the cell with empty values, so the caller gets
                        // a cell that reports IsEmpty.
                        if (icLst.IsEmpty)
                        { 
                            SCell.mStrValues = new TextVector();
                            return SCell;
                        }

                        TextVector StrLst = HierarchyTable.GetColumnTextAttribute_sec(TargetField);
                        // SelectElements picks the entries at the matched row indices, and Unique
                        // drops repeats where several rows share a value.
                        SCell.mStrValues = TextVector.Unique(TextVector.SelectElements(StrLst, icLst));
                        break;

                    case FieldType.IntegerAttribute:
                    case FieldType.DateAttribute:
                        
                        if (icLst.IsEmpty)
                        { 
                            SCell.mStrValues = new TextVector();
                            return SCell;
                        }

                        // Integer and date columns are converted to strings with
                        // NumVector.ToStringVector before selection.
                        StrLst = NumVector.ToStringVector(HierarchyTable.GetColumnNumericAttribute_sec(TargetField));
                        SCell.mStrValues = TextVector.Unique(TextVector.SelectElements(StrLst, icLst));
                        break;

                    case FieldType.KeyFigure:

                        if (icLst.IsEmpty)
                        { 
                            SCell.mStrValues = new TextVector();
                            return SCell;
                        }
                        
                        // Key-figure columns are copied from their array into a new KeyVector
                        // before conversion to strings.
                        StrLst = KeyVector.ToStringVector(new KeyVector(HierarchyTable.GetColumnKeyFigure_sec(TargetField).toArray));
                        SCell.mStrValues = TextVector.Unique(TextVector.SelectElements(StrLst, icLst));
                        break;
                }

                return SCell;
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.TranslateCondition: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Returns the indices of Tbl rows that satisfy CondCell. If the condition's field is a
        /// column of Tbl, it is applied directly. Otherwise, with IgnoreHierarchy false, the field
        /// is mapped through its hierarchy table to a column Tbl holds, and the translated
        /// ValueList is applied. With IgnoreHierarchy true, or when no related column exists, the
        /// result is the vector built from 0, 1 and RowCount, unless ErrorIfConditionNotRelevant
        /// asks for an exception.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToTable(ConditionCell CondCell, MatrixTable Tbl, 
            bool IgnoreHierarchy=true, bool ErrorIfConditionNotRelevant=false)
        {
            try
            {
                // Condition and table must share metadata under the != test, so a cell built
                // against other MetaData is rejected even when the field names agree.
                if (Tbl == null || Tbl.IsEmpty)
                    throw new Exception("Error: ConditionCell.ApplyConditionToTable: Table object is empty-");
                else if (CondCell == null || CondCell.IsEmpty)
                    throw new Exception("Error: ConditionCell.ApplyConditionToTable: Condition is empty-");
                else if (CondCell.md != Tbl.metaData)
                    throw new Exception("Error: ConditionCell.MD.ApplyConditionToTable: Metadata in condition and table do not match-");

                // Result returned whenever the condition cannot be applied to this table.
                NumVector Sec_ic = new NumVector(0, 1, Tbl.RowCount);

                if (CondCell == null || CondCell.IsEmpty)
                {
                    return Sec_ic;
                }

                string CNm = CondCell.CondFieldName;
                string AttrNm;
                ConditionCell CondSec;

                // A column of Tbl with this name takes the direct path, and the cell is used as it
                // is.
                if (TextVector.IfValueFoundInSet(CNm, Tbl.ColumnNames, ""))
                {
                    AttrNm = CNm;
                    CondSec = CondCell;
                }
                else
                {
                    // When IgnoreHierarchy is set, the method stops here before any hierarchy
                    // lookup and either returns the fallback or throws if
                    // ErrorIfConditionNotRelevant is set.
                    if (IgnoreHierarchy)
                    {
                        if (ErrorIfConditionNotRelevant)
                        {
                            throw new Exception("Error: ConditionCell_B.ApplyConditionToTable: " + "Attribute '" + CNm + "' is not "
                                + "defined in table,"
                                + " but IgnoreHierarchy was set to FALSE. Therefore, Field must appear in metadata-");
                        }
                        else
                        {
                            return Sec_ic;
                        }
                    }

                    int md_i;
                    // Searches Tbl's metadata for columns of Tbl that share a hierarchy with CNm;
                    // md_i receives that hierarchy's index for the table lookup below.
                    TextVector TranslatedAttributes = MetaData.FindAttributesSharingHierarchy(CNm, Tbl.metaData, Tbl.ColumnNames,
                        out md_i); // Should be only one since hierarchy must be a tree
                    // Without a related column, the same fallback-or-throw choice applies as for
                    // IgnoreHierarchy.
                    if (TranslatedAttributes == null || TranslatedAttributes.IsEmpty)
                    {
                        if (ErrorIfConditionNotRelevant)
                        {
                            throw new Exception("Error: ConditionCell.ApplyConditionToTable: " + "Attribute '" + CNm + "' is defined"
                                    + " neither in hierarchy nor attribute columns of table, and IgnoreHierarchy was set to FALSE");
                        }
                        else
                        {
                            return Sec_ic;
                        }
                    }

                    // Only the first related column is used.
                    AttrNm = TranslatedAttributes[0];

                    // The hierarchy table comes from the condition's own md, which the check above
                    // has required to match Tbl.metaData. TranslateCondition then yields a
                    // ValueList on AttrNm.
                    MatrixTable HT = CondCell.md.GetHierarchyTable_sec(md_i);
                    CondSec = TranslateCondition(CondCell, AttrNm, HT);
                }

                // The column type is read from Tbl under the possibly translated name and selects
                // the typed matcher below.
                FieldType CNmTy= Tbl.GetFieldType(CondSec.mFieldName);

                // Numeric condition values must parse as decimals before dispatch; the integer
                // matcher later applies its own, stricter integer check.
                if (CondSec.IfNumberField)
                {
                    for (int k = 0; k < CondSec.ConditionValues.nLength; k++)
                    {
                        if (!Utility.CheckIfDecimalNumber(CondSec.ConditionValues[k]))
                            throw new Exception("Error: ConditionCell:  ConditionValues " +
                                "are of number type while the condition values are not convertible to the appropriate number type");
                    }
                }

                // An unknown or undefined column type throws rather than returning the fallback.
                switch (CNmTy)
                {
                    case FieldType.TextAttribute:
                        // Text columns are matched with string comparison, so range bounds on them
                        // follow string order.
                        TextVector Text_CondVal = Tbl.GetColumnTextAttribute_sec(CondSec.mFieldName);
                        return ApplyConditionToVector(CondSec, Text_CondVal);                                

                    case FieldType.IntegerAttribute:
                    case FieldType.DateAttribute:
                        // Integer and date columns go to the integer matcher.
                        NumVector Number_CondVal = Tbl.GetColumnNumericAttribute_sec(CondSec.mFieldName);
                        return ApplyConditionToVector(CondSec, Number_CondVal);                                

                    case FieldType.KeyFigure:
                        // Key-figure columns go to the double matcher.
                        KeyVector Double_CondVal = Tbl.GetColumnKeyFigure_sec(CondSec.mFieldName);
                        return ApplyConditionToVector(CondSec, Double_CondVal);                                

                    default:
                        throw new Exception("Error: ConditionCell.ApplyConditionToTable: Type of column " 
                            + "not supported in switch statement-");
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.ApplyConditionToTable: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Takes column ColumnInd of the matrix as a vector and filters it. An empty matrix gives
        /// an empty index vector, not an error, and the returned indices are row positions within
        /// that column.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToMatrix(ConditionCell CondCell, TextMatrix BaseValues, int ColumnInd)
        {
            if (BaseValues.IsEmpty)
                return new NumVector();

            TextVector BaseValues_sec = TextMatrix.ToVector(BaseValues, MatrixAlignment.nVertical, ColumnInd);
            return ApplyConditionToVector(CondCell, BaseValues_sec);
        }

        /// <summary>
        /// Integer-matrix form: the chosen column is compared as integers.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToMatrix(ConditionCell CondCell, NumMatrix BaseValues, int ColumnInd)
        {
            if (BaseValues.IsEmpty)
                return new NumVector();

            NumVector BaseValues_sec = NumMatrix.ToVector(BaseValues, MatrixAlignment.nVertical, ColumnInd);
            return ApplyConditionToVector(CondCell, BaseValues_sec);
        }


        /// <summary>
        /// Key-figure-matrix form: the chosen column is compared as doubles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToMatrix(ConditionCell CondCell, KeyMatrix BaseValues, int ColumnInd)
        {
            if (BaseValues.IsEmpty)
                return new NumVector();

            KeyVector BaseValues_sec = KeyMatrix.ToVector(BaseValues, MatrixAlignment.nVertical, ColumnInd);
            return ApplyConditionToVector(CondCell, BaseValues_sec);
        }

        /// <summary>
        /// Handles the empty cases in the same way as the typed overloads: empty input gives an
        /// empty vector, and an empty condition gives the vector from 0, 1 and the length. Numeric
        /// input is detected from the runtime type of the first element, double or int. In that
        /// case each condition value must parse as a decimal, or an exception is thrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToVectorG<T>(ConditionCell CondCell, Vector<T> BaseValues) where T:IComparable<T>
        {
            if (BaseValues.IsEmpty)
                return new NumVector();

            if (CondCell.IsEmpty)
                return new NumVector(0, 1, BaseValues.nLength);

            List<int> Ind = new List<int>();
            bool IfNumberField = false;
            if (BaseValues[0].GetType() == typeof(double)
                || BaseValues[0].GetType() == typeof(int))
            {
                IfNumberField = true;
            }

            if (IfNumberField)
            {
                for (int i = 0; i < CondCell.ConditionValues.nLength; i++)
                {
                    if (!Utility.CheckIfDecimalNumber(CondCell.ConditionValues[i]))
                        throw new Exception("Error: ConditionCell:  ConditionValues " +
                            "are of number type while the condition values are not convertible to the appropriate number type");
                }
                KeyVector dblCondVal = new KeyVector(CondCell.ConditionValues.nLength);
                for(int i=0;i<CondCell.ConditionValues.nLength;i++)
                {
                    dblCondVal[i]=Convert.ToDouble(CondCell.ConditionValues[i]);
                }                
            }

            if (Ind.Count > 0)
                return new NumVector(Ind.ToArray());
            else
                return new NumVector();

        }

        // Returns vector of indices for each of the elements in input vector satisfying the ConditionCell argument
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToVector(ConditionCell CondCell, TextVector BaseValues)
        {
            // Every comparison uses string CompareTo, so numbers stored as text are ordered as
            // strings. For example ">= 5" keeps "7" and "50" but drops "100", because "1" sorts
            // before "5". Errors come back wrapped with this method's prefix.
            try
            {
                if (BaseValues.IsEmpty)
                    return new NumVector();

                // An empty condition returns the vector built from 0, 1 and the input length
                // without running the switch.
                if (CondCell.IsEmpty)
                    return new NumVector(0, 1, BaseValues.nLength);

                List<int> Ind = new List<int>();
                switch (CondCell.CellType)
                {
                    // Membership test for each element; for example values {a, c} over [a, b, c,
                    // a] give indices 0, 2 and 3.
                    case ConditionCellType.ValueList:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (TextVector.IfValueFoundInSet(BaseValues[i], CondCell.ConditionValues, ""))
                                Ind.Add(i);
                        }
                        break;

                    // Range tests read ConditionValues[0] as the lower bound and [1] as the upper
                    // bound, an order Initiate enforced; each bound is excluded or included
                    // according to the cell type.
                    case ConditionCellType.Range_OpenOpen:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])>0 
                                && BaseValues[i].CompareTo(CondCell.ConditionValues[1])<0)                            
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_OpenClosed:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                             if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])>0 
                                && BaseValues[i].CompareTo(CondCell.ConditionValues[1])<=0)
                                Ind.Add(i);
                        }
                        break;

                    // For example [b, d) over [a, b, c, d] gives indices 1 and 2: b passes >= 0
                    // and d fails < 0.
                    case ConditionCellType.Range_ClosedOpen:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])>=0 
                                && BaseValues[i].CompareTo(CondCell.ConditionValues[1])<0)
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_ClosedClosed:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])>=0 
                                && BaseValues[i].CompareTo(CondCell.ConditionValues[1])<=0)
                                Ind.Add(i);
                        }
                        break;

                    // Comparisons use only ConditionValues[0]; Initiate guaranteed there is
                    // exactly one value.
                    case ConditionCellType.LargerThanOrEqual:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])>= 0)                            
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.LargerThan:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])> 0)
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.SmallerThanOrEqual:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])<= 0)
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.SmallerThan:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i].CompareTo(CondCell.ConditionValues[0])< 0)
                                Ind.Add(i);
                        }
                        break;

                    default:
                        throw new Exception("Error: ConditionCell.ApplyConditionToVector: ConditionCell Type " 
                            + "is not implemented in switch statement-");                        
                }
                // No match yields an empty NumVector rather than one built from an empty array.
                if (Ind.Count > 0)
                    return new NumVector(Ind.ToArray());
                else
                    return new NumVector();
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.ApplyConditionToVector: \n" + ex.Message);
            }             
        }
        /// <summary>
        /// Integer matcher. Every condition value must pass the integer check and is converted with
        /// Convert.ToInt32 before comparison, so a value such as "2.5", which Initiate accepts as a
        /// decimal, throws here. For example Range_ClosedOpen [2, 5) over [1, 2, 5, 4] returns
        /// indices 1 and 3.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToVector(ConditionCell CondCell, NumVector BaseValues)
        {
            try
            {
                if (BaseValues.IsEmpty)
                    return new NumVector();
                
                if (CondCell.IsEmpty)
                    return new NumVector(0, 1, BaseValues.nLength);
                
                for (int i = 0; i < CondCell.ConditionValues.nLength; i++)
                {
                    if (!Utility.CheckIfIntegerNumber(CondCell.ConditionValues[i]))
                        throw new Exception("Error: ConditionCell:  ConditionValues " +
                            "are of integer (non-decimal) number type while the condition values are not integer");
                }
                // The values are parsed once per call, before any of the per-element loops.
                NumVector intCondVal = new NumVector(CondCell.ConditionValues.nLength);
                for (int i = 0; i < CondCell.ConditionValues.nLength; i++)
                {
                    intCondVal[i] = Convert.ToInt32(CondCell.ConditionValues[i]);
                }

                List<int> Ind = new List<int>();
                switch (CondCell.CellType)
                {
                    case ConditionCellType.ValueList:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            // Membership is tested against the parsed integers, so a stored "07"
                            // matches 7.
                            if (NumVector.IfVectorContainsValue(intCondVal, BaseValues[i]))
                                Ind.Add(i);
                        }
                        break;

                    // Both bounds are excluded; (2, 5) over [2, 3, 5] keeps only index 1.
                    case ConditionCellType.Range_OpenOpen:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] > intCondVal[0] && BaseValues[i] < intCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_OpenClosed:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] > intCondVal[0] && BaseValues[i] <= intCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_ClosedOpen:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] >= intCondVal[0] && BaseValues[i] < intCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    // Both bounds are included; [2, 5] over [2, 3, 5] keeps indices 0, 1 and 2.
                    case ConditionCellType.Range_ClosedClosed:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] >= intCondVal[0] && BaseValues[i] <= intCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.LargerThanOrEqual:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] >= intCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.LargerThan:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] > intCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.SmallerThanOrEqual:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] <= intCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.SmallerThan:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] < intCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    default:
                        throw new Exception("Error: ConditionCell.ApplyConditionToVector: ConditionCell Type " 
                            + "is not implemented in switch statement-");
                }
                if (Ind.Count > 0)
                    return new NumVector(Ind.ToArray());
                else
                    return new NumVector();
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.ApplyConditionToVector: \n" + ex.Message);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionToVector(ConditionCell CondCell, KeyVector BaseValues)
        {
            try
            {
                if (BaseValues.IsEmpty)
                    return new NumVector();

                if (CondCell.IsEmpty)
                    return new NumVector(0, 1, BaseValues.nLength);

                for (int i = 0; i < CondCell.ConditionValues.nLength; i++)
                {
                    if (!Utility.CheckIfDecimalNumber(CondCell.ConditionValues[i]))
                        throw new Exception("Error: ConditionCell:  ConditionValues " +
                            "are of key figure (decimal) number type while the condition values are not decimal");
                }                
                // The doubles are parsed once, in condition-value order, so DblCondVal[0] and [1]
                // keep the range's lower and upper bounds.
                KeyVector DblCondVal = new KeyVector(CondCell.ConditionValues.nLength);
                for (int i = 0; i < CondCell.ConditionValues.nLength; i++)
                {
                    DblCondVal[i] = Convert.ToDouble(CondCell.ConditionValues[i]);
                }

                List<int> Ind = new List<int>();
                switch (CondCell.CellType)
                {
                    case ConditionCellType.ValueList:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            // Membership uses KeyVector.IfVectorContainsValue against the parsed
                            // doubles.
                            if (KeyVector.IfVectorContainsValue(DblCondVal, BaseValues[i]))
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_OpenOpen:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] > DblCondVal[0] && BaseValues[i] < DblCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_OpenClosed:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] > DblCondVal[0] && BaseValues[i] <= DblCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_ClosedOpen:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] >= DblCondVal[0] && BaseValues[i] < DblCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.Range_ClosedClosed:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] >= DblCondVal[0] && BaseValues[i] <= DblCondVal[1])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.LargerThanOrEqual:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] >= DblCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.LargerThan:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] > DblCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.SmallerThanOrEqual:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] <= DblCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    case ConditionCellType.SmallerThan:
                        for (int i = 0; i < BaseValues.nLength; i++)
                        {
                            if (BaseValues[i] < DblCondVal[0])
                                Ind.Add(i);
                        }
                        break;

                    default:
                        throw new Exception("Error: ConditionCell.ApplyConditionToVector: ConditionCell Type " 
                            + "is not implemented in switch statement-");
                }
                // An empty index list becomes an empty NumVector, as in the other matchers.
                if (Ind.Count > 0)
                    return new NumVector(Ind.ToArray());
                else
                    return new NumVector();
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.ApplyConditionToVector: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Translation that chooses the target column itself from a set of base fields and several
        /// hierarchy tables. An empty condition returns an empty cell instead of throwing. A
        /// condition on a base field is copied. Otherwise the field must belong to exactly one
        /// hierarchy, and the first base field, in BaseFields order, found in that same hierarchy
        /// at a larger column index becomes the target passed to TranslateCondition with that
        /// hierarchy's table.
        /// </summary>
        [Obsolete]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static ConditionCell TranslateCondition_OLD(ConditionCell CondCell, TextVector BaseFields, MatrixTable[] HierarchyTables)
        {
            try
            {
                if (CondCell == null || CondCell.IsEmpty)
                    return new ConditionCell();

                else if (BaseFields == null || BaseFields.IsEmpty)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Fields are emtpy-");

                else if (TextVector.IsUnique(BaseFields) == false)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Names of base-fields must be unique-");

                bool Found;
                // The search uses the stored lowercase name against BaseFields as given.
                TextVector.FindElementInSet(CondCell.mFieldName, BaseFields, out Found);
                if (Found)
                    return new ConditionCell(CondCell);

                else if (HierarchyTables == null || HierarchyTables.Length < 1)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Required table of hierarchy-attribute relationship was not passed to fuction," +
                        " it is therefore not possible to serch for an attribute sharing a hierarchy with input-field's; " + CondCell.mFieldName + ";, corresponding hierarchy-");
                
                // Column names of each table, indexed like HierarchyTables, so a (hierarchy,
                // level) pair from FindFieldInHierarchies addresses HierColumns[hier][level].
                TextVector[] HierColumns = new TextVector[HierarchyTables.Length];
                for (int i = 0; i < HierarchyTables.Length; i++)
                {
                    HierColumns[i] = HierarchyTables[i].ColumnNames;
                }
                NumVector Ind_Hier;
                NumVector Ind_Level;
                string FieldName;
                Found = MetaData.FindFieldInHierarchies(CondCell.mFieldName, HierColumns, out Ind_Hier, out Ind_Level, out FieldName);
                if (Found == false)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Attribute;" +
                        CondCell.mFieldName + "; must either be one of the base fields OR be defined in one of the hierarchy tables");
                // A field found in two hierarchies has no single translation and is rejected.
                if (Ind_Hier.nLength > 1)
                    throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: Attribute;" +
                        CondCell.mFieldName + "; appears in more than one hierarchies. Cannot translate." +
                        "Hierarchies, however, may not overlap");
                int hier = Ind_Hier[0]; // hierarchy index
                int level = Ind_Level[0]; // level index


                // Example: with hierarchy columns [city, region, country], a condition on city at
                // level 0 and base fields {country}, country is found in the same hierarchy at
                // level 2, which exceeds 0, so the condition becomes a ValueList on country.
                for (int i = 0; i < BaseFields.nLength; i++)
                {
                    Found = MetaData.FindFieldInHierarchies(BaseFields[i], HierColumns, out Ind_Hier, out Ind_Level,
                        out FieldName);
                    if (Found)
                    {
                        for (int j = 0; j < Ind_Hier.nLength; j++)
                        {
                            // Base fields at the same or a lower column index than the condition's
                            // field are skipped; the first one that qualifies returns at once.
                            if(hier==Ind_Hier[j] && Ind_Level[j]>level)
                            {
                                FieldName = HierColumns[Ind_Hier[j]][Ind_Level[j]];
                                return TranslateCondition(CondCell, FieldName, HierarchyTables[Ind_Hier[j]]);
                            }
                        }
                    }
                }

                // Reached when no base field lies at a higher column index in the condition's
                // hierarchy.
                throw new Exception("Error: ConditionCell.ConditionCell.TranslateCondition: For the hierarchies where input field;" + 
                    CondCell.mFieldName + "; is defined, none of the base-fields are defined on higher levels of respective hierarchy-");
            }
            catch (Exception ex)
            {
                throw new Exception("Error: ConditionCell.TranslateCondition: \n" + ex.Message);
            }
        }
    }
}
