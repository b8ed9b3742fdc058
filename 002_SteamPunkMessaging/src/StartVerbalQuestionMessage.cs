/*
 * Message starting a verbal question, carrying the current question and a mode.
 */
#region Using Directives

using Lightwave.Core;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;
#endregion

namespace SteamPunkMessaging
{
    public class StartVerbalQuestionMessage : Message
    {
        #region Constructors

        /// <summary>
        /// There is no parameterless constructor, so every sender must pass both arguments.
        /// </summary>
        public StartVerbalQuestionMessage(ITeachingSessionQuestion currentQuestion, QuestionMode mode)
        {
            // With a null question neither property is set, so Mode keeps its default value even
            // when a mode was passed.
            if (currentQuestion != null)
            {
                this.CurrentVerbalQuestion = currentQuestion;
                this.Mode = mode;
            }
        }
        #endregion

        #region Accessors

        public ITeachingSessionQuestion CurrentVerbalQuestion { get; set; }

        public QuestionMode Mode { get; set; }
        #endregion
    }
}
