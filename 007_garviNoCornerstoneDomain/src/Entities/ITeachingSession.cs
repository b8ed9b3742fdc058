/*
 * Models one run of a course: its times and name, the students and questions in it, an answer key,
 * summary scores and partner-send status. Students and Questions have no setter, so they change
 * through the Add and Remove methods.
 */
using garviNo.Cornerstone.DomainLibrary;
using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ITeachingSession : IEntity, INotifyPropertyChanged
    {
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        string SessionName { get; set; }
        bool IsSelfPaced { get; set; }
        
        ICourse Course { get; set; }

        bool IsEnded { get; set; }

        ISet<ITeachingSessionStudent> Students { get; }
        void AddStudent(ITeachingSessionStudent studentToAdd);
        void RemoveStudent(ITeachingSessionStudent studentToRemove);
        /// <summary>
        /// There are two RemoveStudent overloads: one takes the session entry, the other the
        /// IStudent that such an entry holds in its Student property.
        /// </summary>
        void RemoveStudent(IStudent studentToRemove);
        bool ContainsStudent(IStudent student);

        ISet<ITeachingSessionQuestion> Questions { get; }
        void AddQuestion(ITeachingSessionQuestion questionToAdd);
        void RemoveQuestion(ITeachingSessionQuestion questionToRemove);
        
        void OmitQuestionsWithoutAnswers();
        void AddAbsentStudents();
        void AddEmptyResponses();        

        double Average { get; set; }
        double HighestScore { get; set; }
        double LowestScore { get; set; }

        int QuestionCountNonOmitted { get; }

        /// <summary>
        /// A settable flag that sits beside Average, HighestScore and LowestScore, which are also
        /// settable here.
        /// </summary>
        bool AreAggregatesCurrent { get; set; }

        void End();

        bool IsAnonymousSession { get; }

        IAnswerKey AnswerKey { get; set; }

        /// <summary>
        /// Send-to-partner details: a time, a success flag, a partner name and a plugin Guid.
        /// </summary>
        DateTime SentToPartnerTime { get; set; }
        bool SentToPartnerSuccess { get; set; }
        string PartnerName { get; set; }
        Guid PluginId { get; set; }
    }
}
