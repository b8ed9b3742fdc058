/*
 * Turns a press on one of four English keyboard pages into one CrossPlatformKeyCode and asks the
 * resolved IInputAutomationManager to synthesize that keystroke. HandleButton is the only public
 * entry. It starts from CrossPlatformKeyCode.Null and runs a chain of lookups, each guarded by a
 * still-Null check, so the first stage that matches wins: a digit row shared by all four pages,
 * two stages shared by pairs of pages, then one table per page. The LanguageCode property is the
 * only instance state. It swaps four letters on the upper page and, on the numbers page, picks the
 * helper that maps accented characters.
 */
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Configuration;
using static garviNo.Device.ControlMap;

namespace Lightwave.Core
{
    /// <summary>
    /// Handles lightwave keyboard button presses.
    /// </summary>
    public class KeyboardLayout
    {
        #region Constructors

        /// <summary>
        /// Every instance starts as English. Until a caller sets LanguageCode, the upper page uses
        /// the non-French letter branches, and the numbers page has no helper, so it yields only
        /// the shared digit and punctuation keys.
        /// </summary>
        public KeyboardLayout()
        {
            // Inside this class the bare name LanguageCode means the string property, so the
            // static class of code strings has to be reached through the namespace-qualified
            // Core.LanguageCode.
            LanguageCode = Core.LanguageCode.ENGLISH;
        }

        #endregion

        ///<summary>
        /// Holds the instance of the package log.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(KeyboardLayout));

        #region Public Properties

        /// <summary>
        /// Get/Set the language code
        /// </summary>
        public string LanguageCode { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Handles a button click
        /// </summary>
        /// <param name="pageId">The page the button was clicked on</param>
        /// <param name="buttonId">The id of the button clicked</param>
        /// <param name="isWithShift">True if the shift key is currently depressed, false otherwise</param>
        public void HandleButton(PageId pageId, ushort buttonId, bool isWithShift)
        {
            // Every press is logged before any mapping is tried, including presses that end
            // unmapped, so this debug line comes before the error logged further down.
            log.Debug("pageId [" + pageId + "] buttonId [" + buttonId + "] shift [" + isWithShift + "]");
            // Null is the "nothing found yet" marker. Every later stage runs only while the value
            // is still Null, and the final check uses it to decide between sending a keystroke and
            // logging an error.
            CrossPlatformKeyCode representingKey = CrossPlatformKeyCode.Null;

            //english:
            if (pageId == PageId.EnglishLowerLayout || pageId == PageId.EnglishUpperLayout || pageId == PageId.EnglishLowerNumbersLayout || pageId == PageId.EnglishLowerSymbolsLayout)
            {
                // Ids 10 through 18 map in order to One through Nine, and 29 maps to Zero; for
                // example, 14 gives Five. This stage runs first for all four English pages, so on
                // those pages these ids give digits ahead of any per-page table.
                if (buttonId == 10)
                {
                    representingKey = CrossPlatformKeyCode.One;
                }
                else if (buttonId == 16)
                {
                    representingKey = CrossPlatformKeyCode.Seven;
                }
                else if (buttonId == 14)
                {
                    representingKey = CrossPlatformKeyCode.Five;
                }
                else if (buttonId == 15)
                {
                    representingKey = CrossPlatformKeyCode.Six;
                }
                else if (buttonId == 13)
                {
                    representingKey = CrossPlatformKeyCode.Four;
                }
                else if (buttonId == 29)
                {
                    representingKey = CrossPlatformKeyCode.Zero;
                }
                else if (buttonId == 12)
                {
                    representingKey = CrossPlatformKeyCode.Three;
                }
                else if (buttonId == 11)
                {
                    representingKey = CrossPlatformKeyCode.Two;
                }
                else if (buttonId == 18)
                {
                    representingKey = CrossPlatformKeyCode.Nine;
                }
                else if (buttonId == 17)
                {
                    representingKey = CrossPlatformKeyCode.Eight;
                }

                // The second stage applies only to the upper and numbers pages: 50 gives
                // CloseParen, 51 gives QuestionMark and 54 gives ExclamationPoint. On the other
                // two pages these ids stay Null here and reach their own tables; for example, 54
                // on the symbols page gives GreaterThan.
                if (representingKey == CrossPlatformKeyCode.Null)
                {
                    if (pageId == PageId.EnglishUpperLayout || pageId == PageId.EnglishLowerNumbersLayout)
                    {
                        if (buttonId == 50)
                        {
                            representingKey = CrossPlatformKeyCode.CloseParen;
                        }
                        else if (buttonId == 51)
                        {
                            representingKey = CrossPlatformKeyCode.QuestionMark;
                        }
                        else if (buttonId == 54)
                        {
                            representingKey = CrossPlatformKeyCode.ExclamationPoint;
                        }
                    }
                }

                // The third stage applies only to the upper and symbols pages. It runs after the
                // second stage, so on the upper page 50, 51 and 54 have already been taken.
                if (representingKey == CrossPlatformKeyCode.Null)
                {
                    if (pageId == PageId.EnglishUpperLayout || pageId == PageId.EnglishLowerSymbolsLayout)
                    {
                        // The enclosing test admits only the upper and symbols pages, so excluding
                        // the symbols page here means Equals (48) and Plus (49) come only from the
                        // upper page. On the symbols page, 48 and 49 fall through to Caret and At
                        // in its own table.
                        if (pageId != PageId.EnglishLowerSymbolsLayout && buttonId == 48)
                        {
                            representingKey = CrossPlatformKeyCode.Equals;
                        }
                        else if (pageId != PageId.EnglishLowerSymbolsLayout && buttonId == 49)
                        {
                            representingKey = CrossPlatformKeyCode.Plus;
                        }
                        else if ((pageId == PageId.EnglishUpperLayout && buttonId == 52)
                              || (pageId == PageId.EnglishLowerSymbolsLayout && buttonId == 55))
                        {
                            representingKey = CrossPlatformKeyCode.Tilda;
                        }
                        else if (buttonId == 39)
                        {
                            representingKey = CrossPlatformKeyCode.Backspace;
                        }
                    }
                }
            }

            // The per-page stage runs for any pageId. Only the four English page ids have a
            // branch, so a press from any other page stays Null and ends in the error log.
            if (representingKey == CrossPlatformKeyCode.Null)
            {
                if (pageId == PageId.EnglishUpperLayout)
                {
                    if (buttonId == 30)
                    {
                        // When LanguageCode equals FRENCH, four upper-page letters are swapped. Id
                        // 30 gives Q instead of A, 19 gives A instead of Q, 20 gives Z instead of
                        // W, and 41 gives W instead of Z. Every other code string, including an
                        // unknown one, takes the else branches.
                        if (LanguageCode == Core.LanguageCode.FRENCH)
                        {
                            representingKey = CrossPlatformKeyCode.Q;
                        }
                        else
                        {
                            representingKey = CrossPlatformKeyCode.A;
                        }
                    }
                    else if (buttonId == 45)
                    {
                        representingKey = CrossPlatformKeyCode.B;
                    }
                    else if (buttonId == 43)
                    {
                        representingKey = CrossPlatformKeyCode.C;
                    }
                    else if (buttonId == 32)
                    {
                        representingKey = CrossPlatformKeyCode.D;
                    }
                    else if (buttonId == 21)
                    {
                        representingKey = CrossPlatformKeyCode.E;
                    }
                    else if (buttonId == 33)
                    {
                        representingKey = CrossPlatformKeyCode.F;
                    }
                    else if (buttonId == 34)
                    {
                        representingKey = CrossPlatformKeyCode.G;
                    }
                    else if (buttonId == 35)
                    {
                        representingKey = CrossPlatformKeyCode.H;
                    }
                    else if (buttonId == 26)
                    {
                        representingKey = CrossPlatformKeyCode.I;
                    }
                    else if (buttonId == 36)
                    {
                        representingKey = CrossPlatformKeyCode.J;
                    }
                    else if (buttonId == 37)
                    {
                        representingKey = CrossPlatformKeyCode.K;
                    }
                    else if (buttonId == 38)
                    {
                        representingKey = CrossPlatformKeyCode.L;
                    }
                    else if (buttonId == 47)
                    {
                        representingKey = CrossPlatformKeyCode.M;
                    }
                    else if (buttonId == 46)
                    {
                        representingKey = CrossPlatformKeyCode.N;
                    }
                    else if (buttonId == 27)
                    {
                        representingKey = CrossPlatformKeyCode.O;
                    }
                    else if (buttonId == 28)
                    {
                        representingKey = CrossPlatformKeyCode.P;
                    }
                    else if (buttonId == 19)
                    {
                        if (LanguageCode == Core.LanguageCode.FRENCH)
                        {
                            representingKey = CrossPlatformKeyCode.A;
                        }
                        else
                        {
                            representingKey = CrossPlatformKeyCode.Q;
                        }
                    }
                    else if (buttonId == 22)
                    {
                        representingKey = CrossPlatformKeyCode.R;
                    }
                    else if (buttonId == 31)
                    {
                        representingKey = CrossPlatformKeyCode.S;
                    }
                    else if (buttonId == 23)
                    {
                        representingKey = CrossPlatformKeyCode.T;
                    }
                    else if (buttonId == 25)
                    {
                        representingKey = CrossPlatformKeyCode.U;
                    }
                    else if (buttonId == 44)
                    {
                        representingKey = CrossPlatformKeyCode.V;
                    }
                    else if (buttonId == 20)
                    {
                        if (LanguageCode == Core.LanguageCode.FRENCH)
                        {
                            representingKey = CrossPlatformKeyCode.Z;
                        }
                        else
                        {
                            representingKey = CrossPlatformKeyCode.W;
                        }
                    }
                    else if (buttonId == 42)
                    {
                        representingKey = CrossPlatformKeyCode.X;
                    }
                    else if (buttonId == 24)
                    {
                        representingKey = CrossPlatformKeyCode.Y;
                    }
                    else if (buttonId == 41)
                    {
                        if (LanguageCode == Core.LanguageCode.FRENCH)
                        {
                            representingKey = CrossPlatformKeyCode.W;
                        }
                        else
                        {
                            representingKey = CrossPlatformKeyCode.Z;
                        }
                    }
                    else if (buttonId == 55)
                    {
                        // Reachable on the upper page because the earlier Tilda branch needs id 52
                        // there, not 55.
                        representingKey = CrossPlatformKeyCode.Semicolon;
                    }
                }
                else if (pageId == PageId.EnglishLowerSymbolsLayout)
                {
                    // The symbols page table only sees ids the shared stages left Null. Those
                    // stages give this page the digit row, Tilda at 55 and Backspace at 39. The
                    // ids listed here cover the remaining symbols, including Caret at 48 and At at
                    // 49.
                    if (buttonId == 34)
                    {
                        representingKey = CrossPlatformKeyCode.Colon;
                    }
                    else if (buttonId == 29)
                    {
                        representingKey = CrossPlatformKeyCode.Zero;
                    }
                    else if (buttonId == 43)
                    {
                        representingKey = CrossPlatformKeyCode.LessThan;
                    }
                    else if (buttonId == 30)
                    {
                        representingKey = CrossPlatformKeyCode.CloseCurlyBrace;
                    }
                    else if (buttonId == 33)
                    {
                        representingKey = CrossPlatformKeyCode.Bar;
                    }
                    else if (buttonId == 53)
                    {
                        representingKey = CrossPlatformKeyCode.Dash;
                    }
                    else if (buttonId == 23)
                    {
                        representingKey = CrossPlatformKeyCode.CloseBracket;
                    }
                    else if (buttonId == 45)
                    {
                        representingKey = CrossPlatformKeyCode.LessThanOrEqual;
                    }
                    else if (buttonId == 41)
                    {
                        representingKey = CrossPlatformKeyCode.Underline;
                    }
                    else if (buttonId == 44)
                    {
                        representingKey = CrossPlatformKeyCode.GreaterThanOrEqual;
                    }
                    else if (buttonId == 20)
                    {
                        representingKey = CrossPlatformKeyCode.OpenBracket;
                    }
                    else if (buttonId == 22)
                    {
                        representingKey = CrossPlatformKeyCode.OpenCurlyBrace;
                    }
                    else if (buttonId == 58)
                    {
                        representingKey = CrossPlatformKeyCode.NotEqual;
                    }
                    else if (buttonId == 47)
                    {
                        representingKey = CrossPlatformKeyCode.PoundSign;
                    }
                    else if (buttonId == 48)
                    {
                        representingKey = CrossPlatformKeyCode.Caret;
                    }
                    else if (buttonId == 49)
                    {
                        representingKey = CrossPlatformKeyCode.At;
                    }
                    else if (buttonId == 36)
                    {
                        representingKey = CrossPlatformKeyCode.Dollar;
                    }
                    else if (buttonId == 37)
                    {
                        representingKey = CrossPlatformKeyCode.Percent;
                    }
                    else if (buttonId == 38)
                    {
                        representingKey = CrossPlatformKeyCode.Ampersand;
                    }
                    else if (buttonId == 25)
                    {
                        representingKey = CrossPlatformKeyCode.Times;
                    }
                    else if (buttonId == 26)
                    {
                        representingKey = CrossPlatformKeyCode.Backslash;
                    }
                    else if (buttonId == 27)
                    {
                        representingKey = CrossPlatformKeyCode.ForwardSlash;
                    }
                    else if (buttonId == 59)
                    {
                        representingKey = CrossPlatformKeyCode.Divide;
                    }
                    else if (buttonId == 32)
                    {
                        representingKey = CrossPlatformKeyCode.Comma;
                    }
                    else if (buttonId == 19)
                    {
                        representingKey = CrossPlatformKeyCode.Acute;
                    }
                    else if (buttonId == 31)
                    {
                        representingKey = CrossPlatformKeyCode.Period;
                    }
                    else if (buttonId == 54)
                    {
                        representingKey = CrossPlatformKeyCode.GreaterThan;
                    }
                    else if (buttonId == 42)
                    {
                        representingKey = CrossPlatformKeyCode.OpenParen;
                    }
                    else if (buttonId == 21)
                    {
                        representingKey = CrossPlatformKeyCode.Plus;
                    }
                    else if (buttonId == 52)
                    {
                        representingKey = CrossPlatformKeyCode.Apostrophe;
                    }
                }
                else if (pageId == PageId.EnglishLowerLayout)
                {
                    // The lower page takes part only in the digit stage, so ids 39 and 50 to 54
                    // have entries here. For example, 39 gives Registered, 50 gives AtSign and 54
                    // gives OneQuarter. Id 99 is listed only on this page.
                    if (buttonId == 27)
                    {
                        representingKey = CrossPlatformKeyCode.Yen;
                    }
                    else if (buttonId == 39)
                    {
                        representingKey = CrossPlatformKeyCode.Registered;
                    }
                    else if (buttonId == 22)
                    {
                        representingKey = CrossPlatformKeyCode.Semicolon;
                    }
                    else if (buttonId == 47)
                    {
                        representingKey = CrossPlatformKeyCode.Bullet;
                    }
                    else if (buttonId == 29)
                    {
                        representingKey = CrossPlatformKeyCode.Zero;
                    }
                    else if (buttonId == 19)
                    {
                        representingKey = CrossPlatformKeyCode.Degree;
                    }
                    else if (buttonId == 99)
                    {
                        representingKey = CrossPlatformKeyCode.PerMille;
                    }
                    else if (buttonId == 26)
                    {
                        representingKey = CrossPlatformKeyCode.LessThan;
                    }
                    else if (buttonId == 37)
                    {
                        representingKey = CrossPlatformKeyCode.Under;
                    }
                    else if (buttonId == 44)
                    {
                        representingKey = CrossPlatformKeyCode.CloseCurlyBrace;
                    }
                    else if (buttonId == 33)
                    {
                        representingKey = CrossPlatformKeyCode.OpenBracket;
                    }
                    else if (buttonId == 24)
                    {
                        representingKey = CrossPlatformKeyCode.Bar;
                    }
                    else if (buttonId == 48)
                    {
                        representingKey = CrossPlatformKeyCode.Dash;
                    }
                    else if (buttonId == 35)
                    {
                        representingKey = CrossPlatformKeyCode.CloseBracket;
                    }
                    else if (buttonId == 21)
                    {
                        representingKey = CrossPlatformKeyCode.Euro;
                    }
                    else if (buttonId == 42)
                    {
                        representingKey = CrossPlatformKeyCode.LessThanOrEqual;
                    }
                    else if (buttonId == 54)
                    {
                        representingKey = CrossPlatformKeyCode.OneQuarter;
                    }
                    else if (buttonId == 23)
                    {
                        representingKey = CrossPlatformKeyCode.PoundSterling;
                    }
                    else if (buttonId == 30)
                    {
                        representingKey = CrossPlatformKeyCode.Underline;
                    }
                    else if (buttonId == 41)
                    {
                        representingKey = CrossPlatformKeyCode.GreaterThanOrEqual;
                    }
                    else if (buttonId == 55)
                    {
                        representingKey = CrossPlatformKeyCode.ThreeQuarters;
                    }
                    else if (buttonId == 58)
                    {
                        representingKey = CrossPlatformKeyCode.Infinity;
                    }
                    else if (buttonId == 25)
                    {
                        representingKey = CrossPlatformKeyCode.Comma;
                    }
                    else if (buttonId == 43)
                    {
                        representingKey = CrossPlatformKeyCode.Equals;
                    }
                    else if (buttonId == 36)
                    {
                        representingKey = CrossPlatformKeyCode.Section;
                    }
                    else if (buttonId == 34)
                    {
                        representingKey = CrossPlatformKeyCode.Acute;
                    }
                    else if (buttonId == 49)
                    {
                        representingKey = CrossPlatformKeyCode.GreaterThan;
                    }
                    else if (buttonId == 45)
                    {
                        representingKey = CrossPlatformKeyCode.PlusMinus;
                    }
                    else if (buttonId == 40)
                    {
                        representingKey = CrossPlatformKeyCode.Trademark;
                    }
                    else if (buttonId == 31)
                    {
                        representingKey = CrossPlatformKeyCode.OpenParen;
                    }
                    else if (buttonId == 38)
                    {
                        representingKey = CrossPlatformKeyCode.Copyright;
                    }
                    else if (buttonId == 56)
                    {
                        representingKey = CrossPlatformKeyCode.BackTic;
                    }
                    else if (buttonId == 46)
                    {
                        representingKey = CrossPlatformKeyCode.Plus;
                    }
                    else if (buttonId == 51)
                    {
                        representingKey = CrossPlatformKeyCode.Asterisk;
                    }
                    else if (buttonId == 50)
                    {
                        representingKey = CrossPlatformKeyCode.AtSign;
                    }
                    else if (buttonId == 28)
                    {
                        representingKey = CrossPlatformKeyCode.Ellipsis;
                    }
                    else if (buttonId == 52)
                    {
                        representingKey = CrossPlatformKeyCode.DoubleQuote;
                    }
                    else if (buttonId == 20)
                    {
                        representingKey = CrossPlatformKeyCode.Colon;
                    }
                    else if (buttonId == 32)
                    {
                        representingKey = CrossPlatformKeyCode.Cent;
                    }
                    else if (buttonId == 59)
                    {
                        representingKey = CrossPlatformKeyCode.Dagger;
                    }
                    else if (buttonId == 53)
                    {
                        representingKey = CrossPlatformKeyCode.OneHalf;
                    }
                }
                else if (pageId == PageId.EnglishLowerNumbersLayout)
                {
                    //international:
                    if (LanguageCode == Core.LanguageCode.FRENCH)
                    {
                        // The numbers page has no table of its own beyond the digit stage and the
                        // 50/51/54 stage. The rest is left to one helper chosen by exact string
                        // match on LanguageCode. With ENGLISH or any unlisted code, no helper
                        // runs, so other ids such as 39 stay Null and are logged as unhandled.
                        representingKey = HandleFrenchInternationalKeyboard(buttonId, isWithShift);
                    }
                    else if (LanguageCode == Core.LanguageCode.ITALIAN)
                    {
                        representingKey = HandleItalianInternationalKeyboard(buttonId, isWithShift);
                    }
                    else if (LanguageCode == Core.LanguageCode.SPANISH)
                    {
                        representingKey = HandleSpanishInternationalKeyboard(buttonId, isWithShift);
                    }
                    else if (LanguageCode == Core.LanguageCode.GERMAN)
                    {
                        representingKey = HandleGermanInternationalKeyboard(buttonId, isWithShift);
                    }
                }
            }

            // Any combination no stage matched (unknown page, unknown id, or a numbers-page id
            // with no helper for the language) is only logged. No keystroke is sent.
            if (representingKey == CrossPlatformKeyCode.Null)
            {
                log.Error("Unhandled keyboard key sent to desktop");
            }
            else
            {
                // The manager is resolved from the container on each mapped press and not kept, so
                // it must be registered before the first button that maps to a key.
                IInputAutomationManager manager = ApplicationContainer.Instance.ResolveConcrete<IInputAutomationManager>();
                // isWithShift is forwarded unchanged on every path. On the numbers page the
                // helpers have already used it to choose an upper- or lower-case code, so shift
                // reaches the synthesizer both in the chosen code and as the flag.
                manager.SynthesizeKeystroke(representingKey, isWithShift);
            }
        }

        /// <summary>
        /// Maps numbers-page ids for French. Ids 39 and 52 give Backspace and Tilda. Each id from
        /// 19 to 35, except 29, gives a pair of characters chosen by shift. Any other id returns
        /// Null, which HandleButton logs as unhandled.
        /// </summary>
        private CrossPlatformKeyCode HandleFrenchInternationalKeyboard(ushort buttonId, bool isWithShift)
        {
            CrossPlatformKeyCode representingKey = CrossPlatformKeyCode.Null;

            // Ids 39 and 52 mean Backspace and Tilda in all four language helpers and ignore
            // shift. This keeps those two keys working on the numbers page, which the shared third
            // stage does not cover.
            if (buttonId == 39)
            {
                representingKey = CrossPlatformKeyCode.Backspace;
            }
            else if (buttonId == 52)
            {
                representingKey = CrossPlatformKeyCode.Tilda;
            }
            else if (buttonId == 19)
            {
                // Shift picks the upper-case form of the pair. For example, 19 with shift gives
                // UpperAGrave, and without shift gives LowerAGrave. The same pattern holds for
                // every paired id below.
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperAGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerAGrave;
                }
            }
            else if (buttonId == 20)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperACircumflex;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerACircumflex;
                }
            }
            else if (buttonId == 21)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperAUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerAUmlaut;
                }
            }
            else if (buttonId == 22)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperEGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerEGrave;
                }
            }
            else if (buttonId == 23)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperEAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerEAcute;
                }
            }
            else if (buttonId == 24)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperECircumflex;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerECircumflex;
                }
            }
            else if (buttonId == 25)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperEUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerEUmlaut;
                }
            }
            else if (buttonId == 26)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperIGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerIGrave;
                }
            }
            else if (buttonId == 27)
            {
                // Id 27 is a pair of two different marks rather than two cases: with shift it
                // gives RightGuillemet, without shift LeftGuillemet.
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.RightGuillemet;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LeftGuillemet;
                }
            }
            else if (buttonId == 28)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperICircumflex;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerICircumflex;
                }
            }
            else if (buttonId == 30)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperOCircumflex;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerOCircumflex;
                }
            }
            else if (buttonId == 31)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUGrave;
                }
            }
            else if(buttonId == 32)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUCircumflex;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUCircumflex;
                }
            }
            else if(buttonId == 33)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUUmlaut;
                }
            }
            else if(buttonId == 34)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperIUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerIUmlaut;
                }
            }
            else if(buttonId == 35)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperCCedilla;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerCCedilla;
                }
            }

            // Stays Null when no branch matched, for example id 29 or 36.
            return representingKey;
        }

        /// <summary>
        /// Maps numbers-page ids for Italian. Ids 39 and 52 give Backspace and Tilda, and ids 19 to
        /// 25 give accented vowel pairs picked by shift. For example, 22 gives UpperOGrave with
        /// shift and LowerOGrave without. Any other id returns Null.
        /// </summary>
        private CrossPlatformKeyCode HandleItalianInternationalKeyboard(ushort buttonId, bool isWithShift)
        {
            CrossPlatformKeyCode representingKey = CrossPlatformKeyCode.Null;

            if (buttonId == 39)
            {
                representingKey = CrossPlatformKeyCode.Backspace;
            }
            else if (buttonId == 52)
            {
                representingKey = CrossPlatformKeyCode.Tilda;
            }
            else if (buttonId == 19)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperAGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerAGrave;
                }
            }
            else if (buttonId == 20)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperEGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerEGrave;
                }
            }
            else if (buttonId == 21)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperEAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerEAcute;
                }
            }
            else if (buttonId == 22)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperOGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerOGrave;
                }
            }
            else if (buttonId == 23)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperIGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerIGrave;
                }
            }
            else if (buttonId == 24)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperOAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerOAcute;
                }
            }
            else if (buttonId == 25)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUGrave;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUGrave;
                }
            }
            // Null for ids outside 19 to 25, 39 and 52. On the numbers page, ids 50, 51 and 54 are
            // already mapped by HandleButton before this helper is called.
            return representingKey;
        }

        /// <summary>
        /// Maps numbers-page ids for Spanish. Ids 39 and 52 give Backspace and Tilda, and ids 19 to
        /// 27 each give a pair picked by shift. For example, 22 gives UpperNTilde with shift and
        /// LowerNTilde without. Any other id returns Null.
        /// </summary>
        private CrossPlatformKeyCode HandleSpanishInternationalKeyboard(ushort buttonId, bool isWithShift)
        {
            CrossPlatformKeyCode representingKey = CrossPlatformKeyCode.Null;

            if (buttonId == 39)
            {
                representingKey = CrossPlatformKeyCode.Backspace;
            }
            else if (buttonId == 52)
            {
                representingKey = CrossPlatformKeyCode.Tilda;
            }
            else if (buttonId == 19)    
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperAAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerAAcute;
                }
            }
            else if (buttonId == 20)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperEAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerEAcute;
                }
            }
            else if (buttonId == 21)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperIAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerIAcute;
                }
            }
            else if (buttonId == 22)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperNTilde;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerNTilde;
                }
            }
            else if (buttonId == 23)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperOAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerOAcute;
                }
            }
            else if (buttonId == 24)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUUmlaut;
                }
            }
            else if (buttonId == 25)
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUAcute;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUAcute;
                }
            }
            else if (buttonId == 26)
            {
                if (isWithShift)
                {
                    // With shift, id 26 gives the inverted question mark, and without shift the
                    // inverted exclamation mark. This is a pair of two marks, not two cases of one
                    // letter.
                    representingKey = CrossPlatformKeyCode.InvertedQuestionMark;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.InvertedExclamationMark;
                }
            }
            else if (buttonId == 27)
            {
                if (isWithShift)
                {
                    // Same guillemet pairing as the French helper: right with shift, left without.
                    representingKey = CrossPlatformKeyCode.RightGuillemet;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LeftGuillemet;
                }
            }
            // Null for ids outside 19 to 27, 39 and 52, which HandleButton then logs as unhandled.
            return representingKey;
        }

        /// <summary>
        /// Maps numbers-page ids for German. Ids 39 and 52 give Backspace and Tilda. Ids 19, 20 and
        /// 21 give the A, O and U umlaut pairs picked by shift, and 22 gives SharpS. Any other id
        /// returns Null.
        /// </summary>
        private CrossPlatformKeyCode HandleGermanInternationalKeyboard(ushort buttonId, bool isWithShift)
        {
            CrossPlatformKeyCode representingKey = CrossPlatformKeyCode.Null;

            if (buttonId == 39)
            {
                representingKey = CrossPlatformKeyCode.Backspace;
            }
            else if (buttonId == 52)
            {
                representingKey = CrossPlatformKeyCode.Tilda;
            }
            else if (buttonId == 19)    
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperAUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerAUmlaut;
                }
            }
            else if (buttonId == 20)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperOUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerOUmlaut;
                }
            }
            else if (buttonId == 21)   
            {
                if (isWithShift)
                {
                    representingKey = CrossPlatformKeyCode.UpperUUmlaut;
                }
                else
                {
                    representingKey = CrossPlatformKeyCode.LowerUUmlaut;
                }
            }
            else if (buttonId == 22)   
            {
                // SharpS is chosen whatever the shift state. HandleButton still passes isWithShift
                // to SynthesizeKeystroke alongside it.
                representingKey = CrossPlatformKeyCode.SharpS;
            }
            // Only ids 19 to 22, 39 and 52 produce a key here.
            return representingKey;
        }

        #endregion
    }

    /// <summary>
    /// Holds the language code strings that KeyboardLayout.LanguageCode is compared against, plus
    /// integer codes that convert to those strings. The comparisons use C# string equality, which
    /// compares contents ordinally and is case-sensitive. An equal string built elsewhere therefore
    /// matches, but a different casing falls through to the English behaviour.
    /// </summary>
    public static class LanguageCode
    {
        /// <summary>
        /// These are public static fields, not constants, so HandleButton compares against their
        /// current values at the time of each press.
        /// </summary>
        public static string GERMAN = "deDE";
        public static string ENGLISH = "enUS";
        public static string SPANISH = "esES";
        public static string FRENCH = "frFR";
        public static string ITALIAN = "itIT";

        /// <summary>
        /// The integer codes run from 1 to 5, and GetLanguageCodeText converts each one to the
        /// matching string field above.
        /// </summary>
        public const int ENGLISH_CODE = 1;
        public const int FRENCH_CODE = 2;
        public const int ITALIAN_CODE = 3;
        public const int SPANISH_CODE = 4;
        public const int GERMAN_CODE = 5;

        /// <summary>
        /// Converts an integer code to its string. For example, 3 (ITALIAN_CODE) returns the
        /// ITALIAN string, and 0, 6 or a negative number return the ENGLISH string.
        /// </summary>
        public static string GetLanguageCodeText(int languageCode)
        {
            // The preset English value is what comes back for any integer outside 1 to 5, because
            // the switch has no default case.
            string language = LanguageCode.ENGLISH;

            // Each case matches one of the integer constants and copies in the current value of
            // the corresponding static string field.
            switch (languageCode)
            {
                case ENGLISH_CODE:
                    language = ENGLISH;
                    break;
                case FRENCH_CODE:
                    language = FRENCH;
                    break;
                case ITALIAN_CODE:
                    language = ITALIAN;
                    break;
                case SPANISH_CODE:
                    language = SPANISH;
                    break;
                case GERMAN_CODE:
                    language = GERMAN;
                    break;
            }

            return language;
        }
    }
}
