/*
 * Authenticates to SMTP in a single command. It carries, in base64, an empty authorization id, the
 * login and the password, each preceded by a NUL byte.
 */
using System;
using Alvono.Net;
using Alvono.Security;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class AuthPlain : SmtpCommand, IAuthenticationCommand, ICommand
	{
		private const char PasswordMaskChar = '*';
		private const int PasswordMaskLength = 8;
		private const string CommandTemplate = "AUTH PLAIN {0}";

		public override string TraceText
		{
			get
			{
				return string.Format(CommandTemplate, new string(PasswordMaskChar, PasswordMaskLength));
			}
		}

		/// <summary>
		/// The text stays empty until SetCredentials runs, and TextProtocol.Send skips commands
		/// with empty text.
		/// </summary>
		public AuthPlain(SmtpProtocol protocol)
			: base(protocol, string.Empty)
		{
		}

		public void SetCredentials(ICredentials credentials)
		{
			byte[] plainData = System.Text.Encoding.Default.GetBytes(string.Format("\0{0}\0{1}", credentials.Login, credentials.Password));
			this.text = string.Format(CommandTemplate, Convert.ToBase64String(plainData));
		}

		public IAuthenticationCommand GetNextAuthenticationCommand()
		{
			// No further step follows this single command.
			return null;
		}
	}
}
