namespace NorviMex {
    using System;
    using System.Text;
    public sealed partial class MatrixTable {
        private TextVector textAttribFields;
        private TextVector numAttribFields;
        private TextVector keyFigFields;
        private TextMatrix textAttribMatrix;
        private NumMatrix numAttribMatrix;
        private KeyMatrix keyFigMatrix;
        private MetaData tableMetaData;
        public MatrixTable() {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.B9ypAwuz2jOob();
            textAttribFields = new TextVector();
            numAttribFields = new TextVector();
            keyFigFields = new TextVector();
            textAttribMatrix = new TextMatrix();
            numAttribMatrix = new NumMatrix();
            keyFigMatrix = new KeyMatrix();
            tableMetaData = new MetaData();
            // All fields are set before the licence check runs. If the check throws, no instance
            // is returned.
            HelpCalcs.CheckLicense(true, false);
        }
        public MatrixTable(TableFields TFields) {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.B9ypAwuz2jOob();
            textAttribFields = new TextVector();
            numAttribFields = new TextVector();
            keyFigFields = new TextVector();
            textAttribMatrix = new TextMatrix();
            numAttribMatrix = new NumMatrix();
            keyFigMatrix = new KeyMatrix();
            tableMetaData = new MetaData();
            HelpCalcs.CheckLicense(true, false);
            try {
                // The full constructor builds the structure with empty matrices, and this instance
                // then takes over its parts through CopyAllFields. The temporary table is dropped,
                // so nothing else holds the shared parts.
                MatrixTable tbl = new MatrixTable(TFields, new TextMatrix(), new NumMatrix(), new KeyMatrix());
                CopyAllFields(tbl);
            } catch (Exception e) {
                // Only the inner message is carried over. The original exception object is not
                // attached to the new one.
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(160444) + e.Message + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(160482));
            }
        }
        /// <summary>
        /// Deep copy of names and values. The copy keeps the same MetaData object, since tables
        /// are compared by their metadata reference.
        /// </summary>
        public MatrixTable(MatrixTable tbl) {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.B9ypAwuz2jOob();
            HelpCalcs.CheckLicense(true, false);
            if (tbl == null) {
                throw new NullObjectException();
            }
            textAttribFields = new TextVector(tbl.textAttribFields);
            numAttribFields = new TextVector(tbl.numAttribFields);
            keyFigFields = new TextVector(tbl.keyFigFields);
            textAttribMatrix = new TextMatrix(tbl.textAttribMatrix);
            numAttribMatrix = new NumMatrix(tbl.numAttribMatrix);
            keyFigMatrix = new KeyMatrix(tbl.keyFigMatrix);
            tableMetaData = tbl.tableMetaData;
        }
        /// <summary>
        /// The full constructor: field names are copied from TFields and the table takes
        /// TFields.metaData. Each group's matrix has as many columns as the group has names, and
        /// the non-empty matrices have the same number of rows. Empty matrices give a table with
        /// fields and no rows.
        /// </summary>
        public MatrixTable(TableFields TFields, TextMatrix TextAttribValues, NumMatrix NumAttribValues, KeyMatrix KeyFigValues) {
            eBEFSiQ1oNwhUa8Ijh.eEUDWpgeHRwFyCfRQD.B9ypAwuz2jOob();
            HelpCalcs.CheckLicense(true, false);
            if (TFields == null || TFields.metaData == null) {
                throw new NullObjectException();
            }
            textAttribFields = new TextVector(TFields.TextAttributes);
            numAttribFields = new TextVector(TFields.NumAttributes);
            keyFigFields = new TextVector(TFields.KeyFigures);
            textAttribMatrix = new TextMatrix(TextAttribValues);
            numAttribMatrix = new NumMatrix(NumAttribValues);
            keyFigMatrix = new KeyMatrix(KeyFigValues);
            tableMetaData = TFields.metaData;
            int nRows = Math.Max(textAttribMatrix.nRows, Math.Max(numAttribMatrix.nRows, keyFigMatrix.nRows));
            CheckGroupSize(textAttribFields, textAttribMatrix.IsEmpty, textAttribMatrix.nRows, textAttribMatrix.nCols, nRows);
            CheckGroupSize(numAttribFields, numAttribMatrix.IsEmpty, numAttribMatrix.nRows, numAttribMatrix.nCols, nRows);
            CheckGroupSize(keyFigFields, keyFigMatrix.IsEmpty, keyFigMatrix.nRows, keyFigMatrix.nCols, nRows);
        }
        private static void CheckGroupSize(TextVector Names, bool IsEmpty, int nRows, int nCols, int TableRows) {
            if (IsEmpty ? (Names.nLength > 0 && TableRows > 0) : (nCols != Names.nLength || nRows != TableRows)) {
                throw new VectorLengthException();
            }
        }
        /// <summary>
        /// The column names are sorted into groups by their type in md, keeping their order;
        /// integer and date attributes both go to the numeric group.
        /// </summary>
        public MatrixTable(MetaData md, TextVector ColumnNames, TextMatrix TextAttribValues, NumMatrix NumAttribValues, KeyMatrix KeyFigValues)
            : this(new TableFields(ColumnNames, md, false), TextAttribValues, NumAttribValues, KeyFigValues) {
        }
        /// <summary>
        /// Elements are given row by row, each row in the order text, integer, date attributes,
        /// then key figures.
        /// </summary>
        public MatrixTable(TableFields TFields, params object[] TableElements) : this(TFields) {
            if (TableElements == null || ColumnCount == 0 || TableElements.Length % ColumnCount != 0) {
                throw new ImproperVectorLengthException();
            }
            int nRows = TableElements.Length / ColumnCount;
            string[,] TextValues = new string[nRows, textAttribFields.nLength];
            int[,] NumValues = new int[nRows, numAttribFields.nLength];
            double[,] KeyValues = new double[nRows, keyFigFields.nLength];
            object[] RowElements = new object[ColumnCount];
            for (int i = 0; i < nRows; i++) {
                Array.Copy(TableElements, i * ColumnCount, RowElements, 0, ColumnCount);
                TableRow trow = new TableRow(TFields, RowElements);
                for (int j = 0; j < textAttribFields.nLength; j++) TextValues[i, j] = trow.TextAttribValues[j];
                for (int j = 0; j < numAttribFields.nLength; j++) NumValues[i, j] = trow.NumAttribValues[j];
                for (int j = 0; j < keyFigFields.nLength; j++) KeyValues[i, j] = trow.KeyFigValues[j];
            }
            CopyAllFields(new MatrixTable(TFields, new TextMatrix(TextValues), new NumMatrix(NumValues), new KeyMatrix(KeyValues)));
        }
        public MatrixTable(MetaData md, TextVector ColumnNames, params object[] TableElements)
            : this(new TableFields(ColumnNames, md, false), TableElements) {
        }
        /// <summary>
        /// Copies references, not contents, so afterwards both tables share the same field vectors,
        /// value matrices and metadata. A change made through one of them shows in the other.
        /// </summary>
        internal void CopyAllFields(MatrixTable tbl) {
            textAttribFields = tbl.textAttribFields;
            numAttribFields = tbl.numAttribFields;
            keyFigFields = tbl.keyFigFields;
            textAttribMatrix = tbl.textAttribMatrix;
            numAttribMatrix = tbl.numAttribMatrix;
            keyFigMatrix = tbl.keyFigMatrix;
            tableMetaData = tbl.metaData;
        }
        public static MatrixTable CreateTableWithMatrices_A(TableFields TblFields, TextMatrix TextAttribValues, NumMatrix NumAttribValues, KeyMatrix KeyFigValues) {
            try {
                return new MatrixTable(TblFields, TextAttribValues, NumAttribValues, KeyFigValues);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161082) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithMatrices_A(TableFields TblFields, string[,] TextAttribValues, int[,] NumAttribValues, double[,] KeyFigValues) {
            try {
                return new MatrixTable(TblFields, new TextMatrix(TextAttribValues), new NumMatrix(NumAttribValues), new KeyMatrix(KeyFigValues));
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161164) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithMatrices_B(MetaData md, TextVector ColumnNames, TextMatrix TextAttribValues, NumMatrix NumAttribValues, KeyMatrix KeyFigValues) {
            try {
                return new MatrixTable(md, ColumnNames, TextAttribValues, NumAttribValues, KeyFigValues);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161248) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithMatrices_B(MetaData md, string[] ColumnNames, string[,] TextAttribValues, int[,] NumAttribValues, double[,] KeyFigValues) {
            try {
                return new MatrixTable(md, new TextVector(ColumnNames), new TextMatrix(TextAttribValues), new NumMatrix(NumAttribValues), new KeyMatrix(KeyFigValues));
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161332) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithMatrices_C(MetaData md, TextVector TextAttributes, TextVector IntegerAttributes, TextVector DateAttributes, TextVector KeyFigures, TextMatrix TextAttribVal, NumMatrix IntegerAttribVal, NumMatrix DateAttribVal, KeyMatrix KeyFigVal) {
            try {
                // When a MetaData object is supplied it is changed in place. Fields are added to
                // it and it becomes the new table's metadata.
                if (md == null) {
                    md = new MetaData();
                }
                if (TextAttributes != null) {
                    for (int i = 0; i < TextAttributes.nLength; i++) {
                        // AddFieldIfNew leaves names that are already known alone, so a name
                        // already in md keeps its earlier type.
                        md.AddFieldIfNew(TextAttributes[i], FieldType.TextAttribute);
                    }
                }
                if (IntegerAttributes != null) {
                    for (int j = 0; j < IntegerAttributes.nLength; j++) {
                        md.AddFieldIfNew(IntegerAttributes[j], FieldType.IntegerAttribute);
                    }
                }
                if (DateAttributes != null) {
                    for (int k = 0; k < DateAttributes.nLength; k++) {
                        md.AddFieldIfNew(DateAttributes[k], FieldType.DateAttribute);
                    }
                }
                if (KeyFigures != null) {
                    for (int l = 0; l < KeyFigures.nLength; l++) {
                        md.AddFieldIfNew(KeyFigures[l], FieldType.KeyFigure);
                    }
                }
                // Column order is text, integer, date, then key figures. The integer and date
                // values are joined side by side in the same order below, so the numeric names
                // line up with the numeric matrix columns.
                TextVector ColumnNames = TextVector.AppendVectors(new TextVector[] { TextAttributes, IntegerAttributes, DateAttributes, KeyFigures });
                NumMatrix NumAttribValues = NumMatrix.AppendMatrix(IntegerAttribVal, DateAttribVal, MatrixAlignment.nHorizontal);
                return new MatrixTable(md, new TextVector(ColumnNames), new TextMatrix(TextAttribVal), new NumMatrix(NumAttribValues), new KeyMatrix(KeyFigVal));
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161416) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithMatrices_C(MetaData md, string[] TextAttributes, string[] IntegerAttributes, string[] DateAttributes, string[] KeyFigures, string[,] TextAttribVal, int[,] IntegerAttribVal, int[,] DateAttribVal, double[,] KeyFigVal) {
            try {
                // Each array is wrapped before the call, so the null checks in the other overload
                // see wrapper objects, not null.
                return MatrixTable.CreateTableWithMatrices_C(md, new TextVector(TextAttributes), new TextVector(IntegerAttributes), new TextVector(DateAttributes), new TextVector(KeyFigures), new TextMatrix(TextAttribVal), new NumMatrix(IntegerAttribVal), new NumMatrix(DateAttribVal), new KeyMatrix(KeyFigVal));
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161500) + ex.Message);
            }
        }
        /// <summary>
        /// The result has fields but no rows, because the full constructor is given empty matrices.
        /// </summary>
        public static MatrixTable CreateEmptyTable(TableFields TFields) {
            return new MatrixTable(TFields);
        }
        public static MatrixTable CloneTable(MatrixTable tbl) {
            try {
                return new MatrixTable(tbl);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161584) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithElements_A(TableFields TFields, params object[] TableElements) {
            try {
                return new MatrixTable(TFields, TableElements);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161638) + ex.Message);
            }
        }
        public static MatrixTable CreateTableWithElements_B(MetaData md, TextVector ColumnNames, params object[] TableElements) {
            try {
                return new MatrixTable(md, ColumnNames, TableElements);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161722) + ex.Message);
            }
        }
        public object this[string FieldName, int RowInd] {
            get {
                return GetFieldValue(FieldName, RowInd);
            }
            set {
                SetFieldValue(FieldName, RowInd, value);
            }
        }
        /// <summary>
        /// FieldInd follows the ColumnNames order. With 2 text, 1 numeric and 3 key figure fields,
        /// index 3 is the first key figure and index 5 is the last.
        /// </summary>
        public object this[int FieldInd, int RowInd] {
            get {
                if (FieldInd < 0) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161806));
                }
                if (FieldInd >= ColumnCount) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(161912));
                }
                string FieldName = ColumnNames[FieldInd];
                return GetFieldValue(FieldName, RowInd);
            }
            set {
                if (FieldInd < 0) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162048));
                }
                if (FieldInd >= ColumnCount) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162154));
                }
                string FieldName = ColumnNames[FieldInd];
                SetFieldValue(FieldName, RowInd, value);
            }
        }
        /// <summary>
        /// Emptiness depends only on field names. A table with columns but no rows is not empty;
        /// RowCount is 0 for it.
        /// </summary>
        public bool IsEmpty {
            get {
                return (TextAttributeFields.IsEmpty && NumAttributeFields.IsEmpty && KeyFigureFields.IsEmpty);
            }
        }
        /// <summary>A set comprising all column names.</summary>
        public TextVector ColumnNames {
            get {
                // A new vector is built on every call. Callers that use it in a loop, such as
                // ColumnNames_arr, build it again each time.
                return TextVector.AppendVectors(new TextVector[] { textAttribFields, numAttribFields, keyFigFields });
            }
        }
        /// <summary>A one-dimensional array of strings comprising all column names. If the table is empty a vector containing zero strings is returned.</summary>
        public string[] ColumnNames_arr {
            get {
                if (ColumnNames == null || ColumnNames.IsEmpty) {
                    return new string[0];
                }
                return ColumnNames.toArray;
            }
        }
        /// <summary>The set of names of all text attribute fields.</summary>
        public TextVector TextAttributeFields {
            get {
                return textAttribFields;
            }
        }
        /// <summary>A one-dimensional array of strings comprising all text attribute names. If the table is empty a vector containing zero strings is returned.</summary>
        public string[] TextAttributeFields_arr {
            get {
                if (TextAttributeFields == null || TextAttributeFields.IsEmpty) {
                    return new string[0];
                }
                return TextAttributeFields.toArray;
            }
        }
        /// <summary>The set of names of all numerical attribute fields.</summary>
        public TextVector NumAttributeFields {
            get {
                return numAttribFields;
            }
        }
        /// <summary>A one-dimensional array of strings comprising all numeric attribute names. If the table is empty a vector containing zero strings is returned.</summary>
        public string[] NumAttributeFields_arr {
            get {
                if (NumAttributeFields == null || NumAttributeFields.IsEmpty) {
                    return new string[0];
                }
                return NumAttributeFields.toArray;
            }
        }
        public TextVector KeyFigureFields {
            get {
                return keyFigFields;
            }
        }
        /// <summary>A one-dimensional array of strings comprising all key figure names. If the table is empty a vector containing zero strings is returned.</summary>
        public string[] KeyFigureFields_arr {
            get {
                if (KeyFigureFields == null || KeyFigureFields.IsEmpty) {
                    return new string[0];
                }
                return KeyFigureFields.toArray;
            }
        }
        public TextMatrix TextAttribValues {
            get {
                return textAttribMatrix;
            }
        }
        /// <summary>A two-dimensional array comprising the values of all text attributes. If the table is empty a 0 x 0 matrix is returned.</summary>
        public string[,] TextAttribValues_arr {
            get {
                if (TextAttribValues == null || TextAttribValues.IsEmpty) {
                    return new string[0, 0];
                }
                return TextAttribValues.toArray;
            }
        }
        public NumMatrix NumAttribValues {
            get {
                return numAttribMatrix;
            }
        }
        /// <summary>A two-dimensional integer array comprising the values of all numeric attributes. If the table is empty a 0 x 0 matrix is returned.</summary>
        public int[,] NumAttribValues_arr {
            get {
                if (NumAttribValues == null || NumAttribValues.IsEmpty) {
                    return new int[0, 0];
                }
                return NumAttribValues.toArray;
            }
        }
        public KeyMatrix KeyFigValues {
            get {
                return keyFigMatrix;
            }
        }
        /// <summary>A two-dimensional double array comprising the values of all key figures. If the table is empty a 0 x 0 matrix is returned.</summary>
        public double[,] KeyFigValues_arr {
            get {
                if (KeyFigValues == null || KeyFigValues.IsEmpty) {
                    return new double[0, 0];
                }
                return KeyFigValues.toArray;
            }
        }
        public int ColumnCount {
            get {
                TextVector Vec = TextVector.AppendVectors(new TextVector[] { textAttribFields, numAttribFields, keyFigFields });
                if (Vec == null || Vec.IsEmpty) {
                    return 0;
                }
                return Vec.nLength;
            }
        }
        public int RowCount {
            get {
                // The row count is read from the first non-empty matrix, in the order text,
                // numeric, key figures. The other matrices are not consulted, so all three must
                // have the same number of rows.
                if (textAttribMatrix != null && !textAttribMatrix.IsEmpty) {
                    return textAttribMatrix.nRows;
                } else if (numAttribMatrix != null && !numAttribMatrix.IsEmpty) {
                    return numAttribMatrix.nRows;
                } else if (keyFigMatrix != null && !keyFigMatrix.IsEmpty) {
                    return keyFigMatrix.nRows;
                } else {
                    return 0;
                }
            }
        }
        /// <summary>
        /// A new TableFields object is built on each call. It holds the current field vectors and
        /// the metadata of this table.
        /// </summary>
        public TableFields tableFields {
            get {
                return new TableFields(textAttribFields, numAttribFields, keyFigFields, tableMetaData);
            }
        }
        public MetaData metaData {
            get {
                return tableMetaData;
            }
        }
        /// <summary>A flag indicating if the attribute values taken by the rows in the table are unique, i.e. if there are no exact duplicate rows in terms of attribute values.</summary>
        public bool IsUniqueAttributeRows {
            get {
                // A table with no rows cannot be checked and throws instead of returning true.
                if (IsEmpty || RowCount == 0) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162290));
                }
                TextVector TextAttributes, DateAttributes, KeyFigures;
                GetFieldNames(out TextAttributes, out DateAttributes, out KeyFigures);
                // Only attribute columns take part, and at least one is needed. Key figures are
                // ignored, so rows that differ only in key figures count as duplicates.
                if (TextAttributes.IsEmpty && DateAttributes.IsEmpty) {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162426));
                }
                TextVector AttributeFields = TextVector.Append(TextAttributes, DateAttributes);
                MatrixTable tblAttr = SelectColumns(AttributeFields);
                // Every pair of rows is compared once, and the loop stops at the first duplicate.
                // For 1,000 rows that is up to 999 × 1,000 / 2 = 499,500 comparisons.
                for (int i = 0; i < tblAttr.RowCount; i++) {
                    TableRow trow1 = tblAttr.GetTableRow(i);
                    for (int j = i + 1; j < tblAttr.RowCount; j++) {
                        TableRow trow2 = tblAttr.GetTableRow(j);
                        if (trow1.IsEqualExact(trow2, false)) {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
        internal string FormatToString() {
            int decPts = 2;
            // An empty table returns a fixed text and has no header or separator line.
            if (IsEmpty) {
                return ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162598);
            }
            StringBuilder ToStr = new StringBuilder();
            TextVector ColNames = ColumnNames;
            // ColumnCount rebuilds the combined name vector on each pass of this loop.
            for (int j = 0; j < ColumnCount; j++) {
                ToStr.Append(ColNames[j] + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162636));
            }
            ToStr.AppendLine();
            // The header length includes the line break that AppendLine added. One is added per
            // column, and the separator string is appended that many times. With a header of 20
            // characters plus a two-character line break and 4 columns, it is appended 26 times.
            int tLen = ToStr.ToString().Length + ColumnCount;
            for (int i = 0; i < tLen; i++) {
                ToStr.Append(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162642));
            }
            ToStr.AppendLine();
            // Values are written in text, numeric, key figure order, which matches the header
            // order from ColumnNames.
            for (int iRow = 0; iRow < RowCount; iRow++) {
                TableRow trow = GetTableRow(iRow);
                for (int i = 0; i < TextAttributeFields.nLength; i++) {
                    ToStr.Append(trow.GetTextAttrib(TextAttributeFields[i]) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162648));
                }
                FieldType t;
                for (int i = 0; i < NumAttributeFields.nLength; i++) {
                    // Whether a numeric value is printed as an integer or as a date depends on its
                    // metadata type. Any other type stops the whole formatting with an exception.
                    t = metaData.GetFieldType(NumAttributeFields[i]);
                    switch (t) {
                        case FieldType.IntegerAttribute:
                            ToStr.Append(trow.GetNumAttrib(NumAttributeFields[i]) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162654));
                            break;
                        case FieldType.DateAttribute:
                            ToStr.Append(DateFunctions.NumberToDateString(trow.GetNumAttrib(NumAttributeFields[i])) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162660));
                            break;
                        default:
                            throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162666));
                    }
                }
                for (int i = 0; i < KeyFigureFields.nLength; i++) {
                    // Key figures are rounded to decPts places for display only, so 3.14159 is
                    // printed as 3.14. The stored values are not changed.
                    ToStr.Append(Math.Round(trow.GetKeyFigure(KeyFigureFields[i]), decPts) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162774));
                }
                ToStr.AppendLine();
            }
            return (ToStr.ToString());
        }
        public override string ToString() {
            return FormatToString();
        }
        /// <summary>Returns a deep copy of a MatrixTable object.</summary>
        public MatrixTable Clone() {
            try {
                return new MatrixTable(this);
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162780) + ex.Message);
            }
        }
        /// <summary>Determines if two tables are considered equal in their combined field and field value structure.</summary>
        /// <param name="tbl2">A reference to a table with which the table referenced by <i>this</i> will be compared.</param>
        /// <param name="KeyFigTolerance">A double representing the tolerance level when comparing key figure values. By default the tolerance level is one millionth.</param>
        /// <param name="IgnoreFieldOrder">Flag indicating if the order of fields should be taken into account when checking for equality. By default set to true.</param>
        /// <param name="IgnoreRowOrder">Flag indicating if the order of the rows should be taken into account when checking for equality. By default set to true.</param>
        public bool IsEqual(MatrixTable tbl2, double KeyFigTolerance = 1e-6, bool IgnoreFieldOrder = true, bool IgnoreRowOrder = true) {
            MatrixTable tbl1 = this;
            try {
                if (tbl1 == tbl2) {
                    return true;
                }
                if (tbl2 == null) {
                    return false;
                }
                // Metadata is compared by reference. Two tables whose MetaData objects are
                // separate but hold the same content are never equal.
                if (tbl1.metaData != tbl2.metaData) {
                    return false;
                }
                // Reached only when both tables share one metadata object. Two empty tables are
                // then equal whatever their other settings.
                if (tbl1.IsEmpty && tbl2.IsEmpty) {
                    return true;
                }
                if (tbl1.IsEmpty || tbl2.IsEmpty) {
                    return false;
                }
                if (!tbl1.IfIdenticalFields(tbl2, IgnoreFieldOrder)) {
                    return false;
                }
                // The field check runs before the row check, so tables whose columns differ return
                // false without comparing any rows.
                if (tbl1.RowCount != tbl2.RowCount) {
                    return false;
                }

                // SortRows is applied to both tables so that rows can then be compared by
                // position.
                if (IgnoreRowOrder) {
                    tbl1 = tbl1.SortRows((string)null);
                    tbl2 = tbl2.SortRows((string)null);
                }
                for (int i = 0; i < tbl1.RowCount; i++) {
                    TableRow trow1 = tbl1.GetTableRow(i);
                    TableRow trow2 = tbl2.GetTableRow(i);
                    // Key figures are compared within KeyFigTolerance. With the default of 1e-6,
                    // 2.0000005 and 2.0 compare equal.
                    if (!trow1.IsEqual(trow2, KeyFigTolerance, true)) {
                        return false;
                    }
                }
                return true;
            } catch (Exception ex) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162824) + ex.Message);
            }
        }
        /// <summary>
        /// DateFields receives every numeric attribute, integer and date alike, because both kinds
        /// share one numeric field list.
        /// </summary>
        public void GetFieldNames(out TextVector AttribFields, out TextVector DateFields, out TextVector KeyFigFields) {
            AttribFields = new TextVector(TextAttributeFields);
            DateFields = new TextVector(NumAttributeFields);
            KeyFigFields = new TextVector(KeyFigureFields);
        }
        public FieldType GetFieldType(string FieldName) {
            if (FieldName == null || FieldName == "") {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(162870));
            }
            bool IsPresent;
            // Names that are absent from every column list return Undefined before the three
            // groups are searched one by one.
            Vector<string>.FindElementInSet<string>(FieldName, ColumnNames, out IsPresent);
            if (!IsPresent) {
                return FieldType.Undefined;
            }

            TextVector TextAttributes, DateAttributes, KeyFigures;
            GetFieldNames(out TextAttributes, out DateAttributes, out KeyFigures);
            if (!TextAttributes.IsEmpty) {
                Vector<string>.FindElementInSet<string>(FieldName, TextAttributes, out IsPresent);
                if (IsPresent) {
                    return FieldType.TextAttribute;
                }
            }
            // Date attributes sit in the same numeric list as integer attributes, so this method
            // reports both as IntegerAttribute. metaData.GetFieldType tells them apart.
            if (!DateAttributes.IsEmpty) {
                Vector<string>.FindElementInSet<string>(FieldName, DateAttributes, out IsPresent);
                if (IsPresent) {
                    return FieldType.IntegerAttribute;
                }
            }
            if (!KeyFigures.IsEmpty) {
                Vector<string>.FindElementInSet<string>(FieldName, KeyFigures, out IsPresent);
                if (IsPresent) {
                    return FieldType.KeyFigure;
                }
            }
            return FieldType.Undefined;
        }
        /// <summary>Determines if this table and table tbl2 have identical column names.</summary>
        /// <param name="tbl2">The second MatrixTable object on which to run the method.</param>
        /// <param name="IgnoreFieldOrder">Flag indicating if the order of field names should be taken into account when checking for equality.</param>
        internal bool IfIdenticalFields(MatrixTable tbl2, bool IgnoreFieldOrder = true) {
            // Two tables with no fields count as identical. Otherwise the total counts must match
            // before the three groups are compared.
            if (IsEmpty && tbl2.IsEmpty) {
                return true;
            }
            //Check that the total number of fields are same.
            if (ColumnNames.nLength != tbl2.ColumnNames.nLength) {
                return false;
            }
            //Check that the type and name of attributes are the same
            TextVector a_TextAttributes, a_DateAttributes, a_KeyFigures;
            GetFieldNames(out a_TextAttributes, out a_DateAttributes, out a_KeyFigures);
            TextVector b_TextAttributes, b_DateAttributes, b_KeyFigures;
            tbl2.GetFieldNames(out b_TextAttributes, out b_DateAttributes, out b_KeyFigures);
            // Each group is compared separately. The same names split differently between text,
            // numeric and key figure fields make the tables differ even when the totals match.
            if (Vector<string>.IsEqual<string>(a_TextAttributes, b_TextAttributes, IgnoreFieldOrder) && Vector<string>.IsEqual<string>(a_DateAttributes, b_DateAttributes, IgnoreFieldOrder) && Vector<string>.IsEqual<string>(a_KeyFigures, b_KeyFigures, IgnoreFieldOrder)) {
                return true;
            }
            return false;
        }
        /// <summary>Determines if this table and table tbl2 have identical column names.</summary>
        /// <param name="tbl1">The instance of the MatrixTable object from which to run the method.</param>
        /// <param name="tbl2">The second MatrixTable object on which to run the method.</param>
        /// <param name="IgnoreFieldOrder">Flag indicating if the order of field names should be taken into account when checking for equality.</param>
        public static bool IfIdenticalFields(MatrixTable tbl1, MatrixTable tbl2, bool IgnoreFieldOrder = true) {
            return tbl1.IfIdenticalFields(tbl2, IgnoreFieldOrder);
        }
        /// <summary>Determines if this table and a table row have identical sets of column names.</summary>
        /// <param name="trow">The table row for which to get the type of information.</param>
        /// <param name="IgnoreFieldOrder">Flag indicating if the order of field names should be taken into account when checking for equality.</param>
        internal bool IfIdenticalFields(TableRow trow, bool IgnoreFieldOrder = true) {
            // Uses the same rules as the table-to-table check, applied to the field groups of the
            // row.
            if (IsEmpty && trow.IsEmpty) {
                return true;
            }
            //Check that the total number of fields are same.
            if (ColumnNames.nLength != trow.ColumnNames.nLength) {
                return false;
            }
            //Check that the type and name of attributes are the same
            TextVector a_TextAttributes, a_DateAttributes, a_KeyFigures;
            GetFieldNames(out a_TextAttributes, out a_DateAttributes, out a_KeyFigures);
            TextVector b_TextAttributes, b_DateAttributes, b_KeyFigures;
            trow.GetFieldNames(out b_TextAttributes, out b_DateAttributes, out b_KeyFigures);
            if (Vector<string>.IsEqual<string>(a_TextAttributes, b_TextAttributes, IgnoreFieldOrder) && Vector<string>.IsEqual<string>(a_DateAttributes, b_DateAttributes, IgnoreFieldOrder) && Vector<string>.IsEqual<string>(a_KeyFigures, b_KeyFigures, IgnoreFieldOrder)) {
                return true;
            }
            return false;
        }
        /// <summary>Determines if a table and a table row have identical sets of column names.</summary>
        /// <param name="tbl">The table to compare.</param>
        /// <param name="trow">The table row for which to get the type of information.</param>
        /// <param name="IgnoreFieldOrder">Flag indicating if the order of field names should be taken into account when checking for equality.</param>
        public static bool IfIdenticalFields(MatrixTable tbl, TableRow trow, bool IgnoreFieldOrder = true) {
            return tbl.IfIdenticalFields(trow, IgnoreFieldOrder);
        }
        internal bool IfFieldExists(string FieldName) {
            // Existence is judged from this table's own column lists through GetFieldType.
            // GetFieldValue checks the metadata instead.
            if (GetFieldType(FieldName) == FieldType.Undefined) {
                return false;
            }
            return true;
        }
        public static bool IfFieldExistsInTable(MatrixTable tbl, string FieldName) {
            return tbl.IfFieldExists(FieldName);
        }
        /// <summary>Returns the value held by the RowInd'th row in the field FieldName.</summary>
        /// <param name="FieldName">The field for which to return the value. The field name is converted to lower case before lookup.</param>
        /// <param name="RowInd">The zero-based index of the row for which to return the field value.</param>
        public object GetFieldValue(string FieldName, int RowInd) {
            if (FieldName == null || FieldName == "") {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(163002));
            }
            if (IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(163124));
            }
            // Names are lowered before lookup, so metadata names must be stored in lower case to
            // be found.
            FieldName = FieldName.ToLower();
            MetaData md = metaData;
            // Existence and type come from the metadata, not from this table's column lists. A
            // field can pass this check when the metadata knows it but this table has no such
            // column.
            if (!md.IfFieldExists(FieldName)) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(163208) + FieldName + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(163278));
            }
            // Valid indexes run from 0 to RowCount - 1. With 5 rows, index 5 throws.
            if (RowInd < 0 || RowInd > (RowCount - 1)) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(163330));
            }
            object ObjRef = null;
            // A metadata type not listed below leaves the result null.
            switch (md.GetFieldType(FieldName)) {
                case FieldType.TextAttribute:
                    ObjRef = GetTextAttribValue(FieldName, RowInd);
                    break;
                case FieldType.IntegerAttribute:
                    ObjRef = GetNumAttribValue(FieldName, RowInd);
                    break;
                case FieldType.DateAttribute:
                    ObjRef = GetNumAttribValue(FieldName, RowInd);
                    break;
                case FieldType.KeyFigure:
                    ObjRef = GetKeyFigValue(FieldName, RowInd);
                    break;
            }
            return ObjRef;
        }
        public static object GetFieldValue(MatrixTable tbl, string FieldName, int RowInd) {
            // A null or empty table throws here with its own message, before any instance member
            // is used.
            if (tbl == null || tbl.IsEmpty) {
                throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(163428));
            }
            return tbl.GetFieldValue(FieldName, RowInd);
        }
    }
}
