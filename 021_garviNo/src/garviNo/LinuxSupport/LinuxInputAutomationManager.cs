using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;

namespace garviNo.LinuxSupport
{
    /// <summary>
    /// Synthesizes mouse and keyboard input on the X display through the XTEST extension, and puts
    /// images on the clipboard through the platform host.
    /// </summary>
    public class LinuxInputAutomationManager : InputAutomationManagerBase
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LinuxInputAutomationManager));

        private const uint LeftButton = 1;
        private const uint RightButton = 3;
        private const uint ShiftKeysym = 0xffe1;

        private static readonly object sync = new object();
        private static IntPtr display = IntPtr.Zero;

        /// <summary>Keys that are not characters, as X keysyms.</summary>
        private static readonly Dictionary<CrossPlatformKeyCode, uint> keysyms = new Dictionary<CrossPlatformKeyCode, uint>
        {
            { CrossPlatformKeyCode.Tab, 0xff09 }, { CrossPlatformKeyCode.Home, 0xff50 }, { CrossPlatformKeyCode.End, 0xff57 },
            { CrossPlatformKeyCode.ArrowLeft, 0xff51 }, { CrossPlatformKeyCode.ArrowUp, 0xff52 }, { CrossPlatformKeyCode.ArrowRight, 0xff53 },
            { CrossPlatformKeyCode.ArrowDown, 0xff54 }, { CrossPlatformKeyCode.PageUp, 0xff55 }, { CrossPlatformKeyCode.PageDown, 0xff56 },
            { CrossPlatformKeyCode.Backspace, 0xff08 }, { CrossPlatformKeyCode.Enter, 0xff0d }, { CrossPlatformKeyCode.NumPadEnter, 0xff8d },
            { CrossPlatformKeyCode.NumPad0, 0xffb0 }, { CrossPlatformKeyCode.NumPad1, 0xffb1 }, { CrossPlatformKeyCode.NumPad2, 0xffb2 },
            { CrossPlatformKeyCode.NumPad3, 0xffb3 }, { CrossPlatformKeyCode.NumPad4, 0xffb4 }, { CrossPlatformKeyCode.NumPad5, 0xffb5 },
            { CrossPlatformKeyCode.NumPad6, 0xffb6 }, { CrossPlatformKeyCode.NumPad7, 0xffb7 }, { CrossPlatformKeyCode.NumPad8, 0xffb8 },
            { CrossPlatformKeyCode.NumPad9, 0xffb9 },
        };

        /// <summary>Keys that type text; letters type lower case unless sent with shift.</summary>
        private static readonly Dictionary<CrossPlatformKeyCode, string> texts = new Dictionary<CrossPlatformKeyCode, string>
        {
            { CrossPlatformKeyCode.Period, "." }, { CrossPlatformKeyCode.Slash, "/" }, { CrossPlatformKeyCode.DotCom, ".com" },
            { CrossPlatformKeyCode.DotEdu, ".edu" }, { CrossPlatformKeyCode.Space, " " }, { CrossPlatformKeyCode.DotOrg, ".org" },
            { CrossPlatformKeyCode.Plus, "+" }, { CrossPlatformKeyCode.Minus, "-" }, { CrossPlatformKeyCode.Multiply, "\u00d7" },
            { CrossPlatformKeyCode.Equals, "=" }, { CrossPlatformKeyCode.Comma, "," }, { CrossPlatformKeyCode.Point, "." },
            { CrossPlatformKeyCode.Percent, "%" }, { CrossPlatformKeyCode.Dollar, "$" }, { CrossPlatformKeyCode.ApproximatelyEqual, "\u2248" },
            { CrossPlatformKeyCode.LeftParen, "(" }, { CrossPlatformKeyCode.RightParen, ")" }, { CrossPlatformKeyCode.Caret, "^" },
            { CrossPlatformKeyCode.LessThan, "<" }, { CrossPlatformKeyCode.GreaterThan, ">" }, { CrossPlatformKeyCode.Radical, "\u221a" },
            { CrossPlatformKeyCode.Epsilon, "\u03b5" }, { CrossPlatformKeyCode.Pound, "\u00a3" }, { CrossPlatformKeyCode.BackTick, "`" },
            { CrossPlatformKeyCode.Tilde, "~" }, { CrossPlatformKeyCode.ExclamationMark, "!" }, { CrossPlatformKeyCode.At, "@" },
            { CrossPlatformKeyCode.Hash, "#" }, { CrossPlatformKeyCode.Ampersand, "&" }, { CrossPlatformKeyCode.Asterisk, "*" },
            { CrossPlatformKeyCode.Underscore, "_" }, { CrossPlatformKeyCode.Pipe, "|" }, { CrossPlatformKeyCode.Colon, ":" },
            { CrossPlatformKeyCode.Semicolon, ";" }, { CrossPlatformKeyCode.Apostrophe, "'" }, { CrossPlatformKeyCode.Quote, "\"" },
            { CrossPlatformKeyCode.QuestionMark, "?" }, { CrossPlatformKeyCode.BackSlash, "\\" }, { CrossPlatformKeyCode.SpanishQuestionMark, "\u00bf" },
            { CrossPlatformKeyCode.SpanishExclamationMark, "\u00a1" }, { CrossPlatformKeyCode.InternationalOpenQuote, "\u00ab" },
            { CrossPlatformKeyCode.InternationalCloseQuote, "\u00bb" }, { CrossPlatformKeyCode.GreaterThanOrEqual, "\u2265" },
            { CrossPlatformKeyCode.LessThanOrEqual, "\u2264" }, { CrossPlatformKeyCode.CapitalAWithMacron, "\u0100" }, { CrossPlatformKeyCode.Sigma, "\u03a3" },
            { CrossPlatformKeyCode.NotEqual, "\u2260" }, { CrossPlatformKeyCode.UpperRightBox, "\u2510" },
            { CrossPlatformKeyCode.LowerAWithGrave, "\u00e0" }, { CrossPlatformKeyCode.UpperAWithGrave, "\u00c0" }, { CrossPlatformKeyCode.LowerAWithAcute, "\u00e1" },
            { CrossPlatformKeyCode.UpperAWithAcute, "\u00c1" }, { CrossPlatformKeyCode.LowerAWithDioreses, "\u00e4" }, { CrossPlatformKeyCode.UpperAWithDioreses, "\u00c4" },
            { CrossPlatformKeyCode.LowerAWithCircumflex, "\u00e2" }, { CrossPlatformKeyCode.UpperAWithCircumflex, "\u00c2" }, { CrossPlatformKeyCode.UpperAE, "\u00c6" },
            { CrossPlatformKeyCode.LowerAE, "\u00e6" }, { CrossPlatformKeyCode.UpperCWithCedilla, "\u00c7" }, { CrossPlatformKeyCode.LowerCWithCedilla, "\u00e7" },
            { CrossPlatformKeyCode.UpperEWithGrave, "\u00c8" }, { CrossPlatformKeyCode.LowerEWithGrave, "\u00e8" }, { CrossPlatformKeyCode.UpperEWithAcute, "\u00c9" },
            { CrossPlatformKeyCode.LowerEWithAcute, "\u00e9" }, { CrossPlatformKeyCode.UpperEWithBreve, "\u0114" }, { CrossPlatformKeyCode.LowerEWithBreve, "\u0115" },
            { CrossPlatformKeyCode.UpperEWithMacron, "\u0112" }, { CrossPlatformKeyCode.LowerEWithMacron, "\u0113" }, { CrossPlatformKeyCode.LowerEWithCircumflex, "\u00ea" },
            { CrossPlatformKeyCode.UpperEWithCircumflex, "\u00ca" }, { CrossPlatformKeyCode.LowerEWithDioreses, "\u00eb" }, { CrossPlatformKeyCode.UpperEWithDioreses, "\u00cb" },
            { CrossPlatformKeyCode.LowerIWithCircumflex, "\u00ee" }, { CrossPlatformKeyCode.UpperIWithCircumflex, "\u00ce" }, { CrossPlatformKeyCode.LowerIWithDioreses, "\u00ef" },
            { CrossPlatformKeyCode.UpperIWithDioreses, "\u00cf" }, { CrossPlatformKeyCode.LowerIWithGrave, "\u00ec" }, { CrossPlatformKeyCode.UpperIWithGrave, "\u00cc" },
            { CrossPlatformKeyCode.LowerIWithAcute, "\u00ed" }, { CrossPlatformKeyCode.UpperIWithAcute, "\u00cd" }, { CrossPlatformKeyCode.LowerOWithCircumflex, "\u00f4" },
            { CrossPlatformKeyCode.UpperOWithCircumflex, "\u00d4" }, { CrossPlatformKeyCode.LowerOWithGrave, "\u00f2" }, { CrossPlatformKeyCode.UpperOWithGrave, "\u00d2" },
            { CrossPlatformKeyCode.LowerOWithAcute, "\u00f3" }, { CrossPlatformKeyCode.UpperOWithAcute, "\u00d3" }, { CrossPlatformKeyCode.LowerOWithDioreses, "\u00f6" },
            { CrossPlatformKeyCode.UpperOWithDioreses, "\u00d6" }, { CrossPlatformKeyCode.UpperOE, "\u0152" }, { CrossPlatformKeyCode.LowerOE, "\u0153" },
            { CrossPlatformKeyCode.UpperUWithGrave, "\u00d9" }, { CrossPlatformKeyCode.LowerUWithGrave, "\u00f9" }, { CrossPlatformKeyCode.UpperUWithAcute, "\u00da" },
            { CrossPlatformKeyCode.LowerUWithAcute, "\u00fa" }, { CrossPlatformKeyCode.UpperUWithCircumflex, "\u00db" }, { CrossPlatformKeyCode.LowerUWithCircumflex, "\u00fb" },
            { CrossPlatformKeyCode.UpperUWithDioreses, "\u00dc" }, { CrossPlatformKeyCode.LowerUWithDioreses, "\u00fc" }, { CrossPlatformKeyCode.UpperYWithDioreses, "\u0178" },
            { CrossPlatformKeyCode.LowerYWithDioreses, "\u00ff" }, { CrossPlatformKeyCode.UpperNWithTilde, "\u00d1" }, { CrossPlatformKeyCode.LowerNWithTilde, "\u00f1" },
            { CrossPlatformKeyCode.LowerSharpS, "\u00df" },
        };

        private bool leftDown;
        private bool rightDown;

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11.so.6")]
        private static extern byte XKeysymToKeycode(IntPtr display, UIntPtr keysym);

        [DllImport("libX11.so.6")]
        private static extern UIntPtr XKeycodeToKeysym(IntPtr display, byte keycode, int index);

        [DllImport("libX11.so.6")]
        private static extern int XDisplayKeycodes(IntPtr display, out int minKeycode, out int maxKeycode);

        [DllImport("libX11.so.6")]
        private static extern int XChangeKeyboardMapping(IntPtr display, int firstKeycode, int keysymsPerKeycode, UIntPtr[] keysyms, int numCodes);

        [DllImport("libX11.so.6")]
        private static extern int XSync(IntPtr display, bool discard);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, UIntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeRelativeMotionEvent(IntPtr display, int x, int y, UIntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeButtonEvent(IntPtr display, uint button, bool isPress, UIntPtr delay);

        [DllImport("libXtst.so.6")]
        private static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, bool isPress, UIntPtr delay);

        /// <summary>
        /// Opens the connection to the X display (DISPLAY) once; without it, input is not synthesized.
        /// </summary>
        public static void Init()
        {
            lock (sync)
            {
                if (display == IntPtr.Zero)
                {
                    display = XOpenDisplay(null);
                    if (display == IntPtr.Zero)
                    {
                        log.Warn("Cannot open the X display; input automation is off");
                    }
                }
            }
        }

        public override void PlaceImageOnClipboard(string filename)
        {
            IPlatformHost platformHost = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>();
            ClipboardDataObject data = new ClipboardDataObject();
            data.addData(ClipboardDataObject.Formats.FILE, filename);
            platformHost.InvokeOnMainThread(() => platformHost.setClipboardData(data));
        }

        public override void SynthesizeKeystroke(CrossPlatformKeyCode keyCode, bool withShift)
        {
            uint keysym;
            string text;
            if (keysyms.TryGetValue(keyCode, out keysym))
            {
                WithDisplay(() => PressKeysym(keysym, withShift));
            }
            else if (keyCode >= CrossPlatformKeyCode.Q && keyCode <= CrossPlatformKeyCode.M)
            {
                // Letters: the enum follows the keyboard rows (Q W E ... M).
                char letter = "qwertyuiopasdfghjklzxcvbnm"[keyCode - CrossPlatformKeyCode.Q];
                WithDisplay(() => PressKeysym(letter, withShift));
            }
            else if (texts.TryGetValue(keyCode, out text))
            {
                WithDisplay(() =>
                {
                    foreach (char c in text)
                    {
                        PressKeysym(c < 0x100 ? c : 0x01000000u | c, false);
                    }
                });
            }
            else
            {
                log.Warn("No key for " + keyCode);
            }
        }

        public override void MoveSystemCursorRelative(float x, float y, bool isLeftDown, bool isRightDown)
        {
            WithDisplay(() =>
            {
                XTestFakeRelativeMotionEvent(display, (int)Math.Round(x), (int)Math.Round(y), UIntPtr.Zero);
                SetButtons(isLeftDown, isRightDown);
            });
        }

        public override void MoveSystemCursor(int x, int y, bool isLeftDown, bool isRightDown)
        {
            WithDisplay(() =>
            {
                XTestFakeMotionEvent(display, -1, x, y, UIntPtr.Zero);
                SetButtons(isLeftDown, isRightDown);
            });
        }

        public override void SynthesizeMouseClick(int x, int y)
        {
            WithDisplay(() =>
            {
                XTestFakeMotionEvent(display, -1, x, y, UIntPtr.Zero);
                XTestFakeButtonEvent(display, LeftButton, true, UIntPtr.Zero);
                XTestFakeButtonEvent(display, LeftButton, false, UIntPtr.Zero);
            });
        }

        public override void JiggleMouse()
        {
            WithDisplay(() =>
            {
                XTestFakeRelativeMotionEvent(display, 1, 1, UIntPtr.Zero);
                XTestFakeRelativeMotionEvent(display, -1, -1, UIntPtr.Zero);
            });
        }

        private void SetButtons(bool isLeftDown, bool isRightDown)
        {
            // Only changes of a button's state are sent, so a held button stays held across moves.
            if (isLeftDown != leftDown)
            {
                XTestFakeButtonEvent(display, LeftButton, isLeftDown, UIntPtr.Zero);
                leftDown = isLeftDown;
            }
            if (isRightDown != rightDown)
            {
                XTestFakeButtonEvent(display, RightButton, isRightDown, UIntPtr.Zero);
                rightDown = isRightDown;
            }
        }

        private static void WithDisplay(Action work)
        {
            Init();
            lock (sync)
            {
                if (display != IntPtr.Zero)
                {
                    work();
                    // Waits until the server has carried out the input, so it has happened when
                    // the call returns.
                    XSync(display, false);
                }
            }
        }

        /// <summary>
        /// Presses and releases the key of a keysym, with shift when asked or when the keysym is on
        /// the key's shifted level. A keysym on no key is put on the last keycode first.
        /// </summary>
        private static void PressKeysym(uint keysym, bool withShift)
        {
            byte keycode = XKeysymToKeycode(display, new UIntPtr(keysym));
            if (keycode == 0)
            {
                int min, max;
                XDisplayKeycodes(display, out min, out max);
                XChangeKeyboardMapping(display, max, 1, new[] { new UIntPtr(keysym) }, 1);
                XSync(display, false);
                keycode = (byte)max;
            }
            bool shift = withShift || (XKeycodeToKeysym(display, keycode, 0).ToUInt64() != keysym && XKeycodeToKeysym(display, keycode, 1).ToUInt64() == keysym);
            byte shiftKeycode = XKeysymToKeycode(display, new UIntPtr(ShiftKeysym));
            if (shift)
            {
                XTestFakeKeyEvent(display, shiftKeycode, true, UIntPtr.Zero);
            }
            XTestFakeKeyEvent(display, keycode, true, UIntPtr.Zero);
            XTestFakeKeyEvent(display, keycode, false, UIntPtr.Zero);
            if (shift)
            {
                XTestFakeKeyEvent(display, shiftKeycode, false, UIntPtr.Zero);
            }
        }
    }
}
