/*
 * Runs an unattended upload in a separate program process, with every input given on the command
 * line. A local SMTP sink on port 25 collects the log mail. The test checks the created job and
 * the renaming of the catalog to ".done". It also checks the mail's subject, recipient and text,
 * and that the password appears only masked.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace seltaRen.Tests
{
    public class UnattendedTests
    {
        [Fact]
        public void ACommandLineUploadMailsItsLogRenamesTheCatalogAndEnds()
        {
            // The program mails through mailhub.example, so that name must resolve to loopback for
            // the sink to receive the mail.
            Assert.True(Dns.GetHostAddresses("mailhub.example").Any(IPAddress.IsLoopback), "mailhub.example must point at this machine (/etc/hosts, see .ci/run)");
            string mail = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
            SmtpSink.SmtpSink sink = new SmtpSink.SmtpSink(mail, 25);
            sink.Start();
            try
            {
                using (TestServer server = new TestServer())
                {
                    string catalog = CatalogJobTests.Catalog("catalog.xml");
                    Process program = ProgramProcess.Start(server, "de",
                        "username=seller1 password=seller-pass1 \"profile=Buyer AG\" catalogpath=" + catalog + " logemail=ops@example.com renamedone");
                    // Waits at most 120000 ms, two minutes, for the program to end by itself.
                    Assert.True(program.WaitForExit(120000), "the unattended run did not end");

                    // The sample catalog holds three articles, all of which are expected as new.
                    Assert.Equal(3, server.Server.State.Data.Jobs.Single().New);
                    Assert.True(File.Exists(catalog + ".done"));
                    Assert.False(File.Exists(catalog));
                    string message = File.ReadAllText(Directory.GetFiles(mail).Single());
                    Assert.Contains("Subject: Unattended Catman Import -  SUCCESS", message);
                    Assert.Contains("RCPT TO:<ops@example.com>", message);
                    Assert.Contains("catalog uploaded successfully", message);
                    // The logged command line must show the password as asterisks only.
                    Assert.Contains("password ==> ********", message);
                    Assert.DoesNotContain("seller-pass1", message);
                }
            }
            finally
            {
                sink.Stop();
            }
        }
    }
}
