/*
 * Combines, reshapes, sorts, edits and splits MatrixTable objects. Each table keeps its columns in
 * three separately stored matrices: text attributes, int-valued integer/date attributes and double
 * key figures, with a field-name list per kind. Builders such as AppendRows, AppendColumns,
 * ReOrderColumns and UniqueAttributeRows work kind by kind: they map field names to column indices
 * and then assemble a new MatrixTable from the three matrices. The in-place editors check names
 * and field types against the shared metaData before writing. Subtable splitting groups rows
 * through UniqueAttributeRows, and aggregation builds on that split.
 */
using System;
using System.Collections.Generic;

using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;


namespace NorviMex
{


	/* A MatrixTable object is a NOT-EMPTY table with
		N(=RowCount) rows and M columns.
		The columns have Text, or Numeric, or double value depending on their attribute type.
		Variables of attribute type can form a Text/Numeric table, while the other columns form a 
		double matrix. The MatrixTable object manages all these tables and provides manipulation functions. */

	

	public sealed partial class MatrixTable {


		/* Append rows */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixTable AppendRows(MatrixTable Tbl2) {
			// special cases
			try {
				// An empty side yields a new MatrixTable built from the other table, so the checks
				// below only run when both tables hold rows.
				if (IsEmpty) return new MatrixTable(Tbl2);
				if (Tbl2.IsEmpty) return new MatrixTable(this);
				// Rows can only be stacked when both tables share metaData and IfIdenticalFields
				// holds; otherwise a resource-text exception is thrown, which the catch below
				// wraps again.
				if(metaData != Tbl2.metaData)
					throw new Exception(HelpCalcs_Resources.Get("stidAppendRows"));
				if (!IfIdenticalFields(Tbl2, true))
					throw new Exception(HelpCalcs_Resources.Get("stidAppendRows_1"));


				TextVector Tbl1_TextFields;
				TextVector Tbl2_TextFields;
				TextVector Tbl1_NumFields;
				TextVector Tbl2_NumFields;

				TextVector Tbl1_KeyFigF;
				TextVector Tbl2_KeyFigF;

				// Get field names of the two tables
				GetFieldNames(out Tbl1_TextFields, out Tbl1_NumFields, out Tbl1_KeyFigF);
				Tbl2.GetFieldNames(out Tbl2_TextFields, out Tbl2_NumFields, out Tbl2_KeyFigF);

				// Determine column indices belonging to same KeyAttributes in the two tables
				NumVector Tbl2TextAttribIndices, Tbl2NumAttribIndices, Tbl2KeyFigIndices;
				bool Tbl2_sameOrder;
				TextMatrix NewTextMatrix = new TextMatrix();
				NumMatrix NewNumMatrix = new NumMatrix();
				KeyMatrix NewKeyMatrix = new KeyMatrix();
				// Each kind is handled separately, and a kind with no fields in this table keeps
				// the empty matrix created above. FindIndices gives, for each of this table's
				// field names, its column position in Tbl2. SelectColumns then brings Tbl2's
				// columns into this table's order before the vertical append; e.g. this [a,b] and
				// Tbl2 [b,a] give indices [1,0].
				if(!Tbl1_TextFields.IsEmpty) {
					Vector<string>.FindIndices(Tbl1_TextFields, Tbl2_TextFields, out Tbl2TextAttribIndices, out Tbl2_sameOrder);
					NewTextMatrix = new TextMatrix(Matrix<string>.Append(textAttribMatrix, TextMatrix.SelectColumns(Tbl2.textAttribMatrix, Tbl2TextAttribIndices), MatrixAlignment.nVertical).toArray);
				}
				if(!Tbl1_NumFields.IsEmpty) {
					Vector<string>.FindIndices(Tbl1_NumFields, Tbl2_NumFields, out Tbl2NumAttribIndices, out Tbl2_sameOrder);
					NewNumMatrix = new NumMatrix(Matrix<int>.Append(numAttribMatrix, NumMatrix.SelectColumns(Tbl2.numAttribMatrix, Tbl2NumAttribIndices), MatrixAlignment.nVertical).toArray);
				}
				if(!Tbl1_KeyFigF.IsEmpty) {
					Vector<string>.FindIndices(Tbl1_KeyFigF, Tbl2_KeyFigF, out Tbl2KeyFigIndices, out Tbl2_sameOrder);
					NewKeyMatrix = new KeyMatrix(Matrix<double>.Append(keyFigMatrix, KeyMatrix.SelectColumns(Tbl2.keyFigMatrix, Tbl2KeyFigIndices), MatrixAlignment.nVertical).toArray);
				}
				// The result reuses this table's tableFields, because Tbl2's columns were brought
				// into this table's order.
				return new MatrixTable(tableFields, NewTextMatrix, NewNumMatrix, NewKeyMatrix);

			}  catch (Exception e) {
				// Every failure above ends here, including the resource-text exceptions thrown in
				// this method, and is rethrown as a plain Exception whose message sits between two
				// resource texts; the caught exception is not attached as inner exception.
				throw new Exception(HelpCalcs_Resources.Get("stidAppendRows_2") + e.Message + HelpCalcs_Resources.Get("stidAppendRows_3"));
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable AppendRowsToTable(MatrixTable Tbl1, MatrixTable Tbl2) {
			return Tbl1.AppendRows(Tbl2);
		}



		/* Append columns */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixTable AppendColumns(MatrixTable Tbl2) {
			try {
			// Unlike AppendRows, an empty side returns the other table instance itself, not a new
			// table.
			if (IsEmpty) return Tbl2;
			if (Tbl2.IsEmpty) return this;
			// Side-by-side joining needs equal row counts and shared metaData.
			if (RowCount != Tbl2.RowCount) 
				throw new Exception(HelpCalcs_Resources.Get("stidAppendColumns"));
			if(metaData != Tbl2.metaData)
				throw new Exception(HelpCalcs_Resources.Get("stidAppendColumns_1"));
			TextVector Tbl1_TextFields;
			TextVector Tbl1_NumFields;
			TextVector Tbl1_KeyFigF;

			TextVector Tbl2_TextFields;
			TextVector Tbl2_NumFields;
			TextVector Tbl2_KeyFigF;

			// Get field names of the two tables
			GetFieldNames(out Tbl1_TextFields, out Tbl1_NumFields, out Tbl1_KeyFigF);
			Tbl2.GetFieldNames(out Tbl2_TextFields, out Tbl2_NumFields, out Tbl2_KeyFigF);
			// Within each kind a field name may belong to only one of the two tables; a shared
			// name throws CommonTableColumns, which the catch below turns into a plain Exception.
			if (!TextVector.Intersection(Tbl1_TextFields,Tbl2_TextFields).IsEmpty
				|| !TextVector.Intersection(Tbl1_NumFields,Tbl2_NumFields).IsEmpty
				|| ! TextVector.Intersection(Tbl1_KeyFigF,Tbl2_KeyFigF).IsEmpty)
				throw new CommonTableColumns();

			// define output structure
			TextVector OutTextAttribs = TextVector.Append(Tbl1_TextFields,Tbl2_TextFields); 
			// Output names list this table's fields first, then Tbl2's, per kind; e.g. text [a]
			// and [c] give [a,c]. The horizontal appends below put the columns in the same order,
			// which keeps names and matrix columns aligned.
			TextVector OutNumAttribs = TextVector.Append(Tbl1_NumFields, Tbl2_NumFields);
			TextVector OutKeyFigs = TextVector.Append(Tbl1_KeyFigF, Tbl2_KeyFigF);

			TextMatrix NewTextMatrix = new TextMatrix(Matrix<string>.Append(textAttribMatrix, Tbl2.textAttribMatrix, MatrixAlignment.nHorizontal).toArray);
			NumMatrix NewNumMatrix = new NumMatrix(Matrix<int>.Append(numAttribMatrix, Tbl2.numAttribMatrix, MatrixAlignment.nHorizontal).toArray);
			KeyMatrix NewKeyMatrix = new KeyMatrix(Matrix<double>.Append(keyFigMatrix, Tbl2.keyFigMatrix, MatrixAlignment.nHorizontal).toArray);

				// The new TableFields combine the appended name lists with this table's metaData.
				TableFields newfields = new TableFields(OutTextAttribs, OutNumAttribs, OutKeyFigs, metaData);
			return new MatrixTable(newfields, NewTextMatrix, NewNumMatrix, NewKeyMatrix); 
			} catch (Exception e) {
				throw new Exception(HelpCalcs_Resources.Get("stidAppendColumns_2") + e.Message + HelpCalcs_Resources.Get("stidAppendColumns_3"));
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable AppendColumnsToTable(MatrixTable Tbl1, MatrixTable Tbl2) {
			return Tbl1.AppendColumns(Tbl2);
		}



		/* ReOrderColumns 
			Returns new Table with different column arrangement than the original Table. */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixTable ReOrderColumns(TableFields tfields) {
			try {
			// tfields must pass IsEqual with true against the current fields. When IsEqual with
			// false also holds, a new table is built from this one without selecting columns.
			if (!tableFields.IsEqual(tfields,true)) throw new Exception(HelpCalcs_Resources.Get("stidReOrderColumns"));
			if (tableFields.IsEqual(tfields, false)) return new MatrixTable(this);
			NumVector TextAttribIndices;
			NumVector NumAttribIndices;
			NumVector KeyFigIndices;
			bool tmp;
			TextMatrix NewTextMatrix = new TextMatrix();
			NumMatrix NewNumMatrix = new NumMatrix();
			KeyMatrix NewKeyMatrix = new KeyMatrix();
			// these calls do not fail since tfields are found through one of the two theoretical branches above;
			// a kind with no fields keeps an empty matrix, as in AppendRows
			if (!tfields.TextAttributes.IsEmpty) {
				// FindIndices gives each requested name's position in the current fields, so
				// SelectColumns returns the columns in tfields order; e.g. current [a,b,c] and
				// requested [c,a,b] give [2,0,1].
				Vector<string>.FindIndices(tfields.TextAttributes, tableFields.TextAttributes, out TextAttribIndices, out tmp);
				NewTextMatrix = TextMatrix.SelectColumns(textAttribMatrix, TextAttribIndices);
			}
			if (!tfields.NumAttributes.IsEmpty) {
				Vector<string>.FindIndices(tfields.NumAttributes, tableFields.NumAttributes, out NumAttribIndices, out tmp);
				NewNumMatrix = NumMatrix.SelectColumns(numAttribMatrix, NumAttribIndices);
			}
			if (!tfields.KeyFigures.IsEmpty) {
				Vector<string>.FindIndices(tfields.KeyFigures, tableFields.KeyFigures, out KeyFigIndices, out tmp);
				NewKeyMatrix = KeyMatrix.SelectColumns(keyFigMatrix, KeyFigIndices);
			}

			// tfields becomes the result's field list, matching the reordered matrices.
			return new MatrixTable(tfields, NewTextMatrix, NewNumMatrix, NewKeyMatrix);

			} catch (Exception e) {
				throw new Exception(HelpCalcs_Resources.Get("stidReOrderColumns_1") + e.Message + HelpCalcs_Resources.Get("stidReOrderColumns_2"));
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable ReOrderColumns(MatrixTable Tbl, TableFields tfields) {
			return Tbl.ReOrderColumns(tfields);
		}
	
	
	
	

		/* This function returns all unique rows of the table, where only the attribute columns are considered */



		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable UniqueAttributeRows(out NumVector RowInd1, out NumVector RowIndU) {
			try {
			// Both outputs are set before any return, so every path assigns them; an empty table
			// gives an empty result with empty index vectors.
			RowInd1 = new NumVector();
			RowIndU = new NumVector();
			if (IsEmpty) return new MatrixTable();
			// A table with only key-figure columns has one attribute row, the empty one: it yields
			// an empty table, every row in group 0, and the unique row 0.
			if (textAttribMatrix.IsEmpty && numAttribMatrix.IsEmpty) {
				// new int[...] is zero-filled, so RowInd1 puts every row in group 0, and RowIndU
				// is [0], or empty when RowCount is 0.
				RowInd1 = new NumVector(new int[RowCount]);
				RowIndU = new NumVector(new int[Math.Min(RowCount, 1)]);
				return new MatrixTable();
			}
			TextVector Tbl_TextFields;
			TextVector Tbl_NumFields;
			TextVector Tbl_KeyFigF;
			// Get field names of the table
			GetFieldNames(out Tbl_TextFields, out Tbl_NumFields, out Tbl_KeyFigF);
			// tf lists text fields before numeric ones, the same order the combined matrix below
			// uses, so Partition returns columns that match the compared data.
			TextVector tf = TextVector.Append(Tbl_TextFields, Tbl_NumFields);
			// Write text and num columns into a single text matrix
			TextMatrix outoutMatrix;
			// A single row is already unique: both index vectors are [0], and only the attribute
			// columns are kept.
			if (RowCount == 1) {
				RowInd1 = new NumVector(new int[] { 0 });
				RowIndU = new NumVector(new int[] { 0 });
				return this.SelectColumns(tf);
			}
			else if (textAttribMatrix.IsEmpty) outoutMatrix = NumMatrix.NumbersToStringDigits(numAttribMatrix, 0);
			else if (numAttribMatrix.IsEmpty) outoutMatrix = textAttribMatrix;
			else outoutMatrix = new TextMatrix(Matrix<string>.Append(textAttribMatrix, NumMatrix.NumbersToStringDigits(numAttribMatrix, 0), MatrixAlignment.nHorizontal).toArray);

			// Numeric values become digit strings through NumbersToStringDigits with 0, so text
			// and numeric columns are compared together as one text row. UniqueRows then fills
			// RowInd1 with a group number per input row and RowIndU with one row index per group;
			// e.g. rows (x,1),(y,2),(x,1) form two groups, and rows 0 and 2 share a group number.
			TextMatrix uts;
			TextMatrix.UniqueRows(outoutMatrix, out uts, out RowInd1, out RowIndU);
			// return only the columns that are included in tfields
			return Partition(tf, RowIndU);
			} catch (Exception e) {
				throw new Exception(HelpCalcs_Resources.Get("stidUniqueAttributeRows") + e.Message + HelpCalcs_Resources.Get("stidUniqueAttributeRows_1"));
			}
		}
		// static forward function
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable UniqueAttributeRows(MatrixTable Tbl, out NumVector RowInd1, out NumVector RowIndU) {
			return Tbl.UniqueAttributeRows(out RowInd1, out RowIndU);
		}




		/* Table Sorting function
		 * Sorts a table with respect to attribute names in sorting direction  */
		/// <summary>
		/// Sorts the table en block using the columns in the given order
		/// </summary>
		/// <param name="SortStr">Sort expression; if empty, all attribute columns are used in their order.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixTable SortRows(string SortStr = null) {
			// The semaphore is taken before the try, so the finally only releases what was
			// acquired, including when sorting fails.
			string methodName = MethodBase.GetCurrentMethod().Name;
			HelpCalcs.Wait_SemaTableFunc(methodName);
			try {

				MatrixTable Tbl = this;

				string s;

				TextVector names_of_attrs;
				// Without a sort expression, every text and numeric attribute column is used, text
				// first, joined with commas; e.g. text [region] and numeric [year] give
				// "region,year". Key figures are not part of this default key.
				if (SortStr == null || SortStr == "") {
					names_of_attrs = TextVector.Append(Tbl.TextAttributeFields, Tbl.NumAttributeFields);
					s = string.Join(",", names_of_attrs.toArray);
				} else {
					s = SortStr;
				}

				// Sorting goes through a DataTable: export, FQ_Sort with the expression, then
				// conversion back with the same metaData, so the result is a new MatrixTable.
				DataTable OldDataTable = Export_To_DataTable(Tbl);

				DataTable NewDataTable = OldDataTable.FQ_Sort(s);

				return NewDataTable.FQ_ConvertToMatrixTable(Tbl.metaData, "", 0, 0);

			} catch (Exception e)
			{
				throw new Exception(HelpCalcs_Resources.Get("stidSortRows") + e.Message);
			}
			finally
			{
				HelpCalcs.Release_SemaTableFunc(methodName);
			}
		}

		// static forward function
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable SortRows(MatrixTable Tbl, string SortStr = null) {
			return Tbl.SortRows(SortStr);
		}





		/* This function assigns a specific value to a field for rows defined by RowIndices */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignValueToField<T>(string FieldName, T FieldValue, NumVector RowIndices)
		{
			// When FQ_TEST_MODE.VALID is set, the method returns without assigning anything.
			if (FQ_TEST_MODE.VALID) return;
			try
			{
				MetaData meta = this.metaData;
				if (FieldName == null || FieldName == "")
					throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField"));
				// The branch is chosen by the runtime type of FieldValue: double needs a KeyFigure
				// field, int a DateAttribute or IntegerAttribute field, string a TextAttribute
				// field. So 5 passed as int takes the int branch and 5.0 the double branch. Any
				// other type, and a null string, matches no branch, so nothing is assigned and no
				// error is raised.
				if (FieldValue is double)
				{
					// The field type is checked before the loop, so a mismatch leaves every row
					// untouched; if a setter fails partway, rows already written keep the new
					// value.
					if(meta.GetFieldType(FieldName) != FieldType.KeyFigure)
						throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_1")+FieldName+HelpCalcs_Resources.Get("stidAssignValueToField_2"));
					// The is-check above guarantees the nullable conversion holds a value, so this
					// cast does not fail.
					double fv = (double)(FieldValue as double?);
					for (int i = 0; i < RowIndices.nLength; i++)
						this.SetKeyFigValue(FieldName, RowIndices[i], fv);
				}
				else if (FieldValue is int)
				{
					if(meta.GetFieldType(FieldName) != FieldType.DateAttribute && meta.GetFieldType(FieldName) != FieldType.IntegerAttribute)
						throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_3")+FieldName+HelpCalcs_Resources.Get("stidAssignValueToField_4"));
					int fv = (int)(FieldValue as int?);
					for (int i = 0; i < RowIndices.nLength; i++)
						this.SetNumAttribValue(FieldName, RowIndices[i], fv);
				}
				else if (FieldValue is string)
				{
					if(meta.GetFieldType(FieldName) != FieldType.TextAttribute)
						throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_5")+FieldName+HelpCalcs_Resources.Get("stidAssignValueToField_6"));
					string fv = FieldValue as string;
					for (int i = 0; i < RowIndices.nLength; i++)
						this.SetTextAttribValue(FieldName, RowIndices[i], fv);
				}
			} catch (Exception e) {
				throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_7") + e.Message);
			}
		}
		/* static forward functions */
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AssignValueToField<T>(MatrixTable Tbl, string FieldName, T FieldValue, NumVector RowIndices)
		{
			// The static form also rejects a null or empty table, which the instance form does not
			// check.
			if (Tbl == null || Tbl.IsEmpty)
				throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_8"));
			Tbl.AssignValueToField(FieldName, FieldValue, RowIndices);
		}





		/* This function assigns a specific value to a field for rows matching the condition table */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AssignValueToField<T>(string FieldName, T FieldValue, MatrixTable CondTbl, 
			bool ExcludeMatchedRows = false, bool JokerMatchesAllvalues = false,
			string TextJoker = "ALL", int NumJoker = 0)
		{
			try
			{
				// FindRows turns CondTbl and the matching options, passed through unchanged, into
				// row indices. The index overload then does all type checks and writing, so its
				// errors arrive here already wrapped and get a second prefix.
				NumVector RowInd = FindRows(CondTbl, ExcludeMatchedRows, JokerMatchesAllvalues, TextJoker, NumJoker);
				AssignValueToField(FieldName, FieldValue, RowInd);
			}
			catch (Exception e)
			{
				throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_9") + e.Message);
			}
		}
		/* forward call to class member */
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void AssignValueToField<T>(MatrixTable BaseTbl, string FieldName, T FieldValue, MatrixTable CondTbl, 
			bool ExcludeMatchedRows = false, bool JokerMatchesAllvalues = false,
			string TextJoker = "ALL", int NumJoker = 0)
		{
			if (BaseTbl == null || BaseTbl.IsEmpty)
				throw new Exception(HelpCalcs_Resources.Get("stidAssignValueToField_10"));
			BaseTbl.AssignValueToField(FieldName, FieldValue, CondTbl, ExcludeMatchedRows, JokerMatchesAllvalues, TextJoker, NumJoker);
		}






		/* This function renames a column , which is an attribute column or a value column */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RenameColumn(string OldFieldName, string NewFieldName)
		{
			// In test mode the rename is skipped before the semaphore is taken, so there is
			// nothing to release.
			if (FQ_TEST_MODE.VALID) return;
			string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			HelpCalcs.Wait_SemaTableFunc(methodName);
			try {
				if (OldFieldName==null || OldFieldName == "") { throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn")); }
				if (NewFieldName==null || NewFieldName == "") { throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_1")); }
				// Both names are lower-cased before any lookup, so the existence checks and the
				// stored new name use the lower-case form.
				OldFieldName = OldFieldName.ToLower(); NewFieldName = NewFieldName.ToLower();
				// The old name must be a current column and the new one must not be. The new name
				// must be known to metaData, and both names must share a field type, which keeps
				// the column in the same storage kind.
				if (!TextVector.IfValueFoundInSet(OldFieldName, ColumnNames, HelpCalcs_Resources.Get("stidRenameColumn_2")))
					throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_3") + OldFieldName + HelpCalcs_Resources.Get("stidRenameColumn_4"));
				if (TextVector.IfValueFoundInSet(NewFieldName, ColumnNames,HelpCalcs_Resources.Get("stidRenameColumn_5")))
					throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_6") + NewFieldName + HelpCalcs_Resources.Get("stidRenameColumn_7"));
				MetaData meta = metaData;
				if(!meta.IfFieldExists(NewFieldName))
					throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_8") + NewFieldName + HelpCalcs_Resources.Get("stidRenameColumn_9"));
				if(meta.GetFieldType(OldFieldName) != meta.GetFieldType(NewFieldName))
					throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_10"));

				// Only the name list for the field's kind changes; the matrices are untouched
				// because the column keeps its position. IntegerAttribute and DateAttribute share
				// the numeric list.
				FieldType FT = meta.GetFieldType(OldFieldName);
				TextVector FieldColumnNames = new TextVector();
				switch(FT) {
					case FieldType.TextAttribute:
						FieldColumnNames = textAttribFields;
						break;
					case FieldType.IntegerAttribute:
					case FieldType.DateAttribute:
						FieldColumnNames = numAttribFields;
						break;
					case FieldType.KeyFigure:
						FieldColumnNames = keyFigFields;
						break;
				}
				// FindElementInSet supplies the column index of the old name within that kind's
				// list.
				bool tmp;
				int FieldIndex = Vector<string>.FindElementInSet(OldFieldName, FieldColumnNames, out tmp);
				FieldColumnNames[FieldIndex] = NewFieldName;
				// The edited list is written back to the matching field, so the change lands there
				// whether or not FieldColumnNames refers to the same object.
				switch(FT) {
					case FieldType.TextAttribute:
						textAttribFields = FieldColumnNames;
						break;
					case FieldType.IntegerAttribute:
					case FieldType.DateAttribute:
						numAttribFields = FieldColumnNames;
						break;
					case FieldType.KeyFigure:
						keyFigFields = FieldColumnNames;
						break;
				}
			} catch (Exception e)
			{
				throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_11") + e.Message);
			}
			finally
			{
				HelpCalcs.Release_SemaTableFunc(methodName);
			}
		}
		/* static forward function */
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RenameColumn(MatrixTable Tbl, string OldFieldName, string NewFieldName)
		{
			// Static forms reject a null or empty table before forwarding to the instance method.
			if (Tbl == null || Tbl.IsEmpty)
				throw new Exception(HelpCalcs_Resources.Get("stidRenameColumn_12"));
			Tbl.RenameColumn(OldFieldName, NewFieldName);
		}



		/* This function copies the values from field FieldCopyFrom to Field FieldCopyTo */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CopyColumnValues(string FieldCopyFrom, string FieldCopyTo)
		{
			// As in RenameColumn, test mode returns before the semaphore is taken.
			if (FQ_TEST_MODE.VALID) return;
			string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			HelpCalcs.Wait_SemaTableFunc(methodName);
			try {
				// Names are used as given here, without the lower-casing RenameColumn applies.
				if (FieldCopyFrom==null || FieldCopyFrom=="")
					throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues"));
				if (FieldCopyTo==null || FieldCopyTo=="")
					throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues_1"));
				if (!TextVector.IfValueFoundInSet(FieldCopyFrom, ColumnNames, HelpCalcs_Resources.Get("stidCopyColumnValues_2")))
					throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues_3") + FieldCopyFrom + HelpCalcs_Resources.Get("stidCopyColumnValues_4"));
				if (!TextVector.IfValueFoundInSet(FieldCopyTo, ColumnNames, HelpCalcs_Resources.Get("stidCopyColumnValues_5")))
					throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues_6") + FieldCopyTo + HelpCalcs_Resources.Get("stidCopyColumnValues_7"));
				MetaData meta = metaData;
				// Both columns must exist and share a field type, so one switch branch fits both.
				// Copying a column onto itself ends after the checks, and the finally still
				// releases the semaphore.
				if(meta.GetFieldType(FieldCopyFrom) != meta.GetFieldType(FieldCopyTo))
					throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues_8"));
				if (FieldCopyFrom == FieldCopyTo)
					return;
				FieldType ft = meta.GetFieldType(FieldCopyFrom);
				// Values are copied row by row through the typed getters and setters;
				// DateAttribute and IntegerAttribute are both read and written as int.
				for(int i=0;i<RowCount;i++) {
					switch(ft) {
							case FieldType.TextAttribute:
								string tmp_1 = GetTextAttribValue(FieldCopyFrom, i);
								SetTextAttribValue(FieldCopyTo, i, tmp_1);
							break;
							case FieldType.IntegerAttribute:
							case FieldType.DateAttribute:
								int tmp_2 = GetNumAttribValue(FieldCopyFrom, i);
								SetNumAttribValue(FieldCopyTo, i, tmp_2);
							break;
							case FieldType.KeyFigure:
								double tmp_3 = GetKeyFigValue(FieldCopyFrom, i);
								SetKeyFigValue(FieldCopyTo, i, tmp_3);
						break;
						}
				}
			}
			catch (Exception e)
			{
				throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues_9") + e.Message);
			}
			finally
			{
				HelpCalcs.Release_SemaTableFunc(methodName);
			}
		}
		/* static forward function */
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CopyColumnValues(MatrixTable Tbl, string FieldCopyFrom, string FieldCopyTo)
		{
			if (Tbl == null || Tbl.IsEmpty)
				throw new Exception(HelpCalcs_Resources.Get("stidCopyColumnValues_10"));
			Tbl.CopyColumnValues(FieldCopyFrom, FieldCopyTo);
		}



		/* This function returns a table with randomly mixed rows */


		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixTable ShuffleRows(int N, int nRandomSeed = 100) {

			string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
			HelpCalcs.Wait_SemaTableFunc(methodName);
			try
			{
				// The row order starts as CreateSequenceVector(0, 1, RowCount) and is mixed by
				// MixVectorElements with N and nRandomSeed. No result is taken from that call, so
				// the new order depends on it changing the vector it is given before SelectRows
				// reads it.
				NumVector mixed_row_indices = NumVector.CreateSequenceVector(0, 1, RowCount);
				Vector<int>.MixVectorElements((Vector<int>)mixed_row_indices, N, nRandomSeed);
				return SelectRows(mixed_row_indices);
			} catch (Exception e)
			{
				throw new Exception(HelpCalcs_Resources.Get("stidShuffleRows") + e.Message);
			}
			finally
			{
				HelpCalcs.Release_SemaTableFunc(methodName);
			}
		}
		/* static forward function*/
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable ShuffleRows(MatrixTable Tbl, int N, int nRandomSeed = 100) {

			if (Tbl == null || Tbl.IsEmpty)
				throw new Exception(HelpCalcs_Resources.Get("stidShuffleRows_1"));
			return Tbl.ShuffleRows(N, nRandomSeed);
		}




		/* Get Subtables */






		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GetSubTables_sec(MatrixTable Tbl, TextVector SubColumns, out MatrixTable UniqueAttributeTbl, out MatrixTable[] SubTables) {
			// In test mode both outputs are set to null and nothing is split.
			if (FQ_TEST_MODE.VALID)
			{
				UniqueAttributeTbl = null;
				SubTables = null;
				return;
			}
			try
			{
				// SubColumns must be non-empty, free of duplicates and all present in Tbl; the
				// table must exist and hold rows.
				if (SubColumns == null || SubColumns.IsEmpty)
					throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec"));
				if (Tbl == null || Tbl.IsEmpty)
					throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec_1"));
				if (!TextVector.IsUnique(SubColumns))
					throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec_2"));
				if (!Vector<string>.IfV2containsV1(SubColumns, Tbl.ColumnNames))
					throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec_3"));
				TextVector Tbl_TextFields;
				TextVector Tbl_NumFields;
				TextVector Tbl_KeyFigF;
				Tbl.GetFieldNames(out Tbl_TextFields, out Tbl_NumFields, out Tbl_KeyFigF);
				// OtherColumns are the attribute columns that are not split off; key figures never
				// belong to it because tf holds only text and numeric attributes. E.g. columns
				// region (text), year (numeric) and sales (key figure) with SubColumns [year,
				// sales] leave OtherColumns [region].
				TextVector tf = TextVector.Append(Tbl_TextFields, Tbl_NumFields);
				TextVector OtherColumns = TextVector.SetDifference(tf, SubColumns);
				
				NumVector subrowind;
				NumVector uniqueRowInd;
				// Each distinct combination of OtherColumns values becomes one row of
				// UniqueAttributeTbl, and subrowind gives the group number of each original row.
				UniqueAttributeTbl = Tbl.SelectColumns(OtherColumns).UniqueAttributeRows(out subrowind, out uniqueRowInd);
				// The subtables take only SubColumns, drawn from all rows of Tbl.
				MatrixTable othertable = Tbl.SelectColumns(SubColumns);

				// RowMap gathers the row indices under each group number, so subtable i holds the
				// rows of group i and SubTables lines up with the rows of UniqueAttributeTbl. In
				// the example, regions x,y,x give two subtables: one holds year and sales of rows
				// 0 and 2, the other of row 1. The loop expects each group number below the
				// unique-row count to be a key.
				Dictionary<int, NumVector> RowMap = NumVector.RowMap(subrowind);
				int nNumberSubTables = UniqueAttributeTbl.RowCount;
				SubTables = new MatrixTable[nNumberSubTables];

				for (int i = 0; i < nNumberSubTables; i++)
						SubTables[i] = othertable.SelectRows(RowMap[i]);

			}  catch (Exception e) {
				throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec_4") + e.Message + HelpCalcs_Resources.Get("stidGetSubTables_sec_5"));
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetSubTables(MatrixTable Tbl, TextVector SubColumns, out MatrixTable UniqueAttributeTbl, out MatrixTable[] SubTables) {
			GetSubTables_sec(Tbl, SubColumns, out UniqueAttributeTbl, out SubTables);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void GetSubTables_sec(MatrixTable Tbl, TableFields SubTableFields, out MatrixTable UniqueAttributeTbl, out MatrixTable[] SubTables) {
			// This overload checks the field list and its metaData, then splits by the list's
			// column names through the TextVector overload; it has no catch of its own, so its two
			// exceptions are not wrapped.
			if (SubTableFields == null || SubTableFields.IsEmpty)
				throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec_6"));
			if(Tbl.metaData != SubTableFields.metaData)
				throw new Exception(HelpCalcs_Resources.Get("stidGetSubTables_sec_7"));
			TextVector SubColumns = SubTableFields.ColumnNames;
			GetSubTables_sec(Tbl, SubColumns, out UniqueAttributeTbl, out SubTables);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void GetSubTables(MatrixTable Tbl, TableFields SubTableFields, out MatrixTable UniqueAttributeTbl, out MatrixTable[] SubTables) {
			GetSubTables_sec(Tbl, SubTableFields, out UniqueAttributeTbl, out SubTables);
		}
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static MatrixTable AggregateAllKeyFiguresOfSubTables_sec(MatrixTable Tbl, TableFields SubTableFields,
			Dictionary<string, AggregateOption> AggrOptPerKeyFig, AggregateOption DefaultAggregateOpt = AggregateOption.nSum) {
				// The table is split first. Each subtable is aggregated with AggrOptPerKeyFig and
				// DefaultAggregateOpt, gets the matching row of UniqueAttributeTbl attached as
				// repeated columns, and the pieces are stacked in unique-row order.
				try {
				// Check whether subtable fields are contained in Tbl
				if (SubTableFields == null || SubTableFields.IsEmpty)
					throw new Exception(HelpCalcs_Resources.Get("stidAggregateAllKeyFiguresOfSubTables_sec"));
				if (Tbl == null || Tbl.IsEmpty)
					throw new Exception(HelpCalcs_Resources.Get("stidAggregateAllKeyFiguresOfSubTables_sec_1"));
				TextVector SubColumns = SubTableFields.ColumnNames;
				// This containment check repeats the one in GetSubTables_sec, but fails with this
				// method's own message.
				if(!Vector<string>.IfV2containsV1(SubColumns,Tbl.ColumnNames))
					throw new Exception(HelpCalcs_Resources.Get("stidAggregateAllKeyFiguresOfSubTables_sec_2"));
				MatrixTable UniqueAttributeTbl;
				MatrixTable[] SubTables;
				// E.g. three distinct region values give three subtables and so three aggregated
				// pieces, each built by the same steps, since AppendRows requires shared metaData
				// and identical fields.
				GetSubTables_sec(Tbl, SubTableFields, out UniqueAttributeTbl, out SubTables);
				
				// aggregate all subtables
				MatrixTable AggrTbl = AggregateAllKeyFigures(SubTables[0], AggrOptPerKeyFig, DefaultAggregateOpt).AppendColumnsWithRepeatedRows(UniqueAttributeTbl.GetTableRow(0));
				// AggrTbl starts from piece 0, so at least one subtable is needed; each later
				// piece j, paired with row j of UniqueAttributeTbl, is appended below it.
				for (int j = 1; j < SubTables.Length; j++)
					AggrTbl = MatrixTable.AppendRowsToTable(AggrTbl,
					AggregateAllKeyFigures(SubTables[j], AggrOptPerKeyFig, DefaultAggregateOpt).AppendColumnsWithRepeatedRows(UniqueAttributeTbl.GetTableRow(j)));
				return AggrTbl;
			} catch (Exception e) {
				throw new Exception(HelpCalcs_Resources.Get("stidAggregateAllKeyFiguresOfSubTables_sec_3") + e.Message + HelpCalcs_Resources.Get("stidAggregateAllKeyFiguresOfSubTables_sec_4"));
			}
		}
	}
	// MatrixTable
}
