/*
 * Static string helpers that split camel case with spaces and left-pad digit strings with zeros so
 * they sort as numbers.
 */
using System;
using System.Text.RegularExpressions;

namespace garviNo.Cornerstone.Utility
{
    public class StringUtility
    {
        const int PADDING = 255;

        public static string ConvertCamelCaseToSpaced(string input)
        {
            // "CamelCaseText" becomes "Camel Case Text", and consecutive capitals each get a
            // space, so "HTTPServer" becomes "H T T P Server".
            return Regex.Replace(input, "(\\B[A-Z])", " $1");
        }

        public static string ConvertStringToSortableValue(string input)
        {
            Regex stringRX = new Regex(@"[a-zA-Z]");
            // Any ASCII letter leaves the input unchanged; otherwise it is padded to 255
            // characters, so "7" sorts before "42".
            if (stringRX.IsMatch(input))
                return input;

            return PadStringForSorting(input);
        }

        public static string PadStringForSorting(string input, int paddingAmount)
        {
            string padded = input;
            for (int i = 0; i < (paddingAmount - input.Length); i++)
                padded = "0" + padded;

            return padded;
        }

        public static string PadStringForSorting(string input)
        {
            return StringUtility.PadStringForSorting(input, PADDING);
        }




    }
}
