/*
 * Lays out and draws parts of an equation held as a byte stream in an EquationRecord: script and
 * over/under templates, the embellishment codes that follow a character, and the nested pile, slot
 * and style-run drawing walk. SubscriptTemplate is a message dispatcher, and message 3 runs
 * SubscriptRecalc, which places a template's piles and sets the template's width, baseline and
 * height, sometimes against a neighbouring template. Each embellishment is stored as a byte pair
 * (3, then an embellishment number) right after its character. IEQGetEmbellishmentDimensions
 * measures these pairs, IEQRecalcEmbellishment grows the slot to fit them, IEQDrawEmbellishment
 * paints them, and IEQAddEmbellishment inserts a new pair after ValidateEmbellishment approves it.
 * Drawing goes IEQDrawPile, then IEQDrawSlot, then IEQDrawStyleRun, which hands each item to the
 * template, text, variable, shape or embellishment drawer and toggles the shared bTemplateDraw
 * field around them.
 */
using System;
using garviNo;
using System.Drawing;
using System.Runtime.InteropServices;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {

        #region XNY Processing

        /// <summary>
        /// Creates the subscript template, recalculates its size, and positions each of the 
        /// component piles of the template.
        /// </summary>
        private int SubscriptRecalc(EquationRecord objEquation, int whichTemplate)
        {
            // Pile and slot records are fetched from objEquation by index, and each case of the
            // second switch writes x and y into them; coordinates are relative to the template's
            // top-left corner, with y growing downward, since baselines are computed as a top plus
            // a height.
            EquationPileRecord xPile, yPile, midPile;
            EquationSlotRecord parentSlot;
            EquationTemplateRecord thisTemplate, midTemplate;

            int iter;
            int j;
            int slotIndex;
            int offset;
            int subscriptType;
            int charBefore;
            int superscriptBase;
            int baseBase;
            int pileBase;
            int y;
            int xX, xY, xLineDescent, xLineAscent, yX, yLineAscent;
            int minimumGap;
            int extraX;
            int extraXLeft;
            int minSubLimSup;
            int spaceWidth;

            int charBehaviorX;
            RECT embellishRect = new RECT();
            RECT embellishExtra = new RECT();
            int embellishDescent = 0;
            bool isKernable = false;
            bool isWordEnder = false;

            // The high word of templateType selects the layout variant, and codePosition is the
            // byte position of the template marker in equationText.
            thisTemplate = objEquation.templateList[whichTemplate];
            subscriptType = HIWORD(thisTemplate.templateType);
            charBefore = thisTemplate.codePosition;
            // The slot that holds the template marker gives the left bound (offset) for
            // IEQValidatePosition and supplies the gap, space width and heights used below.
            slotIndex = IEQFindSlot(objEquation, charBefore);
            parentSlot = objEquation.slot[slotIndex];
            offset = parentSlot.beginPosition;
            // minimumGap is the slot's own gap plus 2 and is the smallest vertical distance
            // allowed between stacked piles; spaceWidth is half the slot's space width and is used
            // as the superscript indent after a kernable character.
            minimumGap = parentSlot.minimumGap + 2;
            spaceWidth = parentSlot.spaceWidth / 2;
            // y is the spacing value for index -1; it is the top offset of the first pile and the
            // floor that a subscript pile may not rise above.
            y = IEQGetSpacingPoints(objEquation, -1);
            // superscriptBase is spacing percentage 3 of the host slot's height above its descent,
            // and baseBase is spacing percentage 4 of its full normal height; both are taken
            // before parentSlot is reassigned.
            superscriptBase = IEQGetSpacingPercentage(objEquation, parentSlot.normalHeight - parentSlot.normalDescent, 3);
            baseBase = IEQGetSpacingPercentage(objEquation, parentSlot.normalHeight, 4);
            xPile = objEquation.pile[thisTemplate.endPileIndex];
            // parentSlot now switches to the first slot of the template's last pile, so
            // minSubLimSup and pileBase are scaled from that pile's metrics, not from the host
            // slot's.
            parentSlot = objEquation.slot[xPile.beginSlotIndex];
            minSubLimSup = IEQGetSpacingPercentage(objEquation, parentSlot.normalHeight, 6);
            pileBase = IEQGetSpacingPercentage(objEquation, parentSlot.normalHeight - parentSlot.normalDescent, 5);
            // pileBase is floored at minimumGap, so an over pile is never closer to its base than
            // the minimum gap.
            if (pileBase < minimumGap) pileBase = minimumGap;
            // Each layout case below overwrites this with its own type on whichever slot
            // parentSlot refers to at that point; a variant that matches no case leaves it
            // UNDEFINED.
            parentSlot.eSubscriptType = SubscriptType.UNDEFINED;  // No subscript, just a template
            // The right-side variants look one byte to the left for an adjacent template, variants
            // 3 to 5 look one byte to the right, and every other variant looks for none (iter -1).
            switch (subscriptType)
            {
                case EQ_SUPER_RIGHT:
                case EQ_SUB_RIGHT:
                case EQ_SUPER_SUB_RIGHT:
                    iter = charBefore - 1;
                    break;
                case 3:
                case 4:
                case 5:
                    iter = charBefore + 1;
                    break;
                default:
                    iter = -1;
                    break;
            }
            midTemplate = null;
            // When a template exists at the neighbouring byte it becomes midTemplate; one on the
            // right is recalculated first so its baseline and height are current, while one on the
            // left is used as it stands.
            if (iter >= 0)
            {
                j = IEQFindTemplate(objEquation, iter);
                if (j >= 0)
                {
                    midTemplate = objEquation.templateList[j];
                    if (iter > charBefore)
                    {
                        IEQRecalcTemplate(objEquation, -1, iter);
                    }
                }
            }
            // Each case positions the piles and sets the template's width, baseline and height;
            // only the listed variants are laid out, and any other variant leaves the piles and
            // template size untouched.
            switch (subscriptType)
            {
                case EQ_SUPER_RIGHT:
                case 3:
                    // A lone superscript uses the first pile and starts one unit in from the left
                    // edge.
                    xPile = objEquation.pile[thisTemplate.beginPileIndex];
                    xPile.x = 1;
                    // Without a neighbouring template, if the character before the marker
                    // validates to itself and IEQGetCharacterBehavior reports it kernable, the
                    // superscript is indented by half a space width.
                    if ((midTemplate == null) && (subscriptType == EQ_SUPER_RIGHT))
                    {
                        iter = IEQValidatePosition(objEquation, charBefore - 1, offset, 32767, -1, false);
                        if (iter == charBefore - 1)
                        {
                            IEQGetCharacterBehavior(objEquation, parentSlot, iter, 1, ref isWordEnder, ref isKernable);
                            if (isKernable)
                            {
                                xPile.x = spaceWidth;
                            }
                        }
                    }
                    xPile.y = y;
                    // Width is the pile's right edge plus a one-unit margin, e.g. x 1 and pile
                    // width 20 give 22.
                    thisTemplate.width = xPile.x + xPile.width + 1;
                    if (midTemplate != null)
                    {
                        // Next to a template, the baseline is the neighbour's baseline plus half
                        // the superscript's height, e.g. 30 + 16/2 = 38; the height stops one unit
                        // below the baseline, so the template has no descent.
                        thisTemplate.baseline = midTemplate.baseline + xPile.height / 2;
                        thisTemplate.height = thisTemplate.baseline + 1;
                    }
                    else
                    {
                        // Standing alone, the baseline sits superscriptBase below the
                        // superscript's bottom, e.g. top 2, height 16, superscriptBase 6 give
                        // baseline 24 and height 25.
                        thisTemplate.baseline = xPile.y + xPile.height + superscriptBase;
                        thisTemplate.height = thisTemplate.baseline + 1;
                    }
                    parentSlot.eSubscriptType = SubscriptType.EQ_SUPER_RIGHT;
                    break;
                case EQ_SUB_RIGHT:
                case 4:
                    xPile = objEquation.pile[thisTemplate.beginPileIndex];
                    xPile.x = 1;
                    thisTemplate.width = xPile.x + xPile.width + 1;
                    // parentSlot becomes the subscript pile's first slot, whose baseline places
                    // the pile and which receives the subscript type.
                    iter = xPile.beginSlotIndex;
                    parentSlot = objEquation.slot[iter];
                    if (midTemplate != null)
                    {
                        // Next to a template, the subscript's vertical middle sits on the
                        // neighbour's bottom edge and the template shares the neighbour's
                        // baseline.
                        xPile.y = midTemplate.height - xPile.height / 2;
                        thisTemplate.baseline = midTemplate.baseline;
                        thisTemplate.height = xPile.y + xPile.height + 1;
                    }
                    else
                    {
                        // The template baseline starts at 0 and the pile is placed so its own
                        // baseline falls baseBase below it; if that would put the pile above the
                        // top offset y, the pile is pushed down to y and the baseline moves down
                        // by the same amount. E.g. baseBase 8, slot baseline 12 give -4; with y 2,
                        // extraX is 6, the baseline becomes 6 and the pile's baseline 2 + 12 = 14
                        // = 6 + 8.
                        thisTemplate.baseline = 0;
                        xPile.y = baseBase - parentSlot.baseline;
                        if (xPile.y < y)
                        {
                            extraX = y - xPile.y;
                            thisTemplate.baseline += extraX;
                            xPile.y = y;
                        }
                        thisTemplate.height = xPile.y + xPile.height + 1;
                    }
                    parentSlot.eSubscriptType = SubscriptType.EQ_SUB_RIGHT;
                    break;
                case EQ_SUPER_SUB_RIGHT:
                case 5:
                    // In the combined layout the superscript is the second pile (xPile) and the
                    // subscript the first (yPile).
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    xPile.x = 1;
                    extraXLeft = 0;
                    if ((midTemplate == null) && (subscriptType == EQ_SUPER_SUB_RIGHT))
                    {
                        // When validation backs up past the preceding byte, the character found
                        // there is measured together with its embellishments, and a positive
                        // right-hand extra room becomes the superscript's indent so it clears
                        // them; otherwise the kerning rule of the plain superscript applies.
                        iter = IEQValidatePosition(objEquation, charBefore - 1, offset, 32767, -1, false);
                        if (iter < charBefore - 1)
                        {
                            charBehaviorX = IEQGetStyleIndex(objEquation, iter, ref extraXLeft, false);
                            IEQGetEmbellishmentDimensions(objEquation, slotIndex, iter, charBehaviorX, 
                                                ref embellishRect, ref embellishExtra, ref embellishDescent);
                            if (embellishExtra.right > 0)
                            {
                                xPile.x = (int)embellishExtra.right;
                            }
                        }
                        else
                        {
                            IEQGetCharacterBehavior(objEquation, parentSlot, iter, 1, ref isWordEnder, ref isKernable);
                            if (isKernable)
                            {
                                xPile.x = spaceWidth;
                            }
                        }
                    }
                    xPile.y = y;
                    // Each pile's extent includes a one-unit margin on both sides, and the
                    // template is as wide as the wider one.
                    xX = xPile.x + xPile.width + 1;
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yPile.x = 1;
                    yX = yPile.x + yPile.width + 1;
                    thisTemplate.width = Math.Max(xX, yX);
                    // Variant 5 moves both piles so their right edges line up with the template's
                    // right edge, e.g. template width 30 and xX 22 put the superscript at x 8.
                    if (subscriptType == 5)
                    {
                        xPile.x = thisTemplate.width - xX;
                        yPile.x = thisTemplate.width - yX;
                    }
                    if (midTemplate != null)
                    {
                        // Next to a template, the baseline follows the superscript rule, and the
                        // subscript's middle is placed on the neighbour's bottom edge, shifted by
                        // how far this template's baseline lies below the neighbour's.
                        thisTemplate.baseline = midTemplate.baseline + xPile.height / 2;
                        yPile.y = midTemplate.height + (thisTemplate.baseline - midTemplate.baseline) - yPile.height / 2;
                    }
                    else
                    {
                        // Standing alone, the subscript's baseline is placed baseBase below the
                        // template baseline but never less than minimumGap below the superscript's
                        // bottom, e.g. baseline 24, baseBase 8, sub slot baseline 12 give 20,
                        // raised to 22 when the superscript ends at 18 and minimumGap is 4.
                        thisTemplate.baseline = xPile.y + xPile.height + superscriptBase;
                        xLineDescent = xPile.y + xPile.height;
                        iter = yPile.beginSlotIndex;
                        parentSlot = objEquation.slot[iter];
                        yPile.y = thisTemplate.baseline + baseBase - parentSlot.baseline;
                        if (yPile.y < xLineDescent + minimumGap)
                        {
                            yPile.y = xLineDescent + minimumGap;
                        }
                    }
                    // On the neighbour path parentSlot still refers to the slot fetched from the
                    // last pile, so the type lands there; on the standalone path it lands on the
                    // subscript's first slot.
                    parentSlot.eSubscriptType = SubscriptType.EQ_SUPER_SUB_RIGHT;
                    thisTemplate.height = yPile.y + yPile.height + 1;
                    break;
                case EQ_OVER:
                case 12:
                    // Over layout: the second pile sits at the top offset, the first pile (the
                    // base) sits pileBase below it, both are centred in a width of the wider pile
                    // plus 2, and the baseline is the base pile's baseline.
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    xPile.y = y;
                    xX = xPile.width + 2;
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yX = yPile.width + 2;
                    thisTemplate.width = Math.Max(xX, yX);
                    xPile.x = (thisTemplate.width - xPile.width) / 2;
                    yPile.x = (thisTemplate.width - yPile.width) / 2;
                    yPile.y = xPile.y + xPile.height + pileBase;
                    thisTemplate.baseline = yPile.y + yPile.baseline;
                    thisTemplate.height = yPile.y + yPile.height + 2;
                    parentSlot.eSubscriptType = SubscriptType.EQ_OVER;
                    break;
                case EQ_UNDER:
                case 13:
                    // Under layout: the base pile sits at the top and gives the template baseline;
                    // the under pile's first slot baseline is placed minSubLimSup below it, but
                    // the pile is kept at least minimumGap under the base.
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yPile.y = y;
                    yX = yPile.width + 2;
                    thisTemplate.baseline = yPile.y + yPile.baseline;
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    parentSlot = objEquation.slot[xPile.beginSlotIndex];
                    // The slot's own baseline and y offset inside the pile are subtracted so it is
                    // the slot's baseline, not the pile's top, that lands minSubLimSup below the
                    // template baseline.
                    xPile.y = thisTemplate.baseline + minSubLimSup -
                                (parentSlot.baseline + parentSlot.y);
                    if (xPile.y < yPile.y + yPile.height + minimumGap)
                    {
                        xPile.y = yPile.y + yPile.height + minimumGap;
                    }
                    thisTemplate.height = xPile.y + xPile.height + 2;
                    xX = xPile.width + 2;
                    thisTemplate.width = Math.Max(xX, yX);
                    // Piles are centred after the width is known, e.g. width 30 and pile width 20
                    // give x 5.
                    yPile.x = (thisTemplate.width - yPile.width) / 2;
                    xPile.x = (thisTemplate.width - xPile.width) / 2;
                    parentSlot.eSubscriptType = SubscriptType.EQ_UNDER;
                    break;
                case EQ_OVER_UNDER:
                case 14:
                    // Over-under layout: the third pile is on top, the first pile (the base)
                    // pileBase below it and giving the baseline, and the second pile below the
                    // base under the same rule as the under layout.
                    midPile = objEquation.pile[thisTemplate.beginPileIndex + 2];
                    midPile.y = y;
                    xX = midPile.width + 2;
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yX = yPile.width + 2;
                    yPile.y = midPile.y + midPile.height + pileBase;
                    thisTemplate.baseline = yPile.y + yPile.baseline;
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    // xLineAscent here holds the lower pile's width plus 2, so the template width
                    // is the largest of the three pile widths plus 2.
                    xLineAscent = xPile.width + 2;
                    thisTemplate.width = Math.Max(xX, Math.Max(yX, xLineAscent));
                    midPile.x = (thisTemplate.width - midPile.width) / 2;
                    yPile.x = (thisTemplate.width - yPile.width) / 2;
                    xPile.x = (thisTemplate.width - xPile.width) / 2;
                    parentSlot = objEquation.slot[xPile.beginSlotIndex];
                    xPile.y = thisTemplate.baseline + minSubLimSup -
                                (parentSlot.baseline + parentSlot.y);
                    if (xPile.y < yPile.y + yPile.height + minimumGap)
                    {
                        xPile.y = yPile.y + yPile.height + minimumGap;
                    }
                    thisTemplate.height = xPile.y + xPile.height + 2;
                    parentSlot.eSubscriptType = SubscriptType.EQ_OVER_UNDER;
                    break;
                case EQ_LARGE_SUPER:
                    // Large superscript: base and superscript sit side by side, and whichever of
                    // the base's ascent and the superscript's height plus superscriptBase is
                    // larger goes at the top offset, while the other is moved down by the
                    // difference. E.g. base baseline 30 and y 2 give 32, superscript 16 + 6 + 2
                    // gives 24, so the base sits at 2 and the superscript at 10, its bottom plus 6
                    // meeting the base baseline at 32.
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yLineAscent = yPile.baseline + y;
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    xY = xPile.height + superscriptBase + y;
                    if (yLineAscent > xY)
                    {
                        yPile.y = y;
                        xPile.y = yPile.y + (yLineAscent - xY);
                    }
                    else
                    {
                        xPile.y = y;
                        yPile.y = xPile.y + (xY - yLineAscent);
                    }
                    // The superscript starts minimumGap to the right of the base's right edge.
                    yPile.x = 1;
                    xPile.x = yPile.x + yPile.width + minimumGap;
                    thisTemplate.width = xPile.x + xPile.width + 1;
                    thisTemplate.baseline = yPile.y + yPile.baseline;
                    thisTemplate.height = yPile.y + yPile.height + 2;
                    parentSlot.eSubscriptType = SubscriptType.EQ_LARGE_SUPER;
                    break;
                case EQ_LARGE_SUB:
                    // Large subscript: the base sits at the top offset and fixes the baseline, and
                    // the subscript to its right has its first slot baseline baseBase below; if
                    // that puts the subscript above y, base, baseline and subscript all move down
                    // together.
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    iter = xPile.beginSlotIndex;
                    parentSlot = objEquation.slot[iter];
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yPile.y = y;
                    yPile.x = 1;
                    xPile.x = yPile.x + yPile.width + minimumGap;
                    thisTemplate.width = xPile.x + xPile.width + 1;
                    thisTemplate.baseline = yPile.y + yPile.baseline;
                    xPile.y = thisTemplate.baseline + baseBase - parentSlot.baseline;
                    if (xPile.y < y)
                    {
                        extraX = y - xPile.y;
                        yPile.y += extraX;
                        thisTemplate.baseline += extraX;
                        xPile.y = y;
                    }
                    thisTemplate.height = xPile.y + xPile.height + 2;
                    parentSlot.eSubscriptType = SubscriptType.EQ_LARGE_SUB;
                    break;
                case EQ_LARGE_SUPER_SUB:
                    // Large super-sub: the first pile is the base, the third the superscript and
                    // the second the subscript; vertical placement of base and superscript follows
                    // the large superscript rule.
                    yPile = objEquation.pile[thisTemplate.beginPileIndex];
                    yPile.x = 1;
                    yLineAscent = yPile.baseline + y;
                    xPile = objEquation.pile[thisTemplate.beginPileIndex + 2];
                    xPile.x = yPile.x + yPile.width + minimumGap;
                    xX = xPile.width;
                    xY = xPile.height + superscriptBase + y;
                    if (yLineAscent > xY)
                    {
                        yPile.y = y;
                        xPile.y = yPile.y + (yLineAscent - xY);
                    }
                    else
                    {
                        xPile.y = y;
                        yPile.y = xPile.y + (xY - yLineAscent);
                    }
                    thisTemplate.baseline = yPile.y + yPile.baseline;
                    xLineDescent = xPile.y + xPile.height;
                    // The subscript shares the superscript's x and obeys the same minimum-gap rule
                    // as the combined right layout, and the width takes the wider of the two
                    // scripts.
                    midPile = objEquation.pile[thisTemplate.beginPileIndex + 1];
                    midPile.x = xPile.x;
                    iter = midPile.beginSlotIndex;
                    parentSlot = objEquation.slot[iter];
                    midPile.y = thisTemplate.baseline + baseBase - parentSlot.baseline;
                    if (midPile.y < xLineDescent + minimumGap)
                    {
                        midPile.y = xLineDescent + minimumGap;
                    }
                    thisTemplate.height = midPile.y + midPile.height + 2;
                    yX = midPile.width;
                    thisTemplate.width = xPile.x + Math.Max(xX, yX) + 1;
                    parentSlot.eSubscriptType = SubscriptType.EQ_LARGE_SUPER_SUB;
                    break;
            }
            // The return value is 1 whatever layout ran.
            return 1;
        }

        /// <summary>
        /// This is the actual subscript template. Note that it doesn't do 
        /// any drawing at all.
        /// </summary>
        private long SubscriptTemplate(EquationRecord objEquation, int whichTemplate, int msg, byte[] lParam1, long lXNYValues)
        {
            long result = 1;

            // Messages 3 and 5 run the recalculation and initialisation and return 1; 6, 7, 8, 12
            // and 13 return their handler's value; 1, 2, 4 and any unlisted message return 1
            // without doing anything.
            switch (msg)
            {
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 1;
                    break;
                case 3:
                    SubscriptRecalc(objEquation, whichTemplate);
                    break;
                case 4:
                    result = 1;
                    break;
                case 5:
                    SubscriptInit(objEquation, whichTemplate);
                    break;
                case 6:
                    result = SubscriptLeftArrow(objEquation, whichTemplate);
                    break;
                case 7:
                    result = SubscriptRightArrow(objEquation, whichTemplate);
                    break;
                case 8:
                    result = SubscriptGetNumPiles(objEquation, whichTemplate);
                    break;
                case 12:
                    // Only the first byte of lParam1 is read, and any nonzero value passes true.
                    result = SubscriptGetBehavior(objEquation, whichTemplate, Convert.ToBoolean(lParam1[0]));
                    break;
                case 13:
                    result = Convert.ToInt64(SubscriptCanMoveLeft(objEquation, whichTemplate));
                    break;
                default:
                    break;
            }
            return result;
        }

        #endregion

        #region Embellishments

        /// <summary>
        /// Given a location, this calculates the size of the character there together with its 
        /// embellishments (codepoints in MathEQ that modify the appearance of the character before them).
        /// </summary>
        /// <returns>The number of characters taken by the character and its embellishments.</returns>
        private int IEQGetEmbellishmentDimensions(EquationRecord objEqRecord, int slotIndex,
                                                int position, int styleIndex, ref RECT r,
                                                ref RECT extraRoom, ref int descent)
        {
            EquationStyleRecord style;
            EquationSlotRecord slot;
            EquationFontInfo fontInfo = new EquationFontInfo();
            EquationTemplateRecord template;
            EquationPrefRecord prefs;
            RECT[] bounds = new RECT[1];

            byte thisChar, baseChar;
            int templateIndex;
            int baseline = 0, height = 0;
            int testBase, testHeight;
            int chWidth;
            int embellishWidth;
            int embellishBase = 0, embellishHeight = 0;
            int extraBase;
            int leftText;
            int rightSqueeze;
            int yPos;
            int pointSize;
            int embellishSize;
            int maxNumChars;
            int slotBottomSpacingPoints;
            int xOffset;

            int sizeGap;
            int curFont;
            int graphemeError;
            int embellishError = 0;

            sizeGap = 0;

            // The character byte at position, its style and its slot determine the font used for
            // measuring.
            slot = objEqRecord.slot[slotIndex];
            thisChar = objEqRecord.equationText[position];
            baseChar = thisChar;
            style = objEqRecord.style[styleIndex];
            // A style size of 0 falls back to the slot's default size.
            pointSize = style.size;
            if (pointSize == 0)
            {
                pointSize = slot.defaultSize;
            }
            // The math style picks a font per character through its override index; any other
            // style uses its master index directly.
            if (style.masterDataIndex == EQ_STYLE_MATH)
            {
                curFont = IEQGetOverrideIndex(style.overrideDataIndex, (char)thisChar);
            }
            else
            {
                curFont = style.masterDataIndex;
            }
            IEQSetFont(objEqRecord, curFont, pointSize, fontInfo, true);

            // A template marker is measured from its template record: the baseline is its ascent
            // and height is stored negated as the part below the baseline, e.g. height 40 and
            // baseline 30 give -10, with zero glyph width.
            if (thisChar == 1)     // A template
            {
                templateIndex = IEQFindTemplate(objEqRecord, position);
                template = objEqRecord.templateList[templateIndex];
                baseline = template.baseline;
                height = -(template.height - template.baseline);
                bounds[0].left = 0;
                bounds[0].right = 0;
                chWidth = 0;
                testBase = baseline;
                xOffset = 0;
            }
            else
            {
                // A plain character is measured by IEQGetMetrics; xOffset is the horizontal lean
                // of the glyph at its top from the font slope, e.g. baseline 20, run 1 and rise 4
                // give 5.
                graphemeError = 0;
                IEQGetMetrics(objEqRecord, 1, thisChar.ToString(), ref baseline, ref height, 
                                    ref graphemeError, bounds, fontInfo, glf);
                chWidth = IEQGetCharWidth(objEqRecord, thisChar);
                testBase = IEQGetSpacingPercentage(objEqRecord, slot.normalHeight, 18);
                xOffset = baseline * fontInfo.charSlopeRun / fontInfo.charSlopeRise;
            }
            // r is the character box: top is the ascent, bottom the negated descent and right the
            // ink width from the metrics.
            r.left = 0;
            r.right = bounds[0].right;
            r.top = baseline;
            r.bottom = height;
            // descent is the smaller of the font descent and one more than the glyph's drop below
            // the baseline, e.g. height -5 and font descent 4 give 4.
            descent = Math.Min(fontInfo.descent, -height + 1);
            // Left room starts at the space width IEQGetSpaceWidth gives for this position; top,
            // right and bottom room start at 0 and only grow in the loop.
            extraRoom.left = IEQGetSpaceWidth(objEqRecord, slotIndex, position, 0);
            extraRoom.top = 0;
            extraRoom.right = 0;
            extraRoom.bottom = 0;
            testHeight = 0;
            rightSqueeze = 0;
            // slotBottomSpacingPoints (spacing entry 17) is the vertical step added for each
            // accent stacked above the character.
            slotBottomSpacingPoints = IEQGetSpacingPoints(objEqRecord, 17);
            // 32767 matches none of the font groups chosen below (-9, -1, -6), so the first
            // embellishment always sets its font.
            curFont = 32767;
            position++;
            // Each pass consumes one pair, a 3 followed by an embellishment number; yPos counts
            // the character plus two bytes per pair, so a character with two embellishments
            // returns 5.
            for (yPos = 1; objEqRecord.equationText[position] == 3; yPos += 2)
            {
                position++;
                leftText = objEqRecord.equationText[position++];
                // Embellishment numbers start at 14, so the number minus 14 indexes
                // embellishmentChars to get the glyph byte that is measured.
                thisChar = embellishmentChars[leftText - 14];
                // Each embellishment starts at the character's size, and sizeGap is the font index
                // handed to IEQSetFont for its glyph group.
                embellishSize = pointSize; //every embellishment starts out at the size of the character
                switch (thisChar)
                {
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                    case 137:
                    case 138:
                    case 139:
                    case 140:
                    case 141:
                    case 142:
                    case 143:
                    case 144:
                    case EQ_CODE_HAT:
                    case EQ_CODE_BACKPRIME:
                    case EQ_CODE_TRIPLEPRIME:
                        sizeGap = -9; //default size that all these embellishments have 
                        break;
                    case EQ_CODE_QUESTIONMARK:
                        sizeGap = -1; 
                        prefs = objEqRecord.equationPrefs; //need these anyways for the size changes
                        // For the question-mark glyph a negative size is looked up in the
                        // preference sizes at index -size-1 (size -1 reads entry 0, -2 reads entry
                        // 1), then scaled to 9/11, e.g. 22 becomes 18.
                        if (embellishSize <= -1)
                        {
                            embellishSize = prefs.defaultSize[Math.Abs(embellishSize - -1)];
                        }
                        embellishSize = MulDiv(embellishSize, 9, 11);
                        break;
                    default:
                        sizeGap = -6;
                        break;
                }
                // The font is reset only when the glyph group changes from the previous
                // embellishment.
                if (sizeGap != curFont)
                {
                    IEQSetFont(objEqRecord, sizeGap, embellishSize, fontInfo, true);
                    curFont = sizeGap;
                }
                IEQGetMetrics(objEqRecord, 1, thisChar.ToString(), ref embellishBase, ref embellishHeight, ref embellishError, 
                                    bounds, fontInfo, glf);
                embellishWidth = (int)(bounds[0].right);
                // extraBase is the glyph's baseline value minus its height value, i.e. its full
                // vertical extent.
                extraBase = embellishBase - embellishHeight;
                switch (leftText)
                {
                    // Number 14 only widens the widest-accent width used for side room.
                    case 14:
                        if (embellishWidth > rightSqueeze)
                        {
                            rightSqueeze = embellishWidth;
                        }
                        continue;
                    // Number 15 also widens it, and when its glyph is taller than the character it
                    // adds half the excess plus 1 as bottom room, e.g. extent 20 against 14 gives
                    // 4.
                    case 15:
                        if (embellishWidth > rightSqueeze)
                        {
                            rightSqueeze = embellishWidth;
                        }
                        if (extraBase > baseline - height)
                        {
                            extraRoom.bottom = (extraBase - (baseline - height)) / 2 + 1;
                        }
                        continue;
                    // Numbers 16 to 19 sit to the right of the character: the first one adds the
                    // spacing gap for index -1, each adds its glyph's advance width, and
                    // testHeight records the top they reach above the baseline.
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        if (extraRoom.right == 0)
                        {
                            extraRoom.right = IEQGetSpacingPoints(objEqRecord, -1);
                        }
                        extraRoom.right += IEQGetCharWidth(objEqRecord, thisChar);
                        testHeight = testBase + extraBase;
                        continue;
                    // Number 33 sits to the left, so its width is added to the left room.
                    case 33:
                        extraRoom.left += embellishWidth;
                        testHeight = testBase + extraBase + 1;
                        continue;
                    // Every other number, including 23, is stacked above the character, each
                    // adding one spacing step plus its extent to the top room; the lean-shifted
                    // width decides whether the accent width becomes the new widest.
                    default:
                        extraRoom.top += slotBottomSpacingPoints + extraBase;
                        if (xOffset + embellishWidth > rightSqueeze)
                        {
                            rightSqueeze = embellishWidth;
                        }
                        continue;
                }
            }
            // With nothing placed on the right, or for a right bracket, the character's advance
            // width replaces its ink width.
            if ((extraRoom.right == 0) || (baseChar == EQ_CODE_RIGHTBRACKET))
            {
                r.right = chWidth;
            }
            // When the widest accent exceeds the character width, half the excess plus 1 becomes
            // the minimum room on both sides, e.g. accent 14 over width 8 gives 4.
            maxNumChars = Convert.ToInt32(rightSqueeze - r.right);
            if (maxNumChars > 0)
            {
                maxNumChars = maxNumChars / 2 + 1;
                if (extraRoom.left < maxNumChars)
                {
                    extraRoom.left = maxNumChars;
                }
                if (extraRoom.right < maxNumChars)
                {
                    extraRoom.right = maxNumChars;
                }
            }
            // Top room is raised so right-side glyphs reaching above the character still fit.
            if (testHeight > r.top + extraRoom.top)
            {
                extraRoom.top = testHeight - r.top;
            }
            // Descent grows to cover any bottom room the embellishments need.
            if (extraRoom.bottom - height + 1 > descent)
            {
                descent = Convert.ToInt32(extraRoom.bottom - height) + 1;
            }
            // The byte count lets callers step past the character and all its pairs.
            return yPos;
        }
        
        /// <summary>
        /// Insert embellishment starts out with a variety of validation checks for whether we are allowed
        /// to add an embellishment at the particular location (also checks for whether the embellishment
        /// is already there, in which case we don't need to add it). 
        /// </summary>
        private void IEQAddEmbellishment(EquationRecord objEqRecord, int whichEmbellishment)
        {
            EquationSlotRecord slot;
            EquationStyleRecord style;
            byte[] chars = new byte[3];
            int thisStyle = 0;
            int beginSel;
            int endSel;
            int slotIndex;
            int beginSlot;
            int endSlot;
            int currentPosition = -1;
            int deletingNumChars;
            int templateIndex;
            byte foundChar;
            bool alreadyThere;
            bool embellish = false;


            // The slot is the one holding the selection start, and its first and end positions
            // bound where an embellishment may go.
            beginSel = objEqRecord.beginSelect;
            endSel = objEqRecord.endSelect;
            slotIndex = IEQFindSlot(objEqRecord, beginSel);
            slot = objEqRecord.slot[slotIndex];
            beginSlot = slot.beginPosition;
            endSlot = IEQFindEndOfSlot(objEqRecord, beginSlot);
            // Only a selection end lying after the slot's first byte and no later than its end is
            // considered; otherwise nothing is inserted.
            if ((endSel > beginSlot) && (endSel <= endSlot))
            {
                // currentPosition is what IEQValidatePosition returns for the byte before the
                // selection end within the slot's bounds, and it is the character that gets the
                // new embellishment.
                currentPosition = IEQValidatePosition(objEqRecord, endSel - 1, beginSlot, endSlot, -1, false);
                // With a range selected, it is accepted only if it starts at that character; a
                // range longer than one byte is accepted outright, while a single byte is checked
                // by ValidateEmbellishment.
                if (endSel > beginSel)
                {
                    if (currentPosition == beginSel)
                    {
                        if (endSel - beginSel > 1)
                        {
                            embellish = true;
                        }
                        else
                        {
                            embellish = ValidateEmbellishment(objEqRecord, currentPosition, whichEmbellishment);
                        }
                    }
                }
                else
                {
                    // With only a caret, a validated position before beginSel - 1 is accepted
                    // outright; otherwise the character is checked by ValidateEmbellishment.
                    if (currentPosition < beginSel - 1)
                    {
                        embellish = true;
                    }
                    else
                    {
                        embellish = ValidateEmbellishment(objEqRecord, currentPosition, whichEmbellishment);
                    }
                }
            }
            if (embellish)
            {
                // This is the number of pairs already between the character and the selection end,
                // e.g. character at 10 and end at 15 give 2.
                deletingNumChars = (endSel - currentPosition - 1) / 2;
                // Embellishment 13 is only added to a character that already carries at least one
                // pair.
                if (whichEmbellishment == 13)
                {
                    if (deletingNumChars == 0)
                    {
                        embellish = false;
                    }
                }
                if (embellish)
                {
                    alreadyThere = false;
                    // Each existing pair's number byte sits at an even offset after the character,
                    // so only those bytes are compared and a duplicate is never inserted.
                    for (templateIndex = 1; templateIndex <= deletingNumChars; templateIndex++)
                    {
                        foundChar = objEqRecord.equationText[currentPosition + templateIndex * 2];
                        if (foundChar == whichEmbellishment)
                        {
                            alreadyThere = true;
                            break;
                        }
                    }
                    if (alreadyThere)
                    {
                        embellish = false;
                    }
                    else
                    {
                        // An insertion that would push the text past EQ_MAX_CHARACTERS returns
                        // without inserting or recalculating.
                        if (objEqRecord.textLength + 2 > EQ_MAX_CHARACTERS)
                        {
                            return;
                        }
                        // The new pair is inserted at the selection end, after any existing pairs;
                        // only the first two bytes of chars are passed.
                        chars[0] = 3;
                        chars[1] = (byte)whichEmbellishment;
                        IEQInsertText(objEqRecord, endSel, chars, 2, true);
                        // When a range was selected, beginSelect is set back to its value from
                        // before the insert.
                        if (endSel > beginSel)
                        {
                            objEqRecord.beginSelect = beginSel;
                        }
                        // The character's style is reapplied from the character through the two
                        // new bytes so the pair shares its style.
                        style = objEqRecord.style[IEQGetStyleIndex(objEqRecord, currentPosition, ref thisStyle, false)];
                        IEQApplyStyle(objEqRecord, currentPosition, endSel + 2, style.masterDataIndex, 
                                            style.overrideDataIndex, style.size, 3);
                    }
                }
            }
            // The slot is recalculated only after a pair was actually inserted.
            if (embellish)
            {
                IEQRecalculate(objEqRecord, slotIndex);
            }
        }
        
        /// <summary>
        /// This is the necessary step prior to drawing this embellishment (which is done through 
        /// IEQDrawEmbellishment) that recalculates the size and slot baseline of the MathEQ 
        /// equation line generated so it can accomodate the size of the embellishment(s) inserted.
        /// </summary>
        private int IEQRecalcEmbellishment(EquationRecord objEqRecord, int slotIndex, int position, int styleIndex)
        {
            EquationPileRecord pile;
            EquationSlotRecord slot;
            RECT r = new RECT();
            RECT extraRoom = new RECT();
            byte thisChar;
            int yPos, descent = 0;
            int newSlotWidth, baseline;

            // yPos receives the byte count covered by the character and its pairs, which is the
            // method's return value.
            yPos = IEQGetEmbellishmentDimensions(objEqRecord, slotIndex, position, styleIndex, ref r, ref extraRoom, ref descent);
            // The added width is left room plus right room plus the character width, the same
            // figure IEQDrawEmbellishment returns.
            newSlotWidth = Convert.ToInt32(extraRoom.left + extraRoom.right + r.right);
            // The needed ascent is the character ascent plus top room plus 1.
            baseline = Convert.ToInt32(r.top + extraRoom.top + 1);
            slot = objEqRecord.slot[slotIndex];
            // The slot's baseline and descent only grow, so an embellished character never shrinks
            // a slot sized by earlier characters.
            baseline = Math.Max(slot.baseline, baseline);
            descent = Math.Max(slot.height - slot.baseline, descent);
            // The first alignment character in the slot fixes its alignment position at the
            // character's centre, measured from the slot width before this character is added,
            // e.g. width 40, left room 2 and width 10 give 47; this must run before the width
            // update.
            if (slot.alignPosition < 0)
            {
                pile = objEqRecord.pile[slot.parentPileIndex];
                thisChar = objEqRecord.equationText[position];
                if (IsAlignmentChar(pile.alignment, (char)thisChar))
                {
                    slot.alignPosition = Convert.ToInt32(slot.width + extraRoom.left + r.right / 2);
                }
            }
            slot.height = baseline + descent;
            slot.baseline = baseline;
            slot.width += newSlotWidth;
            return yPos;
        }

        /// <summary>
        /// This function gets the formatting information for the embellishment, and then draws it.
        /// </summary>
        private int IEQDrawEmbellishment(EquationRecord objEqRecord, int slotIndex, int position, int styleIndex, int x, int y, ref int numChars)
        {
            EquationSlotRecord slot;
            EquationStyleRecord style;
            EquationTemplateRecord template;
            EquationPrefRecord prefs;
            EquationFontInfo fontInfo = new EquationFontInfo();
            RECT bounds = new RECT();
            RECT extraRoom = new RECT();
            RECT[] main = new RECT[1];

            byte thisChar;
            int code;
            int top, left;
            int topBorder;
            int rightBorder;
            int slotWidth;
            int normalBaseline = 0;
            int normalHeight = 0;
            int positionBaseline;
            int yPos = 0;
            int pointSize;
            int topSpacing;
            int styleSize;
            int midAccentLevel;
            int embellishWidth;
            int xOffset;
            int extraBase = 0, extraHeight = 0;
            int slotBottomSpacingPoints, vertSpacingPoints;
            int modSize = 0;
            int curFont;
            int graphemeError;
            int embellishError = 0;

            // numChars receives the byte count to skip, yPos briefly holds the descent, and
            // slotWidth is the width returned to the caller.
            numChars = IEQGetEmbellishmentDimensions(objEqRecord, slotIndex, position, styleIndex, ref bounds, ref extraRoom, ref yPos);
            slotWidth = Convert.ToInt32(extraRoom.left + extraRoom.right + bounds.right);
            slot = objEqRecord.slot[slotIndex];
            thisChar = objEqRecord.equationText[position];
            style = objEqRecord.style[styleIndex];
            // Size and font selection repeat those of IEQGetEmbellishmentDimensions so drawn
            // glyphs match the measured ones.
            styleSize = style.size;
            if (styleSize == 0)
            {
                styleSize = slot.defaultSize;
            }
            if (style.masterDataIndex == EQ_STYLE_MATH)
            {
                curFont = IEQGetOverrideIndex(style.overrideDataIndex, (char)thisChar);
            }
            else
            {
                curFont = style.masterDataIndex;
            }
            IEQSetFont(objEqRecord, curFont, styleSize, fontInfo, true);

            // A template marker is not drawn here; yPos is reused for the template index, and only
            // the template's ascent and descent are taken.
            if (thisChar == 1)
            {
                yPos = IEQFindTemplate(objEqRecord, position);
                template = objEqRecord.templateList[yPos];
                normalBaseline = template.baseline;
                normalHeight = -(template.height - template.baseline);
                positionBaseline = normalBaseline;
                xOffset = 0;
            }
            else
            {
                // A plain character is drawn at its slot baseline, indented by the left room
                // reserved for left-side embellishments.
                IEQDrawChar(objEqRecord, Convert.ToInt32(x + extraRoom.left), Convert.ToInt32(y + slot.baseline), thisChar);
                graphemeError = 0;
                IEQGetMetrics(objEqRecord, 1, thisChar.ToString(), ref normalBaseline, 
                                    ref normalHeight, ref graphemeError, null, fontInfo, glf);
                // positionBaseline and xOffset are computed the same way as in the measuring pass.
                positionBaseline = IEQGetSpacingPercentage(objEqRecord, slot.normalHeight, 18);
                xOffset = normalBaseline * fontInfo.charSlopeRun / fontInfo.charSlopeRise;
            }
            // topBorder accumulates the x offset of right-side glyphs and rightBorder the height
            // of accents already stacked; the 32767 font value again forces the first font change.
            topBorder = 0;
            rightBorder = 0;
            slotBottomSpacingPoints = IEQGetSpacingPoints(objEqRecord, 17);
            curFont = 32767;
            position++;
            while (objEqRecord.equationText[position] == 3)
            {
                // left is the character's left edge and top, despite its name, its right edge;
                // yPos is the slot baseline in page coordinates.
                left = x + Convert.ToInt32(extraRoom.left);
                top = x + Convert.ToInt32(extraRoom.left + bounds.right);
                yPos = y + slot.baseline;
                position++;
                code = objEqRecord.equationText[position++];
                thisChar = embellishmentChars[code - 14];
                // Size and font group are chosen with the same rules as in the measuring pass.
                pointSize = styleSize;
                switch (thisChar)
                {
                    case 131:
                    case 132:
                    case 133:
                    case 134:
                    case 137:
                    case 138:
                    case 139:
                    case 140:
                    case 141:
                    case 142:
                    case 143:
                    case 144:
                    case EQ_CODE_HAT:
                    case EQ_CODE_BACKPRIME:
                    case EQ_CODE_TRIPLEPRIME:
                        modSize = -9;
                        break;
                    case EQ_CODE_QUESTIONMARK:
                        modSize = -1;
                        prefs = objEqRecord.equationPrefs;
                        if (pointSize <= -1)
                        {
                            pointSize = prefs.defaultSize[Math.Abs(pointSize - -1)];
                        }
                        pointSize = MulDiv(pointSize, 9, 11);
                        break;
                    default:
                        modSize = -6;
                        break;
                }
                if (modSize != curFont)
                {
                    IEQSetFont(objEqRecord, modSize, pointSize, fontInfo, true);
                    curFont = modSize;
                }
                IEQGetMetrics(objEqRecord, 1, thisChar.ToString(), ref extraBase, ref extraHeight,
                                    ref embellishError, main, fontInfo, glf);
                // Width comes from the glyph's left and right bounds, and vertSpacingPoints is its
                // vertical extent.
                embellishWidth = Convert.ToInt32(main[0].right - main[0].left);
                vertSpacingPoints = extraBase - extraHeight;
                switch (code)
                {
                    // Number 23 draws a rule across the character's width, one spacing step plus
                    // the rule thickness above its top; the measuring pass reserves its room under
                    // the stacked default.
                    case 23:
                        topSpacing = IEQGetSpacingPoints(objEqRecord, 11);
                        IEQDrawLine(objEqRecord, left, Convert.ToInt32(yPos - bounds.top - slotBottomSpacingPoints - topSpacing), top, Convert.ToInt32(yPos - bounds.top - slotBottomSpacingPoints - topSpacing), topSpacing, topSpacing);
                        break;
                    // Number 14 draws a rule across the character's width at the glyph's baseline
                    // height above the slot baseline.
                    case 14:
                        topSpacing = IEQGetSpacingPoints(objEqRecord, 11);
                        IEQDrawLine(objEqRecord, left, yPos - extraBase, top, yPos - extraBase, topSpacing, topSpacing);
                        break;
                    // Number 15 centres its glyph horizontally on the character and vertically on
                    // the character's middle.
                    case 15:
                        midAccentLevel = (left + top) / 2;
                        topSpacing = yPos - (normalBaseline + normalHeight) / 2;
                        left = midAccentLevel - embellishWidth / 2 - embellishError;
                        yPos = topSpacing + vertSpacingPoints / 2 + extraHeight;
                        IEQDrawChar(objEqRecord, left, yPos, thisChar);
                        break;
                    // Numbers 16 to 19 are drawn left to right past the character's right edge,
                    // after a first gap, advancing by each glyph's advance width as the measuring
                    // pass does.
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        if (topBorder == 0)
                        {
                            topBorder = IEQGetSpacingPoints(objEqRecord, -1);
                        }
                        IEQDrawChar(objEqRecord, top + topBorder, yPos - positionBaseline + extraHeight, thisChar);
                        topBorder += IEQGetCharWidth(objEqRecord, thisChar);
                        break;
                    // Number 33 is drawn at x, the start of the left room reserved for it.
                    case 33:
                        IEQDrawChar(objEqRecord, x, yPos - positionBaseline + extraHeight, thisChar);
                        break;
                    // Stacked accents are centred on the character, shifted by half the lean, and
                    // each one is placed above those already drawn by adding its height to
                    // rightBorder.
                    default:
                        midAccentLevel = (left + top) / 2;
                        left = midAccentLevel - embellishWidth / 2 - embellishError + xOffset / 2;
                        yPos = Convert.ToInt32(yPos - bounds.top - rightBorder - slotBottomSpacingPoints - vertSpacingPoints) + extraBase;
                        IEQDrawChar(objEqRecord, left, yPos, thisChar);
                        rightBorder += slotBottomSpacingPoints + vertSpacingPoints;
                        break;
                }
            }
            return slotWidth;
        }

        /// <summary>
        /// Checks whether the character at the given position can take the embellishment. 
        /// Templates only accept some embellishments, and only when the template itself allows it.
        /// </summary>
        private bool ValidateEmbellishment(EquationRecord objEqRecord, int position, int whichEmbellishment)
        {
            byte currentChar;
            int templateIndex = 0;
            int behavior;
            bool isValid = false;

            // Template markers accept only embellishments 16 to 19, and only when the template
            // answers message 12 with 1; any other byte is accepted only when it is above 32,
            // which excludes the marker bytes such as 0, 1, 2, 3, 10, 11 and 13.
            currentChar = objEqRecord.equationText[position];
            if (currentChar == 1)
            {
                switch (whichEmbellishment)
                {
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                        templateIndex = IEQFindTemplate(objEqRecord, position);
                        if (templateIndex >= 0)
                        {
                            behavior = (int)TemplateProc(objEqRecord, templateIndex, 12, EmptyByteArray(), 0L, _templateType);
                            if (behavior == 1)
                            {
                                isValid = true;
                            }
                        }
                        break;
                }
            }
            else if (currentChar > 32)
            {
                isValid = true;
            }
            return isValid;
        }
        #endregion

        #region Drawing Equation Line
        /// <summary>
        /// Every time you draw a pile, you're really drawing a word wrap equation's set of a line of piles. 
        /// For each pile, you must draw all of the slots in that pile.
        /// </summary>
        private void IEQDrawPile(EquationRecord objEquation, int pileIndex, int x, int y, bool showAll)
        {
            int j;
            int slotIndex;
            EquationSlotRecord slot;

            EquationPileRecord pile = objEquation.pile[pileIndex];
            // The pile's slot indices are inclusive, so numSlots counts both ends.
            int numSlots = pile.endSlotIndex - pile.beginSlotIndex + 1;
            slotIndex = pile.beginSlotIndex;
            for (j = 0; j < numSlots; j++)
            {
                slot = objEquation.slot[slotIndex];
                // bTemplateDraw is false while each slot draws and true once it is done; slot
                // offsets are relative to the pile origin.
                bTemplateDraw = false;
                IEQDrawSlot(objEquation, slotIndex, x + slot.x, y + slot.y, showAll);
                bTemplateDraw = true;
                slotIndex++;
            }
        }

        /// <summary>
        /// Arguably the most complex function in this suite, IEQDrawSlot will draw out the text in a slot, alternating and 
        /// pausing to draw out templates (for things like _, ^, dx/dt, x/y, [], etc...) IEQDrawTemplate handles this).  
        /// 
        /// The slot can be empty (in which case only a placeholder box is drawn, and only when everything is shown); 
        /// otherwise it is drawn one style run at a time.
        /// </summary>
        private void IEQDrawSlot(EquationRecord objEquation, int slotIndex, int x, int y, bool showAll)
        {
            EquationSlotRecord slot;
            RECT r;
            System.Drawing.Pen pen;
            int beginSlot;
            int endSlot;
            int thisStyle = 0;
            int chWidth;
            int style;

            ExamViewUtilities examViewUtilities = new ExamViewUtilities();
            try
            {
                slot = objEquation.slot[slotIndex];
                beginSlot = slot.beginPosition;
                // A slot whose first byte is 0 or 13 is empty: a dotted box one unit larger than
                // the slot is drawn only when showAll is set, and the method returns either way.
                if ((objEquation.equationText[beginSlot] == 0) || (objEquation.equationText[beginSlot] == 13))
                {
                    if (showAll)
                    {
                        pen = CreatePen(System.Drawing.Drawing2D.DashStyle.Dot, 1, System.Drawing.Color.Black);
                        r = new RECT();
                        r.left = x;
                        r.top = y;
                        r.right = x + slot.width;
                        r.bottom = y + slot.height;
                        examViewUtilities.InflateRect(ref r, 1, 1);
                        this.objGraphics.DrawRectangle(pen, r.left, r.top, r.right - r.left, r.bottom - r.top);
                    }
                    return;
                }
                // The slot is drawn one style run at a time: IEQGetStyleIndex returns the run's
                // style and sets thisStyle to where the run ends, which is clamped to the slot
                // end, and x advances by each run's drawn width.
                endSlot = IEQFindEndOfSlot(objEquation, beginSlot);
                while (beginSlot < endSlot)
                {
                    style = IEQGetStyleIndex(objEquation, beginSlot, ref thisStyle, false);
                    if (thisStyle > endSlot)
                    {
                        thisStyle = endSlot;
                    }
                    chWidth = IEQDrawStyleRun(objEquation, slotIndex, beginSlot, thisStyle, style, x, y, showAll);
                    x += chWidth;
                    beginSlot = thisStyle;
                }
            }
            catch (System.Exception e)
            {
                throw e;
            }
            finally
            {
                // The utilities object is disposed on both normal and exceptional exit.
                examViewUtilities.Dispose();
            }
        }

        /// <summary>
        /// This draws out a style run (one style of characters within a slot).
        /// It even draws out the embellishments!
        /// </summary>
        private int IEQDrawStyleRun(EquationRecord objEquation, int slotIndex, 
                                    int beginPosition, int endPosition, 
                                    int currentStyleIndex, int x, int y, bool showAll)
        {
            int i, remaining, runLength, nextChar;
            int width;
            int numChars = 0;
            int containerWidth = 0;
            byte selfChar;
            byte[] text = new byte[beginPosition + endPosition];
            text = objEquation.equationText;

            // The loop index is advanced inside each case by the number of bytes that item
            // consumed.
            for (i = beginPosition; i < endPosition; i += 0)
            {
                selfChar = text[i];
                width = 0;
                switch (selfChar)
                {
                    // A template marker is one byte and is drawn with bTemplateDraw set.
                    case 1:
                        bTemplateDraw = true;
                        width = IEQDrawTemplate(objEquation, slotIndex, i, x + containerWidth, y, showAll);
                        bTemplateDraw = false;
                        i++;
                        break;
                    case 10:
                        width = IEQDrawVariable(objEquation, slotIndex, i, currentStyleIndex, x + containerWidth, y);
                        i++;
                        break;
                    case 11:
                        width = IEQDrawShape(objEquation, slotIndex, i, currentStyleIndex, x + containerWidth, y);
                        i++;
                        break;
                    // An alignment marker consumes one byte and is drawn only when showAll is set;
                    // it adds no width.
                    case 2:
                        if (showAll)
                        {
                            IEQDrawAlignmentChar(objEquation, slotIndex, x + containerWidth, y);
                        }
                        i++;
                        break;
                    default:
                        runLength = 0;
                        // bTemplateDraw is set when a template marker follows; it is cleared again
                        // after this item.
                        nextChar = text[i + 1];
                        if (nextChar == 1)
                        {
                            bTemplateDraw = true;
                        }
                        remaining = endPosition - i;
                        // If the run starts on a pair's 3 byte, i steps back one byte so that,
                        // with runLength 0, the byte before is drawn as the embellished character.
                        if (text[i] == 3)
                        {
                            i--;
                        }
                        else
                        {
                            // The scan counts plain bytes and stops before a character followed by
                            // 3, since that character must go through the embellishment path, or
                            // at a marker byte 1, 10, 11 or 2; the peek is skipped on the run's
                            // last byte. E.g. for a, b, c, 3, n it draws "ab" as text, and the
                            // next pass draws c with its pair.
                            for (; runLength < remaining; runLength++)
                            {
                                if (runLength < remaining - 1)
                                {
                                    selfChar = text[i + runLength + 1];
                                    if (selfChar == 3)
                                    {
                                        break;
                                    }
                                }
                                selfChar = text[i + runLength];
                                switch (selfChar)
                                {
                                    case 1:
                                    case 10:
                                    case 11:
                                    case 2:
                                        break;
                                    default:
                                        continue;
                                }
                                break;
                            }
                        }

                        // runLength 0 means the character at i carries embellishments, and
                        // numChars skips it together with all its pairs.
                        if (runLength == 0)
                        {
                            width = IEQDrawEmbellishment(objEquation, slotIndex, i, currentStyleIndex, x + containerWidth, y, ref numChars);
                            i += numChars;
                        }
                        else
                        {
                            width = IEQDrawText(objEquation, slotIndex, i, runLength, currentStyleIndex, x + containerWidth, y, false);
                            i += runLength;
                        }
                        break;
                }
                // Each item's width is added so the next item starts after it, and the total is
                // returned to advance x in IEQDrawSlot.
                bTemplateDraw = false;
                containerWidth += width;
            }
            return containerWidth;
        }

        /// <summary>
        /// This function draws out the alignment characters inside the aligned MathEQ block. It's pretty simple, just
        /// a set of three lines.
        /// </summary>
        private void IEQDrawAlignmentChar(EquationRecord objEquation, int slotIndex, int x, int y)
        {
            EquationSlotRecord slot = objEquation.slot[slotIndex];
            // The marker is drawn from the slot baseline, at a size derived from the slot's
            // default size.
            y += slot.baseline;
            int alignSize = IEQGetAlignmentSize(objEquation, slot.defaultSize);
            // The three lines form a triangle with its apex on the baseline and its base alignSize
            // below, e.g. size 8 gives corners (x, y), (x + 4, y + 8) and (x - 4, y + 8).
            IEQDrawLine(objEquation, x, y, x + alignSize / 2, y + alignSize, 1, 1);
            IEQDrawLine(objEquation, x, y, x - alignSize / 2, y + alignSize, 1, 1);
            IEQDrawLine(objEquation, x - alignSize / 2, y + alignSize, x + alignSize / 2, y + alignSize, 1, 1);
        }
        #endregion

    }
}
