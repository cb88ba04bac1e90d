/*
 * Holds one protocol command's text and the reply lines gathered while TextProtocol.Execute reads.
 * Execute calls its hooks on send, on each line received and after reading stops.
 */
using System;
using System.Collections;


namespace Alvono.Net
{
	public class Command : ICommand
	{
		private TextProtocol protocol;
		protected string text;
		private ArrayList response;

		public virtual string Text
		{
			get { return this.text; }
		}

		public virtual string TraceText
		{
			// Subclasses override this to mask secrets in logs. Text is what actually goes out on
			// the wire.
			get { return this.text; }
		}

		public string[] Response
		{
			get
			{
				// Returns a copy, so callers cannot change the stored lines.
				string[] list = new string[this.response.Count];
				this.response.CopyTo(list);
				return list;
			}
		}

		protected TextProtocol Protocol
		{
			get { return this.protocol; }
		}

		public virtual bool IsWaiting
		{
			get
			{
				// By default a single reply line completes the command.
				return (this.response.Count == 0);
			}
		}

		public Command(TextProtocol protocol, string text)
		{
			this.protocol = protocol;
			this.text = text;
			this.response = new ArrayList();
		}

		public virtual void OnSend()
		{
		}

		public virtual void OnReceived(string line)
		{
			this.AppendResponse(line);
		}

		public virtual void OnExecuted()
		{
		}

		protected void AppendResponse(string line)
		{
			// Null lines are dropped.
			if (line != null)
			{
				this.response.Add(line);
			}
		}
	}
}
