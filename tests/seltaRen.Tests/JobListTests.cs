/*
 * Tests of the job list window for a seller who has logged in to the in-process server and
 * uploaded one catalog for each of two partners. Each test opens the Menu through Ui.Drive, whose
 * steps run from a timer while ShowDialog blocks. Most steps first wait for Jobs.Loaded, which
 * reads the shown timestamp that the steps reset after each filter change or refresh. As a result,
 * every step waits at least a second after the one before it. The rows are captured as text while
 * the window is open and are checked after Drive returns.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace seltaRen.Tests
{
    public class JobListTests
    {
        /// <summary>
        /// Turns each list item into an array of its subitem texts, keeping the item order and the
        /// column order, so whole lists can be compared with Assert.Equal.
        /// </summary>
        private static string[][] Rows(Menu menu)
        {
            return Ui.Control<ListView>(menu, "liJobView").Items.Cast<ListViewItem>()
                .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();
        }

        /// <summary>seller1 logged in, after an upload for each of the two partners.</summary>
        private static Settings SellerWithAJobForEachPartner(TestServer server)
        {
            // Starts from a real login, so the partner list and session come from the server.
            Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
            foreach (string partner in new[] { "Buyer AG", "Second Buyer KG" })
            {
                // Upload receives only settings and server, so the partner set here is the one the
                // next job is created for.
                settings.m_selectedPartner = Session.Partner(settings, partner);
                CatalogJobTests.Upload(settings, server, CatalogJobTests.Catalog("catalog.xml"));
            }
            return settings;
        }

        [Fact]
        public void TheMenuListsOpenAndFinishedJobsWithPartnerAndLocalizedStatus()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = SellerWithAJobForEachPartner(server);
                // The later check on the finished row shows that the server's last job belongs to
                // Second Buyer KG, the second upload.
                string aborted = server.Server.State.Data.Jobs.Last().Id;
                // Act returns null when the abort succeeds; afterwards one job is open and one is
                // finished.
                Assert.Null(EditJobTests.Act(settings, Jobs.Find(settings, aborted), "rbAbort", ""));

                Menu menu = new Menu(null, settings);
                string[][] open = null, finished = null;
                DateTime shown = DateTime.MaxValue;
                // The closure reads shown each time it is called, so a step that resets shown
                // makes the next step wait for a fresh load.
                Func<bool> loaded = () => Jobs.Loaded(menu, shown);
                Ui.Drive(() => menu.ShowDialog(), 60,
                    () => { shown = DateTime.Now; return true; },
                    () =>
                    {
                        if (!loaded()) return false;
                        open = Rows(menu);
                        // Switches the job filter; the rows read in the next step hold only the
                        // aborted job, which is the finished list.
                        Ui.Control<ComboBox>(menu, "cbJobs").SelectedIndex = 1;
                        shown = DateTime.Now;
                        return true;
                    },
                    () =>
                    {
                        if (!loaded()) return false;
                        finished = Rows(menu);
                        // one open job among them
                        Assert.True(settings.m_openJobExistent);
                        // the last partner chosen, then its list shortened by a profile the
                        // server no longer has
                        Ui.Control<ComboBox>(menu, "cbSellerBuyer").SelectedIndex = 2;
                        shown = DateTime.Now;
                        return true;
                    },
                    () =>
                    {
                        if (!loaded()) return false;
                        // Changes the server state directly; the menu sees the change only after
                        // the refresh below.
                        server.Server.State.Profiles.RemoveAll(p => p.ArticleChangeProfile == "4711");
                        // Ui.Click posts the click with BeginInvoke, so the refresh runs after
                        // this tick returns and the next step waits for it to load.
                        Ui.Click(menu, "pbRefresh");
                        shown = DateTime.Now;
                        return true;
                    },
                    () =>
                    {
                        if (!loaded()) return false;
                        ComboBox partners = Ui.Control<ComboBox>(menu, "cbSellerBuyer");
                        // Two entries remain, the no-selection entry and one partner, and the
                        // selection falls back to index 0.
                        Assert.Equal(new[] { 2, 0 }, new[] { partners.Items.Count, partners.SelectedIndex });
                        // The job filter still shows finished jobs, so item 0 is the aborted job;
                        // the last step checks this through EditJob's job field.
                        ListViewItem item = Ui.Control<ListView>(menu, "liJobView").Items[0];
                        item.Selected = true;
                        Assert.True(Ui.Control<Button>(menu, "pbEditJob").Enabled, "a selected job can't be edited");
                        item.Selected = false;
                        Assert.False(Ui.Control<Button>(menu, "bHistory").Enabled || Ui.Control<Button>(menu, "pbEditJob").Enabled, "with no job selected a job can be edited");
                        item.Selected = true;
                        Ui.Click(menu, "pbEditJob");
                        return true;
                    },
                    () => Ui.Form<EditJob>() != null && Session.Field<Job>(Ui.Form<EditJob>(), "job").m_id == aborted);

                // columns: date, partner, mode, status, job id
                string[] row = Assert.Single(open);
                Assert.Equal("Buyer AG", row[1]);
                // The expected text comes from the resource handler, so the check holds in
                // whatever language is loaded.
                Assert.Equal(Globals.RessourceHandler.GetMessage("waitingForSellerCommit"), row[3]);
                row = Assert.Single(finished);
                Assert.Equal(new[] { "Second Buyer KG", Globals.RessourceHandler.GetMessage("sellerCanceled"), aborted }, new[] { row[1], row[3], row[4] });
            }
        }

        [Fact]
        public void TheAutomaticRefreshReloadsTheSameJobsInTheChosenLanguage()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = SellerWithAJobForEachPartner(server);
                // English chosen, as Startup sets it
                settings.m_language = "en";
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en", true);
                string noSelection = "[" + Globals.RessourceHandler.GetString("iNoSelection") + "]";
                string refresh = Globals.RessourceHandler.GetString("Menu_pbRefresh");

                Menu menu = new Menu(null, settings);
                // Reflection gives read and write access to the menu's private countdown, which
                // the steps use to bring the timed reload forward.
                FieldInfo countDown = typeof(Menu).GetField("m_timerCountDown", BindingFlags.NonPublic | BindingFlags.Instance);
                string[][] before = null, after = null;
                string countDownText = null;
                DateTime shown = DateTime.MaxValue;
                Ui.Drive(() => menu.ShowDialog(), 60,
                    () => { shown = DateTime.Now; return true; },
                    () =>
                    {
                        if (!Jobs.Loaded(menu, shown)) return false;
                        before = Rows(menu);
                        // the countdown two ticks before the timed reload
                        countDown.SetValue(menu, 2);
                        Ui.Control<CheckBox>(menu, "cbDisableUpdate").Checked = true;
                        return true;
                    },
                    () => (int)countDown.GetValue(menu) > 2 && Jobs.Loaded(menu),
                    () =>
                    {
                        // Waits until the countdown has moved off 60, so that the button text read
                        // next carries a running count.
                        if ((int)countDown.GetValue(menu) == 60) return false;
                        after = Rows(menu);
                        countDownText = Ui.Control<Button>(menu, "pbRefresh").Text;
                        Assert.Equal(noSelection, Ui.Control<ComboBox>(menu, "cbStatus").Items[0]);
                        Assert.Equal(noSelection, Ui.Control<ComboBox>(menu, "cbSellerBuyer").Items[0]);
                        return true;
                    });

                Assert.Equal(2, before.Length);
                // The timed reload gives the same two open jobs in the same order and with the
                // same texts.
                Assert.Equal(before, after);
                // The refresh button shows its label followed by the remaining count in
                // parentheses.
                Assert.StartsWith(refresh + "(", countDownText);
            }
        }
    }
}
