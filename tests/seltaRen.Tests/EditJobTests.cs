using System.IO;
using System.Linq;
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
                    if (!edit.Visible) return true;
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
                Assert.Null(Act(seller, job, "rbAccept", ""));
                Assert.Equal("waiting-for-buyer-commit", record.Status);

                Settings buyer = Session.LoggedIn(server, "buyer1", "buyer-pass1");
                Job seen = Jobs.Find(buyer, record.Id);
                Assert.Equal("Seller GmbH", seen.m_seller);
                Assert.Null(Act(buyer, seen, "rbRefuse", "Preise zu hoch"));
                Assert.Equal("buyer-rejected", record.Status);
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
    }
}
