/*
 * Validates table-shaped data (MatrixTable) flowing through a Node. One group of members reads and
 * writes validation settings for one input or output index. They keep them in dictionaries keyed
 * by that index, which are created on first store, and every store is followed by
 * All_Specs_to_true. Three checks then test the matrix currently held in inputMatrices or
 * outputMatrices against those per-index settings, or against node-wide allInputs_ limits. Each
 * check returns a bool and collects every failure in one warning string. Index errors are thrown
 * directly, and other failures are rethrown with the method's name prefixed to the original
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    public partial class Node
    {
        /// <summary>
        /// Returns the column structure stored for one output, as put there by
        /// Set_Output_TableFields. The stored value can be null, which the output-specific check
        /// reads as no structure requirement.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TableFields Get_Output_TableFields(int OutputIndex)
        {
            // Valid indices run from 0 to maxOutputCount - 1; for example, with maxOutputCount 2,
            // index 2 is rejected here before any lookup is tried.
            if (OutputIndex < 0 
                || OutputIndex >= maxOutputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_TableFields(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }
            try
            {
                // If the dictionary was never created, or nothing was stored for this index, the
                // indexer throws and the catch below rethrows with this method's name prefixed to
                // the original message.
                return outputMap_fieldsFrom[OutputIndex];
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_TableFields(). Error.\n"
                    + exc.Message);
            }
        }


        /// <summary>
        /// Stores a column structure for one output, replacing any earlier one at that index. Null
        /// is accepted and stored. A non-null structure with no column definitions is rejected
        /// before anything is stored, so the previous value stays.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set_Output_TableFields(int OutputIndex, TableFields TblFields)
        {
            if (OutputIndex < 0 
                || OutputIndex >= maxOutputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_TableFields(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }

            // The null test comes first so that IsEmpty is never read on a null structure.
            if (TblFields != null
                && TblFields.IsEmpty)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_TableFields(). Error.\n"
                    + "Input field structure is empty; there are no column definitions in\n"
                    + "the structure. Data cannot be pushed into a matrix table with empty\n"
                    + "column specifications.");
            }
            // Until the first store the dictionary stays null, which is why every reader tests it
            // for null before looking up an index.
            if (outputMap_fieldsFrom == null)
            {
                outputMap_fieldsFrom 
                    = new Dictionary<int, TableFields>();
            }
            outputMap_fieldsFrom[OutputIndex] = TblFields;
            // All_Specs_to_true runs after every stored change, so callers never have to invoke it
            // separately for a single setting.
            All_Specs_to_true();
        }


        /// <summary>
        /// Fetches the validation function stored for one input. A missing entry or a never-created
        /// dictionary makes the indexer throw, and the catch rethrows with this method's name
        /// prefixed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ValidationFunctionSingle Get_Input_ValidationFunction(int InputIndex)
        {
            if (InputIndex < 0
                || InputIndex >= maxInputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Input_ValidationFunction(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            try
            {
                return inputMap_validationFunc[InputIndex];
            }
            catch (Exception exc)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Input_ValidationFunction(). Error.\n"
                    + exc.Message);
            }
        }


        /// <summary>
        /// Stores or replaces the validation function for one input index. A null function is
        /// stored as given, and the dictionary is created on first use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Set_Input_ValidationFunction(int InputIndex, ValidationFunctionSingle validationFunc)
        {
            if (InputIndex < 0
                || InputIndex >= maxInputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Input_ValidationFunction(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            if (inputMap_validationFunc == null)
            {
                inputMap_validationFunc
                    = new Dictionary<int, ValidationFunctionSingle>();
            }
            inputMap_validationFunc[InputIndex] = validationFunc;
            // As with the other setters, All_Specs_to_true runs after each change.
            All_Specs_to_true();
        }


        /// <summary>
        /// Applies all validation settings of one input in a fixed order through the individual
        /// setters. The defaults allow a null matrix, 0 to 999 columns, 0 to 100000 rows, and no
        /// required, forbidden or structural column rules.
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
            // The range is checked outside the try, so this message reaches the caller with one
            // method prefix. A failure inside the try arrives with this method's name prefixed to
            // the failing call's message.
            if (InputIndex < 0
                || InputIndex >= maxInputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Input_ValidationParameters(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            try
            {
                // If any setter throws, the settings stored before it stay in place and the
                // remaining setters are not called; nothing is undone.
                Set_Input_IfNullPermitted(InputIndex, IfNullPermitted);
                Set_Input_MinColumnCount(InputIndex, MinColumnCount);
                Set_Input_MaxColumnCount(InputIndex, MaxColumnCount);
                Set_Input_MinRowCount(InputIndex, MinRowCount);
                Set_Input_MaxRowCount(InputIndex, MaxRowCount);
                Set_Input_ContainsFields(InputIndex, ContainsFields);
                Set_Input_ExcludesFields(InputIndex, ExcludesFields);
                Set_Input_TableFields(InputIndex, FieldsOfTable);
                //Must call All_Specs_to_true after finished calling methods.
                All_Specs_to_true();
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
        /// Reads back each setting of one input through the individual getters, in the same order
        /// the setter applies them. The first failing getter ends the read, and its error is
        /// rethrown with this method's name prefixed, so no out value reaches the caller.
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
                || InputIndex >= maxInputCount)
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
        /// Output counterpart of Set_Input_ValidationParameters, with the same defaults and the
        /// same order, for indices bounded by maxOutputCount rather than maxInputCount.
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
            // Checked before the try, so an out-of-range index fails before any output setting is
            // touched.
            if (OutputIndex < 0
                || OutputIndex >= maxOutputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Set_Output_ValidationParameters(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }
            try
            {
                // If a setter throws part way, the output settings stored before it remain and the
                // later ones, including the structure, are skipped.
                Set_Output_IfNullPermitted(OutputIndex, IfNullPermitted);
                Set_Output_MinColumnCount(OutputIndex, MinColumnCount);
                Set_Output_MaxColumnCount(OutputIndex, MaxColumnCount);
                Set_Output_MinRowCount(OutputIndex, MinRowCount);
                Set_Output_MaxRowCount(OutputIndex, MaxRowCount);
                Set_Output_ContainsFields(OutputIndex, ContainsFields);
                Set_Output_ExcludesFields(OutputIndex, ExcludesFields);
                // This goes through Set_Output_TableFields, which rejects an empty structure and
                // stores null as given, turning the structure check off. It also runs
                // All_Specs_to_true itself before the final call below.
                Set_Output_TableFields(OutputIndex, FieldsOfTable);
                //Must call All_Specs_to_true after finished calling methods.
                All_Specs_to_true();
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
        /// Reads back every setting of one output in the setter's order. Get_Output_TableFields
        /// throws when no structure entry exists for this index, so the whole read fails in that
        /// case even if every other setting is present.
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
                || OutputIndex >= maxOutputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Get_Output_ValidationParameters(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }

            // Each out parameter is assigned before the method can return normally; the only other
            // exit is the rethrow below.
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
        /// Checks the current matrix at InputIndex against the settings stored for that index
        /// alone. Each check runs only when its dictionary exists and holds the index. The column
        /// lists and the structure must also be non-null to be checked. A check that is not set
        /// neither passes nor fails anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Input_IfValid_InputSpecific(
             int InputIndex,
             out string Warnings)
        {
            // Two bounds apply: the index must be below maxInputCount, and, in the next test, it
            // must also fall within the entries actually present in inputMatrices.
            if (InputIndex < 0
                || InputIndex >= maxInputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_InputSpecific(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            // Count() here is the LINQ extension, so it works for whatever enumerable
            // inputMatrices holds.
            if (inputMatrices == null
                || InputIndex >= inputMatrices.Count())
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_InputSpecific(). Error.\n"
                    + "Input matrix is not set or input index > count of inputs.\n");
            }

            try
            {
                // Each failure appends a newline and its message without stopping, so all checks
                // run and the caller gets every failure at once. A non-empty result begins with a
                // newline.
                Warnings = "";
                bool bValid = true;

                // The matrix is read once, and this same reference is used by every check below.
                MatrixTable MatTVal = inputMatrices[InputIndex];

                // A null matrix fails this test only when a permission entry exists and is false;
                // with no entry for the index, null is not rejected here.
                if (inputMap_ifNullIsPermitted != null
                    && inputMap_ifNullIsPermitted.ContainsKey(InputIndex)
                    && MatTVal == null && !inputMap_ifNullIsPermitted[InputIndex])
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " = MatrixTable is = NULL. But input parameter\n" +
                    "\"IfNullPermitted\" of the corresponding input field is false. " +
                    "Calculation cannot perform.";
                    bValid = false;
                }

                if (inputMap_minColumnCount != null
                    && inputMap_minColumnCount.ContainsKey(InputIndex))
                {
                    // A null matrix fails every count check that is set, even when null is
                    // permitted above, so a stored minimum of 0 still rejects null. For example, a
                    // minimum of 3 against a matrix of 2 columns adds one warning and the result
                    // is false.
                    if (MatTVal == null
                        || MatTVal.ColumnCount < inputMap_minColumnCount[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Column Count is < MinColumnCount = "
                       + inputMap_minColumnCount[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                // A maximum of 0 is stored by the setters as "no ceiling", so it is not checked.
                if (inputMap_maxColumnCount != null
                    && inputMap_maxColumnCount.ContainsKey(InputIndex)
                    && inputMap_maxColumnCount[InputIndex] != 0)
                {
                    if (MatTVal == null
                        || MatTVal.ColumnCount > inputMap_maxColumnCount[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Column Count is > MaxColumnCount = "
                       + inputMap_maxColumnCount[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (inputMap_minRowCount != null
                    && inputMap_minRowCount.ContainsKey(InputIndex))
                {
                    // For example, a stored minimum of 1 row rejects a matrix with 0 rows and
                    // accepts one with 1 row.
                    if (MatTVal == null
                        || MatTVal.RowCount < inputMap_minRowCount[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Row Count is < MinRowCount = "
                       + inputMap_minRowCount[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                // A maximum of 0 is stored by the setters as "no ceiling", so it is not checked.
                if (inputMap_maxRowCount != null
                    && inputMap_maxRowCount.ContainsKey(InputIndex)
                    && inputMap_maxRowCount[InputIndex] != 0)
                {
                    // For example, a stored maximum of 100000 rejects a matrix of 100001 rows; the
                    // value equal to the maximum passes.
                    if (MatTVal == null
                        || MatTVal.RowCount > inputMap_maxRowCount[InputIndex])
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or its Row Count is > MaxRowCount = "
                       + inputMap_maxRowCount[InputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                // The presence test runs before the value is read, so a missing key never reaches
                // the indexer.
                if (inputMap_containFields != null
                    && inputMap_containFields.ContainsKey(InputIndex)
                    && inputMap_containFields[InputIndex] != null)
                {
                    // The stored list goes in as the first argument and the matrix's column names
                    // as the second. On a false result the warning reports that required columns
                    // are missing.
                    if (MatTVal == null ||
                        Vector<string>.IfV2containsV1(inputMap_containFields[InputIndex], MatTVal.ColumnNames) == false)
                    {
                        Warnings = Warnings + "\n" + 
                            "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or does not contain required columns\n"
                        + inputMap_containFields[InputIndex]
                        + "Calculation requires all of them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (inputMap_excludeFields != null
                    && inputMap_excludeFields.ContainsKey(InputIndex)
                    && inputMap_excludeFields[InputIndex] != null)
                {
                    // Any name shared by the forbidden list and the matrix's column names gives
                    // the intersection a non-zero nLength. For example, forbidding X against
                    // columns A and X fails.
                    if (MatTVal == null
                       || TextVector.Intersection(inputMap_excludeFields[InputIndex], 
                          MatTVal.ColumnNames).nLength > 0)
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or the matrix contains forbidden columns\n"
                        + inputMap_excludeFields[InputIndex]
                        + "Calculation requires to not have them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (inputMap_fieldsFrom != null
                    && inputMap_fieldsFrom.ContainsKey(InputIndex)
                    && inputMap_fieldsFrom[InputIndex] != null)
                {
                    // The matrix's own tableFields are compared with the required structure by
                    // TableFields.IsEqual, with true as its third argument. A null matrix fails
                    // without the comparison being made.
                    if (MatTVal == null ||
                        TableFields.IsEqual(MatTVal.tableFields, 
                                            inputMap_fieldsFrom[InputIndex], true) == false)
                    {
                        Warnings = Warnings + "\n" +
                    "Input matrix InputIndex = " + InputIndex + "."
                    + " MatrixTable is null or its tableFields are"
                    + " not the same as required column structure = \n"
                    + inputMap_fieldsFrom[InputIndex] + "\n."
                    + "Calculation cannot be performed.\n";
                        bValid = false;
                    }
                }

                // True only when no check above failed, in which case Warnings is still empty.
                return bValid;
            }
            catch (Exception exc)
            {
                // Failures from the matrix or helper calls are rethrown with this method's name
                // prefixed. The range and length errors above are thrown outside the try and get
                // no second prefix.
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_InputSpecific(). Error.\n"
                    + exc.Message);
            }
        }//end of method: bool Input_IfValid_InputSpecific(int InputIndex, out string Warnings)
      
        
        /// <summary>
        /// Checks the matrix at InputIndex against the node-wide limits shared by all inputs. The
        /// four count bounds have no presence test and are always applied to a non-null matrix; a
        /// null matrix fails here only when allInputs_ifNullIsPermitted is false or required or
        /// forbidden columns are set. This method has no structure check.
        /// Warnings follow the same rules as the input-specific check: they are empty on success
        /// and otherwise accumulate, each prefixed by a newline.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Input_IfValid_General(
            int InputIndex,
            out string Warnings)
        {
            if (InputIndex < 0
                || InputIndex >= maxInputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_General(). Error.\n"
                    + "Index of inputs (InputIndex) is outside the permitted range."
                    );
            }
            if (inputMatrices == null
                || InputIndex >= inputMatrices.Count())
            {
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_General(). Error.\n"
                    + "Input matrix is not set or input index > count of inputs.\n");
            }

            try
            {
                Warnings = "";
                bool bValid = true;

                MatrixTable MatTVal = inputMatrices[InputIndex];

                // Unlike the input-specific check, null permission here is one node-wide flag with
                // no presence test, so it applies to every input.
                if (MatTVal == null && allInputs_ifNullIsPermitted == false)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " = MatrixTable is = NULL. But input parameter\n" +
                    "\"IfNullPermitted\" of the input's validation class is false. " +
                    "Calculation cannot perform.";
                    bValid = false;
                }

                // For example, with allInputs_minColumnCount 0 and allInputs_maxColumnCount 999, any non-null matrix of 0 to 999
                // columns passes both column checks. A null matrix is judged by the null permission
                // above alone, and a maximum of 0 is "no ceiling", as the setters store it.
                if (MatTVal != null && MatTVal.ColumnCount < allInputs_minColumnCount)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Column Count is < MinColumnCount = "
                   + allInputs_minColumnCount +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }

                if (MatTVal != null && allInputs_maxColumnCount != 0 && MatTVal.ColumnCount > allInputs_maxColumnCount)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Column Count is > MaxColumnCount = "
                   + allInputs_maxColumnCount +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }


                // With allInputs_minRowCount 0, every non-null matrix passes this test.
                if (MatTVal != null && MatTVal.RowCount < allInputs_minRowCount)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Row Count is < MinRowCount = "
                   + allInputs_minRowCount +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }
                // No exemption for 0 is made here. For example, with allInputs_maxRowCount 0, a
                // non-null matrix of 5 rows fails.
                if (MatTVal != null && MatTVal.RowCount > allInputs_maxRowCount)
                {
                    Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                    + InputIndex + " MatrixTable is null or its Row Count is > MaxRowCount = "
                   + allInputs_maxRowCount +
                    ". Calculation cannot be performed.";
                    bValid = false;
                }

                // A non-null required list applies to every input. A null matrix fails whenever
                // the list is set, whatever allInputs_ifNullIsPermitted says.
                if (allInputs_containFields != null)
                {
                    if (MatTVal == null ||
                        Vector<string>.IfV2containsV1(allInputs_containFields, MatTVal.ColumnNames) == false)
                    {
                        Warnings = Warnings + "\n" + 
                          "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or does not contain required columns\n"
                        + allInputs_containFields
                        + "Calculation requires all of them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                // As with the required list, a set forbidden list rejects a null matrix outright.
                // Otherwise any shared column name gives the intersection a non-zero nLength and
                // fails the check.
                if (allInputs_excludeFields != null)
                {
                    if (MatTVal == null
                       || TextVector.Intersection(allInputs_excludeFields, MatTVal.ColumnNames).nLength > 0)
                    {
                        Warnings = Warnings + "\n" + "Input matrix InputIndex = "
                        + InputIndex + " MatrixTable is null or the matrix contains forbidden columns\n"
                        + allInputs_excludeFields
                        + "Calculation requires to not have them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                // Each check above only appends to Warnings, so the result is false if even one of
                // them failed.
                return bValid;
            }
            catch (Exception exc)
            {
                // Only failures inside the try are prefixed with this method's name; the index
                // errors above pass through unchanged.
                throw new Exception(
                    "NorviMex.Node.Input_IfValid_General(). Error.\n"
                    + exc.Message);
            }
        }//end of method: bool Input_IfValid_General(int InputIndex, out string Warnings)

        
        /// <summary>
        /// Output counterpart of the input-specific check. It reads the outputMap_ dictionaries and
        /// the matrix at OutputIndex in outputMatrices, with the same presence rules, the same
        /// order of checks and the same newline-prefixed warnings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Output_IfValid_OutputSpecific(int OutputIndex, out string Warnings)
        {
           if (OutputIndex < 0
                || OutputIndex >= maxOutputCount)
            {
                throw new Exception(
                    "NorviMex.Node.Output_IfValid_OutputSpecific(). Error.\n"
                    + "Index of outputs (OutputIndex) is outside the permitted range."
                    );
            }
            // The output collection can be shorter than maxOutputCount, so the index is checked against
            // its actual length as well.
            if (outputMatrices == null
                || OutputIndex >= outputMatrices.Count())
            {
                throw new Exception(
                    "NorviMex.Node.Output_IfValid_OutputSpecific(). Error.\n"
                    + "Output matrix is not set or output index >= count of outputs.\n");
            }

            try
            {
                Warnings = "";
                bool bValid = true;

                // Read once, so every check below judges the same output reference.
                MatrixTable MatTVal = outputMatrices[OutputIndex];

                // With no permission entry for this index, a null output is not rejected by this
                // test. Any count, column-list or structure check that is set will still reject
                // it.
                if (outputMap_ifNullIsPermitted != null
                    && outputMap_ifNullIsPermitted.ContainsKey(OutputIndex)
                    && MatTVal == null && !outputMap_ifNullIsPermitted[OutputIndex])
                {
                    Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                    + OutputIndex + " = MatrixTable is = NULL. But output parameter\n" +
                    "\"IfNullPermitted\" of the corresponding output is false. " +
                    "Calculation cannot perform.";
                    bValid = false;
                }

                if (outputMap_minColumnCount != null
                    && outputMap_minColumnCount.ContainsKey(OutputIndex))
                {
                    // For example, a stored minimum of 2 columns against an output with 1 column
                    // adds a warning and makes the result false, while later checks still run.
                    if (MatTVal == null
                        || MatTVal.ColumnCount < outputMap_minColumnCount[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Column Count is < MinColumnCount = "
                       + outputMap_minColumnCount[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                // A maximum of 0 is stored by the setters as "no ceiling", so it is not checked.
                if (outputMap_maxColumnCount != null
                    && outputMap_maxColumnCount.ContainsKey(OutputIndex)
                    && outputMap_maxColumnCount[OutputIndex] != 0)
                {
                    if (MatTVal == null
                        || MatTVal.ColumnCount > outputMap_maxColumnCount[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Column Count is > MaxColumnCount = "
                       + outputMap_maxColumnCount[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (outputMap_minRowCount != null
                    && outputMap_minRowCount.ContainsKey(OutputIndex))
                {
                    // A null output fails here even with a stored minimum of 0, because the null
                    // test comes first.
                    if (MatTVal == null
                        || MatTVal.RowCount < outputMap_minRowCount[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Row Count is < MinRowCount = "
                       + outputMap_minRowCount[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }

                // A maximum of 0 is stored by the setters as "no ceiling", so it is not checked.
                if (outputMap_maxRowCount != null
                    && outputMap_maxRowCount.ContainsKey(OutputIndex)
                    && outputMap_maxRowCount[OutputIndex] != 0)
                {
                    // For example, a stored maximum of 10 rows rejects an output of 11 rows; 10
                    // rows pass.
                    if (MatTVal == null
                        || MatTVal.RowCount > outputMap_maxRowCount[OutputIndex])
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or its Row Count is > MaxRowCount = "
                       + outputMap_maxRowCount[OutputIndex] +
                        ". Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (outputMap_containFields != null
                    && outputMap_containFields.ContainsKey(OutputIndex)
                    && outputMap_containFields[OutputIndex] != null)
                {
                    // The stored list is the first argument and the output's column names the
                    // second, the same argument order as in the input checks.
                    if (MatTVal == null ||
                        Vector<string>.IfV2containsV1(outputMap_containFields[OutputIndex], MatTVal.ColumnNames) == false)
                    {
                        Warnings = Warnings + "\n" + 
                            "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or does not contain required columns\n"
                        + outputMap_containFields[OutputIndex]
                        + "Calculation requires all of them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (outputMap_excludeFields != null
                    && outputMap_excludeFields.ContainsKey(OutputIndex)
                    && outputMap_excludeFields[OutputIndex] != null)
                {
                    // An output sharing any name with the forbidden list gives a non-zero nLength
                    // and fails; for example, forbidding B against columns A and B fails.
                    if (MatTVal == null
                       || TextVector.Intersection(outputMap_excludeFields[OutputIndex], 
                           MatTVal.ColumnNames).nLength > 0)
                    {
                        Warnings = Warnings + "\n" + "Output matrix OutputIndex = "
                        + OutputIndex + " MatrixTable is null or the matrix contains forbidden columns\n"
                        + outputMap_excludeFields[OutputIndex]
                        + "Calculation requires to not have them. Calculation cannot be performed.";
                        bValid = false;
                    }
                }


                if (outputMap_fieldsFrom != null
                    && outputMap_fieldsFrom.ContainsKey(OutputIndex)
                    && outputMap_fieldsFrom[OutputIndex] != null)
                {
                    // The structure stored through Set_Output_TableFields is compared with the
                    // output's tableFields. A null stored value skips this test entirely because
                    // of the condition above.
                    if (MatTVal == null ||
                        TableFields.IsEqual(MatTVal.tableFields, outputMap_fieldsFrom[OutputIndex], true) == false)
                    {
                        Warnings = Warnings + "\n" +
                    "Output matrix OutputIndex = " + OutputIndex + "."
                    + " MatrixTable is null or its tableFields are"
                    + " not the same as required column structure = \n"
                    + outputMap_fieldsFrom[OutputIndex] + "\n."
                    + "Calculation cannot be performed.\n";
                        bValid = false;
                    }
                }

                // True only when no check failed, in which case Warnings is still empty.
                return bValid;
           }
            catch (Exception exc)
            {
                // Failures from the matrix or helper calls are rethrown with this method's name
                // prefixed; the index errors above are thrown before the try.
                throw new Exception(
                    "NorviMex.Node.Output_IfValid_OutputSpecific(). Error.\n"
                    + exc.Message);
            }
        }//end of method: bool Output_IfValid_OutputSpecific(int OutputIndex, out string Warnings)
    }//end class: NorviMex.Node
}//end of namespace
