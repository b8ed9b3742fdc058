/*
 * Holds one question in a teaching session: the students' responses to it, the distinct answers
 * they gave, and a grading mode that can override each response's own correctness. AllCorrect,
 * AllIncorrect, IsOmitted and UseSpecifiedAnswer are kept mutually exclusive, and UseCorrectAnswer
 * reads true when none of them is set. Turning one on clears the rest and calls
 * FireAllPropertiesOnResponseAndTeachingSession, which re-grades every response and syncs the
 * Answers list once the session has ended. PercentCorrect, TotalCorrect and TotalResponded are
 * computed together by CalcPercentage and cached behind isPercentageCurrent, which adding or
 * removing responses and changing the grading mode reset.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public class TeachingSessionQuestion : Entity, ITeachingSessionQuestion
    {
        public TeachingSessionQuestion()
        {
            StudentResponses = new HashSet<ITeachingSessionResponse>();
            Answers = new HashSet<ITeachingSessionQuestionAnswer>();
        }

        #region Implementation of IUpdateQuestionId

        private IQuestion question;
        private bool isOmitted;
        private bool allCorrect;
        private bool allIncorrect;
        private bool useSpecifiedAnswer;
        private ILessonScreenshot screenshot;
        private ITeachingSession teachingSession;

        public virtual IQuestion Question
        {
            get { return question; }
            set { SetProperty("Question", ref question, value); }
        }

        /// <summary>
        /// The equality guard stops recursion. Clearing AllIncorrect and the other flags calls
        /// their setters with false, which update state and notify but never set another flag.
        /// </summary>
        public virtual bool AllCorrect
        {
            get { return allCorrect; }
            set
            {
                if (allCorrect != value)
                {
                    SetProperty("AllCorrect", ref allCorrect, value);
                    if (AllCorrect)
                    {
                        AllIncorrect = false;
                        IsOmitted = false;
                        UseSpecifiedAnswer = false;
                        FireAllPropertiesOnResponseAndTeachingSession();
                    }
                    HandlePropertyChanged("UseCorrectAnswer");
                }
            }
        }

        public virtual bool AllIncorrect
        {
            get { return allIncorrect; }
            set
            {
                if (allIncorrect != value)
                {
                    SetProperty("AllIncorrect", ref allIncorrect, value);
                    if (AllIncorrect)
                    {
                        AllCorrect = false;
                        IsOmitted = false;
                        UseSpecifiedAnswer = false;
                        FireAllPropertiesOnResponseAndTeachingSession();
                    }
                    HandlePropertyChanged("UseCorrectAnswer");
                }
            }
        }

        private bool isPercentageCurrent;

        public virtual bool IsOmitted
        {
            get { return isOmitted; }
            set
            {
                    if (isOmitted != value)
                    {
                        bool oldValue = isOmitted;
                        SetProperty("IsOmitted", ref isOmitted, value);
                        // Unlike AllCorrect and AllIncorrect, a change in omission marks the
                        // session's aggregates stale directly, even before the session has ended.
                        if (oldValue != value && teachingSession != null)
                        {
                            teachingSession.AreAggregatesCurrent = false;
                        }
                        if (IsOmitted)
                        {
                            AllCorrect = false;
                            AllIncorrect = false;
                            UseSpecifiedAnswer = false;
                            FireAllPropertiesOnResponseAndTeachingSession();
                        }
                        HandlePropertyChanged("UseCorrectAnswer");
                    }
            }
        }

        public virtual ISet<ITeachingSessionQuestionAnswer> Answers { get; set; }

        /// <summary>
        /// Before the session ends, this only drops the percentage cache. After it ends, each
        /// response re-evaluates IsCorrect and the matching Answers entries take that value.
        /// Changing an answer's IsCorrect calls back into this method, so one refresh can run
        /// nested inside another.
        /// </summary>
        public virtual void FireAllPropertiesOnResponseAndTeachingSession()
        {
            isPercentageCurrent = false;
            HandlePropertyChanged("PercentCorrect");
            if (TeachingSession != null && TeachingSession.IsEnded)
            {
                foreach (ITeachingSessionResponse response in StudentResponses)
                {
                    response.RefreshIsCorrect();
                    UpdateAnswers(response.Response, response.IsCorrect);
                }
                TeachingSession.FireAllPropertiesChanged();
                TeachingSession.AreAggregatesCurrent = false;
            }
        }

        public virtual bool UseSpecifiedAnswer
        {
            get { return useSpecifiedAnswer; }
            set
            {
                if (useSpecifiedAnswer != value)
                {
                    if (teachingSession != null)
                    {
                        teachingSession.AreAggregatesCurrent = false;
                    }
                    SetProperty("UseSpecifiedAnswer", ref useSpecifiedAnswer, value);
                    if (UseSpecifiedAnswer)
                    {
                        AllCorrect = false;
                        AllIncorrect = false;
                        IsOmitted = false;
                        FireAllPropertiesOnResponseAndTeachingSession();
                    }
                }
                // This call sits outside the change guard, so it runs even when the value is
                // unchanged.
                HandlePropertyChanged("UseCorrectAnswer");
            }
        }

        /// <summary>
        /// Setting true returns grading to each response's own result and refreshes even if no flag
        /// was set. Setting false selects no override and only repeats the UseCorrectAnswer
        /// notification.
        /// </summary>
        public virtual bool UseCorrectAnswer
        {
            get { return !(AllCorrect || AllIncorrect || IsOmitted || UseSpecifiedAnswer); }
            set
            {
                if (value)
                {
                    AllCorrect = false;
                    AllIncorrect = false;
                    IsOmitted = false;
                    UseSpecifiedAnswer = false;
                    FireAllPropertiesOnResponseAndTeachingSession();
                }
                HandlePropertyChanged("UseCorrectAnswer");
            }
        }

        public virtual ILessonScreenshot Screenshot
        {
            get { return screenshot; }
            set { SetProperty("Screenshot", ref screenshot, value); }
        }

        public virtual ITeachingSession TeachingSession
        {
            get { return teachingSession; }
            set { SetProperty("TeachingSession", ref teachingSession, value); }
        }

        public virtual ISet<ITeachingSessionResponse> StudentResponses { get; set; }

        public virtual bool IsPercentageCurrent
        {
            get { return isPercentageCurrent;}
            set { SetProperty("IsPercentageCurrent", ref isPercentageCurrent, value); }
        }

        /// <summary>
        /// The response is pointed at this question before it is stored. A non-null Response marks
        /// its student as having responded, which CalcPercentage uses to count them, and this
        /// method never clears that flag. The lock only guards against other callers that lock the
        /// same set.
        /// </summary>
        public virtual void AddStudentResponse(ITeachingSessionResponse responseToAdd)
        {

            responseToAdd.TeachingSessionQuestion = this;

            if(responseToAdd.Response!=null)
                responseToAdd.TeachingSessionStudent.HasAnyResponses = true;
            
            lock(StudentResponses)
                StudentResponses.Add(responseToAdd);

            if(teachingSession!=null)
                teachingSession.AreAggregatesCurrent = false;

            isPercentageCurrent = false;
        }

        /// <summary>
        /// Clears the response's back-reference after removing it, and invalidates both the
        /// percentage cache and the session aggregates.
        /// </summary>
        public virtual void RemoveStudentResponse(ITeachingSessionResponse responseToRemove)
        {
            StudentResponses.Remove(responseToRemove);
            responseToRemove.TeachingSessionQuestion = null;
            isPercentageCurrent = false;
            if (teachingSession != null)
                teachingSession.AreAggregatesCurrent = false;
        }

        /// <summary>
        /// Removes only the first response belonging to the student. The break is required, because
        /// the standard collections do not allow a set to change during its own foreach.
        /// </summary>
        public virtual void RemoveStudentResponse(ITeachingSessionStudent studentOfResponseToRemove)
        {
            foreach (var response in StudentResponses)
            {
                if (response.TeachingSessionStudent == studentOfResponseToRemove)
                {
                    RemoveStudentResponse(response);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns the first response whose student has the given pad id, or null when none
        /// matches.
        /// </summary>
        public virtual ITeachingSessionResponse FindStudentResponse(int padId)
        {
            ITeachingSessionResponse responseToReturn=null;
            foreach (var response in StudentResponses)
            {
                if (response.TeachingSessionStudent.PadId == padId)
                {
                    responseToReturn = response;
                    break;
                }
            }
            return responseToReturn;
        }

        /// <summary>
        /// Device ids are compared with string ==, which is ordinal and case-sensitive; the method
        /// returns null when no student matches.
        /// </summary>
        public virtual ITeachingSessionResponse FindStudentResponseByDeviceId(string deviceId)
        {
            ITeachingSessionResponse responseToReturn=null;
            foreach (var response in StudentResponses)
            {
                if (response.TeachingSessionStudent.DeviceId == deviceId)
                {
                    responseToReturn = response;
                    break;
                }
            }
            return responseToReturn;
        }

        /// <summary>
        /// Null responses are ignored, and a response whose text matches an existing answer
        /// ignoring case adds nothing. The foreach casts to TeachingSessionQuestionAnswer, so
        /// Answers must hold only that type.
        /// </summary>
        public virtual void AddAnswer(ITeachingSessionResponse responseToAdd)
        {
            if (responseToAdd.Response != null)
            {
                bool found = false;
                foreach (TeachingSessionQuestionAnswer answer in Answers)
                {
                    if (responseToAdd.Response.ToLower().Equals(answer.Answer.ToLower()))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // SessionQuestion is assigned before IsCorrect, so the IsCorrect getter
                    // already applies this question's grading override, and a change in IsCorrect
                    // refreshes this question.
                    ITeachingSessionQuestionAnswer newAnswer = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<Repositories.ITeachingSessionQuestionAnswerRepository>().Create();
                    newAnswer.SessionQuestion = this;
                    newAnswer.IsCorrect = false;
                    newAnswer.Answer = responseToAdd.Response;
                    newAnswer.DisplayValue = responseToAdd.DisplayValue;
                    newAnswer.IsCorrect = responseToAdd.IsCorrect;
                    Answers.Add(newAnswer);
                }
            }
        }

        /// <summary>
        /// Keeps Answers in step when a response changes from oldAnswer to newAnswer. The entry for
        /// the new text takes the response's IsCorrect, entries for the old text are dropped once
        /// no student response still gives that text, and a missing new text is added. Example: two
        /// students answered "b" and one switches to "c"; "b" stays because the other student still
        /// gives it, and "c" is added.
        /// </summary>
        public virtual void UpdateAnswers(string oldAnswer, ITeachingSessionResponse newAnswer)
        {
            // With data entry Off the answer list is left unchanged.
            if (CurrentDataEntryMode != DataEntryMode.Off)
            {
                // Matches are collected first and removed in a second loop, because removing from
                // Answers inside its own foreach would break the enumeration.
                List<ITeachingSessionQuestionAnswer> answersToRemove = new List<ITeachingSessionQuestionAnswer>();
                bool newAnswerFound = false;
                foreach (TeachingSessionQuestionAnswer answer in Answers)
                {
                    if (newAnswer != null && newAnswer.Response != null && answer.Answer.ToLower().Equals(newAnswer.Response.ToLower()))
                    {
                        newAnswerFound = true;
                        answer.IsCorrect = newAnswer.IsCorrect;
                    }
                    if (oldAnswer != null && answer.Answer.ToLower().Equals(oldAnswer.ToLower()))
                        answersToRemove.Add(answer);
                }

                foreach (TeachingSessionQuestionAnswer answerToRemove in answersToRemove)
                {
                    bool keep = false;
                    foreach (ITeachingSessionResponse student in StudentResponses)
                    {
                        if (student.Response != null)
                        {
                            if (answerToRemove.Answer.ToLower().Equals(student.Response.ToLower()))
                            {
                                keep = true;
                                break;
                            }
                        }
                    }
                    if (!keep)
                        Answers.Remove(answerToRemove);
                }
                if (!newAnswerFound && newAnswer != null)
                    AddAnswer(newAnswer);
            }
        }

        /// <summary>
        /// Updates every answer whose text equals currentAnswer ignoring case; a null text or a
        /// null Answers set changes nothing.
        /// </summary>
        public virtual void UpdateAnswers(string currentAnswer, bool newIsCorrect)
        {
            if (CurrentDataEntryMode != DataEntryMode.Off && Answers != null)
            {
                foreach (TeachingSessionQuestionAnswer answer in Answers)
                {
                    if (currentAnswer != null && answer.Answer.ToLower().Equals(currentAnswer.ToLower()))
                        answer.IsCorrect = newIsCorrect;
                }
            }
        }

        private double percentCorrect;
        private int totalCorrect;
        private int totalResponded;

        public virtual double PercentCorrect
        {
            get
            {
                CalcPercentage();
                return percentCorrect;
            }
        }

        /// <summary>
        /// Only responses whose student HasAnyResponses count as responded, and an omitted question
        /// counts none as correct. Example: four responses, three from students who responded and
        /// two of those correct, give 2/3 ≈ 0.667. When nobody has responded, the result stays 0.0.
        /// </summary>
        private void CalcPercentage()
        {
            if (!isPercentageCurrent)
            {
                totalCorrect = 0;
                totalResponded = 0;
                percentCorrect = 0.0;
                if (StudentResponses.Count > 0)
                {
                    foreach (ITeachingSessionResponse response in StudentResponses)
                    {
                        if (response.TeachingSessionStudent.HasAnyResponses)
                        {
                            totalResponded++;

                            if (response.IsCorrect && !IsOmitted)
                                totalCorrect++;
                        }
                    }
                    if (totalResponded > 0)
                    {
                        percentCorrect = (double) totalCorrect/totalResponded;
                    }
                }
                // Cached until a response is added or removed, the grading mode changes, or
                // IsPercentageCurrent is reset to false.
                IsPercentageCurrent = true;
            }
        }

        public virtual int TotalResponded
        {
            get
            {
                CalcPercentage();
                return totalResponded;

            }
        }

        public virtual int TotalCorrect
        {
            get
            {
                CalcPercentage();
                return totalCorrect;
            }
        }
        #endregion
    }
}
