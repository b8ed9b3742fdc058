/*
 * Builds the lookup tables that pair the numeric equation codes of an ExamViewBankV4 with short
 * lowercase hyphenated names. The tables cover template sets, styles, sizes, the sub-kinds of
 * several template sets, embellishments, spaces, alignments, matrix borders, and preference fonts
 * and sizes. The base container is set up first from the platform origin and version. The
 * constructor body then fills each EqMapRecord array in turn and stores it in its field. Every
 * table ends with a record whose id is -1, and names repeat across tables, so a name only
 * identifies a code together with the table it came from.
 */
namespace garviNo.ExamViewContent {
	public partial class ExamViewBankV4 : ExamViewContentContainer {
		/// <summary>
		/// Only code in the same assembly can create a bank, because the constructor is internal.
		/// It passes the origin and both version numbers unchanged to the base container. In C#,
		/// the base constructor runs before this body, so the base constructor runs while every
		/// table field below is still unassigned. Each new instance builds its own fresh arrays
		/// rather than sharing one set.
		/// </summary>
		internal ExamViewBankV4(ExamViewPlatformOrigin platformOrigin,int majorVersion,int minorVersion) :
		base(platformOrigin,majorVersion,minorVersion) {
			#region EQ_MAP_TEMPLATE
			// Names the top-level template sets. Of these, only fence, radical, subscript,
			// summation, integral, lines and arrows get a sub-kind table further down in this
			// constructor. Product, coproduct, intersection and union have no sub-kind table here.
			// Keep the id -1 record last when adding entries, so it stays apart from the named
			// ones.
			EqMapRecord[] _gTemplateNameTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_FENCE,name="fence"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_RADICAL,name="radical"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_SUBSCRIPT,name="subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_SUMMATION,name="summation"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_INTEGRAL,name="integral"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_LINES,name="lines"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_ARROWS,name="arrows"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_PRODUCT,name="product"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_COPRODUCT,name="coproduct"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_INTERSECTION,name="intersection"},
				new EqMapRecord(){id=EQ_TEMPLATE_SETS_UNION,name="union"},
				new EqMapRecord(){id=-1,name=""}
			};
			// Each table is built in a local and then stored in its field in a single assignment,
			// so the field goes from unset straight to the complete array.
			_gTemplateName=_gTemplateNameTemp1;
			// Style names are spelled differently from the preference font names below. For
			// example, EQ_STYLE_LCGREEK is "lcgreek" here, while EQ_FT_GREEK_LC is "greek-lc" in
			// the font table. A name taken from one table will therefore not match in the other.
			EqMapRecord[] _gStyleNameTemp1={
				new EqMapRecord(){id=EQ_STYLE_TEXT,name="text"},
				new EqMapRecord(){id=EQ_STYLE_FUNCTION,name="function"},
				new EqMapRecord(){id=EQ_STYLE_VARIABLE,name="variable"},
				new EqMapRecord(){id=EQ_STYLE_LCGREEK,name="lcgreek"},
				new EqMapRecord(){id=EQ_STYLE_UCGREEK,name="ucgreek"},
				new EqMapRecord(){id=EQ_STYLE_SYMBOLS,name="symbols"},
				new EqMapRecord(){id=EQ_STYLE_VECTOR,name="matrix-vector"},
				new EqMapRecord(){id=EQ_STYLE_NUMBER,name="number"},
				new EqMapRecord(){id=EQ_STYLE_PRIVATE_STYLE,name="private"},
				new EqMapRecord(){id=EQ_STYLE_GREEK,name="greek"},
				new EqMapRecord(){id=EQ_STYLE_MATH,name="math"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gStyleName=_gStyleNameTemp1;
			// This size table holds both "default" and "full", each under its own code. The
			// preference size table at the end maps its default code to "full" instead. So looking
			// up "full" yields EQ_SIZE_FULL here but EQ_PS_DEFAULT there.
			EqMapRecord[] _gStyleSizeTemp1={
				new EqMapRecord(){id=EQ_SIZE_DEFAULT,name="default"},
				new EqMapRecord(){id=EQ_SIZE_FULL,name="full"},
				new EqMapRecord(){id=EQ_SIZE_SUBSCRIPT,name="subscript"},
				new EqMapRecord(){id=EQ_SIZE_SMALL_SUBSCRIPT,name="small-subscript"},
				new EqMapRecord(){id=EQ_SIZE_SYMBOL,name="symbol"},
				new EqMapRecord(){id=EQ_SIZE_SMALL_SYMBOL,name="small-symbol"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gStyleSize=_gStyleSizeTemp1;
			// Fence sub-kinds for the fence template set. Names that differ by one letter are
			// separate records. For example, "left-brackets" belongs to
			// EQ_TEMPLATE_FENCE_LEFT_NONE, while "left-bracket" belongs to
			// EQ_TEMPLATE_FENCE_LSQUARE. Any match on these names must compare the whole string,
			// not a prefix.
			EqMapRecord[] _gFenceSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_PARENTHESIS_PARENTHESIS,name="parentheses"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LSQUARE_RSQUARE,name="brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_BRACES_BRACES,name="braces"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LANGLE_RANGLE,name="angle-brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_BARS_BARS,name="vertical-bars"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_DBARS_DBARS,name="double-vertical-bars"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_FLOOR_FLOOR,name="floor-brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_CEILING_CEILING,name="ceiling-brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LEFT_NONE,name="left-brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_NONE_RIGHT,name="right-brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LEFT_RIGHT,name="right-left-brackets"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LSQUARE_RPAREN,name="bracket-parenthesis"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LPAREN_RSQUARE,name="parenthesis-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_OVER_BRACE,name="over-brace"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_UNDER_BRACE,name="under-brace"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LPAREN,name="left-parenthesis"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_RPAREN,name="right-parenthesis"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LSQUARE,name="left-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_RSQUARE,name="right-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LBRACE,name="left-brace"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_RBRACE,name="right-brace"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LANGLE,name="left-angle-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_RANGLE,name="right-angle-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LBAR,name="left-vertical-bar"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_RBAR,name="right-vertical-bar"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_LDBAR,name="left-double-vertical-bar"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_RDBAR,name="right-double-vertical-bar"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_ANGLE_BRACE,name="vertical-angle-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_BRACE_ANGLE,name="angle-vertical-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_ANGLE_BRACE_ANGLE,name="angle-vertical-angle-bracket"},
				new EqMapRecord(){id=EQ_TEMPLATE_FENCE_L_ARC_R,name="arc-over"},
				new EqMapRecord(){id=-1,name=""}
			};
			// Stored after the last fence entry, so the fence table is complete before the radical
			// sub-kinds are built.
			_gFenceSubType=_gFenceSubTypeTemp1;
			// The radical template set holds the fraction and division forms as well as the square
			// and nth roots. A fraction code is therefore looked up in this table, not in a
			// separate one.
			EqMapRecord[] _gRadicalSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_FRACTION,name="fraction"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_SFRACTION,name="small-fraction"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_DIAGONAL,name="diagonal-fraction"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_SDIAGONAL,name="small-diagonal-fraction"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_SLASH,name="slash-fraction"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_SQUAREROOT,name="square-root"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_NROOT,name="nth-root"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_DIVISION,name="division"},
				new EqMapRecord(){id=EQ_TEMPLATE_RADICAL_QUOTIENT,name="division-quotient"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gRadicalSubType=_gRadicalSubTypeTemp1;
			// Subscript sub-kinds come in plain and large forms. For example, "over-underscript"
			// is EQ_TEMPLATE_SUBSCRIPT_OVERUNDER and "large-over-underscript" is
			// EQ_TEMPLATE_SUBSCRIPT_LARGE_OVERUNDER. The summation and integral tables reuse
			// "over-underscript" for their own codes, so the name alone does not say which set it
			// belongs to.
			EqMapRecord[] _gSubscriptSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_SUPERSCRIPT,name="superscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_SUBSCRIPT,name="subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_SUPER_SUB,name="super-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LEFT_SUPER,name="left-superscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LEFT_SUB,name="left-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LEFT_SUPER_SUB,name="left-super-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_OVERSCRIPT,name="overscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_UNDERSCRIPT,name="underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_OVERUNDER,name="over-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LARGE_SUPER,name="large-superscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LARGE_SUB,name="large-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LARGE_SUPER_SUB,name="large-super-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LARGE_OVER,name="large-overscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LARGE_UNDER,name="large-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUBSCRIPT_LARGE_OVERUNDER,name="large-over-underscript"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gSubscriptSubType=_gSubscriptSubTypeTemp1;
			// The no-limits case of summation is named "none". The matching integral case below is
			// named "indefinite", so the same kind of entry carries a different name in each
			// table.
			EqMapRecord[] _gSummationSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_SUMMATION_NONE,name="none"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUMMATION_UNDERSCRIPT,name="underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUMMATION_OVERUNDER,name="over-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUMMATION_SUBSCRIPT,name="subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_SUMMATION_SUPER_SUB,name="super-subscript"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gSummationSubType=_gSummationSubTypeTemp1;
			// Integral sub-kinds combine a shape (plain, double, triple, contour, area, volume)
			// with a limit placement. For example, "contour-subscript" is
			// EQ_TEMPLATE_INTEGRAL_CONTOUR_SUBSCRIPT.
			EqMapRecord[] _gIntegralSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_NONE,name="indefinite"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_OVERUNDER,name="over-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_SUPER_SUB,name="super-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_UNDERSCRIPT,name="underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_SUBSCRIPT,name="subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_DOUBLE,name="double"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_DOUBLE_UNDERSCRIPT,name="double-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_DOUBLE_SUBSCRIPT,name="double-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_TRIPLE,name="triple"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_TRIPLE_UNDERSCRIPT,name="triple-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_TRIPLE_SUBSCRIPT,name="triple-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_CONTOUR,name="contour"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_CONTOUR_UNDERSCRIPT,name="contour-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_CONTOUR_SUBSCRIPT,name="contour-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_AREA,name="area"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_AREA_UNDERSCRIPT,name="area-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_AREA_SUBSCRIPT,name="area-subscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_VOLUME,name="volume"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_VOLUME_UNDERSCRIPT,name="volume-underscript"},
				new EqMapRecord(){id=EQ_TEMPLATE_INTEGRAL_VOLUME_SUBSCRIPT,name="volume-subscript"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gIntegralSubType=_gIntegralSubTypeTemp1;
			// EQ_TEMPLATE_LINE_SIMPLE is named "single" rather than after its constant. The
			// underscript variants are "under-single" and "under-double".
			EqMapRecord[] _gLineSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_LINE_SIMPLE,name="single"},
				new EqMapRecord(){id=EQ_TEMPLATE_LINE_DOUBLE,name="double"},
				new EqMapRecord(){id=EQ_TEMPLATE_LINE_UNDERSCRIPT_1,name="under-single"},
				new EqMapRecord(){id=EQ_TEMPLATE_LINE_UNDERSCRIPT_2,name="under-double"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gLineSubType=_gLineSubTypeTemp1;
			// Arrow sub-kinds are named by placement and direction. The under and over forms each
			// have right, left and both, while the small form has only right and both, so there is
			// no "small-left" entry.
			EqMapRecord[] _gArrowSubTypeTemp1={
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_UNDERSCRIPT_RIGHT,name="under-right"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_UNDERSCRIPT_LEFT,name="under-left"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_UNDERSCRIPT_BOTH,name="under-both"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_OVERSCRIPT_RIGHT,name="over-right"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_OVERSCRIPT_LEFT,name="over-left"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_OVERSCRIPT_BOTH,name="over-both"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_SMALL_RIGHT,name="small-right"},
				new EqMapRecord(){id=EQ_TEMPLATE_ARROW_SMALL_BOTH,name="small-both"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gArrowSubType=_gArrowSubTypeTemp1;
			// Accent names often differ from their constant names. EQ_EMBELL_BAR is "overbar",
			// EQ_EMBELL_CIRCUMFLEX is "hat", EQ_EMBELL_DARROW is "both-arrow" and EQ_EMBELL_STROKE
			// is "strike-thru". Any code that writes or reads these names must use the table
			// strings, not the constant names.
			EqMapRecord[] _gAccentNameTemp1={
				new EqMapRecord(){id=EQ_EMBELL_STROKE,name="strike-thru"},
				new EqMapRecord(){id=EQ_EMBELL_SLASH,name="slash"},
				new EqMapRecord(){id=EQ_EMBELL_PRIME,name="prime"},
				new EqMapRecord(){id=EQ_EMBELL_DPRIME,name="double-prime"},
				new EqMapRecord(){id=EQ_EMBELL_TPRIME,name="triple-prime"},
				new EqMapRecord(){id=EQ_EMBELL_STAR,name="star"},
				new EqMapRecord(){id=EQ_EMBELL_DOT,name="dot"},
				new EqMapRecord(){id=EQ_EMBELL_DDOT,name="double-dot"},
				new EqMapRecord(){id=EQ_EMBELL_TDOT,name="triple-dot"},
				new EqMapRecord(){id=EQ_EMBELL_BAR,name="overbar"},
				new EqMapRecord(){id=EQ_EMBELL_CIRCUMFLEX,name="hat"},
				new EqMapRecord(){id=EQ_EMBELL_TILDE,name="tilde"},
				new EqMapRecord(){id=EQ_EMBELL_RARROW,name="right-arrow"},
				new EqMapRecord(){id=EQ_EMBELL_LARROW,name="left-arrow"},
				new EqMapRecord(){id=EQ_EMBELL_DARROW,name="both-arrow"},
				new EqMapRecord(){id=EQ_EMBELL_RHARPOON,name="right-harpoon"},
				new EqMapRecord(){id=EQ_EMBELL_LHARPOON,name="left-harpoon"},
				new EqMapRecord(){id=EQ_EMBELL_FROWN,name="frown"},
				new EqMapRecord(){id=EQ_EMBELL_SMILE,name="smile"},
				new EqMapRecord(){id=EQ_EMBELL_BPRIME,name="back-prime"},
				new EqMapRecord(){id=EQ_EMBELL_QUESTION,name="question-mark"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gAccentName=_gAccentNameTemp1;
			// Spaces use the same EQ_EMBELL_ constant family as accents but sit in their own
			// table. A space code has to be looked up here, not among the accents.
			EqMapRecord[] _gSpaceNameTemp1={
				new EqMapRecord(){id=EQ_EMBELL_ZERO,name="zero"},
				new EqMapRecord(){id=EQ_EMBELL_POINT,name="point"},
				new EqMapRecord(){id=EQ_EMBELL_THIN,name="thin"},
				new EqMapRecord(){id=EQ_EMBELL_THICK,name="thick"},
				new EqMapRecord(){id=EQ_EMBELL_EM,name="em"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gSpaceName=_gSpaceNameTemp1;
			// Horizontal alignments, including "equals" and "decimal". The vertical alignments are
			// kept in a separate table just below.
			EqMapRecord[] _gAlignmentNameTemp1={
				new EqMapRecord(){id=EQ_ALIGN_LEFT,name="left"},
				new EqMapRecord(){id=EQ_ALIGN_CENTER,name="center"},
				new EqMapRecord(){id=EQ_ALIGN_RIGHT,name="right"},
				new EqMapRecord(){id=EQ_ALIGN_EQUALS,name="equals"},
				new EqMapRecord(){id=EQ_ALIGN_DECIMAL,name="decimal"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gAlignmentName=_gAlignmentNameTemp1;
			// Only three vertical positions are named: top, baseline and bottom.
			EqMapRecord[] _gVAlignmentNameTemp1={
				new EqMapRecord(){id=EQ_ALIGN_TOP,name="top"},
				new EqMapRecord(){id=EQ_ALIGN_BASELINE,name="baseline"},
				new EqMapRecord(){id=EQ_ALIGN_BOTTOM,name="bottom"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gVAlignmentName=_gVAlignmentNameTemp1;
			// Matrix border codes are named with adjectives: EQ_BORDER_DASH is "dashed" and
			// EQ_BORDER_DOT is "dotted".
			EqMapRecord[] _gMatrixBorderNameTemp1={
				new EqMapRecord(){id=EQ_BORDER_SINGLE,name="single"},
				new EqMapRecord(){id=EQ_BORDER_DOUBLE,name="double"},
				new EqMapRecord(){id=EQ_BORDER_DASH,name="dashed"},
				new EqMapRecord(){id=EQ_BORDER_DOT,name="dotted"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gMatrixBorderName=_gMatrixBorderNameTemp1;
			// Preference fonts use EQ_FT_ codes. Several names ("text", "function", "variable",
			// "matrix-vector") also appear in the style table with different constants, so the
			// table chosen decides which code a name returns.
			EqMapRecord[] _gPrefFontNameTemp1={
				new EqMapRecord(){id=EQ_FT_TEXT,name="text"},
				new EqMapRecord(){id=EQ_FT_FUNCTION,name="function"},
				new EqMapRecord(){id=EQ_FT_VARIABLE,name="variable"},
				new EqMapRecord(){id=EQ_FT_GREEK_LC,name="greek-lc"},
				new EqMapRecord(){id=EQ_FT_GREEK_UC,name="greek-uc"},
				new EqMapRecord(){id=EQ_FT_SYMBOL,name="symbol"},
				new EqMapRecord(){id=EQ_FT_MATRIX,name="matrix-vector"},
				new EqMapRecord(){id=EQ_FT_NUMERIC,name="numeric"},
				new EqMapRecord(){id=-1,name=""}
			};
			_gPrefFontName=_gPrefFontNameTemp1;
			// Preference sizes have no "default" name. EQ_PS_DEFAULT is written as "full", and
			// EQ_PS_SMALL as "small-subscript".
			EqMapRecord[] _gPrefSizeNameTemp1={
				new EqMapRecord(){id=EQ_PS_DEFAULT,name="full"},
				new EqMapRecord(){id=EQ_PS_SUBSCRIPT,name="subscript"},
				new EqMapRecord(){id=EQ_PS_SMALL,name="small-subscript"},
				new EqMapRecord(){id=EQ_PS_SYMBOL,name="symbol"},
				new EqMapRecord(){id=EQ_PS_SMALL_SYMBOL,name="small-symbol"},
				new EqMapRecord(){id=-1,name=""}
			};
			// The last table is stored here, after which every table field has been assigned.
			_gPrefSizeName=_gPrefSizeNameTemp1;
			#endregion
		} // constructor
	} // public class ExamViewBankV4 : ExamViewContentContainer
} // namespace garviNo.ExamViewContent
