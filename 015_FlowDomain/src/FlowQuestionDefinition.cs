using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;

namespace FlowDomain
{
    /// <summary>
    /// Question definition with its answer options, point value, penalty percentage and numeric
    /// tolerance. Labels for the correct answers are built here per question type and compared by
    /// the grading code in FlowResponse.
    /// </summary>
    public class FlowQuestionDefinition : Question
    {
        /// Resource
        private ResourceManager rm;

        /// <summary>
        /// Shared, unsynchronised counter across every instance. Each constructor call raises it by
        /// one, so internal IDs depend on how many definitions were created before, including
        /// temporary ones.
        /// </summary>
        public static int _internalId = 0;

        public string InternalId { get; set; }
        public string ExternalId { get; set; }

        public int QuestionOrder { get; set; }

        public string tempImageFile { get; set; }

        public string questionEmbedded { get; set; }

        public FlowContentType QuestionContentType { get; set; }

        public string QuestionContent { get; set; }

        public string QuestionExternalContentLocalUrl { get; set; }

        public string QuestionExternalContentRemotelUrl { get; set; }

        public FlowContentType QuestionExtContentType { get; set; }

        public string QuestionExtContent { get; set; }

        public FlowScreenShotType FlowScreenShotType { get; set; }

        public TimeSpan MaxTime { get; set; }

        public List<FlowAnswer> Answers { get; set; }

        public double Value { get; set; }

        public double Penalty { get; set; }

        public double ErrorMargin { get; set; }

        public bool AllowChangeAnswer { get; set; }

        public bool AllowPartialCredit { get; set; }
        
        public bool AdvancedMode { get; set; }

        public bool UseLetters { get; set; }

        public bool AutoStart { get; set; }

        public bool AutoAdvance { get; set; }

        public bool AutoFinish { get; set; }

        public bool isConfigured { get; set; }
        
        /// <summary>
        /// Default constructor
        /// </summary>
        public FlowQuestionDefinition()
        {
            // A fresh Guid is assigned on every construction, and neither Clone nor Copy carries
            // Id over from the source.
            this.Id = Guid.NewGuid();
            Answers = new List<FlowAnswer>();
            rm = ApplicationContainer.Instance.ResolveConcrete<ResourceManager>();
            // Incremented before it is read, so the first definition created after a reset to 0
            // gets "1".
            _internalId = _internalId + 1;
            this.InternalId = _internalId.ToString();
        }

        /// <summary>
        /// Set the current internal ID
        /// </summary>
        /// <param name="newInternalId"></param>
        public void SetInternalId(int newInternalId)
        {
            // Only moves the shared counter. This instance's InternalId is left unchanged, and the
            // next constructor call returns newInternalId + 1.
            _internalId = newInternalId;
        }

        /// <summary>
        /// Return all the correct answers for a given question
        /// </summary>
        public List<FlowAnswer> GetCorrectAnswers()
        {
            // Keeps the order of Answers. Label builders and graders that compare concatenated
            // labels rely on that order.
            return (from FlowAnswer ans in Answers
                    where ans.IsCorrect select ans).ToList();
        }

        /// <summary>
        /// Return the letter(s) of the correct answer(s) for the actual photoContent
        /// </summary>
        /// <returns>Correct Answer labeled like A,B,C,AC,ABC,...,-10±0.5,...,"aa","bb"...</returns>
        public string GetCorrectAnserwsLabel()
        {
            // Returns an empty string for question types without a case here, such as Constructed
            // or Informative.
            string correctAnswerLabel = string.Empty;

            switch (this.QuestionType)
            {
                case QuestionType.TrueFalse:
                    correctAnswerLabel = GetCorrectAnswerLabelTF();
                    break;

                case QuestionType.MultipleChoice:
                    correctAnswerLabel = GetCorrectAnswerLabelMC();
                    break;

                case QuestionType.MultipleSelect:
                    correctAnswerLabel = GetCorrectAnswerLabelMA();
                    break;

                case QuestionType.Numeric:
                    correctAnswerLabel = GetCorrectAnswerLabelNU();
                    break;

                case QuestionType.ShortAnswer:
                    correctAnswerLabel = GetCorrectAnswerLabelST();
                    break;
            }


            return correctAnswerLabel;
        }

        /// <summary>
        /// Return the letter(s) of the correct answer(s) for the actual photoContent, labeled like "aa", "bb"
        /// </summary>
        /// <returns></returns>
        public string GetCorrectAnserwsLabelForHistogram()
        {
            string correctAnswerLabel = string.Empty;

            // Always uses the multiple-select histogram format, whatever QuestionType is set.
            return correctAnswerLabel = GetCorrectAnswerLabelMAForHistogram();
        }


        /// <summary>
        /// Return the letter of the correct answer if the question's type is TrueFalse
        /// </summary>
        /// <returns>A label to the correct answer of the question</returns>
        private string GetCorrectAnswerLabelTF()
        {
            string correctAnswerLabel = string.Empty;

            foreach (FlowAnswer ans in Answers)
            {
                if (ans.IsCorrect)
                {
                    correctAnswerLabel = ans.DisplayValue;
                    break;
                }
            }

            return correctAnswerLabel;
        }

        /// <summary>
        /// Return the letter of the correct answer if the question's type is MultipleChoice
        /// </summary>
        /// <returns>A label to the correct answer of the question</returns>
        private string GetCorrectAnswerLabelMC()
        {
            string correctAnswerLabel = string.Empty;

            // Only an answer that is both correct and worth exactly 100 percent counts. A correct
            // answer with a partial percentage gives an empty label.
            foreach (FlowAnswer currentAnswer in Answers.Where(currentAnswer => currentAnswer.IsCorrect)
                .Where(currentAnswer => currentAnswer.PercentValue == 100))
            {
                correctAnswerLabel = currentAnswer.DisplayValue;
                break;
            }

            return correctAnswerLabel;
        }

        /// <summary>
        /// Return the letter(s) of the correct answer(s) if the question's type is MultipleSelect
        /// </summary>
        /// <returns>A label to the correct answer of the question</returns>
        private string GetCorrectAnswerLabelMA()
        {
            string correctAnswerLabel = string.Empty;

            // Joins the display values of the correct answers with no separator and in list order,
            // e.g. "A", "C" gives "AC". The graders compare it with a sorted response, so answers
            // must be stored in ascending order.
            correctAnswerLabel = Answers.Where(currentAnswer => currentAnswer.IsCorrect).Aggregate(correctAnswerLabel, (current, currentAnswer) => current + currentAnswer.DisplayValue);

            return correctAnswerLabel;
        }

        /// <summary>
        /// Return the answer float value including +/- the error margin if the question's type is NumericResponse
        /// </summary>
        /// <returns>A label to the correct answer of the question</returns>
        private string GetCorrectAnswerLabelNU()
        {
            string correctAnswerLabel = string.Empty;
            // There is always one correct answer for this type question and we assume its on the first position of the list
            string ansValue = Answers[0].Answer;

            if (!string.IsNullOrWhiteSpace(ansValue))
            {
                // Format the answer from invariant culture to current culture
                ansValue = double.Parse(ansValue, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            }

            // ErrorMargin is appended with the default double formatting, e.g. "-10±0.5".
            correctAnswerLabel = string.IsNullOrWhiteSpace(ansValue) ? string.Empty : ansValue + "±" + this.ErrorMargin;

            return correctAnswerLabel;
        }

        /// <summary>
        /// Return the answer string value if the question's type is ShortText
        /// </summary>
        /// <returns>A label to the correct answer of the question</returns>
        private string GetCorrectAnswerLabelST()
        {
            string correctAnswerLabel = string.Empty;

            // Lists every answer, not only the correct ones, each in single quotes and separated
            // by ", ", e.g. 'aa', 'bb'.
            foreach (FlowAnswer ans in Answers)
            {
                // If a display value is empty, the first label is only "''", which is not
                // whitespace, so the comma branch is taken from then on.
                if (string.IsNullOrWhiteSpace(correctAnswerLabel))
                {
                    correctAnswerLabel = "'" + ans.DisplayValue + "'";
                }
                else
                {
                    correctAnswerLabel = correctAnswerLabel + ", '" + ans.DisplayValue + "'";
                }
            }

            return correctAnswerLabel;
        }


        /// <summary>
        /// Return the letter(s) of the correct answer(s) in doubled format (aa or bbcc) if the question's type is MultipleSelect
        /// </summary>
        /// <returns>A label (in doubled format) of the correct answer of the question</returns>
        private string GetCorrectAnswerLabelMAForHistogram()
        {
            string correctAnswerLabel = string.Empty;

            foreach (FlowAnswer ans in Answers)
            {
                if (!ans.IsCorrect)
                {
                    continue;
                }

                // Each correct choice takes two characters: "10" is kept as is and single values
                // get a leading zero, so 1 and 10 give "0110".
                if (ans.DisplayValue == "10")
                {
                    correctAnswerLabel += ans.DisplayValue;
                }
                else
                {
                    correctAnswerLabel = correctAnswerLabel + "0" + ans.DisplayValue;
                }
            }

            return correctAnswerLabel;
        }

        public void SetExternalContent(string value)
        {
            // For YouTube content, the raw value is kept when no ID can be taken from it.
            // Otherwise only the 11-character ID is stored. Other content types store the value
            // unchanged.
            if (this.QuestionExtContentType == FlowContentType.YOUTUBEURL && GetYouTubeID(value) == string.Empty)
            {
                this.QuestionExtContent = value;
            }
            else
            {
                this.QuestionExtContent = this.QuestionExtContentType == FlowContentType.YOUTUBEURL ? GetYouTubeID(value) : value;
            }
        }


        /// <summary>
        /// Copy all the param from the source question to the destiny question.
        /// </summary>
        /// <param name="source">Source Question</param>
        /// <param name="destiny">Destiny Question</param>
        public void Copy(FlowQuestionDefinition source, ref FlowQuestionDefinition destiny)
        {
            destiny.InternalId = source.InternalId;
            destiny.ExternalId = source.ExternalId;
            destiny.Description = source.Description;
            destiny.QuestionContent = source.QuestionContent;
            destiny.QuestionContentType = source.QuestionContentType;
            destiny.QuestionExtContent = source.QuestionExtContent;
            destiny.QuestionExtContentType = source.QuestionExtContentType;
            destiny.QuestionType = source.QuestionType;
            destiny.questionEmbedded = source.questionEmbedded;
            destiny.MaxTime = source.MaxTime;
            destiny.UseLetters = source.UseLetters;
            destiny.AllowChangeAnswer = source.AllowChangeAnswer;
            destiny.AllowPartialCredit = source.AllowPartialCredit;
            destiny.ErrorMargin = source.ErrorMargin;
            destiny.Value = source.Value;
            destiny.Penalty = source.Penalty;
            destiny.Stem = source.Stem;
            // Only the list is new. The FlowAnswer objects inside are shared with the source, so
            // editing an answer changes both questions.
            destiny.Answers = new List<FlowAnswer>(source.Answers);
            // Id, QuestionOrder, the content URLs, screenshot type and the Auto and isConfigured
            // flags are not copied.
            destiny.AdvancedMode = source.AdvancedMode;

        }


        /// <summary>
        /// Clone (a copy) the current object.
        /// </summary>
        /// <returns></returns>
        public FlowQuestionDefinition Clone()
        {
            // Calling the constructor already raises the shared counter. The initializer then sets
            // InternalId to the raised counter value, not to this question's InternalId.
            return new FlowQuestionDefinition
            {
                InternalId = _internalId.ToString(),
                ExternalId = this.ExternalId,
                Description = this.Description,
                QuestionContent = this.QuestionContent,
                QuestionContentType = this.QuestionContentType,
                QuestionExtContent = this.QuestionExtContent,
                QuestionExtContentType = this.QuestionExtContentType,
                QuestionType = this.QuestionType,
                questionEmbedded = this.questionEmbedded,
                MaxTime = this.MaxTime,
                UseLetters = this.UseLetters,
                AllowChangeAnswer = this.AllowChangeAnswer,
                AllowPartialCredit = this.AllowPartialCredit,
                ErrorMargin = this.ErrorMargin,
                Value = this.Value,
                Penalty = this.Penalty,
                Stem = this.Stem,
                Answers = new List<FlowAnswer>(this.Answers),
                AdvancedMode = this.AdvancedMode
            };
        }

        public string QuestionTypeDescription()
        {
            switch (this.QuestionType)
            {
                case QuestionType.MultipleSelect:
                    return rm.GetString("newq_qtype_ma");
                case QuestionType.MultipleChoice:
                    return rm.GetString("newq_qtype_mc");
                case QuestionType.Numeric:
                    return rm.GetString("newq_qtype_nu");
                case QuestionType.ShortAnswer:
                    return rm.GetString("newq_qtype_st");
                case QuestionType.TrueFalse:
                    return rm.GetString("newq_qtype_tf");
                case QuestionType.ConstructedResponse:
                    return rm.GetString("newq_qtype_co");
                case QuestionType.Informative:
                    return rm.GetString("newq_qtype_Inf");
                default:
                    return rm.GetString("newq_qtype_na");
            }
        }


        public static string GetYouTubeID(string youTubeUrl)
        {
            string ID = string.Empty;

            if (string.IsNullOrEmpty(youTubeUrl)) return String.Empty;

            if (youTubeUrl.Contains("/embed/") && youTubeUrl.Contains("www.youtube"))
            {
                // "/embed/" has 7 characters, so cutOut points at the first character of the ID.
                // No ID is returned if fewer than 11 characters follow.
                int cutOut = youTubeUrl.IndexOf("/embed/") + 7;
                if (youTubeUrl.Length - cutOut < 11) return String.Empty;
                string substring = youTubeUrl.Substring(cutOut, 11);
                ID = substring;
                return ID;
            }

            // Takes the 11 characters after the first "v=" that is preceded only by characters
            // other than 'v'. The search ignores case, so a 'V' before the parameter also stops
            // the match.
            Match match = Regex.Match(youTubeUrl, @"^[^v]+v=(.{11}).*", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                ID = match.Groups[1].Value;
            }

            return ID;
        }
    }
}
