namespace Alvono.Licensing.VMI {
	using System;
	using System.IO;

	/// <summary>
	/// Gibt einen Datenteil einer VMI-Lizenzdatei wieder.
	/// </summary>
	public class Chunk {
		private int DataSize = Alvono.Licensing.VMI.DelphiType.SizeOfWord() + Alvono.Licensing.VMI.DelphiType.SizeOfByte();
		private int number;
		private ushort offset;
		private Chunk next;
		private byte value;

		/// <summary>
		/// Gibt an, mit welcher Nummer die Datei dekodiert wird.
		/// </summary>
		/// <remarks>Jeder Teil beinhaltet ein Byte an Informationen.</remarks>
		public const byte MagicNumber = 0xAD;
		
		/// <summary>
		/// Gibt die Nummer dieses Datenteils wieder.
		/// </summary>
		public int Number {
			get { return number; }
		}

		/// <summary>
		/// Gibt den Offset dieser Datei wieder.
		/// </summary>
		public ushort Offset {
			get { return offset; }
		}

		/// <summary>
		/// Gibt den nächsten Datenteil wieder.
		/// </summary>
		public Chunk Next {
			get { return next; }
		}

		/// <summary>
		/// Gibt einen Wert wieder, der in diesem Datenteil enthalten ist.
		/// </summary>
		public byte Value {
			get { return value; }
		}

		/// <summary>
		/// Erstellt eine neue Instanz der Chunk-Klasse.
		/// </summary>
		/// <param name="number">Die Nummer des Datenteils.</param>
		/// <param name="maxNumber">Die maximale Anzahl von Datenteilen.</param>
		/// <param name="offset">Der Offset des Datenteils in der Datei.</param>
		/// <param name="reader">Der Datenleser, von dem dieser Datenteil gelesen werden soll.</param>
		public Chunk(int number, int maxNumber, ushort offset, DelphiBinaryReader reader) {
			this.number = number;
			this.offset = offset;
			reader.Seek(Offset);
			ushort jump = reader.ReadWord();
			value = reader.ReadByte();
			// Numbers run from the start number up to maxNumber inclusive. A start above maxNumber
			// still yields one chunk.
			if (Number < maxNumber) {
				// Each chunk holds a two-byte offset of the next chunk, then one data byte. The
				// chain follows these jumps, and the recursion depth equals maxNumber, e.g. 325
				// for a license.
				next = new Chunk(Number + 1, maxNumber, jump, reader);
			} else {
				next = null;
			}
		}

		/// <summary>
		/// Gibt diesen Datenteil als Stream wieder.
		/// </summary>
		/// <returns>Der generierte Stream.</returns>
		public Stream ToStream() {
			MemoryStream stream = new MemoryStream();
			for (Chunk current = this; current != null; current = current.Next) {
				// Only chunk 1 keeps its byte as read. Every later byte is XORed with MagicNumber.
				stream.WriteByte(current.Number == 1 ? current.Value : (byte) (current.Value ^ Chunk.MagicNumber));
			}
			// The stream is rewound so callers read from the first decoded byte.
			stream.Seek(0, SeekOrigin.Begin);
			return stream;
		}
	}
}
