/*
 * Fills a fixed set of lookup tables that pair numeric equation codes with text names: templates,
 * styles, sizes, per-template subtypes, accents, spaces, alignments, matrix borders, and preferred
 * fonts and sizes. The constructor is the only member. It passes the platform origin and version
 * numbers to the base class, then assigns each table a literal array of EqMapRecord entries. All
 * seventeen tables end with a record whose id is -1 and whose name is empty.
 */
using System.IO.Compression;
using garviNo.ExamViewContent;

namespace garviNo.ExamViewContent
{
    public partial class ExamViewTestV4 : ExamViewContentContainer    
    {
        /// <summary>
        /// The constructor is internal, so only code in the same assembly can create instances. C#
        /// runs base(platformOrigin, majorVersion, minorVersion) before this body, so none of the
        /// tables below is assigned while the base constructor is running. Every array is declared
        /// with an explicit length. C# requires that length to equal the number of initializers
        /// exactly, so adding or removing a record also means changing the bracketed size, or the
        /// file will not compile.
        /// </summary>
        internal ExamViewTestV4(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion)
            : base(platformOrigin, majorVersion, minorVersion)
        {
            // Template kinds. Fence through arrows take the literal ids 0 to 6. The four set
            // templates (product, coproduct, intersection, union) take their ids from named
            // constants instead, so their numbers are whatever those constants hold, not a
            // continuation of the 0 to 6 run. There are eleven named entries plus the closing
            // record, which gives the length 12.
            _gTemplateName = new EqMapRecord[12] { new EqMapRecord{ id = 0, name = "fence"},
                                                   new EqMapRecord{ id = 1, name = "radical"},
                                                   new EqMapRecord{ id = 2, name = "subscript"},
                                                   new EqMapRecord{ id = 3, name = "summation"},
                                                   new EqMapRecord{ id = 4, name = "integral"},
                                                   new EqMapRecord{ id = 5, name = "lines"},
                                                   new EqMapRecord{ id = 6, name = "arrows"},
                                                   new EqMapRecord{ id = EQ_TEMPLATE_SETS_PRODUCT, name = "product"},
                                                   new EqMapRecord{ id = EQ_TEMPLATE_SETS_COPRODUCT, name = "coproduct"},
                                                   new EqMapRecord{ id = EQ_TEMPLATE_SETS_INTERSECTION, name = "intersection"},
                                                   new EqMapRecord{ id = EQ_TEMPLATE_SETS_UNION, name = "union"},
                                                   new EqMapRecord{ id = -1, name = "" }
                                                 };

            // Style names use negative ids from -1 ("text") down to -9 ("private"), followed by
            // the constant-valued greek and math entries. The id -1 appears twice, once for "text"
            // and once for the closing record. In this table the two can be told apart only by the
            // name, so any lookup by id that walks the array in order meets "text" first.
            _gStyleName = new EqMapRecord[12] { new EqMapRecord{ id = -1, name = "text"},
                                                new EqMapRecord{ id = -2, name = "function"},
                                                new EqMapRecord{ id = -3, name = "variable"},
                                                new EqMapRecord{ id = -4, name = "lcgreek"},
                                                new EqMapRecord{ id = -5, name = "ucgreek"},
                                                new EqMapRecord{ id = -6, name = "symbols"},
                                                new EqMapRecord{ id = -7, name = "matrix-vector"},
                                                new EqMapRecord{ id = -8, name = "number"},
                                                new EqMapRecord{ id = -9, name = "private"},
                                                new EqMapRecord{ id = EQ_STYLE_GREEK, name = "greek"},
                                                new EqMapRecord{ id = EQ_STYLE_MATH, name = "math"},
                                                new EqMapRecord{ id = -1, name = "" }
                                                  };

            // Size styles run from 0 ("default") down to -5 ("small-symbol"). As in the style-name
            // table, -1 is both a real entry ("full") and the id of the closing record. Apart from
            // "default", the names line up with the preference-size table further down: for
            // example, "subscript" is -2 here and 1 there, so a size id n in that table carries
            // the same name as -(n+1) here.
            _gStyleSize = new EqMapRecord[7] { new EqMapRecord{ id = 0, name = "default"},
                                               new EqMapRecord{ id = -1, name = "full"},
                                               new EqMapRecord{ id = -2, name = "subscript"},
                                               new EqMapRecord{ id = -3, name = "small-subscript"},
                                               new EqMapRecord{ id = -4, name = "symbol"},
                                               new EqMapRecord{ id = -5, name = "small-symbol"},
                                               new EqMapRecord{ id = -1, name = "" }
                                             };

            // Fence subtypes are numbered consecutively from 0 ("parentheses") to 30 ("arc-over")
            // with no gaps. Thirty-one named entries plus the closing record give the length 32.
            // The run covers paired delimiters (0 to 7), mixed or one-sided brackets (8 to 12),
            // over- and under-braces (13 and 14), single delimiters by side (15 to 26), and mixed
            // angle and vertical forms (27 to 29).
            _gFenceSubType = new EqMapRecord[32] { new EqMapRecord{ id =  0, name = "parentheses"},
                                                   new EqMapRecord{ id =  1, name = "brackets"},
                                                   new EqMapRecord{ id =  2, name = "braces"},
                                                   new EqMapRecord{ id =  3, name = "angle-brackets"},
                                                   new EqMapRecord{ id =  4, name = "vertical-bars"},
                                                   new EqMapRecord{ id =  5, name = "double-vertical-bars"},
                                                   new EqMapRecord{ id =  6, name = "floor-brackets"},
                                                   new EqMapRecord{ id =  7, name = "ceiling-brackets"},
                                                   new EqMapRecord{ id =  8, name = "left-brackets"},
                                                   new EqMapRecord{ id =  9, name = "right-brackets"},
                                                   new EqMapRecord{ id = 10, name = "right-left-brackets"},
                                                   new EqMapRecord{ id = 11, name = "bracket-parenthesis"},
                                                   new EqMapRecord{ id = 12, name = "parenthesis-bracket"},
                                                   new EqMapRecord{ id = 13, name = "over-brace"},
                                                   new EqMapRecord{ id = 14, name = "under-brace"},
                                                   new EqMapRecord{ id = 15, name = "left-parenthesis"},
                                                   new EqMapRecord{ id = 16, name = "right-parenthesis"},
                                                   new EqMapRecord{ id = 17, name = "left-bracket"},
                                                   new EqMapRecord{ id = 18, name = "right-bracket"},
                                                   new EqMapRecord{ id = 19, name = "left-brace"},
                                                   new EqMapRecord{ id = 20, name = "right-brace"},
                                                   new EqMapRecord{ id = 21, name = "left-angle-bracket"},
                                                   new EqMapRecord{ id = 22, name = "right-angle-bracket"},
                                                   new EqMapRecord{ id = 23, name = "left-vertical-bar"},
                                                   new EqMapRecord{ id = 24, name = "right-vertical-bar"},
                                                   new EqMapRecord{ id = 25, name = "left-double-vertical-bar"},
                                                   new EqMapRecord{ id = 26, name = "right-double-vertical-bar"},
                                                   new EqMapRecord{ id = 27, name = "vertical-angle-bracket"},
                                                   new EqMapRecord{ id = 28, name = "angle-vertical-bracket"},
                                                   new EqMapRecord{ id = 29, name = "angle-vertical-angle-bracket"},
                                                   new EqMapRecord{ id = 30, name = "arc-over"},
                                                   new EqMapRecord{ id = -1, name = "" }
                                                 };

            // These are subtypes of the radical template, which also holds the fraction and
            // division layouts as well as roots. The ids run from 0 ("fraction") to 8
            // ("division-quotient") without gaps. Nine entries plus the closing record give the
            // length 10, so a new subtype would take id 9 and need the length changed to 11.
            _gRadicalSubType =  new EqMapRecord[10] { new EqMapRecord{ id = 0, name = "fraction"},
                                                      new EqMapRecord{ id = 1, name = "small-fraction"},
                                                      new EqMapRecord{ id = 2, name = "diagonal-fraction"},
                                                      new EqMapRecord{ id = 3, name = "small-diagonal-fraction"},
                                                      new EqMapRecord{ id = 4, name = "slash-fraction"},
                                                      new EqMapRecord{ id = 5, name = "square-root"},
                                                      new EqMapRecord{ id = 6, name = "nth-root"},
                                                      new EqMapRecord{ id = 7, name = "division"},
                                                      new EqMapRecord{ id = 8, name = "division-quotient"},
                                                      new EqMapRecord{ id = -1, name = "" }
                                                    };

            // Script subtypes, ids 0 to 14. They form two groups of the same shape: 0 to 8 are the
            // ordinary forms and 9 to 14 are "large-" forms. Among the large forms, ids 9 to 11
            // match the names of 0 to 2, and ids 12 to 14 match the names of 6 to 8. There are no
            // large versions of the left-side scripts 3 to 5.
            _gSubscriptSubType = new EqMapRecord[16]{ new EqMapRecord{ id =  0, name = "superscript"},
                                                      new EqMapRecord{ id =  1, name = "subscript"},
                                                      new EqMapRecord{ id =  2, name = "super-subscript"},
                                                      new EqMapRecord{ id =  3, name = "left-superscript"},
                                                      new EqMapRecord{ id =  4, name = "left-subscript"},
                                                      new EqMapRecord{ id =  5, name = "left-super-subscript"},
                                                      new EqMapRecord{ id =  6, name = "overscript"},
                                                      new EqMapRecord{ id =  7, name = "underscript"},
                                                      new EqMapRecord{ id =  8, name = "over-underscript"},
                                                      new EqMapRecord{ id =  9, name = "large-superscript"},
                                                      new EqMapRecord{ id = 10, name = "large-subscript"},
                                                      new EqMapRecord{ id = 11, name = "large-super-subscript"},
                                                      new EqMapRecord{ id = 12, name = "large-overscript"},
                                                      new EqMapRecord{ id = 13, name = "large-underscript"},
                                                      new EqMapRecord{ id = 14, name = "large-over-underscript"},
                                                      new EqMapRecord{ id = -1, name = "" }
                                                    };

            // Summation subtypes describe where the limits sit, from 0 ("none") to 4
            // ("super-subscript"). Five entries plus the closing record give the length 6. Several
            // names, such as "underscript" and "subscript", also appear in other tables with
            // different ids. Each table is therefore its own number space, and a name alone does
            // not identify an id across tables.
            _gSummationSubType = new EqMapRecord[6]{  new EqMapRecord{ id = 0, name = "none"},
                                                      new EqMapRecord{ id = 1, name = "underscript"},
                                                      new EqMapRecord{ id = 2, name = "over-underscript"},
                                                      new EqMapRecord{ id = 3, name = "subscript"},
                                                      new EqMapRecord{ id = 4, name = "super-subscript"},
                                                      new EqMapRecord{ id = -1, name = "" }
                                                    };

            // Integral subtypes, ids 0 to 19. After the first five (indefinite and the four limit
            // placements), the ids come in groups of three for each integral kind: base,
            // underscript and subscript. For example, "double" is 5 with 6 and 7, "triple" 8 to
            // 10, "contour" 11 to 13, "area" 14 to 16 and "volume" 17 to 19.
            _gIntegralSubType = new EqMapRecord[21]{  new EqMapRecord{ id = 0,  name = "indefinite"},
                                                      new EqMapRecord{ id = 1,  name = "over-underscript"},
                                                      new EqMapRecord{ id = 2,  name = "super-subscript"},
                                                      new EqMapRecord{ id = 3,  name = "underscript"},
                                                      new EqMapRecord{ id = 4,  name = "subscript"},
                                                      new EqMapRecord{ id = 5,  name = "double"},
                                                      new EqMapRecord{ id = 6,  name = "double-underscript"},
                                                      new EqMapRecord{ id = 7,  name = "double-subscript"},
                                                      new EqMapRecord{ id = 8,  name = "triple"},
                                                      new EqMapRecord{ id = 9,  name = "triple-underscript"},
                                                      new EqMapRecord{ id = 10, name = "triple-subscript"},
                                                      new EqMapRecord{ id = 11, name = "contour"},
                                                      new EqMapRecord{ id = 12, name = "contour-underscript"},
                                                      new EqMapRecord{ id = 13, name = "contour-subscript"},
                                                      new EqMapRecord{ id = 14, name = "area"},
                                                      new EqMapRecord{ id = 15, name = "area-underscript"},
                                                      new EqMapRecord{ id = 16, name = "area-subscript"},
                                                      new EqMapRecord{ id = 17, name = "volume"},
                                                      new EqMapRecord{ id = 18, name = "volume-underscript"},
                                                      new EqMapRecord{ id = 19, name = "volume-subscript"},
                                                      new EqMapRecord{ id = -1, name = "" }
                                                    };

            // Line subtypes: 0 and 1 are single and double lines, and 2 and 3 are the "under-"
            // versions of the same two. Four entries plus the closing record give the length 5.
            _gLineSubType = new EqMapRecord[5]{  new EqMapRecord{ id = 0, name = "single"},
                                                 new EqMapRecord{ id = 1, name = "double"},
                                                 new EqMapRecord{ id = 2, name = "under-single"},
                                                 new EqMapRecord{ id = 3, name = "under-double"},
                                                 new EqMapRecord{ id = -1, name = "" }
                                               };

            // Arrow subtypes. Ids 0 to 2 are the under forms (right, left, both) and 3 to 5 are
            // the over forms in the same order. Ids 6 and 7 are the small forms, which have right
            // and both but no left, so the two groups are not symmetric.
            _gArrowSubType = new EqMapRecord[9]{  new EqMapRecord{ id = 0, name = "under-right"},
                                                  new EqMapRecord{ id = 1, name = "under-left"},
                                                  new EqMapRecord{ id = 2, name = "under-both"},
                                                  new EqMapRecord{ id = 3, name = "over-right"},
                                                  new EqMapRecord{ id = 4, name = "over-left"},
                                                  new EqMapRecord{ id = 5, name = "over-both"},
                                                  new EqMapRecord{ id = 6, name = "small-right"},
                                                  new EqMapRecord{ id = 7, name = "small-both"},
                                                  new EqMapRecord{ id = -1, name = "" }
                                                };

            // Accent names start at id 14, not 0, and run without gaps to 34 ("question-mark").
            // That makes 21 named entries plus the closing record, giving the length 22. An id
            // below 14 therefore has no entry in this table.
            _gAccentName = new EqMapRecord[22]{  new EqMapRecord{ id = 14, name = "strike-thru"},
                                                 new EqMapRecord{ id = 15, name = "slash"},
                                                 new EqMapRecord{ id = 16, name = "prime"},
                                                 new EqMapRecord{ id = 17, name = "double-prime"},
                                                 new EqMapRecord{ id = 18, name = "triple-prime"},
                                                 new EqMapRecord{ id = 19, name = "star"},
                                                 new EqMapRecord{ id = 20, name = "dot"},
                                                 new EqMapRecord{ id = 21, name = "double-dot"},
                                                 new EqMapRecord{ id = 22, name = "triple-dot"},
                                                 new EqMapRecord{ id = 23, name = "overbar"},
                                                 new EqMapRecord{ id = 24, name = "hat"},
                                                 new EqMapRecord{ id = 25, name = "tilde"},
                                                 new EqMapRecord{ id = 26, name = "right-arrow"},
                                                 new EqMapRecord{ id = 27, name = "left-arrow"},
                                                 new EqMapRecord{ id = 28, name = "both-arrow"},
                                                 new EqMapRecord{ id = 29, name = "right-harpoon"},
                                                 new EqMapRecord{ id = 30, name = "left-harpoon"},
                                                 new EqMapRecord{ id = 31, name = "frown"},
                                                 new EqMapRecord{ id = 32, name = "smile"},
                                                 new EqMapRecord{ id = 33, name = "back-prime"},
                                                 new EqMapRecord{ id = 34, name = "question-mark"},
                                                 new EqMapRecord{ id = -1, name = "" }
                                               };

            // Space names use ids 4 ("zero") to 8 ("em"), so ids 0 to 3 have no entry here. Five
            // entries plus the closing record give the length 6.
            _gSpaceName = new EqMapRecord[6]{  new EqMapRecord{ id = 4, name = "zero"},
                                               new EqMapRecord{ id = 5, name = "point"},
                                               new EqMapRecord{ id = 6, name = "thin"},
                                               new EqMapRecord{ id = 7, name = "thick"},
                                               new EqMapRecord{ id = 8, name = "em"},
                                               new EqMapRecord{ id = -1, name = "" }
                                             };

            // Horizontal alignments take ids 0 to 4. The vertical alignment table that follows
            // continues at 5, so together the two tables cover 0 to 7 with no id shared between
            // them.
            _gAlignmentName = new EqMapRecord[6]{  new EqMapRecord{ id = 0, name = "left"},
                                                   new EqMapRecord{ id = 1, name = "center"},
                                                   new EqMapRecord{ id = 2, name = "right"},
                                                   new EqMapRecord{ id = 3, name = "equals"},
                                                   new EqMapRecord{ id = 4, name = "decimal"},
                                                   new EqMapRecord{ id = -1, name = "" }
                                                 };

            // Vertical alignments take ids 5 ("top") to 7 ("bottom"), continuing from the
            // horizontal alignment table. An id from either table can therefore be matched against
            // one table or the other without overlap.
            _gVAlignmentName = new EqMapRecord[4]{  new EqMapRecord{ id = 5, name = "top"},
                                                   new EqMapRecord{ id = 6, name = "baseline"},
                                                   new EqMapRecord{ id = 7, name = "bottom"},
                                                   new EqMapRecord{ id = -1, name = "" }
                                                 };

            // Matrix border styles start at 1 ("single") and run to 4 ("dotted"). Id 0 has no
            // entry in this table.
            _gMatrixBorderName = new EqMapRecord[5]{  new EqMapRecord{ id = 1, name = "single"},
                                                      new EqMapRecord{ id = 2, name = "double"},
                                                      new EqMapRecord{ id = 3, name = "dashed"},
                                                      new EqMapRecord{ id = 4, name = "dotted"},
                                                      new EqMapRecord{ id = -1, name = "" }
                                                   };
            // Preference font categories, ids 0 to 7. They follow the same order as the first
            // eight style names, where 0 here matches -1 ("text") there and 7 matches -8. Three
            // names are spelled differently between the two tables: "greek-lc"/"lcgreek",
            // "symbol"/"symbols" and "numeric"/"number". This table has nothing matching
            // "private", greek or math.
            _gPrefFontName = new EqMapRecord[9]{   new EqMapRecord{ id = 0, name = "text"},
                                                   new EqMapRecord{ id = 1, name = "function"},
                                                   new EqMapRecord{ id = 2, name = "variable"},
                                                   new EqMapRecord{ id = 3, name = "greek-lc"},
                                                   new EqMapRecord{ id = 4, name = "greek-uc"},
                                                   new EqMapRecord{ id = 5, name = "symbol"},
                                                   new EqMapRecord{ id = 6, name = "matrix-vector"},
                                                   new EqMapRecord{ id = 7, name = "numeric"},
                                                   new EqMapRecord{ id = -1, name = "" }
                                               };

            // Preference sizes, ids 0 ("full") to 4 ("small-symbol"). These are the five
            // non-default names of the size-style table, shifted from negative to non-negative
            // ids. For example, "symbol" is 3 here and -4 there. Five entries plus the closing
            // record give the length 6.
            _gPrefSizeName = new EqMapRecord[6]{   new EqMapRecord{ id = 0, name = "full"},
                                                   new EqMapRecord{ id = 1, name = "subscript"},
                                                   new EqMapRecord{ id = 2, name = "small-subscript"},
                                                   new EqMapRecord{ id = 3, name = "symbol"},
                                                   new EqMapRecord{ id = 4, name = "small-symbol"},
                                                   new EqMapRecord{ id = -1, name = "" }
                                               };

        }
    }
}
