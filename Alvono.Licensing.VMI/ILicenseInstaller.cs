namespace Alvono.Licensing.VMI {
	/// <summary>
	/// Gibt eine Schnittstelle für Programme an, die Lizenzdateien einlesen.
	/// </summary>
	public interface ILicenseInstaller {
		/// <summary>
		/// Installiert eine Lizenz.
		/// </summary>
		/// <param name="fileName">Die zu installierende Datei.</param>
		void InstallLicenseKey(string fileName);
	}
}
