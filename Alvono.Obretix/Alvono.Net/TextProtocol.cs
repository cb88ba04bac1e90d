/*
 * A line-based client built on TcpClient, optionally wrapped in SSL, which the POP3 and SMTP
 * classes extend. Open connects and, when SSL is used, authenticates the server by host name.
 * Execute sends a command, reads lines until the command stops waiting, traces them and runs the
 * command's completion hook. All text uses ISO-8859-1 with CRLF line ends, and ReportActivity
 * fires on each send, each line read and each connection change.
 */
#define TRACE
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Diagnostics;
using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;


namespace Alvono.Net
{
	public abstract class TextProtocol : TcpClient
	{
		Encoding encoding;
		private TimeSpan commandDelay;
		private bool useSsl;
		private SslStream sslStream;
		private bool isExecuting;

		public abstract string Name { get; }

		private string hostName;
		private int port;
		private const string UriTemplate = "{0}://{1}:{2}";

		public Encoding Encoding
		{
			get
			{
				return this.encoding;
			}
		}

		public TimeSpan CommandDelay
		{
			get
			{
				return this.commandDelay;
			}
		}

		protected Stream Stream
		{
			get
			{
				// With SSL, all traffic must go through the SslStream created in Open, and before
				// Open that stream is null.
				if (this.UseSsl)
				{
					return this.SslStream;
				}
				return this.GetStream();
			}
		}

		protected bool UseSsl
		{
			get
			{
				return this.useSsl;
			}
		}

		private SslStream SslStream
		{
			get { return sslStream; }
			set { sslStream = value; }
		}

		public TextProtocol(string hostName, int port, bool useSsl, TimeSpan commandDelay)
		{
			this.hostName = hostName;
			this.port = port;
			this.commandDelay = commandDelay;
			// A single-byte encoding maps each byte to exactly one char.
			this.encoding = Encoding.GetEncoding("iso-8859-1");
			this.useSsl = useSsl;
			Trace.WriteLine(string.Format("{0}: Using {1} encoding", this, this.encoding.EncodingName));
		}

		~TextProtocol()
		{
			// Close is virtual, so a subclass's Close, which may send a command, runs here. Any
			// failure is ignored so the finalizer does not throw.
			try
			{
				this.Close();
			}
			catch
			{
			}
		}

		public virtual void Open()
		{
			Trace.WriteLine(string.Format("{0}: Connecting...", this));
			this.Connect(this.hostName, this.port);
			if (this.UseSsl)
			{
				this.SslStream = new SslStream(this.GetStream());
				// Throws AuthenticationException when the server certificate fails default
				// validation.
				this.SslStream.AuthenticateAsClient(this.hostName);
			}
			this.OnReportActivity();
			Trace.WriteLine(string.Format("{0}: Connected", this));
		}

		public virtual void Close()
		{
			Trace.WriteLine(string.Format("{0}: Closing...", this));
			base.Close();
			this.OnReportActivity();
			Trace.WriteLine(string.Format("{0}: Closed", this));
		}

		protected void Send(ICommand command)
		{
			// Empty text sends nothing and skips OnSend and the delay, which lets a blank command
			// just read a greeting.
			if (command.Text.Length > 0)
			{
				Trace.WriteLine(string.Format("{0}< {1}", this, command.TraceText));
				StreamWriter writer = this.CreateWriter();
				writer.WriteLine(command.Text);
				writer.Flush();
				command.OnSend();
				this.OnReportActivity();
				// Optional pause after each command that is sent.
				if (this.CommandDelay > TimeSpan.Zero)
				{
					Thread.Sleep(this.CommandDelay);
				}
			}
		}

		protected StreamWriter CreateWriter()
		{
			// Makes a new writer on each call. Callers flush it and do not dispose it.
			StreamWriter writer = new StreamWriter(this.Stream, this.encoding, this.ReceiveBufferSize);
			writer.NewLine = "\r\n";
			return writer;
		}

		protected void Execute(ICommand command)
		{
			this.isExecuting = true;
			try
			{
				this.Send(command);
				StreamReader reader = new StreamReader(this.Stream, this.encoding, false, this.SendBufferSize);
				while (command.IsWaiting)
				{
					string line = reader.ReadLine();
					// End of stream stops the loop. The command keeps whatever lines arrived, and
					// its OnExecuted decides whether that is an error.
					if (line == null)
					{
						break;
					}
					command.OnReceived(line);
					this.OnReportActivity();
				}
				foreach (string text in command.Response)
				{
					Trace.WriteLine(string.Format("{0}> {1}", this, text));
				}
				command.OnExecuted();
				this.OnReportActivity();
			}
			finally
			{
				// Cleared in finally, so IsExecuting resets even when a command throws.
				this.isExecuting = false;
			}
		}

		protected void OnReportActivity()
		{
			if (this.ReportActivity != null)
			{
				// Raised synchronously on the calling thread.
				this.ReportActivity(this, new EventArgs());
			}
		}

		public override string ToString()
		{
			return string.Format(UriTemplate, this.Name, this.hostName, this.port);
		}

		public event EventHandler ReportActivity;

		public bool IsExecuting
		{
			get
			{
				return this.isExecuting;
			}
		}
	}
}
