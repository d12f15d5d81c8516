/*
 * Builds Excel workbooks with NPOI and sends them through the seller's verification and upload,
 * checking how spreadsheet catalogs are found, validated and converted to XML. A catalog sheet is
 * two header rows, German captions over the technical paths they map to, followed by one row per
 * article. Workbook writes the given sheets as .xls or .xlsx according to the file name. The tests
 * then either upload through CatalogJobTests.Upload and read the converted catalog the server
 * stores, or call VerificationTests.Verify and check the error rows it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CatalogServer;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace seltaRen.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// The caption row and the path row are read together: the n-th caption belongs to the n-th
        /// technical path, and Article fills values in the same eight positions.
        /// </summary>
        private static readonly string[] German = { "Artikelnummer", "Kurzbeschreibung", "Bestelleinheit", "Preistyp", "Preis", "Währung", "Klassifikationssystem", "eClass" };
        private static readonly string[] Technical =
        {
            "ARTICLE.SUPPLIER_AID", "ARTICLE.ARTICLE_DETAILS.DESCRIPTION_SHORT", "ARTICLE.ARTICLE_ORDER_DETAILS.ORDER_UNIT",
            "ARTICLE.ARTICLE_PRICE_DETAILS.ARTICLE_PRICE:price_type", "ARTICLE.ARTICLE_PRICE_DETAILS.ARTICLE_PRICE.PRICE_AMOUNT",
            "ARTICLE.ARTICLE_PRICE_DETAILS.ARTICLE_PRICE.PRICE_CURRENCY", "ARTICLE.ARTICLE_FEATURES.REFERENCE_FEATURE_SYSTEM_NAME",
            "ARTICLE.ARTICLE_FEATURES.ECLASS"
        };

        private static object[] Article(string aid, string text, string unit, double price)
        {
            // Only id, text, unit and price vary; price type, currency, classification system and
            // class are the same for every article.
            return new object[] { aid, text, unit, "net_list", price, "EUR", "ECLASS-5.1", "27140000" };
        }

        /// <summary>A workbook with the given sheets (.xls or .xlsx by the name), in a lower-case folder.</summary>
        internal static string Workbook(string name, params KeyValuePair<string, object[][]>[] sheets)
        {
            string dir = Path.Combine(Path.GetTempPath(), "workbooks-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // Any name not ending in .xlsx gets the binary .xls format.
            IWorkbook book = name.EndsWith(".xlsx") ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook();
            foreach (KeyValuePair<string, object[][]> sheet in sheets)
            {
                ISheet s = book.CreateSheet(sheet.Key);
                for (int r = 0; r < sheet.Value.Length; r++)
                {
                    IRow row = s.CreateRow(r);
                    for (int c = 0; c < sheet.Value[r].Length; c++)
                    {
                        object v = sheet.Value[r][c];
                        // Doubles become numeric cells and any other non-null value is cast to
                        // string, which throws for other types; null leaves the cell out.
                        if (v is double) row.CreateCell(c).SetCellValue((double)v);
                        else if (v != null) row.CreateCell(c).SetCellValue((string)v);
                    }
                }
            }
            string path = Path.Combine(dir, name);
            // FileMode.Create replaces a file of the same name, though each call writes into a
            // fresh folder.
            using (FileStream fs = new FileStream(path, FileMode.Create))
                book.Write(fs);
            return path;
        }

        private static KeyValuePair<string, object[][]> Sheet(string name, params object[][] rows)
        {
            return new KeyValuePair<string, object[][]>(name, rows);
        }

        private static object[][] Catalog(params object[][] articles)
        {
            // The two header rows come first, so articles start at sheet row 3, counted from one;
            // the verification log then names the second article's row 4.
            return new object[][] { German, Technical }.Concat(articles).ToArray();
        }

        [Fact]
        public void ExcelCatalogsOfBothFormatsAreVerifiedConvertedAndUploaded()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                CatalogJobTests.Upload(settings, server, Workbook("catalog.xlsx", Sheet("Artikel", Catalog(
                    Article("X-1", "Schraube", "C62", 0.12), Article("X-2", "Mutter", "STK", 0.05), Article("X-3", "Kabel", "MTR", 1.8)))));
                JobRecord job = server.Server.State.Data.Jobs.Last();
                Assert.Equal(3, job.New);
                // The stored file name is the converted catalog.xml, not the workbook's name.
                Assert.Equal("catalog.xml", Path.GetFileName(job.FileName));
                // every converted article carries its class
                System.Xml.Linq.XDocument converted = System.Xml.Linq.XDocument.Load(Path.Combine(server.Server.State.Dir("jobs"), job.Id + ".catalog.xml"));
                // SingleOrDefault gives null for an article without the group id, which makes the
                // comparison fail.
                Assert.Equal(new[] { "27140000", "27140000", "27140000" }, converted.Descendants("ARTICLE").Select(a => (string)a.Descendants("REFERENCE_FEATURE_GROUP_ID").SingleOrDefault()));

                // The second upload, an .xls, goes to another partner and must report its two
                // articles as new.
                settings.m_selectedPartner = Session.Partner(settings, "Second Buyer KG");
                CatalogJobTests.Upload(settings, server, Workbook("catalog.xls", Sheet("Artikel", Catalog(
                    Article("Y-1", "Dübel", "C62", 0.08), Article("Y-2", "Haken", "C62", 0.3)))));
                Assert.Equal(2, server.Server.State.Data.Jobs.Last().New);
            }
        }
    

        [Fact]
        public void TheCatalogSheetIsFoundByItsHeadersInAnyColumnOrderAndRowsAreCheckedByColumn()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                bool forward;
                string action;

                // columns in another order than the template, behind a sheet that is no catalog
                int[] order = { 4, 0, 7, 2, 1, 3, 5, 6 };
                // Applied to the header rows and article rows alike, so each header still sits
                // over its values.
                Func<object[], object[]> shuffle = row => order.Select(i => row[i]).ToArray();
                // X-2 has unit KG and X-3 an empty short text, the two rows expected to fail; X-1
                // has no error.
                object[][] rows = Catalog(Article("X-1", "Schraube", "C62", 0.12), Article("X-2", "Mutter", "KG", 0.05), Article("X-3", "", "C62", 1.8))
                    .Select(shuffle).ToArray();
                List<string[]> log = VerificationTests.Verify(settings, Workbook("catalog.xlsx",
                    Sheet("Hinweise", new object[] { "Bitte das Blatt Artikel ausfüllen" }), Sheet("Artikel", rows)), out forward);
                Assert.True(forward);
                // line, supplier article id, column, error, description: the wrong unit in row 4, the empty text in row 5
                Assert.Contains(log, r => r[0] == "4" && r[1] == "X-2" && r[2] == "Bestelleinheit");
                Assert.Contains(log, r => r[0] == "5" && r[1] == "X-3" && r[2] == "Kurzbeschreibung");
                Assert.Equal(2, log.Count);

                // no sheet with the template's headers
                log = VerificationTests.Verify(settings, Workbook("other.xls", Sheet("Daten", new object[] { "Nummer", "Text" }, new object[] { "1", "a" })), out forward, out action);
                Assert.False(forward);
                Assert.Equal(Globals.RessourceHandler.GetError("catalogDefinitionNotFound"), action);
            }
        }

        [Fact]
        public void FeaturesPicturesWithoutTypeAndVariantsReachTheConvertedCatalog()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                // a feature column, a picture column without a type column, and a variant column
                // whose cells hold value;supplement pairs
                object[][] rows = Catalog(Article("X-1", "Schraube", "C62", 0.12), Article("X-2", "Mutter", "STK", 0.05))
                    .Select((row, r) => row.Concat(new[] {
                        new object[] { "Merkmal", "Bild", "Größe" },
                        new object[] { "ARTICLE.ARTICLE_FEATURES.FEATURE.FNAME", "ARTICLE.MIME_INFO.MIME.MIME_SOURCE", "VARIANTS.Groesse.2" },
                        new object[] { "rot", "x1.jpg", "klein;K|groß;G" },
                        new object[] { "blau", "x2.jpg", "mittel;M" } }[r]).ToArray()).ToArray();
                CatalogJobTests.Upload(settings, server, Workbook("catalog.xlsx", Sheet("Artikel", rows)));

                JobRecord job = server.Server.State.Data.Jobs.Last();
                System.Xml.Linq.XElement article = System.Xml.Linq.XDocument.Load(Path.Combine(server.Server.State.Dir("jobs"), job.Id + ".catalog.xml"))
                    .Descendants("ARTICLE").First();
                // The column's caption, not its cell value, must appear as FNAME1, with FORDER 1.
                System.Xml.Linq.XElement feature = article.Descendants("FEATURE").Single(f => f.Element("FNAME1") != null);
                Assert.Equal(new[] { "Merkmal", "1" }, new[] { (string)feature.Element("FNAME1"), (string)feature.Element("FORDER") });
                System.Xml.Linq.XElement mime = article.Descendants("MIME").Single();
                // The MIME type image/jpeg must appear although the sheet has no type column, and
                // the source keeps the file name.
                Assert.Equal(new[] { "image/jpeg", "x1.jpg" }, new[] { (string)mime.Element("MIME_TYPE"), (string)mime.Element("MIME_SOURCE") });
                // klein;K|groß;G must become two variants, each value paired with its supplement.
                Assert.Equal(new[] { "klein K", "groß G" }, article.Descendants("VARIANT")
                    .Select(v => (string)v.Element("FVALUE") + " " + (string)v.Element("SUPPLIER_AID_SUPPLEMENT")));
            }
        }

        [Fact]
        public void ClusterPriceSheetsNeedNumericAmounts()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                // The test needs the chosen partner to allow cluster prices.
                Assert.True(settings.m_selectedPartner.m_clusterPriceEnabled);
                bool forward;
                List<string[]> log = VerificationTests.Verify(settings, Workbook("catalog.xlsx",
                    Sheet("Artikel", Catalog(Article("X-1", "Schraube", "C62", 0.12))),
                    Sheet("Staffelpreise",
                        new object[] { "Cluster", "Menge", "Preis" },
                        new object[] { "CLUSTER_PRICE.CLUSTER", "CLUSTER_PRICE.PRICE_QUANTITY", "CLUSTER_PRICE.PRICE_AMOUNT" },
                        new object[] { "A", 10.0, 0.11 },
                        new object[] { "B", 100.0, "billig" })), out forward);
                // The non-numeric amount is logged as an error while verification can still go
                // forward.
                Assert.True(forward);
                string[] error = log.Single();
                // The line is counted from one with both header rows included, so the faulty price
                // row is 4 and the column named is the caption Preis.
                Assert.Equal("4", error[0]);
                Assert.Equal("Preis", error[2]);
            }
        }
    }
}
