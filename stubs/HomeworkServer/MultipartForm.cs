// Part of the stand-in for the homework web server: reads the multipart/form-data bodies that the
// TestBuilder posts (text fields and files).
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace HomeworkServer
{
    /// <summary>
    /// The fields and files of one multipart/form-data body.
    /// </summary>
    public class MultipartForm
    {
        public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

        /// <summary>
        /// Part name to (file name, bytes).
        /// </summary>
        public readonly Dictionary<string, KeyValuePair<string, byte[]>> Files = new Dictionary<string, KeyValuePair<string, byte[]>>();

        public static MultipartForm Parse(byte[] body, string contentType)
        {
            MultipartForm form = new MultipartForm();
            Match boundaryMatch = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?");
            if (!boundaryMatch.Success)
            {
                return form;
            }
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundaryMatch.Groups[1].Value);

            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int partStart = start + delimiter.Length;
                // "--" right after a delimiter closes the body.
                if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
                {
                    break;
                }
                int next = IndexOf(body, delimiter, partStart);
                if (next < 0)
                {
                    break;
                }
                form.AddPart(body, partStart, next);
                start = next;
            }
            return form;
        }

        private void AddPart(byte[] body, int from, int to)
        {
            // The part runs from the CRLF after the delimiter to the CRLF before the next one.
            if (from + 1 < to && body[from] == '\r' && body[from + 1] == '\n')
            {
                from += 2;
            }
            if (to - 2 >= from && body[to - 2] == '\r' && body[to - 1] == '\n')
            {
                to -= 2;
            }
            int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), from);
            if (headerEnd < 0 || headerEnd > to)
            {
                return;
            }
            string headers = Encoding.UTF8.GetString(body, from, headerEnd - from);
            int dataStart = headerEnd + 4;
            byte[] data = new byte[Math.Max(0, to - dataStart)];
            Array.Copy(body, dataStart, data, 0, data.Length);

            Match name = Regex.Match(headers, "name=\"([^\"]*)\"");
            if (!name.Success)
            {
                return;
            }
            Match fileName = Regex.Match(headers, "filename=\"([^\"]*)\"");
            if (fileName.Success)
            {
                Files[name.Groups[1].Value] = new KeyValuePair<string, byte[]>(fileName.Groups[1].Value, data);
            }
            else
            {
                Fields[name.Groups[1].Value] = Encoding.UTF8.GetString(data);
            }
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int from)
        {
            for (int i = from; i <= haystack.Length - needle.Length; i++)
            {
                int j = 0;
                while (j < needle.Length && haystack[i + j] == needle[j])
                {
                    j++;
                }
                if (j == needle.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
