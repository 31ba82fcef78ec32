/*
 * Declares table functions that return their results through an out array, which implementations
 * must assign.
 */
using LogicNP.CryptoLicensing;
namespace NorviMex
{
    public delegate void GenericTableFunc_2(MatrixTable[] InputParameters, out MatrixTable[] OutputParameters);

    public delegate void NodeFunction(MatrixTable[] InputTables, out MatrixTable[] OutputTables);
}
