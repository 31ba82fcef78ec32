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
      {   if (OutputIndex < 0  ||  OutputIndex >= RPIliyhDZA.Count)
             throw new Exception( Protection.ProtectedStrings.Get(11154) );
          // The bound is the count of the output list itself; the returned timestamp may be null.
          return this.RPIliyhDZA[OutputIndex].OutputTimestamp ;
      }





      // ------------------------------------------------------------  
      //    INPUT/OUTPUT PROPERTIES

      // get if null permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Get_Input_IfNullPermitted(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(11300) );
          // A missing key means no entry was ever set, and true is returned. Any failure in the
          // lookup is rethrown as a plain Exception whose text is the prefix followed by the
          // original message; the original exception object is not attached.
          try
          {   if (this.SNIl9ar5mM.ContainsKey(InputIndex)) return this.SNIl9ar5mM[InputIndex] ;
              return true ; // default is true
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(11410) + ex.Message );
          }
      }
      // set if null permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_IfNullPermitted(int InputIndex, bool IfNullPermitted) 
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(11478) );
          // Any bool is valid, so only the index is checked before storing.
          if (this.SNIl9ar5mM == null)
             this.SNIl9ar5mM = new Dictionary<int,bool>() ;
          // Overwrites any value already set for this input.
          this.SNIl9ar5mM[InputIndex] = IfNullPermitted ;

          // Refresh after the store so the node sees the new flag.
          this.InitializeNodeFromGrandparent() ; 
      } 


      // set all inputs if null permitted (convenience setter)
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_AllInputs_IfNullPermitted(bool IfNullPermitted) 
      {   J8YuqOP0f = IfNullPermitted ;
          // The flag is held apart from the per-input entries. Get_Input_IfNullPermitted does not
          // read it, and this call leaves existing per-input entries unchanged.
          this.InitializeNodeFromGrandparent() ; 
      }
      // get all inputs if null permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Get_AllInputs_IfNullPermitted()
      {   return J8YuqOP0f ;
      }


      // get if output null is permitted
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool Get_Output_IfNullPermitted(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(11588) );
          // Same default and rethrow rule as the input getter: a missing key gives true.
          try
          {   if (this.r2BlEEXpOi.ContainsKey(OutputIndex)) return this.r2BlEEXpOi[OutputIndex] ;
              return true ; // default is true
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(11702) + ex.Message );
          }
      }      
      // set if nulls permitted for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_IfNullPermitted(int OutputIndex, bool IfNullPermitted) 
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(11772) );
          // Created on first use; the getter's ContainsKey relies on it existing.
          if (this.r2BlEEXpOi == null)
             this.r2BlEEXpOi = new Dictionary<int,bool>() ;
          this.r2BlEEXpOi[OutputIndex] = IfNullPermitted ;
          // Refresh after the store so the node sees the new flag.
          this.InitializeNodeFromGrandparent() ; 
      } 






      // get input 'ContainsFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Input_ContainsFields(int InputIndex)      
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(11884) );
          try
          {   if (apGlxIgMRx.ContainsKey(InputIndex)) 
                 return apGlxIgMRx[InputIndex] ;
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
                 // This block runs only when Check(36) is true; otherwise the call returns
                 // silently and the previous value stays.
                 if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
                    throw new Exception( Protection.ProtectedStrings.Get(12058) );
                 // null is accepted and stored, so the getter then returns null for this input. An
                 // empty vector, or any null or "" entry, throws before anything is stored,
                 // leaving the previous value in place.
                 if (Fields != null)
                 {   if (Fields.IsEmpty) 
                        throw new Exception( Protection.ProtectedStrings.Get(12166) );
                     // Every entry is checked, so a single blank name, as in ["A", "", "C"],
                     // rejects the whole vector.
                     for (Int32 n=0 ; n < Fields.nLength ; n++)
                         if (Fields[n] == null  ||  Fields[n] == "")
                            throw new Exception( Protection.ProtectedStrings.Get(12272) );
                 }
                 // The dictionary is created lazily and only after validation passes, so a
                 // rejected call never allocates it.
                 if (apGlxIgMRx == null)
                    apGlxIgMRx = new Dictionary<int,TextVector>() ;
                 // Indexer assignment replaces any earlier value for the same index instead of
                 // throwing on a duplicate key.
                 apGlxIgMRx[InputIndex] = Fields ;
                 // The refresh runs after the store so the node is rebuilt from the new value; a
                 // throw in the checks above skips it.
                 InitializeNodeFromGrandparent() ; 
          }
      } 

      // get output 'ContainsFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Output_ContainsFields(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(12414) );
          try
          {   if (Mk8lZO4Nso.ContainsKey(OutputIndex)) return Mk8lZO4Nso[OutputIndex] ;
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
                 if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
                    throw new Exception( Protection.ProtectedStrings.Get(12594) );
                 // Same rules as the input version: null clears, an empty vector or a blank entry
                 // throws before storing.
                 if (Fields != null)
                 {   if (Fields.IsEmpty) 
                        throw new Exception( Protection.ProtectedStrings.Get(12704) );
                     for (Int32 n=0 ; n < Fields.nLength ; n++)
                         if (Fields[n] == null  ||  Fields[n] == "")
                            throw new Exception( Protection.ProtectedStrings.Get(12812) );
                 }
                 if (Mk8lZO4Nso == null)
                    Mk8lZO4Nso = new Dictionary<int,TextVector>() ;
                 Mk8lZO4Nso[OutputIndex] = Fields ;
                 InitializeNodeFromGrandparent() ;
          }
      } 







      // get input 'ExcludesFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Input_ExcludesFields(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(12956) );
          try
          {   if (lSCl1cTZTf.ContainsKey(InputIndex))
                 return lSCl1cTZTf[InputIndex] ;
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
                 if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
                    throw new Exception( Protection.ProtectedStrings.Get(13130) );
                 // Same rules as the ContainsFields setters: null clears, an empty vector or a
                 // blank entry throws before storing.
                 if (Fields != null)
                 {   if (Fields.IsEmpty) 
                        throw new Exception( Protection.ProtectedStrings.Get(13238) );
                     for (Int32 n=0 ; n < Fields.nLength ; n++)
                         if (Fields[n] == null  ||  Fields[n] == "")
                            throw new Exception( Protection.ProtectedStrings.Get(13344) );
                 }
                 if (lSCl1cTZTf == null)
                    lSCl1cTZTf = new Dictionary<int,TextVector>() ;
                 lSCl1cTZTf[InputIndex] = Fields ;
                 InitializeNodeFromGrandparent() ; 
          }
      } 

      // get output 'ExcludesFields' property
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TextVector Get_Output_ExcludesFields(int OutputIndex)
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(13486) );
          try
          {   if (wdPlnAtGxm.ContainsKey(OutputIndex))
                 return wdPlnAtGxm[OutputIndex] ;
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
          {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
                 throw new Exception( Protection.ProtectedStrings.Get(13666) );
              // null is stored as "no constraint"; an empty vector or a blank entry throws before
              // storing.
              if (Fields != null)
              {   if (Fields.IsEmpty) 
                     throw new Exception( Protection.ProtectedStrings.Get(13776) );
                  for (Int32 n=0 ; n < Fields.nLength ; n++)
                      if (Fields[n] == null  ||  Fields[n] == "")
                         throw new Exception( Protection.ProtectedStrings.Get(13884) );
              }
              if (wdPlnAtGxm == null)
                 wdPlnAtGxm = new Dictionary<int,TextVector>() ;
              wdPlnAtGxm[OutputIndex] = Fields ;
              InitializeNodeFromGrandparent() ; 
          }
      } 










      // get input min column count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MinColumnCount(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(14028) );
          try
          {   if (Ej8ldmctrF.ContainsKey(InputIndex)) 
                 return Ej8ldmctrF[InputIndex] ;
              // 0 is the lowest accepted min, so an unset min imposes nothing.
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
                 if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
                    throw new Exception( Protection.ProtectedStrings.Get(14202) );
                 // Columns are limited to 0..999, the same 999 that the max-column getter returns
                 // when nothing is set.
                 if (MinColCount < 0  ||  MinColCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(14310) );
                 // Checked against a max already stored for this input. A stored max of 0 skips
                 // the check, and equal values pass: with max 10, a min of 10 is accepted and 11
                 // throws; with max 0, any min up to 999 is accepted.
                 if (z3gl6JmyAi != null  &&  z3gl6JmyAi.ContainsKey(InputIndex)  &&
                     z3gl6JmyAi[InputIndex] != 0  &&  MinColCount > z3gl6JmyAi[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(14420) );
                 if (Ej8ldmctrF == null)
                    Ej8ldmctrF = new Dictionary<int,int>() ;
                 // Stored only after both the range check and the cross-check pass.
                 Ej8ldmctrF[InputIndex] = MinColCount ;
                 InitializeNodeFromGrandparent() ; 
          }
      }


      // get input min row count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MinRowCount(int InputIndex)                        
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(14614) );
          try
          {   if (KqrlUUPeUw.ContainsKey(InputIndex)) 
                 return KqrlUUPeUw[InputIndex] ;
              return 0 ; // default value is 'no constraint'
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(14716) + ex.Message );
          }
      }      
      // set min row count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MinRowCount(int InputIndex, int minRowCount) 
      {   if (Protection.ProtectedStrings.Check(56))
             return ;
                 // When Check(56) is true the call returns with nothing stored and no error; the
                 // steps below run only when it is false.
                 if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
                    throw new Exception( Protection.ProtectedStrings.Get(14776) );
                 // Rows are limited to 0..N7GsP0A3A, which the max-row getter also returns as its
                 // default.
                 if (minRowCount < 0  ||  minRowCount > N7GsP0A3A)
                    throw new Exception( Protection.ProtectedStrings.Get(14878) );
                 // Same cross-check for rows: a stored nonzero max row count caps the min, and
                 // equal values are accepted.
                 if (YnslJG65OR != null  &&  YnslJG65OR.ContainsKey(InputIndex)  &&
                     YnslJG65OR[InputIndex] != 0  &&  minRowCount > YnslJG65OR[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(14976) );
                 if (KqrlUUPeUw == null)
                    KqrlUUPeUw = new Dictionary<int,int>() ;
                 KqrlUUPeUw[InputIndex] = minRowCount ;
                 InitializeNodeFromGrandparent() ; 
      }


      // get input max column count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MaxColumnCount(int InputIndex)
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(15152) );
          try
          {   if (z3gl6JmyAi.ContainsKey(InputIndex)) 
                 return z3gl6JmyAi[InputIndex] ;
              // 999 is also the highest max the setters accept, so an unset max never narrows the
              // allowed range.
              return 999 ; // max limit by default
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(15260) + ex.Message );
          }
      }      
      // set max column count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MaxColumnCount(int InputIndex, int MaxColumnCount) 
      {   if (Protection.ProtectedStrings.Check(60))
             return ;
                 // When Check(60) is true the call returns with nothing stored and no error.
                 if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
                    throw new Exception( Protection.ProtectedStrings.Get(15326) );
                 if (MaxColumnCount < 0  ||  MaxColumnCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(15434) );
                 // Mirror of the min check: rejected only when a nonzero min is stored and the new
                 // max is below it. With min 4, a max of 4 passes and 3 throws; with min 0, any
                 // max in range passes.
                 if (Ej8ldmctrF != null  &&  Ej8ldmctrF.ContainsKey(InputIndex)  &&
                     Ej8ldmctrF[InputIndex] != 0  &&  MaxColumnCount < Ej8ldmctrF[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(15544) );
                 if (z3gl6JmyAi == null)
                    z3gl6JmyAi = new Dictionary<int,int>() ;
                 // Stored only after both the range check and the cross-check pass.
                 z3gl6JmyAi[InputIndex] = MaxColumnCount ;
                 InitializeNodeFromGrandparent() ; 
      }


      // get input max row count
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Input_MaxRowCount(int InputIndex)                        
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(15740) );
          try
          {   if (YnslJG65OR.ContainsKey(InputIndex)) 
                 return YnslJG65OR[InputIndex] ;
              // The default equals the upper bound the row setters accept.
              return N7GsP0A3A ; // max rows default value
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(15842) + ex.Message );
          }
      }      
      // set max row count for input
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_MaxRowCount(int InputIndex, int MaxRowCount) 
      {   if (Protection.ProtectedStrings.Check(64))
             return ;
                 // When Check(64) is true the call returns with nothing stored and no error.
                 if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
                    throw new Exception( Protection.ProtectedStrings.Get(15902) );
                 if (MaxRowCount < 0  ||  MaxRowCount > N7GsP0A3A)
                    throw new Exception( Protection.ProtectedStrings.Get(16004) );
                 // Rejected only when a nonzero min row count is stored and the new max is below
                 // it; equal values pass.
                 if (KqrlUUPeUw != null  &&  KqrlUUPeUw.ContainsKey(InputIndex)  &&
                     KqrlUUPeUw[InputIndex] != 0  &&  MaxRowCount < KqrlUUPeUw[InputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(16102) );
                 if (YnslJG65OR == null)
                    YnslJG65OR = new Dictionary<int,int>() ;
                 YnslJG65OR[InputIndex] = MaxRowCount ;
                 InitializeNodeFromGrandparent() ; 
      }


      // get min column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MinColumnCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(16280) );
          try
          {   if (jWJlGlxvlf.ContainsKey(OutputIndex)) 
                 return jWJlGlxvlf[OutputIndex] ;
              return 0 ; // no min column count specified --> desired default behavior
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(16392) + ex.Message );
          }
      }      
      // set min column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_MinColumnCount(int OutputIndex, int MinColumnCount) 
      {   if (Protection.ProtectedStrings.Check(68))
             return ;
                 // When Check(68) is true the call returns with nothing stored and no error.
                 if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
                    throw new Exception( Protection.ProtectedStrings.Get(16460) );
                 if (MinColumnCount < 0  ||  MinColumnCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(16570) );
                 // Cross-check against the output's stored max columns; a stored max of 0 is not
                 // compared.
                 if (MDulkPpTSD != null  &&  MDulkPpTSD.ContainsKey(OutputIndex)  &&
                     MDulkPpTSD[OutputIndex] != 0  &&  MinColumnCount > MDulkPpTSD[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(16682) );
                 if (jWJlGlxvlf == null)
                    jWJlGlxvlf = new Dictionary<int,int>() ;
                 jWJlGlxvlf[OutputIndex] = MinColumnCount ;
                 InitializeNodeFromGrandparent() ; 
      }


      // get min row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MinRowCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(16878) );
          try
          {   if (QgClarLhav.ContainsKey(OutputIndex)) 
                 return QgClarLhav[OutputIndex] ;
              return 0 ; // no minimum specified
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(16984) + ex.Message );
          }
      }      
      // set min row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Output_MinRowCount(int OutputIndex, int MinRowCount) 
      {   if (Protection.ProtectedStrings.Check(72))
             return ;
                 // When Check(72) is true the call returns with nothing stored and no error.
                 if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
                    throw new Exception( Protection.ProtectedStrings.Get(17046) );
                 if (MinRowCount < 0  ||  MinRowCount > N7GsP0A3A)
                    throw new Exception( Protection.ProtectedStrings.Get(17150) );
                 // Cross-check against the output's stored max rows; a stored max of 0 is not
                 // compared.
                 if (qFelj5MZZ9 != null  &&  qFelj5MZZ9.ContainsKey(OutputIndex)  &&
                     qFelj5MZZ9[OutputIndex] != 0  &&  MinRowCount > qFelj5MZZ9[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(17250) );
                 if (QgClarLhav == null)
                    QgClarLhav = new Dictionary<int,int>() ;
                 QgClarLhav[OutputIndex] = MinRowCount ;
                 InitializeNodeFromGrandparent() ; 
      }


      // get max column count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MaxColumnCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(17428) );
          try
          {   if (MDulkPpTSD.ContainsKey(OutputIndex)) 
                 return MDulkPpTSD[OutputIndex] ;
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
                 if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
                    throw new Exception( Protection.ProtectedStrings.Get(17608) );
                 if (MaxColumnCount < 0  ||  MaxColumnCount > 999)
                    throw new Exception( Protection.ProtectedStrings.Get(17718) );
                 // Rejected only when a nonzero min column count is stored for this output and the
                 // new max is below it.
                 if (jWJlGlxvlf != null  &&  jWJlGlxvlf.ContainsKey(OutputIndex)  &&
                     jWJlGlxvlf[OutputIndex] != 0  &&  MaxColumnCount < jWJlGlxvlf[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(17830) );
                 if (MDulkPpTSD == null)
                    MDulkPpTSD = new Dictionary<int,int>() ;
                 MDulkPpTSD[OutputIndex] = MaxColumnCount ;
                 InitializeNodeFromGrandparent() ; 
          }
      }


      // get max row count for output
      [MethodImpl(MethodImplOptions.NoInlining)]
      public int Get_Output_MaxRowCount(int OutputIndex)                        
      {   if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
             throw new Exception( Protection.ProtectedStrings.Get(18028) );
          try
          {   if (qFelj5MZZ9.ContainsKey(OutputIndex)) 
                 return qFelj5MZZ9[OutputIndex] ;
              return N7GsP0A3A ; // max number of rows by default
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
                 if (OutputIndex < 0  ||  OutputIndex >= HL4TSuxoj)
                    throw new Exception( Protection.ProtectedStrings.Get(18196) );
                 if (MaxRowCount < 0  ||  MaxRowCount > N7GsP0A3A)
                    throw new Exception( Protection.ProtectedStrings.Get(18300) );
                 // Rejected only when a nonzero min row count is stored for this output and the
                 // new max is below it.
                 if (QgClarLhav != null  &&  QgClarLhav.ContainsKey(OutputIndex)  &&
                     QgClarLhav[OutputIndex] != 0  &&  MaxRowCount < QgClarLhav[OutputIndex])
                    throw new Exception( Protection.ProtectedStrings.Get(18406) );
                 if (qFelj5MZZ9 == null)
                    qFelj5MZZ9 = new Dictionary<int,int>() ;
                 qFelj5MZZ9[OutputIndex] = MaxRowCount ;
                 InitializeNodeFromGrandparent() ; 
          }
      }








      // ------------------------------------------------------------  
      //    INPUT PROPERTIES



      // get input table fields
      [MethodImpl(MethodImplOptions.NoInlining)]
      public TableFields Get_Input_TableFields(int InputIndex)                        
                              // get table fields for one input stream only
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(18586) );
          // Direct indexer rather than ContainsKey: an index never set throws
          // KeyNotFoundException, surfaced as a plain Exception with that message appended. A
          // stored null comes back as null.
          try
          {   return MtRlPdPsiV[InputIndex] ;
          }
          catch(Exception ex)
          {   throw new Exception( Protection.ProtectedStrings.Get(18688) + ex.Message );
          }
      }      
      // set table field specifications for one input stream only            
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void Set_Input_TableFields(int InputIndex, TableFields TblFields) 
      {   if (InputIndex < 0  ||  InputIndex >= n0uRwukgP)
             throw new Exception( Protection.ProtectedStrings.Get(18748) );
          // null is allowed and stored; only a non-null field set that is empty is rejected.
          if (TblFields != null  &&  TblFields.IsEmpty)
             throw new Exception( Protection.ProtectedStrings.Get(18850) ); 
          if (MtRlPdPsiV == null)
             MtRlPdPsiV = new Dictionary<int, TableFields>() ;
          // Replaces the whole field set for this input; other inputs keep theirs.
          MtRlPdPsiV[InputIndex] = TblFields ;
          // Refresh after the store so the node is rebuilt with the new field set.
          InitializeNodeFromGrandparent() ; 
      } 

   }

}
