/*
 * Tracks the state of a job identified by a GUID in the registry: the static Report methods write
 * it on the local machine, and an Activity instance reads it back, locally or from a remote host.
 * Each job has a key under ActivityKeyPath, with Success and Failure subkeys holding timestamps
 * and counters. Refresh first asks HostController whether the service is installed and running,
 * and reads the registry only if it is. Otherwise Phase holds a fixed not-installed or not-started
 * text. Setting Disabled makes every writer return at once; reading is not affected.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Alvono.Obretix.Utility;

namespace Alvono.Obretix {

	public class Activity {

		bool isActive;
		string phase;
		DateTime entered;

		HostName hostName;
		HostController controller;
		Guid id;

		const string
			NotInstalledText = "service is not installed",
			NotStartedText = "service is not started",
			IdleText = "idle",
			ActivityKey = "Activity",
			SuccessKey = "Success",
			FailureKey = "Failure",
			ActiveValue = "Active",
			StateDescriptionValue = "StateDescription",
			StateEnteredValue = "StateEntered",
			LastValue = "Last",
			CountValue = "Count",
			SizeValue = "Size";

		public Activity(HostName hostName, Guid id) {
			this.hostName = hostName;
			this.controller = new HostController(hostName);
			this.id = id;
			this.Refresh();
		}

		public void Refresh() {
			controller.Refresh();
			if (!controller.IsInstalled) {
				isActive = false;
				phase = NotInstalledText;
				return;
			}
			if (!controller.IsRunning) {
				isActive = false;
				phase = NotStartedText;
				return;
			}
			// For a remote host, the HKEY_LOCAL_MACHINE hive of the named machine is opened over
			// the network.
			RegistryKey root = hostName.IsLocal ? Registry.LocalMachine : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, hostName.ToString());
			RegistryKey registry = root.OpenSubKey(ActivityKeyPath(id), false);
			if (registry != null) {
				// Active is unboxed as a DWORD, where 1 means active; Report writes 1 or 0.
				this.isActive = (int)registry.GetValue(ActiveValue, 0) == 1;
				this.phase = (string)registry.GetValue(StateDescriptionValue, string.Empty);
				try {
					// StateEntered holds a day count as text written in the en-US round-trip
					// format, so the decimal separator is a dot on every machine. A missing or
					// unparsable value falls back to the current time.
					this.entered = new DelphiDateTime(Double.Parse((string)registry.GetValue(StateEnteredValue), System.Globalization.CultureInfo.CreateSpecificCulture("en-US"))).AsDateTime;
				}
				catch {
					this.entered = DateTime.Now;
				}
				finally {
					registry.Close();
				}
			} else {
				// With no key yet for this id, the job counts as inactive with an empty phase.
				isActive = false;
				phase = string.Empty;
				entered = DateTime.Now;
			}
			root.Close();
		}

		public bool IsActive {
			get{return isActive;}
		}

		public string Phase {
			get{return phase;}
		}

		public DateTime Entered {
			get{return entered;}
		}

		static bool disabled = false;
		public static bool Disabled {
			get{return disabled;}
			set{disabled = value;}
		}

		/// <summary>
		/// Yields ObretixKey\Activity\{id}, with the GUID in braced form.
		/// </summary>
		public static string ActivityKeyPath(Guid Id) {
			return Path.Combine(Path.Combine(Setup.ObretixKey, Activity.ActivityKey), Id.ToString("B"));
		}

		static void Report(Guid id, bool activity, string phase) {
			if (Disabled)
				return;
			RegistryKey registry = Registry.LocalMachine.CreateSubKey(ActivityKeyPath(id));
			registry.SetValue(ActiveValue, activity ? 1 : 0);
			registry.SetValue(StateDescriptionValue, phase);
			DelphiDateTime now = new DelphiDateTime(DateTime.Now);
			registry.SetValue(StateEnteredValue, now.Value.ToString("r", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
			registry.Close();
		}

		public static void ReportAction(Guid id, string phase) {
			Report(id, true, phase);
		}

		/// <summary>
		/// Stamps Success\Last with the current time, then marks the job inactive with an idle
		/// phase.
		/// </summary>
		public static void ReportSuccess(Guid Id) {
			if (Disabled)
				return;
			string key = Path.Combine(ActivityKeyPath(Id), Activity.SuccessKey);
			RegistryKey registry = Registry.LocalMachine.CreateSubKey(key);
			DelphiDateTime now = new DelphiDateTime(DateTime.Now);
			registry.SetValue(Activity.LastValue, now.Value.ToString("r", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
			registry.Close();
			Report(Id, false, IdleText + "; completed successfully");
		}

		public static void ReportFailure(Guid Id, Exception e) {
			if (Disabled)
				return;
			string key = Path.Combine(ActivityKeyPath(Id), Activity.FailureKey);
			RegistryKey registry = Registry.LocalMachine.CreateSubKey(key);
			DelphiDateTime now = new DelphiDateTime(DateTime.Now);
			registry.SetValue(Activity.LastValue, now.Value.ToString("r", System.Globalization.CultureInfo.CreateSpecificCulture("en-US")));
			registry.Close();
			// Failures are counted per exception type and message. A subkey named after the type's
			// full name holds one DWORD per message, so a second identical failure raises its
			// value from 1 to 2.
			key = Path.Combine(key, e.GetType().FullName);
			RegistryKey type = Registry.LocalMachine.CreateSubKey(key);
			int count = SafeRegistry.ReadInt(type, e.Message, 0) + 1;
			type.SetValue(e.Message, count);
			type.Close();
			Report(Id, false, string.Format("{0}; failed with {1}", IdleText, e.Message));
		}

		/// <summary>
		/// Adds one message and its size to Success\Count and Success\Size. With Count 4 and Size
		/// 1000 stored, passing 250 gives 5 and 1250. Size is kept as a QWORD so that ReadLong can
		/// read it back as a long.
		/// </summary>
		public static void ReportMessage(Guid Id, long Size) {
			if (Disabled)
				return;
			string key = Path.Combine(ActivityKeyPath(Id), Activity.SuccessKey);
			RegistryKey registry = Registry.LocalMachine.CreateSubKey(key);
			int count = SafeRegistry.ReadInt(registry, Activity.CountValue, 0) + 1;
			registry.SetValue(Activity.CountValue, count);
			long size = SafeRegistry.ReadLong(registry, Activity.SizeValue, 0) + Size;
			registry.SetValue(Activity.SizeValue, size, RegistryValueKind.QWord);
			registry.Close();
		}

	}

}
