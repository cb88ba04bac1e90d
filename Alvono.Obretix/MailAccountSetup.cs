/*
 * Moves a MailAccount between the registry and memory. Load reads each named value from an account
 * key the caller has already opened, falling back to defaults. Save creates or opens a subkey
 * named by the account id in braces under the given SMTP key and writes the same values back.
 * Login and password pass through Encryption's hex helpers in both directions.
 */
using Microsoft.Win32;
using System;
using Alvono.Mail.Smtp;
using Alvono.Obretix.Utility;

namespace Alvono.Obretix
{
    /// <summary>
    /// MailAccountSetup class encapsulates access to a <see cref="MailAccount"/> object,
    /// providing means to load the object from the system registry and save it back there.
    /// </summary>
    public class MailAccountSetup
    {
        public const string EMailValue = "E-mail";
        public const string DisabledValue = "Disabled";
        public const string NameValue = "Name";
        public const string PortValue = "Port";
        public const string UseSslValue = "UseSsl";
        public const string ServerValue = "Server";
        public const string LoginValue = "Login";
        public const string PasswordValue = "Password";

        public static MailAccount Load(Guid Id, RegistryKey Registry)
        {
            // Absent values fall back to empty strings, false flags and the SMTP protocol's
            // default port.
            MailAccount account = new MailAccount(Id);
            account.Address = SafeRegistry.ReadString(Registry, EMailValue, "");
            account.Disabled = SafeRegistry.ReadBool(Registry, DisabledValue, false);
            account.Name = SafeRegistry.ReadString(Registry, NameValue, "");
            account.Port = SafeRegistry.ReadInt(Registry, PortValue, SmtpProtocol.DefaultPort);
            account.Host = SafeRegistry.ReadString(Registry, ServerValue, "");
            // A missing value reads as "" before it is passed to DecryptHex.
            account.Login = Encryption.DecryptHex(SafeRegistry.ReadString(Registry, LoginValue, ""));
            account.Password = Encryption.DecryptHex(SafeRegistry.ReadString(Registry, PasswordValue, ""));
            account.UseSsl = SafeRegistry.ReadBool(Registry, UseSslValue, false);
            return account;
        }

        public static void Save(MailAccount account, RegistryKey registrySmtp)
        {
            // The "B" format gives the braced id, the same text MailBoxSetup later passes to
            // OpenSubKey. CreateSubKey opens an existing key, so saving again overwrites the
            // account in place.
            RegistryKey registry = registrySmtp.CreateSubKey(account.Id.ToString("B"));
            registry.SetValue(EMailValue, account.Address);
            registry.SetValue(DisabledValue, (account.Disabled ? 1 : 0));
            registry.SetValue(NameValue, account.Name);
            registry.SetValue(PortValue, account.Port);
            registry.SetValue(ServerValue, account.Host);
            registry.SetValue(LoginValue, Encryption.EncryptHex(account.Login));
            registry.SetValue(PasswordValue, Encryption.EncryptHex(account.Password));
            // UseSsl is a bool, so SetValue stores its text form, whereas Disabled above is
            // written as the integer 0 or 1.
            registry.SetValue(UseSslValue, account.UseSsl);
            registry.Close();
        }
    }
}
