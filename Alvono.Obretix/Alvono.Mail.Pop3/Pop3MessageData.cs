/*
 * Wraps one message's position and id on a POP3 connection and forwards delete and save calls to
 * that protocol instance.
 */
#define TRACE
using System;
using System.IO;
using Alvono.Net;


namespace Alvono.Mail.Pop3
{
	public sealed class Pop3MessageData : IMessageData
	{
		private Pop3Protocol protocol;
		private int position;
		private string id;

		public Pop3MessageData(Pop3Protocol protocol, int position, string id)
		{
			this.protocol = protocol;
			this.position = position;
			this.id = id;
		}

		public string Id
		{
			get
			{
				return this.id;
			}
		}

		public long Size
		{
			get
			{
				// This class cannot report a per-message size, so the getter always throws
				// NotSupportedException.
				throw new NotSupportedException();
			}
		}

		public void Delete()
		{
			// The position is zero-based, and the DELE command converts it to one-based.
			this.protocol.DeleteMessage(this.position);
		}

		public void Save(Stream storage)
		{
			this.protocol.SaveMessage(this.position, storage);
		}
	}
}
