using System;
using System.Linq;

namespace NorviMex
{
	/// <summary>
	/// 	Represents a single row of a table with text attributes, numeric attributes and key figures.
	/// The types of attributes and key figures in the row are described by the associated TableFields object.
	/// note: use CreateTableRow, CreateDefaultTableRow, CreateEmptyTableRow or CloneTableRow for instantiating this class
	///(Ignoring this may result in some or all functions of this class not working.)
	/// </summary>
	public sealed partial class TableRow
	{
		// Names of the text attributes in this row.
		private TextVector textAttribNames;
		// Names of the numeric attributes in this row.
		private TextVector numAttribNames;
		// Names of the key figures in this row.
		private TextVector keyFigNames;
		// Values of text attributes for this particular row. The name of each text attribute is deduced from the text attribute vector.
		private TextVector textAttribVals;
		// Values of numeric attributes for this particular row. The name of each numeric attribute is deduced from the numeric attribute vector.
		private NumVector numAttribVals;
		// Values of key figures for this particular row. The name of each key figure is deduced from the key figure vector.
		private KeyVector keyFigVals;
		// Reference to a meta data object that describes the types of text attributes, numeric attributes and key figures used in all rows sharing the same meta data.
		private MetaData rowMetaData;

		/// <summary>
		/// Every vector starts empty, so no vector field is null. rowMetaData is not set here.
		/// </summary>
		internal TableRow()
		{
			this.textAttribNames = new TextVector();
			this.numAttribNames = new TextVector();
			this.keyFigNames = new TextVector();
			this.textAttribVals = new TextVector();
			this.numAttribVals = new NumVector();
			this.keyFigVals = new KeyVector();
			HelpCalcs.CheckLicense(true, false);
		}

		/// <summary>
		/// 	The values follow the order of the names in tfields; each value vector has as many elements as its group has names.
		/// </summary>
		internal TableRow(TableFields tfields, TextVector TextAttribValues, NumVector NumAttribValues, KeyVector KeyFigValues) : this()
		{
			if (tfields == null || tfields.metaData == null)
			{
				throw (new NullObjectException());
			}
			TextVector textVals = new TextVector(TextAttribValues);
			NumVector numVals = new NumVector(NumAttribValues);
			KeyVector keyVals = new KeyVector(KeyFigValues);
			if (textVals.nLength != tfields.TextAttributes.nLength || numVals.nLength != tfields.NumAttributes.nLength || keyVals.nLength != tfields.KeyFigures.nLength)
			{
				throw (new VectorLengthException());
			}
			this.textAttribNames = new TextVector(tfields.TextAttributes);
			this.numAttribNames = new TextVector(tfields.NumAttributes);
			this.keyFigNames = new TextVector(tfields.KeyFigures);
			this.textAttribVals = textVals;
			this.numAttribVals = numVals;
			this.keyFigVals = keyVals;
			this.rowMetaData = tfields.metaData;
		}

		/// <summary>
		/// 	A row with the fields of tfields and default values: empty text, 0 and 0.0.
		/// </summary>
		internal TableRow(TableFields tfields)
			: this(tfields, new TextVector(Enumerable.Repeat("", tfields.TextAttributes.nLength).ToArray()), new NumVector(tfields.NumAttributes.nLength), new KeyVector(tfields.KeyFigures.nLength))
		{
		}

		/// <summary>
		/// 	A copy of trow with its own vectors and the same meta data.
		/// </summary>
		internal TableRow(TableRow trow) : this()
		{
			if (trow == null)
			{
				throw (new NullObjectException());
			}
			this.textAttribNames = new TextVector(trow.textAttribNames);
			this.numAttribNames = new TextVector(trow.numAttribNames);
			this.keyFigNames = new TextVector(trow.keyFigNames);
			this.textAttribVals = new TextVector(trow.textAttribVals);
			this.numAttribVals = new NumVector(trow.numAttribVals);
			this.keyFigVals = new KeyVector(trow.keyFigVals);
			this.rowMetaData = trow.rowMetaData;
		}

		/// <summary>
		/// 	A row with no fields.
		/// </summary>
		internal TableRow(MetaData md) : this()
		{
			if (md == null)
			{
				throw (new NullObjectException());
			}
			this.rowMetaData = md;
		}

		/// <summary>
		/// 	The elements come in the order text attributes, integer attributes, date attributes, key figures.
		/// </summary>
		internal TableRow(TableFields tfields, params object[] RowElements) : this(tfields)
		{
			if (RowElements == null || RowElements.Length != this.FieldCount)
			{
				throw (new ImproperVectorLengthException());
			}
			TextVector numNames = tfields.NumAttributes;
			string[] names = TextVector.AppendVectors(new TextVector[] { tfields.TextAttributes,
				new TextVector(numNames.toArray.Where(x => this.rowMetaData.GetFieldType(x) == FieldType.IntegerAttribute).ToArray()),
				new TextVector(numNames.toArray.Where(x => this.rowMetaData.GetFieldType(x) == FieldType.DateAttribute).ToArray()),
				tfields.KeyFigures }).toArray;
			for (int i = 0; i < names.Length; i++)
			{
				this.SetFieldValue(names[i], RowElements[i]);
			}
		}

		/// <summary>
		/// 	Creates a Table Row with given table fields and field values
		/// </summary>
		/// <param name="tfields">field descriptors for the fields of this table</param>
		/// <param name="TextAttribValues">values of text attributes of this row</param>
		/// <param name="NumAttribValues">values of numeric attributes of this row</param>
		/// <param name="KeyFigValues">values of key figures of this row</param>
		/// <returns>A table row with the user-formulated field descriptors and field values</returns>
		public static TableRow CreateTableRow(TableFields tfields, TextVector TextAttribValues, NumVector NumAttribValues, KeyVector KeyFigValues)
		{
			return (new TableRow(tfields, TextAttribValues, NumAttribValues, KeyFigValues));
		}

		/// <summary>
		/// 	Creates a Table Row with given table fields, with default values for fields
		/// </summary>
		/// <param name="tfields">field descriptors for the fields of this table</param>
		/// <returns>A table row with the user-formulated field descriptors and default values in all fields</returns>
		public static TableRow CreateDefaultTableRow(TableFields tfields)
		{
			return (new TableRow(tfields));
		}

		/// <summary>
		/// 	Clone a table row
		/// </summary>
		/// <param name="trow">table row to be cloned</param>
		/// <returns>A table row that is a clone of the input table row</returns>
		public static TableRow CloneTableRow(TableRow trow)
		{
			return (new TableRow(trow));
		}

		/// <summary>
		/// 	Create Table Row with given table fields and element values for the row
		/// </summary>
		/// <param name="tfields">field descriptors for the fields of this table</param>
		/// <param name="RowElements">values of row fields provided as text attributes, followed by integer attributes, followed by date attributes, followed by key figures</param>
		/// <returns>A table row with field descriptors and element values as provided by the user</returns>
		/// <remarks>It assumes the order of row elements to be text attributes, followed by integer attributes, followed by date attributes, followed by key figures</remarks>
		public static TableRow CreateTableRowWithElements(TableFields tfields, params object[] RowElements)
		{
			return (new TableRow(tfields, RowElements));
		}

		/// <summary>
		/// 	Creates a Table Row with no fields in it
		/// </summary>
		/// <param name="md">meta data object associated with output table row</param>
		/// <returns>A table row with no fields in it</returns>
		public static TableRow CreateEmptyTableRow(MetaData md)
		{
			try
			{
				return (new TableRow(md));
			}
			catch (System.Exception excpn)
			{
				// Only the inner message is kept, appended without a separator. The original
				// exception is not attached.
				throw (new System.Exception("Error creating empty table row." + excpn.Message));
			}
		}

		/// <summary>
		/// 	Returns the number of fields in the table row
		/// </summary>
		public int FieldCount
		{
			get
			{
				// Text, numeric and key figure fields are counted together.
				if ((this == null) || (this.ColumnNames == null) || this.ColumnNames.IsEmpty)
				{
					return (0);
				}
				else
				{
					return (this.ColumnNames.nLength);
				}
			}
		}

		/// <summary>
		/// 	If this table row has no fields
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				if ((this == null) || (this.ColumnNames == null) || this.ColumnNames.IsEmpty)
				{
					return (true);
				}
				else
				{
					return (false);
				}
			}
		}

		/// <summary>
		/// 	Returns the names of all attributes and key figures in this row
		/// </summary>
		public TextVector ColumnNames
		{
			get
			{
				// A new vector is built on every access, holding text names, then numeric names,
				// then key figure names. This order defines the column indices used by the get and
				// set methods.
				return (TextVector.AppendVectors(new TextVector[] { this.TextAttributes, this.NumericAttributes, this.KeyFigures }));
			}
		}

		/// <summary>
		/// 	Returns the names of all text attributes in this row
		/// </summary>
		public TextVector TextAttributes
		{
			get
			{
				return (this.textAttribNames);
			}
		}

		/// <summary>
		/// 	Returns the names of all numeric attributes in this row
		/// </summary>
		public TextVector NumericAttributes
		{
			get
			{
				return (this.numAttribNames);
			}
		}

		/// <summary>
		/// 	Returns the names of all key figures in this row
		/// </summary>
		public TextVector KeyFigures
		{
			get
			{
				return (this.keyFigNames);
			}
		}

		/// <summary>
		/// 	Returns the values of all text attributes in this row
		/// </summary>
		public TextVector TextAttribValues
		{
			get
			{
				// The internal vector is returned, not a copy, so writing to it changes this row's
				// values. The other name and value properties behave the same way.
				return (this.textAttribVals);
			}
		}

		/// <summary>
		/// 	Returns the values of all numeric attributes in this row
		/// </summary>
		public NumVector NumAttribValues
		{
			get
			{
				return (this.numAttribVals);
			}
		}

		/// <summary>
		/// 	Returns the values of all key figures in this row
		/// </summary>
		public KeyVector KeyFigValues
		{
			get
			{
				return (this.keyFigVals);
			}
		}

		/// <summary>
		/// 	Returns the meta data object that describes the types of attributes and key figures in this row
		/// </summary>
		public MetaData metaData
		{
			get
			{
				return (this.rowMetaData);
			}
		}

		/// <summary>
		/// 	Returns the TableFields object describing all fields in this row along with their types
		/// </summary>
		public TableFields GetTableFields
		{
			get
			{
				TextVector textFields;
				TextVector numFields;
				TextVector keyFields;
				this.GetFieldNames(out textFields, out numFields, out keyFields);
				// A new TableFields is built on each access from the row's own name vectors and
				// meta data.
				return (new TableFields(textFields, numFields, keyFields, this.metaData));
			}
		}

		/// <returns>a string that has the names and values of all row fields</returns>
		public override string ToString()
		{
			if (this.IsEmpty)
			{
				return ("Empty Table Row");
			}
			string result = "";
			string[] names = this.ColumnNames.toArray;
			int i = 0;
			while (i < names.Length)
			{
				string name = names[i];
				// Every entry, including the last, is followed by ", ".
				result = result + name + " = " + this.GetFieldValue(name).ToString() + ", ";
				i++;
			}
			return (result);
		}

		/// <summary>
		/// 	Determines if this row and the input row are equal.
		/// </summary>
		/// <param name="trow2">Row to be compared to this row</param>
		/// <param name="KeyFigTolerance">Rows in which all corresponding fields are present with same values that are within the input tolerance, are regarded as equal</param>
		/// <param name="IgnoreFieldOrder">Ignore the order in which fields are present in this row. If you need to do an exact match, passthis input as false.</param>
		/// <returns>true, if this row and the input row are equal</returns>
		public bool IsEqual(TableRow trow2, double KeyFigTolerance = (1E-06), bool IgnoreFieldOrder = true)
		{
			if (this == trow2)
			{
				return (true);
			}
			if (trow2 == null)
			{
				return (false);
			}
			// Meta data is compared by reference. Rows with distinct meta data objects are unequal
			// even if those objects describe the same fields.
			if (this.metaData != trow2.metaData)
			{
				return (false);
			}
			// This is reached only after the meta data check, so two empty rows are equal only
			// when they share one meta data object.
			if (this.IsEmpty && trow2.IsEmpty)
			{
				return (true);
			}
			if (this.IsEmpty || trow2.IsEmpty)
			{
				return (false);
			}
			if (!this.IfIdenticalFields(trow2, IgnoreFieldOrder))
			{
				return (false);
			}
			// Values are read by name, so once the field check passes, field positions do not
			// affect the result.
			TextVector textFields = this.TextAttributes;
			int i = 0;
			while (i < textFields.nLength)
			{
				if (this.GetTextAttrib(textFields[i]) != trow2.GetTextAttrib(textFields[i]))
				{
					return (false);
				}
				i++;
			}
			TextVector numericAttributes = this.NumericAttributes;
			int j = 0;
			while (j < numericAttributes.nLength)
			{
				if (this.GetNumAttrib(numericAttributes[j]) != trow2.GetNumAttrib(numericAttributes[j]))
				{
					return (false);
				}
				j++;
			}
			TextVector keyFields = this.KeyFigures;
			int k = 0;
			while (k < keyFields.nLength)
			{
				// Text and numeric values must match exactly. Only key figures get the tolerance,
				// and a difference equal to it still counts as equal. Example: with 1E-06, the
				// values 2.0 and 2.0000005 differ by 5E-07 and are treated as equal.
				if (System.Math.Abs(this.GetKeyFigure(keyFields[k]) - trow2.GetKeyFigure(keyFields[k])) > KeyFigTolerance)
				{
					return (false);
				}
				k++;
			}
			return (true);
		}

		/// <summary>
		/// 	Clone a table row
		/// </summary>
		/// <returns>a table row with values in all fields identical to this table row</returns>
		public TableRow Clone()
		{
			try
			{
				return (new TableRow(this));
			}
			catch (System.Exception excpn)
			{
				throw (new System.Exception("Error cloning row." + excpn.Message));
			}
		}

		/// <returns>names of fields in this row, classified as text attributes, numeric attributes and key figures</returns>
		internal void GetFieldNames(out TextVector TextAttribFields, out TextVector NumAttribFields, out TextVector KeyFigFields)
		{
			// The row's own name vectors are handed out, so changing them changes this row.
			TextAttribFields = this.TextAttributes;
			NumAttribFields = this.NumericAttributes;
			KeyFigFields = this.KeyFigures;
		}

		/// <param name="trow">input table row</param>
		/// <returns>the names of fields in input row, classified as text attributes, numeric attributes and key figures</returns>
		public static void GetFieldNames(TableRow trow, out TextVector TextAttribFields, out TextVector NumAttribFields, out TextVector KeyFigFields)
		{
			trow.GetFieldNames(out TextAttribFields, out NumAttribFields, out KeyFigFields);
		}

		/// <summary>
		/// 	Checks if the input table row has the same field names as this table row
		/// </summary>
		/// <param name="trow2">input table row to be compared with this row</param>
		/// <param name="IgnoreFieldOrder">Ignore the order in which fields are present in this row</param>
		/// <returns>true, if both table rows have fields with the same names</returns>
		internal bool IfIdenticalFields(TableRow trow2, bool IgnoreFieldOrder = true)
		{
			try
			{
				if (this.IsEmpty && trow2.IsEmpty)
				{
					return (true);
				}
				// Differing total counts rule out a match before any section is compared.
				if (this.ColumnNames.nLength != trow2.ColumnNames.nLength)
				{
					return (false);
				}
				TextVector textFields;
				TextVector numFields;
				TextVector keyFields;
				this.GetFieldNames(out textFields, out numFields, out keyFields);
				TextVector textFields2;
				TextVector numFields2;
				TextVector keyFields2;
				trow2.GetFieldNames(out textFields2, out numFields2, out keyFields2);
				// Names are compared per section, so a name that is a text attribute in one row
				// and a key figure in the other does not match.
				if (Vector<string>.IsEqual(textFields, textFields2, IgnoreFieldOrder) && Vector<string>.IsEqual(numFields, numFields2, IgnoreFieldOrder) && Vector<string>.IsEqual(keyFields, keyFields2, IgnoreFieldOrder))
				{
					return (true);
				}
				return (false);
			}
			catch (System.Exception excpn)
			{
				throw (new System.Exception("Error verifying identical fields in table row." + excpn.Message));
			}
		}

		/// <param name="trow1">first row in the comparison</param>
		/// <param name="trow2">second row in the comparison</param>
		/// <param name="IgnoreFieldOrder">Ignore the order in which fields are present in these rows</param>
		/// <returns>true, if both table rows have fields with the same names</returns>
		public static bool IfIdenticalFields(TableRow trow1, TableRow trow2, bool IgnoreFieldOrder = true)
		{
			// trow1 is dereferenced, so a null first row throws NullReferenceException.
			return (trow1.IfIdenticalFields(trow2, IgnoreFieldOrder));
		}

		/// <summary>
		/// 	Tells whether this row and input row are exactly similar
		/// </summary>
		/// <param name="trow2">input table row to compare</param>
		/// <returns>true, if this row and input row are exactly similar</returns>
		internal bool IsEqualExact(TableRow trow2, bool IgnoreFieldOrder = true)
		{
			try
			{
				if (this == trow2)
				{
					return (true);
				}
				if (trow2 == null)
				{
					return (false);
				}
				if (this.metaData != trow2.metaData)
				{
					return (false);
				}
				if (this.IsEmpty && trow2.IsEmpty)
				{
					return (true);
				}
				if (this.IsEmpty || trow2.IsEmpty)
				{
					return (false);
				}
				if (this.ColumnNames.nLength != trow2.ColumnNames.nLength)
				{
					return (false);
				}
				if (!this.IfIdenticalFields(trow2, IgnoreFieldOrder))
				{
					return (false);
				}
				// At this point the names already match position by position, so the value vectors
				// are compared positionally. Key figures need exact equality here, with no
				// tolerance.
				if (!IgnoreFieldOrder)
				{
					if (Vector<string>.IsEqual(this.textAttribVals, trow2.textAttribVals, false) && Vector<int>.IsEqual(this.numAttribVals, trow2.numAttribVals, false) && Vector<double>.IsEqual(this.keyFigVals, trow2.keyFigVals, false))
					{
						return (true);
					}
					return (false);
				}
				TextVector textFields;
				TextVector textFields2;
				TextVector numFields;
				TextVector numFields2;
				TextVector keyFields;
				this.GetFieldNames(out textFields, out numFields, out keyFields);
				TextVector keyFields2;
				trow2.GetFieldNames(out textFields2, out numFields2, out keyFields2);
				NumVector textInd;
				NumVector numInd;
				NumVector keyInd;
				bool found;
				TextVector textVals2;
				// This puts trow2's values into this row's name order. Each index is the position
				// in trow2's names of the matching name in this row. An empty section has nothing
				// to reorder, so trow2's vector is used as it is.
				if (!textFields.IsEmpty)
				{
					Vector<string>.FindIndices(textFields, textFields2, out textInd, out found);
					textVals2 = TextVector.SelectElements(trow2.textAttribVals, textInd);
				}
				else
				{
					textVals2 = trow2.textAttribVals;
				}
				NumVector numVals2;
				if (!numFields.IsEmpty)
				{
					Vector<string>.FindIndices(numFields, numFields2, out numInd, out found);
					numVals2 = NumVector.SelectElements(trow2.numAttribVals, numInd);
				}
				else
				{
					numVals2 = trow2.numAttribVals;
				}
				KeyVector keyVals2;
				if (!keyFields.IsEmpty)
				{
					Vector<string>.FindIndices(keyFields, keyFields2, out keyInd, out found);
					keyVals2 = KeyVector.SelectElements(trow2.keyFigVals, keyInd);
				}
				else
				{
					keyVals2 = trow2.keyFigVals;
				}
				// Unlike IsEqual, key figures must be exactly equal.
				if (Vector<string>.IsEqual(this.textAttribVals, textVals2, false) && Vector<int>.IsEqual(this.numAttribVals, numVals2, false) && Vector<double>.IsEqual(this.keyFigVals, keyVals2, false))
				{
					return (true);
				}
				return (false);
			}
			catch (System.Exception excpn)
			{
				throw (new System.Exception("Error in exact match of table row." + excpn.Message));
			}
		}

		/// <param name="trow1">first row in the comparison</param>
		/// <param name="trow2">second row in the comparison</param>
		/// <returns>true, if trow1 and trow2 are exactly similar</returns>
		public static bool IsEqualExact(TableRow trow1, TableRow trow2, bool IgnoreFieldOrder = true)
		{
			// Two null rows count as exactly equal.
			if (trow1 == null && trow2 == null)
			{
				return (true);
			}
			if (trow1 == null || trow2 == null)
			{
				return (false);
			}
			return (trow1.IsEqualExact(trow2, IgnoreFieldOrder));
		}

		/// <param name="FieldName">name of the attribute/key figure field to retrieve</param>
		/// <returns>value of the input attribute/key figure in this table row</returns>
		public object GetFieldValue(string FieldName)
		{
			object value;
			FieldType fieldType;
			if (FieldName == null || FieldName == "")
			{
				throw (new System.Exception("Empty field name provided."));
			}
			if (this.IsEmpty)
			{
				throw (new System.Exception("Error occurred in attempt to access a field of a blank table row. Please check your code."));
			}
			// All later lookups receive the lowered name.
			FieldName = FieldName.ToLower();
			if (!this.GetTableFields.IfFieldExists(FieldName))
			{
				throw (new System.Exception("Field of name " + FieldName + " does not exist in the specified table row."));
			}
			value = null;
			fieldType = this.metaData.GetFieldType(FieldName);
			switch (fieldType)
			{
				case FieldType.TextAttribute:
					value = TableRow.GetTextAttributeValue(this, FieldName);
					break;
				// Integer and date attributes share the numeric value vector, so both come back as
				// a boxed int.
				case FieldType.IntegerAttribute:
				case FieldType.DateAttribute:
					value = TableRow.GetNumAttributeValue(this, FieldName);
					break;
				case FieldType.KeyFigure:
					value = TableRow.GetKeyFigureValue(this, FieldName);
					break;
			}
			// The switch has no default branch, so a field type not listed there returns null.
			return (value);
		}

		/// <param name="trow">input table row</param>
		/// <param name="FieldName">name of the attribute/key figure field to retrieve</param>
		/// <returns>value of the input attribute/key figure in this table row</returns>
		public static object GetFieldValue(TableRow trow, string FieldName)
		{
			// A null row is reported with the blank row message rather than a
			// NullReferenceException.
			if (trow == null || trow.IsEmpty)
			{
				throw (new System.Exception("Error occurred in attempt to access a field of a blank table row. Please check your code."));
			}
			return (trow.GetFieldValue(FieldName));
		}

		/// <param name="FieldName">name of the attribute/key figure field to set</param>
		/// <param name="FieldValue">value of the input attribute/key figure in this table row</param>
		internal void SetFieldValue(string FieldName, object FieldValue)
		{
			if (FieldName == null || FieldName == "")
			{
				throw (new System.Exception("Empty field name provided."));
			}
			if (this.IsEmpty)
			{
				throw (new System.Exception("Error occurred in attempt to access a field of a blank table row. Please check your code."));
			}
			FieldName = FieldName.ToLower();
			if (!this.GetTableFields.IfFieldExists(FieldName))
			{
				throw (new System.Exception("Field of name " + FieldName + " does not exist in the specified table row."));
			}
			FieldType fieldType = this.metaData.GetFieldType(FieldName);
			FieldType fieldType2 = fieldType;
			// FieldValue is dereferenced through GetType, so a null value throws
			// NullReferenceException for every listed field type.
			switch (fieldType2)
			{
				// Field types not listed below are ignored and raise no error.
				default:
					return;
				case FieldType.TextAttribute:
					// The runtime type must match exactly and no conversion is done. For example,
					// a key figure given as the int 5 instead of 5.0 throws.
					if (FieldValue.GetType() == typeof(string))
					{
						this.SetTextAttrib(FieldName, (string)FieldValue);
						return;
					}
					throw (new System.Exception("Value for " + FieldName + " text attribute must be of string type."));
				case FieldType.IntegerAttribute:
				case FieldType.DateAttribute:
					if (FieldValue.GetType() == typeof(int))
					{
						this.SetNumAttrib(FieldName, (int)FieldValue);
						return;
					}
					throw (new System.Exception("Value for " + FieldName + " numeric attribute must be of integer type."));
				case FieldType.KeyFigure:
					if (FieldValue.GetType() == typeof(double))
					{
						this.SetKeyFigure(FieldName, (double)FieldValue);
						return;
					}
					throw (new System.Exception("Value for " + FieldName + " key figure must be of integer type."));
			}
		}

		/// <param name="trow">input table row</param>
		/// <param name="FieldName">name of the attribute/key figure field to set</param>
		/// <param name="FieldValue">value of the input attribute/key figure in this table row</param>
		public static void SetFieldValue(TableRow trow, string FieldName, object FieldValue)
		{
			// A null row is reported with the blank row message rather than a
			// NullReferenceException.
			if (trow == null || trow.IsEmpty)
			{
				throw (new System.Exception("Error occurred in attempt to access a field of a blank table row. Please check your code."));
			}
			trow.SetFieldValue(FieldName, FieldValue);
		}

		/// <param name="TextAttribName">name of the text attribute whose value we want</param>
		/// <returns>value of the input text attribute in this table row</returns>
		internal string GetTextAttrib(string TextAttribName)
		{
			bool found;
			// ColumnNames is rebuilt on each access, so every read or write by name joins all
			// three name vectors before searching.
			int pos = Vector<string>.FindElementInSet(TextAttribName, this.ColumnNames, out found);
			if (!found)
			{
				throw (new FieldNotFoundInTable());
			}
			// Text attributes come first in ColumnNames, so the column index is used directly. A
			// numeric or key figure name gives an index past the text values and throws.
			if (pos > this.textAttribVals.nLength - 1)
			{
				throw (new System.Exception("Error in function FindTextAttributeValue"));
			}
			return (this.textAttribVals[pos]);
		}

		/// <param name="trow">input table row</param>
		/// <param name="TextAttribName">name of the text attribute whose value we want</param>
		/// <returns>the value of the input text attribute in this table row</returns>
		public static string GetTextAttributeValue(TableRow trow, string TextAttribName)
		{
			return (trow.GetTextAttrib(TextAttribName));
		}

		/// <summary>
		/// 	Sets the value of input text attribute to input value
		/// </summary>
		/// <param name="TextAttribName">name of the text attribute whose value we want to set</param>
		/// <param name="Val">value that we want to set in this table row</param>
		internal void SetTextAttrib(string TextAttribName, string Val)
		{
			bool found;
			int pos = Vector<string>.FindElementInSet(TextAttribName, this.ColumnNames, out found);
			if (!found)
			{
				throw (new FieldNotFoundInTable());
			}
			if (pos > this.textAttribVals.nLength - 1)
			{
				throw (new System.Exception("Error in function FindTextAttributeValue"));
			}
			this.textAttribVals[pos] = Val;
		}

		/// <summary>
		/// 	Sets the value of input text attribute to input value
		/// </summary>
		/// <param name="trow">input table row</param>
		/// <param name="TextAttribName">name of the text attribute whose value we want to set</param>
		/// <param name="Val">value that we want to set in this table row</param>
		public static void SetTextAttributeValue(TableRow trow, string TextAttribName, string Val)
		{
			trow.SetTextAttrib(TextAttribName, Val);
		}

		/// <param name="NumAtribName">name of the numeric attribute whose value we want</param>
		/// <returns>
		/// 	value of the input numeric attribute in this table row
		/// </returns>
		internal int GetNumAttrib(string NumAtribName)
		{
			bool found;
			int pos = Vector<string>.FindElementInSet(NumAtribName, this.ColumnNames, out found);
			if (!found)
			{
				throw (new FieldNotFoundInTable());
			}
			// The bounds come from the value vectors, so this relies on each value vector being as
			// long as its name vector. A name found in the text or key figure section falls
			// outside the range and throws here rather than reading a wrong slot.
			if (((pos < this.textAttribVals.nLength)) || (pos > this.textAttribVals.nLength + this.numAttribVals.nLength - 1))
			{
				throw (new System.Exception("Error in function FindNumAttributeValue"));
			}
			// ColumnNames lists text names first, then numeric names, then key figure names, so a
			// numeric field's column index is shifted down by the text count. Example: with 2 text
			// and 3 numeric attributes, column index 3 is numAttribVals[1].
			return (this.numAttribVals[pos - this.textAttribVals.nLength]);
		}

		/// <param name="trow">input table row</param>
		/// <param name="NumAtribName">name of the numeric attribute whose value we want</param>
		/// <returns>
		/// 	value of the input numeric attribute in this table row
		/// </returns>
		public static int GetNumAttributeValue(TableRow trow, string NumAtribName)
		{
			return (trow.GetNumAttrib(NumAtribName));
		}

		/// <param name="NumAtribName">name of the numeric attribute whose value we want to set</param>
		/// <param name="Val">value that we want to set in this table row</param>
		internal void SetNumAttrib(string NumAtribName, int Val)
		{
			bool found;
			int pos = Vector<string>.FindElementInSet(NumAtribName, this.ColumnNames, out found);
			if (!found)
			{
				throw (new FieldNotFoundInTable());
			}
			// Same section check as GetNumAttrib, so only a numeric attribute name can be written
			// here.
			if ((pos < this.textAttribVals.nLength) || (pos > this.textAttribVals.nLength + this.numAttribVals.nLength - 1))
			{
				throw (new System.Exception("Error in function FindNumAttributeValue"));
			}
			this.numAttribVals[pos - this.textAttribVals.nLength] = Val;
		}

		/// <param name="trow">input table row</param>
		/// <param name="NumAtribName">name of the numeric attribute whose value we want to set</param>
		/// <param name="Val">value that we want to set in this table row</param>
		public static void SetNumAttributeValue(TableRow trow, string NumAtribName, int Val)
		{
			trow.SetNumAttrib(NumAtribName, Val);
		}

		/// <param name="KeyFigName">name of key figure whose value we need</param>
		/// <returns>value of the input key figure in this table row</returns>
		internal double GetKeyFigure(string KeyFigName)
		{
			bool found;
			int pos = Vector<string>.FindElementInSet(KeyFigName, this.ColumnNames, out found);
			if (!found)
			{
				throw (new FieldNotFoundInTable());
			}
			// A text or numeric name passed here falls below the lower bound and throws.
			if (pos < this.textAttribVals.nLength + this.numAttribVals.nLength || pos > this.textAttribVals.nLength + this.numAttribVals.nLength + this.keyFigVals.nLength - 1)
			{
				throw (new System.Exception("Error in function FindKeyFigureValue"));
			}
			// Example: with 2 text, 3 numeric and 1 key figure, the key figure has column index 5
			// and is read from keyFigVals[5 - (2 + 3)] = keyFigVals[0].
			return (this.keyFigVals[pos - (this.textAttribVals.nLength + this.numAttribVals.nLength)]);
		}

		/// <param name="trow">input table row</param>
		/// <param name="KeyFigName">name of key figure whose value we need</param>
		/// <returns>value of the input key figure in this table row</returns>
		public static double GetKeyFigureValue(TableRow trow, string KeyFigName)
		{
			return (trow.GetKeyFigure(KeyFigName));
		}

		/// <param name="KeyFigName">name of key figure whose value we need to set</param>
		/// <param name="Val">value that we want to set in this table row</param>
		internal void SetKeyFigure(string KeyFigName, double Val)
		{
			bool found;
			int pos = Vector<string>.FindElementInSet(KeyFigName, this.ColumnNames, out found);
			if (!found)
			{
				throw (new FieldNotFoundInTable());
			}
			// Same section check as GetKeyFigure, so only a key figure name can be written here.
			if (pos < this.textAttribVals.nLength + this.numAttribVals.nLength || pos > this.textAttribVals.nLength + this.numAttribVals.nLength + this.keyFigVals.nLength - 1)
			{
				throw (new System.Exception("Error in function FindKeyFigureValue"));
			}
			this.keyFigVals[pos - (this.textAttribVals.nLength + this.numAttribVals.nLength)] = Val;
		}

		/// <param name="trow">input table row</param>
		/// <param name="KeyFigName">name of key figure whose value we need to set</param>
		/// <param name="Val">value that we want to set in this table row</param>
		public static void SetKeyFigureValue(TableRow trow, string KeyFigName, double Val)
		{
			trow.SetKeyFigure(KeyFigName, Val);
		}

		/// <param name="tfields">new order in which to reorder fields of this row</param>
		/// <returns>table row with reordered fields based on input table fields.</returns>
		internal TableRow ReOrderRowFields(TableFields tfields)
		{
			try
			{
				// The first check requires the same names regardless of order. The second check,
				// with order, leads to a plain copy.
				if (!this.GetTableFields.IsEqual(tfields, true))
				{
					throw (new System.Exception("The specified set of fields does not match with the fields in the table row."));
				}
				if (this.GetTableFields.IsEqual(tfields, false))
				{
					// A new row is returned even when no reordering is needed, so the caller never
					// receives this instance.
					return (new TableRow(this));
				}
				NumVector textInd = null;
				NumVector numInd = null;
				NumVector keyInd = null;
				bool found;
				TextVector textVals = new TextVector();
				NumVector numVals = new NumVector();
				KeyVector keyVals = new KeyVector();
				// Each index is the position in this row of the name that tfields puts at that
				// place, so selecting with them gives values in tfields' order. Example: this
				// row's text names [a, b, c] and tfields [c, a, b] give indices [2, 0, 1]. A
				// section that is empty in tfields keeps its new empty vector.
				if (!tfields.TextAttributes.IsEmpty)
				{
					Vector<string>.FindIndices(tfields.TextAttributes, this.GetTableFields.TextAttributes, out textInd, out found);
					textVals = TextVector.SelectElements(this.textAttribVals, textInd);
				}
				if (!tfields.NumAttributes.IsEmpty)
				{
					Vector<string>.FindIndices(tfields.NumAttributes, this.GetTableFields.NumAttributes, out numInd, out found);
					numVals = NumVector.SelectElements(this.numAttribVals, numInd);
				}
				if (!tfields.KeyFigures.IsEmpty)
				{
					Vector<string>.FindIndices(tfields.KeyFigures, this.GetTableFields.KeyFigures, out keyInd, out found);
					keyVals = KeyVector.SelectElements(this.keyFigVals, keyInd);
				}
				return (new TableRow(tfields, textVals, numVals, keyVals));
			}
			catch (System.Exception excpn)
			{
				throw (new System.Exception("Error reordering fields in table row." + excpn.Message));
			}
		}

		/// <summary>
		/// 	Appends the input rows horizontally in the order specified
		/// </summary>
		/// <param name="row1">first row to append</param>
		/// <param name="row2">second row to append</param>
		/// <returns>a row created by appending the two input rows horizontally</returns>
		internal static TableRow AppendRowsHorizontally_sec(TableRow row1, TableRow row2)
		{
			try
			{
				if (row1 == null || row2 == null)
				{
					throw (new System.Exception("One or both of the input rows to be appended is null."));
				}
				// Both rows must share one meta data object, which the joined row also uses.
				if (row1.metaData != row2.metaData)
				{
					throw (new System.Exception("The two rows being appended have different meta data."));
				}
				// When one side has no fields, the other row itself is returned, not a copy.
				// Changes to the result then also change that input.
				if (row1.ColumnNames.IsEmpty)
				{
					return (row2);
				}
				if (row2.ColumnNames.IsEmpty)
				{
					return (row1);
				}
				// Rejecting any shared name keeps every name in the joined row unique.
				if (!TextVector.Intersection(row1.ColumnNames, row2.ColumnNames).IsEmpty)
				{
					throw (new System.Exception("The two input rows have one or more fields with the same name."));
				}
				// Fields are joined section by section, not row after row. Example: row1 [t1, k1]
				// and row2 [t2, k2] give [t1, t2, k1, k2]. The value vectors are joined the same
				// way, so names and values stay aligned.
				TextVector textFields = TextVector.Append(row1.TextAttributes, row2.TextAttributes);
				TextVector numFields = TextVector.Append(row1.NumericAttributes, row2.NumericAttributes);
				TextVector keyFields = TextVector.Append(row1.KeyFigures, row2.KeyFigures);
				TableFields tfields = new TableFields(textFields, numFields, keyFields, row1.metaData);
				return (new TableRow(tfields, TextVector.Append(row1.TextAttribValues, row2.TextAttribValues), NumVector.Append(row1.NumAttribValues, row2.NumAttribValues), KeyVector.Append(row1.KeyFigValues, row2.KeyFigValues)));
			}
			catch (System.Exception excpn)
			{
				throw (new System.Exception("Error appending rows horizontally." + excpn.Message));
			}
		}

		/// <summary>
		/// 	Appends the input rows horizontally in the order specified
		/// </summary>
		/// <param name="row1">first row to append</param>
		/// <param name="row2">second row to append</param>
		/// <returns>a row created by appending the two input rows horizontally</returns>
		public static TableRow AppendRowsHorizontally(TableRow row1, TableRow row2)
		{
			return (TableRow.AppendRowsHorizontally_sec(row1, row2));
		}
	}
}
