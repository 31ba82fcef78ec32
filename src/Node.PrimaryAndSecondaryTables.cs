namespace NorviMex
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	public partial class Node
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		private WriterFunctionSingleTable GetPrimaryTable(int index)
		{
			// The upper bound is the count maxInputCount, so valid positions run from 0 to that count
			// minus one; a count of zero rejects every position.
			if (index < 0 || index >= maxInputCount)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43540));
			}
			try
			{
				// Nothing creates the dictionary on read, so a get before any set, or at an
				// in-range position never set, lands here and is rethrown with the inner message
				// appended.
				return outputMap_CustomWriterFunc[index];
			}
			catch (System.Exception exception)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43660) + exception.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		private void SetPrimaryTable(int index, WriterFunctionSingleTable table)
		{
			if (index < 0 || index >= maxInputCount)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43738));
			}
			// The collection is created on first write only; reads before that fail.
			if (outputMap_CustomWriterFunc == null)
			{
				outputMap_CustomWriterFunc = new Dictionary<int, WriterFunctionSingleTable>();
			}
			outputMap_CustomWriterFunc[index] = table;
			// Raised after every successful store, including one that stores the same table again.
			All_Specs_to_true();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		private WriterFunctionSingleTable GetSecondaryTable(int index)
		{
			if (index < 0 || index >= maxOutputCount)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43858));
			}
			try
			{
				return outputMap_leftoverOutputCustomWriterFunc[index];
			}
			catch (System.Exception exception)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43982) + exception.Message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		private void SetSecondaryTable(int index, WriterFunctionSingleTable table)
		{
			if (index < 0 || index >= maxOutputCount)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(44062));
			}
			if (outputMap_leftoverOutputCustomWriterFunc == null)
			{
				outputMap_leftoverOutputCustomWriterFunc = new Dictionary<int, WriterFunctionSingleTable>();
			}
			outputMap_leftoverOutputCustomWriterFunc[index] = table;
			// Same rule as the primary set: fires after every store, never after a rejected
			// position.
			All_Specs_to_true();
		}
	}
}
