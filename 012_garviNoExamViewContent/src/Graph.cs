/*
 * Models a graph as a tree of mutable property bags. ExamViewGraph holds the view settings, an
 * array of axis records, one display record, an array of equation records and a rendered Bitmap.
 * Each equation record pairs drawing settings with a WPGraphEqRecordW, which has one slot per
 * shape kind, from function and circle to pie chart and vector. Geometry such as centres, offsets,
 * domains and coefficients is kept as strings, so any parsing happens in the code that reads them.
 * Every class has an empty public constructor, so a reader builds an object and then sets its
 * properties; references start as null and numbers as zero.
 */
using System;
using System.Drawing;


namespace garviNo.ExamViewContent
{
	public class ExamViewGraph
	{
        public ExamViewGraph()
        {
        }

		public ulong dataVersion { get; set; }
		/// <summary>
		/// The centre and minimum coordinates are strings, not numbers, so an empty or unparsable
		/// value surfaces only where they are converted.
		/// </summary>
		public string centerX { get; set; }
		public string centerY { get; set; }
		public string minX { get; set; }
        public string minY { get; set; }
        public string altText { get; set; }
		public int graphType { get; set; }
		/// <summary>
		/// numEquations is a separate count that nothing here ties to the length of wpEq, so the
		/// array's own Length is the bound that indexing can rely on.
		/// </summary>
		public int numEquations { get; set; }
        public int flags { get; set; }

		/// <summary>
		/// axis has no fixed length here and is null until assigned, so readers must check it
		/// before indexing.
		/// </summary>
		public WPGraphAxisRecordW[] axis { get; set; }
        public WPGraphDisplayRecordW display { get; set; }
        public WPGraphEquationRecordW[] wpEq { get; set; }
        /// <summary>
        /// Bitmap is IDisposable, and this class neither implements IDisposable nor releases the
        /// image, so whichever code creates or replaces it owns its disposal.
        /// </summary>
        public Bitmap graphBitmap { get; set; }
	}

    public class WPGraphAxisRecordW
    {
        public WPGraphAxisRecordW() { }

        public string label { get; set; }
        public double unitsPerTick { get; set; }
        public int ticksPerInch { get; set; }
        public int ticksPerLabel { get; set; }
        public int axisWidth { get; set; }
        public int axisColor { get; set; }
        public globalFontInfo fontInfo { get; set; }
        public bool showTickMarks { get; set; }
        public bool labelTickMarks { get; set; }
    }

    /// <summary>
    /// The three background settings are plain ints; no value or combination is checked here.
    /// </summary>
    public class WPGraphDisplayRecordW
    {
        public WPGraphDisplayRecordW() { }

        public int backgroundStyle { get; set; }
        public int backgroundPattern { get; set; }
        public int backgroundColor { get; set; }
    }

    public class WPGraphEquationRecordW
    {
        public WPGraphEquationRecordW() { }

        /// <summary>
        /// Domain bounds and the condition are strings, so an empty or unparsable value is found
        /// only by the code that evaluates them.
        /// </summary>
        public string minDomain { get; set; }
        public string maxDomain { get; set; }
        public string condition { get; set; }

        public int equationType { get; set; }
        public int relation { get; set; }
        public int pattern { get; set; }
        public int color { get; set; }
        public int shade { get; set; }
        public int continuous { get; set; }
        public int drawingSpeed { get; set; }
        /// <summary>
        /// drawEquation and drawArrows are single bytes rather than bool, so any value from 0 to
        /// 255 can be stored and callers decide how to read it.
        /// </summary>
        public Byte drawEquation { get; set; }
        public Byte drawArrows { get; set; }

        /// <summary>
        /// info links this equation to a WPGraphEqRecordW holding the per-shape slots; it is null
        /// until assigned.
        /// </summary>
        public WPGraphEqRecordW info { get; set; }
    }

    /// <summary>
    /// Holds nineteen slots, one per shape kind, and all start null. Nothing here enforces that
    /// just one is set or that the set slot matches equationType, so readers must null-check the
    /// slot they use.
    /// </summary>
    public class WPGraphEqRecordW
    {
        public WPGraphEqRecordW() { }

        public WPGraphEqFunctionRecordW function { get; set; }
        public WPGraphEqParabolaRecordW parabola { get; set; }
        public WPGraphEqCircleRecordW circle { get; set; }
        public WPGraphEqEllipseRecordW ellipse { get; set; }
        public WPGraphEqHyperbolaRecordW hyperbola { get; set; }
        public WPGraphEqPointRecordW point { get; set; }
        public WPGraphEqSegmentRecordW segment { get; set; }
        public WPGraphEqPolynomialRecordW polynomial { get; set; }
        public WPGraphEqParametricRecordW parametric { get; set; }
        public WPGraphEqNormalRecordW normal { get; set; }
        public WPGraphEqPictureRecordW picture { get; set; }
        public WPGraphEqShapeRecordW shape { get; set; }
        public WPGraphEqTextRecordW text { get; set; }
        public WPGraphEqPieChartRecordW piechart { get; set; }
        public WPGraphEqCompoundRecordW compound { get; set; }
        public WPGraphEqPointThetaRecordW pointTheta { get; set; }
        public WPGraphEqRayRecordW ray { get; set; }
        public WPGraphEqBoxWhiskerRecordW boxWhisker { get; set; }
        public WPGraphEqVectorRecordW vector { get; set; }
    }

    public class WPGraphEqFunctionRecordW
    {
        public WPGraphEqFunctionRecordW() { }

        public string f { get; set; }
    }

    public class WPGraphEqParabolaRecordW
    {
        public WPGraphEqParabolaRecordW() { }

        /// <summary>
        /// type is an int stored next to the string coefficients a, h and k; nothing here limits
        /// its range.
        /// </summary>
        public int type { get; set; }
        public string a { get; set; }
        public string h { get; set; }
        public string k { get; set; }
    }

    public class WPGraphEqCircleRecordW
    {
        public WPGraphEqCircleRecordW() { }

        public int type { get; set; }
        public string r { get; set; }
        public string h { get; set; }
        public string k { get; set; }
    }

    public class WPGraphEqEllipseRecordW
    {
        public WPGraphEqEllipseRecordW() { }

        public int type { get; set; }
        public string a { get; set; }
        public string b { get; set; }
        public string h { get; set; }
        public string k { get; set; }
    }

    /// <summary>
    /// Has the same members as WPGraphEqEllipseRecordW: an int type plus the strings a, b, h and k.
    /// Because the two are separate classes, one cannot be stored in the other's slot.
    /// </summary>
    public class WPGraphEqHyperbolaRecordW
    {
        public WPGraphEqHyperbolaRecordW()
        {}

        public int type { get; set; }
        public string a { get; set; }
        public string b { get; set; }
        public string h { get; set; }
        public string k { get; set; }
    }

    /// <summary>
    /// This point record is also used inside the segment, polynomial and ray records, besides the
    /// point slot, so changing its members affects all four.
    /// </summary>
    public class WPGraphEqPointRecordW
    {
        public WPGraphEqPointRecordW() { }

        public string x { get; set; }
        public string y { get; set; }
        public string labelText { get; set; }
        public int pointStyle { get; set; }
        public int labelStyle { get; set; }
        public int labelPosition { get; set; }
        public globalFontInfo fontInfo { get; set; }
    }

    public class WPGraphEqSegmentRecordW
    {
        public WPGraphEqSegmentRecordW() { }

        /// <summary>
        /// point has no fixed length here and starts null; the segment holds whatever points the
        /// array contains.
        /// </summary>
        public WPGraphEqPointRecordW[] point { get; set; }
    }

    public class WPGraphEqPolynomialRecordW
    {
        public WPGraphEqPolynomialRecordW() { }

        /// <summary>
        /// The three scaling values are strings, and the point array is unsized and null until
        /// assigned, just as in the segment record.
        /// </summary>
        public int type { get; set; }
        public string scaleFactor { get; set; }
        public string verticalShift { get; set; }
        public string slopeAtZero { get; set; }
        public WPGraphEqPointRecordW[] point { get; set; }
    }

    public class WPGraphEqParametricRecordW
    {
        public WPGraphEqParametricRecordW() { }

        public string f { get; set; }
        public string g { get; set; }
    }

    public class WPGraphEqNormalRecordW
    {
        public WPGraphEqNormalRecordW() { }

        public string mean { get; set; }
        public string standardDeviation { get; set; }
        public string shadeMin { get; set; }
        public string shadeMax { get; set; }
        public string scale { get; set; }
        /// <summary>
        /// shade is a bool while shadeMin and shadeMax are strings, so bounds can be present while
        /// shading is off; nothing here links them.
        /// </summary>
        public Boolean shade { get; set; }
    }

    public class WPGraphEqPictureRecordW
    {
        public WPGraphEqPictureRecordW() { }

        /// <summary>
        /// pDIB uses the same PDIB type as ExamViewPicture. pictureSize is a separate long that
        /// nothing here checks against the PDIB's data.
        /// </summary>
        public PDIB pDIB { get; set; }
        public long pictureSize { get; set; }
        public string pictureName { get; set; }
        public string xOffset { get; set; }
        public string yOffset { get; set; }
        public string width { get; set; }
        public string height { get; set; }
    }

    public class WPGraphEqShapeRecordW
    {
        public WPGraphEqShapeRecordW() { }

        public string shapeName { get; set; }
        public string xOffset { get; set; }
        public string yOffset { get; set; }
        public string width { get; set; }
        public string height { get; set; }
    }

    public class WPGraphEqPieSliceRecordW
    {
        public WPGraphEqPieSliceRecordW() { }

        public string degree { get; set; }
        public string label { get; set; }
        public string explodeDistance { get; set; }
        public int linePattern { get; set; }
        public int lineColor { get; set; }
        public int faceShade { get; set; }
        /// <summary>
        /// lineColor is an int but faceColor is a ulong, so the two colour values are not
        /// interchangeable without a conversion.
        /// </summary>
        public ulong faceColor { get; set; }
    }

    public class WPGraphEqPieChartRecordW
    {
        public WPGraphEqPieChartRecordW() { }

        public string xOffset { get; set; }
        public string yOffset { get; set; }
        public string width { get; set; }
        public string height { get; set; }
        public string startAngle { get; set; }
        public string pieHeight { get; set; }
        public string gap { get; set; }
        public int direction { get; set; }
        public globalFontInfo fontInfo { get; set; }
        /// <summary>
        /// No count property goes with slice, so the array's length is the number of slices; it
        /// starts null.
        /// </summary>
        public WPGraphEqPieSliceRecordW[] slice { get; set; }
    }

    public class WPGraphEqTextRecordW
    {
        public WPGraphEqTextRecordW() { }

        public string text { get; set; }
        public globalFontInfo fontInfo { get; set; }
        public string centerX { get; set; }
        public string centerY { get; set; }
        public string rotation { get; set; }
    }

    public class WPGraphEqCompoundRecordW
    {
        public WPGraphEqCompoundRecordW() { }

        /// <summary>
        /// includeEquation is a bool array with no length set here, and it is null until assigned.
        /// </summary>
        public Boolean[] includeEquation { get; set; }
    }

    /// <summary>
    /// Has the same members as WPGraphEqPointRecordW, except that r and theta replace x and y.
    /// </summary>
    public class WPGraphEqPointThetaRecordW
    {
        public WPGraphEqPointThetaRecordW() { }

        public string r { get; set; }
        public string theta { get; set; }
        public string labelText { get; set; }
        public int pointStyle { get; set; }
        public int labelStyle { get; set; }
        public int labelPosition { get; set; }
        public globalFontInfo fontInfo { get; set; }
    }

    public class WPGraphEqRayRecordW
    {
        public WPGraphEqRayRecordW() { }

        public int type { get; set; }
        /// <summary>
        /// endPoint reuses the general point record, so it carries its own label text, styles and
        /// font info.
        /// </summary>
        public WPGraphEqPointRecordW endPoint { get; set; }
    }

    public class WPGraphEqBoxWhiskerRecordW
    {
        public WPGraphEqBoxWhiskerRecordW() { }

        /// <summary>
        /// The five summary values are strings, and nothing here parses them or checks their order.
        /// </summary>
        public string lowerExtreme { get; set; }
        public string lowerQuartile { get; set; }
        public string median { get; set; }
        public string upperQuartile { get; set; }
        public string upperExtreme { get; set; }
        public int pointStyle { get; set; }
    }

    public class WPGraphEqVectorRecordW
    {
        public WPGraphEqVectorRecordW() { }

        /// <summary>
        /// The start and end values are strings, like the other geometry in this file.
        /// </summary>
        public string startValue { get; set; }
        public string endValue { get; set; }
        public string labelText { get; set; }
        public globalFontInfo fontInfo { get; set; }
    }
}
