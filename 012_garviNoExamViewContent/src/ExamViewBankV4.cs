/*
 * Declares the numeric vocabulary and the storage of an exam bank container derived from
 * ExamViewContentContainer. It holds int codes for equation templates and their subtypes, spacing
 * settings, commands, character codes, alignment, borders, styles, sizes, embellishments, graph
 * items, question types and object kinds; fields for bank settings and for the current question,
 * narrative and matching group; and tables that pair display names with codes. No member here runs
 * logic: the constants are compile-time values, and the fields keep their defaults (null strings
 * and arrays, zero numbers, false flags) until something assigns them. Subtype groups restart at
 * 0, so a subtype value means something only together with its template kind. The block from
 * EQ_TEMPLATE_SETS_FENCE on repeats earlier values under other names, so two names for the same
 * value are interchangeable.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using garviNo.ExamViewContent;
using garviNo;

namespace garviNo.ExamViewContent
{
    public partial class ExamViewBankV4 : ExamViewContentContainer
    {
        #region Constants

        /// <summary>
        /// Top-level equation template kinds run from 0 to 8. Each subtype group below restarts at
        /// 0, so a bare subtype value is ambiguous without its kind: 3 is EQ_FENCE_ANGLE,
        /// EQ_FRACTION_SUB_DIAGONAL, EQ_SUMMATION_SUB_LIMIT, EQ_OVERBAR and arrow codes alike,
        /// depending on which template it belongs to.
        /// </summary>
        private const int EQ_TEMPLATE_FENCE = 0;
        private const int EQ_TEMPLATE_RADICAL = 1;
        private const int EQ_TEMPLATE_SUBSCRIPT = 2;
        private const int EQ_TEMPLATE_SUMMATION = 3;
        private const int EQ_TEMPLATE_INTEGRAL = 4;
        private const int EQ_TEMPLATE_LINES = 5;
        private const int EQ_TEMPLATE_ARROWS = 6;
        private const int EQ_TEMPLATE_SETS = 7;
        private const int EQ_TEMPLATE_MATRIX = 8;
        /// <summary>
        /// These four start at 101, clear of the 0 to 8 range above, so none of them can equal a
        /// base template code or the seven EQ_TEMPLATE_SETS_ aliases further down.
        /// </summary>
        private const int EQ_TEMPLATE_SETS_PRODUCT = 101;
        private const int EQ_TEMPLATE_SETS_COPRODUCT = 102;
        private const int EQ_TEMPLATE_SETS_INTERSECTION = 103;
        private const int EQ_TEMPLATE_SETS_UNION = 104;
        /// <summary>
        /// Fence subtypes run from 0 to 30 without gaps. From 15 to 26 they come in left/right
        /// pairs, with the left member odd and the right member the next even number; for example,
        /// 17 and 18 are the bracket pair and 25 and 26 the double pair.
        /// </summary>
        private const int EQ_FENCE_PARENTHESIS = 0;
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
        /// <summary>
        /// Fraction and radical subtypes share one sequence. Fractions take 0 to 4, and the radical
        /// codes continue at 5 to 8 instead of restarting. The same nine values reappear as
        /// EQ_TEMPLATE_RADICAL_FRACTION through EQ_TEMPLATE_RADICAL_QUOTIENT.
        /// </summary>
        private const int EQ_FRACTION_STACKED = 0;
        private const int EQ_FRACTION_SUB_STACKED = 1;
        private const int EQ_FRACTION_DIAGONAL = 2;
        private const int EQ_FRACTION_SUB_DIAGONAL = 3;
        private const int EQ_FRACTION_SLASHED = 4;
        /// <summary>
        /// Because these continue from the fraction codes, a value of 5 or more in the combined
        /// sequence is a radical or division form, and 0 to 4 is a fraction form.
        /// </summary>
        private const int EQ_RADICAL_SQUARE_ROOT = 5;
        private const int EQ_RADICAL_NTH_ROOT = 6;
        private const int EQ_RADICAL_DIVISION = 7;
        private const int EQ_RADICAL_DIVISION_QUOTIENT = 8;
        /// <summary>
        /// Summation limit placements run from 0 to 4. The same values reappear as
        /// EQ_TEMPLATE_SUMMATION_NONE through EQ_TEMPLATE_SUMMATION_SUPER_SUB.
        /// </summary>
        private const int EQ_SUMMATION_NO_LIMITS = 0;
        private const int EQ_SUMMATION_UNDER_LIMIT = 1;
        private const int EQ_SUMMATION_UNDER_OVER_LIMIT = 2;
        private const int EQ_SUMMATION_SUB_LIMIT = 3;
        private const int EQ_SUMMATION_SUB_SUPER_LIMIT = 4;
        /// <summary>
        /// Codes 0 to 4 cover the single integral with its five limit placements; the multi-sign
        /// and special families follow from 5.
        /// </summary>
        private const int EQ_INTEGRAL_IND_NONE = 0;
        private const int EQ_INTEGRAL_DEF_OVER_UNDER = 1;
        private const int EQ_INTEGRAL_DEF_SUB_SUPER = 2;
        private const int EQ_INTEGRAL_UNDER = 3;
        private const int EQ_INTEGRAL_SUB = 4;
        /// <summary>
        /// From 5 on, codes come in runs of three per family, always in the order none, under, sub:
        /// double 5 to 7, triple 8 to 10, contour 11 to 13, area 14 to 16, volume 17 to 19. The
        /// code is 5 + 3 × family index + placement. For example, volume is family index 4 and sub
        /// is placement 2, giving 5 + 12 + 2 = 19.
        /// </summary>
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
        /// <summary>
        /// Bar subtypes 0 to 3 list overbars, then underbars, each as single then double. The low
        /// bit therefore selects single or double and the next bit selects over or under: 3 is
        /// binary 11, the double underbar.
        /// </summary>
        private const int EQ_OVERBAR_SINGLE = 0;
        private const int EQ_OVERBAR_DOUBLE = 1;
        private const int EQ_UNDERBAR_SINGLE = 2;
        private const int EQ_UNDERBAR_DOUBLE = 3;
        /// <summary>
        /// Under arrows 0 to 2 and over arrows 3 to 5 list right, left and both in the same order,
        /// so an over code is its under counterpart plus 3. For example, EQ_ARROW_UNDER_LEFT 1 + 3
        /// = EQ_ARROW_OVER_LEFT 4.
        /// </summary>
        private const int EQ_ARROW_UNDER_RIGHT = 0;
        private const int EQ_ARROW_UNDER_LEFT = 1;
        private const int EQ_ARROW_UNDER_BOTH = 2;
        private const int EQ_ARROW_OVER_RIGHT = 3;
        private const int EQ_ARROW_OVER_LEFT = 4;
        private const int EQ_ARROW_OVER_BOTH = 5;
        /// <summary>
        /// The two small arrows at 6 and 7 have no left-only form, unlike the two groups of three
        /// above.
        /// </summary>
        private const int EQ_SMALL_ARROW_RIGHT = 6;
        private const int EQ_SMALL_ARROW_BOTH = 7;
        /// <summary>
        /// Spacing setting indexes run from 0 to 18 with no gaps, so an array of 19 entries covers
        /// every one of them.
        /// </summary>
        private const int EQ_SPACING_LINE = 0;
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
        // control codes
        private const int EQ_CMD_NEW = 1;
        /// <summary>
        /// Command codes start at 1, not 0, and run to 13 without gaps, so a zero value matches
        /// none of them.
        /// </summary>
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
        /// <summary>
        /// Spacing classes run from 0 to 9. The _gSpaceName table below names 0 to 8 and has no
        /// entry for EQ_SPACE_SPACE.
        /// </summary>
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
        /// <summary>
        /// Script placements run from 0 to 14. The right-side forms 0 to 2 and the left-side forms
        /// 3 to 5 share the order super, sub, both, so a left code is its right counterpart plus 3;
        /// for example, EQ_SUB_RIGHT 1 pairs with EQ_SUB_LEFT 4.
        /// </summary>
        private const int EQ_SUPER_RIGHT = 0;
        private const int EQ_SUB_RIGHT = 1;
        private const int EQ_SUPER_SUB_RIGHT = 2;
        private const int EQ_SUPER_LEFT = 3;
        private const int EQ_SUB_LEFT = 4;
        private const int EQ_SUPER_SUB_LEFT = 5;
        /// <summary>
        /// Over, under and over-under take 6 to 8 and have no left or right variant.
        /// </summary>
        private const int EQ_OVER = 6;
        private const int EQ_UNDER = 7;
        private const int EQ_OVER_UNDER = 8;
        /// <summary>
        /// The large forms repeat the right-side scripts and the over/under group in order. A large
        /// right-side code is the plain code plus 9 (EQ_SUB_RIGHT 1 becomes EQ_LARGE_SUB 10), and a
        /// large over/under code is the plain code plus 6 (EQ_UNDER 7 becomes EQ_LARGE_UNDER 13).
        /// There are no large left-side forms.
        /// </summary>
        private const int EQ_LARGE_SUPER = 9;
        private const int EQ_LARGE_SUB = 10;
        private const int EQ_LARGE_SUPER_SUB = 11;
        private const int EQ_LARGE_OVER = 12;
        private const int EQ_LARGE_UNDER = 13;
        private const int EQ_LARGE_OVER_UNDER = 14;
        /// <summary>
        /// Character-level codes. Values from 0 to 13 are structural or spacing markers rather than
        /// printable characters, and 12 is not assigned.
        /// </summary>
        private const int EQ_CODE_END_OF_SLOT = 0;
        private const int EQ_CODE_TEMPLATE = 1;
        private const int EQ_CODE_ALIGNMENT = 2;
        private const int EQ_CODE_EMBELLISHMENT = 3;
        /// <summary>
        /// The five space codes 4 to 8 step up in width as their comments state. The same values
        /// are repeated below as EQ_EMBELL_ZERO through EQ_EMBELL_EM.
        /// </summary>
        private const int EQ_CODE_ZERO_SPACE = 4;
        private const int EQ_CODE_POINT_SPACE = 5;   // 1/4 space
        private const int EQ_CODE_THIN_SPACE = 6;   // 1/2 (narrow) space
        private const int EQ_CODE_THICK_SPACE = 7;   // 1/1 (wide) space
        private const int EQ_CODE_EM_SPACE = 8;   // 2 space
        private const int EQ_CODE_STYLECHANGE = 9;   // font style code change : *001111Dd SWW TTTTTTS
        private const int EQ_CODE_VARIABLE = 10;   // variable substitution: *001111Dd *000111? A_B_CCC
        private const int EQ_CODE_SHAPE = 11;   // utilize exisiting shapes: *001111Dd *000111A B TTTTTT
        /// <summary>
        /// 13 is the same value as the ASCII carriage return character.
        /// </summary>
        private const int EQ_CODE_CARRIAGE_RETURN = 13;   // carriage return, start a new line
        /// <summary>
        /// From 32 on, each code whose comment shows a character carries that character's ASCII
        /// value. A char such as '(' therefore converts to EQ_CODE_LEFTPAREN, 40, by a plain cast.
        /// </summary>
        private const int EQ_CODE_SPACE = 32;   // spaces
        private const int EQ_CODE_EXCLAMATION = 33;   // !
        private const int EQ_CODE_FORALL = 34;   // forall:  must be PS/2 encoding
        private const int EQ_CODE_POUNDSIGN = 35;   // #
        private const int EQ_CODE_THEREEXISTS = 36;   // "there exists" :  must be PS/2 encoding
        private const int EQ_CODE_DOLLAR = 36;   // $
        private const int EQ_CODE_PERCENTAGE = 37;   // %
        private const int EQ_CODE_AMPERSAND = 38;   // &
        private const int EQ_CODE_SUCHTHAT = 39;   // 'such that':  must be PS/2 encoding
        private const int EQ_CODE_LEFTPAREN = 40;   // (
        private const int EQ_CODE_RIGHTPAREN = 41;   // )
        private const int EQ_CODE_ASTERISK = 42;   // *
        private const int EQ_CODE_PLUS = 43;   // +
        private const int EQ_CODE_MINUS = 45;   // -
        private const int EQ_CODE_DECIMAL = 46;   // .
        private const int EQ_CODE_SLASH = 47;   // /
        /// <summary>
        /// Codes 48 to 55 are the ASCII values of the digits '0' to '7', but here they name prime
        /// and horizontal brace pieces. A digit's character value read as a code in this range
        /// yields one of these symbols, not the digit.
        /// </summary>
        private const int EQ_CODE_TRIPLEPRIME = 48;
        private const int EQ_CODE_HORZBRACECONNECTOR = 49;
        private const int EQ_CODE_LEFTUPPERHORZBRACE = 50;
        private const int EQ_CODE_MIDDLEUPPERHORZBRACE = 51;
        private const int EQ_CODE_RIGHTUPPERHORZBRACE = 52;
        private const int EQ_CODE_LEFTLOWERHORZBRACE = 53;
        private const int EQ_CODE_MIDDLELOWERHORZBRACE = 54;
        private const int EQ_CODE_RIGHTLOWERHORZBRACE = 55;

        /// <summary>
        /// Horizontal alignments take 0 to 4 and vertical ones take 5 to 7. Center (1) is shared,
        /// as _gVAlignmentName shows by listing it among the vertical codes.
        /// </summary>
        private const int EQ_ALIGN_LEFT = 0;
        private const int EQ_ALIGN_CENTER = 1;
        private const int EQ_ALIGN_RIGHT = 2;
        private const int EQ_ALIGN_EQUALS = 3;
        private const int EQ_ALIGN_DECIMAL = 4;
        private const int EQ_ALIGN_TOP = 5;
        private const int EQ_ALIGN_BASELINE = 6;
        private const int EQ_ALIGN_BOTTOM = 7;
        /// <summary>
        /// Matrix border line styles run from 0 to 4. EQ_BORDER_SINGLE through EQ_BORDER_DOT below
        /// repeat 1 to 4.
        /// </summary>
        private const int EQ_MATRIX_LINE_NONE = 0;
        private const int EQ_MATRIX_LINE_SINGLE = 1;
        private const int EQ_MATRIX_LINE_DOUBLE = 2;
        private const int EQ_MATRIX_LINE_DASHED = 3;
        private const int EQ_MATRIX_LINE_DOTTED = 4;
        /// <summary>
        /// Named style classes are negative, from -1 to -11, so they never collide with the 0, 1
        /// and 2 that _gStyleName pairs with Roman, Bold and Italic.
        /// </summary>
        private const int EQ_STYLE_TEXT = -1;
        private const int EQ_STYLE_FUNCTION = -2;
        private const int EQ_STYLE_VARIABLE = -3;
        private const int EQ_STYLE_LCGREEK = -4;
        private const int EQ_STYLE_UCGREEK = -5;
        private const int EQ_STYLE_SYMBOL = -6;
        private const int EQ_STYLE_MATRIX_VECTOR = -7;
        private const int EQ_STYLE_NUMBER = -8;
        private const int EQ_STYLE_PRIVATE = -9;
        private const int EQ_STYLE_GREEK = -10;
        private const int EQ_STYLE_MATH = -11;   //////// new style
        /// <summary>
        /// The size class is 0 for the default, and every named size is negative, from -1 to -5.
        /// </summary>
        private const int EQ_SIZE_DEFAULT = 0;
        private const int EQ_SIZE_FULL = -1; // full (I)
        private const int EQ_SIZE_SUBSCRIPT = -2; // subscript (I)
        private const int EQ_SIZE_SUBSUBSCRIPT = -3; // subsubscript (I)
        private const int EQ_SIZE_SYMBOL = -4; // symbol (I)
        private const int EQ_SIZE_SUBSYMBOL = -5; // subsymbol (I)
        /// <summary>
        /// Embellishment codes run from 13 to 34 without gaps, with 13 as the no-embellishment
        /// value, so 0 is not among them.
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
        /// <summary>
        /// Graph item kinds run from 0 to 23 without gaps.
        /// </summary>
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
        private const int GRAPH_EQ_NORMALCURVE = 10;//    Reserved for extract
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
        /**********       Overall     **********/
        private const int TF_TYPE = 0;
        /// <summary>
        /// Question type codes run from 0 (TF_TYPE) to 12, thirteen in all, so an array indexed by
        /// them needs 13 slots.
        /// </summary>
        private const int MTF_TYPE = 1;
        private const int MC_TYPE = 2;
        private const int BI_TYPE = 3;
        private const int YN_TYPE = 4;
        private const int NR_TYPE = 5;
        private const int CO_TYPE = 6;
        private const int MA_TYPE = 7;
        private const int SA_TYPE = 8;
        private const int PR_TYPE = 9;
        private const int ES_TYPE = 10;
        private const int CA_TYPE = 11;
        private const int OT_TYPE = 12;
        /// <summary>
        /// Embedded object kinds run from 0 to 9 without gaps.
        /// </summary>
        private const int OBJTYPE_USER = 0;
        private const int OBJTYPE_PICTURE = 1;
        private const int OBJTYPE_FIELD = 2;
        private const int OBJTYPE_EQUATION = 3;
        private const int OBJTYPE_HYPERLINK = 4;
        private const int OBJTYPE_GRAPH = 5;
        private const int OBJTYPE_VARIABLE = 6;
        private const int OBJTYPE_LABEL = 7;
        private const int OBJTYPE_EQUATION5 = 8;
        private const int OBJTYPE_GRAPH5 = 9;
        /// <summary>
        /// One past the highest kind (9). A value v is a valid kind exactly when 0 ≤ v &lt;
        /// OBJTYPE_MAX, and the constant can serve as the length of an array indexed by kind.
        /// </summary>
        private const int OBJTYPE_MAX = 10;

        /// <summary>
        /// EXV File Total Size
        /// </summary>
        private int totalSize;
        /// <summary>
        /// All bank right flags.
        /// </summary>
        private int flags;
        /// <summary>
        /// The bank ID.
        /// </summary>
        private uint bankId;
        /// <summary>
        /// This test's title
        /// </summary>
        private string subtitle;
        /// <summary>
        /// Author of the test or college bank
        /// </summary>
        private string author;
        /// <summary>
        /// The publisher
        /// </summary>
        private string publisher;
        /// <summary>
        /// The book that this test or bank belongs to
        /// </summary>
        private string bookName;
        /// <summary>
        /// Path to the cover picture
        /// </summary>
        private string coverPicturePath;
        /// <summary>
        /// Path to the alternate bank file
        /// </summary>
        private string alternativeBankPath;

        /// <summary>
        /// Id of the alternate bank file
        /// </summary>
        private uint alternateBankId;

        /// <summary>
        /// Path to the state objectives file
        /// </summary>
        private string stateObjectivesFilePath;

        /// <summary>
        /// Array of available question type counts in the bank.
        /// </summary>
        private uint[] availableQuestionTypeCounts;
        /// <summary>
        /// Available counts of questions in each matching group.
        /// </summary>
        private uint[] availableMatchingGroupCounts;

        /// <summary>
        /// Higher ID for numbering unique questions.
        /// </summary>
        private uint maxQuestionID;

        /// <summary>
        /// The higher ID for numbering unique narratives.
        /// </summary>
        private uint maxNarrativeID;

        /// <summary>
        /// The higher ID for numbering unique groups.
        /// </summary>
        private uint maxGroupID;

        /// <summary>
        /// Array of state objective names available to the bank.
        /// </summary>
        private string[] stateNames;

        /// <summary>
        /// Whether to show the test title
        /// </summary>
        private bool showTestTitle;
        /// <summary>
        /// Whether to print Written Prompt Instructions
        /// </summary>
        private bool[] hasWPInstruction;
        /// <summary>
        /// Whether to show test header
        /// </summary>
        private bool[] hasHeader;
        /// <summary>
        /// Whether to show footer
        /// </summary>
        private bool[] hasFooter;
        /// <summary>
        /// Control test paper's version property
        /// </summary>
        private char testVersion;
        /// <summary>
        /// Control test paper's version property
        /// </summary>
        private int testVersion1;
        /// <summary>
        /// Whether to show certian items
        /// </summary>
        private bool[] show;
        /// <summary>
        /// Whetherto show rationale
        /// </summary>
        private bool showRationale;
        /// <summary>
        /// Whether to show question feedback
        /// </summary>
        private bool showFeedback;
        /// <summary>
        /// Control the bimodal options
        /// </summary>
        private int bimodalDisplayType;
        /// <summary>
        /// Control the backcover pagenumber location
        /// </summary>
        private int startingPageNumber;
        /// <summary>
        /// Control the number of columns
        /// </summary>
        private int numColumns;
        /// <summary>
        /// Page brak seection
        /// </summary>
        private byte sectionPageBreak;
        /// <summary>
        /// Whether to show vertical line
        /// </summary>
        private byte verticalLine;
        /// <summary>
        /// Whether to show horizontal line
        /// </summary>
        private byte horizontalLine;
        /// <summary>
        /// The number style
        /// </summary>
        private int numberStyle;
        /// <summary>
        /// The choice style
        /// </summary>
        private int choiceStyle;
        /// <summary>
        /// Position option
        /// </summary>
        private byte choiceChar;
        /// <summary>
        /// These presentation settings are ints and bytes, not bools. The yes/no-looking byte
        /// fields can therefore hold any value from 0 to 255, and code that tests them has to
        /// decide how nonzero values count.
        /// </summary>
        private int mcChoiceSequence;
        private int startingQuestionNumber;
        private byte tfShowChoices;
        private byte mcConservePaper;
        private byte numberContinuously;
        private byte allowMixedTypes;

        /// <summary>
        /// An array field without an initializer holds null until it is assigned, and no length is
        /// fixed here. Code that indexes it must allocate it first.
        /// </summary>
        private int[] defaultPoints;
        private int displayPlacement;

        /// <summary>
        /// Bank-wide record counts; as ints they start at 0 on a new instance.
        /// </summary>
        private int numQuestions;
        private int numNarratives;
        private int numMatchingGroups;

        private bool lockedForEditing;

        /// <summary>
        /// Displayed order of question types.
        /// </summary>
        private int[] typeOrder;

        /// <summary>
        /// The label of "Others" in english. e.g. , "essay"
        /// </summary>
        private string miscLabel;
        /// <summary>
        /// The description of "Others". e.g., "multiple choice"
        /// </summary>
        private string miscName;

        /// <summary>
        /// The english label of the user defined question option.
        /// </summary>
        private string otherLabel;
        /// <summary>
        /// The description of "Others". e.g., "True or False"
        /// </summary>
        private string otherName;

        /// <summary>
        /// The question ID.
        /// </summary>
        private long questionID;
        /// <summary>
        /// These fields hold the current question record. Identifiers and offsets are 64-bit: long
        /// for the signed ones, and ulong for groupID and createTime, which cannot go negative. All
        /// of them can hold values beyond the int range.
        /// </summary>
        private long QuesbankID;
        private int type;
        private long narrative;
        private long narrativeBankID;
        private long questionOffset;
        private long answerOffset;
        private ulong groupID;
        private ulong createTime;


        /// <summary>
        /// Variable offsetlocation of the variables. if 0, no variables are defined for the bank
        /// </summary>
        private long varOffset;




        private int numVariables;
        /// <summary>
        /// Offset location of the strings if 0, no strings are defined for the bank
        /// </summary>
        private int stringOffset;
        /// <summary>
        /// Offset location of the free standing text objects.
        /// </summary>
        private int difficultyOffset;
        /// <summary>
        /// Unlike the long question and answer offsets, these offsets are int, so they cannot reach
        /// positions past 2,147,483,647. stateObjectiveOffset and guidOffset are arrays and stay
        /// null until allocated.
        /// </summary>
        private int referenceOffset;
        private int textObjectiveOffset;
        private int nationalStandardOffset;
        private int[] stateObjectiveOffset;
        private int localStandardOffset;
        private int topicOffset;
        private int keywordsOffset;
        private int miscOffset;
        private int notesOffset;
        private int[] guidOffset;
        private int copyrightOffset;
        private int linkOffset;



        /// <summary>
        /// Per-question attributes: two int amounts, five byte flags that can carry 0 to 255, and a
        /// 64-bit block size.
        /// </summary>
        private int answerSpace;
        private int points;
        private byte excludeFromTest;
        private byte usedOnStateTest;
        private byte mrPartialCredit;
        private byte fixedWidth;
        private byte nrExactMatch;
        private long blockSize;


        /// <summary>
        /// String text if strings are defined
        /// </summary>
        private string stringData;


        /// <summary>
        /// Unpacked 1 - 5 objective info.
        /// </summary>
        private string difficultyString;
        /// <summary>
        /// These strings are null until set. The two array forms, stateObjectiveString and
        /// guidString, are null arrays until allocated, so their lengths are fixed wherever they
        /// are created.
        /// </summary>
        private string refString;
        private string textObjectiveString;
        private string nationalStandardString;
        private string localStandardString;
        private string topicString;
        private string keywordsString;
        private string miscString;
        private string notesString;
        private string copyrightString;
        private string linkString;
        private string[] stateObjectiveString;
        private string[] guidString;




        /// <summary>
        /// Holds the packed free standing text object
        /// </summary>
        private string packedWP;

        /// <summary>
        /// These fields hold the current narrative record. The identifiers are long, the strings
        /// start null and showOnlyOnce starts false.
        /// </summary>
        private long narrativeID;
        private long bankID;
        private string name;
        private string reference;

        private bool showOnlyOnce;


        /// <summary>
        /// Offset of the next narrative of all narratives. 0 for the last narrative.
        /// </summary>
        private long wpNarrativeOffset;


        /// <summary>
        /// group id
        /// </summary>
        private long matchingGroupID;

        /// <summary>
        /// numChoices is a 32-bit count, while choicesOffset is a 64-bit position.
        /// </summary>
        private int numChoices;

        private long choicesOffset;


        /// <summary>
        /// Each table pairs a display name with an int code. The tables are instance fields, so
        /// every instance builds its own arrays, and they are neither static nor readonly, so they
        /// can be replaced after construction. Here the codes are literals, not EQ_TEMPLATE_
        /// constants, so changing those constants does not change this table. The first two entries
        /// both carry 0.
        /// </summary>
        private EqMapRecord[] _gTemplateName = new EqMapRecord[]{
		 new EqMapRecord( "ERROR", 0 ),
		 new EqMapRecord( "Slot", 0 ),
		 new EqMapRecord( "Fence", 1 ),
		 new EqMapRecord( "Radical", 2 ),
		 new EqMapRecord( "Summation", 3 ),
		 new EqMapRecord( "Integral", 4 ),
		 new EqMapRecord( "Fraction", 5 ),
		 new EqMapRecord( "Arrows", 6 ),
		 new EqMapRecord( "Sets", 7 ),
		 new EqMapRecord( "Matrix", 8 )
	  };
        /// <summary>
        /// The codes are literals. The negative values equal the EQ_STYLE_ constants with the same
        /// names, while Roman, Bold and Italic use 0, 1 and 2. There is no entry for
        /// EQ_STYLE_VARIABLE (-3) or EQ_STYLE_NUMBER (-8).
        /// </summary>
        private EqMapRecord[] _gStyleName = new EqMapRecord[]{
		 new EqMapRecord( "lowercase Greek", -4 ),
		 new EqMapRecord( "uppercase Greek",  -5 ),
		 new EqMapRecord( "Math" , -11 ),
		 new EqMapRecord( "Symbol", -6 ),
		 new EqMapRecord( "Roman", 0 ),
		 new EqMapRecord( "Roman",  0 ),
		 new EqMapRecord( "Bold", 1 ),
		 new EqMapRecord( "Italic", 2 ),
		 new EqMapRecord( "Text", -1 ),
		 new EqMapRecord( "Function", -2 ),
		 new EqMapRecord( "Matrix/Vector", -7 ),
		 new EqMapRecord( "Greek", -10 ),
		 new EqMapRecord( "Private Character", -9 )
	  };

        /// <summary>
        /// Position i holds code -i for all six entries. For example, position 3 is Sub-Subscript
        /// Size with EQ_SIZE_SUBSUBSCRIPT, -3.
        /// </summary>
        private EqMapRecord[] _gStyleSize = new EqMapRecord[]{
		 new EqMapRecord( "Default", EQ_SIZE_DEFAULT ),
		 new EqMapRecord( "Full Size", EQ_SIZE_FULL ),
		 new EqMapRecord( "Subscript Size", EQ_SIZE_SUBSCRIPT ),
		 new EqMapRecord( "Sub-Subscript Size", EQ_SIZE_SUBSUBSCRIPT ),
		 new EqMapRecord( "Symbol Size", EQ_SIZE_SYMBOL ),
		 new EqMapRecord( "Sub-Symbol Size", EQ_SIZE_SUBSYMBOL )
	  };

        /// <summary>
        /// Positions 0 to 12 hold codes 0 to 12 in order. After that, position 13 holds 30, one
        /// entry uses the literal 33 instead of a constant, and EQ_FENCE_BOTTOM_PAREN (14) has no
        /// entry. Past position 12, a code cannot be used as an index into this table.
        /// </summary>
        private EqMapRecord[] _gFenceSubType = new EqMapRecord[]{
		 new EqMapRecord( "Parenthesis", EQ_FENCE_PARENTHESIS ),
		 new EqMapRecord( "Bracket", EQ_FENCE_BRACKETS ),
		 new EqMapRecord( "Brace", EQ_FENCE_BRACES ),
		 new EqMapRecord( "Angle", EQ_FENCE_ANGLE ),
		 new EqMapRecord( "Single Straight Line", EQ_FENCE_SINGLE_VERTICAL ),
		 new EqMapRecord( "Double Straight Line", EQ_FENCE_DOUBLE_VERTICAL ),
		 new EqMapRecord( "Floor", EQ_FENCE_FLOOR_BRACKETS ),
		 new EqMapRecord( "Ceiling", EQ_FENCE_CEILING_BRACKETS ),
		 new EqMapRecord( "Left Bracket Only", EQ_FENCE_LEFT_BRACKETS ),
		 new EqMapRecord( "Right Bracket Only", EQ_FENCE_RIGHT_BRACKETS ),
		 new EqMapRecord( "Out Bracket", EQ_FENCE_OUT_BRACKETS ),
		 new EqMapRecord( "Bracket-Parenthesis", EQ_FENCE_BRACKET_PAREN ),
		 new EqMapRecord( "Parenthesis-Bracket", EQ_FENCE_PAREN_BRACKET ),
		 new EqMapRecord( "Over Arc", EQ_FENCE_ARC_OVER ),
		 new EqMapRecord( "Under Arc", EQ_FENCE_TOP_PAREN ),
		 new EqMapRecord( "Right Parenthesis Only", EQ_FENCE_RIGHT_PAREN ),
		 new EqMapRecord( "Left Parenthesis Only", EQ_FENCE_LEFT_PAREN ),
		 new EqMapRecord( "Left Right Bracket", EQ_FENCE_LEFT_BRACKET ),
		 new EqMapRecord( "Right Left Bracket", EQ_FENCE_RIGHT_BRACKET ),
		 new EqMapRecord( "Left Right Brace", EQ_FENCE_LEFT_BRACE ),
		 new EqMapRecord( "Right Left Brace", EQ_FENCE_RIGHT_BRACE ),
		 new EqMapRecord( "Left Right Angle", EQ_FENCE_LEFT_ANGLE ),
		 new EqMapRecord( "Right Left Angle", EQ_FENCE_RIGHT_ANGLE ),
		 new EqMapRecord( "Right Single Cloud Bracket", EQ_FENCE_LEFT_SINGLE ),
		 new EqMapRecord( "Left Single Cloud Bracket", EQ_FENCE_RIGHT_SINGLE ),
		 new EqMapRecord( "Right Single Right Single Parenthesis(opt2)", 33 ),
		 new EqMapRecord( "Left Double Cloud Bracket", EQ_FENCE_LEFT_DOUBLE ),
		 new EqMapRecord( "Right Double Cloud Bracket", EQ_FENCE_RIGHT_DOUBLE ),
		 new EqMapRecord( "Single Angle", EQ_FENCE_SINGLE_ANGLE ),
		 new EqMapRecord( "Angle Single", EQ_FENCE_ANGLE_SINGLE ),
		 new EqMapRecord( "Angle Single Angle", EQ_FENCE_ANGLE_SINGLE_ANGLE )
	  };
        /// <summary>
        /// Only the square-root and nth-root codes, 5 and 6, are named. The fraction codes 0 to 4
        /// and the division codes 7 and 8 of the shared sequence have no entry.
        /// </summary>
        private EqMapRecord[] _gRadicalSubType = new EqMapRecord[]{
		 new EqMapRecord( "Square Root", EQ_RADICAL_SQUARE_ROOT ),
		 new EqMapRecord( "Nth Root", EQ_RADICAL_NTH_ROOT )
	  };
        /// <summary>
        /// All fifteen placement codes appear, with position equal to code from 0 to 14.
        /// </summary>
        private EqMapRecord[] _gSubscriptSubType = new EqMapRecord[]{
		 new EqMapRecord( "Superscript Right", EQ_SUPER_RIGHT ),
		 new EqMapRecord( "Subscript Right", EQ_SUB_RIGHT ),
		 new EqMapRecord( "Superscript and Subscript Right", EQ_SUPER_SUB_RIGHT ),
		 new EqMapRecord( "Superscript Left", EQ_SUPER_LEFT ),
		 new EqMapRecord( "Subscript Left", EQ_SUB_LEFT ),
		 new EqMapRecord( "Superscript and Subscript Left", EQ_SUPER_SUB_LEFT ),
		 new EqMapRecord( "Over", EQ_OVER ),
		 new EqMapRecord( "Under", EQ_UNDER ),
		 new EqMapRecord( "Over Under", EQ_OVER_UNDER ),
		 new EqMapRecord( "Large Superscript Right", EQ_LARGE_SUPER ),
		 new EqMapRecord( "Large Subscript Right", EQ_LARGE_SUB ),
		 new EqMapRecord( "Large Superscript and Subscript Right", EQ_LARGE_SUPER_SUB ),
		 new EqMapRecord( "Large Over", EQ_LARGE_OVER ),
		 new EqMapRecord( "Large Under", EQ_LARGE_UNDER ),
		 new EqMapRecord( "Large Over Under", EQ_LARGE_OVER_UNDER )
	  };
        /// <summary>
        /// Position equals code for all five entries, 0 to 4.
        /// </summary>
        private EqMapRecord[] _gSummationSubType = new EqMapRecord[]{
		 new EqMapRecord( "No Limits", EQ_SUMMATION_NO_LIMITS ),
		 new EqMapRecord( "Under Limit", EQ_SUMMATION_UNDER_LIMIT ),
		 new EqMapRecord( "Under Over Limit", EQ_SUMMATION_UNDER_OVER_LIMIT ),
		 new EqMapRecord( "Subscripted Limit(Opt1)", EQ_SUMMATION_SUB_LIMIT ),
		 new EqMapRecord( "Subscripted and Superscripted Limit(Opt2)", EQ_SUMMATION_SUB_SUPER_LIMIT )
	  };
        /// <summary>
        /// Positions 0 to 19 hold codes 0 to 19 in order. A twenty-first entry with an empty name
        /// and code 0 follows, so code 0 occurs twice, at the first and last positions.
        /// </summary>
        private EqMapRecord[] _gIntegralSubType = new EqMapRecord[]{
		 new EqMapRecord( "Definite No Limit", EQ_INTEGRAL_IND_NONE ),
		 new EqMapRecord( "Definite Under Over Limit", EQ_INTEGRAL_DEF_OVER_UNDER ),
		 new EqMapRecord( "Definite Subscript Superscript Limit", EQ_INTEGRAL_DEF_SUB_SUPER ),
		 new EqMapRecord( "Indefinite Under Limit", EQ_INTEGRAL_UNDER ),
		 new EqMapRecord( "Indefinite Subscript Limit", EQ_INTEGRAL_SUB ),
		 new EqMapRecord( "Double Definite No Limit", EQ_INTEGRAL_DOUBLE_NONE ),
		 new EqMapRecord( "Double Definite Under Limit", EQ_INTEGRAL_DOUBLE_UNDER ),
		 new EqMapRecord( "Double Indefinite Subscript Limit", EQ_INTEGRAL_DOUBLE_SUB ),
		 new EqMapRecord( "Triple Definite No Limit", EQ_INTEGRAL_TRIPLE_NONE ),
		 new EqMapRecord( "Triple Definite Under Limit", EQ_INTEGRAL_TRIPLE_UNDER ),
		 new EqMapRecord( "Triple Indefinite Subscript Limit", EQ_INTEGRAL_TRIPLE_SUB ),
		 new EqMapRecord( "Contour Definite No Limit", EQ_INTEGRAL_CONTOUR_NONE ),
		 new EqMapRecord( "Contour Definite Under Limit", EQ_INTEGRAL_CONTOUR_UNDER ),
		 new EqMapRecord( "Contour Indefinite Subscript Limit", EQ_INTEGRAL_CONTOUR_SUB ),
		 new EqMapRecord( "Area Definite No Limit", EQ_INTEGRAL_AREA_NONE ),
		 new EqMapRecord( "Area Definite Under Limit", EQ_INTEGRAL_AREA_UNDER ),
		 new EqMapRecord( "Area Indefinite Subscript Limit", EQ_INTEGRAL_AREA_SUB ),
		 new EqMapRecord( "Volume Definite No Limit", EQ_INTEGRAL_VOLUME_NONE ),
		 new EqMapRecord( "Volume Definite Under Limit", EQ_INTEGRAL_VOLUME_UNDER ),
		 new EqMapRecord( "Volume Indefinite Subscript Limit", EQ_INTEGRAL_VOLUME_SUB ),
		 new EqMapRecord( "", 0 )
	  };
        /// <summary>
        /// Position equals code for all four entries, 0 to 3.
        /// </summary>
        private EqMapRecord[] _gLineSubType = new EqMapRecord[]{
		 new EqMapRecord( "Single Overbar", EQ_OVERBAR_SINGLE ),
		 new EqMapRecord( "Double Overbar", EQ_OVERBAR_DOUBLE ),
		 new EqMapRecord( "Single Underbar", EQ_UNDERBAR_SINGLE ),
		 new EqMapRecord( "Double Underbar", EQ_UNDERBAR_DOUBLE )
	  };
        /// <summary>
        /// Position equals code for all eight entries, 0 to 7.
        /// </summary>
        private EqMapRecord[] _gArrowSubType = new EqMapRecord[]{
		 new EqMapRecord( "Right Under Arrow", EQ_ARROW_UNDER_RIGHT ),
		 new EqMapRecord( "Left Under Arrow", EQ_ARROW_UNDER_LEFT ),
		 new EqMapRecord( "Under Double Arrow", EQ_ARROW_UNDER_BOTH ),
		 new EqMapRecord( "Right Over Arrow", EQ_ARROW_OVER_RIGHT ),
		 new EqMapRecord( "Left Over Arrow", EQ_ARROW_OVER_LEFT ),
		 new EqMapRecord( "Over Double Arrow", EQ_ARROW_OVER_BOTH ),
		 new EqMapRecord( "Small Right Arrow", EQ_SMALL_ARROW_RIGHT ),
		 new EqMapRecord( "Small Double Arrow", EQ_SMALL_ARROW_BOTH )
	  };
        /// <summary>
        /// Position i holds code 15 + i for the first sixteen entries, from Slash (15) to Left
        /// Harpoon (30); for example, position 5 is Single Dot, 20. After that, Smile (32) comes
        /// before Frown (31), then 33 and 34, and Strike Through (14) is last. EQ_EMBELL_NONE (13)
        /// has no entry.
        /// </summary>
        private EqMapRecord[] _gAccentName = new EqMapRecord[]{
		 new EqMapRecord( "Slash", EQ_EMBELL_SLASH ),
		 new EqMapRecord( "Prime", EQ_EMBELL_PRIME ),
		 new EqMapRecord( "Double Prime", EQ_EMBELL_DOUBLE_PRIME ),
		 new EqMapRecord( "Triple Prime", EQ_EMBELL_TRIPLE_PRIME ),
		 new EqMapRecord( "Star", EQ_EMBELL_STAR ),
		 new EqMapRecord( "Single Dot", EQ_EMBELL_DOT ),
		 new EqMapRecord( "Double Dot", EQ_EMBELL_DOUBLE_DOT ),
		 new EqMapRecord( "Triple Dot", EQ_EMBELL_TRIPLE_DOT ),
		 new EqMapRecord( "Bar", EQ_EMBELL_OVERBAR ),
		 new EqMapRecord( "Hat", EQ_EMBELL_HAT ),
		 new EqMapRecord( "Flap", EQ_EMBELL_TILDE ),
		 new EqMapRecord( "Right Arrow", EQ_EMBELL_RIGHT_ARROW ),
		 new EqMapRecord( "Left Arrow", EQ_EMBELL_LEFT_ARROW ),
		 new EqMapRecord( "Double Arrow", EQ_EMBELL_BOTH_ARROW ),
		 new EqMapRecord( "Right Harpoon", EQ_EMBELL_RIGHT_HARPOON ),
		 new EqMapRecord( "Left Harpoon", EQ_EMBELL_LEFT_HARPOON ),
		 new EqMapRecord( "Smile", EQ_EMBELL_SMILE ),
		 new EqMapRecord( "Frown", EQ_EMBELL_FROWN ),
		 new EqMapRecord( "Back Prime", EQ_EMBELL_BACK_PRIME ),
		 new EqMapRecord( "Question Mark", EQ_EMBELL_QUESTION_MARK ),
		 new EqMapRecord( "Strike Through", EQ_EMBELL_STRIKE_THRU )
	  };
        /// <summary>
        /// Position equals code for codes 0 to 8. The table has nine entries against ten spacing
        /// classes.
        /// </summary>
        private EqMapRecord[] _gSpaceName = new EqMapRecord[]{
		 new EqMapRecord( "Left Fence", EQ_SPACE_LEFTFENCE ),
		 new EqMapRecord( "Right Fence",  EQ_SPACE_RIGHTFENCE ),
		 new EqMapRecord( "Operator", EQ_SPACE_OPERATOR ),
		 new EqMapRecord( "Text", EQ_SPACE_TEXT ),
		 new EqMapRecord( "Relational", EQ_SPACE_RELATIONAL ),
		 new EqMapRecord( "Function", EQ_SPACE_FUNCTION ),
		 new EqMapRecord( "Punctuation", EQ_SPACE_PUNCTUATION ),
		 new EqMapRecord( "Fraction", EQ_SPACE_FRACTION ),
		 new EqMapRecord( "Number", EQ_SPACE_NUMBER )
	  };

        /// <summary>
        /// Position equals code for the first six entries. The last two are Bottom (7) at position
        /// 6 and Baseline (6) at position 7, so reading by position and reading by code give
        /// different results there.
        /// </summary>
        private EqMapRecord[] _gAlignmentName = new EqMapRecord[]{
		 new EqMapRecord( "Left", EQ_ALIGN_LEFT ),
		 new EqMapRecord( "Center",  EQ_ALIGN_CENTER ),
		 new EqMapRecord( "Right", EQ_ALIGN_RIGHT ),
		 new EqMapRecord( "Equals", EQ_ALIGN_EQUALS ),
		 new EqMapRecord( "Decimal", EQ_ALIGN_DECIMAL ),
		 new EqMapRecord( "Top", EQ_ALIGN_TOP ),
		 new EqMapRecord( "Bottom", EQ_ALIGN_BOTTOM ),
		 new EqMapRecord( "Baseline", EQ_ALIGN_BASELINE )
	  };
        /// <summary>
        /// Only the vertical choices appear: Top 5, Center 1, Bottom 7 and Baseline 6. Positions 0
        /// to 3 do not correspond to these codes.
        /// </summary>
        private EqMapRecord[] _gVAlignmentName = new EqMapRecord[]{
		 new EqMapRecord( "Top", EQ_ALIGN_TOP ),
		 new EqMapRecord( "Center",  EQ_ALIGN_CENTER ),
		 new EqMapRecord( "Bottom", EQ_ALIGN_BOTTOM ),
		 new EqMapRecord( "Baseline", EQ_ALIGN_BASELINE )
	  };
        /// <summary>
        /// Position equals code for all five entries, 0 to 4.
        /// </summary>
        private EqMapRecord[] _gMatrixBorderName = new EqMapRecord[]{
		 new EqMapRecord( "None", EQ_MATRIX_LINE_NONE ),
		 new EqMapRecord( "Single", EQ_MATRIX_LINE_SINGLE ),
		 new EqMapRecord( "Double",  EQ_MATRIX_LINE_DOUBLE ),
		 new EqMapRecord( "Dashed", EQ_MATRIX_LINE_DASHED ),
		 new EqMapRecord( "Dotted", EQ_MATRIX_LINE_DOTTED )
	  };


        /// <summary>
        /// Every entry carries code 0, so only the name or the position tells entries apart;
        /// matching on code alone cannot distinguish them.
        /// </summary>
        private EqMapRecord[] _gPrefFontName = new EqMapRecord[]{
		 new EqMapRecord( "Times New Roman", 0 ),
		 new EqMapRecord( "Roman",  0 ),
		 new EqMapRecord( "Modern", 0 ),
		 new EqMapRecord( "Unicode", 0 ),
		 new EqMapRecord( "Verdana", 0 ),
		 new EqMapRecord( "Arial", 0 )
	  };
        /// <summary>
        /// As in the font table, every code is 0, so the five size names are told apart only by
        /// name or position.
        /// </summary>
        private EqMapRecord[] _gPrefSizeName = new EqMapRecord[]{
		 new EqMapRecord( "Very Large", 0 ),
		 new EqMapRecord( "Large",  0 ),
		 new EqMapRecord( "Medium", 0 ),
		 new EqMapRecord( "Small", 0 ),
		 new EqMapRecord( "Very Small", 0 )
	  };

        /// <summary>
        /// Codes of the name tables the constructor fills, numbered as the v4 test reader numbers them.
        /// </summary>
        private const int EQ_TEMPLATE_SETS_FENCE = 0;
        /// <summary>
        /// These seven equal EQ_TEMPLATE_FENCE through EQ_TEMPLATE_ARROWS value for value, 0 to 6.
        /// Unlike EQ_TEMPLATE_SETS_PRODUCT through EQ_TEMPLATE_SETS_UNION, they stay inside the 0
        /// to 8 range.
        /// </summary>
        private const int EQ_TEMPLATE_SETS_RADICAL = 1;
        private const int EQ_TEMPLATE_SETS_SUBSCRIPT = 2;
        private const int EQ_TEMPLATE_SETS_SUMMATION = 3;
        private const int EQ_TEMPLATE_SETS_INTEGRAL = 4;
        private const int EQ_TEMPLATE_SETS_LINES = 5;
        private const int EQ_TEMPLATE_SETS_ARROWS = 6;
        /// <summary>
        /// These equal EQ_STYLE_SYMBOL, EQ_STYLE_MATRIX_VECTOR and EQ_STYLE_PRIVATE respectively.
        /// </summary>
        private const int EQ_STYLE_SYMBOLS = -6;
        private const int EQ_STYLE_VECTOR = -7;
        private const int EQ_STYLE_PRIVATE_STYLE = -9;
        /// <summary>
        /// These equal EQ_SIZE_SUBSUBSCRIPT (-3) and EQ_SIZE_SUBSYMBOL (-5).
        /// </summary>
        private const int EQ_SIZE_SMALL_SUBSCRIPT = -3;
        private const int EQ_SIZE_SMALL_SYMBOL = -5;
        /// <summary>
        /// Fence codes 0 to 30 repeated under these names. Each equals the EQ_FENCE_ constant with
        /// the same value; for example, EQ_TEMPLATE_FENCE_LSQUARE_RSQUARE and EQ_FENCE_BRACKETS are
        /// both 1.
        /// </summary>
        private const int EQ_TEMPLATE_FENCE_PARENTHESIS_PARENTHESIS = 0;
        private const int EQ_TEMPLATE_FENCE_LSQUARE_RSQUARE = 1;
        private const int EQ_TEMPLATE_FENCE_BRACES_BRACES = 2;
        private const int EQ_TEMPLATE_FENCE_LANGLE_RANGLE = 3;
        private const int EQ_TEMPLATE_FENCE_BARS_BARS = 4;
        private const int EQ_TEMPLATE_FENCE_DBARS_DBARS = 5;
        private const int EQ_TEMPLATE_FENCE_FLOOR_FLOOR = 6;
        private const int EQ_TEMPLATE_FENCE_CEILING_CEILING = 7;
        private const int EQ_TEMPLATE_FENCE_LEFT_NONE = 8;
        private const int EQ_TEMPLATE_FENCE_NONE_RIGHT = 9;
        private const int EQ_TEMPLATE_FENCE_LEFT_RIGHT = 10;
        private const int EQ_TEMPLATE_FENCE_LSQUARE_RPAREN = 11;
        private const int EQ_TEMPLATE_FENCE_LPAREN_RSQUARE = 12;
        private const int EQ_TEMPLATE_FENCE_OVER_BRACE = 13;
        private const int EQ_TEMPLATE_FENCE_UNDER_BRACE = 14;
        private const int EQ_TEMPLATE_FENCE_LPAREN = 15;
        private const int EQ_TEMPLATE_FENCE_RPAREN = 16;
        private const int EQ_TEMPLATE_FENCE_LSQUARE = 17;
        private const int EQ_TEMPLATE_FENCE_RSQUARE = 18;
        private const int EQ_TEMPLATE_FENCE_LBRACE = 19;
        private const int EQ_TEMPLATE_FENCE_RBRACE = 20;
        private const int EQ_TEMPLATE_FENCE_LANGLE = 21;
        private const int EQ_TEMPLATE_FENCE_RANGLE = 22;
        private const int EQ_TEMPLATE_FENCE_LBAR = 23;
        private const int EQ_TEMPLATE_FENCE_RBAR = 24;
        private const int EQ_TEMPLATE_FENCE_LDBAR = 25;
        private const int EQ_TEMPLATE_FENCE_RDBAR = 26;
        private const int EQ_TEMPLATE_FENCE_ANGLE_BRACE = 27;
        private const int EQ_TEMPLATE_FENCE_BRACE_ANGLE = 28;
        private const int EQ_TEMPLATE_FENCE_ANGLE_BRACE_ANGLE = 29;
        private const int EQ_TEMPLATE_FENCE_L_ARC_R = 30;
        /// <summary>
        /// The combined fraction and radical sequence 0 to 8 again, value for value with
        /// EQ_FRACTION_STACKED through EQ_RADICAL_DIVISION_QUOTIENT.
        /// </summary>
        private const int EQ_TEMPLATE_RADICAL_FRACTION = 0;
        private const int EQ_TEMPLATE_RADICAL_SFRACTION = 1;
        private const int EQ_TEMPLATE_RADICAL_DIAGONAL = 2;
        private const int EQ_TEMPLATE_RADICAL_SDIAGONAL = 3;
        private const int EQ_TEMPLATE_RADICAL_SLASH = 4;
        private const int EQ_TEMPLATE_RADICAL_SQUAREROOT = 5;
        private const int EQ_TEMPLATE_RADICAL_NROOT = 6;
        private const int EQ_TEMPLATE_RADICAL_DIVISION = 7;
        private const int EQ_TEMPLATE_RADICAL_QUOTIENT = 8;
        /// <summary>
        /// The same values, 0 to 14, as EQ_SUPER_RIGHT through EQ_LARGE_OVER_UNDER, with the same
        /// plus-3, plus-9 and plus-6 offsets between groups.
        /// </summary>
        private const int EQ_TEMPLATE_SUBSCRIPT_SUPERSCRIPT = 0;
        private const int EQ_TEMPLATE_SUBSCRIPT_SUBSCRIPT = 1;
        private const int EQ_TEMPLATE_SUBSCRIPT_SUPER_SUB = 2;
        private const int EQ_TEMPLATE_SUBSCRIPT_LEFT_SUPER = 3;
        private const int EQ_TEMPLATE_SUBSCRIPT_LEFT_SUB = 4;
        private const int EQ_TEMPLATE_SUBSCRIPT_LEFT_SUPER_SUB = 5;
        private const int EQ_TEMPLATE_SUBSCRIPT_OVERSCRIPT = 6;
        private const int EQ_TEMPLATE_SUBSCRIPT_UNDERSCRIPT = 7;
        private const int EQ_TEMPLATE_SUBSCRIPT_OVERUNDER = 8;
        private const int EQ_TEMPLATE_SUBSCRIPT_LARGE_SUPER = 9;
        private const int EQ_TEMPLATE_SUBSCRIPT_LARGE_SUB = 10;
        private const int EQ_TEMPLATE_SUBSCRIPT_LARGE_SUPER_SUB = 11;
        private const int EQ_TEMPLATE_SUBSCRIPT_LARGE_OVER = 12;
        private const int EQ_TEMPLATE_SUBSCRIPT_LARGE_UNDER = 13;
        private const int EQ_TEMPLATE_SUBSCRIPT_LARGE_OVERUNDER = 14;
        /// <summary>
        /// The same values, 0 to 4, as the EQ_SUMMATION_ codes.
        /// </summary>
        private const int EQ_TEMPLATE_SUMMATION_NONE = 0;
        private const int EQ_TEMPLATE_SUMMATION_UNDERSCRIPT = 1;
        private const int EQ_TEMPLATE_SUMMATION_OVERUNDER = 2;
        private const int EQ_TEMPLATE_SUMMATION_SUBSCRIPT = 3;
        private const int EQ_TEMPLATE_SUMMATION_SUPER_SUB = 4;
        /// <summary>
        /// The same values, 0 to 19, as the EQ_INTEGRAL_ codes, keeping the runs of three from 5
        /// on.
        /// </summary>
        private const int EQ_TEMPLATE_INTEGRAL_NONE = 0;
        private const int EQ_TEMPLATE_INTEGRAL_OVERUNDER = 1;
        private const int EQ_TEMPLATE_INTEGRAL_SUPER_SUB = 2;
        private const int EQ_TEMPLATE_INTEGRAL_UNDERSCRIPT = 3;
        private const int EQ_TEMPLATE_INTEGRAL_SUBSCRIPT = 4;
        private const int EQ_TEMPLATE_INTEGRAL_DOUBLE = 5;
        private const int EQ_TEMPLATE_INTEGRAL_DOUBLE_UNDERSCRIPT = 6;
        private const int EQ_TEMPLATE_INTEGRAL_DOUBLE_SUBSCRIPT = 7;
        private const int EQ_TEMPLATE_INTEGRAL_TRIPLE = 8;
        private const int EQ_TEMPLATE_INTEGRAL_TRIPLE_UNDERSCRIPT = 9;
        private const int EQ_TEMPLATE_INTEGRAL_TRIPLE_SUBSCRIPT = 10;
        private const int EQ_TEMPLATE_INTEGRAL_CONTOUR = 11;
        private const int EQ_TEMPLATE_INTEGRAL_CONTOUR_UNDERSCRIPT = 12;
        private const int EQ_TEMPLATE_INTEGRAL_CONTOUR_SUBSCRIPT = 13;
        private const int EQ_TEMPLATE_INTEGRAL_AREA = 14;
        private const int EQ_TEMPLATE_INTEGRAL_AREA_UNDERSCRIPT = 15;
        private const int EQ_TEMPLATE_INTEGRAL_AREA_SUBSCRIPT = 16;
        private const int EQ_TEMPLATE_INTEGRAL_VOLUME = 17;
        private const int EQ_TEMPLATE_INTEGRAL_VOLUME_UNDERSCRIPT = 18;
        private const int EQ_TEMPLATE_INTEGRAL_VOLUME_SUBSCRIPT = 19;
        /// <summary>
        /// The same values, 0 to 3, as the overbar and underbar codes.
        /// </summary>
        private const int EQ_TEMPLATE_LINE_SIMPLE = 0;
        private const int EQ_TEMPLATE_LINE_DOUBLE = 1;
        private const int EQ_TEMPLATE_LINE_UNDERSCRIPT_1 = 2;
        private const int EQ_TEMPLATE_LINE_UNDERSCRIPT_2 = 3;
        /// <summary>
        /// The same values, 0 to 7, as the EQ_ARROW_ and EQ_SMALL_ARROW_ codes.
        /// </summary>
        private const int EQ_TEMPLATE_ARROW_UNDERSCRIPT_RIGHT = 0;
        private const int EQ_TEMPLATE_ARROW_UNDERSCRIPT_LEFT = 1;
        private const int EQ_TEMPLATE_ARROW_UNDERSCRIPT_BOTH = 2;
        private const int EQ_TEMPLATE_ARROW_OVERSCRIPT_RIGHT = 3;
        private const int EQ_TEMPLATE_ARROW_OVERSCRIPT_LEFT = 4;
        private const int EQ_TEMPLATE_ARROW_OVERSCRIPT_BOTH = 5;
        private const int EQ_TEMPLATE_ARROW_SMALL_RIGHT = 6;
        private const int EQ_TEMPLATE_ARROW_SMALL_BOTH = 7;
        /// <summary>
        /// Shorter aliases of embellishment codes with equal values; for example, EQ_EMBELL_STROKE
        /// and EQ_EMBELL_STRIKE_THRU are both 14, and EQ_EMBELL_CIRCUMFLEX and EQ_EMBELL_HAT are
        /// both 24.
        /// </summary>
        private const int EQ_EMBELL_STROKE = 14;
        private const int EQ_EMBELL_DPRIME = 17;
        private const int EQ_EMBELL_TPRIME = 18;
        private const int EQ_EMBELL_DDOT = 21;
        private const int EQ_EMBELL_TDOT = 22;
        private const int EQ_EMBELL_BAR = 23;
        private const int EQ_EMBELL_CIRCUMFLEX = 24;
        private const int EQ_EMBELL_RARROW = 26;
        private const int EQ_EMBELL_LARROW = 27;
        private const int EQ_EMBELL_DARROW = 28;
        private const int EQ_EMBELL_RHARPOON = 29;
        private const int EQ_EMBELL_LHARPOON = 30;
        private const int EQ_EMBELL_BPRIME = 33;
        private const int EQ_EMBELL_QUESTION = 34;
        /// <summary>
        /// These reuse 4 to 8, the values of EQ_CODE_ZERO_SPACE through EQ_CODE_EM_SPACE, which lie
        /// below the 13 to 34 embellishment range.
        /// </summary>
        private const int EQ_EMBELL_ZERO = 4;
        private const int EQ_EMBELL_POINT = 5;
        private const int EQ_EMBELL_THIN = 6;
        private const int EQ_EMBELL_THICK = 7;
        private const int EQ_EMBELL_EM = 8;
        /// <summary>
        /// These equal EQ_MATRIX_LINE_SINGLE through EQ_MATRIX_LINE_DOTTED; there is no border
        /// alias for 0.
        /// </summary>
        private const int EQ_BORDER_SINGLE = 1;
        private const int EQ_BORDER_DOUBLE = 2;
        private const int EQ_BORDER_DASH = 3;
        private const int EQ_BORDER_DOT = 4;
        /// <summary>
        /// Zero-based, non-negative counterparts of style classes -1 to -8: each equals minus the
        /// EQ_STYLE_ value, minus one. For example, EQ_STYLE_SYMBOL -6 gives 6 - 1 = 5, which is
        /// EQ_FT_SYMBOL. EQ_STYLE_PRIVATE and the styles below it have no counterpart here.
        /// </summary>
        private const int EQ_FT_TEXT = 0;
        private const int EQ_FT_FUNCTION = 1;
        private const int EQ_FT_VARIABLE = 2;
        private const int EQ_FT_GREEK_LC = 3;
        private const int EQ_FT_GREEK_UC = 4;
        private const int EQ_FT_SYMBOL = 5;
        private const int EQ_FT_MATRIX = 6;
        private const int EQ_FT_NUMERIC = 7;
        /// <summary>
        /// Each equals minus the EQ_SIZE_ value, minus one, over -1 to -5. EQ_SIZE_SYMBOL -4 gives
        /// 3, EQ_PS_SYMBOL, and EQ_SIZE_FULL -1 gives 0, EQ_PS_DEFAULT. EQ_SIZE_DEFAULT (0) would
        /// give -1, which no EQ_PS_ code holds.
        /// </summary>
        private const int EQ_PS_DEFAULT = 0;
        private const int EQ_PS_SUBSCRIPT = 1;
        private const int EQ_PS_SMALL = 2;
        private const int EQ_PS_SYMBOL = 3;
        private const int EQ_PS_SMALL_SYMBOL = 4;
        #endregion
    }
}
