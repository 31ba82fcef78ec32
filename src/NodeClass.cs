using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    public partial class Node
    {
        /// <summary>
        /// Returns the stored structure for OutputIndex, which may be null if null was stored. A
        /// null dictionary or a missing key is rethrown as a plain Exception carrying only the
        /// inner message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableFields Get_Output_TableFields(int OutputIndex)
        {
            if (OutputIndex < 0 
                || OutputIndex >= HL4TSuxoj)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_TableFields(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }
            try
            {
                return GqUlSrF41p[OutputIndex];
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_TableFields(). Error.\n"
                    + exc.Message);
            }
        }


        /// <summary>
        /// Stores the required field structure for an output. Null is accepted and disables the
        /// structure check in Output_IfValid_OutputSpecific. An empty structure is rejected,
        /// because it has no column definitions to match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set_Output_TableFields(int OutputIndex, TableFields TblFields)
        {
            if (OutputIndex < 0 
                || OutputIndex >= HL4TSuxoj)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_TableFields(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }

            if (TblFields != null
                && TblFields.IsEmpty)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_TableFields(). Error.\n"
                    + "Input field structure is empty; there are no column definitions in\n"
                    + "the structure. Data cannot be pushed into a matrix table with empty\n"
                    + "column specifications.");
            }
            // The dictionary is created on first store, so it stays null until some output
            // structure has been set.
            if (GqUlSrF41p == null)
            {
                GqUlSrF41p 
                    = new Dictionary<int, TableFields>();
            }
            GqUlSrF41p[OutputIndex] = TblFields;
            // ConstructLink runs after every stored change, so callers never have to invoke it
            // separately for a single setting.
            ConstructLink();
        }


        /// <summary>
        /// Returns the validation function stored for InputIndex. A null dictionary or a missing
        /// key is rethrown as a plain Exception with the inner message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValidationFunctionSingle Get_Input_ValidationFunction(int InputIndex)
        {
            if (InputIndex < 0
                || InputIndex >= n0uRwukgP)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Input_ValidationFunction(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            try
            {
                return Hr1lyfOG0r[InputIndex];
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Input_ValidationFunction(). Error.\n"
                    + exc.Message);
            }
        }


        /// <summary>
        /// Stores a validation function for one input. Null is stored as given, and the dictionary
        /// is created on first store.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set_Input_ValidationFunction(int InputIndex, ValidationFunctionSingle validationFunc)
        {
            if (InputIndex < 0
                || InputIndex >= n0uRwukgP)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Input_ValidationFunction(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            if (Hr1lyfOG0r == null)
            {
                Hr1lyfOG0r
                    = new Dictionary<int, ValidationFunctionSingle>();
            }
            Hr1lyfOG0r[InputIndex] = validationFunc;
            // As with the other setters, ConstructLink runs after each change.
            ConstructLink();
        }


        /// <summary>
        /// Applies all per-input limits in one call. The setters run in this order. If one throws,
        /// the ones before it stay applied, and the rethrown exception carries only the inner
        /// message. The defaults allow null, 0 to 999 columns and 0 to 100000 rows, and pass null
        /// for the required, forbidden and structure arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set_Input_ValidationParameters(
            int InputIndex,
            bool IfNullPermitted = true,
            int MinColumnCount = 0,
            int MaxColumnCount = 999,
            int MinRowCount = 0,
            int MaxRowCount = 100000,
            TextVector ContainsFields = null,
            TextVector ExcludesFields = null,
            TableFields FieldsOfTable = null)
        {
            if (InputIndex < 0
                || InputIndex >= n0uRwukgP)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Input_ValidationParameters(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            try
            {
                Set_Input_IfNullPermitted(InputIndex, IfNullPermitted);
                Set_Input_MinColumnCount(InputIndex, MinColumnCount);
                Set_Input_MaxColumnCount(InputIndex, MaxColumnCount);
                Set_Input_MinRowCount(InputIndex, MinRowCount);
                Set_Input_MaxRowCount(InputIndex, MaxRowCount);
                Set_Input_ContainsFields(InputIndex, ContainsFields);
                Set_Input_ExcludesFields(InputIndex, ExcludesFields);
                Set_Input_TableFields(InputIndex, FieldsOfTable);
                //Must call ConstructLink after finished calling methods.
                ConstructLink();
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Input_ValidationParameters(). Error.\n"
                    + exc.Message);
            }
            return;
        }


        /// <summary>
        /// Reads back every per-input limit through its own getter. If any getter throws, the whole
        /// call throws and none of the out values reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Get_Input_ValidationParameters
          (  int    InputIndex,
                 out   bool    IfNullPermitted,
                 out   int MinColumnCount,
                 out   int MaxColumnCount,
                 out   int MinRowCount,
                 out   int MaxRowCount,
                 out   TextVector ContainsFields,
                 out   TextVector ExcludesFields,
                 out   TableFields FieldsOfTable)
        {
            if (InputIndex < 0
                || InputIndex >= n0uRwukgP)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Input_ValidationParameters(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }

            try
            {
                IfNullPermitted = Get_Input_IfNullPermitted(InputIndex);
                MinColumnCount = Get_Input_MinColumnCount(InputIndex);
                MaxColumnCount = Get_Input_MaxColumnCount(InputIndex);
                MinRowCount = Get_Input_MinRowCount(InputIndex);
                MaxRowCount = Get_Input_MaxRowCount(InputIndex);
                ContainsFields = Get_Input_ContainsFields(InputIndex);
                ExcludesFields = Get_Input_ExcludesFields(InputIndex);
                FieldsOfTable = Get_Input_TableFields(InputIndex);
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Input_ValidationParameters(). Error.\n"
                    + exc.Message);
            }
            return;
        }


        /// <summary>
        /// Applies all per-output limits in one call, in the same order as for inputs, with the
        /// same partial effect if a setter throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set_Output_ValidationParameters(
            int OutputIndex,
            bool IfNullPermitted = true,
            int MinColumnCount = 0,
            int MaxColumnCount = 999,
            int MinRowCount = 0,
            int MaxRowCount = 100000,
            TextVector ContainsFields = null,
            TextVector ExcludesFields = null,
            TableFields FieldsOfTable = null)
        {
            if (OutputIndex < 0
                || OutputIndex >= HL4TSuxoj)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_ValidationParameters(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }
            try
            {
                Set_Output_IfNullPermitted(OutputIndex, IfNullPermitted);
                Set_Output_MinColumnCount(OutputIndex, MinColumnCount);
                Set_Output_MaxColumnCount(OutputIndex, MaxColumnCount);
                Set_Output_MinRowCount(OutputIndex, MinRowCount);
                Set_Output_MaxRowCount(OutputIndex, MaxRowCount);
                Set_Output_ContainsFields(OutputIndex, ContainsFields);
                Set_Output_ExcludesFields(OutputIndex, ExcludesFields);
                // This goes through Set_Output_TableFields, which rejects an empty structure and
                // stores null as given, turning the structure check off. It also runs
                // ConstructLink itself before the final call below.
                Set_Output_TableFields(OutputIndex, FieldsOfTable);
                //Must call ConstructLink after finished calling methods.
                ConstructLink();
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_ValidationParameters(). Error.\n"
                    + exc.Message);
            }
            return;
        }


        /// <summary>
        /// Reads back every per-output limit. The last value comes from Get_Output_TableFields,
        /// which throws when no structure was ever stored for OutputIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Get_Output_ValidationParameters
          (  int    OutputIndex,
                 out   bool    IfNullPermitted,
                 out   int MinColumnCount,
                 out   int MaxColumnCount,
                 out   int MinRowCount,
                 out   int MaxRowCount,
                 out   TextVector ContainsFields,
                 out   TextVector ExcludesFields,
                 out   TableFields FieldsOfTable)
        {
            if (OutputIndex < 0
                || OutputIndex >= HL4TSuxoj)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_ValidationParameters(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }

            try
            {
                IfNullPermitted = Get_Output_IfNullPermitted(OutputIndex);
                MinColumnCount = Get_Output_MinColumnCount(OutputIndex);
                MaxColumnCount = Get_Output_MaxColumnCount(OutputIndex);
                MinRowCount = Get_Output_MinRowCount(OutputIndex);
                MaxRowCount = Get_Output_MaxRowCount(OutputIndex);
                ContainsFields = Get_Output_ContainsFields(OutputIndex);
                ExcludesFields = Get_Output_ExcludesFields(OutputIndex);
                FieldsOfTable = Get_Output_TableFields(OutputIndex);
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_ValidationParameters(). Error.\n"
                    + exc.Message);
            }
            return;
        }


        /// <summary>
        /// Checks the matrix at InputIndex against the limits stored for this input alone. A limit
        /// applies only when its dictionary exists and holds the key, so an input with no entries
        /// passes every check. All checks run even after one fails, so Warnings lists every reason
        /// at once. It is empty when the result is true and otherwise starts with a newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Input_IfValid_InputSpecific(
             int InputIndex,
             out string Warnings)
        {
            if (InputIndex < 0
                || InputIndex >= n0uRwukgP)
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_InputSpecific(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            // The matrix collection can be shorter than the declared input count, so the index is
            // checked against both. An unset collection is thrown as an error, not reported as a
            // warning.
            if (M0ZOm3HtG == null
                || InputIndex >= M0ZOm3HtG.Count())
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_InputSpecific(). Error.\n"
                    + "Input matrix is not set or input index > count of inputs.\n");
            }

            try
            {
                // Warnings is assigned before any check so that the out parameter is set on every
                // path that returns normally.
                Warnings = "";
                bool bValid = true;

                MatrixTable MatTVal = M0ZOm3HtG[InputIndex];

                // Only this check reads the null permission. A null matrix still fails every
                // count, column or structure check configured for this input, even when nulls are
                // permitted.
                if (SNIl9ar5mM != null
                    && SNIl9ar5mM.ContainsKey(InputIndex)
                    && MatTVal == null && !SNIl9ar5mM[InputIndex])
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " = MatrixTable is = NULL. But input parameter\n" +
                    "\"IfNullPermitted\" of the corresponding input field is false. " +
                    "Calculation cannot perform.";
                    bValid = false;
                }

                if (Ej8ldmctrF != null
                    && Ej8ldmctrF.ContainsKey(InputIndex))
                {
                    // All four count bounds are inclusive. For example, with MinColumnCount 3, a
                    // matrix of 2 columns fails and one of 3 passes.
                    if (MatTVal == null
                        || MatTVal.ColumnCount < Ej8ldmctrF[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Column Count is < MinColumnCount = "
                       + Ej8ldmctrF[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (z3gl6JmyAi != null
                    && z3gl6JmyAi.ContainsKey(InputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.ColumnCount > z3gl6JmyAi[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Column Count is > MaxColumnCount = "
                       + z3gl6JmyAi[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (KqrlUUPeUw != null
                    && KqrlUUPeUw.ContainsKey(InputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.RowCount < KqrlUUPeUw[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Row Count is < MinRowCount = "
                       + KqrlUUPeUw[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                if (YnslJG65OR != null
                    && YnslJG65OR.ContainsKey(InputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.RowCount > YnslJG65OR[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Row Count is > MaxRowCount = "
                       + YnslJG65OR[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (apGlxIgMRx != null
                    && apGlxIgMRx.ContainsKey(InputIndex)
                    && apGlxIgMRx[InputIndex] != null)
                {
                    // Every required name must appear among the column names, and extra columns
                    // are allowed. For example, required A,B against columns A,C fails because B
                    // is missing.
                    if (MatTVal == null ||
                        Vector<string>.IfV2containsV1(apGlxIgMRx[InputIndex], MatTVal.ColumnNames) == false)
                    {
                        Warnings = Warnings + "\n" + 
                            "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or does not contain required columns\n"
                        + apGlxIgMRx[InputIndex]
                        + "Calculation requires all of them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (lSCl1cTZTf != null
                    && lSCl1cTZTf.ContainsKey(InputIndex)
                    && lSCl1cTZTf[InputIndex] != null)
                {
                    // Any overlap fails. For example, forbidden X against columns A,X gives an
                    // intersection of length 1.
                    if (MatTVal == null
                       || TextVector.Intersection(lSCl1cTZTf[InputIndex], 
                          MatTVal.ColumnNames).nLength > 0)
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or the matrix contains forbidden columns\n"
                        + lSCl1cTZTf[InputIndex]
                        + "Calculation requires to not have them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (MtRlPdPsiV != null
                    && MtRlPdPsiV.ContainsKey(InputIndex)
                    && MtRlPdPsiV[InputIndex] != null)
                {
                    // A null structure stored for this input turns this check off.
                    if (MatTVal == null ||
                        TableFields.IsEqual(MatTVal.tableFields, 
                                            MtRlPdPsiV[InputIndex], true) == false)
                    {
                        Warnings = Warnings + "\n" +
                    "Input matrix InputIndex = " + InputIndex + "."
                    + " MatrixTable is null or its tableFields are"
                    + " not the same as required column structure = \n"
                    + MtRlPdPsiV[InputIndex] + "\n."
                    + "Calculation cannot be performed.\n";
                        bValid = false;
                    }
                }

                return bValid;
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_InputSpecific(). Error.\n"
                    + exc.Message);
            }
        }//end of method: bool Input_IfValid_InputSpecific(int InputIndex, out string Warnings)
      
        
        /// <summary>
        /// Checks the matrix at InputIndex against the node-wide limits shared by all inputs. The
        /// four count bounds have no presence test and are always applied. So a null matrix always
        /// fails here, even when J8YuqOP0f allows null. This method has no structure check.
        /// Warnings follow the same rules as the input-specific check: they are empty on success
        /// and otherwise accumulate, each prefixed by a newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Input_IfValid_General(
            int InputIndex,
            out string Warnings)
        {
            if (InputIndex < 0
                || InputIndex >= n0uRwukgP)
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_General(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            // As in the input-specific check, both the declared count and the actual collection
            // length bound the index.
            if (M0ZOm3HtG == null
                || InputIndex >= M0ZOm3HtG.Count())
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_General(). Error.\n"
                    + "Input matrix is not set or input index > count of inputs.\n");
            }

            try
            {
                Warnings = "";
                bool bValid = true;

                MatrixTable MatTVal = M0ZOm3HtG[InputIndex];

                if (MatTVal == null && J8YuqOP0f == false)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " = MatrixTable is = NULL. But input parameter\n" +
                    "\"IfNullPermitted\" of the input's validation class is false. " +
                    "Calculation cannot perform.";
                    bValid = false;
                }

                // For example, with K1fA4OW0s 0 and tmxmC9fuJ 999, any non-null matrix of 0 to 999
                // columns passes both column checks.
                if (MatTVal == null || MatTVal.ColumnCount < K1fA4OW0s)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Column Count is < MinColumnCount = "
                   + K1fA4OW0s +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }

                if (MatTVal == null || MatTVal.ColumnCount > tmxmC9fuJ)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Column Count is > MaxColumnCount = "
                   + tmxmC9fuJ +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }


                if (MatTVal == null || MatTVal.RowCount < pQS7leV3y)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Row Count is < MinRowCount = "
                   + pQS7leV3y +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }
                if (MatTVal == null || MatTVal.RowCount > g0wt0QbLi)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Row Count is > MaxRowCount = "
                   + g0wt0QbLi +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }

                // A null list means no columns are required. The same rule applies to the
                // forbidden list below.
                if (AAHVTGCpb != null)
                {
                    if (MatTVal == null ||
                        Vector<string>.IfV2containsV1(AAHVTGCpb, MatTVal.ColumnNames) == false)
                    {
                        Warnings = Warnings + "\n" + 
                          "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or does not contain required columns\n"
                        + AAHVTGCpb
                        + "Calculation requires all of them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                if (ua64oYF7n != null)
                {
                    if (MatTVal == null
                       || TextVector.Intersection(ua64oYF7n, MatTVal.ColumnNames).nLength > 0)
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or the matrix contains forbidden columns\n"
                        + ua64oYF7n
                        + "Calculation requires to not have them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                return bValid;
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_General(). Error.\n"
                    + exc.Message);
            }
        }//end of method: bool Input_IfValid_General(int InputIndex, out string Warnings)

        
        /// <summary>
        /// This method mirrors Input_IfValid_InputSpecific for the matrix at OutputIndex, using the
        /// per-output limits. Only configured limits apply, all checks run, and warnings accumulate
        /// with a leading newline each. A null matrix fails every configured count, column or
        /// structure check, whatever its null permission.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Output_IfValid_OutputSpecific(int OutputIndex, out string Warnings)
        {
           if (OutputIndex < 0
                || OutputIndex >= HL4TSuxoj)
            {
                throw new Exception(
                    "NorviMex.Node.Output_IfValid_OutputSpecific(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }
            // The output collection can be shorter than HL4TSuxoj, so the index is checked against
            // its actual length as well.
            if (qPBwGgAwH == null
                || OutputIndex >= qPBwGgAwH.Count())
            {
                throw new Exception(
                    "NorviMex.Node.Output_IfValid_OutputSpecific(). Error.\n"
                    + "Output matrix is not set or output index >= count of outputs.\n");
            }

            try
            {
                Warnings = "";
                bool bValid = true;

                MatrixTable MatTVal = qPBwGgAwH[OutputIndex];

                if (r2BlEEXpOi != null
                    && r2BlEEXpOi.ContainsKey(OutputIndex)
                    && MatTVal == null && !r2BlEEXpOi[OutputIndex])
                {
                    Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                    + OutputIndex + " = MatrixTable is = NULL. But output parameter\n" +
                    "\"IfNullPermitted\" of the corresponding output is false. " +
                    "Calculation cannot perform.";
                    bValid = false;
                }

                if (jWJlGlxvlf != null
                    && jWJlGlxvlf.ContainsKey(OutputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.ColumnCount < jWJlGlxvlf[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Column Count is < MinColumnCount = "
                       + jWJlGlxvlf[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (MDulkPpTSD != null
                    && MDulkPpTSD.ContainsKey(OutputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.ColumnCount > MDulkPpTSD[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Column Count is > MaxColumnCount = "
                       + MDulkPpTSD[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (QgClarLhav != null
                    && QgClarLhav.ContainsKey(OutputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.RowCount < QgClarLhav[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Row Count is < MinRowCount = "
                       + QgClarLhav[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                if (qFelj5MZZ9 != null
                    && qFelj5MZZ9.ContainsKey(OutputIndex))
                {
                    if (MatTVal == null
                        || MatTVal.RowCount > qFelj5MZZ9[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Row Count is > MaxRowCount = "
                       + qFelj5MZZ9[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (Mk8lZO4Nso != null
                    && Mk8lZO4Nso.ContainsKey(OutputIndex)
                    && Mk8lZO4Nso[OutputIndex] != null)
                {
                    if (MatTVal == null ||
                        Vector<string>.IfV2containsV1(Mk8lZO4Nso[OutputIndex], MatTVal.ColumnNames) == false)
                    {
                        Warnings = Warnings + "\n" + 
                            "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or does not contain required columns\n"
                        + Mk8lZO4Nso[OutputIndex]
                        + "Calculation requires all of them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (wdPlnAtGxm != null
                    && wdPlnAtGxm.ContainsKey(OutputIndex)
                    && wdPlnAtGxm[OutputIndex] != null)
                {
                    if (MatTVal == null
                       || TextVector.Intersection(wdPlnAtGxm[OutputIndex], 
                           MatTVal.ColumnNames).nLength > 0)
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or the matrix contains forbidden columns\n"
                        + wdPlnAtGxm[OutputIndex]
                        + "Calculation requires to not have them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                // This reads the same dictionary that Set_Output_TableFields writes, so storing
                // null there turns this check off for that output.
                if (GqUlSrF41p != null
                    && GqUlSrF41p.ContainsKey(OutputIndex)
                    && GqUlSrF41p[OutputIndex] != null)
                {
                    if (MatTVal == null ||
                        TableFields.IsEqual(MatTVal.tableFields, GqUlSrF41p[OutputIndex], true) == false)
                    {
                        Warnings = Warnings + "\n" +
                    "Output matrix OutputIndex = " + OutputIndex + "."
                    + " MatrixTable is null or its tableFields are"
                    + " not the same as required column structure = \n"
                    + GqUlSrF41p[OutputIndex] + "\n."
                    + "Calculation cannot be performed.\n";
                        bValid = false;
                    }
                }

                return bValid;
           }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Output_IfValid_OutputSpecific(). Error.\n"
                    + exc.Message);
            }
        }//end of method: bool Output_IfValid_OutputSpecific(int OutputIndex, out string Warnings)
    }//end class: NorviMex.Node
}//end of namespace
