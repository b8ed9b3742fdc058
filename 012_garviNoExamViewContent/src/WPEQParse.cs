/*
 * Compiles expression text into chains of closures and then evaluates them against a shared table
 * of variables and user functions. Text is tokenized, parsed by recursive descent from ParseOr
 * down to ParsePrimary, and turned into a Func<Value> whose lambdas read the tables when they run,
 * not when they are parsed. EvaluateVariable must come before RunVariable, and the Get...Result
 * methods read what the last successful run stored. Function parameters live in the shared locals
 * dictionary: they are seeded while a body is parsed and filled by CallUser for each call. Every
 * evaluation error is an EvaluationException carrying an EquationErrors code, which the public
 * methods catch and return as an int.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// The expression parser and evaluator behind algorithmic variables, equation conditions and
    /// graph formulas. A definition is parsed once (EvaluateVariable) and may then be run many
    /// times (RunVariable), each run reading the variables' current values, so a graph can set "x"
    /// and run again for every point. Expressions know numbers, "text", variables from the table,
    /// + - * / ^ (power), &amp; (text join), comparisons (= == &lt;&gt; != &lt; &lt;= &gt; &gt;=),
    /// and/or/not, implicit products such as 2x or 3(x+1), the built-in functions below and the
    /// functions added with AddFunctionToTable. Results are numbers or text (VariableDataType).
    /// </summary>
    public class WPEQParse
    {
        /// <summary>
        /// The random source of the variable code (rand functions and answer scrambling).
        /// </summary>
        public static class RandomNumbers
        {
            /// <summary>
            /// Shared by every parser instance; System.Random is not thread-safe, so each draw
            /// takes a lock on this object.
            /// </summary>
            private static readonly Random random = new Random();

            /// <summary>
            /// Returns a whole number from 0 to 32767, because the upper bound 0x8000 is exclusive.
            /// </summary>
            public static int NextNumber()
            {
                lock (random)
                {
                    return random.Next(0x8000);
                }
            }

            internal static double NextDouble()
            {
                lock (random)
                {
                    return random.NextDouble();
                }
            }
        }

        /// <summary>
        /// One entry of the table. Its value counts only after HasValue is set, and a non-null Text
        /// makes reads return text in place of Number.
        /// </summary>
        private class Variable
        {
            public int Type;
            public bool HasValue;
            public double Number;
            public string Text;
        }

        /// <summary>
        /// Body is compiled once. Parameter names in it read the locals dictionary at run time, so
        /// a single Body serves every call.
        /// </summary>
        private class UserFunction
        {
            public string[] Parameters;
            public Func<Value> Body;
        }

        /// <summary>
        /// A run-time result, either a number or text. default(Value) is the number 0, which is
        /// what result holds before any successful run.
        /// </summary>
        private struct Value
        {
            public bool IsText;
            public double Number;
            public string Text;

            public static Value Of(double number)
            {
                return new Value { Number = number };
            }

            public static Value Of(string text)
            {
                return new Value { IsText = true, Text = text };
            }

            /// <summary>
            /// Text counts as a number only if it parses with the invariant culture: "3.5" gives
            /// 3.5, while "abc" throws a syntax error. This is why "a"-2 fails but "5"-2 gives 3.
            /// </summary>
            public double AsNumber()
            {
                if (!IsText)
                {
                    return Number;
                }

                double d;
                if (double.TryParse(Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return d;
                }

                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }

            /// <summary>
            /// Numbers are written through FormatNumber, so 0.1+0.2 joins as "0.3" and not with its
            /// binary noise.
            /// </summary>
            public string AsText()
            {
                return IsText ? Text : FormatNumber(Number);
            }
        }

        /// <summary>
        /// The single error path for parsing and running. The public methods turn Code back into
        /// the int the callers expect.
        /// </summary>
        private class EvaluationException : Exception
        {
            public readonly EquationErrors Code;

            public EvaluationException(EquationErrors code)
            {
                Code = code;
            }
        }

        /// <summary>
        /// Variable names are case-sensitive here, while function names ignore case (the next
        /// dictionary), so X and x are different variables but F and f are the same function.
        /// </summary>
        private readonly Dictionary<string, Variable> variables = new Dictionary<string, Variable>(StringComparer.Ordinal);
        private readonly Dictionary<string, UserFunction> functions = new Dictionary<string, UserFunction>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Values of function parameters. It is seeded with zeros while a body is parsed, so names
        /// resolve to parameters, and CallUser fills it for each call.
        /// </summary>
        private readonly Dictionary<string, double> locals = new Dictionary<string, double>(StringComparer.Ordinal);
        private bool requireDefs;
        /// <summary>
        /// The closure built by the last EvaluateVariable. It is null after a failed or undefined
        /// parse, which makes RunVariable report a syntax error.
        /// </summary>
        private Func<Value> current;
        /// <summary>
        /// Written only by a successful RunVariable; a failed run leaves the previous result in
        /// place.
        /// </summary>
        private Value result;

        // Parser state
        private List<string> tokens;
        /// <summary>
        /// Cursor into tokens. Parse saves and restores both, so a Parse call leaves any outer
        /// cursor unchanged.
        /// </summary>
        private int pos;
        /// <summary>
        /// Set by MakeName at parse time when a definition names a table variable that has no value
        /// yet. EvaluateVariable resets it before each parse.
        /// </summary>
        private bool sawUnsetVariable;

        #region Variable table

        /// <summary>
        /// Closures parsed earlier keep looking names up at run time, so after this they fail with
        /// EQUATION_UNDEFINED_VARIABLE until the names are added again.
        /// </summary>
        public void ClearVariableTable()
        {
            variables.Clear();
            functions.Clear();
            current = null;
        }

        /// <summary>
        /// The constants every expression may use: pi and e.
        /// </summary>
        public void InitEQParserVariables()
        {
            // These are plain table entries, so 2e means 2 times e, and a later
            // AddVariableToTable("e", ...) replaces the constant.
            AddVariableToTable("pi", (int)VariableAlgType.TYPE_NUMBER);
            SetVariableValue("pi", Math.PI);
            AddVariableToTable("e", (int)VariableAlgType.TYPE_NUMBER);
            SetVariableValue("e", Math.E);
        }

        public bool IsVariableExistInTable(string name)
        {
            // The function lookup ignores case but the variable lookup does not, so "PI" is not
            // found while "F" finds a function "f".
            return name != null && (variables.ContainsKey(name) || functions.ContainsKey(name));
        }

        /// <summary>
        /// Adds a variable without a value; a name already in the table loses its value.
        /// </summary>
        public void AddVariableToTable(string name, int type)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // The entry is replaced, not updated. Closures already parsed find the new entry by
            // name at their next run.
            variables[name] = new Variable { Type = type };
        }

        /// <summary>
        /// Adds a function. Its parameters come from the name ("f(x,y)") or from a definition
        /// written "f(x)=...", else the single parameter x.
        /// </summary>
        public void AddFunctionToTable(string name, string definition)
        {
            if (string.IsNullOrEmpty(name) || definition == null)
            {
                return;
            }

            string[] parameters = null;
            // open > 0 means "f(x,y)" becomes the name "f" with parameters [x, y]. A name that
            // starts with "(" is left whole.
            int open = name.IndexOf('(');
            if (open > 0)
            {
                parameters = SplitParameters(name.Substring(open));
                name = name.Substring(0, open).Trim();
            }

            // Only a left side that contains "(" is treated as a head. A definition such as "y=2x"
            // keeps its "=" and is parsed whole as a comparison.
            int equals = definition.IndexOf('=');
            if (equals > 0 && definition.Substring(0, equals).Contains("("))
            {
                string head = definition.Substring(0, equals);
                // Parameters from the name take priority over those in the head; for example, name
                // "f(a)" with definition "f(x)=x+1" keeps a as the parameter.
                parameters = parameters ?? SplitParameters(head.Substring(head.IndexOf('(')));
                definition = definition.Substring(equals + 1);
            }

            // Only a null list falls back to x. "f()" gives an empty array, which makes a function
            // of no arguments.
            UserFunction function = new UserFunction { Parameters = parameters ?? new[] { "x" } };
            // Registered before its body is parsed, and removed again below if the body fails to
            // parse.
            functions[name] = function;
            try
            {
                // Zero placeholders make MakeName bind these names to locals and not to table
                // variables of the same name.
                foreach (string p in function.Parameters)
                {
                    locals[p] = 0;
                }

                function.Body = Parse(definition);
            }
            catch (EvaluationException)
            {
                functions.Remove(name);
            }
            finally
            {
                // The placeholders are removed whether or not the parse worked, so later
                // definitions cannot see them.
                foreach (string p in function.Parameters)
                {
                    locals.Remove(p);
                }
            }
        }

        public bool SetVariableValue(string name, double value)
        {
            Variable variable;
            if (name == null || !variables.TryGetValue(name, out variable))
            {
                return false;
            }

            // Text is cleared because a non-null Text would make later reads return text and
            // ignore this number.
            variable.Number = value;
            variable.Text = null;
            variable.HasValue = true;
            return true;
        }

        public bool SetVariableText(string name, string text)
        {
            Variable variable;
            if (name == null || !variables.TryGetValue(name, out variable))
            {
                return false;
            }

            // Null is stored as empty text. Number is left as it was, but reads ignore it while
            // Text is non-null.
            variable.Text = text ?? string.Empty;
            variable.HasValue = true;
            return true;
        }

        /// <summary>
        /// When set, a definition naming something that is neither in the table nor a function
        /// fails at once (EvaluateVariable) instead of when it is run.
        /// </summary>
        public bool GetRequireDefsState()
        {
            return requireDefs;
        }

        public void SetRequireDefsState(bool state)
        {
            requireDefs = state;
        }

        #endregion

        #region Evaluation

        /// <summary>
        /// Parses a definition for RunVariable. A definition that uses a variable of the table
        /// that has no value yet gives EQUATION_UNDEFINED_VARIABLE, so the caller can try again
        /// once that variable is computed. dataType is set to the kind the definition yields when
        /// that is known from its text (text literals), else to a number; the last argument is
        /// the callers' "parse now" flag and is always true.
        /// </summary>
        public int EvaluateVariable(string definition, ref int dataType, bool parseNow)
        {
            // Cleared first, so an early return or an exception leaves no stale closure for
            // RunVariable.
            current = null;
            if (string.IsNullOrEmpty(definition))
            {
                return (int)EquationErrors.EQUATION_SYNTAX_ERROR;
            }

            try
            {
                // A parse that succeeds but names an unset table variable is still rejected below.
                // Unknown names that are not in the table do not set this flag; they fail only
                // when run.
                sawUnsetVariable = false;
                current = Parse(definition);
                // Only a leading quote is detected: "\"a\" & x" reports text, while "x & \"a\""
                // reports a number even though it yields text. After a run, GetVariableResultType
                // gives the actual kind.
                dataType = definition.TrimStart().StartsWith("\"") ? (int)VariableDataType.TYPE_STRING : (int)VariableDataType.TYPE_NUMBER;
                if (sawUnsetVariable)
                {
                    current = null;
                    return (int)EquationErrors.EQUATION_UNDEFINED_VARIABLE;
                }

                return (int)EquationErrors.EQUATION_SUCCESS;
            }
            catch (EvaluationException ex)
            {
                current = null;
                return (int)ex.Code;
            }
        }

        /// <summary>
        /// Runs the definition parsed last with the variables' current values.
        /// </summary>
        public int RunVariable()
        {
            // Either nothing has been parsed, or the last EvaluateVariable failed.
            if (current == null)
            {
                return (int)EquationErrors.EQUATION_SYNTAX_ERROR;
            }

            try
            {
                Value value = current();
                // Math functions signal domain problems through NaN or infinity, for example ln(0)
                // gives -Infinity and ln(-1) gives NaN. Both become EQUATION_DOMAIN_ERROR, and
                // result keeps its earlier value.
                if (!value.IsText && (double.IsNaN(value.Number) || double.IsInfinity(value.Number)))
                {
                    return (int)EquationErrors.EQUATION_DOMAIN_ERROR;
                }

                result = value;
                return (int)EquationErrors.EQUATION_SUCCESS;
            }
            catch (EvaluationException ex)
            {
                return (int)ex.Code;
            }
        }

        public int GetVariableResultType()
        {
            return result.IsText ? (int)VariableDataType.TYPE_STRING : (int)VariableDataType.TYPE_NUMBER;
        }

        public double GetVariableResult()
        {
            // Text that does not parse as a number reads as 0 here, not as an error.
            try
            {
                return result.AsNumber();
            }
            catch (EvaluationException)
            {
                return 0;
            }
        }

        public string GetVariableStringResult()
        {
            return result.AsText();
        }

        /// <summary>
        /// True when the condition holds (is non-zero) for the given variables, and when it
        /// cannot be worked out, so an equation is hidden only by a condition that is false.
        /// </summary>
        public bool EvaluateEquationCondition(ExamViewVariables[] allVariables, string condition, string instructorData)
        {
            // The table is rebuilt from scratch on each call, so no variables or functions carry
            // over from an earlier call.
            ClearVariableTable();
            InitEQParserVariables();
            if (allVariables != null)
            {
                foreach (ExamViewVariables variable in allVariables)
                {
                    if (variable == null || string.IsNullOrEmpty(variable.name))
                    {
                        continue;
                    }

                    // A function body is parsed when it is added, so a function that calls another
                    // user function must come after it in allVariables. Otherwise the call does
                    // not resolve and the body is dropped.
                    if (variable.varType == (int)VariableType.VARTYPE_FUNC)
                    {
                        AddFunctionToTable(variable.name, variable.definition);
                        continue;
                    }

                    // Values are taken as stored on each variable and are not recomputed from its
                    // definition.
                    AddVariableToTable(variable.name, variable.algType);
                    if (variable.algType == (int)VariableAlgType.TYPE_STRING)
                    {
                        SetVariableText(variable.name, variable.stringValue);
                    }
                    else
                    {
                        SetVariableValue(variable.name, variable.value);
                    }
                }
            }

            // Any parse or run failure counts as true. A result that is non-numeric text reads as
            // 0 below and counts as false; for example, "x > 3" with x = 5 yields 1, which gives
            // true.
            int dataType = 0;
            if (EvaluateVariable(condition, ref dataType, true) != (int)EquationErrors.EQUATION_SUCCESS
                || RunVariable() != (int)EquationErrors.EQUATION_SUCCESS)
            {
                return true;
            }

            return GetVariableResult() != 0;
        }

        #endregion

        #region Formatting

        /// <summary>
        /// The text of a computed number. Format 0 is the shortest exact form; any other format
        /// shows numDecimalPlaces decimals. Without leading zeros a value between -1 and 1 loses
        /// the 0 before its point (.5); the plus sign marks positive values (+3).
        /// </summary>
        public void FormatVariableResult(double value, ref string text, int format, int numDecimalPlaces, bool showLeadingZeroes, bool showPlusSign)
        {
            string formatted;
            // A negative decimal count also falls back to the shortest form.
            if (format == 0 || numDecimalPlaces < 0)
            {
                formatted = FormatNumber(value);
            }
            else
            {
                // Digits are capped at 15; for example, 2.5 with 3 decimals gives "2.500".
                formatted = value.ToString("F" + Math.Min(numDecimalPlaces, 15), CultureInfo.InvariantCulture);
            }

            // Examples: 0.5 at two decimals gives "0.50", which becomes ".50"; -0.25 gives
            // "-0.25", which becomes "-.25"; 1.5 is unchanged.
            if (!showLeadingZeroes)
            {
                if (formatted.StartsWith("0."))
                {
                    formatted = formatted.Substring(1);
                }
                else if (formatted.StartsWith("-0."))
                {
                    formatted = "-" + formatted.Substring(2);
                }
            }

            // Zero and negative values never get a plus sign.
            if (showPlusSign && value > 0)
            {
                formatted = "+" + formatted;
            }

            text = formatted;
        }

        /// <summary>
        /// An axis or point label: the value with as many decimals as the units per tick has
        /// (at most 6).
        /// </summary>
        public string FormatGraphString(string text, double value, double unitsPerTick)
        {
            int decimals = 0;
            double step = Math.Abs(unitsPerTick);
            // The step is scaled by 10 until it is whole. For 0.25: 2.5 gives 1 decimal, then 25
            // gives 2 decimals. A step of 0.1 gives 1, a step of 1/3 stops at 6, and a step of 0
            // gives 0.
            while (decimals < 6 && step > 0 && Math.Abs(step - Math.Round(step)) > 1e-9)
            {
                step *= 10;
                decimals++;
            }

            // Tiny leftovers such as 1e-16, which can come from adding tick steps, are printed as
            // 0.
            if (Math.Abs(value) < 1e-12)
            {
                value = 0;
            }

            return value.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Writes a value that is a multiple of pi with a denominator up to 12 in the Symbol font,
        /// where "p" shows as pi: pi/2 gives "p/2", 3pi/4 gives "3p/4", -pi gives "-p". Returns
        /// false (text unchanged) for any other value.
        /// </summary>
        public bool FormatGraphPolarString(ref string text, double value)
        {
            // The value is tried as n*pi/d for d = 1..12, and the first d that makes n whole
            // within 1e-6 wins. For 3pi/4, d = 1, 2 and 3 give 0.75, 1.5 and 2.25, and d = 4 gives
            // 3. Zero is excluded, so 0 returns false.
            double multiple = value / Math.PI;
            for (int denominator = 1; denominator <= 12; denominator++)
            {
                double numerator = multiple * denominator;
                if (Math.Abs(numerator - Math.Round(numerator)) < 1e-6 && Math.Round(numerator) != 0)
                {
                    int n = (int)Math.Round(numerator);
                    // This reduces n/d to lowest terms. Since smaller denominators are tried
                    // first, a hit is normally already reduced.
                    int divisor = Gcd(Math.Abs(n), denominator);
                    n /= divisor;
                    int d = denominator / divisor;
                    StringBuilder sb = new StringBuilder();
                    if (n < 0)
                    {
                        sb.Append('-');
                    }

                    if (Math.Abs(n) != 1)
                    {
                        sb.Append(Math.Abs(n));
                    }

                    sb.Append('p');
                    if (d != 1)
                    {
                        sb.Append('/').Append(d);
                    }

                    text = sb.ToString();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The value is rounded to 10 decimals, then trailing zeros are dropped: 2.0 gives "2",
        /// 0.1+0.2 gives "0.3", 1e-11 gives "0". The custom pattern writes large values in full
        /// digits, with no exponent.
        /// </summary>
        private static string FormatNumber(double value)
        {
            double rounded = Math.Round(value, 10);
            return rounded.ToString("0.##########", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Euclid's algorithm. Gcd(12,18) runs (18,12), (12,6), (6,0) and returns 6. Gcd(a,0) is a,
        /// and Gcd(0,0) is 0.
        /// </summary>
        private static int Gcd(int a, int b)
        {
            while (b != 0)
            {
                int t = a % b;
                a = b;
                b = t;
            }

            return a;
        }

        #endregion

        #region Parser

        private static string[] SplitParameters(string parenthesised)
        {
            // "(x, y)" gives ["x","y"]; blank entries are dropped, so "()" gives an empty array.
            string inner = parenthesised.Trim().TrimStart('(').TrimEnd(')');
            List<string> names = new List<string>();
            foreach (string p in inner.Split(','))
            {
                if (p.Trim().Length > 0)
                {
                    names.Add(p.Trim());
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// The whole text must be consumed. "a&lt;b&lt;c" stops after a&lt;b, because a comparison
        /// is not chained, and the leftover tokens cause a syntax error.
        /// </summary>
        private Func<Value> Parse(string text)
        {
            List<string> savedTokens = tokens;
            int savedPos = pos;
            try
            {
                tokens = Tokenize(text);
                pos = 0;
                Func<Value> expression = ParseOr();
                if (pos != tokens.Count)
                {
                    throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                }

                return expression;
            }
            finally
            {
                tokens = savedTokens;
                pos = savedPos;
            }
        }

        /// <summary>
        /// Splits text into numbers, names, whole quoted strings (quotes kept), and operators.
        /// Two-character operators are matched before single characters.
        /// </summary>
        private static List<string> Tokenize(string text)
        {
            List<string> list = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c) || c == '\0')
                {
                    i++;
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    // Digits and dots are taken greedily, so "1.2.3" becomes one token that fails
                    // to parse later. "1e5" splits into 1 and the name e5, because the letter ends
                    // the number.
                    int start = i;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }

                    list.Add(text.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    // A letter directly after digits starts a new token, which is what makes 2x an
                    // implicit product. A name such as x2 stays one token.
                    int start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
                    {
                        i++;
                    }

                    list.Add(text.Substring(start, i - start));
                }
                else if (c == '"')
                {
                    // There is no escape sequence, so a string ends at the next quote. The token
                    // keeps both quotes, and ParsePrimary strips them.
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0)
                    {
                        throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                    }

                    list.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else
                {
                    string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "==" || two == "&&" || two == "||")
                    {
                        list.Add(two);
                        i += 2;
                    }
                    else
                    {
                        switch (c)
                        {
                            // Typographic signs for minus, times, divide, ≤, ≥ and ≠ map onto the
                            // ASCII tokens the parser knows.
                            case '\u2212': list.Add("-"); break;
                            case '\u00d7': list.Add("*"); break;
                            case '\u00f7': list.Add("/"); break;
                            case '\u2264': list.Add("<="); break;
                            case '\u2265': list.Add(">="); break;
                            case '\u2260': list.Add("<>"); break;
                            default:
                                // Any other character, including a lone dot, fails the whole
                                // definition.
                                if ("+-*/^(),=<>&!".IndexOf(c) < 0)
                                {
                                    throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                                }

                                list.Add(c.ToString());
                                break;
                        }

                        i++;
                    }
                }
            }

            return list;
        }

        private string Peek()
        {
            return pos < tokens.Count ? tokens[pos] : null;
        }

        /// <summary>
        /// The comparison ignores case, so AND, Or and NOT work as keywords.
        /// </summary>
        private bool Accept(string token)
        {
            if (string.Equals(Peek(), token, StringComparison.OrdinalIgnoreCase))
            {
                pos++;
                return true;
            }

            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
            {
                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }
        }

        /// <summary>
        /// Precedence from loosest to tightest: or, and, not, one comparison, &amp;, + and -, * and
        /// / and implicit products, unary sign, ^, then primaries. Each level builds a closure over
        /// the closures of the level below.
        /// </summary>
        private Func<Value> ParseOr()
        {
            Func<Value> left = ParseAnd();
            while (Accept("or") || Accept("||"))
            {
                Func<Value> l = left, r = ParseAnd();
                // C# || short-circuits, so the right side is not evaluated when the left side is
                // non-zero. The same applies to "and" when the left side is zero: "x<>0 and 1/x>2"
                // with x = 0 never divides.
                left = () => Value.Of(l().AsNumber() != 0 || r().AsNumber() != 0 ? 1 : 0);
            }

            return left;
        }

        private Func<Value> ParseAnd()
        {
            Func<Value> left = ParseNot();
            while (Accept("and") || Accept("&&"))
            {
                Func<Value> l = left, r = ParseNot();
                left = () => Value.Of(l().AsNumber() != 0 && r().AsNumber() != 0 ? 1 : 0);
            }

            return left;
        }

        /// <summary>
        /// "not" binds looser than a comparison, so "not x&gt;3" means not (x&gt;3). It may be
        /// repeated, as in "not not x".
        /// </summary>
        private Func<Value> ParseNot()
        {
            if (Accept("not") || Accept("!"))
            {
                Func<Value> operand = ParseNot();
                return () => Value.Of(operand().AsNumber() == 0 ? 1 : 0);
            }

            return ParseComparison();
        }

        /// <summary>
        /// "=" tests equality here and never assigns. At most one comparison is taken per level.
        /// </summary>
        private Func<Value> ParseComparison()
        {
            Func<Value> left = ParseJoin();
            string op = Peek();
            if (op == "=" || op == "==" || op == "<>" || op == "!=" || op == "<" || op == "<=" || op == ">" || op == ">=")
            {
                pos++;
                Func<Value> l = left, r = ParseJoin();
                left = () => Value.Of(Compare(l(), r(), op) ? 1 : 0);
            }

            return left;
        }

        /// <summary>
        /// If either side is text, both are compared as ordinal text, so "10" against 9 compares
        /// "10" with "9" and is less. Numbers are compared with a relative tolerance.
        /// </summary>
        private static bool Compare(Value a, Value b, string op)
        {
            int order;
            if (a.IsText || b.IsText)
            {
                order = string.Compare(a.AsText(), b.AsText(), StringComparison.Ordinal);
            }
            else
            {
                double x = a.Number, y = b.Number;
                // The tolerance is 1e-10 times the larger magnitude, but never less than 1e-10. So
                // 0.1+0.2 equals 0.3, because the difference of about 5.5e-17 is within 1e-10.
                order = Math.Abs(x - y) <= 1e-10 * Math.Max(1, Math.Max(Math.Abs(x), Math.Abs(y))) ? 0 : x.CompareTo(y);
            }

            switch (op)
            {
                case "<": return order < 0;
                case "<=": return order <= 0;
                case ">": return order > 0;
                case ">=": return order >= 0;
                case "<>":
                case "!=": return order != 0;
                default: return order == 0;
            }
        }

        /// <summary>
        /// &amp; binds looser than + and -, so with x = 2 and y = 3, "x+1 &amp; y" gives "3" joined
        /// to "3", which is "33".
        /// </summary>
        private Func<Value> ParseJoin()
        {
            Func<Value> left = ParseSum();
            while (Accept("&"))
            {
                Func<Value> l = left, r = ParseSum();
                left = () => Value.Of(l().AsText() + r().AsText());
            }

            return left;
        }

        private Func<Value> ParseSum()
        {
            Func<Value> left = ParseProduct();
            while (true)
            {
                Func<Value> l = left;
                if (Accept("+"))
                {
                    Func<Value> r = ParseProduct();
                    left = () =>
                    {
                        Value a = l(), b = r();
                        // + joins as text when either side is text: "a"+1 gives "a1". Otherwise it
                        // adds numbers.
                        return a.IsText || b.IsText ? Value.Of(a.AsText() + b.AsText()) : Value.Of(a.Number + b.Number);
                    };
                }
                else if (Accept("-"))
                {
                    Func<Value> r = ParseProduct();
                    // - always wants numbers, so text that does not parse fails with a syntax
                    // error.
                    left = () => Value.Of(l().AsNumber() - r().AsNumber());
                }
                else
                {
                    return left;
                }
            }
        }

        private Func<Value> ParseProduct()
        {
            Func<Value> left = ParseUnary();
            while (true)
            {
                Func<Value> l = left;
                if (Accept("*"))
                {
                    Func<Value> r = ParseUnary();
                    left = () => Value.Of(l().AsNumber() * r().AsNumber());
                }
                else if (Accept("/"))
                {
                    Func<Value> r = ParseUnary();
                    left = () =>
                    {
                        // The divisor is evaluated first, and exactly zero throws
                        // EQUATION_DIVIDE_BY_ZERO before the left side runs. A very small divisor
                        // is still allowed.
                        double divisor = r().AsNumber();
                        if (divisor == 0)
                        {
                            throw new EvaluationException(EquationErrors.EQUATION_DIVIDE_BY_ZERO);
                        }

                        return Value.Of(l().AsNumber() / divisor);
                    };
                }
                else if (StartsOperand(Peek()))
                {
                    // An implicit product: 2x, 3(x+1), (a)(b).
                    Func<Value> r = ParsePower();
                    left = () => Value.Of(l().AsNumber() * r().AsNumber());
                }
                else
                {
                    return left;
                }
            }
        }

        /// <summary>
        /// True for a token that can begin a factor: "(", a number, or a name other than
        /// and/or/not. A quoted string is not included, so 2"a" is a syntax error.
        /// </summary>
        private static bool StartsOperand(string token)
        {
            if (token == null)
            {
                return false;
            }

            if (token == "(")
            {
                return true;
            }

            string lower = token.ToLowerInvariant();
            return (char.IsLetterOrDigit(token[0]) || token[0] == '.') && lower != "and" && lower != "or" && lower != "not";
        }

        /// <summary>
        /// A sign wraps the whole power, so -2^2 gives -4. Signs may repeat: "--3" gives 3.
        /// </summary>
        private Func<Value> ParseUnary()
        {
            if (Accept("-"))
            {
                Func<Value> operand = ParseUnary();
                return () => Value.Of(-operand().AsNumber());
            }

            if (Accept("+"))
            {
                return ParseUnary();
            }

            return ParsePower();
        }

        /// <summary>
        /// The exponent is parsed with ParseUnary, so 2^-1 works and powers group to the right:
        /// 2^3^2 is 2^9, which is 512.
        /// </summary>
        private Func<Value> ParsePower()
        {
            Func<Value> baseValue = ParsePrimary();
            if (Accept("^"))
            {
                Func<Value> exponent = ParseUnary();
                return () =>
                {
                    double b = baseValue().AsNumber(), e = exponent().AsNumber();
                    // A negative base with a whole exponent goes straight to Math.Pow, so (-2)^3
                    // gives -8.
                    if (b < 0 && Math.Abs(e - Math.Round(e)) > 1e-12)
                    {
                        // An odd root of a negative number, e.g. (-8)^(1/3).
                        double inverse = 1 / e;
                        // The exponent must be 1 over an odd whole number. With e = 1/3 the
                        // inverse is 3, which is odd, so (-8)^(1/3) gives -2. With e = 0.5 the
                        // inverse is 2, and e = 2/3 gives 1.5; both throw a domain error.
                        if (Math.Abs(inverse - Math.Round(inverse)) < 1e-9 && ((long)Math.Round(inverse)) % 2 != 0)
                        {
                            return Value.Of(-Math.Pow(-b, e));
                        }

                        throw new EvaluationException(EquationErrors.EQUATION_DOMAIN_ERROR);
                    }

                    return Value.Of(Math.Pow(b, e));
                };
            }

            return baseValue;
        }

        /// <summary>
        /// The token is consumed before it is classified. A name directly followed by "(" is always
        /// a call, so a(b+1) where a is a variable does not become a product.
        /// </summary>
        private Func<Value> ParsePrimary()
        {
            string token = Peek();
            if (token == null)
            {
                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }

            pos++;
            if (token == "(")
            {
                Func<Value> inner = ParseOr();
                Expect(")");
                return inner;
            }

            if (token[0] == '"')
            {
                // The text is captured once and returned on every run.
                Value text = Value.Of(token.Substring(1, token.Length - 2));
                return () => text;
            }

            if (char.IsDigit(token[0]) || token[0] == '.')
            {
                double number;
                if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                }

                Value constant = Value.Of(number);
                return () => constant;
            }

            if (!char.IsLetter(token[0]) && token[0] != '_')
            {
                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }

            // A call may have zero arguments, as in f() or rand(). Each argument is a full
            // expression, which may include comparisons and and/or.
            if (Accept("("))
            {
                List<Func<Value>> arguments = new List<Func<Value>>();
                if (!Accept(")"))
                {
                    do
                    {
                        arguments.Add(ParseOr());
                    }
                    while (Accept(","));
                    Expect(")");
                }

                return MakeCall(token, arguments.ToArray());
            }

            return MakeName(token);
        }

        /// <summary>
        /// Binds a name at parse time in this order: function parameters, then table variables,
        /// then unknown names. The last two still look the name up at every run.
        /// </summary>
        private Func<Value> MakeName(string name)
        {
            if (locals.ContainsKey(name))
            {
                // The value is read from locals at call time. CallUser fills the entry before the
                // body runs.
                return () => Value.Of(locals[name]);
            }

            Variable variable;
            if (variables.TryGetValue(name, out variable))
            {
                if (!variable.HasValue)
                {
                    sawUnsetVariable = true;
                }

                // The name is looked up again at run time, so a value set or replaced after
                // parsing is seen. A variable that has lost its value throws
                // EQUATION_UNDEFINED_VARIABLE.
                return () =>
                {
                    Variable v;
                    if (!variables.TryGetValue(name, out v) || !v.HasValue)
                    {
                        throw new EvaluationException(EquationErrors.EQUATION_UNDEFINED_VARIABLE);
                    }

                    return v.Text != null ? Value.Of(v.Text) : Value.Of(v.Number);
                };
            }

            // With requireDefs set, a name that is neither a parameter nor in the table fails the
            // parse at once.
            if (requireDefs)
            {
                throw new EvaluationException(EquationErrors.EQUATION_UNDEFINED_VARIABLE);
            }

            // Unknown when parsed: it may be added to the table before the definition runs.
            return () =>
            {
                Variable v;
                if (!variables.TryGetValue(name, out v) || !v.HasValue)
                {
                    throw new EvaluationException(EquationErrors.EQUATION_UNDEFINED_VARIABLE);
                }

                return v.Text != null ? Value.Of(v.Text) : Value.Of(v.Number);
            };
        }

        /// <summary>
        /// User functions are checked before built-ins, so a user function named sin hides the
        /// built-in. The number of arguments is checked here, at parse time.
        /// </summary>
        private Func<Value> MakeCall(string name, Func<Value>[] args)
        {
            UserFunction user;
            if (functions.TryGetValue(name, out user))
            {
                if (args.Length != user.Parameters.Length)
                {
                    throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                }

                return () => CallUser(user, args);
            }

            // Built-in names ignore case. Each case checks its argument count at parse time,
            // through Unary, Binary or Many.
            switch (name.ToLowerInvariant())
            {
                case "abs": return Unary(args, Math.Abs);
                case "sqrt":
                case "sqr":
                    return Unary(args, x =>
                    {
                        if (x < 0)
                        {
                            throw new EvaluationException(EquationErrors.EQUATION_DOMAIN_ERROR);
                        }

                        return Math.Sqrt(x);
                    });
                case "sin": return Unary(args, Math.Sin);
                case "cos": return Unary(args, Math.Cos);
                case "tan": return Unary(args, Math.Tan);
                case "sec": return Unary(args, x => 1 / Math.Cos(x));
                case "csc": return Unary(args, x => 1 / Math.Sin(x));
                case "cot": return Unary(args, x => 1 / Math.Tan(x));
                case "asin":
                case "arcsin": return Unary(args, Math.Asin);
                case "acos":
                case "arccos": return Unary(args, Math.Acos);
                case "atan":
                case "arctan": return Unary(args, Math.Atan);
                case "sinh": return Unary(args, Math.Sinh);
                case "cosh": return Unary(args, Math.Cosh);
                case "tanh": return Unary(args, Math.Tanh);
                case "exp": return Unary(args, Math.Exp);
                case "ln": return Unary(args, Math.Log);
                case "log":
                    // With two arguments the second is the base: log(8,2) gives 3. With one
                    // argument the base is 10.
                    if (args.Length == 2)
                    {
                        return () => Value.Of(Math.Log(args[0]().AsNumber(), args[1]().AsNumber()));
                    }

                    return Unary(args, Math.Log10);
                case "int":
                case "floor": return Unary(args, Math.Floor);
                case "ceil": return Unary(args, Math.Ceiling);
                case "frac": return Unary(args, x => x - Math.Truncate(x));
                case "sign":
                case "sgn": return Unary(args, x => Math.Sign(x));
                case "deg": return Unary(args, x => x * 180 / Math.PI);
                case "rad": return Unary(args, x => x * Math.PI / 180);
                case "fact": return Unary(args, Factorial);
                case "round":
                    if (args.Length == 2)
                    {
                        // Halves round away from zero: round(2.5) gives 3 and round(-2.5) gives
                        // -3. round(3.14159,2) gives 3.14.
                        return () => Value.Of(Math.Round(args[0]().AsNumber(), (int)args[1]().AsNumber(), MidpointRounding.AwayFromZero));
                    }

                    return Unary(args, x => Math.Round(x, MidpointRounding.AwayFromZero));
                case "mod":
                    return Binary(args, (a, b) =>
                    {
                        if (b == 0)
                        {
                            throw new EvaluationException(EquationErrors.EQUATION_DIVIDE_BY_ZERO);
                        }

                        // The result takes the divisor's sign: mod(-7,3) = -7 - 3*floor(-2.33) =
                        // -7 + 9 = 2.
                        return a - b * Math.Floor(a / b);
                    });
                case "gcd":
                // Arguments are truncated to whole numbers first, so gcd(12,18) gives 6.
                case "gcf": return Binary(args, (a, b) => Gcd((int)Math.Abs(a), (int)Math.Abs(b)));
                case "lcm":
                    return Binary(args, (a, b) =>
                    {
                        int g = Gcd((int)Math.Abs(a), (int)Math.Abs(b));
                        // lcm(4,6) is 24/2, which is 12. If both arguments are 0, g is 0 and the
                        // result is 0.
                        return g == 0 ? 0 : Math.Abs(a * b) / g;
                    });
                // Any number of arguments, at least one, is compared: min(3,1,2) gives 1.
                case "min": return Many(args, values => { double m = values[0]; foreach (double v in values) m = Math.Min(m, v); return m; });
                case "max": return Many(args, values => { double m = values[0]; foreach (double v in values) m = Math.Max(m, v); return m; });
                case "if":
                    if (args.Length != 3)
                    {
                        throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                    }

                    // Only the chosen branch runs, so if(x=0, 0, 1/x) does not divide by zero.
                    return () => args[0]().AsNumber() != 0 ? args[1]() : args[2]();
                case "choose":
                    if (args.Length < 2)
                    {
                        throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
                    }

                    return () =>
                    {
                        // The index is 1-based and counts the choices after it, so choose(2,a,b,c)
                        // gives b. A fractional index is truncated, and 0 or an index past the
                        // last choice is a domain error.
                        int index = (int)args[0]().AsNumber();
                        if (index < 1 || index >= args.Length)
                        {
                            throw new EvaluationException(EquationErrors.EQUATION_DOMAIN_ERROR);
                        }

                        return args[index]();
                    };
                case "rand":
                case "randint":
                    return MakeRandom(args);
                default:
                    throw new EvaluationException(requireDefs ? EquationErrors.EQUATION_UNDEFINED_VARIABLE : EquationErrors.EQUATION_SYNTAX_ERROR);
            }
        }

        /// <summary>
        /// rand() is a number from 0 up to 1; rand(n) a whole number from 1 to n; rand(a,b) a
        /// whole number from a to b; rand(a,b,step) a number from a to b in steps of step.
        /// </summary>
        private static Func<Value> MakeRandom(Func<Value>[] args)
        {
            switch (args.Length)
            {
                case 0:
                    return () => Value.Of(RandomNumbers.NextDouble());
                case 1:
                    // floor(n) sets the range: for n = 6, a draw in [0,1) times 6, floored, plus 1
                    // gives 1 to 6.
                    return () => Value.Of(1 + Math.Floor(RandomNumbers.NextDouble() * Math.Floor(args[0]().AsNumber())));
                case 2:
                case 3:
                    return () =>
                    {
                        double low = args[0]().AsNumber(), high = args[1]().AsNumber();
                        double step = args.Length == 3 ? Math.Abs(args[2]().AsNumber()) : 1;
                        if (high < low || step == 0)
                        {
                            throw new EvaluationException(EquationErrors.EQUATION_DOMAIN_ERROR);
                        }

                        // count is the number of steps that fit, plus one. For rand(1,2,0.25),
                        // (2-1)/0.25 is 4, so count is 5, giving 1, 1.25, 1.5, 1.75 or 2. The 1e-9
                        // keeps a span such as 0.3/0.1 from flooring to 2.
                        long count = (long)Math.Floor((high - low) / step + 1e-9) + 1;
                        long pick = (long)Math.Floor(RandomNumbers.NextDouble() * count);
                        // Rounding to 10 decimals removes drift such as 0.1*3 =
                        // 0.30000000000000004.
                        return Value.Of(Math.Round(low + pick * step, 10));
                    };
                default:
                    throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }
        }

        /// <summary>
        /// Arguments are evaluated before any parameter is set, so in f(f(2)) the inner call runs
        /// with the outer locals still intact. Every argument must read as a number.
        /// </summary>
        private Value CallUser(UserFunction user, Func<Value>[] args)
        {
            double[] values = new double[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                values[i] = args[i]().AsNumber();
            }

            // A copy is taken so that the finally block can restore the caller's parameters even
            // when the body throws. Without it, a call inside another function's body would
            // overwrite that function's parameters.
            Dictionary<string, double> saved = new Dictionary<string, double>(locals);
            try
            {
                for (int i = 0; i < values.Length; i++)
                {
                    locals[user.Parameters[i]] = values[i];
                }

                return user.Body();
            }
            finally
            {
                locals.Clear();
                foreach (KeyValuePair<string, double> pair in saved)
                {
                    locals[pair.Key] = pair.Value;
                }
            }
        }

        private static double Factorial(double n)
        {
            // Only whole numbers from 0 to 170 are accepted. 171! is larger than the biggest
            // double.
            if (n < 0 || n > 170 || n != Math.Floor(n))
            {
                throw new EvaluationException(EquationErrors.EQUATION_DOMAIN_ERROR);
            }

            double f = 1;
            for (int i = 2; i <= n; i++)
            {
                f *= i;
            }

            return f;
        }

        /// <summary>
        /// Checks for exactly one argument at parse time and passes its numeric value to f at run
        /// time; Binary does the same for two arguments, and Many for one or more.
        /// </summary>
        private static Func<Value> Unary(Func<Value>[] args, Func<double, double> f)
        {
            if (args.Length != 1)
            {
                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }

            return () => Value.Of(f(args[0]().AsNumber()));
        }

        private static Func<Value> Binary(Func<Value>[] args, Func<double, double, double> f)
        {
            if (args.Length != 2)
            {
                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }

            return () => Value.Of(f(args[0]().AsNumber(), args[1]().AsNumber()));
        }

        private static Func<Value> Many(Func<Value>[] args, Func<double[], double> f)
        {
            if (args.Length == 0)
            {
                throw new EvaluationException(EquationErrors.EQUATION_SYNTAX_ERROR);
            }

            return () =>
            {
                double[] values = new double[args.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    values[i] = args[i]().AsNumber();
                }

                return Value.Of(f(values));
            };
        }

        #endregion
    }
}
