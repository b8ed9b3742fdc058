/*
 * Turns a packed binary equation into a bitmap: the header and preference blocks are read field by
 * field from a MemoryStream, the equation text is unpacked into an EquationRecord with fixed-size
 * tables, and the result is laid out and drawn onto a bitmap that is then cropped to the drawn
 * extent. InitNUnpackDrawingEQ resets the shared drawing state (objEQBMP, objGraphics, gfont, glf
 * and the template, pile, slot, style, variable and shape indices), allocates the record through
 * IEQNew, unpacks the text and draws pile 0. IEQUnpackText walks the text bytes and sends each
 * control byte to its template, shape, variable, style or line-break handler, with plain bytes
 * gathered into styled runs. The font and spacing helpers turn point and 1/1440-inch values into
 * pixels at a fixed 96 DPI, scaled by the record's zoomFactor.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Text;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        /// <summary>
        /// Holds the variable array passed to InitNUnpackDrawingEQ; IsEquationDisplayed hands it to
        /// the parser when it evaluates a condition.
        /// </summary>
        public ExamViewVariables[] objEVQuestionAllVariables = null;
        /// <summary>
        /// True when the Mono.Runtime type can be resolved in the running process.
        /// </summary>
        private bool MonoPlatform = Type.GetType("Mono.Runtime") != null;
        private bool bTemplateDraw = false;
        private SubscriptType objSlotSubscriptType = SubscriptType.UNDEFINED;
        /// <summary>
        /// Set to true only while RecalculatedEQ is inside its IEQDrawPile call.
        /// </summary>
        private bool bIsRecalculate = false;
        private WPEquation.TemplateType _templateType = WPEquation.TemplateType.FenceTemplate;
        private byte[] summationSymbols = new byte[] { 229, 213, 169, 168, 167 };
        private int[] radicalX = new int[] { 37, 75, 92 };
        private int[] radicalY = new int[] { 100, 68, 75 };
        private int[] lcGreekSymbol = new int[] { 97, 98, 99, 100, 101, 102, 106, 103, 104, 105, 107, 108, 109, 110, 111, 112, 118, 113, 74, 114, 115, 86, 116, 117, 119, 120, 121, 122, 0 };
        private byte[] embellishmentChars = new byte[] { 45, 47, 162, 178, 48, 42, 133, 132, 131, 134, 56, 137, 138, 139, 140, 141, 142, 143, 144, 57, 63, 0 };
        private byte[] arrowString = new byte[] { 172, 190, 174 };
        /// <summary>
        /// Thirty-one rows of eleven bytes each, kept as fixed-width rows with no terminator.
        /// </summary>
        private byte[][] fence = new byte[][]
        {
            new byte[] { 40, 41, 32, 230, 231, 32, 232, 246, 247, 32, 248 },
            new byte[] { 91, 93, 32, 233, 234, 32, 235, 249, 250, 32, 251 },
            new byte[] { 123, 125, 32, 236, 239, 237, 238, 252, 239, 253, 254 },
            new byte[] { 225, 241, 32, 225, 32, 32, 225, 241, 32, 32, 241 },
            new byte[] { 124, 124, 32, 32, 124, 32, 32, 32, 124, 32, 32 },
            new byte[] { 128, 128, 32, 32, 128, 32, 32, 32, 128, 32, 32 },
            new byte[] { 235, 251, 32, 32, 234, 32, 235, 32, 250, 32, 251 },
            new byte[] { 233, 249, 32, 233, 234, 32, 32, 249, 250, 32, 32 },
            new byte[] { 91, 91, 32, 233, 234, 32, 235, 233, 234, 32, 235 },
            new byte[] { 93, 93, 32, 249, 250, 32, 251, 249, 250, 32, 251 },
            new byte[] { 93, 91, 32, 249, 250, 32, 251, 233, 234, 32, 235 },
            new byte[] { 91, 41, 32, 233, 234, 32, 235, 246, 247, 32, 248 },
            new byte[] { 40, 93, 32, 230, 231, 32, 232, 249, 250, 32, 251 },
            new byte[] { 50, 52, 51, 49, 32, 32, 32, 32, 32, 32, 32 },
            new byte[] { 53, 55, 54, 49, 32, 32, 32, 32, 32, 32, 32 },
            new byte[] { 40, 32, 32, 230, 231, 32, 232, 32, 32, 32, 32 },
            new byte[] { 32, 41, 32, 32, 32, 32, 32, 246, 247, 32, 248 },
            new byte[] { 91, 32, 32, 233, 234, 32, 235, 32, 32, 32, 32 },
            new byte[] { 32, 93, 32, 32, 32, 32, 32, 249, 250, 32, 251 },
            new byte[] { 123, 32, 32, 236, 239, 237, 238, 32, 32, 32, 32 },
            new byte[] { 32, 125, 32, 32, 32, 32, 32, 252, 239, 253, 254 },
            new byte[] { 225, 32, 32, 225, 32, 32, 225, 32, 32, 32, 32 },
            new byte[] { 32, 241, 32, 32, 32, 32, 32, 241, 32, 32, 241 },
            new byte[] { 124, 32, 32, 32, 124, 32, 32, 32, 32, 32, 32 },
            new byte[] { 32, 124, 32, 32, 32, 32, 32, 32, 124, 32, 32 },
            new byte[] { 128, 32, 32, 32, 128, 32, 32, 32, 32, 32, 32 },
            new byte[] { 32, 128, 32, 32, 32, 32, 32, 32, 128, 32, 32 },
            new byte[] { 124, 241, 32, 32, 124, 32, 32, 241, 32, 32, 241 },
            new byte[] { 225, 124, 32, 225, 32, 32, 225, 32, 124, 32, 32 },
            new byte[] { 225, 241, 124, 225, 32, 32, 225, 241, 32, 32, 241 },
            new byte[] { 50, 52, 49, 32, 32, 32, 32, 32, 32, 32, 32 }
        };
        private int[] defaultPenStyle = new int[] { 0, 0, 1, 2 };
        private byte[] relationalSymbol = new byte[] { 61, 60, 62, 163, 179, 214, 151, 154, 155, 185, 186, 187, 64, 126, 181, 0 };
        /// <summary>
        /// The list ends with an empty string entry.
        /// </summary>
        private string[] functionName = new string[]
        {
            "abs", "acos", "acosh", "acot", "acoth", "acsc", "acsch", "adj", "arccos", "arccosh",
            "arccot", "arccoth", "arccsc", "arccsch", "arcsec", "arcsech", "arcsin", "arcsinh", "arctan", "arctanh",
            "arg", "asec", "asech", "asin", "asinh", "atan", "atanh", "ceil", "comb", "corr",
            "cos", "cosh", "cot", "coth", "cov", "csc", "csch", "deg", "det", "dim",
            "exp", "floor", "frac", "gcd", "gcf", "glb", "hom", "ker", "Im", "inf",
            "int", "ker", "lcm", "lg", "lim", "ln", "log", "lub", "max", "min",
            "mod", "nullity", "ord", "Pr", "proj", "rank", "Re", "Res", "sec", "sech",
            "sgn", "sin", "sinh", "sup", "tan", "tanh", "Tr", "var", ""
        };

        /// <summary>
        /// Static, so every WPEquation instance shares the same table.
        /// </summary>
        public static Dictionary<int, int> SymbolCharTable = new Dictionary<int, int>();
        private static string defaultSymbolChars = "~+-<=>£³´¸¹×";
        private static EquationMatrixTemplateRecord tempMatrix = new EquationMatrixTemplateRecord();
        /// <summary>
        /// A 10 by 10 table; the final row is all zeros and every row ends with 0.
        /// </summary>
        private static int[][] spaceAmount = new int[][]
        {
            new int[] { -1, -1, -1, -1, -1, -1, -1, -1, -1, 0 },
            new int[] { -1, -1, 4, -1, 3, 6, -1, 6, -1, 0 },
            new int[] { 4, -1, 4, 4, 3, 4, -1, 4, 4, 0 },
            new int[] { -1, -1, 4, -2, 3, 6, -1, 6, -2, 0 },
            new int[] { 3, -1, 3, 3, -1, 3, -1, 3, 3, 0 },
            new int[] { -1, -1, 6, 6, 3, 6, -1, 6, 6, 0 },
            new int[] { 6, 6, -1, 6, 6, 6, 6, 6, -2, 0 },
            new int[] { 6, -1, 4, 6, 3, 6, 6, 6, 6, 0 },
            new int[] { -1, -1, 4, -2, 3, 6, -1, 6, -2, 0 },
            new int[10]
        };
        private static string operatorChars = "*\\/";
        private static string punctuationChars = ",.'@#^&_|!?";
        /// <summary>
        /// Like the other byte sets below, each of these arrays ends with a 0 entry.
        /// </summary>
        private static byte[] leftFenceChars = new byte[] { 40, 91, 123, 225, 0 };
        private static byte[] rightFenceChars = new byte[] { 41, 93, 125, 241, 59, 0 };
        private static byte[] spaceChars = new byte[] { 2, 4, 5, 6, 7, 32, 0 };
        private static byte[] relationalSymbolChars = new byte[] { 61, 60, 62, 163, 179, 214, 151, 154, 155, 185, 186, 187, 64, 126, 181, 174, 172, 171, 222, 220, 219, 228, 92, 240, 39, 206, 207, 205, 202, 204, 201, 203, 136, 135, 128, 0 };
        private static byte[] operatorSymbolChars = new byte[] { 43, 45, 177, 156, 180, 184, 42, 215, 158, 183, 196, 159, 197, 153, 150, 161, 173, 175, 226, 221, 223, 227, 217, 218, 200, 199, 167, 168, 242, 229, 213, 169, 0 };
        private static byte[] leftFenceSymbolChars = new byte[] { 225, 0 };
        private static byte[] rightFenceSymbolChars = new byte[] { 241, 0 };

        /// <summary>
        /// Does no setup. The drawing state is built by InitNUnpackDrawingEQ or RecalculatedEQ.
        /// </summary>
        public WPEquation()
		{

		}

		/// <summary>
		/// An empty condition always counts as displayed and is never sent to the parser. The
		/// condition must not be null, because its Length is read.
		/// </summary>
		public bool IsEquationDisplayed(string condition)
		{
			bool isDisplayed = true;
			string instructorData = "";

            // The parser is created on first use, so this works even before InitNUnpackDrawingEQ
            // has run.
            if (objWPEQParse == null)
            {
                objWPEQParse = new WPEQParse();
            }

			if (condition.Length > 0)
			{
				// Instructor data is always passed as an empty string here.
				isDisplayed = objWPEQParse.EvaluateEquationCondition(
					objEVQuestionAllVariables, condition, instructorData);
			}

			return isDisplayed;
		}

		/// <summary>
		/// Insets the frame by its margins while both are still in twips, and only then converts
		/// each edge to device units. The conversion uses a fixed 96 DPI on both axes rather than
		/// the DPI of any real device.
		/// </summary>
		public RECT GetEquationDrawRect(ObjectRecord EQObjRecord)
		{
			RECT rectToDraw;

			const int defaultResolution = 96;
			int dpiX = defaultResolution;			
			int dpiY = defaultResolution;

            ExamViewUtilities cUtility = new ExamViewUtilities();

			rectToDraw = EQObjRecord.frameRect;
			rectToDraw.left += EQObjRecord.margins.left;
			rectToDraw.right -= EQObjRecord.margins.right;
			rectToDraw.top += EQObjRecord.margins.top;
			rectToDraw.bottom -= EQObjRecord.margins.bottom;

			rectToDraw.left = cUtility.LTwipsToDev(rectToDraw.left, dpiX);
			rectToDraw.right = cUtility.LTwipsToDev(rectToDraw.right, dpiX);
			rectToDraw.top = cUtility.LTwipsToDev(rectToDraw.top, dpiY);
			rectToDraw.bottom = cUtility.LTwipsToDev(rectToDraw.bottom, dpiY);

			// The utility object is created per call and disposed once the four conversions are
			// done.
			cUtility.Dispose();

			return rectToDraw;

		}

		/// <summary>
		/// Reads ten consecutive 4-byte integers, decoded in the platform byte order by
		/// BitConverter, into a new header in a fixed order. The stream must be positioned at the
		/// header start. It is left 40 bytes further on, where UnpackPrefs can follow. One 4-byte
		/// buffer is reused for every field.
		/// </summary>
		public void UnpackEquationHeader(EquationRecord objEquation, MemoryStream msEq)
		{
			objEquation.header = new EquationPackedHeaderRecord();
			byte[] tempReadBytes = new byte[4];
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.dataVersion = BitConverter.ToUInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.size = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.textLength = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.numPiles = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.numSlots = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.numTemplates = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.numStyles = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.alignment = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.numVariables = BitConverter.ToInt32(tempReadBytes, 0);
			msEq.Read(tempReadBytes, 0, 4);
			objEquation.header.numShapes = BitConverter.ToInt32(tempReadBytes, 0);
		}

		/// <summary>
		/// Builds preferences from built-in values, without any stream. The fontNames, charSet,
		/// isItalic and isBold arrays run in parallel by style slot. For example, slot 3 gets
		/// "Symbol" with charSet 2 and italic on, and slot 6 gets "Times New Roman" bold. Sizes
		/// fill five entries, spacing fills nineteen, and zoom is 1.
		/// </summary>
		public void SetDefaultPreferences(EquationRecord objEquation)
		{
			EquationPrefRecord equationPrefs = new EquationPrefRecord();
			int[] defaultSize = new int[] { 11, 7, 5, 18, 11 };
			string[] fontNames = 
				new string[] { "Times New Roman", "Times New Roman", 
				"Times New Roman", "Symbol", "Symbol", "Symbol", "Times New Roman", 
				"Times New Roman", "FSC Symbol" };
			byte[] charSet = new byte[] { 0, 0, 0, 2, 2, 2, 0, 0, 2 };
			bool[] isItalic = new bool[] { false, false, true, true, false, false, false, false, false };
			bool[] isBold = new bool[] { false, false, false, false, false, false, true, false, false };
			int[] defaultSpacing = new int[] { 150, 150, 100, 45, 25, 25, 100, 100, 15, 80, 20, 10, 5, 20, 100, 8, 40, 30, 45};
            // The target arrays are sized to match the loop counts below: 19 spacing values, 9
            // style slots and 5 sizes.
            equationPrefs.defaultSpacing = new int[19];
            equationPrefs.defaultStyleData = new EquationStyleDataRecord[9];
            equationPrefs.defaultSize = new int[5];
			int i;
			for (i = 0; i < 19; i++)
			{
				equationPrefs.defaultSpacing[i] = defaultSpacing[i];
			}

			for (i = 0; i < 9; i++)
			{
				EquationStyleDataRecord objEquationStyleData = new EquationStyleDataRecord();
				equationPrefs.defaultStyleData[i] = objEquationStyleData;
				equationPrefs.defaultStyleData[i].fontName = fontNames[i];
				equationPrefs.defaultStyleData[i].isBold = isBold[i];
				equationPrefs.defaultStyleData[i].isItalic = isItalic[i];
				equationPrefs.defaultStyleData[i].charSet = charSet[i];

			}

			for (i = 0; i < 5; i++)
			{
				equationPrefs.defaultSize[i] = defaultSize[i];
			}
			equationPrefs.defaultZoom = 1;

			objEquation.equationPrefs = equationPrefs;


		}

		/// <summary>
		/// Reads the preference block in this exact order: 19 spacing ints, 5 size ints, 9 style
		/// entries of four ints each (name offset, charSet, bold flag, italic flag), one zoom int
		/// and then a 288-byte font-name area. That comes to 76 + 20 + 144 + 4 + 288 = 532 bytes.
		/// Each value is copied both into a packed record and into objEquation.equationPrefs.
		/// </summary>
		public void UnpackPrefs(EquationRecord objEquation, MemoryStream msEq)
		{
			byte[] tempReadBytes;

			objEquation.equationPrefs = new EquationPrefRecord();
			objEquation.equationPrefs.defaultSpacing = new int[19];
			objEquation.equationPrefs.defaultSize = new int[5];

			EquationPackedPrefRecord packedPref = new EquationPackedPrefRecord();
			packedPref.defaultSpacing = new int[19];
			packedPref.defaultSize = new int[5];
			int i;
			for (i = 0; i < 19; i++)
			{
				tempReadBytes = new byte[4];
				msEq.Read(tempReadBytes, 0, sizeof(int));
				packedPref.defaultSpacing[i] = BitConverter.ToInt32(tempReadBytes, 0);
				objEquation.equationPrefs.defaultSpacing[i] = packedPref.defaultSpacing[i];
			}

			for (i = 0; i < 5; i++)
			{
				tempReadBytes = new byte[4];
			    msEq.Read(tempReadBytes, 0, sizeof(int));
				packedPref.defaultSize[i] = BitConverter.ToInt32(tempReadBytes, 0);
				objEquation.equationPrefs.defaultSize[i] = packedPref.defaultSize[i];
			}

            objEquation.equationPrefs.defaultStyleData = new EquationStyleDataRecord[9];
            packedPref.defaultStyleData = new EquationPackedStyleDataRecord[9];
			for (i = 0; i < 9; i++)
			{
				packedPref.defaultStyleData[i] = new EquationPackedStyleDataRecord();
                objEquation.equationPrefs.defaultStyleData[i] = new EquationStyleDataRecord();
				tempReadBytes = new byte[4];
				msEq.Read(tempReadBytes, 0, sizeof(int));
				packedPref.defaultStyleData[i].nameOffset = BitConverter.ToInt32(tempReadBytes, 0);
				msEq.Read(tempReadBytes, 0, sizeof(int));
				packedPref.defaultStyleData[i].charSet = BitConverter.ToInt32(tempReadBytes, 0);
				objEquation.equationPrefs.defaultStyleData[i].charSet = packedPref.defaultStyleData[i].charSet;
				msEq.Read(tempReadBytes, 0, sizeof(int));
				// Any positive value means true; zero and negative values both give false.
				packedPref.defaultStyleData[i].isBold = BitConverter.ToInt32(tempReadBytes, 0) > 0 ? true : false;
				objEquation.equationPrefs.defaultStyleData[i].isBold = packedPref.defaultStyleData[i].isBold;
				msEq.Read(tempReadBytes, 0, sizeof(int));
				packedPref.defaultStyleData[i].isItalic = BitConverter.ToInt32(tempReadBytes, 0) > 0 ? true : false;
				objEquation.equationPrefs.defaultStyleData[i].isItalic = packedPref.defaultStyleData[i].isItalic;
			}

			tempReadBytes = new byte[4];
			msEq.Read(tempReadBytes, 0, sizeof(int));
			packedPref.defaultZoom = BitConverter.ToInt32(tempReadBytes, 0);
			objEquation.equationPrefs.defaultZoom = packedPref.defaultZoom;


			const int maxFontName = 288;
			tempReadBytes = new byte[maxFontName];
			msEq.Read(tempReadBytes, 0, maxFontName);
			// The whole 288-byte area is decoded as one UTF-8 string. Each style's nameOffset is
			// then used as a character index into that decoded string.
			packedPref.fontName = System.Text.Encoding.UTF8.GetString(tempReadBytes);

			packedPref.fontNames = new string[9];
			for (i = 0; i < 9; i++)
			{
                int nameOffset = packedPref.defaultStyleData[i].nameOffset;
                // An offset below 0 or past the string length gives an empty name instead of
                // throwing. An offset equal to the length also gives an empty string through
                // Substring.
                string fontStr = (nameOffset >= 0 && nameOffset <= packedPref.fontName.Length)
                    ? packedPref.fontName.Substring(nameOffset)
                    : string.Empty;
			    // From fVersion 6 on, the tail is re-encoded to bytes and read as a wide-character
			    // string. Older data keeps the text up to the first NUL.
			    if (fVersion >= 6)
			    {
			        packedPref.fontNames[i] = ReadWCharString(Encoding.UTF8.GetBytes(fontStr));
			    }
			    else
			    {
                    packedPref.fontNames[i] = fontStr.Split(new char[1] { '\0' })[0];
			    }
			        
				objEquation.equationPrefs.defaultStyleData[i].fontName = packedPref.fontNames[i];
			}
		}

		/// <summary>
		/// Full path from stream to image. It enlarges the target rectangle, allocates the bitmap
		/// and Graphics, resets every shared index, creates a fresh record, unpacks the text,
		/// recalculates, draws pile 0 and crops the bitmap. The variables are stored first so that
		/// conditions met during unpacking or drawing can see them.
		/// </summary>
		public System.Drawing.Bitmap InitNUnpackDrawingEQ(EquationRecord eqrecord, MemoryStream msEq,
            long prefOffset, long textOffset, ExamViewVariables[] QuestionAllVariables)
		{
			byte[] tempReadBytes;

			int drawingHeight;
			int drawingWidth;

	        int YStartPos = 0;

			nActualWidth = nActualHeight = 0;
			// The right and bottom edges grow by 300 before the bitmap is sized from them, which
			// leaves room to draw beyond the nominal rectangle. The growth builds up on objEQRect
			// each time this method runs.
			objEQRect.right = objEQRect.right + 300;
			objEQRect.bottom = objEQRect.bottom + 300;

            objEQBMP = new Bitmap((int)objEQRect.right, (int)objEQRect.bottom);

				try
				{
					objWPEQParse = new WPEQParse();
					MoveExtPoint = new System.Drawing.Point();
					gfont = new Font("", 1, GraphicsUnit.Point);
					glf = new LOGFONT();
                    objGraphics = System.Drawing.Graphics.FromImage(objEQBMP);
                    objGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

					// These counters are shared with the unpack and draw helpers and must start at
					// zero before IEQNew and unpacking.
					templateIndex = 0;
					pileIndex = 0;
					slotIndex = 0;
					styleIndex = 0;
					styleDataIndex = 0;
					variableIndex = 0;
					shapesIndex = 0;

					objEVQuestionAllVariables = QuestionAllVariables;

					IEQNew(eqrecord, 0);
					// Flags 0 never trigger a recalculation. IEQNew has already set zoom 1, so
					// this call changes nothing unless that default changes.
					IEQSetZoom(eqrecord, 1, 0);

					// Skips 4 bytes past textOffset before the text data.
					msEq.Seek(textOffset + 4, SeekOrigin.Begin);
					long availableBytes = Math.Max(0L, msEq.Length - msEq.Position);
					// The read length is clamped to the range from 0 to the bytes left in the
					// stream. For example, a DataSize of 500 with only 200 bytes left reads 200,
					// and a negative DataSize reads nothing.
					int dataSize = (int)Math.Min(Math.Max(eqrecord.DataSize, 0), availableBytes);
					tempReadBytes = new byte[dataSize];
					msEq.Read(tempReadBytes, 0, dataSize);
					IEQUnpackEquation(eqrecord, tempReadBytes, 0, false, false);
					IEQRecalculate(eqrecord, -1);
					// Drawing starts 5 pixels inside the top-left corner. The crop below adds the
					// same 5 to the measured extent.
					int XStartPos = (int)objEQRect.left + 5;
                    YStartPos = (int)objEQRect.top + 5;

					IEQDrawPile(eqrecord, 0, XStartPos, YStartPos, false);
					//calculate the drawing width and height
				}
				catch (Exception ex)
				{
					// A failure is only written to the console. Execution still goes on to crop
					// whatever was drawn so far.
					Console.Write(ex.ToString());

				}


			// nActualWidth and nActualHeight start at 0 above and are filled in during drawing. If
			// drawing stops early, the crop can be as small as 5 by 5.
			drawingWidth = nActualWidth + 5;
			drawingHeight = nActualHeight + 5;
			Rectangle cloneRectangle = new Rectangle((int)objEQRect.left, (int)objEQRect.top, drawingWidth, drawingHeight);
			Bitmap cloneBmp;
            cloneBmp = objEQBMP.Clone(cloneRectangle, objEQBMP.PixelFormat);

			return cloneBmp;

		}


		/// <summary>
		/// Redraws an already unpacked record without parsing it again. It does not enlarge
		/// objEQRect, so the bitmap size depends on the rectangle left by an earlier
		/// InitNUnpackDrawingEQ call. It also keeps the existing objWPEQParse.
		/// </summary>
		public System.Drawing.Bitmap RecalculatedEQ(EquationRecord eqrecord)
		{
			int YStartPos = 0; 
			nActualWidth = nActualHeight = 0;

			int drawingHeight;
			int drawingWidth;
            objEQBMP = new Bitmap((int)objEQRect.right , (int)objEQRect.bottom);            

				try
				{
					MoveExtPoint = new System.Drawing.Point();
					gfont = new Font("", 1, GraphicsUnit.Point);
					glf = new LOGFONT();
                    objGraphics = System.Drawing.Graphics.FromImage(objEQBMP );
                    objGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
					templateIndex = 0;
					pileIndex = 0;
					slotIndex = 0;
					styleIndex = 0;
					styleDataIndex = 0;
					variableIndex = 0;
					shapesIndex = 0;

					int XStartPos = (int)objEQRect.left + 5;
					YStartPos = (int)objEQRect.top + 5;
					// The flag brackets only the draw call, so the draw helpers can tell a redraw
					// from a first draw.
					bIsRecalculate = true;
					IEQDrawPile(eqrecord, 0, XStartPos, YStartPos, false);
					bIsRecalculate = false;
					//calculate the drawing width and height
				}
				catch (Exception ex)
				{
					Console.Write(ex.ToString());

				}

			drawingWidth = nActualWidth + 5;
			drawingHeight = nActualHeight + 5;
			Rectangle cloneRectangle = new Rectangle((int)objEQRect.left, (int)objEQRect.top, drawingWidth, drawingHeight);
			return objEQBMP.Clone(cloneRectangle, objEQBMP.PixelFormat);
		}

		/// <summary>
		/// Does nothing when the factor is unchanged. Otherwise it stores the new factor and
		/// recalculates only when bit value 4 is set in flags. It returns the same record it was
		/// given.
		/// </summary>
		private EquationRecord IEQSetZoom(EquationRecord objEquation, int zoomFactor, int flags)
		{
			if (objEquation.zoomFactor != zoomFactor)
			{
				objEquation.zoomFactor = zoomFactor;

				if ((flags & 4) > 0)
				{
					IEQRecalculate(objEquation, -1);
				}
			}

			return objEquation;
		}

		/// <summary>
		/// Parses a variable entry whose first byte is the marker. The name that follows ends with
		/// NUL; from fVersion 6 on, each character takes two bytes, and only the first byte of each
		/// pair is checked for the terminator. The return value is the number of bytes consumed,
		/// marker included. For "x" that is 1 + 2 = 3 bytes in older data, and 1 + (1 + 1) * 2 = 5
		/// bytes from version 6.
		/// </summary>
		private int IEQUnpackVariable(EquationRecord objEquation, byte[] EquationText, int packedOffset, int codePosition, EquationPackedStyleRecord thePackedStyle)
		{
			int firstPackedOffset;
			int textLength = 0;
			string variableName = string.Empty;
			byte chValue;
			char ch;
			firstPackedOffset = packedOffset;
			packedOffset++;
            int packedOffsetCur = packedOffset; //stores the current offset of the array.
            // The cursor and selection are pointed at the variable's position before insertion, so
            // IEQInsertVariable works at that spot.
            objEquation.cursor = codePosition;
            objEquation.beginSelect = codePosition;
            objEquation.endSelect = codePosition;
            do
            {
                chValue = EquationText[packedOffsetCur];
                if (fVersion >= 6)
                {
                    packedOffsetCur++; //incrementing b/c wide chars have two byte.
                }
                ch = Convert.ToChar(chValue);
                variableName += ch.ToString();
                packedOffsetCur++;
            }
            while (ch != '\0');

            // The copied range includes the terminator, which is why the older-format branch trims
            // trailing NULs.
            byte[] bytes = new byte[packedOffsetCur - packedOffset];
            Array.Copy(EquationText, packedOffset, bytes, 0, packedOffsetCur - packedOffset);

            if (fVersion >= 6)
            {
                variableName = ReadWCharString(bytes);
            }
            else
            {
                variableName = ConvertByteArrayToString(bytes).TrimEnd(new char[1]{'\0'});
            }
		    
		    textLength = variableName.Length;
			// Empty names are skipped. So are any names once 100 variables exist, which matches
			// the variable table size set in IEQNew.
			if (textLength > 0 && objEquation.numVariables < 100)
			{
				IEQInsertVariable(objEquation, variableName, textLength, thePackedStyle.masterDataIndex, thePackedStyle.overrideDataIndex, thePackedStyle.size, false, false);
			}
                // The consumed length is rebuilt from the decoded name length plus one terminator,
                // doubled for wide characters.
                if (fVersion >= 6)
                {
                    packedOffset += (textLength + 1)*2;
                }
                else
                {
                    packedOffset += textLength + 1;
                }
			return packedOffset - firstPackedOffset;
		}

		/// <summary>
		/// Walks bytes from packedOffset until a 0 byte, building the equation text from
		/// beginPosition. Bytes 1, 9, 10, 11 and 13 are control codes, and every other byte adds to
		/// a plain-text run. It returns the number of bytes consumed, including the final 0. For
		/// example, 'a', 'b', 0 inserts "ab" at beginPosition and returns 3. The data must contain
		/// a 0 before the array ends.
		/// </summary>
		private int IEQUnpackText(EquationRecord objEquation, byte[] EquationText,
			int packedOffset, int beginPosition, bool moveCursor)
		{
			EquationPackedStyleRecord curPackedStyle = new EquationPackedStyleRecord();
			int templateSize;
			int variableSize;
			int shapeSize;
			int currentPosition;
			int textLength;
			int activePosition;
			int textBeginPosition;
			int originalPackedOffset;
			int idx;
			bool doParse = false;
			templateSize = variableSize = shapeSize = textLength = 0;
			currentPosition = beginPosition;
			textBeginPosition = currentPosition;
			originalPackedOffset = packedOffset;
			while (!doParse)
			{
				// A pending run is flushed before any control byte is handled. It is inserted at
				// the position where it started and then styled with whatever packed style is
				// current, so text keeps the style that was in force when it was read.
				if ((EquationText[packedOffset] == 0) || (EquationText[packedOffset] == 1) || (EquationText[packedOffset] == 10) || (EquationText[packedOffset] == 11) || (EquationText[packedOffset] == 9) || (EquationText[packedOffset] == 13))
				{
					if (textLength > 0)
					{
						byte[] textBuffer;
						textBuffer = new byte[textLength];
						Array.Copy(EquationText, packedOffset - textLength, textBuffer, 0, textLength);
						IEQInsertText(objEquation, textBeginPosition, textBuffer, textLength, false);
						currentPosition = textBeginPosition + textLength;
						IEQApplyStyle(objEquation, textBeginPosition, currentPosition, curPackedStyle.masterDataIndex, curPackedStyle.overrideDataIndex, curPackedStyle.size, 3);
						textLength = 0;
					}
				}
                byte packedOffsetChar = EquationText[packedOffset];
				switch (packedOffsetChar)
				{
					// A template, shape or variable takes exactly one text position, while its
					// packed form is skipped by the size its handler returns.
					case 1:
						templateSize = IEQUnpackTemplate(objEquation, EquationText, packedOffset, currentPosition);
						currentPosition++;
						packedOffset += templateSize;
						break;
					case 11:
						shapeSize = IEQUnpackShape(objEquation, EquationText, packedOffset, currentPosition, curPackedStyle.size);
						currentPosition++;
						packedOffset += shapeSize;
						break;
					case 10:
						variableSize = IEQUnpackVariable(objEquation, EquationText, packedOffset, currentPosition, curPackedStyle);
						currentPosition++;
						packedOffset += variableSize;
						break;
					// A style record is the marker followed by three 4-byte ints (master index,
					// override index, size), 13 bytes in all. It changes the style used for later
					// runs and variables only.
					case 9:
						EquationStyleRecord theStyle = new EquationStyleRecord();
						packedOffset++;
						activePosition = sizeof(int) * 3;
						byte[] intValue = new byte[4];
						Array.Copy(EquationText, packedOffset, intValue, 0, 4);
						curPackedStyle.masterDataIndex = BitConverter.ToInt32(intValue, 0);
						Array.Copy(EquationText, packedOffset + 4, intValue, 0, 4);
						curPackedStyle.overrideDataIndex = BitConverter.ToInt32(intValue, 0);
						Array.Copy(EquationText, packedOffset + 8, intValue, 0, 4);
						curPackedStyle.size = BitConverter.ToInt32(intValue, 0);
						theStyle.masterDataIndex = curPackedStyle.masterDataIndex;
						theStyle.overrideDataIndex = curPackedStyle.overrideDataIndex;
						theStyle.size = curPackedStyle.size;
						styleIndex++;
						packedOffset += activePosition;
						break;
					// The line-break byte is inserted as text, and then the slot is split at the
					// position just after it. IEQFindEndOfSlot treats the same byte as a slot end.
					case 13:
						byte[] singleChar = new byte[1];
						singleChar[0] = EquationText[packedOffset];
						IEQInsertText(objEquation, currentPosition, singleChar, 1, true);
						currentPosition++;
						packedOffset++;
						IEQSplitSlot(objEquation, currentPosition);
						break;
					case 0:
						doParse = true;
						packedOffset++;
						break;
					// Plain bytes are not inserted one at a time. Only the run's start position
					// and length are recorded, and the bytes are copied out of EquationText when
					// the run is flushed.
					default:
						if (textLength == 0)
						{
							textBeginPosition = currentPosition;
						}
						textLength++;
						packedOffset++;
						break;
				}
			}
			// When moveCursor is set, the cursor and the selection collapse to the end of the
			// unpacked text.
			if (moveCursor)
			{
				objEquation.cursor = currentPosition;
				objEquation.beginSelect = currentPosition;
				objEquation.endSelect = currentPosition;
			}
			idx = packedOffset - originalPackedOffset;
			return idx;
		}

		/// <summary>
		/// Gives the record new fixed-capacity tables: EQ_MAX_CHARACTERS text bytes, 1000
		/// templates, piles and slots, 100 variables, 50 shapes, 250 styles and 50 style data
		/// entries. Zoom is set to 1, and then one initial pile is added and laid out. Any earlier
		/// contents of the record are replaced.
		/// </summary>
		public void IEQNew(EquationRecord objEquation, int nVal)
		{
			bool retVal = false;
			objEquation.equationText = new byte[EQ_MAX_CHARACTERS];
			objEquation.templateList = new EquationTemplateRecord[1000];
			objEquation.pile = new EquationPileRecord[1000];
			objEquation.slot = new EquationSlotRecord[1000];
			objEquation.variable = new EquationVariableRecord[100];
			objEquation.shape = new EquationShapeRecord[50];
			objEquation.variable = new EquationVariableRecord[100];
			objEquation.style = new EquationStyleRecord[250];
			objEquation.styleData = new EquationStyleDataRecord[50];
			objEquation.zoomFactor = 1;
			retVal = IEQAddPiles(objEquation, -1, 1, -1, 0);
			retVal = IEQRecalculate(objEquation, -1);
		}


		/// <summary>
		/// Maps a text position to the pile that owns the slot containing it.
		/// </summary>
		private int IEQFindPile(EquationRecord objEquation, int position)
		{
			EquationSlotRecord objSlot;
			int slotIndex = IEQFindSlot(objEquation, position);
            objSlot = objEquation.slot[slotIndex];
			return objSlot.parentPileIndex;
		}
		/// <summary>
		/// Slots are expected in ascending beginPosition order. The loop stops at the first slot
		/// whose successor begins after the position, and otherwise falls back to the last slot.
		/// With slots beginning at 0, 5 and 9, position 6 gives slot 1 and position 20 gives slot
		/// 2. With no slots the result is -1.
		/// </summary>
		private int IEQFindSlot(EquationRecord objEquation, int position)
		{
			EquationSlotRecord objSlot;
			int idx;

			idx = objEquation.numSlots - 1;
			for (int i = 0; i < objEquation.numSlots - 1; i++)
			{
                objSlot = objEquation.slot[(i + 1)]; 
				if (objSlot.beginPosition > position)
				{
					idx = i;
					break;
				}
			}
			return idx;
		}
		/// <summary>
		/// Moves forward to the first 0 or 13 byte, or to the end of the array, and returns that
		/// index, which is exclusive of the slot's content.
		/// </summary>
		private int IEQFindEndOfSlot(EquationRecord objEquation, int position)
		{
			byte[] equationText;

			equationText = objEquation.equationText;
			while (position < equationText.Length && equationText[position] != 0 && equationText[position] != 13)
			{
				position++;
			}
			return position;
		}

		/// <summary>
		/// Builds a LOGFONT for a style and size, turns it into gfont and stores it in glf. When
		/// info is given, it also fills in the font's metrics. A negative size selects a default
		/// size: -1 picks defaultSize[0] (11) and -2 picks defaultSize[1]. A negative styleIndex
		/// selects a default style in the same way, with -1 giving slot 0. Scaling multiplies the
		/// point size by zoomFactor.
		/// </summary>
		private void IEQSetFont(EquationRecord objEquation, int styleIndex, int size, EquationFontInfo info, bool doScaling)
		{
			EquationPrefRecord objEQPointer = objEquation.equationPrefs;
			EquationStyleDataRecord objStyleData;
			LOGFONT lf = new LOGFONT();
			int sizeOfSpace;
			int sizeOfM;
			int lineHeight = 0;
			int fontHeight = 0;
			int internalLeading = 0;
	            
			int iPixelWidth, iPixelHeight;
			float fPointSize = 1;
			//Get font height
			if (size <= -1)
			{
				size = objEQPointer.defaultSize[System.Math.Abs(size + 1)];
			}

			if (doScaling)
			{
				size *= objEquation.zoomFactor;
			}

			if (styleIndex <= -1)
				objStyleData = objEQPointer.defaultStyleData[-1 - styleIndex];
			else
				objStyleData = objEquation.styleData[styleIndex];

			iPixelHeight = IEQGetLogPixelsY(objEquation);
			// A negative lfHeight requests character height under the LOGFONT convention. Size 11
			// at 96 DPI gives 11 * 96 / 72 = 14.67, which rounds to 15, so lfHeight is -15.
			lf.lfHeight = -MulDiv(size, iPixelHeight, 72);
			lf.lfFaceSize = objStyleData.fontName;
			lf.lfPitchAndFamily = 0;
			lf.lfCharSet = (byte)objStyleData.charSet;
			lf.lfOutPrecision = 0X07;
			if (objStyleData.isBold)
				lf.lfWeight = FW_BOLD;
			else
				lf.lfWeight = FW_NORMAL;
			lf.lfItalic = Convert.ToByte(objStyleData.isItalic);
            try
            {
                gfont = System.Drawing.Font.FromLogFont(lf);
            }
            catch (Exception)
            {
                // If GDI+ rejects the LOGFONT, a regular-style font with the same face name is
                // made, with size measured in world units.
                gfont = new Font(lf.lfFaceSize, size, FontStyle.Regular, GraphicsUnit.World);
            }
            
		    glf = lf;
			if (info != null)
			{
				// The em height from the font family converts design units into pixels. The
				// leading is the cell height (ascent plus descent) minus the nominal pixel height.
				fPointSize = gfont.FontFamily.GetEmHeight(gfont.Style);

				float fPixelHeight = this.gfont.Size * objGraphics.DpiX / 72;

				float cellSize = fPixelHeight / fPointSize;
				float cellAscent = cellSize * gfont.FontFamily.GetCellAscent(gfont.Style);
				float cellDescent = cellSize * gfont.FontFamily.GetCellDescent(gfont.Style);
				float cellHeight = cellAscent + cellDescent;
				float shim = cellHeight - fPixelHeight;

				char chSpace = ' ';
                SizeF fSize = objGraphics.MeasureString(" ", gfont);
				sizeOfSpace = (int)Math.Ceiling(fSize.Width);

                fSize = objGraphics.MeasureString("M", gfont);
				sizeOfM = (int)Math.Ceiling(fSize.Width);

				int iWidth = 0, iHeight = 0;
				// The space width kept is the one from MeasureDisplayStringWidth, which measures
				// trailing spaces. Without that flag, a lone space would measure as zero wide.
				MeasureDisplayStringWidth(chSpace.ToString(), ref iWidth, ref iHeight);
				sizeOfSpace = iWidth;

				FontFamily ff = gfont.FontFamily;
				int ascentValue = ff.GetCellAscent(gfont.Style);               
				// Ascent and descent are scaled from the family's design units by gfont.Size over
				// the em height.
				int emAscent = (int)(gfont.Size * ascentValue / ff.GetEmHeight(gfont.Style));

				int desentValue = ff.GetCellDescent(gfont.Style);
				int emDescent = (int)(gfont.Size * desentValue / ff.GetEmHeight(gfont.Style));

				info.ascent = emAscent;
				info.descent = emDescent;
				info.leading = (int)shim;
				info.lineHeight = info.ascent + info.descent;
				info.spaceWidth = sizeOfSpace;
				info.emWidth = sizeOfM;
				info.avgCharWidth = sizeOfSpace * 2;

				// The line height measured for the sample string "[bM", plus 1, becomes
				// info.emHeight.
				IEQGetMetrics(objEquation, 3, "[bM", ref lineHeight, ref fontHeight, ref internalLeading, null, info, glf);
				info.emHeight = lineHeight + 1;

				fSize = objGraphics.MeasureString(".", gfont);
				info.periodWidth = (int)Math.Ceiling(fSize.Width);
				info.overhang = 0;
				info.charSlopeRise = 1;
				info.charSlopeRun = 0;
			}
			
		}

	    /// <summary>
	    /// Measures the layout bounds of the whole string with the shared objGraphics and gfont, so
	    /// both must already be set. The layout box is 1000 by 1000, and the bounds are truncated
	    /// to whole pixels.
	    /// </summary>
	    private void MeasureDisplayStringWidth(string text,ref int nWidth, ref int nHeight)
	    {
	        StringFormat format = new StringFormat();
	        RectangleF rect = new RectangleF(0, 0, 1000, 1000);
	        CharacterRange[] ranges = { new CharacterRange(0, text.Length) };
	        Region[] regions = new Region[1];

	        format.SetMeasurableCharacterRanges(ranges);
	        format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;

	        regions = objGraphics.MeasureCharacterRanges(text, gfont, rect, format);
	        rect = regions[0].GetBounds(objGraphics);
	       
            nWidth = (int)rect.Width;
            nHeight = (int)rect.Height;      

	        regions[0].Dispose();
	        format.Dispose();
	    }

		/// <summary>
		/// Treats the spacing preference as 1/1440-inch units and converts it to pixels at the
		/// fixed resolution, times the zoom. A negative whichMeasure uses 20. For example, 150 at
		/// zoom 1 gives 150 * 96 / 1440 = 10, and 20 gives 1.33, which becomes 1. The result is
		/// never below 1.
		/// </summary>
		private int IEQGetSpacingPoints(EquationRecord objEquation, int whichMeasure)
		{
			int amount, resolution;

			if (whichMeasure < 0)
				amount = 20;
			else
				amount = objEquation.equationPrefs.defaultSpacing[whichMeasure];

			resolution = IEQGetLogPixelsY(objEquation);
			amount = MulDiv(amount, objEquation.zoomFactor * resolution, 1440); 
			if (amount < 1)
				amount = 1;

			return amount;

		}

		/// <summary>
		/// Always returns 96, whatever the equation holds.
		/// </summary>
		private int IEQGetLogPixelsY(EquationRecord objEquation)
		{
			int logPixelsY;
			const int resolution = 96;
			logPixelsY = resolution;

			return logPixelsY;
		}

		/// <summary>
		/// Multiplies in int, divides in float and rounds with Convert.ToInt32, which rounds
		/// halfway values to the even integer. For example, 7 * 96 / 72 = 9.33 gives 9, 3 / 2 gives
		/// 2, and 5 / 2 also gives 2.
		/// </summary>
		private int MulDiv(int nNum, int nNumerator, int nDenominator)
		{           
            float returnVal = nNum * nNumerator;
            returnVal = returnVal / nDenominator;
            return Convert.ToInt32(returnVal);
		}
		

		/// <summary>
		/// Scales amount by a percentage from the spacing preferences, with a floor of 1. For
		/// example, amount 20 with measure 0 (150) gives 20 * 150 / 100 = 30.
		/// </summary>
		private int IEQGetSpacingPercentage(EquationRecord objEquation, int amount, int whichMeasure)
		{
			int spacingFactor, spacing;
			EquationPrefRecord objEquationPrefs;

			objEquationPrefs = objEquation.equationPrefs;
			spacingFactor = objEquationPrefs.defaultSpacing[whichMeasure];
			spacing = MulDiv(amount, spacingFactor, 100);
			if (spacing < 1)
			{
				spacing = 1;
			}

			return spacing;
		}

		/// <summary>
		/// Looks only at templates whose marker byte lies directly in this slot's text. Each
		/// template's piles are checked in order, and the first pile whose alignment equals
		/// alignmentType gives the template x plus pile x plus alignPosition. It returns -1 when no
		/// template or pile matches.
		/// </summary>
		private int GetSlotAlignment(EquationRecord objEquation, int slotIndex, int alignmentType)
		{
			EquationPileRecord objPile;
            EquationSlotRecord objSlot = objEquation.slot[slotIndex];
            
            EquationTemplateRecord objTemplate;
            int templateIndex;
            int i;
            
			int position = objSlot.beginPosition;
			int endPosition = IEQFindEndOfSlot(objEquation, position);
			for (i = position; i < endPosition; i++)
			{
				if (objEquation.equationText[i] == 1)
				{
					// Only a non-negative template index is used. Any other result moves the scan
					// on to the next byte.
					templateIndex = IEQFindTemplate(objEquation, i);
					if (templateIndex >= 0)
					{
						objTemplate = objEquation.templateList[templateIndex];
						for (int templatePileIdx = objTemplate.beginPileIndex;
							templatePileIdx <= objTemplate.endPileIndex;
							templatePileIdx++)
						{
							objPile = objEquation.pile[templatePileIdx];
							if (objPile.alignment == alignmentType)
							{
								return objTemplate.x + objPile.x + objPile.alignPosition;
							}
						}
					}
				}
			}

			return -1;
		}
    }
}
