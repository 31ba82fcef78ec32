/*
 * Holds an ordered list of condition cells, turns condition tables into arrays of such lists with
 * one list per table row, and applies a list to a table to pick row indices.
 * CreateConditionListArray_sec checks a condition table whose text attribute fields carry a ConFl_
 * prefix and strips them to plain field names. It then hands names and values to
 * CreateConditionMatrix_sec, which builds each row's list through the field/value constructor, one
 * ConditionCell.CreateConditionCell_A call per non-empty value. ApplyConditionListToTable folds
 * the row indices each cell matches into one set, in the list's order. Editing methods change the
 * cell list in place.
 */
using System;
using System.Runtime.CompilerServices; 
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Text.RegularExpressions;


// Attribute 1
    // Cond_1_1
    // ||
    // Cond_1_2
// &&
// Attribute 2
    // Cond_2_1
    // ||
    // Cond_2_2
    // ||
    // Cond_2_3


    namespace NorviMex
{
    public sealed partial class ConditionList
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ConditionList()
        { 
            this.CondCells = new List<ConditionCell>();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ConditionList(params ConditionCell[] CondCells)
        {
            this.CondCells = new List<ConditionCell>();
            // A null or empty argument array leaves the list empty, and null cells or cells
            // reporting IsEmpty are skipped, so this path adds only non-empty cells.
            if (CondCells != null && CondCells.Length > 0)
            {
                for (int C = 0; C < CondCells.Length; C++)
                {
                    if (CondCells[C] != null && !CondCells[C].IsEmpty)
                    {
                        this.CondCells.Add(CondCells[C]);
                    }
                }
            }
        }
        /// <summary>
        /// One cell a field, made from the condition string at the same position; fields with an
        /// empty value get no cell.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ConditionList(TextVector CellFields, TextVector CellValues, MetaData md, ConditionLogic DefaultCondLogic)
        {
            this.CondCells = new List<ConditionCell>();
            // Fields and values are paired by index C, so value C belongs to field C. A null or
            // empty value means no condition on that field. Cells returned by
            // CreateConditionCell_A are added without an IsEmpty check.
            for (int C = 0; C < CellFields.nLength; C++)
            {
                if (CellValues[C] != null && CellValues[C] != "")
                {
                    this.CondCells.Add(ConditionCell.CreateConditionCell_A(md, CellFields[C], CellValues[C], DefaultCondLogic));
                }
            }
        }
        /// <summary>
        /// Backing store for the cells; its order is the order ApplyConditionListToTable combines
        /// them in, so insert position matters.
        /// </summary>
        private List<ConditionCell> CondCells;
        public int CellCount { [MethodImpl(MethodImplOptions.NoInlining)] get { return CondCells.Count; } }
        public bool IsEmpty { [MethodImpl(MethodImplOptions.NoInlining)] get { return CondCells == null || CondCells.Count == 0; } }
        /// <summary>
        /// Reads through ElementAt, so an index outside 0..CellCount-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ConditionCell this[int CellInd] { [MethodImpl(MethodImplOptions.NoInlining)] get { return CondCells.ElementAt(CellInd); } }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ConditionList CreateEmptyList()
        {
            return new ConditionList();
        }

        // ConditionList begin
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddCellToList(params ConditionCell[] CondCells)
        { // CondList modified
            // Uses the same filtering as the params constructor, dropping null or IsEmpty cells
            // silently. Any failure is rethrown as a plain Exception with a CondList.AddCell
            // prefix.
            try
            {
                if (CondCells != null && CondCells.Length > 0)
                {
                    for (int C = 0; C < CondCells.Length; C++)
                    {
                        if (CondCells[C] != null && !CondCells[C].IsEmpty)
                        {
                            this.CondCells.Add(CondCells[C]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("CondList.AddCell : " + ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddCellToList(ref ConditionList CondList, params ConditionCell[] CondCells)
        { // CondList modified
            // Creates the list when the caller's variable is null; because CondList is passed by
            // ref, the caller's variable then points at the new list.
            if (CondList == null) { CondList = new ConditionList(); }
            CondList.AddCellToList(CondCells);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeleteCell(int CellInd)
        { // CondList modified
            try
            {
                // An index outside the list throws from RemoveAt and is rewrapped, so the caller
                // sees a plain Exception.
                this.CondCells.RemoveAt(CellInd);
            }
            catch (Exception e)
            {
                throw new Exception("CondList.DeleteCell" + e.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteCell(ref ConditionList CondList, int CellInd)
        { // CondList modified
            // Unlike AddCellToList, no list is created here; a null list or one with zero cells is
            // an error.
            if (CondList == null || CondList.CellCount==0) { throw new Exception("CondList.DeleteCell Empty list passed for deletion"); }
            CondList.DeleteCell(CellInd);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReplaceCell(int CellInd, ConditionCell CondCell)
        { // CondList modified
            try
            {
                if (CondCell == null || CondCell.IsEmpty) { throw new Exception("CondList.ReplaceCell Empty cell assigned for replacement"); }
                if (CondCell!=null && !CondCell.IsEmpty)
                {
                    // Removing and then inserting at the same index puts the new cell at position
                    // CellInd and leaves the count unchanged. If CellInd is out of range, RemoveAt
                    // throws before anything is inserted.
                    this.CondCells.RemoveAt(CellInd);
                    this.CondCells.Insert(CellInd, CondCell);
                }
            }
            catch (Exception e)
            {
                throw new Exception("CondList.AddCell" + e.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReplaceCell(ref ConditionList CondList, int CellInd, ConditionCell CondCell)
        { // CondList modified
            if(CondList==null || CondList.CellCount==0) { throw new Exception("CondList.ReplaceCell Empty list passed for replacement"); }
            CondList.ReplaceCell(CellInd, CondCell);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string ConditionListToStr()
        {
            // Returns the literal "empty" when there are no cells. Otherwise each cell is written
            // as a line break, "Cell : " with its index, another line break and the cell's
            // ToString, so the text starts with a line break. For two cells the result is \r\nCell
            // : 0\r\n<cell 0>\r\nCell : 1\r\n<cell 1>.
            if (IsEmpty) { return "empty"; }
            String retvalue = "";
            for (int C1 = 0; C1 < this.CellCount; C1++)
            {
                retvalue = retvalue + "\r\n" + "Cell : " + C1 + "\r\n" + this[C1].ToString();
            }
            return (retvalue);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string  ToString()
        {
            return ConditionListToStr();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConditionMatrixToStr(ConditionList[] CondMatrix)
        {
            // Uses the same layout as ConditionListToStr one level up: each list is headed by
            // "List : " and its index, and its cells follow through ConditionList.ToString.
            if (CondMatrix == null || CondMatrix.Length == 0) { return "empty"; }
            String retvalue = "";
            for (int C1 = 0; C1 < CondMatrix.Length; C1++)
            {
                retvalue = retvalue + "\r\n" + "List : " + C1 + "\r\n" + CondMatrix[C1].ToString();
            }
            return (retvalue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ConditionList[] CreateConditionMatrix_sec(TextVector CellFields, TextMatrix CellValues, MetaData md, ConditionLogic DefaultCondLogic = ConditionLogic.Intersect)
        {
            try
            {
                // When both fields and values are null or empty, the result is a zero-length array
                // rather than an error.
                if (CellFields == null || CellFields.IsEmpty) { if (CellValues == null || CellValues.IsEmpty) { return new ConditionList[0]; } }
                if (CellFields.nLength != CellValues.nCols) { throw new Exception("ConditionList.CreateConditionMatrix Mismatch in the lengths of cell fields and corresponding values"); }
                if (md == null || md.IsEmpty) { throw new Exception("Create condition matrix is passed an empty or NULL metadata"); }
                // Every condition field must appear in md.AllFields; this is checked once, before
                // any cell is built.
                if (!TextVector.IfV2containsV1(CellFields, md.AllFields)) { throw new Exception("Condition builder is passed a field which is not in metadata"); }
                TextVector CellValueVector;
                ConditionList[] CondList = new ConditionList[CellValues.nRows];
                // Row i of CellValues becomes list i, so the result length equals
                // CellValues.nRows. A row whose values are all empty gives an empty list.
                for (int i = 0; i < CellValues.nRows; i++)
                {
                    CellValueVector = TextMatrix.ToVector(CellValues, MatrixAlignment.nHorizontal, i);
                    CondList[i] = new ConditionList(CellFields, CellValueVector, md, DefaultCondLogic);
                }
                return CondList;
            }
            catch (Exception e)
            {
                throw new Exception("CreateConditionMatrix: " + e.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ConditionList[] CreateConditionMatrix(TextVector CellFields, TextMatrix CellValues, MetaData md, ConditionLogic DefaultCondLogic = ConditionLogic.Intersect)
        {
            return CreateConditionMatrix_sec(CellFields, CellValues, md, DefaultCondLogic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ConditionList[] CreateConditionListArray_sec(MatrixTable ConditionTbl, ConditionLogic DefaultCondLogic = ConditionLogic.Intersect)
        {
            try
            {
                // The condition table must be non-empty and have at least one text attribute field
                // and no other kind, since every column is read as a text condition.
                if (ConditionTbl == null || ConditionTbl.IsEmpty) { throw new Exception("Condition specification matrix is empty"); }
                if (ConditionTbl.TextAttributeFields.nLength == 0) { throw new Exception("Condition specification matrix's attribute structure requires at least one text attribute field"); }
                if (ConditionTbl.NumAttributeFields.nLength > 0 || ConditionTbl.KeyFigureFields.nLength > 0) { throw new Exception("Condition rule specification matrix must have only text attribute fields"); }
                string st = @"^ConFl";
                TextVector AttribFieldVector = ConditionTbl.TextAttributeFields;
                TextVector CellFields = new TextVector(AttribFieldVector.nLength);
                // Each attribute field name must match ^ConFl ignoring case and then loses a
                // leading ConFl_ prefix, so ConFl_Region becomes Region. Any field without the
                // prefix aborts the whole build.
                for (int i = 0; i < AttribFieldVector.nLength; i++)
                {
                    if (Regex.IsMatch(AttribFieldVector[i], st, RegexOptions.IgnoreCase))
                    {
                        CellFields[i] = Regex.Replace(AttribFieldVector[i], @"^ConFl_", "", RegexOptions.IgnoreCase);
                    }
                    else
                    {
                        throw new Exception("Condition specification matrix's attribute field " + AttribFieldVector[i] + " doesn't have a ConFl_ prefix");
                    }
                }
                // The stripped names are checked against the table's own metadata, which is also
                // the metadata the cells are built from.
                if (!TextVector.IfV2containsV1(CellFields, ConditionTbl.metaData.AllFields)) { throw new Exception("Condition builder is passed a field which is not in metadata"); }
                TextMatrix CellValues = ConditionTbl.TextAttribValues;
                ConditionList[] CondList = CreateConditionMatrix_sec(CellFields, CellValues, ConditionTbl.metaData, DefaultCondLogic);
                return CondList;
            }
            catch (Exception e)
            {
                throw new Exception("CreateConditionListArray: " + e.Message);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ConditionList[] CreateConditionListArray(MatrixTable ConditionTbl, ConditionLogic DefaultCondLogic = ConditionLogic.Intersect)
        {
            return CreateConditionListArray_sec(ConditionTbl, DefaultCondLogic);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static NumVector ApplyConditionListToTable(ConditionList CondList, MatrixTable Tbl, bool IgnoreHierarchy = true, bool ErrorIfConditionNotRelevant = false)
        {
            try
            {
                // A null or empty table gives an empty vector. A null or empty condition list
                // gives every row index, so no condition means no filtering.
                if (Tbl == null || Tbl.IsEmpty) { return new NumVector(); } // if the table is empty return an empty num vector
                NumVector RowInds = NumVector.CreateSequenceVector(0, 1, Tbl.RowCount); // include the first row - attribute structure row
                if (CondList == null || CondList.IsEmpty) { return RowInds; } // if the conditionlist is empty return all rows
                NumVector tempinds;
                NumVector AggRowInds = NumVector.CreateSequenceVector(0, 1, Tbl.RowCount);// include the first row - attribute structure row
                // Starting from all rows, cells are applied in list order, and each cell's matched
                // rows update the running set according to its CondLogic: Include unions,
                // Intersect intersects, Exclude subtracts, and any other value leaves the set
                // unchanged. Order matters: with rows {0,1,2,3}, an Intersect cell matching
                // {0,1,2} followed by an Exclude cell matching {2} leaves {0,1}. An Include cell
                // adds nothing unless earlier cells narrowed the set.
                foreach (ConditionCell c in CondList.CondCells)
                {
                    tempinds = ConditionCell.ApplyConditionToTable(c, Tbl, IgnoreHierarchy, ErrorIfConditionNotRelevant);
                    switch (c.CondLogic)
                    {
                        case ConditionLogic.Include: AggRowInds = NumVector.Union(AggRowInds, tempinds); break;
                        case ConditionLogic.Intersect: AggRowInds = NumVector.Intersection(AggRowInds, tempinds); break;
                        case ConditionLogic.Exclude: AggRowInds = NumVector.SetDifference(AggRowInds, tempinds); break;
                    }
                }
                return AggRowInds;
            }
            catch (Exception e) { throw new Exception("CondList.ApplyCondition" + e.Message); }
        }
    }
}
