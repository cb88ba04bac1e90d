/*
 * Keeps a POP3 command waiting for more reply lines once it has been sent, until the server sends
 * the lone-dot terminator or an error line.
 */
using System;
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal abstract class MultiLineResponsePop3Command : Pop3Command
	{
		private bool isWaiting;
		protected const string EndOfResponse = ".";

		public override bool IsWaiting
		{
			get
			{
				return this.isWaiting;
			}
		}

		public MultiLineResponsePop3Command(Pop3Protocol protocol, string text)
			: base(protocol, text)
		{
		}

		public override void OnSend()
		{
			// Waiting starts only after the command has gone out, so before OnSend the flag is
			// false.
			this.isWaiting = true;
		}

		public override void OnReceived(string line)
		{
			base.OnReceived(line);
			if (line == EndOfResponse)
			{
				this.isWaiting = false;
			}
			// A -ERR reply has no body or terminator, so it also ends the wait.
			if (line.StartsWith(Pop3Command.NegativeResponse))
			{
				this.isWaiting = false;
			}
		}
	}
}
