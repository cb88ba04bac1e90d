/*
 * Runs UIDL and maps each message's one-based number to the server's unique id, which callers read
 * by zero-based position. If the server answers -ERR, the command is marked unsupported and each
 * lookup returns a fresh GUID instead.
 */
using System;
using System.Collections;
using Alvono.Net;


namespace Alvono.Mail.Pop3.Commands
{
	internal sealed class Uidl : MultiLineResponsePop3Command
	{
		private bool isSupported;
		private IDictionary identifiers;
		private const string CommandTemplate = "UIDL";

		public string this[int position]
		{
			get
			{
				if (!this.isSupported)
				{
					// A new GUID is made on every call, so repeated reads for the same position
					// give different values.
					return Guid.NewGuid().ToString("D");
				}
				// A number that is not in the table returns null from the Hashtable.
				return (string)this.identifiers[position + 1];
			}
		}

		public Uidl(Pop3Protocol protocol)
			: base(protocol, CommandTemplate)
		{
			this.identifiers = new Hashtable();
			this.isSupported = true;
		}

		protected override bool CheckAnswer(string line)
		{
			if (this.answer == null)
			{
				// Accepting -ERR here keeps base.CheckAnswer from throwing, and the base
				// OnReceived then stops waiting on that line.
				if (line.StartsWith(Pop3Command.NegativeResponse))
				{
					this.isSupported = false;
					this.answer = line;
					return true;
				}
				return base.CheckAnswer(line);
			}
			return false;
		}

		public override void OnExecuted()
		{
			base.OnExecuted();
			if (this.isSupported)
			{
				this.identifiers = new Hashtable();
				// Skips the status line and the final dot. Example: the lines "+OK", "1 abc", "."
				// give the entry 1 → "abc".
				for (int i = 1; i < this.Response.Length - 1; i++)
				{
					string[] idPair = this.Response[i].Split(new char[] { ' ' });
					if (idPair.Length >= 2)
					{
						int position = int.Parse(idPair[0]);
						// A message number that appears twice makes Hashtable.Add throw
						// ArgumentException.
						this.identifiers.Add(position, idPair[1]);
					}
					else
					{
						throw new ProtocolException("Invalid format of POP3 protocol response.", this.Protocol);
					}
				}
			}
		}
	}
}
