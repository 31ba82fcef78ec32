/*
 * Holds the column names of a table split into three groups (text attributes, numeric attributes
 * that are integer or date, and key figures), each checked against a MetaData object that gives
 * every field's type. Constructors either take the groups directly and validate them, or take one
 * flat list of names and sort it into groups by type; stored names are lowercased and must be
 * unique across all groups. ColumnNames joins the groups in the order text, numeric, key figures,
 * and ColumnCount and IsEmpty rebuild that join on each call. AddNewField overloads append one
 * name to the group of its type, optionally registering it in the metadata first.
 */
using System;
using System.Linq;

namespace NorviMex
{
    /// <summary>
    /// Таблица полей базы данных, включает в себя набор атрибутов рассматриваемой модели
    /// </summary>
    public sealed partial class TableFields
    {
        #region Attributes
        
        // Поля таблицы
        private TextVector textAttributes;
        /// <summary>
        /// Integer and date attributes share this one group.
        /// </summary>
        private TextVector numAttributes;
        private TextVector keyFigures;

        /// <summary>
        /// Supplies the type of every field name; also used by IsEqual and Clone.
        /// </summary>
        private MetaData md;
        #endregion

        /// <summary>
        /// Creates three empty groups and leaves md unset.
        /// </summary>
        internal TableFields()
        {
            textAttributes = new TextVector(); numAttributes = new TextVector(); keyFigures = new TextVector();
        }

        /// <summary>
        /// Each name must be known to md with a type of its group: text attributes, integer or
        /// date attributes, key figures. The name vectors are copied.
        /// </summary>
        public TableFields(TextVector TextAttributes, TextVector NumAttributes, TextVector KeyFigures, MetaData md)
        {
            // Metadata is required before any group can be validated, since CheckGroup reads md.
            if (md == null) throw new Exception("Metadata is null");
            this.md = md;
            textAttributes = CheckGroup(TextAttributes, FieldType.TextAttribute, FieldType.TextAttribute);
            numAttributes = CheckGroup(NumAttributes, FieldType.IntegerAttribute, FieldType.DateAttribute);
            keyFigures = CheckGroup(KeyFigures, FieldType.KeyFigure, FieldType.KeyFigure);
            // Uniqueness is checked over the lowercased names of all three groups, so "Sales" as a
            // text attribute and "sales" as a key figure make this throw.
            if (ColumnCount > 0 && !ColumnNames.IsUnique()) throw new VectorNotUniqueException();
        }

        /// <summary>
        /// Builds a new vector of lowercased names (a null vector gives an empty one) and requires
        /// each name's metadata type to be Type1 or Type2; passing the same type twice demands
        /// exactly that type. Example: for the numeric group a date field passes, a key figure
        /// throws.
        /// </summary>
        private TextVector CheckGroup(TextVector Names, FieldType Type1, FieldType Type2)
        {
            TextVector result = new TextVector(Names == null ? new string[0] : Names.toArray.Select(x => x == null ? x : x.ToLower()).ToArray());
            for (int i = 0; i < result.nLength; i++)
            {
                FieldType ftype = md.GetFieldType(result[i]);
                if (ftype != Type1 && ftype != Type2) throw new Exception("Field " + result[i] + " is not a " + Type1 + " in metadata");
            }
            return result;
        }

        /// <summary>
        /// The column names are split into the three groups by their type in md, keeping their
        /// order; integer and date attributes both go to the numeric attributes. The flag of the
        /// callers does not change the result.
        /// </summary>
        internal TableFields(TextVector ColumnNames, MetaData md, bool ParamsNames)
        {
            if (md == null) throw new Exception("Metadata is null");
            string[] names = ColumnNames == null ? new string[0] : ColumnNames.toArray;
            foreach (string name in names)
            {
                // Every name must be known before it is typed, so an unknown name fails here
                // rather than being dropped by the filters below.
                if (!md.IfFieldExists(name)) throw new Exception("Field " + name + " does not exist in metadata");
            }
            // The three filters keep the input order within each group: ["Region","Qty","Year"]
            // with Region text, Qty a key figure and Year integer gives text [region], numeric
            // [year], key figures [qty]. Going through the checking constructor lowercases the
            // names and rejects duplicates.
            TableFields tmp = new TableFields(
                new TextVector(names.Where(x => md.GetFieldType(x) == FieldType.TextAttribute).ToArray()),
                new TextVector(names.Where(x => md.GetFieldType(x) == FieldType.IntegerAttribute || md.GetFieldType(x) == FieldType.DateAttribute).ToArray()),
                new TextVector(names.Where(x => md.GetFieldType(x) == FieldType.KeyFigure).ToArray()), md);
            this.textAttributes = tmp.textAttributes; this.numAttributes = tmp.numAttributes; this.keyFigures = tmp.keyFigures;
            this.md = md;
        }

        public static TableFields CreateTableFields(MetaData mdata, TextVector TextAttributes, TextVector NumAttributes, TextVector KeyFigures)
        {
            return new TableFields(TextAttributes, NumAttributes, KeyFigures, mdata);
        }

        /// <summary>
        /// Starts with empty groups but demands metadata with at least one field.
        /// </summary>
        public TableFields(MetaData md)
        {
            if (md == null || md.FieldCount == 0) throw new Exception("Fields are empty");
            this.md = md;
            textAttributes = new TextVector(); numAttributes = new TextVector(); keyFigures = new TextVector();
        }

        public static TableFields CreateEmptyTableFields(MetaData md)
        {
            return new TableFields(md);
        }

        /// <summary>
        /// Wraps the name array and delegates to the flat-list constructor, then copies its groups
        /// and metadata.
        /// </summary>
        internal TableFields(MetaData md, params string[] ColumnNames)
        {
            TextVector tv1 = new TextVector(ColumnNames);
            TableFields tmp = new TableFields(tv1, md, true);

            this.textAttributes = tmp.textAttributes; this.numAttributes = tmp.numAttributes; this.keyFigures = tmp.keyFigures;
            this.md = tmp.md;
        }

        public static TableFields CreateTableFields(MetaData mdata, params string[] ColumnNames)
        {
            return new TableFields(mdata, ColumnNames);
        }

        public static TableFields CreateTableFields (TextVector ColumnNames, MetaData md) 
        {
            // Passes false where the params overload passes true; the flag does not change the
            // result.
            return new TableFields (ColumnNames, md, false);
        }

        public TextVector TextAttributes
        {
            get {return textAttributes; }
        }
        public string[] TextAttributesStr
        {
            get { return textAttributes.toArray; }
        }

        public TextVector NumAttributes
        {
            get { return numAttributes; }
        }        
        public string[] NumAttributesStr
        {
            get { return NumAttributes.toArray; }
        }

        public TextVector KeyFigures
        {
            get { return keyFigures; }
        }
        public string[] KeyFiguresStr
        {
            get { return keyFigures.toArray; }
        }

        /// <summary>
        /// Concatenates text, numeric and key-figure names in that order, building a new TextVector
        /// on each call.
        /// </summary>
        public TextVector ColumnNames
        {
            get { return new TextVector(TextVector.AppendVectors(textAttributes, numAttributes, keyFigures).toArray); }
        }
        public string[] ColumnNamesStr
        {
            get { return ColumnNames.toArray; }
        }

        public int ColumnCount
        {
            // Recomputes the concatenation each time, so it reflects any field added since the
            // last call.
            get { return TextVector.AppendVectors(textAttributes, numAttributes, keyFigures).nLength; }
        }

        public bool IsEmpty
        {
            get { return  TextVector.AppendVectors(textAttributes, numAttributes, keyFigures).nLength == 0; }
        }

        public MetaData metaData
        {
            get { return md; }
        }

 
        public override string ToString()
        {
            return "TEXT ATTRIBUTES: " +
                    textAttributes.ToString() + "\n\n NUM ATTRIBUTES: " +
                    numAttributes.ToString() + "\n\n KEY FIGURES: " + keyFigures.ToString() + "\n\n";
        }

        /// <summary>
        /// Вычисляет эквивалентость таблиц полей
        /// </summary>
        /// <param name="tf2">
        /// Таблица полей, с которой необходимо провести сравнение
        /// </param>
        /// <param name="IgnoreOrderOfFields">
        /// Если true - то в отдельных категориях полей учитывается только сам набор полей
        /// </param>
        /// <returns></returns>
        public bool IsEqual(TableFields tf2, bool IgnoreOrderOfFields = true)
        {
            // Identical references are equal without comparing groups.
            if (tf2 == null) return false;
            if (this == tf2) return true;

            // Field sets whose metadata does not compare equal are never equal, even with the same
            // names.
            if (this.metaData != tf2.metaData) return false;
            // Two empty sets are equal whatever the order flag.
            if (this.IsEmpty  && tf2.IsEmpty) return true;
            // Each group is compared on its own with the same order flag, so equality needs the
            // same names in the same group.
            if (Vector<string>.IsEqual(textAttributes, tf2.textAttributes, IgnoreOrderOfFields) &&
                Vector<string>.IsEqual(numAttributes, tf2.numAttributes, IgnoreOrderOfFields) &&
                Vector<string>.IsEqual(keyFigures, tf2.keyFigures, IgnoreOrderOfFields)) return true;
            return false;
        }

        public static bool IsEqual(TableFields tf1, TableFields tf2, bool IgnoreOrderOfFields = true)
        {
            // Two nulls count as equal; exactly one null does not.
            if (tf1 == null && tf2 == null) return true;
            if (tf1 == null || tf2 == null) return false;
            return tf1.IsEqual(tf2, IgnoreOrderOfFields);
        } 

        public TableFields
        Clone()
        {
            try
            {
                // Rebuilds from the joined column names with the same metadata; because each group
                // is re-filtered in joined order, group order is kept.
                return new TableFields(this.metaData, this.ColumnNames.toArray);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown with only its message, losing the original exception
                // type.
                throw new Exception("Unable to create copy:: " + ex.Message);
            }
        }

        public bool IfFieldExists(string FieldName)
        {           
            // Lowercases the query to match the lowercased stored names, so the lookup ignores
            // case; a null name throws before lookup.
            return TextVector.IfValueFoundInSet(FieldName.ToLower(), this.ColumnNames);
        }        
    
        public static bool IfFieldExists(TableFields tf1, string FieldName)
        {
            return tf1.IfFieldExists(FieldName);
        }
    
        /// <summary>
        /// Appends one field that the metadata already knows to the group of its type, after
        /// rejecting null and names already present in any group.
        /// </summary>
        public void AddNewField(string FieldName)
        {
            try
            {                    
                if (FieldName == null) throw new Exception("Attempt to create empty field");
                if (this.IfFieldExists(FieldName)) throw new Exception("Field " + FieldName + " already included in Tablefields");

                FieldType ftype = this.md.GetFieldType(FieldName);

                if (this.md.IfFieldExists(FieldName) == false)
                    throw new Exception("Field " + FieldName + " does not exist " + " in metadata ");

                // Integer and date types both go to numAttributes; any other FieldType value
                // matches no case and leaves the groups unchanged.
                switch (ftype)
                {
                    case FieldType.TextAttribute:
                        textAttributes =
                            TextVector.Append(textAttributes, new TextVector(FieldName.ToLower()));
                        break;

                    case FieldType.IntegerAttribute:
                        numAttributes = 
                            TextVector.Append(numAttributes, new TextVector(FieldName.ToLower()));
                        break;

                    case FieldType.DateAttribute:
                        numAttributes = 
                            TextVector.Append(numAttributes, new TextVector(FieldName.ToLower()));
                        break;

                    case FieldType.KeyFigure:
                        keyFigures = 
                            TextVector.Append(keyFigures, new TextVector(FieldName.ToLower()));
                        break;
                }
                                
            }

            catch (Exception ex)
            {
                // Every failure is rewrapped with this prefix, so callers receive a plain
                // Exception.
                throw new Exception("::tableFields::AddNewField " + ex.Message);
            }
        }            
     


        public static void AddNewField(TableFields tf1, string FieldName)
        {
            if (tf1 == null) throw new Exception("tabelfields is empty");
            tf1.AddNewField(FieldName);
        }


        /// <summary>
        /// Registers the field in metadata under the given type, then adds it; rejects empty names,
        /// names already present, and Undefined types.
        /// </summary>
        public void AddNewField(string FieldName, FieldType ftype)
        {
            if (FieldName == null || FieldName == "") throw new Exception("Empty fieldname");
            if(this.IfFieldExists(FieldName)) throw new Exception("Table already contains the field - " +FieldName);            
            if (ftype == FieldType.Undefined) throw new Exception("Fild type is not defined");

            try
            {
                string fieldname = FieldName.ToLower();
                // Must come before the one-argument AddNewField, which throws for names the
                // metadata does not know.
                metaData.AddFieldIfNew(fieldname, ftype);
                this.AddNewField(fieldname);                
            }
            catch (Exception exc)
            {
                throw new Exception("Unable to add new field: " + exc.Message + ".");
            }
        }

        /// <summary>
        /// Turns a type name into a FieldType via MetaData.TransFieldType after lowercasing it,
        /// then adds the field. Wrapping stacks messages, e.g. "Unable to add new field : Unable to
        /// add new field: ::tableFields::AddNewField Field x already included in Tablefields".
        /// </summary>
        public void AddNewField(string fieldname, string fieldtype)
        { 
            if (fieldname == null || fieldname == "") throw new Exception("Empty fieldname");        
            if (fieldtype == null || fieldtype == "") throw new Exception("FieldType is empty");

            try
            {
                string ftype = fieldtype.ToLower();
                FieldType ftypelow = MetaData.TransFieldType(ftype);
                // An unrecognised type name gives Undefined and is rejected here.
                if (ftypelow == FieldType.Undefined) throw new Exception("Could not transform filed type " + fieldtype);
                this.AddNewField(fieldname, ftypelow);
            }
            catch (Exception exc)
            {
                throw new Exception("Unable to add new field : " + exc.Message);
            }
        }

        /// <summary>
        /// Static forms only reject a null tf1 and forward to the instance overload.
        /// </summary>
        public static void AddNewField(TableFields tf1, string FieldName, FieldType ftype)
        {
            if (tf1 == null) throw new Exception("tabelfields is empty");
            tf1.AddNewField(FieldName, ftype);
        }

        public static void AddNewField(TableFields tf1, string fieldname, string fieldtype)
        {
            if (tf1 == null) throw new Exception("tabelfields is empty");
            tf1.AddNewField(fieldname, fieldtype);
        }
    }
}
