/*
 * Adds derived columns to a MatrixTable. These are key figures aggregated over groups of attribute
 * rows, attributes looked up through the hierarchies held in the shared metaData, calendar parts
 * of date attributes, and column values replaced from a vector. Each internal instance method
 * checks its arguments against the table's own fields and against metaData, which some of them
 * extend through AddFieldIfNew. It then builds the result through other table operations such as
 * AppendColumns, InsertNewColumn, CloneTable or the copy constructor, and returns that result
 * table. The public static overloads reject a null or empty table and then delegate to the
 * instance method of the same name. The four aggregation methods take HelpCalcs' table-function
 * semaphore before their try block and release it in finally. Each internal method rethrows any
 * error as a new Exception whose message starts with the method's name.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.CompilerServices;
using NorviMex;

namespace NorviMex
{
    public sealed partial class MatrixTable
    {
        /// <summary>
        /// Adds one key-figure column named OutputKeyFigName, computed from InputKeyFigName with
        /// AggrOpt over row groups that UniqueAttributeRows forms from all attribute columns of
        /// this table. The grouping vector is used twice: KeyVector.Aggregate takes it to aggregate
        /// the input, and SelectElements then indexes the aggregated vector with that same vector.
        /// The outcome becomes a single-column KeyMatrix that AppendColumns adds to this table, and
        /// that table is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateSelectedKeyFigure_A(string InputKeyFigName, string OutputKeyFigName, AggregateOption AggrOpt)
        {
            MatrixTable Result = new MatrixTable();
            // NoInlining on the method keeps it in its own stack frame, so GetCurrentMethod yields
            // this method's name, which serves both as the semaphore key and as the prefix of
            // error messages.
            string MethodName = MethodBase.GetCurrentMethod().Name;
            // Taken before the try so that the finally only releases a semaphore that was actually
            // acquired; if Wait_SemaTableFunc itself throws, nothing is released.
            HelpCalcs.Wait_SemaTableFunc(MethodName);

            try
            {
                //--------------------------- check constraints ------------------------------
                //-----------------------------------------------------------------------------

                FieldType FldType = GetFieldType(InputKeyFigName);
                // GetFieldType here asks this table, so the input must be a key-figure column of
                // the table itself; a name known only to metaData yields another type and is
                // rejected.
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid parameter InputKeyFigName, " + "\r\n" +
                                    "This is not a KeyFigure");
                // The output name must be new to the table, but it may already be registered in
                // metaData, for example as a text attribute. In that case AddFieldIfNew keeps the
                // existing entry and the type check below rejects it with "Invalid FieldType".
                if (IfFieldExists(OutputKeyFigName))
                    throw new Exception("Invalid parameter OutputKeyFigName, " + "\r\n" +
                                    "A field named " + OutputKeyFigName + " already exists" + "\r\n" +
                                    "Choose an unique one");
                // Registers the output name in the shared metaData as a key figure before the
                // column is built, because the TableFields below are constructed over this same
                // metaData object.
                metaData.AddFieldIfNew(OutputKeyFigName, FieldType.KeyFigure);
                FldType = metaData.GetFieldType(OutputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid FieldType");


                KeyVector InputKeyFigur = GetColumnKeyFigure_sec(InputKeyFigName);
                NumVector UniqueAttrRows;
                NumVector LabelsOfAttributes;
                UniqueAttributeRows(out UniqueAttrRows, out LabelsOfAttributes);
                KeyVector Aggregated = KeyVector.Aggregate(InputKeyFigur, UniqueAttrRows, AggrOpt);
                KeyVector UniqueKeyFigures = KeyVector.SelectElements(Aggregated, UniqueAttrRows);
                // ColByCol turns the vector into a KeyMatrix with a single column, matching the
                // single output name given to TableFields below.
                KeyMatrix CpyKeyFigure = KeyVector.VectorToOneDimMatrix(UniqueKeyFigures, RowColDirection.ColByCol);

                // Only the third name list is filled, which pairs with the KeyMatrix argument of
                // the MatrixTable constructor; the first two lists stay empty, like the TextMatrix
                // and NumMatrix passed next.
                TableFields TblFlds = new TableFields(new TextVector(), new TextVector(), new TextVector(OutputKeyFigName), metaData);
                
                Result = AppendColumns(new MatrixTable(TblFlds, new TextMatrix(), new NumMatrix(), CpyKeyFigure));
                return Result;
            }
            catch (Exception n)
            {
                // Every failure, including the validation throws above, is rewrapped with the
                // method name as a new Exception built from the message only, without the original
                // exception attached.
                throw new Exception("Error from " + MethodName + "\r\n" +
                                    n.Message + "\r\n");
            }
            finally
            {
                // Runs on success and on failure alike, so a thrown validation error cannot leave
                // the semaphore held.
                HelpCalcs.Release_SemaTableFunc(MethodName);
            }
        }



        /// <summary>
        /// Static entry point: rejects a null or empty table, then calls the instance overload,
        /// whose own checks and semaphore handling apply.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateSelectedKeyFigure_A(MatrixTable Tbl, string InputKeyFigName, string OutputKeyFigName, AggregateOption AggrOpt)
        {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Invalid argument Tbl");

            return Tbl.AggregateSelectedKeyFigure_A(InputKeyFigName, OutputKeyFigName, AggrOpt);
        }


        /// <summary>
        /// Same sequence as AggregateSelectedKeyFigure_A, except that the groups are aggregated
        /// with the caller-supplied AggregateVector instead of a predefined AggregateOption.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateSelectedKeyFigure_A_UserFunc(string InputKeyFigName, string OutputKeyFigName, AggregateVector AggrFunc)
        {
            MatrixTable Result = new MatrixTable();
            string MethodName = MethodBase.GetCurrentMethod().Name;
            // The same name string is later passed to Release_SemaTableFunc in finally, so
            // acquisition and release always use one key.
            HelpCalcs.Wait_SemaTableFunc(MethodName);

            try
            {
                //--------------------------- check constraints ------------------------------
                //-----------------------------------------------------------------------------

                FieldType FldType = GetFieldType(InputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid parameter InputKeyFigName, " + "\r\n" +
                                    "This is not a KeyFigure");
                if (IfFieldExists(OutputKeyFigName))
                    throw new Exception("Invalid parameter OutputKeyFigName, " + "\r\n" +
                                    "A field named " + OutputKeyFigName + " already exists" + "\r\n" +
                                    "Choose an unique one");
                metaData.AddFieldIfNew(OutputKeyFigName, FieldType.KeyFigure);
                FldType = metaData.GetFieldType(OutputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid FieldType");


                KeyVector InputKeyFigur = GetColumnKeyFigure_sec(InputKeyFigName);
                NumVector UniqueAttrRows;
                NumVector LabelsOfAttributes;
                UniqueAttributeRows(out UniqueAttrRows, out LabelsOfAttributes);
                // The only difference from the AggregateOption path: AggrFunc is handed to
                // KeyVector.Aggregate together with the grouping vector.
                KeyVector Aggregated = KeyVector.Aggregate(InputKeyFigur, UniqueAttrRows, AggrFunc);
                KeyVector UniqueKeyFigures = KeyVector.SelectElements(Aggregated, UniqueAttrRows);
                KeyMatrix CpyKeyFigure = KeyVector.VectorToOneDimMatrix(UniqueKeyFigures, RowColDirection.ColByCol);

                TableFields TblFlds = new TableFields(new TextVector(), new TextVector(), new TextVector(OutputKeyFigName), metaData);
                
                Result = AppendColumns(new MatrixTable(TblFlds, new TextMatrix(), new NumMatrix(), CpyKeyFigure));
                return Result;
            }
            catch (Exception n)
            {
                throw new Exception("Error from " + MethodName + "\r\n" +
                                    n.Message + "\r\n");
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(MethodName);
            }
        }



        /// <summary>
        /// Static entry point for the user-function variant: rejects a null or empty table before
        /// delegating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateSelectedKeyFigure_A_UserFunc(MatrixTable Tbl, string InputKeyFigName, string OutputKeyFigName, AggregateVector AggrFunc)
        {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Invalid argument Tbl");

            return Tbl.AggregateSelectedKeyFigure_A_UserFunc(InputKeyFigName, OutputKeyFigName, AggrFunc);
        }


        /// <summary>
        /// Like AggregateSelectedKeyFigure_A, but rows are grouped only by the attribute columns
        /// named in RefAttributes. SelectColumns builds a table of just those columns and
        /// UniqueAttributeRows runs on it, so attributes left out of RefAttributes do not enter the
        /// grouping. The input key figure is still read from this table, and the new column is
        /// appended to this table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateSelectedKeyFigure_B(TextVector RefAttributes, string InputKeyFigName, string OutputKeyFigName, AggregateOption AggrOpt)
        {
            MatrixTable Result = new MatrixTable();
            string MethodName = MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(MethodName);

            try
            {
                FieldType FldType = GetFieldType(InputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid parameter InputKeyFigName, " + "\r\n" +
                                    "This is not a KeyFigure");
                if (IfFieldExists(OutputKeyFigName))
                    throw new Exception("Invalid parameter OutputKeyFigName, " + "\r\n" +
                                    "A field named " + OutputKeyFigName + " already exists" + "\r\n" +
                                    "Choose an unique one");
                metaData.AddFieldIfNew(OutputKeyFigName, FieldType.KeyFigure);
                FldType = metaData.GetFieldType(OutputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid FieldType");
                // An empty list is rejected because it would leave no columns to group by.
                if (RefAttributes == null || RefAttributes.IsEmpty)
                    throw new Exception("Invalid paramter RefAttributes");
                // Duplicate names are rejected before SelectColumns, so each attribute is selected
                // at most once.
                if (!TextVector.IsUnique(RefAttributes))
                    throw new Exception("Invalid paramter RefAttributes" + "\r\n" +
                                        "The fields are non-unique");
                // Each name must be a text, date or integer attribute of this table; key figures
                // fail here, and so do names unknown to the table, for which GetFieldType yields a
                // type outside these three.
                for (int c = 0; c < RefAttributes.nLength; c++)
                {
                    FieldType RefFt = GetFieldType(RefAttributes[c]);
                    if (RefFt != FieldType.TextAttribute && 
                        RefFt != FieldType.DateAttribute && 
                        RefFt != FieldType.IntegerAttribute)
                        throw new Exception("Invalid parameter RefAttributes: " + RefAttributes[c] + "\r\n" +
                                        "This is not an Attribute " + "\r\n");
                }

                KeyVector InputKeyFigur = GetColumnKeyFigure_sec(InputKeyFigName);
                MatrixTable AttrTbl = SelectColumns(RefAttributes);
                NumVector UniqueAttrRows;
                NumVector LabelsOfAttributes;
                // Called on AttrTbl rather than on this table; this is where the grouping of _B
                // departs from _A.
                AttrTbl.UniqueAttributeRows(out UniqueAttrRows, out LabelsOfAttributes);
                KeyVector Aggregated = KeyVector.Aggregate(InputKeyFigur, UniqueAttrRows, AggrOpt);
                KeyVector UniqueKeyFigures = KeyVector.SelectElements(Aggregated, UniqueAttrRows);
                KeyMatrix CpyKeyFigure = KeyVector.VectorToOneDimMatrix(UniqueKeyFigures, RowColDirection.ColByCol);

                TableFields TblFlds = new TableFields(new TextVector(), new TextVector(), new TextVector(OutputKeyFigName), metaData);
                
                // AppendColumns runs on this table, not on AttrTbl, so the result is built from
                // the full table plus the aggregated column.
                Result = AppendColumns(new MatrixTable(TblFlds, new TextMatrix(), new NumMatrix(), CpyKeyFigure));
                return Result;
            }
            catch (Exception n)
            {
                throw new Exception("Error from " + MethodName + "\r\n" +
                                    n.Message + "\r\n");
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(MethodName);
            }
        }


        /// <summary>
        /// Static entry point: rejects a null or empty table and passes RefAttributes through
        /// unchanged to the instance method, which validates it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateSelectedKeyFigure_B(MatrixTable Tbl, TextVector RefAttributes, string InputKeyFigName, string OutputKeyFigName, AggregateOption AggrOpt)
        {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Invalid argument Tbl");

            return Tbl.AggregateSelectedKeyFigure_B(RefAttributes, InputKeyFigName, OutputKeyFigName, AggrOpt);
        }


        /// <summary>
        /// User-function counterpart of AggregateSelectedKeyFigure_B: the same checks on
        /// RefAttributes and the same grouping by the selected attribute columns, with AggrFunc
        /// doing the aggregation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable AggregateSelectedKeyFigure_B_UserFunc(TextVector RefAttributes, string InputKeyFigName, string OutputKeyFigName, AggregateVector AggrFunc)
        {
            MatrixTable Result = new MatrixTable();
            string MethodName = MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(MethodName);

            try
            {
                FieldType FldType = GetFieldType(InputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid parameter InputKeyFigName, " + "\r\n" +
                                    "This is not a KeyFigure");
                if (IfFieldExists(OutputKeyFigName))
                    throw new Exception("Invalid parameter OutputKeyFigName, " + "\r\n" +
                                    "A field named " + OutputKeyFigName + " already exists" + "\r\n" +
                                    "Choose an unique one");
                metaData.AddFieldIfNew(OutputKeyFigName, FieldType.KeyFigure);
                FldType = metaData.GetFieldType(OutputKeyFigName);
                if (FldType != FieldType.KeyFigure)
                    throw new Exception("Invalid FieldType");
                if (RefAttributes == null || RefAttributes.IsEmpty)
                    throw new Exception("Invalid paramter RefAttributes");
                if (!TextVector.IsUnique(RefAttributes))
                    throw new Exception("Invalid paramter RefAttributes" + "\r\n" +
                                        "The fields are non-unique");
                // Same attribute rule as in _B: each grouping field must be a text, date or
                // integer attribute of this table.
                for (int c = 0; c < RefAttributes.nLength; c++)
                {
                    FieldType RefFt = GetFieldType(RefAttributes[c]);
                    if (RefFt != FieldType.TextAttribute && 
                        RefFt != FieldType.DateAttribute && 
                        RefFt != FieldType.IntegerAttribute)
                        throw new Exception("Invalid parameter RefAttributes: " + RefAttributes[c] + "\r\n" +
                                        "This is not an Attribute " + "\r\n");
                }

                KeyVector InputKeyFigur = GetColumnKeyFigure_sec(InputKeyFigName);
                MatrixTable AttrTbl = SelectColumns(RefAttributes);
                NumVector UniqueAttrRows;
                NumVector LabelsOfAttributes;
                AttrTbl.UniqueAttributeRows(out UniqueAttrRows, out LabelsOfAttributes);
                // AggrFunc takes the place of AggrOpt; the grouping vector comes from AttrTbl, as
                // in _B.
                KeyVector Aggregated = KeyVector.Aggregate(InputKeyFigur, UniqueAttrRows, AggrFunc);
                KeyVector UniqueKeyFigures = KeyVector.SelectElements(Aggregated, UniqueAttrRows);
                KeyMatrix CpyKeyFigure = KeyVector.VectorToOneDimMatrix(UniqueKeyFigures, RowColDirection.ColByCol);

                TableFields TblFlds = new TableFields(new TextVector(), new TextVector(), new TextVector(OutputKeyFigName), metaData);
                
                Result = AppendColumns(new MatrixTable(TblFlds, new TextMatrix(), new NumMatrix(), CpyKeyFigure));
                return Result;
            }
            catch (Exception n)
            {
                throw new Exception("Error from " + MethodName + "\r\n" +
                                    n.Message + "\r\n");
            }
            finally
            {
                HelpCalcs.Release_SemaTableFunc(MethodName);
            }
        }


        /// <summary>
        /// Static entry point: rejects a null or empty table before delegating to the instance
        /// method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable AggregateSelectedKeyFigure_B_UserFunc(MatrixTable Tbl, TextVector RefAttributes, string InputKeyFigName, string OutputKeyFigName, AggregateVector AggrFunc)
        {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Invalid argument Tbl");

            return Tbl.AggregateSelectedKeyFigure_B_UserFunc(RefAttributes, InputKeyFigName, OutputKeyFigName, AggrFunc);
        }


        /// <summary>
        /// Fills a new text column RelatedAttribute by lookup in a metaData hierarchy. The method
        /// finds the single hierarchy containing RelatedAttribute and takes the first later field
        /// in it that is a text attribute of this table. For every row it then translates that
        /// field's value into the matching RelatedAttribute value, and rows with no translation
        /// keep ValueNotFoundStr. Unlike the aggregation methods, it takes no semaphore.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable InsertRelatedAttribute(string RelatedAttribute, string ValueNotFoundStr = "NOT FOUND")
        {
            try
            {
                MatrixTable Result = new MatrixTable();

                // A null or empty name is rejected before any metaData lookup.
                if (RelatedAttribute == null || RelatedAttribute == "")
                    throw new Exception("Invalid parameter RelatedAttribute");

                // The type is taken from metaData, because the field is not expected to be a
                // column of this table yet.
                FieldType FldType = metaData.GetFieldType(RelatedAttribute);
                if (FldType != FieldType.TextAttribute)
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                    "The field " + RelatedAttribute + " is not a TextAttribute" + "\r\n" +
                                    "Observe that other aattribute types, such as numerical attributes are not supported, yet" + "\r\n");
                TextVector HierTxtFlds;
                TextVector HierNumFlds;
                TextVector HierObvFlds;
                GetFieldNames(out HierTxtFlds, out HierNumFlds, out HierObvFlds);
                // Without any text attribute column there is nothing to translate from, since the
                // search below accepts only text attributes.
                if (HierTxtFlds.IsEmpty)
                    throw new Exception("Matrix table contains no hierarchically related text attributes");

                // Asked of the table itself this time: only Undefined passes, so the method always
                // adds a new column and never overwrites an existing one.
                FldType = GetFieldType(RelatedAttribute);
                if (FldType != FieldType.Undefined)
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                    "This field is a source attribute of valid hierarchies");
                
                NumVector FirstHierarchyOccurs;
                NumVector FirstHierarchyPositions;
                string FirstHierarchyStartField;
                TextVector[] HierarchyFields = metaData.HierarchyFields;
                // FirstHierarchyOccurs holds indexes into HierarchyFields of the hierarchies
                // containing RelatedAttribute, and FirstHierarchyPositions holds its position
                // within each of them.
                bool Found = MetaData.FindFieldInHierarchies(RelatedAttribute, HierarchyFields, out FirstHierarchyOccurs, out FirstHierarchyPositions, out FirstHierarchyStartField);
                if (!Found)
                    throw new Exception("Field " + RelatedAttribute + " not found in hierarchies");

                // More than one hierarchy would make the choice ambiguous; after this check, only
                // index 0 of both vectors is read.
                if (FirstHierarchyOccurs.nLength > 1)
                    throw new Exception("Field " + RelatedAttribute + " is a value existing in several hierarchies" + "\r\n" +
                                    "Therefore, we do not know which hierarchy to choose" + "\r\n" +
                                    "Tip: Choose attributions explicitly by calling the more extensive InsertHierarchicallyRelatedAttribute");
                // The search below starts just after RelatedAttribute's position, so a field at
                // the last position would leave nothing to search; in a hierarchy of 3 fields,
                // position 2 is rejected here.
                if ((FirstHierarchyPositions[0]) == (HierarchyFields[FirstHierarchyOccurs[0]].nLength - 1))
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                    RelatedAttribute + " is already the end-field of a hierarchy");

                // Let us identify another field - prefrably higher in hierarchy, but ANY hierarchically related field would do
                TextVector HierarchyField = HierarchyFields[FirstHierarchyOccurs[0]];
                int PositionOfRelatedAtt = FirstHierarchyPositions[0];
                bool RelatedFieldFound = false;
                string Any_Hierarchically_related_Field = "";
                int Any_Hierarchically_related_Position = 0;
                // Takes the nearest later field that is a text attribute of this table; later
                // fields of other types, or absent from the table, are skipped. Example: with
                // hierarchy {F0, F1, F2} and RelatedAttribute F0 at position 0, a table holding F2
                // as text but not F1 makes the loop skip F1 and pick F2 at position 2.
                for (int i = PositionOfRelatedAtt + 1; i < HierarchyField.nLength; i++)
                {
                    if (GetFieldType(HierarchyField[i]) == FieldType.TextAttribute)
                    {
                        Any_Hierarchically_related_Field = HierarchyField[i];
                        Any_Hierarchically_related_Position = i;
                        RelatedFieldFound = true;
                        break;
                    }
                }
                if (RelatedFieldFound == false)
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                    RelatedAttribute + " should have been be part of a complete chain of attributes");

                // InsertNewColumn receives ValueNotFoundStr as the new column's value; the loop
                // below overwrites it only where a translation exists.
                Result = InsertNewColumn(RelatedAttribute, ValueNotFoundStr);

                // The matrix at the same hierarchy index as HierarchyField; TranslateValue
                // receives it together with positions taken from HierarchyField.
                TextMatrix Hierarchy = metaData.HierarchyMatrices[FirstHierarchyOccurs[0]];

                for (int r = 0; r < Result.RowCount; r++)
                {
                    // Rows are read from Result, which already holds the new column, and the
                    // source field's value serves as the lookup key.
                    string Any_Hierarchically_related_Elem = Result.GetTextAttribValue(Any_Hierarchically_related_Field, r);
                    
                    // Translates from the source field's position to RelatedAttribute's position;
                    // in the example above, from position 2 to position 0.
                    string TranslatedValue = MetaData.TranslateValue(
                        Hierarchy, 
                        Any_Hierarchically_related_Position, 
                        PositionOfRelatedAtt, 
                        Any_Hierarchically_related_Elem);

                    // Null means no translation was found, and the row keeps ValueNotFoundStr.
                    if (TranslatedValue != null)
                        Result.SetTextAttribValue(RelatedAttribute, r, TranslatedValue);
                }
                return Result;
            }
            catch (Exception n)
            {
                // Rewrapped with a fixed method name, built from the message only.
                throw new Exception("Error from InsertRelatedAttribute" + "\r\n" +
                                    n.Message + "\r\n");
            }
        }



        /// <summary>
        /// Extends InsertRelatedAttribute to integer and date attributes. RelatedAttribute must be
        /// defined in metaData but not yet be a column of this table. Its values are translated
        /// through the single hierarchy containing it, from the first later field of that hierarchy
        /// that is a column of this table, whatever that field's type. Text results are stored as
        /// text, integer and date results are parsed with Convert.ToInt32, and untranslated rows
        /// keep ValueNotFoundText or ValueNotFoundNum according to the type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable InsertHierarchicallyRelatedAttribute(string RelatedAttribute, string ValueNotFoundText = "NOT FOUND", int ValueNotFoundNum = 0)
        { 
            try
            {
                MatrixTable Result = new MatrixTable();

                if (RelatedAttribute == null || RelatedAttribute == "")
                    throw new Exception("Invalid parameter RelatedAttribute");
                // The method only adds columns: an attribute already present in the table is
                // rejected rather than overwritten.
                if (IfFieldExists(RelatedAttribute))
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                        "RelatedAttribute is already defined for this MatrixTable");

                MetaData mD = metaData;
                // Checked against metaData as well, since the field's type and its hierarchy
                // membership are both read from there.
                if (!mD.IfFieldExists(RelatedAttribute))
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                        "RelatedAttribute: " + RelatedAttribute + "\r\n" +
                                        "is not defined for this MatrixTable");

                FieldType FldType = mD.GetFieldType(RelatedAttribute);
                // Date attributes are handled like integer attributes from here on and take the
                // numeric branches below.
                if (FldType != FieldType.TextAttribute  && FldType != FieldType.IntegerAttribute && FldType != FieldType.DateAttribute)
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                        RelatedAttribute + " is not an Attribute field");

                // This check looks only at attribute columns, so a table holding nothing but key
                // figures is rejected.
                if (textAttribFields.IsEmpty && NumAttributeFields.IsEmpty)
                    throw new Exception("Matrix table contains no hierarchically related attributes");

                TextVector[] HierarchyFields = metaData.HierarchyFields;
                NumVector FirstHierarchyOccurs;
                NumVector FirstHierarchyPositions;
                string FirstHierarchyStartField;
                bool Found = MetaData.FindFieldInHierarchies(RelatedAttribute, HierarchyFields, out FirstHierarchyOccurs, out FirstHierarchyPositions, out FirstHierarchyStartField);
                if (!Found)
                    throw new Exception("Field " + RelatedAttribute + " not found in hierarchies");

                // Ambiguous membership is rejected; afterwards only index 0 of
                // FirstHierarchyOccurs and FirstHierarchyPositions is read.
                if (FirstHierarchyOccurs.nLength > 1)
                    throw new Exception("Field " + RelatedAttribute + " is a value existing in several hierarchies" + "\r\n" +
                                        "Therefore, we do not know which hierarchy to choose");

                // Same end-of-hierarchy rule as InsertRelatedAttribute: a field at the last
                // position leaves no later field to translate from.
                if (FirstHierarchyPositions[0] == HierarchyFields[FirstHierarchyOccurs[0]].nLength - 1)
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                        RelatedAttribute + " is already the end-field of a hierarchy");

                // Let us identify another field - prefrably higher in hierarchy, but ANY hierarchically related text (or num) field would do

                TextVector HierarchyField = HierarchyFields[FirstHierarchyOccurs[0]];
                int PositionOfRelatedAtt = FirstHierarchyPositions[0];
                bool RelatedFieldFound = false;
                string Any_Hierarchically_related_Field = "";
                int Any_Hierarchically_related_Position = 0;
                // Unlike InsertRelatedAttribute, any later field that is a column of this table
                // qualifies, whether text or numeric.
                for (int i = PositionOfRelatedAtt + 1; i < HierarchyField.nLength; i++)
                {
                    if (IfFieldExists(HierarchyField[i]))
                    {
                        Any_Hierarchically_related_Field = HierarchyField[i];
                        Any_Hierarchically_related_Position = i;
                        RelatedFieldFound = true;
                        break;
                    }
                }
                if (RelatedFieldFound == false)
                    throw new Exception("Invalid parameter RelatedAttribute" + "\r\n" +
                                        RelatedAttribute + " not connected with any other hierarchical attributes");

                // The default matches the column type: ValueNotFoundText for text attributes,
                // ValueNotFoundNum for integer and date attributes.
                if (FldType == FieldType.TextAttribute)
                    Result = InsertNewColumn(RelatedAttribute, ValueNotFoundText);
                else
                    Result = InsertNewColumn(RelatedAttribute, ValueNotFoundNum);

                TextMatrix Hierarchy = metaData.HierarchyMatrices[FirstHierarchyOccurs[0]];
                for (int r = 0; r < Result.RowCount; r++)
                {
                    string Any_Hierarchically_related_Elem;
                    // The source field's metaData type decides how it is read; a numeric value is
                    // turned into text with ToString, so 42 becomes "42", and that string is the
                    // key looked up in the text hierarchy matrix.
                    if (mD.GetFieldType(Any_Hierarchically_related_Field) == FieldType.TextAttribute)
                        Any_Hierarchically_related_Elem = Result.GetTextAttribValue(Any_Hierarchically_related_Field, r);
                    else
                        Any_Hierarchically_related_Elem = Result.GetNumAttribValue(Any_Hierarchically_related_Field, r).ToString();

                    string TranslatedValue = MetaData.TranslateValue(
                        Hierarchy,
                        Any_Hierarchically_related_Position,
                        PositionOfRelatedAtt,
                        Any_Hierarchically_related_Elem);

                    // The else belongs to the inner if, so a null result leaves the default of
                    // either type in place. A non-null result for a numeric column that is not a
                    // whole number, such as "4.5", makes Convert.ToInt32 throw a FormatException,
                    // which the catch below rewraps.
                    if (TranslatedValue != null)
                        if (FldType == FieldType.TextAttribute)
                            Result.SetTextAttribValue(RelatedAttribute, r, TranslatedValue);
                        else
                            Result.SetNumAttribValue(RelatedAttribute, r, Convert.ToInt32(TranslatedValue));
                }
                return Result;
            }
            catch (Exception n)
            {
                throw new Exception("Error from InsertHierarchicallyRelatedAttribute" + "\r\n" +
                                    n.Message);
            }

        }



        /// <summary>
        /// Static entry point: rejects a null or empty table and passes both not-found defaults
        /// through to the instance method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable InsertHierarchicallyRelatedAttribute(MatrixTable Tbl, string RelatedAttribute, string ValueNotFoundText = "NOT FOUND", int ValueNotFoundNum = 0)
        {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Invalid argument Tbl");

            return Tbl.InsertHierarchicallyRelatedAttribute(RelatedAttribute, ValueNotFoundText, ValueNotFoundNum);
        }



        /// <summary>
        /// Fills the integer attribute RelatedNumAttribute, for every row of a clone of this table,
        /// with the calendar part of DateField that DateRelOption selects. An existing
        /// RelatedNumAttribute column is overwritten; otherwise the column is added with 0 and then
        /// filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable InsertDateRelatedAttribute(string DateField, string RelatedNumAttribute, DateRelation DateRelOption)
        {
            try
            {
                if (DateField == null || DateField == "")
                    throw new Exception("Invalid argument DateField");
                if (RelatedNumAttribute == null || RelatedNumAttribute == "")
                    throw new Exception("Invalid argument RelatedNumAttribute");

                // DateField must be a column of this table and, in metaData, a date attribute.
                if (!IfFieldExists(DateField))
                    throw new Exception("Invalid argument DateField" + "\r\n" +
                                    "The field " + DateField + " is not defined for this table");
                MetaData mD = metaData;
                if (mD.GetFieldType(DateField) != FieldType.DateAttribute)
                    throw new Exception("Invalid argument DateField" + "\r\n" +
                                    "The field " + DateField + " is not a date attribute");

                // Registers the target in metaData if it is new; an existing entry of another
                // type, such as a key figure, fails the check that follows.
                mD.AddFieldIfNew(RelatedNumAttribute, FieldType.IntegerAttribute);
                if (mD.GetFieldType(RelatedNumAttribute) != FieldType.IntegerAttribute)
                    throw new Exception("Invalid argument RelatedNumAttribute" + "\r\n" +
                                    "The datetype of field " + RelatedNumAttribute + " is not an integer attribute");

                // The row loop writes into this clone, which is the table returned.
                MatrixTable Result = CloneTable(this);

                // Checked on this table, from which the clone was made: a missing target column is
                // inserted with 0, while an existing one is reused and overwritten.
                if (!IfFieldExists(RelatedNumAttribute))
                    Result = Result.InsertNewColumn(RelatedNumAttribute, 0);

                // Holds whichever calendar part the option selects, not only week-related values.
                int NewWeek = 0;
                for (int r = 0; r < Result.RowCount; r++)
                {
                    // Date values are read through GetNumAttribValue, so a date attribute is held
                    // as an integer, and each DateFunctions call derives one calendar part from
                    // that integer.
                    switch (DateRelOption)
                    {
                        case (DateRelation.DayOfWeek):
                            NewWeek = DateFunctions.WeekDay(Result.GetNumAttribValue(DateField, r));
                            break;
                        case (DateRelation.DayOfMonth):
                            NewWeek = DateFunctions.DayOfMonth(Result.GetNumAttribValue(DateField, r));
                            break;
                        case (DateRelation.DayOfQuarter):
                            NewWeek = DateFunctions.DayOfQuarter(Result.GetNumAttribValue(DateField, r));
                            break;
                        case (DateRelation.DayOfYear):
                            NewWeek = DateFunctions.DayOfYear(Result.GetNumAttribValue(DateField, r));
                            break;
                        case (DateRelation.Month):
                            NewWeek = DateFunctions.Month(Result.GetNumAttribValue(DateField, r));
                            break;
                        case (DateRelation.Quarter):
                            NewWeek = DateFunctions.Quarter(Result.GetNumAttribValue(DateField, r));
                            break;
                        case (DateRelation.Year):
                            NewWeek = DateFunctions.Year(Result.GetNumAttribValue(DateField, r));
                            break;
                    }
                    // Written on every row, replacing the 0 from InsertNewColumn or the column's
                    // earlier value.
                    Result.SetNumAttribValue(RelatedNumAttribute, r, NewWeek);
                }
                return Result;
            }
            catch (Exception n)
            {
                throw new Exception("Error from InsertDateRelatedAttribute" + "\r\n" +
                                    n.Message);
            }
        }



        /// <summary>
        /// Static entry point: rejects a null or empty table before delegating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable InsertDateRelatedAttribute(MatrixTable Tbl, string DateField, string RelatedNumAttribute, DateRelation DateRelOption)
        {
            if (Tbl == null || Tbl.IsEmpty)
                throw new Exception("Invalid argument Tbl");

            return Tbl.InsertDateRelatedAttribute(DateField, RelatedNumAttribute, DateRelOption);
        }



        /// <summary>
        /// Returns a table built from this one in which column FieldName takes the values of
        /// FieldValues, row by row. The runtime type of FieldValues selects which header and which
        /// storage matrix are written: TextVector goes to text attributes, NumVector to numeric
        /// attributes, KeyVector to key figures.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable UpdateColumnValues<T>(string FieldName, Vector<T> FieldValues)
        {
            try
            {
                if (FieldName == null || FieldName == "")
                    throw new Exception("Invalid argument FieldName");
                if (FieldValues == null || FieldValues.IsEmpty)
                    throw new Exception("Invalid argument FieldValues");
                // The length check is skipped for an empty table, so that case reaches the
                // EmptyTableException below instead of this message; 10 values for a 12-row table
                // fail here.
                if (!this.IsEmpty && FieldValues.nLength != this.RowCount)
                    throw new Exception("Invalid argument FieldValues" + "\r\n" +
                                    "The number of elements in FieldValues must be equal to the number of rows in the matrix table");

                // Reached only for an empty table, which has no rows to update.
                if (IsEmpty)
                    throw new EmptyTableException();

                // FieldName must be a column of this table; a name known only to metaData is
                // rejected.
                if (!IfFieldExists(FieldName))
                    throw new Exception("Invalid argument FieldName" + "\r\n" +
                                    "The field " + FieldName + " is not defined for this table");

                TextVector TextHeader;
                TextVector NumHeader;
                TextVector KeyHeader;
                // Field names grouped by kind; a field's index within its group is used as its
                // column index in the matching storage matrix.
                GetFieldNames(out TextHeader, out NumHeader, out KeyHeader);

                // All writes below go into NewMtx, which is the table returned.
                MatrixTable NewMtx = new MatrixTable(this);
                if (FieldValues is TextVector)
                {
                    bool IsElem;
                    // Index of FieldName among the text attribute names, used as the column of
                    // textAttribMatrix; with text fields {A, B, C} and FieldName B, column 1 is
                    // written.
                    int Idx_Text_Field = Vector<string>.FindElementInSet<string>(FieldName, TextHeader, out IsElem);
                    for (int i = 0; i < NewMtx.RowCount; i++)
                        NewMtx.textAttribMatrix[i, Idx_Text_Field] = (FieldValues as TextVector)[i];
                }
                if (FieldValues is NumVector)
                {
                    bool IsElem;
                    // Same lookup among the numeric attribute names, used as the column of
                    // numAttribMatrix.
                    int Idx_Num_Field = Vector<int>.FindElementInSet<string>(FieldName, NumHeader, out IsElem);
                    for (int i = 0; i < NewMtx.RowCount; i++)
                        NewMtx.numAttribMatrix[i, Idx_Num_Field] = (FieldValues as NumVector)[i];
                }
                if (FieldValues is KeyVector)
                {
                    bool IsElem;
                    // Same lookup among the key-figure names, used as the column of keyFigMatrix.
                    int Idx_Obv_Field = Vector<double>.FindElementInSet<string>(FieldName, KeyHeader, out IsElem);
                    for (int i = 0; i < NewMtx.RowCount; i++)
                        NewMtx.keyFigMatrix[i, Idx_Obv_Field] = (FieldValues as KeyVector)[i];
                }
                return NewMtx;
            }
            catch (Exception n)
            {
                // Rewrapped with a fixed method name, built from the message only.
                throw new Exception("Error from UpdateColumnValues" + "\r\n" +
                                    n.Message);
            }
        }




    }
}
