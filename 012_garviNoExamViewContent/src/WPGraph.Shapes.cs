/*
 * Draws one geometric figure from a graph equation record onto the shared objGraphics surface, in
 * the device pixels of the current graph. DrawGraphShade reads the record's offset, size and shape
 * name, turns them into a pixel bounding box, and maps the name to a shape index that selects one
 * case of a large switch. Each case builds its vertices in a shared point buffer, fills them with
 * the brush from FillGraphShade when a shade is set, and then strokes the edges. Two pens are made
 * before the switch, one for visible edges and one for hidden edges, and both are released after
 * it. Sizes given in units depend on the class's origin and pixels-per-unit fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
#pragma warning disable CS0168 // Variable is declared but never used
#pragma warning disable CS0162 // Unreachable code detected

namespace garviNo.ExamViewContent
{
    public partial class WPGraph
    {
        /// <summary>
        /// The result goes only to objGraphics, and nothing is returned. devConvert is passed to
        /// the twips conversion and to CreateGraphPen, so it must match the device that the
        /// graphics surface draws on. The bounding box comes from theEquation.info.shape, the
        /// outline colour and pattern from theEquation.color and theEquation.pattern, and the fill
        /// from theEquation.shade. In the cases that check the shade, -1 skips the fill.
        /// </summary>
        private void DrawGraphShape(WPGraphEquationRecordW theEquation, int devConvert)
        {
            try
            {
                // Pattern number passed to CreateGraphPen for thePen2. That pen strokes the edges
                // meant to look hidden in the prism, cylinder, pyramid, sphere and cone. Changing
                // this value changes only those edges; the visible edges keep the equation's own
                // pattern.
                const int hiddenEdgePattern = 1;
                // Case label for the box figure, whose name carries its own sizes. It sits in the
                // same switch as the GRAPH_SHAPE constants, so it must differ from all of them or
                // the switch no longer compiles. For this case to run, GetGraphShapeIndex must
                // return this value for such names.
                const int boxShapeIndex = 100;

                // exv supplies the twips conversion, the mapping from colour index to RGB, and one
                // of the line-drawing helpers used below. One instance serves the whole call.
                ExamViewUtilities exv = new ExamViewUtilities();
                Brush theBrush;
                System.Drawing.Region theRegion;
                Region clipRegion;
                Region topShape;
                Pen thePen1, thePen2;
                System.Drawing.Pen thePen = null;
                // Scratch vertex buffer shared by all cases. A case writes numPoints entries
                // starting at index 0 and then copies exactly that prefix into a new array, so
                // points left over from another case never reach a drawing call. The largest
                // prefix used is 9, for the octagon. A new figure needs numPoints of 20 or less,
                // or the writes throw IndexOutOfRangeException.
                System.Drawing.Point[] thePoints = new System.Drawing.Point[20];
                int color;
                int i, numPoints;
                int dx, dy, centerX, centerY, tick;
                string shapeName;
                double tempAngle, xPos, yPos, inAngle, width, height;
                // theRect is the figure's bounding box in device pixels and is filled in below.
                // Square is used only by the box case, which sizes its front face in units rather
                // than from theRect.
                RECT theRect = new RECT();
                RECT Square = new RECT();
                Point tickPoint;
                // The pen width is 15 twips converted to device units. It is doubled below for
                // halftone.
                int pen_width = (int)exv.TwipsToDev(15, devConvert);

                // Get theEquation information.
                xPos = GetGraphValue(theEquation.info.shape.xOffset);
                // The offset is converted as a position relative to the graph's pixel origin, so
                // the figure moves with the axes. The width and height below are converted with an
                // origin of 0, so they come out as lengths rather than positions.
                theRect.left = UNITSTOXPIXELS(xPos, xOriginInPixels);
                // The vertical offset sets theRect.top, and the height is added to it. So the
                // stored offset names the top edge, and the box extends toward larger pixel y from
                // there.
                yPos = GetGraphValue(theEquation.info.shape.yOffset);
                theRect.top = UNITSTOYPIXELS(yPos, yOriginInPixels);
                width = GetGraphValue(theEquation.info.shape.width);
                // Math.Abs keeps right >= left and bottom >= top, whatever the sign of the stored
                // width and height. Later code relies on dx and dy being non-negative.
                theRect.right = (int)theRect.left + Math.Abs(UNITSTOXPIXELS(width, 0));
                height = GetGraphValue(theEquation.info.shape.height);
                theRect.bottom = (int)theRect.top + Math.Abs(UNITSTOYPIXELS(height, 0));

                // Calculate the coordinates of the shape's vertices.

                int pattern = theEquation.pattern;

                // Halftone is drawn as a solid pen at twice the width. This is the only place the
                // pen width changes.
                if (pattern == GRAPH_PATTERN_THICK)
                {
                    pattern = GRAPH_PATTERN_SOLID;
                    pen_width *= 2;
                }
                // The raw name is kept in shapeName as well as mapped to an index. The box case
                // later reads its sizes from the text in brackets in this same string.
                shapeName = GetGraphString(theEquation.info.shape.shapeName);
                int shapeIndex = GetGraphShapeIndex(shapeName);
                // An unknown shape name draws nothing. It returns before any pen is created, so
                // there is nothing to release.
                if (shapeIndex < 0)
                {
                    return;
                }
                // The colour change below affects only the two pens made here. FillGraphShade and
                // the later ColorIndexToRGB calls read theEquation.color directly, so they still
                // see the stored value.
                color = theEquation.color;
                // A white outline would not show on the page, so white is drawn as black. The fill
                // shade still comes from the equation itself.
                if (color == WP_COLOR_WHITE)
                {
                    color = WP_COLOR_BLACK;
                }
                // thePen2 uses the hidden-edge pattern and thePen1 uses the figure's own pattern.
                // Hidden edges are drawn first so that visible edges are drawn over them where
                // they cross.
                thePen2 = CreateGraphPen(hiddenEdgePattern, pen_width, color, devConvert, false);
                // Both pens are created for every figure, even for figures that never draw a
                // hidden edge. The release after the switch disposes both of them unconditionally.
                thePen1 = CreateGraphPen(pattern, pen_width, color, devConvert, false);
                // thePen refers to the same pen object as thePen1 and is never reassigned. The
                // polygon cases stroke with thePen. If a later case assigns a new pen to thePen1,
                // thePen still holds the first one.
                thePen = thePen1;

                // dx and dy are the box's pixel width and height, and both are non-negative. The
                // triangle, prism and box cases overwrite dx or dy for their own use, and the
                // square case moves theRect without updating them. A case that needs the box's
                // full size must read it before any such change.
                dx = Convert.ToInt32(theRect.right - theRect.left);
                dy = Convert.ToInt32(theRect.bottom - theRect.top);
                // Only one case runs per call. An index with no matching case reaches default and
                // draws nothing, and both pens are still released after the switch.
                switch (shapeIndex)
                {

                    case GRAPH_SHAPE_TRIANGLE:
                    case GRAPH_SHAPE_TRIGON:
                        // The apex sits halfway across the top. The base runs along the bottom
                        // edge.
                        dx = (dx / 2);
                        // Four points describe a closed triangle: bottom-left, apex, bottom-right,
                        // and back to bottom-left. Because dx was halved above, the apex sits half
                        // the box width in from the left. For a box 0..101 wide, dx becomes 50 and
                        // the apex x is 50.
                        numPoints = 4;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)theRect.left + dx;
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)theRect.right;
                        thePoints[2].Y = (int)theRect.bottom;
                        thePoints[3].X = (int)theRect.left;
                        thePoints[3].Y = (int)theRect.bottom;
                        {
                            // The path is built on every call, but points go into it only when
                            // there is a fill. Filling before the outline lets the stroke sit on
                            // top of the fill's edge.
                            GraphicsPath path = new GraphicsPath();
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            // In every figure that checks it, a shade of -1 skips the fill and
                            // leaves only the outline. Any other value follows the same steps. The
                            // vertices become a polygon path, the path becomes a region,
                            // FillGraphShade supplies the brush for the equation, and the region
                            // is filled and then released.
                            if (theEquation.shade != -1)
                            {
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            // This outline uses a new one-pixel pen in the equation's raw colour.
                            // It does not use thePen, so the halftone width and the white-to-black
                            // swap do not apply here.
                            objGraphics.DrawPolygon(new Pen(exv.ColorIndexToRGB(theEquation.color)), theShape);
                        }
                        break;
                    // The right angle is at the bottom-left corner. The vertical leg runs up the
                    // left edge and the horizontal leg runs along the bottom edge. The hypotenuse
                    // joins top-left to bottom-right.
                    case GRAPH_SHAPE_RIGHTTRIANGLE:
                        numPoints = 4;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)theRect.left;
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)theRect.right;
                        thePoints[2].Y = (int)theRect.bottom;
                        thePoints[3].X = (int)theRect.left;
                        thePoints[3].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            // DrawLines connects points in order and does not close the figure, so
                            // the repeated first point draws the last side. Without it the bottom
                            // leg would be left undrawn.
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        // The right-angle mark is one twelfth of the longer side, capped at one
                        // third of the shorter side. For example, dx = 120 and dy = 60 give 10,
                        // which is under the cap of 20. With dx = 300 and dy = 30 the cap gives 10
                        // instead of 25.
                        tick = Math.Max(dx, dy) / 12;
                        // The cap can reach zero for a very thin triangle. If the shorter side is
                        // under 3 px, Math.Min(dx, dy) / 3 is 0 and the mark collapses to a single
                        // point. Integer division truncates throughout, so dx = 100 and dy = 100
                        // give a mark of 8, not 8.33.
                        if (tick > (Math.Min(dx, dy) / 3))
                        {
                            tick = Math.Min(dx, dy) / 3;
                        }
                        // The mark is a small closed square at the right-angle corner. It is
                        // filled like the triangle when a shade is set.
                        numPoints = 5;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)theRect.left;
                        thePoints[1].Y = (int)theRect.bottom - tick;
                        thePoints[2].X = (int)theRect.left + tick;
                        thePoints[2].Y = (int)theRect.bottom - tick;
                        thePoints[3].X = (int)theRect.left + tick;
                        thePoints[3].Y = (int)theRect.bottom;
                        thePoints[4].X = (int)theRect.left;
                        thePoints[4].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    // This mirrors the previous case. The right angle is at the bottom-right
                    // corner, the vertical leg runs up the right edge, and the hypotenuse joins
                    // top-right to bottom-left.
                    case GRAPH_SHAPE_RIGHTTRIANGLE2:
                        numPoints = 4;
                        thePoints[0].X = (int)theRect.right;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)theRect.right;
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)theRect.left;
                        thePoints[2].Y = (int)theRect.bottom;
                        thePoints[3].X = (int)theRect.right;
                        thePoints[3].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        // This is the same size rule as the left arrow, with the mark mirrored to
                        // the bottom-right corner.
                        tick = Math.Max(dx, dy) / 12;
                        if (tick > (Math.Min(dx, dy) / 3))
                        {
                            tick = Math.Min(dx, dy) / 3;
                        }
                        numPoints = 5;
                        // The mark's square runs tick pixels left and tick pixels up from the
                        // bottom-right corner, then closes back at that corner.
                        thePoints[0].X = (int)theRect.right;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)theRect.right;
                        thePoints[1].Y = (int)theRect.bottom - tick;
                        thePoints[2].X = (int)theRect.right - tick;
                        thePoints[2].Y = (int)theRect.bottom - tick;
                        thePoints[3].X = (int)theRect.right - tick;
                        thePoints[3].Y = (int)theRect.bottom;
                        thePoints[4].X = (int)theRect.right;
                        thePoints[4].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    // The vertices are top-right, bottom-right and top-left. The legs run down the
                    // right edge and along the top edge, and the hypotenuse joins bottom-right to
                    // top-left.
                    case GRAPH_SHAPE_RIGHTTRIANGLE3:
                        numPoints = 4;
                        thePoints[0].X = (int)theRect.right;
                        thePoints[0].Y = (int)theRect.top;
                        thePoints[1].X = (int)theRect.right;
                        thePoints[1].Y = (int)theRect.bottom;
                        thePoints[2].X = (int)theRect.left;
                        thePoints[2].Y = (int)theRect.top;
                        thePoints[3].X = (int)theRect.right;
                        thePoints[3].Y = (int)theRect.top;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        // The right angle here is at the top-right corner, so the mark grows
                        // downward and to the left.
                        tick = Math.Max(dx, dy) / 12;
                        if (tick > (Math.Min(dx, dy) / 3))
                        {
                            tick = Math.Min(dx, dy) / 3;
                        }
                        numPoints = 5;
                        thePoints[0].X = (int)theRect.right;
                        thePoints[0].Y = (int)theRect.top;
                        thePoints[1].X = (int)theRect.right;
                        thePoints[1].Y = (int)theRect.top + tick;
                        thePoints[2].X = (int)theRect.right - tick;
                        thePoints[2].Y = (int)theRect.top + tick;
                        thePoints[3].X = (int)theRect.right - tick;
                        thePoints[3].Y = (int)theRect.top;
                        thePoints[4].X = (int)theRect.right;
                        thePoints[4].Y = (int)theRect.top;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    // The vertices are top-left, top-right and bottom-left. The legs run along the
                    // top edge and down the left edge, and the hypotenuse joins top-right to
                    // bottom-left.
                    case GRAPH_SHAPE_RIGHTTRIANGLE4:
                        numPoints = 4;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.top;
                        thePoints[1].X = (int)theRect.right;
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)theRect.left;
                        thePoints[2].Y = (int)theRect.bottom;
                        thePoints[3].X = (int)theRect.left;
                        thePoints[3].Y = (int)theRect.top;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        // The right angle here is at the top-left corner, so the mark grows
                        // downward and to the right.
                        tick = Math.Max(dx, dy) / 12;
                        if (tick > (Math.Min(dx, dy) / 3))
                        {
                            tick = Math.Min(dx, dy) / 3;
                        }
                        numPoints = 5;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.top;
                        thePoints[1].X = (int)theRect.left;
                        thePoints[1].Y = (int)theRect.top + tick;
                        thePoints[2].X = (int)theRect.left + tick;
                        thePoints[2].Y = (int)theRect.top + tick;
                        thePoints[3].X = (int)theRect.left + tick;
                        thePoints[3].Y = (int)theRect.top;
                        thePoints[4].X = (int)theRect.left;
                        thePoints[4].Y = (int)theRect.top;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    case GRAPH_SHAPE_SQUARE:
                    case GRAPH_SHAPE_RECTANGLE:
                    case GRAPH_SHAPE_QUADRILATERAL:
                        {
                            GraphicsPath path = new GraphicsPath();
                            // Text figures are forced to a square of the shorter side, centred on
                            // the original box. For example, a 100 x 60 box becomes 60 x 60,
                            // shifted 20 px in from each side.
                            if (shapeIndex == GRAPH_SHAPE_SQUARE && dx != dy)
                            {
                                // The centre is taken from the box before it is moved, and the
                                // half-side from the shorter side, so the square keeps the box's
                                // centre. With left 0, right 100, top 0 and bottom 60, the centre
                                // is (50, 30) and the half-side is 30. That gives left 20, right
                                // 80, top 0 and bottom 60. Odd sizes lose a pixel to integer
                                // division: a 0..101 by 0..60 box still yields a 60 px square.
                                tick = Math.Min(dx, dy) / 2;
                                centerX = Convert.ToInt32(theRect.right + theRect.left) / 2;
                                centerY = Convert.ToInt32(theRect.top + theRect.bottom) / 2;
                                theRect.left = centerX - tick;
                                theRect.top = centerY - tick;
                                theRect.right = centerX + tick;
                                theRect.bottom = centerY + tick;
                            }
                            // Five points trace the four sides clockwise on screen, starting and
                            // ending at the top-left corner.
                            numPoints = 5;
                            thePoints[0].X = (int)theRect.left;
                            thePoints[0].Y = (int)theRect.top;
                            thePoints[1].X = (int)theRect.right;
                            thePoints[1].Y = (int)theRect.top;
                            thePoints[2].X = (int)theRect.right;
                            thePoints[2].Y = (int)theRect.bottom;
                            thePoints[3].X = (int)theRect.left;
                            thePoints[3].Y = (int)theRect.bottom;
                            thePoints[4].X = (int)theRect.left;
                            thePoints[4].Y = (int)theRect.top;

                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);

                            if (theEquation.shade != -1)
                            {
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    // When a picture has already been drawn, the fill goes through
                                    // FillGraphRegion in the equation colour instead of the shade
                                    // brush.
                                    if (isPictureDrawn)
                                        FillGraphRegion(theRegion, 3, exv.ColorIndexToRGB(theEquation.color));
                                    else
                                        objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    case GRAPH_SHAPE_PARALLELOGRAM:
                        // The slant offset is half of dy / 0.866, capped so that it never takes
                        // more than half the width. For example, dy = 52 gives tick = 60; with dx
                        // = 100 the cap makes it 50, so each slanted side moves 25 px across.
                        tick = (int)(dy / 0.866);
                        if (tick > (dx / 2))
                        {
                            tick = dx / 2;
                        }
                        // Both horizontal edges come out the same length, dx - tick/2, which is
                        // what makes the figure a parallelogram. The bottom runs from left to
                        // right - tick/2 and the top from left + tick/2 to right, so the sides
                        // lean right going up. With dx = 100 and tick = 50, both edges are 75 px
                        // long.
                        numPoints = 5;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)(theRect.left + tick * 0.5);
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)theRect.right;
                        thePoints[2].Y = (int)theRect.top;
                        thePoints[3].X = (int)(theRect.right - tick * 0.5);
                        thePoints[3].Y = (int)theRect.bottom;
                        thePoints[4].X = (int)theRect.left;
                        thePoints[4].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    case GRAPH_SHAPE_PARALLELOGRAM2:
                        // This uses the same slant rule as the trapezoid, with the points listed
                        // from the right so the figure is mirrored.
                        tick = (int)(dy / 0.866);
                        if (tick > (dx / 2))
                        {
                            tick = dx / 2;
                        }
                        // Here the top runs from left to right - tick/2 and the bottom from left +
                        // tick/2 to right. The sides lean left going up, and the edge lengths
                        // match the previous case.
                        numPoints = 5;
                        thePoints[0].X = (int)theRect.right;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)(theRect.right - tick * 0.5);
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)theRect.left;
                        thePoints[2].Y = (int)theRect.top;
                        thePoints[3].X = (int)(theRect.left + tick * 0.5);
                        thePoints[3].Y = (int)theRect.bottom;
                        thePoints[4].X = (int)theRect.right;
                        thePoints[4].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    case GRAPH_SHAPE_RHOMBUS:
                        // The figure is sized so that 1.5 * tick fits the width and tick * 0.866
                        // fits the height. It is then centred in the box.
                        tick = (int)(dx / 1.5);
                        // The height check can reduce the size. With dx = 150 and dy = 60, tick
                        // starts at 100. But 100 * 0.866 = 86, which exceeds 60, so tick becomes
                        // (int)(60 / 0.866) = 69, about 60 px tall. With dx = 150 and dy = 100,
                        // the first value of 100 stands, because 86 fits.
                        if ((int)(tick * 0.866) > dy)
                        {
                            tick = (int)(dy / 0.866);
                        }
                        centerX = Convert.ToInt32(theRect.right + theRect.left) / 2;
                        centerY = Convert.ToInt32(theRect.bottom + theRect.top) / 2;
                        // The start point is moved left by half the figure's width and down by
                        // half its height, so that the figure is centred.
                        centerX = (int)(centerX - 1.5 * tick / 2);
                        centerY = (int)(centerY + tick * 0.866 / 2);
                        // Each side is tick long, because 0.5² + 0.866² is about 1. The bottom
                        // edge runs tick pixels to the right. Each slanted side rises 0.866 * tick
                        // while moving 0.5 * tick to the right. The outline starts and ends at the
                        // bottom-left vertex.
                        numPoints = 5;
                        thePoints[0].X = centerX;
                        thePoints[0].Y = centerY;
                        thePoints[1].X = (int)(centerX + tick * 0.5);
                        thePoints[1].Y = (int)(centerY - 0.866 * tick);
                        thePoints[2].X = (int)(centerX + tick * 1.5);
                        thePoints[2].Y = (int)(centerY - 0.866 * tick);
                        thePoints[3].X = centerX + tick;
                        thePoints[3].Y = centerY;
                        thePoints[4].X = centerX;
                        thePoints[4].Y = centerY;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    // The trapezoid uses the parallelogram's slant offset, but both top corners
                    // move in by tick/2. The top edge is therefore dx - tick long and the bottom
                    // edge is the full dx. With dx = 100 and dy = 52, tick is capped at 50, so the
                    // top starts 25 px in from each side and is 50 px long.
                    case GRAPH_SHAPE_TRAPEZOID:
                        tick = (int)(dy / 0.866);
                        if (tick > (dx / 2))
                        {
                            tick = dx / 2;
                        }
                        numPoints = 5;
                        thePoints[0].X = (int)theRect.left;
                        thePoints[0].Y = (int)theRect.bottom;
                        thePoints[1].X = (int)(theRect.left + tick * 0.5);
                        thePoints[1].Y = (int)theRect.top;
                        thePoints[2].X = (int)(theRect.right - tick * 0.5);
                        thePoints[2].Y = (int)theRect.top;
                        thePoints[3].X = (int)theRect.right;
                        thePoints[3].Y = (int)theRect.bottom;
                        thePoints[4].X = (int)theRect.left;
                        thePoints[4].Y = (int)theRect.bottom;
                        {
                            Point[] theShape = new Point[numPoints];
                            Array.Copy(thePoints, theShape, numPoints);
                            if (theEquation.shade != -1)
                            {
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            objGraphics.DrawLines(thePen, theShape);
                        }
                        break;
                    case GRAPH_SHAPE_PRISM:
                        // The cut depth dy is 0.707 of a third of the width. If that does not fit
                        // the height, dy becomes two thirds of the height and dx is set again from
                        // the full width.
                        dx = dx / 3;
                        // Take a box 90 wide and 60 tall: dx becomes 30 and dy = (int)(30 * 0.707)
                        // = 21, which fits, so dx stays 30. If the box is 15 tall instead, 21 ≥
                        // 15, so dy = 2 * 15 / 3 = 10 and dx = 90 - 30 = 60. Only dy shapes the
                        // figure below; dx serves only as the guard.
                        dy = (int)(dx * 0.707);
                        if (dy >= (theRect.bottom - theRect.top))
                        {
                            dy = (int)(2 * (theRect.bottom - theRect.top)) / 3;
                            dx = (int)(theRect.right - theRect.left) - dx;
                        }
                        // A zero or negative dx draws nothing at all, neither fill nor edges.
                        if (dx > 0)
                        {
                            if (theEquation.shade != -1)
                            {
                                // The front face is the rectangle from (left, top + dy) to (right
                                // - dy, bottom). The back face is the same rectangle moved dy
                                // right and dy up. The fill covers the outer silhouette of both,
                                // which has six corners; the seventh point closes the polygon. The
                                // back face's lower-left corner, (left + dy, bottom - dy), lies
                                // inside the silhouette and is not a vertex.
                                numPoints = 7;
                                thePoints[0].X = (int)theRect.left;
                                thePoints[0].Y = (int)theRect.bottom;
                                thePoints[1].X = (int)theRect.left;
                                thePoints[1].Y = (int)theRect.top + dy;
                                thePoints[2].X = (int)theRect.left + dy;
                                thePoints[2].Y = (int)theRect.top;
                                thePoints[3].X = (int)theRect.right;
                                thePoints[3].Y = (int)theRect.top;
                                thePoints[4].X = (int)theRect.right;
                                thePoints[4].Y = (int)theRect.bottom - dy;
                                thePoints[5].X = (int)theRect.right - dy;
                                thePoints[5].Y = (int)theRect.bottom;
                                thePoints[6].X = (int)theRect.left;
                                thePoints[6].Y = (int)theRect.bottom;
                                Point[] theShape = new Point[numPoints];
                                Array.Copy(thePoints, theShape, numPoints);
                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(theShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            // The three edges that meet at the hidden back corner use the
                            // hidden-edge pen. They are drawn before the visible edges.
                            exv.DrawLine(objGraphics, new Point((int)theRect.left, (int)theRect.bottom), new Point((int)theRect.left + dy, (int)theRect.bottom - dy), thePen2);
                            exv.DrawLine(objGraphics, new Point((int)theRect.left + dy, (int)theRect.bottom - dy), new Point((int)theRect.left + dy, (int)theRect.top), thePen2);
                            exv.DrawLine(objGraphics, new Point((int)theRect.left + dy, (int)theRect.bottom - dy), new Point((int)theRect.right, (int)theRect.bottom - dy), thePen2);
                            tickPoint = new Point((int)theRect.left, (int)theRect.bottom);

                            // tickPoint carries the end of one segment to the start of the next,
                            // so these calls walk one connected path. The path goes up the
                            // front-left edge, across the top-left slant, and along the back top.
                            // It then goes down the back right edge, back along the bottom-right
                            // slant, up the front face's right edge, and along the top-right
                            // slant.
                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.left, (int)theRect.top + dy));
                            tickPoint = new Point((int)theRect.left, (int)theRect.top + dy);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.left + dy, (int)theRect.top));
                            tickPoint = new Point((int)theRect.left + dy, (int)theRect.top);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.right, (int)theRect.top));
                            tickPoint = new Point((int)theRect.right, (int)theRect.top);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.right, (int)theRect.bottom - dy));
                            tickPoint = new Point((int)theRect.right, (int)theRect.bottom - dy);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.right - dy, (int)theRect.bottom));
                            tickPoint = new Point((int)theRect.right - dy, (int)theRect.bottom);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.right - dy, (int)theRect.top + dy));
                            tickPoint = new Point((int)theRect.right - dy, (int)theRect.top + dy);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.right, (int)theRect.top));
                            tickPoint = new Point((int)theRect.right, (int)theRect.top);

                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)theRect.right, (int)theRect.top));
                            // The front face's top and bottom edges are drawn separately, because
                            // the connected path above does not run along them.
                            objGraphics.DrawLine(thePen1, new Point((int)theRect.left, (int)theRect.top + dy), new Point((int)theRect.right - dy, (int)theRect.top + dy));
                            objGraphics.DrawLine(thePen1, new Point((int)theRect.left, (int)theRect.bottom), new Point((int)theRect.right - dy, (int)theRect.bottom));
                        }
                        break;
                    case GRAPH_SHAPE_PENTAGON:
                        // The pentagon radius is limited by half the height and by width / 1.902.
                        // 1.902 is twice 0.951, the half-width of a unit pentagon. The constants
                        // 0.951, 0.309, 0.588 and 0.809 are sin and cos of 72 and 36 degrees.
                        tick = (int)Math.Min(dy / 2, dx / 1.902);
                        // Both centre coordinates are integer sums halved, so an odd sum rounds
                        // down by half a pixel. Math.Min here compares an int (dy / 2, already
                        // truncated) with a double (dx / 1.902), and the cast truncates the result
                        // again. With dx = dy = 100, min(50, 52.58) gives a radius of 50.
                        centerX = Convert.ToInt32(theRect.left + theRect.right) / 2;
                        centerY = Convert.ToInt32(theRect.bottom + theRect.top) / 2;
                        // Six points are used so that the last repeats the first and DrawLines
                        // closes the pentagon.
                        numPoints = 6;
                        // The vertices run counterclockwise on screen: upper-right, top,
                        // upper-left, lower-left, lower-right. The top vertex is tick above the
                        // centre and the lower pair is 0.809 * tick below it, so the figure
                        // reaches further above the centre than below. With a radius of 50, the
                        // pentagon spans 50 px up and 40 px down.
                        thePoints[0].X = (int)(centerX + tick * 0.951);
                        thePoints[0].Y = (int)(centerY - tick * 0.309);
                        thePoints[1].X = centerX;
                        thePoints[1].Y = centerY - tick;
                        thePoints[2].X = (int)(centerX - tick * 0.951);
                        thePoints[2].Y = (int)(centerY - tick * 0.309);
                        thePoints[3].X = (int)(centerX - tick * 0.588);
                        thePoints[3].Y = (int)(centerY + tick * 0.809);
                        thePoints[4].X = (int)(centerX + tick * 0.588);
                        thePoints[4].Y = (int)(centerY + tick * 0.809);
                        thePoints[5].X = (int)(centerX + tick * 0.951);
                        thePoints[5].Y = (int)(centerY - tick * 0.309);

                        Point[] pentaShape = new Point[numPoints];
                        Array.Copy(thePoints, pentaShape, numPoints);

                        if (theEquation.shade != -1)
                        {
                            GraphicsPath path = new GraphicsPath();
                            path.AddPolygon(pentaShape);
                            theRegion = new Region(path);
                            if (theRegion != null)
                            {
                                theBrush = FillGraphShade(theEquation);
                                objGraphics.FillRegion(theBrush, theRegion);
                                theRegion.Dispose();
                            }
                        }
                        objGraphics.DrawLines(thePen, pentaShape);

                        break;
                    case GRAPH_SHAPE_HEXAGON:
                        // A hexagon with a flat top of radius r is 2r wide and about 1.732r tall,
                        // so the radius is limited by dx / 2 and by dy / 1.732. For example, dx =
                        // 100 and dy = 60 give r = 34.
                        tick = (int)Math.Min(dx / 2, dy / 1.732);
                        centerX = Convert.ToInt32(theRect.left + theRect.right) / 2;
                        centerY = Convert.ToInt32(theRect.bottom + theRect.top) / 2;
                        numPoints = 7;
                        // The first and last points are the rightmost vertex, tick to the right of
                        // the centre. The other vertices follow counterclockwise on screen, with
                        // flat edges 0.866 * tick above and below the centre.
                        thePoints[0].X = centerX + tick;
                        thePoints[0].Y = centerY;
                        thePoints[1].X = (int)(centerX + tick * 0.5);
                        thePoints[1].Y = (int)(centerY - tick * 0.866);
                        thePoints[2].X = (int)(centerX - tick * 0.5);
                        thePoints[2].Y = (int)(centerY - tick * 0.866);
                        thePoints[3].X = centerX - tick;
                        thePoints[3].Y = centerY;
                        thePoints[4].X = (int)(centerX - tick * 0.5);
                        thePoints[4].Y = (int)(centerY + tick * 0.866);
                        thePoints[5].X = (int)(centerX + tick * 0.5);
                        thePoints[5].Y = (int)(centerY + tick * 0.866);
                        thePoints[6].X = centerX + tick;
                        thePoints[6].Y = centerY;

                        Point[] hexaShape = new Point[numPoints];
                        Array.Copy(thePoints, hexaShape, numPoints);

                        if (theEquation.shade != -1)
                        {
                            GraphicsPath path = new GraphicsPath();
                            path.AddPolygon(hexaShape);
                            theRegion = new Region(path);
                            if (theRegion != null)
                            {
                                theBrush = FillGraphShade(theEquation);
                                objGraphics.FillRegion(theBrush, theRegion);
                                theRegion.Dispose();
                            }
                        }
                        objGraphics.DrawLines(thePen, hexaShape);
                        break;
                    case GRAPH_SHAPE_HEPTAGON:
                        // inAngle is 2π/7, the exterior angle of a heptagon.
                        inAngle = 0.8975979010256552;
                        // The circumradius is chosen so that the figure fits in the box in both
                        // directions.
                        tick = (int)Math.Min(dy / (1 + Math.Cos(inAngle / 2)), dx / (1 + Math.Cos(inAngle / 2)));
                        centerX = Convert.ToInt32(theRect.left + theRect.right) / 2;
                        centerY = Convert.ToInt32(theRect.bottom + theRect.top) / 2;
                        // The first vertex is the right end of a flat bottom edge. The sine and
                        // cosine of half the exterior angle place it below and to the right of the
                        // centre, on the circumcircle. With dx = dy = 100, the radius is (int)(100
                        // / 1.901) = 52. The vertex then sits about 22.6 px right of the centre
                        // and about 47 px below it, and the side length becomes (int)(2 * 22.56) =
                        // 45.
                        xPos = centerX + tick * Math.Sin(inAngle / 2);
                        yPos = centerY + tick * Math.Cos(inAngle / 2);
                        // tick is reused as the side length. It is twice the horizontal offset of
                        // the first vertex from the centre.
                        tick = (int)(2 * (xPos - centerX));
                        numPoints = 8;
                        thePoints[0].X = (int)xPos;
                        thePoints[0].Y = (int)yPos;
                        tempAngle = inAngle;
                        // Each step walks one side and turns by the exterior angle. Seven steps
                        // bring the path back near the start, so point 7 closes the outline.
                        for (i = 0; i < 7; i++)
                        {
                            // xPos and yPos stay doubles across the loop and are truncated only
                            // when stored, so rounding does not build up from side to side. The
                            // first step heads up and to the right at the exterior angle. The last
                            // step heads straight right along the bottom edge.
                            xPos += tick * Math.Cos(tempAngle);
                            yPos -= tick * Math.Sin(tempAngle);
                            thePoints[i + 1].X = (int)xPos;
                            thePoints[i + 1].Y = (int)yPos;
                            tempAngle += inAngle;
                        }
                        Point[] heptaShape = new Point[numPoints];
                        Array.Copy(thePoints, heptaShape, numPoints);

                        if (theEquation.shade != -1)
                        {
                            GraphicsPath path = new GraphicsPath();
                            path.AddPolygon(heptaShape);
                            theRegion = new Region(path);
                            if (theRegion != null)
                            {
                                theBrush = FillGraphShade(theEquation);
                                objGraphics.FillRegion(theBrush, theRegion);
                                theRegion.Dispose();
                            }
                        }
                        objGraphics.DrawLines(thePen, heptaShape);
                        break;
                    case GRAPH_SHAPE_OCTAGON:
                        // The octagon radius is the shorter side divided by 2.414 (1 + √2). The
                        // constants 0.924 and 0.383 are cos and sin of 22.5 degrees.
                        tick = Math.Min(dy, dx);
                        tick = (int)(tick / 2.414);
                        centerX = Convert.ToInt32(theRect.left + theRect.right) / 2;
                        centerY = Convert.ToInt32(theRect.bottom + theRect.top) / 2;
                        numPoints = 9;
                        thePoints[0].X = (int)(centerX + tick * 0.924);
                        thePoints[0].Y = (int)(centerY - tick * 0.383);
                        thePoints[1].X = (int)(centerX + tick * 0.383);
                        thePoints[1].Y = (int)(centerY - tick * 0.924);
                        thePoints[2].X = (int)(centerX - tick * 0.383);
                        thePoints[2].Y = (int)(centerY - tick * 0.924);
                        thePoints[3].X = (int)(centerX - tick * 0.924);
                        thePoints[3].Y = (int)(centerY - tick * 0.383);
                        thePoints[4].X = (int)(centerX - tick * 0.924);
                        thePoints[4].Y = (int)(centerY + tick * 0.383);
                        thePoints[5].X = (int)(centerX - tick * 0.383);
                        thePoints[5].Y = (int)(centerY + tick * 0.924);
                        thePoints[6].X = (int)(centerX + tick * 0.383);
                        thePoints[6].Y = (int)(centerY + tick * 0.924);
                        thePoints[7].X = (int)(centerX + tick * 0.924);
                        thePoints[7].Y = (int)(centerY + tick * 0.383);
                        thePoints[8].X = (int)(centerX + tick * 0.924);
                        thePoints[8].Y = (int)(centerY - tick * 0.383);

                        Point[] octaShape = new Point[numPoints];
                        Array.Copy(thePoints, octaShape, numPoints);

                        if (theEquation.shade != -1)
                        {
                            GraphicsPath path = new GraphicsPath();
                            path.AddPolygon(octaShape);
                            theRegion = new Region(path);
                            if (theRegion != null)
                            {
                                theBrush = FillGraphShade(theEquation);
                                objGraphics.FillRegion(theBrush, theRegion);
                                theRegion.Dispose();
                            }
                        }
                        objGraphics.DrawLines(thePen, octaShape);
                        break;
                    case GRAPH_SHAPE_CYLINDER:
                        {
                            // The end ellipses are 2 * tick tall. tick is the smaller of a quarter
                            // of the width and a sixth of the height. For example, dx = 80 and dy
                            // = 120 give tick = 20, so each ellipse is 40 px tall.
                            tick = Math.Min(dx / 4, dy / 6);
                            if (theEquation.shade != -1)
                            {
                                // DrawModRectangle takes the left, top, right and bottom edges, in
                                // that order. box2 is the body between the centre lines of the two
                                // end ellipses. onBox2 bounds the top ellipse and offBox2 the
                                // bottom one, each 2 * tick tall. Filling the body and both
                                // ellipses with one brush gives a single shaded solid.
                                System.Drawing.Rectangle box2 = DrawModRectangle((int)theRect.left, (int)theRect.top + tick, (int)theRect.right, (int)theRect.bottom - tick);
                                theRegion = new Region(box2);
                                if (theRegion != null)
                                {
                                    System.Drawing.Rectangle onBox2 = DrawModRectangle((int)theRect.left, (int)theRect.top, (int)theRect.right, (int)theRect.top + tick * 2);
                                    clipRegion = new Region(onBox2);
                                    if (clipRegion != null)
                                    {
                                        System.Drawing.Rectangle offBox2 = DrawModRectangle((int)theRect.left, (int)theRect.bottom - tick * 2, (int)theRect.right, (int)theRect.bottom);
                                        topShape = new Region(offBox2);
                                        if (topShape != null)
                                        {
                                            // Both ellipses are stroked before the fill. The
                                            // visible edges are drawn again afterwards, so they
                                            // stay on top of the fill.
                                            objGraphics.DrawEllipse(thePen, onBox2);
                                            objGraphics.DrawEllipse(thePen, offBox2);
                                            Brush fillBrush = FillGraphShade(theEquation);
                                            objGraphics.FillRegion(fillBrush, theRegion);
                                            objGraphics.FillEllipse(fillBrush, onBox2);
                                            objGraphics.FillEllipse(fillBrush, offBox2);

                                            topShape.Dispose();
                                        }
                                        clipRegion.Dispose();
                                    }

                                    theRegion.Dispose();
                                }
                            }

                            System.Drawing.Rectangle bottomCircle = DrawModRectangle((int)theRect.left, (int)theRect.bottom - tick * 2, (int)theRect.right, (int)theRect.bottom);
                            // GDI+ measures arc angles in degrees, clockwise from the positive x
                            // axis, on a surface where y grows downward, so negative angles lie
                            // above the centre. The hidden arc starts at -inAngle and sweeps
                            // inAngle to 0. The visible arc starts at inAngle and sweeps -inAngle
                            // to 0. For a positive inAngle, the hidden arc lies above the
                            // ellipse's centre line and the visible arc below it. inAngle comes
                            // from Angle, given the two ends of that centre line.
                            inAngle = Angle(theRect.right, theRect.bottom - tick, theRect.left, theRect.bottom - tick);
                            // The back half of the bottom ellipse uses the hidden-edge pen. The
                            // front half is drawn at the end with the visible pen.
                            objGraphics.DrawArc(thePen2, bottomCircle, (float)(-inAngle), (float)(inAngle));

                            // The side lines join the left and right ends of the two ellipses'
                            // centre lines, at top + tick and bottom - tick. So they meet each
                            // ellipse at its widest point.
                            objGraphics.DrawLine(thePen1, new Point((int)theRect.left, (int)theRect.top + tick), new Point((int)theRect.left, (int)theRect.bottom - tick));
                            objGraphics.DrawLine(thePen1, new Point((int)theRect.right, (int)theRect.top + tick), new Point((int)theRect.right, (int)theRect.bottom - tick));

                            System.Drawing.Rectangle topCircle = DrawModRectangle((int)theRect.left, (int)theRect.top, (int)theRect.right, (int)theRect.top + tick * 2);
                            // The top ellipse is drawn in full with the visible pen, since its
                            // whole rim faces the viewer.
                            objGraphics.DrawEllipse(thePen1, topCircle);

                            objGraphics.DrawArc(thePen1, bottomCircle, (float)(inAngle), (float)(-inAngle));

                        }
                        break;
                    case GRAPH_SHAPE_PYRAMID:
                        {

                            // The apex is at the top, halfway across. The base is a parallelogram
                            // one quarter of the width deep, so the far base corner sits at (left
                            // + dx/4, bottom - tick).
                            tick = Math.Min(dx / 4, dy / 2);
                            // For dx = 80 and dy = 100, tick = min(20, 50) = 20. The base corners
                            // are then (left, bottom), (left + 60, bottom), (left + 80, bottom -
                            // 20) and (left + 20, bottom - 20), with the apex at (left + 40, top).
                            if (theEquation.shade != -1)
                            {
                                // The fill outline leaves out the far base corner, because that
                                // corner lies inside the figure. Since tick is at most dy / 2, the
                                // left slant is still within dx / 4 of the left edge at that
                                // height. The outline runs front-left, front-right, back-right,
                                // apex, and back to front-left.
                                numPoints = 5;
                                thePoints[0].X = (int)theRect.left;
                                thePoints[0].Y = (int)theRect.bottom;
                                thePoints[1].X = (int)(theRect.right - dx / 4);
                                thePoints[1].Y = (int)theRect.bottom;
                                thePoints[2].X = (int)theRect.right;
                                thePoints[2].Y = (int)(theRect.bottom - tick);
                                thePoints[3].X = (int)(theRect.left + dx / 2);
                                thePoints[3].Y = (int)theRect.top;
                                thePoints[4].X = (int)theRect.left;
                                thePoints[4].Y = (int)theRect.bottom;

                                Point[] cylShape = new Point[numPoints];
                                Array.Copy(thePoints, cylShape, numPoints);

                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(cylShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    theBrush = FillGraphShade(theEquation);
                                    objGraphics.FillRegion(theBrush, theRegion);
                                    theRegion.Dispose();
                                }
                            }
                            // The three edges that meet at the hidden far base corner use the
                            // hidden-edge pen.
                            objGraphics.DrawLine(thePen2, new Point((int)theRect.left, (int)theRect.bottom), new Point((int)(theRect.left + dx / 4), (int)(theRect.bottom - tick)));
                            objGraphics.DrawLine(thePen2, new Point((int)(theRect.left + dx / 4), (int)(theRect.bottom - tick)), new Point((int)(theRect.right), (int)(theRect.bottom - tick)));
                            objGraphics.DrawLine(thePen2, new Point((int)(theRect.left + dx / 4), (int)(theRect.bottom - tick)), new Point((int)(theRect.left + dx / 2), (int)(theRect.top)));

                            tickPoint = new Point((int)theRect.left, (int)theRect.bottom);
                            // The visible edges are the two front base edges and the three edges
                            // from the apex to the front-left, front-right and back-right corners.
                            objGraphics.DrawLine(thePen1, tickPoint, new Point((int)(theRect.right - dx / 4), (int)(theRect.bottom)));
                            objGraphics.DrawLine(thePen1, new Point((int)(theRect.right - dx / 4), (int)(theRect.bottom)), new Point((int)(theRect.right), (int)(theRect.bottom - tick)));

                            objGraphics.DrawLine(thePen1, new Point((int)(theRect.right), (int)(theRect.bottom - tick)), new Point((int)(theRect.left + dx / 2), (int)(theRect.top)));
                            objGraphics.DrawLine(thePen1, new Point((int)(theRect.left + dx / 2), (int)(theRect.top)), new Point((int)(theRect.left), (int)(theRect.bottom)));
                            objGraphics.DrawLine(thePen1, new Point((int)(theRect.left + dx / 2), (int)(theRect.top)), new Point((int)(theRect.right - dx / 4), (int)(theRect.bottom)));

                        }
                        break;
                    case GRAPH_SHAPE_SPHERE:
                        {
                            // The inner ellipse is 2 * tick tall across the middle. Its back half
                            // is drawn hidden and its front half visible, so the figure reads as a
                            // sphere.
                            tick = Math.Min(dx / 4, dy / 6);
                            if (theEquation.shade != -1)
                            {
                                // The fill is the full ellipse inscribed in the box. The equator
                                // is drawn over it afterwards.
                                System.Drawing.Rectangle onBox2 = DrawModRectangle((int)theRect.left, (int)theRect.top, (int)theRect.right, (int)theRect.bottom);
                                Brush fillBrush = FillGraphShade(theEquation);
                                objGraphics.FillEllipse(fillBrush, onBox2);
                            }
                            // The equator ellipse spans the full width and is 2 * tick tall,
                            // centred at top + dy / 2. With dx = 80 and dy = 120, tick = min(20,
                            // 20) = 20, so the ellipse runs from top + 40 to top + 80.
                            System.Drawing.Rectangle sideCircle = DrawModRectangle((int)theRect.left, (int)theRect.top + dy / 2 - tick, (int)theRect.right, (int)theRect.top + dy / 2 + tick);
                            inAngle = Angle(theRect.right, theRect.top + dy / 2, theRect.left, theRect.top + dy / 2);
                            objGraphics.DrawArc(thePen2, sideCircle, (float)(-inAngle), (float)(inAngle));

                            System.Drawing.Rectangle outerBox = DrawModRectangle((int)theRect.left, (int)theRect.top, (int)theRect.right, (int)theRect.bottom);
                            // The outer outline is drawn after the hidden half of the equator, so
                            // it covers that arc where the two meet at the sides.
                            objGraphics.DrawEllipse(thePen1, outerBox);

                            objGraphics.DrawArc(thePen1, sideCircle, (float)inAngle, (float)(-inAngle));
                        }
                        break;
                    case GRAPH_SHAPE_CONE:
                        {
                            // The cone's base ellipse is 2 * tick tall, using the same sizing as
                            // the open cylinder. The apex is at the top centre.
                            tick = Math.Min(dx / 4, dy / 6);
                            if (theEquation.shade != -1)
                            {
                                // This rectangle region is replaced straight away by the triangle
                                // region below. Only the triangle and the base ellipse are filled.
                                System.Drawing.Rectangle onBox2 = DrawModRectangle((int)theRect.left, (int)theRect.top + tick, (int)theRect.right, (int)theRect.bottom - tick);
                                theRegion = new Region(onBox2);
                                numPoints = 4;
                                thePoints[0].X = (int)theRect.left;
                                thePoints[0].Y = (int)theRect.bottom - tick;
                                thePoints[1].X = (int)theRect.right;
                                thePoints[1].Y = (int)theRect.bottom - tick;
                                // The triangle runs from the two ends of the base ellipse's centre
                                // line, at bottom - tick, up to the apex at left + dx/2 on the top
                                // edge.
                                thePoints[2].X = (int)theRect.left + dx / 2;
                                thePoints[2].Y = (int)theRect.top;
                                thePoints[3].X = (int)theRect.left;
                                thePoints[3].Y = (int)theRect.bottom - tick;

                                Point[] bottomShapePoints = new Point[numPoints];
                                Array.Copy(thePoints, bottomShapePoints, numPoints);

                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(bottomShapePoints);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    System.Drawing.Rectangle offBox2 = DrawModRectangle((int)theRect.left, (int)theRect.bottom - tick * 2, (int)theRect.right, (int)theRect.bottom);
                                    clipRegion = new Region(offBox2);
                                    if (clipRegion != null)
                                    {
                                        Brush fillBrush = FillGraphShade(theEquation);
                                        // Together, the ellipse and the triangle cover the whole
                                        // cone. The lower half of the ellipse lies below the
                                        // triangle's base and supplies the rounded bottom.
                                        objGraphics.FillEllipse(fillBrush, offBox2);
                                        objGraphics.FillRegion(fillBrush, theRegion);

                                        clipRegion.Dispose();
                                    }
                                    theRegion.Dispose();
                                }
                            }
                            inAngle = Angle(theRect.right, theRect.bottom - tick, theRect.left, theRect.bottom - tick);
                            System.Drawing.Rectangle bottomCircle = DrawModRectangle((int)theRect.left, (int)theRect.bottom - tick * 2, (int)theRect.right, (int)theRect.bottom);
                            // The back half of the base uses the hidden-edge pen. The two slant
                            // sides and the front half of the base use the visible pen.
                            objGraphics.DrawArc(thePen2, bottomCircle, (float)(-inAngle), (float)(inAngle));

                            Point[] thePoints2 = new Point[3];
                            thePoints2[0] = new Point((int)theRect.left, (int)theRect.bottom - tick);
                            thePoints2[1] = new Point((int)theRect.left + dx / 2, (int)theRect.top);
                            thePoints2[2] = new Point((int)theRect.right, (int)theRect.bottom - tick);
                            // The two slant sides form one polyline: from the left end of the
                            // base, up to the apex, and down to the right end. No straight base
                            // edge is drawn; the two arcs make the base.
                            objGraphics.DrawLines(thePen1, thePoints2);

                            objGraphics.DrawArc(thePen1, bottomCircle, (float)(inAngle), (float)(-inAngle));
                        }
                        break;
                    case GRAPH_SHAPE_BAR:
                        {
                            // The bottom is extended by one pixel so that the filled rectangle
                            // reaches the outline's bottom edge.
                            theRect.bottom++;

                            // Unlike the polygon figures, the bar has no -1 shade check. It is
                            // always painted with the brush from FillGraphShade, and the outline
                            // is drawn last so it sits over the fill.
                            theBrush = FillGraphShade(theEquation);
                            System.Drawing.Rectangle ChartRect = DrawModRectangle((int)theRect.left, (int)theRect.top, (int)theRect.right, (int)theRect.bottom);

                            objGraphics.FillRectangle(theBrush, ChartRect);

                            // shadow along the right side.
                            if (dx > 2 * tickHeight && dy > tickHeight)
                            {
                                // tickHeight is a class field. The band is tickHeight wide, lies
                                // just outside the bar's right edge, and starts tickHeight below
                                // the top. The size test uses dx and dy from before the one-pixel
                                // extension. With tickHeight = 5 and a bar 0..30 wide and 0..40
                                // tall, the band covers x 30..35 and y 5..41.
                                objGraphics.FillRectangle(new SolidBrush(exv.ColorIndexToRGB(WP_COLOR_BLACK)), DrawModRectangle((int)theRect.right, (int)theRect.top + tickHeight, (int)theRect.right + tickHeight, (int)theRect.bottom));
                            }
                            // A white border would not show, so white is swapped for a plain black
                            // pen.
                            if (theEquation.color == WP_COLOR_WHITE)
                            {
                                thePen1 = new Pen(new SolidBrush(exv.ColorIndexToRGB(WP_COLOR_BLACK)));
                            }
                            // The pen made for white is a default one-pixel pen. So a white bar's
                            // border ignores both the pattern and the doubled halftone width.
                            objGraphics.DrawRectangle(thePen1, ChartRect);
                        }
                        break;
                    // This draws the same filled, outlined bar as the previous case, without the
                    // shadow band.
                    case GRAPH_SHAPE_BAR2:
                        {
                            // The bottom is extended by one pixel so that the fill reaches the
                            // outline's bottom edge.
                            theRect.bottom++;

                            theBrush = FillGraphShade(theEquation);
                            System.Drawing.Rectangle ClipRect = DrawModRectangle((int)theRect.left, (int)theRect.top, (int)theRect.right, (int)theRect.bottom);

                            objGraphics.FillRectangle(theBrush, ClipRect);
                            if (theEquation.color == WP_COLOR_WHITE)
                            {
                                // As in the previous case, white gets a default-width black pen in
                                // place of thePen1.
                                thePen1 = new Pen(new SolidBrush(exv.ColorIndexToRGB(WP_COLOR_BLACK)));
                            }
                            objGraphics.DrawRectangle(thePen1, ClipRect);
                        }
                        break;
                    case GRAPH_SHAPE_GRID:
                        {
                            Point[] boxShape = new Point[5];
                            boxShape[0] = new Point((int)theRect.left, (int)theRect.bottom);
                            boxShape[1] = new Point((int)theRect.left, (int)theRect.top);
                            boxShape[2] = new Point((int)theRect.right, (int)theRect.top);
                            boxShape[3] = new Point((int)theRect.right, (int)theRect.bottom);
                            boxShape[4] = new Point((int)theRect.left, (int)theRect.bottom);
                            // thePen is used for the border and for every unit line, so they all
                            // share the equation's pattern and width.
                            objGraphics.DrawLines(thePen, boxShape);

                            // vertical and horizontal grid lines, one per unit.

                            for (xPos = theRect.left + xPixelsPerUnit; xPos < theRect.right - xPixelsPerUnit / 2d; xPos += xPixelsPerUnit)
                            {
                                objGraphics.DrawLine(thePen, new Point((int)xPos, (int)theRect.bottom), new Point((int)xPos, (int)theRect.top));
                            }

                            // The horizontal lines follow the same rule from top to bottom,
                            // stepping by yPixelsPerUnit.
                            for (yPos = theRect.top + yPixelsPerUnit; yPos < theRect.bottom - yPixelsPerUnit / 2d; yPos += yPixelsPerUnit)
                            {
                                objGraphics.DrawLine(thePen, new Point((int)theRect.right, (int)yPos), new Point((int)theRect.left, (int)yPos));
                            }
                        }
                        break;
                    case boxShapeIndex:
                        {
                            // The shape name holds the box size in units, e.g. "(width,height,depth)".
                            string dimensions = StringFunctions.StrChr(shapeName, '(');
                            string[] sizes = dimensions.Replace("(", "").Replace(")", "").Split(new char[] { ',' });
                            int boxWidth = 0;
                            int boxHeight = 0;
                            int boxDepth = 0;
                            if (sizes.Length > 0)
                            {
                                // The en-US culture makes the parse the same on every machine,
                                // whatever its regional settings.
                                int.TryParse(sizes[0], NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out boxWidth);
                                if (sizes.Length > 1)
                                {
                                    int.TryParse(sizes[1], NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out boxHeight);
                                    if (sizes.Length > 2)
                                    {
                                        int.TryParse(sizes[2], NumberStyles.Number, CultureInfo.GetCultureInfo("en-US"), out boxDepth);
                                    }
                                }
                            }
                            // All three sizes must be positive. A zero or negative size skips the
                            // whole box, so no partial outline is drawn.
                            if (boxWidth > 0 && boxHeight > 0 && boxDepth > 0)
                            {
                                // The front face is anchored at the box's bottom-left corner and
                                // sized in units, not from theRect's width and height. Take left
                                // 0, bottom 100, sizes (3,2,2) and 20 px per unit on both axes.
                                // The face then spans x 0..60 and y 60..100, so dx = 60 and dy =
                                // 40.
                                Square.left = theRect.left;
                                Square.right = (int)(theRect.left + boxWidth * xPixelsPerUnit);
                                Square.bottom = theRect.bottom;
                                Square.top = (int)(theRect.bottom - boxHeight * yPixelsPerUnit);
                                dx = Convert.ToInt32(Square.right - Square.left);
                                dy = Convert.ToInt32(Square.bottom - Square.top);
                                // Depth is drawn obliquely at 45 degrees, so each unit of depth
                                // moves 0.707 of a unit right and up. For example, a depth of 2 at
                                // 20 px per unit gives depthX = (int)(2 * 20 * 0.707) = 28.
                                int depthX = (int)(boxDepth * xPixelsPerUnit * 0.707);
                                int depthY = (int)(boxDepth * yPixelsPerUnit * 0.707);
                                // Continuing that example, depthX and depthY are both 28, so the
                                // back face's top-right corner is (88, 32). The outline points are
                                // (0,100), (60,100), (88,72), (88,32), (28,32), (0,60) and
                                // (0,100).
                                int backRight = Convert.ToInt32(Square.right + depthX);
                                int backTop = Convert.ToInt32(Square.top - depthY);

                                // The outline runs front-bottom-left, front-bottom-right,
                                // back-bottom-right, back-top-right, back-top-left, front-top-left
                                // and back to the start. The last point repeats the first so that
                                // DrawLines closes the outline.
                                numPoints = 7;
                                thePoints[0].X = (int)Square.left;
                                thePoints[0].Y = (int)Square.bottom;
                                thePoints[1].X = (int)Square.right;
                                thePoints[1].Y = (int)Square.bottom;
                                thePoints[2].X = backRight;
                                // The back face is offset from the front face only, so its bottom
                                // is backTop + dy. This keeps the back face the same height as the
                                // front face.
                                thePoints[2].Y = backTop + dy;
                                thePoints[3].X = backRight;
                                thePoints[3].Y = backTop;
                                thePoints[4].X = backRight - dx;
                                thePoints[4].Y = backTop;
                                thePoints[5].X = (int)Square.left;
                                thePoints[5].Y = (int)Square.top;
                                thePoints[6].X = (int)Square.left;
                                thePoints[6].Y = (int)Square.bottom;

                                Point[] boxShape = new Point[numPoints];
                                Array.Copy(thePoints, boxShape, numPoints);

                                GraphicsPath path = new GraphicsPath();
                                path.AddPolygon(boxShape);
                                theRegion = new Region(path);
                                if (theRegion != null)
                                {
                                    // The fill uses the equation colour, not the shade pattern.
                                    // Black becomes white so the black edge and grid lines stay
                                    // visible on it.
                                    int fillColor = exv.ColorIndexToRGB(theEquation.color).ToArgb();
                                    if (fillColor == Color.FromArgb(0, 0, 0).ToArgb())
                                    {
                                        fillColor = Color.FromArgb(255, 255, 255).ToArgb();
                                    }
                                    theBrush = new SolidBrush(Color.FromArgb(fillColor));
                                    if (theBrush != null)
                                    {
                                        objGraphics.FillRegion(theBrush, theRegion);
                                        theBrush.Dispose();
                                    }
                                    theRegion.Dispose();
                                }
                                // thePen1 is replaced here by a black pen. The dispose after the
                                // switch then releases this new pen, so the old one must be
                                // released now.
                                if (thePen1 != null)
                                {
                                    thePen1.Dispose();
                                }
                                // The new pen takes pen_width, so the box edges still get the
                                // halftone doubling even though the colour is fixed at black.
                                thePen1 = new Pen(new SolidBrush(Color.FromArgb(0, 0, 0)));
                                thePen1.Width = pen_width;
                                objGraphics.DrawLines(thePen1, boxShape);
                                // These three edges meet at the front top-right corner. They are
                                // not part of the outline polygon.
                                objGraphics.DrawLine(thePen1, new Point((int)Square.right, (int)Square.top), new Point((int)Square.right, (int)Square.bottom));
                                objGraphics.DrawLine(thePen1, new Point((int)Square.right, (int)Square.top), new Point(backRight, backTop));
                                objGraphics.DrawLine(thePen1, new Point((int)Square.right, (int)Square.top), new Point((int)Square.left, (int)Square.top));

                                // unit lines across the front, the side and the top.
                                for (i = 1; i < boxWidth; i++)
                                {
                                    xPos = Square.left + i * xPixelsPerUnit;
                                    Point[] gridLine = new Point[3];
                                    gridLine[0] = new Point((int)xPos, (int)Square.bottom);
                                    gridLine[1] = new Point((int)xPos, (int)Square.top);
                                    gridLine[2] = new Point((int)xPos + depthX, backTop);
                                    objGraphics.DrawLines(thePen1, gridLine);
                                }
                                // Each horizontal unit line runs across the front face and then up
                                // the right side face.
                                for (i = 1; i < boxHeight; i++)
                                {
                                    // In the example, i = 1 gives yPos = 80 and the line (0,80) to
                                    // (60,80) to (88,52).
                                    yPos = Square.bottom - i * yPixelsPerUnit;
                                    Point[] gridLine = new Point[3];
                                    gridLine[0] = new Point((int)Square.left, (int)yPos);
                                    gridLine[1] = new Point((int)Square.right, (int)yPos);
                                    gridLine[2] = new Point(backRight, (int)yPos - depthY);
                                    objGraphics.DrawLines(thePen1, gridLine);
                                }
                                // Depth lines are drawn at i * 0.707 units along the diagonal.
                                // Each one crosses the top face and then goes down the side face
                                // by the front height dy.
                                for (i = 1; i < boxDepth; i++)
                                {
                                    // In the example, i = 1 gives yPos = 60 - 14 = 46 and xPos =
                                    // 14. The line runs from (14,46) to (74,46) and down to
                                    // (74,86).
                                    yPos = Square.top - (int)(0.707 * yPixelsPerUnit * i);
                                    xPos = Square.left + (int)(0.707 * xPixelsPerUnit * i);
                                    Point[] gridLine = new Point[3];
                                    gridLine[0] = new Point((int)xPos, (int)yPos);
                                    gridLine[1] = new Point((int)xPos + dx, (int)yPos);
                                    gridLine[2] = new Point((int)xPos + dx, (int)yPos + dy);
                                    objGraphics.DrawLines(thePen1, gridLine);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }

                // Both pens are released after every shape. The chart, ellipse and box cases may
                // have replaced thePen1 before this point.
                thePen1.Dispose();
                thePen2.Dispose();

            }
            catch (Exception exp)
            {
                throw exp;
            }
        }
    }
}
