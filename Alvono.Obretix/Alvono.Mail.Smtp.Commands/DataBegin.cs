/*
 * Sends SMTP DATA, after which the caller streams the message body.
 */
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class DataBegin : SmtpCommand
	{
		private const string CommandTemplate = "DATA";

		public DataBegin(SmtpProtocol protocol)
			: base(protocol, CommandTemplate)
		{
		}
	}
}
