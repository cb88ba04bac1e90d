/*
 * Authenticates to SMTP with AUTH LOGIN as a chain of three commands: the verb, then the base64
 * login, then the base64 password. GetNextAuthenticationCommand builds each step from the phase
 * before it.
 */
using System;
using System.Text;
using Alvono.Net;
using Alvono.Security;


namespace Alvono.Mail.Smtp.Commands
{
	internal class AuthLogin : SmtpCommand, IAuthenticationCommand, ICommand
	{
		public enum Phase
		{
			Initialize,
			UserName,
			Password
		}

		private Phase phase;

		public AuthLogin(SmtpProtocol protocol)
			: this(protocol, Phase.Initialize)
		{
		}

		public AuthLogin(SmtpProtocol protocol, Phase phase)
			: base(protocol, "AUTH LOGIN")
		{
			this.phase = phase;
		}

		public override string TraceText
		{
			get
			{
				if (this.phase == Phase.Password)
				{
					// Hides the password step in trace output.
					return new string('*', 8);
				}
				return base.TraceText;
			}
		}

		public void SetCredentials(ICredentials credentials)
		{
			// The Initialize phase keeps the AUTH LOGIN text. The later phases replace it with
			// credentials encoded through the system default encoding.
			switch (this.phase)
			{
			case Phase.UserName:
				this.text = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(credentials.Login));
				break;
			case Phase.Password:
				this.text = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(credentials.Password));
				break;
			}
		}

		public IAuthenticationCommand GetNextAuthenticationCommand()
		{
			switch (this.phase)
			{
			case Phase.Initialize:
				return new AuthLogin((SmtpProtocol)this.Protocol, Phase.UserName);
			case Phase.UserName:
				return new AuthLogin((SmtpProtocol)this.Protocol, Phase.Password);
			}
			// Password is the last phase, so returning null here ends the chain.
			return null;
		}
	}
}
