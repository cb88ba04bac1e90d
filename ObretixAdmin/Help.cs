/*
 * Finds the help and license files in the folder of the running assembly and opens the help file's
 * contents or index for a parent control. The class has only static members, and its private
 * constructor prevents instances.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Alvono.Obretix.AdministrationApplication
{
	public class Help
	{
		private const string BaseLicenseFileName = "License.en.txt";
		private const string BaseHelpFileName = "Help.en.chm";

		public static void ShowContents(Control parent)
		{
			// Fully qualified because this class's own name hides System.Windows.Forms.Help.
			System.Windows.Forms.Help.ShowHelp(parent, HelpFileName);
		}

		public static void ShowIndex(Control parent)
		{
			System.Windows.Forms.Help.ShowHelpIndex(parent, HelpFileName);
		}

		private static string ApplicationFolder
		{
			get
			{
				// CodeBase is a file URI. LocalPath turns it into a file system path, and its
				// directory is the folder used for both files.
				string fileName = new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
				return Path.GetDirectoryName(fileName);

			}
		}
		public static string HelpFileName
		{
			get

			{

				return Path.Combine(ApplicationFolder, BaseHelpFileName);
			}
		}

		public static string LicenseFileName
		{
			get

			{
				return Path.Combine(ApplicationFolder, BaseLicenseFileName);
			}
		}

		private Help()
		{
		}
	}
}
