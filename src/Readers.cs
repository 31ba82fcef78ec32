/*
 * Declares reader delegates that hand input tables back through out parameters, given a
 * calculation row and Node.
 */
namespace NorviMex
{
    #region Delegates
    public delegate void ReaderFunctionAllInputs(TableRow CalcInstance, out MatrixTable[] InputTables, Node node);
    public delegate void ReaderFunctionSingleInput(TableRow CalcInstance, out MatrixTable InputTable, Node node);
    #endregion
}
