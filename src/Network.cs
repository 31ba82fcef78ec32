using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace NorviMex
{
    /// <summary>
    /// Represents a <see cref="NorviMex.Network"/> of connected <see cref="NorviMex.Node"/> s of a particular <see cref="NorviMex.MathModel"/>, 
    /// the overall sequence of the connections of which can be executed to get the desired result vectors from the corresponding <see cref="NorviMex.MathModel"/>.
    /// </summary>
    public sealed class Network
    {
        private string networkname;
        /// <summary>
        /// Name of the particular mathematical network.
        /// </summary>
        public string NetworkName
        {
            get { return networkname; }
            set
            {
                // Null is accepted and skips name validation. The parameterless constructor also
                // leaves the name null.
                if ((value != null) && (!DataStore.CheckIfProperNodeNetworkName(value)))
                    throw new Exception("Network Name invalid. It must start with an alphabet and contain only alphabets, digits, underscores, spaces and dots.");
                else
                    networkname = value;
            }
        }

        private DataStore dataStore;
        /// <summary>
        /// <see cref="NorviMex.DataStore"/> corresponding to the <see cref="NorviMex.Network"/>, this can be stored as a database or data file.
        /// </summary>
        public DataStore DataStore_Network { get { return dataStore; } set { dataStore = value; } }
        
        private string databaseFilePath;
        /// <summary>
        /// Connection string of the database/file.
        /// </summary>
        public string ConnectionString
        {
            get { return databaseFilePath; }
            set
            {
                // The field stays null until the first valid assignment, because null and empty
                // strings are rejected here.
                if ((value == null) || (value == ""))
                    throw new Exception("Invalid Connection String. It should be of the form \"Driver={0};Server=myServerAddress;Database=myDataBase;User=myUsername;Password=myPassword;\".");
                else
                    databaseFilePath = value;
            }
        }

        private List<Node> nodes; // all the nodes of the network.
        // Of course the nodes will have to be ordered according to the order of their execution.
        // The orders of the Outputs of the Nodes should be consistent with the orders of the Inputs of the next nodes

        private OutputSink logTable;

        /// <summary>
        /// Delegate that handles the events when network is starting to be executed, or when network execution is complete.
        /// </summary>
        public delegate void NetworkHandler(object sender, EventArgs e);

        /// <summary>
        /// Event gets raised just before initiating the network execution.
        /// </summary>
        public event NetworkHandler BeforeExecutingNetwork;

        /// <summary>
        /// Event gets raised just after the network has completed execution.
        /// </summary>
        public event NetworkHandler AfterExecutingNetwork;

        /// <summary>
        /// The number of <see cref="NorviMex.Node"/> s in the <see cref="NorviMex.Network"/>.
        /// </summary>
        public int NodeCount { get { return nodes.Count; } }
        
        /// <summary>
        /// Indexer to get or set an individual <see cref="NorviMex.Node"/> instance of the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="NodeIndex">The 0-based index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>.</param>
        /// <returns>The <see cref="NorviMex.Node"/> corresponding to the <paramref name="NodeIndex"/>.</returns>
        public Node this[int NodeIndex]
        {
            get
            {
                // These explicit checks give messages worded for nodes, instead of the list's own
                // out-of-range exception.
                if (NodeIndex < 0)
                    throw new Exception("Node index cannot be negative.");
                else if (NodeIndex >= nodes.Count)
                    throw new Exception("Node index exceeds the total number of nodes in the network.");

                return nodes[NodeIndex];
            }
            // Unlike AddNode, the setter does not set the node's network name or data store. It
            // only replaces the list entry.
            set
            {
                if (NodeIndex < 0)
                    throw new Exception("Node index cannot be negative.");
                else if (NodeIndex >= nodes.Count)
                    throw new Exception("Node index exceeds the total number of nodes in the network.");

                nodes[NodeIndex] = value;
            }
        }
        
        private TableRow lastCalcInstance;
        /// <summary>
        /// Calculation instance of the last executed network.
        /// </summary>
        internal TableRow LastCalcInstance { get { return lastCalcInstance; } }
        
        /// <summary>
        /// Null until ExecuteNetwork has been called at least once.
        /// </summary>
        private Nullable<DateTime> strt_time_of_last_exec;
        /// <summary>
        /// Property storing the Date and Time of the start of last execution of the Network.
        /// </summary>
        internal Nullable<DateTime> StartTimeOfLastExecution { get { return strt_time_of_last_exec; } }

        private Nullable<DateTime> finish_time_of_last_exec;
        /// <summary>
        /// Property storing Date and Time of the finish of last execution of the Network.
        /// </summary>
        internal Nullable<DateTime> FinishTimeOfLastExecution { get { return finish_time_of_last_exec; } }

        /// <summary>
        /// Null before any run. It is set to false when a run starts, and it becomes true only when
        /// ExecuteNetwork gets past its finally block without throwing or returning early. A run in
        /// which a node failed still sets it to true; the failure shows only in ExecuteNetwork's
        /// return value.
        /// </summary>
        private Nullable<Boolean> if_last_exec_succ;
        internal Nullable<Boolean> IfLastExecutionSuccessful { get { return if_last_exec_succ; } }

        /// <summary>
        /// Initializes a new empty <see cref="NorviMex.Network"/> without a Network Name.
        /// </summary>
        public Network()
        {
            nodes = new List<Node>();
            strt_time_of_last_exec = null;
            finish_time_of_last_exec = null;
            if_last_exec_succ = null;
        }

        /// <summary>
        /// Initializes a new <see cref="NorviMex.Network"/> with only Network Name given.
        /// </summary>
        /// <param name="NetworkName">Name of the new <see cref="NorviMex.Network"/>.</param>
        public Network(String NetworkName)
        {
            nodes = new List<Node>();
            strt_time_of_last_exec = null;
            finish_time_of_last_exec = null;
            if_last_exec_succ = null;

            if (NetworkName == null || NetworkName == "")
                throw new Exception("Network Name is empty.");
            else
            {
                if(!DataStore.CheckIfProperNodeNetworkName(NetworkName))
                    throw new Exception("Invalid Network Name. It should begin with an alphabet and contain only alphabets, digits, spaces, dots and underscores.");
                else
                    networkname = NetworkName;
            }
        }

        /// <summary>
        /// Adds the <paramref name="node"/> instance of the <see cref="NorviMex.Node"/> to the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="node">The <see cref="NorviMex.Node"/> to be added to the network.</param>
        /// <param name="AssignStdNodeName">Assign a standard node name to the Node.</param>
        /// <param name="UseNetworkDataStore">Use database corresponding to the network for the Node also.</param>
        public void AddNode(Node node, Boolean AssignStdNodeName = false, Boolean UseNetworkDataStore = false)
        {
            if (node == null)
                throw new Exception("Node instance is null.");

            // Any name the node already had for its network is overwritten. A node added while the
            // network has no name gets a null network name.
            node.NetworkName = networkname; // so that the node knows which network it belongs to.

            if (AssignStdNodeName)
                node.NodeName = "Node_" + (nodes.Count + 1);  //assigning a standard node name

            if (UseNetworkDataStore)
            {
                if (DataStore_Network == null)
                    throw new Exception("Data store of the network itself is uninitialised. So can't associate it with the node. Assign the data store for the network using property \"DataStore_Network\" first.");

                // The setter rejects null and empty strings, so null here can only mean the
                // connection string was never set.
                if (ConnectionString == null)
                    throw new Exception("Connection string not set propely to open and retrieve data. Assign the connection string using property \"ConnectionString\" first.");

                // The node shares this DataStore instance with the network; no copy is made.
                node.dataStore = DataStore_Network;
                node.ConnectionString = ConnectionString;
            }

            nodes.Add(node); // adding the node to the Node list
        }

        /// <summary>
        /// Returns the human readable string form of the <see cref="NorviMex.Network"/> object.
        /// </summary>
        /// <returns>Text describing the network, its events and its nodes.</returns>
        public override string ToString()
        {
            StringBuilder strbld;
            Int32 i;

            strbld = new StringBuilder();
            strbld.AppendLine("Network Name: " + networkname);
            strbld.AppendLine("Number of Nodes: " + NodeCount);

            if (dataStore != null)
                strbld.AppendLine("Data store connection instance open: Yes.");
            else
                strbld.AppendLine("Data store connection instance open: No.");
            if (databaseFilePath != null)
                strbld.AppendLine("Data store database server connection string: " + databaseFilePath);
            else
                strbld.AppendLine("Data store database server connection string not yet set.");
            // The table name is lower-cased for display only; the stored name is unchanged.
            if ((logTable == null) || (logTable.DatabaseTable == null))
                strbld.AppendLine("Log output table: Not set.");
            else
                strbld.AppendLine("Log output table: " + logTable.DatabaseTable.ToLower());
            
            strbld.AppendLine();

            if ((BeforeExecutingNetwork != null) || (AfterExecutingNetwork != null))
            {
                strbld.AppendLine("Events to be handled during Network Execution: ");

                // Subscribers are numbered from 0. The null check is repeated on every pass of the
                // loop condition.
                for (i = 0; BeforeExecutingNetwork != null && i < BeforeExecutingNetwork.GetInvocationList().Length; i++)
                {
                    if (i == 0)
                        strbld.AppendLine("In Event \"Just Before Execution of the Network\": ");

                    strbld.AppendLine("Subscriber No. " + i + ": " + BeforeExecutingNetwork.GetInvocationList()[i].Method.Name);
                }

                for (i = 0; AfterExecutingNetwork != null && i < AfterExecutingNetwork.GetInvocationList().Length; i++)
                {
                    if (i == 0)
                        strbld.AppendLine("In Event \"Just After Execution of the Network is Finished\": ");

                    strbld.AppendLine("Subscriber No. " + i + ": " + AfterExecutingNetwork.GetInvocationList()[i].Method.Name);
                }
            }

            strbld.AppendLine();

            for (i = 0; i < nodes.Count; i++)
            {
                strbld.AppendLine("NODE NO. " + i);
                strbld.AppendLine(this[i].ToString());
            }

            return strbld.ToString();
        }

        /// <summary>
        /// Deep clones the <see cref="NorviMex.Network"/> and its nodes; the data store is shared with the clone.
        /// </summary>
        /// <returns>A deeply cloned copy of the <see cref="NorviMex.Network"/>.</returns>
        public Network Clone()
        {
            Network obj;

            // The name is set through the property, which also takes the null name of an unnamed network.
            obj = new Network() { NetworkName = this.networkname };
            // The data store instance and the connection string are shared with the clone, not
            // copied.
            obj.dataStore = dataStore;
            obj.databaseFilePath = databaseFilePath;

            if (this.logTable != null)
                obj.logTable = this.logTable.Clone();

            // The clone gets the same handler delegates. When the clone fires its events, the
            // clone is passed as sender.
            if ((BeforeExecutingNetwork != null) || (AfterExecutingNetwork != null)) //copying events to the clone
            {
                for (Int32 j = 0; BeforeExecutingNetwork != null && j < BeforeExecutingNetwork.GetInvocationList().Length; j++)
                    obj.BeforeExecutingNetwork += (NetworkHandler)BeforeExecutingNetwork.GetInvocationList()[j];

                for (Int32 l = 0; AfterExecutingNetwork != null && l < AfterExecutingNetwork.GetInvocationList().Length; l++)
                    obj.AfterExecutingNetwork += (NetworkHandler)AfterExecutingNetwork.GetInvocationList()[l];
            }

            // Nodes are added without a standard name or the network data store, so each cloned
            // node keeps its own name and settings and takes the clone's network name.
            for (Int32 k = 0; k < nodes.Count; k++)
                obj.AddNode(this[k].CloneNW(obj));

            return obj;
        }
        
        /// <summary>
        /// Gives a new input source of <see cref="NorviMex.InputMode.DataStore"/> type to a node of the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/></param>
        public void Add_InputSource_to_Node(Int32 NodeIndex)
        {
            try
            {
                this[NodeIndex].Add_InputSource(); // additions with default input source.
            }
            catch (Exception e)
            {
                // Every wrapper in this class keeps only the inner message, so callers always
                // receive a plain System.Exception.
                throw new Exception("Error in giving input to node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Gives a new input source of <see cref="NorviMex.InputMode.DataStore"/> type to a node of the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>.</param>
        /// <param name="TableName">Name of the DataStore table from which input should be read.</param>
        /// <param name="SourceNodeName">(Optional) Name of the node from which output is given as input to og=ur node. If this parameter is null, then the previous node if any, in the sequence, is taken as the previous input node.</param>
        public void Add_InputSource_to_Node(Int32 NodeIndex, String TableName, String SourceNodeName = null)
        {
            try
            {
                this[NodeIndex].Add_InputSource(TableName, SourceNodeName);
            }
            catch (Exception e)
            {
                throw new Exception("Error in adding input query to node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Gives a new input source of <see cref="NorviMex.InputMode.DataStore"/> type to a node of the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>, where the new input source is to be added.</param>
        /// <param name="TableName">Name of the DataStore table from which input should be read.</param>
        /// <param name="SourceNodeIndex">Index of the <see cref="NorviMex.Node"/> whose ouput is to be given as input to the node at index <paramref name="NodeIndex"/>. It must be non-negative and less than <see cref="NorviMex.Network.NodeCount"/>.</param>
        public void Add_InputSource_to_Node(Int32 NodeIndex, String TableName, Int32 SourceNodeIndex)
        {
            // The source index is checked here so the error names the source node. NodeIndex is
            // validated later by the indexer.
            if (SourceNodeIndex < 0)
                throw new Exception("Invalid Source Node Index; should be non-negative.");
            else if (SourceNodeIndex >= NodeCount)
                throw new Exception("Invalid Source Node Index; Source node index bigger than the total no. of nodes.");

            try
            {
                this.Add_InputSource_to_Node(NodeIndex, TableName, this[SourceNodeIndex].NodeName);
            }
            catch (Exception e)
            {
                throw new Exception("Error in adding input query to node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Gives a new input source of <see cref="NorviMex.InputMode.FunctionalReader"/> type to a node of the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>.</param>
        /// <param name="ReaderFunction">The <see cref="NorviMex.ReaderFunctionSingleInput"/> delegate that should give the input for the <see cref="NorviMex.Node"/>.</param>
        public void Add_InputSource_to_Node(Int32 NodeIndex, ReaderFunctionSingleInput ReaderFunction)
        {
            try
            {
                this[NodeIndex].Add_InputSource(ReaderFunction);
            }
            catch (Exception e)
            {
                throw new Exception("Error in adding input function to node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Gives a new input source of <see cref="NorviMex.InputMode.FeederNodeOutput"/> type to a node of the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="InputNodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>, where the new input source is to be added.</param>
        /// <param name="FeederNodeIndex">Index of the <see cref="NorviMex.Node"/> whose output is to be given as the input query.</param>
        /// <param name="FeederOutputIndex">Index of the output of <see cref="NorviMex.Node"/> at <paramref name="FeederNodeIndex"/>, to be given as input for the <paramref name="InputNodeIndex"/>-th node.</param>
        public void Add_InputSource_to_Node(Int32 InputNodeIndex, Int32 FeederNodeIndex, Int32 FeederOutputIndex)
        {
            if ((InputNodeIndex < 0) || (FeederNodeIndex < 0))
                throw new Exception("Node index cannot be negative.");
            else if ((InputNodeIndex >= NodeCount) || (FeederNodeIndex >= NodeCount))
                throw new Exception("Node index exceeds the total number of nodes in the network.");

            // Nodes run in list order, so a feeder must come strictly before the node it feeds. A
            // feeder at the same or a later index would not have produced its output yet when the
            // input node runs.
            if (FeederNodeIndex >= InputNodeIndex)
                throw new Exception("Feeder node index cannot be greater than or equal to the input node index.");

            try
            {
                // The feeder index is recorded, as Replace_InputSource_of_Node does, so that
                // Clone_InputSource points this source at the feeder node of a cloned network.
                this[InputNodeIndex].Add_InputSource(new InputSource(this[FeederNodeIndex], FeederOutputIndex, FeederNodeIndex));
            }
            catch (Exception e)
            {
                throw new Exception("Error in giving input to node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Replaced the existing <see cref="NorviMex.InputSource"/> at <paramref name="InputIndex"/> index of the <paramref name="NodeIndex"/>-th <see cref="NorviMex.Node"/> with a new one with default input source of type <see cref="NorviMex.InputMode.DataStore"/>.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>.</param>
        /// <param name="InputIndex">Index of the input to be replaced.</param>
        public void Replace_InputSource_of_Node(Int32 NodeIndex, Int32 InputIndex)
        {
            try
            {
                this[NodeIndex].Replace_InputSource(InputIndex);
            }
            catch (Exception e)
            {
                throw new Exception("Error in replacing input source of node. Following is the error message for the exception occurred: " + e.Message);
            }
        }
        
        /// <summary>
        /// Replaced the existing <see cref="NorviMex.InputSource"/> at <paramref name="InputIndex"/> index of the <paramref name="NodeIndex"/>-th <see cref="NorviMex.Node"/> with a new one of <see cref="NorviMex.InputMode.DataStore"/> type.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>.</param>
        /// <param name="InputIndex">Index of the input to be replaced.</param>
        /// <param name="TableName">Name of the DataStore table from which input should be read.</param>
        /// <param name="SourceNodeName">(Optional) Name of the node from which output is given as input to og=ur node. If this parameter is null, then the previous node if any, in the sequence, is taken as the previous input node.</param>
        public void Replace_InputSource_of_Node(Int32 NodeIndex, Int32 InputIndex, String TableName, String SourceNodeName = null)
        {
            try
            {
                this[NodeIndex].Replace_InputSource(InputIndex, TableName, SourceNodeName);
            }
            catch (Exception e)
            {
                throw new Exception("Error in replacing input source of node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Replaced the existing <see cref="NorviMex.InputSource"/> at <paramref name="InputIndex"/> index of the <paramref name="NodeIndex"/>-th <see cref="NorviMex.Node"/> with a new one of <see cref="NorviMex.InputMode.DataStore"/> type.
        /// </summary>
        /// <param name="NodeIndex">Index of the <see cref="NorviMex.Node"/> in the <see cref="NorviMex.Network"/>.</param>
        /// <param name="InputIndex">Index of the input to be replaced.</param>
        /// <param name="TableName">Name of the DataStore table from which input should be read.</param>
        /// <param name="SourceNodeIndex">Index of the <see cref="NorviMex.Node"/> whose output is given as input.</param>
        public void Replace_InputSource_of_Node(Int32 NodeIndex, Int32 InputIndex, String TableName, Int32 SourceNodeIndex)
        {
            try
            {
                this[NodeIndex].Replace_InputSource(InputIndex, TableName, this[SourceNodeIndex].NodeName);
            }
            catch (Exception e)
            {
                throw new Exception("Error in replacing input source of node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// The feeder index is recorded so that Clone_InputSource can re-point this source to the
        /// node at the same index in a cloned network.
        /// </summary>
        public void Replace_InputSource_of_Node(Int32 NodeIndex, Int32 InputIndex, Int32 FeederNodeIndex, Int32 FeederOutputIndex)
        {
            try
            {
                this[NodeIndex].Replace_InputSource(InputIndex, this[FeederNodeIndex], FeederOutputIndex);

                //The above method deactivates any existing input source. Following line sets the feeder node index, which the above method can not do.
                this[NodeIndex].Get_InputSource(InputIndex).feederNodeInd = FeederNodeIndex;
            }
            catch (Exception e)
            {
                throw new Exception("Error in replacing input source of node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// With a Node instance instead of an index, there is no index to store, so
        /// Clone_InputSource cannot resolve this source by position.
        /// </summary>
        public void Replace_InputSource_of_Node(Int32 NodeIndex, Int32 InputIndex, Node FeederNode, Int32 FeederOutputIndex)
        {
            try
            {
                this[NodeIndex].Replace_InputSource(InputIndex, FeederNode, FeederOutputIndex);

                //The above method deactivates any existing input source. Following line clears the feeder node index, which the above method can not do.
                this[NodeIndex].Get_InputSource(InputIndex).feederNodeInd = null;
            }
            catch (Exception e)
            {
                throw new Exception("Error in replacing input source of node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// A feeder-output source is rebuilt against this network's nodes using its stored feeder
        /// index, so in a clone it points at the clone's node rather than the original's. Sources
        /// of any other kind are cloned directly.
        /// </summary>
        internal InputSource Clone_InputSource(InputSource InSource)
        {
            InputSource obj = null;
            
            if(InSource.InputSourceType == InputMode.FeederNodeOutput)
            {
                if (InSource.feederNodeInd != null)
                    obj = new InputSource(this[(Int32)InSource.feederNodeInd], InSource.FeederNodeOutput, (Int32)InSource.feederNodeInd);
                else
                    obj = new InputSource(InSource.FeederNode, InSource.FeederNodeOutput);
            }
            else
                obj = InSource.Clone();

            return obj;
        }

        public void Replace_InputSource_of_Node(Int32 NodeIndex, Int32 InputIndex, ReaderFunctionSingleInput ReaderFunction)
        {
            try
            {
                this[NodeIndex].Replace_InputSource(InputIndex, ReaderFunction);
            }
            catch (Exception e)
            {
                throw new Exception("Error in replacing input source of node. Following is the error message for the exception occurred: " + e.Message);
            }
        }

        /// <summary>
        /// Sets the log table for output or result logging for the <see cref="NorviMex.Network"/>.
        /// </summary>
        /// <param name="TableName">Name of the database table corresponding to the log output.</param>
        /// <param name="WriterFunction">(Optional) Custom function that writes the log output.</param>
        public void Set_OutputSink_LogTable(String TableName, WriterFunctionSingleTable WriterFunction = null)
        {
            // Any validation failure in OutputSink is rethrown with only its message kept, and the
            // previous sink stays in place.
            try
            {
                logTable = new OutputSink(TableName, WriterFunction);
            }
            catch (Exception e)
            {
                throw new Exception("Error in setting output log for the network. Following is the exception message: " + e.Message);
            }
        }

        /// <summary>
        /// Removes the log table output option for the <see cref="NorviMex.Network"/> .
        /// </summary>
        public void Unset_OutputSink_LogTable()
        {
            // After this, ExecuteNetwork no longer writes the log, and ReadLogTable_from_Database
            // throws.
            logTable = null;
        }

        internal void WriteLogTable(MatrixTable LogTbl, TableRow CalcInstance)
        {
            if (LogTbl == null || LogTbl.IsEmpty)
                throw new Exception("Log table is invalid.");

            if (CalcInstance == null || CalcInstance.IsEmpty)
                throw new Exception("Calculation instance row is invalid.");

            try
            {
                // This assumes a log sink is set. WriteLogTableIfSet checks that before calling.
                OutputSink tmpOutput = this.logTable;

                DataStore dStore = this.DataStore_Network;

                String tmpTable = tmpOutput.DatabaseTable;
                // The database write and the custom writer are independent. Either one or both can
                // run for the same log.
                if (tmpTable != null)
                    dStore.WriteTableInstance(LogTbl, tmpTable, CalcInstance, null, this.networkname, "MathNetwork");

                WriterFunctionSingleTable tmpCustmFxn = tmpOutput.CustomWriterFunction;
                if (tmpCustmFxn != null)
                    tmpCustmFxn.Invoke(CalcInstance, LogTbl, null);
            }
            catch (Exception e)
            {
                throw new Exception("Error in writing the log output for the network. Following is the exception message: " + e.Message);
            }
        }

        /// <summary>
        /// Retrieves a data table of log information corresponding to a particular calculcation instance from a SQL database server table.
        /// </summary>
        /// <param name="CalcInstance">Contains the metadata (row headers and their corresponding database table fields) for the calculation instance that is required.</param>
        /// <returns>A data table of the for all relevant calculation information corresponding to the given calculation instance.</returns>
        /// <exception cref="System.Exception">Thrown if the <paramref name="CalcInstance"/> input is <c>null</c> or contains an empty set of rows.</exception>
        /// <exception cref="System.Exception">Thrown if something goes wrong with the readout process.</exception>
        /// <seealso cref="NorviMex.MatrixTable" />
        /// <seealso cref="NorviMex.TableRow" />
        public MatrixTable ReadLogTable_from_Database(TableRow CalcInstance)
        {
            if (CalcInstance == null || CalcInstance.IsEmpty)
                throw new Exception("Calc instance invalid while trying to access more detail of the calc instance from the database. The table row object calc_instance does not correspond to any particular log data row.");

            // A table name is required here. A log kept only through a custom writer function
            // cannot be read back by this method.
            if (logTable == null || logTable.DatabaseTable == null)
                throw new Exception("Table name to store the log output is invalid.");
            
            String tablename = logTable.DatabaseTable;
            DataStore dstore = null;
            Boolean isAlreadyConnec = true;

            try
            {
                dstore = this.DataStore_Network;

                // The connection is opened here only if it was not already open, and only a
                // connection opened here is closed in finally. A connection the caller left open
                // stays open.
                if (!dstore.IfConnectionOpen)
                {
                    dstore.OpenConnection(databaseFilePath);
                    isAlreadyConnec = false;
                }

                MatrixTable result = dstore.ReadTableInstance(tablename, CalcInstance, networkname, "MathNetwork");
                // Only the three columns that ExecuteNetwork guarantees on the calculation
                // instance are returned.
                return result.SelectColumns(TextVector.CreateVectorWithElements(new String[] { "calc_start_time", "last_save_time", "error_log" }));
            }
            catch (Exception e)
            {
                throw new Exception("Problem encountered while reading back information about the calculation instance: " + e.Message);
            }
            finally
            {
                if (!isAlreadyConnec)
                    dstore.CloseConnection();
            }
        }
        
        /// <summary>
        /// Reads the log table data for the network from the database and then gets its information.
        /// </summary>
        /// <param name="CalcInstance">Instance of the <see cref="NorviMex.TableRow"/> for which log details are to be read from database.</param>
        /// <param name="IfExecutionSuccessful">Indicates whether the network was executed successfully or not.</param>
        /// <param name="ExecutionStartTime">Start time of the execution of the netwoek.</param>
        /// <param name="ExecutionEndTime">End time of the execution of the netwoek.</param>
        /// <param name="ErrorMsg">Error message stored with the execution log.</param>
        public void ReadLogTableParameters(TableRow CalcInstance, out Nullable<Boolean> IfExecutionSuccessful, out Nullable<DateTime> ExecutionStartTime, out Nullable<DateTime> ExecutionEndTime, out String ErrorMsg)
        {
            if (CalcInstance == null || CalcInstance.IsEmpty)
                throw new Exception("Invalid Calculation Instance Object.");

            // The out parameters are assigned before the try so that every exit, including the
            // catch, returns defined values.
            IfExecutionSuccessful = null;
            ExecutionStartTime = null;
            ExecutionEndTime = null;
            ErrorMsg = "";

            try
            {
                MatrixTable LogTable = ReadLogTable_from_Database(CalcInstance);

                // An empty result leaves all outputs at their defaults, with null times, a null
                // success flag and an empty error message, and reports no error.
                if (LogTable == null || LogTable.IsEmpty || LogTable.RowCount == 0)
                    return;

                // The start time is taken from the first row, while the end time and the success
                // text are taken from the last row.
                String exec_start_tm = (String)LogTable.GetFieldValue("calc_start_time", 0);
                // The format is the one ExecuteNetwork writes, the short date plus the long time of
                // the current culture (a null provider). A stored time in any other shape throws,
                // and that message ends up in ErrorMsg.
                String fmt = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                ExecutionStartTime = DateTime.ParseExact(exec_start_tm, fmt, null);

                Int32 last_row = LogTable.RowCount - 1;

                String exec_end_tm = (String)LogTable.GetFieldValue("last_save_time", last_row);
                ExecutionEndTime = DateTime.ParseExact(exec_end_tm, fmt, null);

                String err_log = (String)LogTable.GetFieldValue("error_log", last_row);
                // Success is decided from the error log of the last row alone. The pattern allows
                // any whitespace between the words of the phrase and the dots that end it.
                String patt = @"(\A|\|^)Network\s*Executed\s*Successfully\.*\s*(\||$)";

                if(System.Text.RegularExpressions.Regex.IsMatch(err_log, patt))
                    IfExecutionSuccessful = true;
                else
                    IfExecutionSuccessful = false;
            }
            catch (Exception e)
            {
                // Errors are not rethrown. Values parsed before the failure stay set, so the start
                // time can be filled in while the end time is still null.
                ErrorMsg = e.Message;
            }
        }

        /// <summary>
        /// Initiates the calculation of the entire <see cref="NorviMex.Network"/> run for given calculation instance.
        /// </summary>
        /// <param name="CalcInstance">Calculation instance to be used to run the network.</param>
        /// <param name="LogTable">Log of the execution of the network.</param>
        /// <returns>True if all the nodes were executed successfully.</returns>
        public bool ExecuteNetwork(TableRow CalcInstance, out MatrixTable LogTable)
        {
            // These three fields are added to the caller's own metadata, so they stay on
            // CalcInstance after the call. ReadLogTable_from_Database later selects exactly these
            // three columns back.
            MetaData md = CalcInstance.metaData;

            if (!md.IfFieldExists("calc_start_time"))
                MetaData.AddNewField(md, "calc_start_time", FieldType.TextAttribute);

            if (!md.IfFieldExists("last_save_time"))
                MetaData.AddNewField(md, "last_save_time", FieldType.TextAttribute);

            if (!md.IfFieldExists("error_log"))
                MetaData.AddNewField(md, "error_log", FieldType.TextAttribute);

            TableFields tf = TableFields.CreateEmptyTableFields(md);

            TableFields.AddNewField(tf, "calc_start_time");
            TableFields.AddNewField(tf, "last_save_time");
            TableFields.AddNewField(tf, "error_log");

            LogTable = MatrixTable.CreateEmptyTable(tf);

            // msg always holds the start time of this run (calc_start_time) for every log row. patt
            // is reused for each message text (error_log).
            String msg = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt = "Executing Network...";

            // Start and finish both get the start time here. If opening the connection below
            // throws, the finish time keeps this value, because that throw happens before the
            // finally block that updates it.
            strt_time_of_last_exec = DateTime.Now;
            finish_time_of_last_exec = DateTime.Now;
            if_last_exec_succ = false;
            // The row is stored as a clone taken before any node runs, rather than as a reference
            // to the caller's row.
            lastCalcInstance = CalcInstance.Clone();
           
            // Each log row has the start time, the time of the row (last_save_time), both built from
            // the short date plus the long time, and the message text.
            TableRow execlog = TableRow.CreateTableRowWithElements(tf, new Object[] { msg, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt});
            LogTable = LogTable.AddRowToTable(execlog);

            // The connection opens only when a data store is assigned. A failure here stops the
            // run before any event or node executes.
            try // at the beginning of executing netwok overall
            {
                if (dataStore != null)
                    dataStore.OpenConnection(databaseFilePath);
            }
            catch (Exception e)
            {
                throw new Exception("Error trying to open a connection to the database: " + e.Message);
            }

            MatrixTable outvect = null;
            Boolean if_success_node_ex = true, ifSuccess = true;
            Int32 i;

            try
            {
                try
                {
                    if (BeforeExecutingNetwork != null)
                    {
                        patt = "Executing the event before start of execution of Node No. 0...";
                        execlog = TableRow.CreateTableRowWithElements(tf, new Object[] { msg, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt });
                        LogTable = LogTable.AddRowToTable(execlog);

                        BeforeExecutingNetwork(this, new EventArgs());
                    }
                }
                catch (Exception e) // at the beginning of executing netwok overall
                {
                    patt = "Exception occured while trying to execute the event before start of execution of Node No. 0. Following is the exception message: " + e.Message;
                    execlog = TableRow.CreateTableRowWithElements(tf, new Object[] { msg, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt });
                    LogTable = LogTable.AddRowToTable(execlog);

                    // The event failure is logged and written out before returning false. The
                    // finally block below still runs, so the connection closes and the finish time
                    // is updated.
                    WriteLogTableIfSet(LogTable, CalcInstance);
                    return false;
                }

                // Each node gets its own list index. Its log rows are appended whether or not it
                // succeeds, and the first failing node ends the loop, so the nodes after it never
                // run.
                for (i = 0; i < nodes.Count; i++)
                {
                    if_success_node_ex = this[i].ExecuteNode(CalcInstance, out outvect, i);
                    LogTable = MatrixTable.AppendRowsToTable(LogTable, outvect);

                    if (!if_success_node_ex)
                    {
                        ifSuccess = false;
                        break;
                    }
                }

                try
                {
                    // The after-execution event fires only when every node succeeded.
                    if (ifSuccess && AfterExecutingNetwork != null) //finally at the end should come this event
                    {
                        patt = "Executing the event after end of execution of the complete network...";
                        execlog = TableRow.CreateTableRowWithElements(tf, new Object[] { msg, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt });
                        LogTable = LogTable.AddRowToTable(execlog);

                        AfterExecutingNetwork(this, new EventArgs());
                    }
                }
                catch (Exception e)
                {
                    patt = "Exception occured while trying to execute \"AfterExecutingNetwork\". Following is the exception message: " + e.Message;
                    execlog = TableRow.CreateTableRowWithElements(tf, new Object[] { msg, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt });
                    LogTable = LogTable.AddRowToTable(execlog);

                    WriteLogTableIfSet(LogTable, CalcInstance);
                    return false;
                }

                if (ifSuccess)
                {
                    patt = "Network Executed Successfully...";
                    execlog = TableRow.CreateTableRowWithElements(tf, new Object[] { msg, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString(), patt });
                    LogTable = LogTable.AddRowToTable(execlog);
                }

                WriteLogTableIfSet(LogTable, CalcInstance);
            }
            catch (Exception e)
            {
                // Only the message of the inner exception is carried over; its type and stack
                // trace are lost.
                throw new Exception("Exception occured while trying to execute the nodes of the network. Following is the exception message: " + e.Message);
            }
            finally
            {
                // This runs on the early returns inside the try as well, so every exit after the
                // connection opened records a finish time and closes the connection.
                finish_time_of_last_exec = DateTime.Now;

                if (dataStore != null) // at the end of executing netwok overall
                    dataStore.CloseConnection();
            }

            // This is reached only when no exception escaped and neither event handler failed. The
            // early returns in the two event catch blocks leave the flag false.
            if_last_exec_succ = true;

            return ifSuccess;
        }

        private void WriteLogTableIfSet(MatrixTable LogTbl, TableRow CalcInstance)
        {
            try
            {
                // The log is written only when the data store, the sink and a table name are all
                // present. A sink set up with only a custom writer function is never reached
                // through this path.
                if ((this.dataStore != null) && (this.logTable != null) && (this.logTable.DatabaseTable != null))
                    WriteLogTable(LogTbl, CalcInstance);
            }
            catch (Exception x)
            {
                throw new Exception("Error while trying to write the log output table: " + x.Message);
            }
        }
    }
}
