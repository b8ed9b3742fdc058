using System;
using System.Collections.Generic;

namespace SteamPunkMessaging
{
    public class MultipleQuestionResultWebMessage : WebMessage
    {
        /// <summary>
        /// Both lists start empty rather than null; entries pair up by index, so they should stay
        /// the same length.
        /// </summary>
        public MultipleQuestionResultWebMessage()
        {
            this.QuestionNumbers = new List<int>();
            this.AnswerStatuses = new List<int>();
        }

        /// <summary>
        /// Array of questions whose results are being sent
        /// </summary>
        public List<int> QuestionNumbers { get; set; }

        /// <summary>
        /// Array of results for each question
        /// </summary>
        public List<int> AnswerStatuses { get; set; }
    }
}
