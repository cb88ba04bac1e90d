/*
 * Writes a message to trace output and to the Windows event log under the given source.
 * Information entries are dropped unless Verbose is on, which it is by default.
 */
using System.Diagnostics;

namespace Alvono.Obretix {

	public class Log {
		private static bool verbose;

		public static bool Verbose {
			get {
				return verbose;
			}
			set {
				verbose = value;
			}
		}

		static Log()
		{
			verbose = true;
		}

		public static void Report(string source, string message, EventLogEntryType type) {
			if ((type == EventLogEntryType.Information) && !Verbose)
				return;
			Trace.WriteLine(string.Format("{0} {1}: {2}", System.DateTime.Now, type, message));
			EventLog.WriteEntry(source, message, type);
		}

	}
}
