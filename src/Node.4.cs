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
			// The upper bound is the count n0uRwukgP, so valid positions run from 0 to that count
			// minus one; a count of zero rejects every position.
			if (index < 0 || index >= n0uRwukgP)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43540));
			}
			try
			{
				// Nothing creates the dictionary on read, so a get before any set, or at an
				// in-range position never set, lands here and is rethrown with the inner message
				// appended.
				return FFHlLULUVE[index];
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
			if (index < 0 || index >= n0uRwukgP)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43738));
			}
			// The collection is created on first write only; reads before that fail.
			if (FFHlLULUVE == null)
			{
				FFHlLULUVE = new Dictionary<int, WriterFunctionSingleTable>();
			}
			FFHlLULUVE[index] = table;
			// Raised after every successful store, including one that stores the same table again.
			TnRrta92E();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete]
		private WriterFunctionSingleTable GetSecondaryTable(int index)
		{
			if (index < 0 || index >= HL4TSuxoj)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(43858));
			}
			try
			{
				return YBulNGSat9[index];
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
			if (index < 0 || index >= HL4TSuxoj)
			{
				throw new Exception(ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh.eyj01t0av(44062));
			}
			if (YBulNGSat9 == null)
			{
				YBulNGSat9 = new Dictionary<int, WriterFunctionSingleTable>();
			}
			YBulNGSat9[index] = table;
			// Same rule as the primary set: fires after every store, never after a rejected
			// position.
			TnRrta92E();
		}

		public delegate void NodeHandler(object sender, EventArgs e);
	}
}
