/*
 * Sends mail over SMTP on top of TcpProtocol. SMTPStatus turns each reply line into a code, a
 * positive flag and a message, and SendCommand loads it after every command. Login connects, reads
 * the greeting and sends HELO, and Send expects that open session. Send issues MAIL FROM, RCPT TO
 * and DATA, then streams the extra headers and the dot-stuffed body and ends with a lone dot. It
 * throws SMTPProtocolException when a step is refused.
 */
using System;
using System.IO;

namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for SMTPProtocolException.
	/// </summary>
	public class SMTPProtocolException : TcpProtocolException
	{
		public SMTPProtocolException(string message)
			:base(message)
		{
		}
	}

	public class SMTPProtocolFatalException : SMTPProtocolException
	{
		public SMTPProtocolFatalException(string message)
			:base(message)
		{
		}
	}

	public class SMTPStatus : TcpStatus
	{
		public override void Load(string Text)
		{
			try
			{
				// The reply code is the first three characters. A line that is too short or not
				// numeric is rethrown as SMTPProtocolException carrying the whole line.
				code = int.Parse(Text.Substring(0, 3));
			}
			catch
			{
				throw new SMTPProtocolException(Text);
			}

			// Codes below 400 count as positive: 250 and 354 give 2 and 3, while 550 gives 5.
			positive = Code / 100 < 4;
			// The message is the text after the code and one separator character, so a bare "250"
			// leaves an empty message.
			message = Text.Length > 3 ? Text.Substring(4) : "";
		}
	}

	/// <summary>
	/// Summary description for SMTPProtocol.
	/// </summary>
	public class SMTPProtocol : TcpProtocol
	{
		public const int DefaultPort = 25;
		const int BufferSize = 4096;

		public SMTPProtocol(string hostName, int servicePort)
			:base(hostName, servicePort)
		{
			status = new SMTPStatus();
		}

		public SMTPProtocol(string hostName)
			:this(hostName, DefaultPort)
		{
		}

		public override void Login()
		{
			if (LoggedIn)
				Logout();
			base.Login();
			SendCommand(String.Format("HELO {0}", System.Net.Dns.GetHostName()));
			// The greeting read by base.Login is never loaded into Status, so this check covers
			// only the HELO reply. On failure, base.Logout closes the connection without sending
			// QUIT, because loggedIn is still false.
			if (!Status.Positive)
			{
				base.Logout();
				throw new SMTPProtocolException(Status.Message);
			}
			loggedIn = true;
		}

		public override void Logout()
		{
			if (LoggedIn)
			{
				SendCommand("QUIT");
				base.Logout();
				loggedIn = false;
			}
		}

		public void Send(Header Header, string From, string To, string[] AddHeader, Stream MessageData)
		{
            var sb = new System.Text.StringBuilder();
            SendCommand(String.Format("MAIL FROM: {0}", From));
            // If the sender is refused, the null sender "<>" is tried next, then the recipient
            // address as sender. Each refusal text is collected for the final exception.
            if (!Status.Positive)
            {
                sb.AppendFormat("#1 '{0}' ", Status.Message);

                // http://www.oreillynet.com/pub/wlg/3879 (Exim servers)
                SendCommand("MAIL FROM:<>");
                if (!Status.Positive)
                {
                    sb.AppendFormat("#2 '{0}' ", Status.Message);

                    SendCommand(String.Format("MAIL FROM: {0}", To));
                    if (!Status.Positive)
                    {
                        sb.AppendFormat("#3 '{0}' ", Status.Message);

                        throw new SMTPProtocolException(
                            string.Format("Server rejects MAIL FROM command. From = '{0}', To = '{1}'. {2}",
                                From, To, sb.ToString()));
                    }
                }
            }
			SendCommand(String.Format("RCPT TO: {0}", To));
			if (!Status.Positive)
				throw new SMTPProtocolException(Status.Message);
			SendCommand("DATA");
			if (!Status.Positive)
				throw new SMTPProtocolException(Status.Message);
			char[] Buffer = new char[BufferSize];
			StreamReader Source = new StreamReader(MessageData, TransportEncoding);
			StreamWriter Destination = new StreamWriter(GetStream(), TransportEncoding);
			if (AddHeader != null)
				foreach(string s in AddHeader)
					Destination.WriteLine(s);
			int Offset = 0;
			// LineStart begins as true, so a dot that is the very first character of the data is
			// stuffed too.
			bool LineStart = true;
			do
			{
				Offset = Source.Read(Buffer, 0, Buffer.Length);
				for (int i = 0; i < Offset; i++)
				{
					// a line that begins with a dot is sent with one more (dot-stuffing)
					if (LineStart && Buffer[i] == '.')
						Destination.Write('.');
					Destination.Write(Buffer[i]);
					LineStart = Buffer[i] == '\n';
				}
			} while (Offset > 0);
			// the terminating dot must stand on a line of its own
			if (!LineStart)
				Destination.Write("\r\n");
			// The body goes through this buffered writer, while SendCommand writes straight to the
			// same stream. Flushing first keeps the closing dot from overtaking the body.
			Destination.Flush();
			SendCommand(".");
			if (!Status.Positive)
				throw new SMTPProtocolException(Status.Message);
		}
	}
}
