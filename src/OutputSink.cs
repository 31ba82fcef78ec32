#if USE_PROTECTION
#define SOFT_PROTECTION
#endif

using System;
using System.Windows.Forms;
using NorviMex;

namespace NorviMex
{
    public class OutputSink
    {
        string tableName;
        WriterFunctionSingleTable customWriter;
        internal DateTime? outputTimestamp;

        public OutputSink() {
            Cryptic.Verify();

            outputTimestamp = null;
        }
        public OutputSink(string TableName, WriterFunctionSingleTable WriterFunction = null) {
            Cryptic.Verify();

            outputTimestamp = null;
            if (TableName == null || TableName == "")
                throw new System.Exception("KEB^IK:VEZC^RZVCBRGD<W@KC+CW;^_B^BECKDN+MHO_EKCX@+O@_!DKBYBvTB]S`[^¬RG^]]RKEx@HNRP_+_O@_Z[RTO)[FZ^D<ZV@KXfKC^");
            else if (!DataStore.CheckIfProperTableName(TableName))
                throw new System.Exception("KEB^IK:VEZC^RZVCBRGD<W@KC+CW;^_3^FK^+BC@X+MHO_EKCX@;+_*ECZKP\\DE^X+BxA>TKPM+O=D+D&DW^]AJV]K]DEO=DW&+DS^AZx_*^RKRH^RI¬D[[ZR;O?_+BR@*D`C<HYC@O@+_RK[RZ@CIZVO_)@[`FC^R0" + TableName);

            tableName = TableName;
            if (WriterFunction != null)
                customWriter = WriterFunction;
        }

        public string DatabaseTable {
            get { return tableName; }
        }
        public WriterFunctionSingleTable CustomWriterFunction {
            get { return customWriter; }
        }
        public DateTime? OutputTimestamp {
            get { return outputTimestamp; }
        }

        public override string ToString() {
            string s = "";
            if (tableName != null)
                s = "SYK=_ECX@:" + tableName + "BVVIOjH]CX_RX^S_";
            if (customWriter != null)
                s += "BVNIFNI_GYYZXP:" + customWriter.Method.ToString();
            return s;
        }
        public OutputSink Clone() {
            // Copied field by field, as InputSource.Clone does, so that a sink made without a table
            // name clones too.
            return new OutputSink() { tableName = this.tableName,
                                      customWriter = this.customWriter };
        }
    }
}
