/*
 * Builds SMTP MAIL FROM and inserts the sender exactly as given, so any angle brackets must come
 * from the caller.
 */
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class MailFrom : SmtpCommand
	{
		private const string CommandTemplate = "MAIL FROM: {0}";

		public MailFrom(SmtpProtocol protocol, string fromAddress)
			: base(protocol, string.Format(CommandTemplate, fromAddress))
		{
		}
	}
}
