/*
 * Tests the language setting. The first test clears the config folders and constructs Settings
 * while a timer answers the language form with English. It then checks the epu.ini written, and
 * that a second Settings reads the language without asking. The second test starts the program as
 * a process in English and looks for English window texts. It then loads the resources under an
 * English UI culture and checks an error text.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using seltaRen;
using Xunit;

namespace seltaRen.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void FirstStartAsksForTheLanguageAndKeepsItInEpuIni()
        {
            // Empties the config and data folders so that Settings sees a first start.
            TestHome.Fresh();
            // A Windows Forms timer ticks on the UI message loop, so it still fires while the
            // language form blocks the constructor. It checks every 200 ms and stops itself once
            // it answers, so it clicks only once.
            Timer answer = new Timer { Interval = 200 };
            answer.Tick += (s, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is LanguageSelectForm);
                if (form == null) return;
                answer.Stop();
                ((RadioButton)form.Controls.Find("rbEnglish", false)[0]).Checked = true;
                ((Button)form.Controls.Find("bOk", false)[0]).PerformClick();
            };
            answer.Start();

            Settings first = new Settings(new string[0]);
            Assert.Equal("en", first.m_language);
            string ini = File.ReadAllText(Path.Combine(TestHome.Config, "catman", "epu.ini"));
            // The ini is expected with "\n" line endings right after the section header.
            Assert.Contains("[Language]\nLanguage=en", ini);
            Assert.Contains("URL=http://upload.example/catman/eprocupload.phtml", ini);

            // a later start reads the language without asking
            Assert.Equal("en", new Settings(new string[0]).m_language);
        }

        [Fact]
        public void WithEnglishChosenTheFormsAndMessagesAreEnglish()
        {
            using (TestServer server = new TestServer())
            using (Process program = ProgramProcess.Start(server, "en", ""))
            {
                try
                {
                    // the login form's own resources and the dialog texts it sets when loaded
                    Assert.True(ProgramProcess.WaitFor("^&Reset password$") && ProgramProcess.Shows("^User identification$"), "the login window is not in English");
                }
                finally
                {
                    program.Kill();
                }
            }
            // The UI culture is saved here and restored in the finally block, so later tests on
            // this thread keep their culture.
            CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en", true);
            try
            {
                Globals.LoadRessources(typeof(Login), "seltaRen.Resources");
                Assert.Equal("Login failed.  The login name or password may not have been given correctly.", Globals.RessourceHandler.GetError("invalidLogin"));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
