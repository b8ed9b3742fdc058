/*
 * Holds static lookup tables for locale codes: integer IDs to culture names, short culture names
 * to full region-specific names and back, and full names to the names a date picker uses.
 * getAvailableLocales reads only the ID table and turns it into a map keyed by a readable label.
 * The tables are public, writable static fields shared by every caller, so a change made through
 * one caller is seen by all others.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace garviNo.FlowUtils.Services {
    public static class LocalizationUtils {
        /// <summary>
        /// Keys have gaps (10 to 13 are absent, for example), so an ID must be looked up by key and
        /// not treated as a list index.
        /// </summary>
        public static Dictionary<int, string> availableLocales = new Dictionary<int, string> {
            { 0, "en" },
            { 1, "es" },
            { 2, "fr" },
            { 3, "nl" },
            { 4, "da" },
            { 5, "de" },
            { 6, "hr" },
            { 7, "pl" },
            { 8, "pt" },
            { 9, "pt-BR" },
            { 14, "ru" },
            { 16, "zh-CHT" },
            { 17, "tr" },
            { 19, "az" },
            { 21, "ko" },
            { 22, "vi" },
            { 24, "id" },
            { 25, "cs" },
            { 26, "th" },
            { 27, "sk" },
            { 29, "hu" },
            { 33, "sr" }
        };
        //Map from ambiguous to first disambiguated
        public static Dictionary<string, string> fromAmbiguougToDisambiguated = new Dictionary<string, string> {
            { "es","es-ES" }, { "en","en-US" }, { "de","de-DE" }, { "id","id-ID" }, { "nl","nl-NL" }, { "ko","ko-KR" }, { "cs","cs-CZ" }, { "fr","fr-FR" }, { "pl","pl-PL" }, { "pt","pt-PT" }, { "th","th-TH" }, { "sk","sk-SK" }, { "vi","vi-VN" }, { "lv","lv-LV" },
            { "tr","tr-TR" }, { "da","da-DK" }, { "ru","ru-RU" }, { "hu","hu-HU" }, { "no", "no-NO" }, { "ar", "ar-SA" },{ "pt-BR", "pt-BR" }, { "el", "el-GR" }, { "it", "it-IT"  }, { "ja", "ja-JP"},
            { "zh-CHT", "zh-CHT" }, { "zh-CN", "zh-CHT"  },  { "zh-TW", "zh-TW" }, { "uz", "uz-Latn-UZ" }, { "az", "az-Latn-AZ"}, { "hr", "hr-HR"} , { "sr", "sr-Latn-RS"  }
        };
        //Map from disambiguated to ambiguous
        public static Dictionary<string, string> fromDisambiguatedToAmbiguous = new Dictionary<string, string> {
            { "es-ES","es"}, { "en-US","en" }, { "de-DE","de" }, { "id-ID","id" }, { "nl-NL","nl" }, { "ko-KR","ko" }, { "cs-CZ","cs" }, { "fr-FR","fr" }, { "pl-PL","pl" }, { "pt-PT", "pt" }, { "th-TH","th" }, { "sk-SK","sk" }, { "vi-VN","vi" }, { "lv-LV","lv" },
            { "tr-TR","tr" }, { "da-DK","da" }, { "ru-RU","ru" }, { "hu-HU","hu" }, { "no-NO", "no" }, { "ar-SA", "ar" },{ "pt-BR", "pt-BR" }, { "el-GR", "el" }, { "it-IT", "it"  }, { "ja-JP", "ja"},
            { "zh-CHT", "zh-CHT" }, { "zh-CN", "zh-CHT"  },  { "zh-TW", "zh-TW" }, { "uz-Latn-UZ", "uz" }, { "az-Latn-AZ", "az"}, { "hr-HR", "hr"} , { "sr-Latn-RS", "sr"  }
        };

        // DatePicker uses generic culture names when possible, so we need to map from the original culture name to a datepicker culture
        // this dictionary is used to support this
        public static Dictionary<string, string> FromCurrentCultureToDatePickerCulture = new Dictionary<string, string> {
            { "ar-SA", "ar" }, { "es-ES","es"}, { "en-US","en" }, { "de-DE","de" }, { "id-ID","id" }, { "nl-NL","nl" }, { "ko-KR","ko" }, { "cs-CZ","cs" }, { "fr-FR","fr" }, { "pl-PL","pl" }, { "th-TH", "th" }, { "sk-SK","sk" }, { "vi-VN","vi" }, { "pt-BR", "pt"  }, { "pt-PT", "pt"},
            { "da-DK","da" }, { "tr-TR","tr" }, { "ru-RU","ru" }, { "zh-CHT", "zh"}, { "zh-CN", "zh"}, { "zh-TW", "zh"}, { "el-GR","el" }, { "hu-HU","hu" }, { "it-IT", "it" },  { "lv","lv-LV" }, { "no-NO", "no" }, { "ja-JP", "ja"}, { "az-Latn-AZ","az" }, { "uz-Latn-UZ","uz" }, {"hr-HR", "hr"}, {"sr-Latn-RS", "sr"} };

        /// <summary>
        /// Inverts availableLocales into label-to-ID pairs, where the label is the culture's native
        /// name in lower case plus the code in brackets; for the entry 2 = "fr" that gives
        /// "français (fr)" -&gt; 2.
        /// </summary>
        public static Dictionary<string, int> getAvailableLocales() {
            Dictionary<string, int> list = new Dictionary<string, int>();
            foreach (var item in availableLocales) {
                // A name that GetCultureInfo rejects, or a label that Add finds already present,
                // throws here and that locale is skipped, so the result can hold fewer entries
                // than availableLocales.
                try {
                    CultureInfo culture = CultureInfo.GetCultureInfo(item.Value);
                    // ToLower follows the current culture's casing rules. The bracketed code keeps
                    // two labels apart even when their native names match.
                    string descr = culture.NativeName.ToLower() + " (" + item.Value + ")";
                    list.Add(descr, item.Key);
                } catch(Exception) {
                }
            }

            // Returns an empty dictionary rather than null when no locale resolves.
            return list;
        }
    }
}
