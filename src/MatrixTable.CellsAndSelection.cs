/*
 * Reads and writes single cells of a MatrixTable and cuts sub-tables out of it by column, by row
 * or both. Values live in three separate matrices, one each for text attributes, integer
 * attributes and key figures. A field's column in its matrix is its position in that kind's list
 * of field names, not its position in ColumnNames, so the accessors first look the name up in the
 * per-kind list. The generic SetFieldValue checks the name, the metadata and the row, then
 * dispatches by field type to the typed setters, which do not check the row themselves.
 * SelectColumns and SelectRows each build a new table; Partition chains them, and the row,
 * exclusion and column helpers are built on top of them.
 */
using System;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    public sealed partial class MatrixTable
    {
        /// <summary>
        /// Checks run in a fixed order before anything is written: empty name, empty table, field
        /// unknown to metaData, then row out of range. Because the row is checked here, the typed
        /// setters called below can skip that check. The name is lower-cased before the metadata
        /// lookup, so 'Price' and 'price' name the same field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFieldValue(string FieldName, int RowInd, object FieldValue)
        {
            MetaData md;
            FieldType fieldType;

            if (FieldName == null || FieldName == "") throw new Exception("TABLE > SetFieldValue: название атрибута/рассчетного показателя (тип String) не задано.");

            if (IsEmpty) throw new Exception("TABLE > SetFieldValue: попытка ввести значение атрибута/рассчетного показателя в пустую таблицу.");

            FieldName = FieldName.ToLower();
            md = metaData;
            if (!md.IfFieldExists(FieldName))
                throw new Exception("TABLE > SetFieldValue: атрибут/расчетный показатель " + FieldName + " не описан в спецификации данных таблицы (не имеет метаинформации).");

            if (RowInd < 0 || RowInd > RowCount - 1)
                throw new Exception("TABLE > SetFieldValue: индексация строк таблицы начинается с 0.");
            fieldType = md.GetFieldType(FieldName);
            try
            {
                // DateAttribute values go to the integer matrix through SetNumAttribValue, just
                // like IntegerAttribute. The casts are unboxing casts, so FieldValue must hold
                // exactly an int or a double, or a string for text. For example, a boxed int
                // passed for a KeyFigure raises InvalidCastException, which the catch below
                // reports. A field type not listed here writes nothing and raises no error.
                switch (fieldType)
                {
                    case FieldType.TextAttribute:
                        SetTextAttribValue(FieldName, RowInd, (string)FieldValue);
                        break;
                    case FieldType.IntegerAttribute:
                        SetNumAttribValue(FieldName, RowInd, (int)FieldValue);
                        break;
                    case FieldType.DateAttribute:
                        SetNumAttribValue(FieldName, RowInd, (int)FieldValue);
                        break;
                    case FieldType.KeyFigure:
                        SetKeyFigValue(FieldName, RowInd, (double)FieldValue);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures from the casts and from the typed setters both end up here. They are
                // re-thrown with the value, its runtime type and the target field type in the
                // message.
                throw new Exception("TABLE->SetFieldValue: невозможно записать значение "
                    + ex.Message + " поля " + FieldValue + " приведением типа c " + FieldValue.GetType().ToString() + " к " + fieldType + ".");
            }
        }

        /// <summary>
        /// Rejects a null or empty table itself before delegating. The instance method checks only
        /// for emptiness and would fail on a null table before any of its own checks run.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetFieldValue(MatrixTable tbl, string FieldName, int RowInd, object FieldValue)
        {
            if (tbl == null || tbl.IsEmpty == true) throw new Exception("SetFieldValue: обнаружена пустая таблица.");
            tbl.SetFieldValue(FieldName, RowInd, FieldValue);
        }

        /// <summary>
        /// Looks the name up twice. The first lookup, in ColumnNames, confirms the field exists at
        /// all. The second, in the text list from GetFieldNames, gives the column of
        /// textAttribMatrix. Example: with text fields [region, city], 'City' becomes 'city', is
        /// found at position 1, and textAttribMatrix[RowInd, 1] is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTextAttribValue(string TextAttribName, int RowInd)
        {
            TextVector TextFields, NumFields, KeyFields;

            try
            {
                if (TextAttribName == null || TextAttribName == "") throw new Exception("GetTextAttribValue: имя текстового атрибута (тип String) не задано.");

                TextAttribName = TextAttribName.ToLower();

                int ind;
                bool found;
                ind = TextVector.FindElementInSet(TextAttribName, ColumnNames, out found);
                // This exception is caught by the catch below and re-thrown as a plain Exception
                // with a prefix, so callers never see the FieldNotFoundInTable type from this
                // method.
                if (found == false) throw new FieldNotFoundInTable();

                if (RowInd < 0 || RowInd > RowCount - 1)
                {
                    throw new Exception("GetTextAttribValue: индексация строк таблицы начинается с 0.");
                }

                GetFieldNames(out TextFields, out NumFields, out KeyFields);

                if (TextFields.IsEmpty) throw new Exception("GetTextAttribValue: таблица данных не содержит текстовых атрибутов.");

                ind = TextVector.FindElementInSet(TextAttribName, TextFields, out found);
                if (found == false) 
                    throw new Exception("GetTextAttribValue: текстовый атрибут не найден в текстовых атрибутах таблицы.");

                return textAttribMatrix[RowInd, ind];
            }
            catch (Exception ex)
            {
                throw new Exception("GetTextAttribValue: " + ex.Message);
            }
        }

        /// <summary>
        /// Does not check RowInd. SetFieldValue validates the row before calling, but the static
        /// wrapper below does not. Unlike the getter, this setter searches textAttribFields
        /// directly without consulting ColumnNames, so the name of a numeric field is simply not
        /// found here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetTextAttribValue(string TextAttribName, int RowInd, string TextAttribValue)
        {
            TextVector AllFields;
            try
            {
                if (TextAttribName == null || TextAttribName == "") throw new Exception("SetTextAttribValue: имя текстового атрибута (тип String) не задано.");

                // The position found in textAttribFields is used directly as the column of textAttribMatrix,
                // so both must list text attributes in the same order.
                AllFields = textAttribFields;
                if (AllFields.IsEmpty) throw new Exception("GetTextAttribValue: таблица данных не содержит ни одного поля.");

                TextAttribName = TextAttribName.ToLower();
                bool found;
                int ind = TextVector.FindElementInSet(TextAttribName, AllFields, out found);
                if (found == false) 
                    throw new Exception("GetTextAttribValue: текстового атрибута нет в таблице, или атрибут является числовым.");

                textAttribMatrix[RowInd, ind] = TextAttribValue;
            }
            catch (Exception ex)
            {
                throw new Exception("SetTextAttribValue: " + ex.Message);
            }
        }

        /// <summary>
        /// Delegates with no checks of its own. The caller must pass a non-null table and a row
        /// index that is already in range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetTextAttribValue(MatrixTable tbl, string TextAttribName, int RowInd, string TextAttribValue)
        {
            tbl.SetTextAttribValue(TextAttribName, RowInd, TextAttribValue);
        }

        /// <summary>
        /// Mirrors GetTextAttribValue for the integer matrix: existence in ColumnNames, then the
        /// row range, then the position within the numeric field list. Date attributes written
        /// through SetFieldValue are stored as ints in this same matrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNumAttribValue(string NumAttribName, int RowInd)
        {
            TextVector TextFields, NumFields, KeyFields;

            try
            {   
                if (NumAttribName == null || NumAttribName == "") throw new Exception("GetNumAttribValue: имя числового атрибута (тип String) не задано.");

                NumAttribName = NumAttribName.ToLower();

                int ind;
                bool found;
                ind = TextVector.FindElementInSet(NumAttribName, ColumnNames, out found);
                if (found == false) throw new Exception("GetNumAttribValue: числовой атрибут не найден в таблице данных.");

                if (RowInd < 0 || RowInd > RowCount - 1)
                {
                    throw new Exception("GetNumAttribValue: индексация строк таблицы начинается с 0.");
                }

                GetFieldNames(out TextFields, out NumFields, out KeyFields);

                if (NumFields.IsEmpty) throw new Exception("NumAttribNameValue: таблица данных не содержит числовых атрибутов.");

                // Same two-step lookup as for text attributes: the index into numAttribMatrix is the
                // position within NumFields, not within ColumnNames.
                ind = TextVector.FindElementInSet(NumAttribName, NumFields, out found);
                if (found == false)
                    throw new Exception("NumAttribNameValue: числовой атрибут не найден в числовых атрибутах таблицы.");

                return numAttribMatrix[RowInd, ind];
            }
            catch (Exception ex)
            {
                throw new Exception("GetNumAttribValue: " + ex.Message);
            }
        }

        /// <summary>
        /// Expects RowInd already in range. SetFieldValue checks it before calling. The position in
        /// NumAttributeFields is used as the column of numAttribMatrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetNumAttribValue(string NumAttribName, int RowInd, int NumAttribValue)
        {
            try
            {
                if (NumAttribName == null || NumAttribName == "") throw new Exception("SetNumAttribValue: имя числового атрибута (тип String) не задано.");

                // Searches NumAttributeFields rather than the list from GetFieldNames that the
                // getter uses. The two lists must agree in order for a value written here to be
                // read back from the same column.
                if (NumAttributeFields.IsEmpty) throw new Exception("GetTextAttribValue: таблица данных не содержит ни одного поля.");

                // Lower-casing here also covers calls that arrive through the static wrapper
                // rather than through SetFieldValue, which has already lower-cased the name.
                NumAttribName = NumAttribName.ToLower();
                bool found;
                int ind = TextVector.FindElementInSet(NumAttribName, NumAttributeFields, out found);
                if (found == false) 
                    throw new Exception("GetTextAttribValue: числового атрибута нет в числовых атрибутах с именами полей (NA) .");

                numAttribMatrix[RowInd, ind] = NumAttribValue;
            }
            catch (Exception ex)
            {
                throw new Exception("SetNumAttribValue: " + ex.Message + ": NumAttribName=");
            }
        }

        /// <summary>
        /// Delegates with no checks. The table must be non-null and RowInd must already be in
        /// range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetNumAttribValue(MatrixTable tbl, string NumAttribName, int RowInd, int NumAttribValue)
        {
            tbl.SetNumAttribValue(NumAttribName, RowInd, NumAttribValue);
        }

        /// <summary>
        /// Same two-step lookup as the other getters, into keyFigMatrix. A name missing from
        /// ColumnNames is reported before the row is checked, so an unknown name wins over a bad
        /// row index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetKeyFigValue(string KeyFigName, int RowInd)
        {
            TextVector TextFields, NumFields, KeyFields;

            try
            {
                if (KeyFigName == null || KeyFigName == "") throw new Exception("GetKeyFigValue: имя числового показателя (тип String) не задано.");

                int ind;
                bool found;
                ind = TextVector.FindElementInSet(KeyFigName, ColumnNames, out found);
                if (found == false) throw new Exception("GetKeyFigValue: числовой показатель не найден в таблице данных.");

                if (RowInd < 0 || RowInd > RowCount - 1)
                {
                    throw new Exception("GetKeyFigValue: индексация строк таблицы начинается с 0.");
                }
                GetFieldNames(out TextFields, out NumFields, out KeyFields);
                if (KeyFields.IsEmpty) throw new Exception("GetKeyFigValue: таблица данных не содержит числовых показателей.");

                // The index into keyFigMatrix is the position within KeyFields, not within
                // ColumnNames. Unlike the other getters, KeyFigName is not lower-cased here, so it
                // must match the stored name exactly.
                ind = TextVector.FindElementInSet(KeyFigName, KeyFields, out found);
                if (found == false)
                    throw new Exception("GetKeyFigValue: числовой показатель не найден в числовых показателях таблицы.");

                return keyFigMatrix[RowInd, ind];
            }
            catch (Exception ex)
            {
                throw new Exception("GetKeyFigValue: " + ex.Message);
            }
        }

        /// <summary>
        /// Expects RowInd already in range. SetFieldValue checks it before calling. The position in
        /// KeyFigureFields is used as the column of keyFigMatrix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetKeyFigValue(string KeyFigName, int RowInd, double KeyFigValue)
        {
            TextVector KeyFields;
            try
            {
                if (KeyFigName == null || KeyFigName == "") throw new Exception("SetKeyFigValue: имя числового показателя (тип String) не задано.");

                KeyFields = KeyFigureFields;
                if (KeyFields.IsEmpty) throw new Exception("SetKeyFigValue: таблица данных не содержит ни одного показателя.");

                // The name is lower-cased here but not in GetKeyFigValue. A name passed as
                // 'Margin' is matched here as 'margin', while reading it back needs the exact
                // stored spelling.
                KeyFigName = KeyFigName.ToLower();
                bool found;
                int ind = TextVector.FindElementInSet(KeyFigName, KeyFields, out found);
                if (found == false) 
                    throw new Exception("SetKeyFigValue: числового показателя нет в таблице с именами полей (KF).");

                keyFigMatrix[RowInd, ind] = KeyFigValue;
            }
            catch (Exception ex)
            {
                throw new Exception("SetKeyFigValue: " + ex.Message + ": KeyFigName=");
            }
        }

        /// <summary>
        /// Delegates with no checks. The table must be non-null and RowInd must already be in
        /// range.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetKeyFigValue(MatrixTable tbl, string KeyFigName, int RowInd, double KeyFigValue)
        {
            tbl.SetKeyFigValue(KeyFigName, RowInd, KeyFigValue);
        }

        /// <summary>
        /// Answers whether this table has exactly the given columns with the given types. If both
        /// lists are empty, it matches only a table that is empty or has no columns. If one list is
        /// empty without the other, it throws VectorLengthException instead of returning false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CheckTableFields(TextVector FieldNames, FieldType[] FieldTypes)
        {
            int i;

            if (FieldNames.IsEmpty == true
                && (FieldTypes == null || FieldTypes.Length == 0))
            {
                if (IsEmpty == true || ColumnCount == 0) return true;
                else return false;
            }

            if (FieldNames.IsEmpty == true || FieldTypes == null || FieldTypes.Length == 0) throw new VectorLengthException();

            if (ColumnCount != FieldNames.nLength) return false;

            // Names must match as whole vectors before types are compared position by position.
            // Example: FieldNames [a, b] with FieldTypes [TextAttribute, KeyFigure] passes only if
            // a is a text attribute and b is a key figure in this table.
            if (TextVector.IsEqual(ColumnNames, FieldNames, true) == false) return false;

            for (i = 0; i < FieldTypes.Length; i++)
                if (FieldTypes[i] != GetFieldType(FieldNames[i])) return false;

            return true;
        }

        /// <summary>
        /// DateAttribute has no case and falls to default, so it maps to null like Undefined, even
        /// though SetFieldValue stores dates as int.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type MapFieldTypeToDataType(FieldType ft)
        {
            switch (ft)
            {
                case FieldType.TextAttribute:
                    return typeof(string);
                case FieldType.IntegerAttribute:
                    return typeof(int);
                case FieldType.KeyFigure:
                    return typeof(double);
                case FieldType.Undefined:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The outputs start as empty vectors, so an empty table returns three empty vectors
        /// instead of throwing. The row range is checked only for a non-empty table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetTableRow(int RowInd, out TextVector TextAttribValues, out NumVector NumAttribValues, out KeyVector KeyFigValues)
        {
            TextAttribValues = new TextVector();
            NumAttribValues = new NumVector();
            KeyFigValues = new KeyVector();

            if (IsEmpty == true) return;
            if (RowInd < 0 || RowInd > RowCount - 1) throw new Exception("MatrixTable->GetTableRow: RowInd > (число строк таблицы - 1), /RowInd >= RowCount.");

            // Each non-empty matrix contributes its row RowInd, read horizontally in that matrix's
            // column order. A kind with an empty matrix leaves its output as the empty vector
            // created above.
            if (textAttribMatrix.IsEmpty == false)
                TextAttribValues = TextMatrix.ToVector(textAttribMatrix, MatrixAlignment.nHorizontal, RowInd);
            if (numAttribMatrix.IsEmpty == false)
                NumAttribValues = NumMatrix.ToVector(numAttribMatrix, MatrixAlignment.nHorizontal, RowInd);
            if (keyFigMatrix.IsEmpty == false)
                KeyFigValues = KeyMatrix.ToVector(keyFigMatrix, MatrixAlignment.nHorizontal, RowInd);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableRow GetTableRow(int RowInd)
        {
            TextVector TextAttribValues;
            NumVector NumAttribValues;
            KeyVector KeyFigValues;

            GetTableRow(RowInd, out TextAttribValues, out NumAttribValues, out KeyFigValues);

            // Pairs the row values with this table's full tableFields, so the TableRow describes
            // every field of the table.
            return new TableRow(tableFields, TextAttribValues, NumAttribValues, KeyFigValues);
        }

        /// <summary>
        /// The ColumnNames parameter hides the property of the same name. Partition cuts out a
        /// one-row table with the selected columns, and each of its matrices is then flattened into
        /// a vector. An empty matrix yields an empty vector. Row and column validation come from
        /// SelectRows and SelectColumns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetTableRow(int RowInd, TextVector ColumnNames, out TextVector TextAttribValues, out NumVector NumAttribValues, out KeyVector KeyFigValues)
        {
            MatrixTable tbl;

            tbl = Partition(ColumnNames, new NumVector(new int[] { RowInd }));

            if (tbl.textAttribMatrix.IsEmpty == true) TextAttribValues = new TextVector();
            else TextAttribValues = TextMatrix.OneDimMatrixToVector(tbl.textAttribMatrix);

            if (tbl.numAttribMatrix.IsEmpty == true) NumAttribValues = new NumVector();
            else NumAttribValues = NumMatrix.OneDimMatrixToVector(tbl.numAttribMatrix);

            if (tbl.keyFigMatrix.IsEmpty == true) KeyFigValues = new KeyVector();
            else KeyFigValues = KeyMatrix.OneDimMatrixToVector(tbl.keyFigMatrix);
        }

        /// <summary>
        /// Builds a new table holding the requested columns for all rows. The ColumnNames parameter
        /// hides the property, which is why the table's own names are reached as this.ColumnNames
        /// below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable SelectColumns(TextVector ColumnNames)
        {
            TextVector TextFields, NumFields, KeyFields;
            NumVector Indices;
            bool found;
            TextMatrix TextValues = new TextMatrix();
            NumMatrix NumValues = new NumMatrix();
            KeyMatrix KeyValues = new KeyMatrix();

            TextVector ClmTxtV = new TextVector();
            TextVector ClmNumV = new TextVector();
            TextVector ClmKeyV = new TextVector();

            try
            {
                if (ColumnNames == null) throw new Exception("SelectColumns: имена колонок не задано или пусты.");

                // An empty request returns a table made by the parameterless constructor, which
                // does not carry over this table's rows or fields.
                if (ColumnNames.IsEmpty == true) return new MatrixTable();

                if (TextVector.IfV2containsV1(ColumnNames, this.ColumnNames) == false) throw new Exception("SelectColumns: колонки, заявленные в списке <ColumnNames>, отсутствуют в таблице данных.");

                if (TextVector.IsUnique(ColumnNames) == false) throw new Exception("SelectColumns: в ColumnNames заявлены повторяющиеся имена полей, поэтому невозможно определить их порядок в таблице.");

                GetFieldNames(out TextFields, out NumFields, out KeyFields);

                // Each kind is handled separately. Indices are positions within that kind's field
                // list, and the same Indices pick both the names and the matrix columns, so names
                // and values stay aligned. Example: text fields [region, city, code] with a
                // request [code, price, region] give text Indices for code and region only; price
                // is picked up in the numeric or key-figure pass.
                if (TextFields.IsEmpty == false)
                {
                    Indices = TextVector.FindElementsInSet(ColumnNames, TextFields, out found);
                    if (Indices.IsEmpty == false)
                    {
                        ClmTxtV = TextVector.SelectElements(TextFields, Indices);
                        TextValues = TextMatrix.SelectColumns(textAttribMatrix, Indices);
                    }
                }

                if (NumFields.IsEmpty == false)
                {
                    Indices = TextVector.FindElementsInSet(ColumnNames, NumFields, out found);
                    if (Indices.IsEmpty == false)
                    {
                        ClmNumV = TextVector.SelectElements(NumFields, Indices);
                        NumValues = NumMatrix.SelectColumns(numAttribMatrix, Indices);
                    }
                }

                if (KeyFields.IsEmpty == false)
                {
                    Indices = TextVector.FindElementsInSet(ColumnNames, KeyFields, out found);
                    if (Indices.IsEmpty == false)
                    {
                        ClmKeyV = TextVector.SelectElements(KeyFields, Indices);
                        KeyValues = KeyMatrix.SelectColumns(keyFigMatrix, Indices);
                    }
                }

                // A kind with no requested columns passes an empty name vector and an empty
                // matrix. The new field definitions reuse this table's metaData.
                TableFields tbf = new TableFields(ClmTxtV, ClmNumV, ClmKeyV, metaData);

                return new MatrixTable(tbf, TextValues, NumValues, KeyValues);
 
            }
            catch (Exception ex)
            {
                throw new Exception("MatrixTable->SelectColumns: " + ex.Message + ".");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable SelectColumns(MatrixTable tbl, TextVector ColumnNames)
        {
            return tbl.SelectColumns(ColumnNames);
        }

        /// <summary>
        /// Nothing to exclude returns a clone, never this instance. Otherwise it keeps the set
        /// difference of this table's names; for example, [a, b, c] minus [b] selects [a, c].
        /// Excluding every column leaves an empty difference, which SelectColumns answers with a
        /// parameterless-constructed table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable ExcludeColumns(TextVector ExclColumnNames)
        {
            if (ExclColumnNames == null || ExclColumnNames.IsEmpty == true) return CloneTable(this);

            TextVector OutColumnNames = TextVector.SetDifference(ColumnNames, ExclColumnNames);
            return SelectColumns(OutColumnNames);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable ExcludeColumns(MatrixTable tbl, TextVector ExclColumnNames)
        {
            return tbl.ExcludeColumns(ExclColumnNames);
        }

        /// <summary>
        /// Validates the table and the name, then wraps the single name in a one-element vector so
        /// that the multi-column path does the work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable ExcludeColumn(MatrixTable tbl, string ExclColumnName)
        {
            if (tbl == null) throw new Exception("ExcludeColumn: таблица данных не задана.");
            if (ExclColumnName == null || ExclColumnName == "") throw new Exception("ExcludeColumn: имя исключаемой колонки не задано.");

            TextVector ExclColumnNames = TextVector.CreateVectorWithElements(new string[]{ExclColumnName});  
            return ExcludeColumns(tbl, ExclColumnNames);
        }

        /// <summary>
        /// Routes through the static version, so the null-table and empty-name checks apply here as
        /// well.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable ExcludeColumn(string ExclColumnName)
        {
            return ExcludeColumn(this, ExclColumnName);
        }

        /// <summary>
        /// An empty RowIndices gives a table from CreateEmptyTable with the same tableFields rather
        /// than an exception. Every index is checked against the bounds RowCount - 1 and 0 before
        /// anything is copied. The same RowIndices are applied to all three matrices, so a row
        /// stays aligned across kinds, and a matrix that is empty stays empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable SelectRows(NumVector RowIndices)
        {
            try
            {
                if (RowIndices == null) throw new Exception("SelectRows: индексы отбираемых строк не заданы.");

                if (RowIndices.IsEmpty == true) return CreateEmptyTable(tableFields);

                if (NumVector.CheckAllIndices(RowIndices, RowCount - 1, 0) == false) throw new Exception("SelectRows: один или несколько индексов строк выходят за пределы диапазона допустимых значений.");

                TextMatrix TextAttribValues = new TextMatrix();
                NumMatrix NumAttribValues = new NumMatrix();
                KeyMatrix KeyValues = new KeyMatrix();

                if (textAttribMatrix.IsEmpty == false) TextAttribValues = TextMatrix.SelectRows(textAttribMatrix, RowIndices);
                if (numAttribMatrix.IsEmpty == false) NumAttribValues = NumMatrix.SelectRows(numAttribMatrix, RowIndices);
                if (keyFigMatrix.IsEmpty == false) KeyValues = KeyMatrix.SelectRows(keyFigMatrix, RowIndices);

                return new MatrixTable(tableFields, TextAttribValues, NumAttribValues, KeyValues);
            }
            catch (Exception ex)
            {
                throw new Exception("MatrixTable->SelectRows: " + ex.Message + ".");
            }
        }

        /// <summary>
        /// Rejects a null or empty table before delegating. The instance method would otherwise run
        /// its range check against a table that has no rows.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable SelectRows(MatrixTable tbl, NumVector RowIndices)
        {
            if (tbl == null || tbl.IsEmpty == true) throw new Exception("SelectRows: таблица данных не задана или пуста.");
            return tbl.SelectRows(RowIndices);
        }

        /// <summary>
        /// Rows are selected first, so the row indices are validated against this table; columns
        /// are then taken from the smaller result. An empty RowIndices yields an empty table with
        /// this table's fields, and columns are then selected from that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable Partition(TextVector ColumnNames, NumVector RowIndices)
        {
            MatrixTable tbl;

            tbl = SelectRows(RowIndices);
            tbl = tbl.SelectColumns(ColumnNames);
            return tbl;
        }

        /// <summary>
        /// Rejects a null or empty table, then delegates to the instance Partition.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable PartitionTable(MatrixTable tbl, TextVector ColumnNames, NumVector RowIndices)
        {
            if (tbl == null || tbl.IsEmpty == true) throw new Exception("PartitionTable: таблица данных не задана или пуста.");
            return tbl.Partition(ColumnNames, RowIndices);
        }

        /// <summary>
        /// Copies one text column into a new vector with one element per row of textAttribMatrix.
        /// The name is neither lower-cased nor checked against ColumnNames. Its position in the
        /// text field list is used as the matrix column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TextVector GetColumnTextAttribute_sec(string ColumnName)
        {
            TextVector ClmTxtAtr, ClmNumAtr, ClmKeyFig;
            bool found;
            int colInd;
            TextVector result;

            if (ColumnName == null) throw new Exception("GetColumnTextAttribute: имя колонки с текстовым атрибутом не задано.");
            GetFieldNames(out ClmTxtAtr, out ClmNumAtr, out ClmKeyFig);
            if (ClmTxtAtr.IsEmpty == true) throw new Exception("GetColumnTextAttribute: таблица данных не содержит текстовых атрибутов.");

            colInd = TextVector.FindElementInSet(ColumnName, ClmTxtAtr, out found);
            if (found == false) throw new Exception("GetColumnTextAttribute: имя колонки не найдено в таблице данных.");
            // The length follows the row count of textAttribMatrix.
            result = new TextVector(textAttribMatrix.nRows);

            for (int i = 0; i < textAttribMatrix.nRows; i++)
                result[i] = textAttribMatrix[i, colInd];
            return result;
        }

        /// <summary>
        /// Delegates only, so all checks and errors come from the internal method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextVector GetColumnTextAttribute(string ColumnName)
        {
            return GetColumnTextAttribute_sec(ColumnName);
        }

        /// <summary>
        /// Same as the text version, but for numAttribMatrix. The result is a new vector filled
        /// element by element from the chosen column.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal NumVector GetColumnNumericAttribute_sec(string ColumnName)
        {
            TextVector ClmTxtAtr, ClmNumAtr, ClmKeyFig;
            bool found;
            int colInd;
            NumVector result;

            if (ColumnName == null) throw new Exception("GetColumnNumericAttribute: имя колонки с числовым атрибутом не задано.");
            GetFieldNames(out ClmTxtAtr, out ClmNumAtr, out ClmKeyFig);
            if (ClmNumAtr.IsEmpty == true) throw new Exception("GetColumnNumericAttribute: таблица данных не содержит числовых атрибутов.");

            colInd = TextVector.FindElementInSet(ColumnName, ClmNumAtr, out found);
            if (found == false) throw new Exception("GetColumnNumericAttribute: имя колонки не найдено в таблице данных.");
            result = new NumVector(numAttribMatrix.nRows);

            for (int i = 0; i < numAttribMatrix.nRows; i++)
                result[i] = numAttribMatrix[i, colInd];
            return result;
        }

        /// <summary>
        /// Delegates only, so all checks and errors come from the internal method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NumVector GetColumnNumericAttribute(string ColumnName)
        {
            return GetColumnNumericAttribute_sec(ColumnName);
        }

        /// <summary>
        /// Same as the text version, but for keyFigMatrix. The name must match an entry of the
        /// key-figure field list exactly, since it is not lower-cased.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal KeyVector GetColumnKeyFigure_sec(string ColumnName)
        {
            TextVector ClmTxtAtr, ClmNumAtr, ClmKeyFig;
            bool found;
            int colInd;
            KeyVector result;

            if (ColumnName == null) throw new Exception("GetColumnKeyFigure: имя колонки с расчетным показателем не задано.");

            GetFieldNames(out ClmTxtAtr, out ClmNumAtr, out ClmKeyFig);
            if (ClmKeyFig.IsEmpty == true) throw new Exception("GetColumnKeyFigure: таблица данных не содержит рассчетных показателей.");

            colInd = TextVector.FindElementInSet(ColumnName, ClmKeyFig, out found);
            if (found == false) throw new Exception("GetColumnKeyFigure: имя колонки не найдено в таблице данных.");
            result = new KeyVector(keyFigMatrix.nRows);

            for (int i = 0; i < keyFigMatrix.nRows; i++)
                result[i] = keyFigMatrix[i, colInd];
            return result;
        }

        /// <summary>
        /// Delegates only, so all checks and errors come from the internal method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public KeyVector GetColumnKeyFigure(string ColumnName)
        {
            return GetColumnKeyFigure_sec(ColumnName);
        }


    }

}
