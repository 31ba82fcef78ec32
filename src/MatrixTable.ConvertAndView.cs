/*
 * Adds yearly date sampling to the table, converts tables to and from System.Data.DataTable, and
 * uses that form for XML and CSV files and for viewer forms. It also rounds key figures,
 * aggregates away an attribute, copies a field value from an offset row, and keeps obsolete
 * helpers for comparing tables and matching rows. Every export and view path first calls
 * ToDataTable and passes the result to FQ_DataTable_Extensions. Imports fill a DataTable first,
 * convert it back and then call HelpCalcs.CheckTableRowSize. Field types always come from the
 * MetaData, looked up by column name, and every conversion branches on that FieldType.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace NorviMex
{
	public sealed partial class MatrixTable
	{ 
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal MatrixTable SampleDatesYearly_A(string SourceDateField, string TargetDateField, int
		                                         FirstDayOfRange, int LastDayOfRange, SearchLogic search_logic, int MaxDistance, NumVector AllowYearDays, NumVector AllowWeekDays, PeriodCondition PeriodCond = PeriodCondition.None)
		{                                                                                                                  
			// The argument, existence and type checks below all run before the semaphore is taken
			// at the wait call. A failure here therefore throws without reaching the finally block
			// that releases it.
			if (SourceDateField == null || SourceDateField == "") { throw new Exception("MatrixTable.SampleDatesYearly -- specified date attribute is blank");   }
			if (TargetDateField == null || TargetDateField == "") { throw new Exception("MatrixTable.SampleDatesYearly -- specified date attribute is blank");   }

			if (!this.IfFieldExists(SourceDateField)) { throw new Exception("MatrixTable.SampleDatesYearly -- date field " + SourceDateField + " does not exist"); }
			if (this.IfFieldExists(TargetDateField)) { throw new Exception("MatrixTable.SampleDatesYearly -- result date field " + TargetDateField + " already exits"); }
			
			
			MetaData cmdata = metaData;
			
			if (cmdata.GetFieldType(SourceDateField) != FieldType.DateAttribute) { throw new Exception("MatrixTable.SampleDatesYearly -- field " + SourceDateField + " is not a date"); }

			// The target field is registered in the shared metadata before its type is checked. A
			// name already known with another type passes the add step and then fails the check
			// that follows.
			cmdata.AddFieldIfNew(TargetDateField, FieldType.DateAttribute);
			
			if (cmdata.GetFieldType(TargetDateField) != FieldType.DateAttribute) { throw new Exception("MatrixTable.SampleDatesYearly -- field " + TargetDateField + " is not a date"); }
			
			// The check counts text plus numeric attribute fields together. A table with one text
			// and one date field passes; a table with only a date field fails.
			if (TextAttributeFields.nLength + NumAttributeFields.nLength < 2) { throw new Exception("MatrixTable.SampleDatesYearly -- table must have 2 attribute fields (at least one date)"); }
			
			string methodname = System.Reflection.MethodBase.GetCurrentMethod().Name;

			// The wait is keyed by the method name and is paired with the release in the finally
			// block. Any exit from the try block, including a thrown exception, releases it.
			HelpCalcs.Wait_SemaTableFunc(methodname);

			try
			{
				NumVector DateSample;

				// Builds the list of candidate dates between the two day numbers, filtered by the
				// allowed days of the year and of the week. An empty sample aborts the method.
				DateFunctions.GenerateYearlySampleDates(FirstDayOfRange, LastDayOfRange, AllowYearDays, AllowWeekDays, out DateSample);

				if (DateSample == null || DateSample.IsEmpty) { throw new Exception("MatrixTable.SampleDatesYearly -- DateSampling is empty"); }

				// generate Field-Lists
				TableFields fieldsnodate = TableFields.CreateEmptyTableFields(cmdata);

				// fieldsnodate holds the source date field plus every key-figure field. It is
				// handed to GetSubTables_sec, which yields the subtables and dataformat; row i of
				// dataformat is later attached to the output of subtable i.
				fieldsnodate.AddNewField(SourceDateField);
				
				// otherfields holds only the key-figure fields. These are the columns carried from
				// the matched source rows into the result.
				TextVector otherfields = this.keyFigFields;

				foreach (string str in otherfields.toArray)
				{
					fieldsnodate.AddNewField(str);
				}

				// split tables, create results table, collect other columns
				MatrixTable cmTbl = this;
				MatrixTable[] subtables;

				MatrixTable dataformat;
				MatrixTable othercolstable;
				
				GetSubTables_sec(cmTbl, fieldsnodate, out dataformat, out subtables);

				MatrixTable resultstable = new MatrixTable();

				TextVector.SetDifference(cmTbl.ColumnNames, fieldsnodate.ColumnNames);
				
				bool ifsuccess = true;
				string errorstr = "";

				// Append datepoints per subtable group / cluster
				NumVector groupdates;
				NumVector rdates;
				NumVector rcomplement;
				NumMatrix sheet;
				MatrixTable packet;
				
				// The order here decides where the sheet columns land. Column one of the sheet
				// (the sample dates) goes to TargetDateField and column two (the matched dates)
				// goes to SourceDateField.
				TableFields resultfields = TableFields.CreateEmptyTableFields(cmdata);

				resultfields.AddNewField(TargetDateField);
				resultfields.AddNewField(SourceDateField);
				
				for (int i = 0; i < subtables.Length; i++)
				{
					// Each subtable is sampled on its own. Its source dates are the pool that the
					// sampler matches against the shared DateSample.
					groupdates = subtables[i].GetColumnNumericAttribute(SourceDateField);

					// Returns the chosen source dates in rdates and, in rcomplement, the row
					// indexes of the subtable used to pick key-figure values below. Success is
					// reported through ifsuccess and errorstr rather than by throwing.
					DateFunctions.SimpleDateSampler(groupdates, DateSample, search_logic, PeriodCond, MaxDistance, out rdates, out rcomplement, out ifsuccess, out errorstr);
					
					if (!ifsuccess) { throw new Exception("DateSampling failed, MSG: " + errorstr + "methode")  ;}
					
					// add rdates to dif numcolumns dataformat packet
					sheet = NumMatrix.AppendMatrix(NumVector.VectorToOneDimMatrix(DateSample, RowColDirection.ColByCol), NumVector.VectorToOneDimMatrix(rdates, RowColDirection.ColByCol), MatrixAlignment.nHorizontal);
					
					// Without key-figure fields an empty table is appended instead, so the packet
					// keeps only the two date columns plus the grouping row.
					if (!otherfields.IsEmpty && otherfields.nLength > 0)
					{
						// select table cells
						othercolstable = subtables[i].SelectRows(rcomplement).SelectColumns(otherfields);
					}
					else
					{
						othercolstable = new MatrixTable();
					}

					// The packet has no text or key-figure matrices; only the two date columns in
					// sheet fill it.
					packet = CreateTableWithMatrices_A(resultfields, new TextMatrix(), sheet, new KeyMatrix());
										
					// add to result
					if (!packet.IsEmpty)
					{
						// Per packet, the selected key-figure columns are appended side by side,
						// then the group row i of dataformat is repeated onto every row. The rows
						// are then stacked onto the running result.
						resultstable = AppendRowsToTable(resultstable, packet.AppendColumns(othercolstable).AppendColumnsWithRepeatedRows(dataformat.GetTableRow(i)));
					}
				}

				return resultstable;
			}
			catch (System.Exception ex)
			{
				// Only the inner message is kept in the rethrown exception; its type and stack are
				// replaced by a plain Exception.
				throw new System.Exception("MatrixTable.SampleDatesYearly failed: " + ex.Message);
			}     
			finally
			{
				HelpCalcs.Release_SemaTableFunc(methodname);
			}
		}

		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static MatrixTable SampleDatesYearly_A(MatrixTable Tbl, string SourceDateField, string TargetDateField, int FirstDayOfRange, int LastDayOfRange, SearchLogic search_logic, int MaxDistance, NumVector AllowYearDays, NumVector AllowWeekDays, PeriodCondition PeriodCond = PeriodCondition.None)
		{
			// Null and empty tables are rejected here. The instance method does not check
			// emptiness itself.
			if (Tbl == null || Tbl.IsEmpty)
			{ throw new Exception("MatrixTable.SampleDatesYearly_A error: table is blank"); }
			
			return Tbl.SampleDatesYearly_A(SourceDateField, TargetDateField,
			                               FirstDayOfRange, LastDayOfRange, 
			                               search_logic, MaxDistance, 
			                               AllowYearDays, AllowWeekDays, PeriodCond);
		}             
		
		

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[Obsolete]
		internal void PrintToConsole()
		{
			// Builds a temporary FQ_Table from the column names and the three matrices and prints
			// that.
			FQ_Table temptable = new FQ_Table(ColumnNames, textAttribMatrix, numAttribMatrix, keyFigMatrix);

			temptable.PrintToConsole();
			// just a wrapper
		}
		

		
		////////////////////////////  some conversations  /////////////////////////////
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public DataTable ToDataTable()
		{
			try
			{
				DataTable mytable = new DataTable();
				
				// An empty table yields a DataTable with no columns and no rows.
				if (IsEmpty) return mytable;
				
				TextVector cdata = ColumnNames;
				
				FieldType ctype;

				// Column types follow the metadata: text becomes String, integer becomes Int32,
				// date becomes DateTime and key figure becomes Double. Any other field type
				// throws.
				for (int c = 0; c < cdata.nLength; c++)
				{
					ctype = this.metaData.GetFieldType(cdata[c]);
				
					switch (ctype)
					{
						case FieldType.TextAttribute: mytable.Columns.Add(cdata[c], typeof(System.String)); break;
						case FieldType.IntegerAttribute: mytable.Columns.Add(cdata[c], typeof(System.Int32));  break;
						case FieldType.DateAttribute: mytable.Columns.Add(cdata[c], typeof(System.DateTime)); break;
						case FieldType.KeyFigure: mytable.Columns.Add(cdata[c], typeof(System.Double)); break;
						default:
							throw new ImproperFieldTypeException();
					}
				}
				
				TableRow crow;
				for (int r = 0; r < RowCount; r++)
				{
					crow = GetTableRow(r);

					// Rows.Add() appends a blank row. Since the DataTable started empty, its index
					// equals r and it is filled by that index.
					mytable.Rows.Add();
					
					for (int i = 0; i < cdata.nLength; i++)
					{
						ctype = this.metaData.GetFieldType(cdata[i]);

						switch (ctype)
						{
							case FieldType.TextAttribute: mytable.Rows[r][cdata[i]] = crow.GetTextAttrib(cdata[i]); break;
							case FieldType.IntegerAttribute: mytable.Rows[r][cdata[i]] = crow.GetNumAttrib(cdata[i]); break;
							// Dates are held as numbers in the table and turned into DateTime here
							// through DateFunctions.NumberToDate. DateToNumber does the reverse on
							// import.
							case FieldType.DateAttribute: mytable.Rows[r][cdata[i]] = DateFunctions.NumberToDate(crow.GetNumAttrib(cdata[i])); break;
							case FieldType.KeyFigure: mytable.Rows[r][cdata[i]] = crow.GetKeyFigure(cdata[i]); break;
							default:
								throw new ImproperFieldTypeException();
						}
					}
				}
				
				return mytable;
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.ToDataTable failed" + ex.Message);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataTable Export_To_DataTable(MatrixTable tbl)
		{
			return tbl.ToDataTable();
		}
		
		
		
		// from data table: 
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static MatrixTable Import_from_DataTable(DataTable dtable, MetaData md, string TextReplaceNull = "NULL", int NumReplaceNull = 0, double KeyFigReplaceNull = 0.0)
		{
			// A null table or one with no columns gives an empty MatrixTable, not an error.
			if (dtable == null || dtable.Columns.Count == 0) { return new MatrixTable(); }
				
			TableFields fields = new TableFields(md);
			
			FieldType ctype;

			for (int i = 0; i < dtable.Columns.Count; i++)
			{
				// The field type comes from md by column name; the DataTable's own column type is
				// ignored here. A column whose type matches no case below is neither added as a
				// field nor read in the row loop.
				ctype = md.GetFieldType(dtable.Columns[i].ColumnName);
				
				switch (ctype)
				{
					case FieldType.TextAttribute:
					case FieldType.IntegerAttribute:
					case FieldType.DateAttribute:
					case FieldType.KeyFigure:
						fields.AddNewField(dtable.Columns[i].ColumnName);
						break;
						
					case FieldType.Undefined:
						// This throw sits outside the try block further down, so it reaches the
						// caller unwrapped.
						throw new Exception("MatrixTable.Import_from_DataTable failed: invalid source field " + dtable.Columns[i].ColumnName);
				}
			}
			
			MatrixTable tbl = new MatrixTable(fields);
			
			string tattrib = "";
			int nattrib = 0;
			double kff = 0.0;

			TableRow trow;

			try
			{
				for (int r = 0; r < dtable.Rows.Count; r++)
				{
					trow = new TableRow(fields);

					for (int c = 0; c < dtable.Columns.Count; c++)
					{
						ctype = md.GetFieldType(dtable.Columns[c].ColumnName);

						switch (ctype)
						{
							case FieldType.TextAttribute:
								// DBNull and null cells take the replacement values. With the
								// defaults, a missing text becomes "NULL", a missing integer or
								// date becomes 0 and a missing key figure becomes 0.0.
								if (dtable.Rows[r][c] == null || Convert.IsDBNull(dtable.Rows[r][c])) { tattrib = TextReplaceNull; }
								else { tattrib = dtable.Rows[r][c].ToString(); }

								trow.SetTextAttrib(dtable.Columns[c].ColumnName, tattrib);
								break;

							case FieldType.IntegerAttribute:
								if (dtable.Rows[r][c] == null || Convert.IsDBNull(dtable.Rows[r][c])) { nattrib = NumReplaceNull; }
								else { nattrib = Convert.ToInt32(dtable.Rows[r][c].ToString()); }

								trow.SetNumAttrib(dtable.Columns[c].ColumnName, nattrib);
								break;

							case FieldType.DateAttribute:
								if (dtable.Rows[r][c] == null || Convert.IsDBNull(dtable.Rows[r][c])) { nattrib = NumReplaceNull; }
								else
								{
									// DateTime columns are converted with DateToNumber. Any other
									// column type is unboxed with (int), which only works when the
									// cell holds a boxed Int32; a long or a string throws
									// InvalidCastException.
									if (dtable.Columns[c].DataType == typeof(System.DateTime))
									{ nattrib = DateFunctions.DateToNumber((System.DateTime)dtable.Rows[r][c]); }
									else
									{ nattrib = (int)dtable.Rows[r][c]; }
								}

								trow.SetNumAttrib(dtable.Columns[c].ColumnName, nattrib);
								break;

							case FieldType.KeyFigure:
								if (dtable.Rows[r][c] == null || Convert.IsDBNull(dtable.Rows[r][c])) { kff = KeyFigReplaceNull; }
								else { kff = Convert.ToDouble(dtable.Rows[r][c]); }

								trow.SetKeyFigure(dtable.Columns[c].ColumnName, kff);
								break;
						}
					}

					// AddRowToTable returns the grown table, so the result must be assigned back
					// to tbl.
					tbl = tbl.AddRowToTable(trow);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("TableSolo.ImportFromDatatable failed: " + ex.Message);
			}
			HelpCalcs.CheckTableRowSize(tbl);
			
			return tbl;
		}

		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Export_table_to_XML(MatrixTable tbl, string Filename, string FileDir = "", bool IfAddTimeStamp = true)
		{
			try
			{
				// The file is written from the DataTable form, so column types follow the mapping
				// in ToDataTable. IfAddTimeStamp is passed through unchanged.
				DataTable dtable = tbl.ToDataTable();
	
				FQ_DataTable_Extensions.FQ_StoreTableAsXMLfile(dtable, Filename, FileDir, IfAddTimeStamp);
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.Export_table_to_XML failed : " + ex.Message);
			}
		}
		
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static MatrixTable Import_table_from_XML(MetaData md, string Filename, string FileDir = "", string TextReplaceNull = "NULL", int NumReplaceNull = 0, double KeyFigReplaceNull = 0.0)
		{
			try
			{
				DataTable tble = new DataTable();
				
				// Reading goes into a fresh DataTable. Conversion then uses
				// FQ_ConvertToMatrixTable with the caller's null replacements rather than
				// Import_from_DataTable.
				tble = FQ_DataTable_Extensions.FQ_ReadTableFromXMLfile(tble, Filename, FileDir);

				MatrixTable result = FQ_DataTable_Extensions. FQ_ConvertToMatrixTable(tble, md, TextReplaceNull, NumReplaceNull, KeyFigReplaceNull);
				
				HelpCalcs.CheckTableRowSize(result);
				
				return result;
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.Import_table_from_XML failed : " + ex.Message);
			}
		}
		
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Export_to_CSVfile(MatrixTable tbl, string filepath)
		{
			try
			{
				// Same DataTable step as the XML export; the CSV writer receives the explicit
				// path.
				DataTable dtable = tbl.ToDataTable();

				FQ_DataTable_Extensions.FQ_ExportToCSVfile(dtable, filepath);
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.Export_to_CSVfile failed: " + ex.Message);
			}
		}
		
		
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void Export_to_CSVfile(MatrixTable tbl)
		{
			try
			{
				DataTable dtable = tbl.ToDataTable();
			
				// No path is given here, so the destination is left to FQ_ExportToCSVfile.
				FQ_DataTable_Extensions.FQ_ExportToCSVfile(dtable);
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.Export_to_CSVfile failed: " + ex.Message);
			}
		}
		

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static MatrixTable Import_from_CSVfile(MetaData md, string filepath)
		{
			try
			{
				DataTable dtable = new DataTable();
				
				dtable = FQ_DataTable_Extensions.FQ_ImportFromCSVfile(dtable, md, filepath);

				// Import_from_DataTable is called with its default null replacements ("NULL", 0
				// and 0.0); this method offers no way to change them.
				MatrixTable result = Import_from_DataTable(dtable, md);
	
				HelpCalcs.CheckTableRowSize(result);
				
				return result;
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.Import_from_CSVfile failed: " + ex.Message);
			}
		}
		
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Form_TableViewer View_MatrixTable(MatrixTable tbl, string header)
		{
			// Has no try block of its own, so a conversion failure surfaces with the message from
			// ToDataTable.
			DataTable dtable = tbl.ToDataTable();
	
			return FQ_DataTable_Extensions.FQ_ViewTable(dtable, header);
		}

		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Form_TableViewer ViewTable(string header)
		{
			return View_MatrixTable(this, header);
		}
		
		
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Form_TableViewer View_MatrixTable2(MatrixTable tbl, string header)
		{
			DataTable dtable = tbl.ToDataTable();
	
			// Same as View_MatrixTable but shown through FQ_ViewTable2.
			return FQ_DataTable_Extensions.FQ_ViewTable2(dtable, header);
		}
		
		

		
		// function allows to make selection of column order
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Form_TableViewer View_MatrixTable(MatrixTable tbl, string header, TextVector OrderedFields)
		{
			try
			{
				DataTable dtable = tbl.ToDataTable();
			
				// The DataTable is rearranged by FQ_PartitionColumn using OrderedFields before it
				// is shown.
				dtable = FQ_DataTable_Extensions.FQ_PartitionColumn(dtable, OrderedFields);
				
				return FQ_DataTable_Extensions.FQ_ViewTable(dtable, header);
			}
			catch (Exception ex)
			{
				throw new Exception("MatrixTable.ViewTable failed: " + ex.Message);
			}
		}
		

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Form_TableViewer ViewTable(string header, TextVector OrderedFields)
		{
			return View_MatrixTable(this, header, OrderedFields);
		}
		
    
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static MatrixTable Round(MatrixTable tbl, int DigitCount)
    {
    	try
    	{
    		// Math.Round with no MidpointRounding argument rounds halves to even: with two digits
    		// 0.125 becomes 0.12, and with zero digits 2.5 becomes 2. A DigitCount outside 0 to 15
    		// makes Math.Round throw, which is wrapped here.
    		return MatrixTable.TransformKeyFigures(tbl, (a=>Math.Round(a, DigitCount)));
    	}
    	catch (Exception ex)
    	{
    		throw new Exception("MatrixTable.Round failed " + ex.Message);
    	}
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static MatrixTable Round(MatrixTable tbl, int DigitCount, string KeyFigure)
    {
    	try
    	{
    		// The single field name fills both field arguments of TransformKeyFigures.
    		return MatrixTable.TransformKeyFigures(tbl, (a=>Math.Round(a, DigitCount)), KeyFigure, KeyFigure);
    	}
    	catch (Exception ex)
    	{
    		throw new Exception("MatrixTable.Round failed " + ex.Message);
    	}
    }
    
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static MatrixTable AggregateAttribute(MatrixTable tbl, string AttributeField, AggregateOption AggrOpt = AggregateOption.nSum)
    {
    	if (tbl == null || tbl.IsEmpty) { throw new Exception("MatrixTable.AggregateAttribute failed: table is blank"); }
    	if (AttributeField == null || AttributeField == "") 
    	{ throw new Exception("MatrixTable.AggregateAttribute failed: attribute field is blank"); }
    	
    	FieldType calcfieldtype = tbl.GetFieldType(AttributeField);
    	
    	// Only date, integer and text fields may be removed; naming a key figure fails here.
    	if (calcfieldtype != FieldType.DateAttribute && calcfieldtype != FieldType.IntegerAttribute && calcfieldtype != FieldType.TextAttribute) 
    	{ throw new Exception("MatrixTable.AggregateAttribute failed: specified field is not an attribute field"); }
    	if (tbl.KeyFigureFields.IsEmpty) 
    	{ throw new Exception("MatrixTable.AggregateAttribute failed: table has no keyfigure columns"); }
    
    	try
    	{
			// The named attribute column is dropped first. Aggregation with the chosen option (sum
			// by default) then runs over the remaining columns through AggregateAllKeyFigures.
			MatrixTable cnmtbl = ExcludeColumns(tbl, TextVector.CreateVectorWithElements(AttributeField));
	    	
	    	return AggregateAllKeyFigures(cnmtbl, null, AggrOpt);
    	}
		catch (Exception ex)
		{
			throw new Exception("MatrixTable.AggregateAttribute failed: " + ex.Message); 
		}
    }
    
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static MatrixTable InsertFieldValueFromAnotherRow(MatrixTable InputTbl, string FieldName1, string FieldName2, int RowOffset)
    {
    	if (InputTbl == null || InputTbl.IsEmpty) 
    	{ throw new Exception("MatrixTable.InsertFieldValueFromAnotherRow failed: table is blank"); }
    	
    	MetaData fieldtypes = InputTbl.metaData;
    
    	// FieldName1 must be a column of the table. FieldName2 must be known in the metadata but
    	// not yet a column, and both must share one field type.
    	if (InputTbl.GetFieldType(FieldName1) == FieldType.Undefined) 
    	{ throw new Exception("MatrixTable.InsertFieldValueFromAnotherRow failed: Field " + FieldName1 + " doesn't exist"); }
    	if (!MetaData.IfFieldExists(fieldtypes, FieldName2)) 
    	{ throw new Exception("MatrixTable.InsertFieldValueFromAnotherRow failed: Field " + FieldName2 + " hasn't been specified sepearately beforehand"); }
    	if (InputTbl.GetFieldType(FieldName2) != FieldType.Undefined) 
    	{ throw new Exception("MatrixTable.InsertFieldValueFromAnotherRow failed: Field " + FieldName2 + " already exists"); }
    	
    	
    	if (fieldtypes.GetFieldType(FieldName1) != fieldtypes.GetFieldType(FieldName2))
    	{
    		throw new Exception("MatrixTable.InsertFieldValueFromAnotherRow failed: both fields must have the same attribute type");
    	}
    	

    	// The new column starts with blank defaults: "", 0 or 0.0 according to its type. Rows read
    	// from mytbl then already carry FieldName2.
    	MatrixTable mytbl = InsertNewColumn(InputTbl, FieldName2, "", 0, 0.0);
    	
    	MatrixTable result = CreateEmptyTable(mytbl.tableFields);
    	
    	int rowcount = mytbl.RowCount;
    	
    	
    	TableRow zrow;
    	TableRow erow;
    	for (int n = 0; n < rowcount; n ++)
    	{
			zrow = mytbl.GetTableRow(n);
			// Rows whose partner row n + RowOffset falls outside the table are left out of the
			// result. With 5 rows and RowOffset 1, rows 0 to 3 are kept, row 0 receives row 1's
			// FieldName1 value, and row 4 is dropped. With RowOffset -2, rows 0 and 1 are dropped.
			if (n + RowOffset < 0 || n + RowOffset > rowcount - 1) { continue; }
			erow = mytbl.GetTableRow(n + RowOffset);

			TableRow.SetFieldValue(zrow, FieldName2, TableRow.GetFieldValue(erow, FieldName1));

			result = AddRowToTable(result, zrow);
    	}
    	return result;
    }
    
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    [Obsolete]
	private bool IfEqualToTable(MatrixTable tbl, bool Flag1 = true, bool Flag2 = true)
	{
		// Two empty tables count as equal before any field check is made.
		if (IsEmpty && tbl.IsEmpty) { return true; }
		if (!this.IfIdenticalFields(tbl, true)) { return false; }
		if (RowCount != tbl.RowCount) { return false; }

		MatrixTable othertbl;
		
		// When the check with false fails, the other table's columns are selected in this table's
		// column order. Rows can then be compared position by position.
		if (!this.IfIdenticalFields(tbl, false))
		{	othertbl = tbl.SelectColumns(ColumnNames); }
		else
		{ othertbl = tbl; }

		// usedrows stops one row of the other table from matching two rows here, so duplicates
		// must occur equally often. For example, [A, A] against [A, B] fails on the second A. The
		// nested scan with List.Contains grows roughly with the cube of the row count.
		var usedrows = new List<int>();
		bool found;
		TableRow currow;
		for (int m = 0; m < RowCount; m++)
		{
			currow = GetTableRow(m);
			found = false;
			for (int n = 0; n < (RowCount); n++)
			{
				if (!usedrows.Contains(n))
				{
					if (currow.IsEqualExact(othertbl.GetTableRow(n), false))
					{
						usedrows.Add(n);
						found = true;
						break;
					}
				}
			}
			if (!found) {return false;}
		}
		return true;  // every row of the first table occurred exactly once as a row of the second table 
	}
	
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	[Obsolete]
	private static bool IfEqualTables(MatrixTable tbl1, MatrixTable tbl2, bool Flag1 = true, bool Flag2 = true) 
	{
		return tbl1.IfEqualToTable(tbl2, Flag1, Flag2);
	}
	
	// This convenience function is also available at the class level with a different format.
	[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	internal MatrixTable TransformTable(TransformTableFunc2_OP MyFunc, TableFields OutputTblFields, params object[] OtherParameters) //not public
    {
    	MatrixTable result;
    	MatrixTable tbl = this;
    	try
    	{
    		// The delegate receives this table, the required output fields and the extra
    		// parameters. Its exceptions are wrapped with the method name.
    		result = MyFunc(tbl, OutputTblFields, OtherParameters);
    	}
    	catch (Exception ex)
    	{
    		throw new Exception("TableSolo.TransformTable failed: " + ex.Message);
    	}
    	
    	// The delegate's result must have exactly the requested field structure; otherwise the
    	// call fails even though the delegate itself succeeded.
    	if (!OutputTblFields.IsEqual(result.tableFields))
    	{
    		throw new Exception("TableSolo.TransformTable failed: the resulting table structure does not match the required output structure");
    	}
    	
    	return result;
    }
    
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	[Obsolete]
	public static MatrixTable TransformTable(MatrixTable tbl, TransformTableFunc2_OP MyFunc, TableFields OutputTblFields, params object[] OtherParameters)
	{
    	return tbl.TransformTable(MyFunc, OutputTblFields, OtherParameters);
	}

    
    // Outputs:  index vector of table rows, which are identical to the specified table row
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	[Obsolete]
    internal NumVector MatchToRow_OLD(TableRow trow)
    {
    	if (trow == null || trow.IsEmpty) { throw new Exception("TableSolo.MatchToRow failed: specified row is blank "); }
    	
    	TextVector columns = trow.ColumnNames;
    	
    	MatrixTable tbl;
    	
    	try
    	{
    		// If the columns differ, only the row's columns are selected from this table. The
    		// check below then confirms they line up with the row's column order.
    		if (!this.IfIdenticalFields(trow, false))
    		{
    			tbl = this.SelectColumns(columns);
    		}
    		else { tbl = this; }
    	}
    	catch(Exception ex)
    	{
    		// The error is reported before the original exception is thrown on.
    		Utility.ReportError("TableSolo.MatchToRow failed: consider this method with tables where the headers are not in the same order");
    		throw ex;
    	}
    	
    	if (!Vector<string>.IsEqual(tbl.ColumnNames, trow.ColumnNames, false))
    	{ throw new Exception("TableSolo.MatchToRow failed: Field structures don't match"); }
    	
    	TextVector istxt = trow.TextAttribValues;
    	NumVector isnum = trow.NumAttribValues;
    	KeyVector isffk = trow.KeyFigValues;
    	
    	TextMatrix txmtrx = tbl.TextAttribValues;
    	NumMatrix intmtrx = tbl.numAttribMatrix;
    	KeyMatrix ffmtrx = tbl.keyFigMatrix;
    	
    	NumVector rtxt = new NumVector();
    	NumVector rnum = new NumVector();
    	NumVector rffk = new NumVector();
    	
    	// starting index table, Then get the intersection
    	NumVector res = new NumVector(0, 1, tbl.RowCount);
    	
    	// Each part of the row (text attributes, numeric attributes, key figures) narrows the
    	// candidate indexes by intersection. An empty match at any step returns an empty vector at
    	// once.
    	if (!txmtrx.IsEmpty)
    	{
	    	rtxt = TextMatrix.MatchRows(txmtrx, istxt, false);
	    	if (rtxt.IsEmpty) { return new NumVector(); }
	    	
	    	
	    	res = NumVector.Intersection(res, rtxt);
	    	if (res.IsEmpty) { return new NumVector(); }
    	}
    	
    	if (!isnum.IsEmpty)
    	{
	    	rnum = NumMatrix.MatchRows(intmtrx, isnum, false);
	    	if (rnum.IsEmpty) { return new NumVector(); }
	    	
	    	res = NumVector.Intersection(res, rnum);
	    	if (res.IsEmpty) { return new NumVector(); }
    	}
    	
    	if (!isffk.IsEmpty)
    	{
	    	rffk = KeyMatrix.MatchRows(ffmtrx, isffk, false);
	    	if (rffk.IsEmpty) { return new NumVector(); }
	    	
	    	res = NumVector.Intersection(res, rffk);
    	}

    	// The remaining indexes are the rows that matched every part that was checked.
    	return res;
    }

 
	}
}
