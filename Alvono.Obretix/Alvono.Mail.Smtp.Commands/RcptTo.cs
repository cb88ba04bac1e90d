/*
 * Builds SMTP RCPT TO for a single recipient and inserts the address unchanged.
 */
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class RcptTo : SmtpCommand
	{
		private const string CommandTemplate = "RCPT TO: {0}";

		public RcptTo(SmtpProtocol protocol, string toAddress)
			: base(protocol, string.Format(CommandTemplate, toAddress))
		{
		}
	}
}
