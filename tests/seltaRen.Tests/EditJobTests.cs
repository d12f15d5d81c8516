/*
 * Drives the EditJob form to accept, refuse or abort catalog jobs as seller or buyer, and checks
 * the status and history the test server records. Act is the shared helper, also used by
 * ChangeLogTests: it picks a radio button, fills the reason, presses Forward and returns the text
 * of an error box, or null when the form closed without one. The last test points the session's
 * upload URL at a local HttpListener that sends one encrypted log-download reply, and checks that
 * a log part numbered out of order stops the download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using CatalogServer;
using Xunit;

namespace seltaRen.Tests
{
    public class EditJobTests
    {
        /// <summary>Chooses an action in EditJob and carries it out with its Forward button.</summary>
        internal static string Act(Settings settings, Job job, string choice, string reason)
        {
            // Stays null unless an error box is seen, so null tells the caller that the action
            // went through.
            string shownError = null;
            EditJob edit = new EditJob(null, settings, job, null);
            Ui.Drive(() => edit.ShowDialog(), 30,
                () =>
                {
                    Ui.Control<RadioButton>(edit, choice).Checked = true;
                    Ui.Control<TextBox>(edit, "tbReason").Text = reason;
                    Ui.Click(edit, "bForward");
                    return true;
                },
                () =>
                {
                    // A closed form means the action finished without an error box.
                    if (!edit.Visible) return true;
                    // The error box is recognised by its title, the resource handler's
                    // MessageBox_Error text.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Text == Globals.RessourceHandler.GetString("MessageBox_Error"));
                    if (box == null) return false;
                    shownError = Ui.MessageText(box);
                    return true;
                });
            return shownError;
        }

        [Fact]
        public void SellerAcceptsThenBuyerRefusesWithAReason()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller = Session.LoggedIn(server, "seller1", "seller-pass1");
                seller.m_selectedPartner = Session.Partner(seller, "Buyer AG");
                CatalogJobTests.Upload(seller, server, CatalogJobTests.Catalog("catalog.xml"));
                JobRecord record = server.Server.State.Data.Jobs.Single();

                Job job = Jobs.Find(seller, record.Id);
                // The seller's accept moves the job on to the buyer.
                Assert.Null(Act(seller, job, "rbAccept", ""));
                Assert.Equal("waiting-for-buyer-commit", record.Status);

                Settings buyer = Session.LoggedIn(server, "buyer1", "buyer-pass1");
                Job seen = Jobs.Find(buyer, record.Id);
                Assert.Equal("Seller GmbH", seen.m_seller);
                Assert.Null(Act(buyer, seen, "rbRefuse", "Preise zu hoch"));
                Assert.Equal("buyer-rejected", record.Status);
                // The reason is kept as a buyerFeedback history entry whose user field is the user
                // name, a colon, a space and the reason.
                Assert.Contains(record.History, h => h.Status == "buyerFeedback" && h.User == "buyer1: Preise zu hoch");
            }
        }

        [Fact]
        public void AnActionTheServerRefusesIsShown()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller = Session.LoggedIn(server, "seller1", "seller-pass1");
                seller.m_selectedPartner = Session.Partner(seller, "Buyer AG");
                CatalogJobTests.Upload(seller, server, CatalogJobTests.Catalog("catalog.xml"));
                Job job = Jobs.Find(seller, server.Server.State.Data.Jobs.Single().Id);
                Assert.Null(Act(seller, job, "rbAbort", "falscher Katalog"));
                Assert.Equal("canceled-by-seller", server.Server.State.Data.Jobs.Single().Status);

                // the job shown before the abort still offers accepting it
                string error = Act(seller, job, "rbAccept", "");
                Assert.NotNull(error);
                Assert.Contains(Globals.RessourceHandler.GetError("unknownActionMode"), error);
            }
        }

        [Fact]
        public void LogPartsOutOfOrderStopTheDownloadWithFilePartsOrderError()
        {
            using (TestServer server = new TestServer())
            {
                Settings seller = Session.LoggedIn(server, "seller1", "seller-pass1");
                // a server whose packlogs reply numbers the error log's first part 2
                byte[] reply = Encoding.ASCII.GetBytes("<LOG_DOWNLOAD><LOG_SIZE>10</LOG_SIZE><LOG><LOG_PART>2</LOG_PART><LOG_FILE_PART>7.log.2.gz</LOG_FILE_PART></LOG></LOG_DOWNLOAD>");
                byte[] crypted;
                // The reply is encrypted with DES in CBC mode with zero padding under the
                // session's m_cryptKey and m_cryptIV.
                using (DESCryptoServiceProvider des = new DESCryptoServiceProvider { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros })
                    crypted = des.CreateEncryptor(seller.m_cryptKey, seller.m_cryptIV).TransformFinalBlock(reply, 0, reply.Length);
                string prefix = TestServer.FreePrefix();
                HttpListener packlogs = new HttpListener();
                packlogs.Prefixes.Add(prefix);
                packlogs.Start();
                // BeginGetContext is called once, so the listener answers one request only.
                packlogs.BeginGetContext(ar =>
                {
                    HttpListenerResponse response = packlogs.EndGetContext(ar).Response;
                    response.AddHeader("X-Crypt-Len", reply.Length.ToString());
                    response.OutputStream.Write(crypted, 0, crypted.Length);
                    response.Close();
                }, null);
                // The upload URL is pointed at the listener, so the download's request goes to it.
                seller.m_uploadURL = prefix + "catman/upload.phtml";

                string log = Path.Combine(seller.m_workFolder, "7.log");
                selriToProgressBar download = new selriToProgressBar(seller, "7.log", "7.chglog", log, log.Replace(".log", ".chglog"), 0, 0, 0, 0);
                // the order error, then the missing change log: the window stays open with them
                // (each box runs on the download's thread and is closed there)
                List<Form> boxes = new List<Form>();
                Func<bool> answer = () =>
                {
                    // Boxes already handled are skipped, so each answer step closes a different
                    // box.
                    Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm" && !boxes.Contains(f));
                    if (box == null) return false;
                    boxes.Add(box);
                    box.BeginInvoke(new Action(box.Close));
                    return true;
                };
                // answer is passed twice, once for each expected box; then the wait lasts until no
                // message box is open.
                Ui.Drive(() => download.ShowDialog(), 30, answer, answer,
                    () => !Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "MessageBoxForm"));
                packlogs.Close();
                // The first box shown must carry the order error.
                Assert.Contains(Globals.RessourceHandler.GetError("filePartsOrderError"), Ui.MessageText(boxes[0]));
                // No log file may be left in the work folder after the stopped download.
                Assert.False(File.Exists(log));
            }
        }
    }
}
