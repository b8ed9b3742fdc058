using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace garviNo.FlowUtils.Services
{
    /// <summary>
    /// Turns a text into a short Base64 string: the text is encoded with the given encoding,
    /// deflated, and written as Base64. Setting UnCompressed computes Compressed.
    /// </summary>
    public class StringCompressor
    {
        private readonly Encoding _encoding;
        private string _unCompressed;

        public StringCompressor(Encoding encoding)
        {
            _encoding = encoding;
        }

        public string UnCompressed
        {
            get { return _unCompressed; }
            set
            {
                _unCompressed = value;
                Compressed = value == null ? null : Compress(value);
            }
        }

        public string Compressed { get; private set; }

        private string Compress(string text)
        {
            byte[] bytes = _encoding.GetBytes(text);
            using (MemoryStream output = new MemoryStream())
            {
                using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    deflate.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }
}
