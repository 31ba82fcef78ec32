using System;
using System.Collections.Generic;
using System.Linq;

// This class defines the basic components and functionality of any node in a NorviMex Node Network
// A Node represents a basic functional unit and has, at its core, 0 or more data input fields, 0 or more data output fields, and a generic data processing function 
// The data processing function is specified by the NodeFunction parameter
// The Input/Output fields are special matrix data fields that are represented internally using the following list of variables: 
//   1) MatrixTable[] inputMatrices; 2) MatrixTable[] outputMatrices;

namespace NorviMex
{
	public partial class Node
	{
        // This integer-valued constant denotes the default maximum number of inputs a node can have
        private const int default_max_input_count                           = 999;
        
        // This integer-valued constant denotes the default maximum number of outputs a node can have
        private const int default_max_output_count                          = 999;
        
        // This integer-valued constant denotes the default absolute maximum number of rows of any matrix table
        private const int default_max_row_count                             = 100000;
        
        // This variable denotes the node's current inputs
        private MatrixTable[] inputMatrices;
        
        // This variable denotes the node's current outputs
        private MatrixTable[] outputMatrices;

        // This coded-variable denotes the node's function and the data fields that the inputs/outputs should have in order for the function to be executed
        private NodeFunction node;

        // This string-valued variable denotes the node's instance name; used for logging in a table in the database
        private string nodeName;
        
        // This string-valued variable denotes the node's network name; used for logging and loading from a table in the database
        private string networkName;
        
        // This variable denotes the node's calculation instance. The node performs calculaitons according to the rules inside this object
        private TableRow calcInstance;
        
        // This nullable-DateTime variable denotes the date/time that the node's last execution began
        private DateTime? startTimeOfLastExecution;
        
        // This nullable-DateTime variable denotes the date/time that the node's last execution completed
        private DateTime? endTimeOfLastExecution;
        
        // This nullable-boolean variable denotes whether the node's last execution successfully completed
        private bool? ifLastExecutionSuccessful;
        
        // This variable determines whether the timestamps are taken from the log table in the database
        private bool getTimeStampsFromLogTable;
        
        // This nullable-boolean variable denotes whether the node's last execution was skipped due to LastExecutionCompleteTimestampOfPredecessor 
        //    either being less than EndTimeOfLastExecution or EndTimeOfLastExecution missing in the absence of error (no current execution is deemed necessary)
        private bool? ifLastExecutionWasSkipped;


        // This integer-valued variable denotes the node's minimum number of inputs
        private int minInputCount                                           = 0;
        
        // This integer-valued variable denotes the node's maximum number of inputs
        private int maxInputCount                                           = default_max_input_count;
        
        // This integer-valued variable denotes the node's minimum number of outputs
        private int minOutputCount                                          = 0;
        
        // This integer-valued variable denotes the node's maximum number of outputs
        private int maxOutputCount                                          = default_max_output_count;
        
        // This boolean-valued variable denotes whether NULL inputs are permitted
        private bool allInputs_ifNullIsPermitted                            = true;
        
        // This boolean-valued variable denotes whether NULL outputs are permitted
        private bool allOutputs_ifNullIsPermitted                           = true;
        
        // These vectors contain the names of fields each input/output contains that are checked first before other conditions
        private TextVector allInputs_containFields;
        
        // These vectors contain the names of fields each input/output contains that are checked first before other conditions
        private TextVector allOutputs_containFields;
        
        // These vectors contain the names of fields that no input/output may contain
        private TextVector allInputs_excludeFields;
        
        // These vectors contain the names of fields that no input/output may contain
        private TextVector allOutputs_excludeFields;
        
        // These integer-valued variables denote the minimum number of columns each input/output must have in order to be executed
        private int allInputs_minColumnCount                                = 0;
        
        // These integer-valued variables denote the maximum number of columns each input/output must have in order to be executed
        private int allInputs_maxColumnCount                                = default_max_input_count;
        
        // These integer-valued variables denote the minimum number of rows each input/output must have in order to be executed
        private int allInputs_minRowCount                                   = 0;
        
        // These integer-valued variables denote the maximum number of rows each input/output must have in order to be executed
        private int allInputs_maxRowCount                                   = default_max_row_count;

        // These integer-valued variables denote the minimum number of columns each input/output must have in order to be executed
        private int allOutputs_minColumnCount                               = 0;
        
        // These integer-valued variables denote the maximum number of columns each input/output must have in order to be executed
        private int allOutputs_maxColumnCount                               = default_max_output_count;
        
        // These integer-valued variables denote the minimum number of rows each input/output must have in order to be executed
        private int allOutputs_minRowCount                                  = 0;
        
        // These integer-valued variables denote the maximum number of rows each input/output must have in order to be executed
        private int allOutputs_maxRowCount                                  = default_max_row_count;

        // This coded-valued variable denotes how to validate all inputs/outputs, after passing all other checks
        private ValidationFunctionAll allInputs_validationFunc;

        // These coded-variables denote how to validate all inputs/outputs, after passing all other checks
        private ValidationFunctionAll allOutputs_validationFunc;



        // Editable Dictionaries

        // This dictionary denotes whether each input index is allowed to have a NULL value or not
        private Dictionary<int, bool> inputMap_ifNullIsPermitted;
        
        // This dictionary denotes whether each output index is allowed to have a NULL value or not
        private Dictionary<int, bool> outputMap_ifNullIsPermitted;
        
        // These dictionaries denote the names of fields each input/output contains that are checked first before other conditions
        private Dictionary<int, TextVector> inputMap_containFields;
        
        // These dictionaries denote the names of fields each input/output contains that are checked first before other conditions
        private Dictionary<int, TextVector> outputMap_containFields;
        
        // These dictionaries denote the names of fields that each input/output may not contain
        private Dictionary<int, TextVector> inputMap_excludeFields;
        
        // These dictionaries denote the names of fields that each input/output may not contain
        private Dictionary<int, TextVector> outputMap_excludeFields;
        
        // These minimum column count dictionaries denote the minimum number of columns each input/output must have in order for all conditions to pass
        private Dictionary<int, int> inputMap_minColumnCount;
        
        // These minimum column count dictionaries denote the minimum number of columns each input/output must have in order for all conditions to pass
        private Dictionary<int, int> outputMap_minColumnCount;
        
        // These maximum column count dictionaries denote the maximum number of columns each input/output must have in order for all conditions to pass
        private Dictionary<int, int> inputMap_maxColumnCount;
        
        // These maximum column count dictionaries denote the maximum number of columns each input/output must have in order for all conditions to pass
        private Dictionary<int, int> outputMap_maxColumnCount;
        
        // These minimum row count dictionaries denote the minimum number of rows each input/output must have in order for all conditions to pass
        private Dictionary<int, int> inputMap_minRowCount;
        
        // These minimum row count dictionaries denote the minimum number of rows each input/output must have in order for all conditions to pass
        private Dictionary<int, int> outputMap_minRowCount;
        
        // These maximum row count dictionaries denote the maximum number of rows each input/output must have in order for all conditions to pass
        private Dictionary<int, int> inputMap_maxRowCount;
        
        // These maximum row count dictionaries denote the maximum number of rows each input/output must have in order for all conditions to pass
        private Dictionary<int, int> outputMap_maxRowCount;



        // These coded-variables denote how to validate inputs/outputs, after passing all other checks
        private Dictionary<int, ValidationFunctionSingle> inputMap_validationFunc;

        // These coded-variables denote how to validate inputs/outputs, after passing all other checks
        private Dictionary<int, ValidationFunctionSingle> outputMap_validationFunc;                                                     



        // These coded-variables denote what data fields each input/output should have, inside tableFrom in the corresponding index
        private Dictionary<int, TableFields> inputMap_fieldsFrom;
        
        // These coded-variables denote what data fields each input/output should have, inside tableFrom in the corresponding index
        private Dictionary<int, TableFields> outputMap_fieldsFrom;


        // List to contain input sources
        List<InputSource> inputSources;

        // List to contain output sinks
        List<OutputSink> outputSinks;

        // This variable denotes the single output file that this Node will create
        private OutputSink singleOutputFile;



        // This variable denotes the data store where this node will read/write to/from
        private DataStore nodeDataStore;

        // This variable denotes the connection string to be used to connect to the database of interest
        private string connectionString;



        // These variables denote the node's custom reader function and writer function
        private ReaderFunctionAllInputs allInputs_customReaderFunc;
        
        // These variables denote the node's custom reader function and writer function
        private WriterFunctionAllTables allOutputs_customWriterFunc;


        // TableName dictionaries

        // These dictionaries denote the names of tables each input is queried from
        private Dictionary<int, string> inputMap_tableName;
        
        // These dictionaries denote the names of tables each output should write to
        private Dictionary<int, string> outputMap_tableName;



        // Custom Reader/Writer Functions

        // These dictionaries contain a set of functions to read the specified table, and return a single table for each corresponding input
        // Each input is read-in according to a specific function; if the intent is to read all inputs according to a single function, use allInputs_CustomReaderFunc instead
        private Dictionary<int, ReaderFunctionSingleInput> inputMap_CustomReaderFunc;
        
        // These dictionaries contain a set of functions to write each corresponding output
        // Each output is write-out according to a specific function; if the intent is to write all outputs according to a single function, use allOutputs_CustomWriterFunc instead
        private Dictionary<int, WriterFunctionSingleTable> outputMap_CustomWriterFunc;

        // This dictionary contains a set of functions that write each corresponding output
        // The intent is to use this when the fields to write to are different from the fields in the corresponding output
        private Dictionary<int, WriterFunctionSingleTable> outputMap_leftoverOutputCustomWriterFunc;


        // This boolean-valued variable denotes whether the node's specifications changed since its last successful execution
        // While it is true, the node is executed (and its inputs and outputs validated) even if IsStale says there is nothing new
        private bool all_specifications                                     = true;

        // This string-valued variable denotes the node's description
        private string nodeDescription;

        // These variables are kept for the earlier reader functions and the calculation in blocks; they are cleared by ResetNode
        private ReaderFunctionSingleInput readerFunction__DEPRECATED;
        private ReaderFunctionSingleInput[] readerFunctionVector;
        private DateTime? startTimeOfLastBlockCalculation;
        private bool? ReadingInputsFailed;
        private bool? IsCalculatingTheNextBlock;



        // Delegates

        public delegate void NodeHandler(Node sender);

        // Event trigger - has subscribers to order to decide where custom code should be inserted
        public event NodeHandler BeforeReadingInputs;

        // Event trigger - has subscribers to order to decide where custom code should be inserted
        public event NodeHandler AfterReadingInputsBeforeValidation;

        // Event trigger - has subscribers to order to decide where custom code should be inserted
        public event NodeHandler AfterValidatingInputsBeforeNodeExecution;

        // Event trigger - has subscribers to order to decide where custom code should be inserted
        public event NodeHandler AfterNodeExecutionBeforeValidatingOutputs;

        // Event trigger - has subscribers to order to decide where custom code should be inserted
        public event NodeHandler AfterValidatingOutputsBeforeWriting;

        // Event trigger - has subscribers to order to decide where custom code should be inserted
        public event NodeHandler AfterWritingAllOutputs;





        // CONSTRUCTOR
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Node ()
        {
            // A null timestamp or flag means no execution has been recorded yet, as opposed to a
            // run that failed or was skipped.
            startTimeOfLastExecution = null;
            endTimeOfLastExecution = null;
            ifLastExecutionSuccessful = null;
            ifLastExecutionWasSkipped = null;

            // These repeat the field initialisers. The limits are 999 inputs, 999 outputs, 999
            // columns per table and 100000 rows per table.
            maxInputCount = default_max_input_count;
            maxOutputCount = default_max_output_count;

            allInputs_ifNullIsPermitted = true;
            allOutputs_ifNullIsPermitted = true;

            // The input column ceiling reuses the input-count constant, and the output column
            // ceiling below reuses the output-count constant. Both are 999.
            allInputs_maxColumnCount = default_max_input_count;

            allInputs_maxRowCount    = default_max_row_count;

            allOutputs_maxColumnCount = default_max_output_count;

            allOutputs_maxRowCount    = default_max_row_count;

            // Both lists start empty, so SetInput and Get_InputTimestamp reject every index until
            // entries are added to inputSources.
            inputSources = new List<InputSource>();

            outputSinks = new List<OutputSink>();

        } // End of internal Node ()



        // This public constructor makes a node whose data processing function is the given NodeFunction
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Node (NodeFunction NodeFunction) : this ()
        {
            Cryptic.Verify ();

            node = NodeFunction;

        } // End of public Node (NodeFunction NodeFunction)



        // NODE PROPERTIES

        // This public string property contains the node's name
        public string NodeName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return nodeName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Null is accepted and clears the name. Any other value must pass
                // DataStore.CheckIfProperNodeNetworkName, or a plain Exception is thrown and the
                // old name is kept.
                if (value != null && DataStore.CheckIfProperNodeNetworkName (value) == false)
                {
                    throw new Exception ("To set NodeName, input either null or else castable to proper node network name.");
                }

                nodeName = value;

            } // End of set

        } // End of public string NodeName



        // This public string property contains the node's network name
        public string NetworkName
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return networkName;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // The same rule as NodeName applies: null clears the name, and any other value
                // must pass the network-name check.
                if (value != null && DataStore.CheckIfProperNodeNetworkName (value) == false)
                {
                    throw new Exception ("To set NetworkName, input either null or else castable to proper node network name.");
                }

                networkName = value;

            } // End of set

        } // End of public string NetworkName



        // This public TableRow property contains the node's calculation instance
        public TableRow CalcInstance
        {
            // There is no setter, so this property only exposes whatever calcInstance already
            // holds, which may be null.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return calcInstance;
            }

        } // End of public TableRow CalcInstance



        // This public nullable-DateTime property contains the date/time that the node's last execution began
        public DateTime? StartTimeOfLastExecution
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return startTimeOfLastExecution;
            }

        } // End of public DateTime? StartTimeOfLastExecution



        // This public nullable-DateTime property contains the date/time that the node's last execution completed
        public DateTime? EndTimeOfLastExecution
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return endTimeOfLastExecution;
            }

        } // End of public DateTime? EndTimeOfLastExecution



        // This public nullable-boolean property contains whether the node's last execution successfully completed
        public bool? IfLastExecutionSuccessful
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return ifLastExecutionSuccessful;
            }

        } // End of public bool? IfLastExecutionSuccessful


        // This property contains whether the node's last execution should set ifLastExecutionSuccessful based on the contents of the log table in the database
        public bool IfGetTimeStampsFromLogTable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return getTimeStampsFromLogTable;
            }
            // This setter only stores the flag. Unlike most setters in this class, it does not
            // call All_Specs_to_true.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                getTimeStampsFromLogTable = value;

            } // End of set

        } // End of public bool IfGetTimeStampsFromLogTable


        // This public nullable-boolean property indicates whether the last execution was skipped due to LastExecutionCompleteTimestampOfPredecessor 
        //    either being less than EndTimeOfLastExecution or EndTimeOfLastExecution missing in the absence of error (no current execution is deemed necessary)
        public bool? IfLastExecutionWasSkipped
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return ifLastExecutionWasSkipped;
            }

        } // End of public bool? IfLastExecutionWasSkipped



        // This public property will call the following functions:
        // public MatrixTable GetOutput (int OutputIndex)
        // public void SetInput (int InputIndex, MatrixTable tbl)
        // depending on whether this property is called in set() or get() mode
        public MatrixTable this[int ParameterIndex]
        {
            // The indexer is asymmetric: reading node[i] returns output i, while assigning node[i]
            // sets input i. After node[0] = t, reading node[0] does not give back t unless output
            // 0 happens to be t.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return GetOutput (ParameterIndex);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set 
            {
                // All of SetInput's checks apply, including the requirement that the source at
                // this index is of type FirstInput.
                SetInput (ParameterIndex, value);

            } // End of set

        } // End of public MatrixTable this [int ParameterIndex]



        // This public integer property will contain the node's minimum number of inputs
        public int MinInputCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return minInputCount;
            }

        } // End of public int MinInputCount



        // This public integer property will contain the node's maximum number of inputs
        public int MaxInputCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return maxInputCount;
            }

        } // End of public int MaxInputCount



        // This public integer property will contain the node's minimum number of outputs
        public int MinOutputCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return minOutputCount;
            }

        } // End of public int MinOutputCount



        // This public integer property will contain the node's maximum number of outputs
        public int MaxOutputCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return maxOutputCount;
            }

        } // End of public int MaxOutputCount



        // ALL INPUTS/OUTPUST SPECIFIED PROPERTIES

        // This public boolean property for all inputs denotes whether a null value is allowed
        public bool AllInputs_IfNullIsPermitted
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_ifNullIsPermitted;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Every setter in this group ends by calling All_Specs_to_true, so assigning even
                // the current value raises the flag again.
                allInputs_ifNullIsPermitted = value;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public bool AllInputs_IfNullIsPermitted



        // This public TextVector all property contains the overall list of fields that all inputs must have
        public TextVector AllInputs_ContainFields
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_containFields;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                TextVector input;

                input = value;

                // Null clears the rule and returns before All_Specs_to_true, so clearing does not
                // raise the flag.
                if (input == null)
                {
                    allInputs_containFields = input;

                    return;
                }

                // An empty vector is rejected. To remove the rule, assign null rather than an
                // empty vector.
                if (input.IsEmpty == true)
                {
                    throw new Exception ("AllInputs_ContainFields cannot receive empty input.");
                }

                // A member is rejected only if it is null or exactly "". A whitespace-only name
                // such as " " passes this check.
                for (int i = 0; i < input.nLength; i++)
                {
                    if (input[i] == null || input[i] == "")
                    {
                        throw new Exception ("AllInputs_ContainFields cannot receive input with blank members.");
                    }
                }

                allInputs_containFields = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public TextVector AllInputs_ContainFields



        // This public TextVector all property contains the overall list of fields that all outputs must have
        public TextVector AllOutputs_ContainFields
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allOutputs_containFields;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                TextVector input;

                input = value;

                // This follows the same rules as AllInputs_ContainFields: null clears without
                // raising the flag, an empty vector throws, and null or "" members throw.
                if (input == null)
                {
                    allOutputs_containFields = input;

                    return;
                }

                if (input.IsEmpty == true)
                {
                    throw new Exception ("AllOutputs_ContainFields cannot receive empty input.");
                }

                for (int i = 0; i < input.nLength; i++)
                {
                    if (input[i] == null || input[i] == "")
                    {
                        throw new Exception ("AllOutputs_ContainFields cannot receive input with blank members.");
                    }
                }

                allOutputs_containFields = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public TextVector AllOutputs_ContainFields



        // This public TextVector all property contains the overall list of fields that no input must have
        public TextVector AllInputs_ExcludeFields
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_excludeFields;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                TextVector input;

                input = value;

                // Null clears the exclusion list and returns early without calling
                // All_Specs_to_true.
                if (input == null)
                {
                    allInputs_excludeFields = input;

                    return;
                }

                // An empty vector throws. Use null to remove the exclusion rule.
                if (input.IsEmpty == true)
                {
                    throw new Exception ("AllInputs_ExcludeFields cannot receive empty input.");
                }

                for (int i = 0; i < input.nLength; i++)
                {
                    if (input[i] == null || input[i] == "")
                    {
                        throw new Exception ("AllInputs_ExcludeFields cannot receive input with blank members.");
                    }
                }

                allInputs_excludeFields = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public TextVector AllInputs_ExcludeFields



        // This public TextVector all property contains the overall list of fields that no output must have
        public TextVector AllOutputs_ExcludeFields
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allOutputs_excludeFields;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                TextVector input;

                input = value;

                // This follows the same rules as AllInputs_ExcludeFields: null clears without
                // raising the flag, an empty vector throws, and null or "" members throw.
                if (input == null)
                {
                    allOutputs_excludeFields = input;

                    return;
                }

                if (input.IsEmpty == true)
                {
                    throw new Exception ("AllOutputs_ExcludeFields cannot receive empty input.");
                }

                for (int i = 0; i < input.nLength; i++)
                {
                    if (input[i] == null || input[i] == "")
                    {
                        throw new Exception ("AllOutputs_ExcludeFields cannot receive input with blank members.");
                    }
                }

                allOutputs_excludeFields = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public TextVector AllOutputs_ExcludeFields



        // This public integer property contains the minimum number of columns all inputs must have
        public int AllInputs_MinColumnCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_minColumnCount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                int input;

                input = value;

                // The accepted range is 0 to 999 inclusive.
                if (input < 0 || input > default_max_input_count)
                {
                    throw new Exception ("AllInputs_MinColumnCount cannot receive values outside [0, " + default_max_output_count + "].");
                }

                // A maximum of 0 is treated as "no ceiling" for this comparison. With max 0, any
                // minimum up to 999 is accepted. With max 3, setting min 5 throws.
                if (allInputs_maxColumnCount != 0 && input > allInputs_maxColumnCount)
                {
                    throw new Exception ("Trying to set AllInputs_MinColumnCount to a value greater than AllInputs_MaxColumnCount.");
                }

                allInputs_minColumnCount = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public int AllInputs_MinColumnCount



        // This public integer property contains the maximum number of columns all inputs must have
        public int AllInputs_MaxColumnCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_maxColumnCount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                int input;

                input = value;

                // The accepted range is 0 to 999. Unlike the maximum row count, a maximum column
                // count of 0 is allowed, and the minimum setter then stops comparing against it.
                if (input < 0 || input > default_max_input_count)
                {
                    throw new Exception ("AllInputs_MaxColumnCount cannot receive values outside [0, " + default_max_output_count + "].");
                }

                // A minimum of 0 never conflicts, because input is already at least 0. Otherwise,
                // setting max 3 while min is 5 throws.
                if (allInputs_minColumnCount != 0 && input < allInputs_minColumnCount)
                {
                    throw new Exception ("Trying to set AllInputs_MaxColumnCount to a value smaller than AllInputs_MinColumnCount.");
                }

                allInputs_maxColumnCount = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public int AllInputs_MaxColumnCount



        // This public integer property contains the minimum number of rows all inputs must have
        public int AllInputs_MinRowCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_minRowCount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                int input;

                input = value;

                // The accepted range is 0 to 100000 inclusive.
                if (input < 0 || input > default_max_row_count)
                {
                    throw new Exception ("AllInputs_MinRowCount cannot receive values outside [0, " + default_max_row_count + "].");
                }

                // AllInputs_MaxRowCount rejects 0 through its setter, so with the default ceiling
                // of 100000 this comparison applies. With max 10, setting min 11 throws.
                if (allInputs_maxRowCount != 0 && input > allInputs_maxRowCount)
                {
                    throw new Exception ("Trying to set AllInputs_MinRowCount to a value greater than AllInputs_MaxRowCount.");
                }

                allInputs_minRowCount = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public int AllInputs_MinRowCount



        // This public integer property contains the maximum number of rows all inputs must have
        public int AllInputs_MaxRowCount
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_maxRowCount;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                int input;

                input = value;

                // The lower bound here is 1, not 0, so a row ceiling of 0 cannot be set through
                // this property.
                if (input < 1 || input > default_max_row_count)
                {
                    throw new Exception ("AllInputs_MaxRowCount cannot receive values outside [1, " + default_max_row_count + "].");
                }

                // With min 50, setting max 49 throws and setting max 50 is accepted.
                if (allInputs_minRowCount != 0 && input < allInputs_minRowCount)
                {
                    throw new Exception ("Trying to set AllInputs_MaxRowCount to a value smaller than AllInputs_MinRowCount.");
                }

                allInputs_maxRowCount = input;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public int AllInputs_MaxRowCount



        // This public property contains the validation function to validate all inputs
        public ValidationFunctionAll AllInputs_ValidationFunc
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_validationFunc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Null is accepted and clears the function. The all-specifications flag is still
                // raised.
                allInputs_validationFunc = value;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public ValidationFunctionAll AllInputs_ValidationFunc



        // This public property contains the validation function to validate all outputs
        public ValidationFunctionAll AllOutputs_ValidationFunc
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allOutputs_validationFunc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                allOutputs_validationFunc = value;

                // Set all_specifications flag
                All_Specs_to_true ();
            }

        } // End of public ValidationFunctionAll AllOutputs_ValidationFunc



        // This public DataStore property contains the data store where all inputs and outputs will be read from/written to
        public DataStore dataStore
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return nodeDataStore;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // No check is made here, so null is accepted and still raises the
                // all-specifications flag. In contrast, ConnectionString rejects null.
                nodeDataStore = value;

                // Flag all_specification_flag
                All_Specs_to_true ();

            } // End of set

        } // End of public DataStore dataStore



        // This public property contains the connection string to the database of interest
        public string ConnectionString
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return connectionString;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                string input;

                input = value;

                // Both null and "" throw. Once set, the connection string cannot be cleared back
                // to null through this property.
                if (input == null || input == "")
                {
                    throw new Exception ("Received empty input in Node.connectionString property.");
                }

                connectionString = input;

                // Flag all_specification_flag
                All_Specs_to_true ();

            } // End of set

        } // End of public string ConnectionString



        // This public property contains an external parameter-less, void-valued function that reads all inputs at once
        // If used, the inputs for each index will NOT be read using corresponding inputMap_fieldsFrom. X
        // Instead, inputMap_fieldsFrom is used afterwards during logic checking when checking if used input has all required fields in inputMap_fieldsFrom dictionaries
        public ReaderFunctionAllInputs AllInputs_CustomReaderFunc
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allInputs_customReaderFunc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Null is accepted and clears the reader function. The flag is raised in either
                // case.
                allInputs_customReaderFunc = value;

                // Flag all_specification_flag
                All_Specs_to_true ();
            }

        } // End of public ReaderFunctionAllInputs AllInputs_CustomReaderFunc



        // This public property contains an external function that writes all outputs at once
        public WriterFunctionAllTables AllOutputs_CustomWriterFunc
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return allOutputs_customWriterFunc;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                // Null is accepted and clears the writer function. The flag is raised in either
                // case.
                allOutputs_customWriterFunc = value;

                // Flag all_specification_flag
                All_Specs_to_true ();
            }

        } // End of public WriterFunctionAllTables AllOutputs_CustomWriterFunc



        // This public string property contains the node's description
        public string NodeDescription
        {
            get { return nodeDescription; }
            set { nodeDescription = value; }
        }

        // This public property contains the node's data processing function, the NodeFunction given to the constructor
        public NodeFunction CalculationFunction
        {
            get { return node; }
            private set { node = value; }
        }

        // These internal properties hold the settings of the timed execution and of the timed writing of outputs; ToString
        // prints them and Clone copies them
        internal int NumUnnamedFunctions { get; set; }
        internal string Function { get; set; }
        internal NodeHandler OnNodeExecution { get; set; }
        internal NodeHandler OnNodeExecutionException { get; set; }
        internal DateTime? StartTimeOfTimedExecution { get; set; }
        internal TimeSpan? ExecutionTimeInterval { get; set; }
        internal TimeSpan? TimeLimitForSingleExecution { get; set; }
        internal int? MaxNumberOfTimedExecutions { get; set; }
        internal NodeHandler OnOutputWriting { get; set; }
        internal NodeHandler OnOutputWritingException { get; set; }
        internal DateTime? StartTimeOfTimedWriting { get; set; }
        internal TimeSpan? WritingTimeInterval { get; set; }
        internal TimeSpan? TimeLimitForSingleWriting { get; set; }
        internal int? MaxNumberOfTimedWritings { get; set; }



        // METHODS

        // This method raises the all_specifications flag; every setter calls it after storing a setting
        private void All_Specs_to_true ()
        {
            all_specifications = true;
        }

        // This method gets the node's single input of interest
        // A method is used & not a property because it has a parameter
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MatrixTable GetInput (int InputIndex)
        {
            // A negative index is rejected before the array is touched, so it cannot surface as an
            // IndexOutOfRangeException.
            if (InputIndex < 0)
            {
                throw new Exception ("Input index cannot be set to a negative number.");
            }

            // The bound is the current length of inputMatrices, not the number of input sources.
            // The array is null until the first SetInput, so every call throws before then.
            if (inputMatrices == null || InputIndex >= inputMatrices.Count ())
            {
                throw new Exception ("No node input exists at that particular index.");
            }

            // The slot may hold null, either because SetInput stored null or because a higher
            // index was set first and the gap was padded with null.
            return inputMatrices[InputIndex];

        } // End of public MatrixTable GetInput (int InputIndex)



        // This method sets the node's single input of interest
        // A method is used & not a property because it has a parameter
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetInput (int InputIndex, MatrixTable tbl)
        {
            // These checks run outside the try block, so their exceptions reach the caller with
            // their own messages and are not wrapped.
            if (InputIndex < 0)
            {
                throw new Exception ("Input index cannot be set to a negative number.");
            }

            // The bound is the number of registered input sources. inputMatrices itself is grown
            // on demand below, so it may be shorter than inputSources.
            if (InputIndex >= inputSources.Count)
            {
                throw new Exception ("Invalid input based on size of inputs allowed by this node.");
            }

            InputSource currentInputSource = inputSources [InputIndex];

            // Only in-memory sources (InputMode.None, added by Add_InputSource ()) may be assigned
            // directly. Every other source type throws, even when the index is in range.
            if (currentInputSource.InputSourceType != InputMode.None)
            {
                throw new Exception ("Use ConnectInput [IntOutputSourceIndex], node network dataStore for input sources that come from the same node network dataStore.\n" + "For specific dataStore/inputSources, use AddInput for input sources.");
            }

            // Any failure in this block is rethrown as a new plain Exception carrying only the
            // inner message. The original exception type and stack trace are not kept.
            try
            {
                // For an existing slot, the value is overwritten in place and the array reference
                // stays the same.
                if (inputMatrices != null && InputIndex < inputMatrices.Count ())
                {
                    // tbl is stored as given, including null. This method does not consult the
                    // null-permission settings.
                    inputMatrices[InputIndex] = tbl;
                }
                else
                {
                    // This creates a list of InputIndex + 1 null entries. For example, with 2
                    // existing matrices and InputIndex 4, the new array has length 5, slots 0 and
                    // 1 are copied, slots 2 and 3 stay null, and slot 4 receives tbl.
                    List<MatrixTable> temp_list = new List<MatrixTable> (new MatrixTable[InputIndex + 1]);

                    // The null test in the loop condition covers the first call, when there is
                    // nothing to copy yet.
                    for (int i = 0; inputMatrices != null && i < inputMatrices.Count (); i++)
                    {
                        temp_list[i] = inputMatrices[i];
                    }

                    temp_list[InputIndex] = tbl;

                    // The field now points to a new array. Any caller still holding the previous
                    // array no longer sees later changes.
                    inputMatrices = temp_list.ToArray ();
                }

                // The timestamp uses local time and is taken only after the matrix is stored. If
                // storing fails, the source keeps its previous timestamp.
                currentInputSource.inputTimestamp = DateTime.Now;

                // Set all_specifications flag
                All_Specs_to_true ();
            }
            catch (Exception ex)
            {
                throw new Exception ("Trouble caused by Node.SetInput, especially if looking up index, copying matrices, flag setting:\n" + ex.Message);
            }

        } // End of public void SetInput (int InputIndex, MatrixTable tbl)



        // This method gets the node's single output of interest
        // A method is used & not a property because it has a parameter
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public MatrixTable GetOutput (int OutputIndex)
        {
            // A negative index is rejected first, matching GetInput.
            if (OutputIndex < 0)
            {
                throw new Exception ("Output index cannot be set to a negative number.");
            }

            // outputMatrices is not filled anywhere in this method group. It stays null until
            // something assigns it, and every index throws until then.
            if (outputMatrices == null || OutputIndex >= outputMatrices.Count ())
            {
                throw new Exception ("No node output exists at that particular index.");
            }

            // The slot may be null, and the caller receives it as is.
            return outputMatrices[OutputIndex];

        } // End of public MatrixTable GetOutput (int OutputIndex)



        // This public DateTime?-valued function gets the timestamp of the last time the given input was set
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DateTime? Get_InputTimestamp (int InputIndex)
        {
            // The index is checked against inputSources, not inputMatrices. A timestamp can
            // therefore be read for a source whose matrix was never set, and the result may be
            // null.
            if (InputIndex < 0 || InputIndex >= inputSources.Count)
            {
                throw new Exception ("Input index cannot be negative, nor beyond the number of inputs of this node.");
            }

            // The result is whatever the source currently holds. After a successful SetInput on a
            // FirstInput source, it reflects the local time of that call.
            return inputSources[InputIndex].InputTimestamp;

        } // End of public DateTime? Get_InputTimestamp (int InputIndex)



        // These methods add an input source to the node: an in-memory input (set by SetInput), a table instance of the
        // node's data store, a custom reader function, or an output of a feeder node
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Add_InputSource ()
        {
            Add_InputSource (new InputSource ());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Add_InputSource (string TableName, string SourceNodeName)
        {
            Add_InputSource (new InputSource (TableName, SourceNodeName));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Add_InputSource (ReaderFunctionSingleInput ReaderFunction)
        {
            Add_InputSource (new InputSource (ReaderFunction));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Add_InputSource (Node FeederNode, int OutputIndex)
        {
            Add_InputSource (new InputSource (FeederNode, OutputIndex));
        }

        internal void Add_InputSource (InputSource Source)
        {
            inputSources.Add (Source);

            // Set all_specifications flag
            All_Specs_to_true ();
        }



        // These methods replace the input source at InputIndex by a new one of the same four kinds; the source it replaces
        // is no longer read
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Replace_InputSource (int InputIndex)
        {
            Replace_InputSource (InputIndex, new InputSource ());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Replace_InputSource (int InputIndex, string TableName, string SourceNodeName)
        {
            Replace_InputSource (InputIndex, new InputSource (TableName, SourceNodeName));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Replace_InputSource (int InputIndex, ReaderFunctionSingleInput ReaderFunction)
        {
            Replace_InputSource (InputIndex, new InputSource (ReaderFunction));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Replace_InputSource (int InputIndex, Node FeederNode, int OutputIndex)
        {
            Replace_InputSource (InputIndex, new InputSource (FeederNode, OutputIndex));
        }

        private void Replace_InputSource (int InputIndex, InputSource Source)
        {
            if (InputIndex < 0 || InputIndex >= inputSources.Count)
            {
                throw new Exception ("Input index cannot be negative, nor beyond the number of inputs of this node.");
            }

            inputSources[InputIndex] = Source;

            // Set all_specifications flag
            All_Specs_to_true ();
        }



        // This method gets the input source at InputIndex, the stored object itself
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public InputSource Get_InputSource (int InputIndex)
        {
            if (InputIndex < 0 || InputIndex >= inputSources.Count)
            {
                throw new Exception ("Input index cannot be negative, nor beyond the number of inputs of this node.");
            }

            return inputSources[InputIndex];

        } // End of public InputSource Get_InputSource (int InputIndex)



        // This method executes the node once for the calculation instance CalcInstance: it reads the inputs from their
        // sources, validates them, calls the NodeFunction, validates the outputs and writes them, raising the six events in
        // between. A node whose last execution succeeded for this same calculation instance, whose specifications did not
        // change since and whose inputs are older than that execution (IsStale) is skipped. A node with its own data store
        // opens it with its ConnectionString when it is not open yet, and closes what it opened. The validation functions
        // see only tables that passed the built-in checks. LogTable receives the log rows of the node, in the fields of
        // the network's log. Returns false if a step failed; the exception message is then in LogTable.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool ExecuteNode (TableRow CalcInstance, out MatrixTable LogTable, int NodeIndex)
        {
            TableFields tf = TableFields.CreateTableFields (CalcInstance.metaData, "calc_start_time", "last_save_time", "error_log");
            string node_str = "Node No. " + NodeIndex + " (" + nodeName + ")";
            string step = "reading inputs";

            LogTable = MatrixTable.CreateEmptyTable (tf);

            bool sameInstance = calcInstance != null && calcInstance.IsEqual (CalcInstance);

            calcInstance = CalcInstance.Clone ();

            // An input fed by another node is as recent as that node's last written output
            foreach (InputSource src in inputSources)
            {
                if (src.InputSourceType == InputMode.FeederNodeOutput)
                {
                    List<OutputSink> feederSinks = src.FeederNode.outputSinks;

                    src.inputTimestamp = src.FeederNodeOutput < feederSinks.Count ? feederSinks[src.FeederNodeOutput].outputTimestamp : null;
                }
            }

            if (ifLastExecutionSuccessful == true && all_specifications == false && sameInstance && IsStale ())
            {
                ifLastExecutionWasSkipped = true;

                LogTable = AddLogRow (LogTable, tf, startTimeOfLastExecution, node_str + " skipped: its inputs did not change since its last execution...");

                return true;
            }

            startTimeOfLastExecution = DateTime.Now;
            endTimeOfLastExecution = null;
            ifLastExecutionSuccessful = false;
            ifLastExecutionWasSkipped = false;

            LogTable = AddLogRow (LogTable, tf, startTimeOfLastExecution, "Executing " + node_str + "...");

            bool openedDataStore = false;

            try
            {
                string warnings = "", w;

                if (nodeDataStore != null && connectionString != null && !nodeDataStore.IfConnectionOpen)
                {
                    nodeDataStore.OpenConnection (connectionString);
                    openedDataStore = true;
                }

                if (BeforeReadingInputs != null) BeforeReadingInputs (this);

                ReadingInputsFailed = true;

                if (allInputs_customReaderFunc != null)
                {
                    MatrixTable[] tables;

                    allInputs_customReaderFunc (CalcInstance, out tables, this);

                    inputMatrices = tables;
                }
                else
                {
                    MatrixTable[] tables = new MatrixTable[inputSources.Count];

                    for (int i = 0; i < inputSources.Count; i++)
                    {
                        InputSource src = inputSources[i];

                        switch (src.InputSourceType)
                        {
                            case InputMode.None:
                                tables[i] = (inputMatrices != null && i < inputMatrices.Length) ? inputMatrices[i] : null;
                                break;
                            case InputMode.DataStore:
                                tables[i] = nodeDataStore.ReadTableInstance (src.TableName, CalcInstance, networkName, src.NodeName);
                                src.inputTimestamp = DateTime.Now;
                                break;
                            case InputMode.CustomReader:
                                src.CustomReaderFunction (CalcInstance, out tables[i], this);
                                src.inputTimestamp = DateTime.Now;
                                break;
                            case InputMode.FeederNodeOutput:
                                tables[i] = src.FeederNode.GetOutput (src.FeederNodeOutput);
                                break;
                        }
                    }

                    inputMatrices = tables;
                }

                ReadingInputsFailed = false;

                if (AfterReadingInputsBeforeValidation != null) AfterReadingInputsBeforeValidation (this);

                step = "validating inputs";

                for (int i = 0; i < inputMatrices.Length; i++)
                {
                    string checkedSoFar = warnings;

                    if (!Input_IfValid_General (i, out w)) warnings += w;

                    if (!Input_IfValid_InputSpecific (i, out w)) warnings += w;

                    if (warnings == checkedSoFar && inputMap_validationFunc != null && inputMap_validationFunc.ContainsKey (i) && inputMap_validationFunc[i] != null
                        && !inputMap_validationFunc[i] (inputMatrices[i], CalcInstance, out w, this)) warnings += "\n" + w;
                }

                if (warnings == "" && allInputs_validationFunc != null && !allInputs_validationFunc (inputMatrices, CalcInstance, out w, this)) warnings += "\n" + w;

                if (warnings != "") throw new Exception ("The inputs do not meet the node's rules:" + warnings);

                if (AfterValidatingInputsBeforeNodeExecution != null) AfterValidatingInputsBeforeNodeExecution (this);

                step = "executing the node function";

                node (inputMatrices, out outputMatrices);

                if (AfterNodeExecutionBeforeValidatingOutputs != null) AfterNodeExecutionBeforeValidatingOutputs (this);

                step = "validating outputs";

                for (int i = 0; i < outputMatrices.Length; i++)
                {
                    string checkedSoFar = warnings;

                    if (!Output_IfValid_General (i, out w)) warnings += w;

                    if (!Output_IfValid_OutputSpecific (i, out w)) warnings += w;

                    if (warnings == checkedSoFar && outputMap_validationFunc != null && outputMap_validationFunc.ContainsKey (i) && outputMap_validationFunc[i] != null
                        && !outputMap_validationFunc[i] (outputMatrices[i], CalcInstance, out w, this)) warnings += "\n" + w;
                }

                if (warnings == "" && allOutputs_validationFunc != null && !allOutputs_validationFunc (outputMatrices, CalcInstance, out w, this)) warnings += "\n" + w;

                if (warnings != "") throw new Exception ("The outputs do not meet the node's rules:" + warnings);

                if (AfterValidatingOutputsBeforeWriting != null) AfterValidatingOutputsBeforeWriting (this);

                step = "writing outputs";

                // Each output has its sink, which keeps the time the output was last written
                while (outputSinks.Count < outputMatrices.Length)
                {
                    outputSinks.Add (new OutputSink ());
                }

                for (int i = 0; i < outputMatrices.Length; i++)
                {
                    OutputSink sink = outputSinks[i];

                    if (sink.DatabaseTable != null) nodeDataStore.WriteTableInstance (outputMatrices[i], sink.DatabaseTable, CalcInstance, null, networkName, nodeName);

                    if (sink.CustomWriterFunction != null) sink.CustomWriterFunction (CalcInstance, outputMatrices[i], this);

                    if (outputMap_CustomWriterFunc != null && outputMap_CustomWriterFunc.ContainsKey (i) && outputMap_CustomWriterFunc[i] != null)
                    {
                        outputMap_CustomWriterFunc[i] (CalcInstance, outputMatrices[i], this);
                    }

                    sink.outputTimestamp = DateTime.Now;
                }

                if (allOutputs_customWriterFunc != null) allOutputs_customWriterFunc (CalcInstance, outputMatrices, this);

                if (AfterWritingAllOutputs != null) AfterWritingAllOutputs (this);

                endTimeOfLastExecution = DateTime.Now;
                ifLastExecutionSuccessful = true;
                all_specifications = false;

                LogTable = AddLogRow (LogTable, tf, startTimeOfLastExecution, node_str + " executed successfully...");

                return true;
            }
            catch (Exception e)
            {
                endTimeOfLastExecution = DateTime.Now;

                LogTable = AddLogRow (LogTable, tf, startTimeOfLastExecution, "Exception occured while " + step + " of " + node_str + ". Following is the exception message: " + e.Message);

                return false;
            }
            finally
            {
                if (openedDataStore) nodeDataStore.CloseConnection ();
            }

        } // End of internal bool ExecuteNode (TableRow CalcInstance, out MatrixTable LogTable, int NodeIndex)



        // This method appends a row to the log table: the start time of the execution, the current time and the message
        private static MatrixTable AddLogRow (MatrixTable LogTable, TableFields tf, DateTime? StartTime, string Message)
        {
            string start = StartTime.HasValue ? StartTime.Value.ToShortDateString () + " " + StartTime.Value.ToLongTimeString () : "";

            return LogTable.AddRowToTable (TableRow.CreateTableRowWithElements (tf, new Object[] { start, DateTime.Now.ToShortDateString () + " " + DateTime.Now.ToLongTimeString (), Message }));
        }



        // This method checks the output at OutputIndex against the rules of all outputs (the AllOutputs_ properties and
        // the output count limits), as Input_IfValid_General does for the inputs. Warnings lists every rule broken.
        private bool Output_IfValid_General (int OutputIndex, out string Warnings)
        {
            MatrixTable tbl = outputMatrices[OutputIndex];
            string prefix = "\nOutput matrix OutputIndex = " + OutputIndex;

            Warnings = "";

            if (tbl == null && allOutputs_ifNullIsPermitted == false)
            {
                Warnings += prefix + " is NULL, but AllOutputs_IfNullIsPermitted is false.";
            }

            if (tbl != null && (tbl.ColumnCount < allOutputs_minColumnCount || (allOutputs_maxColumnCount != 0 && tbl.ColumnCount > allOutputs_maxColumnCount)))
            {
                Warnings += prefix + " has a Column Count outside [" + allOutputs_minColumnCount + ", " + allOutputs_maxColumnCount + "].";
            }

            if (tbl != null && (tbl.RowCount < allOutputs_minRowCount || tbl.RowCount > allOutputs_maxRowCount))
            {
                Warnings += prefix + " has a Row Count outside [" + allOutputs_minRowCount + ", " + allOutputs_maxRowCount + "].";
            }

            if (allOutputs_containFields != null && (tbl == null || Vector<string>.IfV2containsV1 (allOutputs_containFields, tbl.ColumnNames) == false))
            {
                Warnings += prefix + " is null or does not contain required columns\n" + allOutputs_containFields;
            }

            if (allOutputs_excludeFields != null && (tbl == null || TextVector.Intersection (allOutputs_excludeFields, tbl.ColumnNames).nLength > 0))
            {
                Warnings += prefix + " is null or contains forbidden columns\n" + allOutputs_excludeFields;
            }

            return Warnings == "";
        }

    } // End of public class Node

} // End of namespace NorviMex
