/*
 * Holds static lookup tables that map notification filter images and vpad icons to numbers.
 */
using System.Collections.Generic;

namespace garviNo.FlowUtils.Services
{
    public static class FlowNotificationsUtils
    {
        /// <summary>
        /// Maps each notification filter's image path to its type number, 0 to 3.
        /// </summary>
        public static Dictionary<string, int> PossibleNotificationsType = new Dictionary<string, int>()
        {
            { "img/notifications/importantFilter.png", 0 },
            { "img/notifications/vpadFilter.png", 1 },
            { "img/notifications/rise_hand.png", 2 },
            { "img/notifications/othersFilter.png", 3 },
        };

        /// <summary>
        /// Holds the same pairs as EnumerationUtils.VpadSettingsImages but is a separate object, so
        /// editing one copy leaves the other unchanged. Icon N maps to N + 1.
        /// </summary>
        public static Dictionary<string, int> VpadSettingsImages = new Dictionary<string, int>()
        {
            { "img/vpad_icon0_sm.png", 1 },
            { "img/vpad_icon1_sm.png", 2 },
            { "img/vpad_icon2_sm.png", 3 },
            { "img/vpad_icon3_sm.png", 4 },
            { "img/vpad_icon4_sm.png", 5 },
            { "img/vpad_icon5_sm.png", 6 },
            { "img/vpad_icon6_sm.png", 7 },
            { "img/vpad_icon7_sm.png", 8 },
            { "img/vpad_icon8_sm.png", 9 },
            { "img/vpad_icon9_sm.png", 10 }
        };

        /// <summary>
        /// Reverse of the table above.
        /// </summary>
        public static Dictionary<int, string> InverseVpadSettingsImages = new Dictionary<int, string>()
        {
            { 1, "img/vpad_icon0_sm.png" },
            { 2, "img/vpad_icon1_sm.png"},
            { 3, "img/vpad_icon2_sm.png" },
            { 4, "img/vpad_icon3_sm.png"},
            { 5, "img/vpad_icon4_sm.png" },
            { 6, "img/vpad_icon5_sm.png" },
            { 7, "img/vpad_icon6_sm.png" },
            { 8, "img/vpad_icon7_sm.png" },
            { 9, "img/vpad_icon8_sm.png" },
            { 10, "img/vpad_icon9_sm.png" },
        };
    }
}
