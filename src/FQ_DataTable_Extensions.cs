/*
 * Adds extension methods to DataTable. They turn a table into tab-separated text, copy a chosen
 * set of columns, sort rows through a DataView, show the table in a viewer form, and save or load
 * it as an XML schema plus data or as semicolon-separated text. The CSV import picks each column's
 * type by looking up the header name in a MetaData object. The matrix conversion hands the table
 * to MatrixTable. Most methods catch any exception and throw a new plain Exception whose message
 * adds the method name, so only the inner message survives. The methods share no state.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions; // Regular expressions
using System.Collections.Generic;



namespace NorviMex
{
    public static class FQ_DataTable_Extensions
    {


        /// <summary>
        /// Builds a text dump: a line of column names, a line of dashes, then one line per row,
        /// with each value followed by a tab. A null table or one without columns returns the text
        /// "Table was empty" instead of throwing. A table with columns but no rows gives only the
        /// header and the dashes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string FQ_ConvertToString(this DataTable tbl)
        {
            try
            {
                if (tbl == null || tbl.Columns.Count == 0)
                {
                    return "Table was empty";
                }

                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < tbl.Columns.Count; i++)
                {
                    sb.Append(tbl.Columns[i].ColumnName + "\t");
                }
                sb.AppendLine();


                // The dash count is the header line's length, including the line break AppendLine
                // just added, plus one per column. For example, columns "a" and "bb" give
                // "a\tbb\t" (5) plus a two-character Windows line break, plus 2, which makes 9
                // dashes.
                int lowerlimit = sb.ToString().Length + tbl.Columns.Count;
                for (int i = 0; i < lowerlimit; i++)
                {
                    sb.Append("-");
                }
                sb.AppendLine();

                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    for (int j = 0; j < tbl.Columns.Count; j++)
                    {
                        // DBNull cells print as empty text, because DBNull.ToString returns an
                        // empty string.
                        sb.Append(tbl.Rows[i][j].ToString() + "\t");
                    }
                    sb.AppendLine();
                }
                return sb.ToString();
            }
            catch (Exception e_Exp)
            {
                // Only the message is carried over; the original exception type and stack trace
                // are not attached.
                throw new Exception("Error in ConvertToString: " + e_Exp.Message);
            }
        }





        // ********** MatrixTable



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static MatrixTable FQ_ConvertToMatrixTable(this DataTable tbl, MetaData md, string TextReplaceNull = "NULL", int NumReplaceNull = 0, double KeyFigReplaceNull = 0)
        {
            // Forwards the table, metadata and the three null-replacement values for text, integer
            // and key-figure cells unchanged to MatrixTable.Import_from_DataTable.
            return MatrixTable.Import_from_DataTable(tbl, md, TextReplaceNull, NumReplaceNull, KeyFigReplaceNull);
        }





        // ********** PartitionColumn


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataTable FQ_PartitionColumn(this DataTable tbl, TextVector ColumnNames)
        {
            // Returns a new table that holds only the named columns, in the order given by
            // ColumnNames, with the source data types and the same number of rows.
            try
            {
                if (tbl == null || tbl.Columns.Count == 0)
                {
                    throw new Exception("Argument is a null DataTable object in DataTable.FQ_PartitionColumn.");
                }

                
                // Empty or repeated name lists are rejected before any column is built;
                // DataColumnCollection.Add would also throw on a repeated name.
                if(ColumnNames.IsEmpty)
                {
                    throw new VectorEmptyException();
                }

                if(!TextVector.IsUnique(ColumnNames))
                {
                    throw new VectorNotUniqueException();
                }


                DataTable NewTbl = new DataTable();

                for (int n = 0; n < ColumnNames.nLength; n++)
                {
                    // Every name is checked against the source before it is added, so a missing
                    // column stops the copy before any row is filled.
                    if (!tbl.Columns.Contains(ColumnNames[n]))
                    {
                        throw new Exception("The following column is missing in the argument table in DataTable.FQ_PartitionColumn.");
                    }
                    NewTbl.Columns.Add(ColumnNames[n], tbl.Columns[ColumnNames[n]].DataType);
                }

                // Rows are first added empty and then filled by name. Row i of NewTbl lines up
                // with row i of tbl only because NewTbl starts with no rows.
                for (int i = 0; i < tbl.Rows.Count; i++)
                {
                    NewTbl.Rows.Add();
                    for (int k = 0; k < ColumnNames.nLength; k++)
                    {
                        NewTbl.Rows[i][ColumnNames[k]] = tbl.Rows[i][ColumnNames[k]];
                    }
                }
                return NewTbl;
            }
            catch (Exception e_Exp)
            {
                // Validation messages end up doubly prefixed, e.g. "Error in
                // DataTable.FQ_PartitionColumn: Argument is a null DataTable object...".
                throw new Exception("Error in DataTable.FQ_PartitionColumn: " + e_Exp.Message);
            }
        }








        /// <summary>
        /// Runs the viewer on a new thread with its own message loop via Application.Run, so the
        /// call returns at once and the caller needs no message loop. The returned form belongs to
        /// that thread, so touching it from the caller must go through Invoke. The thread is a
        /// foreground thread, so the process stays alive while the form is open, and any exception
        /// inside it is swallowed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Form_TableViewer FQ_ViewTable(this DataTable Tbl, string Header = "Table Viewer")
        {
            if (Tbl == null || Tbl.Columns.Count == 0)
            {
                throw new Exception("Error in DataTable.FQ_ViewTable: Table is null or empty.");
            }

            Form_TableViewer tw = new Form_TableViewer(Tbl, Header);
            // SetCompatibleTextRenderingDefault throws InvalidOperationException once any window
            // exists in the application. Ignoring it lets a second viewer still open.
            Thread th = new Thread(new ThreadStart(delegate { try { Application.EnableVisualStyles(); try { Application.SetCompatibleTextRenderingDefault(false); } catch (InvalidOperationException) { } Application.Run(tw); } catch (Exception) { } }));
            th.Start();
            return tw;
        }




        /// <summary>
        /// Shows the form non-modally on the calling thread, so it only stays responsive if that
        /// thread already runs a message loop, such as the UI thread of a Forms application.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static Form_TableViewer FQ_ViewTable2(this DataTable Tbl, string Header = "Table Viewer")
        {
            try
            {
                if (Tbl == null || Tbl.Columns.Count == 0)
                {
                    throw new Exception("Error in DataTable.FQ_ViewTable2: Table is null or empty.");
                }

                Form_TableViewer tw = new Form_TableViewer(Tbl, Header);

                tw.Show();
                return tw;
            }
            catch (Exception e)
            {
                throw new Exception("Error in DataTable.FQ_ViewTable2:" + e.Message);
            }

        }





        //*********************** FQ_StoreTableAsXMLfile



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void FQ_StoreTableAsXMLfile(this DataTable Tbl, string Filename, string FileDir = "", bool IfAddTimeStamp = true)
        {
            if (Tbl == null || Tbl.Columns.Count == 0)
            {
                throw new Exception("Table is null or empty in DataTable.FQ_StoreTableAsXMLfile.");
            }

            // DataTable.WriteXml and WriteXmlSchema need a table name, so the caller's TableName
            // is overwritten with Filename.
            Tbl.TableName = Filename;
            // The path is joined by plain concatenation, so FileDir must end with a directory
            // separator, e.g. "C:\data\" plus "prices".
            string str = FileDir + Filename;
            if (IfAddTimeStamp)
            {
                string tStr;
                DateTime now = DateTime.Now;
                tStr = now.ToLocalTime().ToString(); ;
                // The current-culture time text has each run of characters other than letters,
                // digits and underscore collapsed to a single underscore. Two saves with the same
                // name within the same second target the same files.
                tStr = Regex.Replace(tStr, "[^a-zA-Z0-9_]+", "_");

                str = str + "_" + tStr;
            }

            try
            {
                // The schema and data go to the same base path with .xsd and .xml endings, which
                // is the pair FQ_ReadTableFromXMLfile reads. Reading them back needs the full
                // stamped name.
                Tbl.WriteXmlSchema(str + ".xsd");
                Tbl.WriteXml(str + ".xml");
            }
            catch (Exception e_Exp)
            {
                throw new Exception("Error in DataTable.FQ_StoreTableAsXMLfile: " + e_Exp.Message);
            }
        }







        //*********************** FQ_ReadTableFromXMLfile




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataTable FQ_ReadTableFromXMLfile(this DataTable Tbl, string Filename, string FileDir = "")
        {
            // The extended table Tbl is neither read nor changed. A fresh table reads the schema
            // first, so column types come from the .xsd instead of being inferred from the data.
            DataTable FirstTable = new DataTable();

            string str = FileDir + Filename;

            try
            {
                FirstTable.ReadXmlSchema(str + ".xsd");
                FirstTable.ReadXml(str + ".xml");
            }
            catch (Exception e_Exp)
            {
                throw new Exception("Error in DataTable.FQ_ReadTableFromXMLfile: " + e_Exp.Message);
            }
            return FirstTable;
        }





        //*********************** FQ_Sort



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataTable FQ_Sort(this DataTable Tbl, string SortStr)
        {
            try
            {
                // SortStr uses DataView sort syntax, e.g. "Price DESC, Name". ToTable copies the
                // rows in sorted order into a new table and leaves Tbl's row order as it was.
                DataView dv = new DataView(Tbl);
                dv.Sort = SortStr;
                return dv.ToTable();
            }
            catch (Exception e_Exp)
            {
                throw new Exception("Error in DataTable.FQ_Sort: " + e_Exp.Message);
            }


        }






        //*********************** FQ_ExportToCSVfile



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void FQ_ExportToCSVfile(this DataTable Tbl, string filepath)
        {
            try
            {
                // An existing file is overwritten. Values are written without quoting, so reading
                // back with FQ_ImportFromCSVfile keeps the column count only if no value contains
                // a semicolon or line break.
                StreamWriter sw = new StreamWriter(filepath, false);

                int iColCount = Tbl.Columns.Count;

                // Write headers:
                for (int i = 0; i < iColCount; i++)
                {
                    // Writing the DataColumn itself writes its ToString text, which for a column
                    // without an expression is its name.
                    sw.Write(Tbl.Columns[i]);
                    if (i < iColCount - 1)
                    {
                        sw.Write(";");
                    }
                }
                sw.Write(sw.NewLine);




                // Write rows: 
                foreach (DataRow dr in Tbl.Rows)
                {

                    for (int i = 0; i < iColCount; i++)
                    {
                        // DBNull cells become nothing between separators. Other values use
                        // current-culture ToString, so 1.5 may be written as "1,5" and reads back
                        // correctly only under the same culture.
                        if (!Convert.IsDBNull(dr[i]))
                        {
                            sw.Write(dr[i].ToString());
                        }
                        if (i < iColCount - 1)
                        {
                            sw.Write(";");
                        }
                    }
                    sw.Write(sw.NewLine);
                }
                sw.Close();

            }
            catch (Exception e_Exp)
            {
                throw new Exception("Error in DataTable.FQ_ExportToCSVfile: " + e_Exp.Message);
            }



        }






        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static void FQ_ExportToCSVfile(this DataTable Tbl)
        {
            try
            {
                // Builds a file name in the temp folder stamped to the second, writes the table
                // there, then passes the path to Process.Start so the file opens in its associated
                // application.
                string tempPath = Path.GetTempPath();
                string filepath = tempPath + "QUANT_DT_Export_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".csv";


                // Failures from the inner overload are wrapped twice, so the message starts with
                // the method prefix repeated.
                FQ_ExportToCSVfile(Tbl, filepath);


                System.Diagnostics.Process.Start(filepath);

            }
            catch (Exception e_Exp)
            {
                throw new Exception("Error in DataTable.FQ_ExportToCSVfile: " + e_Exp.Message);
            }



        }








        //*********************** FQ_ImportFromCSVfile



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static DataTable FQ_ImportFromCSVfile(this DataTable Tbl, MetaData md, string filepath) // Function defined in extender "this DataTable Tbl".
        {

            // Import the text file:
            StreamReader StrReader;

            // Opening sits in its own try so that StrReader is always assigned before the finally
            // below can close it.
            try
            {
                StrReader = new StreamReader(File.OpenRead(filepath));
            }
            catch (Exception Exp)
            {
                throw new Exception("Error in DataTable.FQ_ImportFromTextfile 1: " + Exp.Message);
            }


            DataTable RetTbl = new DataTable();


            // Write temp. table:

            int lineCount = 0;

            try
            {

                string hStr;
                List<FieldType> ftList = new List<FieldType>();


                while (!StrReader.EndOfStream)
                {
                    lineCount++;

                    string temp = StrReader.ReadLine();
                    // Fields are split on every semicolon with no quote handling. A trailing
                    // semicolon adds an empty extra field.
                    string[] vals = temp.Split(';');

                    if (lineCount == 1) // Read header:
                    {
                        for (int i = 0; i < vals.Length; i++)
                        {
                            // Header names are lowercased before the metadata lookup and used as
                            // column names. Every name must be defined in md, or the import stops
                            // at the first unknown one.
                            hStr = vals[i].ToLower();
                            ftList.Add(md.GetFieldType(hStr));
                            if (ftList[i] == FieldType.Undefined)
                            {
                                throw new Exception("Error in DataTable.FQ_ImportFromCSVfile: Field \"" + hStr + "\" is not defined in Metadata object. The import csv file must use a header with field names stored in the argument's metadata object.");
                            }

                            switch (ftList[i])
                            {
                                case FieldType.TextAttribute:
                                RetTbl.Columns.Add(hStr, typeof(string));
                                break;

                                case FieldType.IntegerAttribute:
                                RetTbl.Columns.Add(hStr, typeof(int));
                                break;

                                case FieldType.DateAttribute:
                                RetTbl.Columns.Add(hStr, typeof(DateTime));
                                break;

                                case FieldType.KeyFigure:
                                RetTbl.Columns.Add(hStr, typeof(double));
                                break;


                                // A defined type outside the four handled ones adds to ftList but
                                // not to the columns. After that, every data row fails the
                                // column-count check, because vals.Length exceeds
                                // RetTbl.Columns.Count.
                                default:
                                break;
                            }


                        }

                    }


                    if (lineCount > 1) // Read data:
                    {
                        if (vals.Length != RetTbl.Columns.Count)
                        {
                            throw new Exception("Error in DataTable.FQ_ImportFromTextfile: Number of columns in csv-file does not conform with metadata table header.");
                        }

                        DataRow NewRow = RetTbl.NewRow();

                        for (int i = 0; i < vals.Length; i++)
                        {

                            // ftList[i] gives the type of cell i, because columns were added in
                            // header order.
                            switch (ftList[i])
                            {
                                case FieldType.TextAttribute:
                                NewRow[i] = vals[i];
                                break;

                                case FieldType.IntegerAttribute:
                                NewRow[i] = Convert.ToInt32(vals[i]);
                                break;

                                case FieldType.DateAttribute:
                                NewRow[i] = Convert.ToDateTime(vals[i]);
                                break;

                                case FieldType.KeyFigure:
                                NewRow[i] = Convert.ToDouble(vals[i]);
                                break;


                                default:
                                break;
                            }

                        }
                        // A row is added only after every cell has converted, so a failing line
                        // leaves no partial row behind.
                        RetTbl.Rows.Add(NewRow);
                    }


                } // End of while !StrReader.EndOfStream









                // A file with only a header gives a table with columns and no rows. An empty file
                // gives a table with no columns.
                return RetTbl;
            }
            catch (Exception Exp2)
            {
                throw new Exception("Error in DataTable.FQ_ImportFromTextfile 2: " + Exp2.Message);
            }
            finally
            {
                // Closes the reader both after the return and after any throw from the reading
                // loop.
                StrReader.Close();
            }



        }








    } // End of static class FQ_DataTable_Extensions
}
