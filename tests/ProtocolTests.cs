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
        private static SmtpProtocol OpenSmtp(SmtpScript script, ScriptServer server, string password)
        {
            var account = new MailAccount("Office", "127.0.0.1", server.Port, false, "office@example.net") { Login = "sender", Password = password };
            var smtp = new SmtpProtocol(account, TimeSpan.Zero);
            smtp.Open();
            return smtp;
        }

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
                var error = Assert.Throws<ProtocolException>(() => OpenSmtp(script, server, "wrong"));
                Assert.Contains("535 authentication failed", error.Message);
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

                script.RejectFrom = from => from != "<>";
                smtp.Send("jane@example.com", "office@example.net", new[] { "Received: test" }, data);
                Assert.Equal("Received: test\r\nSubject: x\r\n\r\nbody\r\n", script.Data[0]);

                script.RejectFrom = from => from != "office@example.net";
                data.Position = 0;
                smtp.Send("jane@example.com", "office@example.net", new string[0], data);
                Assert.Equal(new[] { "MAIL FROM: jane@example.com", "MAIL FROM: <>", "MAIL FROM: office@example.net" },
                    server.Lines.FindAll(line => line.StartsWith("MAIL")).GetRange(2, 3));

                script.RejectFrom = from => true;
                var error = Assert.Throws<ProtocolException>(() => smtp.Send("jane@example.com", "office@example.net", new string[0], data));
                Assert.Contains("Server rejected MAIL FROM command", error.Message);
            }
        }

        [Fact]
        public void SmtpProtocol_StuffsLinesThatBeginWithADot()
        {
            var script = new SmtpScript();
            using (var server = new ScriptServer("220 ready", script.Reply))
            {
                var smtp = new Alvono.Obretix.Mail.SMTPProtocol("127.0.0.1", server.Port);
                smtp.Login();
                smtp.Send(null, "jane@example.com", "office@example.net", null, new MemoryStream(Encoding.ASCII.GetBytes("Subject: x\r\n\r\n.\r\n.dot\r\n")));
                smtp.Logout();
                Assert.EndsWith("\r\n\r\n.\r\n.dot\r\n", script.Data[0]);
            }
        }

        [Fact]
        public void Pop3_ThrowsOnANegativeLoginAnswer()
        {
            var script = new Pop3Script();
            using (var server = new ScriptServer("+OK ready", script.Reply))
            {
                var pop3 = new Pop3Protocol(new MailBox("Box", "127.0.0.1", server.Port, false, "user", "wrong"), TimeSpan.Zero);
                var error = Assert.Throws<ProtocolException>(() => pop3.Open());
                Assert.Contains("-ERR invalid login", error.Message);
            }
        }
    }
}
