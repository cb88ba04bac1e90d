/*
 * Holds one SMTP destination: server, port, SSL flag, sender address and credentials, handed to
 * the mail library through ISmtpSettings and ICredentials. The address is also turned into an
 * Address for encoding. An asterisk in the address marks the account as a template for dynamic
 * routing. DomainName takes the part after the @ for the routers' domain lists.
 */
using System;
using Alvono.Mail.Smtp;
using Alvono.Security;
using Alvono.Obretix.Mail;

namespace Alvono.Obretix
{
    /// <summary>
    /// Represents SMTP mail account suitable for sending mail via an SMTP server.
    /// </summary>
    public class MailAccount : ISmtpSettings, ICredentials
    {
        private readonly Guid id;
        public bool Disabled;
        public string Name;
        private string host;
        private int port;
        private bool useSsl;
        public string Address;
        private string login;
        private string password;

        public Guid Id
        {
            get { return this.id; }
        }

        public string Host
        {
            get { return this.host; }
            set { this.host = value; }
        }

        public int Port
        {
            get { return this.port; }
            set
            {
                // Accepts 0 to 65535, the range of an unsigned 16-bit port; 70000 throws. The full
                // constructor assigns through this setter, so a bad port aborts construction.
                if (value < 0 || value > ushort.MaxValue)
                    throw new ArgumentOutOfRangeException("Port");
                this.port = value;
            }
        }

        public bool UseSsl
        {
            get { return this.useSsl; }
            set { this.useSsl = value; }
        }

        public bool IsDynamic
        {
            // Any asterisk makes the account a template, and MailBoxSetup then builds a
            // TemplateRouter instead of a MailBoxRouter. Address must be assigned first, because
            // the Guid constructor leaves it null.
            get { return this.Address.IndexOf("*") >= 0; }
        }

        public string DomainName
        {
            get 
            {
                int index = this.Address.IndexOf("@");
                if (index > 0 && index < this.Address.Length - 1)
                    return this.Address.Substring(index + 1);
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailAccount"/> class.
        /// </summary>
        public MailAccount(Guid id)
        {
            // Only the id is set; strings stay null and the port stays 0 until a loader such as
            // MailAccountSetup.Load fills them in.
            this.id = id;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailAccount"/> class.
        /// </summary>
        public MailAccount(string name, string host, int port, bool useSsl, string address)
        {
            // A fresh random id, which later becomes the account's registry subkey name when it is
            // saved.
            this.id = Guid.NewGuid();
            this.Name = name;
            this.Host = host;
            this.Port = port;
            this.UseSsl = useSsl;
            this.Address = address;
            // Credentials start as empty strings rather than null.
            this.login = string.Empty;
            this.password = string.Empty;
        }

        public Address GetAddress()
        {
            return new Address(this.Name, this.Address);
        }

        public override string ToString()
        {
            return this.GetAddress().Encode();
        }

        public string Login
        {
            get { return this.login; }
            set { this.login = value; }
        }

        public string Password
        {
            get { return this.password; }
            set { this.password = value; }
        }

        public string Domain
        {
            // These credentials never carry a domain.
            get { return string.Empty; }
        }
    }
}
