using System.Collections.Generic;
using Xunit;

namespace NorviMex.Tests
{
    [Collection("Licensed")]
    public class TableTests
    {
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
    }
}
