using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Xml;
using Alvono.Obretix.Utility;

namespace Alvono.Obretix
{
    /// <summary>
    /// MessageRecords class provides access for records pertinent to message transfer status.
    /// </summary>
    public class MessageRecords
    {
        private Guid mailboxId;
        private string uniqueId;

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageRecords"/> class.
        /// </summary>
        public MessageRecords(Guid mailboxId, string uniqueId)
        {
            this.mailboxId = mailboxId;
            this.uniqueId = uniqueId;
        }

        /// <summary>
        /// Gets or sets completion status of this message transfer.
        /// </summary>
        /// <value><c>true</c> if transfer was successfully completed; otherwise, <c>false</c>.</value>
        public bool IsCompleted
        {
            get
            {
                // With a null unique id, reads return false and writes do nothing.
                if (this.uniqueId == null)
                    return false;
                using (RegistryKey registry = this.OpenRegistry(false))
                    return SafeRegistry.ReadBool(registry, string.Empty, false);
            }
            set
            {
                if (this.uniqueId != null)
                {
                    RegistryKey registry = this.OpenRegistry(true);
                    // An empty name sets the key's default value.
                    registry.SetValue(string.Empty, value);
                    registry.Close();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Boolean"/> with the specified quilified address.
        /// </summary>
        public bool this[string address]
        {
            get
            {
                if (this.uniqueId == null)
                    return false;
                using (RegistryKey registry = this.OpenRegistry(false))
                    return SafeRegistry.ReadBool(registry, address, false);
            }
            set
            {
                if (this.uniqueId != null)
                {
                    RegistryKey registry = this.OpenRegistry(true);
                    registry.SetValue(address, value);
                    registry.Close();
                }
            }
        }

        /// <summary>
        /// Writable opens create the key when it is missing; read-only opens do not.
        /// </summary>
        private RegistryKey OpenRegistry(bool writable)
        {
            string path = RegistryPath(this.mailboxId) + "\\" + this.uniqueId;
            if (writable)
                return Registry.LocalMachine.CreateSubKey(path);
            else
                return Registry.LocalMachine.OpenSubKey(path, false);
        }

        private static string RegistryPath(Guid mailboxId)
        {
            // XmlConvert writes the Guid without braces, unlike the "B" ids in the setup keys.
            return Setup.ObretixKey + "\\Records\\" + XmlConvert.ToString(mailboxId);
        }

        /// <summary>
        /// Completely clears the records for a mailbox.
        /// </summary>
        public static void Clear(Guid mailboxId)
        {
            // CreateSubKey lets this run even when no records exist. Message subkeys are deleted,
            // and the mailbox key remains.
            RegistryKey registry = Registry.LocalMachine.CreateSubKey(RegistryPath(mailboxId));
            foreach (string keyName in registry.GetSubKeyNames())
                registry.DeleteSubKeyTree(keyName);
            registry.Close();
        }

        /// <summary>
        /// Clears all outdated information.
        /// </summary>
        /// <param name="mailboxId">The mailbox id.</param>
        /// <param name="existingMessageIds">The existing message ids.</param>
        public static void Clear(Guid mailboxId, Dictionary<string, bool> existingMessageIds)
        {
            // Keeps only subkeys whose names are keys in existingMessageIds; the bool values are
            // not read.
            using (RegistryKey registry = Registry.LocalMachine.CreateSubKey(RegistryPath(mailboxId)))
            {
                foreach (string keyName in registry.GetSubKeyNames())
                    if (!existingMessageIds.ContainsKey(keyName))
                        registry.DeleteSubKeyTree(keyName);
            }
        }
    }
}
