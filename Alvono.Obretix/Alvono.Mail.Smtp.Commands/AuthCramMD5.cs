/*
 * Authenticates to SMTP with CRAM-MD5 in two commands. The first sends AUTH CRAM-MD5 and decodes
 * the server's base64 challenge. The second replaces its own text with the login and the hex
 * HMAC-MD5 of that challenge, keyed by the password and base64-encoded.
 */
using System;
using System.Text;
using Alvono.Security;
using Alvono.Net;


namespace Alvono.Mail.Smtp.Commands
{
	internal class AuthCramMD5 : SmtpCommand, IAuthenticationCommand, ICommand
	{
		public enum Phase
		{
			Initialize,
			Digest
		}

		private Phase phase;
		private byte[] digest;

		public AuthCramMD5(SmtpProtocol protocol)
			: this(protocol, Phase.Initialize)
		{
		}

		public AuthCramMD5(SmtpProtocol protocol, byte[] digest)
			: this(protocol, Phase.Digest)
		{
			this.digest = digest;
		}

		public AuthCramMD5(SmtpProtocol protocol, Phase phase)
			: base(protocol, "AUTH CRAM-MD5")
		{
			this.phase = phase;
		}

		public override void OnExecuted()
		{
			base.OnExecuted();
			if (this.phase == Phase.Initialize)
			{
				// The challenge is the message text of the 334 reply, which SmtpCommand accepts
				// because its code is below 400.
				this.digest = Convert.FromBase64String(this.Message);
			}
		}

		public void SetCredentials(ICredentials credentials)
		{
			// In the Initialize phase this method does nothing, so the verb text is sent
			// unchanged.
			if (this.phase == Phase.Digest)
			{
				var transform = new System.Security.Cryptography.HMACMD5(System.Text.Encoding.Default.GetBytes(credentials.Password));
				// Produces lowercase hex with the dashes removed, so the bytes 0A 1B become
				// "0a1b".
				string hash = BitConverter.ToString(transform.ComputeHash(this.digest)).Replace("-", "").ToLower();
				this.text = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(credentials.Login + " " + hash));
			}
		}

		public IAuthenticationCommand GetNextAuthenticationCommand()
		{
			if (this.phase == Phase.Initialize)
			{
				// Hands the decoded challenge to the digest phase that runs next.
				return new AuthCramMD5((SmtpProtocol)this.Protocol, this.digest);
			}
			return null;
		}
	}
}
