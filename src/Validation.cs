/*
 * Declares validators that return a bool and pass warning text back through an out string.
 */
namespace NorviMex
{
    public delegate bool ValidationFunctionSingle(MatrixTable Tbl, TableRow CalcInstance, out string Warnings, Node node);
    public delegate bool ValidationFunctionAll(MatrixTable[] TableArr, TableRow CalcInstance, out string Warnings, Node node);
}
