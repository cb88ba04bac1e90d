/*
 * Models parts of a message body. Content is a list of text lines with a MIME type and a transfer
 * encoding, defaulting to plain text and quoted-printable. Attachment switches to octet-stream
 * with Base64 and keeps its binary data in a memory stream. AlternativePartContent only sets the
 * multipart alternative type.
 */
using System;
using System.Collections;
using System.IO;

namespace Alvono.Obretix.Mail {
	public class Content : ArrayList {
		public string Type;
		public EncodingType TransferEncoding;

		public Content() {
			Type = Mime.TextPlain;
			TransferEncoding = EncodingType.QuotedPrintable;
		}

		public void Add(string line) {
			base.Add(line);
		}
	}

	public class AlternativePartContent : MultiplePartContent {
		public AlternativePartContent() : base() {
			Type = Mime.MultipartAlternative;
		}
	}

	public class Attachment : Content {
		public string FileName;

		System.IO.MemoryStream data;
		public System.IO.MemoryStream Data {
			get {return data;}
		}

		public Attachment() : base() {
			Type = Mime.ApplicationOctetStream;
			TransferEncoding = EncodingType.Base64;
			data = new System.IO.MemoryStream();
		}

		~Attachment() {
			this.data = null;
		}

		public void Load(string fileName) {
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				Load(stream);
		}

		/// <summary>
		/// Copies the stream in 4096-byte chunks until Read returns 0. Each call replaces the
		/// earlier data rather than appending to it, and the source stream is left open.
		/// </summary>
		public void Load(Stream stream) {
			const int bufferSize = 4096;
			byte[] buffer = new byte[bufferSize];
			int readCount = 0;
			data = new System.IO.MemoryStream();
			do {
				readCount = stream.Read(buffer, 0, buffer.Length);
				if (readCount > 0)
					data.Write(buffer, 0, readCount);
			} while (readCount > 0);
		}
	}

}
