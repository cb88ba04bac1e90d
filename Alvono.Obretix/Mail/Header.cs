/*
 * Parses a mail header block into raw lines and decoded fields. Load(Stream) reads ASCII lines up
 * to the first empty line, joins folded continuation lines and passes each logical line to
 * Load(string). That method splits the name from the value and keeps message-id and subject as
 * strings. It hands address values to the Decode method of the matching AddressList and stores
 * every line containing a colon in the list itself.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;

namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for Header.
	/// </summary>
	public class Header : ArrayList
	{
		private string messageId = "";
		private string uniqueId = "";
		private AddressList from;
		private AddressList replyTo;
		private AddressList to;
		private AddressList cc;
		private AddressList bcc;
		private string subject = "";

		/// <summary>
		/// These names are lowercase because Load(string) trims and lowercases the header name
		/// before matching it against them.
		/// </summary>
		public const string MessageIdValue = "message-id";
		public const string FromValue = "from";
		public const string ToValue = "to";
		public const string CcValue = "cc";
		public const string BccValue = "bcc";
		public const string SubjectValue = "subject";
		public const string XRcptToValue = "x-rcpt-to";

		public string MessageId
		{
			get
			{
				return messageId;
			}
			set
			{
				messageId = value;
			}
		}

		public string UniqueId
		{
			get
			{
				return uniqueId;
			}
			set
			{
				uniqueId = value;
			}
		}

		public AddressList From
		{
			get
			{
				return from;
			}
		}

		public AddressList ReplyTo
		{
			get
			{
				return replyTo;
			}
		}

		public AddressList To
		{
			get
			{
				return to;
			}
		}

		public AddressList Cc
		{
			get
			{
				return cc;
			}
		}

		public AddressList Bcc
		{
			get
			{
				return bcc;
			}
		}

		public string Subject
		{
			get
			{
				return subject;
			}
			set
			{
				subject = value;
			}
		}

		public Header(string uniqueId)
		{
			from = new AddressList();
			replyTo = new AddressList();
			to = new AddressList();
			cc = new AddressList();
			bcc = new AddressList();
			this.uniqueId = uniqueId;
		}

		/// <summary>
		/// The chained constructor runs first, so the address lists exist before the stream is
		/// parsed into them.
		/// </summary>
		public Header(string uniqueId, Stream source)
			:this(uniqueId)
		{
			Load(source);
		}

		public Header()
			:this("")
		{
		}

		~Header()
		{
			from = null;
			replyTo = null;
			to = null;
			cc = null;
			bcc = null;
		}

		public AddressList GetRecipients()
		{
			return new AddressList() {To, Cc, Bcc};
		}

		public void Load(string Line)
		{
			string Name, Value;
			// The line is split at the first colon only, so "Subject: Re: hi" gives the name
			// "subject" and the value "Re: hi". A line with no colon yields one part and is
			// ignored entirely.
			string[] Parts = Line.Split(":".ToCharArray(), 2);
			if (Parts.Length > 1)
			{
				Name = Parts[0].Trim().ToLower();
				Value = Parts[1].Trim();
				switch (Name)
				{
					case MessageIdValue:
						MessageId = Value;
						break;
					case FromValue:
						((IAddress)From).Decode(Value);
						break;
					case ToValue:
					// X-Rcpt-To values are decoded into the To list as well.
					case XRcptToValue:
						((IAddress)To).Decode(Value);
						break;
					case CcValue:
						((IAddress)Cc).Decode(Value);
						break;
					case BccValue:
						((IAddress)Bcc).Decode(Value);
						break;
					case SubjectValue:
						Subject = Value;
						break;
				}
				// The whole line is stored with its original casing, even when its name matches no
				// case above.
				Add(Line);
			}
		}

		public void Load(Stream SourceStream)
		{
			string Line;
			StreamReader Reader;

			Reader = new StreamReader(SourceStream, Encoding.ASCII);
			do
			{
				Line = Reader.ReadLine();
				if (Line != null && Line != "")
				{
					int pkey = Reader.Peek();
					// A line starting with a tab or space continues the previous one: its first
					// character is dropped and the rest is joined with a space. For example,
					// "Subject: a" followed by a tab and "b" becomes "Subject: a b". Peek returns
					// -1 at the end of the stream, which stops the loop.
					while (pkey == '\t' || pkey == ' ')
					{
						Line += " " + Reader.ReadLine().Substring(1);
						pkey = Reader.Peek();
					}
					Load(Line);
				}
			} while (Line != null && Line != "");
		}
	}
}
