/*
 * Formats a DateTime as a mail date. English day and month names come from the en-US culture,
 * followed by the local offset with its colon removed.
 */
using System;
using System.Text;
using System.Globalization;

namespace Alvono.Obretix.Mail
{
	/// <summary>
	/// Summary description for Message.
	/// </summary>
	public class Message
	{
        const string DateFormat = "ddd, d MMM yyyy HH:mm:ss";
        const string TimeZoneFormat = "zzz";
        const string Culture = "en-US";

        public static string DateTimeToString(DateTime time)
        {
            StringBuilder Builder =
                new StringBuilder(time.ToString(DateFormat, CultureInfo.CreateSpecificCulture(Culture)));
            Builder.Append(" ");
            // The zzz format gives an offset such as +02:00, which becomes +0200.
            Builder.Append(time.ToString(TimeZoneFormat).Replace(":", ""));
            return Builder.ToString();
        }

		public Message()
		{
		}
	}
}
