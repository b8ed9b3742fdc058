/*
 * Reads a binary question bank into memory: a header of bank settings, then fixed-size question,
 * narrative and matching-group records whose stored offsets point at string blocks and rich-text
 * blocks elsewhere in the stream. Load drives the whole read, keeping the position of the next
 * fixed record in a local counter and seeking away to each referenced block, which ReadWPData
 * decodes into a header, computed section offsets and an object table. Embedded objects that carry
 * data are copied out and passed by type to the picture, equation or graph parser; equation slots
 * are walked by ParseEquationText and ParseEquationPile calling each other, with template codes
 * turned into names through the id-to-name tables. Per-record values go into instance fields that
 * each record overwrites, and several stored sizes and counts are checked against the available
 * data, with InvalidDataException thrown on overrun.
 */
using System;
using System.IO;
using garviNo;
using SteamPunk.HostSystemUtility;

namespace garviNo.ExamViewContent
{
	/// <summary>
	/// Adds a Load override that reads one bank layout from a BinaryReader. Header values land in
	/// fields such as bankId and subtitle, which BankId and Subtitle expose. The private methods
	/// below read the referenced records, blocks and objects, and throw InvalidDataException when a
	/// stored size or count overruns its data.
	/// </summary>
	class ExamViewBankV36 : ExamViewContentContainer
	{
		/// <summary>
		/// Font description read in fixed-width form in two layouts. Load reads five of these from
		/// the bank header with a two-byte gap before textFace. ParseEVGraphObject reads the same
		/// fields with the gap after textFace and another after textColor. Values read as 1, 2 or 4
		/// bytes are widened into these larger field types.
		/// </summary>
		public struct gFont
		{
			public UInt16	dataMask;
			public string	fontName;
			public byte		pitchAndFamily;
			public byte		charSet;
			public byte		outPrecision;
			public UInt64	textFace;
			public UInt64	textMask;
			public UInt16	pointSize;
			public UInt64	textColor;
		};

		/// <summary>
		/// Holds the 40 bytes of bitmap header fields that ParseEVPictureObject and the picture
		/// case of ParseEVGraphObject read in declaration order. Four-byte values go into the wider
		/// 64-bit fields. ParseEVPictureObject bounds-checks biSizeImage against the object block
		/// before reading that many image bytes.
		/// </summary>
		public struct PDIB
		{
			public UInt64 biSize;
			public Int64 biWidth;
			public Int64 biHeight;
			public UInt16 biPlanes;
			public UInt16 biBitCount;
			public UInt64 biCompression;
			public UInt64 biSizeImage;
			public Int64 biXPelsPerMeter;
			public Int64 biYPelsPerMeter;
			public UInt64 biClrUsed;
			public UInt64 biClrImportant;
		};

		public struct BimodalTag
		{
			public int answer;
			public int scramble;
			public int choices;
			public int columns;
			public int displayMode;
			public Int64 answerHeight;
		};

		public struct CaseTag
		{
			public Int64 answerHeight;
		};

		public struct CompletionTag
		{
			public Int64 answerHeight;
		};

		/// <summary>
		/// Read by the EQ_TEMPLATE_MATRIX case of ParseEquationText from the template's extra data.
		/// The layout is seven int32 values, a 26-byte lineStyle, two skipped bytes and 26 int32
		/// linePosition entries, 28 + 26 + 2 + 104 = 160 bytes in all.
		/// </summary>
		public struct EquationMatrixTemplateRecord
		{
			public int columnAlign;
			public int rowAlign;
			public int numColumns;
			public int numRows;
			public bool equalColumnWidths;
			public bool equalRowHeights;
			public Int64 lineColor;
			public string lineStyle;
			public int[] linePosition;
		};

		/// <summary>
		/// Read by ParseEVEquationObject from bytes 4 to 31 of an equation block: six int32 values,
		/// then two int16 values. The slot text that ParseEquationText walks therefore starts at
		/// byte 32.
		/// </summary>
		public struct EquationPackedHeaderRecord
		{
			public Int64 size;
			public int textLength;
			public int numPiles;
			public int numSlots;
			public int numTemplates;
			public int numStyles;
			public Int16 alignment;
			public Int16 numVariables;
		};

		/// <summary>
		/// Twelve-byte record that follows each EQ_CODE_STYLECHANGE code. ParseEquationText skips
		/// the code byte plus these 12 bytes, 13 in all.
		/// </summary>
		public struct EquationPackedStyleRecord
		{
			public int masterDataIndex;
			public int overrideDataIndex;
			public int size;
		};

		/// <summary>
		/// Sixteen-byte record that follows each EQ_CODE_TEMPLATE code. templateType packs the
		/// template kind in its low 16 bits and the subtype in its high 16 bits. extraInfoSize is
		/// the number of bytes between this record and the template's first pile.
		/// </summary>
		public struct EquationPackedTemplateRecord
		{
			public int defaultSize;
			public int numPiles;
			public Int64 templateType;
			public int extraInfoSize;
		};

		/// <summary>
		/// Pairs a numeric code with a name. Each _g table below is an array of these ending in an
		/// entry with id -1 and an empty name, and _LookupNameFromID searches them.
		/// </summary>
		public struct EqMapRecord
		{
			public EqMapRecord(int id, string name)
			{
				this.name = name;
				this.id = id;
			}

			public int id;
			public string name;
		};

		public struct EqMapPointer
		{
			public EqMapPointer(int id, string name)
			{
				this.name = name;
				this.id = id;
			}

			public int id;
			public string name;
		};

		/// <summary>
		/// Filled by ParseEVEquationObject from the block starting size + 8 bytes into an equation
		/// object. It holds 19 spacing values, 5 sizes, 9 style records, a zoom value and a
		/// 288-byte name area. The style records index into that name area through nameOffset.
		/// </summary>
		public struct EqPackedPrefRecord
		{
			public int[] defaultSpacing;
			public int[] defaultSize;
			public EqPackedStyleDataRecord[] defaultStyleData;
			public int defaultZoom;
			public string fontName;
		};

		/// <summary>
		/// Four int32 values per record. isBold and isItalic are true only for positive values, and
		/// nameOffset is a character index into EqPackedPrefRecord.fontName.
		/// </summary>
		public struct EqPackedStyleDataRecord
		{
			public int nameOffset;
			public int charSet;
			public bool isBold;
			public bool isItalic;
		};

		/// <summary>
		/// Filled for MA_TYPE from three int32 values at the start of the 16-byte tag area. The
		/// Int64 fields receive those 32-bit values sign-extended, and the last 4 bytes of the area
		/// are skipped.
		/// </summary>
		public struct MatchingTag
		{
			public Int64 groupID;
			public Int64 groupBankID;
			public int answer;
		};

		/// <summary>
		/// Filled for MTF_TYPE from the first eight bytes of the 16-byte tag area. Load skips the
		/// other eight so the record keeps its fixed size.
		/// </summary>
		public struct ModifiedTrueFalseTag
		{
			public Int64 answerHeight;
			public int answer;
		};

		/// <summary>
		/// Filled for MC_TYPE. Its four int32 values cover the whole 16-byte tag area, so that
		/// branch skips nothing.
		/// </summary>
		public struct MultipleChoiceTag
		{
			public int answer;
			public int scramble;
			public int choices;
			public int columns;
		};

		public struct MultipleResponseTag
		{
			public int answers;
			public int scramble;
			public int choices;
			public int columns;
		};

		public struct NumericResponseTag
		{
			public Int64 answerHeight;
		};

		public struct OtherTag
		{
			public Int64 answerHeight;
		};

		public struct ProblemTag
		{
			public Int64 answerHeight;
		};

		public struct RECT
		{
			public Int64 left;
			public Int64 top;
			public Int64 right;
			public Int64 bottom;
		};

		/// <summary>
		/// Load's default branch reads this for type codes 7 to 11 and for any unknown code: one
		/// int32 answerHeight, then 12 skipped bytes.
		/// </summary>
		public struct ShortAnswerTag
		{
			public Int64 answerHeight;
		};

		public struct TrueFalseTag
		{
			public int answer;
		};

		/// <summary>
		/// Layout read by ParseEVFieldObject: two int16 values, then a 41-byte name passed through
		/// GetString.
		/// </summary>
		public struct WPFieldRecord
		{
			public Int16 fieldID;
			public Int16 justification;
			public string fieldName;
		};

		/// <summary>
		/// One of two axis records read by ParseEVGraphObject, 104 bytes each. The layout is a
		/// skipped int32, a 9-byte label, 7 skipped bytes, a double, four int32 values, a 56-byte
		/// font block and two 16-bit flags that are true when positive.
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
		};

		/// <summary>
		/// Filled from three int32 values read in the order backgroundColor, backgroundPattern,
		/// backgroundStyle, which differs from the declaration order here.
		/// </summary>
		public struct WPGraphDisplayRecordW
		{
			public int backgroundStyle;
			public int backgroundPattern;
			public int backgroundColor;
		};

		public struct WPGraphEqBoxWhiskerRecordW
		{
			public string lowerExtreme;
			public string lowerQuartile;
			public string median;
			public string upperQuartile;
			public string upperExtreme;
			public int pointStyle;
		};

		public struct WPGraphEqCircleRecordW
		{
			public int type;
			public string r;
			public string h;
			public string k;
		};

		public struct WPGraphEqCompoundRecordW
		{
			public bool[] includeEquation;
		};

		public struct WPGraphEqEllipseRecordW
		{
			public int type;
			public string a;
			public string b;
			public string h;
			public string k;
		};

		public struct WPGraphEqFunctionRecordW
		{
			public string f;
		};

		public struct WPGraphEqHyperbolaRecordW
		{
			public int type;
			public string a;
			public string b;
			public string h;
			public string k;
		};

		public struct WPGraphEqNormalRecordW
		{
			public string mean;
			public string standardDeviation;
			public string shadeMin;
			public string shadeMax;
			public string scale;
			public bool shade;
		};

		public struct WPGraphEqParabolaRecordW
		{
			public int type;
			public string a;
			public string h;
			public string k;
		};

		public struct WPGraphEqParametricRecordW
		{
			public string f;
			public string g;
		};

		/// <summary>
		/// pictureSize counts the bytes that follow the 1060-byte equation record, starting with
		/// the bitmap header. ParseEVGraphObject adds it to the header position to find where the
		/// next equation starts.
		/// </summary>
		public struct WPGraphEqPictureRecordW
		{
			public PDIB pDIB;
			public Int64 pictureSize;
			public string pictureName;
			public string xOffset;
			public string yOffset;
			public string width;
			public string height;
		};

		/// <summary>
		/// Read as seven 16-byte strings, an int32 direction, a 58-byte font block and 12 slices of
		/// 64 bytes each.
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
		};

		/// <summary>
		/// Sixty-four bytes per slice: three 16-byte strings and four int32 values, with faceColor
		/// read unsigned.
		/// </summary>
		public struct WPGraphEqPieSliceRecordW
		{
			public string degree;
			public string label;
			public string explodeDistance;
			public int linePattern;
			public int lineColor;
			public int faceShade;
			public UInt64 faceColor;
		};

		/// <summary>
		/// In the point and linepoint case this spans 116 bytes: three 16-byte strings, three int32
		/// styles and a 56-byte font block. Inside segments, polynomials and rays the font block
		/// takes 58 bytes, because pointSize there is read from a four-byte slot.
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
		};

		public struct WPGraphEqPointThetaRecordW
		{
			public string r;
			public string theta;
			public string labelText;
			public int pointStyle;
			public int labelStyle;
			public int labelPosition;
			public gFont fontInfo;
		};

		public struct WPGraphEqPolynomialRecordW
		{
			public int type;
			public string scaleFactor;
			public string verticalShift;
			public string slopeAtZero;
			public WPGraphEqPointRecordW[] point;
		};

		public struct WPGraphEqRayRecordW
		{
			public int type;
			public WPGraphEqPointRecordW endPoint;
		};

		/// <summary>
		/// Holds one member per equation kind. ParseEVGraphObject fills only the member that
		/// matches the record's equationType and leaves the others at their default values.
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
		};

		public struct WPGraphEqSegmentRecordW
		{
			public WPGraphEqPointRecordW[] point;
		};

		public struct WPGraphEqShapeRecordW
		{
			public string shapeName;
			public string xOffset;
			public string yOffset;
			public string width;
			public string height;
		};

		public struct WPGraphEqTextRecordW
		{
			public string text;
			public gFont fontInfo;
			public string centerX;
			public string centerY;
			public string rotation;
		};

		public struct WPGraphEqVectorRecordW
		{
			public string startValue;
			public string endValue;
			public string labelText;
			public gFont fontInfo;
		};

		/// <summary>
		/// Common part of each graph equation record: three 16-byte strings, seven int32 values and
		/// two 16-bit values, 80 bytes in all. The type-specific data that follows goes into info.
		/// </summary>
		public struct WPGraphEquationRecordW
		{
			public string minDomain;
			public string maxDomain;
			public string condition;
			public int equationType;
			public int relation;
			public int pattern;
			public int color;
			public int shade;
			public int continuous;
			public int drawingSpeed;
			public ushort drawEquation;
			public ushort drawArrows;
			public WPGraphEqRecordW info;
		};

		/// <summary>
		/// Graph header read at the start of a graph object. It has four 8-byte strings and three
		/// int32 values (44 bytes), then two 104-byte axis records and the 12-byte display record,
		/// ending at byte 264.
		/// </summary>
		public struct WPGraphPtrW
		{
			public string centerX;
			public string centerY;
			public string minX;
			public string minY;
			public int graphType;
			public int numEquations;
			public int flags;
			public WPGraphAxisRecordW[] axis; // [2]
			public WPGraphDisplayRecordW display;
		};

		/// <summary>
		/// ReadWPData fills only oldBlock. It holds one embedded object's bytes as found after that
		/// object's size prefix.
		/// </summary>
		public struct WPOBJCONVERT
		{
			public byte[] newBlock;
			public Int64 newMaxSize;
			public byte[] oldBlock;
			public Int64 oldMaxSize;
		};

		/// <summary>
		/// One 72-byte entry in a rich-text block's object table, made of eighteen int32 values.
		/// objType selects the parser, and objectData is the block offset of the object's
		/// size-prefixed data.
		/// </summary>
		public struct WPObjectRecord
		{
			public Int64 beginPos;
			public RECT frameRect;
			public RECT margins;
			public Int64 flags;
			public int objType;
			public int baseLine;
			public int minWidth;
			public int minHeight;
			public int maxWidth;
			public int maxHeight;
			public Int64 ObjectProc;
			public UInt64 objectData;
		};

		/// <summary>
		/// ParseEVPictureObject fills the five header fields from the first 16 bytes of a picture
		/// object and pDIB from the bitmap header further on.
		/// </summary>
		public struct WPPictureRecord
		{
			public Int16 formatType;
			public Int16 formatFlags;
			public int idealWidth;
			public int idealHeight;
			public Int64 dataSize;
			public string altText;
			public PDIB pDIB;
			public byte pMetaFile;
			public string pUnknown;
		};

		/// <summary>
		/// Header of a rich-text block. WPblockSize is the size field read from the bank stream.
		/// The other fourteen values are the first 56 bytes of the block after Encrypt. Its counts
		/// drive the section offsets that ReadWPData computes.
		/// </summary>
		public struct WPPackedRecord
		{
			public Int64 WPblockSize;
			public Int64 dataVersion;
			public Int64 textLength;
			public Int64 numRulers;
			public Int64 numRulerData;
			public Int64 numStyles;
			public Int64 numStyleData;
			public Int64 numFontNames;
			public Int64 numStyleSheets;
			public Int64 numSections;
			public Int64 numTables;
			public Int64 numCells;
			public Int64 numObjects;
			public bool wideChars;
			public int contentFlags;
		};

		public struct YesNoTag
		{
			public int answer;
		};


		// Question types
		const int TF_TYPE = 0;
		/// <summary>
		/// Load's switch matches codes 0 to 6 one by one, starting with TF_TYPE above. SA_TYPE to
		/// OT_TYPE and any unknown code fall to its default branch, which reads a ShortAnswerTag.
		/// </summary>
		const int MTF_TYPE = 1;
		const int MC_TYPE = 2;
		const int YN_TYPE = 3;
		const int NR_TYPE = 4;
		const int CO_TYPE = 5;
		const int MA_TYPE = 6;
		const int SA_TYPE = 7;
		const int PR_TYPE = 8;
		const int ES_TYPE = 9;
		const int CA_TYPE = 10;
		const int OT_TYPE = 11;

		//!Templates
		const int EQ_TEMPLATE_FENCE				= 0;
		const int EQ_TEMPLATE_RADICAL			= 1;
		const int EQ_TEMPLATE_SUBSCRIPT			= 2;
		const int EQ_TEMPLATE_SUMMATION			= 3;
		const int EQ_TEMPLATE_INTEGRAL			= 4;
		const int EQ_TEMPLATE_LINES				= 5;
		const int EQ_TEMPLATE_ARROWS			= 6;
		const int EQ_TEMPLATE_SETS				= 7;
		const int EQ_TEMPLATE_MATRIX			= 8;
		/// <summary>
		/// Codes 101 to 104 have names in _gTemplateName but no subtype table, so ParseEquationText
		/// gives them a null subtype name. EQ_TEMPLATE_SETS (7) has no entry in either.
		/// </summary>
		const int EQ_TEMPLATE_SETS_PRODUCT		= 101;
		const int EQ_TEMPLATE_SETS_COPRODUCT	= 102;
		const int EQ_TEMPLATE_SETS_INTERSECTION	= 103;
		const int EQ_TEMPLATE_SETS_UNION		= 104;
			
		//! Fence Template Subtypes
		const int EQ_FENCE_PARENTHESIS			= 0;
		const int EQ_FENCE_BRACKETS				= 1;
		const int EQ_FENCE_BRACES				= 2;
		const int EQ_FENCE_ANGLE				= 3;
		const int EQ_FENCE_SINGLE_VERTICAL		= 4;
		const int EQ_FENCE_DOUBLE_VERTICAL		= 5;
		const int EQ_FENCE_FLOOR_BRACKETS		= 6;
		const int EQ_FENCE_CEILING_BRACKETS		= 7;
		const int EQ_FENCE_LEFT_BRACKETS		= 8;
		const int EQ_FENCE_RIGHT_BRACKETS		= 9;
		const int EQ_FENCE_OUT_BRACKETS			= 10;
		const int EQ_FENCE_BRACKET_PAREN		= 11;
		const int EQ_FENCE_PAREN_BRACKET		= 12;
		const int EQ_FENCE_TOP_PAREN			= 13;
		const int EQ_FENCE_BOTTOM_PAREN			= 14;
		const int EQ_FENCE_LEFT_PAREN			= 15;
		const int EQ_FENCE_RIGHT_PAREN			= 16;
		const int EQ_FENCE_LEFT_BRACKET			= 17;
		const int EQ_FENCE_RIGHT_BRACKET		= 18;
		const int EQ_FENCE_LEFT_BRACE			= 19;
		const int EQ_FENCE_RIGHT_BRACE			= 20;
		const int EQ_FENCE_LEFT_ANGLE			= 21;
		const int EQ_FENCE_RIGHT_ANGLE			= 22;
		const int EQ_FENCE_LEFT_SINGLE			= 23;
		const int EQ_FENCE_RIGHT_SINGLE			= 24;
		const int EQ_FENCE_LEFT_DOUBLE			= 25;
		const int EQ_FENCE_RIGHT_DOUBLE			= 26;
		const int EQ_FENCE_SINGLE_ANGLE			= 27;
		const int EQ_FENCE_ANGLE_SINGLE			= 28;
		const int EQ_FENCE_ANGLE_SINGLE_ANGLE	= 29;
		const int EQ_FENCE_ARC_OVER				= 30;
		/*! Fraction Template Subtypes */
		const int EQ_FRACTION_STACKED			= 0;
		const int EQ_FRACTION_SUB_STACKED		= 1;
		const int EQ_FRACTION_DIAGONAL			= 2;
		const int EQ_FRACTION_SUB_DIAGONAL		= 3;
		const int EQ_FRACTION_SLASHED			= 4;
		/*! Radical Template Subtypes */
		const int EQ_RADICAL_SQUARE_ROOT		= 5;
		const int EQ_RADICAL_NTH_ROOT			= 6;
		const int EQ_RADICAL_DIVISION			= 7;
		const int EQ_RADICAL_DIVISION_QUOTIENT	= 8;
		//! Summation Template Subtypes
		const int EQ_SUMMATION_NO_LIMITS		= 0;
		const int EQ_SUMMATION_UNDER_LIMIT		= 1;
		const int EQ_SUMMATION_UNDER_OVER_LIMIT	= 2;
		const int EQ_SUMMATION_SUB_LIMIT		= 3;
		const int EQ_SUMMATION_SUB_SUPER_LIMIT	= 4;
		//! Integral Template Subtypes
		const int EQ_INTEGRAL_IND_NONE			= 0;
		const int EQ_INTEGRAL_DEF_OVER_UNDER	= 1;
		const int EQ_INTEGRAL_DEF_SUB_SUPER		= 2;
		const int EQ_INTEGRAL_UNDER				= 3;
		const int EQ_INTEGRAL_SUB				= 4;
		const int EQ_INTEGRAL_DOUBLE_NONE		= 5;
		const int EQ_INTEGRAL_DOUBLE_UNDER		= 6;
		const int EQ_INTEGRAL_DOUBLE_SUB		= 7;
		const int EQ_INTEGRAL_TRIPLE_NONE		= 8;
		const int EQ_INTEGRAL_TRIPLE_UNDER		= 9;
		const int EQ_INTEGRAL_TRIPLE_SUB		= 10;
		const int EQ_INTEGRAL_CONTOUR_NONE		= 11;
		const int EQ_INTEGRAL_CONTOUR_UNDER		= 12;
		const int EQ_INTEGRAL_CONTOUR_SUB		= 13;
		const int EQ_INTEGRAL_AREA_NONE			= 14;
		const int EQ_INTEGRAL_AREA_UNDER		= 15;
		const int EQ_INTEGRAL_AREA_SUB			= 16;
		const int EQ_INTEGRAL_VOLUME_NONE		= 17;
		const int EQ_INTEGRAL_VOLUME_UNDER		= 18;
		const int EQ_INTEGRAL_VOLUME_SUB		= 19;
		//! Bar Template Subtypes
		const int EQ_OVERBAR_SINGLE				= 0;
		const int EQ_OVERBAR_DOUBLE				= 1;
		const int EQ_UNDERBAR_SINGLE			= 2;
		const int EQ_UNDERBAR_DOUBLE			= 3;
		//! Arrow Template Subtypes
		const int EQ_ARROW_UNDER_RIGHT			= 0;
		const int EQ_ARROW_UNDER_LEFT			= 1;
		const int EQ_ARROW_UNDER_BOTH			= 2;
		const int EQ_ARROW_OVER_RIGHT			= 3;
		const int EQ_ARROW_OVER_LEFT			= 4;
		const int EQ_ARROW_OVER_BOTH			= 5;
		const int EQ_SMALL_ARROW_RIGHT			= 6;
		const int EQ_SMALL_ARROW_BOTH			= 7;

		//! EqSpacingInfo stuff
		const int EQ_SPACING_LINE					= 0;
		/// <summary>
		/// Nineteen spacing indexes, 0 to 18; ParseEVEquationObject reads the same number of
		/// defaultSpacing values.
		/// </summary>
		const int EQ_SPACING_MATRIX_ROW				= 1;
		const int EQ_SPACING_MATRIX_COL				= 2;
		const int EQ_SPACING_SUPERSCRIPT_HEIGHT		= 3;
		const int EQ_SPACING_SUBSCRIPT_DEPTH		= 4;
		const int EQ_SPACING_LIMIT_HEIGHT			= 5;
		const int EQ_SPACING_LIMIT_DEPTH			= 6;
		const int EQ_SPACING_LIMIT_LINE_SPACING		= 7;
		const int EQ_SPACING_NUMERATOR_HEIGHT		= 8;
		const int EQ_SPACING_DENOMINATOR_DEPTH		= 9;
		const int EQ_SPACING_FRACTION_OVERHANG		= 10;
		const int EQ_SPACING_FRACTION_THICKNESS		= 11;
		const int EQ_SPACING_SUBFRACT_THICKNESS		= 12;
		const int EQ_SPACING_FENCE_OVERHANG			= 13;
		const int EQ_SPACING_SPACING_ADJUSTMENT		= 14;
		const int EQ_SPACING_MINIMum_GAP			= 15;
		const int EQ_SPACING_RADICAL_GAP			= 16;
		const int EQ_SPACING_EMBELLISHMENT_GAP		= 17;
		const int EQ_SPACING_PRIME_HEIGHT			= 18;

		//! modes
		const int EQ_CMD_NEW					= 1;
		const int EQ_CMD_DESTROY				= 2;
		const int EQ_CMD_RECALC					= 3;
		const int EQ_CMD_DRAW					= 4;
		const int EQ_CMD_INIT					= 5;
		const int EQ_CMD_LEFTARROW				= 6;
		const int EQ_CMD_RIGHTARROW				= 7;
		const int EQ_CMD_GETNUMPILES			= 8;
		const int EQ_CMD_GETPACKEDSIZE			= 9;
		const int EQ_CMD_PACK					= 10;
		const int EQ_CMD_UNPACK					= 11;
		const int EQ_CMD_GETBEHAVIOR			= 12;
		const int EQ_CMD_CANMOVELEFT			= 13;

		const int EQ_SPACE_LEFTFENCE						= 0;
		const int EQ_SPACE_RIGHTFENCE						= 1;
		const int EQ_SPACE_OPERATOR							= 2;
		const int EQ_SPACE_TEXT								= 3;
		const int EQ_SPACE_RELATIONAL						= 4;
		const int EQ_SPACE_FUNCTION							= 5;
		const int EQ_SPACE_PUNCTUATION						= 6;
		const int EQ_SPACE_FRACTION							= 7;
		const int EQ_SPACE_NUMBER							= 8;
		const int EQ_SPACE_SPACE							= 9;

		//! SupportedPositions flags
		const int EQ_SUPER_RIGHT						= 0;
		const int EQ_SUB_RIGHT							= 1;
		const int EQ_SUPER_SUB_RIGHT					= 2;
		const int EQ_SUPER_LEFT							= 3;
		const int EQ_SUB_LEFT							= 4;
		const int EQ_SUPER_SUB_LEFT						= 5;
		const int EQ_OVER								= 6;
		const int EQ_UNDER								= 7;
		const int EQ_OVER_UNDER							= 8;
		const int EQ_LARGE_SUPER						= 9;
		const int EQ_LARGE_SUB							= 10;
		const int EQ_LARGE_SUPER_SUB					= 11;
		const int EQ_LARGE_OVER							= 12;
		const int EQ_LARGE_UNDER						= 13;
		const int EQ_LARGE_OVER_UNDER					= 14;
		//! Slot Character Codes
		const int EQ_CODE_END_OF_SLOT					= 0;
		/// <summary>
		/// ParseEquationText handles codes 0, 1, 9, 10, 11 and 13 specially. Every other byte
		/// value, including codes 2 to 8 and the character codes from 32 up, counts there as one
		/// plain character.
		/// </summary>
		const int EQ_CODE_TEMPLATE						= 1;
		const int EQ_CODE_ALIGNMENT						= 2;
		const int EQ_CODE_EMBELLISHMENT					= 3;
		const int EQ_CODE_ZERO_SPACE					= 4;
		const int EQ_CODE_POINT_SPACE					= 5;
		const int EQ_CODE_THIN_SPACE					= 6;
		const int EQ_CODE_THICK_SPACE					= 7;
		const int EQ_CODE_EM_SPACE						= 8;
		const int EQ_CODE_STYLECHANGE					= 9;
		const int EQ_CODE_VARIABLE						= 10;
		const int EQ_CODE_SHAPE							= 11;
		const int EQ_CODE_CARRIAGE_RETURN				= 13;
		const int EQ_CODE_SPACE							= 32;
		const int EQ_CODE_EXCLAMATION					= 33;
		const int EQ_CODE_FORALL						= 34;
		const int EQ_CODE_POUNDSIGN						= 35;
		const int EQ_CODE_THEREEXISTS					= 36;
		const int EQ_CODE_DOLLAR						= 36;
		const int EQ_CODE_PERCENTAGE					= 37;
		const int EQ_CODE_AMPERSAND						= 38;
		const int EQ_CODE_SUCHTHAT						= 39;
		const int EQ_CODE_LEFTPAREN						= 40;
		const int EQ_CODE_RIGHTPAREN					= 41;
		const int EQ_CODE_ASTERISK						= 42;
		const int EQ_CODE_PLUS							= 43;
		const int EQ_CODE_MINUS							= 45;
		const int EQ_CODE_DECIMAL						= 46;
		const int EQ_CODE_SLASH							= 47;
		const int EQ_CODE_TRIPLEPRIME					= 48;
		const int EQ_CODE_HORZBRACECONNECTOR			= 49;
		const int EQ_CODE_LEFTUPPERHORZBRACE			= 50;
		const int EQ_CODE_MIDDLEUPPERHORZBRACE			= 51;
		const int EQ_CODE_RIGHTUPPERHORZBRACE			= 52;
		const int EQ_CODE_LEFTLOWERHORZBRACE			= 53;
		const int EQ_CODE_MIDDLELOWERHORZBRACE			= 54;
		const int EQ_CODE_RIGHTLOWERHORZBRACE			= 55;

		//! Alignment Template Subtypes
		const int EQ_ALIGN_LEFT							= 0;
		const int EQ_ALIGN_CENTER						= 1;
		const int EQ_ALIGN_RIGHT						= 2;
		const int EQ_ALIGN_EQUALS						= 3;
		const int EQ_ALIGN_DECIMAL						= 4;
		const int EQ_ALIGN_TOP							= 5;
		const int EQ_ALIGN_BASELINE						= 6;
		const int EQ_ALIGN_BOTTOM						= 7;

		/*! Matrix Line Constants */
		const int EQ_MATRIX_LINE_NONE					= 0;
		const int EQ_MATRIX_LINE_SINGLE					= 1;
		const int EQ_MATRIX_LINE_DOUBLE					= 2;
		const int EQ_MATRIX_LINE_DASHED					= 3;
		const int EQ_MATRIX_LINE_DOTTED					= 4;

		//! style nicknames
		const int EQ_STYLE_TEXT							= -1;
		/// <summary>
		/// Style nicknames are negative. EQ_STYLE_TEXT shares -1 with the end marker of the name
		/// tables, so looking up -1 in _gStyleName returns "text", because that entry comes first.
		/// </summary>
		const int EQ_STYLE_FUNCTION						= -2;
		const int EQ_STYLE_VARIABLE						= -3;
		const int EQ_STYLE_LCGREEK						= -4;
		const int EQ_STYLE_UCGREEK						= -5;
		const int EQ_STYLE_SYMBOL						= -6;
		const int EQ_STYLE_MATRIX_VECTOR				= -7;
		const int EQ_STYLE_NUMBER						= -8;
		const int EQ_STYLE_PRIVATE						= -9;
		const int EQ_STYLE_GREEK						= -10;
		const int EQ_STYLE_MATH							= -11;

		//! size nicknames
		const int EQ_SIZE_DEFAULT						= 0;
		/// <summary>
		/// EQ_SIZE_DEFAULT is 0, and the nicknames count down from -1. EQ_SIZE_FULL shares -1 with
		/// the table end marker, so _gStyleSize maps -1 to "full".
		/// </summary>
		const int EQ_SIZE_FULL							= -1;
		const int EQ_SIZE_SUBSCRIPT						= -2;
		const int EQ_SIZE_SUBSUBSCRIPT					= -3;
		const int EQ_SIZE_SYMBOL						= -4;
		const int EQ_SIZE_SUBSYMBOL						= -5;

		//! embellishment codes
		const int EQ_EMBELL_NONE						= 13;
		/// <summary>
		/// Embellishment codes start at 13. EQ_EMBELL_NONE has no entry in _gAccentName, so looking
		/// it up returns null.
		/// </summary>
		const int EQ_EMBELL_STRIKE_THRU					= 14;
		const int EQ_EMBELL_SLASH						= 15;
		const int EQ_EMBELL_PRIME						= 16;
		const int EQ_EMBELL_DOUBLE_PRIME				= 17;
		const int EQ_EMBELL_TRIPLE_PRIME				= 18;
		const int EQ_EMBELL_STAR						= 19;
		const int EQ_EMBELL_DOT							= 20;
		const int EQ_EMBELL_DOUBLE_DOT					= 21;
		const int EQ_EMBELL_TRIPLE_DOT					= 22;
		const int EQ_EMBELL_OVERBAR						= 23;
		const int EQ_EMBELL_HAT							= 24;
		const int EQ_EMBELL_TILDE						= 25;
		const int EQ_EMBELL_RIGHT_ARROW					= 26;
		const int EQ_EMBELL_LEFT_ARROW					= 27;
		const int EQ_EMBELL_BOTH_ARROW					= 28;
		const int EQ_EMBELL_RIGHT_HARPOON				= 29;
		const int EQ_EMBELL_LEFT_HARPOON				= 30;
		const int EQ_EMBELL_FROWN						= 31;
		const int EQ_EMBELL_SMILE						= 32;
		const int EQ_EMBELL_BACK_PRIME					= 33;
		const int EQ_EMBELL_QUESTION_MARK				= 34;

		//* Graph specific structures + declerations
		const int GRAPH_EQ_FUNCX						= 0;
		/// <summary>
		/// Values of WPGraphEquationRecordW.equationType. ParseEVGraphObject has a case for each
		/// value from 0 to 23, and any other value reads only the common 80 bytes.
		/// </summary>
		const int GRAPH_EQ_FUNCY						= 1;
		const int GRAPH_EQ_PARABOLA						= 2;
		const int GRAPH_EQ_CIRCLE						= 3;
		const int GRAPH_EQ_ELLIPSE						= 4;
		const int GRAPH_EQ_HYPERBOLA					= 5;
		const int GRAPH_EQ_POINT						= 6;
		const int GRAPH_EQ_SEGMENT						= 7;
		const int GRAPH_EQ_POLYNOMIAL					= 8;
		const int GRAPH_EQ_PARAMETRIC					= 9;
		const int GRAPH_EQ_NORMALCURVE					= 10;
		const int GRAPH_EQ_PICTURE						= 11;
		const int GRAPH_EQ_TEXT							= 12;
		const int GRAPH_EQ_COMPOUND						= 13;
		const int GRAPH_EQ_FUNCR						= 14;
		const int GRAPH_EQ_POINTTHETA					= 15;
		const int GRAPH_EQ_LINEPOINT					= 16;
		const int GRAPH_EQ_LINESEGMENT					= 17;
		const int GRAPH_EQ_RAY							= 18;
		const int GRAPH_EQ_LINE							= 19;
		const int GRAPH_EQ_BOXWHISKER					= 20;
		const int GRAPH_EQ_VECTOR						= 21;
		const int GRAPH_EQ_SHAPE						= 22;
		const int GRAPH_EQ_PIECHART						= 23;

		/// <summary>
		/// Values of WPObjectRecord.objType as dispatched in ReadWPData. Pictures, variables,
		/// equations (3 and 8) and graphs (5 and 9) are parsed; fields, hyperlinks and any other
		/// value are copied out and left as they are.
		/// </summary>
		const int OBJTYPE_USER							= 0;
		const int OBJTYPE_PICTURE						= 1;
		const int OBJTYPE_FIELD							= 2;
		const int OBJTYPE_EQUATION						= 3;
		const int OBJTYPE_HYPERLINK						= 4;
		const int OBJTYPE_GRAPH							= 5;
		const int OBJTYPE_VARIABLE						= 6;
		const int OBJTYPE_LABEL							= 7;
		const int OBJTYPE_EQUATION5						= 8;
		const int OBJTYPE_GRAPH5						= 9;
		const int OBJTYPE_MAX							= 10;

		/// <summary>
		/// Header fields set by Load in file order. The fixed character counts passed to ReadChars
		/// set each string's width, and any NUL padding within that width stays in the string.
		/// </summary>
		UInt32 bankId;
		string name;
		string subtitle;
		string author;
		string publisher;
		string copyright;
		string bookName;
		string coverPicturePath;
		string alternativeBankPath; // 261
		UInt32 alternateBankId;
		string stateObjectivesFilePath; // 13
		UInt32[] availableQuestionTypeCounts; // [12]
		UInt32[] availableMatchingGroupCounts; // [30]
		bool overrideTestPrefs;
		UInt32 maxQuestionID;
		UInt32 maxNarrativeID;
		UInt32 maxGroupID;
		string[] stateNames; // [51] of 4
		/// <summary>
		/// Nine flags, each true only when its int32 is positive, so a negative value reads as
		/// false.
		/// </summary>
		bool[] show; // [9]
		bool showRationale;
		/// <summary>
		/// Written only by the matching group loop in Load, so after Load it holds the last group's
		/// column count.
		/// </summary>
		int numColumns;
		byte sectionPageBreak;
		byte mcConservePaper;
		int numberStyle;
		int answerStyle;

		/// <summary>
		/// Header counts that bound Load's three record loops; a value of zero or less skips that
		/// loop entirely.
		/// </summary>
		int numQuestions;
		int numNarratives;
		int numMatchingGroups;
		int[] typeOrder; // [12]

		/// <summary>
		/// Fields of the current question record. Each iteration of Load's question loop overwrites
		/// them, so after Load they describe the last question read.
		/// </summary>
		Int64 questionID;
		Int64 QuesbankID;
		int type;
		Int64 narrative;
		Int64 narrativeBankID;
		Int64 questionOffset;
		Int64 answerOffset;

		/// <summary>
		/// Offsets from the current question record. stringOffset locates the string block. The
		/// other offsets are only tested for being positive, which decides whether the next string
		/// in that block belongs to the field.
		/// </summary>
		int stringOffset;
		int difficultyOffset;
		int referenceOffset;
		int textObjectiveOffset;
		int[] stateObjectiveOffset;
		int topicOffset;
		int keywordsOffset;
		int miscOffset;
		int notesOffset;
		int linkOffset;

		int answerSpace;
		int points;

		byte excludeFromTest;
		byte usedOnStateTest;

		Int64 blockSize;
		string stringData;

		/// <summary>
		/// Strings taken in order from stringData. A field whose offset is not positive is set to
		/// empty and consumes nothing from the block.
		/// </summary>
		string difficultyString;
		string refString;
		string textObjectiveString;
		string topicString;
		string keywordsString;
		string miscString;
		string notesString;
		string linkString;
		string[] stateObjectiveString;

		/// <summary>
		/// Fields of the current narrative record; bankID is also overwritten by the matching group
		/// loop.
		/// </summary>
		Int64 narrativeID;
		Int64 bankID;

		Int64 wpNarrativeOffset;
		/// <summary>
		/// Fields of the current matching group record, overwritten by each iteration of that loop.
		/// </summary>
		Int64 matchingGroupID;
		int numChoices;
		Int64 choicesOffset;


		// Eq Map arrays
		//
		EqMapRecord[] _gTemplateName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_TEMPLATE_FENCE,	"fence"),
			new EqMapRecord(EQ_TEMPLATE_RADICAL,	"radical"),
			new EqMapRecord(EQ_TEMPLATE_SUBSCRIPT,	"subscript"),
			new EqMapRecord(EQ_TEMPLATE_SUMMATION,	"summation"),
			new EqMapRecord(EQ_TEMPLATE_INTEGRAL,	"integral"),
			new EqMapRecord(EQ_TEMPLATE_LINES,	"lines"),
			new EqMapRecord(EQ_TEMPLATE_ARROWS,	"arrows"),
			new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT,	"product"),
			new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT,	"coproduct"),
			new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION,	"intersection"),
			new EqMapRecord(EQ_TEMPLATE_SETS_UNION,	"union"),
			new EqMapRecord(-1, "")
		};
		
		/// <summary>
		/// Maps the negative style nicknames to names. Its first entry also has id -1, ahead of the
		/// end marker.
		/// </summary>
		EqMapRecord[] _gStyleName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_STYLE_TEXT,		"text"),
			new EqMapRecord(EQ_STYLE_FUNCTION,	"function"),
			new EqMapRecord(EQ_STYLE_VARIABLE,	"variable"),
			new EqMapRecord(EQ_STYLE_LCGREEK,	"lcgreek"),
			new EqMapRecord(EQ_STYLE_UCGREEK,	"ucgreek"),
			new EqMapRecord(EQ_STYLE_SYMBOL,	"symbols"),
			new EqMapRecord(EQ_STYLE_MATRIX_VECTOR,	"matrix-vector"),
			new EqMapRecord(EQ_STYLE_NUMBER,	"number"),
			new EqMapRecord(EQ_STYLE_PRIVATE,	"private"),
			new EqMapRecord(EQ_STYLE_GREEK,		"greek"),
			new EqMapRecord(EQ_STYLE_MATH,		"math"),
			new EqMapRecord( -1, "")
		};
		
		EqMapRecord[] _gStyleSize = new EqMapRecord[]
		{
			new EqMapRecord(EQ_SIZE_DEFAULT,	"default"),
			new EqMapRecord(EQ_SIZE_FULL,		"full"),
			new EqMapRecord(EQ_SIZE_SUBSCRIPT,	"subscript"),
			new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
			new EqMapRecord(EQ_SIZE_SYMBOL,		"symbol"),
			new EqMapRecord(EQ_SIZE_SUBSYMBOL,	"small-symbol"),
			new EqMapRecord( -1, "")
		};
		
		/// <summary>
		/// Fence subtypes, selected when a template's low 16 bits are EQ_TEMPLATE_FENCE. For
		/// example, templateType 0x00020000 has subtype 2 and yields "braces".
		/// </summary>
		EqMapRecord[] _gFenceSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_FENCE_PARENTHESIS,	"parentheses"),
			new EqMapRecord(EQ_FENCE_BRACKETS,		"brackets"),
			new EqMapRecord(EQ_FENCE_BRACES,		"braces"),
			new EqMapRecord(EQ_FENCE_ANGLE,			"angle-brackets"),
			new EqMapRecord(EQ_FENCE_SINGLE_VERTICAL,	"vertical-bars"),
			new EqMapRecord(EQ_FENCE_DOUBLE_VERTICAL,	"double-vertical-bars"),
			new EqMapRecord(EQ_FENCE_FLOOR_BRACKETS,	"floor-brackets"),
			new EqMapRecord(EQ_FENCE_CEILING_BRACKETS,	"ceiling-brackets"),
			new EqMapRecord(EQ_FENCE_LEFT_BRACKETS,	"left-brackets"),
			new EqMapRecord(EQ_FENCE_RIGHT_BRACKETS,	"right-brackets"),
			new EqMapRecord(EQ_FENCE_OUT_BRACKETS,	"right-left-brackets"),
			new EqMapRecord(EQ_FENCE_BRACKET_PAREN,	"bracket-parenthesis"),
			new EqMapRecord(EQ_FENCE_PAREN_BRACKET,	"parenthesis-bracket"),
			new EqMapRecord(EQ_FENCE_TOP_PAREN,	"over-brace"),
			new EqMapRecord(EQ_FENCE_BOTTOM_PAREN,	"under-brace"),
			new EqMapRecord(EQ_FENCE_LEFT_PAREN,	"left-parenthesis"),
			new EqMapRecord(EQ_FENCE_RIGHT_PAREN,	"right-parenthesis"),
			new EqMapRecord(EQ_FENCE_LEFT_BRACKET,	"left-bracket"),
			new EqMapRecord(EQ_FENCE_RIGHT_BRACKET,	"right-bracket"),
			new EqMapRecord(EQ_FENCE_LEFT_BRACE,	"left-brace"),
			new EqMapRecord(EQ_FENCE_RIGHT_BRACE,	"right-brace"),
			new EqMapRecord(EQ_FENCE_LEFT_ANGLE,	"left-angle-bracket"),
			new EqMapRecord(EQ_FENCE_RIGHT_ANGLE,	"right-angle-bracket"),
			new EqMapRecord(EQ_FENCE_LEFT_SINGLE,	"left-vertical-bar"),
			new EqMapRecord(EQ_FENCE_RIGHT_SINGLE,	"right-vertical-bar"),
			new EqMapRecord(EQ_FENCE_LEFT_DOUBLE,	"left-double-vertical-bar"),
			new EqMapRecord(EQ_FENCE_RIGHT_DOUBLE,	"right-double-vertical-bar"),
			new EqMapRecord(EQ_FENCE_SINGLE_ANGLE,	"vertical-angle-bracket"),
			new EqMapRecord(EQ_FENCE_ANGLE_SINGLE,	"angle-vertical-bracket"),
			new EqMapRecord(EQ_FENCE_ANGLE_SINGLE_ANGLE,	"angle-vertical-angle-bracket"),
			new EqMapRecord(EQ_FENCE_ARC_OVER,	"arc-over"),
			new EqMapRecord(-1, "")
		};
	
		/// <summary>
		/// Holds fraction subtypes 0 to 4 and radical subtypes 5 to 8. ParseEquationText selects it
		/// for EQ_TEMPLATE_RADICAL, so templateType 0x00050001 yields "square-root".
		/// </summary>
		EqMapRecord[] _gRadicalSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_FRACTION_STACKED,		"fraction"),
			new EqMapRecord(EQ_FRACTION_SUB_STACKED,	"small-fraction"),
			new EqMapRecord(EQ_FRACTION_DIAGONAL,		"diagonal-fraction"),
			new EqMapRecord(EQ_FRACTION_SUB_DIAGONAL,	"small-diagonal-fraction"),
			new EqMapRecord(EQ_FRACTION_SLASHED,		"slash-fraction"),
			new EqMapRecord(EQ_RADICAL_SQUARE_ROOT,	"square-root"),
			new EqMapRecord(EQ_RADICAL_NTH_ROOT,	"nth-root"),
			new EqMapRecord(EQ_RADICAL_DIVISION,	"division"),
			new EqMapRecord(EQ_RADICAL_DIVISION_QUOTIENT, "division-quotient"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Fifteen script positions, 0 to 14, for EQ_TEMPLATE_SUBSCRIPT; subtype 8 gives
		/// "over-underscript".
		/// </summary>
		EqMapRecord[] _gSubscriptSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_SUPER_RIGHT,	"superscript"),
			new EqMapRecord(EQ_SUB_RIGHT,	"subscript"),
			new EqMapRecord(EQ_SUPER_SUB_RIGHT,	"super-subscript"),
			new EqMapRecord(EQ_SUPER_LEFT,	"left-superscript"),
			new EqMapRecord(EQ_SUB_LEFT,	"left-subscript"),
			new EqMapRecord(EQ_SUPER_SUB_LEFT,	"left-super-subscript"),
			new EqMapRecord(EQ_OVER,	"overscript"),
			new EqMapRecord(EQ_UNDER,	"underscript"),
			new EqMapRecord(EQ_OVER_UNDER,	"over-underscript"),
			new EqMapRecord(EQ_LARGE_SUPER,	"large-superscript"),
			new EqMapRecord(EQ_LARGE_SUB,	"large-subscript"),
			new EqMapRecord(EQ_LARGE_SUPER_SUB,	"large-super-subscript"),
			new EqMapRecord(EQ_LARGE_OVER,	"large-overscript"),
			new EqMapRecord(EQ_LARGE_UNDER,	"large-underscript"),
			new EqMapRecord(EQ_LARGE_OVER_UNDER,	"large-over-underscript"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gSummationSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_SUMMATION_NO_LIMITS,	"none"),
			new EqMapRecord(EQ_SUMMATION_UNDER_LIMIT,	"underscript"),
			new EqMapRecord(EQ_SUMMATION_UNDER_OVER_LIMIT,	"over-underscript"),
			new EqMapRecord(EQ_SUMMATION_SUB_LIMIT,	"subscript"),
			new EqMapRecord(EQ_SUMMATION_SUB_SUPER_LIMIT,	"super-subscript"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gIntegralSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_INTEGRAL_IND_NONE,	"indefinite"),
			new EqMapRecord(EQ_INTEGRAL_DEF_OVER_UNDER,	"over-underscript"),
			new EqMapRecord(EQ_INTEGRAL_DEF_SUB_SUPER,	"super-subscript"),
			new EqMapRecord(EQ_INTEGRAL_UNDER,	"underscript"),
			new EqMapRecord(EQ_INTEGRAL_SUB,	"subscript"),
			new EqMapRecord(EQ_INTEGRAL_DOUBLE_NONE,	"double"),
			new EqMapRecord(EQ_INTEGRAL_DOUBLE_UNDER,	"double-underscript"),
			new EqMapRecord(EQ_INTEGRAL_DOUBLE_SUB,	"double-subscript"),
			new EqMapRecord(EQ_INTEGRAL_TRIPLE_NONE,	"triple"),
			new EqMapRecord(EQ_INTEGRAL_TRIPLE_UNDER,	"triple-underscript"),
			new EqMapRecord(EQ_INTEGRAL_TRIPLE_SUB,	"triple-subscript"),
			new EqMapRecord(EQ_INTEGRAL_CONTOUR_NONE,	"contour"),
			new EqMapRecord(EQ_INTEGRAL_CONTOUR_UNDER,	"contour-underscript"),
			new EqMapRecord(EQ_INTEGRAL_CONTOUR_SUB,	"contour-subscript"),
			new EqMapRecord(EQ_INTEGRAL_AREA_NONE,	"area"),
			new EqMapRecord(EQ_INTEGRAL_AREA_UNDER,	"area-underscript"),
			new EqMapRecord(EQ_INTEGRAL_AREA_SUB,	"area-subscript"),
			new EqMapRecord(EQ_INTEGRAL_VOLUME_NONE,	"volume"),
			new EqMapRecord(EQ_INTEGRAL_VOLUME_UNDER,	"volume-underscript"),
			new EqMapRecord(EQ_INTEGRAL_VOLUME_SUB,	"volume-subscript"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gLineSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_OVERBAR_SINGLE,	"single"),
			new EqMapRecord(EQ_OVERBAR_DOUBLE,	"double"),
			new EqMapRecord(EQ_UNDERBAR_SINGLE,	"under-single"),
			new EqMapRecord(EQ_UNDERBAR_DOUBLE,	"under-double"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gArrowSubType = new EqMapRecord[]
		{
			new EqMapRecord(EQ_ARROW_UNDER_RIGHT,	"under-right"),
			new EqMapRecord(EQ_ARROW_UNDER_LEFT,	"under-left"),
			new EqMapRecord(EQ_ARROW_UNDER_BOTH,	"under-both"),
			new EqMapRecord(EQ_ARROW_OVER_RIGHT,	"over-right"),
			new EqMapRecord(EQ_ARROW_OVER_LEFT,	"over-left"),
			new EqMapRecord(EQ_ARROW_OVER_BOTH,	"over-both"),
			new EqMapRecord(EQ_SMALL_ARROW_RIGHT,	"small-right"),
			new EqMapRecord(EQ_SMALL_ARROW_BOTH,	"small-both"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gAccentName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_EMBELL_STRIKE_THRU,	"strike-thru"),
			new EqMapRecord(EQ_EMBELL_SLASH,	 "slash"),
			new EqMapRecord(EQ_EMBELL_PRIME,	  "prime"),
			new EqMapRecord(EQ_EMBELL_DOUBLE_PRIME,	"double-prime"),
			new EqMapRecord(EQ_EMBELL_TRIPLE_PRIME,	"triple-prime"),
			new EqMapRecord(EQ_EMBELL_STAR,	"star"),
			new EqMapRecord(EQ_EMBELL_DOT,	"dot"),
			new EqMapRecord(EQ_EMBELL_DOUBLE_DOT,	"double-dot"),
			new EqMapRecord(EQ_EMBELL_TRIPLE_DOT,	"triple-dot"),
			new EqMapRecord(EQ_EMBELL_OVERBAR,	"overbar"),
			new EqMapRecord(EQ_EMBELL_HAT,	"hat"),
			new EqMapRecord(EQ_EMBELL_TILDE,	"tilde"),
			new EqMapRecord(EQ_EMBELL_RIGHT_ARROW,	"right-arrow"),
			new EqMapRecord(EQ_EMBELL_LEFT_ARROW,	"left-arrow"),
			new EqMapRecord(EQ_EMBELL_BOTH_ARROW,	"both-arrow"),
			new EqMapRecord(EQ_EMBELL_RIGHT_HARPOON,	"right-harpoon"),
			new EqMapRecord(EQ_EMBELL_LEFT_HARPOON,	"left-harpoon"),
			new EqMapRecord(EQ_EMBELL_FROWN,	"frown"),
			new EqMapRecord(EQ_EMBELL_SMILE,	"smile"),
			new EqMapRecord(EQ_EMBELL_BACK_PRIME,	"back-prime"),
			new EqMapRecord(EQ_EMBELL_QUESTION_MARK,	"question-mark"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gSpaceName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_CODE_ZERO_SPACE,		"zero"),
			new EqMapRecord(EQ_CODE_POINT_SPACE,	"point"),
			new EqMapRecord(EQ_CODE_THIN_SPACE,	"thin"),
			new EqMapRecord(EQ_CODE_THICK_SPACE,	"thick"),
			new EqMapRecord(EQ_CODE_EM_SPACE,	"em"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gAlignmentName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_ALIGN_LEFT,		"left"),
			new EqMapRecord(EQ_ALIGN_CENTER,	"center"),
			new EqMapRecord(EQ_ALIGN_RIGHT,		"right"),
			new EqMapRecord(EQ_ALIGN_EQUALS,	"equals"),
			new EqMapRecord(EQ_ALIGN_DECIMAL,	"decimal"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gVAlignmentName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_ALIGN_TOP,		"top"),
			new EqMapRecord(EQ_ALIGN_BASELINE,	"baseline"),
			new EqMapRecord(EQ_ALIGN_BOTTOM,	"bottom"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gMatrixBorderName = new EqMapRecord[]
		{
			new EqMapRecord(EQ_MATRIX_LINE_SINGLE,	"single"),
			new EqMapRecord(EQ_MATRIX_LINE_DOUBLE,	"double"),
			new EqMapRecord(EQ_MATRIX_LINE_DASHED,	"dashed"),
			new EqMapRecord(EQ_MATRIX_LINE_DOTTED,	"dotted"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Numbered from 0, unlike the negative nicknames in _gStyleName, with eight names for ids
		/// 0 to 7.
		/// </summary>
		EqMapRecord[] _gPrefFontName = new EqMapRecord[]
		{
			new EqMapRecord(0,	"text"),
			new EqMapRecord(1,	"function"),
			new EqMapRecord(2,	"variable"),
			new EqMapRecord(3,	"greek-lc"),
			new EqMapRecord(4,	"greek-uc"),
			new EqMapRecord(5,	"symbol"),
			new EqMapRecord(6,	"matrix-vector"),
			new EqMapRecord(7,	"numeric"),
			new EqMapRecord(-1, "")
		};
		
		/// <summary>
		/// Five size names numbered 0 to 4, separate from the size nicknames in _gStyleSize.
		/// </summary>
		EqMapRecord[] _gPrefSizeName = new EqMapRecord[]
		{
			new EqMapRecord(0,	"full"),
			new EqMapRecord(1,	"subscript"),
			new EqMapRecord(2,	"small-subscript"),
			new EqMapRecord(3,	"symbol"),
			new EqMapRecord(4,	"small-symbol"),
			new EqMapRecord(-1,	"")
		};

		#region Constructor

		/// <summary>
		/// Passes the platform origin and format version to the base container; the bank data
		/// itself is read later by Load.
		/// </summary>
		internal ExamViewBankV36(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion)
			: base(platformOrigin, majorVersion, minorVersion)
		{ }

		#endregion // Constructor


		/// <summary>
		/// Reads the bank header sequentially from the reader's current position, so the reader
		/// must already sit at the header's start. Block offsets stored in records are turned into
		/// absolute stream positions by subtracting 16 and seeking from the beginning. Any
		/// exception is written to the console and rethrown.
		/// </summary>
		internal override void Load(BinaryReader reader)
		{
			try
			{
				// bankInfo
				bankId = reader.ReadUInt32();
				// ReadChars counts characters, not bytes, so the number of bytes each fixed field
				// takes depends on the reader's encoding.
				name = new string(reader.ReadChars(180));
				subtitle = new string(reader.ReadChars(180));
				author = new string(reader.ReadChars(80));
				publisher = new string(reader.ReadChars(80));
				bookName = new string(reader.ReadChars(80));
				coverPicturePath = new string(reader.ReadChars(16));
				reader.ReadBytes(62);

				alternativeBankPath = new string(reader.ReadChars(261));
				alternateBankId = reader.ReadUInt32();
				reader.ReadByte();
				password = new string(reader.ReadChars(21));
				stateObjectivesFilePath = new string(reader.ReadChars(13));
				reader.ReadBytes(2);

				availableQuestionTypeCounts = new UInt32[12];

				for (int i = 0; i < 12; ++i)
				{
					availableQuestionTypeCounts[i] = reader.ReadUInt32();
				}

				availableMatchingGroupCounts = new UInt32[30];

				for (int i = 0; i < 30; ++i)
				{
					availableMatchingGroupCounts[i] = reader.ReadUInt32();
				}
				
				maxQuestionID = reader.ReadUInt32();
				maxNarrativeID = reader.ReadUInt32();
				maxGroupID = reader.ReadUInt32();

				stateNames = new string[51];
				for (int i = 0; i < 51; ++i)
				{
					stateNames[i] = string.Empty;
					// BitConverter.ToString gives the hex text of the four raw bytes, for example
					// "01-02-00-00" for bytes 1, 2, 0, 0, rather than the bytes as characters.
					stateNames[i] += System.BitConverter.ToString(reader.ReadBytes(4));
				}

				show = new bool[9];
				for (int i = 0; i < 9; ++i)
				{
					show[i] = reader.ReadInt32() > 0;
				}

				showRationale = reader.ReadInt32() > 0;

				sectionPageBreak = reader.ReadByte();
				mcConservePaper = reader.ReadByte();
				reader.ReadBytes(2);

				// The five header font records go into a local array. Each spans a 2-byte mask, 33
				// characters, 3 single bytes, 2 skipped bytes, two 4-byte values, a 2-byte size, a
				// 4-byte color and 2 more skipped bytes.
				gFont[] font = new gFont[5];
				for (int i = 0; i < 5; ++i)
				{
					font[i].dataMask = reader.ReadUInt16();
					font[i].fontName = new string(reader.ReadChars(33));
					font[i].pitchAndFamily = reader.ReadByte();
					font[i].charSet = reader.ReadByte();
					font[i].outPrecision = reader.ReadByte();
					reader.ReadBytes(2);
					font[i].textFace = reader.ReadUInt32();
					font[i].textMask = reader.ReadUInt32();
					font[i].pointSize = reader.ReadUInt16();
					font[i].textColor = reader.ReadUInt32();
					reader.ReadBytes(2);
				}

				answerStyle = reader.ReadInt32();
				numberStyle = reader.ReadInt32();
				numQuestions = reader.ReadInt32();
				numNarratives = reader.ReadInt32();
				numMatchingGroups = reader.ReadInt32();
				typeOrder = new int[12];
				for (int i = 0; i < 12; ++i)
				{
					typeOrder[i] = reader.ReadInt32();
				}

				InitEquationTemplates();

				// position marks the start of the next fixed-size record. String and rich-text
				// reads seek elsewhere, so each record loop seeks back to position first, and
				// position grows by the record size instead of being taken from the stream.
				Int64 position = reader.BaseStream.Position;
				//  QuestionBlocks
				for (int i = 0; i < numQuestions; i++)
				{
					reader.BaseStream.Seek(position, SeekOrigin.Begin);
					// Seven int32 values, 28 bytes, open each question record; the Int64 fields
					// receive them sign-extended.
					questionID = reader.ReadInt32();
					QuesbankID = reader.ReadInt32();
					type = reader.ReadInt32();
					narrative = reader.ReadInt32();
					narrativeBankID = reader.ReadInt32();
					questionOffset = reader.ReadInt32();
					answerOffset = reader.ReadInt32();
					position += 28;

					// Each branch consumes a 16-byte tag area, reading what its type uses and
					// skipping the rest. A question record is therefore 28 + 16 + 252 = 296 bytes
					// whatever its type.
					switch (type)
					{
						case TF_TYPE:
							{
								TrueFalseTag tag;
								tag.answer = reader.ReadInt32();
								position += 4;
								position += 12;
								reader.ReadBytes(12);
							}
							break;

						case MTF_TYPE:
							{
								ModifiedTrueFalseTag tag;
								tag.answerHeight = reader.ReadInt32();
								tag.answer = reader.ReadInt32();
								// Eight bytes are read and eight skipped, so position grows by 16
								// here as in the other branches.
								position += 8;
								reader.ReadBytes(8);

								position += 8;
							}
							break;

						case MC_TYPE:
							{
								MultipleChoiceTag tag;
								tag.answer = reader.ReadInt32();
								tag.scramble = reader.ReadInt32();
								tag.choices = reader.ReadInt32();
								tag.columns = reader.ReadInt32();

								position += 16;
							}
							break;

						case YN_TYPE:
							{
								YesNoTag tag;
								tag.answer = reader.ReadInt32();

								position += 4;
								reader.ReadBytes(12);
								position += 12;
							}
							break;

						case NR_TYPE:
							{
								NumericResponseTag tag;
								tag.answerHeight = reader.ReadInt32();
								position += 4;
								reader.ReadBytes(12);
								position += 12;
							}
							break;

						case CO_TYPE:
							{
								CompletionTag tag;
								tag.answerHeight = reader.ReadInt32();
								position += 4;
								reader.ReadBytes(12);
								position += 12;
							}
							break;

						case MA_TYPE:
							{
								MatchingTag tag;
								tag.groupID = reader.ReadInt32();
								tag.groupBankID = reader.ReadInt32();
								tag.answer = reader.ReadInt32();
								position += 12;
								reader.ReadBytes(4);
								position += 4;
							}
							break;

						// Types 7 to 11 and any unknown code land here and are read as a
						// ShortAnswerTag.
						default:
							{
								ShortAnswerTag tag;
								tag.answerHeight = reader.ReadInt32();
								position += 4;
								reader.ReadBytes(12);
								position += 12;
							}
							break;
					}

					// The 252-byte tail of the record holds 4 offsets, 51 state objective offsets,
					// 5 more offsets, answerSpace, points, two flag bytes and 2 padding bytes,
					// that is 16 + 204 + 20 + 8 + 4.
					stringOffset = reader.ReadInt32();
					difficultyOffset = reader.ReadInt32();
					referenceOffset = reader.ReadInt32();
					textObjectiveOffset = reader.ReadInt32();
					stateObjectiveOffset = new int[51];
					for (int j = 0; j < 51; ++j)
					{
						stateObjectiveOffset[j] = reader.ReadInt32();
					}
					topicOffset = reader.ReadInt32();
					keywordsOffset = reader.ReadInt32();
					miscOffset = reader.ReadInt32();
					notesOffset = reader.ReadInt32();
					linkOffset = reader.ReadInt32();
					answerSpace = reader.ReadInt32();
					points = reader.ReadInt32();
					excludeFromTest = reader.ReadByte();
					usedOnStateTest = reader.ReadByte();
					reader.ReadBytes(2);
					position += 252;

					// offset walks stringData from its first character. Fields take strings in a
					// fixed order: difficulty, reference, text objective, the 51 state objectives,
					// topic, keywords, misc, notes, link.
					int offset = 0;
					// Stored offsets are 16 larger than the stream position they name, so a value
					// of 16 or less, including 0, means no string block. For example, stringOffset
					// 1040 seeks to 1024.
					if (stringOffset - 16 > 0)
					{
						reader.BaseStream.Seek(stringOffset - 16, SeekOrigin.Begin);
						int bSize = reader.ReadInt32();
						// A size larger than the bytes left in the stream throws
						// InvalidDataException, which the catch below logs and rethrows.
						if (bSize > reader.BaseStream.Length - reader.BaseStream.Position)
						{
							throw new InvalidDataException("String block size exceeds bank data.");
						}
						blockSize = bSize;
						UInt16 l = 0;

						// When bSize is zero or negative, or when the record has no string block,
						// the string fields keep the values from the previous question.
						if (bSize > 0)
						{
							stringData = new string(reader.ReadChars(bSize));

							difficultyString = string.Empty;
							if (difficultyOffset > 0)
							{
								// The character at offset gives the field's length, and offset
								// then moves two characters on, past the length and the character
								// after it. The copy stops after that many characters, at the end
								// of the block or at a NUL character. For example, a length of 3
								// followed by "abc" two characters later yields "abc" and leaves
								// offset at 5.
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									difficultyString += stringData[offset];
									offset++;
									l--;
								}
							}

							refString = string.Empty;
							if (referenceOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									refString += stringData[offset];
									offset++;
									l--;
								}
							}

							textObjectiveString = string.Empty;
							if (textObjectiveOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									textObjectiveString += stringData[offset];
									offset++;
									l--;
								}
							}

							// State objectives use the same walk. Each of the 51 entries with a
							// positive offset takes the next length-prefixed string, and the
							// others stay empty.
							stateObjectiveString = new string[51];
							for (int j = 0; j < 51; ++j)
							{
								stateObjectiveString[j] = string.Empty;
								if (stateObjectiveOffset[j] > 0)
								{
									l = Convert.ToUInt16(stringData[offset]);
									offset += 2;
									while (l > 0 && offset < bSize && stringData[offset] != 0)
									{
										stateObjectiveString[j] += stringData[offset];
										offset++;
										l--;
									}
								}
							}

							topicString = string.Empty;
							if (topicOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									topicString += stringData[offset];
									offset++;
									l--;
								}
							}

							keywordsString = string.Empty;
							if (keywordsOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									keywordsString += stringData[offset];
									offset++;
									l--;
								}
							}

							miscString = string.Empty;
							if (miscOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]); offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									miscString += stringData[offset];
									offset++;
									l--;
								}
							}

							notesString = string.Empty;
							if (notesOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0 && offset < bSize && stringData[offset] != 0)
								{
									notesString += stringData[offset];
									offset++;
									l--;
								}
							}

							linkString = string.Empty;
							if (linkOffset > 0)
							{
								l = Convert.ToUInt16(stringData[offset]);
								offset += 2;
								while (l > 0
									&& offset < bSize
									&& stringData[offset] != 0)
								{
									linkString += stringData[offset];
									offset++;
									l--;
								}
							}

						}
					}

					// Question text and answer text are separate rich-text blocks. Each is read
					// only when its offset exceeds 16, from the position offset minus 16.
					if (questionOffset - 16 > 0)
					{
						reader.BaseStream.Seek(questionOffset - 16, SeekOrigin.Begin);
						ReadWPData(reader);
					}

					if (answerOffset - 16 > 0)
					{
						reader.BaseStream.Seek(answerOffset - 16, SeekOrigin.Begin);
						ReadWPData(reader);
					}
				}

				// Read Narrative Blocks
				for (int i = 0; i < numNarratives; i++)
				{
					// Narrative records follow the question records directly, because position now
					// points just past the last question record.
					reader.BaseStream.Seek(position, SeekOrigin.Begin);

					narrativeID = reader.ReadInt32();
					bankID = reader.ReadInt32();

					//name
					string narrativeName = new string(reader.ReadChars(26));
					reader.ReadBytes(2);
					wpNarrativeOffset = reader.ReadInt32();

					position += 40;

					// The narrative's text block is read without testing the offset first, so each
					// narrative record has to carry a valid one.
					reader.BaseStream.Seek(wpNarrativeOffset - 16, SeekOrigin.Begin);

					ReadWPData(reader);
				}

				// Read Matching Group Blocks
				for (int i = 0; i < numMatchingGroups; i++)
				{
					// Matching group records follow the narratives. Each is five int32 values (20
					// bytes), and its choices are one rich-text block read from choicesOffset
					// minus 16.
					reader.BaseStream.Seek(position, SeekOrigin.Begin);

					matchingGroupID = reader.ReadInt32();
					bankID = reader.ReadInt32();
					numChoices = reader.ReadInt32();
					numColumns = reader.ReadInt32();
					choicesOffset = reader.ReadInt32();

					position += 20;

					reader.BaseStream.Seek(choicesOffset - 16, SeekOrigin.Begin);
					ReadWPData(reader);
				}
			}
			catch (Exception e)
			{
				// After logging, throw; rethrows the same exception with its original stack trace,
				// so callers still see the failure.
				Console.Out.WriteLine("Error parsing bank " + e.ToString());
				throw;
			}
		}

		public UInt32 BankId
		{
			// Returns the first value read by Load, or 0 if Load has not run.
			get { return bankId; }
		}

		public string Subtitle
		{
			// Returns the 180-character subtitle as read, including any NUL padding, or null if
			// Load has not run.
			get { return subtitle; }
		}


		void InitEquationTemplates()
		{
		}



		//  Functions for packed ExamView bank parsing
		//
		void ReadWPData(BinaryReader reader)
		{
			// Reads one rich-text block from the reader's current position, which Load sets by
			// seeking. The block starts with an int32 size that counts itself, so blockSize - 4
			// bytes follow. These bytes go through Encrypt and are parsed from a MemoryStream,
			// where stream position p corresponds to block offset p + 4.
			WPPackedRecord packHeader;
			byte[] temp = new byte[4];

			Int64 blockSize = reader.ReadInt32();
			// A size under 4, or one larger than the bytes remaining, is rejected before
			// allocation. A size of exactly 4 gives an empty body.
			if (blockSize < 4 || blockSize - 4 > reader.BaseStream.Length - reader.BaseStream.Position)
			{
				throw new InvalidDataException("Text block size exceeds bank data.");
			}
			byte[] textBlock = reader.ReadBytes((int)(blockSize - 4));
			// The result of Encrypt replaces textBlock, so the header, text and object reads below
			// all see the transformed bytes.
			textBlock = Encrypt(textBlock);	// Un encrypt textBlock
			MemoryStream memStream = new MemoryStream(textBlock);

			packHeader.WPblockSize = blockSize;

			// Fourteen int32 values, read in order, fill the first 56 bytes. Together with the
			// size field they make the 60-byte header that headerSize counts.
			memStream.Read(temp, 0, 4);
			packHeader.dataVersion = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.textLength = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numRulers = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numRulerData = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numStyles = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numStyleData = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numFontNames = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numStyleSheets = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numSections = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numTables = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numCells = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			packHeader.numObjects = System.BitConverter.ToInt32(temp, 0);
			memStream.Read(temp, 0, 4);
			// wideChars is true only for a positive value; below it decides which pass supplies
			// objectOffset.
			packHeader.wideChars = (System.BitConverter.ToInt32(temp, 0) > 0);
			memStream.Read(temp, 0, 4);
			packHeader.contentFlags = System.BitConverter.ToInt32(temp, 0);

			const Int64 headerSize = 15L * 4L;

			// Each section offset, measured from the block start including its size field, is the
			// previous offset plus count times record size. The sections are text of textLength +
			// 1 characters, 12-byte rulers, 168-byte ruler data, 12-byte styles, 24-byte style
			// data, font names, 60-byte style sheets, 144-byte sections, 20-byte tables and
			// 52-byte cells. This pass uses one byte per character and 33 bytes per font name.
			Int64 textOffset = headerSize;
			Int64 rulerOffset = textOffset + (packHeader.textLength + 1) * 1;
			Int64 rulerDataOffset = rulerOffset + packHeader.numRulers * (3 * 4);
			Int64 styleOffset = rulerDataOffset + packHeader.numRulerData * 168;
			Int64 styleDataOffset = styleOffset + packHeader.numStyles * (3 * 4);
			Int64 fontNamesOffset = styleDataOffset + packHeader.numStyleData * (6 * 4);
			Int64 styleSheetOffset = fontNamesOffset + packHeader.numFontNames * 33;
			Int64 sectionOffset = styleSheetOffset + packHeader.numStyleSheets * 60;
			Int64 tableStyleOffset = sectionOffset + packHeader.numSections * 144;
			Int64 cellOffset = tableStyleOffset + packHeader.numTables * 20;
			Int64 objectOffset = cellOffset + packHeader.numCells * 52;

			// Get TextData
			textOffset = 60;
			rulerOffset = textOffset + (packHeader.textLength + 1) * 2;
			rulerDataOffset = rulerOffset + packHeader.numRulers * (3 * 4);
			styleOffset = rulerDataOffset + packHeader.numRulerData * 168;
			styleDataOffset = styleOffset + packHeader.numStyles * (3 * 4);
			fontNamesOffset = styleDataOffset + packHeader.numStyleData * (6 * 4);
			styleSheetOffset = fontNamesOffset + packHeader.numFontNames * 66;
			sectionOffset = styleSheetOffset + packHeader.numStyleSheets * 60;
			tableStyleOffset = sectionOffset + packHeader.numSections * 144;
			cellOffset = tableStyleOffset + packHeader.numTables * 20;
			// objectOffset takes the two-byte result only when wideChars is set; otherwise it
			// keeps the value from the one-byte pass. The text itself is read from offset 60
			// either way.
			if (packHeader.wideChars)
			{
				objectOffset = cellOffset + packHeader.numCells * 52;
			}
			
			// Block offset 60 is stream position 56, just after the header. Up to 1000 bytes are
			// read from there, fewer if the block is shorter, and the rest of buf stays zero.
			memStream.Seek(textOffset - 4, SeekOrigin.Begin);
			byte[] buf = new byte[1000];
			memStream.Read(buf, 0, 1000);
			string tempString1 = ConvertByteArrayToString(buf);

			// Get ObjectData
			// objectOffset contains the WPObjectRecord.
			if (packHeader.numObjects < 0 || packHeader.numObjects > textBlock.Length / 72)
			{
				throw new InvalidDataException("Object count exceeds text block.");
			}
			// Each object table entry is 18 int32 values (72 bytes), so the check above rejects a
			// negative count or one the block could not hold; for example, a 720-byte block allows
			// at most 10 objects.
			WPObjectRecord[] objectData = new WPObjectRecord[packHeader.numObjects];

			// The object table starts at objectOffset, which is stream position objectOffset - 4.
			memStream.Seek(objectOffset - 4, SeekOrigin.Begin);
			// Only OBJTYPE_VARIABLE objects put a value in mathMLEquation; the other slots stay
			// null.
			string[] mathMLEquation = new string[packHeader.numObjects];
			for (int i = 0; i < packHeader.numObjects; ++i)
			{
				memStream.Read(temp, 0, 4);
				objectData[i].beginPos = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].frameRect.left = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].frameRect.top = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].frameRect.right = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].frameRect.bottom = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].margins.left = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].margins.top = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].margins.right = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].margins.bottom = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].flags = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].objType = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].baseLine = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].minWidth = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].minHeight = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].maxWidth = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].maxHeight = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				objectData[i].ObjectProc = System.BitConverter.ToInt32(temp, 0);
				memStream.Read(temp, 0, 4);
				// objectData is read unsigned and is the block offset of this object's data,
				// shifted by -4 like the other offsets.
				objectData[i].objectData = System.BitConverter.ToUInt32(temp, 0);

				// The table position is saved because reading the object data moves the stream.
				// The seek at the end of the loop returns here for the next table entry.
				int savPos = (int)memStream.Position;

				// Values of 4 or less are treated as no data. For example, objectData 300 reads a
				// size at stream position 296 and that many bytes after it.
				if (objectData[i].objectData > 4)
				{
					memStream.Seek((Int64)(objectData[i].objectData - 4), SeekOrigin.Begin);
					memStream.Read(temp, 0, 4);
					Int64 size = System.BitConverter.ToInt32(temp, 0);
					// The size has to fit in what remains after the size field; otherwise
					// InvalidDataException ends the whole Load.
					if (size < 0 || size > memStream.Length - memStream.Position)
					{
						throw new InvalidDataException("Object size exceeds text block.");
					}
					WPOBJCONVERT convert;
					convert.oldBlock = new byte[size];
					memStream.Read(convert.oldBlock, 0, (int)size);

					// Each parser gets its own array holding only this object's bytes, so its
					// offsets count from just past the object's size field.
					switch (objectData[i].objType)
					{
						case OBJTYPE_PICTURE: // Picture
							ParseEVPictureObject(convert.oldBlock);
							break;
						case OBJTYPE_FIELD: // Field
							break;
						case OBJTYPE_HYPERLINK: // Hyperlink
							break;
						case OBJTYPE_VARIABLE:
							mathMLEquation[i] = ConvertByteArrayToString(convert.oldBlock);
							break;
						// Both equation object types share one parser, as do both graph types
						// below.
						case OBJTYPE_EQUATION:
						case OBJTYPE_EQUATION5:
							ParseEVEquationObject(convert.oldBlock);
							break;

						case OBJTYPE_GRAPH:
						case OBJTYPE_GRAPH5:
							ParseEVGraphObject(convert.oldBlock);
							break;
					}
				}
				memStream.Seek(savPos, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Walks a picture object's bytes in this order: a 16-byte header (two int16 values and
		/// three int32 values), optional data of dataSize bytes when bit 0 of formatFlags is set, a
		/// 40-byte bitmap header, 3 more bytes, then biSizeImage image bytes. Values go into the
		/// local wPicture, and size fields that overrun the block throw InvalidDataException.
		/// </summary>
		void ParseEVPictureObject(byte[] EVPictureBlock)
		{
			MemoryStream mStream = new MemoryStream(EVPictureBlock);
			byte[] bytes;

			WPPictureRecord wPicture;
			// index starts at 12, where dataSize sits. With bit 0 of formatFlags clear, the bitmap
			// header is read from there, so the four bytes read as dataSize are read again as
			// biSize. With the bit set, index becomes 12 + dataSize + 4, the end of the extra
			// data; for dataSize 20 that is 36.
			int index = 12;
			Int64 len = 0;

			// Get Header Information
			bytes = new byte[2];
			mStream.Read(bytes, 0, 2);
			wPicture.formatType = System.BitConverter.ToInt16(bytes, 0);
			bytes = new byte[2];
			mStream.Read(bytes, 0, 2);
			wPicture.formatFlags = System.BitConverter.ToInt16(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.idealWidth = System.BitConverter.ToInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.idealHeight = System.BitConverter.ToInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.dataSize = System.BitConverter.ToInt32(bytes, 0);

			if ((wPicture.formatFlags & 1) > 0)
			{
				len = wPicture.dataSize;
				if (len < 0 || len > EVPictureBlock.Length)
				{
					throw new InvalidDataException("Picture data size exceeds object block.");
				}
				mStream.Seek(16, SeekOrigin.Begin);
				bytes = new byte[len];
				mStream.Read(bytes, 0, (int)len);
				string str = ConvertByteArrayToString(bytes); // UNUSED
				index += (int)(len + 4);
			}

			mStream.Seek(index, SeekOrigin.Begin);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biSize = System.BitConverter.ToUInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biWidth = System.BitConverter.ToInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biHeight = System.BitConverter.ToInt32(bytes, 0);

			bytes = new byte[2];
			mStream.Read(bytes, 0, 2);
			wPicture.pDIB.biPlanes = System.BitConverter.ToUInt16(bytes, 0);
			bytes = new byte[2];
			mStream.Read(bytes, 0, 2);
			wPicture.pDIB.biBitCount = System.BitConverter.ToUInt16(bytes, 0);

			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biCompression = System.BitConverter.ToUInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biSizeImage = System.BitConverter.ToUInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biXPelsPerMeter = System.BitConverter.ToInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biYPelsPerMeter = System.BitConverter.ToInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biClrUsed = System.BitConverter.ToUInt32(bytes, 0);
			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			wPicture.pDIB.biClrImportant = System.BitConverter.ToUInt32(bytes, 0);

			// bytes still has length 4 from the biClrImportant read, so these three bytes fit into
			// it.
			mStream.Read(bytes, 0, 3);		// WORD and 1st BYTE are both padding
			// biSizeImage is compared with the whole block length before allocating. The read that
			// follows takes at most what remains and leaves the rest of the array zero.
			if (wPicture.pDIB.biSizeImage > (UInt64)EVPictureBlock.Length)
			{
				throw new InvalidDataException("Picture image size exceeds object block.");
			}
			bytes = new byte[(int)wPicture.pDIB.biSizeImage];
			mStream.Read(bytes, 0, (int)wPicture.pDIB.biSizeImage);
		}

		/// <summary>
		/// Parses one equation object. The block starts with an int32 size of the equation text
		/// area, a header fills bytes 4 to 31, and the slot text starts at 32. After
		/// ParseEquationText walks the top slot, the preference block at size + 8 is read, and 9
		/// style names are taken from its name area.
		/// </summary>
		void ParseEVEquationObject(byte[] EqBlock)
		{
			MemoryStream msEq = new MemoryStream(EqBlock);
			byte[] bytes, text;

			int size1 = 0;

			// Get Size
			bytes = new byte[4];
			msEq.Read(bytes, 0, 4);
			int size = System.BitConverter.ToInt32(bytes, 0);
			if (size < 0 || size > EqBlock.Length)
			{
				throw new InvalidDataException("Equation size exceeds object block.");
			}

			// The int32 at 4 + size is read as eqSize; for size 200 it is read at byte 204.
			int index = 4 + size;
			msEq.Seek(index, SeekOrigin.Begin);
			msEq.Read(bytes, 0, 4);
			int eqSize = System.BitConverter.ToInt32(bytes, 0);
			
			int offset = 32;
			msEq.Seek(offset, SeekOrigin.Begin);
			// text holds size bytes copied from position 32. ParseEquationText indexes it from 0,
			// so text index n matches stream position 32 + n.
			text = new byte[size];
			msEq.Read(text, 0, size);
			string mathXML = ConvertByteArrayToString(text);

			// Get Piles
			int textSize = 244;
			int templateSize = eqSize - textSize;		
			int ofset = textSize + size1 / 2;

			// Read Text
			msEq.Seek(4, SeekOrigin.Begin);		// 1st 4 bytes not used

			bytes = new byte[4];
			msEq.Read(bytes, 0, 4);
			EquationPackedHeaderRecord eHeader;
			eHeader.size = System.BitConverter.ToInt32(bytes, 0);
			msEq.Read(bytes, 0, 4);
			eHeader.textLength = System.BitConverter.ToInt32(bytes, 0);
			msEq.Read(bytes, 0, 4);
			eHeader.numPiles = System.BitConverter.ToInt32(bytes, 0);
			msEq.Read(bytes, 0, 4);
			eHeader.numSlots = System.BitConverter.ToInt32(bytes, 0);
			msEq.Read(bytes, 0, 4);
			eHeader.numTemplates = System.BitConverter.ToInt32(bytes, 0);
			msEq.Read(bytes, 0, 4);
			eHeader.numStyles = System.BitConverter.ToInt32(bytes, 0);
			msEq.Read(bytes, 0, 2);
			eHeader.alignment = System.BitConverter.ToInt16(bytes, 0);
			msEq.Read(bytes, 0, 2);
			eHeader.numVariables = System.BitConverter.ToInt16(bytes, 0);


			#pragma warning disable 219

			int indextemplate = 0;
			// The walk starts at text index 0 and stream position 32 and covers the top slot with
			// any nested templates and piles. The preference block below is found from size, not
			// from the byte count the walk returns.
			ParseEquationText(msEq, text, indextemplate, offset);

			// The preference block starts size + 8 bytes in and is 532 bytes long: 19 spacing
			// values, 5 sizes, 9 style records of four int32 values, the zoom value and a 288-byte
			// name area. For size 200 it starts at 208.
			msEq.Seek(size + 4 + 4, SeekOrigin.Begin);


			// Read template data
			EqPackedPrefRecord prefs;
			prefs.defaultSpacing = new int[19];
			prefs.defaultSize = new int[5];

			// Read int32
			for (int m = 0; m < 19; ++m)
			{
				bytes = new byte[4];
				msEq.Read(bytes, 0, 4);
				prefs.defaultSpacing[m] = System.BitConverter.ToInt32(bytes, 0);
			}

			// Read int32
			for (int m = 0; m < 5; ++m)
			{
				bytes = new byte[4];
				msEq.Read(bytes, 0, 4);
				prefs.defaultSize[m] = System.BitConverter.ToInt32(bytes, 0);
			}


			// Read "EqPackedStyleDataRecord" 9 times (36 int32_t's)
			prefs.defaultStyleData = new EqPackedStyleDataRecord[9];
			for (int m = 0; m < 9; ++m)
			{
				bytes = new byte[4];
				msEq.Read(bytes, 0, 4);
				prefs.defaultStyleData[m].nameOffset = System.BitConverter.ToInt32(bytes, 0);
				msEq.Read(bytes, 0, 4);
				prefs.defaultStyleData[m].charSet = System.BitConverter.ToInt32(bytes, 0);
				msEq.Read(bytes, 0, 4);
				prefs.defaultStyleData[m].isBold = (System.BitConverter.ToInt32(bytes, 0) > 0);
				msEq.Read(bytes, 0, 4);
				prefs.defaultStyleData[m].isItalic = (System.BitConverter.ToInt32(bytes, 0) > 0);
			}


			// read int32
			bytes = new byte[4];
			msEq.Read(bytes, 0, 4);
			prefs.defaultZoom = System.BitConverter.ToInt32(bytes, 0);

			bytes = new byte[288];
			msEq.Read(bytes, 0, 288);
			// prefs.fontName is the string form of the 288-byte name area; each style record's
			// nameOffset indexes into that string.
			prefs.fontName = ConvertByteArrayToString(bytes);

			string[] styleName = new string[9];
			for (int m = 0; m < 9; m++)
			{
				// Substring throws ArgumentOutOfRangeException when nameOffset is negative or
				// beyond fontName's length, and the exception reaches Load's catch.
				int ix = prefs.defaultStyleData[m].nameOffset;
				styleName[m] = GetString(prefs.fontName.Substring(ix));
			}

			#pragma warning restore 219
		}

		/// <summary>
		/// Walks one slot of equation text up to EQ_CODE_END_OF_SLOT and returns the bytes
		/// consumed, including that end byte; two plain characters followed by the end code return
		/// 3. index reads codes from EquationText while textOffset tracks the same place in msEq,
		/// where payloads are read, so each case advances both by the same amount.
		/// </summary>
		int ParseEquationText(MemoryStream msEq, byte[] EquationText, int index, int textOffset)
		{
			int startOffset = textOffset;

			EqMapRecord[] map;
			bool done = false;
			byte[] bytes;
			int count = 0;

			// If the text runs out before an end code, EquationText[index] throws
			// IndexOutOfRangeException.
			while (!done)
			{
				if (EquationText[index] == EQ_CODE_END_OF_SLOT
					|| EquationText[index] == EQ_CODE_TEMPLATE
					|| EquationText[index] == EQ_CODE_VARIABLE
					|| EquationText[index] == EQ_CODE_SHAPE
					|| EquationText[index] == EQ_CODE_STYLECHANGE
					|| EquationText[index] == EQ_CODE_CARRIAGE_RETURN)
				{
					if (count > 0) count = 0;
				}

				switch ((int)EquationText[index])
				{
					case EQ_CODE_STYLECHANGE:
						{
							// A style change is the code byte plus a 12-byte
							// EquationPackedStyleRecord, 13 bytes in all.
							index++;
							textOffset++;

							// Supposed to be 12/16 bytes in size.
							int localMem = 12;
							EquationPackedStyleRecord pStyle;
							msEq.Seek(textOffset, SeekOrigin.Begin);
							bytes = new byte[4];
							msEq.Read(bytes, 0, 4);
							pStyle.masterDataIndex = System.BitConverter.ToInt32(bytes, 0);
							msEq.Read(bytes, 0, 4);
							pStyle.overrideDataIndex = System.BitConverter.ToInt32(bytes, 0);
							msEq.Read(bytes, 0, 4);
							pStyle.size = System.BitConverter.ToInt32(bytes, 0);
							index += localMem;
							textOffset += localMem;
						}
						break;

					case EQ_CODE_SHAPE:
						{
							// A shape is the code byte and one int32, so both positions advance by
							// 5.
							int mem1 = textOffset;		// prob bookmark
							textOffset++;

							msEq.Seek(textOffset, SeekOrigin.Begin);
							bytes = new byte[4];
							msEq.Read(bytes, 0, 4);
							int embel = System.BitConverter.ToInt32(bytes, 0);	// UNUSED

							textOffset += 4;
							index += textOffset - mem1;
						}
						break;

					case EQ_CODE_VARIABLE:
						{
							// A variable is the code byte, a name and one terminator byte. Up to
							// 256 bytes are read, and the length of the string GetString returns
							// sets the advance: a name of length 3 moves both positions by 5.
							textOffset++;
							msEq.Seek(textOffset, SeekOrigin.Begin);
							bytes = new byte[256];
							msEq.Read(bytes, 0, 256);
							string tString = GetString(ConvertByteArrayToString(bytes));
							int i1 = tString.Length + 1;

							textOffset += i1;
							index += i1; 

							index++;
						}
						break;

					case EQ_CODE_CARRIAGE_RETURN:
						index++;
						textOffset++;
						break;

					case EQ_CODE_END_OF_SLOT:
						// The end code's byte is counted in textOffset, so the caller's total
						// includes it. index is not advanced because the loop ends here.
						textOffset++;
						done = true;
						break;

					case EQ_CODE_TEMPLATE:
						{
							// A template is the code byte, a 16-byte EquationPackedTemplateRecord,
							// extraInfoSize bytes of extra data and then numPiles piles, each
							// parsed recursively.
							textOffset++;
							index++;

							// every ptr eqtemplaterecord could be treated as a struct
							msEq.Seek(textOffset, SeekOrigin.Begin);
							bytes = new byte[4];
							msEq.Read(bytes, 0, 4);

							EquationPackedTemplateRecord pTemplate;
							pTemplate.defaultSize = System.BitConverter.ToInt32(bytes, 0);
							bytes = new byte[4];
							msEq.Read(bytes, 0, 4);
							pTemplate.numPiles = System.BitConverter.ToInt32(bytes, 0);
							bytes = new byte[4];
							msEq.Read(bytes, 0, 4);
							pTemplate.templateType = System.BitConverter.ToInt32(bytes, 0);
							bytes = new byte[4];
							msEq.Read(bytes, 0, 4);
							pTemplate.extraInfoSize = System.BitConverter.ToInt32(bytes, 0);
							// extraInfoSize is bounded by the text length, so a bad value throws
							// InvalidDataException rather than moving far past the data.
							if (pTemplate.extraInfoSize < 0 || pTemplate.extraInfoSize > EquationText.Length)
							{
								throw new InvalidDataException("Equation template size exceeds equation text.");
							}

							// templateType 0x00050001 gives tType 1 and subType 5, which the
							// lookups below turn into "radical" and "square-root".
							int tType = (int)pTemplate.templateType & 0xffff;				// LowOrder
							int subType = ((int)pTemplate.templateType >> 16) & 0xffff;		// HighOrder

							string tName;
							string sName;
							// Template types without a subtype table, including EQ_TEMPLATE_SETS
							// and codes 101 to 104, get a null map and so a null subtype name.
							switch (tType)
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
								// The matrix extra data is read from just after the template
								// record, 160 bytes into an EquationMatrixTemplateRecord.
								case EQ_TEMPLATE_MATRIX:
									{
										map = null;

										EquationMatrixTemplateRecord matrix;
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.columnAlign = System.BitConverter.ToInt32(bytes, 0);
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.rowAlign = System.BitConverter.ToInt32(bytes, 0);
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.numColumns = System.BitConverter.ToInt32(bytes, 0);
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.numRows = System.BitConverter.ToInt32(bytes, 0);
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.equalColumnWidths = (System.BitConverter.ToInt32(bytes, 0) > 0);
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.equalRowHeights = (System.BitConverter.ToInt32(bytes, 0) > 0);
										bytes = new byte[4];
										msEq.Read(bytes, 0, 4);
										matrix.lineColor = System.BitConverter.ToInt32(bytes, 0);

										bytes = new byte[26];
										msEq.Read(bytes, 0, 26);
										matrix.lineStyle = ConvertByteArrayToString(bytes);

										bytes = new byte[2];
										msEq.Read(bytes, 0, 2);
										matrix.linePosition = new int[26];
										for (int i = 0; i < 26; i++)
										{
											bytes = new byte[4];
											msEq.Read(bytes, 0, 4);

											matrix.linePosition[i] = System.BitConverter.ToInt32(bytes, 0);
										}
									}
									break;
								default:
									map = null;
									break;
							}

							// Both positions skip the 16-byte record and extraInfoSize bytes
							// whatever a case read. Where the piles begin therefore depends only
							// on extraInfoSize.
							textOffset = textOffset + pTemplate.extraInfoSize + 16;
							index = index + pTemplate.extraInfoSize + 16;

							if (tType != EQ_TEMPLATE_MATRIX)
							{
								tName = _LookupNameFromID(_gTemplateName, tType);
								sName = _LookupNameFromID(map, subType);
							}

							// The byte count each ParseEquationPile call returns moves both
							// positions on, so pile i + 1 starts where pile i ended. A template
							// inside a pile calls back into this method, so nesting depth sets
							// call depth.
							Int32 pile = 0;
							for (Int32 i = 1; i <= pTemplate.numPiles; i++)
							{
								pile = ParseEquationPile(msEq, EquationText, index, textOffset, i);
								textOffset = textOffset + pile;
								index = index + pile;
							}

						} // !Template

						break;

					default:
						count++;
						textOffset++;
						index++;
						break;
				}
			} // !while

			return textOffset - startOffset;
		}

		/// <summary>
		/// Parses one pile: it skips a 4-byte pile header, then walks one slot through
		/// ParseEquationText. It returns header plus slot bytes, for example 4 + 3 = 7 for a slot
		/// of two characters and its end code.
		/// </summary>
		int ParseEquationPile(MemoryStream msEq, byte[] EquationText, int index, int textOffset, int i)
		{
			int mem = textOffset;
			textOffset += 4;
			index += 4;
			textOffset = textOffset + ParseEquationText(msEq, EquationText, index, textOffset);
			return textOffset - mem;
		}

		/// <summary>
		/// Scans map from the start and returns the first entry whose id matches; a null map or no
		/// match returns null. The end marker (id -1, empty name) is scanned like any entry, so
		/// looking up -1 returns "". The exceptions are _gStyleName and _gStyleSize, where
		/// EQ_STYLE_TEXT and EQ_SIZE_FULL also have id -1 and come first.
		/// </summary>
		string _LookupNameFromID(EqMapRecord[] map, int id)
		{
			if (map == null)
			{
				return null;
			}

			// No table here has an entry with a null name, so the array length is what ends the
			// scan.
			for (int i = 0; i < map.Length && map[i].name != null; i++)
			{
				if (map[i].id == id)
				{
					return map[i].name;
				}
			}

			return null;
		}


		// Graph specific stuff
		//
		void ParseEVGraphObject(byte[] GraphBlock)
		{
			// Parses a graph object: a 264-byte header with two axes and display settings, then
			// numEquations equation records from byte 328. Each record is 1060 bytes, plus the
			// picture data after it for pictures. Parsed values go into the local arrays
			// graphInfo, axis and gInfo.
			int memloc = 0;
			int offset = 328;
			MemoryStream mStream = new MemoryStream(GraphBlock);

			WPGraphPtrW[] graphInfo = new WPGraphPtrW[1];
			// The four header strings are 8 bytes each. bytes is reused, and later reads of
			// shorter fields fill only its first bytes.
			byte[] bytes = new byte[8];
			mStream.Read(bytes, 0, 8);
			graphInfo[0].centerX = ConvertByteArrayToString(bytes);
			mStream.Read(bytes, 0, 8);
			graphInfo[0].centerY = ConvertByteArrayToString(bytes);
			mStream.Read(bytes, 0, 8);
			graphInfo[0].minX = ConvertByteArrayToString(bytes);
			mStream.Read(bytes, 0, 8);
			graphInfo[0].minY = ConvertByteArrayToString(bytes);

			bytes = new byte[4];
			mStream.Read(bytes, 0, 4);
			graphInfo[0].graphType = System.BitConverter.ToInt32(bytes, 0);
			mStream.Read(bytes, 0, 4);
			graphInfo[0].numEquations = System.BitConverter.ToInt32(bytes, 0);
			mStream.Read(bytes, 0, 4);
			graphInfo[0].flags = System.BitConverter.ToInt32(bytes, 0);

			WPGraphAxisRecordW[] axis = new WPGraphAxisRecordW[2];

			for (int i = 0; i < 2; ++i)
			{
				// Four bytes are skipped before each axis's 9-byte label and seven after it.
				mStream.Read(bytes, 0, 4);// UNUSED
				bytes = new byte[9];
				mStream.Read(bytes, 0, 9);
				axis[i].label = ConvertByteArrayToString(bytes);
				bytes = new byte[7];
				mStream.Read(bytes, 0, 7);	// UNUSED
				bytes = new byte[8];
				mStream.Read(bytes, 0, 8);
				axis[i].unitsPerTick = System.BitConverter.ToDouble(bytes, 0);
				bytes = new byte[4];
				mStream.Read(bytes, 0, 4);
				axis[i].ticksPerInch = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				axis[i].ticksPerLabel = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				axis[i].axisWidth = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				axis[i].axisColor = System.BitConverter.ToInt32(bytes, 0);

				// gFont fontInfo
				mStream.Read(bytes, 0, 2);
				axis[i].fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
				// This font layout puts a 2-byte gap after textFace and another after textColor,
				// 56 bytes in all, which differs from the header fonts Load reads.
				bytes = new byte[33];
				mStream.Read(bytes, 0, 33);
				axis[i].fontInfo.fontName = ConvertByteArrayToString(bytes);
				// ReadByte returns -1 at the end of the stream, and Convert.ToByte(-1) throws
				// OverflowException.
				axis[i].fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
				axis[i].fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
				axis[i].fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
				bytes = new byte[4];
				mStream.Read(bytes, 0, 4);
				axis[i].fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
				mStream.Read(bytes, 0, 2);
				mStream.Read(bytes, 0, 4);
				axis[i].fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
				mStream.Read(bytes, 0, 2);
				axis[i].fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
				mStream.Read(bytes, 0, 4);
				axis[i].fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
				mStream.Read(bytes, 0, 2);

				mStream.Read(bytes, 0, 2);
				axis[i].showTickMarks = System.BitConverter.ToUInt16(bytes, 0) > 0;
				mStream.Read(bytes, 0, 2);
				axis[i].labelTickMarks = System.BitConverter.ToUInt16(bytes, 0) > 0;
			}




			mStream.Read(bytes, 0, 4);
			graphInfo[0].display.backgroundColor = System.BitConverter.ToInt32(bytes, 0);
			mStream.Read(bytes, 0, 4);
			graphInfo[0].display.backgroundPattern = System.BitConverter.ToInt32(bytes, 0);
			mStream.Read(bytes, 0, 4);
			graphInfo[0].display.backgroundStyle = System.BitConverter.ToInt32(bytes, 0);

			// The header ends at byte 264. Equations are read from the fixed offset 328, and the
			// bytes in between are passed over.
			mStream.Seek(offset, SeekOrigin.Begin);
			Int64 graphLoc = offset;
			// The count is bounded by the block length before the array is allocated, and a
			// negative count throws.
			if (graphInfo[0].numEquations < 0 || graphInfo[0].numEquations > GraphBlock.Length)
			{
				throw new InvalidDataException("Graph equation count exceeds object block.");
			}
			WPGraphEquationRecordW[] gInfo = new WPGraphEquationRecordW[graphInfo[0].numEquations];

			#pragma warning disable 219

			for (int i = 0; i < graphInfo[0].numEquations; i++)
			{
				// Each equation starts at graphLoc; memloc keeps that start for the picture case.
				mStream.Seek(graphLoc, SeekOrigin.Begin);
				memloc = (int)mStream.Position;
				// The common part is 80 bytes: three 16-byte strings, seven int32 values and two
				// 16-bit values. Type-specific data follows at memloc + 80.
				bytes = new byte[16];
				mStream.Read(bytes, 0, 16);
				gInfo[i].minDomain = ConvertByteArrayToString(bytes);
				mStream.Read(bytes, 0, 16);
				gInfo[i].maxDomain = ConvertByteArrayToString(bytes);
				mStream.Read(bytes, 0, 16);
				gInfo[i].condition = ConvertByteArrayToString(bytes);
				bytes = new byte[4];
				mStream.Read(bytes, 0, 4);
				gInfo[i].equationType = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				gInfo[i].relation = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				gInfo[i].pattern = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				gInfo[i].color = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				gInfo[i].shade = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				gInfo[i].continuous = System.BitConverter.ToInt32(bytes, 0);
				mStream.Read(bytes, 0, 4);
				gInfo[i].drawingSpeed = System.BitConverter.ToInt32(bytes, 0);
				bytes = new byte[2];
				mStream.Read(bytes, 0, 2);
				gInfo[i].drawEquation = System.BitConverter.ToUInt16(bytes, 0);
				mStream.Read(bytes, 0, 2);
				gInfo[i].drawArrows = System.BitConverter.ToUInt16(bytes, 0);

				// The next record normally starts 1060 bytes on; the picture case replaces this
				// with a position past its picture data.
				graphLoc = graphLoc + 1060;


				// Types outside 0 to 23 read nothing more and move on by 1060.
				switch (gInfo[i].equationType)
				{
					case GRAPH_EQ_PICTURE:
						// read a WPGraphEqPictureRecordW record
						bytes = new byte[4];
						// After a skipped int32 come pictureSize, a 31-byte name (EQ_EMBELL_FROWN
						// is 31) and four 16-byte strings.
						mStream.Read(bytes, 0, 4);	// UNUSED
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pictureSize = System.BitConverter.ToUInt32(bytes, 0);
						bytes = new byte[EQ_EMBELL_FROWN];
						mStream.Read(bytes, 0, EQ_EMBELL_FROWN);
						gInfo[i].info.picture.pictureName = ConvertByteArrayToString(bytes);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.picture.xOffset = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.picture.yOffset = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.picture.width = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.picture.height = ConvertByteArrayToString(bytes);

						// The bitmap header follows the fixed 1060-byte record, so the stream goes
						// back to the record start and moves 1060 on from there.
						mStream.Seek(memloc, SeekOrigin.Begin);	// start of field
						mStream.Seek(1060, SeekOrigin.Current);

						memloc = (int)mStream.Position;

						// bytes is 16 long here; each read fills its first 4 bytes, which is all
						// the conversion uses.
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biSize = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biWidth = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biHeight = System.BitConverter.ToInt32(bytes, 0);
						bytes = new byte[2];
						mStream.Read(bytes, 0, 2);
						gInfo[i].info.picture.pDIB.biPlanes = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 2);
						gInfo[i].info.picture.pDIB.biBitCount = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biCompression = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biSizeImage = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biXPelsPerMeter = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biYPelsPerMeter = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biClrUsed = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.picture.pDIB.biClrImportant = System.BitConverter.ToUInt32(bytes, 0);

						// pictureSize counts from the start of the bitmap header. With a record at
						// 328 and pictureSize 2000, the header sits at 1388 and the next equation
						// starts at 3388, overriding the graphLoc set above.
						mStream.Seek(memloc, SeekOrigin.Begin);	// start of pDIB
						mStream.Seek(gInfo[i].info.picture.pictureSize, SeekOrigin.Current);
						graphLoc = mStream.Position;
						break;

					case GRAPH_EQ_FUNCX:
					case GRAPH_EQ_FUNCY:
					case GRAPH_EQ_FUNCR:
						// read a WPGraphEqFunctionRecordW record
						bytes = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
						// EQ_CODE_MIDDLEUPPERHORZBRACE is 51, so the function text is a 51-byte
						// field; the parametric case reads two such fields.
						mStream.Read(bytes, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
						gInfo[i].info.function.f = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_PARABOLA:
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.parabola.type = System.BitConverter.ToInt32(bytes, 0);
						// The buffer is 32 bytes, but each read refills only its first 16, so each
						// conversion sees 16 data bytes followed by 16 zero bytes.
						bytes = new byte[32];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.parabola.a = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.parabola.h = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.parabola.k = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_CIRCLE:
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.circle.type = System.BitConverter.ToInt32(bytes, 0);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.circle.r = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.circle.h = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.circle.k = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_ELLIPSE:
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ellipse.type = System.BitConverter.ToInt32(bytes, 0);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ellipse.a = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ellipse.b = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ellipse.h = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ellipse.k = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_HYPERBOLA:
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.hyperbola.type = System.BitConverter.ToInt32(bytes, 0);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.hyperbola.a = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.hyperbola.b = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.hyperbola.h = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.hyperbola.k = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_LINEPOINT:
					case GRAPH_EQ_POINT:
						// A point is 116 bytes: three 16-byte strings, three int32 values and a
						// 56-byte font block laid out as in the axis records. Point and linepoint
						// share this layout.
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.point.x = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.point.y = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.point.labelText = ConvertByteArrayToString(bytes);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.point.pointStyle = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.point.labelStyle = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.point.labelPosition = System.BitConverter.ToInt32(bytes, 0);

						mStream.Read(bytes, 0, 2);
						gInfo[i].info.point.fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[33];
						mStream.Read(bytes, 0, 33);
						gInfo[i].info.point.fontInfo.fontName = ConvertByteArrayToString(bytes);
						gInfo[i].info.point.fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.point.fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.point.fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.point.fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.point.fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						gInfo[i].info.point.fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.point.fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						break;

					case GRAPH_EQ_SEGMENT:
					case GRAPH_EQ_LINESEGMENT:
						// Two points are read in sequence. Here pointSize comes from a four-byte
						// slot, so each font block is 58 bytes and each point 118.
						gInfo[i].info.segment.point = new WPGraphEqPointRecordW[2];
						for (int ptr = 0; ptr < 2; ptr++)
						{
							bytes = new byte[16];
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.segment.point[ptr].x = ConvertByteArrayToString(bytes);
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.segment.point[ptr].y = ConvertByteArrayToString(bytes);
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.segment.point[ptr].labelText = ConvertByteArrayToString(bytes);
							bytes = new byte[4];
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].pointStyle = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].labelStyle = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].labelPosition = System.BitConverter.ToInt32(bytes, 0);

							mStream.Read(bytes, 0, 2);
							gInfo[i].info.segment.point[ptr].fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
							bytes = new byte[33];
							mStream.Read(bytes, 0, 33);
							gInfo[i].info.segment.point[ptr].fontInfo.fontName = ConvertByteArrayToString(bytes);
							gInfo[i].info.segment.point[ptr].fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
							gInfo[i].info.segment.point[ptr].fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
							gInfo[i].info.segment.point[ptr].fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
							bytes = new byte[4];
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
							mStream.Read(bytes, 0, 2);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.segment.point[ptr].fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
							mStream.Read(bytes, 0, 2);
						}
						break;

					case GRAPH_EQ_POLYNOMIAL:
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.polynomial.type = System.BitConverter.ToInt32(bytes, 0);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.polynomial.scaleFactor = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.polynomial.verticalShift = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.polynomial.slopeAtZero = ConvertByteArrayToString(bytes);
						// The two points after the three polynomial strings use the same 118-byte
						// layout as segment points.
						gInfo[i].info.polynomial.point = new WPGraphEqPointRecordW[2];
						for (int ptr = 0; ptr < 2; ptr++)
						{
							bytes = new byte[16];
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.polynomial.point[ptr].x = ConvertByteArrayToString(bytes);
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.polynomial.point[ptr].y = ConvertByteArrayToString(bytes);
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.polynomial.point[ptr].labelText = ConvertByteArrayToString(bytes);
							bytes = new byte[4];
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].pointStyle = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].labelStyle = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].labelPosition = System.BitConverter.ToInt32(bytes, 0);

							bytes = new byte[2];
							mStream.Read(bytes, 0, 2);
							gInfo[i].info.polynomial.point[ptr].fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
							bytes = new byte[33];
							mStream.Read(bytes, 0, 33);
							gInfo[i].info.polynomial.point[ptr].fontInfo.fontName = ConvertByteArrayToString(bytes);
							gInfo[i].info.polynomial.point[ptr].fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
							gInfo[i].info.polynomial.point[ptr].fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
							gInfo[i].info.polynomial.point[ptr].fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
							bytes = new byte[4];
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
							mStream.Read(bytes, 0, 2);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.polynomial.point[ptr].fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
							mStream.Read(bytes, 0, 2);
						}
						break;

					case GRAPH_EQ_PARAMETRIC:
						bytes = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
						mStream.Read(bytes, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
						gInfo[i].info.parametric.f = ConvertByteArrayToString(bytes);
						bytes = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
						mStream.Read(bytes, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
						gInfo[i].info.parametric.g = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_NORMALCURVE:
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.normal.mean = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.normal.standardDeviation = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.normal.shadeMin = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.normal.shadeMax = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.normal.scale = ConvertByteArrayToString(bytes);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.normal.shade = (System.BitConverter.ToInt32(bytes, 0) > 0);
						break;

					case GRAPH_EQ_SHAPE:
						// Shape names are 31-byte fields, like picture names.
						bytes = new byte[EQ_EMBELL_FROWN];
						mStream.Read(bytes, 0, EQ_EMBELL_FROWN);
						gInfo[i].info.shape.shapeName = ConvertByteArrayToString(bytes);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.shape.xOffset = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.shape.yOffset = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.shape.width = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.shape.height = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_TEXT:
						// Two bytes are skipped before the 31-byte text field; bytes still has
						// length 2 from the common part.
						mStream.Read(bytes, 0, 2);
						bytes = new byte[EQ_EMBELL_FROWN];
						mStream.Read(bytes, 0, EQ_EMBELL_FROWN);
						gInfo[i].info.text.text = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 2);
						gInfo[i].info.text.fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[33];
						mStream.Read(bytes, 0, 33);
						gInfo[i].info.text.fontInfo.fontName = ConvertByteArrayToString(bytes);
						gInfo[i].info.text.fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.text.fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.text.fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.text.fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.text.fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.text.fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.text.fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.text.centerX = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.text.centerY = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.text.rotation = ConvertByteArrayToString(bytes);
						break;

					case GRAPH_EQ_PIECHART:
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.xOffset = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.yOffset = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.width = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.height = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.startAngle = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.pieHeight = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.piechart.gap = ConvertByteArrayToString(bytes);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.piechart.direction = System.BitConverter.ToInt32(bytes, 0);

						mStream.Read(bytes, 0, 2);
						gInfo[i].info.piechart.fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[33];
						mStream.Read(bytes, 0, 33);
						gInfo[i].info.piechart.fontInfo.fontName = ConvertByteArrayToString(bytes);
						gInfo[i].info.piechart.fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.piechart.fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.piechart.fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.piechart.fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.piechart.fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.piechart.fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.piechart.fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);

						// A fixed twelve slices of 64 bytes are read, 768 bytes in all.
						gInfo[i].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
						for (int ptr = 0; ptr < 12; ptr++)
						{
							bytes = new byte[16];
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.piechart.slice[ptr].degree = ConvertByteArrayToString(bytes);
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.piechart.slice[ptr].label = ConvertByteArrayToString(bytes);
							mStream.Read(bytes, 0, 16);
							gInfo[i].info.piechart.slice[ptr].explodeDistance = ConvertByteArrayToString(bytes);
							bytes = new byte[4];
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.piechart.slice[ptr].linePattern = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.piechart.slice[ptr].lineColor = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.piechart.slice[ptr].faceShade = System.BitConverter.ToInt32(bytes, 0);
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.piechart.slice[ptr].faceColor = System.BitConverter.ToUInt32(bytes, 0);
						}
						break;

					case GRAPH_EQ_COMPOUND:
						// EQ_CODE_LEFTUPPERHORZBRACE is 50, so fifty int32 flags are read, each
						// true only when positive.
						gInfo[i].info.compound.includeEquation = new bool[EQ_CODE_LEFTUPPERHORZBRACE];
						bytes = new byte[4];
						for (int ptr = 0; ptr < EQ_CODE_LEFTUPPERHORZBRACE; ptr++)
						{
							mStream.Read(bytes, 0, 4);
							gInfo[i].info.compound.includeEquation[ptr] = System.BitConverter.ToInt32(bytes, 0) > 0;
						}
						break;

					case GRAPH_EQ_POINTTHETA:
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.pointTheta.r = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.pointTheta.theta = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.pointTheta.labelText = ConvertByteArrayToString(bytes);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.pointStyle = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.labelStyle = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.labelPosition = System.BitConverter.ToInt32(bytes, 0);

						mStream.Read(bytes, 0, 2);
						gInfo[i].info.pointTheta.fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[33];
						mStream.Read(bytes, 0, 33);
						gInfo[i].info.pointTheta.fontInfo.fontName = ConvertByteArrayToString(bytes);
						gInfo[i].info.pointTheta.fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.pointTheta.fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.pointTheta.fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.pointTheta.fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						break;

					case GRAPH_EQ_RAY:
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.type = System.BitConverter.ToInt32(bytes, 0);
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ray.endPoint.x = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ray.endPoint.y = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.ray.endPoint.labelText = ConvertByteArrayToString(bytes);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.pointStyle = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.labelStyle = System.BitConverter.ToInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.labelPosition = System.BitConverter.ToInt32(bytes, 0);

						mStream.Read(bytes, 0, 2);
						gInfo[i].info.ray.endPoint.fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[33];
						mStream.Read(bytes, 0, 33);
						gInfo[i].info.ray.endPoint.fontInfo.fontName = ConvertByteArrayToString(bytes);
						gInfo[i].info.ray.endPoint.fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.ray.endPoint.fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.ray.endPoint.fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.ray.endPoint.fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						break;

					case GRAPH_EQ_LINE:
						break;	// no data

					case GRAPH_EQ_BOXWHISKER:
						// Five 16-byte strings, then an int32 point style, 84 bytes in all.
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.boxWhisker.lowerExtreme = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.boxWhisker.lowerQuartile = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.boxWhisker.median = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.boxWhisker.upperQuartile = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.boxWhisker.upperExtreme = ConvertByteArrayToString(bytes);
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.boxWhisker.pointStyle = System.BitConverter.ToInt32(bytes, 0);
						break;

					case GRAPH_EQ_VECTOR:
						// Vector data has no style integers: its three strings are followed
						// directly by a 58-byte font block.
						bytes = new byte[16];
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.vector.startValue = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.vector.endValue = ConvertByteArrayToString(bytes);
						mStream.Read(bytes, 0, 16);
						gInfo[i].info.vector.labelText = ConvertByteArrayToString(bytes);

						mStream.Read(bytes, 0, 2);
						gInfo[i].info.vector.fontInfo.dataMask = System.BitConverter.ToUInt16(bytes, 0);
						bytes = new byte[33];
						mStream.Read(bytes, 0, 33);
						gInfo[i].info.vector.fontInfo.fontName = ConvertByteArrayToString(bytes);
						gInfo[i].info.vector.fontInfo.pitchAndFamily = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.vector.fontInfo.charSet = Convert.ToByte(mStream.ReadByte());
						gInfo[i].info.vector.fontInfo.outPrecision = Convert.ToByte(mStream.ReadByte());
						bytes = new byte[4];
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.vector.fontInfo.textFace = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.vector.fontInfo.textMask = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.vector.fontInfo.pointSize = System.BitConverter.ToUInt16(bytes, 0);
						mStream.Read(bytes, 0, 4);
						gInfo[i].info.vector.fontInfo.textColor = System.BitConverter.ToUInt32(bytes, 0);
						mStream.Read(bytes, 0, 2);
						break;
				}
			}

			#pragma warning restore 219
		}

		void ParseEVFieldObject(byte[] EVFieldBlock)
		{
			// Reads a field object's layout: two int16 values, a 41-byte name (EQ_CODE_RIGHTPAREN
			// is 41) passed through GetString, and one more byte. The values go into the local
			// fRecord.
			MemoryStream mStream = new MemoryStream(EVFieldBlock);
			byte[] bytes = new byte[2];

			mStream.Read(bytes, 0, 2);
			WPFieldRecord fRecord;
			fRecord.fieldID = System.BitConverter.ToInt16(bytes, 0);
			mStream.Read(bytes, 0, 2);
			fRecord.justification = System.BitConverter.ToInt16(bytes, 0);		

			bytes = new byte[EQ_CODE_RIGHTPAREN];
			mStream.Read(bytes, 0, EQ_CODE_RIGHTPAREN);
			fRecord.fieldName = GetString(ConvertByteArrayToString(bytes));

			// bytes still has length 41 here, so reading one byte into it fits.
			mStream.Read(bytes, 0, 1);
		}
	}
}
