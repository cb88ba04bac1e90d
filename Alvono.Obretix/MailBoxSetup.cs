/*
 * Loads a MailBox from its registry key, rebuilds its router from account keys under the SMTP key,
 * and saves it back. ForwardTo holds the braced id of the destination account. If that account's
 * address contains an asterisk, a TemplateRouter is built, adding the account named by
 * UndeliverablesTo when present; otherwise a MailBoxRouter is built. Save writes the mailbox
 * values and router ids, then has the router save its own accounts under the separate SMTP key.
 */
using Microsoft.Win32;
using Alvono.Mail.Pop3;
using Alvono.Obretix.Utility;

namespace Alvono.Obretix
{
     /// <summary>
     /// MailBoxSetup class encapsulates access to a <see cref="MailBox"/> object,
     /// providing means to load the object from the system registry and save it back there.
     /// </summary>
    public class MailBoxSetup
    {
        public const string DisabledValue = "Disabled";
        public const string LoginValue = "Login";
        public const string ForwardToValue = "ForwardTo";
        public const string NameValue = "Name";
        public const string PasswordValue = "Password";
        public const string PortValue = "Port";
        public const string UseSslValue = "UseSsl";
        public const string ServerValue = "Server";
        public const string UndeliverablesToValue = "UndeliverablesTo";
        public const string DoNotClean = "DoNotClean";

        public static MailBox Load(System.Guid Id, RegistryKey Registry, RegistryKey RegistrySMTP)
        {
            // If either key is missing, the result is null rather than a partly filled mailbox.
            if (Registry != null && RegistrySMTP != null)
            {
                MailBox mailbox = new MailBox(Id);
                mailbox.Disabled = SafeRegistry.ReadBool(Registry, DisabledValue, false);
                mailbox.Login = Encryption.DecryptHex(SafeRegistry.ReadString(Registry, LoginValue, ""));
                mailbox.Name = SafeRegistry.ReadString(Registry, NameValue, "");
                mailbox.Password = Encryption.DecryptHex(SafeRegistry.ReadString(Registry, PasswordValue, ""));
                mailbox.Port = SafeRegistry.ReadInt(Registry, PortValue, Pop3Protocol.DefaultPort);
                mailbox.Host = SafeRegistry.ReadString(Registry, ServerValue, "");
                // DoNotClean maps to LeaveMessages, which makes Session keep delivered messages on
                // the server.
                mailbox.LeaveMessages = SafeRegistry.ReadBool(Registry, DoNotClean, false);
                mailbox.UseSsl = SafeRegistry.ReadBool(Registry, UseSslValue, false);
                string id = SafeRegistry.ReadString(Registry, ForwardToValue, "");
                // With no ForwardTo value the mailbox is returned without a Router.
                if (id != "")
                {
                    MailAccount dest;
                    // The stored id is both the subkey name and the Guid text; the account key is
                    // opened read-only and disposed as soon as the account is read.
                    using (RegistryKey accountKey = RegistrySMTP.OpenSubKey(id, false))
                        dest = MailAccountSetup.Load(new System.Guid(id), accountKey);
                    // The destination account's address decides the router type: with an asterisk,
                    // recipients are matched by domain; without one, everything goes to that
                    // single account.
                    if (dest.IsDynamic)
                    {
                        string undelivId = SafeRegistry.ReadString(Registry, UndeliverablesToValue, "");
                        if (undelivId != "")
                        {
                            MailAccount undeliverableDest;
                            using (RegistryKey accountKey = RegistrySMTP.OpenSubKey(undelivId, false))
                                undeliverableDest = MailAccountSetup.Load(new System.Guid(undelivId), accountKey);
                            // The undeliverable account receives messages for which the template
                            // matched no recipient.
                            mailbox.Router = new TemplateRouter(dest, undeliverableDest);
                        }
                        else
                            mailbox.Router = new TemplateRouter(dest);
                    }
                    else
                        mailbox.Router = new MailBoxRouter(dest);
                }
                return mailbox;
            }
            return null;
        }

        public static void Save(MailBox mailbox, RegistryKey registryPop3, RegistryKey registrySmtp)
        {
            // Mailbox values go under the POP3 key in a subkey named by the braced mailbox id,
            // mirroring how Load is given that key.
            RegistryKey registry = registryPop3.CreateSubKey(mailbox.Id.ToString("B"));
            registry.SetValue(DisabledValue, (mailbox.Disabled ? 1 : 0));
            registry.SetValue(LoginValue, Encryption.EncryptHex(mailbox.Login));
            registry.SetValue(NameValue, mailbox.Name);
            registry.SetValue(PasswordValue, Encryption.EncryptHex(mailbox.Password));
            registry.SetValue(PortValue, mailbox.Port);
            registry.SetValue(ServerValue, mailbox.Host);
            // Save expects a Router. For a TemplateRouter the Id is the template account's id, so
            // the next Load finds the template through ForwardTo.
            registry.SetValue(ForwardToValue, mailbox.Router.Id);
            registry.SetValue(DoNotClean, mailbox.LeaveMessages);
            registry.SetValue(UseSslValue, mailbox.UseSsl);
            // Only a TemplateRouter with an undeliverable account writes UndeliverablesTo.
            if (mailbox.Router is TemplateRouter && ((TemplateRouter)mailbox.Router).Undeliverable != null)
                registry.SetValue(UndeliverablesToValue, ((TemplateRouter)mailbox.Router).Undeliverable.Id.ToString("B"));
            registry.Close();

            // Save destinations
            mailbox.Router.Save(registrySmtp);
        }
    }
}
