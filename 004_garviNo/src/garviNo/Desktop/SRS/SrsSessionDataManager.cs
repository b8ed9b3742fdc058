/*
 * Holds the one active session-data strategy and passes the controller's queries and updates
 * through to it. A Create method, or RestoreSessionDataStrategy, picks which strategy is active by
 * replacing the shared currentSessionData field. Every other member reads that field and gives a
 * neutral result while it is null: null objects, zero counts, an empty JoinResult or an empty
 * response list. Calls that come in before a session is created or restored therefore do nothing
 * and throw nothing. SaveSessionResponses removes duplicate votes before the strategy sees them.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using Srs.Core;

namespace garviNo.Desktop.SRS
{
    class SrsSessionDataManager
    {
        #region Member Variables

        /// <summary>
        /// The active strategy, or null until a Create or Restore call sets it; each member checks
        /// it for null.
        /// </summary>
        ISessionDataStrategy currentSessionData = null;
        ISrsSessionController sessionController;

        #endregion

        public SrsSessionDataManager(ISrsSessionController sessionController)
        {
            this.sessionController = sessionController;
        }

        /// <summary>
        /// Returns the same value as CurrentTeachingSession; both read the active strategy's
        /// TeachingSession.
        /// </summary>
        public ITeachingSession TeachingSession
        {
            get
            {
                ITeachingSession teachingSession = null;
                if (currentSessionData != null)
                {
                    teachingSession = currentSessionData.TeachingSession;
                }
                return teachingSession;
            }
        }

        public List<ITeachingSessionQuestion> SessionQuestions
        {
            get
            {
                List<ITeachingSessionQuestion> questions = null;
                if (currentSessionData != null)
                {
                    questions = currentSessionData.SessionQuestions;
                }
                return questions;
            }
        }
      
        /// <summary>
        /// Gives 0 when no session is active, so callers cannot tell "no session" from "no gradable
        /// questions".
        /// </summary>
        public int TotalGradableQuestions
        {
            get
            {
                int total = 0;
                if (currentSessionData != null)
                {
                    total = currentSessionData.TotalGradableQuestions;
                }
                return total;
            }
        }

        /// <summary>
        /// Counts students whose HasAnyResponses is true; for example, three session students of
        /// whom two have answered give 2.
        /// </summary>
        public int TotalStudentWithResponses
        {
            get
            {
                int total = 0;
                if (currentSessionData != null)
                {
                    foreach (var student in currentSessionData.SessionStudents)
                    {
                        if (student.HasAnyResponses)
                            total ++;
                    }
                }
                return total;
            }
        }

        public List<ITeachingSessionStudent> SessionStudents
        {
            get
            {
                List<ITeachingSessionStudent> students = null;
                if (currentSessionData != null)
                {
                    students = currentSessionData.SessionStudents;
                }
                return students;
            }
        }

        public ITeachingSession CurrentTeachingSession
        {
            get
            {
                ITeachingSession teachingSession = null;
                if (currentSessionData != null)
                {
                    teachingSession = currentSessionData.TeachingSession;
                }
                return teachingSession;
            }
        }

        /// <summary>
        /// Ends the session with reset enabled; same as EndSession(true).
        /// </summary>
        public void EndSession()
        {
            EndSession(true);
        }

        /// <summary>
        /// Does nothing when no strategy is active. The strategy stays assigned afterwards, so
        /// later queries still reach it.
        /// </summary>
        public void EndSession(bool shouldReset)
        {
            if (currentSessionData != null)
            {
                currentSessionData.EndSession(shouldReset);
            }
        }

        /// <summary>
        /// Without an active strategy, a newly constructed JoinResult is returned instead of null.
        /// </summary>
        public JoinResult AddAnonymousSessionStudent(IJoin join)
        {
            JoinResult result = new JoinResult();
            if (currentSessionData != null)
            {
                result = currentSessionData.AddAnonymousSessionStudent(join);
            }
            return result;
        }

        /// <summary>
        /// Without an active strategy, the votes are not de-duplicated or saved, and an empty list
        /// is returned.
        /// </summary>
        public List<ITeachingSessionResponse> SaveSessionResponses(List<IVote> votes)
        {
            List<ITeachingSessionResponse> responseList = new List<ITeachingSessionResponse>();
            if (currentSessionData != null)
            {
                // Votes are de-duplicated before the strategy saves them, so it receives at most
                // one vote from each equal group.
                responseList = currentSessionData.SaveSessionResponses(RemoveDuplicateVotes(votes));
            }
            return responseList;
        }

        /// <summary>
        /// This method removes dupliate votes based on member variables in IVote. The list is
        /// iterated in a decending order in order to preserve the newest votes sent from the pad.
        /// </summary>
        /// <param name="votes"></param>
        /// <returns></returns>
        private List<IVote> RemoveDuplicateVotes(List<IVote> votes)
        {
            List<IVote> captureList = new List<IVote>();
            // Walks backwards so the last occurrence of equal votes is kept. For example, [v1, v2,
            // v1b] with v1b equal to v1 gives [v1b, v2]; the result is in reverse arrival order.
            for (int i = votes.Count - 1; i >= 0; i--)
            {
                // Equality is decided by IVote's Equals through List.Contains, so each check scans
                // the whole capture list.
                if (!captureList.Contains(votes[i]))
                {
                    captureList.Add(votes[i]);
                }
            }
            return captureList;
        }

        /// <summary>
        /// Each Create method builds a new strategy on the shared controller, makes it active and
        /// returns it. Nothing here ends the strategy it replaces; call EndSession first if the old
        /// session must be closed.
        /// </summary>
        public AnswerKeySelfPacedSessionDataStrategy CreateAnswerKeySelfPacedSession()
        {
            AnswerKeySelfPacedSessionDataStrategy dataStrategy = new AnswerKeySelfPacedSessionDataStrategy(sessionController);
            currentSessionData = dataStrategy;
            return dataStrategy;
        }

        public TeachingSessionDataStrategy CreateTeachingSession()
        {
            TeachingSessionDataStrategy dataStrategy = new TeachingSessionDataStrategy(sessionController);
            currentSessionData = dataStrategy;
            return dataStrategy;
        }

        public ExamViewSelfPacedSessionDataStrategy CreateExamViewSelfPacedSession()
        {
            ExamViewSelfPacedSessionDataStrategy dataStrategy = new ExamViewSelfPacedSessionDataStrategy(sessionController);
            currentSessionData = dataStrategy;
            return dataStrategy;
        }

        /// <summary>
        /// The three Find methods return null when no strategy is active, just as when no matching
        /// student exists.
        /// </summary>
        public ITeachingSessionStudent FindSessionStudent(int padId)
        {
            ITeachingSessionStudent teachingSessionStudent = null;
            if (currentSessionData != null)
            {
                teachingSessionStudent = currentSessionData.FindSessionStudent(padId);
            }
            return teachingSessionStudent;
        }

        public ITeachingSessionStudent FindSessionStudent(string studentId)
        {
            ITeachingSessionStudent teachingSessionStudent = null;
            if (currentSessionData != null)
            {
                teachingSessionStudent = currentSessionData.FindSessionStudent(studentId);
            }
            return teachingSessionStudent;
        }
        
        public ITeachingSessionStudent FindSessionStudentByDeviceId(string deviceId)
        {
            ITeachingSessionStudent teachingSessionStudent = null;
            if (currentSessionData != null)
            {
                teachingSessionStudent = currentSessionData.FindSessionStudentByDeviceId(deviceId);
            }
            return teachingSessionStudent;
        }

        /// <summary>
        /// Sets an existing strategy as active without building a new one; passing null returns the
        /// manager to its no-session defaults.
        /// </summary>
        public void RestoreSessionDataStrategy(ISessionDataStrategy sessionDataStrategy)
        {
            currentSessionData = sessionDataStrategy;
        }
    }
}
