/*
 * Walks the program's pages the way a user does. Each test keeps the first instance of a page,
 * goes back from the page that follows it, and checks that the earlier page takes input again. It
 * then checks that going forward opens a new instance. The last test instead starts the program as
 * a process of its own and clicks its windows on the X display.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace seltaRen.Tests
{
    /// <summary>
    /// The pages are nested ShowDialog calls; going back, logging out and the job view show an
    /// earlier page again, which must then take input.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// WinForms disables the windows beneath a modal dialog, so a page that is visible but
        /// still disabled means a nested dialog has not ended.
        /// </summary>
        private static void AssertTakesInput(Form page)
        {
            Assert.True(page.Visible && page.Enabled, page.Name + " is shown but takes no input");
        }

        [Fact]
        public void LogoutShowsALoginThatLogsInAgain()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.Start(server);
                Login login = Session.LoginWindow(settings);
                Menu first = null;
                DateTime shown = DateTime.MaxValue;
                // The same step is used for the first login and the one after logout, and each
                // time it checks that the window takes input.
                Func<bool> logIn = () =>
                {
                    AssertTakesInput(login);
                    Ui.Control<TextBox>(login, "tbUsername").Text = "seller1";
                    Ui.Control<TextBox>(login, "tbPassword").Text = "seller-pass1";
                    Ui.Click(login, "bForward");
                    return true;
                };
                Ui.Drive(() => login.ShowDialog(), 60,
                    logIn,
                    // as Jobs.Load: a second after the job list shows, when it has loaded
                    () => { first = Ui.Form<Menu>(); shown = DateTime.Now; return first != null; },
                    () => Jobs.Loaded(first, shown),
                    () => { Ui.Click(first, "bLogout"); return true; },
                    () => login.Visible,
                    logIn,
                    () => Ui.Form<Menu>() != null && Ui.Form<Menu>() != first && Jobs.Loaded(Ui.Form<Menu>()));
            }
        }

        [Fact]
        public void BackOnSelectCatalogShowsThePartnerPageThatGoesForwardAgain()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                SelectPartner partner = new SelectPartner(null, settings, null);
                SelectCatalog first = null;
                Func<bool> forward = () =>
                {
                    AssertTakesInput(partner);
                    // Picks the first partner so that forward has a selection to act on.
                    Ui.Control<ListBox>(partner, "lbPartner").SelectedIndex = 0;
                    Ui.Click(partner, "bForward");
                    return true;
                };
                Ui.Drive(() => partner.ShowDialog(), 30,
                    forward,
                    () => (first = Ui.Form<SelectCatalog>()) != null,
                    () => { Ui.Click(first, "bBack"); return true; },
                    () => partner.Visible,
                    forward,
                    () => Ui.Form<SelectCatalog>() != null && Ui.Form<SelectCatalog>() != first);
            }
        }

        [Fact]
        public void TheJobViewAfterAnUploadShowsTheMenuWithTheNewJob()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                string catalog = CatalogJobTests.Catalog("catalog.xml");
                Menu menu = new Menu(null, settings);
                DateTime shown = DateTime.MaxValue;
                // Allows 90 seconds because the steps include a whole catalog upload.
                Ui.Drive(() => menu.ShowDialog(), 90,
                    () => { shown = DateTime.Now; return true; },
                    () => Jobs.Loaded(menu, shown),
                    () => { Ui.Click(menu, "pbCreateJob"); return true; },
                    () =>
                    {
                        SelectPartner partner = Ui.Form<SelectPartner>();
                        if (partner == null) return false;
                        Ui.Control<ListBox>(partner, "lbPartner").SelectedIndex = 0;
                        Ui.Click(partner, "bForward");
                        return true;
                    },
                    () =>
                    {
                        SelectCatalog page = Ui.Form<SelectCatalog>();
                        if (page == null) return false;
                        Ui.Control<TextBox>(page, "tbPath").Text = catalog;
                        Ui.Click(page, "bForward");
                        return true;
                    },
                    CatalogJobTests.ForwardVerified,
                    () =>
                    {
                        UploadCatalog upload = Ui.Form<UploadCatalog>();
                        // Waits until the upload page shows its new-upload button; until then that
                        // step is not offered.
                        if (upload == null || !Ui.Control<Button>(upload, "pbNewUpload").Visible) return false;
                        Ui.Click(upload, "pbNewUpload");
                        return true;
                    },
                    () => menu.Visible && Jobs.Loaded(menu) && menu.m_jobs.Count == 1,
                    () => { AssertTakesInput(menu); return true; });
            }
        }

        [Fact]
        public void ExitInTheJobListEndsTheProgram()
        {
            // The login data is given on the command line, so the program goes straight to the job
            // list.
            using (TestServer server = new TestServer())
            using (Process program = ProgramProcess.Start(server, "de", "username=seller1 password=seller-pass1"))
            {
                try
                {
                    // The window name is passed to xdotool as a pattern.
                    Assert.True(ProgramProcess.WaitFor("Job View"), "the job list did not show");
                    // Beenden until the exit question shows: while the jobs load, the list takes no clicks
                    for (DateTime end = DateTime.Now.AddSeconds(60); !ProgramProcess.Shows("^Yes$") && DateTime.Now < end; System.Threading.Thread.Sleep(1000))
                        ProgramProcess.Click("^&Beenden$");
                    // The names are anchored patterns, so only a window named exactly Yes is
                    // clicked.
                    ProgramProcess.Click("^Yes$");
                    Assert.True(program.WaitForExit(20000), "the program did not end");
                    // Exit code 0 means the program ended normally after the question was
                    // answered.
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    // Kills the program if it is still running, so a failed test leaves no process
                    // behind on the display.
                    if (!program.HasExited)
                        program.Kill();
                }
            }
        }
    }
}
