/*
 * Reads a binary test file through a BinaryReader and walks its nested content without writing
 * anything back. The input has a fixed header read from the reader's current position, then
 * fixed-size question, narrative and matching-group records stored back to back, then
 * size-prefixed content blocks that are reached by absolute seeks to stored offsets. Load drives
 * the walk: a local seekPos tracks the next fixed record, and each content block goes to
 * ReadWPData, which passes the bytes through Encrypt, reads the block header and object table, and
 * sends each embedded object by type to the picture, field, hyperlink, equation or graph parser.
 * Equation text is walked recursively by ParseEquationText and ParseEquationPile, which name
 * templates through the id-to-name tables the constructor builds. CheckBlockSize is called before
 * the larger reads and allocations whose length comes from the file, and throws
 * InvalidDataException when a length is negative or exceeds what remains.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;

namespace garviNo.ExamViewContent
{
	/// <summary>
	/// Holds the parse state for one test. The fields keep the header values and the question,
	/// narrative and matching-group record read most recently, while decoded objects live in locals
	/// of the parse methods. The structs below name the file's records, but their declared field
	/// types do not set the byte layout; the reads, each with an explicit byte count, do.
	/// </summary>
	public class ExamViewTestV3 : ExamViewContentContainer
	{
		/// <summary>
		/// Question type codes, compared with the type field of each question record in Load. TF,
		/// MTF, MC, YN, NR, CO and MA each have their own tag layout there. Any other value,
		/// including MR, BI, SA, PR, ES, CA and OT, is read with the short-answer layout.
		/// </summary>
		private const int TF_TYPE = 0;
		private const int MTF_TYPE = 1;
		private const int MC_TYPE = 2;
		private const int MR_TYPE = 3;
		private const int BI_TYPE = 4;
		private const int YN_TYPE = 5;
		private const int NR_TYPE = 6;
		private const int CO_TYPE = 7;
		private const int MA_TYPE = 8; 
		private const int SA_TYPE = 9;
		private const int PR_TYPE = 10; 
		private const int ES_TYPE = 11;  
		private const int CA_TYPE = 12;
		private const int OT_TYPE = 13; // TYPE_OTHER;

		// object definitions
		private const int OBJTYPE_USER = 0;
		/// <summary>
		/// Object type codes, compared with each object record's objType in ReadWPData. EQUATION
		/// and EQUATION5 go to the same equation parser, and GRAPH and GRAPH5 to the same graph
		/// parser. USER, LABEL and any code without a case have their data block read, and nothing
		/// more is done with them.
		/// </summary>
		private const int OBJTYPE_PICTURE = 1;
		private const int OBJTYPE_FIELD = 2;
		private const int OBJTYPE_EQUATION = 3;
		private const int OBJTYPE_HYPERLINK = 4;
		private const int OBJTYPE_GRAPH = 5;
		private const int OBJTYPE_VARIABLE = 6;
		private const int OBJTYPE_LABEL = 7;
		private const int OBJTYPE_EQUATION5 = 8;
		private const int OBJTYPE_GRAPH5 = 9;
		private const int OBJTYPE_MAX = 10;

		// Template types for equations
		private const int EQ_TEMPLATE_FENCE = 0;
		/// <summary>
		/// Template IDs, taken from the low 16 bits of a template record's templateType in
		/// ParseEquationText. FENCE through ARROWS each select a subtype table. MATRIX reads its
		/// own extra record instead, and SETS and the SETS_ values get a null subtype table.
		/// </summary>
		private const int EQ_TEMPLATE_RADICAL = 1;
		private const int EQ_TEMPLATE_SUBSCRIPT = 2;
		private const int EQ_TEMPLATE_SUMMATION = 3;
		private const int EQ_TEMPLATE_INTEGRAL = 4;
		private const int EQ_TEMPLATE_LINES = 5;
		private const int EQ_TEMPLATE_ARROWS = 6;
		private const int EQ_TEMPLATE_SETS = 7;
		private const int EQ_TEMPLATE_MATRIX = 8;
		private const int EQ_TEMPLATE_SETS_PRODUCT = 101;
		private const int EQ_TEMPLATE_SETS_COPRODUCT = 102;
		private const int EQ_TEMPLATE_SETS_INTERSECTION = 103;
		private const int EQ_TEMPLATE_SETS_UNION = 104;

		// Fence Subtypes
		private const int EQ_FENCE_PARENTHESIS = 0;
		/// <summary>
		/// Subtype codes come from the high 16 bits of templateType. Each group of constants below
		/// belongs to one template ID and matches, entry for entry, a subtype table built in the
		/// constructor.
		/// </summary>
		private const int EQ_FENCE_BRACKETS = 1;
		private const int EQ_FENCE_BRACES = 2;
		private const int EQ_FENCE_ANGLE = 3;
		private const int EQ_FENCE_SINGLE_VERTICAL = 4;
		private const int EQ_FENCE_DOUBLE_VERTICAL = 5;
		private const int EQ_FENCE_FLOOR_BRACKETS = 6;
		private const int EQ_FENCE_CEILING_BRACKETS = 7;
		private const int EQ_FENCE_LEFT_BRACKETS = 8;
		private const int EQ_FENCE_RIGHT_BRACKETS = 9;
		private const int EQ_FENCE_OUT_BRACKETS = 10;
		private const int EQ_FENCE_BRACKET_PAREN = 11;
		private const int EQ_FENCE_PAREN_BRACKET = 12;
		private const int EQ_FENCE_TOP_PAREN = 13;
		private const int EQ_FENCE_BOTTOM_PAREN = 14;
		private const int EQ_FENCE_LEFT_PAREN = 15;
		private const int EQ_FENCE_RIGHT_PAREN = 16;
		private const int EQ_FENCE_LEFT_BRACKET = 17;
		private const int EQ_FENCE_RIGHT_BRACKET = 18;
		private const int EQ_FENCE_LEFT_BRACE = 19;
		private const int EQ_FENCE_RIGHT_BRACE = 20;
		private const int EQ_FENCE_LEFT_ANGLE = 21;
		private const int EQ_FENCE_RIGHT_ANGLE = 22;
		private const int EQ_FENCE_LEFT_SINGLE = 23;
		private const int EQ_FENCE_RIGHT_SINGLE = 24;
		private const int EQ_FENCE_LEFT_DOUBLE = 25;
		private const int EQ_FENCE_RIGHT_DOUBLE = 26;
		private const int EQ_FENCE_SINGLE_ANGLE = 27;
		private const int EQ_FENCE_ANGLE_SINGLE = 28;
		private const int EQ_FENCE_ANGLE_SINGLE_ANGLE = 29;
		private const int EQ_FENCE_ARC_OVER = 30;

		// Radical Subtypes
		private const int EQ_FRACTION_STACKED = 0;
		/// <summary>
		/// Fractions and radicals share one numbering under EQ_TEMPLATE_RADICAL, so
		/// _gRadicalSubType names both kinds.
		/// </summary>
		private const int EQ_FRACTION_SUB_STACKED = 1;
		private const int EQ_FRACTION_DIAGONAL = 2;
		private const int EQ_FRACTION_SUB_DIAGONAL = 3;
		private const int EQ_FRACTION_SLASHED = 4;
		private const int EQ_RADICAL_SQUARE_ROOT = 5;
		private const int EQ_RADICAL_NTH_ROOT = 6;
		private const int EQ_RADICAL_DIVISION = 7;
		private const int EQ_RADICAL_DIVISION_QUOTIENT = 8;

		// Summation Subtypes
		private const int EQ_SUMMATION_NO_LIMITS = 0;
		/// <summary>
		/// Subtype codes under EQ_TEMPLATE_SUMMATION, named by _gSummationSubType.
		/// </summary>
		private const int EQ_SUMMATION_UNDER_LIMIT = 1;
		private const int EQ_SUMMATION_UNDER_OVER_LIMIT = 2;
		private const int EQ_SUMMATION_SUB_LIMIT = 3;
		private const int EQ_SUMMATION_SUB_SUPER_LIMIT = 4;

		// Integral Subtypes
		private const int EQ_INTEGRAL_IND_NONE = 0;
		/// <summary>
		/// Subtype codes under EQ_TEMPLATE_INTEGRAL, named by _gIntegralSubType; for example, 3 is
		/// named underscript there.
		/// </summary>
		private const int EQ_INTEGRAL_DEF_OVER_UNDER = 1;
		private const int EQ_INTEGRAL_DEF_SUB_SUPER = 2;
		private const int EQ_INTEGRAL_UNDER = 3;
		private const int EQ_INTEGRAL_SUB = 4;
		private const int EQ_INTEGRAL_DOUBLE_NONE = 5;
		private const int EQ_INTEGRAL_DOUBLE_UNDER = 6;
		private const int EQ_INTEGRAL_DOUBLE_SUB = 7;
		private const int EQ_INTEGRAL_TRIPLE_NONE = 8;
		private const int EQ_INTEGRAL_TRIPLE_UNDER = 9;
		private const int EQ_INTEGRAL_TRIPLE_SUB = 10;
		private const int EQ_INTEGRAL_CONTOUR_NONE = 11;
		private const int EQ_INTEGRAL_CONTOUR_UNDER = 12;
		private const int EQ_INTEGRAL_CONTOUR_SUB = 13;
		private const int EQ_INTEGRAL_AREA_NONE = 14;
		private const int EQ_INTEGRAL_AREA_UNDER = 15;
		private const int EQ_INTEGRAL_AREA_SUB = 16;
		private const int EQ_INTEGRAL_VOLUME_NONE = 17;
		private const int EQ_INTEGRAL_VOLUME_UNDER = 18;
		private const int EQ_INTEGRAL_VOLUME_SUB = 19;

		// Line Subtypes
		private const int EQ_OVERBAR_SINGLE = 0;
		private const int EQ_OVERBAR_DOUBLE = 1;
		private const int EQ_UNDERBAR_SINGLE = 2;
		private const int EQ_UNDERBAR_DOUBLE = 3;

		// Arrow Subtypes
		private const int EQ_ARROW_UNDER_RIGHT = 0;
		private const int EQ_ARROW_UNDER_LEFT = 1;
		private const int EQ_ARROW_UNDER_BOTH = 2;
		private const int EQ_ARROW_OVER_RIGHT = 3;
		private const int EQ_ARROW_OVER_LEFT = 4;
		private const int EQ_ARROW_OVER_BOTH = 5;
		private const int EQ_SMALL_ARROW_RIGHT = 6;
		private const int EQ_SMALL_ARROW_BOTH = 7;

		// Spacing Commands
		private const int EQ_SPACING_LINE = 0;
		/// <summary>
		/// Indexes into an equation's default spacing list. EQ_SPACING_PRIME_HEIGHT, the last
		/// index, sizes that list in ParseEVEquationObject: 18 + 1 = 19 Int32 values, 76 bytes.
		/// </summary>
		private const int EQ_SPACING_MATRIX_ROW = 1;
		private const int EQ_SPACING_MATRIX_COL = 2;
		private const int EQ_SPACING_SUPERSCRIPT_HEIGHT = 3;
		private const int EQ_SPACING_SUBSCRIPT_DEPTH = 4;
		private const int EQ_SPACING_LIMIT_HEIGHT = 5;
		private const int EQ_SPACING_LIMIT_DEPTH = 6;
		private const int EQ_SPACING_LIMIT_LINE_SPACING = 7;
		private const int EQ_SPACING_NUMERATOR_HEIGHT = 8;
		private const int EQ_SPACING_DENOMINATOR_DEPTH = 9;
		private const int EQ_SPACING_FRACTION_OVERHANG = 10;
		private const int EQ_SPACING_FRACTION_THICKNESS = 11;
		private const int EQ_SPACING_SUBFRACT_THICKNESS = 12;
		private const int EQ_SPACING_FENCE_OVERHANG = 13;
		private const int EQ_SPACING_SPACING_ADJUSTMENT = 14;
		private const int EQ_SPACING_MINIMum_GAP = 15;
		private const int EQ_SPACING_RADICAL_GAP = 16;
		private const int EQ_SPACING_EMBELLISHMENT_GAP = 17;
		private const int EQ_SPACING_PRIME_HEIGHT = 18;

		// Equation Commands
		private const int EQ_CMD_NEW = 1;
		private const int EQ_CMD_DESTROY = 2;
		private const int EQ_CMD_RECALC = 3;
		private const int EQ_CMD_DRAW = 4;
		private const int EQ_CMD_INIT = 5;
		private const int EQ_CMD_LEFTARROW = 6;
		private const int EQ_CMD_RIGHTARROW = 7;
		private const int EQ_CMD_GETNUMPILES = 8;
		private const int EQ_CMD_GETPACKEDSIZE = 9;
		private const int EQ_CMD_PACK = 10;
		private const int EQ_CMD_UNPACK = 11;
		private const int EQ_CMD_GETBEHAVIOR = 12;
		private const int EQ_CMD_CANMOVELEFT = 13;

		// Space Commands
		private const int EQ_SPACE_LEFTFENCE = 0;
		private const int EQ_SPACE_RIGHTFENCE = 1;
		private const int EQ_SPACE_OPERATOR = 2;
		private const int EQ_SPACE_TEXT = 3;
		private const int EQ_SPACE_RELATIONAL = 4;
		private const int EQ_SPACE_FUNCTION = 5;
		private const int EQ_SPACE_PUNCTUATION = 6;
		private const int EQ_SPACE_FRACTION = 7;
		private const int EQ_SPACE_NUMBER = 8;
		private const int EQ_SPACE_SPACE = 9;

		// Slot types
		private const int EQ_SUPER_RIGHT = 0;
		/// <summary>
		/// Subtype codes under EQ_TEMPLATE_SUBSCRIPT, named by _gSubscriptSubType.
		/// </summary>
		private const int EQ_SUB_RIGHT = 1;
		private const int EQ_SUPER_SUB_RIGHT = 2;
		private const int EQ_SUPER_LEFT = 3;
		private const int EQ_SUB_LEFT = 4;
		private const int EQ_SUPER_SUB_LEFT = 5;
		private const int EQ_OVER = 6;
		private const int EQ_UNDER = 7;
		private const int EQ_OVER_UNDER = 8;
		private const int EQ_LARGE_SUPER = 9;
		private const int EQ_LARGE_SUB = 10;
		private const int EQ_LARGE_SUPER_SUB = 11;
		private const int EQ_LARGE_OVER = 12;
		private const int EQ_LARGE_UNDER = 13;
		private const int EQ_LARGE_OVER_UNDER = 14;
		// Equation character codes
		private const int EQ_CODE_END_OF_SLOT = 0;
		/// <summary>
		/// Byte values tested in the packed equation text. ParseEquationText gives END_OF_SLOT,
		/// TEMPLATE, STYLECHANGE, VARIABLE, SHAPE and CARRIAGE_RETURN their own handling. Any other
		/// byte, including the alignment, embellishment and space codes and the character codes
		/// from 32 up, moves the text on by one.
		/// </summary>
		private const int EQ_CODE_TEMPLATE = 1;
		private const int EQ_CODE_ALIGNMENT = 2;
		private const int EQ_CODE_EMBELLISHMENT = 3;
		private const int EQ_CODE_ZERO_SPACE = 4;
		private const int EQ_CODE_POINT_SPACE = 5;
		private const int EQ_CODE_THIN_SPACE = 6;
		private const int EQ_CODE_THICK_SPACE = 7;
		private const int EQ_CODE_EM_SPACE = 8;
		private const int EQ_CODE_STYLECHANGE = 9;
		private const int EQ_CODE_VARIABLE = 10;
		private const int EQ_CODE_SHAPE = 11;
		private const int EQ_CODE_CARRIAGE_RETURN = 13;
		private const int EQ_CODE_SPACE = 32;
		private const int EQ_CODE_EXCLAMATION = 33;
		private const int EQ_CODE_FORALL = 34;
		private const int EQ_CODE_POUNDSIGN = 35;
		private const int EQ_CODE_THEREEXISTS = 36;
		private const int EQ_CODE_DOLLAR = 36;
		private const int EQ_CODE_PERCENTAGE = 37;
		private const int EQ_CODE_AMPERSAND = 38;
		private const int EQ_CODE_SUCHTHAT = 39;
		private const int EQ_CODE_LEFTPAREN = 40;
		private const int EQ_CODE_RIGHTPAREN = 41;
		private const int EQ_CODE_ASTERISK = 42;
		private const int EQ_CODE_PLUS = 43;
		private const int EQ_CODE_MINUS = 45;
		private const int EQ_CODE_DECIMAL = 46;
		private const int EQ_CODE_SLASH = 47;
		private const int EQ_CODE_TRIPLEPRIME = 48;
		private const int EQ_CODE_HORZBRACECONNECTOR = 49;
		private const int EQ_CODE_LEFTUPPERHORZBRACE = 50;
		private const int EQ_CODE_MIDDLEUPPERHORZBRACE = 51;
		private const int EQ_CODE_RIGHTUPPERHORZBRACE = 52;
		private const int EQ_CODE_LEFTLOWERHORZBRACE = 53;
		private const int EQ_CODE_MIDDLELOWERHORZBRACE = 54;
		private const int EQ_CODE_RIGHTLOWERHORZBRACE = 55;

		// Alignment Types
		private const int EQ_ALIGN_LEFT = 0;
		/// <summary>
		/// Horizontal alignment codes 0 to 4 are named by _gAlignmentName, and vertical codes 5 to
		/// 7 by _gVAlignmentName.
		/// </summary>
		private const int EQ_ALIGN_CENTER = 1;
		private const int EQ_ALIGN_RIGHT = 2;
		private const int EQ_ALIGN_EQUALS = 3;
		private const int EQ_ALIGN_DECIMAL = 4;
		private const int EQ_ALIGN_TOP = 5;
		private const int EQ_ALIGN_BASELINE = 6;
		private const int EQ_ALIGN_BOTTOM = 7;

		// Equation Matrix border defines
		private const int EQ_MATRIX_LINE_NONE = 0;
		/// <summary>
		/// _gMatrixBorderName lists SINGLE through DOTTED. NONE has no entry, so looking up 0 there
		/// returns null.
		/// </summary>
		private const int EQ_MATRIX_LINE_SINGLE = 1;
		private const int EQ_MATRIX_LINE_DOUBLE = 2;
		private const int EQ_MATRIX_LINE_DASHED = 3;
		private const int EQ_MATRIX_LINE_DOTTED = 4;

		// Equation defines
		private const int EQ_STYLE_TEXT = -1;
		/// <summary>
		/// Style codes are negative. EQ_STYLE_TEXT has the same id, -1, as the closing entry of
		/// every lookup table, and _LookupNameFromID returns the first match, so -1 resolves to
		/// text in _gStyleName.
		/// </summary>
		private const int EQ_STYLE_FUNCTION = -2;
		private const int EQ_STYLE_VARIABLE = -3;
		private const int EQ_STYLE_LCGREEK = -4;
		private const int EQ_STYLE_UCGREEK = -5;
		private const int EQ_STYLE_SYMBOL = -6;
		private const int EQ_STYLE_MATRIX_VECTOR = -7;
		private const int EQ_STYLE_NUMBER = -8;
		private const int EQ_STYLE_PRIVATE = -9;
		private const int EQ_STYLE_GREEK = -10;
		private const int EQ_STYLE_MATH = -11;
		/// <summary>
		/// Size codes are zero or negative. EQ_SIZE_FULL also shares -1 with the closing entry and
		/// is listed before it in _gStyleSize, so -1 resolves to full there.
		/// </summary>
		private const int EQ_SIZE_DEFAULT = 0;
		private const int EQ_SIZE_FULL = -1;
		private const int EQ_SIZE_SUBSCRIPT = -2;
		private const int EQ_SIZE_SUBSUBSCRIPT = -3;
		private const int EQ_SIZE_SYMBOL = -4;
		private const int EQ_SIZE_SUBSYMBOL = -5;
		
		/// <summary>
		/// Embellishment codes start at 13. _gAccentName begins with STRIKE_THRU, so EQ_EMBELL_NONE
		/// has no name and a lookup of 13 returns null.
		/// </summary>
		private const int EQ_EMBELL_NONE = 13;
		private const int EQ_EMBELL_STRIKE_THRU = 14;
		private const int EQ_EMBELL_SLASH = 15;
		private const int EQ_EMBELL_PRIME = 16;
		private const int EQ_EMBELL_DOUBLE_PRIME = 17;
		private const int EQ_EMBELL_TRIPLE_PRIME = 18;
		private const int EQ_EMBELL_STAR = 19;
		private const int EQ_EMBELL_DOT = 20;
		private const int EQ_EMBELL_DOUBLE_DOT = 21;
		private const int EQ_EMBELL_TRIPLE_DOT = 22;
		private const int EQ_EMBELL_OVERBAR = 23;
		private const int EQ_EMBELL_HAT = 24;
		private const int EQ_EMBELL_TILDE = 25;
		private const int EQ_EMBELL_RIGHT_ARROW = 26;
		private const int EQ_EMBELL_LEFT_ARROW = 27;
		private const int EQ_EMBELL_BOTH_ARROW = 28;
		private const int EQ_EMBELL_RIGHT_HARPOON = 29;
		private const int EQ_EMBELL_LEFT_HARPOON = 30;
		/// <summary>
		/// Besides naming an embellishment, this constant's value, 31, is used in
		/// ParseEVGraphObject as the byte length of picture names, shape names and text strings.
		/// </summary>
		private const int EQ_EMBELL_FROWN = 31;
		private const int EQ_EMBELL_SMILE = 32;
		private const int EQ_EMBELL_BACK_PRIME = 33;
		private const int EQ_EMBELL_QUESTION_MARK = 34;

		// Graph equation constants
		private const int GRAPH_EQ_FUNCX = 0;
		private const int GRAPH_EQ_FUNCY = 1;
		private const int GRAPH_EQ_PARABOLA = 2;
		private const int GRAPH_EQ_CIRCLE = 3;
		private const int GRAPH_EQ_ELLIPSE = 4;
		private const int GRAPH_EQ_HYPERBOLA = 5;
		private const int GRAPH_EQ_POINT = 6;
		private const int GRAPH_EQ_SEGMENT = 7;
		private const int GRAPH_EQ_POLYNOMIAL = 8;
		private const int GRAPH_EQ_PARAMETRIC = 9;
		private const int GRAPH_EQ_NORMALCURVE = 10;
		private const int GRAPH_EQ_PICTURE = 11;
		private const int GRAPH_EQ_TEXT = 12;
		private const int GRAPH_EQ_COMPOUND = 13;
		private const int GRAPH_EQ_FUNCR = 14;
		private const int GRAPH_EQ_POINTTHETA = 15;
		private const int GRAPH_EQ_LINEPOINT = 16;
		private const int GRAPH_EQ_LINESEGMENT = 17;
		private const int GRAPH_EQ_RAY = 18;
		private const int GRAPH_EQ_LINE = 19;
		private const int GRAPH_EQ_BOXWHISKER = 20;
		private const int GRAPH_EQ_VECTOR = 21;
		private const int GRAPH_EQ_SHAPE = 22;
		private const int GRAPH_EQ_PIECHART = 23;

		/// <summary>
		/// Header of a WP content block as ReadWPData fills it. WPblockSize is the outer size
		/// prefix. The other fields are Int32 values read in declaration order from the start of
		/// the block, and wideChars is set when its value is positive.
		/// </summary>
		public struct WPPackedRecord
		{
			public long WPblockSize;
			public long dataVersion;
			public long textLength;
			public long numRulers;
			public long numRulerData;
			public long numStyles;
			public long numStyleData;
			public long numFontNames;
			public long numStyleSheets;
			public long numSections;
			public long numTables;
			public long numCells;
			public long numObjects;
			public bool wideChars;
			public int contentFlags;
		};

		/// <summary>
		/// Bitmap header with the field order of the Windows BITMAPINFOHEADER. The picture parsers
		/// read it as 40 bytes: biSize, width and height as 4 bytes each, planes and bit count as 2
		/// bytes each, then six 4-byte values.
		/// </summary>
		public struct PDIB
		{
			public ulong biSize;
			public long biWidth;
			public long biHeight;
			public ushort biPlanes;
			public ushort biBitCount;
			public ulong biCompression;
			public ulong biSizeImage;
			public long biXPelsPerMeter;
			public long biYPelsPerMeter;
			public ulong biClrUsed;
			public ulong biClrImportant;
		};

		/// <summary>
		/// ParseEVPictureObject fills formatType, formatFlags, idealWidth, idealHeight and dataSize
		/// from the first 16 bytes of a picture block, then fills pDIB from the bitmap header that
		/// follows.
		/// </summary>
		public struct WPPictureRecord
		{
			public Int16 formatType;
			public Int16 formatFlags;
			public int idealWidth;
			public int idealHeight;
			public long dataSize;
			public string altText;   // If dataSize is > 0, then read that much UTF-8 text into this array of chars
			public PDIB pDIB;        // Use this if this is size > 0
			public byte pMetaFile;
			public string pUnknown;  // Extra flavors of format that we might not understand
		};
            
		/// <summary>
		/// ReadWPData does not read ruler data into this struct. When computing section offsets it
		/// steps over each ruler data record as 168 bytes and over each WPRulerRecord as 12.
		/// </summary>
		public struct WPRulerDataRecord
		{
			public short left;
			public short right;
			public short first;
			public short just;
			public ulong rulerFlags;
			public WPBorderRecord borderInfo;
			public WPShadingRecord shadingInfo;
			public short spaceBefore;
			public short spaceAfter;
			public short spaceType;
			public short spaceValue;
			public short defaultTab;
			public short numTabs;
			public WPTabRecord[] tab;
		};
        
		public struct WPRulerRecord
		{
			public long beginPos;
			public long dataIndex;
			public ushort styleSheetID;
		};
        
		public struct WPBorderRecord
		{
			public ushort left;
			public ushort top;
			public ushort right;
			public ushort bottom;
			public ushort middle;
			public ushort gap;
		};
        
		public struct WPShadingRecord
		{
			public short patternType;
			public byte foreColor;
			public byte backColor;
		};
        
		public struct WPTabRecord
		{
			public short position;
			public char  verb;
			public char  leader;
		};
        
		public struct WPStyleDataRecord
		{
			public short pointSize;
			public ulong face;
			public long  fontNameIndex;
			public int  lfWeight;   // LOGFONT contents
			public char  lfPitchAndFamily;
			public char  lfCharSet;
			public char  lfOutPrecision;
			public char  lfQuality;
			public ulong textColor;
		};
        
		public struct WPStyleRecord
		{
			public long beginPos;
			public long dataIndex;
			public ushort styleSheetIndex;
		};
        
		public struct WPStyleSheetRecord
		{
			public ushort dataMask;
			public short parentIndex;
			public char[] sheetName;
			public short pointSize;
			public long face;
			public long fontNameIndex;
			public int lfWeight;   // LOGFONT contents
			public char lfPitchAndFamily;
			public char lfCharSet;
			public char lfOutPrecision;
			public char lfQuality;
			public ulong textColor;
		};
        
		/// <summary>
		/// Each edge is read from 4 bytes in ReadWPData, even though it is declared long.
		/// </summary>
		public struct RECT
		{
			public long left;
			public long top;
			public long right;
			public long bottom;               
		};

		/// <summary>
		/// ReadWPData reads each object record as 18 consecutive 4-byte values, 72 bytes in all, in
		/// the field order declared here. The frame and margin rectangles count as four values
		/// each.
		/// </summary>
		public struct WPObjectRecord
		{
			public long beginPos;
			public RECT frameRect;
			public RECT margins;
			public long flags;
			public Int32 objType;
			public Int32 baseLine;
			public Int32 minWidth;
			public Int32 minHeight;
			public Int32 maxWidth;
			public Int32 maxHeight;
			public long ObjectProc;
			/// <summary>
			/// Position of the object's data inside the decoded WP block. The data's Int32 size
			/// sits at objectData - 4, and the data follows it. A value of 4 or less means the
			/// object has no data block.
			/// </summary>
			public ulong objectData;
		}

		/// <summary>
		/// ReadWPData keeps one instance for a whole block. Before dispatching on the object type,
		/// it replaces oldBlock with each object's data.
		/// </summary>
		public struct WPOBJCONVERT 
		{
			public byte[] oldBlock;
			public long oldMaxSize;
			public byte[] newBlock;
			public long newMaxSize;
		}

		/// <summary>
		/// Read from a 404-byte hyperlink block: 81 bytes of display text and 301 bytes of URL
		/// text, then 2 bytes skipped, then displaycolor, addStyles, deleteStyles, newWindow and
		/// reserved as 4-byte values.
		/// </summary>
		public struct WPHyperLinkRecord
		{
			public string displayText;
			public string urlText;
			public ulong displaycolor;
			public ulong addStyles;
			public ulong deleteStyles;
			public int newWindow;
			public ulong reserved;
		}

		/// <summary>
		/// Read from a 46-byte field block: fieldID and justification as 2-byte values, a 41-byte
		/// name, then one more byte.
		/// </summary>
		public struct WPFieldRecord
		{
			public Int16 fieldID;
			public Int16 justification;
			public string fieldName;
		};
		
		/// <summary>
		/// Each of the graph's two axes takes 104 bytes as ParseEVGraphObject reads it. In order: 4
		/// bytes skipped, a 9-byte label, 7 bytes skipped, the 8-byte unitsPerTick, four Int32
		/// values, 56 bytes of font fields with their padding, and two 2-byte tick flags.
		/// </summary>
		public struct WPGraphAxisRecordW
		{
			public string label;
			public double unitsPerTick;
			public int ticksPerInch;
			public int ticksPerLabel;
			public int axisWidth;
			public int axisColor;
			public gFont fontInfo;
			public bool showTickMarks;
			public bool labelTickMarks;
		}

		/// <summary>
		/// ParseEVGraphObject reads these three Int32 values in the order backgroundColor,
		/// backgroundPattern, backgroundStyle, not in the order declared here.
		/// </summary>
		public struct WPGraphDisplayRecordW
		{
			public int backgroundStyle;
			public int backgroundPattern;
			public int backgroundColor;
		}

		/// <summary>
		/// Point layout shared by point, segment, polynomial and ray entries: x, y and labelText as
		/// 16-byte strings, three Int32 style values, then a gFont with its padding.
		/// </summary>
		public struct WPGraphEqPointRecordW
		{
			public string x;
			public string y;
			public string labelText;
			public int pointStyle;
			public int labelStyle;
			public int labelPosition;
			public gFont fontInfo;
		}

		/// <summary>
		/// f is read from a 51-byte field for the x, y and r function types. Parametric entries use
		/// two such fields, f then g.
		/// </summary>
		public struct WPGraphEqFunctionRecordW
		{
			public string f;
		}

		public struct WPGraphEqParabolaRecordW
		{
			public int type;
			public string a;
			public string h;
			public string k;
		}

		public struct WPGraphEqCircleRecordW
		{
			public int type;
			public string r;
			public string h;
			public string k;
		}

		public struct WPGraphEqEllipseRecordW
		{
			public int type;
			public string a;
			public string b;
			public string h;
			public string k;
		}

		public struct WPGraphEqHyperbolaRecordW
		{
			public int type;
			public string a;
			public string b;
			public string h;
			public string k;
		}

		/// <summary>
		/// ParseEVGraphObject gives every segment exactly two points, read back to back.
		/// </summary>
		public struct WPGraphEqSegmentRecordW
		{
			public WPGraphEqPointRecordW[] point;
		}

		/// <summary>
		/// Polynomial entries hold a type, three 16-byte strings and two points, read in that
		/// order.
		/// </summary>
		public struct WPGraphEqPolynomialRecordW
		{
			public int type;
			public string scaleFactor;
			public string verticalShift;
			public string slopeAtZero;
			public WPGraphEqPointRecordW[] point;
		}

		public struct WPGraphEqParametricRecordW
		{
			public string f;
			public string g;
		}
		public struct WPGraphEqNormalRecordW
		{
			public string mean;
			public string standardDeviation;
			public string shadeMin;
			public string shadeMax;
			public string scale;
			public bool shade;
		}

		/// <summary>
		/// pictureSize and pictureName come from the equation record. pDIB is read from just past
		/// the 1060-byte record, where the picture data begins.
		/// </summary>
		public struct WPGraphEqPictureRecordW
		{
			public PDIB pDIB;
			public long pictureSize;
			public string pictureName;
			public string xOffset;
			public string yOffset;
			public string width;
			public string height;
		}

		public struct WPGraphEqShapeRecordW
		{
			public string shapeName;
			public string xOffset;
			public string yOffset;
			public string width;
			public string height;
		}

		public struct WPGraphEqTextRecordW
		{
			public string text;
			public gFont fontInfo;
			public string centerX;
			public string centerY;
			public string rotation;
		}

		/// <summary>
		/// Each slice takes 64 bytes: three 16-byte strings and four 4-byte values.
		/// </summary>
		public struct WPGraphEqPieSliceRecordW
		{
			public string degree;
			public string label;
			public string explodeDistance;
			public int linePattern;
			public int lineColor;
			public int faceShade;
			public ulong faceColor;
		}

		/// <summary>
		/// A pie chart is read as seven 16-byte strings, direction, a gFont, then twelve slices.
		/// </summary>
		public struct WPGraphEqPieChartRecordW
		{
			public string xOffset;
			public string yOffset;
			public string width;
			public string height;
			public string startAngle;
			public string pieHeight;
			public string gap;
			public int direction;
			public gFont fontInfo;
			public WPGraphEqPieSliceRecordW[] slice;
		}

		/// <summary>
		/// Filled with 50 flags, one per 4-byte value. The count comes from the value of
		/// EQ_CODE_LEFTUPPERHORZBRACE.
		/// </summary>
		public struct WPGraphEqCompoundRecordW
		{
			public bool[] includeEquation;  // Ignoring Polynomial, Points, Segment
		}

		public struct WPGraphEqPointThetaRecordW
		{
			public string r;
			public string theta;
			public string labelText;
			public int pointStyle;
			public int labelStyle;
			public int labelPosition;
			public gFont fontInfo;
		}

		public struct WPGraphEqRayRecordW
		{
			public int type;
			public WPGraphEqPointRecordW endPoint;
		}

		public struct WPGraphEqBoxWhiskerRecordW
		{
			public string lowerExtreme;
			public string lowerQuartile;
			public string median;
			public string upperQuartile;
			public string upperExtreme;
			public int pointStyle;
		}

		public struct WPGraphEqVectorRecordW
		{
			public string startValue;
			public string endValue;
			public string labelText;
			public gFont fontInfo;
		}

		/// <summary>
		/// Font record layout as read in this file: 2-byte dataMask, 33-byte name, three single
		/// bytes, 4-byte textFace, 2 bytes of padding, 4-byte textMask, pointSize, 4-byte textColor
		/// and 2 more bytes of padding. With a 2-byte pointSize that comes to 56 bytes.
		/// </summary>
		public struct gFont
		{
			public ushort dataMask;
			public string fontName;
			public byte pitchAndFamily;
			public byte charSet;
			public byte outPrecision;
			public ulong textFace;
			public ulong textMask;
			public ushort pointSize;
			public ulong textColor;
		}

		/// <summary>
		/// Holds one member per graph equation kind. ParseEVGraphObject fills the member matching
		/// equationType; the others keep their default values.
		/// </summary>
		public struct WPGraphEqRecordW
		{           
			public WPGraphEqFunctionRecordW function;
			public WPGraphEqParabolaRecordW parabola;
			public WPGraphEqCircleRecordW circle;
			public WPGraphEqEllipseRecordW ellipse;
			public WPGraphEqHyperbolaRecordW hyperbola;
			public WPGraphEqPointRecordW point;
			public WPGraphEqSegmentRecordW segment;
			public WPGraphEqPolynomialRecordW polynomial;
			public WPGraphEqParametricRecordW parametric;
			public WPGraphEqNormalRecordW normal;
			public WPGraphEqPictureRecordW picture;
			public WPGraphEqShapeRecordW shape;
			public WPGraphEqTextRecordW text;
			public WPGraphEqPieChartRecordW piechart;
			public WPGraphEqCompoundRecordW compound;
			public WPGraphEqPointThetaRecordW pointTheta;
			public WPGraphEqRayRecordW ray;
			public WPGraphEqBoxWhiskerRecordW boxWhisker;
			public WPGraphEqVectorRecordW vector;
		}

		/// <summary>
		/// Common 80-byte head of each 1060-byte graph equation record: minDomain, maxDomain and
		/// condition as 16-byte strings, seven Int32 values, then drawEquation and drawArrows as
		/// 2-byte values. The type-specific data starts right after it.
		/// </summary>
		public struct WPGraphEquationRecordW
		{
			public string minDomain;
			public string maxDomain;
			public string condition;  // The "where" condition, if any.
			public Int32 equationType;
			public Int32 relation;
			public Int32 pattern;
			public Int32 color;
			public Int32 shade;
			public Int32 continuous;
			public Int32 drawingSpeed;
			public ushort drawEquation;
			public ushort drawArrows;
			public WPGraphEqRecordW info;
		}

		/// <summary>
		/// Graph header: centerX, centerY, minX and minY as 8-byte strings, then graphType,
		/// numEquations and flags as Int32 values. The two axis records follow it and are read into
		/// a separate array.
		/// </summary>
		public struct WPGraphPtrW
		{
			public string centerX;
			public string centerY;
			public string minX;
			public string minY;
			public string altText;
			public Int32 graphType;
			public Int32 numEquations;
			public Int32 flags;
			public WPGraphAxisRecordW[] axis;
			public WPGraphDisplayRecordW display;
		}

		// Equation packed file structures.
		public struct EquationPackedHeaderRecord
		{
			/// <summary>
			/// ParseEVEquationObject fills size through numVariables from bytes 4 to 31 of an
			/// equation block: six Int32 values, then alignment and numVariables as 2-byte values.
			/// The header ends where the equation text starts, at byte 32.
			/// </summary>
			public ulong dataVersion;
			public long size;
			public Int32 textLength;
			public Int32 numPiles;
			public Int32 numSlots;
			public int numTemplates;
			public int numStyles;
			public int alignment;
			public int numVariables;
			public int numShapes;
		} 

		/// <summary>
		/// Id-to-name pair for the lookup tables. _LookupNameFromID scans arrays of these from the
		/// start.
		/// </summary>
		public struct EqMapRecord
		{
			public int id;
			public string name;
			public EqMapRecord(int id, string name) {
				this.name = name;
				this.id = id;
			}
		}

		public struct EqMapPointer
		{
			public int id;
			public string name;
			public EqMapPointer(int id, string name) {
				this.name = name;
				this.id = id;
			}
		}

		/// <summary>
		/// The 16 bytes that follow a TEMPLATE code. templateType packs the template ID into its
		/// low 16 bits and the subtype into its high 16 bits. extraInfoSize counts further header
		/// bytes after these 16.
		/// </summary>
		public struct EquationPackedTemplateRecord
		{
			public int defaultSize;
			public int numPiles;
			public long templateType;
			public int extraInfoSize;
		}

		/// <summary>
		/// Extra record read for matrix templates: seven Int32 values, a 26-byte line style, 2
		/// skipped bytes and 26 Int32 line positions, 160 bytes in all.
		/// </summary>
		public struct EquationMatrixTemplateRecord
		{
			public int columnAlign;
			public int rowAlign;
			public int numColumns;
			public int numRows;
			public bool equalColumnWidths;
			public bool equalRowHeights;
			public long lineColor;
			public string lineStyle;
			public int[] linePosition;
		}

		/// <summary>
		/// The 12 bytes that follow a STYLECHANGE code: three Int32 values.
		/// </summary>
		public struct EquationPackedStyleRecord
		{
			public Int32 masterDataIndex;
			public Int32 overrideDataIndex;
			public Int32 size;
		}

		/// <summary>
		/// 16 bytes each: four Int32 values, the last two turned into flags by a positive test.
		/// Nine of these sit in an equation's preference block.
		/// </summary>
		public struct EqPackedStyleDataRecord
		{
			public Int32 nameOffset;
			public Int32 charSet;
			public bool isBold;
			public bool isItalic;
		}

		/// <summary>
		/// Preference block read from the end of an equation: 19 spacing values, 5 sizes, 9 style
		/// records, the zoom, and a 288-byte font-name area that the style records index into.
		/// </summary>
		public struct EqPackedPrefRecord
		{
			public int[] defaultSpacing;
			public int[] defaultSize;
			public EqPackedStyleDataRecord[] defaultStyleData;
			public int defaultZoom;
			public string fontName; // Note Unicode convert in the read function
		}

		/// <summary>
		/// Answer tags read in each question record. Every tag takes 16 bytes there. Load pads the
		/// shorter tags with ReadChars so that each branch ends at the same place, provided each
		/// padding character is one byte.
		/// </summary>
		public struct TrueFalseTag 
		{
			public int answer;
		}
		public struct ModifiedTrueFalseTag 
		{
			public long answerHeight;
			public int answer;
		}
		public struct MultipleChoiceTag 
		{
			public int answer;
			public int scramble;
			public int choices;
			public int columns;
		}
		public struct YesNoTag 
		{
			public int answer;
		}
		public struct NumericResponseTag 
		{
			public long answerHeight;
		}
		public struct CompletionTag 
		{
			public long answerHeight;
		}
		public struct MatchingTag 
		{
			public long groupID;
			public long groupBankID;
			public int answer;
		}
		public struct ShortAnswerTag 
		{
			public long answerHeight;
		}

		// Equation maps
		private EqMapRecord[] _gTemplateName;
		/// <summary>
		/// Lookup tables filled by the constructor. ParseEquationText resolves template names
		/// through _gTemplateName, and subtype names through the table its switch selects.
		/// </summary>
		private EqMapRecord[] _gStyleName;
		private EqMapRecord[] _gStyleSize;
		private EqMapRecord[] _gFenceSubType;
		private EqMapRecord[] _gRadicalSubType;
		private EqMapRecord[] _gSubscriptSubType;
		private EqMapRecord[] _gSummationSubType;
		private EqMapRecord[] _gIntegralSubType;
		private EqMapRecord[] _gLineSubType;
		private EqMapRecord[] _gArrowSubType;
		private EqMapRecord[] _gAccentName;
		private EqMapRecord[] _gSpaceName;
		private EqMapRecord[] _gAlignmentName;
		private EqMapRecord[] _gVAlignmentName;
		private EqMapRecord[] _gMatrixBorderName;
		private EqMapRecord[] _gPrefFontName;
		private EqMapRecord[] _gPrefSizeName;

		// Test data
		private string testName;
		/// <summary>
		/// Header values filled by Load in file order, starting at the reader's current position. A
		/// second Load overwrites them.
		/// </summary>
		private string testPassword;
		private bool showTestTitle;
		/// <summary>
		/// Presence flags for the trailing blocks. Load reads one block for each true entry:
		/// instructions first, then headers, then footers, each in index order.
		/// </summary>
		private bool[] hasWPInstruction;
		private bool[] showInstruction;
		private bool[] hasHeader;
		private bool[] hasFooter;
		private int testVersion;
		private uint maxQuestionID;
		private uint maxNarrativeID;
		private uint maxGroupID;
		/// <summary>
		/// Fifteen entries, each built from the first 2 of 4 bytes.
		/// </summary>
		private string[] stateNames;
		private bool[] leaveSpace;
		private bool[] show;
		private bool showRationale;
		private short extraVerticalSpace;
		private bool sectionPageBreak;
		private bool mcConservePaper;
		private bool numberContinuously;
		private bool showAnswerLines;
		private int answerStyle;
		private int numberStyle;
		private int numQuestions;
		private int numNarratives;
		private int numMatchingGroups;
		private int[] typeOrder;
		private int numBanks;
		/// <summary>
		/// These hold only the last bank entry read, because the bank loop writes the same two
		/// fields on each pass.
		/// </summary>
		private string bankName;
		private long bankID;

		// Question data
		private long questionID;
		/// <summary>
		/// Values of the question record read most recently; each pass of Load's question loop
		/// replaces them.
		/// </summary>
		private long QuesbankID;
		private int type;
		private long narrative;
		private long narrativeBankID;
		/// <summary>
		/// A stored offset points 8 bytes past the block's Int32 size, so the size is read at
		/// offset - 8. An offset of 8 or less means the block is absent.
		/// </summary>
		private long QuestionOffset;
		private long WpAnswerOffset;
		private long stringOffset;
		private int difficultyOffset;
		private int referenceOffset;
		private int topicOffset;
		private int textObjectiveOffset;
		/// <summary>
		/// Like difficultyOffset and the other string offsets, each entry is only tested for being
		/// positive. The strings are taken in sequence from the string block, not from these
		/// positions.
		/// </summary>
		private int[] stateObjectiveOffset;
		private int notesOffset;
		private int linkOffset;
		private int answerSpace;
		private int points;
		private byte excludeFromTest;
		/// <summary>
		/// Int32 character count of the question's string block, copied from the value read at
		/// stringOffset - 8.
		/// </summary>
		private long blockSize;
		private string stringData;
		private string difficultyString;
		private string refString;
		private string textObjectiveString;
		private string topicString;
		private string notesString;
		private string linkString;
		private string[] stateObjectiveString;

		// Narrative data
		private long narrativeID;
		/// <summary>
		/// Values of the narrative record read most recently.
		/// </summary>
		private string narrativeName;
		private long wpNarrativeOffset;

		// Matching group data
		private long matchingGroupID;
		/// <summary>
		/// Values of the matching-group record read most recently. choicesOffset follows the same
		/// minus-8 rule as the question offsets.
		/// </summary>
		private long matchingGbankID;
		private int numChoices;
		private int numColumns;
		private long choicesOffset;
		
		/// <summary>
		/// Builds the lookup tables once per instance, before Load runs. Each array pairs a code
		/// from the constants above with its name and ends with an entry of id -1 and an empty
		/// name. _LookupNameFromID walks the entries in order, so an id listed twice resolves to
		/// its first entry.
		/// </summary>
		internal ExamViewTestV3(ExamViewPlatformOrigin platformOrigin,int majorVersion, int minorVersion) : base(platformOrigin, majorVersion,minorVersion)
		{
			// Equation maps.
			_gTemplateName = new EqMapRecord[] {
				new EqMapRecord(EQ_TEMPLATE_FENCE, "fence"),
				new EqMapRecord(EQ_TEMPLATE_RADICAL, "radical"),
				new EqMapRecord(EQ_TEMPLATE_SUBSCRIPT, "subscript"),
				new EqMapRecord(EQ_TEMPLATE_SUMMATION, "summation"),
				new EqMapRecord(EQ_TEMPLATE_INTEGRAL, "integral"),
				new EqMapRecord(EQ_TEMPLATE_LINES, "lines"),
				new EqMapRecord(EQ_TEMPLATE_ARROWS, "arrows"),
				new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT, "product"),
				new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT, "coproduct"),
				new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION, "intersection"),
				new EqMapRecord(EQ_TEMPLATE_SETS_UNION, "union"),
				new EqMapRecord(-1, "")};

			// These codes are negative, and EQ_STYLE_TEXT is -1, the same id as the closing entry.
			// Because lookup returns the first match, -1 resolves to text.
			_gStyleName = new EqMapRecord[] {
				new EqMapRecord(EQ_STYLE_TEXT, "text"),
				new EqMapRecord(EQ_STYLE_FUNCTION, "function"),
				new EqMapRecord(EQ_STYLE_VARIABLE, "variable"),
				new EqMapRecord(EQ_STYLE_LCGREEK, "lcgreek"),
				new EqMapRecord(EQ_STYLE_UCGREEK, "ucgreek"),
				new EqMapRecord(EQ_STYLE_SYMBOL, "symbols"),
				new EqMapRecord(EQ_STYLE_MATRIX_VECTOR, "matrix-vector"),
				new EqMapRecord(EQ_STYLE_NUMBER, "number"),
				new EqMapRecord(EQ_STYLE_PRIVATE, "private"),
				new EqMapRecord(EQ_STYLE_GREEK, "greek"),
				new EqMapRecord(EQ_STYLE_MATH, "math"),
				new EqMapRecord(-1, "")};

			_gStyleSize = new EqMapRecord[] {
				new EqMapRecord(EQ_SIZE_DEFAULT, "default"),
				new EqMapRecord(EQ_SIZE_FULL, "full"),
				new EqMapRecord(EQ_SIZE_SUBSCRIPT, "subscript"),
				new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
				new EqMapRecord(EQ_SIZE_SYMBOL, "symbol"),
				new EqMapRecord(EQ_SIZE_SUBSYMBOL, "small-symbol"),
				new EqMapRecord(-1, "")};

			_gFenceSubType = new EqMapRecord[] { 
				new EqMapRecord(EQ_FENCE_PARENTHESIS, "parentheses"),
				new EqMapRecord(EQ_FENCE_BRACKETS, "brackets"),
				new EqMapRecord(EQ_FENCE_BRACES, "braces"),
				new EqMapRecord(EQ_FENCE_ANGLE, "angle-brackets"),
				new EqMapRecord(EQ_FENCE_SINGLE_VERTICAL, "vertical-bars"),
				new EqMapRecord(EQ_FENCE_DOUBLE_VERTICAL, "double-vertical-bars"),
				new EqMapRecord(EQ_FENCE_FLOOR_BRACKETS, "floor-brackets"),
				new EqMapRecord(EQ_FENCE_CEILING_BRACKETS, "ceiling-brackets"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACKETS, "left-brackets"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACKETS, "right-brackets"),
				new EqMapRecord(EQ_FENCE_OUT_BRACKETS, "right-left-brackets"),
				new EqMapRecord(EQ_FENCE_BRACKET_PAREN, "bracket-parenthesis"),
				new EqMapRecord(EQ_FENCE_PAREN_BRACKET, "parenthesis-bracket"),
				new EqMapRecord(EQ_FENCE_TOP_PAREN, "over-brace"),
				new EqMapRecord(EQ_FENCE_BOTTOM_PAREN, "under-brace"),
				new EqMapRecord(EQ_FENCE_LEFT_PAREN, "left-parenthesis"),
				new EqMapRecord(EQ_FENCE_RIGHT_PAREN, "right-parenthesis"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACKET, "left-bracket"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACKET, "right-bracket"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACE, "left-brace"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACE, "right-brace"),
				new EqMapRecord(EQ_FENCE_LEFT_ANGLE, "left-angle-bracket"),
				new EqMapRecord(EQ_FENCE_RIGHT_ANGLE, "right-angle-bracket"),
				new EqMapRecord(EQ_FENCE_LEFT_SINGLE, "left-vertical-bar"),
				new EqMapRecord(EQ_FENCE_RIGHT_SINGLE, "right-vertical-bar"),
				new EqMapRecord(EQ_FENCE_LEFT_DOUBLE, "left-double-vertical-bar"),
				new EqMapRecord(EQ_FENCE_RIGHT_DOUBLE, "right-double-vertical-bar"),
				new EqMapRecord(EQ_FENCE_SINGLE_ANGLE, "vertical-angle-bracket"),
				new EqMapRecord(EQ_FENCE_ANGLE_SINGLE, "angle-vertical-bracket"),
				new EqMapRecord(EQ_FENCE_ANGLE_SINGLE_ANGLE, "angle-vertical-angle-bracket"),
				new EqMapRecord(EQ_FENCE_ARC_OVER, "arc-over"),
				new EqMapRecord(-1, "")};

			_gRadicalSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_FRACTION_STACKED, "fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_STACKED, "small-fraction"),
				new EqMapRecord(EQ_FRACTION_DIAGONAL, "diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_DIAGONAL, "small-diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SLASHED, "slash-fraction"),
				new EqMapRecord(EQ_RADICAL_SQUARE_ROOT, "square-root"),
				new EqMapRecord(EQ_RADICAL_NTH_ROOT, "nth-root"),
				new EqMapRecord(EQ_RADICAL_DIVISION, "division"),
				new EqMapRecord(EQ_RADICAL_DIVISION_QUOTIENT, "division-quotient"),
				new EqMapRecord(-1, "")};

			_gSubscriptSubType = new EqMapRecord[] { 
				new EqMapRecord(EQ_SUPER_RIGHT, "superscript"),
				new EqMapRecord(EQ_SUB_RIGHT, "subscript"),
				new EqMapRecord(EQ_SUPER_SUB_RIGHT, "super-subscript"),
				new EqMapRecord(EQ_SUPER_LEFT, "left-superscript"),
				new EqMapRecord(EQ_SUB_LEFT, "left-subscript"),
				new EqMapRecord(EQ_SUPER_SUB_LEFT, "left-super-subscript"),
				new EqMapRecord(EQ_OVER, "overscript"),
				new EqMapRecord(EQ_UNDER, "underscript"),
				new EqMapRecord(EQ_OVER_UNDER, "over-underscript"),
				new EqMapRecord(EQ_LARGE_SUPER, "large-superscript"),
				new EqMapRecord(EQ_LARGE_SUB, "large-subscript"),
				new EqMapRecord(EQ_LARGE_SUPER_SUB, "large-super-subscript"),
				new EqMapRecord(EQ_LARGE_OVER, "large-overscript"),
				new EqMapRecord(EQ_LARGE_UNDER, "large-underscript"),
				new EqMapRecord(EQ_LARGE_OVER_UNDER, "large-over-underscript"),
				new EqMapRecord(-1, "")};

			_gSummationSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_SUMMATION_NO_LIMITS, "none"),
				new EqMapRecord(EQ_SUMMATION_UNDER_LIMIT, "underscript"),
				new EqMapRecord(EQ_SUMMATION_UNDER_OVER_LIMIT, "over-underscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_LIMIT, "subscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_SUPER_LIMIT, "super-subscript"),
				new EqMapRecord(-1, "")};

			_gIntegralSubType = new EqMapRecord[] { 
				new EqMapRecord(EQ_INTEGRAL_IND_NONE, "indefinite"),
				new EqMapRecord(EQ_INTEGRAL_DEF_OVER_UNDER, "over-underscript"),
				new EqMapRecord(EQ_INTEGRAL_DEF_SUB_SUPER, "super-subscript"),
				new EqMapRecord(EQ_INTEGRAL_UNDER, "underscript"),
				new EqMapRecord(EQ_INTEGRAL_SUB, "subscript"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_NONE, "double"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_UNDER, "double-underscript"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_SUB, "double-subscript"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_NONE, "triple"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_UNDER, "triple-underscript"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_SUB, "triple-subscript"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_NONE, "contour"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_UNDER, "contour-underscript"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_SUB, "contour-subscript"),
				new EqMapRecord(EQ_INTEGRAL_AREA_NONE, "area"),
				new EqMapRecord(EQ_INTEGRAL_AREA_UNDER, "area-underscript"),
				new EqMapRecord(EQ_INTEGRAL_AREA_SUB, "area-subscript"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_NONE, "volume"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_UNDER, "volume-underscript"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_SUB, "volume-subscript"),
				new EqMapRecord(-1, "")};

			_gLineSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_OVERBAR_SINGLE, "single"),
				new EqMapRecord(EQ_OVERBAR_DOUBLE, "double"),
				new EqMapRecord(EQ_UNDERBAR_SINGLE, "under-single"),
				new EqMapRecord(EQ_UNDERBAR_DOUBLE, "under-double"),
				new EqMapRecord(-1, "")};

			_gArrowSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_ARROW_UNDER_RIGHT, "under-right"),
				new EqMapRecord(EQ_ARROW_UNDER_LEFT, "under-left"),
				new EqMapRecord(EQ_ARROW_UNDER_BOTH, "under-both"),
				new EqMapRecord(EQ_ARROW_OVER_RIGHT, "over-right"),
				new EqMapRecord(EQ_ARROW_OVER_LEFT, "over-left"),
				new EqMapRecord(EQ_ARROW_OVER_BOTH, "over-both"),
				new EqMapRecord(EQ_SMALL_ARROW_RIGHT, "small-right" ),
				new EqMapRecord(EQ_SMALL_ARROW_BOTH, "small-both"),
				new EqMapRecord(-1, "")};

			// The list starts at STRIKE_THRU, 14. EQ_EMBELL_NONE, 13, has no entry here.
			_gAccentName = new EqMapRecord[] {
				new EqMapRecord(EQ_EMBELL_STRIKE_THRU, "strike-thru"),
				new EqMapRecord(EQ_EMBELL_SLASH, "slash"),
				new EqMapRecord(EQ_EMBELL_PRIME, "prime"),
				new EqMapRecord(EQ_EMBELL_DOUBLE_PRIME, "double-prime"),
				new EqMapRecord(EQ_EMBELL_TRIPLE_PRIME, "triple-prime"),
				new EqMapRecord(EQ_EMBELL_STAR, "star"),
				new EqMapRecord(EQ_EMBELL_DOT, "dot"),
				new EqMapRecord(EQ_EMBELL_DOUBLE_DOT, "double-dot"),
				new EqMapRecord(EQ_EMBELL_TRIPLE_DOT, "triple-dot"),
				new EqMapRecord(EQ_EMBELL_OVERBAR, "overbar"),
				new EqMapRecord(EQ_EMBELL_HAT, "hat"),
				new EqMapRecord(EQ_EMBELL_TILDE, "tilde"),
				new EqMapRecord(EQ_EMBELL_RIGHT_ARROW, "right-arrow"),
				new EqMapRecord(EQ_EMBELL_LEFT_ARROW, "left-arrow"),
				new EqMapRecord(EQ_EMBELL_BOTH_ARROW, "both-arrow"),
				new EqMapRecord(EQ_EMBELL_RIGHT_HARPOON, "right-harpoon"),
				new EqMapRecord(EQ_EMBELL_LEFT_HARPOON, "left-harpoon"),
				new EqMapRecord(EQ_EMBELL_FROWN, "frown"),
				new EqMapRecord(EQ_EMBELL_SMILE, "smile"),
				new EqMapRecord(EQ_EMBELL_BACK_PRIME, "back-prime"),
				new EqMapRecord(EQ_EMBELL_QUESTION_MARK, "question-mark"),
				new EqMapRecord(-1, "")};

			_gSpaceName = new EqMapRecord[] {
				new EqMapRecord(EQ_CODE_ZERO_SPACE, "zero"),
				new EqMapRecord(EQ_CODE_POINT_SPACE, "point"),
				new EqMapRecord(EQ_CODE_THIN_SPACE, "thin"),
				new EqMapRecord(EQ_CODE_THICK_SPACE, "thick"),
				new EqMapRecord(EQ_CODE_EM_SPACE, "em"),
				new EqMapRecord(-1, "")};

			_gAlignmentName = new EqMapRecord[] {
				new EqMapRecord(EQ_ALIGN_LEFT, "left"),
				new EqMapRecord(EQ_ALIGN_CENTER, "center"),
				new EqMapRecord(EQ_ALIGN_RIGHT, "right"),
				new EqMapRecord(EQ_ALIGN_EQUALS, "equals"),
				new EqMapRecord(EQ_ALIGN_DECIMAL, "decimal"),
				new EqMapRecord(-1, "")};

			_gVAlignmentName = new EqMapRecord[] {
				new EqMapRecord(EQ_ALIGN_TOP, "top"),
				new EqMapRecord(EQ_ALIGN_BASELINE, "baseline"),
				new EqMapRecord(EQ_ALIGN_BOTTOM, "bottom"),
				new EqMapRecord(-1, "")};

			// EQ_MATRIX_LINE_NONE has no entry, so only codes 1 to 4 resolve to a name.
			_gMatrixBorderName = new EqMapRecord[] {
				new EqMapRecord(EQ_MATRIX_LINE_SINGLE, "single"),
				new EqMapRecord(EQ_MATRIX_LINE_DOUBLE, "double"),
				new EqMapRecord(EQ_MATRIX_LINE_DASHED, "dashed"),
				new EqMapRecord(EQ_MATRIX_LINE_DOTTED, "dotted"),
				new EqMapRecord(-1, "")};

			// Preference font and size names are keyed by position from 0, not by the negative
			// style and size codes.
			_gPrefFontName = new EqMapRecord[] {
				new EqMapRecord(0, "text"),
				new EqMapRecord(1, "function"),
				new EqMapRecord(2, "variable"),
				new EqMapRecord(3, "greek-lc"),
				new EqMapRecord(4, "greek-uc"),
				new EqMapRecord(5, "symbol"),
				new EqMapRecord(6, "matrix-vector"),
				new EqMapRecord(7, "numeric"),
				new EqMapRecord(-1, "")};

			_gPrefSizeName = new EqMapRecord[] {
				new EqMapRecord(0, "full"),
				new EqMapRecord(1, "subscript"),
				new EqMapRecord(2, "small-subscript"),
				new EqMapRecord(3, "symbol"),
				new EqMapRecord(4, "small-symbol"),
				new EqMapRecord(-1, "")};

		} // End of Constructor

		/// <summary>
		/// Parses the whole file in one pass: fixed test header, per-question records, narratives,
		/// matching groups, then instruction, header and footer blocks. Any exception, including a
		/// failed CheckBlockSize, is caught below, written to the console and rethrown to the
		/// caller.
		/// </summary>
		internal override void Load(BinaryReader reader)
		{
			try
			{
				// Fixed-width text fields are read with ReadChars, so the padding NULs after the
				// text stay in testName and testPassword. ReadChars counts decoded characters,
				// which equals the byte count only while each character takes one byte in the
				// reader's encoding.
				testName = new string(reader.ReadChars(80));
				testPassword = new string(reader.ReadChars(21));
				// An Int32 flag becomes true only for a positive value, so a stored negative
				// number reads as false. The other flags in this header use the same test.
				showTestTitle = reader.ReadInt32() > 0 ? true : false;
				char[] notUsed = reader.ReadChars(3);  // because of 4 byte boundary
				// Twelve instruction flags, read in order. For each true entry, Load later reads
				// one instruction block from the run that follows the matching-group records.
				hasWPInstruction = new bool[12];
				for (int i = 0; i < 12; i++)  // (NUM_TYPES - 1)
				{
					hasWPInstruction[i] = reader.ReadInt32() > 0 ? true : false ;
				}
				showInstruction = new bool[13];
				for (int i = 0; i < 12; i++)  // (NUM_TYPES - 1)
				{
					showInstruction[i] = reader.ReadInt32() > 0 ? true : false;
				}
				// Three header flags, then two footer flags. Like the instruction flags, they
				// decide which trailing blocks are present, headers before footers.
				hasHeader = new bool[3];
				for (int i = 0; i < 3; i++)  // (MAX_CONTENT)
				{
					hasHeader[i] = reader.ReadInt32() > 0 ? true : false ;
				}
				hasFooter = new bool[2];
				for (int i = 0; i < 2; i++)  // (MAX_CONTENT)
				{
					hasFooter[i] = reader.ReadInt32() >0 ? true : false;
				}
				testVersion = reader.ReadInt32() ; // long is a 32 bit unsigned in Minezo
				Int16 numBytes = reader.ReadInt16();
				maxQuestionID = reader.ReadUInt32();
				maxNarrativeID = reader.ReadUInt32();
				maxGroupID = reader.ReadUInt32();
				stateNames = new string[15];  // MAX_STATES = 10 plus 5 CoreStandards (synonomous with state standards)
				long tempPos = reader.BaseStream.Position;
				// Each of the 15 state entries takes 4 bytes. The first two are converted with
				// ConvertByteArrayToString and appended to an empty string; the next two are read
				// past.
				for (int i = 0; i < 15; i++)
				{
					stateNames[i] = String.Empty;
					byte[] chars = reader.ReadBytes(2);
					stateNames[i] += ConvertByteArrayToString(chars);
					chars = reader.ReadBytes(2);
				}
				leaveSpace = new bool[12];  // (NUM_TYPES-1)
				for (int i = 0; i < 12; i++)  // (NUM_TYPES-1)
				{
					leaveSpace[i] = reader.ReadInt32() > 0 ? true : false;
				}
				show = new bool[7]; // MAX_SHOW
				for (int i = 0; i < 7; i++) // MAX_SHOW)
				{
					show[i] = reader.ReadInt32() >0 ? true : false;
				}
				showRationale = reader.ReadInt32() > 0 ? true : false;
				// These five settings are 16-bit values. The four after extraVerticalSpace become
				// flags by the same positive test.
				extraVerticalSpace = reader.ReadInt16();
				sectionPageBreak = reader.ReadInt16() > 0 ? true : false;
   
				mcConservePaper = reader.ReadInt16() > 0 ? true : false;

				numberContinuously = reader.ReadInt16() > 0 ? true : false;       
				showAnswerLines = reader.ReadInt16() > 0 ? true : false;

				// Five font records, each 56 bytes when each padding character is one byte: 2
				// bytes dataMask, 33 name, 3 single bytes, 4 textFace, 2 padding, 4 textMask, 2
				// pointSize, 4 textColor and 2 more bytes of padding.
				gFont[] fontInfo = new gFont[5];
				char[] dummy; //for padding
				for (int i = 0; i < 5; i++)
				{
					fontInfo[i].dataMask = reader.ReadUInt16();
					// The 33-character name keeps any NUL padding that follows the text.
					fontInfo[i].fontName = new string(reader.ReadChars(33)); // LF_FACESIZE
					fontInfo[i].pitchAndFamily = reader.ReadByte();
					fontInfo[i].charSet = reader.ReadByte();
					fontInfo[i].outPrecision = reader.ReadByte();
					fontInfo[i].textFace = reader.ReadUInt32();
					dummy = reader.ReadChars(2);
					fontInfo[i].textMask = reader.ReadUInt32();
					fontInfo[i].pointSize = reader.ReadUInt16();
					fontInfo[i].textColor = reader.ReadUInt32();
					dummy = reader.ReadChars(2);
				}

				answerStyle = reader.ReadInt32();
				numberStyle = reader.ReadInt32();
				// These three counts drive the record loops below. A count of zero or less makes
				// its loop run no times, and the next kind of record then starts at the same
				// seekPos.
				numQuestions = reader.ReadInt32();
				numNarratives = reader.ReadInt32();
				numMatchingGroups = reader.ReadInt32();
				typeOrder = new Int32[ 12 ]; // (NUM_TYPES - 1)
				for (int i = 0; i < 12; i++) // (NUM_TYPES - 1)
				{
					typeOrder[i] = reader.ReadInt32();
				}
				// Each bank entry is 80 characters of name plus an Int32 ID. The loop writes the
				// same two fields on every pass, so afterwards they hold the last bank's values.
				numBanks = reader.ReadInt32();
				
				for ( int i = 0; i < numBanks; i++ )
				{
					bankName = new string(reader.ReadChars(80));
					bankID = reader.ReadInt32();
				}

				// seekPos marks where the next fixed-size record begins. Question records come
				// first, then narratives, then matching groups, then the instruction, header and
				// footer blocks, all back to back after the bank list.
				long seekPos = reader.BaseStream.Position;
				
				
				InitEquationTemplates();
				
				// for each question
				for (int j = 0; j < numQuestions; j++)
				{
					// This seek is needed on every pass, because the string and WP blocks read for
					// the previous question leave the stream at their own offsets.
					reader.BaseStream.Seek(seekPos, SeekOrigin.Begin);
					// Seven Int32 values open each question record: the two IDs, the type, the
					// narrative and its bank ID, and the two WP block offsets.
					questionID = reader.ReadInt32();
					this.QuesbankID = reader.ReadInt32();
					type = reader.ReadInt32();
					narrative = reader.ReadInt32();
					narrativeBankID = reader.ReadInt32();
					this.QuestionOffset = reader.ReadInt32();
					this.WpAnswerOffset = reader.ReadInt32();
					// Each branch consumes 16 bytes of tag data, so the string offsets that follow
					// start at the same place for every type, given one-byte padding characters.
					switch (type)
					{
						case TF_TYPE:
							TrueFalseTag tf;
							tf.answer = reader.ReadInt32();
							dummy = reader.ReadChars(12);
							break;
						case MTF_TYPE:
							ModifiedTrueFalseTag mtf;
							mtf.answerHeight = reader.ReadInt32();
							mtf.answer = reader.ReadInt32();
							dummy = reader.ReadChars(8);
							break;
						case MC_TYPE:
							MultipleChoiceTag mc;
							mc.answer = reader.ReadInt32();
							mc.scramble = reader.ReadInt32();
							mc.choices = reader.ReadInt32();
							mc.columns = reader.ReadInt32();
							break;
						case YN_TYPE:
							YesNoTag yn;
							yn.answer = reader.ReadInt32();
							dummy = reader.ReadChars(12);
							break;
						case NR_TYPE:
							NumericResponseTag nr;
							nr.answerHeight = reader.ReadInt32();
							dummy = reader.ReadChars(12);
							break;
						case CO_TYPE:
							CompletionTag co;
							co.answerHeight = reader.ReadInt32();
							dummy = reader.ReadChars(12);
							break;
						case MA_TYPE:
							MatchingTag ma;
							ma.groupID = reader.ReadInt32();
							ma.groupBankID = reader.ReadInt32();
							ma.answer = reader.ReadInt32();
							dummy = reader.ReadChars(4);
							break;
						// Every type without its own case is read as a short-answer tag: one Int32
						// and 12 characters of padding.
						default:
							ShortAnswerTag sa;
							sa.answerHeight = reader.ReadInt32();
							dummy = reader.ReadChars(12);
							break;
					}
					// values that are strings
					this.stringOffset = reader.ReadInt32();
					// difficultyOffset through linkOffset, including the 15 state offsets, are
					// only tested for being positive below. Their values do not locate anything.
					this.difficultyOffset = reader.ReadInt32();
					this.referenceOffset = reader.ReadInt32();
					this.topicOffset = reader.ReadInt32();
					this.textObjectiveOffset = reader.ReadInt32();
					this.stateObjectiveOffset = new int[15]; // (MAX_STATES) plus 5 CoreStandards synonomous with state standards
					for (int i = 0; i < 15; i++)
					{
						this.stateObjectiveOffset[i] = reader.ReadInt32();
					}
					this.notesOffset = reader.ReadInt32();
					this.linkOffset = reader.ReadInt32();
					this.answerSpace = reader.ReadInt32();
					points = reader.ReadInt32();
					excludeFromTest = reader.ReadByte();

					// Moves on to the next question record by its fixed stride. The fields read
					// above cover 141 bytes when padding characters are one byte each. The
					// remaining bytes up to 144 are passed over because the next record is reached
					// by seeking, not by reading on.
					seekPos += 144;

					//read strings
					int itrReadString = 0;
					// An offset of 8 or less means the question has no string block. Otherwise the
					// block's Int32 length is at stringOffset - 8; for example, stringOffset 208
					// reads the length at 200.
					if (this.stringOffset - 8 > 0)
					{
						reader.BaseStream.Seek(this.stringOffset - 8, SeekOrigin.Begin);
						int tempBlockSize = reader.ReadInt32();
						blockSize = tempBlockSize;
						ushort temp = 0;
						if (tempBlockSize > 0)
						{
							// The check compares a character count with the remaining bytes; the
							// two agree when each character decodes from one byte. The test above
							// already keeps a zero or negative length from reaching it.
							CheckBlockSize(tempBlockSize, reader.BaseStream.Length - reader.BaseStream.Position);
							stringData = new string(reader.ReadChars(tempBlockSize));
							difficultyString = String.Empty;
							// Each present string is stored as a length character, then one
							// character that is stepped over, then the text. The cursor
							// itrReadString runs through the block in a set order: difficulty,
							// reference, text objective, 15 state objectives, topic, notes, link.
							// Example: with difficulty present and the block starting 3, x, 'a',
							// 'b', 'c', difficultyString becomes "abc" and the cursor ends at 5.
							if (this.difficultyOffset > 0)
							{
								// Convert.ToUInt16 of a char gives its code value, which is used
								// as the count. If the cursor is already past the end of
								// stringData, the indexer throws and the exception ends Load
								// through its catch.
								temp = Convert.ToUInt16(stringData[itrReadString]);
								itrReadString = itrReadString + 2;
								// itrReadString point to beginning of string
								while (temp != 0)
								{
									// The copy stops at the end of the block or at a NUL if either
									// comes before the count runs out. The cursor then stays on
									// that position, and the next present string takes its length
									// from there.
									if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
									{
										break;
									}
									difficultyString += stringData[itrReadString];
									itrReadString++;
									temp--;
								}
							}
							refString = String.Empty;
							// Reference text follows the difficulty entry when both are present.
							// An absent entry consumes no characters, so the next present one
							// starts where the cursor stands.
							if (this.referenceOffset > 0)
							{
								temp = Convert.ToUInt16(stringData[itrReadString]);
								itrReadString = itrReadString + 2;
								// itrReadString point to beginning of string
								while (temp != 0)
								{
									if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
									{
										break;
									}
									refString += stringData[itrReadString];
									itrReadString++;
									temp--;
								}
							}
							textObjectiveString = String.Empty;
							// The text objective comes third in the block even though
							// textObjectiveOffset was read after topicOffset. Only the order of
							// these checks decides which string is taken from where.
							if (this.textObjectiveOffset > 0)
							{
								temp = Convert.ToUInt16(stringData[itrReadString]);
								itrReadString = itrReadString + 2;
								// itrReadString point to beginning of string
								while (temp != 0)
								{
									if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
									{
										break;
									}
									textObjectiveString += stringData[itrReadString];
									itrReadString++;
									temp--;
								}
							}
							stateObjectiveString = new string[15];
							// State objectives are taken in index order 0 to 14. Only entries
							// whose offset is positive move the cursor.
							for (int i = 0; i < 15; i++)
							{
								stateObjectiveString[i] = String.Empty;
								if (this.stateObjectiveOffset[i] > 0)
								{
									temp = Convert.ToUInt16(stringData[itrReadString]);
									itrReadString += 2;
									// itrReadString point to beginning of string
									while (temp != 0)
									{
										if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
										{
											break;
										}
										this.stateObjectiveString[i] += stringData[itrReadString];
										itrReadString++;
										temp--;
									}
								}
							}
							topicString = String.Empty;
							// The topic entry comes after all 15 state objectives in the block.
							if (this.topicOffset > 0)
							{
								temp = Convert.ToUInt16(stringData[itrReadString]);
								itrReadString = itrReadString + 2;
								// itrReadString point to beginning of string
								while (temp != 0)  
								{
									if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
									{
										break;
									}
									topicString += stringData[itrReadString];
									itrReadString++;
									temp--;
								}
							}
							notesString = String.Empty;
							// Notes follow the topic when both are present, using the same
							// length-prefixed layout.
							if (this.notesOffset > 0)
							{
								temp = Convert.ToUInt16(stringData[itrReadString]);
								itrReadString = itrReadString + 2;
								// itrReadString point to beginning of string
								while (temp != 0)
								{
									if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
									{
										break;
									}
									notesString += stringData[itrReadString];
									itrReadString++;
									temp--;
								}
							}
							linkString = String.Empty;
							// Link text is the last entry taken. Characters after it in stringData
							// are not examined.
							if (this.linkOffset > 0)
							{
								temp = Convert.ToUInt16(stringData[itrReadString]);
								itrReadString = itrReadString + 2;
								// itrReadString point to beginning of string
								while (temp != 0)
								{
									if (itrReadString >= tempBlockSize || (stringData[itrReadString] == 0x00))
									{
										break;
									}
									linkString += stringData[itrReadString];
									itrReadString++;
									temp--;
								}
							}
						}
					}

					// Read queston structures
					if (this.QuestionOffset - 8 > 0)
					{
						// The question body block's Int32 size sits at QuestionOffset - 8.
						// ReadWPData reads from the current position, so this seek must come
						// first.
						reader.BaseStream.Seek(this.QuestionOffset - 8, SeekOrigin.Begin);
						ReadWPData(reader);
					}

					if (this.WpAnswerOffset - 8 > 0)
					{
						// The answer block uses the same layout and the same offset rule. When
						// either offset is 8 or less, that block is passed over.
						reader.BaseStream.Seek(this.WpAnswerOffset - 8, SeekOrigin.Begin);
						ReadWPData(reader);
					}
				} //End Question Structure.

				//read strcutre for each narrative
				for (int i = 0; i < numNarratives; i++)
				{
					// Narrative records follow the last question record, 40 bytes each: two Int32
					// IDs, a 26-character name, 2 characters of padding and an Int32 block offset.
					reader.BaseStream.Seek(seekPos, SeekOrigin.Begin);
					narrativeID = reader.ReadInt32();
					narrativeBankID = reader.ReadInt32();
					narrativeName = new string(reader.ReadChars(26));
					dummy = reader.ReadChars(2);
					this.wpNarrativeOffset = reader.ReadInt32();

					// 32 + 4 + 4 = 40, the bytes just read. seekPos lands on the next narrative
					// record or, after the last one, on the first matching-group record.
					seekPos += 32 + 4 + 4;
					// The narrative text block is located at wpNarrativeOffset - 8 and parsed the
					// same way as the question blocks.
					reader.BaseStream.Seek(this.wpNarrativeOffset - 8, SeekOrigin.Begin);
					ReadWPData(reader);
				} //End Narrative Structure.

				//read strcutre for each matching group
				for (int i = 0; i < numMatchingGroups; i++)
				{
					// Matching-group records follow the narratives, 20 bytes each: five Int32
					// values.
					reader.BaseStream.Seek(seekPos, SeekOrigin.Begin);
					matchingGroupID = reader.ReadInt32();
					matchingGbankID = reader.ReadInt32();
					numChoices = reader.ReadInt32();
					numColumns = reader.ReadInt32();
					choicesOffset = reader.ReadInt32();

					// 8 + 4 + 4 + 4 = 20 bytes, exactly the five values just read.
					seekPos += 8 + 4 + 4 +4;
					// The group's choices are a WP block whose size sits at choicesOffset - 8.
					reader.BaseStream.Seek(choicesOffset - 8, SeekOrigin.Begin);
					ReadWPData(reader);
				} //End number of maching group structure.

				// Read instructions
				Int32 blkSize = 0;
				for (int i = 0; i < 12; i++ )
				{
					blkSize = 0;
					reader.BaseStream.Seek(seekPos, SeekOrigin.Begin);
					// A clear flag reads nothing and leaves seekPos where it is, so the next
					// present block is expected directly after the last one read.
					if (hasWPInstruction[i])
					{
						blkSize = reader.ReadInt32();
						// The cast to long happens before the subtraction. A blkSize of 0 to 3
						// gives a negative size, and the check throws InvalidDataException.
						CheckBlockSize((long)blkSize - 4, reader.BaseStream.Length - reader.BaseStream.Position);
						// seekPos is moved before the block's bytes are read, so the next pass
						// seeks to the following block whatever this read consumes.
						seekPos += blkSize;
						byte[] stringBlock = reader.ReadBytes(blkSize - 4);
						// The block is passed through Encrypt before it is converted, the same
						// step ReadWPData applies to its blocks.
						stringBlock = Encrypt(stringBlock);
						// Blocks shorter than 60 bytes, size field included, are not converted to
						// text.
						if (blkSize >= 60)
						{
							string stringData = ConvertByteArrayToString(stringBlock);
						}
					}
				}
				// Header blocks follow the instruction blocks and use the same size-prefixed
				// layout.
				for ( int i = 0; i < 3; i++ ) //MAX_CONTENT
				{
					blkSize = 0;
					reader.BaseStream.Seek(seekPos, SeekOrigin.Begin);
					if ( hasHeader[i] )
					{
						blkSize = reader.ReadInt32();
						CheckBlockSize((long)blkSize - 4, reader.BaseStream.Length - reader.BaseStream.Position);
						seekPos += blkSize;
						byte[] stringBlock = reader.ReadBytes(blkSize - 4);
						stringBlock = Encrypt(stringBlock);
						if (blkSize >= 60)
						{
							string stringData = ConvertByteArrayToString(stringBlock);
						}
					}
				}
				// Footer blocks come last, with the same layout.
				for ( int i = 0; i < 2; i++ ) //MAX_CONTENT
				{
					blkSize = 0;
					reader.BaseStream.Seek(seekPos, SeekOrigin.Begin);
					if ( hasFooter[i] )
					{
						blkSize = reader.ReadInt32();
						CheckBlockSize((long)blkSize - 4, reader.BaseStream.Length - reader.BaseStream.Position);
						seekPos += blkSize;
						byte[] stringBlock = reader.ReadBytes(blkSize - 4);
						stringBlock = Encrypt(stringBlock);
						if (blkSize >= 60)
						{
							string stringData = ConvertByteArrayToString(stringBlock);
						}
					}
				}
			}
			catch (Exception e)
			{
				// throw; rethrows the same exception object with its stack trace intact, so the
				// caller sees where the read failed and not this handler.
				Console.Out.WriteLine("Error reading tst " + e.ToString()); 
				throw;
			}
		}

		private void InitEquationTemplates()
		{
			EqMapRecord[] _gTemplateName = new EqMapRecord[] {
				new EqMapRecord(EQ_TEMPLATE_FENCE, "fence"),
				new EqMapRecord(EQ_TEMPLATE_RADICAL, "radical"),
				new EqMapRecord(EQ_TEMPLATE_SUBSCRIPT, "subscript"),
				new EqMapRecord(EQ_TEMPLATE_SUMMATION, "summation"),
				new EqMapRecord(EQ_TEMPLATE_INTEGRAL, "integral"),
				new EqMapRecord(EQ_TEMPLATE_LINES, "lines"),
				new EqMapRecord(EQ_TEMPLATE_ARROWS, "arrows"),
				new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT, "product"),
				new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT, "coproduct"),
				new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION, "intersection"),
				new EqMapRecord(EQ_TEMPLATE_SETS_UNION, "union"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gStyleName = new EqMapRecord[] {
				new EqMapRecord(EQ_STYLE_TEXT, "text"),
				new EqMapRecord(EQ_STYLE_FUNCTION, "function"),
				new EqMapRecord(EQ_STYLE_VARIABLE, "variable"),
				new EqMapRecord(EQ_STYLE_LCGREEK, "lcgreek"),
				new EqMapRecord(EQ_STYLE_UCGREEK, "ucgreek"),
				new EqMapRecord(EQ_STYLE_SYMBOL, "symbols"),
				new EqMapRecord(EQ_STYLE_MATRIX_VECTOR, "matrix-vector"),
				new EqMapRecord(EQ_STYLE_NUMBER, "number"),
				new EqMapRecord(EQ_STYLE_PRIVATE, "private"),
				new EqMapRecord(EQ_STYLE_GREEK, "greek"),
				new EqMapRecord(EQ_STYLE_MATH, "math"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gStyleSize = new EqMapRecord[] {
				new EqMapRecord(EQ_SIZE_DEFAULT, "default"),
				new EqMapRecord(EQ_SIZE_FULL, "full"),
				new EqMapRecord(EQ_SIZE_SUBSCRIPT, "subscript"),
				new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
				new EqMapRecord(EQ_SIZE_SYMBOL, "symbol"),
				new EqMapRecord(EQ_SIZE_SUBSYMBOL, "small-symbol"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gFenceSubType = new EqMapRecord[] { 
				new EqMapRecord(EQ_FENCE_PARENTHESIS, "parentheses"),
				new EqMapRecord(EQ_FENCE_BRACKETS, "brackets"),
				new EqMapRecord(EQ_FENCE_BRACES, "braces"),
				new EqMapRecord(EQ_FENCE_ANGLE, "angle-brackets"),
				new EqMapRecord(EQ_FENCE_SINGLE_VERTICAL, "vertical-bars"),
				new EqMapRecord(EQ_FENCE_DOUBLE_VERTICAL, "double-vertical-bars"),
				new EqMapRecord(EQ_FENCE_FLOOR_BRACKETS, "floor-brackets"),
				new EqMapRecord(EQ_FENCE_CEILING_BRACKETS, "ceiling-brackets"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACKETS, "left-brackets"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACKETS, "right-brackets"),
				new EqMapRecord(EQ_FENCE_OUT_BRACKETS, "right-left-brackets"),
				new EqMapRecord(EQ_FENCE_BRACKET_PAREN, "bracket-parenthesis"),
				new EqMapRecord(EQ_FENCE_PAREN_BRACKET, "parenthesis-bracket"),
				new EqMapRecord(EQ_FENCE_TOP_PAREN, "over-brace"),
				new EqMapRecord(EQ_FENCE_BOTTOM_PAREN, "under-brace"),
				new EqMapRecord(EQ_FENCE_LEFT_PAREN, "left-parenthesis"),
				new EqMapRecord(EQ_FENCE_RIGHT_PAREN, "right-parenthesis"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACKET, "left-bracket"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACKET, "right-bracket"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACE, "left-brace"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACE, "right-brace"),
				new EqMapRecord(EQ_FENCE_LEFT_ANGLE, "left-angle-bracket"),
				new EqMapRecord(EQ_FENCE_RIGHT_ANGLE, "right-angle-bracket"),
				new EqMapRecord(EQ_FENCE_LEFT_SINGLE, "left-vertical-bar"),
				new EqMapRecord(EQ_FENCE_RIGHT_SINGLE, "right-vertical-bar"),
				new EqMapRecord(EQ_FENCE_LEFT_DOUBLE, "left-double-vertical-bar"),
				new EqMapRecord(EQ_FENCE_RIGHT_DOUBLE, "right-double-vertical-bar"),
				new EqMapRecord(EQ_FENCE_SINGLE_ANGLE, "vertical-angle-bracket"),
				new EqMapRecord(EQ_FENCE_ANGLE_SINGLE, "angle-vertical-bracket"),
				new EqMapRecord(EQ_FENCE_ANGLE_SINGLE_ANGLE, "angle-vertical-angle-bracket"),
				new EqMapRecord(EQ_FENCE_ARC_OVER, "arc-over"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gRadicalSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_FRACTION_STACKED, "fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_STACKED, "small-fraction"),
				new EqMapRecord(EQ_FRACTION_DIAGONAL, "diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_DIAGONAL, "small-diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SLASHED, "slash-fraction"),
				new EqMapRecord(EQ_RADICAL_SQUARE_ROOT, "square-root"),
				new EqMapRecord(EQ_RADICAL_NTH_ROOT, "nth-root"),
				new EqMapRecord(EQ_RADICAL_DIVISION, "division"),
				new EqMapRecord(EQ_RADICAL_DIVISION_QUOTIENT, "division-quotient"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gSubscriptSubType = new EqMapRecord[] { 
				new EqMapRecord(EQ_SUPER_RIGHT, "superscript"),
				new EqMapRecord(EQ_SUB_RIGHT, "subscript"),
				new EqMapRecord(EQ_SUPER_SUB_RIGHT, "super-subscript"),
				new EqMapRecord(EQ_SUPER_LEFT, "left-superscript"),
				new EqMapRecord(EQ_SUB_LEFT, "left-subscript"),
				new EqMapRecord(EQ_SUPER_SUB_LEFT, "left-super-subscript"),
				new EqMapRecord(EQ_OVER, "overscript"),
				new EqMapRecord(EQ_UNDER, "underscript"),
				new EqMapRecord(EQ_OVER_UNDER, "over-underscript"),
				new EqMapRecord(EQ_LARGE_SUPER, "large-superscript"),
				new EqMapRecord(EQ_LARGE_SUB, "large-subscript"),
				new EqMapRecord(EQ_LARGE_SUPER_SUB, "large-super-subscript"),
				new EqMapRecord(EQ_LARGE_OVER, "large-overscript"),
				new EqMapRecord(EQ_LARGE_UNDER, "large-underscript"),
				new EqMapRecord(EQ_LARGE_OVER_UNDER, "large-over-underscript"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gSummationSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_SUMMATION_NO_LIMITS, "none"),
				new EqMapRecord(EQ_SUMMATION_UNDER_LIMIT, "underscript"),
				new EqMapRecord(EQ_SUMMATION_UNDER_OVER_LIMIT, "over-underscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_LIMIT, "subscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_SUPER_LIMIT, "super-subscript"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gIntegralSubType = new EqMapRecord[] { 
				new EqMapRecord(EQ_INTEGRAL_IND_NONE, "indefinite"),
				new EqMapRecord(EQ_INTEGRAL_DEF_OVER_UNDER, "over-underscript"),
				new EqMapRecord(EQ_INTEGRAL_DEF_SUB_SUPER, "super-subscript"),
				new EqMapRecord(EQ_INTEGRAL_UNDER, "underscript"),
				new EqMapRecord(EQ_INTEGRAL_SUB, "subscript"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_NONE, "double"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_UNDER, "double-underscript"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_SUB, "double-subscript"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_NONE, "triple"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_UNDER, "triple-underscript"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_SUB, "triple-subscript"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_NONE, "contour"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_UNDER, "contour-underscript"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_SUB, "contour-subscript"),
				new EqMapRecord(EQ_INTEGRAL_AREA_NONE, "area"),
				new EqMapRecord(EQ_INTEGRAL_AREA_UNDER, "area-underscript"),
				new EqMapRecord(EQ_INTEGRAL_AREA_SUB, "area-subscript"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_NONE, "volume"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_UNDER, "volume-underscript"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_SUB, "volume-subscript"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gLineSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_OVERBAR_SINGLE, "single"),
				new EqMapRecord(EQ_OVERBAR_DOUBLE, "double"),
				new EqMapRecord(EQ_UNDERBAR_SINGLE, "under-single"),
				new EqMapRecord(EQ_UNDERBAR_DOUBLE, "under-double"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gArrowSubType = new EqMapRecord[] {
				new EqMapRecord(EQ_ARROW_UNDER_RIGHT, "under-right"),
				new EqMapRecord(EQ_ARROW_UNDER_LEFT, "under-left"),
				new EqMapRecord(EQ_ARROW_UNDER_BOTH, "under-both"),
				new EqMapRecord(EQ_ARROW_OVER_RIGHT, "over-right"),
				new EqMapRecord(EQ_ARROW_OVER_LEFT, "over-left"),
				new EqMapRecord(EQ_ARROW_OVER_BOTH, "over-both"),
				new EqMapRecord(EQ_SMALL_ARROW_RIGHT, "small-right" ),
				new EqMapRecord(EQ_SMALL_ARROW_BOTH, "small-both"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gAccentName = new EqMapRecord[] {
				new EqMapRecord(EQ_EMBELL_STRIKE_THRU, "strike-thru"),
				new EqMapRecord(EQ_EMBELL_SLASH, "slash"),
				new EqMapRecord(EQ_EMBELL_PRIME, "prime"),
				new EqMapRecord(EQ_EMBELL_DOUBLE_PRIME, "double-prime"),
				new EqMapRecord(EQ_EMBELL_TRIPLE_PRIME, "triple-prime"),
				new EqMapRecord(EQ_EMBELL_STAR, "star"),
				new EqMapRecord(EQ_EMBELL_DOT, "dot"),
				new EqMapRecord(EQ_EMBELL_DOUBLE_DOT, "double-dot"),
				new EqMapRecord(EQ_EMBELL_TRIPLE_DOT, "triple-dot"),
				new EqMapRecord(EQ_EMBELL_OVERBAR, "overbar"),
				new EqMapRecord(EQ_EMBELL_HAT, "hat"),
				new EqMapRecord(EQ_EMBELL_TILDE, "tilde"),
				new EqMapRecord(EQ_EMBELL_RIGHT_ARROW, "right-arrow"),
				new EqMapRecord(EQ_EMBELL_LEFT_ARROW, "left-arrow"),
				new EqMapRecord(EQ_EMBELL_BOTH_ARROW, "both-arrow"),
				new EqMapRecord(EQ_EMBELL_RIGHT_HARPOON, "right-harpoon"),
				new EqMapRecord(EQ_EMBELL_LEFT_HARPOON, "left-harpoon"),
				new EqMapRecord(EQ_EMBELL_FROWN, "frown"),
				new EqMapRecord(EQ_EMBELL_SMILE, "smile"),
				new EqMapRecord(EQ_EMBELL_BACK_PRIME, "back-prime"),
				new EqMapRecord(EQ_EMBELL_QUESTION_MARK, "question-mark"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gSpaceName = new EqMapRecord[] {
				new EqMapRecord(EQ_CODE_ZERO_SPACE, "zero"),
				new EqMapRecord(EQ_CODE_POINT_SPACE, "point"),
				new EqMapRecord(EQ_CODE_THIN_SPACE, "thin"),
				new EqMapRecord(EQ_CODE_THICK_SPACE, "thick"),
				new EqMapRecord(EQ_CODE_EM_SPACE, "em"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gAlignmentName = new EqMapRecord[] {
				new EqMapRecord(EQ_ALIGN_LEFT, "left"),
				new EqMapRecord(EQ_ALIGN_CENTER, "center"),
				new EqMapRecord(EQ_ALIGN_RIGHT, "right"),
				new EqMapRecord(EQ_ALIGN_EQUALS, "equals"),
				new EqMapRecord(EQ_ALIGN_DECIMAL, "decimal"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gVAlignmentName = new EqMapRecord[] {
				new EqMapRecord(EQ_ALIGN_TOP, "top"),
				new EqMapRecord(EQ_ALIGN_BASELINE, "baseline"),
				new EqMapRecord(EQ_ALIGN_BOTTOM, "bottom"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gMatrixBorderName = new EqMapRecord[] {
				new EqMapRecord(EQ_MATRIX_LINE_SINGLE, "single"),
				new EqMapRecord(EQ_MATRIX_LINE_DOUBLE, "double"),
				new EqMapRecord(EQ_MATRIX_LINE_DASHED, "dashed"),
				new EqMapRecord(EQ_MATRIX_LINE_DOTTED, "dotted"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gPrefFontName = new EqMapRecord[] {
				new EqMapRecord(0, "text"),
				new EqMapRecord(1, "function"),
				new EqMapRecord(2, "variable"),
				new EqMapRecord(3, "greek-lc"),
				new EqMapRecord(4, "greek-uc"),
				new EqMapRecord(5, "symbol"),
				new EqMapRecord(6, "matrix-vector"),
				new EqMapRecord(7, "numeric"),
				new EqMapRecord(-1, "")};

			EqMapRecord[] _gPrefSizeName = new EqMapRecord[] {
				new EqMapRecord(0, "full"),
				new EqMapRecord(1, "subscript"),
				new EqMapRecord(2, "small-subscript"),
				new EqMapRecord(3, "symbol"),
				new EqMapRecord(4, "small-symbol"),
				new EqMapRecord(-1, "")};
		}

		/// <summary>
		/// Reads one WP content block from the reader's current position: an Int32 size that counts
		/// itself, then size - 4 bytes that are passed through Encrypt and parsed in memory. The
		/// reader ends just past the block, and every position after that refers to the decoded
		/// bytes.
		/// </summary>
		private void ReadWPData(BinaryReader reader)
		{
			byte[] temp = new byte[4];
			// The Int32 size counts its own 4 bytes, so readSize - 4 bytes follow. The check
			// rejects a size under 4, or one that would reach past the end of the stream, before
			// any allocation.
			long readSize = reader.ReadInt32();
			CheckBlockSize(readSize - 4, reader.BaseStream.Length - reader.BaseStream.Position);
			byte[] stringBlock = reader.ReadBytes((int)(readSize - 4));
			// The block goes through Encrypt before any field is parsed, and every position used
			// below refers to the bytes it returns.
			stringBlock = Encrypt(stringBlock);
			// Position 0 of msRead is the byte right after the size field.
			MemoryStream msRead = new MemoryStream(stringBlock);
			int position = 0;
			// WPblockSize keeps the outer size, including the 4 bytes of the size field itself.
			WPPackedRecord dataBorder;
			dataBorder.WPblockSize = readSize;
			
			// Fourteen Int32 values, 56 bytes, fill the header in field order.
			msRead.Read(temp, 0, 4);
			dataBorder.dataVersion = BitConverter.ToInt32(temp, 0);
            
			msRead.Read(temp, 0, 4);
			dataBorder.textLength = BitConverter.ToInt32(temp, 0);
            
			msRead.Read(temp, 0, 4);
			dataBorder.numRulers = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numRulerData = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numStyles = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numStyleData = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numFontNames = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numStyleSheets = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numSections = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numTables = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numCells = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			dataBorder.numObjects = BitConverter.ToInt32(temp, 0);
			msRead.Read(temp, 0, 4);
			// wideChars is true only for a positive value.
			dataBorder.wideChars = BitConverter.ToInt32(temp, 0) > 0 ? true : false;
			msRead.Read(temp, 0, 4);
			dataBorder.contentFlags = BitConverter.ToInt32(temp, 0);
            
			// The seekPosN values count from the size field. Its 4 bytes plus the 56 header bytes
			// make 60, so each seekPosN - 4 is a position in stringBlock. Each later value adds
			// the previous section's record count times a set record size; with textLength 100 and
			// numRulers 2, seekPos2 is 161 and seekPos3 is 185.
			long seekPos1 = 4 * 15;
			// The text section takes textLength plus one byte.
			long seekPos2 = seekPos1 + (dataBorder.textLength + 1);
			long seekPos3 = seekPos2 + dataBorder.numRulers * 12; //sizeof(WPRulerRecord)
			long seekPos4 = seekPos3 + dataBorder.numRulerData * 168; //sizeof(WPRulerDataRecord) -4
			long seekPos5 = seekPos4 + dataBorder.numStyles * 12; // sizeof(WPStyleRecord)
			long seekPos6 = seekPos5 + dataBorder.numStyleData * 24; //sizeof(WPStyleDataRecord)
			long seekPos7 = seekPos6 + dataBorder.numFontNames * 33; //sizeof(WPFontNameRecord)
			long seekPos8 = seekPos7 + dataBorder.numStyleSheets * 60; //sizeof(WPStyleSheetRecord) - 4

			long seekPos9 = seekPos8 + dataBorder.numSections * 144; //sizeof(WPSectionRecord) - 4
			long seekPos10 = seekPos9 + dataBorder.numTables * 20; //sizeof(WPTableRecord)
			long seekPos11 = seekPos10 + dataBorder.numCells * 52; //sizeof(WPCellRecord) - 4
			// seekPos12 marks the end of the object table, which starts at seekPos11.
			long seekPos12 = seekPos11 + dataBorder.numObjects * 72; //sizeof(WPObjectRecord) - 8 + 4

			// We have got the seek position of object pointers.
			msRead.Seek((seekPos1 - 4), SeekOrigin.Begin);

			// Fort text
			byte[] textBlock = new byte[1000];
			// Reads up to 1000 bytes from the start of the text, independent of textLength.
			// MemoryStream.Read copies fewer bytes when the block ends sooner, and the rest of
			// textBlock stays zero.
			msRead.Read(textBlock, 0, 1000);
			string textData = ConvertByteArrayToString(textBlock);

			// Bounds numObjects * 72 by the block length before the Objects array is allocated, so
			// an oversized or negative count throws InvalidDataException.
			CheckBlockSize(dataBorder.numObjects * 72, stringBlock.Length);
			WPObjectRecord[] Objects = new WPObjectRecord[dataBorder.numObjects];

			// Read ID pointers for object. These are pointers to object data.
			msRead.Seek((seekPos11 - 4), SeekOrigin.Begin);
			
			// Holds the text of VARIABLE objects by object index; entries for other types stay
			// null.
			string[] userObject = new string[dataBorder.numObjects];
			WPOBJCONVERT convertData = new WPOBJCONVERT();
			// Object records are read from the table in sequence. Each pass undoes its jump to the
			// object's data before the next record is read.
			for (int i = 0; i < dataBorder.numObjects; i++)
			{
				msRead.Read(temp, 0, 4);
				Objects[i].beginPos = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].frameRect.left = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].frameRect.top = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].frameRect.right = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].frameRect.bottom = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].margins.left = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].margins.top = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].margins.right = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].margins.bottom = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].flags = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].objType = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].baseLine = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].minWidth  = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].minHeight = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].maxWidth = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].maxHeight = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].ObjectProc = BitConverter.ToInt32(temp, 0);

				msRead.Read(temp, 0, 4);
				Objects[i].objectData = BitConverter.ToUInt32(temp, 0);

				// Saves the position of the next object record before jumping to this object's
				// data.
				position = (int)msRead.Position;

				if ( Objects[i].objectData > 4)
				{
					// The data's Int32 size sits at objectData - 4. With objectData 500, the size
					// is read at 496 and the data from 500.
					msRead.Seek((long)Objects[i].objectData - 4, SeekOrigin.Begin);
					msRead.Read(temp, 0, 4);
					long blockSize = BitConverter.ToInt32(temp, 0);
					// The size is checked against the bytes left in the decoded block before
					// oldBlock is allocated.
					CheckBlockSize(blockSize, msRead.Length - msRead.Position);
					convertData.oldBlock = new byte[blockSize];
					msRead.Read(convertData.oldBlock, 0, (int)blockSize);

					switch (Objects[i].objType)
					{
						case OBJTYPE_PICTURE:
							ParseEVPictureObject(convertData.oldBlock);
							break;
						case OBJTYPE_FIELD:
							ParseEVFieldObject(convertData.oldBlock);
							break;
						case OBJTYPE_HYPERLINK:
							ParseEVHyperlinkObject(convertData.oldBlock);
							break;
						case OBJTYPE_VARIABLE:
							// VARIABLE objects are converted to text and kept in userObject under
							// their object index.
							userObject[i] = ConvertByteArrayToString(convertData.oldBlock);	
							break;
						case OBJTYPE_EQUATION:
						case OBJTYPE_EQUATION5:
							ParseEVEquationObject(convertData.oldBlock);
							break;
						case OBJTYPE_GRAPH:
						case OBJTYPE_GRAPH5:
							ParseEVGraphObject(convertData.oldBlock);
							break;
					} // End Switch
				}
				// Returns to the saved position so the next pass reads the following object
				// record.
				msRead.Seek(position, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Decodes one picture object block: a 16-byte header, alternate text when bit 0 of
		/// formatFlags is set, a 40-byte bitmap header, 3 further bytes, then biSizeImage bytes of
		/// pixel data.
		/// </summary>
		private void ParseEVPictureObject(byte[] EVPictureBlock)
		{
			// Start of the bitmap header when no alternate text is present. In that case the bytes
			// from 12 to 15 are read both as dataSize and as biSize.
			int offset = 12;
			long pictureSize = 0;
			byte[] temp;
			string altText;

			MemoryStream msEVPicture = new MemoryStream(EVPictureBlock);
			WPPictureRecord picInfo = new WPPictureRecord();
			temp = new byte[2];
			msEVPicture.Read(temp, 0, 2);
			picInfo.formatType = BitConverter.ToInt16(temp, 0);

			temp = new byte[2];
			msEVPicture.Read(temp, 0, 2);
			picInfo.formatFlags = BitConverter.ToInt16(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.idealWidth = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.idealHeight = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.dataSize = BitConverter.ToInt32(temp, 0);

			// Bit 0 of formatFlags marks alternate text, and dataSize is its length.
			if((picInfo.formatFlags & 0x0001) > 0)
			{
				pictureSize = picInfo.dataSize;
			    // The alternate text starts right after the 16-byte header.
			    msEVPicture.Seek(16, SeekOrigin.Begin);
				CheckBlockSize(pictureSize, msEVPicture.Length - msEVPicture.Position);
				temp = new byte[pictureSize];
				msEVPicture.Read(temp, 0, (int)pictureSize);
				altText = ConvertByteArrayToString(temp);

				// offset becomes 16 + pictureSize. With dataSize 20, the text fills bytes 16 to 35
				// and the bitmap header starts at 36.
				offset += (int)pictureSize + 4;
			}

			msEVPicture.Seek(offset, SeekOrigin.Begin);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biSize = BitConverter.ToUInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biWidth = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biHeight = BitConverter.ToInt32(temp, 0);

			temp = new byte[2];
			msEVPicture.Read(temp, 0, 2);
			picInfo.pDIB.biPlanes = BitConverter.ToUInt16(temp, 0);

			temp = new byte[2];
			msEVPicture.Read(temp, 0, 2);
			picInfo.pDIB.biBitCount = BitConverter.ToUInt16(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biCompression = BitConverter.ToUInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biSizeImage = BitConverter.ToUInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biXPelsPerMeter = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biYPelsPerMeter = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biClrUsed = BitConverter.ToUInt32(temp, 0);

			temp = new byte[4];
			msEVPicture.Read(temp, 0, 4);
			picInfo.pDIB.biClrImportant = BitConverter.ToUInt32(temp, 0);

			// Multiple of 4 requirement
			msEVPicture.Read(temp, 0, 3);

			// The pixel data length comes from biSizeImage and is checked against the bytes left
			// before its buffer is allocated.
			CheckBlockSize((long)picInfo.pDIB.biSizeImage, msEVPicture.Length - msEVPicture.Position);
			temp = new byte[picInfo.pDIB.biSizeImage];
			msEVPicture.Read(temp, 0, (int)picInfo.pDIB.biSizeImage);
            
			if (pictureSize > 0)
			{
			}
		}
        
		/// <summary>
		/// Decodes one equation object block. Bytes 0 to 3 hold packedLength and the header fills
		/// bytes 4 to 31. The equation text starts at 32 and is walked by ParseEquationText. An
		/// Int32 textLength sits at 4 + packedLength, and the preference block follows that Int32.
		/// </summary>
		private void ParseEVEquationObject(byte[] EqBlock)
		{
			MemoryStream msEq = new MemoryStream(EqBlock);
			byte[] temp, eqData;
			Int32 nameOffset = 0;
            
			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			// packedLength sets both where textLength is found and how many text bytes are copied
			// into eqData.
			Int32 packedLength = BitConverter.ToInt32(temp, 0);

			int position = 4 + packedLength;
			msEq.Seek(position, SeekOrigin.Begin);
            
			msEq.Read(temp, 0, 4);
			Int32 textLength = BitConverter.ToInt32(temp, 0);

			// eqData[0] corresponds to stream position 32. ParseEquationText relies on that
			// pairing through its index and textOffset arguments.
			int textOffset = 32; //sizeof EqPackedHeaderRecord;
			msEq.Seek(textOffset, SeekOrigin.Begin);

			// packedLength bytes must remain after position 32 before eqData is allocated.
			CheckBlockSize(packedLength, msEq.Length - msEq.Position);
			eqData = new byte[packedLength];
			msEq.Read(eqData, 0, packedLength);
            
			string eqString = ConvertByteArrayToString(eqData);
            
			// loop through equation pile text
			int prefOffset = 244;
			int fontSize = textLength - prefOffset;
			int nameEnd = prefOffset + nameOffset/2;

			// Goes back to byte 4 to fill the header. ParseEquationText seeks msEq itself, so this
			// position does not carry over into the text walk.
			msEq.Seek(4, SeekOrigin.Begin);
            
			//Equation pack record
			EquationPackedHeaderRecord eqHeader;

			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			eqHeader.size = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			eqHeader.textLength = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			eqHeader.numPiles = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			eqHeader.numSlots = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			eqHeader.numTemplates = BitConverter.ToInt32(temp, 0);

			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			eqHeader.numStyles = BitConverter.ToInt32(temp, 0);

			// alignment and numVariables are 2-byte values at bytes 28 and 30.
			temp = new byte[2];
			msEq.Read(temp, 0, 2);
			eqHeader.alignment = BitConverter.ToInt16(temp, 0);

			temp = new byte[2];
			msEq.Read(temp, 0, 2);
			eqHeader.numVariables = BitConverter.ToInt16(temp, 0);

			int textIndex = 0;
			// The walk starts at index 0 and stream position 32, and covers the top-level slot up
			// to its END_OF_SLOT byte.
			ParseEquationText(msEq, eqData, textIndex, textOffset);

			// Reached at end of file, read info about preference - EQ_DEFAULTS
			msEq.Seek(packedLength + 8, SeekOrigin.Begin);

			// Preference block: 19 spacing values (76 bytes), 5 sizes (20), 9 style records (144),
			// the zoom (4) and a 288-byte font area, 532 bytes in all.
			EqPackedPrefRecord prefInfo;
            
			prefInfo.defaultSpacing = new int[EQ_SPACING_PRIME_HEIGHT + 1];  // 18 + 1
			prefInfo.defaultSize = new int[5];
            
			int i = 0;
			for (i = 0; i <= EQ_SPACING_PRIME_HEIGHT; i++)  // 18
			{
				temp = new byte[4];
				msEq.Read(temp, 0, 4);
				prefInfo.defaultSpacing[i] = BitConverter.ToInt32(temp, 0);
			}
			for (i = 0; i < 5; i++)
			{
				temp = new byte[4];
				msEq.Read(temp, 0, 4);
				prefInfo.defaultSize[i] = BitConverter.ToInt32(temp, 0);
			}

			prefInfo.defaultStyleData = new EqPackedStyleDataRecord[9];
			for (i = 0; i < 9; i++)
			{
				temp = new byte[4];
				msEq.Read(temp, 0, 4);
				prefInfo.defaultStyleData[i].nameOffset = BitConverter.ToInt32(temp, 0);

				msEq.Read(temp, 0, 4);
				prefInfo.defaultStyleData[i].charSet = BitConverter.ToInt32(temp, 0);

				msEq.Read(temp, 0, 4);
				prefInfo.defaultStyleData[i].isBold = BitConverter.ToInt32(temp, 0) > 0 ? true : false;

				msEq.Read(temp, 0, 4);
				prefInfo.defaultStyleData[i].isItalic = BitConverter.ToInt32(temp, 0) > 0 ? true : false;
			}
            
			temp = new byte[4];
			msEq.Read(temp, 0, 4);
			prefInfo.defaultZoom = BitConverter.ToInt32(temp, 0);

			// The 288-byte font area is converted to one string, and the style records' nameOffset
			// values index into it.
			temp = new byte[288];
			msEq.Read(temp, 0, 288);
			prefInfo.fontName = ConvertByteArrayToString(temp);

			string[] fontName = new string[9];

			for (i = 0; i < 9; i++)
			{
				// Each style's nameOffset indexes into the string made from the font area. An
				// offset below zero or beyond the string's length makes Substring throw
				// ArgumentOutOfRangeException, which ends the whole Load.
				fontName[i] =  GetString(prefInfo.fontName.Substring(prefInfo.defaultStyleData[i].nameOffset ));
			}
		} // End Event Equation Object.

		/// <summary>
		/// Walks one slot of packed equation text and returns the number of bytes it consumed,
		/// including the closing END_OF_SLOT byte. index indexes EquationText while textOffset is
		/// the matching position in msEq. Both advance by the same amounts, so for the top-level
		/// call index stays at textOffset - 32. Inline records after TEMPLATE, STYLECHANGE,
		/// VARIABLE and SHAPE are read from msEq at textOffset, and templates recurse through
		/// ParseEquationPile, once per pile.
		/// </summary>
		private int ParseEquationText(MemoryStream msEq, byte[] EquationText, int index, int textOffset)
		{
			int beginOffset = textOffset;

			EqMapRecord[] map;
			bool abort = false;
						
			byte[] eqInfo;
			
			int specialAbort = 0;
			// The loop ends only at an END_OF_SLOT byte. Text without one runs index past the
			// array and throws IndexOutOfRangeException, which ends Load.
			while(!abort)
			{
				// Check for bad ending and set the abort flag.
				if (EquationText[index] == EQ_CODE_END_OF_SLOT || EquationText[index] == EQ_CODE_TEMPLATE ||
					EquationText[index] == EQ_CODE_VARIABLE || EquationText[index] == EQ_CODE_SHAPE ||
					EquationText[index] == EQ_CODE_STYLECHANGE || EquationText[index] == EQ_CODE_CARRIAGE_RETURN)
				{
					if(specialAbort > 0)
					{
						specialAbort = 0;
					}
				}

				switch (EquationText[index]) 
				{
					case EQ_CODE_STYLECHANGE: // 9
					{
						// STYLECHANGE: one code byte, followed by a 12-byte style record read from
						// msEq.
						index++;		// Skip the STYLECHANGE character.
						textOffset++;
						int packStartOffset = 12;  //sizeof(EquationPackedStyleRecord);
						msEq.Seek(textOffset, SeekOrigin.Begin);

						EquationPackedStyleRecord eqStyle;

						eqInfo = new byte[4];
						msEq.Read(eqInfo, 0, 4);
						eqStyle.masterDataIndex = BitConverter.ToInt32(eqInfo, 0);

						msEq.Read(eqInfo, 0, 4);
						eqStyle.overrideDataIndex = BitConverter.ToInt32(eqInfo, 0);

						msEq.Read(eqInfo, 0, 4);
						eqStyle.size = BitConverter.ToInt32(eqInfo, 0);

						// Together with the code byte, a style change consumes 13 bytes.
						index += packStartOffset;
						textOffset += packStartOffset;
					} // End EQ_CODE_STYLECHANGE

					break;
					case EQ_CODE_VARIABLE: // 10
					{
						// VARIABLE: the name is taken from up to 256 bytes read after the code
						// byte.
						textOffset++;
						msEq.Seek(textOffset, SeekOrigin.Begin);

						eqInfo = new byte[256];
						msEq.Read(eqInfo, 0, 256);
						string variableName = GetString(ConvertByteArrayToString(eqInfo));

						// The counters cover the code byte, the name and one byte after it. If
						// GetString returns a 2-character name, both counters advance by 4.
						int variableLength = variableName.Length + 1;
						textOffset += variableLength;
						index += variableLength;
						index++;
					} // End EQ_CODE_VARIABLE

					break;
					case EQ_CODE_SHAPE: // 11
					{
						// SHAPE: one code byte and a 4-byte shape ID, so both counters advance by
						// 5.
						int shapeStart = textOffset;
						textOffset++;
						msEq.Seek(textOffset, SeekOrigin.Begin);

						eqInfo = new byte[4];
						msEq.Read(eqInfo, 0, 4);
						int shapeID = BitConverter.ToInt32(eqInfo, 0);

						textOffset += 4;
						index += textOffset - shapeStart;
					} // End EQ_CODE_SHAPE

					break;
					case EQ_CODE_TEMPLATE: // 1
					{
						
						int TextTemp = textOffset;
						// TEMPLATE: one code byte, then the 16-byte template record read from
						// msEq.
						textOffset++;
						index++;      // Skip the TEMPLATE character.
						msEq.Seek(textOffset, SeekOrigin.Begin);

						EquationPackedTemplateRecord eqTemplate;

						eqInfo = new byte[4];
						msEq.Read(eqInfo, 0, 4);
						eqTemplate.defaultSize = BitConverter.ToInt32(eqInfo, 0);

						msEq.Read(eqInfo, 0, 4);
						eqTemplate.numPiles = BitConverter.ToInt32(eqInfo, 0);

						msEq.Read(eqInfo, 0, 4);
						eqTemplate.templateType = BitConverter.ToInt32(eqInfo, 0);

						msEq.Read(eqInfo, 0, 4);
						eqTemplate.extraInfoSize = BitConverter.ToInt32(eqInfo, 0);

						// Process the template type
						int templateID = (int)(eqTemplate.templateType) & 0xFFFF;
						// Worked split: for templateType 0x00030004, templateID is 4 (integral)
						// and subTypeID is 3, which _gIntegralSubType names underscript.
						int subTypeID = (int)(eqTemplate.templateType >> 16) & 0xFFFF;
						// The template ID selects the subtype table. A matrix template has no
						// table and reads its extra record instead.
						switch(templateID)
						{
							case EQ_TEMPLATE_FENCE:
								map = _gFenceSubType;
								break;
							case EQ_TEMPLATE_RADICAL:
								map = _gRadicalSubType;
								break;
							case EQ_TEMPLATE_SUBSCRIPT:
								map = _gSubscriptSubType;
								break;
							case EQ_TEMPLATE_SUMMATION:
								map = _gSummationSubType;
								break;
							case EQ_TEMPLATE_INTEGRAL:
								map = _gIntegralSubType;
								break;
							case EQ_TEMPLATE_LINES:
								map = _gLineSubType;
                                break;
							case EQ_TEMPLATE_ARROWS:
								map = _gArrowSubType;
								break;
							case EQ_TEMPLATE_MATRIX:
								// Reads the matrix record directly after the 16-byte template
								// record. The 160 bytes read here do not move textOffset or index;
								// those advance by extraInfoSize below.
								map = null;

                                // Extra info for matrix template.
                                EquationMatrixTemplateRecord matrixTemp;
                                
                                eqInfo = new byte[4];
                                msEq.Read(eqInfo, 0, 4);
                                matrixTemp.columnAlign = BitConverter.ToInt32(eqInfo, 0);

                                msEq.Read(eqInfo, 0, 4);

                                matrixTemp.rowAlign = BitConverter.ToInt32(eqInfo, 0);

                                msEq.Read(eqInfo, 0, 4);
                                matrixTemp.numColumns = BitConverter.ToInt32(eqInfo, 0);

                                msEq.Read(eqInfo, 0, 4);
                                matrixTemp.numRows = BitConverter.ToInt32(eqInfo, 0);

                                msEq.Read(eqInfo, 0, 4);
                                matrixTemp.equalColumnWidths = BitConverter.ToInt32(eqInfo, 0) > 0 ? true : false;
                                msEq.Read(eqInfo, 0, 4);
                                matrixTemp.equalRowHeights = BitConverter.ToInt32(eqInfo, 0) > 0 ? true : false;

                                msEq.Read(eqInfo, 0, 4);
                                matrixTemp.lineColor = BitConverter.ToInt32(eqInfo, 0);

                                // The line style is 26 bytes, converted to a string.
                                eqInfo = new byte[26];
                                msEq.Read(eqInfo, 0, 26);
                                matrixTemp.lineStyle = ConvertByteArrayToString(eqInfo);

                                // Two bytes between the line style and the line positions are read
                                // past.
                                eqInfo = new byte[2];
                                msEq.Read(eqInfo, 0, 2);
                                matrixTemp.linePosition = new Int32[26];
                                for (int j = 0; j < 26; j++)
                                {
                                    eqInfo = new byte[4];
                                    msEq.Read(eqInfo, 0, 4);
                                    matrixTemp.linePosition[j] = BitConverter.ToInt32(eqInfo, 0);
                                }
                                break;
                            default:
                                map = null;
                                break;
						}
						
						// Both counters move past the 16-byte template record and its extra info.
						// With extraInfoSize 160 they advance by 176.
						textOffset += eqTemplate.extraInfoSize + 16; //packStartOffset = 16
						index += eqTemplate.extraInfoSize + 16;

						// Template and subtype names are looked up for every template except
						// matrix. A null subtype table gives a null name.
						if (templateID != EQ_TEMPLATE_MATRIX)
						{
							string mapName = _LookupNameFromID(_gTemplateName, templateID);
							string subTypeName = _LookupNameFromID(map, subTypeID);
						}

						int numPileText = 0;
						// Piles are numbered from 1. Each is parsed at the current counters, and
						// its consumed length is added to both counters.
						for (int i = 1; i <= eqTemplate.numPiles; i++)
						{
							numPileText = ParseEquationPile(msEq, EquationText, index, textOffset, i);
							textOffset += numPileText;
							index += numPileText;
						}
					} // End EQ_CODE_TEMPLATE
	 
					break;
					case EQ_CODE_END_OF_SLOT: // 0
						// The closing byte counts toward the returned length. index is not
						// advanced because the loop ends here.
						textOffset++;
						abort = true;
						break;
					// A carriage return takes one byte and carries no payload.
					case EQ_CODE_CARRIAGE_RETURN: // 13
					{
						// Skip over this
						textOffset++;
						index++;
						break;
					}
					default:
						// Ordinary characters and the codes without their own case take one byte
						// each.
						++specialAbort;
						textOffset++;
						index++;
						break;
				}
			}

			// Bytes consumed from the slot's start. A slot of 'x' then 0 returns 2. A TEMPLATE
			// code with extraInfoSize 0 and one pile holding 'a' and 0, followed by the slot's own
			// 0, returns 1 + 16 + 6 + 1 = 24.
			return textOffset - beginOffset;
		}

		/// <summary>
		/// Parses one pile: a 4-byte pile header, then one slot of text. It returns 4 plus the
		/// slot's consumed length, so a pile holding 'a' and the closing byte returns 6.
		/// </summary>
		private int ParseEquationPile(MemoryStream msEq, byte[] EquationText, int index, int textOffset, int i)
		{
			int beginOffset = textOffset;
            
			textOffset += 4;            // skip pile
			index += 4;
			textOffset += ParseEquationText(msEq, EquationText, index, textOffset);

			return textOffset - beginOffset;
		}

		/// <summary>
		/// Linear scan that returns the name of the first entry whose id matches. A null map, or an
		/// id that no entry has, gives null.
		/// </summary>
		private string _LookupNameFromID(EqMapRecord[] map, int id)
		{
			// The scan also stops at an entry whose name is null. The closing entries built in the
			// constructor have non-null names, so for those tables the array length is what ends
			// the scan.
			for (int i = 0; map != null && i < map.Length && map[i].name != null; i++)
			{
				if (map[i].id == id)
				{
					return map[i].name;
				}
			}        
			return null;        // leave old value alone.
		}

		/// <summary>
		/// Throws InvalidDataException when a length read from the data is negative or larger than
		/// the bytes left. A size equal to the bytes available passes: 10 bytes with 10 remaining
		/// is allowed, 11 is not.
		/// </summary>
		private static void CheckBlockSize(long size, long available)
		{
			if (size < 0 || size > available)
			{
				throw new InvalidDataException("Block size exceeds the data available.");
			}
		}
        
		/// <summary>
		/// Decodes one graph object block: the graph header, two axis records and a display record,
		/// then numEquations equation records of 1060 bytes each starting at byte 328. A picture
		/// equation's data sits between its record and the next one. Each equation is read at
		/// nextPos, which is moved on before the type-specific reads, so those reads need not fill
		/// the whole record.
		/// </summary>
		private void ParseEVGraphObject(byte[] GraphBlock)
		{
			int position = 0;
			// Start of the equation records. The header reads below consume 264 bytes: 32 for the
			// four coordinate strings, 12 for three Int32 values, 104 per axis and 12 for the
			// display record. The later seek to this offset sets where the equation records begin,
			// whatever those reads consume.
			int offset = 328;

			MemoryStream msGraph = new MemoryStream(GraphBlock);
            
			// parse graph outer structure
			WPGraphPtrW[] grptr = new WPGraphPtrW[1];
			// centerX, centerY, minX and minY are 8 bytes each.
			byte[] temp = new byte[8];
			msGraph.Read(temp, 0, 8);
			grptr[0].centerX = GetString(ConvertByteArrayToString(temp));

			msGraph.Read(temp, 0, 8);
			grptr[0].centerY = GetString(ConvertByteArrayToString(temp));

			msGraph.Read(temp, 0, 8);
			grptr[0].minX = GetString(ConvertByteArrayToString(temp));

			msGraph.Read(temp, 0, 8);
			grptr[0].minY = GetString(ConvertByteArrayToString(temp));
			
			// graphType, numEquations and flags are Int32 values; numEquations later sizes the
			// equation array.
			temp = new byte[4];
			msGraph.Read(temp, 0, 4);
			grptr[0].graphType = BitConverter.ToInt32(temp, 0);

			msGraph.Read(temp, 0, 4);
			grptr[0].numEquations = BitConverter.ToInt32(temp, 0);

			msGraph.Read(temp, 0, 4);
			grptr[0].flags = BitConverter.ToInt32(temp, 0);
			//grptr[0].altText skipped

			// parse axis structures
			WPGraphAxisRecordW[] axisInfo = new WPGraphAxisRecordW[2];
			for (int i = 0; i < 2; i++)
			{
				// Four bytes ahead of each axis label are read past.
				msGraph.Read(temp, 0, 4);
				temp = new byte[9];
				msGraph.Read(temp, 0, 9);
				axisInfo[i].label = GetString(ConvertByteArrayToString(temp));
                
				// Seven bytes after the label are read past before the 8-byte unitsPerTick.
				temp = new byte[7];
				msGraph.Read(temp, 0, 7);

				temp = new byte[8];
				msGraph.Read(temp, 0, 8);
				axisInfo[i].unitsPerTick = BitConverter.ToDouble(temp, 0);

				temp = new byte[4];
				msGraph.Read(temp, 0, 4);
				axisInfo[i].ticksPerInch = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				axisInfo[i].ticksPerLabel = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				axisInfo[i].axisWidth = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				axisInfo[i].axisColor = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 2);
				axisInfo[i].fontInfo.dataMask = BitConverter.ToUInt16(temp,0);

				temp = new byte[33];
				msGraph.Read(temp, 0, 33);
				axisInfo[i].fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

				// At the end of the block msGraph.ReadByte returns -1, and Convert.ToByte then
				// throws OverflowException, so a truncated block stops the parse here.
				axisInfo[i].fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
				axisInfo[i].fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
				axisInfo[i].fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

				temp = new byte[4];
				msGraph.Read(temp, 0, 4);
				axisInfo[i].fontInfo.textFace = BitConverter.ToUInt32(temp, 0);

				// Two padding bytes follow textFace, and two more follow textColor below.
				msGraph.Read(temp, 0, 2);

				msGraph.Read(temp, 0, 4);
				axisInfo[i].fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

				msGraph.Read(temp, 0, 2);
				axisInfo[i].fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

				msGraph.Read(temp, 0, 4);
				axisInfo[i].fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

				msGraph.Read(temp, 0, 2);

				msGraph.Read(temp, 0, 2);
				axisInfo[i].showTickMarks = BitConverter.ToUInt16(temp, 0) > 0 ? true : false;

				msGraph.Read(temp, 0, 2);
				axisInfo[i].labelTickMarks = BitConverter.ToUInt16(temp, 0) > 0 ? true : false;
			}

			/* parse display structure */
			msGraph.Read(temp, 0, 4);
			grptr[0].display.backgroundColor = BitConverter.ToInt32(temp, 0);

			msGraph.Read(temp, 0, 4);
			grptr[0].display.backgroundPattern = BitConverter.ToInt32(temp, 0);

			msGraph.Read(temp, 0, 4);
			grptr[0].display.backgroundStyle = BitConverter.ToInt32(temp, 0);

			// parse graph
			msGraph.Seek(offset, SeekOrigin.Begin); //sizeof(WPGraphPtrW)-sizeof(char *)+sizeof(WPGraphAxisRecordW)*2+sizeof(WPGraphDisplayRecordW) , 328

			// nextPos is where the next equation record starts. It begins at 328 and grows by 1060
			// per record, plus pictureSize after a picture record.
			long nextPos = offset;
			// Only the fixed records are checked here: 2 equations need 2120 bytes after byte 328,
			// so the block must be at least 2448 bytes. A negative numEquations fails the check as
			// a negative size, and Math.Max keeps the available count from going negative for
			// blocks shorter than 328.
			CheckBlockSize((long)grptr[0].numEquations * 1060, Math.Max(0L, (long)GraphBlock.Length - offset));
			WPGraphEquationRecordW[] graphEquation = new WPGraphEquationRecordW[grptr[0].numEquations];
			for (int i = 0; i < grptr[0].numEquations; i++)
			{
				msGraph.Seek(nextPos, SeekOrigin.Begin);
				// position keeps the record's start so that the picture case can find the bytes
				// past the record.
				position = (int)msGraph.Position;
				temp = new byte[16];
				msGraph.Read(temp, 0, 16);
				graphEquation[i].minDomain = GetString(ConvertByteArrayToString(temp));
				msGraph.Read(temp, 0, 16);
				graphEquation[i].maxDomain = GetString(ConvertByteArrayToString(temp));
				msGraph.Read(temp, 0, 16);
				graphEquation[i].condition = GetString(ConvertByteArrayToString(temp)); /* queation value */

				temp = new byte[4];
				msGraph.Read(temp, 0, 4);
				graphEquation[i].equationType = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				graphEquation[i].relation = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				graphEquation[i].pattern = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				graphEquation[i].color = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				graphEquation[i].shade = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				graphEquation[i].continuous = BitConverter.ToInt32(temp, 0);

				msGraph.Read(temp, 0, 4);
				graphEquation[i].drawingSpeed = BitConverter.ToInt32(temp, 0);

				temp = new byte[2];
				msGraph.Read(temp, 0, 2);
				graphEquation[i].drawEquation= BitConverter.ToUInt16(temp, 0);

				msGraph.Read(temp, 0, 2);
				graphEquation[i].drawArrows = BitConverter.ToUInt16(temp, 0);

				/* parse equation */

				nextPos = nextPos + 1060;
				
				// nextPos has already been moved by 1060 for this record, so each case may read
				// any amount inside the record. Only the picture case moves nextPos again.
				switch (graphEquation[i].equationType)
				{
					// PICTURE: the record holds 4 skipped bytes, pictureSize, a 31-byte name and
					// four 16-byte strings for offsets and size.
					case GRAPH_EQ_PICTURE:
                        
                        temp = new byte[4];
						msGraph.Read(temp, 0, 4);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pictureSize = BitConverter.ToUInt32(temp, 0);

						temp = new byte[EQ_EMBELL_FROWN];
						msGraph.Read(temp, 0, EQ_EMBELL_FROWN);
						graphEquation[i].info.picture.pictureName = GetString(ConvertByteArrayToString(temp));

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.picture.xOffset = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.picture.yOffset = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.picture.width = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.picture.height = GetString(ConvertByteArrayToString(temp));
						
						// because graphEquation[i].info is a union
						msGraph.Seek(position, SeekOrigin.Begin);
						// Moves to the byte just past this equation's 1060-byte record, where the
						// picture's 40-byte bitmap header is read.
						msGraph.Seek(1060, SeekOrigin.Current);

						// position now marks the bitmap header, which is also the start of the
						// pictureSize bytes skipped below, so pictureSize includes the header.
						position = (int)msGraph.Position;
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biSize = BitConverter.ToUInt32(temp, 0);

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biWidth = BitConverter.ToInt32(temp, 0);

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biHeight = BitConverter.ToInt32(temp, 0);

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(temp, 0);

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biCompression = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biYPelsPerMeter= BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biClrUsed= BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(temp, 0);

						msGraph.Seek(position, SeekOrigin.Begin);
						// Skips the picture's pixel data; the next equation is read from there.
						msGraph.Seek(graphEquation[i].info.picture.pictureSize, SeekOrigin.Current);
						// The next equation starts at record start + 1060 + pictureSize. For
						// example, a record at 328 with pictureSize 5000 puts the next one at
						// 6388.
						nextPos = msGraph.Position;
						break;

					// The x, y and r function types share one 51-byte function string.
					case GRAPH_EQ_FUNCX:
					case GRAPH_EQ_FUNCY:
					case GRAPH_EQ_FUNCR:
						temp = new byte[51];
						msGraph.Read(temp, 0, 51);
						graphEquation[i].info.function.f = GetString(ConvertByteArrayToString(temp));
						break;

					// PARABOLA: an Int32 type, then a, h and k as 16-byte strings. CIRCLE, ELLIPSE
					// and HYPERBOLA below follow the same pattern with their own strings.
					case GRAPH_EQ_PARABOLA:
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.parabola.type = BitConverter.ToInt32(temp, 0);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.parabola.a = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.parabola.h = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.parabola.k = GetString(ConvertByteArrayToString(temp));
						break;

					case GRAPH_EQ_CIRCLE:
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.circle.type = BitConverter.ToInt32(temp, 0);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.circle.r = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.circle.h = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.circle.k = GetString(ConvertByteArrayToString(temp));
						break;

					case GRAPH_EQ_ELLIPSE:
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ellipse.type = BitConverter.ToInt32(temp, 0);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ellipse.a = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ellipse.b = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ellipse.h = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ellipse.k = GetString(ConvertByteArrayToString(temp));
						break;

					case GRAPH_EQ_HYPERBOLA:
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.hyperbola.type = BitConverter.ToInt32(temp, 0);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.hyperbola.a = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.hyperbola.b = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.hyperbola.h = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.hyperbola.k = GetString(ConvertByteArrayToString(temp));
						break;

					// POINT and LINEPOINT read one point: three 16-byte strings, three Int32
					// values and a font record.
					case GRAPH_EQ_POINT:
					case GRAPH_EQ_LINEPOINT:
						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.point.x = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.point.y = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.point.labelText = GetString(ConvertByteArrayToString(temp));
						
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.point.pointStyle = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.point.labelStyle = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.point.labelPosition = BitConverter.ToInt32(temp, 0);

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.point.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

						temp = new byte[33];
						msGraph.Read(temp, 0, 33);
						graphEquation[i].info.point.fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.point.fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.point.fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.point.fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.point.fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
						// Two padding bytes between textFace and textMask are read into temp and
						// then overwritten by the textMask read.
						msGraph.Read(temp, 0, 2);
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.point.fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.point.fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.point.fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);
						break;

					// SEGMENT and LINESEGMENT read two points back to back, each with the point
					// layout and its font fields.
					case GRAPH_EQ_SEGMENT:
					case GRAPH_EQ_LINESEGMENT:
						graphEquation[i].info.segment.point = new WPGraphEqPointRecordW[2];
						for( int j = 0; j < 2; j++)
						{
							temp = new byte[16];
							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.segment.point[j].x = GetString(ConvertByteArrayToString(temp));

							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.segment.point[j].y = GetString(ConvertByteArrayToString(temp));

							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.segment.point[j].labelText = GetString(ConvertByteArrayToString(temp));
						
							temp = new byte[4];
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].pointStyle = BitConverter.ToInt32(temp, 0);
							
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].labelStyle = BitConverter.ToInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].labelPosition = BitConverter.ToInt32(temp, 0);

							temp = new byte[2];
							msGraph.Read(temp, 0, 2);
							graphEquation[i].info.segment.point[j].fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

							temp = new byte[33];
							msGraph.Read(temp, 0, 33);
							graphEquation[i].info.segment.point[j].fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

							graphEquation[i].info.segment.point[j].fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
							graphEquation[i].info.segment.point[j].fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
							graphEquation[i].info.segment.point[j].fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

							temp = new byte[4];
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
							msGraph.Read(temp, 0, 2);
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.segment.point[j].fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

							msGraph.Read(temp, 0, 2);
						}
						break;

					// POLYNOMIAL: an Int32 type, three 16-byte strings, then two points with font
					// fields.
					case GRAPH_EQ_POLYNOMIAL:
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.polynomial.type = BitConverter.ToInt32(temp, 0);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.polynomial.scaleFactor = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.polynomial.verticalShift = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.polynomial.slopeAtZero = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.polynomial.point = new WPGraphEqPointRecordW[2];
						for( int j = 0; j < 2; j++)
						{
							temp = new byte[16];
							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.polynomial.point[j].x = GetString(ConvertByteArrayToString(temp));

							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.polynomial.point[j].y = GetString(ConvertByteArrayToString(temp));

							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.polynomial.point[j].labelText = GetString(ConvertByteArrayToString(temp));
						
							temp = new byte[4];
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].pointStyle = BitConverter.ToInt32(temp, 0);
							
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].labelStyle = BitConverter.ToInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].labelPosition = BitConverter.ToInt32(temp, 0);

							temp = new byte[2];
							msGraph.Read(temp, 0, 2);
							graphEquation[i].info.text.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

							temp = new byte[33];
							msGraph.Read(temp, 0, 33);
							graphEquation[i].info.polynomial.point[j].fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

							graphEquation[i].info.polynomial.point[j].fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
							graphEquation[i].info.polynomial.point[j].fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
							graphEquation[i].info.polynomial.point[j].fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

							temp = new byte[4];
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
							msGraph.Read(temp, 0, 2);
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.polynomial.point[j].fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

							msGraph.Read(temp, 0, 2);
						}
						break;

					// PARAMETRIC: two 51-byte strings, f then g.
					case GRAPH_EQ_PARAMETRIC:
						temp = new byte[51];
						msGraph.Read(temp, 0, 51);
						graphEquation[i].info.parametric.f = GetString(ConvertByteArrayToString(temp));

						temp = new byte[51];
						msGraph.Read(temp, 0, 51);
						graphEquation[i].info.parametric.g = GetString(ConvertByteArrayToString(temp));
						break;

					// NORMALCURVE: five 16-byte strings, then a 4-byte shade flag. The flag is
					// read into the first 4 bytes of the 16-byte buffer and converted from there.
					case GRAPH_EQ_NORMALCURVE:
						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.normal.mean = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.normal.standardDeviation = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.normal.shadeMin = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.normal.shadeMax = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.normal.scale = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.normal.shade = BitConverter.ToInt32(temp, 0) > 0 ? true : false;

						// padding
						break;

					// SHAPE: a 31-byte name, then four 16-byte strings for offsets and size.
					case GRAPH_EQ_SHAPE:
						temp = new byte[EQ_EMBELL_FROWN];
						msGraph.Read(temp, 0, EQ_EMBELL_FROWN);
						graphEquation[i].info.shape.shapeName = GetString(ConvertByteArrayToString(temp));

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.shape.xOffset = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.shape.yOffset = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.shape.width = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.shape.height = GetString(ConvertByteArrayToString(temp));

						break;

					// TEXT: two bytes are read past, then come a 31-byte text, the font record,
					// and three 16-byte strings for center and rotation.
					case GRAPH_EQ_TEXT:
						temp = new byte[2];
						msGraph.Read(temp, 0, 2);

						temp = new byte[EQ_EMBELL_FROWN];
						msGraph.Read(temp, 0, EQ_EMBELL_FROWN);
						graphEquation[i].info.text.text = GetString(ConvertByteArrayToString(temp));

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.text.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

						temp = new byte[33];
						msGraph.Read(temp, 0, 33);
						graphEquation[i].info.text.fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.text.fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.text.fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.text.fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.text.fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
						msGraph.Read(temp, 0, 2);
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.text.fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.text.fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.text.fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.text.centerX = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.text.centerY = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.text.rotation = GetString(ConvertByteArrayToString(temp));
						break;

					// PIECHART: seven 16-byte strings, an Int32 direction and a font record, then
					// the slices.
					case GRAPH_EQ_PIECHART:
						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.xOffset = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.yOffset = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.width = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.height = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.startAngle = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.pieHeight = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.piechart.gap = GetString(ConvertByteArrayToString(temp));

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.piechart.direction = BitConverter.ToInt32(temp, 0);

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.piechart.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

						temp = new byte[33];
						msGraph.Read(temp, 0, 33);
						graphEquation[i].info.piechart.fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.piechart.fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.piechart.fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.piechart.fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.piechart.fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
						msGraph.Read(temp, 0, 2);
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.piechart.fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.piechart.fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.piechart.fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);
						// Twelve slices of 64 bytes each are read whatever the chart shows.
						graphEquation[i].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];

						for( int j = 0; j < 12; j++)
						{
							temp = new byte[16];
							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.piechart.slice[j].degree = GetString(ConvertByteArrayToString(temp));

							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.piechart.slice[j].label = GetString(ConvertByteArrayToString(temp));

							msGraph.Read(temp, 0, 16);
							graphEquation[i].info.piechart.slice[j].explodeDistance = GetString(ConvertByteArrayToString(temp));

							temp = new byte[4];
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.piechart.slice[j].linePattern = BitConverter.ToInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.piechart.slice[j].lineColor = BitConverter.ToInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.piechart.slice[j].faceShade = BitConverter.ToInt32(temp, 0);

							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.piechart.slice[j].faceColor = BitConverter.ToUInt32(temp, 0);
						}
						break;

					// COMPOUND: 50 Int32 values, 200 bytes, each turned into a flag by a positive
					// test.
					case GRAPH_EQ_COMPOUND:
						graphEquation[i].info.compound.includeEquation = new bool[EQ_CODE_LEFTUPPERHORZBRACE];  // MAX_EQUATIONS
						temp = new byte[4];
						for( int j = 0; j < EQ_CODE_LEFTUPPERHORZBRACE; j++)  // MAX_EQUATIONS
						{
							msGraph.Read(temp, 0, 4);
							graphEquation[i].info.compound.includeEquation[j] 
								= BitConverter.ToInt32(temp, 0) > 0 ? true : false;
						}
						break;

					// POINTTHETA: r, theta and labelText as 16-byte strings, three Int32 values,
					// then a font record.
					case GRAPH_EQ_POINTTHETA:
						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.pointTheta.r = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.pointTheta.theta = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.pointTheta.labelText = GetString(ConvertByteArrayToString(temp));

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.pointStyle = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.labelStyle = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.labelPosition = BitConverter.ToInt32(temp, 0);

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.pointTheta.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

						temp = new byte[33];
						msGraph.Read(temp, 0, 33);
						graphEquation[i].info.pointTheta.fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.pointTheta.fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.pointTheta.fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.pointTheta.fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
						msGraph.Read(temp, 0, 2);
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.pointTheta.fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);
						break;

					// RAY: an Int32 type, then one end point in the point layout.
					case GRAPH_EQ_RAY:
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.type = BitConverter.ToInt32(temp, 0);

						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ray.endPoint.x = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ray.endPoint.y = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.ray.endPoint.labelText = GetString(ConvertByteArrayToString(temp));
						
						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.pointStyle = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.labelStyle = BitConverter.ToInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.labelPosition = BitConverter.ToInt32(temp, 0);

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.ray.endPoint.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

						temp = new byte[33];
						msGraph.Read(temp, 0, 33);
						graphEquation[i].info.ray.endPoint.fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.ray.endPoint.fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.ray.endPoint.fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.ray.endPoint.fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
						msGraph.Read(temp, 0, 2);
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.ray.endPoint.fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);
						break;

					// LINE stores no data beyond the common 80-byte head.
					case GRAPH_EQ_LINE:
						break;

					// BOXWHISKER: five 16-byte strings, then a 4-byte pointStyle read into the
					// start of the 16-byte buffer.
					case GRAPH_EQ_BOXWHISKER:
						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.boxWhisker.lowerExtreme = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.boxWhisker.lowerQuartile = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.boxWhisker.median= GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.boxWhisker.upperQuartile = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.boxWhisker.upperExtreme = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.boxWhisker.pointStyle = BitConverter.ToInt32(temp, 0);
						break;

					// VECTOR: three 16-byte strings, then a font record.
					case GRAPH_EQ_VECTOR:
						temp = new byte[16];
						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.vector.startValue = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.vector.endValue = GetString(ConvertByteArrayToString(temp));

						msGraph.Read(temp, 0, 16);
						graphEquation[i].info.vector.labelText = GetString(ConvertByteArrayToString(temp));

						temp = new byte[2];
						msGraph.Read(temp, 0, 2);
						graphEquation[i].info.vector.fontInfo.dataMask = BitConverter.ToUInt16(temp, 0);

						temp = new byte[33];
						msGraph.Read(temp, 0, 33);
						graphEquation[i].info.vector.fontInfo.fontName = GetString(ConvertByteArrayToString(temp));

						graphEquation[i].info.vector.fontInfo.pitchAndFamily = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.vector.fontInfo.charSet = Convert.ToByte(msGraph.ReadByte());
						graphEquation[i].info.vector.fontInfo.outPrecision = Convert.ToByte(msGraph.ReadByte());

						temp = new byte[4];
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.vector.fontInfo.textFace = BitConverter.ToUInt32(temp, 0);
						
						msGraph.Read(temp, 0, 2);
						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.vector.fontInfo.textMask = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.vector.fontInfo.pointSize = BitConverter.ToUInt16(temp, 0);

						msGraph.Read(temp, 0, 4);
						graphEquation[i].info.vector.fontInfo.textColor = BitConverter.ToUInt32(temp, 0);

						msGraph.Read(temp, 0, 2);
						break;
				}
			}
		} // End Event Graph Plot.

		/// <summary>
		/// Decodes a hyperlink object block from its first 404 bytes: display text, URL text, 2
		/// skipped bytes and five 4-byte values.
		/// </summary>
		private void ParseEVHyperlinkObject(byte[] HyperlinkBlock)
		{          
			MemoryStream msHyperlink = new MemoryStream(HyperlinkBlock);

			byte[] temp = new byte[81];
			msHyperlink.Read(temp, 0, 81);
			WPHyperLinkRecord linkInfo;
			linkInfo.displayText = GetString(ConvertByteArrayToString(temp));

			temp = new byte[301];
			msHyperlink.Read(temp, 0, 301);
			linkInfo.urlText = GetString(ConvertByteArrayToString(temp));
			
			// Two bytes between the URL text and the color are read past.
			temp = new byte[2];
			msHyperlink.Read(temp, 0, 2);

			temp = new byte[4];
			msHyperlink.Read(temp, 0, 4);
			linkInfo.displaycolor = BitConverter.ToUInt32(temp, 0);

			msHyperlink.Read(temp, 0, 4);
			linkInfo.addStyles = BitConverter.ToUInt32(temp, 0);

			msHyperlink.Read(temp, 0, 4);
			linkInfo.deleteStyles = BitConverter.ToUInt32(temp, 0);

			msHyperlink.Read(temp, 0, 4);
			linkInfo.newWindow = BitConverter.ToInt32(temp, 0);

			msHyperlink.Read(temp, 0, 4);
			linkInfo.reserved = BitConverter.ToUInt32(temp, 0);
		}
 
		/// <summary>
		/// Decodes a field object block from its first 46 bytes: two 2-byte values and a 41-byte
		/// name, then one more byte.
		/// </summary>
		private void ParseEVFieldObject(byte[] EVFieldBlock)
		{
			MemoryStream msEVField = new MemoryStream(EVFieldBlock);
			
			byte[] temp = new byte[2];
			msEVField.Read(temp, 0, 2);

			WPFieldRecord fieldInfo;
			fieldInfo.fieldID = BitConverter.ToInt16(temp, 0);

			msEVField.Read(temp, 0, 2);
			fieldInfo.justification = BitConverter.ToInt16(temp, 0);

			temp = new byte[41];
			msEVField.Read(temp, 0, 41);
			fieldInfo.fieldName = GetString(ConvertByteArrayToString(temp));

			// The last byte is read into temp without being converted.
			msEVField.Read(temp, 0, 1);
		}
	}
}
