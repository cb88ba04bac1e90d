using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using Alvono.Obretix.Utility;

namespace Alvono.Obretix
{
	public class Encryption {
		public Encryption() {
		}

		/// <summary>
		/// Byte 0 holds the length and padding flag XORed with 170, and byte 1 holds the inverted
		/// mask. The reversed, masked text follows, with random padding placed before or after it
		/// at random. Text must be under 128 chars, each at most 255.
		/// </summary>
		public static byte[] Encrypt(string text) {
			// encryption of data must produce a byte
            // pattern that changes upon each new encryption.
            // store each char as a byte in reverse order and mask it
            ArrayList result = new ArrayList();
            Random r = new Random();

            int paddingLength = r.Next(text.Length + 5);

            byte mask = (byte)r.Next(256);

            // see whether the padding is before the string or after the string
            int determiner = text.Length;
            bool before = (r.Next(100) < 50);

            if (before) {
                determiner = determiner | 128;
            }
            // For length 2 with padding before: 2|128 = 130, and 130^170 = 40.
            result.Add((byte)(determiner ^ 170));
            result.Add((byte)~mask);

            // build padding
            if (before) {
                for (int count = 0; count < paddingLength; count ++)
                    result.Add((byte)r.Next(256));
            }
            for (int count = text.Length - 1; count >= 0; count --)
                result.Add((byte)(text[count] ^ mask));
            if (!before) {
                for (int count = 0; count < paddingLength; count ++)
                    result.Add((byte)r.Next(256));
            }
            byte[] data = new byte[result.Count];
            result.CopyTo(data);
			return data;
        }

		public static string Decrypt(byte[] source) {
			// Input of fewer than two bytes yields an empty string.
			if (source.Length < 2)
				return "";

            // length and padding position from first byte
            byte length = (byte)(source[0] ^ 170);
            bool before = ((length & 128) != 0);
            length = (byte)(length & 127);
            // build character array
            StringBuilder result = new StringBuilder();

            byte mask = (byte)~source[1];

            int start;
            // The text is stored reversed, so reading backward yields it in order. Reading starts
            // from the end when padding comes before the text, or from index length+1 when it
            // comes after.
            if (before)
                start = source.Length - 1;
			else
                start = length + 1;
            for (int count = start; (count > 0) && (result.Length < length); count --)
                result.Append(Convert.ToChar(source[count] ^ mask));
			return result.ToString();
        }

        public static string DecryptHex(string Text) {
			return Decrypt(HexString.Decode(Text));
		}
		
		public static string EncryptHex(string text) {
			return HexString.Encode(Encrypt(text));
		}
	}
}
