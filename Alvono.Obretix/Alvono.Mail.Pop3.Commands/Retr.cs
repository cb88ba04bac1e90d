/*
 * Retrieves one message with RETR and writes its body lines to a caller-supplied stream, using the
 * protocol encoding.
 */
using System.IO;
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Retr : MultiLineResponsePop3Command
	{
		private StreamWriter writer;
		private const string CommandTemplate = "RETR {0}";

		public Retr(Pop3Protocol protocol, int position, Stream storage)
			: base(protocol, string.Format(CommandTemplate, position + 1))
		{
			this.writer = new StreamWriter(storage, protocol.Encoding);
		}

		public override void OnReceived(string line)
		{
			if (line != null)
			{
				// The status line and the terminator go to the base handler. Every other line is
				// body, is not kept in Response, and loses one leading stuffing dot, so "..x"
				// becomes ".x".
				if (!this.CheckAnswer(line) && line != EndOfResponse)
				{
					this.writer.WriteLine(line.StartsWith(".") ? line.Substring(1) : line);
					return;
				}
				base.OnReceived(line);
			}
		}

		public override void OnExecuted()
		{
			// Only flushes, because CheckAnswer already validated the status line as it arrived.
			this.writer.Flush();
		}
	}
}
