/*
 * String constants, each with a value identical to its field name, grouped by a leading prefix
 * such as SESSION, QUESTION, RESULT or LICENSE.
 */
namespace garviNo.Starfish.UsageReporting
{
	public static class UsageDetail
	{
		/// <summary>
		/// Keeping each value equal to its name lets a key found as text be traced back to its
		/// constant by search. The SESSION_ group is in alphabetical order except
		/// SESSION_QUESTIONCOUNT, which comes last.
		/// </summary>
		public const string SESSION_CURRENTCULTURE = "SESSION_CURRENTCULTURE";
		public const string SESSION_END = "SESSION_END";
		public const string SESSION_ISANONYMOUS = "SESSION_ISANONYMOUS";
		public const string SESSION_ISSELFPACED = "SESSION_ISSELFPACED";
		public const string SESSION_JOINBY = "SESSION_JOINBY";
		public const string SESSION_NAME = "SESSION_NAME";
		public const string SESSION_PAGEID = "SESSION_PAGEID";
		public const string SESSION_SCREENCAPTURE = "SESSION_SCREENCAPTURE";
		public const string SESSION_SCREENDISPLAY = "SESSION_SCREENDISPLAY";
		public const string SESSION_START = "SESSION_START";
		public const string SESSION_STUDENTCOUNT = "SESSION_STUDENTCOUNT";
		public const string SESSION_STUDENTDEVICEJOIN = "SESSION_STUDENTDEVICEJOIN";
		public const string SESSION_QUESTIONCOUNT = "SESSION_QUESTIONCOUNT";
		/// <summary>
		/// Each LESSON_ entry is VIEW followed directly by the view name, with no separator.
		/// </summary>
		public const string LESSON_VIEWCURTAIN = "LESSON_VIEWCURTAIN";
		public const string LESSON_VIEWDESKTOP = "LESSON_VIEWDESKTOP";
		public const string LESSON_VIEWSCREENSHOT = "LESSON_VIEWSCREENSHOT";
		public const string LESSON_VIEWSCREENSORTER = "LESSON_VIEWSCREENSORTER";
		public const string LESSON_VIEWWHITEBOARD = "LESSON_VIEWWHITEBOARD";
		/// <summary>
		/// The QUESTION_ group follows the same pattern: the prefix, then a single run-together
		/// word.
		/// </summary>
		public const string QUESTION_MODE = "QUESTION_MODE";
		public const string QUESTION_PROPERTIES = "QUESTION_PROPERTIES";
		public const string QUESTION_TIMER = "QUESTION_TIMER";
		public const string QUESTION_RESPONSEGRID = "QUESTION_RESPONSEGRID";
		public const string QUESTION_ONSCREENDISTRIBUTION = "QUESTION_ONSCREENDISTRIBUTION";
		public const string QUESTION_CORRECTANSWER = "QUESTION_CORRECTANSWER";
		/// <summary>
		/// The three RESULT_ report entries end in SORTOPTIONS or FILTEROPTIONS after the report
		/// name.
		/// </summary>
		public const string RESULT_ACTIVEPAGE = "RESULT_ACTIVEPAGE";
		public const string RESULT_STUDENTPERFORMANCEREPORTSORTOPTIONS = "RESULT_STUDENTPERFORMANCEREPORTSORTOPTIONS";
		public const string RESULT_PERFORMANCESUMMARYREPORTSORTOPTIONS = "RESULT_PERFORMANCESUMMARYREPORTSORTOPTIONS";
		public const string RESULT_ITEMSUMMARYREPORTFILTEROPTIONS = "RESULT_ITEMSUMMARYREPORTFILTEROPTIONS";
		public const string NOTE_CREATED = "NOTE_CREATED";
		public const string NOTE_SHARED = "NOTE_SHARED";
		public const string TOOL_PROPERTIES = "TOOL_PROPERTIES";
		public const string FAVORITE_PROPERTIES = "FAVORITE_PROPERTIES";
		/// <summary>
		/// These repeat SESSION_START and SESSION_END behind an extra prefix, so the strings stay
		/// distinct from those two.
		/// </summary>
		public const string CONSTRUCTED_RESPONSE_SESSION_START = "CONSTRUCTED_RESPONSE_SESSION_START";
		public const string CONSTRUCTED_RESPONSE_SESSION_END = "CONSTRUCTED_RESPONSE_SESSION_END";
		/// <summary>
		/// The LICENSE_ and PLUGIN_ prefixes match the LICENSE and PLUGIN constants in
		/// UsageContext.
		/// </summary>
		public const string LICENSE_DONGLE_CONNECTED = "LICENSE_DONGLE_CONNECTED";
		public const string LICENSE_DONGLE_DISCONNECTED = "LICENSE_DONGLE_DISCONNECTED";
		public const string PLUGIN_COURSE_IMPORTED = "PLUGIN_COURSE_IMPORTED";
		public const string PLUGIN_TEST_IMPORTED = "PLUGIN_TEST_IMPORTED";
	}
}
