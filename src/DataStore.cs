using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace NorviMex
{
    /// <summary>
    /// DataStore class which takes care of all the database activity.
    /// </summary>
    public sealed class DataStore
    {
        //A connection to the database
        private DbConnection dbConnection;

        // A database provider
        private DbProviderFactory dbFactory;

        // String indicating which database is used. Three possible options: "System.Data.SqlClient", "System.Data.Odbc" and "System.Data.OleDB"
        private string provider;

        // Name of the master table holding one row for each table instance
        private static readonly string MasterTableName;

        // Name of the system table for networks
        private static readonly string NetworkTableName;

        // Field definitions of the master table
        private static readonly string MasterTableFields;

        // Maximum length of the instance key string
        private static readonly int KeyInstanceFieldsMaxLength;

        // Maximum length of a network name
        private static readonly int MaxNetworkNameLength;

        // Maximum length of a node name
        private static readonly int MaxNodeNameLength;

        // Maximum length of the instance attribute string
        private static readonly int InstanceAttributesMaxLength;

        // Maximum length of a short description
        private static readonly int ShortDescriptionMaxLength;

        // Maximum length of a long description
        private static readonly int LongDescriptionMaxLength;

        // Field names that are reserved for the database system
        private static readonly TextVector ReservedFieldnames_Set;

        // Additional field definitions of every database table holding table instances
        private static readonly string DefaultSqlStrAdd;

        // Fields of a database table that are not part of the table data
        private static readonly TextVector SpecialFieldnames_Set;

        // Maximum number of rows in one INSERT statement
        private static readonly int MaxInstanceValueRows;

        // Maximum number of rows in one INSERT statement for OleDB
        private static readonly int MaxInstanceValueRowsForOleDB;

        /// <summary>
        /// All SQL in this class is built as text. Values pass through EscapeSql, and table names
        /// through the name checks. The builder methods return commands without running them, so
        /// WriteTableInstance and DeleteTableInstance can run several in one transaction.
        /// </summary>
        static DataStore()
        {
            MasterTableName = Tablenames.TableNameStr;
            NetworkTableName = Tablenames.NetworkNameStr;
            // The column order here fixes the order of SELECT * results. GetTimestampOfInstance
            // reads creation_date by position 4 (tablename 0, table_instance 1, network 2, node
            // 3), so no column may be inserted before it. read_only holds bool.ToString() text,
            // "True" or "False", and "False" is exactly the five characters VARCHAR(5) allows.
            MasterTableFields = "tablename		VARCHAR(50), "
                    + "table_instance	VARCHAR(255), "
                    + "network VARCHAR(50), "
                    + "node VARCHAR(50), "
                    + "creation_date	DATETIME, "
                    + "short_description	VARCHAR(50), "
                    + "long_description	VARCHAR(250), "
                    + "read_only VARCHAR(5), "
                    + "instance_attributes VARCHAR(255)";
            // Key and attribute strings are capped at 250 for the VARCHAR(255) columns that hold
            // them. Network, node and short description are capped at 50, and long description at
            // 250, matching their master table columns.
            KeyInstanceFieldsMaxLength = 250;
            MaxNetworkNameLength = 50;
            MaxNodeNameLength = 50;
            InstanceAttributesMaxLength = 250;
            ShortDescriptionMaxLength = 50;
            LongDescriptionMaxLength = 250;
            // These names are used by the master table and by the extra columns of every instance
            // table. CheckIfProperFieldName therefore refuses them as data field names.
            ReservedFieldnames_Set = TextVector.CreateVectorWithElements(new string[] { "tablename", "table_instance", "instance_attributes", "network", "node", "creation_date", "short_description", "long_description", "read_only", "table_id" });
            // The trailing comma lets the data field definitions follow directly inside CREATE
            // TABLE.
            DefaultSqlStrAdd = "table_instance		VARCHAR(255), network		VARCHAR(50), node		VARCHAR(50),";
            // Columns every instance table has besides its data. They are removed whenever data
            // columns are compared or read.
            SpecialFieldnames_Set = TextVector.CreateVectorWithElements(new string[] { "table_instance", "network", "node" });
            // Rows per INSERT before a new statement starts. The OleDB limit applies when the
            // provider name equals "System.Data.OleDB" ignoring case; every other provider gets
            // the large one.
            MaxInstanceValueRows = 500000;
            MaxInstanceValueRowsForOleDB = 900;
        }

        /// <summary>
        /// Create a connection to a DataBase. This constructor must be called before any databse can be accessed.
        /// /// </summary>
        /// <param name="Provider">
        /// The database provider to use. Three possible options are supported:"System.Data.SqlClient", "System.Data.Odbc" and "System.Data.OleDB"
        /// </param>
		public DataStore(string Provider)
        {
            // GetFactory throws for a provider name that is not registered, so a wrong name fails
            // here and not at the first query.
            dbFactory = DbProviderFactories.GetFactory(Provider);
            provider = Provider;
        }

        /// <summary>
        /// The database provider
        /// </summary>
        public string Provider { get { return provider; } }

        /// <summary>
        /// Double single quotes so that a value can be placed inside an SQL string literal
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null result placed between quotes in a C# concatenation yields '', an empty
            // literal, not SQL NULL. Callers that need NULL test for null themselves and write
            // NULL.
            if (value == null)
            {
                return null;
            }
            // Doubling is the standard SQL way to put a quote inside a string literal: it's
            // becomes it''s. Only single quotes are changed; every other character is left as it
            // is.
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Check if a name can be used as an SQL identifier without quoting
        /// </summary>
        private static bool IsSafeIdentifier(string name)
        {
            // Accepts letters, digits, underscore and dot only. In .NET, \w also accepts non-ASCII
            // letters and digits, and the dot admits names like schema.table. A name that passes
            // holds no quote, space or semicolon and is placed into SQL as it is.
            return name != null && System.Text.RegularExpressions.Regex.IsMatch(name, @"^[\w.]+$");
        }

        /// <summary>
        /// Open a connection to a database
        /// </summary>
        /// <param name="connectionString">
        /// the connection string used to access the database. A valid connection string for the microsoft SQL Server database version 2005 is for example:
        /// "Server=SERVERNAME;Database=DATABASENAME;Uid=USERNAME;Pwd=USERPASSWORD;"
        /// valid conncetion stings other providers can be found at
        /// https://www.connectionstrings.com/
        /// </param>
		public void OpenConnection(string connectionString)
        {
            // Every other database member but IfConnectionOpen uses dbConnection, which is null until
            // this runs, so they throw NullReferenceException if called before a connection is opened.
            dbConnection = dbFactory.CreateConnection();
            dbConnection.ConnectionString = connectionString;
            dbConnection.Open();
        }

        /// <summary>
        /// Close the currently open database connection.
        /// </summary>	
		public void CloseConnection()
        {
            dbConnection.Close();
        }

        /// <summary>
        /// Returns a string representing the current Connection state. The format of this info is
        /// database provider dependent.
        /// </summary>
        public string ConnectionState { get { return dbConnection.State.ToString(); } }

        /// <summary>
        /// Returns true if the ConnectionState is either "Open" or "Executing". False otherwise
        /// </summary>
        public bool IfConnectionOpen
        {
			get
            {
                // Compares the names of the ConnectionState enum values as text.
                if (dbConnection != null && (ConnectionState == "Open" || ConnectionState == "Executing"))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Indicates if a certain database exists in the current database system (MS SQL server only)
        /// </summary>
        /// <param name="DBName">
        /// The database to check for
        /// </param>
        /// <returns>
        /// True if the specified database was found, false if not found
        /// </returns>
		public bool CheckIfDatabaseExists(string DBName)
        {
            //Create query command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;

            // sys.databases and IF EXISTS are SQL Server syntax, so this check runs against that
            // server only. ExecuteScalar returns the first column of the first row, here 'TRUE' or
            // 'FALSE'.
            string sqlstr = "IF EXISTS(SELECT 1 FROM sys.databases WHERE name='" + EscapeSql(DBName) + "') SELECT 'TRUE' AS RESULT ELSE SELECT 'FALSE' AS RESULT";
            sqlCmd.CommandText = sqlstr;

            object o = sqlCmd.ExecuteScalar();
            bool res = (o.ToString() == "TRUE");

            return res;
        }

        /// <summary>
        /// Indicates if a certain database table exists.
        /// </summary>
        /// <param name="TableName">
        /// The database table to check for
        /// </param>
        /// <returns>
        /// True if the specified table was found, false if not found
        /// </returns>
		public bool CheckIfTableExists(string TableName)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }

            // Lowercased before the check and the query, so the name queried is always lower case.
            TableName = TableName.ToLower();

            // A name failing the identifier check is reported as absent, without sending a query.
            if (!IsSafeIdentifier(TableName))
            {
                return false;
            }

            try
            {
                //Create query command
                DbCommand sqlCmd = dbFactory.CreateCommand();
                sqlCmd.Connection = dbConnection;

                string sqlstr;
                // Existence is probed by querying the table itself. Any failure, a missing table
                // included, lands in the catch and gives false.
                sqlstr = "SELECT COUNT(*) FROM " + TableName;
                sqlCmd.CommandText = sqlstr;

                object o = sqlCmd.ExecuteScalar();

                int n = Convert.ToInt32(o.ToString());
                // COUNT(*) is never negative, so every successful query returns true.
                if (n >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Check if TableName is a proper table name according to DataStorePolicy. It has to be lower case,
        /// start with a letter and is only allowed to contain digits, numbers and '_'.
        /// </summary>
        /// <param name="TableName">
        /// The table name to be checked
        /// </param>
		internal static bool CheckIfProperTableName(string TableName)
        {
            // Null or empty strings are not OK
            if (TableName == null || TableName == "")
            {
                return false;
            }

            // Only lower case strings are OK
            TableName = TableName.ToLower();

            // System tables are not allowed
            if (TableName == MasterTableName || TableName == NetworkTableName)
            {
                return false;
            }

            /* 
             * Regular expression: 
             * "^" Matches the position at the beginning of the input string
             * "table" denotes the string "table" to be matched. Since RegExp are case sensitive, only "table" matches (note that we indicated above that only lowe case is OK)
             * "[a-z]" Matches any letter between "a" and "z"
             * "\w" Matches a digit, number and "_"
             * "*" Indicates zero or more matches of the preceding group
             * "$" Matches the position at the end of the input string.
             * This means that the full regular expression matches a string beginning with "table" and followedby a any number of combinations of
             * digits, letters and "_"
            */
            string pattern = @"^table[a-z]\w*$";
            // Examples: "tablefx_rates" passes, and so does "TableFx" after lowercasing. "table1"
            // fails because a letter must follow "table", and "fx_table" fails because it does not
            // start with "table".
            return System.Text.RegularExpressions.Regex.IsMatch(TableName, pattern);
        }

        /// <summary>
        /// Check if FieldName is a proper Field name according to DataStorePolicy. It has to be lower case,
        /// start with a letter and is only allowed to contain digits, numbers and '_'.
        /// </summary>
        /// <param name="FieldName">
        /// The Field name to be checked
        /// </param>
		internal static bool CheckIfProperFieldName(string FieldName)
        {
            // Null or empty strings are not OK
            if (FieldName == null || FieldName == "")
            {
                return false;
            }

            // Reserved names are not OK
            if (TextVector.IfValueFoundInSet(FieldName, ReservedFieldnames_Set,
                                             "Failed to search reserved field names"))
            {
                return false;
            }

            // Only lower case strings are OK
            FieldName = FieldName.ToLower();

            /* 
             * Regular expression: 
             * """^" Matches the position at the beginning of the input string
             * "[a-z]" Matches any letter between "a" and "z"
             * "\w" Matches a digit, number and "_"
             * "*" Indicates zero or more matches of the preceding group
             * "$" Matches the position at the end of the input string.
             * This means that the full regular expression matches a string beginning with a letter and followedby a any number of combinations of
             * digits, letters and "_"
            */
            string pattern = @"^[a-z]\w*$";
            // Examples: "rate" and "rate_2" pass; "2rate", "_rate" and "rate-2" fail.
            return System.Text.RegularExpressions.Regex.IsMatch(FieldName, pattern);
        }

        /// <summary>
        /// Check if node or network name is a proper name according to DataStorePolicy. It is allowed to contain
        /// any kind of character. The only forbidden value is null or an empty string
        /// </summary>
        /// <param name="str">
        /// The node or network name to be checked
        /// </param>
		internal static bool CheckIfProperNodeNetworkName(string str)
        {
            // Null or empty strings are not OK
            if (str == null || str == "")
            {
                return false;
            }

            /*
             * Regular expression
             * ".+" matches any character 1 to any number of times
             * So anything but an empty string is allowed
            */
            string pattern = @".+";
            // Without anchors, ".+" needs only one character other than a newline anywhere. Any
            // non-empty string passes unless it consists only of line breaks.
            return System.Text.RegularExpressions.Regex.IsMatch(str, pattern);
        }

        /// <summary>
        /// Check if an instance parameter is proper according to DataStorePolicy. Only empty strings or null
        /// are forbidden.
        /// </summary>
        /// <param name="str">
        /// The node or network name to be checked
        /// </param>
		internal static bool CheckIfProperInstanceParameter(string str)
        {
            // Null or empty strings are not OK
            if (str == null || str == "")
            {
                return false;
            }

            /*
             * Regular expression
             * ".+" matches any character 1 to any number of times
             * So anything but an empty string is allowed
            */
            string pattern = @".+";
            // Same test as CheckIfProperNodeNetworkName. A value made only of newline characters
            // is the only non-empty string refused.
            return System.Text.RegularExpressions.Regex.IsMatch(str, pattern);
        }

        /// <summary>
        /// Create master tables by invoking CREATE TABLE "table_name" SQL commands.
        /// The first table contains one row for each instance of any valid DB table. 
        /// It is only executed if the corresponding table does not already exist
        /// </summary>
		internal void CreateMasterTables()
        {
            //Create Master Table if not existing
            if (!CheckIfTableExists(MasterTableName))
            {
                string sqlstr = "CREATE TABLE " + MasterTableName + " (" + MasterTableFields + ")";

                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    try
                    {
                        sqlCmd.Connection = dbConnection;
                        sqlCmd.CommandText = sqlstr;
                        int aa = sqlCmd.ExecuteNonQuery();

                        Console.WriteLine("Master table " + MasterTableName + " created. Return=" + aa);
                    }
                    catch (System.Exception myException)
                    {
                        // Failures are written to the console and not thrown to the caller.
                        Console.WriteLine(myException.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Create a database table with the fields of a MatrixTable.
        /// </summary>
        /// <param name="tbl">
        /// The table whose fields define the database table
        /// </param>
        /// <param name="TableName">
        /// The name of the table to be created
        /// </param>
		internal DbCommand CreateDBTable(MatrixTable tbl, string TableName)
        {
            if (tbl == null || tbl.IsEmpty || tbl.RowCount == 0)
            {
                throw new Exception("Table must contain at least one row of data");
            }
            if (!CheckIfProperTableName(TableName))
            {
                throw new Exception("TableName " + TableName + " is not allowed. Regular expressions have to match 'Table[a-z][a-z or 0-9 or _]*'");
            }

            // A fresh list is passed because the overload sorts the list it receives in place.
            List<string> FieldNames = new List<string>();
            TextVector ColumnNames = tbl.ColumnNames;

            for (int i = 0; i < ColumnNames.nLength; ++i)
            {
                FieldNames.Add(ColumnNames[i]);
            }

            // Column types come from the table's own metaData, so every column needs a type there,
            // or the overload throws.
            return CreateDBTable(TableName, FieldNames, tbl.metaData);
        }

        /// <summary>
        /// Create a database table with the standard additional table definitions for table instances.
        /// </summary>
        /// <param name="TableName">
        /// The name of the table to be created
        /// </param>
        /// <param name="FieldNames">
        ///  A corresponding list of field names
        /// </param>
        /// <param name="md">
        /// Meta Data information about fields.
        /// </param>
		internal DbCommand CreateDBTable(string TableName, List<string> FieldNames, MetaData md)
        {
            // Adds table_instance, network and node ahead of the data columns. Every instance
            // INSERT names these three columns.
            string SqlStrAdd = DefaultSqlStrAdd;
            return CreateDBTable(TableName, FieldNames, md, SqlStrAdd);
        }

        /// <summary>
        /// Create a database table by invoking "CREATE TABLE..."  SQL commands.
        /// </summary>
        /// <param name="TableName">
        /// The name of the tables to be created: Either "table_name_1" or "table_name_2"
        /// </param>
        /// <param name="FieldNames">
        ///  A corresponding list of field names, either FieldNames_1 or FieldNames_2
        /// </param>
        /// <param name="md">
        /// Meta Data information about fields.
        /// </param>
        /// <param name="SqlStrAdd">
        /// Additional table definitions not to be defined as attributes or key figures.
        /// These have to be supplied as one SQL string containing all necessary lines.
        /// </param>
		internal DbCommand CreateDBTable(string TableName, List<string> FieldNames, MetaData md, string SqlStrAdd = null)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Meta data can not be empty");
            }
            if (FieldNames == null || FieldNames.Count == 0)
            {
                throw new Exception("Must supply at least one field name");
            }

            TableName = TableName.ToLower();

            // Check DataStorePolicy for allwoed table name
            if (!CheckIfProperTableName(TableName))
            {
                throw new Exception("TableName " + TableName + " is not allowed. Regular expressions have to match 'Table[a-z][a-z or 0-9 or _]*'");
            }

            // Sorts the caller's list in place; the columns are created in alphabetical order.
            FieldNames.Sort();

            TableName = TableName.ToLower();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("CREATE TABLE " + TableName + " (");

            if (SqlStrAdd != null)
            {
                sb.AppendLine(SqlStrAdd);
            }

            for (int i = 0; i < FieldNames.Count; ++i)
            {
                //Check field name according to DataStore policy
                string fieldname = FieldNames[i].ToLower();
                // Lowercased before the check, so field names given in mixed case create
                // lower-case columns.
                if (!CheckIfProperFieldName(fieldname))
                {
                    throw new Exception("FieldName " + fieldname + " is not allowed. Regular expressions have to match '[a-z][a-z or 0-9 or _]*'");
                }

                // Every INSERT sends values as text, so these column types decide how the database
                // converts them.
                FieldType ftype = MetaData.GetFieldType(md, fieldname);

                switch (ftype)
                {
                    case FieldType.DateAttribute: sb.Append(fieldname + "		DATETIME"); break;
                    case FieldType.IntegerAttribute: sb.Append(fieldname + "		INTEGER"); break;
                    case FieldType.KeyFigure: sb.Append(fieldname + "		DOUBLE PRECISION"); break;
                    case FieldType.TextAttribute: sb.Append(fieldname + "		VARCHAR(250)"); break;

                    case FieldType.Undefined:
                        throw new Exception("Type of Field " + fieldname + " is unknown. Please extend Meta Data Information");
                }

                // No comma after the last column. The list continues directly after the trailing
                // comma of SqlStrAdd.
                if (i != FieldNames.Count - 1)
                {
                    sb.AppendLine(",");
                }
            }

            sb.AppendLine(")");

            string sqlstr = sb.ToString();

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            // Returned unexecuted, so WriteTableInstance can run it inside its transaction
            // together with the inserts.
            return sqlCmd;
        }

        /// <summary>
        /// Check if DataTable has only fields that are allowed according to the meta data definitions. Given Csharp types have to
        /// be equal to database types.
        /// </summary>
        /// <param name="dt">
        /// The DataTable to be checked
        /// </param>
        /// <param name="md">
        /// </param>
		internal bool CheckIfFieldsInMetaData(DataTable dt, MetaData md, out string FalseMsg)
        {
            if (dt == null || dt.Columns.Count == 0)
            {
                throw new Exception("DataTable nust not be null or empty");
            }
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Meta data can not be empty");
            }

            //Check field names
            FalseMsg = "";
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                string datacolumnName;
                Type csharptype;

                datacolumnName = dt.Columns[i].ColumnName.ToLower();
                csharptype = dt.Columns[i].DataType;

                FieldType ft = MetaData.GetFieldType(md, datacolumnName);
                switch (ft)
                {
                    // Each field type demands its CLR column type: DateTime, Int32, Double or
                    // Single, and String. The first mismatch ends the check and is described in
                    // FalseMsg.
                    case FieldType.DateAttribute:
                        if (csharptype != Type.GetType("System.DateTime"))
                        {
                            FalseMsg = "Field " + datacolumnName + " must be of type DateTime. It is currently of type " + ft;
                            return false;
                        }
                        break;

                    case FieldType.IntegerAttribute:
                        if (csharptype != Type.GetType("System.Int32"))
                        {
                            FalseMsg = "Field " + datacolumnName + " must be of type Int32. It is currently of type " + ft;
                            return false;
                        }
                        break;

                    case FieldType.KeyFigure:
                        if (csharptype != Type.GetType("System.Double") && csharptype != Type.GetType("System.Single"))
                        {
                            FalseMsg = "Field " + datacolumnName + " must be of type Double or Single. It is currently of type " + ft;
                            return false;
                        }
                        break;

                    case FieldType.TextAttribute:
                        if (csharptype != Type.GetType("System.String"))
                        {
                            FalseMsg = "Field " + datacolumnName + " must be of type String. It is currently of type " + ft;
                            return false;
                        }
                        break;

                    // One column unknown to the metadata fails the whole table.
                    case FieldType.Undefined:
                        FalseMsg = "Field " + datacolumnName + " is not defined in the database. Please extend MetaData.";
                        return false;

                    default:
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Insert one instance of a certain type in a table into the table, splitting the rows into several
        /// INSERT statements if the number of rows exceeds the limit of the database provider.
        /// </summary>
        /// <param name="tbl">
        /// The table holding the data to insert
        /// </param>
        /// <param name="TableName">
        /// The name of the database table
        /// </param>
        /// <param name="InstanceKeys">
        /// The key fields of the instance of the corresponding DB table.
        /// </param>
        /// <param name="InstanceAttributes">
        /// The field values of all attributes. Not allowed to contain key figures.
        /// </param>
        /// <param name="network">
        /// The calculation network
        /// </param>
        /// <param name="node">
        /// The calculation node
        /// </param>
        private DbCommand InsertInstanceIntoDBTableInBatches(MatrixTable tbl, string TableName, TableRow InstanceKeys, TableRow InstanceAttributes = null, string network = null, string node = null)
        {
            if (tbl == null || tbl.IsEmpty || tbl.RowCount == 0)
            {
                throw new Exception("Table to write must contain at least one row of data");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance Keys can not be empty");
            }
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys");
            }

            TableName = TableName.ToLower();

            MetaData md = tbl.metaData;

            string KeyColumns_str = CreateFieldValueString(InstanceKeys);

            if (InstanceAttributes != null)
            {
                // Called for its checks, so invalid attributes throw here. The data rows do not
                // store the attributes.
                CreateFieldValueString(InstanceAttributes);
            }

            // OleDB gets the small batch size.
            int MaxRows = MaxInstanceValueRows;

            if (Provider.ToLower() == "System.Data.OleDB".ToLower())
            {
                MaxRows = MaxInstanceValueRowsForOleDB;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO " + TableName + " (");
            sb.Append("table_instance, network, node, ");

            TextVector FieldNames = TextVector.Sort(tbl.ColumnNames, SortOrder.Ascending);
            for (int i = 0; i < FieldNames.nLength; ++i)
            {
                sb.Append(FieldNames[i]);

                if (i != FieldNames.nLength - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.Append(") VALUES");

            // Captured before any row is added, so it is the bare "INSERT ... VALUES" header
            // repeated at each new statement.
            string columns_str = sb.ToString();

            // All rows go into one INSERT, separated by commas. At each row index that is a
            // positive multiple of MaxRows, the statement is closed with ';' and a new INSERT
            // header starts. With MaxRows 900 and 2000 rows, the breaks fall after indexes 900 and
            // 1800, giving statements of 901, 900 and 199 rows.
            for (int j = 0; j < tbl.RowCount; ++j)
            {
                sb.Append("(");

                // Every row repeats the instance key string, network and node. Rows of one
                // instance are found and deleted by these three values.
                sb.Append("'" + EscapeSql(KeyColumns_str) + "', ");

                if (network != null)
                {
                    sb.Append("'" + EscapeSql(network) + "', ");
                }
                else
                {
                    sb.Append("NULL, ");
                }

                if (node != null)
                {
                    sb.Append("'" + EscapeSql(node) + "', ");
                }
                else
                {
                    sb.Append("NULL, ");
                }

                for (int i = 0; i < FieldNames.nLength; ++i)
                {
                    string str;

                    if (md.GetFieldType(FieldNames[i]) == FieldType.DateAttribute)
                    {
                        str = DateFunctions.NumberToDate((int)tbl.GetFieldValue(FieldNames[i], j)).ToString("yyyyMMdd");
                    }
                    else
                    {
                        str = Convert.ToString(tbl.GetFieldValue(FieldNames[i], j), CultureInfo.InvariantCulture);
                    }

                    sb.Append("'" + EscapeSql(str) + "'");

                    if (i != FieldNames.nLength - 1)
                    {
                        sb.Append(", ");
                    }
                }

                sb.Append(")");

                if (j == tbl.RowCount - 1)
                {
                    sb.AppendLine(";");
                }
                else if (j != 0 && j % MaxRows == 0)
                {
                    sb.AppendLine(";");
                    sb.AppendLine(columns_str);
                }
                else
                {
                    sb.AppendLine(",");
                }
            }

            string sqlstr = sb.ToString();

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            return sqlCmd;
        }

        /// <summary>
        /// Insert one instance of a certain type in a table into the table.
        /// </summary>
        /// <param name="TableName">
        /// The name of the tables to be created: Either "table_name_1" or "table_name_2"
        /// </param>
        /// table
        /// <param name="InstanceKeys">
        /// The key fields of the instance of the corresponding DB table.
        /// </param>
        /// <param name="InstanceAttributes">
        /// The field values of all attributes. Not allowed to contain key figures.
        /// </param>
        /// <param name="network">
        /// The calculation network
        /// </param>
        /// <param name="node">
        /// The calculation node
        /// </param>
		internal DbCommand InsertInstanceIntoDBTable(MatrixTable tbl, string TableName, TableRow InstanceKeys, TableRow InstanceAttributes = null, string network = null, string node = null)
        {
            if (tbl == null || tbl.IsEmpty || tbl.RowCount == 0)
            {
                throw new Exception("Table to write must contain at least one row of data");
            }

            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance Keys can not be empty");
            }
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys"); ;
            }

            TableName = TableName.ToLower();

            MetaData md = tbl.metaData;

            string KeyColumns_str = CreateFieldValueString(InstanceKeys);

            string InstanceAttributes_str = null;
            if (InstanceAttributes != null)
            {
                // Attributes throw here if invalid; only the master table stores them.
                InstanceAttributes_str = CreateFieldValueString(InstanceAttributes);
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO " + TableName + " (");
            sb.Append("table_instance, network, node, ");

            // The column list and the value order of every row are both built from this one sorted
            // vector, which keeps them aligned.
            TextVector FieldNames = TextVector.Sort(tbl.ColumnNames, SortOrder.Ascending);
            for (int i = 0; i < FieldNames.nLength; ++i)
            {
                sb.Append(FieldNames[i]);

                if (i != FieldNames.nLength - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.AppendLine(") VALUES");

            for (int j = 0; j < tbl.RowCount; ++j)
            {
                sb.Append("(");

                sb.Append("'" + EscapeSql(KeyColumns_str) + "', ");

                if (network == null)
                {
                    sb.Append("NULL, ");
                }
                else
                {
                    sb.Append("'" + EscapeSql(network) + "', ");
                }

                if (node == null)
                {
                    sb.Append("NULL, ");
                }
                else
                {
                    sb.Append("'" + EscapeSql(node) + "', ");
                }

                for (int i = 0; i < FieldNames.nLength; ++i)
                {
                    string str;

                    // Date attributes are held as integer numbers in MatrixTable. They are written
                    // as yyyyMMdd text, which the database reads whatever its date order, and
                    // reading turns the DateTime back with DateToNumber.
                    if (md.GetFieldType(FieldNames[i]) == FieldType.DateAttribute)
                    {
                        str = DateFunctions.NumberToDate((int)tbl.GetFieldValue(FieldNames[i], j)).ToString("yyyyMMdd");
                    }
                    else
                    {
                        // Every value, numbers included, is sent as quoted text, and the database
                        // converts it to the column type. Numbers are formatted with the invariant
                        // culture, so the decimal separator is always a point.
                        str = Convert.ToString(tbl.GetFieldValue(FieldNames[i], j), CultureInfo.InvariantCulture);
                    }

                    sb.Append("'" + EscapeSql(str) + "'");

                    if (i != FieldNames.nLength - 1)
                    {
                        sb.Append(", ");
                    }
                }

                // Rows are joined by commas into one VALUES list. This method never splits, so
                // every row goes into a single statement.
                if (j != tbl.RowCount - 1)
                {
                    sb.AppendLine();
                    sb.AppendLine("),");
                }
                else
                {
                    sb.AppendLine(")");
                }

            }

            string sqlstr = sb.ToString();

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            return sqlCmd;
        }

        /// <summary>
        /// Insert one instance of a certain type in master table (=index).
        /// </summary>
        /// <param name="TableName">
        /// The name of the table
        /// </param>
        /// <param name="InstanceKeys">
        /// The key fields of the instance of the corresponding DB table.
        /// </param>
        /// <param name="InstanceAttributes">
        /// The field values of all attributes. Not allowed to contain key figures.
        /// </param>
        /// <param name="network">
        /// The calculation network
        /// </param>
        /// <param name="node">
        /// The calculation node
        /// </param>
        /// <param name="short_description">
        /// A short text specifying the purpose of the instance
        /// </param>
        /// <param name="long_description">
        /// A longer text specifying the purpose of an instance
        /// </param>
		internal DbCommand InsertInstanceIntoMasterTableList(string TableName, TableRow InstanceKeys, TableRow InstanceAttributes = null, string network = null, string node = null, string short_description = null, string long_description = null)
        {
            // Early return
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance Keys can not be empty");
            }
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys"); ;
            }

            // Fix letter cases
            TableName = TableName.ToLower();

            string KeyColumns_str = CreateFieldValueString(InstanceKeys);

            string InstanceAttributes_str = null;
            if (InstanceAttributes != null)
            {
                InstanceAttributes_str = CreateFieldValueString(InstanceAttributes);
            }

            // creation_date is set by CURRENT_TIMESTAMP, so it comes from the database server's
            // clock. read_only starts as "False", so every write leaves the instance unlocked.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO " + MasterTableName + " (");

            // The values below follow this column list in exactly this order. Later lookups match
            // on table_instance, tablename, network and node.
            sb.Append("table_instance, instance_attributes, network, node, tablename, creation_date, short_description, long_description, read_only");

            sb.AppendLine(") VALUES");

            // Key Columns
            sb.Append("('" + EscapeSql(KeyColumns_str) + "', ");

            // Instance attributes
            if (InstanceAttributes != null)
            {
                sb.Append("'" + EscapeSql(InstanceAttributes_str) + "', ");
            }
            else
            {
                sb.Append("NULL, ");
            }

            // Network
            if (network == null)
            {
                sb.Append("NULL, ");
            }
            else
            {
                sb.Append("'" + EscapeSql(network) + "', ");
            }

            // Node
            if (node != null)
            {
                sb.Append("'" + EscapeSql(node) + "', ");
            }
            else
            {
                sb.Append("NULL, ");
            }

            // Table Name            
            sb.Append("'" + EscapeSql(TableName) + "', ");

            // Creation date
            sb.Append("CURRENT_TIMESTAMP, ");

            // Short description
            if (short_description != null)
            {
                sb.Append("'" + EscapeSql(short_description) + "', ");
            }
            else
            {
                sb.Append("NULL, ");
            }

            // Long description
            if (long_description != null)
            {
                sb.Append("'" + EscapeSql(long_description) + "', ");
            }
            else
            {
                sb.Append("NULL, ");
            }

            // lock status
            sb.Append("'" + false.ToString() + "')");

            //Create SQL command
            string sqlstr = sb.ToString();
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            return sqlCmd;
        }

        /// <summary>
        /// The function extracts all fields from a database table. Only fields that are recognized as in internal meta data
        /// file should be read in.
        /// </summary>
        /// <param name="TableName">
        /// The name of the database table the fields are extracted from
        /// </param>
		public TextVector GetDBTableFields(string TableName)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            try
            {
                TableName = TableName.ToLower();

                if (!CheckIfTableExists(TableName))
                {
                    // The table is checked first, so a missing table throws here rather than
                    // yielding an empty column list.
                    throw new Exception("Database table " + TableName + " does not exist.");
                }

                string sqlstr =
                "SELECT column_name AS name FROM information_schema.columns WHERE table_name = '" + TableName + "'";

                List<string> list_fields = new List<string>();

                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    try
                    {
                        sqlCmd.Connection = dbConnection;
                        sqlCmd.CommandText = sqlstr;

                        DbDataReader reader = sqlCmd.ExecuteReader();
                        while (reader.Read())
                        {
                            list_fields.Add(reader["name"].ToString());
                        }
                        reader.Close();
                    }
                    catch (System.Exception myException)
                    {
                        // A failing column query is only logged, and the result is then an empty
                        // vector.
                        Console.WriteLine(myException.Message);
                    }
                }

                if (list_fields.Count > 0)
                {
                    return TextVector.ArrayToVector(list_fields.ToArray());
                }
                else
                {
                    return TextVector.CreateEmptyVector();
                }
            }
            catch (System.Exception myException)
            {
                throw new Exception("There was a problem when reading database fields: " + myException.Message);
            }
        }

        /// <summary>
        /// Writing a TableRow into a string to be later inserted in a SQL DB as column values
        /// </summary>
        /// <param name="trow">
        /// A data TableRow to be transformed to a string
        /// </param>
		internal string CreateFieldValueString(TableRow trow)
        {
            if (trow == null || trow.IsEmpty)
            {
                throw new Exception("TableRow must not be empty");
            }

            // Currently no key figures allowed
            if (!trow.KeyFigures.IsEmpty)
            {
                throw new Exception("Currently there can not be any key figures in the instance keys"); ;
            }

            //Extract field names
            TextVector FieldNames = trow.ColumnNames;

            // Sort in alphabetical order
            FieldNames = TextVector.Sort(FieldNames, SortOrder.Ascending);

            // Names are sorted first, so the same key set always gives the same string whatever
            // the column order of the TableRow. {year=2020, country=de} becomes "country=de AND
            // year=2020". This string is the identity of an instance in table_instance of both
            // tables. Changing the separator, the order or the value formatting would stop stored
            // instances from matching.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < FieldNames.nLength; ++i)
            {

                string str;

                // Values go in unquoted through ToString(). A date key is held as its integer
                // number, which FieldValueStringToRow reads back with Convert.ToInt32.
                str = TableRow.GetFieldValue(trow, FieldNames[i]).ToString();

                // Key names follow the data column rules, so a reserved name such as
                // table_instance, or a name not starting with a letter, throws.
                if (!CheckIfProperFieldName(FieldNames[i]))
                {
                    throw new Exception("Illegal fieldname. Field name must only contain lower-case letters");
                }

                // An empty value would give "name=", which the pattern in FieldValueStringToRow
                // refuses, so it is stopped when written.
                if (!CheckIfProperInstanceParameter(str))
                {
                    throw new Exception("Illegal value for instance parameter. Must not be empty or null");
                }

                sb.Append(FieldNames[i] + "=" + str);

                if (i != FieldNames.nLength - 1)
                {
                    sb.Append(" AND ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splits a key string as CreateFieldValueString writes it into its name=value pairs.
        /// </summary>
        private static string[] SplitFieldValueString(string FieldValueStr)
        {
            return System.Text.RegularExpressions.Regex.Split(FieldValueStr, @"\s+(?:AND|And)\s+");
        }

        /// <summary>
        /// Reads a string indicating a database fieldname including table row value as stored in Master table
        /// and transform it into a proper TableRow
        /// </summary>
        /// <param name="FieldValueStr">
        /// A string representing a list of TableFields with values
        /// </param>
        /// <param name="md">
        /// MetaData information for the result Table Row
        /// </param>
		internal TableRow FieldValueStringToRow(string FieldValueStr, MetaData md)
        {
            if (FieldValueStr == null || FieldValueStr == "")
            {
                throw new Exception("String must not be empty");
            }
            if (md == null || md.IsEmpty)
            {
                throw new Exception("MetaData must not be empty");
            }

            // Accepts one or more name=value pairs joined by AND with surrounding whitespace, each
            // name starting with a lower-case letter and each value at least one character, e.g.
            // "country=de AND year=2020".
            string pattern = @"^([a-z](\w|_)*=.+)(\s+(AND|And|and)\s+[a-z](\w|_)*=.+)*$";
            if (!System.Text.RegularExpressions.Regex.IsMatch(FieldValueStr, pattern))
            {
                throw new Exception("Illegal string. The table row does not match expected pattern");
            }

            List<string> list_nam = new List<string>();
            List<string> list_val = new List<string>();

            // For "country=de AND year=2020" the split gives "country=de" and "year=2020".
            string[] strarr = SplitFieldValueString(FieldValueStr);
            for (int i = 0; i < strarr.Length; i++)
            {
                string str = strarr[i];

                string[] strarr2 = System.Text.RegularExpressions.Regex.Split(str, @"\s?=\s?");
                string name = strarr2[0];
                string val = strarr2[1];

                list_nam.Add(name);
                list_val.Add(val);
            }

            TextVector vector_names = TextVector.ArrayToVector(list_nam.ToArray());

            // Field types come from md, so md has to know every name in the string; otherwise the
            // Undefined case below throws.
            TableFields NamesStr = TableFields.CreateTableFields(vector_names, md);
            TableRow row = TableRow.CreateDefaultTableRow(NamesStr);

            for (int i = 0; i < vector_names.nLength; i++)
            {
                switch (md.GetFieldType(vector_names[i]))
                {
                    case FieldType.TextAttribute:
                        row.SetFieldValue(vector_names[i], list_val[i]);
                        break;

                    case FieldType.IntegerAttribute:
                        row.SetFieldValue(vector_names[i], Convert.ToInt32(list_val[i]));
                        break;

                    // Date keys are stored as their integer number in the key string, so they are
                    // parsed as Int32, not as dates.
                    case FieldType.DateAttribute:
                        row.SetFieldValue(vector_names[i], Convert.ToInt32(list_val[i]));
                        break;

                    case FieldType.KeyFigure:
                        row.SetFieldValue(vector_names[i], Convert.ToDouble(list_val[i]));
                        break;

                    case FieldType.Undefined:
                        throw new Exception("Field with name " + vector_names[i] + " is not in internal meta data and can therefore not be stored in the databse");
                        
                    default:
                        break;
                }

            }

            return row;
        }
       
        /// <summary>
        /// Remove one instance a table from master list (=index)
        /// </summary>
        /// <param name="TableName">
        /// The name of the table
        /// </param>
        /// <param name="InstanceKeys">
        /// The key fields of the instance of the corresponding DB table. Determines while instance
        /// to delete.
        /// </param>
		internal DbCommand DeleteInstanceFromMasterList(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            // early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Database instance keys can not be empty");
            }

            // Fix letter cases
            TableName = TableName.ToLower();

            string KeyColumns_str = CreateFieldValueString(InstanceKeys);

            // Matches on the composed key string, so InstanceKeys must hold the same fields as
            // when the instance was written. The string is rebuilt with sorted names, so the
            // column order of the TableRow does not matter.
            string sqlstr = "DELETE FROM " + MasterTableName + " where table_instance = '" + EscapeSql(KeyColumns_str) + "'";
            sqlstr = sqlstr + " AND tablename = '" + EscapeSql(TableName) + "'";

            if (network == null)
            {
                sqlstr += " AND network IS NULL";
            }
            else
            {
                sqlstr += " AND network = '" + EscapeSql(network) + "'";
            }

            if (node == null)
            {
                sqlstr += " AND node IS NULL";
            }
            else
            {
                sqlstr += " AND node = '" + EscapeSql(node) + "'";
            }

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            return sqlCmd;
        }

        /// <summary>
        /// Remove one instance a table from database table
        /// </summary>
        /// <param name="TableName">
        /// The name of the table
        /// </param>
        /// <param name="InstanceKeys">
        /// The key fields of the instance of the corresponding DB table.
        /// </param>
		internal DbCommand DeleteInstanceFromDBTable(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Database instance keys can not be empty");
            }

            TableName = TableName.ToLower();

            string KeyColumns_str = CreateFieldValueString(InstanceKeys);

            // Removes every data row of the instance, since all of them share the same
            // table_instance, network and node values.
            string sqlstr =
            "DELETE FROM " + TableName + " where table_instance = '" + EscapeSql(KeyColumns_str) + "'";

            if (network == null)
            {
                sqlstr += " AND network IS NULL";
            }
            else
            {
                sqlstr += " AND network = '" + EscapeSql(network) + "'";
            }

            if (node == null)
            {
                sqlstr += " AND node IS NULL";
            }
            else
            {
                sqlstr += " AND node = '" + EscapeSql(node) + "'";
            }

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            return sqlCmd;
        }

        /// <summary>
        /// Drop a Database Table and remove form the index.
        /// </summary>
        /// <param name="TableName">
        /// The name of the tables to drop
        /// </param>
		internal DbCommand DropDBTable(string TableName)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }

            TableName = TableName.ToLower();

            // The name is placed into DROP unquoted, so only names passing the identifier check
            // are accepted.
            if (!IsSafeIdentifier(TableName))
            {
                throw new Exception("Database table name " + TableName + " is not allowed");
            }

            // sysobjects with type 'U' lists user tables in SQL Server. IF EXISTS makes dropping a
            // missing table do nothing.
            string sqlstr = "IF EXISTS(SELECT * FROM sysobjects WHERE type = N'U' AND name = N'" + TableName + "')" +
                                "DROP TABLE " + TableName;

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            return sqlCmd;
        }

        /// <summary>
        /// Drop a database table
        /// </summary>
        /// <param name="TableName">
        /// The name of the table to drop
        /// </param>
		public void DropDatabaseTable(string TableName)
        {
            try
            {
                // Only drops the table; the master table rows for it stay as they are.
                DbCommand sqlCmd = DropDBTable(TableName);
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception myEx)
            {
                throw new Exception("Failed to drop database table: " + myEx.Message);
            }
        }

        /// <summary>
        /// Check if table instance exists in database (and also if it was written properly i.e. in both tables)
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public Boolean CheckIfTableInstanceExists(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }
            TableName = TableName.ToLower();

            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance keys can not be empty");
            }

            // Without a master table no instance can exist, so false is returned instead of a
            // query error.
            if (!CheckIfTableExists(MasterTableName))
            {
                return false;
            }

            if (!CheckIfTableExists(TableName))
            {
                return false;
            }

            string whereStr = CreateFieldValueString(InstanceKeys);

            string sqlstr = "SELECT COUNT(*) CNT FROM " + MasterTableName + " WHERE table_instance = '"
            + EscapeSql(whereStr) + "'";
            sqlstr = sqlstr + " AND tablename = '" + TableName + "'";

            // A null network or node selects rows stored with NULL, not rows of every network or
            // node. The same rule holds in every method taking network and node, except
            // FindTableInstanceInfo, where null drops the filter.
            if (network == null)
            {
                sqlstr += " AND network IS NULL";
            }
            else
            {
                sqlstr += " AND network = '" + EscapeSql(network) + "'";
            }

            if (node == null)
            {
                sqlstr += " AND node IS NULL";
            }
            else
            {
                sqlstr += " AND node = '" + EscapeSql(node) + "'";
            }

            //Create query command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            string o = null;
            try
            {
                o = sqlCmd.ExecuteScalar().ToString();
            }
            catch (System.Exception e1)
            {
                Console.WriteLine(e1.Message);
            }

            // Exactly one master row means the instance exists. Zero rows, duplicate rows and a
            // failed query all give false. Only the master table is asked about the instance; the
            // instance table is only checked for existence, not for rows.
            return (o == "1");
        }

        /// <summary>
        /// Check if a DB Table is empty i.e. has no rows
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
		public Boolean CheckIfTableIsEmpty(string TableName)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }

            try
            {
                TableName = TableName.ToLower();

                if (!CheckIfTableExists(TableName))
                {
                    // A missing table reads as not empty. DeleteTableInstance calls this only
                    // after confirming that the table exists.
                    return false;
                }

                string sqlstr = "SELECT COUNT(*) CNT FROM " + TableName;

                //Create query command
                DbCommand sqlCmd = dbFactory.CreateCommand();
                sqlCmd.Connection = dbConnection;
                sqlCmd.CommandText = sqlstr;

                string o = null;
                o = sqlCmd.ExecuteScalar().ToString();

                return (o == "0");
            }
            catch (System.Exception myException)
            {
                throw new Exception("Failed to check if database sub table is empty: " + myException.Message);
            }
        }

        /// <summary>
        /// Check the state of locking for a certain database instance
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public Boolean CheckIfTableInstanceIsLocked(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("At least one instance key has to be supplied");
            }

            // A missing master or instance table means nothing is locked, so false is returned
            // rather than an exception. WriteTableInstance relies on this for the first write.
            if (!CheckIfTableExists(MasterTableName))
            {
                return false;
            }
            if (!CheckIfTableExists(TableName.ToLower()))
            {
                return false;
            }

            string whereStr = CreateFieldValueString(InstanceKeys);

            string sqlstr = "SELECT read_only FROM " + MasterTableName + " WHERE table_instance = '"
            + EscapeSql(whereStr) + "'";
            sqlstr = sqlstr + " AND tablename = '" + EscapeSql(TableName.ToLower()) + "'";

            if (network == null)
            {
                sqlstr += " AND network IS NULL";
            }
            else
            {
                sqlstr += " AND network = '" + EscapeSql(network) + "'";
            }

            if (node == null)
            {
                sqlstr += " AND node IS NULL";
            }
            else
            {
                sqlstr += " AND node = '" + EscapeSql(node) + "'";
            }

            //Create query command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            sqlCmd.Connection = dbConnection;
            sqlCmd.CommandText = sqlstr;

            string o = null;
            try
            {
                o = sqlCmd.ExecuteScalar().ToString();
            }
            catch (System.Exception er1)
            {
                Console.WriteLine(er1.Message);
            }

            // With no matching master row, ExecuteScalar returns null and ToString throws. The
            // catch logs this, and the instance reads as unlocked. With duplicate rows, the first
            // row returned decides.
            return (o == "True");
        }

        /// <summary>
        /// Lock a certain instance of a database table. Once locked, the entry cannot be deleted or
        /// intentionally modified until it is unlocked again.
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public int LockTableInstance(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance keys can not be empty");
            }

            TableName = TableName.ToLower();

            if (!CheckIfTableExists(TableName))
            {
                throw new Exception("No table with name " + TableName + " exists in database");
            }

            // An unknown instance throws here instead of letting the UPDATE change nothing.
            if (!CheckIfTableInstanceExists(TableName, InstanceKeys, network, node))
            {
                throw new Exception("Matching table instance does not exist");
            }

            try
            {
                TableName = TableName.ToLower();

                string whereStr = CreateFieldValueString(InstanceKeys);

                // Locking sets read_only to "True" on the master row only. The data rows carry no
                // lock flag. The result is the number of master rows updated.
                string sqlstr = "UPDATE " + MasterTableName
                                        + " SET read_only ='" + true.ToString() + @"' WHERE tablename='" + TableName + @"' AND table_instance = '" + EscapeSql(whereStr) + "'";

                if (network == null)
                {
                    sqlstr += " AND network IS NULL";
                }
                else
                {
                    sqlstr += " AND network = '" + EscapeSql(network) + "'";
                }

                if (node == null)
                {
                    sqlstr += " AND node IS NULL";
                }
                else
                {
                    sqlstr += " AND node = '" + EscapeSql(node) + "'";
                }

                //Create command
                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    sqlCmd.Connection = dbConnection;
                    sqlCmd.CommandText = sqlstr;

                    return sqlCmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Failed to lock table instance: " + e.Message);
            }
        }

        /// <summary>
        /// Unlock a certain instance of a database table in case it is locked.
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public int UnlockTableInstance(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance keys can not be empty");
            }

            TableName = TableName.ToLower();

            if (!CheckIfTableExists(TableName))
            {
                throw new Exception("No table with name " + TableName + " exists in database");
            }

            if (!CheckIfTableInstanceExists(TableName, InstanceKeys, network, node))
            {
                throw new Exception("Matching table instance does not exist");
            }

            try
            {
                TableName = TableName.ToLower();

                string whereStr = CreateFieldValueString(InstanceKeys);

                string sqlstr = "UPDATE " + MasterTableName
                                        + " SET read_only ='" + false.ToString() + @"' WHERE tablename='" + TableName + @"' AND table_instance = '" + EscapeSql(whereStr) + "'";

                if (network == null)
                {
                    sqlstr += " AND network IS NULL";
                }
                else
                {
                    sqlstr += " AND network = '" + EscapeSql(network) + "'";
                }

                if (node == null)
                {
                    sqlstr += " AND node IS NULL";
                }
                else
                {
                    sqlstr += " AND node = '" + EscapeSql(node) + "'";
                }

                //Create command
                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    sqlCmd.Connection = dbConnection;
                    sqlCmd.CommandText = sqlstr;

                    return sqlCmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Failed to unlock table instance: " + e.Message);
            }
        }

        /// <summary>
        /// Lock all instances of a master table i.e. table name
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
		public int LockAllInstancesOfTable(string TableName)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }

            try
            {
                TableName = TableName.ToLower();

                string whereStr = @"UPDATE " + MasterTableName
                                        + " SET read_only ='" + true.ToString() + @"' WHERE tablename='" + EscapeSql(TableName) + "'";

                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    sqlCmd.Connection = dbConnection;
                    sqlCmd.CommandText = whereStr;

                    // No existence checks are made. An unknown table name updates no rows and
                    // returns 0. Instances of every network and node of the table are affected.
                    return sqlCmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Failed to lock all table instances: " + e.Message);
            }
        }

        /// <summary>
        /// Unlock all instances of a master table i.e. table name
        /// </summary>
        /// <param name="TableName">
        /// The name of the tyble to test for
        /// </param>
		public int UnlockAllInstancesOfTable(string TableName)
        {
			if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }

            try
            {
                TableName = TableName.ToLower();

                string whereStr = @"UPDATE " + MasterTableName
                                        + " SET read_only ='" + false.ToString() + @"' WHERE tablename='" + EscapeSql(TableName) + "'";

                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    sqlCmd.Connection = dbConnection;
                    sqlCmd.CommandText = whereStr;

                    return sqlCmd.ExecuteNonQuery();
                }
            }
            catch (System.Exception e)
            {
                throw new Exception("Failed to unlock all table instances: " + e.Message);
            }

        }

        /// <summary>
        /// Create (if still not existing) and fill a DB table. Fill two SQL table (i.e. one of type 1 and one of type 2).
        /// </summary>
        /// <param name="TableName">
        /// The name of the tables to create / write: Either "table_name_1" or "table_name_2"
        /// </param>	
        /// <param name="InstanceKeys">
        /// Instance key values
        /// </param>
        /// <param name="InstanceAttributes">
        /// Instance attributes. Exluding node and network
        /// </param>
        /// <param name="short_description">
        /// A short text specifying the purpose of the instance
        /// </param>
        /// <param name="long_description">
        /// A longer test specifying the purpose of the instance
        /// </param>
		public void WriteTableInstance(MatrixTable tbl, string TableName, TableRow InstanceKeys, TableRow InstanceAttributes = null, string network = null, string node = null, string short_description = null, string long_description = null)
        {
            //Basic Check and fix letter case of TableName
            if (tbl == null || tbl.IsEmpty || tbl.RowCount == 0)
            {
                throw new Exception("Instance to write must contain at least one value");
            }
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name can not be empty");
            }

            // Lowercased once here; every check and statement below uses this form.
            TableName = TableName.ToLower();

            // Check instance keys
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Instance keys can not be empty");
            }
            // Currently no key figures allowed
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys"); ;
            }

            if (!CheckIfProperTableName(TableName))
            {
                throw new Exception("TableName " + TableName + " is not allowed. Regular expressions have to match 'Tablename[a-z][a-z or 0-9 or _]*'");
            }
            if (node != null && !CheckIfProperInstanceParameter(node))
            {
                throw new Exception("Node name " + node + " is not allowed. It must not be empty");
            }
            if (network != null && !CheckIfProperInstanceParameter(network))
            {
                throw new Exception("Network name " + network + " is not allowed. It must not be empty");
            }

            // Check length of short description
            if (short_description != null && short_description.Length > ShortDescriptionMaxLength)
            {
                throw new Exception("Maximum allowed length of short description is " + ShortDescriptionMaxLength + " characters");
            }

            // Check length of long description
            if (long_description != null && long_description.Length > LongDescriptionMaxLength)
            {
                throw new Exception("Maximum allowed length of long description is " + LongDescriptionMaxLength + " characters");
            }

            // Check length of NodeName
            if (node != null && node.Length > MaxNodeNameLength)
            {
                throw new Exception("Maximum allowed length of node string is " + MaxNodeNameLength + " characters");
            }

            // Check length of NetworkName
            if (network != null && network.Length > MaxNetworkNameLength)
            {
                throw new Exception("Maximum allowed length of network string is " + MaxNetworkNameLength + " characters");
            }

            // Check if table instance is locked
            if (CheckIfTableInstanceIsLocked(TableName, InstanceKeys, network, node))
            {
                // The lock check runs before anything is created. On a very first write the master
                // table may not exist yet; CheckIfTableInstanceIsLocked then returns false, so the
                // write goes ahead.
                throw new Exception("Unable to overwrite existing table instance since it is locked.");
            }


            //Check if keycolumns are appropriate
            string KeyColumns_str = CreateFieldValueString(InstanceKeys);
            // The limit applies to the composed key string. Keys country=de and year=2020 give
            // "country=de AND year=2020", 24 characters, well under 250. The table_instance
            // columns are VARCHAR(255).
            if (KeyColumns_str.Length > KeyInstanceFieldsMaxLength)
            {
                throw new Exception("Instance keys too long. Only " + KeyInstanceFieldsMaxLength + " chars allowed");
            }

            //Id available, check if TableAtributes are appropriate
            string InstanceAttributes_str;
            if (InstanceAttributes != null)
            {
                InstanceAttributes_str = CreateFieldValueString(InstanceAttributes);
                // Attributes get the same name=value format as keys. They are capped at 250 for
                // the VARCHAR(255) instance_attributes column of the master table.
                if (InstanceAttributes_str.Length > InstanceAttributesMaxLength)
                {
                    throw new Exception("Instance Attributes too long. Only " + InstanceAttributesMaxLength + " chars allowed");
                }
            }

            // The master table is created before any write path because all three paths insert
            // into it inside their transaction. CreateMasterTables runs its own command without a
            // transaction, so it has to finish before BeginTransaction.
            CreateMasterTables();

            bool table_exists = CheckIfTableExists(TableName);

            // Three paths follow. An existing table with this instance is deleted and reinserted;
            // an existing table without it gets an insert; a missing table is created and filled.
            // Each path runs in its own transaction, so the master row and the data rows commit or
            // fail together.
            DbTransaction transaction = null;

            //Database table already exists
            if (table_exists)
            {
                // Check if fields in input table are compatible with fields in the current existing master table
                // Although it should never happen that table fields differ between the database specific table
                // and the database master table, we need to make sure here
                TextVector db_fields = GetDBTableFields(TableName);
                // table_instance, network and node exist in every instance table but not in the
                // MatrixTable, so they are removed before the column sets are compared. The first
                // write fixes the columns of a table. Data with other columns is rejected until
                // every instance is deleted and DeleteTableInstance drops the empty table.
                TextVector db_fields_without_special = TextVector.SetDifference(db_fields, SpecialFieldnames_Set);
                if (!Vector<string>.IsEqual(db_fields_without_special, tbl.ColumnNames, true))
                {
                    throw new Exception("The row names of the input table do not match the row names of the table retrieved from the database");
                }

                // Instance already exists
                if (CheckIfTableInstanceExists(TableName, InstanceKeys, network, node))
                {
                    // ======================
                    // BEGIN TRANSACTION  
                    // ======================
                    transaction = dbConnection.BeginTransaction();

                    // Deactivate entries in master table list (exception if failed to do so)
                    DbCommand sqlCmd1_2 = DeleteInstanceFromMasterList(TableName, InstanceKeys, network, node);

                    // Delete current instance from  table (exception if failed to do so) 
                    DbCommand sqlCmd2_2 = DeleteInstanceFromDBTable(TableName, InstanceKeys, network, node);

                    // With a pending transaction on the connection, SqlClient refuses to run a
                    // command whose Transaction property is unset. So every command in this block
                    // is bound to the same transaction before any of them runs. A new command
                    // added to these paths needs the same binding.
                    sqlCmd1_2.Transaction = transaction;
                    sqlCmd2_2.Transaction = transaction;

                    // Insert instance into master table of tables
                    DbCommand sqlCmd1 = InsertInstanceIntoMasterTableList(TableName, InstanceKeys, InstanceAttributes, network, node, short_description, long_description);

                    // Insert instance into database table    
                    DbCommand sqlCmd2 = InsertInstanceIntoDBTableInBatches(tbl, TableName, InstanceKeys, InstanceAttributes, network, node);

                    sqlCmd1.Transaction = transaction;
                    sqlCmd2.Transaction = transaction;

                    // Delete comes before insert on purpose. CheckIfTableInstanceExists reports an
                    // instance only when exactly one master row matches. Inserting first would
                    // leave two master rows, and the instance would then read as missing
                    // everywhere. If any of the four steps fails, the rollback restores the old
                    // master row and the old data rows together.
                    try
                    {
                        // Deactivate Master Table Entries
                        sqlCmd1_2.ExecuteNonQuery();

                        // Delete instance from database table
                        sqlCmd2_2.ExecuteNonQuery();

                        // Insert instance into master table
                        sqlCmd1.ExecuteNonQuery();

                        // Insert instance into database table
                        sqlCmd2.ExecuteNonQuery();

                        // Save both queries
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();

                        // Write failures surface as TableWriteException with the detail under the
                        // Data key "Writing Failed", not in Message. CopyTableInstance passes this
                        // type through unchanged.
                        var e2 = new TableWriteException();
                        e2.Data.Add("Writing Failed", "Transaction Failed: " + e.Message);

                        throw e2;
                    }
                    // ======================
                    // END  TRANSACTION
                    // ======================

                }
                else //Instance still not existing in table
                {
                    // ======================
                    // BEGIN TRANSACTION  
                    // ======================
                    transaction = dbConnection.BeginTransaction();

                    // Insert instance into master table of tables
                    DbCommand sqlCmd1 = InsertInstanceIntoMasterTableList(TableName, InstanceKeys, InstanceAttributes, network, node, short_description, long_description);

                    // Insert instance into database table    
                    DbCommand sqlCmd2 = InsertInstanceIntoDBTableInBatches(tbl, TableName, InstanceKeys, InstanceAttributes, network, node);

                    sqlCmd1.Transaction = transaction;
                    sqlCmd2.Transaction = transaction;

                    try
                    {
                        // Insert instance into master table
                        sqlCmd1.ExecuteNonQuery();

                        // Insert instance into database table
                        sqlCmd2.ExecuteNonQuery();

                        // Save both queries
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        transaction.Rollback();

                        var e2 = new TableWriteException();
                        e2.Data.Add("Writing Failed", "Transaction Failed: " + e.Message);

                        throw e2;
                    }
                    // ======================
                    // END  TRANSACTION
                    // ======================
                }
            }


            // Database table did not exist before, need to create it
            if (table_exists == false)
            {
                // Create database table
                DbCommand sqlCmd1 = CreateDBTable(tbl, TableName);

                // Insert instance into master table of tables
                DbCommand sqlCmd2 = InsertInstanceIntoMasterTableList(TableName, InstanceKeys, InstanceAttributes, network, node, short_description, long_description);

                // Insert instance into database table    
                DbCommand sqlCmd3 = InsertInstanceIntoDBTableInBatches(tbl, TableName, InstanceKeys, InstanceAttributes, network, node);

                // ======================
                // BEGIN TRANSACTION  
                // ======================
                // It begins once the commands are built, as CreateDBTable throws for a column name
                // it refuses and nothing would then end the transaction.
                transaction = dbConnection.BeginTransaction();

                // The CREATE runs in the same transaction as the two inserts, so all three commit
                // together on databases that allow DDL inside a transaction.
                sqlCmd1.Transaction = transaction;
                sqlCmd2.Transaction = transaction;
                sqlCmd3.Transaction = transaction;

                try
                {
                    // Create new database table
                    sqlCmd1.ExecuteNonQuery();

                    // Insert instance into master table
                    sqlCmd2.ExecuteNonQuery();

                    // Insert instance into database table
                    sqlCmd3.ExecuteNonQuery();

                    // Save both queries
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    transaction.Rollback();

                    string str = "";
                    // Rollback does not undo CREATE TABLE on every database, so the table may
                    // outlive a failed first write. It is dropped here so the next write finds no
                    // table and takes the create path again. A failing drop is added to the
                    // message and not thrown separately.
                    if (CheckIfTableExists(TableName))
                    {
                        try
                        {
                            DbCommand sqlCmd = DropDBTable(TableName);
                            sqlCmd.ExecuteNonQuery();
                        }
                        catch (Exception myEx)
                        {
                            str = "When executing sttempting to create table " + TableName + " the following problem occurred: " + myEx.Message;
                        }
                    }

                    var e2 = new TableWriteException();
                    e2.Data.Add("Writing Failed", "Transaction Failed: " + str + e.Message);

                    throw e2;
                }
                // ======================
                // END  TRANSACTION
                // ======================
            }
        }

        /// <summary>
        /// Delete one instance from a Table and all according metadata from Master Table.
        /// </summary>
        /// <param name="TableName">
        /// The database table to delete the instance rom
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="LogMessage">
        /// Logging message outputted by the function
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public bool DeleteTableInstance(string TableName, TableRow InstanceKeys, out string LogMessage, string network = null, string node = null)
        {
            // early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Database instance keys can not be empty");
            }
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys"); ;
            }

            try
            {
                // Each early exit returns false with the reason in LogMessage. Argument errors
                // above throw, and so do unexpected failures.
                LogMessage = "";
                TableName = TableName.ToLower();

                // If table not existing, return without action
                if (!CheckIfTableExists(TableName))
                {
                    LogMessage = "Table " + TableName + " does not exist in the database. Nothing to delete";
                    return false;
                }

                // If table instance not existing, return without action
                if (!CheckIfTableInstanceExists(TableName, InstanceKeys, network, node))
                {
                    LogMessage = "Specified table instance does not exist in the database. Nothing to delete";
                    return false;
                }

                // If table instance is locked, return without action
                if (CheckIfTableInstanceIsLocked(TableName, InstanceKeys, network, node))
                {
                    // A locked instance stays in place and is reported through LogMessage.
                    // UnlockTableInstance has to run before it can be deleted.
                    LogMessage = "Specified table instance is locked. Nothing to delete";
                    return false;
                }

                DbTransaction transaction = null;

                //Delete EXISTING instance from master list and database table
                transaction = dbConnection.BeginTransaction();
                DbCommand sqlCmd1 = DeleteInstanceFromMasterList(TableName, InstanceKeys, network, node);
                DbCommand sqlCmd2 = DeleteInstanceFromDBTable(TableName, InstanceKeys, network, node);

                sqlCmd1.Transaction = transaction;
                sqlCmd2.Transaction = transaction;

                // On failure both deletes are rolled back, and false is returned with the reason
                // in LogMessage instead of an exception.
                try
                {
                    sqlCmd1.ExecuteNonQuery();
                    sqlCmd2.ExecuteNonQuery();
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    LogMessage = "Transaction Failed: " + e.Message;
                    transaction.Rollback();
                    return false;
                }

                // An instance table lives only while it holds instances. The first
                // WriteTableInstance creates it, and deleting its last instance drops it here,
                // after the commit and outside the transaction. A failure at this point throws
                // even though the instance is already deleted.
                if (CheckIfTableIsEmpty(TableName))
                {
                    DbCommand sqlCmd3 = this.DropDBTable(TableName);
                    sqlCmd3.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to delete table instance: "  + e.Message);
            }

        }

        /// <summary>
        /// Read a single instance of a table form the database.
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public MatrixTable ReadTableInstance(string TableName, TableRow InstanceKeys, string network = null, string node = null)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Database instance keys can not be empty");
            }
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys"); ;
            }

            try
            {
                TableName = TableName.ToLower();

                MetaData md = InstanceKeys.metaData;

                if (!CheckIfTableExists(TableName))
                {
                    throw new Exception("Database table " + TableName + " does not exist");
                }

                if (!CheckIfTableInstanceExists(TableName, InstanceKeys, network, node))
                {
                    throw new Exception("Database table instance does not exist");
                }

                TextVector db_fields = GetDBTableFields(TableName);
                TextVector db_fields_without_special = TextVector.SetDifference(db_fields, SpecialFieldnames_Set);
                // The types of all data columns come from the key row's metadata.
                // InstanceKeys.metaData must therefore describe every column of the table, not
                // just the keys.
                TableFields tfields = TableFields.CreateTableFields(db_fields_without_special, md);

                MatrixTable result = ReadTableInstance(TableName, tfields, InstanceKeys, network, node);

                return result;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to read database table instance: "  + e.Message);
            }
        }

        /// <summary>
        /// Read a single instance of a table form the database.
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="tfields">
        /// The database table fields to read
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding the instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
		public MatrixTable ReadTableInstance(string TableName, TableFields tfields, TableRow InstanceKeys, string network = null, string node = null)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Database instance keys can not be empty");
            }
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the instance keys"); ;
            }
            if (tfields == null || tfields.ColumnCount == 0)
            {
                throw new Exception("Need to specify at least one column to read");
            }

            try
            {
                TableName = TableName.ToLower();

                MatrixTable result = null;

                if (!CheckIfTableExists(TableName))
                {
                    throw new TableReadException() { Data = { { "DatabaseMsg", "Database table " + TableName + " does not exist" } } };
                }

                if (!CheckIfTableInstanceExists(TableName, InstanceKeys, network, node))
                {
                    throw new TableReadException() { Data = { { "DatabaseMsg", "Database table instance does not exist" } } };
                }

                MetaData md = tfields.metaData;

                TextVector db_fields = GetDBTableFields(TableName);
                TextVector db_fields_without_special = TextVector.SetDifference(db_fields, SpecialFieldnames_Set);
                // tfields must name exactly the data columns of the table, with table_instance,
                // network and node removed first.
                if (!Vector<string>.IsEqual(tfields.ColumnNames, db_fields_without_special, true))
                {
                    throw new TableReadException() { Data = { { "DatabaseMsg", "The table fields supplied does not match the table fields of the database table" } } };
                }

                TextVector FieldNames = tfields.ColumnNames;

                string KeyColumns_str = CreateFieldValueString(InstanceKeys);

                // Starting from an empty table gives the column layout even when no data row is
                // read.
                result = MatrixTable.CreateEmptyTable(tfields);

                string sqlstr = "SELECT * FROM " + TableName + " WHERE table_instance = '"
                + EscapeSql(KeyColumns_str)
                + "'";

                if (network == null)
                {
                    sqlstr += " AND network IS NULL";
                }
                else
                {
                    sqlstr += " AND network = '" + EscapeSql(network) + "'";
                }

                if (node == null)
                {
                    sqlstr += " AND node IS NULL";
                }
                else
                {
                    sqlstr += " AND node = '" + EscapeSql(node) + "'";
                }

                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    sqlCmd.Connection = dbConnection;
                    sqlCmd.CommandText = sqlstr;

                    DbDataReader reader = sqlCmd.ExecuteReader();

                    string Fieldnamestr = null;

                    while (reader.Read())
                    {
                        TableRow trow = new TableRow(tfields);

                        for (int i = 0; i < FieldNames.nLength; ++i)
                        {
                            Fieldnamestr = FieldNames[i];
                            FieldType tabledtype = md.GetFieldType(Fieldnamestr);
                            object rvalue = reader[Fieldnamestr];

                            // The casts below need the provider to return Int32 for INTEGER,
                            // Double for DOUBLE PRECISION and DateTime for DATETIME. A NULL cell
                            // arrives as DBNull, and the cast throws.
                            switch (tabledtype)
                            {
                                case FieldType.TextAttribute:
                                    trow.SetFieldValue(Fieldnamestr, reader[Fieldnamestr].ToString());
                                    break;

                                case FieldType.IntegerAttribute:
                                    trow.SetFieldValue(Fieldnamestr, (int)reader[Fieldnamestr]);
                                    break;

                                case FieldType.DateAttribute:
                                    // Turns the DateTime back into the integer form MatrixTable
                                    // uses, the reverse of NumberToDate on insert.
                                    trow.SetFieldValue(Fieldnamestr, DateFunctions.DateToNumber((DateTime)reader[Fieldnamestr]));
                                    break;

                                case FieldType.KeyFigure:
                                    trow.SetFieldValue(Fieldnamestr, (double)reader[Fieldnamestr]);
                                    break;

                                case FieldType.Undefined:
                                    throw new Exception("Undefined database table field: " + Fieldnamestr + ". Please extend internal MetaData definitions.");
                            }
                        }

                        // AddRowToTable returns a table, so the result is reassigned for every
                        // row.
                        result = result.AddRowToTable(trow);
                    }

                    reader.Close();
                }

                return result;

            }
            catch (Exception myEx)
            {
                // Every failure ends up as a TableReadException with its text under the Data key
                // "Message".
                throw new TableReadException() { Data = { { "Message", "Failed to read database table instance: " + TableName + ". Details: " + myEx.Message } } };
            }
        }

        /// <summary>
        /// Read multiple instances of a table form the database.
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="InstanceKeysTbl">
        /// Instance key values specified in a data table
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        /// <param name="ReturnOnlyExistingInstances">
        /// If True, only returns existing instances. No exception if instance does not exist. Otherwise an exception is raised e.g. for missing instances.
        /// </param>
		public MatrixTable ReadTableInstances(string TableName, MatrixTable InstanceKeysTbl, string network = null, string node = null, bool ReturnOnlyExistingInstances = false)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeysTbl == null || InstanceKeysTbl.IsEmpty || InstanceKeysTbl.RowCount == 0)
            {
                throw new Exception("Database instance keys table can not be empty");
            }
            if (!InstanceKeysTbl.KeyFigureFields.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the table of instance keys"); ;
            }

            try
            {
                TableName = TableName.ToLower();

                MatrixTable result = null;

                // Iterate through instance keys
                TableRow trow = null;
                // With ReturnOnlyExistingInstances false, every key must exist, because
                // ReadTableInstance throws for a missing instance. With true, each key is checked
                // and missing ones are skipped.
                for (int i = 0; i < InstanceKeysTbl.RowCount; ++i)
                {
                    // Instance key row data
                    trow = InstanceKeysTbl.GetTableRow(i);

                    // Either read unconditionally or read only existing tables
                    if (!ReturnOnlyExistingInstances || CheckIfTableInstanceExists(TableName, trow, network, node))
                    {
                        // need to Initialize result table
                        if (result == null)
                        {
                            result = ReadTableInstance(TableName, trow, network, node);
                        }
                        else
                        {
                            // Append to result table
                            result = MatrixTable.AppendRowsToTable(result, ReadTableInstance(TableName, trow, network, node));
                        }
                    }

                }

                return result;

            }
            catch (TableReadException myEx)
            {
                // TableReadException is rethrown as it is so its Data reaches the caller; other
                // failures are wrapped.
                throw myEx;
            }
            catch (Exception myEx)
            {
                throw new TableReadException() { Data = { { "Message", "Failed to read database table instance: " + TableName + ". Details: " + myEx.Message } } };
            }
        }

        /// <summary>
        /// Read multiple instances of a table form the database.
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="InstanceKeysArr">
        /// Array of instance keys
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        /// <param name="ReturnOnlyExistingInstances">
        /// If True, only returns existing instances. No exception if instance does not exist. Otherwise an exception is raised e.g. for missing instances.
        /// </param>
		public MatrixTable ReadTableInstances(string TableName, TableRow[] InstanceKeysArr, string network = null, string node = null, bool ReturnOnlyExistingInstances = false)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeysArr == null || InstanceKeysArr.Length == 0)
            {
                throw new Exception("Database instance keys array can not be empty");
            }

            try
            {
                TableName = TableName.ToLower();

                MatrixTable result = null;

                // Iterate through instance keys
                TableRow trow = null;
                for (int i = 0; i < InstanceKeysArr.Length; ++i)
                {
                    // Instance key row data
                    trow = InstanceKeysArr[i];

                    // Either read unconditionally or read only existing tables
                    if (!ReturnOnlyExistingInstances || CheckIfTableInstanceExists(TableName, trow, network, node))
                    {
                        // need to Initialize result table
                        if (result == null)
                        {
                            result = ReadTableInstance(TableName, trow, network, node);
                        }
                        else
                        {
                            // Append to result table
                            result = MatrixTable.AppendRowsToTable(result, ReadTableInstance(TableName, trow, network, node));
                        }
                    }

                }

                return result;

            }
            catch (TableReadException myEx)
            {
                throw myEx;
            }
            catch (Exception myEx)
            {
                throw new TableReadException() { Data = { { "Message", "Failed to read database table instance: " + TableName + ". Details: " + myEx.Message } } };
            }
        }

        ///<summary>
        ///Read all instances of a table filtering by task specific/dynamic conditions.
        ///</summary>
        ///<param name="TableName">
        /// The database table to read from
        ///</param>
        ///<param name="ConditionTbl">
        ///Filter conditions specified in matrix data table form.
        ///</param>
        ///<param name="InstanceKeyFields">
        ///Headers of instance keys specified in matrix data table form.
        ///</param>
        ///<param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        ///<param name="JokerMatchesAllvalues">
        ///If true, cells in the ConditionTbl containing strings matching TextJoker or numeric values matching NumJoker are not used for filtering. 
        ///If false, the cell must have BOTH, matching corresponding the CondTableRow (or you get no match) and set proper condition scopes (or filtered too). If it's a Key Figure, it will be filtered by exact match.
        ///</param>
        ///<param name="TextJoker">
        ///Indicator cells to be ignored in filtering.
        ///</param>
        ///<param name="NumJoker">
        ///Indicator cells to be ignored in filtering.
        ///</param>
        ///<param name="ExcludeMatchedRows">
        ///Matched rows will be excluded.
        ///</param>
		public MatrixTable ReadMatchingTableInstancesA(string TableName, MatrixTable ConditionTbl, TableFields InstanceKeyFields, string network = null, string node = null,
                                                                         bool JokerMatchesAllvalues = true, string TextJoker = "ALL", int NumJoker = 0,
                                                                         bool ExcludeMatchedRows = false)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (ConditionTbl == null || ConditionTbl.IsEmpty)
            {
                throw new Exception("Table with filtering conditions can not be empty");
            }
            try
            {
                TableName = TableName.ToLower();

                // Get all instances of the specified database table
                string logmessage;
                // Filtering runs on the key list from the master table, not on the data rows. Only
                // the instances that pass are read afterwards.
                MatrixTable TableInstance = GetTableInstanceList(TableName, InstanceKeyFields, out logmessage, network, node);

                // Apply filtering conditions on instance keys
                MatrixTable matched_inst_tbl = MatrixTable.FilterTableA(TableInstance, ConditionTbl, ExcludeMatchedRows, JokerMatchesAllvalues, TextJoker, NumJoker);

                // Can not have empty querry string for read table insatnce method
                if (matched_inst_tbl == null || matched_inst_tbl.IsEmpty || matched_inst_tbl.RowCount == 0)
                {
                    // No match returns null rather than an empty table, so callers must test for
                    // null. The matched keys come from the master table, so they are read without
                    // the existence filter.
                    return null;
                }

                // Performing a double query in matched list of instances
                MatrixTable result = ReadTableInstances(TableName, matched_inst_tbl, network, node, false);

                return result;
            }
            catch (Exception myEx)
            {
                throw new Exception("Failed to read matching database table instances: " + myEx.Message);
            }
        }

        ///<summary>
        ///Read all instances of a table filtering by task specific/dynamic conditions.
        ///</summary>
        ///<param name="TableName">
        /// The database table to read from
        ///</param>
        ///<param name="CondCellTbl">
        ///Filtering conditions in cellwise form specified in matrix table form.
        ///</param>
        ///<param name="InstanceKeyFields">
        ///Headers of instance keys specified in matrix table form.
        ///</param>
        ///<param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        ///<param name="IgnoreHierarchy">
        ///If true, then hierarchy levels of the filtering cell conditions are not considered.
        ///</param>
        ///<param name="ErrorIfConditionNotRelevant">
        ///If false, then a filtering condition cell is ignored if there are not corresponding rows/columns in the source table.
        ///</param>
		public MatrixTable ReadMatchingTableInstancesB(string TableName, MatrixTable CondCellTbl, TableFields InstanceKeyFields, string network = null, string node = null, 
                                                                         bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (CondCellTbl == null || CondCellTbl.IsEmpty)
            {
                throw new Exception("Table with filtering conditions can not be empty");
            }
            try
            {
                TableName = TableName.ToLower();
                
                // Get all instances of the specified database table
                string logmessage;
                // Same flow as ReadMatchingTableInstancesA, with cell-wise conditions applied by
                // FilterTableD.
                MatrixTable TableInstance = GetTableInstanceList(TableName, InstanceKeyFields, out logmessage, network, node);

                // Apply filtering conditions on instance keys
                MatrixTable matched_inst_tbl = MatrixTable.FilterTableD(TableInstance, CondCellTbl, IgnoreHierarchy, ErrorIfConditionNotRelevant);

                // Can not have empty querry string for read table insatnce method
                if (matched_inst_tbl == null || matched_inst_tbl.IsEmpty || matched_inst_tbl.RowCount == 0)
                {
                    return null;
                }

                // Performing a double query in matched list of instances
                MatrixTable result = ReadTableInstances(TableName, matched_inst_tbl, network, node, false);

                return result;
            }
            catch (Exception myEx)
            {
                throw new Exception("Failed to read matching database table instances: " + myEx.Message);
            }
        }

        /// <summary>
        /// Copy a single instance of table form the database in order to allow for later editing, save to disk etc
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="InstanceKeysSource">
        /// TableRow holding the instance keys to read from
        /// </param>
        /// <param name="InstanceKeysTarget">
        /// TableRow holding the instance keys to write to
        /// </param>
        /// <param name="InstanceAttributesTarget">
        /// TableRow holding the target attributes to write to. Missing attributes will be filled with standard values and a warning raised.
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        /// <param name="ShortDescription">
        /// Short description of the new data object
        /// </param>
        /// <param name="LongDescription">
        /// Long description of the new data object
        /// </param>
		public void CopyTableInstance(string TableName, TableRow InstanceKeysSource, TableRow InstanceKeysTarget, TableRow InstanceAttributesTarget = null, 
                                      string network = null, string node = null,
                                      string ShortDescription = null, string LongDescription = null)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }
            if (InstanceKeysSource == null || InstanceKeysSource.IsEmpty)
            {
                throw new Exception("Database source instance keys can not be empty");
            }
            if (!InstanceKeysSource.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the source instance keys"); ;
            }

            if (InstanceKeysTarget == null || InstanceKeysTarget.IsEmpty)
            {
                throw new Exception("Database target instance keys can not be empty");
            }
            if (!InstanceKeysTarget.KeyFigures.IsEmpty)
            {
                throw new Exception("There can not be any key figures in the target instance keys"); ;
            }

            try
            {
                TableName = TableName.ToLower();

                MatrixTable tbl_data = null;

                if (!CheckIfTableExists(TableName))
                {
                    throw new TableReadException() { Data = { { "DatabaseMsg", "Database table " + TableName + " does not exist" } } };
                }

                if (!CheckIfTableInstanceExists(TableName, InstanceKeysSource, network, node))
                {
                    throw new TableReadException() { Data = { { "DatabaseMsg", "Database table instance does not exist" } } };
                }

                // The copy keeps the source's network and node. WriteTableInstance throws if the
                // target is locked and overwrites an unlocked target. Source and target share one
                // table, so the column check always agrees.
                tbl_data = ReadTableInstance(TableName, InstanceKeysSource, network, node);

                WriteTableInstance(tbl_data, TableName, InstanceKeysTarget, InstanceAttributesTarget, network, node, ShortDescription, LongDescription);
            }
            catch (TableReadException myEx1)
            {
                // Read and write errors keep their type; anything else is wrapped in a plain
                // Exception.
                throw myEx1;
            }
            catch (TableWriteException myEx2)
            {
                throw myEx2;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to Copy database table instance: " + e.Message);
            }
        }

        /// <summary>
        /// Read an entire table
        /// </summary>
        /// <param name="TableName">
        /// The database table to read
        /// </param>
		public MatrixTable ReadWholeTable(string TableName, MetaData md)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Database table name can not be empty");
            }

            if (md == null || md.IsEmpty)
            {
                throw new Exception("MetaData can not be empty");
            }

            try
            {
                TableName = TableName.ToLower();

                MatrixTable result = null;

                if (!CheckIfTableExists(TableName))
                {
                    throw new TableReadException() { Data = { { "DatabaseMsg", "Database table " + TableName + " does not exist" } } };
                }

                // Rows of every instance come back together. The instance, network and node
                // columns are dropped, so rows of different instances cannot be told apart in the
                // result. md has to cover every remaining column.
                TextVector db_fields = GetDBTableFields(TableName);
                TextVector db_fields_without_special = TextVector.SetDifference(db_fields, SpecialFieldnames_Set);
                TableFields tfields = TableFields.CreateTableFields(db_fields_without_special, md);

                result = MatrixTable.CreateEmptyTable(tfields);

                string sqlstr = "SELECT * FROM " + TableName;

                using (DbCommand sqlCmd = dbFactory.CreateCommand())
                {
                    sqlCmd.Connection = dbConnection;
                    sqlCmd.CommandText = sqlstr;

                    DbDataReader reader = sqlCmd.ExecuteReader();

                    string Fieldnamestr = null;

                    while (reader.Read())
                    {
                        TableRow trow = new TableRow(tfields);

                        for (int i = 0; i < db_fields_without_special.nLength; ++i)
                        {
                            Fieldnamestr = db_fields_without_special[i];
                            FieldType tabledtype = md.GetFieldType(Fieldnamestr);
                            object rvalue = reader[Fieldnamestr];

                            switch (tabledtype)
                            {
                                case FieldType.TextAttribute:
                                    trow.SetFieldValue(Fieldnamestr, reader[Fieldnamestr].ToString());
                                    break;

                                case FieldType.IntegerAttribute:
                                    trow.SetFieldValue(Fieldnamestr, (int)reader[Fieldnamestr]);
                                    break;

                                case FieldType.DateAttribute:
                                    trow.SetFieldValue(Fieldnamestr, DateFunctions.DateToNumber((DateTime)reader[Fieldnamestr]));
                                    break;

                                case FieldType.KeyFigure:
                                    trow.SetFieldValue(Fieldnamestr, (double)reader[Fieldnamestr]);
                                    break;

                                case FieldType.Undefined:
                                    throw new Exception("Undefined database table field: " + Fieldnamestr + ". Please extend internal MetaData definitions.");
                            }

                        }

                        result = result.AddRowToTable(trow);
                    }

                    reader.Close();
                }

                return result;

            }
            catch (Exception myEx)
            {
                // Here the text goes under the Data key "TableReadExceptionMsg", a different key
                // from the one ReadTableInstance uses.
                throw new TableReadException() { Data = { { "TableReadExceptionMsg", "Failed to read database table: " + TableName + ". Details: " + myEx.Message } } };
            }
        }

        /// <summary>
        /// Get all stored instances of a certain table from database
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        /// <param name="LogMessage">
        /// Log messages outputted from method
        /// </param>
		public MatrixTable GetTableInstanceList(string TableName, TableFields InstanceKeyFields, out string LogMessage, string network = null, string node = null)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name must not be null or empty");
            }
            if (InstanceKeyFields == null || InstanceKeyFields.ColumnCount == 0)
            {
                throw new Exception("Table fields must not be empty");
            }
            if (!InstanceKeyFields.KeyFigures.IsEmpty)
            {
                throw new Exception("Table metadata must not contain any keyfigures");
            }

            // Fix letter case
            TableName = TableName.ToLower();

            LogMessage = "";

            if (!CheckIfTableExists(TableName))
            {
                LogMessage = "Table with name " + TableName + " does not exist";
                return null;
            }

            // Only instances whose keys consist of exactly the given fields match
            TextVector allFieldsV = TextVector.Sort(InstanceKeyFields.ColumnNames, SortOrder.Ascending);

            System.Text.StringBuilder sb2 = new StringBuilder();

            for (int i = 0; i < allFieldsV.nLength; ++i)
            {
                sb2.Append(allFieldsV[i] + "=%");
                if (i != allFieldsV.nLength - 1)
                {
                    sb2.Append(" AND ");
                }
            }

            string allFieldsVStr = sb2.ToString();


            // For fields country and year the pattern is "country=% AND year=%": key strings
            // starting with "country=" and containing " AND year=". A % also spans further pairs,
            // so keys with more fields than these are passed over when read. Rows come back
            // ordered by the key text, not by value, so year=10 sorts before year=9.
            string sqlstr = "SELECT * FROM " + MasterTableName + " WHERE table_instance LIKE '"
            + EscapeSql(allFieldsVStr) + "' AND tablename='" + TableName + "'";

            if (network == null)
            {
                sqlstr += " AND network IS NULL";
            }
            else
            {
                sqlstr += " AND network = '" + EscapeSql(network) + "'";
            }

            if (node == null)
            {
                sqlstr += " AND node IS NULL";
            }
            else
            {
                sqlstr += " AND node = '" + EscapeSql(node) + "'";
            }

            sqlstr += " ORDER BY table_instance";

            //Insert all instances of specified table name in Master Table in the Matyrix Table result
            TableRow row;
            // An empty table with the key fields as columns. Each master row's key string is
            // parsed into one row of it.
            MatrixTable result = new MatrixTable(InstanceKeyFields);

            using (DbCommand sqlCmd = dbFactory.CreateCommand())
            {
                sqlCmd.Connection = dbConnection;
                sqlCmd.CommandText = sqlstr;

                DbDataReader reader = sqlCmd.ExecuteReader();

                string str = null;

                while (reader.Read())
                {
                    str = reader["table_instance"].ToString();
                    if (SplitFieldValueString(str).Length != allFieldsV.nLength) { continue; }
                    row = FieldValueStringToRow(str, InstanceKeyFields.metaData);
                    result = result.AddRowToTable(row);
                }

                reader.Close();
            }

            // Null comes back both when the table is missing and when nothing matches, never an
            // empty table; LogMessage tells which.
            if (result.RowCount > 0)
            {
                return result;
            }

            LogMessage = "No instances of table with name " + TableName + " found in database";

            return null;
        }

        /// <summary>
        /// Get all stored instances of a certain table from database
        /// </summary>
        /// <param name="TableName">
        /// The database table to read from
        /// </param>
        /// <param name="InstanceKeys">
        /// TableRow holding instance keys to identify a task (like network or underwriting)
        /// </param>
        /// <param name="network">
        /// The network name
        /// </param>
        /// <param name="node">
        /// The node name
        /// </param>
        /// <param name="LogMessage">
        /// Log message outputted from method
        /// </param>
		public TableRow[] GetTableInstanceList(string TableName, TableRow InstanceKeys, out string LogMessage, string network = null, string node = null)
        {
            //If table name is empty abort the function with warning for empty vector.
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name must not be null or empty");
            }

            // If instance keys are empty abort the function with warning for empty vector.
            if (InstanceKeys == null || InstanceKeys.IsEmpty)
            {
                throw new Exception("Table fields must not be empty");
            }

            // Currently should not be any key figures in the instance keys
            if (!InstanceKeys.KeyFigures.IsEmpty)
            {
                throw new Exception("Table metadata must not contain any keyfigures");
            }

            // Fix letter case
            TableName = TableName.ToLower();

            LogMessage = "";

            if (!CheckIfTableExists(TableName))
            {
                LogMessage = "Table with name " + TableName + " does not exist";
                return null;
            }

            // All instances containing the given key values match
            TextVector FieldNames = TextVector.Sort(InstanceKeys.ColumnNames, SortOrder.Ascending);
            StringBuilder sb2 = new StringBuilder();
            List<string> givenPairs = new List<string>();
            for (int i = 0; i < FieldNames.nLength; ++i)
            {
                // Values enter the pattern through ToString(), the same way CreateFieldValueString
                // writes them, so the stored key text and the pattern agree.
                givenPairs.Add(FieldNames[i] + "=" + InstanceKeys.GetFieldValue(FieldNames[i]).ToString());
                sb2.Append(givenPairs[i]);
                if (i != FieldNames.nLength - 1)
                {
                    sb2.Append("%");
                }
            }

            // For keys country=de and year=2020 the pattern is "%country=de%year=2020%". It also
            // matches an instance keyed "country=de AND product=x AND year=2020", because the
            // wildcards allow other pairs before, between and after. This is how an aggregate read
            // collects every instance sharing the given key values. It matches "country=denmark"
            // too, so each given pair must stand whole among the pairs of a key read back.
            string whereStr = "%" + sb2.ToString() + "%";

            string sqlstr = "SELECT * FROM " + MasterTableName + " WHERE table_instance LIKE '" + EscapeSql(whereStr)
            + "' AND tablename='" + TableName + "'";

            if (network == null)
            {
                sqlstr += " AND network IS NULL";
            }
            else
            {
                sqlstr += " AND network = '" + EscapeSql(network) + "'";
            }

            if (node == null)
            {
                sqlstr += " AND node IS NULL";
            }
            else
            {
                sqlstr += " AND node = '" + EscapeSql(node) + "'";
            }

            sqlstr += " ORDER BY table_instance";

            //Insert all instances of specified table name in Master Table in the Matyrix Table result
            List<TableRow> result_list = new List<TableRow>();

            using (DbCommand sqlCmd = dbFactory.CreateCommand())
            {
                sqlCmd.Connection = dbConnection;
                sqlCmd.CommandText = sqlstr;

                DbDataReader reader = sqlCmd.ExecuteReader();

                //Declare row instance and string
                TableRow row;
                string str = null;

                while (reader.Read())
                {
                    str = reader["table_instance"].ToString();
                    string[] pairs = SplitFieldValueString(str);
                    if (!givenPairs.TrueForAll(pair => Array.IndexOf(pairs, pair) >= 0)) { continue; }
                    row = FieldValueStringToRow(str, InstanceKeys.metaData);
                    result_list.Add(row);
                }

                reader.Close();
            }

            //Returrn result
            if (result_list.Count > 0)
            {
                return result_list.ToArray();
            }

            LogMessage = "No instances of table with name " + TableName + " found in database";
            return null;
        }

        ///<summary>
        ///Read all instances of a table filtering by instance keys given by arrays.
        ///</summary>
        ///<param name="TableName">
        /// The database table to read from
        ///</param>
        ///<param name="InstanceKeys">
        ///Array of instance keys to be filtered.
        ///</param>
        ///<param name="network">
        /// The network name
        ///</param>
        ///<param name="node">
        /// The node name
        ///</param>
        ///<param name="LogMessage">
        /// Log messages outputted from the function
        ///</param>
        ///<param name="ReturnOnlyExistingInstances">
        /// If True, only returns existing instances.. Otherwise an exception is raised e.g. for missing instances.
        ///</param>
		public MatrixTable ReadAggregateTableInstances(string TableName, TableRow InstanceKeys, out string LogMessage, string network = null, string node = null, bool ReturnOnlyExistingInstances = false)
        {
            // When nothing matches, GetTableInstanceList returns null and ReadTableInstances
            // throws on a null array. So an empty match surfaces here as an exception, not as
            // null.
            try
            {
                // get list of all instances
                TableRow[] rows = GetTableInstanceList(TableName, InstanceKeys, out LogMessage, network, node);

                // Read the actual instances
                MatrixTable result = ReadTableInstances(TableName, rows, network, node, ReturnOnlyExistingInstances);

                return result;
            }
            catch (Exception myEx)
            {
                throw new Exception("Failed to read table instances specified by aggregate filters: " + myEx.Message);
            }
        }

        /// <summary>
        /// Find information about a certain instance in the master table based on the
        /// given search filter.
        /// </summary>
        /// <param name="TableName">
        /// The name of the table
        /// </param>
        /// <param name="InstanceRowFields">
        /// TableRow holding the instance row fields. Result will only contain specifed fields. Set to null for any
        /// </param>
        /// <param name="LowerLimitTimestamp">
        /// Earliest search time
        /// </param>
        /// <param name="HigherLimitTimestamp">
        /// Latest search time
        /// </param>
        /// <param name="CalcInstance">
        /// Filer for particular calculation instances TableRow.
        /// </param>
        /// <param name="network">
        /// Filter for network name
        /// </param>
        /// <param name="node">
        /// Filter for node name
        /// </param>
        /// <param name="InstanceAttributesContains">
        /// Filer for a phrase contained in the instance attributes
        /// </param>
        /// <param name="IsLocked">
        /// Filter for lock status
        /// </param>
        /// <param name="ShortDescriptionContains">
        /// Filter for a phrase contained in the short description
        /// </param>
        /// <param name="LongDescriptionContains">
        /// Filter for a phrase contained in the long description
        /// </param>
		public System.Data.DataTable FindTableInstanceInfo(string TableName, TableFields InstanceRowFields, DateTime LowerLimitTimestamp, DateTime HigherLimitTimestamp,
                                                         TableRow CalcInstance = null, string network = null, string node = null, string InstanceAttributesContains = null,
                                                         bool IsLocked = false, string ShortDescriptionContains = null, string LongDescriptionContains = null)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                sb.Append("SELECT * FROM " + MasterTableName + " WHERE 1 = 1");

                // In this method a null filter argument means no filter. A null TableName searches
                // the instances of all tables.
                if (TableName != null)
                {
                    TableName = TableName.ToLower();
                    sb.Append(" AND TableName = '" + EscapeSql(TableName) + "'");
                }

                if (InstanceRowFields != null)
                {
                    TextVector FieldNames = TextVector.Sort(InstanceRowFields.ColumnNames, SortOrder.Ascending);
                    StringBuilder rowfiledsSB = new StringBuilder();
                    for (int i = 0; i < FieldNames.nLength; ++i)
                    {
                        rowfiledsSB.Append(FieldNames[i] + "=%");
                        if (i != FieldNames.nLength - 1)
                        {
                            rowfiledsSB.Append(" AND ");
                        }
                    }
                    string rowfieldsstr = rowfiledsSB.ToString();

                    // Same prefix pattern as GetTableInstanceList: fields country and year give
                    // "country=% AND year=%".
                    sb.Append(" AND table_instance LIKE '" + EscapeSql(rowfieldsstr) + "'");
                }

                if (CalcInstance != null)
                {
                    if (CalcInstance.IsEmpty)
                    {
                        throw new Exception("Specifed calculation instance must not be empty"); ;
                    }

                    // Not allowed to have key figures in instance keys
                    if (!CalcInstance.KeyFigures.IsEmpty)
                    {
                        throw new Exception("Instance keys must not contain any keyfigures"); ;
                    }

                    // A CalcInstance therefore needs a TableName, since CheckIfTableInstanceExists
                    // throws on a null name.
                    if (!CheckIfTableInstanceExists(TableName, CalcInstance, network, node))
                    {
                        throw new Exception("Specifed calculation instance does not exist"); ;
                    }

                    string whereStr = CreateFieldValueString(CalcInstance);

                    sb.Append(" AND table_instance = '" + EscapeSql(whereStr) + "'");
                }

                if (network != null)
                {
                    sb.Append(" AND network = '" + EscapeSql(network) + "'");
                }

                if (node != null)
                {
                    sb.Append(" AND node = '" + EscapeSql(node) + "'");
                }

                // Use global date format and make sure that the timestamp is treated as a day only ( 31.12.2000 00:00:00 = 31.12.2000 12:00:00 AM)                                                             
                sb.Append(" AND creation_date >= '" + LowerLimitTimestamp.Date.ToString("yyyyMMdd") + "' ");

                // Use global date format and make sure that the timestamp is treated as a day only ( 31.12.2000 00:00:00 = 31.12.2000 12:00:00 AM)                            
                sb.Append(" AND creation_date <= '" + HigherLimitTimestamp.Date.ToString("yyyyMMdd") + "' ");

                if (InstanceAttributesContains != null)
                {
                    sb.Append(" AND instance_attributes like '%" + EscapeSql(InstanceAttributesContains) + "%'");
                }

                // Lock status is either or
                if (IsLocked)
                {
                    // The lock status always filters. IsLocked false returns only rows with
                    // "False", true only rows with "True"; one call never returns both.
                    sb.Append(" AND read_only LIKE '" + IsLocked + "'");
                }
                else
                {
                    sb.Append(" AND read_only LIKE '" + IsLocked + "'");
                }

                if (ShortDescriptionContains != null)
                {
                    sb.Append(" AND short_description like '%" + EscapeSql(ShortDescriptionContains) + "%'");
                }

                if (LongDescriptionContains != null)
                {
                    sb.Append(" AND long_description like '%" + EscapeSql(LongDescriptionContains) + "%'");
                }

                // Oldest creation_date first.
                string sqlstr = sb.ToString() + " ORDER BY creation_date";

                //Read result into table
                System.Data.DataTable dt = new System.Data.DataTable(TableName);

                DbDataAdapter dbadapter = dbFactory.CreateDataAdapter();

                DbCommand sqlcmd = dbFactory.CreateCommand();
                sqlcmd.Connection = dbConnection;
                sqlcmd.CommandText = sqlstr;
                dbadapter.SelectCommand = sqlcmd;

                dbadapter.Fill(dt);

                dbadapter.Dispose();

                return dt;
            }
            catch (Exception myEx)
            {
                throw new Exception("Failed to get table instance info: " + myEx.Message); ;
            }
        }

        /// <summary>
        /// Get infomration about ALL instances of a table in the database
        /// </summary>
        /// <param name="TableName">
        /// Name of database table to search in
        /// </param>
		public System.Data.DataTable GetTableInstanceInfo(string TableName)
        {
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name must not be empty");
            }

            // Returns null when no master table exists, and an empty DataTable when the table has
            // no instances.
            try
            {
                // If only looking for particular table name, first check if table still exists
                if (!CheckIfTableExists(MasterTableName))
                {
                    // table with instance not even existing
                    return null;
                }

                TableName = TableName.ToLower();

                string sqlstr = "SELECT * FROM " + MasterTableName + " WHERE "
                + " tablename='" + EscapeSql(TableName) + "'";

                //Read result into table
                System.Data.DataTable dt = new System.Data.DataTable(TableName);

                DbDataAdapter dbadapter = dbFactory.CreateDataAdapter();

                DbCommand sqlcmd = dbFactory.CreateCommand();
                sqlcmd.Connection = dbConnection;
                sqlcmd.CommandText = sqlstr;
                dbadapter.SelectCommand = sqlcmd;

                dbadapter.Fill(dt);
                dbadapter.Dispose();
                sqlcmd.Dispose();

                return dt;
            }
            catch (Exception myEx)
            {
                throw new Exception("Failed to get version info: " + myEx.Message);
            }
        }

        /// <summary>
        /// Get infomration about a particular instance of a table in the database. Basically, what
        /// can be seen in the master table.
        /// </summary>
        /// <param name="TableName">The name of the table</param>
        /// <param name="CalcInstance">
        /// TableRow of the instance to seek
        /// </param>
        /// <param name="NetworkName">
        /// The network name
        /// </param>
        /// <param name="NodeName">
        /// The node name
        /// </param>
		public System.Data.DataRow GetTableInstanceInfo(string TableName, TableRow CalcInstance, string NetworkName, string NodeName)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name must not be empty");
            }
            if (CalcInstance == null || CalcInstance.IsEmpty)
            {
                throw new Exception("Instance keys must not be empty");
            }

            if (!this.CheckIfTableInstanceExists(TableName, CalcInstance, NetworkName, NodeName))
            {
                throw new Exception("This table instance does not exist in the database");
            }

            // Get info table
            System.Data.DataRow result;
            System.Data.DataTable dt;
            try
            {
                // The range from 1900-01-01 to 9999-12-31 keeps the creation_date filter from
                // dropping anything. CalcInstance supplies both the field list and the exact key,
                // so one row is expected.
                dt = this.FindTableInstanceInfo(TableName, CalcInstance.GetTableFields, new DateTime(1900, 1, 1), new DateTime(9999, 12, 31), CalcInstance, NetworkName, NodeName);
                if (dt.Rows.Count > 1)
                {
                    // Two master rows for one key, network and node break the one-row rule that
                    // writing and deleting keep.
                    throw new Exception("More than one table instance found. Database corrupt");
                }

                result = dt.Rows[0];
            }
            catch (Exception e)
            {
                throw new Exception("Failed to read table instance info: " + e.Message);
            }

            return result;
        }

        /// <summary>
        /// Get timestamp of a particular instance of a table in the database. Basically, what
        /// can be seen in the master table.
        /// </summary>
        /// <param name="TableName">The name of the table</param>
        /// <param name="CalcInstance">
        /// TableRow of the instance to seek
        /// </param>
        /// <param name="NetworkName">
        /// The network name
        /// </param>
        /// <param name="NodeName">
        /// The node name
        /// </param>
		public DateTime GetTimestampOfInstance(string TableName, TableRow CalcInstance, string NetworkName, string NodeName)
        {
            try
            {
                System.Data.DataRow row = GetTableInstanceInfo(TableName, CalcInstance, NetworkName, NodeName);

                // Convert to directory format
                string timestamp = Convert.ToString(row.ItemArray[4], CultureInfo.InvariantCulture);
                // Index 4 is creation_date, by the column order of MasterTableFields. Its invariant
                // text form is MM/dd/yyyy HH:mm:ss, which ParseExact reads back to the second.
                return DateTime.ParseExact(timestamp, @"MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new Exception("Failed to get timestamp of table instance: " + e.Message);
            }
        }

        /// <summary>
        /// Read an entire table
        /// </summary>
        /// <param name="TableName">
        /// The database table to read
        /// </param>
        /// <param name="FilterSql">
        /// SQL WHERE clause to be used by filter
        /// </param>
		public System.Data.DataTable ReadWholeDBTable(string TableName, string FilterSql = null)
        {
            // Early return
            if (TableName == null || TableName == "")
            {
                throw new Exception("Table name must not be empty");
            }
            // The check runs before lowercasing; the pattern accepts either case.
            if (!IsSafeIdentifier(TableName))
            {
                throw new Exception("Table name " + TableName + " is not allowed");
            }

            DbDataAdapter dbadapter = null;
            DbCommand sqlcmd = null;

            try
            {
                // Fix letter cases
                TableName = TableName.ToLower();

                string sqlstr = "SELECT * FROM " + TableName;
                if (FilterSql != null)
                {
                    // FilterSql is appended after WHERE exactly as given. CreateSQLFilterString
                    // builds one from a TableRow, e.g. "country = 'de' AND year = '2020'".
                    sqlstr += " where " + FilterSql;
                }

                //Read result into table
                System.Data.DataTable dt = new System.Data.DataTable(TableName);

                dbadapter = dbFactory.CreateDataAdapter();

                sqlcmd = dbFactory.CreateCommand();
                sqlcmd.Connection = dbConnection;
                sqlcmd.CommandText = sqlstr;
                dbadapter.SelectCommand = sqlcmd;

                dbadapter.Fill(dt);

                return dt;
            }
            catch (Exception e)
            {
                throw new Exception("Failed to read whole database table: " + e.Message);
            }
            finally
            {
                dbadapter.Dispose();
                sqlcmd.Dispose();
            }
        }

        /// <summary>
        /// Read entire database table filtered with the values of a TableRow. Names and values are AND-ed together with "=".
        /// </summary>
        /// <param name="TableName">
        /// Name of table to read
        /// </param>
        /// <param name="trow">
        /// TableRow containing the names and filter values of the reading filter
        /// </param>
		public System.Data.DataTable ReadWholeDBTable(string TableName, TableRow trow)
        {
            string FilterStr = CreateSQLFilterString(trow);

            return ReadWholeDBTable(TableName, FilterStr);
        }

        /// <summary>
        /// Create a SQL filter string from a TableRow i.e. name1 = 'value1' AND name2 = 'value2' etc
        /// </summary>
        /// <param name="trow">
        /// TableRow to create SQL filter from
        /// </param>
		public static string CreateSQLFilterString(TableRow trow)
        {
            if (trow == null || trow.IsEmpty)
            {
                throw new Exception("TableRow must not be empty");
            }

            // Currently no key figures allowed
            if (!trow.KeyFigures.IsEmpty)
            {
                throw new Exception("Currently there can not be any key figures in the TableRow"); ;
            }

            //Extract column names
            TextVector ColumnNames = trow.ColumnNames;

            // Sort in alphabetical order
            ColumnNames = TextVector.Sort(ColumnNames, SortOrder.Ascending);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ColumnNames.nLength; ++i)
            {
                string str = TableRow.GetFieldValue(trow, ColumnNames[i]).ToString();

                // Names are sorted, and values are quoted and escaped. The row {year=2020,
                // country=de} gives "country = 'de' AND year = '2020'".
                sb.Append(ColumnNames[i] + " = '" + EscapeSql(str) + "'");

                if (i != ColumnNames.nLength - 1)
                {
                    sb.Append(" AND ");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Read the field names of a table form Microsoft SqlDataTable
        /// </summary>
        /// <param name="dt">
        /// Microsoft DataTable to read field names from.
        /// </param>
        /// <param name="FieldNames">
        /// The field names of the DataTable dt
        /// </param>
		internal void GetTableFields(System.Data.DataTable dt, out List<string> FieldNames)
        {
            if (dt == null || dt.Columns.Count == 0)
            {
                throw new Exception("DataTable nust not be null or empty");
            }

            FieldNames = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                // Names are returned as the DataTable holds them, without lowercasing.
                FieldNames.Add(dt.Columns[i].ColumnName);
            }
        }

        /// <summary>
        /// Create a sqltable whith the same fields as dt but with no data. Table to be created only containts entries as given in meta data information.
        /// </summary>
        /// <param name="dt">
        /// Microsoft DataTable to read the field names from. This table will not be modified. 
        /// </param>
        /// <param name="md">
        /// The Meta data information for the table to be created
        /// </param>
		internal void CreateDataTable(System.Data.DataTable dt, MetaData md)
        {
            string TableName = dt.TableName;
            List<string> FieldNames;
            GetTableFields(dt, out FieldNames);

            CreateDBTable(TableName, FieldNames, md);
        }

        /// <summary>
        /// Create a DB table with the fields of a DataTable. A MetaData information object has to supplied too.
        /// </summary>
        /// <param name="dt">
        /// A table of data. Same format expected as delivered by the function ReadSQL().
        /// </param>
        /// <param name="md">
        /// Meta data information for data to be saved.
        /// </param>
		internal void CreateDBTable(System.Data.DataTable dt, MetaData md)
        {
            // Early return
            if (dt == null || dt.Columns.Count == 0)
            {
                return;
            }
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Meta data can not be empty");
            }

            // Tables created here carry only the DataTable's columns, with no table_instance,
            // network or node. The instance methods, which always name those columns, do not apply
            // to them.
            string TableName = dt.TableName;

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("CREATE TABLE " + TableName + " (");

            string fieldname;
            List<string> FieldNames = new List<string>();
            List<Type> FieldTypes = new List<Type>();

            // Read in field names from data table
            for (int i = 0; i < dt.Columns.Count; ++i)
            {
                // Lowercased and sorted. Names are not checked against the field name rules or the
                // reserved list.
                FieldNames.Add(fieldname = dt.Columns[i].ColumnName.ToLower());
            }

            // Sort alphabetically
            FieldNames.Sort();

            //Add column add column types
            for (int i = 0; i < FieldNames.Count; ++i)
            {
                fieldname = FieldNames[i];

                FieldType ftype = MetaData.GetFieldType(md, fieldname);

                switch (ftype)
                {
                    case FieldType.DateAttribute: sb.Append(fieldname + "		DATETIME"); break;
                    case FieldType.IntegerAttribute: sb.Append(fieldname + "		INTEGER"); break;
                    case FieldType.KeyFigure: sb.Append(fieldname + "		DOUBLE PRECISION"); break;
                    case FieldType.TextAttribute: sb.Append(fieldname + "		VARCHAR(250)"); break;

                    case FieldType.Undefined:
                        throw new Exception("Type of Field " + fieldname + " is unknown. Please extend Meta Data Information");
                }

                if (i != dt.Columns.Count - 1)
                {
                    sb.AppendLine(",");
                }
            }

            sb.AppendLine(")");

            string strsqlstr = sb.ToString();

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            try
            {
                sqlCmd.Connection = dbConnection;
                sqlCmd.CommandText = strsqlstr;
                int val = sqlCmd.ExecuteNonQuery();

                Console.WriteLine("Db table " + TableName + " created. Return value of CreateDbTable=" + val);
            }
            catch (Exception myEx)
            {
                // Failures are written to the console and not thrown to the caller.
                Console.WriteLine(myEx.Message);
            }
            finally { if (sqlCmd != null) ((IDisposable)sqlCmd).Dispose(); }
        }

        /// <summary>
        /// Fill a DB table with a table of data, splitting the rows into several INSERT statements if the number of rows
        /// exceeds the limit of the database provider. A MetaData information object has to supplied too.
        /// </summary>
        /// <param name="dt">
        /// A table of data. Same format expected as delivered by the function ReadSQL().
        /// </param>
        /// <param name="md">
        /// Meta data information for data to be saved.
        /// </param>
		private void FillDBTable(System.Data.DataTable dt, MetaData md)
        {
            // Early return
            if (dt == null || dt.Columns.Count == 0)
            {
                return;
            }
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Meta data can not be empty");
            }
            if (!CheckIfFieldsInMetaData(dt, md, out string str))
            {
                throw new Exception("Could not fill table with data: " + str);
            }

            string TableName = dt.TableName.ToLower();

            // A missing table is created first from the DataTable's columns.
            if (!CheckIfTableExists(TableName))
            {
                CreateDBTable(dt, md);
            }

            int MaxRows = MaxInstanceValueRows;

            if (this.Provider.ToLower() == "System.Data.OleDB".ToLower())
            {
                MaxRows = MaxInstanceValueRowsForOleDB;
            }

            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO " + TableName + "(");

            for (int i = 0; i < dt.Columns.Count; ++i)
            {
                sb.Append(dt.Columns[i].ColumnName);

                if (i != dt.Columns.Count - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.Append(") VALUES");

            string columns_str = sb.ToString();

            string rowval = null;

            sb.AppendLine();

            // Same splitting as the instance insert: a new INSERT starts after each positive
            // multiple of MaxRows. With the OleDB limit of 900, the first statement holds row
            // indexes 0 to 900.
            for (int it_rows = 0; it_rows < dt.Rows.Count; ++it_rows)
            {
                sb.Append("(");

                for (int it_cols = 0; it_cols < dt.Columns.Count; ++it_cols)
                {
                    if (md.GetFieldType(dt.Columns[it_cols].ColumnName) == FieldType.DateAttribute)
                    {
                        // Date columns were checked to be DateTime, and their values are written
                        // as yyyyMMdd text.
                        rowval = ((DateTime)dt.Rows[it_rows][it_cols]).ToString("yyyyMMdd");
                    }
                    else
                    {
                        rowval = Convert.ToString(dt.Rows[it_rows][it_cols], CultureInfo.InvariantCulture);
                    }

                    sb.Append("'" + EscapeSql(rowval) + "'");

                    if (it_cols != dt.Columns.Count - 1)
                    {
                        sb.Append(", ");
                    }
                }

                sb.Append(")");

                if (it_rows == dt.Rows.Count - 1)
                {
                    sb.AppendLine(";");
                }
                else if (it_rows != 0 && it_rows % MaxRows == 0)
                {
                    sb.AppendLine(";");
                    sb.AppendLine(columns_str);

                }
                else
                {
                    sb.AppendLine(",");
                }

            }

            string strsqlstr = sb.ToString();

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            try
            {
                sqlCmd.Connection = dbConnection;
                sqlCmd.CommandText = strsqlstr;
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception myEx)
            {
                // Failures are written to the console and thrown on to the caller.
                Console.WriteLine(myEx.Message);
                throw;
            }
            finally { if (sqlCmd != null) ((IDisposable)sqlCmd).Dispose(); }
        }

        /// <summary>
        /// Create / fill a Data base table with the contents of a Microsoft dataTable. The MetaData of the fields of the Table are first checked.
        /// If the Table does not exist it is created. 
        /// </summary>
        /// <param name="dt">
        /// Microsoft DataTable to fill database with. The name of the DataTable is used as table name.
        /// It should not contain and of the four fields NetworkName, NodeName, Table_ID or Loading_Type.
        /// </param>
        /// <param name="md">
        /// Meta data information for data to be saved.
        /// </param>
		public void WriteTable(System.Data.DataTable dt, MetaData md)
        {
            // Early return
            if (dt == null || dt.Columns.Count == 0)
            {
                return;
            }
            if (md == null || md.IsEmpty)
            {
                throw new Exception("Meta data can not be empty");
            }
            if (!CheckIfFieldsInMetaData(dt, md, out string str))
            {
                throw new Exception("Could not write table to database: " + str);
            }

            string TableName = dt.TableName.ToLower();
            if (!CheckIfTableExists(TableName))
            {
                CreateDBTable(dt, md);
            }

            // Rows are only appended. Existing rows are never deleted or replaced, and no instance
            // key or master entry is written.
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO " + TableName + "(");

            for (int i = 0; i < dt.Columns.Count; ++i)
            {
                sb.Append(dt.Columns[i].ColumnName);

                if (i != dt.Columns.Count - 1)
                {
                    sb.Append(", ");
                }
            }

            sb.AppendLine(") VALUES");

            string rowval = null;

            // Every row goes into one INSERT with no splitting, whatever the provider.
            for (int it_rows = 0; it_rows < dt.Rows.Count; ++it_rows)
            {
                sb.Append("(");

                for (int it_cols = 0; it_cols < dt.Columns.Count; ++it_cols)
                {
                    if (md.GetFieldType(dt.Columns[it_cols].ColumnName) == FieldType.DateAttribute)
                    {
                        rowval = ((DateTime)dt.Rows[it_rows][it_cols]).ToString("yyyyMMdd");
                    }
                    else
                    {
                        rowval = Convert.ToString(dt.Rows[it_rows][it_cols], CultureInfo.InvariantCulture);
                    }

                    sb.Append("'" + EscapeSql(rowval) + "'");

                    if (it_cols != dt.Columns.Count - 1)
                    {
                        sb.Append(", ");
                    }
                }

                if (it_rows != dt.Rows.Count - 1)
                {
                    sb.AppendLine();
                    sb.AppendLine("),");
                }
                else
                {
                    sb.AppendLine(")");
                }

            }

            string strsqlstr = sb.ToString();

            //Create create command
            DbCommand sqlCmd = dbFactory.CreateCommand();
            try
            {
                sqlCmd.Connection = dbConnection;
                sqlCmd.CommandText = strsqlstr;
                sqlCmd.ExecuteNonQuery();
            }
            catch (Exception myEx)
            {
                // Failures are written to the console and thrown on to the caller.
                Console.WriteLine(myEx.Message);
                throw;
            }
            finally { if (sqlCmd != null) ((IDisposable)sqlCmd).Dispose(); }
        }

    }
}
