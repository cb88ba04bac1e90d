/*
 * Builds the POP3 PASS command and gives a masked form of it for tracing.
 */
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Pass : Pop3Command
	{
		private const char PasswordMaskChar = '*';
		private const int PasswordMaskLength = 8;
		private const string CommandTemplate = "PASS {0}";

		public override string TraceText
		{
			get
			{
				// The trace always shows eight asterisks, so the log hides both the password and
				// its length.
				return string.Format(CommandTemplate, new string(PasswordMaskChar, PasswordMaskLength));
			}
		}

		public Pass(Pop3Protocol protocol, string password)
			: base(protocol, string.Format(CommandTemplate, password))
		{
		}
	}
}
