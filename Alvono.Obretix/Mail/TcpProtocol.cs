/*
 * A line-based TCP client for text protocols. Login connects and reads the server's first reply.
 * SendCommand writes a command with CRLF, waits briefly and reads the reply, loading it into
 * status when a subclass has set one. Read polls until data arrives or ReadTimeOut seconds pass,
 * and Response assembles one line byte by byte up to CR. Text is converted with TransportEncoding
 * in both directions.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for TcpProtocolException.
	/// </summary>
	public class TcpProtocolException : ApplicationException
	{
		public TcpProtocolException(string message, Exception innerException)
			:base (message, innerException)
		{
		}

		public TcpProtocolException(string message)
			:base(message)
		{
		}
	}

	/// <summary>
	/// Holds the outcome of the last reply. Subclasses parse a reply line in Load and set the
	/// protected fields; positive starts as true.
	/// </summary>
	public abstract class TcpStatus
	{
		protected bool positive = true;
		protected string message = "";
		protected int code;
		protected string text = "";

		public abstract void Load(string Text);

		protected TcpStatus()
		{
		}

		public bool IsNegative
		{
			get
			{
				return !positive;
			}
		}

		public bool Positive
		{
			get
			{
				return positive;
			}
		}

		public int Code
		{
			get
			{
				return code;
			}
		}

		public string Message
		{
			get
			{
				return message;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
		}
	}
	/// <summary>
	/// Summary description for TcpProtocol.
	/// </summary>
	public class TcpProtocol : TcpClient
	{
		/// <summary>
		/// Set and cleared only by subclasses; the base Login and Logout leave it unchanged.
		/// </summary>
		protected bool loggedIn;
		private string hostName;
		private int servicePort;
		/// <summary>
		/// Left null in this class. A subclass assigns it, and SendCommand loads replies only when
		/// it is set.
		/// </summary>
		protected TcpStatus status;
		/// <summary>
		/// Timeout in seconds, used by Read.
		/// </summary>
		public const int ReadTimeOut = 180;

		public bool LoggedIn
		{
			get
			{
				return loggedIn;
			}
		}

		public string HostName
		{
			get
			{
				return hostName;
			}
		}

		public int ServicePort
		{
			get
			{
				return servicePort;
			}
		}

		public TcpStatus Status
		{
			get
			{
				return status;
			}
		}

		public Encoding TransportEncoding
		{
			get
			{
				// The platform's default encoding, used for both reading and writing.
				return Encoding.Default;
			}
		}

		/// <summary>
		/// Maps socket error codes to short English texts. Any other code becomes "Error code: "
		/// followed by the number.
		/// </summary>
		public static string GetErrorDescription(int ErrorCode)
		{
			switch (ErrorCode)
			{
				case 10013 :return "Permission denied";
				case 10048 :return "Address already in use";
				case 10049 :return "Cannot assign requested address";
				case 10047 :return "Address family not supported by protocol family";
				case 10037 :return "Operation already in progress";
				case 10053 :return "Software caused connection abort";
				case 10061 :return "Connection refused";
				case 10054 :return "Connection reset by peer";
				case 10039 :return "Destination address required";
				case 10014 :return "Bad address";
				case 10064 :return "Host is down";
				case 10065 :return "No route to host";
				case 10036 :return "Operation now in progress";
				case 10004 :return "Interupted function call";
				case 10022 :return "Invalid argument";
				case 10056 :return "Socket is already connected";
				case 10024 :return "Too many open files";
				case 10040 :return "Message too long";
				case 10050 :return "Network is down";
				case 10052 :return "Network dropped connection on reset";
				case 10051 :return "Network is unreachable";
				case 10055 :return "No buffer space available";
				case 10042 :return "Bad protocol option";
				case 10057 :return "Socket is not connected";
				case 10038 :return "Socket operation on nonsocket";
				case 10045 :return "Operation not supported";
				case 10046 :return "Protocol family not supported";
				case 10067 :return "Too many processes";
				case 10043 :return "Protocol not supported";
				case 10041 :return "Protocol wrong type for socket";
				case 10058 :return "Cannot send after socket shutdown";
				case 10044 :return "Socket type not supported";
				case 10060 :return "Connection timed out";
				case 10109 :return "Class type not found";
				case 10035 :return "Resource temporary unavailable";
				case 11001 :return "Host not found";
				case 10093 :return "Successful WSAStartup not yet performed";
				case 11004 :return "Valid name, no data record of requested type";
				case 11003 :return "This is a nonrecoverable error";
				case 10091 :return "Network subsystem is unavailable";
				case 11002 :return "Nonauthoritative host not found";
				case 10092 :return "Winsock.dll version out of range";
				case 10101 :return "Graceful shutdown in progress";
				default:
					return string.Format("Error code: {0}", ErrorCode);
			}
		}

		public TcpProtocol(string hostName, int servicePort)
		{
			this.hostName = hostName;
			this.servicePort = servicePort;
		}

		public virtual void Login()
		{
			// Reading the first reply here keeps it from being taken as the reply to the first
			// command.
			Connect(HostName, ServicePort);
			Read();
		}

		public virtual void Logout()
		{
			Close();
		}

		/// <summary>
		/// Returns "" at once if no data is waiting. Otherwise it reads one byte at a time,
		/// decoding each byte on its own, until it reaches CR. The byte after CR is read and
		/// discarded, which consumes the LF of a CRLF, so the result holds no line ending. If the
		/// peer closes first, the text read so far is returned.
		/// </summary>
		public string Response()
		{
			string Result = "";
			byte[] Buffer = new byte[1];
			int ReadCount;
			NetworkStream NetworkStream = GetStream();
			if (!EOF())
				do
				{
					ReadCount = NetworkStream.Read(Buffer, 0, Buffer.Length);
					if (ReadCount > 0)
						if (Buffer[0] == 13)
						{
							ReadCount = NetworkStream.Read(Buffer, 0, Buffer.Length);
							return Result;
						}
						else
							Result += TransportEncoding.GetString(Buffer);
				} while (ReadCount > 0);
			return Result;
		}

		/// <summary>
		/// True whenever no bytes are waiting at this moment, so it can be true while the
		/// connection is still open.
		/// </summary>
		public bool EOF()
		{
			return !GetStream().DataAvailable;
		}

		public string Read()
		{
			// Polls every 100 ms for up to ReadTimeOut seconds, then throws TcpProtocolException
			// if nothing has arrived.
			DateTime Finish = DateTime.Now.AddSeconds(ReadTimeOut);
			while (EOF() && DateTime.Now < Finish)
				Thread.Sleep(100);
			if (EOF())
				throw new TcpProtocolException("Waiting for server response timed out.");
			string Result = Response();
			// a reply of several lines ends with the line whose code is not followed by '-'
			while (Result.Length > 3 && Result[3] == '-')
				Result = Read();
			return Result;
		}

		public void Write(string Text)
		{
			// The bytes are written straight to the network stream without buffering.
			byte[] Bytes = TransportEncoding.GetBytes(Text);
			GetStream().Write(Bytes, 0, Bytes.Length);
		}

		public void WriteLine(string Text)
		{
			Write(Text + "\r\n");
		}

		public void SendCommand(string Command, string TraceCommand)
		{
			WriteLine(Command);
			Thread.Sleep(100);
			string Response;
			// Empty lines are skipped, so the status is loaded from the first line that has text.
			do
			{
				Response = Read();
			} while (Response == "");
			if (Status != null)
				Status.Load(Response);
		}

		public void SendCommand(string Command)
		{
			SendCommand(Command, Command);
		}
	}
}
