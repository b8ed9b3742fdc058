/*
 * Holds lookup tables that pair display labels, codes, icon paths and numbers for question,
 * content and LMS settings, plus step functions that move a value to a neighbouring allowed entry.
 * Most tables come in forward and Inverse pairs, which must hold the same pairs for lookups to
 * round-trip. The add and take methods walk newQuestionTimes, NumOfDecimals or NumOfSeconds in
 * listed order, which they rely on being ascending. The spinner methods snap numbers to a grid of
 * fives bounded by NumericSpinnerMin and NumericSpinnerMax. Every field is public, static and
 * writable, so a change made by any caller is seen everywhere.
 */
using System.Collections.Generic;

namespace garviNo.FlowUtils.Services
{
    public static class EnumerationUtils
    {
        /// <summary>
        /// The divisor in getNextStep and getPreviousStep is the literal 5. Changing
        /// NumericSpinnerStep alone therefore changes the spacing of the results but not where
        /// values are snapped.
        /// </summary>
        public static double NumericSpinnerStep = 5;
        public static double NumericSpinnerMax = 100;
        public static double NumericSpinnerMin = -100;

        /// <summary>
        /// Maps a minutes:seconds label to seconds; for example, "01:15" maps to 75.
        /// </summary>
        public static Dictionary<string, int> QuestionTimes = new Dictionary<string, int>()
        {
            { "00:10", 10 },
            { "00:20", 20 },
            { "00:30", 30 },
            { "00:45", 45 },
            { "01:00", 60 },
            { "01:15", 75 },
            { "01:30", 90 },
            { "01:45", 105 },
            { "02:00", 120 },
            { "02:30", 150 },
            { "03:00", 180 },
            { "03:30", 210 },
            { "04:00", 240 },
            { "04:30", 270 },
            { "05:00", 300 },
            { "06:00", 360 },
            { "07:00", 420 },
            { "08:00", 480 },
            { "09:00", 540 },
            { "10:00", 600 },
            { "12:00", 720 },
            { "14:00", 840 },
            { "16:00", 960 },
            { "18:00", 1080 },
            { "20:00", 1200 },
            { "25:00", 1500 },
            { "30:00", 1800 },
            { "40:00", 2400 },
            { "50:00", 3000 },
            { "60:00", 3600 },
        };

        public static Dictionary<int, int> NumOfDecimals = new Dictionary<int, int>()
        {
            { 0, 0 },
            { 1, 1 },
            { 2, 2 },
            { 3, 3 },
        };

        public static Dictionary<int, int> NumOfSeconds = new Dictionary<int, int>()
        {
            { 1, 1 },
            { 2, 2 },
            { 3, 3 },
            { 4, 4 },
            { 5, 5 },
            { 6, 6 },
            { 7, 7 },
            { 8, 8 },
            { 9, 9 },
            { 10, 10 }
        };

        /// <summary>
        /// Holds the same 30 durations as QuestionTimes, keyed by position 0 to 29, so the step
        /// methods can move one entry at a time.
        /// </summary>
        public static Dictionary<int, int> newQuestionTimes = new Dictionary<int, int>()
        {
            { 0, 10 },
            { 1, 20 },
            { 2, 30 },
            { 3, 45 },
            { 4, 60 },
            { 5, 75 },
            { 6, 90 },
            { 7, 105 },
            { 8, 120 },
            { 9, 150 },
            { 10, 180 },
            { 11, 210 },
            { 12, 240 },
            { 13, 270 },
            { 14, 300 },
            { 15, 360 },
            { 16, 420 },
            { 17, 480 },
            { 18, 540 },
            { 19, 600 },
            { 20, 720 },
            { 21, 840 },
            { 22, 960 },
            { 23, 1080 },
            { 24, 1200 },
            { 25, 1500 },
            { 26, 1800 },
            { 27, 2400 },
            { 28, 3000 },
            { 29, 3600 },
        };

        public static double addTime(double seconds)
        {
            // Finds the last entry at or below the truncated seconds and returns the next one,
            // capped at key 29. For example, 50 stops at 45 (key 3) and returns 60, 60 returns 75,
            // and 3600 stays 3600. A value under 10 leaves ret at -1, so key 0 (10) is returned.
            int ret = -1;
            foreach (var element in newQuestionTimes)
            {
                if (element.Value <= (int)seconds)
                {
                    ret = element.Key;
                }
            }
            int newKey = ret != 29 ? ret + 1 : ret;
            return newQuestionTimes[newKey];
        }

        public static double takeTime(double seconds)
        {
            // Finds the first entry at or above seconds and returns the one before it, floored at
            // key 0. Both 50 and 60 match 60 (key 4) and return 45, and 10 returns 10. Above 3600
            // nothing matches, ret stays -1, and looking up key -2 throws KeyNotFoundException.
            int ret = -1;
            foreach (var element in newQuestionTimes)
            {
                if (element.Value >= (int)seconds)
                {
                    ret = element.Key;
                    break;
                }
            }
            int newKey = ret != 0 ? ret - 1 : ret;
            return newQuestionTimes[newKey];
        }

        public static double addDecimals(int decim)
        {
            // Same pattern over 0 to 3: 1 gives 2, 3 stays 3, and anything below 0 gives 0.
            int ret = -1;
            foreach (var element in NumOfDecimals)
            {
                if (element.Value <= decim)
                {
                    ret = element.Key;
                }
            }
            int newKey = ret != 3 ? ret + 1 : ret;
            return NumOfDecimals[newKey];
        }

        public static double takeDecimals(int decim)
        {
            // 2 gives 1 and 0 stays 0. Above 3 nothing matches, and looking up key -2 throws.
            int ret = -1;
            foreach (var element in NumOfDecimals)
            {
                if (element.Value >= decim)
                {
                    ret = element.Key;
                    break;
                }
            }
            int newKey = ret != 0 ? ret - 1 : ret;
            return NumOfDecimals[newKey];
        }

        public static double addSeconds(int decim)
        {
            // Same pattern over 1 to 10, capped at 10: 5 gives 6. Below 1, ret stays -1 and key 0,
            // which NumOfSeconds lacks, throws.
            int ret = -1;
            foreach (var element in NumOfSeconds)
            {
                if (element.Value <= decim)
                {
                    ret = element.Key;
                }
            }
            int newKey = ret != 10 ? ret + 1 : ret;
            return NumOfSeconds[newKey];
        }

        public static double takeSeconds(int decim)
        {
            // Floored at 1: 5 gives 4 and 1 stays 1. Above 10, key -2 is looked up and throws.
            int ret = -1;
            foreach (var element in NumOfSeconds)
            {
                if (element.Value >= decim)
                {
                    ret = element.Key;
                    break;
                }
            }
            int newKey = ret != 1 ? ret - 1 : ret;
            return NumOfSeconds[newKey];
        }

        public static double getNextStep(double currentValue)
        {
            // Anything below -100, including values under -1000, gives -100; 100 and above give
            // 100.
            if (currentValue >= NumericSpinnerMin * 10 && currentValue < NumericSpinnerMin)
            {
                return NumericSpinnerMin;
            }
            else if (currentValue >= NumericSpinnerMax)
            {
                return NumericSpinnerMax;
            }
            else if (currentValue < NumericSpinnerMin)
            {
                return NumericSpinnerMin;
            }

            // Integer division truncates toward zero before one step is added: 12 gives 10 + 5 =
            // 15, 15 gives 20, -12 gives -10 + 5 = -5, and 99.5 gives 100.
            int baseToCalculate = (int)currentValue / 5;
            double s = (baseToCalculate * NumericSpinnerStep);
            return s + NumericSpinnerStep;
        }

        public static double getPreviousStep(double currentValue)
        {
            // At or below -100 the result is -1000, ten times the minimum; above 100 it is 100.
            if (currentValue <= NumericSpinnerMin)
            {
                return NumericSpinnerMin * 10;
            }
            else if (currentValue <= NumericSpinnerMin)
            {
                return NumericSpinnerMin;
            }
            else if (currentValue > NumericSpinnerMax)
            {
                return NumericSpinnerMax;
            }

            // The truncated multiple of five is returned if it is below the value, otherwise one
            // step less: 12 gives 10, 15 gives 10, -12 truncates to -10 and so gives -15, and 100
            // gives 95.
            int baseToCalculate = (int)currentValue / 5;
            double s = (baseToCalculate * NumericSpinnerStep);
            return s < currentValue ? s : s - NumericSpinnerStep;
        }

        /// <summary>
        /// "none" (-1) means no answer is set; letters A to J map to 1 to 10.
        /// </summary>
        public static Dictionary<string, int> QuestionPossibleAnswers = new Dictionary<string, int>()
        {
            { "none", -1 },
            { "A", 1 },
            { "B", 2 },
            { "C", 3 },
            { "D", 4 },
            { "E", 5 },
            { "F", 6 },
            { "G", 7 },
            { "H", 8 },
            { "I", 9 },
            { "J", 10 }
        };

        /// <summary>
        /// Exact reverse of QuestionPossibleAnswers; an entry added to one needs its mirror here.
        /// </summary>
        public static Dictionary<int, string> InverseQuestionPossibleAnswers = new Dictionary<int, string>()
        {
            { -1, "none" },
            { 1, "A" },
            { 2, "B" },
            { 3, "C" },
            { 4, "D" },
            { 5, "E" },
            { 6, "F" },
            { 7, "G" },
            { 8, "H" },
            { 9, "I" },
            { 10, "J" },
        };

        /// <summary>
        /// Option counts from 2 to 10, label to number.
        /// </summary>
        public static Dictionary<string, int> QuestionPossibleOptions = new Dictionary<string, int>()
        {
            { "2", 2 },
            { "3", 3 },
            { "4", 4 },
            { "5", 5 },
            { "6", 6 },
            { "7", 7 },
            { "8", 8 },
            { "9", 9 },
            { "10", 10 }
        };

        /// <summary>
        /// Unlike in QuestionPossibleAnswers, "none" here is 0, with true as 1 and false as 2.
        /// </summary>
        public static Dictionary<string, int> QuestionPossibleAnswersTF = new Dictionary<string, int>()
        {
            { "none", 0 },
            { "true", 1 },
            { "false", 2 }
        };

        /// <summary>
        /// The numbers are not consecutive: the third entry is 5. InversePossibleLMS mirrors the
        /// same pairs.
        /// </summary>
        public static Dictionary<string, int> PossibleLMS = new Dictionary<string, int>()
        {
            { "Moodle", 0 },
            { "Blackboard", 1 },
            { "Flow API server", 5 }
        };

        public static Dictionary<int, string> InversePossibleLMS = new Dictionary<int, string>()
        {
            { 0, "Moodle" },
            { 1, "Blackboard" },
            { 5, "Flow API server" },
        };

        /// <summary>
        /// Maps a percentage label to its whole number; for example, "33%" maps to 33.
        /// </summary>
        public static Dictionary<string, int> QuestionPenalties = new Dictionary<string, int>()
        {
            { "0%", 0 },
            { "10%", 10 },
            { "20%", 20 },
            { "25%", 25 },
            { "33%", 33 },
            { "40%", 40 },
            { "50%", 50 },
            { "60%", 60 },
            { "75%", 75 },
            { "80%", 80 },
            { "100%", 100 }
        };

        /// <summary>
        /// Numbers 0 to 6 match ViewQuestionTypes and the keys of QuestionTypeIcons.
        /// </summary>
        public static Dictionary<string, int> QuestionTypes = new Dictionary<string, int>()
        {
            { "tf", 0 },
            { "mc", 1 },
            { "ma", 2 },
            { "st", 3 },
            { "nu", 4 },
            { "co", 5 },
            { "in", 6 }
        };

        public static Dictionary<int, string> InverseQuestionTypes = new Dictionary<int, string>()
        {
            { 0, "tf" },
            { 1, "mc" },
            { 2, "ma" },
            { 3, "st" },
            { 4, "nu" },
            { 5, "co" },
            { 6, "in" }
        };

        /// <summary>
        /// Leads to the codes keyed in QuestionTypes, so a name reaches a number in two lookups;
        /// for example, "Numeric" gives "nu", which gives 4.
        /// </summary>
        public static Dictionary<string, string> domainToQuestionTypes = new Dictionary<string, string>()
        {
            { "TrueFalse", "tf" },
            { "MultipleChoice", "mc" },
            { "MultipleSelect", "ma" },
            { "ShortAnswer", "st" },
            { "Numeric", "nu" },
            { "ConstructedResponse", "co" },
            { "Informative", "in" }
        };

        /// <summary>
        /// Each icon's file index is one less than its number: vpad_icon0 maps to 1 and vpad_icon9
        /// maps to 10.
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

        /// <summary>
        /// InverseContentSources holds these same pairs reversed.
        /// </summary>
        public static Dictionary<string, int> ContentSources = new Dictionary<string, int>()
        {
            { "youtube", 0 },
            { "url", 1 },
            { "image", 2 },
        };

        public static Dictionary<int, string> InverseContentSources = new Dictionary<int, string>()
        {
            { 0, "youtube" },
            { 1, "url" },
            { 2, "image" },
        };

        /// <summary>
        /// Keyed by the QuestionTypes numbers; QuestionTypeIconsInverse recovers the number from a
        /// path.
        /// </summary>
        public static Dictionary<int, string> QuestionTypeIcons = new Dictionary<int, string>()
        {
            { 0, "img/trueQ.png" },
            { 1, "img/mcQ.png" },
            { 2, "img/maQ.png" },
            { 3, "img/textQ.png" },
            { 4, "img/numericQ.png" },
            { 5, "img/constructedQ.png" },
            { 6, "img/infoQ.png" },
        };

        public static Dictionary<string, int> QuestionTypeIconsInverse = new Dictionary<string, int>()
        {
            { "img/trueQ.png",  0},
            { "img/mcQ.png" , 1},
            { "img/maQ.png" ,  2},
            { "img/textQ.png" , 3},
            { "img/numericQ.png",  4},
            { "img/constructedQ.png" , 5},
            { "img/infoQ.png", 6 },
        };

        /// <summary>
        /// Values match QuestionTypes, so a type's number casts straight to this enum; Unknown (-1)
        /// has no entry in any table.
        /// </summary>
        public enum ViewQuestionTypes : int
        {
            Unknown = -1,
            TrueFalse = 0,
            MultipleChoice = 1,
            MultipleAnswer = 2,
            ShortText = 3,
            Numeric = 4,
            Constructed = 5,
            Informative = 6
        };
    }
}
