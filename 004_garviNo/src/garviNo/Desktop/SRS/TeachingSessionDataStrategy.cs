/*
 * Instructor-side session data handling. Starting a session first closes every open teaching
 * session in the database, then opens one through the base class and clears the in-memory question
 * list. Added questions are persisted in their own transaction and mirrored into SessionQuestions
 * and the in-memory TeachingSession. Setting a correct answer later overwrites the last entry of
 * SessionQuestions. Each persistence method catches and logs its own exceptions, so callers see
 * only the returned value.
 */
namespace garviNo.Desktop.SRS
{
    using System;
    using garviNo.Cornerstone.Configuration;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Domain.Repositories;
    using garviNo.Cornerstone.DomainLibrary;
    using static garviNo.Cornerstone.DomainLibrary.SessionWork;
    using garviNo.Cornerstone.Utility;
    using SteamPunkMessaging;

    /// <summary>
    /// Controls behavior for instructor sessions
    /// </summary>
    class TeachingSessionDataStrategy : SessionDataStrategy
    {
        #region fields

        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(TeachingSessionDataStrategy));

        #endregion

        #region c'tor

        public TeachingSessionDataStrategy(ISrsSessionController sessionController) : base(sessionController)
        { }

        #endregion

        #region SessionDataStrategy overloads

        /// <summary>
        /// Clears the questions and sends the Started state only when the base class reports the
        /// session as started.
        /// </summary>
        public bool StartSession(string sessionName, Guid courseId)
        {
            EndTeachingSession();

            bool started = base.StartSession(false, sessionName, courseId);
            if (started)
            {
                SessionQuestions.Clear();
                SendStateChangeMessage(SessionStateChangeMessage.SessionState.Started);
            }

            return started;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Persists first and then updates the in-memory list and session. A failed save is only
        /// logged, and the question is still added in memory.
        /// </summary>
        public void AddSessionQuestion(ITeachingSessionQuestion sessionQuestion)
        {
            AddSessionQuestion(TeachingSession.Id, sessionQuestion);
            SessionQuestions.Add(sessionQuestion);
            // Saved with a copy of the session loaded in its own transaction; the session the students
            // score against takes the question too.
            TeachingSession.AddQuestion(sessionQuestion);
        }

        /// <summary>
        /// Returns null for a null question. An empty, null or unparseable margin of error becomes
        /// 0, because decimal.TryParse uses the current culture and yields zero on failure: "0.5"
        /// gives 0.5, "abc" gives 0.
        /// </summary>
        public ITeachingSessionQuestion UpdateSessionQuestionCorrectAnswer(
            ITeachingSessionQuestion sessionQuestion, string answer, string marginOfError, bool gradeFormat)
        {
            ITeachingSessionQuestion newSessionQuestion = null;
            if (sessionQuestion != null)
            {
                decimal marginOfErrorValue = new decimal();
                if (!string.IsNullOrEmpty(marginOfError))
                {
                    decimal.TryParse(marginOfError, out marginOfErrorValue);
                }

                newSessionQuestion = UpdateSessionQuestionCorrectAnswer(sessionQuestion, answer, marginOfErrorValue, gradeFormat);

                // Overwrites only the last slot, whichever question was passed in.
                if (SessionQuestions.Count > 0)
                {
                    SessionQuestions[SessionQuestions.Count - 1] = newSessionQuestion;
                }
            }

            return newSessionQuestion;
        }

        /// <summary>
        /// Calls the overloaded end session method 
        /// </summary>
        public override void EndSession()
        {
            EndSession(true);
        }

        /// <summary>
        /// Open teaching sessions are closed in the database before the base class ends the
        /// session. The parameterless overload passes true.
        /// </summary>
        public override void EndSession(bool shouldReset)
        {
            EndTeachingSession();
            base.EndSession(shouldReset);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Ends every open teaching session, not just the current one, in one read-write
        /// transaction, stamping each with the local time. Errors are logged, not thrown.
        /// </summary>
        public bool EndTeachingSession()
        {
            try
            {
                IPersistenceSessionManager sessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();

                sessionManager.DoTransactedWork(SessionType.ReadAndWrite,
                       session =>
                       {
                           ITeachingSessionRepository teachingSessionRepository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>();
                           foreach (ITeachingSession teachingSession in teachingSessionRepository.GetOpenSessions())
                           {
                               teachingSession.EndTime = DateTime.Now;
                               teachingSession.End();
                           }
                       }
                   );
            }
            catch (Exception x)
            {
                log.Error("Failed to end teaching session", x);
            }

            return false;
        }

        /// <summary>
        /// Reloads the session by id; if it is not found, nothing is saved. Response choices and
        /// the question are saved before the session question that holds them, and a question with
        /// no correct answer is marked omitted before its save. The argument is returned whether or
        /// not the save succeeded.
        /// </summary>
        private ITeachingSessionQuestion AddSessionQuestion(Guid teachingSessionId, ITeachingSessionQuestion sessionQuestion)
        {
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, 
                    delegate
                    {
                        ITeachingSession teachingSession = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);

                        if (teachingSession != null)
                        {
                            foreach (IResponseChoice rChoice in sessionQuestion.Question.ResponseChoices)
                                ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save(rChoice);

                            ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Save(sessionQuestion.Question);
                            teachingSession.AddQuestion(sessionQuestion);
                            if (!sessionQuestion.Question.HasCorrectAnswer)
                            {
                                sessionQuestion.IsOmitted = true;                                                            
                            }

                            ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().Save(sessionQuestion);
                        }
                    }
                    );
            }
            catch (Exception x)
            {
                log.Error("Failed to add session question", x);
            }
            return sessionQuestion;
        }

        /// <summary>
        /// Returns the object passed in on both paths: updated on success, or unchanged up to the
        /// point of failure when an error is logged.
        /// </summary>
        private ITeachingSessionQuestion UpdateSessionQuestionCorrectAnswer(ITeachingSessionQuestion old, string answer, decimal marginOfError, bool gradeFormat)
        {
            ITeachingSessionQuestion sessionQuestion = null;
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, 
                    delegate (IPersistenceSession session)
                    {
                        // Falls back to the question already held when none is stored under its
                        // id.
                        IQuestion q = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().GetById(old.Question.Id) ?? old.Question;

                        Question.SetCorrectAnswer(q, answer, marginOfError, gradeFormat);

                        // The controller's own question and students take the answer and are stored
                        // through this session, so they keep their rows' new versions for the later
                        // answers.
                        sessionQuestion = old;
                        session.Reassociate(sessionQuestion);
                        sessionQuestion.Question = q;
                        // Follows the new answer, so clearing the correct answer makes the
                        // question omitted again.
                        sessionQuestion.IsOmitted = !sessionQuestion.Question.HasCorrectAnswer;
                        
                        foreach (ITeachingSessionResponse response in sessionQuestion.StudentResponses)
                        {
                            // Each responding student is recalculated because the correct answer
                            // changes their scores.
                            session.Reassociate(response.TeachingSessionStudent);
                            response.TeachingSessionStudent.CalcAggregates();
                        }
                        sessionQuestion.IsPercentageCurrent = false;

                    });
            }
            catch (Exception x)
            {
                log.Error("Failed to update session question correct answer", x);
                sessionQuestion = old;
            }
            return sessionQuestion;
        }

        #endregion
    }
}
