using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace NorviMex.Tests
{
    [Collection("Licensed")]
    public class TableTests
    {
        static readonly int D1 = DateFunctions.DayToNumber(15, 1, 2020), D2 = DateFunctions.DayToNumber(15, 5, 2020),
            D3 = DateFunctions.DayToNumber(15, 8, 2021), D4 = DateFunctions.DayToNumber(15, 11, 2021);

        static TextVector TV(params string[] s) => new TextVector(s);
        static NumVector NV(params int[] n) => new NumVector(n);

        // region, product: text; year: integer; day: date; sales, cost: key figures; 4 rows.
        static MatrixTable Sales(out MetaData md)
        {
            md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "region", "product", "year", "shipped", "sales", "cost" }, new[] { "text", "text", "integer", "date", "key", "key" });
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "region", "product", "year", "shipped", "sales", "cost"),
                new[,] { { "north", "a" }, { "south", "a" }, { "north", "b" }, { "south", "b" } },
                new[,] { { 2020, D1 }, { 2020, D2 }, { 2021, D3 }, { 2021, D4 } },
                new[,] { { 10.0, 1.0 }, { 20.0, 2.0 }, { 30.0, 3.0 }, { 40.0, 4.0 } });
        }

        static double[] Col(MatrixTable t, string kf) => t.GetColumnKeyFigure(kf).toArray;

        [Fact]
        public void AggregateAllKeyFiguresSumsPerAttributeValue()
        {
            MetaData md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "region", "product", "year", "sales", "cost" }, new[] { "text", "text", "integer", "key", "key" });
            TableFields fields = TableFields.CreateTableFields(md, "region", "product", "year", "sales", "cost");
            MatrixTable tbl = MatrixTable.CreateTableWithMatrices_A(fields,
                new[,] { { "north", "a" }, { "south", "a" }, { "north", "b" }, { "south", "b" } },
                new[,] { { 2020 }, { 2020 }, { 2021 }, { 2021 } },
                new[,] { { 10.0, 1.0 }, { 20.0, 2.0 }, { 30.0, 3.0 }, { 40.0, 4.0 } });

            MatrixTable sums = MatrixTable.AggregateAllKeyFigures(
                tbl.SelectColumns(new TextVector(new[] { "region", "sales", "cost" })), new Dictionary<string, AggregateOption>());

            Assert.Equal(2, sums.RowCount);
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
            MatrixTable a = MatrixTable.CreateTableWithMatrices_A(f, new[,] { { "n" }, { "s" } }, new[,] { { 1 }, { 2 } }, new[,] { { 1.5 }, { 2.5 } });
            Assert.Equal(new[] { "region", "year", "sales" }, a.ColumnNames_arr);
            Assert.Equal(2.5, a.GetKeyFigValue("sales", 1));
            Assert.True(a.IsEqual(MatrixTable.CreateTableWithMatrices_A(f, a.TextAttribValues, a.NumAttribValues, a.KeyFigValues), 1e-6, false, false));

            // Names in any order are grouped by their metadata type.
            MatrixTable b = MatrixTable.CreateTableWithMatrices_B(md, new[] { "sales", "Region", "year" }, new[,] { { "n" }, { "s" } }, new[,] { { 1 }, { 2 } }, new[,] { { 1.5 }, { 2.5 } });
            Assert.True(b.IsEqual(a, 1e-6, false, false));
            Assert.True(MatrixTable.CreateTableWithMatrices_B(md, TV("year", "sales", "region"), a.TextAttribValues, a.NumAttribValues, a.KeyFigValues).IsEqual(a, 1e-6, false, false));

            // C registers its fields and joins integer and date values side by side.
            MatrixTable c = MatrixTable.CreateTableWithMatrices_C(md, new[] { "region" }, new[] { "year" }, new[] { "shipped" }, new[] { "sales" },
                new[,] { { "n" } }, new[,] { { 2020 } }, new[,] { { D2 } }, new[,] { { 3.0 } });
            Assert.Equal(new[] { "year", "shipped" }, c.NumAttributeFields_arr);
            Assert.Equal(D2, c.GetNumAttribValue("shipped", 0));
            MetaData md2 = MetaData.CreateEmptyMetaData();
            MatrixTable c2 = MatrixTable.CreateTableWithMatrices_C(md2, TV("region"), TV("year"), TV("shipped"), TV("sales"),
                c.TextAttribValues, c.SelectColumns(TV("year")).NumAttribValues, c.SelectColumns(TV("shipped")).NumAttribValues, c.KeyFigValues);
            Assert.Equal(FieldType.DateAttribute, md2.GetFieldType("shipped"));
            Assert.Equal(new object[] { "n", 2020, D2, 3.0 }, Enumerable.Range(0, 4).Select(i => c2[i, 0]));

            // Elements row by row: text, integer, date, key figures, whatever the name order.
            Assert.True(MatrixTable.CreateTableWithElements_A(f, "n", 1, 1.5, "s", 2, 2.5).IsEqual(a, 1e-6, false, false));
            MatrixTable e = MatrixTable.CreateTableWithElements_B(md, TV("sales", "shipped", "region", "year"), "n", 7, D3, 9.0);
            Assert.Equal(new object[] { "n", 7, D3, 9.0 }, new[] { "region", "year", "shipped", "sales" }.Select(x => e[x, 0]));

            MatrixTable empty = MatrixTable.CreateEmptyTable(f);
            Assert.False(empty.IsEmpty);
            Assert.Equal(0, empty.RowCount);
            Assert.Equal(3, empty.ColumnCount);

            // Copies change independently of their source, names included.
            MatrixTable clone = MatrixTable.CloneTable(t), clone2 = t.Clone();
            clone.SetFieldValue("sales", 0, 99.0);
            md.AddNewField("area", FieldType.TextAttribute);
            clone.RenameColumn("region", "area");
            clone2["region", 0] = "west";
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
            t["sales", 1] = 25.0;
            t[0, 1] = "west";
            t.SetFieldValue("year", 1, 2022);
            MatrixTable.SetFieldValue(t, "cost", 1, 7.5);
            MatrixTable.SetTextAttribValue(t, "product", 1, "c");
            MatrixTable.SetNumAttribValue(t, "shipped", 1, D3);
            MatrixTable.SetKeyFigValue(t, "sales", 2, 33.0);
            Assert.Equal(new object[] { "west", "c", 2022, D3, 25.0, 7.5 }, Enumerable.Range(0, 6).Select(i => MatrixTable.GetFieldValue(t, t.ColumnNames[i], 1)));
            Assert.Equal("c", t.GetTextAttribValue("product", 1));
            Assert.Equal(2022, t.GetNumAttribValue("year", 1));
            Assert.Equal(33.0, t.GetKeyFigValue("sales", 2));
            Assert.Equal(10.0, t.GetKeyFigValue("sales", 0));

            TableRow row = t.GetTableRow(1);
            Assert.Equal(t.ColumnNames_arr, row.ColumnNames.toArray);
            Assert.Equal("west", TableRow.GetFieldValue(row, "region"));
            t.GetTableRow(3, out TextVector tv, out NumVector nv, out KeyVector kv);
            Assert.Equal(new[] { "south", "b" }, tv.toArray);
            Assert.Equal(new[] { 2021, D4 }, nv.toArray);
            Assert.Equal(new[] { 40.0, 4.0 }, kv.toArray);
            MatrixTable t5 = MatrixTable.AddRowToTable(t, row);
            Assert.Equal(5, t5.RowCount);
            Assert.True(t5.GetTableRow(4).IsEqual(row));
            Assert.Equal(4, t.RowCount);

            // TableRow: creation, get/set, comparison, horizontal append.
            TableFields tf = TableFields.CreateTableFields(md, "region", "year", "sales");
            TableRow r1 = TableRow.CreateTableRow(tf, TV("n"), NV(1), new KeyVector(new[] { 1.5 }));
            TableRow r2 = TableRow.CreateTableRowWithElements(tf, "n", 1, 1.5);
            Assert.True(r1.IsEqual(r2));
            Assert.True(TableRow.IsEqualExact(r1, r2));
            TableRow d = TableRow.CreateDefaultTableRow(tf);
            Assert.Equal(new object[] { "", 0, 0.0 }, new[] { "region", "year", "sales" }.Select(x => d.GetFieldValue(x)));
            TableRow.SetFieldValue(d, "Region", "n");
            TableRow.SetNumAttributeValue(d, "year", 1);
            TableRow.SetKeyFigureValue(d, "sales", 1.5 + 1e-9);
            Assert.True(d.IsEqual(r1));
            Assert.False(TableRow.IsEqualExact(d, r1));
            Assert.False(d.IsEqual(r1, 1e-12));
            TableRow cl = TableRow.CloneTableRow(r1), cl2 = r1.Clone();
            TableRow.SetTextAttributeValue(cl, "region", "x");
            cl2.NumAttribValues[0] = 5;
            Assert.Equal("n", TableRow.GetTextAttributeValue(r1, "region"));
            Assert.Equal(1, TableRow.GetNumAttributeValue(r1, "year"));
            Assert.Equal(1.5, TableRow.GetKeyFigureValue(r1, "sales"));
            TableRow empty = TableRow.CreateEmptyTableRow(md);
            Assert.True(empty.IsEmpty);
            Assert.Same(md, empty.metaData);
            TableRow other = TableRow.CreateTableRowWithElements(TableFields.CreateTableFields(md, "product", "shipped", "cost"), "p", D1, 2.0);
            TableRow h = TableRow.AppendRowsHorizontally(r1, other);
            Assert.Equal(new[] { "region", "product", "year", "shipped", "sales", "cost" }, h.ColumnNames.toArray);
            Assert.Equal(new object[] { "n", "p", 1, D1, 1.5, 2.0 }, h.ColumnNames.toArray.Select(x => h.GetFieldValue(x)));
        }

        [Fact]
        public void SelectReshapeAndSort()
        {
            MatrixTable t = Sales(out MetaData md);
            MatrixTable s = t.SelectColumns(TV("sales", "region"));
            Assert.Equal(new[] { "region", "sales" }, s.ColumnNames_arr);
            Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, Col(s, "sales"));
            Assert.Equal(new[] { "region", "product", "year", "shipped", "cost" }, t.ExcludeColumn("sales").ColumnNames_arr);
            Assert.Equal(new[] { "region", "product", "year", "shipped" }, MatrixTable.ExcludeColumns(t, TV("sales", "cost")).ColumnNames_arr);
            MatrixTable rows = MatrixTable.SelectRows(t, NV(3, 0));
            Assert.Equal(new[] { 40.0, 10.0 }, Col(rows, "sales"));
            Assert.Equal(D4, rows.GetNumAttribValue("shipped", 0));
            MatrixTable p = MatrixTable.PartitionTable(t, TV("region", "sales"), NV(1));
            Assert.Equal(new object[] { "south", 20.0 }, new[] { p[0, 0], p[1, 0] });

            MatrixTable ro = t.ReOrderColumns(TableFields.CreateTableFields(md, "product", "region", "shipped", "year", "cost", "sales"));
            Assert.Equal(new[] { "product", "region", "shipped", "year", "cost", "sales" }, ro.ColumnNames_arr);
            Assert.Equal(new object[] { "a", "north", D1, 2020, 1.0, 10.0 }, Enumerable.Range(0, 6).Select(i => ro[i, 0]));
            // A table without attributes reorders too (the empty groups are skipped).
            MatrixTable k = MatrixTable.ReOrderColumns(t.SelectColumns(TV("sales", "cost")), TableFields.CreateTableFields(md, "cost", "sales"));
            Assert.Equal(new object[] { 3.0, 30.0 }, new[] { k[0, 2], k[1, 2] });

            MatrixTable.GetSubTables(t, TV("product", "year", "shipped", "sales", "cost"), out MatrixTable keys, out MatrixTable[] subs);
            Assert.Equal(2, keys.RowCount);
            Assert.Equal(new[] { "region" }, keys.ColumnNames_arr);
            for (int i = 0; i < 2; i++)
                Assert.Equal(keys.GetTextAttribValue("region", i) == "north" ? 40.0 : 60.0, Col(subs[i], "sales").Sum());

            MatrixTable u = MatrixTable.UniqueAttributeRows(t.SelectColumns(TV("region", "sales")), out NumVector group, out NumVector first);
            Assert.Equal(new[] { "region" }, u.ColumnNames_arr);
            Assert.Equal(new[] { 0, 1, 0, 1 }, group.toArray);
            Assert.Equal(new[] { 0, 1 }, first.toArray);

            MatrixTable sh = t.ShuffleRows(4, 7);
            Assert.True(sh.IsEqual(t));
            Assert.Equal(new[] { 10.0, 20.0, 30.0, 40.0 }, Col(sh, "sales").OrderBy(x => x));
            Assert.Equal(new[] { 30.0, 10.0, 40.0, 20.0 }, Col(MatrixTable.SortRows(t, "region ASC, sales DESC"), "sales"));
            MatrixTable sorted = t.SortRows();
            Assert.Equal(new[] { 10.0, 30.0, 20.0, 40.0 }, Col(sorted, "sales"));
            Assert.Equal(new[] { D1, D3, D2, D4 }, sorted.GetColumnNumericAttribute("shipped").toArray);
        }

        [Fact]
        public void AddAndChangeRowsAndColumns()
        {
            MatrixTable t = Sales(out MetaData md);
            md.AddNewFields(new[] { "note", "qty", "price", "month", "country", "prevsales" }, new[] { "text", "integer", "key", "integer", "text", "key" });

            // Rows are appended by column name, whatever the column order of the second table.
            MatrixTable r = MatrixTable.AppendRowsToTable(t, t.SelectRows(NV(3)).ReOrderColumns(TableFields.CreateTableFields(md, "product", "region", "shipped", "year", "cost", "sales")));
            Assert.Equal(5, r.RowCount);
            Assert.True(TableRow.IsEqualExact(r.GetTableRow(4), t.GetTableRow(3)));
            Assert.Equal(8, t.SelectRows(NV(0, 1)).AppendRows(t.SelectRows(NV(2, 3))).AppendRows(t).RowCount);
            MatrixTable c = MatrixTable.AppendColumnsToTable(t.SelectColumns(TV("sales")), t.SelectColumns(TV("region")));
            Assert.Equal(new[] { "region", "sales" }, c.ColumnNames_arr);
            Assert.Equal("south", c.AppendColumns(t.SelectColumns(TV("cost"))).GetTextAttribValue("region", 3));

            MatrixTable n = MatrixTable.InsertNewColumn(MatrixTable.InsertNewColumn(MatrixTable.InsertNewColumn(t, "note", "x"), "qty", 3), "price", 2.5);
            Assert.Equal(new object[] { "x", 3, 2.5 }, new[] { "note", "qty", "price" }.Select(x => n[x, 3]));
            Assert.Equal(new[] { "note" }, n.TextAttributeFields.toArray.Skip(2));
            Assert.Equal(new[] { "price" }, n.KeyFigureFields.toArray.Skip(2));
            Assert.Equal(7, MatrixTable.InsertNewColumn(t, "qty", "", 7, 0).GetNumAttribValue("qty", 0));

            Assert.Equal(new[] { 1, 5, 8, 11 }, MatrixTable.InsertDateRelatedAttribute(t, "shipped", "month", DateRelation.Month).GetColumnNumericAttribute("month").toArray);
            Assert.Equal(new[] { 2020, 2020, 2021, 2021 }, MatrixTable.InsertDateRelatedAttribute(t, "shipped", "year", DateRelation.Year).GetColumnNumericAttribute("year").toArray);

            md.AddNewHierarchy(TV("country", "region"), MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "country", "region"),
                new[,] { { "nordic", "north" }, { "austral", "south" } }, new int[0, 0], new double[0, 0]));
            Assert.Equal(new[] { "nordic", "austral", "nordic", "austral" }, MatrixTable.InsertHierarchicallyRelatedAttribute(t, "country").GetColumnTextAttribute("country").toArray);

            // Rows whose partner row falls outside the table are dropped.
            MatrixTable prev = MatrixTable.InsertFieldValueFromAnotherRow(t, "sales", "prevsales", -1);
            Assert.Equal(new[] { 20.0, 30.0, 40.0 }, Col(prev, "sales"));
            Assert.Equal(new[] { 10.0, 20.0, 30.0 }, Col(prev, "prevsales"));

            MatrixTable w = t.Clone();
            MatrixTable.AssignValueToField(w, "sales", 0.0, NV(0, 3));
            MatrixTable.AssignValueToField(w, "product", "z", MatrixTable.CreateTableWithElements_A(TableFields.CreateTableFields(md, "region"), "north"));
            w.AssignValueToField("year", 1999, NV(1));
            Assert.Equal(new[] { 0.0, 20.0, 30.0, 0.0 }, Col(w, "sales"));
            Assert.Equal(new[] { "z", "a", "z", "b" }, w.GetColumnTextAttribute("product").toArray);
            Assert.Equal(1999, w.GetNumAttribValue("year", 1));
            MatrixTable.RenameColumn(w, "cost", "price");
            Assert.Equal(new[] { "sales", "price" }, w.KeyFigureFields_arr);
            MatrixTable.CopyColumnValues(w, "sales", "price");
            Assert.Equal(Col(w, "sales"), Col(w, "price"));
            Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, Col(t, "cost"));

            MatrixTable rnd = MatrixTable.AssignRandomValues(MatrixTable.AssignRandomValues(t, "sales", 100.0, 200.0, 7), "year", 1990, 1995, 7);
            Assert.All(Col(rnd, "sales"), x => Assert.InRange(x, 100.0, 200.0));
            Assert.All(rnd.GetColumnNumericAttribute("year").toArray, x => Assert.InRange(x, 1990, 1995));
            Assert.Equal(Col(t, "cost"), Col(rnd, "cost"));
        }
    }
}
