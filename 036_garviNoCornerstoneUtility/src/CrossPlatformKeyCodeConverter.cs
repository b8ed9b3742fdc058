/*
 * Maps a single character to a CrossPlatformKeyCode through one chain of exact comparisons, so the
 * first matching branch wins and no character can match two. Only lowercase letters, the digits,
 * space, newline, tab and a fixed set of punctuation are recognised; everything else, including
 * uppercase letters, carriage return and characters such as '[' or '_', falls through to None.
 */
namespace garviNo.Cornerstone.Utility
{
    public static class CrossPlatformKeyCodeConverter
    {
        /// <summary>
        /// Each call is independent and keeps no state, and the result carries no modifier
        /// information, only the key code for the character itself.
        /// </summary>
        public static CrossPlatformKeyCode Convert(char c)
        {
            // None is the default, so an unlisted character returns it rather than throwing.
            CrossPlatformKeyCode cpKey = CrossPlatformKeyCode.None;

            // Letters compare case-sensitively: 'a' gives A but 'A' gives None, so callers must
            // lowercase input first if uppercase letters are to map. Digits '0' to '9' go to
            // NumPad0 to NumPad9. Only '\n' maps to Enter, so a '\r\n' line ending gives None and
            // then Enter. Punctuation such as '!', '@' or '(' maps straight to its own code.
            if (c == 'a') { cpKey = CrossPlatformKeyCode.A; }
            else if (c == 'b') { cpKey = CrossPlatformKeyCode.B; }
            else if (c == 'c') { cpKey = CrossPlatformKeyCode.C; }
            else if (c == 'd') { cpKey = CrossPlatformKeyCode.D; }
            else if (c == 'e') { cpKey = CrossPlatformKeyCode.E; }
            else if (c == 'f') { cpKey = CrossPlatformKeyCode.F; }
            else if (c == 'g') { cpKey = CrossPlatformKeyCode.G; }
            else if (c == 'h') { cpKey = CrossPlatformKeyCode.H; }
            else if (c == 'i') { cpKey = CrossPlatformKeyCode.I; }
            else if (c == 'j') { cpKey = CrossPlatformKeyCode.J; }
            else if (c == 'k') { cpKey = CrossPlatformKeyCode.K; }
            else if (c == 'l') { cpKey = CrossPlatformKeyCode.L; }
            else if (c == 'm') { cpKey = CrossPlatformKeyCode.M; }
            else if (c == 'n') { cpKey = CrossPlatformKeyCode.N; }
            else if (c == 'o') { cpKey = CrossPlatformKeyCode.O; }
            else if (c == 'p') { cpKey = CrossPlatformKeyCode.P; }
            else if (c == 'q') { cpKey = CrossPlatformKeyCode.Q; }
            else if (c == 'r') { cpKey = CrossPlatformKeyCode.R; }
            else if (c == 's') { cpKey = CrossPlatformKeyCode.S; }
            else if (c == 't') { cpKey = CrossPlatformKeyCode.T; }
            else if (c == 'u') { cpKey = CrossPlatformKeyCode.U; }
            else if (c == 'v') { cpKey = CrossPlatformKeyCode.V; }
            else if (c == 'w') { cpKey = CrossPlatformKeyCode.W; }
            else if (c == 'x') { cpKey = CrossPlatformKeyCode.X; }
            else if (c == 'y') { cpKey = CrossPlatformKeyCode.Y; }
            else if (c == 'z') { cpKey = CrossPlatformKeyCode.Z; }
            else if (c == '0') { cpKey = CrossPlatformKeyCode.NumPad0; }
            else if (c == '1') { cpKey = CrossPlatformKeyCode.NumPad1; }
            else if (c == '2') { cpKey = CrossPlatformKeyCode.NumPad2; }
            else if (c == '3') { cpKey = CrossPlatformKeyCode.NumPad3; }
            else if (c == '4') { cpKey = CrossPlatformKeyCode.NumPad4; }
            else if (c == '5') { cpKey = CrossPlatformKeyCode.NumPad5; }
            else if (c == '6') { cpKey = CrossPlatformKeyCode.NumPad6; }
            else if (c == '7') { cpKey = CrossPlatformKeyCode.NumPad7; }
            else if (c == '8') { cpKey = CrossPlatformKeyCode.NumPad8; }
            else if (c == '9') { cpKey = CrossPlatformKeyCode.NumPad9; }
            else if (c == ' ') { cpKey = CrossPlatformKeyCode.Space; }
            else if (c == '\n') { cpKey = CrossPlatformKeyCode.Enter; }
            else if (c == '\t') { cpKey = CrossPlatformKeyCode.Tab; }
            else if (c == '/') { cpKey = CrossPlatformKeyCode.Slash; }
            else if (c == ':') { cpKey = CrossPlatformKeyCode.Colon; }
            else if (c == '!') { cpKey = CrossPlatformKeyCode.ExclamationMark; }
            else if (c == '?') { cpKey = CrossPlatformKeyCode.QuestionMark; }
            else if (c == '\'') { cpKey = CrossPlatformKeyCode.Apostrophe; }
            else if (c == '"') { cpKey = CrossPlatformKeyCode.Quote; }
            else if (c == '<') { cpKey = CrossPlatformKeyCode.LessThan; }
            else if (c == '>') { cpKey = CrossPlatformKeyCode.GreaterThan; }
            else if (c == '@') { cpKey = CrossPlatformKeyCode.At; }
            else if (c == '#') { cpKey = CrossPlatformKeyCode.Hash; }
            else if (c == '~') { cpKey = CrossPlatformKeyCode.Tilde; }
            else if (c == '$') { cpKey = CrossPlatformKeyCode.Dollar; }
            else if (c == '%') { cpKey = CrossPlatformKeyCode.Percent; }
            else if (c == '^') { cpKey = CrossPlatformKeyCode.Caret; }
            else if (c == '&') { cpKey = CrossPlatformKeyCode.Ampersand; }
            else if (c == '*') { cpKey = CrossPlatformKeyCode.Asterisk; }
            else if (c == '(') { cpKey = CrossPlatformKeyCode.LeftParen; }
            else if (c == ')') { cpKey = CrossPlatformKeyCode.RightParen; }
            else if (c == '-') { cpKey = CrossPlatformKeyCode.Minus; }
            else if (c == '+') { cpKey = CrossPlatformKeyCode.Plus; }
            else if (c == '.') { cpKey = CrossPlatformKeyCode.Period; }
            else if (c == '=') { cpKey = CrossPlatformKeyCode.Equals; }
            else if (c == ',') { cpKey = CrossPlatformKeyCode.Comma; }
            else if (c == ';') { cpKey = CrossPlatformKeyCode.Semicolon; }

            // A None result is the only signal that the character was not handled.
            return cpKey;
        }
    }
}
