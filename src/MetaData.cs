/*
 * Holds the field catalogue that matrix tables are built from: lowercased field names with a
 * parallel list of types, plus optional hierarchies. Each hierarchy is an ordered list of text
 * fields paired with a matrix whose columns hold their values row by row. Fields enter one at a
 * time, in bulk, from a two-column string DataTable, or from the XML pair that ExportToXMLfile
 * writes through ToDataSet. Hierarchies are checked so that each value in a column always sits
 * beside one value in the column to its left, and only a last level may repeat across hierarchies.
 * The static helpers use the hierarchies to turn condition values into value sets of a hierarchy's
 * last field, then match base table rows against those condition rows.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Data;

namespace NorviMex
{
    //---------------------------------------------------------------

    //meta data for building matrix tables

    //class contains two or more vectors that describe the matrix table which could be built out of them 

    //first vector contains name of one of field names/types
    //the other contains the type of each field e.g. TextAttribute
    //all other vectors (if any) contain alias field names forming hierarchies for particular fields
    //matrices are separate entities, describe relations between items in alias vectors

    //one of the possible uses of this class is to store the basic information about database fields and parameters: 
    //database fields or variables are called attributes because they contain characteristics 
    //(essential characteristics in this case) related to each data item stored in the database and can contain
    //- text/number (including date) attribute values used for grouping/indexing (see definitions below) 
    //- key figures depending on attribute values

    public sealed class MetaData    
    {
        #region Private members
        //private member variables do not reference to any objects to save
        //memory space and processing time when copied and passed as parameters - 
        //if member variables were references memory would be constantly allocated to new copies 
        //of this object which could be created
        TextVector mFields = null;      //container of text attribute or matrix table field names
        /// <summary>
        /// Parallel to mFields: mFieldsTypes[i] is the type of mFields[i]. AddNewField grows both
        /// together and SetMetaData replaces both together, so their lengths stay equal. The typed
        /// properties, Format and ToDataSet all read the two arrays by the same index.
        /// </summary>
        FieldType[] mFieldsTypes = null;  //container of text attribute or matrix table field types
        /// <summary>
        /// Each entry is one hierarchy: field names from the first (leftmost) level to the last
        /// level, which the translation helpers treat as the base level. Entry k belongs with
        /// hMatrices[k].
        /// </summary>
        TextVector[] mHierarchies = null;
        /// <summary>
        /// One value matrix per hierarchy, with one column per name in the matching mHierarchies
        /// entry, in the same order. HierarchyCount is taken from the length of this array, not
        /// from mHierarchies.
        /// </summary>
        TextMatrix[] hMatrices = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Calls HelpCalcs.CheckLicense first, then adds competence, activity and day as text
        /// fields through AddNewField. Every instance made this way therefore starts with those
        /// three names, and IsEmpty is false. Adding one of them again with AddNewField throws;
        /// AddFieldIfNew with the text type leaves it as it is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        //constructor without parameters - adds three sample fields: competence, activity and day
        public MetaData() 
        {
            HelpCalcs.CheckLicense(true, false);
            AddNewField("competence", FieldType.TextAttribute);
            AddNewField("activity", FieldType.TextAttribute);
            AddNewField("day", FieldType.TextAttribute);
        }
        #endregion

        #region MetaData interface

        //creators

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MetaData CreateEmptyMetaData() 
        {
            // Goes through the parameterless constructor, so the returned object already holds the
            // three text fields competence, activity and day.
            return new MetaData();
        }

        /// <summary>
        /// Builds metadata from a two-column string table of field names and type names, one row
        /// per field. The result starts from the parameterless constructor, so it already holds
        /// competence, activity and day; a row repeating a known name with its type adds nothing,
        /// with another type it throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MetaData ReadFieldsFromDataTable(DataTable DTable) 
        {
            if (DTable == null) 
            {
                throw new Exception("Datatable is null");
            }
            if (DTable.Columns.Count != 2) 
            {
                throw new Exception("Wrong number of columns in datatable. "
                    + "Metadata datable should contain two columns: \"Field name\" and \"Field type\".");
            }
            if (DTable.Rows.Count == 0) 
            {
                throw new Exception("No field metadata. Metadata datatable is empty (it contains zero rows).");
            }
            if (DTable.Columns[0].DataType != typeof(string) || DTable.Columns[1].DataType != typeof(string)) 
            {
                throw new Exception("Wrong column type. Metadata datatable should contain two string type columns: "
                    + " \"Field name\" and \"Field type\".");
            }
            string fieldType, fieldName;
            string expr = @"([a-zA-z_ /\-. ()0-9]+)";
            MetaData ReturnedValue = new MetaData();
            for (int i = 0; i < DTable.Rows.Count; i++)
            {
                // Regex.Match finds the first run of characters the pattern accepts, and Groups[1]
                // is that run; the name is stored lowercased. A cell that is not a string, such as
                // DBNull, makes the cast throw InvalidCastException.
                Match m = Regex.Match((string)DTable.Rows[i][0], expr);
                if (!m.Success)
                {
                    throw new Exception("Field name does not match regular expression.");
                }
                fieldName = m.Groups[1].ToString().ToLower();
                m = Regex.Match((string)DTable.Rows[i][1], expr);
                if (!m.Success)
                {
                    throw new Exception("Field type name does not match regular expression.");
                }
                fieldType = m.Groups[1].ToString().ToLower();

                // The type is chosen by substring, tested in the order text, integ, date, key, so
                // the first hit wins. For example, "key figure" as written by ToDataSet gives
                // KeyFigure, and "integer" gives IntegerAttribute. Every branch goes through
                // AddFieldIfNew and rewraps its error with the field name.
                if (Regex.IsMatch(fieldType, @"text"))
                {
                    try
                    {
                        ReturnedValue.AddFieldIfNew(fieldName, FieldType.TextAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"integ"))
                {
                    try
                    {
                        ReturnedValue.AddFieldIfNew(fieldName, FieldType.IntegerAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"date"))
                {
                    try
                    {
                        ReturnedValue.AddFieldIfNew(fieldName, FieldType.DateAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"key"))
                {
                    try
                    {
                        ReturnedValue.AddFieldIfNew(fieldName, FieldType.KeyFigure);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else 
                {
                    // A type holding none of the four substrings stops the whole read, and the
                    // partly filled local object is dropped with the exception.
                    throw new Exception("Unrecognized type \"" + fieldType
                        + "\" of field. Attribute (field) types should be: text, integer, date or key.");
                }

            }
            return ReturnedValue;
        }

        /// <summary>
        /// Reads a schema file and a data file named FileDir + Filename with .xsd and .xml
        /// appended, the pair ExportToXMLfile writes. When that export added a timestamp, Filename
        /// must include it. Table 0 is read as the field list, and the later tables are taken in
        /// pairs, matching the order ToDataSet adds them. Any error from reading or conversion is
        /// rethrown with a prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MetaData ImportFromXMLfile(string Filename, string FileDir = "")
        {
            try 
            {
                DataSet importDSet = new DataSet();
                // Plain concatenation, so FileDir must end with its own directory separator.
                string fname = FileDir + Filename;
                try
                {
                    importDSet.ReadXmlSchema(fname + ".xsd");
                    importDSet.ReadXml(fname + ".xml");
                }
                catch (Exception ex) 
                {
                    throw new Exception("Error when attempting to read data from XML file: " + ex.Message + 
                        ". The file might be corrupted or missing.");
                }
                // Table 0 must be the two-column string table of names and type words; its checks
                // and type matching are those of ReadFieldsFromDataTable.
                MetaData ReturnedValue = MetaData.ReadFieldsFromDataTable(importDSet.Tables[0]);
                // "values" is added as a text field before the conversions below, which name it.
                // It stays in the returned metadata, so a file written from it holds it already.
                ReturnedValue.AddFieldIfNew("values", FieldType.TextAttribute);
                // i steps over pairs: tables 1 and 2 form the first hierarchy, tables 3 and 4 the
                // second, and so on. If an odd number of tables follows table 0, the last Tables[i
                // + 1] lookup throws, and the catch below wraps the error.
                for (int i = 1; i < importDSet.Tables.Count; i += 2)
                {
                    MatrixTable attrTable = importDSet.Tables[i].FQ_ConvertToMatrixTable(ReturnedValue, "values", 0, 0);
                    MatrixTable valueTable = importDSet.Tables[i + 1].FQ_ConvertToMatrixTable(ReturnedValue, "values", 0, 0);
                    // The alias table's values column lists the hierarchy's field names in level
                    // order. These are the ordered names that AddNewHierarchy uses to rearrange
                    // the attribute table's columns.
                    TextVector valuesVector = valueTable.GetColumnTextAttribute("values");
                    ReturnedValue.AddNewHierarchy(valuesVector, attrTable);
                }
                return ReturnedValue;
            }
            catch (Exception ex) 
            {
                throw new Exception("Reading XML file error: " + ex.Message);
            }
        }

        //methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SetMetaData(TextVector FieldNames, TextVector FieldTypes, TextVector[] HierarchyFields,
            TextMatrix[] HierarchyMatrices, out string Message) 
        {
            // Validation rewrites FieldNames, FieldTypes and HierarchyFields in place and returns
            // the type enums; the matrix check below trims matrix cells in place. Nothing is
            // stored until both checks pass, so a false return leaves the current fields and
            // hierarchies as they were, though the arguments may already be changed.
            bool flagfields = CheckValidityOfAllFields(ref FieldNames, ref FieldTypes, 
                ref HierarchyFields, out Message, out FieldType[] typesEnum);
            if (!flagfields) { return false; }
            bool flagmatrix = CheckValidityOfHierarchyMatrices(ref HierarchyMatrices, out Message);
            if (!flagmatrix) { return false; }
            // The stored state is built from new TextVector and TextMatrix objects made from the
            // arguments, plus a clone of the enum array. It replaces the previous contents
            // entirely; existing hierarchies are not merged with the new ones.
            mFields = new TextVector(FieldNames);
            mFieldsTypes = (FieldType[])typesEnum.Clone();
            // Both checks accept null arrays, which store no hierarchy.
            mHierarchies = new TextVector[HierarchyFields?.Length ?? 0];
            for (int i = 0; i < mHierarchies.Length; i++)
            {
                mHierarchies[i] = new TextVector(HierarchyFields[i]);
            }
            hMatrices = new TextMatrix[HierarchyMatrices?.Length ?? 0];
            for (int i = 0; i < hMatrices.Length; i++)
            {
                hMatrices[i] = new TextMatrix(HierarchyMatrices[i]);
            }
            return true;
        }

        /// <summary>
        /// Same steps as the overload above, but each failed check throws with the check's message
        /// instead of returning false. The current contents still stay as they were when a check
        /// fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetMetaData(TextVector FieldNames, TextVector FieldTypes, TextVector[] HierarchyFields, 
            TextMatrix[] HierarchyMatrices)
        {
            bool flagfields = CheckValidityOfAllFields(ref FieldNames, ref FieldTypes, 
                ref HierarchyFields, out string Message, out FieldType[] typesEnum);
            if (!flagfields)
            {
                throw new Exception("Error when setting basic attributes in metadata: " + Message + ".");
            }
            bool flagmatrix = CheckValidityOfHierarchyMatrices(ref HierarchyMatrices, out Message);
            if (!flagmatrix)
            {
                throw new Exception("Error when setting hierarchies in metadata: " + Message + ".");
            }
            mFields = new TextVector(FieldNames);
            mFieldsTypes = (FieldType[])typesEnum.Clone();
            mHierarchies = new TextVector[HierarchyFields?.Length ?? 0];
            for (int i = 0; i < mHierarchies.Length; i++)
            {
                mHierarchies[i] = new TextVector(HierarchyFields[i]);
            }
            hMatrices = new TextMatrix[HierarchyMatrices?.Length ?? 0];
            for (int i = 0; i < hMatrices.Length; i++)
            {
                hMatrices[i] = new TextMatrix(HierarchyMatrices[i]);
            }
        }

        /// <summary>
        /// Replaces all fields and hierarchies with fixed sample content: nine fields, where cost
        /// is a key figure, points an integer and the rest text, and three hierarchies of eight
        /// rows each. The values go straight into the member arrays without the checks that
        /// AddNewHierarchy or SetMetaData run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateSampleData()
        {
            mFields = new TextVector("competence", "activity", "day", "house num", "city", "car reg. number", 
                "delivered kg", "cost", "points");
            mFieldsTypes = new FieldType[] { FieldType.TextAttribute, FieldType.TextAttribute,
                FieldType.TextAttribute, FieldType.TextAttribute, FieldType.TextAttribute,
                FieldType.TextAttribute, FieldType.TextAttribute, 
                FieldType.KeyFigure, FieldType.IntegerAttribute };
            mHierarchies = new TextVector[3];
            mHierarchies[0] = new TextVector("day", "hour");
            // In the matching matrix m2, each car reg. number value in the third column sits
            // beside one house num and one city value; for example, DJ 010 KPP sits beside ROTECKA
            // and WLA.
            mHierarchies[1] = new TextVector("city", "house num", "car reg. number");
            mHierarchies[2] = new TextVector("activity", "code");
            string[,] st1 = new string[8, 2];
            st1[0, 0] = "mon"; st1[0, 1] = "morning";
            st1[1, 0] = "mon"; st1[1, 1] = "afternoon";
            st1[2, 0] = "thu"; st1[2, 1] = "morning";
            st1[3, 0] = "thu"; st1[3, 1] = "afternoon";
            st1[4, 0] = "sat"; st1[4, 1] = "night";
            st1[5, 0] = "sun"; st1[5, 1] = "night";
            st1[6, 0] = "sun"; st1[6, 1] = "evening";
            st1[7, 0] = "sun"; st1[7, 1] = "afternoon";
            var m1 = new TextMatrix(st1);
            string[,] st2 = new string[8, 3];
            st2[0, 0] = "KRA"; st2[0, 1] = "RESIDENTIAL"; st2[0, 2] = "DJ 003 KPP";
            st2[1, 0] = "KRA"; st2[1, 1] = "RESIDENTIAL"; st2[1, 2] = "DJ 004 KPP";
            st2[2, 0] = "KRA"; st2[2, 1] = "URBAN_MIX"; st2[2, 2] = "DJ 008 KPP";
            st2[3, 0] = "KRA"; st2[3, 1] = "URBAN_MIX"; st2[3, 2] = "DJ 009 KPP";
            st2[4, 0] = "WLA"; st2[4, 1] = "ROTECKA"; st2[4, 2] = "DJ 010 KPP";
            st2[5, 0] = "WLA"; st2[5, 1] = "ROTECKA"; st2[5, 2] = "DJ 011 KPP";
            st2[6, 0] = "WLA"; st2[6, 1] = "PIERWIJEK"; st2[6, 2] = "DJ 032 KPP";
            st2[7, 0] = "WLA"; st2[7, 1] = "PIERWIJEK"; st2[7, 2] = "DJ 036 KPP";
            var m2 = new TextMatrix(st2);
            string[,] st3 = new string[8, 2];
            st3[0, 0] = "railway station"; st3[0, 1] = "train tickets";
            st3[1, 0] = "police station"; st3[1, 1] = "police";
            st3[2, 0] = "tax station"; st3[2, 1] = "taxi";
            st3[3, 0] = "tax station"; st3[3, 1] = "bus";
            st3[4, 0] = "power plant"; st3[4, 1] = "electricity";
            st3[5, 0] = "power plant"; st3[5, 1] = "heating";
            st3[6, 0] = "garbage station"; st3[6, 1] = "garbage trucks";
            st3[7, 0] = "garbage station"; st3[7, 1] = "sweeping";
            var m3 = new TextMatrix(st3);
            // The order of this array pairs each matrix with the mHierarchies entry at the same
            // index: m1 with (day, hour), m2 with (city, house num, car reg. number), and m3 with
            // (activity, code).
            hMatrices = new TextMatrix[] { m1, m2, m3 };
        }

        #endregion

        #region public member variables

        //public members - do not change

        public bool IsEmpty //property that checks if container is empty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // True when mFields is null or has no entries; the type and hierarchy arrays are
                // not consulted.
                if (mFields != null && mFields.nLength != 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Returns 0 whenever IsEmpty is true; otherwise it returns the length of mFields, which
        /// equals the length of mFieldsTypes.
        /// </summary>
        public int FieldCount //property that returns number of fields in this object or zero if the container is empty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this == null || IsEmpty)
                {
                    return 0;
                }
                return mFields.nLength;
            }
        }

        public int HierarchyCount //property that counts hierarchies added to basic fields list
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Counts matrices, not name vectors; a null array and a zero-length array both
                // give 0.
                if (hMatrices == null || hMatrices.Length == 0)
                {
                    return 0;
                }
                return hMatrices.Length;
            }
        }

        /// <summary>
        /// Returns the stored array itself, so changes a caller makes to it, or to its vectors,
        /// reach this object. GetHierarchyFields returns a new vector instead.
        /// </summary>
        public TextVector[] HierarchyFields //property that returns field names forming hierarchies
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mHierarchies;
            }
        }

        /// <summary>
        /// Also returns the stored array; GetHierarchyMatrix gives a new TextMatrix built from one
        /// entry.
        /// </summary>
        public TextMatrix[] HierarchyMatrices //property that returns hierarchy matrices
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return hMatrices;
            }
        }

        /// <summary>
        /// Scans the parallel arrays in field order and keeps the names whose type is
        /// TextAttribute; when none match, it returns an empty TextVector rather than null. The
        /// three properties below work the same way for date, integer and key figure types. With
        /// the sample data this gives seven names, competence through delivered kg.
        /// </summary>
        public TextVector TextAttributes //property that returns vector with field names of text attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> _st = new List<string>();
                for (int i = 0; i < mFields.nLength; i++)
                {
                    if (mFieldsTypes[i] == FieldType.TextAttribute)
                    {
                        _st.Add(mFields[i]);
                    }
                }
                if (_st.Count > 0)
                {
                    return new TextVector(_st.ToArray());
                }
                return new TextVector();
            }
        }

        public TextVector DateAttributes //property that returns vector with field names of date attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> _st = new List<string>();
                for (int i = 0; i < mFields.nLength; i++)
                {
                    if (mFieldsTypes[i] == FieldType.DateAttribute)
                    {
                        _st.Add(mFields[i]);
                    }
                }
                if (_st.Count > 0)
                {
                    return new TextVector(_st.ToArray());
                }
                return new TextVector();
            }
        }

        public TextVector IntegerAttributes //property that returns vector with field names of integer attributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> _st = new List<string>();
                for (int i = 0; i < mFields.nLength; i++)
                {
                    if (mFieldsTypes[i] == FieldType.IntegerAttribute)
                    {
                        _st.Add(mFields[i]);
                    }
                }
                if (_st.Count > 0)
                {
                    return new TextVector(_st.ToArray());
                }
                return new TextVector();
            }
        }

        public TextVector KeyFigures //property that returns vector with field names of key figures
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                List<string> _st = new List<string>();
                for (int i = 0; i < mFields.nLength; i++)
                {
                    if (mFieldsTypes[i] == FieldType.KeyFigure)
                    {
                        _st.Add(mFields[i]);
                    }
                }
                if (_st.Count > 0)
                {
                    return new TextVector(_st.ToArray());
                }
                return new TextVector();
            }
        }

        public TextVector AllFields //property that returns vector with all basic field names
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns a new TextVector built from mFields, or an empty one when mFields holds
                // nothing.
                if (mFields.IsEmpty)
                {
                    return new TextVector();
                }
                return new TextVector(mFields);
            }
        }
        #endregion

        #region public methods

        #region static methods

        /// <summary>
        /// Maps an exact type keyword, in any letter case, to its enum: text, integer, date or key.
        /// Any other word, such as "key figure" or "txt", gives Undefined rather than an exception;
        /// only null or empty input throws. This is stricter than the substring matching in
        /// AddNewFields and ReadFieldsFromDataTable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FieldType TransFieldType(string fieldtype)
        {
            if (fieldtype == null || fieldtype == "")
            {
                throw new Exception("Field type cannot be undefined.");
            }
            Dictionary<string, FieldType> dd = new Dictionary<string, FieldType>();
            dd.Add("text", FieldType.TextAttribute);
            dd.Add("integer", FieldType.IntegerAttribute);
            dd.Add("date", FieldType.DateAttribute);
            dd.Add("key", FieldType.KeyFigure);
            try
            {
                string f = fieldtype.ToLower();
                if (dd.ContainsKey(f))
                {
                    return dd[f];
                }
                return FieldType.Undefined;
            }
            catch (Exception ex)
            {
                throw new Exception("Eror when translating field type: " + ex.Message);
            }
        }

        /// <summary>
        /// Appends one field. The name is lowercased before the duplicate test and before storing,
        /// so "City" and "city" count as the same name. Checks run in this order: empty name,
        /// duplicate, name pattern, type; Undefined or any value outside the four types throws.
        /// Every throw happens before mFields or mFieldsTypes change, and the two arrays are
        /// extended together so their indexes stay aligned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNewField(string FieldName, FieldType FType)
        {
            if (FieldName == null || FieldName == "")
            {
                throw new Exception("Field name cannot be null or empty.");
            }
            if (mFields != null && TextVector.IfValueFoundInSet(FieldName.ToLower(), mFields))
            {
                throw new Exception("Error when adding field (attribute): field (attribute) name: \"" +
                    FieldName + "\" has been already added. Field / attribute names sholud be unique.");
            }
            if (!CheckIfProperFieldName(FieldName))
            {
                throw new Exception("Error when adding new field (attribute): field (attribute) name: \"" +
                    FieldName + "\" is incorrect. Field (attribute) name should start with alphanumeric character " +
                    "or underline sign (_) and should contain only alphanumeric characters, underline signs (_), " +
                    "minus signs (-) and spaces in any combination.");
            }
            if (FType != FieldType.TextAttribute && FType != FieldType.IntegerAttribute && FType !=
                FieldType.DateAttribute && FType != FieldType.KeyFigure)
            {
                throw new Exception("Error when adding new field (attribute): field type - parameter not set.");
            }
            string _fname = FieldName.ToLower();
            if (mFields == null || mFields.IsEmpty)
            {
                mFields = new TextVector(_fname);
                mFieldsTypes = new FieldType[] { FType };
            }
            else
            {
                // Append returns a new vector, and the type array is rebuilt through a list one
                // entry longer, so index i still pairs each name with its type.
                mFields = TextVector.Append(mFields, new TextVector(_fname));
                List<FieldType> lt = new List<FieldType>(mFieldsTypes.ToArray());
                lt.Add(FType);
                mFieldsTypes = lt.ToArray();
            }

        }

        /// <summary>
        /// Static form of the instance method; a null md throws NullReferenceException at the call.
        /// The other one-line static wrappers in this class behave the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddNewField(MetaData md, string FieldName, FieldType FType)
        {
            md.AddNewField(FieldName, FType);
        }

        /// <summary>
        /// Adds each name/type pair in array order through AddNewField, so a name already present
        /// throws. Names and type words are lowercased first, and the type is chosen by substring
        /// in the order text, integ, date, key. Processing stops at the first failing pair, and the
        /// pairs before it stay added, so the call is not all-or-nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNewFields(string[] FieldNames, string[] FieldTypes)
        {
            if (FieldNames == null || FieldNames.Count() == 0)
            {
                throw new Exception("Array of field names - parameter is empty. No attributes added.");
            }
            if (FieldTypes == null || FieldTypes.Count() == 0)
            {
                throw new Exception("Array of field types - parameter is empty. No attributes added.");
            }
            if (FieldNames.Count() != FieldTypes.Count())
            {
                throw new Exception("Number of field names should be equal number of field types.");
            }
            string fieldName, fieldType;
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            // Example: names (Zone, Weight) with types (Text, key figure) add zone as
            // TextAttribute and weight as KeyFigure. A type of "number" contains none of the
            // keywords and throws at that pair.
            for (int i = 0; i < FieldNames.Count(); i++)
            {
                fieldName = FieldNames[i].ToLower();
                fieldType = FieldTypes[i].ToLower();
                Match m = Regex.Match(fieldName, expr);
                if (!m.Success)
                {
                    throw new Exception("Field name: \"" + fieldName + "\" does not match regular expression.");
                }
                m = Regex.Match(fieldType, expr);
                if (!m.Success)
                {
                    throw new Exception("Field type name: \"" + fieldType + "\" does not match regular expression.");
                }

                if (Regex.IsMatch(fieldType, @"text"))
                {
                    try
                    {
                        this.AddNewField(fieldName, FieldType.TextAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"integ"))
                {
                    try
                    {
                        this.AddNewField(fieldName, FieldType.IntegerAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"date"))
                {
                    try
                    {
                        this.AddNewField(fieldName, FieldType.DateAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"key"))
                {
                    try
                    {
                        this.AddNewField(fieldName, FieldType.KeyFigure);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Attempt to add attribute \"" + fieldName
                            + "\" failed with error: " + ex.Message + ".");
                    }
                }
                else
                {
                    throw new Exception("Unrecognized type \"" + fieldType
                        + "\" of field. Attribute (field) types should be: text, integer, date or key.");
                }

            }
        }

        /// <summary>
        /// Checks the vectors for null, emptiness and equal length, then passes their arrays to the
        /// string[] overload. Any error from there is rethrown with an added prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNewFields(TextVector FieldNames, TextVector FieldTypes)
        {
            if (FieldNames == null || FieldNames.nLength == 0)
            {
                throw new Exception("Input vector - FieldNames is empty. No attributes added.");
            }
            if (FieldTypes == null || FieldTypes.nLength == 0)
            {
                throw new Exception("Input vector - FieldTypes is empty. No attributes added.");
            }
            if (FieldNames.nLength != FieldTypes.nLength)
            {
                throw new Exception("Number of field names should be equal number of field types.");
            }
            try
            {
                AddNewFields(FieldNames.toArray, FieldTypes.toArray);
            }
            catch (Exception ex)
            {
                throw new Exception("Error when adding new fields: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a field only when its lowercased name is absent. An existing name with the same
        /// type does nothing; with a different type it throws, so a repeated entry can never change
        /// a stored type. Every failure, including those raised inside AddNewField, reaches the
        /// caller wrapped with the method name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFieldIfNew(string FieldName, FieldType FType)
        {
            if (FieldName == null || FieldName == "")
            {
                throw new Exception("Field name cannot be null or empty. No attribute added.");
            }
            if (FType == FieldType.Undefined)
            {
                throw new Exception("Field type cannot be undefined. No attribute added.");
            }
            try
            {
                string fn = FieldName.ToLower();
                if (this.IfFieldExists(fn))
                {
                    if (this.GetFieldType(fn) != FType)
                    {
                        throw new Exception("Attribute name: " + fn + " has been recorded as attribute of different type.");
                    }
                }
                else
                {
                    this.AddNewField(fn, FType);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error in AddFieldIfNew method. " + ex.Message + 
                    " No new attributes added.");
            }
        }

        /// <summary>
        /// Same loop as AddNewFields, but through AddFieldIfNew, so names already present with the
        /// matching type are skipped instead of failing. Example on a new object: names (day, zone)
        /// with types (text, date) leave day unchanged and add zone as DateAttribute. Types (key,
        /// date) throw at day, which is stored as text, before zone is reached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFieldsIfNew(string[] FieldNames, string[] FieldTypes)
        {
            if (FieldNames == null || FieldNames.Count() == 0)
            {
                throw new Exception("Array of field names - parameter is empty. No attributes added.");
            }
            if (FieldTypes == null || FieldTypes.Count() == 0)
            {
                throw new Exception("Array of field types - parameter is empty. No attributes added.");
            }
            if (FieldNames.Count() != FieldTypes.Count())
            {
                throw new Exception("Number of field names should be equal number of field types.");
            }
            string fieldName, fieldType;
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            for (int i = 0; i < FieldNames.Count(); i++)
            {
                fieldName = FieldNames[i].ToLower();
                fieldType = FieldTypes[i].ToLower();
                Match m = Regex.Match(fieldName, expr);
                if (!m.Success)
                {
                    throw new Exception("Field name: \"" + fieldName + "\" does not match regular expression.");
                }
                m = Regex.Match(fieldType, expr);
                if (!m.Success)
                {
                    throw new Exception("Field type name: \"" + fieldType + "\" does not match regular expression.");
                }

                if (Regex.IsMatch(fieldType, @"text"))
                {
                    try
                    {
                        AddFieldIfNew(fieldName, FieldType.TextAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error when adding field in AddAttribIfNew method: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"integ"))
                {
                    try
                    {
                        AddFieldIfNew(fieldName, FieldType.IntegerAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error when adding field in AddFieldIfNew method: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"date"))
                {
                    try
                    {
                        AddFieldIfNew(fieldName, FieldType.DateAttribute);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error when adding field in AddFieldIfNew method: " + ex.Message + ".");
                    }
                }
                else if (Regex.IsMatch(fieldType, @"key"))
                {
                    try
                    {
                        AddFieldIfNew(fieldName, FieldType.KeyFigure);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error when adding field in AddFieldIfNew method: " + ex.Message + ".");
                    }
                }
                else
                {
                    throw new Exception("Unrecognized type \"" + fieldType
                        + "\" of field. Attribute (field) types should be: text, integer, date or key.");
                }

            }
        }

        /// <summary>
        /// Checks the vectors as the TextVector form of AddNewFields does, then hands their arrays
        /// to the string[] overload above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddFieldsIfNew(TextVector FieldNames, TextVector FieldTypes)
        {
            if (FieldNames == null || FieldNames.nLength == 0)
            {
                throw new Exception("Input vector - FieldNames is empty. No attributes added.");
            }
            if (FieldTypes == null || FieldTypes.nLength == 0)
            {
                throw new Exception("Input vector - FieldTypes is empty. No attributes added.");
            }
            if (FieldNames.nLength != FieldTypes.nLength)
            {
                throw new Exception("Number of field names should be equal number of field types.");
            }
            try
            {
                AddFieldsIfNew(FieldNames.toArray, FieldTypes.toArray);
            }
            catch (Exception ex)
            {
                throw new Exception("Error when adding new fields: " + ex.Message);
            }
        }

        /// <summary>
        /// Validates and appends one hierarchy: HFields lists the levels from first to last, and
        /// HMatrix holds one column per level. Names are lowercased, must be unique, must already
        /// be base fields, and at least two are needed. Cell values must pass
        /// CheckIfProperAttributeValue, and the matrix must pass CheckIfHieararchy. Any failure
        /// throws before the member arrays change.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNewHierarchy(TextVector HFields, TextMatrix HMatrix)
        {
            try
            {
                if (HFields == null || HFields.IsEmpty)
                {
                    throw new Exception("Hierarchy field names vector is empty.");
                }
                if (HMatrix == null || HMatrix.IsEmpty)
                {
                    throw new Exception("Hierarchy matrix is empty.");
                }
                if (HFields.nLength < 2)
                {
                    throw new Exception("Hierarchy (hierarchy vector) should contain at least two levels of hierarchy " +
                        "(one pair of alias field names).");
                }
                if (HFields.nLength != HMatrix.nCols)
                {
                    throw new Exception("Hierarchy vector and hierarchy matrix should have compatible dimensions.");
                }
                TextVector HvecLower = TextVector.ToLowerLetters(HFields);
                if (!TextVector.IsUnique(HvecLower))
                {
                    throw new Exception("Elements of hierarchy vector should be unique.");
                }
                // FindElementsInSet reports through flag whether every lowercased name is in
                // mFields; the indices it finds are not used here.
                Vector<string>.FindElementsInSet(HvecLower, mFields, out bool flag);
                if (!flag)
                {
                    throw new Exception("One or more field names are outside basic set of field names." 
                        + " Basic set of fields can be extended with mothod \"AddNewField\".");
                }
                if (HierarchyCount > 0)
                {
                    // The loop stops before the last level, which gets the looser rule below.
                    // Example: with (city, house num, car reg. number) stored, adding (zone, car
                    // reg. number) passes, while adding (house num, x) throws because house num is
                    // already found in hierarchy 0.
                    for (int i = 0; i < HvecLower.nLength - 1; i++)
                    {
                        if (FindFieldInHierarchies(HvecLower[i], mHierarchies, 
                            out NumVector hInd, out NumVector HFInd, out string msg))
                        {
                            throw new Exception("One of fields in hierarchy vector passed as parameter has been added as hierarchy element" +
                                " before. See Message - parameter for details." +
                                " Only the lowest field (attribute) can be used twice in hierarchies.");
                        }
                    }
                    // CheckIfHigherAttribute looks only at the first stored hierarchy containing
                    // the name, and fails when the name sits there above the last level.
                    if (CheckIfHigherAttribute(HvecLower[HvecLower.nLength - 1], mHierarchies, 
                        out int _hInd, out int _hInd2))
                    {
                        throw new Exception("Lowest field in this hierarchy has been added as hierarchy element" +
                                " before (in some other hierarchy). See Message - parameter for details." +
                                " Only the lowest field (attribute) can be used twice in hierarchies.");
                    }
                }
                if (!CheckIfProperAttributeValue(HMatrix, out string Message))
                {
                    throw new Exception("One of the values in hierarchy matrix did not match " +
                        "reqular expression. Value: " + Message 
                        + ". See also documentation of metadata class.");
                }
                // Requires that, moving from the rightmost column leftward, each value always sits
                // beside the same value in the column to its left.
                if (!CheckIfHieararchy(HMatrix))
                {
                    throw new Exception("Hierarchy matrix is not a proper alias matrix. " +
                        "For each row, there should be unique relation between higher level text (rigth) and lower level text (left)"
                        + " elements");
                }
                // The new hierarchy is added at the end, so existing hierarchy indices stay valid.
                // The stored names are the lowercased copy, not HFields itself.
                if (HierarchyCount == 0)
                {
                    mHierarchies = new TextVector[] { new TextVector(HvecLower) };
                    hMatrices = new TextMatrix[] {new TextMatrix(HMatrix)};
                }
                else
                {
                    List<TextVector> Lt = new List<TextVector>(mHierarchies.ToArray());
                    Lt.Add(HvecLower);
                    mHierarchies = Lt.ToArray();
                    List<TextMatrix> Lm = new List<TextMatrix>(hMatrices.ToArray());
                    Lm.Add(HMatrix);
                    hMatrices = Lm.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error when adding hierarchy to metadata table:\n " + ex.Message);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddNewHierarchy(MetaData md, TextVector HFields, TextMatrix HMatrix)
        {
            md.AddNewHierarchy(HFields, HMatrix);
        }

        /// <summary>
        /// Overload for a MatrixTable source. ConvertAttribTableToMatrix puts the table's columns
        /// into the order of OrderedHierarchyFields, and the resulting TextMatrix then goes through
        /// every check of the overload above. Errors get a second prefix added here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNewHierarchy(TextVector OrderedHierarchyFields, MatrixTable HierarchyTable)
        {
            try
            {
                if (OrderedHierarchyFields == null || OrderedHierarchyFields.IsEmpty)
                {
                    throw new Exception("Input parameter OrderedHierarchyFields is empty.");
                }
                if (HierarchyTable == null || HierarchyTable.IsEmpty)
                {
                    throw new Exception("Input MatrixTable parameter HierarchyTable is empty.");
                }
                TextMatrix hierMatrix = ConvertAttribTableToMatrix(HierarchyTable, OrderedHierarchyFields);
                this.AddNewHierarchy(OrderedHierarchyFields, hierMatrix);
            }
            catch (Exception ex)
            {
                throw new Exception("Error when adding hierarchy to meta data table:\n " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other static wrappers, this one rejects a null or empty md with its own
        /// message before delegating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddNewHierarchy(MetaData md, TextVector OrderedHierarchyFields, MatrixTable HierarchyTable)
        {
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Passed as parameter meta data table is empty.");
            }
            md.AddNewHierarchy(OrderedHierarchyFields, HierarchyTable);
        }

        /// <summary>
        /// Builds a MatrixTable for one stored hierarchy. Levels whose base type is TextAttribute
        /// become text columns; every other level, including a name with no base type (Undefined),
        /// goes into the numeric part, converted from digit strings to numbers. The name vector
        /// lists all text names first, then the others, each group in hierarchy order, and the key
        /// figure part is an empty KeyMatrix. Example: levels (city, zone), with zone an integer
        /// field, give text column city and numeric column zone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable GetHierarchyTable_sec(int HierarchyInd)
        {
            try
            {
                if (this.IsEmpty)
                {
                    throw new Exception("Meta Data attribute table is empty. It should be filled out with sample data or proper " +
                        " attribute (field) names with types and constraints input should be passed in constructor.");
                }
                if (this.HierarchyCount == 0)
                {
                    throw new Exception("Field hierarchy vector is empty. Use \"AddNewHierarchy\" method of Meta Data object to" +
                        " fill out hierarchy vector before matrix table generation.");
                }
                if (HierarchyInd < 0 || HierarchyInd >= HierarchyCount)
                {
                    throw new Exception("Attempt to convert to matrix table non existing hierarchy.");
                }
                TextMatrix orgHMatrix = hMatrices[HierarchyInd];
                TextVector f_names = mHierarchies[HierarchyInd];
                List<int> txtInd = new List<int>();
                List<int> intInd = new List<int>();
                for (int i = 0; i < f_names.nLength; i++)
                {
                    if (GetFieldType(f_names[i]) == FieldType.TextAttribute)
                    {
                        txtInd.Add(i);
                    }
                    else
                    {
                        intInd.Add(i);
                    }
                }
                NumVector txtTblInd;
                // When a group has no levels, SelectElements and SelectColumns receive an empty
                // index vector.
                if (txtInd.Count > 0)
                {
                    txtTblInd = new NumVector(txtInd.ToArray());
                }
                else
                {
                    txtTblInd = new NumVector();
                }
                NumVector intTblInd;
                if (intInd.Count > 0)
                {
                    intTblInd = new NumVector(intInd.ToArray());
                }
                else
                {
                    intTblInd = new NumVector();
                }
                return new MatrixTable(this, TextVector.Append(TextVector.SelectElements(f_names, txtTblInd),
                        TextVector.SelectElements(f_names, intTblInd)),
                        TextMatrix.SelectColumns(orgHMatrix, txtTblInd),
                        TextMatrix.StringDigitsToNumbers(TextMatrix.SelectColumns(orgHMatrix, intTblInd), 0),
                        new KeyMatrix());

            }
            catch (Exception ex)
            {
                throw new Exception("Error in GetHierarchyTable: " + ex.Message);
            }
        }

        /// <summary>
        /// Public entry that forwards to GetHierarchyTable_sec, with the same index checks and
        /// error wrapping.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable GetHierarchyTable(int HierarchyInd)
        {
            return GetHierarchyTable_sec(HierarchyInd);
        }

        /// <summary>
        /// Case-insensitive lookup: the name is lowercased to match how AddNewField stores names,
        /// and the index found in mFields picks the type from the parallel array. Null, empty, an
        /// empty object or an unknown name all give Undefined, never an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FieldType GetFieldType(string FieldName)
        {
            if (FieldName == null || FieldName == "" || FieldCount == 0)
            {
                return FieldType.Undefined;
            }
            int i = Vector<string>.FindElementInSet<string>(FieldName.ToLower(), mFields, out bool flag);
            if (flag)
            {
                return mFieldsTypes[i];
            }
            return FieldType.Undefined;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FieldType GetFieldType(MetaData md, string FieldName)
        {
            return md.GetFieldType(FieldName);
        }
        
        /// <summary>
        /// Returns the stored, lowercased name at a zero-based position that follows the order in
        /// which fields were added. Accepted indexes run from 0 to FieldCount - 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetFieldName(int FieldIndex)
        {
            if (this.IsEmpty)
            {
                throw new Exception("Meta data table is empty.");
            }
            if (FieldIndex < 0 || FieldIndex >= FieldCount)
            {
                throw new Exception("FieldIndex out of range.");
            }
            return mFields[FieldIndex];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFieldName(MetaData md, int FieldIndex)
        {
            return md.GetFieldName(FieldIndex);
        }

        /// <summary>
        /// Returns true only when the name is known and its stored type equals ftype; msg
        /// distinguishes an unknown name from a type mismatch. Example: for day on a new object,
        /// TextAttribute gives true, while KeyFigure gives false with the mismatch message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CheckFieldAndType(string FieldName, FieldType ftype, out string msg)
        {
            FieldType md_ftype = GetFieldType(FieldName.ToLower());
            if (md_ftype == FieldType.Undefined)
            {
                msg = "No such attribute (attribute name) in metadata attribute table.";
                return false;
            }
            if (md_ftype == ftype)
            {
                msg = "Attribute nad type identified. Attribute name corresponds to field type.";
                return true;
            }
            msg = "Attribute (attribute name) does not match to given filed type.";
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckFieldAndType(MetaData md, string FieldName, FieldType ftype, out string msg)
        {
            return md.CheckFieldAndType(FieldName, ftype, out msg);
        }

        /// <summary>
        /// The accepted index range is 0 to HierarchyCount - 1, and HierarchyCount counts matrices,
        /// so this reads mHierarchies by an index taken from hMatrices. A new TextVector is
        /// returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextVector GetHierarchyFields(int HierarchyIndex)
        {
            if (this.IsEmpty)
            {
                throw new Exception("Meta data table is empty.");
            }
            if (this.HierarchyCount == 0)
            {
                throw new Exception("Meta data table contains no hierarchies.");
            }
            if (HierarchyIndex < 0 || HierarchyIndex >= HierarchyCount)
            {
                throw new Exception("Hierarchy Index out of range.");
            }
            return new TextVector(mHierarchies[HierarchyIndex]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextVector GetHierarchyFields(MetaData md, int HierarchyIndex)
        {
            return md.GetHierarchyFields(HierarchyIndex);
        }

        /// <summary>
        /// Same index checks as GetHierarchyFields, returning a new TextMatrix built from the
        /// stored one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TextMatrix GetHierarchyMatrix(int HierarchyIndex)
        {
            if (this.IsEmpty)
            {
                throw new Exception("Meta data table is empty.");
            }
            if (this.HierarchyCount == 0)
            {
                throw new Exception("Meta data table contains no hierarchies.");
            }
            if (HierarchyIndex < 0 || HierarchyIndex >= HierarchyCount)
            {
                throw new Exception("Hierarchy Index out of range.");
            }
            return new TextMatrix(hMatrices[HierarchyIndex]);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextMatrix GetHierarchyMatrix(MetaData md, int HierarchyIndex)
        {
            return md.GetHierarchyMatrix(HierarchyIndex);
        }

        /// <summary>
        /// Lowercases the name before searching, so the test ignores letter case; null, an empty
        /// name or an object with no fields give false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IfFieldExists(string FieldName)
        {
            if (FieldName == null || FieldName == "" || FieldCount == 0)
            {
                return false;
            }
            Vector<string>.FindElementInSet(FieldName.ToLower(), mFields, out bool flag);
            if (flag)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IfFieldExists(MetaData md, string FieldName)
        {
            return md.IfFieldExists(FieldName);
        }

        #endregion

        #region methods with additional parameter(s) where an instance is used

        //--------------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckIfProperFieldName(string str)
        {
            // The pattern is one capture group of one or more characters from the bracket set,
            // with no anchors. A null str reaches Regex.IsMatch, which throws
            // ArgumentNullException, unlike CheckIfProperAttributeValue below, which returns false
            // for null.
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            return Regex.IsMatch(str, expr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckIfProperAttributeValue(string str)
        {
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            // Null or empty input is rejected before the pattern runs, so Regex.IsMatch never
            // receives null here.
            if (str == null || str == "") { return false; }
            if (Regex.IsMatch(str, expr)) { return true; }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckIfProperAttributeValue(TextMatrix M, out string msg)
        {
            // Cells are visited row by row, left to right. The first failing cell is reported in
            // msg as "Value " plus its content, and msg is empty on success.
            for (int i = 0; i < M.nRows; i++)
            {
                for (int j = 0; j < M.nCols; j++)
                {
                    if (!CheckIfProperAttributeValue(M[i, j]))
                    {
                        msg = "Value " + M[i, j];
                        return false;
                    }
                }
            }
            msg = "";
            return true;
        }

        /// <summary>
        /// Lists each field as "name - type", one per line in stored order, then each hierarchy
        /// vector numbered from 1 when matrices exist. An object with no fields gives a fixed text
        /// instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string Format()
        {
            if (this == null || FieldCount == 0)
            {
                return "Empty meta data table.";
            }
            string str = "Attributes/fields in meta data:\n";
            for (int i = 0; i < FieldCount; i++)
            {
                str += mFields[i] + " - " + mFieldsTypes[i] + "\n";
            }
            if (HierarchyCount > 0)
            {
                str += "\n";
                for (int i = 0; i < HierarchyCount; i++)
                {
                    // The loop runs to HierarchyCount, which counts matrices, and reads
                    // mHierarchies at the same index.
                    str += "Hierarchy n. " + (i + 1) + ": " + mHierarchies[i] + "\n";
                }
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            // Returns the same text as Format.
            return this.Format();
        }

        //--------------------------------------------------------------------

        #endregion

        #region helper methods inside class
        //--------------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FindFieldInHierarchies(string FieldName, TextVector[] HierarchyFields, 
            out NumVector HierarchyInd, out NumVector FieldInd, out string message)
        {
            // Collects every place the name occurs. For each match, ar_ind gets the hierarchy
            // index and ar_ind2 the position within it, so entry n of both outputs forms one
            // (hierarchy, position) pair. Comparison is exact and case-sensitive. When
            // HierarchyFields is null or empty, both outputs stay null; when nothing matches, both
            // are empty vectors. Example: car reg. number in the sample hierarchies gives
            // HierarchyInd (1) and FieldInd (2).
            HierarchyInd = null;
            FieldInd = null;
            if (HierarchyFields == null || HierarchyFields.Length < 1)
            {
                message = "Hierarchy field vector passed as parameter is null or empty.";
                return false;
            }
            bool ret_val = false;
            List<int> ar_ind = new List<int>();
            List<int> ar_ind2 = new List<int>();
            for (int k = 0; k < HierarchyFields.Length; k++)
            {
                for (int kk = 0; kk < HierarchyFields[k].nLength; kk++)
                {
                    if (FieldName == HierarchyFields[k][kk])
                    {
                        ar_ind.Add(k);
                        ar_ind2.Add(kk);
                        ret_val = true;
                    }
                }
            }
            if (ret_val)
            {
                HierarchyInd = new NumVector(ar_ind.ToArray());
                FieldInd = new NumVector(ar_ind2.ToArray());
                message = "Searched field found in one or more hierarchy objects. " +
                    "Hierarchy inside hierarchies passed as parameter are indicated by (out) HierarchyInd parameter " +
                    "(if nonzero length it contains indexes of all hierarchies in passed container in which " +
                    "the searched field occured). " +
                    "Indeces of all occurances of the searched field are indicated by (out) FieldInd parameter " +
                    "(one o more FieldInd can be listed for each element in HierarchyInd). " +
                    "It is possible that searched field occurs in more than one hierarchy, e.g. list of field " +
                    "names contain more than one hierarchy with one or more corresponding fields";
                return true;
            }
            HierarchyInd = new NumVector();
            FieldInd = new NumVector();
            message = "No field name found in hierarchy vectors passed as parameter or searched for field is null or empty string.";
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector FindAttributesSharingHierarchy(string FieldName, MetaData md, TextVector BaseFields, 
            out int HierarchyNo)
        {
            // Returns which of BaseFields stand for FieldName: the name itself when it is among
            // them, otherwise the base fields that come after it in its single hierarchy.
            // HierarchyNo stays 0 unless a hierarchy is used. Key figures and unknown names throw,
            // and every error is rewrapped. Example with the sample data: city with BaseFields
            // (car reg. number, cost) finds hierarchy 1 at position 0, skips house num, and
            // returns (car reg. number) with HierarchyNo 1.
            try
            {
                HierarchyNo = 0;
                if (FieldName == null || FieldName == "")
                {
                    throw new Exception("Name of searched field is emtpy or null. No name of searched for field passed.");
                }
                if (md == null || md.IsEmpty)
                {
                    throw new Exception("Meta data object passed as parameter is empty.");
                }
                if (BaseFields == null || BaseFields.IsEmpty)
                {
                    return new TextVector();
                }
                FieldType flType = md.GetFieldType(FieldName);
                if (flType != FieldType.TextAttribute && flType != FieldType.DateAttribute
                    && flType != FieldType.IntegerAttribute)
                {
                    throw new Exception("Searched for field name passed as parameter could not be key figure type (type should be" +
                        " either text, date, or integer).");
                }
                if (!TextVector.IsUnique(BaseFields))
                {
                    throw new Exception("All field names in vector of base fields (second parameter of this method)" +
                        " should be unique.");
                }
                // Every base field must be a recorded field of md; otherwise the call throws
                // before any hierarchy search.
                if (!Vector<string>.IfV2containsV1(BaseFields, md.mFields))
                {
                    throw new Exception("Not all base fields (passed as second parameter of this procedure) were recorded " +
                        " in Meta data table (passed as first parameter). Use \"AddNewFields\" method for this Meta data table.");
                }
                // The field itself is a base field, so it stands for itself and no hierarchy
                // search is needed.
                if (TextVector.IfValueFoundInSet(FieldName, BaseFields))
                {
                    return new TextVector(FieldName);
                }
                bool fieldFound = FindFieldInHierarchies(FieldName, md.HierarchyFields, out NumVector indRow, 
                    out NumVector indCol, out string message);
                if (!fieldFound)
                {
                    return new TextVector();
                }
                // A name found in more than one hierarchy, which the hierarchy rules allow only at
                // a last level, returns an empty vector. A name that is the last level of its
                // hierarchy also ends empty, because the loop below has nothing after it to scan.
                if (indRow.nLength > 1)
                {
                    return new TextVector();
                }
                // indRow and indCol hold one element here, so index 0 is the only occurrence.
                HierarchyNo = indRow[0];
                TextVector _testHierarchy = md.HierarchyFields[HierarchyNo];
                List<string> brFields = new List<string>();
                for (int i = indCol[0] + 1; i < _testHierarchy.nLength; i++)
                {
                    if (TextVector.IfValueFoundInSet(_testHierarchy[i], BaseFields))
                    {
                        brFields.Add(_testHierarchy[i]);
                    }
                }
                if (brFields.Count > 0)
                {
                    return new TextVector(brFields.ToArray());
                }
                return new TextVector();
            }
            catch (Exception ex)
            {
                throw new Exception("Error when finding related hierarchy: " + ex.Message);
            }
        }

        /// <summary>
        /// Uses only the first (hierarchy, position) pair from FindFieldInHierarchies. True means
        /// the name sits above the last level of that hierarchy, and the outputs give that
        /// hierarchy and position. In every other case both outputs are 0 and the result is false,
        /// so a 0 output alone does not signal a match. Example: city in the sample gives true with
        /// 1 and 0; car reg. number gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckIfHigherAttribute(string FieldName, TextVector[] HierarchyFields, out int HierarchyInd,
            out int FieldInd)
        {
            bool flag = FindFieldInHierarchies(FieldName, HierarchyFields, out NumVector hInd, out NumVector fInd, out string msg);
            if (flag)
            {
                if (fInd[0] < (HierarchyFields[hInd[0]].nLength - 1))
                {
                    HierarchyInd = hInd[0];
                    FieldInd = fInd[0];
                    return true;
                }
                else
                {
                    HierarchyInd = 0;
                    FieldInd = 0;
                    return false;
                }
            }
            else
            {
                HierarchyInd = 0;
                FieldInd = 0;
                return false;
            }
        }

        /// <summary>
        /// Counterpart of CheckIfHigherAttribute: true when the first occurrence of the name is the
        /// last level of its hierarchy. The index vectors from the search are passed straight out,
        /// so they list every occurrence; they are empty, or null for a null or empty
        /// HierarchyFields, when the name is not found.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckIfLowestAttribute(string FieldName, TextVector[] HierarchyFields, out NumVector HierarchyInd,
            out NumVector FieldInd)
        {
            bool flag = FindFieldInHierarchies(FieldName, HierarchyFields, out HierarchyInd, out FieldInd, out string msg);
            if (flag)
            {
                if (FieldInd[0] == HierarchyFields[HierarchyInd[0]].nLength - 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Tests whether the matrix describes a hierarchy: moving from the rightmost column
        /// leftward, each value in column i must always sit beside the same value in column i - 1.
        /// The dictionary is cleared for every column pair, so a value may repeat across different
        /// columns. A single-column matrix gives false; a null or empty one throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckIfHieararchy(TextMatrix M)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Null or empty matrix passed as parameter in the process of constructing a " +
                    "meta data object.");
            }
            if (M.nCols == 1)
            {
                return false;
            }
            Dictionary<string, string> dd = new Dictionary<string, string>();
            for (int i = M.nCols - 1; i > 0; i--)
            {
                dd.Clear();
                for (int j = 0; j < M.nRows; j++)
                {
                    // Example: rows (KRA, RESIDENTIAL, DJ 003 KPP) and (KRA, RESIDENTIAL, DJ 004
                    // KPP) pass. Adding a row (WLA, RESIDENTIAL, DJ 005 KPP) fails at column 1,
                    // because RESIDENTIAL is already mapped to KRA.
                    if (dd.ContainsKey(M[j, i]))
                    {
                        if (dd[M[j, i]] != M[j, i - 1])
                        {
                            return false;
                        }
                    }
                    else
                    {
                        dd[M[j, i]] = M[j, i - 1];
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Same test as the overload above, with Message naming the outcome: "index 0" for a single
        /// column, "index 1" for a null or empty cell in any column but the first, "index 2" for a
        /// value mapped to two different left-hand values, and empty on success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckIfHieararchy(TextMatrix M, out string Message)
        {
            Message = "";
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Null or empty matrix passed as parameter in the process of constructing a " +
                    "meta data object.");
            }
            if (M.nCols == 1)
            {
                Message = "index 0";
                return false;
            }
            Dictionary<string, string> dd = new Dictionary<string, string>();
            for (int i = M.nCols - 1; i > 0; i--)
            {
                dd.Clear();
                for (int j = 0; j < M.nRows; j++)
                {
                    if (M[j, i] == null || M[j, i] == "")
                    {
                        Message = "index 1";
                        return false;
                    }
                    if (dd.ContainsKey(M[j, i]))
                    {
                        if (dd[M[j, i]] != M[j, i - 1])
                        {
                            Message = "index 2";
                            return false;
                        }
                    }
                    else
                    {
                        dd[M[j, i]] = M[j, i - 1];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the DataSet that ExportToXMLfile writes and ImportFromXMLfile reads back. Table 0
        /// holds one row per field with its name and a type word. Each hierarchy then adds two
        /// tables in this order: its values as a MatrixTable from GetHierarchyTable_sec, and a
        /// one-column table of its field names in level order. An empty object, or a type outside
        /// the four known ones, throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DataSet ToDataSet()
        {
            try
            {
                if (FieldCount == 0)
                {
                    throw new Exception("DataSet could not be generated. " +
                        "MetaData are empty.");
                }
                //create dataset
                DataSet ds = new DataSet();

                //create base table wth field names and field types
                DataTable dt = new DataTable();
                dt.TableName = "base_sample_values";
                dt.Columns.Add("Field_names", typeof(string));
                dt.Columns.Add("Field_types", typeof(string));
                for (int i = 0; i < FieldCount; i++)
                {
                    DataRow newrow = dt.NewRow();
                    newrow["Field_names"] = mFields[i];
                    switch (mFieldsTypes[i])
                    {
                        case FieldType.TextAttribute:
                            newrow["Field_types"] = "text";
                            break;
                        case FieldType.IntegerAttribute:
                            newrow["Field_types"] = "integer";
                            break;
                        case FieldType.DateAttribute:
                            newrow["Field_types"] = "date";
                            break;
                        case FieldType.KeyFigure:
                            // Written as "key figure". Reading it back uses a substring test for
                            // key, so the round trip restores KeyFigure; TransFieldType, which
                            // expects exactly key, is not used on this column.
                            newrow["Field_types"] = "key figure";
                            break;
                        default:
                            throw new Exception("Wrong field type during export to XML");
                    }
                    dt.Rows.Add(newrow);
                }
                ds.Tables.Add(dt);

                //create hierarchy sets
                DataTable dt2, dt3 = new DataTable();
                // mHierarchies may be null, and then only table 0 is produced. The loop length
                // comes from mHierarchies, while GetHierarchyTable_sec checks the index against
                // HierarchyCount.
                for (int i = 0; mHierarchies != null && i < mHierarchies.Length; i++)
                {
                    MatrixTable mt = GetHierarchyTable_sec(i);
                    dt2 = mt.ToDataTable();
                    dt2.TableName = "hierarchy_attr_pair_" + i;
                    ds.Tables.Add(dt2);
                    dt3 = new DataTable();
                    dt3.TableName = "alias_values_" + i;
                    dt3.Columns.Add("values", typeof(string));
                    for (int j = 0; j < HierarchyFields[i].nLength; j++)
                    {
                        DataRow newrow = dt3.NewRow();
                        newrow["values"] = HierarchyFields[i][j];
                        dt3.Rows.Add(newrow);
                    }
                    ds.Tables.Add(dt3);
                }
                return ds;

            }
            catch (Exception ex)
            {
                throw new Exception("Error converting meta data object to DataSet: " + ex.Message);
            }
        }

        /// <summary>
        /// Static form of ToDataSet; a null md throws NullReferenceException at the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataSet ExportToDataSet(MetaData md)
        {
            return md.ToDataSet();
        }

        /// <summary>
        /// Writes the ToDataSet tables as a schema file and a data file that share one base name.
        /// With IfAddTimeStamp, the local time is appended after a space, with colons and slashes
        /// turned into underscores so it can sit in a file name; its exact form follows the current
        /// culture. ImportFromXMLfile must later receive that stamped name as Filename.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ExportToXMLfile(string Filename, string FileDir = "", bool IfAddTimeStamp = true)
        {
            try
            {
                if (FieldCount == 0)
                {
                    throw new Exception("MetaData table is emmpty, no valid XML file could be generated.");
                }
                DataSet ds = ToDataSet();
                // Name written into both files; ImportFromXMLfile reads tables by position, not by
                // this name.
                ds.DataSetName = "dalsato meta data";
                string fullname = FileDir + Filename;
                if (IfAddTimeStamp)
                {
                    string time = DateTime.Now.ToLocalTime().ToString();
                    time = Regex.Replace(time, @"[:/]", "_");
                    fullname = fullname + " " + time;
                }
                ds.WriteXmlSchema(fullname + ".xsd");
                ds.WriteXml(fullname + ".xml");
            }
            catch (Exception ex)
            {
                throw new Exception("Error when trying to export MetaData structure with base attribute " +
                    "samples and hierarchies: " + ex.Message + ".");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ExportToXMLfile(MetaData md, string Filename, string FileDir = "", bool IfAddTimeStamp = true)
        {
            md.ExportToXMLfile(Filename, FileDir, IfAddTimeStamp);
        }

        #endregion

        #region helper methods

        /// <summary>
        /// Flattens a MatrixTable into one TextMatrix ordered as OrderedAttribNames. The table
        /// keeps text and numeric attribute columns apart; they are joined side by side, text
        /// first, with numbers written back as digit strings. Columns are then picked by the
        /// position of each ordered name in the joined name list. Example: text fields (a, c) and
        /// numeric field (b), ordered as (a, b, c), join as (a, c, b) and are picked by positions
        /// (0, 2, 1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextMatrix ConvertAttribTableToMatrix(MatrixTable Tbl, TextVector OrderedAttribNames)
        {
            try
            {
                if (Tbl == null || Tbl.IsEmpty)
                {
                    throw new Exception("Input parameter MatrixTable is empty.");
                }
                TextVector allAttrs = TextVector.Append(Tbl.TextAttributeFields,
                    Tbl.NumAttributeFields);
                // The joined names must pass IsEqual against OrderedAttribNames, or the call
                // throws before any conversion.
                if (!Vector<string>.IsEqual(allAttrs, OrderedAttribNames, true))
                {
                    throw new Exception("Attribute names in MatrixTable parameter tblTA and " +
                        "tblNA should be named exactly the same as elements in input/output vector OrderedAttribNames.");
                }
                TextMatrix attrValuesDer = TextMatrix.AppendMatrix(Tbl.TextAttribValues,
                    NumMatrix.NumbersToStringDigits(Tbl.NumAttribValues, 0), MatrixAlignment.nHorizontal);
                Vector<string>.FindIndices(OrderedAttribNames, allAttrs, out NumVector indexes, out bool allfound);
                return TextMatrix.SelectColumns(attrValuesDer, indexes);
            }
            catch (Exception ex)
            {
                throw new Exception("Error when converting attribute table to matrix for hierarchy check.\n"
                    + ex.Message);
            }
        }

        /// <summary>
        /// Reads one cell of a stored hierarchy matrix: the row is RowInd, and the column is the
        /// position of AttribName among that hierarchy's names. Text fields come back as the
        /// string. Integer and date fields go through Convert.ToInt32, so the cell must hold an
        /// integer in digits. Key figures, an empty md or name, and a hierarchy index outside 0 to
        /// HierarchyCount - 1 are rejected before the read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void GetFieldValueFromHierarchyTable(MetaData md, int HierarchyInd, string AttribName,
            int RowInd, out object AttribValue)
        {
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Passed as parameter MetaData object is empty.");
            }
            if (AttribName == null || AttribName == "")
            {
                throw new Exception("Passed as parameter attribute name is empty or null.");
            }
            if ((md.GetFieldType(AttribName) != FieldType.TextAttribute)
                && (md.GetFieldType(AttribName) != FieldType.IntegerAttribute)
                && (md.GetFieldType(AttribName) != FieldType.DateAttribute))
            {
                throw new Exception("Attribute name: " + AttribName + " is not of alphanumerical attribute type. Key "
                    + " figure type attribute value cannot be translated.");
            }
            if (HierarchyInd < 0 || HierarchyInd >= md.HierarchyCount)
            {
                throw new Exception("Hierarchy index (parameter one in constructor) is out of range. Hierarchy index should" +
                    "be larger or equal to zero and smaller than HirarchyCount.");
            }
            try
            {
                TextVector names = md.HierarchyFields[HierarchyInd];
                int ind = Vector<string>.FindElementInSet<string>(AttribName, names, out bool exists);
                if (!exists)
                {
                    throw new Exception("Searched for attribute name (AttribName parameter) does not occure in" +
                        " attribure table (metadata parameter object).");
                }
                TextMatrix m = md.hMatrices[HierarchyInd];
                string str = m[RowInd, ind];
                if (md.GetFieldType(AttribName) != FieldType.TextAttribute)
                {
                    AttribValue = Convert.ToInt32(str);
                }
                else
                {
                    AttribValue = str;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error when translating value of attribute name: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the OutputColumn value of the first row whose InputColumn value equals
        /// SearchValue, or null when no row matches. Equal column indexes return SearchValue
        /// unchanged without a search. Example on the sample city matrix: input column 2, output
        /// column 0 and DJ 036 KPP give WLA.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string TranslateValue(TextMatrix M, int InputColumn, int OutputColumn, string SearchValue)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Matrix passed as parameter is empty or null.");
            }
            if (InputColumn < 0 || InputColumn >= M.nCols ||
                OutputColumn < 0 || OutputColumn >= M.nCols)
            {
                throw new Exception("InputColumn or OutputColumn index out of range.");
            }
            if (InputColumn == OutputColumn)
            {
                return SearchValue;
            }
            for (int i = 0; i < M.nRows; i++)
            {
                if (M[i, InputColumn] == SearchValue)
                {
                    return M[i, OutputColumn];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the OutputColumn values of all rows whose InputColumn value equals SearchValue,
        /// in row order with repeats kept; no match gives an empty vector. Example on the sample
        /// city matrix: input 0, output 1 and KRA give (RESIDENTIAL, RESIDENTIAL, URBAN_MIX,
        /// URBAN_MIX).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector TranslateColumnValue(TextMatrix M, int InputColumn, int OutputColumn, string SearchValue)
        {
            if (M == null || M.IsEmpty)
            {
                throw new Exception("Matrix passed as parameter is empty or null.");
            }
            if (InputColumn < 0 || InputColumn >= M.nCols ||
                OutputColumn < 0 || OutputColumn >= M.nCols)
            {
                throw new Exception("InputColumn or OutputColumn index out of range.");
            }
            TextVector input = TextMatrix.ToVector(M, MatrixAlignment.nVertical, InputColumn);
            TextVector output = TextMatrix.ToVector(M, MatrixAlignment.nVertical, OutputColumn);
            TextVector.FindElements(input, ComparisonOption.Equal, SearchValue, out NumVector ind, out TextVector V1, out bool fnd);
            if (!fnd)
            {
                return new TextVector();
            }
            return TextVector.SelectElements(output, ind);
        }

        /// <summary>
        /// Entry point for raw condition values. Each condition row is first translated through
        /// md's hierarchies, so a condition on an upper level becomes a set of values of that
        /// hierarchy's last field, and conditions that share a last field are intersected. The
        /// translated rows then go to the overload below, which returns, for each base row, the
        /// indices of the condition rows it satisfies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector[] MatchBaseValuesToConditions(TextVector BaseFields, TextMatrix BaseValues,
            TextVector CondFields, TextMatrix CondValues, MetaData md, BaseCondMatchOption opt = BaseCondMatchOption.BaseMustContainAllCondFields, 
            string NullReplacement = "ALL")
        {
            if (BaseValues == null || BaseValues.IsEmpty)
            {
                throw new MatrixEmptyException();
            }
            if (BaseFields == null || BaseFields.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (CondFields == null || CondFields.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (BaseValues.nCols != BaseFields.nLength)
            {
                throw new VectorLengthException();
            }
            if (CondValues.nCols != CondFields.nLength)
            {
                throw new VectorLengthException();
            }
            // _Comp receives the translated field names, and _cGAct[r][k] the set of allowed
            // values for field k in condition row r.
            TranslateToBaseAttributeValues(CondFields, CondValues,
                md.mHierarchies, md.hMatrices, out TextVector _Comp, 
                out TextVector[][] _cGAct, NullReplacement);
            return MatchBaseValuesToConditions(BaseFields, BaseValues, _Comp, _cGAct, NullReplacement, opt);
        }

        /// <summary>
        /// Returns one NumVector per base row, holding the indices of the condition rows that row
        /// matches. Only condition fields also found in BaseFields take part. With the default
        /// option, any condition field absent from BaseFields throws MissingFieldInBaseRow;
        /// otherwise absent fields are ignored. Each condition row must hold one value set per
        /// condition field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector[] MatchBaseValuesToConditions(TextVector BaseFields, TextMatrix BaseValues,
            TextVector CondFields, TextVector[][] CondValuesRows,
            string NullReplacement = "ALL", BaseCondMatchOption opt = BaseCondMatchOption.BaseMustContainAllCondFields)
        {
            if (BaseValues == null || BaseValues.IsEmpty)
            {
                throw new MatrixEmptyException();
            }
            if (BaseFields == null || BaseFields.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (BaseValues.nCols != BaseFields.nLength)
            {
                throw new VectorLengthException();
            }
            if (CondFields == null || CondFields.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (CondValuesRows == null || CondValuesRows.Length < 1)
            {
                throw new NullObjectException();
            }
            // FindColumnsOfBaseMatrix returns the shared fields as aligned index vectors, plus
            // false if any condition field has no base column.
            bool flag = FindColumnsOfBaseMatrix(BaseFields, CondFields, out NumVector bColInd, out NumVector cColInd);
            if (!flag && opt == BaseCondMatchOption.BaseMustContainAllCondFields)
            {
                throw new MissingFieldInBaseRow();
            }
            NumVector nall = new NumVector(0, 1, CondValuesRows.Length);
            NumVector[] BaseIndexes = new NumVector[BaseValues.nRows];
            List<int> result = new List<int>();
            for (int i = 0; i < BaseValues.nRows; i++)
            {
                // With no shared columns there is nothing to compare, so the base row gets nall,
                // built from 0, 1 and the number of condition rows.
                if (bColInd.IsEmpty)
                {
                    BaseIndexes[i] = new NumVector(nall);
                    continue;
                }
                TextVector[] s;
                TextVector baseVec = TextMatrix.ToVector(BaseValues, MatrixAlignment.nHorizontal, i);
                // bColInd follows CondFields order, so baseColsVec[k] is compared with s[cColInd[k]].
                // Example: BaseFields (day, city, cost) and CondFields (city, day) give bColInd
                // (1, 0), and base row (mon, KRA, 5) becomes (KRA, mon).
                TextVector baseColsVec = TextVector.SelectElements(baseVec, bColInd);
                result.Clear();
                for (int j = 0; j < CondValuesRows.Length; j++)
                {
                    s = CondValuesRows[j];
                    if (s == null)
                    {
                        throw new NullObjectException();
                    }
                    if (CondFields.nLength != s.Length)
                    {
                        throw new VectorLengthException();
                    }
                    // For shared field k, the base value baseColsVec[k] is tested against the
                    // value set s[cColInd[k]]. IfValuesFoundInSets also receives NullReplacement,
                    // the marker that translation keeps as a one-element set. Condition row j is
                    // kept only when the test passes for this base row.
                    if (TextVector.IfValuesFoundInSets(baseColsVec, cColInd.toArray.Select(k => s[k]).ToArray(), NullReplacement))
                    {
                        result.Add(j);
                    }
                }
                BaseIndexes[i] = new NumVector(result.ToArray());
            }
            return BaseIndexes;
        }

        /// <summary>
        /// Single-base-row version: it uses the same field pairing and set test as the matrix
        /// version and returns the indices of the condition rows the row satisfies. When no
        /// condition field is in BaseFields, it returns the vector built from 0, 1 and the
        /// condition row count. Unlike the matrix version, an empty CondValuesRows array does not
        /// throw here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector MatchBaseValuesToConditions(TextVector BaseFields, TextVector BaseValues,
            TextVector CondFields, TextVector[][] CondValuesRows,
            string NullReplacement = "ALL", BaseCondMatchOption opt = BaseCondMatchOption.BaseMustContainAllCondFields)
        {
            if (BaseValues == null || BaseValues.IsEmpty || BaseFields == null || BaseFields.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (BaseValues.nLength != BaseFields.nLength)
            {
                throw new VectorLengthException();
            }
            if (CondFields == null || CondFields.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (CondValuesRows == null)
            {
                throw new NullObjectException();
            }
            bool flag = FindColumnsOfBaseMatrix(BaseFields, CondFields, out NumVector bColInd, out NumVector cColInd);
            if (!flag && opt == BaseCondMatchOption.BaseMustContainAllCondFields)
            {
                throw new MissingFieldInBaseRow();
            }
            if (bColInd.IsEmpty)
            {
                return new NumVector(0, 1, CondValuesRows.Length);
            }
            var baseColsVec = TextVector.SelectElements(BaseValues, bColInd);
            TextVector[] s;
            List<int> result = new List<int>();
            for (int i = 0; i < CondValuesRows.Length; i++)
            {
                s = CondValuesRows[i];
                if (s == null)
                {
                    throw new NullObjectException();
                }
                if (CondFields.nLength != s.Length)
                {
                    throw new VectorLengthException();
                }
                if (TextVector.IfValuesFoundInSets(baseColsVec, cColInd.toArray.Select(k => s[k]).ToArray(), NullReplacement))
                {
                    result.Add(i);
                }
            }
            return new NumVector(result.ToArray());
        }

        /// <summary>
        /// Pairs each condition field with its column in the base list: BaseColumnInd[k] is the
        /// base column and CondColumnInd[k] the condition position, in condition order. Unmatched
        /// condition fields are skipped and make the result false, while the matched pairs are
        /// still returned. Example: base (day, city, cost) and conditions (city, zone) give (1) and
        /// (0) with false. Duplicate names in either list throw VectorNotUniqueException before the
        /// dictionary is filled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FindColumnsOfBaseMatrix(TextVector FieldNamesBase, TextVector FieldNamesCond,
                    out NumVector BaseColumnInd, out NumVector CondColumnInd)
        {
            if (FieldNamesBase == null || FieldNamesCond == null
                || FieldNamesBase.IsEmpty || FieldNamesCond.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (!TextVector.IsUnique(FieldNamesBase) || !TextVector.IsUnique(FieldNamesCond))
            {
                throw new VectorNotUniqueException();
            }
            var d = new Dictionary<string, int>();
            for (int i = 0; i < FieldNamesBase.nLength; i++)
            {
                d.Add(FieldNamesBase[i], i);
            }
            var arrBaseInd = new List<int>();
            var arrCondInd = new List<int>();
            bool accumflag = true;
            for (int i = 0; i < FieldNamesCond.nLength; i++)
            {
                if (d.ContainsKey(FieldNamesCond[i]))
                {
                    arrBaseInd.Add(d[FieldNamesCond[i]]);
                    arrCondInd.Add(i);
                }
                else
                {
                    accumflag = false;
                }
            }
            if (arrBaseInd.Count > 0)
            {
                BaseColumnInd = new NumVector(arrBaseInd.ToArray());
                CondColumnInd = new NumVector(arrCondInd.ToArray());
            }
            else
            {
                BaseColumnInd = new NumVector();
                CondColumnInd = new NumVector();
            }
            return accumflag;
        }

        /// <summary>
        /// Translates every row of AttribValues with the row overload below, and
        /// TrFieldValuesRows[i] holds row i's value sets. TrFieldNamesRows is overwritten on each
        /// pass. Because the names depend only on AttribNames and the hierarchies, never on the
        /// values, every row yields the same names in the same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TranslateToBaseAttributeValues(TextVector AttribNames, TextMatrix AttribValues,
            TextVector[] HierarchyFields, TextMatrix[] HierarchyMatrices,
            out TextVector TrFieldNamesRows, out TextVector[][] TrFieldValuesRows, string NullReplacement = "ALL")
        {
            if (AttribValues == null || AttribValues.IsEmpty)
            {
                throw new MatrixEmptyException();
            }
            if (AttribNames == null || AttribNames.IsEmpty)
            {
                throw new VectorEmptyException();
            }
            if (AttribValues.nCols != AttribNames.nLength)
            {
                throw new VectorLengthException();
            }
            int nrows = AttribValues.nRows;
            TrFieldNamesRows = new TextVector();
            TrFieldValuesRows = new TextVector[nrows][];
            TextVector _temprow;
            for (int i = 0; i < nrows; i++)
            {
                _temprow = TextMatrix.ToVector(AttribValues, MatrixAlignment.nHorizontal, i);
                TranslateToBaseAttributeValues(AttribNames, _temprow,
                    HierarchyFields, HierarchyMatrices,
                    out TrFieldNamesRows, out TrFieldValuesRows[i], NullReplacement);
            }
        }

        /// <summary>
        /// Translates each name/value pair of one row, and merges pairs that land on the same base
        /// field by intersecting their value sets, so they act together as an AND. TrFieldNames
        /// keeps first-appearance order, and TrFieldValuesRow[k] is the set for TrFieldNames[k].
        /// Example with the sample hierarchy (city, house num, car reg. number): city KRA and house
        /// num URBAN_MIX both become car reg. number, and IntersectVectors combines their two sets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TranslateToBaseAttributeValues(TextVector AttribNames, TextVector AttribValues,
            TextVector[] HierarchyFields, TextMatrix[] HierarchyMatrices,
            out TextVector TrFieldNames, out TextVector[] TrFieldValuesRow, string NullReplacement = "ALL")
        {
            if (AttribValues == null || AttribNames == null || AttribValues.nLength < 1 || AttribNames.nLength < 1)
            {
                throw new VectorEmptyException();
            }
            if (AttribValues.nLength != AttribNames.nLength)
            {
                throw new VectorLengthException();
            }
            Dictionary<string, TextVector> fl_s_DD = new Dictionary<string, TextVector>();
            List<string> StringVec = new List<string>();
            string _tField;
            TextVector _tValue;
            for (int i = 0; i < AttribNames.nLength; i++)
            {
                TranslateToBaseAttributeValues(AttribNames[i], AttribValues[i],
                    HierarchyFields, HierarchyMatrices,
                    out _tField, out _tValue, NullReplacement);
                if (fl_s_DD.ContainsKey(_tField))
                {
                    fl_s_DD[_tField] = IntersectVectors(fl_s_DD[_tField], _tValue, NullReplacement);
                }
                else
                {
                    fl_s_DD.Add(_tField, _tValue);
                    StringVec.Add(_tField);
                }
            }
            TrFieldNames = new TextVector(StringVec.ToArray());
            TrFieldValuesRow = new TextVector[StringVec.Count];
            for (int i = 0; i < StringVec.Count; i++)
            {
                TrFieldValuesRow[i] = fl_s_DD[StringVec[i]];
            }
        }

        /// <summary>
        /// Maps one condition to the last level of its hierarchy. A name in no hierarchy, or
        /// already at the last level, comes back unchanged with its value as a one-element set.
        /// Otherwise the name becomes that hierarchy's last field, and the value becomes the set of
        /// distinct last-column values in matching rows. Only the first hierarchy containing the
        /// name is used. Example: house num ROTECKA gives car reg. number with (DJ 010 KPP, DJ 011
        /// KPP).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void TranslateToBaseAttributeValues(string AttribName, string AttribValue,
            TextVector[] HierarchyFields, TextMatrix[] HierarchyMatrices, out string TrFieldName,
            out TextVector TrFieldValues, string NullReplacement = "ALL")
        {
            if (HierarchyFields == null || HierarchyFields.Length < 1)
            {
                TrFieldName = AttribName;
                TrFieldValues = new TextVector(AttribValue);
                return;
            }
            bool flag = FindFieldInHierarchies(AttribName, HierarchyFields, out NumVector hInd, out NumVector fInd, out string msg);
            if (!flag)
            {
                TrFieldName = AttribName;
                TrFieldValues = new TextVector(AttribValue);
                return;
            }
            // The name's position plus one equals the hierarchy length only for the last level,
            // which is already the base level, so nothing is translated.
            if ((HierarchyFields[hInd[0]].nLength) == (fInd[0] + 1))
            {
                TrFieldName = AttribName;
                TrFieldValues = new TextVector(AttribValue);
                return;
            }
            int _dd = HierarchyFields[hInd[0]].nLength;
            // The output name is the hierarchy's last field, whatever level the input came from.
            TrFieldName = (HierarchyFields[hInd[0]])[_dd - 1];
            // A value equal to NullReplacement means no restriction, so it stays as a one-element
            // set holding the marker instead of being looked up.
            if (AttribValue == NullReplacement)
            {
                TrFieldValues = new TextVector(NullReplacement);
                return;
            }
            //search tab values matrix
            TextMatrix Mt = HierarchyMatrices[hInd[0]];
            // A value absent from the search column yields an empty set, and IntersectVectors then
            // turns any merge with it into an empty set too.
            TrFieldValues = TranslateToRightMostColumnValues(Mt, fInd[0], AttribValue);
        }

        /// <summary>
        /// Finds all rows whose SearchCol value equals SearchValue and returns the distinct
        /// rightmost-column values of those rows; no match gives an empty vector. A search in the
        /// rightmost column returns SearchValue itself without a lookup. Example on the sample city
        /// matrix: column 0 with WLA gives the four car reg. number values of rows 4 to 7.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector TranslateToRightMostColumnValues(TextMatrix M, int SearchCol, string SearchValue)
        {
            if (M.toArray == null)
            {
                throw new MatrixEmptyException();
            }
            // SearchCol must be a valid column index, or ImproperIndexValue is thrown.
            if (SearchCol < 0 || SearchCol >= M.nCols)
            {
                throw new ImproperIndexValue();
            }
            if (SearchCol == (M.nCols - 1))
            {
                return new TextVector(SearchValue);
            }
            TextVector comp = TextMatrix.ToVector(M, MatrixAlignment.nVertical, SearchCol);
            TextVector.FindElements(comp, ComparisonOption.Equal, SearchValue, 
                out NumVector ind, out TextVector v, out bool fnd);
            if (!fnd)
            {
                return new TextVector();
            }
            var all = TextMatrix.ToVector(M, MatrixAlignment.nVertical, M.nCols - 1);
            return TextVector.Unique(TextVector.SelectElements(all, ind));
        }

        /// <summary>
        /// Validates the arguments of SetMetaData and normalizes them in place. Names are trimmed
        /// and lowercased, as every lookup lowercases the name it seeks; types are trimmed and
        /// lowercased, with "txt" read as "text"; hierarchy names are trimmed and lowercased. A
        /// problem gives false with Message instead of an exception. Entries are rewritten as the
        /// loop goes, so a failure can leave earlier entries already changed. On success
        /// FieldTypesEnum[i] is the type of FieldNames[i].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckValidityOfAllFields(ref TextVector FieldNames,
            ref TextVector FieldTypes, ref TextVector[] HierarchyFields, out string Message,
            out FieldType[] FieldTypesEnum)
        {
            Message = "";
            FieldTypesEnum = new FieldType[] { };
            if ((FieldNames).IsEmpty || (FieldTypes).IsEmpty)
            {
                Message = "One of input vectors FieldNames or FieldTypes passed in constructor is empty.";
                return false;
            }
            if ((FieldNames).nLength != (FieldTypes).nLength)
            {
                Message = "Input vectors FieldNames and FieldTypes have different lengths.";
                return false;
            }
            // Uniqueness is tested on lowercased but untrimmed names, so "City" and "city" count
            // as a clash here.
            if (!TextVector.IsUnique(TextVector.ToLowerLetters(FieldNames)))
            {
                Message = "Input vector FieldNames should contain unique field names.";
                return false;
            }
            var FieldtoType = new Dictionary<string, string>();
            FieldTypesEnum = new FieldType[FieldNames.nLength];
            for (int i = 0; i < FieldNames.nLength; i++)
            {
                if (!CheckFieldName(FieldNames[i], out string _tempstr))
                {
                    Message = "Input vector FieldNames constains one or more incorrect field (attribute) names.";
                    return false;
                }
                _tempstr = _tempstr.ToLower();
                if (!CheckFieldType(FieldTypes[i], out string _fT, out FieldType _fT2))
                {
                    Message = "Input vector FieldTypes constains one or more incorrect field types.";
                    return false;
                }
                // FieldtoType maps each normalized name to its normalized type word, and the
                // hierarchy checks below consult it. CheckFieldType accepts only text, date and
                // key, so the map holds only those words.
                FieldtoType.Add(_tempstr, _fT);
                FieldNames[i] = _tempstr;
                FieldTypes[i] = _fT;
                FieldTypesEnum[i] = _fT2;
            }
            //exemine structure of hierarchy vectors
            var _innerFields = new Dictionary<string, int>();
            // _lowestFields collects every name used above the last level of some hierarchy, and
            // _innerFields every name used as a last level; both map a name to its hierarchy
            // index.
            var _lowestFields = new Dictionary<string, int>();
            if (HierarchyFields != null && HierarchyFields.Length > 0)
            {
                for (int i = 0; i < HierarchyFields.Length; i++)
                {
                    if (!TextVector.IsUnique(HierarchyFields[i]))
                    {
                        Message = "Hierarchy field vectors should contain unique field names.";
                        return false;
                    }
                    if (HierarchyFields[i].nLength < 2)
                    {
                        Message = "Every hierarchy vector should contain at least two fields.";
                        return false;
                    }
                    for (int j = 0; j < HierarchyFields[i].nLength; j++)
                    {
                        if (!CheckFieldName(HierarchyFields[i][j], out string _tempstr))
                        {
                            Message = "Field name: " + HierarchyFields[i][j] + 
                                " violates lexical or structural rules constituting correct field name.";
                            return false;
                        }
                        _tempstr = _tempstr.ToLower();
                        // Hierarchy fields must be base fields of type text. The lookup uses the
                        // trimmed, lowercased names.
                        if (!FieldtoType.ContainsKey(_tempstr))
                        {
                            Message = "One or more field names in Hierarchy fields were not found in basic field names " +
                                "- first parameter in constructor.";
                            return false;
                        }
                        if (FieldtoType[_tempstr] != "text")
                        {
                            Message = "One or more field names in Hierarchy fields are not of \"text\" type.";
                            return false;
                        }
                        // A name above the last level may occur only once across all hierarchies,
                        // and not after it has appeared as a last level. A last-level name may
                        // repeat as a last level, but not after appearing above one. Example:
                        // (city, car reg. number) then (zone, car reg. number) pass; (city, car
                        // reg. number) then (city, zone) fail at the second city.
                        if (j < HierarchyFields[i].nLength - 1)
                        {
                            if (_innerFields.ContainsKey(_tempstr) || _lowestFields.ContainsKey(_tempstr))
                            {
                                Message = "One or more field names in Hierarchy fields were found before in one of hierarchies, " +
                                    "only the lowest field can be used twice in hierarchies";
                                return false;
                            }
                            _lowestFields.Add(_tempstr, i);
                        }
                        if (j == (HierarchyFields[i].nLength - 1))
                        {
                            if (_lowestFields.ContainsKey(_tempstr))
                            {
                                Message = "One or more field names in Hierarchy fields were found before in one of hierarchies," +
                                    " only the lowest field can be used twice in hierarchies";
                                return false;
                            }
                            if (!_innerFields.ContainsKey(_tempstr))
                            {
                                _innerFields.Add(_tempstr, i);
                            }
                        }
                        // The normalized name is written back into the caller's vector, so the
                        // stored hierarchy names match the normalized base names.
                        HierarchyFields[i][j] = _tempstr;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Trims every cell in place, failing on the first null, empty or non-matching value, then
        /// runs CheckIfHieararchy on each matrix, whose result code becomes Message. A null or
        /// empty array is accepted unchanged. Because trimming comes first, "KRA " and "KRA" count
        /// as the same value in the hierarchy test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckValidityOfHierarchyMatrices(ref TextMatrix[] HierarchyMatrices, out string Message)
        {
            Message = "";
            if (HierarchyMatrices == null || HierarchyMatrices.Length == 0)
                return true;
            for (int i = 0; i < HierarchyMatrices.Length; i++)
            {
                for (int j = 0; j < HierarchyMatrices[i].nRows; j++)
                {
                    for (int k = 0; k < HierarchyMatrices[i].nCols; k++)
                    {
                        if (!CheckFieldValue(HierarchyMatrices[i][j, k], out string _tempstr))
                        {
                            Message = "Some values in hierarchy matrices (parameter six, e.g. Matrix property)" +
                                " contain prohibited characters. ";
                            return false;
                        }
                        HierarchyMatrices[i][j, k] = _tempstr;
                    }
                }
            }
            for (int i = 0; i < HierarchyMatrices.Length; i++)
            {
                if (!CheckIfHieararchy(HierarchyMatrices[i], out Message))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// From a list of field names, keeps every name that is in no hierarchy and, for each
        /// hierarchy, the name at the deepest level present. The result is picked from ind, the
        /// index vector TextVector.Unique returns, in ascending order. A name found in several
        /// hierarchies must be the last level in each, or ImproperFieldMetaDataException is thrown.
        /// Example with the sample hierarchies: (city, day, car reg. number) keeps day and car reg.
        /// number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector FindLowerFieldsInTable(TextVector FieldNames, TextVector[] HierarchyFields)
        {
            if (FieldNames.IsEmpty)
                throw new VectorEmptyException();
            NumVector ind;
            TextVector VecU = TextVector.Unique(FieldNames, out ind);
            if (HierarchyFields == null || HierarchyFields.Length < 1)
            {
                return ind;
            }
            var dddHierarchyUsed = new Dictionary<int, int>();
            var dddFieldUsed = new Dictionary<int, int>();
            var arri = new List<int>();
            for (int i = 0; i < VecU.nLength; i++)
            {
                if (!FindFieldInHierarchies(VecU[i], HierarchyFields,
                    out NumVector hInd, out NumVector hfInd, out string Message))
                {
                    arri.Add(i);
                    continue;
                }
                if (hInd.nLength > 1)
                {
                    for (int k = 0; k < hInd.nLength; k++)
                    {
                        if (hfInd[k] != (HierarchyFields[hInd[k]].nLength - 1))
                        {
                            throw new ImproperFieldMetaDataException();
                        }
                        dddHierarchyUsed[hInd[k]] = hfInd[k];
                        dddFieldUsed[hInd[k]] = i;
                    }
                    continue;
                }
                // A later name from a hierarchy already in use replaces the stored one only when
                // it sits deeper, so input order does not change which level wins.
                if (dddHierarchyUsed.ContainsKey(hInd[0]))
                {
                    if (hfInd[0] > dddHierarchyUsed[hInd[0]])
                    {
                        dddHierarchyUsed[hInd[0]] = hfInd[0];
                        dddFieldUsed[hInd[0]] = i;
                    }
                    continue;
                }
                dddHierarchyUsed[hInd[0]] = hfInd[0];
                dddFieldUsed[hInd[0]] = i;
            }
            foreach (var v in dddFieldUsed.Values)
            {
                arri.Add(v);
            }
            // Positions index VecU. Sorting and Distinct give ascending order without repeats, for
            // example when one name was recorded for several hierarchies.
            arri.Sort();
            return NumVector.SelectElements(ind, new NumVector(arri.Distinct().ToArray()));
        }

        /// <summary>
        /// Trims surrounding whitespace into ValueOut, then tests the pattern. Whitespace-only
        /// input trims to an empty string, which the one-or-more pattern cannot match, so it fails.
        /// For null or empty input, ValueOut is the input itself and the result is false.
        /// CheckFieldName and CheckFieldValue below follow the same steps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckAttributeValue(string ValueIn, out string ValueOut)
        {
            if (ValueIn == null || ValueIn == "")
            {
                ValueOut = ValueIn;
                return false;
            }
            ValueOut = (ValueIn.TrimStart()).TrimEnd();
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            if (!Regex.IsMatch(ValueOut, expr))
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckFieldName(string FieldNameIn, out string FieldNameOut)
        {
            if (FieldNameIn == null || FieldNameIn == "")
            {
                FieldNameOut = FieldNameIn;
                return false;
            }
            // Only trimming happens here; callers such as CheckValidityOfAllFields lowercase the
            // result themselves.
            FieldNameOut = (FieldNameIn.TrimStart()).TrimEnd();
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            if (!Regex.IsMatch(FieldNameOut, expr))
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckFieldValue(string FieldValIn, out string FieldValOut)
        {
            if (FieldValIn == null || FieldValIn == "")
            {
                FieldValOut = FieldValIn;
                return false;
            }
            // CheckValidityOfHierarchyMatrices writes this trimmed value back into the matrix
            // cell.
            FieldValOut = (FieldValIn.TrimStart()).TrimEnd();
            string expr = @"([a-zA-z_ /-/. ()0-9]+)";
            if (!Regex.IsMatch(FieldValOut, expr))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Trims and lowercases the type word and turns txt into text. Only text, date and key
        /// return true with their enum; any other word, integer included, gives false and
        /// Undefined, while FieldTypeOut still carries the normalized word.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckFieldType(string FieldTypeIn, out string FieldTypeOut, out FieldType type)
        {
            if (FieldTypeIn == null || FieldTypeIn == "")
            {
                FieldTypeOut = FieldTypeIn;
                type = FieldType.Undefined;
                return false;
            }
            FieldTypeOut = ((FieldTypeIn.TrimStart()).TrimEnd()).ToLower();

            if (FieldTypeOut == "txt")
            {
                FieldTypeOut = "text";
            }
            if (FieldTypeOut == "text")
            {
                type = FieldType.TextAttribute;
                return true;
            }
            if (FieldTypeOut == "date")
            {
                type = FieldType.DateAttribute;
                return true;
            }
            if (FieldTypeOut == "key")
            {
                type = FieldType.KeyFigure;
                return true;
            }
            type = FieldType.Undefined;
            return false;
        }

        /// <summary>
        /// Trims the name through CheckFieldName and tests the result against FieldNames with
        /// IfVectorContainsValue, without lowercasing. Null arguments throw NullObjectException,
        /// and a name that fails CheckFieldName gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IfFieldExists(string FieldName, TextVector FieldNames)
        {
            if (FieldName == null || FieldNames == null)
            {
                throw new NullObjectException();
            }
            if (!CheckFieldName(FieldName, out string _out))
            {
                return false;
            }
            if (Vector<string>.IfVectorContainsValue(FieldNames, _out))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Folds the list from the first vector onward, intersecting the running result with each
        /// next vector. A single vector comes back as it is; an empty list reaches First, which
        /// throws InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector IntersectVectors(List<TextVector> VectorList, string NullReplacement = "ALL")
        {
            if (VectorList == null)
            {
                throw new NullObjectException();
            }
            if (VectorList.Count == 1)
            {
                return VectorList.First();
            }
            TextVector curV, _tv = VectorList.First();
            for (int i = 1; i < VectorList.Count; i++)
            {
                curV = VectorList[i];
                _tv = IntersectVectors(curV, _tv, NullReplacement);
            }
            return _tv;
        }

        /// <summary>
        /// Combines two value sets. An empty set makes the result empty. A set whose first element
        /// is NullReplacement stands for any value, so the other set is returned with repeats
        /// removed; V1 is tested first, so two marker sets give the marker set back. Otherwise
        /// TextVector.Intersection decides the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector IntersectVectors(TextVector V1, TextVector V2, string NullReplacement = "ALL")
        {
            if (V1 == null || V2 == null)
            {
                throw new VectorEmptyException();
            }
            if (V1.IsEmpty || V2.IsEmpty)
            {
                return new TextVector();
            }
            if (V1[0] == NullReplacement)
            {
                return TextVector.Unique(V2);
            }
            if (V2[0] == NullReplacement)
            {
                return TextVector.Unique(V1);
            }
            return TextVector.Intersection(V1, V2);
        }

        #endregion

        //--------------------------------------------------------------------
        #endregion
    }
}
