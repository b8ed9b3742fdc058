/*
 * Draws graph elements onto the shared objGraphics surface: marked and labelled points, sampled
 * curves for y as a function of x, x as a function of y and polar r(theta), number-line rays, full
 * lines, line segments and rotated text. The curve methods set one parser variable per sample and
 * evaluate the expression, first through GetGraphValue and then through GetNextGraphValue. Each
 * sample becomes pixels through UNITSTOXPIXELS/UNITSTOYPIXELS, and the point array goes to
 * GraphPolyBezier, with -int.MaxValue marking samples where functionOutOfRange was set. Rays and
 * segments first call DrawGraphPoint to draw their end markers and get back pixel positions
 * through ref parameters. They then build a thick line from stacked one-pixel lines. All methods
 * share objGraphics, objWPEQParse, DevConvert, tickHeight, the axis pixel origins, yAxisInPixels
 * and objGraphRect.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace garviNo.ExamViewContent
{
	public partial class WPGraph
	{
		/// <summary>
		/// Draws one point marker and its optional label, and returns the marker's pixel position
		/// in xCord/yCord. That position is taken before any label offset. Marker styles 3 and 4
		/// are placed vertically on yAxisInPixels rather than on the point's own y, and bIsLeft
		/// picks which way they open. bIsNumberline makes a coordinate label show only the x value.
		/// </summary>
		private void DrawGraphPoint(WPGraphEqPointRecordW objGraphEQPoint, int nColorIndex, ref int xCord, ref int yCord, bool bIsLeft, bool bIsNumberline)
		{
			string sX = string.Empty, sY = string.Empty, tmpLabel = string.Empty;
			System.Drawing.Pen pen;
			double valueX, valueY;
			System.Drawing.Color colr;
			System.Drawing.Brush brush;
			globalFontInfo sFont;
			int xLoc, yLoc, ptSize, startX, stopX, startY, endY, stopY, halfStopX, tickLen;
			ExamViewUtilities c1 = new ExamViewUtilities();

			valueX = GetGraphValue(objGraphEQPoint.x);
			valueY = GetGraphValue(objGraphEQPoint.y);

			// make a local copy of the point's font info so we can
			// mess with it.
			sFont = objGraphEQPoint.fontInfo;

			// labelStyle 0 gives no label, 1 gives the formatted coordinates, and any other value
			// takes the custom label text.
			switch (objGraphEQPoint.labelStyle)
			{
				case 0: // Label Style = None
					tmpLabel = string.Empty;
					break;

				case 1: // Label Style = Point
					// Each coordinate is formatted against its own axis's unitsPerTick, so x and y
					// may show different precision.
					sX = objWPEQParse.FormatGraphString(sX, valueX, theXAxis.unitsPerTick);

					if (bIsNumberline)
						tmpLabel = sX;
					else
					{
						sY = objWPEQParse.FormatGraphString(sY, valueY, theYAxis.unitsPerTick);
						tmpLabel = "(" + sX + "," + sY + ")";
					}
					break;

				default: // Label Style = Custom
					tmpLabel = GetGraphString(objGraphEQPoint.labelText);

					double tmpVal;
					// The custom text is also evaluated as a number. Only a nonzero result for
					// which StrIStr returns 0 when searching for "pi" goes through polar
					// formatting.
					tmpVal = GetGraphValue(objGraphEQPoint.labelText);
					if (tmpVal != 0)
					{
						// Do a case-insensitive search to see if we find the string.
						int pos = 0;
						pos = StringFunctions.StrIStr(objGraphEQPoint.labelText, "pi");
						if (pos == 0)
						{
							// Polar Label - Format (pi)
							if (objWPEQParse.FormatGraphPolarString(ref tmpLabel, tmpVal))
							{
								// These font changes apply only when FormatGraphPolarString
								// returns true. The label is then drawn one point larger in the
								// Symbol font with character set 2.
								sFont.PointSize += 1;
								sFont.FontName = "Symbol";
								sFont.CharSet = 2;

								// Mono doesn't support the Symbol font so fake it.
								if (MonoPlatform)
								{
									// Substituting in the large pi character stops the
									// displayed pi from being truncated early.
									String undpi = objGraphEQPoint.labelText.Replace("pi", char.ConvertFromUtf32(0x220F));

									// The replacement text is written back into the record's
									// labelText as well as into the label drawn now.
									objGraphEQPoint.labelText = undpi;
									tmpLabel = undpi;
								}
							}
						}
					}
					break;
			}

			// xLoc/yLoc are the marker centre in device pixels. The ref outputs get these values
			// before the label code shifts them.
			xLoc = UNITSTOXPIXELS(valueX, xOriginInPixels);
			yLoc = UNITSTOYPIXELS(valueY, yOriginInPixels);

			xCord = xLoc;
			yCord = yLoc;

			// The pen is 15 twips wide. stopX (45 twips) serves as both the circle size and the
			// base label offset.
			ptSize = (int)c1.TwipsToDev(15, DevConvert);

			colr = c1.ColorIndexToRGB(nColorIndex);

			stopX = (int)c1.TwipsToDev(45, DevConvert);
			switch (objGraphEQPoint.pointStyle)
			{
				case 0: // None
					break;

				case 1: // Closed
				case 2: // Open

					// Closed and open circles get an outline one pixel wider than ptSize. The
					// bounding box is stopX square and starts at 1 + xLoc - stopX on each axis.
					// For example, xLoc = 100 and stopX = 6 give a box spanning x 95 to 101.
					pen = new System.Drawing.Pen(colr, ptSize);
					brush = new System.Drawing.SolidBrush(colr);

					pen.Brush = brush;
					++pen.Width;

					System.Drawing.Rectangle circ;
					circ = new System.Drawing.Rectangle();
					circ.X = (1 + xLoc - stopX);
					circ.Y = (1 + yLoc - stopX);
					int _tmp = stopX;
					circ.Height = _tmp;
					circ.Width = _tmp;

					objGraphics.DrawEllipse(pen, circ);

					// An open point swaps in a white brush, so the fill that follows blanks the
					// interior and leaves a coloured ring.
					if (objGraphEQPoint.pointStyle == 2)
					{
						brush.Dispose();
						brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
					}

					objGraphics.FillEllipse(brush, circ);
					break;

				case 3:	// Straight Open

					// Style 3 draws a parenthesis-shaped Bezier. Its end points sit tickHeight
					// toward the ray side of xLoc and two tick heights above and below the axis
					// line. Its control points sit stopY on the other side, so the curve bulges
					// away from the ray.
					stopY = (int)c1.TwipsToDev(30, DevConvert);

					pen = new System.Drawing.Pen(colr, stopY);

					tickLen = tickHeight * 2;

					System.Drawing.Point schell1;
					System.Drawing.Point schell2;
					System.Drawing.Point schell3;
					System.Drawing.Point schell4;
					System.Drawing.Point[] schell;

					if (bIsLeft)
					{
						schell1 = new Point(xLoc + tickHeight, yAxisInPixels - tickLen);
						schell2 = new Point(xLoc - stopY, yAxisInPixels - tickHeight);
						schell3 = new Point(xLoc - stopY, yAxisInPixels + tickHeight);
						schell4 = new Point(schell1.X, yAxisInPixels + tickLen);
					}
					else
					{
						schell1 = new Point(xLoc - tickHeight, yAxisInPixels - tickLen);
						schell2 = new Point(xLoc + stopY, yAxisInPixels - tickHeight);
						schell3 = new Point(xLoc + stopY, yAxisInPixels + tickHeight);
						schell4 = new Point(schell1.X, yAxisInPixels + tickLen);
					}
					schell = new Point[]{schell1, schell2, schell3, schell4};

					objGraphics.DrawBezier(pen, schell[0], schell[1], schell[2], schell[3]);

					break;

				// Style 4 draws a square bracket from three outlined rectangles stopY thick: a top
				// bar, a vertical bar and a bottom bar. The bars reach 1.5 tick heights above and
				// below the axis line, with integer maths, so tickHeight = 4 gives tickLen = 6.
				case 4: // Up/Down Closed

					stopY = (int)c1.TwipsToDev(30, DevConvert);

					brush = new System.Drawing.SolidBrush(colr);
					tickLen = tickHeight * 3 / 2;
					pen = new System.Drawing.Pen(brush);

					if (bIsLeft)
					{
						startX = xLoc - stopY / 2;
						startY = yAxisInPixels - tickLen - stopY / 2;
						endY = yAxisInPixels + tickLen - stopY / 2 + 1;
						halfStopX = tickHeight + stopY / 2;

						// top line
						System.Drawing.Rectangle grect;
						grect = new System.Drawing.Rectangle(startX, startY, halfStopX, stopY);
						objGraphics.DrawRectangle(pen, grect);
						// vertical line
						System.Drawing.Rectangle gline;
						gline = new System.Drawing.Rectangle(startX, startY, stopY, endY - startY);
						objGraphics.DrawRectangle(pen, gline);
						// bottom horizontal line
						System.Drawing.Rectangle grect2;
						grect2 = new System.Drawing.Rectangle(startX, endY, halfStopX, stopY);
						objGraphics.DrawRectangle(pen, grect2);
					}
					else
					{
						// The right-facing bracket mirrors the left one by placing each rectangle
						// to the left of startX instead of starting at it.
						startX = xLoc + stopY / 2;
						startY = yAxisInPixels - tickLen - stopY / 2;
						endY = yAxisInPixels + tickLen - stopY / 2 + 1;
						halfStopX = tickHeight + stopY / 2;

						// top line
						System.Drawing.Rectangle grect;
						grect = new System.Drawing.Rectangle(startX - halfStopX, startY, halfStopX, stopY);
						objGraphics.DrawRectangle(pen, grect);
						// vertical line
						System.Drawing.Rectangle gline;
						gline = new System.Drawing.Rectangle(startX - stopY, startY, stopY, endY - startY);
						objGraphics.DrawRectangle(pen, gline);
						// bottom horizontal line
						System.Drawing.Rectangle grect2;
						grect2 = new System.Drawing.Rectangle(startX - halfStopX, endY, halfStopX, stopY);
						objGraphics.DrawRectangle(pen, grect2);
					}
					break;
			}

			// Label text is measured and drawn with a font built from sFont. sFont carries the
			// Symbol changes when the pi branch applied them.
			if (tmpLabel.Length > 0)
			{
				// draw the label
				ExamViewUtilities.FontDetails fontD;
				fontD = new ExamViewUtilities.FontDetails();
				c1.FontInfoToFontDetails(sFont, DevConvert, ref fontD);
				System.Drawing.Font ourWin32Font = new System.Drawing.Font(fontD.fontName,sFont.PointSize,fontD.fontStyle,GraphicsUnit.Point, fontD.CharSet);
				System.Drawing.SizeF strSize = objGraphics.MeasureString(tmpLabel, ourWin32Font);
				int txtHeight = (int)Math.Ceiling(strSize.Height);
				System.Drawing.StringFormat format = new System.Drawing.StringFormat();

				// labelPosition is incremented in the record itself, and the new value picks the
				// case. A stored 0 selects case 1 and a stored 7 falls to the default. Each case
				// moves the anchor by stopX, and cases 1, 3, 5 and 7 add tickHeight. The
				// StringFormat alignments then place the text relative to that anchor.
				switch (objGraphEQPoint.labelPosition = objGraphEQPoint.labelPosition + 1)
				{
					case 1:
						yLoc -= (stopX + tickHeight);
						format.Alignment = System.Drawing.StringAlignment.Far;
						format.LineAlignment = System.Drawing.StringAlignment.Far;
						break;
					case 2:
						xLoc += stopX;
						yLoc -= stopX;
						format.Alignment = System.Drawing.StringAlignment.Center;
						format.LineAlignment = System.Drawing.StringAlignment.Far;
						break;
					case 3:
						xLoc += (stopX + tickHeight);
						yLoc += (txtHeight / 2);
						format.Alignment = System.Drawing.StringAlignment.Near;
						format.LineAlignment = System.Drawing.StringAlignment.Center;
						break;
					case 4:
						xLoc += stopX;
						yLoc += stopX;
						format.Alignment = System.Drawing.StringAlignment.Near;
						format.LineAlignment = System.Drawing.StringAlignment.Center;
						break;
					case 5:
						yLoc += (stopX + tickHeight);
						format.Alignment = System.Drawing.StringAlignment.Near;
						format.LineAlignment = System.Drawing.StringAlignment.Center;
						break;
					case 6:
						xLoc -= stopX;
						yLoc += stopX;
						format.Alignment = System.Drawing.StringAlignment.Center;
						format.LineAlignment = System.Drawing.StringAlignment.Near;
						break;
					case 7:
						xLoc -= (stopX + tickHeight);
						yLoc += (txtHeight / 2);
						format.Alignment = System.Drawing.StringAlignment.Far;
						format.LineAlignment = System.Drawing.StringAlignment.Near;
						break;
					default:
						xLoc -= stopX;
						yLoc -= stopX;
						format.Alignment = System.Drawing.StringAlignment.Far;
						format.LineAlignment = System.Drawing.StringAlignment.Center;
						break;
				}

				// The label colour comes from the point's font TextColor through CreateBGRColor,
				// not from nColorIndex as the marker does.
				brush = new System.Drawing.SolidBrush(CreateBGRColor((int)objGraphEQPoint.fontInfo.TextColor));
				objGraphics.DrawString(tmpLabel, ourWin32Font, brush, new PointF(xLoc, yLoc), format);

				ourWin32Font.Dispose();
				format.Dispose();
				c1.Dispose();
			}
		}

		/// <summary>
		/// Samples a function of x at drawingSpeed + 1 evenly spaced x values across the equation's
		/// domain, clipped to minXUnit..maxXUnit. When bDrawRegion is set and relation is nonzero,
		/// it shades the region on one side of the curve before drawing the curve over it.
		/// </summary>
		private void DrawGraphFuncX(WPGraphEquationRecordW theEquation, string function, bool bDrawRegion)
		{
			try
			{
				// declare all things
				System.Drawing.Pen pen;
				System.Drawing.Region graphRegion;
				System.Drawing.Point[] bezierPoints;
				double valueY, xVal, yVal, stepSize, xBeg, xEnd, yTest1, yTest;
				int nPenSize, nPenStyle, nPoints, theY, i;

				int DevResolution = DevConvert;
				ExamViewUtilities ExamViewUtils = new ExamViewUtilities();

				// store thangs locally instead of constantly referring back into
				// the structs themselves (messier code, more time)
				nPenSize = (int)ExamViewUtils.TwipsToDev(15, DevResolution);
				nPenStyle = theEquation.pattern;
				// Pattern 0 with relation 1, or any pattern with relation 3, is drawn with pen
				// style 1.
				if ((theEquation.pattern == 0 && theEquation.relation == 1) || theEquation.relation == 3)
				{
					nPenStyle = 1; // this pattern is reserved for dashed lines with shading
				}

				xBeg = GetGraphValue(theEquation.minDomain);
				if (xBeg < minXUnit)
				{
					xBeg = minXUnit;
				}

				xEnd = GetGraphValue(theEquation.maxDomain);
				if (xEnd > maxXUnit)
				{
					xEnd = maxXUnit;
				}

				nPoints = theEquation.drawingSpeed;
				// Slots 0..nPoints hold the samples. Slots nPoints+1 to nPoints+3 are filled only
				// when a shading polygon is closed.
				bezierPoints = new System.Drawing.Point[nPoints + 5];

				if (bezierPoints == null)
				{
					return;
				}

				// A domain of -10..10 with drawingSpeed 100 gives stepSize 0.2 and 101 samples.
				stepSize = (xEnd - xBeg) / nPoints;
				// yTest holds the previous x sample. It starts negative only when the domain
				// straddles zero, and the loop never uses that start value because the first
				// sample is then negative.
				if (xBeg < 0 && xEnd > 0)
					yTest = -int.MaxValue;
				else
					yTest = int.MaxValue;

				for (xVal = xBeg, i = 0; i <= nPoints; ++i)
				{
					// The first sample past a negative one is plotted and evaluated at exactly x =
					// 0. For example, -0.6, -0.2, 0.2 plots 0 in place of 0.2, while xVal keeps
					// its unsnapped value for later steps.
					if (xVal > 0 && yTest < 0)
						yTest1 = 0;
					else
						yTest1 = xVal;
					objWPEQParse.SetVariableValue("x", yTest1);

					// Each slot is reset to a new Point before its coordinates are written.
					ref System.Drawing.Point _tmp = ref bezierPoints[i];
					System.Drawing.Point _tmp1;
					_tmp1 = new System.Drawing.Point();
					_tmp = _tmp1;
					// Sample 0 must come first: it parses the expression through GetGraphValue.
					// The later samples call GetNextGraphValue after changing only the "x"
					// variable.
					if (i == 0)
						valueY = GetGraphValue(function);
					else
						valueY = GetNextGraphValue();

					// A sample whose evaluation sets functionOutOfRange is stored as
					// (-int.MaxValue, -int.MaxValue), and this value is passed on to the curve and
					// region code.
					if (functionOutOfRange)
					{
						bezierPoints[i].X = -int.MaxValue;
						bezierPoints[i].Y = -int.MaxValue;
					}
					else
					{
						bezierPoints[i].X = UNITSTOXPIXELS(yTest1, xOriginInPixels);
						bezierPoints[i].Y = UNITSTOYPIXELS(valueY, yOriginInPixels);
					}

					yTest = xVal;
					xVal += stepSize;
				}

				// Relation 3 or 4 closes the shading polygon at the top of the graph rectangle,
				// and other nonzero relations close it at the bottom. The polygon runs from the
				// last sample straight to that edge, across to the first sample's x, and back to
				// the first sample, giving nPoints + 4 vertices.
				if (bDrawRegion && theEquation.relation != 0)
				{
					// Prepare the relation region
					if (theEquation.relation == 3 || theEquation.relation == 4)
						theY = (int)objGraphRect.top;
					else
						theY = (int)objGraphRect.bottom;
					bezierPoints[nPoints + 1].X = bezierPoints[nPoints].X;
					bezierPoints[nPoints + 1].Y = theY;
					bezierPoints[nPoints + 2].X = bezierPoints[0].X;
					bezierPoints[nPoints + 2].Y = theY;
					bezierPoints[nPoints + 3].X = bezierPoints[0].X;
					bezierPoints[nPoints + 3].Y = bezierPoints[0].Y;

					graphRegion = CreateGraphPolygonRgn(bezierPoints, nPoints + 4, 1, -int.MaxValue, theY);

					if (graphRegion != null)
					{
						// The shade is filled before the curve is drawn, so the curve stays
						// visible on top of it.
						System.Drawing.Brush brush = FillGraphShade(theEquation);
						objGraphics.FillRegion(brush, graphRegion);
						graphRegion.Dispose();
					}
				}

				// ready to draw the curve
				pen = CreateGraphPen(nPenStyle, nPenSize, theEquation.color, DevResolution, false);
				// Only the nPoints + 1 samples are drawn. The polygon closing points are left out.
				GraphPolyBezier(true, false, bezierPoints, nPoints + 1, pen);
				pen.Dispose();
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Mirrors DrawGraphFuncX with the axes swapped: the "y" variable is swept across
		/// minYUnit..maxYUnit and the expression gives x. The zero snap and the -int.MaxValue
		/// marking work the same way.
		/// </summary>
		private void DrawGraphFuncY(WPGraphEquationRecordW theEquation, string function, bool drawRegion)
		{
			try
			{
				// declare all things
				System.Drawing.Pen pen;
				System.Drawing.Region graphRegion;
				System.Drawing.Point[] bezierPoints;
				double valueX, xVal, yVal, stepSize, yBeg, yEnd, xTest1, xTest;
				int nPenSize, nPenStyle, nPoints, theX, i;

				int DevResolution = DevConvert;
				ExamViewUtilities ExamViewUtils = new ExamViewUtilities();

				// store thangs locally instead of constantly referring back into
				// the structs themselves (messier code, more time)
				nPenSize = (int)ExamViewUtils.TwipsToDev(15, DevResolution);
				nPenStyle = theEquation.pattern;
				if ((theEquation.pattern == 0 && theEquation.relation == 1) || theEquation.relation == 3)
				{
					nPenStyle = 1; // this pattern is reserved for dashed lines with shading
				}

				yBeg = GetGraphValue(theEquation.minDomain);
				if (yBeg < minYUnit)
				{
					yBeg = minYUnit;
				}

				yEnd = GetGraphValue(theEquation.maxDomain);
				if (yEnd > maxYUnit)
				{
					yEnd = maxYUnit;
				}

				nPoints = theEquation.drawingSpeed;
				bezierPoints = new System.Drawing.Point[nPoints + 5];

				if (bezierPoints == null)
				{
					return;
				}

				stepSize = (yEnd - yBeg) / nPoints;
				if (yBeg < 0 && yEnd > 0)
					xTest = -int.MaxValue;
				else
					xTest = int.MaxValue;

				for (yVal = yBeg, i = 0; i <= nPoints; ++i)
				{
					// As with x, the first positive sample after a negative one is evaluated and
					// plotted at y = 0.
					if (yVal > 0 && xTest < 0)
						xTest1 = 0;
					else
						xTest1 = yVal;
					objWPEQParse.SetVariableValue("y", xTest1);

					// GetGraphValue parses the expression for sample 0, and GetNextGraphValue
					// evaluates the later samples after only the "y" variable changes.
					if (i == 0)
						valueX = GetGraphValue(function);
					else
						valueX = GetNextGraphValue();
					if (functionOutOfRange)
					{
						bezierPoints[i].X = -int.MaxValue;
						bezierPoints[i].Y = -int.MaxValue;
					}
					else
					{
						bezierPoints[i].X = UNITSTOXPIXELS(valueX, xOriginInPixels);
						bezierPoints[i].Y = UNITSTOYPIXELS(xTest1, yOriginInPixels);
					}

					xTest = yVal;
					yVal += stepSize;
				}

				// Relation 3 or 4 closes the shading polygon at the right edge of the graph
				// rectangle, and other nonzero relations close it at the left edge.
				if (drawRegion && theEquation.relation != 0)
				{
					// Prepare the relation region
					if (theEquation.relation == 3 || theEquation.relation == 4)
						theX = (int)objGraphRect.right;
					else
						theX = (int)objGraphRect.left;
					bezierPoints[nPoints + 1].Y = bezierPoints[nPoints].Y;
					bezierPoints[nPoints + 1].X = theX;
					bezierPoints[nPoints + 2].Y = bezierPoints[0].Y;
					bezierPoints[nPoints + 2].X = theX;
					bezierPoints[nPoints + 3].Y = bezierPoints[0].Y;
					bezierPoints[nPoints + 3].X = bezierPoints[0].X;

					graphRegion = CreateGraphPolygonRgn(bezierPoints, nPoints + 4, 1, theX, -int.MaxValue);

					if (graphRegion != null)
					{
						System.Drawing.Brush brush = FillGraphShade(theEquation);
						objGraphics.FillRegion(brush, graphRegion);
						graphRegion.Dispose();
					}
				}

				// ready to draw the curve
				pen = CreateGraphPen(nPenStyle, nPenSize, theEquation.color, DevResolution, false);
				// The flag pair passed here is (false, true), where the x version passes (true,
				// false).
				GraphPolyBezier(false, true, bezierPoints, nPoints + 1, pen);
				pen.Dispose();
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Plots r as a function of theta for drawingSpeed + 1 theta values. Neither the domain nor
		/// the converted points are clipped to the axis range, and no shading is done. Each radius
		/// becomes x = r·cos θ and y = r·sin θ in graph units before pixel conversion. For example,
		/// θ = π/2 with r = 2 gives (0, 2).
		/// </summary>
		private void DrawGraphFuncR(WPGraphEquationRecordW theEquation)
		{
			try
			{
				// declare all things
				System.Drawing.Pen pen; // drawing utensil
				System.Drawing.Point[] bezierPoints; // set of points to be drawn
				double thetaBeg, thetaEnd, thetaVal, radiusVal, xVal, yVal, stepSize;
				int nPenSize, nPenStyle, nPoints, i;

				int DevResolution = DevConvert;
				ExamViewUtilities ExamViewUtils = new ExamViewUtilities();

				// store thangs locally instead of constantly referring back into
				// the structs themselves (messier code, more time)
				nPenSize = (int)ExamViewUtils.TwipsToDev(15, DevResolution);
				thetaBeg = GetGraphValue(theEquation.minDomain);
				thetaEnd = GetGraphValue(theEquation.maxDomain);

				nPoints = theEquation.drawingSpeed;
				bezierPoints = new System.Drawing.Point[nPoints + 5];
				if (bezierPoints == null)
				{
					return;
				}

				stepSize = (thetaEnd - thetaBeg) / nPoints;

				// calculate the points needed.  We know the start and end points of the
				// curve.
				for (thetaVal = thetaBeg, i = 0; i <= nPoints; ++i)
				{
					// Theta is passed to Math.Cos/Math.Sin unchanged, so the domain values are
					// treated as radians.
					objWPEQParse.SetVariableValue("theta", thetaVal);

					if (i == 0)
						radiusVal = GetGraphValue(theEquation.info.function.f);
					else
						radiusVal = GetNextGraphValue();

					if (functionOutOfRange)
					{
						bezierPoints[i].X = -int.MaxValue;
						bezierPoints[i].Y = -int.MaxValue;
					}
					else
					{
						// r^2 = x^2 + y^2
						// x = r*cos(theta);  y = r*sin(theta);
						// We need to convert back to pixels now.
						xVal = radiusVal * Math.Cos(thetaVal);
						yVal = radiusVal * Math.Sin(thetaVal);

						bezierPoints[i].X = UNITSTOXPIXELS(xVal, xOriginInPixels);
						bezierPoints[i].Y = UNITSTOYPIXELS(yVal, yOriginInPixels);
					}

					thetaVal += stepSize;
				}

				nPenStyle = theEquation.pattern;
				pen = CreateGraphPen(nPenStyle, nPenSize, theEquation.color, DevResolution, false);
				GraphPolyBezier(false, false, bezierPoints, nPoints + 1, pen);
				pen.Dispose();
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Draws a number-line ray: an end marker, a thick line from it to one edge of the graph,
		/// and an arrowhead at that edge. Ray type 0 makes the marker the right end, so the ray
		/// runs left. Any other type runs it right.
		/// </summary>
		private void DrawGraphRay(WPGraphEquationRecordW theEquation)
		{
			//
			// assume for now that this draws a dotted line.  once we get that done,
			// we can ask the owners for changes if necessary
			//
			int xLoc, yLoc, stopX, rayLenX, stopY;
			bool bIsLeft, bCanLeft, bCanRight;

			int DevResolution = DevConvert;
			WPGraphEqPointRecordW objGraphEQPoint = new WPGraphEqPointRecordW();
			System.Drawing.Pen gPen;
			RECT r = new RECT();

			xLoc = 0;
			yLoc = 0;
			if (theEquation.info.ray.type == 0)
				bIsLeft = false;
			else
				bIsLeft = true;

			// get start point
			objGraphEQPoint = theEquation.info.ray.endPoint;

			// need to get dang pixel value
			DrawGraphPoint(objGraphEQPoint, theEquation.color, ref xLoc, ref yLoc, bIsLeft, true);

			ExamViewUtilities c1 = new ExamViewUtilities();
			// we need to adjust the starting x value of the line appropriately
			// based on the start point style.
			if (objGraphEQPoint.pointStyle == 2)
			{
				rayLenX = (int)c1.TwipsToDev(45, DevResolution);
				if (bIsLeft)
					xLoc += rayLenX;
				else
					xLoc -= (rayLenX - 1);
			}

			// break it into its basic components
			stopX = (int)c1.TwipsToDev(45, DevResolution);
			// rayLenX is reused here as the arrowhead arm length, two tick heights.
			rayLenX = tickHeight * 2;

			bCanLeft = false;
			bCanRight = false;
			if (bIsLeft)
			{
				// The line stops stopX short of the graph edge, leaving room for the arrowhead.
				r.left = xLoc;
				r.right = objGraphRect.right - stopX;
				bCanRight = true;
			}
			else
			{
				r.right = xLoc;
				r.left = objGraphRect.left + stopX;
				bCanLeft = true;
			}
			r.top = yLoc - stopX / 2;
			r.bottom = yLoc + stopX / 2;
			gPen = CreateGraphPen(theEquation.pattern, 1, theEquation.color, DevResolution, false);
			{
				int i;
				// The thick line is drawn as stopX/2 rows above and below yLoc, each one pixel
				// high. With stopX = 6 that makes rows yLoc-3 to yLoc+3, seven rows in all.
				for (i = (int)r.top; i <= r.bottom; i++)
					objGraphics.DrawLine(gPen, new System.Drawing.Point((int)r.left, i), new System.Drawing.Point((int)r.right, i));
			} // object clean-up
			gPen.Dispose();

			//
			// now attach the correct arrow head
			//
			stopY = (int)c1.TwipsToDev(30, DevResolution);
			// The arrowhead uses pen style 0 at 30 twips wide. Its tip sits stopY in from the edge
			// at yAxisInPixels, with arms reaching rayLenX back and up/down.
			System.Drawing.Pen csrPen = CreateGraphPen(0, stopY, theEquation.color, DevResolution, false); // regular cursor type pen
			if (bCanLeft)
			{
				System.Drawing.Point[] ay;
				ay = new Point[]{new Point((int)objGraphRect.left + rayLenX + stopY, yAxisInPixels - rayLenX), new Point((int)objGraphRect.left + stopY, yAxisInPixels), new Point((int)objGraphRect.left + rayLenX + stopY, yAxisInPixels + rayLenX)};
				objGraphics.DrawLines(csrPen, ay);
				System.Drawing.Point[] ay1;
				// The same chevron is drawn a second time with its points in reverse order.
				ay1 = new Point[]{new Point((int)objGraphRect.left + rayLenX + stopY, yAxisInPixels + rayLenX), new Point((int)objGraphRect.left + stopY, yAxisInPixels), new Point((int)objGraphRect.left + rayLenX + stopY, yAxisInPixels - rayLenX)};
				objGraphics.DrawLines(csrPen, ay1);
			}
			if (bCanRight)
			{
				System.Drawing.Point[] ay;
				ay = new Point[]{new Point((int)objGraphRect.right - rayLenX - stopY, yAxisInPixels - rayLenX), new Point((int)objGraphRect.right - stopY, yAxisInPixels), new Point((int)objGraphRect.right - rayLenX - stopY, yAxisInPixels + rayLenX)};
				objGraphics.DrawLines(csrPen, ay);

				System.Drawing.Point[] ay1;
				ay1 = new Point[]{new Point((int)objGraphRect.right - rayLenX - stopY, yAxisInPixels + rayLenX), new Point((int)objGraphRect.right - stopY, yAxisInPixels), new Point((int)objGraphRect.right - rayLenX - stopY, yAxisInPixels - rayLenX)};
				objGraphics.DrawLines(csrPen, ay1);
			}
			// object clean-up
			csrPen.Dispose();
		}

		/// <summary>
		/// Draws a full number line: a thick band across the graph rectangle, inset stopX from both
		/// sides at yAxisInPixels, with arrowheads at both ends shaped as in DrawGraphRay.
		/// </summary>
		private void DrawGraphLine(WPGraphEquationRecordW theEquation)
		{
			try
			{
				//
				// assume for now that this draws a dotted line.  once we get that done,
				// we can ask the owners for changes if necessary
				//
				System.Drawing.Pen pen;
				int stopX, rayLenX, stopY;

				ExamViewUtilities ConvUtils = new ExamViewUtilities();
				stopX = (int)ConvUtils.TwipsToDev(45, DevConvert);
				rayLenX = tickHeight * 2;

				pen = CreateGraphPen(theEquation.pattern, 1, theEquation.color, DevConvert, false);
				// The band is built from one-pixel rows spanning stopX/2 above and below the axis
				// line.
				for (int i=yAxisInPixels-stopX/2;i<=yAxisInPixels+stopX/2;i+=1)
				{
					ConvUtils.DrawLine(objGraphics, new System.Drawing.Point((int)objGraphRect.left + stopX, i), new System.Drawing.Point((int)objGraphRect.right - stopX, i), pen);
				}

				stopY = (int)ConvUtils.TwipsToDev(30, DevConvert);
				pen = CreateGraphPen(0, stopY, theEquation.color, DevConvert, false);
				// Each arrowhead arm is drawn twice, once toward the tip and once away from it,
				// giving four DrawLine calls per end.
				System.Drawing.Point p1 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.left) + rayLenX + stopY, yAxisInPixels - rayLenX);
				System.Drawing.Point p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.left) + stopY, yAxisInPixels);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = p2;
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.left) + rayLenX + stopY, yAxisInPixels + rayLenX);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.left) + rayLenX + stopY, yAxisInPixels + rayLenX);
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.left) + stopY, yAxisInPixels);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = p2;
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.left) + rayLenX + stopY, yAxisInPixels - rayLenX);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.right) - rayLenX - stopY, yAxisInPixels - rayLenX);
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.right) - stopY, yAxisInPixels);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = p2;
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.right) - rayLenX - stopY, yAxisInPixels + rayLenX);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.right) - rayLenX - stopY, yAxisInPixels + rayLenX);
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.right) - stopY, yAxisInPixels);
				objGraphics.DrawLine(pen, p1, p2);
				p1 = p2;
				p2 = new System.Drawing.Point(Convert.ToInt32(objGraphRect.right) - rayLenX - stopY, yAxisInPixels - rayLenX);
				objGraphics.DrawLine(pen, p1, p2);
				// object clean-up
				pen = null;
			}
			catch (System.Exception e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// Draws a text item centred on its graph-unit position and rotated by its rotation value.
		/// The rotation is truncated to whole degrees and negated before DrawRotatedText receives
		/// it.
		/// </summary>
		private void DrawGraphText(WPGraphEquationRecordW theEquation)
		{
			// First create the font we'll use in GDI+, taking the font name,
			// size, etc from the text's font info.
			ExamViewUtilities.FontDetails fontD;
			fontD = new ExamViewUtilities.FontDetails();
			ExamViewUtilities ConvUtils = new ExamViewUtilities();
			ConvUtils.FontInfoToFontDetails(theEquation.info.text.fontInfo, DevConvert, ref fontD);
			System.Drawing.Font hFont = new System.Drawing.Font(fontD.fontName,theEquation.info.text.fontInfo.PointSize,fontD.fontStyle,GraphicsUnit.Point, fontD.CharSet);
			
			// Get the rest of the infromation we need to rotate and draw.
			ulong iColor = theEquation.info.text.fontInfo.TextColor;
			string text = TrimStringEndEmptyCharacters(GetGraphString(theEquation.info.text.text));
			// A text made only of U+00AD is replaced with U+F0AD. Any other text is left as it is.
			if(text.Length == 1 && text.Equals("\u00AD"))
				text = "\uF0AD";
			double centerX = GetGraphValue(theEquation.info.text.centerX), centerY = GetGraphValue(theEquation.info.text.centerY);
			int theDegrees = (int)GetGraphValue(theEquation.info.text.rotation);
			int x = UNITSTOXPIXELS(centerX, xOriginInPixels), y = UNITSTOYPIXELS(centerY, yOriginInPixels);
			
			// Draw the text
			DrawRotatedText(theEquation, hFont, text, (int)iColor, x, y, -theDegrees);
		}
		
		// TrimStringEndEmptyCharacters removes char(0) from the end of the string
		private string TrimStringEndEmptyCharacters(String sText)
		{
			// Only trailing '\0' characters are removed. Leading NULs and NULs inside the text
			// stay.
			char[] tempchar = {'\0'};
			return sText.TrimEnd(tempchar);
		}
		// use GDI+ for rotating text
		private void DrawRotatedText(WPGraphEquationRecordW theEquation, System.Drawing.Font hFont,  string  text,  int color,  int xPixel,  int yPixel,  int degree)
		{
			double phi = (double)(degree * Math.PI / 180.0);

			// We need to adjust the text point to account for how it will be rotated
			System.Drawing.SizeF strSize = objGraphics.MeasureString(text, hFont);
			int txtHeight = (int)Math.Floor(strSize.Height);

			xPixel -= (int)((Math.Sin(-phi) * txtHeight) / 2.0);
			yPixel -= (int)((Math.Cos(-phi) * txtHeight) / 2.0);

			// Rotate the text
			System.Drawing.Drawing2D.Matrix mtx = new System.Drawing.Drawing2D.Matrix();
			System.Drawing.PointF pt = new System.Drawing.PointF(xPixel, yPixel);
			// Any transform already set on objGraphics is replaced by this matrix, not combined
			// with it.
			mtx.RotateAt(degree, pt);
			objGraphics.Transform = mtx;
			
			// Create rotated/shifted text position info
			System.Drawing.StringFormat format;
			System.Drawing.StringFormat _tmp = new System.Drawing.StringFormat();
			_tmp.Alignment = System.Drawing.StringAlignment.Center;
			format = _tmp;
			
			// Draw the text
			objGraphics.DrawString(text, hFont, new SolidBrush(CreateBGRColor(color)), new PointF(xPixel, yPixel), format);
			
			// reset the transform matrix
			mtx.RotateAt(-degree, pt);
			objGraphics.Transform = mtx;

			// object cleanup
			hFont.Dispose();
		}
		
		/// <summary>
		/// Draws a number-line segment between two end markers. The marker with the smaller x is
		/// drawn as a left end and the other as a right end, and a thick line joins them. If both x
		/// values are equal, the method returns before drawing anything, markers included.
		/// </summary>
		private void DrawGraphLineSegment(WPGraphEquationRecordW theEquation)
		{
			WPGraphEqPointRecordW objGraphEQPoint = new WPGraphEqPointRecordW();
			ExamViewUtilities ConvUtils = new ExamViewUtilities();
			System.Drawing.Pen gPen;
			double d2, d3;
			int startX = 0;
			int stopX = 0;
			int halfStopY = 0;
			int stopY = 0;
			int ptSize, i;

			int DevResolution = DevConvert;

			// make sure we don't start off the graph
			objGraphEQPoint = theEquation.info.segment.point[0];
			d2 = GetGraphValue(objGraphEQPoint.x);
			objGraphEQPoint = theEquation.info.segment.point[1];
			d3 = GetGraphValue(objGraphEQPoint.x);

			if (d2 == d3)
			{
				return;
			}

			ptSize = (int)ConvUtils.TwipsToDev(45, DevResolution);

			if (d2 < d3)
			{
				// declare the points
				objGraphEQPoint = theEquation.info.segment.point[0];
				// stopY receives the left marker's pixel y, and the connecting line is centred on
				// it. The right marker's y goes into halfStopY and is not used after that.
				DrawGraphPoint(objGraphEQPoint, theEquation.color, ref startX, ref stopY, true, true);
				if (objGraphEQPoint.pointStyle == 2)
				{
					// Open circles pull the line ends inward: by ptSize at the left end and by
					// ptSize - 1 at the right end.
					startX += ptSize;
				}

				objGraphEQPoint = theEquation.info.segment.point[1];
				DrawGraphPoint(objGraphEQPoint, theEquation.color, ref stopX, ref halfStopY, false, true);
				if (objGraphEQPoint.pointStyle == 2)
				{
					stopX -= (ptSize - 1);
				}
			}
			else
			{
				objGraphEQPoint = theEquation.info.segment.point[1];
				DrawGraphPoint(objGraphEQPoint, theEquation.color, ref startX, ref stopY, true, true);
				if (objGraphEQPoint.pointStyle == 2)
				{
					startX += ptSize;
				}

				objGraphEQPoint = theEquation.info.segment.point[0];
				DrawGraphPoint(objGraphEQPoint, theEquation.color, ref stopX, ref halfStopY, false, true);
				if (objGraphEQPoint.pointStyle == 2)
				{
					stopX -= (ptSize - 1);
				}
			}

			// final pointsize adjustment
			ptSize = Convert.ToInt32(ConvUtils.TwipsToDev(45, DevResolution));
			gPen = CreateGraphPen(theEquation.pattern, 1, theEquation.color, DevResolution, false);
			// The line is built from one-pixel rows spanning ptSize/2 above and below stopY,
			// running from startX to stopX.
			for (i = stopY - ptSize / 2; i <= stopY + ptSize / 2; i++)
			{
				objGraphics.DrawLine(gPen, new System.Drawing.Point(startX, i), new System.Drawing.Point(stopX, i));
			}

			// object cleanup
			gPen.Dispose();
		}
	}
}
