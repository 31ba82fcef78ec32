/*
 * Declares delegate shapes for transformations at matrix, table and row level, for reducing a
 * KeyVector to one double, and for comparing two values. The row dictionary variants take all
 * three dictionaries by ref, so an implementation may edit them in place or replace them outright,
 * and the caller sees either change.
 */
using System.Collections.Generic;
using LogicNP.CryptoLicensing;

namespace NorviMex
{ 
    public delegate void TransformSubMatrixFunc_OP(NumMatrix MnumIn, KeyMatrix MkeyIn, out NumMatrix MnumOut, out KeyMatrix MkeyOut, params object[] OtherParameters);
    public delegate MatrixTable TransformTableFunc_OP(MatrixTable InputTbl, params object[] OtherParameters);
    public delegate MatrixTable TransformTableFunc2_OP(MatrixTable InputTbl, TableFields OutputTblFields, params object[] OtherParameters);
    public delegate TableRow TransformRowFunc_OP(TableRow InputRow, params object[] OtherParameters);
    public delegate TableRow TransformRowFunc(TableRow InputRow);
    public delegate void TransformRowFuncDic(ref Dictionary<string, string> TextAttribDic,ref Dictionary<string,int> NumAttribDic, ref Dictionary<string, double> KeyFigDic);
    public delegate void TransformRowFuncDic_OP(ref Dictionary<string, string> TextAttribDic, ref Dictionary<string, int> NumAttribDic, ref Dictionary<string, double> KeyFigDic, params object[] OtherParameters);
    public delegate double AggregateVector(KeyVector V);
    public delegate double AggregateVector_OP(KeyVector V, params object[] OtherParameters);

    /// <summary>
    /// Has the same shape as System.Comparison&lt;T&gt;, returning an int for a pair of values.
    /// </summary>
    public delegate int CompareValues<T>(T x, T y);
}
