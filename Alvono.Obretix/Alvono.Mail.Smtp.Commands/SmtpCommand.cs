/*
 * Base for SMTP commands. It reads reply lines until one is not a continuation, then requires the
 * three-digit code of the first line to be below 400. It keeps that line and the text after the
 * code.
 */
using System;
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal abstract class SmtpCommand : Command
	{
		private string message;
		protected string answer;
		private const int ResponseCodeLength = 3;
		private const int NegativeResponseCode = 400;

		public string Answer
		{
			get { return this.answer; }
		}

		public SmtpCommand(SmtpProtocol protocol, string text)
			: base(protocol, text)
		{
		}

		public string Message
		{
			get { return this.message; }
		}

		public override void OnExecuted()
		{
			if (this.Response.Length == 0)
			{
				throw new ProtocolException("No response received.", this.Protocol);
			}
			this.CheckAnswer(this.Response[0]);
		}

		public override bool IsWaiting
		{
			get
			{
				// A fourth character of '-' marks a continuation, so "250-SIZE" keeps waiting and
				// "250 OK" ends the reply. PadRight stops short lines from throwing.
				return (this.Response.Length == 0 || this.Response[this.Response.Length - 1].PadRight(ResponseCodeLength + 1).Substring(ResponseCodeLength, 1) == "-");
			}
		}

		protected virtual bool CheckAnswer(string line)
		{
			if (this.answer == null)
			{
				int code = 0;
				try
				{
					// A line shorter than three characters or with a non-numeric code becomes a
					// ProtocolException.
					code = int.Parse(line.Substring(0, ResponseCodeLength));
				}
				catch
				{
					throw new ProtocolException(line, this.Protocol);
				}
				// Any code of 400 or above counts as a failure and throws.
				if (code < NegativeResponseCode)
				{
					this.answer = line;
					this.message = line.Length > ResponseCodeLength ? line.Substring(ResponseCodeLength + 1).Trim() : string.Empty;
				}
				else
				{
					throw new ProtocolException(line, this.Protocol);
				}
				return true;
			}
			return false;
		}
	}
}
