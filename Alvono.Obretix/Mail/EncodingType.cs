/*
 * Transfer encodings a message part can use: quoted-printable or Base64.
 */
namespace Alvono.Obretix.Mail
{
	public enum EncodingType
	{
		QuotedPrintable = 0,
		Base64 = 1,
	}
}
