/*
 * Maps tag image paths to tag numbers in both directions and builds a compressed, slash-free link
 * text for a question URL.
 */
using System.Collections.Generic;

namespace garviNo.FlowUtils.Services
{
    public static class FlowTagUtils
    {
        /// <summary>
        /// Tag numbers do not follow the file names (tag4 is 2, tag10 is 5), and InverseTagImages
        /// must hold the same pairs.
        /// </summary>
        public static Dictionary<string, int> TagImages = new Dictionary<string, int>()
        {
            { "img/tag1.png", 1 },
            { "img/tag4.png", 2 },
            { "img/tag7.png", 3 },
            { "img/tag6.png", 4 },
            { "img/tag10.png", 5 },
            { "img/tag2.png", 6 },
            { "img/tag3.png", 7 },
            { "img/tag5.png", 8 },
            { "img/tag9.png", 9 },
            { "img/tag8.png", 10 },

        };

        public static Dictionary<int, string> InverseTagImages = new Dictionary<int, string>()
        {
            { 1,"img/tag1.png" },
            { 2,"img/tag4.png" },
            { 3,"img/tag7.png" },
            { 4,"img/tag6.png" },
            { 5,"img/tag10.png" },
            { 6,"img/tag2.png" },
            { 7,"img/tag3.png" },
            { 8,"img/tag5.png" },
            { 9,"img/tag9.png" },
            { 10,"img/tag8.png" }
        };

        public static string EncodeUrlForQuestion(string url)
        {
            string returnUrl = null; 
            StringCompressor stringCompressor = new StringCompressor(System.Text.Encoding.UTF8);
            // The URL gets the "localhost/launch?" prefix before UTF-8 compression through
            // StringCompressor.
            stringCompressor.UnCompressed = "localhost/launch?" + url;
            returnUrl = stringCompressor.Compressed;
            // Every "/" in the compressed text becomes "-", so the only slash left is the one
            // appended after "z".
            returnUrl = returnUrl.Replace("/", "-");
            returnUrl = returnUrl + "z/";
            return returnUrl;
        }        
    }
}
