/*
 * Sends EHLO with the local host name. From the AUTH line of the reply it picks an authentication
 * command for SmtpProtocol to run.
 */
using System;
using System.Net;
using System.Collections.Generic;
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal sealed class Ehlo : SmtpCommand
	{
		private const string CommandTemplate = "EHLO {0}";
		private const string AuthVerb = "AUTH";
		IAuthenticationCommand authenticationCommand;

		public Ehlo(SmtpProtocol protocol)
			: base(protocol, string.Format(CommandTemplate, Dns.GetHostName()))
		{
		}

		public override void OnExecuted()
		{
			base.OnExecuted();
			foreach (string item in this.Response)
			{
				SmtpResponseLine responseLine = new SmtpResponseLine(item);
				// Matches any successful reply line whose first word contains AUTH, ignoring case.
				// Example: "250-AUTH LOGIN PLAIN" gives the fields AUTH, LOGIN and PLAIN.
				if (responseLine.IsOK && responseLine.Fields.Length >= 2
					&& responseLine.Fields[0].IndexOf(AuthVerb, StringComparison.InvariantCultureIgnoreCase) >= 0)
				{
					this.SelectAuthenticationCommand(responseLine.Fields);
				}
			}
		}

		private void SelectAuthenticationCommand(string[] arguments)
		{
			var mechanisms = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			for (int index = 1; index < arguments.Length; index++)
			{
				// A mechanism listed twice, even with different casing, makes Dictionary.Add throw
				// ArgumentException.
				mechanisms.Add(arguments[index], arguments[index]);
			}

			// The preference order is CRAM-MD5, then PLAIN, then LOGIN. If none of these is
			// offered the field is left as it was, so it stays null unless an earlier line set it.
			if (mechanisms.ContainsKey("CRAM-MD5"))
			{
				this.authenticationCommand = new AuthCramMD5((SmtpProtocol)this.Protocol);
			}
			else if (mechanisms.ContainsKey("PLAIN"))
			{
				this.authenticationCommand = new AuthPlain((SmtpProtocol)this.Protocol);
			}
			else if (mechanisms.ContainsKey("LOGIN"))
			{
				this.authenticationCommand = new AuthLogin((SmtpProtocol)this.Protocol);
			}
		}

		public IAuthenticationCommand AuthenticationCommand
		{
			get
			{
				return this.authenticationCommand;
			}
		}
	}
}
