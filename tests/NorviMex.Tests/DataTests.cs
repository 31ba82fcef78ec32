/*
 * Exercises the data layer through xUnit facts: day-number date arithmetic and sample-date
 * generation, per-group date sampling on tables, metadata with typed fields and two-level
 * hierarchies, table field lists, table conversion to DataTable, XML and CSV, vector and matrix
 * arithmetic, and interval-based rates. Each test instance gets its own temporary folder, which
 * the constructor creates and Dispose deletes with its contents, and every file round trip writes
 * and reads there. Static builders such as SalesByDay, CityMeta and Mixed build new metadata on
 * each call, so one test's field additions never reach another test. Each topic has a positive
 * test and a rules-and-errors test that mostly checks that bad input throws.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>
    /// xUnit runs the tests of one named collection one after another, never in parallel with each
    /// other.
    /// </summary>
    [Collection("Licensed")]
    public class DataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder. The trailing
        /// separator lets file paths be built as dir + "name.csv".
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "norvimex-data-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public DataTests() { Directory.CreateDirectory(dir); }

        /// <summary>
        /// Recursive delete, so files left by the round trips go with the folder.
        /// </summary>
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// One-letter builders keep the long literal vectors in the asserts readable; D turns day,
        /// month and year into the integer day number the date code works on.
        /// </summary>
        static TextVector T(params string[] a) { return new TextVector(a); }
        static NumVector N(params int[] a) { return new NumVector(a); }
        static KeyVector K(params double[] a) { return new KeyVector(a); }
        static int D(int day, int month, int year) { return DateFunctions.DayToNumber(day, month, year); }

        // region (text), booked (date), sales (key): two regions, three dates each.
        static MatrixTable SalesByDay()
        {
            MetaData md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "region", "booked", "sales" }, new[] { "text", "date", "key" });
            // The text, numeric and key matrices give one column per field of their kind, in row
            // order: rows 0 to 2 are north and rows 3 to 5 are south.
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "region", "booked", "sales"),
                new[,] { { "north" }, { "north" }, { "north" }, { "south" }, { "south" }, { "south" } },
                new[,] { { D(10, 1, 2020) }, { D(12, 2, 2020) }, { D(5, 3, 2020) }, { D(20, 1, 2020) }, { D(25, 2, 2020) }, { D(31, 3, 2020) } },
                new[,] { { 1.0 }, { 2.0 }, { 3.0 }, { 10.0 }, { 20.0 }, { 30.0 } });
        }

        // Rows of (region, target date, source date, sales), sorted, for comparing sampler output.
        static string[] Samples(MatrixTable tbl, string target)
        {
            string[] rows = new string[tbl.RowCount];
            for (int i = 0; i < tbl.RowCount; i++)
            {
                // Each row is turned into one string, so a whole sampled table can be compared
                // with one array assert.
                rows[i] = tbl.GetTextAttribValue("region", i) + " " + DateFunctions.NumberToDate(tbl.GetNumAttribValue(target, i)).ToString("yyyy-MM-dd")
                    + " " + DateFunctions.NumberToDate(tbl.GetNumAttribValue("booked", i)).ToString("yyyy-MM-dd") + " " + tbl.GetKeyFigValue("sales", i);
            }
            // Ordinal sorting makes the comparison independent of the row order the sampler
            // produces.
            Array.Sort(rows, StringComparer.Ordinal);
            return rows;
        }

        // ---- dates

        [Fact]
        public void DateFunctionsConvertSplitShiftAndSample()
        {
            int d = D(31, 1, 2020);
            // Pins the day numbering to a fixed value, so a change of epoch shows up here first.
            Assert.Equal(43861, d);
            Assert.Equal(new DateTime(2020, 1, 31), DateFunctions.NumberToDate(d));
            // WeekDay gives 5 for 31 January 2020, a Friday. In January, day of month, day of
            // quarter and day of year are all 31.
            Assert.Equal(new[] { 5, 1, 1, 1, 2020, 31, 31, 31 }, new[] { DateFunctions.WeekDay(d), DateFunctions.Month(d), DateFunctions.Quarter(d),
                DateFunctions.HalfYear(d), DateFunctions.Year(d), DateFunctions.DayOfMonth(d), DateFunctions.DayOfQuarter(d), DateFunctions.DayOfYear(d) });
            int aug10 = D(10, 8, 2020);
            // 2020 is a leap year: July starts day 1 of Q3 and H2, so 10 August is day 41 of both,
            // and 31+29+31+30+31+30+31+10 gives day 223 of the year.
            Assert.Equal(new[] { 3, 2, 41, 41, 223 }, new[] { DateFunctions.Quarter(aug10), DateFunctions.HalfYear(aug10),
                DateFunctions.DayOfQuarter(aug10), DateFunctions.DayOfHalfYear(aug10), DateFunctions.DayOfYear(aug10) });

            // Adding periods clamps to the end of the target month: 31 January plus one month
            // gives 29 February, not 2 March.
            Assert.Equal(D(29, 2, 2020), DateFunctions.AddMonthsToDay(d, 1));
            Assert.Equal(D(30, 4, 2020), DateFunctions.AddPeriodsToDay(d, 1, DatePeriod.Quarter));
            Assert.Equal(D(31, 7, 2020), DateFunctions.AddHalfYearsToDay(d, 1));
            // The same clamping applies across years: 29 February 2020 plus one year gives 28
            // February 2021.
            Assert.Equal(D(28, 2, 2021), DateFunctions.AddYearsToDay(D(29, 2, 2020), 1));
            Assert.Equal(d + 3, DateFunctions.AddPeriodsToDay(d, 3, DatePeriod.Day));
            Assert.Equal(new[] { D(29, 2, 2020), D(30, 6, 2020), D(31, 12, 2020), D(31, 12, 2021) }, new[] { DateFunctions.LastDayOfMonth(2, 2020),
                DateFunctions.LastDayOfQuarter(2, 2020), DateFunctions.LastDayOfHalfYear(2, 2020), DateFunctions.LastDayOfYear(2021) });

            // Day index 1 gives the first day and -1 the last day of each month, so three months
            // give six dates. A null weekday filter keeps Saturday 29 February.
            DateFunctions.GenerateMonthlySampleDates(D(1, 1, 2020), D(31, 3, 2020), N(1, -1), null, out NumVector monthly);
            Assert.Equal(new[] { D(1, 1, 2020), D(31, 1, 2020), D(1, 2, 2020), D(29, 2, 2020), D(1, 3, 2020), D(31, 3, 2020) }, monthly.toArray);
            // N(1..5) keeps only dates whose weekday number is in the set; all four quarter ends
            // of 2020 fall on weekdays, so none is dropped.
            DateFunctions.GenerateQuarterlySampleDates(D(1, 1, 2020), D(31, 12, 2020), N(-1), N(1, 2, 3, 4, 5), out NumVector quarterly);
            Assert.Equal(new[] { D(31, 3, 2020), D(30, 6, 2020), D(30, 9, 2020), D(31, 12, 2020) }, quarterly.toArray);
            // Day 60 is 1 March 2019 (Fri), 29 February 2020 (Sat) and 1 March 2021 (Mon).
            DateFunctions.GenerateYearlySampleDates(D(1, 1, 2019), D(31, 12, 2021), N(60), N(1, 2, 3, 4, 5), out NumVector yearly);
            // The Saturday in 2020 fails the weekday filter, leaving only the 2019 and 2021 dates.
            Assert.Equal(new[] { D(1, 3, 2019), D(1, 3, 2021) }, yearly.toArray);
        }

        [Fact]
        public void TableSamplersPickTheSourceDateOfEachGroup()
        {
            MatrixTable tbl = SalesByDay();

            // With Previous, each region gets, for each month end, its latest booked date on or
            // before it within 40 days. Example: north for 31 January takes 10 January, 21 days
            // back. South for 31 March takes 31 March itself, so a distance of 0 counts.
            MatrixTable monthly = MatrixTable.SampleDatesMonthly_A(tbl, "booked", "monthend", D(1, 1, 2020), D(31, 3, 2020), SearchLogic.Previous, 40, N(-1), null);
            Assert.Equal(new[] {
                "north 2020-01-31 2020-01-10 1", "north 2020-02-29 2020-02-12 2", "north 2020-03-31 2020-03-05 3",
                "south 2020-01-31 2020-01-20 10", "south 2020-02-29 2020-02-25 20", "south 2020-03-31 2020-03-31 30" }, Samples(monthly, "monthend"));

            // The range holds a single quarter end, 31 March, so each region keeps only its latest
            // booking in the quarter; 90 days allows north's 5 March.
            MatrixTable quarterly = MatrixTable.SampleDatesQuarterly_A(tbl, "booked", "quarterend", D(1, 1, 2020), D(31, 3, 2020), SearchLogic.Previous, 90, N(-1), null);
            Assert.Equal(new[] { "north 2020-03-31 2020-03-05 3", "south 2020-03-31 2020-03-31 30" }, Samples(quarterly, "quarterend"));

            // With Next and day index 1, the target is 1 January 2020 and each region takes its
            // first booking on or after it: north 10 January at 9 days and south 20 January at 19
            // days, both within 30.
            MatrixTable yearly = MatrixTable.SampleDatesYearly_A(tbl, "booked", "yearstart", D(1, 1, 2020), D(31, 12, 2020), SearchLogic.Next, 30, N(1), null);
            Assert.Equal(new[] { "north 2020-01-01 2020-01-10 1", "south 2020-01-01 2020-01-20 10" }, Samples(yearly, "yearstart"));
        }

        [Fact]
        public void DateRulesAndErrors()
        {
            // Month days are capped at 28 (every month has them), quarter days at 90, year days at 365;
            // 0 is no index; ranges must be ordered.
            Assert.ThrowsAny<Exception>(() => DateFunctions.GenerateMonthlySampleDates(D(1, 1, 2020), D(31, 1, 2020), N(29), null, out NumVector v));
            // Index 0 is refused for every period type.
            Assert.ThrowsAny<Exception>(() => DateFunctions.GenerateMonthlySampleDates(D(1, 1, 2020), D(31, 1, 2020), N(0), null, out NumVector v));
            Assert.ThrowsAny<Exception>(() => DateFunctions.GenerateQuarterlySampleDates(D(1, 1, 2020), D(31, 3, 2020), N(91), null, out NumVector v));
            Assert.ThrowsAny<Exception>(() => DateFunctions.GenerateYearlySampleDates(D(1, 1, 2020), D(31, 3, 2020), N(366), null, out NumVector v));
            // Start after end is refused.
            Assert.ThrowsAny<Exception>(() => DateFunctions.GenerateMonthlySampleDates(D(2, 1, 2020), D(1, 1, 2020), N(1), null, out NumVector v));
            Assert.ThrowsAny<Exception>(() => DateFunctions.LastDayOfMonth(13, 2020));

            MatrixTable tbl = SalesByDay();
            // The source must be a date field, the target must be new, and a source date farther than
            // MaxDistance fails the sampling.
            Assert.ThrowsAny<Exception>(() => MatrixTable.SampleDatesMonthly_A(tbl, "region", "t1", D(1, 1, 2020), D(31, 3, 2020), SearchLogic.Previous, 40, N(-1), null));
            // Fails because the target name "region" is already a field of the table.
            Assert.ThrowsAny<Exception>(() => MatrixTable.SampleDatesQuarterly_A(tbl, "booked", "region", D(1, 1, 2020), D(31, 3, 2020), SearchLogic.Previous, 90, N(-1), null));
            // South's first booking after 1 January is 19 days away and north's is 9 days away, so
            // a MaxDistance of 5 makes the sampling fail.
            Assert.ThrowsAny<Exception>(() => MatrixTable.SampleDatesYearly_A(tbl, "booked", "t2", D(1, 1, 2020), D(31, 12, 2020), SearchLogic.Next, 5, N(1), null));
            // The source table here has no region column, and the sampler refuses it.
            Assert.ThrowsAny<Exception>(() => MatrixTable.SampleDatesMonthly_A(tbl.SelectColumns(T("booked", "sales")), "booked", "t3", D(1, 1, 2020), D(31, 3, 2020), SearchLogic.Previous, 40, N(-1), null));
        }

        // ---- metadata and hierarchies

        static MetaData CityMeta()
        {
            MetaData md = MetaData.CreateEmptyMetaData();
            // Type names are matched regardless of case: "TEXT" gives a text attribute like
            // "text".
            md.AddNewFields(new[] { "City", "Street", "Points", "Sales" }, new[] { "text", "TEXT", "integer", "key figure" });
            md.AddNewField("Born", FieldType.DateAttribute);
            // Each alias matrix row is one parent and child pair, with the parent in the first
            // column.
            md.AddNewHierarchy(T("city", "street"), TextMatrix.ArrayToMatrix(new[,] { { "KRA", "A1" }, { "KRA", "A2" }, { "WLA", "B1" } }));
            md.AddNewHierarchy(T("competence", "points"), TextMatrix.ArrayToMatrix(new[,] { { "low", "1" }, { "high", "7" } }));
            return md;
        }

        [Fact]
        public void MetaDataFieldsHierarchiesAndXmlRoundTrip()
        {
            MetaData md = CityMeta();
            // Adds nothing: "CITY" matches the existing "city" because names compare
            // case-insensitively. "weight" is new and goes to the end.
            md.AddFieldIfNew("CITY", FieldType.TextAttribute);
            md.AddFieldIfNew("weight", FieldType.KeyFigure);
            // AllFields returns names in lower case and in the order asserted here, with weight
            // last.
            Assert.Equal(new[] { "competence", "activity", "day", "city", "street", "points", "sales", "born", "weight" }, md.AllFields.toArray);
            Assert.Equal(new[] { FieldType.TextAttribute, FieldType.IntegerAttribute, FieldType.KeyFigure, FieldType.DateAttribute },
                new[] { md.GetFieldType("Street"), md.GetFieldType("points"), md.GetFieldType("sales"), md.GetFieldType("born") });

            DataTable fields = new DataTable();
            fields.Columns.Add("name", typeof(string));
            fields.Columns.Add("type", typeof(string));
            fields.Rows.Add("Region", "text");
            fields.Rows.Add("net-amount", "key figure");
            // Reads one field per row from a two-column name and type table. Lookup later works
            // with the lower-case name.
            MetaData read = MetaData.ReadFieldsFromDataTable(fields);
            Assert.Equal(new[] { FieldType.TextAttribute, FieldType.KeyFigure }, new[] { read.GetFieldType("region"), read.GetFieldType("net-amount") });
            // SetMetaData, reached by reflection as nothing calls it yet: names are stored lower case,
            // "date" gives a date attribute, and no hierarchies are needed.
            MetaData set = MetaData.CreateEmptyMetaData();
            typeof(MetaData).GetMethod("SetMetaData", BindingFlags.Instance | BindingFlags.NonPublic, null,
                new[] { typeof(TextVector), typeof(TextVector), typeof(TextVector[]), typeof(TextMatrix[]) }, null)
                .Invoke(set, new object[] { T("Region", "Booked"), T("text", "date"), null, null });
            Assert.Equal(new[] { FieldType.TextAttribute, FieldType.DateAttribute }, new[] { set.GetFieldType("region"), set.GetFieldType("booked") });
            Assert.Equal(0, set.HierarchyCount);

            // The hierarchy table has one row per alias matrix row, with the child level (street)
            // and the parent level (city) as columns.
            MatrixTable h = md.GetHierarchyTable(0);
            Assert.Equal(3, h.RowCount);
            Assert.Equal(new[] { "A1", "A2", "B1" }, h.GetColumnTextAttribute("street").toArray);
            Assert.Equal(new[] { "KRA", "KRA", "WLA" }, h.GetColumnTextAttribute("city").toArray);
            // Points is an integer field, so its hierarchy column comes back as numbers, not text.
            Assert.Equal(new[] { 1, 7 }, md.GetHierarchyTable(1).GetColumnNumericAttribute("points").toArray);

            // Exporting, importing, exporting again and importing again checks that a second round
            // trip is stable, not just the first.
            MetaData.ExportToXMLfile(md, "meta", dir, false);
            MetaData.ExportToXMLfile(MetaData.ImportFromXMLfile("meta", dir), "again", dir, false);
            MetaData back = MetaData.ImportFromXMLfile("again", dir);
            foreach (string f in md.AllFields.toArray)
            {
                // Every field type, hierarchy level list and alias matrix must survive both round
                // trips unchanged.
                Assert.Equal(md.GetFieldType(f), back.GetFieldType(f));
            }
            Assert.Equal(2, back.HierarchyCount);
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal(md.HierarchyFields[i].toArray, back.HierarchyFields[i].toArray);
                Assert.Equal(md.HierarchyMatrices[i].toArray, back.HierarchyMatrices[i].toArray);
            }
        }

        [Fact]
        public void TableFieldsCreateAddCompareAndClone()
        {
            MetaData md = CityMeta();
            // Column names come back lower case and in a fixed order that is not the order given:
            // city, born, points, sales.
            TableFields tf = TableFields.CreateTableFields(md, "Sales", "city", "born", "points");
            Assert.Equal(new[] { "city", "born", "points", "sales" }, tf.ColumnNames.toArray);
            TableFields same = TableFields.CreateTableFields(T("points", "born", "city", "sales"), md);
            Assert.True(tf.IsEqual(same));
            // The default comparison accepts the two field lists as equal, but passing false makes
            // IsEqual report them unequal.
            Assert.False(tf.IsEqual(same, false));

            // The clone is independent: adding fields to it leaves tf at 4 columns.
            TableFields copy = tf.Clone();
            Assert.True(TableFields.IsEqual(tf, copy, false));
            copy.AddNewField("street");
            // Adding a field with a type registers it in the shared metadata too, so md now knows
            // rank as an integer attribute.
            copy.AddNewField("Rank", "integer");
            Assert.Equal(new[] { "city", "street", "born", "points", "rank", "sales" }, copy.ColumnNames.toArray);
            Assert.Equal(FieldType.IntegerAttribute, md.GetFieldType("rank"));
            Assert.False(tf.IsEqual(copy));
            Assert.Equal(4, tf.ColumnCount);
        }

        [Fact]
        public void MetaDataRulesAndErrors()
        {
            MetaData md = CityMeta();
            // Names are unique in any case and typed; a known name may not change its type.
            Assert.ThrowsAny<Exception>(() => md.AddNewField("CITY", FieldType.TextAttribute));
            // Undefined is not a valid field type.
            Assert.ThrowsAny<Exception>(() => md.AddNewField("fine", FieldType.Undefined));
            // "colour" is not a recognised type name.
            Assert.ThrowsAny<Exception>(() => md.AddNewFields(new[] { "x1" }, new[] { "colour" }));
            // A known name may not be re-added with another type; the check below shows the type
            // is unchanged.
            Assert.ThrowsAny<Exception>(() => md.AddFieldIfNew("city", FieldType.KeyFigure));
            Assert.Equal(FieldType.TextAttribute, md.GetFieldType("city"));

            // A hierarchy needs two known, unused levels and a proper alias matrix (one parent per child).
            Assert.ThrowsAny<Exception>(() => md.AddNewHierarchy(T("city"), TextMatrix.ArrayToMatrix(new[,] { { "KRA" } })));
            Assert.ThrowsAny<Exception>(() => md.AddNewHierarchy(T("activity", "nofield"), TextMatrix.ArrayToMatrix(new[,] { { "a", "b" } })));
            // Child "x" has two parents, a and b, so the alias matrix is rejected.
            Assert.ThrowsAny<Exception>(() => md.AddNewHierarchy(T("activity", "day"), TextMatrix.ArrayToMatrix(new[,] { { "a", "x" }, { "b", "x" } })));
            // City is already a level of the first hierarchy.
            Assert.ThrowsAny<Exception>(() => md.AddNewHierarchy(T("city", "day"), TextMatrix.ArrayToMatrix(new[,] { { "KRA", "x" } })));
            // The failed adds leave the hierarchy count at 2, and index 2 is then out of range.
            Assert.Equal(2, md.HierarchyCount);
            Assert.ThrowsAny<Exception>(() => md.GetHierarchyTable(2));

            DataTable three = new DataTable();
            three.Columns.Add("a", typeof(string)); three.Columns.Add("b", typeof(string)); three.Columns.Add("c", typeof(string));
            // The field table must have exactly two columns, name and type.
            Assert.ThrowsAny<Exception>(() => MetaData.ReadFieldsFromDataTable(three));
            Assert.ThrowsAny<Exception>(() => MetaData.ImportFromXMLfile("missing", dir));

            // TableFields take only fields of their metadata, once; other metadata never compares equal.
            TableFields tf = TableFields.CreateTableFields(md, "city");
            Assert.ThrowsAny<Exception>(() => tf.AddNewField("nofield"));
            Assert.ThrowsAny<Exception>(() => tf.AddNewField("CITY"));
            Assert.ThrowsAny<Exception>(() => TableFields.CreateTableFields(md, "city", "nofield"));
            // A separately built CityMeta has the same content, but its field lists never compare
            // equal with those of md.
            Assert.False(tf.IsEqual(TableFields.CreateTableFields(CityMeta(), "city")));
        }

        // ---- conversions

        static MatrixTable Mixed()
        {
            MetaData md = CityMeta();
            // The numeric matrix holds points and the born day number side by side; negative, zero
            // and leap-day values test the conversions at their edges.
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "city", "street", "points", "born", "sales"),
                new[,] { { "KRA", "A1" }, { "WLA", "B1" }, { "KRA", "A2" } },
                new[,] { { 3, D(1, 2, 1990) }, { -7, D(29, 2, 2000) }, { 0, D(31, 12, 2019) } },
                new[,] { { 1.5 }, { -20.25 }, { 1e6 } });
        }

        [Fact]
        public void TablesRoundTripThroughDataTableXmlAndCsv()
        {
            MatrixTable tbl = Mixed();
            MetaData md = tbl.metaData;

            DataTable dt = MatrixTable.Export_To_DataTable(tbl);
            // Date fields leave the DataTable as DateTime values, not as day numbers.
            Assert.Equal(new DateTime(2000, 2, 29), dt.Rows[1]["born"]);
            // Both the static export and the instance ToDataTable feed the same import path back
            // into an equal table.
            Assert.True(tbl.IsEqual(MatrixTable.Import_from_DataTable(tbl.ToDataTable(), md), 0, false, false));

            MatrixTable.Export_table_to_XML(tbl, "tbl", dir, false);
            Assert.True(tbl.IsEqual(MatrixTable.Import_table_from_XML(md, "tbl", dir), 0, false, false));

            // The CSV file is written with its full path, while the XML export takes a name and a
            // folder separately.
            MatrixTable.Export_to_CSVfile(tbl, dir + "tbl.csv");
            Assert.True(tbl.IsEqual(MatrixTable.Import_from_CSVfile(md, dir + "tbl.csv"), 0, false, false));
            // The import lets go of the file, so it can be written again.
            MatrixTable.Export_to_CSVfile(tbl, dir + "tbl.csv");
        }

        [Fact]
        public void ConversionRulesAndErrors()
        {
            MatrixTable tbl = Mixed();
            // Null cells take the replacement values; a column unknown to the metadata is refused.
            DataTable dt = tbl.ToDataTable();
            // One null per kind of column: text, integer and key figure.
            dt.Rows[0]["street"] = DBNull.Value; dt.Rows[0]["points"] = DBNull.Value; dt.Rows[0]["sales"] = DBNull.Value;
            // The three trailing arguments are the replacements for null text, numeric and key
            // figure cells, in that order.
            MatrixTable withNulls = MatrixTable.Import_from_DataTable(dt, tbl.metaData, "none", -1, 9.5);
            Assert.Equal("none", withNulls.GetTextAttribValue("street", 0));
            Assert.Equal(-1, withNulls.GetNumAttribValue("points", 0));
            Assert.Equal(9.5, withNulls.GetKeyFigValue("sales", 0));
            dt.Columns.Add("unknown", typeof(string));
            // The added "unknown" column has no field in the metadata, so the import is refused.
            Assert.ThrowsAny<Exception>(() => MatrixTable.Import_from_DataTable(dt, tbl.metaData));

            // A CSV header must name metadata fields, and every line must have as many values.
            File.WriteAllLines(dir + "bad1.csv", new[] { "city;nofield", "KRA;1" });
            // The header names two fields but the data line holds only one value.
            File.WriteAllLines(dir + "bad2.csv", new[] { "city;points", "KRA" });
            Assert.ThrowsAny<Exception>(() => MatrixTable.Import_from_CSVfile(tbl.metaData, dir + "bad1.csv"));
            Assert.ThrowsAny<Exception>(() => MatrixTable.Import_from_CSVfile(tbl.metaData, dir + "bad2.csv"));
            Assert.ThrowsAny<Exception>(() => MatrixTable.Import_table_from_XML(tbl.metaData, "missing", dir));
        }

        // ---- vectors and matrices

        [Fact]
        public void VectorsCalculateCombineSearchSortAndUnique()
        {
            KeyVector k = K(1.5, -2, 4);
            // Scalar operators apply to every element; a vector with a vector works element by
            // element.
            Assert.Equal(new[] { 2.5, -1, 5 }, (k + 1).toArray);
            Assert.Equal(new[] { 0.5, -4, 0 }, (k - K(1, 2, 4)).toArray);
            Assert.Equal(new[] { 3.0, -4, 8 }, (k * 2).toArray);
            Assert.Equal(new[] { 0.75, -1, 2 }, (k / 2).toArray);
            // Dot product: 1.5*1 + (-2)*2 + 4*4 = 13.5.
            Assert.Equal(1.5 - 4 + 16, KeyVector.DotProduct(k, K(1, 2, 4)));
            Assert.Equal(3.5, k.Sum());
            // Sort1 also returns, for each sorted value, its index in the input: -2 was at 1, 1.5
            // at 0 and 4 at 2.
            Assert.Equal(new[] { -2, 1.5, 4 }, k.Sort1(out NumVector kind).toArray);
            Assert.Equal(new[] { 1, 0, 2 }, kind.toArray);
            // Values as small as 1e-7 apart still sort in order.
            Assert.Equal(new[] { 1e-7, 2e-7 }, K(2e-7, 1e-7).Sort1(out kind).toArray);
            // Union keeps the first vector's order and appends only the new values, so 4 appears
            // once.
            Assert.Equal(new[] { 1.5, -2, 4, 7 }, KeyVector.Union(k, K(4, 7)).toArray);
            Assert.Equal(new[] { 4.0 }, KeyVector.Intersection(k, K(4, 7)).toArray);
            Assert.Equal(new[] { 1.5, -2 }, KeyVector.SetDifference(k, K(4, 7)).toArray);
            // Returns the indices of elements larger than 1: 1.5 at 0 and 4 at 2.
            KeyVector.FindElements(k, ComparisonOption.Larger, 1, out NumVector kfound, out KeyVector kvals, out bool kif);
            Assert.Equal(new[] { 0, 2 }, kfound.toArray);
            // Average of 1, 2, 4 and 3: 10 / 4 = 2.5.
            Assert.Equal(2.5, KeyVector.Aggregate(K(1, 2, 4, 3), AggregateOption.nAvg));

            NumVector n = N(5, 3, 5, 1);
            Assert.Equal(new[] { 7, 5, 7, 3 }, (n + 2).toArray);
            Assert.Equal(new[] { 10, 6, 10, 2 }, (n * 2).toArray);
            Assert.Equal(new[] { 6, 4, 6, 2 }, (n + N(1, 1, 1, 1)).toArray);
            // Unique keeps the first occurrence of each value, in input order.
            Assert.Equal(new[] { 5, 3, 1 }, n.Unique().toArray);
            Assert.False(n.IsUnique());
            Assert.Equal(new[] { 1, 3, 5, 5 }, n.Sort1(out NumVector nind).toArray);
            // The sort is stable: the two 5s keep their input order 0 then 2.
            Assert.Equal(new[] { 3, 1, 0, 2 }, nind.toArray);
            Assert.Equal(new[] { 5, 5, 3, 1 }, NumVector.Sort1(n, out nind, SortOrder.Descending).toArray);
            // Union also drops duplicates within n, so the second 5 and the repeated 1 go.
            Assert.Equal(new[] { 5, 3, 1, 8 }, NumVector.Union(n, N(8, 1)).toArray);
            Assert.Equal(new[] { 1 }, NumVector.Intersection(n, N(8, 1)).toArray);
            // Set difference gives unique values too: 5 only once.
            Assert.Equal(new[] { 5, 3 }, NumVector.SetDifference(n, N(8, 1)).toArray);
            NumVector.FindElements(n, ComparisonOption.Equal, 5, out NumVector nfound, out NumVector nvals, out bool nif);
            Assert.Equal(new[] { 0, 2 }, nfound.toArray);
            Assert.True(NumVector.IfValueFoundInSet(3, n));

            TextVector t = T("b", "a", "c", "a");
            Assert.Equal(new[] { "a", "a", "b", "c" }, t.Sort(SortOrder.Ascending).toArray);
            Assert.Equal(new[] { "c", "b", "a", "a" }, t.Sort(SortOrder.Descending).toArray);
            // Text Unique also keeps first-seen order, not sorted order.
            Assert.Equal(new[] { "b", "a", "c" }, t.Unique().toArray);
            Assert.Equal(new[] { "b", "a", "c", "d" }, TextVector.Union(t, T("d", "a")).toArray);
            Assert.Equal(new[] { "a" }, TextVector.Intersection(t, T("d", "a")).toArray);
            Assert.Equal(new[] { "b", "c" }, TextVector.SetDifference(t, T("d", "a")).toArray);
            TextVector.FindElements(t, ComparisonOption.Equal, "a", out NumVector tfound, out TextVector tvals, out bool tif);
            // The indices of both "a" entries.
            Assert.Equal(new[] { 1, 3 }, tfound.toArray);
            Assert.Equal(new[] { "b", "a", "c", "a", "d" }, TextVector.Append(t, T("d")).toArray);
        }

        [Fact]
        public void MatricesCreateReshapeCalculateAggregateSortAndInvert()
        {
            // Elements fill row by row, so k is {{4, 7}, {2, 6}} with determinant 4*6 - 7*2 = 10.
            KeyMatrix k = KeyMatrix.CreateMatrixWithElements(2, 2, 4, 7, 2, 6);
            Assert.Equal(new double[,] { { 4, 2 }, { 7, 6 } }, k.Transpose().toArray);
            KeyMatrix inv = k.Inverse();
            // The inverse is (1/10)*{{6, -7}, {-2, 4}}; rounding hides floating-point noise before
            // the exact compare.
            Assert.Equal(new double[,] { { 0.6, -0.7 }, { -0.2, 0.4 } }, Round(inv));
            Assert.Equal(new double[,] { { 1, 0 }, { 0, 1 } }, Round(k * inv));
            Assert.Equal(10, k.Determinant(), 9);
            Assert.Equal(new double[,] { { 5, 8 }, { 3, 7 } }, (k + 1).toArray);
            Assert.Equal(new double[,] { { 8, 14 }, { 4, 12 } }, (k * 2).toArray);
            Assert.Equal(new double[,] { { 8, 14 }, { 4, 12 } }, (k + k).toArray);
            // Row sums: 4 + 7 = 11 and 2 + 6 = 8. Column minimums: 2 and 6. Average of all four:
            // 19 / 4 = 4.75.
            Assert.Equal(new double[,] { { 11 }, { 8 } }, KeyMatrix.AggregateMatrix(k, RowColDirection.RowByRow, AggregateOption.nSum).toArray);
            Assert.Equal(new double[,] { { 2, 6 } }, KeyMatrix.AggregateMatrix(k, RowColDirection.ColByCol, AggregateOption.nMin).toArray);
            Assert.Equal(new double[,] { { 4.75 } }, KeyMatrix.AggregateMatrix(k, RowColDirection.AllElements, AggregateOption.nAvg).toArray);
            Assert.Equal(new[] { 4.0, 2, 7, 6 }, k.ToVector(RowColDirection.ColByCol).toArray);
            // ColByCol fills the 2 by 3 matrix column by column from the vector.
            Assert.Equal(new double[,] { { 4, 2, 1 }, { 7, 6, 1 } }, KeyVector.VectorToMatrix(K(4, 7, 2, 6, 1, 1), RowColDirection.ColByCol, 2, 3).toArray);

            NumMatrix n = NumMatrix.CreateMatrixWithElements(4, 2, 2, 1, 1, 9, 2, 1, 1, 5);
            // The rows are {2,1}, {1,9}, {2,1}, {1,5}. Unique rows keep first-seen order, groups
            // maps each row to its unique row, and firsts gives the first row of each group.
            Assert.Equal(new[,] { { 2, 1 }, { 1, 9 }, { 1, 5 } }, Unique(n, out NumVector groups, out NumVector firsts));
            Assert.Equal(new[] { 0, 1, 0, 2 }, groups.toArray);
            Assert.Equal(new[] { 0, 1, 3 }, firsts.toArray);
            // Each entry is a 1-based column number, and its sign sets the direction: column 1
            // ascending, then column 2 descending. The tied {2,1} rows keep their order 0 then 2.
            NumMatrix.SortRows(n, N(1, -2), out NumMatrix sorted, out NumVector order);
            Assert.Equal(new[,] { { 1, 9 }, { 1, 5 }, { 2, 1 }, { 2, 1 } }, sorted.toArray);
            Assert.Equal(new[] { 1, 3, 0, 2 }, order.toArray);
            Assert.Equal(new[,] { { 4, 2 }, { 2, 18 }, { 4, 2 }, { 2, 10 } }, (n * 2).toArray);
            // The product n^T*n: column one has squares summing to 10, column two to 108, and
            // their dot product is 18.
            Assert.Equal(new[,] { { 10, 18 }, { 18, 108 } }, (n.Transpose() * n).toArray);

            TextMatrix t = TextMatrix.CreateMatrixWithElements(3, 2, "a", "x", "b", "y", "a", "x");
            // Rows 0 and 2 are both {a, x}, so they share group 0.
            TextMatrix.UniqueRows(t, out TextMatrix tu, out NumVector tgroups, out NumVector tfirsts);
            Assert.Equal(new[,] { { "a", "x" }, { "b", "y" } }, tu.toArray);
            Assert.Equal(new[] { 0, 1, 0 }, tgroups.toArray);
            Assert.Equal(new[,] { { "a", "b", "a" }, { "x", "y", "x" } }, t.Transpose().toArray);
            Assert.Equal(new[] { "a", "x", "b", "y", "a", "x" }, TextMatrix.MatrixToVector(t, RowColDirection.RowByRow).toArray);
            // Flattening row by row and refilling as 2 by 3 row by row lays out the same six
            // values in new rows.
            Assert.Equal(new[,] { { "a", "x", "b" }, { "y", "a", "x" } }, TextVector.VectorToMatrix(TextMatrix.MatrixToVector(t, RowColDirection.RowByRow), RowColDirection.RowByRow, 2, 3).toArray);
        }

        static double[,] Round(KeyMatrix m)
        {
            double[,] a = m.toArray;
            // Rounding to 9 decimals removes tiny floating-point errors. Adding 0.0 turns a
            // negative zero into positive zero.
            for (int i = 0; i < a.GetLength(0); i++) for (int j = 0; j < a.GetLength(1); j++) a[i, j] = Math.Round(a[i, j], 9) + 0.0;
            return a;
        }

        static int[,] Unique(NumMatrix m, out NumVector groups, out NumVector firsts)
        {
            NumMatrix.UniqueRows(m, out NumMatrix u, out groups, out firsts);
            return u.toArray;
        }

        [Fact]
        public void VectorAndMatrixRulesAndErrors()
        {
            // A single row is its own group 0 and the first row of it.
            Unique(NumMatrix.CreateMatrixWithElements(1, 2, 4, 4), out NumVector g, out NumVector f);
            Assert.Equal(new[] { 0 }, g.toArray);
            Assert.Equal(new[] { 0 }, f.toArray);
            TextMatrix.UniqueRows(TextMatrix.CreateMatrixWithElements(1, 1, "a"), out TextMatrix tu, out g, out f);
            Assert.Equal(new[] { 0 }, g.toArray);
            Assert.Equal(new[] { 0 }, f.toArray);

            // Sorting is stable in both directions: tied rows keep their order.
            NumMatrix.SortRows(NumMatrix.CreateMatrixWithElements(3, 2, 1, 10, 2, 20, 1, 30), N(-1), out NumMatrix s, out NumVector o);
            // Descending on column 1: the 2 comes first, and the two 1s keep their order 0 then 2.
            Assert.Equal(new[] { 1, 0, 2 }, o.toArray);
            // Column 0 is no column, and N(1, -1) names column 1 twice; both are refused.
            Assert.ThrowsAny<Exception>(() => NumMatrix.SortRows(s, N(0), out s, out o));
            Assert.ThrowsAny<Exception>(() => NumMatrix.SortRows(s, N(1, -1), out s, out o));

            // Element-wise operators need vectors of equal length.
            Assert.ThrowsAny<Exception>(() => K(1, 2) + K(1, 2, 3));
            Assert.ThrowsAny<Exception>(() => N(1, 2) + N(1));
            // The first matrix is singular (1*4 - 2*2 = 0), and the second is not square.
            Assert.ThrowsAny<Exception>(() => KeyMatrix.CreateMatrixWithElements(2, 2, 1, 2, 2, 4).Inverse());
            Assert.ThrowsAny<Exception>(() => KeyMatrix.CreateMatrixWithElements(1, 2, 1, 2).Inverse());
            // A 2 by 2 matrix cannot multiply a 3 by 1 matrix, as the inner sizes differ.
            Assert.ThrowsAny<Exception>(() => KeyMatrix.CreateMatrixWithElements(2, 2, 1, 2, 3, 4) * KeyMatrix.CreateMatrixWithElements(3, 1, 1, 2, 3));
            // Sorting an empty text vector throws.
            Assert.ThrowsAny<Exception>(() => TextVector.Sort(new TextVector(), SortOrder.Ascending));
        }

        // ---- rates and intervals

        [Fact]
        public void RatesFindTheirIntervalAndTieredCommission()
        {
            KeyVector bounds = K(0, 1000, 2000);
            // FindInterval gives the index of the last boundary at or below the value, and -1
            // below the first: 1000 and 1999.9 both land in interval 1.
            Assert.Equal(new[] { -1, 0, 1, 1, 2 }, new[] { AppUtility.FindInterval(bounds, -5), AppUtility.FindInterval(bounds, 0),
                AppUtility.FindInterval(bounds, 1000), AppUtility.FindInterval(bounds, 1999.9), AppUtility.FindInterval(bounds, 5000) });

            // Rows in any order: amount, rate.
            KeyMatrix rates = KeyMatrix.CreateMatrixWithElements(3, 2, 2000, 0.17, 0, 0.1, 1000, 0.13);
            // Rows are matched by amount whatever their order: 1500 falls in the interval starting
            // at 1000.
            Assert.Equal(0.13, AppUtility.FindRateOfMatchedInterval(rates, 1500));
            Assert.Equal(0.17, AppUtility.FindRateOfMatchedInterval(rates, 2500));

            // Tiered by default: 1000 at 0.1, 1000 at 0.13 and 500 at 0.17 give 100 + 130 + 85 =
            // 315. The effective rate is 315 / 2500 = 0.126, while the returned rate is that of
            // the top interval.
            AppUtility.CalcEffectiveRate(rates, 2500, out double rate, out double effective, out double commission);
            Assert.Equal(0.17, rate);
            Assert.Equal(315, commission, 9);
            Assert.Equal(0.126, effective, 9);
            AppUtility.CalcEffectiveRate(rates, 2500, out rate, out effective, out commission, false);
            // With false, the whole amount takes the matched rate: 0.17 * 2500 = 425, and the
            // effective rate equals that rate.
            Assert.Equal(0.17 * 2500, commission, 9);
            Assert.Equal(0.17, effective);
        }

        [Fact]
        public void RateRulesAndErrors()
        {
            // Below every boundary there is no rate; boundaries must be strictly ascending and the
            // rate matrix must have two columns.
            KeyMatrix rates = KeyMatrix.CreateMatrixWithElements(2, 2, 100, 0.1, 200, 0.2);
            Assert.Equal(0, AppUtility.FindRateOfMatchedInterval(rates, 50));
            AppUtility.CalcEffectiveRate(rates, 50, out double rate, out double effective, out double commission);
            // Below the lowest boundary, rate, effective rate and commission are all 0.
            Assert.Equal(new[] { 0.0, 0, 0 }, new[] { rate, effective, commission });
            // A repeated boundary is not strictly ascending; an empty boundary vector is refused
            // too.
            Assert.ThrowsAny<Exception>(() => AppUtility.FindInterval(K(0, 10, 10), 15));
            Assert.ThrowsAny<Exception>(() => AppUtility.FindInterval(K(), 5));
            // The duplicated amount 100 in the rate matrix is refused.
            Assert.ThrowsAny<Exception>(() => AppUtility.FindRateOfMatchedInterval(KeyMatrix.CreateMatrixWithElements(2, 2, 100, 0.1, 100, 0.2), 150));
            // A rate matrix with three columns is refused.
            Assert.ThrowsAny<Exception>(() => AppUtility.CalcEffectiveRate(KeyMatrix.CreateMatrixWithElements(1, 3, 1, 2, 3), 1, out rate, out effective, out commission));
        }
    }
}
