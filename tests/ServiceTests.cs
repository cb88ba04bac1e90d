/*
 * Checks that the service, run through start, pause, continue and stop with no license key, never
 * contacts the POP3 server and writes the unlicensed error to the event log. It also checks that a
 * session terminated before its thread starts ends without error.
 */
using System.Threading;
using Alvono.Obretix;
using Xunit;

namespace Obretix.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            TestHost.Init();
        }

        [Fact]
        public void Service_WithoutALicenseReportsItAndTransfersNothing()
        {
            var pop3 = new Pop3Script();
            using (var server = new ScriptServer("+OK ready", pop3.Reply))
            {
                MailBox mailbox = new MailBox("Unlicensed box", "127.0.0.1", server.Port, false, "user", "secret");
                // The mailbox goes only into the in-memory Setup.Current that the service reads;
                // the finally block removes it again so other tests do not see it.
                Setup.Current.MailBoxes.Add(mailbox.Id, mailbox);
                try
                {
                    Service service = new Service();
                    service.Start();
                    // The pauses give the service's worker time to run while started and again
                    // after Continue.
                    Thread.Sleep(500);
                    service.Pause();
                    service.Continue();
                    Thread.Sleep(500);
                    service.Stop();
                }
                finally
                {
                    Setup.Current.MailBoxes.Remove(mailbox.Id);
                }
                // No line reached the server, so no mailbox was polled while unlicensed.
                Assert.Empty(server.Lines);
                Assert.Contains("Error: Unlicensed copy of " + Service.VersionCode + ". Please activate the product", string.Join("\n", MailTransferTests.EventLogMessages()));
            }
        }

        [Fact]
        public void Session_StoppedBeforeItsThreadStartsEndsWithoutError()
        {
            // Terminate is called right after construction, before any session thread has run.
            new Session(new MailBox("Box", "127.0.0.1", 1, false, "user", "secret")).Terminate();
        }
    }
}
