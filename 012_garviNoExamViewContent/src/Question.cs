/*
 * Models an exam question: its IDs, variable-group fields, flag bytes, metadata, per-type tag
 * settings, and the word-processor data for the question and answer text. CorrectAnswers and
 * AnswerChoices come from one of two sources. They use the recalculated values when
 * HasRecalculated is true and RecalculatedValues is set. Otherwise they use values extracted
 * afresh, on each read, from the styled question and answer text through ExamViewUtilities.
 * QuestionExtractedValues copies the keyed results of that extraction into typed properties. Each
 * tag class holds the numeric settings for one question type, gathered in QuestionTypes.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace garviNo.ExamViewContent
{
    public class ExamViewQuestion
    {
        public ExamViewQuestion()
        {
        }

        
        public int QuestionId { get; set; }
        public int BankId { get; set; }
        public QuestionType Type { get; set; }        
        public int NarrativeId { get; set; }
        public long narrativeBankID { get; set; }

        public Int32[] guidOffset { get; set; }
        public ulong VarGroupId { get; set; }
        public ulong CreateTime { get; set; }
        public int NumVariables { get; set; }
        public int Flags { get; set; }
        public byte ExcludeFromTest { get; set; }
        public byte UsedOnStateTest { get; set; }
        public byte MrPartialCredit { get; set; }
        public byte FixedWidth { get; set; }
        public int AnswerSpace { get; set; }
        public Dictionary<String, String> objStateInfo { get; set; }
        public QuestionInformation QuestionInfo { get; set; }
        public QuestionTypes QuestionType { get; set; }
        public WordProcessorData AnswerWPData { get; set; }
        public WordProcessorData QuestionWPData { get; set; }
        public ExamViewVariables[] AllVariables { get; set; }

        /// <summary>
        /// Resets whichever word-processor text is present and skips a null one. A question with no
        /// answer data can still be reset.
        /// </summary>
        public void ResetStyles()
        {
            if (QuestionWPData != null)
            {
                QuestionWPData.ResetStyles();
            }
            if (AnswerWPData != null)
            {
                AnswerWPData.ResetStyles();
            }
        }
        /// <summary>
        /// The setter is internal, so only this assembly can flip it. Together with a non-null
        /// RecalculatedValues it switches both answer properties to the recalculated arrays.
        /// </summary>
        internal bool HasRecalculated { get; set; }

        /// <summary>
        /// This is a public field, not a property. Its contents are ignored unless HasRecalculated
        /// is also true.
        /// </summary>
        public RecalculateQuestionValues RecalculatedValues;


        public string[] CorrectAnswers
        {
            get
            {
                // Both conditions must hold. A flag without values, or values without the flag,
                // falls back to extraction.
                if (HasRecalculated && RecalculatedValues != null)
                {
                    return RecalculatedValues.CorrectAnswers;
                }
                else
                {
                    // Runs a full extraction on every read, so reading CorrectAnswers and then
                    // AnswerChoices extracts twice. The result is null when the extraction
                    // returned no CorrectAnswers key.
                    return ExtractedValues.CorrectAnswers;
                }
            }
        }
        public string[] AnswerChoices
        {
            get
            {
                if (HasRecalculated && RecalculatedValues != null)
                {
                    return RecalculatedValues.AnswerChoices;
                }
                else
                {
                    return ExtractedValues.AnswerChoices;
                }
            }
        }

        /// <summary>
        /// Builds a new result on every get, so the values always reflect the current StyledText of
        /// both texts.
        /// </summary>
        public QuestionExtractedValues ExtractedValues
        {
            get
            {
                Dictionary<string, object> obj;
                // The utilities object is disposed when the block ends, after the result has been
                // built and returned.
                using (ExamViewUtilities evUtilities = new ExamViewUtilities())
                {
                    // Missing question or answer data is passed on as an empty string, never as
                    // null.
                    string questionText = string.Empty;
                    if (QuestionWPData != null)
                    {
                        questionText = QuestionWPData.StyledText;
                    }
                    string answerText = string.Empty;
                    if (AnswerWPData != null)
                    {
                        answerText = AnswerWPData.StyledText;
                    }

                    // Passes the Type value and the QuestionTypes tag settings along with both
                    // texts. The returned dictionary is keyed by DictionaryKeys names as strings.
                    obj = evUtilities.ExtractQuestionTextandAnswers(Type, questionText, this.QuestionType, answerText);
                    QuestionExtractedValues q = new QuestionExtractedValues(obj);
                    return q;
                }
            }
        }


        public bool IsDynamic
        {
            get
            {
                if (AllVariables != null)
                {
                    // True only for a non-null array holding at least one variable.
                    return AllVariables.Length > 0;
                }
                else
                    return false;
            }
        }
    }

    /// <summary>
    /// Holds answer choices and correct answers produced by a recalculation. Both arrays are
    /// internal, so only this assembly sets or reads them, while Feedback is public.
    /// </summary>
    public class RecalculateQuestionValues
    {
        public RecalculateQuestionValues() { }
        internal string[] AnswerChoices { get; set; }
        internal string[] CorrectAnswers { get; set; }
        public List<Feedback> Feedback { get; set; }
    }
    /// <summary>
    /// Typed view of one extraction dictionary. Any property whose key is absent stays null.
    /// </summary>
    public class QuestionExtractedValues
    {
        public QuestionExtractedValues(Dictionary<string, object> values)
        {
            // Every key is optional and checked before it is read. The array and feedback values
            // are cast directly, so a value of another type throws InvalidCastException.
            if (values.ContainsKey(DictionaryKeys.QuestionText.ToString()))
            {
                QuestionText = values[DictionaryKeys.QuestionText.ToString()].ToString();
            }

            if (values.ContainsKey(DictionaryKeys.AnswerChoices.ToString()))
            {
                AnswerChoices = (string[])values[DictionaryKeys.AnswerChoices.ToString()];
            }
            if (values.ContainsKey(DictionaryKeys.CorrectAnswers.ToString()))
            {
                CorrectAnswers = (string[])values[DictionaryKeys.CorrectAnswers.ToString()];
            }
            if (values.ContainsKey(DictionaryKeys.Rationale.ToString()))
            {
                Rationale = values[DictionaryKeys.Rationale.ToString()].ToString();
            }
            if (values.ContainsKey(DictionaryKeys.Feedback.ToString()))
            {
                // The list is taken as-is from the dictionary, so later changes to it show up here
                // as well.
                Feedbacks = (List<Feedback>)values[DictionaryKeys.Feedback.ToString()];
            }
        }

        public string QuestionText { get; set; }
        internal string[] AnswerChoices { get; set; }
        internal string[] CorrectAnswers { get; set; }
        public string Rationale { get; set; }
        public List<Feedback> Feedbacks { get; set; }

    }

    /// <summary>
    /// One feedback entry, stored as two string columns.
    /// </summary>
    public class Feedback
    {
        public Feedback()
        {
        }
        public string Column0 { get; set; }
        public string Column1 { get; set; }

    }

    /// <summary>
    /// Holds one slot per question-type tag. The constructor leaves every slot null.
    /// </summary>
    public class QuestionTypes
    {
        public QuestionTypes() { }
        public TrueFalseTag tf { get; set; }
        public ModifiedTrueFalseTag mtf { get; set; }
        public MultipleChoiceTag mc { get; set; }
        public MultipleResponseTag mr { get; set; }
        public BimodalTag bi { get; set; }
        public YesNoTag yn { get; set; }
        public NumericResponseTag nr { get; set; }
        public CompletionTag co { get; set; }
        public MatchingTag ma { get; set; }
        public ShortAnswerTag sa { get; set; }
    }

    /// <summary>
    /// Descriptive question metadata. StateStandard is the only array, so it can hold several
    /// entries, and Points is the only number.
    /// </summary>
    public class QuestionInformation
    {
        public QuestionInformation() { }

        public string Difficulty { get; set; }
        public string Reference { get; set; }
        public string LearningObjective { get; set; }
        public string NationalStandard { get; set; }
        public string[] StateStandard { get; set; }
        public string LocalStandard { get; set; }
        public string Topic { get; set; }
        public string Keywords { get; set; }
        public string MiscString { get; set; }
        public string Notes { get; set; }
        public string Copyright { get; set; }
        public string LinkString { get; set; }
        public int Points { get; set; }
    }

    /// <summary>
    /// Each tag class from here on stores the settings of one question type as plain numbers, with
    /// no validation of their ranges.
    /// </summary>
    public class TrueFalseTag
    {
        public TrueFalseTag() { }
        public Int32 Answer { get; set; }
    }

    public class ModifiedTrueFalseTag
    {
        public ModifiedTrueFalseTag() { }
        public long AnswerHeight { get; set; }
        public Int32 Answer { get; set; }
    }

    public class MultipleChoiceTag
    {
        public MultipleChoiceTag() { }
        public Int32 Answer { get; set; }
        public Int32 Scramble { get; set; }
        public Int32 Choices { get; set; }
        public Int32 Columns { get; set; }
    }

    public class MultipleResponseTag
    {
        public MultipleResponseTag() { }
        public Int32 Answers { get; set; }
        public Int32 Scramble { get; set; }
        public Int32 Choices { get; set; }
        public Int32 Columns { get; set; }
    }

    public class BimodalTag
    {
        public BimodalTag() { }
        public Int32 Answer { get; set; }
        public Int32 Scramble { get; set; }
        public Int32 Choices { get; set; }
        public Int32 Columns { get; set; }
        public Int32 DisplayMode { get; set; }
        public long AnswerHeight { get; set; }
    }

    public class YesNoTag
    {
        public YesNoTag() { }
        public Int32 Answer { get; set; }
    }

    public class NumericResponseTag
    {
        public NumericResponseTag() { }
        public long AnswerHeight { get; set; }
        public Int32 GridType { get; set; }
        public Int32 NumAnswerBoxes { get; set; }
        public Int32 NumDecimalPlaces { get; set; }
    }

    /// <summary>
    /// GroupId and GroupBankId are long here, while ExamViewMatchingGroups keeps GroupID as ulong
    /// and BankId as uint. Comparing them needs a conversion.
    /// </summary>
    public class MatchingTag
    {
        public MatchingTag() { }
        public long GroupId { get; set; }
        public long GroupBankId { get; set; }
        public Int32 Answer { get; set; }
    }

    public class ShortAnswerTag
    {
        public ShortAnswerTag() { }
        public long AnswerHeight { get; set; }
    }

    public class CompletionTag
    {
        public CompletionTag() { }
        public long AnswerHeight { get; set; }
    }

    public class ProblemTag
    {
        public ProblemTag() { }
        public long AnswerHeight { get; set; }
    }

    public class CaseTag
    {
        public CaseTag() { }
        public long AnswerHeight { get; set; }
    }
}
