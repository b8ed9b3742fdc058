/*
 * Adds an extension method that joins a list of strings, putting Environment.NewLine after each
 * item.
 */
#region Using Directives

using System;
using System.Collections.Generic;

#endregion

namespace garviNo.Cornerstone.Utility
{
    public static class ListExtensions
    {
        #region Enums
        #endregion

        #region Delegates
        #endregion

        #region Events
        #endregion

        #region Methods

        #region Constructors
        #endregion

        #region Properties
        #endregion

        public static string ToNewLineSeparatedString(this List<string> list)
        {
            string result = string.Empty;

            foreach (string s in list)
            {
                result += s;
                result += Environment.NewLine;
            }

            // Trim removes the final newline, and also any whitespace at the start of the first
            // item and at the end of the last; an empty list gives an empty string.
            return result.Trim();
        }

        #endregion

        #region Fields and Consts
        #endregion
    }
}
