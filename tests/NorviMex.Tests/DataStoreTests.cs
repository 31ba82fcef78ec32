/*
 * Runs DataStore and PersistentTableArray against a live database. Every test gets a new
 * test-class object: its constructor drops the tables the tests use and opens a connection, and
 * Dispose closes it. Tables are written as instances, each under a key row (scenario, version) and
 * optionally a network and node; they are then read back, listed, locked, deleted or copied, and
 * compared with the MatrixTable that was written. Table names are given in mixed case and checked
 * in lower case, and the store must treat both as the same table. Plain DataTable writes, a
 * comma-decimal culture, and refused or missing input are covered too.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using System.Threading;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// DataStore and PersistentTableArray against the PostgreSQL database made by
    /// stubs/postgres/setup.sh, reached through ODBC with the connection string in NORVIMEX_ODBC.
    /// </summary>
    [Collection("Licensed")]
    public class DataStoreTests : IDisposable
    {
        /// <summary>
        /// This is the lower-case name the main tests check against. Writes often pass
        /// "TableDst_Main", which ends up under this name.
        /// </summary>
        const string Tbl = "tabledst_main";
        /// <summary>
        /// The metadata is per test: one test adds a field to it, and xunit builds a new object for
        /// each test.
        /// </summary>
        readonly MetaData md = new MetaData();
        readonly DataStore ds;

        /// <summary>
        /// Every test fails at once, before any table is touched, when no connection string is set.
        /// </summary>
        public DataStoreTests()
        {
            string cs = Environment.GetEnvironmentVariable("NORVIMEX_ODBC");
            if (string.IsNullOrEmpty(cs))
            {
                throw new InvalidOperationException("NORVIMEX_ODBC is not set: run stubs/postgres/setup.sh and export the ODBC connection string");
            }
            // Dropping first makes each test start without these tables, whatever an earlier test
            // or run left behind.
            DropTestTables(cs);
            md.AddNewField("country", FieldType.TextAttribute);
            md.AddNewField("year", FieldType.IntegerAttribute);
            md.AddNewField("valdate", FieldType.DateAttribute);
            md.AddNewField("amount", FieldType.KeyFigure);
            md.AddNewField("scenario", FieldType.TextAttribute);
            md.AddNewField("version", FieldType.IntegerAttribute);
            // confl_scenario lets a condition table carry condition strings for scenario, which
            // the B forms of the matching reads take.
            md.AddNewField("confl_scenario", FieldType.TextAttribute);
            // The provider is given by its invariant name. An unknown name throws
            // ArgumentException, as the first test checks.
            ds = new DataStore("System.Data.Odbc");
            ds.OpenConnection(cs);
        }

        public void Dispose() { ds.CloseConnection(); }

        // Each test starts without the master table and without the tables the tests write.
        static void DropTestTables(string cs)
        {
            // A separate connection is used, not the store's. The names are collected first, so
            // the reader is closed before any DROP runs.
            using (var con = new OdbcConnection(cs))
            {
                con.Open();
                var names = new System.Collections.Generic.List<string>();
                // Matches public tables whose names begin with tabledst (the lower-case form of
                // the TableDst_ names) as well as master_table.
                using (var cmd = new OdbcCommand("SELECT tablename FROM pg_tables WHERE schemaname = 'public' AND (tablename LIKE 'tabledst%' OR tablename = 'master_table')", con))
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read()) names.Add(r.GetString(0));
                }
                foreach (string n in names)
                {
                    using (var cmd = new OdbcCommand("DROP TABLE " + n, con)) cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the day number of a date, the form in which date fields are given to MatrixTable
        /// here.
        /// </summary>
        static int D(int y, int m, int d) { return DateFunctions.DateToNumber(new DateTime(y, m, d)); }

        // Rows of country, year, valdate, amount.
        MatrixTable Data(params object[] rows)
        {
            // The arguments are read four at a time as rows in the order country, year, valdate,
            // amount. T1 has three rows, T2 two and T3 one.
            return MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("country", "year", "valdate", "amount"), rows);
        }

        TableRow Keys(string scenario, int version)
        {
            // Builds a key row of scenario then version. Key fields do not become columns of the
            // stored table; they go into its table_instance text, such as "scenario=base AND
            // version=1".
            return TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "scenario", "version"), scenario, version);
        }

        TableFields KeyFields { get { return TableFields.CreateTableFields(md, "scenario", "version"); } }

        /// <summary>
        /// T1 holds a text containing a quote (it'a), a negative amount and a zero, all of which
        /// must survive a write and a read.
        /// </summary>
        MatrixTable T1 { get { return Data("de", 2020, D(2020, 12, 31), 1.5, "fr", 2021, D(2021, 1, 15), -2.25, "it'a", 2019, D(2019, 6, 1), 0.0); } }
        MatrixTable T2 { get { return Data("at", 2022, D(2022, 2, 28), 7.0, "ch", 2023, D(2023, 3, 13), 8.0); } }
        MatrixTable T3 { get { return Data("es", 2024, D(2024, 10, 5), 9.75); } }

        /// <summary>
        /// Appends b's rows after a's; the expected results of multi-instance reads are built in
        /// this order.
        /// </summary>
        static MatrixTable Both(MatrixTable a, MatrixTable b) { return MatrixTable.AppendRowsToTable(a, b); }

        [Fact]
        public void Connect_OpensReportsClosesAndRefusesUnknownProvider()
        {
            Assert.Equal("Open", ds.ConnectionState);
            Assert.True(ds.IfConnectionOpen);
            ds.CloseConnection();
            Assert.Equal("Closed", ds.ConnectionState);
            Assert.False(ds.IfConnectionOpen);

            var ex = Assert.ThrowsAny<ArgumentException>(() => new DataStore("No.Such.Provider"));
            Assert.Contains("Unable to find the requested", ex.Message);
        }

        [Fact]
        public void WriteTableInstance_NewAndOverwrite_ReadsBackEqualTable()
        {
            // The first write creates the table from T1's columns. The stored columns are
            // table_instance, network, node and the data fields, without the key fields.
            ds.WriteTableInstance(T1, "TableDst_Main", Keys("base", 1));

            Assert.True(ds.CheckIfTableExists(Tbl));
            Assert.True(ds.CheckIfTableInstanceExists(Tbl, Keys("base", 1)));
            Assert.False(ds.CheckIfTableIsEmpty(Tbl));
            Assert.True(Vector<string>.IsEqual(TextVector.CreateVectorWithElements("table_instance", "network", "node", "amount", "country", "valdate", "year"), ds.GetDBTableFields(Tbl), true));
            Assert.True(T1.IsEqual(ds.ReadTableInstance(Tbl, Keys("base", 1))));

            // Writing again under the same key replaces the rows, so the read gives only T2 and
            // there is still one instance.
            ds.WriteTableInstance(T2, Tbl, Keys("base", 1));
            // The key row's field order does not matter.
            TableRow swapped = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "version", "scenario"), "base", 1);
            Assert.True(T2.IsEqual(ds.ReadTableInstance(Tbl, swapped)));
            Assert.Equal(1, ds.GetTableInstanceInfo(Tbl).Rows.Count);
        }

        [Fact]
        public void ReadSeveral_ByKeysMatchesAggregateAndWholeTable()
        {
            ds.WriteTableInstance(T1, Tbl, Keys("base", 1));
            ds.WriteTableInstance(T2, Tbl, Keys("base", 2));
            ds.WriteTableInstance(T3, Tbl, Keys("alt", 1));

            // The keys table lists (base, 1) and then (alt, 1), so the result is T1 followed by
            // T3, leaving out (base, 2).
            MatrixTable keys = MatrixTable.CreateTableWithElements_A(KeyFields, "base", 1, "alt", 1);
            Assert.True(Both(T1, T3).IsEqual(ds.ReadTableInstances(Tbl, keys)));

            MatrixTable cond = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("scenario"), "base");
            // A condition table with scenario "base" matches the instances whose key has that
            // value, T1 and T2.
            Assert.True(Both(T1, T2).IsEqual(ds.ReadMatchingTableInstancesA(Tbl, cond, KeyFields)));

            MatrixTable condCells = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("confl_scenario"), "alt");
            // A confl_ column holds a condition string, here "alt", instead of a plain value.
            Assert.True(T3.IsEqual(ds.ReadMatchingTableInstancesB(Tbl, condCells, KeyFields)));

            TableRow baseOnly = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "scenario"), "base");
            string log;
            // An aggregate read by a partial key row collects every instance whose scenario is
            // base.
            Assert.True(Both(T1, T2).IsEqual(ds.ReadAggregateTableInstances(Tbl, baseOnly, out log)));

            // The whole table, read with the metadata, equals T1, T2 and T3 appended.
            Assert.True(Both(Both(T1, T2), T3).IsEqual(ds.ReadWholeTable(Tbl, md)));

            // Reads by key keep to whole key values and, for a key field list, to exactly those fields.
            ds.WriteTableInstance(T3, Tbl, Keys("baseline", 3));
            ds.WriteTableInstance(T3, Tbl, TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "scenario", "valdate", "version"), "alt", D(2024, 1, 1), 1));
            // "baseline" is not taken for "base", so the result is unchanged after the two extra
            // writes.
            Assert.True(Both(T1, T2).IsEqual(ds.ReadAggregateTableInstances(Tbl, baseOnly, out log)));
            // The list holds only the instances keyed by exactly scenario and version. The
            // instance whose key also has valdate is left out.
            Assert.True(MatrixTable.CreateTableWithElements_A(KeyFields, "alt", 1, "base", 1, "base", 2, "baseline", 3).IsEqual(ds.GetTableInstanceList(Tbl, KeyFields, out log)));

            // The second argument filters rows by a where condition. The single fr row comes back
            // with valdate as DateTime and table_instance as its key text.
            DataTable fr = ds.ReadWholeDBTable(Tbl, "country = 'fr'");
            Assert.Equal(1, fr.Rows.Count);
            Assert.Equal(new DateTime(2021, 1, 15), (DateTime)fr.Rows[0]["valdate"]);
            Assert.Equal("scenario=base AND version=1", fr.Rows[0]["table_instance"]);
            TableRow ch = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "country"), "ch");
            // A TableRow filter selects the rows whose country is ch; amount comes back as a
            // double.
            Assert.Equal(8.0, (double)ds.ReadWholeDBTable(Tbl, ch).Rows[0]["amount"]);
        }

        [Fact]
        public void InstanceListsAndInfo_DescribeTheWrittenInstances()
        {
            TableRow attributes = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "country"), "de");
            // The attribute row, no network or node, and the short and long descriptions are
            // stored with the instance's info.
            ds.WriteTableInstance(T1, Tbl, Keys("base", 1), attributes, null, null, "short text", "long text");
            ds.WriteTableInstance(T2, Tbl, Keys("alt", 2));
            string log;

            MatrixTable list = ds.GetTableInstanceList(Tbl, KeyFields, out log);
            Assert.True(MatrixTable.CreateTableWithElements_A(KeyFields, "alt", 2, "base", 1).IsEqual(list));
            // A partial key row (scenario base) returns the matching key rows; there is one, with
            // version 1.
            TableRow[] rows = ds.GetTableInstanceList(Tbl, TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "scenario"), "base"), out log);
            Assert.Single(rows);
            Assert.Equal(1, (int)rows[0].GetFieldValue("version"));

            // Finds the instances created between the two dates whose attribute text contains
            // "country=de". A window that ends yesterday finds none, since both instances were
            // written just now.
            DataTable found = ds.FindTableInstanceInfo(Tbl, KeyFields, new DateTime(2000, 1, 31), DateTime.Today.AddDays(1), InstanceAttributesContains: "country=de");
            Assert.Single(found.Rows);
            Assert.Equal("scenario=base AND version=1", found.Rows[0]["table_instance"]);
            Assert.Empty(ds.FindTableInstanceInfo(Tbl, KeyFields, new DateTime(2000, 1, 31), DateTime.Today.AddDays(-1)).Rows);

            Assert.Equal(2, ds.GetTableInstanceInfo(Tbl).Rows.Count);
            // Returns one instance's info as a DataRow, with the attributes stored as
            // "field=value".
            DataRow info = ds.GetTableInstanceInfo(Tbl, Keys("base", 1), null, null);
            Assert.Equal("short text", info["short_description"]);
            Assert.Equal("long text", info["long_description"]);
            Assert.Equal("country=de", info["instance_attributes"]);

            DateTime stamp = ds.GetTimestampOfInstance(Tbl, Keys("base", 1), null, null);
            // The creation time must lie within an hour of now, in either direction.
            Assert.True(Math.Abs((DateTime.Now - stamp).TotalMinutes) < 60, "creation time " + stamp);
        }

        [Fact]
        public void LockAndUnlock_MixedCaseNetworkAndNode_LockedInstanceIsNotOverwritten()
        {
            // Network and node are given in mixed case. The lock checks below pass the same
            // values, and one passes the mixed-case table name.
            ds.WriteTableInstance(T1, Tbl, Keys("base", 1), null, "NetA", "NodeB");
            ds.WriteTableInstance(T2, Tbl, Keys("base", 2), null, "NetA", "NodeB");

            // Lock and unlock return the number of instances they change: 1 here, and 2 for the
            // whole table.
            Assert.Equal(1, ds.LockTableInstance(Tbl, Keys("base", 1), "NetA", "NodeB"));
            Assert.True(ds.CheckIfTableInstanceIsLocked("TableDst_Main", Keys("base", 1), "NetA", "NodeB"));
            Assert.False(ds.CheckIfTableInstanceIsLocked(Tbl, Keys("base", 2), "NetA", "NodeB"));
            // Writing to a locked instance throws a plain Exception and leaves its rows as they
            // were, so the read still gives T1.
            Assert.Throws<Exception>(() => ds.WriteTableInstance(T3, "TableDst_Main", Keys("base", 1), null, "NetA", "NodeB"));
            Assert.True(T1.IsEqual(ds.ReadTableInstance(Tbl, Keys("base", 1), "NetA", "NodeB")));

            Assert.Equal(1, ds.UnlockTableInstance(Tbl, Keys("base", 1), "NetA", "NodeB"));
            Assert.False(ds.CheckIfTableInstanceIsLocked(Tbl, Keys("base", 1), "NetA", "NodeB"));

            // Locks both instances at once, without giving a key, network or node.
            Assert.Equal(2, ds.LockAllInstancesOfTable(Tbl));
            Assert.True(ds.CheckIfTableInstanceIsLocked(Tbl, Keys("base", 2), "NetA", "NodeB"));
            Assert.Equal(2, ds.UnlockAllInstancesOfTable(Tbl));
            Assert.False(ds.CheckIfTableInstanceIsLocked(Tbl, Keys("base", 2), "NetA", "NodeB"));
        }

        [Fact]
        public void DeleteOneOfTwoInstances_AndCopyTheOther()
        {
            ds.WriteTableInstance(T1, Tbl, Keys("base", 1), null, "NetA", "NodeB");
            ds.WriteTableInstance(T2, Tbl, Keys("base", 2), null, "NetA", "NodeB");
            string log;

            // If the delete fails, the log text becomes the assert's message.
            Assert.True(ds.DeleteTableInstance(Tbl, Keys("base", 1), out log, "NetA", "NodeB"), log);
            Assert.False(ds.CheckIfTableInstanceExists(Tbl, Keys("base", 1), "NetA", "NodeB"));
            // Only T2's two rows remain in the table.
            Assert.Equal(2, ds.ReadWholeDBTable(Tbl).Rows.Count);

            // Copying adds the instance (copy, 3) with the rows of (base, 2) and keeps the source
            // instance.
            ds.CopyTableInstance(Tbl, Keys("base", 2), Keys("copy", 3), null, "NetA", "NodeB");
            Assert.True(T2.IsEqual(ds.ReadTableInstance(Tbl, Keys("copy", 3), "NetA", "NodeB")));
            Assert.True(T2.IsEqual(ds.ReadTableInstance(Tbl, Keys("base", 2), "NetA", "NodeB")));
        }

        [Fact]
        public void WriteTable_CreatesTableAndAppendsRows()
        {
            // The DataTable's name decides the database table, which is then found under its
            // lower-case name.
            DataTable dt = new DataTable("TableDst_Plain");
            dt.Columns.Add("country", typeof(string));
            dt.Columns.Add("year", typeof(int));
            dt.Columns.Add("valdate", typeof(DateTime));
            dt.Columns.Add("amount", typeof(double));
            dt.Rows.Add("de", 2020, new DateTime(2020, 12, 31), 1.5);
            dt.Rows.Add("fr", 2021, new DateTime(2021, 1, 15), -2.25);

            ds.WriteTable(dt, md);
            // A second write of the same DataTable appends its rows, giving four.
            ds.WriteTable(dt, md);

            DataTable back = ds.ReadWholeDBTable("tabledst_plain");
            Assert.Equal(4, back.Rows.Count);
            // The two fr rows are equal; index 1 is the second copy, checked field by field with
            // its CLR types.
            DataRow fr = ds.ReadWholeDBTable("tabledst_plain", "country = 'fr'").Rows[1];
            Assert.Equal(2021, (int)fr["year"]);
            Assert.Equal(new DateTime(2021, 1, 15), (DateTime)fr["valdate"]);
            Assert.Equal(-2.25, (double)fr["amount"]);

            // A failing insert reaches the caller: the table has no column scenario.
            DataTable other = new DataTable("TableDst_Plain");
            other.Columns.Add("scenario", typeof(string));
            other.Rows.Add("base");
            // The insert failure is thrown to the caller and none of other's rows are added, so
            // the count stays at 4.
            Assert.ThrowsAny<Exception>(() => ds.WriteTable(other, md));
            Assert.Equal(4, ds.ReadWholeDBTable("tabledst_plain").Rows.Count);
        }

        [Fact]
        public void Writes_UnderACommaDecimalCulture_KeepNumbersAndTimestamp()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE, numbers format with a decimal comma (for example -2,25), yet the round
            // trips of -2.25 and of the timestamp must still hold.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The finally block restores the old culture, so later tests on this thread do not run
            // under de-DE.
            try
            {
                ds.WriteTableInstance(T1, Tbl, Keys("base", 1));
                Assert.True(T1.IsEqual(ds.ReadTableInstance(Tbl, Keys("base", 1))));
                DateTime stamp = ds.GetTimestampOfInstance(Tbl, Keys("base", 1), null, null);
                Assert.True(Math.Abs((DateTime.Now - stamp).TotalMinutes) < 60, "creation time " + stamp);

                DataTable dt = new DataTable("TableDst_Plain");
                dt.Columns.Add("amount", typeof(double));
                dt.Rows.Add(-2.25);
                ds.WriteTable(dt, md);
                Assert.Equal(-2.25, (double)ds.ReadWholeDBTable("tabledst_plain").Rows[0]["amount"]);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }

        [Fact]
        public void PersistentTableArray_IndexerWritesAndReads_MatchingInstances()
        {
            // The network and node set here are used by the indexer for each of its writes and
            // reads.
            var pta = new PersistentTableArray("TableDst_PTA", ds) { Network = "NetA", Node = "NodeB" };
            // The indexer's setter writes an instance under the key, and its getter reads it back.
            pta[Keys("base", 1)] = T1;
            pta[Keys("alt", 1)] = T2;

            Assert.True(T1.IsEqual(pta[Keys("base", 1)]));
            // The array's table is stored under the lower-case form of its name.
            Assert.True(ds.CheckIfTableInstanceExists("tabledst_pta", Keys("alt", 1), "NetA", "NodeB"));

            MatrixTable cond = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("scenario"), "alt");
            Assert.True(T2.IsEqual(pta.GetMatchingTableInstancesA(cond, KeyFields)));
            MatrixTable condCells = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("confl_scenario"), "base");
            Assert.True(T1.IsEqual(pta.GetMatchingTableInstancesB(condCells, KeyFields)));
        }

        // ---- Rules and error paths ----

        [Fact]
        public void Write_RefusesBadNamesOtherColumnsAndKeepsNetworksApart()
        {
            // The name fx_rates is refused, and no table is created for it.
            Assert.ThrowsAny<Exception>(() => ds.WriteTableInstance(T1, "fx_rates", Keys("base", 1)));
            Assert.False(ds.CheckIfTableExists("fx_rates"));
            // A refused column name on the first write leaves the store ready for the next write.
            md.AddNewField("read_only", FieldType.TextAttribute);
            MatrixTable reserved = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("read_only", "amount"), "x", 1.0);
            Assert.ThrowsAny<Exception>(() => ds.WriteTableInstance(reserved, "TableDst_Other", Keys("base", 1)));
            // After the refused write, the same table name takes T1 without error.
            ds.WriteTableInstance(T1, "TableDst_Other", Keys("base", 1));

            ds.WriteTableInstance(T1, Tbl, Keys("base", 1), null, "NetA");
            MatrixTable other = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("country", "amount"), "de", 1.0);
            // An existing table takes only data with the same columns; other has only country and
            // amount.
            Assert.ThrowsAny<Exception>(() => ds.WriteTableInstance(other, Tbl, Keys("base", 2), null, "NetA"));

            // An instance belongs to its network: without the network it is not found.
            Assert.False(ds.CheckIfTableInstanceExists(Tbl, Keys("base", 1)));
            Assert.ThrowsAny<Exception>(() => ds.ReadTableInstance(Tbl, Keys("base", 1)));
            string log;
            // Deleting a missing instance returns false and gives the reason in the log rather
            // than throwing.
            Assert.False(ds.DeleteTableInstance(Tbl, Keys("base", 1), out log));
            Assert.Contains("does not exist", log);
        }

        [Fact]
        public void Reads_WhenInstancesAreMissing()
        {
            string log;
            // Before any write the table is missing, which gives null rather than an exception,
            // with the reason in the log.
            Assert.Null(ds.GetTableInstanceList(Tbl, KeyFields, out log));
            Assert.Contains("does not exist", log);

            ds.WriteTableInstance(T2, Tbl, Keys("base", 2));
            // A missing first key is skipped when only existing instances are asked for.
            MatrixTable read = ds.ReadTableInstances(Tbl, new[] { Keys("none", 9), Keys("base", 2) }, null, null, true);
            // The read skips the missing key (none, 9) and returns only T2.
            Assert.True(T2.IsEqual(read));
            // Without the last flag, the same missing key makes the read throw.
            Assert.ThrowsAny<Exception>(() => ds.ReadTableInstances(Tbl, new[] { Keys("none", 9), Keys("base", 2) }));

            MatrixTable cond = MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("scenario"), "alt");
            // When no instance has scenario alt, the read returns null rather than an empty table.
            Assert.Null(ds.ReadMatchingTableInstancesA(Tbl, cond, KeyFields));
        }
    }
}
