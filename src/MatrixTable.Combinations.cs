using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    /// <summary>
    /// The fundamental class in NorviMex Library
    /// An instance of MatrixTable keeps a table of rows and columns
    /// </summary>
    public sealed partial class MatrixTable
    {
        /// <summary>
        /// transforms each row of a MatrixTable through a delegate function with "OtherParameters"
        /// </summary>
        /// <param name="MyFunc">the delegate function that transforms one row</param>
        /// <param name="OtherParameters">any type of object variables that MyFunc uses, e.g. tables(MatrixTable s) to which MyFunc access</param>
        /// <returns>a transformed copy of the input MatrixTable</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MatrixTable TransformRowsDic(TransformRowFuncDic_OP MyFunc, params object[] OtherParameters)
        {
            string FunctionName_YYZ12345 = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The wait is paired with a release in finally, so the release also happens when
            // MyFunc or a table call throws.
            HelpCalcs.Wait_SemaTableFunc(FunctionName_YYZ12345);
            try
            {
                MatrixTable tbl = this;
                if (tbl == null || tbl.IsEmpty) { return new MatrixTable(); }
                // A table that has fields but no rows gives an empty table that keeps the same
                // fields.
                if (tbl.RowCount == 0) { return new MatrixTable(tbl.tableFields); }
                MatrixTable t = new MatrixTable(tbl.tableFields);
                
                TableRow g;
                TextVector txtv = tbl.tableFields.TextAttributes;
                TextVector nmerv = tbl.tableFields.NumAttributes;
                TextVector dblv = tbl.tableFields.KeyFigures;
                Dictionary<string , string> txtRows = new Dictionary<string,string>();
                Dictionary<string, int> numRows = new Dictionary<string, int>();
                Dictionary<string, double> dblRows = new Dictionary<string, double>();
                for (int iR = 0; iR < tbl.RowCount; iR++)
                {
                    g = tbl.GetTableRow(iR);
                    for (int i = 0; i < txtv.nLength; i++) { txtRows[txtv[i]] = g.GetTextAttrib(txtv[i]); }
                    for (int i = 0; i < nmerv.nLength; i++) { numRows[nmerv[i]] = g.GetNumAttrib(nmerv[i]); }
                    for (int i = 0; i < dblv.nLength; i++) { dblRows[dblv[i]] = g.GetKeyFigure(dblv[i]); }
                    // MyFunc gets the three dictionaries by ref and may replace them. A
                    // replacement is then used for every later row. Keys that MyFunc adds also
                    // stay for later rows, because the dictionaries are reused, not rebuilt. Every
                    // field key is rewritten before each call, so field values never carry over
                    // from the previous row. Only the message of a failure in MyFunc is kept; its
                    // stack trace and inner exception are dropped.
                    try { MyFunc(ref txtRows, ref numRows, ref dblRows, OtherParameters); }
                    catch (Exception e) { throw new Exception("Problem with delegate function MyFunc:\n" + e.Message); }
                    // Each field name must still be a key after MyFunc returns. A removed key
                    // throws KeyNotFoundException here, which reaches the caller with the "Problem
                    // in MatrixTable.TransformRowsDic" prefix.
                    for (int i = 0; i < txtv.nLength; i++) { g.SetTextAttrib(txtv[i], txtRows[txtv[i]]); }
                    for (int i = 0; i < nmerv.nLength; i++) { g.SetNumAttrib(nmerv[i], numRows[nmerv[i]]); }
                    for (int i = 0; i < dblv.nLength; i++) { g.SetKeyFigure(dblv[i], dblRows[dblv[i]]); }
                    // AddRowToTable returns the table, so its result must be assigned back to t.
                    t = t.AddRowToTable(g);
                }

                return t;
            }
            catch (Exception e) { throw new Exception("Problem in MatrixTable.TransformRowsDic:\n" + e.Message); }
            finally { HelpCalcs.Release_SemaTableFunc(FunctionName_YYZ12345); }
        }

        /// <summary>
        /// transforms each row of a MatrixTable through a delegate function
        /// TransformRowFuncDic is defined in MatrixTable.cs
        /// </summary>
        /// <param name="tbl">parameter MatrixTable</param>
        /// <param name="MyFunc">function that transforms each row of a table</param>
        /// <returns>tranformed copy of tbl</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable TransformRowsDic(MatrixTable tbl, TransformRowFuncDic MyFunc)
        {
            return tbl.TransformRowsDic(MyFunc);
        }

        /// <summary>
        /// transforms each row of a MatrixTable through a delegate function with "OtherParameters"
        /// TransformRowFuncDic_OP is defined in MatrixTable.cs
        /// </summary>
        /// <param name="tbl">parameter MatrixTable</param>
        /// <param name="MyFunc">function that transforms each row of a table</param>
        /// <param name="OtherParameters">any type of object variables that MyFunc uses, e.g. tables(MatrixTable s) to which MyFunc access</param>
        /// <returns>a transformed copy of the input MatrixTable</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable TransformRowsDic(MatrixTable tbl, TransformRowFuncDic_OP MyFunc, params object[] OtherParameters)
        {
            return tbl.TransformRowsDic(MyFunc, OtherParameters);
        }

        /// <summary>
        /// builds a new table by combinating rows of attributes and key figures.
        /// different from CombinateMatrixRows_A all key figures for a particular combination are the same!!!
        /// </summary>
        /// <param name="TFields">fields of TextAttributeVal, NumAttributeVal and KeyFigVal</param>
        /// <param name="TextAttributeVal">text attribute matrix</param>
        /// <param name="NumAttributeVal">integer attribute matrix</param>
        /// <param name="KeyFigVal">matrix with key figures. all key figures in one row are the same.</param>
        /// <returns>table with cross-combination of all attributes and key figures</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombinateMatrixRows_A_sec(TableFields TFields, TextMatrix TextAttributeVal, NumMatrix NumAttributeVal, KeyMatrix KeyFigVal)
        {
            string FunctionName_YYZ12345 = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(FunctionName_YYZ12345);
            try
            {
                if (TFields.IsEmpty) { throw new Exception("TFields must not be empty"); }
                // The field counts must equal the matrix column counts. A TFields with no text
                // attributes therefore needs a text matrix with nCols 0.
                if (TFields.TextAttributes.nLength != TextAttributeVal.nCols ||
                    TFields.NumAttributes.nLength != NumAttributeVal.nCols ||
                    TFields.KeyFigures.nLength != KeyFigVal.nCols)
                { throw new Exception("TFields\' number of fields doesn\'t match number of columns in matrices"); }
                List<int> m = new List<int>();
                // m holds the highest row index of each non-empty matrix, and empty matrices add
                // no dimension. For example, a text matrix with 2 rows, a number matrix with 3
                // rows and a key figure matrix with 1 row give m = {1, 2, 0}, and a cross product
                // of 2*3*1 = 6 rows.
                if (!TextAttributeVal.IsEmpty) { m.Add(TextAttributeVal.nRows - 1); }
                if (!NumAttributeVal.IsEmpty) { m.Add(NumAttributeVal.nRows - 1); }
                if (!KeyFigVal.IsEmpty) { m.Add(KeyFigVal.nRows - 1); }
                TextMatrix TextAttMatrix = new TextMatrix();
                NumMatrix NumAttMatrix = new NumMatrix();
                KeyMatrix KeyFigMatrix = new KeyMatrix();
                //builds the cross product
                bool bLast = false; NumVector MD = new NumVector();
                NumVector RowNumMatrix = new NumVector(m.ToArray());
                int iR = 0;
                while (!bLast)
                {
                    // MD holds one digit per non-empty matrix, and RowNumMatrix gives the highest
                    // row index of each. The body runs once more in the pass that sets bLast, so
                    // the last combination is still appended.
                    NumVector.IncrementMDCounter(ref MD, RowNumMatrix, out bLast);
                    // nMat counts only the non-empty matrices, so MD[nMat] lines up with the order
                    // in which m was filled above. The three blocks below must therefore stay in
                    // the order text, number, key figure, and must skip the same empty matrices.
                    int nMat = 0;
                    if (!TextAttributeVal.IsEmpty)
                    { TextMatrix tmpTextMatrix = TextMatrix.SelectRows(TextAttributeVal, new NumVector(MD[nMat], new int[0])); TextMatrix tS = TextMatrix.AppendMatrix(TextAttMatrix, tmpTextMatrix, MatrixAlignment.nVertical); TextAttMatrix = new TextMatrix(tS.toArray); nMat++; }
                    if (!NumAttributeVal.IsEmpty)
                    { NumMatrix tmpNumMatrix = NumMatrix.SelectRows(NumAttributeVal, new NumVector(MD[nMat], new int[0])); NumMatrix tS = NumMatrix.AppendMatrix(NumAttMatrix, tmpNumMatrix, MatrixAlignment.nVertical); NumAttMatrix = new NumMatrix(tS.toArray); nMat++; }
                    if (!KeyFigVal.IsEmpty)
                    { KeyMatrix tmpKeyMatrix = KeyMatrix.SelectRows(KeyFigVal, new NumVector(MD[nMat], new int[0])); KeyMatrix tS = KeyMatrix.AppendMatrix(KeyFigMatrix, tmpKeyMatrix, MatrixAlignment.nVertical); KeyFigMatrix = new KeyMatrix(tS.toArray); nMat++; }
                    iR++;
                }
                return new MatrixTable(TFields, TextAttMatrix, NumAttMatrix, KeyFigMatrix);
            }
            catch (Exception e) { throw new Exception("In MatrixTable.CombinateMatrixRows_A:\n" + e.Message); }
            finally { HelpCalcs.Release_SemaTableFunc(FunctionName_YYZ12345); }
        }

        /// <summary>
        /// builds a new table by combinating rows of attributes and key figures.
        /// different from CombinateMatrixRows_A all key figures for a particular combination are the same!!!
        /// </summary>
        /// <param name="TFields">fields of TextAttributeVal, NumAttributeVal and KeyFigVal</param>
        /// <param name="TextAttributeVal">text attribute matrix</param>
        /// <param name="NumAttributeVal">integer attribute matrix</param>
        /// <param name="KeyFigVal">matrix with key figures. all key figures in one row are the same.</param>
        /// <returns>table with cross-combination of all attributes and key figures</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombinateMatrixRows_A(TableFields TFields, TextMatrix TextAttributeVal, NumMatrix NumAttributeVal, KeyMatrix KeyFigVal)
        {
            return CombinateMatrixRows_A_sec(TFields, TextAttributeVal, NumAttributeVal, KeyFigVal);
        }

        /// <summary>
        /// Variant of CombinateMatrixRows_A !!!
        /// builds a new table by combinating rows of attributes and key figures.
        /// Here you don't need to pass any matrix containing the key figures.
        /// Instead you need to pass a default range of key figures
        /// and a rule for selected keywords.
        /// All key figures are randomly drawn from one of these rules.
        /// Default will be used if not defined for the given key figure.
        /// Rules is a dicitionary of a key figure and a rule for this key figure.
        /// </summary>
        /// <param name="TFields">fields of TextAttributeVal, NumAttributeVal. Key figures will be determines by DefaultRange... and RangeForSelectedK...</param>
        /// <param name="TextAttributeVal">text attribute matrix</param>
        /// <param name="NumAttributeVal">integer attribute matrix</param>
        /// <param name="DefaultRangeForAllKeyFigures">default configuration of key figures</param>
        /// <param name="RangeForSelectedKeywords">configurations for specific key figures if default config should not be used</param>
        /// <param name="RandomSeed">key figures are drawn randomly but with a constant seed</param>
        /// <returns>table with cross-combination of all attributes and key figures</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombinateMatrixRows_B_sec(TableFields TFields, TextMatrix TextAttributeVal, NumMatrix NumAttributeVal, KeyValueRange DefaultRangeForAllKeyFigures, Dictionary<string, KeyValueRange> RangeForSelectedKeywords, int RandomSeed)
        {
            // This method takes no semaphore wait of its own. CombinateMatrixRows_A waits and
            // releases inside its own call, before any key figures are drawn.
            try
            {
                TableFields TFAtt = new TableFields(TFields.TextAttributes, TFields.NumAttributes, new TextVector(), TFields.metaData);
                // The attributes are combined first with a field list that has no key figures.
                // tblAtt.RowCount is then the number of attribute combinations, and each key
                // figure column is drawn with exactly that many values.
                MatrixTable tblAtt = CombinateMatrixRows_A(TFAtt, TextAttributeVal, NumAttributeVal, new KeyMatrix());
                TextVector KeyFigVec = TFields.KeyFigures;
                // With no key figures, the attribute table is returned as it stands, carrying
                // TFAtt rather than TFields.
                if (KeyFigVec.IsEmpty) { return tblAtt; }
                int nRows = tblAtt.RowCount;
                KeyMatrix KeyMat = new KeyMatrix();
                KeyVector KeyVec = new KeyVector();
                for (int i = 0; i < KeyFigVec.nLength; i++)
                {
                    // Each key figure gets its own seed, RandomSeed + i, where i is its position
                    // in TFields.KeyFigures. With RandomSeed 100 and three key figures, the seeds
                    // are 100, 101 and 102. The same seed and field order give the same values,
                    // while reordering the key figures changes which column gets which values.
                    if (RangeForSelectedKeywords != null && RangeForSelectedKeywords.ContainsKey(KeyFigVec[i]))
                    { KeyVec = new KeyVector(nRows, RandomSeed + i, RangeForSelectedKeywords[KeyFigVec[i]]); }
                    else
                    { KeyVec = new KeyVector(nRows, RandomSeed + i, DefaultRangeForAllKeyFigures); }
                    // One column per key figure is appended on the right, so column i of KeyMat
                    // belongs to KeyFigVec[i].
                    KeyMat = KeyMatrix.AppendMatrix(KeyMat, KeyVector.VectorToOneDimMatrix(KeyVec, RowColDirection.ColByCol), MatrixAlignment.nHorizontal);
                }
                return new MatrixTable(TFields, tblAtt.textAttribMatrix, tblAtt.numAttribMatrix, KeyMat);
            }
            catch (Exception e) { throw new Exception("In MatrixTable.CombinateMatrixRows_B:\n" + e.Message); }
        }

        /// <summary>
        /// builds a new table by combinating rows of attributes and key figures.
        /// Here you don't need to pass any matrix containing the key figures.
        /// Instead you need to pass a default range of key figures
        /// and a rule for selected keywords.
        /// All key figures are randomly drawn from one of these rules.
        /// Default will be used if not defined for the given key figure.
        /// Rules is a dicitionary of a key figure and a rule for this key figure.
        /// </summary>
        /// <param name="TFields">fields of TextAttributeVal, NumAttributeVal. Key figures will be determines by DefaultRange... and RangeForSelectedK...</param>
        /// <param name="TextAttributeVal">text attribute matrix</param>
        /// <param name="NumAttributeVal">integer attribute matrix</param>
        /// <param name="DefaultRangeForAllKeyFigures">default configuration of key figures</param>
        /// <param name="RangeForSelectedKeyfigures">configurations for specific key figures if default config should not be used</param>
        /// <param name="RandomSeed">key figures are drawn randomly but with a constant seed</param>
        /// <returns>table with cross-combination of all attributes and key figures</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombinateMatrixRows_B(TableFields TFields, TextMatrix TextAttributeVal, NumMatrix NumAttributeVal, KeyValueRange DefaultRangeForAllKeyFigures, Dictionary<string, KeyValueRange> RangeForSelectedKeyfigures = null, int RandomSeed = 100)
        {
            return CombinateMatrixRows_B_sec(TFields, TextAttributeVal, NumAttributeVal, DefaultRangeForAllKeyFigures, RangeForSelectedKeyfigures, RandomSeed);
        }

        /// <summary>
        /// Typical usage:
        /// Make all combinations of all possible field values given a dictionary of multiple fields and possible values.
        /// Create a MatrixTable containing all possible combinations.
        /// Other standard values will be created.
        /// </summary>
        /// <param name="TFields">fields used in table.
        /// Make sure significant fields are present in TFields but not optional fields. Optional fields will be filled with DefaultVal.</param>
        /// <param name="TextAttribValues">a dictionary of names of text attributes and possible values </param>
        /// <param name="NumAttribValues">a dictionary of names of number attributes and possible values</param>
        /// <param name="KeyFigValues">a dictionary of names of key figures and possible values</param>
        /// <returns>table</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombinateFieldValues_A_sec(TableFields TFields, Dictionary<string, TextVector> TextAttribValues, Dictionary<string, NumVector> NumAttribValues, Dictionary<string, KeyVector> KeyFigValues, string DefaultTextVal, int DefaultNumVal, double DefaultKeyFigVal)
        {
            // This check sits outside the try, so its message gets no prefix, and a null TFields
            // throws NullReferenceException here.
            if (TFields.IsEmpty) { throw new Exception("TFields must not be empty"); }
            try
            {
                // get keywords
                // Convert From Dictionary<string, TextVector> To List<TextVector>
                List<TextVector> InputVectorsT = new List<TextVector>();
                TextMatrix mTA = new TextMatrix();
                // Only fields named in TFields are used, in TFields order; dictionary entries for
                // other names are ignored. A field with no entry gets a one-element vector holding
                // the default, so it adds no extra combinations.
                for (int i = 0; i < TFields.TextAttributes.nLength; i++)
                {
                    // A null dictionary throws NullReferenceException here only if TFields has
                    // fields of that kind. The exception is caught below and rethrown with the
                    // hint about the dictionaries.
                    if (TextAttribValues.ContainsKey(TFields.TextAttributes[i]))
                    { InputVectorsT.Add(TextAttribValues[TFields.TextAttributes[i]]); }
                    else
                    { InputVectorsT.Add(new TextVector(DefaultTextVal)); }
                }
                // The number of rows grows as the product of the vector lengths. For example, a
                // text field Region with {N, S}, a text field Product with no entry, a number
                // field with {1, 2, 3} and a key figure with no entry give 2*1 text rows, 3 number
                // rows and 1 key row, which cross to 6 rows.
                if (InputVectorsT.Count > 0) { mTA = TextMatrix.GenerateMatrixByCombinations(InputVectorsT.ToArray()); }

                // Convert From Dictionary<string, NumVector> To List<NumVector>;
                List<NumVector> InputVectorsN = new List<NumVector>();
                NumMatrix mNA = new NumMatrix();
                for (int i = 0; i < TFields.NumAttributes.nLength; i++)
                {
                    if (NumAttribValues.ContainsKey(TFields.NumAttributes[i]))
                    { InputVectorsN.Add(NumAttribValues[TFields.NumAttributes[i]]); }
                    else
                    { InputVectorsN.Add(new NumVector(DefaultNumVal, new int[0])); }
                }
                if (InputVectorsN.Count > 0) { mNA = NumMatrix.GenerateMatrixByCombinations(InputVectorsN.ToArray()); }

                // Convert From Dictionary<string, KeyVector> To List<KeyVector>;
                List<KeyVector> InputVectorsD = new List<KeyVector>();
                KeyMatrix mDA = new KeyMatrix();
                for (int i = 0; i < TFields.KeyFigures.nLength; i++)
                {
                    if (KeyFigValues.ContainsKey(TFields.KeyFigures[i]))
                    { InputVectorsD.Add(KeyFigValues[TFields.KeyFigures[i]]); }
                    else
                    { InputVectorsD.Add(new KeyVector(DefaultKeyFigVal)); }
                }
                if (InputVectorsD.Count > 0) { mDA = KeyMatrix.GenerateMatrixByCombinations(InputVectorsD.ToArray()); }

                // now combine
                return CombinateMatrixRows_A(TFields, mTA, mNA, mDA);
            }
            catch (Exception e)
            { throw new Exception("In MatrixTable.CombinateFieldValues_A:\n" + e.Message + "\nDid you access all specified field values in Dictionaries?"); }
        }
        
        /// <summary>
        /// Typical usage:
        /// Make all combinations of all possible field values given a dictionary of multiple fields and possible values.
        /// Create a MatrixTable containing all possible combinations.
        /// Other standard values will be created.
        /// </summary>
        /// <param name="TFields">fields used in table.
        /// Make sure significant fields are present in TFields but not optional fields. Optional fields will be filled with DefaultVal.</param>
        /// <param name="TextAttribValues">a dictionary of names of text attributes and possible values </param>
        /// <param name="NumAttribValues">a dictionary of names of number attributes and possible values</param>
        /// <param name="KeyFigValues">a dictionary of names of key figures and possible values</param>
        /// <param name="DefaultTextVal">"EMPTY" is default</param>
        /// <param name="DefaultNumVal">0 is default</param>
        /// <param name="DefaultKeyFigVal">0 is default</param>
        /// <returns>table</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombinateFieldValues_A(TableFields TFields, Dictionary<string, TextVector> TextAttribValues, Dictionary<string, NumVector> NumAttribValues, Dictionary<string, KeyVector> KeyFigValues, string DefaultTextVal = "EMPTY", int DefaultNumVal = 0, double DefaultKeyFigVal = 0)
        {
            return CombinateFieldValues_A_sec(TFields, TextAttribValues, NumAttribValues, KeyFigValues, DefaultTextVal, DefaultNumVal, DefaultKeyFigVal);
        }


        //typical usage:
        //Table A contains field names, columns and one or more rows with typical values for each field.
        //
        //Generates a new table B by combinating all possible texts, integers and key figures in table A.
        //Includes all keywords of table A, each combination for each row.
        //
        //e.g.  Takes this table
        //      Text_Attrib     Num_Attrib      key
        //      A               1               1
        //      A               2               2
        //      B               5               3
        //      C               10              1
        //      
        //      And creates this table
        //      A               1               1
        //      A               1               2
        //      A               1               3
        //      A               2               1
        //      A               2               2
        //      A               2               3
        //      B               5               ...
        //      B               5               ...
        //      C               10              ..
        //      C               10              ..
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MatrixTable CombinateFieldValuesOfTable(MatrixTable tbl, string DefaultTextVal = "", int DefaultNumVal = 0, double DefaultKeyFigVal = 0)
        {
            if (tbl == null || tbl.IsEmpty) { throw new Exception("tbl must not be empty"); }
            if (tbl.RowCount == 0) { throw new Exception("tbl must have at least 1 row"); }

            string[] ss = tbl.ColumnNames_arr;
            FieldType ft;
            MetaData md = tbl.metaData;
            TextVector tv; NumVector nv; KeyVector kv;

            Dictionary<string, TextVector> TextAttributes = new Dictionary<string, TextVector>();
            Dictionary<string, NumVector> NumAttributes = new Dictionary<string, NumVector>();
            Dictionary<string, KeyVector> KeyFigures = new Dictionary<string, KeyVector>();

            MatrixTable t;
            try
            {
                foreach (string s in ss)
                {
                    ft = md.GetFieldType(s);
                    switch (ft)
                    {
                        case FieldType.TextAttribute:
                            tv = tbl.GetColumnTextAttribute(s);
                            List<string> t1 = new List<string>();
                            for (int i = 0; i < tv.nLength; i++)
                            { if (tv[i] != null && tv[i] != "" && tv[i] != DefaultTextVal && !t1.Contains(tv[i])) { t1.Add(tv[i]); } }
                            if (t1.Count > 0) { TextAttributes[s] = new TextVector(t1.ToArray()); }
                            break;
                        case FieldType.IntegerAttribute:
                        // Date attributes are read as numeric columns and combined like integer
                        // attributes.
                        case FieldType.DateAttribute:
                            nv = tbl.GetColumnNumericAttribute(s);
                            List<int> ni = new List<int>();
                            for (int i = 0; i < nv.nLength; i++)
                            { if (nv[i] != DefaultNumVal && !ni.Contains(nv[i])) { ni.Add(nv[i]); } }
                            if (ni.Count > 0) { NumAttributes[s] = new NumVector(ni.ToArray()); }
                            break;
                        case FieldType.KeyFigure:
                            kv = tbl.GetColumnKeyFigure(s);
                            List<double> li = new List<double>();
                            for (int i = 0; i < kv.nLength; i++)
                            { if (kv[i] != DefaultKeyFigVal && !li.Contains(kv[i])) { li.Add(kv[i]); } }
                            if (li.Count > 0) { KeyFigures[s] = new KeyVector(li.ToArray()); }
                            break;
                        // An undefined field stops the whole call; field types not listed in this
                        // switch add nothing.
                        case FieldType.Undefined:
                            throw new Exception("field \"" + s + "\" can\'t be used!!!");
                    }
                }

                // The distinct values of each column are combined with those of every other column
                // independently, so pairs that never occur together in tbl are produced as well.
                // For example, 3 distinct texts, 4 numbers and 3 key figures give 3*4*3 = 36 rows.
                // DefaultTextVal, DefaultNumVal and DefaultKeyFigVal both mark the values dropped
                // above and fill the columns that were left with no values.
                t = MatrixTable.CombinateFieldValues_A(tbl.tableFields, TextAttributes, NumAttributes, KeyFigures, DefaultTextVal, DefaultNumVal, DefaultKeyFigVal);
            }
            catch (Exception e) { throw new Exception("Problem with MatrixTable.CombinateFieldValues_A(MatrixTable tbl):\n" + e.Message + ""); }
            return t;
        }
        /// <summary>
        /// takes a matrix table
        /// and generates a new table by combinating all possible texts, integers and key figures in table A.
        /// Includes all keywords of table A, each combination for each row.
        /// 
        /// e.g.  Takes this table
        ///       Text_Attrib     Num_Attrib      key
        ///       A               1               1
        ///       A               2               2
        ///       B               5               3
        ///       C               10              1
        ///       
        ///       And creates this table
        ///       A               1               1
        ///       A               1               2
        ///       A               1               3
        ///       A               2               1
        ///       A               2               2
        ///       A               2               3
        ///       B               5               ...
        ///       B               5               ...
        ///       C               10              ..
        ///       C               10              ..
        /// </summary>
        /// <param name="tbl">Table A contains field names, columns and one or more rows with typical values for each field.</param>
        /// <param name="DefaultTextVal">"" is default</param>
        /// <param name="DefaultNumVal">0 is default</param>
        /// <param name="DefaultKeyFigVal">0 is default</param>
        /// <returns>table that has all different combinations as rows for each KeywordRow of all KeyFigures.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombinateFieldValues_A(MatrixTable tbl, string DefaultTextVal = "", int DefaultNumVal = 0, double DefaultKeyFigVal = 0)
        {
            // This table overload and the dictionary overload of CombinateFieldValues_A use
            // different defaults for DefaultTextVal.
            return MatrixTable.CombinateFieldValuesOfTable(tbl, DefaultTextVal, DefaultNumVal, DefaultKeyFigVal);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombinateFieldValues_B_sec(TableFields TFields, Dictionary<string, TextVector> TextAttribValues, Dictionary<string, NumVector> NumAttribValues, KeyValueRange DefaultRangeForAllKeyFigures, Dictionary<string, KeyValueRange> RangeForSelectedKeyFigures = null, string DefaultTextVal = "EMPTY", int DefaultNumVal = 0, int RandomSeed = 100)
        {
            if (TFields == null || TFields.IsEmpty) { throw new Exception("TFields should be empty"); }
            // Null attribute dictionaries are allowed here and mean that every field takes its
            // default. DefaultRangeForAllKeyFigures must be given, since every key figure without
            // its own range is drawn from it.
            if (DefaultRangeForAllKeyFigures == null) { throw new Exception("DefaultRangeForKeywords must be defined"); }
            if (TextAttribValues == null) { TextAttribValues = new Dictionary<string, TextVector>(); }
            if (NumAttribValues == null) { NumAttribValues = new Dictionary<string, NumVector>(); }

            try
            {
                // Convert From Dictionary<string, TextVector> To List<TextVector>
                List<TextVector> InputVectorsT = new List<TextVector>();
                TextMatrix mTA = new TextMatrix();
                for (int i = 0; i < TFields.TextAttributes.nLength; i++)
                {
                    if (TextAttribValues.ContainsKey(TFields.TextAttributes[i]))
                    { InputVectorsT.Add(TextAttribValues[TFields.TextAttributes[i]]); }
                    else
                    { InputVectorsT.Add(new TextVector(DefaultTextVal)); }
                }
                if (InputVectorsT.Count > 0) { mTA = TextMatrix.GenerateMatrixByCombinations(InputVectorsT.ToArray()); }

                // Convert From Dictionary<string, NumVector> To List<NumVector>;
                List<NumVector> InputVectorsN = new List<NumVector>();
                NumMatrix mNA = new NumMatrix();
                for (int i = 0; i < TFields.NumAttributes.nLength; i++)
                {
                    if (NumAttribValues.ContainsKey(TFields.NumAttributes[i]))
                    { InputVectorsN.Add(NumAttribValues[TFields.NumAttributes[i]]); }
                    else
                    { InputVectorsN.Add(new NumVector(DefaultNumVal, new int[0])); }
                }
                if (InputVectorsN.Count > 0) { mNA = NumMatrix.GenerateMatrixByCombinations(InputVectorsN.ToArray()); }

                // As in CombinateMatrixRows_B_sec, the attributes are combined without key
                // figures, and then one seeded column is drawn per key figure.
                TableFields TFAtt = new TableFields(TFields.TextAttributes, TFields.NumAttributes, new TextVector(), TFields.metaData);
                MatrixTable tblAtt = CombinateMatrixRows_A(TFAtt, mTA, mNA, new KeyMatrix());
                TextVector KeyFigVec = TFields.KeyFigures;
                if (KeyFigVec.IsEmpty) { return tblAtt; }
                int nRows = tblAtt.RowCount;
                KeyMatrix KeyMat = new KeyMatrix();
                KeyVector KeyVec = new KeyVector();
                for (int i = 0; i < KeyFigVec.nLength; i++)
                {
                    // A range in RangeForSelectedKeyFigures overrides the default only for an
                    // exact key figure name. Names that are not in TFields are ignored.
                    if (RangeForSelectedKeyFigures != null && RangeForSelectedKeyFigures.ContainsKey(KeyFigVec[i]))
                    { KeyVec = new KeyVector(nRows, RandomSeed + i, RangeForSelectedKeyFigures[KeyFigVec[i]]); }
                    else
                    { KeyVec = new KeyVector(nRows, RandomSeed + i, DefaultRangeForAllKeyFigures); }
                    KeyMat = KeyMatrix.AppendMatrix(KeyMat, KeyVector.VectorToOneDimMatrix(KeyVec, RowColDirection.ColByCol), MatrixAlignment.nHorizontal);
                }
                return new MatrixTable(TFields, tblAtt.textAttribMatrix, tblAtt.numAttribMatrix, KeyMat);
            }
            catch (Exception e) { throw new Exception("In MatrixTable.CombinateFieldValues_B:\n" + e.Message); }
        }

        /// <summary>
        /// Typically you use this function if
        /// you want to generate a table with given values for some fields
        /// and randomly drawn key figures.
        /// This function doesn't test if all cominations of field values are produced.
        /// 
        /// Makes all combinations of all possible field values in Dictionaries and creates a MatrixTable containing all possible combinations using the constant default key figures configured in DefaultRangeForKeywords.
        /// </summary>
        /// <param name="TFields">fields used in table. Make sure significant fields are present here, optional fields will be filled with defaults</param>
        /// <param name="TextAttribValues">a dictionary of names of text attributes and possible vallues</param>
        /// <param name="NumAttribValues">a dictionary of names of number attributes and possible vallues</param>
        /// <param name="DefaultRangeForAllKeyFigures">standard key figures that should be chosen for all key figures</param>
        /// <param name="RangeForSelectedKeyFigures">key figures that deviate from the standard</param>
        /// <param name="DefaultTextVal">"EMPTY" is default</param>
        /// <param name="DefaultNumVal">0 is default</param>
        /// <param name="RandomSeed">default constant seed is 100, but when you want to generate several equal tables you use a varying RandomSeed.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombinateFieldValues_B(TableFields TFields, Dictionary<string, TextVector> TextAttribValues, Dictionary<string, NumVector> NumAttribValues, KeyValueRange DefaultRangeForAllKeyFigures, Dictionary<string, KeyValueRange> RangeForSelectedKeyFigures = null, string DefaultTextVal = "EMPTY", int DefaultNumVal = 0, int RandomSeed = 100)
        {
            return CombinateFieldValues_B_sec(TFields, TextAttribValues, NumAttribValues, DefaultRangeForAllKeyFigures, RangeForSelectedKeyFigures, DefaultTextVal, DefaultNumVal, RandomSeed);
        }
        
        /// <summary>
        /// Combinate rows from multiple tables horizontally.
        /// Each input table must have the same number of fields (but not in the same order).
        /// The resulting table has all fields (that each existed once in the input tables).
        /// Hence no field of the input parameters tables should be similarlly named.
        /// </summary>
        /// <param name="TableArray">a list of tables</param>
        /// <returns>one horizontal combined table</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombinateTableRows_sec(params MatrixTable[] TableArray)
        {
            string FunctionName_YYZ12345 = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(FunctionName_YYZ12345);
            try
            {
                if (TableArray == null || TableArray.Length == 0) { throw new Exception("TableArray must not be empty"); }
                TextVector cols = new TextVector();
                MetaData md = new MetaData();
                NumVector sz = new NumVector(TableArray.Length);
                int TotalNumRows = 1;
                TextVector AllTextFields = new TextVector();
                TextVector AllNumFields = new TextVector();
                TextVector AllKeyFigFields = new TextVector();
                for (int iTbl = 0; iTbl < TableArray.Length; iTbl++)
                {
                    // Every table must be non-null and have at least one row, because each
                    // combined row takes one row from every table.
                    if (TableArray[iTbl] == null || TableArray[iTbl].IsEmpty || TableArray[iTbl].RowCount == 0)
                    { throw new Exception("Table with number " + iTbl + " is empty"); }
                    if (iTbl == 0)
                    {
                        md = TableArray[0].metaData;
                        cols = TableArray[0].ColumnNames;
                    }
                    else
                    {
                        // All tables must share md, because the combined fields and every combined
                        // row are built from md alone.
                        if (TableArray[iTbl].metaData != md)
                        { throw new Exception("All metaData of input tables must be the same object!"); }
                        // Column names must be disjoint across tables, so the appended field
                        // vectors never hold a name twice.
                        if (!TextVector.Intersection(cols, TableArray[iTbl].ColumnNames).IsEmpty)
                        { throw new Exception("All columns of input tables must be different!"); }
                        cols = TextVector.Union(cols, TableArray[iTbl].ColumnNames);
                    }
                    // sz holds the highest row index of each table, and TotalNumRows holds the
                    // product of the row counts. For example, tables with 3 and 4 rows give sz =
                    // {2, 3} and 12 combined rows.
                    sz[iTbl] = TableArray[iTbl].RowCount - 1;
                    // The product is computed in int in the default unchecked context. Past
                    // int.MaxValue it wraps, and the loop bound then stops the loop early or
                    // before the first row.
                    TotalNumRows *= sz[iTbl] + 1;
                    AllTextFields = TextVector.Append(AllTextFields, TableArray[iTbl].TextAttributeFields);
                    AllNumFields = TextVector.Append(AllNumFields, TableArray[iTbl].NumAttributeFields);
                    AllKeyFigFields = TextVector.Append(AllKeyFigFields, TableArray[iTbl].KeyFigureFields);
                }
                TableFields newTFields = TableFields.CreateTableFields(md, AllTextFields, AllNumFields, AllKeyFigFields);
                MatrixTable CombTbl = MatrixTable.CreateEmptyTable(newTFields);

                NumVector MD = new NumVector();
                bool bLast = false;
                // The loop stops on whichever comes first: bLast after the final combination, or
                // TotalNumRows as a cap on the number of rows.
                for (int i = 0; !bLast && i < TotalNumRows; i++)
                {
                    NumVector.IncrementMDCounter(ref MD, sz, out bLast);
                    TableRow Trow = TableRow.CreateEmptyTableRow(md);
                    for (int iTbl = 0; iTbl < TableArray.Length; iTbl++)
                    {
                        // Row parts are appended in TableArray order, matching the order in which
                        // the field vectors were appended above. MD[iTbl] is the row index within
                        // table iTbl.
                        Trow = TableRow.AppendRowsHorizontally(Trow, TableArray[iTbl].GetTableRow(MD[iTbl]));
                    }
                    CombTbl = MatrixTable.AddRowToTable(CombTbl, Trow);
                }
                return CombTbl;
            }
            catch (Exception e) { throw new Exception("In MatrixTable.CombinateTableRows:\n" + e.Message); }
            finally { HelpCalcs.Release_SemaTableFunc(FunctionName_YYZ12345);}
        }
        /// <summary>
        /// Combinates rows from multiple tables horizontally.
        /// Each input table must have the same number of fields (but not in the same order).
        /// The resulting table has all fields (that each existed once in the input tables).
        /// Hence no field of the input parameters tables should be similarlly named.
        /// </summary>
        /// <param name="TableArray">a list of tables</param>
        /// <returns>one horizontal combined table</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombinateTableRows(params MatrixTable[] TableArray)
        {
            return MatrixTable.CombinateTableRows_sec(TableArray);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector FindCommonAttributes(MatrixTable Tbl1, MatrixTable Tbl2)
        {
            // Returns an empty vector if either table is null or empty. Only text and number
            // attributes are compared, not key figures.
            if (Tbl1 == null || Tbl1.IsEmpty || Tbl2 == null || Tbl2.IsEmpty) { return TextVector.CreateEmptyVector(); }
            TextVector tt = TextVector.Append(Tbl1.TextAttributeFields, Tbl1.NumAttributeFields);
            TextVector tt2 = TextVector.Append(Tbl2.TextAttributeFields, Tbl2.NumAttributeFields);
            return TextVector.Intersection(tt, tt2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TextVector FindCommonFields(MatrixTable Tbl1, MatrixTable Tbl2)
        {
            // Unlike FindCommonAttributes, every column name counts here, key figures included.
            if (Tbl1 == null || Tbl1.IsEmpty || Tbl2 == null || Tbl2.IsEmpty) { return TextVector.CreateEmptyVector(); }
            TextVector tt = Tbl1.ColumnNames;
            TextVector tt2 = Tbl2.ColumnNames;
            return TextVector.Intersection(tt, tt2);
        }

        /// <summary>
        /// takes two tables,
        /// adds all KeyFigures of table2 to a copy of table1
        /// where all texts agreed(!) with the texts of table1 or were Joker, e.g. "ALL"
        /// each row of table one gets the accordingly key figures of same texts or TextJoker
        /// but each row of table two has only keyfigures for one row of table one
        /// and numeric jokers are not possible (otherwise we could have several possible matches for each row of table one)
        /// </summary>
        /// <param name="tbl1">primary table</param>
        /// <param name="tbl2">key figures of table two will be merged into a copy of table one</param>
        /// <param name="DefaultKeyFigValues">default key figures if some key figures occur in tbl2 and not in tbl1.
        /// The merged table should have the same key figures as key figures of tbl1 and tbl2.</param>
        /// <param name="JokerMatchesAllvalues">If set to true "JokerMatchesAllvalues" works like a logic operator.
        /// It is only possible if TextJoker and/or numJoker occur in Table two.
        /// A few rules: </false: jokers are not allowed in table 2.
        /// <true: jokers are allowed in table 2. In table one occur only texts and numbers whch are in table 2 as well.
        /// false: jokers can match has to match exactly all text attributes
        /// true: jokers can match any attribute, but all possible attibute combinations must be in table1
        /// This is just a rule how tables are used not how this algo works!
        /// </param>
        /// <param name="TextJoker"> Could be "ALL". Set to zero if not possible</param>
        /// <param name="NumJoker"> Could be 0. Or -1?</param>
        /// <param name="MatchedRowsTbl2"> Returns the index of matched rows of table2.</param>
        /// <param name="MatchedRowsTbl1"> Returns the index of matched rows of table1.</param>
        /// <returns>table1 with merged KeyFigures from table2. Only those rows of table1 in result table, which exist also in table 2! Even if table 1 has a joker at that position.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MatrixTable CombineKeyFigures_sec(MatrixTable tbl1, MatrixTable tbl2, Dictionary<string, double> DefaultKeyFigValues, out NumVector MatchedRowsTbl1, out NumVector MatchedRowsTbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            string FunctionName_YYZ12345 = System.Reflection.MethodBase.GetCurrentMethod().Name;
            HelpCalcs.Wait_SemaTableFunc(FunctionName_YYZ12345);
            try
            {
                if (tbl1 == null || tbl1.IsEmpty || tbl1.RowCount == 0) { throw new Exception("Table one should not be empty"); }
                if (tbl2 == null || tbl2.IsEmpty || tbl2.RowCount == 0) { throw new Exception("Table two should not be empty"); }
                // Both tables must share metaData; otherwise the call fails before any matching is
                // done.
                if (tbl1.metaData != tbl2.metaData) { throw new Exception("Fields of both tables must be defined by the same objects"); }

                TextVector NameOld = TextVector.Append(tbl1.TextAttributeFields, tbl1.NumAttributeFields);
                TextVector NameNew = TextVector.Append(tbl2.TextAttributeFields, tbl2.NumAttributeFields);
                if (NameNew.IsEmpty) { throw new Exception("Columns of Table two should be defined"); }
                if (!Vector<string>.IfV2containsV1(NameNew, NameOld)) { throw new Exception("Columns of Table one should be subset of columns of Table two"); }
                // Attribute rows of tbl2 must be unique, so no two rows of tbl2 carry the same
                // attribute values.
                if (!tbl2.IsUniqueAttributeRows)
                { throw new Exception("each row in tbl2 should be unique with respect to text and numeric attributes."); }
                TextVector KeyFigNamesTbl1 = tbl1.keyFigFields;
                TextVector KeyFigNamesTbl2 = tbl2.keyFigFields;
                TextVector common = TextVector.Intersection(KeyFigNamesTbl1, KeyFigNamesTbl2);
                // The key figures of both tables must not overlap, since each key figure of tbl2
                // is inserted as a new column into the result built from tbl1.
                if (!common.IsEmpty) { throw new Exception("Table two should not contain key figures of table one (before merge)"); }
                if (KeyFigNamesTbl2.IsEmpty) { throw new Exception("Table two should at least one key figure category"); }

                List<int>[] tMatchedRows, tMatchedRows2;
                // JokerMatchesAllvalues, TextJoker and NumJoker are handed on unchanged, and
                // AttributeMatchToTable decides how a joker matches.
                tbl1.AttributeMatchToTable(tbl2, out tMatchedRows, out tMatchedRows2, JokerMatchesAllvalues, TextJoker, NumJoker);

                MatrixTable CombinedTable = new MatrixTable(tbl1);
                MatrixTable t2 = tbl2;
                double tDefault;
                for (int iKflTbl2 = 0; iKflTbl2 < KeyFigNamesTbl2.nLength; iKflTbl2++)
                {
                    if (DefaultKeyFigValues != null && DefaultKeyFigValues.ContainsKey(KeyFigNamesTbl2[iKflTbl2]))
                    { tDefault = DefaultKeyFigValues[KeyFigNamesTbl2[iKflTbl2]]; }
                    else
                    { tDefault = 0; }
                    // New key figure columns start at the value in DefaultKeyFigValues, or at 0
                    // when the name is absent or the dictionary is null. Rows of tbl1 with no
                    // match keep that value and still stay in the result.
                    CombinedTable = CombinedTable.InsertNewColumn(KeyFigNamesTbl2[iKflTbl2], tDefault);
                }

                List<int> NewMatchedRowsTbl1 = new List<int>();
                List<int> tNewMatchedRows_2 = new List<int>();
                for (int iR = 0; iR < CombinedTable.RowCount; iR++)
                {
                    // tMatchedRows2 is indexed by rows of CombinedTable, so CombinedTable must
                    // hold the rows of tbl1 in the same order after the new columns are inserted.
                    // Only the first matching row of tbl2 is used.
                    if (tMatchedRows2[iR].Count > 0)
                    {
                        NewMatchedRowsTbl1.Add(iR);
                        tNewMatchedRows_2.Add(tMatchedRows2[iR][0]);
                        for (int iKfl = 0; iKfl < KeyFigNamesTbl2.nLength; iKfl++)
                        {
                            double tKf = t2.GetKeyFigValue(KeyFigNamesTbl2[iKfl], tMatchedRows2[iR][0]);
                            CombinedTable.SetKeyFigValue(KeyFigNamesTbl2[iKfl], iR, tKf);
                        }
                    }
                }
                MatchedRowsTbl1 = new NumVector(NewMatchedRowsTbl1.ToArray());
                // Unique collapses rows of tbl2 that were matched by several rows of tbl1, so
                // MatchedRowsTbl2 can be shorter than MatchedRowsTbl1. For example, tbl1 rows 0, 1
                // and 2 all matching tbl2 row 4 give {0, 1, 2} and {4}.
                MatchedRowsTbl2 = NumVector.Unique(new NumVector(tNewMatchedRows_2.ToArray()));
                return CombinedTable;
            }
            catch (Exception e) { throw new Exception("In MatrixTable.CombineKeyFigures:\n" + e.Message); }
            finally { HelpCalcs.Release_SemaTableFunc(FunctionName_YYZ12345); }
        }

        /// <summary>
        /// takes two tables,
        /// adds all KeyFigures of table2 to a copy of table1
        /// where all texts agreed(!) with the texts of table1 or were Joker, e.g. "ALL"
        /// each row of table one gets the accordingly key figures of same texts or TextJoker
        /// but each row of table two has only keyfigures for one row of table one
        /// and numeric jokers are not possible (otherwise we could have several possible matches for each row of table one)
        /// </summary>
        /// <param name="tbl1">primary table</param>
        /// <param name="tbl2">key figures of table two will be merged into a copy of table one</param>
        /// <param name="DefaultKeyFigValues">default key figures if some key figures occur in tbl2 and not in tbl1.
        /// The merged table should have the same key figures as key figures of tbl1 and tbl2.</param>
        /// <param name="JokerMatchesAllvalues">If set to true "JokerMatchesAllvalues" works like a logic operator.
        /// It is only possible if TextJoker and/or numJoker occur in Table two.
        /// A few rules: </false: jokers are not allowed in table 2.
        /// <true: jokers are allowed in table 2. In table one occur only texts and numbers whch are in table 2 as well.
        /// false: jokers can match has to match exactly all text attributes
        /// true: jokers can match any attribute, but all possible attibute combinations must be in table1
        /// This is just a rule how tables are used not how this algo works!
        /// </param>
        /// <param name="TextJoker"> Could be "ALL". Set to zero if not possible</param>
        /// <param name="NumJoker"> Could be 0. Or -1?</param>
        /// <param name="MatchedRowsTbl2"> Returns the index of matched rows of table2.</param>
        /// <param name="MatchedRowsTbl1"> Returns the index of matched rows of table1.</param>
        /// <returns>table1 with merged KeyFigures from table2. Only those rows of table1 in result table, which exist also in table 2! Even if table 1 has a joker at that position.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MatrixTable CombineKeyFigures(MatrixTable tbl1, MatrixTable tbl2, Dictionary<string, double> DefaultKeyFigValues, out NumVector MatchedRowsTbl1, out NumVector MatchedRowsTbl2, bool JokerMatchesAllvalues = false, string TextJoker = "ALL", int NumJoker = 0)
        {
            return CombineKeyFigures_sec(tbl1, tbl2, DefaultKeyFigValues, out MatchedRowsTbl1, out MatchedRowsTbl2, JokerMatchesAllvalues, TextJoker, NumJoker);
        }
    }
}
