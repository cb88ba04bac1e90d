/*
 * Describes one POP3 mailbox to poll and supplies host, port, SSL flag and its own credentials to
 * the POP3 library. For each downloaded message it asks its Router which MailAccount each
 * recipient maps to and drops duplicate destinations. Each remaining destination is wrapped, with
 * the header, the shared message stream and an activity callback, into a Delivery that the session
 * processes.
 */
using System;
using Alvono.Mail.Pop3;
using System.Collections;
using Alvono.Obretix.Mail;
using Alvono.Security;

namespace Alvono.Obretix
{
    /// <summary>
    /// Represents POP3 mailbox.
    /// </summary>
    public class MailBox : IPop3Settings, ICredentials
    {
        private readonly Guid id;
        public bool Disabled;
        public string Name;
        public bool LeaveMessages;
        /// <summary>
        /// Set by MailBoxSetup.Load from the ForwardTo value; it stays null when no forwarding
        /// account is stored.
        /// </summary>
        public IMailRouter Router;
        private string host;
        private int port;
        private bool useSsl;
        private string login;
        private string password;

        public Guid Id
        {
            get { return this.id; }
        }

        public MailBox(Guid id)
        {
            this.id = id;
        }

        public MailBox(string name, string host, int port, bool useSsl,
            string login, string password)
        {
            this.id = Guid.NewGuid();
            this.Name = name;
            this.Host = host;
            this.Port = port;
            this.UseSsl = useSsl;
            this.Login = login;
            this.Password = password;
            this.Disabled = false;
        }

        /// <summary>
        /// Every Delivery gets the same stream. reportActivity lets a long delivery refresh the
        /// session's inactivity clock through Session.protocol_ReportActivity.
        /// </summary>
        public Delivery[] GetDeliveries(Header header, System.IO.Stream stream, EventHandler reportActivity)
        {
            ArrayList destinations = this.GetDestinations(header);

            Delivery[] deliveries = new Delivery[destinations.Count];
            for (int index = 0; index < destinations.Count; index++)
            {
                MailAccount destination = destinations[index] as MailAccount;
                deliveries[index] = new Delivery(this, destination, header, stream, reportActivity);
            }

            return deliveries;
        }

        private ArrayList GetDestinations(Header Header)
        {
            if (this.Router != null)
            {
                // Keyed by destination address and compared without regard to case, so recipients
                // routed to "A@x" and "a@x" yield one delivery; the first account routed for an
                // address is kept.
                Hashtable destinations = new Hashtable(StringComparer.CurrentCultureIgnoreCase);

                MailAccount destination;
                foreach (Address recipient in Header.GetRecipients())
                {
                    destination = this.Router.RouteAddress(recipient);
                    if (destination != null && !destinations.ContainsKey(destination.Address))
                        destinations.Add(destination.Address, destination);
                }
                // The undeliverable fallback is asked only when no recipient produced a
                // destination, for example when every recipient is outside a TemplateRouter's
                // domain.
                if (destinations.Count == 0)
                {
                    destination = this.Router.RouteUndeliverable();
                    if (destination != null)
                        destinations.Add(destination.Address, destination);
                }
                // Hashtable values come back in no defined order, so deliveries need not follow
                // the recipient order.
                return new ArrayList(destinations.Values);
            }
            return null;
        }

        public override string ToString()
        {
            return string.Format("pop3://{0}@{1}:{2}", this.Login, this.Host, this.Port);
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

        public ICredentials Credentials
        {
            // The mailbox serves as its own credentials object.
            get { return this; }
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
            get { return string.Empty; }
        }
    }
}
