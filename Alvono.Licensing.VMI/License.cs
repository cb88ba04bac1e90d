namespace Alvono.Licensing.VMI {
	using System;
	using System.IO;

	/// <summary>
	/// Gibt die Definition einer VMI-Lizenz wieder.
	/// </summary>
	public class License {
		private const int MaxProductName = 80;
		/// <summary>
		/// Gibt die Maximallänge des Lizenzierten Namens wieder.
		/// </summary>
		public const int MaxName = 65;
		private const int DataSize = 325;
		/// <summary>
		/// Der GUID der Lizenz.
		/// </summary>
		public Guid Id;
		/// <summary>
		/// Der GUID der zugrundeliegenden Bestellung.
		/// </summary>
		public Guid OrderId;
		/// <summary>
		/// Der Name des lizenzierten Produkts.
		/// </summary>
		public String ProductName;
		/// <summary>
		/// Der GUID des lizenzierten Produkts.
		/// </summary>
		public Guid ProductId;
		/// <summary>
		/// Der lizenzierte Name.
		/// </summary>
		public String Name;
		/// <summary>
		/// Das Startdatum der Lizenz.
		/// </summary>
		public DateTime Start;
		/// <summary>
		/// Das Ablaufdatum der Lizenz.
		/// </summary>
		/// <remarks>Wenn das Ablaufdatum nicht gesetzt ist, ist die Lizenz unaufhörlich gültig.</remarks>
		public DateTime End;
		/// <summary>
		/// Die lizenzierte Anzahl an Benutzern oder Geräten.
		/// </summary>
		public ushort Count;
		/// <summary>
		/// Der Lizenzierungscode.
		/// </summary>
		public Guid Code;
		private bool isValid;

		/// <summary>
		/// Ruft die Lizenz für das angegebene Produkt ab.
		/// </summary>
		/// <param name="productId">Der GUID des Produkts, dessen Lizenz abgerufen werden soll.</param>
		/// <returns>Die geladene Lizenz.</returns>
		public static License Get(Guid productId) {
			try {
				// The file name is the product GUID in braced form, inside the common program
				// files folder.
				return new License(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), String.Format(@"Virtual Moon Shared\PID\{0}.vmi", productId.ToString("B"))));
			} catch {
				return new License();
			}
		}

		/// <summary>
		/// Ruft einen Wert ab, der bestimmt, ob diese Lizenz unendlich gültig ist.
		/// </summary>
		public bool IsUnlimited {
			get { return this.End == DateTime.MinValue; }
		}

		/// <summary>
		/// Ruft einen Wert ab, der bestimmt, ob die Startzeit der Lizenz bereits erreicht ist.
		/// </summary>
		public bool IsStartValid {
			get { return DateTime.Now >= this.Start; }
		}

		/// <summary>
		/// Ruft einen Wert ab, der bestimmt, ob die Lizenz noch gültig ist.
		/// </summary>
		public bool IsEndValid {
			get { return this.IsUnlimited || DateTime.Now <= this.End; }
		}

		/// <summary>
		/// Ruft einen Wert ab, der bestimmt, ob die Lizenz gültig ist.
		/// </summary>
		public bool IsValid {
			// An empty license has Start and End at MinValue, so it passes both date checks and
			// fails only on isValid.
			get { return this.isValid && this.IsStartValid && this.IsEndValid; }
		}

		/// <summary>
		/// Erstellt eine neue Instanz der License-Klasse.
		/// </summary>
		public License() {}

		/// <summary>
		/// Erstellt eine neue Instanz der License-Klasse.
		/// </summary>
		/// <param name="certificate">Das zu verwendende Zertifikat.</param>
		public License(LicenseCertificate certificate) {
			// The 325 chunks give 325 bytes, which is exactly Load's layout: 1 + 39 + 39 + 81 + 39
			// + 66 + 8 + 8 + 2 + 39 + 1 + 2.
			Load(certificate.Decode(License.DataSize).ToStream());
		}

		/// <summary>
		/// Erstellt eine neue Instanz der License-Klasse.
		/// </summary>
		/// <param name="fileName">Datei, aus der die Lizenz geladen werden soll.</param>
		public License(string fileName) : this(new LicenseCertificate(fileName)) {}

		/// <summary>
		/// Lädt die Lizenz aus dem gegebenen <c>Stream</c>.
		/// </summary>
		/// <param name="stream">Der zu verwendende <c>Stream</c>.</param>
		public void Load(Stream stream) {
			stream.Seek(0, SeekOrigin.Begin);
			DelphiBinaryReader reader = new DelphiBinaryReader(stream);
			// The first byte is read and then dropped from the sum by the reset. It is the one
			// chunk byte stored without XOR.
			reader.ReadByte();
			reader.Checksum.Reset();
			Id = reader.ReadGuid();
			OrderId = reader.ReadGuid();
			// ProductName bytes are left out of the checksum, so editing the name does not change
			// it.
			reader.Checksum.Lock();
			ProductName = reader.ReadString(MaxProductName);
			reader.Checksum.Unlock();
			ProductId = reader.ReadGuid();
			Name = reader.ReadString(MaxName);
			Start = reader.ReadDateTime();
			End = reader.ReadDateTime();
			Count = reader.ReadWord();
			Code = reader.ReadGuid();
			// This byte still counts toward the sum. The sum is taken before the stored word is
			// read, so the stored checksum never includes itself.
			reader.ReadByte();
			ushort expectedChecksum = reader.Checksum.Value;
			ushort actualChecksum = reader.ReadWord();
			// Only this comparison sets isValid. The dates are checked against the current time on
			// each IsValid call.
			isValid = expectedChecksum == actualChecksum;
		}
	}
}
