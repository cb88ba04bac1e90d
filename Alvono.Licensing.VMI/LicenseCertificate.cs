namespace Alvono.Licensing.VMI {
	using System;
	using System.IO;

	/// <summary>
	/// Gibt die Definition für das Zertifikat einer VMI-Lizenzdatei wieder.
	/// </summary>
	public class LicenseCertificate {
		private const int DataSize = 4096;
		private const int StartOffset = 1976;
		private const int CheckOffset = 7;
		private MemoryStream data;

		/// <summary>
		/// Erstellt eine neue instanz der LicenseCertificate-Klasse.
		/// </summary>
		public LicenseCertificate() {
			// The default content is random, and the file constructor replaces it through Load.
			Random random = new Random();
			byte[] data = new byte[LicenseCertificate.DataSize];
			random.NextBytes(data);
			this.data = new MemoryStream(data);
		}

		/// <summary>
		/// Erstellt eine neue Instanz der LicenseCertificate-Klasse.
		/// </summary>
		/// <param name="fileName">Datei, aus der die Zertifikatsdaten geladen werden sollen.</param>
		public LicenseCertificate(string fileName) : this() {
			FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			Load(stream);
			stream.Close();
		}

		private void Load(Stream stream) {
			byte[] data = new byte[LicenseCertificate.DataSize];
			stream.Read(data, 0, data.Length);
			this.data = new MemoryStream(data);
		}

		/// <summary>
		/// Dekodiert das Zertifikat.
		/// </summary>
		/// <param name="count">Die Anzahl der zu lesenden Zertifikatsteile.</param>
		/// <returns>Der Chunk, der die Daten des geladenen Zertifikats enthält.</returns>
		public Chunk Decode(int count) {
			// Each call builds a new reader, so its checksum starts at zero. Decoding always
			// begins at StartOffset, whatever the stream position.
			return new Chunk(1, count, LicenseCertificate.StartOffset, new DelphiBinaryReader(this.data));
		}

		/// <summary>
		/// Berechnet die Gültigkeits-Kontrollsumme für die Daten.
		/// </summary>
		/// <returns>Gibt die berechnete Kontrollsumme wieder.</returns>
		public ushort CalculateChecksum() {
			ushort checksum = 0;
			byte[] buffer = this.data.ToArray();
			for (int i = 0; i < buffer.Length; i++) {
				// Bytes 7 and 8 are left out. The other 4094 bytes are summed with ushort
				// wraparound.
				if (i != LicenseCertificate.CheckOffset && i != (LicenseCertificate.CheckOffset + 1)) {
					checksum += buffer[i];
				}
			}
			return checksum;
		}
	}
}
