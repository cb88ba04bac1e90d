namespace Alvono.Licensing.VMI {
	using System;
	using System.IO;
	using System.Text;

	/// <summary>
	/// Liest binäre Datentypen einer Delphi-Anwendung.
	/// </summary>
	public class DelphiBinaryReader {
		private Stream baseStream;
		private Checksum checksum;

		/// <summary>
		/// Ruft die Kontrollsumme ab.
		/// </summary>
		public Checksum Checksum {
			get { return checksum; }
		}

		/// <summary>
		/// Erstellt eine neue Instanz der DelphiBinaryReader-Klasse.
		/// </summary>
		/// <param name="baseStream">Der zugrundeliegende Stream</param>
		public DelphiBinaryReader(Stream baseStream) {
			this.baseStream = baseStream;
			this.checksum = new Checksum();
		}

		/// <summary>
		/// Verschiebt die aktuelle Position in diesem Stream an die angegebene Position.
		/// </summary>
		/// <param name="offset">Der Offset, an den verschoben werden soll.</param>
		public void Seek(ushort offset) {
			this.baseStream.Seek(offset, SeekOrigin.Begin);
		}
		
		/// <summary>
		/// Liest einen GUID.
		/// </summary>
		/// <returns>Der gelesene Wert.</returns>
		public Guid ReadGuid() {
			try {
				// Text that does not parse as a GUID yields Guid.Empty instead of an exception.
				return new Guid(this.ReadString(DelphiType.GuidLength));
			} catch {
				return Guid.Empty;
			}
		}

		private byte[] ReadBytes(int count) {
			byte[] buffer = new byte[count];
			this.baseStream.Read(buffer, 0, buffer.Length);
			return buffer;
		}

		/// <summary>
		/// Liest den angegebenen Text.
		/// </summary>
		/// <param name="length">Die Anzahl der zu lesenden Zeichen.</param>
		/// <returns>Der gelesene Text.</returns>
		public string ReadString(int length) {
			StringBuilder result = new StringBuilder();
			// The layout is a length prefix plus length slots, e.g. length 80 reads 81 bytes even
			// when the prefix is 3.
			byte[] buffer = ReadBytes(length + 1);
			Checksum.Add(buffer[0]);
			// Only the prefix and the used characters enter the checksum. Padding after them is
			// consumed but not summed. A prefix larger than length indexes past the buffer and
			// throws.
			for (int i = 1; i <= buffer[0]; i++) {
				// Convert.ToChar maps each byte to the char with the same code, 0 to 255.
				result.Append(Convert.ToChar(buffer[i]));
				Checksum.Add(buffer[i]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Liest ein Datum.
		/// </summary>
		public DateTime ReadDateTime() {
			byte[] buffer = ReadBytes(DelphiType.SizeOfDateTime());
			Checksum.Add(buffer);
			double oaDate = BitConverter.ToDouble(buffer, 0);
			// Values of zero or below map to DateTime.MinValue, which License treats as having no
			// end date.
			return oaDate > 0 ? DateTime.FromOADate(oaDate) : DateTime.MinValue;
		}

		/// <summary>
		/// Liest einen vorzeichenlosen Wort-Wert.
		/// </summary>
		public ushort ReadWord() {
			byte[] buffer = ReadBytes(DelphiType.SizeOfWord());
			Checksum.Add(buffer);
			// BitConverter uses machine byte order.
			return BitConverter.ToUInt16(buffer, 0);
		}

		/// <summary>
		/// Liest ein vorzeichenloses Byte.
		/// </summary>
		public byte ReadByte() {
			byte[] buffer = ReadBytes(DelphiType.SizeOfByte());
			Checksum.Add(buffer);
			return buffer[0];
		}
	}
}
