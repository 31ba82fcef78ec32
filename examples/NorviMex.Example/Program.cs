using System;
using System.Collections.Generic;
using NorviMex;

// A caller's use of the library: metadata, a table, one table function, the result printed.
// Without a licence every constructor, inside the table functions too, shows the licence form
// again, as closing it records no licence.
class Program
{
    static void Main()
    {
        MetaData md = MetaData.CreateEmptyMetaData();
        md.AddNewFields(new[] { "region", "year", "sales" }, new[] { "text", "integer", "key" });
        TableFields fields = TableFields.CreateTableFields(md, "region", "year", "sales");
        MatrixTable tbl = MatrixTable.CreateTableWithMatrices_A(fields,
            new[,] { { "north" }, { "south" }, { "north" } },
            new[,] { { 2024 }, { 2024 }, { 2024 } },
            new[,] { { 10.0 }, { 20.0 }, { 30.0 } });

        MatrixTable sums = MatrixTable.AggregateAllKeyFigures(tbl, new Dictionary<string, AggregateOption>());
        for (int i = 0; i < sums.RowCount; i++)
        {
            Console.WriteLine(sums.GetTextAttribValue("region", i) + " " + sums.GetNumAttribValue("year", i) + ": " + sums.GetKeyFigValue("sales", i));
        }
    }
}
