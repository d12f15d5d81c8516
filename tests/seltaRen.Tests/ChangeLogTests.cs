/*
 * Checks the change log that a replace upload produces, its download with the job's other files,
 * and how ShowLog imports, filters and exports it. SecondJob builds the shared starting point: a
 * first catalog accepted by seller and buyer, then a second catalog uploaded in replace mode.
 * Download runs the selriToProgressBar window that fetches a job's logs into the work folder. The
 * ShowLog tests then open the downloaded change log and either call its non-public query, grid and
 * import methods through Session.Call or drive its export, answering the save dialog as it
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CatalogServer;
using Xunit;

namespace seltaRen.Tests
{
    public class ChangeLogTests
    {
        /// <summary>
        /// The first catalog accepted by seller and buyer, then a second one uploaded with
        /// replace: one article changed, one new, one gone. Returns the second job.
        /// </summary>
        internal static Job SecondJob(TestServer server, out Settings seller)
        {
            seller = Session.LoggedIn(server, "seller1", "seller-pass1");
            seller.m_selectedPartner = Session.Partner(seller, "Buyer AG");
            CatalogJobTests.Upload(seller, server, CatalogJobTests.Catalog("catalog.xml"));
            string first = server.Server.State.Data.Jobs.Single().Id;
            // Act returns the error text shown, so null means the accept went through; the seller
            // accepts first, then the buyer, after which the job is finished.
            Assert.Null(EditJobTests.Act(seller, Jobs.Find(seller, first), "rbAccept", ""));
            Settings buyer = Session.LoggedIn(server, "buyer1", "buyer-pass1");
            Assert.Null(EditJobTests.Act(buyer, Jobs.Find(buyer, first), "rbAccept", ""));
            Assert.Equal("finished", server.Server.State.Data.Jobs.Single().Status);

            // The seller logs in again after the buyer's session and chooses the partner again
            // before the second upload.
            seller = Session.LoggedIn(server, "seller1", "seller-pass1");
            seller.m_selectedPartner = Session.Partner(seller, "Buyer AG");
            // update: false selects the mode the server records as replace, so the second catalog
            // is compared with the accepted first one.
            CatalogJobTests.Upload(seller, server, CatalogJobTests.Catalog("catalog2.xml"), false);
            // The first job stays in the server's list, so Last is the second one.
            return Jobs.Find(seller, server.Server.State.Data.Jobs.Last().Id);
        }

        internal static string Download(Settings settings, Job job)
        {
            // Both targets sit in the work folder, named by job id; the remote names are taken
            // from the job's m_log and m_chglog.
            string log = Path.Combine(settings.m_workFolder, job.m_id + ".log");
            string chglog = Path.Combine(settings.m_workFolder, job.m_id + ".chglog");
            selriToProgressBar download = new selriToProgressBar(settings, job.m_log, job.m_chglog, log, chglog, 0, 0, 0, 0);
            // The wait ends once the download window is no longer visible.
            Ui.Drive(() => download.ShowDialog(), 60, () => !download.Visible);
            // Only the change log's path is returned; the error log lies beside it with the .log
            // extension.
            return chglog;
        }

        [Fact]
        public void ReplaceCountsChangesAgainstTheAcceptedCatalogAndTheLogsDownload()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller;
                Job job = SecondJob(server, out seller);
                Assert.Equal("replace", job.m_mode);
                // One changed, one new and one removed article give counts of 1 each, held as
                // strings.
                Assert.Equal(new[] { "1", "1", "1" }, new[] { job.m_new, job.m_update, job.m_delete });

                string chglog = Download(seller, job);
                string[] lines = File.ReadAllLines(chglog);
                // Four lines: the column header and one line per change.
                Assert.Equal(4, lines.Length);
                // Fields are tab-separated: index 1 is the mode, 2 the supplier article id, and 14
                // and 15 hold the changed article's two prices, 0.15 and 0.12.
                Assert.Contains(lines, l => l.Split('\t')[1] == "update" && l.Split('\t')[2] == "A-100" && l.Split('\t')[14] == "0.15" && l.Split('\t')[15] == "0.12");
                // Besides the two logs, the download leaves an archive, an Excel file and an
                // Access database named after the job in the same folder.
                Assert.True(File.Exists(chglog.Replace(".chglog", ".log")));
                Assert.True(File.Exists(chglog.Replace(".chglog", ".archive.zip")));
                Assert.True(File.Exists(chglog.Replace(".chglog", ".xls")));
                Assert.True(File.Exists(chglog.Replace(".chglog", ".mdb")));
            }
        }
    

        [Fact]
        public void TheErrorLogDownloadsOverALongerOlderFileAndShowsInItsView()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller = Session.LoggedIn(server, "seller1", "seller-pass1");
                seller.m_selectedPartner = Session.Partner(seller, "Buyer AG");
                CatalogJobTests.Upload(seller, server, CatalogJobTests.Catalog("catalog.xml"));
                Job job = Jobs.Find(seller, server.Server.State.Data.Jobs.Single().Id);
                string log = Path.Combine(seller.m_workFolder, job.m_id + ".log");
                // A longer file at the target path: the test passes only if the download replaces
                // it entirely, so that no trailing x is left past the server's content.
                File.WriteAllText(log, new string('x', 100000));
                Download(seller, job);
                // The expected text is the server's own copy of the log in its jobs folder.
                string expected = File.ReadAllText(Path.Combine(server.Server.State.Dir("jobs"), job.m_id + ".log"));
                Assert.Equal(expected, File.ReadAllText(log));

                // the view's worker thread may change the window only through the window's thread
                ShowLog view = new ShowLog(log, false, seller);
                Ui.CheckingThreads(() => Ui.Drive(() => view.ShowDialog(), 60,
                    () => Ui.Control<TextBox>(view, "tbErrorLog").Text == (expected == "" ? "No Errors occured." : expected)));
            }
        }

        [Fact]
        public void AChangeLogLineWithAllFiveLowerBoundsIsImported()
        {
            using (TestServer server = new TestServer())
            {
                // The change log is written by hand, so no upload or job is needed.
                Settings settings = Session.Start(server);
                string chglog = Path.Combine(settings.m_workFolder, "9.chglog");
                // One header from Catalogs.ChangeLogColumns, then an update line: nine tabs plus
                // the one before 0.15 leave fields 5 to 13 empty, so 0.15 and 0.12 land at 14 and
                // 15 as in a downloaded log, followed by 0.03, 25 and the five lower bounds 1, 10,
                // 100, 1000 and 10000.
                File.WriteAllText(chglog, string.Join("\t", Catalogs.ChangeLogColumns) + "\n"
                    + "2026-12-01\tupdate\tA-100\tB-100\tSchraube" + new string('\t', 9) + "\t0.15\t0.12\t0.03\t25\t1\t10\t100\t1000\t10000\n");
                // createMdbFileFromChangeLogFile is called directly on a download window that is
                // never shown, to build the database from the hand-written change log.
                Session.Call(new selriToProgressBar(settings, "9.log", "9.chglog", chglog.Replace(".chglog", ".log"), chglog, 0, 0, 0, 0), "createMdbFileFromChangeLogFile");
                ShowLog view = new ShowLog(chglog, true, settings);
                // ShowLog opened with true shows the change log as a grid; the wait ends once the
                // grid has a DataSource.
                Ui.Drive(() => view.ShowDialog(), 60, () => Ui.Control<DataGridView>(view, "dataGridView").DataSource != null);
                // Single fails unless the grid holds exactly the one imported line.
                DataRow row = ((DataTable)Ui.Control<DataGridView>(view, "dataGridView").DataSource).Rows.Cast<DataRow>().Single();
                Assert.Equal("A-100", row["a_supplier_aid"]);
            }
        }

        /// <summary>
        /// The aids ShowLog lists for the given filter settings, through its own query building
        /// and grid filling (what its search button runs).
        /// </summary>
        private static string[] Search(ShowLog view, bool isNew, bool update, bool delete, int function, string limit)
        {
            Ui.Control<CheckBox>(view, "cbNew").Checked = isNew;
            Ui.Control<CheckBox>(view, "cbUpdate").Checked = update;
            Ui.Control<CheckBox>(view, "cbDelete").Checked = delete;
            Ui.Control<ComboBox>(view, "ptFunction").SelectedIndex = function;
            Ui.Control<TextBox>(view, "tbLimit").Text = limit;
            // The mask is first turned into m_query and the grid is then filled from that field,
            // so the two calls must run in this order.
            Session.Call(view, "buildQueryStringFromSearchMask");
            Session.Call(view, "fillDataGrid", Session.Field<string>(view, "m_query"));
            DataTable now = (DataTable)Ui.Control<DataGridView>(view, "dataGridView").DataSource;
            // The ids are sorted so the result compares with the expected arrays whatever the
            // grid's row order.
            return now.Rows.Cast<DataRow>().Select(r => (string)r["a_supplier_aid"]).OrderBy(a => a).ToArray();
        }

        [Fact]
        public void ShowLogFiltersByModeFindsArticlesAndSelectsByPriceLimits()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller;
                Job job = SecondJob(server, out seller);
                ShowLog view = new ShowLog(Download(seller, job), true, seller);
                string[][] expected =
                {
                    new[] { "A-100", "A-200", "A-400" },   // all modes
                    new[] { "A-100" },                     // update only
                    new[] { "A-400" },                     // search by number
                    new[] { "A-400" },                     // search by number, no mode ticked
                    new[] { "A-400" },                     // search by part of the text
                    new[] { "A-100" },                     // old price >= 0.1
                    new[] { "A-200", "A-400" },            // old price <= 0.06
                    new[] { "A-100" },                     // change >= 20 %
                };
                // Each filter is cbNew, cbUpdate, cbDelete, the ptFunction index and the limit
                // text; null stands for all three modes, index 0 and no limit.
                object[][] filters =
                {
                    null,
                    new object[] { false, true, false, 0, "" },
                    new object[] { true, true, true, 0, "A-4" },
                    new object[] { false, false, false, 0, "A-4" },
                    new object[] { true, true, true, 0, "uebel" },
                    new object[] { true, true, true, 1, "0.1" },
                    new object[] { true, true, true, 2, "0.06" },
                    new object[] { true, true, true, 1, "20%" },
                };
                string[][] seen = new string[expected.Length][];
                // All eight searches run in one step while the dialog is open; their results are
                // kept and asserted only after ShowDialog has returned.
                Ui.Drive(() => view.ShowDialog(), 60,
                    () => Ui.Control<DataGridView>(view, "dataGridView").DataSource != null,
                    () =>
                    {
                        for (int k = 0; k < expected.Length; k++)
                        {
                            // A null filter entry is replaced by all modes ticked, index 0 and an
                            // empty limit.
                            object[] f = filters[k] ?? new object[] { true, true, true, 0, "" };
                            seen[k] = Search(view, (bool)f[0], (bool)f[1], (bool)f[2], (int)f[3], (string)f[4]);
                        }
                        return true;
                    });
                for (int k = 0; k < expected.Length; k++)
                    Assert.Equal(expected[k], seen[k]);
            }
        }

        /// <summary>
        /// Answers the save dialog that the export opens on its worker thread: Mono's own file
        /// dialog form, with a file name box and a save button.
        /// </summary>
        private static bool SaveAs(string path)
        {
            // The dialog is found among the open forms by its type name; false means it is not
            // open yet.
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "DialogForm");
            if (dialog == null)
                return false;
            Control[] all = dialog.Controls.Cast<Control>().ToArray();
            // The name box is the editable drop-down whose type is exactly ComboBox, so combo
            // boxes of derived types in the dialog are passed over.
            ComboBox name = all.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            Button save = all.OfType<Button>().First(b => b.Text == "Save");
            // Posted with BeginInvoke, so the name and the click run on the dialog's own thread
            // and this call returns without waiting for them.
            dialog.BeginInvoke(new Action(() => { name.Text = path; save.PerformClick(); }));
            return true;
        }

        [Fact]
        public void ExportWritesTheChangeLogAsAWorkbookWithASheetPerMode()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller;
                Job job = SecondJob(server, out seller);
                ShowLog view = new ShowLog(Download(seller, job), true, seller);
                string xls = Path.Combine(seller.m_workFolder, "export.xls");
                // A path in a folder that does not exist, so the first export fails.
                string missing = Path.Combine(seller.m_workFolder, "nosuchdir", "cl.xls");
                // An export counts as finished when no selriToProgressBar window is visible.
                Func<bool> exportClosed = () => !Application.OpenForms.OfType<selriToProgressBar>().Any(f => f.Visible);
                // a file in a folder that does not exist: the error shows, the export window
                // closes and the next export works
                List<string> shown = Ui.Answering(() => Ui.Drive(() => view.ShowDialog(), 60,
                    () => Ui.Control<DataGridView>(view, "dataGridView").DataSource != null,
                    () => { Ui.Click(view, "pbExport"); return true; },
                    () => SaveAs(missing),
                    exportClosed,
                    () => { Ui.Click(view, "pbExport"); return true; },
                    () => SaveAs(xls),
                    () => File.Exists(xls) && exportClosed()));
                // The error text shown must name the failing path.
                Assert.Contains(shown, text => text.Contains(missing));
                using (FileStream file = File.OpenRead(xls))
                {
                    // The .xls is read back with NPOI's HSSF reader; each mode has its own sheet,
                    // named with a 1 after the mode.
                    NPOI.HSSF.UserModel.HSSFWorkbook book = new NPOI.HSSF.UserModel.HSSFWorkbook(file);
                    Assert.Equal("Datum", book.GetSheet("new1").GetRow(0).GetCell(0).StringCellValue);
                    NPOI.SS.UserModel.IRow update = book.GetSheet("update1").GetRow(1);
                    Assert.Equal(new[] { "update", "A-100" }, new[] { update.GetCell(1).StringCellValue, update.GetCell(2).StringCellValue });
                    // The price 0.15, field 14 of the change log line, is column 13 here and is
                    // compared to three decimals.
                    Assert.Equal(0.15, update.GetCell(13).NumericCellValue, 3);
                    Assert.Equal("A-400", book.GetSheet("new1").GetRow(1).GetCell(2).StringCellValue);
                    Assert.Equal("A-200", book.GetSheet("delete1").GetRow(1).GetCell(2).StringCellValue);
                }
            }
        }
    }
}
