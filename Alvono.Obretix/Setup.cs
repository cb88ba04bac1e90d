/*
 * Holds the program's configuration from the registry's Setup key, on the local machine or a
 * remote host, and writes it back. Load reads the scalar settings with defaults and builds
 * MailBoxes from the POP3 and SMTP subkeys through MailBoxSetup. Every property setter sets
 * IsChanged, which both Load and Save clear. Save writes all values and saves every mailbox,
 * deletes subkeys no longer backed by a mailbox or router account, and restarts the host service
 * if it is running. The string-array properties gather distinct values across all mailboxes.
 */
using System;
using System.IO;
using System.Collections;
using Microsoft.Win32;
using Alvono.Obretix.Utility;

namespace Alvono.Obretix {
	public class Setup {
		public const string ObretixKey = @"SOFTWARE\Virtual Moon\Obretix";

		private const string SetupKey = "Setup";
		private const string POP3Key = "POP3";
		private const string SMTPKey = "SMTP";
		private const string IntervalValue = "Interval";
		private const string SessionTimeoutValue = "SessionTimeout";
		private const string VerboseValue = "Verbose";
		private const string DisableReportingValue = "DisableReporting";
		private const string DisableConcurrentConnectionsValue = "DisableConcurrentConnections";
		private const string Pop3CommandDelayValue = "Pop3CommandDelay";
		private const string NextMessageDelayValue = "NextMessageDelay";

        /// <summary>
        /// This initial value is replaced by Load, whose default is false.
        /// </summary>
        private bool verboseLog = true;
		public bool VerboseLog {
			get {return verboseLog;}
			set {
				verboseLog = value; 
				isChanged = true;
			}
		}

		private bool disableReporting;
		public bool DisableReporting {
			get {return disableReporting;}
			set {
				disableReporting = value; 
				isChanged = true;
			}
		}
		private bool disableConcurrentConnections;
		public bool DisableConcurrentConnections {
			get {return disableConcurrentConnections;}
			set {
				disableConcurrentConnections = value; 
				isChanged = true;
			}
		}

		private TimeSpan schedulerInterval;
		public TimeSpan SchedulerInterval {
			get {return schedulerInterval;}
			set {
				schedulerInterval = value; 
				isChanged = true;
			}
		}

		private TimeSpan sessionTimeout;
		public TimeSpan SessionTimeout {
			get {return sessionTimeout;}
			set {
				sessionTimeout = value; 
				isChanged = true;
			}
		}

		private TimeSpan pop3CommandDelay;
		public TimeSpan Pop3CommandDelay {
			get {return pop3CommandDelay;}
			set {
				pop3CommandDelay = value; 
				isChanged = true;
			}
		}

		private TimeSpan nextMessageDelay;
		public TimeSpan NextMessageDelay {
			get {return nextMessageDelay;}
			set {
				nextMessageDelay = value; 
				isChanged = true;
			}
		}

		private bool isChanged;
		public bool IsChanged {
			get {return isChanged;}
		}

		private string hostName;
		public string HostName {
			get {return hostName;}
		}

		public string DisplayHostName {get{if (IsLocal) return "My Computer"; else return this.HostName;}}

		private bool isLocal;
		public bool IsLocal {
			get {return isLocal;}
		}

		Hashtable mailboxes;
		public Hashtable MailBoxes {
			get {return mailboxes;}
		}

		RegistryKey root;

		static Setup current = null;

		/// <summary>
		/// Created on first access for the local machine and then shared.
		/// </summary>
		public static Setup Current {
			get {
				if (current == null)
					current = new Setup();
				return current;
			}
		}

		public Setup() {
			isLocal = true;
			hostName = ".";
			root = Registry.LocalMachine;
			Load();
		}

		public Setup(string hostName) {
			isLocal = false;
			this.hostName = hostName;
			// Opens HKEY_LOCAL_MACHINE on the named machine over the network.
			root = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, hostName);
			Load();
		}

		void Load() {
			mailboxes = new Hashtable();
			RegistryKey registry = root.OpenSubKey(Path.Combine(ObretixKey, SetupKey), false);
			// These reads tolerate a missing Setup key, because SafeRegistry then returns the
			// defaults: an interval of 1 minute, a session timeout of 5 minutes and no delays.
			verboseLog = SafeRegistry.ReadBool(registry, VerboseValue, false);
			disableConcurrentConnections = SafeRegistry.ReadBool(registry, DisableConcurrentConnectionsValue, false);
			disableReporting = SafeRegistry.ReadBool(registry, DisableReportingValue, false);
			schedulerInterval = TimeSpan.FromMinutes(SafeRegistry.ReadInt(registry, IntervalValue, 1));
			sessionTimeout = TimeSpan.FromMinutes(SafeRegistry.ReadInt(registry, SessionTimeoutValue, 5));
			pop3CommandDelay = TimeSpan.FromMilliseconds(SafeRegistry.ReadInt(registry, Pop3CommandDelayValue, 0));
			nextMessageDelay = TimeSpan.FromMilliseconds(SafeRegistry.ReadInt(registry, NextMessageDelayValue, 0));
			if (registry != null) {
				using (RegistryKey smtp = registry.OpenSubKey(SMTPKey, false))
				using (RegistryKey pop3 = registry.OpenSubKey(POP3Key, false))
				if ((smtp != null) && (pop3 != null)) {
					foreach (string keyName in pop3.GetSubKeyNames()) {
						MailBox mailbox;
						using (RegistryKey mailboxKey = pop3.OpenSubKey(keyName, false))
							mailbox = MailBoxSetup.Load(new Guid(keyName), mailboxKey, smtp);
						if (mailbox != null)
							MailBoxes.Add(mailbox.Id, mailbox);
					}
				}
				registry.Close();
			}
			isChanged = false;
		}

		void DeleteUnusedEntries(RegistryKey registry) {
			// Keeps subkeys named after a mailbox id, in braced lowercase form, or after a router
			// account id, compared without regard to case. Every other subkey tree is deleted.
			Hashtable subKeyNamesHash = new Hashtable(StringComparer.CurrentCultureIgnoreCase);
			foreach (MailBox mailbox in MailBoxes.Values) {
				subKeyNamesHash.Add(mailbox.Id.ToString("b"), mailbox.Id.ToString("b"));
				foreach (string accountId in mailbox.Router.AccountIds)
					subKeyNamesHash.Add(accountId, accountId);
			}
			foreach (string key in registry.GetSubKeyNames())
				if (!subKeyNamesHash.Contains(key))
					registry.DeleteSubKeyTree(key);
		}

		public void Save() {
			RegistryKey registry = root.CreateSubKey(Path.Combine(ObretixKey, SetupKey));
			// Booleans are stored as the strings True or False, which SafeRegistry.ReadBool parses
			// back.
			registry.SetValue(VerboseValue, VerboseLog);
			registry.SetValue(DisableConcurrentConnectionsValue, disableConcurrentConnections);
			registry.SetValue(DisableReportingValue, disableReporting);
			// Spans are truncated to whole units, so a 90-second interval is saved as 1 minute.
			registry.SetValue(IntervalValue, (int)schedulerInterval.TotalMinutes);
			registry.SetValue(SessionTimeoutValue, (int)sessionTimeout.TotalMinutes);
			registry.SetValue(Pop3CommandDelayValue, (int)pop3CommandDelay.TotalMilliseconds);
			registry.SetValue(NextMessageDelayValue, (int)nextMessageDelay.TotalMilliseconds);
			RegistryKey smtp = registry.CreateSubKey(SMTPKey);
			RegistryKey pop3 = registry.CreateSubKey(POP3Key);
			foreach (MailBox mailbox in MailBoxes.Values)
				MailBoxSetup.Save(mailbox, pop3, smtp);
			// Runs after the mailboxes are saved, so entries for removed mailboxes are deleted.
			DeleteUnusedEntries(pop3);
			DeleteUnusedEntries(smtp);
			pop3.Close();
			smtp.Close();
			registry.Close();

			// A running service is restarted; a stopped or uninstalled one is left alone.
			HostController controller = new HostController(new HostName(hostName));
			if (controller.IsInstalled && controller.IsRunning)
				controller.Restart();

			isChanged = false;
		}

		/// <summary>
		/// Each array property collects distinct values across all mailboxes and sorts them, so
		/// hosts b, a, b give a, b.
		/// </summary>
		public string[] IncomingServers {
			get {
				ArrayList result = new ArrayList();

				foreach (MailBox mailbox in MailBoxes.Values)
					if (!result.Contains(mailbox.Host))
						result.Add(mailbox.Host);

				string[] servers = new string[result.Count];
				result.Sort();
				result.CopyTo(servers);
				return servers;
			}
		}

		public string[] DeliveryAddresses {
			get {
				ArrayList result = new ArrayList();

				foreach (MailBox mailbox in MailBoxes.Values)
					foreach (string address in mailbox.Router.DeliveryAddresses)
						if (!result.Contains(address))
							result.Add(address);

				string[] addresses = new string[result.Count];
				result.Sort();
				result.CopyTo(addresses);
				return addresses;
			}
		}

		public string[] DomainNames {
			get {
				ArrayList result = new ArrayList();

				foreach (MailBox mailbox in MailBoxes.Values)
					foreach (string domainName in mailbox.Router.DomainNames)
						if (!result.Contains(domainName))
							result.Add(domainName);

				string[] domains = new string[result.Count];
				result.Sort();
				result.CopyTo(domains);
				return domains;
			}
		}

		public string[] OutgoingServers {
			get {
				ArrayList result = new ArrayList();

				foreach (MailBox mailbox in MailBoxes.Values)
					foreach (string server in mailbox.Router.OutgoingServers)
						if (!result.Contains(server))
							result.Add(server);

				string[] servers = new string[result.Count];
				result.Sort();
				result.CopyTo(servers);
				return servers;
			}
		}

	}

}
