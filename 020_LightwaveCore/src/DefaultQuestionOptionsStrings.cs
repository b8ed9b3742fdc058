/*
 * Supplies the built-in display text that VerbalQuestionOptions assigns in its constructor. Every
 * getter returns a fixed literal, so the struct holds no state and any two instances give
 * identical text. VerbalQuestionOptions reads the choice labels by position and the type labels by
 * question type and answer format, so each value here must stay in step with the choice lists
 * built there.
 */
namespace Lightwave.Core
{
    /// <summary>
    /// A struct with no fields; stored in an IQuestionOptionsStrings variable it is boxed, so each
    /// assignment gives a distinct reference even though the text is identical.
    /// </summary>
    public struct DefaultQuestionOptionsStrings : IQuestionOptionsStrings
    {
        #region IQuestionState Members

        /// <summary>
        /// Letter labels A to F are read by position: label N becomes choice N of every
        /// multiple-choice list, paired with button ids A upward, so their order must match those
        /// ids.
        /// </summary>
        public string MCLetterChoice1ShortDisplayString
        {
            get { return "A"; }
        }

        public string MCLetterChoice2ShortDisplayString
        {
            get { return "B"; }
        }

        public string MCLetterChoice3ShortDisplayString
        {
            get { return "C"; }
        }

        public string MCLetterChoice4ShortDisplayString
        {
            get { return "D"; }
        }

        public string MCLetterChoice5ShortDisplayString
        {
            get { return "E"; }
        }

        public string MCLetterChoice6ShortDisplayString
        {
            get { return "F"; }
        }

        /// <summary>
        /// Number labels 1 to 6 are used only when the answer format is Numbers; they replace the
        /// letter text at the same position and leave the button id unchanged.
        /// </summary>
        public string MCNumberChoice1ShortDisplayString
        {
            get { return "1"; }
        }

        public string MCNumberChoice2ShortDisplayString
        {
            get { return "2"; }
        }

        public string MCNumberChoice3ShortDisplayString
        {
            get { return "3"; }
        }

        public string MCNumberChoice4ShortDisplayString
        {
            get { return "4"; }
        }

        public string MCNumberChoice5ShortDisplayString
        {
            get { return "5"; }
        }

        public string MCNumberChoice6ShortDisplayString
        {
            get { return "6"; }
        }

        /// <summary>
        /// True and False reuse the button ids of the first two letter choices. The short form "F"
        /// matches MCLetterChoice6, but the two never share a choice list, so labels within one
        /// list stay distinct.
        /// </summary>
        public string TrueShortDisplayString
        {
            get { return "T"; }
        }

        /// <summary>
        /// True/false and yes/no choices keep a separate long form; multiple-choice choices carry
        /// the short text in both fields.
        /// </summary>
        public string TrueLongDisplayString
        {
            get { return "True (+)"; }
        }

        public string FalseShortDisplayString
        {
            get { return "F"; }
        }

        public string FalseLongDisplayString
        {
            get { return "False (-)"; }
        }

        public string YesShortDisplayString
        {
            get { return "Y"; }
        }

        public string YesLongDisplayString
        {
            get { return "Yes (+)"; }
        }

        public string NoShortDisplayString
        {
            get { return "N"; }
        }

        public string NoLongDisplayString
        {
            get { return "No (-)"; }
        }

        /// <summary>
        /// Type labels name the range of choices; for example, four letter choices give A-D,
        /// matching the four entries built for MultipleChoice4.
        /// </summary>
        public string MC2LettersQuestionTypeDisplayString
        {
            get { return "A-B"; }
        }

        public string MC3LettersQuestionTypeDisplayString
        {
            get { return "A-C"; }
        }

        public string MC4LettersQuestionTypeDisplayString
        {
            get { return "A-D"; }
        }

        public string MC5LettersQuestionTypeDisplayString
        {
            get { return "A-E"; }
        }

        public string MC6LettersQuestionTypeDisplayString
        {
            get { return "A-F"; }
        }

        public string MC2NumbersQuestionTypeDisplayString
        {
            get { return "1-2"; }
        }

        public string MC3NumbersQuestionTypeDisplayString
        {
            get { return "1-3"; }
        }

        public string MC4NumbersQuestionTypeDisplayString
        {
            get { return "1-4"; }
        }

        public string MC5NumbersQuestionTypeDisplayString
        {
            get { return "1-5"; }
        }

        public string MC6NumbersQuestionTypeDisplayString
        {
            get { return "1-6"; }
        }

        /// <summary>
        /// Numeric and short-answer types have no fixed choices, so this label and the typed answer
        /// are the only text describing them.
        /// </summary>
        public string NumericQuestionTypeDisplayString
        {
            get { return "123"; }
        }

        public string TrueFalseQuestionTypeDisplayString
        {
            get { return "T/F"; }
        }

        public string YesNoQuestionTypeDisplayString
        {
            get { return "Y/N"; }
        }

        public string ShortAnswerQuestionTypeDisplayString
        {
            get { return "Short Answer"; }
        }

        #endregion
    }
}
