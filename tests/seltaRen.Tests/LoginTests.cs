/*
 * Tests of login and preferences against the in-process server. Some tests run the login steps
 * straight on the Login form through Session.LogIn. Others drive the Login and Prefs windows
 * themselves with Ui.Drive, while Ui.Answering records and closes the message boxes they show.
 * Results are read from Settings and from the files downloaded into the test home. Saved
 * preferences are read back from epu.ini by constructing a new Settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace seltaRen.Tests
{
    public class LoginTests
    {
        [Fact]
        public void SellerLogsInAndGetsPartnersRoleOpenTransfersAndTheTemplateFiles()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                // The role, the partners and the open transfers are all filled in by the login
                // requests made in Session.LogIn.
                Assert.Equal("seller", settings.m_userRole);
                Assert.Equal(new[] { "Buyer AG", "Second Buyer KG" }, settings.m_catalogPartner.Cast<PartnerDefinition>().Select(p => p.m_name));
                PartnerDefinition partner = Session.Partner(settings, "Buyer AG");
                // The partner's unit map from the server translates the unit STK into C62.
                Assert.Equal("C62", partner.m_unitMap["STK"]);
                Assert.Equal(800, partner.m_maxImgSize);
                Assert.Empty(settings.m_openTransaction);
                string data = Path.Combine(TestHome.Data, "catman", "data");
                // The downloaded template must match the server's copy character for character.
                Assert.Equal(File.ReadAllText(Path.Combine(server.Server.State.DataDir, "template_4711.xml")), File.ReadAllText(Path.Combine(data, "template_4711.xml")));
                Assert.True(File.Exists(Path.Combine(data, "eclass_51.csv")));
            }
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithTheTranslatedError()
        {
            using (TestServer server = new TestServer())
            {
                // Only the settings are prepared; the login itself runs inside Answering below.
                Settings settings = Session.Start(server);
                string error = null;
                // The login reports the refusal in a message box, and Answering closes it so that
                // LogIn can return its error.
                List<string> shown = Ui.Answering(() => error = Session.LogIn(settings, "seller1", "wrong-pass"));
                Assert.NotNull(error);
                // Contains is used because MessageText joins all of the box's string fields, so
                // the text may hold more than the error.
                Assert.Contains(shown, t => t.Contains(Globals.RessourceHandler.GetError("invalidLogin")));
            }
        }

        [Fact]
        public void AWrongPasswordInTheLoginWindowIsShownThereAndTheDebugDownloadOpensNothing()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.Start(server);
                // Uses the Login window itself, so that its worker thread and its status label are
                // exercised as well.
                Login login = Session.LoginWindow(settings);
                bool clicked = false;
                // the login's worker thread may change the window only through the window's thread
                Ui.CheckingThreads(() => Ui.Answering(() => Ui.Drive(() => login.ShowDialog(), 60,
                    () =>
                    {
                        // The fields are set from the timer tick, which runs on the window's
                        // thread.
                        Ui.Control<TextBox>(login, "tbUsername").Text = "seller1";
                        Ui.Control<TextBox>(login, "tbPassword").Text = "wrong-pass";
                        Ui.Click(login, "bForward");
                        return true;
                    },
                    () => Ui.Control<Label>(login, "lStatus").Text == Globals.RessourceHandler.GetError("loginError")
                        && Ui.Control<Button>(login, "bForward").Enabled && Ui.Control<TextBox>(login, "tbPassword").Enabled,
                    // the version query fails as well: its error is shown, and no address is
                    // built (clicked here, so that an exception of the click fails the test)
                    () =>
                    {
                        // Any further call returns false, so the download button is clicked at
                        // most once.
                        if (clicked) return false;
                        clicked = true;
                        Ui.Control<Button>(login, "btnDownloadDbg").PerformClick();
                        return true;
                    })));
            }
        }

        [Fact]
        public void ServerErrorsAreTranslatedAndExtendedCodesKeepTheServerText()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                // Builds the request fields by hand so that the server's error reply can be
                // checked without going through a form.
                Hashtable vars = new Hashtable();
                vars["user"] = settings.m_userName;
                vars["magic"] = settings.m_cryptMagic;
                vars["mode"] = "download";
                vars["filename"] = "other.xml";
                // Asks for a file the server does not have, which produces an error reply.
                HttpReply reply = Globals.sendHttpRequest(settings, settings.m_uploadURL, vars, null);
                Assert.False(reply.success);
                Assert.True(reply.translatedError);
                // For this error the translated text is followed by the server's own text, with
                // nothing in between.
                Assert.Equal(Globals.RessourceHandler.GetError("fileSysError") + "no file other.xml", reply.errMsg);

                // A magic different from the one the login returned makes the server refuse the
                // request.
                vars["magic"] = Convert.ToBase64String(new byte[24]);
                vars["mode"] = "jobdata";
                reply = Globals.sendHttpRequest(settings, settings.m_uploadURL, vars, null);
                Assert.False(reply.success);
                // For this error only the translated message is returned, without any server text.
                Assert.Equal(Globals.RessourceHandler.GetError("invalidLogin"), reply.errMsg);
            }
        }

        [Fact]
        public void PreferencesAreKeptInEpuIniAndAPasswordChangeReachesTheServer()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                // A new Form is passed as the owner window; the settings come from a real login.
                Prefs prefs = new Prefs(new Form(), settings);
                List<string> shown = new List<string>();
                // Answering wraps ShowDialog, so message boxes shown while the dialog is open are
                // closed and recorded in shown.
                Ui.Drive(() => shown = Ui.Answering(() => prefs.ShowDialog()), 30,
                    () =>
                    {
                        Ui.Control<CheckBox>(prefs, "cbProxyActive").Checked = true;
                        Ui.Control<TextBox>(prefs, "tbProxyHost").Text = "proxy.local";
                        // A port that is not a number makes Save fail and leaves the dialog open.
                        Ui.Control<TextBox>(prefs, "tbProxyPort").Text = "port";
                        Ui.Click(prefs, "bSave");
                        return true;
                    },
                    () =>
                    {
                        // the port was refused and the dialog is still open
                        if (!prefs.Visible || Ui.Control<TextBox>(prefs, "tbProxyPort").Text != "port") return false;
                        Ui.Control<TextBox>(prefs, "tbProxyPort").Text = "3128";
                        // Changes the language to English and also asks for a password change,
                        // which Save sends to the server.
                        Ui.Control<ComboBox>(prefs, "cbLanguage").SelectedItem = "en";
                        Ui.Control<CheckBox>(prefs, "cbChangePassword").Checked = true;
                        Ui.Control<TextBox>(prefs, "tbNewPassword").Text = "new-pass-123";
                        Ui.Control<TextBox>(prefs, "tbReenterPassword").Text = "new-pass-123";
                        Ui.Click(prefs, "bSave");
                        return true;
                    },
                    () => !prefs.Visible);
                // The port error is the only message box shown during the whole dialog.
                Assert.Contains(Globals.RessourceHandler.GetError("portNumericError"), Assert.Single(shown));

                // A new Settings reads epu.ini again, so these checks see what was written to the
                // file, not the old object in memory.
                Settings next = new Settings(new string[0]);
                Assert.True(next.m_proxyActive);
                Assert.Equal("proxy.local", next.m_proxyHost);
                Assert.Equal(3128, next.m_proxyPort);
                Assert.Equal("en", next.m_language);

                // no language chosen in the list: the rest is saved, the language kept
                prefs = new Prefs(new Form(), next);
                Ui.Drive(() => prefs.ShowDialog(), 30,
                    () =>
                    {
                        // Clearing the selection leaves no language chosen, while the proxy host
                        // is still changed.
                        Ui.Control<ComboBox>(prefs, "cbLanguage").SelectedIndex = -1;
                        Ui.Control<TextBox>(prefs, "tbProxyHost").Text = "proxy2.local";
                        Ui.Click(prefs, "bSave");
                        return true;
                    },
                    () => !prefs.Visible);
                next = new Settings(new string[0]);
                Assert.Equal(new[] { "proxy2.local", "en" }, new[] { next.m_proxyHost, next.m_language });

                settings = new Settings(new string[0]);
                // Reading the file again loses the upload address, so it is set once more.
                settings.m_uploadURL = server.Url;
                // The proxy read from epu.ini is turned off in memory so that the requests reach
                // the test server directly.
                settings.m_proxyActive = false;
                // The old password is now refused, and the error's message box is closed by
                // Answering.
                Assert.NotNull(Ui.Answering(() => Assert.NotNull(Session.LogIn(settings, "seller1", "seller-pass1"))));
                // The new password has reached the server and now logs in.
                Assert.Null(Session.LogIn(settings, "seller1", "new-pass-123"));
            }
        }
    }
}
