/*
 * Parses a binary test file through a BinaryReader. Load reads a fixed prologue of settings,
 * flags, fonts and bank entries, then walks three back-to-back record tables (questions,
 * narratives, matching groups) and the instruction, header and footer blocks after them. Table
 * entries carry stored offsets that Load turns into seeks, handing each target to ReadWPData,
 * which reads a size-prefixed packed block, passes it through Encrypt and walks its object
 * records. Each object's data goes by type to the picture, field, hyperlink, equation or graph
 * parser, which read fixed layouts from their own MemoryStream. Equation text is walked
 * recursively by ParseEquationText and ParseEquationPile using the name tables that
 * InitEquationTemplates must build first.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace garviNo.ExamViewContent
{
	/// <summary>
	/// Holds the state parsed from one test. Prologue values stay in fields after Load returns. The
	/// per-question, per-narrative and per-group fields are overwritten on every pass of their
	/// loops, so after Load they hold whatever the last record of each kind left there.
	/// </summary>
	public class ExamViewTestV36 : ExamViewContentContainer
	{
		#region Question Types

		/// <summary>
		/// Values of the type field in each question record. Load's switch picks the 16-byte answer
		/// tag layout by this value. TF, MTF, MC, YN, NR, CO and MA have their own cases. MR, BI,
		/// SA, PR, ES, CA, OT and any unknown value are all read with the ShortAnswerTag layout.
		/// </summary>
		private const int TF_TYPE=0;		// true/false questions
		private const int MTF_TYPE=1;		// true false modified questions
		private const int MC_TYPE=2;			// multiple choice
		private const int MR_TYPE=3;			// multiple response
		private const int BI_TYPE=4;			// binary choice
		private const int YN_TYPE=5;			// yes/no questions
		private const int NR_TYPE=6;			// numeric response type
		private const int CO_TYPE=7;			// long answer (completion) type
		private const int MA_TYPE=8;			// matching type
		private const int SA_TYPE=9;			// short answer type
		private const int PR_TYPE=10;		// problem answer type
		private const int ES_TYPE=11;
		private const int CA_TYPE=12;
		private const int OT_TYPE=13;


		#endregion

		#region Embellishment Object Types

		/// <summary>
		/// Values of WPObjectRecord.objType. ReadWPData dispatches on them. It parses picture,
		/// field, hyperlink, variable, equation and graph objects, and skips USER, LABEL and any
		/// other value after reading their data block.
		/// </summary>
		private const int OBJTYPE_USER = 0;
		private const int OBJTYPE_PICTURE = 1;
		private const int OBJTYPE_FIELD = 2;
		private const int OBJTYPE_EQUATION = 3;
		private const int OBJTYPE_HYPERLINK = 4;
		private const int OBJTYPE_GRAPH = 5;
		private const int OBJTYPE_VARIABLE = 6;
		private const int OBJTYPE_LABEL = 7;
		/// <summary>
		/// EQUATION5 shares ParseEVEquationObject with EQUATION, and GRAPH5 shares
		/// ParseEVGraphObject with GRAPH, so both versions must keep the same block layout.
		/// </summary>
		private const int OBJTYPE_EQUATION5 = 8;
		private const int OBJTYPE_GRAPH5 = 9;			// The version 5 GraphPtr object type
		/// <summary>
		/// OBJTYPE_MAX is one past the highest listed object type value, 9.
		/// </summary>
		private const int OBJTYPE_MAX = 10;

		#endregion

		/// <summary>
		/// Id-to-name tables built by InitEquationTemplates. Every array ends with an entry of id
		/// -1 and an empty name. _LookupNameFromID stops at the first empty name, so that sentinel
		/// must stay last and no real entry may use an empty name.
		/// </summary>
		private EqMapRecord[] _gTemplateName;
		private EqMapRecord[] _gStyleName;
		private EqMapRecord[] _gStyleSize;
		/// <summary>
		/// _gFenceSubType through _gArrowSubType are chosen in ParseEquationText by the low 16 bits
		/// of a template's type. They are then searched with the high 16 bits to name the option.
		/// </summary>
		private EqMapRecord[] _gFenceSubType;
		private EqMapRecord[] _gRadicalSubType;
		private EqMapRecord[] _gSubscriptSubType;
		private EqMapRecord[] _gSummationSubType;
		private EqMapRecord[] _gIntegralSubType;
		private EqMapRecord[] _gLineSubType;
		private EqMapRecord[] _gArrowSubType;
		/// <summary>
		/// _gAccentName holds embellishment codes 14 to 34 only, so a lookup of EQ_EMBELL_NONE (13)
		/// finds no entry and returns null.
		/// </summary>
		private EqMapRecord[] _gAccentName;
		private EqMapRecord[] _gSpaceName;
		private EqMapRecord[] _gAlignmentName;
		private EqMapRecord[] _gVAlignmentName;
		private EqMapRecord[] _gMatrixBorderName;
		/// <summary>
		/// Unlike the style and size tables, _gPrefFontName and _gPrefSizeName use plain positions:
		/// 0 to 7 and 0 to 4, not the negative EQ_STYLE_ and EQ_SIZE_ codes.
		/// </summary>
		private EqMapRecord[] _gPrefFontName;
		private EqMapRecord[] _gPrefSizeName;

		/// <summary>
		/// Set once by Load from the fixed-width text at the start of the prologue. The strings
		/// keep any trailing padding characters, because new string(char[]) copies every character
		/// read.
		/// </summary>
		private string testName;
		private string testPassword;
		private bool showTestTitle;
		/// <summary>
		/// One flag per instruction block. Near the end of Load, only entries that are true have a
		/// size-prefixed block read, in index order. These flags therefore decide how far the
		/// offset cursor moves and where each header and footer block is expected.
		/// </summary>
		private bool[] hasWPInstruction;
		private bool[] showInstruction;
		/// <summary>
		/// Three header flags and, below, two footer flags. They follow the same rule as
		/// hasWPInstruction: a false entry occupies no bytes in the trailing block area.
		/// </summary>
		private bool[] hasHeader;
		private bool[] hasFooter;
		private int testVersion;
		/// <summary>
		/// The three maximum ids are read as unsigned 32-bit values directly after testVersion and
		/// a 16-bit value that is read only to move past it.
		/// </summary>
		private uint maxQuestionID;
		private uint maxNarrativeID;
		private uint maxGroupID;
		/// <summary>
		/// 51 entries, each built from 4 bytes of the prologue.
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
		/// <summary>
		/// Counts that bound the question, narrative and matching-group loops. Each table starts
		/// where the previous one ends, so a wrong count shifts every later record and block.
		/// </summary>
		private int numQuestions;
		private int numNarratives;
		private int numMatchingGroups;
		/// <summary>
		/// Twelve Int32 values read in order from the prologue.
		/// </summary>
		private int[] typeOrder;
		/// <summary>
		/// Number of bank entries in the prologue. Each pass of the bank loop overwrites bankName
		/// through alternateBankID, so after Load these fields describe the last bank read.
		/// </summary>
		private int numBanks;
		private string bankName;
		private long bankID;
		private string[] language;
		private string alternateBankPath;
		private long alternateBankID;
		/// <summary>
		/// Per-question fields. Load overwrites them on every pass of the question loop, so after
		/// Load they describe the last question read.
		/// </summary>
		private long questionID;
		private long QuesbankID;
		private int type;
		private long narrative;
		private long narrativeBankID;
		/// <summary>
		/// Stored offsets, not stream positions. Load subtracts 16 before seeking and skips the
		/// block when the result is not positive, so any stored value of 16 or less means no block.
		/// </summary>
		private long QuestionOffset;
		private long WpAnswerOffset;
		private long stringOffset;
		/// <summary>
		/// Only compared with zero. A positive value means that string is present in the string
		/// block. The strings there are found by their fixed order, not by these numbers.
		/// </summary>
		private int difficultyOffset;
		private int referenceOffset;
		private int textObjectiveOffset;
		/// <summary>
		/// 51 offsets are read per question, but only the first 15 are checked when the state
		/// objective strings are extracted.
		/// </summary>
		private int[] stateObjectiveOffset;
		private int topicOffset;
		private int keywordsOffset;
		private int miscOffset;
		private int notesOffset;
		private int linkOffset;
		private int answerSpace;
		private int points;
		private byte excludeFromTest;
		private byte usedOnStateTest;
		/// <summary>
		/// Length prefix of the question's string block, read as an Int32 just before its
		/// characters.
		/// </summary>
		private long blockSize;
		/// <summary>
		/// The whole string block as characters. All per-question strings are copied out of it
		/// through one shared index.
		/// </summary>
		private string stringData;
		private string difficultyString;
		private string refString;
		private string textObjectiveString;
		private string topicString;
		private string notesString;
		private string linkString;
		/// <summary>
		/// Fifteen strings, one for each of the first 15 state objective offsets.
		/// </summary>
		private string[] stateObjectiveString;
		/// <summary>
		/// Narrative fields, overwritten for every narrative record, so after Load they describe
		/// the last one read.
		/// </summary>
		private long narrativeID;
		private string narrativeName;
		private long wpNarrativeOffset;
		/// <summary>
		/// Matching-group fields, overwritten for every 20-byte group record.
		/// </summary>
		private long matchingGroupID;
		private long matchingGbankID;
		private int numChoices;
		private int numColumns;
		private long choicesOffset;

		#region Equation Definitions

		#region Equation Templates
		/// <summary>
		/// Template kinds found in the low 16 bits of a packed template's templateType. The SETS_*
		/// values from 101 up appear only in _gTemplateName. EQ_TEMPLATE_SETS and
		/// EQ_TEMPLATE_MATRIX have no name entry, so looking them up gives null.
		/// </summary>
		private const int EQ_TEMPLATE_FENCE    = 0;
		private const int EQ_TEMPLATE_RADICAL  = 1;
		private const int EQ_TEMPLATE_SUBSCRIPT= 2;
		private const int EQ_TEMPLATE_SUMMATION= 3;
		private const int EQ_TEMPLATE_INTEGRAL = 4;
		private const int EQ_TEMPLATE_LINES    = 5;
		private const int EQ_TEMPLATE_ARROWS   = 6;
		private const int EQ_TEMPLATE_SETS     = 7;
		private const int EQ_TEMPLATE_MATRIX   = 8;
		private const int EQ_TEMPLATE_SETS_PRODUCT		=101;
		private const int EQ_TEMPLATE_SETS_COPRODUCT   =102;
		private const int EQ_TEMPLATE_SETS_INTERSECTION=103;
		private const int EQ_TEMPLATE_SETS_UNION       =104;

		#endregion

		#region Equation Template Part Types

		// Fence Types
		private const int EQ_FENCE_PARENTHESIS				= 0;
		/// <summary>
		/// Fence options live in the high 16 bits of a fence template's type, and each value is
		/// also its id in _gFenceSubType. For example, option 2 yields the name "braces".
		/// </summary>
		private const int EQ_FENCE_BRACKETS					= 1;
		private const int EQ_FENCE_BRACES					= 2;
		private const int EQ_FENCE_ANGLE						= 3;
		private const int EQ_FENCE_SINGLE_VERTICAL			= 4;
		private const int EQ_FENCE_DOUBLE_VERTICAL			= 5;
		private const int EQ_FENCE_FLOOR_BRACKETS			= 6;
		private const int EQ_FENCE_CEILING_BRACKETS			= 7;
		private const int EQ_FENCE_LEFT_BRACKETS				= 8;
		private const int EQ_FENCE_RIGHT_BRACKETS			= 9;
		private const int EQ_FENCE_OUT_BRACKETS				= 10;
		private const int EQ_FENCE_BRACKET_PAREN				= 11;
		private const int EQ_FENCE_PAREN_BRACKET				= 12;
		private const int EQ_FENCE_TOP_PAREN					= 13;
		private const int EQ_FENCE_BOTTOM_PAREN				= 14;
		private const int EQ_FENCE_LEFT_PAREN				= 15;
		private const int EQ_FENCE_RIGHT_PAREN				= 16;
		private const int EQ_FENCE_LEFT_BRACKET				= 17;
		private const int EQ_FENCE_RIGHT_BRACKET				= 18;
		private const int EQ_FENCE_LEFT_BRACE				= 19;
		private const int EQ_FENCE_RIGHT_BRACE				= 20;
		private const int EQ_FENCE_LEFT_ANGLE				= 21;
		private const int EQ_FENCE_RIGHT_ANGLE				= 22;
		private const int EQ_FENCE_LEFT_SINGLE				= 23;
		private const int EQ_FENCE_RIGHT_SINGLE				= 24;
		private const int EQ_FENCE_LEFT_DOUBLE				= 25;
		private const int EQ_FENCE_RIGHT_DOUBLE				= 26;
		private const int EQ_FENCE_SINGLE_ANGLE				= 27;
		private const int EQ_FENCE_ANGLE_SINGLE				= 28;
		private const int EQ_FENCE_ANGLE_SINGLE_ANGLE		= 29;
		private const int EQ_FENCE_ARC_OVER					= 30;

		// Fraction Types
		private const int EQ_FRACTION_STACKED				= 0;
		/// <summary>
		/// Fractions 0 to 4 and radicals 5 to 8 form one range because both sit under
		/// EQ_TEMPLATE_RADICAL and are named from the single _gRadicalSubType table. A new kind in
		/// either group needs a value the other group does not use.
		/// </summary>
		private const int EQ_FRACTION_SUB_STACKED			= 1;
		private const int EQ_FRACTION_DIAGONAL				= 2;
		private const int EQ_FRACTION_SUB_DIAGONAL			= 3;
		private const int EQ_FRACTION_SLASHED				= 4;

		// Radical Types
		private const int EQ_RADICAL_SQUARE_ROOT				= 5;
		private const int EQ_RADICAL_NTH_ROOT				= 6;
		private const int EQ_RADICAL_DIVISION				= 7;
		private const int EQ_RADICAL_DIVISION_QUOTIENT		= 8;

		// Summation Types
		private const int EQ_SUMMATION_NO_LIMITS				= 0;
		/// <summary>
		/// Options under EQ_TEMPLATE_SUMMATION, named through _gSummationSubType.
		/// </summary>
		private const int EQ_SUMMATION_UNDER_LIMIT			= 1;
		private const int EQ_SUMMATION_UNDER_OVER_LIMIT		= 2;
		private const int EQ_SUMMATION_SUB_LIMIT				= 3;
		private const int EQ_SUMMATION_SUB_SUPER_LIMIT		= 4;

		// Integral Types
		private const int EQ_INTEGRAL_IND_NONE						= 0;
		/// <summary>
		/// From value 5 on, integral options come in groups of three per integral kind (none,
		/// under, sub). They follow the five single-integral variants 0 to 4.
		/// </summary>
		private const int EQ_INTEGRAL_DEF_OVER_UNDER					= 1;
		private const int EQ_INTEGRAL_DEF_SUB_SUPER					= 2;
		private const int EQ_INTEGRAL_UNDER							= 3;
		private const int EQ_INTEGRAL_SUB							= 4;
		private const int EQ_INTEGRAL_DOUBLE_NONE						= 5;
		private const int EQ_INTEGRAL_DOUBLE_UNDER					= 6;
		private const int EQ_INTEGRAL_DOUBLE_SUB						= 7;
		private const int EQ_INTEGRAL_TRIPLE_NONE					= 8;
		private const int EQ_INTEGRAL_TRIPLE_UNDER					= 9;
		private const int EQ_INTEGRAL_TRIPLE_SUB						= 10;
		private const int EQ_INTEGRAL_CONTOUR_NONE					= 11;
		private const int EQ_INTEGRAL_CONTOUR_UNDER					= 12;
		private const int EQ_INTEGRAL_CONTOUR_SUB					= 13;
		private const int EQ_INTEGRAL_AREA_NONE						= 14;
		private const int EQ_INTEGRAL_AREA_UNDER						= 15;
		private const int EQ_INTEGRAL_AREA_SUB						= 16;
		private const int EQ_INTEGRAL_VOLUME_NONE					= 17;
		private const int EQ_INTEGRAL_VOLUME_UNDER					= 18;
		private const int EQ_INTEGRAL_VOLUME_SUB						= 19;

		// Line Types
		private const int EQ_OVERBAR_SINGLE					= 0;
		/// <summary>
		/// Options under EQ_TEMPLATE_LINES, named through _gLineSubType.
		/// </summary>
		private const int EQ_OVERBAR_DOUBLE					= 1;
		private const int EQ_UNDERBAR_SINGLE					= 2;
		private const int EQ_UNDERBAR_DOUBLE					= 3;

		// Arrow Types
		private const int EQ_ARROW_UNDER_RIGHT				= 0;
		/// <summary>
		/// Options under EQ_TEMPLATE_ARROWS, named through _gArrowSubType.
		/// </summary>
		private const int EQ_ARROW_UNDER_LEFT				= 1;
		private const int EQ_ARROW_UNDER_BOTH				= 2;
		private const int EQ_ARROW_OVER_RIGHT				= 3;
		private const int EQ_ARROW_OVER_LEFT					= 4;
		private const int EQ_ARROW_OVER_BOTH					= 5;
		private const int EQ_SMALL_ARROW_RIGHT				= 6;
		private const int EQ_SMALL_ARROW_BOTH				= 7;

		#endregion

		#region Equation Template Methods

		private const int EQ_CMD_NEW			=	1;	// makes a new instance of the template, fills it in with the
			// data passed in, and recalcs it.  Returns a pointer to
			// the newly created instance.
		private const int EQ_CMD_DESTROY	=	2;	// destroys the instance at the specified address.  Note that
			// DLLs are responsible for destroying any child instances
			// they created in the process of their own calculations
		private const int EQ_CMD_RECALC	=	3;	// causes the specified template instance to recalc itself
		private const int EQ_CMD_DRAW		=	4;	// Draws the given template instance at the specified location
		private const int EQ_CMD_INIT		=	5;	// Asks the passed-in template to init it's data portion
		private const int EQ_CMD_LEFTARROW	=	6;	// Asks a template to find the pile left of the given one
		private const int EQ_CMD_RIGHTARROW	= 	7;	// Asks a template to find the pile right of the given one
		private const int EQ_CMD_GETNUMPILES=	8;	// Asks a template how many piles it has.  Obviously used for determining how
			// much space to malloc should you decide to use EQ_CMD_PACK
		private const int EQ_CMD_GETPACKEDSIZE= 9; // Asks a template how much space it's packed data will be.  Used to determine
			// malloc size before passing that malloc'd space to a DLL (see EQ_CMD_PACK)
		private const int EQ_CMD_PACK		= 10; // Causes the template to pack itself into a given location.  You need to malloc
			// that location, and should use EQ_CMD_GETPACKEDSIZE to determine the size.
		private const int EQ_CMD_UNPACK	= 11; // Returns a new instance of the template, fills it in with the
			// data passed in and the packed data passed in, but does NOT recalc it.
		private const int EQ_CMD_GETBEHAVIOR= 12; // Gets the behavior of the template.  Result will be an ORed mask of the constants below:
			// EQ_BEHAVIOR_UNINDENTABLE, EQ_BEHAVIOR_NOINDENT, EQ_BEHAVIOR_EDITABLE_BEHIND
		private const int EQ_CMD_CANMOVELEFT= 13; // Will return a boolean value to indicate whether a slot will accept the cursor
			// moving left into it.  Currently, only fractions and radicals return true,
			// because they are the ones that have those pesky non-selectable embellishment
			// areas that confuse us

		// Spacing Types - The line spacing template
		private const int EQ_SPACING_LINE				= 0;
		/// <summary>
		/// The EQ_SPACING_ values run from 0 to 18, nineteen in all. That is the same count as the
		/// Int32 defaultSpacing entries that ParseEVEquationObject reads from the equation
		/// preferences.
		/// </summary>
		private const int EQ_SPACING_MATRIX_ROW			 = 1;

		private const int EQ_SPACING_MATRIX_COL			= 2;
		private const int EQ_SPACING_SUPERSCRIPT_HEIGHT	= 3;
		private const int EQ_SPACING_SUBSCRIPT_DEPTH	    = 4;
		private const int EQ_SPACING_LIMIT_HEIGHT		= 5;
		private const int EQ_SPACING_LIMIT_DEPTH			= 6;
		private const int EQ_SPACING_LIMIT_LINE_SPACING	= 7;
		private const int EQ_SPACING_NUMERATOR_HEIGHT	= 8;
		private const int EQ_SPACING_DENOMINATOR_DEPTH	= 9;
		private const int EQ_SPACING_FRACTION_OVERHANG	= 10;
		private const int EQ_SPACING_FRACTION_THICKNESS	= 11;
		private const int EQ_SPACING_SUBFRACT_THICKNESS	= 12;
		private const int EQ_SPACING_FENCE_OVERHANG		= 13;
		private const int EQ_SPACING_SPACING_ADJUSTMENT	= 14;
		private const int EQ_SPACING_MINIMum_GAP		    = 15;
		private const int EQ_SPACING_RADICAL_GAP			= 16;
		private const int EQ_SPACING_EMBELLISHMENT_GAP	= 17;
		private const int EQ_SPACING_PRIME_HEIGHT		= 18;

		#endregion

		#region Equation Navigation Constants

		private const int EQ_SPACE_LEFTFENCE		= 0;	// The outer portions of fencing templates, used for ctrl+i
		private const int EQ_SPACE_RIGHTFENCE	= 1;
		private const int EQ_SPACE_OPERATOR		= 2;	// Math operators like + and -, also comparison operators (>, <, =, etc)
		private const int EQ_SPACE_TEXT				= 3;	// Text styles
		private const int EQ_SPACE_RELATIONAL		= 4;	// Relational operators, for example, ==
		private const int EQ_SPACE_FUNCTION		= 5;	// Function styles
		private const int EQ_SPACE_PUNCTUATION	= 6;	// Used for furthermost right fence
		private const int EQ_SPACE_FRACTION		= 7;	// Fractional templates
		private const int EQ_SPACE_NUMBER			= 8;	// Number styles
		private const int EQ_SPACE_SPACE			= 9;	// Space characters, not actually treated as own type

		#endregion

		#region Encoding-specific constants

		/// <summary>
		/// Options under EQ_TEMPLATE_SUBSCRIPT, in the high 16 bits of the template type, named
		/// through _gSubscriptSubType.
		/// </summary>
		private const int EQ_SUPER_RIGHT				= 0;			// Auto positioning of superscript right of pile
		private const int EQ_SUB_RIGHT				= 1;			// Auto positioning of subscript right of pile
		private const int EQ_SUPER_SUB_RIGHT			= 2;			// Auto positioning of both right of pile
		private const int EQ_SUPER_LEFT				= 3;			// Auto positioning of superscript left of pile
		private const int EQ_SUB_LEFT 				= 4;			// Auto positioning of subscript left of pile
		private const int EQ_SUPER_SUB_LEFT			= 5;			// Auto positioning of both left of pile
		private const int EQ_OVER					= 6;			// Auto positioning of overscript above pile
		private const int EQ_UNDER					= 7;			// Auto positioning of underscript below pile
		private const int EQ_OVER_UNDER				= 8;			// Auto positioning of overscripts and underscripts
		private const int EQ_LARGE_SUPER				= 9;			// Auto positioning of large superscript right of pile
		private const int EQ_LARGE_SUB				= 10;		// Auto positioning of large subscript right of pile
		private const int EQ_LARGE_SUPER_SUB			= 11;		// Auto positioning of large scripts right of pile
		private const int EQ_LARGE_OVER				= 12;		// Auto positioning of large overscripts above pile
		private const int EQ_LARGE_UNDER				= 13;		// Auto positioning of large underscripts below pile
		private const int EQ_LARGE_OVER_UNDER		= 14;		// Auto positioning of large over and underscripts

		/// <summary>
		/// Byte values in packed equation text. ParseEquationText treats END_OF_SLOT, TEMPLATE,
		/// VARIABLE, SHAPE, STYLECHANGE and CARRIAGE_RETURN as control codes, each with its own
		/// payload length. Every other byte, including the character codes from 32 up, advances the
		/// parse by one byte as ordinary text.
		/// </summary>
		private const int EQ_CODE_END_OF_SLOT		= 0;			// Indicates the end of the current slot
		private const int EQ_CODE_TEMPLATE			= 1;			// Indicates a template follows
		private const int EQ_CODE_ALIGNMENT			= 2;			// Used in matrices for alignment
		private const int EQ_CODE_EMBELLISHMENT		= 3;			// Indicates an embellishment is coming next
		private const int EQ_CODE_ZERO_SPACE			= 4;			// Indicates a spacing character of zero width
		/// <summary>
		/// Codes 4 to 8 are the spacing characters named by _gSpaceName.
		/// </summary>
		private const int EQ_CODE_POINT_SPACE		= 5;			// Indicates a spacing character of .027 inches
		private const int EQ_CODE_THIN_SPACE			= 6;			// Indicates a spacing character of .055 inches
		private const int EQ_CODE_THICK_SPACE			= 7;			// Indicates a spacing character of .111 inches
		private const int EQ_CODE_EM_SPACE			= 8;			// Indicates an "em" space - 1/6th inch
		private const int EQ_CODE_STYLECHANGE		= 9;			// The following character should be formatted with a new style
		private const int EQ_CODE_VARIABLE			= 10;		// A user defineable variable
		private const int EQ_CODE_SHAPE				= 11;		// A shape instance
		/// <summary>
		/// Value 13 is skipped by one byte like plain text, but it also resets the running
		/// character count.
		/// </summary>
		private const int EQ_CODE_CARRIAGE_RETURN	= 13;		// A character to wrap to the next row
		private const int EQ_CODE_SPACE				= 32;		// ASCII Space
		private const int EQ_CODE_EXCLAMATION		= 33;		// !
		private const int EQ_CODE_FORALL				= 34;		// `
		private const int EQ_CODE_POUNDSIGN			= 35;		// #
		private const int EQ_CODE_THEREEXISTS		= 36;		// $
		private const int EQ_CODE_DOLLAR				= 36;		// $
		private const int EQ_CODE_PERCENTAGE			= 37;		// %
		private const int EQ_CODE_AMPERSAND			= 38;		// &
		private const int EQ_CODE_SUCHTHAT			= 39;		// '
		private const int EQ_CODE_LEFTPAREN			= 40;		// (
		private const int EQ_CODE_RIGHTPAREN			= 41;		// )
		private const int EQ_CODE_ASTERISK			= 42;		// *
		private const int EQ_CODE_PLUS				= 43;		// +
		private const int EQ_CODE_MINUS				= 45;		// -
		private const int EQ_CODE_DECIMAL			= 46;		// .
		private const int EQ_CODE_SLASH				= 47;		// /
		private const int EQ_CODE_TRIPLEPRIME		= 48;		// ?
		private const int EQ_CODE_HORZBRACECONNECTOR= 49;		
		private const int EQ_CODE_LEFTUPPERHORZBRACE= 50;
		private const int EQ_CODE_MIDDLEUPPERHORZBRACE=51;
		private const int EQ_CODE_RIGHTUPPERHORZBRACE=52;
		private const int EQ_CODE_LEFTLOWERHORZBRACE=53;
		private const int EQ_CODE_MIDDLELOWERHORZBRACE=54;
		private const int EQ_CODE_RIGHTLOWERHORZBRACE=55;

		// Alignment Types
		private const int EQ_ALIGN_LEFT				= 0;
		/// <summary>
		/// Values 0 to 4 are horizontal alignments named by _gAlignmentName. Values 5 to 7 are
		/// vertical ones named by _gVAlignmentName.
		/// </summary>
		private const int EQ_ALIGN_CENTER			= 1;
		private const int EQ_ALIGN_RIGHT				= 2;
		private const int EQ_ALIGN_EQUALS			= 3;
		private const int EQ_ALIGN_DECIMAL			= 4;
		private const int EQ_ALIGN_TOP				= 5;
		private const int EQ_ALIGN_BASELINE			= 6;
		private const int EQ_ALIGN_BOTTOM			= 7;

		// Matrix Border Types
		private const int EQ_MATRIX_LINE_NONE		= 0;
		/// <summary>
		/// _gMatrixBorderName starts at SINGLE; EQ_MATRIX_LINE_NONE has no name entry.
		/// </summary>
		private const int EQ_MATRIX_LINE_SINGLE		= 1;
		private const int EQ_MATRIX_LINE_DOUBLE		= 2;
		private const int EQ_MATRIX_LINE_DASHED		= 3;
		private const int EQ_MATRIX_LINE_DOTTED		= 4;

		#region Style Attribute Constants
		/// <summary>
		/// Negative style codes, named by _gStyleName.
		/// </summary>
		private const int EQ_STYLE_TEXT				= -1;
		private const int EQ_STYLE_FUNCTION			= -2;
		private const int EQ_STYLE_VARIABLE			= -3;
		private const int EQ_STYLE_LCGREEK			= -4;
		private const int EQ_STYLE_UCGREEK			= -5;
		private const int EQ_STYLE_SYMBOL			= -6;
		private const int EQ_STYLE_MATRIX_VECTOR		= -7;
		private const int EQ_STYLE_NUMBER			= -8;
		private const int EQ_STYLE_PRIVATE			= -9;
		private const int EQ_STYLE_GREEK				= -10;
		private const int EQ_STYLE_MATH				= -11;
		#endregion Style Attribute Constants

		#region Size Constants
		/// <summary>
		/// Size codes from 0 down to -5, named by _gStyleSize.
		/// </summary>
		private const int EQ_SIZE_DEFAULT			= 0;
		private const int EQ_SIZE_FULL				= -1;
		private const int EQ_SIZE_SUBSCRIPT			= -2;
		private const int EQ_SIZE_SUBSUBSCRIPT		= -3;
		private const int EQ_SIZE_SYMBOL			= -4;
		private const int EQ_SIZE_SUBSYMBOL			= -5;
		#endregion Size Constants

		#region Embellishment Constants
		/// <summary>
		/// Embellishment codes start at 13. Every one except EQ_EMBELL_NONE has a name in
		/// _gAccentName.
		/// </summary>
		private const int EQ_EMBELL_NONE					= 13;
		private const int EQ_EMBELL_STRIKE_THRU			= 14;
		private const int EQ_EMBELL_SLASH				= 15;			
		private const int EQ_EMBELL_PRIME				= 16;
		private const int EQ_EMBELL_DOUBLE_PRIME			= 17;
		private const int EQ_EMBELL_TRIPLE_PRIME			= 18;
		private const int EQ_EMBELL_STAR					= 19;
		private const int EQ_EMBELL_DOT					= 20;		
		private const int EQ_EMBELL_DOUBLE_DOT			= 21;
		private const int EQ_EMBELL_TRIPLE_DOT			= 22;
		private const int EQ_EMBELL_OVERBAR				= 23;
		private const int EQ_EMBELL_HAT					= 24;		
		private const int EQ_EMBELL_TILDE				= 25;
		private const int EQ_EMBELL_RIGHT_ARROW			= 26;
		private const int EQ_EMBELL_LEFT_ARROW			= 27;
		private const int EQ_EMBELL_BOTH_ARROW			= 28;
		private const int EQ_EMBELL_RIGHT_HARPOON		= 29;
		private const int EQ_EMBELL_LEFT_HARPOON			= 30;
		private const int EQ_EMBELL_FROWN				= 31;
		private const int EQ_EMBELL_SMILE				= 32;
		private const int EQ_EMBELL_BACK_PRIME			= 33;
		private const int EQ_EMBELL_QUESTION_MARK		= 34;

		#endregion

		#endregion

		#endregion

		#region Graph Definitions

		/// <summary>
		/// Values of equationType in each graph equation record. ParseEVGraphObject's switch reads
		/// a different layout for each value, starting 80 bytes into the record. FUNCX, FUNCY and
		/// FUNCR share one layout, as do POINT and LINEPOINT, and SEGMENT and LINESEGMENT.
		/// </summary>
		private const int GRAPH_EQ_FUNCX           = 0;        
		private const int GRAPH_EQ_FUNCY           = 1;        
		private const int GRAPH_EQ_PARABOLA        = 2;     
		private const int GRAPH_EQ_CIRCLE          = 3;       
		private const int GRAPH_EQ_ELLIPSE         = 4;      
		private const int GRAPH_EQ_HYPERBOLA       = 5;   
		private const int GRAPH_EQ_POINT           = 6;       
		private const int GRAPH_EQ_SEGMENT         = 7;     
		private const int GRAPH_EQ_POLYNOMIAL      = 8;  
		private const int GRAPH_EQ_PARAMETRIC      = 9;  
		private const int GRAPH_EQ_NORMALCURVE     = 10;  
		private const int GRAPH_EQ_PICTURE		   = 11;
		private const int GRAPH_EQ_TEXT            = 12;       
		private const int GRAPH_EQ_COMPOUND        = 13;   
		private const int GRAPH_EQ_FUNCR           = 14;     
		private const int GRAPH_EQ_POINTTHETA	   = 15;
		private const int GRAPH_EQ_LINEPOINT	   = 16;
		private const int GRAPH_EQ_LINESEGMENT	   = 17;
		private const int GRAPH_EQ_RAY			   = 18;
		private const int GRAPH_EQ_LINE			   = 19;
		private const int GRAPH_EQ_BOXWHISKER	   = 20;
		private const int GRAPH_EQ_VECTOR		   = 21;
		private const int GRAPH_EQ_SHAPE		   = 22;
		private const int GRAPH_EQ_PIECHART        = 23;		// The pie chart type

		#endregion

		#region Structure definitions

		#region Test structures

		/// <summary>
		/// Layouts of the 16-byte answer tag inside a question record. Load fills a local of the
		/// matching type, then reads padding so that every type consumes the same 16 units.
		/// </summary>
		public struct TrueFalseTag
		{
			public Int32 answer;
		};

		public struct ModifiedTrueFalseTag
		{	
			/// <summary>
			/// Declared as Int64 but filled from a single Int32 read; the answer Int32 follows it.
			/// </summary>
			public Int64 answerHeight;
			public Int32 answer;
		}

		/// <summary>
		/// The only tag that fills all 16 bytes without padding: four Int32 values in the order
		/// answer, scramble, choices, columns.
		/// </summary>
		public struct MultipleChoiceTag
		{
			public Int32 answer;
			public Int32 scramble;
			public Int32 choices;
			public Int32 columns;
		}

		/// <summary>
		/// groupID and groupBankID are each filled from one Int32. With the answer that makes 12
		/// bytes, followed by 4 bytes of padding.
		/// </summary>
		public struct MatchingTag
		{
			public Int64 groupID;
			public Int64 groupBankID;
			public Int32 answer;
		}

		public struct YesNoTag
		{
			public int	 answer;
		}

		public struct NumericResponseTag
		{
			public Int64 answerHeight;
		}

		public struct CompletionTag
		{
			public Int64 answerHeight;
		}

		public struct ShortAnswerTag
		{
			public Int64 answerHeight;
		}
		
		#endregion

		#region WP structures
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
		/// Filled by ReadWPData from 18 consecutive Int32 values (72 bytes), in declaration order.
		/// The four RECT members take eight of them. Wider fields such as long and ulong hold the
		/// widened 32-bit values.
		/// </summary>
		public struct WPObjectRecord
		{
			public long	beginPos;
			public RECT frameRect;
			public RECT margins;
			public long	flags;
			public int	objType;
			public int	baseLine;
			public int   minWidth;
			public int   minHeight;
			public int   maxWidth;
			public int   maxHeight;
			public long	ObjectProc;
			/// <summary>
			/// Offset of this object's data block, counted from the start of the packed block
			/// including its 4-byte size prefix. ReadWPData treats values of 4 or less as having no
			/// data block.
			/// </summary>
			public ulong objectData;
		}

		/// <summary>
		/// All four members are filled from 32-bit values in ReadWPData.
		/// </summary>
		public struct RECT
		{
			public long left;
			public long top;
			public long right;
			public long bottom;
		}

		public struct WPShadingRecord
		{
			public short patternType;
			public byte foreColor;
			public byte backColor;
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

		public struct WPTabRecord
		{
			public short position;
			public char verb;
			public char leader;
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
		/// Header of a packed WP block. WPblockSize is the size prefix read from the file reader.
		/// The next fourteen fields are Int32 values at the start of the decoded bytes, so the
		/// header spans 15 * 4 = 60 bytes counting the prefix.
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
			/// <summary>
			/// True only when the stored Int32 is positive.
			/// </summary>
			public bool wideChars;
			public int contentFlags;
		}

		#endregion

		#region Header structures

		#region EV picture structureS
		/// <summary>
		/// Picture object header: formatType and formatFlags (2 bytes each), then idealWidth,
		/// idealHeight and dataSize (4 bytes each), 16 bytes in all. Bit 0 of formatFlags decides
		/// whether alt text follows.
		/// </summary>
		public struct WPPictureRecord
		{
			public short  formatType;      
			public short  formatFlags;     
			public int    idealWidth;      
			public int    idealHeight;     
			public long   dataSize;        
			public string altText;
			public PDIB   pDIB;
			public byte   pMetaFile;
			public string pUnknown;
		}

		// pDIB structure holds DIB bitmap header information
		public struct PDIB
		{
			/// <summary>
			/// ParseEVPictureObject reads these in declaration order from 40 bytes: three 4-byte
			/// values, two 2-byte values, then six 4-byte values.
			/// </summary>
			public ulong  biSize;			// size of this struct in bytes
			public long   biWidth;			// Bitmap width
			public long   biHeight;			// Bitmap height
			public ushort biPlanes;			// number of color planes
			public ushort biBitCount;		// Bits per color
			public ulong  biCompression;		// Compression scheme
			public ulong  biSizeImage;		// Size of image in bytes
			public long   biXPelsPerMeter;	// Image width pixels per meter
			public long   biYPelsPerMeter;	// Image height pixels per meter
			public ulong  biClrUsed;			// Number of unique colors used
			public ulong  biClrImportant;		// Number of important colors
		}
		#endregion

		#region EV field structures
		/// <summary>
		/// Field object layout as parsed: a 2-byte fieldID, a 2-byte justification, a 41-byte name
		/// and 1 padding byte, 46 bytes in total.
		/// </summary>
		public struct WPFieldRecord
		{
			public Int16 fieldID;
			public Int16 justification;
			public string fieldName;
		}

		#endregion

		#region EV Hyperlink structures
		/// <summary>
		/// Hyperlink layout as parsed: 81-byte display text, 301-byte URL text, 2 alignment bytes,
		/// then five 4-byte values, 404 bytes in total.
		/// </summary>
		public struct WPHyperLinkRecord
		{
			public string displayText;
			public string urlText;
			public ulong displaycolor;
			public ulong addStyles;
			public ulong deleteStyles;
			public Int32 newWindow;
			public ulong reserved;
		}

		#endregion

		#region EV Equation structures

		/// <summary>
		/// Equation preferences, read from position filesize + 8 of an equation block: 19 Int32 (76
		/// bytes), 5 Int32 (20), 9 style records (144), a zoom Int32 (4) and 288 bytes of names,
		/// 532 bytes in all.
		/// </summary>
		public struct EqPackedPrefRecord
		{
			public int[] defaultSpacing;
			public int[] defaultSize;
			public EqPackedStyleDataRecord[] defaultStyleData;
			public int defaultZoom;
			public string fontName;
		}

		public struct EqPackedStyleDataRecord
		{
			/// <summary>
			/// Character index into EqPackedPrefRecord.fontName where this style's font name
			/// starts; each record is four Int32 values, 16 bytes.
			/// </summary>
			public int nameOffset;
			public int charSet;
			public bool isBold;
			public bool isItalic;
		}

		/// <summary>
		/// Matrix template data, 160 bytes when read: seven Int32 values, a 26-byte lineStyle, 2
		/// padding bytes, then 26 Int32 line positions.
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
		/// Filled from bytes 4 to 31 of an equation block: six Int32 values (size through
		/// numStyles), then alignment and numVariables as Int16. The read ends exactly at byte 32,
		/// where the equation text starts. dataVersion and numShapes are not filled.
		/// </summary>
		public struct EquationPackedHeaderRecord
		{
			public ulong dataVersion;
			public long size;
			public int textLength;
			public int numPiles;
			public int numSlots;
			public int numTemplates;
			public int numStyles;
			public int alignment;
			public int numVariables;
			public int numShapes;
		}

		/// <summary>
		/// Style-change payload: three Int32 values, the 12 bytes that follow an
		/// EQ_CODE_STYLECHANGE byte.
		/// </summary>
		public struct EquationPackedStyleRecord
		{
			public int masterDataIndex;
			public int overrideDataIndex;
			public int size;

		}

		/// <summary>
		/// The 16 bytes after an EQ_CODE_TEMPLATE byte: four Int32 values, with templateType
		/// widened to long. extraInfoSize counts the template-specific bytes that follow these 16.
		/// </summary>
		public struct EquationPackedTemplateRecord
		{
			public int defaultSize;
			public int numPiles;
			public long templateType;
			public int extraInfoSize;
		}

		/// <summary>
		/// Pairs a numeric code with its name. Arrays of these end with id -1 and an empty name,
		/// the stop mark for _LookupNameFromID.
		/// </summary>
		public struct EqMapRecord
		{
			public EqMapRecord(int id, string name) {
				this.name    = name;
				this.id      = id;
			}
			public int    id;
			public string name;
		};

		/// <summary>
		/// Same id and name pairing as EqMapRecord.
		/// </summary>
		public struct EqMapPointer
		{
			public EqMapPointer(int id, string name) {
				this.name    = name;
				this.id      = id;
			}
			public int    id;
			public string name;
		}; 

		#endregion

		#region EV Graph structures

		/// <summary>
		/// Graph header as parsed: four 8-byte strings, three Int32 values, two 104-byte axis
		/// records and three display Int32 values, 264 bytes in total. The equation table is then
		/// read from the fixed position 328.
		/// </summary>
		public struct WPGraphPtrW
		{													
			public string centerX; 				
			public string centerY;
			public string minX;
			public string minY;
			public string altText;					
			public int graphType;						
			public int numEquations;						
			public int flags;
			public WPGraphAxisRecordW[] axis;
			public WPGraphDisplayRecordW display;
		}																			


		/// <summary>
		/// Every equation record starts with three 16-byte strings, seven Int32 values and two
		/// UInt16 values, 80 bytes in all. The type-specific info follows, and the record spans
		/// 1060 bytes in total.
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
		}														


		/// <summary>
		/// Axis layout as parsed: 4 skipped bytes, a 9-byte label, 7 padding bytes, an 8-byte
		/// double, four Int32 values, a 56-byte font block, 2 padding bytes and two UInt16 flags,
		/// 104 bytes per axis.
		/// </summary>
		public struct WPGraphAxisRecordW
		{
			public string		label;						
			public double		unitsPerTick;					
			public int		ticksPerInch;					
			public int		ticksPerLabel;					
			public int		axisWidth;
			public int		axisColor; 
			public gFont		fontInfo;
			public bool		showTickMarks;				
			public bool		labelTickMarks;
		}

		/// <summary>
		/// ParseEVGraphObject reads these in the reverse of their declared order: backgroundColor,
		/// then backgroundPattern, then backgroundStyle.
		/// </summary>
		public struct WPGraphDisplayRecordW
		{
			public int backgroundStyle;
			public int backgroundPattern;
			public int backgroundColor;
		}

		/// <summary>
		/// One member per equation kind. Only the member that matches equationType is filled; the
		/// others keep their default values.
		/// </summary>
		public struct WPGraphEqRecordW
		{
			public WPGraphEqFunctionRecordW function;
			public WPGraphEqParabolaRecordW parabola;
			public WPGraphEqCircleRecordW circle;
			public WPGraphEqEllipseRecordW ellipse;
			public WPGraphEqHyperbolaRecordW hyperbola;
			public WPGraphEqPointRecordW     point;
			public WPGraphEqSegmentRecordW   segment;
			public WPGraphEqPolynomialRecordW polynomial;
			public WPGraphEqParametricRecordW parametric;
			public WPGraphEqNormalRecordW    normal;
			public WPGraphEqPictureRecordW   picture;
			public WPGraphEqShapeRecordW     shape;
			public WPGraphEqTextRecordW      text;
			public WPGraphEqPieChartRecordW  piechart;
			public WPGraphEqCompoundRecordW  compound;
			public WPGraphEqPointThetaRecordW pointTheta;
			public WPGraphEqRayRecordW		 ray;
			public WPGraphEqBoxWhiskerRecordW boxWhisker;
			public WPGraphEqVectorRecordW     vector;
		}

		public struct WPGraphEqFunctionRecordW
		{
			public string f;
		}

		public struct WPGraphEqParabolaRecordW
		{
			public int	type;
			public string a;
			public string 	h;
			public string 	k;
		}

		public struct WPGraphEqCircleRecordW
		{
			public int		type;
			public string	r;
			public string	h;
			public string	k;
		}

		public struct WPGraphEqEllipseRecordW
		{
			public int		type;
			public string	a;
			public string	b;	
			public string	h;
			public string	k;
		}

		public struct WPGraphEqHyperbolaRecordW
		{
			public int		type;
			public string	a;
			public string	b;
			public string	h;
			public string	k;
		}

		/// <summary>
		/// Point layout: three 16-byte strings, three Int32 style values, then the gFont block.
		/// </summary>
		public struct WPGraphEqPointRecordW
		{
			public string	x;
			public string	y;
			public string	labelText;
			public int	pointStyle;
			public int	labelStyle;
			public int	labelPosition;
			public gFont	fontInfo;
		}
		/// <summary>
		/// Filled with exactly two points, each read with the point layout.
		/// </summary>
		public struct WPGraphEqSegmentRecordW {
			public WPGraphEqPointRecordW[] point;
		}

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
			public string	f;
			public string	g;
		}

		public struct WPGraphEqNormalRecordW
		{
			public string	mean;
			public string	standardDeviation;
			public string	shadeMin;
			public string	shadeMax;
			public string	scale;
			public bool		shade;
		}

		public struct WPGraphEqPictureRecordW
		{
			public long		pictureSize;
			public string	pictureName;
			public string	xOffset;
			public string	yOffset;
			public string	width;
			public string	height;
			public PDIB		pDIB;
		}

		public struct WPGraphEqShapeRecordW
		{ 
			public string	shapeName;
			public string	xOffset;
			public string	yOffset;
			public string	width;
			public string 	height;
		}

		public struct WPGraphEqTextRecordW
		{
			public string	text;
			public gFont	fontInfo;
			public string	centerX;
			public string	centerY;
			public string	rotation;
		}
		
		public struct WPGraphEqPieChartRecordW
		{
			public string				xOffset;
			public string				yOffset;
			public string				width;
			public string				height;
			public string				startAngle;
			public string				pieHeight;
			public string				gap;
			public int				direction;
			public gFont				fontInfo;
			public WPGraphEqPieSliceRecordW[] slice;
		}

		/// <summary>
		/// Slice layout: three 16-byte strings and four 4-byte values, 64 bytes per slice, twelve
		/// slices per pie chart.
		/// </summary>
		public struct WPGraphEqPieSliceRecordW
		{
			public string degree;
			public string label;
			public string explodeDistance;
			public int	 linePattern;
			public int	 lineColor;
			public int	 faceShade;
			public ulong	 faceColor;
		}

		public struct WPGraphEqCompoundRecordW
		{
			/// <summary>
			/// Fifty flags, each read from an Int32 and true only when positive.
			/// </summary>
			public bool[] includeEquation;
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
			public int		type;
			public WPGraphEqPointRecordW	endPoint;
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

		#region Generic structures

		/// <summary>
		/// Font description shared by several records. Its base layout is 56 bytes: a 2-byte
		/// dataMask, a 33-byte name, three single bytes, a 4-byte textFace, 2 padding bytes, a
		/// 4-byte textMask, a 2-byte pointSize, a 4-byte textColor and 2 trailing padding bytes.
		/// </summary>
		public struct gFont
		{
			public ushort	dataMask;
			public string	fontName;
			public byte		pitchAndFamily;
			public byte		charSet;
			public byte		outPrecision;
			public ulong	textFace;
			public ulong	textMask;
			public ushort	pointSize;
			public ulong	textColor;
		}
		#endregion
		#endregion

		public struct WPOBJCONVERT
		{
			/// <summary>
			/// ReadWPData reuses one instance for all objects and replaces oldBlock with a new
			/// array sized to each object's data before parsing it.
			/// </summary>
			public byte[] oldBlock;
			public byte[] newBlock;
			public long oldMaxSize;
			public long newMaxSize;
		}

		#endregion

		#endregion

		/// <summary>
		/// Builds the equation name tables at once, so the parsing methods always have their
		/// lookups. The platform and version arguments are passed unchanged to the base class.
		/// </summary>
		internal ExamViewTestV36(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion) : base(platformOrigin, majorVersion, minorVersion)
		{
			InitEquationTemplates();
		}

		/// <summary>
		/// Reads the prologue from the reader's current position, then seeks with SeekOrigin.Begin
		/// to every table, string and WP block. Offsets stored in the file are therefore treated as
		/// absolute stream positions. Any exception is logged to the console and rethrown.
		/// </summary>
		internal override void Load(BinaryReader reader) {
			int		i;

			try {
				// ReadChars decodes 180 and then 21 characters through the reader's encoding. The
				// count is in characters, so the bytes consumed match only when each character is
				// stored in one byte.
				testName			= new string(reader.ReadChars(180));
				testPassword		= new string(reader.ReadChars(21));
				// Boolean flags are stored as Int32, or as Int16 further down, and count as true
				// only when positive, so a negative stored value reads as false.
				showTestTitle		= (reader.ReadInt32() > 0? true : false);
				// Three padding characters follow the title flag before the instruction flags
				// begin.
				char[] pad			= reader.ReadChars(3);

				// Twelve Int32 flags. Their true entries decide which instruction blocks are read
				// near the end of Load.
				hasWPInstruction = new bool[12];
				for (i=0;i<12;i++) {
					hasWPInstruction[i] = (reader.ReadInt32() > 0? true : false);
				}

				showInstruction = new bool[13];
				for (i=0;i<12;i++) {
					showInstruction[i] = (reader.ReadInt32() > 0? true : false);
				}

				hasHeader = new bool[3];		// Header/Footer
				for (i=0;i<3;i++) {				// Loads for a test
					hasHeader[i] = (reader.ReadInt32() > 0? true : false);
				}

				hasFooter = new bool[2];
				for (i=0;i<2;i++) {
					hasFooter[i] = (reader.ReadInt32() > 0? true : false);
				}

				// projectVersion is read as an Int16 so that the following unsigned id fields
				// start at the right position.
				testVersion = reader.ReadInt32();
				int projectVersion = reader.ReadInt16();

				maxQuestionID		= reader.ReadUInt32();
				maxNarrativeID		= reader.ReadUInt32();
				maxGroupID			= reader.ReadUInt32();

				// Each of the 51 state name entries takes 4 bytes. The first 2 are converted and
				// appended to an empty string; the next 2 are read and dropped.
				stateNames = new string[51];
				byte[] readArray;

				for (i=0;i<51;i++) {
					stateNames[i]		= string.Empty;
					readArray			= reader.ReadBytes(2);
					stateNames[i]		+= ConvertByteArrayToString(readArray);
					readArray			= reader.ReadBytes(2);
				}

				leaveSpace = new bool[12]; // The extra type is for the directions page
				for (i=0;i<12; i++) {
					leaveSpace[i]			= (reader.ReadInt32() > 0? true : false);
				}

				show = new bool[9];
				for (i=0;i<9;i++) {
					show[i]					= (reader.ReadInt32() > 0? true : false);
				}

				// One Int32 flag, then five Int16 values. The first Int16 is kept as a number and
				// the other four become flags.
				showRationale		= (reader.ReadInt32() > 0? true : false);

				extraVerticalSpace	= reader.ReadInt16();
				sectionPageBreak	= (reader.ReadInt16() > 0? true : false);
				mcConservePaper		= (reader.ReadInt16() > 0? true : false);
				numberContinuously	= (reader.ReadInt16() > 0? true : false);
				showAnswerLines		= (reader.ReadInt16() > 0? true : false);

				// Five font records with the 56-unit gFont layout. The two pad reads keep textMask
				// and the next record in step.
				gFont[] pGfont = new gFont[5];
				for (i=0;i<5;i++)
				{
					pGfont[i].dataMask			= reader.ReadUInt16();
					pGfont[i].fontName			= new string(reader.ReadChars(33));
					pGfont[i].pitchAndFamily	= reader.ReadByte();
					pGfont[i].charSet			= reader.ReadByte();
					pGfont[i].outPrecision		= reader.ReadByte();
					pGfont[i].textFace			= reader.ReadUInt32();
					pad							= reader.ReadChars(2);
					pGfont[i].textMask			= reader.ReadUInt32();
					pGfont[i].pointSize			= reader.ReadUInt16();
					pGfont[i].textColor			= reader.ReadUInt32();
					pad							= reader.ReadChars(2);
				}

				answerStyle = reader.ReadInt32();
				numberStyle = reader.ReadInt32();

				// These three counts bound the table loops below; each loop reads its records back
				// to back from the shared offset cursor.
				numQuestions				= reader.ReadInt32();
				numNarratives				= reader.ReadInt32();	
				numMatchingGroups			= reader.ReadInt32();

				typeOrder					= new int[12];
				for (i=0;i<12;i++) {
					typeOrder[i]			= reader.ReadInt32();
				}

				// The bank entries follow the twelve typeOrder values; there are numBanks of them.
				numBanks				= reader.ReadInt32();

				int j;
				char[] padChar;
				// Each bank entry spans 180 + 4 + 2 * 31 + 261 + 1 + 4 = 512 units when each
				// character is one byte, and every pass overwrites the bank fields.
				for (i=0;i<numBanks;i++) {
					/* Bank data currently not needed from visualizer */
					bankName				= new string(reader.ReadChars(180));
					bankID					= reader.ReadInt32();
					language = new string[2];
					for (j=0;j<2;j++)
						language[j]			= new string(reader.ReadChars(31));
					alternateBankPath		= new string(reader.ReadChars(261));
					padChar					= reader.ReadChars(1);
					alternateBankID			= reader.ReadInt32();
				}

				// The position right after the last bank entry is where the question table starts.
				// From here on, offset is the cursor for every fixed-size record and trailing
				// block.
				long offset					= reader.BaseStream.Position;

				// The tables already exist from the constructor; this replaces them with arrays of
				// identical content before any WP block is parsed.
				InitEquationTemplates();

				for (i=0;i<numQuestions;i++) 
				{
					// Each pass seeks back to offset because the string and WP reads below leave
					// the stream somewhere else.
					reader.BaseStream.Seek(offset, SeekOrigin.Begin);

					questionID				= reader.ReadInt32();
					QuesbankID				= reader.ReadInt32();
					type					= reader.ReadInt32();
					narrative				= reader.ReadInt32();
					narrativeBankID			= reader.ReadInt32();
					QuestionOffset			= reader.ReadInt32();
					WpAnswerOffset			= reader.ReadInt32();

					// The answer tag always takes 16 units: each branch reads its Int32 values
					// plus enough padding to reach 16. The fields after the switch therefore line
					// up for every type, and unknown types fall to the short-answer layout.
					switch (type) 
					{
						case TF_TYPE:
							TrueFalseTag		tfTag;
							tfTag.answer		= reader.ReadInt32();
							pad					= reader.ReadChars(12);
							break;

						// This tag reads answerHeight before answer, then 8 padding characters.
						case MTF_TYPE:
							ModifiedTrueFalseTag	mtfTag;
							mtfTag.answerHeight		= reader.ReadInt32();
							mtfTag.answer			= reader.ReadInt32();
							pad						= reader.ReadChars(8);
							break;

						case MC_TYPE:
							MultipleChoiceTag		mcTag;
							mcTag.answer			= reader.ReadInt32();
							mcTag.scramble			= reader.ReadInt32();
							mcTag.choices			= reader.ReadInt32();
							mcTag.columns			= reader.ReadInt32();
							break;

						case YN_TYPE:
							YesNoTag				ynTag;
							ynTag.answer			= reader.ReadInt32();
							pad						= reader.ReadChars(12);
							break;

						case NR_TYPE:
							NumericResponseTag		nrTag;
							nrTag.answerHeight		= reader.ReadInt32();
							pad						= reader.ReadChars(12);
							break;

						case CO_TYPE:
							CompletionTag			coTag;
							coTag.answerHeight		= reader.ReadInt32();
							pad						= reader.ReadChars(12);
							break;

						// The matching tag uses three Int32 values and 4 padding characters.
						case MA_TYPE:
							MatchingTag				maTag;
							maTag.groupID		= reader.ReadInt32();
							maTag.groupBankID	= reader.ReadInt32();
							maTag.answer		= reader.ReadInt32();
							pad					= reader.ReadChars(4);
							break;

						default:
							ShortAnswerTag			saTag;
							saTag.answerHeight		= reader.ReadInt32();
							pad						= reader.ReadChars(12);
							break;
					}
					
					// Five offsets, the 51 state objective offsets, and topic through link follow
					// the tag. The string offsets are only tested for being positive.
					stringOffset					= reader.ReadInt32();
					difficultyOffset				= reader.ReadInt32();
					referenceOffset					= reader.ReadInt32();
					textObjectiveOffset				= reader.ReadInt32();

					stateObjectiveOffset = new int[51];
					for (j=0;j<51;j++) {
						stateObjectiveOffset[j]		= reader.ReadInt32();
					}

					topicOffset						= reader.ReadInt32();
					keywordsOffset					= reader.ReadInt32();
					miscOffset						= reader.ReadInt32();
					notesOffset						= reader.ReadInt32();
					linkOffset						= reader.ReadInt32();
					answerSpace						= reader.ReadInt32();
					points							= Convert.ToInt32(reader.ReadInt16());
					answerSpace						= Convert.ToInt32(reader.ReadInt16());
					points							= Convert.ToInt32(reader.ReadInt16());
					// The record closes with two single-byte flags.
					excludeFromTest					= reader.ReadByte();
					usedOnStateTest					= reader.ReadByte();

					// Record size: 7 Int32 (28) + tag (16) + 4 Int32 (16) + 51 Int32 (204) + 6
					// Int32 (24) + 3 Int16 (6) + 2 bytes = 296. Adding it makes offset point at
					// the next question record.
					offset += 296;
					int k = 0;
					int stringData_index = 0;

					// The stored string offset is 16 above the stream position. A value of 16 or
					// less skips this block, and the string fields then keep the values from the
					// previous question.
					if (stringOffset-16 > 0) {
						reader.BaseStream.Seek(stringOffset-16, SeekOrigin.Begin);
						// An Int32 length prefix precedes the characters; a zero or negative
						// prefix leaves the string fields untouched.
						Int32 bookData		= reader.ReadInt32();
						blockSize			= bookData;
						UInt16 stringLen	= 0;

						if (bookData > 0)
						{
							stringData		= new string(reader.ReadChars(bookData));

							// Present strings are packed back to back in a fixed order:
							// difficulty, reference, text objective, 15 state objectives, topic,
							// notes, link. Each starts with a length character and one more
							// character that index += 2 steps over, followed by the text.
							difficultyString = string.Empty;
							if (difficultyOffset > 0)
							{
								stringLen					= Convert.ToUInt16(stringData[stringData_index]);
								stringData_index			+= 2;
								// Copying stops at whichever comes first: the length counting down
								// to zero, the end of the block, or a NUL character. For example,
								// a length of 4 before "Easy" copies all four characters, while a
								// length of 4 before "Ab" and a NUL copies "Ab".
								while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
								{
									difficultyString		+= stringData[stringData_index];
									stringData_index++;
									stringLen--;
								}
							}

							// The shared index continues from where the previous string stopped.
							// If difficultyOffset was zero, the reference length is taken from
							// index 0.
							refString = string.Empty;
							if (referenceOffset > 0)
							{
								stringLen					= Convert.ToUInt16(stringData[stringData_index]);
								stringData_index			+= 2;
								while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
								{
									refString				+= stringData[stringData_index];
									stringData_index++;
									stringLen--;
								}
							}

							textObjectiveString = string.Empty;
							if (textObjectiveOffset > 0)
							{
								stringLen					= Convert.ToUInt16(stringData[stringData_index]);
								stringData_index			+= 2;
								while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
								{
									textObjectiveString		+= stringData[stringData_index];
									stringData_index++;
									stringLen--;
								}
							}

							// Only the first 15 of the 51 state objective offsets decide whether a
							// state string is read from the block.
							stateObjectiveString = new string[15];
							for (k=0;k<15;k++)
							{
								stateObjectiveString[k] = string.Empty;
								if (stateObjectiveOffset[k] > 0)
								{
									stringLen					= Convert.ToUInt16(stringData[stringData_index]);
									stringData_index			+= 2;
									while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
									{
										stateObjectiveString[k]	+= stringData[stringData_index];
										stringData_index++;
										stringLen--;
									}
								}
							}

							// No string is read for keywordsOffset or miscOffset, so the topic
							// string follows the state objective strings directly.
							topicString		= string.Empty;
							if (topicOffset > 0)
							{
								stringLen					= Convert.ToUInt16(stringData[stringData_index]);
								stringData_index			+= 2;
								while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
								{
									topicString		+= stringData[stringData_index];
									stringData_index++;
									stringLen--;
								}
							}

							notesString		= string.Empty;
							if (notesOffset > 0)
							{
								stringLen					= Convert.ToUInt16(stringData[stringData_index]);
								stringData_index			+= 2;
								while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
								{
									notesString		+= stringData[stringData_index];
									stringData_index++;
									stringLen--;
								}
							}

							linkString		= string.Empty;
							if (linkOffset > 0)
							{					
								stringLen					= Convert.ToUInt16(stringData[stringData_index]);
								stringData_index			+= 2;
								while ((stringLen > 0) && (stringData_index < bookData) && (stringData[stringData_index] != 0))
								{
									linkString		+= stringData[stringData_index];
									stringData_index++;
									stringLen--;
								}
							}
						}
					}
					// Question text block. The offset minus 16 gives the position of its size
					// prefix, which ReadWPData reads first.
					if (QuestionOffset - 16 > 0)
					{

						reader.BaseStream.Seek(QuestionOffset - 16, SeekOrigin.Begin);
						ReadWPData(reader);
					}

					// Answer block, read the same way. The stream is left wherever ReadWPData
					// stops, which is why the next pass seeks back to offset.
					if (WpAnswerOffset - 16 > 0)
					{

						reader.BaseStream.Seek(WpAnswerOffset - 16, SeekOrigin.Begin);
						ReadWPData(reader);
					}
				}

				// Narrative records follow the question table: 4 + 4 + 26 + 2 + 4 = 40 units each.
				// The cursor advances by that amount after each record.
				for (i=0;i<numNarratives;i++) 
				{					
					reader.BaseStream.Seek(offset, SeekOrigin.Begin);

					narrativeID				= reader.ReadInt32();
					narrativeBankID			= reader.ReadInt32();
					narrativeName			= new string(reader.ReadChars(26));
					pad						= reader.ReadChars(2);
					wpNarrativeOffset		= reader.ReadInt32();
					
					offset += 40;
					
					// The narrative's WP block is read from its stored offset minus 16 without the
					// positive test that question blocks get.
					reader.BaseStream.Seek(wpNarrativeOffset - 16, SeekOrigin.Begin);
					ReadWPData(reader);
				}

				// Matching-group records follow the narratives: five Int32 values, 20 bytes each.
				// Each record's choices block is at its stored offset minus 16.
				for (i=0;i<numMatchingGroups;i++) 
				{
					reader.BaseStream.Seek(offset, SeekOrigin.Begin);

					matchingGroupID			= reader.ReadInt32();
					matchingGbankID			= reader.ReadInt32();
					numChoices				= reader.ReadInt32();
					numColumns				= reader.ReadInt32();
					choicesOffset			= reader.ReadInt32();
					offset					+= 4 * 5;						
					reader.BaseStream.Seek(choicesOffset - 16, SeekOrigin.Begin);
					ReadWPData(reader);
				}

				int		dataSize = 0;
				
				// Instruction blocks follow the tables back to back, and only entries flagged in
				// hasWPInstruction occupy space. Each block starts with an Int32 size that counts
				// itself, so size - 4 bytes follow and offset moves by the full size. For example,
				// size 200 reads 196 bytes and puts the next block 200 bytes later.
				for (int j2=0;j2<12;j2++)
				{
					dataSize = 0;
					reader.BaseStream.Seek(offset, SeekOrigin.Begin);

					if (hasWPInstruction[j2])
					{
						dataSize = reader.ReadInt32();
						offset += dataSize;

						// BoundedLength caps the read at the bytes left in the stream, so a size
						// larger than the file reads only what remains.
						byte[] instrPackedBytes = reader.ReadBytes(BoundedLength(dataSize - 4, reader.BaseStream.Length - reader.BaseStream.Position));
						// The bytes go through Encrypt, and the returned array replaces them
						// before conversion.
						instrPackedBytes = Encrypt(instrPackedBytes);
						if (dataSize >= 60)
						{
							string instructionString = ConvertByteArrayToString(instrPackedBytes);
						}
					}
				}

				// Header blocks follow the instruction blocks with the same size-prefixed layout
				// and the same flag rule.
				for (int j1=0;j1<3;j1++) 
				{
					dataSize = 0;
					reader.BaseStream.Seek(offset, SeekOrigin.Begin);

					if (hasHeader[j1])
					{
						dataSize = reader.ReadInt32();
						offset  += dataSize;
						
						byte[] headerPackedBytes = reader.ReadBytes(BoundedLength(dataSize - 4, reader.BaseStream.Length - reader.BaseStream.Position));
						headerPackedBytes = Encrypt(headerPackedBytes);
						if (dataSize >= 60)
						{
							string headerString = ConvertByteArrayToString(headerPackedBytes);
						}
					}
				}

				// Footer blocks come last, read exactly like header blocks.
				for (int j3=0;j3<2;j3++) 
				{
					dataSize = 0;
					reader.BaseStream.Seek(offset, SeekOrigin.Begin);

					if (hasFooter[j3])
					{
						dataSize = reader.ReadInt32();
						offset  += dataSize;

						byte[] footerPackedBytes = reader.ReadBytes(BoundedLength(dataSize - 4, reader.BaseStream.Length - reader.BaseStream.Position));
						footerPackedBytes = Encrypt(footerPackedBytes);
						if (dataSize >= 60)
						{
							string footerString = ConvertByteArrayToString(footerPackedBytes);
						}
					}
				}
			}
			catch (System.Exception e) {
				// Writes the full exception text to standard output, then rethrows with a bare
				// throw, so the caller still gets the original exception and stack trace.
				Console.Out.WriteLine("Error reading tst " + e.ToString());
				throw;
			}
		}

		/// <summary>
		/// Fills every id-to-name table used by ParseEquationText and _LookupNameFromID. Each array
		/// ends with the (-1, "") sentinel, so any new entry must go before it.
		/// </summary>
		private void InitEquationTemplates()
		{

			// Template names cover fence through arrows and the four set operators.
			// EQ_TEMPLATE_SETS (7) and EQ_TEMPLATE_MATRIX (8) have no entry here.
			_gTemplateName = new EqMapRecord[]{
				new EqMapRecord(EQ_TEMPLATE_FENCE,           "fence"),
				new EqMapRecord(EQ_TEMPLATE_RADICAL,         "radical"),
				new EqMapRecord(EQ_TEMPLATE_SUBSCRIPT,       "subscript"),
				new EqMapRecord(EQ_TEMPLATE_SUMMATION,       "summation"),
				new EqMapRecord(EQ_TEMPLATE_INTEGRAL,        "integral"),
				new EqMapRecord(EQ_TEMPLATE_LINES,           "lines"),
				new EqMapRecord(EQ_TEMPLATE_ARROWS,          "arrows"),
				new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT,        "product"),
				new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT,      "coproduct"),
				new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION,   "intersection"),
				new EqMapRecord(EQ_TEMPLATE_SETS_UNION,          "union"),
				new EqMapRecord(-1, "")
			};

			_gStyleName = new EqMapRecord[]{
				new EqMapRecord(EQ_STYLE_TEXT,               "text"),
				new EqMapRecord(EQ_STYLE_FUNCTION,           "function"),
				new EqMapRecord(EQ_STYLE_VARIABLE,           "variable"),
				new EqMapRecord(EQ_STYLE_LCGREEK,                "lcgreek"),
				new EqMapRecord(EQ_STYLE_UCGREEK,                "ucgreek"),
				new EqMapRecord(EQ_STYLE_SYMBOL,             "symbols"),
				new EqMapRecord(EQ_STYLE_MATRIX_VECTOR,      "matrix-vector"),
				new EqMapRecord(EQ_STYLE_NUMBER,             "number"),
				new EqMapRecord(EQ_STYLE_PRIVATE,            "private"),
				new EqMapRecord(EQ_STYLE_GREEK,              "greek"),
				new EqMapRecord(EQ_STYLE_MATH,               "math"),
				new EqMapRecord(-1, "")
			};

			_gStyleSize = new EqMapRecord[]{
				new EqMapRecord(EQ_SIZE_DEFAULT,             "default"),
				new EqMapRecord(EQ_SIZE_FULL,                "full"),
				new EqMapRecord(EQ_SIZE_SUBSCRIPT,           "subscript"),
				new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT,        "small-subscript"),
				new EqMapRecord(EQ_SIZE_SYMBOL,              "symbol"),
				new EqMapRecord(EQ_SIZE_SUBSYMBOL,           "small-symbol"),
				new EqMapRecord(-1, "")
			};

			_gFenceSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_FENCE_PARENTHESIS,        "parentheses"),
				new EqMapRecord(EQ_FENCE_BRACKETS,           "brackets"),
				new EqMapRecord(EQ_FENCE_BRACES,             "braces"),
				new EqMapRecord(EQ_FENCE_ANGLE,              "angle-brackets"),
				new EqMapRecord(EQ_FENCE_SINGLE_VERTICAL,    "vertical-bars"),
				new EqMapRecord(EQ_FENCE_DOUBLE_VERTICAL,    "double-vertical-bars"),
				new EqMapRecord(EQ_FENCE_FLOOR_BRACKETS,     "floor-brackets"),
				new EqMapRecord(EQ_FENCE_CEILING_BRACKETS,   "ceiling-brackets"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACKETS,      "left-brackets"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACKETS,     "right-brackets"),
				new EqMapRecord(EQ_FENCE_OUT_BRACKETS,       "right-left-brackets"),
				new EqMapRecord(EQ_FENCE_BRACKET_PAREN,      "bracket-parenthesis"),
				new EqMapRecord(EQ_FENCE_PAREN_BRACKET,      "parenthesis-bracket"),
				new EqMapRecord(EQ_FENCE_TOP_PAREN,          "over-brace"),
				new EqMapRecord(EQ_FENCE_BOTTOM_PAREN,       "under-brace"),
				new EqMapRecord(EQ_FENCE_LEFT_PAREN,         "left-parenthesis"),
				new EqMapRecord(EQ_FENCE_RIGHT_PAREN,        "right-parenthesis"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACKET,       "left-bracket"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACKET,      "right-bracket"),
				new EqMapRecord(EQ_FENCE_LEFT_BRACE,         "left-brace"),
				new EqMapRecord(EQ_FENCE_RIGHT_BRACE,        "right-brace"),
				new EqMapRecord(EQ_FENCE_LEFT_ANGLE,         "left-angle-bracket"),
				new EqMapRecord(EQ_FENCE_RIGHT_ANGLE,        "right-angle-bracket"),
				new EqMapRecord(EQ_FENCE_LEFT_SINGLE,        "left-vertical-bar"),
				new EqMapRecord(EQ_FENCE_RIGHT_SINGLE,       "right-vertical-bar"),
				new EqMapRecord(EQ_FENCE_LEFT_DOUBLE,        "left-double-vertical-bar"),
				new EqMapRecord(EQ_FENCE_RIGHT_DOUBLE,       "right-double-vertical-bar"),
				new EqMapRecord(EQ_FENCE_SINGLE_ANGLE,       "vertical-angle-bracket"),
				new EqMapRecord(EQ_FENCE_ANGLE_SINGLE,       "angle-vertical-bracket"),
				new EqMapRecord(EQ_FENCE_ANGLE_SINGLE_ANGLE, "angle-vertical-angle-bracket"),
				new EqMapRecord(EQ_FENCE_ARC_OVER,           "arc-over"),
				new EqMapRecord(-1, "")
			};

			// One table serves both fractions (0 to 4) and radicals (5 to 8), because both are
			// options of EQ_TEMPLATE_RADICAL.
			_gRadicalSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_FRACTION_STACKED,         "fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_STACKED,     "small-fraction"),
				new EqMapRecord(EQ_FRACTION_DIAGONAL,        "diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SUB_DIAGONAL,    "small-diagonal-fraction"),
				new EqMapRecord(EQ_FRACTION_SLASHED,         "slash-fraction"),
				new EqMapRecord(EQ_RADICAL_SQUARE_ROOT,      "square-root"),
				new EqMapRecord(EQ_RADICAL_NTH_ROOT,         "nth-root"),
				new EqMapRecord(EQ_RADICAL_DIVISION,         "division"),
				new EqMapRecord(EQ_RADICAL_DIVISION_QUOTIENT,"division-quotient"),
				new EqMapRecord(-1, "")
			};

			_gSubscriptSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_SUPER_RIGHT,              "superscript"),
				new EqMapRecord(EQ_SUB_RIGHT,                "subscript"),
				new EqMapRecord(EQ_SUPER_SUB_RIGHT,          "super-subscript"),
				new EqMapRecord(EQ_SUPER_LEFT,               "left-superscript"),
				new EqMapRecord(EQ_SUB_LEFT,                 "left-subscript"),
				new EqMapRecord(EQ_SUPER_SUB_LEFT,           "left-super-subscript"),
				new EqMapRecord(EQ_OVER,                     "overscript"),
				new EqMapRecord(EQ_UNDER,                    "underscript"),
				new EqMapRecord(EQ_OVER_UNDER,               "over-underscript"),
				new EqMapRecord(EQ_LARGE_SUPER,              "large-superscript"),
				new EqMapRecord(EQ_LARGE_SUB,                "large-subscript"),
				new EqMapRecord(EQ_LARGE_SUPER_SUB,          "large-super-subscript"),
				new EqMapRecord(EQ_LARGE_OVER,               "large-overscript"),
				new EqMapRecord(EQ_LARGE_UNDER,              "large-underscript"),
				new EqMapRecord(EQ_LARGE_OVER_UNDER,         "large-over-underscript"),
				new EqMapRecord(-1, "")
			};

			_gSummationSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_SUMMATION_NO_LIMITS,      "none"),
				new EqMapRecord(EQ_SUMMATION_UNDER_LIMIT,    "underscript"),
				new EqMapRecord(EQ_SUMMATION_UNDER_OVER_LIMIT,"over-underscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_LIMIT,      "subscript"),
				new EqMapRecord(EQ_SUMMATION_SUB_SUPER_LIMIT,"super-subscript"),
				new EqMapRecord(-1, "")
			};

			_gIntegralSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_INTEGRAL_IND_NONE,        "indefinite"),
				new EqMapRecord(EQ_INTEGRAL_DEF_OVER_UNDER,  "over-underscript"),
				new EqMapRecord(EQ_INTEGRAL_DEF_SUB_SUPER,   "super-subscript"),
				new EqMapRecord(EQ_INTEGRAL_UNDER,           "underscript"),
				new EqMapRecord(EQ_INTEGRAL_SUB,             "subscript"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_NONE,     "double"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_UNDER,    "double-underscript"),
				new EqMapRecord(EQ_INTEGRAL_DOUBLE_SUB,      "double-subscript"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_NONE,     "triple"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_UNDER,    "triple-underscript"),
				new EqMapRecord(EQ_INTEGRAL_TRIPLE_SUB,      "triple-subscript"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_NONE,    "contour"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_UNDER,   "contour-underscript"),
				new EqMapRecord(EQ_INTEGRAL_CONTOUR_SUB,     "contour-subscript"),
				new EqMapRecord(EQ_INTEGRAL_AREA_NONE,       "area"),
				new EqMapRecord(EQ_INTEGRAL_AREA_UNDER,      "area-underscript"),
				new EqMapRecord(EQ_INTEGRAL_AREA_SUB,        "area-subscript"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_NONE,     "volume"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_UNDER,    "volume-underscript"),
				new EqMapRecord(EQ_INTEGRAL_VOLUME_SUB,      "volume-subscript"),
				new EqMapRecord(-1, "")
			};

			_gLineSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_OVERBAR_SINGLE,           "single"),
				new EqMapRecord(EQ_OVERBAR_DOUBLE,           "double"),
				new EqMapRecord(EQ_UNDERBAR_SINGLE,          "under-single"),
				new EqMapRecord(EQ_UNDERBAR_DOUBLE,          "under-double"),
				new EqMapRecord(-1, "")
			};

			_gArrowSubType = new EqMapRecord[]{
				new EqMapRecord(EQ_ARROW_UNDER_RIGHT,        "under-right"),
				new EqMapRecord(EQ_ARROW_UNDER_LEFT,         "under-left"),
				new EqMapRecord(EQ_ARROW_UNDER_BOTH,         "under-both"),
				new EqMapRecord(EQ_ARROW_OVER_RIGHT,         "over-right"),
				new EqMapRecord(EQ_ARROW_OVER_LEFT,          "over-left"),
				new EqMapRecord(EQ_ARROW_OVER_BOTH,          "over-both"),
				new EqMapRecord(EQ_SMALL_ARROW_RIGHT,        "small-right"),
				new EqMapRecord(EQ_SMALL_ARROW_BOTH,         "small-both"),
				new EqMapRecord(-1, "")
			};

			// Starts at EQ_EMBELL_STRIKE_THRU; EQ_EMBELL_NONE has no name.
			_gAccentName = new EqMapRecord[]{
				new EqMapRecord(EQ_EMBELL_STRIKE_THRU,        "strike-thru"),
				new EqMapRecord(EQ_EMBELL_SLASH,              "slash"),
				new EqMapRecord(EQ_EMBELL_PRIME,              "prime"),
				new EqMapRecord(EQ_EMBELL_DOUBLE_PRIME,       "double-prime"),
				new EqMapRecord(EQ_EMBELL_TRIPLE_PRIME,       "triple-prime"),
				new EqMapRecord(EQ_EMBELL_STAR,               "star"),
				new EqMapRecord(EQ_EMBELL_DOT,                "dot"),
				new EqMapRecord(EQ_EMBELL_DOUBLE_DOT,         "double-dot"),
				new EqMapRecord(EQ_EMBELL_TRIPLE_DOT,         "triple-dot"),
				new EqMapRecord(EQ_EMBELL_OVERBAR,            "overbar"),
				new EqMapRecord(EQ_EMBELL_HAT,                "hat"),
				new EqMapRecord(EQ_EMBELL_TILDE,              "tilde"),
				new EqMapRecord(EQ_EMBELL_RIGHT_ARROW,        "right-arrow"),
				new EqMapRecord(EQ_EMBELL_LEFT_ARROW,         "left-arrow"),
				new EqMapRecord(EQ_EMBELL_BOTH_ARROW,         "both-arrow"),
				new EqMapRecord(EQ_EMBELL_RIGHT_HARPOON,      "right-harpoon"),
				new EqMapRecord(EQ_EMBELL_LEFT_HARPOON,       "left-harpoon"),
				new EqMapRecord(EQ_EMBELL_FROWN,              "frown"),
				new EqMapRecord(EQ_EMBELL_SMILE,              "smile"),
				new EqMapRecord(EQ_EMBELL_BACK_PRIME,         "back-prime"),
				new EqMapRecord(EQ_EMBELL_QUESTION_MARK,      "question-mark"),
				new EqMapRecord(-1, "")
			};

			_gSpaceName = new EqMapRecord[]{
				new EqMapRecord(EQ_CODE_ZERO_SPACE,          "zero"),
				new EqMapRecord(EQ_CODE_POINT_SPACE,         "point"),
				new EqMapRecord(EQ_CODE_THIN_SPACE,          "thin"),
				new EqMapRecord(EQ_CODE_THICK_SPACE,         "thick"),
				new EqMapRecord(EQ_CODE_EM_SPACE,            "em"),
				new EqMapRecord(-1, "")
			};

			_gAlignmentName = new EqMapRecord[]{
				new EqMapRecord(EQ_ALIGN_LEFT,               "left"),
				new EqMapRecord(EQ_ALIGN_CENTER,             "center"),
				new EqMapRecord(EQ_ALIGN_RIGHT,              "right"),
				new EqMapRecord(EQ_ALIGN_EQUALS,             "equals"),
				new EqMapRecord(EQ_ALIGN_DECIMAL,            "decimal"),
				new EqMapRecord(-1, "")
			};

			_gVAlignmentName = new EqMapRecord[]{
				new EqMapRecord(EQ_ALIGN_TOP,                "top"),
				new EqMapRecord(EQ_ALIGN_BASELINE,           "baseline"),
				new EqMapRecord(EQ_ALIGN_BOTTOM,             "bottom"),
				new EqMapRecord(-1, "")
			};

			_gMatrixBorderName = new EqMapRecord[]{
				new EqMapRecord(EQ_MATRIX_LINE_SINGLE,       "single"),
				new EqMapRecord(EQ_MATRIX_LINE_DOUBLE,       "double"),
				new EqMapRecord(EQ_MATRIX_LINE_DASHED,       "dashed"),
				new EqMapRecord(EQ_MATRIX_LINE_DOTTED,       "dotted"),
				new EqMapRecord(-1, "")
			};

			// Ids here are positions 0 to 7, not the negative EQ_STYLE_ codes used by _gStyleName.
			_gPrefFontName = new EqMapRecord[]{
				new EqMapRecord(0,               "text"),
				new EqMapRecord(1,           "function"),
				new EqMapRecord(2,           "variable"),
				new EqMapRecord(3,                "greek-lc"),
				new EqMapRecord(4,                "greek-uc"),
				new EqMapRecord(5,             "symbol"),
				new EqMapRecord(6,      "matrix-vector"),
				new EqMapRecord(7,             "numeric"),
				new EqMapRecord(-1, "")
			};

			_gPrefSizeName = new EqMapRecord[]{
				new EqMapRecord(0,                "full"),
				new EqMapRecord(1,           "subscript"),
				new EqMapRecord(2,        "small-subscript"),
				new EqMapRecord(3,              "symbol"),
				new EqMapRecord(4,           "small-symbol"),
				new EqMapRecord(-1, "")
			};
		}

		
		/// <summary>
		/// Reads one packed WP block at the reader's current position: an Int32 size that counts
		/// itself, then size - 4 bytes. The bytes pass through Encrypt, then the 14 header fields
		/// and each 72-byte object record are parsed, and each object's data block goes to its
		/// type-specific parser. The reader is left after the block.
		/// </summary>
		private void ReadWPData(BinaryReader reader) {
			byte[] intArray = new byte[4];

			long dataSize = reader.ReadInt32();
			// The read length is the stated size minus its own 4 bytes, capped at what the stream
			// has left.
			int packedLength = BoundedLength(dataSize - 4, reader.BaseStream.Length - reader.BaseStream.Position);

			byte[] packedWpData = reader.ReadBytes(packedLength);
			packedWpData = Encrypt(packedWpData);
			// Positions in packedStream are 4 less than the offsets stored inside the block,
			// because those offsets count the size prefix that was read from the reader and is not
			// in this stream. Every seek below subtracts 4 for that reason.
			MemoryStream packedStream = new MemoryStream(packedWpData);

			int offset = 0;
			WPPackedRecord packedRecord;
			packedRecord.WPblockSize = dataSize;

			// Fourteen Int32 header fields follow in order. Near the end of the stream,
			// MemoryStream.Read copies fewer bytes and leaves the rest of intArray as it was.
			packedStream.Read(intArray, 0, 4);
			packedRecord.dataVersion = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.textLength = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numRulers = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numRulerData = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numStyles = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numStyleData = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numFontNames = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numStyleSheets = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numSections = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numTables = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numCells = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.numObjects = BitConverter.ToInt32(intArray, 0);

			packedStream.Read(intArray, 0, 4);
			packedRecord.wideChars = BitConverter.ToInt32(intArray, 0) > 0 ? true : false;

			packedStream.Read(intArray, 0, 4);
			packedRecord.contentFlags = BitConverter.ToInt32(intArray, 0);

			// The header is 15 Int32 = 60 bytes counting the prefix. Each section start adds a
			// count times a record size to the previous start. For example, textLength 10 and
			// numRulers 2 give EVTextOffset 60 + 11 = 71, where the text ends, and
			// EVRulerRecordOffset 71 + 24 = 95.
			offset = 15 * (Marshal.SizeOf(new Int32()));
			Int32 EVTextOffset = (Int32)(offset + (packedRecord.textLength +1));				  // len
			Int32 EVRulerRecordOffset = (Int32)(EVTextOffset + packedRecord.numRulers * 12);		  // 8 + 4
			Int32 EVRulerDataOffset = (Int32)(EVRulerRecordOffset + packedRecord.numRulerData * 168);
			Int32 EVStyleRecordOffset = (Int32)(EVRulerDataOffset + packedRecord.numStyles * 12);
			Int32 EVStyleDataOffset = (Int32)(EVStyleRecordOffset + packedRecord.numStyleData * 24);
			Int32 EVFontNameOffset = (Int32)(EVStyleDataOffset + packedRecord.numFontNames * 33);
			Int32 EVSectionOffset = (Int32)(EVFontNameOffset + packedRecord.numStyleSheets * 60);
			Int32 EVTableOffset = (Int32)(EVSectionOffset + packedRecord.numSections * 144);
			// Table entries are five Int32 values and cell entries thirteen, so object records
			// start after numCells * 52 more bytes.
			Int32 EVCellOffset = (Int32)(EVTableOffset + packedRecord.numTables * 5 * Marshal.SizeOf(new Int32()));
			Int32 EVObjectOffset = (Int32)(EVCellOffset + packedRecord.numCells * 13 * Marshal.SizeOf(new Int32()));

			// Seeks to the first byte after the header (60 - 4 = 56 in this stream) and reads a
			// fixed 1000-byte window. A shorter remainder leaves the tail of EVText as zeros.
			packedStream.Seek(offset-4, SeekOrigin.Begin);
			byte[] EVText = new Byte[1000];
			packedStream.Read(EVText, 0, 1000);
			string textString = ConvertByteArrayToString(EVText);

			// Get Object Records
			if (packedRecord.numObjects > packedStream.Length / (18 * Marshal.SizeOf(new Int32())))
				throw new InvalidDataException("Object count exceeds the packed data size.");
			// The check above caps numObjects at the stream length divided by 72, the size of one
			// object record. For example, a 720-byte block allows at most 10 records before the
			// array is allocated.
			WPObjectRecord[] objectRecord = new WPObjectRecord[packedRecord.numObjects];
			// Object records are contiguous from EVObjectOffset, 18 Int32 values each, read in
			// WPObjectRecord's declared order.
			packedStream.Seek(EVObjectOffset-4, SeekOrigin.Begin);
			
			string[] userObjText = new string[packedRecord.numObjects];
			WPOBJCONVERT odata = new WPOBJCONVERT();
			for (int m=0;m<packedRecord.numObjects;m++) {
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].beginPos = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].frameRect.left = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].frameRect.top = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].frameRect.right = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].frameRect.bottom = BitConverter.ToInt32(intArray, 0);

				packedStream.Read(intArray, 0, 4);
				objectRecord[m].margins.left = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].margins.top = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].margins.right = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].margins.bottom = BitConverter.ToInt32(intArray, 0);

				packedStream.Read(intArray, 0, 4);
				objectRecord[m].flags = BitConverter.ToInt32(intArray, 0);

				packedStream.Read(intArray, 0, 4);
				objectRecord[m].objType = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].baseLine = BitConverter.ToInt32(intArray, 0);

				packedStream.Read(intArray, 0, 4);
				objectRecord[m].minWidth = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].minHeight = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].maxWidth = BitConverter.ToInt32(intArray, 0);
				packedStream.Read(intArray, 0, 4);
				objectRecord[m].maxHeight = BitConverter.ToInt32(intArray, 0);

				packedStream.Read(intArray, 0, 4);
				objectRecord[m].ObjectProc = BitConverter.ToInt32(intArray, 0);

				packedStream.Read(intArray, 0, 4);
				objectRecord[m].objectData = BitConverter.ToUInt32(intArray, 0);

				// Saves the position after this 72-byte record, so the data read below can jump
				// elsewhere and the loop can resume at the next record.
				offset = (int)packedStream.Position;

				// Above 4, objectData minus 4 is the stream position of an Int32 size, which is
				// followed by that many bytes of object data.
				if (objectRecord[m].objectData > 4) {
					packedStream.Seek((long)(objectRecord[m].objectData - 4), SeekOrigin.Begin);
					packedStream.Read(intArray, 0, 4);
					Int64 size = BitConverter.ToInt32(intArray, 0);
					// The size is capped at the remaining bytes so the array and the read stay
					// within the block.
					size = BoundedLength(size, packedStream.Length - packedStream.Position);
					odata.oldBlock = new byte[size];
					packedStream.Read(odata.oldBlock, 0, (Int32)size);
					// Picture, field, hyperlink, equation and graph data get their own parsers.
					// Variable data is converted to text, and every other type is skipped.
					switch (objectRecord[m].objType)
					{
						case OBJTYPE_PICTURE:							
							ParseEVPictureObject(odata.oldBlock);
							break;
						case OBJTYPE_FIELD:
							ParseEVFieldObject(odata.oldBlock);
							break;
						case OBJTYPE_HYPERLINK:
							ParseEVHyperlinkObject(odata.oldBlock);							
							break;
						case OBJTYPE_VARIABLE:
							userObjText[m] = ConvertByteArrayToString(odata.oldBlock);
							break;
						case OBJTYPE_EQUATION5:
						case OBJTYPE_EQUATION:
							ParseEVEquationObject(odata.oldBlock);							
							break;
						case OBJTYPE_GRAPH5:
						case OBJTYPE_GRAPH:
							ParseEVGraphObject(odata.oldBlock);
							break;
						default:
							break;
					}
				}
				// Returns to the saved position so the next object record is read in sequence.
				packedStream.Seek(offset, SeekOrigin.Begin);
			}
		}

		/// <summary>
		/// Parses one picture object block: the 16-byte header, optional alt text, a 40-byte DIB
		/// header, then pixel data whose length comes from biSizeImage.
		/// </summary>
		private void ParseEVPictureObject(byte[] EVPictureBlock)
		{
			MemoryStream out1 = new MemoryStream(EVPictureBlock);

			byte[] b1;
			// FORMATtype decoding
			b1 = new byte[2];
			out1.Read(b1, 0, 2);

			// convert to representative decoding
			WPPictureRecord	pictRec;
			pictRec.formatType = BitConverter.ToInt16(b1, 0);

			//FORMATFLAGS decoding
			b1 = new byte[2];
			out1.Read(b1, 0, 2);
			pictRec.formatFlags = BitConverter.ToInt16(b1, 0);

			// IDEALWIDTH decoding
			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.idealWidth = BitConverter.ToInt32(b1, 0);

			// IDEALHEIGHT decoding
			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.idealHeight = BitConverter.ToInt32(b1, 0);

			// DATASIZE decoding
			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.dataSize = BitConverter.ToInt32(b1, 0);

			// offset starts at 12, the end of formatType, formatFlags, idealWidth and idealHeight.
			// The dataSize field at bytes 12 to 15 is not counted in it.
			int offset = (2 + 2 + 4 + 4);
			
			long AltTextLen = 0;

			// Read the Alt Text
			if ((pictRec.formatFlags & 1) > 0)
			{
				// With bit 0 of formatFlags set, dataSize is the alt text length. The text is read
				// from byte 16, and the DIB header starts at 12 + dataSize + 4, which is byte 36
				// for a dataSize of 20. Without the flag, the header is read from byte 12.
				AltTextLen = pictRec.dataSize;
				out1.Seek(16, SeekOrigin.Begin);

				int altTextRead = BoundedLength(AltTextLen, out1.Length - out1.Position);
				b1 = new byte[altTextRead];
				out1.Read(b1, 0, altTextRead);
				string altString = ConvertByteArrayToString(b1);

				// The offset is incremented by the size, plus 4 bytes.
				offset += (Int32)AltTextLen + 4;
			}

			out1.Seek(offset, SeekOrigin.Begin);

			// Read the DIB Header
			b1 = new byte[4];
			// The DIB header takes 40 bytes: three 4-byte fields, two 2-byte fields and six 4-byte
			// fields.
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biSize = BitConverter.ToUInt32(b1, 0); 

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biWidth = BitConverter.ToInt32(b1, 0);

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biHeight = BitConverter.ToInt32(b1, 0);

			b1 = new byte[2];
			out1.Read(b1, 0, 2);
			pictRec.pDIB.biPlanes = BitConverter.ToUInt16(b1, 0);

			b1 = new byte[2];
			out1.Read(b1, 0, 2);
			pictRec.pDIB.biBitCount = BitConverter.ToUInt16(b1, 0);

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biCompression = BitConverter.ToUInt32(b1, 0);

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biSizeImage = BitConverter.ToUInt32(b1, 0);

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biXPelsPerMeter = BitConverter.ToInt32(b1, 0);

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biYPelsPerMeter = BitConverter.ToInt32(b1, 0);
			
			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biClrUsed = BitConverter.ToUInt32(b1, 0);

			b1 = new byte[4];
			out1.Read(b1, 0, 4);
			pictRec.pDIB.biClrImportant = BitConverter.ToUInt32(b1, 0);

			// Three bytes after the header are read into b1 and dropped.
			out1.Read(b1, 0, 3);

			// Read the DIB Data
			int imageSize = BoundedLength((long)pictRec.pDIB.biSizeImage, out1.Length - out1.Position);
			// The pixel data length comes from biSizeImage, capped at the bytes left in the block.
			b1 = new byte[imageSize];
			out1.Read(b1, 0, imageSize);
		}

		/// <summary>
		/// Parses one equation object block. The first Int32 gives the text length, the text itself
		/// starts at byte 32, and a header sits at bytes 4 to 31. The packed preferences begin at
		/// filesize + 8. The text is walked by ParseEquationText, which reads template and style
		/// records from the same stream.
		/// </summary>
		private void ParseEVEquationObject(byte[] EqBlock)
		{
			// Create a filestream on this byte array
			MemoryStream msEq = new MemoryStream(EqBlock);
			byte[] b1;

			Int32 packedSize = 0;

			// get filesize variable
			b1 = new byte[4];
			msEq.Read(b1, 0, 4);
			// filesize sizes EVText and also locates packedOffset, which sits 4 + filesize bytes
			// into the block.
			Int32 filesize = BitConverter.ToInt32(b1, 0);

			// For filesize 100, packedOffset is read from bytes 104 to 107.
			Int32 offset = 4 + filesize;
			msEq.Seek(offset, SeekOrigin.Begin);

			msEq.Read(b1, 0, 4);
			Int32 packedOffset = BitConverter.ToInt32(b1, 0);
			Int32 startOfText = 32;
			msEq.Seek(startOfText, SeekOrigin.Begin);
			
			// EVText holds filesize bytes read from byte 32. ParseEquationText indexes it in step
			// with stream positions, so EVText[0] matches stream byte 32.
			byte[] EVText = new Byte[filesize];
			msEq.Read(EVText, 0, filesize);
			string textString = ConvertByteArrayToString(EVText);

			// Calculate packed equation size
			Int32 packedOfs = 244;
			// packedSize is still 0 here, so startOfData always equals 244, and packedSZ is
			// packedOffset minus 244.
			Int32 packedSZ = packedOffset - packedOfs;
			Int32 startOfData = packedOfs + packedSize / 2;


			// Now that we has the packed equation size, we will read in the packed equation
			msEq.Seek(4, SeekOrigin.Begin);

			// Rewinds to byte 4 to read the packed header. The text read above left the stream
			// past the text.
			b1 = new byte[4];
			msEq.Read(b1, 0, 4);
			EquationPackedHeaderRecord eqPackedheader;
			eqPackedheader.size = BitConverter.ToInt32(b1, 0);

			msEq.Read(b1, 0, 4);
			eqPackedheader.textLength = BitConverter.ToInt32(b1, 0);

			msEq.Read(b1, 0, 4);
			eqPackedheader.numPiles = BitConverter.ToInt32(b1, 0);

			msEq.Read(b1, 0, 4);
			eqPackedheader.numSlots = BitConverter.ToInt32(b1, 0);

			msEq.Read(b1, 0, 4);
			eqPackedheader.numTemplates = BitConverter.ToInt32(b1, 0);

			msEq.Read(b1, 0, 4);
			eqPackedheader.numStyles = BitConverter.ToInt32(b1, 0);

			msEq.Read(b1, 0, 2);
			// The 2-byte reads reuse the 4-byte buffer; ToInt16 uses only its first two bytes, so
			// the stale upper bytes have no effect.
			eqPackedheader.alignment = BitConverter.ToInt16(b1, 0);

			msEq.Read(b1, 0, 2);
			eqPackedheader.numVariables = BitConverter.ToInt16(b1, 0);

			Int32 equationTextOffset = 0;
			// Walks the top-level slot from text index 0 and stream position 32. Nested templates
			// and their piles are handled by recursion.
			ParseEquationText(msEq, EVText, equationTextOffset, startOfText);

			// We need to get the prefs packed data
			msEq.Seek(filesize + 4 + 4, SeekOrigin.Begin);

			EqPackedPrefRecord pref;
			// The preferences start after the text length field, the text and the packedOffset
			// field, at filesize + 8.
			pref.defaultSpacing       = new Int32[19];
			pref.defaultSize = new Int32[5];

			// First part is a list of Int32s
			for (int m=0;m<19;m++)
			{
				b1 = new byte[4];
				msEq.Read(b1, 0, 4);
				pref.defaultSpacing[m] = BitConverter.ToInt32(b1, 0);
			}

			// Next part is a list of Int32
			for (int m=0;m<5;m++)
			{
				b1 = new byte[4];
				msEq.Read(b1, 0, 4);
				pref.defaultSize[m] = BitConverter.ToInt32(b1, 0);
			}

			// Next is a list of 9 EqPackedStyleDataRecords
			pref.defaultStyleData = new EqPackedStyleDataRecord[9];
			// Nine style records of four Int32 values each, 144 bytes. Flags count as true only
			// when positive.
			for (int m=0;m<9;m++)
			{
				b1 = new Byte[4];
				msEq.Read(b1, 0, 4);
				pref.defaultStyleData[m].nameOffset = BitConverter.ToInt32(b1, 0);

				msEq.Read(b1, 0, 4);
				pref.defaultStyleData[m].charSet = BitConverter.ToInt32(b1, 0);

				msEq.Read(b1, 0, 4);
				pref.defaultStyleData[m].isBold = BitConverter.ToInt32(b1, 0)>0? true : false;

				msEq.Read(b1, 0, 4);
				pref.defaultStyleData[m].isItalic = BitConverter.ToInt32(b1, 0) > 0? true : false;
			}

			b1 = new byte[4];
			msEq.Read(b1, 0, 4);
			pref.defaultZoom = BitConverter.ToInt32(b1, 0);

			// 288 bytes of font names; each style record's nameOffset indexes into this converted
			// string.
			b1 = new byte[288];
			msEq.Read(b1, 0, 288);
			pref.fontName = ConvertByteArrayToString(b1);

			// Substring throws ArgumentOutOfRangeException if a nameOffset is negative or beyond
			// the string's length, which ends parsing of this object.
			string[] styleName = new string[9];
			for (int i=0;i<9;i++)
				styleName[i] = GetString(pref.fontName.Substring(pref.defaultStyleData[i].nameOffset));

		}


		// This method will read off the packed equation data
		private	Int32 ParseEquationText(MemoryStream msEq, byte[] EquationText, Int32 index, Int32 textOffset)
		{
			// Parses one slot up to and including its EQ_CODE_END_OF_SLOT byte. Text index and
			// stream position move by equal amounts in every case, and the method returns the
			// bytes consumed. For example, a slot holding "ab" and its end byte returns 3.
			Int32 pileOffset = textOffset;
			// The loop ends only on an end-of-slot byte. Running past the end of EquationText
			// throws IndexOutOfRangeException, which propagates to the caller.
			bool finished = false;
			byte[] b1;
			Int32 count = 0;

			while (finished == false)
			{
				// Take care of invisible/hidden text problem
				if (EquationText[index] == EQ_CODE_END_OF_SLOT		||
					EquationText[index] == EQ_CODE_TEMPLATE			||
					EquationText[index] == EQ_CODE_VARIABLE			||
					EquationText[index] == EQ_CODE_SHAPE		||
					EquationText[index] == EQ_CODE_STYLECHANGE		||
					EquationText[index] == EQ_CODE_CARRIAGE_RETURN)
				{
					// count tallies consecutive ordinary bytes and is reset whenever one of these
					// control codes is met.
					if (count > 0)
					{
						count = 0;
					}
				}

				switch (EquationText[index]) 
				{
					case EQ_CODE_TEMPLATE:

						// The code byte is followed by a 16-byte packed template record, read
						// starting one byte after the code.
						Int32 templateOffset = textOffset;
						textOffset++;
						index++;

						// Get Packed Template Record
						msEq.Seek(textOffset, SeekOrigin.Begin);
						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						EquationPackedTemplateRecord templateRec;
						templateRec.defaultSize = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						templateRec.numPiles = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						templateRec.templateType = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						templateRec.extraInfoSize = BitConverter.ToInt32(b1, 0);

						// The low 16 bits select the template kind and the high 16 bits its
						// option. For example, templateType 0x00020000 gives subType 0 (fence) and
						// option 2, which _gFenceSubType names "braces".
						Int32 subType = (Int32)(templateRec.templateType) & 0xffff;
						Int32 subTypeOptions = (Int32)(templateRec.templateType >> 16) & 0xffff;

						EqMapRecord[] templateNames;
						switch (subType)
						{
							case EQ_TEMPLATE_FENCE:
								templateNames = _gFenceSubType;
								break;
							case EQ_TEMPLATE_RADICAL:
								templateNames = _gRadicalSubType;
								break;
							case EQ_TEMPLATE_SUBSCRIPT:
								templateNames = _gSubscriptSubType;
								break;
							case EQ_TEMPLATE_SUMMATION:
								templateNames = _gSummationSubType;
								break;
							case EQ_TEMPLATE_INTEGRAL:
								templateNames = _gIntegralSubType;
								break;
							case EQ_TEMPLATE_LINES:
								templateNames = _gLineSubType;
								break;
							case EQ_TEMPLATE_ARROWS:
								templateNames = _gArrowSubType;
								break;
							case EQ_TEMPLATE_MATRIX:
								// Matrix data, 160 bytes, is read directly after the 16-byte
								// record; this kind has no option table.
								templateNames = null;

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								EquationMatrixTemplateRecord matrixRec;
								matrixRec.columnAlign = BitConverter.ToInt32(b1, 0);

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								matrixRec.rowAlign = BitConverter.ToInt32(b1, 0);

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								matrixRec.numColumns = BitConverter.ToInt32(b1, 0);

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								matrixRec.numRows = BitConverter.ToInt32(b1, 0);

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								matrixRec.equalColumnWidths = BitConverter.ToInt32(b1, 0) > 0? true : false;

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								matrixRec.equalRowHeights = BitConverter.ToInt32(b1, 0) > 0? true : false;

								b1 = new byte[4];
								msEq.Read(b1, 0, 4);
								matrixRec.lineColor = BitConverter.ToInt32(b1, 0);

								b1 = new byte[26];
								msEq.Read(b1, 0, 26);
								matrixRec.lineStyle = ConvertByteArrayToString(b1);

								b1 = new byte[2];
								msEq.Read(b1, 0, 2);

								matrixRec.linePosition = new Int32[26];
								for (int m=0;m<26;m++)
								{
									b1 = new byte[4];
									msEq.Read(b1, 0, 4);
									matrixRec.linePosition[m] = BitConverter.ToInt32(b1, 0);
								}
								break;
							default:
								// Kinds without a case, such as EQ_TEMPLATE_SETS or the set
								// operators, get no option name.
								templateNames = null;
								break;
						}

						// Steps both counters past the 16-byte record plus extraInfoSize bytes of
						// template-specific data, so the matrix fields read above are skipped by
						// this same count.
						textOffset += templateRec.extraInfoSize + 16;
						index += templateRec.extraInfoSize + 16;

						if (subType != EQ_TEMPLATE_MATRIX)
						{
							// A kind missing from _gTemplateName gives null here rather than an
							// exception.
							string template	= _LookupNameFromID(_gTemplateName, subType);
							string subTypeName  = templateNames != null ? _LookupNameFromID(templateNames, subTypeOptions) : null;
						}



						Int32 pileOfs = 0;
						// Piles are parsed in order, each starting where the previous one ended.
						// ParseEquationPile returns each pile's total size, which advances both
						// counters, and templates inside piles recurse back into this method.
						for (Int32 i=1;i<=templateRec.numPiles;i++)
						{
							pileOfs = ParseEquationPile(msEq, EquationText, index, textOffset, i);
							textOffset += pileOfs;
							index += pileOfs;
						}
						break;

					case EQ_CODE_VARIABLE:
						// After the code byte, a NUL-terminated name is read from a 256-byte
						// window. Both counters advance by the name length + 2, for example 4 for
						// a two-character name.
						textOffset++;

						msEq.Seek(textOffset, SeekOrigin.Begin);
						
						// Get the length
						b1 = new byte[256];
						msEq.Read(b1, 0, 256);
						string lfFaceName = GetString(ConvertByteArrayToString(b1));
						Int32 lfFaceLen = lfFaceName.Length + 1;

						textOffset += lfFaceLen;
						index += lfFaceLen;
						index++;
						break;

					case EQ_CODE_SHAPE:
						// A shape is the code byte plus one Int32, so both counters advance by 5.
						Int32 shapeStart = textOffset;
						textOffset++;

						msEq.Seek(textOffset, SeekOrigin.Begin);

						// Get the offset
						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						Int32 calcStyle = BitConverter.ToInt32(b1, 0);

						textOffset += 4;
						index++;
						index += textOffset - shapeStart - 1;
						break;

					case EQ_CODE_END_OF_SLOT:
						// Only textOffset moves here. The caller advances its own index from the
						// returned byte count.
						textOffset++;
						finished = true;
						break;

					case EQ_CODE_STYLECHANGE:
						// A style change is the code byte plus three Int32 values, so both
						// counters advance by 13.
						index++;
						textOffset++;
						
						msEq.Seek(textOffset, SeekOrigin.Begin);

						Int32 offset = 12;

						EquationPackedStyleRecord packedStyle;

						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						packedStyle.masterDataIndex = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						packedStyle.overrideDataIndex = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						msEq.Read(b1, 0, 4);
						packedStyle.size= BitConverter.ToInt32(b1, 0);

						index += offset;
						textOffset += offset;
						break;

					case EQ_CODE_CARRIAGE_RETURN:
						index++;
						textOffset++;
						break;

					default:
						// Any other byte is one character of ordinary text.
						count++;
						textOffset++;
						index++;
						break;
				} // End switch
			}
			 return textOffset - pileOffset;
		}


		/// <summary>
		/// Parses one pile: 4 bytes are stepped over in both counters, then one slot is parsed by
		/// ParseEquationText. Returns 4 plus the slot length, for example 7 for a slot holding "ab"
		/// and its end byte.
		/// </summary>
		private	Int32 ParseEquationPile(MemoryStream msEq, byte[] EquationText, Int32 index, Int32 textOffset, Int32 i)
		{
			Int32 pileOffset = textOffset;
			textOffset += 4;
			index += 4;

			textOffset += ParseEquationText(msEq, EquationText, index, textOffset);
			return textOffset - pileOffset;
		}

		/// <summary>
		/// Caps a requested read length at what the stream has left, treating a negative remainder
		/// as zero. BoundedLength(100, 40) is 40 and BoundedLength(100, -5) is 0. The result is
		/// cast to int for ReadBytes and array sizes.
		/// </summary>
		private static int BoundedLength(long length, long available)
		{
			if (available < 0)
				available = 0;
			return (int)Math.Min(length, available);
		}

		/// <summary>
		/// Linear scan that stops at the first entry with an empty name, so the map must end with
		/// its sentinel. It returns the first matching name, or null if none matches; for example,
		/// id 101 in _gTemplateName gives "product".
		/// </summary>
		private string _LookupNameFromID(EqMapRecord[] map, Int32 id)
		{
			for (int i = 0; !string.IsNullOrEmpty(map[i].name);i++)
			{
				if (map[i].id == id)
				{
					return map[i].name;
				}
			}
			return null;
		}

		/// <summary>
		/// Parses one graph object block: header strings, three Int32 values, two axis records and
		/// display values, then a table of 1060-byte equation records from byte 328. Each record's
		/// type-specific data is read 80 bytes in, and a picture record moves the start of the next
		/// record.
		/// </summary>
		private void ParseEVGraphObject(byte[] GraphBlock) {
			Int32 curEquation=0;
			// Equation records always start at 328, whatever the header reads consume (264 bytes
			// by the reads below).
			Int32 dataOffset=328;
			// create a new stream to parse through the in-memory buffer
			MemoryStream screenBuffer = new MemoryStream(GraphBlock);

			WPGraphPtrW[] graphPtrW = new WPGraphPtrW[1];

			byte[] b2 = new byte[8];
			byte[] b1 = new byte[4];

			// Decode center x coordinate
			screenBuffer.Read(b2, 0, 8);
			// The four header strings are 8 bytes each, 32 bytes in all.
			graphPtrW[0].centerX = GetString(ConvertByteArrayToString(b2));
				
			// decode center y coordinate
			screenBuffer.Read(b2, 0, 8);
			graphPtrW[0].centerY = GetString(ConvertByteArrayToString(b2));
				
			// Decode min x
			screenBuffer.Read(b2, 0, 8);
			graphPtrW[0].minX = GetString(ConvertByteArrayToString(b2));

			// Decode min y
			screenBuffer.Read(b2, 0, 8);
			graphPtrW[0].minY = GetString(ConvertByteArrayToString(b2));

			// Decode graphType
			screenBuffer.Read(b1, 0, 4);
			graphPtrW[0].graphType = BitConverter.ToInt32(b1, 0);
			// Each read fills b1 before the comment naming its field, so numEquations and flags
			// are taken from the buffer read just before them.
			screenBuffer.Read(b1, 0, 4);

			// decode num equations
			graphPtrW[0].numEquations = BitConverter.ToInt32(b1, 0);
			screenBuffer.Read(b1, 0, 4);

			// decode flags field
			graphPtrW[0].flags = BitConverter.ToInt32(b1, 0);

			// read the axis
			WPGraphAxisRecordW[] graphAxisW = new WPGraphAxisRecordW[2];
			// Two axis records of 104 bytes each.
			for (Int32 j=0;j< 2;j++) {
				// read the label
				screenBuffer.Read(b1, 0, 4);
				// Four bytes are skipped before the 9-byte label.
				byte[] label = new byte[9];
				screenBuffer.Read(label, 0, 9);
				graphAxisW[j].label = GetString(ConvertByteArrayToString(label));

				// read the padding
				byte[] pad = new byte[7];
				screenBuffer.Read(pad, 0, 7);
					
				// read the units per tick
				b2 = new byte[8];
				screenBuffer.Read(b2, 0, 8);
				// unitsPerTick is an 8-byte double.
				graphAxisW[j].unitsPerTick = BitConverter.ToDouble(b2, 0);

				// read the ticks per inch
				screenBuffer.Read(b1, 0, 4);
				graphAxisW[j].ticksPerInch = BitConverter.ToInt32(b1, 0);

				// read the ticks per label
				screenBuffer.Read(b1, 0, 4);
				graphAxisW[j].ticksPerLabel = BitConverter.ToInt32(b1, 0);

				// read the axis width
				screenBuffer.Read(b1, 0, 4);
				graphAxisW[j].axisWidth = BitConverter.ToInt32(b1, 0);

				// read the axis color
				screenBuffer.Read(b1, 0, 4);
				graphAxisW[j].axisColor = BitConverter.ToInt32(b1, 0);

				// read the font information for this axis
				byte[] wstr1 = new byte[4];
				screenBuffer.Read(wstr1, 0, 2);
				graphAxisW[j].fontInfo.dataMask = BitConverter.ToUInt16(wstr1, 0);

				byte[] bstr1 = new byte[33];
				screenBuffer.Read(bstr1, 0, 33);
				graphAxisW[j].fontInfo.fontName = GetString(ConvertByteArrayToString(bstr1));
					
				// ReadByte returns -1 at the end of the stream, and Convert.ToByte(-1) throws
				// OverflowException, so a block that ends inside a font record stops the parse.
				byte byte1 = Convert.ToByte(screenBuffer.ReadByte());
				graphAxisW[j].fontInfo.pitchAndFamily = byte1;

				byte byte2 = Convert.ToByte(screenBuffer.ReadByte());
				graphAxisW[j].fontInfo.charSet = byte2;
					
				byte byte3 = Convert.ToByte(screenBuffer.ReadByte());
				graphAxisW[j].fontInfo.outPrecision = byte3;

				byte[] dword1 = new byte[4];
				screenBuffer.Read(dword1, 0, 4);
				graphAxisW[j].fontInfo.textFace = BitConverter.ToUInt32(dword1, 0);

				byte[] word1 = new byte[2];
				// Two padding bytes sit between textFace and textMask in the font layout.
				screenBuffer.Read(word1, 0, 2);						

				// read the next required Int32 from the FONTINFO structure
				screenBuffer.Read(dword1, 0, 4);
				graphAxisW[j].fontInfo.textMask = BitConverter.ToUInt32(dword1, 0);
					
				screenBuffer.Read(wstr1, 0, 2);
				graphAxisW[j].fontInfo.pointSize = BitConverter.ToUInt16(wstr1, 0);
					
				screenBuffer.Read(dword1, 0, 4);
				graphAxisW[j].fontInfo.textColor = BitConverter.ToUInt32(dword1, 0);
					
				// Two padding bytes end the font block before the two tick-mark flags.
				screenBuffer.Read(word1, 0, 2);
					
				// read our showtickmarks field
				screenBuffer.Read(word1, 0, 2);
				graphAxisW[j].showTickMarks = BitConverter.ToUInt16(word1, 0) > 0 ? true : false;
					
				// read our labelTickMarks field
				screenBuffer.Read(word1, 0, 2);
				graphAxisW[j].labelTickMarks = BitConverter.ToUInt16(word1, 0) > 0? true: false;
			}

			// read the Displaystyle
			screenBuffer.Read(b1, 0, 4);
			// The three display values are assigned in the reverse of their declared order: color,
			// then pattern, then style.
			graphPtrW[0].display.backgroundColor = BitConverter.ToInt32(b1, 0);
			screenBuffer.Read(b1, 0, 4);
			graphPtrW[0].display.backgroundPattern = BitConverter.ToInt32(b1, 0);
			screenBuffer.Read(b1, 0, 4);
			graphPtrW[0].display.backgroundStyle = BitConverter.ToInt32(b1, 0);
			
			// Jumps to the fixed start of the equation table.
			screenBuffer.Seek(dataOffset, SeekOrigin.Begin);
			long startOffset = dataOffset;

			if (graphPtrW[0].numEquations > GraphBlock.Length / 1060 + 1)
				throw new InvalidDataException("Equation count exceeds the graph data size.");
			// The check above limits numEquations to one more than the number of whole 1060-byte
			// records. For example, a 3000-byte block allows 3000 / 1060 + 1 = 3.
			WPGraphEquationRecordW[] graphEqRec = new WPGraphEquationRecordW[graphPtrW[0].numEquations];
			
			for (Int32 k=0;k<graphPtrW[0].numEquations;k++)
			{
				// Each record is read from startOffset, which the previous pass set, and never
				// from wherever the last read stopped.
				screenBuffer.Seek(startOffset, SeekOrigin.Begin);
				curEquation = (Int32)screenBuffer.Position;		

				// Get the minDomain
				b2 = new byte[16];
				screenBuffer.Read(b2, 0, 16);
				graphEqRec[k].minDomain = GetString(ConvertByteArrayToString(b2));

				screenBuffer.Read(b2, 0, 16);
				graphEqRec[k].maxDomain = GetString(ConvertByteArrayToString(b2));

				screenBuffer.Read(b2, 0, 16);
				graphEqRec[k].condition = GetString(ConvertByteArrayToString(b2));

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].equationType = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].relation = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].pattern = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].color = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].shade = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].continuous = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 4);
				graphEqRec[k].drawingSpeed = BitConverter.ToInt32(b1, 0);

				screenBuffer.Read(b1, 0, 2);
				graphEqRec[k].drawEquation = BitConverter.ToUInt16(b1, 0);

				screenBuffer.Read(b1, 0, 2);
				graphEqRec[k].drawArrows = BitConverter.ToUInt16(b1, 0);

				// Advances to the next record before the type data is read; the picture case
				// replaces this with its own value.
				startOffset += 1060;

				int type2 = graphEqRec[k].equationType;
				switch(type2) 
				{
					// Picture data lies outside the record. A DIB header is read at record start +
					// 1060, and the next record begins pictureSize bytes after that. For example,
					// a record at 328 with pictureSize 5000 puts the next record at 6388.
					case GRAPH_EQ_PICTURE:
						// Skip the index
						screenBuffer.Read(b1, 0, 4);
						// The first Int32 is read and dropped, and the second becomes pictureSize.
						screenBuffer.Read(b1, 0, 4);

						// Get the picture size
						graphEqRec[k].info.picture.pictureSize = BitConverter.ToUInt32(b1, 0);

						// Get the picture name
						b1 = new byte[31];
						screenBuffer.Read(b1, 0, 31);
						graphEqRec[k].info.picture.pictureName = GetString(ConvertByteArrayToString(b1));

						// Get the xoffset
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.picture.xOffset = GetString(ConvertByteArrayToString(b2));

						// Get the yoffset
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.picture.yOffset = GetString(ConvertByteArrayToString(b2));

						// Get the width 
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.picture.width = GetString(ConvertByteArrayToString(b2));

						// Get the height 
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.picture.height = GetString(ConvertByteArrayToString(b2));

						screenBuffer.Seek(curEquation, SeekOrigin.Begin);
						// Moves to the byte just past this 1060-byte record, where the DIB header
						// begins.
						screenBuffer.Seek(1060, SeekOrigin.Current);
						curEquation = (Int32)screenBuffer.Position;

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biSize = BitConverter.ToUInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biWidth = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biHeight = BitConverter.ToInt32(b1, 0);

						b1 = new byte[2];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(b1, 0);

						b1 = new byte[2];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biCompression = BitConverter.ToUInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Seek(curEquation, SeekOrigin.Begin);

						// Skips the picture data counted from the DIB header start; startOffset
						// picks up the new position.
						screenBuffer.Seek(graphEqRec[k].info.picture.pictureSize, SeekOrigin.Current);
						startOffset = screenBuffer.Position;
						break;

					case GRAPH_EQ_FUNCX:
					case GRAPH_EQ_FUNCY:
					case GRAPH_EQ_FUNCR:
						// FUNCX, FUNCY and FUNCR store one 51-byte expression string.
						b1 = new byte[51];
						screenBuffer.Read(b1, 0, 51);
						graphEqRec[k].info.function.f = GetString(ConvertByteArrayToString(b1));
						break;

					case GRAPH_EQ_PARABOLA:
						// Get the type
						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.parabola.type = BitConverter.ToInt32(b1, 0);

						// Get the a
						b2 = new byte[32];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.parabola.a = GetString(ConvertByteArrayToString(b2));

						// Get the h
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.parabola.h = GetString(ConvertByteArrayToString(b2));

						// Get the k
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.parabola.k = GetString(ConvertByteArrayToString(b2));
						break;

					case GRAPH_EQ_CIRCLE:
						// Get the type
						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.circle.type = BitConverter.ToInt32(b1, 0);

						// Get the r
						b2 = new byte[16];
						screenBuffer.Read(b2, 0 ,16);
						graphEqRec[k].info.circle.r = GetString(ConvertByteArrayToString(b2));

						// Get the h
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.circle.h = GetString(ConvertByteArrayToString(b2));

						// Get the k
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.circle.k = GetString(ConvertByteArrayToString(b2));
						break;

					case GRAPH_EQ_ELLIPSE:
						// Get the type
						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ellipse.type = BitConverter.ToInt32(b1, 0);

						// Get the a
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.ellipse.a = GetString(ConvertByteArrayToString(b2));

						// Get the b
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.ellipse.b = GetString(ConvertByteArrayToString(b2));

						// Get the h
						screenBuffer.Read(b2, 0 ,16);
						graphEqRec[k].info.ellipse.h = GetString(ConvertByteArrayToString(b2));

						// Get the k
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.ellipse.k = GetString(ConvertByteArrayToString(b2));
						break;

					case GRAPH_EQ_HYPERBOLA:
						// Get the type
						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.hyperbola.type = BitConverter.ToInt32(b1, 0);

						// Get the a
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.hyperbola.a = GetString(ConvertByteArrayToString(b2));

						// Get the b
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.hyperbola.b = GetString(ConvertByteArrayToString(b2));

						// Get the h
						screenBuffer.Read(b2, 0 ,16);
						graphEqRec[k].info.hyperbola.h = GetString(ConvertByteArrayToString(b2));

						// Get the k
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.hyperbola.k = GetString(ConvertByteArrayToString(b2));
						break;

					case GRAPH_EQ_POINT:
					case GRAPH_EQ_LINEPOINT:
						// Get the x
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.point.x = GetString(ConvertByteArrayToString(b2));

						// Get the y
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.point.y = GetString(ConvertByteArrayToString(b2));

						// Get the labeltext
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.point.labelText = GetString(ConvertByteArrayToString(b2));

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.point.pointStyle = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.point.labelStyle = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.point.labelPosition = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.point.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);

						b1 = new byte[33];
						screenBuffer.Read(b1, 0, 33);
						graphEqRec[k].info.point.fontInfo.fontName = GetString(ConvertByteArrayToString(b1));
						
						byte b4 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.point.fontInfo.pitchAndFamily = b4;

						byte b5 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.point.fontInfo.charSet = b5;
					
						byte b6 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.point.fontInfo.outPrecision = b6;

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.point.fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

						b2 = new byte[2];
						screenBuffer.Read(b2, 0, 2);	
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.point.fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b2, 0, 2);
						graphEqRec[k].info.point.fontInfo.pointSize = BitConverter.ToUInt16(b2, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.point.fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b2, 0, 2);

						break;

					case GRAPH_EQ_SEGMENT:
					case GRAPH_EQ_LINESEGMENT:
						// Two points, each read with the point layout.
						graphEqRec[k].info.segment.point = new WPGraphEqPointRecordW[2];
						for (int m=0;m<2;m++)
						{
							// Get the x
							b2 = new byte[16];
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.segment.point[m].x = GetString(ConvertByteArrayToString(b2));

							// Get the y
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.segment.point[m].y = GetString(ConvertByteArrayToString(b2));

							// Get the labeltext
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.segment.point[m].labelText = GetString(ConvertByteArrayToString(b2));

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].pointStyle = BitConverter.ToInt32(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].labelStyle = BitConverter.ToInt32(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].labelPosition = BitConverter.ToInt32(b1, 0);

							screenBuffer.Read(b1, 0, 2);
							graphEqRec[k].info.segment.point[m].fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);

							b1 = new byte[33];
							screenBuffer.Read(b1, 0, 33);
							graphEqRec[k].info.segment.point[m].fontInfo.fontName = GetString(ConvertByteArrayToString(b1));

							byte b9 = Convert.ToByte(screenBuffer.ReadByte());
							graphEqRec[k].info.segment.point[m].fontInfo.pitchAndFamily = b9;

							byte b10 = Convert.ToByte(screenBuffer.ReadByte());
							graphEqRec[k].info.segment.point[m].fontInfo.charSet = b10;
					
							byte b11 = Convert.ToByte(screenBuffer.ReadByte());
							graphEqRec[k].info.segment.point[m].fontInfo.outPrecision = b11;

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

							screenBuffer.Read(b2, 0, 2);	
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.segment.point[m].fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

							screenBuffer.Read(b2, 0, 2);
						}
						break;

					case GRAPH_EQ_POLYNOMIAL:
						// Get the type
						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.polynomial.type = BitConverter.ToInt32(b1, 0);

						// Get the scalefactor
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.polynomial.scaleFactor = GetString(ConvertByteArrayToString(b2));

						// Get the verticalShift
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.polynomial.verticalShift = GetString(ConvertByteArrayToString(b2));

						// Get the slopeAtZero
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.polynomial.slopeAtZero = GetString(ConvertByteArrayToString(b2));

						graphEqRec[k].info.polynomial.point = new WPGraphEqPointRecordW[2];
						for (int m=0;m<2;m++)
						{
							// Get the x
							b2 = new byte[16];
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.polynomial.point[m].x = GetString(ConvertByteArrayToString(b2));

							// Get the y
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.polynomial.point[m].y = GetString(ConvertByteArrayToString(b2));

							// Get the labeltext
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.polynomial.point[m].labelText = GetString(ConvertByteArrayToString(b2));

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].pointStyle = BitConverter.ToInt32(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].labelStyle = BitConverter.ToInt32(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].labelPosition = BitConverter.ToInt32(b1, 0);

							b1 = new byte[2];
							screenBuffer.Read(b1, 0, 2);
							graphEqRec[k].info.text.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);


							b1 = new byte[33];
							screenBuffer.Read(b1, 0, 33);
							graphEqRec[k].info.polynomial.point[m].fontInfo.fontName = GetString(ConvertByteArrayToString(b1));

							byte b12 = Convert.ToByte(screenBuffer.ReadByte());
							graphEqRec[k].info.polynomial.point[m].fontInfo.pitchAndFamily = b12;

							byte b13 = Convert.ToByte(screenBuffer.ReadByte());
							graphEqRec[k].info.polynomial.point[m].fontInfo.charSet = b13;
					
							byte b14 = Convert.ToByte(screenBuffer.ReadByte());
							graphEqRec[k].info.polynomial.point[m].fontInfo.outPrecision = b14;

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

							screenBuffer.Read(b2, 0, 2);	
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.polynomial.point[m].fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

							screenBuffer.Read(b2, 0, 2);
						}
						break;

					case GRAPH_EQ_PARAMETRIC:
						// Two 51-byte expression strings.
						b1 = new byte[51];
						screenBuffer.Read(b1, 0, 51);
						graphEqRec[k].info.parametric.f = GetString(ConvertByteArrayToString(b1));

						b1 = new byte[51];
						screenBuffer.Read(b1, 0, 51);
						graphEqRec[k].info.parametric.g = GetString(ConvertByteArrayToString(b1));
						break;

					case GRAPH_EQ_NORMALCURVE:
						// Get the mean
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.normal.mean = GetString(ConvertByteArrayToString(b2));

						// Get the standardDeviation
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.normal.standardDeviation = GetString(ConvertByteArrayToString(b2));

						// Get the shadeMin
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.normal.shadeMin = GetString(ConvertByteArrayToString(b2));

						// Get the shadeMax
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.normal.shadeMax = GetString(ConvertByteArrayToString(b2));

						// Get the scale
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.normal.scale = GetString(ConvertByteArrayToString(b2));

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.normal.shade = BitConverter.ToInt32(b1, 0) > 0? true : false;
						break;

					case GRAPH_EQ_SHAPE:
						// Get the shapeName
						b1 = new byte[31];
						screenBuffer.Read(b1, 0, 31);
						graphEqRec[k].info.shape.shapeName = GetString(ConvertByteArrayToString(b1));

						// Get the xoffset
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.shape.xOffset = GetString(ConvertByteArrayToString(b2));

						// Get the yoffset
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.shape.yOffset = GetString(ConvertByteArrayToString(b2));

						// Get the width
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.shape.width = GetString(ConvertByteArrayToString(b2));

						// Get the height
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.shape.height = GetString(ConvertByteArrayToString(b2));
						break;

					case GRAPH_EQ_TEXT:
						// Two bytes are skipped before the 31-byte text, then a font block and
						// three 16-byte strings.
						b1 = new byte[2];
						screenBuffer.Read(b1, 0, 2);

						b1 = new byte[31];
						screenBuffer.Read(b1, 0, 31);
						graphEqRec[k].info.text.text = GetString(ConvertByteArrayToString(b1));					

						b1 = new byte[2];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.text.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);

						b1 = new byte[33];
						screenBuffer.Read(b1, 0, 33);
						graphEqRec[k].info.text.fontInfo.fontName = GetString(ConvertByteArrayToString(b1));

						b1 = new byte[4];
						byte b15 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.text.fontInfo.pitchAndFamily = b15;
						byte b16 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.text.fontInfo.charSet = b16;					
						byte b17 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.text.fontInfo.outPrecision = b17;

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.text.fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

						b2 = new byte[2];
						screenBuffer.Read(b2, 0, 2);						
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.text.fontInfo.textMask = BitConverter.ToUInt32(b1, 0);
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.text.fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.text.fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b2, 0, 2);

						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.text.centerX = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.text.centerY = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.text.rotation = GetString(ConvertByteArrayToString(b2));
						break;			
					
					case GRAPH_EQ_PIECHART:
						// Seven 16-byte strings, a direction Int32, a font block, then twelve
						// 64-byte slices.
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.xOffset = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.yOffset = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.width = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.height = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.startAngle = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.pieHeight = GetString(ConvertByteArrayToString(b2));
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.piechart.gap = GetString(ConvertByteArrayToString(b2));

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.piechart.direction = BitConverter.ToInt32(b1, 0);

						b1 = new byte[2];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.piechart.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);

						b1 = new byte[33];
						screenBuffer.Read(b1, 0, 33);
						graphEqRec[k].info.piechart.fontInfo.fontName = GetString(ConvertByteArrayToString(b1));

						byte b18 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.piechart.fontInfo.pitchAndFamily = b18;

						byte b19 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.piechart.fontInfo.charSet = b19;
					
						byte b20 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.piechart.fontInfo.outPrecision = b20;

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.piechart.fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

						b2 = new byte[2];
						screenBuffer.Read(b2, 0, 2);	
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.piechart.fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.piechart.fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.piechart.fontInfo.textColor = BitConverter.ToUInt32(b1, 0);
						screenBuffer.Read(b2, 0, 2);

						graphEqRec[k].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
						for (int m=0;m<12;m++)
						{
							b2 = new byte[16];
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.piechart.slice[m].degree = GetString(ConvertByteArrayToString(b2));
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.piechart.slice[m].label = GetString(ConvertByteArrayToString(b2));
							screenBuffer.Read(b2, 0, 16);
							graphEqRec[k].info.piechart.slice[m].explodeDistance = GetString(ConvertByteArrayToString(b2));

							b1 = new byte[4];
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.piechart.slice[m].linePattern = BitConverter.ToInt32(b1, 0);
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.piechart.slice[m].lineColor = BitConverter.ToInt32(b1, 0);
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.piechart.slice[m].faceShade = BitConverter.ToInt32(b1, 0);
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.piechart.slice[m].faceColor = BitConverter.ToUInt32(b1, 0);							
						}
						break;

					case GRAPH_EQ_COMPOUND:
						// Fifty Int32 flags, 200 bytes, each true only when positive.
						graphEqRec[k].info.compound.includeEquation = new bool[50];
						b1 = new byte[4];
						for (int m=0;m<50;m++)
						{
							screenBuffer.Read(b1, 0, 4);
							graphEqRec[k].info.compound.includeEquation[m] = BitConverter.ToInt32(b1, 0) > 0? true : false;
						}
						break;
						
					case GRAPH_EQ_POINTTHETA:
						// Get the r
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.pointTheta.r = GetString(ConvertByteArrayToString(b2));

						// Get the theta
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.pointTheta.theta = GetString(ConvertByteArrayToString(b2));

						// Get the labeltext
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.pointTheta.labelText = GetString(ConvertByteArrayToString(b2));

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.pointStyle = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.labelStyle = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.labelPosition = BitConverter.ToInt32(b1, 0);

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.pointTheta.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);


						b1 = new byte[33];
						screenBuffer.Read(b1, 0, 33);
						graphEqRec[k].info.pointTheta.fontInfo.fontName = GetString(ConvertByteArrayToString(b1));
						
						byte b21 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.pointTheta.fontInfo.pitchAndFamily = b21;

						byte b22 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.pointTheta.fontInfo.charSet = b22;
					
						byte b23 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.pointTheta.fontInfo.outPrecision = b23;

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

						b2 = new byte[2];
						screenBuffer.Read(b2, 0, 2);	
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.pointTheta.fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b1, 0, 2);
						break;

					case GRAPH_EQ_RAY:
						// A type Int32, then one end point with the point layout.
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.type = BitConverter.ToInt32(b1, 0);
						// Get the x
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.ray.endPoint.x = GetString(ConvertByteArrayToString(b2));

						// Get the y
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.ray.endPoint.y = GetString(ConvertByteArrayToString(b2));

						// Get the labeltext
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.ray.endPoint.labelText = GetString(ConvertByteArrayToString(b2));

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.pointStyle = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.labelStyle = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.labelPosition = BitConverter.ToInt32(b1, 0);

						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.ray.endPoint.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);


						b1 = new byte[33];
						screenBuffer.Read(b1, 0, 33);
						graphEqRec[k].info.ray.endPoint.fontInfo.fontName = GetString(ConvertByteArrayToString(b1));
						
						byte b24 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.ray.endPoint.fontInfo.pitchAndFamily = b24;

						byte b25 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.ray.endPoint.fontInfo.charSet = b25;
					
						byte b26 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.ray.endPoint.fontInfo.outPrecision = b26;

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

						b2 = new byte[2];
						screenBuffer.Read(b2, 0, 2);	
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.ray.endPoint.fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b1, 0, 2);
						break;

					case GRAPH_EQ_LINE:
						// A line record has no type-specific data; the next record still starts
						// 1060 bytes on.
						break;

					case GRAPH_EQ_BOXWHISKER:
						// Get the lowerExtreme
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.boxWhisker.lowerExtreme = GetString(ConvertByteArrayToString(b2));

						// Get the lowerquartile
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.boxWhisker.lowerQuartile = GetString(ConvertByteArrayToString(b2));

						// Get the median
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.boxWhisker.median = GetString(ConvertByteArrayToString(b2));

						// Get the uppper quart
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.boxWhisker.upperQuartile = GetString(ConvertByteArrayToString(b2));

						// Get the upper extreme
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.boxWhisker.upperExtreme = GetString(ConvertByteArrayToString(b2));

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.boxWhisker.pointStyle = BitConverter.ToInt32(b1, 0);
						break;

					case GRAPH_EQ_VECTOR:
						//Get the startValue
						b2 = new byte[16];
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.vector.startValue = GetString(ConvertByteArrayToString(b2));

						// Get the endValue
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.vector.endValue = GetString(ConvertByteArrayToString(b2));

						// Get the labelText
						screenBuffer.Read(b2, 0, 16);
						graphEqRec[k].info.vector.labelText = GetString(ConvertByteArrayToString(b2));

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 2);
						graphEqRec[k].info.vector.fontInfo.dataMask = BitConverter.ToUInt16(b1, 0);


						b1 = new byte[33];
						screenBuffer.Read(b1, 0, 33);
						graphEqRec[k].info.vector.fontInfo.fontName = GetString(ConvertByteArrayToString(b1));

						byte b27 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.vector.fontInfo.pitchAndFamily = b27;

						byte b28 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.vector.fontInfo.charSet = b28;
					
						byte b29 = Convert.ToByte(screenBuffer.ReadByte());
						graphEqRec[k].info.vector.fontInfo.outPrecision = b29;

						b1 = new byte[4];
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.vector.fontInfo.textFace = BitConverter.ToUInt32(b1, 0);

						b2 = new byte[2];
						screenBuffer.Read(b2, 0, 2);	
						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.vector.fontInfo.textMask = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.vector.fontInfo.pointSize = BitConverter.ToUInt16(b1, 0);

						screenBuffer.Read(b1, 0, 4);
						graphEqRec[k].info.vector.fontInfo.textColor = BitConverter.ToUInt32(b1, 0);

						screenBuffer.Read(b2, 0, 2);
						break;

				} 
			}
		}

		/// <summary>
		/// Parses one hyperlink object block with the 404-byte layout: two fixed-width text fields,
		/// 2 alignment bytes, then five 4-byte values.
		/// </summary>
		private void ParseEVHyperlinkObject(byte[] HyperlinkBlock) {
			MemoryStream ms = new MemoryStream(HyperlinkBlock);

			// Get the displayText
			byte[] str = new byte[81];
			// The display text takes a fixed 81 bytes and the URL a fixed 301.
			ms.Read(str, 0, 81);
			WPHyperLinkRecord hyperLink;
			hyperLink.displayText = GetString(ConvertByteArrayToString(str));

			// Get the Url
			str = new byte[301];
			ms.Read(str, 0, 301);
			hyperLink.urlText = GetString(ConvertByteArrayToString(str));

			// For Alignment
			str = new byte[2];
			ms.Read(str, 0, 2);

			// Get the displayColor word
			str = new byte[4];
			ms.Read(str, 0, 4);
			hyperLink.displaycolor= BitConverter.ToUInt32(str, 0);

			// Get the add styles
			ms.Read(str, 0, 4);
			hyperLink.addStyles = BitConverter.ToUInt32(str, 0);

			// Get the delete styles
			ms.Read(str, 0, 4);
			hyperLink.deleteStyles = BitConverter.ToUInt32(str, 0);

			// Get the new window
			ms.Read(str, 0, 4);
			hyperLink.newWindow = BitConverter.ToInt32(str, 0);

			// Get the reserved
			ms.Read(str, 0, 4);
			hyperLink.reserved = BitConverter.ToUInt32(str, 0);
		}

		/// <summary>
		/// Parses one field object block: two Int16 values, a 41-byte name and one trailing padding
		/// byte.
		/// </summary>
		private void ParseEVFieldObject(byte[] EVFieldBlock) {
			MemoryStream ms = new MemoryStream(EVFieldBlock);

			// get data size - not required for visualizer
			byte[] data = new byte[2];
			ms.Read(data, 0, 2);

			WPFieldRecord fieldRecord;
			// The first Int16 of the block is stored as fieldID.
			fieldRecord.fieldID = BitConverter.ToInt16(data, 0);

			// Get the justification
			ms.Read(data, 0, 2);
			fieldRecord.justification = BitConverter.ToInt16(data, 0);

			// Get the fieldName
			byte[] wstr = new byte[41];
			ms.Read(wstr, 0, 41);
			fieldRecord.fieldName = GetString(ConvertByteArrayToString(wstr));

			// Get the padding
			ms.Read(data, 0, 1);
		}
	}
}
