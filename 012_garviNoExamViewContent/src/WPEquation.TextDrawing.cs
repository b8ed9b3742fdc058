/*
 * Draws and measures the text runs of equation slots with System.Drawing, one byte-coded character
 * at a time. IEQDrawText and IEQDrawMathText walk a slot's bytes and pick a font for each
 * character, or for each function name found by IEQGetNextFunctionPosition. They add the leading
 * space and first-character offset, then pass each byte to IEQDrawChar, which draws it and returns
 * its advance. IEQRecalcMathText and IEQCharWidth repeat the same walk without drawing, growing a
 * slot's width, height, baseline and alignment position. Drawing relies on shared instance state:
 * objGraphics, gfont, objSlotSubscriptType, _templateType, MoveExtPoint, and
 * nActualWidth/nActualHeight, which only grow to bound everything drawn.
 */
using System;
using System.Drawing;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Resources;
using System.Drawing.Drawing2D;
#region SCORE
namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {

        /// <summary>
        /// Draws length bytes of the equation text, starting at position, in the given slot and
        /// style, and returns the total horizontal advance measured from x. Math-styled runs go to
        /// IEQDrawMathText, which picks a font per character. All other runs use one font, taken
        /// from the style's master data index, or index -1 when forceText is set. The advance
        /// includes the slot's leading space and, at the slot's first character, the size of any
        /// negative first-character width.
        /// </summary>
        private int IEQDrawText(EquationRecord objEquation, int slotIndex, int position, int length, int styleIndex, int x, int y, bool forceText)
        {

            EquationSlotRecord theSlot;
            EquationStyleRecord theStyle;
            EquationFontInfo info = new EquationFontInfo();
            int size;
            int masterDataIndex;
            int slotWidth = 0;
            int n = 0;
            int i = 0;
            // Local copy of the run: index 0 corresponds to position in objEquation.equationText,
            // so n in the loop below advances in step with i.
            byte[] equationText = new byte[length]; ;

            int nWidth = 0;
            int nHeight = 0;

            theStyle = objEquation.style[styleIndex];
            if (forceText)
                masterDataIndex = -1;
            else
                masterDataIndex = theStyle.masterDataIndex;
            theSlot = objEquation.slot[slotIndex];

            size = theStyle.size;
            // A style size of zero inherits the slot's default size; e.g. style size 0 with
            // defaultSize 12 draws at 12.
            if (size == 0)
                size = theSlot.defaultSize;

            // The math path may change font between characters; the else path sets a single font
            // once for the whole run.
            if (masterDataIndex == EQ_STYLE_MATH)
            {
                slotWidth = IEQDrawMathText(objEquation, slotIndex, theStyle.overrideDataIndex, position,
                     length, size, x, y);
            }
            else
            {
                // The font is set before anything is measured or drawn; info is filled here and
                // its overhang is read by the loop below.
                IEQSetFont(objEquation, masterDataIndex, size, info, true);
                Array.Copy(objEquation.equationText, position, equationText, 0, length);

                // The running width starts with the slot's space width before this position,
                // passing 1 as the last argument where the math path passes 0 or 8.
                slotWidth = IEQGetSpaceWidth(objEquation, slotIndex, position, 1);
                // Only at the slot's first character, a negative measured width of that character
                // is added back as a positive offset; e.g. nWidth -3 pushes every following
                // character 3 pixels right.
                if (position == theSlot.beginPosition)
                {
                    char bgnargchr = (char)equationText[0];
                    string TXT = bgnargchr.ToString();
                    MeasureDisplayStringWidth(TXT, ref nWidth, ref nHeight);
                    if (nWidth < 0)
                        slotWidth += -nWidth;
                }

                for (i = position; i < position + length; i++)
                {
                    // The font overhang is taken back before every character except the first, so
                    // with overhang 2 and three characters 10 wide the advance is 10 + 8 + 8 = 26.
                    if (info.overhang > 0 && i > position)
                    {
                        slotWidth -= info.overhang;
                    }
                    // Each character is placed at the running width offset on the slot baseline,
                    // and its returned advance accumulates into slotWidth.
                    slotWidth += IEQDrawChar(objEquation, x + slotWidth, y + theSlot.baseline, equationText[n++]);
                }
            }
            return slotWidth;
        }



        /// <summary>
        /// Draws a math-styled run, switching fonts as it goes. Function names, searched only when
        /// overrideIndex is EQ_STYLE_MATH, are drawn as one group with font index -2. Every other
        /// byte is drawn alone in the font IEQGetOverrideIndex picks for it. Returns the total
        /// advance from x. IEQRecalcMathText walks the text the same way to measure, so both must
        /// stay in step for measured and drawn widths to agree.
        /// </summary>
        private int IEQDrawMathText(EquationRecord objEquation, int slotIndex, int overrideIndex, int position,
             int length, int size, int x, int y)
        {
            EquationSlotRecord theSlot;
            EquationFontInfo info = new EquationFontInfo();
            int functionNameLength = 0;
            int j, functionLengthCheck, nFont, nbrOfChars, l, n;
            int currentPosition = 0;
            bool lastFontIsSameAsNewFont;
            int nWidth = 0;
            int nHeight = 0;

            int slotWidth = 0;
            theSlot = objEquation.slot[slotIndex];
            // n holds the font index last set; starting at 32767 marks that no font is set yet, so
            // the first group normally calls IEQSetFont.
            n = 32767;

            // functionLengthCheck is the absolute position where the next function name starts, or
            // -1 when none was found or names are not searched.
            if (overrideIndex == EQ_STYLE_MATH)
                functionLengthCheck = IEQGetNextFunctionPosition(objEquation.equationText, position, length,
                    ref functionNameLength);
            else
            {
                functionNameLength = 0;
                functionLengthCheck = -1;
            }

            slotWidth = 0;
            // Each pass consumes one group, either a whole function name or a single byte, and
            // length drops by the group size until the run is used up.
            while (length > 0)
            {
                // A fresh copy starting at the current position is made on every pass, so
                // currentPosition indexes it from 0 and is reset to 0 after each group.
                byte[] equationText = new byte[length];
                Array.Copy(objEquation.equationText, position, equationText, 0, length);

                // When a function name starts here, the whole name forms one group and the search
                // resumes just after it; e.g. for 'sinx' with 'sin' found at p, the group covers p
                // to p+2 and the next search covers the 1 remaining byte.
                if (position == functionLengthCheck)
                {
                    nFont = -2;
                    nbrOfChars = functionNameLength;
                    functionLengthCheck = IEQGetNextFunctionPosition(objEquation.equationText, position + nbrOfChars,
                        length - nbrOfChars, ref functionNameLength);
                }
                else
                {
                    nbrOfChars = 1;
                    nFont = IEQGetOverrideIndex(overrideIndex, (char)equationText[currentPosition]);
                }

                // The font is reset only when the group's font index differs from the last one;
                // with an unchanged font the overhang is cleared, so the subtraction below removes
                // nothing for that group.
                if (nFont != n)
                {
                    IEQSetFont(objEquation, nFont, size, info, true);
                    n = nFont;
                    lastFontIsSameAsNewFont = false;
                }
                else
                {
                    info.overhang = 0;
                    lastFontIsSameAsNewFont = true;
                }

                // Function-name groups pass 8 to IEQGetSpaceWidth and single characters pass 0,
                // mirroring IEQRecalcMathText.
                if (nbrOfChars > 1)
                    l = 8;
                else
                    l = 0;

                slotWidth = slotWidth + IEQGetSpaceWidth(objEquation, slotIndex, position, l);
                // Same first-character offset as in IEQDrawText: a negative measured width at the
                // slot start is added back as a positive shift.
                if (position == theSlot.beginPosition)
                {
                    char bgnargchr = (char)equationText[0];
                    string TXT = bgnargchr.ToString();
                    MeasureDisplayStringWidth(TXT, ref nWidth, ref nHeight);
                    if (nWidth < 0)
                        slotWidth += -nWidth;
                }

                for (j = 0; j < nbrOfChars; j++)
                {
                    // After a font change the overhang is removed before the second and later
                    // characters of the group only; the first character keeps its full position.
                    if (info.overhang > 0)
                    {
                        if (j > 0 || lastFontIsSameAsNewFont)
                        {
                            slotWidth = slotWidth - info.overhang;
                        }
                    }

                    // The slot's subscript type is visible through the shared objSlotSubscriptType
                    // only while this character is drawn, so AdjustXNYCoOrdinatesForScbScriptType
                    // can shift it, and it is set back to UNDEFINED straight after.
                    objSlotSubscriptType = theSlot.eSubscriptType;
                    slotWidth = slotWidth + IEQDrawChar(objEquation, x + slotWidth, y + theSlot.baseline,
                        equationText[currentPosition]);
                    objSlotSubscriptType = SubscriptType.UNDEFINED;

                    // The copy index and the source position advance together while length
                    // shrinks, which ends the outer loop once the run is consumed.
                    currentPosition++;
                    position++;
                    length = length - 1;
                }
                currentPosition = 0;
            }
            return slotWidth;
        }

        ///<summary>
        /// Create mapping from European character to FSC Symbol
        /// </summary>
        //Fill FSCSymbol code
        public static void FillFSCSymbol()
        {
            //create FSC symbol code
            FSCSymbolCode = new int[255];

            //set start charactor
            int charCode = 33;
            // FSCSymbolCode gets 255 entries; codes 33 to 254 map to consecutive values from
            // 61473, so code 33 gives 61473 and code 40 gives 61480, while codes below 33 stay 0.
            // IEQDrawChar indexes this array by the raw byte when drawing in the FSC Symbol font
            // on Mono.
            int FSCSymbolCodeStart = 0;

            //fill FSC symbol code
            while (charCode < 255)
            {
                // The offset from 61473 grows by one with each code, so each value is 61473 +
                // (charCode - 33).
                FSCSymbolCode[charCode] = (61473 + FSCSymbolCodeStart);
                charCode++;
                FSCSymbolCodeStart++;
            }

            //clear symbol char table
            SymbolCharTable.Clear();

            //Replace the charactors that are sharing the unicode with FSC Symbol
            SymbolCharTable.Add(34, 8704);
            // Dictionary.Add throws on a repeated key, so every key here, whether a literal or an
            // EQ_CODE constant, must be distinct; clearing the table first lets this method run
            // more than once.
            SymbolCharTable.Add(36, 8707);
            SymbolCharTable.Add(EQ_CODE_SUCHTHAT, 8717);
            SymbolCharTable.Add(EQ_CODE_ASTERISK, 8727);
            SymbolCharTable.Add(EQ_CODE_MINUS, 8722);
            SymbolCharTable.Add(EQ_CODE_CONGRUENTTO, 8773);
            SymbolCharTable.Add(EQ_CODE_ALPHA, 913);
            SymbolCharTable.Add(EQ_CODE_BETA, 914);
            SymbolCharTable.Add(EQ_CODE_CHI, 935);
            SymbolCharTable.Add(EQ_CODE_DELTA, 916);
            SymbolCharTable.Add(EQ_CODE_EPSILON, 917);
            SymbolCharTable.Add(EQ_CODE_PHI, 934);
            SymbolCharTable.Add(EQ_CODE_GAMMA, 915);
            SymbolCharTable.Add(EQ_CODE_ETA, 919);
            SymbolCharTable.Add(EQ_CODE_IOTA, 921);
            SymbolCharTable.Add(EQ_CODE_ALTTHETA, 977);
            SymbolCharTable.Add(EQ_CODE_KAPPA, 922);
            SymbolCharTable.Add(EQ_CODE_LAMBDA, 923);
            SymbolCharTable.Add(EQ_CODE_MU, 924);
            SymbolCharTable.Add(EQ_CODE_NU, 925);
            SymbolCharTable.Add(EQ_CODE_OMICRON, 927);
            SymbolCharTable.Add(EQ_CODE_PI, 928);
            SymbolCharTable.Add(EQ_CODE_THETA, 920);
            SymbolCharTable.Add(EQ_CODE_RHO, 929);
            SymbolCharTable.Add(EQ_CODE_SIGMA, 931);
            SymbolCharTable.Add(EQ_CODE_TAU, 932);
            SymbolCharTable.Add(EQ_CODE_UPSILON, 933);
            SymbolCharTable.Add(EQ_CODE_ALTSIGMA, 962);
            SymbolCharTable.Add(EQ_CODE_OMEGA, 937);
            SymbolCharTable.Add(88, 926);
            SymbolCharTable.Add(EQ_CODE_PSI, 936);
            SymbolCharTable.Add(90, 918);
            SymbolCharTable.Add(EQ_CODE_THEREFORE, 8756);
            SymbolCharTable.Add(EQ_CODE_PERPINDICULAR, 8869);
            SymbolCharTable.Add(96, 63717);
            SymbolCharTable.Add(EQ_CODE_LCALPHA, 945);
            SymbolCharTable.Add(EQ_CODE_LCBETA, 946);
            SymbolCharTable.Add(EQ_CODE_LCCHI, 967);
            SymbolCharTable.Add(100, 948);
            SymbolCharTable.Add(EQ_CODE_LCEPSILON, 949);
            SymbolCharTable.Add(EQ_CODE_LCPHI, 966);
            SymbolCharTable.Add(EQ_CODE_LCGAMMA, 947);
            SymbolCharTable.Add(EQ_CODE_LCETA, 951);
            SymbolCharTable.Add(EQ_CODE_LCIOTA, 953);
            SymbolCharTable.Add(EQ_CODE_LCALTPHI, 981);
            SymbolCharTable.Add(EQ_CODE_LCKAPPA, 954);
            SymbolCharTable.Add(EQ_CODE_LCLAMBDA, 955);
            SymbolCharTable.Add(EQ_CODE_LCMU, 956);
            SymbolCharTable.Add(EQ_CODE_LCNU, 957);
            SymbolCharTable.Add(EQ_CODE_LCOMICRON, 959);
            SymbolCharTable.Add(EQ_CODE_LCPI, 960);
            SymbolCharTable.Add(EQ_CODE_LCTHETA, 952);
            SymbolCharTable.Add(EQ_CODE_LCRHO, 961);
            SymbolCharTable.Add(EQ_CODE_LCSIGMA, 963);
            SymbolCharTable.Add(EQ_CODE_LCTAU, 964);
            SymbolCharTable.Add(EQ_CODE_LCUPSILON, 965);
            SymbolCharTable.Add(EQ_CODE_LCALTOMEGA, 982);
            SymbolCharTable.Add(EQ_CODE_LCOMEGA, 969);
            SymbolCharTable.Add(EQ_CODE_LCXI, 958);
            SymbolCharTable.Add(EQ_CODE_LCPSI, 968);
            SymbolCharTable.Add(EQ_CODE_LCZETA, 950);
            SymbolCharTable.Add(EQ_CODE_SIMILARTO, 8764);
            SymbolCharTable.Add(160, 8364);
            SymbolCharTable.Add(EQ_CODE_CIRCLESTAR, 978);
            SymbolCharTable.Add(EQ_CODE_SINGLEPRIME, 8242);
            SymbolCharTable.Add(EQ_CODE_LESSTHANOREQUALTO, 8804);
            SymbolCharTable.Add(EQ_CODE_COMPLEXNUMBERS, 8260);
            SymbolCharTable.Add(EQ_CODE_INFINITY, 8734);
            SymbolCharTable.Add(EQ_CODE_POSITIVENUMBERS, 402);
            SymbolCharTable.Add(EQ_CODE_UNION, 9827);
            SymbolCharTable.Add(EQ_CODE_INTERSECTION, 9830);
            SymbolCharTable.Add(EQ_CODE_COPRODUCT, 9829);
            SymbolCharTable.Add(EQ_CODE_SCRIPTL, 9824);
            SymbolCharTable.Add(EQ_CODE_BOTHHORZARROW, 8596);
            SymbolCharTable.Add(EQ_CODE_LEFTARROW, 8592);
            SymbolCharTable.Add(EQ_CODE_UPARROW, 8593);
            SymbolCharTable.Add(EQ_CODE_RIGHTARROW, 8594);
            SymbolCharTable.Add(EQ_CODE_DOWNARROW, 8595);
            SymbolCharTable.Add(EQ_CODE_DOUBLEPRIME, 8243);
            SymbolCharTable.Add(EQ_CODE_GREATERTHANOREQUALTO, 8805);
            // Some values are EQ_CODE constants rather than literal code points, and some of those
            // constants are keys themselves; IEQDrawChar does a single lookup and converts the
            // value as it stands, without following it further.
            SymbolCharTable.Add(EQ_CODE_TIMES, EQ_CODE_MATHEMATICALDOT);
            SymbolCharTable.Add(EQ_CODE_PROPORTIONALTO, 8733);
            SymbolCharTable.Add(EQ_CODE_PARTIALDIFFERENTIAL, 8706);
            SymbolCharTable.Add(EQ_CODE_BULLET, 8226);
            SymbolCharTable.Add(EQ_CODE_DIVIDE, EQ_CODE_RIGHTPARENCONNECTOR);
            SymbolCharTable.Add(EQ_CODE_NOTEQUALTO, 8800);
            SymbolCharTable.Add(EQ_CODE_EQUIVALENCE, 8801);
            SymbolCharTable.Add(EQ_CODE_APPROXIMATELYEQUALTO, 8776);
            SymbolCharTable.Add(EQ_CODE_ELLIPSIS, 8230);
            SymbolCharTable.Add(EQ_CODE_INTEGERNUMBERS, 63718);
            SymbolCharTable.Add(EQ_CODE_MIDDLEARROW, 63719);
            SymbolCharTable.Add(EQ_CODE_CARRIAGERETURN, 8629);
            SymbolCharTable.Add(EQ_CODE_ALEPH, 8501);
            SymbolCharTable.Add(EQ_CODE_FRAKTURI, 8465);
            SymbolCharTable.Add(EQ_CODE_FRAKTURR, 8476);
            SymbolCharTable.Add(EQ_CODE_WEIERSTRASS, 8472);
            SymbolCharTable.Add(EQ_CODE_CIRCLEMULTIPLY, 8855);
            SymbolCharTable.Add(EQ_CODE_CIRCLEPLUS, 8853);
            SymbolCharTable.Add(EQ_CODE_EMPTYSET, 8709);
            SymbolCharTable.Add(EQ_CODE_SMALLINTERSECTION, 8745);
            SymbolCharTable.Add(200, 8746);
            SymbolCharTable.Add(EQ_CODE_PROPERSUPERSET, 8835);
            SymbolCharTable.Add(EQ_CODE_SUPERSET, 8839);
            SymbolCharTable.Add(EQ_CODE_NOTSUBSET, 8836);
            SymbolCharTable.Add(EQ_CODE_PROPERSUBSET, 8834);
            SymbolCharTable.Add(EQ_CODE_SUBSET, 8838);
            SymbolCharTable.Add(EQ_CODE_ELEMENTOF, 8712);
            SymbolCharTable.Add(EQ_CODE_NOTANELEMENTOF, 8713);
            SymbolCharTable.Add(EQ_CODE_ANGLE, 8736);
            SymbolCharTable.Add(EQ_CODE_GRADIENT, 8711);
            SymbolCharTable.Add(EQ_CODE_HBAR, EQ_CODE_RIGHTARROW);
            SymbolCharTable.Add(EQ_CODE_LAMBDABAR, EQ_CODE_COPRODUCT);
            SymbolCharTable.Add(EQ_CODE_RHOMBUS, 8485);
            SymbolCharTable.Add(EQ_CODE_PRODUCT, 8719);
            SymbolCharTable.Add(EQ_CODE_PRECEDES, 8730);
            SymbolCharTable.Add(EQ_CODE_MATHEMATICALDOT, 8901);
            SymbolCharTable.Add(216, EQ_CODE_LEFTARROW);
            SymbolCharTable.Add(EQ_CODE_LOGICALAND, 8743);
            SymbolCharTable.Add(EQ_CODE_LOGICALOR, 8744);
            SymbolCharTable.Add(EQ_CODE_BOTHHORZDOUBLEARROW, 8660);
            SymbolCharTable.Add(EQ_CODE_LEFTDOUBLEARROW, 8656);
            SymbolCharTable.Add(EQ_CODE_UPDOUBLEARROW, 8657);
            SymbolCharTable.Add(EQ_CODE_RIGHTDOUBLEARROW, 8658);
            SymbolCharTable.Add(EQ_CODE_DOWNDOUBLEARROW, 8659);
            SymbolCharTable.Add(EQ_CODE_LOZENGE, 9674);
            SymbolCharTable.Add(EQ_CODE_LEFTANGLEBRACKET, 12296);
            SymbolCharTable.Add(EQ_CODE_UPDOWNARROW, 8597);
            SymbolCharTable.Add(EQ_CODE_UPDOWNDOUBLEARROW, 8661);
            SymbolCharTable.Add(EQ_CODE_MAPSTO, 8614);
            SymbolCharTable.Add(EQ_CODE_SUMMATION, 8721);
            SymbolCharTable.Add(EQ_CODE_LEFTPARENTOP, 63640);
            SymbolCharTable.Add(EQ_CODE_LEFTPARENCONNECTOR, 63641);
            SymbolCharTable.Add(EQ_CODE_LEFTPARENBOTTOM, 63642);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACKETTOP, 63691);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACKETCONNECTOR, 63692);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACKETBOTTOM, 63693);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACETOP, 63723);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACEMIDDLE, 63724);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACEBOTTOM, 63725);
            SymbolCharTable.Add(EQ_CODE_LEFTBRACECONNECTOR, 63732);
            SymbolCharTable.Add(EQ_CODE_SINCE, 63743);
            SymbolCharTable.Add(EQ_CODE_RIGHTANGLEBRACKET, 12297);
            SymbolCharTable.Add(EQ_CODE_INTEGRAL, 8747);
            SymbolCharTable.Add(EQ_CODE_INTEGRALTOP, 8992);
            SymbolCharTable.Add(EQ_CODE_INTEGRALCONNECTOR, 9134);
            SymbolCharTable.Add(EQ_CODE_INTEGRALBOTTOM, 8993);
            SymbolCharTable.Add(EQ_CODE_RIGHTPARENTOP, 63641);
            SymbolCharTable.Add(EQ_CODE_RIGHTPARENCONNECTOR, 63642);
            SymbolCharTable.Add(EQ_CODE_RIGHTPARENBOTTOM, 63643);
            SymbolCharTable.Add(EQ_CODE_RIGHTBRACKETTOP, 63693);
            SymbolCharTable.Add(250, 63694);
            SymbolCharTable.Add(EQ_CODE_RIGHTBRACKETBOTTOM, 63695);
            SymbolCharTable.Add(EQ_CODE_RIGHTBRACETOP, 63725);
            SymbolCharTable.Add(EQ_CODE_RIGHTBRACEMIDDLE, 63726);
            SymbolCharTable.Add(EQ_CODE_RIGHTBRACEBOTTOM, 63727);
        }



        /// <summary>
        /// Draw a char.
        /// </summary>
        /// <param name="objEquation"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        private int IEQDrawChar(EquationRecord objEquation, int x, int y, byte text)
        {
            // Draws one equation byte at (x, y) in the current gfont and returns its advance.
            // Bytes 4, 5, 6, 7, 8 and 32 are spacing codes that draw nothing. Other bytes are
            // drawn in black, possibly remapped on Mono and shifted for templates. Every call
            // widens nActualWidth and nActualHeight to cover what it placed.
            int charWidth, charHeight;
            int drawnHeight = 0;
            // The extent of 'M' is the base that the proportional spacing codes below are scaled
            // from.
            charHeight = LOWORD(IEQGetTextExtent(objEquation, 'M'));
            switch (text)
            {
                // Spacing codes share one base, IEQGetSpacingPercentage(charHeight, 14): code 6
                // takes a sixth, 32 a quarter, 7 a third and 8 the whole, so a base of 24 gives 4,
                // 6, 8 and 24. Code 4 has zero width and code 5 uses IEQGetSpacingPoints;
                // IEQCharWidth repeats these same rules.
                case 4:

                    charWidth = 0;

                    break;

                case 5:
                    charWidth = IEQGetSpacingPoints(objEquation, -1);

                    break;

                case 6:
                    charWidth = IEQGetSpacingPercentage(objEquation, charHeight, 14) / 6;

                    break;

                case 32:
                    charWidth = IEQGetSpacingPercentage(objEquation, charHeight, 14) / 4;

                    break;

                case 7:
                    charWidth = IEQGetSpacingPercentage(objEquation, charHeight, 14) / 3;
                    break;

                case 8:
                    charWidth = IEQGetSpacingPercentage(objEquation, charHeight, 14);

                    break;

                default:

                    string strText = string.Empty;
                    char c = (char)text;
                    strText = c.ToString();
                    int cToInt = c;

                    //in Mono env, If the case doesn't match to FSC NWTMaths
                    if (MonoPlatform)
                    {
                        // On Mono the byte is remapped by font name: in FSC Symbol every byte goes
                        // through FSCSymbolCode, in Symbol only bytes present in SymbolCharTable
                        // are replaced, and in any other font or platform the byte is drawn as its
                        // own char.
                        if (gfont.Name.CompareTo("FSC Symbol") == 0)
                        {
                            //Easiest thing would be to convert the int to a Unicode character:
                            strText = char.ConvertFromUtf32(FSCSymbolCode[text]);
                        }
                        //To sync up the Unicode character for those char that are sharing the unicode with FSC Symbol
                        if (gfont.Name.CompareTo("Symbol") == 0 && SymbolCharTable.ContainsKey(cToInt))
                        {
                            //Easiest thing would be to convert the int to a Unicode character:
                            strText = char.ConvertFromUtf32(SymbolCharTable[cToInt]);
                        }
                    }

                    //Adjust X and Y for characters inside template
                    if (_templateType == TemplateType.SubscriptTemplate ||
                        _templateType == TemplateType.FractionTemplate ||
                        _templateType == TemplateType.UnderbarTemplate ||
                        _templateType == TemplateType.ArrowsTemplate)
                        AdjustXNYCoOrdinatesForScbScriptType(ref x, ref y);
                    else
                        objSlotSubscriptType = SubscriptType.UNDEFINED;

                    // Outside Mono the up arrow is drawn from a fixed string instead of its byte
                    // value; its width below is still measured from the byte.
                    if (text == EQ_CODE_UPARROW && !MonoPlatform)
                    {
                        strText = "\uF0AD";
                        objGraphics.DrawString(strText, gfont, new SolidBrush(Color.Black), new PointF(x, y));

                    }
                    else
                    {
                        objGraphics.DrawString(strText, gfont, new SolidBrush(Color.Black), new PointF(x, y));
                    }

                    // Advance and drawn height come from LOWORD and HIWORD of the extent of the
                    // original byte, not of any remapped string.
                    charWidth = LOWORD(IEQGetTextExtent(objEquation, (char)text));
                    drawnHeight = HIWORD(IEQGetTextExtent(objEquation, (char)text));

                    break;
            }

            // The running bounds keep a 5-pixel margin past the furthest character; e.g. x 100 and
            // width 12 raise nActualWidth to at least 117. Spacing codes leave drawnHeight at 0,
            // so they extend the height only to y + 5.
            if (nActualWidth < x + charWidth + 5)
                nActualWidth = x + charWidth + 5;

            if (nActualHeight < y + drawnHeight + 5)
                nActualHeight = y + drawnHeight + 5;

            return charWidth;
        }





        /// <summary>
        /// Shifts the drawing point for a character inside a template, using the shared
        /// _templateType, bTemplateDraw, objSlotSubscriptType and gfont.Size. Only yCoOrdinate ever
        /// changes, and a positive shift moves the character down.
        /// </summary>
        private void AdjustXNYCoOrdinatesForScbScriptType(ref int xCoOrdinate, ref int yCoOrdinate)
        {
            try
            {
                // Arrows templates move text down by one whole font size unless bTemplateDraw is
                // set, and they never reach the subscript shifts below.
                if (_templateType == WPEquation.TemplateType.ArrowsTemplate)
                {
                    if (!bTemplateDraw)
                        yCoOrdinate = yCoOrdinate + (int)gfont.Size;
                    return;
                }

                switch (objSlotSubscriptType)
                {
                    #region 'EQ_SUB_RIGHT,EQ_SUPER_SUB_RIGHT,EQ_LARGE_SUB
                    case SubscriptType.EQ_SUB_RIGHT:
                    case SubscriptType.EQ_SUPER_SUB_RIGHT:
                    case SubscriptType.EQ_LARGE_SUB:
                        // (int)gfont.Size / 3 truncates the size before dividing, while the later
                        // cases divide first. For a size of 12.5 this case gives +4,
                        // EQ_SUPER_RIGHT gives -3, EQ_LARGE_SUPER gives +4 and EQ_LARGE_SUPER_SUB
                        // gives +6.
                        yCoOrdinate = yCoOrdinate + ((int)gfont.Size / 3);
                        break;
                    #endregion


                    #region  'EQ_SUPER_RIGHT
                    // Only the plain right superscript moves up; any subscript type not listed
                    // leaves the point unchanged.
                    case SubscriptType.EQ_SUPER_RIGHT:

                        yCoOrdinate = yCoOrdinate - (int)(gfont.Size / 4);

                        break;
                    #endregion


                    #region 'EQ_LARGE_SUPER
                    case SubscriptType.EQ_LARGE_SUPER:
                        yCoOrdinate = yCoOrdinate + (int)(gfont.Size / 3);
                        break;
                    #endregion


                    #region 'EQ_LARGE_SUPER_SUB
                    case SubscriptType.EQ_LARGE_SUPER_SUB:
                        yCoOrdinate = yCoOrdinate + (int)(gfont.Size / 2);
                        break;
                        #endregion
                }

            }

            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        #region Private function

        /// <summary>
        /// Creates the pen by using penStyle,penSize,penColor.
        /// </summary>
        /// <param name="PenStyle">Style of the pen</param>
        /// <param name="PenSize">Size of the Pen</param>
        /// <param name="PenColor">Color of the Pen</param>
        /// <returns> Pen</returns>
        private Pen CreatePen(DashStyle PenStyle, int PenSize, Color PenColor)
        {
            // Here PenStyle is used to set the how pen will look like
            //example:Solid,dotted,cross etc
            Pen pen = new Pen(PenColor, PenSize);
            // Width is PenSize and DashStyle sets the line pattern; the Pen is created new on each
            // call and handed to the caller.
            pen.DashStyle = PenStyle;
            return pen;
        }

        /// <summary>
        /// Draws a line by using objEquation, x1, y1, x2, y2, xPenSize, yPenSize.
        /// </summary>
        /// <param name="objEquation">Record of place where line is drawn</param>
        /// <param name="x1">First co-ordinate</param>
        /// <param name="y1">First co-ordinate</param>
        /// <param name="x2">Second co-ordinate</param>
        /// <param name="y2">Second co-ordinate</param>
        /// <param name="xPenSize">X Size of the Pen</param>
        /// <param name="yPenSize">Y Size of the pen</param>
        private void IEQDrawLine(EquationRecord objEquation, int x1, int y1, int x2, int y2, int xPenSize, int yPenSize)
        {
            // Draws a solid black line, working like a move-to/line-to pair: MoveExtPoint holds
            // the end of the last line drawn. Passing SHRT_MIN for x1 or y1 starts the line at
            // that stored point instead, so calls can be chained; e.g. (0,0,10,0) followed by
            // (SHRT_MIN,SHRT_MIN,10,10) draws from (10,0) to (10,10). Pen width is the larger of
            // the two pen sizes.
            int size;
            Point ptBgn = new Point(x1, y1);
            Point ptEnd = new Point(x2, y2);

            size = (int)max(xPenSize, yPenSize);
            Pen pen = CreatePen(DashStyle.Solid, size, Color.Black);
            //Start Point(X,Y)
            if (x1 != SHRT_MIN && y1 != SHRT_MIN)
            {
                // Convert  the co-ordinates to point prior to draw
                MoveExtPoint.X = x1;
                MoveExtPoint.Y = y1;

                // Start Point (X1,Y1)
                ptBgn.X = MoveExtPoint.X;
                ptBgn.Y = MoveExtPoint.Y;
            }
            else
            {
                // If value of x1 and y1 are short it will remain same

                ptBgn.X = MoveExtPoint.X;
                ptBgn.Y = MoveExtPoint.Y;
            }
            // Function is used to draw a line
            objGraphics.DrawLine(pen, ptBgn, ptEnd);

            //End Point (X2,Y2)
            MoveExtPoint.X = x2;
            // Storing the end point is what lets the next call with SHRT_MIN continue from here.
            MoveExtPoint.Y = y2;
        }




        /// <summary>
        /// This function is used to recalculate
        /// the height and width of the alignment character.
        /// </summary>
        /// <param name="objEquation">Record of character where evaluation in done</param>
        /// <param name="slotIndex">Index of the character</param>
        private void IEQRecalcAlignmentChar(EquationRecord objEquation, int slotIndex)
        {
            // Places the slot's alignment point at its current right edge and makes the part below
            // the baseline tall enough for alignHeight plus 2. E.g. height 20, baseline 15 and
            // alignHeight 6 give 6 - 5 + 2 = 3, so height becomes 23. A zero or negative delta
            // leaves the height unchanged.
            EquationSlotRecord theSlot = new EquationSlotRecord();

            theSlot = objEquation.slot[slotIndex];

            theSlot.alignPosition = theSlot.width;
            int alignHeight = IEQGetAlignmentSize(objEquation, theSlot.defaultSize);
            int deltaHeight = alignHeight - (theSlot.height - theSlot.baseline) + 2;

            if (deltaHeight > 0)
                theSlot.height += deltaHeight;
        }



        /// <summary>
        /// This function returns next function position.
        /// </summary>
        /// <param name="text">Text of the slot</param>
        /// <param name="position">Position of the slot</param>
        /// <param name="maxLength">Max length of the slot</param>
        /// <param name="functionNameLength">Length of the function name</param>
        /// <returns>List of functions used to represent equation</returns>
        private int IEQGetNextFunctionPosition(byte[] text, int position, int maxLength, ref int functionNameLength)
        {
            // Finds the earliest start of a name from functionName inside text[position, position
            // + maxLength), returns that absolute index and sets functionNameLength. Returns -1
            // with a length of 0 when nothing matches or maxLength is not positive. The loop stops
            // before the last entry of functionName. Because the test uses <=, a later name that
            // starts at the same index replaces an earlier one.
            string TXT;
            int nextFunctionPosition = -1;
            functionNameLength = 0;

            if (maxLength > 0)
            {
                int tmpPos; //position
                int i = 0;
                // The byte just past the range is set to 0 during the search and restored
                // afterwards, so the caller's buffer is unchanged on return; the byte at position
                // + maxLength must exist in text.
                byte existingText = text[position + maxLength];

                text[position + maxLength] = Convert.ToByte('\0'); ;
                string str1 = string.Empty;
                // The search string starts at position, so matches cannot come from
                // earlier text.
                for (int m = position; m < position + maxLength; m++)
                {
                    str1 = str1 + Convert.ToChar(text[m]);
                }
                int functionArrLength = functionName.Length;
                while (i < functionArrLength - 1)
                {
                    TXT = StringFunctions.StrStr(str1, functionName[i]);

                    if (TXT != null)
                    {
                        // The match index is recovered by taking TXT as the rest of str1 from the
                        // match: for str1 'xsin' and TXT 'sin', tmpPos is position + 4 - 3 =
                        // position + 1.
                        tmpPos = position + str1.Length - TXT.Length;
                        if (nextFunctionPosition < 0 || tmpPos <= nextFunctionPosition)
                        {
                            nextFunctionPosition = tmpPos;
                            functionNameLength = Convert.ToString(functionName[i]).Length;
                        }

                    }
                    i++;
                }
                text[position + maxLength] = existingText;
            }
            return nextFunctionPosition;
        }




        /// <summary>
        /// Checks the type of alignment for a character.
        /// </summary>
        /// <param name="alignmentType">Type of alignment</param>
        /// <param name="ch">Character which has to be aligned</param>
        /// <returns>Returns Boolean</returns>
        private bool IsAlignmentChar(int alignmentType, char ch)
        {
            // Alignment type 4 matches only the EQ_CODE_DECIMAL byte, type 3 matches any character
            // in relationalSymbol[0], and every other alignment type returns false.
            bool retValue = false;

            switch (alignmentType)
            {
                case 4:
                    if (System.Convert.ToByte(ch) == EQ_CODE_DECIMAL)
                        retValue = true;
                    break;

                case 3:
                    if (StringFunctions.StrChr(relationalSymbol[0].ToString(), ch) != null)
                        retValue = true;
                    break;


            }//switch
            return retValue;
        }





        /// <summary>
        /// Recalculation of the text 
        /// </summary>
        /// <param name="objEquation">Data of the sub-equation being recalculated</param>
        /// <param name="slotIndex">Index of the sub-equation within the tree</param>
        /// <param name="overrideIndex">Font to use for overrides</param>
        /// <param name="position">position to start recalulcation</param>
        /// <param name="length">Length to recalcualte</param>
        /// <param name="size">size of this tree text</param>
        private void IEQRecalcMathText(EquationRecord objEquation, int slotIndex, int overrideIndex, int position, int length, int size)
        {
            // Measures a math-styled run without drawing. Characters are grouped and fonts chosen
            // exactly as in IEQDrawMathText, and the slot's width, height and baseline grow
            // through IEQGetSpaceWidth and IEQCharWidth. While alignPosition is negative, it also
            // records the centre of the first alignment character it meets.
            EquationSlotRecord theSlot = new EquationSlotRecord();
            EquationPileRecord thePile = new EquationPileRecord();
            EquationFontInfo info = new EquationFontInfo();
            char[] onechr;
            int functionNameLength = 0;
            int functionLengthCheck, nFont, nbrOfChars, l, n;
            int currentPosition = 0;
            bool isAlignmentChar;
            bool lastFontIsSameAsNewFont;
            int nWidth = 0;
            int nHeight = 0;
            byte[] equationText = new byte[length];
            int j1 = position;

            while (j1 < position + length)
            {
                equationText[currentPosition] = objEquation.equationText[j1];
                j1++;
                currentPosition++;
            }

            theSlot = objEquation.slot[slotIndex];
            // The parent pile's alignment type decides which characters count as alignment
            // characters for this slot.
            thePile = objEquation.pile[theSlot.parentPileIndex];

            //check to see if the entire string is a function.
            n = 32767;
            if (overrideIndex == EQ_STYLE_MATH)
                functionLengthCheck = IEQGetNextFunctionPosition(objEquation.equationText, position, length,
                        ref functionNameLength);
            else
            {
                functionNameLength = 0;
                functionLengthCheck = -1;
            }

            while (length != 0)
            {
                isAlignmentChar = false;
                onechr = new char[objEquation.equationText.Length];
                // onechr[0] is the byte at the current source position; it drives the alignment
                // test, the font choice and the first-character measurement.
                onechr[0] = Convert.ToChar(objEquation.equationText[position]);  //get the first character to work with

                //functions list contain a predefined list of math functions to look for
                if (position == functionLengthCheck)
                {
                    nFont = -2;
                    nbrOfChars = functionNameLength;
                    functionLengthCheck = IEQGetNextFunctionPosition(objEquation.equationText, position + nbrOfChars,
                            length - nbrOfChars, ref functionNameLength);
                }
                else
                {
                    nbrOfChars = 1;
                    // Only single characters can be alignment characters, and only while the slot
                    // has no alignment position yet, so the first match in the slot wins.
                    if (theSlot.alignPosition < 0 && IsAlignmentChar(thePile.alignment, onechr[0]))
                        isAlignmentChar = true;

                    nFont = IEQGetOverrideIndex(overrideIndex, onechr[0]);
                }


                if (nFont != n)
                {
                    //set the new font index to size and properties to the info structure.  size is the font size to change to
                    IEQSetFont(objEquation, nFont, size, info, true);
                    n = nFont;
                    lastFontIsSameAsNewFont = false;
                }
                else
                {
                    info.overhang = 0;
                    lastFontIsSameAsNewFont = true;
                }


                if (nbrOfChars > 1)// drawing spaces inside MathText uses Sml Space Option for spaces
                    l = 8;
                else
                    l = 0;

                // Space width is added with the same arguments as the drawing path, 8 for function
                // names and 0 otherwise.
                theSlot.width = theSlot.width + IEQGetSpaceWidth(objEquation, slotIndex, position, l);
                if (position == theSlot.beginPosition)
                {
                    string TXT = onechr[0].ToString();
                    MeasureDisplayStringWidth(TXT, ref nWidth, ref nHeight);
                    if (nWidth < 0)
                        theSlot.width += -nWidth;
                }


                currentPosition = 0;
                for (; currentPosition < nbrOfChars; currentPosition++)
                {
                    // The flag passed to IEQCharWidth is 4 for every character but the last of a
                    // group, so a three-letter function name passes 4, 4, 0 and a single character
                    // passes 0.
                    if (currentPosition < nbrOfChars - 1)// drawing spaces inside MathText uses Sml Space Option for spaces
                        l = 4;
                    else
                        l = 0;

                    if (info.overhang > 0)
                    {
                        if (currentPosition > 0 || lastFontIsSameAsNewFont)
                        {
                            theSlot.width = theSlot.width - info.overhang;
                        }

                    }

                    int nCharWidth = IEQCharWidth(objEquation, objEquation.equationText[position], theSlot, info, l);
                    // The alignment point is the centre of the alignment character: with width 30
                    // before a character 10 wide it becomes 35.
                    if (isAlignmentChar) theSlot.alignPosition = theSlot.width + nCharWidth / 2;

                    theSlot.width += nCharWidth;
                    position = position + 1;
                    length = length - 1;
                }//for j
            }//while
        }

        /// <summary>
        /// Gets character width.
        /// </summary>
        /// <param name="objEquation">Record of Equation where calculations are done</param>
        /// <param name="text">Length of the Text</param>
        /// <param name="theSlot">Slot in which the text is to be entered</param>
        /// <param name="info">Info about equation</param>
        /// <param name="flags">Flags</param>
        /// <returns>character width</returns>
        private int IEQCharWidth(EquationRecord objEquation, byte text, EquationSlotRecord theSlot, EquationFontInfo info, int flags)
        {
            // Returns the advance of one byte, using the same spacing-code rules as IEQDrawChar so
            // measured and drawn widths agree. For ordinary bytes it also enlarges theSlot to hold
            // the character's ascent and descent when a slot is given; with a null slot only the
            // width is measured.
            int ascent = 0;
            int descent = 0;
            int width, shiftAscent, shiftBelow;
            int height;
            int nAbc = 0;
            height = LOWORD(IEQGetTextExtent(objEquation, 'M'));
            switch (text)
            {
                case 4:


                    width = 0;

                    break;

                case 5:
                    width = IEQGetSpacingPoints(objEquation, -1);

                    break;

                case 6:
                    width = IEQGetSpacingPercentage(objEquation, height, 14) / 6;

                    break;

                case 32:
                    width = IEQGetSpacingPercentage(objEquation, height, 14) / 4;
                    break;

                case 7:
                    width = IEQGetSpacingPercentage(objEquation, height, 14) / 3;
                    break;

                case 8:
                    width = IEQGetSpacingPercentage(objEquation, height, 14);
                    break;

                default:
                    width = LOWORD(IEQGetTextExtent(objEquation, Convert.ToChar(text)));

                    //we need to make sure the slot height is updated to reflect the highest character so far
                    if (theSlot != null)
                    {
                        // The new baseline is the larger of the old baseline and ascent + 1, and
                        // the part below it is the larger of the old below-baseline height and 1 -
                        // descent. E.g. baseline 10, height 14, ascent 12 and descent -3 give
                        // baseline 13 and height 13 + 4 = 17, so the slot never shrinks.
                        IEQGetMetrics(objEquation, 1, System.Convert.ToString(text), ref ascent, ref descent, ref nAbc, null, info, glf);
                        shiftAscent = ascent + 1;
                        shiftBelow = -descent + 1;
                        shiftAscent = System.Convert.ToInt32(max(theSlot.baseline, shiftAscent));
                        shiftBelow = System.Convert.ToInt32(max(theSlot.height - theSlot.baseline, shiftBelow));
                        theSlot.height = shiftAscent + shiftBelow;
                        theSlot.baseline = shiftAscent;
                    }
                    break;

            }//switch
            return width;
        }
        #endregion Private Func
    }//WPEq
}//NameSpace
#endregion SCORE
