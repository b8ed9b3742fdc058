/*
 * Message collecting the settings for a new tag: question type, choice count, description,
 * standard id, orientation, answer format and the correct answer.
 */
#region Using Directives

using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.TagBase;

#endregion

namespace SteamPunkMessaging
{
    public class CreateTagMessage : Message
    {
        #region Constructors



        #endregion

        #region Accessors

        public QuestionType QuestionType { get; set; }

        public int NumChoices { get; set; }

        /// <summary>
        /// Numeric, text, multiple-choice and yes/no or true/false answer fields sit side by side;
        /// nothing here ties them to QuestionType, and CorrectMcAnswers stays null unless set.
        /// </summary>
        public double CorrectNumericAnswer { get; set; }

        public double NumericMarginOfError { get; set; }

        public string CorrectTextAnswer { get; set; }

        public MCAnswerChoice[] CorrectMcAnswers { get; set; }

        public bool CorrectYNOrTFAnswer { get; set; }

        public string Description { get; set; }

        public uint StandardId { get; set; }

        public TagOrientation Orientation { get; set; }

        public bool IsAnyCorrectAnswer { get; set; }

        public AnswerFormat AnswerFormat { get; set; }

        #endregion
    }
}
