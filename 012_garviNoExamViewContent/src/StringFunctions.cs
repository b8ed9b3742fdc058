using System;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// C-style string searches used by the equation, graph and variable code. The searches
    /// return the rest of the string from the match (or its position), and null when there is
    /// no match.
    /// </summary>
    public static class StringFunctions
    {
        /// <summary>
        /// The text from the first ch on, or null.
        /// </summary>
        public static string StrChr(string str, char ch)
        {
            if (str == null)
            {
                return null;
            }

            int pos = str.IndexOf(ch);
            return pos < 0 ? null : str.Substring(pos);
        }

        /// <summary>
        /// The text from the first occurrence of find on, or null.
        /// </summary>
        public static string StrStr(string str, string find)
        {
            if (str == null || find == null)
            {
                return null;
            }

            int pos = str.IndexOf(find, StringComparison.Ordinal);
            return pos < 0 ? null : str.Substring(pos);
        }

        /// <summary>
        /// The position of the first occurrence of find, ignoring case, or -1.
        /// </summary>
        public static int StrIStr(string str, string find)
        {
            if (str == null || find == null)
            {
                return -1;
            }

            return str.IndexOf(find, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The index of ch in a list that ends with a 0 byte, or null.
        /// </summary>
        public static int? FindCharacter(byte[] list, byte ch)
        {
            for (int i = 0; i < list.Length && list[i] != 0; i++)
            {
                if (list[i] == ch)
                {
                    return i;
                }
            }

            return null;
        }

        /// <summary>
        /// The string with count characters removed at position, clipped to its end.
        /// </summary>
        public static string lstrdel(string str, int position, int count)
        {
            if (str == null || position >= str.Length)
            {
                return str;
            }

            return str.Remove(position, Math.Min(count, str.Length - position));
        }
    }
}
