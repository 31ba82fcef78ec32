/*
 * Declares writer delegates that take a calculation row, one table or all of them, and a Node.
 */
using System.Xml.Serialization;

namespace NorviMex
{
    #region Delegates
    public delegate void WriterFunctionAllTables(TableRow CalcInstance, MatrixTable[] Tables, Node node);
    public delegate void WriterFunctionSingleTable(TableRow CalcInstance, MatrixTable Tbl, Node node);
    #endregion
}
