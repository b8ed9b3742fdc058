
/*
 * Builds lookup tables that pair numeric equation codes with readable names. The tables cover
 * templates, character groups and their sizes, fences, fractions and roots, scripts, spacing,
 * large operators, embellishments, alignment, rules and character runs. InitEquationTemplates, one
 * part of ExamViewBankV4, creates every table in a single pass as a local array of EqMapRecord
 * id/name pairs, with no input and no branching. Every table ends with a record whose id is -1 and
 * whose name is empty, so each table holds one fewer real entry than its array length.
 */
namespace garviNo.ExamViewContent
{
    public partial class ExamViewBankV4 : ExamViewContentContainer
    {

        #region  Initialization of the equation template tables

        /// <summary>
        /// A new set of arrays is built on every call. Ids are not array positions: several tables
        /// start above zero, skip values or count downward. A lookup must therefore compare the id
        /// field rather than index into the array.
        /// </summary>
        private void InitEquationTemplates()
        {
            // Ids 0 to 6 are written as literals. The four set operators take their ids from class
            // constants, so their values, and how they sit beside 0–6, come from those constants
            // and not from where they appear in this list.
            EqMapRecord[] EQ_TEMPLATE_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "fence" }, 
                new EqMapRecord { id = 1, name = "radical" }, 
                new EqMapRecord { id = 2, name = "subscript" }, 
                new EqMapRecord { id = 3, name = "summation" }, 
                new EqMapRecord { id = 4, name = "integral" }, 
                new EqMapRecord { id = 5, name = "lines" }, 
                new EqMapRecord { id = 6, name = "arrows" }, 
                new EqMapRecord { id = EQ_TEMPLATE_SETS_PRODUCT, name = "product" }, 
                new EqMapRecord { id = EQ_TEMPLATE_SETS_COPRODUCT, name = "coproduct" }, 
                new EqMapRecord { id = EQ_TEMPLATE_SETS_INTERSECTION, name = "intersection" }, 
                new EqMapRecord { id = EQ_TEMPLATE_SETS_UNION, name = "union" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Ids count down from -1 to -9, then two style constants follow. Here -1 is also the
            // real "text" entry, so the final record differs from "text" only by its name; a scan
            // that stops at the first id of -1 would end before reading any entry.
            EqMapRecord[] EQ_GROUP_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = -1, name = "text" }, 
                new EqMapRecord { id = -2, name = "function" }, 
                new EqMapRecord { id = -3, name = "variable" }, 
                new EqMapRecord { id = -4, name = "lcgreek" }, 
                new EqMapRecord { id = -5, name = "ucgreek" }, 
                new EqMapRecord { id = -6, name = "symbols" }, 
                new EqMapRecord { id = -7, name = "matrix-vector" }, 
                new EqMapRecord { id = -8, name = "number" }, 
                new EqMapRecord { id = -9, name = "private" }, 
                new EqMapRecord { id = EQ_STYLE_GREEK, name = "greek" }, 
                new EqMapRecord { id = EQ_STYLE_MATH, name = "math" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Only "default" uses 0; the named sizes run from -1 to -5. As in the group table, -1
            // is both "full" and the id of the final record, so only the name tells them apart.
            EqMapRecord[] EQ_GROUP_SIZE_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "default" }, 
                new EqMapRecord { id = -1, name = "full" }, 
                new EqMapRecord { id = -2, name = "subscript" }, 
                new EqMapRecord { id = -3, name = "small-subscript" }, 
                new EqMapRecord { id = -4, name = "symbol" }, 
                new EqMapRecord { id = -5, name = "small-symbol" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Ids 0–12 are paired fences, and 13–14 are the over and under braces. Ids 15–26 are
            // single-sided pieces in left/right pairs, with left on the odd id and right on the
            // next even one; for example, left-brace is 19 and right-brace is 20. Ids 27–29 are
            // mixed angle and vertical-bar forms, and 30 is the arc.
            EqMapRecord[] EQ_FENCE_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "parentheses" }, 
                new EqMapRecord { id = 1, name = "brackets" }, 
                new EqMapRecord { id = 2, name = "braces" }, 
                new EqMapRecord { id = 3, name = "angle-brackets" }, 
                new EqMapRecord { id = 4, name = "vertical-bars" }, 
                new EqMapRecord { id = 5, name = "double-vertical-bars" }, 
                new EqMapRecord { id = 6, name = "floor-brackets" }, 
                new EqMapRecord { id = 7, name = "ceiling-brackets" }, 
                new EqMapRecord { id = 8, name = "left-brackets" }, 
                new EqMapRecord { id = 9, name = "right-brackets" }, 
                new EqMapRecord { id = 10, name = "right-left-brackets" }, 
                new EqMapRecord { id = 11, name = "bracket-parenthesis" }, 
                new EqMapRecord { id = 12, name = "parenthesis-bracket" }, 
                new EqMapRecord { id = 13, name = "over-brace" }, 
                new EqMapRecord { id = 14, name = "under-brace" }, 
                new EqMapRecord { id = 15, name = "left-parenthesis" }, 
                new EqMapRecord { id = 16, name = "right-parenthesis" }, 
                new EqMapRecord { id = 17, name = "left-bracket" }, 
                new EqMapRecord { id = 18, name = "right-bracket" }, 
                new EqMapRecord { id = 19, name = "left-brace" }, 
                new EqMapRecord { id = 20, name = "right-brace" }, 
                new EqMapRecord { id = 21, name = "left-angle-bracket" }, 
                new EqMapRecord { id = 22, name = "right-angle-bracket" }, 
                new EqMapRecord { id = 23, name = "left-vertical-bar" }, 
                new EqMapRecord { id = 24, name = "right-vertical-bar" }, 
                new EqMapRecord { id = 25, name = "left-double-vertical-bar" }, 
                new EqMapRecord { id = 26, name = "right-double-vertical-bar" }, 
                new EqMapRecord { id = 27, name = "vertical-angle-bracket" }, 
                new EqMapRecord { id = 28, name = "angle-vertical-bracket" }, 
                new EqMapRecord { id = 29, name = "angle-vertical-angle-bracket" }, 
                new EqMapRecord { id = 30, name = "arc-over" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Despite the table's name, ids 5 and 6 are square and nth roots, and 7 and 8 are
            // division layouts. Only ids 0–4 are fraction forms proper.
            EqMapRecord[] EQ_FRACTION_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "fraction" }, 
                new EqMapRecord { id = 1, name = "small-fraction" }, 
                new EqMapRecord { id = 2, name = "diagonal-fraction" }, 
                new EqMapRecord { id = 3, name = "small-diagonal-fraction" }, 
                new EqMapRecord { id = 4, name = "slash-fraction" }, 
                new EqMapRecord { id = 5, name = "square-root" }, 
                new EqMapRecord { id = 6, name = "nth-root" }, 
                new EqMapRecord { id = 7, name = "division" }, 
                new EqMapRecord { id = 8, name = "division-quotient" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Ids 9–14 repeat, in the same order, the six forms at ids 0, 1, 2, 6, 7 and 8 in
            // their large size. For example, large-overscript is 12 and overscript is 6. The
            // left-side scripts at 3–5 have no large form here.
            EqMapRecord[] EQ_SCRIPT_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "superscript" }, 
                new EqMapRecord { id = 1, name = "subscript" }, 
                new EqMapRecord { id = 2, name = "super-subscript" }, 
                new EqMapRecord { id = 3, name = "left-superscript" }, 
                new EqMapRecord { id = 4, name = "left-subscript" }, 
                new EqMapRecord { id = 5, name = "left-super-subscript" }, 
                new EqMapRecord { id = 6, name = "overscript" }, 
                new EqMapRecord { id = 7, name = "underscript" }, 
                new EqMapRecord { id = 8, name = "over-underscript" }, 
                new EqMapRecord { id = 9, name = "large-superscript" }, 
                new EqMapRecord { id = 10, name = "large-subscript" }, 
                new EqMapRecord { id = 11, name = "large-super-subscript" }, 
                new EqMapRecord { id = 12, name = "large-overscript" }, 
                new EqMapRecord { id = 13, name = "large-underscript" }, 
                new EqMapRecord { id = 14, name = "large-over-underscript" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Several names here also appear in the operator table with different ids:
            // "underscript" is 1 here and 3 there, and "subscript" is 3 here and 4 there. A name
            // is therefore only meaningful together with the table it came from.
            EqMapRecord[] EQ_SPACE_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "none" },
                new EqMapRecord { id = 1, name = "underscript" },
                new EqMapRecord { id = 2, name = "over-underscript" },
                new EqMapRecord { id = 3, name = "subscript" },
                new EqMapRecord { id = 4, name = "super-subscript" },
                new EqMapRecord { id = -1, name = "" } 
            };

            // After "indefinite" at 0 and the two limit styles at 1–2, ids 3–4 are the plain
            // underscript and subscript forms. From 5 the ids run in triplets per operator kind:
            // plain, then underscript at +1, then subscript at +2. The kinds are double at 5,
            // triple at 8, contour at 11, area at 14 and volume at 17. For example,
            // contour-subscript is 11 + 2 = 13, and volume-underscript is 17 + 1 = 18.
            EqMapRecord[] EQ_OPERATOR_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "indefinite" }, 
                new EqMapRecord { id = 1, name = "over-underscript" }, 
                new EqMapRecord { id = 2, name = "super-subscript" }, 
                new EqMapRecord { id = 3, name = "underscript" }, 
                new EqMapRecord { id = 4, name = "subscript" }, 
                new EqMapRecord { id = 5, name = "double" }, 
                new EqMapRecord { id = 6, name = "double-underscript" }, 
                new EqMapRecord { id = 7, name = "double-subscript" }, 
                new EqMapRecord { id = 8, name = "triple" }, 
                new EqMapRecord { id = 9, name = "triple-underscript" }, 
                new EqMapRecord { id = 10, name = "triple-subscript" }, 
                new EqMapRecord { id = 11, name = "contour" }, 
                new EqMapRecord { id = 12, name = "contour-underscript" }, 
                new EqMapRecord { id = 13, name = "contour-subscript" }, 
                new EqMapRecord { id = 14, name = "area" }, 
                new EqMapRecord { id = 15, name = "area-underscript" }, 
                new EqMapRecord { id = 16, name = "area-subscript" }, 
                new EqMapRecord { id = 17, name = "volume" }, 
                new EqMapRecord { id = 18, name = "volume-underscript" }, 
                new EqMapRecord { id = 19, name = "volume-subscript" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Four forms: single and double at 0–1, and their "under" variants at 2–3.
            EqMapRecord[] EQ_SUB_OPERATOR_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "single" }, 
                new EqMapRecord { id = 1, name = "double" }, 
                new EqMapRecord { id = 2, name = "under-single" }, 
                new EqMapRecord { id = 3, name = "under-double" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Under forms are 0–2 and over forms 3–5, each as right, left, both. The small group
            // has only right (6) and both (7), so the three-step pattern does not carry past 5.
            EqMapRecord[] EQ_SUB_OPERATOR_SMALL_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "under-right" }, 
                new EqMapRecord { id = 1, name = "under-left" }, 
                new EqMapRecord { id = 2, name = "under-both" }, 
                new EqMapRecord { id = 3, name = "over-right" }, 
                new EqMapRecord { id = 4, name = "over-left" }, 
                new EqMapRecord { id = 5, name = "over-both" }, 
                new EqMapRecord { id = 6, name = "small-right" }, 
                new EqMapRecord { id = 7, name = "small-both" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Ids begin at 14, not 0, so the first record's position and id differ by 14. Frown
            // takes its id from a class constant placed between 30 and 32; its actual value is set
            // by that constant, not by where it sits in the list.
            EqMapRecord[] EQ_EMBELLISHMENT_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 14, name = "strike-thru" }, 
                new EqMapRecord { id = 15, name = "slash" }, 
                new EqMapRecord { id = 16, name = "prime" }, 
                new EqMapRecord { id = 17, name = "double-prime" }, 
                new EqMapRecord { id = 18, name = "triple-prime" }, 
                new EqMapRecord { id = 19, name = "star" }, 
                new EqMapRecord { id = 20, name = "dot" }, 
                new EqMapRecord { id = 21, name = "double-dot" }, 
                new EqMapRecord { id = 22, name = "triple-dot" }, 
                new EqMapRecord { id = 23, name = "overbar" }, 
                new EqMapRecord { id = 24, name = "hat" }, 
                new EqMapRecord { id = 25, name = "tilde" }, 
                new EqMapRecord { id = 26, name = "right-arrow" }, 
                new EqMapRecord { id = 27, name = "left-arrow" }, 
                new EqMapRecord { id = 28, name = "both-arrow" }, 
                new EqMapRecord { id = 29, name = "right-harpoon" }, 
                new EqMapRecord { id = 30, name = "left-harpoon" }, 
                new EqMapRecord { id = EQ_EMBELL_FROWN, name = "frown" }, 
                new EqMapRecord { id = 32, name = "smile" }, 
                new EqMapRecord { id = 33, name = "back-prime" }, 
                new EqMapRecord { id = 34, name = "question-mark" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Space widths run from 4 to 8, with no entries for 0–3.
            EqMapRecord[] EQ_MATH_SPACE_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 4, name = "zero" }, 
                new EqMapRecord { id = 5, name = "point" }, 
                new EqMapRecord { id = 6, name = "thin" }, 
                new EqMapRecord { id = 7, name = "thick" }, 
                new EqMapRecord { id = 8, name = "em" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Horizontal alignments use 0–4.
            EqMapRecord[] EQ_ALIGNMENT_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "left" }, 
                new EqMapRecord { id = 1, name = "center" }, 
                new EqMapRecord { id = 2, name = "right" }, 
                new EqMapRecord { id = 3, name = "equals" }, 
                new EqMapRecord { id = 4, name = "decimal" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Vertical pile alignments continue at 5–7, so together with the previous table the
            // ids 0–7 are each used once with no overlap.
            EqMapRecord[] EQ_PILE_ALIGNMENT_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 5, name = "top" }, 
                new EqMapRecord { id = 6, name = "baseline" }, 
                new EqMapRecord { id = 7, name = "bottom" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // Ids start at 1, and no record has id 0, so looking up a code of 0 in this table
            // finds no name.
            EqMapRecord[] EQ_RULE_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 1, name = "single" }, 
                new EqMapRecord { id = 2, name = "double" }, 
                new EqMapRecord { id = 3, name = "dashed" }, 
                new EqMapRecord { id = 4, name = "dotted" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // These are the same eight categories as the first eight entries of the group table,
            // in the same order. Here they are numbered upward from 0 instead of downward from -1,
            // so "variable" is 2 here and -3 there.
            EqMapRecord[] EQ_CHAR_RUN_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "text" }, 
                new EqMapRecord { id = 1, name = "function" }, 
                new EqMapRecord { id = 2, name = "variable" }, 
                new EqMapRecord { id = 3, name = "greek-lc" }, 
                new EqMapRecord { id = 4, name = "greek-uc" }, 
                new EqMapRecord { id = 5, name = "symbol" }, 
                new EqMapRecord { id = 6, name = "matrix-vector" }, 
                new EqMapRecord { id = 7, name = "numeric" }, 
                new EqMapRecord { id = -1, name = "" } 
            };

            // These are the five named sizes of the group-size table, in the same order, numbered
            // from 0 instead of -1. For example, "symbol" is 3 here and -4 there, and this table
            // has no "default" entry.
            EqMapRecord[] EQ_GROUP_CHAR_RUN_NAMES = new EqMapRecord[] {
                new EqMapRecord { id = 0, name = "full" }, 
                new EqMapRecord { id = 1, name = "subscript" }, 
                new EqMapRecord { id = 2, name = "small-subscript" }, 
                new EqMapRecord { id = 3, name = "symbol" }, 
                new EqMapRecord { id = 4, name = "small-symbol" }, 
                new EqMapRecord { id = -1, name = "" } 
            };
        #endregion
        }
    }
}
