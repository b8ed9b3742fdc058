/*
 * Turns ExamView word-processor records into question data and supporting drawing objects. Raw
 * bytes become text through the default encoding. Char 16 and char 17 act as separators:
 * ParseQuestionText and the two ExtractQuestionTextandAnswers overloads split that text into
 * stems, choices, correct answers, rationale and feedback, and return them in dictionaries keyed
 * by DictionaryKeys names. AddingObjectPlaceHolders must run before ExtractingTablesInfo. It swaps
 * object characters for "[Type Object Index:n]" placeholders and plants five-character style
 * markers, which GetTableInfo and UnpackingTablesInfo read, strip and turn into cell-relative
 * positions in the shared object and style arrays. RemoveUnwantedStyleRecords then prunes what is
 * left. Standards lookup, twip conversion, borders, fonts and shading brushes back the rendering
 * side.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using SteamPunk.HostSystemUtility;
using garviNo.Cornerstone.Configuration;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// This class provides helper functions to parse and render ExamView word processor data.
    /// </summary>
	public class ExamViewUtilities : IDisposable
	{
		#region Member variables
		/// <summary>
		/// Twips are 1/1440 inch; LTwipsToDev and TwipsToDev divide by this to turn twips times a
		/// device factor (such as 96 dots per inch) into device units.
		/// </summary>
		public const int TWIPS_PER_INCH = 1440;
		/// <summary>
		/// Style bits combine with OR, so bold italic text carries 1 | 4 = 5.
		/// </summary>
		public const long WP_STYLE_PLAIN = 0L;
		public const long WP_STYLE_BOLD = 1L;
		public const long WP_STYLE_UNDERLINE = 2L;
		public const long WP_STYLE_ITALIC = 4L;
		public const long WP_STYLE_SUPERSCRIPT = 8L;
		public const long WP_STYLE_SUBSCRIPT = 16L;
		public const long WP_STYLE_STRIKETHRU = 32L;

		/// <summary>
		/// Cell flags are bit masks tested against CellRecord.flags. Elsewhere the raw checks
		/// "flags == 4 || flags == 12" are exactly ENDROW alone and ENDROW | ENDTABLE.
		/// </summary>
		private const long CELLFLAG_STARTTABLE = 1L;
		private const long CELLFLAG_STARTROW = 2L;
		private const long CELLFLAG_ENDROW = 4L;
		private const long CELLFLAG_ENDTABLE = 8L;
		private const long CELLFLAG_FORCEINVERT = 16L;
		private const long CELLFLAG_PROTECTED = 32L;
		private const long CELLFLAG_STARTPILE = 64L;
		private const long CELLFLAG_ENDPILE = 128L;
		private const long CELLFLAG_MIDPILE = 256L;

		/// <summary>
		/// Border type codes sit in the low byte of each BorderRecord side word (see
		/// GetBorderInfo). GetLineThickness maps them to twips and triples the widths of the DOUBLE
		/// codes 10 to 12.
		/// </summary>
		private const int WP_BORDER_NONE = 0;
		private const int WP_BORDER_SINGLE1 = 1;
		private const int WP_BORDER_SINGLE2 = 2;
		private const int WP_BORDER_SINGLE3 = 3;
		private const int WP_BORDER_SINGLE4 = 4;
		private const int WP_BORDER_SINGLE5 = 5;
		private const int WP_BORDER_SINGLE6 = 6;
		private const int WP_BORDER_DOUBLE1 = 10;
		private const int WP_BORDER_DOUBLE2 = 11;
		private const int WP_BORDER_DOUBLE3 = 12;
		private const int WP_BORDER_NOTPRESENT = 254;
		private const int WP_BORDER_INDETERMINATE = 255;

		/// <summary>
		/// Shading pattern percentages. MakeShadingBrush returns no brush for anything at or below
		/// WP_SHADING_0 (so NONE and INDETERMINATE too) or above WP_SHADING_100.
		/// </summary>
		private const int WP_SHADING_INDETERMINATE = -2;
		private const int WP_SHADING_NONE = -1;
		private const int WP_SHADING_0 = 0;
		private const int WP_SHADING_5 = 5;
		private const int WP_SHADING_10 = 10;
		private const int WP_SHADING_20 = 20;
		private const int WP_SHADING_25 = 25;
		private const int WP_SHADING_30 = 30;
		private const int WP_SHADING_40 = 40;
		private const int WP_SHADING_50 = 50;
		private const int WP_SHADING_60 = 60;
		private const int WP_SHADING_70 = 70;
		private const int WP_SHADING_75 = 75;
		private const int WP_SHADING_80 = 80;
		private const int WP_SHADING_90 = 90;
		private const int WP_SHADING_100 = 100;

		/// <summary>
		/// Resolved once when the type is first used; if the container cannot supply an
		/// ILogManager, the static initializer throws and every member of the class fails.
		/// </summary>
		private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger( typeof( ExamViewUtilities ) );
		/// <summary>
		/// One bit per choice letter, the same layout GetMultipleResponseAnswers decodes: a mask of
		/// 5 means A and C.
		/// </summary>
		internal enum MRAnswers
		{
			A = 1,
			B = 2,
			C = 4,
			D = 8,
			E = 16,
			F = 32,
			G = 64,
			H = 128
		}


		/// <summary>
		/// Each array is an 8x8 monochrome tile, one int per row. MakeShadingBrush tests bit 0x80
		/// &gt;&gt; x for column x, so only the low eight bits of each entry matter.
		/// </summary>
		private static int[] gray5 = new int[] { 0x88, 0x22, 0x88, 0x22, 0x88, 0x22, 0x88, 0x22 };
		private static int[] gray20 = new int[] { 0x55, 0xaa, 0x55, 0xaa, 0x55, 0xaa, 0x55, 0xaa };
		private static int[] gray25 = new int[] { 0x77, 0xdd, 0x77, 0xdd, 0x77, 0xdd, 0x77, 0xdd };
		/// <summary>
		/// MakeShadingBrush picks the colour tiles by shading percentage; set bits draw in the fore
		/// colour, clear bits in the back colour.
		/// </summary>
		private static int[] color5 = new int[] { 0x00, 0x20, 0x00, 0x00, 0x00, 0x02, 0x00, 0x00 };
		private static int[] color10 = new int[] { 0x00, 0x02, 0x00, 0x20, 0x00, 0x02, 0x00, 0x20 };
		private static int[] color20 = new int[] { 0x00, 0x22, 0x00, 0x88, 0x00, 0x22, 0x00, 0x88 };
		private static int[] color25 = new int[] { 0x88, 0x22, 0x88, 0x22, 0x88, 0x22, 0x88, 0x22 };
		private static int[] color30 = new int[] { 0x44, 0xaa, 0x11, 0xaa, 0x44, 0xaa, 0x11, 0xaa };
		private static int[] color40 = new int[] { 0x45, 0xaa, 0x55, 0xaa, 0x54, 0xaa, 0x55, 0xaa };
		private static int[] color50 = new int[] { 0x55, 0xaa, 0x55, 0xaa, 0x55, 0xaa, 0x55, 0xaa };
		private static int[] color60 = new int[] { 0x55, 0xbb, 0x55, 0xee, 0x55, 0xbb, 0x55, 0xee };
		private static int[] color70 = new int[] { 0x77, 0xdd, 0x77, 0xdd, 0x77, 0xdd, 0x77, 0xdd };
		private static int[] color75 = new int[] { 0xff, 0xdd, 0xff, 0x77, 0xff, 0xdd, 0xff, 0x77 };
		private static int[] color80 = new int[] { 0xff, 0xbf, 0xff, 0xfb, 0xff, 0xbf, 0xff, 0xfb };
		private static int[] color90 = new int[] { 0xdf, 0xff, 0xff, 0xff, 0xfd, 0xff, 0xff, 0xff };

		#endregion 

		#region ***************************************************Handle raw data***************************************************
		/// <summary>
		/// Builds a Bitmap from a DIB-style buffer. For indexed formats the palette is read first
		/// as nbiClrUsed four-byte entries at the start of the buffer, in blue, green, red, unused
		/// order. The pixel rows are copied from a window that ends 40 bytes before the buffer's
		/// end. Other formats copy from offset 0. The buffer's rows must already be padded to the
		/// GDI+ stride, because exactly Stride * Height bytes are copied.
		/// </summary>
		internal Bitmap ConvertRawDataToBitMap(Byte[] buffer, int nWidth, int nHeight, int nBitCount, int nbiClrUsed)
		{
			Size bitmapSize = new Size(nWidth, nHeight);
			// Bit counts other than the listed ones give PixelFormat.Undefined, which the Bitmap
			// constructor below does not accept.
			PixelFormat pf = GetPixelFormat(nBitCount);
			Bitmap bitmap = new Bitmap(bitmapSize.Width, bitmapSize.Height, pf);
			Rectangle re = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
			int nPadding = 0;
			switch (pf)
			{
				case PixelFormat.Format1bppIndexed:
				case PixelFormat.Format4bppIndexed:
				case PixelFormat.Format8bppIndexed:
					ColorPalette xPalette = bitmap.Palette;
					int bindex = 0;
					// nbiClrUsed must not exceed the palette size of the format (2, 16 or 256
					// entries), or Entries[i] goes out of range.
					for (int i = 0; i < nbiClrUsed; i++)
					{
						// Palette entries are stored blue first, so the red byte is at offset 2
						// and the blue byte at offset 0; alpha is forced to opaque.
						xPalette.Entries[i] = Color.FromArgb(0xff, System.Convert.ToInt16(buffer[bindex + 2]), System.Convert.ToInt16(buffer[bindex + 1]), System.Convert.ToInt16(buffer[bindex]));
						bindex += 4;
					}
					// The Palette getter returns a copy, so the edited palette only takes effect
					// once it is assigned back here.
					bitmap.Palette = xPalette;
					break;
			}

			BitmapData bitmapData = bitmap.LockBits(re, ImageLockMode.WriteOnly, pf);
			switch (pf)
			{
				case PixelFormat.Format1bppIndexed:
				case PixelFormat.Format4bppIndexed:
				case PixelFormat.Format8bppIndexed:
					// Offset of the pixel data for indexed images: buffer length minus pixel bytes
					// minus 40. For example, 8bpp, width 10 (stride 12), height 5, in a 1124-byte
					// buffer gives 1124 - 60 - 40 = 1024.
					nPadding = buffer.Length - bitmapData.Stride * bitmap.Height;
					nPadding -= 40;
					break;
			}
			// Copies the whole locked area in one block; if the buffer is shorter than offset +
			// Stride * Height, Marshal.Copy throws.
			System.Runtime.InteropServices.Marshal.Copy(buffer, nPadding, bitmapData.Scan0, bitmapData.Stride * bitmap.Height);
			
			bitmap.UnlockBits(bitmapData);
            // Rotate180FlipX is the same as a vertical flip, turning the bottom-up row order of
            // the source into top-down.
            bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);
			return bitmap;
		}

		/// <summary>
		/// Maps a bit depth to a GDI+ format. 16 bits are read as RGB555 and 32 bits as RGB with no
		/// alpha; only 64 bits keep alpha.
		/// </summary>
		private PixelFormat GetPixelFormat(int nPixelBitCount)
		{
			PixelFormat pxf = PixelFormat.Undefined;
			switch(nPixelBitCount)
			{
				case 1: pxf = PixelFormat.Format1bppIndexed; break;
				case 4: pxf = PixelFormat.Format4bppIndexed; break;
				case 8: pxf = PixelFormat.Format8bppIndexed; break;
				case 16: pxf = PixelFormat.Format16bppRgb555; break;
				case 24: pxf = PixelFormat.Format24bppRgb; break;
				case 32: pxf = PixelFormat.Format32bppRgb; break;
				case 48: pxf = PixelFormat.Format48bppRgb; break;
				case 64: pxf = PixelFormat.Format64bppArgb; break;
				default: pxf = PixelFormat.Undefined; break;
			}
			return pxf;
		}
		#endregion

        #region ************************************String related Converters/Extractors ***************************************
        /// <summary>
        /// This function replaces special character (Binary 16) with new line character and (Binary 17) with blank space.
        /// </summary>
        /// <param name="wpTextString"></param>
        /// <returns></returns>
		internal string ReplaceSpecialChars(string wpTextString)
		{
            // Char 16 separates paragraphs and char 17 separates cells or fields. Flattening them
            // gives readable text but loses the structure that the parsing methods below depend
            // on, so this must not run before them.
            wpTextString = wpTextString.Replace(Convert.ToChar(16).ToString(), "\n");
            wpTextString = wpTextString.Replace(Convert.ToChar(17).ToString(), " ");
            return wpTextString;            
		}
		/// <summary>
		/// This function converts raw data of the docment into a default string
		/// </summary>
		/// <param name="rawData"></param>
		/// <returns></returns>
		internal string GetDefaultString(Byte[] rawData)
		{
			// The decoded text depends on the runtime's default encoding, so the same bytes can
			// give different strings on different machines.
			return Encoding.Default.GetString(rawData);
		}

		/// <summary>
		/// This function involves parsing the question document body to pull out question stem, answer choices.
		/// </summary>
		/// <param name="wpTextString"></param>
		/// <param name="choices"></param>
		/// <returns></returns>
		internal Dictionary<string, object> ParseQuestionText(string wpTextString, int choices)
		{
			Dictionary<string, object> Result = new Dictionary<string, object>();			
			int lastIndex = wpTextString.LastIndexOf(Convert.ToChar(16).ToString());
			// The test is > 0, so a text with no char 16 or with one only at position 0 keeps its
			// whole text as the stem and gets no AnswerChoices key. The multiple-choice cases of
			// ExtractQuestionTextandAnswers then fail when they read that key.
			if (lastIndex > 0)
			{
				string questionText = wpTextString.Substring(0, lastIndex);
				string choicesData = wpTextString.Substring(lastIndex + 1);
				string[] answerChoices = GetAnswerChoices(choicesData, choices);
				Result.Add(DictionaryKeys.QuestionText.ToString(), questionText);
				Result.Add(DictionaryKeys.AnswerChoices.ToString(), answerChoices);
			}
			else
			{
				Result.Add(DictionaryKeys.QuestionText.ToString(), wpTextString);				
			}
			return Result;
		}

		/// <summary>
		/// this function parses the answer document text of the essay question into rationale and feedback
		/// </summary>
		/// <param name="wpTextString"></param>
		/// <returns></returns>
		internal Dictionary<string, object> ParseRationaleFeedback(string wpTextString)
		{
			// Splits an answer document into rationale (text before the last char 16) and a
			// feedback list. Text without char 16 is all rationale and gets no Feedback key.
			Dictionary<string, object> Result = new Dictionary<string, object>();
			int lastIndex = wpTextString.LastIndexOf(Convert.ToChar(16).ToString());

			if (lastIndex >= 0)
			{
				string Rationale = string.Empty;
				// The feedback text starts at the first char 17 in the whole string, even when
				// that char lies inside the rationale part; the char itself is kept, so the split
				// below yields a leading empty entry.
				int firstIndex = wpTextString.IndexOf(Convert.ToChar(17).ToString());
				Rationale = wpTextString.Substring(0, lastIndex);
				string feedbackText = firstIndex >= 0 ? wpTextString.Substring(firstIndex) : string.Empty;
				List<Feedback> feedBackData = GetFeedBack(feedbackText);
				Result.Add(DictionaryKeys.Rationale.ToString(), Rationale);
				Result.Add(DictionaryKeys.Feedback.ToString(), feedBackData);					
			}
			else
			{
				Result.Add(DictionaryKeys.Rationale.ToString(), wpTextString);
			}
			return Result;
		}

		private List<Feedback> GetFeedBack(string strFeedBackText)
		{
			try
			{
				string[] splitter = strFeedBackText.Split(Convert.ToChar(17).ToString().ToCharArray());
				List<Feedback> feedBack = new List<Feedback>();
				for (int i = 4; i < splitter.Length; i += 3)
				{
					feedBack.Add(new Feedback { Column0 = splitter[i - 1], Column1 = splitter[i] });
				}
				return feedBack;
			}
			catch (Exception ex)
			{
				log.Error("Error getting feedback", ex);
				throw ex;
			}
		}

		/// <summary>
		/// Pull out question stem, answer choices and correct answers for the matching question.
		/// WPTextString - string 
		/// GroupID -group Id of the matching question
		/// Questions - List of Questions in the package
		/// </summary>
		/// <param name="WPTextString"></param>
		/// <param name="GroupID"></param>
		/// <param name="Questions"></param>
		/// <param name="choices"></param>
		/// <returns></returns>
		internal Dictionary<string, object> ExtractQuestionTextandAnswers(string WPTextString, long GroupID, List<ExamViewQuestion> Questions, int choices)
		{
			// Matching groups share one stem and one list of choices. Each correct answer comes
			// from a separate matching question in the same group.
			Dictionary<string, object> Result = new Dictionary<string, object>();			
			string strQuestionText = string.Empty;
			string[] answerChoices = null;
			int lastIndex = WPTextString.LastIndexOf(Convert.ToChar(16).ToString());			
			// As in ParseQuestionText, a missing separator keeps the whole text as the stem
			// (trimmed here). Unlike ParseQuestionText, the AnswerChoices key is always added,
			// holding null in that case.
			if (lastIndex > 0)
			{
				strQuestionText = WPTextString.Substring(0, lastIndex);
				string choicesData = WPTextString.Substring(lastIndex + 1);
				answerChoices = GetAnswerChoices(choicesData, choices);				
			}
			else
			{
				strQuestionText = WPTextString.Trim();
			}
			// Collects every matching-type question of this group in list order; an empty group
			// gives an empty CorrectAnswers list.
			IEnumerable<ExamViewQuestion> matchingQuestions = Questions.Where(p => p.Type == QuestionType.Matching && p.QuestionType.ma.GroupId == GroupID);
			// The stored answer is a zero-based choice index turned into a letter: 0 gives "a" and
			// 2 gives "c". The question text is the member's own trimmed text.
			List<CorrectAnswer> correctAnswersCollection = matchingQuestions.Select(p => new CorrectAnswer() { Answer = ((char)('a' + p.QuestionType.ma.Answer)).ToString(), Question = p.QuestionWPData.WPTextString.Trim() }).ToList();
			Result.Add(DictionaryKeys.QuestionText.ToString(), strQuestionText);
			Result.Add(DictionaryKeys.CorrectAnswers.ToString(), correctAnswersCollection);
			Result.Add(DictionaryKeys.AnswerChoices.ToString(), answerChoices);
			return Result;
		}


		/// <summary>
		/// This function extracts the question step corrent answers and answer choices for the inline questions.
		/// </summary>
		/// <param name="QuesType"></param>
		/// <param name="QuestionWpText"></param>
		/// <param name="objQuesType"></param>
		/// <param name="AnswerWpText"></param>
		/// <returns></returns>
		internal Dictionary<string, object> ExtractQuestionTextandAnswers(QuestionType QuesType, string QuestionWpText, QuestionTypes objQuesType, string AnswerWpText)
		{
			// Each case fills the dictionary with at least QuestionText and CorrectAnswers. The
			// choice-based cases replace it wholesale with ParseQuestionText's result, and
			// question types without a case come back empty.
			Dictionary<string, object> Result = new Dictionary<string, object>();
			try
			{
				string[] CorrectAnswers = null;
				switch (QuesType)
				{

					case QuestionType.ModifiedTrueFalse:
						Result.Add(DictionaryKeys.QuestionText.ToString(), QuestionWpText);
						// An answer of 0 means true and any other value means false, so Answer 1
						// gives "False".
						CorrectAnswers = new string[1] { objQuesType.mtf.Answer != 0 ? bool.FalseString : bool.TrueString };
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						AddingRationaleFeedBack(AnswerWpText, Result);
						break;

					case QuestionType.TrueFalse:
						Result.Add(DictionaryKeys.QuestionText.ToString(), QuestionWpText);
						CorrectAnswers = new string[1] { objQuesType.tf.Answer != 0 ? bool.FalseString : bool.TrueString };
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						AddingRationaleFeedBack(AnswerWpText, Result);
						break;

					case QuestionType.YesNo:
						Result.Add(DictionaryKeys.QuestionText.ToString(), QuestionWpText);
						CorrectAnswers = new string[1] { objQuesType.yn.Answer != 0 ? "No" : "Yes" };
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						AddingRationaleFeedBack(AnswerWpText, Result);
						break;

					case QuestionType.NumericResponse:
					case QuestionType.Completion:
					case QuestionType.ShortAnswer:
					case QuestionType.Problem:
					case QuestionType.Essay:
					case QuestionType.Case:
					case QuestionType.Other:
						Result.Add(DictionaryKeys.QuestionText.ToString(), QuestionWpText);
						// For free-response types the whole answer document is the single correct
						// answer, and no rationale or feedback is split out.
						CorrectAnswers = new string[1] { AnswerWpText };
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						break;

					case QuestionType.MultipleChoice:
						Result = ParseQuestionText(QuestionWpText, objQuesType.mc.Choices);
						// mc.Answer is a zero-based index into the choices array. A value at or
						// past mc.Choices, or a choice slot left null by GetAnswerChoices, flows
						// straight into the result or throws.
						CorrectAnswers = new string[1] { ((string[])Result[DictionaryKeys.AnswerChoices.ToString()])[objQuesType.mc.Answer] };
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						AddingRationaleFeedBack(AnswerWpText, Result);
						break;

					case QuestionType.MultipleResponse:
						Result = ParseQuestionText(QuestionWpText, objQuesType.mr.Choices);
						// mr.Answers is a bit mask laid out like MRAnswers; a mask of 6 selects
						// choices b and c.
						int answerIndex = objQuesType.mr.Answers;
						int[] correctAnswers = GetMultipleResponseAnswers(answerIndex);
						CorrectAnswers = new string[correctAnswers.Length];
						for (int i = 0; i < CorrectAnswers.Length; i++)
						{
							// The decoded indexes come in ascending order, so the correct answers
							// follow the order of the choices.
							CorrectAnswers[i] = ((string[])Result[DictionaryKeys.AnswerChoices.ToString()])[correctAnswers[i]];
						}
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						AddingRationaleFeedBack(AnswerWpText, Result);
						break;

					case QuestionType.Bimodal:
						Result = ParseQuestionText(QuestionWpText, objQuesType.bi.Choices);
						CorrectAnswers = new string[1] { ((string[])Result[DictionaryKeys.AnswerChoices.ToString()])[objQuesType.bi.Answer] };
						Result.Add(DictionaryKeys.CorrectAnswers.ToString(), CorrectAnswers);
						AddingRationaleFeedBack(AnswerWpText, Result);
						break;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return Result;
		}


		#endregion
				
		#region ***************************************************Template Utilities***************************************************

		/// <summary>
		/// This function converts a multiple reponse decimal value to choices
		/// </summary>
		/// <param name="bitValue"></param>
		/// <returns></returns>
		internal int[] GetMultipleResponseAnswers(int bitValue)
		{
			// Decodes a choice bit mask into ascending zero-based indexes. Bit 0 is handled here;
			// GetAnswerString peels off the higher bits from the top down. Example: 6 first yields
			// "c" (bit 4) and then "b" (bit 2); prepending builds "bc", which maps to [1, 2]. The
			// mask is expected to fit in eight bits (0 to 255), and 0 gives an empty array.
			string strAns = string.Empty;
			string strAnswer = string.Empty;
			if (bitValue % 2 == 1)
			{
				strAnswer += "a";
				bitValue = bitValue - 1;
			}
			int intVal = bitValue;
			while (bitValue > 0)
			{
				// Prepending reverses the top-down extraction, so the letters end up in
				// alphabetical order.
				strAns = GetAnswerString(ref bitValue) + strAns;
			}
			strAns = strAnswer + strAns;

			// Each letter is given a trailing "." so that it matches GetChoiceIndex's "a." style
			// keys.
			return strAns.ToCharArray().Select(p => new { Value = GetChoiceIndex(p.ToString() + ".") }).Select(q => q.Value).ToArray();
		}


		/// <summary>
		/// Return answer string
		/// </summary>
		/// <param name="bitValue"></param>
		/// <returns></returns>
		private string GetAnswerString(ref int bitValue)
		{
			// Removes the highest set bit of bitValue and returns its letter. It looks for the
			// smallest 2^i (i from 1) that is at least bitValue. An exact match is bit i;
			// otherwise the top bit is i - 1. Example: 6 stops at i = 3 (8 >= 6), not equal, so it
			// returns "c" and leaves 6 - 4 = 2. The caller must have cleared bit 0 first, since i
			// starts at 1.
			const string strRange = "abcdefgh";
			string strAns = string.Empty;
			for (int i = 1; i <= 8; i++)
			{
				if (Math.Pow(2, i) >= bitValue)
				{
					if (Math.Pow(2, i) == bitValue)
					{
						//Exact Match
						strAns = strRange.Substring(i, 1);
						bitValue = bitValue - (int)Math.Pow(2, i);
						break;
					}
					else
					{
						//find the answer in previous index
						strAns = strRange.Substring(i - 1, 1);
						bitValue = bitValue - (int)Math.Pow(2, i - 1);
						break;
					}
				}
			}
			return strAns;
		}

		/// <summary>
		/// This function extracts question rationale and feed back and stores it in MC or MR or Essay Objects 
		/// </summary>
		/// <param name="AnswerWpText"></param>
		/// <param name="dictQuesAnswers"></param>
		private void AddingRationaleFeedBack(string AnswerWpText, Dictionary<string, object> dictQuesAnswers)
		{
			// Rationale is always present in ansText; Feedback only when the answer text had a
			// char 16. Dictionary.Add throws if the caller's dictionary already holds either key.
			Dictionary<string, object> ansText = ParseRationaleFeedback(AnswerWpText);
			if (ansText.ContainsKey(DictionaryKeys.Rationale.ToString()))
			{
				dictQuesAnswers.Add(DictionaryKeys.Rationale.ToString(), ansText[DictionaryKeys.Rationale.ToString()]);
			}
			if (ansText.ContainsKey(DictionaryKeys.Feedback.ToString()))
			{
				dictQuesAnswers.Add(DictionaryKeys.Feedback.ToString(), ansText[DictionaryKeys.Feedback.ToString()]);
			}
		}

		/// <summary>
		/// This function involves extracting the answer choices data from the answer string.
		/// </summary>
		/// <param name="answers"></param>
		/// <param name="numberOfChoices"></param>
		/// <returns></returns>
		private string[] GetAnswerChoices(string answers, int numberOfChoices)
		{
			try
			{
				// Empty fields are dropped, so the data must alternate label and text, for example
				// "a.", "Red", "b.", "Blue". Each choice uses two entries, and the loop reads
				// exactly 2 * numberOfChoices of them.
				string[] answerData = answers.Split(Convert.ToChar(17).ToString().ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
				string[] answerChoices = new string[numberOfChoices];
				for (int i = numberOfChoices * 2, j = 0; j < i; j += 2)
				{
					// Slots are filled by the label, not by position, so choices may arrive out of
					// order. An unknown label maps to slot 0 and overwrites it, and any slot never
					// named stays null.
					answerChoices[GetChoiceIndex(answerData[j])] = answerData[j + 1];
				}
				return answerChoices;
			}
			catch(Exception ex)
			{
				// A short field list (fewer than 2 * numberOfChoices entries) or a label index at
				// or past numberOfChoices ends here, is logged and is rethrown.
				log.Warn("Failed to get answer choices", ex);
				throw ex;
			}
		}

		/// <summary>
		/// This function involves finding the index based on the string.
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private int GetChoiceIndex(string str)
		{
            // Accepts "x", "x." and "x)" in either case for letters a to h; "C)" gives 2. Any
            // other label, including "i", falls through to 0.
            string key = str.ToLower();
            if (key != null)
            {

                switch (key)
                {
                    case "a.":
                    case "a":
                    case "a)":
                        return 0;
                    case "b.":
                    case "b":
                    case "b)":
                        return 1;
                    case "c.":
                    case "c":
                    case "c)":
                        return 2;
                    case "d.":
                    case "d":
                    case "d)":
                        return 3;
                    case "e.":
                    case "e":
                    case "e)":
                        return 4;
                    case "f.":
                    case "f":
                    case "f)":
                        return 5;
                    case "g.":
                    case "g":
                    case "g)":
                        return 6;
                    case "h.":
                    case "h":
                    case "h)":
                        return 7;
                }


            }
            return 0;
		}

		/// <summary>
		/// This adds extracted values to the matching group object
		/// </summary>
		/// <param name="matchGroup"></param>
		/// <param name="Result"></param>
		internal void AddingExtractedValuesToMatchingGroup(ExamViewMatchingGroups matchGroup, Dictionary<string, object> Result)
		{
			// Replaces any earlier extracted values. The casts expect the types the matching
			// overload of ExtractQuestionTextandAnswers stores: a string for the stem, a string[]
			// for the choices (which may be null) and a List<CorrectAnswer>.
			matchGroup.ExtractedValues = new MatchingExtractedValues();
			if (Result.ContainsKey(DictionaryKeys.QuestionText.ToString()))
				matchGroup.ExtractedValues.QuestionText = Result[DictionaryKeys.QuestionText.ToString()].ToString();
			if (Result.ContainsKey(DictionaryKeys.AnswerChoices.ToString()))
				matchGroup.ExtractedValues.AnswerChoices = (string[])Result[DictionaryKeys.AnswerChoices.ToString()];
			if (Result.ContainsKey(DictionaryKeys.CorrectAnswers.ToString()))
				matchGroup.ExtractedValues.CorrectAnswers = (List<CorrectAnswer>)Result[DictionaryKeys.CorrectAnswers.ToString()];
		}

		/// <summary>
		/// This function involves adding object placeholders to WPTextString for the Objects.
		/// </summary>
		/// <param name="objtype"></param>
		/// <param name="wppack"></param>
		internal static void AddingObjectPlaceHolders(QuestionSectionType objtype, WordProcessorData wppack)
		{
            // Runs two passes over the same WPTextString. First, each object's single character is
            // replaced by a placeholder, and later objects and styles are shifted to match.
            // Second, style start points get "¿¡" plus a three-digit style index, which
            // GetTableInfo reads to place styles inside cells. Object and style positions must be
            // in ascending order for the running offsets to land correctly.
            int padlength = 0;
            for (long i = 0; i < wppack.NumObjects; i++)
            {
                string strObjectIndexCount = string.Format("[{0} Object Index:{1}]", objtype.ToString(), i.ToString());
                // The placeholder replaces exactly one character. For example, an object at 2 in
                // "ab?cd" becomes "ab[Question Object Index:0]cd", so the text grows by 24.
                wppack.WPTextString = wppack.WPTextString.Substring(0, (int)wppack.objectList[i].beginPos) + strObjectIndexCount + wppack.WPTextString.Substring((int)wppack.objectList[i].beginPos + 1);
                // padlength is the total growth from all placeholders so far. It is added only to
                // the next object, which has not been moved yet, so each object is shifted exactly
                // once.
                padlength = padlength + strObjectIndexCount.Length - 1;
                if (i != (wppack.NumObjects - 1))
                {
                    wppack.objectList[i + 1].beginPos = wppack.objectList[i + 1].beginPos + padlength;
                }
                for (int j = 0; j < wppack.styleList.Length; j++)
                {
                    // Styles are shifted by this placeholder's own growth only; a style at 3 in
                    // the example above moves to 27.
                    if (wppack.styleList[j].beginPos > wppack.objectList[i].beginPos)
                    {
                        wppack.styleList[j].beginPos = wppack.styleList[j].beginPos + strObjectIndexCount.Length - 1;
                    }
                }
            }
            int CellCount = 0;
            // The n-th char 17 in the text is paired with cellList[n], so the cell list must have
            // at least as many records as there are char 17s.
            int Rowbegin = wppack.WPTextString.IndexOf(Convert.ToChar(17)); //When we have tables the question documents start from Row Separator
            List<int> DeletionList = new List<int>();
            while (Rowbegin > -1)
            {
                // Separators whose cell is ENDROW or ENDROW | ENDTABLE close a row, not a cell.
                // Styles that start exactly on them are dropped below.
                if (wppack.cellList[CellCount].flags == 4 || wppack.cellList[CellCount].flags == 12)
                {
                    DeletionList.Add(Rowbegin); //Add those separator index to be removed
                }
                Rowbegin = wppack.WPTextString.IndexOf(Convert.ToChar(17), Rowbegin + 1);
                CellCount++;
            }
            //Removing Style Info for the Row Separators
            int styleCounter = 0;
            for (int i = 0; i < wppack.styleList.Length; i++)
            {
                
                // Deletion positions and style positions are both in the placeholder-adjusted
                // coordinates, so a direct comparison is valid here.
                if (DeletionList.Contains(Convert.ToInt32(wppack.styleList[i].beginPos ))) //as we are checking for StartRow and EndTable Flags separator indix should be one before to them
                {
                    wppack.styleList[i].IsDelete = true;
                }
                else
                {
                    // Each marker is five characters long ("¿¡" plus the index padded to three
                    // digits, so style 7 gives "¿¡007"). styleCounter adds 5 for every earlier
                    // insertion. GetTableInfo and UnpackingTablesInfo rely on this fixed length
                    // when they parse and remove markers.
                    wppack.WPTextString = wppack.WPTextString.Insert(Convert.ToInt32(wppack.styleList[i].beginPos+styleCounter), "¿¡" + string.Format("{0:000}", i));
                    styleCounter = styleCounter+5;

                }
            }
		}

        /// <summary>
        /// This function involves adding Variable information to the object list from the ExamView Variables.
        /// </summary>
        /// <param name="AllVariables"></param>
        /// <param name="wppack"></param>
        /// <param name="i"></param>
        /// <param name="_variablestring"></param>
        internal static void ExtractingVariableInfo(ExamViewVariables[] AllVariables, WordProcessorData wppack, int i, string _variablestring)
        {
            //while assigning VariableInfo, we need to check with Variable Name as On some instances the object list has the white space at the end.
            if (AllVariables != null)
            {
                // Strips each variable name down to letters, digits and underscore, then compares
                // it without regard to case, so a name "x 1" matches "X1". There is no break, so
                // the last matching variable wins.
                foreach (ExamViewVariables Var in AllVariables)
                {
                    string VariableNameInList = "";
                    string VariableNameInQuestionDoc = Var.name;
                    for (int counter = 0; counter < VariableNameInQuestionDoc.Length; counter++)
                    {
                        char ch = VariableNameInQuestionDoc[counter];
                        if ((ch >= '0' && ch <= '9') ||
                            (ch >= 'A' && ch <= 'Z') ||
                            (ch >= 'a' && ch <= 'z') ||
                            ch == 0x5f) //underscore
                        {
                            VariableNameInList = VariableNameInList + ch;
                        }
                    }
                    if (String.Compare(VariableNameInList, _variablestring, true) == 0)
                    {
                        wppack.objectList[i].VariableInfo = Var;
                    }
                }
            }
            // If nothing matched, the raw name is kept so that
            // AssignNarrativeVariableforNullVariable can later resolve it against the narrative's
            // variables.
            if (wppack.objectList[i].VariableInfo == null)
            {
                wppack.objectList[i].VariableName = _variablestring;
            }
        }

        #endregion

        #region Tables Extraction
        /// <summary>
        /// This function involves Extracitng Tables info and updating Question text document removing Row Separators and adding table information.
        /// Any further modifications to table data should be in GetTableInfo which in this function
        /// </summary>
        /// <param name="wpTextString"></param>
        /// <param name="objType"></param>
        /// <param name="numTables"></param>
        /// <param name="numCells"></param>
        /// <param name="quesType"></param>
        /// <param name="tblRecords"></param>
        /// <param name="cellRecords"></param>
        /// <param name="objTables"></param>
        /// <returns></returns>
        internal string ExtractingTablesInfo(string wpTextString, string objType, int numTables, int numCells, QuestionType quesType, TableRecord[] tblRecords, CellRecord[] cellRecords, ref List<Table> objTables, ObjectRecord[] objectList, StyleRecord[] styleList)
        {
            // The result is the text with tables collapsed into "[objType Table Index:n]"
            // placeholders. objTables must not be null on entry, because its Count is read below
            // even when no table was parsed.
            string TableText = string.Empty;
            if (objType != "Answer")
            {
                // For choice-based question documents the last table chunk holds the choices. It
                // is left as plain text (IsMCTable 1), and GetTableInfo runs only when there is at
                // least one other table.
                if (quesType == QuestionType.MultipleChoice || quesType == QuestionType.MultipleResponse || quesType == QuestionType.Bimodal)
                {
                    if (numTables > 1)
                    {
                        objTables = GetTableInfo(wpTextString, tblRecords, cellRecords, true,objectList,styleList);
                    }
                    TableText = UnpackingTablesInfo(wpTextString, objType, numTables, numCells, objTables, 1);
                }
                else
                {
                    if (numTables > 0)
                        objTables = GetTableInfo(wpTextString, tblRecords, cellRecords, false, objectList, styleList);
                    TableText = UnpackingTablesInfo(wpTextString, objType, numTables, numCells, objTables, 0);
                }
            }
            else
            {
                bool starttable = false;
                if (numTables > 0)
                {
                    // Answer documents take the same MC-style path only when the last table record
                    // has bit 1 set.
                    starttable = ((int)tblRecords[numTables - 1].flags & 1) > 0;
                }
                if (starttable)
                {
                    if (numTables > 1)
                    {
                        objTables = GetTableInfo(wpTextString, tblRecords, cellRecords, true, objectList, styleList);
                    }
                    TableText = UnpackingTablesInfo(wpTextString, objType, numTables, numCells, objTables, 1);
                }
                else
                {
                    if (numTables > 0)
                        objTables = GetTableInfo(wpTextString, tblRecords, cellRecords, false, objectList, styleList);
                    TableText = UnpackingTablesInfo(wpTextString, objType, numTables, numCells, objTables, 0);
                }
            }

            //Changing the Line Objects, Tables and Styles begining positions
            if (objTables.Count > 0)
            {
                foreach (Table objTable in objTables)
                {
                    var tbl = objTable;
                    // Removing a table's cell text and adding its placeholder changes the text
                    // length by TableLength - PlaceholderLength. For example, 40 - 24 moves every
                    // later free-standing object and style 16 places left.
                    int extractlenght = tbl.Info.TableLength - tbl.Info.PlaceholderLength;
                    // Only records outside cells (CellIndex -1) are shifted. Cell records already
                    // hold positions relative to their cell from GetTableInfo, and styles marked
                    // for deletion are left alone.
                    var tblObjectList = objectList.Where(p => tbl.Info.beginPos < p.beginPos && p.CellIndex == -1).ToArray();
                    var tblStyleList = styleList.Where(p => tbl.Info.beginPos < p.beginPos && p.CellIndex == -1 && p.IsDelete == false).ToArray();

                    if (tblObjectList.Length > 0)
                        tblObjectList = tblObjectList.Select(c => { c.beginPos = c.beginPos - extractlenght; return c; }).ToArray();

                    if (tblStyleList.Length > 0)
                        tblStyleList = tblStyleList.Select(c => { c.beginPos = c.beginPos - extractlenght; return c; }).ToArray();
                }
            }
            return TableText;
        }

        public static void UpdateHorizontalAlignment(WordProcessorData wp)
        {
            var rulerData = wp.rulerDataList;
            var rulers = wp.rulerList;
            var cells = wp.cellList;

            // Pairs each ruler with the cell that starts at the same position. The ruler's
            // justification becomes the alignment of the first cell at that position; cells with
            // no ruler keep their alignment.
            var result = (from rlistData in rulers
                          join clistData in cells on rlistData.beginPos equals clistData.beginPos
                          select new { beginPos = rlistData.beginPos, index = rlistData.dataIndex }).ToList();

            foreach (var cell in result)
            {
                for (int i = 0; i < cells.Length; i++)
                {
                    if (cells[i].beginPos == cell.beginPos)
                    {
                        cells[i].hAlignment = (HorizontalAlignment)rulerData[cell.index].just;
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// This function involves Appending the table information to the Question Text source so that we get the proper placeHolder
        /// as for MR and MC the 1st Table is actual question source. So
        /// Structure of the output string is [<Ruler><Start><Data><End><Table><Table STart><Data><Table End>]
        /// </summary>
        /// <param name="wpTextString"></param>
        /// <param name="objType"></param>
        /// <param name="numTables"></param>
        /// <param name="numCells"></param>
        /// <param name="objTables"></param>
        /// <param name="IsMCTable"></param>
        /// <returns></returns>
        private string UnpackingTablesInfo(string wpTextString, string objType, int numTables, int numCells, List<Table> objTables, int IsMCTable)
        {
            // Removes all style markers first; each one is always five characters.
            while (wpTextString.IndexOf("¿¡") != -1)
            {
                wpTextString = wpTextString.Remove(wpTextString.IndexOf("¿¡"), 5);
            }
            if (numTables > IsMCTable)
            {
                string[] WPName = wpTextString.Split(Convert.ToChar(16));
                string strTable = string.Empty;
                for (int i = 0; i < WPName.Length; i++)
                {
                    if (i == 0)
                        strTable = strTable + WPName[i];
                    else if (i < WPName.Length - IsMCTable)
                        strTable = strTable + Convert.ToChar(16).ToString() + WPName[i].Substring(WPName[i].LastIndexOf(Convert.ToChar(17)) + 1);
                    else
                        strTable = strTable + Convert.ToChar(16).ToString() + WPName[i];
                }
                wpTextString = strTable;
                for (int counter = 0; counter < numTables - IsMCTable; counter++)
                {
                    int index = wpTextString.IndexOf(Convert.ToChar(16).ToString());
                    objTables[counter].Info.beginPos = index;
                    string ObjectIndexCount = string.Format("[{0} Table Index:{1}]", objType, counter.ToString());
                    objTables[counter].Info.PlaceholderLength = ObjectIndexCount.Length;
                    wpTextString = wpTextString.Substring(0, index) + ObjectIndexCount + wpTextString.Substring(index + 1);
                }
            }
            return wpTextString;
        }

        /// <summary>
        /// Any modifications to Table starts here.
        /// </summary>
        /// <param name="wpTextString"></param>
        /// <param name="tblRecords"></param>
        /// <param name="cellRecords"></param>
        /// <param name="IsMC"></param>
        /// <param name="ObjectList"></param>
        /// <param name="styleList"></param>
        /// <returns></returns>
        private List<Table> GetTableInfo(string wpTextString, TableRecord[] tblRecords, CellRecord[] cellRecords, bool IsMC, ObjectRecord[] ObjectList, StyleRecord[] styleList)
        {
            // Builds a Table of Rows of Columns for each char 16 chunk. Style markers and object
            // placeholders found in a cell are rewritten so that their records point at that cell,
            // with positions measured inside the cell's text. tableIndex advances once per cell
            // and once per row-closing separator, and serves as the index into cellRecords across
            // all tables.
            List<Table> objTables = new List<Table>();
            try
            {
                int tableIndex = 0;
                //From here we need to handle the primary Table of MC, MR, MB quesiton types.
                int tableSeparatingBeings = wpTextString.IndexOf(Convert.ToChar(17).ToString());

                //For MC etc question type When Questoin Type is Muliple Choice and number of tables is greater 
                //than 1 get the text after the last newline character to strip rowfeed characters. 
                //Where as for MC question types answer contains rationale and feedback end by an rowfeed character and also inside.
                int lastIndex = wpTextString.LastIndexOf(Convert.ToChar(16).ToString());

                string strTextData;
                //For MC Like question types the last table is a rationle/feedback text so we strip it.
                //If it is not then we Just take the entire text.
                if (IsMC)
                {
                    // With IsMC, the chunk after the last char 16 is dropped; lastIndex must be at
                    // least 0 for this Substring.
                    strTextData = wpTextString.Substring(0, lastIndex);
                }
                else
                {
                    strTextData = wpTextString;
                }

                // Cutting at the first char 16 makes the split start with an empty entry, so the
                // loop begins at 1 and chunk n maps to tblRecords[n - 1].
                strTextData = strTextData.Substring(strTextData.IndexOf(Convert.ToChar(16).ToString()));

                string[] strTableData = strTextData.Split(Convert.ToChar(16).ToString().ToCharArray());
                for (int counter = 1; counter < strTableData.Length; counter++)
                {  //Counter refer's to number of table/chunks start tables here
                    int cellIndex = 0;
                    string strRow = strTableData[counter];
                    // The cell text runs up to and including the last char 17. The +1 in
                    // TableLength counts the char 16 that the placeholder replaces in
                    // UnpackingTablesInfo.
                    string strWPText = strRow.Substring(0, strRow.LastIndexOf(Convert.ToChar(17).ToString()) + 1);
                    for (; strWPText.IndexOf("¿¡") != -1; )
                    {
                        strWPText = strWPText.Remove(strWPText.IndexOf("¿¡"), 5);
                    }
                    int rowSeperatingBegins = strRow.IndexOf(Convert.ToChar(17).ToString());
                    Table objTable = new Table();
                    Row objRow = new Row();
                    objTable.Info = tblRecords[counter - 1];
                    objTable.Info.TableLength = strWPText.Length + 1;
                   

                    //Here we need to go to next chunk or per se indivial multiple tables.
                    //Each chunk is separated by a Row Separator. So we need to loop till nothing left and each chunk
                    //Should have a one empty cell atleast.
                    while (rowSeperatingBegins >= 0)
                    {
                        Column objColumn = new Column();
                        string cellData = strRow.Substring(0,rowSeperatingBegins);
                       
                        // Marker positions are made relative to the cell text after earlier
                        // markers are removed. The second marker in a cell is moved back 5 for the
                        // first one, so it lands where its text will be once markers are stripped.
                        int NoOfStyleCount = Regex.Matches(cellData, "¿¡").Count;
                        if (NoOfStyleCount > 0)
                        {
                            int styleDeleteCount = 0;
                            foreach (Match item in Regex.Matches(cellData, "¿¡"))
                            {
                                var nextTableIndex = item.Index;
                                int strLocationToSave = nextTableIndex - styleDeleteCount;
                                int strToGetStyleindex = -1;
                                // The three digits after "¿¡" are the styleList index that
                                // AddingObjectPlaceHolders wrote.
                                int.TryParse(cellData.Substring(nextTableIndex + 2, 3), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.GetCultureInfo("en-US"), out strToGetStyleindex);
                                if (strToGetStyleindex > -1)
                                {
                                    styleList[strToGetStyleindex].CellIndex = tableIndex;
                                    styleList[strToGetStyleindex].beginPos = strLocationToSave;
                                    styleDeleteCount = styleDeleteCount + 5;
                                }
                            }   
                        }
                        for (; cellData.IndexOf("¿¡") != -1; )
                        {
                            cellData = cellData.Remove(cellData.IndexOf("¿¡"), 5);
                        }
                        objColumn.Text = cellData;
                        objColumn.CellIndex = tableIndex;
                        // Each "[" starts a candidate placeholder. Only text of the exact form
                        // "[Question|Answer|Narrative|MatchingGroup Object Index:n]" with n from 0
                        // to 99 is taken as an object.
                        string[] ObjectIndexs = cellData.Split('[');
                        if (ObjectIndexs.Length > 1)
                        {
                            for (int objIndex = 1; objIndex < ObjectIndexs.Length; objIndex++)
                            {
                                string stringObjIndexText = "[" + ObjectIndexs[objIndex];
                                string stringObjIndex = GetStringInBetween("[", "]", stringObjIndexText);
                                if (!String.IsNullOrEmpty(stringObjIndex))
                                {
                                    Regex rx = new Regex("^(\\[)(Question|Answer|Narrative|MatchingGroup) Object Index:([0-9]|[1-9][0-9])(\\])$");
                                    if (rx.Match(stringObjIndex).Success)
                                    {
                                        // GetStringInBetween returns ":12]" for object 12;
                                        // removing the first and last characters leaves "12".
                                        string strObjectValue = GetStringInBetween(":", "]", stringObjIndex).Remove(0,1);
                                        strObjectValue = strObjectValue.Remove(strObjectValue.Length - 1, 1);
                                        int objectValue = Convert.ToInt32(strObjectValue);
                                        // The object's new position is the offset of the
                                        // objIndex-th "[" inside the marker-free cell text. Its
                                        // CellIndex ties it to this cell.
                                        int nthIndex = GetNthIndex(cellData, '[', objIndex);
                                        ObjectList[objectValue].beginPos = nthIndex;
                                        ObjectList[objectValue].CellIndex = tableIndex;
                                    }
                                }
                            }
                        }

                        strRow = strRow.Substring(rowSeperatingBegins + 1);
                        objColumn.Info = cellRecords[tableIndex];
                        if ((objColumn.Info.flags & CELLFLAG_STARTPILE) > 0)
                        {
                            objColumn.isRowMerged = true;
                        }
                        // Of a vertically merged group, only the STARTPILE cell becomes a column;
                        // cells flagged ENDPILE or MIDPILE are parsed but not added to the row.
                        if ((objColumn.Info.flags & (CELLFLAG_ENDPILE | CELLFLAG_MIDPILE)) == 0) //Is Not a Merge Cell Or First Cell In a Merge Then Add Columns
                        {
                            objRow.Columns.Add(objColumn);
                        }

                        rowSeperatingBegins = strRow.IndexOf(Convert.ToChar(17).ToString());
                        int indexStep = 0;
                        while (strRow.Length > indexStep && strRow.Substring(indexStep, 1) == Convert.ToString(Convert.ToChar(17).ToString()) && (cellRecords[tableIndex + 1].flags == 4 || cellRecords[tableIndex + 1].flags == 12))
                        {
                            indexStep++;
                            tableIndex++;
                        }
                        if (indexStep > 0)
                        {
                            objTable.Rows.Add(objRow);
                            objRow = new Row();
                            strRow = strRow.Substring(indexStep, strRow.Length - indexStep);
                            rowSeperatingBegins = strRow.IndexOf(Convert.ToChar(17).ToString());
                        }
                        cellIndex++;
                        tableIndex++;
                    }
                    objTables.Add(objTable);

                }

            }
            catch (Exception ex)
            {
                log.Warn("Failed to parse the table information", ex);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }

            return objTables;
        }

        /// <summary>
        /// n is 1-based and -1 means fewer than n matches; GetNthIndex("a[b[c", '[', 2) returns 3.
        /// </summary>
        public int GetNthIndex(string s, char t, int n)
        {
            int count = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == t)
                {
                    count++;
                    if (count == n)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the span from the first strBegin to the first strEnd, both included, so ("[",
        /// "]", "[ab]c") gives "[ab]". Each delimiter is searched from the start independently, so
        /// the end must come after the begin; a missing delimiter, or an end at index 0, gives an
        /// empty string.
        /// </summary>
        public string GetStringInBetween(string strBegin, string strEnd, string strSource)
        {
            string result = string.Empty;
            int strBeginIndex = strSource.IndexOf(strBegin);
            int strEndIndex = strSource.IndexOf(strEnd);

            if (strBeginIndex >= 0 && strEndIndex > 0)
            {
                result = strSource.Substring(strBeginIndex, strEndIndex - strBeginIndex + 1);
            }
            return result;
        }

        #endregion Tables Extraction

        #region Clean Up

        internal static void RemoveUnwantedStyleRecords(WordProcessorData wppack, int stringlength)
        {
            List<StyleRecord> data = null;
            if (wppack.styleList.Length > 0)
            {
                data = new List<StyleRecord>(wppack.styleList);
                // Drops records outside cells that are marked for deletion or start at or past the
                // text's end. With stringlength 10, a style at 10 goes and one at 9 stays; styles
                // inside cells are always kept.
                data.RemoveAll(x => (x.IsDelete == true || x.beginPos > (stringlength - 1)) && x.CellIndex == -1);
                wppack.styleList = data.ToArray();
            }
        }

        #endregion Clean Up

        #region Template Standards & Scorm Handling

        public static IStandard GetStandard(ExamViewContentContainer evContent, ExamViewQuestion question)
        {
            IStandard result = null;            

            IProductRegistration productRegistration = null;
            // Only the first registration returned is used, and its State becomes the preferred
            // state; with no registration the preferred state is empty.
            ApplicationContainer.Instance.ResolveConcrete <IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, delegate(IPersistenceSession session)
                {
                    foreach( IProductRegistration ireg in ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>().GetAll() )
                    {
                        productRegistration = ireg;
                        break;
                    }                    
                });
            string preferredState = productRegistration != null ? productRegistration.State : string.Empty;

            result = FindStateStandard(evContent, question, preferredState);
            // The national standard is tried only when no state standard was found, and it is
            // searched with "CC" as the state filter.
            if (result == null && !String.IsNullOrEmpty(question.QuestionInfo.NationalStandard))
                result = FindStandard(question.QuestionInfo.NationalStandard, "CC");

            return result;
        }

        /// <summary>
        /// Finds the state standard of the question for the preferred state.
        /// </summary>
        /// <param name="evContent"></param>
        /// <param name="question"></param>
        /// <param name="preferredState"></param>
        /// <returns></returns>
        private static IStandard FindStateStandard(ExamViewContentContainer evContent, ExamViewQuestion question, string preferredState)
        {
            IStandard result = null;
            if (ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().UseStandards)
            {
                if (evContent == null) throw new ArgumentNullException("evContent");
                if (question == null) throw new ArgumentNullException("question");

                // examview also has standards.. 
                // if the exam/bank has a non-null statenames member.. use that..
                string[] stateNames = null;
                // The test header's state list takes priority over the bank header's. The i-th
                // entry of QuestionInfo.StateStandard belongs to the i-th state name.
                if (evContent.TestHeaderInfo.StateNames != null)
                    stateNames = evContent.TestHeaderInfo.StateNames;
                else if (evContent.BankHeaderInfo.StateNames != null)
                    stateNames = evContent.BankHeaderInfo.StateNames;
                // ..now go through the standards.. for each state free question stores strings of its standards 
                // in question.StateStandards.StateStandard;  the nth string corresponds to the nth state in 
                // test.StateNames,  any time either member is null, we know that the bank was assigned to
                // a commercial state.
                if (stateNames != null)
                {
                    bool hasPreferred = false;
                    int stateIndex = 0;
                    // If the preferred state is missing, stateIndex ends at stateNames.Length and
                    // hasPreferred stays false. Example: ["TX", "CA"] with "CA" stops at 1 and
                    // uses StateStandard[1].
                    for (stateIndex = 0; stateIndex < stateNames.Length; ++stateIndex)
                    {
                        if (stateNames[stateIndex] == preferredState)
                        {
                            hasPreferred = true;
                            break;
                        }
                    }

                    if (hasPreferred && question.QuestionInfo.StateStandard != null && question.QuestionInfo.StateStandard.Length > stateIndex)
                    {
                        result = ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>().GetStateStandard(preferredState, question.QuestionInfo.StateStandard[stateIndex]);
                    }
                }
            }
            return result;
        }

        private static IStandard FindStandard(string candidate, string preferredState)
        {
            IStandard result = null;
            if (ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().UseStandards &&  candidate != null)
            {
                IStandardRepository rep = ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>();
                // Returns the first standard with a matching number whose State equals
                // preferredState. If none matches, the last one enumerated is returned. A null
                // preferredState takes the first, and no results give null.
                foreach(IStandard s in rep.GetByProperty("Number", candidate))
                {
                    result = s;
                    if(result != null && (preferredState == null || s.State == preferredState ))
                    {
                        break;
                    }
                }
            }
            return result;
        }
        #endregion


        #region Others
        public long LTwipsToDev(long twips, long devFactor)
		{
			// Rounds up: any remainder adds one. 10 twips at 96 gives 960 / 1440 = 0 with a
			// remainder, so the result is 1; 1440 twips gives exactly 96.
			long dev = twips * devFactor;
			long result = dev / TWIPS_PER_INCH;
            if (Convert.ToBoolean(dev % TWIPS_PER_INCH))
                result++;
			return result;
		}

		/// <summary>
		/// This function is convert twips into display units based on the width.
		/// </summary>
		/// <param name="twips"></param>
		/// <param name="devFactor"></param>
		/// <returns></returns>
        public long TwipsToDev(long twips, long devFactor)
        {
            // Rounds to the nearest unit (midpoints to even) and raises 0 to 1, so any small
            // positive width stays visible: 7 twips at 96 gives 0.47, then 1, while 720 twips
            // gives 48. The product is formed as a long before it becomes a double.
            double dev = twips * devFactor;
            double result = Math.Round(dev / TWIPS_PER_INCH, 0);
            if (result == 0)
            {
                result++;
            }
            return Convert.ToInt64(result);
        }

		public void InflateRect(ref RECT objRect, int nDx, int nDy)
		{
			// Moves every edge outward, so width grows by 2 * nDx and height by 2 * nDy; negative
			// values shrink the rectangle.
			objRect.right = objRect.right + nDx;
			objRect.bottom = objRect.bottom + nDy;
			objRect.left = objRect.left - nDx;
			objRect.top = objRect.top - nDy;
		}

		/// <summary>
		/// This function converts color index to RGB colors.
		/// </summary>
		/// <param name="colorIndex"></param>
		/// <returns></returns>
		public Color ColorIndexToRGB(int colorIndex)
		{
			Color result = new Color();
			// Indexes 1 to 15 are a fixed opaque palette; 0 and any other value fall back to
			// black.
			switch (colorIndex)
			{
				case 1:
					result = Color.FromArgb(0, 0, 0);
					break;
				case 2:
					result = Color.FromArgb(0, 0, 255);
					break;
				case 3:
					result = Color.FromArgb(0, 255, 255);
					break;
				case 4:
					result = Color.FromArgb(0, 255, 0);
					break;
				case 5:
					result = Color.FromArgb(255, 0, 255);
					break;
				case 6:
					result = Color.FromArgb(255, 0, 0);
					break;
				case 7:
					result = Color.FromArgb(255, 255, 0);
					break;
				case 8:
					result = Color.FromArgb(255, 255, 255);
					break;
				case 9:
					result = Color.FromArgb(0, 0, 128);
					break;
				case 10:
					result = Color.FromArgb(0, 128, 0);
					break;
				case 11:
					result = Color.FromArgb(128, 0, 128);
					break;
				case 12:
					result = Color.FromArgb(128, 0, 0);
					break;
				case 13:
					result = Color.FromArgb(128, 128, 0);
					break;
				case 14:
					result = Color.FromArgb(128, 128, 128);
					break;
				case 15:
					result = Color.FromArgb(192, 192, 192);
					break;
				default:
					result = Color.FromArgb(0, 0, 0);
					break;
			}
			return result;
		}

		/// <summary>
		///  This function draws a line between two points with the given pen.
		/// </summary>
		/// <param name="hDC"></param>
		/// <param name="xMovePoint"></param>
		/// <param name="yLinePoint"></param>
		/// <param name="hPen"></param>
		public void DrawLine(Graphics hDC, System.Drawing.Point xMovePoint, System.Drawing.Point yLinePoint, Pen hPen)
		{
			hDC.DrawLine(hPen, xMovePoint, yLinePoint);
			return;
		}
        /// <summary>
        /// This function draws text vertically on a graphics surface.
        /// </summary>
        /// <param name="hDC"></param>
        /// <param name="drawString"></param>
		public void DrawStringFloatFormat(Graphics hDC, string drawString)
		{
			// Position, font and colour are fixed; only the text varies, and it is drawn top to
			// bottom.
			Font objFont = new System.Drawing.Font("Arial", 16);
			System.Drawing.SolidBrush objBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
			float x = 150.0F;
			float y = 50.0F;
			StringFormat drawFormat = new StringFormat();
			drawFormat.FormatFlags = StringFormatFlags.DirectionVertical;
			hDC.DrawString(drawString, objFont, objBrush, x, y, drawFormat);
		}

		/// <summary>
		/// This structure to encapsulate Font Details
		/// </summary>
		public struct FontDetails
		{
			public int fontHeight;
			public FontStyle fontStyle;
			public string fontName;
			public byte PitchNFamily;
			public byte CharSet;
			public byte OutPrecision;
		}
		/// <summary>
		/// This function moves the font details into display structure to draw the page later.
		/// </summary>
		/// <param name="fontInfo"></param>
		/// <param name="devConvert"></param>
		/// <param name="fontDetails"></param>
		public void FontInfoToFontDetails(globalFontInfo fontInfo, int devConvert, ref FontDetails fontDetails)
		{
			// Converts points to device units and stores the result negative: 12 pt at 96 gives
			// -16.
			int fontHeight = -Convert.ToInt32((fontInfo.PointSize * devConvert) / 72);
			System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
			string fontName = string.Empty;
			// Each matching flag replaces the previous style instead of adding to it, so only the
			// last of bold, underline, italic and strikeout survives; TextFace 0x05 gives Italic.
			if (Convert.ToBoolean(fontInfo.TextFace & 0x01))
				fontStyle = System.Drawing.FontStyle.Bold;
			byte PitchNFamily = fontInfo.PitchAndFamily;
			byte CharSet = fontInfo.CharSet;
			byte OutPrecision = fontInfo.OutPrecision;
			fontName = fontInfo.FontName;
			if (Convert.ToBoolean(fontInfo.TextFace & 0x02))
			{
				fontStyle = System.Drawing.FontStyle.Underline;
			}
			if (Convert.ToBoolean(fontInfo.TextFace & 0x04))
			{
				fontStyle = System.Drawing.FontStyle.Italic;
			}
			if (Convert.ToBoolean(fontInfo.TextFace & 0x20))
			{
				fontStyle = System.Drawing.FontStyle.Strikeout;
			}
			fontDetails.fontHeight = fontHeight;
			fontDetails.fontStyle = fontStyle;
			fontDetails.PitchNFamily = PitchNFamily;
			fontDetails.CharSet = CharSet;
			fontDetails.OutPrecision = OutPrecision;
			fontDetails.fontName = fontName;
			fontDetails.fontStyle = fontStyle;
		}

		/// <summary>
		///	Multiplies two 32-bit values and then divides the 64-bit result by a third 32-bit value.
		///  The return value is rounded up or down to the nearest integer.
		/// </summary>
		/// <param name="nNum"></param>
		/// <param name="nNumerator"></param>
		/// <param name="nDenominator"></param>
		/// <returns></returns>
		public static int MulDiv(int nNum, int nNumerator, int nDenominator)
		{
			// The product is formed in int and then divided as a float. Convert.ToInt32 rounds
			// midpoints to even, so MulDiv(10, 3, 4) = 7.5 gives 8, and MulDiv(5, 1, 2) = 2.5
			// gives 2.
			float nVal = (nNum * nNumerator);
			nVal = nVal / nDenominator;
			return Convert.ToInt32(nVal);
		}
		/// <summary>
		/// This function returns border information.
		/// </summary>
		/// <param name="borderRecord"></param>
		/// <returns></returns>
		public BorderRecordInfo GetBorderInfo(BorderRecord borderRecord)
		{
			BorderRecordInfo borderInfo = new BorderRecordInfo();
			borderInfo.leftInfo = new Border();
			borderInfo.middleInfo = new Border();
			borderInfo.rightInfo = new Border();
			borderInfo.topInfo = new Border();
			borderInfo.bottomInfo = new Border();
			borderInfo.gap = borderRecord.gap;
			// Each side word holds the border type in its low byte and a ColorIndexToRGB index in
			// its high byte. Example: 0x0302 is type 2 (30 twips) in cyan. A zero word keeps the
			// default Border.
			if (borderRecord.bottom != 0)
			{
				borderInfo.bottomInfo.bType = Convert.ToUInt16(borderRecord.bottom & 0x00ff);
				borderInfo.bottomInfo.bColor = ColorIndexToRGB((ushort)((borderRecord.bottom & 0xff00) >> 8));
				borderInfo.bottomInfo.bWidth = GetLineThickness(borderInfo.bottomInfo.bType);
			}
			if (borderRecord.left != 0)
			{
				borderInfo.leftInfo.bType = Convert.ToUInt16(borderRecord.left & 0x00ff);
				borderInfo.leftInfo.bColor = ColorIndexToRGB((ushort)((borderRecord.left & 0xff00) >> 8));
				borderInfo.leftInfo.bWidth = GetLineThickness(borderInfo.leftInfo.bType);
			}
			if (borderRecord.middle != 0)
			{
				borderInfo.middleInfo.bType = Convert.ToUInt16(borderRecord.middle & 0x00ff);
				borderInfo.middleInfo.bColor = ColorIndexToRGB((ushort)((borderRecord.middle & 0xff00) >> 8));
				borderInfo.middleInfo.bWidth = GetLineThickness(borderInfo.middleInfo.bType);
			}
			if (borderRecord.right != 0)
			{
				borderInfo.rightInfo.bType = Convert.ToUInt16(borderRecord.right & 0x00ff);
				borderInfo.rightInfo.bColor = ColorIndexToRGB((ushort)((borderRecord.right & 0xff00) >> 8));
				borderInfo.rightInfo.bWidth = GetLineThickness(borderInfo.rightInfo.bType);
			}
			if (borderRecord.top != 0)
			{
				borderInfo.topInfo.bType = Convert.ToUInt16(borderRecord.top & 0x00ff);
				borderInfo.topInfo.bColor = ColorIndexToRGB((ushort)((borderRecord.top & 0xff00) >> 8));
				borderInfo.topInfo.bWidth = GetLineThickness(borderInfo.topInfo.bType);
			}

			return borderInfo;
		}
		/// <summary>
		/// This function returns thickness of the border in twips.
		/// </summary>
		/// <param name="borderType"></param>
		/// <returns></returns>
		private int GetLineThickness(int borderType)
		{
			// Widths are in twips. Double types use the single width tripled for the outer border,
			// so DOUBLE2 gives 90; NOTPRESENT and unknown codes give 0.
			if (borderType == WP_BORDER_NONE)
				return 0;
            int twips;
			switch (borderType)
			{
				case WP_BORDER_SINGLE1:
				case WP_BORDER_DOUBLE1:
					twips = 15;
					break;

				case WP_BORDER_SINGLE2:
				case WP_BORDER_DOUBLE2:
					twips = 30;
					break;

				case WP_BORDER_SINGLE3:
				case WP_BORDER_DOUBLE3:
					twips = 45;
					break;     
				
				case WP_BORDER_SINGLE4:
					twips = 60;
					break;

				case WP_BORDER_SINGLE5:
					twips = 90;
					break;

				case WP_BORDER_SINGLE6:
					twips = 120;
					break;

				case WP_BORDER_INDETERMINATE:
					twips = 60;
					break;
				default:
					twips = 0;
					break;
			}
			if (borderType >= WP_BORDER_DOUBLE1 && borderType <= WP_BORDER_DOUBLE3)
				twips *= 3; // for the outer border, double type

            LTwipsToDev(twips, 96);
			return twips;
		}
		//============================================================================*/
		//	Handle recalculate of Formula Editor and Graph objects for linked ExamView Variables
		//============================================================================*/
        public void HandleLinkedVariableNames(List<ExamViewQuestion> Questions, List<ExamViewNarrative> Narratives)
        {
            try
            {
                // For each question tied to a narrative, the question's variables come first and
                // the narrative's follow. Unresolved variable objects are linked to narrative
                // variables, and equation and graph images in both documents are re-rendered with
                // the combined list.
                if (Narratives != null && Narratives.Count > 0 && Questions != null && Questions.Count > 0)
                {
                    for (int index = 0; index < Questions.Count; index++)
                    {
                        if (Questions[index] != null && Questions[index].NarrativeId != -1)
                        {
                            ExamViewQuestion item = Questions[index];
                            // A narrative with the question's NarrativeId must exist, because
                            // AllVariables is read from the FirstOrDefault result directly.
                            ExamViewVariables[] NarrativeAllVariables = Narratives.Where(examViewNarrative => examViewNarrative.NarrativeId == item.NarrativeId).FirstOrDefault().AllVariables;
                            if (NarrativeAllVariables != null && NarrativeAllVariables.Length > 0)
                            {
                                ExamViewVariables[] allVariables = null;
                                int count = 0;
                                if (item.AllVariables != null && item.AllVariables.Length > 0)
                                {
                                    count = item.AllVariables.Length;
                                }
                                // The question's own variables come first, so in the first-match
                                // lookup of UpdateRecalculateValueText they win over narrative
                                // variables of the same name.
                                allVariables = new ExamViewVariables[count + NarrativeAllVariables.Length];
                                if (item.AllVariables != null && item.AllVariables.Length > 0)
                                {
                                    item.AllVariables.CopyTo(allVariables, 0);
                                }
                                NarrativeAllVariables.CopyTo(allVariables, count);


                                if (item.QuestionWPData != null && item.QuestionWPData.objectList != null && item.QuestionWPData.objectList.Length > 0)
                                {
                                    ObjectRecord[] objectList = item.QuestionWPData.objectList;
                                    List<ObjectRecord> variableObjects = (from p in objectList
                                                                          where p.objType == ObjectType.VARIABLE && p.VariableInfo == null
                                                                          select p).ToList();
                                    if (variableObjects.Count > 0)
                                    {
                                        AssignNarrativeVariableforNullVariable(item, variableObjects, NarrativeAllVariables);
                                    }

                                    // Re-rendering runs even when no variable object was
                                    // unresolved, because equations and graphs may still use
                                    // narrative variables.
                                    UpdateGraphImage(item.QuestionWPData.objectList.ToList<ObjectRecord>(), allVariables);
                                }
                                if (item.AnswerWPData != null && item.AnswerWPData.objectList != null && item.AnswerWPData.objectList.Length > 0)
                                {
                                    ObjectRecord[] objectList = item.AnswerWPData.objectList;
                                    List<ObjectRecord> variableObjects = (from p in objectList
                                                                          where p.objType == ObjectType.VARIABLE && p.VariableInfo == null
                                                                          select p).ToList();
                                    if (variableObjects.Count > 0)
                                    {
                                        AssignNarrativeVariableforNullVariable(item, variableObjects, NarrativeAllVariables);
                                    }
                                    UpdateGraphImage(item.AnswerWPData.objectList.ToList<ObjectRecord>(), allVariables);
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void AssignNarrativeVariableforNullVariable(ExamViewQuestion item, List<ObjectRecord> Objects, ExamViewVariables[] narrVariables)
        {
            // Uses the same letters, digits and underscore, case-insensitive match as
            // ExtractingVariableInfo, against the raw name kept there. Here the first match wins.
            foreach (ObjectRecord vObject in Objects)
            {

                foreach (ExamViewVariables Var in narrVariables)
                {
                    string VariableNameInList = string.Empty;
                    string VariableNameInQuestionDoc = Var.name;
                    for (int counter = 0; counter < VariableNameInQuestionDoc.Length; counter++)
                    {
                        char ch = VariableNameInQuestionDoc[counter];
                        if ((ch >= '0' && ch <= '9') ||
                            (ch >= 'A' && ch <= 'Z') ||
                            (ch >= 'a' && ch <= 'z') ||
                            ch == 0x5f) //underscore
                        {
                            VariableNameInList = VariableNameInList + ch;
                        }
                    }
                    if (String.Compare(VariableNameInList, vObject.VariableName, true) == 0)
                    {
                        vObject.VariableInfo = Var;
                        break;
                    }
                }
            }
        }

        private void UpdateGraphImage(List<ObjectRecord> Objects, ExamViewVariables[] allVariables)
        {
            if (Objects.Count > 0)
            {
                for (int i = 0; i < Objects.Count; i++)
                {
                    if (Objects[i] != null)
                    {
                        ObjectRecord item = Objects[i];
                        // Only equation and graph objects are redrawn; other object types are
                        // skipped.
                        switch (item.objType)
                        {
                            case ObjectType.EQUATION:
                            case ObjectType.EQUATION5:
                                ExamViewEquation eqObject = item.EquationObject;
                                EquationRecord eqdata = eqObject.eqRecord;
                                // Variable texts are filled in before the equation is
                                // recalculated, and the new bitmap is sized to the object's frame
                                // right and bottom.
                                UpdateRecalculateValueText(allVariables, eqdata.variable);
                                WPEquation objEqSheet = new WPEquation();
                                objEqSheet.objEQRect = new RECT();
                                objEqSheet.objEQRect.right = item.frameRect.right;
                                objEqSheet.objEQRect.bottom = item.frameRect.bottom;
                                eqObject.equationBitmap = objEqSheet.RecalculatedEQ(eqdata);
                                break;
                            case ObjectType.GRAPH:
                            case ObjectType.GRAPH5:
                                ExamViewGraph gpObject = item.GraphObject;
                                WPGraph objGraphSheet = new WPGraph();
                                objGraphSheet.objGraphRect = new RECT();
                                objGraphSheet.objGraphRect.right = item.frameRect.right;
                                objGraphSheet.objGraphRect.bottom = item.frameRect.bottom;
                                // Graphs receive the whole combined variable list and evaluate it
                                // themselves.
                                gpObject.graphBitmap = objGraphSheet.ConvertGraphObjectToBitmap(gpObject, allVariables);
                                break;
                        }
                    }
                }

            }
        }
        private void UpdateRecalculateValueText(ExamViewVariables[] AllVariables, EquationVariableRecord[] eqVariableRecord)
        {
            try
            {
                for (int eqVariableIndex = 0; eqVariableIndex < eqVariableRecord.Length; eqVariableIndex++)
                {
                    // A null entry ends the list. Names are compared exactly and case-sensitively,
                    // and the first matching variable supplies the value text.
                    if (eqVariableRecord[eqVariableIndex] == null)
                        break;
                    for (int viewVariableindex = 0; viewVariableindex < AllVariables.Length; viewVariableindex++)
                    {
                        if (eqVariableRecord[eqVariableIndex].variableName == AllVariables[viewVariableindex].name)
                        {
                            eqVariableRecord[eqVariableIndex].variableText = AllVariables[viewVariableindex].stringValue;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

		/// <summary>
		/// The brush for a paragraph or cell shading: none for NONE, 0 and INDETERMINATE, the
		/// fore colour for 100, otherwise the 8x8 pattern of that percentage in the fore colour on
		/// the back colour.
		/// </summary>
		public Brush MakeShadingBrush(ShadingRecord shading)
		{
			// A percentage between the defined steps, such as 15, matches no case below and gets
			// the densest tile through the default branch.
			if (shading == null || shading.patternType <= WP_SHADING_0 || shading.patternType > WP_SHADING_100)
			{
				return null;
			}

			Color foreColor = ColorIndexToRGB(shading.foreColor);
			Color backColor = ColorIndexToRGB(shading.backColor);
			if (shading.patternType == WP_SHADING_100)
			{
				return new SolidBrush(foreColor);
			}

			int[] pattern;
			switch (shading.patternType)
			{
				case WP_SHADING_5: pattern = color5; break;
				case WP_SHADING_10: pattern = color10; break;
				case WP_SHADING_20: pattern = color20; break;
				case WP_SHADING_25: pattern = color25; break;
				case WP_SHADING_30: pattern = color30; break;
				case WP_SHADING_40: pattern = color40; break;
				case WP_SHADING_50: pattern = color50; break;
				case WP_SHADING_60: pattern = color60; break;
				case WP_SHADING_70: pattern = color70; break;
				case WP_SHADING_75: pattern = color75; break;
				case WP_SHADING_80: pattern = color80; break;
				default: pattern = color90; break;
			}

			Bitmap tile = new Bitmap(8, 8);
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 8; x++)
				{
					// Bit 0x80 >> x picks column x, so a row value of 0x81 paints columns 0 and 7
					// in the fore colour and the rest in the back colour. The texture brush
					// repeats the 8x8 tile across the filled area.
					tile.SetPixel(x, y, (pattern[y] & (0x80 >> x)) != 0 ? foreColor : backColor);
				}
			}

			return new TextureBrush(tile);
		}

        #endregion Others
        #region IDisposable Members

        public void Dispose()
        {
            // The instance holds no fields of its own, so disposing only suppresses finalization.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
