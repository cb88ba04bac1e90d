/*
 * Holds MIME content-type strings for plain text, HTML, mixed and alternative multipart bodies,
 * and raw binary data.
 */
namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for Mime.
	/// </summary>
	public class Mime
	{
		public const string TextPlain = "text/plain";
		public const string TextHtml = "text/html";
		public const string MultipartMixed = "multipart/mixed";
		public const string MultipartAlternative = "multipart/alternative";
		public const string ApplicationOctetStream = "application/octet-stream";
		
		public Mime()
		{
		}
	}
}
