using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Repositories;


namespace garviNo.Cornerstone.Domain.Entities
{
    public class TeachingSession : Entity, ITeachingSession
    {
        #region private members

        private DateTime startTime;
        private DateTime endTime;
        private string sessionName;
        private ICourse course;
        private double average;
        private double highestScore;
        private double lowestScore;
        private bool areAggregatesCurrent;
        private bool isSelfPaced;
        private bool isEnded;
        private IAnswerKey answerKey;
        private DateTime sentToPartnerTime;
        private bool sentToPartnerSuccess;
        private string partnerName;
        private Guid pluginId;

        #endregion // private members

        #region constructors

        public TeachingSession()
        {
            Students = new HashSet<ITeachingSessionStudent>();
            Questions = new HashSet<ITeachingSessionQuestion>();
        }

        #endregion // constructors

        #region public members

        /// <summary>
        /// A free-form text name to identify this teaching session. Often defaults to the name of the Course, but can also be COURSE_NAME + " - " + DATETIME for anonymous sessions.
        /// </summary>
        public virtual string SessionName
        {
            get
            {
                return sessionName;
            }
            set
            {
                SetProperty("SessionName", ref sessionName, value);
            }
        }
        
        /// <summary>
        /// The course (set of students) that were teacherd.
        /// Can be null when teaching sessions are anonymous.
        /// </summary>
        public virtual ICourse Course
        {
            get
            {
                return course;
            }
            set
            {
                SetProperty("Course", ref course, value);
                HandlePropertyChanged("IsAnonymousSession"); // course implies anonymity
            }
        }

        /// <summary>
        /// True when the Course is null.
        /// </summary>
        public virtual bool IsAnonymousSession
        {
            get
            {
                return Course == null;
            }
        }

        /// <summary>
        /// Students who participated during the teaching session.
        /// </summary>
        public virtual ISet<ITeachingSessionStudent> Students { get; set; }

        /// <summary>
        /// Convenience method for adding a TeachingSessionStudent to the Students collection which also makes it so the TeachingSessionStudent knows about its parent ITeachingSession.
        /// AddStudent and RemoveStudent should be used to maintain referential integrity, as opposed to adding to or removing from Students directly.
        /// </summary>
        /// <param name="studentToAdd"></param>
        public virtual void AddStudent(ITeachingSessionStudent studentToAdd)
        {
            studentToAdd.TeachingSession = this;
            Students.Add(studentToAdd);

            HandlePropertyChanged("Average");
        }

        /// <summary>
        /// Convenience method for removing a ITeachingSessionStudent from the Students collection which also makes it so the ITeachingSessionStudent no longer knows about its parent ITeachingSession.
        /// AddStudent and RemoveStudent should be used to maintain referential integrity, as opposed to adding to or removing from Students directly.
        /// </summary>
        /// <param name="studentToRemove"></param>
        public virtual void RemoveStudent(ITeachingSessionStudent studentToRemove)
        {
            studentToRemove.TeachingSession = null;
            // Contains is checked first, so removing a student who is not in the set only clears
            // its parent and removes its responses.
            if (Students.Contains(studentToRemove))
            {
                Students.Remove(studentToRemove);
            }

            HandlePropertyChanged("Average");

            // remove the student's responses (RemoveStudentResponse which checks the Student property)
            foreach (var item in Questions)
            {
                item.RemoveStudentResponse(studentToRemove);
            }
        }

        /// <summary>
        /// Removes the first student found in Students that matches the supplied student.
        /// </summary>
        /// <param name="studentToRemove"></param>
        public virtual void RemoveStudent(IStudent studentToRemove)
        {
            // Returning right after the first match avoids changing Students while the foreach is
            // still walking over it, and also means only one matching entry is ever removed.
            foreach (var item in Students)
            {
                if (item.Student == studentToRemove)
                {
                    RemoveStudent(item);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true if the specified student is in the Students collection.
        /// </summary>
        /// <param name="student"></param>
        /// <returns></returns>
        public virtual bool ContainsStudent(IStudent student)
        {
            foreach (var item in Students)
            {
                if (item.Student == student)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Flag to indicate whether the StartTime was prior to now when this object was created. Can only be set to true with the End method, or when importing historical data. 
        /// Is used to determine whether left panel buttons are editable/executable in the UI.
        /// </summary>
        public virtual bool IsEnded
        {
            get
            {
                return isEnded;
            }
            set
            {
                SetProperty("IsEnded", ref isEnded, value);
            }
        }

        /// <summary>
        /// The starting time of the teaching session. Is set when this object is created.
        /// </summary>
        public virtual DateTime StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                SetProperty("StartTime", ref startTime, value);
            }
        }

        /// <summary>
        /// Used to prevent re-computing the same values over and over, by default.
        /// Set to false when questions are added or the session is ended, set to true whenever computing the aggregate values.
        /// </summary>
        public virtual bool AreAggregatesCurrent
        {
            get
            {
                return areAggregatesCurrent;
            }
            set
            {
                SetProperty("AreAggregatesCurrent", ref areAggregatesCurrent, value);
            }
        }
        
        /// <summary>
        /// The ending time of the teaching session. Is set when this object is created, but updated if and when it's ended.
        /// </summary>
        public virtual DateTime EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                SetProperty("EndTime", ref endTime, value);
            }
        }

        /// <summary>
        /// False when the teaching session started with a true/false poll.
        /// True when the teaching session began as an anonymous and asynchronous session, users are able to log in and answer questions at their own pace.
        /// </summary>
        public virtual bool IsSelfPaced
        {
            get
            {
                return isSelfPaced;
            }
            set
            {
                SetProperty("IsSelfPaced", ref isSelfPaced, value);
            }
        }

        /// <summary>
        /// The answer key this session is allowed to edit
        /// </summary>
        public virtual IAnswerKey AnswerKey
        {
            get { return answerKey; }
            set
            {
                SetProperty("AnswerKey", ref answerKey, value);
            }
        }

        public virtual bool SentToPartnerSuccess
        {
            get { return sentToPartnerSuccess; }
            set
            {
                SetProperty("SentToPartnerSuccess", ref sentToPartnerSuccess, value);
            }
        }

        public virtual DateTime SentToPartnerTime
        {
            get { return sentToPartnerTime; }
            set
            {
                SetProperty("SentToPartnerTime", ref sentToPartnerTime, value);
            }
        }

        public virtual string PartnerName
        {
            get { return partnerName; }
            set
            {
                SetProperty("PartnerName", ref partnerName, value);
            }
        }

        public virtual Guid PluginId
        {
            get { return pluginId; }
            set
            {
                SetProperty("PluginId", ref pluginId, value);
            }
        }

        /// <summary>
        /// Sets a flag indicating that the session has ended.
        /// Causes students correctness to be computed.
        /// Initializes the IsEnded flag.
        /// </summary>
        public virtual void End()
        {
            // EndTime is only stamped here when it still holds the default date, so a session
            // imported with a real end time keeps it instead of getting the moment End was called.
            if (EndTime <= DomainLibrary.Entity.DefaultDate)
            {
                EndTime = DateTime.Now;
            }
            // The order matters. Questions lacking a correct answer are marked omitted first,
            // alternate answers are taken only from real responses before blanks exist, and blanks
            // are added before IsEnded so the scoring that follows counts every student on every
            // question.
            OmitQuestionsWithoutAnswers();
            AddUniqueAnswers();
            AddEmptyResponses();
            IsEnded = true;
            // The field is written directly rather than through the property, so no change
            // notification is raised for this transient flag; CalcAggregates sets it back to true
            // straight after.
            areAggregatesCurrent = false;
            // CalcAggregates does nothing unless isEnded is true, which is why IsEnded must be set
            // on the line above.
            CalcAggregates();
        }

        /// <summary>
        /// Overridden to provide a useful string representation.
        /// </summary>
        /// <returns></returns>
        public override string  ToString()
        {
            return SessionName;
        }

        #endregion // public members

        #region questions

        /// <summary>
        /// Questions which were teacherd during this teaching session. Is empty when the teaching session has just been started.
        /// </summary>
        public virtual ISet<ITeachingSessionQuestion> Questions { get; set; }

        /// <summary>
        /// Add a question to this teaching session.
        /// </summary>
        /// <param name="questionToAdd"></param>
        public virtual void AddQuestion(ITeachingSessionQuestion questionToAdd)
        {
            // The lock is taken on the set object itself, so it only protects against other code
            // that locks this same instance. Assigning a new set to Questions leaves the old lock
            // useless.
            lock (Questions)
            {
                // The parent is set before the question is added, so the question already carries
                // its session reference when it joins the set.
                questionToAdd.TeachingSession = this;       // so psersistence mappings will happen on this foreign key
                Questions.Add(questionToAdd);
            }
            // A new question changes the scores, so the aggregates are marked stale and will be
            // recomputed on the next read once the session has ended.
            areAggregatesCurrent = false;
            HandlePropertyChanged("Average");
        }

        /// <summary>
        /// Remove a question from this teaching session.
        /// </summary>
        /// <param name="questionToRemove"></param>
        public virtual void RemoveQuestion(ITeachingSessionQuestion questionToRemove)
        {
            lock (Questions)
            {
                Questions.Remove(questionToRemove);
            }
        }

        #endregion // questions

        #region computed values

        /// <summary>
        /// This only runs after the session has ended. Before that, the aggregates keep whatever
        /// values they last held, including any values set through the property setters.
        /// </summary>
        private void CalcAggregates()
        {
            if (isEnded)
            {
                // Each student's own aggregates are recalculated before the class average, because
                // CalcAverage reads every student's PercentCorrect.
                foreach (var item in Students)
                {
                    item.CalcAggregates();
                }
                CalcAverage();
                areAggregatesCurrent = true;
            }
        }

        private double CalcAverage()
        {
            // The average is reset to 0 on every call, but highestScore and lowestScore are reset
            // only when there is at least one student. With no students they keep their previous
            // values.
            average = 0.0;
            int numberOfStudentsForAverage = Students.Count;

            if (Students.Count > 0)
            {
                double sum = 0.0;

                // The high and low scores start at opposite ends of the 0 to 100 range, so the
                // first scored student sets both. For example, scores of 40, 90 and 70 give a high
                // of 90, a low of 40 and an average of 200 / 3, about 66.7.
                highestScore = 0; // percent can be 0
                lowestScore = 100.0; // percent can be 100

                foreach (var item in Students)
                {
                    if (item.HasAnyResponses)
                    {
                        double score = item.PercentCorrect;
                        if (score > highestScore)
                        {
                            highestScore = score;
                        }
                        if (score < lowestScore)
                        {
                            lowestScore = score;
                        }
                        sum += score;
                    }
                    else
                    {
                        // Students with no responses are dropped from the divisor as well as the
                        // sum. So 80 and 60 plus one non-responder averages 70, not 46.7.
                        numberOfStudentsForAverage--;
                    }
                }

                if (numberOfStudentsForAverage > 0)
                {
                    average = sum / numberOfStudentsForAverage;
                }
                else
                {
                    // When no student responded at all, the low score goes back to 0 instead of
                    // staying at its starting value of 100. The high score is then 0 and the
                    // average is 0.
                    lowestScore = 0.0; // percent can be 0
                }
            }

            return average;
        }

        /// <summary>
        /// Computed average of ITeachingSessionStudent.PercentCorrect for all of the Students.
        /// </summary>
        public virtual double Average
        {
            get
            {
                // The getters recompute lazily after the session ends. The setters write the field
                // directly without marking the values stale, so a set value is replaced on the
                // next read whenever the aggregates are not current.
                if (isEnded && !areAggregatesCurrent)
                {
                    CalcAggregates();
                }
                return average;
            }
            set
            {
                average = value;
            }
        }

        /// <summary>
        /// Computed highest rating for the class
        /// </summary>
        public virtual double HighestScore
        {
            get
            {
                if (isEnded && !areAggregatesCurrent)
                {
                    CalcAggregates();
                }
                return highestScore;
            }
            set
            {
                highestScore = value;
            }
        }

        /// <summary>
        /// Computed lowest rating for the class
        /// </summary>
        public virtual double LowestScore
        {
            get
            {
                if (isEnded && !areAggregatesCurrent)
                {
                    CalcAggregates();
                }
                return lowestScore;
            }
            set
            {
                lowestScore = value;
            }
        }

        /// <summary>
        /// Counts how many questions are not omitted for reporting purposes
        /// </summary>
        public virtual int QuestionCountNonOmitted
        {
            get
            {
                int count = 0;
                foreach (var item in Questions)
                {
                    if (item.IsOmitted == false)
                        count++;
                }
                return count;
            }
        }

        #endregion // computed values

        #region answer key

        /// <summary>
        /// Looks at all questions in this teaching session and sets their IsOmitted flag if their Question has no correct answer.
        /// </summary>
        public virtual void OmitQuestionsWithoutAnswers()
        {
            foreach (var sessionQuestion in Questions)
            {
                // This only ever sets IsOmitted to true. A question that later gets a correct
                // answer stays omitted until something else clears the flag.
                if (sessionQuestion.Question.HasCorrectAnswer == false)
                {
                    sessionQuestion.IsOmitted = true;
                }
            }
        }

        /// <summary>
        /// Looks at all responses students to questions in this teaching session and adds alternate answers to the answer key for the associated question in the question repository.
        /// </summary>
        public virtual void AddUniqueAnswers()
        {
            foreach (var sessionQuestion in Questions)
            {
                foreach (var studentResponse in sessionQuestion.StudentResponses)
                {
                    // Every response, including duplicates, is passed to AddAnswer, so any check
                    // for duplicate answers has to happen inside AddAnswer.
                    sessionQuestion.AddAnswer(studentResponse);
                }
            }
        }

        /// <summary>
        /// Looks at all questions in this teaching session and empty ("blank") responses for any student in the associate course who didn't respond.
        /// </summary>
        public virtual void AddEmptyResponses()
        {
            foreach (var sessionQuestion in Questions)
            {
                // This is only a shortcut. If the counts are equal, the question is skipped even
                // when a response belongs to someone no longer in Students and a current student
                // has none, so equal counts are taken to mean full coverage.
                if (sessionQuestion.StudentResponses.Count != Students.Count) // don't want to loop through the students for everystudent*question comparison if there isn't a missing response
                {
                    // for each student, see if they have a response for the current sessionQuestion
                    foreach (var sessionStudent in Students)
                    {
                        bool hasResponse = false;
                        foreach (var studentResponse in sessionQuestion.StudentResponses)
                        {
                            // Matching is by reference to the session student object, not by the
                            // underlying IStudent, so a response tied to a different object for
                            // the same person does not count.
                            if (studentResponse.TeachingSessionStudent == sessionStudent)
                            {
                                hasResponse = true;
                                break;
                            }
                        }

                        // didn't have a response, add a blank one                        
                        if (!hasResponse)
                        {
                            ITeachingSessionResponse blankResponse = null;
                            switch (sessionQuestion.Question.QuestionType)
                            {
                                case QuestionType.MultipleChoice:
                                    // Each blank response is created and saved through its
                                    // repository before it is linked to the question and student
                                    // below, so it is persisted with Response null and no parent
                                    // references set.
                                    ITeachingSessionMultipleChoiceResponse multipleChoiceResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseRepository>().Create();
                                    multipleChoiceResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseRepository>().Save(multipleChoiceResponse);
                                    blankResponse = multipleChoiceResponse;
                                    break;
                                case QuestionType.TrueFalse:
                                    ITeachingSessionTrueFalseResponse trueFalseResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTrueFalseResponseRepository>().Create();
                                    trueFalseResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionTrueFalseResponseRepository>().Save(trueFalseResponse);
                                    blankResponse = trueFalseResponse;
                                    break;
                                case QuestionType.YesNo:
                                    ITeachingSessionYesNoResponse yesNoResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionYesNoResponseRepository>().Create();
                                    yesNoResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionYesNoResponseRepository>().Save(yesNoResponse);
                                    blankResponse = yesNoResponse;
                                    break;
                                case QuestionType.Numeric:
                                    ITeachingSessionNumericResponse numericResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionNumericResponseRepository>().Create();
                                    numericResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionNumericResponseRepository>().Save(numericResponse);
                                    blankResponse = numericResponse;
                                    break;
                                case QuestionType.ShortAnswer:
                                    ITeachingSessionShortAnswerResponse shortAnswerResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionShortAnswerResponseRepository>().Create();
                                    shortAnswerResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionShortAnswerResponseRepository>().Save(shortAnswerResponse);
                                    blankResponse = shortAnswerResponse;
                                    break;
                                case QuestionType.ConstructedResponse:
                                    ITeachingSessionConstructedResponse constructedResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseRepository>().Create();
                                    constructedResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionConstructedResponseRepository>().Save(constructedResponse);
                                    blankResponse = constructedResponse;
                                    break;
                                // Any question type not listed falls back to a blank
                                // multiple-choice response, so every missing response gets some
                                // blank row.
                                default:
                                    ITeachingSessionMultipleChoiceResponse mcResponse = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseRepository>().Create();
                                    mcResponse.Response = null;
                                    ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionMultipleChoiceResponseRepository>().Save(mcResponse);
                                    blankResponse = mcResponse;
                                    break;
                            }

                            // Every branch above assigns blankResponse, so this check only guards
                            // against a repository Create returning null.
                            if (blankResponse != null)
                            {
                                blankResponse.TeachingSessionQuestion = sessionQuestion;
                                blankResponse.TeachingSessionStudent = sessionStudent;
                                sessionQuestion.AddStudentResponse(blankResponse);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks at the Course (if any) and adds sessions students to the session who weren't present
        /// </summary>
        public virtual void AddAbsentStudents()
        {
            // The count comparison is only a shortcut. When the session has exactly as many
            // students as the course, absent students are not looked for, even if some session
            // students are not in the course.
            if (Course != null && Course.Students.Count > 0 && (Course.Students.Count != this.Students.Count))
            {
                foreach (var courseStudent in Course.Students)
                {
                    bool hasResponse = false;
                    foreach (var sessionStudent in Students)
                    {
                        if (courseStudent.Student == sessionStudent.Student)
                        {
                            hasResponse = true;
                            break;
                        }
                    }

                    // didn't have a response, add one
                    if (!hasResponse)
                    {
                        ITeachingSessionStudent blankStudent = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionStudentRepository>().Create();
                        blankStudent.Student = courseStudent.Student;
                        blankStudent.PadId = courseStudent.StickerId;
                        // HasAnyResponses false also keeps this student out of the class average,
                        // low score and high score in CalcAverage.
                        blankStudent.HasAnyResponses = false;       // will determine to remove this student when it saves since they didn't have any responses
                        // AddStudent sets TeachingSession again, so this assignment is redundant
                        // but harmless.
                        blankStudent.TeachingSession = this;
                        AddStudent(blankStudent);
                    }
                }
            }
        }
        #endregion

        #region rules
        protected override IEntityValidator GetEntityValidator()
        {
            return Rules.Instance;
        }

        protected class Rules : EntityValidator
        {
            private Rules()
            {
            }

            private static readonly Rules instance = new Rules();
            public static Rules Instance
            {
                get
                {
                    return instance;
                }
            }

            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                var propertyRules = new Dictionary<string, IValidationRuleSet>();
                propertyRules.Add("SessionName", CreateValidationRuleSet<ITeachingSession>(GetStringRequiredRule<ITeachingSession>("SessionName", DomainStrings.TeachingSessionEntityValidationRuleSessionNameRequired)));
               
                return propertyRules;
            }
        }
        #endregion
    }
}
