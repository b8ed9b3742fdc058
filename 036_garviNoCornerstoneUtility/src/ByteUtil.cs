/*
 * Converts between byte arrays and hex text, counts set bits, and through
 * FleetwoodCharsetConverter turns text into fixed 12-byte fields and reads such fields back as
 * text. A two-way table covers fifteen accented characters. Hex encoding works nibble by nibble
 * through a shared digit table, and the range overload copies its slice before reusing the
 * whole-array encoder. The converter's static constructor fills both lookup maps before any call
 * is made. In each direction, a character the maps lack falls back to a plain cast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace garviNo.Cornerstone.Utility
{
    public static class ByteUtil
    {
        /// <summary>
        /// Indexed by a nibble value from 0 to 15, so hex output is always uppercase.
        /// </summary>
        private static char[] HEX_DIGITS =
     {
         '0', '1', '2', '3', '4', '5', '6', '7',
         '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
     };

        public static string ToHexString(byte[] ba)
        {
            // A NUL delimiter means "no delimiter", so this overload gives bare digit pairs:
            // {0x0A, 0xFF} becomes "0AFF".
            return ToHexString(ba, '\0');
        }



        /// <summary>
        /// When a delimiter is given it follows every byte, the last one included, so each byte
        /// takes three chars: {0x0A, 0xFF} with ',' gives "0A,FF,".
        /// </summary>
        public static string ToHexString(byte[] ba, char delimeter)
        {
            if (ba == null)
            {
                throw new NullReferenceException("byte array argument cannot be null");
            }
            int length = ba.Length;
            char[] buf;
            if (delimeter == '\0')
            {
                buf = new char[length * 2];
            }
            else
            {
                buf = new char[length * 2 + length];
            }
            for (int i = 0, j = 0; i < length; i++)
            {
                int k = ba[i];
                // The high nibble is written first: for 0xAF, 0xAF >> 4 is 10, giving 'A', and
                // then 0xAF & 0x0F is 15, giving 'F'.
                buf[j++] = HEX_DIGITS[(k >> 4) & 0x0F];
                buf[j++] = HEX_DIGITS[k & 0x0F];
                if (delimeter != '\0')
                {
                    buf[j++] = delimeter;
                }

            }
            return new string(buf);
        }

        /// <summary>
        /// This method returns a hex string from the given byte array of the range begin to end
        /// </summary>
        /// <param name="ba"></param>
        /// <param name="begin"></param>
        /// <param name="end"></param>
        /// <returns>hexString from byte array range from begin to end, exclusive</returns>
        public static string ToHexString(byte[] ba, int begin, int end)
        {
            if (begin > end)
            {
                throw new IndexOutOfRangeException();
            }

            // The copy holds end - begin bytes, so begin == end yields an empty string. Array.Copy
            // throws when the range runs past the array's end.
            byte[] partOfArray = new byte[end - begin];
            Array.Copy(ba, begin, partOfArray, 0, partOfArray.Length);

            return ToHexString(partOfArray);

        }

        public static string ToAsciiString(byte[] ba, int begin, int end)
        {
            // Because this goes through the converter, decoding stops at the first zero byte, and
            // table bytes become their mapped characters.
            return FleetwoodCharsetConverter.GetText(ba, begin, end);
        }

        public static byte[] FromHexString(string sHexChars)
        {
            if (sHexChars == null)
            {
                throw new ArgumentException("sHexChars cannot be null");
            }
            // Odd-length input gets a leading zero, so "ABC" becomes "0ABC" and decodes to {0x0A,
            // 0xBC}.
            if (sHexChars.Length % 2 != 0)
            {
                sHexChars = "0" + sHexChars;
            }
            // Uppercasing lets FromHexNibble handle 'a' to 'f', since it only tests against
            // uppercase ranges.
            sHexChars = sHexChars.ToUpper();
            byte[] byteArray;
            int arrayLength = sHexChars.Length / 2;

            byteArray = new byte[arrayLength];

            for (int i = 0; i < sHexChars.Length / 2; i++)
            {
                byte high = FromHexNibble(sHexChars.ElementAt(i * 2));
                byte low = FromHexNibble(sHexChars.ElementAt(i * 2 + 1));
                // The high nibble is shifted left four bits and ORed with the low one: 'B' and 'C'
                // give 11 << 4 | 12 = 0xBC.
                byteArray[i] = (byte)((high << 4) | low);
            }

            return byteArray;
        }


        public static byte FromHexNibble(char c)
        {
            // Digits subtract '0'. Letters subtract '7', whose code is 55, so 'A' (65) becomes 10
            // and 'F' (70) becomes 15, which is why callers must pass uppercase.
            if (c <= '9')
            {
                return (byte)(c - '0');
            }
            else if (c <= 'G')
            {
                return (byte)(c - '7');
            }

            throw new ArgumentException("Invalid char: " + c);
        }

        public static int CountNumberOfHighBits(int value)
        {
            int bitCount = 0;
            // Each pass clears the lowest set bit, so the loop runs once per set bit: 12 (1100)
            // becomes 8 (1000), then 0, giving a count of 2. An input of 0 returns 0.
            while (value > 0)
            {
                value = value & (value - 1); //and value with (value - 1) to turn off least significant bit of "value", which is a high bit
                bitCount++;
            }
            return bitCount;
        }

    }

    /// <summary>
    /// Maps text to and from single bytes: fifteen accented characters use the tables below, and
    /// every other character uses a direct cast.
    /// </summary>
    public class FleetwoodCharsetConverter
    {
        private static IDictionary<char, byte> utf8ToFleetwoodCharMap;
        private static IDictionary<byte, char> fleetwoodToUtf8CharMap;

        /// <summary>
        /// The two maps must stay exact inverses, so a pair added to one belongs in the other.
        /// Dictionary.Add throws on a repeated key, so a duplicate entry makes type initialization
        /// fail.
        /// </summary>
        static FleetwoodCharsetConverter()
        {
            utf8ToFleetwoodCharMap = new Dictionary<char, byte>();
            /*
ü=129
ú=227
ó=226
á=224
é=130
è=138
ç=135
à=133
ì=141
º=158
ö=148
ä=132
í=225
¿=159
ñ=155
             */

            utf8ToFleetwoodCharMap.Add('ü', 129);
            utf8ToFleetwoodCharMap.Add('ú', 227);
            utf8ToFleetwoodCharMap.Add('ó', 226);
            utf8ToFleetwoodCharMap.Add('á', 224);
            utf8ToFleetwoodCharMap.Add('é', 130);
            utf8ToFleetwoodCharMap.Add('è', 138);
            utf8ToFleetwoodCharMap.Add('ç', 135);
            utf8ToFleetwoodCharMap.Add('à', 133);
            utf8ToFleetwoodCharMap.Add('ì', 141);
            utf8ToFleetwoodCharMap.Add('º', 158);
            utf8ToFleetwoodCharMap.Add('ö', 148);
            utf8ToFleetwoodCharMap.Add('ä', 132);
            utf8ToFleetwoodCharMap.Add('í', 225);
            utf8ToFleetwoodCharMap.Add('¿', 159);
            utf8ToFleetwoodCharMap.Add('ñ', 155);

            fleetwoodToUtf8CharMap = new Dictionary<byte, char>();
            fleetwoodToUtf8CharMap.Add(129, 'ü');
            fleetwoodToUtf8CharMap.Add(227, 'ú');
            fleetwoodToUtf8CharMap.Add(226, 'ó');
            fleetwoodToUtf8CharMap.Add(224, 'á');
            fleetwoodToUtf8CharMap.Add(130, 'é');
            fleetwoodToUtf8CharMap.Add(138, 'è');
            fleetwoodToUtf8CharMap.Add(135, 'ç');
            fleetwoodToUtf8CharMap.Add(133, 'à');
            fleetwoodToUtf8CharMap.Add(141, 'ì');
            fleetwoodToUtf8CharMap.Add(158, 'º');
            fleetwoodToUtf8CharMap.Add(148, 'ö');
            fleetwoodToUtf8CharMap.Add(132, 'ä');
            fleetwoodToUtf8CharMap.Add(225, 'í');
            fleetwoodToUtf8CharMap.Add(159, '¿');
            fleetwoodToUtf8CharMap.Add(155, 'ñ');
        }

        public static byte[] GetBytes(string text)
        {
            // The result is always 12 bytes: longer text is cut after its twelfth character, and
            // shorter text leaves trailing zero bytes, which GetText treats as the end.
            byte[] result = new byte[12];

            for (int i = 0; i < text.Length; i++)
            {
                if (i >= 12)
                {
                    break;
                }
                char c = text[i];
                result[i] = GetByte(c);
            }
            return result;
        }

        private static byte GetByte(char c)
        {
            // An unmapped character is cast, keeping only the low eight bits of its UTF-16 code.
            byte result = (byte)c;
            if (utf8ToFleetwoodCharMap.ContainsKey(c))
            {
                result = utf8ToFleetwoodCharMap[c];
            }
            return result;
        }

        public static string GetText(byte[] payload, int begin, int end)
        {
            StringBuilder result = new StringBuilder();

            // A null payload, or a begin at or past the end, gives an empty string. The end may
            // exceed the array, because the loop also stops at payload.Length or at the first zero
            // byte.
            if (payload != null && begin < payload.Length)
            {

                for (int i = begin; i < end; i++)
                {
                    if (i >= payload.Length || payload[i] == 0x00)
                    {
                        break;
                    }
                    result.Append(GetUtf8Char(payload[i]));
                }
            }
            return result.ToString();
        }

        private static char GetUtf8Char(byte b)
        {
            // A byte missing from the map becomes the char with the same code, from 0 to 255.
            char result = (char)b;

            if (fleetwoodToUtf8CharMap.ContainsKey(b))
            {
                result = fleetwoodToUtf8CharMap[b];
            }

            return result;
        }


    }

}
