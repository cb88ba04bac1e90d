/*
 * Checks address parsing: single addresses with quoted or escaped display names, address lists
 * with groups, quoted-printable encoding, and recipients gathered from a message header.
 */
using System.IO;
using System.Linq;
using System.Text;
using Alvono.Obretix.Mail;
using Xunit;

namespace Obretix.Tests
{
    public class AddressTests
    {
        [Fact]
        public void Address_ReadsQuotedDisplayNamesAndBareAddresses()
        {
            // The comma and angle brackets inside the quotes belong to the display name; Value
            // comes from the last angle brackets.
            var quoted = new Address("\"Roe, Jane <boss>\" <jane@example.com>");
            Assert.Equal("Roe, Jane <boss>", quoted.Display);
            Assert.Equal("jane@example.com", quoted.Value);
            Assert.Equal("example.com", quoted.Domain);
            // Surrounding spaces are trimmed, and a bare address has an empty Display.
            var bare = new Address(" bob@example.org ");
            Assert.Equal("", bare.Display);
            Assert.Equal("bob@example.org", bare.Value);
            // Backslash-escaped quotes inside a quoted name come out as plain quote characters.
            var escaped = new Address("\"Jane \\\"JR\\\" Roe\" <jane@example.com>");
            Assert.Equal("Jane \"JR\" Roe", escaped.Display);
            Assert.Equal("jane@example.com", escaped.Value);
        }

        [Fact]
        public void AddressList_SplitsOutsideQuotesAndOpensGroups()
        {
            // The quoted comma does not split the list, and "Team:" opens a group whose members
            // are listed. The ";" closes the group, and the empty entry before the next comma
            // yields an address whose Value is "", the fourth expected item.
            var list = new AddressList("\"Roe, Jane\" <jane@example.com>, Team: ann@corp.example, bob@corp.example;, carl@other.example");
            Assert.Equal(new[] { "jane@example.com", "ann@corp.example", "bob@corp.example", "", "carl@other.example" },
                ((IAddress)list).GetRecipients().Cast<Address>().Select(address => address.Value));
            Assert.Equal("Roe, Jane", list.First().Display);
            // A backslash-escaped comma outside quotes does not split the list either.
            var escaped = new AddressList("Roe\\, Jane <jane@example.com>, bob@example.org");
            Assert.Equal(new[] { "Roe, Jane|jane@example.com", "|bob@example.org" }, escaped.Cast<Address>().Select(address => address.Display + "|" + address.Value));
        }

        [Fact]
        public void QuotedPrintableEncoder_EncodesEqualsSignsAndHighCharacters()
        {
            // 'a' passes through, '=' becomes =3D, é (U+00E9) becomes =E9, and the euro sign,
            // above one byte, becomes '?', giving "a=3D=E9?".
            char[] text = "a=\u00e9\u20ac".ToCharArray();
            var encoder = new QuotedPrintableEncoder();
            byte[] bytes = new byte[encoder.GetByteCount(text, 0, text.Length, true)];
            encoder.GetBytes(text, 0, text.Length, bytes, 0, true);
            Assert.Equal("a=3D=E9?", Encoding.ASCII.GetString(bytes));
        }

        [Fact]
        public void Header_CollectsRecipientsOfToCcAndFoldedLines()
        {
            // The tab-indented line continues the To field. The blank line ends the header, so the
            // later "To:" is ignored. The expected order lists To, then X-Rcpt-To, then Cc.
            var text = "Message-ID: <1@x>\r\nTo: ann@corp.example,\r\n\tbob@corp.example\r\nCc: carl@other.example\r\nX-Rcpt-To: dan@corp.example\r\n\r\nTo: not@header.example\r\n";
            var header = new Header("uid", new MemoryStream(Encoding.ASCII.GetBytes(text)));
            Assert.Equal("<1@x>", header.MessageId);
            Assert.Equal(new[] { "ann@corp.example", "bob@corp.example", "dan@corp.example", "carl@other.example" },
                header.GetRecipients().Cast<Address>().Select(address => address.Value));
        }
    }
}
