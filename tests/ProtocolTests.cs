/*
 * Exercises the SMTP and POP3 client classes against a ScriptServer on the loopback address,
 * answered by SmtpScript or Pop3Script. The tests cover authentication by each offered mechanism,
 * error messages for refused logins, fallback of the MAIL FROM sender, replies whose last line is
 * a bare code, dot-stuffing, and release of a rejected connection. Results are read from
 * server.Lines, the lines the server received in order, or from the script's collected Data.
 */
using System;
using System.IO;
using System.Text;
using Alvono.Mail.Pop3;
using Alvono.Mail.Smtp;
using Alvono.Net;
using Alvono.Obretix;
using Xunit;

namespace Obretix.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// The login "sender" matches SmtpScript's default Login, so only the password decides
        /// whether authentication succeeds; Open runs the greeting and login and the caller must
        /// close the returned protocol.
        /// </summary>
        private static SmtpProtocol OpenSmtp(SmtpScript script, ScriptServer server, string password)
        {
            var account = new MailAccount("Office", "127.0.0.1", server.Port, false, "office@example.net") { Login = "sender", Password = password };
            var smtp = new SmtpProtocol(account, TimeSpan.Zero);
            smtp.Open();
            return smtp;
        }

        /// <summary>
        /// Each row pairs the mechanism the server advertises with the line the client must send
        /// second; the PLAIN row holds the whole credential in one command because SmtpScript
        /// checks PLAIN in a single step.
        /// </summary>
        [Theory]
        [InlineData("CRAM-MD5", "AUTH CRAM-MD5")]
        [InlineData("PLAIN", "AUTH PLAIN AHNlbmRlcgBzbXRwLXNlY3JldA==")]
        [InlineData("LOGIN", "AUTH LOGIN")]
        public void Smtp_AuthenticatesWithTheOfferedMechanism(string mechanism, string command)
        {
            var script = new SmtpScript { Auth = mechanism };
            using (var server = new ScriptServer("220 ready", script.Reply))
            {
                OpenSmtp(script, server, "smtp-secret").Close();
                Assert.Equal(command, server.Lines[1]);
                Assert.Equal("QUIT", server.Lines[server.Lines.Count - 1]);
            }
        }

        [Fact]
        public void Smtp_RefusesAWrongPasswordOrNoSupportedMechanism()
        {
            var script = new SmtpScript { Auth = "CRAM-MD5" };
            using (var server = new ScriptServer("220 ready", script.Reply))
            {
                // With CRAM-MD5 a wrong password gives a digest that does not match, and the
                // server's 535 reply must appear in the exception text.
                var error = Assert.Throws<ProtocolException>(() => OpenSmtp(script, server, "wrong"));
                Assert.Contains("535 authentication failed", error.Message);
                // Each OpenSmtp opens a new connection to the same server, so this one sees only
                // GSSAPI advertised, a mechanism the client does not offer.
                script.Auth = "GSSAPI";
                error = Assert.Throws<ProtocolException>(() => OpenSmtp(script, server, "smtp-secret"));
                Assert.Contains("did not offer supported authentication mechanism", error.Message);
            }
        }

        [Fact]
        public void Smtp_FallsBackToAnEmptySenderThenToTheRecipient()
        {
            var script = new SmtpScript();
            using (var server = new ScriptServer("220 ready", script.Reply))
            {
                SmtpProtocol smtp = OpenSmtp(script, server, "smtp-secret");
                var data = new MemoryStream(Encoding.ASCII.GetBytes("Subject: x\r\n\r\nbody\r\n"));

                // The first sender is refused and only "<>" is accepted, so the client must retry
                // with an empty sender; the extra header line is written before the message data.
                script.RejectFrom = from => from != "<>";
                smtp.Send("jane@example.com", "office@example.net", new[] { "Received: test" }, data);
                Assert.Equal("Received: test\r\nSubject: x\r\n\r\nbody\r\n", script.Data[0]);

                script.RejectFrom = from => from != "office@example.net";
                // The first Send read the stream to its end, so it is rewound before it is sent
                // again.
                data.Position = 0;
                smtp.Send("jane@example.com", "office@example.net", new string[0], data);
                // The first Send produced two MAIL lines (the sender, then "<>"), so the three of
                // the second Send start at index 2: the sender, "<>", then the account address,
                // which this predicate accepts.
                Assert.Equal(new[] { "MAIL FROM: jane@example.com", "MAIL FROM: <>", "MAIL FROM: office@example.net" },
                    server.Lines.FindAll(line => line.StartsWith("MAIL")).GetRange(2, 3));

                // With every sender refused, all fallbacks fail and Send must throw.
                script.RejectFrom = from => true;
                var error = Assert.Throws<ProtocolException>(() => smtp.Send("jane@example.com", "office@example.net", new string[0], data));
                Assert.Contains("Server rejected MAIL FROM command", error.Message);
            }
        }

        [Fact]
        public void Smtp_ReadsRepliesWhoseLastLineIsABareCode()
        {
            var script = new SmtpScript();
            // Turns each 250 reply into continuation lines followed by a bare "250": "250 queued"
            // becomes "250-queued" and "250". The client must read to the final line and still
            // return the text of the earlier line.
            using (var server = new ScriptServer("220 ready", line =>
            {
                string answer = script.Reply(line);
                return answer != null && answer.StartsWith("250") ? answer.Replace("250 ", "250-") + "\r\n250" : answer;
            }))
            {
                SmtpProtocol smtp = OpenSmtp(script, server, "smtp-secret");
                Assert.Equal("queued", smtp.Send("jane@example.com", "office@example.net", new string[0], new MemoryStream(Encoding.ASCII.GetBytes("body\r\n"))));
                smtp.Close();
                Assert.Equal("body\r\n", script.Data[0]);
            }
        }

        [Fact]
        public void SmtpProtocol_SendsDotStuffedMessagesAndReadsEveryReplyLine()
        {
            var script = new SmtpScript();
            // Captured by the lambda below, so changing it later changes the HELO reply for
            // connections opened after that.
            string helo = "250";
            using (var server = new ScriptServer("220-welcome\r\n220 ready", line => line.StartsWith("HELO") ? helo : script.Reply(line)))
            {
                var smtp = new Alvono.Obretix.Mail.SMTPProtocol("127.0.0.1", server.Port);
                smtp.Login();
                // Lines "." and ".dot" must be dot-stuffed on the wire; SmtpScript removes one
                // leading dot, so the stored data matches the original text.
                smtp.Send(null, "jane@example.com", "office@example.net", null, new MemoryStream(Encoding.ASCII.GetBytes("Subject: x\r\n\r\n.\r\n.dot\r\n")));
                // A body without a final line break must be sent with one added before the end
                // marker.
                smtp.Send(null, "jane@example.com", "office@example.net", null, new MemoryStream(Encoding.ASCII.GetBytes("Subject: y\r\n\r\nno line break")));
                script.RejectRcpt = to => true;
                Assert.Throws<Alvono.Obretix.Mail.SMTPProtocolException>(() => smtp.Send(null, "jane@example.com", "nobody@example.net", null, new MemoryStream()));
                smtp.Logout();
                Assert.EndsWith("\r\n\r\n.\r\n.dot\r\n", script.Data[0]);
                Assert.EndsWith("\r\n\r\nno line break\r\n", script.Data[1]);

                helo = "501 rejected";
                Assert.Throws<Alvono.Obretix.Mail.SMTPProtocolException>(() => new Alvono.Obretix.Mail.SMTPProtocol("127.0.0.1", server.Port).Login());
                // Connections falls to zero only when every server conversation has ended, so this
                // waits up to 5000 ms for the client to close the socket of the rejected login.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => server.Connections == 0, 5000), "the rejected login keeps its connection");
            }
        }

        [Fact]
        public void Pop3_ThrowsOnANegativeLoginAnswer()
        {
            var script = new Pop3Script();
            using (var server = new ScriptServer("+OK ready", script.Reply))
            {
                // The mailbox password "wrong" differs from Pop3Script's "secret", so PASS is
                // answered "-ERR invalid login" and Open must throw with that text.
                var pop3 = new Pop3Protocol(new MailBox("Box", "127.0.0.1", server.Port, false, "user", "wrong"), TimeSpan.Zero);
                var error = Assert.Throws<ProtocolException>(() => pop3.Open());
                Assert.Contains("-ERR invalid login", error.Message);
            }
        }
    }
}
