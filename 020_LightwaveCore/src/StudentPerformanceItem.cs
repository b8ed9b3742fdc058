/*
 * Records one student's answer and its status. The constructor sets Status to Incorrect, so an
 * item counts as incorrect until a caller changes it.
 */
using Srs.Core;

namespace Lightwave.Core
{
    public class StudentPerformanceItem
    {
        #region --- Constructor ---

        public StudentPerformanceItem()
        {
            Status = AnswerStatus.Incorrect;
        }

        #endregion

        #region --- Properties ---

        public ISessionStudent SessionStudent { get; set; }

        public string Answer { get; set; }

        public AnswerStatus Status { get; set; }
        
        #endregion

        #region --- Methods ---
        
        public override string ToString()
        {
            // SessionStudent must be set before formatting, because its ToString is called
            // directly.
            return SessionStudent.ToString() + " Answer [" + Answer + "] Status [" + Status + "]";
        }
        #endregion
    }
}
