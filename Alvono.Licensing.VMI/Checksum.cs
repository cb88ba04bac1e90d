namespace Alvono.Licensing.VMI {
	/// <summary>
	/// Kontrollsumme für die Sicherheit der VMI-Lizenz.
	/// </summary>
	public class Checksum {
		private ushort value;
		private bool isLocked;

		/// <summary>
		/// Ruft den Wert der Kontrollsumme ab.
		/// </summary>
		public ushort Value {
			get { return value; }
		}

		/// <summary>
		/// Ruft einen Wert ab, der bestimmt, ob die Kontrollsumme nun gesperrt ist.
		/// </summary>
		public bool IsLocked {
			get { return isLocked; }
		}

		/// <summary>
		/// Erstellt eine neue Kontrollsumme.
		/// </summary>
		public Checksum() {}

		/// <summary>
		/// Fügt den angegebenen Binärdatenwert dieser Kontrollsumme hinzu.
		/// </summary>
		/// <param name="buffer">Die Bytewerte, die dieser Kontrollsumme hinzugefügt werden sollen.</param>
		public void Add(byte[] buffer) {
			for (int i = 0; i < buffer.Length; i++) {
				Add(buffer[i]);
			}
		}

		/// <summary>
		/// Fügt den angegebenen Datenwert dieser Kontrollsumme hinzu.
		/// </summary>
		/// <param name="data">Der Wert, der dieser Kontrollsumme hinzugefügt werden soll.</param>
		public void Add(byte data) {
			// While locked, bytes are dropped, so a locked span adds nothing to Value.
			if (!isLocked) {
				// The sum wraps modulo 65536 in an unchecked context, e.g. 65535 + 2 gives 1.
				value += data;
			}
		}

		/// <summary>
		/// Setzt die Kontrollsumme zurück und entsperrt diese, wenn diese gesperrt ist.
		/// </summary>
		public void Reset() {
			value = 0;
			// Reset also clears the lock, so a sum restarted in the middle of a read always
			// accepts the next bytes.
			isLocked = false;
		}

		/// <summary>
		/// Sperrt diese Kontrollsumme.
		/// </summary>
		/// <remarks>Eine als gesperrt markierte Kontrollsumme akzeptiert keine neuen Werte zur Berechnung der Summe mehr.</remarks>
		public void Lock() {
			isLocked = true;
		}

		/// <summary>
		/// Entsperrt diese Kontrollsumme.
		/// </summary>
		/// <remarks>Eine als nicht gesperrte markierte Kontrollsumme akzeptiert neue Werte zur Berechnung der Summe.</remarks>
		public void Unlock() {
			isLocked = false;
		}
	}
}
