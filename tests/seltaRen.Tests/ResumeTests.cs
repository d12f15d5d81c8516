/*
 * Tests that a broken catalog upload resumes by sending only the missing parts. LargeCatalog
 * copies the sample catalog's first article 1500 times, each with its own id and random text, so
 * the upload needs several parts. The test stops the server once the first part arrives, restarts
 * it, and drives ResumeTransaction forward. It then checks that every part number arrived once in
 * total, that the job holds all articles, and that no open transaction is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using CatalogServer;
using Xunit;

namespace seltaRen.Tests
{
    public class ResumeTests
    {
        /// <summary>A valid catalog of many articles with random long texts, several upload parts big.</summary>
        private static string LargeCatalog()
        {
            string small = File.ReadAllText(CatalogJobTests.Catalog("catalog.xml"));
            // Finds the first ARTICLE element in the sample; it serves as the template for every
            // generated article.
            int start = small.IndexOf("<ARTICLE "), end = small.IndexOf("</ARTICLE>") + "</ARTICLE>".Length;
            string article = small.Substring(start, end - start);
            // Seed 7 makes the generated texts identical on every run.
            Random random = new Random(7);
            StringBuilder articles = new StringBuilder();
            for (int i = 0; i < 1500; i++)
            {
                // 80 random bytes become a 108-character Base64 text that replaces the
                // description.
                byte[] noise = new byte[80];
                random.NextBytes(noise);
                articles.Append(article.Replace("A-100", "L-" + i).Replace("Schraube M4 verzinkt", Convert.ToBase64String(noise))).Append("\n");
            }
            string path = CatalogJobTests.Catalog("catalog.xml").Replace("catalog.xml", "large.xml");
            // Adding 15, the length of "<T_NEW_CATALOG>", keeps the header up to and including
            // that tag; the articles and the closing tags follow.
            File.WriteAllText(path, small.Substring(0, small.IndexOf("<T_NEW_CATALOG>") + 15) + articles + "</T_NEW_CATALOG></BMECAT>");
            return path;
        }

        [Fact]
        public void ABrokenUploadResumesWithTheMissingPartsOnly()
        {
            using (TestServer server = new TestServer())
            {
                Settings settings = Session.LoggedIn(server, "seller1", "seller-pass1");
                settings.m_selectedPartner = Session.Partner(settings, "Buyer AG");
                List<int> received = new List<int>();
                // Records each part number; stopping the server on the first one makes every later
                // part fail.
                server.Server.PartReceived += (t, part) =>
                {
                    received.Add(part);
                    if (received.Count == 1)
                        server.Server.Stop();
                };

                // the connection breaks after the first part
                CatalogJobTests.Upload(settings, server, LargeCatalog(), true,
                    () => { UploadCatalog upload = Ui.Form<UploadCatalog>(); return upload != null && !Session.Field<System.Threading.Thread>(upload, "m_tUpload").IsAlive; });
                Transaction open = server.Server.State.Data.Transactions.Single();
                Assert.True(open.Parts >= 3);
                server.Server.Start(server.Prefix);

                Assert.Null(Login.getOpenTransactions(settings));
                ResumeTransaction resume = new ResumeTransaction(null, settings, null);
                Ui.Drive(() => resume.ShowDialog(), 60,
                    () => { Ui.Click(resume, "bForward"); return true; },
                    () => server.Server.State.Data.Jobs.Count == 1);

                // Parts 1 to n, each counted once across both runs, means the resume sent none
                // again that had already arrived.
                Assert.Equal(Enumerable.Range(1, open.Parts), received.OrderBy(p => p));
                Assert.Equal(1500, server.Server.State.Data.Jobs.Single().New);
                Assert.Empty(settings.m_openTransaction);
            }
        }
    }
}
