using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        #region Constants
        /// <summary>
        /// Device resolution in pixels per inch. With TWIPS_PER_INCH it gives 1440 / 96 = 15 twips
        /// per pixel, so 720 twips (half an inch) maps to 48 pixels. Changing it rescales every
        /// twip-based measurement drawn into the bitmap.
        /// </summary>
        private const int DevConvert = 96;
        /// <summary>
        /// Matches the spacing indices EQ_SPACING_LINE (0) through EQ_SPACING_PRIME_HEIGHT (18),
        /// which is 19 entries. A new spacing index must raise this count, or a table sized by it
        /// will be one short.
        /// </summary>
        private const int EQ_Num_DEFAULT_SPACING = 19;
        private const int EQ_Num_DEFAULT_STYLES = 9;
        private const int EQ_Num_DEFAULT_SIZES = 5;
        /// <summary>
        /// A negative master value marks a template, and zero marks a pile. Both are checked
        /// against the master field.
        /// </summary>
        private const int EQ_MASTER_TEMPLATE = -1;
        private const int EQ_MASTER_PILE = 0;
        private const int EQ_SIZE_DEFAULT = 0;
        /// <summary>
        /// Size codes run zero or negative (default 0, full -1, subscript -2, subsubscript -3,
        /// symbol -4, subsymbol -5). They overlap the negative EQ_STYLE_* codes numerically, so a
        /// size and a style must never be stored in the same field without knowing which one it is.
        /// </summary>
        private const int EQ_SIZE_FULL = -1;
        /// <summary>
        /// A zero code ends a slot, so zero cannot be used as a drawable character code.
        /// </summary>
        private const int EQ_CODE_END_OF_SLOT = 0;
        private const int EQ_CODE_CARRIAGE_RETURN = 13;
        /// <summary>
        /// Horizontal alignments take 0 to 4. Vertical alignments continue at 5 to 7, so the two
        /// sets do not overlap.
        /// </summary>
        private const int EQ_ALIGN_LEFT = 0;
        private const int EQ_ALIGN_CENTER = 1;
        private const int EQ_ALIGN_RIGHT = 2;
        private const int EQ_ALIGN_EQUALS = 3;
        private const int EQ_ALIGN_DECIMAL = 4;
        /// <summary>
        /// Pile alignments: none (slots flush left), centred, and following the decimal point.
        /// </summary>
        private const int EQ_ALIGN_NONE = -1;
        private const int EQ_ALIGN_CENTERED = EQ_ALIGN_CENTER;
        private const int EQ_ALIGN_FOLLOWING = EQ_ALIGN_DECIMAL;
        /// <summary>
        /// The twip unit is 1/20 point, so 1440 per inch. Measurements converted with DevConvert
        /// must use these same two values, or sizes drift between layout and drawing.
        /// </summary>
        private const int TWIPS_PER_INCH = 1440;
        /// <summary>
        /// Pile flag bits 0x10 and 0x20 do not overlap the internal EQ_FLAGS_* bits (0x1 to 0x8),
        /// so all of them can share one long without clashing. Any new bit must avoid 0x1 through
        /// 0x20.
        /// </summary>
        private const long EQ_PILE_IS_LIMIT = 0x10L;
        private const long EQ_PILE_ALWAYS_DESCENT = 0x20L;
        /// <summary>
        /// Style codes are negative (-1 to -11). They take the same numbers as the negative size
        /// codes, so read them only where a style is expected.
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
        private const int EQ_STYLE_MATH = -11;
        /// <summary>
        /// Recalculation flags are single bits (1, 2, 4, 8) meant to be combined. EQF_NONE (0)
        /// requests nothing.
        /// </summary>
        private const int EQF_NONE = 0;
        private const int EQF_STYLE = 1;
        private const int EQF_SIZE = 2;
        private const int EQF_RECALC = 4;
        private const int EQF_REDRAW = 8;
        /// <summary>
        /// Sets all 16 low bits, so it includes every single EQF_* flag above and any later one
        /// below 0x10000.
        /// </summary>
        private const int EQF_ALL = 0xFFFF;
        /// <summary>
        /// Whole-number zoom factors (1x, 2x, 4x). They are multipliers, not percentages.
        /// </summary>
        private const int EQ_ZOOM_100 = 1;
        private const int EQ_ZOOM_200 = 2;
        private const int EQ_ZOOM_400 = 4;
        /// <summary>
        /// These are the GDI LOGFONT character-set byte values. They must keep those exact numbers,
        /// because they are passed through to font creation.
        /// </summary>
        private const byte ANSI_CHARSET = 0;
        private const byte DEFAULT_CHARSET = 1;
        private const byte SYMBOL_CHARSET = 2;
        private const byte SHIFTJIS_CHARSET = 128;
        private const byte HANGEUL_CHARSET = 129;
        /// <summary>
        /// Duplicate spelling of HANGEUL_CHARSET with the same value 129.
        /// </summary>
        private const byte HANGUL_CHARSET = 129;
        private const byte GB2312_CHARSET = 134;
        private const byte CHINESEBIG5_CHARSET = 136;
        private const byte OEM_CHARSET = 255;
        private const int EQ_CODE_TEMPLATE = 1;
        //spacing types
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
        //precision
        private const int OUT_DEFAULT_PRECIS = 0;
        private const int OUT_STRING_PRECIS = 1;
        private const int OUT_CHARACTER_PRECIS = 2;
        private const int OUT_STROKE_PRECIS = 3;
        private const int OUT_TT_PRECIS = 4;
        private const int OUT_DEVICE_PRECIS = 5;
        private const int OUT_RASTER_PRECIS = 6;
        private const int OUT_TT_ONLY_PRECIS = 7;
        private const int OUT_OUTLINE_PRECIS = 8;
        private const int OUT_SCREEN_OUTLINE_PRECIS = 9;
        private const int OUT_PS_ONLY_PRECIS = 10;
        /// <summary>
        /// These are the GDI font weights in steps of 100. FW_NORMAL (400) and FW_BOLD (700) are
        /// the usual regular and bold weights.
        /// </summary>
        private const int FW_DONTCARE = 0;
        private const int FW_THIN = 100;
        private const int FW_EXTRALIGHT = 200;
        private const int FW_LIGHT = 300;
        private const int FW_NORMAL = 400;
        private const int FW_MEDIUM = 500;
        private const int FW_SEMIBOLD = 600;
        private const int FW_BOLD = 700;
        private const int FW_EXTRABOLD = 800;
        private const int FW_HEAVY = 900;
        /// <summary>
        /// 32767 is the largest 16-bit signed value, the same as SHRT_MAX and EQ_STYLE_NONE. It
        /// works as a "no size" marker because no real size code reaches it. Comparisons against
        /// SHRT_MAX will also match this marker.
        /// </summary>
        private const int EQ_SIZE_NONE = 32767;
        private const int SHRT_MAX = 32767;
        /// <summary>
        /// Hard capacity limits. Input past these counts has to be rejected or cut off before it is
        /// stored.
        /// </summary>
        private const int EQ_MAX_CHARACTERS = 10000;
        private const int EQ_MAX_TEMPLATES = 1000;
        private const int EQ_MAX_PILES = 1000;
        private const int EQ_MAX_SLOTS = 1000;
        /// <summary>
        /// Caps a matrix at 12 by 12 cells.
        /// </summary>
        private const int EQ_MAX_MATRIX_ROWS = 12;
        private const int EQ_MAX_MATRIX_COLUMNS = 12;
        /// <summary>
        /// 26 is two more than the 12 + 12 rows and columns. Size any line table from this
        /// constant, not from the row and column limits.
        /// </summary>
        private const int EQ_MAX_MATRIX_LINES = 26;
        /// <summary>
        /// The limit excludes a terminating character, which is why the buffer sizes add one per
        /// name.
        /// </summary>
        private const int EQ_MAX_FONTNAME_LEN = 31;
        private const int EQ_MAX_OTHERSTYLES = 50;
        private const int EQ_MAX_STYLERUNS = 250;
        private const int EQ_MAX_VARIABLES = 100;
        private const int EQ_MAX_SHAPES = 50;
        /// <summary>
        /// Equals EQ_Num_DEFAULT_STYLES * (EQ_MAX_FONTNAME_LEN + 1) = 9 * 32 = 288. That is room
        /// for nine names of up to 31 characters, each with a terminator. Keep the three values in
        /// step.
        /// </summary>
        private const int EQ_MAX_FONTNAME_BUFFER = 288;
        private const int EQ_MAX_VARIABLENAME_LEN = 20;
        private const int EQ_MAX_VARIABLETEXT_LEN = 200;
        //** Command codes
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
        /* arrow types */
        private const int EQ_ARROW_LEFT = 0;
        private const int EQ_ARROW_MIDDLE = 1;
        private const int EQ_ARROW_RIGHT = 2;
        /// <summary>
        /// Counts only the three arrow positions 0 to 2. The small-arrow codes (6, 7) fall outside
        /// this count.
        /// </summary>
        private const int EQ_MAX_ARROW_TYPES = 3;
        private const int EQ_SMALL_ARROW_RIGHT = 6;
        private const int EQ_SMALL_ARROW_BOTH = 7;
        //** Style Size Constants
        private const int EQ_SIZE_SUBSCRIPT = -2;      // 2pt smaller than Default
        private const int EQ_SIZE_SUBSUBSCRIPT = -3;      // 4pt smaller than Default
        //** Moving Space Parameters
        private const int EQ_SPACE_TEXT = 3;                  /* negative text spacing      */
        private const int EQ_SPACE_FUNCTION = 5;                  /* negative function spacing  */
        /* arrow types */
        private const int EQ_ARROW_UNDER_RIGHT = 0;
        private const int EQ_ARROW_UNDER_LEFT = 1;
        private const int EQ_ARROW_UNDER_BOTH = 2;
        private const int EQ_ARROW_OVER_RIGHT = 3;
        private const int EQ_ARROW_OVER_LEFT = 4;
        //** Template Types
        private const int EQ_TEMPLATE_FENCE = 0;   //Left/right bracketing (delimiters are expandable)
        private const int EQ_TEMPLATE_RADICAL = 1;   //Radical (root signs) and division symbols
        private const int EQ_TEMPLATE_SUBSCRIPT = 2;    //Template containing superscripts, subscripts, center
        private const int EQ_TEMPLATE_SUMMATION = 3;  //Large operators with optional limits
        private const int EQ_TEMPLATE_INTEGRAL = 4;   //Integrals and integral variationsOvals
        private const int EQ_TEMPLATE_LINES = 5;   //Templates containing lines/arrows
        private const int EQ_TEMPLATE_ARROWS = 6;   //Templates containing under/over arrows
        private const int EQ_TEMPLATE_SETS = 7;   //Templates that contain integral signs used for set notation
        private const int EQ_TEMPLATE_MATRIX = 8;    //Matrix Template
        //** Pile Element Codes
        private const int EQ_CODE_STYLECHANGE = 9;  //Single character string  */
        private const int EQ_CODE_VARIABLE = 10;  //For variable string substitution
        private const int EQ_CODE_SHAPE = 11; //for basic shapes such as triangle, parallelogram
        //** Integral Size Constants
        private const int EQ_INTEGRAL_IND_NONE = 0;   //integral size is calculated automatically
        private const int EQ_INTEGRAL_AREA_NONE = 14;   //area integral
        private const int EQ_INTEGRAL_AREA_UNDER = 15;   //Area integral with under limits
        private const int EQ_INTEGRAL_AREA_SUB = 16;   //area integral with subscript/superscript limits
        private const int EQ_INTEGRAL_VOLUME_NONE = 17;     //Volume Integral
        private const int EQ_INTEGRAL_VOLUME_UNDER = 18;   //Volume integral with under limits
        private const int EQ_INTEGRAL_VOLUME_SUB = 19;   //Volume integral with subscript/superscript limits
        private const int EQ_INTEGRAL_DEF_OVER_UNDER = 1;   // definite integrals with over/under limits
        private const int EQ_INTEGRAL_DEF_SUB_SUPER = 2;   // definite integrals with sub/superscript limits
        private const int EQ_INTEGRAL_DOUBLE_NONE = 5;     //double integral
        private const int EQ_INTEGRAL_CONTOUR_NONE = 11;    //contour Integral
        private const int EQ_INTEGRAL_CONTOUR_UNDER = 12;   //Contour integral with under limits
        private const int EQ_INTEGRAL_CONTOUR_SUB = 13;    //Contour integral with subscript/superscript limits
        private const int EQ_INTEGRAL_DOUBLE_UNDER = 6;   //double integrals with under limits
        private const int EQ_INTEGRAL_DOUBLE_SUB = 7;   //double integrals with subscript/superscript limits
        private const int EQ_INTEGRAL_TRIPLE_NONE = 8;   //triple integrals
        private const int EQ_INTEGRAL_TRIPLE_UNDER = 9;   //triple integrals with under limits
        private const int EQ_INTEGRAL_TRIPLE_SUB = 10;    //triple integrals with subscript/superscript limits
        private const int EQ_INTEGRAL_UNDER = 3;    //single integrals with under limits
        private const int EQ_INTEGRAL_SUB = 4;    //single integrals with subscript/superscript limits
        private const int EQ_INTEGRAL_OVAL_SIZE = 5;    //Use the size of a small integral for contour symbol overlay
        //** Integral symbol codes
        private const int EQ_CODE_MINUS = 45;     //bar size of minus sign
        /// <summary>
        /// Shares 216 with EQ_CODE_LOGICALNOT. Which symbol is meant depends on the font or
        /// template in use, not on the number alone.
        /// </summary>
        private const int EQ_CODE_CONTOURINTEGRAL = 216;
        private const int EQ_CODE_INTEGRAL = 242;    //The size of Symbol font only
        //** Shape Template codes
        private const int EQ_SHAPE_TRIANGLE = 0;     //the triangle
        private const int EQ_SHAPE_PARALLELOGRAM = 1;     //the parallelogram
        private const int EQ_SHAPE_SQUARE = 2;     //the square
        private const int EQ_SHAPE_CIRCLE = 3;     //the circle
        private const int EQ_SHAPE_CIRCLEDOT = 4;     //the dot within a circle
        //** Summation template codes
        private const int EQ_SUMMATION_VARIATIONS = 5;  //Total number of summation template types
        private const int EQ_SUMMATION = 0;  //Summation
        private const int EQ_PRODUCT = 1;
        private const int EQ_COPRODUCT = 2;
        private const int EQ_INTERSECTION = 3;
        private const int EQ_UNION = 4;
        private const int EQ_CODE_SUMMATION = 229;  //Summation symbol (Size of Symbol font)
        private const int EQ_CODE_PRODUCT = 213;  //The size of Symbol font
        private const int EQ_CODE_UNION = 167;  //The size of Symbol font
        private const int EQ_CODE_INTERSECTION = 168;  //The size of Symbol font
        private const int EQ_CODE_COPRODUCT = 169;  //The size of Symbol font
        private const int EQ_SUMMATION_NO_LIMITS = 0;  //Symbol with no limits
        private const int EQ_SUMMATION_UNDER_LIMIT = 1;  //Symbol with under limit
        private const int EQ_SUMMATION_UNDER_OVER_LIMIT = 2;  //Symbol with under and over limits
        private const int EQ_SUMMATION_SUB_LIMIT = 3;  //Symbol with subscript limit
        private const int EQ_SUMMATION_SUB_SUPER_LIMIT = 4;  //symbol with sub and super limits
        //** Style Size Constants
        private const int EQ_SIZE_SYMBOL = -4;        // Size of Symbol font (Default - Size)
        private const int EQ_SIZE_SUBSYMBOL = -5;        // 2pt smaller than Symbol font (Default - 4pt)
        //** Botd Template Code
        private const int EQ_OVERBAR_SINGLE = 0;  //single line over symbol
        private const int EQ_OVERBAR_DOUBLE = 1;  //Double line over symbol
        private const int EQ_UNDERBAR_SINGLE = 2;  //single line under symbol
        private const int EQ_UNDERBAR_DOUBLE = 3;  //Double line under symbol
        //** Style codes
        private const int EQ_STYLE_NONE = 32767;    // shouldn't ever get this value
        //** Radical Template codes
        private const int EQ_DIAGONAL_RISE = 3;
        private const int EQ_DIAGONAL_RUN = 2;
        /// <summary>
        /// A 3:1 slope, steeper than the diagonal fraction stroke.
        /// </summary>
        private const int EQ_SLASH_RISE = 3;
        private const int EQ_SLASH_RUN = 1;
        /// <summary>
        /// Used as a numerator/denominator pair, giving a 3/2 ratio. Integer code should multiply
        /// before dividing to avoid truncation.
        /// </summary>
        private const int DIVISION_WIDTH_NUMERATOR = 3;
        private const int DIVISION_WIDTH_DENOM = 2;
        /// <summary>
        /// A 6/2 pair, giving a ratio of 3. Keep numerator and denominator together when tuning.
        /// </summary>
        private const int RADICAL_WIDTH_NUMERATOR = 6;
        private const int RADICAL_WIDTH_DENOM = 2;
        /// <summary>
        /// Point count for the radical outline. Any point array for the sign must be at least this
        /// long.
        /// </summary>
        private const int Num_RADICAL_POINTS = 5;
        private const int RADICAL_WIDTH = 2;
        private const int EQ_FRACTION_STACKED = 0; //stacked fraction with default sizes
        private const int EQ_FRACTION_SUB_STACKED = 1; //stacked fraction with sub/sub sizes
        private const int EQ_FRACTION_DIAGONAL = 2;  //nclined fraction with default sizes
        private const int EQ_FRACTION_SUB_DIAGONAL = 3;  //inclined fraction with sub/sub sizes
        private const int EQ_FRACTION_SLASHED = 4;  //slashed fraction with default sublines
        private const int EQ_RADICAL_SQUARE_ROOT = 5; //square root sign
        private const int EQ_RADICAL_NTH_ROOT = 6; //N'th root sign
        private const int EQ_RADICAL_DIVISION = 7; //division lines
        private const int EQ_RADICAL_DIVISION_QUOTIENT = 8; //division lines and quotient template
        //** Font Styles
        private const int EQ_CODE_LCALPHA = 97;
        private const int EQ_CODE_LCBETA = 98;
        private const int EQ_CODE_LCCHI = 99;
        private const int EQ_CODE_LCDELTA = 100;
        private const int EQ_CODE_LCEPSILON = 101;
        private const int EQ_CODE_LCPHI = 102;
        private const int EQ_CODE_LCGAMMA = 103;
        private const int EQ_CODE_LCETA = 104;
        private const int EQ_CODE_LCIOTA = 105;
        private const int EQ_CODE_LCALTPHI = 106;
        private const int EQ_CODE_LCKAPPA = 107;
        private const int EQ_CODE_LCLAMBDA = 108;
        private const int EQ_CODE_LCMU = 109;
        private const int EQ_CODE_LCNU = 110;
        private const int EQ_CODE_LCOMICRON = 111;
        private const int EQ_CODE_LCPI = 112;
        private const int EQ_CODE_LCTHETA = 113;
        private const int EQ_CODE_LCRHO = 114;
        private const int EQ_CODE_LCSIGMA = 115;
        private const int EQ_CODE_LCTAU = 116;
        private const int EQ_CODE_LCUPSILON = 117;
        private const int EQ_CODE_LCALTOMEGA = 118;
        private const int EQ_CODE_LCOMEGA = 119;
        private const int EQ_CODE_LCXI = 120;
        private const int EQ_CODE_LCPSI = 121;
        private const int EQ_CODE_LCZETA = 122;
        private const int EQ_CODE_LEFTBRACE = 123;
        private const int EQ_CODE_VERTBAR = 124;
        private const int EQ_CODE_RIGHTBRACE = 125;
        private const int EQ_CODE_SIMILARTO = 126;
        private const int EQ_CODE_DOUBLEVERTBAR = 128;
        private const int EQ_CODE_FOURIERTRANSFORM = 129;
        private const int EQ_CODE_LAPLACETRANSFORM = 130;
        //** Private Symbol Character Constants
        private const int EQ_CODE_ALTTHETA = 74;
        private const int EQ_CODE_ALTSIGMA = 86;
        //** EZEQ Template Types
        private const int EQ_OVER = 6; //Overstrike template maximum line types = 1
        private const int EQ_LARGE_SUPER = 9; //Over size limit create max line types = 3;
        //** Superscript Types
        private const int EQ_SUPER_RIGHT = 0;
        private const int EQ_SUB_RIGHT = 1;
        private const int EQ_SUPER_SUB_RIGHT = 2;
        private const int EQ_SUPER_LEFT = 3;
        private const int EQ_SUB_LEFT = 4;
        private const int EQ_SUPER_SUB_LEFT = 5;
        //** Overstrike template types
        private const int EQ_UNDER = 7; //under limit template              maximum line types = 2
        private const int EQ_OVER_UNDER = 8; //over/under limit template       maximum line types = 4
        private const int EQ_LARGE_SUB = 10; //Under size limit sub lines types = 1;
        private const int EQ_LARGE_SUPER_SUB = 11; //Over size limit sub lines types = 3;
        private const int EQ_LARGE_OVER = 12; //Overstrike template maximum line types = 1
        private const int EQ_LARGE_UNDER = 13; //under limit template              maximum line types = 2
        private const int EQ_LARGE_OVER_UNDER = 14; //over/under limit template       maximum line types = 4
        //** Moving spaces types
        private const int EQ_SPACE_RIGHTFENCE = 1; //fence space to right           positive space
        private const int EQ_SPACE_SPACE = 9; //special spaces
        //** Embellishment codes
        private const int EQ_CODE_TRIPLEPRIME = 48; //code = 30 in the Iconic font
        private const int EQ_CODE_TRIPLEDOT = 131; //Diacritical marks font character code
        private const int EQ_CODE_DOUBLEDOT = 132; //Diacritical marks font character code
        private const int EQ_CODE_SINGLEDOT = 133; //Diacritical marks font character code
        private const int EQ_CODE_HAT = 56;  //Diacritical marks font character code
        private const int EQ_CODE_BACKPRIME = 57; //Diacritical marks font character code
        private const int EQ_CODE_TILDE = 137; //Diacritical marks font character code
        private const int EQ_CODE_OVERBAR = 134;  //Line drawing character
        private const int EQ_CODE_SMRIGHTARROW = 138; //Diacritical marks font character code
        private const int EQ_CODE_SMLEFTARROW = 139; //Diacritical marks font character code
        private const int EQ_CODE_SMBOTHARROW = 140; //Diacritical marks font character code
        private const int EQ_CODE_RIGHTHARPOON = 141; //Diacritical marks font character code
        private const int EQ_CODE_LEFTHARPOON = 142; //Diacritical marks font character code
        private const int EQ_CODE_FROWN = 143; //Diacritical marks font character code
        private const int EQ_CODE_SMILE = 144; //Diacritical marks font character code
        private const int EQ_CODE_QUESTIONMARK = 63; //iconic font 3 has a '?'
        //** EZEQ Embellishment Types
        private const int EQ_EMBELL_NONE = 13; //no embellishment
        private const int EQ_EMBELL_STRIKE_THRU = 14;  //strike thru embellishment
        private const int EQ_EMBELL_SLASH = 15;  //slash embellishment
        // embellishment types
        private const int EQ_EMBELL_PRIME = 16; // '    single Prime
        private const int EQ_EMBELL_DOUBLE_PRIME = 17; // ''    double prime
        private const int EQ_EMBELL_TRIPLE_PRIME = 18; // '''    triple prime
        private const int EQ_EMBELL_STAR = 19; // *    star
        private const int EQ_EMBELL_DOT = 20; // .    single dot
        private const int EQ_EMBELL_DOUBLE_DOT = 21; // ..     double dot
        private const int EQ_EMBELL_TRIPLE_DOT = 22; // ...    triple dot
        private const int EQ_EMBELL_OVERBAR = 23; // --    overbar
        private const int EQ_EMBELL_HAT = 24; // ^    hat
        private const int EQ_EMBELL_TILDE = 25; // ~    tilde
        private const int EQ_EMBELL_RIGHT_ARROW = 26; // ->    right arrow
        private const int EQ_EMBELL_LEFT_ARROW = 27; // <-    left arrow
        private const int EQ_EMBELL_BOTH_ARROW = 28; // <->    left & right arrows
        private const int EQ_EMBELL_RIGHT_HARPOON = 29; // -->    right harpoon
        private const int EQ_EMBELL_LEFT_HARPOON = 30; // <--    left harpoon
        private const int EQ_EMBELL_FROWN = 31; // (     frown
        private const int EQ_EMBELL_SMILE = 32; // )     smile
        private const int EQ_EMBELL_BACK_PRIME = 33; // `     back prime
        private const int EQ_EMBELL_QUESTION_MARK = 34; // ?     question
        private const int EQ_CODE_EMBELLISHMENT = 3;  /* EQ embelishment */
        private const int EQ_CODE_ALIGNMENT = 2;  /* EQ alignment    */
        // alignment stuff
        private const int SHRT_MIN = -32768;
        /* Flags used internally only. */
        private const long EQ_FLAGS_BEFORETEXT = 0x0001;
        private const long EQ_FLAGS_INTEXT = 0x0002;
        private const long EQ_FLAGS_INFUNCTION = 0x0004;
        private const long EQ_FLAGS_BEFOREFUNCTION = 0x0008;
        //** Special Character Constants for Character Spacing
        private const int EQ_CODE_ZERO_SPACE = 4;
        private const int EQ_CODE_POINT_SPACE = 5;
        private const int EQ_CODE_THIN_SPACE = 6;
        private const int EQ_CODE_THICK_SPACE = 7;
        private const int EQ_CODE_EM_SPACE = 8;
        private const int EQ_CODE_SPACE = 32;
        private const int WPCHAR_ENDASH = 150;
        //Left Margin
        private const int EQ_LEFT_MARGIN = 5;
        private const int EQ_TOP_MARGIN = 5;
        /// <summary>
        /// 32 is also EQ_CODE_SPACE. Code that checks fence sides must not be given a character
        /// code.
        /// </summary>
        public const int FENCE_SIDE_NONE = 32;
        public const int Num_IN_SIDE = 4;
        public const int MAX_FENCES = 3;
        //** Fence types
        private const int EQ_FENCE_PARENTHESIS = 0;  /* ( ) - in all fonts                */
        private const int EQ_FENCE_BRACKETS = 1;  /* [ ] - in all fonts                */
        private const int EQ_FENCE_BRACES = 2;  /* { } - in all fonts                */
        private const int EQ_FENCE_ANGLE = 3;  /* < > - in all fonts                */
        private const int EQ_FENCE_SINGLE_VERTICAL = 4;  /* | | - in all fonts                */
        private const int EQ_FENCE_DOUBLE_VERTICAL = 5;  /* || || - in  all fonts                */
        private const int EQ_FENCE_FLOOR_BRACKETS = 6;  /* | | - in Math 2                    */
        private const int EQ_FENCE_CEILING_BRACKETS = 7;  /* | | - in Math 2                    */
        private const int EQ_FENCE_LEFT_BRACKETS = 8;  /* | | - in Math 2                    */
        private const int EQ_FENCE_RIGHT_BRACKETS = 9;  /* | | - in Math 2                    */
        private const int EQ_FENCE_OUT_BRACKETS = 10;  /* | | - in Math 2                    */
        private const int EQ_FENCE_BRACKET_PAREN = 11;  /* |( - in Math 2                    */
        private const int EQ_FENCE_PAREN_BRACKET = 12;  /* )| - in Math 2                    */
        private const int EQ_FENCE_TOP_PAREN = 13;  /* top paren - in Math 2, 3            */
        private const int EQ_FENCE_BOTTOM_PAREN = 14;  /* bottom paren - in Math 2, 3        */
        private const int EQ_FENCE_LEFT_PAREN = 15;  /* left paren - in Math 2, 3        */
        private const int EQ_FENCE_RIGHT_PAREN = 16;  /* right paren - in Math 2, 3        */
        private const int EQ_FENCE_LEFT_BRACKET = 17;  /* left bracket - in Math 3            */
        private const int EQ_FENCE_RIGHT_BRACKET = 18;  /* right bracket - in Math 3        */
        private const int EQ_FENCE_LEFT_BRACE = 19;  /* left brace - in Math 3            */
        private const int EQ_FENCE_RIGHT_BRACE = 20;  /* right brace - in Math 3            */
        private const int EQ_FENCE_LEFT_ANGLE = 21;  /* left angle - in Math 3            */
        private const int EQ_FENCE_RIGHT_ANGLE = 22;  /* right angle - in Math 3            */
        private const int EQ_FENCE_LEFT_SINGLE = 23;  /* left single vertical - in Math 3    */
        private const int EQ_FENCE_RIGHT_SINGLE = 24;  /* right single vertical - in Math 3*/
        private const int EQ_FENCE_LEFT_DOUBLE = 25;  /* left double vertical - in Math 3    */
        private const int EQ_FENCE_RIGHT_DOUBLE = 26;  /* right double vertical - in Math 3*/
        private const int EQ_FENCE_SINGLE_ANGLE = 27;  /* < | - in Math 3                    */
        private const int EQ_FENCE_ANGLE_SINGLE = 28;  /* | > - in Math 3                    */
        private const int EQ_FENCE_ANGLE_SINGLE_ANGLE = 29;  /* <|> - in Math 3                    */
        private const int EQ_FENCE_ARC_OVER = 30;  /* arc fence over right angle         */
        /* fence defaults */
        private const int FENCE_DEFAULT_LEFT = 0;
        private const int FENCE_DEFAULT_RIGHT = 1;
        private const int FENCE_DEFAULT_MIDDLE = 2;

        /* fence getchar parts */
        private const int FENCE_TOP_LEFT = 3;
        private const int FENCE_REPEAT_LEFT = 4;
        private const int FENCE_MID_LEFT = 5;
        private const int FENCE_BOTTOM_LEFT = 6;
        private const int FENCE_TOP_RIGHT = 7;
        private const int FENCE_REPEAT_RIGHT = 8;
        private const int FENCE_MID_RIGHT = 9;
        private const int FENCE_BOTTOM_RIGHT = 10;
        /// <summary>
        /// An integer ratio used in angle-fence geometry. Division by it truncates.
        /// </summary>
        private const int EQ_ANGLE_RATIO = 8;
        /// <summary>
        /// These are the GDI pen styles. PS_STYLE_MASK (0xF) extracts the style from a combined
        /// pen-style value.
        /// </summary>
        public const int PS_SOLID = 0;
        public const int PS_DASH = 1; /* -------  */
        public const int PS_DOT = 2; /* .......  */
        public const int PS_DASHDOT = 3; /* _._._._  */
        public const int PS_DASHDOTDOT = 4; /* _.._.._  */
        public const int PS_NULL = 5;
        public const int PS_INSIDEFRAME = 6;
        public const int PS_USERSTYLE = 7;
        public const int PS_ALTERNATE = 8;
        public const int PS_STYLE_MASK = 0x0000000F;
        public const int EQ_SPACE_LEFTFENCE = 0;  //fence space to left            negative space
        public const int FENCE_REPEAT_HORIZONTAL = 3;
        //** Special Character Constants
        private const int EQ_CODE_EXCLAMATION = 33;                         /* exclamation point          */
        private const int EQ_CODE_FORALL = 34;                         /* "FOR ALL" symbol           */
        private const int EQ_CODE_POUNDSIGN = 35;                         /* pound sign                 */
        private const int EQ_CODE_THEREEXISTS = 36;                         /* THERE EXISTS symbol        */
        /// <summary>
        /// Shares 36 with EQ_CODE_THEREEXISTS. A lookup keyed on the code cannot tell the two
        /// symbols apart, and a switch over both values will not compile.
        /// </summary>
        private const int EQ_CODE_DOLLAR = 36;                         /* dollar sign                */
        private const int EQ_CODE_PERCENTAGE = 37;                         /* percent symbol             */
        private const int EQ_CODE_AMPERSAND = 38;                         /* ampersand                  */
        private const int EQ_CODE_SUCHTHAT = 39;                         /* such that                  */
        private const int EQ_CODE_LEFTPAREN = 40;                         /* left paren                 */
        private const int EQ_CODE_RIGHTPAREN = 41;                         /* right paren                */
        private const int EQ_CODE_ASTERISK = 42;
        private const int EQ_CODE_PLUS = 43;
        private const int EQ_CODE_DECIMAL = 46;
        private const int EQ_CODE_SLASH = 47;

        /// <summary>
        /// The horizontal brace pieces take consecutive codes 49 to 55. Code that tests the range
        /// relies on that order.
        /// </summary>
        private const int EQ_CODE_HORZBRACECONNECTOR = 49;                          /* horz brace - 48-55 range   */
        private const int EQ_CODE_LEFTUPPERHORZBRACE = 50;
        private const int EQ_CODE_MIDDLEUPPERHORZBRACE = 51;
        private const int EQ_CODE_RIGHTUPPERHORZBRACE = 52;
        private const int EQ_CODE_LEFTLOWERHORZBRACE = 53;
        private const int EQ_CODE_MIDDLELOWERHORZBRACE = 54;
        private const int EQ_CODE_RIGHTLOWERHORZBRACE = 55;

        private const int EQ_CODE_COLON = 58;
        private const int EQ_CODE_SEMICOLON = 59;                         /* semicolon (REQUIRED FOR GREEK TEARSHEET!)*/
        private const int EQ_CODE_LESSTHAN = 60;                         /* less than                  */
        private const int EQ_CODE_EQUALS = 61;
        private const int EQ_CODE_GREATERTHAN = 62;                         /* greater than               */
        private const int EQ_CODE_CONGRUENTTO = 64;                         /* congruent to               */

        private const int EQ_CODE_ALPHA = 65;                         /* capital greek letter alpha */
        private const int EQ_CODE_BETA = 66;                         /* capital greek letter beta  */
        private const int EQ_CODE_CHI = 67;                         /* capital greek letter chi   */
        private const int EQ_CODE_DELTA = 68;                         /* capital greek letter delta */
        private const int EQ_CODE_EPSILON = 69;                         /* capital greek letter epsilon*/
        private const int EQ_CODE_PHI = 70;                         /* capital greek letter phi   */
        private const int EQ_CODE_GAMMA = 71;                         /* capital greek letter gamma */
        private const int EQ_CODE_ETA = 72;                         /* capital greek letter eta   */
        private const int EQ_CODE_IOTA = 73;                         /* capital greek letter iota  */
        private const int EQ_CODE_KAPPA = 75;                         /* capital greek letter kappa */
        private const int EQ_CODE_LAMBDA = 76;                         /* capital greek letter lambda*/
        private const int EQ_CODE_MU = 77;                         /* capital greek letter mu    */
        private const int EQ_CODE_NU = 78;                         /* capital greek letter nu    */
        private const int EQ_CODE_OMICRON = 79;                         /* capital greek letter omicron*/
        private const int EQ_CODE_PI = 80;                         /* capital greek letter pi    */
        private const int EQ_CODE_THETA = 81;                         /* capital greek letter theta */
        private const int EQ_CODE_RHO = 82;                         /* capital greek letter rho   */
        private const int EQ_CODE_SIGMA = 83;                         /* capital greek letter sigma */
        private const int EQ_CODE_TAU = 84;                         /* capital greek letter tau   */
        private const int EQ_CODE_UPSILON = 85;                         /* capital greek letter upsilon*/
        private const int EQ_CODE_OMEGA = 87;                         /* capital greek letter omega */
        private const int EQ_CODE_XI = 88;                         /* capital greek letter xi    */
        private const int EQ_CODE_PSI = 89;                         /* capital greek letter psi   */
        private const int EQ_CODE_ZETA = 90;                         /* capital greek letter zeta  */

        private const int EQ_CODE_LEFTBRACKET = 91;
        private const int EQ_CODE_THEREFORE = 92;
        private const int EQ_CODE_RIGHTBRACKET = 93;
        private const int EQ_CODE_PERPINDICULAR = 94;
        private const int EQ_CODE_UNDERSCORE = 95;
        private const int EQ_CODE_GRAVE = 96;
        private const int EQ_CODE_RIGHTEQUILIBRIUM = 135;
        private const int EQ_CODE_LEFTEQUILIBRIUM = 136;
        private const int EQ_CODE_MATHELLIPSIS = 145;
        private const int EQ_CODE_VERTELLIPSIS = 146;
        private const int EQ_CODE_UPDIAGELLIPSIS = 147;
        private const int EQ_CODE_DOWNDIAGELLIPSIS = 148;
        private const int EQ_CODE_ZTRANSFORM = 149;
        private const int EQ_CODE_CIRCLEDOTMULTIPLY = 150;
        private const int EQ_CODE_FOLLOWS = 151;
        private const int EQ_CODE_REALNUMBERS = 152;
        private const int EQ_CODE_CIRCLEMINUS = 153;
        private const int EQ_CODE_LEFTSUBGROUP = 154;
        private const int EQ_CODE_RIGHTSUBGROUP = 155;
        private const int EQ_CODE_MINUSORPLUS = 156;
        private const int EQ_CODE_RATIONALNUMBERS = 157;
        private const int EQ_CODE_COMPOSITION = 158;
        private const int EQ_CODE_CIRCLEDIVIDE = 159;
        private const int EQ_CODE_CIRCLESTAR = 161;
        private const int EQ_CODE_SINGLEPRIME = 162;
        private const int EQ_CODE_LESSTHANOREQUALTO = 163;
        private const int EQ_CODE_COMPLEXNUMBERS = 164;
        private const int EQ_CODE_INFINITY = 165;
        private const int EQ_CODE_POSITIVENUMBERS = 166;
        private const int EQ_CODE_SCRIPTL = 170;
        private const int EQ_CODE_BOTHHORZARROW = 171;
        private const int EQ_CODE_LEFTARROW = 172;
        private const int EQ_CODE_UPARROW = 173;
        private const int EQ_CODE_RIGHTARROW = 174;
        private const int EQ_CODE_DOWNARROW = 175;
        private const int EQ_CODE_DEGREE = 176;
        private const int EQ_CODE_PLUSORMINUS = 177;
        private const int EQ_CODE_DOUBLEPRIME = 178;
        private const int EQ_CODE_GREATERTHANOREQUALTO = 179;
        private const int EQ_CODE_TIMES = 180;
        private const int EQ_CODE_PROPORTIONALTO = 181;
        private const int EQ_CODE_PARTIALDIFFERENTIAL = 182;
        private const int EQ_CODE_BULLET = 183;
        private const int EQ_CODE_DIVIDE = 184;
        private const int EQ_CODE_NOTEQUALTO = 185;
        private const int EQ_CODE_EQUIVALENCE = 186;
        private const int EQ_CODE_APPROXIMATELYEQUALTO = 187;
        private const int EQ_CODE_ELLIPSIS = 188;
        private const int EQ_CODE_INTEGERNUMBERS = 189;
        private const int EQ_CODE_MIDDLEARROW = 190;
        private const int EQ_CODE_CARRIAGERETURN = 191;
        private const int EQ_CODE_ALEPH = 192;
        private const int EQ_CODE_FRAKTURI = 193;
        private const int EQ_CODE_FRAKTURR = 194;
        private const int EQ_CODE_WEIERSTRASS = 195;
        private const int EQ_CODE_CIRCLEMULTIPLY = 196;
        private const int EQ_CODE_CIRCLEPLUS = 197;
        private const int EQ_CODE_EMPTYSET = 198;
        private const int EQ_CODE_SMALLINTERSECTION = 199;
        private const int EQ_CODE_SMALLUNION = 200;
        private const int EQ_CODE_PROPERSUPERSET = 201;
        private const int EQ_CODE_SUPERSET = 202;
        private const int EQ_CODE_NOTSUBSET = 203;
        private const int EQ_CODE_PROPERSUBSET = 204;
        private const int EQ_CODE_SUBSET = 205;
        private const int EQ_CODE_ELEMENTOF = 206;
        private const int EQ_CODE_NOTANELEMENTOF = 207;
        private const int EQ_CODE_ANGLE = 208;
        private const int EQ_CODE_GRADIENT = 209;
        private const int EQ_CODE_HBAR = 210;
        private const int EQ_CODE_LAMBDABAR = 211;
        private const int EQ_CODE_RHOMBUS = 212;
        private const int EQ_CODE_PRECEDES = 214;
        private const int EQ_CODE_MATHEMATICALDOT = 215;
        /// <summary>
        /// Same number as EQ_CODE_CONTOURINTEGRAL. Do not put both in one switch.
        /// </summary>
        private const int EQ_CODE_LOGICALNOT = 216;
        private const int EQ_CODE_LOGICALAND = 217;
        private const int EQ_CODE_LOGICALOR = 218;
        private const int EQ_CODE_BOTHHORZDOUBLEARROW = 219;
        private const int EQ_CODE_LEFTDOUBLEARROW = 220;
        private const int EQ_CODE_UPDOUBLEARROW = 221;
        private const int EQ_CODE_RIGHTDOUBLEARROW = 222;
        private const int EQ_CODE_DOWNDOUBLEARROW = 223;
        private const int EQ_CODE_LOZENGE = 224;
        private const int EQ_CODE_LEFTANGLEBRACKET = 225;
        private const int EQ_CODE_UPDOWNARROW = 226;
        private const int EQ_CODE_UPDOWNDOUBLEARROW = 227;
        private const int EQ_CODE_MAPSTO = 228;
        private const int EQ_CODE_LEFTPARENTOP = 230;
        private const int EQ_CODE_LEFTPARENCONNECTOR = 231;
        private const int EQ_CODE_LEFTPARENBOTTOM = 232;
        private const int EQ_CODE_LEFTBRACKETTOP = 233;
        private const int EQ_CODE_LEFTBRACKETCONNECTOR = 234;
        private const int EQ_CODE_LEFTBRACKETBOTTOM = 235;
        private const int EQ_CODE_LEFTBRACETOP = 236;
        private const int EQ_CODE_LEFTBRACEMIDDLE = 237;
        private const int EQ_CODE_LEFTBRACEBOTTOM = 238;
        private const int EQ_CODE_LEFTBRACECONNECTOR = 239;
        private const int EQ_CODE_SINCE = 240;
        private const int EQ_CODE_RIGHTANGLEBRACKET = 241;
        private const int EQ_CODE_INTEGRALTOP = 243;
        private const int EQ_CODE_INTEGRALCONNECTOR = 244;
        private const int EQ_CODE_INTEGRALBOTTOM = 245;
        private const int EQ_CODE_RIGHTPARENTOP = 246;
        private const int EQ_CODE_RIGHTPARENCONNECTOR = 247;
        private const int EQ_CODE_RIGHTPARENBOTTOM = 248;
        private const int EQ_CODE_RIGHTBRACKETTOP = 249;
        private const int EQ_CODE_RIGHTBRACKETCONNECTOR = 250;
        private const int EQ_CODE_RIGHTBRACKETBOTTOM = 251;
        private const int EQ_CODE_RIGHTBRACETOP = 252;
        private const int EQ_CODE_RIGHTBRACEMIDDLE = 253;
        private const int EQ_CODE_RIGHTBRACEBOTTOM = 254;
        /// <summary>
        /// Fence types run from EQ_FENCE_PARENTHESIS (0) to EQ_FENCE_ARC_OVER (30), which is 31
        /// entries. A new fence type must raise this count.
        /// </summary>
        private const int Num_FENCE_TYPES = 31;

        private const int MAX_DLG_FONTS = 20;
        private const int MAX_DLG_TIMERS = 20;
        private const int MAX_OPEN_DIALOGS = 30;
        private const int MAX_EDTEXT_LEN = 1001;
        private const int MAX_DATE_LEN = 12;
        private const int COLUMN_ALIGN_COMBO = 1;
        private const int Num_COLUMNS_TEXT = 2;
        private const int Num_COLUMNS_SPIN = 3;
        private const int Num_ROWS_TEXT = 8;
        /* line types */
        private const int EQ_MATRIX_LINE_NONE = 0;   /* no line                  */
        private const int EQ_MATRIX_LINE_SINGLE = 1;   /* single line              */
        private const int EQ_MATRIX_LINE_DOUBLE = 2;   /* double line              */
        private const int EQ_MATRIX_LINE_DASHED = 3;   /* dashed line              */
        private const int EQ_MATRIX_LINE_DOTTED = 4;   /* dotted line              */
        /// <summary>
        /// These are GetStockObject indices, and their numbers must match GDI exactly.
        /// </summary>
        private const int WHITE_BRUSH = 0;
        private const int LTGRAY_BRUSH = 1;
        private const int GRAY_BRUSH = 2;
        private const int DKGRAY_BRUSH = 3;
        private const int BLACK_BRUSH = 4;
        private const int NULL_BRUSH = 5;
        private const int WHITE_PEN = 6;
        private const int BLACK_PEN = 7;
        private const int NULL_PEN = 8;
        private const int OEM_FIXED_FONT = 10;
        private const int ANSI_FIXED_FONT = 11;
        private const int ANSI_VAR_FONT = 12;
        private const int SYSTEM_FONT = 13;
        private const int DEVICE_DEFAULT_FONT = 14;
        private const int DEFAULT_PALETTE = 15;
        private const int SYSTEM_FIXED_FONT = 16;
        /// <summary>
        /// A GetSysColor index. It shares 16 with SYSTEM_FIXED_FONT, but the two belong to
        /// different APIs.
        /// </summary>
        private const int COLOR_BTNSHADOW = 16;
        private const int EQ_SPACE_FRACTION = 7;          /* numerator/center/denom spacing */
        private const int TRUE = 1;
        private const int EQ_MATRIX_LEFT = 0;   /* valid horizontal justifications  */
        /*vertical alignment*/
        private const int EQ_ALIGN_TOP = 5;
        private const int EQ_ALIGN_BASELINE = 6;
        private const int EQ_ALIGN_BOTTOM = 7;
        public const int EQ_SPACE_OPERATOR = 2;          /* binary operator spacing    */
        public const int EQ_SPACE_RELATIONAL = 4;          /* relational operator spacing*/
        public const int NO_SPACE = 0;          /* no spacing                 */
        public const int EQ_SPACE_PUNCTUATION = 6;          /* punctuation spacing        */
        /// <summary>
        /// Equals EQ_SPACE_PUNCTUATION (6). These spacing codes are compared by value, so the two
        /// cannot be told apart.
        /// </summary>
        public const int THIN_SPACE = 6;          /* thin space (used internally)*/
        /// <summary>
        /// Negative spacing codes are kept apart from the positive EQ_SPACE_* types, so they cannot
        /// collide with a real spacing type.
        /// </summary>
        public const int ONE_POINT_SPACE = -1;         /* 1 internal point of spacing*/
        public const int NORMAL_SPACE = -2;
        /// <summary>
        /// These are GetDeviceCaps indices for horizontal and vertical logical pixels per inch.
        /// </summary>
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;
        private const int EQ_SPACE_NUMBER = 8;
        #endregion
        #region Declarations
        /// <summary>
        /// The layout rectangle for the equation. Its units follow the drawing code, not twips.
        /// </summary>
        public RECT objEQRect;
        WPEQParse objWPEQParse;
        public int fVersion;
        /// <summary>
        /// The list ends with a 0 sentinel, so loops that scan until they reach 0 must keep it
        /// last. 0 is also EQ_CODE_END_OF_SLOT, so it cannot be a listed symbol. The array is
        /// public, static and writable, which means every instance sees any change made to it.
        /// </summary>
        public static int[] FSCSymbolCode =
        {
            EQ_CODE_EXCLAMATION,
            EQ_CODE_FORALL,
            EQ_CODE_POUNDSIGN,
            EQ_CODE_THEREEXISTS,
            EQ_CODE_DOLLAR,
            EQ_CODE_PERCENTAGE,
            EQ_CODE_AMPERSAND,
            EQ_CODE_SUCHTHAT,
            EQ_CODE_LEFTPAREN,
            EQ_CODE_RIGHTPAREN,
            EQ_CODE_ASTERISK,
            EQ_CODE_PLUS,
            EQ_CODE_COLON,
            EQ_CODE_SEMICOLON,
            EQ_CODE_HORZBRACECONNECTOR,
            EQ_CODE_LEFTUPPERHORZBRACE,
            EQ_CODE_MIDDLEUPPERHORZBRACE,
            EQ_CODE_RIGHTUPPERHORZBRACE,
            EQ_CODE_LEFTLOWERHORZBRACE,
            EQ_CODE_MIDDLELOWERHORZBRACE,
            EQ_CODE_RIGHTLOWERHORZBRACE,
            0
        };
        /// <summary>
        /// The Graphics object draws into this bitmap. Both are disposable, so release the Graphics
        /// before the bitmap it draws on.
        /// </summary>
        private System.Drawing.Bitmap objEQBMP;
        private System.Drawing.Graphics objGraphics;
        /// <summary>
        /// The GDI+ font and the LOGFONT that describes it. Keep the two in step when the style
        /// changes.
        /// </summary>
        System.Drawing.Font gfont;
        LOGFONT glf;
        System.Drawing.Point MoveExtPoint = new Point(13, 6);
        /// <summary>
        /// These counters start at zero and advance as elements are added. They must stay below the
        /// matching EQ_MAX_* limits.
        /// </summary>
        int templateIndex = 0;
        int pileIndex = 0;
        int slotIndex = 0;
        int styleIndex;
        int styleDataIndex;
        int variableIndex;
        int shapesIndex;
        /// <summary>
        /// The final bitmap size after layout, which can differ from objEQRect.
        /// </summary>
        int nActualWidth;
        int nActualHeight;
        #endregion

    }
}
