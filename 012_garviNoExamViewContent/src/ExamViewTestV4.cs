/*
 * Declares part of a partial class derived from ExamViewContentContainer. It holds private integer
 * constants that number question kinds, embedded object kinds and the options of an equation
 * layout model, seventeen EqMapRecord arrays, and private fields for test-wide settings, one
 * question record, one narrative and one matching group. No method appears here, so no shown code
 * reads or writes these members. Being private, they are visible to every partial part of the
 * class and to nothing outside it. Fields without initializers start at their type defaults:
 * false, zero or null.
 */
using garviNo.Utility; 

namespace garviNo.ExamViewContent {
    public partial class ExamViewTestV4:ExamViewContentContainer {


        #region Constants and readonly Variables
        /// <summary>
        /// Question kind codes run from 0 to 13 with no gaps and no repeats, so each value names
        /// exactly one kind and a table indexed by kind needs 14 slots.
        /// </summary>
        const int TF_TYPE = 0;          /* True/False */

        const int MTF_TYPE = 1;         /* Multiple Avenue True/False */

        const int MC_TYPE = 2;          /* Multiple Choice */

        const int MR_TYPE = 3;          /* Multiple response */

        const int BI_TYPE = 4;          /* Bimodal Question */

        const int YN_TYPE = 5;          /* Yes or No */

        const int NR_TYPE = 6;          /* Numeric Response */

        const int CO_TYPE = 7;          /* Completion Fill-in-the-blank */

        const int MA_TYPE = 8;          /* Matching */

        const int SA_TYPE = 9;          /* Essay */

        const int PR_TYPE = 10;         /* Problem */

        const int ES_TYPE = 11;         /* Equation Shell*/

        const int CA_TYPE = 12;         /* Custom/Multimedia Answer */

        const int OT_TYPE = 13;         /* Other Remediation Options (Projects ONLY!) */

        /// <summary>
        /// Object kind codes run from 0 to 9. OBJTYPE_MAX is 10, one past the last code and equal
        /// to their count, so a table of length OBJTYPE_MAX has one slot for each kind, indexed 0
        /// through 9.
        /// </summary>
        const int OBJTYPE_USER = 0;

        const int OBJTYPE_PICTURE = 1;

        const int OBJTYPE_FIELD = 2;

        const int OBJTYPE_EQUATION = 3;

        const int OBJTYPE_HYPERLINK = 4;

        const int OBJTYPE_GRAPH = 5;

        const int OBJTYPE_VARIABLE = 6;

        const int OBJTYPE_LABEL = 7;

        const int OBJTYPE_EQUATION5 = 8;

        const int OBJTYPE_GRAPH5 = 9;

        const int OBJTYPE_MAX = 10;  /* label object is for dsp file only*/

        /// <summary>
        /// Base template codes run from 0 to 8. The set variants from 101 to 104 sit well above
        /// that range, so none of them can equal a base code.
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
        /// Fence subtypes form one unbroken range from 0 to 30, giving 31 values. The range
        /// restarts at zero, so these values overlap the template codes and are read only against
        /// the fence list.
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
        /// Fraction forms (0 to 4) and radical forms (5 to 8) share one numbering, so each value
        /// from 0 through 8 names exactly one of them. These values still overlap other groups: 1
        /// is both EQ_FRACTION_SUB_STACKED and EQ_TEMPLATE_RADICAL, so the surrounding context
        /// decides which meaning applies.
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
        /// Summation limit placements restart at zero and run from 0 to 4.
        /// </summary>
        const int EQ_SUMMATION_NO_LIMITS = 0;

        const int EQ_SUMMATION_UNDER_LIMIT = 1;

        const int EQ_SUMMATION_UNDER_OVER_LIMIT = 2;

        const int EQ_SUMMATION_SUB_LIMIT = 3;

        const int EQ_SUMMATION_SUB_SUPER_LIMIT = 4;

        /// <summary>
        /// After the five single-integral forms (0 to 4), each further kind takes a block of three
        /// in the order NONE, UNDER, SUB, starting at 5, 8, 11, 14 and 17. For example,
        /// EQ_INTEGRAL_AREA_SUB is 14 + 2 = 16.
        /// </summary>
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
        /// Bar placements run from 0 to 3: over single, over double, under single, under double.
        /// </summary>
        const int EQ_OVERBAR_SINGLE = 0;

        const int EQ_OVERBAR_DOUBLE = 1;

        const int EQ_UNDERBAR_SINGLE = 2;

        const int EQ_UNDERBAR_DOUBLE = 3;

        /// <summary>
        /// Under arrows (0 to 2) and over arrows (3 to 5) list the same three directions in the
        /// same order, so each over code is its under counterpart plus 3. For example,
        /// EQ_ARROW_OVER_BOTH is 2 + 3 = 5. The two small arrows follow at 6 and 7.
        /// </summary>
        const int EQ_ARROW_UNDER_RIGHT = 0;

        const int EQ_ARROW_UNDER_LEFT = 1;

        const int EQ_ARROW_UNDER_BOTH = 2;

        const int EQ_ARROW_OVER_RIGHT = 3;

        const int EQ_ARROW_OVER_LEFT = 4;

        const int EQ_ARROW_OVER_BOTH = 5;

        const int EQ_SMALL_ARROW_RIGHT = 6;

        const int EQ_SMALL_ARROW_BOTH = 7;

        /// <summary>
        /// Spacing parameters form 19 contiguous values from 0 to 18, so a table of spacing
        /// settings indexed by these codes needs 19 entries.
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

        /// <summary>
        /// Command codes start at 1, not 0, so none of them equals the default value of an int.
        /// </summary>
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

        /// <summary>
        /// Spacing classes run from 0 to 9. The range restarts at zero, so these values are
        /// separate from the spacing parameters above even where the numbers coincide.
        /// </summary>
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

        /// <summary>
        /// Script positions come in groups of three (right, left, then over/under), followed by six
        /// large forms at 9 to 14. Within each group of three the combined form comes last, as in
        /// EQ_SUPER_SUB_RIGHT = 2.
        /// </summary>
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
        /// Codes 0 to 11 are contiguous. The sequence then jumps to 13, and from 13 to 32, where
        /// the named codes continue up to 55.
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
        /// Horizontal alignments (0 to 4) and vertical alignments (5 to 7) share one numbering, so
        /// each value from 0 through 7 names exactly one alignment.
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
        /// Matrix border line kinds run from 0 to 4, with 0 meaning no line.
        /// </summary>
        const int EQ_MATRIX_LINE_NONE = 0;

        const int EQ_MATRIX_LINE_SINGLE = 1;

        const int EQ_MATRIX_LINE_DOUBLE = 2;

        const int EQ_MATRIX_LINE_DASHED = 3;

        const int EQ_MATRIX_LINE_DOTTED = 4;

        /// <summary>
        /// Style codes are all negative, from -1 to -11, so none of them equals zero or any
        /// non-negative value.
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
        /// Size codes run from 0 down to -5. EQ_SIZE_DEFAULT is the only one that is not negative.
        /// </summary>
        const int EQ_SIZE_DEFAULT = 0;

        const int EQ_SIZE_FULL = -1;

        const int EQ_SIZE_SUBSCRIPT = -2;

        const int EQ_SIZE_SUBSUBSCRIPT = -3;

        const int EQ_SIZE_SYMBOL = -4;

        const int EQ_SIZE_SUBSYMBOL = -5;

        /// <summary>
        /// Embellishment codes start at 13 rather than 0 and run contiguously to 34, giving 22
        /// values. They overlap EQ_CODE_CARRIAGE_RETURN (13) and EQ_CODE_SPACE through
        /// EQ_CODE_FORALL (32 to 34), so a value is read as an embellishment only where that list
        /// applies.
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

        /// <summary>
        /// Graph element kinds run from 0 to 23 with no gaps, 24 values in all.
        /// </summary>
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
        /// These lookup arrays have no initializer, so each is null until assigned. Reading an
        /// element or Length before then throws NullReferenceException.
        /// </summary>
        EqMapRecord[] _gTemplateName;

        EqMapRecord[] _gStyleName;

        EqMapRecord[] _gStyleSize;

        EqMapRecord[] _gFenceSubType;

        EqMapRecord[] _gRadicalSubType;

        EqMapRecord[] _gSubscriptSubType;

        EqMapRecord[] _gSummationSubType;

        EqMapRecord[] _gIntegralSubType;

        EqMapRecord[] _gLineSubType;

        EqMapRecord[] _gArrowSubType;

        EqMapRecord[] _gAccentName;

        EqMapRecord[] _gSpaceName;

        EqMapRecord[] _gAlignmentName;

        EqMapRecord[] _gVAlignmentName;

        EqMapRecord[] _gMatrixBorderName;

        EqMapRecord[] _gPrefFontName;

        EqMapRecord[] _gPrefSizeName;
        #endregion
        
        #region Properties

        /// <summary>
        /// Test-wide settings start at their defaults: null for strings, false for bools and 0 for
        /// numbers.
        /// </summary>
        private string testName;

        private string testPassword;

        private bool showTestTitle;

        /// <summary>
        /// These bool arrays are null until allocated, and nothing here fixes their lengths.
        /// </summary>
        private bool[] hasWPInstruction;

        private bool[] showInstruction;

        private bool[] hasHeader;

        private bool[] hasFooter;

        private int testVersion;

        private bool testFileHeaderFlags;

        /// <summary>
        /// As unsigned ints, these counters range from 0 to 4294967295 and cannot hold a negative
        /// value.
        /// </summary>
        private uint maxQuestionID;

        private uint maxNarrativeID;

        private uint maxGroupID;

        private uint unused;

        private string[] stateNames;

        private bool[] leaveSpace;

        private bool[] show;

        private bool showRationale;

        private int extraVerticalSpace;

        private int bimodalDisplayType;

        private bool sectionPageBreak;

        private bool showAnswerLines;

        private int numberStyle;

        private int choiceStyle;

        private char choiceChar;

        private int mcChoiceSequence;

        private bool tfShowChoices;

        private bool mcConservePaper;

        private bool numberContinuously;

        private string quickStyleID;

        private int numQuestions;

        private int numNarratives;

        private int numMatchingGroups;

        /// <summary>
        /// typeOrder stays null until allocated. Its length is not tied to the 14 question kind
        /// codes by anything declared here.
        /// </summary>
        private int[] typeOrder;

        private int numBanks;

        private string bankName;

        private long bankID;

        private string[] language;

        private string alternateBankPath;

        private long alternateBankID;

        /// <summary>
        /// The per-question identifiers and offsets below use long, so each can hold values far
        /// beyond the int range.
        /// </summary>
        private long questionID;

        private long QuesbankID;

        private int type;

        private long narrative;

        private long narrativeBankID;

        /// <summary>
        /// QuestionOffset and WpAnswerOffset are 64-bit, like varOffset and stringOffset further
        /// down.
        /// </summary>
        private long QuestionOffset;

        private long WpAnswerOffset;

        /// <summary>
        /// groupID and createTime are unsigned 64-bit, ranging from 0 to 18446744073709551615.
        /// </summary>
        private ulong groupID;

        private ulong createTime;

        private int numVariables;

        private int totalSize;

        private int flags;

        private long varOffset;

        private long stringOffset;

        /// <summary>
        /// Unlike varOffset and stringOffset, these offsets are int, so they top out at 2147483647.
        /// </summary>
        private int difficultyOffset;

        private int referenceOffset;

        private int textObjectiveOffset;

        /// <summary>
        /// stateObjectiveOffset is null until allocated.
        /// </summary>
        private int[] stateObjectiveOffset;

        private int topicOffset;

        private int keywordsOffset;

        private int miscOffset;

        private int notesOffset;

        private int linkOffset;

        private int answerSpace;

        private int points;

        /// <summary>
        /// These two flags are bytes, not bools, so each can hold any value from 0 to 255.
        /// </summary>
        private byte excludeFromTest;

        private byte usedOnStateTest;

        private long blockSize;

        /// <summary>
        /// These strings are null until assigned, so calling a string member on one before then
        /// throws NullReferenceException.
        /// </summary>
        private string stringData;

        private string difficultyString;

        private string refString;

        private string textObjectiveString;

        private string topicString;

        private string keywordsString;

        private string miscString;

        private string notesString;

        private string linkString;

        /// <summary>
        /// stateObjectiveString is null until allocated, and its length is not tied to
        /// stateObjectiveOffset by anything declared here.
        /// </summary>
        private string[] stateObjectiveString;
        #endregion

        #region  Narrative Fields

        /// <summary>
        /// The narrative record uses long for its identifier and offset, matching the width of the
        /// question fields.
        /// </summary>
        private long narrativeID;

        private string narrativeName;

        private long wpNarrativeOffset;
        #endregion

        #region Matching Group Fields

        /// <summary>
        /// The matching group record keeps its identifiers and choice offset as long, and its two
        /// counts as int.
        /// </summary>
        private long matchingGroupID;

        private long matchingGbankID;

        private int numChoices;

        private int numColumns;

        private long choicesOffset;

        #endregion

       
    }
}
