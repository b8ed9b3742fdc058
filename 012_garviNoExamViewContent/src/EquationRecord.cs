namespace garviNo.ExamViewContent
{
    /// <summary>
    /// The codes the fence and matrix templates pass around, named where they are used.
    /// </summary>
    public partial class EquationRecord
    {
        /// <summary>Indexes into equationPrefs.defaultSpacing (the EQ_SPACING_* order).</summary>
        public enum SpacingCode
        {
            MINIMUMLINEWIDTH = 11,
            FENCEBRACKETSPACING = 13,
            FENCETOPGAP = 13,
            FENCESIDEGAP = 14,
            EQ = 15
        }

        /// <summary>How many characters IEQGetMetrics measures: one, or the four fence pieces.</summary>
        public enum MetricsCode
        {
            CHAR = 1,
            FENCE = 4
        }

        /// <summary>
        /// Template subtypes: the horizontal fences (the over and under brace and the arc of the
        /// fence table) and the templates measured with the big font.
        /// </summary>
        public enum TemplateData
        {
            EnclosedInHorizontalBrackets1 = 13,
            EnclosedInHorizontalBrackets2 = 14,
            EnclosedInLeftArrow = 30,
            WithIntegrate = 100,
            WithSummation = 101,
            WithIntegrateQuad = 102,
            WithSummationQuad = 103,
            EnclosedInTemplate = 104,
            MatrixTemplate = 105,
            CenteredContinuousIntegral = 106,
            CenteredContinuousSummation = 107,
            CenteredContinuousProduct = 108
        }

        /// <summary>Font choice for template metrics.</summary>
        public enum FontInfoCode
        {
            NORMAL = 0,
            USEBIG = 1
        }

        /// <summary>
        /// Messages a template procedure receives (the EQ_TMSG_* numbers TemplateProc sends:
        /// 2 cleanup, 3 resize, 4 draw, 5 init, 6 and 7 arrows, 8 setup).
        /// </summary>
        public enum TemplateFunctions
        {
            EQ_DESTROY = 2,
            EQ_RECALCULATE = 3,
            EQ_DRAW = 4,
            EQ_INITIALIZE = 5,
            EQ_GO_LEFT = 6,
            EQ_GO_RIGHT = 7,
            EQ_SETDATA = 8,
            EQ_HIT_TEST = 9,
            EQ_GETMINDATASIZE = 10,
            EQ_GETDATASIZE = 11
        }

        /// <summary>Matrix column (0 to 4) and row (5 to 7) alignments, as the EQ_ALIGN_* codes.</summary>
        public enum MatrixAlignment
        {
            LEFTCOLUMNALIGN = 0,
            CENTERCOLUMNALIGN = 1,
            RIGHTCOLUMNALIGN = 2,
            EQUALSALIGN = 3,
            LEFTOVERLAP = 4,
            TOPROWALIGN = 5,
            ROWTEXTALIGN = 6,
            BOTTOMROWALIGN = 7
        }

        public enum ReturnCode
        {
            EQ_OK = 1
        }

        /// <summary>Colour indexes (ColorIndexToRGB) of template placeholders.</summary>
        public enum TemplateColor
        {
            GREENPROCESSTEMPLATE = 10,
            PURPLEFENCETEMPLATE = 11
        }
    }
}
