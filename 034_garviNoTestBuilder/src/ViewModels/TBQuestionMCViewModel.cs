/*
 * Edits a multiple-choice question. The view model holds the editor's state (point value, penalty,
 * letters or numbers, number of choices, advanced mode, correct answer) and copies each user
 * change into the question definition from the base class. Each copy then refreshes the parent's
 * preview and marks the test as not saved. UpdateVMValues runs the other way: it loads that state
 * from a definition while _preparingQuestion is set, so the public set* handlers and most
 * _updateQdef* writers return early during the load. An MAMCAnswersViewModel holds the editable
 * answer rows. Validity comes from three flags, and any change to them is raised as an IsValid
 * change.
 */
namespace garviNo.TestBuilder.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.FlowUtils.messages;
    using garviNo.FlowUtils.Services;

    public class TBQuestionMCViewModel : TBQuestionViewModel
    {
        #region private fields

        private bool _advancedMode;
        private string _penalty = "0";
        /// <summary>
        /// Set only while UpdateVMValues runs. Handlers check it so that a load does not write back
        /// into the definition or mark the test as not saved.
        /// </summary>
        private bool _preparingQuestion;
        private IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private IEnumerable<KeyValuePair<string, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;        
        /// <summary>
        /// Set false by a rejected QuestionValue and true by an accepted one. IsValid combines it
        /// with _validQuestionProps and the base class's _validTime.
        /// </summary>
        public bool _validValue = true;        
        /// <summary>
        /// Holds the last result of the answer view model's validateAnswers, stored by
        /// validateMCMAAnswers.
        /// </summary>
        public bool _validQuestionProps = true;        
        private string _questionValue = "1";
        private bool _useLetters = true;
        private int _numberOfChoices = 4;
        private MAMCAnswersViewModel _mcMaAnswersViewModel = new MAMCAnswersViewModel();
        private string _mcCorrectAnswer = "None";
        
        #endregion

        /// <summary>
        /// The localized texts are loaded before the correct answer is set to the none text.
        /// _updateAnswerStrings reads _answers[0], so the answer view model must already hold a row
        /// when this constructor runs.
        /// </summary>
        public TBQuestionMCViewModel(TBMainContainerViewModel parent)
            : base(parent)
        {
            ChangeStringsLocalization(true);
            _mcCorrectAnswer = rm.GetString("main_qprops_answer_none");
        }

        #region public properties

        public string Penalty
        {
            // Stored without the percent sign and shown with it. A set of "25%" stores "25" and
            // reads back as "25%".
            get { return _penalty + "%"; }

            set
            {
                // TrimEnd removes every trailing '%'. A null value is stored as it is and then
                // reaches double.Parse in _updateQdefPenalty.
                SetProperty(ref _penalty, value != null ? value.TrimEnd('%') : value);
                // This writer has no _preparingQuestion check, so every set writes the penalty
                // into the definition and marks the test as not saved.
                _updateQdefPenalty();
            }
        }

        /// <summary>
        /// Yields each pair of the penalty list that was copied from EnumerationUtils when the
        /// object was built.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    foreach (var v in _questionPenalties)
                    {
                        yield return v;
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleOptions
        {
            get
            {
                lock (QuestionPossibleOptions)
                {
                    foreach (var v in _questionPossibleOptions)
                    {
                        yield return v;
                    }
                }
            }
        }

        /// <summary>
        /// The text is kept in current-culture form. A rejected value leaves the stored text
        /// unchanged and throws an ArgumentException with a localized message.
        /// </summary>
        public string QuestionValue
        {
            get
            {
                return _questionValue;
            }

            set
            {
                try
                {
                    double result;
                    // Parsing follows the current culture. "2.50" under a culture that uses a
                    // point as the decimal mark becomes 2.5 and is stored back as "2.5".
                    result = double.Parse(value, CultureInfo.CurrentCulture);
                    // Zero passes this check; only negative values fail it. The ArgumentException
                    // thrown here matches none of the catch clauses below, so it reaches the
                    // caller as it is.
                    if (result < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    _validValue = true;
                    _raiseIsValidChange();
                    string formattedValue = result.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, formattedValue);
                    _updateQdefQuestionValue();                    
                }
                catch (ArgumentNullException)
                {
                    // A null, non-numeric or overflowing input is reported to the caller as the
                    // same numeric-validation ArgumentException.
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (System.FormatException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
            }
        }

        public bool UseLetters
        {
            get
            {
                return _useLetters;
            }

            set
            {
                SetProperty(ref _useLetters, value);
                _updateQdefUseLetters();
            }
        }

        public int NumberOfChoices
        {
            get { return _numberOfChoices; }

            set
            {
                SetProperty(ref _numberOfChoices, value);
            }
        }

        public bool AdvancedMode
        {
            get { return _advancedMode; }

            set
            {
                // Compares against the definition, not the backing field, so the definition must
                // already be loaded. A value equal to the stored mode changes nothing.
                if (_questionDefinition.AdvancedMode == value)
                {
                    return;
                }
                SetProperty(ref _advancedMode, value);
                setAdvancedMode();
            }
        }

        /// <summary>
        /// True only when the point value, the time and the answer rows are all valid.
        /// </summary>
        public bool IsValid
        {
            get { return _validValue && _validTime && _validQuestionProps; }
        }

        public MAMCAnswersViewModel MCMAAnswersVM
        {
            get { return _mcMaAnswersViewModel; }
        }

        public IEnumerable<MAMCAnswerViewModel> MCMAAnswers
        {
            get { return _mcMaAnswersViewModel.Answers; }
        }

        public string MCCorrectAnswer
        {
            get
            {
                return _mcCorrectAnswer;
            }

            set
            {
                SetProperty(ref _mcCorrectAnswer, value);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the view from a definition, or does nothing when it is null. Backing fields are
        /// assigned directly and then raised, so the property setters and their write-back code do
        /// not run during the load.
        /// </summary>
        public void UpdateVMValues(FlowDomain.FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            if (questionDefinition == null)
            {
                return;
            }
            // Raised before the base load so that handlers called by bindings during this method
            // return early.
            _preparingQuestion = true;
            base.UpdateVMValues(questionDefinition);
            
            // The fields below are read from _questionDefinition after the base load has run.
            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");

            // When reset is asked for, the definition is replaced with four blank answers before
            // its mode, letters setting and count are read back below.
            if (resetAnswers)
            {
                ResetQDefAnswers();
            }

            _advancedMode = _questionDefinition.AdvancedMode;
            RaisePropertyChanged("AdvancedMode");

            _useLetters = _questionDefinition.UseLetters;
            RaisePropertyChanged("UseLetters");
            
            // The choice count always follows the definition's answer list. After a reset this
            // gives 4.
            _numberOfChoices = _questionDefinition.Answers.Count;
            RaisePropertyChanged("NumberOfChoices");

            // The answer rows are rebuilt with the loaded letters setting, count and mode, and are
            // reset; the change notice is raised once at the end.
            updateAnswerListVM(true, false);            

            // The single correct answer and the penalty are read back only in normal mode. In
            // advanced mode the fields keep their earlier values.
            if (!_advancedMode)
            {
                var correctAnswers = _questionDefinition.GetCorrectAnswers();
                // Only exactly one correct answer is shown as the selection. Zero or several show
                // the none text.
                if ((correctAnswers != null) && (correctAnswers.Count == 1))
                {
                    _mcCorrectAnswer = correctAnswers[0].Answer;
                }
                else
                {
                    _mcCorrectAnswer = rm.GetString("main_qprops_answer_none");
                }
                RaisePropertyChanged("MCCorrectAnswer");
                _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);                
                RaisePropertyChanged("Penalty");
            }

            // Copies percent and correctness from the definition to the rows by position, skipping
            // rows keyed "-1". With three definition answers, the first three other rows get
            // answers 0 to 2 and are enabled, and the loop stops at the fourth.
            var i = 0;
            foreach(var v in _mcMaAnswersViewModel.Answers)
            {
                if (v.Key.CompareTo("-1") == 0)
                {
                    continue;
                }                
                if (i >= _numberOfChoices)
                {
                    break;
                }

                v.AMPercentValue = _questionDefinition.Answers[i].PercentValue.ToString(CultureInfo.CurrentCulture);
                v.IsCorrect = _questionDefinition.Answers[i].IsCorrect;
                v.Enabled = true;
                i++;
            }
            
            RaisePropertyChanged("MCMAAnswers");

            // This is cleared only when the load reaches this point.
            _preparingQuestion = false;
        }

        /// <summary>
        /// Rebuilds the answer rows from the letters setting, choice count and AdvancedMode.
        /// resetAnswers is passed on to setAnswers.
        /// </summary>
        public void updateAnswerListVM(bool resetAnswers, bool raisePropertyChange = true)
        {
            _mcMaAnswersViewModel.setAnswers(_useLetters, _numberOfChoices, AdvancedMode, false, resetAnswers);
            if (raisePropertyChange)
            {
                RaisePropertyChanged("MCMAAnswers");
            }
        }

        /// <summary>
        /// The selected count comes in as text, and int.Parse throws on text that is not a number.
        /// The order is: the rows are rebuilt first, then the definition's answer list is grown or
        /// shrunk to match them, then the rows are validated.
        /// </summary>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            if (_preparingQuestion)
            {
                return;
            }
            NumberOfChoices = int.Parse(selectedAnswerNumber);
            updateAnswerListVM(false, true);
            RaisePropertyChanged("NumberOfChoices");
            _updateQdefNumberOfChoices();
            validateMCMAAnswers();           
        }

        /// <summary>
        /// Marks the choice on the rows, shows it, and then makes the definition's answer with the
        /// same display text the only correct one at 100.
        /// </summary>
        public void setMCCorrectAnswer(string correctValue)
        {
            if (_preparingQuestion)
            {
                return;
            }
            _mcMaAnswersViewModel.setCorrectAnswer(correctValue, true);
            MCCorrectAnswer = correctValue;
            _updateQdefRightAnswer();
            
        }

        /// <summary>
        /// Copies one row's edited percentage into the definition and then checks the rows again.
        /// </summary>
        public void updateMAMC_AMPercentValue(string answerKey)
        {
            if (_preparingQuestion)
            {
                return;
            }
            _updateQdefAMPercentValue(answerKey);
            validateMCMAAnswers();
            RaisePropertyChanged("_mcMaAnswersViewModel");
        }

        /// <summary>
        /// Converts the answers between normal and advanced mode. The definition's mode is updated
        /// last, so the equality check above stops a second call from converting twice.
        /// </summary>
        public void setAdvancedMode()
        {
            if (_preparingQuestion)
            {
                return;
            }
            if (_questionDefinition == null)
            {
                return;
            }
            if (AdvancedMode == _questionDefinition.AdvancedMode)
            {
                return;
            }
            // The rows are rebuilt for the new mode before the conversion walks them.
            updateAnswerListVM(false, true);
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
        /// The Penalty setter already writes into the definition, and the call after it writes the
        /// same value again.
        /// </summary>
        public void setQuestionPenalty(string selectedPenalty)
        {
            if (_preparingQuestion)
            {
                return;
            }
            Penalty = selectedPenalty;
            _updateQdefPenalty();            
        }

        /// <summary>
        /// Joins the values of the enabled correct rows, for example "AC" when A and C are correct.
        /// The result is empty when no row is correct.
        /// </summary>
        public string getMCMARightAnswersString()
        {
            var result = string.Empty;
            foreach(var v in _mcMaAnswersViewModel.Answers)
            {
                if (v.Enabled)
                {
                    result+=v.IsCorrect ? v.Value : string.Empty;
                }                
            }            
            return result;
        }

        /// <summary>
        /// Stores the rows' validation result and raises the IsValid change that depends on it.
        /// </summary>
        public void validateMCMAAnswers()
        {
            _validQuestionProps = _mcMaAnswersViewModel.validateAnswers();
            _raiseIsValidChange();
        }

        #endregion

        #region private methods

        /// <summary>
        /// On entering advanced mode, each enabled row gets 100 if it is correct and 0 if not.
        /// </summary>
        private void _updateMCCorrectAnswerAM()
        {
            var correctAnswerCount = 0;
            foreach (var v in _mcMaAnswersViewModel.Answers)
            {
                if (!v.Enabled)
                {
                    continue;
                }
                v.doublePercentValue = v.IsCorrect ? 100 : 0;
                v.AMPercentValue = Math.Round(v.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);
                if (v.IsCorrect)
                {
                    correctAnswerCount++;
                }
            }            

            // When more than one row is correct, the selection falls back to the first entry of
            // _answers, which _updateAnswerStrings labels with the none text.
            if (correctAnswerCount > 1)
            {
                setMCCorrectAnswer(_mcMaAnswersViewModel._answers[0].Value);
            }
            _updateQdefRightAnswer();
        }

        /// <summary>
        /// On leaving advanced mode, a row stays correct only at exactly 100, and any partial
        /// credit is dropped to 0.
        /// </summary>
        private void _updateMCCorrectAnswerNotAM()
        {
            var correctAnswerCount = 0;
            // The selection shows "none" unless an enabled answer is at 100 below.
            _mcCorrectAnswer = rm.GetString("main_qprops_answer_none");
            foreach (var v in _mcMaAnswersViewModel.Answers)
            {
                if (!v.Enabled)
                {
                    continue;
                }
                // With A at 100, B at 50 and C at 100, A and C stay correct and B becomes 0. The
                // count of 2 then triggers the fallback below. With A alone at 50, no row is
                // correct.
                v.IsCorrect = v.doublePercentValue == 100 ? true : false;
                v.doublePercentValue = v.IsCorrect ? 100 : 0;
                
                v.AMPercentValue = Math.Round(v.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);
                if (v.IsCorrect)
                {
                    correctAnswerCount++;                                                            
                    _mcCorrectAnswer = v.Value;
                }
            }
            if (correctAnswerCount > 1)
            {
                setMCCorrectAnswer(_mcMaAnswersViewModel._answers[0].Value);
            }
            _updateQdefRightAnswer();
            RaisePropertyChanged("MCCorrectAnswer");
        }

        #endregion

        #region update QuestionDefinition methods

        /// <summary>
        /// Rebuilds the definition with four wrong lettered answers at 0 percent, with InternalIds
        /// "0" to "3" and normal mode. This method has no _preparingQuestion check, so it always
        /// refreshes the preview and marks the test as not saved.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new List<FlowDomain.FlowAnswer>();            
            _numberOfChoices = 4;
            _questionDefinition.AdvancedMode = false;
            _questionDefinition.UseLetters = true;

            for (var i = 0; i < _numberOfChoices; i++)
            {
                // Index i + 1 is passed to the map, so position 0 uses map key 1.
                var displayAnswer = EnumerationUtils.InverseQuestionPossibleAnswers[i + 1];
                var answer = new FlowDomain.FlowAnswer
                           {
                               DisplayValue = displayAnswer,
                               Answer = displayAnswer,
                               InternalId = i.ToString(),
                               IsCorrect = false,
                               PercentValue = 0.00f,
                           };
                _questionDefinition.Answers.Add(answer);
            }

            //notify qdef changes
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Runs only when the letters setting actually changes. Each stored answer is converted
        /// between a number and its letter through the two EnumerationUtils maps, and the whole
        /// view is then reloaded from the definition.
        /// </summary>
        private void _updateQdefUseLetters()
        {
            if (_questionDefinition.UseLetters == UseLetters)
            {
                return;
            }
            _questionDefinition.UseLetters = UseLetters;

            foreach (var v in _questionDefinition.Answers)
            {
                string answerValue;

                if (UseLetters)
                {
                    // Here the stored answer must be numeric text; int.Parse throws on anything
                    // else.
                    answerValue = EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(v.Answer)];
                }
                else
                {
                    var enumValue = 0;
                    enumValue = EnumerationUtils.QuestionPossibleAnswers[v.Answer];
                    answerValue = enumValue.ToString();
                }
                v.DisplayValue = v.Answer = answerValue;
            }

            //notify qdef changes
            UpdateVMValues(_questionDefinition);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Parses the stored penalty text with the current culture, so "25" becomes 25.0. This
        /// writer has no _preparingQuestion check.
        /// </summary>
        private void _updateQdefPenalty()
        {
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);            
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Writes the mode only outside a load. It is called last in setAdvancedMode.
        /// </summary>
        private void _updateQdefAdvancedMode()
        {
            if (_preparingQuestion)
            {
                return;
            }

            _questionDefinition.AdvancedMode = AdvancedMode;
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Grows or shrinks the definition's answer list to NumberOfChoices, using the rows that
        /// were rebuilt just before.
        /// </summary>
        private void _updateQdefNumberOfChoices()
        {
            if (_preparingQuestion)
            {
                return;
            }
            // The definition's current answer count.
            int delta = _questionDefinition.Answers.Count;

            var diff = NumberOfChoices - delta;

            if (diff > 0)
            {
                var i = 0;                                
                foreach (var v in _mcMaAnswersViewModel.Answers)
                {
                    // Skips the first delta + 1 rows. With delta 4 and six choices, rows 0 to 4
                    // are skipped, and rows 5 and 6 are added with InternalIds "5" and "6" before
                    // the check below stops the loop.
                    if (i < delta + 1)
                    {
                        i++;
                    }
                    else
                    {
                        // A disabled row in that range is not added but still advances the
                        // counter.
                        if (v.Enabled)
                        {
                            var answer = new FlowDomain.FlowAnswer
                                          {
                                              DisplayValue = v.Value,
                                              Answer = _questionDefinition.UseLetters ? v.Value : v.Key,
                                              InternalId = i.ToString(),
                                              IsCorrect = v.IsCorrect,
                                              PercentValue = double.Parse(v.AMPercentValue, CultureInfo.CurrentCulture),
                                              CreatedTime = DateTime.Now,
                                          };
                            _questionDefinition.Answers.Add(answer);
                        }
                        if (i >= NumberOfChoices)
                        {
                            break;
                        }
                        i++;
                    }
                }
            }
            else if (diff < 0)
            {
                // Removes answers from the end. With delta 6 and four choices, index 5 and then
                // index 4 are removed.
                for (int i = delta; i > NumberOfChoices; i--)
                {
                    _questionDefinition.Answers.Remove(_questionDefinition.Answers[i - 1]);
                }
            }
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Writes the accepted point value, which was already normalised by the QuestionValue
        /// setter.
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            if (_preparingQuestion)
            {
                return;
            }

            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// The correct answer is chosen by display text. The match uses culture-sensitive string
        /// comparison and sets that answer to 100 and every other answer to 0. When the none text
        /// is selected and no answer has that text, all answers become wrong.
        /// </summary>
        private void _updateQdefRightAnswer()
        {
            if (_preparingQuestion)
            {
                return;
            }

            foreach (var v in _questionDefinition.Answers)
            {
                if (v.DisplayValue.CompareTo(_mcCorrectAnswer) == 0)
                {
                    v.IsCorrect = true;                    
                    v.PercentValue = 100;
                }
                else
                {
                    v.IsCorrect = false;                    
                    v.PercentValue = 0;
                }
            }

            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Finds the row by Key and then the definition answer with the same InternalId. An unknown
        /// key or an unchanged percentage leaves everything as it was, without refreshing or
        /// marking the test as not saved.
        /// </summary>
        private void _updateQdefAMPercentValue(string answerKey)
        {
            if (_preparingQuestion)
            {
                return;
            }
            MAMCAnswerViewModel founded = null;
            string foundedIdentifier = string.Empty;
            foreach (var v in _mcMaAnswersViewModel.Answers)
            {
                if (v.Key.CompareTo(answerKey) != 0)
                {
                    continue;
                }
                founded = v;
                break;
            }
            if (founded != null)
            {
                foreach (var v in _questionDefinition.Answers)
                {
                    if (v.InternalId.CompareTo(founded.InternalId) != 0)
                    {
                        continue;
                    }                    
                    if (v.PercentValue == double.Parse(founded.AMPercentValue, CultureInfo.CurrentCulture))
                    {
                        break;
                    }
                    v.PercentValue = double.Parse(founded.AMPercentValue, CultureInfo.CurrentCulture);
                    // Any positive percentage counts as correct, on both the definition answer and
                    // the row. "50" makes the answer correct and "0" makes it wrong.
                    v.IsCorrect = v.PercentValue > 0;                    
                    founded.IsCorrect = v.PercentValue > 0;
                    _parent.RefreshPreviewedQuestionOnList();
                    _mainController.SetNotSaved();
                    break;
                }
            }
        }
        #endregion
        
        #region localization
        
        public string TextValue
        {
            set { SetProperty(ref textValue, value); }
            get { return textValue; }
        }

        public string TextPenalty
        {
            set { SetProperty(ref textPenalty, value); }
            get { return textPenalty; }
        }

        public string TextUseLetters
        {
            set { SetProperty(ref textUseLetters, value); }
            get { return textUseLetters; }
        }

        public string TextAnswer
        {
            set { SetProperty(ref textAnswer, value); }
            get { return textAnswer; }
        }

        public string TextNumberOfChoices
        {
            set { SetProperty(ref textNumberOfChoices, value); }
            get { return textNumberOfChoices; }
        }

        public string TextAdvancedMode
        {
            set { SetProperty(ref textAdvancedMode, value); }
            get { return textAdvancedMode; }
        }

        public string TextPartialCredit
        {
            set { SetProperty(ref textPartialCredit, value); }
            get { return textPartialCredit; }
        }

        /// <summary>
        /// Backing fields for the localized labels, filled by ChangeStringsLocalization.
        /// </summary>
        private string textValue;
        private string textPenalty;
        private string textUseLetters;
        private string textAnswer;
        private string textNumberOfChoices;
        private string textAdvancedMode;
        private string textPartialCredit;

        /// <summary>
        /// Relabels the first entry of _answers with the none text in the current language. The
        /// comparison runs first: a selection that still shows the old none text is switched to the
        /// new one, which could not be done after the relabel.
        /// </summary>
        private void _updateAnswerStrings()
        {
            if (_mcCorrectAnswer.CompareTo(_mcMaAnswersViewModel._answers[0].Value) == 0)
            {
                MCCorrectAnswer = rm.GetString("main_qprops_answer_none");
            }

            _mcMaAnswersViewModel._answers[0].Value = rm.GetString("main_qprops_answer_none");
        }


        /// <summary>
        /// The message's content is not used; the strings are reloaded from rm in the current
        /// language.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Loads every label from rm and then relabels the none entry. silentChange is passed on to
        /// the base class unchanged.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
            
            TextValue = rm.GetString("main_qprops_value");
            TextPenalty = rm.GetString("main_qprops_penalty");
            TextUseLetters = rm.GetString("main_qprops_use_letters");
            TextAnswer = rm.GetString("main_qprops_answer");
            TextNumberOfChoices = rm.GetString("main_qprops_num_choices");
            TextAdvancedMode = rm.GetString("main_qprops_advanced_mode");
            TextPartialCredit = rm.GetString("main_qprops_partial_credit");            
            _updateAnswerStrings();
        }
        #endregion
    }
}
