/*
 * Reads typed registry values and returns the default on any exception, including a null key or a
 * missing value.
 */
using Microsoft.Win32;

namespace Alvono.Obretix.Utility
{
	public class SafeRegistry
	{
		public static string ReadString(RegistryKey Registry, string Name, string Default) {
			try {
				return Registry.GetValue(Name, Default).ToString();
			}
			catch
			{
				return Default;
			}
		}

		public static int ReadInt(RegistryKey Registry, string Name, int Default) {
			try {
				// The value must be stored as a DWORD; a string or a QWORD gives the default.
				return (int)Registry.GetValue(Name);
			}
			catch
			{
				return Default;
			}
		}

		public static long ReadLong(RegistryKey Registry, string Name, long Default) {
			try {
				// Only a QWORD unboxes to long.
				return (long)Registry.GetValue(Name);
			}
			catch
			{
				return Default;
			}
		}

		public static bool ReadBool(RegistryKey Registry, string Name, bool Default) {
			try {
				// Accepts 1 or 0 as well as True or False, so both DWORD and string values work.
				string x = Registry.GetValue(Name, Default).ToString();
				try {
					return int.Parse(x) == 1;
				} catch {
					return bool.Parse(x);
				}
			} catch {
				return Default;
			}
		}

	}
}
