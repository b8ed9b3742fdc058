/*
 * Backs the editor for an impromptu multiple-choice question. It keeps the chosen number of
 * choices, the penalty and the maximum time as bound strings, and turns them into a FlowQuestion
 * when the question is launched. The max-time setter parses its text into maxtimeTS and sets
 * launchQuestion, so a time that fails to parse blocks both StartQuestion and SetupQuestion. Both
 * rebuild tempQuestion from scratch on each call. Answers get letter or number labels and percent
 * credit from one of three scoring rules: advanced mode, partial credit or all-or-nothing.
 * SetOldInfoQuestion resets every setting to defaults, then copies time, penalty, value and answer
 * count from the session's last question when there is one.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Services;
using garviNo.FlowUtils.Services;
using FlowDomain;
using Spinnaker.Core;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Multiple-choice specialisation of QuestionViewModel. AdvancedMode, AllowPartialCredit, the
    /// penalty field and launchQuestion come from the base class and are only read or written here.
    /// </summary>
    public class MaQuestionViewModel : QuestionViewModel
    {
        #region fields
        /// <summary>
        /// Text shown in the time spinner, in TimeSpan format such as "00:01:30". maxtimeTS holds
        /// its parsed value.
        /// </summary>
        private string maxTimeSelectedSpinner;
        private string questionPenaltySelected;
        private string questionNumChoicesSelected;
        /// <summary>
        /// Display form of the penalty with a trailing percent sign, for example "10%". The numeric
        /// value is kept in the inherited penalty field.
        /// </summary>
        private string _Penaly;
        private bool useLetters;
        /// <summary>
        /// Read from EnumerationUtils once per instance. The properties below re-yield the items,
        /// so callers get only an enumerator and not the stored collection.
        /// </summary>
        private readonly IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private readonly IEnumerable<KeyValuePair<string, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;

        protected FlowQuestionDefinition questionQuestionDefinition = new FlowQuestionDefinition();

        /// <summary>
        /// Maximum time that is copied into the built question. setMaxTimeStr and _validateTimespan
        /// keep it in step with MaxTimeSelectedSpinner.
        /// </summary>
        private TimeSpan maxtimeTS = new TimeSpan();
        /// <summary>
        /// Question built for launch. Each build replaces it with a new FlowQuestion, so nothing
        /// from an earlier launch is left in it.
        /// </summary>
        private FlowQuestion tempQuestion = new FlowQuestion();
        #endregion

        public MaQuestionViewModel() : base() { }

        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get { foreach (var penalty in _questionPenalties) yield return penalty; }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleOptions
        {
            get { foreach (var possibleOption in _questionPossibleOptions) yield return possibleOption; }
        }

        /// <summary>
        /// Unlike the two properties above, this returns the EnumerationUtils collection itself,
        /// read again on every get.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionMaxTimesMA
        {
            get { return EnumerationUtils.QuestionTimes; }
        }

        /// <summary>
        /// Copies one selection into both NumberOfChoices on the base and
        /// QuestionNumChoicesSelected, which the answer-building loops parse, and raises a change
        /// for each by name.
        /// </summary>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            base.NumberOfChoices = selectedAnswerNumber;
            base.RaisePropertyChanged("NumberOfChoices");
            this.questionNumChoicesSelected = selectedAnswerNumber;
            base.RaisePropertyChanged("QuestionNumChoicesSelected");
        }

        /// <summary>
        /// Expects the bare number, for example "25", which makes Penalty "25%" and the inherited
        /// penalty 25. int.Parse throws on non-numeric text after Penalty has already been set.
        /// </summary>
        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty + "%";
            this.penalty = int.Parse(selectedPenalty);
        }

        #region Properties

        public string MaxTimeSelectedSpinner
        {
            get { return this.maxTimeSelectedSpinner; }
            set
            {
                // Validation runs before the value is stored. Text that fails to parse is still
                // kept and shown, but launchQuestion becomes false and maxtimeTS keeps its
                // previous value.
                _validateTimespan(value);
                SetProperty("MaxTimeSelectedSpinner", ref this.maxTimeSelectedSpinner, value);
            }
        }

        public string QuestionPenaltySelected
        {
            get { return this.questionPenaltySelected; }
            set { SetProperty("QuestionPenaltySelected", ref this.questionPenaltySelected, value); }
        }

        public string QuestionNumChoicesSelected
        {
            get { return this.questionNumChoicesSelected; }
            set { SetProperty("QuestionNumChoicesSelected", ref this.questionNumChoicesSelected, value); }
        }

        public string Penalty
        {
            get { return this._Penaly; }
            set { SetProperty("Penalty", ref this._Penaly, value); }
        }

        public Boolean UseLetters
        {
            get { return this.useLetters; }
            set
            {
                SetProperty("UseLetters", ref this.useLetters, value);
                // UseLettersChange is called on every set, whether or not the value differs.
                UseLettersChange(UseLetters);
            }
        }

        #endregion

        /// <summary>
        /// Steps the maximum time up by the amount EnumerationUtils.addTime decides. The result is
        /// cut to whole seconds and written back through setMaxTimeStr, which also refreshes
        /// maxtimeTS and launchQuestion.
        /// </summary>
        public void UpTime()
        {
            var maxtime = new TimeSpan();
            try
            {
                // A parse failure is logged and maxtime stays at zero, so the step starts from 0
                // seconds.
                maxtime = TimeSpan.Parse(this.MaxTimeSelectedSpinner);
            }
            catch (Exception e)
            {
                FlowViewModel.log.Error(e.Message);
            }
            var time = EnumerationUtils.addTime(maxtime.TotalSeconds);
            // The (int) cast drops any fractional seconds. TimeSpan(0, 0, s) accepts values past
            // 59, so 150 gives 00:02:30.
            setMaxTimeStr(new TimeSpan(0, 0, (int)time));

            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// Mirror of UpTime that steps down with EnumerationUtils.takeTime. Unparsable text
        /// likewise makes it start from zero.
        /// </summary>
        public void DownTime()
        {
            var maxtime = new TimeSpan();
            try
            {
                maxtime = TimeSpan.Parse(this.MaxTimeSelectedSpinner);
            }
            catch (Exception e)
            {
                FlowViewModel.log.Error(e.Message);
            }

            var time = EnumerationUtils.takeTime(maxtime.TotalSeconds);
            setMaxTimeStr(new TimeSpan(0, 0, (int)time));

            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// Sets the time from code. It stores the TimeSpan and writes its string form through the
        /// validating setter, so launchQuestion is recomputed from that string.
        /// </summary>
        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            maxtimeTS = timeSpanToSet;
            MaxTimeSelectedSpinner = timeSpanToSet.ToString();

            // Only in touch mode is the existing tempQuestion updated as well. Otherwise the time
            // reaches a question only when the next build copies maxtimeTS.
            if (FlowBaseConfig.TouchMode && tempQuestion != null)
            {
                tempQuestion.getQuestionDefinition().MaxTime = timeSpanToSet;
            }
        }

        /// <summary>
        /// Rebuilds tempQuestion from the current settings and returns it. When launchQuestion is
        /// false the result is an empty FlowQuestion with no answers.
        /// </summary>
        protected override FlowQuestion SetupQuestion()
        {
            EditQuestionForLaunch();
            return tempQuestion;
        }

        protected override void SetTime(TimeSpan time)
        {
            setMaxTimeStr(time);
        }

        protected override QuestionType PrepQuestionForStart()
        {
            return QuestionType.MultipleChoice;
        }


        protected override void SetCorrectInfoDropDownMC(String val)
        {

        }

        /// <summary>
        /// Builds tempQuestion exactly as EditQuestionForLaunch does, then hands over to
        /// base.StartQuestion. Any change to how answers are made has to go into both builders.
        /// </summary>
        public override void StartQuestion(bool usePartialScreenshot)
        {
            var m_value = 0.0;
            var answersNumber = 0;
            tempQuestion = new FlowQuestion();
            // A bad time string stops here, after tempQuestion has been reset but before
            // base.StartQuestion runs, so nothing is launched.
            if (!launchQuestion)
                return;
            var session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // Bad text makes TryParse give 0, so no answers are added. The question value likewise
            // falls back to 0.0 and is read in the current culture, so "2,5" is read as 2.5 in a
            // comma-decimal locale.
            int.TryParse(this.QuestionNumChoicesSelected, out answersNumber);
            double.TryParse(this.QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out m_value);
            // Numbered one past the questions already in the current session.
            tempQuestion.QuestionNumber = session.Questions.Count + 1;
            // Advanced mode takes each choice's credit from GetPercentValueAdvancedMode. A choice
            // counts as correct only when that credit is above zero.
            if (AdvancedMode)
            {
                for (int i = 1; i <= answersNumber; i++)
                {
                    var asscoiatedValue = GetPercentValueAdvancedMode(i);
                    if (UseLetters)
                    {
                        // Choice i maps to the ASCII character 64 + i, so 1 gives 'A' and 4 gives
                        // 'D'. InternalId is zero-based while the label is one-based.
                        char c = Convert.ToChar(64 + i);
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = c.ToString(),
                            DisplayValue = c.ToString(),
                            PercentValue = asscoiatedValue,
                            IsCorrect = asscoiatedValue > 0,
                        };
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                    else
                    {
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = i.ToString(),
                            DisplayValue = i.ToString(),
                            PercentValue = asscoiatedValue,
                            IsCorrect = asscoiatedValue > 0,
                        };
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                }
            }
            else if (AllowPartialCredit)
            {
                // Partial credit splits 100 evenly among the correct choices. With 4 choices of
                // which 2 are correct, each correct one gets 50 and the others 0; with 3 correct,
                // each gets 33.33….
                double TotCorrects = CountResponseCorrectsAllowPartialCreditMA();
                for (int i = 1; i <= answersNumber; i++)
                {
                    if (UseLetters)
                    {
                        char c = Convert.ToChar(64 + i);
                        FlowAnswer op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = c.ToString(),
                            DisplayValue = c.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? (100 / TotCorrects) : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                    else
                    {
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = i.ToString(),
                            DisplayValue = i.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? (100 / TotCorrects) : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                }
            }
            else
            {
                // Without either mode, every correct choice is worth the full 100.
                for (int i = 1; i <= answersNumber; i++)
                {
                    if (UseLetters)
                    {
                        char c = Convert.ToChar(64 + i);
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = c.ToString(),
                            DisplayValue = c.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? 100 : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                    else
                    {
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = i.ToString(),
                            DisplayValue = i.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? 100 : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                }
            }

            // These settings are copied whatever the scoring mode. MaxTime comes from maxtimeTS,
            // not from parsing the spinner text again.
            tempQuestion.getQuestionDefinition().Stem = Title;

            tempQuestion.getQuestionDefinition().QuestionType = QuestionType.MultipleChoice;
            tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
            tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
            tempQuestion.getQuestionDefinition().Penalty = penalty;
            tempQuestion.getQuestionDefinition().UseLetters = UseLetters;
            tempQuestion.getQuestionDefinition().AdvancedMode = AdvancedMode;
            tempQuestion.getQuestionDefinition().AllowPartialCredit = AllowPartialCredit;
            tempQuestion.getQuestionDefinition().Value = m_value;
            tempQuestion.QuestionSource = FlowQuestionSource.impromptu;

            // Runs only after tempQuestion has been fully built.
            base.StartQuestion(usePartialScreenshot);
        }

        /// <summary>
        /// Counts how many of the chosen number of choices IsCorrectMA marks as correct. A failed
        /// parse sets answersNumber to 0 despite its initial 2, which gives a count of 0.
        /// </summary>
        private double CountResponseCorrectsAllowPartialCreditMA()
        {
            int answersNumber = 2;
            double TotCorrect = 0;
            int.TryParse(this.QuestionNumChoicesSelected, out answersNumber);
            for (int i = 1; i <= answersNumber; i++)
            {
                if (IsCorrectMA(i))
                {
                    TotCorrect++;
                }
            }
            return TotCorrect;
        }

        /// <summary>
        /// Prepares the editor for a new question. Every setting is reset first so the view is
        /// complete even without history; then the base message runs, and only if the session has a
        /// last question do its values overwrite the defaults.
        /// </summary>
        public void SetOldInfoQuestion()
        {
            var session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // This local shadows the tempQuestion field, so the question being built for launch is
            // not touched here.
            FlowQuestion tempQuestion = (FlowQuestion)session.GetLastQuestion();
            int penaltyOld = 0;

            // Defaults are penalty 0 ("0%"), 4 choices, letters as CheckChangeUseLetters decides,
            // and 90 seconds shown as "00:01:30".
            this.setQuestionPenalty(penaltyOld.ToString());
            int defaultAnswerNumber = 4;
            this.setAnswersNumber(defaultAnswerNumber.ToString());
            this.NumberOfChoices = "4";
            this.UseLetters = CheckChangeUseLetters(QuestionType.MultipleChoice);
            this.maxtimeTS = new TimeSpan(0, 0, 90);
            this.MaxTimeSelectedSpinner = maxtimeTS.ToString(); //loads the default time

            // All the AM* strings and ch* flags are cleared so nothing from the previous edit
            // carries over.
            this.AMA = "0";
            this.AMB = "0";
            this.AMC = "0";
            this.AMD = "0";
            this.AME = "0";
            this.AMF = "0";
            this.AMG = "0";
            this.AMH = "0";
            this.AMI = "0";
            this.AMJ = "0";

            this.chA = false;
            this.chB = false;
            this.chC = false;
            this.chD = false;
            this.chE = false;
            this.chF = false;
            this.chG = false;
            this.chH = false;
            this.chI = false;
            this.chJ = false;

            base.SetOldInfoQuestionMessage(QuestionType.MultipleChoice);

            if (tempQuestion == null)
                return;

            int maxTime = 90;
            // The value goes through text. A whole number such as 120 parses to 120 seconds, but
            // fractional seconds make the text unparsable, and TryParse then sets maxTime to 0
            // rather than leaving 90.
            int.TryParse(tempQuestion.getQuestionDefinition().MaxTime.TotalSeconds.ToString(), out maxTime);
            this.maxtimeTS = new TimeSpan(0, 0, maxTime);
            this.MaxTimeSelectedSpinner = maxtimeTS.ToString();

            this.setQuestionPenalty(tempQuestion.getQuestionDefinition().Penalty.ToString());
            this.QuestionValue = tempQuestion.getQuestionDefinition().Value.ToString(); //send to the  QuestionViewModle old Question Value
            this.tQuestionValue = tempQuestion.getQuestionDefinition().Value.ToString();

            // The answer count is copied only from multiple-choice questions. For any other type
            // the default of 4 stays.
            if (tempQuestion.getQuestionDefinition().QuestionType == QuestionType.MultipleChoice)
            {
                this.setAnswersNumber(tempQuestion.getQuestionDefinition().Answers.Count.ToString());
            }
        }

        /// <summary>
        /// Parses the spinner text. Success updates maxtimeTS and enables launching; any parse
        /// exception only disables launching.
        /// </summary>
        private void _validateTimespan(string value)
        {
            try
            {
                maxtimeTS = TimeSpan.Parse(value);
                launchQuestion = true;
            }
            catch (Exception)
            {
                launchQuestion = false;
            }
        }

        /// <summary>
        /// Same build as StartQuestion, without starting the question. SetupQuestion uses it, and
        /// on a bad time it leaves an empty tempQuestion.
        /// </summary>
        private void EditQuestionForLaunch()
        {
            var m_value = 0.0;
            var answersNumber = 0;
            tempQuestion = new FlowQuestion();
            if (!launchQuestion)
                return;
            var session = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            int.TryParse(this.QuestionNumChoicesSelected, out answersNumber);
            double.TryParse(this.QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out m_value);
            
            tempQuestion.QuestionNumber = session.Questions.Count + 1;
            if (AdvancedMode)
            {
                for (int i = 1; i <= answersNumber; i++)
                {
                    var asscoiatedValue = GetPercentValueAdvancedMode(i);
                    if (UseLetters)
                    {
                        char c = Convert.ToChar(64 + i);
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = c.ToString(),
                            DisplayValue = c.ToString(),
                            PercentValue = asscoiatedValue,
                            IsCorrect = asscoiatedValue > 0,
                        };
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                    else
                    {
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = i.ToString(),
                            DisplayValue = i.ToString(),
                            PercentValue = asscoiatedValue,
                            IsCorrect = asscoiatedValue > 0,
                        };
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                }
            }
            else if (AllowPartialCredit)
            {
                double TotCorrects = CountResponseCorrectsAllowPartialCreditMA();
                for (int i = 1; i <= answersNumber; i++)
                {
                    if (UseLetters)
                    {
                        char c = Convert.ToChar(64 + i);
                        FlowAnswer op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = c.ToString(),
                            DisplayValue = c.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? (100 / TotCorrects) : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                    else
                    {
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = i.ToString(),
                            DisplayValue = i.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? (100 / TotCorrects) : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                }
            }
            else
            {
                for (int i = 1; i <= answersNumber; i++)
                {
                    if (UseLetters)
                    {
                        char c = Convert.ToChar(64 + i);
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = c.ToString(),
                            DisplayValue = c.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? 100 : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                    else
                    {
                        var op = new FlowAnswer
                        {
                            InternalId = (i - 1).ToString(),
                            Answer = i.ToString(),
                            DisplayValue = i.ToString(),
                            IsCorrect = this.IsCorrectMA(i),
                        };
                        op.PercentValue = op.IsCorrect ? 100 : 0;
                        tempQuestion.getQuestionDefinition().Answers.Add(op);
                    }
                }
            }

            tempQuestion.getQuestionDefinition().Stem = Title;

            tempQuestion.getQuestionDefinition().QuestionType = QuestionType.MultipleChoice;
            tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
            tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
            tempQuestion.getQuestionDefinition().Penalty = penalty;
            tempQuestion.getQuestionDefinition().UseLetters = UseLetters;
            tempQuestion.getQuestionDefinition().AdvancedMode = AdvancedMode;
            tempQuestion.getQuestionDefinition().AllowPartialCredit = AllowPartialCredit;
            tempQuestion.getQuestionDefinition().Value = m_value;
            tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
        }

        public override void HandleChangeToTouchMode(global::garviNo.Flow.Messages.TouchModeMessage msg)
        {
        }

        /// <summary>
        /// A language change rebuilds the labels with silentChange left false.
        /// </summary>
        public override void HandleChangeLanguageMessage(global::garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Each label is read from the shared resource manager by key before the base refreshes its
        /// own strings. The choices text feeds both TextNumberOfChoices and OptionsNumLabel.
        /// </summary>
        public override void ChangeStringsLocalization(Boolean silentChange = false)
        {
            TextUseLetters = FlowViewModel.rm.GetString("qvm_q_new_use_letters");
            TextNumberOfChoices = FlowViewModel.rm.GetString("qvm_q_new_choices");
            OptionsNumLabel = FlowViewModel.rm.GetString("qvm_q_new_choices");
            TextAdvanceMode = FlowViewModel.rm.GetString("qvm_q_new_advanced_mode");
            TextAllowPartialCredit = FlowViewModel.rm.GetString("qvm_q_new_allow_partial");
            AMMCInstructions = FlowViewModel.rm.GetString("qvm_q_new_advanced_mode_mc_ins1");
            AMMAInstructions = FlowViewModel.rm.GetString("qvm_q_new_advanced_mode_ma_ins");

            base.ChangeStringsLocalization(silentChange);
        }
        public override void Close()
        {
        }
    }
}
