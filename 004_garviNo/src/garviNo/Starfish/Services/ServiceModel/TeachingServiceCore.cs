/*
 * Handles teaching sessions and their content: moving and listing favorites, starting and ending
 * live and self-paced sessions, and adding questions, students and responses, including questions
 * converted from imported ExamViewContentContainer data. Most public methods resolve repositories
 * and translators from ApplicationContainer and work inside a ReadAndWrite DoTransactedWork
 * callback, passing results out through locals that the lambda assigns. Both start methods end
 * matching open sessions before calling the shared CreateNewTeachingSession. The import path
 * converts and saves questions in one transaction through ConvertExamViewQuestions and its
 * helpers, then attaches them to the session in a second.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using garviNo.ExamViewContent;
using garviNo.ExamViewHTMLConverter;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.SRS;
using QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;

namespace garviNo.Starfish.Services.ServiceModel
{
    /// <summary>
    /// Apart from the five response repositories below, an instance keeps no state between calls;
    /// each public method that touches storage opens its own transaction or transactions through
    /// the persistence session manager.
    /// </summary>
    public class TeachingServiceCore : ITeachingService
    {
        /// <summary>
        /// One logger shared by all instances; depending on the method, a failure is logged here
        /// and then either rethrown or swallowed.
        /// </summary>
        static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(TeachingServiceCore));

        /// <summary>
        /// Resolved once when the instance is constructed and reused on every call:
        /// AddSessionResponse creates and saves multiple-choice responses through it and
        /// UpdateSessionResponse reloads them by Id; the four fields below play the same role for
        /// their own question types.
        /// </summary>
        private ITeachingSessionMultipleChoiceResponseRepository multipleChoiceResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseRepository>();
        private ITeachingSessionTrueFalseResponseRepository trueFalseResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTrueFalseResponseRepository>();
        private ITeachingSessionYesNoResponseRepository yesNoResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionYesNoResponseRepository>();
        private ITeachingSessionNumericResponseRepository numericResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionNumericResponseRepository>();
        private ITeachingSessionShortAnswerResponseRepository shortAnswerResponseRepo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionShortAnswerResponseRepository>();

        /// <summary>
        /// Moves a favorite in one transaction and reads the affected pages back in a second,
        /// returning two DTOs. When the target page is full the favorite stays where it is, only a
        /// warning is logged, and two pages are still returned. When the favorite already sat on
        /// the target page, both entries describe the same page. Any exception is logged and
        /// rethrown, so a failure never shows up as a null list.
        /// </summary>
        public List<FavoritePageDTO> MoveFavoriteToNewPage(Guid favoriteId, Guid newPageId)
        {
            List<FavoritePageDTO> favoritePages = null;

            try
            {
                // Holds Guid.Empty only until the first transaction assigns it; the second
                // transaction then loads the page by this id.
                var oldPageId = Guid.Empty;
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var newPage = ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetById(newPageId);
                        if (!newPage.IsFull)
                        {
                            var favorite = ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().GetById(favoriteId);

                            // The old page id is captured here because it is needed after this
                            // transaction ends. When no move takes place, the favorite's current page is used.
                            oldPageId = favorite.FavoritePage.Id;
                            favorite.FavoritePage = newPage;
                            // The favorite takes the first index in the sequence that
                            // GetAvailableFavoriteSlotIndexes returns; First() throws on an empty
                            // sequence, and that exception would reach the outer catch to be
                            // logged and rethrown.
                            favorite.SequenceOrder = newPage.GetAvailableFavoriteSlotIndexes().First();
                            newPage.Favorites.Add(favorite);
                        }
                        else
                        {
                            oldPageId = ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().GetById(favoriteId).FavoritePage.Id;
                            log.Warn("Unable to move favorite to page. '" + newPage.PageName + "' is full.");
                        }
                    });

                // This runs as a separate unit of work after the move above has finished, and it
                // loads each page with a fresh GetById call.
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        // The list order is fixed: the target page comes first and the favorite's
                        // original page second.
                        favoritePages = new List<FavoritePageDTO>
                                    {
                                        ApplicationContainer.Instance.ResolveConcrete
                                            <IFavoritePageTranslator>().StoreEntity(
                                                ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetById(newPageId)),
                                        ApplicationContainer.Instance.ResolveConcrete
                                            <IFavoritePageTranslator>().StoreEntity(
                                                ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetById(oldPageId))
                                    };
                    });
            }
            catch (Exception ex)
            {
                log.Error("Error getting favorite pages", ex);
                throw;
            }

            return favoritePages;
        }

        public IFavorite GetFavoriteBySequenceOrder(int sequenceOrder)
        {
            throw new NotImplementedException("GetFavoriteBySequenceOrder has not been implemented.");
        }

        /// <summary>
        /// Translates every page returned by IFavoritePageRepository.GetAll into
        /// result.FavoritePages inside one transaction. Success becomes true once the loop ends,
        /// including when there are no pages. Exceptions are logged and rethrown rather than
        /// reported through Success.
        /// </summary>
        public FavoritePageListServiceResult GetFavoritePages()
        {
            FavoritePageListServiceResult result = new FavoritePageListServiceResult();

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        List<IFavoritePage> favPages = new List<IFavoritePage>(ApplicationContainer.Instance.ResolveConcrete<IFavoritePageRepository>().GetAll());
                        if (favPages != null)
                        {
                            var translator = ApplicationContainer.Instance.ResolveConcrete<IFavoritePageTranslator>();
                            foreach (IFavoritePage favPage in favPages)
                            {
                                result.FavoritePages.Add(translator.StoreEntity(favPage));
                            }
                            result.Success = true;
                        }

                    });
            }
            catch (Exception ex)
            {
                log.Error("Error getting favorite pages", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns at most one session, the one the repository reports as current. When there is
        /// none, no exception is raised: the list stays empty, Success is left unset and only a
        /// debug message is logged, so callers should check Success or the list count. Repository
        /// errors are logged and rethrown.
        /// </summary>
        public TeachingSessionListServiceResult GetCurrentTeachingSession()
        {
            var result = new TeachingSessionListServiceResult();

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetCurrentTeachingSession();
                        if (ts == null)
                        {
                            log.Debug("No teaching sessions were active");
                        }
                        else
                        {
                            result.TeachingSessions.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTranslator>().StoreEntity(ts));
                            result.Success = true;
                        }
                    });
            }
            catch (Exception ex)
            {
                log.Error("Error getting teaching session", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// The order matters: every session returned by GetOpenSessions is ended before the new one
        /// is created, so the new session cannot be among those ended. EndTeachingSession swallows
        /// its own errors, so creation goes ahead even if ending failed.
        /// </summary>
        public TeachingSessionListServiceResult StartTeachingSession(string sessionName)
        {
            EndTeachingSession();
            return CreateNewTeachingSession(false, Guid.Empty, sessionName);
        }

        /// <summary>
        /// Shared by live and self-paced starts. It creates, fills, saves and flushes a teaching
        /// session, then returns that session's DTO as the only item, with Success set to true.
        /// Unlike most methods here it does not rethrow: on any failure the error is logged and the
        /// empty result, with Success unset, is returned.
        /// </summary>
        private static TeachingSessionListServiceResult CreateNewTeachingSession(bool isSelfPaced, Guid answerKeyId, string sessionName)
        {
            var result = new TeachingSessionListServiceResult();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().Create();

                        ts.IsSelfPaced = isSelfPaced;
                        ts.StartTime = DateTime.Now;
                        // At creation the end time is Entity.DefaultDate rather than a real time;
                        // EndTeachingSession and EndSelfPacedSession later overwrite it with
                        // DateTime.Now.
                        ts.EndTime = Entity.DefaultDate;
                        ts.SessionName = sessionName;

                        // Guid.Empty means no answer key, and that is what StartTeachingSession
                        // passes; StartSelfPacedSession passes the caller's id, which is loaded
                        // here and attached.
                        if (answerKeyId != Guid.Empty)
                        {
                            ts.AnswerKey = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetById(answerKeyId);
                        }

                        ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().Save(ts);
                        // Flush sends the pending save to the store inside this transaction,
                        // before the entity is translated into the returned DTO.
                        session.Flush();

                        result.TeachingSessions.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTranslator>().StoreEntity(ts));
                        result.Success = true;
                    });
            }
            catch (Exception ex)
            {
                log.Error("Failed to start teaching session", ex);
            }

            return result;
        }

        /// <summary>
        /// Sets the current time on each session from GetOpenSessions and calls End on it, all
        /// within one transaction. It returns false in every case, whether or not a session was
        /// ended and whether or not an error occurred; errors are logged and not rethrown.
        /// </summary>
        public bool EndTeachingSession()
        {
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        foreach (var ts in ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetOpenSessions())
                        {
                            ts.EndTime = DateTime.Now;
                            ts.End();
                        }
                    });
            }
            catch (Exception ex)
            {
                log.Error("Failed to end teaching session", ex);
            }
            return false;
        }

        /// <summary>
        /// Passes straight through to IStandardRepository without opening a transaction and without
        /// catching errors.
        /// </summary>
        public IEnumerable<IStandard> GetChildNodes(int treeLevel, Guid standardId)
        {
            return ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>().GetChildNodes(treeLevel, standardId);
        }

        /// <summary>
        /// Returns the translated favorite. When GetById yields null, the default-constructed
        /// FavoriteDTO created above is returned instead. Errors are logged and rethrown.
        /// </summary>
        public FavoriteDTO GetFavoriteById(Guid favoriteId)
        {
            FavoriteDTO result = new FavoriteDTO();

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var srsFavorite = ApplicationContainer.Instance.ResolveConcrete<IFavoriteRepository>().GetById(favoriteId);
                        if (srsFavorite != null)
                        {
                            var translator = ApplicationContainer.Instance.ResolveConcrete<IFavoriteTranslator>();
                            result = translator.StoreEntity(srsFavorite);
                        }

                    });
            }
            catch (Exception ex)
            {
                log.Error("Error getting favorite pages", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Restores a session entity from the DTO with a translator set to reference-only mode,
        /// then stores it back through a newly resolved translator to produce the returned DTO,
        /// with Success set to true. Errors are logged and rethrown.
        /// </summary>
        public TeachingSessionListServiceResult UpdateTeachingSession(Guid authId, TeachingSessionDTO dto)
        {
            var result = new TeachingSessionListServiceResult();

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var translator = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTranslator>();
                        translator.IsReferenceOnly = true;
                        var ss = translator.RestoreEntity(dto);

                        result.TeachingSessions.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTranslator>().StoreEntity(ss));
                        result.Success = true;
                    });
            }
            catch (Exception ex)
            {
                log.Error("Error updating teaching session", ex);
                throw;
            }

            return result;
        }

        /// <returns>Returns the current teaching session that has been started.  Returns an error if one is not active.</returns>
        public TeachingSessionListServiceResult GetCurrentSelfPacedSession()
        {
            // When the repository finds no self-paced session, no exception is raised: the list
            // stays empty, Success is left unset and a debug message is logged. Repository errors
            // are logged and rethrown.
            var result = new TeachingSessionListServiceResult();
            
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetCurrentSelfPacedSession();
                        if (ts == null)
                        {
                            log.Debug("No self paced sessions were active");
                        }
                        else
                        {
                            result.TeachingSessions.Add(ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTranslator>().StoreEntity(ts));
                            result.Success = true;
                        }
                    });
            }
            catch (Exception ex)
            {
                log.Error("Error getting teaching session", ex);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Ends only the sessions returned by GetOpenSelfPacedSessions; sessions not returned by
        /// that call are left untouched. It then creates a self-paced session linked to the answer
        /// key with this id, or to no key when the id is Guid.Empty.
        /// </summary>
        public TeachingSessionListServiceResult StartSelfPacedSession(Guid answerKeyId, string sessionName)
        {
            EndSelfPacedSession();
            return CreateNewTeachingSession(true, answerKeyId, sessionName);
        }

        /// <summary>
        /// Has the same shape as EndTeachingSession but works on GetOpenSelfPacedSessions. It also
        /// returns false in every case and logs errors instead of rethrowing them.
        /// </summary>
        public bool EndSelfPacedSession()
        {
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        foreach (var ts in ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetOpenSelfPacedSessions())
                        {
                            ts.EndTime = DateTime.Now;
                            ts.End();
                        }
                    });
            }
            catch (Exception ex)
            {
                log.Error("Failed to end teaching session", ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the answer key entity itself, loaded inside a transaction that has finished by
        /// the time the caller receives it. A null result means either that no key has that id or
        /// that an error was logged and swallowed.
        /// </summary>
        public IAnswerKey GetAnswerKeyById(Guid answerKeyById)
        {
            IAnswerKey answerKey = null;

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        answerKey = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetById(answerKeyById);
                    });
            }
            catch (Exception ex)
            {
                log.Error("Error getting answer key. ", ex);
            }

            return answerKey;
        }

        /// <summary>
        /// Builds a question from the arguments through CreateQuestion, wraps it in a new session
        /// question, adds that to the session and saves it, all in one transaction. Returns null
        /// when no session has the given id or when anything fails; a failure is logged and not
        /// rethrown.
        /// </summary>
        public ITeachingSessionQuestion AddSessionQuestion(Guid teachingSessionId, QuestionType type, int numberOfChoices, AnswerFormat format, int questionOrder, string description, string answer, decimal marginOfError, bool gradeFormat, Guid standardId, QuestionKind kind, String topic, String difficulty, String learningObjective, String multiMediaLink)
        {
            ITeachingSessionQuestion sessionQuestion = null;
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var s = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);
                        if (s != null)
                        {
                            sessionQuestion = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().Create();

                            sessionQuestion.Question = CreateQuestion(type, numberOfChoices, format, questionOrder, description, answer, marginOfError, gradeFormat, standardId, kind, topic, difficulty, learningObjective, multiMediaLink);

                            // AddQuestion runs before the session question is saved; the inner
                            // question was already saved inside CreateQuestion.
                            s.AddQuestion(sessionQuestion);

                            ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().Save(sessionQuestion);
                        }
                    });
            }
            catch (Exception ex)
            {
                log.Error("Failed to add session question", ex);
                // Reset so that a session question created before the failure is not handed back.
                sessionQuestion = null;
            }

            return sessionQuestion;
        }

        /// <summary>
        /// Builds and saves a question in this order: common fields, then response choices chosen
        /// by type, then the correct answer through SetCorrectAnswer, and Save last. What answer
        /// means depends on the type: for Numeric and ShortAnswer it is the answer text, while for
        /// the choice types it is a byte bitmask of correct choices. numberOfChoices is read only
        /// for MultipleChoice. Types outside the five listed get no choices from this method.
        /// </summary>
        private static IQuestion CreateQuestion(QuestionType type, int numberOfChoices, AnswerFormat format, int questionOrder, string description, string answer, decimal marginOfError, bool gradeFormat, Guid standardId, QuestionKind kind, String topic, String difficulty, String learningObjective, String multiMediaLink)
        {
            var question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();

            question.QuestionType = type;
            question.AnswerFormat = format;
            question.Order = questionOrder;
            question.Description = description;
            question.StandardId = standardId;
            question.QuestionKind = kind;
            question.Topic = topic;
            question.Difficulty = difficulty;
            question.LearningObjective = learningObjective;
            question.MultiMediaLink = multiMediaLink;

            if (type == QuestionType.MultipleChoice)
            {
                Question.CreateMultipleChoiceResponseChoices(question, numberOfChoices);
            }
            else if (type == QuestionType.Numeric)
            {
                // The numeric choice is created with the answer here, and SetCorrectAnswer below
                // writes the same answer, margin and grade format onto the first choice again.
                Question.CreateNumericResponseChoice(question, answer, marginOfError, gradeFormat);   
            }
            else if (type == QuestionType.TrueFalse)
            {
                Question.CreateTrueFalseResponseChoices(question);
            }
            else if (type == QuestionType.YesNo)
            {
                Question.CreateYesNoResponseChoices(question);
            }
            else if (type == QuestionType.ShortAnswer)
            {
                Question.CreateShortAnswerResponseChoice(question, answer, true);
            }

            // Runs before Save. SetCorrectAnswer first looks the question up by Id and, when the
            // repository returns nothing, works on this instance directly.
            SetCorrectAnswer(question, answer, marginOfError, gradeFormat);

            ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Save(question);

            return question;
        }

        /// <summary>
        /// Changes the correct answer of the question behind a session question, in one
        /// transaction. Returns the result of SetCorrectAnswer, or false when an exception was
        /// logged and swallowed.
        /// </summary>
        public bool UpdateSessionQuestionCorrectAnswer(ITeachingSessionQuestion sessionQuestion, string answer, decimal marginOfError, bool gradeFormat)
        {
            var updated = false;

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        updated = SetCorrectAnswer(sessionQuestion.Question, answer, marginOfError, gradeFormat);
                    });
            }
            catch (Exception ex)
            {
                log.Error("Failed to update session question correct answer", ex);
            }

            return updated;
        }

        /// <summary>
        /// Returns true only when something was written. For Numeric and ShortAnswer questions it
        /// writes answer, margin and grade format onto the first response choice. For other types
        /// it reads answer as a byte bitmask in which bit i marks choice i as correct. Returns
        /// false when the question or its ResponseChoices is null, when a Numeric or ShortAnswer
        /// question has no choice, or when answer is not a whole number from 0 to 255.
        /// </summary>
        private static bool SetCorrectAnswer(IQuestion question, string answer, decimal marginOfError, bool gradeFormat)
        {
            var updated = false;

            if (question != null && question.ResponseChoices != null)
            {
                // The instance held by the repository for this Id is preferred, so the changes
                // land on that one; the passed object is used only when the lookup returns null.
                var q = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().GetById(question.Id);
                if (q == null)
                {
                    q = question;
                }

                if (q.QuestionType == QuestionType.Numeric || q.QuestionType == QuestionType.ShortAnswer)
                {
                    // Only the first response choice is touched, matching the single choice that
                    // the numeric and short-answer helpers create.
                    var rc = q.ResponseChoices.FirstOrDefault();
                    if (rc != null)
                    {
                        rc.Stem = answer;
                        rc.MarginOfError = marginOfError;
                        rc.GradeFormat = gradeFormat;
                        updated = true;
                    }
                }
                else
                {
                    byte bits;
                    // byte.TryParse accepts only 0 to 255, so at most eight choices can be
                    // addressed. Text such as "A" or "256" fails to parse and leaves every choice
                    // unchanged.
                    if (byte.TryParse(answer, out bits))
                    {
                        var rc = q.ResponseChoices.ToList();
                        for (var i = 0; i < rc.Count; i++)
                        {
                            // Worked example: answer "5" gives bits 00000101, so choices 0 and 2
                            // are included and choice 1 is excluded. From index 8 on, the test is
                            // always zero because a byte has no higher bits, so those choices are
                            // excluded. Every choice is set one way or the other, which clears any
                            // earlier correct answer.
                            var b = bits & (1 << i);
                            if (b != 0)
                            {
                                q.IncludeInCorrectAnswer(rc[i]);  
                            }
                            else
                            {
                                q.ExcludeFromCorrectAnswer(rc[i]);
                            }
                        }
                        updated = true;
                    }
                }
            }

            return updated;
        }

        /// <summary>
        /// Creates a session question for each question of the answer key. The key's own question
        /// entities are shared rather than copied. The session then omits questions without
        /// answers, and the list is returned sorted by Question.Order. A missing answer key gives
        /// an empty list. A missing session still leads to session questions being created and
        /// saved, only not attached to any session. Errors are logged and rethrown.
        /// </summary>
        public List<ITeachingSessionQuestion> AddSessionQuestionsFromAnswerKey(Guid teachingSessionId, Guid answerKeyId)
        {
            var sessionQuestions = new List<ITeachingSessionQuestion>();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);
                        var ak = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().GetById(answerKeyId);

                        if (ak != null)
                        {
                            var tsq = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>();
                            foreach (var question in ak.Questions)
                            {
                                // make a question count happen
                                Entity.DummyAccess(question.ResponseChoices.Count);
                                var sessionQuestion = tsq.Create();
                                sessionQuestion.Question = question;
                                // make a student responses count happen
                                Entity.DummyAccess(sessionQuestion.StudentResponses.Count);

                                if (ts != null)
                                {
                                    ts.AddQuestion(sessionQuestion);
                                }

                                tsq.Save(sessionQuestion);
                                sessionQuestions.Add(sessionQuestion);
                            }
                            if (ts != null)
                            {
                                // Called once, after all questions have been attached, so it sees
                                // the full set.
                                ts.OmitQuestionsWithoutAnswers();
                            }
                            // The sort happens inside the transaction here, whereas the import
                            // variant sorts after its transaction has finished.
                            sessionQuestions = sessionQuestions.OrderBy(x => x.Question.Order).ToList();
                        }
                    });

                return sessionQuestions;
            }
            catch (Exception ex)
            {
                log.Error("Error getting list of sesson questions. ", ex);
                throw;
            }
        }

        /// <summary>
        /// Works in two transactions. ConvertExamViewQuestions first builds and saves the question
        /// entities; it is called outside this method's try block, so its failures are logged
        /// inside it and reach the caller without a second log entry. The second transaction wraps
        /// each question in a session question attached to the session and marks Unsupported
        /// questions as omitted. The list is then returned sorted by Question.Order.
        /// </summary>
        public List<ITeachingSessionQuestion> AddSessionQuestionsFromExamViewFile(Guid teachingSessionId, ExamViewContentContainer examViewContent)
        {
            var sessionQuestions = new List<ITeachingSessionQuestion>();
            var convertedQuestions = new List<IQuestion>();

            convertedQuestions = ConvertExamViewQuestions(examViewContent);
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);

                        var tsq = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>();
                        foreach (var question in convertedQuestions)
                        {
                            // make a question count happen
                            Entity.DummyAccess(question.ResponseChoices.Count);
                            var sessionQuestion = tsq.Create();
                            sessionQuestion.Question = question;
                            // make a student responses count happen
                            Entity.DummyAccess(sessionQuestion.StudentResponses.Count);

                            if (ts != null)
                            {
                                ts.AddQuestion(sessionQuestion);
                            }

                            // review questions are kept as omitted multiple choice questions
                            if (question.QuestionType == QuestionType.Unsupported)
                            {
                                // This runs after AddQuestion and changes the shared question
                                // entity itself, giving it two multiple-choice response choices
                                // before OmitQuestionsWithoutAnswers runs below.
                                sessionQuestion.Question.QuestionType = QuestionType.MultipleChoice;
                                Question.CreateMultipleChoiceResponseChoices(sessionQuestion.Question, 2);
                                sessionQuestion.IsOmitted = true;
                            }

                            tsq.Save(sessionQuestion);
                            sessionQuestions.Add(sessionQuestion);
                        }
                        if (ts != null)
                        {
                            ts.OmitQuestionsWithoutAnswers();
                        }
                    });

                sessionQuestions = sessionQuestions.OrderBy(x => x.Question.Order).ToList();
                return sessionQuestions;
            }
            catch (Exception ex)
            {
                log.Error("Error getting list of sesson questions. ", ex);
                throw;
            }
        }
        
        /// <summary>
        /// Creates one session student per course enrollment. Each one is linked to the enrolled
        /// student, takes that student's StudentId as its input id and takes the enrollment's
        /// StickerId as its PadId. A missing course gives an empty list; a missing session still
        /// leads to records being created and saved, without attaching them. Errors are logged and
        /// rethrown.
        /// </summary>
        public List<ITeachingSessionStudent> AddSessionStudentsFromCourse(Guid teachingSessionId, Guid courseId)
        {
            var sessionStudents = new List<ITeachingSessionStudent>();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);
                        var course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetById(courseId);

                        if (course != null)
                        {
                            var tss = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>();
                            foreach (var student in course.Students)
                            {
                                var sessionStudent = tss.Create();
                                sessionStudent.Student = student.Student;
                                // The input id is copied from the linked student at this moment
                                // and is not kept in step with later changes to the student.
                                sessionStudent.StudentIdInputForSession = sessionStudent.Student.StudentId;
                                sessionStudent.PadId = student.StickerId;

                                if (ts != null)
                                {
                                    ts.AddStudent(sessionStudent);
                                }

                                tss.Save(sessionStudent);
                                sessionStudents.Add(sessionStudent);
                            }
                        }
                    });

                return sessionStudents;
            }
            catch (Exception ex)
            {
                log.Error("Error getting list of sesson students. ", ex);
                throw;
            }
        }

        /// <summary>
        /// The joins list only carries input. For each entry a new session student is created,
        /// copying only PadId, StudentIdInputForSession and StudentNameForSession, with no Student
        /// link. When the session is not found, nothing is created and the list comes back empty.
        /// Errors are logged and rethrown.
        /// </summary>
        public List<ITeachingSessionStudent> AddAnonymousSessionStudents(Guid teachingSessionId, List<ITeachingSessionStudent> joins)
        {
            var anonymousStudents = new List<ITeachingSessionStudent>();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);

                        if (ts != null)
                        {
                            foreach (var student in joins)
                            {
                                var sessionStudent = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().Create();
                                sessionStudent.PadId = student.PadId;
                                sessionStudent.StudentIdInputForSession = student.StudentIdInputForSession;
                                sessionStudent.StudentNameForSession = student.StudentNameForSession;
                                ts.AddStudent(sessionStudent);

                                ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().Save(sessionStudent);
                                anonymousStudents.Add(sessionStudent);
                            }
                        }
                    });

                return anonymousStudents;
            }
            catch (Exception ex)
            {
                log.Error("Error getting list of sesson students. ", ex);
                throw;
            }
        }

        /// <summary>
        /// An entry with no SessionResponse is added and any other entry is updated; CanSave then
        /// decides whether the response goes into the returned list. CanSave runs after the add or
        /// update has already been applied, so it only filters the result. Any exception empties
        /// the list, so the caller gets either the valid responses of a fully processed batch or
        /// nothing. ValidationException is logged at debug level and anything else as an error.
        /// </summary>
        public List<ITeachingSessionResponse> AddUpdateSessionResponse(List<SessionResponseArgs> sessionResponseArgs)
        {
            var sessionResponses = new List<ITeachingSessionResponse>();

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        foreach (var sra in sessionResponseArgs)
                        {
                            ITeachingSessionResponse sessionResponse;
                            if (sra.SessionResponse == null)
                            {
                                sessionResponse = AddSessionResponse(sra);
                            }
                            else
                            {
                                sessionResponse = UpdateSessionResponse(sra);
                            }

                            if (sessionResponse != null)
                            {
                                var messages = new List<String>();
                                if (sessionResponse.CanSave(out messages))
                                {
                                    sessionResponses.Add(sessionResponse);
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

        /// <summary>
        /// Reloads the student and the question by Id inside the current transaction, creates and
        /// saves a response through the typed repository that matches the question, stores it back
        /// into the argument object, links it to the student and adds it to the question. Because
        /// the caller's SessionResponseArgs is changed, a later call with the same object takes the
        /// update path. For a question type outside the five cases nothing is created and null is
        /// returned.
        /// </summary>
        private ITeachingSessionResponse AddSessionResponse(SessionResponseArgs sessionResponseArg)
        {
            if (sessionResponseArg != null && sessionResponseArg.SessionStudent != null && sessionResponseArg.SessionQuestion != null)
            {
                var ss = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().GetById(sessionResponseArg.SessionStudent.Id);
                var sq = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().GetById(sessionResponseArg.SessionQuestion.Id);
                
                // Dispatch uses the type of the reloaded question, not anything carried in the
                // arguments.
                switch (sq.Question.QuestionType)
                {
                    case QuestionType.MultipleChoice:
                        {
                            var sr = multipleChoiceResponseRepo.Create();
                            sr.Response = sessionResponseArg.Response;
                            multipleChoiceResponseRepo.Save(sr);
                            sessionResponseArg.SessionResponse = sr;
                        }
                        break;

                    case QuestionType.TrueFalse:
                        {
                            var sr = trueFalseResponseRepo.Create();
                            sr.Response = sessionResponseArg.Response;
                            trueFalseResponseRepo.Save(sr);
                            sessionResponseArg.SessionResponse = sr;
                        }
                        break;

                    case QuestionType.YesNo:
                        {
                            var sr = yesNoResponseRepo.Create();
                            sr.Response = sessionResponseArg.Response;
                            yesNoResponseRepo.Save(sr);
                            sessionResponseArg.SessionResponse = sr;
                        }
                        break;

                    case QuestionType.Numeric:
                        {
                            var sr = numericResponseRepo.Create();
                            sr.Response = sessionResponseArg.Response;
                            numericResponseRepo.Save(sr);
                            sessionResponseArg.SessionResponse = sr;
                        }
                        break;

                    case QuestionType.ShortAnswer:
                        {
                            var sr = shortAnswerResponseRepo.Create();
                            sr.Response = sessionResponseArg.Response;
                            shortAnswerResponseRepo.Save(sr);
                            sessionResponseArg.SessionResponse = sr;
                        }
                        break;
                }

                // Only a response actually created above gets linked; this check is what leaves
                // other question types untouched.
                if (sessionResponseArg.SessionResponse != null)
                {
                    sessionResponseArg.SessionResponse.TeachingSessionStudent = ss;
                    sq.AddStudentResponse(sessionResponseArg.SessionResponse);
                }
            }

            return sessionResponseArg.SessionResponse;
        }

        /// <summary>
        /// Writes the new value twice: onto the response object carried in the arguments, and onto
        /// the instance loaded by Id from the repository for the question's type. The type is read
        /// from the SessionQuestion in the arguments without reloading it. For any other type only
        /// a warning is logged, but the carried object has already been changed.
        /// </summary>
        private ITeachingSessionResponse UpdateSessionResponse(SessionResponseArgs sessionResponseArg)
        {
            if (sessionResponseArg != null && sessionResponseArg.SessionResponse != null)
            {
                sessionResponseArg.SessionResponse.Response = sessionResponseArg.Response;
                switch (sessionResponseArg.SessionQuestion.Question.QuestionType)
                {
                    case QuestionType.MultipleChoice:
                        {
                            var sr = multipleChoiceResponseRepo.GetById(sessionResponseArg.SessionResponse.Id);
                            sr.Response = sessionResponseArg.Response;
                        }
                        break;

                    case QuestionType.TrueFalse:
                        {
                            var sr = trueFalseResponseRepo.GetById(sessionResponseArg.SessionResponse.Id);
                            sr.Response = sessionResponseArg.Response;
                        }
                        break;

                    case QuestionType.YesNo:
                        {
                            var sr = yesNoResponseRepo.GetById(sessionResponseArg.SessionResponse.Id);
                            sr.Response = sessionResponseArg.Response;
                        }
                        break;

                    case QuestionType.Numeric:
                        {
                            var sr = numericResponseRepo.GetById(sessionResponseArg.SessionResponse.Id);
                            sr.Response = sessionResponseArg.Response;
                        }
                        break;

                    case QuestionType.ShortAnswer:
                        {
                            var sr = shortAnswerResponseRepo.GetById(sessionResponseArg.SessionResponse.Id);
                            sr.Response = sessionResponseArg.Response;
                        }
                        break;

                    default:
                        log.Warn("Unable to update the response!!");
                        break;
                }
            }
            return sessionResponseArg.SessionResponse;
        }

        /// <summary>
        /// Turns every imported question into a saved IQuestion within one transaction. Each one
        /// gets a numbered description, the extracted stem and an Order, then a type and response
        /// choices chosen from the source type, then source metadata and an optional standard.
        /// Questions with more than six multiple-choice answers, numeric answers that fail
        /// validation, short answers over 70 characters and unknown types are kept, typed as
        /// Unsupported. Errors outside the per-question standard lookup are logged and rethrown.
        /// </summary>
        private static List<IQuestion> ConvertExamViewQuestions(ExamViewContentContainer evContent)
        {
            var convertedQuestions = new List<IQuestion>();
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    session =>
                    {
                        // The number advances only for questions that pass the extracted-values
                        // check, so the description number and Order stay equal. For questions A,
                        // B and C where B has no extracted values, A gets 1 and C gets 2.
                        var questionNumber = 1;
                        foreach (var q in evContent.Questions)
                        {
                            var question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
                            question.Description = String.Format("{0} {1}", DomainStrings.ExamViewUtilitiesQuestion, questionNumber);
                            
                            // EV questions can have a description too long for a hibernate table, truncate it
                            if (question.Description.Length > 20)
                            {
                                // For example, a 25-character description keeps only its first 20
                                // characters, which can cut off the trailing number.
                                question.Description = question.Description.Substring(0, 20);
                            }
                            
                            if (q.ExtractedValues != null)
                            {
                                question.Stem = q.ExtractedValues.QuestionText;
                            }
                            else
                            {
                                log.Error("Error reading extracted values from question.");
                                // A question without extracted values is skipped; the remaining
                                // questions are still converted.
                                continue;
                            }
                            question.Order = questionNumber++;

                            string answerString = null;

                            switch (q.Type)
                            {
                                // Questions have no response
                                case garviNo.ExamViewContent.QuestionType.General:
                                    // Correct answers are found by matching the source answer text
                                    // against the stems of the newly created true/false choices;
                                    // an answer that matches no stem is ignored.
                                    question.QuestionType = QuestionType.TrueFalse;
                                    Question.CreateTrueFalseResponseChoices(question);
                                    ConvertNonMultipleChoiceAnswers(q, question);
                                    break;

                                //Dual Mode, DOES have responses
                                //In this mode we look at the Response WP to determine the intended mode.
                                // Response 1 = Editbox = Short Answer
                                case garviNo.ExamViewContent.QuestionType.Dual:
                                    // DisplayMode 0 selects multiple choice. Any other value means
                                    // short answer, using only the first correct answer, or null
                                    // when there is none; CreateShortAnswerQuestion accepts null.
                                    if (q.QuestionType.bi.DisplayMode == 0)
                                    {
                                        CreateMultipleChoiceQuestion(q, question);
                                    }
                                    else
                                    {
                                        if (q.CorrectAnswers != null && q.CorrectAnswers.Length > 0)
                                        {
                                            answerString = q.CorrectAnswers[0];
                                        }
                                        CreateShortAnswerQuestion(q, question, answerString);
                                    }
                                    break;

                                // Multiple Choice and WMCET behave the same way.
                                case garviNo.ExamViewContent.QuestionType.MultipleChoice:
                                case garviNo.ExamViewContent.QuestionType.WriteMultipleChoiceEquationTable:
                                    CreateMultipleChoiceQuestion(q, question);
                                    break;

                                // Numeric Response type
                                case garviNo.ExamViewContent.QuestionType.NumericResponse:
                                    bool gradeFormat;
                                    // The answer comes from the answer word-processing text;
                                    // gradeFormat comes back true when that text does not parse as
                                    // a double.
                                    answerString = GetNumericAnswer(q, out gradeFormat);
                                    question.QuestionType = QuestionType.Numeric;
                                    // The margin of error for imported numeric questions is always
                                    // 0.
                                    Question.CreateNumericResponseChoice(question, answerString, 0, gradeFormat, false);
                                    var responseChoices = question.ResponseChoices.ToList();
                                    if (responseChoices.Count > 0)
                                    {
                                        // need to make sure the response is valid for the new rules
                                        List<String> messages = null;
                                        // Only the first response choice is checked. A valid
                                        // choice is saved and its correct answer marked. An
                                        // invalid one causes every response choice to be removed
                                        // and the question to be retyped Unsupported, which
                                        // AddSessionQuestionsFromExamViewFile later turns into an
                                        // omitted two-choice question.
                                        if (responseChoices[0].CanSave(out messages))
                                        {
                                            ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Save(responseChoices[0]);
                                            ConvertNonMultipleChoiceAnswers(q, question);
                                        }
                                        else
                                        {
                                            log.Debug("Numeric question answer failed validation rules.  Question will be omitted from the test. [" + messages.ToNewLineSeparatedString() + "]");
                                            question.RemoveAllResponseChoices();
                                            question.QuestionType = QuestionType.Unsupported;
                                        }
                                    }
                                    break;

                                // Yes/No type
                                case garviNo.ExamViewContent.QuestionType.YesNo:
                                    question.QuestionType = QuestionType.YesNo;
                                    Question.CreateYesNoResponseChoices(question);
                                    ConvertNonMultipleChoiceAnswers(q, question);
                                    break;

                                // We don't have a response type for these so we store them as returned.
                                case garviNo.ExamViewContent.QuestionType.Embedded:
                                case garviNo.ExamViewContent.QuestionType.FillInTheBlankWithWordList:
                                case garviNo.ExamViewContent.QuestionType.Matching:
                                case garviNo.ExamViewContent.QuestionType.Sorting:
                                case garviNo.ExamViewContent.QuestionType.Prioritizing:
                                case garviNo.ExamViewContent.QuestionType.OpenEnded:
                                    // The answer is rendered from the answer word-processing data;
                                    // CreateShortAnswerQuestion keeps it only when it has 70
                                    // characters or fewer.
                                    answerString = garviNo.ExamViewHTMLConverter.EVHTMLConverter.ProcessWPData(q.AnswerWPData, q.AnswerWPData.WPTextString, null, "Answer");
                                    CreateShortAnswerQuestion(q, question, answerString);
                                    break;

                                default:
                                    log.Debug("Unable to assign question type [" + q.Type + "] while converting ExamViewQuestions");
                                    // Unknown source types get no response choices and stay in the
                                    // result as Unsupported.
                                    question.QuestionType = QuestionType.Unsupported;
                                    break;
                            }

                            //Review if question has too many choices.
                            if (q.Type == garviNo.ExamViewContent.QuestionType.MultipleChoice || q.Type == garviNo.ExamViewContent.QuestionType.WriteMultipleChoiceEquationTable)
                            {
                                if (q.AnswerChoices.Count() > 6)
                                {
                                    question.QuestionType = QuestionType.Unsupported;
                                }
                            }
                            
                            // Every question that reaches this point, whatever type it ended with,
                            // is marked with the ExamView kind and given the source difficulty,
                            // learning objective, link and topic.
                            question.QuestionKind = QuestionKind.ExamView;
                            question.Difficulty = q.QuestionInfo.Difficulty;
                            question.LearningObjective = q.QuestionInfo.LearningObjective;
                            question.MultiMediaLink = q.QuestionInfo.LinkString;
                            question.Topic = q.QuestionInfo.Topic;

                            // The question is saved before the standard lookup, so a failed lookup
                            // still leaves a saved question; a standard that is found is set on
                            // the saved entity afterwards, within the same transaction.
                            ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Save(question);

                            // handle any standards for this question
                            IStandard standard = null;
                            try
                            {
                                // A failure here only produces a warning, and the question is
                                // still returned, just without a standard.
                                standard = ExamViewUtilities.GetStandard(evContent, q);
                                if ( standard != null )
                                {
                                    question.Standard = standard;
                                    question.StandardId = standard.Id;
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Warn("Failed to get EV state standard", ex);
    						}

                            convertedQuestions.Add(question);
                        }
                    });

                return convertedQuestions;
            }
            catch (Exception ex)
            {
                log.Error("Error converting ExamView Questions", ex);
                throw;
            }
        }
        
        /// <returns>The entire correct answer presented as a subscript/superscript enabled string and grade format flag</returns>
        private static string GetNumericAnswer(ExamViewQuestion question, out bool gradeFormat)
        {
            String answerString = String.Empty;
            gradeFormat = false;

            if (question != null && question.AnswerWPData != null && question.AnswerWPData.WPTextString != null)
            {
                try
                {
                    // With RemoveEmptyEntries, blank lines are dropped, so wpLines[0] is the first
                    // line that has text. A text made only of line breaks yields no lines and
                    // leaves the answer empty.
                    var wpLines = question.AnswerWPData.WPTextString.Split(new string[] { "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    String denominator;

                    //A fraction reduces to 0.5, leave as is
                    //Fraction stem exists, use it, leading zero doesn't matter
                    //Answers word as 0.5
                    //No fraction object exists, display 1/2
                    if (wpLines.Length > 0)
                    {
                        answerString = garviNo.ExamViewHTMLConverter.EVHTMLConverter.ProcessWPData(question.AnswerWPData, wpLines[0], null, "Answer");
                        if (garviNo.ExamViewHTMLConverter.EVHTMLConverter.ExtractFractions(answerString, out denominator))
                            answerString = denominator;
                    }

                    double result;
                    gradeFormat = !Double.TryParse(answerString, out result);
                }
                catch (Exception exception)
                {
                    log.Warn("Failed to extract correct answer info from numeric question", exception);
                }
            }

            return answerString;
        }

        /// <summary>
        /// An answer of up to 70 characters, or no answer at all, produces a short-answer question
        /// whose single choice holds the answer. A 71-character answer leaves the question
        /// Unsupported, with no response choice added here.
        /// </summary>
        private static void CreateShortAnswerQuestion(ExamViewQuestion q, IQuestion question, string answer)
        {
            // test for short answer first
            if (String.IsNullOrEmpty(answer) ||  answer.Length <= 70)
            {
                question.QuestionType = QuestionType.ShortAnswer;
                Question.CreateShortAnswerResponseChoice(question, answer, true);
            }
            else
            {
                question.QuestionType = QuestionType.Unsupported; // review question type
                log.Debug("Unable to assign question type [" + q.Type + "] while converting ExamViewQuestions");
            }
        }

        /// <summary>
        /// The question gets as many response choices as the source has answer choices, and correct
        /// answers are mapped by position, so response choice i stands for source answer choice i.
        /// </summary>
        private static void CreateMultipleChoiceQuestion(ExamViewQuestion q, IQuestion question)
        {
            question.QuestionType = QuestionType.MultipleChoice;
            Question.CreateMultipleChoiceResponseChoices(question, q.AnswerChoices.Count());
            ConvertMultipleChoiceAnswers(q, question);
        }

        /// <summary>
        /// Marks only response choices whose Stem exactly equals a correct-answer string; correct
        /// answers that match no stem are skipped, and several matches mark several choices.
        /// </summary>
        private static void ConvertNonMultipleChoiceAnswers(ExamViewQuestion q, IQuestion question)
        {
            foreach (var c in q.CorrectAnswers)
            {
                int answerIndex = FindAnswerIndex(c, question.ResponseChoices.ToList());
                if (answerIndex >= 0)
                {
                    question.IncludeInCorrectAnswer(question.ResponseChoices.ToList()[answerIndex]);
                }
            }
        }

        /// <summary>
        /// Looks each correct answer up among the source answer-choice strings and uses the
        /// position found to pick the question's response choice. This depends on
        /// CreateMultipleChoiceQuestion having created exactly as many choices, in the same order.
        /// </summary>
        private static void ConvertMultipleChoiceAnswers(ExamViewQuestion q, IQuestion question)
        {
            foreach (var c in q.CorrectAnswers)
            {
                int answerIndex = FindAnswerIndex(c, q.AnswerChoices);
                if (answerIndex >= 0)
                {
                    question.IncludeInCorrectAnswer(question.ResponseChoices.ToList()[answerIndex]);
                }
            }
        }

        /// <summary>
        /// Returns the index of the first choice whose Stem equals s under case-sensitive ordinal
        /// string equality, or -1 when nothing matches or the list is null. For example, "B"
        /// searched among stems A, B, B gives 1.
        /// </summary>
        private static int FindAnswerIndex(string s, IList<IResponseChoice> choices)
        {
            int answerIndex = -1;
            if (choices != null)
            {
                for (int i = 0; i < choices.Count; i++)
                {
                    if (choices[i].Stem == s)
                    {
                        answerIndex = i;
                        break;
                    }
                }
            }

            return answerIndex;
        }

        /// <summary>
        /// The same search over plain strings, used for the source answer choices; duplicates
        /// resolve to their first occurrence.
        /// </summary>
        private static int FindAnswerIndex(string s, string[] choices)
        {
            int answerIndex = -1;
            if (choices != null)
            {
                for (int i = 0; i < choices.Length; i++)
                {
                    if (choices[i] == s)
                    {
                        answerIndex = i;
                        break;
                    }
                }
            }

            return answerIndex;
        }
    }
}
