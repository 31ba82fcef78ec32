/*
 * Checks how conditions are parsed from text or from value vectors, grouped into lists and
 * condition matrices, and applied to a five-row table by the filter methods A to D, by FindRows
 * and by the date filters. Each test builds a fresh table with Table(), parses conditions against
 * that table's own metadata, filters, and compares the kept rows through Rows, which identifies
 * each row by its unique sales value. Condition tables for FilterTableA, FilterTableD and
 * CreateConditionListArray come from CondTable and share the base table's metadata object.
 * Expected row sets are written in ascending order because Rows sorts them.
 */
using System;
using System.Linq;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// Tests in the xunit collection "Licensed" do not run in parallel with one another;
    /// DataStoreTests belongs to the same collection.
    /// </summary>
    [Collection("Licensed")]
    public class ConditionTests
    {
        // Rows 0..4: region, qty (integer), bookdate (date), sales (key figure; tells the rows apart).
        static readonly double[] Sales = { 0.0, 10.5, 20.0, 30.0, 40.0 };
        /// <summary>
        /// The dates are 15 Jan, 31 Mar, 1 Apr, 30 Jun and 1 Jul 2020, stored as day numbers. They
        /// fall on both sides of month and quarter ends, and the range cases rely on the numbers
        /// comparing in day order.
        /// </summary>
        static readonly int[] Dates =
        {
            DateFunctions.DayToNumber(15, 1, 2020), DateFunctions.DayToNumber(31, 3, 2020), DateFunctions.DayToNumber(1, 4, 2020),
            DateFunctions.DayToNumber(30, 6, 2020), DateFunctions.DayToNumber(1, 7, 2020)
        };

        static MatrixTable Table()
        {
            // The two confl_ fields exist only in the metadata, so that condition tables built by
            // CondTable can carry condition columns for region and qty.
            MetaData md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "region", "qty", "bookdate", "sales", "confl_region", "confl_qty" },
                new[] { "text", "integer", "date", "key", "text", "text" });
            // Integer and date fields share the numeric matrix in field order, so each numeric row
            // is {qty, bookdate}. Text and key figures each get a matrix of their own.
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "region", "qty", "bookdate", "sales"),
                new[,] { { "north" }, { "south" }, { "east" }, { "west" }, { "north" } },
                new[,] { { 0, Dates[0] }, { 5, Dates[1] }, { 7, Dates[2] }, { 10, Dates[3] }, { 5, Dates[4] } },
                new[,] { { Sales[0] }, { Sales[1] }, { Sales[2] }, { Sales[3] }, { Sales[4] } });
        }

        // The kept rows, in ascending order (a union of matches keeps the order they were found in).
        static int[] Rows(MatrixTable t) =>
            Enumerable.Range(0, t.RowCount).Select(i => Array.IndexOf(Sales, t.GetKeyFigValue("sales", i))).OrderBy(i => i).ToArray();

        /// <summary>
        /// Passing null for the key-figure matrix gives a condition table with text and numeric
        /// columns only.
        /// </summary>
        static MatrixTable CondTable(MetaData md, string[] fields, string[,] text, int[,] num)
        {
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, fields), text, num, null);
        }

        [Fact]
        public void CreateConditionCell_A_ParsesEachFormOnEachFieldType()
        {
            MatrixTable tbl = Table();
            // Text ranges compare alphabetically: east < north < south < west. So "[east, south]"
            // keeps east, both norths and south (rows 0, 1, 2, 4), while "(east, south)" keeps
            // only the norths. The second case shows that the field name is matched regardless of
            // case and that the value is trimmed.
            var cases = new (string Field, string Cond, ConditionCellType Type, int[] Rows)[]
            {
                ("region", "north, east", ConditionCellType.ValueList, new[] { 0, 2, 4 }),
                ("Region", " north ", ConditionCellType.ValueList, new[] { 0, 4 }),
                ("region", "[east, south]", ConditionCellType.Range_ClosedClosed, new[] { 0, 1, 2, 4 }),
                ("region", "(east, south)", ConditionCellType.Range_OpenOpen, new[] { 0, 4 }),
                ("region", "[east, south)", ConditionCellType.Range_ClosedOpen, new[] { 0, 2, 4 }),
                ("region", "(east, south]", ConditionCellType.Range_OpenClosed, new[] { 0, 1, 4 }),
                ("region", ">= south", ConditionCellType.LargerThanOrEqual, new[] { 1, 3 }),
                ("region", "> south", ConditionCellType.LargerThan, new[] { 3 }),
                ("region", "<= east", ConditionCellType.SmallerThanOrEqual, new[] { 2 }),
                ("region", "< north", ConditionCellType.SmallerThan, new[] { 2 }),
                ("qty", "[5, 10)", ConditionCellType.Range_ClosedOpen, new[] { 1, 2, 4 }),
                ("qty", "(5, 10]", ConditionCellType.Range_OpenClosed, new[] { 2, 3 }),
                ("qty", ">5", ConditionCellType.LargerThan, new[] { 2, 3 }),
                ("bookdate", "[" + Dates[1] + ", " + Dates[3] + "]", ConditionCellType.Range_ClosedClosed, new[] { 1, 2, 3 }),
                ("bookdate", "< " + Dates[2], ConditionCellType.SmallerThan, new[] { 0, 1 }),
                ("sales", "(10.5, 40)", ConditionCellType.Range_OpenOpen, new[] { 2, 3 }),
                ("sales", "<= 10.5", ConditionCellType.SmallerThanOrEqual, new[] { 0, 1 }),
            };
            foreach (var c in cases)
            {
                // The form of the string alone decides the cell type, and it does so in the same
                // way for text, integer, date and key fields.
                ConditionCell cell = ConditionCell.CreateConditionCell_A(tbl.metaData, c.Field, c.Cond);
                Assert.Equal(c.Type, cell.CellType);
                // The static FilterTableB keeps the rows that match the single cell. For example,
                // qty "(5, 10]" keeps qty 7 and 10 (rows 2 and 3) but neither of the rows with qty
                // 5.
                Assert.Equal(c.Rows, Rows(MatrixTable.FilterTableB(tbl, cell)));
            }
        }

        [Fact]
        public void ValueListStartingWithZeroKeepsOnlyItsValues()
        {
            // 0 was once passed as the joker: a list starting with 0 kept every row.
            MatrixTable tbl = Table();
            // qty "0, 7" must keep the rows with qty 0 and 7 (rows 0 and 2), and sales "0, 20" the
            // rows with 0.0 and 20.0. A leading 0 is therefore an ordinary list value here.
            Assert.Equal(new[] { 0, 2 }, Rows(tbl.FilterTableB(ConditionCell.CreateConditionCell_A(tbl.metaData, "qty", "0, 7"))));
            Assert.Equal(new[] { 0, 2 }, Rows(tbl.FilterTableB(ConditionCell.CreateConditionCell_A(tbl.metaData, "sales", "0, 20"))));
        }

        [Fact]
        public void CreateConditionCell_B_C_TakeValueVectorsOfTheFieldsType()
        {
            MatrixTable tbl = Table();
            MetaData md = tbl.metaData;
            // B takes a vector whose element type fits the field (text, numeric or key); C takes
            // the values as parameters, together with the logic. For example, bookdate > Dates[2]
            // keeps 30 Jun and 1 Jul (rows 3 and 4), and sales (20, 40] keeps 30 and 40.
            ConditionCell[] cells =
            {
                ConditionCell.CreateConditionCell_B(md, "region", new TextVector(new[] { "south", "west" }), ConditionCellType.ValueList),
                ConditionCell.CreateConditionCell_B(md, "qty", new NumVector(new[] { 7, 10 }), ConditionCellType.Range_ClosedClosed),
                ConditionCell.CreateConditionCell_B(md, "sales", new KeyVector(new[] { 30.0 }), ConditionCellType.LargerThanOrEqual),
                ConditionCell.CreateConditionCell_C(md, "region", ConditionCellType.ValueList, ConditionLogic.Intersect, "south", "west"),
                ConditionCell.CreateConditionCell_C(md, "bookdate", ConditionCellType.LargerThan, ConditionLogic.Exclude, Dates[2]),
                ConditionCell.CreateConditionCell_C(md, "sales", ConditionCellType.Range_OpenClosed, ConditionLogic.Include, 20.0, 40.0),
            };
            int[][] rows = { new[] { 1, 3 }, new[] { 2, 3 }, new[] { 3, 4 }, new[] { 1, 3 }, new[] { 3, 4 }, new[] { 3, 4 } };
            for (int i = 0; i < cells.Length; i++)
                Assert.Equal(rows[i], Rows(tbl.FilterTableB(cells[i])));
            // For cell 4, FilterTableB kept its matching rows 3 and 4 even though the cell's logic
            // is Exclude. The cell still records that logic.
            Assert.Equal(ConditionLogic.Exclude, cells[4].CondLogic);
            // Each overload takes only its own field type.
            Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_B(md, "qty", new TextVector(new[] { "5" }), ConditionCellType.ValueList));
            // sales is a key figure, so the integer 5 given to C is refused.
            Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_C(md, "sales", ConditionCellType.ValueList, ConditionLogic.Intersect, 5));
        }

        [Fact]
        public void BadConditionsAreRefusedWithTheirMessage()
        {
            // Each refusal is identified by part of its message, so rewording a message breaks
            // these asserts. Reversed bounds fail for numbers and for text alike (west sorts after
            // east); a range needs two values, "x" is not a number, and an operator with nothing
            // after it has no value.
            MetaData md = Table().metaData;
            Assert.Contains("Field Name is empty", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "", "north")).Message);
            Assert.Contains("Condition string is empty", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "region", "")).Message);
            Assert.Contains("not defined in metadata", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "nofield", "1")).Message);
            Assert.Contains("increasing order", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "qty", "[10, 5]")).Message);
            Assert.Contains("increasing order", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "region", "(west, east)")).Message);
            Assert.Contains("two field values", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "qty", "[5]")).Message);
            Assert.Contains("not convertible", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "sales", ">= x")).Message);
            Assert.Contains("Field Value is empty", Assert.ThrowsAny<Exception>(() => ConditionCell.CreateConditionCell_A(md, "region", ">=")).Message);
        }

        [Fact]
        public void ConditionListsAreBuiltEditedAndPrinted()
        {
            MetaData md = Table().metaData;
            ConditionCell north = ConditionCell.CreateConditionCell_A(md, "region", "north");
            ConditionCell qty = ConditionCell.CreateConditionCell_A(md, "qty", "> 5");
            ConditionCell sales = ConditionCell.CreateConditionCell_A(md, "sales", "< 20");

            ConditionList list = ConditionList.CreateEmptyList();
            Assert.True(list.IsEmpty);
            // The null among the parameters is skipped, so four arguments give three cells.
            ConditionList.AddCellToList(ref list, north, null, qty, sales);
            Assert.Equal(3, list.CellCount);
            // A null list is replaced by a new one, which the caller gets back.
            ConditionList none = null;
            ConditionList.AddCellToList(ref none, north);
            Assert.Equal(1, none.CellCount);
            // Deleting index 1 removes qty, so the later cells move down and sales sits at index
            // 1. ReplaceCell then leaves [qty, sales].
            ConditionList.DeleteCell(ref list, 1);
            Assert.Same(sales, list[1]);
            ConditionList.ReplaceCell(ref list, 0, qty);
            Assert.Same(qty, list[0]);
            Assert.Equal(2, list.CellCount);
            Assert.Contains("Cell : 1", list.ToString());
            // Replacing a cell with null and deleting past the end (index 5 of two cells) both
            // throw.
            Assert.ThrowsAny<Exception>(() => ConditionList.ReplaceCell(ref list, 0, null));
            Assert.ThrowsAny<Exception>(() => ConditionList.DeleteCell(ref list, 5));

            // One list a row; an empty value gives no cell.
            TextMatrix values = TextMatrix.ArrayToMatrix(new[,] { { "north, south", "" }, { "", ">= 7" } });
            // Row i of the value matrix becomes list i, and column j holds the condition for field
            // name j. Empty strings give no cell, so each list here holds one cell.
            ConditionList[] matrix = ConditionList.CreateConditionMatrix(new TextVector(new[] { "region", "qty" }), values, md);
            Assert.Equal(2, matrix.Length);
            Assert.Equal("region", matrix[0][0].CondFieldName);
            Assert.Equal(new[] { "north", "south" }, matrix[0][0].ConditionValues.toArray);
            Assert.Equal(1, matrix[1].CellCount);
            Assert.Equal(ConditionCellType.LargerThanOrEqual, matrix[1][0].CellType);
            string str = ConditionList.ConditionMatrixToStr(matrix);
            Assert.Contains("List : 1", str);
            Assert.Contains("FieldName: qty", str);
            // An empty array of lists prints as "empty".
            Assert.Equal("empty", ConditionList.ConditionMatrixToStr(new ConditionList[0]));
            // A single field name for two value columns is refused.
            Assert.ThrowsAny<Exception>(() => ConditionList.CreateConditionMatrix(new TextVector(new[] { "region" }), values, md));
        }

        [Fact]
        public void CreateConditionListArrayReadsConFlColumns()
        {
            MetaData md = Table().metaData;
            // The confl_ prefix is stripped to find the field, so confl_qty "(5, 10]" becomes an
            // open-closed range on qty. The logic argument is set on the cells it creates.
            MatrixTable cond = CondTable(md, new[] { "confl_region", "confl_qty" }, new[,] { { "north", "" }, { "", "(5, 10]" } }, null);
            ConditionList[] lists = ConditionList.CreateConditionListArray(cond, ConditionLogic.Exclude);
            Assert.Equal(2, lists.Length);
            Assert.Equal("region", lists[0][0].CondFieldName);
            Assert.Equal(ConditionLogic.Exclude, lists[0][0].CondLogic);
            Assert.Equal("qty", lists[1][0].CondFieldName);
            Assert.Equal(ConditionCellType.Range_OpenClosed, lists[1][0].CellType);
            // Every column needs the prefix.
            Assert.ThrowsAny<Exception>(() => ConditionList.CreateConditionListArray(CondTable(md, new[] { "region" }, new[,] { { "north" } }, null)));
        }

        [Fact]
        public void FilterTableAAndFindRowsMatchConditionRowsWithJokers()
        {
            MatrixTable tbl = Table();
            // Row ("ALL", 5): qty 5 in any region; row ("east", 0): east with any qty.
            MatrixTable cond = CondTable(tbl.metaData, new[] { "region", "qty" }, new[,] { { "ALL" }, { "east" } }, new[,] { { 5 }, { 0 } });
            // With jokers on (the last argument), "ALL" matches any region and 0 matches any qty.
            // So ("ALL", 5) keeps rows 1 and 4, ("east", 0) keeps row 2, and the union is 1, 2, 4;
            // with the third argument true the remaining rows 0 and 3 are kept instead.
            Assert.Equal(new[] { 1, 2, 4 }, Rows(MatrixTable.FilterTableA(tbl, cond, false, true)));
            // FindRows returns the same rows as indices, which are sorted here before comparing.
            Assert.Equal(new[] { 1, 2, 4 }, MatrixTable.FindRows(tbl, cond, false, true).toArray.OrderBy(i => i));
            Assert.Equal(new[] { 0, 3 }, Rows(MatrixTable.FilterTableA(tbl, cond, true, true)));
            // Without jokers "ALL" and 0 are plain values: nothing matches, so excluding keeps all.
            Assert.Empty(MatrixTable.FindRows(tbl, cond).toArray);
            // Excluding when nothing matches returns every index, already in ascending order.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, MatrixTable.FindRows(tbl, cond, true).toArray);
            // The condition table must share the base table's metadata.
            Assert.ThrowsAny<Exception>(() => MatrixTable.FilterTableA(tbl, Table()));
        }

        [Fact]
        public void FilterTableBAndCApplyTheirLogics()
        {
            MatrixTable tbl = Table();
            MetaData md = tbl.metaData;
            // The exclude flag drops the two north rows, leaving rows 1, 2 and 3.
            Assert.Equal(new[] { 1, 2, 3 }, Rows(tbl.FilterTableB(ConditionCell.CreateConditionCell_A(md, "region", "north"), true)));

            ConditionCell northSouth = ConditionCell.CreateConditionCell_A(md, "region", "north, south");
            ConditionCell qtyPositive = ConditionCell.CreateConditionCell_A(md, "qty", "> 0", ConditionLogic.Exclude);
            ConditionCell sales20 = ConditionCell.CreateConditionCell_A(md, "sales", "20", ConditionLogic.Include);
            ConditionList list = ConditionList.CreateEmptyList();
            ConditionList.AddCellToList(ref list, northSouth);
            // The first cell keeps north and south (rows 0, 1, 4). The later cells change this set
            // in the order they were added.
            Assert.Equal(new[] { 0, 1, 4 }, Rows(tbl.FilterTableC(list)));
            ConditionList.AddCellToList(ref list, qtyPositive);
            // qty "> 0" with Exclude drops rows 1 and 4 (qty 5), leaving only row 0, whose qty is
            // 0.
            Assert.Equal(new[] { 0 }, Rows(tbl.FilterTableC(list)));
            ConditionList.AddCellToList(ref list, sales20);
            // sales "20" with Include adds row 2, whose sales is 20, to the remaining row 0.
            Assert.Equal(new[] { 0, 2 }, Rows(MatrixTable.FilterTableC(tbl, list)));
            // A condition on a field the table lacks keeps every row unless that is an error.
            MatrixTable noQty = tbl.SelectColumns(new TextVector(new[] { "region", "sales" }));
            Assert.Equal(5, noQty.FilterTableB(ConditionCell.CreateConditionCell_A(md, "qty", "5")).RowCount);
            // Called with the arguments false, true, true, the same condition on the missing field
            // throws instead of keeping all rows.
            Assert.ThrowsAny<Exception>(() => noQty.FilterTableB(ConditionCell.CreateConditionCell_A(md, "qty", "5"), false, true, true));
        }

        [Fact]
        public void FilterTableDUnitesTheRowsOfEachConditionRow()
        {
            MatrixTable tbl = Table();
            MatrixTable cond = CondTable(tbl.metaData, new[] { "confl_region", "confl_qty" },
                new[,] { { "north", "<= 0" }, { "", ">= 10" }, { "east, west", "[5, 8]" } }, null);
            // The condition rows are united. (north, "<= 0") keeps row 0 but not row 4 with qty 5;
            // ("", ">= 10") keeps row 3, the empty cell setting no condition on region; ("east,
            // west", "[5, 8]") keeps east with qty 7 (row 2) but not west with 10.
            Assert.Equal(new[] { 0, 2, 3 }, Rows(MatrixTable.FilterTableD(tbl, cond)));
            MatrixTable none = CondTable(tbl.metaData, new[] { "confl_region" }, new[,] { { "nowhere" } }, null);
            // A condition row that matches nothing gives an empty table, not an error.
            Assert.Equal(0, MatrixTable.FilterTableD(tbl, none).RowCount);
        }

        [Fact]
        public void DateFiltersKeepTheRowsOfTheirDays()
        {
            MatrixTable tbl = Table();
            // Both ends count, so 31 Mar to 30 Jun keeps rows 1, 2 and 3; with the exclude flag
            // set, rows 0 and 4 remain.
            Assert.Equal(new[] { 1, 2, 3 }, Rows(MatrixTable.DateRangeFilter(tbl, "bookdate", Dates[1], Dates[3])));
            Assert.Equal(new[] { 0, 4 }, Rows(MatrixTable.DateRangeFilter(tbl, "bookdate", Dates[1], Dates[3], true)));
            // Last day of the month (-1), on a Tuesday (2).
            Assert.Equal(new[] { 1, 3 }, Rows(MatrixTable.FilterDatesMonthly(tbl, "bookdate", Dates[0], Dates[4], new NumVector(new[] { -1 }), new NumVector(new[] { 2 }))));
            // Day 1 with no weekday list keeps 1 Apr and 1 Jul (rows 2 and 4). 15 Jan is not the
            // first of its month.
            Assert.Equal(new[] { 2, 4 }, Rows(MatrixTable.FilterDatesMonthly(tbl, "bookdate", Dates[0], Dates[4], new NumVector(new[] { 1 }), null)));
            // First day of the quarter, or the 15th of the first quarter, on a Wednesday (3).
            Assert.Equal(new[] { 0, 2, 4 }, Rows(MatrixTable.FilterDatesQuarterly(tbl, "bookdate", Dates[0], Dates[4], new NumVector(new[] { 1, 15 }), new NumVector(new[] { 3 }))));
            // Day -1 is the last day of a quarter, so within 15 Jan to 30 Jun it keeps 31 Mar and
            // 30 Jun (rows 1 and 3).
            Assert.Equal(new[] { 1, 3 }, Rows(MatrixTable.FilterDatesQuarterly(tbl, "bookdate", Dates[0], Dates[3], new NumVector(new[] { -1 }), null)));
            // qty is not a date field, and the monthly filter refuses a start date that lies after
            // its end.
            Assert.ThrowsAny<Exception>(() => MatrixTable.DateRangeFilter(tbl, "qty", 0, 10));
            Assert.ThrowsAny<Exception>(() => MatrixTable.FilterDatesMonthly(tbl, "bookdate", Dates[4], Dates[0], null, null));
        }
    }
}
