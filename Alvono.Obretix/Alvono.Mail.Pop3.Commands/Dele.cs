/*
 * Builds the POP3 DELE command, turning a zero-based message position into the server's one-based
 * number.
 */
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Dele : Pop3Command
	{
		private const string CommandTemplate = "DELE {0}";

		public Dele(Pop3Protocol protocol, int messageNumber)
			: base(protocol, string.Format(CommandTemplate, messageNumber + 1))
		{
		}
	}
}
