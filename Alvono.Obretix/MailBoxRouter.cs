/*
 * Sends every recipient, and every undeliverable message, of a mailbox to one fixed MailAccount.
 * Its properties report that account's address, domain, server and braced id. Id is the account
 * id, which MailBoxSetup stores as the mailbox's ForwardTo value, and Save persists the account
 * under the SMTP key.
 */
using Microsoft.Win32;
using Alvono.Obretix.Mail;

namespace Alvono.Obretix
{
    /// <summary>
    /// MailBoxRouter class encaptures the simplest routing logic - delivering all incoming messages
    /// to the one specified MailAccount.
    /// </summary>
    public class MailBoxRouter : IMailRouter
    {
        private MailAccount account;

        public string Id
        {
            get { return this.account.Id.ToString("B"); }
        }

        public MailAccount Account
        {
            get { return this.account; }
        }

        // IMailRouter methods

        public string[] DeliveryAddresses
        {
            get { return new string[] { this.account.Address }; }
        }

        public string[] DomainNames
        {
            get { return new string[] { this.account.DomainName }; }
        }

        public string[] OutgoingServers
        {
            get { return new string[] { this.account.Host }; }
        }

        public string[] AccountIds
        {
            get { return new string[] { this.account.Id.ToString("B") }; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MailBoxRouter"/> class.
        /// </summary>
        public MailBoxRouter(MailAccount account)
        {
            this.account = account;
        }

        MailAccount IMailRouter.RouteAddress(Address Address)
        {
            // The recipient is ignored, so every recipient maps to the same account and MailBox's
            // de-duplication by address leaves one delivery per message.
            return this.Account;
        }

        MailAccount IMailRouter.RouteUndeliverable()
        {
            return this.Account;
        }

        public void Save(RegistryKey registrySmtp)
        {
            // With no account, nothing is written.
            if (this.account != null)
                MailAccountSetup.Save(this.account, registrySmtp);
        }
    }
}
