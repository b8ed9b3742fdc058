/*
 * Ties a question to a session, holding the student responses and the set of accepted answers,
 * with flags for omission and for how correctness is decided. Responses and Answers have no setter
 * and change through the Add, Remove and Update methods.
 */
using garviNo.Cornerstone.DomainLibrary;
using System.Collections.Generic;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ITeachingSessionQuestion : IEntity, INotifyPropertyChanged
    {
        IQuestion Question { get; set; }

        bool IsOmitted { get; set; }
        bool AllCorrect { get; set; }
        bool AllIncorrect { get; set; }
        bool UseSpecifiedAnswer { get; set; }
        bool UseCorrectAnswer { get; set; }
        ISet<ITeachingSessionQuestionAnswer> Answers { get; }
        bool IsPercentageCurrent { get; set; }

        ITeachingSession TeachingSession { get; set; }
        ILessonScreenshot Screenshot { get; set; }
        ISet<ITeachingSessionResponse> StudentResponses { get; }
        void AddStudentResponse(ITeachingSessionResponse responseToAdd);
        void RemoveStudentResponse(ITeachingSessionResponse responseToRemove);
        void RemoveStudentResponse(ITeachingSessionStudent responseOfStudentToRemove);
        void FireAllPropertiesOnResponseAndTeachingSession();

        /// <summary>
        /// Both overloads take an answer string first; the second argument is either a replacement
        /// response or a new correctness flag.
        /// </summary>
        void UpdateAnswers(string oldAnswer, ITeachingSessionResponse newAnswer);
        void UpdateAnswers(string currectAnswer, bool newIsCorrect);
        void AddAnswer(ITeachingSessionResponse responseToAdd);

        double PercentCorrect { get; }
        int TotalResponded { get; }
        int TotalCorrect { get; }
        /// <summary>
        /// Two lookups for a student's response: by integer pad id or by string device id, matching
        /// PadId and DeviceId on ITeachingSessionStudent.
        /// </summary>
        ITeachingSessionResponse FindStudentResponse(int padId);
        ITeachingSessionResponse FindStudentResponseByDeviceId(string deviceId);
    }
}
