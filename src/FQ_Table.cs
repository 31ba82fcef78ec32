/*
 * Wraps a single DataTable that is filled from an Excel sheet through OLE DB, copied from another
 * DataTable, or built from text, date and numeric matrices. Columns fall into three groups by
 * their .NET type: String columns are attributes, DateTime columns are dates, and double, long or
 * int columns are key figures. The static partition methods copy chosen columns or rows into new
 * instances. The matrix methods split a table into one matrix per group, and the four-matrix
 * constructor rebuilds a table from them. Dates become numbers through DateFunctions.DateToNumber
 * on the way out and come back through NumberToDate on the way in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NorviMex
{
    class FQ_Table
    {
        /// <summary>
        /// The only state. Every property and method reads this table, and the static helpers also
        /// write to the private table of the new instance they build.
        /// </summary>
        private DataTable dataTable;

        #region Constructors...
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FQ_Table()
        { dataTable = new DataTable(); return; }
        //--------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FQ_Table( String Filepath, String SheetName )
        {
            // Any failure is replaced by ExcelReadException, so the driver's own message and
            // exception type do not reach the caller. A failed load throws out of the constructor,
            // so no half-built instance is returned.
            try
            {
                // Following is the code for Excel Connection 
                string pathName = String.Format( "Provider=Microsoft.ACE.OLEDB.12.0;Data Source={0};Extended Properties=\"Excel 12.0;HDR=Yes;MAXSCANROWS=0;IMEX=1;\";", Filepath );
                // Closing brackets are removed from the sheet name so that it cannot end the
                // bracketed identifier early. The "$" suffix refers to the whole worksheet.
                OleDbDataAdapter da = new OleDbDataAdapter( "SELECT * FROM [" + SheetName.Replace( "]", "" ) + "$] ", pathName );
                dataTable = new DataTable();
                // "IMEX=1;" parameter is important. It is used to specify 'mixed' format reading as there
                //           is no clarity whether the fields are numeric or character. Specifying "IMEX=1;" 
                //           guides the driver to decide the field types.
                // By specifying extended parameter as HDR=Yes; in the connection string to treat first row as headers,
                // to ensure that driver does not ignore first row as containing headers when the column values are empty.
                // Specifying MAXSCANROWS=0 in the extended attributes will scan all rows and not rely on default 8 rows.
                //--
                da.FillSchema( dataTable, SchemaType.Source );
                // FillSchema runs first so that the column types reported by the driver are in
                // place before the rows are loaded. Those types then decide which group each
                // column falls into for the field-name properties.
                da.Fill( dataTable );

            }
            catch (Exception)
            {
                throw new ExcelReadException();
            }
            return;
        }
        //--------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FQ_Table( DataTable dt ) {dataTable = dt.Copy(); return;}
        //--------

        /// <summary>
        /// The inverse of TableToMatrix: ColumnNames lists the text columns, then the date
        /// columns, then the numeric columns, in the column order of the three matrices.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FQ_Table( TextVector ColumnNames, TextMatrix AttributeValues, NumMatrix DateValues, KeyMatrix KeyFigValues )
        {
            // An empty matrix counts as zero columns, whatever its nCols reports.
            int nText=AttributeValues.IsEmpty ? 0 : AttributeValues.nCols, nDate=DateValues.IsEmpty ? 0 : DateValues.nCols, nKey=KeyFigValues.IsEmpty ? 0 : KeyFigValues.nCols;
            // One name is needed per column across all three groups. For example, 1 text, 2 date
            // and 3 key columns need exactly 6 names.
            if(ColumnNames.nLength != nText+nDate+nKey){throw new VectorLengthException();}
            // The row count is taken from the largest matrix. Each non-empty matrix is read at
            // every row index up to that count, so their row counts should agree.
            int nRows=Math.Max(AttributeValues.nRows, Math.Max(DateValues.nRows, KeyFigValues.nRows));

            dataTable = new DataTable();
            // A column's type comes from its position alone. With nText=1, nDate=1 and nKey=1, j=0
            // is String, j=1 is DateTime and j=2 is double.
            for(int j=0; j<ColumnNames.nLength; ++j)
            { dataTable.Columns.Add(ColumnNames[j], j<nText ? typeof(String) : j<nText+nDate ? typeof(DateTime) : typeof(double)); }
            for(int i=0; i<nRows; ++i)
            {
                DataRow row=dataTable.NewRow();
                for(int j=0; j<nText; ++j){ row[j]=AttributeValues[i,j]; }
                // Dates are stored as numbers in the matrix and turned back into DateTime values
                // here.
                for(int j=0; j<nDate; ++j){ row[nText+j]=NorviMex.DateFunctions.NumberToDate(DateValues[i,j]); }
                for(int j=0; j<nKey; ++j){ row[nText+nDate+j]=KeyFigValues[i,j]; }
                dataTable.Rows.Add(row);
            }
            return;
        }
        //--------
        #endregion

        #region Propertiess...
        public TextVector ColumnNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An instance with no columns yields an empty vector rather than a zero-length one
                // built from the count.
                if( dataTable == null || dataTable.Columns.Count == 0 ) {return(new TextVector());}
                //--
                TextVector clNames = new TextVector( dataTable.Columns.Count );
                for( Int32 i=0; i<dataTable.Columns.Count; ++i ) { clNames[i] = dataTable.Columns[i].ColumnName; }
                return( clNames );
            }
        }
        //--------
        public int ColumnCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { 
                if(dataTable == null){return(0);} 
                return( dataTable.Columns.Count ); 
            }
        }
        //--------
        public int RowCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(dataTable == null){return(0);} 
                return( dataTable.Rows.Count );
            }
        }
        //--------
        public DataTable DataTable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Returns the internal table itself, not a copy, so changes made through it change
                // this instance.
                return( dataTable );
            }
        }
        //--------
        public Boolean IsEmpty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {if(dataTable == null || dataTable.Columns.Count == 0) {return(true);} return(false);}
        }
        public TextVector TextFieldNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(IsEmpty){return(new TextVector());}

                List<string> aStrings=new List<string>();
                // Only an exact String type counts, so a column read as another type is left out
                // of the attribute group.
                for(int i=0; i<ColumnCount; i++){ if(dataTable.Columns[i].DataType==typeof(System.String)){aStrings.Add(dataTable.Columns[i].ColumnName);} }

                return(new TextVector(aStrings.ToArray()));
            }
        }
        //--------
        public TextVector DateFieldNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(IsEmpty){return(new TextVector());}

                List<string> aStrings=new List<string>();
                for(int i=0; i<ColumnCount; i++){ if(dataTable.Columns[i].DataType==typeof(System.DateTime)){aStrings.Add(dataTable.Columns[i].ColumnName);} }

                return(new TextVector(aStrings.ToArray()));
            }
        }
        //--------
        public TextVector NumericFieldNames
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(IsEmpty){return(new TextVector());}

                List<string> aStrings=new List<string>();
                // Only double, long and int columns count as numeric. Types such as decimal or
                // float fall into no group, so TableToMatrix leaves them out.
                for(int i=0; i<ColumnCount; i++)
                {
                    Type colType = dataTable.Columns[i].DataType;
                    if(colType==typeof(double) || colType==typeof(long) || colType==typeof(int)){aStrings.Add(dataTable.Columns[i].ColumnName);}
                }

                return(new TextVector(aStrings.ToArray()));
            }
        }
        //--------
        public DataRow this[int RowInd]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The DataRow returned is live, so writes to it change this table.
                return(dataTable.Rows[RowInd]);
            }
        }
        //--------
        public DataColumn this[string ColumnName]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return(dataTable.Columns[ColumnName]);
            }
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type GetColumnDataType(string ColumnName)
        {
            return(dataTable.Columns[ColumnName].DataType);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetElement<T>(Int32 ColInd, Int32 RowInd)
        {
            // The requested type must match the column type exactly. Asking for int from a double
            // column throws even when the value would fit. A DBNull cell passes this check but
            // then fails the cast.
            if(typeof(T) != dataTable.Columns[ColInd].DataType){throw new IncompatipleDataTypeException();}
            return((T)dataTable.Rows[RowInd][ColInd]);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T GetElement<T>(String ColumnName, Int32 RowInd)
        {
            if(typeof(T) != dataTable.Columns[ColumnName].DataType){throw new IncompatipleDataTypeException();}
            return((T)dataTable.Rows[RowInd][ColumnName]);
        }
        #endregion

        #region Table partition... 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FQ_Table Partition_Column(FQ_Table Tb, TextVector ColumnNames)
        {
            // The name-based and index-based overloads check their inputs in the same order: a
            // table, then a non-empty selector, then uniqueness. Duplicate names would otherwise
            // fail when the column is added.
            if (Tb == null || Tb.IsEmpty) {throw new System.Exception("A table should be defined.");}
            if (ColumnNames == null || ColumnNames.IsEmpty) {throw new System.Exception("At least one column name should be defined.");}
            if (!TextVector.IsUnique(ColumnNames)) {throw new System.Exception("Column names in the index vector should be unique.");}

            // The result's columns follow the order of ColumnNames, not the source order, and each
            // keeps its source type.
            FQ_Table rTb = new FQ_Table();
            for (int i = 0; i < ColumnNames.nLength; ++i)
            {
                if (!Tb.dataTable.Columns.Contains(ColumnNames[i])) { throw new FieldNotFoundInTable(); }
                rTb.dataTable.Columns.Add(ColumnNames[i], Tb.dataTable.Columns[ColumnNames[i]].DataType);
            }
            for (int j = 0; j < Tb.dataTable.Rows.Count; ++j)
            {
                // The new table starts with no rows, so the row just added sits at index j, in
                // line with source row j.
                rTb.dataTable.Rows.Add();
                for (int i = 0; i < ColumnNames.nLength; ++i)
                {
                    rTb.dataTable.Rows[j][ColumnNames[i]] = Tb.dataTable.Rows[j][ColumnNames[i]];
                }
            }
            return (rTb);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FQ_Table Partition_Column(FQ_Table Tb, NumVector ColumnIndices)
        {
            if (Tb == null || Tb.IsEmpty) {throw new System.Exception("A table should be defined.");}
            if (ColumnIndices == null || ColumnIndices.IsEmpty) {throw new System.Exception("At least one column name should be defined.");}
            // Unique indices give distinct column names, because the source table's names are
            // already distinct.
            if (!NumVector.IsUnique(ColumnIndices)) {throw new System.Exception("Index values in the index vector should be unique.");}

            FQ_Table rTb = new FQ_Table();
            for (int i = 0; i < ColumnIndices.nLength; ++i)
            {
                // Each index is checked on its own before its column is added. A bad index
                // therefore throws partway through building a table that is then dropped.
                if(ColumnIndices[i]<0 || ColumnIndices[i]>=Tb.dataTable.Columns.Count){throw new ImproperIndexValue();}
                rTb.dataTable.Columns.Add(Tb.dataTable.Columns[ColumnIndices[i]].ColumnName, Tb.dataTable.Columns[ColumnIndices[i]].DataType);
            }
            for (int j = 0; j < Tb.dataTable.Rows.Count; ++j)
            {
                rTb.dataTable.Rows.Add();
                for (int i = 0; i < ColumnIndices.nLength; ++i)
                {
                    rTb.dataTable.Rows[j][i] = Tb.dataTable.Rows[j][ColumnIndices[i]];
                }
            }
            return (rTb);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FQ_Table Partition_Row(FQ_Table Tb, NumVector RowIndices)
        {
            // An empty RowIndices gives a table with no columns, which IsEmpty reports as empty.
            // It does not give a table with the source columns and no rows.
            if(Tb.IsEmpty){throw new EmptyTableException();}
            if(RowIndices.IsEmpty){return(new FQ_Table());}

            // Both bounds are checked up front from the vector's minimum and maximum, so every
            // later row lookup is in range.
            if(RowIndices.toArray.Min()<0 || RowIndices.toArray.Max()>=Tb.dataTable.Rows.Count){throw new ImproperIndexValue();}

            FQ_Table rTb = new FQ_Table();
            // Reconstruction of table header by column definitions from the source table... 
            for(int i=0; i<Tb.dataTable.Columns.Count; ++i)
            {
                rTb.dataTable.Columns.Add(Tb.dataTable.Columns[i].ColumnName, Tb.dataTable.Columns[i].DataType);
            }
            //-----
            for(int j=0; j<RowIndices.nLength; ++j)
            {
                // Rows follow the order of RowIndices, and repeats are allowed. For example,
                // indices [2, 0, 2] give source rows 2, 0 and 2, in that order.
                rTb.dataTable.Rows.Add();
                for(int i=0; i<Tb.dataTable.Columns.Count; ++i)
                {
                    rTb.dataTable.Rows[j][i] = Tb.dataTable.Rows[RowIndices[j]][i];
                }
            }
            return(rTb);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FQ_Table Partition(FQ_Table Tb, TextVector ColumnNames, NumVector RowIndices)
        {
            // Columns are chosen first, so a name missing from Tb fails before any row index is
            // checked.
            FQ_Table tTb=Partition_Column(Tb, ColumnNames);
            return(Partition_Row(tTb, RowIndices));
        }
        #endregion

        #region Table to matrices...
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TableToMatrix(FQ_Table Tb, out TextVector ColumnNames, out TextMatrix AttributeValues, out NumMatrix DateValues, out KeyMatrix KeyFigValues )
        {
            // A table that has columns but no rows is also rejected here, although the
            // single-group helpers accept it.
            if(Tb.IsEmpty || Tb.RowCount==0){throw new EmptyTableException();}

            // The names are grouped as text, then date, then numeric, not in table order. For
            // example, columns Qty(double), Region(string) and Start(DateTime) give the names
            // Region, Start, Qty. This matches the column order of the three matrices and the
            // layout the four-matrix constructor expects.
            ColumnNames=new TextVector();
            ColumnNames=TextVector.Append(ColumnNames, Tb.TextFieldNames);
            ColumnNames=TextVector.Append(ColumnNames, Tb.DateFieldNames);
            ColumnNames=TextVector.Append(ColumnNames, Tb.NumericFieldNames);

            // Each helper returns an empty matrix when its group has no columns. The four-matrix
            // constructor counts such a matrix as zero columns.
            AttributeValues = AttributesToMatrix(Tb);
            DateFieldsToMatrix(Tb, out DateValues);
            KeyFiguresToMatrix(Tb, out KeyFigValues);
            return;
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextMatrix AttributesToMatrix(FQ_Table Tb)
        {
            if(Tb.IsEmpty){throw new EmptyTableException();}

            //--
            TextVector cols=Tb.TextFieldNames;
            if(cols.nLength==0 || Tb.RowCount==0){return(new TextMatrix());}

            //--
            TextMatrix rMat=new TextMatrix(Tb.RowCount, cols.nLength);

            for (int i=0; i<Tb.RowCount; ++i)
            {
                for(int j=0; j<cols.nLength; ++j)
                {
                    // Each cell must hold a string. A DBNull cell in a text column fails this
                    // cast.
                    rMat[i,j]=(String)Tb.dataTable.Rows[i][cols[j]];
                }
            }
            return(rMat);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextMatrix AttributesToMatrix(FQ_Table Tb, TextVector AttributeNames)
        {
            if(Tb.IsEmpty){throw new EmptyTableException();}
            if(AttributeNames.IsEmpty){throw new VectorEmptyException();}
            if(!TextVector.IsUnique(AttributeNames)){throw new IndexVectorNotUniqueException();}

            //--
            TextVector tCols=Tb.TextFieldNames;
            // Only text columns are accepted. A name that exists in the table but belongs to
            // another group fails this check.
            if(!TextVector.IfV2containsV1(AttributeNames, tCols)){throw new FieldNotFoundInTable();}
            
            //--
            if(Tb.RowCount==0){return(new TextMatrix());}

            //--
            TextMatrix rMat=new TextMatrix(Tb.RowCount, AttributeNames.nLength);
            for (int i=0; i<Tb.RowCount; ++i)
            {
                for(int j=0; j<AttributeNames.nLength; ++j)
                {
                    rMat[i,j]=(String)Tb.dataTable.Rows[i][AttributeNames[j]];
                }
            }
            return(rMat);
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KeyFiguresToMatrix(FQ_Table Tb, out KeyMatrix KeyFig)
        {
            if(Tb.IsEmpty){throw new EmptyTableException();}

            //--
            TextVector tCols=Tb.NumericFieldNames;

            // Numeric columns of type long or int are widened to double here. Rebuilding through
            // the constructor therefore makes every key column a double.
            if(tCols.nLength==0 || Tb.RowCount==0){KeyFig=new KeyMatrix(); return;}

            //--
            KeyFig=new KeyMatrix(Tb.RowCount, tCols.nLength);
            for (int i=0; i<Tb.RowCount; ++i)
            {
                for(int j=0; j<tCols.nLength; ++j)
                {
                    KeyFig[i,j]=Convert.ToDouble(Tb.dataTable.Rows[i][tCols[j]]);
                }
            }
            return;
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KeyFiguresToMatrix(FQ_Table Tb, TextVector KeyFigNames, out KeyMatrix KeyFig)
        {
            if(Tb.IsEmpty){throw new EmptyTableException();}
            if(KeyFigNames.IsEmpty){throw new VectorEmptyException();}
            if(!TextVector.IsUnique(KeyFigNames)){throw new IndexVectorNotUniqueException();}

            //--
            TextVector tCols=Tb.NumericFieldNames;
            // The names must be numeric columns of the table. Their order in KeyFigNames sets the
            // matrix column order.
            if(!TextVector.IfV2containsV1(KeyFigNames, tCols)){throw new FieldNotFoundInTable();}

            //--
            if(Tb.RowCount==0){KeyFig=new KeyMatrix(); return;}

            //--
            KeyFig=new KeyMatrix(Tb.RowCount, KeyFigNames.nLength);
            for (int i=0; i<Tb.RowCount; ++i)
            {
                for(int j=0; j<KeyFigNames.nLength; ++j)
                {
                    KeyFig[i,j]=Convert.ToDouble(Tb.dataTable.Rows[i][KeyFigNames[j]]);
                }
            }
            return;
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DateFieldsToMatrix(FQ_Table Tb, out NumMatrix Dates)
        {
            if(Tb.IsEmpty){throw new EmptyTableException();}

            //--
            TextVector tCols=Tb.DateFieldNames;

            // No date columns, or no rows, gives an empty matrix instead of one with zero width.
            if(tCols.nLength==0 || Tb.RowCount==0){Dates=new NumMatrix(); return;}

            //--
            Dates=new NumMatrix(Tb.RowCount, tCols.nLength);
            for (int i=0; i<Tb.RowCount; ++i)
            {
                for(int j=0; j<tCols.nLength; ++j)
                {
                    // The cast requires a real DateTime in each cell, and DateToNumber turns it
                    // into the number that NumberToDate in the constructor turns back.
                    Dates[i,j]=NorviMex.DateFunctions.DateToNumber((DateTime)Tb.dataTable.Rows[i][tCols[j]]);
                }
            }
            return;
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DateFieldsToMatrix(FQ_Table Tb, TextVector DateFieldNames, out NumMatrix Dates)
        {
            if(Tb.IsEmpty){throw new EmptyTableException();}
            if(DateFieldNames.IsEmpty){throw new VectorEmptyException();}
            if(!TextVector.IsUnique(DateFieldNames)){throw new IndexVectorNotUniqueException();}

            //--
            TextVector tCols=Tb.DateFieldNames;
            // Date names are checked against the table's DateTime columns only. The matrix columns
            // follow the order of DateFieldNames.
            if(!TextVector.IfV2containsV1(DateFieldNames, tCols)){throw new FieldNotFoundInTable();}

            //--
            if(Tb.RowCount==0){Dates=new NumMatrix(); return;}

            //--
            Dates=new NumMatrix(Tb.RowCount, DateFieldNames.nLength);
            for (int i=0; i<Tb.RowCount; ++i)
            {
                for(int j=0; j<DateFieldNames.nLength; ++j)
                {
                    Dates[i,j]=NorviMex.DateFunctions.DateToNumber((DateTime)Tb.dataTable.Rows[i][DateFieldNames[j]]);
                }
            }
            return;
        }
        #endregion

        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReleaseObject(Object o)
        {
            // Releases the runtime callable wrapper of a COM object. Exceptions, such as one
            // raised for an object that is not a COM object, are swallowed.
            try
            {
                Marshal.ReleaseComObject(o); o=null;
            }
            catch (Exception ) {o = null;}
            finally
            {
                // A full garbage collection is forced whether or not the release succeeded.
                GC.Collect();
            }
            return;
        }

        #region Development utilities...
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PrintToConsole(DataTable dt)
        {
            // Writes go through System.Diagnostics.Debug, so they reach the attached trace
            // listeners and are left out of builds that do not define DEBUG. The column headers
            // come first, each followed by a tab.
            for(int j=0; j<dt.Columns.Count; ++j)
            {
                Debug.Write(dt.Columns[j].ColumnName + "\t");
            }
            Debug.WriteLine("");
            for (int i=0; i<dt.Rows.Count; ++i)
            {
                for(int j=0; j<dt.Columns.Count; ++j)
                {
                    // A cell's text comes from string concatenation, so DBNull prints as an empty
                    // string.
                    Debug.Write(dt.Rows[i][j] + "\t");
                }
                Debug.WriteLine("");
            }
            Debug.WriteLine("");
            return;
        }
        //--------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PrintToConsole()
        {
            // Prints the live internal table. A null table fails on the first access to its
            // columns.
            PrintToConsole(this.dataTable);
            return;
        }
        #endregion
    }
}
