/*
 * Finds, installs and removes the product's license file in a shared folder under Common Files,
 * either locally or on a remote host through its c$ share. The file is named after ProductId in
 * braced form with a .vmi extension. Load runs at construction and fills details and fileName;
 * Install and Uninstall update both.
 */
using System;
using System.IO;
using System.Collections;

namespace Alvono.Obretix {

	public class ProductLicense {
		Alvono.Licensing.VMI.License details;
		string fileName;
		string folder;
	
		const string
			CommonFolder = "Alvono Software",
			LegacyCommonFolder = "Virtual Moon Shared",
			PIDFolder = "PID";

		public static Guid ProductId = new Guid(0x0693d722, 0x25a1, 0x4dd6, 0x8e, 0x23, 0xaf, 0xc4, 0x5c, 0x9e, 0xbb, 0x43);

		public ProductLicense(HostName hostName) {
			if (hostName.IsLocal) {
				folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
			} else {
				folder = @"\\" + hostName + @"\c$\Program Files\Common Files";
			}
			Load();
		}

		public void Install(string fileName) {
			Alvono.Licensing.VMI.License detailsCandidate = new Alvono.Licensing.VMI.License(fileName);
			// The file is copied only after it parses as valid, and it overwrites any existing key
			// file.
			if (detailsCandidate.IsValid) {
				string destinationFolder = Path.Combine(Path.Combine(folder, CommonFolder), PIDFolder);
				Directory.CreateDirectory(destinationFolder);
				string destinationFile = Path.Combine(destinationFolder, KeyFileName);
				File.Copy(fileName, destinationFile, true);
				details = detailsCandidate;
				this.fileName = destinationFile;
			} else
				throw new ApplicationException(string.Format("License key {0} is invalid or expired.", fileName));
		}

		public void Uninstall() {
			if (IsAvailable) {
				File.Delete(fileName);
				details = null;
			}
		}

		void Load() {
			ArrayList folderNames = new ArrayList();
			folderNames.Add(Path.Combine(Path.Combine(folder, CommonFolder), PIDFolder));
			folderNames.Add(Path.Combine(Path.Combine(folder, LegacyCommonFolder), PIDFolder));
			// The current folder is checked before the legacy one, and the loop stops at the first
			// file found. If neither exists, details stays null and IsAvailable is false.
			for (int count = 0; (details == null) && (count < folderNames.Count); count ++) {
				string fileName = Path.Combine((string)folderNames[count], KeyFileName);
				if (File.Exists(fileName)) {
					details = new Alvono.Licensing.VMI.License(fileName);
					this.fileName = fileName;
				}
			}
		}

		public bool IsAvailable {
			get {return details != null;}
		}

		public bool IsValid {
			get {
				// A license for another product id counts as available but not as valid.
				return (details != null) && details.IsValid && (details.ProductId == ProductId);
			}
		}

		public Alvono.Licensing.VMI.License Details {
			get {return details;}
		}

		string FileName {
			get {
				return fileName;
			}
		}

		string KeyFileName {
			get {return ProductId.ToString("B") + ".vmi";}
		}
	}
}
