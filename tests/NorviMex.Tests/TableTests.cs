/*
 * xUnit tests for MatrixTable and TableRow. They cover construction, reading and writing cells,
 * column and row selection, sorting, aggregation, joins, arithmetic, row and group transforms,
 * function routers and the rejection of malformed input. Most tests start from the four-row table
 * built by Sales and check results worked out by hand from its values. Sales makes a fresh
 * MetaData on each call, so a test can register extra fields or hierarchies without affecting
 * other tests. Where a result's row order is not pinned down, the assertions look rows up by their
 * region value instead of by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// xUnit runs test classes that share a collection name one after another rather than in
    /// parallel, so every class in "Licensed" runs serially with this one.
    /// </summary>
    [Collection("Licensed")]
    public class TableTests
    {
        /// <summary>
        /// Dates are stored as integers from DayToNumber(day, month, year). The month-extraction
        /// assertions later expect 1, 5, 8 and 11 from D1 to D4, and the year extraction expects
        /// 2020, 2020, 2021, 2021, which confirms the argument order.
        /// </summary>
        static readonly int D1 = DateFunctions.DayToNumber(15, 1, 2020), D2 = DateFunctions.DayToNumber(15, 5, 2020),
            D3 = DateFunctions.DayToNumber(15, 8, 2021), D4 = DateFunctions.DayToNumber(15, 11, 2021);

        /// <summary>
        /// Short builders so tests can write field lists and row indices inline.
        /// </summary>
        static TextVector TV(params string[] s) => new TextVector(s);
        static NumVector NV(params int[] n) => new NumVector(n);

        // region, product: text; year: integer; day: date; sales, cost: key figures; 4 rows.
        static MatrixTable Sales(out MetaData md)
        {
            // Each call returns its own MetaData through the out parameter, so a second call
            // creates a table that is structurally equal but tied to a different metadata object.
            md = MetaData.CreateEmptyMetaData();
            // The second array gives each field's type by position: two text attributes, one
            // integer attribute, one date attribute and two key figures.
            md.AddNewFields(new[] { "region", "product", "year", "shipped", "sales", "cost" }, new[] { "text", "text", "integer", "date", "key", "key" });
            // The matrices are given per type: text (region, product), numeric (year, shipped) and
            // key figures (sales, cost). The rows are north-a, south-a, north-b, south-b, so sales
            // sum to 40 for north (10+30) and 60 for south (20+40), and to 30 for product a and 70
            // for product b.
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "region", "product", "year", "shipped", "sales", "cost"),
                new[,] { { "north", "a" }, { "south", "a" }, { "north", "b" }, { "south", "b" } },
                new[,] { { 2020, D1 }, { 2020, D2 }, { 2021, D3 }, { 2021, D4 } },
                new[,] { { 10.0, 1.0 }, { 20.0, 2.0 }, { 30.0, 3.0 }, { 40.0, 4.0 } });
        }

        /// <summary>
        /// Reads one key-figure column as a plain double array for sequence assertions.
        /// </summary>
        static double[] Col(MatrixTable t, string kf) => t.GetColumnKeyFigure(kf).toArray;

        [Fact]
        public void AggregateAllKeyFiguresSumsPerAttributeValue()
        {
            // Builds its own table without the shipped column, so the aggregation runs on text,
            // integer and key columns only.
            MetaData md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "region", "product", "year", "sales", "cost" }, new[] { "text", "text", "integer", "key", "key" });
            TableFields fields = TableFields.CreateTableFields(md, "region", "product", "year", "sales", "cost");
            MatrixTable tbl = MatrixTable.CreateTableWithMatrices_A(fields,
                new[,] { { "north", "a" }, { "south", "a" }, { "north", "b" }, { "south", "b" } },
                new[,] { { 2020 }, { 2020 }, { 2021 }, { 2021 } },
                new[,] { { 10.0, 1.0 }, { 20.0, 2.0 }, { 30.0, 3.0 }, { 40.0, 4.0 } });

            // With only region left as an attribute, the rows collapse to one per region. An empty
            // option dictionary gives summation, as the expected 40/60 and 4/6 show.
            MatrixTable sums = MatrixTable.AggregateAllKeyFigures(
                tbl.SelectColumns(new TextVector(new[] { "region", "sales", "cost" })), new Dictionary<string, AggregateOption>());

            Assert.Equal(2, sums.RowCount);
            // The order of the result rows is not asserted, so each row is identified by its
            // region before its sums are checked.
            for (int i = 0; i < 2; i++)
            {
                bool north = sums.GetTextAttribValue("region", i) == "north";
                Assert.Equal(north ? 40.0 : 60.0, sums.GetKeyFigValue("sales", i));
                Assert.Equal(north ? 4.0 : 6.0, sums.GetKeyFigValue("cost", i));
            }
        }

        [Fact]
        public void CreateTables()
        {
            MatrixTable t = Sales(out MetaData md);
            TableFields f = TableFields.CreateTableFields(md, "region", "year", "sales");
            // The matrix widths must match the number of fields of each type in f (one text, one
            // integer, one key figure), and every matrix has one row per table row.
            MatrixTable a = MatrixTable.CreateTableWithMatrices_A(f, new[,] { { "n" }, { "s" } }, new[,] { { 1 }, { 2 } }, new[,] { { 1.5 }, { 2.5 } });
            Assert.Equal(new[] { "region", "year", "sales" }, a.ColumnNames_arr);
            Assert.Equal(2.5, a.GetKeyFigValue("sales", 1));
            // Rebuilding from the table's own matrix properties must give an equal table, which
            // shows that those properties expose the per-type values in field order.
            Assert.True(a.IsEqual(MatrixTable.CreateTableWithMatrices_A(f, a.TextAttribValues, a.NumAttribValues, a.KeyFigValues), 1e-6, false, false));

            // Names in any order are grouped by their metadata type.
            MatrixTable b = MatrixTable.CreateTableWithMatrices_B(md, new[] { "sales", "Region", "year" }, new[,] { { "n" }, { "s" } }, new[,] { { 1 }, { 2 } }, new[,] { { 1.5 }, { 2.5 } });
            Assert.True(b.IsEqual(a, 1e-6, false, false));
            // The TextVector overload accepts the names in a third order and gives the same table.
            Assert.True(MatrixTable.CreateTableWithMatrices_B(md, TV("year", "sales", "region"), a.TextAttribValues, a.NumAttribValues, a.KeyFigValues).IsEqual(a, 1e-6, false, false));

            // C registers its fields and joins integer and date values side by side.
            MatrixTable c = MatrixTable.CreateTableWithMatrices_C(md, new[] { "region" }, new[] { "year" }, new[] { "shipped" }, new[] { "sales" },
                new[,] { { "n" } }, new[,] { { 2020 } }, new[,] { { D2 } }, new[,] { { 3.0 } });
            // The integer and date fields share the numeric matrix, with the integer fields placed
            // before the date fields.
            Assert.Equal(new[] { "year", "shipped" }, c.NumAttributeFields_arr);
            Assert.Equal(D2, c.GetNumAttribValue("shipped", 0));
            // A blank MetaData is enough for form C: the field names and types it is given get
            // registered, which is why md2 knows "shipped" as a date afterwards.
            MetaData md2 = MetaData.CreateEmptyMetaData();
            MatrixTable c2 = MatrixTable.CreateTableWithMatrices_C(md2, TV("region"), TV("year"), TV("shipped"), TV("sales"),
                c.TextAttribValues, c.SelectColumns(TV("year")).NumAttribValues, c.SelectColumns(TV("shipped")).NumAttribValues, c.KeyFigValues);
            Assert.Equal(FieldType.DateAttribute, md2.GetFieldType("shipped"));
            // The positional indexer [column, row] returns boxed values in column order: text,
            // integer, date, key.
            Assert.Equal(new object[] { "n", 2020, D2, 3.0 }, Enumerable.Range(0, 4).Select(i => c2[i, 0]));

            // Elements row by row: text, integer, date, key figures, whatever the name order.
            Assert.True(MatrixTable.CreateTableWithElements_A(f, "n", 1, 1.5, "s", 2, 2.5).IsEqual(a, 1e-6, false, false));
            // The values still follow the type order (text, integer, date, key), although the
            // names are listed as sales, shipped, region, year. Reading back by name shows each
            // value landed in the right column.
            MatrixTable e = MatrixTable.CreateTableWithElements_B(md, TV("sales", "shipped", "region", "year"), "n", 7, D3, 9.0);
            Assert.Equal(new object[] { "n", 7, D3, 9.0 }, new[] { "region", "year", "shipped", "sales" }.Select(x => e[x, 0]));

            // A table with fields but no rows does not count as empty: the IsEmpty assertion is
            // false even though the row count is zero.
            MatrixTable empty = MatrixTable.CreateEmptyTable(f);
            Assert.False(empty.IsEmpty);
            Assert.Equal(0, empty.RowCount);
            Assert.Equal(3, empty.ColumnCount);

            // Copies change independently of their source, names included.
            MatrixTable clone = MatrixTable.CloneTable(t), clone2 = t.Clone();
            clone.SetFieldValue("sales", 0, 99.0);
            // "area" is added to the shared metadata before the clone's region column is renamed
            // to it.
            md.AddNewField("area", FieldType.TextAttribute);
            clone.RenameColumn("region", "area");
            clone2["region", 0] = "west";
            // The source keeps its value, text and column name after all three changes to the
            // copies, yet it still shares the same MetaData object with the clone.
            Assert.Equal(10.0, t.GetKeyFigValue("sales", 0));
            Assert.Equal("north", t.GetTextAttribValue("region", 0));
            Assert.Equal("region", t.ColumnNames[0]);
            Assert.Equal("area", clone.ColumnNames[0]);
            Assert.Same(t.metaData, clone.metaData);
        }

        [Fact]
        public void ReadAndWriteValues()
        {
            MatrixTable t = Sales(out MetaData md);
            // Indexers by name (any case) and by position in ColumnNames: text, numeric, key figures.
            Assert.Equal("south", t["Region", 1]);
            Assert.Equal(D2, t["shipped", 1]);
            Assert.Equal(20.0, t[4, 1]);
            // The writes below cover each setter form: indexer by name and by position, instance
            // SetFieldValue, and the static typed setters. Each value's runtime type must match
            // the column type.
            t["sales", 1] = 25.0;
            t[0, 1] = "west";
            t.SetFieldValue("year", 1, 2022);
            MatrixTable.SetFieldValue(t, "cost", 1, 7.5);
            MatrixTable.SetTextAttribValue(t, "product", 1, "c");
            MatrixTable.SetNumAttribValue(t, "shipped", 1, D3);
            MatrixTable.SetKeyFigValue(t, "sales", 2, 33.0);
            // Reads row 1 back through the static getter for every column. The edits appear in
            // column order, and row 2's sales change does not touch row 1.
            Assert.Equal(new object[] { "west", "c", 2022, D3, 25.0, 7.5 }, Enumerable.Range(0, 6).Select(i => MatrixTable.GetFieldValue(t, t.ColumnNames[i], 1)));
            Assert.Equal("c", t.GetTextAttribValue("product", 1));
            Assert.Equal(2022, t.GetNumAttribValue("year", 1));
            Assert.Equal(33.0, t.GetKeyFigValue("sales", 2));
            Assert.Equal(10.0, t.GetKeyFigValue("sales", 0));

            // GetTableRow copies one row together with its field list; the out overload splits the
            // same data into text, numeric and key vectors.
            TableRow row = t.GetTableRow(1);
            Assert.Equal(t.ColumnNames_arr, row.ColumnNames.toArray);
            Assert.Equal("west", TableRow.GetFieldValue(row, "region"));
            t.GetTableRow(3, out TextVector tv, out NumVector nv, out KeyVector kv);
            Assert.Equal(new[] { "south", "b" }, tv.toArray);
            Assert.Equal(new[] { 2021, D4 }, nv.toArray);
            Assert.Equal(new[] { 40.0, 4.0 }, kv.toArray);
            // AddRowToTable returns a new five-row table with the copied row last; the source
            // table keeps its four rows.
            MatrixTable t5 = MatrixTable.AddRowToTable(t, row);
            Assert.Equal(5, t5.RowCount);
            Assert.True(t5.GetTableRow(4).IsEqual(row));
            Assert.Equal(4, t.RowCount);

            // TableRow: creation, get/set, comparison, horizontal append.
            TableFields tf = TableFields.CreateTableFields(md, "region", "year", "sales");
            // The vector form and the element form of the same values give rows that are equal
            // both with tolerance and exactly.
            TableRow r1 = TableRow.CreateTableRow(tf, TV("n"), NV(1), new KeyVector(new[] { 1.5 }));
            TableRow r2 = TableRow.CreateTableRowWithElements(tf, "n", 1, 1.5);
            Assert.True(r1.IsEqual(r2));
            Assert.True(TableRow.IsEqualExact(r1, r2));
            TableRow d = TableRow.CreateDefaultTableRow(tf);
            // A default row holds an empty string, 0 and 0.0 for text, numeric and key fields.
            Assert.Equal(new object[] { "", 0, 0.0 }, new[] { "region", "year", "sales" }.Select(x => d.GetFieldValue(x)));
            TableRow.SetFieldValue(d, "Region", "n");
            TableRow.SetNumAttributeValue(d, "year", 1);
            // Adding 1e-9 is enough to fail the exact comparison and a 1e-12 tolerance, but not
            // IsEqual without a tolerance argument.
            TableRow.SetKeyFigureValue(d, "sales", 1.5 + 1e-9);
            Assert.True(d.IsEqual(r1));
            Assert.False(TableRow.IsEqualExact(d, r1));
            Assert.False(d.IsEqual(r1, 1e-12));
            // Both clones are changed, one through a setter and one by writing into its
            // NumAttribValues array. The assertions that follow show r1 unchanged, so each clone's
            // values are independent of r1.
            TableRow cl = TableRow.CloneTableRow(r1), cl2 = r1.Clone();
            TableRow.SetTextAttributeValue(cl, "region", "x");
            cl2.NumAttribValues[0] = 5;
            Assert.Equal("n", TableRow.GetTextAttributeValue(r1, "region"));
            Assert.Equal(1, TableRow.GetNumAttributeValue(r1, "year"));
            Assert.Equal(1.5, TableRow.GetKeyFigureValue(r1, "sales"));
            // An empty row has no fields but still refers to the metadata it was created from.
            TableRow empty = TableRow.CreateEmptyTableRow(md);
            Assert.True(empty.IsEmpty);
            Assert.Same(md, empty.metaData);
            TableRow other = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "product", "shipped", "cost"), "p", D1, 2.0);
            // The merged row groups fields by type, and within each type r1's fields come before
            // other's: region, product, then year, shipped, then sales, cost.
            TableRow h = TableRow.AppendRowsHorizontally(r1, other);
            Assert.Equal(new[] { "region", "product", "year", "shipped", "sales", "cost" }, h.ColumnNames.toArray);
            Assert.Equal(new object[] { "n", "p", 1, D1, 1.5, 2.0 }, h.ColumnNames.toArray.Select(x => h.GetFieldValue(x)));
        }

        [Fact]
        public void SelectReshapeAndSort()
        {
            MatrixTable t = Sales(out MetaData md);
            // The result follows the table's type grouping (text before key figures), not the
            // requested sales, region order.
            MatrixTable s = t.SelectColumns(TV("sales", "region"));
            Assert.Equal(new[] { "region", "sales" }, s.ColumnNames_arr);
            Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, Col(s, "sales"));
            Assert.Equal(new[] { "region", "product", "year", "shipped", "cost" }, t.ExcludeColumn("sales").ColumnNames_arr);
            Assert.Equal(new[] { "region", "product", "year", "shipped" }, MatrixTable.ExcludeColumns(t, TV("sales", "cost")).ColumnNames_arr);
            // SelectRows keeps the requested order, so indices 3 and 0 give sales 40 then 10, with
            // shipped following its row.
            MatrixTable rows = MatrixTable.SelectRows(t, NV(3, 0));
            Assert.Equal(new[] { 40.0, 10.0 }, Col(rows, "sales"));
            Assert.Equal(D4, rows.GetNumAttribValue("shipped", 0));
            // Takes the region and sales columns of row 1 only, so p holds south and 20.0.
            MatrixTable p = MatrixTable.PartitionTable(t, TV("region", "sales"), NV(1));
            Assert.Equal(new object[] { "south", 20.0 }, new[] { p[0, 0], p[1, 0] });

            // The target order reorders columns within each type group. Reading row 0 by position
            // afterwards shows that values follow their columns.
            MatrixTable ro = t.ReOrderColumns(TableFields.CreateTableFields(md, "product", "region", "shipped", "year", "cost", "sales"));
            Assert.Equal(new[] { "product", "region", "shipped", "year", "cost", "sales" }, ro.ColumnNames_arr);
            Assert.Equal(new object[] { "a", "north", D1, 2020, 1.0, 10.0 }, Enumerable.Range(0, 6).Select(i => ro[i, 0]));
            // A table without attributes reorders too (the empty groups are skipped).
            MatrixTable k = MatrixTable.ReOrderColumns(t.SelectColumns(TV("sales", "cost")), TableFields.CreateTableFields(md, "cost", "sales"));
            // k[0, 2] and k[1, 2] are cost and sales of row 2, now in the cost, sales order.
            Assert.Equal(new object[] { 3.0, 30.0 }, new[] { k[0, 2], k[1, 2] });

            // The listed fields go into the sub-tables, and the one field left out, region,
            // becomes the key table. Each sub-table holds the rows of one key row, so its sales
            // sum is 40 (north) or 60 (south).
            MatrixTable.GetSubTables(t, TV("product", "year", "shipped", "sales", "cost"), out MatrixTable keys, out MatrixTable[] subs);
            Assert.Equal(2, keys.RowCount);
            Assert.Equal(new[] { "region" }, keys.ColumnNames_arr);
            for (int i = 0; i < 2; i++)
                Assert.Equal(keys.GetTextAttribValue("region", i) == "north" ? 40.0 : 60.0, Col(subs[i], "sales").Sum());

            // Key figures are dropped and the distinct regions remain. group maps each source row
            // to its unique row (north 0, south 1), and first gives the source row where each
            // unique row first appears.
            MatrixTable u = MatrixTable.UniqueAttributeRows(t.SelectColumns(TV("region", "sales")), out NumVector group, out NumVector first);
            Assert.Equal(new[] { "region" }, u.ColumnNames_arr);
            Assert.Equal(new[] { 0, 1, 0, 1 }, group.toArray);
            Assert.Equal(new[] { 0, 1 }, first.toArray);

            // With these arguments the shuffled sales order differs from the source. IsEqual still
            // holds, so the comparison without flags ignores row order; sorting the shuffled
            // column gives back the original values.
            MatrixTable sh = t.ShuffleRows(4, 7);
            Assert.True(sh.IsEqual(t));
            Assert.NotEqual(Col(t, "sales"), Col(sh, "sales"));
            Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, Col(sh, "sales").OrderBy(x => x));
            // Ascending region puts north rows (sales 30, 10) first, and descending sales orders
            // each region, giving 30, 10, 40, 20.
            Assert.Equal(new[] { 30.0, 10.0, 40.0, 20.0 }, Col(MatrixTable.SortRows(t, "region ASC, sales DESC"), "sales"));
            // Without a spec the rows sort by region and then product: north-a 10, north-b 30,
            // south-a 20, south-b 40. The shipped dates move with their rows.
            MatrixTable sorted = t.SortRows();
            Assert.Equal(new[] { 10.0, 30.0, 20.0, 40.0 }, Col(sorted, "sales"));
            Assert.Equal(new[] { D1, D3, D2, D4 }, sorted.GetColumnNumericAttribute("shipped").toArray);
            // 1/3 becomes the smallest sales in north, so that row sorts first and its exact
            // double value is read back.
            t["sales", 0] = 1.0 / 3;                                   // sorting keeps every digit
            Assert.Equal(1.0 / 3, t.SortRows().GetKeyFigValue("sales", 0));
        }

        [Fact]
        public void AddAndChangeRowsAndColumns()
        {
            MatrixTable t = Sales(out MetaData md);
            // These fields are registered up front because the inserts, renames and copies below
            // refer to them by name.
            md.AddNewFields(new[] { "note", "qty", "price", "month", "country", "prevsales" }, new[] { "text", "integer", "key", "integer", "text", "key" });

            // Rows are appended by column name, whatever the column order of the second table.
            MatrixTable r = MatrixTable.AppendRowsToTable(t, t.SelectRows(NV(3)).ReOrderColumns(TableFields.CreateTableFields(md, "product", "region", "shipped", "year", "cost", "sales")));
            Assert.Equal(5, r.RowCount);
            Assert.True(TableRow.IsEqualExact(r.GetTableRow(4), t.GetTableRow(3)));
            // The appends chain: 2 rows plus 2 rows, then the full 4 rows, give 8.
            Assert.Equal(8, t.SelectRows(NV(0, 1)).AppendRows(t.SelectRows(NV(2, 3))).AppendRows(t).RowCount);
            // Appending columns merges them by type, so region comes before sales whatever the
            // operand order; the second append adds cost and keeps the region values.
            MatrixTable c = MatrixTable.AppendColumnsToTable(t.SelectColumns(TV("sales")), t.SelectColumns(TV("region")));
            Assert.Equal(new[] { "region", "sales" }, c.ColumnNames_arr);
            Assert.Equal("south", c.AppendColumns(t.SelectColumns(TV("cost"))).GetTextAttribValue("region", 3));

            // The value's runtime type picks the column type: string for text, int for integer,
            // double for key figure. The new column is placed after the existing columns of that
            // type, which is why Skip(2) leaves only it.
            MatrixTable n = MatrixTable.InsertNewColumn(MatrixTable.InsertNewColumn(MatrixTable.InsertNewColumn(t, "note", "x"), "qty", 3), "price", 2.5);
            Assert.Equal(new object[] { "x", 3, 2.5 }, new[] { "note", "qty", "price" }.Select(x => n[x, 3]));
            Assert.Equal(new[] { "note" }, n.TextAttributeFields.toArray.Skip(2));
            Assert.Equal(new[] { "price" }, n.KeyFigureFields.toArray.Skip(2));
            // In this overload the integer argument 7 is what fills the new qty column.
            Assert.Equal(7, MatrixTable.InsertNewColumn(t, "qty", "", 7, 0).GetNumAttribValue("qty", 0));

            // The month of each shipped date: 15 January, May, August and November give 1, 5, 8,
            // 11.
            Assert.Equal(new[] { 1, 5, 8, 11 }, MatrixTable.InsertDateRelatedAttribute(t, "shipped", "month", DateRelation.Month).GetColumnNumericAttribute("month").toArray);
            // Targeting the existing year column succeeds, and the derived years match the years
            // already stored.
            Assert.Equal(new[] { 2020, 2020, 2021, 2021 }, MatrixTable.InsertDateRelatedAttribute(t, "shipped", "year", DateRelation.Year).GetColumnNumericAttribute("year").toArray);

            // The hierarchy table maps each region to a country; it has no numeric or key columns,
            // hence the empty matrices.
            md.AddNewHierarchy(TV("country", "region"), MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "country", "region"),
                new[,] { { "nordic", "north" }, { "austral", "south" } }, new int[0, 0], new double[0, 0]));
            // Each row's country is looked up from its region through the registered hierarchy.
            Assert.Equal(new[] { "nordic", "austral", "nordic", "austral" }, MatrixTable.InsertHierarchicallyRelatedAttribute(t, "country").GetColumnTextAttribute("country").toArray);

            // Rows whose partner row falls outside the table are dropped.
            MatrixTable prev = MatrixTable.InsertFieldValueFromAnotherRow(t, "sales", "prevsales", -1);
            Assert.Equal(new[] { 20.0, 30.0, 40.0 }, Col(prev, "sales"));
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, Col(prev, "prevsales"));

            // w is a clone, so the assignments below leave t unchanged, as the final cost
            // assertion confirms.
            MatrixTable w = t.Clone();
            MatrixTable.AssignValueToField(w, "sales", 0.0, NV(0, 3));
            // Instead of row indices, a one-column condition table selects the rows whose region
            // is north (rows 0 and 2).
            MatrixTable.AssignValueToField(w, "product", "z", MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "region"), "north"));
            w.AssignValueToField("year", 1999, NV(1));
            Assert.Equal(new[] { 0.0, 20.0, 30.0, 0.0 }, Col(w, "sales"));
            Assert.Equal(new[] { "z", "a", "z", "b" }, w.GetColumnTextAttribute("product").toArray);
            Assert.Equal(1999, w.GetNumAttribValue("year", 1));
            // "Cost" and "Price" resolve without regard to case, and the key-figure list shows the
            // new name as "price".
            MatrixTable.RenameColumn(w, "Cost", "Price");
            Assert.Equal(new[] { "sales", "price" }, w.KeyFigureFields_arr);
            MatrixTable.CopyColumnValues(w, "sales", "price");
            Assert.Equal(Col(w, "sales"), Col(w, "price"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, Col(t, "cost"));

            // Both calls draw values from the given bounds: the assertions check sales in [100,
            // 200] and year in [1990, 1995]. The untouched cost column stays equal to the source.
            MatrixTable rnd = MatrixTable.AssignRandomValues(MatrixTable.AssignRandomValues(t, "sales", 100.0, 200.0, 7), "year", 1990, 1995, 7);
            Assert.All(Col(rnd, "sales"), x => Assert.InRange(x, 100.0, 200.0));
            Assert.All(rnd.GetColumnNumericAttribute("year").toArray, x => Assert.InRange(x, 1990, 1995));
            Assert.Equal(Col(t, "cost"), Col(rnd, "cost"));
        }

        [Fact]
        public void Aggregate()
        {
            MatrixTable t = Sales(out MetaData md);
            // A user aggregation delegate takes the group's values as a vector and returns one
            // number.
            AggregateVector max = v => v.toArray.Max();
            // Only cost gets the user function, so sales falls back to summing. North costs 1 and
            // 3 give 3, south costs 2 and 4 give 4.
            MatrixTable byRegion = MatrixTable.AggregateAllKeyFigures_UserFunc(t.SelectColumns(TV("region", "sales", "cost")), new Dictionary<string, AggregateVector> { { "cost", max } });
            // A null dictionary with nMax as the default option gives the same maximum costs.
            MatrixTable maxCost = MatrixTable.AggregateAllKeyFigures(t.SelectColumns(TV("region", "cost")), null, AggregateOption.nMax);
            for (int i = 0; i < 2; i++)
            {
                bool north = byRegion.GetTextAttribValue("region", i) == "north";
                Assert.Equal(north ? 40.0 : 60.0, byRegion.GetKeyFigValue("sales", i));
                Assert.Equal(north ? 3.0 : 4.0, byRegion.GetKeyFigValue("cost", i));
                Assert.Equal(maxCost.GetTextAttribValue("region", i) == "north" ? 3.0 : 4.0, maxCost.GetKeyFigValue("cost", i));
            }

            // AggregateTable: attributes listed are aggregated away, key figures listed are kept.
            MatrixTable a1 = MatrixTable.AggregateTable(t, TV("region"), TV("year", "shipped"), TV("sales"), new Dictionary<string, AggregateOption> { { "sales", AggregateOption.nAvg } });
            // The field-set form lists the dropped attributes and the kept key figures together;
            // with no options it sums, giving 30 and 70.
            MatrixTable a2 = MatrixTable.AggregateTable(t, TableFields.CreateTableFields(md, "region", "year", "shipped", "sales"), null);
            // Here max is the default for all kept key figures: 20 for a, 40 for b.
            MatrixTable a3 = MatrixTable.AggregateTable_UserFunc(t, TV("region"), TV("year", "shipped"), TV("sales"), null, max);
            // With no user function given, this overload also sums.
            MatrixTable a4 = MatrixTable.AggregateTable_UserFunc(t, TableFields.CreateTableFields(md, "region", "year", "shipped", "sales"), null);
            foreach (MatrixTable a in new[] { a1, a2, a3, a4 })
                Assert.Equal(new[] { "product", "sales" }, a.ColumnNames_arr);
            Assert.Equal(new[] { 15.0, 35.0 }, Col(a1, "sales"));
            Assert.Equal(new[] { 30.0, 70.0 }, Col(a2, "sales"));
            Assert.Equal(new[] { 20.0, 40.0 }, Col(a3, "sales"));
            Assert.Equal(new[] { 30.0, 70.0 }, Col(a4, "sales"));
            // Aggregating product away groups by region: 40 and 60.
            Assert.Equal(new[] { 40.0, 60.0 }, Col(MatrixTable.AggregateAttribute(t.SelectColumns(TV("region", "product", "sales")), "product"), "sales"));

            // The selected forms add a column that repeats the group result in each row.
            Assert.Equal(new[] { 40.0, 60.0, 40.0, 60.0 }, Col(MatrixTable.AggregateSelectedKeyFigure_A(t.SelectColumns(TV("region", "sales")), "sales", "total", AggregateOption.nSum), "total"));
            // Average cost: north (1+3)/2 = 2, south (2+4)/2 = 3.
            Assert.Equal(new[] { 2.0, 3.0, 2.0, 3.0 }, Col(MatrixTable.AggregateSelectedKeyFigure_A_UserFunc(t.SelectColumns(TV("region", "cost")), "cost", "total", v => v.toArray.Average()), "total"));
            // In form B the listed attributes are the grouping: rows 0 and 1 share product a
            // (average 15), rows 2 and 3 share b (average 35).
            Assert.Equal(new[] { 15.0, 15.0, 35.0, 35.0 }, Col(MatrixTable.AggregateSelectedKeyFigure_B(t, TV("product"), "sales", "mean", AggregateOption.nAvg), "mean"));
            // Grouping by year: the 2020 rows have a maximum of 20, the 2021 rows 40.
            Assert.Equal(new[] { 20.0, 20.0, 40.0, 40.0 }, Col(MatrixTable.AggregateSelectedKeyFigure_B_UserFunc(t, TV("year"), "sales", "top", max), "top"));
            // AggregateKey_B first looks up an attribute from its hierarchy; one the table has is used as it is.
            md.AddNewFields(new[] { "country" }, new[] { "text" });
            md.AddNewHierarchy(TV("country", "region"), MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "country", "region"),
                new[,] { { "nordic", "north" }, { "austral", "south" } }, new int[0, 0], new double[0, 0]));
            // Country groups the same rows as region here, so the totals equal the per-region
            // sums. The ok and msg outputs are not checked.
            Assert.Equal(new[] { 40.0, 60.0, 40.0, 60.0 }, Col(MatrixTable.AggregateKey_B(t, "country", "sales", "total", AggregateOption.nSum, out bool ok, out string msg), "total"));
            Assert.Equal(new[] { 40.0, 60.0, 40.0, 60.0 }, Col(MatrixTable.AggregateKey_B(t, "region", "sales", "total", AggregateOption.nSum, out ok, out msg), "total"));

            // Over no attribute: one total row.
            MatrixTable total = MatrixTable.AggregateTable(t, TV("region", "product"), TV("year", "shipped"), TV("sales", "cost"), null);
            Assert.Equal(new[] { "sales", "cost" }, total.ColumnNames_arr);
            Assert.Equal(new object[] { 100.0, 10.0 }, new[] { total[0, 0], total[1, 0] });
            Assert.Equal(new[] { 40.0 }, Col(MatrixTable.AggregateTable_UserFunc(t, TV("region", "product"), TV("year", "shipped"), TV("sales"), null, max), "sales"));
            Assert.Equal(new[] { 100.0 }, Col(MatrixTable.AggregateAllKeyFigures(t.SelectColumns(TV("sales")), null), "sales"));
            // With no attribute, the whole table is one group, so each row receives the grand
            // total 100.
            Assert.Equal(new[] { 100.0, 100.0, 100.0, 100.0 }, Col(MatrixTable.AggregateSelectedKeyFigure_A(t.SelectColumns(TV("sales")), "sales", "total", AggregateOption.nSum), "total"));
        }

        [Fact]
        public void JoinAndCombine()
        {
            MatrixTable t = Sales(out MetaData md);
            md.AddNewFields(new[] { "price", "flag", "supplier", "amount", "weight", "share", "wsum" }, new[] { "key", "integer", "text", "key", "key", "key", "key" });
            TableFields pf = TableFields.CreateTableFields(md, "product", "supplier", "price");
            // Product is the only attribute these tables share with t, so it is the join key.
            // prices covers both products, priceA only a, and dupA repeats a.
            MatrixTable prices = MatrixTable.CreateTableWithElements_A(pf, "a", "s1", 2.0, "b", "s2", 3.0);
            MatrixTable priceA = MatrixTable.CreateTableWithElements_A(pf, "a", "s1", 2.0);
            MatrixTable dupA = MatrixTable.CreateTableWithElements_A(pf, "a", "s1", 2.0, "a", "s3", 5.0);

            // Each row of t picks up the supplier and price of its product: a→s1, 2.0 and b→s2,
            // 3.0.
            MatrixTable all = MatrixTable.CombineTables(t, prices);
            Assert.Equal(new[] { 2.0, 2.0, 3.0, 3.0 }, Col(all, "price"));
            Assert.Equal(new[] { "s1", "s1", "s2", "s2" }, all.GetColumnTextAttribute("supplier").toArray);
            // Unmatched rows keep the defaults and are reported by the matched indices.
            MatrixTable part = MatrixTable.CombineTables(t, priceA, new Dictionary<string, string> { { "supplier", "none" } }, null,
                new Dictionary<string, double> { { "price", -1.0 } }, out NumVector m1, out NumVector m2);
            Assert.Equal(new[] { 2.0, 2.0, -1.0, -1.0 }, Col(part, "price"));
            Assert.Equal("none", part.GetTextAttribValue("supplier", 3));
            Assert.Equal(new[] { 0, 1 }, m1.toArray);
            Assert.Equal(new[] { 0 }, m2.toArray);
            // The overload without defaults keeps only the matched rows, so the two product-b rows
            // disappear.
            Assert.Equal(2, MatrixTable.CombineTables(t, priceA).RowCount);
            // Repeated keys multiply rows; the first-match form and the duplicate check do not.
            Assert.Equal(new[] { 2.0, 5.0, 2.0, 5.0 }, Col(MatrixTable.CombineTables(t, dupA), "price"));
            Assert.Equal(new[] { 2.0, 2.0 }, Col(MatrixTable.CombineTablesFirstMatch(t, dupA), "price"));
            // Only the flag separates this call from one that would produce the repeated rows of
            // dupA.
            Assert.ThrowsAny<Exception>(() => MatrixTable.CombineTables(t, dupA, null, null, null, out m1, out m2, ThrowErrorOnDuplicateKeys: true, NewAttribName: "", NewAttribValue: 0));
            // Without duplicates the flag is harmless. "Flag" resolves to the registered flag
            // field, which becomes an integer column holding 5 in every row.
            MatrixTable flagged = MatrixTable.CombineTables(t, prices, null, null, null, out m1, out m2, ThrowErrorOnDuplicateKeys: true, NewAttribName: "Flag", NewAttribValue: 5);
            Assert.Equal(new[] { 5, 5, 5, 5 }, flagged.GetColumnNumericAttribute("flag").toArray);

            // Only key figures are carried over. Rows 2 and 3 (product b) match and get 3.0; the
            // unmatched rows keep all four rows and take the default 9.0. m1 reports the matched
            // rows 2 and 3.
            MatrixTable ck = MatrixTable.CombineKeyFigures(t, MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "product", "price"), "b", 3.0),
                new Dictionary<string, double> { { "price", 9.0 } }, out m1, out m2);
            Assert.Equal(new[] { 9.0, 9.0, 3.0, 3.0 }, Col(ck, "price"));
            Assert.Equal(new[] { 2, 3 }, m1.toArray);
            Assert.Equal(new[] { 0 }, m2.toArray);

            // 900 spread over the weights 1 and 2 of its region; the other region has no source.
            MatrixTable source = MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "region", "amount"), "north", 900.0);
            MatrixTable keys = MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "region", "product", "weight"), "north", "a", 1.0, "north", "b", 2.0, "south", "a", 5.0);
            // North's 900 is split by weight over its key rows: 900×1/3 = 300 and 900×2/3 = 600.
            // wsum holds the region's weight total, 3. South has a key row but no source amount,
            // so it is dropped and two rows remain.
            MatrixTable dist = AppUtility.SimpleDistribution(source, keys, "share", "wsum");
            Assert.Equal(2, dist.RowCount);
            Assert.Equal(new[] { 300.0, 600.0 }, Col(dist, "share"));
            Assert.Equal(new[] { 3.0, 3.0 }, Col(dist, "wsum"));
        }

        [Fact]
        public void Arithmetic()
        {
            MatrixTable t = Sales(out MetaData md);
            TableFields ff = TableFields.CreateTableFields(md, "region", "sales", "cost");
            MatrixTable f = MatrixTable.CreateTableWithElements_A(ff, "north", 2.0, 4.0, "south", 5.0, 8.0);
            // Rows match on the attributes of the second table; its key figures act on the same names.
            Assert.Equal(new[] { 12.0, 25.0, 32.0, 45.0 }, Col(t + f, "sales"));
            Assert.Equal(new[] { 8.0, 15.0, 28.0, 35.0 }, Col(t - f, "sales"));
            // Cost times the matching factor: north 1×4 and 3×4, south 2×8 and 4×8.
            Assert.Equal(new[] { 4.0, 16.0, 12.0, 32.0 }, Col(t * f, "cost"));
            Assert.Equal(new[] { 5.0, 4.0, 15.0, 8.0 }, Col(t / f, "sales"));
            MatrixTable northOnly = MatrixTable.CreateTableWithElements_A(ff, "north", 2.0, 4.0);
            // northOnly matches only north rows; the other rows use the rest value. Multiplying
            // gives 10×2 and 30×2 for north, and 20×10 and 40×10 for south.
            Assert.Equal(new[] { 20.0, 200.0, 60.0, 400.0 }, Col(MatrixTable.MultiplyAllKeyFigures(t, northOnly, 10.0), "sales"));
            // North rows add 2 from northOnly, south rows add the rest value 1.
            Assert.Equal(new[] { 12.0, 21.0, 32.0, 41.0 }, Col(MatrixTable.AddAllKeyFigures(t, northOnly, 1.0), "sales"));
            Assert.Equal(new[] { 8.0, 19.0, 28.0, 39.0 }, Col(MatrixTable.SubtractAllKeyFigures(t, northOnly, 1.0), "sales"));
            // Both regions end up divided by 2: north through northOnly's sales, south through the
            // rest value.
            Assert.Equal(new[] { 5.0, 10.0, 15.0, 20.0 }, Col(MatrixTable.DivideAllKeyFigures(t, northOnly, 2.0), "sales"));

            Assert.Equal(new[] { 11.0, 21.0, 31.0, 41.0 }, Col(t + 1.0, "sales"));
            Assert.Equal(new[] { 9.0, 19.0, 29.0, 39.0 }, Col(t - 1.0, "sales"));
            Assert.Equal(new[] { 2.0, 4.0, 6.0, 8.0 }, Col(t * 2.0, "cost"));
            Assert.Equal(new[] { 0.5, 1.0, 1.5, 2.0 }, Col(t / 2.0, "cost"));
            // The scalar operators return new tables; t still holds its original sales.
            Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, Col(t, "sales"));

            // Selected forms write a new key figure column; unmatched rows use the rest value.
            MatrixTable sel = MatrixTable.AddSelectedKeyFigures(t, northOnly, "sales", "cost", "out1");
            Assert.Contains("out1", sel.KeyFigureFields_arr);
            Assert.Equal(new[] { 14.0, 20.0, 34.0, 40.0 }, Col(sel, "out1"));
            Assert.Equal(new[] { 6.0, 20.0, 26.0, 40.0 }, Col(MatrixTable.SubtractSelectedKeyFigures(t, northOnly, "sales", "cost", "out2"), "out2"));
            // With rest value 0, the unmatched south rows give 0, while north gives 10×2 and 30×2.
            Assert.Equal(new[] { 20.0, 0.0, 60.0, 0.0 }, Col(MatrixTable.MultiplySelectedKeyFigures(t, northOnly, "sales", "sales", "out3", 0.0), "out3"));
            // North 10/4 = 2.5 and 30/4 = 7.5; the south rows keep their sales.
            Assert.Equal(new[] { 2.5, 20.0, 7.5, 40.0 }, Col(MatrixTable.DivideSelectedKeyFigures(t, northOnly, "sales", "cost", "out4"), "out4"));
            Assert.Equal(new[] { 11.0, 21.0, 31.0, 41.0 }, Col(MatrixTable.AddScalarToSelectedKeyFigure(t, 1.0, "sales", "s1"), "s1"));
            Assert.Equal(new[] { 0.0, 1.0, 2.0, 3.0 }, Col(MatrixTable.SubtractScalarFromSelectedKeyFigure(t, 1.0, "cost", "s2"), "s2"));
            Assert.Equal(new[] { 3.0, 6.0, 9.0, 12.0 }, Col(MatrixTable.MultiplySelectedKeyFigureByScalar(t, 3.0, "cost", "s3"), "s3"));
            MatrixTable s4 = MatrixTable.DivideSelectedKeyFigureByScalar(t, 10.0, "sales", "s4");
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, Col(s4, "s4"));
            // The new key figure is appended after the existing sales and cost.
            Assert.Equal(new[] { "sales", "cost", "s4" }, s4.KeyFigureFields_arr);

            // Without a target name, the function is applied to every key figure in place.
            Assert.Equal(new[] { 1.0, 4.0, 9.0, 16.0 }, Col(MatrixTable.TransformKeyFigures(t, x => x * x), "cost"));
            Assert.Equal(new[] { 3.0, 6.0, 9.0, 12.0 }, Col(MatrixTable.TransformKeyFigures(t, x => x * 3, "cost", "t1"), "t1"));
            // The trailing arguments reach the function as p: 3x+1 over cost 1..4 gives 4, 7, 10,
            // 13.
            Assert.Equal(new[] { 4.0, 7.0, 10.0, 13.0 }, Col(MatrixTable.TransformKeyFigures(t, (x, p) => x * (double)p[0] + (double)p[1], "cost", "t2", 3.0, 1.0), "t2"));
            MatrixTable third = t / 3.0;
            // Sales / 3 rounded to two decimals: 3.33, 6.67, 10.0, 13.33.
            Assert.Equal(new[] { 3.33, 6.67, 10.0, 13.33 }, Col(MatrixTable.Round(third, 2), "sales"));
            // Naming cost restricts the rounding to that column, so sales keeps every digit of the
            // division.
            MatrixTable r1 = MatrixTable.Round(third, 1, "cost");
            Assert.Equal(new[] { 0.3, 0.7, 1.0, 1.3 }, Col(r1, "cost"));
            Assert.Equal(Col(third, "sales"), Col(r1, "sales"));
        }

        // Each key figure of the group as a share of the group's sum, times p[0].
        static void Share(NumMatrix n, KeyMatrix k, out NumMatrix no, out KeyMatrix ko, params object[] p)
        {
            // Only the first key column is read: the group's values are summed before any share is
            // taken.
            double sum = 0;
            for (int i = 0; i < k.nRows; i++) sum += k[i, 0];
            // A null numeric output means the function produces no numeric columns.
            no = null;
            // The output has one row per input row and one key column, matching the one output
            // name the caller gives.
            ko = new KeyMatrix(k.nRows, 1);
            for (int i = 0; i < k.nRows; i++) ko[i, 0] = k[i, 0] / sum * (double)p[0];
        }

        /// <summary>
        /// A row function for TransformRowsDic: values arrive in dictionaries keyed by field name
        /// for each type, and changes to them come back as the new row.
        /// </summary>
        static void AddOne(ref Dictionary<string, string> ta, ref Dictionary<string, int> na, ref Dictionary<string, double> kf) { kf["sales"] += 1; }
        static void AddP(ref Dictionary<string, string> ta, ref Dictionary<string, int> na, ref Dictionary<string, double> kf, params object[] p)
        {
            // p[0] is expected to be a double and p[1] a string; the casts throw on anything else.
            kf["sales"] += (double)p[0];
            ta["product"] = (string)p[1];
        }

        [Fact]
        public void TransformsAndRouters()
        {
            MatrixTable t = Sales(out MetaData md);
            md.AddNewFields(new[] { "share", "confl_region", "note" }, new[] { "key", "text", "text" });
            // Each row is passed to the delegate and the returned row replaces it, here doubling
            // sales.
            Assert.Equal(new[] { 20.0, 40.0, 60.0, 80.0 }, Col(MatrixTable.TransformRows(t, r => { TableRow.SetKeyFigureValue(r, "sales", 2 * TableRow.GetKeyFigureValue(r, "sales")); return r; }), "sales"));
            // The trailing argument 3.0 reaches the delegate as p[0] and is added to each sales
            // value.
            Assert.Equal(new[] { 13.0, 23.0, 33.0, 43.0 }, Col(MatrixTable.TransformRows(t, (r, p) => { TableRow.SetKeyFigureValue(r, "sales", (double)p[0] + TableRow.GetKeyFigureValue(r, "sales")); return r; }, 3.0), "sales"));
            Assert.Equal(new[] { 11.0, 21.0, 31.0, 41.0 }, Col(MatrixTable.TransformRowsDic(t, AddOne), "sales"));
            // 5.0 is added to sales and "z" overwrites product in every row.
            MatrixTable dic = MatrixTable.TransformRowsDic(t, AddP, 5.0, "z");
            Assert.Equal(new[] { 15.0, 25.0, 35.0, 45.0 }, Col(dic, "sales"));
            Assert.Equal(new[] { "z", "z", "z", "z" }, dic.GetColumnTextAttribute("product").toArray);

            MatrixTable rs = t.SelectColumns(TV("region", "sales"));
            // The rows are grouped by region, and each group's sales matrix is handed to Share.
            // Its output replaces sales with share: north 10/40 and 30/40 of 100 give 25 and 75,
            // south 20/60 and 40/60 of 100.
            MatrixTable shares = MatrixTable.TransformSubMatrices(rs, null, TV("sales"), null, TV("share"), Share, 100.0);
            Assert.Equal(new[] { "region", "share" }, shares.ColumnNames_arr);
            Assert.Equal(new[] { 25.0, 75.0, 20.0 / 60 * 100, 40.0 / 60 * 100 }, Col(shares, "share"));
            // The result lists the north rows before the south rows.
            Assert.Equal(new[] { "north", "north", "south", "south" }, shares.GetColumnTextAttribute("region").toArray);

            MatrixTable rps = t.SelectColumns(TV("region", "product", "sales"));
            TableFields sub = TableFields.CreateTableFields(md, "product", "sales");
            TransformTableFunc_OP times = (x, p) => x * (double)p[0];
            // Region, left out of the sub fields, forms the groups, and each group's sales is
            // multiplied by p[0] = 10. The result is grouped by region: north 100, 300, then south
            // 200, 400.
            MatrixTable st = MatrixTable.TransformSubTables(rps, sub, times, 10.0);
            Assert.Equal(new[] { 100.0, 300.0, 200.0, 400.0 }, Col(st, "sales"));
            Assert.Equal(new[] { "north", "north", "south", "south" }, st.GetColumnTextAttribute("region").toArray);

            // Routers: each condition row (or condition list) picks rows, its function and its parameters.
            MatrixTable cond = MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "region"), "north", "south");
            MatrixTable cells = MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "confl_region"), "north", "south");
            MatrixTable assoc = MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "note"), "n1", "s1");
            // One parameter array per condition: north rows use 2.0, south rows 3.0.
            object[][] ps = { new object[] { 2.0 }, new object[] { 3.0 } };
            // Condition row i picks the rows of that region and applies function i with ps[i]. The
            // association table adds note n1 to north rows and s1 to south rows.
            MatrixTable fa = MatrixTable.FunctionRouterA(rps, sub, cond, new[] { times, times }, assoc, false, "ALL", 0, false, ps);
            MatrixTable fb = MatrixTable.FunctionRouterB(rps, sub, ConditionList.CreateConditionListArray(cells), new[] { times, times }, assoc, false, true, false, ps);
            // cells holds values under confl_region, and as the results show, they select rows by
            // their region.
            MatrixTable fc = MatrixTable.FunctionRouterC(rps, sub, cells, new[] { times, times }, assoc, false, true, false, ps);
            foreach (MatrixTable r in new[] { fa, fb, fc })
            {
                // All three routers give north 10×2, 30×2 and south 20×3, 40×3, listed by region.
                Assert.Equal(new[] { 20.0, 60.0, 60.0, 120.0 }, Col(r, "sales"));
                Assert.Equal(new[] { "n1", "n1", "s1", "s1" }, r.GetColumnTextAttribute("note").toArray);
            }
            TransformSubMatrixFunc_OP share = Share;
            // A receives a single Share function, yet both condition rows apply it, each with its
            // own parameter array: 100 for north, 1 for south.
            MatrixTable ma = MatrixTable.MatrixFunctionRouterA(rs, null, TV("sales"), null, TV("share"), cond, new[] { share }, null, false, "ALL", 0, false, new object[] { 100.0 }, new object[] { 1.0 });
            MatrixTable mb = MatrixTable.MatrixFunctionRouterB(rs, null, TV("sales"), null, TV("share"), ConditionList.CreateConditionListArray(cells), new[] { share, share }, null, false, true, false, new object[] { 100.0 }, new object[] { 1.0 });
            MatrixTable mc = MatrixTable.MatrixFunctionRouterC(rs, null, TV("sales"), null, TV("share"), cells, new[] { share, share }, assoc, false, true, false, new object[] { 100.0 }, new object[] { 1.0 });
            foreach (MatrixTable r in new[] { ma, mb, mc })
                Assert.Equal(new[] { 25.0, 75.0, 20.0 / 60, 40.0 / 60 }, Col(r, "share"));
            Assert.Equal(new[] { "n1", "n1", "s1", "s1" }, mc.GetColumnTextAttribute("note").toArray);
        }

        [Fact]
        public void MatchingFollowsNamesNotFieldOrder()
        {
            MatrixTable t = Sales(out MetaData md);
            md.AddNewField("price", FieldType.KeyFigure);
            // The second table holds the same attributes in another order.
            MatrixTable other = t.ReOrderColumns(TableFields.CreateTableFields(md, "product", "region", "shipped", "year", "cost", "sales"));
            // Rows match by attribute names despite the different order, so each sales value is
            // squared.
            Assert.Equal(new[] { 100.0, 400.0, 900.0, 1600.0 }, Col(t * other, "sales"));
            // price is the sum of the matching cost values from both tables: 1+1, 2+2 and so on.
            Assert.Equal(new[] { 2.0, 4.0, 6.0, 8.0 }, Col(MatrixTable.AddSelectedKeyFigures(t, other, "cost", "cost", "price"), "price"));
            // Only cost is new to the first table; all four rows match, so m1 lists each row.
            Assert.Equal(4, MatrixTable.CombineKeyFigures(t.ExcludeColumn("cost"), other.ExcludeColumn("sales"), null, out NumVector m1, out NumVector m2).RowCount);
            Assert.Equal(new[] { 0, 1, 2, 3 }, m1.toArray);
        }

        [Fact]
        public void BadInputIsRefused()
        {
            MatrixTable t = Sales(out MetaData md);
            TableFields f = TableFields.CreateTableFields(md, "region", "sales");
            // Creation: matrix widths and heights must fit the fields; elements fill whole rows of the right types.
            Assert.ThrowsAny<Exception>(() => MatrixTable.CreateTableWithMatrices_A(f, new[,] { { "n", "x" } }, new int[0, 0], new[,] { { 1.0 } }));
            // Two text rows but only one key-figure row.
            Assert.ThrowsAny<Exception>(() => MatrixTable.CreateTableWithMatrices_A(f, new[,] { { "n" }, { "s" } }, new int[0, 0], new[,] { { 1.0 } }));
            // Three elements do not fill whole rows of two fields.
            Assert.ThrowsAny<Exception>(() => MatrixTable.CreateTableWithElements_A(f, "n", 1.0, "s"));
            // The int 1 is refused where the key figure needs a double.
            Assert.ThrowsAny<Exception>(() => MatrixTable.CreateTableWithElements_A(f, "n", 1));
            Assert.ThrowsAny<Exception>(() => MatrixTable.CreateTableWithMatrices_B(md, new[] { "region", "nosuch" }, new[,] { { "n" } }, new int[0, 0], new double[0, 0]));
            // Two text values for a field set with one text field.
            Assert.ThrowsAny<Exception>(() => TableRow.CreateTableRow(f, TV("n", "m"), new NumVector(), new KeyVector(new[] { 1.0 })));

            // Values: unknown field, row out of range, value of the wrong type.
            Assert.ThrowsAny<Exception>(() => t.GetFieldValue("nosuch", 0));
            // Row 4 is one past the last row.
            Assert.ThrowsAny<Exception>(() => t.GetFieldValue("sales", 4));
            // The int 5 is not accepted for a key figure; a double is required.
            Assert.ThrowsAny<Exception>(() => t.SetFieldValue("sales", 0, 5));
            Assert.ThrowsAny<Exception>(() => TableRow.SetFieldValue(t.GetTableRow(0), "year", "2020"));
            Assert.ThrowsAny<Exception>(() => MatrixTable.AssignValueToField(t, "sales", 5, NV(0)));
            // The failed writes above left row 0's sales unchanged.
            Assert.Equal(10.0, t.GetKeyFigValue("sales", 0));

            // Selection: unknown or repeated columns, rows out of range; no rows keeps the fields.
            Assert.ThrowsAny<Exception>(() => t.SelectColumns(TV("region", "nosuch")));
            Assert.ThrowsAny<Exception>(() => t.SelectColumns(TV("region", "region")));
            Assert.ThrowsAny<Exception>(() => t.SelectRows(NV(4)));
            // Selecting no rows still gives a table with all six columns.
            Assert.Equal(6, t.SelectRows(new NumVector()).ColumnCount);
            // The field set does not match the table's columns, so it cannot be a reordering of
            // them.
            Assert.ThrowsAny<Exception>(() => t.ReOrderColumns(f));

            // Combining: one MetaData object, matching fields, equal row counts, no shared columns.
            MatrixTable alien = Sales(out MetaData md2);
            Assert.ThrowsAny<Exception>(() => t.AppendRows(alien));
            Assert.ThrowsAny<Exception>(() => t.AppendRows(t.ExcludeColumn("cost")));
            // sales would appear twice in the result.
            Assert.ThrowsAny<Exception>(() => t.AppendColumns(t.SelectColumns(TV("sales"))));
            // Four rows cannot be joined side by side with one row.
            Assert.ThrowsAny<Exception>(() => t.SelectColumns(TV("region")).AppendColumns(t.SelectRows(NV(0)).SelectColumns(TV("sales"))));
            Assert.ThrowsAny<Exception>(() => t + alien);
            Assert.ThrowsAny<Exception>(() => MatrixTable.CombineTables(t, alien.SelectColumns(TV("region", "sales"))));
            Assert.ThrowsAny<Exception>(() => MatrixTable.CombineTables(t, t.SelectColumns(TV("region", "sales"))));
            // The second operand must have unique attribute rows.
            Assert.ThrowsAny<Exception>(() => t * t.SelectColumns(TV("region", "sales")));

            // New columns: known to the metadata, new to the table, of a fitting type.
            Assert.ThrowsAny<Exception>(() => MatrixTable.InsertNewColumn(t, "nosuch", 1.0));
            Assert.ThrowsAny<Exception>(() => MatrixTable.InsertNewColumn(t, "sales", 1.0));
            // The target cost already exists in the table.
            Assert.ThrowsAny<Exception>(() => MatrixTable.AggregateSelectedKeyFigure_A(t, "sales", "cost", AggregateOption.nSum));
            // Grouping by a key figure is refused.
            Assert.ThrowsAny<Exception>(() => MatrixTable.AggregateSelectedKeyFigure_B(t, TV("sales"), "sales", "total", AggregateOption.nSum));
            // The rename target matches the existing cost column apart from case.
            Assert.ThrowsAny<Exception>(() => MatrixTable.RenameColumn(t, "sales", "Cost"));
            // A key figure's values cannot be copied into an integer column.
            Assert.ThrowsAny<Exception>(() => MatrixTable.CopyColumnValues(t, "sales", "year"));
            // Only attributes can be aggregated away.
            Assert.ThrowsAny<Exception>(() => MatrixTable.AggregateTable(t, TV("sales"), null, null, null));

            // Transforms: a row function may not change the fields; a matrix function must fill its outputs.
            Assert.ThrowsAny<Exception>(() => MatrixTable.TransformRows(t, r => TableRow.CreateTableRowWithElements(f, "n", 1.0)));
            // Share writes one key column, but two output names are requested.
            Assert.ThrowsAny<Exception>(() => MatrixTable.TransformSubMatrices(t.SelectColumns(TV("region", "sales")), null, TV("sales"), null, TV("sales", "cost"), Share, 1.0));
        }
    }
}
