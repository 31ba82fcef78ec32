/*
 * Declares delegate types for plugging custom calculations into the library: one- and two-argument
 * scalar operations, key figure functions over a KeyVector or a name-to-value dictionary, field
 * value transforms, and whole-matrix or whole-table functions. The _OP variants end in params
 * object[], so callers may pass extra arguments or omit them and have an empty array arrive.
 */
using System.Collections.Generic;
using LogicNP.CryptoLicensing;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace NorviMex
{
    public delegate double SimpleKeyFigureFunc_1(KeyVector KeyFigValues, MatrixTable[] Parameters);
    public delegate double SimpleKeyFigureFunc_2(Dictionary<string, double> KeyFigValue);

    public delegate T SingleScalarArgumentFunc_OP<T>(T x, params object[] OtherParameters);
    public delegate T SingleScalarArgumentFunc<T>(T x);
    public delegate T TwoScalarArgumentFunc_OP<T>(T x1, T x2, params object[] OtherParameters);
    public delegate T TwoScalarArgumentFunc<T>(T x1, T x2);
    public delegate double TransformKeyFigure(double FieldValue);
    public delegate string TransformTextAttribute(string FieldValue);
    public delegate int TransformNumericAttribute(int FieldValue);



    public delegate KeyMatrix GenericMatrixFunc(KeyMatrix M, params KeyMatrix[] parameters);
    public delegate MatrixTable GenericTableFunc_1(MatrixTable InputTbl, TextVector OutputFieldNames, FieldType[] OutputFieldTypes, MatrixTable[] Parameters);

    public delegate T OperationOnScalar_OP<T>(T x, params object[] OtherParameters);
    public delegate T OperationOnScalar<T>(T x);
    /// <summary>
    /// Unlike the other scalar delegates, the input and result types may differ.
    /// </summary>
    public delegate TResult SingleArgMathOperation<TResult, TInput>(TInput arg);



}
