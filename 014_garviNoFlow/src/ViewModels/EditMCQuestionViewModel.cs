using System;
using System.Collections.Generic;
using System.Globalization;
using FlowDomain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// This class represents a multiple choice editor on Flow's view.
    /// </summary>
    public class EditMCQuestionViewModel : EditQuestionViewModel
    {
        private bool _IsTouchMode;

        private string _penalty = "0";
        private IEnumerable<KeyValuePair<string, int>> _questionPenalties =
            EnumerationUtils.QuestionPenalties;
        private IEnumerable<KeyValuePair<string, int>> _questionPossibleOptions =
            EnumerationUtils.QuestionPossibleOptions;

        private bool _advancedMode;

        private bool _validValue = true;
        private bool _validTime = true;
        private bool _validQuestionProps = true;

        private string _questionValue = "1";
        private bool _useLetters = true;
        private int _numberOfChoices = 4;
        private EditMAMCAnswerListViewModel _mcMaAnswersViewModel = new EditMAMCAnswerListViewModel();
        private string _mcCorrectAnswer = "None";
        private string textValue;
        private string textPenalty;
        private string textUseLetters;
        private string textAnswer;
        private string textNumberOfChoices;
        private string textAdvancedMode;
        private string textPartialCredit;

        /// <summary>
        /// Class constructor for this view.
        /// </summary>
        /// <param name="parent">Parent view of this instance</param>
        public EditMCQuestionViewModel(EditEditorViewModel parent)
            : base(parent)
        {
            // _touch comes from the base view model and is copied here so that it raises a change
            // notification.
            IsTouchMode = _touch;
            ChangeStringsLocalization(true);
            // Starts with the localized "none" label in place of the field's initial text.
            _mcCorrectAnswer = rm.GetString("tag_qprops_answer_none");
        }

        /// <summary>
        /// Represents selected penalty on this question's properties.
        /// </summary>
        public string Penalty
        {
            // The getter appends "%" for display, while _penalty keeps the bare number that
            // _updateQdefPenalty parses.
            get { return _penalty + "%"; }
            set
            {
                SetProperty(ref _penalty, value);
                _updateQdefPenalty();
            }
        }

        public bool IsTouchMode
        {
            get { return _IsTouchMode; }
            set { SetProperty(ref _IsTouchMode, value); }
        }

        /// <summary>
        /// List of possible penalties for this question.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                // Locks on the property's own value, and the iterator yields while holding the
                // lock, so the lock is held until enumeration finishes.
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
        /// List of possible answers options for this question.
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
        /// Represents the question value on this view.
        /// </summary>
        public string QuestionValue
        {
            get { return _questionValue; }
            set
            {
                try
                {
                    // Uses the current culture, so decimal separators follow the user's locale;
                    // the value is reformatted from the parsed number before it is stored.
                    double valueDouble = double.Parse(value, CultureInfo.CurrentCulture);
                    // Negative values are rejected but still marked invalid first, so IsValid
                    // turns false before the exception reaches the binding.
                    if (valueDouble < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    else
                    {
                        _validValue = true;
                        _raiseIsValidChange();
                        string correctedValue = valueDouble.ToString(CultureInfo.CurrentCulture);
                        SetProperty(ref _questionValue, correctedValue);
                        _updateQdefQuestionValue();
                    }
                }
                catch (ArgumentNullException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
            }
        }

        /// <summary>
        /// Represents the letters or the values selected on this view.
        /// </summary>
        public bool UseLetters
        {
            get { return _useLetters; }
            set
            {
                SetProperty(ref _useLetters, value);
                _updateQdefUseLetters();
            }
        }

        /// <summary>
        /// Represents the number of choices available for this multiple choice editor.
        /// </summary>
        public int NumberOfChoices
        {
            get { return _numberOfChoices; }
            set { SetProperty(ref _numberOfChoices, value); }
        }

        /// <summary>
        /// Represents the advanced mode configuration on this view.
        /// </summary>
        public bool AdvancedMode
        {
            get
            {
                return _advancedMode;
            }
            set
            {
                // Compares with the stored definition rather than the backing field, so a value
                // that already matches the definition causes no change and no notification.
                if (_questionDefinition.AdvancedMode == value)
                {
                    return;
                }

                SetProperty(ref _advancedMode, value);
                // Switching mode rewrites the correct-answer flags and percentages of every
                // enabled answer before the new mode is stored.
                setAdvancedMode();
            }
        }

        /// <summary>
        /// Represents if both question's value and time is valid.
        /// </summary>
        public bool IsValid
        {
            // All three checks must hold: the question value, the time and the answer rows.
            get { return _validValue && _validTime && _validQuestionProps; }
        }

        /// <summary>
        /// Reference to the question's answers view model.
        /// </summary>
        public EditMAMCAnswerListViewModel MCMAAnswersVM
        {
            get { return _mcMaAnswersViewModel; }
        }

        /// <summary>
        /// List of the possible answers for this multiple choice question.
        /// </summary>
        public IEnumerable<EditMAMCAnswerViewModel> MCMAAnswers
        {
            get { return _mcMaAnswersViewModel.Answers; }
        }

        /// <summary>
        /// Represents the selected correct answer for this multiple choice question.
        /// </summary>
        public string MCCorrectAnswer
        {
            get { return _mcCorrectAnswer; }
            set { SetProperty(ref _mcCorrectAnswer, value); }
        }

        /// <summary>
        /// This method updates the properties of this view. It changes the values of
        /// this view to the question definition's values if there is any.
        /// </summary>
        /// <param name="questionDefinition">The question definition that will update this view.</param>
        /// <param name="resetAnswers">True to update answers </param>
        /// <returns>void</returns>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            if (questionDefinition == null)
            {
                return;
            }

            base.UpdateVMValues(questionDefinition);

            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");
            if (resetAnswers)
            {
                ResetQDefAnswers();
            }
            _advancedMode = _questionDefinition.AdvancedMode;
            RaisePropertyChanged("AdvancedMode");
            _useLetters = _questionDefinition.UseLetters;
            RaisePropertyChanged("UseLetters");
            // The number of choices is taken from the stored answers, not from the view, so the
            // view always reopens with as many rows as the definition holds.
            _numberOfChoices = _questionDefinition.Answers.Count;
            RaisePropertyChanged("NumberOfChoices");
            // Rebuilds the answer rows after letters, mode and count are loaded, because
            // setAnswers reads all three; the per-row values below are then written into these
            // fresh rows.
            updateAnswerListVM(true);

            // In advanced mode several answers may carry partial credit, so there is no single
            // correct answer or penalty to show; these fields keep their previous values.
            if (!_advancedMode)
            {
                List<FlowAnswer> correctAnswers = _questionDefinition.GetCorrectAnswers();
                // Only exactly one correct answer is shown as the answer; zero or several fall
                // back to the localized "none" label.
                if (correctAnswers != null && correctAnswers.Count == 1)
                {
                    _mcCorrectAnswer = correctAnswers[0].Answer;
                }
                else
                {
                    _mcCorrectAnswer = rm.GetString("tag_qprops_answer_none");
                }
                RaisePropertyChanged("MCCorrectAnswer");
                _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
                RaisePropertyChanged("Penalty");
            }

            int i = 0;
            foreach (var answer in _mcMaAnswersViewModel.Answers)
            {
                // Answer rows keyed "-1" are skipped and do not advance i, so i indexes
                // _questionDefinition.Answers by position among the remaining rows only. For
                // example, rows "-1","0","1" map "0" to Answers[0] and "1" to Answers[1].
                if (answer.Key.CompareTo("-1") == 0)
                {
                    continue;
                }
                else if (i >= _numberOfChoices)
                {
                    break;
                }
                answer.AMPercentValue = _questionDefinition.Answers[i].PercentValue.ToString(CultureInfo.CurrentCulture);
                answer.IsCorrect = _questionDefinition.Answers[i].IsCorrect;
                answer.Enabled = true;
                i++;
            }
        }

        /// <summary>
        /// Updates the MAMC answers viewmodel based on the selected configuration.
        /// </summary>
        public void updateAnswerListVM(bool resetAnswers)
        {
            _mcMaAnswersViewModel.setAnswers(_useLetters, _numberOfChoices, AdvancedMode, false, resetAnswers);
            RaisePropertyChanged("MCMAAnswers");
        }

        /// <summary>
        /// Sets the number of choices selected on the view to the question definition's.
        /// </summary>
        /// <param name="selectedAnswerNumber">New number of choices</param>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            // int.Parse throws on text that is not a number. The order matters: the rows are
            // rebuilt before the definition grows, because _updateQdefNumberOfChoices copies new
            // answers from those rows.
            NumberOfChoices = int.Parse(selectedAnswerNumber);
            updateAnswerListVM(false);
            RaisePropertyChanged("NumberOfChoices");
            _updateQdefNumberOfChoices();
            validateMCMAAnswers();
        }

        /// <summary>
        /// Sets correct answer for Flow's multiple choice.
        /// </summary>
        /// <param name="correctValue">New correct answer of Flow's multiple choice.</param>
        public void setMCCorrectAnswer(string correctValue)
        {
            // Marks the row first, then stores the choice and copies it into the definition, where
            // it overrides all percentages.
            _mcMaAnswersViewModel.setCorrectAnswer(correctValue, true);
            MCCorrectAnswer = correctValue;
            _updateQdefRightAnswer();
        }

        /// <summary>
        /// Updates stored question definition according to new answer value.
        /// </summary>
        /// <param name="answerKey">Key which identifies each answer.</param>
        public void updateMAMC_AMPercentValue(string answerKey)
        {
            _updateQdefAMPercentValue(answerKey);
            validateMCMAAnswers();
            // Raises the event under the private field name.
            RaisePropertyChanged("_mcMaAnswersViewModel");
        }

        /// <summary>
        /// Sets the AdvancedMode for this question's properties view.
        /// The Advanced Mode functionality is to provide an extra/optional mode for more options \
        /// when giving partial credit for a student's answer. For example, if a student chooses 2 right \
        /// answers when the question is in advanced mode, he will receive 2 right answer percentages.
        /// The correct answer: is no longer indicator but a percent value (update)
        /// Total score: The total score for a multiple choice question is 100% unless flagged for advance mode
        /// </summary>
        /// <returns>void</returns>
        public void setAdvancedMode()
        {
            if (_questionDefinition == null)
            {
                return;
            }

            // Ends early when the definition already has this mode, because setting
            // Qdef.AdvancedMode at the end of this method marks the switch as done.
            if (AdvancedMode == _questionDefinition.AdvancedMode)
            {
                return;
            }

            // The rows are rebuilt for the new mode before the percentages are rewritten, since
            // setAnswers takes AdvancedMode as an argument.
            updateAnswerListVM(false);
            if (AdvancedMode)
            {
                _updateMCCorrectAnswerAM();
            }
            else
            {
                _updateMCCorrectAnswerNotAM();
            }
            validateMCMAAnswers();
            _updateQdefAdvancedMode();
        }

        /// <summary>
        /// Sets the selected penalty for the question definition.
        /// </summary>
        /// <param name="selectedPenalty">New string representing the selected penalty.</param>
        public void setQuestionPenalty(string selectedPenalty)
        {
            // Setting Penalty already updates the definition, so the call below writes the same
            // value a second time.
            Penalty = selectedPenalty;
            _updateQdefPenalty();
        }

        /// <summary>
        /// Concatenate the right answers in the format of "ABCD", returns "" if non right answers are found
        /// the answers are visible due to how the grid updates the loaded class (EditMAMCAnswerViewModel)
        /// </summary>        
        /// <returns>The string requested</returns>
        public String getMCMARightAnswersString()
        {
            String returnValue = string.Empty;

            foreach (var answer in _mcMaAnswersViewModel.Answers)
            {
                if (answer.Enabled)
                {
                    // Disabled rows are left out, so only answers visible within the current
                    // number of choices add their values.
                    returnValue += answer.IsCorrect ? answer.Value : string.Empty;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Checks if the answers are valid. Raises the property changed notification
        /// if necessary.
        /// </summary>
        /// <returns>void</returns>
        private void validateMCMAAnswers()
        {
            // Answer validity is decided by the answer list view model; this only copies the
            // result and notifies.
            _validQuestionProps = _mcMaAnswersViewModel.validateAnswers();
            _raiseIsValidChange();
        }

        /// <summary>
        /// Updates the correct answer modifying answers value percents for advanced mode questions.
        /// Sets the value to 100 in the question's answer modified.
        /// </summary>
        private void _updateMCCorrectAnswerAM()
        {
            int noCorrectAnswers = 0;

            foreach (EditMAMCAnswerViewModel answer in _mcMaAnswersViewModel.Answers)
            {
                if (answer.Enabled == false)
                {
                    continue;
                }

                // Entering advanced mode turns the correct flag into a percentage, 100 for a
                // correct answer and 0 for any other.
                answer.doublePercentValue = answer.IsCorrect ? 100d : 0d;
                answer.AMPercentValue = Math.Round(answer.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);
                if (answer.IsCorrect)
                {
                    noCorrectAnswers++;
                }
            }

            // More than one correct answer is not allowed to stay in single-answer form, so the
            // correct answer is reset to the first row's value, which is the localized "none"
            // entry.
            if (noCorrectAnswers > 1)
            {
                setMCCorrectAnswer(_mcMaAnswersViewModel._answers[0].Value);
            }
            _updateQdefRightAnswer();
        }

        /// <summary>
        /// Updates the correct answer value for non-advanced mode questions.
        /// </summary>
        private void _updateMCCorrectAnswerNotAM()
        {
            int noCorrectAnswers = 0;
            _mcCorrectAnswer = rm.GetString("tag_qprops_answer_none");
            foreach (EditMAMCAnswerViewModel answer in _mcMaAnswersViewModel.Answers)
            {
                if (answer.Enabled == false)
                {
                    continue;
                }

                // Leaving advanced mode keeps only answers at exactly 100 as correct. Any partial
                // credit, such as 50, becomes incorrect with 0.
                answer.IsCorrect = answer.doublePercentValue == 100d;
                answer.doublePercentValue = answer.IsCorrect ? 100d : 0d;
                answer.AMPercentValue = Math.Round(answer.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);

                if (answer.IsCorrect)
                {
                    noCorrectAnswers++;
                    // The last correct answer found becomes the single correct answer; the check
                    // below replaces it when there is more than one.
                    _mcCorrectAnswer = answer.Value;
                }
            }
            if (noCorrectAnswers > 1)
            {
                setMCCorrectAnswer(_mcMaAnswersViewModel._answers[0].Value);
            }
            RaisePropertyChanged("MCCorrectAnswer");
            _updateQdefRightAnswer();
        }

        /// <summary>
        /// This method resets all the properties and values from the question definition.
        /// It creates 4 default answers with their default values.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            // Replaces the answers with four unanswered defaults in letter form and turns advanced
            // mode off; InternalId runs from "0" to "3".
            _questionDefinition.Answers = new List<FlowAnswer>();
            _numberOfChoices = 4;
            _questionDefinition.AdvancedMode = false;
            _questionDefinition.UseLetters = true;
            for (int i = 0; i < _numberOfChoices; i++)
            {
                // Index is offset by one because the lookup's first entry is not an answer label.
                String display = EnumerationUtils.InverseQuestionPossibleAnswers[i + 1];
                var answer = new FlowAnswer()
                {
                    DisplayValue = display,
                    Answer = display,
                    InternalId = i.ToString(),
                    IsCorrect = false,
                    PercentValue = 0
                };
                _questionDefinition.Answers.Add(answer);
            }
        }

        /// <summary>
        /// Sets the "use letter" for this question's properties.
        /// </summary>
        /// <returns>void</returns>
        private void _updateQdefUseLetters()
        {
            if (_questionDefinition.UseLetters == UseLetters)
            {
                return;
            }

            _questionDefinition.UseLetters = UseLetters;
            foreach (var answer in _questionDefinition.Answers)
            {
                // Converts each stored answer between its letter and number form; in letter mode
                // Answer must parse as an int, otherwise int.Parse throws FormatException.
                var answerValue = UseLetters ?
                    EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(answer.Answer)]
                    : EnumerationUtils.QuestionPossibleAnswers[answer.Answer].ToString();

                // Answer and DisplayValue are kept equal, which _updateQdefRightAnswer relies on
                // when it matches the correct answer by DisplayValue.
                answer.Answer = answer.DisplayValue = answerValue;
            }

            // Reloads the view from the definition so the rows and the correct answer show the new
            // labels; resetAnswers is false so the stored answers are kept.
            UpdateVMValues(_questionDefinition, false);
        }

        /// <summary>
        /// Updates question definition's penalty.
        /// </summary>
        private void _updateQdefPenalty()
        {
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Updates question definition's advanced mode.
        /// </summary>
        private void _updateQdefAdvancedMode()
        {
            _questionDefinition.AdvancedMode = AdvancedMode;
        }

        /// <summary>
        /// Updates question definition's number of choices by updating the question
        /// configuration when the question is saved.
        /// </summary>
        private void _updateQdefNumberOfChoices()
        {
            int newChoices = _questionDefinition.Answers.Count;
            int diff = NumberOfChoices - newChoices;
            if (diff > 0)
            {
                int i = 0;
                foreach (var answer in _mcMaAnswersViewModel.Answers)
                {
                    // Skips the first newChoices + 1 rows, which are the leading row plus the
                    // answers the definition already holds. For example, with 4 stored and 6
                    // chosen, rows 0 to 4 are skipped and rows 5 and 6 are added with InternalId
                    // "5" and "6".
                    if (i < newChoices + 1)
                    {
                        i++;
                        continue;
                    }
                    if (answer.Enabled)
                    {
                        var newAnswer = new FlowAnswer()
                        {
                            DisplayValue = answer.Value,
                            Answer = _questionDefinition.UseLetters ? answer.Value : answer.Key,
                            InternalId = i.ToString(),
                            IsCorrect = answer.IsCorrect,
                            PercentValue = double.Parse(answer.AMPercentValue, CultureInfo.CurrentCulture),
                            CreatedTime = System.DateTime.Now
                        };

                        _questionDefinition.Answers.Add(newAnswer);
                    }
                    if (i >= NumberOfChoices)
                    {
                        break;
                    }
                    i++;
                }
            }
            else if (diff < 0)
            {
                // Removes from the end until the count equals NumberOfChoices, so the kept answers
                // are always the first ones. For example, 6 stored and 4 chosen removes Answers[5]
                // and then Answers[4].
                for (int i = newChoices; i > NumberOfChoices; i--)
                {
                    _questionDefinition.Answers.Remove(_questionDefinition.Answers[i - 1]);
                }
            }
        }

        /// <summary>
        /// Updates question definition's question value.
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Updates question definition's correct answer by iterating through the answers.
        /// </summary>
        private void _updateQdefRightAnswer()
        {
            foreach (var answer in _questionDefinition.Answers)
            {
                // The answer whose DisplayValue exactly equals the selected correct answer gets
                // 100 and all others get 0. When "none" is selected, no answer is correct.
                if (answer.DisplayValue.CompareTo(_mcCorrectAnswer) != 0)
                {
                    answer.IsCorrect = false;
                    answer.PercentValue = 0d;
                }
                else
                {
                    answer.IsCorrect = true;
                    answer.PercentValue = 100d;
                }
            }
        }

        /// <summary>
        /// Updates the answer percent value on advanced mode questions.
        /// </summary>
        /// <param name="answerKey">Key of the answer stored.</param>
        private void _updateQdefAMPercentValue(string answerKey)
        {
            EditMAMCAnswerViewModel mcQuestionAnswer = null;
            // gets answer that needs updating
            foreach (var mcAmqViewModel in _mcMaAnswersViewModel.Answers)
            {
                if (mcAmqViewModel.Key.CompareTo(answerKey) != 0)
                {
                    continue;
                }

                mcQuestionAnswer = mcAmqViewModel;
                break;
            }

            // updates answer percent value in the question definition
            if (mcQuestionAnswer != null)
            {
                foreach (var answer in _questionDefinition.Answers)
                {
                    // Matches rows by key against the stored InternalId, so a row key must equal
                    // the InternalId string given when the answer was created.
                    if (answer.InternalId.CompareTo(answerKey) != 0)
                    {
                        continue;
                    }
                    
                    // An unchanged percentage is left as it is, so the IsCorrect flags below are
                    // not rewritten.
                    if (answer.PercentValue == double.Parse(mcQuestionAnswer.AMPercentValue, CultureInfo.CurrentCulture))
                    {
                        break;
                    }

                    answer.PercentValue = double.Parse(mcQuestionAnswer.AMPercentValue, CultureInfo.CurrentCulture);
                    // Any positive partial credit counts as correct, in both the stored answer and
                    // the row, so the two stay in step.
                    answer.IsCorrect = answer.PercentValue > 0;
                    mcQuestionAnswer.IsCorrect = answer.PercentValue > 0;
                    break;
                }
            }
        }

        public string TextValue
        {
            get
            {
                return textValue;
            }
            set
            {
                SetProperty(ref textValue, value);
            }
        }

        public string TextPenalty
        {
            get
            {
                return textPenalty;
            }
            set
            {
                SetProperty(ref textPenalty, value);
            }
        }

        public string TextUseLetters
        {
            get
            {
                return textUseLetters;
            }
            set
            {
                SetProperty(ref textUseLetters, value);
            }
        }

        public string TextAnswer
        {
            get
            {
                return textAnswer;
            }
            set
            {
                SetProperty(ref textAnswer, value);
            }
        }

        public string TextNumberOfChoices
        {
            get
            {
                return textNumberOfChoices;
            }
            set
            {
                SetProperty(ref textNumberOfChoices, value);
            }
        }

        public string TextAdvancedMode
        {
            get
            {
                return textAdvancedMode;
            }
            set
            {
                SetProperty(ref textAdvancedMode, value);
            }
        }

        public string TextPartialCredit
        {
            get
            {
                return textPartialCredit;
            }
            set
            {
                SetProperty(ref textPartialCredit, value);
            }
        }

        private void _updateAnswerStrings()
        {
            if (_mcCorrectAnswer != null)
            {
                // Row 0 holds the "none" entry. If the current answer is the old "none" text or is
                // blank, it is replaced with the label in the new language so it still matches row
                // 0.
                if (_mcCorrectAnswer.CompareTo(_mcMaAnswersViewModel._answers[0].Value) == 0 ||
                    string.IsNullOrWhiteSpace(_mcCorrectAnswer))
                { 
                    MCCorrectAnswer = rm.GetString("tag_qprops_answer_none");
                }
            }

            // Row 0 is relabeled after the check above, because the check compares against its old
            // text.
            _mcMaAnswersViewModel._answers[0].Value = rm.GetString("tag_qprops_answer_none");
        }

        /// <summary>
        /// Method that updates visible strings when the languaged is changed.
        /// </summary>
        /// <param name="msg">Message with the new language.</param>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Updates strings to the language choosen by the user
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
            TextValue = rm.GetString("tag_qprops_value");
            TextPenalty = rm.GetString("tag_qprops_penalty");
            TextUseLetters = rm.GetString("tag_qprops_use_letters");
            TextAnswer = rm.GetString("tag_qprops_answer");
            TextNumberOfChoices = rm.GetString("tag_qprops_num_choices");
            TextAdvancedMode = rm.GetString("tag_qprops_advancedmode");
            TextPartialCredit = rm.GetString("tag_qprops_partialcredit");
            _updateAnswerStrings();
        }
    }
}
