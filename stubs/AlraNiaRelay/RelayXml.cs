// Stand-in for the AlraNia relay server: reading and writing the "alrania" XML frames its clients send and parse.
using System;
using System.Text;
using System.Web;

namespace AlraNiaRelay
{
    /// <summary>
    /// The frames are read as the clients write them: a value is the text between "&lt;tag&gt;" and the next
    /// closing tag starting with "&lt;/tag", with a CDATA
    /// wrapper removed.
    /// </summary>
    public static class RelayXml
    {
        public const string HashPlaceholder = "-----almohadilla------";

        public static string Value(string xml, string tag)
        {
            if (string.IsNullOrEmpty(xml)) return string.Empty;
            int open = xml.IndexOf("<" + tag + ">", StringComparison.Ordinal);
            if (open == -1) open = xml.IndexOf("<" + tag + " ", StringComparison.Ordinal);
            if (open == -1) return string.Empty;
            int start = xml.IndexOf('>', open) + 1;
            int close = xml.IndexOf("</" + tag, start, StringComparison.Ordinal);
            if (close == -1) return string.Empty;
            string value = xml.Substring(start, close - start);
            if (value.StartsWith("<![CDATA[", StringComparison.Ordinal) && value.EndsWith("]]>", StringComparison.Ordinal))
            {
                value = value.Substring(9, value.Length - 12);
            }
            return value;
        }

        /// <summary>Value of an attribute of the root element (id, ping).</summary>
        public static string Attribute(string xml, string name)
        {
            if (string.IsNullOrEmpty(xml)) return string.Empty;
            int end = xml.IndexOf('>');
            int pos = xml.IndexOf(" " + name + "=\"", StringComparison.Ordinal);
            if (pos == -1 || pos > end) return string.Empty;
            int start = pos + name.Length + 3;
            return xml.Substring(start, xml.IndexOf('"', start) - start);
        }

        public static string CData(string tag, string value)
        {
            return "<" + tag + "><![CDATA[" + value + "]]></" + tag + ">";
        }

        public static string Frame(string id, string type, string body)
        {
            return "<alrania id=\"" + id + "\" type=\"" + type + "\">" + body + "</alrania>";
        }

        public static string Status(bool ok)
        {
            return "<rsok>" + (ok ? "true" : "false") + "</rsok>";
        }

        /// <summary>A user as the check and user-list answers carry it.</summary>
        public static string User(RelayUser user, string status)
        {
            return "<user>" + CData("uid", user.Id) + CData("ut", user.Type) + CData("ucm", user.CommonName) + "<ust>" + status + "</ust></user>";
        }

        /// <summary>
        /// A delivered message. The content is URL-encoded because the client URL-decodes it, and so that
        /// no markup in it can end the enclosing CDATA.
        /// </summary>
        public static string Message(RelayMessage message)
        {
            StringBuilder sb = new StringBuilder("<message>");
            sb.Append("<mid>").Append(message.Id).Append("</mid>");
            sb.Append(CData("mt", message.Type));
            sb.Append(CData("mc", HttpUtility.UrlEncode(message.Content)));
            sb.Append(CData("suid", message.SourceUserId));
            sb.Append("</message>");
            return sb.ToString();
        }
    }
}
