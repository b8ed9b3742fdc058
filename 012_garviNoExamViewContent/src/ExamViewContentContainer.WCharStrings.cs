using System.Text;

namespace garviNo.ExamViewContent
{
    public abstract partial class ExamViewContentContainer
    {
        /// <summary>
        /// A fixed-width UTF-16LE field: the text up to the first null character.
        /// </summary>
        protected string ReadWCharString(byte[] unicodeBytes)
        {
            return WCharString(unicodeBytes);
        }

        /// <summary>
        /// UTF-16LE text of at most length characters, null characters included.
        /// </summary>
        protected string ReadWCharString(byte[] unicodeBytes, int length)
        {
            int byteCount = System.Math.Min(length * 2, unicodeBytes.Length & ~1);
            return Encoding.Unicode.GetString(unicodeBytes, 0, byteCount);
        }

        internal static string WCharString(byte[] unicodeBytes)
        {
            string str = Encoding.Unicode.GetString(unicodeBytes, 0, unicodeBytes.Length & ~1);
            int nul = str.IndexOf('\0');
            return nul >= 0 ? str.Substring(0, nul) : str;
        }
    }
}
