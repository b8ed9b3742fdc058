using System;
using System.Text;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        #region Equation Functions

        /// <summary>
        /// Inserts additionalPiles new piles. Each new pile owns exactly one new slot, and each
        /// slot holds one zero byte of text. With parentTemplateIndex -1 they go at index 0 and
        /// text position 0, ahead of everything. Otherwise they go right after the last slot of the
        /// pile that contains the template's code byte, and the template ends up spanning exactly
        /// the new piles. The method returns false, with nothing changed, when a limit would be
        /// exceeded, and true otherwise.
        /// </summary>
        private bool IEQAddPiles(EquationRecord objEquation, int parentTemplateIndex, int additionalPiles, int defaultSize, long flags)
        {
            int beginSlot;
            int beginPile;
            int i;
            int movePosition, moveCount;
            int numPiles, numSlots;
            int textLength;

            EquationSlotRecord objSlot = new EquationSlotRecord();
            EquationPileRecord objPile = new EquationPileRecord();
            EquationVariableRecord objVariable = new EquationVariableRecord();
            EquationShapeRecord objShape = new EquationShapeRecord();
            EquationStyleRecord objStyle = new EquationStyleRecord();
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            
            int copyCount = 0;
            int copyPosition = 0;
            int firstNewPile;

            // Make sure there are no unchecked boundaries
            numPiles = objEquation.numPiles;
            numSlots = objEquation.numSlots;
            textLength = objEquation.textLength;

            // Each added pile costs one pile record, one slot record and one text byte, so all
            // three counts are checked against their caps before anything is touched.
            if (numPiles + additionalPiles > 1000 ||
                numSlots + additionalPiles > 1000 ||
                textLength + additionalPiles > EQ_MAX_CHARACTERS)
            {
                
                return false;
            }

            // Do things one way for positioning inside an existing template.
            if (parentTemplateIndex != -1)
            {
                // Find the pile and slot where the new piles should be inserted.
                objTemplate = objEquation.templateList[parentTemplateIndex];
                // Setting the template's span to -1 keeps the renumbering loops below (which test
                // >= beginPile) from shifting it. Its real span is assigned explicitly after the
                // insert.
                objTemplate.beginPileIndex = objTemplate.endPileIndex = -1;
                // This is the pile whose text contains the template's code byte.
                beginPile = IEQFindPile(objEquation, objTemplate.codePosition);
                objPile = objEquation.pile[beginPile];
                // When that pile itself belongs to a template, the insertion point moves to that
                // enclosing template's last pile. The new piles then follow all of its piles
                // instead of landing between them.
                if (objPile.parentTemplateIndex != -1)
                {
                    objTemplate = objEquation.templateList[objPile.parentTemplateIndex];
                    beginPile = objTemplate.endPileIndex;
                    objPile = objEquation.pile[beginPile];
                }
                // The new slots will follow the last slot of the chosen pile.
                beginSlot = objPile.endSlotIndex;
                objSlot = objEquation.slot[beginSlot];
                // This is the end-of-slot position of that last slot. Adding one below places the
                // new text just past it.
                copyPosition = IEQFindEndOfSlot(objEquation, objSlot.beginPosition);
                
                // Move to the next slot/pile (the place to insert the new stuff).
                beginPile++;
                beginSlot++;
                copyPosition++;
            }
            else
            {
                // The first pile is always there.
                beginPile = beginSlot = copyPosition = 0;
            }

            // Create the new character data.
            Array.Copy(objEquation.equationText, copyPosition, objEquation.equationText, copyPosition + additionalPiles, objEquation.textLength - copyPosition);

            // The tail of the text has just been shifted right by additionalPiles. This fills the
            // opened gap with zero bytes, one per new slot. IEQRecalculateSlot treats a slot
            // starting with byte 0 as an empty line.
            byte[] temp = new byte[additionalPiles];
            for (int len = 0; len < additionalPiles; len++)
            {
                temp[len] = 0;
            }
            
            Array.Copy(temp, 0, objEquation.equationText, copyPosition, additionalPiles);
            // textLength grows here, before the record arrays are adjusted. Only the text buffer
            // has changed at this point.
            objEquation.textLength += additionalPiles;

            // Create new slot data.
            numSlots = objEquation.numSlots;
            
            // Blank records are parked past the current slot count so that the block move below
            // has objects to land on. objEquation.numSlots itself is not raised until the new
            // slots are initialised.
            for (i = 0; i < additionalPiles; i++)
            {
                objSlot = new EquationSlotRecord();
                objEquation.slot[numSlots] = objSlot;
                numSlots++;
            }

            // Move some slot records
            copyCount = objEquation.numSlots - beginSlot;
            movePosition = beginSlot;
            moveCount = beginSlot + additionalPiles;

            // Slots from beginSlot through the old last slot are rebuilt field by field into a
            // side array, then placed additionalPiles positions further down. For example, with 5
            // slots, beginSlot 2 and one new pile, slots 2..4 (copyCount 3) end up at 3..5,
            // leaving index 2 free.
            EquationSlotRecord[] arSlots = new EquationSlotRecord[copyCount];
            int tempBegin = beginSlot;

            for (int cnt =0; cnt<copyCount;cnt++)
            {
                arSlots[cnt] = new EquationSlotRecord();
                arSlots[cnt].alignPosition = objEquation.slot[tempBegin].alignPosition;
                arSlots[cnt].baseline = objEquation.slot[tempBegin].baseline;
                arSlots[cnt].beginPosition = objEquation.slot[tempBegin].beginPosition;
                arSlots[cnt].defaultSize = objEquation.slot[tempBegin].defaultSize;
                arSlots[cnt].emWidth = objEquation.slot[tempBegin].emWidth;
                arSlots[cnt].flags = objEquation.slot[tempBegin].flags;
                arSlots[cnt].height = objEquation.slot[tempBegin].height;
                arSlots[cnt].minimumGap = objEquation.slot[tempBegin].minimumGap;
                arSlots[cnt].normalDescent = objEquation.slot[tempBegin].normalDescent;
                arSlots[cnt].normalHeight = objEquation.slot[tempBegin].normalHeight;
                arSlots[cnt].parentPileIndex = objEquation.slot[tempBegin].parentPileIndex;
                arSlots[cnt].periodWidth = objEquation.slot[tempBegin].periodWidth;
                arSlots[cnt].spaceWidth = objEquation.slot[tempBegin].spaceWidth;
                arSlots[cnt].width = objEquation.slot[tempBegin].width;
                arSlots[cnt].x = objEquation.slot[tempBegin].x;
                arSlots[cnt].y = objEquation.slot[tempBegin].y;

                tempBegin++;
            }

            //copy source to destination copyCount times     
            Array.Copy(
                          arSlots,
                          0,
                          objEquation.slot,
                          beginSlot + additionalPiles,
                          copyCount
                        );
                        
            // The freed indices become the new slots. A beginPosition and parentPileIndex of -1
            // mark them as new, so the renumbering loops (which test >= copyPosition and >=
            // beginPile, both non-negative) leave them alone until they are filled in at the end.
            for (i = 0; i < additionalPiles; i++)
            {              
                objSlot = new EquationSlotRecord();
               
                // This covers an insertion point at or past the old slot count, where no shifted
                // record occupies the index.
                if (objEquation.numSlots <= beginSlot + i)
                {
                    objEquation.slot[beginSlot + i] = objSlot;
                }
                
                objSlot = objEquation.slot[beginSlot + i];
                objSlot.beginPosition = -1; // This is who we are inserting.
                objSlot.parentPileIndex = -1;
                objSlot.defaultSize = defaultSize;
                objSlot.flags = flags;
                objEquation.slot[beginSlot + i] = objSlot;
            }
            // The slot count now includes the new slots, so the renumbering loop below visits them
            // and skips them through their -1 markers.
            objEquation.numSlots += additionalPiles;

            // Move some pile records
            numPiles = objEquation.numPiles;

            // Make sure capacity stays ahead of numPiles and create new pile data.
            for (i = 0; i < additionalPiles; i++)
            {
                // These are the same steps as for the slots. Blank pile records are parked past
                // the old count, the block from beginPile is rebuilt and moved down by
                // additionalPiles, and the freed indices become the new piles.
                objPile = new EquationPileRecord();
                objEquation.pile[numPiles] = objPile;
                numPiles++;
            }

            copyCount = objEquation.numPiles - beginPile;
            movePosition = beginPile;
            moveCount = beginPile + additionalPiles;

            // Pile records from beginPile through the old last pile are rebuilt field by field
            // into a side array, then placed additionalPiles positions further down.
            EquationPileRecord[] arPile = new EquationPileRecord[copyCount];
            tempBegin = beginPile;

            for (int cnt = 0; cnt < copyCount; cnt++)
            {
                arPile[cnt] = new EquationPileRecord();
                arPile[cnt].alignment = objEquation.pile[tempBegin].alignment;
                arPile[cnt].alignPosition = objEquation.pile[tempBegin].alignPosition;
                arPile[cnt].baseline = objEquation.pile[tempBegin].baseline;
                arPile[cnt].beginSlotIndex = objEquation.pile[tempBegin].beginSlotIndex;
                arPile[cnt].defaultSize = objEquation.pile[tempBegin].defaultSize;
                arPile[cnt].endSlotIndex = objEquation.pile[tempBegin].endSlotIndex;
                arPile[cnt].flags = objEquation.pile[tempBegin].flags;
                arPile[cnt].height = objEquation.pile[tempBegin].height;
                arPile[cnt].parentTemplateIndex = objEquation.pile[tempBegin].parentTemplateIndex;
                arPile[cnt].width = objEquation.pile[tempBegin].width;
                arPile[cnt].x = objEquation.pile[tempBegin].x;
                arPile[cnt].y = objEquation.pile[tempBegin].y;

                tempBegin++;
            }

            //copy source to destination copyCount times
            Array.Copy(arPile,
                        0,
                        objEquation.pile,
                        beginPile + additionalPiles,
                        copyCount
                      );
            
            // New piles get slot indices of -1 so that the slot-index shift below skips them.
            // Their parent is the requested template, or -1 at top level, and their alignment is
            // EQ_ALIGN_NONE.
            for (i = 0; i < additionalPiles; i++)
            {
                objPile = new EquationPileRecord();

                if (objEquation.numPiles <= beginPile + i)
                {
                    objEquation.pile[beginPile + i] = objPile;
                }
                
                objPile = objEquation.pile[beginPile + i];
                objPile.beginSlotIndex = objPile.endSlotIndex = -1;
                objPile.parentTemplateIndex = parentTemplateIndex;
                objPile.alignment = EQ_ALIGN_NONE;
                objPile.defaultSize = defaultSize;
                objPile.flags = flags;

                objEquation.pile[beginPile + i] = objPile;
            }
            // From here on, every record that points at a text position at or past copyPosition,
            // or at an index at or past beginSlot or beginPile, is moved forward by
            // additionalPiles.
            objEquation.numPiles += additionalPiles;

            // Adjust variable, shape, style, pile and template data.
            for (i = 0; i < objEquation.numVariables; i++)
            {
                // Variables and shapes that start exactly at copyPosition are moved too, so they
                // stay attached to the text that was pushed right.
                objVariable = objEquation.variable[i];
                if (objVariable.beginPosition >= copyPosition)
                {
                    objVariable.beginPosition += additionalPiles;
                }
            }

            for (i = 0; i < objEquation.numShapes; i++)
            {
                objShape = objEquation.shape[i];
                if (objShape.beginPosition >= copyPosition)
                {
                    objShape.beginPosition += additionalPiles;
                }
            }

            for (i = 0; i < objEquation.numStyles; i++)
            {
                objStyle = objEquation.style[i];
                // Styles use a strict comparison, so a style that starts exactly at copyPosition
                // stays put and its run now begins with the new zero bytes.
                if (objStyle.beginPosition > copyPosition)
                {
                    objStyle.beginPosition += additionalPiles;
                }
                objEquation.style[i] = objStyle;
            }

            for (i = 0; i < objEquation.numSlots; i++)
            {
                objSlot = objEquation.slot[i];
                // The new slots are skipped here because of their -1 beginPosition and
                // parentPileIndex. Every old slot that was shifted down gets both its text
                // position and its pile index moved.
                if (objSlot.beginPosition >= copyPosition)
                {
                    objSlot.beginPosition += additionalPiles;
                }
                if (objSlot.parentPileIndex >= beginPile)
                {
                    objSlot.parentPileIndex += additionalPiles;
                }
                objEquation.slot[i] = objSlot;
            }

            // Adjust piles that are now out of date because new slots/piles were inserted
            for (i = 0; i < objEquation.numPiles; i++)
            {
                // Slot ranges of existing piles are moved when they point at or past the insertion
                // index. The new piles, still at -1, are untouched.
                objPile = objEquation.pile[i];
                if (objPile.beginSlotIndex >= beginSlot)
                {
                    objPile.beginSlotIndex += additionalPiles;
                }
                if (objPile.endSlotIndex >= beginSlot)
                {
                    objPile.endSlotIndex += additionalPiles;
                }
                objEquation.pile[i] = objPile;
            }

            for (i = 0; i < objEquation.numTemplates; i++)
            {
                // The parent template is excluded by its -1 span. Any other template after the
                // insertion point gets its code position and pile range moved.
                objTemplate = objEquation.templateList[i];

                if (objTemplate.codePosition >= copyPosition)
                {
                    objTemplate.codePosition += additionalPiles;
                }
                
                if (objTemplate.beginPileIndex >= beginPile)
                {
                    objTemplate.beginPileIndex += additionalPiles;
                }
                if (objTemplate.endPileIndex >= beginPile)
                {
                    objTemplate.endPileIndex += additionalPiles;
                }
                objEquation.templateList[i] = objTemplate;
            }

            // Fill in the slots and piles.
            for (i = 0; i < additionalPiles; i++)
            {
                // This links the new records one-to-one: new slot i sits at text position
                // copyPosition + i and belongs to new pile i, which contains only that slot. For
                // example, with beginSlot 5, beginPile 3 and copyPosition 11, the second new slot
                // starts at 12 and belongs to pile 4.
                objSlot = objEquation.slot[beginSlot + i];
                objPile = objEquation.pile[beginPile + i];
                
                objSlot.beginPosition = copyPosition + i;
                objSlot.parentPileIndex = beginPile + i;
                objPile.beginSlotIndex = beginSlot + i;
                objPile.endSlotIndex = beginSlot + i;
                
                objEquation.slot[beginSlot + i] = objSlot;
                objEquation.pile[beginPile + i] = objPile;
            }

            // Make sure the parent template's span is calculated correctly.
            if (parentTemplateIndex != -1)
            {
                // The parent template's span is replaced outright by the new piles. Two piles
                // inserted at index 3 give a span of 3..4.
                objTemplate = objEquation.templateList[parentTemplateIndex];
                objTemplate.beginPileIndex = beginPile;
                objTemplate.endPileIndex = beginPile + additionalPiles - 1;
                objEquation.templateList[parentTemplateIndex] = objTemplate;
            }

            // Make sure there is a math style set up for the new text.
            IEQApplyStyle(objEquation, copyPosition, copyPosition + additionalPiles, EQ_STYLE_MATH, EQ_STYLE_MATH, defaultSize, 3);
          

            // Before returning, the new bytes have been given the math style at defaultSize.
            return true;
        }
        
        /// <summary>
        /// This is the full layout pass. It marks slots for recalculation, lays out the master pile
        /// 0, pins that pile at the origin, then resets the marks. A negative recalcSlot marks
        /// every slot. The result is true whatever IEQRecalculatePile returns.
        /// </summary>
        private bool IEQRecalculate(EquationRecord objEquation, int recalcSlot)
        {
            EquationPileRecord objPile;
            bool ret = false;

            // The range covers every slot, from 0 to numSlots.
            SetRecalcFlags(objEquation,
                recalcSlot,
                0, // begin with master pile
                objEquation.numSlots);

            // Pile 0 is the outermost pile, and its layout calls IEQRecalculateSlot on each of its
            // slots.
            ret = IEQRecalculatePile(objEquation, 0); // must always begin with master pile

            // The origin is reset only when the pile layout reports success.
            if (ret)
            {
                objPile = objEquation.pile[0];
                objPile.x = 0; // must always begin with pos at 0,0
                objPile.y = 0;

            }

            // Passing 0 clears bit 4 on every slot, except that slot 0 matches recalcSlot and is
            // marked again. The slot holding its pile's parent template is marked as well, if that
            // pile has one.
            SetRecalcFlags(objEquation,
                0, // no need to recalc specific slot.
                0, // begin with master pile
                objEquation.numSlots);


            // The caller always gets true.
            return true;
        }
        
        // ***************************************************************************
        private void SetRecalcFlags(EquationRecord objEquation,int recalcSlot,int firstSlot, int lastSlot)
        {
            // Rewrites bit 4 of the flags on slots firstSlot through lastSlot - 1. A negative
            // recalcSlot marks them all. Otherwise only the slot equal to recalcSlot is marked,
            // and so is the slot that holds its enclosing template's code.
            EquationSlotRecord objSlot;
            int i;

            EquationPileRecord objPile;
            EquationTemplateRecord objTemplate;
            int slotId;
            long slotFlags;

            for (i = firstSlot; i < lastSlot; i++)
            {

                objSlot = objEquation.slot[i];
                // Bit 4 is cleared first, so a slot keeps its mark only if this call sets it
                // again.
                slotFlags = objSlot.flags = objSlot.flags & ~4L;

                // A negative target means every slot in the range needs to be laid out again.
                if (recalcSlot < 0)
                {
                    // recalc everything
                    slotFlags |= 4L;
                }
                else if (i == recalcSlot)
                {
                    // This is the slot whose contents changed.
                    slotFlags |= 4L;

                    // A changed slot can change the size of the template it sits in, so the slot
                    // containing that template's code byte is marked too.
                    objPile = objEquation.pile[objSlot.parentPileIndex];

                    // A pile with no parent template is top level, and the walk outward stops
                    // there.
                    if (objPile.parentTemplateIndex != -1)
                    {
                        objTemplate = objEquation.templateList[objPile.parentTemplateIndex];

                        // The recursive call covers only the single slot slotId. It then repeats
                        // this step for that slot's own pile, climbing one nesting level per call.
                        // For example, slot 7 in pile 3, whose template code sits in slot 2 of a
                        // top-level pile, leads to exactly one recursive call, for slot 2.
                        slotId = IEQFindSlot(objEquation, objTemplate.codePosition);
                        SetRecalcFlags(objEquation, slotId, slotId, slotId + 1);
                    }
                }

                // The computed flags are written back to the slot.
                objSlot.flags = slotFlags;
            }
        }
        
        /********************************************************/
        private bool IEQRecalculatePile(EquationRecord objEquation, int pileIndex)
        {
            // Lays out one pile. Each slot is recalculated and measured. The slots are then placed
            // horizontally so their alignment points share one column, and stacked vertically with
            // line spacing. The pile's width, height, alignPosition and baseline are derived from
            // the result. The return value is always true.
            EquationPileRecord objPile = new EquationPileRecord();
            EquationSlotRecord objSlot = new EquationSlotRecord();
            EquationFontInfo pFontInfo = new EquationFontInfo();
            int g;
            int i;
            int lastSlot;
            int numSlots;
            int pileHeight;
            int section;
            int spacePC;
            int spacePts;
            int width;
            int maxWidthBegin;
            int maxWidthEnd;
            int leftAlign;
            int rightAlign;

            
            bool computeSlotHeight;

            bool retVal = true; // positive means nothing changed.

            objPile = objEquation.pile[pileIndex];
           
            // Our end result.
            spacePts = IEQGetSpacingPoints(objEquation, -1);

            // See how many slots are in this pile.
            numSlots = objPile.endSlotIndex - objPile.beginSlotIndex + 1;
            // lastSlot walks through the pile's contiguous slot range, from beginSlotIndex to
            // endSlotIndex.
            lastSlot = objPile.beginSlotIndex;
            spacePC = 0;

            // Figure out the amount of space needed between lines of equations in this pile.
            if (numSlots > 1)
            {
                // Line spacing matters only when there are several slots. spacePC is a spacing
                // percentage applied to the pile font's lineHeight, taken from section 7 for limit
                // piles and from section 0 otherwise.
                IEQGetFontInfo(objEquation, -1, objPile.defaultSize, pFontInfo);

                if (Convert.ToBoolean(objPile.flags & EQ_PILE_IS_LIMIT))
                {
                    section = 7;
                }
                else
                {
                    section = 0;
                }
                
                spacePC = IEQGetSpacingPercentage(objEquation, pFontInfo.lineHeight, section);
            } 

            // Height is built up by the vertical pass. The two maxima track the widest extent to
            // the left and to the right of the shared alignment column.
            objPile.height = 0;
            maxWidthBegin = 0;
            maxWidthEnd = 0;

            // Stacked or always-descent piles give each slot a full line height with its baseline
            // at the ascent. A lone slot is measured to em height only, so it sits tight around
            // its content.
            if (Convert.ToBoolean(objPile.flags & EQ_PILE_ALWAYS_DESCENT) || numSlots > 1)
            {
                computeSlotHeight = true;
            }
            else
            {
                computeSlotHeight = false;
            }

            lastSlot = objPile.beginSlotIndex;
            for (i = 0; i < numSlots; i++)
            {
                // This slot must have been marked and its growth
                // must have cause this slot to not be correct.
                IEQRecalculateSlot(objEquation, lastSlot, computeSlotHeight);
                
                objSlot = objEquation.slot[lastSlot];

                // objSlot.align is the position of the alignment char
                // or the position of the vertical pipe character.
                if (objSlot.alignPosition > 0)
                {
                    // alignPosition is the left edge of the slot's first alignment character,
                    // recorded while its text was measured. For example, a slot 40 wide with its
                    // alignment character at 15 contributes 15 to the left and 25 to the right. An
                    // alignment point at 0 is treated as if there were none.
                    leftAlign = objSlot.alignPosition;
                    rightAlign = objSlot.width - objSlot.alignPosition;
                }
                else
                {
                    // Without an alignment character, the pile's alignment decides where the
                    // slot's column lies.
                    switch (objPile.alignment)
                    {
                        case EQ_ALIGN_NONE:
                        default:
                            leftAlign = 0;
                            rightAlign = objSlot.width;
                            break;
                        case EQ_ALIGN_CENTERED:
                            // Centering splits the width, with any odd unit going to the right.
                            // For example, width 41 gives 20 on the left and 21 on the right.
                            leftAlign = objSlot.width / 2;
                            rightAlign = objSlot.width - leftAlign;
                            break;
                        case EQ_ALIGN_RIGHT:
                            // Right alignment puts the whole slot left of the column, so right
                            // edges line up.
                            leftAlign = objSlot.width;
                            rightAlign = 0;
                            break;

                        // AlignLeft/Right: find the largest width of any slots with the same parent
                        // index since everything in the pile will get moved to make the 
                        // alignment work (this is reworked below).      
                        case EQ_ALIGN_LEFT:
                        case EQ_ALIGN_FOLLOWING:
                            if (numSlots > 0)
                            {
                                // GetSlotAlignment supplies a column for left or following
                                // alignment. A negative result falls back below.
                                leftAlign = GetSlotAlignment(objEquation, lastSlot, objPile.alignment);
                            }
                            else
                            {
                                leftAlign = -1; // invalid
                            }
                            // As a fallback, following alignment places the column half a period
                            // width past the end of the slot, and left alignment places it at 0.
                            // For example, width 30 and periodWidth 6 give a column at 33.
                            if (leftAlign < 0)
                            {
                                if (objPile.alignment == EQ_ALIGN_FOLLOWING)
                                {
                                    leftAlign = objSlot.width + objSlot.periodWidth / 2;
                                }
                                else
                                {
                                    leftAlign = 0;
                                }
                            }
                            // The chosen column is stored on the slot. A positive value makes the
                            // horizontal pass below use the alignPosition branch for this slot.
                            objSlot.alignPosition = leftAlign;
                            rightAlign = objSlot.width - objSlot.alignPosition;
                            break;
                    }
                }

                // Only the largest extent on each side is kept, because every slot is shifted to
                // meet one common column.
                if (leftAlign > maxWidthBegin)
                {
                    maxWidthBegin = leftAlign;
                }
                if (rightAlign > maxWidthEnd)
                {
                    maxWidthEnd = rightAlign;
                }
                lastSlot++;
            }

            // The pile is as wide as the widest left part plus the widest right part. For example,
            // slots split as 15/25 and 20/10 give width 45 and a column at 20.
            objPile.width = maxWidthBegin + maxWidthEnd;
            objPile.alignPosition = maxWidthBegin;
            
            // Calculate the redjustment positions now that we have height/width.
            // Re-align all the objSlots horizonally so that alignPosition
            // values all line up vertically.
            lastSlot = objPile.beginSlotIndex;
            
            for (i = 0; i < numSlots; i++)
            {
                objSlot = objEquation.slot[lastSlot];
                lastSlot++;

                // Each slot starts at the column and moves left by its own left extent. With the
                // column at 20 and a slot alignPosition of 15, the slot's x is 5.
                objSlot.x = maxWidthBegin;

                if (objSlot.alignPosition > 0)
                {
                    objSlot.x -= objSlot.alignPosition;
                }
                else
                {
                    switch (objPile.alignment)
                    {
                        case EQ_ALIGN_NONE:
                        default:
                            // Nothing to do.
                            break;

                        case EQ_ALIGN_CENTERED:
                            // A centered slot has its midpoint on the column. A width of 30 with
                            // the column at 20 gives x 5.
                            objSlot.x -= objSlot.width / 2;
                            break;

                        // For EQ_ALIGN_LEFT or EQ_ALIGN_FOLLOWING the slot
                        // has the same x position as the pile now (based 
                        // on the value calculated above).
                        case EQ_ALIGN_RIGHT:
                            // The right edge sits on the column, which for right alignment equals
                            // the widest slot's width.
                            objSlot.x -= objSlot.width;
                            break;
                    }
                }
            }
            
            // Do the vertical layout of slots.
            // Find the y position of every slot based on the assumption that  
            // they each start at 0,0 (which is not true - and 
            // must be fixed before we are done) 
            
            lastSlot = objPile.beginSlotIndex;

            for (i = 0; i < numSlots; i++)
            {
                objSlot = objEquation.slot[lastSlot];
                lastSlot++;

                // The first slot sits at the top of the pile. The master pile reserves a top
                // margin of spacePts above it.
                if (i == 0) 
                { 
                    // The master pile always goes at 0,0 however - the other slot top
                    // borders are based on their height so that overlapping heights
                    // do not happen (i.e. create a limit with x and limits with y 
                    // overlapping above and below x)
                    if (pileIndex == 0)
                    {
                        objSlot.y = spacePts;
                    }
                    else
                    {
                        objSlot.y = 0;
                    }
                }
                else
                {
                    // A later slot starts spacePC below the current bottom, less its own normal
                    // line height. It is never placed closer than its minimumGap below that
                    // bottom. For example, with height 30, spacePC 20 and normalHeight 16 the slot
                    // goes to y 34. With spacePC 5 it would compute 19 and be raised to 30 +
                    // minimumGap.
                    objSlot.y = objPile.height + spacePC - objSlot.normalHeight;
                    if (objSlot.y < objPile.height + objSlot.minimumGap)
                    {
                        objSlot.y = objPile.height + objSlot.minimumGap;
                    }
                }
                // The pile's height is always the bottom of the slot placed last.
                objPile.height = objSlot.y + objSlot.height;
            }

            // Calculate the baseline. Put the baseline at the sum of the two half-way points
            // of limits.
            if (pileIndex == 0)
            {
                // The master pile is a special case.

                lastSlot = objPile.beginSlotIndex;
                // The master pile takes its baseline from its first slot, and its height also gets
                // a bottom margin of spacePts.
                objSlot = objEquation.slot[lastSlot];
                objPile.baseline = objSlot.y + objSlot.baseline;
                objPile.height += spacePts;
            }
            else if (numSlots % 2 != 0)
            {
                // With an odd slot count, the middle slot's baseline becomes the pile's baseline.
                // For example, three slots starting at index 10 use slot 11.
                lastSlot = objPile.beginSlotIndex + numSlots / 2;
                objSlot = objEquation.slot[lastSlot];
                objPile.baseline = objSlot.y + objSlot.baseline;
            }
            else
            {

                // With an even slot count, the baseline is half the height, rounded down. A height
                // of 51 gives 25.
                objPile.baseline = (objPile.height) >> 1;
            }



            // retVal is never changed after it is initialised.
            return retVal;
        }
        
        /********************************************************/
        private void IEQRecalculateSlot(EquationRecord objEquation, int slotIndex, bool fixedSlotHeight)
        {
            // Measures one slot. It refreshes the slot's font metrics, sets an initial height and
            // baseline, adds up the width of every style run in the slot's text, and finally
            // places each template whose code byte is in the slot so that its baseline meets the
            // slot's baseline.
            EquationSlotRecord objSlot = new EquationSlotRecord();
            EquationFontInfo pFontInfo = new EquationFontInfo();
            EquationTemplateRecord pTemplate;
            int gap;
            int nextPosition = 0;
            int endPosition;
            int pos;
            int styleIndex;
            int templateIndex;


            objSlot = objEquation.slot[slotIndex];
            
            
            // *** Calculate the gap - the amount of space to leave below the previous 
            // slot for this one to fit in - next to several other factors (inter, limits)
            // *** Set the height (and width) of the slot to an initial value that does not
            // include any templates that happen to be in this slot.  Note that calling
            // IEQRecalculateText() will automatically scan through all the templates
            // in the slot and expand the slot to fit them all.

            // Skip this slot if it is not flagged for recalculation.
            if (!Convert.ToBoolean(objSlot.flags & 4L))
            {
                // A slot without the bit 4 mark keeps every measurement from its last layout, and
                // IEQRecalculatePile still reads those values.
                return;
            }

            // For sure terminating a line of text is force text mode.
            pos = objSlot.beginPosition;

            // Metrics come from the slot's defaultSize. emWidth and minimumGap are spacing
            // percentages, from sections 14 and 15, of the font's em width and line height.
            IEQGetFontInfo(objEquation, -1, objSlot.defaultSize, pFontInfo);
            objSlot.spaceWidth = pFontInfo.spaceWidth;
            objSlot.emWidth = IEQGetSpacingPercentage(objEquation, pFontInfo.emWidth, 14);
            objSlot.periodWidth = pFontInfo.periodWidth;
            objSlot.minimumGap = IEQGetSpacingPercentage(objEquation, pFontInfo.lineHeight, 15);
            objSlot.normalHeight = pFontInfo.lineHeight;
            objSlot.normalDescent = pFontInfo.descent;
            // Reset to -1 so that text measuring can record the first alignment character it
            // meets. IEQRecalcText only sets alignPosition while it is negative.
            objSlot.alignPosition = -1;


            // A slot whose first byte is 0 or 13 gets one line of height and one average character
            // of width, so an empty slot still has a visible box. Measuring stops there.
            if (pos < objEquation.equationText.Length)
            {
                if (objEquation.equationText[pos] == 0 || 
                    objEquation.equationText[pos] == 13)
                {                    
                    objSlot.height = pFontInfo.lineHeight;
                    objSlot.baseline = pFontInfo.ascent;
                    objSlot.width = pFontInfo.avgCharWidth;
                    return;
                }
            }


            // This flag comes from the pile and follows the height rule described there.
            if (fixedSlotHeight)
            {
                objSlot.height = pFontInfo.lineHeight;
                objSlot.baseline = pFontInfo.ascent;
            }
            else
            {
                objSlot.baseline = pFontInfo.emHeight;
                objSlot.height = objSlot.baseline;
            }

            objSlot.width = 0;

            // Width is accumulated one style run at a time, from the slot start up to its
            // end-of-slot position.
            endPosition = IEQFindEndOfSlot(objEquation, pos);

            while (pos < endPosition)
            {
                // Each run ends at the next style boundary, clipped to the slot's end. For
                // example, with styles starting at 0 and 8 and a slot spanning 5..12, the runs are
                // 5..8 in style 0 and 8..12 in style 1. The 32767 sentinel is clipped to 12.
                styleIndex = IEQGetStyleIndex(objEquation, pos, ref nextPosition, false);
                if (nextPosition > endPosition)
                {
                    nextPosition = endPosition;
                }
                IEQRecalcStyleRun(objEquation, slotIndex, pos, nextPosition, styleIndex);
                pos = nextPosition;
            }

            // Now that we have the size of the slot determined let's adjust
            // any templates with the y-coordinate that matches the new baseline
            // (the baseline is the alignment point for templates).
            for (int cnt = objSlot.beginPosition; cnt < endPosition; cnt++)
            {
                
                // Templates are positioned only after the whole slot has been measured, because
                // the baseline can change while runs are measured.
                byte ch = objEquation.equationText[cnt];

                if (ch == EQ_CODE_TEMPLATE)
                {
                    templateIndex = IEQFindTemplate(objEquation, cnt);
                    if (templateIndex >= 0)
                    {
                        pTemplate = objEquation.templateList[templateIndex];
                        // For example, a slot baseline of 18 and a template baseline of 10 put the
                        // template at y 8.
                        pTemplate.y = objSlot.baseline - pTemplate.baseline;
                    }
                }
            }
        }
        
        // ***************************************************************************
        private bool IEQUnpackEquation(EquationRecord objEquation, byte[] EquationText, int beginPosition,bool  moveCursor,bool recalc)
        {
           
            // Expands a packed equation into the text at beginPosition. It sets the pile's
            // alignment from the header, unpacks from offset 0 of the buffer, merges redundant
            // styles and optionally runs a full recalculation.
            EquationPileRecord objPile = new EquationPileRecord();
            int pileIndex;
            // This is the pile that will contain the unpacked text.
            pileIndex = IEQFindPile(objEquation, beginPosition);
            objPile = objEquation.pile[pileIndex];
            
            // The header's alignment overrides whatever alignment this pile had.
            objPile.alignment = objEquation.header.alignment;

            // Unpacking from offset 0 treats the whole buffer as one packed stream. moveCursor is
            // passed through to IEQUnpackText.
            IEQUnpackText(objEquation, EquationText, 0, beginPosition, moveCursor);

            // Unpacking can leave stacked or repeated style records, and purging merges them
            // before any layout.
            IEQPurgeStyles(objEquation);

            // A recalcSlot of -1 marks every slot, so the whole equation is laid out again.
            if (recalc)
                IEQRecalculate(objEquation, -1);

           
            return true;
        }
        
        // ***************************************************************************
        private bool IEQInsertText(EquationRecord objEquation, int position, byte[] text, int length, bool moveCursor)
        {
           
            // Inserts length bytes of text at position. It opens a gap, shifts the records after
            // it, then copies the bytes in. It returns false, with nothing changed, when the
            // result would exceed EQ_MAX_CHARACTERS.
            EquationStyleRecord objStyle;
            EquationSlotRecord objSlot;
            EquationVariableRecord objVariable;
            EquationShapeRecord objShape;
            EquationTemplateRecord objTemplate;
            int i;
            String szPosition = String.Empty;

            // The limit check uses textLength, not the physical array size.
            if (objEquation.textLength + length > EQ_MAX_CHARACTERS)
            {
                return false;
            }

            // The text from position to the end moves right by length, opening the gap.
            Array.Copy(
                        objEquation.equationText,
                        position,
                        objEquation.equationText,
                        position + length,
                        objEquation.textLength - position

                        );


            objEquation.textLength += length;

            // Variables, shapes and templates that start exactly at position move with the pushed
            // text, because they use >=.
            for (i = 0; i < objEquation.numVariables; i++)
            {
                objVariable = objEquation.variable[i];
                if (objVariable.beginPosition >= position)
                {
                    objVariable.beginPosition += length;
                }
                objEquation.variable[i] = objVariable;
            }

            for (i = 0; i < objEquation.numShapes; i++)
            {
                objShape = objEquation.shape[i];
                if (objShape.beginPosition >= position)
                {
                    objShape.beginPosition += length;
                }
                objEquation.shape[i] = objShape;
            }

            for (i = 0; i < objEquation.numStyles; i++)
            {
                objStyle = objEquation.style[i];
                // Styles and slots use a strict comparison, so one starting exactly at position
                // keeps its start and takes in the inserted bytes. For example, inserting 3 bytes
                // at 10 leaves a slot at 10 in place but moves a template code at 10 to 13.
                if (objStyle.beginPosition > position)
                {
                    objStyle.beginPosition += length;
                }
                objEquation.style[i] = objStyle;
            }

            for (i = 0; i < objEquation.numSlots; i++)
            {
                objSlot = objEquation.slot[i];
                if (objSlot.beginPosition > position)
                {
                    objSlot.beginPosition += length;
                }
                objEquation.slot[i] = objSlot;
            }
            
            for (i = 0; i < objEquation.numTemplates; i++)
            {
                objTemplate = objEquation.templateList[i];
                if (objTemplate.codePosition >= position)
                {
                    objTemplate.codePosition += length;
                }
                objEquation.templateList[i] = objTemplate;
            }
            


            // The bytes are copied in only after the renumbering, which compared positions against
            // the old layout.
            Array.Copy(text, 0, objEquation.equationText, position, length);

            if (moveCursor)
            {
                // The cursor lands just after the inserted text, and the selection collapses onto
                // it.
                objEquation.cursor = position + length;
                objEquation.beginSelect = objEquation.cursor;
                objEquation.endSelect = objEquation.cursor;
            }

            return true;
        }
        #endregion

        #region HelperFunctions
        /// <summary>
        /// gets low word of a long value
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        private int LOWORD(long templateType)
        {
            // The cast applies before the mask, so the value is truncated to int and then its low
            // 16 bits are kept. For example, 0x00030005 gives 5.
            return (int)templateType & 0xffff;
        }

        /// <summary>
        /// gets upper word of a long value
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        private int HIWORD(long templateType)
        {
            // This keeps bits 16 to 31. For example, 0x00030005 gives 3.
            return (int)((templateType >> 16) & 0xffff);
        }

        /// <summary>
        /// combines integers into a long value
        /// </summary>
        /// <param name="lowWord"></param>
        /// <param name="highWord"></param>
        /// <returns></returns>
        private long MAKELONG(int lowWord, int highWord)
        {
            // Both words are cut to 16 bits before they are combined. For example, (5, 3) gives
            // 0x00030005. The combination is done in int, so a high word with bit 15 set produces
            // a negative int that widens to a negative long.
            return ((0xFFFF & lowWord) | ((0xFFFF & highWord) << 16));
        }



        /// <summary>
        /// converts byte array to string
        /// </summary>
        /// <param name="strBytes"></param>
        /// <returns></returns>
        public string ConvertByteArrayToString(byte[] strBytes) 
        {
            // The bytes are decoded as UTF-8. Invalid sequences decode to the replacement
            // character.
            return System.Text.Encoding.UTF8.GetString(strBytes);
        }
        
        /// <summary>
        /// gets style index given a position
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="position"></param>
        /// <param name="nextStylePosition"></param>
        /// <param name="typingStyle"></param>
        /// <returns></returns>
        private int IEQGetStyleIndex(EquationRecord objEquation, int position, ref int nextStylePosition, bool typingStyle)
        {
            // Finds the style in effect at position and reports where the next style begins. This
            // assumes the style records are ordered by beginPosition.
            EquationStyleRecord objStyle;
            int styleIndex = -1;

            // 32767 is the sentinel meaning that no later style exists.
            nextStylePosition = 32767;
            
            // The scan starts at index 1 and stops at the first style that begins after position.
            // The style just before it applies. For example, with styles at 0, 8 and 15, position
            // 10 gives index 1 with the next boundary at 15.
            for (int i = 1; i < objEquation.numStyles; i++)
            {
                objStyle = objEquation.style[i];
                if (objStyle.beginPosition > position)
                {
                    styleIndex = i - 1;
                    nextStylePosition = objStyle.beginPosition;
                    break;
                }
            }

            // When no style begins after position, the last style applies. With no styles at all,
            // the result is -1.
            if (styleIndex < 0)
            {
                styleIndex = objEquation.numStyles - 1;
            }
            // When typing at the exact start of a style, the style of the text to the left is used
            // instead. This applies unless the byte before is an end-of-slot or template code. For
            // example, if style 2 begins at 12 and byte 11 is ordinary text, the result is 1.
            if (typingStyle && styleIndex > 0)
            {
                objStyle = objEquation.style[styleIndex];
                if (objStyle.beginPosition == position)
                {
                    byte ch = objEquation.equationText[position - 1];
                    if (ch != EQ_CODE_END_OF_SLOT && ch != EQ_CODE_TEMPLATE)
                    {
                        styleIndex--;
                    }
                }
            }
            return styleIndex;
        }

        /// <summary>
        /// Unpacks packed temnplate
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="EquationText"></param>
        /// <param name="packedOffset"></param>
        /// <param name="codePosition"></param>
        /// <returns></returns>
        private int IEQUnpackTemplate(EquationRecord objEquation, byte[] EquationText, int packedOffset, int codePosition)
        {
            // Reads a packed template whose code byte sits at packedOffset. It reads four 32-bit
            // fields (defaultSize, numPiles, templateType, extraInfoSize), then the extra data,
            // then each pile in turn. It inserts the template at codePosition, fills its piles,
            // and returns the bytes consumed. With 4 extra bytes and piles of 20 and 30 bytes, the
            // return is 1 + 16 + 4 + 20 + 30 = 71.
            EquationTemplateRecord objTemplate;
            EquationPackedTemplateRecord packedObj = new EquationPackedTemplateRecord();
            long hiOrder;
            long hiSize;
            long lowType;
            long lowerOffset;
            long numExtraBytes;
            byte[] extraData;
            int i;
            bool retval = false;

            

            // The start offset is kept so that the return value is the distance travelled through
            // the buffer.
            lowerOffset = packedOffset;
            packedOffset++;
            
            // The fields follow the one code byte skipped above and are read with BitConverter at
            // 4-byte steps.
            packedObj.defaultSize = BitConverter.ToInt32(EquationText, packedOffset);
            packedObj.numPiles = BitConverter.ToInt32(EquationText, packedOffset + 4);
            packedObj.templateType = BitConverter.ToInt32(EquationText, packedOffset + 8);
            packedObj.extraInfoSize = BitConverter.ToInt32(EquationText, packedOffset + 12);

            packedOffset += 16;
            numExtraBytes = packedObj.extraInfoSize;

            // If the extra data size is negative or overruns the buffer, nothing is inserted. The
            // return value is everything left from the start offset, so the caller's offset lands
            // at the end of the buffer.
            if (numExtraBytes < 0 || numExtraBytes > EquationText.Length - packedOffset)
            {
                return (int)(EquationText.Length - lowerOffset);
            }

            // The low word of templateType is passed as the template type and the high word as the
            // second argument.
            lowType = LOWORD(packedObj.templateType);
            hiOrder = HIWORD(packedObj.templateType);

            // The selection is collapsed at codePosition right before IEQInsertTemplate runs.
            objEquation.cursor = codePosition;
            objEquation.beginSelect = codePosition;
            objEquation.endSelect = codePosition;


            if (numExtraBytes != 0)
            {
                extraData = new byte[numExtraBytes];
                Array.Copy(EquationText, packedOffset, extraData, 0, numExtraBytes);
            }
            else
            {
                // When there is no extra data, a zeroed 4-byte buffer is passed instead of an
                // empty one.
                extraData = new byte[4];
            }
            retval = IEQInsertTemplate(objEquation, (int)lowType, (int)hiOrder, extraData, false, false);


            // The offset skips the extra data whether or not the insert succeeded. On failure, no
            // piles are read, so the return covers only the code byte, the header and the extra
            // data.
            packedOffset += (int)numExtraBytes;

            if (retval)
            {
                // The number of piles read comes from the inserted template's pile range, not from
                // packedObj.numPiles. Each IEQUnpackPile call returns the bytes it used.
                hiSize = IEQFindTemplate(objEquation, codePosition);
                objTemplate = objEquation.templateList[hiSize];
                
                
                for (i = objTemplate.beginPileIndex; i <= objTemplate.endPileIndex; i++)
                {
                    packedOffset += IEQUnpackPile(objEquation, EquationText, packedOffset, i);
                }


                // The packed default size is set on the template after its piles are filled.
                objTemplate.defaultSize = packedObj.defaultSize;
            }
            return (int)(packedOffset - lowerOffset);
        }

        /// <summary>
        /// Unpacks shape
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="EquationText"></param>
        /// <param name="packedOffset"></param>
        /// <param name="codePosition"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private int IEQUnpackShape(EquationRecord objEquation, byte[] EquationText, int packedOffset, int codePosition, int size)
        {
            // A packed shape is one code byte followed by a 4-byte field whose first byte is the
            // shape type. The method always returns 5, so the stream stays in step even when no
            // shape is inserted.
            int shapeType;

            int basePackedOffset = packedOffset;
            packedOffset++;

            objEquation.cursor = codePosition;
            objEquation.beginSelect = codePosition;
            objEquation.endSelect = codePosition;
            

            // Only the first byte of the 4-byte field is used.
            shapeType = EquationText[packedOffset];
            int sizeOf = 4;

            // Shapes are capped at 50. Past that, the bytes are consumed but no shape record is
            // added.
            if (objEquation.numShapes < 50)
            {
                IEQInsertShape(objEquation, shapeType, size, false, false);
            }

            // The offset advances past the whole 4-byte field.
            packedOffset += sizeOf;

            return packedOffset - basePackedOffset;
        }

        /// <summary>
        /// Unpacks pile
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="EquationText"></param>
        /// <param name="packedOffset"></param>
        /// <param name="pileIndex"></param>
        /// <returns></returns>
        private int IEQUnpackPile(EquationRecord objEquation, byte[] EquationText, int packedOffset, int pileIndex)
        {
            // A packed pile is a 32-bit alignment value followed by packed text. That text is
            // expanded at the start of the pile's first slot. The method returns 4 plus whatever
            // IEQUnpackText consumed.
            EquationPileRecord objPile = new EquationPileRecord();
            EquationSlotRecord objSlot = new EquationSlotRecord();
            EquationPackedPileRecord packedPile = new EquationPackedPileRecord();

            int basePackedOffset = packedOffset;
            
            objPile = objEquation.pile[pileIndex];
            objSlot = objEquation.slot[objPile.beginSlotIndex];

            // The alignment value is read from the stream and then set on the pile.
            packedPile.alignment = BitConverter.ToInt32(EquationText, packedOffset);

            packedOffset += 4;

            objPile.alignment = packedPile.alignment;
            // moveCursor is false, so unpacking a pile leaves the cursor where the template
            // unpacking put it.
            packedOffset += IEQUnpackText(objEquation, EquationText, packedOffset, objSlot.beginPosition, false);


            return packedOffset - basePackedOffset;
        }

        /// <summary>
        /// Removes pile
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="whichPile"></param>
        private void IEQRemovePile(EquationRecord objEquation, int whichPile)
        {
            // Deletes pile whichPile. It removes all of the pile's text, including the last slot's
            // end-of-slot byte, and the pile's first slot record. It then closes the gap in the
            // pile array and renumbers template pile ranges and slot parent indices.
            EquationPileRecord objPile = objEquation.pile[whichPile];
            EquationSlotRecord objSlot;
            EquationTemplateRecord objTemplate;
            int beginPosition;
            int endPosition;
            int beginSlot;

            // Remove all the slots and all the characters that are in this pile.
            beginSlot = objPile.beginSlotIndex;

            objSlot = objEquation.slot[beginSlot];

            beginPosition = objSlot.beginPosition;

            objSlot = objEquation.slot[objPile.endSlotIndex];

            // Adding one includes the position returned by IEQFindEndOfSlot, because IEQRemoveText
            // stops short of end. For example, a pile whose text runs from 20 to a terminator at
            // 27 removes 8 bytes, positions 20..27.
            endPosition = IEQFindEndOfSlot(objEquation, objSlot.beginPosition) + 1;
            // Do the slots first because they call the function that removes characters
            // and then what set the slot numbers later would get goofed up.
            IEQRemoveText(objEquation, beginPosition, endPosition, false);
            IEQRemoveSlot(objEquation, beginSlot);

            // Later piles move up one place. The old last entry stays in the array but falls
            // outside the count once numPiles is decremented.
            if (whichPile < objEquation.numPiles - 1)
            {
                EquationPileRecord srcPile = new EquationPileRecord();
                for (int i = whichPile; i < objEquation.numPiles - 1; i++)
                {
                    srcPile = objEquation.pile[i + 1];
                    objEquation.pile[i] = srcPile;
                }
            }

            // Decrement the pile pointers to account for the fact
            // that the pile was removed.
            for (int i = 0; i < objEquation.numTemplates; i++)
            {
                objTemplate = objEquation.templateList[i];
                // Starts after the removed pile move down one. Ends at or after it also move down
                // one. For example, a template spanning 3..5 becomes 3..4 when pile 3 is removed,
                // and one spanning only 3..3 becomes 3..2.
                if (objTemplate.beginPileIndex > whichPile)
                {
                    objTemplate.beginPileIndex--;
                }
                if (objTemplate.endPileIndex >= whichPile)
                {
                    objTemplate.endPileIndex--;
                }
                objEquation.templateList[i] = objTemplate;
            }

            for (int i = 0; i < objEquation.numSlots; i++)
            {
                objSlot = objEquation.slot[i];
                // Slots that belonged to piles after the removed one follow them down one index.
                if (objSlot.parentPileIndex > whichPile)
                {
                    objSlot.parentPileIndex--;
                }
                objEquation.slot[i] = objSlot;
            }
            // No need to recalculate here because we didn't change anything
            // visually.  The next insert/remove/whatever will handle the recalc.
            objEquation.numPiles--;
        }
        
        // ***************************************************************************
        // Returns: true if something was modified
        private bool IEQRemoveText(EquationRecord objEquation, int begin, int end, bool setCursor)
        {
            // Removes text positions begin through end - 1. It removes templates whose code byte
            // is in that range, then shifts every later position back by the removed size.
            // Variables and shapes that started inside the range are deleted, and styles that did
            // are clamped to begin. Styles are then merged, and the cursor moves to begin on
            // request.
            EquationSlotRecord objSlot;
            EquationTemplateRecord objTemplate;
            EquationVariableRecord objVariable;
            EquationShapeRecord objShape;
            EquationStyleRecord objStyle;
            byte ch;
            int slotIndex;
            int size;
            bool markEnd;

            // An end past the text marks a request that runs off the end, so end can be pulled
            // back to the first end-of-slot byte.
            if (end > objEquation.textLength)
            {
                markEnd = true;
            }
            else
            {
                markEnd = false;
            }

            // Get rid of all slots that get removed.
            for (int i = begin; i < end; i++)
            {
                // The scan stops at the first end-of-slot byte in the range. When end ran past the
                // text, end becomes that byte's position so the terminator survives. For example,
                // with textLength 30, begin 25, end 40 and a terminator at 29, positions 25..28
                // are removed.
                ch = objEquation.equationText[i];
                if (ch == EQ_CODE_END_OF_SLOT)
                {
                    if (markEnd)
                    {
                        end = i;
                    }
                    break;
                }
                else if (ch == EQ_CODE_END_OF_SLOT)
                {
                    // We're removing an equation terminator
                    // so we need to remove a slot record.
                    slotIndex = IEQFindSlot(objEquation, i);
                    IEQRemoveSlot(objEquation, slotIndex + 1);
                }
            }

            // Wind out some template records that may have gotten removed.
            for (int i = begin; i < end; i++)
            {
                // Each template code byte inside the range has its template record removed before
                // the text goes.
                if (objEquation.equationText[i] == EQ_CODE_TEMPLATE)
                {
                    IEQRemoveTemplate(objEquation, i);
                }
            }


            // Remove the desired text.
            Array.Copy(objEquation.equationText, end, objEquation.equationText, begin, objEquation.textLength - end);

            // size is the number of bytes removed. Every position after the range drops by this
            // amount.
            size = end - begin;
            objEquation.textLength -= size;


            // Remove any variable records that got removed.
            for (int i = 0; i < objEquation.numVariables; i++)
            {
                // A variable at or after begin moves back by size. If that puts it before begin,
                // it started inside the removed text, so it is deleted by sliding the rest left,
                // and i is stepped back to examine the new occupant. For example, with begin 10
                // and size 5, a variable at 12 is deleted and one at 15 moves to 10.
                objVariable = objEquation.variable[i];
                if (objVariable.beginPosition >= begin)
                {
                    objVariable.beginPosition -= size;
                    if (objVariable.beginPosition < begin)
                    {
                        Array.Copy(objEquation.variable, i+1, objEquation.variable, i, objEquation.numVariables - i - 1);
                        i--;
                        objEquation.numVariables--;
                    }
                }
            }

            // Remove any shape records that got removed.
            for (int i = 0; i < objEquation.numShapes; i++)
            {
                objShape = objEquation.shape[i];
                if (objShape.beginPosition >= begin)
                {
                    objShape.beginPosition -= size;
                    if (objShape.beginPosition < begin)
                    {
                        Array.Copy(objEquation.shape, i+1, objEquation.shape, i, objEquation.numShapes - i - 1);
                        i--;
                        objEquation.numShapes--;
                    }
                }
            }

            // Change any style records that got changed.
            for (int i = 0; i < objEquation.numStyles; i++)
            {
                // Styles are never deleted here. One that started inside the range is clamped to
                // begin, and IEQPurgeStyles then keeps one record per position. For example, with
                // begin 10 and size 5, a style at 12 ends at 10.
                objStyle = objEquation.style[i];
                if (objStyle.beginPosition > begin)
                {
                    objStyle.beginPosition -= size;
                    if (objStyle.beginPosition < begin)
                    {
                        objStyle.beginPosition = begin;
                    }
                }
            }

            // Change any slot records that positions that got changed.
            for (int i = 0; i < objEquation.numSlots; i++)
            {
                objSlot = objEquation.slot[i];
                // Slots and templates shift only when they start strictly after begin. One
                // starting at begin keeps its position.
                if (objSlot.beginPosition > begin)
                {
                    objSlot.beginPosition -= size;
                }
            }

            // Change any template records that positions that got changed.
            for (int i = 0; i < objEquation.numTemplates; i++)
            {
                objTemplate = objEquation.templateList[i];
                if (objTemplate.codePosition > begin)
                {
                    objTemplate.codePosition -= size;
                }
            }

            // Clamping can leave several styles at the same position, and this merges them.
            IEQPurgeStyles(objEquation);

            if (setCursor)
            {
                // The cursor and selection collapse to where the text was removed.
                objEquation.cursor = begin;
                objEquation.beginSelect = begin;
                objEquation.endSelect = begin;
            }

            return true;
        }
        
        // ***************************************************************************
        private void IEQRemoveSlot(EquationRecord objEquation, int whichSlot)
        {
            // Deletes slot whichSlot by sliding later slots up one place. It then adjusts pile
            // slot ranges: starts after it drop by one and ends at or after it drop by one. For
            // example, a pile spanning 2..4 becomes 2..3, and one spanning 3..3 becomes 3..2 when
            // slot 3 is removed. Text and slot parent indices are left as they are.
            if (whichSlot < objEquation.numSlots - 1)
            {
                Array.Copy(objEquation.slot, whichSlot + 1, objEquation.slot, whichSlot, objEquation.numSlots - whichSlot - 1);
            }

            for (int i = 0; i < objEquation.numPiles; i++)
            {
                EquationPileRecord objPile = objEquation.pile[i];
                // The same rule as pile removal applies: begin indices shift only when strictly
                // after the removed slot, while end indices also shift when equal.
                if (objPile.beginSlotIndex > whichSlot)
                {
                    objPile.beginSlotIndex--;
                }
                if (objPile.endSlotIndex >= whichSlot)
                {
                    objPile.endSlotIndex--;
                }
                objEquation.pile[i] = objPile;
            }
            // No need to recalculate here because we didn't change anything
            // visually.  The next insert/remove/whatever will handle the recalc.
            objEquation.numSlots--;
        }

        // ***************************************************************************
        private void IEQOffsetPile(EquationRecord objEquation,int pileIndex, int dx, int dy)
        {
            // Adds the pile's own position to the offset and passes the sum up to the pile's
            // parent template. Used with IEQOffsetSlot, this builds an absolute position by
            // walking outward one nesting level at a time.
            int templateIndex;

            EquationPileRecord objPile = objEquation.pile[pileIndex];
            
            dx += objPile.x;
            dy += objPile.y;
            
            templateIndex = objPile.parentTemplateIndex;
            
            // A top-level pile has a negative parent index, which ends the walk.
            if (templateIndex >= 0)
            {
                IEQOffsetTemplate(objEquation, templateIndex, dx, dy);
            }
        }

        // ***************************************************************************
        private void IEQOffsetSlot(EquationRecord objEquation,int slotIndex, int dx, int dy)
        {
            int parentPileIndex;

            // Adds the slot's position to the offset and continues with its pile. For example, a
            // slot at (5, 8) with dx and dy of 0 hands (5, 8) to its pile, and a pile at (10, 0)
            // then hands (15, 8) to its template.
            EquationSlotRecord objSlot = objEquation.slot[slotIndex];

            dx += objSlot.x;
            dy += objSlot.y;

            parentPileIndex = objSlot.parentPileIndex;

            // The walk stops at the master pile 0, so the master pile's own position is never
            // added.
            if (parentPileIndex != 0)
            {
                IEQOffsetPile(objEquation,parentPileIndex, dx, dy);
            }
        }


        // ***************************************************************************

        private void IEQRecalcText(EquationRecord objEquation, int slotIndex, int position, int length, int styleIndex, bool forceText)
        {
            // Measures the run position..position + length - 1 of one slot in style styleIndex and
            // adds its width to the slot. Math styles are handed to IEQRecalcMathText. Other text
            // is measured character by character, and the first alignment character is recorded on
            // the way.
            EquationSlotRecord objSlot;
            EquationPileRecord objPile;
            EquationStyleRecord objStyle;
            EquationFontInfo pFontInfo = new EquationFontInfo();
            byte ch;
            int i;
            int masterDataIndex;
            int point;
            int prevWidth = 0;
            int prevHeight = 0;

            objStyle = objEquation.style[styleIndex];

            // Forced text uses -1 as its style data, which never selects the math branch.
            if (forceText)
            {
                masterDataIndex = -1;
            }
            else
            {
                masterDataIndex = objStyle.masterDataIndex;
            }

            objSlot = objEquation.slot[slotIndex];
            point = objStyle.size;

            // A style size of 0 means the run uses the slot's default size.
            if (point == 0)
            {
                point = objSlot.defaultSize;
            }

            // The math branch runs even for a zero-length run. The text branch below runs only
            // when length is positive.
            if (masterDataIndex == EQ_STYLE_MATH)
            {
                IEQRecalcMathText(objEquation, slotIndex, objStyle.overrideDataIndex, position, length, point);
            }
            else if (length > 0)
            {

                // The font is selected for this style and size, and its metrics are filled into
                // pFontInfo for the width calculation.
                IEQSetFont(objEquation, masterDataIndex, point, pFontInfo, true);

                // We need the address of the slot again because it might  have been freed
                // and realloced in the above function call.
                objSlot = objEquation.slot[slotIndex];
                objPile = objEquation.pile[objSlot.parentPileIndex];

                // Width grows first by the spacing that IEQGetSpaceWidth reports at the start of
                // the run.
                objSlot.width += IEQGetSpaceWidth(objEquation, slotIndex, position, 1);

                ch = objEquation.equationText[position];

                // Only for the first run of the slot, the first character is measured on its own.
                // A negative width from MeasureDisplayStringWidth widens the slot by its
                // magnitude, so -3 adds 3.
                if (position == objSlot.beginPosition)
                {
                    char cur = (char)ch;
                    string curxters = cur.ToString();

                    MeasureDisplayStringWidth(curxters, ref prevWidth, ref prevHeight);
                    if (prevWidth < 0)
                    {
                        objSlot.width += -prevWidth;
                    }
                }

                for (i = position; i < position + length; i++)
                {
                    ch = objEquation.equationText[i];

                    // Overhang is taken off between consecutive characters, not before the first.
                    // Four characters with an overhang of 2 lose 6 in total.
                    if (pFontInfo.overhang > 0 && i > position)
                    {
                        objSlot.width -= pFontInfo.overhang;
                    }
                    // The alignment point is the slot width just before the character, which is
                    // that character's left edge. Once it is set, alignPosition is non-negative
                    // and later matches are ignored.
                    if (objSlot.alignPosition < 0 && IsAlignmentChar(objPile.alignment, (char)ch))
                    {
                        objSlot.alignPosition = objSlot.width;
                    }

                    // Each character's width is added after the alignment check, so the recorded
                    // point never includes the alignment character itself.
                    objSlot.width += IEQCharWidth(objEquation, ch, objSlot, pFontInfo, 2);
                }
            }
        }

        /// <summary>
        /// Gets alignment size
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private int IEQGetAlignmentSize(EquationRecord objEquation, int size)
        {
            // A size of -1 or below indexes the preference table: -1 reads entry 0 and -2 reads
            // entry 1.
            if (size <= -1)
            {
                size = objEquation.equationPrefs.defaultSize[Math.Abs(size + 1)];
            }

            // Multiplication happens before the shift, so the size is scaled by zoomFactor / 4,
            // rounded down. Size 10 at zoom 6 gives 15.
            size = size * objEquation.zoomFactor >> 2;
            // An even result is lowered by one, so the value is always odd. For example, size 12
            // at zoom 4 gives 12, which becomes 11, and a result of 0 becomes -1.
            if (size % 2 == 0)
            {
                size--; // make sure is not even.
            }
            return size;
        }


        // ***************************************************************************
        // Purge all the useless style records from the equation object.  For now
        // this is going to be a two pass algorithm.  The first pass removes all
        // style records that specify a change  right where the next style records
        // ends.  For example, position 1 changes the size to 20, position 2 changes
        // the size to 10 and position 3 changes the size back to 20.  The record
        // at position 3 is not needed since we would have specified 20 in the style
        // record at position 1.
        //
        // The second pass removes style records with equal attributes.
        private void IEQPurgeStyles(EquationRecord objEquation)
        {
            // In the code, the first pass collapses records that share a beginPosition. Among each
            // group at the same position it keeps the last one and re-examines the same index. The
            // second pass drops records whose master, override and size equal the record before
            // them. The last step cuts the count for records at or beyond the end of the text.
            EquationStyleRecord objPrev = new EquationStyleRecord();
            EquationStyleRecord objCurr = new EquationStyleRecord();
            int numStyles = objEquation.numStyles;
            int delCount;
            int leftToCopy;

            // For example, styles at positions 0, 5, 5, 5 and 9 become 0, 5 and 9. The survivor at
            // 5 holds the attributes of the last record at 5.
            for (int i = 0; i < numStyles - 1; i++)
            {
                objPrev = objEquation.style[i];
                delCount = 0;
                for (int j = i + 1; j < numStyles; j++)
                {
                    objCurr = objEquation.style[j];
                    if (objCurr.beginPosition == objPrev.beginPosition)
                    {
                        delCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                // Record i is overwritten by the last record at its position, and everything after
                // moves up by delCount. Stepping i back re-examines the record that now sits at
                // index i.
                if (delCount > 0)
                {
                    leftToCopy = numStyles - i - delCount;
                    for (int j = 0; j <= leftToCopy; j++)
                    {
                        objEquation.style[i + j] = objEquation.style[i + delCount + j];
                    }

                    i--;
                    numStyles -= delCount;
                }
            }

            // A run of records with identical master, override and size collapses into the first
            // of them, which keeps the earliest start. For example, A at 0, A at 5 and B at 9
            // become A at 0 and B at 9.
            for (int i = 0; i < numStyles - 1; i++)
            {
                objPrev = objEquation.style[i];
                delCount = 0;
                for (int j = i + 1; j < numStyles; j++)
                {
                    objCurr = objEquation.style[j];
                    if (objPrev.masterDataIndex == objCurr.masterDataIndex &&
                        objPrev.overrideDataIndex == objCurr.overrideDataIndex &&
                        objPrev.size == objCurr.size)
                    {
                        delCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                // Unlike the first pass, record i itself is kept and only the following duplicates
                // are overwritten.
                if (delCount > 0)
                {
                    leftToCopy = numStyles - delCount - (i + 1);
                    if (leftToCopy > 0)
                    {
                        for (int j = 0; j < leftToCopy; j++)
                        {
                            objEquation.style[i + 1 + j] = objEquation.style[i + 1 + delCount + j];
                        }
                    }
                    numStyles -= delCount;
                }
            }

            // Clean up any style records that are beyond the end of the text,
            for (int i = numStyles - 1; i > 0; i--)
            {
                // Each record from the end down to index 1 that starts at or after textLength - 1
                // lowers the count, and style 0 is always kept. With positions in order these are
                // the trailing records. For example, textLength 20 with styles at 0, 10 and 19
                // leaves two.
                objPrev = objEquation.style[i];
                if (objPrev.beginPosition >= objEquation.textLength - 1)
                {
                    numStyles--;
                }
            }

            // The count is stored only once all three passes have finished. Until then the passes
            // work on the local count.
            objEquation.numStyles = numStyles;
        }

        /// <summary>
        /// Gets the width of a character
        /// </summary>
        /// <param name="objEqRecord"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        private int IEQGetCharWidth(EquationRecord objEqRecord, byte ch)
        {
            // The character's width is the low word of the extent that IEQGetTextExtent returns
            // for it.
            return LOWORD(IEQGetTextExtent(objEqRecord, (char)ch));
        }
        #endregion
    }
}
