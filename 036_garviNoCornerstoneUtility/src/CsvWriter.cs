/*
 * Turns a DataTable into comma-separated text, written to any TextWriter or returned as a string
 * through a StringWriter. WriteToStream can first write a header line of column captions, then
 * writes one line per row, and every field goes through WriteItem for quoting. Lines end with '\n'
 * alone.
 */
using System;
using System.Data;
using System.IO;

namespace garviNo.Cornerstone.Utility
{
    public class CsvWriter
    {
        public CsvWriter()
        { }

        public string WriteToString(DataTable table, bool header, bool quoteall)
        {
            StringWriter w = new StringWriter();
            WriteToStream(w, table, header, quoteall);
            return w.ToString();
        }

        public void WriteToStream(TextWriter stream, DataTable table, bool header, bool quoteall)
        {
            if (header)
            {
                for (int x = 0; x < table.Columns.Count; x++)
                {
                    WriteItem(stream, table.Columns[x].Caption, quoteall);
                    // This writes a comma between fields and a newline after the last one. With
                    // zero columns the loop never runs, so nothing is written, not even a newline.
                    if (x < table.Columns.Count - 1) // conditional instead of -1 across the loop
                        stream.Write(',');
                    else
                        stream.Write('\n');
                }
            }
            foreach (DataRow row in table.Rows)
            {
                for (int x = 0; x < table.Columns.Count; x++)
                {
                    // Fields are read by column index. A DBNull value prints as an empty string,
                    // so it becomes an empty field.
                    WriteItem(stream, row[x], quoteall);
                    if (x < table.Columns.Count - 1) // conditional instead of -1 across the loop
                        stream.Write(',');
                    else
                        stream.Write('\n');
                }
            }
        }

        private void WriteItem(TextWriter stream, object item, bool quoteall)
        {

            // A null item writes nothing, which leaves an empty field between its commas.
            if (item == null) return;

            string s = item.ToString();
            // A field is quoted when quoteall is set or when it holds a quote, comma, CR or LF,
            // and inner quotes are doubled: say "hi" becomes "say ""hi""". Any other field is
            // written as it is.
            if (quoteall || s.IndexOfAny("\",\n\r".ToCharArray()) > -1)
                stream.Write("\"" + s.Replace("\"", "\"\"") + "\"");
            else
                stream.Write(s);
        }
    }
}
