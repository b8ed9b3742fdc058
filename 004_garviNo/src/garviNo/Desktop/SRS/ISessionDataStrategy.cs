/*
 * Declares an internal contract for session data. The session and its question and student lists
 * are settable properties. Sessions start with a self-paced flag, name and course Guid, and end
 * with or without a reset flag. Anonymous students are added from an IJoin, and IVote lists are
 * saved as responses. Students are found by pad id, student id or device id, and questions and
 * responses by number.
 */
namespace garviNo.Desktop.SRS
{
    using System;
    using System.Collections.Generic;
    using Cornerstone.Domain.Entities;
    using Cornerstone.Domain.Repositories;
    using Cornerstone.DomainLibrary;
    using Srs.Core;

    interface ISessionDataStrategy
    {
        ITeachingSession TeachingSession { get; set; }
        List<ITeachingSessionQuestion> SessionQuestions { get; set; }
        List<ITeachingSessionStudent> SessionStudents { get; set; }
        bool StartSession(bool selfPaced, string sessionName, Guid courseId);
        void EndSession();
        void EndSession(bool shouldReset);
        int TotalGradableQuestions { get; }
        JoinResult AddAnonymousSessionStudent(IJoin join);
        List<ITeachingSessionResponse> SaveSessionResponses(List<IVote> votes);
        ITeachingSessionStudent FindSessionStudent(int padId);
        ITeachingSessionStudent FindSessionStudent(string studentId);
        ITeachingSessionStudent FindSessionStudentByDeviceId(string deviceId);
        ITeachingSessionQuestion FindSessionQuestion(int questionNumber);
        ITeachingSessionResponse FindSessionResponse(int padId, int questionNumber);
    }
}
