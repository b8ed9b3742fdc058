/*
 * Turns any string into a single-quoted JavaScript string literal containing only ASCII, escaping
 * quotes, backslashes, and control or non-ASCII characters.
 */
using System.Text;

namespace garviNo.Cornerstone.Utility
{
    public static class JavaScriptUtils
    {
        public static string EncodeJsString(string s)
        {
            StringBuilder sb = new StringBuilder();

            // The quotes are added here, so the result is a complete literal, not text to splice
            // inside existing quotes; a null s throws on the foreach.
            sb.Append("'");
            foreach (char c in s)
            {
                switch (c)
                {
                        case '\'':
                        sb.Append("\\'");
                        break;
                        case '\\':
                        sb.Append("\\\\");
                        break;
                        case '\b':
                        sb.Append("\\b");
                        break;
                        case '\f':
                        sb.Append("\\f");
                        break;
                        case '\n':
                        sb.Append("\\n");
                        break;
                        case '\r':
                        sb.Append("\\r");
                        break;
                        case '\t':
                        sb.Append("\\t");
                        break;
                        case '\x0085':
                        sb.Append("\\u0085");
                        break;
                        case '\x2028':
                        sb.Append("\\u2028");
                        break;
                        case '\x2029':
                        sb.Append("\\u2029");
                        break;
                    default:
                        int i = c;
                        if (i < 32 || i > 127)
                        {
                            sb.AppendFormat("\\u{0:X04}", i);
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }

            sb.Append("'");
            return sb.ToString();
        }
    }
}
