/*
 * Renders a stored graph object into a GDI+ bitmap. The caller first sets objGraphRect, for
 * example from GetGraphDrawRect, which turns the object's frame into 96 DPI pixels.
 * ConvertGraphObjectToBitmap then builds a fresh equation parser, sizes the bitmap from
 * objGraphRect and runs InitGraphDrawing. InitGraphDrawing works out the unit-to-pixel scale,
 * margins, axis positions and grid extent, and stores them in instance fields. The background,
 * equation and axis calls that follow read those fields, so InitGraphDrawing must run first on
 * each conversion. The static scratch arrays near the end of the declarations are shared by every
 * instance.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace garviNo.ExamViewContent
{
	public partial class WPGraph
	{
		#region Declarations and Variables

		public const int INT_MAX = 2147483647;
		/// <summary>
		/// Twips per inch; dividing it by an axis's ticksPerInch gives twips per tick. For example,
		/// 4 ticks per inch is 360 twips, a quarter inch per tick.
		/// </summary>
		private const int TWIPS_PER_INCH = 1440;
		private const int GRAPH_AXIS_HORIZ = 0;
		private const int GRAPH_AXIS_VERT = 1;

		/* Graph equation line types */
		private const int GRAPH_THIN_PEN = 15;
		/// <summary>
		/// Pen widths are in twips and are passed through TwipsToDev. The normal pen has the same
		/// 15-twip width as the thin pen.
		/// </summary>
		private const int GRAPH_NORMAL_PEN = 15 ;
		private const int GRAPH_ARROW_PEN = 30;
		private const int GRAPH_MEDIum_PEN = 35;
		private const int GRAPH_THICK_PEN = 45;

		/// <summary>
		/// Matched against objGraph.graphType. Polar graphs register r and theta with the parser
		/// instead of x, y and t, and number lines reuse the X axis for Y.
		/// </summary>
		private const int GRAPH_CARTESIAN = 0;
		private const int GRAPH_POLAR = 1;
		private const int GRAPH_NUMBERLINE = 2;

		/* Flags for graphs */
		private const int GRAPHF_CENTERED = 1;
		/// <summary>
		/// Bit flags tested with &amp; on objGraph.flags. When GRAPHF_CENTERED is set, the visible
		/// range is placed around centerX/centerY instead of starting at minX/minY.
		/// </summary>
		private const int GRAPHF_LOCKED = 2;

		/* Graph axis line types */
		private const int GRAPH_AXES_WIDTH_NONE   =0;
		private const int GRAPH_AXES_WIDTH_THIN   =1;
		private const int GRAPH_AXES_WIDTH_THICK  =2;	    //For number line..has to be 2

		private const int GRAPH_PATTERN_SOLID     =0;
		private const int GRAPH_PATTERN_DASH1     =1;
		private const int GRAPH_PATTERN_DASH2     =2;
		private const int GRAPH_PATTERN_DASH3     =3;
		private const int GRAPH_PATTERN_DASH4     =4;
		private const int GRAPH_PATTERN_DASH5     =5;
		private const int GRAPH_PATTERN_THICK     =5;	    /* Can be used as a color */


		/* Background styles */
		private const int GRAPH_BACKGROUND_BLANK  =0;
		private const int GRAPH_BACKGROUND_DOTTED =1;
		private const int GRAPH_BACKGROUND_LINED  =2;
		private const int INT_MIN = -2147483648;
		private const Int64 LONG_MIN = -2147483648;
		private const Int64 LONG_MAX = 2147483647;


		/* Equation types */
		private const int GRAPH_EQ_FUNCX          =0;
		private const int GRAPH_EQ_FUNCY          =1;
		private const int GRAPH_EQ_PARABOLA       =2;
		private const int GRAPH_EQ_CIRCLE         =3;
		private const int GRAPH_EQ_ELLIPSE        =4;
		private const int GRAPH_EQ_HYPERBOLA      =5;
		private const int GRAPH_EQ_POINT          =6;
		private const int GRAPH_EQ_SEGMENT        =7;
		private const int GRAPH_EQ_POLYNOMIAL     =8;
		private const int GRAPH_EQ_PARAMETRIC     =9;
		private const int GRAPH_EQ_NORMALCURVE    =10;
		private const int GRAPH_EQ_PICTURE        =11;
		private const int GRAPH_EQ_TEXT           =12;
		private const int GRAPH_EQ_COMPOUND       =13;
		private const int GRAPH_EQ_FUNCR          =14;
		private const int GRAPH_EQ_POINTTHETA     =15;
		private const int GRAPH_EQ_LINEPOINT      =16;
		private const int GRAPH_EQ_LINESEGMENT    =17;
		private const int GRAPH_EQ_RAY            =18;
		private const int GRAPH_EQ_LINE           =19;
		private const int GRAPH_EQ_BOXWHISKER     =20;
		private const int GRAPH_EQ_VECTOR         =21;
		private const int GRAPH_EQ_SHAPE          =22;
		private const int GRAPH_EQ_PIECHART       =23;

		/* Additional sizes and flags */
		private const int GRAPH_EQ_LABELSTYLE_NONE    =0;
		private const int GRAPH_EQ_LABELSTYLE_COORD   =1;
		private const int GRAPH_EQ_LABELSTYLE_LETTER  =2;

		private const int GRAPH_EQ_POINTSTYLE_NONE    =0;
		private const int GRAPH_EQ_POINTSTYLE_SOLID   =1;
		private const int GRAPH_EQ_POINTSTYLE_HOLLOW  =2;
		private const int GRAPH_EQ_POINTSTYLE_PAREN   =3;
		private const int GRAPH_EQ_POINTSTYLE_BRACKET =4;
		private const int GRAPH_EQ_POINTSTYLE_ARROW   =5;

		private const int GRAPH_EQ_LABELPOS_NW        =0;
		private const int GRAPH_EQ_LABELPOS_N         =1;
		private const int GRAPH_EQ_LABELPOS_NE        =2;
		private const int GRAPH_EQ_LABELPOS_E         =3;
		private const int GRAPH_EQ_LABELPOS_SE        =4;
		private const int GRAPH_EQ_LABELPOS_S         =5;
		private const int GRAPH_EQ_LABELPOS_SW        =6;
		private const int GRAPH_EQ_LABELPOS_W         =7;


		private const int GRAPH_EQ_RELATION_EQUALS       =0;
		private const int GRAPH_EQ_RELATION_LESS         =1;
		private const int GRAPH_EQ_RELATION_LESSEQUALS   =2;
		private const int GRAPH_EQ_RELATION_GREATER      =3;
		private const int GRAPH_EQ_RELATION_GREATEREQUALS=4;
		private const int GRAPH_EQ_ELLIPSE_CENTERED      =0;
		private const int GRAPH_EQ_ELLIPSE_OFFSET        =1;
		private const int GRAPH_EQ_CIRCLE_CENTERED       =0;
		private const int GRAPH_EQ_CIRCLE_OFFSET         =1;
		private const int GRAPH_EQ_MAX_BOXWHISKER_POINTS =5;
		private const int GRAPH_EQ_RAY_LEFT              =0;
		private const int GRAPH_EQ_RAY_RIGHT             =1;
		private const int GRAPH_EQ_PARABOLA_CENTEREDY    =0;
		private const int GRAPH_EQ_PARABOLA_CENTEREDX    =1;
		private const int GRAPH_EQ_PARABOLA_OFFSETY      =2;
		private const int GRAPH_EQ_PARABOLA_OFFSETX      =3;
		private const int GRAPH_EQ_MAX_FUNCTION_LEN      =50;
		private const int GRAPH_EQ_MAX_VALUE_LEN         =15;
		private const int GRAPH_EQ_HYPERBOLA_CENTEREDY   =0;
		private const int GRAPH_EQ_HYPERBOLA_CENTEREDX   =1;
		private const int GRAPH_EQ_HYPERBOLA_OFFSETY     =2;
		private const int GRAPH_EQ_HYPERBOLA_OFFSETX     =3;
		private const int GRAPH_PIECHART_EXPLODEOUT      =0;
		private const int GRAPH_PIECHART_EXPLODEUP       =1;
		private const int GRAPH_PIECHART_EXPLODEDOWN     =2;
		private const int GRAPH_EQ_MAX_PIESLICES         =12;
		private const int WP_COLOR_BLACK                 =1;
		private const int WP_COLOR_WHITE                 =8;
		private const int GRAPH_SHAPE_TRIANGLE           =0;
		private const int GRAPH_SHAPE_TRIGON             =1;
		private const int GRAPH_SHAPE_RIGHTTRIANGLE      =2;
		private const int GRAPH_SHAPE_RIGHTTRIANGLE2     =3;
		private const int GRAPH_SHAPE_RIGHTTRIANGLE3     =4;
		private const int GRAPH_SHAPE_RIGHTTRIANGLE4     =5;
		private const int GRAPH_SHAPE_SQUARE             =6;
		private const int GRAPH_SHAPE_RECTANGLE          =7;
		private const int GRAPH_SHAPE_QUADRILATERAL      =8;
		private const int GRAPH_SHAPE_PARALLELOGRAM      =9;
		private const int GRAPH_SHAPE_RHOMBUS            =10;
		private const int GRAPH_SHAPE_TRAPEZOID          =11;
		private const int GRAPH_SHAPE_PRISM              =12;
		private const int GRAPH_SHAPE_PENTAGON           =13;
		private const int GRAPH_SHAPE_HEXAGON            =14;
		private const int GRAPH_SHAPE_HEPTAGON           =15;
		private const int GRAPH_SHAPE_OCTAGON            =16;
		private const int GRAPH_SHAPE_CYLINDER           =17;
		private const int GRAPH_SHAPE_PYRAMID            =18;
		private const int GRAPH_SHAPE_SPHERE             =19;
		private const int GRAPH_SHAPE_CONE               =20;
		private const int GRAPH_SHAPE_BAR                =21;
		private const int GRAPH_SHAPE_BAR2               =22;
		private const int GRAPH_SHAPE_PARALLELOGRAM2     =23;
		private const int GRAPH_SHAPE_GRID               =24;
		private const int GRAPH_SHAPE_UNITBLOCKS         =100;
		private const int GRAPH_EQ_MAX_CURVEPOINTS       =8;
		private const int GRAPH_EQ_MAX_MATRIX            = 12;
		private const int GRAPH_EQ_POLY_BYPOINTS         =0;
		private const int GRAPH_EQ_POLY_BYZEROES         =1;
		private const int GRAPH_EQ_POLY_BYCRITICALPOINTS =2;
		private const int GRAPH_EQ_POLY_BYZEROES2ND      =3;
		/*
			Begin fill types

		 */
		private const int GRAPH_SHADE_NONE       =(-1);
		private const int GRAPH_SHADE_GRAY       =0;
		private const int GRAPH_SHADE_LTGRAY     =1;
		private const int GRAPH_SHADE_VERTICAL   =2;
		private const int GRAPH_SHADE_HORIZONTAL =3;
		private const int GRAPH_SHADE_FDIAGONAL  =4;
		private const int GRAPH_SHADE_BDIAGONAL  =5;
		private const int GRAPH_SHADE_SOLID      =6;
		private const int BLACK_BRUSH = 1;
		private const int BLACK_PEN = 1;
		private const int PS_SOLID = 0;
		private const int MAX_GDI_VALUE = 30000;
		private const int MIN_GDI_VALUE = -30000;
		/// <summary>
		/// Used as the DPI for both axes in every twip-to-pixel conversion in this class, so 1440
		/// twips becomes 96 pixels.
		/// </summary>
		private const int DevConvert = 96;
		private const int ALTERNATE = 1;

		/// <summary>
		/// Resolved once, when the type is first initialised, from the application container's log
		/// manager.
		/// </summary>
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(WPGraph));

		/* To optimize, the graph setup code can initialize these variables,
		 * and the individual graph drawing code can use them without having
		 * to initialize variables every time
		 */
		public bool variablesInited = false;
		/// <summary>
		/// True when the zero of that axis falls inside the usable grid band, or is forced there.
		/// When false, offLeft/offRight or offTop/offBottom record which side the origin lies
		/// beyond.
		/// </summary>
		private bool xOriginOnGraph;
		private bool yOriginOnGraph;
		/// <summary>
		/// Spacing between grid lines in pixels, kept as a double. Grid stepping truncates it to
		/// whole pixels, while the unit/pixel ratios use the full value.
		/// </summary>
		private double xPixelsPerTick;
		private double yPixelsPerTick;
		private int tickHeight;
		private int minGraphMargin;
		private double xUnitsPerTick;
		private double xPixelsPerUnit;
		private double xUnitsPerPixel;
		private bool offBottom;
		private bool offTop;
		/// <summary>
		/// Pixel positions of the outermost grid lines. Screen y grows downward, so minYGridPixel
		/// is the bottom line and is numerically larger than maxYGridPixel.
		/// </summary>
		private int minXGridPixel;
		private int maxXGridPixel;
		private int xOriginInPixels;
		private int xAxisInPixels;
		private int minYGridPixel;
		private int maxYGridPixel;
		private int yOriginInPixels;
		private int yAxisInPixels;
		private double minYUnit;
		private double maxYUnit;
		private double minXGridUnit;
		private double maxXGridUnit;
		private double minYGridUnit;
		private double maxYGridUnit;
		/// <summary>
		/// Scratch value: the pixel count reserved for a margin, converted into axis units, then
		/// taken off the visible unit range.
		/// </summary>
		private double unitOffset;
		private double minXUnit;
		private double maxXUnit;
		private double yUnitsPerTick;
		private double yPixelsPerUnit;
		private double yUnitsPerPixel;
		private int leftMargin;
		private int rightMargin;
		private bool offLeft;
		private bool offRight;
		private bool functionEvaluatedOK;
		private bool functionOutOfRange;
		private bool isPictureDrawn = false;

		/// <summary>
		/// True when the Mono.Runtime type can be loaded, which happens only when running under
		/// Mono.
		/// </summary>
		private bool MonoPlatform = System.Type.GetType("Mono.Runtime") != null;

		private WPGraphAxisRecordW theXAxis;
		private WPGraphAxisRecordW theYAxis;

		/// <summary>
		/// Created on each conversion. objGraphBMP is the bitmap returned to the caller, and
		/// objGraphics draws into it.
		/// </summary>
		private Bitmap objGraphBMP;
		private Graphics objGraphics;
		private WPEQParse objWPEQParse;

		/// <summary>
		/// objGraphRect must be set before conversion: its right and bottom become the bitmap width
		/// and height, and InitGraphDrawing shrinks it by one pixel. The grid and clip rectangles
		/// are rebuilt from it on each initialisation.
		/// </summary>
		public RECT objGraphRect;
		public RECT objclipRect;
		public RECT objgridRect;

		/// <summary>
		/// Static scratch storage shared by all instances: 361 entries cover each whole degree from
		/// 0 through 360, and the 12-by-12 matrix pairs with the 12-element answer vector.
		/// </summary>
		private static Point[] piePoint = new Point[361];
		private static double[] cotangent = new double[361];
		private static double[,] mat = new double[(GRAPH_EQ_MAX_MATRIX), (GRAPH_EQ_MAX_MATRIX)];
		private static double[] ans = new double[(GRAPH_EQ_MAX_MATRIX)];

		#endregion Declarations and Variables

		#region Public Methods

		/// <summary>
		/// Moves each frame edge inward by its own margin while still in twips, then converts each
		/// edge to device pixels at 96 DPI. For example, a frame from 0 to 2880 twips with 144-twip
		/// side margins becomes 144..2736 twips, which is 9.6..182.4 pixels before LTwipsToDev
		/// rounds it.
		/// </summary>
		public RECT GetGraphDrawRect(ObjectRecord GraphObjRecord)
		{
			RECT objFrameRect;
			int iVertDPI, iHorzDPI;

			iHorzDPI = iVertDPI = DevConvert;
			ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();

			objFrameRect = GraphObjRecord.frameRect;
			objFrameRect.left += GraphObjRecord.margins.left;
			objFrameRect.right -= GraphObjRecord.margins.right;
			objFrameRect.top += GraphObjRecord.margins.top;
			objFrameRect.bottom -= GraphObjRecord.margins.bottom;

			objFrameRect.left = objExamViewUtilities.LTwipsToDev(objFrameRect.left, iHorzDPI);
			objFrameRect.right = objExamViewUtilities.LTwipsToDev(objFrameRect.right, iHorzDPI);
			objFrameRect.top = objExamViewUtilities.LTwipsToDev(objFrameRect.top, iVertDPI);
			objFrameRect.bottom = objExamViewUtilities.LTwipsToDev(objFrameRect.bottom, iVertDPI);
			objExamViewUtilities.Dispose();
			return objFrameRect;
		}


		/// <summary>
		/// Returns the drawn bitmap. If anything throws, the error is logged and whatever
		/// objGraphBMP already holds is returned: a partly drawn image, an earlier conversion's
		/// bitmap, or null if none was ever made.
		/// </summary>
		public Bitmap ConvertGraphObjectToBitmap(ExamViewGraph objGraph, ExamViewVariables[] objVariables)
		{
			try
			{
				// A new parser is built per call, so no variable table is carried over from an
				// earlier graph. It is cleared and initialised before any graph variables are
				// added.
				objWPEQParse = new WPEQParse();
				objWPEQParse.ClearVariableTable();
				objWPEQParse.InitEQParserVariables();
				if (objVariables != null)
				{
					AddGraphVariables(objVariables);
				}
				// Width and height come from right and bottom, so the drawing rectangle is
				// measured from the bitmap's top-left corner. A zero or negative size makes Bitmap
				// throw, which lands in the catch below.
				objGraphBMP = new Bitmap((int)objGraphRect.right, (int)objGraphRect.bottom);
				objGraphics = Graphics.FromImage(objGraphBMP);
				// Must run before any drawing, because it computes the scale, axis and grid fields
				// that every drawing call reads.
				InitGraphDrawing(objGraph);
				// For number lines the axes are drawn before the equations, so equations appear on
				// top. For other graphs the axes come last and are drawn over the background and
				// equations.
				if (objGraph.graphType == GRAPH_NUMBERLINE)
				{
					DrawGraphAxes(objGraph);
					if (objGraph.numEquations > 0)
					{
						DrawGraphEquations(objGraph);
					}
				}
				else
				{
					DrawGraphBackground(objGraph);
					if (objGraph.numEquations > 0)
					{
						DrawGraphEquations(objGraph);
					}
					DrawGraphAxes(objGraph);
				}
			}
			catch (Exception ex)
			{
				log.Error("Error converting graph object to bitmap", ex);
			}
			return objGraphBMP;
		}
		#endregion Public Methods
		/// <summary>
		/// Computes the shared layout state. That covers the unit range for each axis, pixels per
		/// unit, margins, where each axis line sits, whether the origin is on the grid, and the
		/// pixel and unit values of the outermost grid lines. The vertical axis is processed first,
		/// then the horizontal one in mirror form. If the margins do not fit the clip rectangle, it
		/// returns early and leaves the remaining fields as they were.
		/// </summary>
		private void InitGraphDrawing(ExamViewGraph objGraph)
		{
			ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
			try
			{
				globalFontInfo FontInfo;
				double minX, minY;
				double centerX, centerY;
				double temp;
				double height, width;
				int gridSize;
				int bottomMargin, topMargin;
				int itemp;
				int xorg, yorg;
				int xpixels, ypixels;
				int nPixels;
				long top;
				long left;
				long right;
				long bottom;
				string szUnit;

				centerX = GetGraphValue(objGraph.centerX);
				centerY = GetGraphValue(objGraph.centerY);
				minX = GetGraphValue(objGraph.minX);
				minY = GetGraphValue(objGraph.minY);
				// Registers the variable names the parser may evaluate for this graph type. Any
				// other graph type registers none.
				switch (objGraph.graphType)
				{
					case GRAPH_CARTESIAN:
					case GRAPH_NUMBERLINE:
					{
						objWPEQParse.AddVariableToTable("x", (int)VariableAlgType.TYPE_NUMBER);
						objWPEQParse.AddVariableToTable("y", (int)VariableAlgType.TYPE_NUMBER);
						objWPEQParse.AddVariableToTable("t", (int)VariableAlgType.TYPE_NUMBER);
						break;
					}
					case GRAPH_POLAR:
					{
						objWPEQParse.AddVariableToTable("r", (int)VariableAlgType.TYPE_NUMBER);
						objWPEQParse.AddVariableToTable("theta", (int)VariableAlgType.TYPE_NUMBER);
						break;
					}
				}
				//Allocate default RECTs
				objgridRect = new RECT();
				objclipRect = new RECT();
				// The grid and clip rectangles both start as the drawing rectangle shrunk by one
				// pixel on each side.
				objExamViewUtilities.InflateRect(ref objGraphRect, -1, -1);
				top = objGraphRect.top;
				left = objGraphRect.left;
				right = objGraphRect.right;
				bottom = objGraphRect.bottom;
				objgridRect.top = top;
				objgridRect.left = left;
				objgridRect.right = right;
				objgridRect.bottom = bottom;
				objclipRect.top = top;
				objclipRect.left = left;
				objclipRect.right = right;
				objclipRect.bottom = bottom;

				/* Compute values to phase correctly with grader graphics:
				 *
				 *  xOriginInPixels	- x value in pixels of the origin location on the screen.
				 *  xOriginOnGraph	- true if xOriginIsPixels is on the grid.
				 *  xAxisInPixels	- x value in pixels to draw the axis line if xOriginOnGraph is FALSE,
				 *  			   the location to draw the x axis.
				 *  xUnitsPerTick	- units per tick
				 *  xPixelsPerTick	- pixels per tick
				 *  xPixelsPerUnit	- pixels per unit
				 *  xUnitsPerPixel	- units per pixel
				 *
				 */
				xOriginOnGraph = false;
				yOriginOnGraph = false;
				theXAxis = objGraph.axis[0];
				theYAxis = objGraph.axis[1];
				if (objGraph.graphType == GRAPH_NUMBERLINE)
				{
					// A number line has only one axis, so the Y scale is taken from the X axis to
					// keep the Y-derived values defined.
					theYAxis = theXAxis;
				}
				xPixelsPerTick = objExamViewUtilities.TwipsToDev(TWIPS_PER_INCH / theXAxis.ticksPerInch, DevConvert);
				yPixelsPerTick = objExamViewUtilities.TwipsToDev(TWIPS_PER_INCH / theYAxis.ticksPerInch, DevConvert);
				if (objGraph.graphType == GRAPH_CARTESIAN)
				{
					// Cartesian graphs add 0.2 pixel to each horizontal tick. Over 10 ticks the
					// unit scale therefore shifts by 2 pixels, while the truncated grid step stays
					// the same.
					xPixelsPerTick += 0.2;
				}
				// Tick height is the thick pen width, 45 twips or 3 pixels at 96 DPI, and the
				// minimum margin is twice that, giving 6 pixels in that case.
				tickHeight = Convert.ToInt32(objExamViewUtilities.TwipsToDev(GRAPH_THICK_PEN, DevConvert));
				minGraphMargin = tickHeight * 2;
				objExamViewUtilities.InflateRect(ref objgridRect, -minGraphMargin, -minGraphMargin);

				height = objgridRect.bottom - objgridRect.top;
				width = objgridRect.right - objgridRect.left;

				/* Figure out position of edges in unit value, init grid max/min */
				xUnitsPerTick = theXAxis.unitsPerTick;
				// For example, 2 units per tick at 24 pixels per tick gives 12 pixels per unit and
				// 1/12 unit per pixel.
				xPixelsPerUnit = xPixelsPerTick / xUnitsPerTick;
				xUnitsPerPixel = xUnitsPerTick / xPixelsPerTick;
				FontInfo = theXAxis.fontInfo;

				yUnitsPerTick = theYAxis.unitsPerTick;
				yPixelsPerUnit = yPixelsPerTick / yUnitsPerTick;
				yUnitsPerPixel = yUnitsPerTick / yPixelsPerTick;

				// Fixed 12-pixel label allowances, used only when larger than minGraphMargin. The
				// same variables are reused later as the left and right pixel bounds.
				xpixels = 12;
				ypixels = 12;
				bottomMargin = 0;
				if (objGraph.graphType != GRAPH_NUMBERLINE && theYAxis.label.Length > 0 && (xpixels > minGraphMargin))
				{
					bottomMargin = xpixels;
				}
				bottomMargin += minGraphMargin;
				topMargin = 0;
				if (objGraph.graphType == GRAPH_NUMBERLINE || (theXAxis.label.Length > 0 || theXAxis.labelTickMarks == true))
				{
					if (ypixels > minGraphMargin)
						topMargin = ypixels;
				}

				// A non-centred Cartesian graph starting at (0,0) gets a top margin of at least
				// 360 twips (a quarter inch). The left margin gets the same treatment further
				// down.
				if (objGraph.graphType == GRAPH_CARTESIAN && (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED) == false) &&
				   (minX == 0) && (minY == 0))
				{
					gridSize = (int)(objExamViewUtilities.TwipsToDev(360, DevConvert));
					if (topMargin < gridSize)
					{
						topMargin = gridSize;
					}
				}

				//Extra room for x value on endpoints
				topMargin += minGraphMargin;

				// If the vertical margins exceed the clip height, no layout is possible and the
				// grid fields keep their earlier values.
				if (bottomMargin + topMargin > objclipRect.bottom - objclipRect.top)
				{
					return;
				}

				/* Label on x axis can go over bottom and top margins */
				yorg = Convert.ToInt32(objgridRect.bottom);
				xorg = Convert.ToInt32(objgridRect.top);
				offBottom = false;
				offTop = false;
				if (objGraph.graphType == GRAPH_NUMBERLINE)
				{
					// A number line has no Y range, so the axis is pinned topMargin above the grid
					// bottom and all Y grid values are zeroed.
					yAxisInPixels = Convert.ToInt32((objgridRect.bottom) - topMargin);
					yOriginInPixels = yAxisInPixels;
					minYUnit = maxYUnit = minYGridUnit = maxYGridUnit = 0;
					minYGridPixel = maxYGridPixel = 0;
				}
				else
				{
					// The unit range spans the grid height. For example, 240 pixels at 1/12 unit
					// per pixel is 20 units, so a graph centred on 0 shows -10 to 10.
					if (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED))
					{
						minYUnit = centerY - ((height * yUnitsPerPixel) / 2);
					}
					else
					{
						minYUnit = minY;
					}
					maxYUnit = minYUnit + (height * yUnitsPerPixel);
					// The origin sits above the bottom row by the zero's distance from minYUnit,
					// in pixels. For example, minYUnit -10 at 12 pixels per unit with yorg 300
					// gives row 180.
					yOriginInPixels = (int)(yorg - (((0 - minYUnit) * yPixelsPerUnit)));
					// The origin counts as on the graph when the graph is centred exactly on 0, or
					// when its row lies between the top row plus bottomMargin and the bottom row
					// minus topMargin.
					if (/* Centered with 0 */
					  (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED) && centerY == 0) ||
					  /* ypixel offset is on graph */
					  (yOriginInPixels <= (yorg - topMargin) && yOriginInPixels >= (xorg + bottomMargin)))
					{
						yAxisInPixels = yOriginInPixels;
						yOriginOnGraph = true;
					}
					else if (yOriginInPixels > (yorg - topMargin))
					{
						yAxisInPixels = Convert.ToInt32((objgridRect.bottom) - topMargin);
						if (!Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED) && minYUnit <= 0)
						{
							nPixels = topMargin;
							yOriginOnGraph = true;
						}
						else
						{
							offBottom = true;
							nPixels = topMargin + tickHeight * 6;
							objclipRect.bottom -= (minGraphMargin + nPixels);
						}
						// The bottom bound moves up by the reserved pixels. A centred graph raises
						// its minimum unit; otherwise the maximum unit drops and the origin row
						// moves up by the same amount.
						unitOffset = nPixels * yUnitsPerPixel;
						yorg -= nPixels;
						if (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED))
						{
							minYUnit += unitOffset;
						}
						else
						{
							maxYUnit -= unitOffset;
							yOriginInPixels -= nPixels;
						}
					}
					else
					{
						yAxisInPixels = Convert.ToInt32((objgridRect.top) + bottomMargin);
						offTop = true;
						nPixels = bottomMargin + tickHeight * 6;
						objclipRect.top += (minGraphMargin + nPixels);
						unitOffset = nPixels * yUnitsPerPixel;
						xorg += nPixels;
						maxYUnit -= unitOffset;
					}
					// Keeps both bounds at least minGraphMargin inside the grid rectangle.
					if (yorg > (objgridRect.bottom - minGraphMargin))
					{
						yorg = Convert.ToInt32(objgridRect.bottom - minGraphMargin);
					}
					if (xorg < (objgridRect.top + minGraphMargin))
					{
						xorg = Convert.ToInt32(objgridRect.top + minGraphMargin);
					}
					// If the origin ended up on the graph side of the pinned axis, the axis snaps
					// back onto the origin and the off flags are cleared.
					if (yOriginOnGraph || (offTop && yOriginInPixels >= yAxisInPixels) || (offBottom && yOriginInPixels <= yAxisInPixels))
					{
						offTop = false;
						offBottom = false;
						yOriginOnGraph = true;
						yAxisInPixels = yOriginInPixels;
					}
					//Set grid lines and numbers
					if (!(offTop || offBottom))
					{
						minYGridUnit = 0;
						minYGridPixel = yAxisInPixels;
						while ((minYGridPixel + yPixelsPerTick) <= yorg)
						{
							minYGridPixel += (int)(yPixelsPerTick);
							minYGridUnit -= yUnitsPerTick;
						}
					}
					else
					{
						// With the axis off the graph, minYUnit is rounded down to a tick
						// multiple, then stepped up until its row is at or above yorg. Unit 0 is
						// skipped, because that line is the off-graph axis.
						temp = minYUnit / yUnitsPerTick;
						temp = Convert.ToDouble(Math.Floor(temp));
						temp *= yUnitsPerTick;
						while (true)
						{
							minYGridPixel = yOriginInPixels - (int)((temp * yPixelsPerUnit));
							if (minYGridPixel <= yorg && temp != 0)
							{
								break;
							}
							temp += yUnitsPerTick;
						}

						minYGridUnit = temp;
					}
					// The top grid line is found by stepping up from the bottom one while it stays
					// at or below the top row xorg.
					maxYGridUnit = minYGridUnit;
					maxYGridPixel = minYGridPixel;
					while ((maxYGridPixel - yPixelsPerTick) >= xorg)
					{
						maxYGridPixel -= (int)(yPixelsPerTick);
						maxYGridUnit += yUnitsPerTick;
					}
					// The grid rectangle shrinks to the outermost grid lines, so later drawing
					// stays between whole ticks.
					objgridRect.bottom = minYGridPixel;
					objgridRect.top = maxYGridPixel;
				}
				offLeft = false;
				offRight = false;
				leftMargin = 0;
				// The left margin is half the wider of the formatted top and bottom Y tick labels,
				// measured in the Y axis font, so a centred label does not cross the left edge.
				if (objGraph.graphType != GRAPH_NUMBERLINE && theYAxis.labelTickMarks == true)
				{
					szUnit = String.Empty;
					szUnit = objWPEQParse.FormatGraphString(szUnit, maxYGridUnit, theYAxis.unitsPerTick);
					ExamViewUtilities.FontDetails objFontDetails;
					objFontDetails = new ExamViewUtilities.FontDetails();
					globalFontInfo GI = objGraph.axis[1].fontInfo;

					objExamViewUtilities.FontInfoToFontDetails(GI, DevConvert, ref objFontDetails);
					System.Drawing.Font objFont = new Font(objFontDetails.fontName, GI.PointSize, objFontDetails.fontStyle, GraphicsUnit.Point, objFontDetails.CharSet);
					itemp = (int)(objGraphics.MeasureString(szUnit, objFont).Width / 2);

					if (itemp > leftMargin)
						leftMargin = itemp;

					szUnit = String.Empty;
					szUnit = objWPEQParse.FormatGraphString(szUnit, minYGridUnit, theYAxis.unitsPerTick);
					itemp = (int)(objGraphics.MeasureString(szUnit, objFont).Width / 2);

					if (itemp > leftMargin)
						leftMargin = itemp;
				}
				if (objGraph.graphType == GRAPH_CARTESIAN && (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED) == false) &&
				   minX == 0 && minY == 0)
				{
					gridSize = Convert.ToInt32(objExamViewUtilities.TwipsToDev(360, DevConvert));
					if (leftMargin < gridSize)
					{
						leftMargin = gridSize;
					}
				}

				leftMargin += (minGraphMargin);

				rightMargin = 0;
				// The right margin is half the measured width of the X axis label text, plus the
				// minimum margin.
				if (theXAxis.label.Length > 0)
				{
					ExamViewUtilities.FontDetails objFontDetails;
					objFontDetails = new ExamViewUtilities.FontDetails();
					globalFontInfo GI = objGraph.axis[0].fontInfo;
					objExamViewUtilities.FontInfoToFontDetails(GI, DevConvert, ref objFontDetails);
					System.Drawing.Font objFont = new Font(objFontDetails.fontName, GI.PointSize, objFontDetails.fontStyle, GraphicsUnit.Point, objFontDetails.CharSet);
					itemp = (int)(objGraphics.MeasureString(theXAxis.label, objFont).Width / 2);
					rightMargin = itemp;
				}

				rightMargin += (minGraphMargin);

				// If the horizontal margins exceed the clip width, layout stops here and the X
				// fields keep their earlier values.
				if ((leftMargin + rightMargin) > (objclipRect.right - objclipRect.left))
				{
					return;
				}

				/* See if axis will fit on. If not, put it off screen. */
				xpixels = Convert.ToInt32(objgridRect.left);
				ypixels = Convert.ToInt32(objgridRect.right);

				// Mirrors the Y logic. For example, minXUnit -5 at 12 pixels per unit with a left
				// bound of 10 puts the origin at column 70.
				if (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED))
				{
					minXUnit = centerX - ((width * xUnitsPerPixel) / 2);
				}
				else
				{
					minXUnit = minX;
				}
				maxXUnit = minXUnit + (width * xUnitsPerPixel);
				xOriginInPixels = (int)(xpixels + ((0 - minXUnit) * xPixelsPerUnit));

				if (/* Centered with 0 */
				    (Convert.ToBoolean((objGraph.flags & GRAPHF_CENTERED)) && (centerX == 0)) ||
				    /* xpixel it's on graph */
				    (xOriginInPixels >= (xpixels + leftMargin) && xOriginInPixels <= (ypixels - rightMargin)))
				{
					xAxisInPixels = xOriginInPixels;
					xOriginOnGraph = true;
				}
				else if (xOriginInPixels < (xpixels + leftMargin))
				{
					xAxisInPixels = Convert.ToInt32((objgridRect.left) + leftMargin);
					if (!Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED) && minXUnit <= 0)
					{
						xOriginOnGraph = true;
						nPixels = leftMargin;
					}
					else
					{
						offLeft = true;
						if (objGraph.graphType == GRAPH_NUMBERLINE)
						{
							nPixels = leftMargin;
						}
						else
						{
							nPixels = leftMargin + tickHeight * 6;
							objclipRect.left += (minGraphMargin + nPixels);
						}
					}
					unitOffset = nPixels * xUnitsPerPixel;
					xpixels += nPixels;
					if (Convert.ToBoolean(objGraph.flags & GRAPHF_CENTERED))
					{
						minXUnit += unitOffset;
					}
					else
					{
						maxXUnit -= unitOffset;
						xOriginInPixels += nPixels;
					}
					if (objGraph.graphType == GRAPH_NUMBERLINE)
					{
						xAxisInPixels = xOriginInPixels;
					}
				}
				else
				{
					if (objGraph.graphType == GRAPH_NUMBERLINE)
					{
						xAxisInPixels = xOriginInPixels;
					}
					else
					{
						xAxisInPixels = Convert.ToInt32((objgridRect.right) - rightMargin);
					}
					offRight = true;
					if (objGraph.graphType == GRAPH_NUMBERLINE)
					{
						nPixels = rightMargin;
					}
					else
					{
						nPixels = rightMargin + tickHeight * 6;
						objclipRect.right -= (minGraphMargin + nPixels);
					}
					unitOffset = nPixels * xUnitsPerPixel;
					ypixels -= nPixels;
					maxXUnit -= unitOffset;
				}

				if (xpixels < (objgridRect.left + minGraphMargin))
				{
					xpixels = Convert.ToInt32(objgridRect.left + minGraphMargin);
				}
				if (ypixels > (objgridRect.right - minGraphMargin))
				{
					ypixels = Convert.ToInt32(objgridRect.right - minGraphMargin);
				}

				/* Check if they should be on regardless */
				if (objGraph.graphType != GRAPH_NUMBERLINE)
				{
					if (xOriginOnGraph || (offLeft && xOriginInPixels >= xAxisInPixels) || (offRight && xOriginInPixels <= xAxisInPixels))
					{
						offLeft = false;
						offRight = false;
						xOriginOnGraph = true;
						xAxisInPixels = xOriginInPixels;
					}
				}

				/*
				 * Grid lines and marks
				 */
				if (!offLeft && !offRight)
				{
					minXGridUnit = 0;
					minXGridPixel = xAxisInPixels;
					while ((minXGridPixel - xPixelsPerTick) >= xpixels)
					{
						minXGridPixel -= (int)(xPixelsPerTick);
						minXGridUnit -= xUnitsPerTick;
					}
				}
				else
				{
					// X rounds minXUnit up to a tick multiple, where Y rounds down. For example,
					// minXUnit 3.5 with 2 units per tick gives 1.75, then 2, then 4 units. The
					// loop then steps right, skipping unit 0, until the column reaches the left
					// bound.
					temp = minXUnit / xUnitsPerTick;
					if (Math.Floor(temp) != temp)
					{
						temp = Math.Floor(temp + 1);
					}
					temp *= xUnitsPerTick;
					while (true)
					{
						minXGridPixel = xOriginInPixels + (int)((temp * xPixelsPerUnit));
						if (minXGridPixel >= xpixels && temp != 0)
						{
							break;
						}
						temp += xUnitsPerTick;
					}
					minXGridUnit = temp;
				}
				// The rightmost grid line is found by stepping right while it stays at or left of
				// the right bound.
				maxXGridUnit = minXGridUnit;
				maxXGridPixel = minXGridPixel;
				while ((maxXGridPixel + xPixelsPerTick) <= ypixels)
				{
					maxXGridPixel += (int)(xPixelsPerTick);
					maxXGridUnit += xUnitsPerTick;
				}
				objgridRect.left = minXGridPixel;
				objgridRect.right = maxXGridPixel;
				/* We can now draw the graph */
				objExamViewUtilities.Dispose();
			}
			catch (Exception ex)
			{
				log.Error("Error initializing graph drawing",ex);
			}
		}

		/// <summary>
		/// Draws a dotted or lined background between the grid lines computed by InitGraphDrawing.
		/// The lined style draws a square grid for Cartesian graphs and rings with rays for polar
		/// graphs, and nothing for number lines.
		/// </summary>
		private void DrawGraphBackground(ExamViewGraph objGraph)
		{

			WPGraphDisplayRecordW GD;
			Pen objGraphPen;
			Brush objGraphBrush;

			double radians;
			int backgroundGridSize;
			int temp, temp2, temp3, startxPixel;
			int startyPixel;
			int x1, x2, y1, y2;
			int i, j;
			ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
			// Dot size and line width come from the thin pen, 15 twips, which is 1 pixel at 96
			// DPI.
			backgroundGridSize = (int)objExamViewUtilities.TwipsToDev(GRAPH_THIN_PEN, DevConvert);

			GD = objGraph.display;
			int nPattern = GD.backgroundStyle;
			switch (nPattern)
			{
				case GRAPH_BACKGROUND_DOTTED:
					objGraphPen = CreateGraphPen(GRAPH_PATTERN_SOLID, 1, GD.backgroundColor, DevConvert, false);
					// Both hatch colours are the background colour, so each small square at a grid
					// intersection fills solid. Columns run left to right and rows from the top
					// line (maxYGridPixel) down to the bottom one.
					objGraphBrush = new HatchBrush(HatchStyle.DottedGrid, objExamViewUtilities.ColorIndexToRGB(GD.backgroundColor), objExamViewUtilities.ColorIndexToRGB(GD.backgroundColor));
					for (i = minXGridPixel; i <= maxXGridPixel; i += (int)(xPixelsPerTick))
					{
						for (j = maxYGridPixel; j <= minYGridPixel; j += (int)(yPixelsPerTick))
						{
							objGraphics.FillRegion(objGraphBrush, new Region(new Rectangle(i, j, backgroundGridSize, backgroundGridSize)));
						}
					}
					objGraphPen.Dispose();
					break;
				case GRAPH_BACKGROUND_LINED:

					switch (objGraph.graphType)
					{
						case GRAPH_CARTESIAN:
							// One vertical line per X grid column spanning the full grid height,
							// then one horizontal line per Y grid row spanning the full width.
							for (i = minXGridPixel; i <= maxXGridPixel; i += (int)(xPixelsPerTick))
							{
								DrawGrayLine(backgroundGridSize, objExamViewUtilities.ColorIndexToRGB(GD.backgroundColor), i, i, maxYGridPixel, minYGridPixel, false);
							}
							for (i = maxYGridPixel; i <= minYGridPixel; i += (int)(yPixelsPerTick))
							{
								DrawGrayLine(backgroundGridSize, objExamViewUtilities.ColorIndexToRGB(GD.backgroundColor), minXGridPixel, maxXGridPixel, i, i, false);
							}
							break;
						case GRAPH_POLAR:
							objGraphPen = CreateGraphPen(GD.backgroundPattern, backgroundGridSize, GD.backgroundColor, DevConvert, false);
							// The first ring radius is one tick for each axis whose origin is on
							// the graph. Otherwise it is the origin's distance to that axis's
							// nearer grid edge. The larger of the two candidates is used.
							if (xOriginOnGraph)
							{
								temp = (int)(xPixelsPerTick);
							}
							else
							{
								temp = Math.Abs(maxXGridPixel - xOriginInPixels);
								temp2 = Math.Abs(minXGridPixel - xOriginInPixels);
								temp = Math.Min(temp, temp2);
							}
							if (yOriginOnGraph)
								temp2 = (int)(yPixelsPerTick);
							else
							{
								temp2 = Math.Abs(maxYGridPixel - yOriginInPixels);
								temp3 = Math.Abs(minYGridPixel - yOriginInPixels);
								temp2 = Math.Min(temp2, temp3);
							}
							temp = Math.Max(temp, temp2);
							temp2 = 0;
							// Rings are drawn while any of the circle's left, right, top or bottom
							// extremes lies inside the grid range. temp2 keeps the last drawn
							// radius, and each ring grows by one truncated X tick.
							while (true)
							{
								if ((xOriginInPixels - temp >= minXGridPixel && xOriginInPixels - temp <= maxXGridPixel) ||
								    (xOriginInPixels + temp >= minXGridPixel && xOriginInPixels + temp <= maxXGridPixel) ||
								    (yOriginInPixels - temp >= maxYGridPixel && yOriginInPixels - temp <= minYGridPixel) || (yOriginInPixels + temp >= maxYGridPixel && yOriginInPixels + temp <= minYGridPixel))
								{
									//create ellipse
									System.Drawing.Rectangle objEllipseRect;
									objEllipseRect = new System.Drawing.Rectangle();
									objEllipseRect.X = xOriginInPixels - temp;
									objEllipseRect.Y = yOriginInPixels - temp;
									objEllipseRect.Width = temp * 2;
									objEllipseRect.Height = temp * 2;
									objGraphics.DrawEllipse(objGraphPen, objEllipseRect);
									temp2 = temp;
								   	temp += (int)(xPixelsPerTick);
								}
								else
								{
									break;
								}
							}
                            // If at least one ring was drawn, 12 rays run from the origin to the
                            // last ring. There are three per quadrant, at 45 degrees plus i
                            // quarter turns, offset by -15, 0 or +15 degrees; for example, i=0,
                            // j=-1 gives 30 degrees. The sine is subtracted because screen y grows
                            // downward.
                            if (temp2 > 0)
							for (i = 0; i <= 3; i++)
							{
								for (j = -1; j <= 1; j++)
								{
									radians = Math.PI / 4 + (Math.PI / 2) * i + (Math.PI / 12) * j;
									startxPixel = (int)((xOriginInPixels + temp2 * Math.Cos(radians)));
									startyPixel = (int)((yOriginInPixels - temp2 * Math.Sin(radians)));
									objGraphics.DrawLine(objGraphPen, new Point(xOriginInPixels, yOriginInPixels), new Point(startxPixel, startyPixel));
								}
							}
							objGraphPen.Dispose();
							break;
					}

					break;
			}

			objExamViewUtilities.Dispose();
		}

	}
}
