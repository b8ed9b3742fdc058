/*
 * Draws graph elements onto objGraphics: number-line vectors with tick, arrowhead and label;
 * extruded pie charts with exploded slices, gaps and a legend; and parametric curves sampled over
 * t. Parametric samples flow from DrawGraphParametric into GraphPolyBezier, which splits them into
 * continuous runs, and then into DrawPolyBezier, which uses WasBezierLine to choose between a
 * straight line and Bezier segments. The pie code first fills the shared piePoint table with one
 * ellipse point per degree and then indexes it by slice angles, which FixAspect adjusts when the
 * ellipse is not a circle. Coordinates go from graph units to pixels through UNITSTOXPIXELS and
 * UNITSTOYPIXELS, and the expression parser is driven through objWPEQParse, GetGraphValue and
 * GetNextGraphValue.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace garviNo.ExamViewContent
{
    public partial class WPGraph
    {
        /// <summary>
        /// Draws one vector equation as a horizontal arrow on its own row above the number line.
        /// The row comes from the number of earlier number-line equations. The shaft runs between
        /// the start and end values, a vertical tick marks the start, an arrowhead marks the end,
        /// and an optional label is centred above the shaft.
        /// </summary>
        private void DrawGraphVector(ExamViewGraph objGraph, int nGraphIndex, bool drawRegion)
        {
            try
            {
                WPGraphEquationRecordW objGraphEQ = new WPGraphEquationRecordW();   // a snippet from the native wpgraph document
                WPGraphEqPointRecordW objPoint = new WPGraphEqPointRecordW();        // a snippet from the native wpgraph document
                Pen objPen;
                string labelString;
                int[] nPointX = new int[2];
                int[] nPointY = new int[2];
                int nPenWidth;
                int nPenStyle, nLineHeight, nVectorLine;

                ExamViewUtilities objUtils = new ExamViewUtilities();

                // Counts the qualifying number-line equations that come before this one, so that
                // each vector gets a separate row instead of overlapping.
                nVectorLine = GetNumberLineStackCount(objGraph, nGraphIndex);
                objGraphEQ = objGraph.wpEq[nGraphIndex];
                objPoint.pointStyle = 0;

                // The row height is 5 tick heights for the first row plus 6 more for each stacked
                // row, converted to graph units. For example, with tickHeight 4 and nVectorLine 2
                // this gives 4·17 = 68 pixels times yUnitsPerPixel. The value is stored as text
                // because the point record holds its coordinates as strings.
                objPoint.y = Convert.ToString(Math.Round((tickHeight * (5 + nVectorLine * 6) * yUnitsPerPixel), 8));
                objPoint.x = objGraphEQ.info.vector.startValue;

                // DrawGraphPoint writes the device pixel position of the point into the ref
                // arguments. The same record is then reused for the end point, with only x
                // changed.
                DrawGraphPoint(objPoint, objGraphEQ.color, ref nPointX[0], ref nPointY[0], true, false);

                objPoint.x = objGraphEQ.info.vector.endValue;
                DrawGraphPoint(objPoint, objGraphEQ.color, ref nPointX[1], ref nPointY[1], true, false);

                // Sets a fixed pen width of 15 twips, converted to device units with DevConvert.
                nPenWidth = (int)objUtils.TwipsToDev(15, DevConvert);
                nPenStyle = objGraphEQ.pattern;
                objPen = CreateGraphPen(nPenStyle, nPenWidth, objGraphEQ.color, DevConvert, false);

                // When the start and end land on the same pixel column, no shaft, tick, arrowhead
                // or label is drawn.
                if (nPointX[0] != nPointX[1])
                {
                    objUtils.DrawLine(objGraphics, new Point(nPointX[0], nPointY[0]), new Point(nPointX[1], nPointY[1]), objPen);
                    // These two lines form the start tick, which reaches tickHeight+1 pixels above
                    // and below the shaft.
                    objUtils.DrawLine(objGraphics, new Point(nPointX[0], nPointY[0]), new Point(nPointX[0], nPointY[0] - tickHeight - 1), objPen);
                    objUtils.DrawLine(objGraphics, new Point(nPointX[0], nPointY[0]), new Point(nPointX[0], nPointY[0] + tickHeight + 1), objPen);

                    // The end lies left of the start, so the arrowhead opens to the right: two
                    // strokes meet at the end point from tickHeight pixels to the right, above and
                    // below.
                    if (nPointX[0] > nPointX[1])
                    {
                        objUtils.DrawLine(objGraphics, new Point(nPointX[1] + tickHeight, nPointY[1] - tickHeight), new Point(nPointX[1], nPointY[1]), objPen);
                        objUtils.DrawLine(objGraphics, new Point(nPointX[1] + tickHeight, nPointY[1] + tickHeight), new Point(nPointX[1], nPointY[1]), objPen);
                    }
                    // The end lies right of the start, so the head points right. Its tip is
                    // shifted by nPenWidth/2 − 1 so that it lines up with the end of a thick
                    // shaft. For example, with penWidth 4 the shift is 1 pixel, and with penWidth
                    // 2 it is 0.
                    if (nPointX[0] < nPointX[1])
                    {
                        objUtils.DrawLine(objGraphics, new Point((nPointX[1] - tickHeight) + nPenWidth / 2 - 1, nPointY[1] - tickHeight), new Point(nPointX[1] + nPenWidth / 2 - 1, nPointY[1]), objPen);
                        objUtils.DrawLine(objGraphics, new Point((nPointX[1] - tickHeight) + nPenWidth / 2 - 1, nPointY[1] + tickHeight), new Point(nPointX[1] + nPenWidth / 2 - 1, nPointY[1]), objPen);
                    }

                    labelString = GetGraphString(objGraphEQ.info.vector.labelText);
                    if (!string.IsNullOrEmpty(labelString))
                    {
                        ExamViewUtilities.FontDetails objfd = default(ExamViewUtilities.FontDetails);
                        globalFontInfo theFontInfo = objGraphEQ.info.vector.fontInfo;

                        objUtils.FontInfoToFontDetails(theFontInfo, DevConvert, ref objfd);
                        Font theFont = new Font(objfd.fontName, theFontInfo.PointSize, objfd.fontStyle, GraphicsUnit.Point, objfd.CharSet);
                        int textColor = Convert.ToInt32(objGraphEQ.info.vector.fontInfo.TextColor);
                        Color theColor = CreateBGRColor(textColor);
                        // The anchor sits at the horizontal midpoint of the shaft, half a tick
                        // above the end point's y.
                        Point theLocation = new Point((nPointX[0] + nPointX[1]) / 2, (nPointY[1] - tickHeight / 2));
                        StringFormat theFormat = new StringFormat();

                        theFormat.Alignment = StringAlignment.Center;
                        // With Far line alignment, the text's bottom edge rests on the anchor, so
                        // the label sits above the arrow.
                        theFormat.LineAlignment = StringAlignment.Far;
                        objGraphics.DrawString(labelString, theFont, new SolidBrush(theColor), theLocation, theFormat);
                    }
                }
                objPen.Dispose();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Draws a pie chart with an extruded side wall of height pieHeight. Slices come from
        /// objPie.slice until the first negative size or until 360 degrees are used. Each slice is
        /// drawn as an optional radial cut face, the visible outer wall between 90 and 270 degrees,
        /// and the top wedge. Slices are painted in an order that leaves the slice at the bottom of
        /// the ellipse on top. A legend of coloured squares with text goes to the right when any
        /// slice has a label.
        /// </summary>
        private void DrawGraphPieChart(WPGraphEquationRecordW objGraphEQ)
        {
            try
            {
                WPGraphEqPieChartRecordW objPie = default(WPGraphEqPieChartRecordW);
                WPGraphEqPieSliceRecordW objSlice = default(WPGraphEqPieSliceRecordW);
                int nStartAngle;
                int nSliceHeight;
                int nGap;
                int nMaxExplodeY;
                int nWidth, nHeight;
                int nHeightPixels;
                int nWidthPixels;
                int nWidthRadius;
                int nHeightRadius;
                double xRadius;
                double yRadius;
                float y;
                int nMaxLabelLength;
                int nLabelCount;
                int nLabelStart;
                int nLabelLength;
                int nLabelSpace;
                int xcLabelStart;
                int ycLabelStart;
                int nLineHeight;
                int nDrawStep;
                int nDrawCount;
                Point ptCenter = default(Point);
                // Scratch buffer for polygon vertices. It must hold the largest polygon built
                // here; the outer wall from 90 to 270 degrees, for example, needs 181 + 181 + 1 =
                // 363 points.
                Point[] lpPoints = new Point[370];
                RECT rcPosition = new RECT();
                Pen objPen = null;
                double dTemp;
                Color colColor;
                int PieIndex;
                // Holds the start and end angles, in degrees, of each loaded slice. The pie
                // handles twelve slices at most.
                int[] nStartDegree = new int[12];//max pie slices
                int[] nEndDegree = new int[12];
                string labelString;

                ExamViewUtilities objUtils = new ExamViewUtilities();

                int nLoadCount = 0;

                objPie = objGraphEQ.info.piechart;
                nMaxExplodeY = 0;
                nLabelLength = nLabelStart = nLabelCount = nMaxLabelLength = 0;

                float tempPercent = 0;

                // Reads slices in order and builds cumulative start and end angles. The loop stops
                // at the first negative slice size or once the total reaches 360. A zero-size
                // slice is still loaded.
                for (lpPoints[0].Y = 0, PieIndex = 0; PieIndex < 12; PieIndex++)
                {
                    objSlice = objPie.slice[PieIndex];
                    y = (float)GetGraphValue(objSlice.degree);
                    //If GetGraphValue is less than 0 then there is no need to continue as nothing can be graphed
                    if (y >= 0 && tempPercent < 360)
                    {
                        // Clamps each slice so that the total never exceeds 360. For sizes 200 and
                        // 200, the second slice becomes 160 and spans 200 to 360, and the next
                        // slice stops the loop.
                        y = Math.Min(y, 360 - tempPercent);
                        nStartDegree[nLoadCount] = (int)tempPercent;
                        tempPercent = tempPercent + y;
                        nEndDegree[nLoadCount] = (int)tempPercent;

                        // Tracks the largest explode distance in pixels, so that the radii can
                        // later be shrunk enough for every exploded slice to stay inside the
                        // bounding rectangle.
                        dTemp = GetGraphValue(objSlice.explodeDistance);
                        nWidthPixels = Math.Abs(UNITSTOYPIXELS(dTemp, 0));

                        if (nWidthPixels > nMaxExplodeY)
                        {
                            nMaxExplodeY = nWidthPixels;
                        }

                        labelString = GetGraphString(objSlice.label);

                        if (!string.IsNullOrEmpty(labelString))
                        {
                            // Remembers the last slice that has a label; the legend uses it only
                            // to measure the text height.
                            nLabelStart = nLoadCount;
                            nLabelCount++;
                        }

                        nLoadCount++;
                    }
                    else
                    {
                        break;
                    }
                }

                // No usable slices, so nothing is drawn.
                if (nLoadCount == 0)
                {
                    return;
                }
                dTemp = GetGraphValue(objPie.xOffset);
                rcPosition.left = UNITSTOXPIXELS(dTemp, xOriginInPixels);
                dTemp = GetGraphValue(objPie.yOffset);
                rcPosition.top = UNITSTOYPIXELS(dTemp, yOriginInPixels);
                dTemp = GetGraphValue(objPie.width);
                // Math.Abs makes a negative width or height still extend right or down from the
                // offset corner.
                rcPosition.right = rcPosition.left + Math.Abs(UNITSTOXPIXELS(dTemp, 0));
                dTemp = GetGraphValue(objPie.height);
                rcPosition.bottom = rcPosition.top + Math.Abs(UNITSTOYPIXELS(dTemp, 0));

                nHeightPixels = Convert.ToInt32(rcPosition.bottom - rcPosition.top);
                nWidthPixels = Convert.ToInt32(rcPosition.right - rcPosition.left);

                nStartAngle = (int)GetGraphValue(objPie.startAngle);
                dTemp = GetGraphValue(objPie.pieHeight);
                nSliceHeight = Math.Abs(UNITSTOYPIXELS(dTemp, 0));
                nGap = (int)GetGraphValue(objPie.gap);

                ptCenter.X = Convert.ToInt32((rcPosition.right + rcPosition.left) / 2);
                // Raises the centre by half the extrusion height, so that the top ellipse plus its
                // side wall fit within the rectangle.
                ptCenter.Y = Convert.ToInt32((rcPosition.top + rcPosition.bottom - nSliceHeight) / 2);

                // Sets the ellipse radii after room is reserved for the extrusion and for
                // exploding. For example, a 200×120 rectangle with slice height 20 and maximum
                // explode 10 gives nWidth 90 and nHeight 40.
                nWidth = nWidthPixels / 2 - nMaxExplodeY;
                nHeight = (nHeightPixels - nSliceHeight) / 2 - nMaxExplodeY;

                // Nothing is drawn when exploding or extrusion leaves no room for the ellipse.
                if (nWidth <= 0 || nHeight <= 0)
                {
                    return;
                }

                // The cotangent table must be filled before the loop below reads
                // cotangent[PieIndex].
                InitCoTangentValues();

                // Calculate the slope for each point on the ellipse
                for (PieIndex = 0; PieIndex <= 360; PieIndex++)
                {
                    switch (PieIndex)
                    {
                        case 0:
                        case 180:
                        case 360:
                            xRadius = 0;
                            yRadius = nHeight - 1; // -1 for graphics centering problems
                            break;
                        default:
                            // Substituting y = x·cotθ into x²/a² + y²/b² = 1 gives x = 1/√(1/a² +
                            // cot²θ/b²). The matching y magnitude then comes from the ellipse
                            // equation.
                            xRadius = Math.Sqrt(1 / ((1 / (nWidth * (double)nWidth))
                                                     + (Math.Pow(cotangent[PieIndex], 2) / (nHeight * (double)nHeight))));
                            yRadius = Math.Sqrt((nHeight * (double)nHeight) * (1 - (Math.Pow(xRadius, 2) / (nWidth * (double)nWidth))));
                            break;
                    }

                    // Sets the signs: angles below 180 lie on the left half (negative x), and
                    // angles below 90 or above 270 lie on the upper half (negative screen y).
                    if (PieIndex < 180)
                    {
                        xRadius = -xRadius;
                    }

                    if (PieIndex < 90 || PieIndex > 270)
                    {
                        yRadius = -yRadius;
                    }

                    piePoint[PieIndex].X = (int)(ptCenter.X + xRadius);
                    piePoint[PieIndex].Y = (int)(ptCenter.Y + yRadius);
                }

                // Rotates the pie back by the start angle only when that angle falls inside the
                // first slice. The first slice then starts at a negative angle and straddles
                // degree 0. nDrawStep 0 causes that slice to be painted twice: first with its cut
                // face at its start edge, then with its cut face at its end edge.
                if (nStartAngle > 0 && nStartAngle < nEndDegree[0])
                {
                    for (PieIndex = 0; PieIndex < nLoadCount; PieIndex++)
                    {
                        objSlice = objPie.slice[PieIndex];
                        nStartDegree[PieIndex] -= nStartAngle;
                        nEndDegree[PieIndex] -= nStartAngle;
                    }
                    nDrawStep = 0;
                }
                else
                {
                    nDrawStep = 1;
                }

                // On a non-circular ellipse, FixAspect turns each angle into the ray angle of the
                // same point on a circle squashed to the ellipse, so the arcs keep the circle's
                // proportions. When a boundary wraps past zero and ends up after its end, 360 is
                // subtracted so that start < end still holds.
                if (nWidth != nHeight)
                {
                    for (PieIndex = 0; PieIndex < nLoadCount; PieIndex++)
                    {
                        nStartDegree[PieIndex] = FixAspect(nStartDegree[PieIndex], nWidth, nHeight);
                        nEndDegree[PieIndex] = FixAspect(nEndDegree[PieIndex], nWidth, nHeight);

                        if (nStartDegree[PieIndex] > nEndDegree[PieIndex])
                        {
                            nStartDegree[PieIndex] -= 360;
                        }
                    }
                }

                // The gap trims nGap degrees from the end of each slice, but every slice keeps at
                // least 1 degree.
                if (nGap > 0)
                {
                    for (PieIndex = 0; PieIndex < nLoadCount; PieIndex++)
                    {
                        nEndDegree[PieIndex] -= nGap;
                        if (nEndDegree[PieIndex] - nStartDegree[PieIndex] < 1)
                        {
                            nEndDegree[PieIndex] = nStartDegree[PieIndex] + 1;
                        }
                    }
                }

                // Painter's order: slices are drawn forward from the first until one ends past
                // 180. From then on, drawing runs backward from the last slice, so the slice
                // covering the bottom of the ellipse is drawn last. nDrawCount ends the loop after
                // nLoadCount slices.
                nDrawCount = 0;
                PieIndex = 0;
                do
                {
                    objSlice = objPie.slice[PieIndex];

                    // Switches to reverse order; this iteration draws nothing, and the next one
                    // starts at the last slice.
                    if (nDrawStep == 1 && nEndDegree[PieIndex] > 180)
                    {
                        PieIndex = nLoadCount - 1;
                        nDrawStep = -1;
                    }
                    else
                    {
                        int xStart, yStart;
                        int dTheta;
                        int nExplodePixels;
                        int xc, yc, yOffset, xOffset;
                        double Theta;
                        int nDevSliceHeight;
                        int nColor;
                        const int nShadeOffset = 3;
                        int jj, ii;

                        // Forward drawing places the radial cut face at the slice's end edge, and
                        // backward or step-0 drawing places it at the start edge, which is wrapped
                        // into 0..359 for piePoint.
                        if (nDrawStep == 1)
                        {
                            xStart = piePoint[nEndDegree[PieIndex]].X;
                            yStart = piePoint[nEndDegree[PieIndex]].Y;
                        }
                        else
                        {
                            dTheta = (nStartDegree[PieIndex] + 360) % 360;
                            xStart = piePoint[dTheta].X;
                            yStart = piePoint[dTheta].Y;
                        }
                        xc = ptCenter.X;
                        yc = ptCenter.Y;
                        yOffset = 0; xOffset = 0;
                        dTemp = GetGraphValue(objSlice.explodeDistance);
                        nExplodePixels = Math.Abs(UNITSTOYPIXELS(dTemp, 0));

                        // Explode direction 0 moves the slice outward along its bisector, 1 moves
                        // it up, and 2 moves it down. Any other value leaves it in place.
                        if (nExplodePixels > 0)
                        {
                            switch (objPie.direction)
                            {
                                case 0:
                                    // The offset is (−r·sinθ, −r·cosθ) in the same angle
                                    // convention as piePoint. For example, a bisector of 90 with r
                                    // = 10 moves the slice 10 pixels left, and a bisector of 0
                                    // moves it 10 pixels up. Adding 360 leaves the sine and cosine
                                    // unchanged.
                                    dTheta = (nStartDegree[PieIndex] + nEndDegree[PieIndex]) / 2;
                                    if (dTheta > 0)
                                    {
                                        dTheta += 360;
                                    }
                                    Theta = dTheta * 3.1415927 / 180;
                                    xOffset = -(int)(nExplodePixels * Math.Sin(Theta));
                                    yOffset = -(int)(nExplodePixels * Math.Cos(Theta));
                                    break;
                                case 1:
                                    yOffset = -nExplodePixels;
                                    break;
                                case 2:
                                    yOffset = nExplodePixels;
                                    break;
                            }
                        }

                        // nDevSliceHeight holds the outline pen width here (15 twips in device
                        // units), not a height. nLineHeight holds the line pattern.
                        nDevSliceHeight = (int)objUtils.TwipsToDev(15, DevConvert);
                        nLineHeight = objSlice.linePattern;
                        // Line pattern 5 is drawn as pattern 0 with twice the pen width.
                        if (nLineHeight == 5)
                        {
                            nLineHeight = 0;
                            nDevSliceHeight *= 2;
                        }

                        objPen = CreateGraphPen(nLineHeight, nDevSliceHeight, objSlice.lineColor, DevConvert, false);

                        // Side surfaces are drawn only when the pie has extrusion height. The cut
                        // face is a quadrilateral from the centre to the edge point and down by
                        // nSliceHeight.
                        if (nSliceHeight > 0)
                        {
                            // In the reverse pass, a slice that starts at or before 180 does not
                            // get a cut face at its start.
                            if (nDrawStep != -1 || nStartDegree[PieIndex] > 180)
                            {
                                int pieSliceFaceVertices = 5;

                                lpPoints[0].X = xc + xOffset;
                                lpPoints[0].Y = yc + yOffset;
                                lpPoints[1].X = xStart + xOffset;
                                lpPoints[1].Y = yStart + yOffset;
                                lpPoints[2].X = xStart + xOffset;
                                lpPoints[2].Y = yStart + nSliceHeight + yOffset;
                                lpPoints[3].X = xc + xOffset;
                                lpPoints[3].Y = yc + nSliceHeight + yOffset;
                                lpPoints[4].X = xc + xOffset;
                                lpPoints[4].Y = yc + yOffset;
                                colColor = CreateBGRColor((int)objSlice.faceColor);

                                Point[] points = new Point[pieSliceFaceVertices];
                                Array.Copy(lpPoints, points, pieSliceFaceVertices);
                                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                                gp.AddPolygon(points);
                                FillGraphRegion(new Region(gp), 6, colColor);
                                gp.Dispose();
                                objGraphics.DrawPolygon(objPen, points);
                            }

                            // The visible outer wall is the part of the slice between 90 and 270
                            // degrees, which is the lower half of the ellipse. Its polygon follows
                            // the top arc forward, the bottom arc backward, and closes at the
                            // first point. nLineHeight is reused as the arc's end angle.
                            dTheta = Math.Max(90, nStartDegree[PieIndex]);
                            nLineHeight = Math.Min(270, nEndDegree[PieIndex]);

                            if (nLineHeight > dTheta)
                            {
                                int ii2;
                                int jj2;

                                jj2 = 0;

                                for (ii2 = dTheta; ii2 <= nLineHeight; ii2++)
                                {
                                    lpPoints[jj2].X = piePoint[ii2].X + xOffset;
                                    lpPoints[jj2].Y = piePoint[ii2].Y + yOffset;
                                    jj2++;
                                }

                                for (ii2 = nLineHeight; ii2 >= dTheta; ii2--)
                                {
                                    lpPoints[jj2].X = piePoint[ii2].X + xOffset;
                                    lpPoints[jj2].Y = piePoint[ii2].Y + nSliceHeight + yOffset;
                                    jj2++;
                                }

                                lpPoints[jj2].X = piePoint[dTheta].X + xOffset;
                                lpPoints[jj2].Y = piePoint[dTheta].Y + yOffset;
                                jj2++;
                                colColor = CreateBGRColor((int)objSlice.faceColor);

                                Point[] points = new Point[jj2];
                                Array.Copy(lpPoints, points, jj2);
                                System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                                gp.AddPolygon(points);
                                FillGraphRegion(new Region(gp), 6, colColor);
                                gp.Dispose();

                                objGraphics.DrawPolygon(objPen, points);
                            }
                        }
                        // The top wedge polygon runs from the centre along the arc from the start
                        // angle to the end angle and back to the centre. It is filled with the
                        // slice's own shade.
                        dTheta = nStartDegree[PieIndex];
                        nLineHeight = nEndDegree[PieIndex];

                        jj = 0;
                        lpPoints[0].X = xc + xOffset;
                        lpPoints[0].Y = yc + yOffset;

                        for (ii = dTheta; ii <= nLineHeight; ii++)
                        {
                            // Adding 360 and taking the remainder maps negative angles, left by
                            // the start-angle shift, back into the 0..359 range of piePoint.
                            lpPoints[jj + 1].X = piePoint[(ii + 360) % 360].X + xOffset;
                            lpPoints[jj + 1].Y = piePoint[(ii + 360) % 360].Y + yOffset;
                            jj++;
                        }

                        lpPoints[jj + 1].X = xc + xOffset;
                        lpPoints[jj + 1].Y = yc + yOffset;
                        jj += 2;
                        Point[] points2 = new Point[jj];
                        Array.Copy(lpPoints, points2, jj);

                        colColor = CreateBGRColor((int)objSlice.faceColor);

                        System.Drawing.Drawing2D.GraphicsPath gp2 = new System.Drawing.Drawing2D.GraphicsPath();

                        gp2.AddPolygon(points2);
                        FillGraphRegion(new Region(gp2), objSlice.faceShade, colColor);
                        gp2.Dispose();
                        objGraphics.DrawPolygon(objPen, points2);

                        // After the step-0 pass, the same slice index is drawn again with step 1,
                        // without being counted. Otherwise the slice counts as drawn and the index
                        // moves in the current direction.
                        if (nDrawStep == 0)
                        {
                            nDrawStep = 1;
                        }
                        else
                        {
                            nDrawCount++;
                            PieIndex += nDrawStep;
                        }
                    }
                } while (nDrawCount < nLoadCount);

                // The legend is placed to the right of the pie. Each labelled slice gets a square
                // swatch one text line high in its face colour and shade, followed by its text.
                if (nLabelCount > 0)
                {
                    ExamViewUtilities.FontDetails objfd = default(ExamViewUtilities.FontDetails);
                    globalFontInfo theFontInfo = objPie.fontInfo;
                    objUtils.FontInfoToFontDetails(theFontInfo, DevConvert, ref objfd);
                    Font theFont = new Font(objfd.fontName, theFontInfo.PointSize, objfd.fontStyle, GraphicsUnit.Point, objfd.CharSet);

                    labelString = GetGraphString(objPie.slice[nLabelStart].label);

                    // The line height is measured from the last labelled slice's text and is used
                    // for every row.
                    nHeightPixels = (int)Math.Ceiling(objGraphics.MeasureString(labelString, theFont).Height);

                    // The total legend height is n rows plus half-row gaps between them. For
                    // example, 3 labels with h = 20 give 60 + 20 = 80, so the legend starts 40
                    // pixels above the centre.
                    nLabelSpace = nLabelCount * nHeightPixels + (nLabelCount - 1) * nHeightPixels / 2;
                    ycLabelStart = ptCenter.Y - nLabelSpace / 2;
                    // The left edge sits three quarters of the rectangle width right of the
                    // centre, which is a quarter width beyond the rectangle's right edge.
                    xcLabelStart = ptCenter.X + 3 * nWidthPixels / 4;

                    nLineHeight = (int)objUtils.TwipsToDev(15, DevConvert);

                    for (PieIndex = 0; PieIndex < nLoadCount; PieIndex++)
                    {
                        objSlice = objPie.slice[PieIndex];
                        labelString = GetGraphString(objSlice.label);
                        if (!string.IsNullOrEmpty(labelString))
                        {
                            objPen = CreateGraphPen(0, nLineHeight, objSlice.lineColor, DevConvert, false);
                            lpPoints[0].X = xcLabelStart;
                            lpPoints[0].Y = ycLabelStart;
                            lpPoints[1].X = lpPoints[0].X + nHeightPixels;
                            lpPoints[1].Y = lpPoints[0].Y;
                            lpPoints[2].X = lpPoints[1].X;
                            lpPoints[2].Y = lpPoints[0].Y + nHeightPixels;
                            lpPoints[3].X = lpPoints[0].X;
                            lpPoints[3].Y = lpPoints[2].Y;
                            lpPoints[4] = lpPoints[0];

                            Point[] points = new Point[5];
                            Array.Copy(lpPoints, points, 5);
                            colColor = CreateBGRColor((int)objSlice.faceColor);
                            System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
                            gp.AddPolygon(points);
                            FillGraphRegion(new Region(gp), objSlice.faceShade, colColor);
                            gp.Dispose();
                            objGraphics.DrawPolygon(objPen, points);
                            colColor = CreateBGRColor((int)theFontInfo.TextColor);
                            SolidBrush theBrush = new SolidBrush(colColor);

                            // Text starts half a row after the swatch, and each row advances by
                            // 1.5 line heights.
                            objGraphics.DrawString(labelString, theFont, theBrush, xcLabelStart + 3 * nHeightPixels / 2, ycLabelStart);
                            ycLabelStart += 3 * nHeightPixels / 2;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Samples a parametric curve (f(t), g(t)) at drawingSpeed + 1 evenly spaced t values from
        /// minDomain to maxDomain and draws it as piecewise Beziers. X values come from a full pass
        /// over f, then Y values from a full pass over g. Samples where the function is out of
        /// range break the curve.
        /// </summary>
        private void DrawGraphParametric(WPGraphEquationRecordW theEquation)
        {
            Pen thePen;
            Point[] aPoint;
            double domain;
            double domainIncrement;
            double minDomain;
            double maxDomain;
            double graphValue;
            int penWidth;
            int devConvert = 96;
            int nPenStyle;
            ExamViewUtilities objUtils = new ExamViewUtilities();

            // The pen width is converted at a local value of 96 rather than at DevConvert.
            penWidth = (int)objUtils.TwipsToDev(15, devConvert);
            nPenStyle = theEquation.pattern;
            thePen = CreateGraphPen(nPenStyle, penWidth, theEquation.color, devConvert, false);

            try
            {
                minDomain = GetGraphValue(theEquation.minDomain);
                maxDomain = GetGraphValue(theEquation.maxDomain);

                // drawingSpeed is the number of intervals, so there is one more sample than
                // intervals.
                int drawSpeed = theEquation.drawingSpeed;
                aPoint = new Point[drawSpeed + 1];
                if (aPoint == null)
                {
                    return;
                }

                // For example, t from 0 to 10 with drawingSpeed 100 gives a step of 0.1 and
                // samples at 0, 0.1, …, 10.
                domainIncrement = (maxDomain - minDomain) / drawSpeed;
                domain = minDomain;

                for (int ii = 0; ii <= drawSpeed; ii++)
                {
                    // Sets the parser's t variable before each evaluation.
                    objWPEQParse.SetVariableValue("t", domain);

                    // The expression text is passed only on the first sample; later samples call
                    // GetNextGraphValue with only t changed.
                    if (ii == 0)
                    {
                        graphValue = GetGraphValue(theEquation.info.parametric.f);
                    }
                    else
                    {
                        graphValue = GetNextGraphValue();
                    }

                    // Out-of-range samples get a sentinel X, which GraphPolyBezier treats as a
                    // break in the curve.
                    if (functionOutOfRange)
                    {
                        aPoint[ii].X = -2147483647;
                    }
                    else
                    {
                        aPoint[ii].X = UNITSTOXPIXELS(graphValue, xOriginInPixels);
                    }

                    domain += domainIncrement;
                }

                domain = minDomain;

                for (int ii = 0; ii <= drawSpeed; ii++)
                {
                    objWPEQParse.SetVariableValue("t", domain);

                    if (ii == 0)
                    {
                        graphValue = GetGraphValue(theEquation.info.parametric.g);
                    }
                    else
                    {
                        graphValue = GetNextGraphValue();
                    }

                    // A sample that fails in g is also marked in X, because only X is checked for
                    // the sentinel. A sentinel X set in the first pass stays even when g succeeds.
                    if (functionOutOfRange)
                    {
                        aPoint[ii].X = -2147483647;
                        aPoint[ii].Y = -2147483647;
                    }
                    else
                    {
                        aPoint[ii].Y = UNITSTOYPIXELS(graphValue, yOriginInPixels);
                    }
                    domain += domainIncrement;
                }

                // Both function flags are false, so no jump detection runs. Only sentinel breaks
                // split the curve, and runs of more than two points always go to the Bezier path.
                GraphPolyBezier(false, false, aPoint, drawSpeed + 1, thePen);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                thePen.Dispose();
            }
        }
        /// <summary>
        /// Splits the points into continuous runs and draws each run with DrawPolyBezier. A run
        /// ends at a sentinel X or, for y=f(x) or x=f(y) curves that leave objGraphRect, at a sharp
        /// reversal of direction. Coordinates are clamped in place, so the caller's array is
        /// changed.
        /// </summary>
        private void GraphPolyBezier(bool isFuncX, bool isFuncY, System.Drawing.Point[] lppt, int numValues, Pen pen)
        {
            try
            {
                System.Drawing.Point[] aPoint = new System.Drawing.Point[numValues];
                if (aPoint == null)
                {
                    DrawPolyBezier(lppt, numValues, isFuncX, isFuncY, pen);
                    return;
                }
                aPoint = lppt;
                int ii, startIndex, leftValue, rightValue, validPointCount;
                bool discontinue;
                bool isDiscontinuous;

                isDiscontinuous = false;

                // Pre-scan: jump detection is enabled only when some point of a function curve
                // falls outside the graph rectangle along its dependent axis.
                for (ii = 0; ii < numValues; ii++)
                {
                    if (isFuncX)
                    {
                        if (lppt[ii].Y < objGraphRect.top || lppt[ii].Y > objGraphRect.bottom)
                        {
                            isDiscontinuous = true;
                            break;
                        }
                    }
                    else if (isFuncY)
                    {
                        if (lppt[ii].X < objGraphRect.left || lppt[ii].X > objGraphRect.right)
                        {
                            isDiscontinuous = true;
                            break;
                        }
                    }
                }

                validPointCount = 0;
                startIndex = 0;

                for (ii = 0; ii < numValues; ii++)
                {
                    discontinue = false;

                    // Sentinel points are never drawn and always end the current run.
                    if (lppt[ii].X == -2147483647)
                    {
                        discontinue = true;
                    }
                    else
                    {
                        // Clamps each coordinate into the MIN_GDI_VALUE..MAX_GDI_VALUE range
                        // before it is drawn.
                        if (lppt[ii].X < MIN_GDI_VALUE)
                        {
                            lppt[ii].X = MIN_GDI_VALUE;
                        }
                        else if (lppt[ii].X > MAX_GDI_VALUE)
                        {
                            lppt[ii].X = MAX_GDI_VALUE;
                        }

                        if (lppt[ii].Y < MIN_GDI_VALUE)
                        {
                            lppt[ii].Y = MIN_GDI_VALUE;
                        }
                        else if (lppt[ii].Y > MAX_GDI_VALUE)
                        {
                            lppt[ii].Y = MAX_GDI_VALUE;
                        }

                        // Treats two consecutive steps with opposite signs and a product below
                        // −5000 as a jump, such as an asymptote. For example, −100 followed by +60
                        // gives −6000 and breaks the run, while −50 followed by +60 gives −3000
                        // and does not. Both earlier points belong to the current run, because a
                        // run is always a block of consecutive indices.
                        if (isDiscontinuous && validPointCount > 1)
                        {
                            if (isFuncX)
                            {
                                leftValue = lppt[ii - 1].Y - lppt[ii - 2].Y;
                                rightValue = lppt[ii].Y - lppt[ii - 1].Y;
                                if (leftValue * rightValue < -5000)
                                {
                                    discontinue = true;
                                }
                            }
                            else
                            {
                                leftValue = lppt[ii - 1].X - lppt[ii - 2].X;
                                rightValue = lppt[ii].X - lppt[ii - 1].X;
                                if (leftValue * rightValue < -5000)
                                {
                                    discontinue = true;
                                }
                            }
                        }
                    }

                    // The first point of a new run fixes startIndex, and validPointCount grows
                    // while points remain continuous.
                    if (!discontinue)
                    {
                        if (validPointCount == 0)
                        {
                            startIndex = ii;
                        }

                        validPointCount++;
                    }
                    else if (validPointCount > 0)
                    {
                        // Copies everything from the start of the run to the end of the array.
                        // Only the first validPointCount points are drawn.
                        int iLength = (lppt.Length - startIndex);
                        System.Drawing.Point[] temp = new System.Drawing.Point[iLength];
                        Array.Copy(lppt, startIndex, temp, 0, iLength);
                        DrawPolyBezier(temp, validPointCount, isFuncX, isFuncY, pen);
                        validPointCount = 0;
                    }

                    // A real point that broke the run is visited again. With validPointCount now
                    // 0, it skips the jump test and starts the next run.
                    if (lppt[ii].X != -2147483647)
                    {
                        if (discontinue)
                        {
                            ii--;
                        }
                    }
                }

                // Draws the last run, which no break has closed.
                if (validPointCount > 0)
                {
                    int iLength = (lppt.Length - startIndex);
                    System.Drawing.Point[] temp = new System.Drawing.Point[iLength];
                    Array.Copy(lppt, startIndex, temp, 0, iLength);
                    DrawPolyBezier(temp, validPointCount, isFuncX, isFuncY, pen);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Draws one run. A straight run becomes a single line from the first point to the last.
        /// Otherwise the longest prefix of 3k + 1 points goes to DrawBeziers, and the rest is
        /// joined with straight lines. With Beziers, the curve passes through every third point and
        /// the points in between act as control points.
        /// </summary>
        private void DrawPolyBezier(Point[] lppt, int numValuesForCurve, bool isFuncX, bool isFuncY, Pen pen)
        {
            try
            {
                // A straight run is drawn from its first point to its last.
                if (WasBezierLine(lppt, isFuncX, isFuncY, numValuesForCurve))
                {
                    objGraphics.DrawLine(pen, new Point(lppt[0].X, lppt[0].Y), new Point(lppt[numValuesForCurve - 1].X, lppt[numValuesForCurve - 1].Y));
                }
                else
                {
                    // DrawBeziers needs 3k + 1 points. For example, 7 points give 7, 8 give 7, 9
                    // give 10 − 3 = 7, and 10 give 10.
                    int numBezier = numValuesForCurve - (numValuesForCurve % 3) + 1;
                    if (numBezier > numValuesForCurve)
                    {
                        numBezier -= 3;
                    }

                    int ii;
                    if (numBezier > 0)
                    {
                        System.Drawing.Point[] temp = new System.Drawing.Point[numBezier];
                        System.Array.Copy(lppt, temp, numBezier);
                        objGraphics.DrawBeziers(pen, temp);
                        numValuesForCurve -= numBezier;
                    }
                    else
                    {
                        numBezier = 0;
                    }

                    // The remaining points are joined with straight lines starting from the last
                    // Bezier point, so the two parts connect. For example, with 9 points, Beziers
                    // cover points 0 to 6 and lines run through points 6, 7 and 8.
                    if (numValuesForCurve > 0)
                    {
                        System.Drawing.Point[] temp = new System.Drawing.Point[numValuesForCurve + 1];
                        temp[0] = new Point(lppt[numBezier - 1].X, lppt[numBezier - 1].Y);
                        for (ii = 0; ii < numValuesForCurve; ii++)
                        {
                            temp[ii + 1] = new Point(lppt[numBezier + ii].X, lppt[numBezier + ii].Y);
                        }

                        objGraphics.DrawLines(pen, temp);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Decides whether a run can be drawn as one straight line. Fewer than 2 points give false
        /// and exactly 2 give true. For 3 or more points it gives true only for a function curve
        /// whose interior points lie within 2 pixels of the chord from the first point to the last,
        /// and false when neither flag is set.
        /// </summary>
        private bool WasBezierLine(System.Drawing.Point[] lppt, bool isFuncX, bool isFuncY, int numValues)
        {
            if (numValues < 2)
            {
                return false;
            }
            if (numValues == 2)
            {
                return true;
            }
            double slope;
            double curvePoint;
            int ii;

            bool ret = false;

            int firstX = lppt[0].X;
            int firstY = lppt[0].Y;

            // For y=f(x), a run with a constant Y is a horizontal line. Otherwise the run is
            // compared with its chord, unless the first and last X are equal, in which case the
            // result is false.
            if (isFuncX)
            {
                ret = true;
                for (ii = 1; ii < numValues; ii++)
                {
                    if (lppt[ii].Y != firstY)
                    {
                        ret = false;
                        break;
                    }
                }

                // Compares the points with the chord's Y. For example, (0,0), (10,5), (20,11),
                // (30,15) give a slope of 0.5 and an expected Y of 5 at X = 10.
                if (!ret && (lppt[numValues - 1].X != firstX))
                {
                    ret = true;
                    slope = (lppt[numValues - 1].Y - firstY) / ((double)(lppt[numValues - 1].X - firstX));
                    // Only interior points from index 1 to the third-from-last are checked; the
                    // second-to-last point is not.
                    for (ii = 1; ii < numValues - 2; ii++)
                    {
                        curvePoint = slope * (lppt[ii].X - firstX) + firstY;
                        if (Math.Abs(curvePoint - lppt[ii].Y) > 2) // check within a few pixels
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }
            else if (isFuncY)
            {
                // Mirrors the isFuncX test with the axes swapped, for curves where x is a function
                // of y.
                ret = true;
                for (ii = 1; ii < numValues; ii++)
                {
                    if (lppt[ii].X != firstX)
                    {
                        ret = false;
                        break;
                    }
                }

                if (!ret && (lppt[numValues - 1].Y != firstY))
                {
                    ret = true;
                    slope = (lppt[numValues - 1].X - firstX) / ((double)(lppt[numValues - 1].Y - firstY));
                    for (ii = 1; ii < numValues - 2; ii++)
                    {
                        curvePoint = slope * (lppt[ii].Y - firstY) + firstX;
                        if (Math.Abs(curvePoint - lppt[ii].X) > 2) // check within a few pixels
                        {
                            ret = false;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Maps an angle, in the pie's counterclockwise-from-top convention, from a circle to an
        /// ellipse with horizontal radius a and vertical radius b. The result is the ray angle of
        /// the point that the circle point becomes when the circle is squashed to the ellipse.
        /// Multiples of 90 are returned unchanged.
        /// </summary>
        private int FixAspect(int angle, int a, int b)
        {
            if (angle % 90 == 0)
            {
                return angle;
            }

            // A negative angle is shifted up by 360 once. The quadrant switches below handle only
            // 0 to 3, so the angle must then lie in 0..359.
            if (angle < 0)
            {
                angle += 360;
            }

            double m, dtAngle;
            int newAngle;
            // Converts the angle into an angle from the horizontal axis within its quadrant. For
            // example, 30 in quadrant 0 becomes 60, and 120 in quadrant 1 becomes 30.
            int quadrant = angle / 90;
            switch (quadrant)
            {
                case 0:
                    angle = 90 - angle;
                    break;
                case 1:
                    angle -= 90;
                    break;
                case 2:
                    angle = 270 - angle;
                    break;
                case 3:
                    angle -= 270;
                    break;
            }

            // With m = b/a, the tangent of the in-quadrant angle is scaled by the aspect ratio.
            m = b / (double)a;

            dtAngle = angle * 3.1415927 / 180;
            // For example, with a = 100, b = 50 and an input of 45: the in-quadrant angle is 45,
            // atan(0.5·1) ≈ 26.6 truncates to 26, and the result is 90 − 26 = 64.
            dtAngle = Math.Atan(m * Math.Tan(dtAngle));
            newAngle = (int)(dtAngle * 180 / 3.1415927);

            newAngle %= 90;

            // Converts the angle from the horizontal back into the pie convention, in the same
            // quadrant.
            switch (quadrant)
            {
                case 0:
                    newAngle = 90 - newAngle;
                    break;
                case 1:
                    newAngle = 90 + newAngle;
                    break;
                case 2:
                    newAngle = 270 - newAngle;
                    break;
                case 3:
                    newAngle = 270 + newAngle;
                    break;
            }
            return newAngle;
        }

        /// <summary>
        /// Counts the equations before graphIndex that will be drawn as number-line items: type 20
        /// or 21, drawEquation set, and either no condition or a condition that evaluates to
        /// nonzero. DrawGraphVector uses the count to choose its stacking row.
        /// </summary>
        private int GetNumberLineStackCount(ExamViewGraph theGraph, int graphIndex)
        {
            WPGraphEquationRecordW objGraphEQ = new WPGraphEquationRecordW();
            int stackCount = 0;

            for (int ii = 0; ii < graphIndex; ii++)
            {
                objGraphEQ = theGraph.wpEq[ii];

                if (objGraphEQ != null && (objGraphEQ.equationType == 20 || objGraphEQ.equationType == 21))
                {
                    if (Convert.ToBoolean(objGraphEQ.drawEquation))
                    {
                        bool drawEquation = true;

                        // A non-empty condition is evaluated and converted to a boolean, so any
                        // nonzero result counts the equation.
                        if (!string.IsNullOrEmpty(objGraphEQ.condition))
                        {
                            drawEquation = Convert.ToBoolean(GetGraphValue(objGraphEQ.condition));
                        }

                        if (drawEquation)
                        {
                            stackCount++;
                        }
                    }
                }
            }
            return stackCount;
        }

    }

}
