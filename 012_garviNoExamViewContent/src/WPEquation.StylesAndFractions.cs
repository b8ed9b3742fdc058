/*
 * Keeps the equation's style runs in step with a selection, picks per-character override style
 * codes, and lays out and draws the fraction-family and subscript-family templates. IEQApplyStyle
 * splits the sorted run list in objEquation.style at the selection's two edges and rewrites the
 * runs between them. It also recurses into the piles of any template found inside the selection,
 * then can trigger a single IEQRecalculate at the end. FractionTemplate routes numbered messages
 * to the Fraction* methods. FractionRecalc stores pile positions and the template's width, height,
 * baseline and templateData, and FractionDraw reads those same fields back, so a template must be
 * recalculated before it is drawn. All the methods work on the shared templateList, pile, slot and
 * style arrays of the EquationRecord, finding piles through pile index ranges and slots through
 * beginSlotIndex.
 */
using System.Collections.Generic;
using garviNo;
using System.Drawing;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        /*************************************************************************
        * FUNCTION:
        *  IEQApplyStyle
        *
        * DESCRIPTION:
        *  Apply a style to the equation, overriding any other styles that might
        *  have been in effect for the range of characters between beginSelect and
        *  endSelect.   If beginSelect and endSelect are the same, then the style
        *  is inherited by all characters typed after the insertion point.
        *
        * PARAMETERS:
        *  objEquation          - pointer to equation record
        *  beginSelect          - beginning of range where style is last applied
        *  endSelect            - end of range where style is to be applied
        *  masterStyle          - master style to be applied
        *  overrideStyle        - override style to be applied
        *  size                 - desired size of characters
        *  applyFlags           - flags indicating what attributes of the characters
        *                         are to be overwritten
        *
        * RETURN VALUE:  (boolean)
        *  TRUE if any styles are in effect (there was already an object there or
        *       we had to create one just now)
        *  FALSE otherwise
        *
        * COMMENTS:
        *
        *  To retain compatibility with v1 EQ_STYLERECORD pointers, wait to create
        *  this record until the user types or applies a style to text within the
        *  equation.
        *
        *  Note that a zero size means "use the default for the font in
        *  effect".
        *************************************************************************/
        private bool IEQApplyStyle(EquationRecord objEquation, int beginSelect,
        int endSelect, int masterStyle, int overrideStyle, int size, int applyFlags)
        {
            #region local variables
            // retVal stays true throughout the shown code, so every test that pairs it with
            // applyFlags depends only on applyFlags being nonzero.
            bool retVal = true;
            EquationPileRecord objPile = new EquationPileRecord();
            int index = 0;
            int i;
            EquationSlotRecord lpSlot = new EquationSlotRecord();
            int templateIndex;
            EquationTemplateRecord lpTemplate = new EquationTemplateRecord();
            int startSlotIndex;
            int endSlotIndex;
            int begin;
            int end;
            int whichTemplate;
            int whichSlot;
            int recalcForWhichTemplate;
            // This fresh record becomes style[0] when the run list is still empty. On the other
            // paths it is replaced by an existing run.
            EquationStyleRecord lpStyle = new EquationStyleRecord();
            byte ch;
            #endregion

            // Stays at -1 unless the whole selection sits inside one slot. The value is handed to
            // IEQRecalculate only when bit 4 of applyFlags is set.
            recalcForWhichTemplate = -1;

            if (endSelect > beginSelect)
            {
                // Both variables receive slot indexes from IEQFindSlot here, despite their names.
                // Equal results mean both ends of the selection fall in the same slot, so that
                // slot index becomes the recalculation target.
                whichTemplate = IEQFindSlot(objEquation, beginSelect);
                whichSlot = IEQFindSlot(objEquation, endSelect);
                if (whichTemplate == whichSlot)
                {
                    recalcForWhichTemplate = whichTemplate;
                }
                // Scans each byte in the half-open range [beginSelect, endSelect). A byte of 1 is
                // only treated as a template when IEQFindTemplate returns a nonnegative index for
                // that position.
                for (i = beginSelect; i < endSelect; i++)
                {
                    ch = objEquation.equationText[i];
                    if (ch == 1)
                    {
                        templateIndex = this.IEQFindTemplate(objEquation, i);
                        if (templateIndex >= 0)
                        {
                            lpTemplate = objEquation.templateList[templateIndex];
                            // When the selection is exactly the one template byte and bit 2 of
                            // applyFlags is set, only the template's defaultSize changes. Its
                            // piles are left unstyled in that case.
                            if (endSelect == beginSelect + 1 &&
                                ((applyFlags & 2) != 0))
                            {
                                lpTemplate.defaultSize = size;
                            }
                            else if (applyFlags != 0 && retVal)
                            {
                                // Otherwise each pile of the template, from beginPileIndex to
                                // endPileIndex inclusive, is restyled over its own text. That text
                                // runs from the beginPosition of the pile's first slot to the end
                                // of its last slot.
                                for (index = lpTemplate.beginPileIndex;
                                index <= lpTemplate.endPileIndex; index++)
                                {
                                    objPile = objEquation.pile[index];
                                    whichSlot = objPile.beginSlotIndex;
                                    lpSlot = objEquation.slot[whichSlot];
                                    begin = lpSlot.beginPosition;
                                    whichSlot = objPile.endSlotIndex;
                                    lpSlot = objEquation.slot[whichSlot];
                                    // The end is found by IEQFindEndOfSlot starting from the last
                                    // slot's beginPosition, so it covers the whole last slot.
                                    end = this.IEQFindEndOfSlot(objEquation, lpSlot.beginPosition);
                                    /* Don't apply to templates inside an
                                    upper/lower that doesn't have any
                                    characters in particular pile.
                                    */
                                    if (end > begin)
                                    {
                                        // The flags are masked with 3, which drops bit 4. Nested
                                        // calls therefore never recalculate, and the outermost
                                        // call performs the single recalculation. The recursion
                                        // also reaches templates nested inside the pile, through
                                        // the same byte scan.
                                        IEQApplyStyle(objEquation, begin, end,
                                        masterStyle, overrideStyle, size, applyFlags & 3);
                                        // Once a pile inside a template has been restyled, the
                                        // target goes back to -1, the same value used when the
                                        // selection spans more than one slot.
                                        recalcForWhichTemplate = -1;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An empty selection only records attributes for text typed next and returns before
            // the run list is touched. This return also skips IEQRecalculate even when bit 4 is
            // set. If endSelect is less than beginSelect, neither this branch nor the template
            // scan runs, and execution continues below.
            if (beginSelect == endSelect)
            {
                /* Set text attributes for new characters to be inserted */
                if (applyFlags != 0 && retVal)
                {
                    // Only the override style is kept for new text. masterStyle is not recorded on
                    // this path.
                    objEquation.mostRecentStyle = overrideStyle;
                }
                if (applyFlags != 0 && retVal)
                {
                    objEquation.mostRecentSize = size;
                }
                return true;
            }

            /*
            * If they want to use the default size, make sure their
            * size is not the same as the default size for this
            * table.   This enables us to keep size of zero in
            * the style table entries so we don't always need to
            * look somewhere else for size information.   This also
            * enables us to carry the default size of zero for
            * characters that come between upper and lower
            * templates.
            */
            if (applyFlags != 0 && size != 0)
            {
                // A size equal to the default of the slot holding beginSelect is stored as 0,
                // meaning the font's default. For example, with a slot defaultSize of 12 and a
                // requested size of 12, the run records 0, so it follows that default if the
                // default later changes.
                whichSlot = IEQFindSlot(objEquation, beginSelect);
                lpSlot = objEquation.slot[whichSlot];
                if (size == lpSlot.defaultSize)
                {
                    size = 0;
                }
            }

            // EQ_CODE_RIGHTPARENBOTTOM acts as the cap on the run count. At or above it, no run is
            // changed and false is returned, but the recalculation below still happens if bit 4 is
            // set.
            bool returnTrue = false;
            if (objEquation.numStyles < EQ_CODE_RIGHTPARENBOTTOM)
            {
                returnTrue = true;
                /*
                * Set text attributes for existing characters
                */
                if (objEquation.numStyles == 0)
                {
                    // With no runs yet, the list becomes two entries. The first starts at
                    // beginSelect with the new attributes, and the second starts at endSelect with
                    // the attributes of a new record.
                    objEquation.numStyles = 1;
                    objEquation.style[0] = lpStyle;
                    lpStyle.beginPosition = beginSelect;
                    lpStyle.masterDataIndex = masterStyle;
                    lpStyle.overrideDataIndex = overrideStyle;
                    lpStyle.size = size;
                    objEquation.style[0] = lpStyle;
                    // A second run starts at endSelect so characters after the selection keep
                    // the default attributes.
                    objEquation.style[1] = new EquationStyleRecord();
                    objEquation.style[1].beginPosition = endSelect;
                    objEquation.numStyles = 2;
                }
                else
                {
                    /*
                    * List of styles:
                    *   positions:         |       |       |   |
                    *   style:           1       2       3       4
                    */

                    /*
                    * This carefully inserts style information around
                    * beginSelect and endSelect.  For example, if beginSelect
                    * lies between runs 2 and 3, a new list entry is inserted
                    * between 2 and 3.   If endSelect lies between runs 3
                    * and 4, another new entry is inserted between 3 and 4.
                    */
                    i = IEQGetStyleIndex(objEquation, beginSelect, ref index, false);
                    // i is the run that IEQGetStyleIndex reports as holding beginSelect. If that
                    // run starts before beginSelect, it is split so a run boundary falls exactly
                    // at beginSelect.
                    lpStyle = objEquation.style[i];
                    if (lpStyle.beginPosition < beginSelect)
                    {
                        // A new record is placed past the last run so the shift loop has a target.
                        // The loop then copies fields from the end down to i+1, leaving entries i
                        // and i+1 with identical attributes. Example: runs starting at 0, 5 and 10
                        // with beginSelect 7 give i = 1. After the shift they read 0, 5, 5, 10,
                        // the next line turns entry 2 into 7, and numStyles goes from 3 to 4.
                        objEquation.style[objEquation.numStyles] = new EquationStyleRecord();
                        for (index = objEquation.numStyles; index >= (i + 1); index--)
                        {
                            // Fields are copied one by one rather than moving records between
                            // entries. This keeps each entry a separate record while its contents
                            // slide up.
                            objEquation.style[index].beginPosition = objEquation.style[index - 1].beginPosition;
                            objEquation.style[index].masterDataIndex = objEquation.style[index - 1].masterDataIndex;
                            objEquation.style[index].overrideDataIndex = objEquation.style[index - 1].overrideDataIndex;
                            objEquation.style[index].size = objEquation.style[index - 1].size;
                        }
                        objEquation.style[i + 1].beginPosition = beginSelect;
                        objEquation.numStyles++;
                    }

                    // The same split is made at endSelect, so the run beginning at endSelect keeps
                    // the attributes that were in force there before. Continuing the example with
                    // endSelect 12: i = 3 (the run at 10), and the list becomes 0, 5, 7, 10, 12.
                    i = IEQGetStyleIndex(objEquation, endSelect, ref index, false);
                    lpStyle = objEquation.style[i];
                    if (lpStyle.beginPosition < endSelect)
                    {
                        objEquation.style[objEquation.numStyles] = new EquationStyleRecord();
                        for (index = objEquation.numStyles; index >= (i + 1); index--)
                        {
                            objEquation.style[index].beginPosition = objEquation.style[index - 1].beginPosition;
                            objEquation.style[index].masterDataIndex = objEquation.style[index - 1].masterDataIndex;
                            objEquation.style[index].overrideDataIndex = objEquation.style[index - 1].overrideDataIndex;
                            objEquation.style[index].size = objEquation.style[index - 1].size;
                        }
                        objEquation.style[i + 1].beginPosition = endSelect;
                        objEquation.numStyles++;
                    }

                    // The indexes are looked up again because the insertions above shifted
                    // entries. startSlotIndex is the run starting at beginSelect and endSlotIndex
                    // the run starting at endSelect. In the example these are 2 and 4, so only the
                    // runs at 7 and 10 are rewritten.
                    startSlotIndex = IEQGetStyleIndex(objEquation, beginSelect,
                    ref index, false);
                    endSlotIndex = IEQGetStyleIndex(objEquation, endSelect, ref index, false);

                    for (index = startSlotIndex; index < endSlotIndex; index++)
                    {
                        lpStyle = objEquation.style[index];
                        // Any nonzero applyFlags rewrites both style indexes and the size of every
                        // run inside the selection; the individual bits are not tested here. The
                        // size may be the 0 produced by the default-size check above.
                        if (applyFlags != 0 && retVal)
                        {
                            lpStyle.masterDataIndex = masterStyle;
                            lpStyle.overrideDataIndex = overrideStyle;
                        }
                        if (applyFlags != 0 && retVal)
                        {
                            lpStyle.size = size;
                        }
                    }
                    // Only this path calls IEQPurgeStyles. The two-run list built for an empty
                    // list is left as written.
                    IEQPurgeStyles(objEquation);

                }
            }
            // Bit 4 asks for a single recalculation, targeted at one slot only when the selection
            // stayed inside it and no template pile was restyled.
            if ((applyFlags & 4) != 0)
            {
                IEQRecalculate(objEquation, recalcForWhichTemplate);
            }
            // True when the run list was below the cap, false otherwise. The empty-selection path
            // has already returned true earlier.
            return returnTrue;
        }
        /*************************************************************************
        * FUNCTION:
        *  IEQGetFontInfo
        *
        * DESCRIPTION:
        *  Get information about the base font
        *
        * PARAMETERS:
        *  objEquation    - pointer to equation record
        *  styleIndex     - master/override style index
        *  size           - size override value
        *  fontInfo       - return structure containing font info
        *
        * RETURN VALUE:
        *  None
        *************************************************************************/
        private void IEQGetFontInfo(EquationRecord objEquation, int styleIndex,
        int size, EquationFontInfo info)
        {
            // A thin forwarder: FractionRecalc makes the same IEQSetFont call with true as its
            // last argument directly.
            IEQSetFont(objEquation, styleIndex, size, info, true);
        }

        /*************************************************************************
        * FUNCTION:
        *  IEQGetOverrideIndex
        *
        * DESCRIPTION:
        *  Based on the character, figure out the override style index
        *  under which this character should be printed
        *
        * PARAMETERS:
        *  overrideIndex - current override index
        *  ch            - current character to be tested
        *
        * RETURN VALUE:
        *  new override index for the character
        *************************************************************************/
        private int IEQGetOverrideIndex(int overrideIndex, char ch)
        {
            // The tests run in a fixed order. Digits are checked first, so a digit gets -8
            // whatever the current index is, except that -7 is kept. The sticky -9 and -6 codes
            // only win for non-digits.
            if (char.IsDigit(ch))
            {
                if (overrideIndex == -7)
                {
                    return -7;
                }
                return -8;
            }

            // -9 is kept for every non-digit character.
            if (overrideIndex == -9)
            {   /* may not break into separate literal */
                return -9;
            }
            // A current index of -6 is kept, and any character that StrChr finds in
            // defaultSymbolChars (a non-null result) also gets -6. This check comes before the
            // letter test, so letters listed in defaultSymbolChars get -6 as well.
            if (overrideIndex == -6 ||
            StringFunctions.StrChr(defaultSymbolChars, ch) != null)
            {
                return -6;
            }
            if (char.IsLetter(ch))
            {
                switch (overrideIndex)
                {
                    // Example: a letter that is not in defaultSymbolChars, under EQ_STYLE_MATH,
                    // returns -3.
                    case EQ_STYLE_MATH:
                        return -3;

                    case EQ_STYLE_GREEK:
                        // Greek letters split into two codes by whether the character occurs in
                        // lcGreekSymbol[0] converted to a string: -4 if it does, -5 if not.
                        if (StringFunctions.StrChr(this.lcGreekSymbol[0].ToString(), ch) != null)
                        {
                            return -4;
                        }
                        else
                        {
                            return -5;
                        }

                    // Letters under any other index keep the current index unchanged.
                    default:
                        return overrideIndex;
                }
            }
            // Characters that are not digits, letters or symbols from defaultSymbolChars fall back
            // to -1 unless -9 or -6 was already in force.
            return -1;
        }
        /// <summary>
        /// Dispatches a numbered message for one fraction template. lRval starts at 1, so codes 1,
        /// 2, 3, 4, 5 and any unlisted code return 1. Codes 6 and 7 return a text position, 8
        /// returns a pile count and 12 returns a behavior value.
        /// </summary>
        private long FractionTemplate(EquationRecord objEquation, int whichTemplate,
        int msg, byte[] lParam1, long lXNYValues)
        {
            long lRval = 1;

            switch (msg)
            {
                case 1:
                    lRval = 1;
                    break;
                case 2:
                    lRval = 1;
                    break;
                case 3:
                    this.FractionRecalc(objEquation, whichTemplate);
                    break;
                case 4:
                    // lXNYValues packs the drawing origin, with x in the low word and y in the
                    // high word.
                    this.FractionDraw(objEquation, whichTemplate, LOWORD(lXNYValues),
                    HIWORD(lXNYValues));
                    break;
                case 5:
                    this.FractionInit(objEquation, whichTemplate);
                    break;
                case 6:
                    lRval = this.FractionLeftArrow(objEquation, whichTemplate);
                    break;
                case 7:
                    lRval = this.FractionRightArrow(objEquation, whichTemplate);
                    break;
                case 8:
                    lRval = this.FractionGetNumPiles(objEquation, whichTemplate);
                    break;
                case 12:
                    lRval = this.FractionGetBehavior(objEquation, whichTemplate);
                    break;
            }

            return lRval;
        }
        /*************************************************************************
        * FUNCTION:
        *  FractionInit
        *
        * DESCRIPTION:
        *  Init the fraction template
        *************************************************************************/
        private void FractionInit(EquationRecord objEquation, int whichTemplate)
        {
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;

            /*
            * Set up convenience pointers
            */
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            // The template's kind is read from the high word of templateType. That same value
            // drives every switch in the Fraction* methods.
            int templateType = HIWORD(lpTemplate.templateType);
            // The pile range is inclusive, so beginPileIndex 4 and endPileIndex 5 give two piles.
            int numPiles = lpTemplate.endPileIndex - lpTemplate.beginPileIndex + 1;
            // The slot that holds the template's code byte decides the reduced size. A default of
            // -1 selects -2, and anything else selects -3.
            int index = this.IEQFindSlot(objEquation, lpTemplate.codePosition);
            lpSlot = objEquation.slot[index];

            int defaultSize = lpSlot.defaultSize;
            int size;
            int beginLimit;

            /* These are size overrides for characters in templates */
            if (defaultSize == -1)
            {
                size = -2;
            }
            else
            {
                size = -3;
            }

            // beginLimit is the first pile, counted from zero within the template, that gets limit
            // treatment. Types 1 and 3 reduce every pile, and type 6 reduces only the second.
            // 0x7fff leaves the loop below empty for the other types.
            switch (templateType)
            {
                case 0:
                case 2:
                case 5:
                    beginLimit = 0x7fff; /* no limits */
                    break;

                case 4:
                    beginLimit = 0x7fff; /* no limits */
                    break;

                case 6:
                    beginLimit = 1;
                    break;

                case 7:
                case 8:
                    // Types 7 and 8 give their first pile EQ_PILE_ALWAYS_DESCENT and alignment 2.
                    // The second pile also gets alignment 2 only when the range holds more than
                    // one pile, since type 7 reports a single pile.
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    lpPile.flags |=
                    EQ_PILE_ALWAYS_DESCENT;
                    lpPile.alignment = 2;

                    if (numPiles > 1)
                    {
                        lpPile = objEquation.pile[lpTemplate.beginPileIndex + 1];
                        lpPile.alignment = 2;
                    }
                    beginLimit = 0x7fff; /* no limits */
                    break;

                case 1:
                case 3:
                    beginLimit = 0;
                    break;

                default:
                    beginLimit = 0x7fff; /* no limits */
                    break;
            }

            // Each pile from beginLimit on is flagged EQ_PILE_IS_LIMIT, and the same size code
            // goes to the pile and to its first slot. Example: type 6 with two piles runs only i =
            // 1, so only the pile at beginPileIndex + 1 is changed.
            for (int i = beginLimit; i < numPiles; i++)
            {
                lpPile = objEquation.pile[lpTemplate.beginPileIndex + i];
                lpPile.flags |= EQ_PILE_IS_LIMIT;
                lpPile.defaultSize = size;
                index = lpPile.beginSlotIndex;
                lpSlot = objEquation.slot[index];
                lpSlot.defaultSize = size;
            }
        }
        /*************************************************************************
        * FUNCTION:
        *  FractionGetBehavior
        *
        * DESCRIPTION:
        *  Get the default behavior for this template type
        *************************************************************************/
        private int FractionGetBehavior(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            int lRval;

            // Types 0 through 4 report 7; types 5 through 8 and any other type report 3.
            switch (templateType)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    lRval = 7;
                    break;

                case 5:
                case 6:
                case 7:
                case 8:
                    lRval = 3;
                    break;

                default:
                    lRval = 3;
                    break;
            }

            return lRval;
        }

        /*************************************************************************
        * FUNCTION:
        *  FractionGetNumPiles
        *
        * DESCRIPTION:
        *  Get the number of piles for this template type
        *************************************************************************/
        private int FractionGetNumPiles(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            int lRval;

            // Only types 5 and 7 report one pile. This matches FractionRecalc, which lays out just
            // the first pile for those two types.
            switch (templateType)
            {
                case 5:
                case 7:
                    lRval = 1;
                    break;

                default:
                    lRval = 2;
                    break;
            }
            return lRval;
        }
        /*************************************************************************
        * FUNCTION:
        *  FractionLeftArrow
        *
        * DESCRIPTION:
        *  Return the result of the left arrow function for a fraction template
        *************************************************************************/
        private int FractionLeftArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;
            int templateType = HIWORD(lpTemplate.templateType);
            int position;
            int index;
            int afterPosition;
            // Types 6 and 8 step back into the first pile and all other types into the last. The
            // returned position is the end of that pile's first slot, found by IEQFindEndOfSlot.
            switch (templateType)
            {
                case 6:
                case 8:
                    position = lpTemplate.beginPileIndex;
                    break;

                default:
                    position = lpTemplate.endPileIndex;
                    break;
            }
            lpPile = objEquation.pile[position];
            index = lpPile.beginSlotIndex;
            lpSlot = objEquation.slot[index];
            afterPosition = this.IEQFindEndOfSlot(objEquation, lpSlot.beginPosition);
            return afterPosition;
        }
        /*************************************************************************
        * FUNCTION:
        *  FractionRightArrow
        *
        * DESCRIPTION:
        *  Return the result of the right arrow function for a fraction template
        *************************************************************************/
        private int FractionRightArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;
            int templateType = HIWORD(lpTemplate.templateType);
            int position;
            int index;
            int beforePosition;
            // Only type 6 enters its last pile; every other type, including 8, enters its first.
            // The result is the start of that pile's first slot, which is not symmetric with
            // FractionLeftArrow.
            switch (templateType)
            {
                case 6:
                    position = lpTemplate.endPileIndex;
                    break;

                default:
                    position = lpTemplate.beginPileIndex;
                    break;
            }

            lpPile = objEquation.pile[position];

            index = lpPile.beginSlotIndex;
            lpSlot = objEquation.slot[index];
            beforePosition = lpSlot.beginPosition;

            return beforePosition;
        }
        /*************************************************************************
        * FUNCTION:
        *  FractionRecalc
        *
        * DESCRIPTION:
        *  Recalculate the boundaries of the fraction template
        *
        * RETURN VALUE:
        *  TRUE   - recalculation succeeded
        *************************************************************************/
        private int FractionRecalc(EquationRecord objEquation, int whichTemplate)
        {
            EquationPileRecord lpPile;
            EquationPileRecord lpPileLeft;
            EquationPileRecord lpPileRight;
            EquationTemplateRecord lpTemplate;
            EquationSlotRecord lpSlot;
            EquationFontInfo fontInfo = new EquationFontInfo();
            byte ch;
            int upperSpace = 0;
            int lowerSpace = 0;
            int subscriptHeight = 0;
            int subscriptDepth = 0;
            int subscriptAbove = 0;
            int tempSpace;
            int verticalOffset;
            int middle = 0;
            int num;
            int yPosition;
            int codePosition;
            int whichSlot;
            int templateType;
            int additionalRadicalSpace = 0;
            int minimumGap;
            int barHeight;
            int rightPileX;
            int cteTemp;
            int barY;
            int defaultSpace;
            int spaceWidth;
            int spacing;
            int spaceAbove;
            int radicalTop;
            int boundHeight;
            int boundOffset;

            /* Make references and get sizes */
            lpTemplate = objEquation.templateList[whichTemplate];
            templateType = HIWORD(lpTemplate.templateType);
            codePosition = lpTemplate.codePosition;
            whichSlot = this.IEQFindSlot(objEquation, codePosition);

            lpSlot = objEquation.slot[whichSlot];
            // minimumGap and spaceWidth come from the slot that contains the template's code byte,
            // that is, the text around the template, not from the template's own piles.
            minimumGap = lpSlot.minimumGap;
            spaceWidth = lpSlot.spaceWidth;
            // FractionDraw fetches the same spacing codes under other names. Code -1 is spaceAbove
            // here but barY there, 11 is spacing here but barHeight there, and 12 is barHeight
            // here but thickBarHeight there.
            spaceAbove = this.IEQGetSpacingPoints(objEquation, -1);
            lpSlot.eSubscriptType = SubscriptType.UNDEFINED;
            spacing = this.IEQGetSpacingPoints(objEquation, 11);
            barHeight = this.IEQGetSpacingPoints(objEquation, 12);
            rightPileX = this.IEQGetSpacingPoints(objEquation, 10);
            barY = this.IEQGetSpacingPoints(objEquation, 16);

            // Metrics of the minus code under override -6 at the slot's default size give num,
            // half of its upper plus lower extent, rounded up. Example: upper 9 and lower 4 give
            // num = (9 + 4 + 1) / 2 = 7. num ties the bar to the baseline in types 0, 1, 7 and 8.
            IEQSetFont(objEquation, -6, lpSlot.defaultSize, fontInfo, true);
            ch = EQ_CODE_MINUS;
            this.IEQGetMetrics(objEquation, 0x01, ch.ToString(), ref upperSpace, ref lowerSpace,
           ref middle, null, fontInfo, glf);

            num = (upperSpace + lowerSpace + 1) / 2;

            // Only types 0 and 1 take subscriptHeight and subscriptDepth as percentages of the
            // numerator's first-slot normalHeight, using spacing codes 8 and 9.
            switch (templateType)
            {
                case 0:
                case 1:
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    lpSlot = objEquation.slot[lpPile.beginSlotIndex];
                    subscriptHeight = this.IEQGetSpacingPercentage(objEquation,
                    lpSlot.normalHeight, 8);
                    subscriptDepth = this.IEQGetSpacingPercentage(objEquation,
                    lpSlot.normalHeight, 9);
                    break;
            }

            switch (templateType)
            {
                case 0:
                case 1:

                    // Type 1 uses the value fetched under code 12 as its gap around the bar in
                    // place of the code 11 value.
                    if (templateType == 1)
                    {
                        spacing = barHeight;
                    }
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    lpSlot = objEquation.slot[lpPile.endSlotIndex];
                    // The numerator is placed at spaceAbove. yPosition is its last slot's baseline
                    // plus subscriptHeight, but never less than the numerator's bottom plus
                    // minimumGap, and then spacing is added. Example: pile y 2, slot y 0, baseline
                    // 10 and subscriptHeight 3 give 15; a pile height of 14 with gap 2 raises that
                    // to 18, and spacing 1 makes it 19.
                    lpPile.y = spaceAbove;
                    yPosition = lpPile.y + lpSlot.y + lpSlot.baseline +
                    subscriptHeight;

                    if (yPosition < lpPile.y + lpPile.height + minimumGap)
                    {
                        yPosition = lpPile.y + lpPile.height + minimumGap;
                    }
                    yPosition += spacing;
                    lpPileLeft = lpPile;

                    lpPile = objEquation.pile[lpTemplate.endPileIndex];
                    lpSlot = objEquation.slot[lpPile.beginSlotIndex];
                    // The denominator's first baseline is put subscriptDepth below yPosition, but
                    // the pile is never allowed to start closer than minimumGap below it.
                    lpPile.y = yPosition + subscriptDepth - lpSlot.baseline;

                    if (lpPile.y < yPosition + minimumGap)
                    {
                        lpPile.y = yPosition + minimumGap;
                    }
                    // The width adds spaceAbove and rightPileX on both sides of the wider pile,
                    // and both piles are centred in it. Example: pile widths 20 and 30 with
                    // spaceAbove 2 and rightPileX 1 give width 36, numerator x 8 and denominator x
                    // 3.
                    lpTemplate.height = lpPile.y + lpPile.height + 2;
                    lpTemplate.width = 2 * spaceAbove + 2 * rightPileX + (int)max(lpPileLeft.width,
                    lpPile.width);
                    lpPileLeft.x = (lpTemplate.width - lpPileLeft.width) / 2;
                    lpPile.x = (lpTemplate.width - lpPile.width) / 2;
                    // FractionDraw puts the bar at baseline minus templateData, which is yPosition
                    // minus twice spacing/2. For even spacing that is the yPosition reached before
                    // spacing was added.
                    lpTemplate.baseline = yPosition - spacing / 2 + num;
                    lpTemplate.templateData = num + spacing / 2;
                    break;

                case 2:
                case 3:

                    if (templateType == 3)
                    {
                        spacing = barHeight;
                    }
                    // The slanted fraction starts the numerator at (1, spaceAbove) and the
                    // denominator right below the numerator's bottom. The template baseline is the
                    // denominator's top plus the minus sign's lowerSpace.
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    lpPile.y = spaceAbove;
                    lpPile.x = 1;
                    lpPileRight = objEquation.pile[lpTemplate.endPileIndex];
                    lpPileRight.y = lpPile.y + lpPile.height;
                    lpTemplate.baseline = lpPileRight.y + lowerSpace;
                    lpTemplate.height = lpPileRight.y + lpPileRight.height + 2;
                    // verticalOffset is the x just past the numerator plus minimumGap, where the
                    // slash is anchored. The denominator starts spacing plus another gap further
                    // right.
                    verticalOffset = lpPile.x + lpPile.width + minimumGap;
                    lpPileRight.x = verticalOffset + spacing + minimumGap;
                    // The slash's lower end lies two thirds of the denominator height left of the
                    // anchor. If that falls left of the numerator, both piles and the anchor shift
                    // right. Example: anchor 12 and denominator height 24 give 12 - 16 = -4; with
                    // numerator x 1 everything moves right by 5.
                    tempSpace = verticalOffset - (lpPileRight.height * 2) / 3;

                    if (tempSpace < lpPile.x)
                    {
                        cteTemp = lpPile.x - tempSpace;
                        lpPile.x += cteTemp;
                        lpPileRight.x += cteTemp;
                        verticalOffset += cteTemp;
                    }
                    lpTemplate.width = lpPileRight.x + lpPileRight.width + 1;
                    // The slash's upper end lies two thirds of the numerator height right of the
                    // anchor, and the width grows if that passes the right edge. templateData
                    // keeps the anchor for FractionDraw.
                    tempSpace = verticalOffset + (lpPile.height * 2) / 3;

                    if (tempSpace > lpTemplate.width - 1)
                    {
                        cteTemp = tempSpace - (lpTemplate.width - 1);
                        lpTemplate.width += cteTemp;
                    }
                    lpTemplate.templateData = verticalOffset;
                    break;

                case 4:
                    // Both piles share one baseline, the larger of their baselines plus
                    // spaceAbove, and each pile's y is set so its baseline lands there.
                    lpPileLeft = objEquation.pile[lpTemplate.beginPileIndex];
                    tempSpace = lpPileLeft.baseline;
                    lpPileRight = objEquation.pile[lpTemplate.endPileIndex];
                    defaultSpace = lpPileRight.baseline;
                    lpTemplate.baseline = (int)(max(tempSpace, defaultSpace) +
                    spaceAbove);
                    lpPileLeft.x = 1;
                    lpPileLeft.y = lpTemplate.baseline - tempSpace;
                    lpPileRight.y = lpTemplate.baseline - defaultSpace;
                    lpTemplate.height = (int)max(lpPileLeft.y + lpPileLeft.height,
                    lpPileRight.y + lpPileRight.height);
                    // The slash's horizontal extent is a third of the height plus spacing, taken
                    // before spaceAbove is added to the height. templateData stores where the
                    // slash starts, and the right pile begins after that extent and a gap.
                    verticalOffset = lpTemplate.height / 3 + spacing;
                    lpTemplate.height += spaceAbove;
                    lpTemplate.templateData = lpPileLeft.x + lpPileLeft.width +
                    minimumGap;
                    lpPileRight.x = (int)lpTemplate.templateData + verticalOffset +
                    minimumGap;
                    lpTemplate.width = lpPileRight.x + lpPileRight.width + 1;
                    break;

                case 5:

                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    // The radical reserves three space widths (6 * spaceWidth / 2), for example 15
                    // for spaceWidth 5. templateData packs that width in the low word and a top of
                    // 1 in the high word, which FractionDraw unpacks as right and bottom.
                    additionalRadicalSpace = 6 * spaceWidth / 2;
                    lpPile.y = 1 + spacing + barY;
                    lpPile.x = 1 + additionalRadicalSpace + rightPileX + spacing;
                    lpTemplate.height = lpPile.y + lpPile.height + 2;
                    lpTemplate.baseline = lpPile.y + lpPile.baseline;
                    lpTemplate.width = lpPile.x + lpPile.width + rightPileX + 1;
                    lpTemplate.templateData = MAKELONG(additionalRadicalSpace, 1);
                    break;

                case 6:

                    // In type 6 the last pile is the index, placed at x 1, and the first pile is
                    // the radicand. boundHeight is the index height plus minimumGap.
                    lpPileRight = objEquation.pile[lpTemplate.endPileIndex];
                    lpSlot = objEquation.slot[lpPileRight.beginSlotIndex];
                    boundHeight = lpPileRight.height + minimumGap;
                    boundOffset = 1 + lpPileRight.width;
                    lpPileRight.x = 1;

                    lpPileLeft = objEquation.pile[lpTemplate.beginPileIndex];
                    additionalRadicalSpace = 6 * spaceWidth / 2;
                    // The radicand is pushed right of a wide index. Example: spaceWidth 4 gives a
                    // radical width of 12 and a threshold of 8. An index 10 wide makes boundOffset
                    // 11, which is over 8, so the radicand x becomes 11 + 4 = 15 before rightPileX
                    // and spacing are added.
                    if (boundOffset > 2 * additionalRadicalSpace / 3)
                    {
                        lpPileLeft.x = boundOffset + additionalRadicalSpace / 3;
                    }
                    else
                    {
                        lpPileLeft.x = additionalRadicalSpace + 1;
                    }
                    radicalTop = 1;
                    lpPileLeft.y = radicalTop + spacing + barY;
                    lpPileLeft.x += rightPileX + spacing;
                    lpTemplate.width = lpPileLeft.x + lpPileLeft.width +
                    rightPileX + 1;
                    lpTemplate.baseline = lpPileLeft.y + lpPileLeft.baseline;

                    lpTemplate.height = lpPileLeft.y + lpPileLeft.height + 2;

                    // The index bottom, plus the gap, is set at the radicalY[1] percent point of
                    // the radical's height, the same point FractionDraw uses for Points[3]. The
                    // product is widened to long before dividing by 100.
                    yPosition = lpTemplate.height - radicalTop - 1 - spacing;
                    lpPileRight.y = (int)(radicalTop + (long)yPosition * radicalY[1] / 100 -
                    boundHeight);

                    // If the index would start above y 1, the radical top, both piles, the
                    // baseline and the height all move down by the shortfall, so the relative
                    // layout is kept.
                    if (lpPileRight.y < 1)
                    {
                        cteTemp = 1 - lpPileRight.y;
                        radicalTop += cteTemp;
                        lpPileRight.y += cteTemp;
                        lpPileLeft.y += cteTemp;
                        lpTemplate.baseline += cteTemp;
                        lpTemplate.height += cteTemp;
                    }
                    lpTemplate.templateData = MAKELONG(additionalRadicalSpace,
                    radicalTop);
                    break;

                case 7:
                case 8:
                    lpPileLeft = objEquation.pile[lpTemplate.beginPileIndex];
                    lpSlot = objEquation.slot[lpPileLeft.beginSlotIndex];
                    // verticalOffset is twice the distance from the first slot's baseline, plus
                    // barY and spacing, down past num. FractionDraw uses it as the arc's height.
                    verticalOffset = (lpSlot.baseline + barY + spacing - num) * 2;
                    additionalRadicalSpace = 3 * spaceWidth / 2;

                    // Type 7 has only the dividend pile, placed under a bar at y 1. Type 8 places
                    // its second pile, the one above, at spaceAbove. Both piles are right-aligned
                    // to a width covering the wider of the two, and the bar sits just below the
                    // upper pile.
                    if (templateType == 7)
                    {
                        lpPileLeft.x = 1 + additionalRadicalSpace + spaceWidth;
                        subscriptHeight = 1;
                        lpPileLeft.y = spaceAbove + spacing + barY;
                        lpTemplate.width = lpPileLeft.x + lpPileLeft.width + rightPileX + 1;
                    }
                    else
                    {
                        subscriptHeight = this.IEQGetSpacingPercentage(objEquation,
                        lpSlot.normalHeight, 8);
                        lpPileRight = objEquation.pile[lpTemplate.endPileIndex];
                        lpPileRight.y = spaceAbove;
                        subscriptDepth = lpPileRight.width + 2;
                        subscriptAbove = lpPileLeft.width + additionalRadicalSpace + spaceWidth + 2;
                        lpTemplate.width = (int)(max(subscriptDepth, subscriptAbove) + rightPileX);
                        lpPileRight.x = lpTemplate.width - lpPileRight.width - rightPileX - 1;
                        lpPileLeft.x = lpTemplate.width - lpPileLeft.width - rightPileX - 1;
                        subscriptHeight = lpPileRight.y + lpPileRight.height + subscriptHeight;
                        lpPileLeft.y = subscriptHeight + spacing + barY;
                    }
                    // The baseline follows the dividend's first slot. templateData packs
                    // verticalOffset in the low word and the bar's y in the high word for
                    // FractionDraw.
                    lpTemplate.baseline = lpPileLeft.y + lpSlot.y + lpSlot.baseline;

                    lpTemplate.height = (int)max(subscriptHeight + verticalOffset, lpPileLeft.y + lpPileLeft.height);
                    lpTemplate.height++;
                    lpTemplate.templateData = MAKELONG(verticalOffset, subscriptHeight);
                    break;
            }
            return 1;
        }
        /*************************************************************************
        * FUNCTION:
        *  FractionDraw
        *
        * DESCRIPTION:
        *  Draw the fraction template on the given device context
        *************************************************************************/
        private void FractionDraw(EquationRecord objEquation, int whichTemplate, int x,
        int y)
        {
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;
            EquationTemplateRecord lpTemplate;
            Rectangle r = new Rectangle();

            System.Drawing.Point[] Points = new System.Drawing.Point[5];

            lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            // The slot around the template's code byte supplies spaceWidth, which must match the
            // one FractionRecalc used so the arc lines up.
            int index = lpTemplate.codePosition;
            int whichSlot = this.IEQFindSlot(objEquation, index);
            lpSlot = objEquation.slot[whichSlot];

            int horizOffset;
            int barHeight;
            int thickBarHeight;
            int barY;
            int rightPileX;
            int right;
            int left;
            int bottom;
            int top;
            int middle;
            int spaceWidth = lpSlot.spaceWidth;
            int verticalOffset;

            barY = this.IEQGetSpacingPoints(objEquation, -1);
            barHeight = this.IEQGetSpacingPoints(objEquation, 11);
            thickBarHeight = this.IEQGetSpacingPoints(objEquation, 12);
            rightPileX = this.IEQGetSpacingPoints(objEquation, 10);

            switch (templateType)
            {
                case 0:
                    // Type 0 draws a bar of thickness barHeight at the y FractionRecalc fixed
                    // through baseline minus templateData. The bar is inset by barY on the left
                    // and by barY plus the thickness on the right.
                    left = x + barY;
                    right = x + lpTemplate.width - barY - barHeight;
                    top = y + lpTemplate.baseline - (int)(lpTemplate.templateData);
                    bottom = top;
                    IEQDrawLine(objEquation, left, top, right, bottom, barHeight, barHeight);
                    break;

                case 1:
                    left = x + barY;
                    right = x + lpTemplate.width - barY - thickBarHeight;
                    top = y + lpTemplate.baseline - (int)(lpTemplate.templateData);
                    bottom = top;

                    IEQDrawLine(objEquation, left, top, right, bottom, thickBarHeight, thickBarHeight);
                    break;

                case 2:
                case 3:
                    // The slash is drawn from its lower end up to (middle, y + 1) with a
                    // two-thirds slope about the anchor x stored in templateData. Example: anchor
                    // 50, numerator bottom 30 and y 0 give middle 50 + 29*2/3 = 69. A lower end at
                    // 58 gives 50 + (30 - 58)*2/3 = 32, because C# integer division truncates
                    // toward zero.
                    if (templateType == 3)
                    {
                        barHeight = thickBarHeight;
                    }
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    right = x + (int)(lpTemplate.templateData);
                    top = y + lpPile.y + lpPile.height;
                    bottom = y + 1;
                    middle = right + ((top - bottom) * 2) / 3;
                    verticalOffset = y + lpTemplate.height - barHeight;
                    horizOffset = right + ((top - verticalOffset) * 2) / 3;
                    IEQDrawLine(objEquation, horizOffset, verticalOffset, middle, bottom, barHeight, barHeight);
                    break;

                case 4:
                    right = x + (int)(lpTemplate.templateData);
                    bottom = y + lpTemplate.height - barY;

                    top = y;

                    // The slash leans right by a third of its own height, echoing the height / 3
                    // extent FractionRecalc reserved.
                    middle = right + (bottom - top) / 3;
                    IEQDrawLine(objEquation, right, bottom, middle, top, barHeight, barHeight);
                    break;

                case 5:
                case 6:
                    // The radical width and top are unpacked from templateData. Points[0] is the
                    // top bar's right end, and Points[1] is its left end, just left of the
                    // radicand.
                    bottom = HIWORD(lpTemplate.templateData);
                    right = LOWORD(lpTemplate.templateData);
                    verticalOffset = lpTemplate.height - bottom - 1 - barHeight;
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];

                    Points[1].Y = y + bottom;
                    Points[1].X = x + lpPile.x - rightPileX - barHeight;
                    Points[0].Y = Points[1].Y;
                    Points[0].X = x + lpTemplate.width - 1;
                    // Points 2, 3 and 4 step left by radicalX percentages of the radical width.
                    // Points 2 and 3 also step down by radicalY percentages of the height below
                    // the top. Points[4].Y is offset from Points[3].Y by their x distance, giving
                    // equal x and y steps for the last stroke.
                    Points[2].X = (int)(Points[1].X - (long)right * radicalX[0] / 100);
                    Points[2].Y = (int)(Points[1].Y + (long)verticalOffset * radicalY[0] / 100);
                    Points[3].X = (int)(Points[1].X - (long)right * radicalX[1] / 100);
                    Points[3].Y = (int)(Points[1].Y + (long)verticalOffset * radicalY[1] / 100);
                    Points[4].X = (int)(Points[1].X - (long)right * radicalX[2] / 100);
                    Points[4].Y = Points[3].Y + (Points[3].X - Points[4].X);

                    // The first stroke runs from point 4 to point 3. The later calls pass SHRT_MIN
                    // as their start and name points 2, 1 and 0 in turn, tracing the sign from the
                    // tick to the top bar's right end.
                    IEQDrawLine(objEquation, Points[4].X, Points[4].Y, Points[3].X, Points[3].Y, barHeight, barHeight);
                    IEQDrawLine(objEquation, SHRT_MIN, SHRT_MIN, Points[2].X, Points[2].Y, barHeight, barHeight);
                    IEQDrawLine(objEquation, SHRT_MIN, SHRT_MIN, Points[1].X, Points[1].Y, barHeight, barHeight);
                    IEQDrawLine(objEquation, SHRT_MIN, SHRT_MIN, Points[0].X, Points[0].Y, barHeight, barHeight);
                    break;

                case 7:
                case 8:
                    verticalOffset = LOWORD(lpTemplate.templateData);
                    // horizOffset repeats FractionRecalc's 3 * spaceWidth / 2, so the arc fits the
                    // space reserved left of the dividend.
                    horizOffset = 3 * spaceWidth / 2;
                    bottom = HIWORD(lpTemplate.templateData);
                    lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                    middle = x + lpTemplate.width - 1;
                    right = middle - lpPile.width - horizOffset - spaceWidth - rightPileX;
                    top = y + bottom;
                    IEQDrawLine(objEquation, right, top, middle, top, barHeight, barHeight);

                    // The arc's box sits just left of the bar's start, is verticalOffset tall less
                    // the pen width, and the bar itself is drawn at the stored y.
                    r = new Rectangle(right - horizOffset + barHeight, top, horizOffset - barHeight, verticalOffset - barHeight);

                    Pen p = new Pen(new SolidBrush(System.Drawing.Color.FromArgb(0, 0, 0)), barHeight);

                    if (p != null)
                    {
                        // The arc's box gains width and loses height in steps chosen by
                        // gfont.SizeInPoints: 5 and 5 up to 15, 12 and 10 up to 25, 20 and 20 up
                        // to 35, and 25 and 25 above that. In GDI+ the 270-degree start with a
                        // 180-degree clockwise sweep runs from the top of the ellipse through its
                        // right side to its bottom.
                        if (gfont.SizeInPoints <= 15.0f)
                        {
                            this.objGraphics.DrawArc(p,
                                   r.Left, r.Top,
                                   r.Right - (float)r.Left + 5.0f, r.Bottom - (float)r.Top - 5.0f,
                            270.0f, 180.0f);
                        }
                        else if (gfont.SizeInPoints <= 25.0f)
                        {
                            this.objGraphics.DrawArc(p,
                                 r.Left, r.Top,
                                 r.Right - (float)r.Left + 12.0f, r.Bottom - (float)r.Top - 10.0f,
                                 270.0f, 180.0f);
                        }
                        else if (gfont.SizeInPoints <= 35.0f)
                        {
                            this.objGraphics.DrawArc(p,
                                 r.Left, r.Top,
                                 r.Right - (float)r.Left + 20.0f, r.Bottom - (float)r.Top - 20.0f,
                                 270.0f, 180.0f);
                        }
                        else if (gfont.SizeInPoints > 35.0f)
                        {
                            this.objGraphics.DrawArc(p,
                                 r.Left, r.Top,
                                 r.Right - (float)r.Left + 25.0f, r.Bottom - (float)r.Top - 25.0f,
                                 270.0f, 180.0f);
                        }
                        // The pen is disposed once the arc is drawn.
                        p.Dispose();
                    }
                    break;
            }
        }
        /*************************************************************************
        * FUNCTION:
        *  SubscriptInit
        *
        * DESCRIPTION:
        *  Set the initial size values for the template
        *************************************************************************/
        private void SubscriptInit(EquationRecord objEquation, int whichTemplate)
        {
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            int index = this.IEQFindSlot(objEquation, lpTemplate.codePosition);
            lpSlot = objEquation.slot[index];

            int defaultSize = lpSlot.defaultSize;
            int index0;
            int innerSize;
            int rightCharacterSize;
            // The three size codes step down by one when the surrounding slot's default is not -1,
            // as in FractionInit.
            if (defaultSize == -1)
            {
                index0 = -4;
                innerSize = -1;
                rightCharacterSize = -2;
            }
            else
            {
                index0 = -5;
                innerSize = -2;
                rightCharacterSize = -3;
            }
            int startPile = 0;
            // For types 6 and up the first pile is the base. It takes index0 (types 9 and up) or
            // innerSize (types 6 to 8), its first slot copies that size, and it is not flagged as
            // a limit.
            if (templateType >= 6)
            {
                lpPile = objEquation.pile[lpTemplate.beginPileIndex];
                if (templateType >= 9)
                {
                    lpPile.defaultSize = index0;
                }
                else
                {
                    lpPile.defaultSize = innerSize;
                }
                index = lpPile.beginSlotIndex;
                lpSlot = objEquation.slot[index];
                lpSlot.defaultSize = lpPile.defaultSize;
                startPile = 1;
            }
            // Every remaining pile is flagged EQ_PILE_IS_LIMIT and reduced, so for types below 6
            // all piles are treated this way.
            for (int i = lpTemplate.beginPileIndex + startPile; i <= lpTemplate.endPileIndex; i++)
            {
                lpPile = objEquation.pile[i];
                lpPile.flags |= EQ_PILE_IS_LIMIT;
                lpPile.defaultSize = rightCharacterSize;
                index = lpPile.beginSlotIndex;
                lpSlot = objEquation.slot[index];
                lpSlot.defaultSize = rightCharacterSize;
            }
        }
        /*************************************************************************
        * FUNCTION:
        *  SubscriptGetBehavior
        *
        * DESCRIPTION:
        *  Get the default behavior for this template type
        *************************************************************************/
        private int SubscriptGetBehavior(EquationRecord objEquation, int whichTemplate,
        bool isLeft)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            int lRval;

            switch (templateType)
            {
                // isLeft changes the result only for types 0 to 5; types 6 to 8 report 5, types 9
                // to 14 report 7, and any other type reports 3.
                case 0:
                case 1:
                case 2:
                    if (isLeft)
                    {
                        lRval = 3;
                    }
                    else
                    {
                        lRval = 1;
                    }
                    break;

                case 3:
                case 4:
                case 5:
                    if (isLeft)
                    {
                        lRval = 9;
                    }
                    else
                    {
                        lRval = 3;
                    }
                    break;

                case 6:
                case 7:
                case 8:
                    lRval = 5;
                    break;

                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                    lRval = 7;
                    break;

                default:
                    lRval = 3;
                    break;
            }
            return lRval;
        }
        /*************************************************************************
        * FUNCTION:
        *  SubscriptCanMoveLeft
        *
        * DESCRIPTION:
        *  Return TRUE if there's a place for the insertion point to move to the
        *      left of the template, FALSE otherwise
        *************************************************************************/
        private bool SubscriptCanMoveLeft(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            bool lRval;

            // Only types 1 and 2 leave somewhere for the insertion point to go on the left.
            switch (templateType)
            {
                case 1:
                case 2:
                    lRval = true;
                    break;

                default:
                    lRval = false;
                    break;
            }
            return lRval;
        }

        /*************************************************************************
        * FUNCTION:
        *  SubscriptGetNumPiles
        *
        * DESCRIPTION:
        *  Get the number of components in this subscript thing
        *************************************************************************/
        private int SubscriptGetNumPiles(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            int templateType = HIWORD(lpTemplate.templateType);
            int lRval;

            // Types 0, 1, 3 and 4 report one pile; types 2, 5, 6, 7, 9, 10, 12 and 13 report two;
            // every other type, including 8, 11 and 14, reports three.
            switch (templateType)
            {
                case 0:
                case 1:
                case 3:
                case 4:
                    lRval = 1;
                    break;

                case 2:
                case 5:
                case 6:
                case 7:
                case 9:
                case 10:
                case 12:
                case 13:
                    lRval = 2;
                    break;

                default:
                    lRval = 3;
                    break;
            }
            return lRval;
        }

        /*************************************************************************
        * FUNCTION:
        *  SubscriptLeftArrow
        *
        * DESCRIPTION:
        *  Return position of the beginning of the template we're moving over
        *************************************************************************/
        private int SubscriptLeftArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;
            // For every type the move enters the first pile, and the result is the end of that
            // pile's first slot as found by IEQFindEndOfSlot.
            int position = lpTemplate.beginPileIndex;
            lpPile = objEquation.pile[position];
            int index = lpPile.beginSlotIndex;
            lpSlot = objEquation.slot[index];
            int afterPosition = this.IEQFindEndOfSlot(objEquation, lpSlot.beginPosition);

            return afterPosition;
        }


        /*************************************************************************
        * FUNCTION:
        *  SubscriptRightArrow
        *
        * DESCRIPTION:
        *  Return position of the end of the template we're moving over
        *************************************************************************/
        private int SubscriptRightArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord lpTemplate = objEquation.templateList[whichTemplate];
            EquationPileRecord lpPile;
            EquationSlotRecord lpSlot;
            // For every type the result is the start of the first pile's first slot, the same slot
            // that SubscriptLeftArrow measures to its end.
            int position = lpTemplate.beginPileIndex;
            lpPile = objEquation.pile[position];
            int index = lpPile.beginSlotIndex;
            lpSlot = objEquation.slot[index];
            return lpSlot.beginPosition;
        }
    }
}
