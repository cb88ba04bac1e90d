/*
 * Drives a POP3 session on top of TextProtocol. Open connects, reads the greeting and logs in with
 * USER and PASS, and the other members then run commands for status, ids, retrieval and deletion.
 * Count and Size run STAT on first use and cache the result until a deletion clears it. Message
 * ids come from a UIDL that runs once per instance and is kept. All positions passed in are
 * zero-based, and Open must be called first.
 */
using System;
using System.IO;
using Alvono.Net;
using Alvono.Mail.Pop3.Commands;


namespace Alvono.Mail.Pop3
{
	public sealed class Pop3Protocol : TextProtocol
	{
		public const int DefaultPort = 110;

		public const int DefaultSecurePort = 995;

		private IPop3Settings settings;

		private Uidl uidl;

		private Stat stat;

		private const string ProtocolName = "pop3";

		private const string SslProtocolName = "pop3s";

		private const string UriTemplate = "{0}://{1}@{2}:{3}";

		public override string Name
		{
			get
			{
				if (this.UseSsl)
				{
					return Pop3Protocol.SslProtocolName;
				}
				return Pop3Protocol.ProtocolName;
			}
		}

		public int Count
		{
			get
			{
				this.CheckStat();
				return this.stat.Count;
			}
		}

		public long Size
		{
			get
			{
				this.CheckStat();
				return this.stat.Size;
			}
		}

		public Pop3Protocol(IPop3Settings settings, TimeSpan commandDelay)
			: base(settings.Host, settings.Port, settings.UseSsl, commandDelay)
		{
			this.settings = settings;
		}

		public override string ToString()
		{
			if (this.settings == null)
			{
				return base.ToString();
			}
			return string.Format(UriTemplate, this.Name, this.settings.Login, this.settings.Host, this.settings.Port);
		}

		public override void Open()
		{
			base.Open();
			// A command with empty text sends nothing and only reads the server's greeting line.
			this.Execute(new Command(this, string.Empty));
			this.Execute(new User(this, this.settings.Login));
			this.Execute(new Pass(this, this.settings.Password));
		}

		public void KeepAlive()
		{
			this.Execute(new Noop(this));
		}

		public override void Close()
		{
			// QUIT is sent only on a live connection, so calling Close before Open or a second
			// time does nothing.
			if (this.Active)
			{
				this.Execute(new Quit(this));
				base.Close();
			}
		}

		public IMessageData GetMessageData(int position)
		{
			// The UIDL cache is never cleared, so ids stay as first fetched even after deletions.
			this.CheckUidl();
			return new Pop3MessageData(this, position, this.uidl[position]);
		}

		public void SaveMessage(int position, Stream storage)
		{
			this.Execute(new Retr(this, position, storage));
		}

		public void DeleteMessage(int position)
		{
			this.Execute(new Dele(this, position));
			// A deletion changes the count and size, so the next read of Count or Size runs STAT
			// again.
			this.ClearStat();
		}

		private void ClearStat()
		{
			this.stat = null;
		}

		private void CheckUidl()
		{
			if (this.uidl == null)
			{
				this.uidl = new Uidl(this);
				this.Execute(this.uidl);
			}
		}

		private void CheckStat()
		{
			if (this.stat == null)
			{
				this.stat = new Stat(this);
				this.Execute(this.stat);
			}
		}
	}
}
