/*
 * Turns button-click messages from a device's on-screen keyboard pages into an editable
 * short-answer string of bounded length. HandleButton maps a page and button id to a character,
 * then applies the editing keys shared by the three keyboard pages, then inserts any chosen
 * character at the tracked cursor position. The cursor stays in step with the device: backspace
 * and the arrow keys adopt the position reported in the message rather than computing it locally.
 * The ShortAnswer setter and MoveCursorToEnd let callers replace the text or reposition the cursor
 * between keystrokes.
 */
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace garviNo.Desktop.SRS
{
    public class ShortAnswerBuilder
    {
        /// <summary>
        /// Holds the answer text; every edit goes through this builder, and ShortAnswer reads it
        /// back as a string.
        /// </summary>
        private StringBuilder shortAnswer;
        /// <summary>
        /// Upper bound on the length that keystrokes can reach; it is checked only when a character
        /// is inserted.
        /// </summary>
        private int maxCharacters;
        /// <summary>
        /// Zero-based index in shortAnswer where the next character goes; it equals the length when
        /// the cursor is at the end.
        /// </summary>
        private int currentPos = 0;

        public ShortAnswerBuilder(int maxCharacters)
        {
            // Zero or negative limits are rejected with an ArgumentException, since a limit below
            // 1 would stop any character from being accepted.
            if (maxCharacters < 1)
            {
                throw new ArgumentException("Max characters should be greater than 0.");
            }

            this.maxCharacters = maxCharacters;

            shortAnswer = new StringBuilder();
            // Capacity only presizes the buffer and StringBuilder still grows past it, so the
            // length limit itself is applied in HandleButton.
            shortAnswer.Capacity = this.maxCharacters;
        }

        public string ShortAnswer
        {
            get { return shortAnswer.ToString(); }
            // Replaces the whole text and puts the cursor after its last character. The
            // maxCharacters limit is not applied here, so a longer value is kept in full and later
            // keystrokes add nothing until it drops below the limit. A null value throws at
            // value.Length.
            set
            {
                shortAnswer.Clear();
                shortAnswer.Append(value);
                currentPos = value.Length;
            }
        }

        /// <summary>
        /// Handles one button press in three stages: pick a character, or none, from the page and
        /// button id; apply Backspace, Esc, Left and Right on any of the three keyboard pages;
        /// insert the picked character. A message for any other page changes nothing.
        /// </summary>
        public void HandleButton(ButtonClickDeviceMessage msg)
        {
            // '\0' marks that the button produced no printable character, which skips the insert
            // step at the end.
            char qwertyChar = '\0';

            UInt16 button = msg.ButtonId;
            // For character keys ExtraData1 carries the shift state, while the editing keys below
            // reuse the same field as a cursor position.
            bool isShiftBtnPressed = (msg.ExtraData1 > 0);

            if (msg.PageId == PageId.StandardQwerty)
            {
                if (button == (UInt16)Buttons.QwertyPage.A) { qwertyChar = (!isShiftBtnPressed ? 'a' : 'A'); }
                else if (button == (UInt16)Buttons.QwertyPage.B) { qwertyChar = (!isShiftBtnPressed ? 'b' : 'B'); }
                else if (button == (UInt16)Buttons.QwertyPage.C) { qwertyChar = (!isShiftBtnPressed ? 'c' : 'C'); }
                else if (button == (UInt16)Buttons.QwertyPage.D) { qwertyChar = (!isShiftBtnPressed ? 'd' : 'D'); }
                else if (button == (UInt16)Buttons.QwertyPage.E) { qwertyChar = (!isShiftBtnPressed ? 'e' : 'E'); }
                else if (button == (UInt16)Buttons.QwertyPage.F) { qwertyChar = (!isShiftBtnPressed ? 'f' : 'F'); }
                else if (button == (UInt16)Buttons.QwertyPage.G) { qwertyChar = (!isShiftBtnPressed ? 'g' : 'G'); }
                else if (button == (UInt16)Buttons.QwertyPage.H) { qwertyChar = (!isShiftBtnPressed ? 'h' : 'H'); }
                else if (button == (UInt16)Buttons.QwertyPage.I) { qwertyChar = (!isShiftBtnPressed ? 'i' : 'I'); }
                else if (button == (UInt16)Buttons.QwertyPage.J) { qwertyChar = (!isShiftBtnPressed ? 'j' : 'J'); }
                else if (button == (UInt16)Buttons.QwertyPage.K) { qwertyChar = (!isShiftBtnPressed ? 'k' : 'K'); }
                else if (button == (UInt16)Buttons.QwertyPage.L) { qwertyChar = (!isShiftBtnPressed ? 'l' : 'L'); }
                else if (button == (UInt16)Buttons.QwertyPage.M) { qwertyChar = (!isShiftBtnPressed ? 'm' : 'M'); }
                else if (button == (UInt16)Buttons.QwertyPage.N) { qwertyChar = (!isShiftBtnPressed ? 'n' : 'N'); }
                else if (button == (UInt16)Buttons.QwertyPage.O) { qwertyChar = (!isShiftBtnPressed ? 'o' : 'O'); }
                else if (button == (UInt16)Buttons.QwertyPage.P) { qwertyChar = (!isShiftBtnPressed ? 'p' : 'P'); }
                else if (button == (UInt16)Buttons.QwertyPage.Q) { qwertyChar = (!isShiftBtnPressed ? 'q' : 'Q'); }
                else if (button == (UInt16)Buttons.QwertyPage.R) { qwertyChar = (!isShiftBtnPressed ? 'r' : 'R'); }
                else if (button == (UInt16)Buttons.QwertyPage.S) { qwertyChar = (!isShiftBtnPressed ? 's' : 'S'); }
                else if (button == (UInt16)Buttons.QwertyPage.T) { qwertyChar = (!isShiftBtnPressed ? 't' : 'T'); }
                else if (button == (UInt16)Buttons.QwertyPage.U) { qwertyChar = (!isShiftBtnPressed ? 'u' : 'U'); }
                else if (button == (UInt16)Buttons.QwertyPage.V) { qwertyChar = (!isShiftBtnPressed ? 'v' : 'V'); }
                else if (button == (UInt16)Buttons.QwertyPage.W) { qwertyChar = (!isShiftBtnPressed ? 'w' : 'W'); }
                else if (button == (UInt16)Buttons.QwertyPage.X) { qwertyChar = (!isShiftBtnPressed ? 'x' : 'X'); }
                else if (button == (UInt16)Buttons.QwertyPage.Y) { qwertyChar = (!isShiftBtnPressed ? 'y' : 'Y'); }
                else if (button == (UInt16)Buttons.QwertyPage.Z) { qwertyChar = (!isShiftBtnPressed ? 'z' : 'Z'); }
                else if (button == (UInt16)Buttons.QwertyPage.Period) { qwertyChar = '.'; }
                else if (button == (UInt16)Buttons.QwertyPage.Slash) { qwertyChar = '/'; }
                else if (button == (UInt16)Buttons.QwertyPage.Caret) { qwertyChar = '^'; }
                else if (button == (UInt16)Buttons.QwertyPage.Space) { qwertyChar = ' '; }
            }
            else if (msg.PageId == PageId.ExtendedQwerty)
            {
                // The math page has no shift handling, so each button maps to a single character
                // whatever ExtraData1 holds.
                if (button == (UInt16)Buttons.MathPage.Tilde) { qwertyChar = '~'; }
                else if (button == (UInt16)Buttons.MathPage.Caret) { qwertyChar = '^'; }
                else if (button == (UInt16)Buttons.MathPage.Comma) { qwertyChar = ','; }
                else if (button == (UInt16)Buttons.MathPage.Money) { qwertyChar = '$'; }
                else if (button == (UInt16)Buttons.MathPage.Epsilon) { qwertyChar = 'ε'; }
                else if (button == (UInt16)Buttons.MathPage.Equals) { qwertyChar = '='; }
                else if (button == (UInt16)Buttons.MathPage.GreaterThan) { qwertyChar = '>'; }
                else if (button == (UInt16)Buttons.MathPage.LeftParen) { qwertyChar = '('; }
                else if (button == (UInt16)Buttons.MathPage.LessThan) { qwertyChar = '<'; }
                else if (button == (UInt16)Buttons.MathPage.Minus) { qwertyChar = '-'; }
                else if (button == (UInt16)Buttons.MathPage.Multiply) { qwertyChar = '*'; }
                else if (button == (UInt16)Buttons.MathPage.Num0) { qwertyChar = '0'; }
                else if (button == (UInt16)Buttons.MathPage.Num1) { qwertyChar = '1'; }
                else if (button == (UInt16)Buttons.MathPage.Num2) { qwertyChar = '2'; }
                else if (button == (UInt16)Buttons.MathPage.Num3) { qwertyChar = '3'; }
                else if (button == (UInt16)Buttons.MathPage.Num4) { qwertyChar = '4'; }
                else if (button == (UInt16)Buttons.MathPage.Num5) { qwertyChar = '5'; }
                else if (button == (UInt16)Buttons.MathPage.Num6) { qwertyChar = '6'; }
                else if (button == (UInt16)Buttons.MathPage.Num7) { qwertyChar = '7'; }
                else if (button == (UInt16)Buttons.MathPage.Num8) { qwertyChar = '8'; }
                else if (button == (UInt16)Buttons.MathPage.Num9) { qwertyChar = '9'; }
                else if (button == (UInt16)Buttons.MathPage.Number) { qwertyChar = '`'; }
                else if (button == (UInt16)Buttons.MathPage.Percent) { qwertyChar = '%'; }
                else if (button == (UInt16)Buttons.MathPage.Plus) { qwertyChar = '+'; }
                else if (button == (UInt16)Buttons.MathPage.Point) { qwertyChar = '.'; }
                else if (button == (UInt16)Buttons.MathPage.Pound) { qwertyChar = '#'; }
                else if (button == (UInt16)Buttons.MathPage.RightParen) { qwertyChar = ')'; }
                else if (button == (UInt16)Buttons.MathPage.Slash) { qwertyChar = '/'; }
                else if (button == (UInt16)Buttons.MathPage.SquareRoot) { qwertyChar = '√'; }
                else if (button == (UInt16)Buttons.MathPage.Space) { qwertyChar = ' '; }
            }
            else if (msg.PageId == PageId.AccentedChars)
            {
                // Accented vowels and ñ follow the same shift rule as the standard letters:
                // ExtraData1 above zero gives the capital form.
                if (button == (UInt16)Buttons.LatinPage.LowerA) { qwertyChar = (!isShiftBtnPressed ? 'á' : 'Á'); }
                else if (button == (UInt16)Buttons.LatinPage.LowerE) { qwertyChar = (!isShiftBtnPressed ? 'é' : 'É'); }
                else if (button == (UInt16)Buttons.LatinPage.LowerI) { qwertyChar = (!isShiftBtnPressed ? 'í' : 'Í'); }
                else if (button == (UInt16)Buttons.LatinPage.LowerO) { qwertyChar = (!isShiftBtnPressed ? 'ó' : 'Ó'); }
                else if (button == (UInt16)Buttons.LatinPage.LowerU) { qwertyChar = (!isShiftBtnPressed ? 'ú' : 'Ú'); }
                else if (button == (UInt16)Buttons.LatinPage.LowerUDieresis) { qwertyChar = (!isShiftBtnPressed ? 'ü' : 'Ü'); }
                else if (button == (UInt16)Buttons.LatinPage.LowerNTilde) { qwertyChar = (!isShiftBtnPressed ? 'ñ' : 'Ñ'); }
                else if (button == (UInt16)Buttons.LatinPage.Space) { qwertyChar = ' '; }
            }

            // Common containers on these pages to modify the panel and our string builder.
            if (msg.PageId == PageId.AccentedChars || msg.PageId == PageId.ExtendedQwerty || msg.PageId == PageId.StandardQwerty)
            {
                // Backspace
                if (button == (UInt16)Buttons.LatinPage.Backspace)
                {
                    // The removed count is the builder's length minus ExtraData2, starting at the
                    // cursor the device sends in ExtraData1. For example, "hello" with ExtraData1
                    // 2 and ExtraData2 3 removes two characters at index 2 and leaves "heo", so
                    // ExtraData2 acts as the text length after the delete.
                    int distFromEnd = shortAnswer.Length - msg.ExtraData2;
                    currentPos = msg.ExtraData1;
                    shortAnswer.Remove(currentPos, distFromEnd);
                }

                // Esc
                else if (button == (UInt16)Buttons.LatinPage.Esc)
                {
                    // Esc discards the whole answer and returns the cursor to the start.
                    shortAnswer.Clear();
                    currentPos = 0;
                }

                // Left, Right
                else if (button == (UInt16)Buttons.LatinPage.Left || button == (UInt16)Buttons.LatinPage.Right)
                {
                    // Arrow keys edit nothing locally; the cursor takes the position the device
                    // sends, so the next insert lands where the panel shows it.
                    currentPos = msg.ExtraData1;
                }
            }

            // Containers to modify our string builder.
            if ((qwertyChar != '\0') && (shortAnswer.Length < maxCharacters))
            {
                // Characters are dropped once the length reaches maxCharacters. At the end a
                // character is appended, otherwise it is inserted at the cursor: with "abd",
                // cursor 2 and 'c', the result is "abcd" and the cursor moves to 3.
                if (currentPos == shortAnswer.Length)
                {
                    shortAnswer.Append(qwertyChar);
                }
                else
                {
                    shortAnswer.Insert(currentPos, qwertyChar);
                }
                // Advancing after either branch keeps the cursor just past the character that was
                // added.
                currentPos++;
            }
        }
    
        /// <summary>
        /// Puts the cursor after the last character, so the next inserted character is appended.
        /// </summary>
        public void MoveCursorToEnd()
        {
            currentPos = shortAnswer.Length;
        }
    }
}
