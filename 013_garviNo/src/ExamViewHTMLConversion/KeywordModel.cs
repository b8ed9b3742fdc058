/*
 * Holds one keyword, trimmed when set, and builds a search URL by placing the escaped keyword into
 * a fixed query string.
 */
using System;

namespace garviNo.ExamViewHTMLConversion {
    public class KeywordModel {
        private const string NetTrekkerUrlFormatString = "http://school.nettrekker.com/results/index.epl?keyword={0}&partner=PARTNER_ID";
        private string keyword;

        public string Keyword {
            get {
                return keyword;
            }
            // Null is kept as null; any other value loses leading and trailing white space, so "
            // cells " becomes "cells".
            set {
                keyword = value;
                if (keyword != null) {
                    keyword = keyword.Trim();
                }
            }
        }

        /// <summary>
        /// A null keyword becomes an empty keyword parameter instead of throwing.
        /// </summary>
        public string NetTrekkerUrl {
            get {
                // EscapeDataString escapes spaces and reserved characters such as & and # in the
                // keyword.
                return String.Format(NetTrekkerUrlFormatString, Uri.EscapeDataString(Keyword ?? String.Empty));
            }
        }
    }
}
