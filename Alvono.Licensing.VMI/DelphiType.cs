namespace Alvono.Licensing.VMI {
	using System;

	/// <summary>
	/// Gibt eine Liste von Delphi-Datentypen an.
	/// </summary>
	public class DelphiType {
		/// <summary>
		/// Gibt die Länge eines GUID wieder.
		/// </summary>
		public const int GuidLength = 38;

		/// <summary>
		/// Gibt die benötigte Größe für eine Zeichenkette an.
		/// </summary>
		/// <param name="maxLength">Die Länge dieses Datentyps.</param>
		/// <returns>Gibt die Größe in Byte wieder.</returns>
		public static int SizeOfString(int maxLength) {
			// One extra byte holds the leading length prefix, e.g. 38 characters need 39 bytes.
			return maxLength + 1;
		}

		/// <summary>
		/// Gibt die benötigte Größe für einen GUID an.
		/// </summary>
		/// <returns>Gibt die Größe in Byte wieder.</returns>
		public static int SizeOfGuid() {
			// 38 characters is the length of the braced text form from Guid.ToString("B"), so a
			// GUID takes 39 bytes.
			return DelphiType.SizeOfString(DelphiType.GuidLength);
		}

		/// <summary>
		/// Gibt die benötigte Größe für einen vorzeichenlosen Wort-Wert in Byte an.
		/// </summary>
		/// <returns>Gibt die Größe in Byte wieder.</returns>
		public static int SizeOfWord() {
			return 2; // 2 = sizeof(WORD)
		}

		/// <summary>
		/// Gibt die benötigte Größe für einen vorzeichenlosen Byte-Wert in Byte an.
		/// </summary>
		/// <returns>Gibt die Größe in Byte wieder.</returns>
		public static int SizeOfByte() {
			return 1;
		}

		/// <summary>
		/// Gibt die benötigte Größe für einen Datums-Wert in Byte an.
		/// </summary>
		/// <returns>Gibt die Größe in Byte wieder.</returns>
		public static int SizeOfDateTime() {
			// Eight bytes hold the double that ReadDateTime converts with DateTime.FromOADate.
			return 8;
		}
	}
}
