/*
 * Walks a binary question-bank stream and pulls its records apart. Load reads a fixed header of
 * titles, per-type counts, font records and record counts. It then steps through fixed-size
 * question, narrative and matching-group records with a running cursor, seeking out to each
 * record's packed strings and word-processor blocks. ReadWPData reads a block's header, works out
 * where each section starts, copies every embedded object's bytes and hands them to the picture,
 * field or equation parser by object type. The equation parser walks byte-coded text with
 * ParseEquationText, which recurses through ParseEquationPile and names templates from the
 * sentinel-ended EqMapRecord tables. Parsed values land in instance fields that each record
 * overwrites, and every read follows stream order, so the sequence of reads must not be
 * rearranged.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace garviNo.ExamViewContent
{
	#region EV1 Parsing
	#region Parsing Class
	/// <summary>
	/// Parsed values are kept in instance fields rather than returned; BankId and Subtitle expose
	/// two of them, and every other parse step only advances through the data.
	/// </summary>
	internal class ExamViewBankV1 : ExamViewContentContainer
	{
		#region Constants
		/// <summary>
		/// Question type codes from each record's 16-bit type word. Load gives TF through MA their
		/// own layouts; SA, every code from PR to OT and any unknown value take the short-answer
		/// layout through the default case. Every layout is 10 bytes long.
		/// </summary>
		private const int TF_TYPE =			0;
		private const int MTF_TYPE =		1;
		private const int MC_TYPE =			2;
		private const int YN_TYPE =			3;
		private const int NR_TYPE =			4;
		private const int CO_TYPE =			5;
		private const int MA_TYPE =			6;
		private const int SA_TYPE =			7;
		private const int PR_TYPE =			8;
		private const int ES_TYPE =			9;
		private const int CA_TYPE =			10;
		private const int OT_TYPE =			11;

		/// <summary>
		/// Object type codes stored in each 72-byte word-processor object record. ReadWPData sends
		/// picture and metafile objects to ParseEVPictureObject, equations to ParseEVEquationObject
		/// and fields to ParseEVFieldObject. It copies but does not parse user objects and any
		/// other value.
		/// </summary>
		private const int V1_OBJTYPE_PICTURE =		0;
		private const int V1_OBJTYPE_FIELD =		1;
		private const int V1_OBJTYPE_USER =			2;
		private const int V1_OBJTYPE_EQUATION =		3;
		private const int V1_OBJTYPE_METAFILE =		4;
		private const int V1_OBJTYPE_MAX =			5;

		/// <summary>
		/// Template values are the low 16 bits of a template record's type word in
		/// ParseEquationText. Values 0 to 6 pick a sub-type table and 8 reads matrix data; any
		/// other value, including 7 and 101 to 104, gets no sub-type table.
		/// </summary>
		private const int EQ_TEMPLATE_FENCE =					0;
		private const int EQ_TEMPLATE_RADICAL =					1;
		private const int EQ_TEMPLATE_SUBSCRIPT =				2;
		private const int EQ_TEMPLATE_SUMMATION =				3;
		private const int EQ_TEMPLATE_INTEGRAL =				4;
		private const int EQ_TEMPLATE_LINES =					5;
		private const int EQ_TEMPLATE_ARROWS =					6;
		private const int EQ_TEMPLATE_SETS =					7;
		private const int EQ_TEMPLATE_MATRIX =					8;
		private const int EQ_TEMPLATE_SETS_PRODUCT =			101;
		private const int EQ_TEMPLATE_SETS_COPRODUCT =			102;
		private const int EQ_TEMPLATE_SETS_INTERSECTION =		103;
		private const int EQ_TEMPLATE_SETS_UNION =				104;

		/// <summary>
		/// Fence variations, looked up in _gFenceSubType when a template's low word is
		/// EQ_TEMPLATE_FENCE and its high word holds one of these values.
		/// </summary>
		private const int EQ_FENCE_PARENTHESIS =		0;
		private const int EQ_FENCE_BRACKETS =			1;
		private const int EQ_FENCE_BRACES =				2;
		private const int EQ_FENCE_ANGLE =				3;
		private const int EQ_FENCE_SINGLE_VERTICAL =	4;
		private const int EQ_FENCE_DOUBLE_VERTICAL =	5;
		private const int EQ_FENCE_FLOOR_BRACKETS =		6;
		private const int EQ_FENCE_CEILING_BRACKETS =	7;
		private const int EQ_FENCE_LEFT_BRACKETS =		8;
		private const int EQ_FENCE_RIGHT_BRACKETS =		9;
		private const int EQ_FENCE_OUT_BRACKETS =		10;
		private const int EQ_FENCE_BRACKET_PAREN =		11;
		private const int EQ_FENCE_PAREN_BRACKET =		12;
		private const int EQ_FENCE_TOP_PAREN =			13;
		private const int EQ_FENCE_BOTTOM_PAREN =		14;
		private const int EQ_FENCE_LEFT_PAREN =			15;
		private const int EQ_FENCE_RIGHT_PAREN =		16;
		private const int EQ_FENCE_LEFT_BRACKET =		17;
		private const int EQ_FENCE_RIGHT_BRACKET =		18;
		private const int EQ_FENCE_LEFT_BRACE =			19;
		private const int EQ_FENCE_RIGHT_BRACE =		20;
		private const int EQ_FENCE_LEFT_ANGLE =			21;
		private const int EQ_FENCE_RIGHT_ANGLE =		22;
		private const int EQ_FENCE_LEFT_SINGLE =		23;
		private const int EQ_FENCE_RIGHT_SINGLE =		24;
		private const int EQ_FENCE_LEFT_DOUBLE =		25;
		private const int EQ_FENCE_RIGHT_DOUBLE =		26;
		private const int EQ_FENCE_SINGLE_ANGLE =		27;
		private const int EQ_FENCE_ANGLE_SINGLE =		28;
		private const int EQ_FENCE_ANGLE_SINGLE_ANGLE = 29;
		private const int EQ_FENCE_ARC_OVER =			30;

		/// <summary>
		/// Fraction and radical variations share one numbering, 0 to 8, because both are looked up
		/// in _gRadicalSubType under EQ_TEMPLATE_RADICAL.
		/// </summary>
		private const int EQ_FRACTION_STACKED =			0;
		private const int EQ_FRACTION_SUB_STACKED =		1;
		private const int EQ_FRACTION_DIAGONAL =		2;
		private const int EQ_FRACTION_SUB_DIAGONAL =	3;
		private const int EQ_FRACTION_SLASHED =			4;

		private const int EQ_RADICAL_SQUARE_ROOT =		5;
		private const int EQ_RADICAL_NTH_ROOT =			6;
		private const int EQ_RADICAL_DIVISION =			7;
		private const int EQ_RADICAL_DIVISION_QUOTIENT = 8;

		/// <summary>
		/// Summation variations 0 to 4, named through _gSummationSubType.
		/// </summary>
		private const int EQ_SUMMATION_NO_LIMITS =		0;
		private const int EQ_SUMMATION_UNDER_LIMIT =	1;
		private const int EQ_SUMMATION_UNDER_OVER_LIMIT = 2;
		private const int EQ_SUMMATION_SUB_LIMIT =		3;
		private const int EQ_SUMMATION_SUB_SUPER_LIMIT = 4;

		/// <summary>
		/// Integral variations 0 to 19 go in groups of none, underscript and subscript for each
		/// integral kind, named through _gIntegralSubType.
		/// </summary>
		private const int EQ_INTEGRAL_IND_NONE =		0;
		private const int EQ_INTEGRAL_DEF_OVER_UNDER =	1;
		private const int EQ_INTEGRAL_DEF_SUB_SUPER =	2;
		private const int EQ_INTEGRAL_UNDER =			3;
		private const int EQ_INTEGRAL_SUB =				4;
		private const int EQ_INTEGRAL_DOUBLE_NONE =		5;
		private const int EQ_INTEGRAL_DOUBLE_UNDER =	6;
		private const int EQ_INTEGRAL_DOUBLE_SUB =		7;
		private const int EQ_INTEGRAL_TRIPLE_NONE =		8;
		private const int EQ_INTEGRAL_TRIPLE_UNDER =	9;
		private const int EQ_INTEGRAL_TRIPLE_SUB =		10;
		private const int EQ_INTEGRAL_CONTOUR_NONE =	11;
		private const int EQ_INTEGRAL_CONTOUR_UNDER =	12;
		private const int EQ_INTEGRAL_CONTOUR_SUB =		13;
		private const int EQ_INTEGRAL_AREA_NONE =		14;
		private const int EQ_INTEGRAL_AREA_UNDER =		15;
		private const int EQ_INTEGRAL_AREA_SUB =		16;
		private const int EQ_INTEGRAL_VOLUME_NONE =		17;
		private const int EQ_INTEGRAL_VOLUME_UNDER =	18;
		private const int EQ_INTEGRAL_VOLUME_SUB =		19;

		/// <summary>
		/// Line template variations; the under-bar forms continue the numbering after the over-bar
		/// forms in _gLineSubType.
		/// </summary>
		private const int EQ_OVERBAR_SINGLE =			0;
		private const int EQ_OVERBAR_DOUBLE =			1;
		private const int EQ_UNDERBAR_SINGLE =			2;
		private const int EQ_UNDERBAR_DOUBLE =			3;

		/// <summary>
		/// Arrow template variations 0 to 7, named through _gArrowSubType.
		/// </summary>
		private const int EQ_ARROW_UNDER_RIGHT =		0;
		private const int EQ_ARROW_UNDER_LEFT =			1;
		private const int EQ_ARROW_UNDER_BOTH =			2;
		private const int EQ_ARROW_OVER_RIGHT =			3;
		private const int EQ_ARROW_OVER_LEFT =			4;
		private const int EQ_ARROW_OVER_BOTH =			5;
		private const int EQ_SMALL_ARROW_RIGHT =		6;
		private const int EQ_SMALL_ARROW_BOTH =			7;

		/// <summary>
		/// Indexes into the 19 default spacing values that ParseEVEquationObject reads into
		/// EqPackedPrefRecord.defaultSpacing.
		/// </summary>
		private const int EQ_SPACING_LINE =				0;
		private const int EQ_SPACING_MATRIX_ROW =		1;
		private const int EQ_SPACING_MATRIX_COL =		2;
		private const int EQ_SPACING_SUPERSCRIPT_HEIGHT = 3;
		private const int EQ_SPACING_SUBSCRIPT_DEPTH =	4;
		private const int EQ_SPACING_LIMIT_HEIGHT =		5;
		private const int EQ_SPACING_LIMIT_DEPTH =		6;
		private const int EQ_SPACING_LIMIT_LINE_SPACING = 7;
		private const int EQ_SPACING_NUMERATOR_HEIGHT =	8;
		private const int EQ_SPACING_DENOMINATOR_DEPTH = 9;
		private const int EQ_SPACING_FRACTION_OVERHANG = 10;
		private const int EQ_SPACING_FRACTION_THICKNESS = 11;
		private const int EQ_SPACING_SUBFRACT_THICKNESS = 12;
		private const int EQ_SPACING_FENCE_OVERHANG =	13;
		private const int EQ_SPACING_SPACING_ADJUSTMENT = 14;
		private const int EQ_SPACING_MINIMum_GAP =		15;
		private const int EQ_SPACING_RADICAL_GAP =		16;
		private const int EQ_SPACING_EMBELLISHMENT_GAP = 17;
		private const int EQ_SPACING_PRIME_HEIGHT =		18;

		private const int EQ_CMD_NEW =					1;
		private const int EQ_CMD_DESTROY =				2;
		private const int EQ_CMD_RECALC =				3;
		private const int EQ_CMD_DRAW =					4;
		private const int EQ_CMD_INIT =					5;
		private const int EQ_CMD_LEFTARROW =			6;
		private const int EQ_CMD_RIGHTARROW =			7;
		private const int EQ_CMD_GETNUMPILES =			8;
		private const int EQ_CMD_GETPACKEDSIZE =		9;
		private const int EQ_CMD_PACK =					10;
		private const int EQ_CMD_UNPACK =				11;
		private const int EQ_CMD_GETBEHAVIOR =			12;
		private const int EQ_CMD_CANMOVELEFT =			13;

		private const int EQ_SPACE_LEFTFENCE =			0;
		private const int EQ_SPACE_RIGHTFENCE =			1;
		private const int EQ_SPACE_OPERATOR =			2;
		private const int EQ_SPACE_TEXT =				3;
		private const int EQ_SPACE_RELATIONAL =			4;
		private const int EQ_SPACE_FUNCTION =			5;
		private const int EQ_SPACE_PUNCTUATION =		6;
		private const int EQ_SPACE_FRACTION =			7;
		private const int EQ_SPACE_NUMBER =				8;
		private const int EQ_SPACE_SPACE =				9;

		/// <summary>
		/// Subscript-template variations named through _gSubscriptSubType; the left-side,
		/// over/under and large forms continue the same 0 to 14 range.
		/// </summary>
		private const int EQ_SUPER_RIGHT =				0;
		private const int EQ_SUB_RIGHT =				1;
		private const int EQ_SUPER_SUB_RIGHT =			2;
		private const int EQ_SUPER_LEFT =				3;
		private const int EQ_SUB_LEFT =					4;
		private const int EQ_SUPER_SUB_LEFT =			5;
		private const int EQ_OVER =						6;
		private const int EQ_UNDER =					7;
		private const int EQ_OVER_UNDER =				8;
		private const int EQ_LARGE_SUPER =				9;
		private const int EQ_LARGE_SUB =				10;
		private const int EQ_LARGE_SUPER_SUB =			11;
		private const int EQ_LARGE_OVER =				12;
		private const int EQ_LARGE_UNDER =				13;
		private const int EQ_LARGE_OVER_UNDER =			14;

		/// <summary>
		/// Byte codes in equation text. ParseEquationText gives end-of-slot, template, style
		/// change, variable, shape and carriage return their own cases. Every other byte, including
		/// alignment, embellishment, the space codes and printable characters, is consumed as a
		/// single byte.
		/// </summary>
		private const int EQ_CODE_END_OF_SLOT =			0;
		private const int EQ_CODE_TEMPLATE =			1;
		private const int EQ_CODE_ALIGNMENT =			2;
		private const int EQ_CODE_EMBELLISHMENT =		3;
		private const int EQ_CODE_ZERO_SPACE =			4;
		private const int EQ_CODE_POINT_SPACE =			5;
		private const int EQ_CODE_THIN_SPACE =			6;
		private const int EQ_CODE_THICK_SPACE =			7;
		private const int EQ_CODE_EM_SPACE =			8;
		private const int EQ_CODE_STYLECHANGE =			9;
		private const int EQ_CODE_VARIABLE =			10;
		private const int EQ_CODE_SHAPE =				11;
		private const int EQ_CODE_CARRIAGE_RETURN =		13;
		private const int EQ_CODE_SPACE =				32;
		private const int EQ_CODE_EXCLAMATION =			33;
		private const int EQ_CODE_FORALL =				34;
		private const int EQ_CODE_POUNDSIGN =			35;
		private const int EQ_CODE_THEREEXISTS =			36;
		private const int EQ_CODE_DOLLAR =				36;
		private const int EQ_CODE_PERCENTAGE =			37;
		private const int EQ_CODE_AMPERSAND =			38;
		private const int EQ_CODE_SUCHTHAT =			39;
		private const int EQ_CODE_LEFTPAREN =			40;
		private const int EQ_CODE_RIGHTPAREN =			41;
		private const int EQ_CODE_ASTERISK =			42;
		private const int EQ_CODE_PLUS =				43;
		private const int EQ_CODE_MINUS =				45;
		private const int EQ_CODE_DECIMAL =				46;
		private const int EQ_CODE_SLASH =				47;
		private const int EQ_CODE_TRIPLEPRIME =			48;
		private const int EQ_CODE_HORZBRACECONNECTOR =	49;
		private const int EQ_CODE_LEFTUPPERHORZBRACE =	50;
		private const int EQ_CODE_MIDDLEUPPERHORZBRACE =51;
		private const int EQ_CODE_RIGHTUPPERHORZBRACE =	52;
		private const int EQ_CODE_LEFTLOWERHORZBRACE =	53;
		private const int EQ_CODE_MIDDLELOWERHORZBRACE =54;
		private const int EQ_CODE_RIGHTLOWERHORZBRACE = 55;	

		/// <summary>
		/// Horizontal alignments 0 to 4 and vertical alignments 5 to 7 share one numbering and are
		/// split between _gAlignmentName and _gVAlignmentName.
		/// </summary>
		private const int EQ_ALIGN_LEFT =				0;
		private const int EQ_ALIGN_CENTER =				1;
		private const int EQ_ALIGN_RIGHT =				2;
		private const int EQ_ALIGN_EQUALS =				3;
		private const int EQ_ALIGN_DECIMAL =			4;
		private const int EQ_ALIGN_TOP =				5;
		private const int EQ_ALIGN_BASELINE =			6;
		private const int EQ_ALIGN_BOTTOM =				7;

		/// <summary>
		/// Matrix border line kinds. _gMatrixBorderName has no entry for EQ_MATRIX_LINE_NONE, so
		/// looking up 0 there returns null.
		/// </summary>
		private const int EQ_MATRIX_LINE_NONE =			0;
		private const int EQ_MATRIX_LINE_SINGLE =		1;
		private const int EQ_MATRIX_LINE_DOUBLE =		2;
		private const int EQ_MATRIX_LINE_DASHED =		3;
		private const int EQ_MATRIX_LINE_DOTTED =		4;

		/// <summary>
		/// Style ids run from -1 down to -11. The value -1 equals the id of every table's end
		/// marker; this works only because _LookupNameFromID stops on an empty name, not on id -1.
		/// </summary>
		private const int EQ_STYLE_TEXT =				-1;
		private const int EQ_STYLE_FUNCTION =			-2;
		private const int EQ_STYLE_VARIABLE =			-3;
		private const int EQ_STYLE_LCGREEK =			-4;
		private const int EQ_STYLE_UCGREEK =			-5;
		private const int EQ_STYLE_SYMBOL =				-6;
		private const int EQ_STYLE_MATRIX_VECTOR =		-7;
		private const int EQ_STYLE_NUMBER =				-8;
		private const int EQ_STYLE_PRIVATE =			-9;
		private const int EQ_STYLE_GREEK =				-10;
		private const int EQ_STYLE_MATH =				-11;

		/// <summary>
		/// Size ids are 0 or negative; _gStyleSize maps 0 to default and the negatives to named
		/// sizes.
		/// </summary>
		private const int EQ_SIZE_DEFAULT =				0;
		private const int EQ_SIZE_FULL =				-1;
		private const int EQ_SIZE_SUBSCRIPT =			-2;
		private const int EQ_SIZE_SUBSUBSCRIPT =		-3;
		private const int EQ_SIZE_SYMBOL =				-4;
		private const int EQ_SIZE_SUBSYMBOL =			-5;

		/// <summary>
		/// Embellishment ids start at 13. _gAccentName lists only 14 to 34 and leaves out
		/// EQ_EMBELL_NONE, so a lookup of 13 returns null.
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
		private const int EQ_EMBELL_FROWN = 31;
		private const int EQ_EMBELL_SMILE = 32;
		private const int EQ_EMBELL_BACK_PRIME = 33;
		private const int EQ_EMBELL_QUESTION_MARK = 34;

		#region Graph Equation Types
		private const int GRAPH_EQ_FUNCX =				0;
		private const int GRAPH_EQ_FUNCY =				1;
		private const int GRAPH_EQ_PARABOLA =			2;
		private const int GRAPH_EQ_CIRCLE =				3;
		private const int GRAPH_EQ_ELLIPSE =			4;
		private const int GRAPH_EQ_HYPERBOLA =			5;
		private const int GRAPH_EQ_POINT =				6;
		private const int GRAPH_EQ_SEGMENT =			7;
		private const int GRAPH_EQ_POLYNOMIAL =			8;
		private const int GRAPH_EQ_PARAMETRIC =			9;
		private const int GRAPH_EQ_NORMALCURVE =		10;
		private const int GRAPH_EQ_PICTURE =			11;
		private const int GRAPH_EQ_TEXT =				12;
		private const int GRAPH_EQ_COMPOUND =			13;
		private const int GRAPH_EQ_FUNCR =				14;
		private const int GRAPH_EQ_POINTTHETA =			15;
		private const int GRAPH_EQ_LINEPOINT =			16;
		private const int GRAPH_EQ_LINESEGMENT =		17;
		private const int GRAPH_EQ_RAY =				18;
		private const int GRAPH_EQ_LINE =				19;
		private const int GRAPH_EQ_BOXWHISKER =			20;
		private const int GRAPH_EQ_VECTOR =				21;
		private const int GRAPH_EQ_SHAPE =				22;
		private const int GRAPH_EQ_PIECHART =			23;
		#endregion
		#endregion

		#region Member Variables
		/// <summary>
		/// Set from the first 32-bit value Load reads and exposed through BankId.
		/// </summary>
		uint bankId;
		/// <summary>
		/// Set from the second 80-character header field and exposed through Subtitle.
		/// </summary>
		string subtitle;
		string author;
		string publisher;
		string copyright;
		string bookName;
		string coverPicturePath;
		string alternativeBankPath;
		uint alternateBankId;
		string stateObjectivesFilePath;
		/// <summary>
		/// One 16-bit count per question type code, 0 to 11, read in code order from the header.
		/// </summary>
		UInt16[] availableQuestionTypeCounts;
		/// <summary>
		/// Thirty 16-bit values read straight after the question type counts.
		/// </summary>
		UInt16[] availableMatchingGroupCounts;
		bool overrideTestPrefs;
		uint maxQuestionID;
		uint maxNarrativeID;
		uint maxGroupID;
		/// <summary>
		/// Fifteen entries. Each is the hyphenated hex text BitConverter.ToString makes from 4 raw
		/// bytes, so bytes 01 02 03 04 become "01-02-03-04".
		/// </summary>
		string[] stateNames;
		/// <summary>
		/// Six flags, each true only when its signed 16-bit header word is positive.
		/// </summary>
		bool[] show;
		char prefFlags;
		int numberStyle;
		int answerStyle;
		byte choiceChar;
		int mcChoiceSequence;
		int startingQuestionNumber;
		byte tfShowChoices;
		byte numberContinuously;
		byte allowMixedTypes;
		int[] defaultPoints;
		int displayPlacement;
		int numQuestions;
		int numNarratives;
		int numMatchingGroups;
		bool lockedForEditing;
		/// <summary>
		/// Twelve signed 16-bit values read after the record counts, widened to int.
		/// </summary>
		int[] typeOrder;
		string miscLabel;
		string miscName;
		string otherLabel;
		string otherName;
		//QUESTION RECORD VARIABLES
		long questionID;
		/// <summary>
		/// Question-record fields from here on are overwritten by each record Load reads, so after
		/// Load they hold the last question's values.
		/// </summary>
		long QuesbankID;
		short type;
		long narrative;
		long narrativeBankID;
		/// <summary>
		/// File offsets of the question and answer word-processor blocks. Load subtracts 8 before
		/// seeking and skips a block when the result is not positive.
		/// </summary>
		long questionOffset;
		long answerOffset;
		UInt64 groupID;
		UInt64 createTime;
		int numVariables;
		int totalSize;
		int flags;
		long varOffset;
		/// <summary>
		/// Offset of the record's packed string block, also reduced by 8 before use.
		/// </summary>
		int stringOffset;
		/// <summary>
		/// These offsets, through linkOffset, serve only as present or absent flags. A positive
		/// value means the next length-prefixed string in the packed block belongs to that field;
		/// the value is never used as a position.
		/// </summary>
		short difficultyOffset;
		short pageReferenceOffset;
		short textObjectiveOffset;
		short[] stateObjectiveOffset;
		short notesOffset;
		short linkOffset;
		short answerSpace;
		int points;
		/// <summary>
		/// Read with ReadChar, so its byte width follows the reader's encoding; the 57-byte step in
		/// Load counts it as one byte.
		/// </summary>
		char flag;
		/// <summary>
		/// The 16-bit size of the most recently read packed string block, widened.
		/// </summary>
		long blockSize;
		/// <summary>
		/// Packed string block of the current record as read by ReadChars, with one char for each
		/// byte under a single-byte encoding.
		/// </summary>
		string stringData;
		string difficultyString;
		string pageRefString;
		string textObjectiveString;
		string topicString;
		string notesString;
		string linkString;
		string[] stateObjectiveString;
		string packedWP;

		/// <summary>
		/// Id-to-name tables used by _LookupNameFromID. Each ends with an entry of id -1 and an
		/// empty name, and the lookup stops at that entry. This table has no entry for 7 or 8.
		/// </summary>
		EqMapRecord[] _gTemplateName = { 
			new EqMapRecord(0, "fence"),
			new EqMapRecord(1, "radical"),
			new EqMapRecord(2, "subscript"),
			new EqMapRecord(3, "summation"),
			new EqMapRecord(4, "integral"),
			new EqMapRecord(5, "lines"),
			new EqMapRecord(6, "arrows"),
			new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT, "product"),
			new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT, "coproduct"),
			new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION, "intersection"),
			new EqMapRecord(EQ_TEMPLATE_SETS_UNION, "union"),
			new EqMapRecord(-1, "")	
		};

		/// <summary>
		/// The first entry shares id -1 with the end marker, but the lookup stops on an empty name,
		/// so "text" still resolves.
		/// </summary>
		EqMapRecord[] _gStyleName = {
			new EqMapRecord(EQ_STYLE_TEXT,  "text"),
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
			new EqMapRecord(-1, "")
		};	

		/// <summary>
		/// Its default entry has id 0 and a non-empty name, so 0 resolves here even though it sorts
		/// before the negative sizes.
		/// </summary>
		EqMapRecord[] _gStyleSize = {
			new EqMapRecord(0, "default"),
			new EqMapRecord(EQ_SIZE_FULL, "full"),
			new EqMapRecord(EQ_SIZE_SUBSCRIPT, "subscript"),
			new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
			new EqMapRecord(EQ_SIZE_SYMBOL, "symbol"),
			new EqMapRecord(EQ_SIZE_SUBSYMBOL, "small-symbol"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gFenceSubType = {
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
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Serves both fractions (0 to 4) and radicals (5 to 8) under EQ_TEMPLATE_RADICAL.
		/// </summary>
		EqMapRecord[] _gRadicalSubType =	{
			new EqMapRecord(EQ_FRACTION_STACKED, "fraction"),
			new EqMapRecord(EQ_FRACTION_SUB_STACKED, "small-fraction"),
			new EqMapRecord(EQ_FRACTION_DIAGONAL, "diagonal-fraction"),
			new EqMapRecord(EQ_FRACTION_SUB_DIAGONAL, "small-diagonal-fraction"),
			new EqMapRecord(EQ_FRACTION_SLASHED, "slash-fraction"),
			new EqMapRecord(EQ_RADICAL_SQUARE_ROOT, "square-root"),
			new EqMapRecord(EQ_RADICAL_NTH_ROOT, "nth-root"),
			new EqMapRecord(EQ_RADICAL_DIVISION, "division"),
			new EqMapRecord(EQ_RADICAL_DIVISION_QUOTIENT, "division-quotient"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Variation names for EQ_TEMPLATE_SUBSCRIPT.
		/// </summary>
		EqMapRecord[] _gSubscriptSubType = {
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
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gSummationSubType = {
			new EqMapRecord(EQ_SUMMATION_NO_LIMITS, "none"),
			new EqMapRecord(EQ_SUMMATION_UNDER_LIMIT, "underscript"),
			new EqMapRecord(EQ_SUMMATION_UNDER_OVER_LIMIT, "over-underscript"),
			new EqMapRecord(EQ_SUMMATION_SUB_LIMIT, "subscript"),
			new EqMapRecord(EQ_SUMMATION_SUB_SUPER_LIMIT, "super-subscript"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gIntegralSubType = {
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
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gLineSubType = {
			new EqMapRecord(EQ_OVERBAR_SINGLE, "single"),
			new EqMapRecord(EQ_OVERBAR_DOUBLE, "double"),
			new EqMapRecord(EQ_UNDERBAR_SINGLE, "under-single"),
			new EqMapRecord(EQ_UNDERBAR_DOUBLE, "under-double"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gArrowSubType = {
			new EqMapRecord(EQ_ARROW_UNDER_RIGHT, "under-right"),
			new EqMapRecord(EQ_ARROW_UNDER_LEFT, "under-left"),
			new EqMapRecord(EQ_ARROW_UNDER_BOTH, "under-both"),
			new EqMapRecord(EQ_ARROW_OVER_RIGHT, "over-right"),
			new EqMapRecord(EQ_ARROW_OVER_LEFT, "over-left"),
			new EqMapRecord(EQ_ARROW_OVER_BOTH, "over-both"),
			new EqMapRecord(EQ_SMALL_ARROW_RIGHT, "small-right"),
			new EqMapRecord(EQ_SMALL_ARROW_BOTH, "small-both"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Keys start at 14; 13 is absent, so it resolves to null.
		/// </summary>
		EqMapRecord[] _gAccentName = {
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
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Keys are the space byte codes 4 to 8 from equation text, not a separate numbering.
		/// </summary>
		EqMapRecord[] _gSpaceName = {
			new EqMapRecord(EQ_CODE_ZERO_SPACE, "zero"),
			new EqMapRecord(EQ_CODE_POINT_SPACE, "point"),
			new EqMapRecord(EQ_CODE_THIN_SPACE, "thin"),
			new EqMapRecord(EQ_CODE_THICK_SPACE, "thick"),
			new EqMapRecord(EQ_CODE_EM_SPACE, "em"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Only the horizontal alignment ids 0 to 4.
		/// </summary>
		EqMapRecord[] _gAlignmentName = {
			new EqMapRecord(EQ_ALIGN_LEFT, "left"),
			new EqMapRecord(EQ_ALIGN_CENTER, "center"),
			new EqMapRecord(EQ_ALIGN_RIGHT, "right"),
			new EqMapRecord(EQ_ALIGN_EQUALS, "equals"),
			new EqMapRecord(EQ_ALIGN_DECIMAL, "decimal"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Only the vertical alignment ids 5 to 7.
		/// </summary>
		EqMapRecord[] _gVAlignmentName = { 
			new EqMapRecord(EQ_ALIGN_TOP, "top"),
			new EqMapRecord(EQ_ALIGN_BASELINE, "baseline"),
			new EqMapRecord(EQ_ALIGN_BOTTOM, "bottom"),
			new EqMapRecord(-1, "")
		};

		EqMapRecord[] _gMatrixBorderName = {
			new EqMapRecord(EQ_MATRIX_LINE_SINGLE, "single"),
			new EqMapRecord(EQ_MATRIX_LINE_DOUBLE, "double"),
			new EqMapRecord(EQ_MATRIX_LINE_DASHED, "dashed"),
			new EqMapRecord(EQ_MATRIX_LINE_DOTTED, "dotted"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Ids 0 to 7 by position, independent of the negative EQ_STYLE_ ids used in _gStyleName.
		/// </summary>
		EqMapRecord[] _gPrefFontName = {
			new EqMapRecord(0, "text"),
			new EqMapRecord(1, "function"),
			new EqMapRecord(2, "variable"),
			new EqMapRecord(3, "greek-lc"),
			new EqMapRecord(4, "greek-uc"),
			new EqMapRecord(5, "symbol"),
			new EqMapRecord(6, "matrix-vector"),
			new EqMapRecord(7, "numeric"),
			new EqMapRecord(-1, "")
		};

		/// <summary>
		/// Ids 0 to 4 by position, independent of the EQ_SIZE_ ids in _gStyleSize.
		/// </summary>
		EqMapRecord[] _gPrefSizeName = {
			new EqMapRecord(0, "full"),
			new EqMapRecord(1, "subscript"),
			new EqMapRecord(2, "small-subscript"),
			new EqMapRecord(3, "symbol"),
			new EqMapRecord(4, "small-symbol"),
			new EqMapRecord(-1, "")
		};

		//NARRATIVE RECORD VARIABLES
		long narrativeID;
		/// <summary>
		/// Shared by the narrative and matching-group loops, so it ends up holding the bank id of
		/// the last such record read.
		/// </summary>
		long bankID;
		/// <summary>
		/// Holds the bank's first 80-character header field. The narrative loop reads names into a
		/// local, so they don't overwrite it.
		/// </summary>
		string name;
		string reference;
		bool showOnlyOnce;
		/// <summary>
		/// Narrative block offset, reduced by 8 before seeking and used without a range check.
		/// </summary>
		long wpNarrativeOffset;
		//MATCHING GROUP RECORD VARIABLES
		long matchingGroupID;
		short numChoices;
		short numColumns;
		/// <summary>
		/// Offset of the matching group's choices block, handled like wpNarrativeOffset.
		/// </summary>
		long choicesOffset;
		#endregion

		#region Initialization

		/// <summary>
		/// Passes platform and version straight to the base class; every field keeps its default
		/// until Load runs.
		/// </summary>
		internal ExamViewBankV1(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion) :
			base(platformOrigin, majorVersion, minorVersion)
		{
		}

		#endregion
		#region Load/Save

		/// <summary>
		/// ///READ A BANK
		/// </summary>
		internal override void Load(BinaryReader reader)
		{
			// Reads the header, then numQuestions question records, then numNarratives narrative
			// records, then numMatchingGroups group records. Each record list follows the previous
			// one at the running cursor current. Any exception is logged and rethrown, and fields
			// set before the failure keep their new values.
			try
			{
				bankId = reader.ReadUInt32();
				// ReadChars counts characters, so these fixed widths line up with the byte layout
				// only when the reader's encoding uses one byte per character.
				name = new string(reader.ReadChars(80));
				subtitle = new string(reader.ReadChars(80));
				publisher = new string(reader.ReadChars(80));
				bookName = new string(reader.ReadChars(80));
				coverPicturePath = new string(reader.ReadChars(16));
				// Twelve counts, one per question type code from TF_TYPE to OT_TYPE.
				this.availableQuestionTypeCounts = new ushort[12];
				for (int index = 0; index < 12; ++index)
					this.availableQuestionTypeCounts[index] = reader.ReadUInt16();
				this.availableMatchingGroupCounts = new ushort[30];
				for (int index = 0; index < 30; ++index)
					this.availableMatchingGroupCounts[index] = reader.ReadUInt16();
				this.maxQuestionID = reader.ReadUInt32();
				this.maxNarrativeID = reader.ReadUInt32();
				this.maxGroupID = reader.ReadUInt32();
				this.stateNames = new string[15];
				for (int index = 0; index < 15; ++index)
					this.stateNames[index] = string.Empty + BitConverter.ToString(reader.ReadBytes(4));
				this.show = new bool[6];
				for (int index = 0; index < 6; ++index)
					this.show[index] = reader.ReadInt16() > 0;
				this.prefFlags = (char)reader.ReadByte();
				// Five font records of 52 single-byte units each (2 + 33 + 1 + 1 + 1 + 4 + 4 + 2 +
				// 4). Reading them into a local array moves the stream past all five.
				gFont[] gFontArray = new gFont[5];
				for (int index = 0; index < 5; ++index)
				{
					gFontArray[index].dataMask = reader.ReadUInt16();
					gFontArray[index].fontName = new string(reader.ReadChars(33));
					gFontArray[index].pitchAndFamily = reader.ReadByte();
					gFontArray[index].charSet = reader.ReadByte();
					gFontArray[index].outPrecision = reader.ReadByte();
					gFontArray[index].textFace = reader.ReadUInt32();
					gFontArray[index].textMask = reader.ReadUInt32();
					gFontArray[index].pointSize = reader.ReadUInt16();
					gFontArray[index].textColor = reader.ReadUInt32();
				}
				// answerStyle comes before numberStyle in the stream, so these reads stay in this
				// order.
				this.answerStyle = reader.ReadInt16();
				this.numberStyle = reader.ReadInt16();
				// Record counts drive the three loops below. They are signed 16-bit values, so a
				// negative count runs no iterations.
				this.numQuestions = reader.ReadInt16();
				this.numNarratives = reader.ReadInt16();
				this.numMatchingGroups = reader.ReadInt16();
				this.typeOrder = new int[12];
				for (int index = 0; index < 12; ++index)
					this.typeOrder[index] = reader.ReadInt16();

				// The lookups during parsing use the _g table fields, which their initializers set
				// before the constructor runs; this call builds only local tables.
				InitEquationTemplates();

				// current marks the next fixed-size record. Each pass seeks back to it because
				// reading strings and word-processor blocks moves the stream elsewhere. A question
				// record advances it by 26 + 10 + 57 = 93 bytes.
				long current = reader.BaseStream.Position;
				for (int i = 0; i < numQuestions; ++i)
				{
					reader.BaseStream.Seek(current, SeekOrigin.Begin);
					// The 26-byte common part: two 32-bit ids, a 16-bit type, then four 32-bit
					// values.
					questionID = reader.ReadInt32();
					QuesbankID = reader.ReadInt32();
					type = reader.ReadInt16();
					narrative = reader.ReadInt32();
					narrativeBankID = reader.ReadInt32();
					questionOffset = reader.ReadInt32();
					answerOffset = reader.ReadInt32();
					current += 26;

					// Every branch consumes exactly 10 bytes, reading the type's fields and
					// skipping padding, so the trailing part starts at the same place whatever the
					// type. For example, MC reads four 16-bit values (8 bytes) and skips 2.
					switch (type)
					{
						// A 2-byte answer plus 8 bytes of padding.
						case TF_TYPE:
							TrueFalseTag trueFalse;
							trueFalse.answer = reader.ReadInt16();
							current += 2;
							current += 8;
							reader.ReadBytes(8);
							break;
						// A 4-byte height, a 2-byte answer and 4 bytes of padding.
						case MTF_TYPE:
							ModifiedTrueFalseTag modTrueFalse;
							modTrueFalse.answerHeight = reader.ReadInt32();
							modTrueFalse.answer = reader.ReadInt16();
							current += 6;
							reader.ReadBytes(4);
							current += 4;
							break;
						// Four 16-bit values with 2 bytes of padding.
						case MC_TYPE:
							MultipleChoiceTag multiChoice;
							multiChoice.answer = reader.ReadInt16();
							multiChoice.scramble = reader.ReadInt16();
							multiChoice.choices = reader.ReadInt16();
							multiChoice.columns = reader.ReadInt16();
							current += 8;
							current += 2;
							reader.ReadBytes(2);
							break;
						// Same layout as TF: a 2-byte answer and 8 bytes of padding.
						case YN_TYPE:
							YesNoTag yesNo;
							yesNo.answer = reader.ReadInt16();
							current += 2;
							reader.ReadBytes(8);
							current += 8;
							break;
						// A 4-byte height and 6 bytes of padding, shared by NR, CO and the default
						// case.
						case NR_TYPE:
							NumericResponseTag numRes;
							numRes.answerHeight = reader.ReadInt32();
							current += 4;
							reader.ReadBytes(6);
							current += 6;
							break;
						case CO_TYPE:
							CompletionTag completion;
							completion.answerHeight = reader.ReadInt32();
							current += 4;
							reader.ReadBytes(6);
							current += 6;
							break;
						// 4 + 4 + 2 = 10 bytes with no padding.
						case MA_TYPE:
							MatchingTag matching;
							matching.groupID = reader.ReadInt32();
							matching.groupBankID = reader.ReadInt32();
							matching.answer = reader.ReadInt16();
							current += 10;
							break;
						// PR, ES, CA, OT and unknown codes read the same 4-byte height and 6 bytes
						// of padding as SA.
						case SA_TYPE:
						default:
							ShortAnswerTag shortAns;
							shortAns.answerHeight = reader.ReadInt32();
							current += 4;
							reader.ReadBytes(6);
							current += 6;
							break;
					}
					// OK - WE ARE PAST THE QUESTION OR COULD BE PAST TYPE RECORD
					// NEED TO FIND ASCII OR PACKED STRUCTURE DATA AND PARSE ACCORDINGLY
					stringOffset = reader.ReadInt32();
					// The trailing part is 4 + 2 + 2 + 2 + 15 × 2 + 2 + 2 + 2 + 1 + 10 = 57 bytes,
					// which matches the step added to current below.
					difficultyOffset = reader.ReadInt16();
					pageReferenceOffset = reader.ReadInt16();
					textObjectiveOffset = reader.ReadInt16();
					stateObjectiveOffset = new short[15];	//packed struct stuff - they are offsets to data
					for (int index = 0; index < 15; ++index) //15 regions, each region offset points to text
						stateObjectiveOffset[index] = reader.ReadInt16();
					notesOffset = reader.ReadInt16();
					linkOffset = reader.ReadInt16();
					answerSpace = reader.ReadInt16();
					flag = reader.ReadChar();
					reader.ReadBytes(10);
					current += 57;

					// difOffset is one cursor shared by every string below. The strings sit back
					// to back in a fixed order: difficulty, page reference, text objective, 15
					// state objectives, notes, link. Only strings whose offset is positive are
					// present, so skipping an absent one leaves the cursor where it is.
					int difOffset = 0;
					// A stored offset of 8 or less means no string block. Like a block size of 0
					// or less, it leaves the string fields holding the previous record's values.
					if( (stringOffset - 8) > 0)
					{
						reader.BaseStream.Seek(stringOffset - 8, SeekOrigin.Begin);
						short strBlockSize = reader.ReadInt16();
						blockSize = strBlockSize;
						ushort stringLength = 0;
						if (strBlockSize > 0)
						{

							stringData = new string(reader.ReadChars(strBlockSize)); //packed struct packed strings

							difficultyString = string.Empty;
							if (difficultyOffset > 0)
							{
								stringLength = Convert.ToUInt16(stringData[difOffset]);
								difOffset++;
								// If a NUL ends the text early, the cursor stays on it. The next
								// present string then reads that NUL as a zero length and comes
								// out empty.
								for (; (stringLength > 0) && (difOffset < strBlockSize) && (stringData[difOffset] != 0); difOffset++, stringLength--)
									difficultyString += stringData[difOffset];
							}
							pageRefString = string.Empty;
							if (pageReferenceOffset > 0)
							{
								stringLength = Convert.ToUInt16(stringData[difOffset]);
								difOffset++;
								for (; (stringLength > 0) && (difOffset < strBlockSize) && (stringData[difOffset] != 0); difOffset++, stringLength--)
									pageRefString += stringData[difOffset];
							}
							textObjectiveString = string.Empty;
							if (textObjectiveOffset > 0)
							{
								stringLength = Convert.ToUInt16(stringData[difOffset]);
								difOffset++;
								for (; (stringLength > 0) && (difOffset < strBlockSize) && (stringData[difOffset] != 0); difOffset++, stringLength--)
								 textObjectiveString += stringData[difOffset];
							}
							// A new array is made for every record that has a block, and absent
							// entries are left as empty strings.
							stateObjectiveString = new string[15];
							for (int index = 0; index < 15; ++index)
							{
								stateObjectiveString[index] = string.Empty;
								if (stateObjectiveOffset[index] > 0)
								{
									stringLength = Convert.ToUInt16(stringData[difOffset]);
									difOffset++;
									for (; (stringLength > 0) && (difOffset < strBlockSize) && (stringData[difOffset] != 0); difOffset++, stringLength--)
										stateObjectiveString[index] += stringData[difOffset];
								}
							}
							notesString = string.Empty;
							if (notesOffset > 0)
							{
								stringLength = Convert.ToUInt16(stringData[difOffset]);
								difOffset++;
								for (; (stringLength > 0) && (difOffset < strBlockSize) && (stringData[difOffset] != 0); difOffset++, stringLength--)
								 notesString += stringData[difOffset];
							}
							linkString = string.Empty;
							if (linkOffset > 0)
							{
								stringLength = Convert.ToUInt16(stringData[difOffset]);
								difOffset++;
								for (; (stringLength > 0) && (difOffset < strBlockSize) && (stringData[difOffset] != 0); difOffset++, stringLength--)
								 linkString += stringData[difOffset];
							}
						}
					}

					// NOW READ THE WORD PROCESSOR BLOCK THAT IS THE QUESTION AND THE ANSWER
					if( (questionOffset -8) > 0)
					{
						// The question block, then the answer block, each parsed by ReadWPData
						// from its reduced offset. Each starts at its own seek, so neither depends
						// on where string parsing stopped.
						reader.BaseStream.Seek(questionOffset - 8, SeekOrigin.Begin);
						ReadWPData(reader);
					}

					if( (answerOffset - 8) > 0)
					{
						reader.BaseStream.Seek(answerOffset - 8, SeekOrigin.Begin);
						ReadWPData(reader);
					}
				}

				// Narrative records follow the last question record at current and are 4 + 4 + 26
				// + 2 + 4 = 40 bytes each.
				for (int i = 0; i < numNarratives; ++i)
				{
					reader.BaseStream.Seek(current, SeekOrigin.Begin);
					narrativeID = reader.ReadInt32();
					bankID = reader.ReadInt32();
					// Read into a local, so the header title in name is kept.
					string narrativeName = new string(reader.ReadChars(26));
					reader.ReadBytes(2); //one of the strings is on a 4 byte boundry
					wpNarrativeOffset = reader.ReadInt32();
					current += 40;
					// There is no positivity check here. A stored offset under 8 makes the seek
					// target negative, and Seek throws.
					reader.BaseStream.Seek(wpNarrativeOffset - 8, SeekOrigin.Begin);
					ReadWPData(reader);
				}
		
				// Matching-group records follow the narratives, 16 bytes each, and each choices
				// block is read the same way as a narrative block.
				for (int i = 0; i < numMatchingGroups; ++i)
				{
					reader.BaseStream.Seek(current, SeekOrigin.Begin);
					matchingGroupID = reader.ReadInt32();
					bankID = reader.ReadInt32();
					numChoices = reader.ReadInt16();
					numColumns = reader.ReadInt16();
					choicesOffset = reader.ReadInt32();
					current += 16; // the two 16 bit values are on the 4 byte boundries
					reader.BaseStream.Seek(choicesOffset - 8, SeekOrigin.Begin);
					ReadWPData(reader);
				}
			}
			catch (Exception Ex)
			{
				// Writes the exception text, then rethrows with throw;, which keeps the original
				// stack trace for the caller.
				Console.Out.WriteLine("Error parsing bank " + Ex.ToString());
				throw;
			}
		}

		/// <summary>
		/// Zero until Load has read the header.
		/// </summary>
		public uint BankId
		{
			get { return bankId; }
		}

		/// <summary>
		/// Null until Load has run; afterwards it holds all 80 characters as read, with no trimming
		/// of padding.
		/// </summary>
		public string Subtitle
		{
			get { return subtitle; }
		}

		#endregion 
		#region Other

		/// <summary>
		/// Read Word Processor Record and Child Objects 
		/// </summary>
		/// <param name="reader"></param>
		public void ReadWPData(BinaryReader reader) //reading the Question / Answer text WP blocks
		{
			// Expects the stream to sit at a block's 4-byte size field. The rest of the block is
			// copied into a MemoryStream whose position 0 is block offset 4, so every
			// block-relative offset below has 4 subtracted before seeking. The outer stream is
			// left just after the copied bytes.
			byte[] buffer = new byte[4];

			//read structure record from narrative - WPPackedRecord record
			long dataSize = reader.ReadInt32();
			// The copy is capped at what the stream still holds, so a size past the end yields a
			// shorter block rather than a longer read.
			long available = reader.BaseStream.Length - reader.BaseStream.Position;
			byte[] block = reader.ReadBytes((int)Math.Min(dataSize - 4, available));
			MemoryStream ms = new MemoryStream(block);

			WPPackedRecord packRecord;
			packRecord.WPblockSize = dataSize;
			// After the size field the header holds eleven 32-bit counts and two 16-bit words, 48
			// bytes in all.
			ms.Read(buffer, 0, 4); //textLength
			packRecord.textLength = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numRulers
			packRecord.numRulers = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numRulerData
			packRecord.numRulerData = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numStyles
			packRecord.numStyles = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4);//numStyleData
			packRecord.numStyleData = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numFontNames
			packRecord.numFontNames = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numStyleSheets
			packRecord.numStyleSheets = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numSections
			packRecord.numSections = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); // numTables
			packRecord.numTables = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4);	//numCells
			packRecord.numCells = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 4); //numObjects
			packRecord.numObjects = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 2); //wideChars
			packRecord.wideChars = (BitConverter.ToInt16(buffer, 0) > 0);
			ms.Read(buffer, 0, 2); //contentFlags
			packRecord.contentFlags = BitConverter.ToInt16(buffer, 0);

			//byte offsets of the packed record parts
			long textStart = 60;
			// Section starts are block-relative, counted from the size field. Text starts at 60
			// and takes textLength + 1 bytes; each later section is its count times a fixed record
			// size. Example: textLength 99, 2 rulers and 1 ruler data entry give rulerStart 160,
			// rulerDataStart 180 and styleStart 348.
			long rulerStart = textStart + (packRecord.textLength + 1);
			long rulerDataStart = rulerStart + packRecord.numRulers * 10;
			long styleStart = rulerDataStart + packRecord.numRulerData * 168;
			long styleDataStart = styleStart + packRecord.numStyles * 10;
			long fontNameStart = styleDataStart + packRecord.numStyleData * 20;
			long styleSheetStart = fontNameStart + packRecord.numFontNames * 33;
			long sectionStart = styleSheetStart + packRecord.numStyleSheets * 57;
			long tableStart = sectionStart + packRecord.numSections * 68;
			long cellStart = tableStart + packRecord.numTables * 18;
			long objectStart = cellStart + packRecord.numCells * 44;

			// Each object record is 18 four-byte fields, or 72 bytes. A count above block.Length /
			// 72 cannot fit and is rejected before the array is sized; a negative count is
			// rejected too.
			if (packRecord.numObjects < 0 || packRecord.numObjects > block.Length / 72)
				throw new InvalidDataException("Invalid object count in word processor block.");
			WPObjectRecord[] objectRecords = new WPObjectRecord[packRecord.numObjects];
			// objectStart is block-relative; subtracting 4 maps it into the copied bytes.
			ms.Seek(objectStart - 4, SeekOrigin.Begin);
			WPOBJCONVERT testObj;
			for (int index = 0; index < packRecord.numObjects; ++index)
			{
				ms.Read(buffer, 0, 4); //beginPos
				objectRecords[index].beginPos = BitConverter.ToInt32(buffer, 0);
				ms.Read(buffer, 0, 4); //frameLeft
				objectRecords[index].frameRect.left = BitConverter.ToInt16(buffer, 0); //only take lower two of four bytes
				ms.Read(buffer, 0, 4); //frameTop
				objectRecords[index].frameRect.top = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //frameRight
				objectRecords[index].frameRect.right = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //frameBottom
				objectRecords[index].frameRect.bottom = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //marginLeft
				objectRecords[index].margins.left= BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //marginTop
				objectRecords[index].margins.top = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //marginRight
				objectRecords[index].margins.right = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //marginBottom
				objectRecords[index].margins.bottom= BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //flags
				objectRecords[index].flags = BitConverter.ToInt32(buffer, 0);
				ms.Read(buffer, 0, 4); //type
				objectRecords[index].objType = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //BaseLine
				objectRecords[index].baseLine = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //minErrWidth - Width of 'X' in selected font
				objectRecords[index].minWidth = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //minErrHeight - Height of 'X' in selected font
				objectRecords[index].minHeight= BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //Max Width - 32767
				objectRecords[index].maxWidth = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //Max Height - 32767
				objectRecords[index].maxHeight= BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 4); //ObjectProc
				objectRecords[index].ObjectProc= BitConverter.ToInt32(buffer, 0);
				ms.Read(buffer, 0, 4); //objectData
				objectRecords[index].objectData= BitConverter.ToUInt32(buffer, 0);

				// Saves the position after this 72-byte record. Reading the object's data seeks
				// away, and the next record must be read from here.
				int bufferPos = (int)ms.Position;
				// objectData is a block-relative offset to the object's bytes, and 4 or less means
				// there is nothing to parse. The size runs from there to the block's end, capped
				// by what the copy holds. Example: WPblockSize 500 and objectData 300 give 200
				// bytes from copy position 296.
				if (objectRecords[index].objectData > 4)
				{
					ms.Seek((long)objectRecords[index].objectData - 4, SeekOrigin.Begin);
					long objectSize = Math.Min(packRecord.WPblockSize - (long)objectRecords[index].objectData, ms.Length - ms.Position);
					testObj.oldBlock = new byte[objectSize];
					ms.Read(testObj.oldBlock, 0, (int)objectSize);	
					// Only the four handled types are parsed; a user object or an unknown type is
					// copied and then passed over.
					switch (objectRecords[index].objType)
					{
						case V1_OBJTYPE_PICTURE:
						case V1_OBJTYPE_METAFILE:
							ParseEVPictureObject(testObj.oldBlock, objectRecords[index].objType);
							break;
						case V1_OBJTYPE_EQUATION:
							ParseEVEquationObject(testObj.oldBlock);
							break;
						case V1_OBJTYPE_FIELD:
							ParseEVFieldObject(testObj.oldBlock);
							break;
						default:
							break;
					}
				}
				// Restores the saved position so the loop reads the next object record.
				ms.Seek(bufferPos, SeekOrigin.Begin);
			}
		}
		#region EE5LEGACY for legacy images and equations
		/// <summary>
		/// Builds, as locals, the same id-to-name tables as the _g fields. ParseEquationText looks
		/// names up only in the fields, so changes here reach no lookup.
		/// </summary>
		private void InitEquationTemplates()
		{

			EqMapRecord[] tTemplates = { 
				new EqMapRecord(0, "fence"),
				new EqMapRecord(1, "radical"),
				new EqMapRecord(2, "subscript"),
				new EqMapRecord(3, "summation"),
				new EqMapRecord(4, "integral"),
				new EqMapRecord(5, "lines"),
				new EqMapRecord(6, "arrows"),
				new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT, "product"),
				new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT, "coproduct"),
				new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION, "intersection"),
				new EqMapRecord(EQ_TEMPLATE_SETS_UNION, "union"),
				new EqMapRecord(-1, "")	
			};

			EqMapRecord[] tStyles = {
				new EqMapRecord(EQ_STYLE_TEXT,  "text"),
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
				new EqMapRecord(-1, "")
			};	

			EqMapRecord[] tSizes = {
				new EqMapRecord(0, "default"),
				new EqMapRecord(EQ_SIZE_FULL, "full"),
				new EqMapRecord(EQ_SIZE_SUBSCRIPT, "subscript"),
				new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
				new EqMapRecord(EQ_SIZE_SYMBOL, "symbol"),
				new EqMapRecord(EQ_SIZE_SUBSYMBOL, "small-symbol"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tFences = 
			{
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
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tFractions = 
			{
				new EqMapRecord(EQ_FRACTION_STACKED, "fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_STACKED, "small-fraction"),
				new EqMapRecord(EQ_FRACTION_DIAGONAL, "diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_DIAGONAL, "small-diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SLASHED, "slash-fraction"),
				new EqMapRecord(EQ_RADICAL_SQUARE_ROOT, "square-root"),
				new EqMapRecord(EQ_RADICAL_NTH_ROOT, "nth-root"),
				new EqMapRecord(EQ_RADICAL_DIVISION, "division"),
				new EqMapRecord(EQ_RADICAL_DIVISION_QUOTIENT, "division-quotient"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tSubscripts = 
			{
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
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tSummations =
			{
				new EqMapRecord(EQ_SUMMATION_NO_LIMITS, "none"),
				new EqMapRecord(EQ_SUMMATION_UNDER_LIMIT, "underscript"),
				new EqMapRecord(EQ_SUMMATION_UNDER_OVER_LIMIT, "over-underscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_LIMIT, "subscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_SUPER_LIMIT, "super-subscript"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tIntegrals =
			{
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
				new EqMapRecord(-1, "")
			};
			EqMapRecord[] tAdornments = 
			{
				new EqMapRecord(EQ_OVERBAR_SINGLE, "single"),
				new EqMapRecord(EQ_OVERBAR_DOUBLE, "double"),
				new EqMapRecord(EQ_UNDERBAR_SINGLE, "under-single"),
				new EqMapRecord(EQ_UNDERBAR_DOUBLE, "under-double"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tArrows = 
			{
				new EqMapRecord(EQ_ARROW_UNDER_RIGHT, "under-right"),
				new EqMapRecord(EQ_ARROW_UNDER_LEFT, "under-left"),
				new EqMapRecord(EQ_ARROW_UNDER_BOTH, "under-both"),
				new EqMapRecord(EQ_ARROW_OVER_RIGHT, "over-right"),
				new EqMapRecord(EQ_ARROW_OVER_LEFT, "over-left"),
				new EqMapRecord(EQ_ARROW_OVER_BOTH, "over-both"),
				new EqMapRecord(EQ_SMALL_ARROW_RIGHT, "small-right"),
				new EqMapRecord(EQ_SMALL_ARROW_BOTH, "small-both"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tAccents = 
			{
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
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] sSpaces =
			{
				new EqMapRecord(EQ_CODE_ZERO_SPACE, "zero"),
				new EqMapRecord(EQ_CODE_POINT_SPACE, "point"),
				new EqMapRecord(EQ_CODE_THIN_SPACE, "thin"),
				new EqMapRecord(EQ_CODE_THICK_SPACE, "thick"),
				new EqMapRecord(EQ_CODE_EM_SPACE, "em"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tAlignments = {
				new EqMapRecord(EQ_ALIGN_LEFT, "left"),
				new EqMapRecord(EQ_ALIGN_CENTER, "center"),
				new EqMapRecord(EQ_ALIGN_RIGHT, "right"),
				new EqMapRecord(EQ_ALIGN_EQUALS, "equals"),
				new EqMapRecord(EQ_ALIGN_DECIMAL, "decimal"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tVAlignments = { 
				new EqMapRecord(EQ_ALIGN_TOP, "top"),
				new EqMapRecord(EQ_ALIGN_BASELINE, "baseline"),
				new EqMapRecord(EQ_ALIGN_BOTTOM, "bottom"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tMatrixBorders = {
				new EqMapRecord(EQ_MATRIX_LINE_SINGLE, "single"),
				new EqMapRecord(EQ_MATRIX_LINE_DOUBLE, "double"),
				new EqMapRecord(EQ_MATRIX_LINE_DASHED, "dashed"),
				new EqMapRecord(EQ_MATRIX_LINE_DOTTED, "dotted"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tPrefFonts = {
				new EqMapRecord(0, "text"),
				new EqMapRecord(1, "function"),
				new EqMapRecord(2, "variable"),
				new EqMapRecord(3, "greek-lc"),
				new EqMapRecord(4, "greek-uc"),
				new EqMapRecord(5, "symbol"),
				new EqMapRecord(6, "matrix-vector"),
				new EqMapRecord(7, "numeric"),
				new EqMapRecord(-1, "")
			};

			EqMapRecord[] tPrefSizes = {
				new EqMapRecord(0, "full"),
				new EqMapRecord(1, "subscript"),
				new EqMapRecord(2, "small-subscript"),
				new EqMapRecord(3, "symbol"),
				new EqMapRecord(4, "small-symbol"),
				new EqMapRecord(-1, "")
			};
		}
		#endregion

		/// <summary>
		/// Reads a picture block: a 32-bit data size, then a 14-byte bitmap file header. A type
		/// word of 0x4D42 sends it down the DIB path and any other value down the metafile path;
		/// objectType plays no part in the choice. A data size of 0 or less stops right after the
		/// size.
		/// </summary>
		private void ParseEVPictureObject(byte[] EVPictureBlock, short objectType)
		{
			MemoryStream ms = new MemoryStream(EVPictureBlock);
			byte[] buffer = new byte[4];
			
			#region Common Picture Stuff
			WPPictureRecord pictureRecord = new WPPictureRecord();
			ms.Read(buffer, 0, 4); //DataSize
			pictureRecord.dataSize= BitConverter.ToInt32(buffer, 0);
			#endregion
			if (pictureRecord.dataSize > 0)
			{
				buffer = new byte[2];
				ms.Read(buffer, 0, 2); //bfType
				pictureRecord.bitmapHeader.bfType= BitConverter.ToInt16(buffer, 0);
				buffer = new byte[4];
				ms.Read(buffer, 0, 4); //bfSize
				pictureRecord.bitmapHeader.bfSize= BitConverter.ToInt32(buffer, 0);
				buffer = new byte[2];
				ms.Read(buffer, 0, 2); //bfReserved1
				pictureRecord.bitmapHeader.bfReserved1 = BitConverter.ToInt16(buffer, 0);
				buffer = new byte[2];
				ms.Read(buffer, 0, 2); //bfReserved2
				pictureRecord.bitmapHeader.bfReserved2= BitConverter.ToInt16(buffer, 0);
				buffer = new byte[4];
				ms.Read(buffer, 0, 4); //bfOffBits
				pictureRecord.bitmapHeader.bfOffBits= BitConverter.ToInt32(buffer, 0);

				#region Bitmap Picture Type
				if (pictureRecord.bitmapHeader.bfType == 0x4D42) //"BM"
				{
					// dibSize is the data size less the 14-byte file header. When it is positive,
					// the 40-byte info header is read field by field.
					long dibSize = pictureRecord.dataSize - 14;
					if (dibSize > 0)
					{
						buffer = new byte[4];
						ms.Read(buffer, 0, 4); //DIB header size
						pictureRecord.pDIB.biSize= BitConverter.ToUInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);
						pictureRecord.pDIB.biWidth= BitConverter.ToInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);
						pictureRecord.pDIB.biHeight= BitConverter.ToInt32(buffer, 0);
						buffer = new byte[2];
						ms.Read(buffer, 0, 2);
						pictureRecord.pDIB.biPlanes= BitConverter.ToUInt16(buffer, 0);
						buffer = new byte[2];
						ms.Read(buffer, 0, 2);
						pictureRecord.pDIB.biBitCount= BitConverter.ToUInt16(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4); //Compression method;
						pictureRecord.pDIB.biCompression= BitConverter.ToUInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);
						pictureRecord.pDIB.biSizeImage= BitConverter.ToUInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);	//pixels per meter
						pictureRecord.pDIB.biXPelsPerMeter= BitConverter.ToInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);
						pictureRecord.pDIB.biYPelsPerMeter= BitConverter.ToInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);
						pictureRecord.pDIB.biClrUsed= BitConverter.ToUInt32(buffer, 0);
						buffer = new byte[4];
						ms.Read(buffer, 0, 4);
						pictureRecord.pDIB.biClrImportant= BitConverter.ToUInt32(buffer, 0);
						// One more 4-byte word is taken after the 40-byte info header, so pixel
						// bytes start 4 bytes later. Their count is biSizeImage capped to the
						// bytes left.
						ms.Read(buffer, 0, 4);

						long imageSize = Math.Min((long)pictureRecord.pDIB.biSizeImage, ms.Length - ms.Position);
						buffer = new byte[imageSize];
						ms.Read(buffer, 0, (int)imageSize);
					}
				}
				#endregion
				#region Metafile Picture Type
				else
				{
					// Four 16-bit words follow the file header here, then dataSize - 12 bytes of
					// metafile data, again capped to what remains.
					buffer = new byte[2];
					ms.Read(buffer, 0, 2); //mm				
					pictureRecord.metaFilePict.mm= BitConverter.ToInt16(buffer, 0);
					buffer = new byte[2];
					ms.Read(buffer, 0, 2);	//xExt				
					pictureRecord.metaFilePict.xExt = BitConverter.ToInt16(buffer, 0);
					buffer = new byte[2];
					ms.Read(buffer, 0, 2); //yExt				
					pictureRecord.metaFilePict.yExt= BitConverter.ToInt16(buffer, 0);
					buffer = new byte[2];
					ms.Read(buffer, 0, 2); //hMF			
					pictureRecord.metaFilePict.hMF = BitConverter.ToInt16(buffer, 0);
					long metaFileSize = Math.Min(pictureRecord.dataSize - 4 - 8, ms.Length - ms.Position);
					buffer = new byte[metaFileSize];
					ms.Read(buffer, 0, (int)metaFileSize);
				}
				#endregion	
			}
		}

		/// <summary>
		/// Reads a field object's first 26 bytes: two 16-bit words and a 21-byte name buffer. One
		/// further byte is then read into the start of that buffer after the name has been taken
		/// from it.
		/// </summary>
		private void ParseEVFieldObject(byte[] EVFieldBlock)
		{
			MemoryStream ms = new MemoryStream(EVFieldBlock);
			byte[] buffer = new byte[2];
			WPFieldRecord fieldRecord;
			ms.Read(buffer, 0, 2); //FieldID
			fieldRecord.fieldID = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2); //justified
			fieldRecord.justification = BitConverter.ToInt16(buffer, 0);
			buffer = new byte[21];
			ms.Read(buffer, 0, 21);
			fieldRecord.fieldName = GetString(ConvertByteArrayToString(buffer));
			ms.Read(buffer, 0, 1);
		}

		/// <summary>
		///  EquationText = raw text datas
		///  index = logical pointer into array
		///  textOffset = byte offset (advances as parsed)
		///  i = occurrence count for current structure level
		/// </summary>
		private int ParseEquationPile(MemoryStream msEq, byte[] EquationText, int index, int textOffset, int i)
		{
			// Skips a pile's 2-byte header, parses the pile's slot through ParseEquationText, and
			// returns the bytes used, header included. Example: a slot holding one character and
			// an end-of-slot code is 2 bytes, so the pile returns 4.
			int pileStart = textOffset;
			#region Ev1 Equation Pile Structure
			textOffset += 2;
			index += 2; //PTEWIN_EMBELLISHMENT
			textOffset += ParseEquationText(msEq, EquationText, index, textOffset);
			#endregion

			return textOffset - pileStart;
		}
		
		/// <summary>
		/// A linear scan that stops at the first empty name, so the -1 end marker ends the search
		/// and is never matched. It returns null for a null table or an absent id. Example: id 2 in
		/// _gFenceSubType returns "braces".
		/// </summary>
		private string _LookupNameFromID(EqMapRecord[] map, int id)
		{
			for (int i = 0; map != null && i < map.Length && !string.IsNullOrEmpty(map[i].name); ++i)
			{
				if (map[i].id == id)
					return map[i].name;
			}
			return null;
		}

		/// <summary>
		/// Consumes one slot of equation text and returns its byte count, end-of-slot code
		/// included. index points into EquationText and textOffset into msEq; every case moves both
		/// by the same amount, so EquationText[index] stays the byte at msEq position textOffset.
		/// Templates recurse through ParseEquationPile for their nested slots.
		/// </summary>
		private int ParseEquationText(MemoryStream msEq, byte[] EquationText, int index, int textOffset)
		{
			int theStart = textOffset;
			EqMapRecord[] tSubType;
			bool fDone = false;
			byte[] buffer;
			int spaceBefore = 0;
			while (!fDone)
			{
				// A structural code resets the count of plain bytes seen since the last one.
				if( (EquationText[index] == EQ_CODE_END_OF_SLOT) || 
					(EquationText[index] == EQ_CODE_TEMPLATE) ||
					(EquationText[index] == EQ_CODE_VARIABLE) ||
					(EquationText[index] == EQ_CODE_SHAPE) ||
					(EquationText[index] == EQ_CODE_STYLECHANGE) ||
					(EquationText[index] == EQ_CODE_CARRIAGE_RETURN))
				{
					if (spaceBefore > 0)
					     spaceBefore = 0;
				}

				#region Evaluate Equation Text
				switch (EquationText[index])
				{
					// After the code byte comes a template header: a 16-bit default size, a 16-bit
					// pile count, a 32-bit type word and a 16-bit extra size.
					case EQ_CODE_TEMPLATE:
						++textOffset; //CODE SIZE == 1
						++index; //CODE SIZE == 1
						msEq.Seek(textOffset, SeekOrigin.Begin);
						EquationPackedTemplateRecord auxRecord;
						buffer = new byte[2];
						msEq.Read(buffer, 0, 2);
						auxRecord.defaultSize = BitConverter.ToInt16(buffer, 0);
						buffer = new byte[2];
						msEq.Read(buffer, 0, 2);
						auxRecord.numPiles = BitConverter.ToInt16(buffer, 0);
						buffer = new byte[4];
						msEq.Read(buffer, 0, 4);
						auxRecord.templateType = BitConverter.ToInt32(buffer, 0);
						buffer = new byte[2];
						msEq.Read(buffer, 0, 2);
						auxRecord.extraInfoSize = BitConverter.ToInt16(buffer, 0);

						// The low 16 bits pick the template and the high 16 bits the variation.
						// For example, type word 0x00020000 is template 0, variation 2, which the
						// fence table names "braces".
						int templateValue = (int)auxRecord.templateType & 0xFFFF;
						int templateType = (int)(auxRecord.templateType >> 16) & 0xFFFF;

						switch (templateValue)
						{
							case EQ_TEMPLATE_FENCE:
								tSubType = _gFenceSubType;
								break;
							case EQ_TEMPLATE_RADICAL:
								tSubType = _gRadicalSubType;
								break;
							case EQ_TEMPLATE_SUBSCRIPT:
								tSubType = _gSubscriptSubType;
								break;
							case EQ_TEMPLATE_SUMMATION:
								tSubType = _gSummationSubType;
								break;
							case EQ_TEMPLATE_INTEGRAL:
								tSubType = _gIntegralSubType;
								break;
							case EQ_TEMPLATE_LINES:
								tSubType = _gLineSubType;
								break;
							case EQ_TEMPLATE_ARROWS:
								tSubType = _gArrowSubType;
								break;
							// Matrix data is read from msEq right after the 10-byte template
							// header. It holds four 16-bit values, three 32-bit values, a 26-byte
							// line-style buffer, a 2-byte word, then 26 line positions.
							case EQ_TEMPLATE_MATRIX:
								tSubType = null;
								EquationMatrixTemplateRecord matrixRecord;
								buffer = new byte[4];
								msEq.Read(buffer, 0, 2);
								matrixRecord.columnAlign = BitConverter.ToInt16(buffer, 0);
								msEq.Read(buffer, 0, 2);
								matrixRecord.rowAlign = BitConverter.ToInt16(buffer, 0);
								msEq.Read(buffer, 0, 2);
								matrixRecord.numColumns = BitConverter.ToInt16(buffer, 0);
								msEq.Read(buffer, 0, 2);
								matrixRecord.numRows = BitConverter.ToInt16(buffer, 0);
								msEq.Read(buffer, 0, 4);
								matrixRecord.equalColumnWidths  = (BitConverter.ToInt32(buffer, 0) > 0);
								msEq.Read(buffer, 0, 4);
								matrixRecord.equalRowHeights = (BitConverter.ToInt32(buffer, 0) > 0);
								msEq.Read(buffer, 0, 4);
								matrixRecord.lineColor = BitConverter.ToInt32(buffer, 0);
								buffer = new byte[26];
								msEq.Read(buffer, 0, 26);
								matrixRecord.lineStyle = ConvertByteArrayToString(buffer);
								buffer = new byte[2];
								msEq.Read(buffer, 0, 2);
								matrixRecord.linePosition = new short[26];

								buffer = new byte[2];
								for (int bIndex = 0; bIndex < 26; ++bIndex)
								{
									msEq.Read(buffer, 0, 2);
									matrixRecord.linePosition[bIndex] = BitConverter.ToInt16(buffer, 0);
								}
								break;

							default:
								tSubType = null;
								break;
						}

						// The template header and its extra data count as extraInfoSize + 16 bytes
						// after the code byte, and both cursors jump past them before the piles.
						textOffset += (auxRecord.extraInfoSize + 16); //SKIP EXTRA INFO ABOVE --should be 26 for template type 8 = matrix
						index	   += (auxRecord.extraInfoSize + 16); //SKIP EXTRA INFO ABOVE --should be 26 for template type 8 = matrix

						// Matrix templates skip the name lookup; for other values an absent id
						// yields null names.
						if(templateValue != EQ_TEMPLATE_MATRIX)
						{
							string foundName = _LookupNameFromID(_gTemplateName, templateValue);
							string foundSubname = _LookupNameFromID(tSubType, templateType);
						}

						// Piles follow one after another, and each returned size moves both
						// cursors to the next pile. A pile count of 0 or less parses none.
						int pileSize = 0;
						for (int pile = 1; pile <= auxRecord.numPiles; ++pile)
						{
							pileSize = ParseEquationPile(msEq, EquationText, index, textOffset, pile);
							textOffset += pileSize;
							index += pileSize;
						}
						break;
					// End of slot ends the loop. Its byte is counted in the returned size without
					// advancing index, and the caller moves its own index by that returned size.
					case EQ_CODE_END_OF_SLOT:
						++textOffset;
						fDone = true;
						break;
					// A variable is a name read from a 256-byte window after the code. The code,
					// the name and one terminator byte are then passed over; for example, the name
					// "ab" moves both cursors by 1 + 3 = 4.
					case EQ_CODE_VARIABLE:
						++textOffset;
						msEq.Seek(textOffset, SeekOrigin.Begin);
						buffer = new byte[256];
						msEq.Read(buffer, 0, 256);
						string variableName = GetString(ConvertByteArrayToString(buffer));
						int variableSize = variableName.Length + 1;
						textOffset += variableSize;
						index += variableSize;
						++index;
						break;
					// A shape is the code byte plus a 32-bit id, 5 bytes on both cursors.
					case EQ_CODE_SHAPE:
						int shapeStart = textOffset;
						++textOffset;
						msEq.Seek(textOffset, SeekOrigin.Begin);
						buffer = new byte[4];
						msEq.Read(buffer, 0, 4);
						int shapeID = BitConverter.ToInt32(buffer, 0);
						textOffset += 4;
						++index;
						index += textOffset - shapeStart - 1;
						break;
					// A style change is the code byte plus a 12-byte style record, of which the
					// first 6 bytes are read.
					case EQ_CODE_STYLECHANGE:
						++index;
						++textOffset;
						int styleRecordSize = 12;
						msEq.Seek(textOffset, SeekOrigin.Begin);
						EquationPackedStyleRecord styleRecord;
						buffer = new byte[2];
						msEq.Read(buffer, 0, 2);
						styleRecord.masterDataIndex = BitConverter.ToInt16(buffer, 0);
						msEq.Read(buffer, 0, 2);
						styleRecord.overrideDataIndex = BitConverter.ToInt16(buffer, 0);
						msEq.Read(buffer, 0, 2);
						styleRecord.size = BitConverter.ToInt16(buffer, 0);
						index += styleRecordSize;
						textOffset += styleRecordSize;
						break;
					case EQ_CODE_CARRIAGE_RETURN:
						++index;
						++textOffset;
						break;
					// Any other byte counts as one unit of text and moves both cursors by one.
					default:
						spaceBefore++;
						textOffset++;
						index++;
						break;
				}
				#endregion
			}
			return textOffset - theStart;
		}

		/// <summary>
		/// THIS IS THE EMBEDDED EQUATION
		/// </summary>
		private void ParseEVEquationObject(byte[] EqBlock)
		{
			// Reads an equation object in order: its size fields, the skipped preferences, the
			// 18-byte text header, then the equation text copied from the current position. It
			// walks that text with ParseEquationText, then jumps past it to read the packed
			// preference record.
			MemoryStream ms = new MemoryStream(EqBlock);
			byte[] buffer;
			byte[] EquationText;
			buffer = new byte[4];
			ms.Read(buffer, 0, 4);
			int dataSize = BitConverter.ToInt32(buffer, 0);

			// Eight bytes after the data size are read and skipped.
			int _defaultPrefsSize = 8;
			//1. Size32 size; //includes default prefs
			buffer = new byte[_defaultPrefsSize];
			ms.Read(buffer, 0, _defaultPrefsSize);
			//2. Default Preferences
			buffer = new byte[4];
			ms.Read(buffer, 0, 4);
			// defaultPrefSize bytes of preferences are skipped, capped at what is left.
			int defaultPrefSize = BitConverter.ToInt32(buffer, 0);
			buffer = new byte[Math.Min(defaultPrefSize, ms.Length - ms.Position)];
			ms.Read(buffer, 0, buffer.Length);
			//3. Text Block
			buffer = new byte[4];
			ms.Read(buffer, 0, 4);
			//4. Text Information
			buffer = new byte[4];
			ms.Read(buffer, 0, 4);

			EquationPackedHeaderRecord packRecord;
			packRecord.size = BitConverter.ToInt32(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.textLength = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.numPiles = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.numSlots = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.numTemplates = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.numStyles = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.alignment = BitConverter.ToInt16(buffer, 0);
			ms.Read(buffer, 0, 2);
			packRecord.baseline = BitConverter.ToInt16(buffer, 0);
			// begin indexes EquationText, and theStart is the matching msEq position, which lines
			// up ParseEquationText's two cursors.
			int begin = 0; // Begin after reading the main equation data.
			int theStart = (int)ms.Position; //position at eq Text
			int endIt;
			int newIndex = 0;
			// The copy starts at theStart and may be shorter than dataSize when the block ends
			// first.
			EquationText = new byte[Math.Min(dataSize, ms.Length)];
			ms.Read(EquationText, 0, EquationText.Length);
			endIt = ParseEquationText(ms, EquationText, begin, theStart);
			newIndex += endIt;
			// Adding back the fixed sizes read before the text (4 + defaultPrefSize + 8 + 4 + 18 +
			// 4) turns the text length into a position, so newIndex equals theStart + endIt.
			// Example: defaultPrefSize 20 puts the text at 58, and a 30-byte text puts the
			// preferences at 88.
			newIndex += 4 + defaultPrefSize + _defaultPrefsSize + 4 + 18 + 4;

			ms.Seek(newIndex, SeekOrigin.Begin);//position at pref data

			// A 4-byte word precedes the spacing values and is skipped.
			buffer = new byte[4];
			ms.Read(buffer, 0, 4);

			EqPackedPrefRecord prefRecord = new EqPackedPrefRecord();
			// Record is net 2 bytes x 19 spaces x 5 sizes (0-4)
			#region Spacing and Sizes
			prefRecord.defaultSpacing = new short[19];
			prefRecord.defaultSize = new short[5];
			// Nineteen spacing values, one per EQ_SPACING_ index, are followed by five size
			// values.
			for (int subIndex = 0; subIndex < 19; ++subIndex)
			{
				buffer = new byte[2];
				ms.Read(buffer, 0, 2);
				prefRecord.defaultSpacing[subIndex] = BitConverter.ToInt16(buffer, 0);
			}
			for (int subIndex = 0; subIndex < 5; ++subIndex)
			{
				buffer = new byte[2];
				ms.Read(buffer, 0, 2);
				prefRecord.defaultSize[subIndex] = BitConverter.ToInt16(buffer, 0);
			}
			#endregion
			#region Char Sets
			// Nine 8-byte style entries, each holding a name offset, a char set and two 16-bit
			// flags that become bools when positive.
			prefRecord.defaultStyleData = new EqPackedStyleDataRecord[9];
			for (int subIndex = 0; subIndex < 9; ++subIndex)
			{
				buffer = new byte[2];
				ms.Read(buffer, 0, 2);
				prefRecord.defaultStyleData[subIndex].nameOffset = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 2);
				prefRecord.defaultStyleData[subIndex].charSet = BitConverter.ToInt16(buffer, 0);
				ms.Read(buffer, 0, 2);
				prefRecord.defaultStyleData[subIndex].isBold = (BitConverter.ToInt16(buffer, 0) > 0);
				ms.Read(buffer, 0, 2);
				prefRecord.defaultStyleData[subIndex].isItalic = (BitConverter.ToInt16(buffer, 0) > 0);
			}
			buffer = new byte[2];
			ms.Read(buffer, 0, 2);
			prefRecord.defaultZoom = BitConverter.ToInt16(buffer, 0);
			// 288 bytes hold nine 32-byte font name slots. Each style's nameOffset picks where its
			// name starts within that text.
			buffer = new byte[32 * 9];
			ms.Read(buffer, 0, 288);
			prefRecord.fontName = ConvertByteArrayToString(buffer);
			string[] charSetStrings = new string[9];
			for (int subIndex = 0; subIndex < 9; ++subIndex)
				charSetStrings[subIndex] = GetString(prefRecord.fontName.Substring(
												prefRecord.defaultStyleData[subIndex].nameOffset));
			#endregion
		}
		#endregion

		#region Structures
		/// <summary>
		/// In-memory form of the word-processor header. On disk the counts are 32-bit and the last
		/// two fields 16-bit; here they are widened.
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
			public bool wideChars;
			public short contentFlags;
		};
		/// <summary>
		/// In ReadWPData, oldBlock receives each object's copied bytes before dispatch.
		/// </summary>
		public struct WPOBJCONVERT
		{
			public byte [] oldBlock;
			public long oldMaxSize;
			public byte[] newBlock;
			public long newMaxSize;
		}

		/// <summary>
		/// One 72-byte object record. Every field takes 4 bytes on disk, and the rectangle, type
		/// and size fields keep only the low 16 bits.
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
			/// <summary>
			/// Block-relative offset of the object's bytes; 4 or less means none.
			/// </summary>
			public UInt64 objectData;
		}

		/// <summary>
		/// Four 16-bit edges, filled from 4-byte words in ReadWPData.
		/// </summary>
		public struct RECT
		{
			public short left;
			public short top;
			public short right;
			public short bottom;
		}

		public struct WPSectionRecord
		{
			long beginPos;
			RECT paperRect;
			int flags;
			int topMargin;
			int bottomMargin;
			int orientation;
			int sectionTop;
			int equalColumnWidth;
			int lineBetween;
			int columnGap;
			int verticalGap;
			int numColumns;
			int sectionType;
			int[] columnLeft;
			int[] columnRight;
		}

		public struct WPCellRecord
		{
			long beginPos;
			WPBorderRecord border;
			WPShadingRecord shading;
			long flags;
			long vPosition;
			short xOffset;
			short just;
			short cellHeight;
			short hPosition;
			short cellWidth;
			short topGap;
			short horizGap;
			short fixedHeight;
			short textHeight;
			int isSelected;
		}

		/// <summary>
		/// Six 16-bit border values.
		/// </summary>
		public struct WPBorderRecord
		{
			public UInt16 left;
			public UInt16 top;
			public UInt16 right;
			public UInt16 bottom;
			public UInt16 middle;
			public UInt16 gap;
		}

		public struct WPTableRecord
		{
			long beginPos;
			long flags;
			long startCell;
			long endCell;
			short styleID;
		}

		/// <summary>
		/// ParseEVPictureObject fills dataSize, bitmapHeader, pDIB and metaFilePict; the other
		/// fields keep their defaults.
		/// </summary>
		public struct WPPictureRecord
		{
			public short formatType;     //0 = bitmap, 1 = metafile
			public short formatFlags;
			public int idealWidth;	//-1=use natural	-2=based on height
			public int idealHeight;
			public long dataSize;
			public string altText;
			public PDIB pDIB;
			public BITMAPFILEHEADER bitmapHeader;
			public OLDMETAFILEPICT metaFilePict;
			public byte pMetaFile; //char
			public string pUnknown; //char*
		}

		/// <summary>
		/// Fields of the 40-byte bitmap info header, held in wider types than the 32-bit and 16-bit
		/// values read.
		/// </summary>
		public struct PDIB
		{
			public UInt64 biSize;   
			public long biWidth;   
			public long biHeight;   
			public UInt16 biPlanes;   
			public UInt16 biBitCount;
			public UInt64 biCompression;
			public UInt64 biSizeImage;
			public long biXPelsPerMeter;
			public long biYPelsPerMeter;
			public UInt64 biClrUsed;
			public UInt64 biClrImportant;  
		}

		/// <summary>
		/// Takes 14 bytes on disk: 2 + 4 + 2 + 2 + 4.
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
		/// Four 16-bit words, 8 bytes, read in the metafile path.
		/// </summary>
		public struct OLDMETAFILEPICT
		{
			public short mm;  /* Metafile mapping mode */ 
			public short xExt;  /* For variable images only; in himetric */ 
			public short yExt;  /* Ditto */ 
			public short hMF;
		}
		
		public struct WPShadingRecord
		{
			public short patternType;
			public byte foreColor;
			public byte backColor;
		}

		public struct WPStyleSheetRecord
		{
			public UInt16 dataMask;
			public short parentIndex;
			public char[] sheetName;
			public short pointSize;
			public long face;	//UInt32		//NOTE THIS IS A BIT FIELD
			public long fontNameIndex;
			public int lfWeight;
			public char lfPitchAndFamily;
			public char lfCharSet;
			public char lfOutPrecision;
			public char lfQuality;
			public UInt64 textColor;
		}

		public struct WPTabRecord
		{
			public short position;
			public char verb;
			public char leader;
		}

		public struct WPStyleRecord
		{
			public long beginPos;
			public long dataIndex;
			public UInt16 styleSheetIndex;
		}

		public struct WPRulerRecord
		{
			public long beginPos;
			public long dataIndex;
			public UInt16 styleSheetID;
		}

		public struct WPRulerDataRecord
		{
			public short left;
			public short right;
			public short first;
			public short just;
			public UInt64 rulerFlags; //NOTE THIS IS A BITFIELD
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

		public struct WPStyleDataRecord
		{
			public short pointSize;
			public UInt64 face;//NOTE THIS IS A BITFIELD
			public long fontNameIndex;
			public int lfWeight;
			public char lfPitchAndFamily;
			public char lfCharSet;
			public char lfOutPrecision;
			public char lfQuality;
			public UInt64 textColor;
		}

		/// <summary>
		/// Type-specific parts of a question record. Load fills one of these as a local for each
		/// record; each occupies part of the fixed 10-byte slot.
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
			public long answerHeight;	//UInt32
			public short answer;
		}

		public struct MultipleChoiceTag
		{
			public short answer;
			public short scramble;
			public short choices;
			public short columns;
		}

		public struct CompletionTag
		{
			public long answerHeight; //UInt32
		}

		public struct NumericResponseTag
		{
			public long answerHeight; //UInt32
		}

		/// <summary>
		/// On disk, groupID and groupBankID are 32-bit and answer is 16-bit, filling the 10-byte
		/// slot exactly.
		/// </summary>
		public struct MatchingTag
		{
			public long groupID; //UInt32
			public long groupBankID; //UInt32
			public short answer;
		}

		public struct ShortAnswerTag
		{
			public long answerHeight; //UInt32
		}

		public struct ProblemTag
		{
			public long answerHeight;	//UInt32
		}

		public struct CaseTag
		{
			public long answerHeight; //UInt32
		}

		public struct OtherTag
		{
			public long answerHeight; //UInt32
		}
   
		/// <summary>
		/// Filled from the first 25 bytes of a field object.
		/// </summary>
		public struct WPFieldRecord
		{
			public short fieldID;
			public short justification;
			public string fieldName;
		}

		/// <summary>
		/// The header before equation text: a 32-bit size, then seven 16-bit values, 18 bytes.
		/// </summary>
		public struct EquationPackedHeaderRecord
		{
			public long size; //UInt32
			public short textLength;
			public short numPiles;
			public short numSlots;
			public short numTemplates;
			public short numStyles;
			public short alignment;
			public short baseline;
		};
		
		/// <summary>
		/// The first 6 bytes of the 12-byte style record that follows a style-change code.
		/// </summary>
		public struct EquationPackedStyleRecord
		{
			public short masterDataIndex;
			public short overrideDataIndex;
			public short size;
		};

		/// <summary>
		/// The 10-byte template header that follows a template code.
		/// </summary>
		public struct EquationPackedTemplateRecord
		{
			public short defaultSize;
			public short numPiles;
			public long templateType; //UInt32
			public short extraInfoSize;
		};

		/// <summary>
		/// Filled only when the template value is EQ_TEMPLATE_MATRIX.
		/// </summary>
		public struct EquationMatrixTemplateRecord
		{
			public short columnAlign;
			public short rowAlign;
			public short numColumns;
			public short numRows;
			public bool equalColumnWidths;
			public bool equalRowHeights;
			public long lineColor; //UInt32
			public string lineStyle; //char
			public short[] linePosition;
		};

		/// <summary>
		/// Takes 8 bytes on disk: four 16-bit values.
		/// </summary>
		public struct EqPackedStyleDataRecord
		{
			public short nameOffset; //char array
			public short charSet;
			public bool isBold;
			public bool isItalic;
		};

		/// <summary>
		/// Packed preference record read after the equation text: 19 spacings, 5 sizes, 9 style
		/// entries, a zoom value and 288 bytes of font names.
		/// </summary>
		public struct EqPackedPrefRecord
		{
			public short[] defaultSpacing;
			public short[] defaultSize;
			public EqPackedStyleDataRecord[] defaultStyleData;
			public short defaultZoom;
			public string fontName; //char
		};

		/// <summary>
		/// An id and name pair for the lookup tables; an empty name marks a table's end.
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

		/// <summary>
		/// Same fields and constructor as EqMapRecord.
		/// </summary>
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
		/// One header font record. The three 32-bit values on disk are held here in UInt64 fields.
		/// </summary>
		public struct gFont
		{
			public UInt16 dataMask;
			public string fontName;
			public byte pitchAndFamily;
			public byte charSet;
			public byte outPrecision;
			public UInt64 textFace;
			public UInt64 textMask;
			public UInt16 pointSize;
			public UInt64 textColor;
		}

		#endregion 
	}
	#endregion

	#endregion
}
