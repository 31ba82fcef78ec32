/*
 * Keeps per-stream validation rules for a node and reads an output sink's timestamp. The rules are
 * whether nulls are allowed, required and excluded field lists, minimum and maximum column and row
 * counts, and input table field specs. Each rule lives in its own dictionary keyed by stream index
 * and created on first set, so a getter falls back to a fixed default when the dictionary or the
 * entry is missing. Setters check the index against maxInputCount or maxOutputCount, validate the
 * value, store it, then call All_Specs_to_true. The field-list and count setters do all of this
 * only when Protection.ProtectedStrings.Check with their own number returns true; otherwise they
 * return with nothing changed.
 */
using System;
using System.Collections.Generic;
using LogicNP.CryptoLicensing;
using System.Runtime.CompilerServices;

namespace NorviMex
{
   public partial class Node
   {

      // ------------------------------------------------------------  
      //    OUTPUT PROPERTIES


      // get output timestamp
      [MethodImpl(MethodImplOptions.NoInlining)]
      public DateTime? Get_OutputTimestamp(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= outputSinks.Count)
             throw new Exception( Protection.ProtectedStrings.Get(11154) );
          // The bound here is the number of sinks in outputSinks, not maxOutputCount, so an index
          // that other output getters accept can still be rejected here. The timestamp is nullable
          // and is returned as the sink holds it.
          return this.outputSinks[OutputIndex].OutputTimestamp ;
      }





      // ------------------------------------------------------------  
      //    INPUT/OUTPUT PROPERTIES

      // get if null permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Get_Input_IfNullPermitted(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(11300) );
          // Any exception from the lookup is rethrown as a plain Exception whose message is a
          // protected string followed by the original message; the original exception object is
          // not attached.
          try
          {   if (this.inputMap_ifNullIsPermitted != null && this.inputMap_ifNullIsPermitted.ContainsKey(InputIndex)) return this.inputMap_ifNullIsPermitted[InputIndex] ;
              // Reached when no per-index value was ever set, including when the dictionary itself
              // was never created.
              return true ; // default is true
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(11410) + ex.Message );
          }
      }
      // set if null permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_IfNullPermitted(int InputIndex, bool IfNullPermitted) 
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(11478) );
          // The dictionary is made on the first set; until then the getter reports the default of
          // true for every index.
          if (this.inputMap_ifNullIsPermitted == null)
             this.inputMap_ifNullIsPermitted = new Dictionary<int,bool>() ;
          // Indexer assignment replaces any earlier value for the same index instead of throwing
          // on a duplicate key.
          this.inputMap_ifNullIsPermitted[InputIndex] = IfNullPermitted ;

          // Unlike the field-list and count setters, this one is not gated by a Check call, so it
          // always stores the value.
          this.All_Specs_to_true() ; 
      } 


      // set all inputs if null permitted (convenience setter)
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_AllInputs_IfNullPermitted(bool IfNullPermitted) 
      {   allInputs_ifNullIsPermitted = IfNullPermitted ;
          // Get_Input_IfNullPermitted reads only the per-index map, not this flag, so setting this
          // flag does not change what that getter returns.
          this.All_Specs_to_true() ; 
      }
      // get all inputs if null permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Get_AllInputs_IfNullPermitted()
      {   return allInputs_ifNullIsPermitted ;
      }


      // get if output null is permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Get_Output_IfNullPermitted(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(11588) );
          // Same lookup-and-wrap pattern as the input version, but against
          // outputMap_ifNullIsPermitted and bounded by maxOutputCount.
          try
          {   if (this.outputMap_ifNullIsPermitted != null && this.outputMap_ifNullIsPermitted.ContainsKey(OutputIndex)) return this.outputMap_ifNullIsPermitted[OutputIndex] ;
              // An output with no stored entry is treated as allowing nulls.
              return true ; // default is true
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(11702) + ex.Message );
          }
      }      
      // set if nulls permitted for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_IfNullPermitted(int OutputIndex, bool IfNullPermitted) 
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(11772) );
          // Created on first use; the getter reads a missing dictionary as no entry set.
          if (this.outputMap_ifNullIsPermitted == null)
             this.outputMap_ifNullIsPermitted = new Dictionary<int,bool>() ;
          // Storing false for one index leaves every other output at its stored value or at the
          // default of true.
          this.outputMap_ifNullIsPermitted[OutputIndex] = IfNullPermitted ;
          // Like the input version, this setter has no Check gate.
          this.All_Specs_to_true() ; 
      } 






      // get input 'ContainsFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Input_ContainsFields(int InputIndex)      
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(11884) );
          // Returns the stored vector itself, not a copy made here, so a caller that changes the
          // returned vector works on the same object the map holds.
          try
          {   if (inputMap_containFields != null && inputMap_containFields.ContainsKey(InputIndex)) 
                 return inputMap_containFields[InputIndex] ;
              // Null here means no required fields were set for this input; an explicit null
              // passed to the setter reads back the same way.
              return null ;  // default is null
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(11992) + ex.Message );
          }
      }      
      // set input 'ContainsFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_ContainsFields(int InputIndex, TextVector Fields) 
      {   if (Protection.ProtectedStrings.Check(36))
          {
                 // Every check below throws before anything is stored, so a rejected call leaves
                 // the map exactly as it was.
                 if (InputIndex < 0  ||  InputIndex >= maxInputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(12058) );
                 // A null Fields is accepted and stored, which clears the requirement back to the
                 // same result as the default. A non-null vector must be non-empty.
                 if (Fields != null)
                 {   if (Fields.IsEmpty) 
                        throw new Exception( Protection.ProtectedStrings.Get(12166) );
                     // Each entry must be a non-empty name. For example, the vector "id","" fails
                     // at n = 1 and nothing is stored.
                     for (Int32 n=0 ; n < Fields.nLength ; n++)
                         if (Fields[n] == null  ||  Fields[n] == "")
                            throw new Exception( Protection.ProtectedStrings.Get(12272) );
                 }
                 // Created only after validation passes, so a failed first call does not leave an
                 // empty dictionary behind.
                 if (inputMap_containFields == null)
                    inputMap_containFields = new Dictionary<int,TextVector>() ;
                 // Stores the caller's vector reference; later changes to that vector through
                 // another reference are seen by the getter.
                 inputMap_containFields[InputIndex] = Fields ;
                 // Called only on the successful path, after the store.
                 All_Specs_to_true() ; 
          }
      } 

      // get output 'ContainsFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Output_ContainsFields(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(12414) );
          // Output counterpart of the input lookup: a missing dictionary or missing key gives
          // null, and any exception is rewrapped with a protected-string prefix.
          try
          {   if (outputMap_containFields != null && outputMap_containFields.ContainsKey(OutputIndex)) return outputMap_containFields[OutputIndex] ;
              return null ; // default is null
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(12526) + ex.Message );
          }
      }      
      // set output 'ContainsFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_ContainsFields(int OutputIndex, TextVector Fields) 
      {   if (Protection.ProtectedStrings.Check(40))
          {
                 // Gated by Check(40); with the gate closed the call returns silently, and an
                 // out-of-range index is not even reported.
                 if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(12594) );
                 // Same rules as the input version: null is allowed and clears the value, an empty
                 // vector is rejected, and no element may be null or "".
                 if (Fields != null)
                 {   if (Fields.IsEmpty) 
                        throw new Exception( Protection.ProtectedStrings.Get(12704) );
                     for (Int32 n=0 ; n < Fields.nLength ; n++)
                         if (Fields[n] == null  ||  Fields[n] == "")
                            throw new Exception( Protection.ProtectedStrings.Get(12812) );
                 }
                 // Lazy creation happens after all checks, matching the other setters.
                 if (outputMap_containFields == null)
                    outputMap_containFields = new Dictionary<int,TextVector>() ;
                 // Overwrites any previous list for this output index.
                 outputMap_containFields[OutputIndex] = Fields ;
                 All_Specs_to_true() ;
          }
      } 







      // get input 'ExcludesFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Input_ExcludesFields(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(12956) );
          // Reads inputMap_excludeFields with the same null-map and missing-key handling as the
          // required-fields getter.
          try
          {   if (inputMap_excludeFields != null && inputMap_excludeFields.ContainsKey(InputIndex))
                 return inputMap_excludeFields[InputIndex] ;
              return null ; // default is null
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(13064) + ex.Message );
          }
      }      
      // set input 'ExcludesFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_ExcludesFields(int InputIndex, TextVector Fields) 
      {   if (Protection.ProtectedStrings.Check(44))
          { 
                 // Checks the index first, so a bad index is reported before any problem with the
                 // field list.
                 if (InputIndex < 0  ||  InputIndex >= maxInputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(13130) );
                 // Validation matches the required-fields setter. Nothing here checks the excluded
                 // list against the required list for the same input, so a name may appear in
                 // both.
                 if (Fields != null)
                 {   if (Fields.IsEmpty) 
                        throw new Exception( Protection.ProtectedStrings.Get(13238) );
                     for (Int32 n=0 ; n < Fields.nLength ; n++)
                         if (Fields[n] == null  ||  Fields[n] == "")
                            throw new Exception( Protection.ProtectedStrings.Get(13344) );
                 }
                 // The map is allocated only once validation has passed.
                 if (inputMap_excludeFields == null)
                    inputMap_excludeFields = new Dictionary<int,TextVector>() ;
                 // Replaces any earlier excluded list for this input, including replacing it with
                 // null.
                 inputMap_excludeFields[InputIndex] = Fields ;
                 All_Specs_to_true() ; 
          }
      } 

      // get output 'ExcludesFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Output_ExcludesFields(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(13486) );
          // Output excluded-fields lookup; any exception is rewrapped like the other getters.
          try
          {   if (outputMap_excludeFields != null && outputMap_excludeFields.ContainsKey(OutputIndex))
                 return outputMap_excludeFields[OutputIndex] ;
              return null ; // default is null, meaning 'no constraints'
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(13598) + ex.Message );
          }
      }      
      // set output 'ExcludesFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_ExcludesFields(int OutputIndex, TextVector Fields) 
      {   if (Protection.ProtectedStrings.Check(48))
          {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
                 throw new Exception( Protection.ProtectedStrings.Get(13666) );
              // A null list passes straight to the store; a non-null list must be non-empty and
              // hold only non-empty names.
              if (Fields != null)
              {   if (Fields.IsEmpty) 
                     throw new Exception( Protection.ProtectedStrings.Get(13776) );
                  for (Int32 n=0 ; n < Fields.nLength ; n++)
                      if (Fields[n] == null  ||  Fields[n] == "")
                         throw new Exception( Protection.ProtectedStrings.Get(13884) );
              }
              // Created after every check has passed, so a failed call allocates nothing.
              if (outputMap_excludeFields == null)
                 outputMap_excludeFields = new Dictionary<int,TextVector>() ;
              outputMap_excludeFields[OutputIndex] = Fields ;
              All_Specs_to_true() ; 
          }
      } 










      // get input min column count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MinColumnCount(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(14028) );
          // Returns the stored minimum, which the setter guarantees lies in 0..999.
          try
          {   if (inputMap_minColumnCount != null && inputMap_minColumnCount.ContainsKey(InputIndex)) 
                 return inputMap_minColumnCount[InputIndex] ;
              // Zero is also the value that the max-column setter treats as no minimum when it
              // checks consistency.
              return 0 ; // default is no min valued specified
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(14136) + ex.Message );
          }
      }      
      // set min column count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MinColumnCount(int InputIndex, int MinColCount) 
      {   if (Protection.ProtectedStrings.Check(52))
          {
                 // Index is checked before the value range, so an out-of-range index wins over an
                 // out-of-range count.
                 if (InputIndex < 0  ||  InputIndex >= maxInputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(14202) );
                 // Column counts are limited to 0..999, the same ceiling that
                 // Get_Input_MaxColumnCount returns by default.
                 if (MinColCount < 0  ||  MinColCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(14310) );
                 // A stored maximum of 0 is skipped, so it never blocks a minimum. Example: max 10
                 // stored, min 12 throws; max 0 stored, min 12 is accepted. The check uses only an
                 // explicitly stored maximum, not the getter's default of 999, which the 0..999
                 // range already covers.
                 if (inputMap_maxColumnCount != null  &&  inputMap_maxColumnCount.ContainsKey(InputIndex)  &&
                     inputMap_maxColumnCount[InputIndex] != 0  &&  MinColCount > inputMap_maxColumnCount[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(14420) );
                 // Allocated only once both the range and the cross-check have passed.
                 if (inputMap_minColumnCount == null)
                    inputMap_minColumnCount = new Dictionary<int,int>() ;
                 // Overwrites any earlier minimum for this input.
                 inputMap_minColumnCount[InputIndex] = MinColCount ;
                 All_Specs_to_true() ; 
          }
      }


      // get input min row count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MinRowCount(int InputIndex)                        
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(14614) );
          // Looks up inputMap_minRowCount; a missing map or key yields 0, and any exception is
          // rewrapped.
          try
          {   if (inputMap_minRowCount != null && inputMap_minRowCount.ContainsKey(InputIndex)) 
                 return inputMap_minRowCount[InputIndex] ;
              return 0 ; // default value is 'no constraint'
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(14716) + ex.Message );
          }
      }      
      // set min row count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MinRowCount(int InputIndex, int minRowCount) 
      {   if (!Protection.ProtectedStrings.Check(56))
             return ;
                 // As in every setter, the steps below run only when Check(56) holds.
                 if (InputIndex < 0  ||  InputIndex >= maxInputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(14776) );
                 // Rows are limited to 0..default_max_row_count, which the max-row getter also returns as its
                 // default.
                 if (minRowCount < 0  ||  minRowCount > default_max_row_count)
                    throw new Exception( Protection.ProtectedStrings.Get(14878) );
                 // Only a stored nonzero maximum is compared. Example: max rows 100 stored, min
                 // 150 throws; with no stored maximum, min 150 is accepted as long as it does not
                 // exceed default_max_row_count.
                 if (inputMap_maxRowCount != null  &&  inputMap_maxRowCount.ContainsKey(InputIndex)  &&
                     inputMap_maxRowCount[InputIndex] != 0  &&  minRowCount > inputMap_maxRowCount[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(14976) );
                 // Created after the range and cross-checks, so a rejected value allocates
                 // nothing.
                 if (inputMap_minRowCount == null)
                    inputMap_minRowCount = new Dictionary<int,int>() ;
                 inputMap_minRowCount[InputIndex] = minRowCount ;
                 All_Specs_to_true() ; 
      }


      // get input max column count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MaxColumnCount(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(15152) );
          // Returns a stored maximum in 0..999, or 999 when nothing is stored.
          try
          {   if (inputMap_maxColumnCount != null && inputMap_maxColumnCount.ContainsKey(InputIndex)) 
                 return inputMap_maxColumnCount[InputIndex] ;
              // 999 matches the upper bound that both column setters enforce.
              return 999 ; // max limit by default
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(15260) + ex.Message );
          }
      }      
      // set max column count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MaxColumnCount(int InputIndex, int MaxColumnCount) 
      {   if (!Protection.ProtectedStrings.Check(60))
             return ;
                 // As in every setter, the steps below run only when Check(60) holds.
                 if (InputIndex < 0  ||  InputIndex >= maxInputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(15326) );
                 // Allows 0. Because of the cross-check below, 0 can only be stored while the
                 // minimum is 0 or unset.
                 if (MaxColumnCount < 0  ||  MaxColumnCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(15434) );
                 // A stored minimum of 0 is skipped. Example: min 5 stored, max 3 throws and max 0
                 // throws too, since 0 < 5; with min unset, max 0 is stored, and afterward the min
                 // setter ignores it because it is zero.
                 if (inputMap_minColumnCount != null  &&  inputMap_minColumnCount.ContainsKey(InputIndex)  &&
                     inputMap_minColumnCount[InputIndex] != 0  &&  MaxColumnCount < inputMap_minColumnCount[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(15544) );
                 // Lazily created after every check has passed.
                 if (inputMap_maxColumnCount == null)
                    inputMap_maxColumnCount = new Dictionary<int,int>() ;
                 inputMap_maxColumnCount[InputIndex] = MaxColumnCount ;
                 All_Specs_to_true() ; 
      }


      // get input max row count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MaxRowCount(int InputIndex)                        
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(15740) );
          // Looks up inputMap_maxRowCount, falling back to default_max_row_count.
          try
          {   if (inputMap_maxRowCount != null && inputMap_maxRowCount.ContainsKey(InputIndex)) 
                 return inputMap_maxRowCount[InputIndex] ;
              // This default equals the upper bound that both row setters enforce, so an unset
              // maximum reads as the widest allowed value.
              return default_max_row_count ; // max rows default value
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(15842) + ex.Message );
          }
      }      
      // set max row count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MaxRowCount(int InputIndex, int MaxRowCount) 
      {   if (!Protection.ProtectedStrings.Check(64))
             return ;
                 // As in every setter, the steps below run only when Check(64) holds.
                 if (InputIndex < 0  ||  InputIndex >= maxInputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(15902) );
                 // Same ceiling as the row-minimum setter: values above default_max_row_count or
                 // below 0 are rejected.
                 if (MaxRowCount < 0  ||  MaxRowCount > default_max_row_count)
                    throw new Exception( Protection.ProtectedStrings.Get(16004) );
                 // Rejects a maximum below a stored nonzero minimum. Example: min 20 stored, max
                 // 10 throws; min 0 or unset, any max in range is accepted.
                 if (inputMap_minRowCount != null  &&  inputMap_minRowCount.ContainsKey(InputIndex)  &&
                     inputMap_minRowCount[InputIndex] != 0  &&  MaxRowCount < inputMap_minRowCount[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(16102) );
                 if (inputMap_maxRowCount == null)
                    inputMap_maxRowCount = new Dictionary<int,int>() ;
                 inputMap_maxRowCount[InputIndex] = MaxRowCount ;
                 All_Specs_to_true() ; 
      }


      // get min column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MinColumnCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(16280) );
          // Output column minimum; a missing map or key gives 0, and any exception is rewrapped
          // with a protected-string prefix.
          try
          {   if (outputMap_minColumnCount != null && outputMap_minColumnCount.ContainsKey(OutputIndex)) 
                 return outputMap_minColumnCount[OutputIndex] ;
              return 0 ; // no min column count specified --> desired default behavior
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(16392) + ex.Message );
          }
      }      
      // set min column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_MinColumnCount(int OutputIndex, int MinColumnCount) 
      {   if (!Protection.ProtectedStrings.Check(68))
             return ;
                 // As in every setter, the steps below run only when Check(68) holds.
                 if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(16460) );
                 // Same 0..999 column range as the input setters.
                 if (MinColumnCount < 0  ||  MinColumnCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(16570) );
                 // Compares only against a stored nonzero output maximum. Example: max 4 stored,
                 // min 6 throws; max 0 stored, min 6 passes.
                 if (outputMap_maxColumnCount != null  &&  outputMap_maxColumnCount.ContainsKey(OutputIndex)  &&
                     outputMap_maxColumnCount[OutputIndex] != 0  &&  MinColumnCount > outputMap_maxColumnCount[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(16682) );
                 if (outputMap_minColumnCount == null)
                    outputMap_minColumnCount = new Dictionary<int,int>() ;
                 outputMap_minColumnCount[OutputIndex] = MinColumnCount ;
                 All_Specs_to_true() ; 
      }


      // get min row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MinRowCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(16878) );
          // Output row minimum; a missing map or key gives 0.
          try
          {   if (outputMap_minRowCount != null && outputMap_minRowCount.ContainsKey(OutputIndex)) 
                 return outputMap_minRowCount[OutputIndex] ;
              return 0 ; // no minimum specified
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(16984) + ex.Message );
          }
      }      
      // set min row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_MinRowCount(int OutputIndex, int MinRowCount) 
      {   if (!Protection.ProtectedStrings.Check(72))
             return ;
                 // As in every setter, the steps below run only when Check(72) holds.
                 if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(17046) );
                 // Row range is 0..default_max_row_count, the value Get_Output_MaxRowCount returns
                 // when unset.
                 if (MinRowCount < 0  ||  MinRowCount > default_max_row_count)
                    throw new Exception( Protection.ProtectedStrings.Get(17150) );
                 // Cross-check against a stored nonzero output row maximum. Example: max 50, min
                 // 60 throws.
                 if (outputMap_maxRowCount != null  &&  outputMap_maxRowCount.ContainsKey(OutputIndex)  &&
                     outputMap_maxRowCount[OutputIndex] != 0  &&  MinRowCount > outputMap_maxRowCount[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(17250) );
                 if (outputMap_minRowCount == null)
                    outputMap_minRowCount = new Dictionary<int,int>() ;
                 outputMap_minRowCount[OutputIndex] = MinRowCount ;
                 All_Specs_to_true() ; 
      }


      // get max column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MaxColumnCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(17428) );
          // Output column maximum; a missing map or key gives 999.
          try
          {   if (outputMap_maxColumnCount != null && outputMap_maxColumnCount.ContainsKey(OutputIndex)) 
                 return outputMap_maxColumnCount[OutputIndex] ;
              return 999 ; // default value for max column count
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(17540) + ex.Message );
          }
      }      
      // set max column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_MaxColumnCount(int OutputIndex, int MaxColumnCount) 
      {   if (Protection.ProtectedStrings.Check(76))
          {
                 // Runs only under Check(76). Index is checked first, then the range, then the
                 // cross-check against the minimum.
                 if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(17608) );
                 if (MaxColumnCount < 0  ||  MaxColumnCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(17718) );
                 // Rejects a maximum below a stored nonzero minimum. Example: min 8, max 7 throws;
                 // min unset, max 0 is accepted and afterward skipped by the min setter.
                 if (outputMap_minColumnCount != null  &&  outputMap_minColumnCount.ContainsKey(OutputIndex)  &&
                     outputMap_minColumnCount[OutputIndex] != 0  &&  MaxColumnCount < outputMap_minColumnCount[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(17830) );
                 if (outputMap_maxColumnCount == null)
                    outputMap_maxColumnCount = new Dictionary<int,int>() ;
                 outputMap_maxColumnCount[OutputIndex] = MaxColumnCount ;
                 All_Specs_to_true() ; 
          }
      }


      // get max row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MaxRowCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
             throw new Exception( Protection.ProtectedStrings.Get(18028) );
          // Output row maximum; a missing map or key gives default_max_row_count.
          try
          {   if (outputMap_maxRowCount != null && outputMap_maxRowCount.ContainsKey(OutputIndex)) 
                 return outputMap_maxRowCount[OutputIndex] ;
              return default_max_row_count ; // max number of rows by default
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(18134) + ex.Message );
          }
      }      
      // set max row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_MaxRowCount(int OutputIndex, int MaxRowCount) 
      {   if (Protection.ProtectedStrings.Check(80))
          {
                 // Gated by Check(80); the same index, range and cross-check order as the other
                 // count setters.
                 if (OutputIndex < 0  ||  OutputIndex >= maxOutputCount)
                    throw new Exception( Protection.ProtectedStrings.Get(18196) );
                 if (MaxRowCount < 0  ||  MaxRowCount > default_max_row_count)
                    throw new Exception( Protection.ProtectedStrings.Get(18300) );
                 // Rejects a maximum below a stored nonzero output row minimum. Example: min 30,
                 // max 25 throws.
                 if (outputMap_minRowCount != null  &&  outputMap_minRowCount.ContainsKey(OutputIndex)  &&
                     outputMap_minRowCount[OutputIndex] != 0  &&  MaxRowCount < outputMap_minRowCount[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(18406) );
                 if (outputMap_maxRowCount == null)
                    outputMap_maxRowCount = new Dictionary<int,int>() ;
                 outputMap_maxRowCount[OutputIndex] = MaxRowCount ;
                 All_Specs_to_true() ; 
          }
      }








      // ------------------------------------------------------------  
      //    INPUT PROPERTIES



      // get input table fields
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TableFields Get_Input_TableFields(int InputIndex)                        
                              // get table fields for one input stream only
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(18586) );
          // Unlike the other getters, there is no fallback here. If the dictionary was never
          // created, or this index was never set, the lookup throws, and that error surfaces as
          // the wrapped exception. An entry stored as null returns null.
          try
          {   return inputMap_fieldsFrom[InputIndex] ;
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(18688) + ex.Message );
          }
      }      
      // set table field specifications for one input stream only            
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_TableFields(int InputIndex, TableFields TblFields) 
      {   if (InputIndex < 0  ||  InputIndex >= maxInputCount)
             throw new Exception( Protection.ProtectedStrings.Get(18748) );
          // Null is accepted and stored; only a non-null but empty TableFields is rejected. This
          // setter has no Check gate.
          if (TblFields != null  &&  TblFields.IsEmpty)
             throw new Exception( Protection.ProtectedStrings.Get(18850) ); 
          // Created only after the empty check passes. Once it exists, the getter no longer fails
          // on the missing dictionary, only on a missing key.
          if (inputMap_fieldsFrom == null)
             inputMap_fieldsFrom = new Dictionary<int, TableFields>() ;
          // Replaces any earlier specification for this input, including with null.
          inputMap_fieldsFrom[InputIndex] = TblFields ;
          All_Specs_to_true() ; 
      } 

   }

}
