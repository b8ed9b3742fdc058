/*
 * Builds the equation vocabulary as a series of id-to-name tables. Each table is an array of
 * EqMapRecord pairs that ends with a terminator record of id -1 and an empty name. Each table is
 * its own id space, so one name can carry different ids: "subscript" is 2 among template kinds, 1
 * among subscript layouts, 3 among summation layouts and -2 among sizes. Most ids are literals,
 * but a few entries take their ids from named constants of the class. All the tables are locals of
 * InitEquationTemplates.
 */
using System.Xml.Serialization;
namespace garviNo.ExamViewContent {
    public partial class ExamViewTestV4 : ExamViewContentContainer {
		/// <summary>
		/// Takes no arguments and reads no state. Ids are unique only within one array, and every
		/// array keeps its empty-named terminator as the last element.
		/// </summary>
		private void InitEquationTemplates()	{
			// Template kinds 0 to 6 are literal ids, and the four set operators take their ids
			// from constants. Radical, subscript, summation, integral, lines, arrows and fence
			// each have a layout table below whose name matches.
			EqMapRecord[] eqTemplateNames = new EqMapRecord[]{new EqMapRecord{id = 0, name = "fence"},
			new EqMapRecord{id = 1, name = "radical"},
			new EqMapRecord{id = 2, name = "subscript"},
			new EqMapRecord{id = 3, name = "summation"},
			new EqMapRecord{id = 4, name = "integral"},
			new EqMapRecord{id = 5, name = "lines"},
			new EqMapRecord{id = 6, name = "arrows"},
			new EqMapRecord{id = EQ_TEMPLATE_SETS_PRODUCT, name = "product"},
			new EqMapRecord{id = EQ_TEMPLATE_SETS_COPRODUCT, name = "coproduct"},
			new EqMapRecord{id = EQ_TEMPLATE_SETS_INTERSECTION, name = "intersection"},
			new EqMapRecord{id = EQ_TEMPLATE_SETS_UNION, name = "union"},
			new EqMapRecord{id = -1, name = ""}};
			// Component kinds count down from -1 to -9, and greek and math take their ids from
			// style constants. The terminator's id -1 is also the id of "text", so only its empty
			// name sets the terminator apart from a real entry.
			EqMapRecord[] eqComponentNames = new EqMapRecord[]{new EqMapRecord{id = -1, name = "text"},
			new EqMapRecord{id = -2, name = "function"},
			new EqMapRecord{id = -3, name = "variable"},
			new EqMapRecord{id = -4, name = "lcgreek"},
			new EqMapRecord{id = -5, name = "ucgreek"},
			new EqMapRecord{id = -6, name = "symbols"},
			new EqMapRecord{id = -7, name = "matrix-vector"},
			new EqMapRecord{id = -8, name = "number"},
			new EqMapRecord{id = -9, name = "private"},
			new EqMapRecord{id = EQ_STYLE_GREEK, name = "greek"},
			new EqMapRecord{id = EQ_STYLE_MATH, name = "math"},
			new EqMapRecord{id = -1, name = ""}};
			// Sizes -1 to -5 reuse the names of styles 0 to 4, with size id = -(style id + 1). For
			// example, "symbol" is style 3 and size -4. "default" (0) has no style counterpart. As
			// in the component table, the terminator's -1 equals the id of "full".
			EqMapRecord[] eqComponentSizeNames = new EqMapRecord[]{new EqMapRecord{id = 0, name = "default"},
			new EqMapRecord{id = -1, name = "full"},
			new EqMapRecord{id = -2, name = "subscript"},
			new EqMapRecord{id = -3, name = "small-subscript"},
			new EqMapRecord{id = -4, name = "symbol"},
			new EqMapRecord{id = -5, name = "small-symbol"},
			new EqMapRecord{id = -1, name = ""}};
			// Fence ids run without a gap from 0 to 30. Paired fences come first, the single-sided
			// ones fill 15 to 26, and mixed pairs and the arc follow.
			EqMapRecord[] eqFenceNames = new EqMapRecord[]{new EqMapRecord{id = 0, name = "parentheses"},
			new EqMapRecord{id = 1, name = "brackets"},
			new EqMapRecord{id = 2, name = "braces"},
			new EqMapRecord{id = 3, name = "angle-brackets"},
			new EqMapRecord{id = 4, name = "vertical-bars"},
			new EqMapRecord{id = 5, name = "double-vertical-bars"},
			new EqMapRecord{id = 6, name = "floor-brackets"},
			new EqMapRecord{id = 7, name = "ceiling-brackets"},
			new EqMapRecord{id = 8, name = "left-brackets"},
			new EqMapRecord{id = 9, name = "right-brackets"},
			new EqMapRecord{id = 10, name = "right-left-brackets"},
			new EqMapRecord{id = 11, name = "bracket-parenthesis"},
			new EqMapRecord{id = 12, name = "parenthesis-bracket"},
			new EqMapRecord{id = 13, name = "over-brace"},
			new EqMapRecord{id = 14, name = "under-brace"},
			new EqMapRecord{id = 15, name = "left-parenthesis"},
			new EqMapRecord{id = 16, name = "right-parenthesis"},
			new EqMapRecord{id = 17, name = "left-bracket"},
			new EqMapRecord{id = 18, name = "right-bracket"},
			new EqMapRecord{id = 19, name = "left-brace"},
			new EqMapRecord{id = 20, name = "right-brace"},
			new EqMapRecord{id = 21, name = "left-angle-bracket"},
			new EqMapRecord{id = 22, name = "right-angle-bracket"},
			new EqMapRecord{id = 23, name = "left-vertical-bar"},
			new EqMapRecord{id = 24, name = "right-vertical-bar"},
			new EqMapRecord{id = 25, name = "left-double-vertical-bar"},
			new EqMapRecord{id = 26, name = "right-double-vertical-bar"},
			new EqMapRecord{id = 27, name = "vertical-angle-bracket"},
			new EqMapRecord{id = 28, name = "angle-vertical-bracket"},
			new EqMapRecord{id = 29, name = "angle-vertical-angle-bracket"},
			new EqMapRecord{id = 30, name = "arc-over"},
			new EqMapRecord{id = -1, name = ""}};
			// A single id range of 0 to 8 covers fractions (0 to 4), roots (5 and 6) and division
			// layouts (7 and 8).
			EqMapRecord[] eqTemplateRadicalType = new EqMapRecord[]{new EqMapRecord{id = 0, name = "fraction"},
			new EqMapRecord{id = 1, name = "small-fraction"},
			new EqMapRecord{id = 2, name = "diagonal-fraction"},
			new EqMapRecord{id = 3, name = "small-diagonal-fraction"},
			new EqMapRecord{id = 4, name = "slash-fraction"},
			new EqMapRecord{id = 5, name = "square-root"},
			new EqMapRecord{id = 6, name = "nth-root"},
			new EqMapRecord{id = 7, name = "division"},
			new EqMapRecord{id = 8, name = "division-quotient"},
			new EqMapRecord{id = -1, name = ""}};
			// Large forms 9 to 14 exist only for superscript, subscript, super-subscript,
			// overscript, underscript and over-underscript (0, 1, 2, 6, 7, 8). The left-side forms
			// 3 to 5 have no large id.
			EqMapRecord[] eqTemplateSubscriptType = new EqMapRecord[]{new EqMapRecord{id = 0, name = "superscript"},
			new EqMapRecord{id = 1, name = "subscript"},
			new EqMapRecord{id = 2, name = "super-subscript"},
			new EqMapRecord{id = 3, name = "left-superscript"},
			new EqMapRecord{id = 4, name = "left-subscript"},
			new EqMapRecord{id = 5, name = "left-super-subscript"},
			new EqMapRecord{id = 6, name = "overscript"},
			new EqMapRecord{id = 7, name = "underscript"},
			new EqMapRecord{id = 8, name = "over-underscript"},
			new EqMapRecord{id = 9, name = "large-superscript"},
			new EqMapRecord{id = 10, name = "large-subscript"},
			new EqMapRecord{id = 11, name = "large-super-subscript"},
			new EqMapRecord{id = 12, name = "large-overscript"},
			new EqMapRecord{id = 13, name = "large-underscript"},
			new EqMapRecord{id = 14, name = "large-over-underscript"},
			new EqMapRecord{id = -1, name = ""}};
			// The order differs from the integral table: "over-underscript" is 2 here but 1 there,
			// and "subscript" is 3 here but 4 there. The same layout name therefore cannot share
			// an id across the two tables.
			EqMapRecord[] eqNarySummationType = new EqMapRecord[]{new EqMapRecord{id = 0, name = "none"},
			new EqMapRecord{id = 1, name = "underscript"},
			new EqMapRecord{id = 2, name = "over-underscript"},
			new EqMapRecord{id = 3, name = "subscript"},
			new EqMapRecord{id = 4, name = "super-subscript"},
			new EqMapRecord{id = -1, name = ""}};
			// After the five single-integral layouts (0 to 4), the ids come in triples of base,
			// underscript and subscript. These are double 5 to 7, triple 8 to 10, contour 11 to
			// 13, area 14 to 16 and volume 17 to 19, so each base id is 5 plus a multiple of 3.
			EqMapRecord[] eqNaryIntegralType = new EqMapRecord[]{new EqMapRecord{id = 0, name = "indefinite"},
			new EqMapRecord{id = 1, name = "over-underscript"},
			new EqMapRecord{id = 2, name = "super-subscript"},
			new EqMapRecord{id = 3, name = "underscript"},
			new EqMapRecord{id = 4, name = "subscript"},
			new EqMapRecord{id = 5, name = "double"},
			new EqMapRecord{id = 6, name = "double-underscript"},
			new EqMapRecord{id = 7, name = "double-subscript"},
			new EqMapRecord{id = 8, name = "triple"},
			new EqMapRecord{id = 9, name = "triple-underscript"},
			new EqMapRecord{id = 10, name = "triple-subscript"},
			new EqMapRecord{id = 11, name = "contour"},
			new EqMapRecord{id = 12, name = "contour-underscript"},
			new EqMapRecord{id = 13, name = "contour-subscript"},
			new EqMapRecord{id = 14, name = "area"},
			new EqMapRecord{id = 15, name = "area-underscript"},
			new EqMapRecord{id = 16, name = "area-subscript"},
			new EqMapRecord{id = 17, name = "volume"},
			new EqMapRecord{id = 18, name = "volume-underscript"},
			new EqMapRecord{id = 19, name = "volume-subscript"},
			new EqMapRecord{id = -1, name = ""}};
			// The "under-" forms are their line counterparts plus 2: single 0 becomes under-single
			// 2, and double 1 becomes under-double 3.
			EqMapRecord[] eqLinesType = new EqMapRecord[]{new EqMapRecord{id = 0, name = "single"},
			new EqMapRecord{id = 1, name = "double"},
			new EqMapRecord{id = 2, name = "under-single"},
			new EqMapRecord{id = 3, name = "under-double"},
			new EqMapRecord{id = -1, name = ""}};
			// Over arrows are the under arrows plus 3, so under-left 1 becomes over-left 4. The
			// small forms 6 and 7 have no left-only variant.
			EqMapRecord[] eqArrowsType = new EqMapRecord[]{new EqMapRecord{id = 0, name = "under-right"},
			new EqMapRecord{id = 1, name = "under-left"},
			new EqMapRecord{id = 2, name = "under-both"},
			new EqMapRecord{id = 3, name = "over-right"},
			new EqMapRecord{id = 4, name = "over-left"},
			new EqMapRecord{id = 5, name = "over-both"},
			new EqMapRecord{id = 6, name = "small-right"},
			new EqMapRecord{id = 7, name = "small-both"},
			new EqMapRecord{id = -1, name = ""}};
			// Ids start at 14 and rise by one up to 34, except that the entry between left-harpoon
			// 30 and smile 32 takes its id from a constant. The comma after the terminator is
			// legal in a C# array initializer and adds no element.
			EqMapRecord[] eqEmbellishments = new EqMapRecord[]{new EqMapRecord{id = 14, name = "strike-thru"},
			new EqMapRecord{id = 15, name = "slash"},
			new EqMapRecord{id = 16, name = "prime"},
			new EqMapRecord{id = 17, name = "double-prime"},
			new EqMapRecord{id = 18, name = "triple-prime"},
			new EqMapRecord{id = 19, name = "star"},
			new EqMapRecord{id = 20, name = "dot"},
			new EqMapRecord{id = 21, name = "double-dot"},
			new EqMapRecord{id = 22, name = "triple-dot"},
			new EqMapRecord{id = 23, name = "overbar"},
			new EqMapRecord{id = 24, name = "hat"},
			new EqMapRecord{id = 25, name = "tilde"},
			new EqMapRecord{id = 26, name = "right-arrow"},
			new EqMapRecord{id = 27, name = "left-arrow"},
			new EqMapRecord{id = 28, name = "both-arrow"},
			new EqMapRecord{id = 29, name = "right-harpoon"},
			new EqMapRecord{id = 30, name = "left-harpoon"},
			new EqMapRecord{id = EQ_EMBELL_FROWN, name = "frown"},
			new EqMapRecord{id = 32, name = "smile"},
			new EqMapRecord{id = 33, name = "back-prime"},
			new EqMapRecord{id = 34, name = "question-mark"},		
			new EqMapRecord{id = -1, name = ""},};
			// Space widths use ids 4 to 8 rather than starting at 0.
			EqMapRecord[] eqSpaceTypes = new EqMapRecord[]{new EqMapRecord{id = 4, name = "zero"},
			new EqMapRecord{id = 5, name = "point"},
			new EqMapRecord{id = 6, name = "thin"},
			new EqMapRecord{id = 7, name = "thick"},
			new EqMapRecord{id = 8, name = "em"},
			new EqMapRecord{id = -1, name = ""}};
			// Justification ids 0 to 4 sit directly below the vertical alignment ids 5 to 7 in the
			// next table, so the two ranges do not overlap. Space ids 4 to 8 do overlap both.
			EqMapRecord[] eqJustificationNames = new EqMapRecord[]{new EqMapRecord{id = 0, name = "left"},
			new EqMapRecord{id = 1, name = "center"},
			new EqMapRecord{id = 2, name = "right"},
			new EqMapRecord{id = 3, name = "equals"},
			new EqMapRecord{id = 4, name = "decimal"},
			new EqMapRecord{id = -1, name = ""}};
			// Vertical alignment continues the numbering where justification stops, at 5.
			EqMapRecord[] eqOverallAlignTypes = new EqMapRecord[]{new EqMapRecord{id = 5, name = "top"},
			new EqMapRecord{id = 6, name = "baseline"},
			new EqMapRecord{id = 7, name = "bottom"},
			new EqMapRecord{id = -1, name = ""}};
			// Line styles start at 1, so no entry uses id 0.
			EqMapRecord[] eqOverUnderLineTypes = new EqMapRecord[]{new EqMapRecord{id = 1, name = "single"},
			new EqMapRecord{id = 2, name = "double"},
			new EqMapRecord{id = 3, name = "dashed"},
			new EqMapRecord{id = 4, name = "dotted"},
			new EqMapRecord{id = -1, name = ""}};
			// Sub-equation kinds 0 to 7 mirror component kinds -1 to -8 by id = -(n + 1). For
			// example, "function" is 1 here and -2 there. Some spellings differ ("greek-lc"
			// against "lcgreek", "numeric" against "number"), and component "private" (-9) has no
			// entry here.
			EqMapRecord[] eqSubEquationTypes = new EqMapRecord[]{new EqMapRecord{id = 0, name = "text"},
			new EqMapRecord{id = 1, name = "function"},
			new EqMapRecord{id = 2, name = "variable"},
			new EqMapRecord{id = 3, name = "greek-lc"},
			new EqMapRecord{id = 4, name = "greek-uc"},
			new EqMapRecord{id = 5, name = "symbol"},
			new EqMapRecord{id = 6, name = "matrix-vector"},
			new EqMapRecord{id = 7, name = "numeric"},
			new EqMapRecord{id = -1, name = ""}};
			// These five names match size ids -1 to -5, so for every entry here its size id is
			// -(style id + 1).
			EqMapRecord[] eqStyleNames = new EqMapRecord[]{new EqMapRecord{id = 0, name = "full"},
			new EqMapRecord{id = 1, name = "subscript"},
			new EqMapRecord{id = 2, name = "small-subscript"},
			new EqMapRecord{id = 3, name = "symbol"},
			new EqMapRecord{id = 4, name = "small-symbol"},
			new EqMapRecord{id = -1, name = ""}};
        }
    }   
}
