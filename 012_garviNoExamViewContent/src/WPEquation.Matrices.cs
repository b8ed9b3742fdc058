/*
 * Lays out, draws and moves the caret through fence templates (bracket pairs, horizontal braces,
 * an arrow) and matrix templates of an equation. MatrixTemplate is the message dispatcher for
 * matrices: SETDATA stores the raw template bytes, and recalculate, draw, destroy and the arrow
 * handlers all unpack those same bytes into a fresh EquationMatrixTemplateRecord through
 * UnPackMatrixTemplateData, so SETDATA must come first. FenceRecalc hands the two
 * horizontal-bracket types and the left-arrow type to FenceHorizontalRecalc and sizes every other
 * fence around its piles. Both layout paths measure glyphs and piles, then write x, y, width,
 * height, baseline and templateData back onto the piles and the template. DrawMatrix paints a
 * preview grid from the shared tempMatrix field instead of a template.
 */
using System;
using System.Linq;
using System.Drawing;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        #region "Methods"
        /// <summary>
        /// Stacks a template's two piles vertically with a horizontal bracket between them, or
        /// places the single pile of a left-arrow template. Width comes from the four fence glyphs
        /// and the pile widths. Each pile is then centred horizontally, and templateData records
        /// the y at which the bracket sits.
        /// </summary>
        private void FenceHorizontalRecalc(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord theTemplate = new EquationTemplateRecord();
            EquationPileRecord thePileTop = new EquationPileRecord();
            EquationPileRecord thePileBottom = new EquationPileRecord();
            EquationSlotRecord theSlot = new EquationSlotRecord();
            EquationFontInfo logicalFontInfo = new EquationFontInfo();
            // One rectangle per fence glyph from FenceGetChars, filled by the FENCE metrics call;
            // only their widths are read here.
            RECT[] arrayCharsRect = new RECT[4];
            byte[] charArray;
            int[] charVSpaces = new int[4];
            int i;
            int charTotalWidth;
            int topWidth;
            int btmWidth;
            int whichTemplateType;
            // These two receive the two ref outputs of the FENCE metrics call, and their
            // difference shifts the second pile down. For example, btmInnerBottom 5 and
            // topInnerBottom 3 add 2.
            int topInnerBottom = 0;
            int btmInnerBottom = 0;

            // Holds the slot's minimum gap. It appears twice between the piles and once above the
            // bracket position.
            int btmInnerHeight = 0;
            int unusedFlags = 0;

            int vSpacing;
            int whichIndex;
            int signAt;
            int dotAt;

            theTemplate = objEquation.templateList[whichTemplate];
            // The high word of templateType picks the layout case in the switch below.
            whichTemplateType = HIWORD(theTemplate.templateType);

            signAt = theTemplate.codePosition;	// remember the position of the fence command									  
            // The slot holding the fence command supplies the default font size and the minimum
            // gap.
            whichIndex = IEQFindSlot(objEquation, signAt);
            theSlot = objEquation.slot[whichIndex];
            btmInnerHeight = theSlot.minimumGap;

            // Becomes the y of whichever pile is placed first in each case.
            dotAt = IEQGetSpacingPoints(objEquation, -1);
            // Font info is filled for the slot's default size and then passed to the FENCE metrics
            // call.
            IEQSetFont(objEquation, -9, theSlot.defaultSize, logicalFontInfo, true);
            vSpacing = IEQGetSpacingPoints(objEquation, (int)EquationRecord.SpacingCode.FENCEBRACKETSPACING);
            charArray = FenceGetChars(whichTemplateType);

            // Each byte becomes one char with the same code, so the string passed to the metrics
            // call has exactly one char per fence glyph.
            string sCharArray = string.Empty;
            foreach (byte by in charArray)
            {
                sCharArray = sCharArray + (char)by;
            }

            IEQGetMetrics(objEquation, (int)EquationRecord.MetricsCode.FENCE, sCharArray, ref btmInnerBottom, ref topInnerBottom, ref unusedFlags, arrayCharsRect, logicalFontInfo, glf);
            charTotalWidth = 0;
            // Sums the widths of the four glyph rectangles. With widths 4, 10, 4 and 6, the loop
            // gives 24.
            for (i = 0; i < 4; i++)
            {
                charVSpaces[i] = Convert.ToInt32(arrayCharsRect[i].right - arrayCharsRect[i].left);
                charTotalWidth = charTotalWidth + charVSpaces[i];
            }
            // The fourth glyph's width is added a second time, so widths 4, 10, 4 and 6 total 30.
            charTotalWidth = charTotalWidth + charVSpaces[3];
            switch (whichTemplateType)
            {
                // The end pile is placed first at dotAt and the begin pile below it, so y grows
                // from the end pile to the begin pile. The baseline comes from the begin pile.
                case (int)EquationRecord.TemplateData.EnclosedInHorizontalBrackets1:
                    thePileBottom = objEquation.pile[theTemplate.endPileIndex];
                    thePileBottom.y = dotAt;
                    btmWidth = thePileBottom.width;

                    thePileTop = objEquation.pile[theTemplate.beginPileIndex];
                    topWidth = thePileTop.width;
                    // Example: bottom pile y 0, height 10, gap 2, inner values 5 and 3. The other
                    // pile lands at 0 + 10 + 4 + 2 = 16.
                    thePileTop.y = thePileBottom.y + thePileBottom.height + (2 * btmInnerHeight) + (btmInnerBottom - topInnerBottom);
                    theTemplate.baseline = thePileTop.y + thePileTop.baseline;
                    // The widest of the glyph run and the two piles, plus vSpacing on each side.
                    // Glyph total 30, piles 28 and 40 and vSpacing 3 give 46.
                    theTemplate.width = Convert.ToInt32(Math.Max(charTotalWidth, Math.Max(btmWidth, topWidth)) + (2 * vSpacing));
                    // Puts the bracket one gap plus btmInnerBottom below the first pile. With the
                    // numbers above, that is 0 + 10 + 2 + 5 = 17.
                    theTemplate.templateData = thePileBottom.y + thePileBottom.height + btmInnerHeight + btmInnerBottom;
                    // Two extra units are added below the lower pile.
                    theTemplate.height = thePileTop.y + thePileTop.height + 2;
                    // Centres each pile. Width 46 and pile width 28 give x = 9.
                    thePileBottom.x = (theTemplate.width - thePileBottom.width) / 2;
                    thePileTop.x = (theTemplate.width - thePileTop.width) / 2;
                    break;

                // The same geometry as the case above, but both piles come from beginPileIndex and
                // the one after it, and the baseline follows the pile placed at dotAt.
                case (int)EquationRecord.TemplateData.EnclosedInHorizontalBrackets2:
                    thePileBottom = objEquation.pile[theTemplate.beginPileIndex];
                    thePileBottom.y = dotAt;
                    btmWidth = thePileBottom.width;

                    thePileTop = objEquation.pile[theTemplate.beginPileIndex + 1];
                    topWidth = thePileTop.width;

                    thePileTop.y = thePileBottom.y + thePileBottom.height + (2 * btmInnerHeight) + (btmInnerBottom - topInnerBottom);
                    theTemplate.baseline = thePileBottom.y + thePileBottom.baseline;
                    theTemplate.width = Convert.ToInt32(Math.Max(charTotalWidth, Math.Max(btmWidth, topWidth)) + (2 * vSpacing));
                    theTemplate.templateData = thePileBottom.y + thePileBottom.height + btmInnerHeight + btmInnerBottom;
                    theTemplate.height = thePileTop.y + thePileTop.height + 2;
                    thePileBottom.x = (theTemplate.width - thePileBottom.width) / 2;
                    thePileTop.x = (theTemplate.width - thePileTop.width) / 2;
                    break;

                // Only one pile is used. It sits at x 0, lowered by the inner difference, and the
                // template takes its width, so the glyph widths measured above play no part here.
                case (int)EquationRecord.TemplateData.EnclosedInLeftArrow:
                    thePileTop = objEquation.pile[theTemplate.beginPileIndex];
                    thePileTop.x = 0;
                    thePileTop.y = dotAt + (btmInnerBottom - topInnerBottom);
                    theTemplate.baseline = thePileTop.y + thePileTop.baseline;
                    theTemplate.width = thePileTop.width;
                    theTemplate.height = thePileTop.y + thePileTop.height + 2;
                    break;
            }
        }
        /// <summary>
        /// Marks the lower pile of a horizontal-bracket template as a limit and gives that pile and
        /// its first slot a special default size. The size chosen depends on whether the enclosing
        /// slot's default size is -1. Other fence types are left untouched.
        /// </summary>
        private void FenceInit(EquationRecord objEquation, int whichTemplate)
        {
            int templateType;
            int endOfLimit;
            EquationPileRecord thePile = new EquationPileRecord();
            EquationSlotRecord theSlot = new EquationSlotRecord();
            EquationTemplateRecord theTemplate = new EquationTemplateRecord();


            theTemplate = objEquation.templateList[whichTemplate];
            templateType = HIWORD(theTemplate.templateType);
            if ((templateType == (int)EquationRecord.TemplateData.EnclosedInHorizontalBrackets1) 
                || (templateType == (int)EquationRecord.TemplateData.EnclosedInHorizontalBrackets2))
            {
                int whichIndex = IEQFindSlot(objEquation, theTemplate.codePosition);
                theSlot = objEquation.slot[whichIndex];
                int defaultSize;
                defaultSize = theSlot.defaultSize;
                if (defaultSize == -1)
                    endOfLimit = -2;
                else
                    endOfLimit = -3;
                // The end pile and its first slot both get the same endOfLimit value, so later
                // font lookups for the limit use that size.
                thePile = objEquation.pile[theTemplate.endPileIndex];
                thePile.flags |= EQ_PILE_IS_LIMIT;
                thePile.defaultSize = endOfLimit;
                whichIndex = thePile.beginSlotIndex;
                theSlot = objEquation.slot[whichIndex];
                theSlot.defaultSize = endOfLimit;
            }
        }
        /// <summary>
        /// Returns the caret position for entering the fence from the right: the end of the last
        /// slot of the template's end pile, found by IEQFindEndOfSlot from that slot's begin
        /// position.
        /// </summary>
        private int FenceLeftArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord theTemplate = new EquationTemplateRecord();
            EquationPileRecord theFirstPile = new EquationPileRecord();
            EquationSlotRecord theFirstSlot = new EquationSlotRecord();
            theTemplate = objEquation.templateList[whichTemplate];

            int whichIndex = theTemplate.endPileIndex;
            theFirstPile = objEquation.pile[whichIndex];
            whichIndex = theFirstPile.endSlotIndex;
            theFirstSlot = objEquation.slot[whichIndex];
            int temp = IEQFindEndOfSlot(objEquation, theFirstSlot.beginPosition);

            return temp;
        }
        /// <summary>
        /// Returns the caret position for entering from the left: the begin position of the first
        /// slot in the template's first pile.
        /// </summary>
        private int FenceRightArrow(EquationRecord theEquation, int whichTemplate)
        {
            int retVal = 0;

            EquationTemplateRecord theTemplate = new EquationTemplateRecord();
            EquationPileRecord theFirstPile = new EquationPileRecord();
            EquationSlotRecord theFirstSlot = new EquationSlotRecord();
            theTemplate = theEquation.templateList[whichTemplate];

            int whichIndex = theTemplate.beginPileIndex;
            theFirstPile = theEquation.pile[whichIndex];
            whichIndex = theFirstPile.beginSlotIndex;
            theFirstSlot = theEquation.slot[whichIndex];
            retVal = theFirstSlot.beginPosition;

            return retVal;
        }
        /// <summary>
        /// Sizes a vertical fence such as brackets, bars or braces around a row of piles. It
        /// decides whether the fence glyph can be used as is or must stretch, then sets the
        /// template's size and baseline and places each pile after the left fence. The two
        /// horizontal bracket types and the left arrow go to FenceHorizontalRecalc instead.
        /// </summary>
        private void FenceRecalc(EquationRecord objEquation, int whichTemplate)
        {
            try
            {
                EquationSlotRecord theSlot = new EquationSlotRecord();
                EquationPileRecord thePile = new EquationPileRecord();
                EquationTemplateRecord theTemplate = new EquationTemplateRecord();
                EquationFontInfo logicalFontInfo = new EquationFontInfo();
                // Sized for the FENCE metrics call: the stretched branch reads rectangles 3 to 10,
                // which is 3 plus two sides of four glyphs each.
                RECT[] arrayCharsRect = new RECT[11];
                byte[] charArray;
                byte onChar;
                int at, endAt, hSpacing, whichTemplateType, first, lFontType, i;

                int[] charVSpaces = new int[3];
                int[] charVTotalSpace = new int[3];
                // In this method fenceDecent holds the total fence height and fenceAscent is a 1
                // or 0 flag for an unstretched glyph.
                int widthTot, vSpacing, fenceDecent, fenceAscent, topAscent, topDecent, btmAscent, charHeight,
                    ascent, decent, endOfLimit, charLeftMargin, charTotalWidth, one;
                int charAscent = 0;
                int charDescent = 0;
                int topDescent = 0;
                int unusedFlags = 0;

                theTemplate = objEquation.templateList[whichTemplate];
                whichTemplateType = HIWORD(theTemplate.templateType);
                theSlot.eSubscriptType = SubscriptType.UNDEFINED;

                // These three types have their own layout and return before any vertical-fence
                // work.
                if ((whichTemplateType == (int)EquationRecord.TemplateData.EnclosedInHorizontalBrackets1) || (whichTemplateType == (int)EquationRecord.TemplateData.EnclosedInHorizontalBrackets2)|| (whichTemplateType == (int)EquationRecord.TemplateData.EnclosedInLeftArrow))
                {
                    FenceHorizontalRecalc(objEquation, whichTemplate);
                    return;
                }

                endAt = theTemplate.codePosition;
                // Finds the slot containing the template's code position. Its default size, space
                // width and minimum gap are used throughout.
                at = IEQFindSlot(objEquation, endAt);
                theSlot = objEquation.slot[at];
                hSpacing = IEQGetSpacingPoints(objEquation, (int)EquationRecord.SpacingCode.EQ); ;
                // The listed template types measure with the USEBIG font info and all others with
                // NORMAL.
                switch (whichTemplateType)
                {
                    case (int)EquationRecord.TemplateData.WithIntegrate:
                    case (int)EquationRecord.TemplateData.WithSummation:
                    case (int)EquationRecord.TemplateData.WithIntegrateQuad:
                    case (int)EquationRecord.TemplateData.WithSummationQuad:
                    case (int)EquationRecord.TemplateData.EnclosedInTemplate:
                    case (int)EquationRecord.TemplateData.MatrixTemplate:
                    case (int)EquationRecord.TemplateData.CenteredContinuousIntegral:
                    case (int)EquationRecord.TemplateData.CenteredContinuousSummation:
                    case (int)EquationRecord.TemplateData.CenteredContinuousProduct:
                        lFontType = (int)EquationRecord.FontInfoCode.USEBIG;
                        break;
                    default:
                        lFontType = (int)EquationRecord.FontInfoCode.NORMAL;
                        break;
                }
                IEQSetFont(objEquation, (short)lFontType, theSlot.defaultSize, logicalFontInfo, true);
                byte b = EQ_CODE_MINUS;
                // Measures the minus character. Its second output, kept in topDescent, acts as the
                // math axis offset that centres piles and is stored in templateData.
                IEQGetMetrics(objEquation, (int)EquationRecord.MetricsCode.CHAR, b.ToString(), ref charAscent, ref topDescent, ref unusedFlags, null, logicalFontInfo, glf);
                
                charTotalWidth = 0;
                ascent = 0;
                decent = 0;
                charLeftMargin = 0;
                // Runs across all piles, taking the largest ascent and descent and summing widths
                // with 2 × spaceWidth between neighbours. Piles 20 and 30 wide with spaceWidth 2
                // give charLeftMargin 54.
                for (i = theTemplate.beginPileIndex; i <= theTemplate.endPileIndex; i++)
                {
                    thePile = objEquation.pile[i];
                    // Overwritten on every pass, so after the loop it holds the slot count of the
                    // last pile. Its parity then picks between symmetric and axis-raised
                    // placement.
                    charTotalWidth = thePile.endSlotIndex - thePile.beginSlotIndex + 1;
                    topAscent = thePile.baseline;
                    topDecent = thePile.height - thePile.baseline;
                    if (topAscent > ascent) { ascent = topAscent; }
                    if (topDecent > decent) { decent = topDecent; }
                    charLeftMargin += thePile.width;
                    if (i < theTemplate.endPileIndex) { charLeftMargin += (theSlot.spaceWidth * 2); }
                }
                vSpacing = IEQGetSpacingPoints(objEquation, (int)EquationRecord.SpacingCode.FENCEBRACKETSPACING);
                charArray = FenceGetChars(whichTemplateType);
                // If the first fence glyph is a space (0x20), the second glyph is measured
                // instead, so a one-sided fence still has a glyph to size against.
                if (charArray[0] != 0x20)
                    onChar = charArray[0];
                else
                    onChar = charArray[1];

                IEQGetMetrics(objEquation, (int)EquationRecord.MetricsCode.CHAR, Convert.ToString(onChar), ref charAscent, ref charDescent, ref unusedFlags, null, logicalFontInfo, glf);
                
                // charDescent is used as a negative value, so this is the glyph's full height,
                // which is compared with the content height in fenceDecent.
                btmAscent = charAscent - charDescent;
                fenceDecent = (ascent + decent);
                fenceAscent = 1;
                // Stretches when the content is taller than the glyph or reaches deeper than it.
                // Otherwise fenceAscent stays 1 and the glyph's own metrics are used below.
                if ((btmAscent < fenceDecent) || (decent > -charDescent))
                {	// this is what fences stretch to
                    fenceAscent = 0;

                    // With an odd slot count, the fence is made symmetric about the axis. Example:
                    // ascent 12, decent 4, axis 3 gives 9 against 7, so height 18, ascent 12 and
                    // decent 6.
                    if (Convert.ToBoolean(charTotalWidth % 2))
                    {
                        if ((ascent - topDescent) >= (decent + topDescent))
                        {
                            fenceDecent = 2 * (ascent - topDescent);
                        }
                        else
                        {
                            fenceDecent = 2 * (decent + topDescent);
                            ascent = (fenceDecent / 2) + topDescent;
                        }
                    }
                    else
                    {
                        // With an even count, the height is split evenly and the axis is added.
                        // Height 16 with axis 3 gives ascent 11 and decent 5.
                        ascent = (fenceDecent / 2) + topDescent;
                    }
                    decent = fenceDecent - ascent;
                    // vSpacing is added above and below the stretched fence.
                    ascent += vSpacing;
                    fenceDecent += 2 * vSpacing;
                }

                // Builds the stretched fence from glyph parts. Side 0 uses glyphs 3 to 6 and side
                // 1 glyphs 7 to 10. Their heights are stacked, with connectors counted twice, and
                // the widest part sets that side's width.
                if (Convert.ToBoolean(fenceAscent) == false)
                { // horizontal fences													  
                    int maxHeight = 0, minHeight = 0;

                    string strChar = string.Empty;
                    // Each byte becomes a char with the same code before the FENCE metrics call.
                    foreach(char ch in charArray)
                    {
                        strChar += ch;
                    }
                    IEQGetMetrics(objEquation, (int)EquationRecord.MetricsCode.FENCE, strChar, ref maxHeight, ref minHeight, ref unusedFlags, arrayCharsRect, logicalFontInfo, glf);
                    widthTot = 0;
                    at = 3;
                    for (i = 0; i <= 1; i++)
                    {
                        charVSpaces[i] = 0;
                        charVTotalSpace[i] = 0;
                        for (first = 0; first < 4; first++)
                        {
                            onChar = charArray[at];
                            if (onChar != 0x20)
                            {
                                charHeight = Convert.ToInt32(arrayCharsRect[at].bottom - arrayCharsRect[at].top);
                                charVTotalSpace[i] = charVTotalSpace[i] + charHeight;

                                if (onChar == EQ_CODE_LEFTBRACECONNECTOR)
                                {
                                    charVTotalSpace[i] = charVTotalSpace[i] + charHeight;
                                }
                                if ((onChar == EQ_CODE_LEFTANGLEBRACKET) || (onChar == EQ_CODE_RIGHTANGLEBRACKET))
                                    endOfLimit = fenceDecent / 8;
                                else
                                    endOfLimit = IEQGetCharWidth(objEquation, onChar);

                                if (endOfLimit > charVSpaces[i])
                                    charVSpaces[i] = endOfLimit;
                            }
                            at++;
                        }
                        // Adds the slot's minimum gap to each side's width.
                        charVSpaces[i] = charVSpaces[i] + theSlot.minimumGap;
                        if (charVTotalSpace[i] > widthTot)
                            widthTot = charVTotalSpace[i];
                    }
                    // If a side's stacked parts exceed the fence height, the fence grows and the
                    // extra is split. Parts 30 against a fence of 24 raise ascent by 3 and set the
                    // height to 30.
                    if (widthTot > fenceDecent)
                    {
                        ascent = ascent + ((widthTot - fenceDecent) / 2);
                        fenceDecent = widthTot;
                    }
                }
                else
                { // vertical fences															  
                    // Unstretched glyphs 0 and 1 give each side's width. The ascent and descent
                    // grow so that a glyph taller than the content is covered. Glyph ascent 14
                    // against ascent 12 adds 2 to the height.
                    for (i = 0; i <= 1; i++)
                    {
                        charVSpaces[i] = 0;
                        onChar = charArray[i];
                        if (onChar != 0x20)
                        {
                            IEQGetMetrics(objEquation, (int)EquationRecord.MetricsCode.CHAR, Convert.ToString(charArray[i]), ref charAscent, ref charDescent, ref unusedFlags, null, logicalFontInfo, glf);
                            charVSpaces[i] = IEQGetCharWidth(objEquation, onChar);
                            if (charAscent > ascent)
                            {
                                fenceDecent = fenceDecent + (charAscent - ascent);
                                ascent = charAscent;
                            }

                            if ((-charDescent) > decent)
                            {
                                fenceDecent = fenceDecent + (-charDescent) - decent;
                                decent = -charDescent;
                            }
                        }
                    }
                }
                // Width is hSpacing on each side, plus the piles with their gaps, plus both fence
                // widths.
                theTemplate.width = ((2 * hSpacing) + charLeftMargin + charVSpaces[0] + charVSpaces[1]);
                theTemplate.height = hSpacing + fenceDecent;
                theTemplate.baseline = hSpacing + ascent;
                // Running x for the piles, starting just after the left fence and hSpacing.
                one = charVSpaces[0] + hSpacing;
                for (i = theTemplate.beginPileIndex; i <= theTemplate.endPileIndex; i++)
                {
                    thePile = objEquation.pile[i];
                    thePile.x = one;
                    // With an odd slot count, piles sit on the template baseline; with an even
                    // count, they are raised by the axis offset topDescent.
                    if (Convert.ToBoolean(charTotalWidth % 2))
                        thePile.y = (theTemplate.baseline - thePile.baseline);
                    else
                        thePile.y = ((theTemplate.baseline - topDescent) - thePile.baseline);
                    one = one + thePile.width + (theSlot.spaceWidth * 2);
                }
                // Packs the unstretched flag into the low word and the axis offset into the high
                // word.
                theTemplate.templateData = MAKELONG(fenceAscent, topDescent);
            }
            catch (Exception x)
            {
                throw x;
            }
        }
        /// <summary>
        /// Dispatches a template message for a matrix. INITIALIZE returns 1, the two arrow messages
        /// return caret positions, HIT_TEST returns the cell count and the size queries return
        /// fixed byte counts. Every other message returns 0.
        /// </summary>
        private int MatrixTemplate(EquationRecord theEquation, int whichTemplate, int msg, byte[] lParam1, long lParam2)
        {
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();
            int returnValue = 0;
            int func = msg;

            switch (func)
            {
                case (int)EquationRecord.TemplateFunctions.EQ_INITIALIZE:
                    returnValue = 1;
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_DESTROY:
                    MatrixDestroy(theEquation, whichTemplate);
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_RECALCULATE:
                    MatrixRecalc(theEquation, whichTemplate);
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_DRAW:
                    // lParam2 carries the draw origin, with x in the low word and y in the high
                    // word. The short casts keep negatives, so 0xFFFF becomes -1.
                    MatrixDraw(theEquation, whichTemplate, (short)LOWORD(lParam2), (short)HIWORD(lParam2));
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_SETDATA:
                    MatrixInit(theEquation, whichTemplate, lParam1);
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_GO_LEFT:
                    returnValue = MatrixLeftArrow(theEquation, whichTemplate);
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_GO_RIGHT:
                    returnValue = MatrixRightArrow(theEquation, whichTemplate);
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_HIT_TEST:
                    // Decodes lParam1 rather than the stored bytes. Three columns and two rows
                    // give 6.
                    UnPackMatrixTemplateData(theMatrix, lParam1);
                    if (theMatrix != null)
                        returnValue = theMatrix.numColumns * theMatrix.numRows;
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_GETMINDATASIZE:
                    returnValue = 7;
                    break;

                case (int)EquationRecord.TemplateFunctions.EQ_GETDATASIZE:
                    // Matches the bytes UnPackMatrixTemplateData reads: 7 × 4 + 26 + 2 + 26 × 4 =
                    // 160.
                    returnValue = 160;
                    break;
            }
            return returnValue;
        }
        /// <summary>
        /// Reads the matrix record from bytes in a fixed order: seven 4-byte fields, a 26-byte
        /// line-style block, 2 padding bytes and 26 line positions. Integers use BitConverter, so
        /// the machine's byte order applies. Each caller gets a fresh decoded copy.
        /// </summary>
        private void UnPackMatrixTemplateData(EquationMatrixTemplateRecord theMatrix, byte[] templateData)
        {

            System.IO.MemoryStream memStream = new System.IO.MemoryStream(templateData);

            byte[] byArray = new byte[4];
            memStream.Read(byArray, 0, 4);
            theMatrix.columnAlign = BitConverter.ToInt32(byArray, 0);
            memStream.Read(byArray, 0, 4);
            theMatrix.rowAlign = BitConverter.ToInt32(byArray, 0);
            memStream.Read(byArray, 0, 4);
            theMatrix.numColumns = BitConverter.ToInt32(byArray, 0);
            memStream.Read(byArray, 0, 4);
            theMatrix.numRows = BitConverter.ToInt32(byArray, 0);
            memStream.Read(byArray, 0, 4);
            // Only positive values count as true; zero or a negative value means unequal widths or
            // heights.
            theMatrix.equalColumnWidths = BitConverter.ToInt32(byArray, 0) > 0;
            memStream.Read(byArray, 0, 4);
            theMatrix.equalRowHeights = BitConverter.ToInt32(byArray, 0) > 0;
            memStream.Read(byArray, 0, 4);
            theMatrix.lineColor = BitConverter.ToUInt32(byArray, 0);

            // The 26 style bytes are decoded as a wide-char string when fVersion is 6 or more, and
            // as a byte string otherwise. The resulting Length decides which lines exist when
            // drawing.
            byte[] by = new byte[26];
            memStream.Read(by, 0, 26);
            if (fVersion >= 6)
                theMatrix.lineStyle = ReadWCharString(by);
            else
                theMatrix.lineStyle = ConvertByteArrayToString(by);

            //read padding bytes
            memStream.Read(byArray, 0, 2);

            // Entries 0 to 12 hold vertical line offsets and entries 13 to 25 horizontal ones, the
            // same split MatrixRecalc and MatrixDraw use.
            theMatrix.linePosition = new int[26];
            by = new byte[4];
            for (int i = 0; i < 26; i++)
            {
                memStream.Read(by, 0, 4);
                theMatrix.linePosition[i] = BitConverter.ToInt32(by, 0);
            } //end for
        }
        /// <summary>
        /// Draws a matrix's grid lines at origin (x, y) from the decoded template data. Each line
        /// exists only when lineStyle is long enough to hold its index. Line positions are offsets
        /// from the origin, and a style value of 2 draws a line three times the minimum width.
        /// </summary>
        private void MatrixDraw(EquationRecord theEquation, int whichTemplate, int x, int y)
        {
            EquationTemplateRecord theTemplate;
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();
            theTemplate = theEquation.templateList[whichTemplate];
            UnPackMatrixTemplateData(theMatrix, theTemplate.templateData_Matrix);
            int n, l_line, r_line, t_line, b_line, line_width;
            int lineLeft, lineTop, lineRight, lineBottom;
            int index = 0;
            line_width = IEQGetSpacingPoints(theEquation, (int)EquationRecord.SpacingCode.MINIMUMLINEWIDTH);

            // Vertical lines span from t_line to b_line and horizontal lines from l_line to
            // r_line. These default to the template edges inset by 1, unless a stored outer line
            // position exists.
            l_line = x + 1;
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && theMatrix.lineStyle.Length > 0)
            {
                l_line = x + theMatrix.linePosition[0];
            }
            r_line = x + theTemplate.width - 1;
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && theMatrix.lineStyle.Length > theMatrix.numColumns)
            {
                r_line = x + theMatrix.linePosition[theMatrix.numColumns];
            }
            t_line = y + 1;
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && theMatrix.lineStyle.Length > 13)
            {
                t_line = y + theMatrix.linePosition[13];
            }
            b_line = y + theTemplate.height - 1;
            // The last horizontal line has index 13 + numRows. With 3 rows that is 12 + 3 + 1 =
            // 16.
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && theMatrix.lineStyle.Length > 12 + theMatrix.numRows + 1)
            {
                b_line = y + theMatrix.linePosition[12 + theMatrix.numRows + 1];
            }
            // draw vertical lines
            for (int theCol = 0; theCol <= theMatrix.numColumns; theCol++)
            {
                if (!string.IsNullOrEmpty(theMatrix.lineStyle) && theMatrix.lineStyle.Length > index)
                {
                    lineLeft = x + theMatrix.linePosition[index];
                    lineTop = t_line;
                    lineBottom = b_line;
                    // A style char with value 2 makes the line three times the minimum width.
                    if (theMatrix.lineStyle.ToCharArray()[index] == 2)
                        n = 3 * line_width;
                    else
                        n = line_width;

                    DrawMatrixLine(lineLeft, lineTop, n, lineBottom - lineTop, Convert.ToUInt32(theMatrix.lineColor), theMatrix.lineStyle[index], true);
                }
                index++;
            }

            // draw horizontal lines
            index = 13;
            for (int theRow = 0; theRow <= theMatrix.numRows; theRow++)
            {
                if (!string.IsNullOrEmpty(theMatrix.lineStyle) && theMatrix.lineStyle.Length > index)
                {
                    lineTop = y + theMatrix.linePosition[index];
                    lineLeft = l_line;
                    lineRight = r_line;
                    if (theMatrix.lineStyle.ToCharArray()[index] == 2)
                        n = 3 * line_width;
                    else
                        n = line_width;

                    DrawMatrixLine(lineLeft, lineTop, lineRight - lineLeft, n, Convert.ToUInt32(theMatrix.lineColor), theMatrix.lineStyle[index], false);
                }
                index++;
            }
        }
        /// <summary>
        /// Draws one straight line whose thickness is the narrow side of the given box: width for
        /// vertical lines, height for horizontal ones. A vertical line runs height units down from
        /// (x, y), and a horizontal one runs width units right.
        /// </summary>
        private void DrawMatrixLine(int x, int y, int width, int height, uint penColor, int penStyle, bool isVertical)
        {
            Pen pen;
            int penWidth;

            if (isVertical)
                penWidth = width;
            else
                penWidth = height;
            
            ExamViewUtilities exViewUtil = new ExamViewUtilities();
            // The colour is an index that ExamViewUtilities maps to RGB. The pen is disposed after
            // the single DrawLine call.
            pen = CreatePen(System.Drawing.Drawing2D.DashStyle.Solid, penWidth, exViewUtil.ColorIndexToRGB((int)(penColor)));
            if (pen != null)
            {
                Point point = new Point(x, y);
                if (isVertical)
                {
                    this.objGraphics.DrawLine(pen, point, new Point(x, y + height));
                }
                else
                {
                    this.objGraphics.DrawLine(pen, point, new Point(x + width, y));
                }
                pen.Dispose();
            }
        }
        /// <summary>
        /// Lays out the matrix cells. A first pass over all piles collects the largest ascent,
        /// descent, height and alignment margins. Columns are then placed left to right and rows
        /// top to bottom, with gaps and line positions between them, after which the template's
        /// width, height and baseline are set. It always returns EQ_OK.
        /// </summary>
        private int MatrixRecalc(EquationRecord objEquation, int whichTemplate)
        {
            EquationPileRecord thePile;
            EquationSlotRecord theSlot;
            EquationTemplateRecord theTemplate;
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();
            theTemplate = objEquation.templateList[whichTemplate];
            UnPackMatrixTemplateData(theMatrix, theTemplate.templateData_Matrix);
            int hSpacing = IEQGetSpacingPoints(objEquation, (int)EquationRecord.SpacingCode.EQ);
            // get the slot
            int whichIndex = theTemplate.codePosition;
            int at = IEQFindSlot(objEquation, whichIndex);
            theSlot = objEquation.slot[at];
            theSlot.eSubscriptType = SubscriptType.UNDEFINED;

            int rowDescent = 0;

            int vSpacing1, vSpacing2;
            int thisAscent, thisDecent;
            int columnTotalWidth, columnLeftMargin, columnRightMargin, maxColumnWidth, maxColumnLeft, maxColumnRight;
            int ascent, decent, totalHeight, thatDescent, thisColumnLeft, thisColumnRight;

            // The row gap is the FENCETOPGAP percentage of the slot's normal height, minus that
            // height, but never less than the slot's minimum gap.
            vSpacing1 = IEQGetSpacingPercentage(objEquation, theSlot.normalHeight, (int)EquationRecord.SpacingCode.FENCETOPGAP);
            vSpacing1 = Convert.ToInt32(Math.Max(theSlot.minimumGap, vSpacing1 - theSlot.normalHeight));
            // The column gap, half of which goes on each side of an inner vertical line.
            vSpacing2 = IEQGetSpacingPercentage(objEquation, theSlot.normalHeight, (int)EquationRecord.SpacingCode.FENCESIDEGAP);
            columnTotalWidth = 0;
            columnLeftMargin = 0;
            columnRightMargin = 0;
            maxColumnWidth = 0;
            maxColumnLeft = 0;
            maxColumnRight = 0;
            ascent = 0;
            decent = 0;
            totalHeight = 0;


            // Collects maxima over every pile for the equal-width and equal-height modes.
            // totalHeight ends as the tallest pile unless text-aligned rows replace it.
            for (int i = theTemplate.beginPileIndex; i <= theTemplate.endPileIndex; i++)
            {
                thePile = objEquation.pile[i];
                thisAscent = thePile.baseline;
                thisDecent = thePile.height - thePile.baseline;
                if (thisAscent > ascent)
                {
                    ascent = thisAscent;
                }
                if (thisDecent > decent)
                {
                    decent = thisDecent;
                }
                if (thePile.height > totalHeight)
                {
                    totalHeight = thePile.height;
                }
                // A pile with its own alignPosition splits its width there. Otherwise the column
                // alignment decides the left and right parts; centre splits width 9 into 4 and 5.
                if (thePile.alignPosition > 0)
                {
                    columnLeftMargin = thePile.alignPosition;
                    columnRightMargin = thePile.width - thePile.alignPosition;
                }
                else
                {
                    switch (theMatrix.columnAlign)
                    {
                        case (int)EquationRecord.MatrixAlignment.LEFTCOLUMNALIGN:
                        case (int)EquationRecord.MatrixAlignment.EQUALSALIGN:
                        case (int)EquationRecord.MatrixAlignment.LEFTOVERLAP:
                            columnLeftMargin = 0;
                            columnRightMargin = thePile.width;
                            break;

                        case (int)EquationRecord.MatrixAlignment.CENTERCOLUMNALIGN:
                            columnLeftMargin = thePile.width / 2;
                            columnRightMargin = thePile.width - columnLeftMargin;
                            break;

                        case (int)EquationRecord.MatrixAlignment.RIGHTCOLUMNALIGN:
                            columnLeftMargin = thePile.width;
                            columnRightMargin = 0;
                            break;

                        default:
                            columnLeftMargin = 0;
                            columnRightMargin = thePile.width;
                            break;
                    }
                }
                if (columnLeftMargin > maxColumnLeft)
                    maxColumnLeft = columnLeftMargin;
                if (columnRightMargin > maxColumnRight)
                    maxColumnRight = columnRightMargin;
            }
            // The common column width for equal columns is the largest left part plus the largest
            // right part, which can exceed every single pile width.
            maxColumnWidth = maxColumnLeft + maxColumnRight;

            if (theMatrix.rowAlign == (int)EquationRecord.MatrixAlignment.ROWTEXTALIGN)
            {
                totalHeight = ascent + decent;
            }
            int index = 0;
            bool isTop = false, isLeft = false;
            isLeft = false;
            // After this loop isLeft is true exactly when lineStyle is non-empty, since its first
            // pass already tests Length > 0.
            for (int i = 0; i <= theMatrix.numColumns; i++)
            {
                if (!string.IsNullOrEmpty(theMatrix.lineStyle))
                {
                    if (theMatrix.lineStyle.Length > i)
                    {
                        isLeft = true;
                        break;
                    }
                }
                else
                    break;
            }
            isTop = false;
            // After this loop isTop is true exactly when lineStyle is longer than 13, meaning at
            // least one horizontal line entry exists.
            for (int i = 0; i <= theMatrix.numRows; i++)
            {
                if (!string.IsNullOrEmpty(theMatrix.lineStyle))
                {
                    if (theMatrix.lineStyle.Length > i + 12 + 1)
                    {
                        isTop = true;
                        break;
                    }
                }
                else
                    break;
            }
            index = 0;
            // Layout starts 2 units in from the left edge, and a matching 2 is added at the right.
            theTemplate.width = 2;

            // Records the left outer line position and adds half a column gap after it.
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && (isTop || theMatrix.lineStyle.Length > 0))
            {
                theMatrix.linePosition[index] = theTemplate.width;
                theTemplate.width += vSpacing2 / 2;
            }
            index++;


            for (int theColumn = 0; theColumn < theMatrix.numColumns; theColumn++)
            {
                // In the equal-width mode every column uses the overall maxima; otherwise only the
                // piles in this column are scanned.
                if (theMatrix.equalColumnWidths)
                {
                    thisColumnLeft = maxColumnLeft;
                    columnTotalWidth = maxColumnWidth;
                }
                else
                {
                    thisColumnLeft = 0;
                    thisColumnRight = 0;
                    for (int theRow = 0; theRow < theMatrix.numRows; theRow++)
                    {
                        // Piles are stored row by row, so the cell at row r and column c is
                        // beginPileIndex + r × numColumns + c.
                        at = theTemplate.beginPileIndex + (theRow * theMatrix.numColumns) + theColumn;
                        thePile = objEquation.pile[at];
                        if (thePile.alignPosition > 0)
                        {
                            columnLeftMargin = thePile.alignPosition;
                            columnRightMargin = thePile.width - thePile.alignPosition;
                        }
                        else
                        {
                            switch (theMatrix.columnAlign)
                            {
                                case (int)EquationRecord.MatrixAlignment.LEFTCOLUMNALIGN:
                                case (int)EquationRecord.MatrixAlignment.EQUALSALIGN:
                                case (int)EquationRecord.MatrixAlignment.LEFTOVERLAP:
                                    columnLeftMargin = 0;
                                    columnRightMargin = thePile.width;
                                    break;

                                case (int)EquationRecord.MatrixAlignment.CENTERCOLUMNALIGN:
                                    columnLeftMargin = thePile.width / 2;
                                    columnRightMargin = thePile.width - columnLeftMargin;
                                    break;

                                case (int)EquationRecord.MatrixAlignment.RIGHTCOLUMNALIGN:
                                    columnLeftMargin = thePile.width;
                                    columnRightMargin = 0;
                                    break;

                                default:
                                    columnLeftMargin = 0;
                                    columnRightMargin = thePile.width;
                                    break;
                            }
                        }
                        if (columnLeftMargin > thisColumnLeft)
                            thisColumnLeft = columnLeftMargin;
                        if (columnRightMargin > thisColumnRight)
                            thisColumnRight = columnRightMargin;
                    }
                    columnTotalWidth = thisColumnLeft + thisColumnRight;
                }
                for (int theRow = 0; theRow < theMatrix.numRows; theRow++)
                {
                    at = theTemplate.beginPileIndex + (theRow * theMatrix.numColumns) + theColumn;
                    thePile = objEquation.pile[at];
                    // Each pile's alignment point lands at the column's shared alignment point.
                    // For a centred column with left parts 5 and 10, a pile 10 wide sits 10 − 5 =
                    // 5 units in from the column start.
                    thePile.x = theTemplate.width + thisColumnLeft;
                    if (thePile.alignPosition > 0)
                    {
                        thePile.x -= thePile.alignPosition;
                    }
                    else
                    {
                        switch (theMatrix.columnAlign)
                        {
                            case (int)EquationRecord.MatrixAlignment.RIGHTCOLUMNALIGN:
                                thePile.x -= thePile.width;
                                break;

                            case (int)EquationRecord.MatrixAlignment.CENTERCOLUMNALIGN:
                                thePile.x -= (thePile.width / 2);
                                break;
                        }
                    }
                }
                theTemplate.width += columnTotalWidth;
                if (theColumn < theMatrix.numColumns - 1)
                {
                    theMatrix.linePosition[index] = theTemplate.width + (vSpacing2 / 2);
                    theTemplate.width += vSpacing2;
                    index++;
                }
            }
            // Adds the trailing half gap and stores the right outer line position, pulled back by
            // hSpacing.
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && (isTop || theMatrix.lineStyle.Length > index))
            {
                theTemplate.width += vSpacing2 / 2;
                theMatrix.linePosition[index] = theTemplate.width - hSpacing;
            }
            theTemplate.width += 2;

            index = 13;
            // Rows start 2 units down, and horizontal line positions begin at index 13.
            theTemplate.height = 2;

            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && (isLeft || theMatrix.lineStyle.Length > index))
            {
                theMatrix.linePosition[index] = theTemplate.height;
                theTemplate.height += vSpacing1 / 2;
            }
            index++;

            // With an odd row count the baseline follows the middle row, so 3 rows use row 1. With
            // an even count thatDescent is -1, never matches, and the baseline is set to half the
            // height at the end.
            if (Convert.ToBoolean(theMatrix.numRows % 2))
                thatDescent = theMatrix.numRows / 2;
            else
                thatDescent = -1;

            for (int theRow = 0; theRow < theMatrix.numRows; theRow++)
            {
                // In this loop thisAscent holds the row height and thisDecent the row's largest
                // pile ascent. Equal rows use the overall tallest pile and overall largest ascent.
                if (theMatrix.equalRowHeights)
                {
                    thisAscent = totalHeight;
                    thisDecent = ascent;
                }
                else
                {
                    thisAscent = 0;
                    thisDecent = 0;
                    rowDescent = 0;

                    for (int theColumn = 0; theColumn < theMatrix.numColumns; theColumn++)
                    {
                        at = theTemplate.beginPileIndex + (theRow * theMatrix.numColumns) + theColumn;
                        thePile = objEquation.pile[at];

                        ascent = thePile.baseline;
                        decent = thePile.height - ascent;
                        if (thePile.height > thisAscent)
                        {
                            thisAscent = thePile.height;
                        }
                        if (ascent > thisDecent)
                        {
                            thisDecent = ascent;
                        }
                        if (decent > rowDescent)
                        {
                            rowDescent = decent;
                        }
                    }
                    // Text-aligned rows are as tall as their deepest ascent plus their deepest
                    // descent, not their tallest pile.
                    if (theMatrix.rowAlign == (int)EquationRecord.MatrixAlignment.ROWTEXTALIGN)
                    {
                        thisAscent = thisDecent + rowDescent;
                    }
                }
                for (int theColumn = 0; theColumn < theMatrix.numColumns; theColumn++)
                {
                    at = theTemplate.beginPileIndex + (theRow * theMatrix.numColumns) + theColumn;
                    thePile = objEquation.pile[at];
                    // Top alignment puts the pile at the row top, bottom alignment puts it at the
                    // row bottom, and text alignment lines up baselines. Any other rowAlign leaves
                    // y unchanged.
                    switch (theMatrix.rowAlign)
                    {
                        case (int)EquationRecord.MatrixAlignment.TOPROWALIGN:
                            thePile.y = theTemplate.height;
                            break;

                        case (int)EquationRecord.MatrixAlignment.BOTTOMROWALIGN:
                            thePile.y = theTemplate.height + thisAscent - thePile.height;
                            break;

                        case (int)EquationRecord.MatrixAlignment.ROWTEXTALIGN:
                            thePile.y = theTemplate.height + thisDecent - thePile.baseline;
                            break;
                    }
                }
                if (theRow == thatDescent)
                    theTemplate.baseline = theTemplate.height + thisDecent;
                theTemplate.height += thisAscent;

                // A row gap and an inner horizontal line position, set at mid-gap, come only
                // between rows.
                if (theRow < theMatrix.numRows - 1)
                {
                    theMatrix.linePosition[index] = theTemplate.height + (vSpacing1 / 2);
                    theTemplate.height += vSpacing1;
                    index++;
                }
            }
            // Adds the trailing half gap and stores the bottom outer line position, pulled back by
            // hSpacing.
            if (!string.IsNullOrEmpty(theMatrix.lineStyle) && (isLeft || theMatrix.lineStyle.Length > index))
            {
                theTemplate.height += vSpacing1 / 2;
                theMatrix.linePosition[index] = theTemplate.height - hSpacing;
            }
            theTemplate.height += 2;
            if (thatDescent < 0)
                theTemplate.baseline = theTemplate.height / 2;

            return (int)EquationRecord.ReturnCode.EQ_OK;
        }
        /// <summary>
        /// Decodes the stored matrix bytes and sets the template's templateData to 0.
        /// </summary>
        private void MatrixDestroy(EquationRecord theEquation, int whichTemplate)
        {
            EquationTemplateRecord theTemplate;
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();
            theTemplate = theEquation.templateList[whichTemplate];
            UnPackMatrixTemplateData(theMatrix, theTemplate.templateData_Matrix);
            if (theMatrix != null)
                theTemplate.templateData = 0;
        }
        private void DrawMatrix(int itemIndex)
        {
            RECT r, l = new RECT();
            Pen pen;
            System.Drawing.Brush brush;
            int width, height, lines, lineNotches;
            double hSpacing, vSpacing, lineWidth, lineHeight;
            int[] vLines = new int[27];
            int[] hLines = new int[27];
            int leftL, rightL, topL, bottomL, ext, i, j;
            RECT rect = new RECT();
            rect.left = 10;
            rect.right = 10;
            rect.bottom = 10;
            rect.top = 10;
            r = rect;

            width = Convert.ToInt32(r.right - r.left);
            height = Convert.ToInt32(r.bottom - r.top);
            lines = 5;
            lineNotches = 5;
            // Both counts are clamped to the range 1 to 12.
            lines = Convert.ToInt32(Math.Max(1, Math.Min(lines, 12)));
            lineNotches = Convert.ToInt32(Math.Max(1, Math.Min(lineNotches, 12)));
            for (i = lines + 1; i <= 12; i++)
            {
                tempMatrix.lineStyle.ToCharArray()[i] = '\0';
            }
            for (i = lineNotches + 12 + 2; i < 26; i++)
            {
                tempMatrix.lineStyle.ToCharArray()[i] = '\0';
            }
            // Gaps are a thirty-second of the size when there are several cells across, and a
            // third when there is only one. lineHeight is the cell size along x and lineWidth
            // along y.
            if (lines > 1)
                vSpacing = (width / 32d);
            else
                vSpacing = (width / 3d);

            if (lineNotches == 1)
                hSpacing = (height / 3d);
            else
                hSpacing = (height / 32d);

            // Example: width 320 with 5 cells across gives a gap of 10 and cells (320 − 60) / 5 =
            // 52 wide.
            lineHeight = ((width - (lines + 1) * vSpacing) / lines);
            lineWidth = ((height - (lineNotches + 1) * hSpacing) / lineNotches);
            ExamViewUtilities exViewUtil = new ExamViewUtilities();
            if (this.objGraphics != null)
            {
                // Colour index 0 fills the background. The cells use the purple fence colour,
                // falling back to green if no brush results.
                brush = new SolidBrush(exViewUtil.ColorIndexToRGB(0));
                this.objGraphics.FillRectangle(brush, new Rectangle((int)r.left, (int)r.top, (int)r.right, (int)r.bottom));

                brush = new SolidBrush(exViewUtil.ColorIndexToRGB((int)EquationRecord.TemplateColor.PURPLEFENCETEMPLATE));
                if (brush == null)
                    brush = new SolidBrush(exViewUtil.ColorIndexToRGB((int)EquationRecord.TemplateColor.GREENPROCESSTEMPLATE));
                for (i = 0; i < lines; i++)
                {
                    for (j = 0; j < lineNotches; j++)
                    {
                        // Cell i starts after i + 1 gaps and i cells. With the numbers above, cell
                        // 1 starts at 2 × 10 + 52 = 72.
                        l.left = r.left + (int)((i + 1) * vSpacing + lineHeight * i);
                        l.top = r.top + (int)((j + 1) * hSpacing + lineWidth * j);
                        l.right = l.left + (int)lineHeight;
                        l.bottom = l.top + (int)lineWidth;
                        this.objGraphics.FillRectangle(brush, new Rectangle((int)l.left, (int)l.top, (int)l.right, (int)l.bottom));
                    }
                }
                brush.Dispose();

                i = 0;
                for (j = 0; j <= lines; j++)
                {
                    vLines[j] = Convert.ToInt32(r.left + (int)((j + 1) * vSpacing + lineHeight * j - (vSpacing / 2)));
                }
                for (j = 0; j <= lineNotches; j++)
                {
                    hLines[j] = Convert.ToInt32(r.top + (int)((j + 1) * hSpacing + lineWidth * j - (hSpacing / 2)));
                }

                leftL = vLines[0];
                rightL = vLines[lines];
                topL = hLines[0];
                bottomL = hLines[lineNotches];
                // Vertical grid lines read style indices 0 upward and run between the top and
                // bottom grid lines.
                for (j = 0; j <= lines; j++)
                {
                    if (!string.IsNullOrEmpty(tempMatrix.lineStyle))
                    {
                        if (tempMatrix.lineStyle.ToCharArray()[i] == 2)
                            ext = 3;
                        else
                            ext = 1;

                        pen = CreatePen(System.Drawing.Drawing2D.DashStyle.Solid, ext, exViewUtil.ColorIndexToRGB((int)tempMatrix.lineColor));
                        if (pen != null)
                        {
                            this.objGraphics.DrawLine(pen, new Point(vLines[j], topL), new Point(vLines[j], bottomL));
                            pen.Dispose();
                        }
                    }
                    i++;
                }

                // Horizontal grid lines read style indices from 13 and run between the left and
                // right grid lines.
                i = 13;
                for (j = 0; j <= lineNotches; j++)
                {
                    if (!string.IsNullOrEmpty(tempMatrix.lineStyle))
                    {
                        if (tempMatrix.lineStyle.ToCharArray()[i] == 2)
                            ext = 3;
                        else
                            ext = 1;

                        pen = CreatePen(System.Drawing.Drawing2D.DashStyle.Solid, ext, exViewUtil.ColorIndexToRGB((int)tempMatrix.lineColor));
                        if (pen != null)
                        {
                            this.objGraphics.DrawLine(pen, new Point(leftL, hLines[j]), new Point(rightL, hLines[j]));
                            pen.Dispose();
                        }
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// Stores the raw matrix bytes on the template so later messages can decode them. Every
        /// pile in the template gets the ALWAYS_DESCENT flag and the matrix column alignment.
        /// </summary>
        private void MatrixInit(EquationRecord objEquation, int whichTemplate, byte[] templateData)
        {
            EquationPileRecord thePile;
            EquationTemplateRecord theTemplate;
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();

            theTemplate = objEquation.templateList[whichTemplate];
            theTemplate.templateData_Matrix = templateData;
            UnPackMatrixTemplateData(theMatrix, templateData);
            for (int i = theTemplate.beginPileIndex; i <= theTemplate.endPileIndex; i++)
            {
                thePile = objEquation.pile[i];
                thePile.flags = thePile.flags | EQ_PILE_ALWAYS_DESCENT;
                thePile.alignment = theMatrix.columnAlign;
            }
        }
        /// <summary>
        /// Enters the matrix from the right at the end of the first slot in the last cell of the
        /// middle row. With 3 rows and 4 columns, that is row 1, pile offset 1 × 4 + 3 = 7.
        /// </summary>
        private int MatrixLeftArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord theTemplate;
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();
            EquationPileRecord theFirstPile;
            EquationSlotRecord theFirstSlot;
            theTemplate = objEquation.templateList[whichTemplate];
            UnPackMatrixTemplateData(theMatrix, theTemplate.templateData_Matrix);
            int whichRow = theMatrix.numRows / 2;
            int whichColumn = whichRow * theMatrix.numColumns + (theMatrix.numColumns - 1);
            int whichIndex = theTemplate.beginPileIndex + whichColumn;
            theFirstPile = objEquation.pile[whichIndex];
            whichIndex = theFirstPile.beginSlotIndex;
            theFirstSlot = objEquation.slot[whichIndex];
            int temp = IEQFindEndOfSlot(objEquation, theFirstSlot.beginPosition);
            return temp;
        }
        /// <summary>
        /// Enters the matrix from the left at the start of the first slot in the first cell of the
        /// middle row. With 4 rows and 3 columns, that is row 2, pile offset 6.
        /// </summary>
        private int MatrixRightArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord theTemplate;
            EquationMatrixTemplateRecord theMatrix = new EquationMatrixTemplateRecord();
            EquationPileRecord theFirstPile;
            EquationSlotRecord theFirstSlot;
            theTemplate = objEquation.templateList[whichTemplate];
            UnPackMatrixTemplateData(theMatrix, theTemplate.templateData_Matrix);
            int whichRow = theMatrix.numRows / 2;
            int whichColumn = whichRow * theMatrix.numColumns;
            int whichIndex = theTemplate.beginPileIndex + whichColumn;
            theFirstPile = objEquation.pile[whichIndex];
            whichIndex = theFirstPile.beginSlotIndex;
            theFirstSlot = objEquation.slot[whichIndex];
            int temp = theFirstSlot.beginPosition;
            return temp;
        }
        #endregion
    }
}
