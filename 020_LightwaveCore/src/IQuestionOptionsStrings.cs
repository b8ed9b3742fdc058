/*
 * Declares the text that question options read to label answer choices and question types. Another
 * implementation can replace the built-in literals without changing the logic that builds the
 * choice lists.
 */
namespace Lightwave.Core
{
    /// <summary>
    /// Represents an interface of question option strings
    /// </summary>
    public interface IQuestionOptionsStrings
    {
        /// <summary>
        /// The six letter labels are copied in order into a position-indexed array, so choice 1
        /// labels button A.
        /// </summary>
        string MCLetterChoice1ShortDisplayString { get; }
        string MCLetterChoice2ShortDisplayString { get; }
        string MCLetterChoice3ShortDisplayString { get; }
        string MCLetterChoice4ShortDisplayString { get; }
        string MCLetterChoice5ShortDisplayString { get; }
        string MCLetterChoice6ShortDisplayString { get; }
        /// <summary>
        /// The number labels fill a second array of the same length; the answer format chooses
        /// which array relabels the choices.
        /// </summary>
        string MCNumberChoice1ShortDisplayString { get; }
        string MCNumberChoice2ShortDisplayString { get; }
        string MCNumberChoice3ShortDisplayString { get; }
        string MCNumberChoice4ShortDisplayString { get; }
        string MCNumberChoice5ShortDisplayString { get; }
        string MCNumberChoice6ShortDisplayString { get; }
        /// <summary>
        /// True/false and yes/no pairs have both a short and a long form; the short form is what
        /// the answer display string joins.
        /// </summary>
        string TrueShortDisplayString { get; }
        string TrueLongDisplayString { get; }
        string FalseShortDisplayString { get; }
        string FalseLongDisplayString { get; }
        string YesShortDisplayString { get; }
        string YesLongDisplayString { get; }
        string NoShortDisplayString { get; }
        string NoLongDisplayString { get; }
        /// <summary>
        /// Each question type has one label; the multiple-choice types have a letter variant and a
        /// number variant, chosen by the answer format.
        /// </summary>
        string MC2LettersQuestionTypeDisplayString { get; }
        string MC3LettersQuestionTypeDisplayString { get; }
        string MC4LettersQuestionTypeDisplayString { get; }
        string MC5LettersQuestionTypeDisplayString { get; }
        string MC6LettersQuestionTypeDisplayString { get; }
        string MC2NumbersQuestionTypeDisplayString { get; }
        string MC3NumbersQuestionTypeDisplayString { get; }
        string MC4NumbersQuestionTypeDisplayString { get; }
        string MC5NumbersQuestionTypeDisplayString { get; }
        string MC6NumbersQuestionTypeDisplayString { get; }
        string NumericQuestionTypeDisplayString { get; }
        string TrueFalseQuestionTypeDisplayString { get; }
        string YesNoQuestionTypeDisplayString { get; }
        string ShortAnswerQuestionTypeDisplayString { get; }
    }
}
