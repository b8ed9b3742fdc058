/*
 * Lays out and paints integral signs with their limit piles, inserts, measures, locates and draws
 * small geometric shapes held in an equation's text, and gives summation templates the same
 * message dispatch, setup and cursor answers. A template is driven through its dispatcher by
 * message number: 5 sets up pile flags and sizes, 3 computes positions and the template box, and 4
 * paints the sign at an origin. Recalc has to run before draw, because it packs the sign's
 * horizontal offset and the template baseline into templateData, and the draw step adds both to
 * its origin. The element type, taken from the high word of templateType, decides how many signs
 * are drawn, which limit piles exist, where they sit and whether a ring is painted. Each shape is
 * one character in the text plus a record in the equation's shape array, and the two are matched
 * by the record's begin position.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        #region Integral operation
        /// <summary>
        /// Routes a template message to the integral routine for it and returns that routine's
        /// answer. Messages 1 and 2 answer 1 and message 12 answers 3. Messages 3, 4 and 5 run
        /// recalc, draw and init and answer 0. Messages 6, 7 and 8 pass back a text position or a
        /// pile count, and any other number answers 0.
        /// </summary>
        private long IntegralTemplate(EquationRecord objEqRecord, int whichTemplate, int msg, byte[] lParam1, long lParam2)
        {
            long retVal = 0;

            switch (msg)
            {
                case 1:
                    retVal = 1;
                    break;

                case 2:
                    retVal = 1;
                    break;

                case 3:
                    IntegralRecalc(objEqRecord, whichTemplate);
                    break;

                case 4:
                    // The drawing origin arrives packed in lParam2, with x in the low word and y
                    // in the high word.
                    IntegralDraw(objEqRecord, whichTemplate, LOWORD(lParam2), HIWORD(lParam2));
                    break;

                case 5:
                    IntegralInit(objEqRecord, whichTemplate);
                    break;

                case 6:
                    retVal = IntegralLeftArrow(objEqRecord, whichTemplate);
                    break;

                case 7:
                    retVal = IntegralRightArrow(objEqRecord, whichTemplate);
                    break;

                case 8:
                    retVal = IntegralGetNumPiles(objEqRecord, whichTemplate);
                    break;

                case 12:
                    retVal = 3;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Flags the operand pile (the first pile) with EQ_PILE_ALWAYS_DESCENT. When limit piles
        /// follow it, each of them gets the same flag, flag 0x10 and a reduced default size, and
        /// that size is also written to the pile's first slot. The reduced size depends on the slot
        /// that holds the template: a slot default of -1 gives -2, and any other default gives -3.
        /// </summary>
        private void IntegralInit(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationPileRecord objPile;
            EquationSlotRecord objSlot;
            EquationTemplateRecord objTemplate;

            objTemplate = objEqRecord.templateList[whichTemplate];
            // Pile indices are inclusive, so beginPileIndex 4 and endPileIndex 6 make three piles.
            int numPiles = (objTemplate.endPileIndex - objTemplate.beginPileIndex + 1);

            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            objPile.flags |= EQ_PILE_ALWAYS_DESCENT;

            if (numPiles > 1)
            {
                // The slot containing the template's own code position supplies the base size from
                // which the limit sizes are chosen.
                int slotIndex = IEQFindSlot(objEqRecord, objTemplate.codePosition);
                objSlot = objEqRecord.slot[slotIndex];

                int size = objSlot.defaultSize;

                if (size == -1)
                {
                    size = -2; // TINY
                }
                else
                {
                    size = -3; // SUB
                }

                // The loop starts one past the first pile, so the operand keeps its own size and
                // only the limit piles shrink.
                for (int count = objTemplate.beginPileIndex + 1;
                        count <= objTemplate.endPileIndex;
                        count++)
                {
                    objPile = objEqRecord.pile[count];
                    objPile.flags |= EQ_PILE_ALWAYS_DESCENT;
                    objPile.flags |= 0x10L;
                    objPile.defaultSize = size;

                    slotIndex = objPile.beginSlotIndex;
                    objSlot = objEqRecord.slot[slotIndex];
                    objSlot.defaultSize = size;
                }
            }
        }

        /// <summary>
        /// Gives the pile count for an integral element type. The types with no limits (0, 5, 8,
        /// 11, 14, 17) have only the operand, types 1 and 2 have two limits plus the operand, and
        /// every other type falls to the default of one limit plus the operand. For example, type 9
        /// gives 2.
        /// </summary>
        private int IntegralGetNumPiles(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate;
            int numPiles;
            int elementType;

            objTemplate = objEqRecord.templateList[whichTemplate];
            elementType = HIWORD(objTemplate.templateType);

            switch (elementType)
            {
                case 0:
                case 5:
                case 8:
                case 11:
                case 14:
                case 17:
                        numPiles = 1;
                        break;

                case 1:
                case 2:
                        numPiles = 3;
                        break;

                default:
                        numPiles = 2;
                        break;
            }
            return (numPiles);
        }

        /// <summary>
        /// Gives how many signs are drawn side by side for an element type. Types 5 to 7 and 14 to
        /// 16 give two, types 8 to 10 and 17 to 19 give three, and anything else gives one, so
        /// types 11 to 13 draw a single character. Recalc multiplies the character width by this
        /// count, and draw uses it as its loop count.
        /// </summary>
        private int IntegralGetNumIntegrals(int templateSubType)
        {
            int count;

            switch (templateSubType)
            {
                case 5:
                case 6:
                case 7:
                case 14:
                case 15:
                case 16:
                        count = 2;
                        break;

                case 8:
                case 9:
                case 10:
                case 17:
                case 18:
                case 19:
                        count = 3;
                        break;

                default:
                        count = 1;
                        break;
            }
            return (count);
        }

        /// <summary>
        /// Answers message 6 with the end position of the operand pile's first slot, found by
        /// IEQFindEndOfSlot starting from that slot's begin position.
        /// </summary>
        private int IntegralLeftArrow(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate;
            EquationPileRecord	objPile;
            EquationSlotRecord	objSlot;
            int			n;
            int	returnEndOfSlot;

            objTemplate = objEqRecord.templateList[whichTemplate];
            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            objSlot = objEqRecord.slot[objPile.beginSlotIndex];

            n = IEQFindEndOfSlot(objEqRecord, objSlot.beginPosition);
            returnEndOfSlot = n;

            return (returnEndOfSlot);
        }

        /// <summary>
        /// Answers message 7 with the begin position of the operand pile's first slot, which the
        /// slot record holds directly, so no search is needed.
        /// </summary>
        private int IntegralRightArrow(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate;
            EquationPileRecord	objPile;
            EquationSlotRecord	objSlot;
            int			n;
            int		returnBeginOfSlot;

            objTemplate = objEqRecord.templateList[whichTemplate];
            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            objSlot = objEqRecord.slot[objPile.beginSlotIndex];

            n = objSlot.beginPosition;
            returnBeginOfSlot = n;

            return (returnBeginOfSlot);
        }

        /// <summary>
        /// Measures the sign glyph, then grows the extent above the baseline
        /// (invSeperateFromIntegral) and below it (integralInV) to fit the limit piles for the
        /// element type. It then places the operand and limits, sets the template's width, height
        /// and baseline, and packs the sign's offsets into templateData for IntegralDraw. It
        /// returns true on every path.
        /// </summary>
        private bool IntegralRecalc(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationSlotRecord		objSlot;
            EquationPileRecord		objPile;
            EquationTemplateRecord		objTemplate;
            EquationFontInfo	font = new EquationFontInfo();
            Rectangle largeIntegral, ul, ll;
            largeIntegral = new Rectangle();
            ul = new Rectangle();
            ll = new Rectangle();
            RECT		rect = new RECT();
            byte  		theChar;
            int		numPiles;
            int 		elType;
            int 		codePosition;
            int slotIndex;
            int		minimumGap;
            int			size;
            int				spacingPointOffset;
            int			leftOff = 0;
            int         baseline = 0;
            int       	height = 0;
            int			middleOfMath;
            int         invSeperateFromIntegral;
            int         lowerLimitWidth;
            int         bottomOff;
            int         pileHeight;
            int        lowerIntegralBottom;
            int         upperIntegralTop;
            int         descent;
            int         charWidth;
            int         integralWidth;
            int 			auxiliarySize;
            int        auxiliaryWidth;
            int         bigIntegalWidth;
            int         integralInV;
            int     integralEeL;
            int       integralLineThickness;
            int         integralLocation;
            int         pileBaseline;
            int         pileDescent;

            objTemplate = objEqRecord.templateList[whichTemplate];
            numPiles = (objTemplate.endPileIndex - objTemplate.beginPileIndex + 1);

            elType = HIWORD(objTemplate.templateType);
            codePosition = objTemplate.codePosition;
            slotIndex = IEQFindSlot(objEqRecord, codePosition);
            objSlot = objEqRecord.slot[slotIndex];

            // This slot's minimumGap is reused as the spacing between the sign, the limits and the
            // operand. integralLineThickness is the smallest top margin a pile may take.
            minimumGap = objSlot.minimumGap;
            integralLineThickness = IEQGetSpacingPoints(objEqRecord, -1);
            objSlot.eSubscriptType = SubscriptType.UNDEFINED;

            // A defaultSize of 32767 marks a template with no size of its own, so the size follows
            // the surrounding slot: -4 when that slot's default is -1, otherwise -5. IntegralDraw
            // repeats this choice, so the two must stay in step.
            if (objTemplate.defaultSize != 32767)
            {
                size = objTemplate.defaultSize;
            }
            else if (objSlot.defaultSize == -1)
            {
                size = -4;
            }
            else
            {
                size = -5;
            }

            auxiliarySize = 0;
            auxiliaryWidth = 0;
            // With limits present, the font of the last pile's first slot sets auxiliaryWidth and
            // auxiliarySize from its line height (spacing percentages 6 and 5). auxiliarySize is
            // raised to minimumGap if smaller. With a lone operand both stay 0.
            if (numPiles > 1)
            {
                objPile = objEqRecord.pile[objTemplate.endPileIndex];
                objSlot = objEqRecord.slot[objPile.beginSlotIndex];
                IEQGetFontInfo(objEqRecord, -1, objSlot.defaultSize, font);

                auxiliaryWidth = IEQGetSpacingPercentage(objEqRecord, font.lineHeight, 6);

                auxiliarySize = IEQGetSpacingPercentage(objEqRecord, font.lineHeight, 5);

                if (auxiliarySize < minimumGap)
                    auxiliarySize = minimumGap;
            }

            IEQSetFont(objEqRecord, -6, size, font, true);

            // The minus character's metrics in font -6 give integralLocation, the midpoint of its
            // reported height and baseline, which serves as the vertical centre the sign is placed
            // about.
            theChar = EQ_CODE_MINUS;
            IEQGetMetrics(objEqRecord, 1, theChar.ToString(), ref height, ref baseline, ref leftOff, null, font, glf);
            integralLocation = (height + baseline) / 2;
            // Types 11 to 13 use font offset -9 and character 216, and the rest use -6 and the
            // integral character. invSeperateFromIntegral briefly holds this font offset before it
            // is reused as the extent above the baseline.
            switch (elType)
            {
                case 11:
                case 12:
                case 13:
                    invSeperateFromIntegral = -9;
                    theChar = 216;
                    break;
                default:
                    invSeperateFromIntegral = -6;
                    theChar = EQ_CODE_INTEGRAL;
                    break;
            }
            IEQSetFont(objEqRecord, invSeperateFromIntegral, size, font, true);
            IEQGetMetrics(objEqRecord, 1, theChar.ToString(), ref height, ref baseline, ref leftOff, null, font, glf);
            // Recentres the glyph about integralLocation. For example, with integralLocation 10
            // and metrics height 30 and baseline 24, baseline becomes 23, descent 7, height
            // 10+3=13 and baseline 13-7=6.
            baseline--;
            descent = height - baseline;
            height = integralLocation + descent / 2;
            baseline = height - descent;
            charWidth = IEQGetCharWidth(objEqRecord, theChar);
            // With a character width of 9, type 6 draws two signs, giving an integralWidth of 18.
            // Type 2 draws one sign, so bigIntegalWidth is 9+4=13, which is the x where its upper
            // limit starts.
            integralWidth = charWidth * IntegralGetNumIntegrals(elType);
            if (elType == 2)
            {
                bigIntegalWidth = integralWidth + charWidth / 2;
            }
            else
            {
                bigIntegalWidth = 0;
            }
            // These are the starting extents of the bare sign: the sign area's width, the distance
            // above the baseline, and minus the recentred baseline below it. The limit cases below
            // enlarge them.
            middleOfMath = integralWidth;
            invSeperateFromIntegral = height;
            integralInV = -baseline;

            switch (elType)
            {
                case 0:
                case 5:
                case 8:
                case 11:
                case 14:
                case 17:
                    {
                        break;
                    }
                // For a limit under the sign, the width widens to the limit's width. The depth
                // grows by the limit's height plus the gap, unless the limit slot's baseline plus
                // the gap stays below auxiliaryWidth; in that case the depth is padded up to
                // auxiliaryWidth instead.
                case 3:
                case 6:
                case 9:
                case 12:
                case 15:
                case 18:
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    middleOfMath = Math.Max(objPile.width, middleOfMath);
                    objSlot = objEqRecord.slot[objPile.beginSlotIndex];
                    if (objSlot.y + objSlot.baseline + minimumGap < auxiliaryWidth)
                    {
                        integralInV += auxiliaryWidth - (objSlot.y + objSlot.baseline) + objPile.height;
                    }
                    else
                    {
                        integralInV += objPile.height + minimumGap;
                    }
                    break;

                // Type 1 places its lower limit (pile begin+1) the same way as the under-limit
                // case. Its upper limit (pile begin+2) then raises the extent above the baseline
                // by the limit's height plus auxiliarySize.
                case 1:
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    middleOfMath = Math.Max(objPile.width, middleOfMath);
                    objSlot = objEqRecord.slot[objPile.beginSlotIndex];
                    if (objSlot.y + objSlot.baseline + minimumGap < auxiliaryWidth)
                    {
                        integralInV += auxiliaryWidth - (objSlot.y + objSlot.baseline) + objPile.height;
                    }
                    else
                    {
                        integralInV += objPile.height + minimumGap;
                    }
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    middleOfMath = Math.Max(objPile.width, middleOfMath);
                    invSeperateFromIntegral = invSeperateFromIntegral + auxiliarySize + objPile.height;
                    break;

                // For a limit at the right side, the width grows by the limit's width plus 1. A
                // limit shorter than the descent adds half its height to the depth, and a taller
                // one adds its height less half the descent. For example, with descent 10, a
                // height of 8 adds 4 and a height of 14 adds 9.
                case 4:
                case 7:
                case 10:
                case 13:
                case 16:
                case 19:
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    middleOfMath = middleOfMath + objPile.width + 1;
                    pileHeight = objPile.height;
                    if (pileHeight < descent)
                    {
                        integralInV += pileHeight / 2;
                    }
                    else
                    {
                        integralInV += pileHeight - descent / 2;
                    }
                    break;

                // Type 2 places its lower pile at integralWidth and its upper pile at
                // bigIntegalWidth. Both heights are compared against the descent less half the
                // gap, and the width is the larger of the two right edges.
                case 2:
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    lowerLimitWidth = integralWidth + objPile.width + 1;
                    pileHeight = objPile.height;
                    if (pileHeight < (descent - minimumGap / 2))
                    {
                        integralInV += pileHeight / 2;
                    }
                    else
                    {
                        integralInV += pileHeight - descent / 2 + minimumGap / 2;
                    }
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    middleOfMath = Math.Max(bigIntegalWidth + objPile.width + 1, lowerLimitWidth);
                    if (objPile.height < (descent - minimumGap / 2))
                    {
                        invSeperateFromIntegral += objPile.height / 2;
                    }
                    else
                    {
                        invSeperateFromIntegral += objPile.height - descent / 2 + minimumGap / 2;
                    }
                    break;
            }

            // Each extent gets one extra unit before the operand is placed.
            invSeperateFromIntegral++;
            integralInV++;

            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            spacingPointOffset = objPile.width + minimumGap;
            pileBaseline = objPile.baseline;
            // pileDescent includes one extra unit, which feeds the operand's bottom edge used for
            // the template height.
            pileDescent = objPile.height - pileBaseline + 1;

            // objSlot is whichever slot was last assigned above: the template's slot, the last
            // pile's slot, or a lower limit's slot, depending on the path taken. Its spaceWidth
            // separates the sign area from the operand.
            objTemplate.width = middleOfMath + objSlot.spaceWidth + spacingPointOffset;

            // If the sign reaches higher than the operand's baseline, the operand is lowered so
            // that the baselines match. Otherwise the operand sits one line thickness from the
            // top, and the template baseline follows the operand's baseline plus one.
            if (invSeperateFromIntegral > pileBaseline)
            {
                objPile.y = invSeperateFromIntegral - pileBaseline;
            }
            else
            {
                objPile.y = integralLineThickness;
                pileBaseline++;
                invSeperateFromIntegral = pileBaseline;
            }

            objTemplate.baseline = invSeperateFromIntegral;
            objPile.x = middleOfMath + objSlot.spaceWidth;

            // bottomOff keeps the template baseline before invSeperateFromIntegral is reused as
            // the reference for placing limits.
            bottomOff = invSeperateFromIntegral;
            leftOff = 0;

            // The template height is the lower of the operand's bottom and the bottom of the sign
            // plus its lower limit, plus 1.
            upperIntegralTop = objPile.y + pileBaseline + pileDescent;
            lowerIntegralBottom = invSeperateFromIntegral + integralInV;
            objTemplate.height = (upperIntegralTop > lowerIntegralBottom ? upperIntegralTop : lowerIntegralBottom) + 1;

            invSeperateFromIntegral = invSeperateFromIntegral - baseline;

            // ll and largeIntegral start empty. Only the under-limit layouts fill them, so the
            // overlap step further down runs only for those layouts.
            ll = largeIntegral;
            switch (elType)
            {
                case 0:
                case 5:
                case 8:
                case 11:
                case 14:
                case 17:
                    {
                        break;
                    }
                // For an under limit, leftOff centres the sign in the sign area and the limit is
                // centred below it, with the limit's bottom aligned to lowerIntegralBottom. The
                // limit's box goes into largeIntegral.
                case 3:
                case 6:
                case 9:
                case 12:
                case 15:
                case 18:
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    leftOff = (middleOfMath - integralWidth) / 2;
                    objPile.x = (middleOfMath - objPile.width) / 2;
                    objPile.y = lowerIntegralBottom - objPile.height;		// bottom align with base
                    largeIntegral = new Rectangle(objPile.x, objPile.y, objPile.x + objPile.width - 1, objPile.y + objPile.height);
                    break;

                case 1:
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    leftOff = (middleOfMath - integralWidth) / 2;
                    objPile.x = (middleOfMath - objPile.width) / 2;
                    objPile.y = lowerIntegralBottom - objPile.height;		// bottom align with base
                    largeIntegral = new Rectangle(objPile.x, objPile.y, objPile.x + objPile.width - 1, objPile.y + objPile.height);
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    objPile.x = (middleOfMath - objPile.width) / 2;
                    // The upper limit sits above the sign by the descent plus auxiliarySize, but
                    // never higher than integralLineThickness.
                    objPile.y = System.Math.Max(integralLineThickness, invSeperateFromIntegral - descent - auxiliarySize - objPile.height);
                    ll = new Rectangle(objPile.x, objPile.y, objPile.x + objPile.width - 1, objPile.y + objPile.height);
                    break;

                case 4:
                case 7:
                case 10:
                case 13:
                case 16:
                case 19:
                    // The side limit starts right after the signs. Its top is centred on the
                    // reference point but kept no higher than half a descent above it, then raised
                    // by one.
                    integralEeL = invSeperateFromIntegral - descent / 2;
                    objPile = objEqRecord.pile[objTemplate.endPileIndex];
                    objPile.x = integralWidth;
                    objPile.y = Math.Max(integralEeL, invSeperateFromIntegral - objPile.height / 2);
                    objPile.y--;
                    break;

                case 2:
                    // The lower pile of type 2 is placed like a side limit, lowered by a further
                    // half gap. Moving integralEeL up by a full gap gives a ceiling line for the
                    // upper pile. The upper pile takes the higher of sitting on that line or
                    // centring a descent above the reference, and is clamped at
                    // integralLineThickness.
                    integralEeL = invSeperateFromIntegral - descent / 2 + minimumGap / 2;
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 1];
                    objPile.x = integralWidth;
                    objPile.y = Math.Max(integralEeL, invSeperateFromIntegral - objPile.height / 2);
                    objPile.y--;
                    integralEeL -= minimumGap;
                    objPile = objEqRecord.pile[objTemplate.beginPileIndex + 2];
                    objPile.x = bigIntegalWidth;
                    objPile.y = Math.Min(integralEeL - objPile.height, invSeperateFromIntegral - descent - objPile.height / 2);
                    objPile.y = Math.Max(integralLineThickness, objPile.y);
                    break;
            }

            // For the under-limit layouts only, this tests pulling the operand back to ul.Left,
            // just past the sign and the slot's space. If the operand's box there hits neither
            // limit box, the operand moves left to that x and the width becomes the farthest right
            // edge.
            if (!largeIntegral.IsEmpty)
            {
                objPile = objEqRecord.pile[objTemplate.beginPileIndex];	// left operand pile
                ul.X = leftOff + integralWidth + objSlot.spaceWidth;
                if (objPile.x > ul.Left)
                {
                    ul.Y = objPile.y;
                    ul.Height = objPile.y + objPile.height;
                    ul.Width = ul.Left + objPile.width;

                    if ((!largeIntegral.IntersectsWith(ul)) && (!ll.IntersectsWith(ul)))
                    {
                        objPile.x = ul.Left; // move right operand right...
                        objTemplate.width = Math.Max(largeIntegral.Right, Math.Max(ll.Right, ul.Right));
                    }
                }
            }
            // leftOff goes in the low word and bottomOff in the high word. With leftOff 3 and
            // bottomOff 20, IntegralDraw moves an origin of (100,50) to (103,70).
            objTemplate.templateData = MAKELONG(leftOff, bottomOff);
            return (true);
        }

        /// <summary>
        /// Paints the sign or signs of one template at an origin, using the same size and character
        /// choice as recalc. The offsets in templateData shift the origin so that y becomes the
        /// template baseline. numIntegrals characters are drawn left to right, and types 14 and up
        /// add a flat ellipse across them.
        /// </summary>
        private void IntegralDraw(EquationRecord objEqRecord, int whichTemplate, int x, int y)
        {
            EquationTemplateRecord	objTemplate;
            EquationSlotRecord	objSlot;
            EquationFontInfo	font = new EquationFontInfo();
            RECT		rect = new RECT();
            byte  		theChar;
            int 		elType;
            int 		codePosition;
            int 		slotIndex;
            int			size;
            int				spacingPoints;
            int 			i;
            int			numIntegrals;
            int         leftOff = 0;
            int         numOffset, fontHeight = 0, fontAscent = 0,
                        curveMargin, heightDiff, lineHigh;
            int         integralcharacterWidth;
            int         integralLocation;
            int         integralHeight;
            Pen         crcPen;

            objTemplate = objEqRecord.templateList[whichTemplate];
            elType = HIWORD(objTemplate.templateType);
            codePosition = objTemplate.codePosition;
            slotIndex = IEQFindSlot(objEqRecord, codePosition);
            objSlot = objEqRecord.slot[slotIndex];

            spacingPoints = IEQGetSpacingPoints(objEqRecord, -1);

            if (objTemplate.defaultSize != 32767)
            {
                size = objTemplate.defaultSize;
            }
            else if (objSlot.defaultSize == -1)
            {
                size = -4;
            }
            else
            {
                size = -5;
            }

            IEQSetFont(objEqRecord, -6, size, font, true);

            theChar = EQ_CODE_MINUS;
            IEQGetMetrics(objEqRecord, 1, theChar.ToString(), ref fontHeight, ref fontAscent, ref leftOff, null, font, glf);
            // integralLocation is the same midpoint of the minus character's metrics that recalc
            // uses, so both routines centre the sign alike.
            integralLocation = (fontHeight + fontAscent) / 2;
            switch (elType)
            {
                case 11:
                case 12:
                case 13:
                    numOffset = -9;		/* INTEGRALINVDIV */
                    theChar = 216;		/* INFINITY */
                    break;
                default:
                    numOffset = -6;		/* INTEGRALDIV */
                    theChar = EQ_CODE_INTEGRAL;		/* INTEGRAL */
                    break;
            }

            /* get smaller integrals */
            IEQSetFont(objEqRecord, numOffset, size, font, true);
            x += LOWORD(objTemplate.templateData);
            y += HIWORD(objTemplate.templateData);
            numIntegrals = IntegralGetNumIntegrals(elType);
            // Each step along the row uses the width of the integral character, even when
            // character 216 is the one being drawn.
            integralcharacterWidth = IEQGetCharWidth(objEqRecord, EQ_CODE_INTEGRAL);
            IEQGetMetrics(objEqRecord, 1, theChar.ToString(), ref fontHeight, ref fontAscent, ref leftOff, null, font, glf);
            fontAscent--;
            heightDiff = fontHeight - fontAscent;
            // Shifts each glyph so it centres about integralLocation. For example, fontHeight 30
            // and fontAscent 24 become ascent 23 and heightDiff 7, so integralHeight = 30-(10+3) =
            // 17.
            integralHeight = fontHeight - (integralLocation + heightDiff / 2);

            rect.top = y - fontHeight;
            rect.bottom = y - fontAscent;
            rect.left = x;
            /* rect now bounds integrals -- use it to draw */
            for (i = 0; i < numIntegrals; i++)
            {
                IEQDrawChar(objEqRecord, x, y + integralHeight, theChar);
                x += integralcharacterWidth;
            }

            // The right edge of rect ends one spacing unit past the last sign. Only the ring below
            // uses rect.
            rect.right = x + spacingPoints;

            // The ring for types 14 and above is one fifth of the glyph band high, centred at y
            // minus integralLocation, and half a spacing unit wider, drawn with a pen of spacing
            // width 11. A band of 25 gives an ellipse 5 high.
            if (elType >= 14)
            { // if integralAndCirlce - draw the circle 
                curveMargin = IEQGetSpacingPoints(objEqRecord, 11);
                lineHigh = (int)rect.bottom - (int)rect.top;
                heightDiff = lineHigh / 5;
                rect.top = y - integralLocation - heightDiff / 2;
                rect.bottom = rect.top + heightDiff;
                rect.right = rect.right + (spacingPoints / 2);
                crcPen = CreatePen(DashStyle.Solid, curveMargin, Color.Black);
                objGraphics.DrawEllipse(crcPen, rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
            }
        }
        #endregion

        #region when shape inserting and working
        /// <summary>
        /// Replaces the selection, or inserts at the cursor, with character code 11 styled as math
        /// at the given size. It then records a shape of the given type at that position, collapses
        /// the cursor just after it, and recalculates if asked. It returns false without changing
        /// anything when 50 shapes already exist, or when nothing is selected and the text is full.
        /// </summary>
        private bool IEQInsertShape(EquationRecord objEqRecord, int shapeType, int size,
                    bool recalc, bool redraw)
        {
            EquationShapeRecord objShape = new EquationShapeRecord();
            byte[] theChar;
            int begin, end;
            int tmpMostRecentSize;	// restore most recent after text operations...
            int tmpMostRecentStyle;

            // Save size and style state since it is used as the last item inserted
            tmpMostRecentSize = objEqRecord.mostRecentSize;
            tmpMostRecentStyle = objEqRecord.mostRecentStyle;

            // 32767 becomes 0. A style size of 0 later tells IEQRecalcShape and IEQDrawShape to
            // use the slot's default size.
            if (size == 32767)
                size = 0;

            if (objEqRecord.numShapes == 50)
                return false;

            begin = objEqRecord.beginSelect;
            end = objEqRecord.endSelect;
            // The length limit is checked only for an empty selection. A non-empty selection is
            // removed first, so the inserted character replaces at least one.
            if (begin == end)
            {//nothing is selected, simply insert the shape
                if ((objEqRecord.textLength + 1) > EQ_MAX_CHARACTERS)
                    return false;
            }
            else
            {
                IEQRemoveText(objEqRecord, begin, end, true);
            }
            // Only the first byte of the two-byte array is inserted, since the count passed is 1.
            theChar = new byte[2];
            theChar[0] = 11;

            IEQInsertText(objEqRecord, begin, theChar, 1, true);
            IEQApplyStyle(objEqRecord, begin, begin + 1, EQ_STYLE_MATH, EQ_STYLE_MATH, size, 3);
            // now set up the shapeInfo
            objEqRecord.shape[shapesIndex] = objShape;
            shapesIndex++;
            int index = objEqRecord.numShapes;
            objShape = objEqRecord.shape[index];

            objShape.beginPosition = begin;
            objShape.shapeType = shapeType;

            // numShapes grows only after the entry is filled, because IEQFindShape searches just
            // the first numShapes records.
            objEqRecord.numShapes++;
            // restore styles
            objEqRecord.mostRecentStyle = tmpMostRecentStyle;
            objEqRecord.mostRecentSize = tmpMostRecentSize;

            // The cursor and both selection ends move just past the inserted shape character.
            objEqRecord.cursor = begin + 1;
            objEqRecord.beginSelect = objEqRecord.cursor;
            objEqRecord.endSelect = objEqRecord.cursor;

            if (recalc)
            {
                IEQRecalculate(objEqRecord, -1);
            }
            return true;
        }

        /// <summary>
        /// Checks where x falls within the shape at position, if one exists. If x lies inside the
        /// shape's width plus its leading space, locatePosition becomes position or position+1,
        /// whichever half x is in. The return is that total width, or 0 with no shape. For example,
        /// with width 10 and spaceBefore 2 the total is 12: x=6 gives position, x=7 gives
        /// position+1, and x=13 leaves locatePosition unchanged.
        /// </summary>
        private int IEQLocateXInShape(EquationRecord objEqRecord, int position, int x,
                            ref int locatePosition)
        {
            EquationShapeRecord objShape;
            int nearer;
            int shape;
            int size = 0;

            shape = IEQFindShape(objEqRecord, position);
            if (shape >= 0)
            { // test this shape
                objShape = objEqRecord.shape[shape];
                size = objShape.width + objShape.spaceBefore;

                if (x <= size)
                { // it is in our area
                    if (x <= (size / 2))
                        nearer = 0;
                    else
                        nearer = 1;
                    locatePosition = position + nearer;
                }
            }
            return size;
        }

        private void IEQRecalcShape(EquationRecord objEqRecord, int slotIndex, int position,
                            int styleIndex)
        {
            EquationShapeRecord objShape;
            EquationSlotRecord objSlot;
            EquationStyleRecord objStyle;
            objStyle = objEqRecord.style[styleIndex];
            objSlot = objEqRecord.slot[slotIndex];

            int size = objStyle.size;
            // A style size of 0 falls back to the slot's default, and IEQGetShapeSize resolves
            // negative size codes and applies zoom.
            if (size == 0)
                size = objSlot.defaultSize;

            size = IEQGetShapeSize(objEqRecord, size);

            int shape = IEQFindShape(objEqRecord, position);
            if (shape >= 0)
            { // recalc this shape
                objShape = objEqRecord.shape[shape];

                int offsetA = IEQGetSpacingPoints(objEqRecord, -1);
                objShape.spaceBefore = IEQGetSpaceWidth(objEqRecord, slotIndex, position, 0);

                // Sizes per shape type at size 12: types 0 and 2 are 12 by 12. Type 1 is 16 wide,
                // 9 high, with baseline 9. Types 3 and 4 grow to 15, then round up to an even 16,
                // and are square.
                int width = size, sizeOfLine = size, subjscr = size;
                switch (objShape.shapeType)
                {
                    case 0:
                        break;
                    case 1:
                        sizeOfLine -= sizeOfLine / 4;
                        width += width / 3;
                        subjscr = sizeOfLine;
                        break;
                    case 2:
                        break;
                    case 3:
                    case 4:
                        width += width / 4;
                        // An even width keeps width/2 exact, which IEQDrawShape uses to centre the
                        // dot of type 4.
                        if ((width % 2) == 1)
                            width++;
                        sizeOfLine = width;
                        break;
                }
                // The line thickness is added so the stroke fits inside the box. IEQDrawShape
                // subtracts it again.
                objShape.width = width + offsetA;
                objShape.height = sizeOfLine + offsetA;
                objShape.baseline = subjscr;
                // The shape is merged into its slot: the baseline and the part below it each take
                // the larger value, the width grows by the shape and its leading space, and the
                // slot is marked as holding a shape.
                subjscr = Math.Max(objSlot.baseline, objShape.baseline);
                int lineHigh = Math.Max(objSlot.height - objSlot.baseline, objShape.height - objShape.baseline);
                objSlot.width = objSlot.width + objShape.width + objShape.spaceBefore;
                objSlot.height = subjscr + lineHigh;
                objSlot.baseline = subjscr;
                objSlot.eSubscriptType = SubscriptType.EQ_SHAPE;
            }
        }

        /// <summary>
        /// Strokes the shape at position inside the slot at x, y with a pen as wide as the line
        /// thickness. It returns spaceBefore plus the shape's recorded width. With no matching
        /// shape it draws nothing and returns the resolved size.
        /// </summary>
        private int IEQDrawShape(EquationRecord objEqRecord, int slotIndex, int position,
                            int styleIndex, int x, int y)
        {
            EquationShapeRecord objShape;
            EquationSlotRecord objSlot;
            EquationStyleRecord objStyle;
            Pen pen;
            RECT lineRect = new RECT();
            objStyle = objEqRecord.style[styleIndex];
            objSlot = objEqRecord.slot[slotIndex];

            int size = objStyle.size;
            if (size == 0)
                size = objSlot.defaultSize;

            size = IEQGetShapeSize(objEqRecord, size);

            objShape = null;
            int width = size, height, middle, left = 0, right = 0;
            int shape = IEQFindShape(objEqRecord, position);
            if (shape >= 0)
            { // draw this shape
                objShape = objEqRecord.shape[shape];

                left = objShape.spaceBefore;
                right = IEQGetSpacingPoints(objEqRecord, -1);
                // Removing the stroke width recovers the drawable box that IEQRecalcShape
                // enlarged.
                width = objShape.width - right;
                height = objShape.height - right;

                x += left;
                // Moves y so the shape's baseline lines up with the slot's baseline, then adds the
                // current font size.
                y = y + (objSlot.baseline - objShape.baseline);

                y = y + (int)gfont.Size;

                pen = CreatePen(DashStyle.Solid, right, Color.Black);
                if (pen != null)
                {
                    Point p1, p2;
                    p1 = new Point();
                    p2 = new Point();
                    switch (objShape.shapeType)
                    {
                        // Type 0 is a triangle from the top middle down to the bottom right,
                        // across to the bottom left and back.
                        case 0:
                            x += right;
                            middle = width / 2;
                            p1.X = x + middle;
                            p1.Y = y;
                            p2.X = x + (2 * middle);
                            p2.Y = y + height;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x;
                            p2.Y = y + height;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x + middle;
                            p2.Y = y;
                            objGraphics.DrawLine(pen, p1, p2);
                            break;
                        // Type 1 is a parallelogram: its top edge runs from a quarter of the width
                        // to the right end, and its bottom edge runs from the left end to three
                        // quarters of the width.
                        case 1:
                            x += right;
                            middle = width / 4;
                            p1.X = x;
                            p1.Y = y + height;
                            p2.X = x + middle;
                            p2.Y = y;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x + width;
                            p2.Y = y;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x + width - middle;
                            p2.Y = y + height;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x;
                            p2.Y = y + height;
                            objGraphics.DrawLine(pen, p1, p2);
                            break;
                        // Type 2 is a rectangle of four lines. Unlike the other types, it is not
                        // shifted right by the stroke width.
                        case 2:
                            p1.X = x;
                            p1.Y = y;
                            p2.X = x + width;
                            p2.Y = y;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x + width;
                            p2.Y = y + height;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x;
                            p2.Y = y + height;
                            objGraphics.DrawLine(pen, p1, p2);
                            p1 = p2;
                            p2.X = x;
                            p2.Y = y;
                            objGraphics.DrawLine(pen, p1, p2);
                            break;
                        // Types 3 and 4 are an ellipse. Type 4 adds a small dot of 2 units, or the
                        // stroke width, centred at width/2 on both axes, which holds because these
                        // types are square.
                        case 3:
                        case 4:
                            x += right;
                            objGraphics.DrawEllipse(pen, new Rectangle(x, y, width, height));
                            if (objShape.shapeType == 4)
                            {
                                int hu = 0;
                                middle = width / 2;
                                if (right == 1)
                                {
                                    lineRect.left = x + (middle - 1);
                                    lineRect.top = y + (middle - 1);
                                    lineRect.right = lineRect.left + 2;
                                    lineRect.bottom = lineRect.top + 2;
                                    hu = 2;
                                }
                                else
                                {
                                    lineRect.left = x + middle - (right / 2);
                                    lineRect.top = y + middle - (right / 2);
                                    lineRect.right = lineRect.left + right;
                                    lineRect.bottom = lineRect.top + right;
                                    hu = right;
                                }
                                objGraphics.DrawEllipse(pen, new Rectangle((int)lineRect.left, (int)lineRect.top, hu, hu));
                            }
                            break;
                    }
                }
            }
            return (left + width + right);
        }

        /// <summary>
        /// Returns the index of the first of the first numShapes records whose beginPosition equals
        /// position, or -1 when none matches.
        /// </summary>
        private int IEQFindShape(EquationRecord objEqRecord, int position)
        {
            EquationShapeRecord objShape;
            int shape = -1;
            for (int count = 0; count < objEqRecord.numShapes; count++)
            {
                objShape = objEqRecord.shape[count];

                if (objShape.beginPosition == position)
                {
                    shape = count;
                    break;
                }
            }
            return (shape);
        }

        /// <summary>
        /// A negative size -k reads defaultSize[k-1] from the equation preferences, so -1 reads
        /// entry 0 and -3 reads entry 2. Zero or positive sizes are used as given. Every result is
        /// multiplied by zoomFactor.
        /// </summary>
        private int IEQGetShapeSize(EquationRecord objEqRecord, int size)
        {
            if (size <= -1)
            {
                size = objEqRecord.equationPrefs.defaultSize[Math.Abs(size + 1)];
            }
            size *= objEqRecord.zoomFactor;
            return (size);
        }
        #endregion

        /// <summary>
        /// Dispatches summation messages the same way IntegralTemplate does: 1 and 2 answer 1, 12
        /// answers 3, 3 to 5 run recalc, draw and init, 6 to 8 return a position or pile count, and
        /// any other number answers 0.
        /// </summary>
        private long SummationTemplate(EquationRecord objEqRecord, int whichTemplate, int msg, byte[] lParam1, long lParam2)
        {
            long retVal = 0;
            switch (msg)
            {
                case 1:
                    retVal = 1;
                    break;

                case 2:
                    retVal = 1;
                    break;

                case 3:
                    SummationRecalc(objEqRecord, whichTemplate);
                    break;

                case 4:
                    SummationDraw(objEqRecord, whichTemplate, LOWORD(lParam2), HIWORD(lParam2));
                    break;

                case 5:
                    SummationInit(objEqRecord, whichTemplate);
                    break;

                case 6:
                    retVal = SummationLeftArrow(objEqRecord, whichTemplate);
                    break;

                case 7:
                    retVal = SummationRightArrow(objEqRecord, whichTemplate);
                    break;

                case 8:
                    retVal = SummationGetNumPiles(objEqRecord, whichTemplate);
                    break;

                case 12:
                    retVal = 3;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Sets up piles the same way IntegralInit does: the operand keeps the descent flag, and
        /// each limit pile and its first slot get -2 or -3 depending on the enclosing slot's
        /// default.
        /// </summary>
        private void SummationInit(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationPileRecord objPile;
            EquationSlotRecord objSlot;
            EquationTemplateRecord objTemplate;

            objTemplate = objEqRecord.templateList[whichTemplate];
            int numPiles = (objTemplate.endPileIndex - objTemplate.beginPileIndex + 1);

            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            objPile.flags |= EQ_PILE_ALWAYS_DESCENT;

            if (numPiles > 1)
            {
                int slotIndex = IEQFindSlot(objEqRecord, objTemplate.codePosition);
                objSlot = objEqRecord.slot[slotIndex];

                int size = objSlot.defaultSize;

                if (size == -1)
                {
                    size = -2; // TINY
                }
                else
                {
                    size = -3; // SUB
                }

                for (int count = objTemplate.beginPileIndex + 1;
                        count <= objTemplate.endPileIndex;
                        count++)
                {
                    objPile = objEqRecord.pile[count];
                    objPile.flags |= EQ_PILE_ALWAYS_DESCENT;
                    objPile.flags |= 0x10L;
                    objPile.defaultSize = size;

                    slotIndex = objPile.beginSlotIndex;
                    objSlot = objEqRecord.slot[slotIndex];
                    objSlot.defaultSize = size;
                }
            }
        }

        /// <summary>
        /// The pile count depends on the element type modulo 5: remainder 0 gives 1, remainders 1
        /// and 3 give 2, and remainders 2 and 4 give 3. For example, type 7 gives 3 and type 8
        /// gives 2.
        /// </summary>
        private int SummationGetNumPiles(EquationRecord objEqRecord, int whichTemplate)
        {
            int numPiles;
            EquationTemplateRecord objTemplate;
            int elementType;

            objTemplate = objEqRecord.templateList[whichTemplate];
            elementType = HIWORD(objTemplate.templateType) % 5;
            switch (elementType)
            {
                case 0:
                    numPiles = 1;
                    break;

                case 1:
                case 3:
                    numPiles = 2;
                    break;

                default:
                    numPiles = 3;
                    break;
            }
            return (numPiles);
        }

        /// <summary>
        /// Answers message 6 with the end position of the operand pile's first slot, as
        /// IntegralLeftArrow does.
        /// </summary>
        private int SummationLeftArrow(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate;
            EquationPileRecord objPile;
            EquationSlotRecord objSlot;
            int n;
            int returnEndOfSlot;

            objTemplate = objEqRecord.templateList[whichTemplate];
            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            objSlot = objEqRecord.slot[objPile.beginSlotIndex];

            n = IEQFindEndOfSlot(objEqRecord, objSlot.beginPosition);
            returnEndOfSlot = n;

            return (returnEndOfSlot);
        }

        /// <summary>
        /// Answers message 7 with the begin position of the operand pile's first slot, as
        /// IntegralRightArrow does.
        /// </summary>
        private int SummationRightArrow(EquationRecord objEqRecord, int whichTemplate)
        {
            EquationTemplateRecord objTemplate;
            EquationPileRecord objPile;
            EquationSlotRecord objSlot;
            int n;
            int returnBeginOfSlot;

            objTemplate = objEqRecord.templateList[whichTemplate];
            objPile = objEqRecord.pile[objTemplate.beginPileIndex];
            objSlot = objEqRecord.slot[objPile.beginSlotIndex];

            n = objSlot.beginPosition;
            returnBeginOfSlot = n;

            return (returnBeginOfSlot);
        }
    }
}
