using Lightwave.Core.AnnotationTools;

namespace Lightwave.Core.Presenters
{
    /// <summary>
    /// Possible states of the Question Zone
    /// </summary>
    public enum QuestionZoneState 
    { 
        /// <summary>
        /// Every question kind has both an active and a paused state, with Inactive (0) as the
        /// default.
        /// </summary>
        Inactive,   // no active question
        /// <summary>
        /// Verbal, tagged and ExamView each have a paused member, so pausing keeps which kind of
        /// question is running.
        /// </summary>
        VerbalQuestionActive, // question activated and responses being collected
        VerbalQuestionPaused, // verbal question paused
        TaggedQuestionActive,   // tagged question have been found and activated
        TaggedQuestionPaused,   // tagged question have been found but polling paused
        ExamViewQuestionActive,   // examview question have been found and activated
        ExamViewQuestionPaused,   // examview question have been found but polling paused
    }
}
