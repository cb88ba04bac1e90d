/*
 * Content of type multipart/mixed that collects child parts and carries a boundary string unique
 * to each instance.
 */
using System;

namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for MultiplePartContent.
	/// </summary>
	public class MultiplePartContent : Content
	{
		public string PartBoundary;

		public MultiplePartContent()
		{
			Type = Mime.MultipartMixed;
			// The Guid format N gives 32 hex digits without hyphens, which are appended to the
			// fixed prefix.
			PartBoundary = string.Format("=_NextPart_{0}", Guid.NewGuid().ToString("N"));
		}

		public void Add(Content part)
		{
			base.Add(part);
		}
	}
}
