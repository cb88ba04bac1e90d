/*
 * Forwards one stored message to one destination account over SMTP and records whether it worked.
 * Process rewinds the message stream, opens an SMTP connection with the destination's settings,
 * adds a Received trace header and sends the data. Any exception is logged with its
 * inner-exception chain and stack trace and becomes a failed status instead of propagating.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;
using Alvono.Obretix.Mail;
using Alvono.Mail.Smtp;


namespace Alvono.Obretix
{
	public class Delivery
	{
		private bool failed;

		private string statusMessage = string.Empty;

		private MailBox mailBox;

		private MailAccount destination;

		private Header header;

		private Stream data;

		private EventHandler reportActivity;

		public bool Failed
		{
			get
			{
				return this.failed;
			}
		}

		public string StatusMessage
		{
			get
			{
				return this.statusMessage;
			}
		}

		public string Address
		{
			get
			{
				return this.destination.Address;
			}
		}

		public Delivery(MailBox mailBox, MailAccount destination, Header header, Stream data, EventHandler reportActivity)
		{
			this.mailBox = mailBox;
			this.destination = destination;
			this.header = header;
			this.data = data;
			this.reportActivity = reportActivity;
		}

		public void Process()
		{
			try
			{
				Activity.ReportAction(this.mailBox.Id, string.Format("sending message to {0}", this.destination));
				// Rewinds so the whole message is sent even if the stream was read before.
				this.data.Seek(0L, SeekOrigin.Begin);
				// The destination account serves as the SMTP settings, with no delay between
				// commands.
				SmtpProtocol smtp = new SmtpProtocol(this.destination, TimeSpan.Zero);
				smtp.ReportActivity += this.reportActivity;
				try
				{
					smtp.Open();
					// The status is the text of the server's final reply after the body.
					this.statusMessage = smtp.Send(this.SmtpFrom, this.destination.Address, this.RouteInfo, this.data);
				}
				catch
				{
					// drops the connection that a failed delivery leaves open
					smtp.Dispose();
					throw;
				}
				// Reached only on success, and sends QUIT before closing.
				smtp.Close();
				this.failed = false;
			}
			catch (Exception e)
			{
				StringBuilder description = new StringBuilder();

				// Walks the inner-exception chain so the trace shows each underlying cause.
				for (Exception innerE = e; innerE != null; innerE = innerE.InnerException)
				{
					description.Append(innerE.Message);
					description.Append(" ");
				}

				description.Append(e.StackTrace);
				Trace.Write(description.ToString());				
				// Only the outermost message becomes the status.
				this.statusMessage = e.Message;
				this.failed = true;
			}
		}

		public override string ToString()
		{
			return string.Format("{0}:\n{1} delivered. {2}.", this.Address, this.Failed ? "Not" : "Successfully", this.StatusMessage);
		}

		private string[] RouteInfo
		{
			get
			{
				// Resolves the mailbox host for the Received header, using its name and first
				// address.
				IPHostEntry host = this.GetHostEntry(this.mailBox.Host);
				return new string[]
					{
						string.Format("Received: from {0} ([{1}]) by {2} (mbox {3}) with {4} for {5}; {6}", 
						host.HostName, 
						host.AddressList[0].ToString(),
						Dns.GetHostName(), 
						this.mailBox.Login, 
						Service.VersionCode, 
						this.destination.Address, 
						Message.DateTimeToString(DateTime.Now))
					};
			}
		}

		private string SmtpFrom
		{
			get
			{
				// Uses the first From address. When First yields null, the null reverse path <> is
				// used.
				Alvono.Obretix.Mail.Address fromAddress = this.header.From.First();
				if (fromAddress != null)
				{
					return fromAddress.Value;
				}
				return "<>";
			}
		}

		private IPHostEntry GetHostEntry(string hostName)
		{
			try
			{
				return Dns.GetHostEntry(hostName);
			}
			catch (SocketException)
			{
				// A name that DNS cannot resolve is parsed as an IP address, and IPAddress.Parse
				// throws FormatException if it is not one.
				IPHostEntry result = new IPHostEntry();
				result.HostName = hostName;
				result.AddressList = new IPAddress[]
					{
						IPAddress.Parse(hostName)
					};
				return result;
			}
		}
	}
}
