/*
 * Drives the seller's catalog upload through its forms against a TestServer and checks the jobs
 * the server then holds. Catalog copies a file from the testdata folder into a fresh temporary
 * folder. Upload fills SelectCatalog's path and mode and presses Forward, lets ForwardVerified
 * press VerifyCatalog's Forward once it is enabled, and waits until the server's job count has
 * grown or a given condition holds. ChangeLogTests, EditJobTests and ExcelTests reuse Catalog and
 * Upload as their starting steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CatalogServer;
using Xunit;

namespace seltaRen.Tests
{
    public class CatalogJobTests
    {
        /// <summary>A copy of a test catalog in a new folder with a lower-case name.</summary>
        internal static string Catalog(string name)
        {
            // The "N" format gives 32 lower-case hex digits without dashes, so the folder name
            // stays lower-case, and each call gets its own folder even when the same file is
            // copied twice in one test.
            string dir = Path.Combine(Path.GetTempPath(), "catalogs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // The source is the testdata folder beside the test assembly, and File.Copy throws if
            // the file is not there.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testdata", name), path);
            return path;
        }

        /// <summary>
        /// SelectCatalog's Forward, VerifyCatalog's Forward, and the upload they lead to, until
        /// there is a new job or until done.
        /// </summary>
        internal static void Upload(Settings settings, TestServer server, string path, bool update = true, Func<bool> done = null, Menu menu = null)
        {
            // Counted before the upload, so the default done condition waits for exactly one more
            // job than existed at the start.
            int jobs = server.Server.State.Data.Jobs.Count;
            SelectCatalog page = new SelectCatalog(null, settings, menu);
            Ui.Drive(() => page.ShowDialog(), 60,
                () =>
                {
                    Ui.Control<TextBox>(page, "tbPath").Text = path;
                    // Index 0 is update mode; the other index is the mode the server then records
                    // as replace, as ChangeLogTests.SecondJob shows.
                    Ui.Control<ComboBox>(page, "cbMode").SelectedIndex = update ? 0 : 1;
                    Ui.Click(page, "bForward");
                    // Returning true after a single pass marks this step as done.
                    return true;
                },
                ForwardVerified,
                done ?? (() => server.Server.State.Data.Jobs.Count > jobs));
        }

        /// <summary>The step on from a verified catalog: VerifyCatalog's Forward once it is enabled.</summary>
        internal static bool ForwardVerified()
        {
            VerifyCatalog verify = Ui.Form<VerifyCatalog>();
            // Returns false, without clicking, while VerifyCatalog is not open or its Forward is
            // still disabled.
            if (verify == null || !Ui.Control<Button>(verify, "bForward").Enabled) return false;
            Ui.Click(verify, "bForward");
            return true;
        }

        [Fact]
        public void SellerUploadsAVerifiedBmecatCatalogAndGetsAJob()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");

                // The three-article catalog in update mode must give three new articles, no
                // updates or deletions, and no transaction until the seller commits.
                Upload(settings, server, Catalog("catalog.xml"));

                JobRecord job = server.Server.State.Data.Jobs.Single();
                Assert.Equal("waiting-for-seller-commit", job.Status);
                Assert.Equal("update", job.Mode);
                Assert.Equal(3, job.New);
                Assert.Equal(0, job.Update + job.Delete);
                Assert.Empty(server.Server.State.Data.Transactions);
            }
        }

        [Fact]
        public void TheUploadPageSendsTheCatalogAndShowsItsProgressThroughItsOwnThread()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                settings.m_pathCatalog = Catalog("catalog.xml");
                // the upload's worker thread may change the page only through the page's thread
                Ui.CheckingThreads(() =>
                {
                    // The path comes from settings.m_pathCatalog, so no SelectCatalog step
                    // precedes this page; the wait ends when the label shows the upload-done
                    // message and the picture button is enabled.
                    UploadCatalog upload = new UploadCatalog(null, settings, null, false);
                    Ui.Drive(() => upload.ShowDialog(), 60,
                        () => Ui.Control<Label>(upload, "lAction").Text == Globals.RessourceHandler.GetMessage("uploadDone") && Ui.Control<Button>(upload, "pbImageUpload").Enabled);
                });
                Assert.Equal(3, server.Server.State.Data.Jobs.Single().New);
            }
        }

        [Fact]
        public void ANewJobSupersedesThePartnersUnfinishedJobWhenTheUserAgrees()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                Upload(settings, server, Catalog("catalog.xml"));
                string older = server.Server.State.Data.Jobs.Single().Id;

                // with the job list, SelectCatalog asks before it replaces the unfinished job
                Menu menu = Jobs.Load(settings);
                // Every box is answered Yes, and the returned texts must hold exactly one entry,
                // the question about the unfinished job.
                string asked = Ui.Answering(() => Upload(settings, server, Catalog("catalog2.xml"), true, null, menu), "Yes").Single();
                Assert.Contains(Globals.RessourceHandler.GetMessage("unfinishedJob"), asked);

                // The cancellation shows both in the client's job list and as the last entry of
                // the older job's server history, while the new job waits for the seller's commit.
                Assert.Equal("canceled-by-seller", Jobs.Find(settings, older).m_origStatus);
                Assert.Equal("canceled-by-seller", server.Server.State.Data.Jobs.Single(j => j.Id == older).History.Last().Status);
                Assert.Equal("waiting-for-seller-commit", server.Server.State.Data.Jobs.Last().Status);
            }
        }
    }
}
