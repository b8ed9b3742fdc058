/*
 * Draws a graph onto the class's shared Graphics object, reading fields such as objGraphics,
 * objGraphRect, the axis and origin pixel positions, the grid pixel and unit bounds and the
 * offLeft/offTop/offBottom/offRight flags, none of which these methods set. DrawGraphEquations
 * walks the graph's equation records, skips any whose condition evaluates to zero, and dispatches
 * each by its numeric type to a per-kind drawing routine; the ellipse routine here is one of them.
 * DrawGraphAxes draws the x axis, then the y axis, each with break marks, tick marks and
 * arrowheads, and then tick-number labels and axis titles. Failures in the axis and equation
 * passes are logged, while the ellipse routine rethrows to its caller.
 */
using System;
using System.Drawing;


namespace garviNo.ExamViewContent
{
	public partial class WPGraph
	{
		/// <summary>
		/// Draw all graph equations
		/// </summary>
		/// <param name="objGraph"> the graph</param>
		private void DrawGraphEquations(ExamViewGraph objGraph)
		{
			// The initial instance is only a placeholder; each loop pass overwrites it with the
			// next record.
			WPGraphEquationRecordW objGraphEq = new WPGraphEquationRecordW();
			bool cond = false;
			// nLastDot and nLastDash are passed by ref to every point draw in this pass, so any
			// state DrawGraphPoint keeps in them carries over from one point record to the next.
			int nLastDot, nLastDash = 0;
			nLastDot = nLastDash = 0;

			try
			{
				// Bounded by numEquations, not by the array's length; null slots are skipped
				// silently.
				for (int i = 0; i < objGraph.numEquations; i++)
				{
					objGraphEq = objGraph.wpEq[i];
					if (objGraphEq != null)
					{
						// A non-empty condition is evaluated and converted to bool, so any nonzero
						// result draws the record and 0 hides it, e.g. a condition evaluating to
						// 0.0 skips this record.
						if (objGraphEq.condition.Length > 0)
						{
							cond = Convert.ToBoolean(GetGraphValue(objGraphEq.condition));
							if (!cond)
								continue;
						}

						// Types not listed fall to default and draw nothing. Types 6 and 16 both
						// go to DrawGraphPoint and differ only in the last flag, and types 20 and
						// 21 take the graph plus index i rather than the record.
						switch (objGraphEq.equationType)
						{
							case 0:
								DrawGraphFuncX(objGraphEq, objGraphEq.info.function.f, true);
								break;
							case 1:
								DrawGraphFuncY(objGraphEq, objGraphEq.info.function.f, true);
								break;
							case 2:
								DrawGraphParabola(objGraphEq, true);
								break;
							case 4:
								DrawGraphEllipse(objGraphEq, true);
								break;
							case 3:
								DrawGraphCircle(objGraphEq, true);
								break;
							case 5:
								DrawGraphHyperbola(objGraphEq, true);
								break;
							case 22:
								DrawGraphShape(objGraphEq, DevConvert);
								break;
							case 12:
								DrawGraphText(objGraphEq);
								break;
							case 23:
								DrawGraphPieChart(objGraphEq);
								break;
							case 13:
								DrawGraphCompound(objGraph, objGraphEq);
								break;
							case 14:
								DrawGraphFuncR(objGraphEq);
								break;
							case 6:
								DrawGraphPoint(objGraphEq.info.point, objGraphEq.color, ref nLastDot, ref nLastDash, false, false);
								break;
							case 7:
								DrawGraphSegment(objGraphEq);
								break;
							case 8:
								DrawGraphPolynomial(objGraphEq);
								break;
							case 9:
								DrawGraphParametric(objGraphEq);
								break;
							case 10:
								DrawGraphNormalCurve(objGraphEq);
								break;
							case 11:
								DrawGraphPicture(objGraphEq);
								break;
							case 15:
								DrawGraphPointTheta(objGraphEq);
								break;
							case 16:
								DrawGraphPoint(objGraphEq.info.point, objGraphEq.color, ref nLastDot, ref nLastDash, false, true);
								break;
							case 17:
								DrawGraphLineSegment(objGraphEq);
								break;
							case 18:
								DrawGraphRay(objGraphEq);
								break;
							case 19:
								DrawGraphLine(objGraphEq);
								break;
							case 20:
								DrawGraphBoxWhisker(objGraph, i, true);
								break;
							case 21:
								DrawGraphVector(objGraph, i, true);
								break;
							default:
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// The try encloses the whole loop, so one failing record stops every record after
				// it from being drawn; records drawn before it stay on the surface.
				log.Error("Error drawing graph equations", ex);
			}
		}

       
		/// <summary>
		/// Draw graph axes and tick marks
		/// </summary>
		/// <param name="objGraph"> the graph</param>
		private void DrawGraphAxes(ExamViewGraph objGraph)
		{
			try
			{
				Pen objPen, objPen2;
				Brush objBrush, objBrush2;
				double minXPixel, maxXPixel, minYPixel, maxYPixel;
				int penWidth, arrowWidth, arrowSize;
				bool drawXAxisRightArrowhead, drawXAxisLeftArrowhead, drawYAxisTopArrowhead, drawYAxisBottomArrowhead;
			    System.Drawing.Point tmpPt;
                tmpPt =  new Point();
                Point startPt;
			    startPt = new Point();
                Point endPt;
			    endPt = new Point();
				string strTickNum = String.Empty;
				ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
				// axis[0] holds the x-axis settings and axis[1] the y-axis settings, by the way
				// they are used below.
				WPGraphAxisRecordW axisX = new WPGraphAxisRecordW(), axisY = new WPGraphAxisRecordW();
				axisX = objGraph.axis[0];
				axisY = objGraph.axis[1];

				// Despite the names, these hold the evaluated minimum x and y values, and are only
				// compared with zero to decide whether an axis starts at the origin.
				minXPixel = GetGraphValue(objGraph.minX);
				minYPixel = GetGraphValue(objGraph.minY);
				// Default arrow size; each axis block below overwrites it, and the y-axis title
				// later reuses whichever value was set last.
				arrowSize = tickHeight;

				// A width of 0 suppresses the x axis line, its ticks and its arrowheads, but the
				// tick labels and title further down are still drawn if enabled.
				if (axisX.axisWidth != 0)
				{
					// Width 2 picks the thick-pen constants and doubles the arrowhead size; any
					// other nonzero width uses 15 twips for both pens and a single tickHeight for
					// arrows.
					switch(axisX.axisWidth)
					{
						case 2:
							penWidth = GRAPH_THICK_PEN;
							arrowWidth = GRAPH_ARROW_PEN;
							arrowSize = tickHeight * 2;
							break;
						default:
							penWidth = 15;
							arrowWidth = 15;
							arrowSize = tickHeight;
							break;
					}

					// Widths are in twips until here; after this they are device units and are
					// used directly in pixel arithmetic.
					penWidth = Convert.ToInt32(objExamViewUtilities.TwipsToDev(penWidth,DevConvert));
					arrowWidth = Convert.ToInt32(objExamViewUtilities.TwipsToDev(arrowWidth,DevConvert));
					objPen = CreateGraphPen(0, penWidth, axisX.axisColor, DevConvert);
					drawXAxisRightArrowhead = true;
					drawXAxisLeftArrowhead = true;

					// Graph type 2 always gets a full-width x axis, inset at both ends by pen plus
					// arrow width so the line stops where the arrowheads begin; this type also
					// never draws a y axis.
					if (objGraph.graphType == 2)
					{
						startPt.X = Convert.ToInt32(objGraphRect.left + penWidth + arrowWidth);
						startPt.Y = yAxisInPixels;
						endPt.X = Convert.ToInt32(objGraphRect.right - penWidth - arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
					}
					else if (!Convert.ToBoolean(objGraph.flags & 1) && minXPixel == 0)
					{
						startPt.X = xAxisInPixels;
						startPt.Y = yAxisInPixels;
						endPt.X = Convert.ToInt32(objGraphRect.right - penWidth - arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						drawXAxisLeftArrowhead = false;
					}
					else if (xOriginOnGraph)
					{
						startPt.X = Convert.ToInt32(objGraphRect.left + penWidth + arrowWidth);
						startPt.Y = yAxisInPixels;
						endPt.X = Convert.ToInt32(objGraphRect.right - penWidth - arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
					}
					else if (offLeft)
					{
						startPt.X = Convert.ToInt32(objGraphRect.left + penWidth + arrowWidth);
						startPt.Y = yAxisInPixels;
						endPt.X = xAxisInPixels + tickHeight;
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						tmpPt = endPt;
						// With offBottom set, the break's first bend goes below the axis instead
						// of above.
						if (offBottom)
						{
							endPt.X = xAxisInPixels + tickHeight * 2;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
							tmpPt = endPt;
							endPt.X = xAxisInPixels + tickHeight * 4;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
						}
						else
						{
							endPt.X = xAxisInPixels + tickHeight * 2;
							endPt.Y = yAxisInPixels - tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
							tmpPt = endPt;
							endPt.X = xAxisInPixels + tickHeight * 4;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
						}
						tmpPt = endPt;
						endPt.X = xAxisInPixels + tickHeight * 5;
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
						tmpPt = endPt;
						endPt.X = Convert.ToInt32(objGraphRect.right - penWidth - arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
					}
					else
					{
						startPt.X = Convert.ToInt32(objGraphRect.right - penWidth - arrowWidth);
						startPt.Y = yAxisInPixels;
						endPt.X = xAxisInPixels - tickHeight;
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						tmpPt = endPt;
						if (offBottom)
						{
							endPt.X = xAxisInPixels - tickHeight * 2;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
							tmpPt = endPt;
							endPt.X = xAxisInPixels - tickHeight * 4;
							endPt.Y = yAxisInPixels - tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
						}
						else
						{
							endPt.X = xAxisInPixels - tickHeight * 2;
							endPt.Y = yAxisInPixels - tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
							tmpPt = endPt;
							endPt.X = xAxisInPixels - tickHeight * 4;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
						}
						tmpPt = endPt;
						endPt.X = xAxisInPixels - tickHeight * 5;
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
						tmpPt = endPt;
						endPt.X = Convert.ToInt32(objGraphRect.left + penWidth + arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
					}

					//Draw tick marks
					if (axisX.showTickMarks)
					{
						objBrush = new SolidBrush(objExamViewUtilities.ColorIndexToRGB(axisX.axisColor));
						objPen.Brush = objBrush;
                        int j = minXGridPixel;
						for (; j <= maxXGridPixel; j+=(int)xPixelsPerTick )
						{
							if (objGraph.graphType != 2 && j == xOriginInPixels)
								continue;

							Rectangle rectTick =  new Rectangle();
							// Each tick is a rectangle centred on j spanning tickHeight above and
							// below the axis, narrowed by the pen's own width. For example,
							// penWidth 3 and tickHeight 4 give x=j-1, y=axis-5, width 3-2=1 and
							// height 8+3-2=9. DrawRectangle then outlines it with the pen.
							if (penWidth > 1)
								rectTick = new Rectangle(j - penWidth/2, yAxisInPixels - penWidth/2 - tickHeight, penWidth - Convert.ToInt32(Math.Ceiling(penWidth/2.0)), tickHeight * 2 + penWidth - Convert.ToInt32(Math.Ceiling(penWidth/2.0)));
							else 
								rectTick = new Rectangle(j - penWidth/2, yAxisInPixels - penWidth/2 - tickHeight, penWidth, tickHeight * 2 + penWidth);
							objGraphics.DrawRectangle(objPen, rectTick);
						}
					}
					// The width is switched only after the ticks, so the ticks keep the axis pen
					// width and the arrowheads use the arrow width.
					objPen.Width = arrowWidth;

					// The arrowhead is two strokes meeting at a tip inset by arrowWidth, and each
					// stroke is drawn in both directions. With left=0, arrowSize 4 and arrowWidth
					// 2, the tip is at (2,y) and the wings at (6,y-4) and (6,y+4).
					if (drawXAxisLeftArrowhead)
					{
						startPt.X = Convert.ToInt32(objGraphRect.left + arrowSize + arrowWidth);
						startPt.Y = yAxisInPixels - arrowSize;
						endPt.X = Convert.ToInt32(objGraphRect.left + arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						tmpPt = endPt;
						endPt.X = Convert.ToInt32(objGraphRect.left + arrowSize + arrowWidth);
						endPt.Y = yAxisInPixels + arrowSize;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);

						startPt.X = Convert.ToInt32(objGraphRect.left + arrowSize + arrowWidth);
						startPt.Y = yAxisInPixels + arrowSize;
						endPt.X = Convert.ToInt32(objGraphRect.left + arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						tmpPt = endPt;
						endPt.X = Convert.ToInt32(objGraphRect.left + arrowSize + arrowWidth);
						endPt.Y = yAxisInPixels - arrowSize;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
					}
					// drawXAxisRightArrowhead is never cleared, so a drawn x axis always gets its
					// right arrowhead.
					if (drawXAxisRightArrowhead)
					{
						startPt.X = Convert.ToInt32(objGraphRect.right - arrowSize - arrowWidth);
						startPt.Y = yAxisInPixels - arrowSize;
						endPt.X = Convert.ToInt32(objGraphRect.right - arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						tmpPt = endPt;
						endPt.X = Convert.ToInt32(objGraphRect.right - arrowSize - arrowWidth);
						endPt.Y = yAxisInPixels + arrowSize;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);

						startPt.X = Convert.ToInt32(objGraphRect.right - arrowSize - arrowWidth);
						startPt.Y = yAxisInPixels + arrowSize;
						endPt.X = Convert.ToInt32(objGraphRect.right - arrowWidth);
						endPt.Y = yAxisInPixels;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen);
						tmpPt = endPt;
						endPt.X = Convert.ToInt32(objGraphRect.right - arrowSize - arrowWidth);
						endPt.Y = yAxisInPixels - arrowSize;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen);
					}
					objPen.Dispose();
				}


				// No y axis is drawn for type 2 graphs or when the y width is 0.
				if ((objGraph.graphType != 2) && (axisY.axisWidth != 0))
				{
					switch(axisY.axisWidth)
					{
						case 2:
							penWidth = GRAPH_THICK_PEN;
							arrowWidth = GRAPH_ARROW_PEN;
							arrowSize = tickHeight * 2;
							break;
						default:
							penWidth = 15;
							arrowWidth = 15;
							arrowSize = tickHeight;
							break;
					}
                   
					penWidth = Convert.ToInt32(objExamViewUtilities.TwipsToDev(penWidth,DevConvert));
					arrowWidth = Convert.ToInt32(objExamViewUtilities.TwipsToDev(arrowWidth,DevConvert));
					objPen2 = CreateGraphPen(0, penWidth, axisY.axisColor, DevConvert);
					drawYAxisTopArrowhead = true;
					drawYAxisBottomArrowhead = true;

					// With flag bit 0 clear and a minimum y of 0, the axis runs from the crossing
					// point up to the top, inset by penWidth only, and the bottom arrowhead is
					// turned off.
					if (!Convert.ToBoolean(objGraph.flags & 1) && minYPixel == 0)
					{
						startPt.X = xAxisInPixels;
						startPt.Y = yAxisInPixels;
						endPt.X = xAxisInPixels;
						endPt.Y = Convert.ToInt32(objGraphRect.top + penWidth);
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						drawYAxisBottomArrowhead = false;
					}
					else if (yOriginOnGraph)
					{
						startPt.X = xAxisInPixels;
						startPt.Y = Convert.ToInt32(objGraphRect.top + penWidth);
						endPt.X = xAxisInPixels;
						endPt.Y = Convert.ToInt32(objGraphRect.bottom - penWidth);
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
					}
					else if (offTop)
					{
						startPt.X = xAxisInPixels;
						startPt.Y = Convert.ToInt32(objGraphRect.top + penWidth);
						endPt.X = xAxisInPixels;
						endPt.Y = yAxisInPixels + tickHeight;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						tmpPt = endPt;
						if (offLeft)
						{
							endPt.X = xAxisInPixels - tickHeight * 2;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
							endPt.X = xAxisInPixels + tickHeight * 2;
							endPt.Y = yAxisInPixels + tickHeight * 4;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
						}
						else
						{
							endPt.X = xAxisInPixels + tickHeight * 2;
							endPt.Y = yAxisInPixels + tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
							endPt.X = xAxisInPixels - tickHeight * 2;
							endPt.Y = yAxisInPixels + tickHeight * 4;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
						}
						endPt.X = xAxisInPixels;
						endPt.Y = yAxisInPixels + tickHeight * 5;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
						tmpPt = endPt;
						endPt.X = xAxisInPixels;
						endPt.Y = Convert.ToInt32(objGraphRect.bottom - penWidth);
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
						tmpPt = endPt;
					}
					else
					{
						startPt.X = xAxisInPixels;
						startPt.Y = Convert.ToInt32(objGraphRect.bottom - penWidth);
						endPt.X = xAxisInPixels;
						endPt.Y = yAxisInPixels - tickHeight;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						tmpPt = endPt;
						if (offLeft)
						{
							endPt.X = xAxisInPixels - tickHeight * 2;
							endPt.Y = yAxisInPixels - tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
							endPt.X = xAxisInPixels + tickHeight * 2;
							endPt.Y = yAxisInPixels - tickHeight * 4;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
						}
						else
						{
							endPt.X = xAxisInPixels + tickHeight * 2;
							endPt.Y = yAxisInPixels - tickHeight * 2;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
							endPt.X = xAxisInPixels - tickHeight * 2;
							endPt.Y = yAxisInPixels - tickHeight * 4;
							objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
							tmpPt = endPt;
						}
						endPt.X = xAxisInPixels;
						endPt.Y = yAxisInPixels - tickHeight * 5;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
						tmpPt = endPt;
						endPt.X = xAxisInPixels;
						endPt.Y = Convert.ToInt32(objGraphRect.top + penWidth);
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
						tmpPt = endPt;
					}

					//Draw tick marks
					if (axisY.showTickMarks)
					{
						objBrush2 = new SolidBrush(objExamViewUtilities.ColorIndexToRGB(axisY.axisColor));
						objPen2.Brush = objBrush2;
                        int j = maxYGridPixel;
			         	for (; j <= minYGridPixel; j+=(int)yPixelsPerTick )
						{
							if (j == yOriginInPixels)
								continue;

							Rectangle rectTick = new Rectangle();
							if (penWidth > 1)
								rectTick = new Rectangle(xAxisInPixels - tickHeight - penWidth/2, j - penWidth/2, 2 * tickHeight + penWidth - Convert.ToInt32(Math.Ceiling(penWidth/2.0)), penWidth - Convert.ToInt32(Math.Ceiling(penWidth/2.0)));
							else
								rectTick = new Rectangle(xAxisInPixels - tickHeight - penWidth/2, j - penWidth/2, 2 * tickHeight + penWidth, penWidth);
							objGraphics.DrawRectangle(objPen2, rectTick);
						}
					}
					objPen2.Width = arrowWidth;

					// The top tip sits exactly at the rectangle's top with wings at (x±arrowSize,
					// top+arrowSize). Unlike the bottom arrowhead, it is not inset by arrowWidth.
					if (drawYAxisTopArrowhead)
					{
						startPt.X = xAxisInPixels - arrowSize;
						startPt.Y = Convert.ToInt32(objGraphRect.top + arrowSize);
						endPt.X = xAxisInPixels;
						endPt.Y = (int)objGraphRect.top;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						tmpPt = endPt;
						endPt.X = xAxisInPixels + arrowSize;
						endPt.Y = (int)objGraphRect.top + arrowSize;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);

						startPt.X = xAxisInPixels + arrowSize;
						startPt.Y = (int)objGraphRect.top + arrowSize;
						endPt.X = xAxisInPixels;
						endPt.Y = (int)objGraphRect.top;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						tmpPt = endPt;
						endPt.X = xAxisInPixels - arrowSize;
						endPt.Y = (int)objGraphRect.top + arrowSize;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
					}
					if (drawYAxisBottomArrowhead)
					{
						startPt.X = xAxisInPixels - arrowSize;
						startPt.Y = Convert.ToInt32(objGraphRect.bottom - arrowSize - arrowWidth);
						endPt.X = xAxisInPixels;
						endPt.Y = (int)objGraphRect.bottom - arrowWidth;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						tmpPt = endPt;						
						endPt.X = xAxisInPixels + arrowSize;
						endPt.Y = (int)objGraphRect.bottom - arrowSize - arrowWidth;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
						tmpPt = endPt;

						startPt.X = xAxisInPixels + arrowSize;
						startPt.Y = (int)objGraphRect.bottom - arrowSize - arrowWidth;
						endPt.X = xAxisInPixels;
						endPt.Y = (int)objGraphRect.bottom - arrowWidth;
						objExamViewUtilities.DrawLine(objGraphics, startPt, endPt, objPen2);
						tmpPt = endPt;
						endPt.X = xAxisInPixels - arrowSize;
						endPt.Y = (int)objGraphRect.bottom - arrowSize - arrowWidth;
						objExamViewUtilities.DrawLine(objGraphics, tmpPt, endPt, objPen2);
					}
					objPen2.Dispose();
				}//do y axis


				//Label the tick marks on the x axis
				if (axisX.labelTickMarks)
				{
					int ctr = 0;
					double nextUnit = 0;
                    int j = xOriginInPixels;
					for (; j <= maxXGridPixel; j+=(int)xPixelsPerTick)
					{
					    double newNextUnit, nextUnitconverted;
                        // Type 2 compares whole units. For example, nextUnit 0.5 against
                        // minXGridUnit 1.3 passes as 1 ≥ 1, where the raw values would fail.
                        if (objGraph.graphType == 2)
						{
							newNextUnit = Convert.ToDouble(Math.Ceiling(nextUnit));
							nextUnitconverted = Convert.ToDouble(Math.Floor(minXGridUnit));
						}
						else
						{
							newNextUnit = nextUnit;
							nextUnitconverted = minXGridUnit;
						}

						if (j >= minXGridPixel && newNextUnit >= nextUnitconverted)
						{
							if (objGraph.graphType == 2 || j != xOriginInPixels)
							{
								if (ctr % axisX.ticksPerLabel == 0)
								{
									strTickNum = String.Empty;
									strTickNum = objWPEQParse.FormatGraphString(strTickNum, nextUnit, axisX.unitsPerTick);

                                    ExamViewUtilities.FontDetails lf;
                                    lf =  new ExamViewUtilities.FontDetails();
									globalFontInfo gif = objGraph.axis[0].fontInfo;
									// TextFace 4 is turned into 0 before the font is built for
									// tick labels; the axis-title paths below do not do this.
									if (gif.TextFace == 4)
										gif.TextFace = 0;
                                    objExamViewUtilities.FontInfoToFontDetails(gif, DevConvert, ref lf);
                                    Font objFont = new Font(lf.fontName, gif.PointSize, lf.fontStyle, GraphicsUnit.Point, lf.CharSet);
                                    SizeF tickLabelStringSize = objGraphics.MeasureString(strTickNum, objFont);
                                    int tickLabelStringWidth = (int)Math.Ceiling((double)tickLabelStringSize.Width);
                                    // The label is centred under its tick, two tick heights below
                                    // the axis, and drawn only if its right half ends left of the
                                    // right margin. Its colour comes from theXAxis rather than
                                    // axis[0].
                                    if (j + (tickLabelStringWidth/2) < (objGraphRect.right - rightMargin))
                                    {
                                        tmpPt = new Point(j - tickLabelStringWidth/2, yAxisInPixels + tickHeight*2);
                                        objGraphics.DrawString(strTickNum, objFont, 
                                            new SolidBrush(
                                            CreateBGRColor((int)theXAxis.fontInfo.TextColor)), tmpPt);
                                    }

									objFont.Dispose();
								}
							}
						}

						nextUnit = nextUnit + xUnitsPerTick;
						ctr++;
					}

					// The second pass walks left from the origin with negative units, and runs
					// only when offRight is set or the graph is not type 1.
					ctr = 0;
					nextUnit = 0;
					if (offRight || objGraph.graphType != 1)
					{
                        j = xOriginInPixels;
						for (; j >= minXGridPixel; j-=(int)xPixelsPerTick)
						{
							if (j <= maxXGridPixel && nextUnit <= maxXGridUnit)
							{
								if (objGraph.graphType == 2 || j != xOriginInPixels)
								{
									if (ctr % axisX.ticksPerLabel == 0)
									{

										strTickNum = String.Empty;
										strTickNum = objWPEQParse.FormatGraphString(strTickNum, nextUnit, axisX.unitsPerTick);

                                        ExamViewUtilities.FontDetails lf;
                                        lf = default(ExamViewUtilities.FontDetails);
										globalFontInfo gif = objGraph.axis[0].fontInfo;
										if (gif.TextFace == 4)
											gif.TextFace = 0;
                                        objExamViewUtilities.FontInfoToFontDetails(gif, DevConvert, ref lf);
                                        Font objFont = new Font(lf.fontName, gif.PointSize, lf.fontStyle, GraphicsUnit.Point, lf.CharSet);
                                        SizeF newSize = objGraphics.MeasureString(strTickNum, objFont);
                                        int tickLabelStringWidth = (int)Math.Ceiling((double)newSize.Width);
                                        if (j + (tickLabelStringWidth/2) < (objGraphRect.right - rightMargin))
                                        {
                                            tmpPt = new Point(j - tickLabelStringWidth/2, yAxisInPixels + tickHeight*2);
                                            // On type 2 the "0" label was already drawn by the
                                            // rightward pass. The counters are stepped here
                                            // because continue bypasses the updates at the loop's
                                            // end.
                                            if (objGraph.graphType == 2 && (string.Compare(strTickNum, "0") == 0))  //skip plotting 0, drawn earlier
                                            {
                                                nextUnit = nextUnit - xUnitsPerTick;
                                                ctr--;
                                                continue;
                                            }
											objGraphics.DrawString(strTickNum, objFont, 
                                                new SolidBrush(CreateBGRColor((int)theXAxis.fontInfo.TextColor)), tmpPt);
                                        }

										objFont.Dispose();
									}
								}
							}
							nextUnit = nextUnit - xUnitsPerTick;
							ctr--;
						}
					}

				}

				//Draw x axis label
				if (Convert.ToBoolean(axisX.label.Length > 0))
				{
					int labelx, labely;

					labelx = (int)objGraphRect.right - 10;
					labely = yAxisInPixels + tickHeight * 2;

                    ExamViewUtilities.FontDetails lf;
                    lf = new ExamViewUtilities.FontDetails();
					globalFontInfo gif = objGraph.axis[0].fontInfo;
                    objExamViewUtilities.FontInfoToFontDetails(gif, DevConvert, ref lf);
                    Font objFont = new Font(lf.fontName, gif.PointSize, lf.fontStyle, GraphicsUnit.Point, lf.CharSet);
                    Point tickLabelLocation = new Point(labelx, labely);
                    StringFormat newStringFormat = new StringFormat();
                    newStringFormat.Alignment = StringAlignment.Far;

					objGraphics.DrawString(axisX.label, objFont, new SolidBrush(CreateBGRColor((int)gif.TextColor)), tickLabelLocation, newStringFormat);
                        
					objFont.Dispose();
				}


				//Label the tick marks on the y axis
				if (objGraph.graphType == 0)
				{
					if (axisY.labelTickMarks)
					{
						int ctr = 0;
						double nextUnit = 0;
					
						// The first pass walks up the screen from the origin with positive units.
						// The j != yAxisInPixels test leaves out the row where the x axis lies.
						var j = yOriginInPixels;
						for (; j >= maxYGridPixel; j-=(int)yPixelsPerTick)
						{
							if ((j <= minYGridPixel && nextUnit >= minYGridUnit) && (j != yAxisInPixels) && 
								(ctr % axisY.ticksPerLabel == 0))
							{
								strTickNum = String.Empty;
								strTickNum = objWPEQParse.FormatGraphString(strTickNum, nextUnit, axisY.unitsPerTick);

                                ExamViewUtilities.FontDetails lf;
                                lf = new ExamViewUtilities.FontDetails();
								globalFontInfo gif = objGraph.axis[1].fontInfo;
								if (gif.TextFace == 4)
									gif.TextFace = 0;
                                objExamViewUtilities.FontInfoToFontDetails(gif, DevConvert, ref lf);
                                Font objFont = new Font(lf.fontName, gif.PointSize, lf.fontStyle, GraphicsUnit.Point, lf.CharSet);
                                SizeF tickLabelStringSize = objGraphics.MeasureString(strTickNum, objFont);
                                // The label is placed left of the tick and vertically centred on
                                // it. For example, a width of 13.2 rounds up to 14, so with
                                // tickHeight 4 its left edge is at xAxisInPixels-18.
                                Point tickLabelLocation = new Point(xAxisInPixels - (tickHeight + (int)Math.Ceiling((double)tickLabelStringSize.Width)), j - (int)Math.Ceiling((double)tickLabelStringSize.Height/2));

								objGraphics.DrawString(strTickNum, objFont, 
                                    new SolidBrush(CreateBGRColor((int)theYAxis.fontInfo.TextColor)), tickLabelLocation);

								objFont.Dispose();
							}

							nextUnit = nextUnit + yUnitsPerTick;
							ctr++;
						}

					
						// The second pass walks down the screen from the origin with negative
						// units, under the mirrored bounds test.
						ctr = 0;
						nextUnit = 0;
						penWidth = (int)objExamViewUtilities.TwipsToDev(15,DevConvert);
						j = yOriginInPixels;
						for (; j <= minYGridPixel; j+=(int)yPixelsPerTick)
						{
							if ((j >= maxYGridPixel && nextUnit <= maxYGridUnit) && (j != yAxisInPixels) && 
								(ctr % axisY.ticksPerLabel == 0))
							{

								strTickNum = String.Empty;
								strTickNum = objWPEQParse.FormatGraphString(strTickNum, nextUnit, axisY.unitsPerTick);

                                ExamViewUtilities.FontDetails lf;
                                lf = default(ExamViewUtilities.FontDetails);
								globalFontInfo gif = objGraph.axis[1].fontInfo;
								if (gif.TextFace == 4)
									gif.TextFace = 0;
                                objExamViewUtilities.FontInfoToFontDetails(gif, DevConvert, ref lf);
                                Font objFont = new Font(lf.fontName, gif.PointSize, lf.fontStyle, GraphicsUnit.Point, lf.CharSet);
                                SizeF newSize = objGraphics.MeasureString(strTickNum, objFont);
                                Point newPoint = new Point(xAxisInPixels - (tickHeight + (int)Math.Ceiling((double)newSize.Width)), j - (int)Math.Ceiling((double)(newSize.Height/2)));
								objGraphics.DrawString(strTickNum, objFont, 
                                    new SolidBrush(CreateBGRColor((int)theYAxis.fontInfo.TextColor)), newPoint);

								objFont.Dispose();
							}

							nextUnit = nextUnit - yUnitsPerTick;
							ctr--;
						}
					}

					//Draw y axis label
					if (Convert.ToBoolean(axisY.label.Length > 0))
					{
						int labelx, labely;
						// arrowSize is whatever the last axis block set: the y block's value here
						// unless the y width was 0, in which case it is the x block's value or the
						// initial tickHeight.
						labelx = xAxisInPixels + arrowSize * 2;
						labely = (int)objGraphRect.top;


                        ExamViewUtilities.FontDetails lf;
                        lf = default(ExamViewUtilities.FontDetails);
						globalFontInfo gif = objGraph.axis[1].fontInfo;
                        objExamViewUtilities.FontInfoToFontDetails(gif, DevConvert, ref lf);
                        Font objFont = new Font(lf.fontName, gif.PointSize, lf.fontStyle, GraphicsUnit.Point, lf.CharSet);

                        Color c = objExamViewUtilities.ColorIndexToRGB(axisY.axisColor + 1);
                        Point newPoint = new Point(labelx, labely);
						objGraphics.DrawString(axisY.label, objFont, new SolidBrush(
                            CreateBGRColor((int)gif.TextColor)), newPoint);

						objFont.Dispose();
					}
				}//draw axis label for normal graph


				// Reached only when nothing threw; on an exception the helper is not disposed
				// here.
				objExamViewUtilities.Dispose();

			}
			catch (Exception ex)
			{
				// Anything already drawn before the failure stays on the surface; the rest of the
				// axes and labels are skipped.
				log.Error("Error drawing graph axes", ex);
			}
		}


		/// <summary>
		/// Draw graph ellipse
		/// </summary>
		/// <param name="objGraphEq"> the graph equation</param>
		/// <param name="drawRegion"> whether to gather region or not</param>
		private void DrawGraphEllipse(WPGraphEquationRecordW objGraphEq, bool drawRegion)
		{
			try
			{
				Pen objPen;
				double a, b, h, k;
				int aPixel, bPixel, hPixel, kPixel;
				int penWidth;
				int pattern;
			    ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();

				// The semi-axes a and b and the centre h and k are evaluated in graph units, then
				// converted to pixels below.
				a = GetGraphValue(objGraphEq.info.ellipse.a);
				b = GetGraphValue(objGraphEq.info.ellipse.b);
				h = GetGraphValue(objGraphEq.info.ellipse.h);
				k = GetGraphValue(objGraphEq.info.ellipse.k);
                       
				// Converting with offset 0 yields lengths, and Abs keeps them non-negative
				// whatever sign the conversion produces.
				aPixel = Math.Abs(UNITSTOXPIXELS(a, 0));
				bPixel = Math.Abs(UNITSTOYPIXELS(b, 0));
				// Type 1 uses the converted centre; any other type centres the ellipse on the
				// origin pixel.
				if (objGraphEq.info.ellipse.type == 1)
				{
					hPixel = UNITSTOXPIXELS(h, xOriginInPixels);
					kPixel = UNITSTOYPIXELS(k, yOriginInPixels);
				}
				else
				{
					hPixel = xOriginInPixels;
					kPixel = yOriginInPixels;
				}
				penWidth = (int)objExamViewUtilities.TwipsToDev(15, DevConvert);

				pattern = objGraphEq.pattern;
				// The outline pattern is forced to 1 when the pattern is 0 with relation 1, or
				// whenever the relation is 3.
				if ((objGraphEq.pattern == 0 && objGraphEq.relation == 1) || objGraphEq.relation == 3)
					pattern = 1;


				// This is the bounding box of the ellipse. For example, h=100 and a=30 give X=70
				// and Width=60, and the same holds vertically with k and b.
				Rectangle rect =  new Rectangle();
				rect.X = hPixel - aPixel;
				rect.Y = kPixel - bPixel;
				rect.Width = hPixel + aPixel - rect.X;
				rect.Height = kPixel + bPixel - rect.Y;

                // Shade 6 fills with the solid brush; any other shade uses a hatch in the
                // equation's colour over a transparent background.
                System.Drawing.Drawing2D.HatchBrush p = new System.Drawing.Drawing2D.HatchBrush(GetHatchStyle(objGraphEq.shade), objExamViewUtilities.ColorIndexToRGB(objGraphEq.color), Color.Transparent);
                SolidBrush s = new SolidBrush(objExamViewUtilities.ColorIndexToRGB(objGraphEq.color));
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
    			// A region is filled only when drawRegion is set and the relation is nonzero;
    			// relation 0 gets just the outline.
    			if (drawRegion && objGraphEq.relation != 0)
                {
                    path.AddEllipse(rect);
                    Region objRegion = new Region(path);
                    Region objRect = new Region(new Rectangle
                    {
                        X = (int) objGraphRect.left, Y = (int) objGraphRect.top, Width = (int) objGraphRect.right,
                        Height = (int) objGraphRect.bottom
                    });
                    // Relations 3 and 4 shade outside the ellipse by clipping to the graph
                    // rectangle minus the ellipse and filling that clip. Other relations shade the
                    // inside. Either way the clip is left narrowed afterwards, so the outline and
                    // later drawing on objGraphics are clipped too.
                    if (objGraphEq.relation == 3 || objGraphEq.relation == 4)
                    {
                        objGraphics.Clip = objRect;
                        objGraphics.ExcludeClip(objRegion);
                        objGraphics.FillRegion(((objGraphEq.shade != 6 ) ? p : s), objGraphics.Clip);
                        objGraphics.Clip = objRect;
                    }
                    else
                    {
                        objGraphics.IntersectClip(objRect);
                        objGraphics.FillEllipse(((objGraphEq.shade != 6) ? p : s), rect);
                    }
                    path.Dispose();
                }
			    // The outline is drawn after any fill so it sits on top of the shading.
			    objPen = CreateGraphPen(pattern, penWidth, objGraphEq.color, DevConvert);
      
		    	objGraphics.DrawEllipse(objPen, rect);
				objPen.Dispose();

			}
			catch (Exception ex)
			{
				// Unlike the other two methods this one rethrows; when called from
				// DrawGraphEquations, the exception lands in that loop's catch and stops the
				// remaining records.
				throw ex;
			}
		}
	}


}
