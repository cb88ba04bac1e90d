/*
 * Builds the SMTP QUIT command that SmtpProtocol.Close sends.
 */
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class Quit : SmtpCommand
	{
		private const string CommandTemplate = "QUIT";

		public Quit(SmtpProtocol protocol)
			: base(protocol, CommandTemplate)
		{
		}
	}
}
