/*
 * Sends the lone dot that ends the SMTP message body and receives the final reply.
 */
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class DataEnd : SmtpCommand
	{
		private const string CommandTemplate = ".";

		public DataEnd(SmtpProtocol protocol)
			: base(protocol, CommandTemplate)
		{
		}
	}
}
