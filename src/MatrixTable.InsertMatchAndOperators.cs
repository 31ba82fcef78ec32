using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.CompilerServices;

namespace NorviMex
{
	// this class is the 3-tuple of vectors : TextAttributes, NumAttributes and KeyFigures                        
	//  all are assumed to be non-ragged vectors, i.e. they all contain the same number of elements 
	public sealed partial class MatrixTable
	{
		/// <summary>
		/// Create a table with new column fieldname and the custom field values (full custom control)
		///  field value type can be string, int or double
		/// </summary>
		/// <param name="FieldName"></param>
		/// <param name="FieldValues"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable InsertNewColumn<T>(string FieldName, Vector<T> FieldValues)
		{
			try
			{
				if (FieldName == null || FieldName == "")
				{
					throw new Exception("Need FieldName to continue");
				}
				if (FieldValues == null || FieldValues.IsEmpty)
				{
					throw new Exception("Need Non-Vacuous FieldValues to continue");
				}
				// An empty table accepts a vector of any non-zero length, and that length becomes
				// the row count of the result.
				if (!this.IsEmpty)
				{
					if (FieldValues.nLength != this.RowCount)
					{
						throw new Exception("No of items of FieldValues does not conform to the size of the table");
					}
				}
				// The field must already be registered in metaData. This check does not compare
				// the registered type with the vector's type.
				if (!this.metaData.IfFieldExists(FieldName))
				{
					throw new Exception("Table error : creating new field called " + FieldName + " has to be defined in metadata first");
				}
				// An empty table has no columns to append to, so the result is a new one-column
				// table sharing this table's metaData.
				if (this.IsEmpty)
				{
					if (FieldValues is TextVector)
					{
						TableFields new_Headers1 = new TableFields(new TextVector(FieldName), new TextVector(), new TextVector(), this.metaData);
						return new MatrixTable(new_Headers1,
														TextVector.VectorToOneDimMatrix(FieldValues as TextVector, RowColDirection.ColByCol),
														new NumMatrix(),
														new KeyMatrix());
					}
					if (FieldValues is NumVector)
					{
						TableFields new_Headers2 = new TableFields(new TextVector(), new TextVector(FieldName), new TextVector(), this.metaData);
						return new MatrixTable(new_Headers2,
														new TextMatrix(),
														NumVector.VectorToOneDimMatrix(FieldValues as NumVector, RowColDirection.ColByCol),
														new KeyMatrix());
					}
					if (FieldValues is KeyVector)
					{
						TableFields new_Headers3 = new TableFields(new TextVector(), new TextVector(), new TextVector(FieldName), this.metaData);
						return new MatrixTable(new_Headers3,
														new TextMatrix(),
														new NumMatrix(),
														KeyVector.VectorToOneDimMatrix(FieldValues as KeyVector, RowColDirection.ColByCol));
					}
				}
				// The duplicate check runs only for non-empty tables, since the empty case has
				// returned above.
				if (this.IfFieldExists(FieldName))
				{
					throw new Exception("Cannot create new column, " + FieldName + " already exists in table, use UpdateCell instead");
				}
				TextVector name1;
				TextVector name2;
				TextVector name3;
				this.GetFieldNames(out name1, out name2, out name3);
				MatrixTable newTable = new MatrixTable();
				// The vector's runtime type picks the column group: TextVector becomes a text
				// attribute, NumVector a num attribute and KeyVector a key figure. A vector of any
				// other type leaves newTable as the empty table created above.
				if (FieldValues is TextVector)
				{
					TableFields new_Headers1 = new TableFields(new TextVector(FieldName), new TextVector(), new TextVector(), this.metaData);
					newTable = this.AppendColumns(new MatrixTable(new_Headers1,
														TextVector.VectorToOneDimMatrix(FieldValues as TextVector, RowColDirection.ColByCol),
														new NumMatrix(),
														new KeyMatrix()));
				}
				if (FieldValues is NumVector)
				{
					TableFields new_Headers2 = new TableFields(new TextVector(), new TextVector(FieldName), new TextVector(), this.metaData);
					newTable = this.AppendColumns(new MatrixTable(new_Headers2,
														new TextMatrix(),
														NumVector.VectorToOneDimMatrix(FieldValues as NumVector, RowColDirection.ColByCol),
														new KeyMatrix()));
				}
				if (FieldValues is KeyVector)
				{
					TableFields new_Headers3 = new TableFields(new TextVector(), new TextVector(), new TextVector(FieldName), this.metaData);
					newTable = this.AppendColumns(new MatrixTable(new_Headers3,
														new TextMatrix(),
														new NumMatrix(),
														KeyVector.VectorToOneDimMatrix(FieldValues as KeyVector, RowColDirection.ColByCol)));
				}

				return newTable;
			}
			catch (Exception e)
			{
				// Inner failures are rethrown as a plain Exception with the message prefixed, so
				// the original exception type is not kept.
				throw new Exception("Error in creating column for table : " + e.Message);
			}
		}

		/// <summary>
		/// Create a table with new column fieldname and text attribute type whose field values are all equal to given string
		/// </summary>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable InsertNewColumn(string FieldName, string FillAllValue = null)
		{
			TextVector vec1 = new TextVector(RowCount); // zero elements by default
			if (FillAllValue != null)
			{
				for (int i = 0; i < RowCount; i++)
				{
					vec1[i] = FillAllValue;
				}
			}
			// This goes through the generic overload, which checks only that FieldName is
			// registered in metaData, not that it is registered as a text attribute.
			return this.InsertNewColumn<string>(FieldName, vec1);
		}

		/// <summary>
		/// Create a table with new column fieldname and text attribute type whose field values are all equal to given string
		/// </summary>
		/// <param name="Tbl"></param>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable InsertNewColumn(MatrixTable Tbl, string FieldName, string FillAllValue)
		{
			return Tbl.InsertNewColumn(FieldName, FillAllValue);
		}

		/// <summary>
		/// Create a table with new column fieldname and int attribute type whose field values are all equal to given number
		/// </summary>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable InsertNewColumn(string FieldName, int FillAllValue = 0)
		{
			NumVector vec1 = new NumVector(RowCount); // zero elements by default
			// Zero skips the loop because the vector already starts at zero, so the result is the
			// same either way.
			if (FillAllValue != 0)
			{
				for (int i = 0; i < RowCount; i++)
				{
					vec1[i] = FillAllValue;
				}
			}
			return this.InsertNewColumn<int>(FieldName, vec1);
		}

		/// <summary>
		/// Create a table with new column fieldname and int attribute type whose field values are all equal to given number
		/// </summary>
		/// <param name="Tbl"></param>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable InsertNewColumn(MatrixTable Tbl, string FieldName, int FillAllValue)
		{
			return Tbl.InsertNewColumn(FieldName, FillAllValue);
		}

		/// <summary>
		/// Create a table with new column fieldname and keyfigure type whose field values are all equal to given number
		/// </summary>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable InsertNewColumn(string FieldName, double FillAllValue = 0)
		{

			KeyVector vec1 = new KeyVector(RowCount); // zero elements by default
			if (FillAllValue != 0)
			{
				for (int i = 0; i < RowCount; i++)
				{
					vec1[i] = FillAllValue; // for Keyfigures, this value is double
				}
			}
			return this.InsertNewColumn<double>(FieldName, vec1);
		}

		/// <summary>
		/// Create a table with new column fieldname and keyfigure type whose field values are all equal to given number
		/// </summary>
		/// <param name="Tbl"></param>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable InsertNewColumn(MatrixTable Tbl, string FieldName, double FillAllValue)
		{
			return Tbl.InsertNewColumn(FieldName, FillAllValue);
		}

		/// <summary>
		/// Create a table with new column fieldname and field value whose columntype must be preassigned in metadata 
		/// </summary>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param> (The default value must be different for any of the three arguments)
		/// Input case A : FillAllValue only specified as string
		/// Input case B : FillAllValue only specified as integer
		/// Input case C : FillAllValue only specified as double
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable InsertNewColumn(string FieldName, string FillAllValueText = "", int FillAllValueNum = 0, double FillAllValueKey = 0)
		{
			try
			{
				if (FieldName == null || FieldName == "")
				{
					throw new Exception("Need FieldName to continue");
				}
				// The name is lower-cased before the checks and the insertion, so "Sales" and
				// "sales" name the same column in this overload only.
				FieldName = FieldName.ToLower();
				if (this.tableFields.IfFieldExists(FieldName))
				{
					throw new Exception("Cannot create new column, " + FieldName + " already exists in table, use UpdateCell instead");
				}
				if (!this.metaData.IfFieldExists(FieldName))
				{
					throw new Exception("Table error : creating new field called " + FieldName + " is not assigned with a field type (text, num or key)");
				}

				MetaData meta = this.metaData;
				FieldType NewFieldType = meta.GetFieldType(FieldName);
				MatrixTable newtable = new MatrixTable();
				// Only the argument matching the registered type is used and the other two are
				// ignored. Date attributes are filled like integer attributes, with
				// FillAllValueNum. A type outside these cases returns the empty table created
				// above.
				switch (NewFieldType)
				{
					case FieldType.TextAttribute:
						// The argument type here selects the two-argument string, int or double
						// overload, not this one, because those need no defaulted parameters.
						newtable = this.InsertNewColumn(FieldName, FillAllValueText);
						break;
					case FieldType.IntegerAttribute:
					case FieldType.DateAttribute:
						newtable = this.InsertNewColumn(FieldName, FillAllValueNum);
						break;
					case FieldType.KeyFigure:
						newtable = this.InsertNewColumn(FieldName, FillAllValueKey);
						break;
				}
				return newtable;
			}
			catch (Exception e)
			{
				throw new Exception("Error InsertNewColumn : " + e.Message + " Check error log for more details ");
			}
		}

		/// <summary>
		/// Create a table with new column fieldname and field value whose columntype must be preassigned in metadata 
		/// </summary>
		/// <param name="Tbl"></param>
		/// <param name="FieldName"></param>
		/// <param name="FillAllValue"></param>  (The default value must be different for any of the three arguments)
		/// Input case A : FillAllValue only specified as string
		/// Input case B : FillAllValue only specified as integer
		/// Input case C : FillAllValue only specified as double
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable InsertNewColumn(MatrixTable Tbl, string FieldName, string FillAllValueText = "", int FillAllValueNum = 0, double FillAllValueKey = 0)
		{
			// The static form also rejects a table without rows, which the instance method
			// accepts.
			if (Tbl == null || Tbl.IsEmpty || Tbl.RowCount == 0)
			{
				throw new Exception("Trying to create a new column in null table - not possible");
			}
			return Tbl.InsertNewColumn(FieldName, FillAllValueText, FillAllValueNum, FillAllValueKey);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable AssignRandomValues(string KeyFigure, double LowerLimit, double UpperLimit, int nRandomSeed = 100)
		{
			try
			{
				if (metaData.GetFieldType(KeyFigure) != FieldType.KeyFigure)
				{
					throw new Exception("Table Error :" + KeyFigure + " should correspond to a Key figure field in order to run this function");
				}
				if (!IfFieldExists(KeyFigure))
				{
					throw new Exception("Table error : Could not find " + KeyFigure + " in the given table");
				}
				// Equal limits are allowed.
				if (LowerLimit > UpperLimit)
				{
					throw new Exception("Cannot create random vector, Lower limit of the range bigger than Upper limit");
				}
				if (RowCount == 0)
				{
					// A table without rows comes back as a new table and no random vector is
					// drawn.
					return new MatrixTable(this);
				}
				{
					KeyVector rndnumbers = KeyVector.CreateRandomVector_B(RowCount, nRandomSeed, LowerLimit, UpperLimit);
					return this.UpdateColumnValues(KeyFigure, rndnumbers);
				}
			}
			catch (Exception e)
			{
				throw new Exception("Error in AssignRandom : " + e.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable AssignRandomValues(MatrixTable Tbl, string KeyFigure, double LowerLimit, double UpperLimit, int nRandomSeed = 100)
		{
			if (Tbl == null || Tbl.IsEmpty)
			{
				throw new Exception("Table error : Trying to assign random values in empty table - not possible");
			}
			return Tbl.AssignRandomValues(KeyFigure, LowerLimit, UpperLimit, nRandomSeed);
		}

		/// <summary>
		///  Assigns random values to the given column, which must be a num attribute
		/// </summary>
		/// <param name="NumAttribute"></param>
		/// <param name="LowerLimit"></param>
		/// <param name="UpperLimit"></param>
		/// <param name="nRandomSeed"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable AssignRandomValues(string NumAttribute, int LowerLimit, int UpperLimit, int nRandomSeed = 100)
		{
			try
			{
				// Date attributes count as num attributes here and accept integer random values as
				// well.
				if (metaData.GetFieldType(NumAttribute) != FieldType.IntegerAttribute && metaData.GetFieldType(NumAttribute) != FieldType.DateAttribute)
				{
					throw new Exception("Table Error :" + NumAttribute + " should correspond to a Num attribute field in order to run this function");
				}
				if (!IfFieldExists(NumAttribute))
				{
					throw new Exception("Table error : Could not find " + NumAttribute + " in the given table");
				}
				if (LowerLimit > UpperLimit)
				{
					throw new Exception("Cannot create random vector, Lower limit of the range bigger than Upper limit");
				}
				if (RowCount == 0)
				{
					return new MatrixTable(this);
				}
				{
					NumVector rndnumbers = NumVector.CreateRandomVector(RowCount, nRandomSeed, NumValueRange.CreateRange(LowerLimit, UpperLimit));
					return this.UpdateColumnValues(NumAttribute, rndnumbers);
				}
			}
			catch (Exception e)
			{
				throw new Exception("Error in AssignRandom : " + e.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable AssignRandomValues(MatrixTable Tbl, string NumAttribute, int LowerLimit, int UpperLimit, int nRandomSeed = 100)
		{
			if (Tbl == null || Tbl.IsEmpty)
			{
				throw new Exception("Table error : Trying to assign random values in empty table - not possible");
			}
			return Tbl.AssignRandomValues(NumAttribute, LowerLimit, UpperLimit, nRandomSeed);
		}

		/// <summary>
		/// 
		///  This functions adds the given row to the bottom of the existing table (if the CheckMetaDataCompatibility succeeds)
		/// </summary>
		/// <param name="trow">  the row to be added </param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal MatrixTable AddRowToTable(TableRow trow)
		{
			if (!this.tableFields.IsEqual(trow.GetTableFields, true))
			{
				throw new Exception("The matrix table and the table row must have the same table fields (number, names and their order) to add rows");
			}

			// The row's values are put into this table's field order before appending, so each
			// value lands under its own column.
			TableRow rowModified = trow.ReOrderRowFields(this.tableFields);

			// Each of the three groups grows by one row at the bottom. The field list is reused
			// and the result is a new table.
			TextMatrix Tmat = TextMatrix.AppendMatrix(this.textAttribMatrix,
																TextVector.VectorToOneDimMatrix(rowModified.TextAttribValues, RowColDirection.RowByRow), MatrixAlignment.nVertical);
			NumMatrix Nmat = NumMatrix.AppendMatrix(this.numAttribMatrix, NumVector.VectorToOneDimMatrix(rowModified.NumAttribValues, RowColDirection.RowByRow),
																MatrixAlignment.nVertical);
			KeyMatrix Kmat = KeyMatrix.AppendMatrix(this.keyFigMatrix, KeyVector.VectorToOneDimMatrix(rowModified.KeyFigValues, RowColDirection.RowByRow),
																MatrixAlignment.nVertical);
			return new MatrixTable(this.tableFields, Tmat, Nmat, Kmat);
		}

		/// <summary>
		/// 
		///  Adds the given row in the bottom of the given table
		/// </summary>
		/// <param name="Tbl"></param>
		/// <param name="trow"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable AddRowToTable(MatrixTable Tbl, TableRow trow)
		{
			return Tbl.AddRowToTable(trow);
		}

		/// <summary>
		/// 
		///   This function returns all the rows in the current table which matches the given table row trow.
		/// </summary>
		/// <param name="trow">  the row values are the defined key and the fields are the fields were matched  </param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal NumVector MatchToRow(TableRow trow, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0, double KeyJoker = 0)
		{
			try
			{
				if (trow == null || trow.IsEmpty)
				{
					throw new Exception("Tablerow not initialized for matching");
				}

				TextVector rowcolnames = trow.ColumnNames;

				MatrixTable tbl1;
				// When the row carries only some of the table's fields, or orders them otherwise,
				// the table is narrowed to those columns in the row's order. The names must then be
				// equal or matching fails below.
				if (!this.IfIdenticalFields(trow, false))
				{
					tbl1 = this.SelectColumns(rowcolnames);
				}
				else tbl1 = this;

				if (!TextVector.IsEqual(tbl1.ColumnNames, trow.ColumnNames, false))
				{
					throw new Exception("Trying to match table to row with different table fields");
				}

				TextVector textAttrib = trow.TextAttribValues;
				NumVector numAttrib = trow.NumAttribValues;
				KeyVector Keyfigs = trow.KeyFigValues;

				TextMatrix textAttrib1 = tbl1.TextAttribValues;
				NumMatrix numAttrib1 = tbl1.numAttribMatrix;
				KeyMatrix Keyfigs1 = tbl1.keyFigMatrix;

				NumVector res1 = new NumVector();
				NumVector res2 = new NumVector();
				NumVector res3 = new NumVector();

				// res is the running set of candidate rows. Each group of fields that takes part
				// intersects it, so a row must match on its text, num and key values together.
				NumVector res = new NumVector(0, 1, tbl1.RowCount);

				if (!textAttrib1.IsEmpty) // could have been emptied by replacing NULL's with "not found" values
				{
					res1 = TextMatrix.MatchRows(textAttrib1, textAttrib, JokerMatchesAllvalues, TextJoker);
					if (res1.IsEmpty)
					{
						// Any stage that finds nothing returns an empty vector at once, so callers
						// test IsEmpty (nLength zero) rather than null.
						return new NumVector(); // so that nLength = zero
					}
					res = NumVector.Intersection(res, res1);
					if (res.IsEmpty)
					{
						return new NumVector();
					}
				}
				if (!numAttrib.IsEmpty) // may have been emptied by replacing NULL's with "not found" values
				{
					res2 = NumMatrix.MatchRows(numAttrib1, numAttrib, JokerMatchesAllvalues, NumJoker);
					if (res2.IsEmpty)
					{
						return new NumVector();
					}
					res = NumVector.Intersection(res, res2);
					if (res.IsEmpty)
					{
						return new NumVector();
					}
				}
				if (!Keyfigs.IsEmpty)
				{
					res3 = KeyMatrix.MatchRows(Keyfigs1, Keyfigs, JokerMatchesAllvalues, KeyJoker);
					if (res3.IsEmpty)
					{
						return new NumVector();
					}
					res = NumVector.Intersection(res, res3);
				}

				return res;
			}
			catch (Exception e)
			{
				throw new Exception("error in MatchtRow : " + e.Message + " Check error log for more details ");
			}
		}

		/// <summary>
		/// 
		///   This function returns all the rows in the current table which matches the given table row.
		/// </summary>
		/// <param name="tbl2"></param>
		/// <param name="MatchedRowsOfT1"></param>
		/// <param name="MatchedRowsOfT2"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MatchToTable(MatrixTable tbl2, out List<int>[] MatchedRowsOfT1, out List<int>[] MatchedRowsOfT2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0, double KeyJoker = 0)
		{
			MatchedRowsOfT1 = new List<int>[1] { new List<int> { 0 } }; // this is just to remove compilation error, this default value will never used
			MatchedRowsOfT2 = new List<int>[1] { new List<int> { 0 } };
			string MethodName = MethodBase.GetCurrentMethod().Name;

			// When this flag is off, the method always throws and the out values set above are
			// never seen.
			if (Globals.ON_MATCH_TO_TABLE)
			{
				try
				{
					if (this.IsEmpty)
					{
						throw new Exception("T1 is empty for matching T1 and T2");
					}
					if (tbl2.IsEmpty)
					{
						// With an empty tbl2, every row of this table gets an empty match list and
						// MatchedRowsOfT1 is returned as null, so callers must not index it.
						MatchedRowsOfT2 = new List<int>[this.RowCount];
						for (int i = 0; i < this.RowCount; i++)
						{
							MatchedRowsOfT2[i] = new List<int>();
						}
						MatchedRowsOfT1 = null;
						return;
					}
					// MatchedRowsOfT1[i] lists the rows of this table matching row i of tbl2, and
					// MatchedRowsOfT2[j] lists the rows of tbl2 matching row j of this table. For
					// example, if tbl2 row 0 matches rows 2 and 5 here, MatchedRowsOfT1[0] = {2,
					// 5}, and MatchedRowsOfT2[2] and MatchedRowsOfT2[5] each contain 0.
					MatchedRowsOfT1 = new List<int>[tbl2.RowCount];
					for (int i = 0; i < tbl2.RowCount; i++)
					{
						MatchedRowsOfT1[i] = new List<int>();
					}
					MatchedRowsOfT2 = new List<int>[this.RowCount];
					for (int i = 0; i < this.RowCount; i++)
					{
						MatchedRowsOfT2[i] = new List<int>();
					}

					TableRow trow;
					NumVector tempRes;
					MatrixTable tbl1;

					if (!IfIdenticalFields(tbl2, false))
					{
						// Columns of this table that tbl2 lacks are dropped and the rest follow
						// tbl2's order, so each tbl2 row is compared on its own fields only.
						tbl1 = this.SelectColumns(tbl2.ColumnNames); // this is redundant but required
					}
					else tbl1 = this;

					for (int i = 0; i < tbl2.RowCount; i++)
					{
						trow = tbl2.GetTableRow(i);
						tempRes = tbl1.MatchToRow(trow, JokerMatchesAllvalues, TextJoker, NumJoker, KeyJoker);
						if (!tempRes.IsEmpty)
						{
							MatchedRowsOfT1[i].AddRange(tempRes.toArray);
							for (int j = 0; j < tempRes.nLength; j++)
							{
								MatchedRowsOfT2[tempRes[j]].Add(i);
							}
						}
					}
				}
				catch (Exception e)
				{
					throw new Exception("Table error: matchtotable failed : " + e.Message);
				}
			}
			else
			{
				throw new Exception("Exception will be raised in all the callers of matchtotable - to be handled appropriately like " + MethodName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AttributeMatchToTable(MatrixTable tbl2, out List<int>[] MatchedRowsOfT1, out List<int>[] MatchedRowsOfT2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
		{
			MatchedRowsOfT1 = null; // to prevent definite assignment error - this will never be returned
			MatchedRowsOfT2 = null;
			if (Globals.ON_ATTRIB_MATCH_TO_TABLE)
			{
				try
				{
					// Unlike MatchToTable, an empty tbl2 is an error here, so the null
					// MatchedRowsOfT1 case never reaches callers through this path.
					if (IsEmpty || tbl2 == null || tbl2.IsEmpty)
					{
						throw new Exception("Tables are empty for matching, cannot attribute match");
					}

					// Text and num attribute names together form the match key. Key figure columns
					// are left out of both tables.
					TextVector temp_AttrFields1 = TextVector.Append(TextAttributeFields, NumAttributeFields);
					TextVector temp_AttrFields2 = TextVector.Append(tbl2.TextAttributeFields, tbl2.NumAttributeFields);

					if (temp_AttrFields1.IsEmpty)
					{
						throw new Exception("Table error : Cannot perform attribmatch to table , table T1 is empty");
					}
					if (temp_AttrFields2.IsEmpty)
					{
						throw new Exception("Table error : Cannot perform attribmatch to table , table T2 is empty");
					}

					MatrixTable tbl1 = this.SelectColumns(temp_AttrFields1);
					MatrixTable tempTbl2 = tbl2.SelectColumns(temp_AttrFields2);

					// KeyJoker is not passed, so MatchToTable falls back to its default. No key
					// figure columns remain in either table at this point.
					tbl1.MatchToTable(tempTbl2, out MatchedRowsOfT1, out MatchedRowsOfT2, JokerMatchesAllvalues, TextJoker, NumJoker);

				}
				catch (Exception e)
				{
					throw new Exception("error in attribmatchToTable : " + e.Message + " Check error log for more details ");
				}
			}
			else
			{
				string MethodName = MethodBase.GetCurrentMethod().Name;
				throw new Exception("Exception will be raised in all the callers of matchtotable - to be handled appropriately like " + MethodName);
			}
		}

		//**************************************************************************************************************  
		//@   this function applies a binary function MyFunc on all the keyfigures of the attribute-matched rows among tbl1 and tbl2
		//    unmatched rows of tbl1 are combined with ApplyToRest
		//***************************************************************************************************************
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static MatrixTable BinaryOperationOnAllKeyFigures(MatrixTable tbl1, MatrixTable tbl2, TwoScalarArgumentFunc<double> MyFunc, double ApplyToRest,
																															bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
		{
			string MethodName = MethodBase.GetCurrentMethod().Name;
			// The wait sits before the try, so the finally releases only after a successful wait.
			// Every return inside the try, including the early copy, releases it.
			HelpCalcs.Wait_SemaTableFunc(MethodName);
			try
			{
				if (tbl1 == null || tbl1.IsEmpty || tbl1.RowCount == 0)
				{
					throw new Exception("Trying to perform BinaryOperationOnAllKeyFigures, but tbl1 is null or empty table");
				}
				// Both tables must share the same MetaData instance. A separate instance with
				// equal content is rejected.
				if (tbl2 != null && !MetaData.ReferenceEquals(tbl1.metaData, tbl2.metaData))
				{
					throw new Exception("Metadata not compatible for performing BinaryOperationOnAllKeyFigures");
				}
				// A missing tbl2, or one without key figures, is not an error. A new table built
				// from tbl1 comes back without any operation applied.
				if (tbl2 == null || tbl2.IsEmpty || tbl2.RowCount == 0 || tbl2.KeyFigureFields.nLength == 0)
				{
					return new MatrixTable(tbl1);
				}
				// tbl2 is supposed to be N:1 mapping over tbl1, thus to find attribute matches columns of tbl2 must be a subset of tbl1 and tbl2 must contain the common columns as unique
				if (!Vector<string>.IfV2containsV1(tbl2.ColumnNames, tbl1.ColumnNames))
				{
					throw new Exception("Column names of tbl2 must be a subset of tbl1 for performing BinaryOperationOnAllKeyFigures");
				}
				if (!tbl2.IsUniqueAttributeRows)
				{
					throw new Exception("Table 2 must have entirely unique attribute rows for performing BinaryOperationOnAllKeyFigures");
				}

				List<int>[] MatchingRowsTbl1, MatchingRowsTbl2;
				// Only attribute columns take part in matching, so key figure values never decide
				// whether rows match.
				tbl1.AttributeMatchToTable(tbl2, out MatchingRowsTbl1, out MatchingRowsTbl2, JokerMatchesAllvalues, TextJoker, NumJoker);

				MatrixTable Returntable = new MatrixTable(tbl1);

				// call the function MyFunc on each row with the keyfigures of tbl2 being processed for each call of MyFunc
				MatrixTable newTbl2 = tbl2;
				// Only the key figures of tbl2 are combined. Key figure columns that exist only in
				// tbl1 are never written by the loop below.
				TextVector keyFigures = newTbl2.KeyFigureFields;
				double val1;
				for (int i = 0; i < Returntable.RowCount; i++)
				{
					// MatchingRowsTbl2 is indexed by tbl1 row and lists the tbl2 rows that matched
					// it.
					if (MatchingRowsTbl2[i].Count > 0) // there was a match of tbl1 row to tbl2
					{
						for (int k = 0; k < keyFigures.nLength; k++)
						{
							// Only the first tbl2 row matched to row i is used, and any further
							// matches are ignored. For example, with SubtractAllKeyFigures a tbl1
							// value of 10 and a matched tbl2 value of 4 give 6.
							val1 = (double)MyFunc((double)Returntable.GetKeyFigValue(keyFigures[k], i), (double)newTbl2.GetKeyFigValue(keyFigures[k], MatchingRowsTbl2[i][0]));
							Returntable.SetKeyFigValue(keyFigures[k], i, val1);
						}
					}
					else 
					{
						for (int k = 0; k < keyFigures.nLength; k++)
						{
							// Unmatched rows use ApplyToRest as the second operand. With
							// SubtractFromRest = 2, a value of 10 becomes 8. The defaults (0 for
							// add and subtract, 1 for multiply) leave the value as it is.
							val1 = (double)MyFunc((double)Returntable.GetKeyFigValue(keyFigures[k], i), ApplyToRest);
							Returntable.SetKeyFigValue(keyFigures[k], i, val1);
						}
					}
				}

				return Returntable;

			}
			catch (Exception e)
			{
				throw new Exception("Error in calculating BinaryOperationOnAllKeyFigures of two tables " + e.Message);
			}
			finally
			{
				HelpCalcs.Release_SemaTableFunc(MethodName);
			}
		}


		/// <summary>
		/// overloaded the 3 argument MyFunc for options with two scalar arguments (third arg assumed as optional vector options)
		/// </summary>
		/// <param name="tbl1"></param>
		/// <param name="tbl2"></param>
		/// <param name="MyFunc"></param>
		/// <param name="ApplyToRest"></param>
		/// <param name="OtherParameters"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static MatrixTable BinaryOperationOnAllKeyFigures(MatrixTable tbl1, MatrixTable tbl2, TwoScalarArgumentFunc_OP<double> MyFunc, double ApplyToRest,
																														bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0, params object[] OtherParameters)
		{
			if (tbl1 == null || tbl1.IsEmpty || tbl1.RowCount == 0)
			{
				throw new Exception("Trying to perform 2 arg BinaryOperationOnAllKeyFigures, but tbl1 is null or empty table for performing ");
			}
			if (tbl2 != null && !MetaData.ReferenceEquals(tbl1.metaData, tbl2.metaData))
			{
				throw new Exception("Metadata not compatible for performing 2 arg BinaryOperationOnAllKeyFigures");
			}
			if (tbl2 == null || tbl2.IsEmpty || tbl2.RowCount == 0 || tbl2.KeyFigureFields.nLength == 0)
			{
				return new MatrixTable(tbl1);
			}
			// tbl1 is supposed to be N:1 mapping over tbl2, thus to find attribute matches columns of tbl2 must be a subset of tbl1 and tbl2 must contain the common columns as unique
			if (!Vector<string>.IfV2containsV1(tbl2.ColumnNames, tbl1.ColumnNames))
			{
				throw new Exception("Column names of tbl2 must be a subset of tbl1 for performing 2 arg BinaryOperationOnAllKeyFigures");
			}
			if (!tbl2.IsUniqueAttributeRows)
			{
				throw new Exception("Table 2 must have entirely unique rows for performing 2 arg BinaryOperationOnAllKeyFigures");
			}

			string MethodName = MethodBase.GetCurrentMethod().Name;
			// In this overload the checks above run before the wait, so a rejected call never
			// holds the semaphore.
			HelpCalcs.Wait_SemaTableFunc(MethodName);
			try
			{
				List<int>[] MatchingRowsTbl1, MatchingRowsTbl2;
				tbl1.AttributeMatchToTable(tbl2, out MatchingRowsTbl1, out MatchingRowsTbl2, JokerMatchesAllvalues, TextJoker, NumJoker);

				MatrixTable Returntable = new MatrixTable(tbl1);

				// call the function MyFunc on each row with the keyfigures of tbl2 being processed for each call of MyFunc
				MatrixTable newTbl2 = tbl2;
				TextVector keyFigures = newTbl2.KeyFigureFields;
				double val1;
				for (int i = 0; i < Returntable.RowCount; i++)
				{
					if (MatchingRowsTbl2[i].Count > 0) // there was a match of tbl1 row to tbl2
					{
						for (int k = 0; k < keyFigures.nLength; k++)
						{
							val1 = (double)MyFunc((double)Returntable.GetKeyFigValue(keyFigures[k], i), 
																			(double)newTbl2.GetKeyFigValue(keyFigures[k], MatchingRowsTbl2[i][0]), OtherParameters);
							Returntable.SetKeyFigValue(keyFigures[k], i, val1);
						}
					}
					else
					{
						for (int k = 0; k < keyFigures.nLength; k++)
						{
							val1 = (double)MyFunc((double)Returntable.GetKeyFigValue(keyFigures[k], i), ApplyToRest, OtherParameters);
							Returntable.SetKeyFigValue(keyFigures[k], i, val1);
						}
					}
				}

				return Returntable;

			}
			catch (Exception e)
			{
				throw new Exception("Error in calculating 2 arg BinaryOperationOnAllKeyFigures of two tables " + e.Message);
			}
			finally
			{
				HelpCalcs.Release_SemaTableFunc(MethodName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable AddAllKeyFigures(MatrixTable tbl1, MatrixTable tbl2, double AddToRest = 0.00, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
		{
			return BinaryOperationOnAllKeyFigures(tbl1, tbl2, Utility.ScalarAdd, AddToRest, JokerMatchesAllvalues, TextJoker, NumJoker);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable operator +(MatrixTable tbl1, MatrixTable tbl2)  // no missing value by default
		{
			// Unmatched rows get 0 added, so they keep their values.
			return AddAllKeyFigures(tbl1, tbl2, 0.00, false, "ALL", 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable SubtractAllKeyFigures(MatrixTable tbl1, MatrixTable tbl2, double SubtractFromRest = 0.00, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
		{
			return BinaryOperationOnAllKeyFigures(tbl1, tbl2, Utility.ScalarSubtract, SubtractFromRest, JokerMatchesAllvalues, TextJoker, NumJoker);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable operator -(MatrixTable tbl1, MatrixTable tbl2) // no missing value by default
		{
			// Unmatched rows have 0 subtracted, so they keep their values. Matched rows take tbl1
			// minus tbl2.
			return SubtractAllKeyFigures(tbl1, tbl2, 0.00, false, "ALL", 0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable MultiplyAllKeyFigures(MatrixTable tbl1, MatrixTable tbl2, double MultiplyRestWith = 1.0, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
		{
			return BinaryOperationOnAllKeyFigures(tbl1, tbl2, Utility.ScalarMultiply, MultiplyRestWith, JokerMatchesAllvalues, TextJoker, NumJoker);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MatrixTable operator *(MatrixTable tbl1, MatrixTable tbl2) // 1 is chosen strictly as Matrix unit
		{
			// Unmatched rows are multiplied by 1, so they keep their values. Matched rows take the
			// product, e.g. 10 * 1.5 = 15.
			return MultiplyAllKeyFigures(tbl1, tbl2, 1.00, false, "ALL", 0);
		}
	}
}
