/*
 * Splits one SMTP reply line into its numeric code, the text after the code and its separator
 * character, and the space-separated words of that text.
 */
using System;

namespace Alvono.Mail.Smtp.Commands
{
	public class SmtpResponseLine
	{
		string value;
		int code;
		string text;
		string[] fields;

		const int CodeLength = 3;

		public int Code
		{
			get
			{
				return this.code;
			}
		}

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public string[] Fields
		{
			get
			{
				return this.fields;
			}
		}

		public override string ToString()
		{
			return this.value;
		}

		public bool IsOK
		{
			get
			{
				return this.Code < 400;
			}
		}

		public SmtpResponseLine(string value)
		{
			this.value = value;
			// A line shorter than three characters or with a non-numeric code throws here.
			this.code = int.Parse(value.Substring(0, CodeLength));
			// Example: "250-AUTH LOGIN" gives code 250, text "AUTH LOGIN" and the fields AUTH and
			// LOGIN.
			this.text = value.Length > CodeLength ? value.Substring(CodeLength + 1).Trim() : string.Empty;
			this.fields = this.text.Split(new char[] { ' ' });
		}
	}
}
