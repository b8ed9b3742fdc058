/*
 * Edits and launches a true/false question. The view binds to the penalty, correct-answer,
 * use-letters and max-time properties. StartQuestion, or SetupQuestion through
 * EditQuestionForLaunch, turns that state into a new FlowQuestion with two answers, and the
 * correctAnswer text decides which answer is correct. The max time goes through
 * MaxTimeSelectedSpinner, whose setter parses the text into maxtimeTS and sets launchQuestion, so
 * a time that fails to parse blocks the launch. Localized answer labels are rebuilt on each
 * language change, and SetOldInfoQuestion resets the form before copying time, penalty and value
 * from the session's last question.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Globalization;

using System.Resources;
using System.Reflection;

using garviNo.Flow.Messages;
using garviNo.Flow.Services;

using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;


using FlowDomain;


namespace garviNo.Flow.ViewModels
{
    [ExcludeFromCodeCoverage]
    public class TfQuestionViewModel : QuestionViewModel
    {
        protected FlowDomain.FlowQuestionDefinition questionQuestionDefinition = new FlowDomain.FlowQuestionDefinition();
        /// <summary>
        /// Looks up localized strings by key from the named resource set in the FlowBase assembly;
        /// the answer texts, labels and none text all come from here.
        /// </summary>
        private ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        /// <summary>
        /// The question being assembled for launch. StartQuestion and EditQuestionForLaunch each
        /// replace it with a fresh instance, and in touch mode setMaxTimeStr writes the max time
        /// straight into it.
        /// </summary>
        private FlowDomain.FlowQuestion tempQuestion = new FlowDomain.FlowQuestion();
        /// <summary>
        /// Maps each localized answer label to its integer value. It is null until
        /// _updatePossibleAnswersTFStrings runs, so setTFCorrectAnswer and
        /// QuestionPossibleAnswersTF need ChangeStringsLocalization to have run first.
        /// </summary>
        private Dictionary<String, int> _questionPossibleAnswersTF;

        /// <summary>
        /// Max time copied into the launched question. The spinner setter's parse, setMaxTimeStr
        /// and SetOldInfoQuestion all write it.
        /// </summary>
        private TimeSpan maxtimeTS = new TimeSpan();


        public IEnumerable<KeyValuePair<String, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;

        public TfQuestionViewModel()
        {

        }

        #region ** Constant Views Elements 

        public IEnumerable<KeyValuePair<String, int>> QuestionPenalties
        {
            get
            {
                // The iterator body, this lock included, runs only when a caller enumerates the
                // result, not when the getter is read.
                lock (QuestionPenalties)
                {
                    foreach (KeyValuePair<String, int> penalty in _questionPenalties)
                    {
                        yield return penalty;
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<String, int>> QuestionPossibleAnswersTF
        {
            get
            {
                lock (QuestionPossibleAnswersTF)
                {
                    // Enumerating throws if _questionPossibleAnswersTF is still null.
                    foreach (KeyValuePair<String, int> pair in _questionPossibleAnswersTF)
                    {
                        yield return pair;
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<String, int>> QuestionMaxTimes
        {
            get
            {
                return EnumerationUtils.QuestionTimes;
            }
        }

        /// <summary>
        /// Stores the penalty in two forms: display text with a percent sign and the integer
        /// written to the question definition. For example, "25" gives Penalty "25%" and penalty
        /// 25. Int32.Parse throws on non-numeric text.
        /// </summary>
        public void setQuestionPenalty(String selectedPenalty)
        {
            this.Penalty = selectedPenalty + "%";
            this.penalty = Int32.Parse(selectedPenalty);
        }

        public void setTFCorrectAnswer(String selectedCorrectAnswerStr)
        {
            this.TFCorrectAnswer = selectedCorrectAnswerStr;
            int selectedCorrectAnswerVal = -1;
            // If the label is not in the map, TryGetValue sets the out value to 0, overriding the
            // -1. correctAnswer then becomes "0", so neither answer is marked correct at launch.
            _questionPossibleAnswersTF.TryGetValue(selectedCorrectAnswerStr, out selectedCorrectAnswerVal);
            _setTFCorrectAnswer(selectedCorrectAnswerStr, selectedCorrectAnswerVal);
        }

        private void _setTFCorrectAnswer(String selectedCorrectAnswerKey, int answerValue)
        {
            TFCorrectAnswer = selectedCorrectAnswerKey;
            // Kept as text because the launch code compares correctAnswer with "1" and "2".
            this.correctAnswer = answerValue.ToString();
        }
        #endregion

        #region ** Editable View Elements **
        private string _TFCorrectAnswer;
        public string TFCorrectAnswer
        {
            get
            {
                return _TFCorrectAnswer;
            }
            set
            {
                SetProperty(ref _TFCorrectAnswer, value);
            }
        }

        private bool useLetters;
        public bool UseLetters
        {
            get
            {
                return useLetters;
            }
            set
            {
                SetProperty(ref useLetters, value);
                // Runs after SetProperty, so UseLettersChange receives the updated value.
                this.UseLettersChange(this.UseLetters);
            }
        }

        private string _Penaly;
        public string Penalty
        {
            get
            {
                return _Penaly;
            }
            set
            {
                SetProperty(ref _Penaly, value);
            }
        }

        private String questionPenaltySelected;
        public String QuestionPenaltySelected
        {
            get
            {
                return questionPenaltySelected;
            }
            set
            {
                SetProperty(ref questionPenaltySelected, value);
            }
        }


        private String maxTimeSelectedSpinner;

        public String MaxTimeSelectedSpinner
        {
            get
            {
                return maxTimeSelectedSpinner;
            }
            set
            {
                // Parsing runs before the text is stored, updating maxtimeTS and launchQuestion.
                // Invalid text is still stored and shown, but it blocks the launch.
                _validateTimespan(value);

                SetProperty(ref maxTimeSelectedSpinner, value);
            }
        }

        private String questionNumChoicesSelected;
        public String QuestionNumChoicesSelected
        {
            get
            {
                return questionNumChoicesSelected;
            }
            set
            {
                SetProperty(ref questionNumChoicesSelected, value);
            }
        }

        private String questionCorrectAnswersSelected;
        public String QuestionCorrectAnswersSelected
        {
            get
            {
                return questionCorrectAnswersSelected;
            }
            set
            {
                SetProperty(ref questionCorrectAnswersSelected, value);
            }
        }

        public void UpTime()
        {
            // Starts from zero seconds when the spinner text fails to parse, after logging the
            // parse error.
            TimeSpan maxtimecurrent = new TimeSpan();
            try
            {
                maxtimecurrent = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            // EnumerationUtils.addTime takes the current total seconds and returns the new total,
            // which is written back through setMaxTimeStr.
            double maxSecs = EnumerationUtils.addTime(maxtimecurrent.TotalSeconds);
            // The int cast truncates fractional seconds; for example, 90.7 becomes 90 seconds,
            // shown as "00:01:30".
            this.setMaxTimeStr(new TimeSpan(0, 0, (int)maxSecs));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        public void DownTime()
        {
            TimeSpan maxtimecurrent = new TimeSpan();
            try
            {
                maxtimecurrent = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            // Same steps as UpTime, but the new total comes from EnumerationUtils.takeTime.
            double maxSecs = EnumerationUtils.takeTime(maxtimecurrent.TotalSeconds);
            this.setMaxTimeStr(new TimeSpan(0, 0, (int)maxSecs));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            this.maxtimeTS = timeSpanToSet;
            // The spinner setter parses this text back, which also sets launchQuestion to true for
            // any TimeSpan produced here.
            this.MaxTimeSelectedSpinner = timeSpanToSet.ToString();
            // Only in touch mode is the pending question's definition updated immediately;
            // otherwise maxtimeTS is copied in at the next build.
            if ((FlowBaseConfig.TouchMode) && (this.tempQuestion != null))
            {
                this.tempQuestion.getQuestionDefinition().MaxTime = (timeSpanToSet);
            }
        }
        #endregion

        #region ** Special Needs Functions **

        #region ** Inits **

        protected override FlowQuestion SetupQuestion()
        {
            // Builds the question without starting it. When launchQuestion is false, the result is
            // an empty FlowQuestion.
            EditQuestionForLaunch();
            return tempQuestion;
        }

        protected override void SetTime(TimeSpan time)
        {
            // Routes the base class's time update through setMaxTimeStr so the field, the spinner
            // text and the touch-mode question stay in step.
            this.setMaxTimeStr(time);
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {

        }

        public override void Close()
        {
        }

        protected override QuestionType PrepQuestionForStart()
        {
            return QuestionType.TrueFalse;
        }

        protected override void SetCorrectInfoDropDownMC(String val)
        {
        }

        #endregion

        /// <summary>
        /// Start Questions
        /// </summary>
        public override void StartQuestion(bool usePartialScreenshot)
        {
            double dVal = 0;
            String label_Val_1 = String.Empty;
            String label_Val_2 = String.Empty;

            // The fresh question is created before the launchQuestion check, so tempQuestion is
            // reset even when the launch is blocked.
            this.tempQuestion = new FlowDomain.FlowQuestion();

            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // dVal stays 0 when QuestionValue does not parse in the current culture.
            // NumberStyles.Any also accepts forms such as thousands separators or a currency
            // symbol.
            Double.TryParse(QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out dVal);

            // Returns without calling base.StartQuestion when the spinner text last failed to
            // parse.
            if (!this.launchQuestion) return;


            // The labels only change what each answer shows; InternalId stays "1" for true and "2"
            // for false either way.
            if (this.UseLetters)
            {
                label_Val_1 = "A";
                label_Val_2 = "B";
            }
            else
            {
                label_Val_1 = "1";
                label_Val_2 = "2";
            }

            // When correctAnswer is "1" or "2", exactly one answer gets IsCorrect and 100 percent.
            // Any other value, such as the localized none text set by SetOldInfoQuestion, leaves
            // both answers incorrect at 0.
            FlowAnswer answer_tf_1 = new FlowAnswer()
            {
                InternalId = "1",
                Answer = label_Val_1,
                DisplayValue = rm.GetString("newq_true"),
                IsCorrect = correctAnswer.CompareTo("1") == 0 ? true : false,
                PercentValue = correctAnswer.CompareTo("1") == 0 ? 100 : 0
            };

            FlowAnswer answer_tf_2 = new FlowAnswer()
            {
                InternalId = "2",
                Answer = label_Val_2,
                DisplayValue = rm.GetString("newq_false"),
                IsCorrect = correctAnswer.CompareTo("2") == 0 ? true : false,
                PercentValue = correctAnswer.CompareTo("2") == 0 ? 100 : 0
            };

            tempQuestion.getQuestionDefinition().QuestionExtContentType = (FlowContentType.Unknown);
            tempQuestion.getQuestionDefinition().FlowScreenShotType = (FlowScreenShotType.FullScreenShot);
            tempQuestion.getQuestionDefinition().Stem = (Title);
            tempQuestion.getQuestionDefinition().QuestionType = (QuestionType.TrueFalse);
            tempQuestion.getQuestionDefinition().MaxTime = (this.maxtimeTS);
            tempQuestion.getQuestionDefinition().Penalty = (penalty);
            tempQuestion.getQuestionDefinition().UseLetters = UseLetters;
            tempQuestion.getQuestionDefinition().Value = dVal;
            tempQuestion.QuestionSource = (FlowQuestionSource.QuestionBank);
            // Numbers the question one past those already in the current session; for example,
            // three existing questions give 4.
            tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;

            tempQuestion.getQuestionDefinition().Answers.Add(answer_tf_1);
            tempQuestion.getQuestionDefinition().Answers.Add(answer_tf_2);

            // Runs only after tempQuestion is fully populated.
            base.StartQuestion(usePartialScreenshot);
        }

        /// <summary>
        /// Builds the same question as StartQuestion but stops before base.StartQuestion, leaving
        /// the result in tempQuestion for SetupQuestion to return.
        /// </summary>
        public void EditQuestionForLaunch()
        {
            double dVal = 0;
            String label_Val_1 = String.Empty;
            String label_Val_2 = String.Empty;

            this.tempQuestion = new FlowDomain.FlowQuestion();

            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            Double.TryParse(QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out dVal);

            if (!this.launchQuestion) return;


            if (this.UseLetters)
            {
                label_Val_1 = "A";
                label_Val_2 = "B";
            }
            else
            {
                label_Val_1 = "1";
                label_Val_2 = "2";
            }

            FlowAnswer answer_tf_1 = new FlowAnswer()
            {
                InternalId = "1",
                Answer = label_Val_1,
                DisplayValue = rm.GetString("newq_true"),
                IsCorrect = correctAnswer.CompareTo("1") == 0 ? true : false,
                PercentValue = correctAnswer.CompareTo("1") == 0 ? 100 : 0
            };

            FlowAnswer answer_tf_2 = new FlowAnswer()
            {
                InternalId = "2",
                Answer = label_Val_2,
                DisplayValue = rm.GetString("newq_false"),
                IsCorrect = correctAnswer.CompareTo("2") == 0 ? true : false,
                PercentValue = correctAnswer.CompareTo("2") == 0 ? 100 : 0
            };

            tempQuestion.getQuestionDefinition().QuestionExtContentType = (FlowContentType.Unknown);
            tempQuestion.getQuestionDefinition().FlowScreenShotType = (FlowScreenShotType.FullScreenShot);
            tempQuestion.getQuestionDefinition().Stem = (Title);
            tempQuestion.getQuestionDefinition().QuestionType = (QuestionType.TrueFalse);
            tempQuestion.getQuestionDefinition().MaxTime = (this.maxtimeTS);
            tempQuestion.getQuestionDefinition().Penalty = (penalty);
            tempQuestion.getQuestionDefinition().UseLetters = UseLetters;
            tempQuestion.getQuestionDefinition().Value = dVal;
            tempQuestion.QuestionSource = (FlowQuestionSource.QuestionBank);
            tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;

            tempQuestion.getQuestionDefinition().Answers.Add(answer_tf_1);
            tempQuestion.getQuestionDefinition().Answers.Add(answer_tf_2);
        }


        /// <summary>
        /// Set up the question view from an already launched question.
        /// </summary>
        public void SetOldInfoQuestion()
        {
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            FlowQuestion oldQuestion = (FlowQuestion)currentSession.GetLastQuestion();

            // Defaults are applied before the null check. With no earlier question, the form shows
            // a 0% penalty, 90 seconds and the none answer.
            this.Penalty = 0 + "%";
            this.penalty = 0;

            this.UseLetters = this.CheckChangeUseLetters(QuestionType.TrueFalse);
            this.maxtimeTS = new TimeSpan(0, 0, 90);
            this.MaxTimeSelectedSpinner = this.maxtimeTS.ToString();

            this.TFCorrectAnswer = this.rm.GetString("newq_none");
            // correctAnswer takes the localized none label, which matches neither "1" nor "2", so
            // launching without picking an answer marks no answer correct.
            this.correctAnswer = TFCorrectAnswer;

            this.SetOldInfoQuestionMessage(QuestionType.TrueFalse);

            if (oldQuestion == null)
            {
                return;
            }

            Int32 valSecs = 90;
            // TotalSeconds is formatted as text and parsed back as an integer. A fractional value
            // such as 90.5 fails to parse, and TryParse then sets valSecs to 0, not 90.
            Int32.TryParse(oldQuestion.getQuestionDefinition().MaxTime.TotalSeconds.ToString(), out valSecs);

            this.maxtimeTS = new TimeSpan(0, 0, valSecs);
            this.MaxTimeSelectedSpinner = this.maxtimeTS.ToString();
            // Goes through setQuestionPenalty so both the display text and the integer penalty are
            // updated.
            this.setQuestionPenalty(oldQuestion.getQuestionDefinition().Penalty.ToString());
            this.QuestionValue = oldQuestion.getQuestionDefinition().Value.ToString();
            this.tQuestionValue = oldQuestion.getQuestionDefinition().Value.ToString();
        }

        #endregion

        #region ** Translate Localization Methods **
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // The answer map is rebuilt first so QuestionPossibleAnswersTF shows the new language
            // before the other labels refresh.
            _updatePossibleAnswersTFStrings();
            this.TextUseLetters = rm.GetString("qvm_q_new_use_letters");
            this.TextNone = rm.GetString("newq_none");
            this.TextTrue = rm.GetString("newq_true");
            this.TextFalse = rm.GetString("newq_false");

            // Called without arguments, so silentChange is not passed on.
            base.ChangeStringsLocalization();
        }

        private void _updatePossibleAnswersTFStrings()
        {
            // A new dictionary replaces the old one. Add throws if two entries localize to the
            // same string.
            _questionPossibleAnswersTF = new Dictionary<string, int>();

            foreach (var answerTF in EnumerationUtils.QuestionPossibleAnswersTF)
            {
                // Each resource key is the fixed prefix plus the key from
                // EnumerationUtils.QuestionPossibleAnswersTF. The localized text becomes the map
                // key, and the integer value is kept unchanged.
                String answer = rm.GetString("tag_qprops_answer_" + answerTF.Key);
                int value = answerTF.Value;

                _questionPossibleAnswersTF.Add(answer, value);
            }

            RaisePropertyChanged("QuestionPossibleAnswersTF");
        }
        #endregion

        #region ** Validation Methods **

        private void _validateTimespan(string value)
        {
            try
            {
                // Any parse failure, including null text, clears launchQuestion. Success sets
                // launchQuestion and also overwrites maxtimeTS.
                this.maxtimeTS = TimeSpan.Parse(value);
                this.launchQuestion = true;
            }
            catch (Exception)
            {
                this.launchQuestion = false;
            }
        }

        #endregion
    }
}
