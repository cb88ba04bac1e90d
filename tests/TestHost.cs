/*
 * Provides the shared fixtures for the tests. TestHost sends the registry and event log to a
 * per-process temporary folder and writes a license key file that fails its checksum. ScriptServer
 * is a loopback TCP server that records every byte and line it receives and answers each line
 * through a callback; Pop3Script and SmtpScript supply such callbacks and keep mailbox or session
 * state between calls. Tests run one at a time, as the attribute below sets, because they share
 * this folder, Setup.Current and the registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obretix.Tests
{
    /// <summary>
    /// Points Mono's registry and event log at folders of the test run, so tests touch nothing of the machine.
    /// </summary>
    public static class TestHost
    {
        /// <summary>
        /// The process id keeps two test runs on one machine from sharing a folder.
        /// </summary>
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "obretix-tests-" + System.Diagnostics.Process.GetCurrentProcess().Id);

        /// <summary>
        /// Runs once, before Init or Folder is first used; the variables must be set before any
        /// test opens the registry or event log.
        /// </summary>
        static TestHost()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Folder, "registry"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(Folder, "eventlog"));
        }

        /// <summary>
        /// Empty on purpose: calling it forces the static constructor to run.
        /// </summary>
        public static void Init()
        {
        }

        /// <summary>Writes a VMI key file whose fields decode but whose checksum does not match.</summary>
        public static string WriteInvalidKey(Guid productId, string name)
        {
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            // Writes the string length as one byte, then the text padded with NULs to max bytes; a
            // longer string is written whole and moves every later field.
            Action<string, int> text = (s, max) => { w.Write((byte)s.Length); w.Write(Encoding.ASCII.GetBytes(s.PadRight(max, '\0'))); };
            w.Write((byte)0);
            text(Guid.NewGuid().ToString("B"), 38);
            text(Guid.NewGuid().ToString("B"), 38);
            text("Pelnolio POP3 Connector", 80);
            text(productId.ToString("B"), 38);
            text(name, 65);
            w.Write(DateTime.Now.AddDays(-1).ToOADate());
            w.Write(0.0);
            w.Write((ushort)1);
            text(Guid.NewGuid().ToString("B"), 38);
            w.Write((byte)0);
            // The checksum is taken over the bytes written so far, before it is itself appended.
            byte[] bytes = data.ToArray();
            ushort sum = 0;
            // Sums every byte from index 1 on except indices 79 to 159 into a 16-bit value, which
            // wraps on overflow.
            for (int i = 1; i < bytes.Length; i++)
                if (i < 79 || i >= 160)
                    sum += bytes[i];
            // Writing the sum plus one makes the stored checksum differ from the computed one,
            // which is what makes the key invalid.
            w.Write((ushort)(sum + 1));
            bytes = data.ToArray();
            // For a name of up to 65 characters the record is 325 bytes, so its 3-byte slots run
            // from 1976 to 2950, inside the 4096-byte file.
            byte[] file = new byte[4096];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Each record byte gets a 3-byte slot: a ushort in machine byte order holding the
                // offset of the next slot, then the byte. For i = 0 the slot is at 1976, holds
                // 1979 and stores the byte as is; every later byte is XORed with 0xAD.
                int offset = 1976 + 3 * i;
                BitConverter.GetBytes((ushort)(offset + 3)).CopyTo(file, offset);
                file[offset + 2] = i == 0 ? bytes[i] : (byte)(bytes[i] ^ 0xAD);
            }
            // A new GUID name gives each call its own file in the test folder.
            string fileName = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".vmi");
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(fileName, file);
            return fileName;
        }
    }

    /// <summary>
    /// A line server on 127.0.0.1: greets each connection, records what it receives and answers through a script.
    /// </summary>
    public sealed class ScriptServer : IDisposable
    {
        /// <summary>
        /// Bound to port 0, so the system picks a free port, which Port reads back.
        /// </summary>
        private readonly TcpListener listener;
        /// <summary>
        /// Every byte received on every connection, in arrival order; guarded by a lock because
        /// each connection writes from its own thread.
        /// </summary>
        private readonly MemoryStream raw = new MemoryStream();
        /// <summary>
        /// Every line received on any connection, without its line ending; the lock on it also
        /// serializes the reply callback.
        /// </summary>
        public readonly List<string> Lines = new List<string>();
        /// <summary>
        /// The number of conversations still running; updated with Interlocked because connection
        /// threads change it concurrently.
        /// </summary>
        public int Connections;

        public ScriptServer(string greeting, Func<string, string> reply)
        {
            this.listener = new TcpListener(IPAddress.Loopback, 0);
            this.listener.Start();
            // A background thread, so a server left running does not keep the test process alive.
            new Thread(() => this.Serve(greeting, reply)) { IsBackground = true }.Start();
        }

        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        public byte[] Raw
        {
            get { lock (this.raw) return this.raw.ToArray(); }
        }

        private void Serve(string greeting, Func<string, string> reply)
        {
            while (true)
            {
                TcpClient client;
                // Accepting throws once Dispose stops the listener, which ends the loop.
                try { client = this.listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => this.Talk(client, greeting, reply)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Sends the greeting, then reads byte by byte: each LF ends a line, a trailing CR is
        /// trimmed, and the line is recorded and answered.
        /// </summary>
        private void Talk(TcpClient client, string greeting, Func<string, string> reply)
        {
            Interlocked.Increment(ref this.Connections);
            using (client)
            {
                NetworkStream stream = client.GetStream();
                Write(stream, greeting);
                var line = new List<byte>();
                int b;
                try
                {
                    while ((b = stream.ReadByte()) >= 0)
                    {
                        lock (this.raw) this.raw.WriteByte((byte)b);
                        if (b != '\n')
                        {
                            line.Add((byte)b);
                            continue;
                        }
                        // ISO-8859-1 maps each byte to one character, so no byte of the line is
                        // lost or changed.
                        string text = Encoding.GetEncoding("iso-8859-1").GetString(line.ToArray()).TrimEnd('\r');
                        line.Clear();
                        string answer;
                        // Recording and replying under one lock keeps Lines in the order the
                        // replies were made, and lets a script's state be changed by only one
                        // connection at a time.
                        lock (this.Lines)
                        {
                            this.Lines.Add(text);
                            answer = reply(text);
                        }
                        // A null answer sends nothing, as SmtpScript does for each message line
                        // during DATA.
                        if (answer != null)
                            Write(stream, answer);
                        // The reply to QUIT is sent before the connection closes.
                        if (text == "QUIT")
                            break;
                    }
                }
                catch (IOException)
                {
                }
            }
            // Counted down after the client is disposed, so a zero count means every socket has
            // been closed on the server side.
            Interlocked.Decrement(ref this.Connections);
        }

        private static void Write(NetworkStream stream, string text)
        {
            // Appends the final CRLF; a multi-line answer carries its inner CRLFs already.
            byte[] bytes = Encoding.GetEncoding("iso-8859-1").GetBytes(text + "\r\n");
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            // Stops accepting new connections only; open conversations run until their client ends
            // them.
            this.listener.Stop();
        }
    }

    /// <summary>A POP3 mailbox of fixed messages; DELE removes a message for the next session.</summary>
    public sealed class Pop3Script
    {
        /// <summary>
        /// All messages of the mailbox; an index into this list serves as each message's UID.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Messages removed by DELE; these stay hidden in every later session. Messages are matched
        /// by text, so identical messages count as one.
        /// </summary>
        public readonly List<string> Deleted = new List<string>();
        public string Password = "secret";
        /// <summary>
        /// The messages of the current session, fixed at USER so that message numbers do not change
        /// while the session runs.
        /// </summary>
        private List<string> visible = new List<string>();

        public string Reply(string line)
        {
            string[] words = line.Split(' ');
            switch (words[0])
            {
                case "USER":
                    // Each USER starts a session with the messages not deleted before it.
                    this.visible = this.Messages.FindAll(m => !this.Deleted.Contains(m));
                    return "+OK";
                case "PASS":
                    return words[1] == this.Password ? "+OK logged in" : "-ERR invalid login";
                case "STAT":
                    // Messages deleted in this session still count in visible, so they are
                    // subtracted here; each message counts as 100 octets. With three messages, one
                    // deleted in an earlier session and one more deleted now, STAT answers "+OK 1
                    // 100".
                    var left = this.visible.FindAll(m => !this.Deleted.Contains(m));
                    return string.Format("+OK {0} {1}", left.Count, left.Count * 100);
                case "UIDL":
                    var list = new StringBuilder("+OK");
                    for (int i = 0; i < this.visible.Count; i++)
                        list.AppendFormat("\r\n{0} uid{1}", i + 1, this.Messages.IndexOf(this.visible[i]));
                    return list.Append("\r\n.").ToString();
                case "RETR":
                    // Message numbers are 1-based; lines that begin with a dot are doubled and the
                    // text ends with the "." line.
                    return "+OK\r\n" + this.visible[int.Parse(words[1]) - 1].Replace("\r\n.", "\r\n..") + "\r\n.";
                case "DELE":
                    this.Deleted.Add(this.visible[int.Parse(words[1]) - 1]);
                    return "+OK";
                // QUIT and every other command get a plain "+OK".
                default:
                    return "+OK";
            }
        }
    }

    /// <summary>An SMTP server that offers the given AUTH mechanisms and collects each message it accepts.</summary>
    public sealed class SmtpScript
    {
        /// <summary>
        /// Space-separated mechanisms advertised in the EHLO reply.
        /// </summary>
        public string Auth = "CRAM-MD5 PLAIN LOGIN";
        public string Login = "sender";
        public string Password = "smtp-secret";
        /// <summary>
        /// Called with the text after "MAIL FROM: "; true answers 550.
        /// </summary>
        public Predicate<string> RejectFrom = from => false;
        /// <summary>
        /// Called with the text after "RCPT TO: "; true answers 550.
        /// </summary>
        public Predicate<string> RejectRcpt = to => false;
        /// <summary>
        /// The last RCPT address of each accepted message, in the same order as Data.
        /// </summary>
        public readonly List<string> Recipients = new List<string>();
        public readonly List<string> Data = new List<string>();
        /// <summary>
        /// The random challenge of the current CRAM-MD5 exchange, used to check the digest that
        /// follows.
        /// </summary>
        private string challenge;
        /// <summary>
        /// The step an AUTH exchange is waiting for; null when no exchange is in progress.
        /// </summary>
        private string authState;
        /// <summary>
        /// Non-null only between DATA and the "." line.
        /// </summary>
        private StringBuilder data;
        private string recipient;

        public string Reply(string line)
        {
            // While in DATA every line but "." is added to the body with one leading dot removed,
            // undoing dot-stuffing, and gets no reply.
            if (this.data != null)
            {
                if (line != ".")
                {
                    this.data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    return null;
                }
                // The "." line stores the recipient and body and leaves DATA mode.
                this.Recipients.Add(this.recipient);
                this.Data.Add(this.data.ToString());
                this.data = null;
                return "250 queued";
            }
            // While an AUTH exchange is in progress, each line answers its last 334 prompt.
            if (this.authState != null)
                return this.Authenticate(line);
            string verb = line.Split(' ')[0].ToUpperInvariant();
            switch (verb)
            {
                case "HELO":
                    return "250 test.local";
                case "EHLO":
                    return "250-test.local\r\n250 AUTH " + this.Auth;
                case "AUTH":
                    return this.Authenticate(line);
                case "MAIL":
                    // The sender is the text after the 11-character prefix "MAIL FROM: ".
                    return this.RejectFrom(line.Substring(11)) ? "550 sender rejected" : "250 sender ok";
                case "RCPT":
                    // The recipient is the text after the 9-character prefix "RCPT TO: "; only the
                    // last one given for a message is kept.
                    this.recipient = line.Substring(9);
                    return this.RejectRcpt(this.recipient) ? "550 no such user" : "250 recipient ok";
                case "DATA":
                    this.data = new StringBuilder();
                    return "354 go ahead";
                case "QUIT":
                    return "221 bye";
                default:
                    return "500 unknown command";
            }
        }

        private static string Base64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        private string Authenticate(string line)
        {
            // The state is cleared first, so a failed or unexpected step ends the exchange and
            // only the branches that continue it set a new state.
            string state = this.authState;
            this.authState = null;
            string ok = "235 authenticated", bad = "535 authentication failed";
            switch (state)
            {
                case null when line == "AUTH CRAM-MD5":
                    // A new random challenge for each exchange, sent Base64-encoded in the 334
                    // reply.
                    this.challenge = "<" + Guid.NewGuid().ToString("N") + "@test.local>";
                    this.authState = "CRAM";
                    return "334 " + Base64(this.challenge);
                case null when line == "AUTH LOGIN":
                    this.authState = "USER";
                    // Prompts for the user name; the next line must be the Base64 login.
                    return "334 VXNlcm5hbWU6";
                case null:
                    // PLAIN is checked in one step: the line must be "AUTH PLAIN " followed by the
                    // Base64 of NUL, login, NUL, password. Any other AUTH line, such as a
                    // mechanism not listed here, also ends here and fails.
                    return line == "AUTH PLAIN " + Base64("\0" + this.Login + "\0" + this.Password) ? ok : bad;
                case "USER":
                    this.authState = line == Base64(this.Login) ? "PASS" : null;
                    // A wrong user name fails at once without asking for the password.
                    return this.authState != null ? "334 UGFzc3dvcmQ6" : bad;
                case "PASS":
                    return line == Base64(this.Password) ? ok : bad;
                default:
                    // The CRAM step: the line must be the Base64 of the login, a space, and the
                    // lowercase hex HMAC-MD5 of the challenge keyed with the password.
                    var hmac = new System.Security.Cryptography.HMACMD5(Encoding.UTF8.GetBytes(this.Password));
                    string digest = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(this.challenge))).Replace("-", "").ToLower();
                    return line == Base64(this.Login + " " + digest) ? ok : bad;
            }
        }
    }
}
