/*
 * Reads a binary test into memory. Load walks a fixed header of test settings, fonts and bank
 * names, then a directory of fixed-size question, narrative and matching-group records, and
 * follows stored offsets out to per-question string blocks and packed word-processor blocks.
 * ReadWPData decodes each packed block's counts, works out where every table in it starts, and
 * hands each embedded object to the picture, field or equation parser. The equation parser walks a
 * byte-code stream with two cursors kept in step, recursing through templates and their piles and
 * naming them through id-to-name tables. The reader's position is shared state, so every directory
 * loop seeks back to a saved offset before it reads the next record.
 */
using System;
using System.IO;
namespace garviNo.ExamViewContent
{
	/// <summary>
	/// The handler's state is a set of fields that Load overwrites as it goes. The equation lookup
	/// tables must exist before any equation is parsed; the constructor builds them and Load
	/// rebuilds them before the first block.
	/// </summary>
	public class ExamViewTestV1 : ExamViewContentContainer
	{
		/// <summary>
		/// Four 16-bit edges. ReadWPData fills frameRect and margins in left, top, right, bottom
		/// order at two bytes each, so a RECT takes eight bytes of an object record.
		/// </summary>
		public struct RECT
		{
			public short left;
			public short top;
			public short right;
			public short bottom;
		}
		/// <summary>
		/// Header of a packed block as ReadWPData reads it: the block length, then eleven counts
		/// decoded from four bytes each, then two two-byte values. With the four-byte length prefix
		/// in front, these come to 4 + 44 + 4 = 52 bytes, which is why the block text starts at
		/// offset 52.
		/// </summary>
		public struct WPPackedRecord
		{
			public long WPblockSize;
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
			public short wideChars;
			public short contentFlags;
		}
		/// <summary>
		/// One entry of a block's object table. In the data it takes 44 bytes: beginPos 4, two
		/// RECTs 16, flags 4, six Int16 values 12, ObjectProc 4 and objectData 4. ReadWPData relies
		/// on that total both for its size check and for stepping from record to record. objectData
		/// is an offset from the start of the block, length prefix included.
		/// </summary>
		public struct WPObjectRecord
		{
			public long beginPos;
			public RECT frameRect;
			public RECT margins;
			public long flags;
			public short objType;
			public short baseLine;
			public short minWidth;
			public short minHeight;
			public short maxWidth;
			public short maxHeight;
			public long ObjectProc;
			public ulong objectData;
		}
		/// <summary>
		/// Carries an object's bytes from ReadWPData to the object parsers. ReadWPData fills only
		/// oldBlock, with the bytes from the object's start to the end of its block.
		/// </summary>
		public struct WPOBJCONVERT
		{
			public byte[] newBlock;
			public long newMaxSize;
			public byte[] oldBlock;
			public long oldMaxSize;
		}
		public struct WPRulerRecord
		{
			public long beginPos;
			public long dataIndex;
			public ushort styleSheetID;
		}
		public struct WPStyleRecord
		{
			public long beginPos;
			public long dataIndex;
			public ushort styleSheetIndex;
		}
		public struct WPBorderRecord
		{
			public ushort left;
			public ushort top;
			public ushort right;
			public ushort bottom;
			public ushort middle;
			public ushort gap;
		}
		public struct WPTabRecord
		{
			public short position;
			public char verb;
			public char leader;
		}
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
		}
		public struct WPShadingRecord
		{
			public short patternType;
			public byte foreColor;
			public byte backColor;
		}
		public struct WPStyleDataRecord
		{
			public short pointSize;
			public ulong face;
			public long fontNameIndex;
			public int lfWeight;
			public char lfPitchAndFamily;
			public char lfCharSet;
			public char lfOutPrecision;
			public char lfQuality;
			public ulong textColor;
		}
		/// <summary>
		/// One of the five font entries that Load reads: a two-byte mask, a 33-char name, three
		/// single bytes, two four-byte values, a two-byte point size and a four-byte colour, in
		/// that order.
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
		public struct WPStyleSheetRecord
		{
			public ushort dataMask;
			public short parentIndex;
			public char[] sheetName;
			public short pointSize;
			public long face;
			public long fontNameIndex;
			public int lfWeight;
			public char lfPitchAndFamily;
			public char lfCharSet;
			public char lfOutPrecision;
			public char lfQuality;
			public ulong textColor;
		}
		/// <summary>
		/// ParseEVPictureObject reads this as 2 + 4 + 2 + 2 + 4 = 14 bytes, which is why the bitmap
		/// branch subtracts 14 from dataSize.
		/// </summary>
		public struct BITMAPFILEHEADER
		{
			public short bfType;
			public long bfSize;
			public short bfReserved1;
			public short bfReserved2;
			public long bfOffBits;
		}
		/// <summary>
		/// Header fields read in this order straight after the 14 file-header bytes: three
		/// four-byte values, two two-byte values and six four-byte values, 40 bytes in all.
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
		}
		/// <summary>
		/// Four Int16 values, eight bytes. The picture parser adds these eight to the four-byte
		/// size field when it works out how many metafile bytes follow.
		/// </summary>
		public struct OLDMETAFILEPICT
		{
			public short mm;
			public short xExt;
			public short yExt;
			public short hMF;
		}
		/// <summary>
		/// ParseEVPictureObject fills the size, the file header and one of the two picture headers,
		/// depending on the header type. It reads the image or metafile bytes into a local buffer
		/// rather than into this record.
		/// </summary>
		public struct WPPictureRecord
		{
			public short formatType;
			public short formatFlags;
			public int idealWidth;
			public int idealHeight;
			public long dataSize;
			public string altText;
			public PDIB pDIB;
			public BITMAPFILEHEADER bitmapHeader;
			public OLDMETAFILEPICT metaFilePict;
			public byte pMetaFile;
			public string pUnknown;
		}
		/// <summary>
		/// ParseEVFieldObject fills this from 2 + 2 + 21 bytes. The name comes from the 21-byte
		/// buffer.
		/// </summary>
		public struct WPFieldRecord
		{
			public short fieldID;
			public short justification;
			public string fieldName;
		}
		/// <summary>
		/// The answer tags are read inside Load's switch on the question type. Each variant plus
		/// its trailing padding fills the same ten-unit area of a question record, counting each
		/// padding char as one unit.
		/// </summary>
		public struct YesNoTag
		{
			public short answer;
		}
		public struct TrueFalseTag
		{
			public short answer;
		}
		public struct ModifiedTrueFalseTag
		{
			public long answerHeight;
			public short answer;
		}
		public struct MultipleChoiceTag
		{
			public short answer;
			public short scramble;
			public short choices;
			public short columns;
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
			public short answer;
		}
		public struct ShortAnswerTag
		{
			public long answerHeight;
		}
		/// <summary>
		/// ParseEVEquationObject reads this as one four-byte size and seven Int16 values, 18 bytes.
		/// The same 18 appears again in the sum that locates the preference record.
		/// </summary>
		public struct EquationPackedHeaderRecord
		{
			public long size;
			public short textLength;
			public short numPiles;
			public short numSlots;
			public short numTemplates;
			public short numStyles;
			public short alignment;
			public short baseline;
		}
		/// <summary>
		/// Matches the header that ParseEquationText reads after a template code: defaultSize 2,
		/// numPiles 2, templateType 4 and extraInfoSize 2 bytes. The low 16 bits of templateType
		/// give the kind and the high 16 bits give the subtype.
		/// </summary>
		public struct EquationPackedTemplateRecord
		{
			public short defaultSize;
			public short numPiles;
			public long templateType;
			public short extraInfoSize;
		}
		public struct EquationPackedStyleRecord
		{
			public short masterDataIndex;
			public short overrideDataIndex;
			public short size;
		}
		public struct EqPackedStyleDataRecord
		{
			public short nameOffset;
			public short charSet;
			public bool isBold;
			public bool isItalic;
		}
		/// <summary>
		/// Matches the values ParseEquationText reads for template kind 8: four Int16 values, two
		/// four-byte flags, a colour, a 26-byte style buffer and 26 line positions.
		/// </summary>
		public struct EquationMatrixTemplateRecord
		{
			public short columnAlign;
			public short rowAlign;
			public short numColumns;
			public short numRows;
			public bool equalColumnWidths;
			public bool equalRowHeights;
			public long lineColor;
			public string lineStyle;
			public short[] linePosition;
		}
		/// <summary>
		/// The preference record that follows the equation text: 19 spacing values (one per
		/// EQ_SPACING id), 5 sizes, 9 style records, a zoom value and a 288-byte font buffer. Each
		/// style's name is taken from that buffer at the style's nameOffset.
		/// </summary>
		public struct EqPackedPrefRecord
		{
			public short[] defaultSpacing;
			public short[] defaultSize;
			public EqPackedStyleDataRecord[] defaultStyleData;
			public short defaultZoom;
			public string fontName;
		}
		/// <summary>
		/// One id-to-name pair of a lookup table. Each table ends with an entry whose name is
		/// empty. _LookupNameFromID stops only at a null name or at the end of the array, so that
		/// last entry can still be matched by its id.
		/// </summary>
		public struct EqMapRecord
		{
			public int id;
			public string name;
			public EqMapRecord(int id, string name)
			{
				this.name = name;
				this.id = id;
			}
		}
		public struct EqMapPointer
		{
			public int id;
			public string name;
			public EqMapPointer(int id, string name)
			{
				this.name = name;
				this.id = id;
			}
		}
		/// <summary>
		/// Question type codes. Load's switch uses the bare numbers 0, 1, 2, 5, 6, 7 and 8 for tags
		/// with their own layout. Every other code, including 3, 4 and 9 to 13, is read with the
		/// short-answer layout.
		/// </summary>
		const int TF_TYPE = 0;
		const int MTF_TYPE = 1;
		const int MC_TYPE = 2;
		const int MR_TYPE = 3;
		const int BI_TYPE = 4;
		const int YN_TYPE = 5;
		const int NR_TYPE = 6;
		const int CO_TYPE = 7;
		const int MA_TYPE = 8;
		const int SA_TYPE = 9;
		const int PR_TYPE = 10;
		const int ES_TYPE = 11;
		const int CA_TYPE = 12;
		const int OT_TYPE = 13;
		/// <summary>
		/// Object type codes that match the switch in ReadWPData: 0 and 4 go to the picture parser,
		/// 3 to the equation parser and 1 to the field parser. Type 2 and any other value are
		/// stepped over without parsing.
		/// </summary>
		const int V1_OBJTYPE_PICTURE = 0;
		const int V1_OBJTYPE_FIELD = 1;
		const int V1_OBJTYPE_USER = 2;
		const int V1_OBJTYPE_EQUATION = 3;
		const int V1_OBJTYPE_METAFILE = 4;
		const int V1_OBJTYPE_MAX = 5;
		/// <summary>
		/// Template kinds, taken from the low 16 bits of an equation template's type. Kinds 0 to 6
		/// select a subtype table and kind 8 reads a matrix record. Kinds 101 to 104 have names in
		/// _gTemplateName but no subtype table, so their subtype lookup gets a null map and returns
		/// null.
		/// </summary>
		const int EQ_TEMPLATE_FENCE = 0;
		const int EQ_TEMPLATE_RADICAL = 1;
		const int EQ_TEMPLATE_SUBSCRIPT = 2;
		const int EQ_TEMPLATE_SUMMATION = 3;
		const int EQ_TEMPLATE_INTEGRAL = 4;
		const int EQ_TEMPLATE_LINES = 5;
		const int EQ_TEMPLATE_ARROWS = 6;
		const int EQ_TEMPLATE_SETS = 7;
		const int EQ_TEMPLATE_MATRIX = 8;
		const int EQ_TEMPLATE_SETS_PRODUCT = 101;
		const int EQ_TEMPLATE_SETS_COPRODUCT = 102;
		const int EQ_TEMPLATE_SETS_INTERSECTION = 103;
		const int EQ_TEMPLATE_SETS_UNION = 104;
		/// <summary>
		/// Fence subtypes 0 to 30, the same ids as in _gFenceSubType.
		/// </summary>
		const int EQ_FENCE_PARENTHESIS = 0;
		const int EQ_FENCE_BRACKETS = 1;
		const int EQ_FENCE_BRACES = 2;
		const int EQ_FENCE_ANGLE = 3;
		const int EQ_FENCE_SINGLE_VERTICAL = 4;
		const int EQ_FENCE_DOUBLE_VERTICAL = 5;
		const int EQ_FENCE_FLOOR_BRACKETS = 6;
		const int EQ_FENCE_CEILING_BRACKETS = 7;
		const int EQ_FENCE_LEFT_BRACKETS = 8;
		const int EQ_FENCE_RIGHT_BRACKETS = 9;
		const int EQ_FENCE_OUT_BRACKETS = 10;
		const int EQ_FENCE_BRACKET_PAREN = 11;
		const int EQ_FENCE_PAREN_BRACKET = 12;
		const int EQ_FENCE_TOP_PAREN = 13;
		const int EQ_FENCE_BOTTOM_PAREN = 14;
		const int EQ_FENCE_LEFT_PAREN = 15;
		const int EQ_FENCE_RIGHT_PAREN = 16;
		const int EQ_FENCE_LEFT_BRACKET = 17;
		const int EQ_FENCE_RIGHT_BRACKET = 18;
		const int EQ_FENCE_LEFT_BRACE = 19;
		const int EQ_FENCE_RIGHT_BRACE = 20;
		const int EQ_FENCE_LEFT_ANGLE = 21;
		const int EQ_FENCE_RIGHT_ANGLE = 22;
		const int EQ_FENCE_LEFT_SINGLE = 23;
		const int EQ_FENCE_RIGHT_SINGLE = 24;
		const int EQ_FENCE_LEFT_DOUBLE = 25;
		const int EQ_FENCE_RIGHT_DOUBLE = 26;
		const int EQ_FENCE_SINGLE_ANGLE = 27;
		const int EQ_FENCE_ANGLE_SINGLE = 28;
		const int EQ_FENCE_ANGLE_SINGLE_ANGLE = 29;
		const int EQ_FENCE_ARC_OVER = 30;
		/// <summary>
		/// Subtype ids 0 to 8 of template kind 1: fractions first, then roots and divisions, as in
		/// _gRadicalSubType.
		/// </summary>
		const int EQ_FRACTION_STACKED = 0;
		const int EQ_FRACTION_SUB_STACKED = 1;
		const int EQ_FRACTION_DIAGONAL = 2;
		const int EQ_FRACTION_SUB_DIAGONAL = 3;
		const int EQ_FRACTION_SLASHED = 4;
		const int EQ_RADICAL_SQUARE_ROOT = 5;
		const int EQ_RADICAL_NTH_ROOT = 6;
		const int EQ_RADICAL_DIVISION = 7;
		const int EQ_RADICAL_DIVISION_QUOTIENT = 8;
		/// <summary>
		/// Subtypes of kind 3 and kind 4, matching _gSummationSubType and _gIntegralSubType id for
		/// id.
		/// </summary>
		const int EQ_SUMMATION_NO_LIMITS = 0;
		const int EQ_SUMMATION_UNDER_LIMIT = 1;
		const int EQ_SUMMATION_UNDER_OVER_LIMIT = 2;
		const int EQ_SUMMATION_SUB_LIMIT = 3;
		const int EQ_SUMMATION_SUB_SUPER_LIMIT = 4;
		const int EQ_INTEGRAL_IND_NONE = 0;
		const int EQ_INTEGRAL_DEF_OVER_UNDER = 1;
		const int EQ_INTEGRAL_DEF_SUB_SUPER = 2;
		const int EQ_INTEGRAL_UNDER = 3;
		const int EQ_INTEGRAL_SUB = 4;
		const int EQ_INTEGRAL_DOUBLE_NONE = 5;
		const int EQ_INTEGRAL_DOUBLE_UNDER = 6;
		const int EQ_INTEGRAL_DOUBLE_SUB = 7;
		const int EQ_INTEGRAL_TRIPLE_NONE = 8;
		const int EQ_INTEGRAL_TRIPLE_UNDER = 9;
		const int EQ_INTEGRAL_TRIPLE_SUB = 10;
		const int EQ_INTEGRAL_CONTOUR_NONE = 11;
		const int EQ_INTEGRAL_CONTOUR_UNDER = 12;
		const int EQ_INTEGRAL_CONTOUR_SUB = 13;
		const int EQ_INTEGRAL_AREA_NONE = 14;
		const int EQ_INTEGRAL_AREA_UNDER = 15;
		const int EQ_INTEGRAL_AREA_SUB = 16;
		const int EQ_INTEGRAL_VOLUME_NONE = 17;
		const int EQ_INTEGRAL_VOLUME_UNDER = 18;
		const int EQ_INTEGRAL_VOLUME_SUB = 19;
		/// <summary>
		/// Subtypes of kind 5 (lines) and kind 6 (arrows), matching _gLineSubType and
		/// _gArrowSubType.
		/// </summary>
		const int EQ_OVERBAR_SINGLE = 0;
		const int EQ_OVERBAR_DOUBLE = 1;
		const int EQ_UNDERBAR_SINGLE = 2;
		const int EQ_UNDERBAR_DOUBLE = 3;
		const int EQ_ARROW_UNDER_RIGHT = 0;
		const int EQ_ARROW_UNDER_LEFT = 1;
		const int EQ_ARROW_UNDER_BOTH = 2;
		const int EQ_ARROW_OVER_RIGHT = 3;
		const int EQ_ARROW_OVER_LEFT = 4;
		const int EQ_ARROW_OVER_BOTH = 5;
		const int EQ_SMALL_ARROW_RIGHT = 6;
		const int EQ_SMALL_ARROW_BOTH = 7;
		/// <summary>
		/// Nineteen spacing slots, 0 to 18. The preference record in ParseEVEquationObject reads
		/// exactly 19 spacing values in this order.
		/// </summary>
		const int EQ_SPACING_LINE = 0;
		const int EQ_SPACING_MATRIX_ROW = 1;
		const int EQ_SPACING_MATRIX_COL = 2;
		const int EQ_SPACING_SUPERSCRIPT_HEIGHT = 3;
		const int EQ_SPACING_SUBSCRIPT_DEPTH = 4;
		const int EQ_SPACING_LIMIT_HEIGHT = 5;
		const int EQ_SPACING_LIMIT_DEPTH = 6;
		const int EQ_SPACING_LIMIT_LINE_SPACING = 7;
		const int EQ_SPACING_NUMERATOR_HEIGHT = 8;
		const int EQ_SPACING_DENOMINATOR_DEPTH = 9;
		const int EQ_SPACING_FRACTION_OVERHANG = 10;
		const int EQ_SPACING_FRACTION_THICKNESS = 11;
		const int EQ_SPACING_SUBFRACT_THICKNESS = 12;
		const int EQ_SPACING_FENCE_OVERHANG = 13;
		const int EQ_SPACING_SPACING_ADJUSTMENT = 14;
		const int EQ_SPACING_MINIMum_GAP = 15;
		const int EQ_SPACING_RADICAL_GAP = 16;
		const int EQ_SPACING_EMBELLISHMENT_GAP = 17;
		const int EQ_SPACING_PRIME_HEIGHT = 18;
		const int EQ_CMD_NEW = 1;
		const int EQ_CMD_DESTROY = 2;
		const int EQ_CMD_RECALC = 3;
		const int EQ_CMD_DRAW = 4;
		const int EQ_CMD_INIT = 5;
		const int EQ_CMD_LEFTARROW = 6;
		const int EQ_CMD_RIGHTARROW = 7;
		const int EQ_CMD_GETNUMPILES = 8;
		const int EQ_CMD_GETPACKEDSIZE = 9;
		const int EQ_CMD_PACK = 10;
		const int EQ_CMD_UNPACK = 11;
		const int EQ_CMD_GETBEHAVIOR = 12;
		const int EQ_CMD_CANMOVELEFT = 13;
		const int EQ_SPACE_LEFTFENCE = 0;
		const int EQ_SPACE_RIGHTFENCE = 1;
		const int EQ_SPACE_OPERATOR = 2;
		const int EQ_SPACE_TEXT = 3;
		const int EQ_SPACE_RELATIONAL = 4;
		const int EQ_SPACE_FUNCTION = 5;
		const int EQ_SPACE_PUNCTUATION = 6;
		const int EQ_SPACE_FRACTION = 7;
		const int EQ_SPACE_NUMBER = 8;
		const int EQ_SPACE_SPACE = 9;
		const int EQ_SUPER_RIGHT = 0;
		const int EQ_SUB_RIGHT = 1;
		const int EQ_SUPER_SUB_RIGHT = 2;
		const int EQ_SUPER_LEFT = 3;
		const int EQ_SUB_LEFT = 4;
		const int EQ_SUPER_SUB_LEFT = 5;
		const int EQ_OVER = 6;
		const int EQ_UNDER = 7;
		const int EQ_OVER_UNDER = 8;
		const int EQ_LARGE_SUPER = 9;
		const int EQ_LARGE_SUB = 10;
		const int EQ_LARGE_SUPER_SUB = 11;
		const int EQ_LARGE_OVER = 12;
		const int EQ_LARGE_UNDER = 13;
		const int EQ_LARGE_OVER_UNDER = 14;
		/// <summary>
		/// Byte codes found in equation text. ParseEquationText treats 0, 1, 9, 10, 11 and 13 as
		/// structural codes, each with its own length. Every other byte, including the printable
		/// codes listed here, moves both cursors on by one.
		/// </summary>
		const int EQ_CODE_END_OF_SLOT = 0;
		const int EQ_CODE_TEMPLATE = 1;
		const int EQ_CODE_ALIGNMENT = 2;
		const int EQ_CODE_EMBELLISHMENT = 3;
		const int EQ_CODE_ZERO_SPACE = 4;
		const int EQ_CODE_POINT_SPACE = 5;
		const int EQ_CODE_THIN_SPACE = 6;
		const int EQ_CODE_THICK_SPACE = 7;
		const int EQ_CODE_EM_SPACE = 8;
		const int EQ_CODE_STYLECHANGE = 9;
		const int EQ_CODE_VARIABLE = 10;
		const int EQ_CODE_SHAPE = 11;
		const int EQ_CODE_CARRIAGE_RETURN = 13;
		const int EQ_CODE_SPACE = 32;
		const int EQ_CODE_EXCLAMATION = 33;
		const int EQ_CODE_FORALL = 34;
		const int EQ_CODE_POUNDSIGN = 35;
		const int EQ_CODE_THEREEXISTS = 36;
		const int EQ_CODE_DOLLAR = 36;
		const int EQ_CODE_PERCENTAGE = 37;
		const int EQ_CODE_AMPERSAND = 38;
		const int EQ_CODE_SUCHTHAT = 39;
		const int EQ_CODE_LEFTPAREN = 40;
		const int EQ_CODE_RIGHTPAREN = 41;
		const int EQ_CODE_ASTERISK = 42;
		const int EQ_CODE_PLUS = 43;
		const int EQ_CODE_MINUS = 45;
		const int EQ_CODE_DECIMAL = 46;
		const int EQ_CODE_SLASH = 47;
		const int EQ_CODE_TRIPLEPRIME = 48;
		const int EQ_CODE_HORZBRACECONNECTOR = 49;
		const int EQ_CODE_LEFTUPPERHORZBRACE = 50;
		const int EQ_CODE_MIDDLEUPPERHORZBRACE = 51;
		const int EQ_CODE_RIGHTUPPERHORZBRACE = 52;
		const int EQ_CODE_LEFTLOWERHORZBRACE = 53;
		const int EQ_CODE_MIDDLELOWERHORZBRACE = 54;
		const int EQ_CODE_RIGHTLOWERHORZBRACE = 55;
		/// <summary>
		/// Codes 0 to 4 are named in _gAlignmentName and codes 5 to 7 in _gVAlignmentName.
		/// </summary>
		const int EQ_ALIGN_LEFT = 0;
		const int EQ_ALIGN_CENTER = 1;
		const int EQ_ALIGN_RIGHT = 2;
		const int EQ_ALIGN_EQUALS = 3;
		const int EQ_ALIGN_DECIMAL = 4;
		const int EQ_ALIGN_TOP = 5;
		const int EQ_ALIGN_BASELINE = 6;
		const int EQ_ALIGN_BOTTOM = 7;
		/// <summary>
		/// Ids 1 to 4 are named in _gMatrixBorderName. A border of 0 has no entry, so its lookup
		/// returns null.
		/// </summary>
		const int EQ_MATRIX_LINE_NONE = 0;
		const int EQ_MATRIX_LINE_SINGLE = 1;
		const int EQ_MATRIX_LINE_DOUBLE = 2;
		const int EQ_MATRIX_LINE_DASHED = 3;
		const int EQ_MATRIX_LINE_DOTTED = 4;
		/// <summary>
		/// Negative style ids, the same values as the keys of _gStyleName.
		/// </summary>
		const int EQ_STYLE_TEXT = -1;
		const int EQ_STYLE_FUNCTION = -2;
		const int EQ_STYLE_VARIABLE = -3;
		const int EQ_STYLE_LCGREEK = -4;
		const int EQ_STYLE_UCGREEK = -5;
		const int EQ_STYLE_SYMBOL = -6;
		const int EQ_STYLE_MATRIX_VECTOR = -7;
		const int EQ_STYLE_NUMBER = -8;
		const int EQ_STYLE_PRIVATE = -9;
		const int EQ_STYLE_GREEK = -10;
		const int EQ_STYLE_MATH = -11;
		/// <summary>
		/// Size ids, the same values as the keys of _gStyleSize.
		/// </summary>
		const int EQ_SIZE_DEFAULT = 0;
		const int EQ_SIZE_FULL = -1;
		const int EQ_SIZE_SUBSCRIPT = -2;
		const int EQ_SIZE_SUBSUBSCRIPT = -3;
		const int EQ_SIZE_SYMBOL = -4;
		const int EQ_SIZE_SUBSYMBOL = -5;
		/// <summary>
		/// Embellishments 14 to 34 are named in _gAccentName. Code 13 has no entry there, so its
		/// lookup returns null.
		/// </summary>
		const int EQ_EMBELL_NONE = 13;
		const int EQ_EMBELL_STRIKE_THRU = 14;
		const int EQ_EMBELL_SLASH = 15;
		const int EQ_EMBELL_PRIME = 16;
		const int EQ_EMBELL_DOUBLE_PRIME = 17;
		const int EQ_EMBELL_TRIPLE_PRIME = 18;
		const int EQ_EMBELL_STAR = 19;
		const int EQ_EMBELL_DOT = 20;
		const int EQ_EMBELL_DOUBLE_DOT = 21;
		const int EQ_EMBELL_TRIPLE_DOT = 22;
		const int EQ_EMBELL_OVERBAR = 23;
		const int EQ_EMBELL_HAT = 24;
		const int EQ_EMBELL_TILDE = 25;
		const int EQ_EMBELL_RIGHT_ARROW = 26;
		const int EQ_EMBELL_LEFT_ARROW = 27;
		const int EQ_EMBELL_BOTH_ARROW = 28;
		const int EQ_EMBELL_RIGHT_HARPOON = 29;
		const int EQ_EMBELL_LEFT_HARPOON = 30;
		const int EQ_EMBELL_FROWN = 31;
		const int EQ_EMBELL_SMILE = 32;
		const int EQ_EMBELL_BACK_PRIME = 33;
		const int EQ_EMBELL_QUESTION_MARK = 34;
		const int GRAPH_EQ_FUNCX = 0;
		const int GRAPH_EQ_FUNCY = 1;
		const int GRAPH_EQ_PARABOLA = 2;
		const int GRAPH_EQ_CIRCLE = 3;
		const int GRAPH_EQ_ELLIPSE = 4;
		const int GRAPH_EQ_HYPERBOLA = 5;
		const int GRAPH_EQ_POINT = 6;
		const int GRAPH_EQ_SEGMENT = 7;
		const int GRAPH_EQ_POLYNOMIAL = 8;
		const int GRAPH_EQ_PARAMETRIC = 9;
		const int GRAPH_EQ_NORMALCURVE = 10;
		const int GRAPH_EQ_PICTURE = 11;
		const int GRAPH_EQ_TEXT = 12;
		const int GRAPH_EQ_COMPOUND = 13;
		const int GRAPH_EQ_FUNCR = 14;
		const int GRAPH_EQ_POINTTHETA = 15;
		const int GRAPH_EQ_LINEPOINT = 16;
		const int GRAPH_EQ_LINESEGMENT = 17;
		const int GRAPH_EQ_RAY = 18;
		const int GRAPH_EQ_LINE = 19;
		const int GRAPH_EQ_BOXWHISKER = 20;
		const int GRAPH_EQ_VECTOR = 21;
		const int GRAPH_EQ_SHAPE = 22;
		const int GRAPH_EQ_PIECHART = 23;
		/// <summary>
		/// Id-to-name tables for the parts of an equation. ParseEquationText picks one subtype
		/// table per template kind and passes it, together with _gTemplateName, to
		/// _LookupNameFromID.
		/// </summary>
		private ExamViewTestV1.EqMapRecord[] _gTemplateName;
		private ExamViewTestV1.EqMapRecord[] _gStyleName;
		private ExamViewTestV1.EqMapRecord[] _gStyleSize;
		private ExamViewTestV1.EqMapRecord[] _gFenceSubType;
		private ExamViewTestV1.EqMapRecord[] _gRadicalSubType;
		private ExamViewTestV1.EqMapRecord[] _gSubscriptSubType;
		private ExamViewTestV1.EqMapRecord[] _gSummationSubType;
		private ExamViewTestV1.EqMapRecord[] _gIntegralSubType;
		private ExamViewTestV1.EqMapRecord[] _gLineSubType;
		private ExamViewTestV1.EqMapRecord[] _gArrowSubType;
		private ExamViewTestV1.EqMapRecord[] _gAccentName;
		private ExamViewTestV1.EqMapRecord[] _gSpaceName;
		private ExamViewTestV1.EqMapRecord[] _gAlignmentName;
		private ExamViewTestV1.EqMapRecord[] _gVAlignmentName;
		private ExamViewTestV1.EqMapRecord[] _gMatrixBorderName;
		private ExamViewTestV1.EqMapRecord[] _gPrefFontName;
		private ExamViewTestV1.EqMapRecord[] _gPrefSizeName;
		/// <summary>
		/// Test-level settings read from the fixed header at the start of Load. Load also allocates
		/// the arrays, so it must run before anything reads them.
		/// </summary>
		private string testName;
		private short showTestTitle;
		private short[] hasWPInstruction;
		private short[] showInstruction;
		private short[] hasHeader;
		private short[] hasFooter;
		private short testVersion;
		private uint maxQuestionID;
		private uint maxNarrativeID;
		private uint maxGroupID;
		private string[] stateNames;
		private short[] leaveSpace;
		private short[] show;
		private short maNumExtraChoices;
		private char flags;
		private short answerStyle;
		private short numberStyle;
		private short numQuestions;
		private short numNarratives;
		private short numMatchingGroups;
		private short[] typeOrder;
		private short numBanks;
		private string bankName;
		private long bankID;
		private char[] bradezoReservedChars;
		/// <summary>
		/// Per-question fields. Every pass of the question loop overwrites them, so after Load they
		/// hold the values of the last question read.
		/// </summary>
		private long questionID;
		private long QuesbankID;
		private short type;
		private long narrative;
		private long narrativeBankID;
		private long QuestionOffset;
		private long WpAnswerOffset;
		private long stringOffset;
		private short difficultyOffset;
		private short pageRefOffset;
		private short textObjectiveOffset;
		private short[] stateObjectiveOffset;
		private short notesOffset;
		private short linkOffset;
		private short answerSpace;
		private long blockSize;
		private string stringData;
		private string difficultyString;
		private string refString;
		private string textObjectiveString;
		private string notesString;
		private string linkString;
		private string[] stateObjectiveString;
		/// <summary>
		/// Narrative and matching-group fields, overwritten record by record in the same way as the
		/// question fields.
		/// </summary>
		private long narrativeID;
		private string narrativeName;
		private long wpNarrativeOffset;
		private long matchingGroupID;
		private long matchingGbankID;
		private short numChoices;
		private short numColumns;
		private long choicesOffset;
		/// <summary>
		/// Passes the platform and version to the base class and builds every lookup table, so the
		/// maps are filled before Load or any parser runs.
		/// </summary>
		internal ExamViewTestV1(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion) : base(platformOrigin, majorVersion, minorVersion)
		{
			// Template-kind names. Kind 8 has no entry because ParseEquationText handles the
			// matrix kind on its own path and skips the name lookup for it.
			_gTemplateName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "fence"
				},
				new EqMapRecord
				{
					id = 1,
					name = "radical"
				},
				new EqMapRecord
				{
					id = 2,
					name = "subscript"
				},
				new EqMapRecord
				{
					id = 3,
					name = "summation"
				},
				new EqMapRecord
				{
					id = 4,
					name = "integral"
				},
				new EqMapRecord
				{
					id = 5,
					name = "lines"
				},
				new EqMapRecord
				{
					id = 6,
					name = "arrows"
				},
				new EqMapRecord
				{
					id = 101,
					name = "product"
				},
				new EqMapRecord
				{
					id = 102,
					name = "coproduct"
				},
				new EqMapRecord
				{
					id = 103,
					name = "intersection"
				},
				new EqMapRecord
				{
					id = 104,
					name = "union"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Style names keyed by the negative EQ_STYLE ids. The last entry reuses id -1, but a
			// lookup for -1 returns text because the scan stops at the first match.
			_gStyleName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = -1,
					name = "text"
				},
				new EqMapRecord
				{
					id = -2,
					name = "function"
				},
				new EqMapRecord
				{
					id = -3,
					name = "variable"
				},
				new EqMapRecord
				{
					id = -4,
					name = "lcgreek"
				},
				new EqMapRecord
				{
					id = -5,
					name = "ucgreek"
				},
				new EqMapRecord
				{
					id = -6,
					name = "symbols"
				},
				new EqMapRecord
				{
					id = -7,
					name = "matrix-vector"
				},
				new EqMapRecord
				{
					id = -8,
					name = "number"
				},
				new EqMapRecord
				{
					id = -9,
					name = "private"
				},
				new EqMapRecord
				{
					id = -10,
					name = "greek"
				},
				new EqMapRecord
				{
					id = -11,
					name = "math"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Size names keyed by the EQ_SIZE ids. Id -1 appears twice here as well, and the first
			// entry, full, is the one returned.
			_gStyleSize = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "default"
				},
				new EqMapRecord
				{
					id = -1,
					name = "full"
				},
				new EqMapRecord
				{
					id = -2,
					name = "subscript"
				},
				new EqMapRecord
				{
					id = -3,
					name = "small-subscript"
				},
				new EqMapRecord
				{
					id = -4,
					name = "symbol"
				},
				new EqMapRecord
				{
					id = -5,
					name = "small-symbol"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Names for the 31 fence subtypes, looked up when the template kind is 0.
			_gFenceSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "parentheses"
				},
				new EqMapRecord
				{
					id = 1,
					name = "brackets"
				},
				new EqMapRecord
				{
					id = 2,
					name = "braces"
				},
				new EqMapRecord
				{
					id = 3,
					name = "angle-brackets"
				},
				new EqMapRecord
				{
					id = 4,
					name = "vertical-bars"
				},
				new EqMapRecord
				{
					id = 5,
					name = "double-vertical-bars"
				},
				new EqMapRecord
				{
					id = 6,
					name = "floor-brackets"
				},
				new EqMapRecord
				{
					id = 7,
					name = "ceiling-brackets"
				},
				new EqMapRecord
				{
					id = 8,
					name = "left-brackets"
				},
				new EqMapRecord
				{
					id = 9,
					name = "right-brackets"
				},
				new EqMapRecord
				{
					id = 10,
					name = "right-left-brackets"
				},
				new EqMapRecord
				{
					id = 11,
					name = "bracket-parenthesis"
				},
				new EqMapRecord
				{
					id = 12,
					name = "parenthesis-bracket"
				},
				new EqMapRecord
				{
					id = 13,
					name = "over-brace"
				},
				new EqMapRecord
				{
					id = 14,
					name = "under-brace"
				},
				new EqMapRecord
				{
					id = 15,
					name = "left-parenthesis"
				},
				new EqMapRecord
				{
					id = 16,
					name = "right-parenthesis"
				},
				new EqMapRecord
				{
					id = 17,
					name = "left-bracket"
				},
				new EqMapRecord
				{
					id = 18,
					name = "right-bracket"
				},
				new EqMapRecord
				{
					id = 19,
					name = "left-brace"
				},
				new EqMapRecord
				{
					id = 20,
					name = "right-brace"
				},
				new EqMapRecord
				{
					id = 21,
					name = "left-angle-bracket"
				},
				new EqMapRecord
				{
					id = 22,
					name = "right-angle-bracket"
				},
				new EqMapRecord
				{
					id = 23,
					name = "left-vertical-bar"
				},
				new EqMapRecord
				{
					id = 24,
					name = "right-vertical-bar"
				},
				new EqMapRecord
				{
					id = 25,
					name = "left-double-vertical-bar"
				},
				new EqMapRecord
				{
					id = 26,
					name = "right-double-vertical-bar"
				},
				new EqMapRecord
				{
					id = 27,
					name = "vertical-angle-bracket"
				},
				new EqMapRecord
				{
					id = 28,
					name = "angle-vertical-bracket"
				},
				new EqMapRecord
				{
					id = 29,
					name = "angle-vertical-angle-bracket"
				},
				new EqMapRecord
				{
					id = 30,
					name = "arc-over"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Subtypes of template kind 1. For example, a templateType whose low 16 bits are 1 and
			// whose high 16 bits are 6 resolves to radical and nth-root.
			_gRadicalSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "fraction"
				},
				new EqMapRecord
				{
					id = 1,
					name = "small-fraction"
				},
				new EqMapRecord
				{
					id = 2,
					name = "diagonal-fraction"
				},
				new EqMapRecord
				{
					id = 3,
					name = "small-diagonal-fraction"
				},
				new EqMapRecord
				{
					id = 4,
					name = "slash-fraction"
				},
				new EqMapRecord
				{
					id = 5,
					name = "square-root"
				},
				new EqMapRecord
				{
					id = 6,
					name = "nth-root"
				},
				new EqMapRecord
				{
					id = 7,
					name = "division"
				},
				new EqMapRecord
				{
					id = 8,
					name = "division-quotient"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Subtypes of kind 2: ids 0 to 8 are plain scripts and ids 9 to 14 their large
			// variants.
			_gSubscriptSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "superscript"
				},
				new EqMapRecord
				{
					id = 1,
					name = "subscript"
				},
				new EqMapRecord
				{
					id = 2,
					name = "super-subscript"
				},
				new EqMapRecord
				{
					id = 3,
					name = "left-superscript"
				},
				new EqMapRecord
				{
					id = 4,
					name = "left-subscript"
				},
				new EqMapRecord
				{
					id = 5,
					name = "left-super-subscript"
				},
				new EqMapRecord
				{
					id = 6,
					name = "overscript"
				},
				new EqMapRecord
				{
					id = 7,
					name = "underscript"
				},
				new EqMapRecord
				{
					id = 8,
					name = "over-underscript"
				},
				new EqMapRecord
				{
					id = 9,
					name = "large-superscript"
				},
				new EqMapRecord
				{
					id = 10,
					name = "large-subscript"
				},
				new EqMapRecord
				{
					id = 11,
					name = "large-super-subscript"
				},
				new EqMapRecord
				{
					id = 12,
					name = "large-overscript"
				},
				new EqMapRecord
				{
					id = 13,
					name = "large-underscript"
				},
				new EqMapRecord
				{
					id = 14,
					name = "large-over-underscript"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Subtypes of kind 3. A subtype outside 0 to 4, other than the -1 terminator, looks up
			// as null.
			_gSummationSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "none"
				},
				new EqMapRecord
				{
					id = 1,
					name = "underscript"
				},
				new EqMapRecord
				{
					id = 2,
					name = "over-underscript"
				},
				new EqMapRecord
				{
					id = 3,
					name = "subscript"
				},
				new EqMapRecord
				{
					id = 4,
					name = "super-subscript"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Subtypes of kind 4: single, double, triple, contour, area and volume integrals, each
			// in a plain, underscript and subscript form.
			_gIntegralSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "indefinite"
				},
				new EqMapRecord
				{
					id = 1,
					name = "over-underscript"
				},
				new EqMapRecord
				{
					id = 2,
					name = "super-subscript"
				},
				new EqMapRecord
				{
					id = 3,
					name = "underscript"
				},
				new EqMapRecord
				{
					id = 4,
					name = "subscript"
				},
				new EqMapRecord
				{
					id = 5,
					name = "double"
				},
				new EqMapRecord
				{
					id = 6,
					name = "double-underscript"
				},
				new EqMapRecord
				{
					id = 7,
					name = "double-subscript"
				},
				new EqMapRecord
				{
					id = 8,
					name = "triple"
				},
				new EqMapRecord
				{
					id = 9,
					name = "triple-underscript"
				},
				new EqMapRecord
				{
					id = 10,
					name = "triple-subscript"
				},
				new EqMapRecord
				{
					id = 11,
					name = "contour"
				},
				new EqMapRecord
				{
					id = 12,
					name = "contour-underscript"
				},
				new EqMapRecord
				{
					id = 13,
					name = "contour-subscript"
				},
				new EqMapRecord
				{
					id = 14,
					name = "area"
				},
				new EqMapRecord
				{
					id = 15,
					name = "area-underscript"
				},
				new EqMapRecord
				{
					id = 16,
					name = "area-subscript"
				},
				new EqMapRecord
				{
					id = 17,
					name = "volume"
				},
				new EqMapRecord
				{
					id = 18,
					name = "volume-underscript"
				},
				new EqMapRecord
				{
					id = 19,
					name = "volume-subscript"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Subtypes of kind 5.
			_gLineSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "single"
				},
				new EqMapRecord
				{
					id = 1,
					name = "double"
				},
				new EqMapRecord
				{
					id = 2,
					name = "under-single"
				},
				new EqMapRecord
				{
					id = 3,
					name = "under-double"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Subtypes of kind 6, ids 0 to 7.
			_gArrowSubType = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "under-right"
				},
				new EqMapRecord
				{
					id = 1,
					name = "under-left"
				},
				new EqMapRecord
				{
					id = 2,
					name = "under-both"
				},
				new EqMapRecord
				{
					id = 3,
					name = "over-right"
				},
				new EqMapRecord
				{
					id = 4,
					name = "over-left"
				},
				new EqMapRecord
				{
					id = 5,
					name = "over-both"
				},
				new EqMapRecord
				{
					id = 6,
					name = "small-right"
				},
				new EqMapRecord
				{
					id = 7,
					name = "small-both"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Embellishment names keyed by the EQ_EMBELL ids from 14 up.
			_gAccentName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 14,
					name = "strike-thru"
				},
				new EqMapRecord
				{
					id = 15,
					name = "slash"
				},
				new EqMapRecord
				{
					id = 16,
					name = "prime"
				},
				new EqMapRecord
				{
					id = 17,
					name = "double-prime"
				},
				new EqMapRecord
				{
					id = 18,
					name = "triple-prime"
				},
				new EqMapRecord
				{
					id = 19,
					name = "star"
				},
				new EqMapRecord
				{
					id = 20,
					name = "dot"
				},
				new EqMapRecord
				{
					id = 21,
					name = "double-dot"
				},
				new EqMapRecord
				{
					id = 22,
					name = "triple-dot"
				},
				new EqMapRecord
				{
					id = 23,
					name = "overbar"
				},
				new EqMapRecord
				{
					id = 24,
					name = "hat"
				},
				new EqMapRecord
				{
					id = 25,
					name = "tilde"
				},
				new EqMapRecord
				{
					id = 26,
					name = "right-arrow"
				},
				new EqMapRecord
				{
					id = 27,
					name = "left-arrow"
				},
				new EqMapRecord
				{
					id = 28,
					name = "both-arrow"
				},
				new EqMapRecord
				{
					id = 29,
					name = "right-harpoon"
				},
				new EqMapRecord
				{
					id = 30,
					name = "left-harpoon"
				},
				new EqMapRecord
				{
					id = 31,
					name = "frown"
				},
				new EqMapRecord
				{
					id = 32,
					name = "smile"
				},
				new EqMapRecord
				{
					id = 33,
					name = "back-prime"
				},
				new EqMapRecord
				{
					id = 34,
					name = "question-mark"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Space names keyed by the byte codes 4 to 8 (EQ_CODE_ZERO_SPACE to EQ_CODE_EM_SPACE),
			// not by a 0-based index.
			_gSpaceName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 4,
					name = "zero"
				},
				new EqMapRecord
				{
					id = 5,
					name = "point"
				},
				new EqMapRecord
				{
					id = 6,
					name = "thin"
				},
				new EqMapRecord
				{
					id = 7,
					name = "thick"
				},
				new EqMapRecord
				{
					id = 8,
					name = "em"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Horizontal alignment names for ids 0 to 4.
			_gAlignmentName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "left"
				},
				new EqMapRecord
				{
					id = 1,
					name = "center"
				},
				new EqMapRecord
				{
					id = 2,
					name = "right"
				},
				new EqMapRecord
				{
					id = 3,
					name = "equals"
				},
				new EqMapRecord
				{
					id = 4,
					name = "decimal"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Vertical alignment names for ids 5 to 7, which continue the numbering of the
			// horizontal table.
			_gVAlignmentName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 5,
					name = "top"
				},
				new EqMapRecord
				{
					id = 6,
					name = "baseline"
				},
				new EqMapRecord
				{
					id = 7,
					name = "bottom"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Matrix border names for ids 1 to 4.
			_gMatrixBorderName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 1,
					name = "single"
				},
				new EqMapRecord
				{
					id = 2,
					name = "double"
				},
				new EqMapRecord
				{
					id = 3,
					name = "dashed"
				},
				new EqMapRecord
				{
					id = 4,
					name = "dotted"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Preference font slots, 0-based, for eight of the nine style records read into the
			// preference record.
			_gPrefFontName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "text"
				},
				new EqMapRecord
				{
					id = 1,
					name = "function"
				},
				new EqMapRecord
				{
					id = 2,
					name = "variable"
				},
				new EqMapRecord
				{
					id = 3,
					name = "greek-lc"
				},
				new EqMapRecord
				{
					id = 4,
					name = "greek-uc"
				},
				new EqMapRecord
				{
					id = 5,
					name = "symbol"
				},
				new EqMapRecord
				{
					id = 6,
					name = "matrix-vector"
				},
				new EqMapRecord
				{
					id = 7,
					name = "numeric"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
			// Preference size slots 0 to 4, one per default size value read from the preference
			// record.
			_gPrefSizeName = new EqMapRecord[]
			{
				new EqMapRecord
				{
					id = 0,
					name = "full"
				},
				new EqMapRecord
				{
					id = 1,
					name = "subscript"
				},
				new EqMapRecord
				{
					id = 2,
					name = "small-subscript"
				},
				new EqMapRecord
				{
					id = 3,
					name = "symbol"
				},
				new EqMapRecord
				{
					id = 4,
					name = "small-symbol"
				},
				new EqMapRecord
				{
					id = -1,
					name = ""
				}
			};
		}
		/// <summary>
		/// Reads the whole test starting at the reader's current position, which must be the start
		/// of the test header. Every stored offset is used with SeekOrigin.Begin, so offsets are
		/// absolute positions in the underlying stream. Any exception is written to the console and
		/// then rethrown by the bare throw, which keeps its original stack trace.
		/// </summary>
		internal override void Load(BinaryReader reader)
		{
		    try
		    {
                // The title is a fixed 80-char field. The string is built from all 80 chars, so
                // any padding stays in it.
                testName = new string(reader.ReadChars(80));
                showTestTitle = reader.ReadInt16();

                // Twelve flags, one per instruction block read near the end of Load. A positive
                // flag means a length-prefixed block is present at that point.
                hasWPInstruction = new short[12];

                for (int i = 0; i < 12; i++)
                {
                    hasWPInstruction[i] = reader.ReadInt16();
                }

                showInstruction = new short[13];

                for (int i = 0; i < 12; i++)
                {
                    showInstruction[i] = reader.ReadInt16();
                }

                // The two header flags and two footer flags work like the instruction flags and
                // gate the last two loops of Load.
                hasHeader = new short[2];

                for (int i = 0; i < 2; i++)
                {
                    hasHeader[i] = reader.ReadInt16();
                }

                hasFooter = new short[2];

                for (int i = 0; i < 2; i++)
                {
                    hasFooter[i] = reader.ReadInt16();
                }

                testVersion = reader.ReadInt16();
                flags = reader.ReadChar();
                // Three unsigned four-byte maxima for question, narrative and group ids, read in
                // that order.
                maxQuestionID = reader.ReadUInt32();
                maxNarrativeID = reader.ReadUInt32();
                maxGroupID = reader.ReadUInt32();
                // Each of the 15 state-name entries takes four bytes. The first two are converted
                // into the name and the next two are also read, so the reader moves four bytes per
                // entry.
                stateNames = new string[15];

                for (int i = 0; i < 15; i++)
                {
                    stateNames[i] = string.Empty;
                    byte[] buffer = reader.ReadBytes(2);
                    stateNames[i] += ConvertByteArrayToString(buffer);
                    buffer = reader.ReadBytes(2);
                }

                // Twelve leave-space values and six show values, two bytes each, read in that
                // order.
                leaveSpace = new short[12];

                for (int i = 0; i < 12; i++)
                {
                    leaveSpace[i] = reader.ReadInt16();
                }

                show = new short[6];

                for (int i = 0; i < 6; i++)
                {
                    show[i] = reader.ReadInt16();
                }

                maNumExtraChoices = reader.ReadInt16();
                flags = reader.ReadChar();
                // Five font entries, each 2 + 33 + 1 + 1 + 1 + 4 + 4 + 2 + 4 units long, read
                // field by field into a local array.
                gFont[] gEvFonts = new gFont[5];

                for (int i = 0; i < 5; i++)
                {
                    gEvFonts[i].dataMask = reader.ReadUInt16();
                    gEvFonts[i].fontName = new string(reader.ReadChars(33));
                    gEvFonts[i].pitchAndFamily = reader.ReadByte();
                    gEvFonts[i].charSet = reader.ReadByte();
                    gEvFonts[i].outPrecision = reader.ReadByte();
                    gEvFonts[i].textFace = reader.ReadUInt32();
                    gEvFonts[i].textMask = reader.ReadUInt32();
                    gEvFonts[i].pointSize = reader.ReadUInt16();
                    gEvFonts[i].textColor = reader.ReadUInt32();
                }

                answerStyle = reader.ReadInt16();
                numberStyle = reader.ReadInt16();
                // These counts drive the directory loops below: numQuestions records of 83 bytes,
                // numNarratives records of 38 bytes and numMatchingGroups records of 16 bytes,
                // placed back to back.
                numQuestions = reader.ReadInt16();
                numNarratives = reader.ReadInt16();
                numMatchingGroups = reader.ReadInt16();
                typeOrder = new short[12];

                for (int i = 0; i < 12; i++)
                {
                    typeOrder[i] = reader.ReadInt16();
                }

                numBanks = reader.ReadInt16();

                // Each bank takes 80 chars plus a four-byte id. Every pass overwrites bankName and
                // bankID, so they end up holding the final bank. A count of zero or less reads
                // nothing.
                for (int i = 0; i < numBanks; i++)
                {
                    bankName = new string(reader.ReadChars(80));
                    bankID = reader.ReadInt32();
                }

                // The 256 reserved chars close the header. InitEquationTemplates then resets the
                // lookup tables before any block is parsed, and the position saved next is the
                // start of the question directory.
                bradezoReservedChars = reader.ReadChars(256);
                InitEquationTemplates();
                // offset is the running directory cursor. Each record loop seeks to it first,
                // because reading string and packed blocks leaves the reader elsewhere in the
                // file. For example, with 2 questions and 1 narrative, the narratives start at
                // offset + 166 and the matching groups at offset + 204.
                long offset = reader.BaseStream.Position;

                for (int n = 0; n < numQuestions; n++)
                {
                    reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                    // Fixed start of a question record: seven fields taking 4 + 4 + 2 + 4 + 4 + 4
                    // + 4 = 26 bytes.
                    questionID = reader.ReadInt32();
                    QuesbankID = reader.ReadInt32();
                    type = reader.ReadInt16();
                    narrative = reader.ReadInt32();
                    narrativeBankID = reader.ReadInt32();
                    QuestionOffset = reader.ReadInt32();
                    WpAnswerOffset = reader.ReadInt32();

                    // Every branch reads a ten-unit tag area, for example 2 + 8 for true/false, 4
                    // + 2 + 4 for modified true/false, 2 × 4 + 2 for multiple choice and 4 + 4 + 2
                    // for matching. Any type without its own case, such as 3 or 9, uses the
                    // short-answer layout. Whatever the type, the reader ends at the same place
                    // for stringOffset.
                    switch (type)
                    {
                        case 0:
                            {
                                TrueFalseTag trueFalseTag = default(TrueFalseTag);
                                trueFalseTag.answer = reader.ReadInt16();
                                char[] buffer = reader.ReadChars(8);
                                break;
                            }

                        case 1:
                            {
                                ModifiedTrueFalseTag modifiedTrueFalseTag = default(ModifiedTrueFalseTag);
                                modifiedTrueFalseTag.answerHeight = reader.ReadInt32();
                                modifiedTrueFalseTag.answer = reader.ReadInt16();
                                char[] buffer = reader.ReadChars(4);
                                break;
                            }

                        case 2:
                            {
                                MultipleChoiceTag multipleChoiceTag = default(MultipleChoiceTag);
                                multipleChoiceTag.answer = reader.ReadInt16();
                                multipleChoiceTag.scramble = reader.ReadInt16();
                                multipleChoiceTag.choices = reader.ReadInt16();
                                multipleChoiceTag.columns = reader.ReadInt16();
                                char[] buffer = reader.ReadChars(2);
                                break;
                            }

                        case 5:
                            {
                                YesNoTag yesNoTag = default(YesNoTag);
                                yesNoTag.answer = reader.ReadInt16();
                                char[] buffer = reader.ReadChars(8);
                                break;
                            }

                        case 6:
                            {
                                NumericResponseTag numericResponseTag = default(NumericResponseTag);
                                numericResponseTag.answerHeight = reader.ReadInt32();
                                char[] buffer = reader.ReadChars(6);
                                break;
                            }

                        case 7:
                            {
                                CompletionTag completionTag = default(CompletionTag);
                                completionTag.answerHeight = reader.ReadInt32();
                                char[] buffer = reader.ReadChars(6);
                                break;
                            }

                        case 8:
                            {
                                MatchingTag matchingTag = default(MatchingTag);
                                matchingTag.groupID = reader.ReadInt32();
                                matchingTag.groupBankID = reader.ReadInt32();
                                matchingTag.answer = reader.ReadInt16();
                                break;
                            }

                        default:
                            {
                                ShortAnswerTag shortAnswerTag = default(ShortAnswerTag);
                                shortAnswerTag.answerHeight = reader.ReadInt32();
                                char[] buffer = reader.ReadChars(6);
                                break;
                            }
                    }

                    // Rest of the record: a four-byte string offset, three Int16 offsets, 15 state
                    // offsets, then notes, link and answer space, then one flag char. With the 26
                    // and 10 above this adds up to 26 + 10 + 4 + 6 + 30 + 6 + 1 = 83.
                    stringOffset = reader.ReadInt32();
                    difficultyOffset = reader.ReadInt16();
                    pageRefOffset = reader.ReadInt16();
                    textObjectiveOffset = reader.ReadInt16();
                    stateObjectiveOffset = new short[15];

                    for (int i = 0; i < 15; i++)
                    {
                        stateObjectiveOffset[i] = reader.ReadInt16();
                    }

                    notesOffset = reader.ReadInt16();
                    linkOffset = reader.ReadInt16();
                    answerSpace = reader.ReadInt16();
                    flags = reader.ReadChar();
                    // The directory cursor moves on by the record size before any seek, so the
                    // string and packed blocks read below cannot change where the next record is
                    // read from.
                    offset = offset + 83L;
                    // ch is the shared read cursor into stringData. The fields below consume it in
                    // a fixed order: difficulty, page reference, text objective, 15 state
                    // objectives, notes, then link. A field is read only when its offset is
                    // positive, so the offsets act as presence flags rather than positions.
                    int ch = 0;

                    // Stored offsets are 8 more than the stream position to seek to. A stored
                    // value of 8 or less means there is no string block.
                    if (stringOffset - 8L > 0L)
                    {
                        reader.BaseStream.Seek(stringOffset - 8L, System.IO.SeekOrigin.Begin);
                        // The block starts with a two-byte length counted in chars, and the
                        // strings are parsed only when it is positive.
                        short blockSize = reader.ReadInt16();
                        this.blockSize = blockSize;
                        ushort pitchAndFamily = 0;

                        if (blockSize > 0)
                        {
                            stringData = new string(reader.ReadChars(blockSize));
                            difficultyString = string.Empty;

                            // Each field is a length char, one more char that is skipped, then up
                            // to that many chars. Copying stops early at the block end or at a
                            // NUL. Here pitchAndFamily holds the remaining count. For example, if
                            // stringData[0] has value 3, ch moves to 2, chars 2 to 4 become the
                            // difficulty string, and ch ends at 5 for the next field.
                            if (difficultyOffset > 0)
                            {
                                pitchAndFamily = Convert.ToUInt16(stringData[ch]);
                                ch += 2;

                                for (; pitchAndFamily > 0 && ch < blockSize && stringData[ch] != '\0'; ch++, pitchAndFamily--)
                                {
                                    difficultyString += stringData[ch];
                                }
                            }

                            refString = string.Empty;

                            if (pageRefOffset > 0)
                            {
                                pitchAndFamily = Convert.ToUInt16(stringData[ch]);
                                ch += 2;

                                for (; pitchAndFamily > 0 && ch < blockSize && stringData[ch] != '\0'; ch++, pitchAndFamily--)
                                {
                                    refString += stringData[ch];
                                }
                            }

                            textObjectiveString = string.Empty;

                            if (textObjectiveOffset > 0)
                            {
                                pitchAndFamily = Convert.ToUInt16(stringData[ch]);
                                ch += 2;

                                for (; pitchAndFamily > 0 && ch < blockSize && stringData[ch] != '\0'; ch++, pitchAndFamily--)
                                {
                                    textObjectiveString += stringData[ch];
                                }
                            }

                            stateObjectiveString = new string[15];

                            // The 15 state objectives follow in index order, each gated by its own
                            // offset, and each reads from where the previous present field left
                            // ch.
                            for (int i = 0; i < 15; i++)
                            {
                                stateObjectiveString[i] = string.Empty;

                                if (stateObjectiveOffset[i] > 0)
                                {
                                    pitchAndFamily = Convert.ToUInt16(stringData[ch]);
                                    ch += 2;

                                    for (; pitchAndFamily > 0 && ch < blockSize && stringData[ch] != '\0'; ch++, pitchAndFamily--)
                                    {
                                        stateObjectiveString[i] += stringData[ch];
                                    }
                                }
                            }

                            notesString = string.Empty;

                            if (notesOffset > 0)
                            {
                                pitchAndFamily = Convert.ToUInt16(stringData[ch]);
                                ch += 2;

                                for (; pitchAndFamily > 0 && ch < blockSize && stringData[ch] != '\0'; ch++, pitchAndFamily--)
                                {
                                    notesString += stringData[ch];
                                }
                            }

                            linkString = string.Empty;

                            if (linkOffset > 0)
                            {
                                pitchAndFamily = Convert.ToUInt16(stringData[ch]);
                                ch += 2;

                                for (; pitchAndFamily > 0 && ch < blockSize && stringData[ch] != '\0'; ch++, pitchAndFamily--)
                                {
                                    linkString += stringData[ch];
                                }
                            }
                        }
                    }

                    // The question and answer bodies are packed blocks at their own offsets, which
                    // carry the same bias of 8. ReadWPData reads each block's own length prefix
                    // from the position sought here.
                    if (QuestionOffset - 8L > 0L)
                    {
                        reader.BaseStream.Seek(QuestionOffset - 8L, SeekOrigin.Begin);
                        ReadWPData(reader);
                    }

                    if (WpAnswerOffset - 8L > 0L)
                    {
                        reader.BaseStream.Seek(WpAnswerOffset - 8L, SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                }

                // A narrative record is 4 + 4 + 26 + 4 = 38 bytes. The narrative's packed block is
                // then read at wpNarrativeOffset - 8, after the cursor has already moved on.
                for (int k = 0; k < numNarratives; k++)
                {
                    reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                    narrativeID = reader.ReadInt32();
                    narrativeBankID = reader.ReadInt32();
                    narrativeName = new string(reader.ReadChars(26));
                    wpNarrativeOffset = reader.ReadInt32();
                    offset += 38L;
                    reader.BaseStream.Seek(wpNarrativeOffset - 8L, SeekOrigin.Begin);
                    ReadWPData(reader);
                }

                // A matching-group record is 4 + 4 + 2 + 2 + 4 = 16 bytes. Its choices are a
                // packed block at choicesOffset - 8.
                for (int l = 0; l < numMatchingGroups; l++)
                {
                    reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                    matchingGroupID = reader.ReadInt32();
                    matchingGbankID = reader.ReadInt32();
                    numChoices = reader.ReadInt16();
                    numColumns = reader.ReadInt16();
                    choicesOffset = reader.ReadInt32();
                    offset += 16L;
                    reader.BaseStream.Seek(choicesOffset - 8L, SeekOrigin.Begin);
                    ReadWPData(reader);
                }

                // After the directory come the optional text blocks: 12 instruction blocks, then 2
                // headers, then 2 footers, in that order. A present block starts with a four-byte
                // length that counts itself, so offset moves on by exactly that length. An absent
                // block leaves offset where it is.
                int blockLength = 0;

                for (int m = 0; m < 12; m++)
                {
                    blockLength = 0;
                    reader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);

                    if (hasWPInstruction[m] > 0)
                    {
                        blockLength = reader.ReadInt32();
                        offset += blockLength;
                        // BoundedLength caps the read at what is left in the stream, so a length
                        // larger than the rest of the file gives a short buffer instead of a read
                        // past the end.
                        var buffer = reader.ReadBytes(BoundedLength(blockLength - 4L, reader.BaseStream));

                        // 52 is the size of a packed-block header including its length prefix, the
                        // same value ReadWPData uses as the text start. Blocks shorter than that
                        // are not converted to a string.
                        if (blockLength >= 52)
                        {
                            string instructionText = ConvertByteArrayToString(buffer);
                        }
                    }
                }

                // Header blocks follow the last instruction block, with the same length-prefix
                // rule and the same 52-byte threshold.
                for (int n2 = 0; n2 < 2; n2++)
                {
                    blockLength = 0;
                    reader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);

                    if (hasHeader[n2] > 0)
                    {
                        blockLength = reader.ReadInt32();
                        offset += blockLength;
                        var buffer = reader.ReadBytes(BoundedLength(blockLength - 4L, reader.BaseStream));

                        if (blockLength >= 52)
                        {
                            string headerText = ConvertByteArrayToString(buffer);
                        }
                    }
                }

                // Footer blocks come last. After them, offset points just past the final present
                // block.
                for (int n3 = 0; n3 < 2; n3++)
                {
                    blockLength = 0;
                    reader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);

                    if (hasFooter[n3] > 0)
                    {
                        blockLength = reader.ReadInt32();
                        offset += blockLength;
                        var buffer = reader.ReadBytes(BoundedLength(blockLength - 4L, reader.BaseStream));

                        if (blockLength >= 52)
                        {
                            string footerText = ConvertByteArrayToString(buffer);
                        }
                    }
                }
            }
            catch (Exception ex)
		    {
		        Console.WriteLine("Error reading tst " + ex.ToString());
		        throw;
		    }
		}

        /// <summary>
        /// Decodes one packed block starting at the reader's position: a length prefix that counts
        /// its own four bytes, a header of counts, then tables whose starts are worked out from
        /// those counts. The block body is copied into a MemoryStream, so a block offset X is found
        /// at stream position X - 4. The outer reader ends after the block, and callers seek before
        /// each use.
        /// </summary>
        public void ReadWPData(BinaryReader reader)
        {
            byte[] bytes = new byte[4];
            long blockLength = reader.ReadInt32();
            long position = reader.BaseStream.Position;
            // Reads the rest of the block. If the block claims more bytes than the file holds, the
            // copy is cut to what remains.
            byte[] buffer = reader.ReadBytes(BoundedLength(blockLength - 4L, reader.BaseStream));
            MemoryStream memoryStream = new MemoryStream(buffer);
            int returnPosition = 0;
            ExamViewTestV1.WPPackedRecord wpPackedRecord;
            wpPackedRecord.WPblockSize = blockLength;
            // Header counts in stored order, each decoded from four bytes with BitConverter. The
            // 11 counts plus the two two-byte values fill stream positions 0 to 47.
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.textLength = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numRulers = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numRulerData = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numStyles = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numStyleData = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numFontNames = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numStyleSheets = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numSections = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numTables = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numCells = BitConverter.ToInt32(bytes, 0);
            memoryStream.Read(bytes, 0, 4);
            wpPackedRecord.numObjects = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[2];
            memoryStream.Read(bytes, 0, 2);
            wpPackedRecord.wideChars = BitConverter.ToInt16(bytes, 0);
            memoryStream.Read(bytes, 0, 2);
            wpPackedRecord.contentFlags = BitConverter.ToInt16(bytes, 0);
            // The tables follow the text in a fixed order, each start worked out from the previous
            // one and its record size. The text takes textLength + 1 bytes, then each record
            // takes: rulers 10, ruler data 168, styles 10, style data 20, font names 33, style
            // sheets 57, sections 68, tables 18, cells 44 and objects 44 bytes. For example,
            // textLength 99 with 2 rulers and 1 ruler-data record gives rulersStart 152,
            // rulerDataStart 172 and stylesStart 340.
            long textStart = 52L;
            long rulersStart = textStart + (wpPackedRecord.textLength + 1L);
            long rulerDataStart = rulersStart + wpPackedRecord.numRulers * 10L;
            long stylesStart = rulerDataStart + wpPackedRecord.numRulerData * 168L;
            long styleDataStart = stylesStart + wpPackedRecord.numStyles * 10L;
            long fontNamesStart = styleDataStart + wpPackedRecord.numStyleData * 20L;
            long styleSheetsStart = fontNamesStart + wpPackedRecord.numFontNames * 33L;
            long sectionsStart = styleSheetsStart + wpPackedRecord.numStyleSheets * 57L;
            long tablesStart = sectionsStart + wpPackedRecord.numSections * 68L;
            long cellsStart = tablesStart + wpPackedRecord.numTables * 18L;
            long objectsStart = cellsStart + wpPackedRecord.numCells * 44L;
            long position2 = objectsStart + wpPackedRecord.numObjects * 44L;
            // The text is read from stream position 48, which is block offset 52, into a fixed
            // 1000-byte buffer.
            memoryStream.Seek(textStart - 4L, SeekOrigin.Begin);
            byte[] textBytes = new byte[1000];
            memoryStream.Read(textBytes, 0, 1000);
            string text = ConvertByteArrayToString(textBytes);
            // The object table runs from objectsStart to the end of the copied body, and the count
            // is checked against it before any array is sized. For example, a 300-byte body with
            // objectsStart 216 leaves 300 - 212 = 88 bytes, so at most 2 objects are allowed and a
            // count of 3 throws. Math.Max turns a negative size into 0, so then any positive count
            // throws.
            long objectTableSize = memoryStream.Length - (objectsStart - 4L);

            if (wpPackedRecord.numObjects > Math.Max(0L, objectTableSize) / 44L)
            {
                throw new InvalidDataException("The object count exceeds the size of the block.");
            }

            ExamViewTestV1.WPObjectRecord[] objects = new ExamViewTestV1.WPObjectRecord[wpPackedRecord.numObjects];
            memoryStream.Seek(objectsStart - 4L, SeekOrigin.Begin);
            string[] objectNames = new string[wpPackedRecord.numObjects];

            // Each record is read field by field, 4 + 8 × 2 + 4 + 6 × 2 + 4 + 4 = 44 bytes,
            // matching the record size used in the check above.
            for (int i = 0; i < wpPackedRecord.numObjects; i++)
            {
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                objects[i].beginPos = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                objects[i].frameRect.left = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].frameRect.top = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].frameRect.right = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].frameRect.bottom = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].margins.left = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].margins.top = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].margins.right = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].margins.bottom = BitConverter.ToInt16(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                objects[i].flags = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                objects[i].objType = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].baseLine = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].minWidth = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].minHeight = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].maxWidth = BitConverter.ToInt16(bytes, 0);
                memoryStream.Read(bytes, 0, 2);
                objects[i].maxHeight = BitConverter.ToInt16(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                objects[i].ObjectProc = BitConverter.ToInt32(bytes, 0);
                memoryStream.Read(bytes, 0, 4);
                objects[i].objectData = BitConverter.ToUInt32(bytes, 0);
                // Saves the position after the record, because parsing the object moves the stream
                // to the object's data and the loop must carry on at the next record.
                returnPosition = (int)memoryStream.Position;

                // objectData is a block offset. A value of 4 or less would land at or before the
                // start of the body, so only larger values are followed. The object's bytes run
                // from that offset to the end of the block, so for a 400-byte block and objectData
                // 300 the parser gets up to 100 bytes.
                if (objects[i].objectData > 4ul)
                {
                    memoryStream.Seek((long)(objects[i].objectData - 4uL), SeekOrigin.Begin);
                    long objectSize = (long)((ulong)wpPackedRecord.WPblockSize - objects[i].objectData);
                    ExamViewTestV1.WPOBJCONVERT wpobjconvert;
                    wpobjconvert.oldBlock = new byte[BoundedLength(objectSize, memoryStream)];
                    memoryStream.Read(wpobjconvert.oldBlock, 0, wpobjconvert.oldBlock.Length);

                    // Types 0 and 4 share the picture parser, 3 is an equation and 1 is a field.
                    // Type 2 and any other value are skipped, and the stream still returns to the
                    // next record.
                    switch (objects[i].objType)
                    {
                        case 0:
                        case 4:
                            ParseEVPictureObject(wpobjconvert.oldBlock, objects[i].objType);
                            break;
                        case 3:
                            ParseEVEquationObject(wpobjconvert.oldBlock);
                            break;
                        case 1:
                            ParseEVFieldObject(wpobjconvert.oldBlock);
                            break;
                    }

                    memoryStream.Seek(returnPosition, SeekOrigin.Begin);
                }
            }
        }

        /// <summary>
        /// Returns the smaller of the requested length and the bytes left after the stream's
        /// current position, counting the remainder as 0 when the position is at or past the end.
        /// For example, asking for 500 bytes at position 100 of a 300-byte stream gives 200.
        /// </summary>
        private static int BoundedLength(long length, Stream stream)
        {
            long available = Math.Max(0L, stream.Length - stream.Position);
            return (int)Math.Min(length, available);
        }

        /// <summary>
        /// Rebuilds the same lookup tables the constructor creates, with the same contents. Load
        /// calls it before the question loop, so every equation parsed during that Load uses
        /// freshly built arrays.
        /// </summary>
        private void InitEquationTemplates()
        {
            _gTemplateName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "fence"
            },
            new EqMapRecord
            {
                id = 1,
                name = "radical"
            },
            new EqMapRecord
            {
                id = 2,
                name = "subscript"
            },
            new EqMapRecord
            {
                id = 3,
                name = "summation"
            },
            new EqMapRecord
            {
                id = 4,
                name = "integral"
            },
            new EqMapRecord
            {
                id = 5,
                name = "lines"
            },
            new EqMapRecord
            {
                id = 6,
                name = "arrows"
            },
            new EqMapRecord
            {
                id = 101,
                name = "product"
            },
            new EqMapRecord
            {
                id = 102,
                name = "coproduct"
            },
            new EqMapRecord
            {
                id = 103,
                name = "intersection"
            },
            new EqMapRecord
            {
                id = 104,
                name = "union"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gStyleName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = -1,
                name = "text"
            },
            new EqMapRecord
            {
                id = -2,
                name = "function"
            },
            new EqMapRecord
            {
                id = -3,
                name = "variable"
            },
            new EqMapRecord
            {
                id = -4,
                name = "lcgreek"
            },
            new EqMapRecord
            {
                id = -5,
                name = "ucgreek"
            },
            new EqMapRecord
            {
                id = -6,
                name = "symbols"
            },
            new EqMapRecord
            {
                id = -7,
                name = "matrix-vector"
            },
            new EqMapRecord
            {
                id = -8,
                name = "number"
            },
            new EqMapRecord
            {
                id = -9,
                name = "private"
            },
            new EqMapRecord
            {
                id = -10,
                name = "greek"
            },
            new EqMapRecord
            {
                id = -11,
                name = "math"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gStyleSize = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "default"
            },
            new EqMapRecord
            {
                id = -1,
                name = "full"
            },
            new EqMapRecord
            {
                id = -2,
                name = "subscript"
            },
            new EqMapRecord
            {
                id = -3,
                name = "small-subscript"
            },
            new EqMapRecord
            {
                id = -4,
                name = "symbol"
            },
            new EqMapRecord
            {
                id = -5,
                name = "small-symbol"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            // Any change to a table here must also be made to the constructor's copy, because
            // which copy is in use depends on whether Load has reached this call.
            _gFenceSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "parentheses"
            },
            new EqMapRecord
            {
                id = 1,
                name = "brackets"
            },
            new EqMapRecord
            {
                id = 2,
                name = "braces"
            },
            new EqMapRecord
            {
                id = 3,
                name = "angle-brackets"
            },
            new EqMapRecord
            {
                id = 4,
                name = "vertical-bars"
            },
            new EqMapRecord
            {
                id = 5,
                name = "double-vertical-bars"
            },
            new EqMapRecord
            {
                id = 6,
                name = "floor-brackets"
            },
            new EqMapRecord
            {
                id = 7,
                name = "ceiling-brackets"
            },
            new EqMapRecord
            {
                id = 8,
                name = "left-brackets"
            },
            new EqMapRecord
            {
                id = 9,
                name = "right-brackets"
            },
            new EqMapRecord
            {
                id = 10,
                name = "right-left-brackets"
            },
            new EqMapRecord
            {
                id = 11,
                name = "bracket-parenthesis"
            },
            new EqMapRecord
            {
                id = 12,
                name = "parenthesis-bracket"
            },
            new EqMapRecord
            {
                id = 13,
                name = "over-brace"
            },
            new EqMapRecord
            {
                id = 14,
                name = "under-brace"
            },
            new EqMapRecord
            {
                id = 15,
                name = "left-parenthesis"
            },
            new EqMapRecord
            {
                id = 16,
                name = "right-parenthesis"
            },
            new EqMapRecord
            {
                id = 17,
                name = "left-bracket"
            },
            new EqMapRecord
            {
                id = 18,
                name = "right-bracket"
            },
            new EqMapRecord
            {
                id = 19,
                name = "left-brace"
            },
            new EqMapRecord
            {
                id = 20,
                name = "right-brace"
            },
            new EqMapRecord
            {
                id = 21,
                name = "left-angle-bracket"
            },
            new EqMapRecord
            {
                id = 22,
                name = "right-angle-bracket"
            },
            new EqMapRecord
            {
                id = 23,
                name = "left-vertical-bar"
            },
            new EqMapRecord
            {
                id = 24,
                name = "right-vertical-bar"
            },
            new EqMapRecord
            {
                id = 25,
                name = "left-double-vertical-bar"
            },
            new EqMapRecord
            {
                id = 26,
                name = "right-double-vertical-bar"
            },
            new EqMapRecord
            {
                id = 27,
                name = "vertical-angle-bracket"
            },
            new EqMapRecord
            {
                id = 28,
                name = "angle-vertical-bracket"
            },
            new EqMapRecord
            {
                id = 29,
                name = "angle-vertical-angle-bracket"
            },
            new EqMapRecord
            {
                id = 30,
                name = "arc-over"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gRadicalSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "fraction"
            },
            new EqMapRecord
            {
                id = 1,
                name = "small-fraction"
            },
            new EqMapRecord
            {
                id = 2,
                name = "diagonal-fraction"
            },
            new EqMapRecord
            {
                id = 3,
                name = "small-diagonal-fraction"
            },
            new EqMapRecord
            {
                id = 4,
                name = "slash-fraction"
            },
            new EqMapRecord
            {
                id = 5,
                name = "square-root"
            },
            new EqMapRecord
            {
                id = 6,
                name = "nth-root"
            },
            new EqMapRecord
            {
                id = 7,
                name = "division"
            },
            new EqMapRecord
            {
                id = 8,
                name = "division-quotient"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gSubscriptSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "superscript"
            },
            new EqMapRecord
            {
                id = 1,
                name = "subscript"
            },
            new EqMapRecord
            {
                id = 2,
                name = "super-subscript"
            },
            new EqMapRecord
            {
                id = 3,
                name = "left-superscript"
            },
            new EqMapRecord
            {
                id = 4,
                name = "left-subscript"
            },
            new EqMapRecord
            {
                id = 5,
                name = "left-super-subscript"
            },
            new EqMapRecord
            {
                id = 6,
                name = "overscript"
            },
            new EqMapRecord
            {
                id = 7,
                name = "underscript"
            },
            new EqMapRecord
            {
                id = 8,
                name = "over-underscript"
            },
            new EqMapRecord
            {
                id = 9,
                name = "large-superscript"
            },
            new EqMapRecord
            {
                id = 10,
                name = "large-subscript"
            },
            new EqMapRecord
            {
                id = 11,
                name = "large-super-subscript"
            },
            new EqMapRecord
            {
                id = 12,
                name = "large-overscript"
            },
            new EqMapRecord
            {
                id = 13,
                name = "large-underscript"
            },
            new EqMapRecord
            {
                id = 14,
                name = "large-over-underscript"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gSummationSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "none"
            },
            new EqMapRecord
            {
                id = 1,
                name = "underscript"
            },
            new EqMapRecord
            {
                id = 2,
                name = "over-underscript"
            },
            new EqMapRecord
            {
                id = 3,
                name = "subscript"
            },
            new EqMapRecord
            {
                id = 4,
                name = "super-subscript"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gIntegralSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "indefinite"
            },
            new EqMapRecord
            {
                id = 1,
                name = "over-underscript"
            },
            new EqMapRecord
            {
                id = 2,
                name = "super-subscript"
            },
            new EqMapRecord
            {
                id = 3,
                name = "underscript"
            },
            new EqMapRecord
            {
                id = 4,
                name = "subscript"
            },
            new EqMapRecord
            {
                id = 5,
                name = "double"
            },
            new EqMapRecord
            {
                id = 6,
                name = "double-underscript"
            },
            new EqMapRecord
            {
                id = 7,
                name = "double-subscript"
            },
            new EqMapRecord
            {
                id = 8,
                name = "triple"
            },
            new EqMapRecord
            {
                id = 9,
                name = "triple-underscript"
            },
            new EqMapRecord
            {
                id = 10,
                name = "triple-subscript"
            },
            new EqMapRecord
            {
                id = 11,
                name = "contour"
            },
            new EqMapRecord
            {
                id = 12,
                name = "contour-underscript"
            },
            new EqMapRecord
            {
                id = 13,
                name = "contour-subscript"
            },
            new EqMapRecord
            {
                id = 14,
                name = "area"
            },
            new EqMapRecord
            {
                id = 15,
                name = "area-underscript"
            },
            new EqMapRecord
            {
                id = 16,
                name = "area-subscript"
            },
            new EqMapRecord
            {
                id = 17,
                name = "volume"
            },
            new EqMapRecord
            {
                id = 18,
                name = "volume-underscript"
            },
            new EqMapRecord
            {
                id = 19,
                name = "volume-subscript"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gLineSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "single"
            },
            new EqMapRecord
            {
                id = 1,
                name = "double"
            },
            new EqMapRecord
            {
                id = 2,
                name = "under-single"
            },
            new EqMapRecord
            {
                id = 3,
                name = "under-double"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gArrowSubType = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "under-right"
            },
            new EqMapRecord
            {
                id = 1,
                name = "under-left"
            },
            new EqMapRecord
            {
                id = 2,
                name = "under-both"
            },
            new EqMapRecord
            {
                id = 3,
                name = "over-right"
            },
            new EqMapRecord
            {
                id = 4,
                name = "over-left"
            },
            new EqMapRecord
            {
                id = 5,
                name = "over-both"
            },
            new EqMapRecord
            {
                id = 6,
                name = "small-right"
            },
            new EqMapRecord
            {
                id = 7,
                name = "small-both"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gAccentName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 14,
                name = "strike-thru"
            },
            new EqMapRecord
            {
                id = 15,
                name = "slash"
            },
            new EqMapRecord
            {
                id = 16,
                name = "prime"
            },
            new EqMapRecord
            {
                id = 17,
                name = "double-prime"
            },
            new EqMapRecord
            {
                id = 18,
                name = "triple-prime"
            },
            new EqMapRecord
            {
                id = 19,
                name = "star"
            },
            new EqMapRecord
            {
                id = 20,
                name = "dot"
            },
            new EqMapRecord
            {
                id = 21,
                name = "double-dot"
            },
            new EqMapRecord
            {
                id = 22,
                name = "triple-dot"
            },
            new EqMapRecord
            {
                id = 23,
                name = "overbar"
            },
            new EqMapRecord
            {
                id = 24,
                name = "hat"
            },
            new EqMapRecord
            {
                id = 25,
                name = "tilde"
            },
            new EqMapRecord
            {
                id = 26,
                name = "right-arrow"
            },
            new EqMapRecord
            {
                id = 27,
                name = "left-arrow"
            },
            new EqMapRecord
            {
                id = 28,
                name = "both-arrow"
            },
            new EqMapRecord
            {
                id = 29,
                name = "right-harpoon"
            },
            new EqMapRecord
            {
                id = 30,
                name = "left-harpoon"
            },
            new EqMapRecord
            {
                id = 31,
                name = "frown"
            },
            new EqMapRecord
            {
                id = 32,
                name = "smile"
            },
            new EqMapRecord
            {
                id = 33,
                name = "back-prime"
            },
            new EqMapRecord
            {
                id = 34,
                name = "question-mark"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gSpaceName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 4,
                name = "zero"
            },
            new EqMapRecord
            {
                id = 5,
                name = "point"
            },
            new EqMapRecord
            {
                id = 6,
                name = "thin"
            },
            new EqMapRecord
            {
                id = 7,
                name = "thick"
            },
            new EqMapRecord
            {
                id = 8,
                name = "em"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gAlignmentName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "left"
            },
            new EqMapRecord
            {
                id = 1,
                name = "center"
            },
            new EqMapRecord
            {
                id = 2,
                name = "right"
            },
            new EqMapRecord
            {
                id = 3,
                name = "equals"
            },
            new EqMapRecord
            {
                id = 4,
                name = "decimal"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gVAlignmentName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 5,
                name = "top"
            },
            new EqMapRecord
            {
                id = 6,
                name = "baseline"
            },
            new EqMapRecord
            {
                id = 7,
                name = "bottom"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gMatrixBorderName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 1,
                name = "single"
            },
            new EqMapRecord
            {
                id = 2,
                name = "double"
            },
            new EqMapRecord
            {
                id = 3,
                name = "dashed"
            },
            new EqMapRecord
            {
                id = 4,
                name = "dotted"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gPrefFontName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "text"
            },
            new EqMapRecord
            {
                id = 1,
                name = "function"
            },
            new EqMapRecord
            {
                id = 2,
                name = "variable"
            },
            new EqMapRecord
            {
                id = 3,
                name = "greek-lc"
            },
            new EqMapRecord
            {
                id = 4,
                name = "greek-uc"
            },
            new EqMapRecord
            {
                id = 5,
                name = "symbol"
            },
            new EqMapRecord
            {
                id = 6,
                name = "matrix-vector"
            },
            new EqMapRecord
            {
                id = 7,
                name = "numeric"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
            _gPrefSizeName = new EqMapRecord[]
            {
            new EqMapRecord
            {
                id = 0,
                name = "full"
            },
            new EqMapRecord
            {
                id = 1,
                name = "subscript"
            },
            new EqMapRecord
            {
                id = 2,
                name = "small-subscript"
            },
            new EqMapRecord
            {
                id = 3,
                name = "symbol"
            },
            new EqMapRecord
            {
                id = 4,
                name = "small-symbol"
            },
            new EqMapRecord
            {
                id = -1,
                name = ""
            }
            };
        }

        /// <summary>
        /// Decodes a picture object's block: a four-byte data size, a 14-byte file header, then
        /// either a 40-byte header and image bytes or four metafile values and metafile bytes,
        /// depending on the header's type field. A size of zero or less ends parsing before the
        /// header is read. All reads go through a MemoryStream over the given block.
        /// </summary>
        private void ParseEVPictureObject(byte[] EVPictureBlock, short objectType)
        {
            MemoryStream memoryStream = new MemoryStream(EVPictureBlock);
            byte[] bytes = new byte[4];
            memoryStream.Read(bytes, 0, 4);
            ExamViewTestV1.WPPictureRecord wPPictureRecord = default(ExamViewTestV1.WPPictureRecord);
            wPPictureRecord.dataSize = BitConverter.ToInt32(bytes, 0);

            if (wPPictureRecord.dataSize <= 0L)
            {
                return;
            }

            bytes = new byte[2];
            memoryStream.Read(bytes, 0, 2);
            wPPictureRecord.bitmapHeader.bfType = BitConverter.ToInt16(bytes, 0);
            bytes = new byte[4];
            memoryStream.Read(bytes, 0, 4);
            wPPictureRecord.bitmapHeader.bfSize = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[2];
            memoryStream.Read(bytes, 0, 2);
            wPPictureRecord.bitmapHeader.bfReserved1 = BitConverter.ToInt16(bytes, 0);
            bytes = new byte[2];
            memoryStream.Read(bytes, 0, 2);
            wPPictureRecord.bitmapHeader.bfReserved2 = BitConverter.ToInt16(bytes, 0);
            bytes = new byte[4];
            memoryStream.Read(bytes, 0, 4);
            wPPictureRecord.bitmapHeader.bfOffBits = BitConverter.ToInt32(bytes, 0);

            // A type of 19778 selects the bitmap layout and any other value selects the metafile
            // layout. The bitmap branch stops when dataSize is no more than the 14 header bytes.
            if (wPPictureRecord.bitmapHeader.bfType == 19778)
            {
                long remaining = wPPictureRecord.dataSize - 14L;

                if (remaining <= 0L)
                {
                    return;
                }

                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biSize = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biWidth = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biHeight = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                wPPictureRecord.pDIB.biPlanes = BitConverter.ToUInt16(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                wPPictureRecord.pDIB.biBitCount = BitConverter.ToUInt16(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biCompression = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biSizeImage = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biXPelsPerMeter = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biYPelsPerMeter = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biClrUsed = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                memoryStream.Read(bytes, 0, 4);
                wPPictureRecord.pDIB.biClrImportant = BitConverter.ToUInt32(bytes, 0);
                // Four more bytes are read after the 40-byte header, before the image data. The
                // image length comes from biSizeImage, capped to the bytes left in the block. For
                // example, the image starts at block offset 4 + 14 + 40 + 4 = 62.
                memoryStream.Read(bytes, 0, 4);
                bytes = new byte[BoundedLength((long)wPPictureRecord.pDIB.biSizeImage, memoryStream)];
                memoryStream.Read(bytes, 0, bytes.Length);
            }
            else
            {
                // These four Int16 values follow the 14 header bytes already read, starting at
                // block offset 18. The remaining length is dataSize minus the 4-byte size and
                // these 8 bytes, so a dataSize of 112 asks for 100 bytes, capped to what the block
                // holds.
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                wPPictureRecord.metaFilePict.mm = BitConverter.ToInt16(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                wPPictureRecord.metaFilePict.xExt = BitConverter.ToInt16(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                wPPictureRecord.metaFilePict.yExt = BitConverter.ToInt16(bytes, 0);
                bytes = new byte[2];
                memoryStream.Read(bytes, 0, 2);
                wPPictureRecord.metaFilePict.hMF = BitConverter.ToInt16(bytes, 0);
                bytes = new byte[BoundedLength(wPPictureRecord.dataSize - 4L - 8L, memoryStream)];
                memoryStream.Read(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// Reads a field object: two Int16 values, a 21-byte name buffer passed through
        /// ConvertByteArrayToString and GetString, and one more byte, 26 bytes in all.
        /// </summary>
        private void ParseEVFieldObject(byte[] EVFieldBlock)
        {
            MemoryStream memoryStream = new MemoryStream(EVFieldBlock);
            byte[] bytes = new byte[2];
            memoryStream.Read(bytes, 0, 2);
            ExamViewTestV1.WPFieldRecord wPFieldRecord;
            wPFieldRecord.fieldID = BitConverter.ToInt16(bytes, 0);
            memoryStream.Read(bytes, 0, 2);
            wPFieldRecord.justification = BitConverter.ToInt16(bytes, 0);
            bytes = new byte[21];
            memoryStream.Read(bytes, 0, 21);
            wPFieldRecord.fieldName = GetString(ConvertByteArrayToString(bytes));
            memoryStream.Read(bytes, 0, 1);
        }

        /// <summary>
        /// Parses one pile of a template. Both cursors skip two bytes at the start of the pile,
        /// then ParseEquationText reads up to the pile's end-of-slot code. The result counts every
        /// byte consumed, the two skipped ones included, so the caller can move index and
        /// textOffset by the same amount. For example, a pile with 5 text bytes plus its closing 0
        /// returns 2 + 6 = 8.
        /// </summary>
        private int ParseEquationPile(MemoryStream msEq, byte[] EquationText, int index, int textOffset, int i)
        {
            int startOffset = textOffset;
            textOffset += 2;
            index += 2;
            textOffset += ParseEquationText(msEq, EquationText, index, textOffset);
            return textOffset - startOffset;
        }

        /// <summary>
        /// A linear scan that returns the name of the first entry with the given id. It returns
        /// null when the map is null, when no entry matches, or when a null name is reached first.
        /// Empty-named closing entries are still compared, so looking up -1 in _gTemplateName
        /// returns the empty string, while 7 returns null.
        /// </summary>
        private string _LookupNameFromID(ExamViewTestV1.EqMapRecord[] map, int id)
        {
            for (int i = 0; map != null && i < map.Length && map[i].name != null; i++)
            {
                if (map[i].id == id)
                {
                    return map[i].name;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks equation byte codes from index in EquationText while textOffset tracks the same
        /// byte in msEq. The callers start both cursors on the same byte, and every case except the
        /// final 0 moves both by the same amount. The result is the distance textOffset moved,
        /// which counts the closing 0. Template codes recurse through ParseEquationPile, so a
        /// nested template is consumed whole before the walk goes on.
        /// </summary>
        private int ParseEquationText(MemoryStream msEq, byte[] EquationText, int index, int textOffset)
        {
            int startOffset = textOffset;
            ExamViewTestV1.EqMapRecord[] map = null;
            bool endOfSlot = false;
            int charCount = 0;

            while (!endOfSlot)
            {
                // charCount counts the run of ordinary characters since the last structural code
                // and is reset when one of the codes 0, 1, 9, 10, 11 or 13 comes up.
                if (EquationText[index] == 0 || EquationText[index] == 1 || EquationText[index] == 10 || EquationText[index] == 11 || EquationText[index] == 9 || EquationText[index] == 13)
                {
                    if (charCount > 0)
                    {
                        charCount = 0;
                    }
                }

                switch (EquationText[index])
                {
                    // Style change: one code byte, then a record whose first six bytes hold the
                    // master index, override index and size. Both cursors move 1 + 12 = 13 bytes
                    // in total.
                    case 9:
                        {
                            index++;
                            textOffset++;
                            int styleRecordSize = 12;
                            msEq.Seek(textOffset, SeekOrigin.Begin);
                            byte[] bytes = new byte[2];
                            msEq.Read(bytes, 0, 2);
                            int masterDataIndex = BitConverter.ToInt16(bytes, 0);
                            msEq.Read(bytes, 0, 2);
                            int overrideDataIndex = BitConverter.ToInt16(bytes, 0);
                            msEq.Read(bytes, 0, 2);
                            int size = BitConverter.ToInt16(bytes, 0);
                            index += styleRecordSize;
                            textOffset += styleRecordSize;
                            break;
                        }

                    // Variable: the name starts after the code byte. A 256-byte window is read
                    // from msEq, and the name's length plus its terminator sets the advance. For
                    // example, the name x moves both cursors 1 + 2 = 3 bytes.
                    case 10:
                        {
                            textOffset++;
                            msEq.Seek(textOffset, SeekOrigin.Begin);
                            byte[] bytes = new byte[256];
                            msEq.Read(bytes, 0, 256);
                            string variableName = this.GetString(ConvertByteArrayToString(bytes));
                            int nameLength = variableName.Length + 1;
                            textOffset += nameLength;
                            index += nameLength;
                            index++;
                            break;
                        }

                    // Shape: one code byte and a four-byte value, so both cursors move five bytes.
                    // index is moved by the distance from shapeStart so that the two cursors stay
                    // equal.
                    case 11:
                        {
                            int shapeStart = textOffset;
                            textOffset++;
                            msEq.Seek(textOffset, SeekOrigin.Begin);
                            byte[] bytes = new byte[4];
                            msEq.Read(bytes, 0, 4);
                            int shapeValue = BitConverter.ToInt32(bytes, 0);
                            textOffset += 4;
                            index += textOffset - shapeStart;
                            break;
                        }

                    // Carriage return is a single byte with no payload.
                    case 13:
                        {
                            index++;
                            textOffset++;
                            break;
                        }

                    default:
                        {
                            switch (EquationText[index])
                            {
                                // End of slot: only textOffset moves, and the loop stops. Because
                                // the returned length includes this byte, a pile caller steps past
                                // it on both cursors.
                                case 0:
                                    {
                                        textOffset++;
                                        endOfSlot = true;
                                        break;
                                    }

                                // Template: after the code byte, msEq holds a 10-byte header of
                                // size, pile count, type and extra size. The type's low 16 bits
                                // give the kind and its high 16 bits the subtype. For example,
                                // type 0x00060001 is kind 1 with subtype 6, which the radical
                                // table names nth-root.
                                case 1:
                                    {
                                        int templateStart = textOffset;
                                        textOffset++;
                                        index++;
                                        msEq.Seek(textOffset, SeekOrigin.Begin);
                                        byte[] bytes = new byte[2];
                                        msEq.Read(bytes, 0, 2);
                                        short defaultSize = BitConverter.ToInt16(bytes, 0);
                                        bytes = new byte[2];
                                        msEq.Read(bytes, 0, 2);
                                        short numPiles = BitConverter.ToInt16(bytes, 0);
                                        bytes = new byte[4];
                                        msEq.Read(bytes, 0, 4);
                                        int templateType = BitConverter.ToInt32(bytes, 0);
                                        bytes = new byte[2];
                                        msEq.Read(bytes, 0, 2);
                                        short extraInfoSize = BitConverter.ToInt16(bytes, 0);
                                        int templateKind = templateType & 0xFFFF;
                                        int subType = (templateType >> 16) & 0xFFFF;

                                        // The kind selects the subtype table. Kind 8 instead reads
                                        // a matrix record from the same stream position, and any
                                        // kind not listed gets a null map.
                                        switch (templateKind)
                                        {
                                            case 0:
                                                map = _gFenceSubType;
                                                break;

                                            case 1:
                                                map = _gRadicalSubType;
                                                break;

                                            case 2:
                                                map = _gSubscriptSubType;
                                                break;

                                            case 3:
                                                map = _gSummationSubType;
                                                break;

                                            case 4:
                                                map = _gIntegralSubType;
                                                break;

                                            case 5:
                                                map = _gLineSubType;
                                                break;

                                            case 6:
                                                map = _gArrowSubType;
                                                break;

                                            // The matrix values are read in order: four Int16
                                            // values, two four-byte flags, a four-byte colour, a
                                            // 26-byte style buffer, two bytes that are passed
                                            // over, and 26 Int16 positions. These reads move only
                                            // msEq. The cursors move by extraInfoSize + 16 below,
                                            // not by the bytes read here.
                                            case 8:
                                                {
                                                    map = null;
                                                    bytes = new byte[4];
                                                    msEq.Read(bytes, 0, 2);
                                                    short columnAlign = BitConverter.ToInt16(bytes, 0);
                                                    msEq.Read(bytes, 0, 2);
                                                    short rowAlign = BitConverter.ToInt16(bytes, 0);
                                                    msEq.Read(bytes, 0, 2);
                                                    short numColumns = BitConverter.ToInt16(bytes, 0);
                                                    msEq.Read(bytes, 0, 2);
                                                    short numRows = BitConverter.ToInt16(bytes, 0);
                                                    msEq.Read(bytes, 0, 4);
                                                    bool equalColumnWidths = BitConverter.ToInt32(bytes, 0) > 0;
                                                    msEq.Read(bytes, 0, 4);
                                                    bool equalRowHeights = BitConverter.ToInt32(bytes, 0) > 0;
                                                    msEq.Read(bytes, 0, 4);
                                                    int lineColor = BitConverter.ToInt32(bytes, 0);
                                                    bytes = new byte[26];
                                                    msEq.Read(bytes, 0, 26);
                                                    string lineStyle = this.ConvertByteArrayToString(bytes);
                                                    bytes = new byte[2];
                                                    msEq.Read(bytes, 0, 2);
                                                    short[] linePosition = new short[26];
                                                    bytes = new byte[2];

                                                    for (short position = 0; position < 26; position += 1)
                                                    {
                                                        msEq.Read(bytes, 0, 2);
                                                        linePosition[position] = BitConverter.ToInt16(bytes, 0);
                                                    }

                                                    break;
                                                }

                                            default:
                                                map = null;
                                                break;
                                        }

                                        // The template takes the code byte, 16 fixed bytes and
                                        // extraInfoSize bytes, and both cursors skip all of it
                                        // before the piles. For example, with extraInfoSize 0 the
                                        // first pile starts 17 bytes after the template code.
                                        textOffset += extraInfoSize + 16;
                                        index += extraInfoSize + 16;

                                        // Kind 8 has no subtype table and no entry in
                                        // _gTemplateName, so the names are looked up only for the
                                        // other kinds. A kind with a null map gets a null subtype
                                        // name.
                                        if (templateKind != 8)
                                        {
                                            string templateName = _LookupNameFromID(_gTemplateName, templateKind);
                                            string subTypeName = this._LookupNameFromID(map, subType);
                                        }

                                        // The piles are parsed one after another from the position
                                        // after the template header. Each pile's full length,
                                        // terminator included, moves both cursors, so the next
                                        // pile starts straight after it.
                                        for (int pile = 1; pile <= numPiles; pile++)
                                        {
                                            int pileLength = ParseEquationPile(msEq, EquationText, index, textOffset, pile);
                                            textOffset += pileLength;
                                            index += pileLength;
                                        }

                                        break;
                                    }

                                // Any other byte is an ordinary one-byte character.
                                default:
                                    {
                                        charCount++;
                                        textOffset++;
                                        index++;
                                        break;
                                    }
                            }

                            break;
                        }
                }
            }

            return textOffset - startOffset;
        }

        /// <summary>
        /// Decodes an equation object's block in three parts. First a fixed prologue: text length,
        /// 8 reserved bytes, a sized data area, an extra size and the 18-byte packed header. Then
        /// the equation text, walked by ParseEquationText. Then a preference record placed straight
        /// after the text. The number of text bytes consumed is what locates the preferences, so
        /// any change to how the text walker counts bytes changes where the preferences are read.
        /// </summary>
        private void ParseEVEquationObject(byte[] EqBlock)
        {
            var msEq = new MemoryStream(EqBlock);
            var bytes = new byte[4];
            msEq.Read(bytes, 0, 4);
            byte[] eqText;
            int eqTextLength = BitConverter.ToInt32(bytes, 0);
            int reservedSize = 8;
            bytes = new byte[reservedSize];
            msEq.Read(bytes, 0, reservedSize);
            bytes = new byte[4];
            msEq.Read(bytes, 0, 4);
            int dataSize = BitConverter.ToInt32(bytes, 0);
            // The data area is passed over by reading dataSize bytes, capped to what remains.
            bytes = new byte[BoundedLength(dataSize, msEq)];
            msEq.Read(bytes, 0, bytes.Length);
            bytes = new byte[4];
            msEq.Read(bytes, 0, 4);
            int extraSize = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[4];
            msEq.Read(bytes, 0, 4);
            ExamViewTestV1.EquationPackedHeaderRecord equationPackedHeaderRecord;
            equationPackedHeaderRecord.size = BitConverter.ToInt32(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.textLength = BitConverter.ToInt16(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.numPiles = BitConverter.ToInt16(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.numSlots = BitConverter.ToInt16(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.numTemplates = BitConverter.ToInt16(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.numStyles = BitConverter.ToInt16(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.alignment = BitConverter.ToInt16(bytes, 0);
            msEq.Read(bytes, 0, 2);
            equationPackedHeaderRecord.baseline = BitConverter.ToInt16(bytes, 0);
            int index = 0;
            // textOffset is the msEq position where the text starts, 4 + 8 + 4 + dataSize + 4 + 18
            // = 38 + dataSize, and index 0 points at the same byte in the eqText copy, so the two
            // cursors start in step.
            int textOffset = (int)msEq.Position;
            int prefOffset = 0;
            eqText = new byte[BoundedLength(eqTextLength, msEq)];
            msEq.Read(eqText, 0, eqText.Length);
            // The result is the number of text bytes consumed, not a position in msEq.
            textOffset = this.ParseEquationText(msEq, eqText, index, textOffset);
            prefOffset += textOffset;
            // Adds back the prologue sizes: 4 + dataSize + 8 + 4 + 18 + 4 equals the text start,
            // so prefOffset is the first byte after the text. For example, dataSize 10 and 20 text
            // bytes give 20 + 48 = 68.
            prefOffset += 4 + dataSize + reservedSize + 4 + 18 + 4;
            // The four bytes at prefOffset are read and passed over before the spacing values.
            msEq.Seek(prefOffset, SeekOrigin.Begin);
            bytes = new byte[4];
            msEq.Read(bytes, 0, 4);
            ExamViewTestV1.EqPackedPrefRecord eqPackedPrefRecord = default(ExamViewTestV1.EqPackedPrefRecord);
            // Nineteen spacing values, one per EQ_SPACING id, and five sizes, one per entry of
            // _gPrefSizeName.
            eqPackedPrefRecord.defaultSpacing = new short[19];
            eqPackedPrefRecord.defaultSize = new short[5];

            for (int i = 0; i < 19; i++)
            {
                bytes = new byte[2];
                msEq.Read(bytes, 0, 2);
                eqPackedPrefRecord.defaultSpacing[i] = BitConverter.ToInt16(bytes, 0);
            }

            for (int j = 0; j < 5; j++)
            {
                bytes = new byte[2];
                msEq.Read(bytes, 0, 2);
                eqPackedPrefRecord.defaultSize[j] = BitConverter.ToInt16(bytes, 0);
            }

            // Nine style records of four Int16 values each. Bold and italic are true only for
            // positive values.
            eqPackedPrefRecord.defaultStyleData = new EqPackedStyleDataRecord[9];

            for (int k = 0; k < 9; k++)
            {
                bytes = new byte[2];
                msEq.Read(bytes, 0, 2);
                eqPackedPrefRecord.defaultStyleData[k].nameOffset = BitConverter.ToInt16(bytes, 0);
                msEq.Read(bytes, 0, 2);
                eqPackedPrefRecord.defaultStyleData[k].charSet = BitConverter.ToInt16(bytes, 0);
                msEq.Read(bytes, 0, 2);
                eqPackedPrefRecord.defaultStyleData[k].isBold = (BitConverter.ToInt16(bytes, 0) > 0);
                msEq.Read(bytes, 0, 2);
                eqPackedPrefRecord.defaultStyleData[k].isItalic = (BitConverter.ToInt16(bytes, 0) > 0);
            }

            bytes = new byte[2];
            msEq.Read(bytes, 0, 2);
            eqPackedPrefRecord.defaultZoom = BitConverter.ToInt16(bytes, 0);
            // A 288-byte buffer holds the font names. Each style's name is the substring that
            // starts at its nameOffset, so the offsets index into the converted string.
            bytes = new byte[288];
            msEq.Read(bytes, 0, 288);
            eqPackedPrefRecord.fontName = this.ConvertByteArrayToString(bytes);
            string[] styleFontNames = new string[9];

            for (int l = 0; l < 9; l++)
            {
                styleFontNames[l] = this.GetString(eqPackedPrefRecord.fontName.Substring(eqPackedPrefRecord.defaultStyleData[l].nameOffset));
            }
        }
    }
}
