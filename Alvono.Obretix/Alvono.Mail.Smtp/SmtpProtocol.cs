/*
 * Drives an SMTP client session. Open connects, reads the greeting, sends EHLO and, when a login
 * is set, runs the chosen authentication chain. Send then transfers one message to one recipient,
 * and Close sends QUIT. Every step goes through TextProtocol.Execute, so a rejected reply surfaces
 * as a ProtocolException.
 */
using System;

using Alvono.Net;
using Alvono.Security;
using Alvono.Mail.Smtp.Commands;


namespace Alvono.Mail.Smtp
{
	public class SmtpProtocol : TextProtocol
	{
		public const int DefaultPort = 25;
		public const int DefaultSecurePort = 465;
		private ISmtpSettings settings;
		private const string ProtocolName = "smtp";
		private const string SslProtocolName = "smtps";
		private const string UriTemplate = "{0}://{1}:{2}";

		public override string Name
		{
			get
			{
				if (this.UseSsl)
				{
					return SmtpProtocol.SslProtocolName;
				}
				return SmtpProtocol.ProtocolName;
			}
		}

		public SmtpProtocol(ISmtpSettings settings, TimeSpan commandDelay)
			: base(settings.Host, settings.Port, settings.UseSsl, commandDelay)
		{
			this.settings = settings;
		}

		public override string ToString()
		{
			if (this.settings == null)
			{
				return base.ToString();
			}
			return string.Format(UriTemplate, this.Name, this.settings.Host, this.settings.Port);
		}

		public override void Open()
		{
			base.Open();
			// A command with empty text sends nothing and only reads the greeting line.
			this.Execute(new Command(this, string.Empty));
			Ehlo command = new Ehlo(this);
			this.Execute(command);
			// A non-empty login requires an offered mechanism. Without a login, authentication is
			// skipped.
			if (this.settings.Login != string.Empty)
			{
				IAuthenticationCommand authenticationCommand = command.AuthenticationCommand;
				if (authenticationCommand != null)
				{
					// Credentials are set before each Execute because some steps build their text
					// from them. Each step may then return the next one in the chain.
					do
					{
						authenticationCommand.SetCredentials(this.settings);
						this.Execute(authenticationCommand);
						authenticationCommand = authenticationCommand.GetNextAuthenticationCommand();
					}
					while (authenticationCommand != null);
				}
				else
				{
					throw new ProtocolException("SMTP server did not offer supported authentication mechanism", this);
				}
			}
		}

		public override void Close()
		{
			this.Execute(new Quit(this));
			base.Close();
		}

		/// <summary>
		/// Swallows any failure so Send can try the next sender address.
		/// </summary>
		private bool SendMailFrom(string fromAddress)
		{
			try
			{
				this.Execute(new MailFrom(this, fromAddress));
				return true;
			}
			catch
			{
				return false;
			}
		}

		public string Send(string fromAddress, string toAddress, string[] traceHeader, System.IO.Stream messageData)
		{
			// Tries the given sender first, then the null path <>, then the recipient as sender,
			// and stops at the first one the server accepts.
			if (!this.SendMailFrom(fromAddress) && !this.SendMailFrom("<>") && !this.SendMailFrom(toAddress))
			{
				throw new ProtocolException(string.Format("Server rejected MAIL FROM command (To={0}, From={1})", toAddress, fromAddress), this);
			}
			this.Execute(new RcptTo(this, toAddress));
			this.Execute(new DataBegin(this));
			var writer = this.CreateWriter();
			// Trace header lines go ahead of the body, inside the DATA section.
			foreach (string headerLine in traceHeader)
			{
				writer.WriteLine(headerLine);
			}
			var reader = new System.IO.StreamReader(messageData, this.Encoding);
			while (reader.Peek() >= 0)
			{
				string line = reader.ReadLine();
				// A body line that starts with '.' gets one extra dot, so the server does not read
				// it as the end marker. StreamReader splits lines on any line ending, and the
				// writer sends each line with CRLF.
				writer.WriteLine(line.StartsWith(".") ? "." + line : line);
				this.OnReportActivity();
			}
			writer.Flush();
			SmtpCommand command = new DataEnd(this);
			this.Execute(command);
			// Returns the text of the final reply after its code.
			return command.Message;
		}
	}
}
