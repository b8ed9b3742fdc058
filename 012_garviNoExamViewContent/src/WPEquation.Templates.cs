/*
 * Lays out, measures and draws equation templates and the text around them in an EquationRecord,
 * whose equationText mixes one-byte codes (1 template, 10 variable, 11 shape, 2 alignment) with
 * plain text. The Locate routines walk a slot one style run at a time, adding up the widths of
 * embedded objects and measured characters up to a caret position; the LocateX routines go the
 * other way, turning an x offset into a character position. A template record is tied to its code
 * byte only by codePosition, so IEQFindTemplate is the lookup behind every recalc, draw and remove
 * step. TemplateProc forwards numbered messages (setup, query insert, init, resize, draw, cleanup)
 * to a handler for each template type. The arrow handler computes sizes in ArrowRecalc and packs a
 * font size and an offset into templateData, which ArrowDraw unpacks, so a resize has to come
 * before a draw. IEQSplitSlot and IEQRemoveTemplate keep the slot, pile and template index
 * references in step after a structural change.
 */
using System;
using System.Drawing;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        /// <summary>
        /// Returns the horizontal offset of locatePosition from the start of the slot. A position
        /// at or before beginPosition gives 0, and one at or past the slot end gives the cached
        /// eqSlot.width without measuring anything. Otherwise the loop measures each style run from
        /// beginPosition with IEQLocatePositionInStyleRun until it reaches the run that holds
        /// locatePosition, and sums the widths.
        /// </summary>
        private int IEQLocatePositionInSlot(EquationRecord objEqRecord, int slotIndex, int locatePosition)
        {
            EquationSlotRecord eqSlot;
            int endPosition;
            int i;
            int styleIndex;
            int nextPosition = 0;
            int width = 0;

            eqSlot = objEqRecord.slot[slotIndex];

            /* If we're before the begin position, return now */
            if (locatePosition <= eqSlot.beginPosition)
            {
                return 0;
            }

            // The slot record stores no end position, so the slot's extent in the text is found by
            // scanning from beginPosition.
            endPosition = IEQFindEndOfSlot(objEqRecord, eqSlot.beginPosition);

            /* If it's at the end of the slot, return now */
            if (locatePosition >= endPosition)
            {
                return eqSlot.width;
            }

            width = 0;
            // IEQGetStyleIndex writes nextPosition through ref, so each pass moves i to the start
            // of the next style run. The loop stops once a run starts at or beyond locatePosition.
            for (i = eqSlot.beginPosition; i < locatePosition; i = nextPosition)
            {
                styleIndex = IEQGetStyleIndex(objEqRecord, i, ref nextPosition, false);
                // The clamp stops a style run that goes on past the slot end from being measured
                // into the next slot.
                if (nextPosition > endPosition)
                {
                    nextPosition = endPosition;
                }

                // The style run routine stops at locatePosition itself, so only the last run
                // measured gives a partial width; earlier runs are counted whole.
                width += IEQLocatePositionInStyleRun(objEqRecord, slotIndex, i, nextPosition,
                    styleIndex, locatePosition);

            }

            return width;

        }

        /// <summary>
        /// Walks one style run byte by byte and adds up the width of everything before
        /// locatePosition. A template, variable or shape code adds the width already stored on its
        /// record, plus spaceBefore for templates and shapes. A code whose record isn't found adds
        /// nothing but still moves on one byte. Plain text is grouped into runs measured by
        /// IEQLocatePositionInText. Zero-length runs go to IEQGetEmbellishmentDimensions, which
        /// returns how many bytes it used.
        /// </summary>
        private int IEQLocatePositionInStyleRun(EquationRecord objEqRecord, int slotIndex, int beginPosition,
            int endPosition, int currentStyleIndex, int locatePosition)
        {
            EquationSlotRecord eqSlot;
            EquationTemplateRecord eqTemplate;
            EquationVariableRecord eqVariable;
            EquationShapeRecord eqShape;
            RECT charDimensions = new RECT();
            RECT extraWidth = new RECT();
            byte[] text;
            int k;
            int templateIndex;
            int variableIndex;
            int shapeIndex;
            int runLength;
            int rightSideBearing = 0;
            int width;
            int size;

            eqSlot = objEqRecord.slot[slotIndex];
            text = objEqRecord.equationText;
            k = beginPosition;
            width = 0;

            // Both bounds are tested, so the walk ends at the run end or at the caret, whichever
            // comes first.
            while (k < endPosition && k < locatePosition)
            {
                byte bText = text[k];
                switch (bText)
                {
                    case 1: /* template */
                        templateIndex = IEQFindTemplate(objEqRecord, k);
                        if (templateIndex >= 0)
                        {
                            eqTemplate = objEqRecord.templateList[templateIndex];
                            width += eqTemplate.spaceBefore + eqTemplate.width;
                        }
                        k++;
                        break;
                    case 10: /* variable */
                        variableIndex = IEQFindVariable(objEqRecord, k);
                        if (variableIndex >= 0)
                        {
                            eqVariable = objEqRecord.variable[variableIndex];
                            width += eqVariable.width;
                        }
                        k++;
                        break;
                    case 11: /* shape */
                        shapeIndex = IEQFindShape(objEqRecord, k);
                        if (shapeIndex >= 0)
                        {
                            eqShape = objEqRecord.shape[shapeIndex];
                            width += eqShape.spaceBefore + eqShape.width;
                        }
                        k++;
                        break;
                    case 2: /* alignment character */
                        // k moves on before the test, so half the alignment size is added only
                        // when the caret sits right after the alignment code. An alignment code
                        // passed on the way to a later caret adds no width.
                        k++;
                        if (k == locatePosition)
                        {
                            size = IEQGetAlignmentSize(objEqRecord, eqSlot.defaultSize);
                            // Example: an alignment size of 24 adds 12 here.
                            width += size >> 1; /* divide by two */
                        }
                        break;
                    default:
                        // A text run goes on until the next embedded code (1, 10, 11 or 2), or it
                        // stops one byte short of a byte 3. The byte before a 3 is then left out
                        // of the run and handled together with the 3 by the embellishment path.
                        runLength = 0;
                        int textLength = endPosition - k;
                        // When the walk lands on a byte 3, k steps back one so the embellishment
                        // call starts on the byte before it, and runLength stays 0.
                        if (text[k] == 3)
                        {
                            k--;
                        }
                        else
                        {
                            for (; runLength < textLength; runLength++)
                            {
                                // The look-ahead is skipped on the last byte of the run so it
                                // never reads at or past endPosition.
                                if (runLength < textLength - 1)
                                {
                                    bText = text[k + runLength + 1];
                                    if (bText == 3)
                                    {
                                        break;
                                    }
                                }

                                bText = text[k + runLength];
                                if (bText == 1 || bText == 10 || bText == 11 || bText == 2)
                                {
                                    break;
                                }
                            }
                        }
                        // Example: for bytes a, b, 3 with k on a, pass 0 sees b next and keeps
                        // going, pass 1 sees the 3 next and breaks. runLength is 1, so a is
                        // measured as text. On the next loop k is on b, the look-ahead at once
                        // finds the 3, runLength is 0, and b goes to the embellishment path.
                        if (runLength == 0)
                        {
                            // The returned count moves k past the character and its trailing code.
                            // extraWidth and charDimensions are filled through ref, and only their
                            // horizontal parts are added to the width.
                            k += IEQGetEmbellishmentDimensions(objEqRecord, slotIndex,
                                k, currentStyleIndex, ref extraWidth, ref charDimensions, ref rightSideBearing);


                            width += Convert.ToInt32(extraWidth.right + charDimensions.left + charDimensions.right);
                        }
                        else
                        {
                            // locatePosition is passed on so that a run containing the caret is
                            // measured only up to it.
                            width += IEQLocatePositionInText(objEqRecord, slotIndex, k, runLength,
                                currentStyleIndex, locatePosition);

                            k += runLength;
                        }
                        break;
                }
            }
            return width;
        }

        /// <summary>
        /// Measures the text from position up to the smaller of position+length and locatePosition,
        /// in the run's style. A style size of 0 falls back to the slot's defaultSize. For
        /// EQ_STYLE_MATH the width stays 0. Otherwise the font is chosen, a leading space width
        /// from IEQGetSpaceWidth is added to the first character only, and the font's overhang is
        /// taken off between characters.
        /// </summary>
        private int IEQLocatePositionInText(EquationRecord objEqRecord, int slotIndex, int position,
            int length, int styleIndex, int locatePosition)
        {
            EquationSlotRecord eqSlot;
            EquationStyleRecord eqStyle;
            EquationFontInfo info = new EquationFontInfo();
            byte ch;
            int width;
            int spaceWidth;
            int fontNo;
            int fontSize;
            int i, n;
            int xDistance = 0;
            int yDistance = 0;

            width = 0;

            eqStyle = objEqRecord.style[styleIndex];
            fontNo = eqStyle.masterDataIndex;
            eqSlot = objEqRecord.slot[slotIndex];

            /* If no size was set, use the default */
            fontSize = eqStyle.size;
            if (fontSize == 0)
            {
                fontSize = eqSlot.defaultSize;
            }

            width = 0;

            /* This is a special case for math fonts */
            if (fontNo == EQ_STYLE_MATH)
            {
            }
            else
            {
                // IEQSetFont fills info, whose overhang is read in the loop below, so it has to
                // run before any character is measured.
                IEQSetFont(objEqRecord, fontNo, fontSize, info, true);

                eqSlot = objEqRecord.slot[slotIndex];

                /* Loop through the string one character at a time */
                ch = objEqRecord.equationText[position];

                // Example: position 10, length 5 and locatePosition 12 make n 12, so only the
                // bytes at 10 and 11 are measured.
                n = position + length;
                if (locatePosition < position + length)
                    n = locatePosition;

                spaceWidth = IEQGetSpaceWidth(objEqRecord, slotIndex, position, 1);

                // At the slot's first character, a negative x distance from
                // MeasureDisplayStringWidth is turned positive and added to the leading space.
                if (position == eqSlot.beginPosition)
                {
                    char cha = (char)ch;
                    String tesString = cha.ToString();
                    MeasureDisplayStringWidth(tesString, ref xDistance, ref yDistance);
                    if (xDistance < 0)
                        spaceWidth += -xDistance;
                }

                for (i = position; i < n; i++)
                {
                    ch = objEqRecord.equationText[i];
                    /* Implement character overhang */
                    if ((info.overhang > 0) && (i > position))
                    {
                        width -= info.overhang;
                    }

                    spaceWidth += IEQCharWidth(objEqRecord, ch, null, null, 2);

                    width += spaceWidth;
                    // Clearing spaceWidth after the first pass means the leading space is counted
                    // only once.
                    spaceWidth = 0;

                    // When the last character measured is the one just before the caret, its
                    // overhang is taken off too. This happens only when n equals locatePosition.
                    if (i == locatePosition - 1)
                    {
                        /* correct for last character overhang */
                        width -= info.overhang;
                    }
                }
            }

            return width;
        }

        /// <summary>
        /// Returns the larger of two longs, and b when they are equal. Used below to combine slot
        /// and template extents.
        /// </summary>
        long max(long a, long b)
        {
            if (a > b)
                return a;
            else
                return b;
        }

        /// <summary>
        /// Inserts a template code byte at the selection start and builds its piles. The steps run
        /// in order: stop at 1000 templates, create the record at index numTemplates, ask the setup
        /// message how many piles it needs, and stop if piles or text would go over their limits.
        /// Then ask query-insert whether to go ahead; on yes, insert the code byte, count the
        /// template, record codePosition, add the piles, put the cursor and an empty selection at
        /// the first slot's start, and send init. Returns the query-insert answer, or false at any
        /// limit.
        /// </summary>
        bool IEQInsertTemplate(EquationRecord objEquation, int templateType, int templateSubType, byte[] templateData,
           bool recalc, bool redraw)
        {
            EquationTemplateRecord template = new EquationTemplateRecord();
            EquationPileRecord pile = new EquationPileRecord();
            EquationSlotRecord slot = new EquationSlotRecord();
            int pileCount;
            int defaultSize;
            int slotIndex;
            int beginSelect;
            int endSelect;
            int newTemplateIndex;
            bool rVal = false;

            // TemplateProc dispatches on the _templateType it is given, and this field is what the
            // calls below pass, so it is set before the first message.
            _templateType = (TemplateType)templateType;

            objEquation.templateList[templateIndex] = template;

            templateIndex++;

            if (objEquation.numTemplates == 1000)
            {
                return false;
            }

            // The new record takes index numTemplates, but the count only grows after a successful
            // insert. A rejected template's record is simply overwritten next time.
            newTemplateIndex = objEquation.numTemplates;
            template = new EquationTemplateRecord();
            objEquation.templateList[newTemplateIndex] = template;

            /* Save off the existing values for selection positions and merging */
            beginSelect = objEquation.beginSelect;
            // The selection is read before any text changes, because the code byte goes in at
            // beginSelect and the selection is reset later.
            endSelect = objEquation.endSelect;
            slotIndex = IEQFindSlot(objEquation, beginSelect);
            slot = objEquation.slot[slotIndex];
            // The size of the slot at the insertion point is passed to IEQAddPiles, so the new
            // piles start from the size of the text around them.
            defaultSize = slot.defaultSize;

            /* Create the template record */
            template.defaultSize = 32767;
            template.codePosition = -1;             /* Code will be added after template */
            // The subtype ends up in the high word, which the arrow routines read back with
            // HIWORD.
            template.templateType = MAKELONG(templateType, templateSubType); /* Template Type/SubType */

            /* Allow the template to setup the sub-styles and equations */
            pileCount = (int)TemplateProc(objEquation, newTemplateIndex, 8 /* EQ_TMSG_SETUP */,
                templateData, 0, _templateType);
            // The setup message's result is used as the number of piles the template needs.
            if ((objEquation.numPiles + pileCount > 1000) ||
                (objEquation.numPiles + pileCount > 1000))
            {
                return false;
            }

            /* Test to see if it is going to fit in the text array too */
            if ((objEquation.textLength + pileCount + 1) > EQ_MAX_CHARACTERS)
            {
                return false;
            }

            /* Call the template to see if we should insert it */
            rVal = Convert.ToBoolean(TemplateProc(objEquation, newTemplateIndex, 1 /* EQ_TMSG_QUERY_INSERT */,
                templateData, 0, _templateType));

            /* If should insert is no, return */
            if (rVal)
            {
                // Only code[0] is used: a length of 1 inserts the single byte 1, which the
                // style-run walkers treat as a template.
                byte[] code = new byte[2];
                code[0] = 1;

                IEQInsertText(objEquation, beginSelect, code, 1, true);

                objEquation.numTemplates++;

                /* Record where we put the template code */
                template.codePosition = beginSelect;

                // IEQAddPiles runs after codePosition is set, and the template's pile range is
                // then read from the record just below.
                IEQAddPiles(objEquation, newTemplateIndex, pileCount, defaultSize, 0);

                /* Get the first slot in the pile (currently, only templates with one slot allowed) */
                pile = objEquation.pile[template.beginPileIndex];
                slotIndex = pile.beginSlotIndex;
                slot = objEquation.slot[slotIndex];

                /* Select the new slot and set the cursor */
                objEquation.cursor = slot.beginPosition;
                objEquation.beginSelect = slot.beginPosition;
                objEquation.endSelect = slot.beginPosition;

                TemplateProc(objEquation, newTemplateIndex, 5 /* EQ_TMSG_INIT */,
                    templateData, 0, _templateType);
            }

            return rVal;
        }

        /// <summary>
        /// Searches the first numTemplates records in order for the one whose codePosition equals
        /// position, and returns its index or -1. Templates are matched only by text position, so
        /// codePosition has to follow the code byte when text before it moves.
        /// </summary>
        private int IEQFindTemplate(EquationRecord objEquation, int position)
        {
            EquationTemplateRecord template;
            int rVal = -1;

            for (int i = 0; i < objEquation.numTemplates; i++)
            {
                template = objEquation.templateList[i];

                if (template.codePosition == position)
                {
                    rVal = i;
                    break;
                }
            }

            return rVal;
        }

        /// <summary>
        /// Recalculates every pile of the template whose code is at position, then sends the resize
        /// message so the handler sets the template's width, height and baseline. If slotIndex is
        /// not negative, the template is then placed in that slot: the width grows by spaceBefore,
        /// template.x takes the running width, and the height becomes the larger ascent plus the
        /// larger descent of slot and template.
        /// </summary>
        private void IEQRecalcTemplate(EquationRecord objEquation, int slotIndex, int position)
        {
            EquationSlotRecord slot;
            EquationTemplateRecord template;

            int index = IEQFindTemplate(objEquation, position);
            if (index >= 0)
            {
                template = objEquation.templateList[index];

                /*Recalculate the equation represented by the template */
                for (int i = template.beginPileIndex; i <= template.endPileIndex; i++)
                {
                    IEQRecalculatePile(objEquation, i);
                }

                _templateType = (TemplateType)MAKELONG(Convert.ToInt32(template.templateType), Convert.ToInt32(template.templateSubType));
                // The shared _templateType is reset from this template's record first, so the
                // resize reaches this template's handler.
                TemplateProc(objEquation, index, 3 /*EQ_TMSG_RESIZE*/, EmptyByteArray(), 0,  _templateType);

                /* Get the bounding box of the template */

                if (slotIndex >= 0)
                {
                    template.spaceBefore = IEQGetSpaceWidth(objEquation, slotIndex, position, 0);

                    slot = objEquation.slot[slotIndex];
                    int oldWidth = slot.width;

                    slot.width += template.spaceBefore;

                    // x is the slot width after the space is added, so the template starts right
                    // after the content already laid out plus its own leading space.
                    template.x = slot.width;

                    // Example: a slot with baseline 10 and height 14 and a template with baseline
                    // 16 and height 20 give an ascent of 16 and a descent of 4, so height 20 and
                    // baseline 16.
                    int aboveBaseline = (int)max(slot.baseline, template.baseline);
                    int belowBaseline = (int)max(slot.height - slot.baseline,
                                                 template.height - template.baseline);

                    slot.width += template.width;
                    slot.height = aboveBaseline + belowBaseline;
                    slot.baseline = aboveBaseline;

                    // The width never ends below its value on entry, even if spaceBefore or the
                    // template width is negative.
                    if (slot.width < oldWidth)
                    {
                        slot.width = oldWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same byte walk as IEQLocatePositionInStyleRun, including the split of text runs
        /// around byte 3. Instead of measuring up to a caret, it calls the recalc routine for each
        /// embedded code and each text run so each item updates the slot's layout.
        /// </summary>
        private void IEQRecalcStyleRun(EquationRecord objEquation, int slotIndex, int beginPosition,
            int endPosition, int currentStyleIndex)
        {
            int k;
            int runLength;

            k = beginPosition;
            while (k < endPosition)
            {
                byte bText = objEquation.equationText[k];
                switch (bText)
                {
                    case 1: /* template */
                        /* Find the template index */
                        IEQRecalcTemplate(objEquation, slotIndex, k);
                        k++;
                        break;
                    case 10: /* variable */
                        IEQRecalcVariable(objEquation, slotIndex, k, currentStyleIndex);
                        k++;
                        break;
                    case 11: /* shape */
                        IEQRecalcShape(objEquation, slotIndex, k, currentStyleIndex);
                        k++;
                        break;
                    case 2: /* alignment character */
                        IEQRecalcAlignmentChar(objEquation, slotIndex);
                        k++;
                        break;
                    default:
                        runLength = 0;
                        int textLength = endPosition - k;
                        // As in the locate walk, a run starting on a byte 3 steps back one so the
                        // embellishment handles the byte before it.
                        if (objEquation.equationText[k] == 3)
                        {
                            k--;
                        }
                        else
                        {
                            for (; runLength < textLength; runLength++)
                            {
                                if (runLength < textLength - 1)
                                {
                                    bText = objEquation.equationText[k + runLength + 1];
                                    if (bText == 3)
                                    {
                                        break;
                                    }
                                }

                                bText = objEquation.equationText[k + runLength];

                                if (bText == 1 || bText == 10 || bText == 11 || bText == 2)
                                {
                                    break;
                                }
                            }
                        }

                        if (runLength == 0)
                        {
                            // The embellishment recalc returns how many bytes it used, and k moves
                            // on by that amount.
                            k += IEQRecalcEmbellishment(objEquation, slotIndex, k, currentStyleIndex);
                        }
                        else
                        {
                            IEQRecalcText(objEquation, slotIndex, k, runLength, currentStyleIndex, false);
                            k += runLength;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the template whose code is at position. The template's y is added, and x is moved
        /// right by spaceBefore. Each pile is drawn at its offset inside the template, then the
        /// draw message lets the handler draw the template's own glyphs. Returns spaceBefore plus
        /// width so the caller can move along, or 0 when no template is found.
        /// </summary>
        private int IEQDrawTemplate(EquationRecord objEquation, int slotIndex,
            int position, int x, int y, bool showAll)
        {
            EquationPileRecord eqPile;
            EquationTemplateRecord eqTemplate;
            int index;
            int returnValue = 0;

            index = IEQFindTemplate(objEquation, position);

            if (index >= 0)
            {
                eqTemplate = objEquation.templateList[index];

                if (eqTemplate != null)
                {
                    y += eqTemplate.y;

                    x += eqTemplate.spaceBefore;
                    returnValue = eqTemplate.spaceBefore + eqTemplate.width;

                    /* Draw the template */
                    for (int i = eqTemplate.beginPileIndex; i <= eqTemplate.endPileIndex; i++)
                    {
                        eqPile = objEquation.pile[i];

                        IEQDrawPile(objEquation, i, x + eqPile.x, y + eqPile.y, showAll);
                    }

                    _templateType = (TemplateType)MAKELONG(Convert.ToInt32(eqTemplate.templateType), Convert.ToInt32(eqTemplate.templateSubType));
                    // bTemplateDraw is true only during the draw message, so code reached from the
                    // handler can tell template drawing from other drawing.
                    bTemplateDraw = true;
                    // ArrowsTemplate unpacks this packed x and y with LOWORD and HIWORD.
                    TemplateProc(objEquation, index, 4/*EQ_TMSG_DRAW*/, EmptyByteArray(),
                            MAKELONG(x, y), _templateType);
                    bTemplateDraw = false;

                }
            }

            return returnValue;
        }

        /// <summary>
        /// Deletes the template whose code is at position. It removes the template's piles, sends
        /// cleanup, closes the gap in templateList, lowers parentTemplateIndex for piles of later
        /// templates, and decrements numTemplates. The code byte in equationText is not touched
        /// here.
        /// </summary>
        private void IEQRemoveTemplate(EquationRecord objEquation, int position)
        {
            EquationTemplateRecord template;
            EquationPileRecord pile;
            int pilesToDelete;
            int index = IEQFindTemplate(objEquation, position);

            if (index >= 0)
            {
                template = objEquation.templateList[index];

                /* Remove all piles belonging to this template */
                pilesToDelete = template.endPileIndex - template.beginPileIndex + 1;

                for (int i = 0; i < pilesToDelete; i++)
                {
                    /* No need to recalcuate boxes */
                    IEQRemovePile(objEquation, template.beginPileIndex);
                }

                // Cleanup is sent after the piles are gone but before the list shifts, so index
                // still names this template.
                _templateType = (TemplateType)MAKELONG(Convert.ToInt32(template.templateType), Convert.ToInt32(template.templateSubType));
                /*	- clean up after the template and adjust size/position */
                TemplateProc(objEquation, index, 2 /*EQ_TMSG_CLEANUP*/, EmptyByteArray(), 0, _templateType);

                /* Shift other templates down by one */
                if (index < (objEquation.numTemplates - 1))
                {
                    //mem move from here to the new location
                    Array.Copy(objEquation.templateList, index + 1, objEquation.templateList, index, objEquation.numTemplates - index - 1);
                }

                /* Reduce the indexes in the piles too! */
                for (int i = 0; i < objEquation.numPiles; i++)
                {
                    pile = objEquation.pile[i];
                    // Piles owned by later templates are renumbered to match the shifted list;
                    // piles of earlier templates keep their index.
                    if (pile.parentTemplateIndex > index)
                    {
                        pile.parentTemplateIndex--;
                    }
                }

                objEquation.numTemplates--;
            }
        }

        /// <summary>
        /// Adds the template's own x and y to dx and dy and passes the totals to IEQOffsetSlot for
        /// the slot holding the template's code byte.
        /// </summary>
        private void IEQOffsetTemplate(EquationRecord objEquation, int templateIndex, int dx, int dy)
        {
            EquationTemplateRecord template = objEquation.templateList[templateIndex];

            dx += template.x;
            dy += template.y;

            int slotIndex = IEQFindSlot(objEquation, template.codePosition);

            IEQOffsetSlot(objEquation, slotIndex, dx, dy);
        }

        /*	TemplateProc - Main dispatch routine for template messages */
        long TemplateProc(EquationRecord objEquation, int whichTemplate, int msg, byte[] lParam1, long lXNYValues, TemplateType _templateType) /* LPARAM */
        {
            // result starts at 1, so a type with no case here answers 1 to every message.
            // Query-insert reads that as yes and setup as one pile.
            long result = 1;

            TemplateType t = _templateType;
            // The switch reads the parameter, which hides the field of the same name, so callers
            // must pass the type they want.
            switch (t)
            {
                case TemplateType.FenceTemplate:
                    result = FenceTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.FractionTemplate:
                    result = FractionTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.SubscriptTemplate:
                    result = SubscriptTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.SummationTemplate:
                case TemplateType.SummationTemplate1:
                    result = SummationTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.IntegralTemplate:
                    result = IntegralTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.UnderbarTemplate:
                    result = UnderbarTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.ArrowsTemplate:
                    result = ArrowsTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
                case TemplateType.MatrixTemplate:
                    result = MatrixTemplate(objEquation, whichTemplate, msg, lParam1, lXNYValues);
                    break;
            }

            return result;
        }
        /// <summary>
        /// For arrow subtypes other than 6 and 7, the first pile and its first slot get a smaller
        /// default size: -2 when the slot holding the code has default size -1, and -3 otherwise.
        /// The pile also gets EQ_PILE_ALWAYS_DESCENT. Subtypes 6 and 7 keep their sizes.
        /// </summary>
        void ArrowInit(EquationRecord objEquation, int whichTemplate)
        {
            EquationPileRecord pile;
            EquationSlotRecord slot;
            EquationTemplateRecord template;
            int slotIndex;
            int codePos;
            int behavior;

            template = objEquation.templateList[whichTemplate];

            // HIWORD gives the subtype packed into templateType by IEQInsertTemplate.
            switch (HIWORD(template.templateType))
            {
                case 6 /*EQ_ARROW_OVER_ARROW_TOP*/:
                case 7 /*EQ_ARROW_OVER_ARROW_BOTTOM*/:
                    break;

                default:
                    pile = objEquation.pile[template.beginPileIndex];
                    codePos = template.codePosition;
                    slotIndex = IEQFindSlot(objEquation, codePos);
                    slot = objEquation.slot[slotIndex];
                    behavior = slot.defaultSize;
                    if (behavior == -1)
                        behavior = -2;
                    else
                        behavior = -3;

                    pile.defaultSize = behavior;
                    pile.flags |= EQ_PILE_ALWAYS_DESCENT;

                    slotIndex = pile.beginSlotIndex;
                    slot = objEquation.slot[slotIndex];
                    slot.defaultSize = behavior;
                    break;
            }

        }

        /// <summary>
        /// Answers message 12 with 3 for subtypes 6 and 7 and 5 for every other arrow subtype.
        /// </summary>
        int ArrowGetBehavior(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord template;
            int behavior;

            template = objEquation.templateList[whichTemplate];

            switch (HIWORD(template.templateType))
            {
                case 6 /*EQ_ARROW_OVER_ARROW_TOP*/:
                case 7 /*EQ_ARROW_OVER_ARROW_BOTTOM*/:
                    behavior = 3;
                    break;

                default:
                    behavior = 5;
                    break;
            }

            return behavior;
        }

        /// <summary>
        /// Answers message 6 with the text position at the end of the template's first slot.
        /// </summary>
        int ArrowLeftArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord template;
            EquationPileRecord pile;
            EquationSlotRecord slot;
            int position;

            template = objEquation.templateList[whichTemplate];
            pile = objEquation.pile[template.beginPileIndex];
            slot = objEquation.slot[pile.beginSlotIndex];
            position = IEQFindEndOfSlot(objEquation, slot.beginPosition);

            return position;
        }

        /// <summary>
        /// Answers message 7 with the text position where the template's first slot begins.
        /// </summary>
        int ArrowRightArrow(EquationRecord objEquation, int whichTemplate)
        {
            EquationTemplateRecord template;
            EquationPileRecord pile;
            EquationSlotRecord slot;
            int position;

            template = objEquation.templateList[whichTemplate];
            pile = objEquation.pile[template.beginPileIndex];
            slot = objEquation.slot[pile.beginSlotIndex];
            position = slot.beginPosition;

            return position;
        }


        /// <summary>
        /// Lays out the arrow template around its first pile (top). It measures the three
        /// characters of arrowString, which ArrowDraw draws as left head, shaft and right head. It
        /// sets top.x and top.y, the template's width, height and baseline, and packs the font size
        /// (low word) and a vertical offset (high word) into templateData for ArrowDraw. It always
        /// returns 1.
        /// </summary>
        int ArrowRecalc(EquationRecord objEquation, int whichTemplate)
        {
            EquationPileRecord top;
            EquationSlotRecord slot;
            EquationTemplateRecord template;
            EquationFontInfo info = new EquationFontInfo();
            RECT[] r = new RECT[3];
            int[] arrowWidth = new int[3];
            int slotIndex;
            int fontSize;
            int topSlot;
            int xHeight1, yDesc1;
            int xHeight2, yDesc2;
            int lineWeight;
            int largeSize, smallSize;
            int templateType;
            bool stackedArrows;
            int maxWidth;
            int strikeThru;
            int spacingPoints;
            int metricPoints;
            int i;


            // These are passed by ref to IEQGetMetrics, so they need a value first.
            xHeight1 = yDesc1 = xHeight2 = yDesc2 = strikeThru = 0;

            /* Get the desired size of the template */
            template = objEquation.templateList[whichTemplate];
            templateType = HIWORD(template.templateType);

            top = objEquation.pile[template.beginPileIndex];

            topSlot = template.codePosition;
            /* get the slot containing the arrow character */
            slotIndex = IEQFindSlot(objEquation, topSlot);
            slot = objEquation.slot[slotIndex];
            // The line weight comes from minimumGap of the slot that holds the arrow's code byte,
            // not from the pile inside the template.
            lineWeight = slot.minimumGap;
            spacingPoints = IEQGetSpacingPoints(objEquation, -1);
            slot.eSubscriptType = SubscriptType.UNDEFINED;
            metricPoints = IEQGetSpacingPoints(objEquation, 17);

            /* get the appropriate size */
            switch (templateType)
            {
                case 6 /*EQ_ARROW_OVER_ARROW_TOP*/:
                case 7 /*EQ_ARROW_OVER_ARROW_BOTTOM*/:
                    largeSize = -2;
                    smallSize = -3;
                    break;
                default:
                    largeSize = -1;
                    smallSize = -2;
                    break;
            }

            // Example: subtype 6 in a slot of default size -1 uses largeSize -2; in any other slot
            // it uses smallSize -3.
            if (slot.defaultSize != -1)
            {
                fontSize = smallSize;
            }
            else
            {
                fontSize = largeSize;
            }

            // The three characters are joined so that one IEQGetMetrics call fills r[0] to r[2]
            // with each character's bounds.
            string fontText = ((char)arrowString[0]).ToString() + ((char)arrowString[1]).ToString() + ((char)arrowString[2]).ToString();

            IEQSetFont(objEquation, -6, fontSize, info, true);
            IEQGetMetrics(objEquation, 3, fontText, ref xHeight1, ref yDesc1, ref strikeThru, r, info, glf);
            // The second call measures only the shaft character and passes null, so just its
            // height values come back.
            IEQGetMetrics(objEquation, 1, arrowString[1].ToString(), ref xHeight2, ref yDesc2, ref strikeThru, null, info, glf);

            /* get the width of the arrows */
            for (i = 0; i < 3; i++)
            {
                // Each width is right minus left of the bounds from GetCharacterDimensions, so it
                // leaves out the left spaceWidth.
                arrowWidth[i] = Convert.ToInt32(r[i].right - r[i].left);
            }

            // Subtypes 0, 1 and 2 use the stacked layout below; the other subtypes use the
            // formulas on the arrow's baseline.
            switch (templateType)
            {
                case 0:
                case 1:
                case 2:
                    stackedArrows = true;
                    break;
                default:
                    stackedArrows = false;
                    break;
            }

            // Example for subtype 6: right head 10 and shaft 8 give maxWidth 14. A pile 6 wide
            // gets top.x 4 and template width 16; a pile 20 wide gets top.x 1 and width 22.
            if (templateType == 6)
            {
                maxWidth = arrowWidth[2] + arrowWidth[1] / 2;

                if (maxWidth > top.width)
                {
                    top.x = (maxWidth - top.width) / 2;
                    template.width = maxWidth + 2;
                }
                else
                {
                    top.x = 1;
                    template.width = top.x + top.width + 1;
                }

                // The pile sits above the arrow by the spacing, the arrow's height from the
                // metrics and the spacing for metric 17.
                top.y = spacingPoints + (xHeight1 - yDesc1) + metricPoints;

                template.baseline = top.y + top.baseline;
                template.height = top.y + top.height + 1;

                // For subtypes 6 and 7, the high word carries the shaft height, which ArrowDraw
                // adds to y as its offset.
                template.templateData = MAKELONG(fontSize, xHeight2 - yDesc2);
            }
            else if (templateType == 7)
            {
                // Subtype 7 sizes itself to both heads, right head plus left head, rather than a
                // head and half a shaft.
                maxWidth = arrowWidth[2] + arrowWidth[0];

                if (maxWidth > top.width)
                {
                    top.x = (maxWidth - top.width) / 2;
                    template.width = maxWidth + 2;
                }
                else
                {
                    top.x = 1;
                    template.width = top.x + top.width + 1;
                }

                top.y = spacingPoints + (xHeight1 - yDesc1) + metricPoints;

                template.baseline = top.y + top.baseline;
                template.height = top.y + top.height + 1;

                template.templateData = MAKELONG(fontSize, xHeight2 - yDesc2);
            }
            else
            {

                // The pile starts after the left head's width, and the right head's width is added
                // on, whether or not that head is drawn.
                top.x = arrowWidth[0];

                template.width = top.x + top.width + arrowWidth[2];

                /* get the height, depending on if the arrows will be stacked */

                if (stackedArrows)
                {
                    top.y = spacingPoints; /* from the bottom of the slot*/

                    // In the stacked layout the baseline is below the pile by lineWeight plus the
                    // gap between shaft height and arrow descent, and the height is one more than
                    // the baseline.
                    template.baseline = top.y + top.height + lineWeight + (xHeight2 - yDesc1);

                    template.height = template.baseline + 1;
                }
                else
                {
                    template.baseline = xHeight1 - yDesc1;

                    // Otherwise the baseline is the arrow's own height, and the pile is placed
                    // from it by the difference in descents plus lineWeight.
                    top.y = template.baseline - (yDesc2 - yDesc1) + lineWeight;

                    template.height = top.y + top.height + 2;
                }

                // For these subtypes the high word is spacingPoints, which ArrowDraw uses as its
                // offset.
                template.templateData = MAKELONG(fontSize, spacingPoints);
            }

            return 1;
        }

        /// <summary>
        /// Draws the arrow heads and shaft for the template. fontSize and offset are unpacked from
        /// templateData, y is set from the metrics, and the heads are drawn at the edges. The gap
        /// between them is filled with repeated shaft characters fillWidth apart, and the last one
        /// is pulled back so it ends on bounds.right.
        /// </summary>
        void ArrowDraw(EquationRecord objEquation, int whichTemplate, int x, int y)
        {
            EquationTemplateRecord template;
            EquationFontInfo info = new EquationFontInfo();
            RECT bounds = new RECT();
            int templateType;
            int fontSize;
            int offset;
            int fillWidth;
            int yMax = 0;
            int yMin = 0;
            int yMin2 = 0;
            int yMax2 = 0;
            bool done;
            bool drawLeft;
            bool drawRight;
            int charLeft = 0;

            template = objEquation.templateList[whichTemplate];
            templateType = HIWORD(template.templateType);
            // The casts to short read each packed half as a signed value, which the negative font
            // sizes set by ArrowRecalc need.
            fontSize = (short)template.templateData;
            offset = (short)HIWORD(template.templateData);

            string fontText = ((char)arrowString[0]).ToString() + ((char)arrowString[1]).ToString() + ((char)arrowString[2]).ToString();

            IEQSetFont(objEquation, -6, fontSize, info, true);
            IEQGetMetrics(objEquation, 3, fontText, ref yMax, ref yMin, ref charLeft, null, info, glf);
            IEQGetMetrics(objEquation, 1, arrowString[1].ToString(), ref yMax2, ref yMin2, ref charLeft, null, info, glf);

            switch (templateType)
            {
                case 6 /*EQ_ARROW_OVER_ARROW_TOP*/:
                case 7 /*EQ_ARROW_OVER_ARROW_BOTTOM*/:
                    // Subtypes 6 and 7 place the arrow from its top plus the stored offset; the
                    // others place it from the template baseline plus the arrow's descent value.
                    y += yMax + offset;
                    break;
                default:
                    y += template.baseline + yMin;
                    break;
            }

            y += (int)gfont.Size;

            drawLeft = false;
            drawRight = false;
            // Subtypes 0, 3 and 6 draw only the right head, 1 and 4 only the left head, and all
            // the others both heads.
            switch (templateType)
            {
                case 0:
                case 3:
                case 6:
                    drawRight = true;
                    break;
                case 1:
                case 4:
                    drawLeft = true;
                    break;
                default:
                    drawRight = true;
                    drawLeft = true;
                    break;
            }

            bounds.left = x;
            bounds.right = x + template.width;

            // Example: a shaft 12 wide with offset 2 gives fillWidth 10, so shaft characters
            // overlap by 2.
            fillWidth = IEQGetCharWidth(objEquation, arrowString[1]) - offset;

            /* Draw the right arrow head */
            if (drawRight)
            {
                bounds.right -= IEQGetCharWidth(objEquation, arrowString[2]);
                IEQDrawChar(objEquation, (int)bounds.right, y, arrowString[2]);
                // After the right head is drawn, the fill bound moves back right by half a fill
                // width so the shaft runs under the head.
                bounds.right += fillWidth / 2;
            }
            else
            {
                // With no right head, the shaft stops two offsets short of the template's right
                // edge.
                bounds.right -= offset * 2;
            }

            /* Draw the left arrow head */
            if (drawLeft)
            {
                IEQDrawChar(objEquation, x, y, arrowString[0]);
                // The fill starts half a fill width inside the left head's width, so the shaft
                // overlaps the head.
                bounds.left += IEQGetCharWidth(objEquation, arrowString[0]) - fillWidth / 2;
            }
            else
            {
                bounds.left += offset;
            }

            /* Fill the shaft between the heads */
            x = (int)bounds.left;
            done = false;
            // Example: left 20, right 55 and fillWidth 10 draw at 20, 30 and 40. At 50 the next
            // one would pass 55, so it is drawn at max(20, 45) = 45 and the loop ends.
            while (!done)
            {
                if (x + fillWidth > bounds.right)
                {
                    x = (int)max(bounds.left, bounds.right - fillWidth);
                    done = true;
                }

                IEQDrawChar(objEquation, x, y, arrowString[1]);
                x += fillWidth;
            }
        }

        /// <summary>
        /// Message handler for arrow templates. Messages 1, 2 and 8 and any unlisted message return
        /// 1. Message 3 recalculates, 4 draws at the unpacked x and y, and 5 initialises. Messages
        /// 6 and 7 return slot text positions, and 12 returns the value from ArrowGetBehavior.
        /// Resize and draw leave result at 1.
        /// </summary>
        public long ArrowsTemplate(EquationRecord objEquation, int whichTemplate, int msg, byte[] lParam1, long lXnYValues)
        {
            long result = 1;

            switch (msg)
            {
                case 1 /*EQ_TMSG_QUERY_INSERT*/:
                    result = 1;
                    break;
                case 2 /*EQ_TMSG_CLEANUP*/:
                    result = 1;
                    break;
                case 3 /*EQ_TMSG_RESIZE*/:
                    ArrowRecalc(objEquation, whichTemplate);
                    break;
                case 4 /*EQ_TMSG_DRAW*/:
                    ArrowDraw(objEquation, whichTemplate, LOWORD(lXnYValues), HIWORD(lXnYValues));
                    break;
                case 5 /*EQ_TMSG_INIT*/:
                    ArrowInit(objEquation, whichTemplate);
                    break;
                case 6:
                    result = ArrowLeftArrow(objEquation, whichTemplate);
                    break;
                case 7:
                    result = ArrowRightArrow(objEquation, whichTemplate);
                    break;
                case 8 /*EQ_TMSG_SETUP*/:
                    result = 1;
                    break;
                case 12:
                    result = ArrowGetBehavior(objEquation, whichTemplate);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns a new four-byte array, passed as lParam1 with messages that carry no data.
        /// </summary>
        private byte[] EmptyByteArray()
        {
            byte[] emptyBytes = new byte[4];
            return emptyBytes;
        }

        /// <summary>
        /// Splits the slot containing position in two. Slots from index upward move up one, the
        /// copy at index+1 starts at position, the parent pile's endSlotIndex grows, and other
        /// piles whose slots start after index move up one. Example: with slots 0 to 4, splitting
        /// slot 2 copies 2 to 4 into 3 to 5, slot 3 starts at position, and numSlots becomes 6.
        /// </summary>
        void IEQSplitSlot(EquationRecord objEquation, int position)
        {
            EquationSlotRecord slot;
            EquationPileRecord parentPile;
            int index;
            int parentIndex;

            /* Get the index of the split position  */
            index = IEQFindSlot(objEquation, position);
            slot = objEquation.slot[index];
            parentIndex = slot.parentPileIndex;
            parentPile = objEquation.pile[parentIndex];


            /* Add a new slot */

            objEquation.slot[objEquation.numSlots] = new EquationSlotRecord();

            /* Start shifting slots upwards */
            for (int i = objEquation.numSlots; i >= index + 1; i--)
            {
                objEquation.slot[i].alignPosition = objEquation.slot[i - 1].alignPosition;
                objEquation.slot[i].baseline = objEquation.slot[i - 1].baseline;
                objEquation.slot[i].beginPosition = objEquation.slot[i - 1].beginPosition;
                objEquation.slot[i].defaultSize = objEquation.slot[i - 1].defaultSize;
                objEquation.slot[i].emWidth = objEquation.slot[i - 1].emWidth;
                objEquation.slot[i].flags = objEquation.slot[i - 1].flags;
                objEquation.slot[i].height = objEquation.slot[i - 1].height;
                objEquation.slot[i].minimumGap = objEquation.slot[i - 1].minimumGap;
                objEquation.slot[i].normalDescent = objEquation.slot[i - 1].normalDescent;
                objEquation.slot[i].normalHeight = objEquation.slot[i - 1].normalHeight;
                objEquation.slot[i].parentPileIndex = objEquation.slot[i - 1].parentPileIndex;
                objEquation.slot[i].periodWidth = objEquation.slot[i - 1].periodWidth;
                objEquation.slot[i].spaceWidth = objEquation.slot[i - 1].spaceWidth;
                objEquation.slot[i].width = objEquation.slot[i - 1].width;
                objEquation.slot[i].x = objEquation.slot[i - 1].x;
                objEquation.slot[i].y = objEquation.slot[i - 1].y;
            }
            objEquation.numSlots++;

            // Only beginPosition differs in the new slot; its other measurements stay copies of
            // the original until the slot is recalculated.
            objEquation.slot[index + 1].beginPosition = position;

            /* Finish adjusting the parent pile */
            parentPile.endSlotIndex++;
            // The pile is written back into the array after the change.
            objEquation.pile[parentIndex] = parentPile;

            /* Adjust the slot references on all other piles */
            for (int i = 0; i < objEquation.numPiles; i++)
            {
                // The parent pile is left out of this loop because its endSlotIndex was already
                // raised above.
                if (i != parentIndex)
                {
                    EquationPileRecord pile = objEquation.pile[i];
                    // Only piles whose slots start after the split slot move up; earlier piles
                    // keep their indices.
                    if (pile.beginSlotIndex > index)
                    {
                        pile.beginSlotIndex++;
                        pile.endSlotIndex++;
                        objEquation.pile[i] = pile;
                    }
                }
            }
        }

        /// <summary>
        /// Measures length characters. Each one's bounds go into r when it is given. The largest
        /// top becomes yMax and the smallest value of top minus height becomes yMin. charLeft ends
        /// as the left bound of the last character. If nothing is measured, for example when length
        /// is 0, the font's ascent and negative descent are used.
        /// </summary>
        private void IEQGetMetrics(EquationRecord objEquation, int length, string text, ref int yMax,
            ref int yMin, ref int charLeft,  RECT[] r,  EquationFontInfo info,  LOGFONT lf)
        {
            RECT charBounds = new RECT();
            int ySlotDescent;
            byte ch = 0;

            charLeft = 0;
            yMax = -32767;
            yMin = 32767;

            // With length 1, Convert.ToByte parses text as a decimal number string, not as a
            // character.
            if (length == 1)
                ch = Convert.ToByte(text);

            for (int i = 0; i < length; i++)
            {
                if (length == 1)
                {
                    GetCharacterDimensions(objEquation, lf, Convert.ToChar(ch), ref charBounds, info);
                }
                else
                {
                    GetCharacterDimensions(objEquation, lf, Convert.ToChar(text[i]), ref charBounds, info);
                }

                charLeft = (int)charBounds.left;
                if (r != null)
                {
                    r[i] = charBounds;
                }
                if (charBounds.top > yMax)
                {
                    yMax = (int)charBounds.top;
                }
                // Example: top 20 and bottom 32 give a height of 12 and a value of 8.
                ySlotDescent = (int)(charBounds.top - (charBounds.bottom - charBounds.top));

                if (ySlotDescent < yMin)
                {
                    yMin = ySlotDescent;
                }
            }

            // The starting values -32767 and 32767 mark no measurement, so the font metrics fill
            // in.
            if (yMax == -32767)
            {
                yMax = info.ascent;
            }
            if (yMin == 32767)
            {
                yMin = -info.descent;
            }
        }

        /// <summary>
        /// Fills charBounds for one character. Characters below 32 get an empty rectangle. Other
        /// characters are measured with IEQGetTextExtent, whose low word is taken as width and high
        /// word as height.
        /// </summary>
        void GetCharacterDimensions(EquationRecord objEquation, LOGFONT lf, char ch, ref RECT charBounds, EquationFontInfo info)
        {
            long extents;
            long exB;

            if (ch < 32)
            {
                exB = 0;
                charBounds.bottom = charBounds.right = charBounds.top = charBounds.left = exB;
                return;
            }

            /* given the character and the font, get the character dimensions.
              This means taking the rectangle returned from Extent, and plugging
              the values in, but there are a few exceptions, first of all we
              cannot use Bottom correctly, because we don't have the descent
              value of GDI! so we must use the whole height, and hey, we're in
              business, just remember to leave extra room at the bottom :) */
            extents = IEQGetTextExtent(objEquation, ch);

            // Example: an extent of 30 by 40 with spaceWidth 2 and lineHeight 36 gives left 2,
            // right 28, top 6 and bottom 42.
            charBounds.left = info.spaceWidth;

            charBounds.right = LOWORD(extents) - charBounds.left;

            charBounds.top = HIWORD(extents) - info.lineHeight + info.spaceWidth;

            charBounds.bottom = charBounds.top + info.lineHeight;
        }

        long IEQGetTextExtent(EquationRecord objEquation, char ch)
        {
            int width = 0;
            int height = 0;

            if (ch == EQ_CODE_UPARROW)
            {
                MeasureDisplayStringWidth("\uF0AD", ref width, ref height);
            }
            else
            {
                MeasureDisplayStringWidth(ch.ToString(), ref width, ref height);
            }

            long value = MAKELONG(width, height);
            return value;
        }

        /// <summary>
        /// Turns an x offset into a character position within a text run. Widths are added up
        /// character by character. The first character whose right edge reaches x decides the
        /// result: x in its left half gives locatePosition i, otherwise i+1. Returns the width of
        /// the characters fully passed. If x is beyond them all, locatePosition is left unchanged.
        /// The math style is passed to IEQLocateXInMathText.
        /// </summary>
        int IEQLocateXInText(EquationRecord objEqRecord, int slotIndex, int position, int length,
            int styleIndex, int x, ref int locatePosition)
        {
            EquationSlotRecord eqSlot;
            EquationStyleRecord eqStyle;
            EquationFontInfo info = new EquationFontInfo();
            byte ch;
            int width;
            int kern;
            int spaceWidth;
            int fontNo;
            int fontSize;
            int i;
            int xDistance = 0;
            int yDistance = 0;

            width = 0;

            eqStyle = objEqRecord.style[styleIndex];
            fontNo = eqStyle.masterDataIndex;
            eqSlot = objEqRecord.slot[slotIndex];

            /* If no size was set, use the default */
            fontSize = eqStyle.size;
            if (fontSize == 0)
            {
                fontSize = eqSlot.defaultSize;
            }

            width = 0;

            /* This is a special case for math fonts */
            if (fontNo == EQ_STYLE_MATH)
            {
                width = IEQLocateXInMathText(objEqRecord, slotIndex, eqStyle.overrideDataIndex,
                    position, length, fontSize, x, ref locatePosition);
            }
            else
            {
                IEQSetFont(objEqRecord, fontNo, fontSize, info, true);

                // The leading space is counted only for the first character, because spaceWidth is
                // cleared at the end of each pass.
                spaceWidth = IEQGetSpaceWidth(objEqRecord, slotIndex, position, 1);

                /* Loop through the string one character at a time */
                ch = objEqRecord.equationText[position];

                if (position == eqSlot.beginPosition)
                {
                    char cha = (char)ch;
                    String tesString = cha.ToString();
                    MeasureDisplayStringWidth(tesString, ref xDistance, ref yDistance);
                    if (xDistance < 0)
                        spaceWidth += -xDistance;
                }

                for (i = position; i < position + length; i++)
                {
                    /* Implement character overhang */
                    if ((info.overhang > 0) && (i > position))
                    {
                        width -= info.overhang;
                    }

                    kern = IEQCharWidth(objEqRecord, ch, null, null, 2);
                    // The hit test uses the character width without overhang, and the overhang is
                    // added back before width moves on.
                    kern -= info.overhang;

                    // ch is re-read from equationText, so the next measured code is the next
                    // stored byte.
                    if (i + 1 < position + length)
                        ch = objEqRecord.equationText[i + 1];

                    // Example: width 40, spaceWidth 0 and kern 10 make this true for x up to 50. x
                    // 44 gives 4, below 5, so position i; x 46 gives 6, so position i+1.
                    if (x <= (width + spaceWidth + kern))
                    {
                        if ((x - width - spaceWidth) < kern / 2)
                        {
                            locatePosition = i;
                        }
                        else
                        {
                            locatePosition = i + 1;
                        }

                        break;
                    }

                    kern += info.overhang;
                    width += spaceWidth + kern;

                    kern = 0;
                    spaceWidth = 0;
                }
            }
            return width;
        }

        /// <summary>
        /// Math-style version of IEQLocateXInText. It loops only while locatePosition is negative
        /// and characters remain, so the caller must pass a negative value in. Function runs found
        /// by IEQGetNextFunctionPosition are measured as a group with override -2. Other characters
        /// are measured one at a time with the override from IEQGetOverrideIndex. Returns the width
        /// passed before the hit.
        /// </summary>
        int IEQLocateXInMathText(EquationRecord objEqRecord, int slotIndex,
            int overrideIndex, int position, int length, int size, int x, ref int locatePosition)
        {
            EquationFontInfo info = new EquationFontInfo();
            EquationSlotRecord eqSlot;
            int override1;
            int last;
            int runLength = 0;
            int i;
            int ypos;
            bool isSame;
            int functionPosition;
            byte ch;
            int spaceWidth;
            int kern;
            int width;
            int abc = 0;
            int yDistance = 0;
            int seekPos;

            eqSlot = objEqRecord.slot[slotIndex];

            // 32767 is not a valid override, so the first character always sets a font.
            last = 32767;

            /* If are at a function, get the function override index and length */
            if (overrideIndex == EQ_STYLE_MATH)
            {
                // functionPosition marks where the next function run starts, or -1 when this style
                // has no functions.
                functionPosition = IEQGetNextFunctionPosition(objEqRecord.equationText, position, length,
                        ref runLength);
            }
            else
            {
                runLength = 0;
                functionPosition = -1;
            }

            width = 0;
            while (locatePosition < 0 && length > 0)
            {

                /* Loop through styles of the same override index */
                ch = objEqRecord.equationText[position];

                // At a function, i becomes the run length so the whole function is stepped through
                // below, and the next function is looked up after it.
                if (position == functionPosition)
                {
                    /* We are at a function */
                    override1 = -2;
                    i = runLength;

                    functionPosition = IEQGetNextFunctionPosition(objEqRecord.equationText,
                        position + i, length - i, ref runLength);
                }
                else
                {
                    /* We are at a text run of the same override index */
                    i = 1;
                    override1 = IEQGetOverrideIndex(overrideIndex, (char)ch);
                }

                // The font is reset only when the override changes. When it stays the same,
                // overhang is zeroed, so nothing is taken off between runs that share a font.
                if (override1 != last)
                {
                    IEQSetFont(objEqRecord, override1, size, info, true);
                    last = override1;
                    isSame = false;
                }
                else
                {
                    info.overhang = 0;
                    isSame = true;
                }

                if (i > 1)
                {
                    // The seek value passed to IEQGetSpaceWidth is 8 for a multi-character
                    // function run and 0 for a single character.
                    seekPos = 8;
                }
                else
                {
                    seekPos = 0;
                }

                spaceWidth = IEQGetSpaceWidth(objEqRecord, slotIndex, position, seekPos);

                if (position == eqSlot.beginPosition)
                {
                    char cha = (char)ch;
                    String tesString = cha.ToString();
                    MeasureDisplayStringWidth(tesString, ref abc, ref yDistance);
                    if (abc < 0)
                        spaceWidth += -abc;
                }

                /* Step through the characters */
                for (ypos = 0; ypos < i; ypos++)
                {
                    if (info.overhang > 0)
                    {
                        if ((ypos > 0) || isSame)
                        {
                            width -= info.overhang;
                        }
                    }

                    if (ypos < i - 1)
                    {
                        /* The next character is involved in functional styling */
                        seekPos = 4;
                    }
                    else
                    {
                        seekPos = 0;
                    }

                    kern = IEQCharWidth(objEqRecord, ch, null, null, seekPos);
                    kern -= info.overhang;

                    // As in IEQLocateXInText, ch advances by reading the next stored byte.
                    if (ypos + 1 < i)
                        ch = objEqRecord.equationText[position + 1];

                    // Same half-width rule as IEQLocateXInText, but with position, which moves on
                    // one character at a time here.
                    if (x <= (width + spaceWidth + kern))
                    {
                        if ((x - width - spaceWidth) < kern / 2)
                        {
                            locatePosition = position;
                        }
                        else
                        {
                            locatePosition = position + 1;
                        }

                        // break leaves only the inner loop; the outer loop then ends because
                        // locatePosition is no longer negative.
                        break;
                    }
                    kern += info.overhang;
                    width += spaceWidth + kern;
                    // position and length move on per character so the outer loop picks up after
                    // the group.
                    position++;
                    length--;

                    spaceWidth = 0;
                }
            }

            return width;
        }
    }
}
