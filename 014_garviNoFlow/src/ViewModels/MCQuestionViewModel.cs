/*
 * Backs the editor for an impromptu multiple-choice question. It holds the chosen number of
 * choices, penalty, time limit, point value, letter-or-number labels and correct answer, and turns
 * them into a FlowQuestion when the question is launched. The correct answer is kept in two
 * places: MCCorrectAnswer for display and correctAnswer for building answers. SetMcCorrectAnswer
 * and the UseLetters setter keep both in the same letter or number form. Setting
 * MaxTimeSelectedSpinner parses the text and sets launchQuestion, which StartQuestion and
 * EditQuestionForLaunch check before building anything. SetOldInfoQuestion resets the editor to
 * defaults and then copies settings from the session's last question.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using System.Reflection;


namespace garviNo.Flow.ViewModels
{
    public class MCQuestionViewModel : QuestionViewModel
    {

        public MCQuestionViewModel()
        {
        }

        #region Properties


        /// <summary>
        /// Maps choice labels to their numeric values and is rebuilt by
        /// updatePossibleAnswersMCStrings. It stays null until that method first runs, so
        /// QuestionPossibleAnswers must not be enumerated before then.
        /// </summary>
        private Dictionary<string, int> _questionPossibleAnswersMc;

        /// <summary>
        /// Lazily yields each entry of _questionPenalties, the EnumerationUtils.QuestionPenalties
        /// sequence captured when the view model was created. The loop runs only when a caller
        /// enumerates the result.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    foreach (var penalty in _questionPenalties)
                    {
                        yield return penalty;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same lazy pattern as QuestionPenalties, over the
        /// EnumerationUtils.QuestionPossibleOptions sequence held in _questionPossibleOptions.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleOptions
        {
            get
            {
                lock (QuestionPossibleOptions)
                {
                    foreach (var possibleOption in _questionPossibleOptions)
                    {
                        yield return possibleOption;
                    }
                }
            }
        }

        /// <summary>
        /// Yields the entries of _questionPossibleAnswersMc as it was last rebuilt for the selected
        /// number of choices.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleAnswers
        {
            get
            {
                lock (QuestionPossibleAnswers)
                {
                    foreach (var possibleAnswers in _questionPossibleAnswersMc)
                    {
                        yield return possibleAnswers;
                    }
                }
            }
        }


        /// <summary>
        /// Applies a new choice count. NumberOfChoices is written first because
        /// updatePossibleAnswersMCStrings parses it to size the label list. The backing field is
        /// set directly, so the change event for QuestionNumChoicesSelected is raised by hand.
        /// </summary>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            NumberOfChoices = selectedAnswerNumber;
            questionNumChoicesSelected = selectedAnswerNumber;
            RaisePropertyChanged("QuestionNumChoicesSelected");
            updatePossibleAnswersMCStrings();
        }

        /// <summary>
        /// Keeps the penalty in two forms: a display string with a percent sign and an integer for
        /// the question definition. For example, "25" gives Penalty "25%" and penalty 25. int.Parse
        /// throws FormatException on non-integer text, after Penalty has already been updated.
        /// </summary>
        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty + "%";
            penalty = int.Parse(selectedPenalty);
        }

        /// <summary>
        /// Stores the correct answer in the form that matches UseLetters, writing both
        /// correctAnswer and MCCorrectAnswer.
        /// </summary>
        public void SetMcCorrectAnswer(string correctValue)
        {
            var intVal = 0;

            // "0" and "-1" both mean no correct answer, so "0" is folded into "-1" before the
            // check below.
            if (correctValue == "0")
            {
                correctValue = "-1";
            }

            // The none case stores "0" in correctAnswer. Built answers are labelled "1" upward or
            // "A" upward, so none of them matches "0", and in simple mode every answer then gets 0
            // percent. This branch returns before the explicit change notification at the end.
            if (correctValue == rm.GetString("newq_none") || correctValue == "-1")
            {
                MCCorrectAnswer = rm.GetString("newq_none");
                correctAnswer = "0";
                return;
            }

            // Normalises the value through the EnumerationUtils lookup tables. With letters on, a
            // numeric value is replaced by InverseQuestionPossibleAnswers[intVal] and a
            // non-numeric value is kept. With letters off, a non-numeric value is replaced by its
            // number from QuestionPossibleAnswers and a numeric value is kept; for example, "3"
            // stays "3".
            correctAnswer = UseLetters
                                ? int.TryParse(correctValue, out intVal)
                                      ? EnumerationUtils.InverseQuestionPossibleAnswers[intVal]
                                      : correctValue
                                : !int.TryParse(correctValue, out intVal)
                                      ? EnumerationUtils.QuestionPossibleAnswers[correctValue].ToString()
                                      : correctValue;
            MCCorrectAnswer = correctAnswer;

            RaisePropertyChanged("MCCorrectAnswer");

        }

        #endregion

        #region events

        private string maxTimeSelectedSpinner;
        private string questionPenaltySelected;
        private string questionNumChoicesSelected;
        /// <summary>
        /// Chooses between letter labels and number labels for built answers; the setter converts
        /// the stored correct answer between the two forms.
        /// </summary>
        private bool useLetters;
        private string _Penaly;
        /// <summary>
        /// Holds the display form of the correct answer: either a label in the current style or the
        /// localized none text.
        /// </summary>
        private string _MCCorrectAnswer;

        /// <summary>
        /// Holds the time-limit text bound to the spinner, in TimeSpan text form such as
        /// "00:01:30".
        /// </summary>
        public string MaxTimeSelectedSpinner
        {
            get
            {
                return maxTimeSelectedSpinner;
            }
            set
            {
                // Parsing happens before the value is stored, so unparsable text is still kept and
                // shown. launchQuestion becomes false, though, and the next launch produces an
                // empty question.
                _validateTimespan(value);
                SetProperty(ref maxTimeSelectedSpinner, value, "MaxTimeSelectedSpinner");
            }
        }

        public string QuestionPenaltySelected
        {
            get
            {
                return questionPenaltySelected;
            }
            set
            {
                SetProperty(ref questionPenaltySelected, value, "QuestionPenaltySelected");
            }
        }

        public string QuestionNumChoicesSelected
        {
            get
            {
                return questionNumChoicesSelected;
            }
            set
            {
                SetProperty(ref questionNumChoicesSelected, value, "QuestionNumChoicesSelected");
            }
        }

        public bool UseLetters
        {
            get
            {
                return useLetters;
            }
            set
            {

                // SetProperty runs first, so the UseLetters reads in the switch below already see
                // the new value.
                SetProperty(ref useLetters, value, "UseLetters");

                if (UseLetters)
                {
                    // Converts a numeric correct answer from "1" to "10" into "A" to "J", updating
                    // correctAnswer too; for example, "3" becomes "C".
                    switch (MCCorrectAnswer)
                    {
                        case "1":
                            {
                                MCCorrectAnswer = "A";
                                correctAnswer = "A";
                                break;
                            }
                        case "2":
                            {
                                MCCorrectAnswer = "B";
                                correctAnswer = "B";
                                break;
                            }
                        case "3":
                            {
                                MCCorrectAnswer = "C";
                                correctAnswer = "C";
                                break;
                            }
                        case "4":
                            {
                                MCCorrectAnswer = "D";
                                correctAnswer = "D";
                                break;
                            }
                        case "5":
                            {
                                MCCorrectAnswer = "E";
                                correctAnswer = "E";
                                break;
                            }
                        case "6":
                            {
                                MCCorrectAnswer = "F";
                                correctAnswer = "F";
                                break;
                            }
                        case "7":
                            {
                                MCCorrectAnswer = "G";
                                correctAnswer = "G";
                                break;
                            }
                        case "8":
                            {
                                MCCorrectAnswer = "H";
                                correctAnswer = "H";
                                break;
                            }
                        case "9":
                            {
                                MCCorrectAnswer = "I";
                                correctAnswer = "I";
                                break;
                            }
                        case "10":
                            {
                                MCCorrectAnswer = "J";
                                correctAnswer = "J";
                                break;
                            }
                        // Any other value, such as the localized none text or an answer already in
                        // letter form, is left as it is.
                        default:
                            {
                                break;
                            }

                    }
                }
                else
                {
                    // Reverses the mapping, turning "A" to "J" back into "1" to "10" in both
                    // fields.
                    switch (MCCorrectAnswer)
                    {
                        case "A":
                            {
                                MCCorrectAnswer = "1";
                                correctAnswer = "1";
                                break;
                            }
                        case "B":
                            {
                                MCCorrectAnswer = "2";
                                correctAnswer = "2";
                                break;
                            }
                        case "C":
                            {
                                MCCorrectAnswer = "3";
                                correctAnswer = "3";
                                break;
                            }
                        case "D":
                            {
                                MCCorrectAnswer = "4";
                                correctAnswer = "4";
                                break;
                            }
                        case "E":
                            {
                                MCCorrectAnswer = "5";
                                correctAnswer = "5";
                                break;
                            }
                        case "F":
                            {
                                MCCorrectAnswer = "6";
                                correctAnswer = "6";
                                break;
                            }
                        case "G":
                            {
                                MCCorrectAnswer = "7";
                                correctAnswer = "7";
                                break;
                            }
                        case "H":
                            {
                                MCCorrectAnswer = "8";
                                correctAnswer = "8";
                                break;
                            }
                        case "I":
                            {
                                MCCorrectAnswer = "9";
                                correctAnswer = "9";
                                break;
                            }
                        case "J":
                            {
                                MCCorrectAnswer = "10";
                                correctAnswer = "10";
                                break;
                            }
                        default:
                            {
                                break;
                            }

                    }
                }
                // Runs after the conversion, with the new flag value.
                UseLettersChange(UseLetters);
            }
        }

        public string Penalty
        {
            get
            {
                return _Penaly;
            }
            set
            {
                SetProperty(ref _Penaly, value, "Penalty");
            }
        }

        public string MCCorrectAnswer
        {
            get
            {
                return _MCCorrectAnswer;
            }
            set
            {
                SetProperty(ref _MCCorrectAnswer, value, "MCCorrectAnswer");
            }
        }

        #endregion

        #region helpers functions
        
        /// <summary>
        /// Steps the time limit up. The current spinner text is parsed, EnumerationUtils.addTime
        /// computes the new total in seconds, and the result is written back through setMaxTimeStr.
        /// </summary>
        public void UpTime()
        {
            var tsDur = new TimeSpan();
            try
            {
                tsDur = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception ex)
            {
                // A parse failure is only logged; tsDur stays zero, so the step starts from 0
                // seconds.
                log.Error(ex.Message);
            }
            double totalSeconds = EnumerationUtils.addTime(tsDur.TotalSeconds);
            // The cast drops any fractional seconds, and TimeSpan normalises the count; for
            // example, 120 seconds becomes "00:02:00".
            setMaxTimeStr(new TimeSpan(0, 0, (int) totalSeconds));

            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// Mirrors UpTime, with EnumerationUtils.takeTime computing the reduced total.
        /// </summary>
        public void DownTime()
        {
            var tsDur = new TimeSpan();
            try
            {
                tsDur = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            double totalSeconds = EnumerationUtils.takeTime(tsDur.TotalSeconds);

            setMaxTimeStr(new TimeSpan(0, 0, (int) totalSeconds));

            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// Applies a time limit in one place: it updates maxtimeTS, the spinner text and, in touch
        /// mode, the question being built.
        /// </summary>
        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            maxtimeTS = timeSpanToSet;
            // The property setter re-parses the text, which also sets launchQuestion back to true
            // because TimeSpan text parses back into a TimeSpan.
            MaxTimeSelectedSpinner = timeSpanToSet.ToString();

            // In touch mode the time limit is also written straight into tempQuestion's
            // definition, so an already built question picks it up.
            if (FlowBaseConfig.TouchMode && tempQuestion != null)
            {
                tempQuestion.getQuestionDefinition().MaxTime = timeSpanToSet;
            }
        }

        #endregion

        /// <summary>
        /// Builds the question from the current editor state and returns it; when launchQuestion is
        /// false the result is an empty FlowQuestion.
        /// </summary>
        protected override FlowQuestion SetupQuestion()
        {
            EditQuestionForLaunch();
            return tempQuestion;
        }

        /// <summary>
        /// Routes a time coming from the base class through setMaxTimeStr, so the spinner text and
        /// maxtimeTS stay in step.
        /// </summary>
        protected override void SetTime(TimeSpan time)
        {
            setMaxTimeStr(time);
        }

        protected override QuestionType PrepQuestionForStart()
        {
            // DM104227 Ensure MC question type set
            return QuestionType.MultipleChoice;
        }

        /// <summary>
        /// Maps a dropdown letter from "A" to "J" to the matching correct answer in the current
        /// style. For example, "C" gives "C" with letters on and "3" with letters off. Any other
        /// text becomes "0" and clears the correct answer. val must not be null, since CompareTo is
        /// called on it.
        /// </summary>
        protected override void SetCorrectInfoDropDownMC(string val)
        {
            if (val.CompareTo("A") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "A" : "1");
            }

            else if (val.CompareTo("B") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "B" : "2");
            }

            else if (val.CompareTo("C") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "C" : "3");
            }

            else if (val.CompareTo("D") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "D" : "4");
            }

            else if (val.CompareTo("E") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "E" : "5");
            }

            else if (val.CompareTo("F") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "F" : "6");
            }

            else if (val.CompareTo("G") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "G" : "7");
            }

            else if (val.CompareTo("H") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "H" : "8");
            }

            else if (val.CompareTo("I") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "I" : "9");
            }

            else if (val.CompareTo("J") == 0)
            {
                SetMcCorrectAnswer(UseLetters ? "J" : "10");
            }

            else
            {
                SetMcCorrectAnswer("0");
            }
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Builds the impromptu question the same way as EditQuestionForLaunch and then hands it to
        /// the base StartQuestion, so the two build bodies must be changed together.
        /// </summary>
        public override void StartQuestion(bool usePartialScreenshot)
        {
            // tempQuestion is replaced first, so an early return below leaves an empty question
            // rather than the previous one.
            tempQuestion = new FlowQuestion(); //so don't try and export invalid questions

            // An unparsable time limit stops here, and the base StartQuestion is never called.
            if (!launchQuestion)
            {
                return;
            }

            var intAnswersNumber = 0;
            var dValue = 0.0;

            var currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // A non-numeric choice count leaves intAnswersNumber at 0, which produces a question
            // with no answers.
            int.TryParse(questionNumChoicesSelected, out intAnswersNumber);

            // QuestionValue is read with the current culture; if it does not parse, the value is
            // 0.
            double.TryParse(QuestionValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out dValue);
            

            // Advanced mode takes a percentage for each choice from GetPercentValueAdvancedMode.
            // Any choice above 0 percent counts as correct, so several answers can be correct at
            // once.
            if (AdvancedMode)
            {
                for (var ctr = 1; ctr <= intAnswersNumber; ctr++)
                {
                    var tempPercent = GetPercentValueAdvancedMode(ctr);
                    FlowAnswer fa;
                    if (UseLetters)
                    {
                        // 64 plus the 1-based index gives the ASCII capital letter, so 1 becomes
                        // 'A' and 10 becomes 'J'.
                        var c = Convert.ToChar(64 + ctr);
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = c.ToString(), Answer = c.ToString(),
                                             IsCorrect = tempPercent > 0.0, PercentValue = tempPercent};
                    }
                    else
                    {
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = ctr.ToString(), Answer = ctr.ToString(),
                                             IsCorrect = tempPercent > 0.0, PercentValue = tempPercent};
                    }
                    tempQuestion.getQuestionDefinition().Answers.Add(fa);
                }
            }
            else
            {
                // Simple mode marks only the choice whose label equals correctAnswer, at 100
                // percent. For example, 4 choices with letters and correctAnswer "B" yields A, B,
                // C and D with only B correct. correctAnswer must be in the same style as the
                // labels and must not be null, since CompareTo is called on it.
                for (var ctr = 1; ctr <= intAnswersNumber; ctr++)
                {
                    FlowAnswer fa;
                    if (UseLetters)
                    {
                        var c = Convert.ToChar(64 + ctr);
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = c.ToString(), Answer = c.ToString(),
                                             IsCorrect = correctAnswer.CompareTo(c.ToString()) == 0 };
                        fa.PercentValue = (fa.IsCorrect ? 100 : 0);
                    }
                    else
                    {
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = ctr.ToString(), Answer = ctr.ToString(),
                                             IsCorrect = correctAnswer.CompareTo(ctr.ToString()) == 0 };
                        fa.PercentValue = (fa.IsCorrect ? 100 : 0);
                    }
                    tempQuestion.getQuestionDefinition().Answers.Add(fa);
                }
            }
            tempQuestion.getQuestionDefinition().AdvancedMode = AdvancedMode;
            tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Unknown;
            tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            tempQuestion.getQuestionDefinition().Stem = Title; //was blank for export
            tempQuestion.getQuestionDefinition().QuestionType = QuestionType.MultipleChoice;
            tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
            tempQuestion.getQuestionDefinition().Penalty = penalty;
            tempQuestion.getQuestionDefinition().UseLetters = UseLetters;
            tempQuestion.getQuestionDefinition().Value = dValue;
            tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
            // Numbers the question as the next one in the current session; for example, 3 existing
            // questions give number 4.
            tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;
            
            base.StartQuestion(usePartialScreenshot);
        }

        /// <summary>
        /// Resets the editor to defaults: 4 choices, penalty 0, 90 seconds, AMA to AMJ set to "0",
        /// chA to chJ cleared and no correct answer. If the session has a previous question, it
        /// then copies that question's time limit, penalty and value, plus its answer count when it
        /// was multiple choice.
        /// </summary>
        public void SetOldInfoQuestion()
        {
            var currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            var question = (FlowQuestion) currentSession.GetLastQuestion();
            //ensure old question values

            var intiAns = 4;
            // Defaults are applied before the null check, so a session with no previous question
            // still gets a complete starting state.
            setAnswersNumber(intiAns.ToString());

            var iPen = 0;
            setQuestionPenalty(iPen.ToString());

            // Sets 90 seconds, which shows as "00:01:30".
            maxtimeTS = new TimeSpan(0, 0, 90);

            MaxTimeSelectedSpinner = maxtimeTS.ToString();

            //ensure Q prop display Strings
            UseLetters = CheckChangeUseLetters(QuestionType.MultipleChoice);
            RaisePropertyChanged("UseLetters");
            // The correct-answer refresh runs only after UseLetters has its new value.
            ExecuteScriptFunction("RefreshCorrectAnswers", string.Empty);

            AMA = "0";
            AMB = "0";
            AMC = "0";
            AMD = "0";
            AME = "0";
            AMF = "0";
            AMG = "0";
            AMH = "0";
            AMI = "0";
            AMJ = "0";

            chA = false;
            chB = false;
            chC = false;
            chD = false;
            chE = false;
            chF = false;
            chG = false;
            chH = false;
            chI = false;
            chJ = false;

            // The correct answer is never taken from the previous question; it always starts as
            // the localized none text.
            correctAnswer = rm.GetString("newq_none");
            MCCorrectAnswer = correctAnswer;
            SetOldInfoQuestionMessage(QuestionType.MultipleChoice);

            if (question == null)
            {
                return;
            }

            // The previous time limit is read in whole seconds; for example, 120 seconds becomes
            // "00:02:00".
            var i = 90;
            int.TryParse(question.getQuestionDefinition().MaxTime.TotalSeconds.ToString(), out i);
            maxtimeTS = new TimeSpan(0, 0, i);
            MaxTimeSelectedSpinner = maxtimeTS.ToString();

            setQuestionPenalty(question.getQuestionDefinition().Penalty.ToString());

            QuestionValue = question.getQuestionDefinition().Value.ToString();
            tQuestionValue = question.getQuestionDefinition().Value.ToString();

            // Only a previous multiple-choice question supplies a choice count; other question
            // types keep the default of 4.
            if (question.getQuestionDefinition().QuestionType != QuestionType.MultipleChoice) return;

            setAnswersNumber(question.getQuestionDefinition().Answers.Count.ToString());
            // QuestionNumChoicesSelected was just set from the answer count, so this parse
            // receives integer text.
            answerNumberOfChoices = int.Parse(QuestionNumChoicesSelected);
        }

        /// <summary>
        /// Gives a null or blank correctAnswer the localized answer-none text.
        /// </summary>
        private void _updateAnswerStrings()
        {
            if (correctAnswer == null || string.IsNullOrWhiteSpace(correctAnswer))
            {
                correctAnswer = rm.GetString("tag_qprops_answer_none");
            }
        }

        /// <summary>
        /// Rebuilds the label list in the order that EnumerationUtils.QuestionPossibleAnswers
        /// yields it, then announces the change.
        /// </summary>
        public void updatePossibleAnswersMCStrings()
        {
            _questionPossibleAnswersMc = new Dictionary<String, int>();
            foreach (var possibleAnswer in EnumerationUtils.QuestionPossibleAnswers)
            {
                // The check runs before each add, so the list ends with NumberOfChoices plus one
                // entries when the source has that many; for example, "4" gives 5 entries.
                // NumberOfChoices must hold integer text, because int.Parse runs on every pass.
                if (_questionPossibleAnswersMc.Count > int.Parse(NumberOfChoices))
                {
                    break;
                }
                // Entries valued -1 are listed under the localized text found as "newq_" plus
                // their key. Keys must stay distinct after this swap, since Dictionary.Add rejects
                // duplicates.
                var key = possibleAnswer.Value == -1
                      ? rm.GetString("newq_" + possibleAnswer.Key)
                      : possibleAnswer.Key;
                var value = possibleAnswer.Value;
                _questionPossibleAnswersMc.Add(key, value);
            }
            RaisePropertyChanged("QuestionPossibleAnswers");
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Refreshes the answer list and every localized label, then calls the base class to
        /// refresh its own strings.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Rebuilding first makes the label list follow the current language; this step needs
            // NumberOfChoices to be set already.
            updatePossibleAnswersMCStrings();
            _updateAnswerStrings();
            TextUseLetters = rm.GetString("qvm_q_new_use_letters");
            TextNone = rm.GetString("newq_none");
            TextNumberOfChoices = rm.GetString("qvm_q_new_choices");
            OptionsNumLabel = rm.GetString("qvm_q_new_choices");
            TextAdvanceMode = rm.GetString("qvm_q_new_advanced_mode");
            TextAllowPartialCredit = rm.GetString("qvm_q_new_allow_partial");
            AMMCInstructions = rm.GetString("qvm_q_new_advanced_mode_mc_ins1");
            AMMAInstructions = rm.GetString("qvm_q_new_advanced_mode_ma_ins");
            base.ChangeStringsLocalization();
        }

        /// <summary>
        /// Parses the time-limit text into maxtimeTS and records in launchQuestion whether the
        /// parse succeeded; any parse exception is swallowed.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2200:RethrowToPreserveStackDetails",
            Justification = "Do not want to halt export on timespan exception")]
        void _validateTimespan(string value)
        {
            try
            {
                maxtimeTS = TimeSpan.Parse(value);
                launchQuestion = true;
            }
            catch (Exception)
            {
                // On failure maxtimeTS keeps its previous value and launching is blocked.
                launchQuestion = false;
            }
        }

        /// <summary>
        /// Builds tempQuestion from the editor state without starting it; SetupQuestion uses it,
        /// and its body matches the build step in StartQuestion.
        /// </summary>
        private void EditQuestionForLaunch()
        {
            var intAnswersNumber = 0;
            var dValue = 0.0;

            tempQuestion = new FlowQuestion(); //so don't try and export invalid questions

            if (!launchQuestion)
            {
                return;
            }

            var currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            int.TryParse(questionNumChoicesSelected, out intAnswersNumber);

            double.TryParse(QuestionValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out dValue);
            

            if (AdvancedMode)
            {
                for (var ctr = 1; ctr <= intAnswersNumber; ctr++)
                {
                    var tempPercent = GetPercentValueAdvancedMode(ctr);
                    FlowAnswer fa;
                    if (UseLetters)
                    {
                        var c = Convert.ToChar(64 + ctr);
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = c.ToString(), Answer = c.ToString(),
                                             IsCorrect = tempPercent > 0.0, PercentValue = tempPercent};
                    }
                    else
                    {
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = ctr.ToString(), Answer = ctr.ToString(),
                                             IsCorrect = tempPercent > 0.0, PercentValue = tempPercent};
                    }
                    tempQuestion.getQuestionDefinition().Answers.Add(fa);
                }
            }
            else
            {
                for (var ctr = 1; ctr <= intAnswersNumber; ctr++)
                {
                    FlowAnswer fa;
                    if (UseLetters)
                    {
                        var c = Convert.ToChar(64 + ctr);
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = c.ToString(), Answer = c.ToString(),
                                             IsCorrect = correctAnswer.CompareTo(c.ToString()) == 0 };
                        fa.PercentValue = (fa.IsCorrect ? 100 : 0);
                    }
                    else
                    {
                        fa = new FlowAnswer {InternalId = ctr.ToString(), DisplayValue = ctr.ToString(), Answer = ctr.ToString(),
                                             IsCorrect = correctAnswer.CompareTo(ctr.ToString()) == 0 };
                        fa.PercentValue = (fa.IsCorrect ? 100 : 0);
                    }
                    tempQuestion.getQuestionDefinition().Answers.Add(fa);
                }
            }
            tempQuestion.getQuestionDefinition().AdvancedMode = AdvancedMode;
            tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Unknown;
            tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            tempQuestion.getQuestionDefinition().Stem = Title; //was blank for export
            tempQuestion.getQuestionDefinition().QuestionType = QuestionType.MultipleChoice;
            tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
            tempQuestion.getQuestionDefinition().Penalty = penalty;
            tempQuestion.getQuestionDefinition().UseLetters = UseLetters;
            tempQuestion.getQuestionDefinition().Value = dValue;
            tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
            tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;
        }

        

        protected FlowQuestionDefinition questionQuestionDefinition = new FlowQuestionDefinition();
        /// <summary>
        /// Localized strings come from the "garviNo.Flow.Locale.lstrings" resources in the FlowBase
        /// assembly, which is loaded by name when the view model is created. GetString returns null
        /// for a missing key.
        /// </summary>
        private ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        /// <summary>
        /// Holds the time limit used when building questions; _validateTimespan, setMaxTimeStr and
        /// SetOldInfoQuestion set it.
        /// </summary>
        private TimeSpan maxtimeTS = new TimeSpan();
        /// <summary>
        /// Holds the question under construction; every build replaces it, and SetupQuestion
        /// returns it.
        /// </summary>
        private FlowQuestion tempQuestion = new FlowQuestion();
        /// <summary>
        /// Holds option sequences taken from EnumerationUtils at construction, exposed through
        /// QuestionPenalties and QuestionPossibleOptions.
        /// </summary>
        private IEnumerable<KeyValuePair<String, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private IEnumerable<KeyValuePair<String, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;
    }
}
