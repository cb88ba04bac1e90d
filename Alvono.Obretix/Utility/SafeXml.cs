/*
 * Reads an XML attribute as a string, falling back to the default when the node, the attribute or
 * its value is null.
 */
using System.Xml;

namespace Alvono.Obretix.Utility {
	public class SafeXml {
		public static string ReadString(XmlNode node, string name, string defaultValue) {
			if (node == null)
				return defaultValue;
			XmlNode attrib = node.Attributes.GetNamedItem(name);
			if (attrib == null)
				return defaultValue;
			else
				if (attrib.Value == null)
					return defaultValue;
				else
					return attrib.Value;
		}
	}
}
