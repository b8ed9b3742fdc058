/*
 * Draws several kinds of graph equation onto objGraphics: a point given in polar form with its
 * marker and label, a line segment with optional arrowheads, a normal curve with an optional
 * shaded band, a polynomial fitted to entered points, and a stretched bitmap. The drawing methods
 * turn graph units into device pixels through UNITSTOXPIXELS and UNITSTOYPIXELS, which read the
 * shared origin and pixels-per-unit fields, and they size pens from twips through DevConvert.
 * Expressions are evaluated by objWPEQParse. GetGraphValue parses and runs an expression, and
 * GetNextGraphValue reruns the last parsed one, so a sampling loop sets x, calls the first once
 * and then the second for each later sample. The polynomial path fills the shared mat and ans
 * arrays, solves them by Gaussian elimination through SolveLinearEquations, CheckMatrix,
 * SwapMatrixRows and ZeroMatrix, and hands the resulting expression string to DrawGraphFuncX.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;

namespace garviNo.ExamViewContent
{
	public partial class WPGraph
	{
		/// <summary>
		/// Converts the polar pair into graph x and y, then draws a marker chosen by pointStyle and
		/// a label whose text comes from labelStyle and whose placement comes from labelPosition.
		/// For r = 2 and theta = pi/2, dblX is about 0 and dblY is 2, so the marker sits on the
		/// positive y axis.
		/// </summary>
		private void DrawGraphPointTheta(WPGraphEquationRecordW objGraphEQ)
		{
			WPGraphEqPointThetaRecordW objPointTheta = objGraphEQ.info.pointTheta;
			Pen objPen;
			Color objColor;
			Brush drawPen;
			int nXRightPadding;
			int nYBottomPadding;
			String displayString;
			String sFormattedArgValString;
			String sFormattedThetaValString;
			globalFontInfo pFontInfo;
			ExamViewUtilities eUtils = new ExamViewUtilities();
			double dblR;
			double dblTheta;
			double dblX;
			double dblY;
			double dblThetaXValue;

			int nXCenter;
			int nYCenter;
			
			int nRadius;

			int nThickness;

			// Both strings start empty because case 1 hands sFormattedArgValString to
			// FormatGraphString, and passes sFormattedThetaValString by ref to
			// FormatGraphPolarString.
			sFormattedArgValString = sFormattedThetaValString = string.Empty;
			objPointTheta = objGraphEQ.info.pointTheta;

			// A negative radius is clamped to zero, so r = -3 plots at the origin rather than on
			// the opposite side.
			dblR = Math.Max(0.0, GetGraphValue(objPointTheta.r));
			dblTheta = GetGraphValue(objPointTheta.theta);

			dblX = dblR*Math.Cos(dblTheta);
			dblY = dblR*Math.Sin(dblTheta);

			pFontInfo = objPointTheta.fontInfo;
			// labelStyle 0 shows nothing, 1 shows the computed coordinates, and any other value
			// shows the evaluated labelText.
			switch (objPointTheta.labelStyle)
			{
				default: /* style (3) user label text */
					displayString = GetGraphString(objPointTheta.labelText);
					dblThetaXValue = GetGraphValue(objPointTheta.labelText);

					// The Symbol-font change is tried only when the label text evaluates to a
					// nonzero number and StrIStr returns 0 for "pi". Otherwise the evaluated
					// string is drawn in the record's own font.
					if (dblThetaXValue != 0 && (StringFunctions.StrIStr(objPointTheta.labelText, "pi") == 0))
					{ // Theta is not 0
						// Here if Pi in string. Convert PI in text to Pi symbol.
						if(objWPEQParse.FormatGraphPolarString(ref displayString, dblThetaXValue) == true)
						{ // This one is in Symbol font, change font to Symbol and bump up the size one.
							// The changes go into pFontInfo, which later supplies both the font
							// details and the point size of the label. CharSet 2 is the GDI symbol
							// character set.
							pFontInfo.PointSize ++;
							pFontInfo.FontName = "Symbol";
							pFontInfo.CharSet = 2;

							// On Mono the replaced text is written back to labelText on the record
							// and is also used as displayString.
							if(MonoPlatform)
							{
								// Replace "pi" in the label text with the symbol character.
								string strReplacement = objPointTheta.labelText.Replace("pi", System.Char.ConvertFromUtf32(8719).ToString()); 
								objPointTheta.labelText = strReplacement;
								displayString = strReplacement;
							}

						}
					}
					break;
				case 0: /* No text. */
					displayString = string.Empty;
					break;
				case 1: /* Coordinates as (r,theta). */
					// The radius is formatted against the x axis unitsPerTick. Theta goes through
					// the polar formatter, and a true result from it switches the whole label,
					// radius included, to Symbol font.
					sFormattedArgValString = objWPEQParse.FormatGraphString(sFormattedArgValString, dblR, theXAxis.unitsPerTick);
					if (objWPEQParse.FormatGraphPolarString(ref sFormattedThetaValString, dblTheta) == true)
					{// This one has Pi in string and is in Symbol font, change font to Symbol and bump up the size one.
						pFontInfo.PointSize ++;
						pFontInfo.FontName = "Symbol";
						pFontInfo.CharSet = 2;
					}
					displayString = "(" + sFormattedArgValString + ", " + sFormattedThetaValString + ")";
					break;
			}
						
			// Marker centre in pixels. UNITSTOYPIXELS flips y, so a larger dblY moves the point up
			// the canvas.
			nXCenter = UNITSTOXPIXELS(dblX, xOriginInPixels); 
			nYCenter = UNITSTOYPIXELS(dblY, yOriginInPixels);

			// Pen width and marker radius are fixed twip sizes (15 and 45) converted through
			// DevConvert, so the radius is three times the stroke width before integer truncation.
			nThickness = (int) eUtils.TwipsToDev(15,DevConvert); 
			objColor = eUtils.ColorIndexToRGB(objGraphEQ.color);

			nRadius = (int) eUtils.TwipsToDev(45, DevConvert);

			if (objPointTheta.pointStyle != 0) // If not user set to no point style appearance.
			{
				// Style 1 draws a filled circle in the graph colour; any other non-zero style
				// draws a hollow outline in the graph colour.
				if (objPointTheta.pointStyle == 1)//darken circle.
				{
					drawPen = new SolidBrush(objColor);
				}
				else 
				{
					drawPen = new SolidBrush(Color.White);
				}
				objPen = new Pen(objColor, nThickness);
				// The brush is only assigned for the filled style, so hollow outlines keep the
				// graph colour.
				if (objPointTheta.pointStyle == 1)
					objPen.Brush = drawPen;
				// Rectangle bounding shape
				Rectangle myRect = new Rectangle();
				myRect.X = nXCenter - nRadius;
				myRect.Y = nYCenter - nRadius;
				// The box starts radius pixels up and left of the centre and is twice the radius
				// wide and high, so the circle lies around the centre.
				myRect.Height = myRect.Width = 2 * nRadius;
				// The outline is drawn first and the fill second, so in style 1 FillEllipse paints
				// over the inner part of the outline in the same colour.
				objGraphics.DrawEllipse(objPen, myRect);
				if (objPointTheta.pointStyle == 1)//darken circle.
				{
					objGraphics.FillEllipse(drawPen, myRect);
				}
			}
			//draw the label
			if (displayString.Length > 0) 
			{
				// The string is drawn at the nXRightPadding, nYBottomPadding location
				ExamViewUtilities.FontDetails pFont = new ExamViewUtilities.FontDetails();
				eUtils.FontInfoToFontDetails(pFontInfo, DevConvert, ref pFont);
				// The size comes straight from pFontInfo.PointSize, which includes the one-point
				// increase made for Symbol labels. GraphicsUnit.Point keeps that size in points on
				// any device.
				System.Drawing.Font objFont = new Font(pFont.fontName, pFontInfo.PointSize, pFont.fontStyle, GraphicsUnit.Point , pFont.CharSet); 
				SizeF strSize = objGraphics.MeasureString(displayString, objFont);
				// strHeight is rounded up, and only the side positions use it, to shift the text
				// by half its height.
				int strHeight = (int)System.Math.Ceiling(strSize.Height);
				StringFormat format = new StringFormat();
				// The switch tests the incremented value, so a stored 0 selects case 1 and a
				// stored 6 selects case 7. A stored value below 0 or above 6 falls to default. The
				// increment is also stored back in objPointTheta.labelPosition. Each case picks an
				// anchor and alignments: Far puts the text's right or bottom edge on the anchor,
				// Near its left or top edge, and Center its middle.
				switch (++objPointTheta.labelPosition)
				{
				default:
					// The anchor is the top-left corner of the marker's box, and Far/Far alignment
					// puts the text's bottom-right corner there, so the label ends above and to
					// the left of the marker.
					nXRightPadding = nXCenter - nRadius;
					nYBottomPadding = nYCenter - nRadius;
					format.Alignment = StringAlignment.Far; 
					format.LineAlignment = StringAlignment.Far;
					break;
				case 1:
					nXRightPadding = nXCenter;
					// Anchored on the centre column, tickHeight pixels above the marker's box,
					// with the text's bottom-right corner on the anchor.
					nYBottomPadding = nYCenter - nRadius - tickHeight;
					format.Alignment = StringAlignment.Far; 
					format.LineAlignment = StringAlignment.Far;
					break;
				case 2:    /* Above */
					nXRightPadding = nXCenter + nRadius;
					nYBottomPadding = nYCenter - nRadius;
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Far;
					break;
				case 3:    /* Upper Right */
					nXRightPadding = nXCenter + nRadius + tickHeight;
					// With top alignment, the text's top edge sits half a text height below the
					// centre and tickHeight to the right of the box. For a 20-pixel-high label,
					// that top edge is 10 pixels below the centre.
					nYBottomPadding = nYCenter + strHeight/2;
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Near;
					break;
				case 4:    /* Right */
					nXRightPadding = nXCenter + nRadius;
					nYBottomPadding = nYCenter + nRadius;
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Center;
					break;
				case 5:    /* Lower Right */
					nXRightPadding = nXCenter;
					nYBottomPadding = nYCenter + nRadius + tickHeight;
					format.Alignment = StringAlignment.Near;
					format.LineAlignment = StringAlignment.Near;
					break;
				case 6:    /* Below */
					nXRightPadding = nXCenter - nRadius;
					nYBottomPadding = nYCenter + nRadius;
					format.Alignment = StringAlignment.Center;
					format.LineAlignment = StringAlignment.Near;
					break;
				case 7:    /* Upper Left */
					// Mirror of the case 3 placement: the text's right edge sits tickHeight left
					// of the box, and its top edge half a text height below the centre.
					nXRightPadding = nXCenter - nRadius - tickHeight;
					nYBottomPadding = nYCenter + strHeight/2;
					format.Alignment = StringAlignment.Far;
					format.LineAlignment = StringAlignment.Near;
					break;
				}

				// TextColor passes through CreateBGRColor, which swaps the red and blue channels
				// before the brush is built.
				drawPen = new SolidBrush(CreateBGRColor((int)(objPointTheta.fontInfo.TextColor)));
				objGraphics.DrawString(displayString, objFont, drawPen, nXRightPadding, nYBottomPadding, format);
				objFont.Dispose();
				format.Dispose();
				eUtils.Dispose();
			}
		}
		
		/// <summary>
		/// Draws a line between the two endpoints and a marker at each end. An endpoint whose
		/// pointStyle is 5 also gets an arrowhead aimed away from the other endpoint.
		/// </summary>
		private void DrawGraphSegment(WPGraphEquationRecordW objGraphEQ)
		{
			WPGraphEqPointRecordW objPoint;

			int pt1X;

			int pt2X;
			int pt1Y;
			int pt2Y;
						
			int penThickness;
			
			double lineSlope;

			Pen pen;
			ExamViewUtilities eUtils = new ExamViewUtilities();

			objPoint = objGraphEQ.info.segment.point[0];

			// A pixel coordinate may be negative, such as for a point left of or above the
			// canvas.
			pt1X = UNITSTOXPIXELS(GetGraphValue(objPoint.x), xOriginInPixels);
			pt1Y = UNITSTOYPIXELS(GetGraphValue(objPoint.y), yOriginInPixels);
			objPoint = objGraphEQ.info.segment.point[1];
			pt2X = UNITSTOXPIXELS(GetGraphValue(objPoint.x), xOriginInPixels);
			pt2Y = UNITSTOYPIXELS(GetGraphValue(objPoint.y), yOriginInPixels);
			penThickness = (int) eUtils.TwipsToDev(15, DevConvert);	
			// The pen comes from CreateGraphPen, so the segment's pattern decides its dash style,
			// and pattern 5 doubles its width.
			pen = CreateGraphPen(objGraphEQ.pattern, penThickness, objGraphEQ.color, DevConvert, false);
			objGraphics.DrawLine(pen, pt1X, pt1Y, pt2X, pt2Y);
							
			objPoint = objGraphEQ.info.segment.point[0];
			// The pixel coordinates are passed by ref, so the arrow code below works with whatever
			// values DrawGraphPoint leaves in them.
			DrawGraphPoint(objPoint, objGraphEQ.color, ref pt1X, ref pt1Y, false, false);
                            
			objPoint = objGraphEQ.info.segment.point[1];
			DrawGraphPoint(objPoint, objGraphEQ.color, ref pt2X, ref pt2Y, false, false);
                            
			// A zero-length segment has no direction, so arrowheads are skipped when both ends
			// land on the same pixel.
			if (pt1X != pt2X || pt1Y != pt2Y)
			{
				// lineSlope is the angle, in radians with y pointing up, of the direction from pt2
				// toward pt1. Screen y is inverted, which is why the y difference is pt2Y - pt1Y.
				// For pt1 = (100, 50) and pt2 = (50, 50), this branch gives 0, pointing right
				// toward pt1.
				if (pt1Y == pt2Y) /* horizontal lines */
				{
					if (pt1X > pt2X)
						lineSlope = 0.0;
					else
						lineSlope = Utility.Constants.PI;
				}
				else if (pt1X == pt2X) /* vertical lines */
				{
					if (pt1Y > pt2Y)
						lineSlope = 3.0 * Utility.Constants.PIdiv2;
					else
						lineSlope = Utility.Constants.PIdiv2;
				}
				else
				{
					// Example: pt1 = (10, 10) and pt2 = (0, 20) give Atan2(10, 10) = pi/4, up and
					// to the right from pt2 to pt1.
					lineSlope = Math.Atan2(pt2Y - pt1Y,pt1X - pt2X);
				}
			
				objPoint = objGraphEQ.info.segment.point[0];
				if (objPoint.pointStyle == 5) 
				{
					// At pt1 the arrowhead points along lineSlope, outward past pt1.
					DrawRotatedArrow(objGraphEQ.color, pt1X, pt1Y, lineSlope, DevConvert);
				}
				objPoint = objGraphEQ.info.segment.point[1];
				if (objPoint.pointStyle == 5)
				{
					// Adding PI reverses the direction, so the second arrowhead points outward
					// past pt2.
					DrawRotatedArrow(objGraphEQ.color, pt2X, pt2Y, (lineSlope + Utility.Constants.PI), DevConvert);
				}
			} 
			pen.Dispose();
			eUtils.Dispose();
		}
		
		/// <summary>
		/// Samples a scaled normal density across the visible x range and optionally shades the
		/// area under it between mean + shadeMin * sd and mean + shadeMax * sd. It then draws the
		/// curve through the samples.
		/// </summary>
		private void DrawGraphNormalCurve(WPGraphEquationRecordW objGraphEQ)
		{
			
			double xBegin;
			double xEnd;
			double xOffset;
			double xVal;
			double yVal;
			
			int numSegments;
			int t;
			int penPattern;
			int penThickness;
			int yOriginPixel;
			int left;
			int rightPaddingen;

			string sPolyString = String.Empty;

			Region TheRgn;
			Region MinMaxRgn;
			
			Point[] points  = null;

			RECT cRC = new RECT();
			Pen pen;
			ExamViewUtilities eUtils = new ExamViewUtilities();

			penThickness = (int) eUtils.TwipsToDev(15, DevConvert);
			penPattern = objGraphEQ.pattern;
			pen = CreateGraphPen(penPattern, penThickness, objGraphEQ.color, DevConvert, false);
			
			try
			{	
				// The density is built as an expression string for the equation parser, so scale,
				// standardDeviation and mean are inserted as text. standardDeviation appears
				// twice: as the divisor and inside the exponent.
				sPolyString = String.Format("(({0})/(({1})*sqr(2*pi)))*e^(-0.5*((x-({2}))/({3}))^2)", 
					objGraphEQ.info.normal.scale, objGraphEQ.info.normal.standardDeviation, objGraphEQ.info.normal.mean, objGraphEQ.info.normal.standardDeviation);
				xBegin = minXUnit;
				xEnd = maxXUnit;
				numSegments = objGraphEQ.drawingSpeed;
				// The numSegments + 1 samples fill indices 0 to numSegments, the shaded polygon
				// needs three closing points after them, and one slot is spare. With drawingSpeed
				// 100 over -5 to 5, xOffset is 0.1, the samples run to index 100 and the closing
				// points to index 103.
				points = new Point[numSegments + 5];
				xOffset = (xEnd - xBegin) / numSegments;
    			// xVal is built by repeated addition, so the last sample can differ from xEnd by
    			// rounding.
    			for (xVal=xBegin, t=0; t <= numSegments; t++, xVal += xOffset)
				{
					objWPEQParse.SetVariableValue("x", xVal);
					// The first sample parses the expression with GetGraphValue. Later samples
					// only rerun it with GetNextGraphValue after x is updated, which relies on
					// that first parse.
					if (t == 0)
					{
						yVal = GetGraphValue(sPolyString);
					}
					else
					{
						yVal = GetNextGraphValue();
					}
					points[t].X = UNITSTOXPIXELS(xVal, xOriginInPixels);
					points[t].Y = UNITSTOYPIXELS(yVal, yOriginInPixels);
				}
				// The closing points run from the last sample vertically to the x-axis row
				// yOriginInPixels, across to the first sample's column, and back to the first
				// sample. This encloses the area between the curve and the axis.
				if (objGraphEQ.info.normal.shade) 
				{
					yOriginPixel = yOriginInPixels; 
					points[numSegments + 1].X = points[numSegments].X;
					points[numSegments + 1].Y = yOriginPixel;
					points[numSegments + 2].X = points[0].X;
					points[numSegments + 2].Y = yOriginPixel;
					points[numSegments + 3].X = points[0].X;
					points[numSegments + 3].Y = points[0].Y;
					TheRgn = CreateGraphPolygonRgn(points,numSegments + 4, 1, -INT_MAX, yOriginPixel);
					if (TheRgn != null) 
					{
						// The shading rectangle starts as the clip rectangle. Its left and right
						// sides only move inward, to the pixel columns of the shade bounds, never
						// outward.
						cRC = objclipRect;
						// The shading bounds are shadeMin and shadeMax times the standard
						// deviation, added to the mean; for mean 1 and sigma 2, shadeMin -1
						// gives x = -1.
						sPolyString = String.Format("({2}) + {0} * {1}", objGraphEQ.info.normal.shadeMin, objGraphEQ.info.normal.standardDeviation, objGraphEQ.info.normal.mean); 

						// Here yVal holds an x value in graph units: the left shading bound.
						yVal = GetGraphValue(sPolyString);
						left = UNITSTOXPIXELS(yVal, xOriginInPixels);
						if (left > cRC.left)
						{
							cRC.left = left;
						}

						sPolyString = String.Format("({2}) + {0} * {1}", objGraphEQ.info.normal.shadeMax, objGraphEQ.info.normal.standardDeviation, objGraphEQ.info.normal.mean);
						yVal = GetGraphValue(sPolyString);
						rightPaddingen = UNITSTOXPIXELS(yVal, xOriginInPixels);
						if (rightPaddingen < cRC.right)
						{
							cRC.right = rightPaddingen;
						}
						Rectangle objRect = new Rectangle((int)cRC.left, (int)cRC.top, (int)cRC.right - (int)cRC.left, (int)cRC.bottom -(int)cRC.top);
						MinMaxRgn = new Region(objRect);
						if (MinMaxRgn != null)
						{	 
							// Intersecting the band rectangle with the polygon keeps only the area
							// under the curve between the two bounds.
							MinMaxRgn.Intersect(TheRgn);
							FillGraphRegion(MinMaxRgn,objGraphEQ.shade, eUtils.ColorIndexToRGB(objGraphEQ.color));
							MinMaxRgn.Dispose();
						}
						TheRgn.Dispose();
					}
				}
				// The curve is drawn after the shading, so the line lies on top of the fill. Only
				// the numSegments + 1 samples are passed, not the closing points.
				GraphPolyBezier(false, false, points, numSegments + 1, pen);
			}
			catch(Exception except)
			{
				throw except;
			}
			finally
			{
				// The pen and eUtils are released here even when evaluation throws.
				pen.Dispose();
				eUtils.Dispose();
			}
		}
		
		/// <summary>
		/// Fits polynomial coefficients by filling the augmented matrix mat, with coefficients in
		/// columns 0 to numEquations - 1 and the right-hand side in column numEquations. It solves
		/// the matrix into ans, scales the result, turns the coefficients into an expression for
		/// DrawGraphFuncX, and redraws the entered points. type selects which of scale factor,
		/// vertical shift and slope at zero are read, and which extra constraint rows are added.
		/// </summary>
		private void DrawGraphPolynomial(WPGraphEquationRecordW objGraphEQ)
		{
			// Both shared arrays are cleared first because each case writes only some cells and
			// relies on the rest being zero.
			Array.Clear(mat, 0, 144); // Array of 144.
			Array.Clear(ans, 0, 12); // Array of 12.
			int i;
			int numPoints;
			int numEquations = 0;
			int j;
			int k;
			int l = 0;
			double factor;
			double n;
			double p;
			double q;
			string finalDef;
			string sInc;
			string sExp;
			double[] pointsTableX;
			double[] pointsTableY;

			WPGraphEqPolynomialRecordW objPolynomial = objGraphEQ.info.polynomial;

			pointsTableX = new double[8];
			pointsTableY = new double[8];

			j = k = 0;	
	
			try
			{
				// Modifiers not used by the type get neutral defaults: n = 1 (no scaling), p = 0
				// and q = 1.
				if (objPolynomial.type > 0)
				{
					n = GetGraphValue(objPolynomial.scaleFactor);
				}
				else
				{
					n = 1.0F;
				}
				if (objPolynomial.type > 1) 
				{
					p = GetGraphValue(objPolynomial.verticalShift);
				}
				else
				{
					p = 0.0F;
				}
				if (objPolynomial.type > 2)
				{
					q = GetGraphValue(objPolynomial.slopeAtZero);
				}
				else
				{
					q = 1.0F;
				}
				numPoints = 0;
				// At most eight points are read, and reading stops at the first point with an
				// empty x, so points after a gap are ignored.
				for (i=0; i<8 && i<objPolynomial.point.Length; i++)
				{
					if (objPolynomial.point[i].x == String.Empty)
					{
						break;
					}
					pointsTableX[numPoints] = GetGraphValue(objPolynomial.point[i].x);
					pointsTableY[numPoints] = GetGraphValue(objPolynomial.point[i].y);
					numPoints++;
				}
				switch (objPolynomial.type)
				{
					case 0:
					{ // Standard since no modifiers, for instance, plot (1, 2) and (2, 4):
						// Each point gives one row x^(N-1) ... x^0 = y, so N points fix a
						// polynomial of degree N - 1. For (1, 2) and (2, 4) the rows are [1 1 | 2]
						// and [2 1 | 4], which give 2x + 0.
						numEquations = numPoints;
						for (i = 0; i < numEquations; i++)
						{
							for (j = 0; j < numEquations; j++)
							{
								l = numEquations - j-1;
								mat[i, j] = Math.Pow(pointsTableX[i], l); 
							}
							mat[i, numEquations] = pointsTableY[i]; 
						}
						break;
					}
					case 1:	
					{ // F(x) = an(x ^ n) + an(x ^ (n-1)) + ... + k
						// For an x^2 + bx + k: (1,1) (2,3):
						numEquations = numPoints+1; 
						// This type has one extra unknown: the points fill numPoints rows, and the
						// last row fixes the leading coefficient to 1. For (1, 1) and (2, 3), a =
						// 1, a + b + c = 1 and 4a + 2b + c = 3 give x^2 - x + 1.
						for (i=0; i<numPoints; i++)
						{
							for (j=0; j<numEquations; j++)
							{
								l = (numEquations - j-1);
								mat[i,j] = Math.Pow(pointsTableX[i], l); 
							}
						}
						mat[numPoints,0] = 1; mat[numPoints,numEquations] = 1; // Default last equation.
						break; 
					}
					case 2:	
					{ // F(x) = an(x ^ n) + an(x ^ (n-1) + ...
						// An(n^n) + An(n-1(n^(n-1))) + ... + A1 + V
						// For an x^2 + bx + v
						numEquations = numPoints+2; 
						// Each point row here holds the derivative of a degree N - 1 polynomial at
						// x. Column j is (N - 1 - j) * x^(N - 2 - j), and the constant column
						// stays zero. The two extra rows fix the leading coefficient to 1 and the
						// constant term to p.
						for (i=0; i<numPoints; i++)
						{
							for (j=0; j<numEquations - 1; j++)
							{
								l = (numEquations - j-2);
								factor = numEquations - j-1;
								mat[i,j] = Math.Pow(pointsTableX[i], l); 
								mat[i,j] *= factor; 
							}
						}
						mat[numPoints, 0] = 1; mat[numPoints, numEquations] = 1; 
						mat[numPoints+1, numEquations-1] = 1;
						mat[numPoints+1, numEquations] = p;
						break; 
					}
					case 3:	
					{ // An(n^n) + An(n-1(n^(n-1))) + ... + A1 + V
						// An(n(n-1)(n^(n-2))) + An(n-1((n-1)(n-2)(n^(n-3)))) + ... + A1 + V
						numEquations = numPoints+3; 
						// The point rows now hold the second derivative, with factor (N - 1 - j)(N
						// - 2 - j) and power N - 3 - j. The three extra rows fix the leading
						// coefficient to 1, the constant term to p, and the x coefficient (column
						// N - 2) to q.
						for (i=0; i<numPoints; i++)
						{
							for (j=0; j<numEquations - 2; j++)
							{
								l = (numEquations - j-3);
								factor = ((numEquations - j-1) * (numEquations - j-2));
								mat[i,j] = Math.Pow(pointsTableX[i], l);
								mat[i,j] *= factor;
							}
						}
						mat[numPoints,0] = 1; mat[numPoints,numEquations] = 1; 
						mat[numPoints+1,numEquations-1] = 1;
						mat[numPoints+1,numEquations] = p;
						mat[numPoints+2,numEquations-2] = 1; 
						mat[numPoints+2,numEquations] = q;
						break;
					}
					default:
					{
						// Any other type leaves numEquations at 0, so nothing is solved or drawn.
						numEquations = 0;
						break;
					}
				}
				if(numEquations > 0 && SolveLinearEquations(numEquations))
				{
					// Adapt actual answer to scale factaor.
					for(i=0; i<=numPoints; i++)
					{
						// Multiplies ans[0] through ans[numPoints]. For type 1 that is every
						// coefficient, so n = 2 turns x^2 - x + 1 into 2x^2 - 2x + 2.
						ans[i] = ans[i] * n; 
					}
					
					finalDef = string.Empty;
					
					// Each coefficient becomes a term such as "+2.000000*x^1", with the sign
					// written separately from the six-decimal magnitude. For 2x + 0 the string is
					// "+2.000000*x^1+0.000000*x^0".
					for(i=0; i<numEquations; i++)
					{
						l = (numEquations-i-1);
						if(ans[i] < 0)
						{
							sInc = "-";
						}
						else
						{
							sInc = "+";
						}
						sExp = System.Math.Abs(ans[i]).ToString("f6");
						sExp = string.Format(sExp);
						sInc = String.Format("{0}{1}*x^{2:D}", sInc, sExp, l);
						finalDef = finalDef + sInc;
					}
					// DrawGraphFuncX plots the finished expression, and then the entered points
					// are redrawn on top.
					DrawGraphFuncX(objGraphEQ, finalDef, true);
					for(i=0; i<numPoints; i++)
					{ // Now go through and pin point the plotted points of the function as they may not be same points that were entered by the user if this is a curve that was type 2 or 3 or whatever and go through filling in the user points in real places.
						WPGraphEqPointRecordW objPoint = objPolynomial.point[i];
						if(objPoint.pointStyle == 0 && objPoint.labelStyle == 0)
						{
							continue; // Not interested in anything that the user did not want to see.
						}
						
						// For types 2 and 3 the point rows fitted derivatives, not heights, so y
						// is replaced by the curve's own value at x. This puts the marker on the
						// drawn curve.
						if(objPolynomial.type >= 2)
						{ // Point ordinates will have changed: recompute them.
							objWPEQParse.SetVariableValue("x", pointsTableX[i]);
							pointsTableY[i] = GetGraphValue(finalDef);
						}				
					
					
						// Cause it to pin point.
						objPoint.x = string.Format("{0:f}", pointsTableX[i]); 
						objPoint.y = string.Format("{0:f}", pointsTableY[i]); 
						j = objPoint.x.Length;

						DrawGraphPoint(objPoint, objGraphEQ.color, ref k, ref l, false, false);
					}
				}
			}
			catch (Exception except)
			{
				throw except;
			}
		}
		
        /// <summary>
        /// Runs Gaussian elimination on the first numEquations rows of mat, with column
        /// numEquations as the right-hand side, then back-substitutes into ans. It returns false,
        /// with ans left zeroed, when a row has all-zero coefficients or no nonzero pivot exists.
        /// Example: [1 1 | 2] and [2 1 | 4] reduce the second row to [0 -1 | 0], and back
        /// substitution gives ans[1] = 0 and ans[0] = 2.
        /// </summary>
        bool SolveLinearEquations(int numEquations)
		{
			double total;
			int i;
			int j;
			bool bIsZero = false;

			for(i=0; i<numEquations; ++i)
			{
				ans[i] = 0;
			}
			for (i = 0; i < numEquations; i++)
			{
				// The right-hand column is not checked, so a row such as [0 0 | 5] counts as
				// all-zero and ends the solve.
				bIsZero = true;
				for(j = 0; j < numEquations; j++)
				{
					if(mat[i, j] != 0)
					{
						bIsZero = false;
						break;
					}
				}
				if(bIsZero)
				{
					return false;
				}
			}
			// Works column by column: CheckMatrix makes the pivot nonzero, then ZeroMatrix clears
			// that column in every lower row.
			for (j = 0; j < numEquations; j++)
			{
				if(!CheckMatrix(numEquations, j))
				{
					return false;
				}
				for(i = (j + 1); i < numEquations; i++)
				{
					if (i != j)
					{
						ZeroMatrix(numEquations, i, j);
					}
				}
			}
			total = 0.0F;
			// Back substitution runs bottom-up because each ans[i] needs every ans[j] with j > i
			// already solved. total is reset after each row.
			for (i = numEquations - 1; i >= 0; i--)
			{
				for(j = (i+1); j < numEquations; j++)
				{
					total += ans[j]*mat[i, j];
				}
				ans[i] = (mat[i, numEquations] - total)/ mat[i, i];
				total = 0.0F;
			}
			return true;
		}

		/// <summary>
		/// Makes mat[column, column] nonzero by swapping in the first lower row that has a nonzero
		/// entry in that column. The recursive call then sees the new pivot and returns true. With
		/// no such row the system is singular and false is returned. For example, type 0 points (1,
		/// 2) and (1, 3) reduce the second row to [0 0 | 1], so no polynomial is drawn.
		/// </summary>
		private bool CheckMatrix(int numEquations, int column)
		{
			int i;
			bool bIsSwap = false;

			if(mat[column, column] == 0)
			{
				bIsSwap = false;
				for(i = column+1; i<numEquations; i++)
				{
					if(mat[i, column] != 0)
					{
						// swap row
						SwapMatrixRows(numEquations, column, i);
						bIsSwap = true;
						break;
					}
				}
				if(!bIsSwap || !(CheckMatrix(numEquations, column)))
				{
					return (false);
				}
			}
			return true;
		} 

		/// <summary>
		/// Swaps columns 0 through numEquations, so the right-hand side moves with its row. temp
		/// holds 12 columns, which covers numEquations up to 11, the most that eight points plus
		/// three extra rows can give.
		/// </summary>
		private void SwapMatrixRows(int numEquations, int r1, int r2)
		{
			double[] temp = new double[12];
			int j;

			for(j = 0; j <= numEquations; j++)
			{
				temp[j] = mat[r1, j];
			}
			for(j = 0; j <= numEquations; j++)
			{
				mat[r1, j] = mat[r2, j];
			}
			for(j = 0; j <= numEquations; j++)
			{
				mat[r2, j] = temp[j];
			}
		}

		/// <summary>
		/// Subtracts a multiple of the pivot row so that mat[row, column] becomes zero, applied
		/// across every column including the right-hand side. For pivot row [2 1 | 4] and row [4 5
		/// | 6], x is 2 and the row becomes [0 3 | -2].
		/// </summary>
		private void ZeroMatrix(int numEquations, int row, int column)
		{
			double factor, x;
			int j;

			factor = mat[column, column];
			x = mat[row, column]/factor;
			for(j = 0; j <= numEquations; j++)
			{
				mat[row, j] = mat[row, j] - x*mat[column, j];
			}
		}
				
		/// <summary>
		/// Sets isPictureDrawn, maps the picture's offsets to its top-left pixel and its width and
		/// height to pixel sizes, then stretches the whole stored bitmap into that box.
		/// </summary>
		private void DrawGraphPicture(WPGraphEquationRecordW objGraphEQ)
		{
			try
			{//Enhanced meta file.
				isPictureDrawn = true;
				int nxOffset;
				int nyOffset;
				int nwidth;
				int nheight;
			
				int nborderThickness;
				PDIB objPDIB = null;
				Rectangle objRect;
				double langChange;

				ExamViewUtilities eUtils = new ExamViewUtilities();

				langChange = GetGraphValue(objGraphEQ.info.picture.xOffset);
				nxOffset = UNITSTOXPIXELS(langChange, xOriginInPixels);
			
				langChange = GetGraphValue(objGraphEQ.info.picture.yOffset);
				nyOffset = UNITSTOYPIXELS(langChange, yOriginInPixels);

				langChange = GetGraphValue(objGraphEQ.info.picture.width);
				// nwidth and nheight hold the right and bottom pixel edges (offset plus size),
				// which is why the destination rectangle below subtracts the offsets again.
				nwidth = nxOffset + System.Math.Abs(UNITSTOXPIXELS(langChange, 0));
			
				langChange = GetGraphValue(objGraphEQ.info.picture.height);
				// Abs is needed because UNITSTOYPIXELS with offset 0 returns a negative count. A
				// height of 3 at 20 pixels per unit gives -60, which is used as 60.
				nheight = nyOffset + System.Math.Abs(UNITSTOYPIXELS(langChange, 0));

				nborderThickness = (int)eUtils.TwipsToDev(15, DevConvert);
				
				objRect = new Rectangle(nxOffset, nyOffset, nwidth, nheight);
				
				objPDIB = objGraphEQ.info.picture.pDIB;
				if(objPDIB != null)
				{
					// The source rectangle covers the full biWidth by biHeight bitmap, so the
					// image is scaled to fill the destination box.
					objGraphics.DrawImage(objPDIB.ImageBitmap, 
										new Rectangle(nxOffset, nyOffset, nwidth-nxOffset, nheight-nyOffset),
										new Rectangle(0, 0, (int)objPDIB.biWidth, (int)objPDIB.biHeight),
										GraphicsUnit.Pixel);
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
				
		private void DrawGrayLine(int penWidth, Color foreColor, int x1, int x2, int y1, int y2, 
			bool bIsTargetDev)
		{
			// The coordinates arrive as x1, x2, y1, y2, and DrawLine receives them as the points
			// (x1, y1) and (x2, y2). The line is always dotted in foreColor.
			Pen pen = new Pen(foreColor, penWidth);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
			objGraphics.DrawLine(pen, x1, y1, x2,y2);
			pen.Dispose();
		}
		
		/// <summary>
		/// Draws two barbs from the tip at 135 and 225 degrees relative to rotation, so they trail
		/// behind a tip pointing along rotation. dist is tickHeight times the square root of 2.
		/// With rotation 0 and tickHeight 6, dist is 8, and each barb ends 5 pixels left of the tip
		/// and 5 pixels above or below it after truncation.
		/// </summary>
		private void DrawRotatedArrow(int arrowColor, int destX, int destY, double rotation, int devConvert)
		{
			Pen pen;
			int thickness;
			int dX;
			int dY;
			int dX2;
			int dY2;
			
			int dist;
						
			ExamViewUtilities eUtils = new ExamViewUtilities();

			thickness = (int) eUtils.TwipsToDev(15,devConvert);
			pen = CreateGraphPen(0,thickness,arrowColor, devConvert, false);
			dist = (int)(tickHeight * System.Math.Sqrt(2.0));
			dX = destX + (int)(dist * System.Math.Cos(Utility.Constants.PI/4.0 * 3.0 + rotation));
			// y uses a minus sign because screen rows grow downward while the angle is measured
			// with y up.
			dY = destY - (int)(dist * System.Math.Sin(Utility.Constants.PI/4.0 * 3.0 + rotation));
			dX2 = destX + (int)(dist * System.Math.Cos(Utility.Constants.PI/4.0 * 5.0 + rotation));
			dY2 = destY - (int)(dist * System.Math.Sin(Utility.Constants.PI/4.0 * 5.0 + rotation));
			objGraphics.DrawLine(pen, new Point(destX, destY), new Point(dX, dY));
			objGraphics.DrawLine(pen, new Point(destX, destY), new Point(dX2, dY2));
			pen.Dispose();
			eUtils.Dispose();
		}		

		/// <summary>
		/// Shades 0 to 5 pick a hatch pattern. Any other value falls back to Percent25, the same as
		/// shade 0.
		/// </summary>
		private System.Drawing.Drawing2D.HatchStyle GetHatchStyle(int Shade)
		{
			System.Drawing.Drawing2D.HatchStyle theStyle = System.Drawing.Drawing2D.HatchStyle.Percent25;
			switch(Shade)
			{
			case 0: 
				theStyle = System.Drawing.Drawing2D.HatchStyle.Percent25;
				break;
			case 1: 
				theStyle = System.Drawing.Drawing2D.HatchStyle.Percent10;
				break;
			case 2: 
				theStyle = System.Drawing.Drawing2D.HatchStyle.LightVertical;
				break;
			case 3: 
				theStyle = System.Drawing.Drawing2D.HatchStyle.LightHorizontal;
				break;
			case 4: 
				theStyle = System.Drawing.Drawing2D.HatchStyle.LightDownwardDiagonal;
				break;
			case 5: 
				theStyle = System.Drawing.Drawing2D.HatchStyle.LightUpwardDiagonal;
				break;
			}
			return theStyle;
		}

		/// <summary>
		/// Converts a graph-unit x to a pixel column as x * xPixelsPerUnit + xOffset. Results
		/// beyond the int range are clamped to INT_MIN or INT_MAX. The rest are nudged 0.000001
		/// away from zero before truncation, so 2.9999995 becomes 3 while 2.5 still becomes 2. For
		/// x = 1.5 at 40 pixels per unit with offset 100, the result is 160.
		/// </summary>
		private int UNITSTOXPIXELS (double x, int xOffset)
		{
			// have to protect against integer under/overflow
			double pixels = ((double)x * xPixelsPerUnit);
			pixels += xOffset;

			int pixelsInt;
			if (pixels < INT_MIN)
				// underflow
				pixelsInt = INT_MIN;
			else if (pixels > INT_MAX)
				// overflow
				pixelsInt = INT_MAX;
			else if(pixels > 0.0)
				pixelsInt = (int)(pixels + 0.000001);
			else
				pixelsInt = (int)(pixels - 0.000001);

			return( pixelsInt );
		}
		
		/// <summary>
		/// Same conversion for rows, except the product is subtracted from yOffset because pixel
		/// rows grow downward. For y = 2 at 20 pixels per unit with offset 300, the result is row
		/// 260.
		/// </summary>
		private int UNITSTOYPIXELS (double y, int yOffset)
		{
			// have to protect against integer under/overflow
			double pixels = ((double)y * yPixelsPerUnit);
			pixels = yOffset - pixels;

			int pixelsInt;
			if (pixels < INT_MIN)
				// underflow
				pixelsInt = INT_MIN;
			else if (pixels > INT_MAX)
				// overflow
				pixelsInt = INT_MAX;
			else if(pixels > 0.0)
				pixelsInt = (int)(pixels + 0.000001);
			else
				pixelsInt = (int)(pixels - 0.000001);

			return( pixelsInt );
		}

		/// <summary>
		/// Builds a pen from a pattern code, a width and a colour index. Pattern 5 doubles the
		/// width and maps to a solid style. A solid one-pixel pen for a non-target device is
		/// returned plain. Any other pen switches objGraphics to anti-aliasing, which stays on for
		/// later drawing, and gets round dash caps plus a dash pattern built from a 60-twip dot.
		/// </summary>
		private Pen CreateGraphPen(int graphPattern, int lineThickness, int graphColor, int devConvert, bool bIsTargetDev = false)
		{
			float oneDot;
			float oneDash;
			Color penColor;
			Pen thePen;
			ExamViewUtilities eUtils = new ExamViewUtilities();
			
			System.Drawing.Drawing2D.DashStyle penStyle = System.Drawing.Drawing2D.DashStyle.Solid;

			penColor = eUtils.ColorIndexToRGB(graphColor);
			penStyle = this.GraphPatternToPenStyle(graphPattern);
		    if(graphPattern == 5) // Line and arrow.
			{
				lineThickness *= 2;
			}
			if( penStyle == System.Drawing.Drawing2D.DashStyle.Solid && bIsTargetDev == false && lineThickness==1 )
			{
				thePen = new Pen(penColor, lineThickness);
				thePen.DashStyle = penStyle;
				eUtils.Dispose();
				return(thePen);
			}
			oneDot = eUtils.TwipsToDev(60,devConvert);
			// A dash is three dots long. With oneDot 4, Dash is 24 on and 8 off, and DashDot is 12
			// on, 8 off, 4 on, 8 off.
			oneDash = 3.0F * oneDot;

			objGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			thePen = new Pen(penColor, lineThickness);
			thePen.DashCap = System.Drawing.Drawing2D.DashCap.Round;
			thePen.DashStyle = penStyle;
			switch( penStyle )
			{
				case System.Drawing.Drawing2D.DashStyle.Dot:	
					thePen.DashPattern = new float[] {oneDot,oneDot};
					break;
				case System.Drawing.Drawing2D.DashStyle.DashDotDot:
					thePen.DashPattern = new float[] {oneDash, oneDot, oneDot, oneDot,oneDot, oneDot };
					break;
				case System.Drawing.Drawing2D.DashStyle.DashDot:
					thePen.DashPattern = new float[] {oneDash, 2.0f * oneDot, oneDot, 2.0f * oneDot };
					break;
				case System.Drawing.Drawing2D.DashStyle.Dash:
					thePen.DashPattern = new float[] {2.0f * oneDash, 2.0f * oneDot };
					break;
			}
			eUtils.Dispose();
			return( thePen );
		}

		/// <summary>
		/// Pattern codes 1 to 4 choose dot, dash-dot-dot, dash-dot and dash. Code 0, code 5 and any
		/// other code give Solid.
		/// </summary>
		private System.Drawing.Drawing2D.DashStyle GraphPatternToPenStyle(int nPenPattern)
		{
			System.Drawing.Drawing2D.DashStyle penStyle = System.Drawing.Drawing2D.DashStyle.Solid;
			switch( nPenPattern )
			{
				case 1:    /* dot */
					penStyle = System.Drawing.Drawing2D.DashStyle.Dot;
					break;
				case 2:    /* Dash dot dot*/
					penStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
					break;
				case 3:    /* Dash dot */
					penStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
					break;
				case 4:    /* Dash */
					penStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					break;
			}
			return (penStyle);
		}

		private Color CreateBGRColor(int faceColor)
		{ // Swaps the red and blue channels of the given color value.
			Color objColor;
			try
			{
				// Color.FromArgb(int) reads the value as 0xAARRGGBB. Rebuilding from B, G, R swaps
				// red and blue and sets alpha to 255, so 0x0000FF comes out pure red.
				objColor = Color.FromArgb(faceColor);
				objColor = Color.FromArgb(objColor.B, objColor.G, objColor.R);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return(objColor);
		}

		/// <summary>
		/// Parses sData and runs it. functionEvaluatedOK records whether parsing succeeded, and
		/// functionOutOfRange whether the run failed after a good parse. Any failure returns 0, so
		/// a caller must read the flags to tell a failure from a real zero. GetNextGraphValue
		/// reruns with RunVariable alone and relies on this parse.
		/// </summary>
		private double GetGraphValue(String sData)
		{
			double graphValue;
			int resultType = 0;

			functionEvaluatedOK = false;
			functionOutOfRange = false;
			graphValue = 0;
			int nResult = objWPEQParse.EvaluateVariable(sData, ref resultType , true);
            if (nResult == (int)EquationErrors.EQUATION_SUCCESS)
            {
                functionEvaluatedOK = true;
                nResult = objWPEQParse.RunVariable();
                if (nResult == (int)EquationErrors.EQUATION_SUCCESS)
                {
                    resultType = objWPEQParse.GetVariableResultType();
                    graphValue = objWPEQParse.GetVariableResult();
                }
                else
                {
                    functionOutOfRange = true;
                }
            }
			return (graphValue);
		}

		/// <summary>
		/// Reruns the expression last parsed through GetGraphValue, using whatever variable values
		/// are now set. If that parse failed, functionEvaluatedOK is false and 0 is returned
		/// without running. A failed run sets functionOutOfRange and also returns 0.
		/// </summary>
		private double GetNextGraphValue()
		{
			double graphValue;
			functionOutOfRange = false;
			graphValue = 0;
			if(functionEvaluatedOK)
			{
				int nResult = objWPEQParse.RunVariable();
				if (nResult == (int)EquationErrors.EQUATION_SUCCESS)
				{
					graphValue = objWPEQParse.GetVariableResult();
				}
				else
				{
					functionOutOfRange = true;
				}
			}
			return (graphValue);
		}
		/// <summary>
		/// Returns sString unchanged unless it parses and runs, in which case the string result is
		/// used. When StrChr finds the character with code 1 in that result, the text StrChr
		/// returns, after passing through lstrdel(tempStr, 0, 2), replaces the result.
		/// </summary>
		private String GetGraphString(String sString)
		{
			String theString;
			int xAxis = 0;
			theString = sString;
			int nResult = objWPEQParse.EvaluateVariable(sString, ref xAxis , true);
			if (nResult == (int)EquationErrors.EQUATION_SUCCESS)
			{
				nResult = objWPEQParse.RunVariable();
				if (nResult == (int)EquationErrors.EQUATION_SUCCESS)
				{
					theString = objWPEQParse.GetVariableStringResult();
					String tempStr;
					tempStr = theString;
					tempStr = StringFunctions.StrChr(tempStr, Convert.ToChar(1));
					
					if (tempStr != null)
					{
						tempStr = StringFunctions.lstrdel(tempStr, 0, 2);
						theString = tempStr;
					}
				}
			}
			return(theString);
		}
		
		/// <summary>
		/// Fills cotangent[0] through cotangent[360] with the absolute cotangent of each whole
		/// degree, using 3.1415927 for pi. An exact zero sine, as at index 0, stores 0. Index 45
		/// gives about 1, and index 90 gives about 0.
		/// </summary>
		private void InitCoTangentValues()
		{
			// Compute the CoTangents.
            {
                double tempTheta;
                int index = 0;
                for (; index < 361; index++)
                {
                    tempTheta = index * 3.1415927 / 180.0;
                    if (0 != System.Math.Sin(tempTheta))
                    {
                        cotangent[index] = System.Math.Abs(System.Math.Cos(tempTheta) / System.Math.Sin(tempTheta));
                    }
                    else
                    {
                        cotangent[index] = 0;
                    }
                }
            }
		}
	}
}
