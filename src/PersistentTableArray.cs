/*
 * Gives access to the stored instances of one named table through a DataStore, passing the table
 * name plus the network and node scope on every call. Reads, writes, matching queries and lock
 * calls all forward to the store with these same values, so Network and Node must be set before
 * any call meant to use them; otherwise they stay null. Failures are rewrapped with a
 * PersistentTableArray method prefix and, when present, one diagnostic entry copied from the
 * original exception's Data.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Runtime.CompilerServices;



namespace NorviMex
{
    public sealed class PersistentTableArray
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PersistentTableArray(string TableName, DataStore dstore)
        {
            if (TableName == null || TableName=="") { throw new Exception("PersistentTableArray.PersistentTableArray Attempt to construct with empty string"); }
            // The name is lower-cased before validation and storage, so names that differ only in
            // case address the same table here.
            TableName = TableName.ToLower();
            if(!DataStore.CheckIfProperTableName(TableName)) { throw new Exception("PersistentTableArray."+TableName+" CheckIfProbertablename failed"); }
            try
            {
                this.strTableName = TableName;
                this.store = dstore;
            }
            catch(Exception ex) { throw new Exception("PersistentTableArray: Constructor failed - " + ex.Message); }
        }

        private DataStore store;
        private string strTableName;
        /// <summary>
        /// Network and node scope, null until set through the properties and passed as they are to
        /// every store call.
        /// </summary>
        private string net;
        private string node;

        public string TableName { [MethodImpl(MethodImplOptions.NoInlining)] get { return strTableName; } }
        public DataStore dataStore
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return store;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (value == null) { throw new Exception("PersistentTableArray.dataStore Attempt to assign null data store"); }
                store = value;
            }
        }
        public string Node
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return node;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // An invalid name throws and leaves the previous value in place.
                if (DataStore.CheckIfProperNodeNetworkName(value)) { node = value; return; }
                throw new Exception("PersistentTableArray.Node CheckIfProperNodeName failed");
            }
        }
        public string Network
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return net;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Follows the same rule as Node, with its own message.
                if (DataStore.CheckIfProperNodeNetworkName(value)) { net = value; return; }
                throw new Exception("PersistentTableArray.Network CheckIfProperNodeName failed");
            }
        }

        /// <summary>
        /// Reading this indexer fetches the instance stored under the key row. Assigning writes the
        /// table under those keys with no instance attributes or descriptions.
        /// </summary>
        public MatrixTable this[TableRow InstanceKeys]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ReadTableInstance(InstanceKeys); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                WriteTableInstance(value, InstanceKeys);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        void OpenConnection(string ConStr)
        {
            try
            {
                store.OpenConnection(ConStr);
            }
            catch(Exception e) { throw new Exception("PersistentTableArray.OpenConnection" + e.Message); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        void CloseConnection()
        {
            store.CloseConnection();
        }       
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable ReadTableInstance(TableRow InstanceKeys)
        {
            // If the store attached a rowInds.Count entry to the exception's Data, its value is
            // appended to the rewrapped message.
            try { return (store.ReadTableInstance(strTableName, InstanceKeys, net, node)); }
            catch(Exception e) 
            {
                string temp = "";
                if (e.Data.Contains("rowInds.Count")) { temp = e.Data["rowInds.Count"].ToString(); }
                throw new Exception("PersistentTableArray.ReadTableInstance" + e.Message + temp);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteTableInstance(MatrixTable tbl, TableRow InstanceKeys, TableRow InstanceAttributes = null, string ShortDescription = null, string LongDescription = null)
        {
            try
            {
                // Only ExcelReadException is caught and rewrapped, with any fileLocation data
                // appended; other exceptions from the store reach the caller unchanged.
                store.WriteTableInstance(tbl, strTableName, InstanceKeys, InstanceAttributes, net, node, ShortDescription,LongDescription);
            }
            catch(ExcelReadException ex) { string temp = "";
                if (ex.Data.Contains("fileLocation")) { temp = ex.Data["fileLocation"].ToString(); } throw new Exception("PersistentTableArray.ReadTableInstance" + ex.Message+temp);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable GetMatchingTableInstancesA(MatrixTable ConditionTbl, TableFields InstanceKeyFields, bool JokerMatchesAllvalues = true, string TextJoker = "ALL", int NumJoker = 0, bool ExcludeMatchedRows = false) // take a full table and retrieves all possibly matching tables
        {
            // The joker settings and ExcludeMatchedRows go to the store unchanged. On failure, any
            // queryStr entry in the exception's Data is appended to the message.
            try
            { return dataStore.ReadMatchingTableInstancesA(strTableName, ConditionTbl, InstanceKeyFields, net, node, JokerMatchesAllvalues, TextJoker, NumJoker, ExcludeMatchedRows); }
            catch (Exception e) { string temp = "";
                if (e.Data.Contains("queryStr")) { temp = e.Data["queryStr"].ToString(); }  throw new Exception("PersistentTableArray.GetMatchingTableInstancesA()\r\n" + e.Message + temp); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MatrixTable GetMatchingTableInstancesB(MatrixTable ConditionCellTbl, TableFields InstanceKeyFields, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false) // take a full table and retrieves all possibly matching tables
        {
            // Uses the same wrapping as GetMatchingTableInstancesA, but forwards the hierarchy and
            // relevance flags instead of joker settings.
            try
            { return dataStore.ReadMatchingTableInstancesB(strTableName, ConditionCellTbl, InstanceKeyFields, net, node, IgnoreHierarchy, ErrorIfConditionNotRelevant); }
            catch (Exception e) { string temp = "";
                if (e.Data.Contains("queryStr")) { temp = e.Data["queryStr"].ToString(); }  throw new Exception("PersistentTableArray.GetMatchingTableInstancesB()\r\n" + e.Message + temp); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int LockTableInstance(TableRow InstanceKeys)
        {
            // Returns the store's integer result unchanged for the instance addressed by the same
            // name, keys and scope that reads and writes use.
            try { return (store.LockTableInstance(strTableName, InstanceKeys, net, node)); }
            catch (Exception e) { throw new Exception("PersistentTableArray.LockTableInstance" + e.Message); }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int UnlockTableInstance(TableRow InstanceKeys)
        {
            // Mirrors LockTableInstance through the store's unlock call, with its own message
            // prefix.
            try { return (store.UnlockTableInstance(strTableName, InstanceKeys, net, node)); }
            catch (Exception e) { throw new Exception("PersistentTableArray.UnLockTableInstance" + e.Message); }
        }


    }
}
