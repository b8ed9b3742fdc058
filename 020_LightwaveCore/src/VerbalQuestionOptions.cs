/*
 * Holds the question type, answer format and selected answer for one verbal question, and turns
 * them into display text. Setting Strings builds the letter and number label arrays and one
 * FixedAnswerChoice list per question type. FixedAnswerChoices returns the list for the current
 * SelectedQuestionType, so selections made under one type stay in that type's list. Setting
 * SelectedAnswerFormat relabels the current multiple-choice list from those arrays, so the type
 * must be set first. AnswerDisplayString, AreMultipleAnswersSelected and ClearAnswer each work on
 * the answer the current type uses: choice selections, ShortAnswerAnswer or NumericAnswer.
 */
namespace Lightwave.Core
{
    using System.Collections.Generic;
    using static garviNo.Device.ControlMap;

    /// <summary>
    /// represents the state of question options pertaining to verbal question types.
    /// An instance of the same type can be provided to the ResponseDeviceSimulator
    /// to simulate ResponseDevice answers to a question 
    /// </summary>
    public class VerbalQuestionOptions
    {
        #region Variables

        /// <summary>
        /// AnswerDisplayString returns this whenever the computed answer is null or empty.
        /// </summary>
        private const string NO_ANSWER = "---";

        /// <summary>
        /// Six short labels per format, indexed by choice position; the format setter copies entry
        /// i onto choice i of the current list.
        /// </summary>
        private string[] mcLetterChoices;
        private string[] mcNumberChoices;
        private AnswerFormat selectedAnswerFormat;
        /// <summary>
        /// Compared by reference in the Strings setter; assigned only through that setter, which
        /// also rebuilds the lists.
        /// </summary>
        private IQuestionOptionsStrings strings;
        /// <summary>
        /// Keyed by question type and filled by InitFixedChoices. Looking up a type that was never
        /// added makes FixedAnswerChoices throw KeyNotFoundException.
        /// </summary>
        private Dictionary<QuestionTypes, List<FixedAnswerChoice>> fixedChoices = new Dictionary<QuestionTypes, List<FixedAnswerChoice>>();

        #endregion
        #region Lifecycle

        /// <summary>
        /// Creates a question options instance
        /// </summary>
        public VerbalQuestionOptions()
        {
            // Must come first: it fills the choice lists that the SelectedAnswerFormat setter
            // below reads. With the dictionary still empty, that lookup would throw.
            this.Strings = new DefaultQuestionOptionsStrings();

            // Set before the format because the format setter relabels only when the current type
            // is multiple choice, and only that type's list.
            this.SelectedQuestionType = QuestionTypes.MultipleChoice4;
            // With Letters, the MultipleChoice4 labels are rewritten from mcLetterChoices, the
            // same text InitFixedChoices already gave them.
            this.SelectedAnswerFormat = AnswerFormat.Letters;

            // Answer and MarginOfError start as null; AnswerDisplayString turns a null answer into
            // NO_ANSWER.
            this.NumericAnswer = new NumericAnswerChoice();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets or sets the strings used to display the state
        /// </summary>
        public IQuestionOptionsStrings Strings
        {
            get
            {
                return this.strings;
            }

            set
            {
                // A reference comparison. Assigning the same object again skips the rebuild, while
                // a newly boxed DefaultQuestionOptionsStrings never matches the stored one and
                // always triggers it.
                if (this.strings != value)
                {
                    // Stored before the arrays are built because the lines below read through the
                    // Strings property.
                    this.strings = value;

                    this.mcLetterChoices = new string[] {
                        this.Strings.MCLetterChoice1ShortDisplayString,
                        this.Strings.MCLetterChoice2ShortDisplayString,
                        this.Strings.MCLetterChoice3ShortDisplayString,
                        this.Strings.MCLetterChoice4ShortDisplayString,
                        this.Strings.MCLetterChoice5ShortDisplayString,
                        this.Strings.MCLetterChoice6ShortDisplayString
                    };

                    // Built parallel to the letter array, so the same index gives the same
                    // position in either format.
                    this.mcNumberChoices = new string[] { 
                        this.Strings.MCNumberChoice1ShortDisplayString,
                        this.Strings.MCNumberChoice2ShortDisplayString,
                        this.Strings.MCNumberChoice3ShortDisplayString,
                        this.Strings.MCNumberChoice4ShortDisplayString,
                        this.Strings.MCNumberChoice5ShortDisplayString,
                        this.Strings.MCNumberChoice6ShortDisplayString
                    };

                    // The rebuild discards every existing FixedAnswerChoice, which drops all
                    // selections and any number relabelling. The new lists carry letter labels
                    // whatever SelectedAnswerFormat holds.
                    this.InitFixedChoices();
                }
            }
        }

        /// <summary>
        /// Gets or sets the question type
        /// </summary>
        public QuestionTypes SelectedQuestionType { get; set; }

        /// <summary>
        /// Gets or sets the question answer format
        /// </summary>
        public AnswerFormat SelectedAnswerFormat
        {
            get
            {
                return this.selectedAnswerFormat;
            }

            set
            {
                // The format is stored even for types that are not multiple choice, so
                // QuestionTypeDisplayString picks the matching variant if the type later changes.
                // Changing SelectedQuestionType afterwards does not relabel any list.
                this.selectedAnswerFormat = value;

                // Only multiple-choice lists are relabelled; true/false and yes/no keep their own
                // text whatever the format.
                if (this.SelectedQuestionType == QuestionTypes.MultipleChoice2 ||
                    this.SelectedQuestionType == QuestionTypes.MultipleChoice3 ||
                    this.SelectedQuestionType == QuestionTypes.MultipleChoice4 ||
                    this.SelectedQuestionType == QuestionTypes.MultipleChoice5 ||
                    this.SelectedQuestionType == QuestionTypes.MultipleChoice6)
                {
                    // Index i addresses both the list and the six-entry arrays; no list holds more
                    // than six choices, so i stays in range.
                    for (int i = 0; i < this.FixedAnswerChoices.Count; i++)
                    {
                        // NotApplicable leaves this empty, so the guard below keeps the existing
                        // labels.
                        string answerChoiceText = "";
                        if (this.selectedAnswerFormat == AnswerFormat.Letters)
                        {
                            answerChoiceText = this.mcLetterChoices[i];
                        }
                        else if (this.selectedAnswerFormat == AnswerFormat.Numbers)
                        {
                            // By position: index 3 of MultipleChoice4 takes the fourth label,
                            // which is "4" with the default strings.
                            answerChoiceText = this.mcNumberChoices[i];
                        }

                        if (!string.IsNullOrEmpty(answerChoiceText))
                        {
                            // Both texts are overwritten while button ids stay as built. For
                            // example, MultipleChoice3 under Numbers shows 1, 2, 3 but still sends
                            // A, B, C.
                            this.FixedAnswerChoices[i].ShortDisplayString = answerChoiceText;
                            this.FixedAnswerChoices[i].LongDisplayString = answerChoiceText;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the numeric answer
        /// </summary>
        public NumericAnswerChoice NumericAnswer { get; private set; }

        /// <summary>
        /// Gets or sets the answer for Short Answer question types
        /// </summary>
        public string ShortAnswerAnswer { get; set; }

        /// <summary>
        /// Gets the fixed answer choices (eg, in running simulator screen, it is the 'indicator buttons', such as 
        /// 'A', 'B', 'C', '1', '2' etc. below a question). This list contains these indicator buttons in the currently
        /// selected question type
        /// </summary>
        public List<FixedAnswerChoice> FixedAnswerChoices
        {
            get
            {
                // Looks up the current type's list on every call and hands out the stored list
                // itself, so setting IsSelected on its items changes the stored state directly.
                return this.fixedChoices[this.SelectedQuestionType];
            }
        }

        /// <summary>
        /// Gets the current answer in display form
        /// </summary>
        public string AnswerDisplayString
        {
            get
            {
                string returnValue = NO_ANSWER;
                // A non-empty list means a choice-based type; Numeric and ShortAnswer have empty
                // lists and fall through to the branches below.
                if (this.FixedAnswerChoices.Count > 0)
                {
                    returnValue = "";
                    // Selected short labels are joined in list order with no separator; for
                    // example, A and C selected gives "AC", and nothing selected gives "", which
                    // becomes NO_ANSWER.
                    foreach (FixedAnswerChoice choice in this.FixedAnswerChoices)
                    {
                        if (choice.IsSelected)
                        {
                            returnValue += choice.ShortDisplayString;
                        }
                    }
                }
                else if (this.SelectedQuestionType == QuestionTypes.ShortAnswer)
                {
                    // A null or empty ShortAnswerAnswer is turned into NO_ANSWER by the check
                    // below.
                    returnValue = this.ShortAnswerAnswer;
                }
                else
                {
                    // Reached for Numeric; only the answer is shown, and the margin of error is
                    // left out.
                    returnValue = this.NumericAnswer.Answer;
                }

                // Treats no selection, a null answer and an empty string the same way.
                if (string.IsNullOrEmpty(returnValue))
                {
                    returnValue = NO_ANSWER;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// True only when at least two choices are selected; the loop stops at the second one.
        /// Returns false for none or one selected, and for the empty Numeric and ShortAnswer lists.
        /// </summary>
        public bool AreMultipleAnswersSelected
        {
            get
            {
                bool multipleAnswers = false;
                bool firstFound = false;
                foreach (FixedAnswerChoice choice in this.FixedAnswerChoices)
                {
                    if (choice.IsSelected)
                    {
                        if (firstFound)
                        {
                            multipleAnswers = true;
                            break;
                        }

                        firstFound = true;
                    }
                }

                return multipleAnswers;
            }
        }

        /// <summary>
        /// Gets the current question type in display form
        /// </summary>
        public string QuestionTypeDisplayString
        {
            get
            {
                // Stays empty for any type not listed below, and for a multiple-choice type whose
                // format is NotApplicable.
                string returnValue = "";

                switch (this.SelectedQuestionType)
                {
                    case QuestionTypes.MultipleChoice2:
                        if (this.SelectedAnswerFormat == AnswerFormat.Letters)
                        {
                            returnValue = this.Strings.MC2LettersQuestionTypeDisplayString;
                        }
                        else if (this.SelectedAnswerFormat == AnswerFormat.Numbers)
                        {
                            returnValue = this.Strings.MC2NumbersQuestionTypeDisplayString;
                        }
                        break;
                    case QuestionTypes.MultipleChoice3:
                        if (this.SelectedAnswerFormat == AnswerFormat.Letters)
                        {
                            returnValue = this.Strings.MC3LettersQuestionTypeDisplayString;
                        }
                        else if (this.SelectedAnswerFormat == AnswerFormat.Numbers)
                        {
                            returnValue = this.Strings.MC3NumbersQuestionTypeDisplayString;
                        }
                        break;
                    case QuestionTypes.MultipleChoice4:
                        if (this.SelectedAnswerFormat == AnswerFormat.Letters)
                        {
                            returnValue = this.Strings.MC4LettersQuestionTypeDisplayString;
                        }
                        else if (this.SelectedAnswerFormat == AnswerFormat.Numbers)
                        {
                            returnValue = this.Strings.MC4NumbersQuestionTypeDisplayString;
                        }
                        break;
                    case QuestionTypes.MultipleChoice5:
                        if (this.SelectedAnswerFormat == AnswerFormat.Letters)
                        {
                            returnValue = this.Strings.MC5LettersQuestionTypeDisplayString;
                        }
                        else if (this.SelectedAnswerFormat == AnswerFormat.Numbers)
                        {
                            returnValue = this.Strings.MC5NumbersQuestionTypeDisplayString;
                        }
                        break;
                    case QuestionTypes.MultipleChoice6:
                        if (this.SelectedAnswerFormat == AnswerFormat.Letters)
                        {
                            returnValue = this.Strings.MC6LettersQuestionTypeDisplayString;
                        }
                        else if (this.SelectedAnswerFormat == AnswerFormat.Numbers)
                        {
                            returnValue = this.Strings.MC6NumbersQuestionTypeDisplayString;
                        }
                        break;
                    // These four types have one label each, whatever the answer format.
                    case QuestionTypes.Numeric:
                        returnValue = this.Strings.NumericQuestionTypeDisplayString;
                        break;
                    case QuestionTypes.TrueFalse:
                        returnValue = this.Strings.TrueFalseQuestionTypeDisplayString;
                        break;
                    case QuestionTypes.YesNo:
                        returnValue = this.Strings.YesNoQuestionTypeDisplayString;
                        break;
                    case QuestionTypes.ShortAnswer:
                        returnValue = this.Strings.ShortAnswerQuestionTypeDisplayString;
                        break;
                }
                return returnValue;
            }
        }

        /// <summary>
        /// Clears the answer choices
        /// </summary>
        public void ClearAnswer()
        {
            // Clears only the current type's answer; selections held in other types' lists are
            // kept.
            if (this.SelectedQuestionType == QuestionTypes.Numeric)
            {
                // Set to empty rather than null; AnswerDisplayString shows NO_ANSWER either way.
                this.NumericAnswer.Answer = "";
                this.NumericAnswer.MarginOfError = "";
            }
            else if (this.SelectedQuestionType == QuestionTypes.ShortAnswer)
            {
                this.ShortAnswerAnswer = "";
            }
            else
            {
                // Covers every other type, including true/false and yes/no; a type with no list in
                // the dictionary makes this lookup throw.
                foreach (FixedAnswerChoice choice in this.FixedAnswerChoices)
                {
                    choice.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Builds one list per question type from the current Strings. MultipleChoiceN gets N
        /// choices, and Numeric and ShortAnswer get empty lists so FixedAnswerChoices still works
        /// for them.
        /// </summary>
        private void InitFixedChoices()
        {
            // Clearing first lets a later Strings assignment call this again without Add throwing
            // on duplicate keys.
            this.fixedChoices.Clear();

            // An empty list sends AnswerDisplayString to the text-answer branches for this type.
            this.fixedChoices.Add(QuestionTypes.Numeric, new List<FixedAnswerChoice>());

            this.fixedChoices.Add(QuestionTypes.ShortAnswer, new List<FixedAnswerChoice>());

            this.fixedChoices.Add(QuestionTypes.MultipleChoice2, new List<FixedAnswerChoice>());
            // Every type reuses button ids from A upward, so the id depends only on position,
            // e.g. True and Yes both send A.
            this.fixedChoices[QuestionTypes.MultipleChoice2].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice1ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.MultipleChoice2].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice2ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));

            this.fixedChoices.Add(QuestionTypes.MultipleChoice3, new List<FixedAnswerChoice>());
            // Each list gets its own FixedAnswerChoice objects, so selecting B under
            // MultipleChoice3 leaves B under MultipleChoice4 unselected.
            this.fixedChoices[QuestionTypes.MultipleChoice3].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice1ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.MultipleChoice3].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice2ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));
            this.fixedChoices[QuestionTypes.MultipleChoice3].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice3ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.C));

            this.fixedChoices.Add(QuestionTypes.MultipleChoice4, new List<FixedAnswerChoice>());
            this.fixedChoices[QuestionTypes.MultipleChoice4].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice1ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.MultipleChoice4].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice2ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));
            this.fixedChoices[QuestionTypes.MultipleChoice4].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice3ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.C));
            this.fixedChoices[QuestionTypes.MultipleChoice4].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice4ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.D));

            this.fixedChoices.Add(QuestionTypes.MultipleChoice5, new List<FixedAnswerChoice>());
            this.fixedChoices[QuestionTypes.MultipleChoice5].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice1ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.MultipleChoice5].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice2ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));
            this.fixedChoices[QuestionTypes.MultipleChoice5].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice3ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.C));
            this.fixedChoices[QuestionTypes.MultipleChoice5].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice4ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.D));
            this.fixedChoices[QuestionTypes.MultipleChoice5].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice5ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.E));

            this.fixedChoices.Add(QuestionTypes.MultipleChoice6, new List<FixedAnswerChoice>());
            this.fixedChoices[QuestionTypes.MultipleChoice6].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice1ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.MultipleChoice6].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice2ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));
            this.fixedChoices[QuestionTypes.MultipleChoice6].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice3ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.C));
            this.fixedChoices[QuestionTypes.MultipleChoice6].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice4ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.D));
            this.fixedChoices[QuestionTypes.MultipleChoice6].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice5ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.E));
            this.fixedChoices[QuestionTypes.MultipleChoice6].Add(new FixedAnswerChoice(this.Strings.MCLetterChoice6ShortDisplayString, (ushort)MultipleChoiceAnswerButtonId.F));

            this.fixedChoices.Add(QuestionTypes.TrueFalse, new List<FixedAnswerChoice>());
            // The two-string constructor keeps a long form that differs from the short one; the
            // one-string constructor used above copies the short text into both.
            this.fixedChoices[QuestionTypes.TrueFalse].Add(new FixedAnswerChoice(this.Strings.TrueShortDisplayString, this.Strings.TrueLongDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.TrueFalse].Add(new FixedAnswerChoice(this.Strings.FalseShortDisplayString, this.Strings.FalseLongDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));

            this.fixedChoices.Add(QuestionTypes.YesNo, new List<FixedAnswerChoice>());
            this.fixedChoices[QuestionTypes.YesNo].Add(new FixedAnswerChoice(this.Strings.YesShortDisplayString, this.Strings.YesLongDisplayString, (ushort)MultipleChoiceAnswerButtonId.A));
            this.fixedChoices[QuestionTypes.YesNo].Add(new FixedAnswerChoice(this.Strings.NoShortDisplayString, this.Strings.NoLongDisplayString, (ushort)MultipleChoiceAnswerButtonId.B));
        }

        #endregion
    }
}
