/*
 * Turns ExamView content into saved questions and attaches them to a new self-paced teaching
 * session. StartSession runs the base start first. It then calls
 * AddSessionQuestionsFromExamViewFile, which in turn calls ConvertExamViewQuestions. Conversion
 * and attachment run in two separate transactions, so the questions are already saved when the
 * teaching-session questions are built. Conversion maps each ExamView type to a domain type and
 * falls back to Essay when an answer or choice set is too large. Attachment then turns every Essay
 * into an omitted two-choice multiple-choice item. Correct answers are found by exact text match
 * against the choice texts.
 */
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using static garviNo.Cornerstone.DomainLibrary.SessionWork;
using garviNo.Cornerstone.Utility;
using garviNo.ExamViewContent;
using garviNo.ExamViewHTMLConverter;
using QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;

namespace garviNo.Desktop.SRS
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// ExamView Self Pace Session Data Strategy.
    /// </summary>
    internal class ExamViewSelfPacedSessionDataStrategy : SelfPacedSessionDataStrategy
    {
        /// <summary>
        /// The log.
        /// </summary>
        private static ILog log = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ExamViewSelfPacedSessionDataStrategy));

        /// <summary>
        /// Initializes a new instance of the ExamViewSelfPacedSessionDataStrategy class.
        /// </summary>
        /// <param name="sessionController">The session controller.</param>
        public ExamViewSelfPacedSessionDataStrategy(ISrsSessionController sessionController)
            : base(sessionController)
        {
        }

        /// <summary>
        /// Starts the session.
        /// </summary>
        /// <param name="sessionName">Name of the session.</param>
        /// <param name="courseId">The course id.</param>
        /// <param name="examViewContent">An evContnet.</param>
        /// <returns>True when complete; otherwise false.</returns>
        public bool StartSession(string sessionName, Guid courseId, ExamViewContentContainer examViewContent)
        {
            // Questions are loaded only when the base start returns true, because
            // TeachingSession.Id is read in the next step.
            bool retval = base.StartSession(sessionName, courseId);
            if (retval)
            {
                // The converted, ordered teaching-session questions go to AddAllSessionQuestions,
                // and the Started message is sent only after they are added.
                this.AddAllSessionQuestions(this.AddSessionQuestionsFromExamViewFile(this.TeachingSession.Id, examViewContent));
                this.SendStateChangeMessage(SteamPunkMessaging.SessionStateChangeMessage.SessionState.Started);
            }

            // Errors during conversion are logged and rethrown, so they reach the caller as
            // exceptions rather than as a false result.
            return retval;
        }

        /// <summary>
        /// Adds the session questions from exam view file.
        /// </summary>
        /// <param name="teachingSessionId">The teaching session id.</param>
        /// <param name="examViewContent">Content of the exam view.</param>
        /// <returns>The list of converted sesison questions.</returns>
        private List<ITeachingSessionQuestion> AddSessionQuestionsFromExamViewFile(Guid teachingSessionId, ExamViewContentContainer examViewContent)
        {
            var sessionQuestions = new List<ITeachingSessionQuestion>();
            // Conversion commits in its own transaction before the one below begins, so every
            // question in convertedQuestions has already been saved.
            var convertedQuestions = ConvertExamViewQuestions(examViewContent);

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                        SessionType.ReadAndWrite,
                        delegate
                        {
                            // The teaching session may come back null; in that case new
                            // teaching-session questions are still created and saved but are not
                            // added to a session.
                            var ts = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(teachingSessionId);
                            var ts_repo = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>();

                            // Each converted question gets exactly one new teaching-session
                            // question, in the order the conversion produced them.
                            foreach (var question in convertedQuestions)
                            {
                                // create responses before adding the question to the teaching session, because teaching session creates a ts response also as soon as
                                // question is added, and then it would end up with an immutable one-response-per-student collection.
                                foreach (var rc in question.ResponseChoices)
                                {
                                    break;
                                }

                                var new_ts_q = ts_repo.Create();
                                new_ts_q.Question = question;
                                foreach (var s in new_ts_q.StudentResponses)
                                {
                                    break;
                                }

                                // The question is attached to the session before any Essay
                                // conversion, so the session sees the question in its original
                                // state when it is added.
                                if (ts != null)
                                {
                                    ts.AddQuestion(new_ts_q);
                                }

                                // long answer must be converted to True/False
                                if (question.QuestionType == QuestionType.Essay)
                                {
                                    // Every question that conversion left as Essay is handled
                                    // here: unsupported types, short answers over 70 characters,
                                    // numeric answers over 12 characters, and multiple choice with
                                    // more than 6 options. For example, a 7-option multiple-choice
                                    // item becomes Essay during conversion, then becomes a
                                    // 2-choice multiple-choice item marked omitted here.
                                    new_ts_q.Question.QuestionType = QuestionType.MultipleChoice;

                                    Question.CreateMultipleChoiceResponseChoices(new_ts_q.Question, 2, true);
                                    new_ts_q.IsOmitted = true;
                                }

                                // Saving inside the transactional delegate keeps each
                                // teaching-session question in the same commit as its attachment
                                // to the session.
                                ts_repo.Save(new_ts_q);
                            }

                            // After all questions are added, the session omits any question that
                            // has no correct answer, for example an item whose answer text matched
                            // no choice.
                            ts.OmitQuestionsWithoutAnswers();

                            // The result holds all of the session's questions, not only the new
                            // ones, sorted by Question.Order, which conversion numbered 1, 2, 3
                            // and so on.
                            sessionQuestions.AddRange(from ts_question in ts.Questions orderby ts_question.Question.Order select ts_question);
                        });

                return sessionQuestions;
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown with its original stack, so StartSession
                // does not send the Started message.
                log.Error("Error getting list of sesson questions. ", ex);

                throw;
            }
        }

        /// <summary>
        /// Converts Exam View Questions to Questions.
        /// </summary>
        /// <param name="evContent">An ExamViewContentContainer.</param>
        /// <returns>A list of Question(s).</returns>
        private static List<IQuestion> ConvertExamViewQuestions(ExamViewContentContainer evContent)
        {
            var convertedQuestions = new List<IQuestion>();

            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(
                    SessionType.ReadAndWrite,
                    delegate
                    {
                        // The counter starts at 1 and sets both the description number and the
                        // Order. It is increased only for questions that are kept, so skipped
                        // questions leave no gaps.
                        var questionCount = 1;
                        foreach (var q in evContent.Questions)
                        {
                            var question = ApplicationContainer
                                .Instance.ResolveConcrete<IQuestionRepository>()
                                .Create();

                            // The label and the number are joined with a space and then cut to 20
                            // characters; if the label is long, the number itself can be cut off.
                            question.Description = string.Format("{0} {1}", DomainStrings.ExamViewUtilitiesQuestion, questionCount);

                            if (question.Description.Length > 20)
                            {
                                question.Description = question.Description.Substring(0, 20);
                            }

                            if (q.ExtractedValues != null)
                            {
                                question.Stem = q.ExtractedValues.QuestionText;
                            }
                            else
                            {
                                // A question without extracted values is skipped before the
                                // counter is increased, so the next question reuses its number.
                                log.Error("Error reading extracted values from question.");
                                // A question without extracted values is skipped; the remaining
                                // questions are still converted.
                                continue;
                            }

                            question.Order = questionCount++;
                            // This holds the text answer used by the short-answer and numeric
                            // paths; it stays null for the other types.
                            string pointFourAnswer = null;

                            // Each branch sets the domain type and creates response choices before
                            // marking correct answers, because marking looks up those choices.
                            switch (q.Type)
                            {
                                case ExamViewContent.QuestionType.TrueFalse:
                                    question.QuestionType = QuestionType.TrueFalse;
                                    // True/false gets its fixed pair of choices, and the ExamView
                                    // correct answers are then matched against the choice texts.
                                    Question.CreateTrueFalseResponseChoices(question, true);

                                    ConvertNonMultipleChoiceAnswers(q, question);
                                    break;
                                case ExamViewContent.QuestionType.ShortAnswer:
                                    // A short-answer item shown in multiple-choice mode takes the
                                    // multiple-choice path, including the more-than-6-options
                                    // Essay check below only if its type is MultipleChoice or
                                    // MultipleResponse, which this case is not.
                                    if (q.QuestionType.bi.DisplayMode == SetViewMode.MultipleChoice)
                                    {
                                        CreateMultipleChoiceQuestion(q, question);
                                    }
                                    else
                                    {
                                        // Short Answer
                                        if (q.CorrectAnswers != null && q.CorrectAnswers.Length > 0)
                                        {
                                            // Only the first listed correct answer is used as the
                                            // short-answer key.
                                            pointFourAnswer = q.CorrectAnswers[0];
                                        }

                                        CreateShortAnswerQuestion(q, question, pointFourAnswer);
                                    }

                                    break;
                                case ExamViewContent.QuestionType.MultipleChoice:
                                case ExamViewContent.QuestionType.MultipleResponse:
                                    CreateMultipleChoiceQuestion(q, question);
                                    break;
                                case ExamViewContent.QuestionType.NumericResponse:
                                    bool gradeFormat;
                                    // GetNumericAnswer also reports whether the answer is
                                    // non-numeric text, which is passed on as gradeFormat.
                                    pointFourAnswer = GetNumericAnswer(q, out gradeFormat);

                                    // The answer is limited to 12 characters. For example,
                                    // "3.14159265358979" has 16 characters and becomes Essay,
                                    // while "3.14" stays Numeric.
                                    if (pointFourAnswer.Length <= 12)
                                    {
                                        question.QuestionType = QuestionType.Numeric;
                                        Question.CreateNumericResponseChoice(question, pointFourAnswer, 0, gradeFormat, true);

                                        ConvertNonMultipleChoiceAnswers(q, question);
                                    }
                                    else
                                    {
                                        log.Debug("Numeric question answer is more than 12 characters! Question will be ommited from the test.");
                                        question.QuestionType = QuestionType.Essay;
                                    }

                                    break;
                                case ExamViewContent.QuestionType.YesNo:
                                    question.QuestionType = QuestionType.YesNo;
                                    Question.CreateYesNoResponseChoices(question, true);

                                    ConvertNonMultipleChoiceAnswers(q, question);
                                    break;
                                case ExamViewContent.QuestionType.DragAndDrop:
                                case ExamViewContent.QuestionType.Matching:
                                case ExamViewContent.QuestionType.TBox:
                                case ExamViewContent.QuestionType.GrammarCheck:
                                case ExamViewContent.QuestionType.Essay:
                                case ExamViewContent.QuestionType.Completion:
                                    // For these types the whole answer text is taken from the
                                    // answer WP data. It becomes a short answer if it is 70
                                    // characters or fewer, and Essay otherwise.
                                    pointFourAnswer = EVHTMLConverter.ProcessWPData(q.AnswerWPData, q.AnswerWPData.WPTextString, null, "Answer");
                                    CreateShortAnswerQuestion(q, question, pointFourAnswer);
                                    break;
                                default:
                                    log.Debug("Unable to assign question type [" + q.Type + "] while converting ExamViewQuestions");

                                    // Any type not listed above falls back to Essay, which
                                    // attachment later turns into an omitted item.
                                    question.QuestionType = QuestionType.Essay;
                                    break;
                            }

                            // This runs after the switch, so an item with too many options keeps
                            // the response choices already created, but its type is changed to
                            // Essay.
                            if (q.Type == ExamViewContent.QuestionType.MultipleChoice || q.Type == ExamViewContent.QuestionType.MultipleResponse)
                            {
                                // if more then 6 options then convert to long answer
                                if (q.AnswerChoices.Count() > 6)
                                {
                                    question.QuestionType = QuestionType.Essay;
                                }
                            }

                            question.QuestionKind = QuestionKind.Online;
                            question.Difficulty = q.QuestionInfo.Difficulty;
                            question.LearningObjective = q.QuestionInfo.LearningObjective;
                            question.MultiMediaLink = q.QuestionInfo.LinkString;
                            question.Topic = q.QuestionInfo.Topic;

                            // The question is saved before the standard lookup; the standard is
                            // assigned to the same object inside the same transaction.
                            ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Save(question);

                            IStandard standard = null;
                            try
                            {
                                // A failure in the standard lookup is only logged as a warning;
                                // the question is still added without a standard.
                                standard = ExamViewUtilities.GetStandard(evContent, q);
                                if (standard != null)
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

                // The list is returned only after the transaction completes; any exception is
                // logged and rethrown below.
                return convertedQuestions;
            }
            catch (Exception ex)
            {
                log.Error("Error converting ExamView Questions", ex);

                throw;
            }
        }

        /// <summary>
        /// Gets the numeric answer.
        /// </summary>
        /// <param name="question">An ExamViewQuestion.</param>
        /// <param name="gradeFormat">A bool representing gradeFormat.</param>
        /// <returns>A numberic answer.</returns>
        private static string GetNumericAnswer(ExamViewQuestion question, out bool gradeFormat)
        {
            string answer = string.Empty;
            // The defaults are an empty answer with gradeFormat false, used when the question or
            // its WP text is missing.
            gradeFormat = false;

            if (question != null && question.AnswerWPData != null && question.AnswerWPData.WPTextString != null)
            {
                try
                {
                    // The text is split on line breaks with empty entries dropped, and only the
                    // first line is used as the answer.
                    string[] splitString = question.AnswerWPData.WPTextString.Split(
                                                               new string[] { "\r", "\n", "\r\n" },
                                                               StringSplitOptions.RemoveEmptyEntries);

                    string fraction = null;

                    if (splitString.Length > 0)
                    {
                        answer = EVHTMLConverter.ProcessWPData(
                                                    question.AnswerWPData,
                                                    splitString[0],
                                                    null,
                                                    "Answer");

                        // If it's a fraction, convert from math editor format
                        if (EVHTMLConverter.ExtractFractions(answer, out fraction))
                        {
                            // When the answer is a math-editor fraction, the extracted fraction
                            // text replaces it.
                            answer = fraction;
                        }
                    }

                    double value;
                    // gradeFormat is true whenever the answer does not parse as a double. For
                    // example, "12.5" gives false, and an empty answer (no lines) gives true.
                    gradeFormat = !double.TryParse(answer, out value);
                }
                catch (Exception ex)
                {
                    // If an exception occurs, it is logged and whatever answer had been assigned
                    // up to that point is returned.
                    log.Warn("Failed to extract correct answer info from numeric question", ex);
                }
            }

            return answer;
        }

        /// <summary>
        /// Creates the short answer question.
        /// </summary>
        /// <param name="q">An ExamViewQuestion.</param>
        /// <param name="question">An IQuestion.</param>
        /// <param name="answer">A string representing answer.</param>
        private static void CreateShortAnswerQuestion(ExamViewQuestion q, IQuestion question, string answer)
        {
            // A null answer or one of up to 70 characters becomes a short answer; for example, a
            // 71-character answer becomes Essay instead.
            if (answer == null || answer.Length <= 70)
            {
                question.QuestionType = QuestionType.ShortAnswer;
                Question.CreateShortAnswerResponseChoice(question, answer, true);
            }
            else
            {
                question.QuestionType = QuestionType.Essay;
                log.Debug("Unable to assign question type [" + q.Type + "] while converting ExamViewQuestions");
            }
        }

        /// <summary>
        /// Creates the multiple choice question.
        /// </summary>
        /// <param name="q">An ExamViewQuestion.</param>
        /// <param name="question">An IQuestion.</param>
        private static void CreateMultipleChoiceQuestion(ExamViewQuestion q, IQuestion question)
        {
            question.QuestionType = QuestionType.MultipleChoice;
            // One response choice is created per ExamView answer choice, so positions line up with
            // the source array used when marking correct answers.
            Question.CreateMultipleChoiceResponseChoices(question, q.AnswerChoices.Count(), true);

            ConvertMultipleChoiceAnswers(q, question);
        }

        /// <summary>
        /// Converts the non multiple choice answers.
        /// </summary>
        /// <param name="q">An ExamViewQuestion.</param>
        /// <param name="question">An IQuestion.</param>
        private static void ConvertNonMultipleChoiceAnswers(ExamViewQuestion q, IQuestion question)
        {
            // Each correct answer is matched by exact, case-sensitive text against the stems of
            // the choices created earlier; answers with no match are skipped.
            foreach (var a in q.CorrectAnswers)
            {
                var idx = FindAnswerIndex(a, question.ResponseChoices.ToList());

                if (idx >= 0)
                {
                    // TrueFalse, YesNo, Numeric Types so we don't have to compare all responses
                    question.IncludeInCorrectAnswer(question.ResponseChoices.ToList()[idx]);
                }
            }
        }

        /// <summary>
        /// Converts the multiple choice answers.
        /// </summary>
        /// <param name="q">An ExamViewQuestion.</param>
        /// <param name="question">An IQuestion.</param>
        private static void ConvertMultipleChoiceAnswers(ExamViewQuestion q, IQuestion question)
        {
            foreach (var a in q.CorrectAnswers)
            {
                // souce does not come ordered
                var idx = FindAnswerIndex(a, q.AnswerChoices);

                if (idx >= 0)
                {
                    question.IncludeInCorrectAnswer(question.ResponseChoices.ToList()[idx]);
                }
            }
        }

        /// <summary>
        /// Finds the index of the answer.
        /// </summary>
        /// <param name="s">A string.</param>
        /// <param name="choices">A IList<IResponseChoice>.</param>
        /// <returns>Int representing the answer index.</returns>
        private static int FindAnswerIndex(string s, IList<IResponseChoice> choices)
        {
            // A result of -1 means no match or a null list; the first matching position wins when
            // several are equal.
            int retVal = -1;

            if (choices != null)
            {
                for (int i = 0; i < choices.Count; i++)
                {
                    if (choices[i].Stem == s)
                    {
                        retVal = i;
                        break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Finds the index of the answer.
        /// </summary>
        /// <param name="s">A string.</param>
        /// <param name="choices">A string[].</param>
        /// <returns>Int representing the answer index.</returns>
        private static int FindAnswerIndex(string s, string[] choices)
        {
            // Like the overload above, this compares with string equality and returns the first
            // match, or -1 when nothing matches or the array is null.
            int retVal = -1;

            if (choices != null)
            {
                for (var i = 0; i < choices.Length; i++)
                {
                    if (choices[i] == s)
                    {
                        retVal = i;
                        break;
                    }
                }
            }

            return retVal;
        }
    }
}
