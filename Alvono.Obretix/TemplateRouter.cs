/*
 * MailBoxStatistic pairs a mailbox's message count with its total size for sessions.
 * TemplateRouter builds a destination for each recipient from a template account: a recipient
 * whose domain matches the template address's domain is sent through the template's server and
 * credentials to that recipient's own address. When no recipient matches, the optional
 * undeliverable account receives the message. The router's properties list the domains, servers
 * and braced ids of both accounts, and Save stores both under the SMTP key.
 */
using Microsoft.Win32;
using Alvono.Obretix.Mail;
using System;

namespace Alvono.Obretix
{
    /// <summary>
    /// Status information about message box content.
    /// </summary>
    public struct MailBoxStatistic
    {
        public int Count;
        /// <summary>
        /// Total size, held as long, summed over all messages.
        /// </summary>
        public long Size;

        public MailBoxStatistic(int count, long size)
        {
            this.Count = count;
            this.Size = size;
        }
    }

    /// <summary>
    /// TemplateRouter encaptures simple dynamic message routing logic using one MailAccount
    /// for all incoming messages.
    /// </summary>
    public class TemplateRouter : IMailRouter
    {
        private MailAccount template;
        private MailAccount undeliverable;

        public string Id
        {
            // The template's id is the value MailBoxSetup writes as ForwardTo and reads back to
            // rebuild this router.
            get { return this.template.Id.ToString("B"); }
        }

        public MailAccount Template
        {
            get { return this.template; }
        }

        public MailAccount Undeliverable
        {
            get { return this.undeliverable; }
        }

        // IMailRouter methods

        public string[] DeliveryAddresses
        {
            get
            {
                // The template's address is a pattern, so only the undeliverable account
                // contributes a fixed address; without one the list is empty.
                if (this.undeliverable != null)
                    return new string[] { this.undeliverable.Address };
                else
                    return new string[0];
            }
        }

        public string[] DomainNames
        {
            get
            {
                // Both lists below include the undeliverable account's domain or host only when
                // one is configured.
                if (this.undeliverable != null)
                    return new string[] { this.template.DomainName, this.undeliverable.DomainName };
                else
                    return new string[] { this.template.DomainName };
            }
        }

        public string[] OutgoingServers
        {
            get
            {
                if (this.undeliverable != null)
                    return new string[] { this.template.Host, this.undeliverable.Host };
                else
                    return new string[] { this.template.Host };
            }
        }

        public string[] AccountIds
        {
            get 
            {
                if (this.undeliverable != null)
                    return new string[] { this.template.Id.ToString("B"), this.undeliverable.Id.ToString("B") };
                else
                    return new string[] { this.template.Id.ToString("B") }; 
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateRouter"/> class.
        /// </summary>
        public TemplateRouter(MailAccount template)
            : this(template, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateRouter"/> class.
        /// </summary>
        public TemplateRouter(MailAccount template, MailAccount undeliverable)
        {
            this.template = template;
            this.undeliverable = undeliverable;
        }

        MailAccount IMailRouter.RouteAddress(Address address)
        {
            Address addrTemplate = new Address(this.Template.Name, this.Template.Address);
            if (addrTemplate.Domain.ToLower() == address.Domain.ToLower())
                return new MailAccount(address.Display, this.Template.Host, this.Template.Port,
                    this.Template.UseSsl, address.Value) { Login = this.Template.Login, Password = this.Template.Password };
            else
                return null;
        }

        MailAccount IMailRouter.RouteUndeliverable()
        {
            // Returns null when no undeliverable account is set, which leaves MailBox with an
            // empty destination list.
            if (this.Undeliverable != null)
                return this.Undeliverable;
            else
                return null;
        }

        public void Save(RegistryKey registrySmtp)
        {
            // Only the template and undeliverable accounts are stored; the per-recipient accounts
            // built by RouteAddress are never saved.
            if (this.template != null)
                MailAccountSetup.Save(this.template, registrySmtp);
            if (this.undeliverable != null)
                MailAccountSetup.Save(this.undeliverable, registrySmtp);
        }
    }
}
