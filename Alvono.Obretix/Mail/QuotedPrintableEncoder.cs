/*
 * Encodes characters to quoted-printable bytes. The '=' character and bytes of 128 or more become
 * '=' plus two uppercase hex digits, and every other byte passes through unchanged. Characters
 * above 255 are first replaced by '?'. GetByteCount applies the same rules to predict the output
 * length, so a caller can size the byte array before calling GetBytes.
 */
using System.Text;
using System;

namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for Encoder.
	/// </summary>
	public class QuotedPrintableEncoder : System.Text.Encoder
	{
		public QuotedPrintableEncoder()
		{
		}

		protected bool NeedsEncoding(byte code)
		{
			return code == System.Convert.ToByte('=') || code >= 128;
		}

		public override int GetByteCount(char[] chars, int startCharIndex, int count, bool flush)
		{
			int CharIndex = startCharIndex;
			int Result = 0;
			for (int i = 0; i < count; i++)
			{
				// Convert.ToByte throws for characters above 255, so those are mapped to '?'
				// first. For example, "a=é" counts as 1 + 3 + 3 = 7 bytes.
				byte Code = chars[CharIndex] > 255 ? System.Convert.ToByte('?') : System.Convert.ToByte(chars[CharIndex]);
				if (NeedsEncoding(Code))
					Result += 3;
				else
					Result++;
				CharIndex++;
			}
			return Result;
		}

		public override int GetBytes(char[] chars, int startCharIndex, int count, byte[] bytes, int startByteIndex, bool flush)
		{
			int CharIndex = startCharIndex;
			int ByteIndex = startByteIndex;
			int Counter = 0;
			StringBuilder Bytes = new StringBuilder(3);
			for (int i = 0; i < count; i++)
			{
				byte Code = chars[CharIndex] > 255 ? System.Convert.ToByte('?') : System.Convert.ToByte(chars[CharIndex]);
				if (NeedsEncoding(Code))
				{
					Bytes.Length = 0;
					// For example, '=' becomes "=3D" and é (233) becomes "=E9".
					Bytes.AppendFormat("={0:X2}", Code);
					for (int j = 0; j < Bytes.Length; j++)
					{
						bytes[ByteIndex] = System.Convert.ToByte(Bytes[j]);
						ByteIndex++;
						Counter++;
					}
				}
				else
				{
					bytes[ByteIndex] = Code;
					ByteIndex++;
					Counter++;
				}
				CharIndex++;
			}
			return Counter;
		}
	}
}
