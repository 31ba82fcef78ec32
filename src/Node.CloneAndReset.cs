/*
 * Builds a multi-line text report of a node's settings, makes a copy of a node, tells whether a
 * node's inputs are all older than its last run, and clears per-run state. ToString goes through
 * the name, functions, hooks, timing settings and the per-input and per-output rule tables in a
 * fixed order, adding a label and a value for each set item. CloneNW copies each setting into a
 * new Node, rebuilding hook lists and rule tables key by key, and lets a Network make the copies
 * of input sources; Clone calls it with no network. ResetNode and the obsolete reader setter both
 * end in ResetRuntimeState, which clears cached per-run values but leaves the settings alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace NorviMex
{
    public partial class Node
    {
        /// <summary>
        /// Each line of the report is text from eyj01t0av, chosen by a number, followed by a value.
        /// String concatenation calls ToString on the value, and a null value leaves just the
        /// label. CalculationFunction, inputSources and outputSinks are used with no null check, so
        /// all three must be set before this is called. Optional parts (hooks, handlers and table
        /// entries) add lines only when they are present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            var res = new StringBuilder();
            // Name and description come first. A null name or description gives a line holding
            // only its label.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40164) + NodeName);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40188) + NodeDescription);
            // Only the method name of CalculationFunction is shown, not its target object or its
            // full signature.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40218) + CalculationFunction.Method.Name);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40250) + NumUnnamedFunctions);
            // No value is added here, so this line serves only as a label between parts of the
            // report.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40308));
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40376) + maxOutputCount);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40402) + maxInputCount);
            // This value and Function are joined through their own ToString, whatever their type
            // gives.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40428) + allInputs_customReaderFunc);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40456) + Function);
            // The list is built only to test whether any of the six hooks has a handler. When none
            // do, the whole hook part, with its heading, is left out.
            if ((new List<object> { BeforeReadingInputs, AfterReadingInputsBeforeValidation, AfterValidatingInputsBeforeNodeExecution, AfterNodeExecutionBeforeValidatingOutputs, AfterValidatingOutputsBeforeWriting, AfterWritingAllOutputs }).Any(x => x != null))
            {
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40484));
                // The null check sits in the loop condition, so a hook with no handlers skips the
                // loop. The i == 0 test writes that hook's heading once, just before its first
                // handler. Each handler gets a zero-based position and its method name; two
                // handlers A and B give lines for 0 A and 1 B.
                for (int i = 0; (BeforeReadingInputs != null) && (i < BeforeReadingInputs.GetInvocationList().Length); i++)
                {
                    if (i == 0) res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40558));
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40602) + i + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40608) + BeforeReadingInputs.GetInvocationList()[i].Method.Name);
                }

                // The other five hooks follow the same pattern, in the same order as the list
                // tested above.
                for (int i = 0; (AfterReadingInputsBeforeValidation != null) && (i < AfterReadingInputsBeforeValidation.GetInvocationList().Length); i++)
                {
                    if (i == 0) res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40616));
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40690) + i + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40696) + AfterReadingInputsBeforeValidation.GetInvocationList()[i].Method.Name);
                }

                for (int i = 0; (AfterValidatingInputsBeforeNodeExecution != null) && (i < AfterValidatingInputsBeforeNodeExecution.GetInvocationList().Length); i++)
                {
                    if (i == 0) res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40704));
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40790) + i + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40796) + AfterValidatingInputsBeforeNodeExecution.GetInvocationList()[i].Method.Name);
                }

                for (int i = 0; (AfterNodeExecutionBeforeValidatingOutputs != null) && (i < AfterNodeExecutionBeforeValidatingOutputs.GetInvocationList().Length); i++)
                {
                    if (i == 0) res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40804));
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40892) + i + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40898) + AfterNodeExecutionBeforeValidatingOutputs.GetInvocationList()[i].Method.Name);
                }

                for (int i = 0; (AfterValidatingOutputsBeforeWriting != null) && (i < AfterValidatingOutputsBeforeWriting.GetInvocationList().Length); i++)
                {
                    if (i == 0) res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40906));
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40982) + i + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40988) + AfterValidatingOutputsBeforeWriting.GetInvocationList()[i].Method.Name);
                }

                for (int i = 0; (AfterWritingAllOutputs != null) && (i < AfterWritingAllOutputs.GetInvocationList().Length); i++)
                {
                    if (i == 0) res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(40996));
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41046) + i + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41052) + AfterWritingAllOutputs.GetInvocationList()[i].Method.Name);
                }
            }

            // This starts the execution part. OnNodeExecution is shown with Method.ToString(),
            // which gives the full method signature rather than just the name used for the hooks.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41060));
            if (OnNodeExecution != null)
            {
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41150) + OnNodeExecution.Method.ToString());
            }

            // The four timing values are printed as they are, even when unset.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41206) + StartTimeOfTimedExecution);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41262) + ExecutionTimeInterval);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41318) + TimeLimitForSingleExecution);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41368) + MaxNumberOfTimedExecutions);
            // The exception handler, with its own heading, appears only when one is set.
            if (OnNodeExecutionException != null)
            {
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41418));
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41510) + OnNodeExecutionException.Method.Name);
            }

            // Input sources are numbered from 1 by i + 1, and each is described by its own
            // ToString. Three sources give lines numbered 1, 2 and 3.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41570));
            for (int i = 0; i < inputSources.Count; i++)
            {
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41602) + (i + 1) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41618) + inputSources[i].ToString());
            }

            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41626));
            // Only keys 0 to inputSources.Count - 1 are shown, whatever maxInputCount holds. A missing
            // key simply adds no line for that rule.
            for (int i = 0; i < inputSources.Count; i++)
            {
                // The heading shows 1 + i, but the tables below are read with key i. The input
                // shown as 1 reports the rules stored under key 0.
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41704) + (1 + i) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41720));
                // Each rule table can be null or can lack the key. Either case skips the line, so
                // an input with no rules shows only its heading.
                if (inputMap_validationFunc != null && inputMap_validationFunc.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41726) + inputMap_validationFunc[i].Method.Name);
                }

                if (inputMap_ifNullIsPermitted != null && inputMap_ifNullIsPermitted.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41788) + inputMap_ifNullIsPermitted[i]);
                }

                if (inputMap_minColumnCount != null && inputMap_minColumnCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41842) + inputMap_minColumnCount[i]);
                }

                if (inputMap_maxColumnCount != null && inputMap_maxColumnCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41884) + inputMap_maxColumnCount[i]);
                }

                if (inputMap_minRowCount != null && inputMap_minRowCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41926) + inputMap_minRowCount[i]);
                }

                if (inputMap_maxRowCount != null && inputMap_maxRowCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41962) + inputMap_maxRowCount[i]);
                }

                // The three text and field tables can also hold null under a present key. That
                // case is skipped too, which cannot happen in the bool and int tables above.
                if (inputMap_containFields != null && inputMap_containFields.ContainsKey(i) && inputMap_containFields[i] != null)
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(41998) + inputMap_containFields[i]);
                }

                if (inputMap_fieldsFrom != null && inputMap_fieldsFrom.ContainsKey(i) && inputMap_fieldsFrom[i] != null)
                {
                    // For field sources only ColumnNames is printed, not the whole TableFields
                    // object.
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42050) + inputMap_fieldsFrom[i].ColumnNames);
                }

                if (inputMap_excludeFields != null && inputMap_excludeFields.ContainsKey(i) && inputMap_excludeFields[i] != null)
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42092) + inputMap_excludeFields[i]);
                }
            }

            // The writing part follows the execution part line for line: handler signature, the
            // four timing values, then the exception handler if one is set.
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42144));
            if (OnOutputWriting != null)
            {
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42234) + OnOutputWriting.Method.ToString());
            }

            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42292) + StartTimeOfTimedWriting);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42350) + WritingTimeInterval);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42408) + TimeLimitForSingleWriting);
            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42460) + MaxNumberOfTimedWritings);
            if (OnOutputWritingException != null)
            {
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42512));
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42606) + OnOutputWritingException.Method.Name);
            }

            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42666));
            // Outputs follow the same pattern: they are shown from 1, and their rules are keyed
            // from 0 up to outputSinks.Count - 1.
            for (int i = 0; i < outputSinks.Count; i++)
            {
                // Output sinks are numbered from 1 and described by their own ToString, like the
                // input sources.
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42696) + (i + 1) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42714) + outputSinks[i].ToString());
            }

            res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42722));
            for (int i = 0; i < outputSinks.Count; i++)
            {
                // The per-output heading shows i + 1 while the rules are read with key i, matching
                // the inputs.
                res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42802) + (i + 1) + ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42820));
                if (outputMap_validationFunc != null && outputMap_validationFunc.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42826) + outputMap_validationFunc[i].Method.Name);
                }

                if (outputMap_ifNullIsPermitted != null && outputMap_ifNullIsPermitted.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42888) + outputMap_ifNullIsPermitted[i]);
                }

                if (outputMap_minColumnCount != null && outputMap_minColumnCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42942) + outputMap_minColumnCount[i]);
                }

                if (outputMap_maxColumnCount != null && outputMap_maxColumnCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(42984) + outputMap_maxColumnCount[i]);
                }

                if (outputMap_minRowCount != null && outputMap_minRowCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43026) + outputMap_minRowCount[i]);
                }

                if (outputMap_maxRowCount != null && outputMap_maxRowCount.ContainsKey(i))
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43062) + outputMap_maxRowCount[i]);
                }

                if (outputMap_containFields != null && outputMap_containFields.ContainsKey(i) && outputMap_containFields[i] != null)
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43098) + outputMap_containFields[i]);
                }

                // As for inputs, only ColumnNames is shown for an output's field source.
                if (outputMap_fieldsFrom != null && outputMap_fieldsFrom.ContainsKey(i) && outputMap_fieldsFrom[i] != null)
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43150) + outputMap_fieldsFrom[i].ColumnNames);
                }

                if (outputMap_excludeFields != null && outputMap_excludeFields.ContainsKey(i) && outputMap_excludeFields[i] != null)
                {
                    res.AppendLine(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43194) + outputMap_excludeFields[i]);
                }
            }

            // Every line was added by AppendLine, so the result ends with a line break.
            return res.ToString();
        }

        /// <summary>
        /// Creates a new Node with the parameterless constructor and fills it from this one. The
        /// inputSources and outputSinks of the new node receive Add calls without being assigned
        /// first, so the constructor must leave them as lists. Delegates, the data store and plain
        /// values are assigned directly and shared with the original. Rule vectors, field sources,
        /// input sources and output sinks go through a Clone call. When NW is given, input sources
        /// are copied through NW.Clone_InputSource; output sinks are not affected by NW.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Node CloneNW(Network NW = null)
        {
            var newNode = new Node();
            newNode.NodeName = NodeName;
            newNode.NodeDescription = NodeDescription;
            // Delegates are assigned, not rebuilt, so both nodes call the same method on the same
            // target object.
            newNode.CalculationFunction = CalculationFunction;
            newNode.readerFunction__DEPRECATED = readerFunction__DEPRECATED;
            newNode.NumUnnamedFunctions = NumUnnamedFunctions;
            newNode.maxOutputCount = maxOutputCount;
            newNode.maxInputCount = maxInputCount;
            newNode.allInputs_customReaderFunc = allInputs_customReaderFunc;
            newNode.Function = Function;
            // The rules for all inputs and outputs, their functions, the data store and the inputs
            // set by SetInput are copied too, so that the copy runs the same way. The array of
            // inputs is a copy of its own; the tables in it are shared.
            newNode.allInputs_ifNullIsPermitted = allInputs_ifNullIsPermitted;
            newNode.allInputs_containFields = allInputs_containFields == null ? null : allInputs_containFields.Clone();
            newNode.allInputs_excludeFields = allInputs_excludeFields == null ? null : allInputs_excludeFields.Clone();
            newNode.allInputs_minColumnCount = allInputs_minColumnCount;
            newNode.allInputs_maxColumnCount = allInputs_maxColumnCount;
            newNode.allInputs_minRowCount = allInputs_minRowCount;
            newNode.allInputs_maxRowCount = allInputs_maxRowCount;
            newNode.allInputs_validationFunc = allInputs_validationFunc;
            newNode.allOutputs_ifNullIsPermitted = allOutputs_ifNullIsPermitted;
            newNode.allOutputs_containFields = allOutputs_containFields == null ? null : allOutputs_containFields.Clone();
            newNode.allOutputs_excludeFields = allOutputs_excludeFields == null ? null : allOutputs_excludeFields.Clone();
            newNode.allOutputs_minColumnCount = allOutputs_minColumnCount;
            newNode.allOutputs_maxColumnCount = allOutputs_maxColumnCount;
            newNode.allOutputs_minRowCount = allOutputs_minRowCount;
            newNode.allOutputs_maxRowCount = allOutputs_maxRowCount;
            newNode.allOutputs_validationFunc = allOutputs_validationFunc;
            newNode.allOutputs_customWriterFunc = allOutputs_customWriterFunc;
            // The data store is assigned with no Clone call, so the two nodes share it. The
            // connection string and the log-table flag are simply copied over.
            newNode.nodeDataStore = nodeDataStore;
            newNode.connectionString = connectionString;
            newNode.getTimeStampsFromLogTable = getTimeStampsFromLogTable;
            newNode.inputMatrices = inputMatrices == null ? null : (MatrixTable[])inputMatrices.Clone();
            // Rather than assigning each multicast delegate, every entry of its invocation list is
            // added with += in order. The copy ends up with the same handlers in the same order,
            // and a handler listed twice is added twice. Each entry is cast to NodeHandler, so
            // every handler in these lists must be of that type.
            if ((new List<object> { BeforeReadingInputs, AfterReadingInputsBeforeValidation, AfterValidatingInputsBeforeNodeExecution, AfterNodeExecutionBeforeValidatingOutputs, AfterValidatingOutputsBeforeWriting, AfterWritingAllOutputs }).Any(x => x != null))
            {
                for (int i = 0; (BeforeReadingInputs != null) && (i < BeforeReadingInputs.GetInvocationList().Length); i++)
                {
                    newNode.BeforeReadingInputs += (NodeHandler)BeforeReadingInputs.GetInvocationList()[i];
                }

                for (int i = 0; (AfterReadingInputsBeforeValidation != null) && (i < AfterReadingInputsBeforeValidation.GetInvocationList().Length); i++)
                {
                    newNode.AfterReadingInputsBeforeValidation += (NodeHandler)AfterReadingInputsBeforeValidation.GetInvocationList()[i];
                }

                for (int i = 0; (AfterValidatingInputsBeforeNodeExecution != null) && (i < AfterValidatingInputsBeforeNodeExecution.GetInvocationList().Length); i++)
                {
                    newNode.AfterValidatingInputsBeforeNodeExecution += (NodeHandler)AfterValidatingInputsBeforeNodeExecution.GetInvocationList()[i];
                }

                for (int i = 0; (AfterNodeExecutionBeforeValidatingOutputs != null) && (i < AfterNodeExecutionBeforeValidatingOutputs.GetInvocationList().Length); i++)
                {
                    newNode.AfterNodeExecutionBeforeValidatingOutputs += (NodeHandler)AfterNodeExecutionBeforeValidatingOutputs.GetInvocationList()[i];
                }

                for (int i = 0; (AfterValidatingOutputsBeforeWriting != null) && (i < AfterValidatingOutputsBeforeWriting.GetInvocationList().Length); i++)
                {
                    newNode.AfterValidatingOutputsBeforeWriting += (NodeHandler)AfterValidatingOutputsBeforeWriting.GetInvocationList()[i];
                }

                for (int i = 0; (AfterWritingAllOutputs != null) && (i < AfterWritingAllOutputs.GetInvocationList().Length); i++)
                {
                    newNode.AfterWritingAllOutputs += (NodeHandler)AfterWritingAllOutputs.GetInvocationList()[i];
                }
            }

            // OnNodeExecution is assigned even when null, which clears any value the constructor
            // set.
            newNode.OnNodeExecution = OnNodeExecution;
            newNode.StartTimeOfTimedExecution = StartTimeOfTimedExecution;
            newNode.ExecutionTimeInterval = ExecutionTimeInterval;
            newNode.TimeLimitForSingleExecution = TimeLimitForSingleExecution;
            newNode.MaxNumberOfTimedExecutions = MaxNumberOfTimedExecutions;
            // The exception handler is assigned only when the original has one, so otherwise the
            // new node keeps whatever its constructor gave it.
            if (OnNodeExecutionException != null)
            {
                newNode.OnNodeExecutionException = OnNodeExecutionException;
            }
            // Sources are added in the same order, so positions, and therefore the rule-table
            // keys, still match.
            for (int i = 0; i < inputSources.Count; i++)
            {
                if (NW != null)
                {
                    // A network, when given, makes each copy through Clone_InputSource. Without
                    // one, each source clones itself.
                    newNode.inputSources.Add(NW.Clone_InputSource(inputSources[i]));
                }

                else
                {
                    newNode.inputSources.Add(inputSources[i].Clone());
                }
            }

            // Each rule table is rebuilt at i == 0, so a new table exists only when there is at
            // least one input source. With zero sources the new node keeps the constructor's value
            // for every table. Only keys 0 to inputSources.Count - 1 are copied: with 2 sources
            // and keys {0, 1, 5}, the copy holds {0, 1}. A key missing from the original stays
            // missing.
            for (int i = 0; i < inputSources.Count; i++)
            {
                if (inputMap_validationFunc != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_validationFunc = new Dictionary<int, ValidationFunctionSingle>();
                    }

                    if (inputMap_validationFunc.ContainsKey(i))
                    {
                        // Validation functions are delegates and are shared, not cloned.
                        newNode.inputMap_validationFunc[i] = inputMap_validationFunc[i];
                    }
                }

                if (inputMap_ifNullIsPermitted != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_ifNullIsPermitted = new Dictionary<int, bool>();
                    }

                    if (inputMap_ifNullIsPermitted.ContainsKey(i))
                    {
                        newNode.inputMap_ifNullIsPermitted[i] = inputMap_ifNullIsPermitted[i];
                    }
                }

                if (inputMap_minColumnCount != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_minColumnCount = new Dictionary<int, int>();
                    }

                    if (inputMap_minColumnCount.ContainsKey(i))
                    {
                        newNode.inputMap_minColumnCount[i] = inputMap_minColumnCount[i];
                    }
                }

                if (inputMap_maxColumnCount != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_maxColumnCount = new Dictionary<int, int>();
                    }

                    if (inputMap_maxColumnCount.ContainsKey(i))
                    {
                        newNode.inputMap_maxColumnCount[i] = inputMap_maxColumnCount[i];
                    }
                }

                if (inputMap_minRowCount != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_minRowCount = new Dictionary<int, int>();
                    }

                    if (inputMap_minRowCount.ContainsKey(i))
                    {
                        newNode.inputMap_minRowCount[i] = inputMap_minRowCount[i];
                    }
                }

                if (inputMap_maxRowCount != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_maxRowCount = new Dictionary<int, int>();
                    }

                    if (inputMap_maxRowCount.ContainsKey(i))
                    {
                        newNode.inputMap_maxRowCount[i] = inputMap_maxRowCount[i];
                    }
                }

                if (inputMap_containFields != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_containFields = new Dictionary<int, TextVector>();
                    }

                    if (inputMap_containFields.ContainsKey(i))
                    {
                        // A key that holds null keeps its key with a null value, so the copy has
                        // the same keys. Clone is called only on an entry that is not null.
                        if (inputMap_containFields[i] == null)
                        {
                            newNode.inputMap_containFields[i] = null;
                        }

                        else
                        {
                            newNode.inputMap_containFields[i] = inputMap_containFields[i].Clone();
                        }
                    }
                }

                if (inputMap_fieldsFrom != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_fieldsFrom = new Dictionary<int, TableFields>();
                    }

                    if (inputMap_fieldsFrom.ContainsKey(i))
                    {
                        if (inputMap_fieldsFrom[i] == null)
                        {
                            newNode.inputMap_fieldsFrom[i] = null;
                        }

                        else
                        {
                            // Field sources are copied with their own Clone, the same way as the
                            // text vectors.
                            newNode.inputMap_fieldsFrom[i] = inputMap_fieldsFrom[i].Clone();
                        }
                    }
                }

                if (inputMap_excludeFields != null)
                {
                    if (i == 0)
                    {
                        newNode.inputMap_excludeFields = new Dictionary<int, TextVector>();
                    }

                    if (inputMap_excludeFields.ContainsKey(i))
                    {
                        if (inputMap_excludeFields[i] == null)
                        {
                            newNode.inputMap_excludeFields[i] = null;
                        }

                        else
                        {
                            newNode.inputMap_excludeFields[i] = inputMap_excludeFields[i].Clone();
                        }
                    }
                }
            }

            // The writing settings are copied the same way as the execution settings above,
            // including keeping the constructor's exception handler when the original has none.
            newNode.OnOutputWriting = OnOutputWriting;
            newNode.StartTimeOfTimedWriting = StartTimeOfTimedWriting;
            newNode.WritingTimeInterval = WritingTimeInterval;
            newNode.TimeLimitForSingleWriting = TimeLimitForSingleWriting;
            newNode.MaxNumberOfTimedWritings = MaxNumberOfTimedWritings;
            if (OnOutputWritingException != null)
            {
                newNode.OnOutputWritingException = OnOutputWritingException;
            }
            // Sinks are copied with their own Clone in the original order, whether or not a
            // network was passed.
            for (int i = 0; i < outputSinks.Count; i++)
            {
                newNode.outputSinks.Add(outputSinks[i].Clone());
            }

            // Output rules follow the same key range as the input rules, 0 to outputSinks.Count
            // - 1. Other keys are not copied.
            for (int i = 0; i < outputSinks.Count; i++)
            {
                // Each output table goes through the same steps as the input tables: it is created
                // at i == 0, keys are copied only when present, and null vector or field entries
                // stay null.
                if (outputMap_validationFunc != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_validationFunc = new Dictionary<int, ValidationFunctionSingle>();
                    }

                    if (outputMap_validationFunc.ContainsKey(i))
                    {
                        newNode.outputMap_validationFunc[i] = outputMap_validationFunc[i];
                    }
                }

                if (outputMap_ifNullIsPermitted != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_ifNullIsPermitted = new Dictionary<int, bool>();
                    }

                    if (outputMap_ifNullIsPermitted.ContainsKey(i))
                    {
                        newNode.outputMap_ifNullIsPermitted[i] = outputMap_ifNullIsPermitted[i];
                    }
                }

                if (outputMap_minColumnCount != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_minColumnCount = new Dictionary<int, int>();
                    }

                    if (outputMap_minColumnCount.ContainsKey(i))
                    {
                        newNode.outputMap_minColumnCount[i] = outputMap_minColumnCount[i];
                    }
                }

                if (outputMap_maxColumnCount != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_maxColumnCount = new Dictionary<int, int>();
                    }

                    if (outputMap_maxColumnCount.ContainsKey(i))
                    {
                        newNode.outputMap_maxColumnCount[i] = outputMap_maxColumnCount[i];
                    }
                }

                if (outputMap_minRowCount != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_minRowCount = new Dictionary<int, int>();
                    }

                    if (outputMap_minRowCount.ContainsKey(i))
                    {
                        newNode.outputMap_minRowCount[i] = outputMap_minRowCount[i];
                    }
                }

                if (outputMap_maxRowCount != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_maxRowCount = new Dictionary<int, int>();
                    }

                    if (outputMap_maxRowCount.ContainsKey(i))
                    {
                        newNode.outputMap_maxRowCount[i] = outputMap_maxRowCount[i];
                    }
                }

                // Text-vector entries are cloned one by one, with null entries kept as null under
                // their key.
                if (outputMap_containFields != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_containFields = new Dictionary<int, TextVector>();
                    }

                    if (outputMap_containFields.ContainsKey(i))
                    {
                        if (outputMap_containFields[i] == null)
                        {
                            newNode.outputMap_containFields[i] = null;
                        }

                        else
                        {
                            newNode.outputMap_containFields[i] = outputMap_containFields[i].Clone();
                        }
                    }
                }

                if (outputMap_fieldsFrom != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_fieldsFrom = new Dictionary<int, TableFields>();
                    }

                    if (outputMap_fieldsFrom.ContainsKey(i))
                    {
                        if (outputMap_fieldsFrom[i] == null)
                        {
                            newNode.outputMap_fieldsFrom[i] = null;
                        }

                        else
                        {
                            newNode.outputMap_fieldsFrom[i] = outputMap_fieldsFrom[i].Clone();
                        }
                    }
                }

                if (outputMap_excludeFields != null)
                {
                    if (i == 0)
                    {
                        newNode.outputMap_excludeFields = new Dictionary<int, TextVector>();
                    }

                    if (outputMap_excludeFields.ContainsKey(i))
                    {
                        if (outputMap_excludeFields[i] == null)
                        {
                            newNode.outputMap_excludeFields[i] = null;
                        }

                        else
                        {
                            newNode.outputMap_excludeFields[i] = outputMap_excludeFields[i].Clone();
                        }
                    }
                }
            }

            // The new node gets no part of the runtime state cleared by ResetRuntimeState. Only
            // settings, hooks, sources, sinks and rule tables are copied.
            return newNode;
        }

        /// <summary>
        /// This is the public copy. It passes no network, so every input source is copied by its
        /// own Clone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Node Clone()
        {
            return CloneNW(NW: null);
        }

        /// <summary>
        /// Returns true only when every input source has a timestamp strictly earlier than
        /// StartTimeOfLastExecution. It returns false when there is no last start, no source list,
        /// any source without a timestamp, or any source timestamped at or after the last start.
        /// For example, with a last start of 10:00, inputs at 09:00 and 09:30 give true, while one
        /// input at 10:00 gives false. An empty source list skips the loop and gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsStale()
        {

            if (StartTimeOfLastExecution == null)
            {
                return (false); // We assume that the node is not stale;
            }


            if (inputSources == null)
            {
                return (false); // We assume that the node is not stale;
            }

            // Value is read only after the null check above, so it cannot throw here.
            var thresholdTime = StartTimeOfLastExecution.Value;
            foreach (var inputSource in inputSources)
            {
                // A single source with no timestamp ends the test at once with false, whatever the
                // other sources hold.
                if (!inputSource.InputTimestamp.HasValue)
                {
                    return (false);
                }

                int comparisonResult;
                // DateTime.Compare returns zero for equal times and a positive value when the
                // input is later. So >= 0 means the input is at least as new as the last start,
                // and the node is not stale.
                comparisonResult = DateTime.Compare(inputSource.InputTimestamp.Value, thresholdTime);
                if (comparisonResult >= 0)
                {
                    return (false);
                }
            }

            // This is reached only if no source returned early, including when the list is empty.
            return (true);

        }

        /// <summary>
        /// Sets the reader vector, the start times of the last block and of the last execution, the
        /// reading-failure flag and the calculating flag back to null. No setting, hook, source,
        /// sink or rule table is changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResetRuntimeState()
        {
            this.readerFunctionVector = null;
            startTimeOfLastBlockCalculation = null;
            startTimeOfLastExecution = null;
            ReadingInputsFailed = null;
            IsCalculatingTheNextBlock = null;
        }

        /// <summary>
        /// Resets the node by setting the relevant attributes back to their default values. 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetNode()
        {
            // Only per-run state is cleared. Settings, hooks and sources stay as they are.
            ResetRuntimeState();
        }

#pragma warning disable 0612

        /// <summary>
        /// Looks up the obsolete per-input reader. The index is checked against maxInputCount first
        /// and then read from inputMap_CustomReaderFunc. Any failure in that read is caught, such
        /// as a missing key or a null dictionary, and rethrown as a plain Exception carrying a
        /// fixed label and the original message. For example, with maxInputCount 3, inputId 3 fails
        /// the range check, while inputId 2 with no stored reader fails in the lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        private ReaderFunctionSingleInput GetReaderFunctionByInputIndex(int inputId)
        {
            // A valid inputId runs from 0 to maxInputCount - 1. The bound comes from maxInputCount, not
            // from how many readers are stored.
            if (inputId < 0 || inputId >= maxInputCount)
            {
                {
                    // An index out of range throws before the dictionary is touched.
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43246));
                }
            }
            try
            {
#pragma warning disable 0612

                // The indexer throws for a missing key instead of returning null, which sends that
                // case to the catch below.
                return (inputMap_CustomReaderFunc[inputId]);
#pragma warning restore 0612
            }
            catch (Exception e)
            {
                {
                    // The new exception gets only the original message, not the original
                    // exception.
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43354) + e.Message);
                }
            }
        }

        /// <summary>
        /// Stores a reader for one input index after the same range check as the getter, then
        /// clears runtime state. Passing null stores null under that key. An existing entry for the
        /// index is overwritten.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete]
        private void SetReaderFunctionByInputIndex(int inputId, ReaderFunctionSingleInput readerFunction_)
        {
            if (inputId < 0 || inputId >= maxInputCount)
            {
                {
                    throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43420));
                }
            }

#pragma warning disable 0612

            // The dictionary is created the first time a reader is set, so the getter can find it
            // null before that.
            if (inputMap_CustomReaderFunc == null)
            {
                inputMap_CustomReaderFunc = new Dictionary<int, ReaderFunctionSingleInput>();
            }

            inputMap_CustomReaderFunc[inputId] = readerFunction_;
#pragma warning restore 0612
            // The reset comes after the store and is skipped when the range check throws, so a
            // rejected index changes nothing. A stored reader always clears the cached reader
            // vector and the last-run times.
            ResetRuntimeState();
        }
#pragma warning restore 0612
    }
}
