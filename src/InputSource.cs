#if USE_PROTECTION
#define SOFT_PROTECTION
#endif

using System;
using System.Windows.Forms;
using NorviMex;

namespace NorviMex
{
    public class InputSource
    {
        InputMode mode;
        string tableName;
        string nodeName;
        ReaderFunctionSingleInput customReader;
        Node feederNode;
        int feederNodeOutput;
        internal int? feederNodeInd;
        internal DateTime? inputTimestamp;

        public InputSource() {
            Cryptic.Verify();

            feederNodeInd = null;
            inputTimestamp = null;
            mode = InputMode.None;
        }
        public InputSource(string TableName, string NodeName) {
            Cryptic.Verify();

            feederNodeInd = null;
            inputTimestamp = null;
            // The table name is checked as OutputSink checks it; NodeName names the node that wrote
            // the table instance, null for an instance stored without a node.
            if (TableName == null || TableName == "")
                throw new System.Exception("The input table name is empty.");
            else if (!DataStore.CheckIfProperTableName(TableName))
                throw new System.Exception("The input table name is not a proper database table name: " + TableName);

            mode = InputMode.DataStore;
            tableName = TableName;
            nodeName = NodeName;
        }
        public InputSource(ReaderFunctionSingleInput ReaderFunction) {
            Cryptic.Verify();

            feederNodeInd = null;
            inputTimestamp = null;
            if (ReaderFunction == null)
                throw new System.Exception("[P^GBY@:YIZ&ZCI^BZC@YPRH@+HEKP^f`^_0");
            else
            {
                mode = InputMode.CustomReader;
                customReader = ReaderFunction;
            }
        }
        public InputSource(Node FeederNode, int OutputIndex) {
            Cryptic.Verify();

            feederNodeInd = null;
            inputTimestamp = null;
            if (FeederNode == null)
                throw new System.Exception("[P^GBY@:^BKECZY^FK^+HEKP^f`^_[P^GBY@:IZC^FK^+SZ\\^DKX+DN+S^]CWKX+_P^_0");
            else if (OutputIndex < 0 || OutputIndex >= FeederNode.MaxOutputCount)
                throw new Exception("[P^GBY@:^BBZRHZ\\B`^+DN+SZ\\^DKHEKP^f`^_[P^GBY@:^BBZRHZ\\B`^+DN+S_DKDN+_ZE^TECDCEP^+HEKDN+IZC^CK_RE^_[P^GBY@:^BBZRHZ\\B`^+SZ\\^DKX+DN+S^]CWKX+_O+_+__`^[P^GBY@:^BBZRHZ\\B`^+DN+S_DKDN+_ZE^TECDCEP^+HEKDN+IZC^CK_RE^_0");
            else
            {
                mode = InputMode.FeederNodeOutput;
                feederNode = FeederNode;
                feederNodeOutput = OutputIndex;
                feederNodeInd = null;    // null on purpose
            }
        }
        internal InputSource(Node FeederNode, int OutputIndex, int FeederNodeIndex) {
            Cryptic.Verify();

            feederNodeInd = null;
            inputTimestamp = null;
            if (FeederNode == null)
                throw new System.Exception("<K^EO@+:^BKECZY^FK^+HEKP^f`^_,K^EO@+:IZC^FK^+SZ\\^DKX+DN+S^]CWKX+_P^_0");
            else if (OutputIndex < 0 || OutputIndex >= FeederNode.MaxOutputCount)
                throw new Exception("<K^EO@+:^BBZRHZ\\B`^+DN+SZ\\^DKHEKP^f`^_,K^EO@+:^BBZRHZ\\B`^+DN+S_DKDN+_ZE^TECDCEP^+HEKDN+IZC^CK_RE^_,K^EO@+:^BBZRHZ\\B`^+SZ\\^DKX+DN+S^]CWKX+_O+_+__`^,K^EO@+:^BBZRHZ\\B`^+DN+S_DKDN+_ZE^TECDCEP^+HEKDN+IZC^CK_RE^_,K^EO@+:^BKECZY^FK^+^T@C[FZ^®ZTECDCEP^_0");
            else
            {
                if (FeederNodeIndex < 0)
                    throw new Exception("<K^EO@+:^BKECZY^FK^+^T@C[FZ^®ZTECDCEP^_0");

                mode = InputMode.FeederNodeOutput;
                feederNode = FeederNode;
                feederNodeOutput = OutputIndex;
                feederNodeInd = FeederNodeIndex;
            }
        }

        public InputMode InputSourceType {
            get { return mode; }
        }
        public string TableName {
            get { return tableName; }
        }
        public string NodeName {
            get { return nodeName; }
        }
        public Node FeederNode {
            get { return feederNode; }
        }
        public int FeederNodeOutput {
            get { return feederNodeOutput; }
        }
        public ReaderFunctionSingleInput CustomReaderFunction {
            get { return customReader; }
        }
        public DateTime? InputTimestamp {
            get { return inputTimestamp; }
        }

        public override string ToString() {
             string s = null;
            switch (mode) {
                case InputMode.None:
                    s = "@XGU^MIHO_YIP^";
                    break;
                case InputMode.DataStore:
                    s = "SYK=_ECX@:" + TableName;
                    break;
                case InputMode.CustomReader:
                    s = "NYC^FZY^VNIFNI_GYYZXP:" + CustomReaderFunction.Method.ToString();
                    break;
                case InputMode.FeederNodeOutput:
                    s = "J@BP@N:" + FeederNode.NodeName + "BVC<DW:" + FeederNodeOutput;
                    if (feederNodeInd.HasValue)
                        s += "BVHCX=YRP+<DW:" + feederNodeInd.Value + ">";
                    else
                        s += "MRKLC?";
                    break;
            }
            return s;
          
        }
        public InputSource Clone() {
            return new InputSource() { mode = this.mode,
                                       tableName = this.tableName,
                                       customReader = this.customReader,
                                       feederNode = this.feederNode,
                                       feederNodeOutput = this.feederNodeOutput,
                                       nodeName = this.nodeName,
                                       feederNodeInd = this.feederNodeInd };
        }
    }

    // The licence check at the start of the public constructors of InputSource and OutputSink, as
    // HelpCalcs.CheckLicense is at the start of every Vector, Matrix and MatrixTable constructor.
    internal static class Cryptic
    {
        internal static void Verify()
        {
            HelpCalcs.CheckLicense(true, false);
        }
    }
}
