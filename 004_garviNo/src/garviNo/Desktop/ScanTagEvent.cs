using System;

namespace garviNo.Desktop
{
    internal class ScanTagEvent
    {
        public ScanTagEvent()
        {
            // Created here so EngagedTagQuestion is never null after construction; Reset writes
            // its Id without a null check and would throw if the property were set to null.
            EngagedTagQuestion = new PreviousEngagedTaggedQuestion();
            EngagedTagQuestion.Id = Guid.Empty;
        }
        /// <summary>
        /// Gets or sets whether or not tag is displayed on Projector Screen
        /// </summary>
        public bool ShowTag { get; set; }

        /// <summary>
        /// Gets or sets Question State
        /// </summary>
        public Lightwave.Core.QuestionState QuestionState { get; set; }

        /// <summary>
        /// Gets or sets the tagged question
        /// </summary>
        public garviNo.Cornerstone.Domain.Entities.IQuestion Question { get; set; }

        /// <summary>
        /// Gets or sets PreviousEngagedTaggedQuestion
        /// </summary>
        public PreviousEngagedTaggedQuestion EngagedTagQuestion { get; set; }

        /// <summary>
        /// Reset the event data
        /// </summary>
        public void Reset()
        {
            // Only the engaged question's Id is cleared; its other fields keep their last values,
            // so readers should treat Guid.Empty as meaning no engaged tag.
            EngagedTagQuestion.Id = Guid.Empty;
            ShowTag = false;
            // Reset leaves the event in the EndQuestion state with no question and no tag shown.
            QuestionState = Lightwave.Core.QuestionState.EndQuestion;
            Question = null;
        }
    }

    
    /// <summary>
    /// Holds the settings of the last engaged tagged question; Id of Guid.Empty marks that none is
    /// engaged.
    /// </summary>
    internal class PreviousEngagedTaggedQuestion
    {
        public PreviousEngagedTaggedQuestion()
        {
        }
        public Guid Id { get; set; }
        public bool GradeFormat { get; set; }
        public Lightwave.Core.QuestionTypes Type { get; set; }
        public int AnswerSet { get; set; }
        public string NumericCorrect { get; set; }
        public string MarginOfError { get; set; }
        public string ShortAnswerCorrect { get; set; }
    }
}
