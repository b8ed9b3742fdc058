#region Usings
using System;
using System.Xml.Serialization;
using System.Drawing;
using System.Drawing.Drawing2D;
#endregion

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// This enumeration defines the subscript types.  It is stored in the iD
    /// field of the tTable structure for such tables.
    /// </summary>
    public enum SubscriptType
    {
        /// <summary>Undefined</summary>
        UNDEFINED           = -1,

        /// <summary>X^y</summary>
        EQ_SUPER_RIGHT      = 0,   

        /// <summary>Xy</summary>
        EQ_SUB_RIGHT        = 1,

        /// <summary>X^yz</summary>                          
        EQ_SUPER_SUB_RIGHT  = 2,      

        /// <summary>^yX</summary>
        EQ_SUPER_LEFT       = 3,                                
       
        /// <summary>yX</summary>         
        EQ_SUB_LEFT         = 4,                

        /// <summary>^yzX</summary>                                                  
        EQ_SUPER_SUB_LEFT   = 5,     

        /// <summary>X over y </summary>
        EQ_OVER             = 6,                                   
        
        /// <summary>X under y</summary>         
        EQ_UNDER            = 7,                                        
       
        /// <summary>X with two lines (overline, underline)</summary>                
        EQ_OVER_UNDER       = 8,                                      

        /// <summary>X, with y superscripted over two or more lines of X</summary>                       
        EQ_LARGE_SUPER      = 9,      

        /// <summary>X, with y subscripted under two or more lines of X</summary>
        EQ_LARGE_SUB        = 10,                 

        /// <summary>X, with y superscripted and z subscripted similarly (to be obsoleted)</summary>
        EQ_LARGE_SUPER_SUB  = 11,                                     

        /// <summary>X, with y overscripted over two or more lines of X</summary>
        EQ_LARGE_OVER       = 12,                                         
        
        /// <summary>X, with y underscripted under two or more lines of X</summary>         
        EQ_LARGE_UNDER      = 13,           

        /// <summary>X, with y over top and y under bottom for two or more lines of X</summary>
        EQ_LARGE_OVER_UNDER = 14,                     

        /// <summary>Extensible shape</summary>
        EQ_SHAPE            = 15
    }
    
    /// <summary>
    /// The types of graph equations that are supported
    /// </summary>
    public enum EquationType
    {
        /// <summary>The y equals f(x) type</summary>
        GRAPH_EQ_FUNCX          = 0,
        /// <summary>x equals f(y) type</summary>
        GRAPH_EQ_FUNCY          = 1,
        /// <summary>y equals ax^2 + bx + c type</summary>
        GRAPH_EQ_PARABOLA       = 2,
        /// <summary>x^2 + y^2 = r^2 type</summary>
        GRAPH_EQ_CIRCLE         = 3,
        /// <summary>(x/a)^2 + (y/b)^2 = 1 type</summary>
        GRAPH_EQ_ELLIPSE        = 4,
        /// <summary>(x/a)^2 - (x/b)^2 = 1 type</summary>
        GRAPH_EQ_HYPERBOLA      = 5,
        /// <summary>Points to be plotted on graph with no connecting line or curve</summary>
        GRAPH_EQ_POINT          = 6,
        /// <summary>y = ax + b type</summary>
        GRAPH_EQ_SEGMENT        = 7,
        /// <summary>y = f(x) where f(x) uses all positive integral powers of x</summary>
        GRAPH_EQ_POLYNOMIAL     = 8,
        /// <summary>x = f(t), y = g(t) as t varies type</summary>
        GRAPH_EQ_PARAMETRIC     = 9,
        /// <summary>Curve described by normal distribution</summary>
        GRAPH_EQ_NORMALCURVE    = 10,
        /// <summary>Picture placed relative to location of data</summary>
        GRAPH_EQ_PICTURE        = 11,
        /// <summary>Text string placed relative to location of data</summary>
        GRAPH_EQ_TEXT           = 12,
        /// <summary>Compound curve</summary>
        GRAPH_EQ_COMPOUND       = 13,
        /// <summary>r = f(q) type</summary>
        GRAPH_EQ_FUNCR          = 14,
        /// <summary>(r, q)</summary>
        GRAPH_EQ_POINTTHETA     = 15,
        /// <summary>A line that passes through a given point</summary>
        GRAPH_EQ_LINEPOINT      = 16,
        /// <summary>A line segment described by two endpoints</summary>
        GRAPH_EQ_LINESEGMENT    = 17,
        /// <summary>A ray described by an endpoint and a second point describing the direction</summary>
        GRAPH_EQ_RAY            = 18,
        /// <summary>A line described by two points, indicating the direction</summary>
        GRAPH_EQ_LINE           = 19,
        /// <summary>A box and whisker plot</summary>
        GRAPH_EQ_BOXWHISKER     = 20,
        /// <summary>An equation referring to a vector</summary>
        GRAPH_EQ_VECTOR         = 21,
        /// <summary>A polyline e.g. a composition of lines</summary>
        GRAPH_EQ_SHAPE          = 22,
        /// <summary>A equation or set of data defining a pie chart</summary>
        GRAPH_EQ_PIECHART       = 23
    }
    
    /// <summary>
    /// The different types of Platform file formats that ExamView supports.
    /// </summary>
    public enum ExamViewPlatformOrigin : int
    {
        /// <summary>Indicates that the file is an ExamView PC file.</summary>
        Windows = 0,
        /// <summary>Indicates that the file is an ExamView Mac file.</summary>
        Mac,
        /// <summary>Indicates that the file is an invalide platform type.</summary>
        Invalid
    }

    /// <summary>
    /// Table flags applicable to WordPerfect tables
    /// </summary>
    public enum TableFlags : int
    {
        /// <summary>Table is protected.  This means table might display differently (e.g., table borders might be omitted when packager displays table)</summary>
        TABLEFLAG_PROTECTED     = 0x0001,
        /// <summary>There is one line of white space above the table when printed</summary>
        TABLEFLAG_SPACEABOVE    = 0x0002,
        /// <summary>Prevents white space that occurs between single line tables (determined via DERRIVED) from occurring.</summary>
        TABLEFLAG_GLUEBOTTOM    = 0x0004,
        /// <summary>Table needs to be recalculated.  This can be used to flag that corrective steps are required if we are making modifications to cell contents and cell connectivity</summary>
        TABLEFLAG_NEEDRECALC    = 0x0008,
        /// <summary>Align by baseline</summary>
        TABLEFLAG_ALIGNBASELINE = 0x0010,
        /// <summary>Just Center</summary>
        TABLEFLAG_JUSTCENTER    = 0x0020,
        /// <summary>Just Right</summary>
        TABLEFLAG_JUSTRIGHT     = 0x0040,
        /// <summary>Keep table in a single page (no page break)</summary>
        TABLEFLAG_KEEPTOGETHER  = 0x0080,
        /// <summary>Allow (1 row, 1 column) table to contain no text</summary>
        TABLEFLAG_ALLOWEMPTY    = 0x0100,
        /// <summary>Cell starts the table</summary>
        CELLFLAG_STARTTABLE     = 0x0001
    }

    /// <summary>
    /// The different types of Objects that ExamView supports.
    /// </summary>
    public enum ObjectType : int
    {
        /// <summary>Picture objects contain data of type Image.</summary>
        PICTURE = 1,
        /// <summary>Field objects contain data of type Int32 or String.</summary>
        FIELD,
        /// <summary>Equation objects contain data of an array of struct EquationParts.</summary>
        EQUATION,
        /// <summary>Hyperlink objects contain data of type string.</summary>
        HYPERLINK,
        /// <summary>Graph objects contain data of a combination of MathML and graph
        /// specific XML that defines all data necessary to graph the equation.</summary>
        GRAPH,
        /// <summary>Variable objects contain data that defines variables for the question.</summary>
        VARIABLE,
        /// <summary>
        /// With no explicit values these continue after VARIABLE = 6, so Label is 7, EQUATION5 is 8
        /// and GRAPH5 is 9.
        /// </summary>
        Label,
        EQUATION5,
        GRAPH5
    }
        
    /// <summary>
    /// Describes the types of text styles that ExamView supports.
    /// </summary>
    public enum Textface : int
    {
        /// <summary>Plain Text</summary>
        WP_STYLE_PLAIN              = 0x00,
        /// <summary>All text is bolded.</summary>
        WP_STYLE_BOLD               = 0x01,
        /// <summary>All text is underlined.</summary>
        WP_STYLE_UNDERLINE          = 0x02,
        /// <summary>All text is italicized.</summary> 
        WP_STYLE_ITALIC             = 0x04,
        /// <summary>All text is superscripted.</summary>
        WP_STYLE_SUPERSCRIPT        = 0x08,
        /// <summary>All text is subscripted.</summary>
        WP_STYLE_SUBSCRIPT          = 0x010,
        /// <summary>All text is struck through.</summary>
        WP_STYLE_STRIKETHRU         = 0x020,
        /// <summary>All text is double underlined.</summary>
        WP_STYLE_DOUBLEUNDERLINE    = 0x040,
        /// <summary>All text is dotted underlined.</summary>
        WP_STYLE_DOTTEDUNDERLINE    = 0x080,
        /// <summary>All text is lined above.</summary>
        WP_STYLE_ABOVELINE          = 0x0100,
        /// <summary>All text is hidden.</summary>
        WP_STYLE_HIDDEN             = 0x0200,
        /// <summary>All text is a oulined font type.</summary>
        WP_STYLE_OUTLINE            = 0x0100000,
        /// <summary>All text is a shadowed font type.</summary>
        WP_STYLE_SHADOW             = 0x0200000,
        /// <summary>All text is a condensed font type.</summary>
        WP_STYLE_CONDENSED          = 0x0400000,
        /// <summary>All text is an extended font type.</summary>
        WP_STYLE_EXTENDED           = 0x0800000,
        /// <summary>
        /// The user style bits sit above the font-type bits. 0x40000000 is the highest value that
        /// still fits a positive int.
        /// </summary>
        WP_STYLE_USER1              = 0x01000000,
        WP_STYLE_USER2              = 0x02000000,
        WP_STYLE_USER3              = 0x04000000,
        WP_STYLE_USER4              = 0x08000000,        
        WP_STYLE_USER5              = 0x10000000,
        WP_STYLE_USER6              = 0x20000000,
        WP_STYLE_USER7              = 0x40000000
    }
    
    /// <summary>
    /// The different types of questions that ExamView supports.
    /// </summary>
    public enum QuestionType : int
    {
        /// <summary>True False question type.</summary>
        TrueFalse,
        /// <summary>Modified True False question type.</summary>
        ModifiedTrueFalse,
        /// <summary>Multiple Choice question type.</summary>
        MultipleChoice,
        /// <summary>Multiple Response question type.</summary>
        MultipleResponse,
        /// <summary>Bimodal question type.</summary>
        Bimodal,
        /// <summary>Yes No question type.</summary>
        YesNo,
        /// <summary>Numeric Response question type.</summary>
        NumericResponse,
        /// <summary>Completion question type.</summary>
        Completion,
        /// <summary>Matching question type.</summary>
        Matching,
        /// <summary>Short Answer question type.</summary>
        ShortAnswer,
        /// <summary>Problem question type.</summary>
        Problem,
        /// <summary>Essay question type.</summary>
        Essay,
        /// <summary>Case question type.</summary>
        Case,
        /// <summary>Other question type.</summary>
        Other,
        /// <summary>Yes, no or uncertain; no file code carries it.</summary>
        YesNoUncertain,
        // Kinds the Desktop converters name that have no member above.
        General,
        Dual,
        WriteMultipleChoiceEquationTable,
        Embedded,
        FillInTheBlankWithWordList,
        Sorting,
        Prioritizing,
        OpenEnded,
        DragAndDrop,
        TBox,
        GrammarCheck
    }

    /// <summary>
    /// Question sections if any will have a section type.
    /// </summary>
    public enum QuestionSectionType : int
    {
        /// <summary>
        /// Values run 0 to 3 in declaration order.
        /// </summary>
        Question,
        Answer,
        Narrative,
        MatchingGroup
    }

    /// <summary>
    /// The different types of files that ExamView supports.
    /// </summary>
    public enum ExamViewFileType : int
    {
        /// <summary>The file is a Test file.</summary>
        Test = 0,
        /// <summary>The file is a Bank file.</summary>
        Bank,
        /// <summary>The file is an Invalid type.</summary>
        Invalid
    }

    /// <summary>
    /// Keys for the parts of a question's content.
    /// </summary>
    public enum DictionaryKeys : int
    {
        /// <summary>
        /// Values run 0 to 4 in declaration order.
        /// </summary>
        QuestionText = 0,
        AnswerChoices,
        CorrectAnswers,
        Rationale,
        Feedback
    }

    #region Equation5 types
    /// <summary>
    /// Each value names the letter sequence used to label choices. Pairs such as ABCDE_FGHIJ name
    /// two sequences.
    /// </summary>
    public enum MultipleChoiceSequence : int
    {
        MC_SEQUENCE_ABCDE               = 0x00,
        MC_SEQUENCE_ABCDE_FGHIJ         = 0x01,
        MC_SEQUENCE_ABCDE_FGHJK         = 0x02,
        MC_SEQUENCE_ABCDE_JKLMN         = 0x03,
        MC_SEQUENCE_FGHIJ_ABCDE         = 0x04,
        MC_SEQUENCE_FGHJK_ABCDE         = 0x05,
        MC_SEQUENCE_JKLMN_ABCDE         = 0x06
    }
    #endregion
    #region Graph declarations
    /// <summary>
    /// Left, Center, Right, Full Horizontal Alignment constants
    /// </summary>
    public enum HorizontalAlignment : int
    {
        /// <summary>
        /// Horizontal codes are 1 to 4 and vertical codes are 5 to 7, so the two sets never share a
        /// value.
        /// </summary>
        /// <summary>No ruler alignment recorded for the cell.</summary>
        OffTheLeft                      = 0,
        JUST_LEFT                       = 1,
        JUST_CENTER                     = 2,
        JUST_RIGHT                      = 3,
        JUST_FULL                       = 4
    }

    /// <summary>
    /// Top, Center, Bottom, Vertical Alignment constants
    /// </summary>
    public enum VerticalAlignment : int
    {
        /// <summary>
        /// Numbering continues from the horizontal codes so a single value identifies the axis.
        /// </summary>
        JUST_TOP                        = 5,
        JUST_VCENTER                    = 6,
        JUST_BOTTOM                     = 7
    }

    /// <summary>
    /// NONE is 0, INLINE is 1 and SEPARATE is 2.
    /// </summary>
    public enum DisplayPoints : int
    {
        NONE = 0,
        INLINE,
        SEPARATE
    }

    #endregion
    public partial class WPGraph
    {
        /// <summary>
        /// Creates a rectangle from the supplied left, top, right and bottom edges.
        /// </summary>
        private Rectangle DrawModRectangle(int left, int top, int right, int bottom)
        {
            // Converts edges to a width and height. For example, left 10, top 20, right 50, bottom
            // 80 gives a rectangle at (10,20) that is 40 wide and 60 high. A right edge left of
            // the left edge gives a negative width.
            return new Rectangle(left, top, right - left, bottom - top);
        }        

       

        /// <summary>
        /// Returns the direction from the first point to the second in degrees, always in [0, 360),
        /// counted from the positive x direction toward positive y. For example, (0,0) to (1,1)
        /// gives 45, (0,0) to (-1,1) gives 135, and (0,0) to (1,-1) gives 315. Coincident points
        /// give 0.
        /// </summary>
        public double Angle(double px1, double py1, double px2, double py2)
        {
            double adjacent = px2 - px1;
            double opposite = py2 - py1;
            double angle    = 0;

            // Vertical and horizontal cases are handled apart so Atan never divides by a zero
            // adjacent. Straight up in y gives 90 and straight down gives 270.
            if (adjacent == 0)
            {
                if (opposite == 0)                
                    angle = 0;                
                else if (opposite > 0)                
                    angle = 2 * Math.PI / 4;
                else
                    angle = 3 * (2 * Math.PI / 4);
            }
            else if (opposite == 0)
            {
                if (adjacent > 0)                
                    angle = 0;                
                else                
                    angle = 2 * Math.PI / 2;                
            }
            else
            {
                // Atan only covers (-90, 90) degrees. Points to the left get 180 added, and points
                // below and to the right get 360 added, so the result is never negative.
                if (adjacent < 0)                
                    angle = Math.Atan(opposite/adjacent) + 2 * Math.PI / 2;                
                else if (opposite < 0)                
                    angle = Math.Atan(opposite / adjacent) + 4 * Math.PI / 2;                
                else                
                    angle = Math.Atan(opposite / adjacent);               
            }

            // The branches above work in radians; callers get degrees.
            angle = angle * 180 / Math.PI;
            return angle;
        }
       
        
        /// <summary>
        /// Maps the equation's shade code to a new brush on each call. -1 gives a transparent fill,
        /// 6 gives a solid fill in the equation colour, and any other code becomes a hatch pattern
        /// chosen by GetHatchStyle.
        /// </summary>
        private Brush FillGraphShade(WPGraphEquationRecordW theEquation)
        {
            ExamViewUtilities objUtilities = new ExamViewUtilities();

            if (theEquation.shade == -1 || theEquation.shade == 6)
            {
                if (theEquation.shade == -1)
                    return new SolidBrush(Color.Transparent);
                else
                    return (new SolidBrush(objUtilities.ColorIndexToRGB(theEquation.color)));
            }
            // The hatch background is transparent, so whatever is drawn beneath the shape shows
            // between the hatch lines.
            return (new HatchBrush(GetHatchStyle(theEquation.shade), objUtilities.ColorIndexToRGB(theEquation.color), Color.Transparent));
        }  

        /// <summary>
        /// Returns the position of the name in the list below, compared without regard to case. A
        /// name starting with "block(" returns GRAPH_SHAPE_UNITBLOCKS, and an unknown name returns
        /// -1. The returned index is the shape code, so reordering or inserting names changes the
        /// meaning of existing codes.
        /// </summary>
        private int GetGraphShapeIndex(string VariableText)
        {
            string[] eqGraphShapes = 
            { 
                "triangle", "trigon", "righttriangle", "righttriangle2", "righttriangle3",
                "righttriangle4", "square", "rectangle", "quadrilateral", "parallelogram",
                "rhombus", "trapezoid","prism", "pentagon", "hexagon", "heptagon", "octagon",
                "cylinder", "pyramid", "sphere", "cone", "bar", "bar2", "parallelogram2", 
                "grid", "\0" 
            };

            // The loop stops at the entry whose first character is '\0', so that entry must stay
            // last and new names go before it.
            for (int t = 0; eqGraphShapes[t][0] != '\0'; t++)
            {
                if (string.Compare(VariableText, eqGraphShapes[t], true) == 0)
                    return (t);
            }
            // The length test keeps Substring from throwing on text shorter than six characters.
            // Only the prefix is checked; whatever follows "block(" is not looked at here.
            if (VariableText.Length >= 6 && string.Compare(VariableText.ToLower().Substring(0, 6), "block(") == 0)
                return GRAPH_SHAPE_UNITBLOCKS;
            return (-1);
        }
       
        /// <summary>
        /// add graph data preceding the graph equation (mainly exam view variables)
        /// </summary>
        /// <param name="objVariables"> array of variables </param>
        private void AddGraphVariables(ExamViewVariables[] objVariables)
        {
            string  strVariableName = string.Empty;
            bool    bVariableExists, bDisableVarLockDown;
            int     eqType;
            
            bVariableExists = bDisableVarLockDown = false;

            // Saves the parser's require-definitions state, then forces it on while the variables
            // are added. It is restored at the end.
            bDisableVarLockDown = objWPEQParse.GetRequireDefsState();
            objWPEQParse.SetRequireDefsState(true);

            // now run through the array of variable records and add them to the math parsing table...
            for (int varIndex = 0; varIndex < objVariables.Length; varIndex++)
            {               
                strVariableName = objVariables[varIndex].name;
                bVariableExists = objWPEQParse.IsVariableExistInTable(strVariableName);                

                eqType = objVariables[varIndex].algType;
                
                // A name already in the table is not added again, but it still receives the value
                // below. When a name repeats in the array, the later entry's value wins.
                if (!bVariableExists)
                {
                    // varType 2 registers a function from its definition text; any other varType
                    // registers a plain variable of the algType kind.
                    if (objVariables[varIndex].varType == 2)
                        objWPEQParse.AddFunctionToTable(strVariableName, objVariables[varIndex].definition);
                    else
                        objWPEQParse.AddVariableToTable(strVariableName, eqType);
                }

                // algType 1 takes the numeric value and 2 the string value. Other types are only
                // registered and get no value here.
                switch (eqType)
                {
                    case 1:
                        bVariableExists = objWPEQParse.SetVariableValue(strVariableName, objVariables[varIndex].value);
                        break;
                    case 2:
                        bVariableExists = objWPEQParse.SetVariableText(strVariableName, objVariables[varIndex].stringValue);
                        break;
                    default:
                        break;
                }                    
            }
            // Puts back the state saved before the loop. With an empty array, this toggle is the
            // only effect.
            objWPEQParse.SetRequireDefsState(bDisableVarLockDown);
        }
    }
}
