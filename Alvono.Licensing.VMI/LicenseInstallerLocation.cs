namespace Alvono.Licensing.VMI {
	using System;
	using Microsoft.Win32;
	using System.Xml;

	/// <summary>
	/// Gibt die Position einer Lizenzinstallation.
	/// </summary>
	public class LicenseInstallerLocation {
		private string assemblyLocation;
		private string className;

		/// <summary>
		/// Gibt die Position der Assembly wieder.
		/// </summary>
		public string AssemblyLocation {
			get { return assemblyLocation; }
		}

		/// <summary>
		/// Gibt den vollständigen Namen der Klasse wieder.
		/// </summary>
		public string ClassName {
			get { return className; }
		}

		/// <summary>
		/// Ruft die Position des Lizenzierers für das angegebene Produkt ab.
		/// </summary>
		/// <param name="productId">Die ID des Produkts, von dem die Informationen abgerufen werden sollen.</param>
		public LicenseInstallerLocation(Guid productId) {
			try {
				// XmlConvert formats the GUID without braces, unlike the braced file name in
				// License.Get. The key is opened read-only.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(String.Format(@"Software\Alvono Software\VMI\{0}", XmlConvert.ToString(productId)), false);
				this.assemblyLocation = (string) key.GetValue("AssemblyLocation");
				this.className = (string) key.GetValue("ClassName");
				key.Close();
			} catch (Exception ex) {
				// A missing key leaves key null, so GetValue throws. Every failure surfaces as
				// ApplicationException, with the original as the inner exception.
				throw new ApplicationException(String.Format("Can not load license installer location for product {0}.", productId), ex);
			}
		}
	}
}
