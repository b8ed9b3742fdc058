/*
 * Classifies the bytes of an equation's encoded text into spacing behavior classes, then uses
 * those classes to work out how much horizontal space goes before a character. IEQGetSpaceWidth
 * classifies the character at a position. It then walks backward through the slot, using
 * IEQValidatePosition to step over embellishment and alignment codes, until
 * IEQGetCharacterBehavior returns a non-negative class for an earlier character. That pair of
 * classes indexes the spaceAmount table, whose entry is zero, an italic-correction code, or a
 * divisor of the slot's em width. Templates are classified and measured through TemplateProc, and
 * the shared _templateType field must be set from the template's type and subtype before each
 * call.
 */
using System;

namespace garviNo.ExamViewContent
{
	/// <summary>
	/// Converted from WPAPI.C.
	/// </summary>
    public partial class WPEquation
    {
		#region Types

        /// <summary>
        /// Signature for a template handler that takes the equation, a template index, a request
        /// code and two integer parameters, and returns an int.
        /// </summary>
        private delegate int EQ_TEMPLATEPROC(EquationRecord theEquation, int templateIndex, int requestCode, int parameter1, int parameter2);

		/// <summary>
		/// Template kinds. FractionTemplate's value is also compared against a raw byte of equation
		/// text in IEQGetSpaceWidth, and _templateType is stored as this type although it is built
		/// with MAKELONG from a type and a subtype.
		/// </summary>
		public enum TemplateType
        {
            FenceTemplate = 0,
            FractionTemplate = 1,
            SubscriptTemplate = 2,
            SummationTemplate = 3,
            IntegralTemplate = 4,
            UnderbarTemplate = 5,
            ArrowsTemplate = 6,
            SummationTemplate1 = 7,
            MatrixTemplate = 8
        }
        #endregion

		#region Character Behavior

		/// <summary>
		/// Returns the Behavior class of the character at position as an int, or -1 when the
		/// position holds a variable with empty text. A nonzero isLeft takes the last character of
		/// variable text and zero takes the first. wasFunction is set only for a -2 style override,
		/// not when a function name is matched in the text. wasItalic is set only for VARIABLE
		/// results, from the style data chosen by the override index.
		/// </summary>
		private int IEQGetCharacterBehavior(EquationRecord objEquation, EquationSlotRecord theSlot, int position, int isLeft, ref bool wasFunction, ref bool wasItalic)
        {
            EquationPrefRecord prefs = new EquationPrefRecord();
            EquationStyleDataRecord thisStyleData = new EquationStyleDataRecord();
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            EquationStyleRecord theStyle = new EquationStyleRecord();
            string variableText = string.Empty;
            int nItalicSuffixLength = 0;
            int offset = 0;

            wasFunction = false;
            wasItalic = false;
            int retVal = (int)Behavior.ORDINARY;

            // A position of -1 reads no text and is classified as the EQ_CODE_RIGHTBRACEMIDDLE
            // code instead.
            byte theChar;
            if (position != -1)
                theChar = objEquation.equationText[position];
            else
                theChar = Convert.ToByte(Convert.ToChar(EQ_CODE_RIGHTBRACEMIDDLE));
            bool fromVariable = false;
            // A variable is classified by one character of its text, so theChar is replaced and
            // the switch below runs on that text character rather than on the variable code.
            if ((theChar == EQ_CODE_VARIABLE))
            {
                fromVariable = IEQGetVariableText(objEquation, position, ref variableText);
                int nCharCount = variableText.Length;
                if (nCharCount == 0)
                {
                    // IEQGetSpaceWidth treats -1 as a character outside spacing: as the current
                    // character it yields zero space, and as a preceding one it is skipped.
                    return -1;
                }

                if (Convert.ToBoolean(isLeft))
                    theChar = (byte)variableText[nCharCount - 1];
                else
                    theChar = Convert.ToByte(variableText[0]);
            }

            switch (theChar)
            {
                // For a template the class is whatever TemplateProc returns for the
                // first-position-of-first-slot request, with the isLeft flag passed as a one-byte
                // array; if no template is found the result stays ORDINARY.
                case EQ_CODE_TEMPLATE:
                    int nTemplateIndex = IEQFindTemplate(objEquation, position);
                    if (nTemplateIndex >= 0)
                    {
                        objTemplate = objEquation.templateList[nTemplateIndex];
                        byte[] byThisEOI = new byte[] { Convert.ToByte(isLeft) };
                        _templateType = (TemplateType)MAKELONG(Convert.ToInt32(objTemplate.templateType), Convert.ToInt32(objTemplate.templateSubType));
                        retVal = (int)TemplateProc(objEquation, nTemplateIndex, (int)EQTEMPLATEPROCCODE.EQREQUEST_FIRST_POSITION_FOR_FIRST_SLOT, byThisEOI, 0, _templateType);
                    }
                    break;
                case EQ_CODE_VARIABLE:
                    // Do nothing
                    break;
                // Punctuation code acts as a function when seen with isLeft nonzero and as a left
                // fence otherwise.
                case (byte)ALLSYMBOLS.PUNCTUATION:
                    if (Convert.ToBoolean(isLeft))
                        retVal = (int)Behavior.FUNCTION;
                    else
                        retVal = (int)Behavior.LEFT_FENCE;
                    break;
                case (byte)SYMBOLLIST.EQ_SLIST_AA:
                case (byte)SYMBOLLIST.EQ_SLIST_LOGIC:
                case (byte)SYMBOLLIST.EQ_SLIST_SET:
                case (byte)SYMBOLLIST.EQ_SLIST_ARROW:
                case (byte)SYMBOLLIST.EQ_SLIST_MISC:
                case (byte)SYMBOLLIST.EQ_SLIST_UNDEF:
                    retVal = (int)Behavior.ORDINARY;
                    break;
                default:
                    // The style in effect at the position is checked first: text that came from a
                    // variable, or a style whose masterDataIndex is -1, is a VARIABLE ahead of the
                    // digit, fence and space tests.
                    int styleIndex = IEQGetStyleIndex(objEquation, position, ref offset, false);
                    theStyle = objEquation.style[styleIndex];
                    int nOverRideIndex;

                    if ((fromVariable == true) || (theStyle.masterDataIndex == -1))
                    {
                        retVal = (int)Behavior.VARIABLE;
                    }
                    else if (char.IsDigit(Convert.ToChar(theChar)))
                        retVal = (int)Behavior.NUMBER;
                    else if (StringFunctions.FindCharacter(leftFenceChars, theChar) != null)
                        retVal = (int)Behavior.LEFT_FENCE;
                    else if (StringFunctions.FindCharacter(rightFenceChars, theChar) != null)
                        retVal = (int)Behavior.RIGHT_FENCE;
                    else if (StringFunctions.FindCharacter(spaceChars, theChar) != null)
                        retVal = (int)Behavior.ORDINARY;
                    else
                    {
                        // The character's override index in the style's override data decides the
                        // rest: -9 and -6 look the character up in the symbol sets, -2 marks a
                        // function, and any other value falls to the plain-text rules.
                        nOverRideIndex = IEQGetOverrideIndex(theStyle.overrideDataIndex, Convert.ToChar(theChar));
                        switch (nOverRideIndex)
                        {
                            case -9:
                            case -6:
                                if (StringFunctions.FindCharacter(relationalSymbolChars, theChar) != null)
                                    retVal = (int)Behavior.RELATION_SYMBOL;
                                else if (StringFunctions.FindCharacter(operatorSymbolChars, theChar) != null)
                                    retVal = (int)Behavior.OPERATOR_SYMBOL;
                                else if (StringFunctions.FindCharacter(leftFenceSymbolChars, theChar) != null)
                                    retVal = (int)Behavior.LEFT_FENCE;
                                else if (StringFunctions.FindCharacter(rightFenceSymbolChars, theChar) != null)
                                    retVal = (int)Behavior.RIGHT_FENCE;
                                else
                                    retVal = (int)Behavior.VARIABLE;
                                break;
                            case -2:
                                retVal = (int)Behavior.FUNCTION;
                                wasFunction = true;
                                break;
                            default:
                                {
                                    // Reset to -1 so that a VARIABLE result below reads its italic
                                    // setting from defaultStyleData[0].
                                    nOverRideIndex = -1;
                                    if (StringFunctions.StrChr(punctuationChars, Convert.ToChar(theChar)) != null)
                                        retVal = (int)Behavior.PUNCTUATION;
                                    else if (StringFunctions.StrChr(operatorChars, Convert.ToChar(theChar)) != null)
                                        retVal = (int)Behavior.OPERATOR_SYMBOL;
                                    else
                                    {
                                        retVal = (int)Behavior.VARIABLE;
                                        if (char.IsLetter(Convert.ToChar(theChar)))
                                        {
                                            // A letter is a FUNCTION if it ends one of the first
                                            // EQ_CODE_NU entries of functionName, compared
                                            // case-insensitively against the bytes ending at this
                                            // position. A name is tried only if it fits in the
                                            // slot: with the slot starting at 10 and position 12,
                                            // three bytes are available, so a three-letter name is
                                            // compared with bytes 10 to 12 and a four-letter name
                                            // is skipped.
                                            for (int nFunctionPtr = 0; nFunctionPtr < EQ_CODE_NU; nFunctionPtr++)
                                            {
                                                int nTargetStrLen = Convert.ToString(functionName[nFunctionPtr]).Length;
                                                if (nTargetStrLen <= position - theSlot.beginPosition + 1)
                                                {
                                                    byte[] byTheLetter = new byte[nTargetStrLen];
                                                    Array.Copy(objEquation.equationText, position - nTargetStrLen + 1, byTheLetter, 0, nTargetStrLen);
                                                    string tempStr = string.Empty;
                                                    foreach (byte c in byTheLetter)
                                                        tempStr += Convert.ToChar(c);
                                                    if (string.Compare(functionName[nFunctionPtr], tempStr, true) == 0)
                                                    {
                                                        retVal = (int)Behavior.FUNCTION;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                        }
                        // Only VARIABLE results carry italic information.
                        if (retVal == (int)Behavior.VARIABLE)
                        {
                            prefs = objEquation.equationPrefs;

                            if (nOverRideIndex < 0)
                            {
                                // A negative override index picks a default style entry: -9 gives
                                // index 8, -6 gives 5 and -1 gives 0.
                                nItalicSuffixLength = Math.Abs(nOverRideIndex + 1);
                                thisStyleData = prefs.defaultStyleData[nItalicSuffixLength];
                            }
                            else if (nOverRideIndex < objEquation.numStyleData)
                                thisStyleData = objEquation.styleData[nOverRideIndex];
                            else
                                thisStyleData = null;

                            if (thisStyleData != null)
                                wasItalic = thisStyleData.isItalic;
                        }
                    }

                    break;
            }
            return retVal;
        }

        #endregion

        #region Get Spacing

        /// <summary>
        /// Returns the space to place before the character at position in the slot, in the units of
        /// the spacing points and the slot's em width; a negative result pulls the character
        /// closer. A nonzero flags value skips classifying the current character and treats it as a
        /// VARIABLE whose italic and function flags stay false.
        /// </summary>
        private int IEQGetSpaceWidth(EquationRecord objEquation, int slotIndex, int position, int flags)
        {
            bool EQS_ON = true;

            EquationSlotRecord theSlot = new EquationSlotRecord();
            EquationTemplateRecord objTemplate = new EquationTemplateRecord();
            RECT theRect1 = new RECT(), theRect2 = new RECT();
            int leftChar, rightChar, idxLeft, rightAdj, nTemplateIndex, styleIndex, offset = 0, hOffset = 0;
            char theChar;
            bool leftWasFunction, leftWasItalic, rightWasFunction, rightWasItalic, result;
            int retVal = 0;

            theSlot = objEquation.slot[slotIndex];
            // The spacing points obtained with -1 are the unit for the row-slot gap and the italic
            // corrections below.
            int spacingPoints = IEQGetSpacingPoints(objEquation, -1);
            // A row slot code gets no space at the slot start and a negative gap of one
            // spacing-point amount anywhere else.
            if (objEquation.equationText[position] == (byte)SLOT.EQ_ROW_SLOT)
            {
                if (position == theSlot.beginPosition)
                    return 0;
                else
                    return -spacingPoints;
            }
            leftWasFunction = false;
            rightWasFunction = false;
            leftWasItalic = false;
            rightWasItalic = false;
            rightChar = -1;
            idxLeft = -1;
            rightAdj = 0;
            bool bFound = false;
            if ((Convert.ToBoolean(flags) & EQS_ON) == true)
                leftChar = (int)Behavior.VARIABLE;
            else
                leftChar = IEQGetCharacterBehavior(objEquation, theSlot, position, 0, ref leftWasFunction, ref leftWasItalic);
            // A current character without a class (empty variable) gets no space.
            if (leftChar < 0)
                return 0;
            // Scans back from the preceding byte until an earlier character has a class,
            // classifying it with isLeft 1 so a variable contributes its last character; if the
            // slot start is passed without a hit, the result is 0.
            idxLeft = position - 1;
            while (idxLeft >= theSlot.beginPosition)
            {
                idxLeft = IEQValidatePosition(objEquation, idxLeft, theSlot.beginPosition, short.MaxValue, -1, true);
                rightChar = IEQGetCharacterBehavior(objEquation, theSlot, idxLeft, 1, ref rightWasFunction, ref rightWasItalic);
                if (rightChar >= 0)
                {
                    bFound = true;
                    break;
                }
                idxLeft--;
            }
            if (bFound)
            {
                // Two adjacent functions are spaced like two variables.
                if (leftWasFunction && rightWasFunction)
                {
                    leftChar = (int)Behavior.VARIABLE;
                    rightChar = (int)Behavior.VARIABLE;
                }
                else
                {
                    // An operator before a character that is neither operator nor relation counts
                    // as unary in two cases: when it starts the slot, or when the character before
                    // it is an operator, relation, left fence or comma. Then the current character
                    // is reclassified as RIGHT_FENCE, so the table lookup uses that column.
                    if (rightChar == (int)Behavior.OPERATOR_SYMBOL && leftChar != (int)Behavior.OPERATOR_SYMBOL && leftChar != (int)Behavior.RELATION_SYMBOL)
                    {
                        if (idxLeft > theSlot.beginPosition)
                        {
                            int other = IEQValidatePosition(objEquation, idxLeft - 1, theSlot.beginPosition, short.MaxValue, -1, true);
                            // This call reuses rightWasFunction and rightWasItalic, so the italic
                            // flags compared later belong to the character before the operator.
                            int nBehavior = IEQGetCharacterBehavior(objEquation, theSlot, other, 1, ref rightWasFunction, ref rightWasItalic);
                            theChar = Convert.ToChar(objEquation.equationText[idxLeft - 1]);
                            switch (nBehavior)
                            {
                                case (int)Behavior.OPERATOR_SYMBOL:
                                case (int)Behavior.RELATION_SYMBOL:
                                    leftChar = (int)Behavior.RIGHT_FENCE;
                                    break;
                                default:
                                    if (nBehavior == (int)Behavior.LEFT_FENCE || theChar == ',')
                                        leftChar = (int)Behavior.RIGHT_FENCE;
                                    break;
                            }
                        }
                        else
                            leftChar = (int)Behavior.RIGHT_FENCE;
                    }
                }
                // Applies when the current character is a template, bytes were skipped after the
                // earlier character, and the byte right after that character equals
                // FractionTemplate's value. If TemplateProc then reports embellishment dimensions,
                // the space is the negated right edge of the second rectangle instead of a table
                // value.
                if ((objEquation.equationText[position] == EQ_CODE_TEMPLATE) && (idxLeft < position - 1) && (objEquation.equationText[idxLeft + 1] == (byte)TemplateType.FractionTemplate))
                {
                    nTemplateIndex = IEQFindTemplate(objEquation, position);
                    if (nTemplateIndex >= 0)
                    {
                        objTemplate = objEquation.templateList[nTemplateIndex];
                        result = false;
                        _templateType = (TemplateType)MAKELONG(Convert.ToInt32(objTemplate.templateType), Convert.ToInt32(objTemplate.templateSubType));
                        result = Convert.ToBoolean(TemplateProc(objEquation, nTemplateIndex, (int)EQTEMPLATEPROCCODE.EQREQUEST_EMBELLISHMENT_DIMENSIONS, EmptyByteArray(), 0, _templateType));
                        if (result)
                        {
                            styleIndex = IEQGetStyleIndex(objEquation, idxLeft, ref offset, false);
                            IEQGetEmbellishmentDimensions(objEquation, slotIndex, idxLeft, styleIndex, ref theRect1, ref theRect2, ref hOffset);
                            rightAdj = (int)-theRect2.right;
                            return rightAdj;
                        }
                    }
                }
                // spaceAmount is indexed first by the preceding character's class, then by the
                // current character's class.
                retVal = spaceAmount[rightChar][leftChar];
                // After a comma, any nonzero table entry is replaced by the divisor 6, one sixth
                // of the em width.
                if (retVal != 0 && rightChar == (int)Behavior.PUNCTUATION)
                {
                    theChar = Convert.ToChar(objEquation.equationText[idxLeft]);
                    if (theChar == ',')
                        retVal = 6;
                }
                // The entry is decoded here: -2 and -1 are italic corrections in spacing points, 0
                // means no space, and any other entry divides the em width, so an entry of 4 with
                // emWidth 24 gives 6.
                switch (retVal)
                {
                    // Adds one spacing point only when exactly one side is italic, and a second
                    // point when the italic side is the current character and that character is
                    // 'f'.
                    case -2:
                        retVal = 0;
                        if (leftWasItalic != rightWasItalic)
                        {
                            retVal = spacingPoints;
                            if (leftWasItalic)
                            {
                                theChar = Convert.ToChar(objEquation.equationText[position]);
                                if (theChar == 'f')
                                    retVal += spacingPoints;
                            }
                        }
                        break;
                    // An italic preceding 'f' gets two spacing points, and any other italic
                    // preceding character gets one unless the current character acts as a right
                    // fence. If only the current character is italic, it gets one point after a
                    // left fence and one more if it is 'f'.
                    case -1:
                        retVal = 0;
                        if (rightWasItalic)
                        {
                            theChar = Convert.ToChar(objEquation.equationText[idxLeft]);
                            if (theChar == 'f')
                                retVal = 2 * spacingPoints;
                            else if (leftChar != (int)Behavior.RIGHT_FENCE)
                                retVal += spacingPoints;
                        }
                        else if (leftWasItalic)
                        {
                            if (rightChar == (int)Behavior.LEFT_FENCE)
                                retVal = spacingPoints;
                            theChar = Convert.ToChar(objEquation.equationText[position]);
                            if (theChar == 'f')
                                retVal += spacingPoints;
                        }
                        break;
                    case 0:
                        retVal = 0;
                        break;
                    default:
                        // For example, an entry of 6 with emWidth 18 gives 3.
                        retVal = theSlot.emWidth / retVal;
                        break;
                }
            }
            return retVal;
        }
        #endregion

        #region Validate Position
        /// <summary>
        /// Moves a position in the given direction past embellishment codes and, when skipAlignment
        /// is true, past alignment codes, then returns where it stops. An embellishment code spans
        /// two bytes, so when the byte at or just before the position is that code, the position
        /// jumps by two: going backward from 5 with the code at byte 4 lands on 3.
        /// </summary>
        private int IEQValidatePosition(EquationRecord theEquation, int position, int beginningOfSlot, int endOfSlot, int direction, bool skipAlignment)
        {
            sbyte left, right;
            // The embellishment step keeps the next position strictly inside the slot bounds,
            // while the alignment loop below may land on the slot start itself.
            while ((position + direction > beginningOfSlot) && (position + direction < endOfSlot))
            {
                // At the slot start there is no earlier byte to inspect, so only the byte at the
                // position is checked.
                if (position > beginningOfSlot)
                {
                    left = (sbyte)theEquation.equationText[position - 1];
                }
                else
                    left = 0;
                right = (sbyte)theEquation.equationText[position];
                if ((left == EQ_CODE_EMBELLISHMENT) || (right == EQ_CODE_EMBELLISHMENT))
                    position += 2 * direction;
                else
                    break;
            }
            // Alignment codes are one byte wide and are skipped one step at a time.
            if (skipAlignment)
            {
                while ((position + direction >= beginningOfSlot) && (position + direction < endOfSlot))
                {
                    right = (sbyte)theEquation.equationText[position];
                    if (right == EQ_CODE_ALIGNMENT)
                        position += direction;
                    else
                        break;
                }
            }
            return position;
        }
        #endregion

        #region Variables

        /// <summary>
        /// Represents character behaviors.
        /// </summary>
        protected enum Behavior { LEFT_FENCE = 0, RIGHT_FENCE = 1, OPERATOR_SYMBOL = 2, VARIABLE = 3, RELATION_SYMBOL = 4, FUNCTION = 5, PUNCTUATION = 6, NUMBER = 8, ORDINARY = 9 };

        #endregion
    }
}
