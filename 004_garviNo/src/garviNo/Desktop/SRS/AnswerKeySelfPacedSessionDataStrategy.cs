/*
 * Starts a self-paced session whose questions come from a stored answer key. StartSession first
 * runs the base session start. Only if that succeeds does it build session questions from the key
 * inside a read-write transacted unit of work, pass them to AddAllSessionQuestions and send a
 * Started state message. One session question is created and saved per answer-key question;
 * questions without correct answers are then omitted, and the rest are returned ordered by their
 * question Order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using SteamPunkMessaging;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Desktop.SRS
{
    internal class AnswerKeySelfPacedSessionDataStrategy : SelfPacedSessionDataStrategy
    {
        public AnswerKeySelfPacedSessionDataStrategy(ISrsSessionController sessionController)
            : base(sessionController)
        {
        }

        /// <summary>
        /// Shared by all instances and resolved when the type is first used; it records load
        /// failures before they are rethrown.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(AnswerKeySelfPacedSessionDataStrategy));

        public bool StartSession(string sessionName, Guid courseId, Guid answerKeyId)
        {
            // The base start must come first, because the answer-key lookup uses
            // this.TeachingSession.Id.
            var sessionStarted = base.StartSession(sessionName, courseId);
            if (sessionStarted)
            {
                AddAllSessionQuestions(AddSessionQuestionsFromAnswerKey(this.TeachingSession.Id, answerKeyId));
                // If loading the questions throws, the exception leaves StartSession after the
                // base start has already succeeded, and no Started message is sent.
                SendStateChangeMessage(SessionStateChangeMessage.SessionState.Started);
            }
            return sessionStarted;
        }

        private List<ITeachingSessionQuestion> AddSessionQuestionsFromAnswerKey(Guid teachingSessionId, Guid answerKeyId)
        {
            // Filled by the transaction callback and returned as it stands when DoTransactedWork
            // returns; it stays empty when the answer key is not found.
            var sessionQuestions = new List<ITeachingSessionQuestion>();
            
            try
            {
                var persistenceSessionManager = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();

                persistenceSessionManager.DoTransactedWork(SessionType.ReadAndWrite,
                                                           (session) =>
                                                           {
                                                               // The teaching session and the answer key are both
                                                               // loaded inside the same transacted work that links
                                                               // them and adds the questions.
                                                               var teachingSession = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);
                                                               var repository = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>();
                                                               var answerKey = repository.GetById(answerKeyId);
                                                               //add questions in the answer key.
                                                               if (answerKey != null)
                                                               {
                                                                   teachingSession.AnswerKey = answerKey;
                                                                   var repositoryTsq = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>();

                                                                   foreach (var question in answerKey.Questions)
                                                                   {
                                                                       //triggered lazy loading
                                                                       foreach (var rc in question.ResponseChoices)
                                                                       {
                                                                           // The body breaks on the first element, so this loop
                                                                           // only begins enumeration and reads no data.
                                                                           break;
                                                                       }
                                                                       // A session question is created and saved for every
                                                                       // answer-key question, including ones that
                                                                       // OmitQuestionsWithoutAnswers later removes from the
                                                                       // session.
                                                                       var sessionQuestion = repositoryTsq.Create();
                                                                       sessionQuestion.Question = question;
                                                                       //triggered lazy loading
                                                                       foreach (var sr in sessionQuestion.StudentResponses)
                                                                       {
                                                                           break;
                                                                       }
                                                                       if (teachingSession != null)
                                                                       {
                                                                           teachingSession.AddQuestion(sessionQuestion);
                                                                       }
                                                                       repositoryTsq.Save(sessionQuestion);
                                                                   }
                                                                   //remove the questions that don't have any correct answers
                                                                   teachingSession.OmitQuestionsWithoutAnswers();
                                                                   //add questions in the order set in the session
                                                                   sessionQuestions.AddRange(teachingSession.Questions.OrderBy(x => x.Question.Order).ToList());
                                                               }
                                                           });
            }
            catch(Exception e)
            {
                // Rethrowing with throw; keeps the original stack trace after logging.
                log.Error("Error getting list of sesson questions. ", e);
                throw;
            }
            return sessionQuestions;
        }
    }
}
