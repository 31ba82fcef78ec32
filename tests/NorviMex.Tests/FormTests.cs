/*
 * Tests the library's windows through two helpers, one for each way a form is shown. WhileShown
 * covers calls that block the test thread while a form is up: a timer ticks inside that call's
 * message loop and hands the form to a drive action. OnViewerThread covers the table viewer, which
 * runs on a thread of its own, by hooking the idle event. Tests that clear the licence restore it
 * in finally, because the licence state lives in HelpCalcs statics that every test shares.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LogicNP.CryptoLicensing;
using Xunit;

namespace NorviMex.Tests
{
    /// <summary>The windows: each test opens its real form under Xvfb, drives it through its controls
    /// (found by name) and reads what it shows.</summary>
    [Collection("Licensed")]
    public class FormTests
    {
        /// <summary>
        /// Reads a private static HelpCalcs field by name. A misspelt name makes GetField return
        /// null, and the call then throws NullReferenceException.
        /// </summary>
        static object HelpCalcsField(string name)
        {
            return typeof(HelpCalcs).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        /// <summary>
        /// Searches child controls at any depth. Single throws unless exactly one control has the
        /// name, so a renamed or duplicated control fails the test here.
        /// </summary>
        static Control Find(Form f, string name) { return f.Controls.Find(name, true).Single(); }

        static void Click(Form f, string name) { ((Button)Find(f, name)).PerformClick(); }

        /// <summary>Runs a call that shows the form named formName on this thread and blocks
        /// (ShowDialog, Application.Run) while a timer of this thread drives the shown form; returns
        /// what the call threw.</summary>
        static Exception WhileShown(string formName, Action open, Action<Form> drive)
        {
            // thrown keeps what open raised, failed keeps what drive or the closing check raised,
            // and shown records that the timer ever found the form.
            Exception thrown = null, failed = null; bool shown = false;
            // A Windows Forms timer ticks on this thread's message loop, which the blocking call
            // in open keeps pumping. So drive runs on the form's own thread, polled every 50 ms
            // until the form appears.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only a visible form with that Name counts, so a form that is constructed but not
                // yet shown is passed over until a later tick.
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Name == formName && x.Visible);
                if (f == null) return;
                // Stopping the timer first makes drive run only once, even if clicking inside it
                // pumps messages.
                timer.Stop(); shown = true;
                // drive must close the form itself; the check fails the test if it did not. The
                // finally closes the form anyway, so the blocking call can return.
                try { drive(f); Assert.False(f.Visible, formName + " is still open"); }
                catch (Exception x) { failed = x; }
                finally { if (!f.IsDisposed && f.Visible) f.Close(); }
            };
            timer.Start();
            // An exception from open is returned, not thrown, so a test can assert on it, as the
            // oversized-upload test does. The timer is disposed in every case.
            try { open(); } catch (Exception x) { thrown = x; } finally { timer.Dispose(); }
            // Fails here if open returned without the form ever becoming visible, rather than
            // later on values that drive never set.
            Assert.True(shown, formName + " was not shown");
            if (failed != null) throw failed;
            return thrown;
        }

        /// <summary>
        /// Two rows: north 2020 10.5 and south 2021 20.25. The metadata is passed out so the CSV
        /// test can import with the same field definitions.
        /// </summary>
        static MatrixTable SalesTable(out MetaData md)
        {
            md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "region", "year", "sales" }, new[] { "text", "integer", "key" });
            return MatrixTable.CreateTableWithMatrices_A(TableFields.CreateTableFields(md, "region", "year", "sales"),
                new[,] { { "north" }, { "south" } }, new[,] { { 2020 }, { 2021 } }, new[,] { { 10.5 }, { 20.25 } });
        }

        /// <summary>Runs act on the thread that FQ_ViewTable starts for the viewer, once that thread's
        /// message loop is idle with the table bound to the grid; act closes the viewer. (Under Mono the form answers
        /// InvokeRequired false on the thread that constructed it, so Invoke would not reach the
        /// viewer's thread.)</summary>
        static void OnViewerThread(Form_TableViewer tw, Action<DataGridView> act)
        {
            DataGridView grid = (DataGridView)Find(tw, "dataGridView1");
            // taken lets act run only once. Interlocked.Exchange returns the previous value, so
            // only the first handler call that passes the checks sees 0.
            Exception error = null; int taken = 0;
            var done = new ManualResetEventSlim();
            EventHandler idle = (s, e) =>
            {
                // Waits until the form is shown and the grid lists exactly the bound DataTable's
                // columns and rows, so act never sees a half-bound grid.
                if (!tw.IsHandleCreated || !tw.Visible || !(grid.DataSource is DataTable dt) || grid.Columns.Count != dt.Columns.Count
                    || grid.Rows.Count != dt.Rows.Count || Interlocked.Exchange(ref taken, 1) == 1) return;
                // done is set even when act throws, so the wait below ends and the error can be
                // rethrown on the test thread.
                try { act(grid); } catch (Exception x) { error = x; } finally { done.Set(); }
            };
            Application.Idle += idle;
            // Waits at most 10 s. The handler is removed whatever happens, so idle events in later
            // tests do not run it.
            try { Assert.True(done.Wait(10000), "the viewer did not show its table"); }
            finally { Application.Idle -= idle; }
            if (error != null) throw error;
            // act must close the viewer, so the test polls IsDisposed for up to 10 s instead of
            // checking once.
            Assert.True(SpinWait.SpinUntil(() => tw.IsDisposed, 10000), "the viewer is still open");
        }

        static string[] ColumnNames(DataGridView grid) { return grid.Columns.Cast<DataGridViewColumn>().Select(c => c.Name).ToArray(); }

        [Fact]
        public void LicenceCheckRefusesKeepsLimitsAndRefusesOversizedTable()
        {
            // Clears the licence flag and the product name. The finally puts both back, so later
            // tests start licensed.
            LicensedFixture.SetLicensed(false);
            try
            {
                string status = null;
                // Any public constructor runs the check, which with the refusing licence opens the dialog.
                Assert.Null(WhileShown("Form_GetLicense", () => new TextVector(),
                    f => { status = Find(f, "lb_If_License_Exists").Text; Click(f, "btn_Close"); }));
                // With the refusing licence, the dialog reports an expired evaluation licence.
                // Afterwards the evaluation limits hold: no product name, 5000 rows and 3 threads.
                Assert.Equal("The Evaluation license has expired.", status);
                Assert.False((bool)HelpCalcsField("licenseIsValid"));
                Assert.Equal("", HelpCalcsField("ProductName"));
                Assert.Equal(5000, HelpCalcsField("maxTableRows"));
                Assert.Equal(3, HelpCalcsField("maxThreads"));
            }
            finally { LicensedFixture.SetLicensed(true); }

            // Licensed again, a table of 5001 rows, one over the 5000-row limit, is refused during
            // conversion.
            MetaData md = MetaData.CreateEmptyMetaData();
            md.AddNewFields(new[] { "n" }, new[] { "key" });
            DataTable big = new DataTable();
            big.Columns.Add("n", typeof(double));
            for (int i = 0; i < 5001; i++) { big.Rows.Add((double)i); }
            string title = null, message = null, current = null, permitted = null;
            Exception refused = WhileShown("Form_MessageBox", () => big.FQ_ConvertToMatrixTable(md), f =>
            {
                title = f.Text; message = Find(f, "lb_Message").Text;
                current = Find(f, "lb_Current").Text; permitted = Find(f, "lb_Permitted").Text;
                Click(f, "btn_Close");
            });
            // The conversion shows the message box and then throws. The ?. turns a missing
            // exception into a failed comparison with null rather than a NullReferenceException.
            Assert.Equal("Table upload aborted!", refused?.Message);
            Assert.Equal("Max. Rows Error", title);
            Assert.Contains("permitted max. number of rows of 5000", message);
            // The current-product line ends with the product name the fixture set, which
            // Form_MessageBox appends to the caller's label.
            Assert.EndsWith("company_qr", current);
            Assert.Equal("Maximum permitted: 5000", permitted);
        }

        [Fact]
        public void LicenceDialogChecksFieldsInOrderAndShowsTheServiceAnswer()
        {
            Type formType = typeof(HelpCalcs).Assembly.GetType("NorviMex.Form_GetLicense");
            using (Form form = (Form)Activator.CreateInstance(formType, BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { new CryptoLicense(), true, false }, null))
            {
                string status = null, answer = null, registered = null; bool logoBlank = false;
                var infos = new System.Collections.Generic.List<string>();
                Assert.Null(WhileShown("Form_GetLicense", () => form.ShowDialog(), f =>
                {
                    status = Find(f, "lb_If_License_Exists").Text;
                    Bitmap logo = (Bitmap)((PictureBox)Find(f, "pictureBox_Logo")).Image;
                    // The logo counts as blank when it is 80 by 80 and all 6400 of its pixels
                    // equal the top-left one.
                    logoBlank = logo.Width == 80 && logo.Height == 80 && Enumerable.Range(0, 6400).All(p => logo.GetPixel(p % 80, p / 80) == logo.GetPixel(0, 0));
                    Label info = (Label)Find(f, "lb_Info");
                    Action<string> check = button => { Click(f, button); infos.Add(info.Visible ? info.Text : null); };

                    // The expected list shows that both buttons report the first missing field in
                    // the same order: first name, last name, serial number, then a valid e-mail
                    // address. Only the registration button then also needs the licence creation
                    // code.
                    check("btn_Register_License");
                    check("btn_License_Registration");
                    Find(f, "txt_Client_First_Name").Text = "Jane";
                    check("btn_Register_License");
                    Find(f, "txt_Client_Last_Name").Text = "Doe";
                    check("btn_License_Registration");
                    Find(f, "txt_Serial_No").Text = "S-1001";
                    Find(f, "txt_Client_Email").Text = "jane.doe";
                    check("btn_Register_License");
                    check("btn_License_Registration");
                    Find(f, "txt_Client_Email").Text = "jane.doe@example.org";
                    check("btn_License_Registration");

                    Click(f, "btn_Register_License");
                    answer = info.Text;
                    Assert.True(Find(f, "btn_Register_License").Enabled);
                    Find(f, "txt_License_Code").Text = "ABCD-EFGH";
                    Click(f, "btn_License_Registration");
                    registered = info.Text;
                    Assert.True(Find(f, "btn_License_Registration").Enabled);
                    Click(f, "btn_Close");
                }));
                Assert.Equal("The remaining days of the current Evaluation license: 0", status);
                Assert.True(logoBlank);
                Assert.Equal(new[] { "First Name is missing.", "First Name is missing.", "Last Name is missing.", "Serial_No is missing.",
                    "Email Address is not valid.", "Email Address is not valid.", "License Creation Code is missing." }, infos);
                Assert.Equal(new CryptoLicense().QueryWebService("", new string[0], new string[0]), answer);
                Assert.StartsWith("Registration failed", registered);
            }
        }

        [Fact]
        public void LicenceInformationOpensLicenceDialogAndProductInformationShowsProductFacts()
        {
            LicensedFixture.SetLicensed(false);
            try
            {
                string status = null;
                Assert.Null(WhileShown("Form_GetLicense", HelpCalcs.ShowLicenseInformation,
                    f => { status = Find(f, "lb_If_License_Exists").Text; Click(f, "btn_Close"); }));
                Assert.Equal("The Evaluation license has expired.", status);
            }
            finally { LicensedFixture.SetLicensed(true); }

            string info = null, title = null;
            Assert.Null(WhileShown("Form_ProductInfo", HelpCalcs.ProductInformation,
                f => { title = f.Text; info = Find(f, "lb_Info").Text; Click(f, "btn_Close"); }));
            Assert.Equal("Product Information", title);
            // Each fact, read by reflection, must appear in the shown text. ProductName is the
            // fixture's value again because the finally restored it.
            foreach (string fact in new[] { "ProductName", "Company", "Contact", "Release", "PermittedUse" })
            {
                Assert.Contains((string)HelpCalcsField(fact), info);
            }
        }

        [Fact]
        public void TableViewerShowsTableReadOnlyAndExportsCsvThatReadsBackEqual()
        {
            MatrixTable tbl = SalesTable(out MetaData md);
            // Export files already in the temp directory are remembered, so the one this test
            // writes can be found by difference.
            string[] before = Directory.GetFiles(Path.GetTempPath(), "QUANT_DT_Export_*.csv");
            Form_TableViewer tw = tbl.ViewTable("Sales");
            string title = null; string[] columns = null; object[] lastRow = null; bool readOnly = false; Exception exported = null;
            OnViewerThread(tw, grid =>
            {
                title = tw.Text; columns = ColumnNames(grid);
                // Cell values keep their field types: the integer field gives an int and the key
                // figure a double, as the object comparison requires.
                lastRow = grid.Rows[grid.Rows.Count - 1].Cells.Cast<DataGridViewCell>().Select(c => c.Value).ToArray();
                readOnly = grid.ReadOnly && !grid.AllowUserToAddRows && !grid.AllowUserToDeleteRows && grid.Rows.Count == 2;
                // The export click may throw. Catching it lets the viewer still close and the
                // error be checked afterwards.
                try { Click(tw, "button1"); } catch (Exception x) { exported = x; }
                tw.Close();
            });
            // The export writes to the temp directory, then hands the file to the desktop's program for
            // .csv; where there is none, that hand-over fails after the file is written.
            string csv = Directory.GetFiles(Path.GetTempPath(), "QUANT_DT_Export_*.csv").Except(before).Single();
            try
            {
                Assert.StartsWith("Sales", title);
                Assert.Equal(new[] { "region", "year", "sales" }, columns);
                Assert.Equal(new object[] { "south", 2021, 20.25 }, lastRow);
                Assert.True(readOnly);
                // Any exception must be the export method's own wrapped error, not some other
                // failure.
                if (exported != null) { Assert.StartsWith("Error in DataTable.FQ_ExportToCSVfile", exported.Message); }
                // Importing the CSV with the same metadata must reproduce the column names and
                // every value, row by row, of the table's own DataTable form.
                DataTable back = new DataTable().FQ_ImportFromCSVfile(md, csv), shown = tbl.ToDataTable();
                Assert.Equal(shown.Columns.Cast<DataColumn>().Select(c => c.ColumnName), back.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(shown.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray), back.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray));
            }
            finally { File.Delete(csv); }
        }

        [Fact]
        public void ViewersShowChosenColumnsOnTheCallersThreadAndRefuseTablesWithoutColumns()
        {
            MatrixTable tbl = SalesTable(out MetaData md);
            // View_MatrixTable2 shows the viewer on the calling thread, so DoEvents here lets it
            // become visible; using disposes it afterwards.
            using (Form_TableViewer shownHere = MatrixTable.View_MatrixTable2(tbl, "Here"))
            {
                Application.DoEvents();
                Assert.True(shownHere.Visible);
                Assert.Equal(new[] { "region", "year", "sales" }, ColumnNames((DataGridView)Find(shownHere, "dataGridView1")));
                shownHere.Close();
            }

            // The chosen fields come out in the order given, not in the table's order.
            Form_TableViewer chosen = tbl.ViewTable("Chosen", new TextVector(new[] { "sales", "region" }));
            string[] columns = null;
            OnViewerThread(chosen, grid => { columns = ColumnNames(grid); chosen.Close(); });
            Assert.Equal(new[] { "sales", "region" }, columns);

            // A DataTable without columns is refused by both viewer methods, each naming itself in
            // the message. An unknown field name makes ViewTable fail.
            Assert.Contains("FQ_ViewTable", Assert.ThrowsAny<Exception>(() => new DataTable().FQ_ViewTable()).Message);
            Assert.Contains("FQ_ViewTable2", Assert.ThrowsAny<Exception>(() => new DataTable().FQ_ViewTable2()).Message);
            Assert.Contains("ViewTable failed", Assert.ThrowsAny<Exception>(() => tbl.ViewTable("x", new TextVector(new[] { "nope" }))).Message);
        }
    }
}
