/*
 * Base for POP3 commands. After execution it checks that the first reply line starts with +OK and
 * throws ProtocolException otherwise. It keeps that line and the text that follows the status
 * word.
 */
using System;
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal abstract class Pop3Command : Command
	{
		protected const string PositiveResponse = "+OK";
		protected const string NegativeResponse = "-ERR";

		private string message;
		protected string answer;

		public string Answer
		{
			get { return this.answer; }
		}

		public string Message
		{
			get { return this.message; }
		}

		public Pop3Command(Pop3Protocol protocol, string text)
			: base(protocol, text)
		{
		}

		public override void OnExecuted()
		{
			if (this.Response.Length == 0)
			{
				// An empty response means the reader reached end of stream before any reply
				// arrived.
				throw new ProtocolException("No response received.", this.Protocol);
			}
			this.CheckAnswer(this.Response[0]);
		}

		protected virtual bool CheckAnswer(string line)
		{
			// Only the first line checked is taken as the status. Later calls return false, which
			// lets subclasses tell the status line from body lines.
			if (this.answer == null)
			{
				if (!line.StartsWith(Pop3Command.PositiveResponse))
				{
					throw new ProtocolException(line, this.Protocol);
				}
				this.answer = line;
				// Example: "+OK 2 320" gives the message "2 320", and a bare "+OK" gives an empty
				// message.
				this.message = ((line.Length > Pop3Command.PositiveResponse.Length) ? line.Substring(Pop3Command.PositiveResponse.Length + 1).Trim() : string.Empty);
				return true;
			}
			return false;
		}
	}
}
