/*
 * Lays out and draws fence, summation and over/under bar templates, and handles variable
 * placeholders inside the equation text. The fence and underbar dispatchers route numbered
 * messages: recalc sets the template's width, height and baseline and places its piles, and draw
 * reads those results. Summation recalc packs the operator glyph's offset into templateData for
 * SummationDraw. A variable is stored in equationText as one byte 10; to measure, hit-test or draw
 * it, InsertVariableText expands that byte into the variable's text, and RemoveVariableText must
 * then restore it using the same length.
 */
using System;
using System.Drawing;
namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        #region Fence

        /// <summary>
        /// Dispatches a numbered message to the fence handlers. Messages 1 and 2 and any unknown
        /// message return 1. Recalc (3), draw (4) and init (5) also return 1, whatever those calls
        /// do. Arrow moves (6, 7), pile count (8) and behaviour (12) return their handler's value.
        /// </summary>
        private int FenceTemplate(EquationRecord theEquation, int whichTemplate, int msg, byte[] lParam1, long lParam2)
        {
            int result = 1;
            switch (msg)
            {
                case 1:
                    result = 1;
                    break;

                case 2:
                    result = 1;
                    break;

                case 3:
                    this.FenceRecalc(theEquation, whichTemplate);
                    break;

                case 4:
                    // The draw origin is packed into lParam2, with x in the low word and y in the
                    // high word.
                    this.FenceDraw(theEquation, whichTemplate, LOWORD(lParam2), HIWORD(lParam2));
                    break;

                case 5:
                    this.FenceInit(theEquation, whichTemplate);
                    break;

                case 6:
                    result = this.FenceLeftArrow(theEquation, whichTemplate);
                    break;

                case 7:
                    result = this.FenceRightArrow(theEquation, whichTemplate);
                    break;

                case 8:
                    result = this.FenceGetNumPiles(theEquation, whichTemplate);
                    break;
                case 12:
                    // Reads only the first byte of lParam1, so lParam1 must hold at least one
                    // element; any nonzero byte counts as the left side.
                    result = this.FenceGetBehavior(theEquation, whichTemplate, System.Convert.ToBoolean(lParam1[0]));
                    break;
            }
            return result;
        }
        // Draws one character of the fence template
        private int DrawFenceChar(EquationRecord objEquation, byte ch, int hJust, int vJust, int x, int y, EquationFontInfo info)
        {
            // Draws one glyph positioned by the justification codes and returns its height, cA
            // minus cB from the metrics call. For example, cA = 12 and cB = -3 give a height of
            // 15.
            int cA = 0;
            int cB = 0;
            int charHeight;
            int xReal = 0;
            // A space (byte 32) is never measured or drawn and reports a height of 0.
            if (ch != 32)
            {
                this.IEQGetMetrics(objEquation, 1, System.Convert.ToString(ch), ref cA, ref cB, ref xReal, null, info, this.glf);
                charHeight = cA - cB;
                // Horizontal codes: 0 keeps x as the left edge, 1 moves back half the glyph width,
                // and 2 moves back the full width, so x becomes the glyph's right edge.
                switch (hJust)
                {
                    case 0: // left
                        break;
                    case 1: // center
                        x -= this.IEQGetCharWidth(objEquation, ch) / 2;
                        break;
                    case 2: // right
                        x -= this.IEQGetCharWidth(objEquation, ch);
                        break;
                }
                // Vertical codes shift y before the ascent cA is added at the draw call. With
                // height 15 and cA 12, code 1 moves y up by 7 and the glyph is then drawn at y +
                // 12. Any code not listed leaves y unchanged.
                switch (vJust)
                {
                    case 5: // baseline
                        break;
                    case 7: // top
                        y -= charHeight + 1;
                        break;
                    case 1: // center
                        y -= (charHeight / 2);
                        break;
                    case 6: // bottom
                        // Bottom alignment zeroes cA, so the draw call below adds no ascent and
                        // the glyph is drawn at y unchanged.
                        cA = 0;
                        break;
                }
                // Every code other than bottom adds the measured ascent cA to y at this point.
                this.IEQDrawChar(objEquation, x, y + cA, ch);
            }
            else
            {
                charHeight = 0;
            }
            return charHeight;
        }
        // Draw the panel brackets fence
        private void FenceDraw(EquationRecord objEquation, int whichTemplate, int x, int y)
        {
            // Draws a bracket pair on either side of the template and, when the template has two
            // piles, a vertical divider between them. Layout values come from the recalc step,
            // which has already stored width, height, baseline and pile positions on the template
            // and piles.
            EquationPileRecord objPile = new EquationPileRecord();
            EquationPileRecord objContent = new EquationPileRecord();
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            EquationFontInfo objFontInfo = new EquationFontInfo();
            EquationSlotRecord objSlot = new EquationSlotRecord();
            RECT[] rects = new RECT[2];
            byte[] chars;
            int matrix = 0;
            rects[0] = new RECT();
            rects[1] = new RECT();
            int numPiles;
            int fontSize, templateData, templateSubType;
            int curSize;
            int[] hJust = new int[3];
            int[] x_pos = new int[3];
            objTemplate = objEquation.templateList[whichTemplate];
            templateSubType = HIWORD(objTemplate.templateType);

            // Spacing code -1 is the general padding; it trims both ends of the divider line
            // below.
            int padding = this.IEQGetSpacingPoints(objEquation, -1);

            // Subtypes 13, 14 and 30 are horizontal shapes with their own layout, so they take a
            // separate drawing path and skip everything below.
            if ((templateSubType == 13) || (templateSubType == 14) || (templateSubType == 30))
            {
                this.FenceHorizontalDraw(objEquation, whichTemplate, x, y);
                return;
            }

            // The +2 means one pile gives 2 and two piles give 3. For example, begin 4 and end 5
            // give 3, which turns on the divider.
            numPiles = objTemplate.endPileIndex - objTemplate.beginPileIndex + 2;
            fontSize = LOWORD(objTemplate.templateData);
            templateData = HIWORD(objTemplate.templateData);
            // The font size comes from the slot that holds the template's code position.
            matrix = this.IEQFindSlot(objEquation, objTemplate.codePosition);
            objSlot = objEquation.slot[matrix];
            curSize = objSlot.defaultSize;
            chars = this.FenceGetChars(templateSubType);
            int spacing = this.IEQGetSpacingPoints(objEquation, 11);
            int iFontSize;
            // The listed subtypes draw their brackets with font type -6; all other subtypes use
            // -9.
            switch (templateSubType)
            {
                case 3:
                case 4:
                case 6:
                case 7:
                case 21:
                case 22:
                case 23:
                case 24:
                case 27:
                case 28:
                case 29:
                    iFontSize = -6;
                    break;
                default:
                    iFontSize = -9;
                    break;
            }
            // The left bracket starts 1 unit inside the template's left edge. The right bracket is
            // anchored 1 unit inside the right edge and is right-justified (hJust 2), so it ends
            // at that point.
            x_pos[0] = x + 1;
            x_pos[1] = x + objTemplate.width - 1;
            if (numPiles == 3)
            {
                objPile = objEquation.pile[objTemplate.beginPileIndex];
                objContent = objEquation.pile[objTemplate.endPileIndex];
                // The divider sits halfway between the first pile's right edge and the second
                // pile's left edge, less the spacing. For example, x = 2, width = 20, content x =
                // 30 and spacing = 2 give x + (2 + 20 + 30 - 2) / 2 = x + 25.
                x_pos[2] = x + (objPile.x + objPile.width + objContent.x - spacing) / 2;
            }

            hJust[0] = 0;
            hJust[1] = 2;
            hJust[2] = 1;

            // The font has to be set before the glyphs are drawn, because DrawFenceChar measures
            // and draws with the current font.
            this.IEQSetFont(objEquation, iFontSize, curSize, objFontInfo, true);
            // Draws the left and right side of the fence template
            for (int iLoop = 0; iLoop <= 1; iLoop++)
                this.DrawFenceChar(objEquation, chars[iLoop], hJust[iLoop],
                                    6, x_pos[iLoop], y + objTemplate.baseline, objFontInfo);

            // Draws the divider line between the two piles
            if (numPiles == 3)
                this.IEQDrawLine(objEquation, x_pos[2], y + padding, x_pos[2], y + objTemplate.height - spacing - padding, spacing, spacing);
        }

        /// <summary>
        /// Returns 1 for the left side and 0 otherwise; the equation and template arguments play no
        /// part in the result.
        /// </summary>
        private int FenceGetBehavior(EquationRecord objEquation,
                                int whichTemplate, bool isLeft)
        {
            int position;

            if (isLeft)
                position = 1;
            else
                position = 0;
            return position;
        }
        // Retrieves symbols used to draw the fence template
        private byte[] FenceGetChars(int templateSubType)
        {
            byte[] newChars;
            newChars = new byte[11];
            byte[] charArray = fence[templateSubType];
            for (int idx = 0; idx < charArray.Length; idx++)
            {
                newChars[idx] = charArray[idx];
            }
            return newChars;

        }

        /// <summary>
        /// Reports two piles for subtypes 13, 14 and 29 and one pile for every other subtype.
        /// </summary>
        private int FenceGetNumPiles(EquationRecord objEquation,
                                int whichTemplate)
        {
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            objTemplate = objEquation.templateList[whichTemplate];
            int templateSubType = HIWORD(objTemplate.templateType);
            int numPiles;
            switch (templateSubType)
            {
                case 13:
                case 14:
                case 29:
                    numPiles = 2;
                    break;
                default:
                    numPiles = 1;
                    break;
            }
            return numPiles;
        }

        // Draws the horizontal fence template

        #region FenceHorizontalDraw
        private void FenceHorizontalDraw(EquationRecord objEquation, int whichTemplate, int x, int y)
        {
            // Draws horizontal fences. Subtype 30 is outlined as two triangles joined into one
            // path. Other subtypes are built from glyphs: chars[0] is the left end, chars[2] the
            // middle, chars[1] the right end, and chars[3] is a filler repeated between them.
            EquationTemplateRecord template = new EquationTemplateRecord();
            EquationSlotRecord slot = new EquationSlotRecord();
            EquationFontInfo info = new EquationFontInfo();
            System.Drawing.Pen pen;
            System.Drawing.Point[] polygon = new System.Drawing.Point[10];
            byte[] chars;
            int fontSize, templateType;
            int matrix, padding;
            int xPos, yPos, xPos2, xEnd;
            int[] text_x = new int[4];
            RECT[] rect = new RECT[4];
            int top = 0, bottom = 0, xReal = 0;
            bool last;
            ExamViewUtilities objEVU = new ExamViewUtilities();

            template = objEquation.templateList[whichTemplate];
            templateType = HIWORD(template.templateType);
            chars = this.FenceGetChars(templateType);
            // The padding is the overlap between neighbouring glyphs, so the repeated filler reads
            // as one unbroken stroke.
            padding = this.IEQGetSpacingPoints(objEquation, -1);

            matrix = template.codePosition;
            matrix = this.IEQFindSlot(objEquation, matrix);

            slot = objEquation.slot[matrix];
            fontSize = slot.defaultSize;

            this.IEQSetFont(objEquation, -9, fontSize, info, true);
            // Prepare all the symbols into one string
            string symbol = string.Empty;

            // Builds a string from all 11 bytes, each cast directly to a char, so zero bytes from
            // an unfilled row are included.
            foreach (byte bi in chars)
            {
                symbol += (char)bi;
            }
            // Locates the rendering space of all string
            this.IEQGetMetrics(objEquation, 4, symbol, ref top, ref bottom, ref xReal, rect, info, this.glf);
            // References each symbol's inline distance
            for (int ilp = 0; ilp < 4; ilp++)
            {
                // Each width is the absolute distance between right and left, so reversed bounds
                // still give a positive width.
                text_x[ilp] = System.Math.Abs(System.Convert.ToInt32(rect[ilp].right - rect[ilp].left));
            }
            // Subtype 30 ignores the glyphs and draws with a path; padding switches to spacing
            // code 11 here.
            if (templateType == 30)
            {
                padding = this.IEQGetSpacingPoints(objEquation, 11);
                // A 1-unit black pen, disposed of once the path is drawn.
                pen = new Pen(new SolidBrush(Color.FromArgb(0, 0, 0)), 1);

                if (pen != null)
                {
                    // The two top corners are inset by a fifth of the template width from each
                    // side.
                    xPos = template.width / 5;
                    yPos = template.width / 2;
                    polygon[0].X = x + xPos;
                    // The upper edge sits a quarter of the measured glyph height (top - bottom)
                    // below y, raised by half the padding.
                    polygon[0].Y = y + (top - bottom) / 4 - padding / 2;
                    polygon[1].X = x + template.width - xPos;
                    polygon[1].Y = y + (top - bottom) / 4 - padding / 2;
                    polygon[2].X = x + template.width;
                    polygon[2].Y = y + (top - bottom);

                    System.Drawing.Drawing2D.GraphicsPath objGPath = new System.Drawing.Drawing2D.GraphicsPath();
                    System.Drawing.Point pt = new System.Drawing.Point(x, y + (top - bottom));

                    // The first triangle runs from the top-left inset to the top-right inset and
                    // down to the bottom-right corner.
                    System.Drawing.Point[] polygon1 = new System.Drawing.Point[] { polygon[0], polygon[1], polygon[2] };
                    objGPath.AddPolygon(polygon1);

                    // The second triangle mirrors the first. Its top edge is lowered by one
                    // padding so the two outlines sit apart, and it ends at the bottom-left
                    // corner.
                    polygon[0].X = x + template.width - xPos;
                    polygon[0].Y = polygon[0].Y + padding;
                    polygon[1].X = x + xPos;
                    polygon[1].Y = polygon[1].Y + padding;
                    polygon[2].X = x;
                    polygon[2].Y = y + (top - bottom);

                    System.Drawing.Point[] polygon2 = new System.Drawing.Point[] { polygon[0], polygon[1], polygon[2] };
                    objGPath.AddPolygon(polygon2);

                    // Both polygons are stroked in one call on the shared objGraphics surface.
                    objGraphics.DrawPath(pen, objGPath);
                    pen.Dispose();
                }
            }
            else
            {
                xPos = x;
                // The glyph path takes its vertical offset from the template's whole templateData
                // value instead of the baseline.
                yPos = y + (int)template.templateData;
                // Draws the left symbol
                this.IEQDrawChar(objEquation, xPos, yPos, chars[0]);
                // The first filler starts right after the left glyph, pulled back by padding so
                // they overlap.
                xPos = xPos + text_x[0] - padding;
                xPos2 = x + (template.width / 2);
                // Centres the middle glyph. For example, x = 0, width = 100, text_x[2] = 11 and
                // padding = 1 give xPos2 = 50 and xEnd = 50 - 5 = 45.
                xEnd = xPos2 - ((text_x[2] - padding) / 2);
                // Draws the symbol at the middle of the template
                this.IEQDrawChar(objEquation, xEnd, yPos, chars[2]);
                // The left run of filler may reach padding units into the middle glyph.
                xEnd = xEnd + padding;
                last = false;
                // Draws the filler symbol till it meets the middle of the template
                while (!last)
                {
                    // The last filler is pulled back so it ends exactly at xEnd. For example,
                    // start 10, width 6, padding 1 and xEnd 30 draw at 10, 15 and 20; then 25 + 6
                    // > 30, so the last one goes at 24.
                    if (xPos + text_x[3] > xEnd)
                    {
                        xPos = xEnd - text_x[3];
                        last = true;
                    }
                    this.IEQDrawChar(objEquation, xPos, yPos, chars[3]);
                    xPos = xPos + text_x[3] - padding;
                }

                // The right run of filler starts just past the middle glyph's right half, less one
                // padding of overlap.
                xPos = xPos2 + ((text_x[2] - padding) / 2);
                xPos = xPos - padding;
                // The right glyph ends 1 unit inside the template's right edge.
                xEnd = x + template.width - text_x[1] - 1;
                // Draws the right symbol
                this.IEQDrawChar(objEquation, xEnd, yPos, chars[1]);
                // Lets the right run of filler overlap the right glyph by padding before the loop
                // stops.
                xEnd = xEnd + padding;

                last = false;
                // Draws the filler symbol till it meets the right side of the template
                while (!last)
                {
                    // Same clamp as the left run: the final filler ends flush at xEnd, so no gap
                    // and no overrun.
                    if (xPos + text_x[3] > xEnd)
                    {
                        xPos = xEnd - text_x[3];
                        last = true;
                    }
                    this.IEQDrawChar(objEquation, xPos, yPos, chars[3]);
                    xPos = xPos + text_x[3] - padding;
                }
            }
        }
		#endregion

        #endregion

        #region Summation
        /// <summary>
        /// Lays out a big-operator template: the operator glyph, optional limit piles and the body
        /// pile (beginPileIndex). It sets the template's width, height and baseline and each pile's
        /// offset. It packs the glyph's x and y into templateData, which SummationDraw reads.
        /// </summary>
        private int SummationRecalc(EquationRecord objEqRecord,
   int whichTemplate)
        {
           EquationSlotRecord objSlot=new EquationSlotRecord();
           EquationPileRecord objPile=new EquationPileRecord();
           EquationTemplateRecord objTemplate=new EquationTemplateRecord();
            EquationFontInfo objFontInfo = new EquationFontInfo();
            Rectangle rectCharBounds =new Rectangle(),
                        rectBeginPile=new Rectangle(),
                        rectEndPile=new Rectangle();
            int numPiles;
            byte chSummation;
            int charA, charDE;
            int cA = 0;
            int cB = 0;
            int cC;
            int charDesc;
            int xReal = 0;
            RECT rectBounds = new RECT();

            int thePileModifier,
                thePileExtra, maxGap, limitsType, rightMost,
                     numBits;
            int thePileBaseLine, theResultBaseLine,
                        thePileHeight;
            int thePileWidth, theResultWidth;
            int fontSize, fontType, templateType, subTemplateType;
            int charX, charY;
            int spacing;
            int pileGap;
            int pileWidth;

            // break up objTemplate.templateType into its fields
            objTemplate = objEqRecord.templateList[whichTemplate];
            numPiles = objTemplate.endPileIndex - objTemplate.beginPileIndex + 1;
            // The low word is the template type and the high word the limits layout.
            templateType = LOWORD(objTemplate.templateType);
            limitsType = HIWORD(objTemplate.templateType);
            subTemplateType = 0;
            // For type 7 the high word encodes both values. For example, 7 gives subTemplateType 1
            // + 7 / 5 = 2 and limitsType 7 % 5 = 2. Other types use symbol 0.
            if (templateType == 7)
            {
                subTemplateType = 1 + limitsType / 5;
                limitsType %= 5;
            }

            int matrix = objTemplate.codePosition;
            matrix = this.IEQFindSlot(objEqRecord, matrix);
            objSlot = objEqRecord.slot[matrix];
            maxGap = objSlot.minimumGap;

            // pileWidth is one sixth of an em and is the gap between the operator block and the
            // body.
            pileWidth = objSlot.emWidth / 6;
            spacing = this.IEQGetSpacingPoints(objEqRecord, -1);
            // Int16.MaxValue marks "no template size". In that case a slot default of -1 gives
            // size -4, and any other slot default gives -5. SummationDraw repeats this rule.
            if (objTemplate.defaultSize != System.Int16.MaxValue)
            {
                fontSize = objTemplate.defaultSize;
            }
            else if (objSlot.defaultSize == -1)
            {
                fontSize = -4;
            }
            else
            {
                fontSize = -5;
            }


            pileGap = 0;
            rightMost = 0;

            // With several piles, rightMost and pileGap are percentages of the last pile's first
            // slot height. rightMost is the minimum depth for a lower limit, and pileGap, never
            // less than minimumGap, separates an upper limit from the glyph.
            if (numPiles > 1)
            {
                objPile = objEqRecord.pile[objTemplate.endPileIndex];
                objSlot = objEqRecord.slot[objPile.beginSlotIndex];
                rightMost = this.IEQGetSpacingPercentage(objEqRecord, objSlot.normalHeight,
                                 6);
                pileGap = this.IEQGetSpacingPercentage(objEqRecord, objSlot.normalHeight,
                                 5);
                if (pileGap < maxGap)
                    pileGap = maxGap;
            }

            objSlot.eSubscriptType = SubscriptType.UNDEFINED;
            // The minus sign is measured at font -6 to find the math axis; charDesc is the
            // midpoint of its vertical extent.
            this.IEQSetFont(objEqRecord, -6, fontSize,
                objFontInfo, true);
            // "-"
            chSummation = EQ_CODE_MINUS;
            // get the height of this character
            this.IEQGetMetrics(objEqRecord, 1, chSummation.ToString(),
                ref cA, ref cB, ref xReal, null, objFontInfo, this.glf);
            charDesc = (cA + cB) / 2;

            // From here on the operator glyph is chosen by subTemplateType from summationSymbols.
            chSummation = this.summationSymbols[subTemplateType];

            // Glyph codes 213 and 229 use font type -6 and the rest -9. SummationDraw must keep
            // the same choice or the glyph will be drawn at a different size from the one
            // measured.
            switch (chSummation)
            {
                case 213:
                case 229:
                    fontType = -6;
                    break;
                default:
                    fontType = -9;
                    break;
            }

            this.IEQSetFont(objEqRecord, fontType, fontSize, objFontInfo, true);
            // get the height of this character
            this.IEQGetMetrics(objEqRecord, 1, chSummation.ToString(),
                ref cA, ref cB, ref xReal, null, objFontInfo, this.glf);
            charDE = cA - cB;
            // Centres the operator on the axis. For example, charDesc = 5 and charDE = 20 give cA
            // = 15 and cB = -5: 15 units above the baseline and 5 below.
            cA = charDesc + (charDE) / 2;
            cB = cA - charDE;
            charA = this.IEQGetCharWidth(objEqRecord, chSummation);
            cC = charA; // width of summation
            thePileModifier = cA; // height of summation above center line
            thePileExtra = -cB; // height of summation at the center line or
            // below

            switch (limitsType)
            // the dependencies
            {
                case 0:
                    break;
                // The lower limit lives in endPile. It widens the block to the wider of itself and
                // the glyph. It adds depth equal to its height plus the gap, or more if that would
                // not reach rightMost.
                case 1: // below
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    cC = System.Math.Max(objPile.width, cC);
                    objSlot = objEqRecord.slot[objPile.beginSlotIndex];
                    if (objSlot.y + objSlot.baseline + maxGap < rightMost)
                        thePileExtra += rightMost + objPile.height
                            - (objSlot.y + objSlot.baseline);
                    else
                        thePileExtra += objPile.height + maxGap;
                    break;
                // beginPile+1 is the lower limit and beginPile+2 the upper limit. The upper limit
                // adds pileGap plus its own height to the ascent.
                case 2: // below and above
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    cC = System.Math.Max(objPile.width, cC);
                    objSlot = objEqRecord.slot[objPile.beginSlotIndex];
                    if (objSlot.y + objSlot.baseline + maxGap < rightMost)
                        thePileExtra += rightMost + objPile.height
                            - (objSlot.y + objSlot.baseline);
                    else
                        thePileExtra += objPile.height + maxGap;
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    cC = System.Math.Max(objPile.width, cC);
                    thePileModifier += pileGap + objPile.height;
                    break;
                // A right-hand limit adds its width plus 1. A pile shorter than the glyph adds
                // half its height to the depth; otherwise it adds its height less half the glyph
                // height.
                case 3: // right
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    cC += objPile.width + 1;
                    thePileBaseLine = objPile.height;
                    if (thePileBaseLine < charDE)
                        thePileExtra += thePileBaseLine / 2;
                    else
                        thePileExtra += thePileBaseLine - charDE / 2;
                    break;
                // beginPile+1 is the subscript and beginPile+2 the superscript. The block widens
                // by the wider of the two plus 1. Each adds depth or ascent by the same
                // half-height rule as a right-hand limit, offset by half the minimum gap.
                case 4: // subscript and superscript
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    thePileWidth = objPile.width + 1;
                    thePileBaseLine = objPile.height;
                    if (thePileBaseLine < charDE - maxGap / 2)
                        thePileExtra += thePileBaseLine / 2;
                    else
                        thePileExtra += thePileBaseLine - charDE / 2
                            + maxGap / 2;
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    cC += System.Math.Max(objPile.width + 1,
                           thePileWidth);
                    if (objPile.height < charDE - maxGap / 2)
                        thePileModifier += (objPile.height / 2);
                    else
                        thePileModifier += (objPile.height - charDE / 2
                                + maxGap / 2);
                    break;
            }
            // Leaves spacing above the tallest part.
            thePileModifier += spacing;

            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            thePileWidth = objPile.width + maxGap;
            // theResultWidth is the body's ascent plus spacing, and thePileBaseLine is the body's
            // remaining descent.
            theResultWidth = spacing + objPile.baseline;
            thePileBaseLine = objPile.height - theResultWidth;


            // Width is the operator block, then the gap, then the body plus minimumGap.
            objTemplate.width = cC + pileWidth + thePileWidth;
            // Baselines are aligned so the taller ascent wins. For example, operator ascent 30,
            // body ascent 18 and spacing 2 put the body at y = 2 + 12 = 14 with baseline 30.
            if (thePileModifier > theResultWidth)
            {
                objPile.y = spacing + (thePileModifier - theResultWidth);
            }
            else
            {
                objPile.y = spacing;
                thePileModifier = theResultWidth;
            }
            objTemplate.baseline = thePileModifier;
            objPile.x = cC + pileWidth;
            charY = thePileModifier;
            charX = 0;
            thePileHeight = theResultWidth + thePileBaseLine;
            theResultBaseLine = thePileModifier + thePileExtra;
            // Height is the lower of the body's bottom and the operator's bottom, plus spacing.
            objTemplate.height = System.Math.Max(thePileHeight,
                                    theResultBaseLine) + spacing;
            // Subtracting cB makes thePileModifier the y of the glyph's bottom edge; the limit
            // placement below measures from it.
            thePileModifier -= cB;


            // rectCharBounds stays empty unless a lower limit is placed (cases 1 and 2); that
            // emptiness decides whether the body can be moved in afterwards.
            rectEndPile = rectCharBounds;
            switch (limitsType)
            {

                case 0:
                    break;
                case 1: // below
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    // The glyph and the lower limit are both centred within cC, and the limit's
                    // bottom sits on the computed overall bottom.
                    charX = (cC - charA) / 2;
                    objPile.x = (cC - objPile.width) / 2;
                    objPile.y = theResultBaseLine - objPile.height;
                    rectCharBounds = new Rectangle(objPile.x, objPile.y,
                        objPile.x + objPile.width - 1,
                        objPile.y + objPile.height);
                    break;
                case 2: // below and above
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    charX = (cC - charA) / 2;
                    objPile.x = (cC - objPile.width) / 2;
                    objPile.y = theResultBaseLine - objPile.height;
                    rectCharBounds = new Rectangle(objPile.x, objPile.y,
                        objPile.x + objPile.width - 1,
                        objPile.y + objPile.height);
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    objPile.x = (cC - objPile.width) / 2;
                    // The upper limit goes pileGap above the glyph's top edge, but never higher
                    // than spacing.
                    objPile.y = System.Math.Max(spacing, thePileModifier
                        - charDE - pileGap - objPile.height);
                    rectEndPile = new Rectangle(objPile.x, objPile.y,
                        objPile.x + objPile.width - 1,
                        objPile.y + objPile.height);
                    break;
                case 3: // right
                    // numBits is the glyph's vertical centre. The right-hand pile is centred on
                    // the glyph's bottom edge unless that would put it above the centre, and is
                    // then raised by 1.
                    numBits = thePileModifier - charDE / 2;
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    objPile.x = charA;
                    objPile.y = System.Math.Max(numBits,
                        thePileModifier - objPile.height / 2);
                    objPile.y -= 1;
                    break;
                case 4: // subscript and superscript
                    // The subscript's top may go no higher than the centre plus half the minimum
                    // gap. The superscript's bottom then stays a full minimum gap above that line,
                    // and its top is kept below spacing.
                    numBits = thePileModifier - charDE / 2 + maxGap / 2;
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    objPile.x = charA;
                    objPile.y = System.Math.Max(numBits,
                        thePileModifier - objPile.height / 2);
                    numBits -= maxGap;
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    objPile.x = charA;
                    objPile.y = System.Math.Min(numBits - objPile.height,
                        thePileModifier - charDE - objPile.height / 2);
                    objPile.y = System.Math.Max(spacing, objPile.y);
                    break;
            }

            // When limits are above or below, the code tries to move the body left to just past
            // the glyph, at charX + charA + pileWidth. It keeps the move only if the body's
            // rectangle would overlap neither limit, and then resets the width to the rightmost
            // rectangle edge.
            if (!rectCharBounds.IsEmpty)
            {
                objPile = objEqRecord.pile[objTemplate.beginPileIndex];
                rectBeginPile.X = charX + charA + pileWidth;

                if (objPile.x > rectBeginPile.Left)
                {
                    rectBeginPile.Y = objPile.y;
                    rectBeginPile.Height = objPile.y + objPile.height;
                    rectBeginPile.Width = rectBeginPile.Left +
                                    objPile.width + maxGap - 1;
                    if (!rectCharBounds.IntersectsWith(rectBeginPile)
                    && !rectEndPile.IntersectsWith(rectBeginPile))
                    {
                        objPile.x = rectBeginPile.Left;
                        objTemplate.width = System.Math.Max(rectCharBounds.Right,
                            System.Math.Max(rectEndPile.Right,
                                rectBeginPile.Right));
                    }
                }
            }

            // charX goes in the low word and charY in the high word; SummationDraw adds them to
            // its origin.
            objTemplate.templateData = MAKELONG(charX, charY);
            return 1;
        }

        /// <summary>
        /// Draws only the operator glyph; the piles are drawn elsewhere. It must run after
        /// SummationRecalc, because the glyph offset comes from templateData. The symbol, size and
        /// font type are worked out again by the same rules as the recalc.
        /// </summary>
        private void SummationDraw(EquationRecord objEqRecord,
                                        int whichTemplate, int x, int y)
        {

            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            EquationSlotRecord objSlot = new EquationSlotRecord();
            EquationFontInfo objFontInfo = new EquationFontInfo();
            byte chSummation;

            objTemplate = objEqRecord.templateList[whichTemplate];

            int templateType = LOWORD(objTemplate.templateType);
            int subTemplateType = 0;
            if (templateType == 7)
                subTemplateType = 1 + HIWORD(objTemplate.templateType) / 5;
            int matrix = objTemplate.codePosition;
            matrix = this.IEQFindSlot(objEqRecord, matrix);
            objSlot = objEqRecord.slot[matrix];
            int fontSize;
            if (objTemplate.defaultSize != System.Int16.MaxValue)
            {
                fontSize = objTemplate.defaultSize;
            }
            else if (objSlot.defaultSize == -1)
            {
                fontSize = -4;
            }
            else
            {
                fontSize = -5;
            }


            chSummation = this.summationSymbols[subTemplateType];
            int fontType;
            switch (chSummation)
            {

                case 213:
                case 229:
                    fontType = -6;
                    break;
                default:
                    fontType = -9;
                    break;
            }
            this.IEQSetFont(objEqRecord, fontType, fontSize, objFontInfo, true);
            x += LOWORD(objTemplate.templateData);
            y += HIWORD(objTemplate.templateData);
            this.IEQDrawChar(objEqRecord, x, y, chSummation);
        }
        #endregion

        #region Underbar
        /// <summary>
        /// Dispatches underbar messages. Init (5) does nothing, the pile count (8) is fixed at 1
        /// and behaviour (12) always returns 3. Unknown messages return 1.
        /// </summary>
        long UnderbarTemplate(EquationRecord objEqRecord, int whichTemplate, int msg, byte[] lParam1, long lParam2)
        {

            long result = 1;
            switch (msg)
            {
                case 1:
                    result = 1;
                    break;

                case 2:
                    result = 1;
                    break;

                case 3:
                    this.UnderbarRecalc(objEqRecord, whichTemplate);
                    break;

                case 4:
                    this.UnderbarDraw(objEqRecord, whichTemplate, this.LOWORD(lParam2), this.HIWORD(lParam2));
                    break;

                case 5:
                    break;

                case 6:
                    result = this.UnderbarLeftArrow(objEqRecord, whichTemplate);
                    break;

                case 7:
                    result = this.UnderbarRightArrow(objEqRecord, whichTemplate);
                    break;

                case 8:
                    result = 1;
                    break;
                case 12:
                    result = 3;
                    break;
            }
            return result;
        }


        /// <summary>
        /// Moving left into the template lands at the end of the first slot of the template's first
        /// pile.
        /// </summary>
        int UnderbarLeftArrow(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            EquationPileRecord objPile = new EquationPileRecord();

            EquationSlotRecord objSlot = new EquationSlotRecord();
            objTemplate = objEqRecord.templateList[whichTemplate];
            int pileIndex = objTemplate.beginPileIndex;

            objPile = objEqRecord.pile[pileIndex];
            int slotIndex = objPile.beginSlotIndex;

            objSlot = objEqRecord.slot[slotIndex];
            return this.IEQFindEndOfSlot(objEqRecord, objSlot.beginPosition);
        }

        /// <summary>
        /// Moving right into the template lands at the start of that same slot.
        /// </summary>
        int UnderbarRightArrow(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            EquationPileRecord objPile = new EquationPileRecord();

            EquationSlotRecord objSlot = new EquationSlotRecord();
            objTemplate = objEqRecord.templateList[whichTemplate];
            int pileIndex = objTemplate.beginPileIndex;

            objPile = objEqRecord.pile[pileIndex];
            int slotIndex = objPile.beginSlotIndex;

            objSlot = objEqRecord.slot[slotIndex];
            return objSlot.beginPosition;
        }

        /// <summary>
        /// Places the single pile at x 0, one spacing down. It then adds room above it for
        /// over-bars or room below it for under-bars.
        /// </summary>
        int UnderbarRecalc(EquationRecord objEqRecord,
                   int whichTemplate)
        {
            EquationPileRecord objPile = new EquationPileRecord();
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();

            objTemplate = objEqRecord.templateList[whichTemplate];

            int templateSubType = HIWORD(objTemplate.templateType);
            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            int padding, underPadding, lastTopPadding, underYPos = 0;

            int spacing = this.IEQGetSpacingPoints(objEqRecord, -1);
            objPile.x = 0;
            objTemplate.width = objPile.width;
            objPile.y = spacing;
            objTemplate.baseline = objPile.y + objPile.baseline;
            // The extra 1 leaves room for the bar's stroke at the edge.
            objTemplate.height = objPile.y + objPile.height + 1;
            underPadding = this.IEQGetSpacingPoints(objEqRecord, 11);
            lastTopPadding = this.IEQGetSpacingPoints(objEqRecord, 17);
            padding = 0;
            underYPos = 0;

            // Double bars reserve 4 units of bar padding: two strokes of that thickness plus a gap
            // of 3 between their starts, as drawn by UnderbarDraw. For example, lastTopPadding 2
            // and underPadding 1 reserve 3 for a single bar and 6 for a double. Other subtypes
            // reserve nothing.
            switch (templateSubType)
            {
                case 0: // single bar above
                    padding = lastTopPadding + underPadding;
                    break;

                case 1: // double bar above
                    padding = lastTopPadding + underPadding * 4;
                    break;

                case 2: // single bar below
                    underYPos = lastTopPadding + underPadding;
                    break;

                case 3: // double bar below
                    underYPos = lastTopPadding + underPadding * 4;
                    break;
            }
            // Only bars above push the pile and baseline down; bars below only add height.
            objPile.y += padding;

            objTemplate.height += padding + underYPos;
            objTemplate.baseline += padding;
            return 1;
        }


        /// <summary>
        /// Draws the bars in the room that UnderbarRecalc reserved. Each line runs from x + 1 to
        /// the right edge less padding, with a thickness of padding (spacing code 11, the same
        /// value the recalc used).
        /// </summary>
        void UnderbarDraw(EquationRecord objEqRecord, int whichTemplate,
                        int x, int y)
        {
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            objTemplate = objEqRecord.templateList[whichTemplate];

            int templateSubType = HIWORD(objTemplate.templateType);
            int padding = this.IEQGetSpacingPoints(objEqRecord, 11);
            int x2Pos = x + 1;
            int x1Pos = x + objTemplate.width - padding;
            int yPos = y;

            switch (templateSubType)
            {
                case 0: // single bar above
                    yPos ++;
                    this.IEQDrawLine(objEqRecord, x2Pos, yPos, x1Pos, yPos,
                                padding, padding);
                    break;
                case 1: // double bar above
                    yPos ++;
                    this.IEQDrawLine(objEqRecord, x2Pos, yPos, x1Pos, yPos,
                                    padding, padding);
                    // The second bar above starts 3 paddings below the first, so a one-padding
                    // stroke leaves a two-padding gap.
                    yPos += 3 * padding;
                    this.IEQDrawLine(objEqRecord, x2Pos, yPos, x1Pos, yPos,
                                    padding, padding);
                    break;
                case 2: // single bar below
                    // Bars below are anchored from the bottom edge, padding + 2 up, and a second
                    // bar steps a further 3 paddings up.
                    yPos = y + (objTemplate.height - padding - 2);
                    this.IEQDrawLine(objEqRecord, x2Pos, yPos, x1Pos, yPos,
                                    padding, padding);
                    break;
                case 3: // double bar below
                    yPos = y + (objTemplate.height - padding - 2);
                    this.IEQDrawLine(objEqRecord, x2Pos, yPos, x1Pos, yPos,
                                    padding, padding);

                    yPos -= 3 * padding;

                    this.IEQDrawLine(objEqRecord, x2Pos, yPos, x1Pos, yPos,
                                    padding, padding);
                    break;

            }
        }
        #endregion

        #region InsertVariableText
        /// <summary>
        /// Inserts a variable placeholder at the selection, replacing any selected text. It returns
        /// false when 100 variables already exist, or when nothing is selected and the text is
        /// full.
        /// </summary>
        private bool IEQInsertVariable(EquationRecord objEqRecord, string variableName,
                            int length, int masterStyle, int overrideStyle, int size, bool recalc, bool redraw)
        {
            EquationVariableRecord objVariable = new EquationVariableRecord();
            int oldStyle = objEqRecord.mostRecentStyle;
            int oldSize = objEqRecord.mostRecentSize;
            byte[] tempBuffer;
            int selectBegin, selectEnd;
            int index;


            // Int16.MaxValue means "unspecified": the size becomes 0, and the style falls back to
            // math style for both master and override.
            if (size == System.Int16.MaxValue)
                size = 0;
            if (masterStyle == System.Int16.MaxValue)
            {
                masterStyle = EQ_STYLE_MATH;
                overrideStyle = EQ_STYLE_MATH;
            }

            if (objEqRecord.numVariables == 100)
                return false;
            selectBegin = objEqRecord.beginSelect;
            selectEnd = objEqRecord.endSelect;
            if (selectBegin == selectEnd)
            {
                if ((objEqRecord.textLength + 1) > EQ_MAX_CHARACTERS)
                    return false;
            }
            else
            {
                // A non-empty selection is removed first, so the length check above applies only
                // to a pure insertion.
                this.IEQRemoveText(objEqRecord, selectBegin, selectEnd, true);

            }
            // The stored text holds a single byte 10 in place of the variable's value; the value
            // is expanded only while measuring or drawing.
            tempBuffer = new byte[2];
            tempBuffer[0] = 10;
            this.IEQInsertText(objEqRecord, selectBegin, tempBuffer, 1, true);
            this.IEQApplyStyle(objEqRecord, selectBegin, selectBegin + 1,
                    masterStyle, overrideStyle, size, 3);


            index = objEqRecord.numVariables;
            objEqRecord.variable[variableIndex] = objVariable;
            this.variableIndex++;
            objVariable = objEqRecord.variable[index];
            // beginPosition is how IEQFindVariable finds this record later, so it must equal the
            // placeholder's position.
            objVariable.beginPosition = selectBegin;
            length = System.Math.Min(length, 20);
            objVariable.variableName = variableName;

            objVariable.variableText = string.Empty;

            objEqRecord.numVariables++;
            // Restores the most recent style and size saved on entry, so the styling applied to
            // the placeholder does not become the default for later typing.
            objEqRecord.mostRecentStyle = oldStyle;
            objEqRecord.mostRecentSize = oldSize;
            // The cursor goes just after the one-byte placeholder, with the selection collapsed
            // onto it.
            objEqRecord.cursor = selectBegin + 1;
            objEqRecord.beginSelect = objEqRecord.cursor;
            objEqRecord.endSelect = objEqRecord.cursor;
            if (recalc)
                this.IEQRecalculate(objEqRecord, -1);
            return true;

        }

        /// <summary>
        /// Hit-tests x against the variable's expanded text, then maps the result back onto the
        /// single placeholder byte.
        /// </summary>
        private int IEQLocateXInVariable(EquationRecord objEqRecord, int slotIndex,
                            int position, int styleIndex, int x, ref int locatePosition)
        {
            int result;
            int insertLength = 0;


            this.InsertVariableText(objEqRecord, position, ref insertLength);
            result = this.IEQLocateXInText(objEqRecord, slotIndex, position, insertLength,
                                    styleIndex, x, ref locatePosition);
            this.RemoveVariableText(objEqRecord, position, insertLength);

            // Hits in the first half map before the placeholder and hits in the second half after
            // it. For example, with length 6, an offset of 3 gives position and an offset of 4
            // gives position + 1. A negative result means no hit and is passed back unchanged.
            if (locatePosition >= 0)
            {
                int half = locatePosition - position;
                if (half <= insertLength / 2)
                    half = 0;
                else
                    half = 1;
                locatePosition = position + half;
            }

            return result;
        }

        /// <summary>
        /// Measures the expanded text in the slot and stores on the variable record the change in
        /// slot width this caused.
        /// </summary>
        private void IEQRecalcVariable(EquationRecord objEqRecord, int slotIndex,
                    int position, int styleIndex)
        {
            EquationSlotRecord objSlot = new EquationSlotRecord();
            EquationVariableRecord objVariable = new EquationVariableRecord();
            int variableIndex, newWidth;

            int insertLength = 0;
            objSlot = objEqRecord.slot[slotIndex];
            objVariable = null;
            variableIndex = this.IEQFindVariable(objEqRecord, position);
            if (variableIndex >= 0)
            {
                objVariable = objEqRecord.variable[variableIndex];
            }

            // The text must be collapsed again before returning, or every later position in the
            // equation stays shifted.
            bool status = this.InsertVariableText(objEqRecord, position, ref insertLength);
            int oldWidth = objSlot.width;


            if (status)
                this.IEQRecalcText(objEqRecord, slotIndex, position, insertLength,
                                    styleIndex, status);
            else
                this.IEQRecalcStyleRun(objEqRecord, slotIndex, position,
                                        position + insertLength, styleIndex);

            newWidth = objSlot.width - oldWidth;

            this.RemoveVariableText(objEqRecord, position, insertLength);

            if (objVariable != null)
                objVariable.width = newWidth;
        }

        /// <summary>
        /// Draws the expanded variable text and returns its width; the text is collapsed again
        /// before returning.
        /// </summary>
        private int IEQDrawVariable(EquationRecord objEqRecord, int slotIndex, int position, int styleIndex, int x, int y)
        {
            EquationSlotRecord objSlot = new EquationSlotRecord();
            Rectangle rect=new Rectangle();
            int drawWidth;
            int insertLength = 0;
            bool status = this.InsertVariableText(objEqRecord, position, ref insertLength);

            if (status)
            {

                // The first text pass only measures the width of the gray backing.
                drawWidth = this.IEQDrawText(objEqRecord, slotIndex, position, insertLength,
                                    styleIndex, x, y, status);

                objSlot = objEqRecord.slot[slotIndex];

                rect = new Rectangle(x, y, drawWidth, objSlot.height);

                this.objGraphics.FillRectangle(new SolidBrush(Color.LightGray), rect);

                // Drawing the text again after the fill puts it on top of the shading.
                this.IEQDrawText(objEqRecord, slotIndex, position, insertLength, styleIndex, x, y, status);


            }
            else
                drawWidth = this.IEQDrawStyleRun(objEqRecord, slotIndex, position,
                                    position + insertLength, styleIndex, x, y, false);
            this.RemoveVariableText(objEqRecord, position, insertLength);
            return drawWidth;
        }

		/// <summary>
		/// Finds the variable that begins at the given position
		/// </summary>
        private int IEQFindVariable(EquationRecord objEqRecord, int position)
        {
            // A linear search over the live variables that returns the first whose beginPosition
            // equals position, or -1 when none does.
            EquationVariableRecord objVariable;
            int result = -1;
            for (int lop = 0; lop < objEqRecord.numVariables; lop++)
            {
                objVariable = objEqRecord.variable[lop];
                if (objVariable.beginPosition == position)
                {
                    result = lop;
                    break;
                }
            }
            return result;
        }


        /// <summary>
        /// Returns the stringValue of the first question variable whose name matches. If the list
        /// is null or nothing matches, it returns the name unchanged.
        /// </summary>
        private string GetStringValueByVarName(string sVarName)
        {
            //if variables are correctly feeded in then gets the value according to the name
            if (this.objEVQuestionAllVariables != null)
            {
                for (int iVal = 0; iVal < this.objEVQuestionAllVariables.Length; iVal++)
                {
                    if (this.objEVQuestionAllVariables[iVal].name == sVarName)
                    {

                        sVarName = this.objEVQuestionAllVariables[iVal].stringValue;
                        break;
                    }
                }
            }
            return sVarName;
        }

        /// <summary>
        /// Produces the display text for the variable at position: "??" when none is found,
        /// otherwise its looked-up value. It then cleans that text and returns status, which starts
        /// false and is only ever set to false.
        /// </summary>
        private bool IEQGetVariableText(EquationRecord objEqRecord, int position,
                                    ref string variableText)
        {
            EquationVariableRecord objVariable = null;
            int variableIndex;
            bool status = false;
            string myText = "";
            int matchsCount = 0;
            variableText = "??";
            variableIndex = this.IEQFindVariable(objEqRecord, position);
            if (variableIndex >= 0)
            {
                objVariable = objEqRecord.variable[variableIndex];
                variableText = this.GetStringValueByVarName(objVariable.variableName);
            }
            // To avoid changes in attributes/alignment
            if (this.bIsRecalculate)
            {
                status = false;
                variableText = objVariable.variableText;
            }
            // To Remove Arrow symbols
            myText = string.Format("{0}{1}",Convert.ToChar(1), Convert.ToChar( Convert.ToInt32(EQ_CODE_SMLEFTARROW)));
            // Only the first occurrence of the two-character marker (char 1 followed by the small
            // left arrow code) is removed. For example, "a" + marker + "b" becomes "ab".
            matchsCount = variableText.IndexOf(myText);
            if (matchsCount > -1)
            {
                variableText = variableText.Remove(matchsCount, 2);
            }
            // To replace dash with minus
            char[] count=variableText.ToCharArray();
            for (int i = 0; i < variableText.Length; i++)
            {
                // 8211 is the Unicode en dash (U+2013); each one becomes an ASCII hyphen-minus.
                if (count[i] == 8211)
                {
                    count[i] = '-';
                }
            }
            variableText = new string(count);
            // A new char array holds one default char, so TrimEnd removes only trailing NUL
            // characters.
            char[] charsToTrim = new char[1];
            variableText = variableText.TrimEnd(charsToTrim);
            return status;
        }
        /// <summary>
        /// Replaces the placeholder byte at position with the variable's text and shifts every
        /// later position to match. It reports the inserted length through insertLength, which must
        /// be passed unchanged to RemoveVariableText.
        /// </summary>
        private bool InsertVariableText(EquationRecord objEqRecord,
                                int position, ref int insertLength)
        {
            EquationStyleRecord objStyle;
            EquationSlotRecord objSlot;
            EquationVariableRecord objVariable;
            EquationTemplateRecord objTemplate;
            byte[] tempBuffer = new byte[EQ_MAX_CHARACTERS];
            string variableText = string.Empty;

            int varLength, moveLength, rightLength, i;
            bool status;

            try
            {

                status = this.IEQGetVariableText(objEqRecord, position, ref variableText);

                varLength = variableText.Length;
                // If the expansion would overflow the text limit, the variable is shown as "?"
                // instead.
                if ((ulong)objEqRecord.textLength + (ulong)varLength > EQ_MAX_CHARACTERS)
                {
                    variableText = "?";
                    varLength = variableText.Length;
                }
                insertLength = varLength;

                if (varLength > 0)
                {
                    // tempBuffer[0] is the placeholder byte itself, and everything after it
                    // follows in the buffer.
                    System.Array.Copy(objEqRecord.equationText, position, tempBuffer, 0, objEqRecord.equationText.Length - position);
                    rightLength = objEqRecord.textLength - position;
                    // Growth is one less than the text length, because the text replaces the
                    // placeholder byte. For example, "ab", a placeholder and "c" with the value
                    // "12.5" becomes "ab12.5c", textLength goes from 4 to 7, and a slot starting
                    // at 3 moves to 6.
                    moveLength = varLength - 1;
                    byte[] varBytes = new byte[varLength];
                    char[] varChars = variableText.ToCharArray();
                    for (i = 0; i < varLength; i++)
                    {
                        // Each char must fit in a byte; Convert.ToByte throws OverflowException
                        // for a char above 255.
                        varBytes[i] = Convert.ToByte(varChars[i]);
                    }
                    objEqRecord.textLength += moveLength;
                    // Adjust all variables position to the right of the new position;
                    for (i = 0; i < objEqRecord.numVariables; i++)
                    {
                        objVariable = objEqRecord.variable[i];
                        // Only positions strictly after the placeholder move; anything at the
                        // placeholder itself keeps its position.
                        if (objVariable.beginPosition > position)
                            objVariable.beginPosition += moveLength;
                    }
                    // Adjust all styles position to the right of the new position;
                    for (i = 0; i < objEqRecord.numStyles; i++)
                    {
                        objStyle = objEqRecord.style[i];
                        if (objStyle.beginPosition > position)
                            objStyle.beginPosition += moveLength;
                    }
                    // Adjust ALL SLOT positions
                    for (i = 0; i < objEqRecord.numSlots; i++)
                    {
                        objSlot = objEqRecord.slot[i];
                        if (objSlot.beginPosition > position)
                            objSlot.beginPosition += moveLength;
                    }
                    // Adjust all template positions
                    for (i = 0; i < objEqRecord.numTemplates; i++)
                    {
                        objTemplate = objEqRecord.templateList[i];
                        if (objTemplate.codePosition > position)
                            objTemplate.codePosition += moveLength;
                    }
                    System.Array.Copy(varBytes, 0, objEqRecord.equationText, position, varLength);
                    // Copies from tempBuffer index 1 to skip the old placeholder byte, so the tail
                    // follows the inserted text directly.
                    System.Array.Copy(tempBuffer, 1, objEqRecord.equationText, position + varLength, tempBuffer.Length - (position + varLength));
                }
            }
            catch (System.Exception exc)
            {
                throw exc;
            }
            return status;
        }

        /// <summary>
        /// Undoes InsertVariableText: it puts the placeholder byte back at position, closes the gap
        /// and shifts later positions back. A length of 0 does nothing, and a length of 1 only
        /// rewrites the placeholder.
        /// </summary>
        private void RemoveVariableText(EquationRecord objEqRecord,
                                int position, int length)
        {
            EquationSlotRecord objSlot;
            EquationTemplateRecord objTemplate;
            EquationVariableRecord objVariable;
            EquationStyleRecord objStyle;
            byte[] tempBuffer = new byte[objEqRecord.equationText.Length];
            int rightLength, moveLength, i;
            if (length > 0)
            {
                // Saves everything after the expanded text; for a length above 1 it is then moved
                // back to start right after the placeholder.
                System.Array.Copy(objEqRecord.equationText, position + length, tempBuffer, 0, tempBuffer.Length - (position + length));
                rightLength = objEqRecord.textLength - position;
                if (length > 1)
                {
                    System.Array.Copy(tempBuffer, 0, objEqRecord.equationText, position + 1, tempBuffer.Length - (position + 1));
                    moveLength = length - 1;
                }
                else
                    moveLength = 0;

                objEqRecord.equationText[position] = 10;
                // Shrinks the text by length - 1. For example, "ab12.5c" with length 4 at position
                // 2 returns to 4 bytes.
                objEqRecord.textLength -= moveLength;
                // Adjust all variables position to the right of the new position;
                for (i = 0; i < objEqRecord.numVariables; i++)
                {
                    objVariable = objEqRecord.variable[i];
                    // Uses the same strictly-greater test as the insert, so each shift is reversed
                    // exactly.
                    if (objVariable.beginPosition > position)
                        objVariable.beginPosition -= moveLength;
                }
                // Adjust all styles position to the right of the new position;
                for (i = 0; i < objEqRecord.numStyles; i++)
                {
                    objStyle = objEqRecord.style[i];
                    if (objStyle.beginPosition > position)
                        objStyle.beginPosition -= moveLength;
                }
                // Adjust ALL SLOT positions
                for (i = 0; i < objEqRecord.numSlots; i++)
                {
                    objSlot = objEqRecord.slot[i];
                    if (objSlot.beginPosition > position)
                        objSlot.beginPosition -= moveLength;
                }
                // Adjust all template positions
                for (i = 0; i < objEqRecord.numTemplates; i++)
                {
                    objTemplate = objEqRecord.templateList[i];
                    if (objTemplate.codePosition > position)
                        objTemplate.codePosition -= moveLength;
                }




            }
        }
        #endregion
    }
}
