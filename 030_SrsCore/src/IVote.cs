#region Using directives


#endregion

namespace Srs.Core
{
    public interface IVote
    {
        /// <summary>
        /// When this is non-empty on the vote doing the comparison, Vote.Equals matches by device
        /// instead of PadId, and a QuestionNumber of 0 matches any question.
        /// </summary>
        string DeviceId { get; set; }

        /// <summary>
        /// The system ID of the responder who submitted this vote
        /// </summary>
        int PadId { get; set; }

        /// <summary>
        /// The number identifying the question to which this vote was an answer
        /// </summary>
        int QuestionNumber { get; set; }

        /// <summary>
        /// The question answer (in its unambiguous (i.e. unshuffled) form)
        /// </summary>
        string Answer { get; set; }

        /// <summary>
        /// Is this an answer to a question that is scorable
        /// </summary>
        bool IsCorrect { get; set; }
    }
}
