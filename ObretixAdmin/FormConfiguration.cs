/*
 * Keeps per-form settings for the current user in the registry. The constructor loads every value
 * under the form's key into an in-memory table, and the getters read from that table with
 * caller-supplied defaults. Set changes only the table, and nothing reaches the registry until
 * Save is called.
 */
using System;
using Microsoft.Win32; 

namespace Alvono.Obretix.AdministrationApplication
{
	public class FormConfiguration
	{
		private System.Collections.Hashtable values;
		private string formName;
		/// <summary>
		/// {0} is replaced by the form name, giving one subkey per form.
		/// </summary>
		private string KeyName = "Software\\Alvono Software\\Obretix\\UI\\{0}";

		public FormConfiguration(string formName)
		{
			this.formName = formName;
			// Case-insensitive keys match how registry value names are compared, so "Width" and
			// "width" are the same entry.
			values = new System.Collections.Hashtable(StringComparer.CurrentCultureIgnoreCase);
			RegistryKey rkFormKey = Registry.CurrentUser.OpenSubKey(string.Format(KeyName, formName), false);

			// A missing key means nothing has been saved yet, and every getter then returns its
			// default.
			if (rkFormKey != null)
			{

				foreach (string name in rkFormKey.GetValueNames())
				{
					values.Add(name, rkFormKey.GetValue(name));
				}

				rkFormKey.Close();


			}
		}

		public string GetString(string valueName, string defaultValue)
		{
			if (values.Contains(valueName))
			{
				return (string)values[valueName];
			}
			else
			{
				return defaultValue;
			}
		}

		public bool GetBool(string valueName, bool defaultValue)
		{
			// A missing value makes the default round-trip through ToString and Parse. A stored
			// string must read "True" or "False" in any case, or Parse throws.
			return bool.Parse(GetString(valueName, defaultValue.ToString()));
		}

		public int GetInt(string valueName, int defaultValue)
		{
			if (values.Contains(valueName))
			{
				return (int)values[valueName];
			}
			else
			{
				return defaultValue;
			}
		}

		public void Set(string valueName, object value)
		{
			if (values.Contains(valueName))
			{
				values[valueName] = value;
			}
			else
			{
				values.Add(valueName, value);
			}
		}

		public void Save()
		{
			// CreateSubKey opens the key for writing and creates it on the first save.
			RegistryKey rkFormKey = Registry.CurrentUser.CreateSubKey(string.Format(KeyName, formName));

			foreach (string valueName in values.Keys)
			{
				rkFormKey.SetValue(valueName, values[valueName]);
			}

			rkFormKey.Close();
		}
	}
}
