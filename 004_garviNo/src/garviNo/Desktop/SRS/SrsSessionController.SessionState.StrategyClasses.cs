/*
 * Keeps the working state of one teaching session (the session entity, its questions and its
 * students) in memory and keeps it in step with persisted entities, adding usage records along the
 * way. StartSession creates and saves the session in one transaction, enrolling the course's
 * students, then copies them into SessionStudents and takes their pad IDs out of the controller's
 * pool. Anonymous joins and incoming votes are matched against these lists by pad ID, device ID or
 * question order, depending on the controller's join style, and are then persisted in their own
 * transactions. Saved responses carry reloaded question and student objects, which replace the
 * matching list entries. EndSession logs the end, broadcasts an Ended state change through the
 * message router and then clears all state, so StartSession must succeed before anything that
 * reads TeachingSession.Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SteamPunkMessaging;
using Srs.Core;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Starfish.UsageReporting;

namespace garviNo.Desktop.SRS
{
    /// <summary>
    /// Abstract base for session strategies. Every public operation is virtual, so derived
    /// strategies can change start, end, join and response handling while reusing the lookup and
    /// persistence helpers below. The three public properties are the shared mutable state that all
    /// of these methods read and replace.
    /// </summary>
    abstract class SessionDataStrategy : ISessionDataStrategy
    {
        
        #region Properties
        // The object that controls and orchestrates sessions
        private ISrsSessionController sessionController;

        // The current teaching session
        public ITeachingSession TeachingSession { get; set; }

        // The current teaching session questions
        public List<ITeachingSessionQuestion> SessionQuestions { get; set; }

        // SessionStudents
        public List<ITeachingSessionStudent> SessionStudents { get; set; }

        #endregion

        #region Teaching Session Strategy

        /// <summary>
        /// The lists start empty so that lookups and TotalGradableQuestions work before a session
        /// exists; TeachingSession stays null until StartSession assigns it.
        /// </summary>
        public SessionDataStrategy(ISrsSessionController sessionController)
        {
            // State of the session
            this.SessionQuestions = new List<ITeachingSessionQuestion>();
            this.SessionStudents = new List<ITeachingSessionStudent>();
            // Supplies join-style preferences and the anonymous pad-ID pool. Some methods below
            // resolve ISrsSessionController from the container instead of using this field.
            this.sessionController = sessionController;
        }

        /// <summary>
        /// These static fields are resolved once, when the type is first used, and are shared by
        /// every strategy instance. The container must already have these services registered by
        /// then, or type initialization fails.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SessionDataStrategy));   
        static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();
        static IPersistenceSessionManager persistenceManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();


        /// <summary>
        /// Returns false when StartTeachingSession returned null, whose failure is already logged
        /// there. On success it adds the start records, the anonymous flag and the join style, then
        /// loads the students. For example, a course named "Math" logs SESSION_ISANONYMOUS as
        /// FALSE, while courseId Guid.Empty leaves Course null and logs TRUE.
        /// </summary>
        public virtual bool StartSession(bool selfPaced, string sessionName, Guid courseId)
        {
            bool result = false;

            // This assignment happens even when the result is null, so a failed start leaves no
            // session in place.
            TeachingSession = StartTeachingSession(selfPaced, sessionName, courseId);

            if (TeachingSession != null)
            {
                usageLog.Add(
                    usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_START", TeachingSession.StartTime.ToString()),
                    usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_NAME", TeachingSession.SessionName),
                    usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_ISSELFPACED", TeachingSession.IsSelfPaced.ToString()),
                    usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_CURRENTCULTURE", System.Globalization.CultureInfo.CurrentCulture.Name));
                // A course without a name, or a missing course, is recorded as an anonymous
                // session.
                usageLog.Add(
                    usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_ISANONYMOUS", TeachingSession.Course != null && !String.IsNullOrWhiteSpace( TeachingSession.Course.Name)?"FALSE":"TRUE"));
                // The join style is read from a controller resolved from the container, not from
                // the sessionController field.
                usageLog.Add(
                    usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_JOINBY", ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().Preferences.JoinStyle.ToString()));
                // The saved session's Students already hold the course enrollment created in
                // StartTeachingSession; this copies them into SessionStudents and reserves their
                // pad IDs.
                AddAllSessionStudents(TeachingSession.Students);
                result = true;
            }
           
            return result;
        }

        protected void SendStateChangeMessage(SessionStateChangeMessage.SessionState state)
        {
            // Without an explicit flag, the state change asks receivers to reset.
            SendStateChangeMessage(state, true);
        }

        protected void SendStateChangeMessage(SessionStateChangeMessage.SessionState state, bool shouldReset)
        {
            // The message carries the current TeachingSession reference. EndSession sends it
            // before Clear, so receivers get the ending session and not null.
            SessionStateChangeMessage message = new SessionStateChangeMessage { State = state, TeachingSession = TeachingSession, ShouldReset = shouldReset };
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(message);
        }

        public virtual void EndSession()
        {
            EndSession(true);
        }

        /// <summary>
        /// This also runs when no session is active: the usage record then gets an empty session ID
        /// instead of reading Id from null.
        /// </summary>
        public virtual void EndSession(bool shouldReset)
        {
            usageLog.Add(
                usageRepository.Create("SESSIONID", (TeachingSession == null) ? "" : TeachingSession.Id.ToString(), "SESSION_END", DateTime.Now.ToString()));

            // Clean up        
            SendStateChangeMessage(SessionStateChangeMessage.SessionState.Ended, shouldReset);
            // Clear must follow the message, because the message is built from TeachingSession.
            Clear();
        }

        /// <summary>
        /// Process anonymous student joins. When an device/student joins the 
        /// response gateway prior to the session being started, they are automatically
        /// joined to the session in teacher or self paced mode. This section processes the
        /// join and creates the TeachingSessionStudent object
        /// </summary>
        /// <param name="join"></param>
        public virtual JoinResult AddAnonymousSessionStudent(IJoin join)
        {
            // When join is null, this default result is returned untouched.
            JoinResult joinResult = new JoinResult();

            if (join != null)
            {
                List<ITeachingSessionStudent> sessionStudents = new List<ITeachingSessionStudent>();
                ITeachingSessionStudent sessionStudent = new TeachingSessionStudent();

                // How the pad ID is chosen depends on the join style. With StudentId, a JoinId of
                // "42" gives pad 42, and "abc" falls back to the next anonymous pad. With
                // DeviceId, the JoinId is stored as the device and the pad always comes from the
                // pool. Any other style also uses the pool.
                if (sessionController.Preferences.JoinStyle == JoinStyle.StudentId)
                {
                    int textId;
                    // if the joinID is set then use it instead of the padId
                    if (Int32.TryParse(join.JoinId, out textId))
                    {
                        sessionStudent.PadId = textId;
                    }
                    else
                    {
                        sessionStudent.PadId = sessionController.GetNextAvailableAnonymousPadID();
                    }
                } else if(sessionController.Preferences.JoinStyle == JoinStyle.DeviceId)
                {
                    sessionStudent.DeviceId = join.JoinId;
                    sessionStudent.PadId = sessionController.GetNextAvailableAnonymousPadID();
                } else 
                {
                    sessionStudent.PadId = sessionController.GetNextAvailableAnonymousPadID();
                }

                // An empty JoinId falls back to the pad number. For example, pad 7 gives a student
                // ID input of "7".
                sessionStudent.StudentIdInputForSession = (string.IsNullOrEmpty(join.JoinId)) ? sessionStudent.PadId.ToString() : join.JoinId;

                // Takes the chosen pad ID out of the controller's available pool, as
                // AddAllSessionStudents does for enrolled students.
                sessionController.RemoveAvailablePadID(sessionStudent.PadId);

                if (string.IsNullOrEmpty(join.Name))
                {
                    // A null or empty name gets the shared anonymous-device label.
                    sessionStudent.StudentNameForSession = DomainStrings.HIDDeviceAnonymous;
                }
                else 
                {
                    sessionStudent.StudentNameForSession = join.Name;
                }

                sessionStudents.Add(sessionStudent);

                // StartSession must have set TeachingSession before any join reaches this line,
                // because this line reads its Id.
                usageLog.Add(usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_STUDENTDEVICEJOIN", join.ToString()));

                // Pad, device, ID and name are copied into the persisted student; an exception here
                // propagates to the caller.
                List<ITeachingSessionStudent> anonymoustudents = AddAnonymousSessionStudents(TeachingSession.Id, sessionStudents);

                // The list is empty when the session could not be loaded by ID inside the
                // transaction; the result then stays unsuccessful and neither list changes.
                if (anonymoustudents.Count > 0)
                {
                    joinResult.Success = true;
                    joinResult.SessionStudent = anonymoustudents[0];
                    // Adding the student to SessionStudents lets later votes from this pad or
                    // device be matched in SaveSessionResponses.
                    this.SessionStudents.Add(joinResult.SessionStudent);
                    // Saved with a copy of the session loaded in its own transaction, the student scores
                    // against the session held here, as the class's students do.
                    TeachingSession.AddStudent(joinResult.SessionStudent);
                }
            }
            return joinResult;
        }

        public virtual List<ITeachingSessionResponse> SaveSessionResponses(List<IVote> votes)
        {
            // Each vote becomes one argument record carrying the student, the question, any
            // existing response and the new answer. Votes whose student or question cannot be
            // found are dropped without a log entry.
            List<SessionResponseArgs> sessionResponseArgs = new List<SessionResponseArgs>();
            SessionResponseArgs sessionResponseArg;

            // gather all the attributes for the response (student joins and activity questions)
            foreach (IVote vote in votes)
            {
                sessionResponseArg = new SessionResponseArgs();
                if (sessionController.Preferences.JoinStyle == JoinStyle.DeviceId)
                {
                    // DeviceId style matches students by their device string; every other style
                    // matches them by pad number.
                    sessionResponseArg.SessionStudent = FindSessionStudentByDeviceId(vote.DeviceId);
                } else 
                {
                    sessionResponseArg.SessionStudent = FindSessionStudent(vote.PadId);
                }
                // Question number 0 selects the most recent question; see FindSessionQuestion.
                sessionResponseArg.SessionQuestion = FindSessionQuestion(vote.QuestionNumber);
                if (sessionController.Preferences.JoinStyle == JoinStyle.DeviceId)
                {
                    // Whether a response already exists decides later whether
                    // AddUpdateSessionResponse creates a new response or updates this one.
                    sessionResponseArg.SessionResponse = FindSessionResponseByDeviceId(sessionResponseArg.SessionQuestion, vote.DeviceId);
                }
                else
                {
                    sessionResponseArg.SessionResponse = FindSessionResponse(sessionResponseArg.SessionQuestion, vote.PadId);
                }
                sessionResponseArg.Response = vote.Answer;

                if (sessionResponseArg.SessionStudent != null && sessionResponseArg.SessionQuestion != null)
                {
                    // process the votes so the domain model is updated
                    sessionResponseArgs.Add(sessionResponseArg);
                }
            }

            // finally persist the updated model
            List<ITeachingSessionResponse> result = null;
            // When no vote matched, the method returns null rather than an empty list. When
            // persistence fails, AddUpdateSessionResponse returns an empty list, and reloading an
            // empty list changes nothing.
            if (sessionResponseArgs.Count > 0)
            {
                result = AddUpdateSessionResponse(sessionResponseArgs);
                // Swaps the question and student objects returned from the transaction into the
                // in-memory lists, so recalculated aggregates are visible to callers.
                ReloadSessionData(result);
            }
            return result;
        }

        #endregion

        // Returns the amount of grade-able questions.
        // Grade-able questions are the subset of all questions that are not omitted.
        public int TotalGradableQuestions
        {
            get
            {
                // The count comes from one pass over the list. For example, five questions with
                // two omitted give 3, and an empty list gives 0.
                int result = 0;

                foreach (ITeachingSessionQuestion sq in this.SessionQuestions)
                {
                    if (!sq.IsOmitted)
                    {
                        result++;
                    }
                }

                return result;
            }
        }

        // Data needs to be refreshed so that the aggregate data can take effect/grading can commence.

        private void ReloadSessionData(List<ITeachingSessionResponse> sessionResponses)
        {
            // For each saved response, the question and student it carries replace the entries
            // with the same Id. Only the first match found from the end of the list is replaced.
            // Responses whose question or student is not in the lists add nothing.
            foreach (ITeachingSessionResponse sessionResponse in sessionResponses)
            {
                for (int i = this.SessionQuestions.Count - 1; i >= 0; i--)
                {
                    if (this.SessionQuestions[i].Id == sessionResponse.TeachingSessionQuestion.Id)
                    {
                        this.SessionQuestions[i] = sessionResponse.TeachingSessionQuestion;
                        break;
                    }
                }

                for (int i = this.SessionStudents.Count - 1; i >= 0; i--)
                {
                    if (this.SessionStudents[i].Id == sessionResponse.TeachingSessionStudent.Id)
                    {
                        this.SessionStudents[i] = sessionResponse.TeachingSessionStudent;
                        break;
                    }
                }
            }
        }

        public virtual ITeachingSessionStudent FindSessionStudentByDeviceId(string deviceId)
        {
            // Returns the first student whose device string is equal, or null. A null deviceId
            // matches the first student that has no device.
            return SessionStudents.Where(ss => ss.DeviceId == deviceId).FirstOrDefault();
        }

        public virtual ITeachingSessionStudent FindSessionStudent(int padId)
        {
            // This is a linear scan that returns the first student with the pad number, or null
            // when none has it.
            ITeachingSessionStudent sessionStudent = null;

            foreach (ITeachingSessionStudent st in this.SessionStudents)
            {
                if (st.PadId == padId)
                {
                    sessionStudent = st;
                    break;
                }
            }

            return sessionStudent;
        }

        public virtual ITeachingSessionStudent FindSessionStudent(string studentId)
        {
            // The comparison is ordinal and case-sensitive, so "ab12" does not match "AB12". When
            // no student matches, the method returns null.
            ITeachingSessionStudent sessionStudent = null;

            foreach (ITeachingSessionStudent st in this.SessionStudents)
            {
                if (st.StudentIdInputForSession.Equals(studentId))
                {
                    sessionStudent = st;
                    break;
                }
            }

            return sessionStudent;
        }

        #region Private Members
        /// <summary>
        /// A null collection leaves everything unchanged. Otherwise the list is replaced, not
        /// merged, and TeachingSession must already be set because each question is attached to it.
        /// The question count is logged only for self-paced sessions.
        /// </summary>
        protected void AddAllSessionQuestions(ICollection<ITeachingSessionQuestion> sessionQuestions)
        {
            if (sessionQuestions != null)
            {
                SessionQuestions.Clear();
                SessionQuestions.AddRange(sessionQuestions);
                // The questions were attached to a copy of the session loaded in their own transaction; the
                // session students score against (their TeachingSession) takes them too.
                foreach (ITeachingSessionQuestion sessionQuestion in sessionQuestions)
                {
                    TeachingSession.AddQuestion(sessionQuestion);
                }
                if (TeachingSession.IsSelfPaced)
                {
                    usageLog.Add(usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_QUESTIONCOUNT", sessionQuestions.Count.ToString()));
                }
            }
        }

        public virtual ITeachingSessionQuestion FindSessionQuestion(int questionNumber)
        {
            // Null comes back when there are no questions at all, including for question number 0.
            ITeachingSessionQuestion sessionQuestion = null;

            if (SessionQuestions.Count > 0)
            {
                if (questionNumber == 0)
                {
                    // Take the last question (current)
                    sessionQuestion = SessionQuestions[SessionQuestions.Count - 1];
                }
                else
                {
                    // Find the right question based on question number
                    foreach (ITeachingSessionQuestion sq in SessionQuestions)
                    {
                        if (sq.Question.Order == questionNumber)
                        {
                            sessionQuestion = sq;
                        }
                    }
                }
            }

            return sessionQuestion;
        }

        /// <summary>
        /// Convenience overload: finds the question by number first, so question 0 means the latest
        /// question.
        /// </summary>
        public virtual ITeachingSessionResponse FindSessionResponse(int questionNumber, int padId)
        {
            return FindSessionResponse(FindSessionQuestion(questionNumber), padId);
        }

        public virtual ITeachingSessionResponse FindSessionResponseByDeviceId(int questionNumber, string deviceId)
        {
            return FindSessionResponseByDeviceId(FindSessionQuestion(questionNumber), deviceId);
        }

        /// <summary>
        /// A missing question gives null instead of calling into it; otherwise the question's own
        /// lookup by pad is used.
        /// </summary>
        public virtual ITeachingSessionResponse FindSessionResponse(ITeachingSessionQuestion sessionQuestion, int padId)
        {
            ITeachingSessionResponse sessionResponse = null;

            if (sessionQuestion != null)
            {
                sessionResponse = sessionQuestion.FindStudentResponse(padId);
            }

            return sessionResponse;
        }

        /// <summary>
        /// Same as the pad lookup, but it asks the question for a response by device string.
        /// </summary>
        public virtual ITeachingSessionResponse FindSessionResponseByDeviceId(ITeachingSessionQuestion sessionQuestion, string deviceId)
        {
            ITeachingSessionResponse sessionResponse = null;

            if (sessionQuestion != null)
            {
                sessionResponse = sessionQuestion.FindStudentResponseByDeviceId(deviceId);
            }

            return sessionResponse;
        }

        private void Clear()
        {
            // The lists are cleared in place, not replaced, so any caller holding a reference to
            // them also sees them empty.
            this.TeachingSession = null;
            this.SessionQuestions.Clear();
            this.SessionStudents.Clear();
        }

        // Domain-Related Methods
        protected static ITeachingSession StartTeachingSession(bool isSelfPaced, string sessionName, Guid courseId)
        {
            // This helper is static, so it touches no instance state; it uses the static
            // persistence manager and returns the new session or null.
            ITeachingSession teachingSession = null;

            try
            {
                // All session creation and course-student enrollment runs in one transaction. On
                // any exception it is logged and null is returned.
                persistenceManager.DoTransactedWork(SessionType.ReadAndWrite, (persistenceSession) =>
                {
                    IRepository<ITeachingSession> teachingSessionRepository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>();
                    teachingSession = teachingSessionRepository.Create();

                    // Place basic information into the session
                    teachingSession.IsSelfPaced = isSelfPaced;
                    // The start time is set here and also feeds the default session name below;
                    // EndTime starts at Entity.DefaultDate.
                    teachingSession.StartTime = DateTime.Now;
                    teachingSession.EndTime = Entity.DefaultDate;
                    teachingSession.SessionName = sessionName;

                    // What course is the session for?
                    if (courseId != Guid.Empty)
                    {
                        // If GetById returns no course, the same no-course path follows.
                        teachingSession.Course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetById(courseId);
                    }

                    // Start session variables
                    if (teachingSession.Course != null)
                    {
                        if (String.IsNullOrEmpty(sessionName))
                        {
                            // First load the information that takes presidence over anonymous
                            // Set defaults for what will appear on the screen
                            teachingSession.SessionName = teachingSession.Course.Name + " " + teachingSession.StartTime.ToString();
                        }

                        ITeachingSessionStudentRepository repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>();

                        // Load all students in the course
                        foreach (ICourseStudent cs in teachingSession.Course.Students)
                        {
                            // Create the session student
                            ITeachingSessionStudent teachingSessionStudent = repository.Create();
                            teachingSessionStudent.Student = cs.Student;
                            // The student ID comes from the student record, the pad from the
                            // enrollment's sticker ID, and the device from the enrollment.
                            teachingSessionStudent.StudentIdInputForSession = teachingSessionStudent.Student.StudentId;
                            teachingSessionStudent.PadId = cs.StickerId;
                            teachingSessionStudent.DeviceId = cs.DeviceId;

                            if (teachingSession != null)
                            {
                                teachingSession.AddStudent(teachingSessionStudent);
                            }
                            // Each session student is saved as it is created, and the session
                            // itself is saved after the loop.
                            repository.Save(teachingSessionStudent);
                        }
                    }

                    teachingSessionRepository.Save(teachingSession);
                });
            }
            catch (Exception ex)
            {
                // The exception is not rethrown; the null result is what makes StartSession return
                // false.
                log.Error("Failed to start teaching session", ex);
                teachingSession = null;
            }
            return teachingSession;
        }

        // Updates all session students
        private void UpdateAllSessionStudents()
        {
            // Calls Reassociate with every in-memory session student, all inside one read-write
            // transaction.
            persistenceManager.DoTransactedWork(SessionType.ReadAndWrite, (persistenceSession) =>
            {
                foreach (ITeachingSessionStudent tss in this.SessionStudents)
                {
                    persistenceSession.Reassociate(tss);
                }
            });
        }

        private void AddAllSessionStudents(ICollection<ITeachingSessionStudent> sessionStudents)
        {
            // The list is replaced, not merged. The pad of every student, enrolled or not, is then
            // removed from the controller's pool.
            this.SessionStudents.Clear();
            this.SessionStudents.AddRange(sessionStudents);

            foreach (ITeachingSessionStudent student in sessionStudents)
            {
                ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().RemoveAvailablePadID(student.PadId);
            }

            // Logs how many students were loaded; for example, 25 enrolled students log "25".
            usageLog.Add(usageRepository.Create("SESSIONID", TeachingSession.Id.ToString(), "SESSION_STUDENTCOUNT", sessionStudents.Count.ToString()));
        }

        private List<ITeachingSessionStudent> AddAnonymousSessionStudents(Guid teachingSessionId, List<ITeachingSessionStudent> joins)
        {
            // A fresh copy of the session is loaded by ID inside the transaction, and new students
            // are created from the four fields copied off each join. An unknown session ID yields
            // an empty list. Unlike StartTeachingSession, errors here are logged and rethrown to
            // the caller.
            List<ITeachingSessionStudent> anonymousStudents = new List<ITeachingSessionStudent>();

            try
            {
                persistenceManager.DoTransactedWork(SessionType.ReadAndWrite, (persistenceSession) =>
                {
                    ITeachingSession teachingSession = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);
                    if (teachingSession != null)
                    {
                        ITeachingSessionStudentRepository repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>();

                        // Add each joined student to the session
                        foreach (ITeachingSessionStudent join in joins)
                        {
                            // Create the session student
                            ITeachingSessionStudent teachingSessionStudent = repository.Create();
                            teachingSessionStudent.PadId = join.PadId;
                            teachingSessionStudent.DeviceId = join.DeviceId;
                            teachingSessionStudent.StudentIdInputForSession = join.StudentIdInputForSession;
                            teachingSessionStudent.StudentNameForSession = join.StudentNameForSession;

                            teachingSession.AddStudent(teachingSessionStudent);
                            ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().Save(teachingSessionStudent);
                            anonymousStudents.Add(teachingSessionStudent);
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                log.Error("Error getting list of sesson students. ", ex);
                throw;
            }
            return anonymousStudents;
        }

        // Adds student responses in bulk
        private List<ITeachingSessionResponse> AddUpdateSessionResponse(List<SessionResponseArgs> sessionResponseArgs)
        {
            List<ITeachingSessionResponse> sessionResponses = new List<ITeachingSessionResponse>();

            try
            {
                // This variable is shared by all iterations and is reassigned for each argument
                // record.
                ITeachingSessionResponse sessionResponse = null;
                // The whole batch runs in one transaction. Any exception clears the result list,
                // so results already gathered for earlier votes in the batch are discarded too.
                persistenceManager.DoTransactedWork(SessionType.ReadAndWrite, (session) =>
                {
                    foreach (SessionResponseArgs sessionResponseArg in sessionResponseArgs)
                    {
                        // A null response from the earlier lookup means this student has not yet
                        // answered this question.
                        if (sessionResponseArg.SessionResponse == null)
                        {
                            sessionResponse = AddSessionResponse(session, sessionResponseArg);
                        }
                        else // Update the student response instead
                        {
                            sessionResponse = UpdateSessionResponse(session, sessionResponseArg);
                        }
                        
                        // Without this section, our domain is not fully eager loaded. It cannot be instantiated until that happens. Goodbye lazy loading!
                        if (sessionResponse != null)
                        {
                            List<string> validationMessages = new List<string>();
                            // A response that fails CanSave is only logged at debug level and left
                            // out of the result; a thrown ValidationException instead empties the
                            // whole list below.
                            if (sessionResponse.CanSave(out validationMessages))
                            {
                                // Aggregates are recalculated on the student before the response
                                // is returned, so ReloadSessionData swaps in up-to-date figures.
                                sessionResponse.TeachingSessionStudent.CalcAggregates();

                                sessionResponses.Add(sessionResponse);
                                if (sessionResponse.TeachingSessionQuestion != null)
                                {
                                    foreach (var sr in sessionResponse.TeachingSessionQuestion.StudentResponses)
                                    {
                                        // Reading each responder's device and, where present,
                                        // first name while the transaction is open loads them now;
                                        // the values are handed to Entity.DummyAccess.
                                        string deviceId = sr.TeachingSessionStudent.DeviceId;
                                        Entity.DummyAccess(deviceId);
                                        // Anonymous students have no student to load, as below.
                                        if (sr.TeachingSessionStudent.Student != null)
                                        {
                                            string firstName = sr.TeachingSessionStudent.Student.FirstName;
                                            Entity.DummyAccess(firstName);
                                        }
                                    }
                                }
                                if (sessionResponse.TeachingSessionStudent.Student != null)
                                {
                                    string firstName = sessionResponse.TeachingSessionStudent.Student.FirstName;
                                    Entity.DummyAccess(firstName);
                                }
                            }
                            else
                            {
                                log.Debug("Response not saved because of validation errors");
                            }
                        }
                    }
                });
            }
            catch (ValidationException ex)
            {
                log.Debug("Rejecting invalid response due to validation", ex);
                sessionResponses.Clear();
            }
            catch (Exception ex)
            {
                log.Error("Error updating sesson students response to a question. ", ex);
                sessionResponses.Clear();
            }

            return sessionResponses;
        }

        // Adds a single student response
        private ITeachingSessionResponse AddSessionResponse(IPersistenceSession persistenceSession, SessionResponseArgs sessionResponseArg)
        {
            // Reassociates the student and question with the open persistence session, creates and
            // saves a response of the repository type that matches the question type, then links
            // it to the student and question. A question type not handled by the switch leaves
            // SessionResponse null, so nothing is linked and null is returned.
            if (sessionResponseArg != null && sessionResponseArg.SessionStudent != null && sessionResponseArg.SessionQuestion != null)
            {
                ITeachingSessionStudent sessionStudent = sessionResponseArg.SessionStudent;
                ITeachingSessionQuestion sessionQuestion = sessionResponseArg.SessionQuestion;

                persistenceSession.Reassociate(sessionStudent);
                persistenceSession.Reassociate(sessionQuestion);

                switch (sessionQuestion.Question.QuestionType)
                {
                    case QuestionType.MultipleChoice:
                        sessionResponseArg.SessionResponse = multipleChoiceResponseRepo.Create();
                        sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
                        // The cast matches the repository's response type; each case follows the
                        // same create, set and save pattern.
                        multipleChoiceResponseRepo.Save((ITeachingSessionMultipleChoiceResponse)sessionResponseArg.SessionResponse);
                        break;
                    case QuestionType.TrueFalse:
                        sessionResponseArg.SessionResponse = trueFalseResponseRepo.Create();
                        sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
                        trueFalseResponseRepo.Save((ITeachingSessionTrueFalseResponse)sessionResponseArg.SessionResponse);
                        break;
                    case QuestionType.YesNo:
                        sessionResponseArg.SessionResponse = yesNoResponseRepo.Create();
                        sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
                        yesNoResponseRepo.Save((ITeachingSessionYesNoResponse)sessionResponseArg.SessionResponse);
                        break;
                    case QuestionType.Numeric:
                        sessionResponseArg.SessionResponse = numericResponseRepo.Create();
                        sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
                        numericResponseRepo.Save((ITeachingSessionNumericResponse)sessionResponseArg.SessionResponse);
                        break;
                    case QuestionType.ShortAnswer:
                        sessionResponseArg.SessionResponse = shortAnswerResponseRepo.Create();
                        sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
                        shortAnswerResponseRepo.Save((ITeachingSessionShortAnswerResponse)sessionResponseArg.SessionResponse);
                        break;
                }

                if (sessionResponseArg.SessionResponse != null)
                {
                    // The student link and the question's response list are set after the
                    // repository save, still inside the same transaction.
                    sessionResponseArg.SessionResponse.TeachingSessionStudent = sessionStudent;
                    sessionQuestion.AddStudentResponse(sessionResponseArg.SessionResponse);
                }
            }

            return sessionResponseArg.SessionResponse;
        }

        // Updates a response - the answer is already in the session response object
        private ITeachingSessionResponse UpdateSessionResponse(IPersistenceSession persistenceSession, SessionResponseArgs sessionResponseArg)
        {
            // Reassociates the existing response with the open session and overwrites its answer
            // with the new vote; the student and question links stay as they were.
            if (sessionResponseArg != null && sessionResponseArg.SessionResponse != null)
            {
                persistenceSession.Reassociate(sessionResponseArg.SessionResponse);
                sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
            }

            return sessionResponseArg.SessionResponse;
        }

        /// <summary>
        /// These repositories are instance fields; their initializers run before the constructor
        /// body, once for each strategy instance, unlike the static services above.
        /// </summary>
        private ITeachingSessionMultipleChoiceResponseRepository multipleChoiceResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseRepository>();
        private ITeachingSessionTrueFalseResponseRepository trueFalseResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTrueFalseResponseRepository>();
        private ITeachingSessionYesNoResponseRepository yesNoResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionYesNoResponseRepository>();
        private ITeachingSessionNumericResponseRepository numericResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionNumericResponseRepository>();
        private ITeachingSessionShortAnswerResponseRepository shortAnswerResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionShortAnswerResponseRepository>();
        #endregion
    }
}
