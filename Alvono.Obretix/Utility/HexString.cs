/*
 * Converts bytes to and from lowercase two-digit hex text.
 */
using System.Text;
using System.Globalization;

namespace Alvono.Obretix.Utility
{
    public class HexString
    {

        public static string Encode(byte[] buffer)
        {
            StringBuilder text = new StringBuilder();
            for (int count = 0; count < buffer.Length; count++)
                text.Append(buffer[count].ToString("x2"));
            return text.ToString();
        }

        public static byte[] Decode(string text)
        {
			// Each pair of characters gives one byte, in upper or lower case, so 0aFF gives 0x0A
			// and 0xFF. An odd length throws on the final pair.
			byte[] result = new byte[text.Length / 2];
			int index = 0;
            for (int count = 0; count < text.Length; count += 2)
			{
                result[index] = byte.Parse(text.Substring(count, 2), NumberStyles.HexNumber);
				index ++;
			}
			return result;
        }

    }

}
