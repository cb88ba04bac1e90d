/*
 * Parses header-style address text into three IAddress kinds: a single Address with display text
 * and value, a named AddressGroup, and an AddressList holding both. AddressList.Decode splits the
 * input on commas and semicolons outside quotes and passes each piece to the Address or
 * AddressGroup constructor. AddressGroup in turn parses its members through a new AddressList.
 * GetRecipients flattens this tree, so a list that holds groups yields only plain Address objects.
 */
using System;
using System.Collections;
using System.Text;
using System.Net.Mime;
using System.Security;

namespace Alvono.Obretix.Mail {
	public class Address : IAddress {
		string display;
		public string Display {
			get {return display;}
			set {display = value;}
		}

		string value;
		public string Value {
			get {return value;}
			set {this.value = value;}
		}

		/// <summary>
		/// Returns the text after the first '@', so box@host gives host. It is empty when there is
		/// no '@', when '@' comes first, or when the value is null.
		/// </summary>
		public string Domain {
			get {
				if (this.Value != null) {
					int position = this.Value.IndexOf("@");
					if (position > 0)
						return this.Value.Substring(position + 1, this.Value.Length - position - 1);
					else
						return "";
				} else
					return "";
			}
		}

		public Address(string display, string value) {
			this.display = display;
			this.value = value;
		}

		public Address(string input) {
			((IAddress)this).Decode(input);
		}

		void IAddress.Decode(string input) {
			bool
				inside = false,
				inQuote = false,
				validQuote = true;
			StringBuilder
				text = new StringBuilder(input.Trim()),
				display = new StringBuilder(),
				value = new StringBuilder(),
				destination;
			// Without '<' the whole input is the address; otherwise the text before '<' is the
			// display part.
			if (input.IndexOf('<') < 0)
				destination = value;
			else
				destination = display;
			for (int index = 0; index < text.Length; index ++) {
				char ch = text[index];
				// A backslash is dropped and makes the next character literal: that character is
				// appended but kept out of the switch.
				if (ch == '\\' || inQuote) {
					validQuote = false;
					if (inQuote) {
						if (destination != null)
							destination.Append(ch);
						inQuote = false;
					}
					else
						inQuote = true;
				}
				else
					validQuote = true;
				if (validQuote) {
					// Double quotes are dropped and toggle inside, where '<' and '>' count as
					// plain text. Outside quotes, '<' starts the value and '>' ends it, discarding
					// whatever follows. For example, "Support" <box@host> gives display Support
					// and value box@host.
					switch (ch) {
						case '"':
							inside = !inside;
							continue;
						case '<':
							if (inside) {
								if (destination != null)
									destination.Append(ch);
							}
							else
								destination = value;
							continue;
						case '>':
							if (inside) {
								if (destination != null)
									destination.Append(ch);
							}
							else
								destination = null;
							continue;
						default:
							if (destination != null)
								destination.Append(ch);
							continue;
					}
				}
			}
			this.display = display.ToString().Trim();
			this.value = value.ToString().Trim();
		}

		public string Encode() {
			StringBuilder result = new StringBuilder();
			if (display.Length > 0)
				result.AppendFormat("\"{0}\" ", display);
			result.AppendFormat("<{0}>", value);
			return result.ToString();
		}

		AddressList IAddress.GetRecipients() {
			AddressList result = new AddressList();
			result.Add(this);
			return result;
		}

	}

	public class AddressGroup : ArrayList, IAddress {
		public string Name;
									   
		public AddressGroup(string input) {
			((IAddress)this).Decode(input);
		}

		/// <summary>
		/// Text before the first ':' is the name, and the rest is parsed as an AddressList, so
		/// Team: a@b, c@d; gives name Team with two members.
		/// </summary>
		void IAddress.Decode(string Input) {
			StringBuilder
				text = new StringBuilder(Input.Trim()),
				words = new StringBuilder();
			int index = 0;
			while (index < text.Length) {
				if (text[index] != ':')
					words.Append(text[index]);
				else {
					index ++;
					break;
				}
				index ++;
			}
			Name = words.ToString();
			if (index < text.Length) {
				AddressList addresses = new AddressList(text.ToString().Substring(index));
				foreach (object item in addresses)
					Add(item);
			}
		}

		string IAddress.Encode() {
			return "";
		}

		AddressList IAddress.GetRecipients() {
			AddressList result = new AddressList();
			foreach (IAddress recipient in this)
				result.Add(recipient.GetRecipients());
			return result;
		}

	}

	public class AddressList : ArrayList, IAddress {
		/// <summary>
		/// Holds the raw input, which ToString returns.
		/// </summary>
		string value = string.Empty;
		
		public override string ToString() {
			return this.value;
		}

		public AddressList() {
		}

		public AddressList(string input) {
			((IAddress)this).Decode(input);
		}

		public void Add(AddressList List) {
			foreach (Address item in ((IAddress)List).GetRecipients())
				base.Add(item);
		}

		public Address First() {
			AddressList values = ((IAddress)this).GetRecipients();
			if (values.Count > 0)
				return (Address)values[0];
			else
				return null;
		}

		void IAddress.Decode(string Input) {
			this.value = Input;
			bool
				inside = false,
				inGroup = false,
				inQuote = false,
				parseChars = true;
			StringBuilder
				text = new StringBuilder(Input.Trim()),
				buffer = new StringBuilder();
			for (int index = 0; index < text.Length; index ++) {
				char ch = text[index];
				// A backslash and the character after it are both kept and skip the switch, which
				// leaves the escape for Address.Decode.
				if (ch == '\\' || inQuote) {
					parseChars = false;
					buffer.Append(ch);
					inQuote = !inQuote;
				}
				else
					parseChars = true;
				if (parseChars) {
					switch (ch) {
						// A ':' outside quotes opens a group. Inside the group, commas are kept,
						// and the ';' that ends it produces one AddressGroup.
						case ':':
							if (!inside)
								inGroup = true;
							buffer.Append(ch);
							break;
						case ',':
							if (!inside)
								if (inGroup)
									buffer.Append(ch);
								else {
									base.Add(new Address(buffer.ToString()));
									buffer.Length = 0;
								}
							else
								buffer.Append(ch);
							break;
						case ';':
							if (!inside) {
								if (inGroup)
									base.Add(new AddressGroup(buffer.ToString()));
								else
									base.Add(new Address(buffer.ToString()));
								buffer.Length = 0;
								inGroup = false;
							}
							else
								buffer.Append(ch);
							break;
						// Quote marks are dropped here but still protect the delimiters between
						// them, so a comma inside a quoted display name does not split the entry.
						case '"':
							inside = !inside;
							break;
						default:
							buffer.Append(ch);
							break;
					}
				}
			}
			// Trailing text with no final delimiter still becomes an entry.
			if (buffer.Length > 0) {
				if (inGroup)
					base.Add(new AddressGroup(buffer.ToString()));
				else
					base.Add(new Address(buffer.ToString()));
			}
		}

		string IAddress.Encode() {
			return "";
		}

		AddressList IAddress.GetRecipients() {
			AddressList result = new AddressList();
			foreach (IAddress recipient in this)
				foreach (IAddress item in recipient.GetRecipients())
					result.Add(item);
			return result;
		}
	}


}
