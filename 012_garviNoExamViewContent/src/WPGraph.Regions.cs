/*
 * Turns circle, ellipse, parabola, hyperbola and function inequalities into shaded System.Drawing
 * regions and outlines on the shared objGraphics surface, and draws box-and-whisker plots on
 * stacked number lines. The region builders sample a function string through objWPEQParse and
 * convert unit values to pixels with UNITSTOXPIXELS and UNITSTOYPIXELS. CreateGraphPolygonRgn then
 * splits the points into polygons wherever a sample is marked out of range and unions them. The
 * parabola and hyperbola builders reuse the function builders by rewriting the relation field on
 * the equation record and writing it back afterward, so that record is shared mutable state during
 * a call. DrawGraphCompound intersects the regions of the selected equations and fills the result
 * through FillGraphRegion.
 */
namespace garviNo.ExamViewContent
{
	public partial class WPGraph
	{

        /// <summary>
        /// Fills the inside or the outside of a circle, depending on the relation, and then strokes
        /// its outline. The radius is scaled with the x axis only, so the shape stays a circle in
        /// pixels even when the x and y scales differ. Type 1 places the center at (h, k) in graph
        /// units; any other type centers it on the pixel origin.
        /// </summary>
        private void DrawGraphCircle(WPGraphEquationRecordW objGraphEq, bool drawRegion)
		{
			System.Drawing.Pen objPen;
			double dRadius;
			double dHorzCenter;
			double dVertCenter;
			int hRadius;
			int hHorzCenter;
			int hVertCenter;
			int lineWidth;
			int pattern;
			System.Drawing.Rectangle objEllipseRect = default(System.Drawing.Rectangle);
			try
			{
				ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
				dRadius = GetGraphValue(objGraphEq.info.circle.r);
				dHorzCenter = GetGraphValue(objGraphEq.info.circle.h);	
				dVertCenter = GetGraphValue(objGraphEq.info.circle.k);

				// Passing 0 as the origin converts the radius as a length rather than as a
				// position; Abs keeps it positive whatever the sign of the axis scale.
				hRadius = System.Math.Abs(UNITSTOXPIXELS(dRadius, 0));
				if (objGraphEq.info.circle.type == 1)
				{
					hHorzCenter = UNITSTOXPIXELS(dHorzCenter, xOriginInPixels);
					hVertCenter = UNITSTOYPIXELS(dVertCenter, yOriginInPixels);
				}
				else
				{
					hHorzCenter = xOriginInPixels;
					hVertCenter = yOriginInPixels;
				}
				// The outline width is 15 twips, converted to device units through DevConvert.
				lineWidth = (int) objExamViewUtilities.TwipsToDev(15, DevConvert);
				
				pattern = objGraphEq.pattern;
				// The equation's own pattern is kept unless the test below switches the outline to
				// a solid line.
				if (objGraphEq.pattern == GRAPH_SHADE_NONE && objGraphEq.relation == GRAPH_EQ_RELATION_GREATER || objGraphEq.relation == GRAPH_EQ_RELATION_LESS)
				{
					pattern = GRAPH_PATTERN_SOLID;
				}
				
				// This is the bounding square of the circle: for a center at pixel 100 and a
				// radius of 20, X is 80 and Width is 120 - 80 = 40, and the same holds vertically.
				objEllipseRect.X = hHorzCenter - hRadius;
				objEllipseRect.Y = hVertCenter - hRadius;
				objEllipseRect.Width = hHorzCenter + hRadius - objEllipseRect.X;
				objEllipseRect.Height = hVertCenter + hRadius - objEllipseRect.Y;
				
				// Both brushes use the equation's color. The hatch brush has a transparent
				// background so lines beneath stay visible, and the shade value chooses which of
				// the two brushes fills below.
				System.Drawing.Drawing2D.HatchBrush objHatchBrush = new System.Drawing.Drawing2D.HatchBrush(GetHatchStyle(objGraphEq.shade), objExamViewUtilities.ColorIndexToRGB(objGraphEq.color), System.Drawing.Color.Transparent);
				
				System.Drawing.Brush objSolidBrush = new System.Drawing.SolidBrush(objExamViewUtilities.ColorIndexToRGB(objGraphEq.color));
				System.Drawing.Drawing2D.GraphicsPath objGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
				
				// Shading happens only when the caller asks for it and the relation is non-zero;
				// otherwise only the outline is drawn.
				if (drawRegion && objGraphEq.relation != 0)
				{
					objGraphicsPath.AddEllipse(objEllipseRect);
					System.Drawing.Region objEllipseRgn = new System.Drawing.Region(objGraphicsPath);
					
					//create clipping region
                    System.Drawing.Region objClipRgn = new System.Drawing.Region(new System.Drawing.Rectangle() { X = (int)(objGraphRect.left), Y = (int)(objGraphRect.top), Width = (int)(objGraphRect.right), Height = (int)(objGraphRect.bottom) });
					
					// Less relations fill the area outside the circle: the clip becomes the graph
					// rectangle minus the ellipse, and that clip is itself passed to FillRegion as
					// the area to fill.
					if (objGraphEq.relation == GRAPH_EQ_RELATION_LESS || objGraphEq.relation ==	GRAPH_EQ_RELATION_LESSEQUALS)
					{
						objGraphics.Clip = objClipRgn;
						objGraphics.ExcludeClip(objEllipseRgn);
						objGraphics.FillRegion(((objGraphEq.shade != GRAPH_SHADE_SOLID)?objHatchBrush:objSolidBrush), objGraphics.Clip);
						// Setting the clip back to the plain graph rectangle keeps the outline
						// drawn below from being cut away by the excluded ellipse.
						objGraphics.Clip = objClipRgn;
					}
					else
					{
						// Other relations fill the inside of the circle. The narrowed clip is left
						// in place on objGraphics after this method returns.
						objGraphics.IntersectClip(objClipRgn);
						objGraphics.FillEllipse(((objGraphEq.shade != GRAPH_SHADE_SOLID)?objHatchBrush:objSolidBrush), objEllipseRect);
					}
				}
				
				// The outline is stroked in every case and after any fill, so it sits on top of
				// the shading; the pen is disposed right after use.
				objPen = CreateGraphPen(pattern, lineWidth, objGraphEq.color, DevConvert, false);
				objGraphics.DrawEllipse(objPen, objEllipseRect);
				objPen.Dispose();
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Draws a parabola and its shaded side by rewriting it as a single function and passing it
        /// to DrawGraphFuncX or DrawGraphFuncY. Before drawing, the relation on objGraphEq is
        /// swapped for its opposite (less to greater, less-or-equal to greater-or-equal, and back
        /// again) and then restored after the switch; other relation values pass through unchanged.
        /// </summary>
        private void DrawGraphParabola(WPGraphEquationRecordW objGraphEq, bool drawRegion)
		{
			string strFunction;
			int nGraphRelation;
			int nFunctionRelation;
			//functionY^2=functionX, or y^2=x
			//returns the x values for a given y
			
			//For y^2=x function x returns y values
			//   y^2=x                     is the same as:
			//   y^2-x=0
			//        x^2                  is the same as:   x^2-y^2x
			// (y-k)^2-------- + h = y =  ---------- + y^2
			//      4a                        4a
			// (y-k)^2 - 4a(y-h)=0
			// y^2 - 2yk + k^2 - 4ay + 4ah = 0
			// y^2 - 2yk -4ay = -k^2 - 4ah
			// (y^2)1/(4a) - y[(2k+4a)1/(4a)] = (-k^2 - 4ah)1/(4a)
			// x^2/(4a) - y[(2ka+4a^2)/(4a)] = (-k^2 - 4ah)/4a
			// pattern is:  x = y[-(2ka+4a^2)/4a] + (-k^2-4ah)/4a
			// pattern is:  0 = x^2/4a + y[-(ka+ 4a^2)/2a] + (-k^2-4ah)/4a
			// then correct signs
			//--------------------------------------------------------------------
			//For x^2=y function y returns x values
			//   x^2 = y
			//   x^2 - y = 0
			//             y^2          is the same as:       x^2-x^2y^2
			// (x-h)^2-----------  + k = x = --------  + x^2
			//         4a                     4a
			// RULE:  for shade toward vertex flip drawing and shading conditions
			
			try
			{
				nGraphRelation = objGraphEq.relation;
				
				switch (objGraphEq.relation)
				{
					//flip condition
					case GRAPH_EQ_RELATION_LESS:
						nFunctionRelation = GRAPH_EQ_RELATION_GREATER;
						break;
					case GRAPH_EQ_RELATION_LESSEQUALS:
						nFunctionRelation = GRAPH_EQ_RELATION_GREATEREQUALS;
						break;
					case GRAPH_EQ_RELATION_GREATER:
						nFunctionRelation = GRAPH_EQ_RELATION_LESS;
						break;
					case GRAPH_EQ_RELATION_GREATEREQUALS:
						nFunctionRelation = GRAPH_EQ_RELATION_LESSEQUALS;
						break;
					default:
						nFunctionRelation = nGraphRelation;
						break;
				}
				// The swapped relation is written into the record because the record is what the
				// drawing calls receive. An unrecognised parabola type draws nothing, but the
				// relation is still restored afterward.
				objGraphEq.relation = nFunctionRelation;
				//vertical parabolas
				switch (objGraphEq.info.parabola.type)
				{
					case GRAPH_EQ_PARABOLA_CENTEREDX:  //y^2=x
						// The coefficient a is inserted in parentheses so a negative value stays
						// grouped: for a = -2 the text is y^2/(4*(-2)), which gives x = -2 at y =
						// 4.
						strFunction = string.Format("y^2/(4*({0}))", objGraphEq.info.parabola.a);
						// This form gives x in terms of y, so it goes to the y-sampling drawer;
						// the x^2 forms below use DrawGraphFuncX.
						DrawGraphFuncY(objGraphEq, strFunction, true);
						break;
					case GRAPH_EQ_PARABOLA_CENTEREDY:  //x^2=y
						strFunction = string.Format("x^2/(4*({0}))", objGraphEq.info.parabola.a);
						DrawGraphFuncX(objGraphEq, strFunction, true);
						break;
					case GRAPH_EQ_PARABOLA_OFFSETX:  //(y-k)^2=x-h
						// Offsets are wrapped in parentheses as well: for k = 1, a = 0.5 and h = 3
						// the text is ((y-(1))^2)/(4*(0.5))+(3), so at y = 3 the curve is at x =
						// 4/2 + 3 = 5.
						strFunction = string.Format("((y-({0}))^2)/(4*({1}))+({2})", objGraphEq.info.parabola.k, objGraphEq.info.parabola.a, objGraphEq.info.parabola.h);
						DrawGraphFuncY(objGraphEq, strFunction, true);
						break;
					case GRAPH_EQ_PARABOLA_OFFSETY:  //(x-h)^2=y-k
						strFunction = string.Format("((x-({0}))^2)/(4*({1}))+({2})", objGraphEq.info.parabola.h, objGraphEq.info.parabola.a, objGraphEq.info.parabola.k);
						DrawGraphFuncX(objGraphEq, strFunction, true);
						break;
				}
				//switch back to previous setting
				objGraphEq.relation = nGraphRelation;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Shades the hyperbola's region first, using GetGraphRegionHyperbola and FillGraphRegion,
        /// and then draws both branches over it. Each branch is one function string, and the second
        /// is the first with a leading minus sign, so the two branches mirror each other.
        /// </summary>
        private void DrawGraphHyperbola(WPGraphEquationRecordW objGraphEq, bool drawRegion)
		{
            // hyperbola =  b^2(x-h)^2 - a^2(y-k)^2 = a^2b^2
			System.Drawing.Region objTopRgn = new System.Drawing.Region();
			string strTopFunction;
			string strBottomFunction;
			ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
			try
			{
				// Shading needs drawRegion to be set and a non-zero relation; a null region from
				// the builder is skipped.
				if (drawRegion && objGraphEq.relation != 0)
				{
					objTopRgn = GetGraphRegionHyperbola(objGraphEq);
					if (null != objTopRgn)
					{
						FillGraphRegion(objTopRgn, objGraphEq.shade, objExamViewUtilities.ColorIndexToRGB(objGraphEq.color));
					}
				}
				//Hyperbolas
				switch (objGraphEq.info.hyperbola.type)
				{
					case GRAPH_EQ_HYPERBOLA_CENTEREDX:
						//(x^2/a^2)-(y^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+(y^2/(({1})^2))))", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.b);
						strBottomFunction = "-" + strTopFunction;
						DrawGraphFuncY(objGraphEq, strTopFunction, false);
						DrawGraphFuncY(objGraphEq, strBottomFunction, false);
						break;
					case GRAPH_EQ_HYPERBOLA_CENTEREDY:
						//(y^2/a^2)-(x^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+(x^2/(({1})^2))))", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.b);
						strBottomFunction = "-" + strTopFunction;
						DrawGraphFuncX(objGraphEq, strTopFunction, false);
						DrawGraphFuncX(objGraphEq, strBottomFunction, false);
						break;
					case GRAPH_EQ_HYPERBOLA_OFFSETX:
						//((y-k)^2/a^2)-((x-h)^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+((y-({1}))^2/(({2})^2))))+{3}", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.k, objGraphEq.info.hyperbola.b, objGraphEq.info.hyperbola.h);
						strBottomFunction = "-" + strTopFunction;
						DrawGraphFuncY(objGraphEq, strTopFunction, false);
						DrawGraphFuncY(objGraphEq, strBottomFunction, false);
						break;
					case GRAPH_EQ_HYPERBOLA_OFFSETY:
						//((x-h)^2/a^2)-((y-k)^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+((x-({1}))^2/(({2})^2))))+{3}", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.h, objGraphEq.info.hyperbola.b, objGraphEq.info.hyperbola.k);
						strBottomFunction = "-" + strTopFunction;
						DrawGraphFuncX(objGraphEq, strTopFunction, false);
						DrawGraphFuncX(objGraphEq, strBottomFunction, false);
						break;
				}
				objExamViewUtilities.Dispose();
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Shades the overlap of the equations selected by
        /// objGraphEq.info.compound.includeEquation. It starts from a rectangle built from
        /// objclipRect and intersects each selected equation's region into it in turn. An equation
        /// whose type has no builder here, or whose builder returns null (for example for relation
        /// 0), leaves the region unchanged, so with nothing selected the whole starting rectangle
        /// is filled.
        /// </summary>
        private void DrawGraphCompound(ExamViewGraph objGraph, WPGraphEquationRecordW objGraphEq)
		{
			WPGraphEquationRecordW objSingleGraphEq = new WPGraphEquationRecordW();
			System.Drawing.Region objCompoundRgn = null;
			System.Drawing.Region objMultRgn;
			int i;
			
			try
			{
				ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
				
				//create clipping region
                objCompoundRgn = new System.Drawing.Region(new System.Drawing.Rectangle((int)(objclipRect.left), (int)(objclipRect.top), (int)(objclipRect.right), (int)(objclipRect.bottom)));
				if (objCompoundRgn != null)
				{
					// Only indexes below objGraph.numEquations are checked, and includeEquation
					// must have at least that many entries.
					for (i = 0; i < objGraph.numEquations; i++)
					{
						if (objGraphEq.info.compound.includeEquation[i])
						{
							objMultRgn = null;
							// The record from wpEq is used directly, so the parabola and hyperbola
							// builders briefly change its relation field while computing its
							// region.
							objSingleGraphEq = objGraph.wpEq[i];
							if (objSingleGraphEq != null)
							{
								switch (objSingleGraphEq.equationType)
								{
									case GRAPH_EQ_FUNCX:  //function X
										objMultRgn = GetGraphRegionFuncX(objSingleGraphEq, objSingleGraphEq.info.function.f);
										break;
									case GRAPH_EQ_FUNCY:  //function Y
										objMultRgn = GetGraphRegionFuncY(objSingleGraphEq, objSingleGraphEq.info.function.f);
										break;
									case GRAPH_EQ_PARABOLA:  //PARABOLA
										objMultRgn = GetGraphRegionParabola(objSingleGraphEq);
										break;
									case GRAPH_EQ_CIRCLE:  //CIRCLE
										objMultRgn = GetGraphRegionCircle(objSingleGraphEq);
										break;
									case GRAPH_EQ_ELLIPSE:  //ELLIPSE
										objMultRgn = GetGraphRegionEllipse(objSingleGraphEq);
										break;
									case GRAPH_EQ_HYPERBOLA:  //HYPERBOLA
										objMultRgn = GetGraphRegionHyperbola(objSingleGraphEq);
										break;
								}
							}
							if (objMultRgn != null)
							{
								// Intersect changes objCompoundRgn in place. For example, two
								// selected circles with greater relations leave the lens where
								// both discs overlap.
								objCompoundRgn.Intersect(objMultRgn);
							}
						}
					} //for the num equations
					if (null != objCompoundRgn)
					{
						// The fill uses the compound record's own shade and color, not those of
						// the member equations.
						FillGraphRegion(objCompoundRgn, objGraphEq.shade, objExamViewUtilities.ColorIndexToRGB(objGraphEq.color));
					}
				}
				objExamViewUtilities.Dispose();
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Fills a region with a brush chosen by graphShade and disposes the brush afterward.
        /// GRAPH_SHADE_NONE uses a transparent solid brush, so the fill leaves no visible mark.
        /// GRAPH_SHADE_SOLID uses the plain color, and any other value maps to a hatch style
        /// through GetHatchStyle on a transparent background.
        /// </summary>
        private void FillGraphRegion(System.Drawing.Region objRgn, int graphShade, System.Drawing.Color color)
		{
			//custom filled region
			System.Drawing.Brush objBrush = null;
			switch (graphShade)
			{
				case GRAPH_SHADE_NONE: //transparent or no shade
					objBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Transparent);
					break;
				case GRAPH_SHADE_SOLID: //solid
					objBrush = new System.Drawing.SolidBrush(color);
					break;
				default:
					objBrush = new System.Drawing.Drawing2D.HatchBrush(GetHatchStyle(graphShade), color, System.Drawing.Color.Transparent);
					break;
			}
			objGraphics.FillRegion(objBrush, objRgn);
			objBrush.Dispose();
		}

        /// <summary>
        /// Builds the region on one side of y = f(x) by sampling the function across its domain and
        /// closing the curve against the top or bottom edge of objclipRect. CreateGraphPolygonRgn
        /// then turns the points into polygons. Returns null when the relation is zero.
        /// </summary>
        private System.Drawing.Region GetGraphRegionFuncX(WPGraphEquationRecordW objGraphEq, string function)
		{
            // Y = f(x)
			double minX;
			double maxX;
			int numPoints;
			int nLimitY;
			int counter;
			double xIncrement;
			System.Drawing.Region objPolygonRgn;
			double prevXPt = default(double);
			double ptY;
			double ptX;
			double xValue;
            System.Drawing.Point[] objPoints;
			
			try
			{
				if (objGraphEq.relation == 0)
				{
					return null;
				}
				// validate values
				minX = GetGraphValue(objGraphEq.minDomain);//empty domain values (means function has no x limits
				// The domain is clamped to the visible range minXUnit to maxXUnit, so every sample
				// falls on screen; a domain narrower than the screen is kept as it is.
				if (minX < minXUnit)
				{
					minX = minXUnit;
				}
				maxX = GetGraphValue(objGraphEq.maxDomain);
				if (maxX > maxXUnit)
				{
					maxX = maxXUnit;
				}
				
				// drawingSpeed is the number of steps. Samples go in indexes 0 to numPoints, and
				// the slots after them hold the closing points.
				numPoints = objGraphEq.drawingSpeed;
				//create this variable in this function so that another function can use this function without interference.
				objPoints = new System.Drawing.Point[numPoints + 5];
				
				// Example: a domain of -10 to 10 with drawingSpeed 100 gives steps of 0.2 and 101
				// samples.
				xIncrement = (maxX - minX) / numPoints;
				
				//when math function has a zero in its domain it becomes invalid
				if (minX < 0 && maxX > 0)
				{
					prevXPt = -2147483647; //impossible
				}
				else
				{
					prevXPt = 2147483647; //impossible
				}
				
				ptX = minX;
				for (counter = 0; counter <= numPoints; counter++)
				{
					// The first sample that steps from negative to positive x is evaluated at
					// exactly 0 instead, so the curve passes through x = 0. For example, with minX
					// -1 and a step of 0.3, the samples -1, -0.7, -0.4 and -0.1 are followed by 0
					// rather than 0.2, and ptX then goes on from 0.2 to 0.5.
					if (ptX > 0 && prevXPt < 0)
					{
						xValue = 0;
					}
					else
					{
						xValue = ptX;
					}
					// The variable is set on the shared objWPEQParse before each evaluation.
					objWPEQParse.SetVariableValue("x", xValue);
					
					// Only the first sample passes the function text, through GetGraphValue. Later
					// samples call GetNextGraphValue, which takes no expression, so they depend on
					// that first call and on the x value just set.
					if (counter == 0)
					{
						ptY = GetGraphValue(function);
					}
					else
					{
						ptY = GetNextGraphValue();
					}
					// functionOutOfRange is a shared field set during evaluation. An out-of-range
					// sample gets -2147483647 for both coordinates, and CreateGraphPolygonRgn
					// treats that as a break between polygons.
					if (functionOutOfRange == true)
					{
						objPoints[counter].X = -2147483647;
						objPoints[counter].Y = -2147483647;
					}
					else
					{
						// The plotted x is xValue, so a sample replaced by zero sits at x = 0 on
						// screen.
						objPoints[counter].X = UNITSTOXPIXELS(xValue, xOriginInPixels);
						objPoints[counter].Y = UNITSTOYPIXELS(ptY, yOriginInPixels);
					}
					
					prevXPt = ptX;
					ptX = ptX + xIncrement;
				}
				// Less relations close the shape against the top edge of objclipRect; all other
				// relations close it against the bottom edge.
				if (objGraphEq.relation == GRAPH_EQ_RELATION_LESS || objGraphEq.relation ==	GRAPH_EQ_RELATION_LESSEQUALS)
				{
					nLimitY = (int) (objclipRect.top);
				}
				else
				{
					nLimitY = (int) (objclipRect.bottom);
				}
				//make first and last point the screen limit
				objPoints[numPoints + 1].X = objPoints[numPoints ].X; //make second one first and last point
				objPoints[numPoints + 1].Y = nLimitY;
				objPoints[numPoints + 2].X = objPoints[0].X; //set next to first point for a clean polygon
				objPoints[numPoints + 2].Y = nLimitY;
				//set last point to last point as expected
				objPoints[numPoints + 3].X = objPoints[0].X;
				objPoints[numPoints + 3].Y = objPoints[0].Y;
				
				// The count numPoints + 4 covers the samples plus the three closing points. A real
				// yRegion with a sentinel xRegion makes the builder close every run along the
				// horizontal line y = nLimitY.
				objPolygonRgn = CreateGraphPolygonRgn(objPoints, numPoints + 4, 1, -2147483647, nLimitY);
				return objPolygonRgn;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Mirrors GetGraphRegionFuncX with the axes swapped. It samples x = f(y) over the y
        /// domain, clamped to minYUnit to maxYUnit, and closes each run against the right edge of
        /// objclipRect for less relations or against the left edge otherwise. Returns null when the
        /// relation is zero.
        /// </summary>
        private System.Drawing.Region GetGraphRegionFuncY(WPGraphEquationRecordW objGraphEq, string function)
		{
            // X = f(y)
			double minY;
			double maxY;
			int numPoints;
			int nLimitX;
			int counter;
			double yIncrement;
			System.Drawing.Region objPolygonRgn;
			double prevYPt = default(double);
			double ptX;
			double ptY;
			double yValue;
			System.Drawing.Point[] objPoints;
			
			try
			{
				if (objGraphEq.relation == 0)
				{
					return null;
				}
				// validate values
				minY = GetGraphValue(objGraphEq.minDomain);//empty domain values (means function has no x limits
				if (minY < minYUnit)
				{
					minY = minYUnit;
				}
				maxY = GetGraphValue(objGraphEq.maxDomain);
				if (maxY > maxYUnit)
				{
					maxY = maxYUnit;
				}
				
				numPoints = objGraphEq.drawingSpeed;
				//create this variable in this function so that another function can use this function without interference.
				objPoints = new System.Drawing.Point[numPoints + 5];
				
				yIncrement = (maxY - minY) / numPoints;
				
				//when math function has a zero in its domain it becomes invalid
				if (minY < 0 && maxY > 0)
				{
					//impossible value that can't be reached during equation calulation with y=0
					prevYPt = -2147483647;
				}
				else
				{
					//for(equations with non-zero domains)
					prevYPt = 2147483647;
				}
				
				ptY = minY;
				for (counter = 0; counter <= numPoints; counter++)
				{
					// This is the same zero substitution as in the x version: the first sample
					// that crosses from negative to positive y is evaluated at y = 0.
					if (ptY > 0 && prevYPt < 0)
					{
						yValue = 0;
					}
					else
					{
						yValue = ptY;
					}
					objWPEQParse.SetVariableValue("y", yValue);
					if (counter == 0)
					{
						ptX = GetGraphValue(function);
					}
					else
					{
						ptX = GetNextGraphValue();
					}
					if (functionOutOfRange == true)
					{
						objPoints[counter].X = -2147483647;
						objPoints[counter].Y = -2147483647;
					}
					else
					{
						objPoints[counter].X = UNITSTOXPIXELS(ptX, xOriginInPixels);
						objPoints[counter].Y = UNITSTOYPIXELS(yValue, yOriginInPixels);
					}
					
					prevYPt = ptY;
					ptY = ptY + yIncrement;
				}
				if (objGraphEq.relation == GRAPH_EQ_RELATION_LESS || objGraphEq.relation ==	GRAPH_EQ_RELATION_LESSEQUALS)
				{
					nLimitX = (int) (objclipRect.right);
				}
				else
				{
					nLimitX = (int) (objclipRect.left);
				}
				//make first and last point the screen limit
				objPoints[numPoints + 1].Y = objPoints[numPoints ].Y; //make second one first and last point
				objPoints[numPoints + 1].X = nLimitX;
				objPoints[numPoints + 2].Y = objPoints[0].Y; //set next to first point for a clean polygon
				objPoints[numPoints + 2].X = nLimitX;
				//set last point to last point as expected
				objPoints[numPoints + 3].Y = objPoints[0].Y;
				objPoints[numPoints + 3].X = objPoints[0].X;
				
				// Here xRegion is real and yRegion is the sentinel, so runs are closed along the
				// vertical line x = nLimitX.
				objPolygonRgn = CreateGraphPolygonRgn(objPoints, numPoints + 4, 1, nLimitX, -2147483647);
				return objPolygonRgn;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Region counterpart of DrawGraphParabola. The relation on the record is swapped to its
        /// opposite, the parabola is rewritten as one function string and sampled by
        /// GetGraphRegionFuncX or GetGraphRegionFuncY, and the original relation is written back
        /// before returning. Returns null for relation 0 or for an unrecognised parabola type.
        /// </summary>
        private System.Drawing.Region GetGraphRegionParabola(WPGraphEquationRecordW objGraphEq)
		{
			System.Drawing.Region rgnGraph;
			string strFunction;
			int nGraphRelation;
			int nFunctionRelation;
			
			try
			{
				if (objGraphEq.relation == 0)
				{
					return null;
				}
				nGraphRelation = objGraphEq.relation;
				
				switch (objGraphEq.relation)
				{
					//flip condition
					case GRAPH_EQ_RELATION_LESS:
						nFunctionRelation = GRAPH_EQ_RELATION_GREATER;
						break;
					case GRAPH_EQ_RELATION_LESSEQUALS:
						nFunctionRelation = GRAPH_EQ_RELATION_GREATEREQUALS;
						break;
					case GRAPH_EQ_RELATION_GREATER:
						nFunctionRelation = GRAPH_EQ_RELATION_LESS;
						break;
					case GRAPH_EQ_RELATION_GREATEREQUALS:
						nFunctionRelation = GRAPH_EQ_RELATION_LESSEQUALS;
						break;
					default:
						nFunctionRelation = nGraphRelation;
						break;
				}
				
				//set it so it always draws the opposite relation
				objGraphEq.relation = nFunctionRelation;
				//vertical parabolas
				switch (objGraphEq.info.parabola.type)
				{
					case GRAPH_EQ_PARABOLA_CENTEREDX:  //y^2=x
						strFunction = string.Format("y^2/(4*({0}))", objGraphEq.info.parabola.a);
						rgnGraph = GetGraphRegionFuncY(objGraphEq, strFunction);
						break;
					case GRAPH_EQ_PARABOLA_CENTEREDY:  //x^2=y
						strFunction = string.Format("x^2/(4*({0}))", objGraphEq.info.parabola.a);
						rgnGraph = GetGraphRegionFuncX(objGraphEq, strFunction);
						break;
					case GRAPH_EQ_PARABOLA_OFFSETX:  //(y-k)^2=x-h
						strFunction = string.Format("((y-({0}))^2)/(4*({1}))+({2})", objGraphEq.info.parabola.k, objGraphEq.info.parabola.a, objGraphEq.info.parabola.h);
						rgnGraph = GetGraphRegionFuncY(objGraphEq, strFunction);
						break;
					case GRAPH_EQ_PARABOLA_OFFSETY:  //(x-h)^2=y-k
						strFunction = string.Format("((x-({0}))^2)/(4*({1}))+({2})", objGraphEq.info.parabola.h, objGraphEq.info.parabola.a, objGraphEq.info.parabola.k);
						rgnGraph = GetGraphRegionFuncX(objGraphEq, strFunction);
						break;
					default:
						rgnGraph = null;
						break;
				}
				//switch back to previous setting
				objGraphEq.relation = nGraphRelation;
				
				return rgnGraph;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Region for a circle inequality, built from the same bounding square as DrawGraphCircle
        /// and limited to objGraphRect. Returns null for relation 0.
        /// </summary>
        private System.Drawing.Region GetGraphRegionCircle(WPGraphEquationRecordW objGraphEq)
		{
			System.Drawing.Region rgnEllipse;
			System.Drawing.Region rgnClip;
			double dRadius;
			double dHorzCenter;
			double dVertCenter;
			int hRadius;
			int hHorzCenter;
			int hVertCenter;
			System.Drawing.Rectangle objEllipseRect = default(System.Drawing.Rectangle);
			
			try
			{
				rgnEllipse = null;
				rgnClip = null;
				ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
				if (objGraphEq.relation == 0)
				{
					return null;
				}
				dRadius = GetGraphValue(objGraphEq.info.circle.r);
				dHorzCenter = GetGraphValue(objGraphEq.info.circle.h);
				dVertCenter = GetGraphValue(objGraphEq.info.circle.k);
				
				// As in DrawGraphCircle, the radius is converted with the x scale only and made
				// positive.
				hRadius = System.Math.Abs(UNITSTOXPIXELS(dRadius, 0));
				if (objGraphEq.info.circle.type == 1)
				{
					//extra arguments are multiplied to normal coordinates
					//cause the equation data stays in real units
					hHorzCenter = UNITSTOXPIXELS((double) dHorzCenter, xOriginInPixels);
					hVertCenter = UNITSTOYPIXELS(dVertCenter, yOriginInPixels);
				}
				else
				{
					hHorzCenter = xOriginInPixels;
					hVertCenter = yOriginInPixels;
				}
				
				objEllipseRect.X = hHorzCenter - hRadius;
				objEllipseRect.Y = hVertCenter - hRadius;
				objEllipseRect.Width = hHorzCenter + hRadius - objEllipseRect.X;
				objEllipseRect.Height = hVertCenter + hRadius - objEllipseRect.Y;
				System.Drawing.Drawing2D.GraphicsPath objGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
				objGraphicsPath.AddEllipse(objEllipseRect);
                rgnEllipse = new System.Drawing.Region(objGraphicsPath);
				objGraphicsPath.Dispose();
				
				if (rgnEllipse != null)
				{
					//restrict to screen size
                    rgnClip = new System.Drawing.Region(new System.Drawing.Rectangle() { X = (int)(objGraphRect.left), Y = (int)(objGraphRect.top), Width = (int)(objGraphRect.right), Height = (int)(objGraphRect.bottom) });
					if (null != rgnClip)
					{
						// For less relations, Xor with the circle removes the disc from the graph
						// rectangle and leaves the outside; other relations keep only the part of
						// the rectangle inside the circle.
						if (objGraphEq.relation == GRAPH_EQ_RELATION_LESS || objGraphEq.relation ==	GRAPH_EQ_RELATION_LESSEQUALS)
						{
							rgnClip.Xor(rgnEllipse);
						}
						else
						{
							rgnClip.Intersect(rgnEllipse);
						}
					}
				}
				//ellipse rgn not needed anymore cause it was restricted to the screen size above
				rgnEllipse.Dispose();
				return rgnClip;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Same as the circle region but with separate semi-axes: a is scaled on the x axis and b
        /// on the y axis. For example, a = 3 and b = 2 give a box 6 units wide and 4 units high
        /// around the center. Returns null for relation 0.
        /// </summary>
        private System.Drawing.Region GetGraphRegionEllipse(WPGraphEquationRecordW objGraphEq)
		{
			System.Drawing.Region rgnEllipse;
			System.Drawing.Region rgnClip;
			double dHSemiAxis;
			double dVSemiAxis;
			double dHorzCenter;
			double dVertCenter;
			int hHSemiAxis;
			int hVSemiAxis;
			int hHorzCenter;
			int hVertCenter;
			System.Drawing.Rectangle objEllipseRect = default(System.Drawing.Rectangle);
			
			try
			{
				rgnEllipse = null;
				rgnClip = null;
				ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
				if (objGraphEq.relation == 0)
				{
					return null;
				}
				dHSemiAxis = GetGraphValue(objGraphEq.info.ellipse.a);
				dVSemiAxis = GetGraphValue(objGraphEq.info.ellipse.b);
				dHorzCenter = GetGraphValue(objGraphEq.info.ellipse.h);
				dVertCenter = GetGraphValue(objGraphEq.info.ellipse.k);
				
				// Converting with origin 0 gives lengths rather than positions, and Abs keeps them
				// positive.
				hHSemiAxis = System.Math.Abs(UNITSTOXPIXELS(dHSemiAxis, 0));
				hVSemiAxis = System.Math.Abs(UNITSTOYPIXELS(dVSemiAxis, 0));
				
				if (objGraphEq.info.ellipse.type == 1)
				{
					//extra arguments are multiplied to normal coordinates
					//cause the equation data stays in real units
					hHorzCenter = UNITSTOXPIXELS(dHorzCenter, xOriginInPixels);
					hVertCenter = UNITSTOYPIXELS(dVertCenter, yOriginInPixels);
				}
				else
				{
					hHorzCenter = xOriginInPixels;
					hVertCenter = yOriginInPixels;
				}
				
				objEllipseRect.X = hHorzCenter - hHSemiAxis;
				objEllipseRect.Y = hVertCenter - hVSemiAxis;
				objEllipseRect.Width = hHorzCenter + hHSemiAxis - objEllipseRect.X;
				objEllipseRect.Height = hVertCenter + hVSemiAxis - objEllipseRect.Y;
				System.Drawing.Drawing2D.GraphicsPath objGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
				objGraphicsPath.AddEllipse(objEllipseRect);
                rgnEllipse = new System.Drawing.Region(objGraphicsPath);
				objGraphicsPath.Dispose();
				
				if (rgnEllipse != null)
				{
	                rgnClip = new System.Drawing.Region(new System.Drawing.Rectangle() { X = (int)(objGraphRect.left), Y = (int)(objGraphRect.top), Width = (int)(objGraphRect.right), Height = (int)(objGraphRect.bottom) });
					if (objGraphEq.relation == GRAPH_EQ_RELATION_LESS || objGraphEq.relation ==	GRAPH_EQ_RELATION_LESSEQUALS)
					{
						rgnClip.Xor(rgnEllipse);
					}
					else
					{
						rgnClip.Intersect(rgnEllipse);
					}
				}
				rgnEllipse.Dispose();
				return rgnClip;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Builds the region for a hyperbola inequality from two function regions, one per branch,
        /// and combines them into one. The first branch uses the record's own relation. The second
        /// branch is the mirror of the first, so it is built with an opposite relation to shade the
        /// mirrored side. Returns null for relation 0 or for an unrecognised hyperbola type.
        /// </summary>
        private System.Drawing.Region GetGraphRegionHyperbola(WPGraphEquationRecordW objGraphEq)
		{
            // hyperbola =  b^2(x-h)^2 - a^2(y-k)^2 = a^2b^2
			System.Drawing.Region objTopRgn = null;
			System.Drawing.Region objBottomRgn = null;
			string strTopFunction;
			string strBottomFunction;
			int nGraphRelation;
			int nFunctionRelation;
			
			try
			{
				if (objGraphEq.relation == 0)
				{
					return null;
				}
				nGraphRelation = objGraphEq.relation;
				// Greater relations map to LESS, and every other non-zero relation, including both
				// less forms, maps to GREATER; the strict and or-equal forms are not kept apart
				// here.
				switch (objGraphEq.relation)
				{
					//flip condition
					case GRAPH_EQ_RELATION_GREATER:
					case GRAPH_EQ_RELATION_GREATEREQUALS:
						nFunctionRelation = GRAPH_EQ_RELATION_LESS;
						break;
					default:
						nFunctionRelation = GRAPH_EQ_RELATION_GREATER;
						break;
				}
				//Hyperbolas
				switch (objGraphEq.info.hyperbola.type)
				{
					case GRAPH_EQ_HYPERBOLA_CENTEREDX:
						//(x^2/a^2)-(y^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+(y^2/(({1})^2))))", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.b);
						strBottomFunction = "-" + strTopFunction;
						
						objTopRgn = GetGraphRegionFuncY(objGraphEq, strTopFunction);
						// The second branch is built only if the first one produced a region. The
						// record's relation is swapped just for that call and restored right after
						// it.
						if (null != objTopRgn)
						{
							//force it to use the opposite equation
							objGraphEq.relation = nFunctionRelation;
							objBottomRgn = GetGraphRegionFuncY(objGraphEq, strBottomFunction);
							objGraphEq.relation = nGraphRelation;
						}
						break;
					case GRAPH_EQ_HYPERBOLA_CENTEREDY:
						//(y^2/a^2)-(x^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+(x^2/(({1})^2))))", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.b);
						strBottomFunction = "-" + strTopFunction;
						
						objTopRgn = GetGraphRegionFuncX(objGraphEq, strTopFunction);
						if (null != objTopRgn)
						{
							objGraphEq.relation = nFunctionRelation;
							objBottomRgn = GetGraphRegionFuncX(objGraphEq, strBottomFunction);
							objGraphEq.relation = nGraphRelation;
						}
						break;
					case GRAPH_EQ_HYPERBOLA_OFFSETX:
						//((y-k)^2/a^2)-((x-h)^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+((y-({1}))^2/(({2})^2))))+{3}", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.k, objGraphEq.info.hyperbola.b, objGraphEq.info.hyperbola.h);
						strBottomFunction = "-" + strTopFunction;
						
						objTopRgn = GetGraphRegionFuncY(objGraphEq, strTopFunction);
						if (null != objTopRgn)
						{
							objGraphEq.relation = nFunctionRelation;
							objBottomRgn = GetGraphRegionFuncY(objGraphEq, strBottomFunction);
							objGraphEq.relation = nGraphRelation;
						}
						break;
					case GRAPH_EQ_HYPERBOLA_OFFSETY:
						//((x-h)^2/a^2)-((y-k)^2/b^2)=1
						strTopFunction = string.Format("sqr(({0})^2*(1+((x-({1}))^2/(({2})^2))))+{3}", objGraphEq.info.hyperbola.a, objGraphEq.info.hyperbola.h, objGraphEq.info.hyperbola.b, objGraphEq.info.hyperbola.k);
						strBottomFunction = "-" + strTopFunction;
						
						objTopRgn = GetGraphRegionFuncX(objGraphEq, strTopFunction);
						if (null != objTopRgn)
						{
							objGraphEq.relation = nFunctionRelation;
							objBottomRgn = GetGraphRegionFuncX(objGraphEq, strBottomFunction);
							objGraphEq.relation = nGraphRelation;
						}
						break;
				}
				// Less relations join the two branch regions with Union, so both separate shaded
				// areas appear; other relations keep only their overlap through Intersect. If
				// either branch is null, the first branch's region is returned as it is, and it
				// may itself be null.
				if (null != objTopRgn && null != objBottomRgn)
				{
					if (objGraphEq.relation == GRAPH_EQ_RELATION_LESS || objGraphEq.relation ==	GRAPH_EQ_RELATION_LESSEQUALS)
					{
						objTopRgn.Union(objBottomRgn); //to allow separate shaded regions of the hyperbolas
					}
					else
					{
						objTopRgn.Intersect(objBottomRgn); //to allow separate shaded regions of the hyperbolas
					}
				}
				return objTopRgn;
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}

        /// <summary>
        /// Turns a list of screen points into a filled Region. Points are walked in order and
        /// grouped into runs of valid points; a point whose X is -2147483647, or reaching index
        /// numPoints - 3, ends the current run. Each run is closed with three extra points, along y
        /// = yRegion when yRegion is set and otherwise along x = xRegion, then made into a polygon
        /// and unioned into the result. Returns null when no run holds a valid point.
        /// </summary>
        private System.Drawing.Region CreateGraphPolygonRgn(System.Drawing.Point[] objPoints, int numPoints, int method, int xRegion, int yRegion)
		{
			int loopCount;
			int startIndex;
			int indexLength;
			int nTotalIndexes;
			System.Drawing.Region objRgn;
			System.Drawing.Region objTmpGraphRgn;
			bool bFirstRun = true;
			
			//border colors could effect shaded region so adjusted to entire clipping region
			int graphBorderLeft;
			int graphBorderRight;
			int graphBorderTop;
			int graphBorderBottom;
			
			objTmpGraphRgn = null;
			objRgn = null;
			
			// Valid points are clamped to the graph rectangle widened by GRAPH_SHAPE_UNITBLOCKS on
			// each side, so far-off values are pulled in to just beyond the graph edges and
			// polygon edges stay outside the visible rectangle.
			graphBorderLeft = (int) objGraphRect.left - GRAPH_SHAPE_UNITBLOCKS;
			graphBorderRight = (int) objGraphRect.right + GRAPH_SHAPE_UNITBLOCKS;
			graphBorderTop = (int) objGraphRect.top - GRAPH_SHAPE_UNITBLOCKS;
			graphBorderBottom = (int) objGraphRect.bottom + GRAPH_SHAPE_UNITBLOCKS;
			
			//add 3 spaces to the points array for screen-size polygons
			System.Drawing.Point[] objPointsTmp;
			// tmpPoints has three spare slots past numPoints. Each closing step saves the three
			// points it overwrites in those slots, so they can be put back afterward.
			System.Drawing.Point[] tmpPoints = new System.Drawing.Point[numPoints + 3];
			objPointsTmp = new System.Drawing.Point[numPoints];
			System.Array.Copy(objPoints, objPointsTmp, numPoints); //take the polygon points passed in subroutine
			System.Array.Copy(objPointsTmp, tmpPoints, numPoints); //put into temp array
			System.Array.Clear(objPointsTmp, 0, numPoints); //restore emptied polygon points structure
			
			indexLength = 0;
			startIndex = -1;
			//Put in boundaries
			for (loopCount = 0; loopCount <= numPoints - 3; loopCount++)
			{
				//add points from x 0 to the screen limit
				objTmpGraphRgn = null;
				//add the three more points to the point array for a screen limit polygon
				if (loopCount == numPoints - 3 || tmpPoints[loopCount].X == -2147483647)
				{ //found an invalid x value
					if (System.Convert.ToBoolean(indexLength))
					{ //save value
						// The closing points go directly after the run: for a run of length L from
						// startIndex, indexes startIndex + L to startIndex + L + 2 get (last X,
						// limit), (first X, limit) and the first point again.
						nTotalIndexes = startIndex + indexLength;
						tmpPoints[numPoints] = tmpPoints[nTotalIndexes];
						tmpPoints[numPoints + 1] = tmpPoints[nTotalIndexes + 1];
						tmpPoints[numPoints + 2] = tmpPoints[nTotalIndexes + 2];
						if (yRegion != -2147483647)
						{
							// A horizontal close at y = yRegion, used by the y = f(x) builder.
							tmpPoints[nTotalIndexes].X = tmpPoints[nTotalIndexes - 1].X;
							tmpPoints[nTotalIndexes].Y = yRegion;
							tmpPoints[nTotalIndexes + 1].X = tmpPoints[startIndex].X;
							tmpPoints[nTotalIndexes + 1].Y = yRegion;
							tmpPoints[nTotalIndexes + 2].X = tmpPoints[startIndex].X;
							tmpPoints[nTotalIndexes + 2].Y = tmpPoints[startIndex].Y;
						}
						else
						{
							// A vertical close at x = xRegion, used by the x = f(y) builder.
							tmpPoints[nTotalIndexes].Y = tmpPoints[nTotalIndexes - 1].Y;
							tmpPoints[nTotalIndexes].X = xRegion;
							tmpPoints[nTotalIndexes + 1].Y = tmpPoints[startIndex].Y;
							tmpPoints[nTotalIndexes + 1].X = xRegion;
							tmpPoints[nTotalIndexes + 2].Y = tmpPoints[startIndex].Y;
							tmpPoints[nTotalIndexes + 2].X = tmpPoints[startIndex].X;
						}
						// The run and its three closing points are copied out together, so a run
						// of two samples becomes a five-point polygon.
						indexLength = indexLength + 3;
						System.Drawing.Point[] newPointsArray = new System.Drawing.Point[indexLength];
						System.Array.Copy(tmpPoints, startIndex, newPointsArray, 0, indexLength);
						System.Drawing.Drawing2D.GraphicsPath objGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
						objGraphicsPath.AddPolygon(newPointsArray);
						objTmpGraphRgn = new System.Drawing.Region(objGraphicsPath);
						objGraphicsPath.Dispose();
						// Restoring the saved points matters because the closing slots may hold
						// samples of the next run, which later iterations read.
						tmpPoints[nTotalIndexes] = tmpPoints[numPoints];
						tmpPoints[nTotalIndexes + 1] = tmpPoints[numPoints + 1];
						tmpPoints[nTotalIndexes + 2] = tmpPoints[numPoints + 2];
					}
					startIndex = -1;
					indexLength = 0;
				}
				else
				{
					if (tmpPoints[loopCount].X < graphBorderLeft)
					{
						tmpPoints[loopCount].X = graphBorderLeft;
					}
					else if (tmpPoints[loopCount].X > graphBorderRight)
					{
						tmpPoints[loopCount].X = graphBorderRight;
					}
					if (tmpPoints[loopCount].Y < graphBorderTop)
					{
						tmpPoints[loopCount].Y = graphBorderTop;
					}
					else if (tmpPoints[loopCount].Y > graphBorderBottom)
					{
						tmpPoints[loopCount].Y = graphBorderBottom;
					}
					// A new run starts at the first valid point after a break, and indexLength
					// counts its points.
					if (startIndex < 0)
					{
						startIndex = loopCount; //always fetches first index of a valid point
						indexLength = 0;
					}
					indexLength = indexLength + 1;
				}
				
				if (objTmpGraphRgn != null)
				{
					// The first region becomes the result itself; later regions are merged into it
					// and then disposed.
					if (bFirstRun)
					{
						objRgn = objTmpGraphRgn;
						bFirstRun = false;
					}
					else
					{
						objRgn.Union(objTmpGraphRgn);
						objTmpGraphRgn.Dispose();
					}
				}
			} //  loop
			
			return objRgn;
		}

        /// <summary>
        /// Draws a box-and-whisker plot on the number line for wpEq[nGraphIndex], raised by an
        /// amount that grows with the count from GetNumberLineStackCount. The five statistics are
        /// plotted with DrawGraphPoint, which hands back their pixel positions. Those positions
        /// then place the whiskers, the box and the median line.
        /// </summary>
        private void DrawGraphBoxWhisker(ExamViewGraph objGraph, int nGraphIndex, bool drawRegion)
		{
			//box and whisker plots are number lines affected by number lines above it
			WPGraphEquationRecordW objSingleGraphEq = new WPGraphEquationRecordW();
			WPGraphEqPointRecordW objPointGraphEq = new WPGraphEqPointRecordW();
			System.Drawing.Pen objPen;
			int[] xPtVals = new int[5];
			int[] yPtVals = new int[5];
			int lineWidth;
			int pattern;
			int nStackCount;
			
			try
			{
				ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();
				nStackCount = GetNumberLineStackCount(objGraph, nGraphIndex);
				objSingleGraphEq = objGraph.wpEq[nGraphIndex];
				//the y points (level of the number line)
				//box and whisker plots are stacked on top of another
				objPointGraphEq.pointStyle = objSingleGraphEq.info.boxWhisker.pointStyle;
				// The level is a y value in graph units kept as text. With tickHeight 4 and a
				// stack count of 1 it is 4 * (5 + 6) = 44 pixels, times yUnitsPerPixel, rounded to
				// 8 decimals; each extra stack level adds 6 tick heights.
				objPointGraphEq.y = System.Convert.ToString(System.Math.Round(tickHeight * (5 + (nStackCount * 6)) * yUnitsPerPixel, 8));
				
				objPointGraphEq.x = objSingleGraphEq.info.boxWhisker.lowerExtreme;
				objPointGraphEq.x = System.Convert.ToString(objSingleGraphEq.info.boxWhisker.lowerExtreme);
				// Each call plots one value and writes its pixel position into the matching slot
				// of xPtVals and yPtVals. Slots 0 to 4 hold the lower extreme, lower quartile,
				// median, upper quartile and upper extreme.
				DrawGraphPoint(objPointGraphEq, objSingleGraphEq.color, ref xPtVals[0], ref yPtVals[0], true, false);
				objPointGraphEq.x = objSingleGraphEq.info.boxWhisker.lowerQuartile;
				DrawGraphPoint(objPointGraphEq, objSingleGraphEq.color, ref xPtVals[1], ref yPtVals[1], true, false);
				objPointGraphEq.x = objSingleGraphEq.info.boxWhisker.median;
				DrawGraphPoint(objPointGraphEq, objSingleGraphEq.color, ref xPtVals[2], ref yPtVals[2], true, false);
				objPointGraphEq.x = objSingleGraphEq.info.boxWhisker.upperQuartile;
				DrawGraphPoint(objPointGraphEq, objSingleGraphEq.color, ref xPtVals[3], ref yPtVals[3], true, false);
				objPointGraphEq.x = objSingleGraphEq.info.boxWhisker.upperExtreme;
				DrawGraphPoint(objPointGraphEq, objSingleGraphEq.color, ref xPtVals[4], ref yPtVals[4], true, false);
				
				// This is the same 15-twip width as the circle outline, and it is also added to
				// the box width below.
				lineWidth = (int) objExamViewUtilities.TwipsToDev(15, DevConvert);
				pattern = objSingleGraphEq.pattern;
				
				objPen = CreateGraphPen(pattern, lineWidth, objSingleGraphEq.color, DevConvert, false);
				
				// A whisker is drawn only when the extreme lies strictly left of its quartile, so
				// a zero-length whisker is skipped.
				if (xPtVals[0] < xPtVals[1])
				{
					objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[0], yPtVals[0]), new System.Drawing.Point(xPtVals[1], yPtVals[1]));
					// With no point marker, a vertical cap reaching tickHeight + 1 pixels each way
					// marks the end of the whisker instead.
					if (objSingleGraphEq.info.boxWhisker.pointStyle == GRAPH_EQ_POINTSTYLE_NONE)
					{
						objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[0], yPtVals[0]), new System.Drawing.Point(xPtVals[0], yPtVals[0] - tickHeight - 1));
						objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[0], yPtVals[0]), new System.Drawing.Point(xPtVals[0], yPtVals[0] + tickHeight + 1));
					}
				}
				if (xPtVals[3] < xPtVals[4])
				{
					// The upper whisker starts one pixel to the right of the upper quartile.
					objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[3] + 1, yPtVals[3]), new System.Drawing.Point(xPtVals[4], yPtVals[4]));
					if (objSingleGraphEq.info.boxWhisker.pointStyle == GRAPH_EQ_POINTSTYLE_NONE)
					{
						objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[4], yPtVals[4]), new System.Drawing.Point(xPtVals[4], yPtVals[4] - tickHeight - 1));
						objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[4], yPtVals[4]), new System.Drawing.Point(xPtVals[4], yPtVals[4] + tickHeight + 1));
					}
				}
				if (xPtVals[1] < xPtVals[3])
				{
					// The box spans the quartiles and reaches 2 * tickHeight above and below the
					// line. With all y values equal, its height is 4 * tickHeight, and lineWidth
					// is added to its width.
					objGraphics.DrawRectangle(objPen, xPtVals[1], yPtVals[1] - tickHeight * 2, xPtVals[3] + lineWidth - xPtVals[1], yPtVals[3] + tickHeight * 2 - yPtVals[1] + tickHeight * 2);
				}
				// The median line is drawn only when the median falls strictly inside the box.
				if (xPtVals[2] > xPtVals[1] && xPtVals[2] < xPtVals[3])
				{
					objGraphics.DrawLine(objPen, new System.Drawing.Point(xPtVals[2], yPtVals[2] - tickHeight * 2), new System.Drawing.Point(xPtVals[2], yPtVals[2] + tickHeight * 2));
				}
				objPen.Dispose();
			}
			catch (System.Exception e)
			{
                throw e;
			}
		}
	}
}
