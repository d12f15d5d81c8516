/*
 * Runs catalog verification as the wizard does and checks the result for a faulty catalog. Verify
 * shows SelectCatalog, enters the path and clicks Forward. It waits until VerifyCatalog's verify
 * thread has ended, then reads the log rows, whether Forward is enabled and the action label. The
 * test expects specific errors by line, article id and element, and expects Forward to stay off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace seltaRen.Tests
{
    public class VerificationTests
    {
        /// <summary>Verifies the catalog as SelectCatalog starts it; returns the log rows and whether Forward is on.</summary>
        internal static List<string[]> Verify(Settings settings, string path, out bool forward)
        {
            // Calls the full overload and discards the action text.
            string action;
            return Verify(settings, path, out forward, out action);
        }

        internal static List<string[]> Verify(Settings settings, string path, out bool forward, out string action)
        {
            // The UI callbacks fill these locals, which are copied into the out parameters after
            // Drive returns, because C# lambdas cannot use out parameters.
            List<string[]> rows = null;
            bool canGoOn = false;
            string text = null;
            SelectCatalog page = new SelectCatalog(null, settings, null);
            Ui.Drive(() => page.ShowDialog(), 60,
                () =>
                {
                    Ui.Control<TextBox>(page, "tbPath").Text = path;
                    Ui.Click(page, "bForward");
                    return true;
                },
                () =>
                {
                    VerifyCatalog verify = Ui.Form<VerifyCatalog>();
                    // Reads nothing until the verify thread has ended, so the log is complete.
                    if (verify == null || Session.Field<System.Threading.Thread>(verify, "m_tVerify").IsAlive) return false;
                    // Each row becomes the item's texts in column order; the first sub-item is the
                    // item's own text, the line number.
                    rows = Ui.Control<ListView>(verify, "lvProtokoll").Items.Cast<ListViewItem>()
                        .Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToList();
                    canGoOn = Ui.Control<Button>(verify, "bForward").Enabled;
                    text = Ui.Control<Label>(verify, "lAction").Text;
                    return true;
                });
            forward = canGoOn;
            action = text;
            return rows;
        }

        [Fact]
        public void BmecatRulesRejectUnitsOutsideTheMapMissingFieldsUnknownClassesAndRepeatedIds()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                bool forward;
                List<string[]> rows = Verify(settings, CatalogJobTests.Catalog("catalog_errors.xml"), out forward);

                // With errors in the log, Forward has to stay disabled.
                Assert.False(forward);
                // columns: line, supplier article id, element, error, description
                Assert.Contains(rows, r => r[0] == "12" && r[1] == "E-1" && r[2] == "ORDER_UNIT");
                Assert.Contains(rows, r => r[0] == "21" && r[1] == "E-2" && r[2] == "ARTICLE");
                Assert.Contains(rows, r => r[0] == "25" && r[1] == "E-3" && r[2] == "REFERENCE_FEATURE_GROUP_ID");
                Assert.Contains(rows, r => r[0] == "30" && r[1] == "E-1" && r[2] == "SUPPLIER_AID");
                // C62 and the mapped unit STK of the other rows are accepted
                Assert.DoesNotContain(rows, r => r[2] == "ORDER_UNIT" && r[1] != "E-1");
            }
        }
    }
}
