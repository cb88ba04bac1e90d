/*
 * Runs STAT and parses the message count and the total mailbox size from its reply.
 */
using System;
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Stat : Pop3Command
	{
		private int count;
		private long size;
		private const string CommandTemplate = "STAT";

		public int Count
		{
			get
			{
				return this.count;
			}
		}

		public long Size
		{
			get
			{
				return this.size;
			}
		}

		public Stat(Pop3Protocol protocol)
			: base(protocol, CommandTemplate)
		{
		}

		public override void OnExecuted()
		{
			base.OnExecuted();
			// Example: the message "2 320" gives count 2 and size 320. Fewer than two fields
			// raises ProtocolException, and non-numeric fields make Parse throw.
			string[] parts = this.Message.Split(new char[] { ' ' });
			if (parts.Length >= 2)
			{
				this.count = int.Parse(parts[0]);
				this.size = long.Parse(parts[1]);
				return;
			}
			throw new ProtocolException("Invalid format of POP3 protocol response.", this.Protocol);
		}
	}
}
