/*
 * Builds the POP3 NOOP command that Pop3Protocol.KeepAlive sends.
 */
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Noop : Pop3Command
	{
		private const string CommandTemplate = "NOOP";

		public Noop(Pop3Protocol protocol)
			: base(protocol, CommandTemplate)
		{
		}
	}
}
