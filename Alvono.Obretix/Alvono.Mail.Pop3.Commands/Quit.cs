/*
 * Builds the POP3 QUIT command that ends the session before the socket closes.
 */
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Quit : Pop3Command
	{
		private const string CommandTemplate = "QUIT";

		public Quit(Pop3Protocol protocol)
			: base(protocol, CommandTemplate)
		{
		}
	}
}
