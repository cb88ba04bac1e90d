/*
 * Runs mail sessions against scripted POP3 and SMTP servers on loopback ports. Each test then
 * checks the exchanged commands, the delivered recipients, the deleted messages, the phase
 * recorded in the registry and the event log. The constructor turns Activity reporting on, because
 * Phase reads what Activity writes under HKEY_LOCAL_MACHINE.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Alvono.Obretix;
using Microsoft.Win32;
using Xunit;

namespace Obretix.Tests
{
    public class MailTransferTests
    {
        public MailTransferTests()
        {
            TestHost.Init();
            Activity.Disabled = false;
        }

        /// <summary>
        /// The POP3 login is always user/secret; Pop3Script can be given another password to refuse
        /// it.
        /// </summary>
        private static MailBox NewMailBox(int port, IMailRouter router)
        {
            MailBox mailbox = new MailBox("Test box", "127.0.0.1", port, false, "user", "secret");
            mailbox.Router = router;
            return mailbox;
        }

        private static string Phase(MailBox mailbox)
        {
            // Reads the phase text stored under the mailbox's activity key, such as "idle;
            // completed successfully".
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Activity.ActivityKeyPath(mailbox.Id)))
                return (string)key.GetValue("StateDescription");
        }

        internal static string[] EventLogMessages()
        {
            // Entries holds the whole Application log, not only this source's entries, so the
            // assertions search for distinctive text.
            using (EventLog log = new EventLog("Application", ".", Service.ApplicationCode))
                return log.Entries.Cast<EventLogEntry>().Select(entry => entry.EntryType + ": " + entry.Message).ToArray();
        }

        /// <summary>
        /// A first byte of 0xEF would start a UTF-8 byte-order mark. Every LF must follow a CR.
        /// </summary>
        private static void AssertCrLfWithoutByteOrderMark(byte[] raw)
        {
            Assert.NotEmpty(raw);
            Assert.NotEqual(0xEF, raw[0]);
            for (int i = 0; i < raw.Length; i++)
                if (raw[i] == '\n')
                    Assert.Equal((byte)'\r', raw[i - 1]);
        }

        [Fact]
        public void Session_DeliversToTheStaticAccountAndDeletesTheMessage()
        {
            var pop3 = new Pop3Script();
            // The last body line starts with a dot and has no line end. The delivered data must
            // keep it and end it with CRLF.
            pop3.Messages.Add("From: \"Jane Roe\" <jane@example.com>\r\nTo: bob@example.org\r\nSubject: Hello\r\n\r\nBody line\r\n.signature");
            var smtp = new SmtpScript();
            using (var pop3Server = new ScriptServer("+OK ready", pop3.Reply))
            using (var smtpServer = new ScriptServer("220 ready", smtp.Reply))
            {
                // Giving the account a login makes the session authenticate, which shows up as
                // AUTH CRAM-MD5.
                var account = new MailAccount("Office", "127.0.0.1", smtpServer.Port, false, "office@example.net") { Login = "sender", Password = "smtp-secret" };
                MailBox mailbox = NewMailBox(pop3Server.Port, new MailBoxRouter(account));

                new Session(mailbox).Execute();

                // MailBoxRouter delivers to the account's own address, not to the message's To.
                Assert.Equal(new[] { "office@example.net" }, smtp.Recipients);
                Assert.StartsWith("Received: from ", smtp.Data[0]);
                Assert.Contains("with " + Service.VersionCode + " for office@example.net;", smtp.Data[0]);
                Assert.EndsWith("Subject: Hello\r\n\r\nBody line\r\n.signature\r\n", smtp.Data[0]);
                Assert.Contains("AUTH CRAM-MD5", smtpServer.Lines);
                Assert.Contains("MAIL FROM: jane@example.com", smtpServer.Lines);
                // The session logs in, lists with STAT and UIDL, retrieves and deletes the one
                // message, checks STAT again and quits.
                Assert.Equal(new[] { "USER user", "PASS secret", "STAT", "UIDL", "RETR 1", "DELE 1", "STAT", "QUIT" }, pop3Server.Lines);
                Assert.Equal(pop3.Messages, pop3.Deleted);
                AssertCrLfWithoutByteOrderMark(pop3Server.Raw);
                AssertCrLfWithoutByteOrderMark(smtpServer.Raw);
                Assert.Equal("idle; completed successfully", Phase(mailbox));
                Assert.Contains(EventLogMessages(), text => text.StartsWith("SuccessAudit: Report for message 1 of 1 from Test box."));
            }
        }

        [Fact]
        public void Session_RoutesByTemplateAndRetriesOnlyTheFailedAddress()
        {
            var pop3 = new Pop3Script();
            // Only the first message has corp.example recipients. The template matches
            // corp.example alone, so carl at other.example is not a template recipient.
            pop3.Messages.Add("From: jane@example.com\r\nTo: Ann <ann@corp.example>, bob@corp.example\r\nCc: carl@other.example\r\n\r\nFor the team");
            pop3.Messages.Add("From: jane@example.com\r\nTo: carl@other.example\r\n\r\nNot for us");
            var smtp = new SmtpScript();
            smtp.RejectRcpt = to => to == "bob@corp.example";
            using (var pop3Server = new ScriptServer("+OK ready", pop3.Reply))
            using (var smtpServer = new ScriptServer("220 ready", smtp.Reply))
            {
                var template = new MailAccount("Corp", "127.0.0.1", smtpServer.Port, false, "*@corp.example") { Login = "sender", Password = "smtp-secret" };
                var undeliverable = new MailAccount("Postmaster", "127.0.0.1", smtpServer.Port, false, "postmaster@corp.example");
                MailBox mailbox = NewMailBox(pop3Server.Port, new TemplateRouter(template, undeliverable));

                new Session(mailbox).Execute();

                // Sorted, because the order in which recipients are sent is not asserted.
                Assert.Equal(new[] { "ann@corp.example", "postmaster@corp.example" }, smtp.Recipients.OrderBy(to => to));
                // The first message keeps bob's failed delivery, so only the second is deleted
                // from the mailbox.
                Assert.Equal(new[] { pop3.Messages[1] }, pop3.Deleted);
                Assert.Contains(EventLogMessages(), text => text.StartsWith("FailureAudit: Report for message 1 of 2") && text.Contains("ann@corp.example:\nSuccessfully delivered"));

                // On the second run the server accepts bob. Only bob is sent again, ann is
                // reported as already delivered, and the first message is then deleted.
                smtp.RejectRcpt = to => false;
                smtp.Recipients.Clear();
                new Session(mailbox).Execute();

                Assert.Equal(new[] { "bob@corp.example" }, smtp.Recipients);
                Assert.Equal(pop3.Messages[0], pop3.Deleted[1]);
                Assert.Contains(EventLogMessages(), text => text.Contains("ann@corp.example:\nAlready delivered. Skipping."));
            }
        }

        [Fact]
        public void Session_ReportsARejectedLoginAndTransfersNothing()
        {
            // The script expects the password "other", so "PASS secret" is refused. The SMTP
            // account on port 1 is never reached.
            var pop3 = new Pop3Script { Password = "other" };
            pop3.Messages.Add("From: jane@example.com\r\n\r\nKept");
            using (var pop3Server = new ScriptServer("+OK ready", pop3.Reply))
            {
                var account = new MailAccount("Office", "127.0.0.1", 1, false, "office@example.net");
                MailBox mailbox = NewMailBox(pop3Server.Port, new MailBoxRouter(account));

                new Session(mailbox).Execute();

                Assert.Equal(new[] { "USER user", "PASS secret" }, pop3Server.Lines.Take(2));
                Assert.DoesNotContain("RETR 1", pop3Server.Lines);
                Assert.Empty(pop3.Deleted);
                Assert.Equal("idle; failed with Can not connect to Test box.", Phase(mailbox));
                // Waits up to 5000 ms for the server to see the session's connection closed after
                // the failure.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => pop3Server.Connections == 0, 5000), "the failed session keeps its connection");
                Assert.Contains(EventLogMessages(), text => text.StartsWith("Error: Can not connect to Test box.") && text.Contains("-ERR invalid login"));
            }
        }

        [Fact]
        public void Session_RemovesTheTemporaryFileOfAMessageItCouldNotTransfer()
        {
            var pop3 = new Pop3Script();
            pop3.Messages.Add("From: jane@example.com\r\n\r\nKept");
            bool retrieve = false;
            // RETR answers "-ERR busy" until retrieve is set, so the first session cannot download
            // the message.
            using (var pop3Server = new ScriptServer("+OK ready", line => line.StartsWith("RETR") && !retrieve ? "-ERR busy" : pop3.Reply(line)))
            {
                var account = new MailAccount("Office", "127.0.0.1", 1, false, "office@example.net");
                MailBox mailbox = NewMailBox(pop3Server.Port, new MailBoxRouter(account));
                // Files that already exist are excluded, so only temporary files left by these
                // sessions count.
                string[] before = Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp");

                new Session(mailbox).Execute();
                Assert.Equal("idle; failed with Can not download message #1 from Test box.", Phase(mailbox));
                Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Except(before));
                retrieve = true;
                // With no router, the download succeeds but nothing is delivered. The temporary
                // file must still be removed and the message kept on the server.
                new Session(NewMailBox(pop3Server.Port, null)).Execute();
                Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "tmp*.tmp").Except(before));
                Assert.Contains("RETR 1", pop3Server.Lines);
                Assert.Empty(pop3.Deleted);
            }
        }

        [Fact]
        public void Activity_AddsMessageSizesBeyondTwoGigabytes()
        {
            // The two reports of 1,500,000,000 bytes add up to 3,000,000,000, above Int32.MaxValue
            // (2,147,483,647). Comparing with a long shows that the stored Size is a 64-bit value.
            Guid id = Guid.NewGuid();
            Activity.ReportMessage(id, 1500000000L);
            Activity.ReportMessage(id, 1500000000L);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Path.Combine(Activity.ActivityKeyPath(id), "Success")))
                Assert.Equal(3000000000L, key.GetValue("Size"));
        }
    }
}
