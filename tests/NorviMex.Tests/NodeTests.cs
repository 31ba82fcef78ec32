/*
 * Tests the node network through helpers that share one MetaData instance. Table builds in-memory
 * tables from flat row values, Calc gives the calculation instance the runs and log lookups use,
 * and Build wires the two-node network. Run executes a network and drops its log, while Messages
 * pulls the error_log column out of a log for message checks. The database tests first call
 * OpenStore, which drops earlier tablenode and master tables so each test starts empty, and they
 * need NORVIMEX_ODBC set. Node functions are static methods that read an input array and assign an
 * output array.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Reflection;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// The node network: nodes and networks, their inputs, validation rules, runs, clones and the
    /// log in the database. Most tests run the network "sales_net" of Build(): node 0 "doubler"
    /// doubles an in-memory table of three rows, node 1 "adder" appends its inputs (first of all
    /// node 0's output) and adds 1 to every amount. The database tests use the PostgreSQL database
    /// of NORVIMEX_ODBC and the tables tablenode_*.
    /// </summary>
    [Collection("Licensed")]
    public class NodeTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets fresh metadata with the four
        /// fields the constructor adds.
        /// </summary>
        readonly MetaData md = MetaData.CreateEmptyMetaData();

        public NodeTests()
        {
            md.AddNewFields(new[] { "region", "year", "amount", "scenario" }, new[] { "text", "integer", "key", "text" });
        }

        MatrixTable Table(params object[] rows)
        {
            // Rows are given flat, three values each in region, year, amount order, so Sales' nine
            // values make three rows.
            return MatrixTable.CreateTableWithElements_B(md, TextVector.CreateVectorWithElements("region", "year", "amount"), rows);
        }

        // Amounts 10, 20, 30 (sum 60) and 5, 7 (sum 12).
        MatrixTable Sales() { return Table("north", 2020, 10.0, "south", 2020, 20.0, "east", 2021, 30.0); }
        MatrixTable Extra() { return Table("west", 2022, 5.0, "west", 2023, 7.0); }

        /// <summary>
        /// A one-field row with scenario = base. Runs and log reads use it as the calculation
        /// instance; another value, such as high, counts as a different instance.
        /// </summary>
        TableRow Calc() { return TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "scenario"), "base"); }

        static TextVector Tv(params string[] names) { return TextVector.CreateVectorWithElements(names); }

        static void Double(MatrixTable[] ins, out MatrixTable[] outs)
        {
            // One output with every key figure doubled: Sales' amounts 10, 20 and 30 become 20, 40
            // and 60, sum 120.
            outs = new[] { MatrixTable.MultiplyAllKeyFiguresWithScalar(ins[0], 2.0) };
        }

        static void PlusOne(MatrixTable[] ins, out MatrixTable[] outs)
        {
            // Inputs are appended in their order, then 1 is added to each row's amount. Node 0's
            // 120 over three rows becomes 123.
            MatrixTable all = ins[0];
            for (int i = 1; i < ins.Length; i++) all = MatrixTable.AppendRowsToTable(all, ins[i]);
            outs = new[] { MatrixTable.AddScalarToAllKeyFigures(all, 1.0) };
        }

        static void Fails(MatrixTable[] ins, out MatrixTable[] outs)
        {
            // Throws before outs is set. The failure tests look for this message in the log.
            throw new InvalidOperationException("no amounts to spread");
        }

        Network Build(string name = "sales_net")
        {
            // A null name uses the parameterless constructor, because new Network(null) throws.
            Network net = name == null ? new Network() : new Network(name);
            net.AddNode(new Node(Double) { NodeName = "doubler" });
            net.AddNode(new Node(PlusOne) { NodeName = "adder" });
            // Node 0 gets one in-memory input. The node indexer's setter fills that input, while
            // its getter, used throughout, reads the node's output.
            net.Add_InputSource_to_Node(0);
            net[0][0] = Sales();
            // Node 1's first input is output 0 of node 0.
            net.Add_InputSource_to_Node(1, 0, 0);
            return net;
        }

        bool Run(Network net)
        {
            MatrixTable log;
            // The log is discarded; tests that check messages call ExecuteNetwork themselves.
            return net.ExecuteNetwork(Calc(), out log);
        }

        static double Sum(MatrixTable t)
        {
            double s = 0;
            for (int i = 0; i < t.RowCount; i++) s += t.GetKeyFigValue("amount", i);
            return s;
        }

        static string[] Messages(MatrixTable log)
        {
            // One error_log entry per log row, in row order.
            return Enumerable.Range(0, log.RowCount).Select(i => log.GetTextAttribValue("error_log", i)).ToArray();
        }

        static object Internal(Network net, string property)
        {
            // Reads a non-public instance property of Network, used for the network's own run
            // status.
            return typeof(Network).GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(net);
        }

        static string Cs
        {
            get
            {
                string cs = Environment.GetEnvironmentVariable("NORVIMEX_ODBC");
                if (string.IsNullOrEmpty(cs))
                {
                    // Database tests fail here with a setup hint when the connection string is
                    // missing.
                    throw new InvalidOperationException("NORVIMEX_ODBC is not set: run stubs/postgres/setup.sh and export the ODBC connection string");
                }
                return cs;
            }
        }

        // Drops the tables of these tests and the master table, then opens a data store.
        static DataStore OpenStore()
        {
            using (var con = new OdbcConnection(Cs))
            {
                con.Open();
                var names = new List<string>();
                // Lists the public tables named tablenode… or master_table, so each database test
                // starts without tables left over from earlier runs.
                using (var cmd = new OdbcCommand("SELECT tablename FROM pg_tables WHERE schemaname = 'public' AND (tablename LIKE 'tablenode%' OR tablename = 'master_table')", con))
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read()) names.Add(r.GetString(0));
                }
                // Names are collected first and dropped only after the reader is disposed, so no
                // DROP runs while the reader is still open on the connection.
                foreach (string n in names)
                {
                    using (var cmd = new OdbcCommand("DROP TABLE " + n, con)) cmd.ExecuteNonQuery();
                }
            }
            // A data store on the ODBC provider, opened on the same connection string.
            var ds = new DataStore("System.Data.Odbc");
            ds.OpenConnection(Cs);
            return ds;
        }

        // ---- make nodes and a network ----

        [Fact]
        public void MakeNodesAndNetwork_NamesIndexerCountAndToString()
        {
            Network net = Build();
            // With AssignStdNodeName, the new third node is named Node_3.
            net.AddNode(new Node(PlusOne), AssignStdNodeName: true);
            net[0].NodeDescription = "doubles the amounts";

            Assert.Equal(3, net.NodeCount);
            Assert.Equal("doubler", net[0].NodeName);
            Assert.Equal("Node_3", net[2].NodeName);
            // A node added to a network carries the network's name.
            Assert.Equal("sales_net", net[1].NetworkName);
            Assert.Equal("Double", net[0].CalculationFunction.Method.Name);

            string node = net[0].ToString();
            Assert.Contains("doubler", node);
            Assert.Contains("doubles the amounts", node);
            Assert.Contains("Double", node);
            string network = net.ToString();
            Assert.Contains("Network Name: sales_net", network);
            Assert.Contains("Number of Nodes: 3", network);
            Assert.Contains("NODE NO. 2", network);
            // Node 1's input source 0 names its feeder node, doubler.
            Assert.Contains("doubler", net[1].Get_InputSource(0).ToString());
            Assert.Contains("tablenode_in", new InputSource("tablenode_in", "doubler").ToString());
            Assert.Contains("tablenode_out", new OutputSink("tablenode_out").ToString());
        }

        [Fact]
        public void MakeNodesAndNetwork_RejectEmptyNamesAndBadIndices()
        {
            // A null network name is refused with a message that says empty, and so is an empty
            // name.
            Assert.Contains("empty", Assert.Throws<Exception>(() => new Network(null)).Message);
            Assert.Throws<Exception>(() => new Network(""));
            Network net = Build();
            // With two nodes, indices 2 and -1 are both out of range.
            Assert.Throws<Exception>(() => net[2]);
            Assert.Throws<Exception>(() => net[-1]);
            Assert.Throws<Exception>(() => net.AddNode(null));
            Assert.Throws<Exception>(() => net[0].NodeName = "");
            // Build sets no network data store, so asking a new node to use it is refused.
            Assert.Throws<Exception>(() => net.AddNode(new Node(Double), UseNetworkDataStore: true));
        }

        // ---- wire inputs ----

        [Fact]
        public void WireInputs_MemoryFeederReaderAndDatabase_AddAndReplace()
        {
            DataStore ds = OpenStore();
            // Two instances for calculation base and network sales_net: Extra under node name
            // loader, and Sales under doubler.
            ds.WriteTableInstance(Extra(), "tablenode_in", Calc(), null, "sales_net", "loader");
            ds.WriteTableInstance(Sales(), "tablenode_in", Calc(), null, "sales_net", "doubler");
            // The store is left closed. The network gets the connection string, and node 1 gets
            // the same store, for the run.
            ds.CloseConnection();

            Network net = Build();
            net.DataStore_Network = ds;
            net.ConnectionString = Cs;
            net[1].dataStore = ds;
            ReaderFunctionSingleInput reader = (TableRow c, out MatrixTable t, Node n) => { t = Extra(); };
            // Node 1's output: its input rows, each amount + 1.
            Action<int, double> check = (rows, sum) =>
            {
                Assert.True(Run(net));
                Assert.Equal(rows, net[1][0].RowCount);
                Assert.Equal(sum, Sum(net[1][0]));
            };

            // Each expected sum below is the sum of the current inputs plus one per row: here 120
            // + 3 = 123 over three rows.
            check(3, 123);                                           // node 0's output
            net.Add_InputSource_to_Node(1, reader);
            // A reader input adds Extra: 2 more rows, 137 in all.
            check(5, 120 + 12 + 5);
            net.Add_InputSource_to_Node(1, "tablenode_in", "loader");
            // The database instance stored under loader is Extra again: 7 rows, 151.
            check(7, 120 + 12 + 12 + 7);
            net.Replace_InputSource_of_Node(1, 2, "tablenode_in", 0);   // the instance of node "doubler"
            // Input 2 now reads the instance of the node at index 0, which is Sales: 8 rows, 200.
            check(8, 120 + 12 + 60 + 8);
            net.Replace_InputSource_of_Node(1, 2, "tablenode_in", "loader");
            // Input 1 becomes an in-memory input, filled on the next line through the indexer's
            // setter.
            net.Replace_InputSource_of_Node(1, 1);
            net[1][1] = Sales();
            check(8, 120 + 60 + 12 + 8);
            net.Replace_InputSource_of_Node(1, 0, reader);
            // With the reader at input 0, node 0's output no longer reaches node 1: 91 over 7
            // rows.
            check(7, 12 + 60 + 12 + 7);
            // Input 0 is fed again by output 0 of the node at index 0.
            net.Replace_InputSource_of_Node(1, 0, 0, 0);
            check(8, 200);
            net.Replace_InputSource_of_Node(1, 0, reader);
            // The same feeder, given as the node object rather than its index, gives the same
            // result.
            net.Replace_InputSource_of_Node(1, 0, net[0], 0);
            check(8, 200);
            Assert.Same(net[0], net[1].Get_InputSource(0).FeederNode);
            // Input 2, read from tablenode_in, reports the DataStore mode.
            Assert.Equal(InputMode.DataStore, net[1].Get_InputSource(2).InputSourceType);
            net[1].dataStore = new DataStore("System.Data.Odbc");     // a store of its own, opened and closed by the node
            net[1].ConnectionString = Cs;
            check(8, 200);
            Assert.False(net[1].dataStore.IfConnectionOpen);
        }

        [Fact]
        public void WireInputs_RejectWrongSourcesAndIndices()
        {
            Network net = Build();
            Assert.Throws<Exception>(() => net.Add_InputSource_to_Node(0, 1, 0));        // a feeder must come first
            // A database input on table nodes_in is refused here, while tablenode_in is accepted
            // in the wiring test.
            Assert.Throws<Exception>(() => net.Add_InputSource_to_Node(1, "nodes_in", "doubler"));
            Assert.Throws<Exception>(() => net.Add_InputSource_to_Node(1, (ReaderFunctionSingleInput)null));
            // Node 1 has only input 0, so index 1 cannot be replaced.
            Assert.Throws<Exception>(() => net.Replace_InputSource_of_Node(1, 1));
            Assert.Throws<Exception>(() => net[1].SetInput(0, Sales()));                  // a feeder input is not set
            // Node 0 has one input, so index 1 is out of range for both setting and reading.
            Assert.Throws<Exception>(() => net[0].SetInput(1, Sales()));
            Assert.Throws<Exception>(() => net[0].GetInput(1));
        }

        // ---- validation rules ----

        [Fact]
        public void ValidationRules_TablesMeetingThemRun_BreakingOneStopsTheRun()
        {
            Network net = Build();
            net.Add_InputSource_to_Node(0);                               // a second input left null
            Node n = net[0];
            n.AllInputs_MaxColumnCount = 0;                               // 0: no ceiling
            // Input 0 rules: nulls refused; a maximum column count of 0, which, as the passing run
            // shows, sets no ceiling; exactly three rows; region and amount required; cost
            // forbidden; and region, year, amount as the column structure.
            n.Set_Input_ValidationParameters(0, false, 0, 0, 3, 3, Tv("region", "amount"), Tv("cost"), TableFields.CreateTableFields(md, "region", "year", "amount"));
            // Output 0 maximums of 0 still let node 0's three-row, three-column output pass.
            n.Set_Output_ValidationParameters(0, false, 0, 0, 0, 0, Tv("amount"), Tv("cost"), null);
            n.AllOutputs_ContainFields = Tv("region");
            n.Set_Input_ValidationFunction(0, (MatrixTable t, TableRow c, out string w, Node x) => { w = ""; return t.RowCount == 3; });
            n.AllOutputs_ValidationFunc = (MatrixTable[] t, TableRow c, out string w, Node x) => { w = ""; return t.Length == 1; };
            // Sales meets every rule, and its doubled output has region and amount and no cost.
            Assert.True(Run(net));

            // Forbidding year, which Sales has, breaks input 0's rule and ends the run, with the
            // last log message naming forbidden columns.
            n.Set_Input_ExcludesFields(0, Tv("year"));
            MatrixTable log;
            Assert.False(net.ExecuteNetwork(Calc(), out log));
            Assert.Contains("contains forbidden columns", Messages(log).Last());
        }

        [Fact]
        public void ValidationSettings_NewNodeDefaults_SettersStore_CrossChecks()
        {
            Node n = new Node(Double);
            Assert.True(n.Get_Input_IfNullPermitted(0) && n.Get_Output_IfNullPermitted(0) && n.AllInputs_IfNullIsPermitted);
            // Defaults are columns 0 to 999 and rows 0 to 100000, the same for single inputs,
            // single outputs and all inputs.
            Assert.Equal(new[] { 0, 999, 0, 100000 }, new[] { n.Get_Input_MinColumnCount(0), n.Get_Input_MaxColumnCount(0), n.Get_Input_MinRowCount(0), n.Get_Input_MaxRowCount(0) });
            Assert.Equal(new[] { 0, 999, 0, 100000 }, new[] { n.Get_Output_MinColumnCount(0), n.Get_Output_MaxColumnCount(0), n.Get_Output_MinRowCount(0), n.Get_Output_MaxRowCount(0) });
            Assert.Equal(new[] { 0, 999, 0, 100000 }, new[] { n.AllInputs_MinColumnCount, n.AllInputs_MaxColumnCount, n.AllInputs_MinRowCount, n.AllInputs_MaxRowCount });
            Assert.True(n.Get_Input_ContainsFields(0) == null && n.Get_Output_ExcludesFields(0) == null && n.AllOutputs_ContainFields == null);
            // The stored field structures and functions have no default: reading them first throws.
            bool nul; int minC, maxC, minR, maxR; TextVector inc, exc; TableFields tf;
            Assert.Throws<Exception>(() => n.Get_Input_ValidationParameters(0, out nul, out minC, out maxC, out minR, out maxR, out inc, out exc, out tf));
            Assert.Throws<Exception>(() => n.Get_Input_ValidationFunction(0));

            // Settings are stored per index even on a node with no inputs wired, and a null
            // structure comes back as null.
            n.Set_Input_ValidationParameters(1, false, 1, 5, 2, 10, Tv("region"), Tv("cost"), null);
            n.Get_Input_ValidationParameters(1, out nul, out minC, out maxC, out minR, out maxR, out inc, out exc, out tf);
            Assert.Equal(new object[] { false, 1, 5, 2, 10, "region", "cost", null }, new object[] { nul, minC, maxC, minR, maxR, inc[0], exc[0], tf });
            n.Set_Output_ValidationParameters(1, false, 2, 6, 3, 9, Tv("amount"), Tv("year"), TableFields.CreateTableFields(md, "amount"));
            n.Get_Output_ValidationParameters(1, out nul, out minC, out maxC, out minR, out maxR, out inc, out exc, out tf);
            Assert.Equal(new object[] { false, 2, 6, 3, 9, "amount", "year", "amount" }, new object[] { nul, minC, maxC, minR, maxR, inc[0], exc[0], tf.ColumnNames[0] });
            Assert.Equal(0, n.Get_Input_MinRowCount(0));                  // other indices keep their defaults

            // Each setter is checked against the bound already stored. A minimum of 11 rows
            // exceeds the maximum of 10 set above, and a maximum of 1 column falls below the
            // output minimum of 2.
            Assert.Throws<Exception>(() => n.Set_Input_MinRowCount(1, 11));         // above the maximum
            Assert.Throws<Exception>(() => n.Set_Output_MaxColumnCount(1, 1));      // below the minimum
            // 1000 is refused, one above the default maximum of 999.
            Assert.Throws<Exception>(() => n.Set_Input_MaxColumnCount(1, 1000));
            Assert.Throws<Exception>(() => n.Set_Input_IfNullPermitted(-1, true));
            // A field list with an empty name, or an empty list, is refused.
            Assert.Throws<Exception>(() => n.Set_Input_ContainsFields(0, Tv("region", "")));
            Assert.Throws<Exception>(() => n.AllInputs_ContainFields = new TextVector());
            // A maximum of 0 is refused for all inputs, and after a minimum of 50, so is a maximum
            // of 49.
            Assert.Throws<Exception>(() => n.AllInputs_MaxRowCount = 0);
            n.AllInputs_MinRowCount = 50;
            Assert.Throws<Exception>(() => n.AllInputs_MaxRowCount = 49);
        }

        [Fact]
        public void ValidationRules_EachBrokenRuleStopsTheRunWithItsMessage()
        {
            // Refuses Sales' three rows and returns its text as the log message.
            ValidationFunctionSingle few = (MatrixTable t, TableRow c, out string w, Node x) => { w = "too few regions"; return t.RowCount > 3; };
            ValidationFunctionAll refuse = (MatrixTable[] t, TableRow c, out string w, Node x) => { w = "tables refused"; return false; };
            // Validation functions see only tables that passed the built-in checks.
            ValidationFunctionSingle unreached = (MatrixTable t, TableRow c, out string w, Node x) => { throw new InvalidOperationException("validated a broken table"); };
            // Both throw if called. The cases that set them pass only if the run stops on a
            // built-in check before reaching them.
            ValidationFunctionAll unreachedAll = (MatrixTable[] t, TableRow c, out string w, Node x) => { throw new InvalidOperationException("validated broken tables"); };
            // Each case pairs a change to node 0 with text that its last log message must contain.
            // Input cases come first, then output cases, which apply to the doubled Sales table of
            // 3 columns and 3 rows.
            var cases = new List<Tuple<Action<Node>, string>>
            {
                Tuple.Create<Action<Node>, string>(n => n.Set_Input_MinRowCount(0, 4), "Row Count is < MinRowCount = 4"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Input_MaxColumnCount(0, 2), "Column Count is > MaxColumnCount = 2"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Input_ExcludesFields(0, Tv("year")), "contains forbidden columns"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Input_TableFields(0, TableFields.CreateTableFields(md, "region", "amount")), "required column structure"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Input_ValidationFunction(0, few), "too few regions"),
                Tuple.Create<Action<Node>, string>(n => n.AllInputs_ContainFields = Tv("cost"), "does not contain required columns"),
                Tuple.Create<Action<Node>, string>(n => n.AllInputs_MaxRowCount = 2, "Row Count is > MaxRowCount = 2"),
                Tuple.Create<Action<Node>, string>(n => { n.AllInputs_IfNullIsPermitted = false; n.Set_Input_ValidationFunction(1, unreached); n.AllInputs_ValidationFunc = unreachedAll; }, "IfNullPermitted"),
                Tuple.Create<Action<Node>, string>(n => n.AllInputs_ValidationFunc = refuse, "tables refused"),
                Tuple.Create<Action<Node>, string>(n => { n.Set_Output_MinColumnCount(0, 4); n.AllOutputs_ValidationFunc = unreachedAll; }, "Column Count is < MinColumnCount = 4"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Output_MaxRowCount(0, 2), "Row Count is > MaxRowCount = 2"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Output_ContainsFields(0, Tv("cost")), "does not contain required columns"),
                Tuple.Create<Action<Node>, string>(n => n.AllOutputs_ExcludeFields = Tv("amount"), "forbidden columns"),
                Tuple.Create<Action<Node>, string>(n => n.Set_Output_TableFields(0, TableFields.CreateTableFields(md, "amount")), "required column structure"),
                Tuple.Create<Action<Node>, string>(n => n.AllOutputs_ValidationFunc = refuse, "tables refused"),
            };
            foreach (var c in cases)
            {
                // Each case gets a fresh network, so one case's rules never carry into the next.
                Network net = Build();
                net.Add_InputSource_to_Node(0);                           // a second input left null
                c.Item1(net[0]);
                MatrixTable log;
                Assert.False(net.ExecuteNetwork(Calc(), out log));
                // The message of the broken rule is the last log row.
                Assert.Contains(c.Item2, Messages(log).Last());
                Assert.False(net[0].IfLastExecutionSuccessful);
                // Node 1 never starts, so its start time stays null.
                Assert.Null(net[1].StartTimeOfLastExecution);            // the run stopped at node 0
            }
        }

        // ---- run a network ----

        [Fact]
        public void ExecuteNetwork_RunsInOrder_HandsOutputsOn_RaisesEvents_WritesAndLogs()
        {
            Network net = Build();
            var events = new List<string>();
            var written = new List<MatrixTable>();
            net.BeforeExecutingNetwork += (s, e) => events.Add("network before");
            net.AfterExecutingNetwork += (s, e) => events.Add("network after");
            for (int i = 0; i < 2; i++)
            {
                string p = net[i].NodeName + " ";
                // p is a new local in each pass, so each handler logs its own node name. Capturing
                // i would give every handler its final value, 2.
                net[i].BeforeReadingInputs += x => events.Add(p + 1);
                net[i].AfterReadingInputsBeforeValidation += x => events.Add(p + 2);
                net[i].AfterValidatingInputsBeforeNodeExecution += x => events.Add(p + 3);
                net[i].AfterNodeExecutionBeforeValidatingOutputs += x => events.Add(p + 4);
                net[i].AfterValidatingOutputsBeforeWriting += x => events.Add(p + 5);
                net[i].AfterWritingAllOutputs += x => events.Add(p + 6);
            }
            // Node 1's custom writer records the tables it is handed.
            net[1].AllOutputs_CustomWriterFunc = (c, tables, x) => written.AddRange(tables);
            DateTime before = DateTime.Now;

            MatrixTable log;
            Assert.True(net.ExecuteNetwork(Calc(), out log));

            // Each node raises its six events in order, and node 1 starts only after node 0's last
            // event, all between the two network events.
            Assert.Equal(new[] { "network before", "doubler 1", "doubler 2", "doubler 3", "doubler 4", "doubler 5", "doubler 6",
                "adder 1", "adder 2", "adder 3", "adder 4", "adder 5", "adder 6", "network after" }, events);
            // Node 1 receives the very table node 0 produced, not a copy.
            Assert.Same(net[0][0], net[1].GetInput(0));
            // (10, 20, 30) × 2 + 1. The values are sorted because row order is not asserted.
            Assert.Equal(new[] { 21.0, 41.0, 61.0 }, Enumerable.Range(0, 3).Select(i => net[1][0].GetKeyFigValue("amount", i)).OrderBy(v => v));
            Assert.Same(net[1][0], written.Single());
            Assert.NotNull(net[1].Get_OutputTimestamp(0));
            for (int i = 0; i < 2; i++)
            {
                Assert.True(net[i].IfLastExecutionSuccessful == true && net[i].IfLastExecutionWasSkipped == false);
                Assert.True(before <= net[i].StartTimeOfLastExecution && net[i].StartTimeOfLastExecution <= net[i].EndTimeOfLastExecution);
            }
            // Nodes run one after another, never overlapping.
            Assert.True(net[0].EndTimeOfLastExecution <= net[1].StartTimeOfLastExecution);
            // The network's own run status is not public, so it is read by reflection.
            Assert.Equal(true, Internal(net, "IfLastExecutionSuccessful"));
            Assert.True((DateTime?)Internal(net, "StartTimeOfLastExecution") <= (DateTime?)Internal(net, "FinishTimeOfLastExecution"));
            Assert.Equal(new[] { "Executing Network...", "Executing the event before start of execution of Node No. 0...",
                "Executing Node No. 0 (doubler)...", "Node No. 0 (doubler) executed successfully...",
                "Executing Node No. 1 (adder)...", "Node No. 1 (adder) executed successfully...",
                "Executing the event after end of execution of the complete network...", "Network Executed Successfully..." }, Messages(log));
            // The log table has three columns, sorted because column order is not asserted.
            Assert.Equal(new[] { "calc_start_time", "error_log", "last_save_time" }, log.ColumnNames.toArray.OrderBy(s => s));
        }

        [Fact]
        public void ExecuteNetwork_FailuresEndTheRun_UnchangedNodesAreSkipped()
        {
            Network net = Build();
            Assert.True(Run(net));
            DateTime? start0 = net[0].StartTimeOfLastExecution;
            MatrixTable log;
            // With the same calculation instance and unchanged inputs, both nodes are skipped and
            // node 0 keeps its earlier start time.
            Assert.True(net.ExecuteNetwork(Calc(), out log));
            Assert.True(net[0].IfLastExecutionWasSkipped == true && net[1].IfLastExecutionWasSkipped == true);
            Assert.Equal(start0, net[0].StartTimeOfLastExecution);
            Assert.Contains("Node No. 1 (adder) skipped: its inputs did not change since its last execution...", Messages(log));
            TableRow high = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "scenario"), "high");
            Assert.True(net.ExecuteNetwork(high, out log));             // another calculation instance: both nodes run
            Assert.True(net[0].IfLastExecutionWasSkipped == false && net[1].IfLastExecutionWasSkipped == false && net[1].CalcInstance.IsEqual(high));
            net[0][0] = Extra();                                         // a new input: both nodes run again
            Assert.True(Run(net));
            Assert.True(net[0].IfLastExecutionWasSkipped == false && net[1].IfLastExecutionWasSkipped == false);
            // Extra's 5 + 7 doubled is 24, and adding 1 on each of two rows gives 26.
            Assert.Equal(26.0, Sum(net[1][0]));

            // A node whose function throws ends the run; the nodes after it do not run.
            Network bad = Build();
            bad.AddNode(new Node(Fails) { NodeName = "spreader" });
            bad.AddNode(new Node(PlusOne) { NodeName = "last" });
            // Chain: node 1 feeds node 2, which feeds node 3.
            bad.Add_InputSource_to_Node(2, 1, 0);
            bad.Add_InputSource_to_Node(3, 2, 0);
            bool after = false;
            bad.AfterExecutingNetwork += (s, e) => after = true;
            Assert.False(bad.ExecuteNetwork(Calc(), out log));
            // The log's last row gives the node number, the node name and the function's own
            // exception message.
            Assert.Equal("Exception occured while executing the node function of Node No. 2 (spreader). Following is the exception message: no amounts to spread", Messages(log).Last());
            Assert.True(bad[1].IfLastExecutionSuccessful == true && bad[2].IfLastExecutionSuccessful == false);
            // The failed node still gets an end time, node 3 never starts, and
            // AfterExecutingNetwork is not raised.
            Assert.True(bad[2].EndTimeOfLastExecution != null && bad[3].StartTimeOfLastExecution == null && !after);

            // So does a network event that throws, before any node runs.
            Network early = Build();
            early.BeforeExecutingNetwork += (s, e) => { throw new InvalidOperationException("not today"); };
            Assert.False(early.ExecuteNetwork(Calc(), out log));
            Assert.Contains("not today", Messages(log).Last());
            // No node started.
            Assert.Null(early[0].StartTimeOfLastExecution);
        }

        // ---- clone ----

        [Fact]
        public void Clone_NodeAndNetworkCopiesRunTheSameAndChangeIndependently()
        {
            Network net = Build();
            // A rule set on the source before cloning is carried into the copy, as checked at the
            // end.
            net[0].AllInputs_MaxRowCount = 3;
            Network copy = net.Clone();
            Assert.Equal("sales_net", copy.NetworkName);
            // The copy has its own nodes, and the feeder of its node 1, given by index, is the
            // copy's node 0.
            Assert.True(copy.NodeCount == 2 && copy[0] != net[0] && copy[1].Get_InputSource(0).FeederNode == copy[0]);

            Assert.True(Run(copy));                                       // the copy runs on its own
            Assert.Equal(123.0, Sum(copy[1][0]));
            // Cloning runs nothing: the source's node 1 has no output yet, so reading it throws.
            Assert.Throws<Exception>(() => net[1][0]);                    // the source has not run
            copy[0].NodeName = "copy_doubler";
            copy[0][0] = Extra();
            Assert.True(Run(copy));
            // Changing the copy's input gives 26 there, and the source below is unaffected.
            Assert.Equal(26.0, Sum(copy[1][0]));
            Assert.True(Run(net));
            Assert.Equal(123.0, Sum(net[1][0]));
            Assert.Equal("doubler", net[0].NodeName);
            // Four rows exceed the source's limit of 3.
            net[0][0] = Table("a", 1, 1.0, "b", 1, 1.0, "c", 1, 1.0, "d", 1, 1.0);
            Assert.False(Run(net));                                       // the source keeps its rules
            Assert.Equal(3, copy[0].AllInputs_MaxRowCount);

            // A feeder given as a node, not by its index, stays that node in the copy.
            Network byNode = Build();
            byNode.Replace_InputSource_of_Node(1, 0, byNode[0], 0);
            // After cloning, a feeder that was given as a node object still points at the original
            // node, not at the copy's.
            Assert.Same(byNode[0], byNode.Clone()[1].Get_InputSource(0).FeederNode);

            Network unnamed = Build(null).Clone();
            // A network built without a name clones without one and still runs.
            Assert.Null(unnamed.NetworkName);
            Assert.True(Run(unnamed));
            Assert.Equal(123.0, Sum(unnamed[1][0]));

            Node single = copy[0].Clone();
            var solo = new Network("solo_net");
            solo.AddNode(single);
            Assert.True(Run(solo));
            // copy[0]'s input was Extra, so its clone doubles 5 + 7 to 24.
            Assert.Equal(24.0, Sum(single[0]));
            // Adding the clone to solo_net gives it that network's name, while copy[0] keeps
            // sales_net.
            Assert.Equal("solo_net", single.NetworkName);
            Assert.Equal("sales_net", copy[0].NetworkName);
        }

        // ---- log to the database ----

        [Fact]
        public void LogToDatabase_ReadsBackWhatTheRunWrote()
        {
            DataStore ds = OpenStore();
            // The tables are dropped and the store is closed; the network gets the connection
            // string below.
            ds.CloseConnection();
            Network net = Build();
            net.DataStore_Network = ds;
            net.ConnectionString = Cs;
            // TableNode_Log is accepted as the log sink, while node_log is refused at the end.
            net.Set_OutputSink_LogTable("TableNode_Log");
            // Allows one second of slack before the run for the stored start time.
            DateTime before = DateTime.Now.AddSeconds(-1);

            MatrixTable log;
            Assert.True(net.ExecuteNetwork(Calc(), out log));
            MatrixTable back = net.ReadLogTable_from_Database(Calc());
            Assert.Equal(6, back.RowCount);
            // The rows read back equal the log the run returned.
            Assert.True(log.IsEqual(back));
            // A new network with the same name, log table and calculation instance reads back the
            // same log through an unopened store.
            Network later = Build();                                      // a new network reads the log of that run
            later.DataStore_Network = new DataStore("System.Data.Odbc");
            later.ConnectionString = Cs;
            later.Set_OutputSink_LogTable("TableNode_Log");
            Assert.True(log.IsEqual(later.ReadLogTable_from_Database(Calc())));
            bool? ok; DateTime? start, end; string error;
            net.ReadLogTableParameters(Calc(), out ok, out start, out end, out error);
            // The successful run gives an empty error string and ok = true, with start and end
            // inside the test's time window.
            Assert.Equal("", error);
            Assert.True(ok == true && before <= start && start <= end && end <= DateTime.Now);

            // A failed run overwrites the log of the same calculation instance.
            net.AddNode(new Node(Fails) { NodeName = "spreader" });
            net.Add_InputSource_to_Node(2, 1, 0);
            // Running the same calculation instance again, now failing at node 2, replaces the
            // stored log: ok turns false and the last message is the function's exception.
            Assert.False(net.ExecuteNetwork(Calc(), out log));
            net.ReadLogTableParameters(Calc(), out ok, out start, out end, out error);
            Assert.True(ok == false && error == "");
            Assert.Contains("no amounts to spread", Messages(net.ReadLogTable_from_Database(Calc())).Last());

            Assert.Throws<Exception>(() => net.Set_OutputSink_LogTable("node_log"));
            // Without a log sink, reading the log throws.
            net.Unset_OutputSink_LogTable();
            Assert.Throws<Exception>(() => net.ReadLogTable_from_Database(Calc()));
        }
    }
}
