/*
 * Exception raised for bad or missing protocol replies. Its message starts with the connection's
 * description.
 */
using System;

namespace Alvono.Net
{
	public class ProtocolException : ApplicationException
	{
		public ProtocolException(string message, TextProtocol protocol)
			: base(string.Format("Connection to {0} reported protocol error. {1}", protocol, message))
		{
		}
	}
}
