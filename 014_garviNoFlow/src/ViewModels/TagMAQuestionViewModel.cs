/*
 * Edits a multiple-answer question by keeping view-facing properties in step with two stores: the
 * question definition held as _questionDefinition and the answer list view model
 * _mcMaAnswersViewModel. Most setters store a value through SetProperty and then copy it into the
 * definition through a matching _updateQdef method. UpdateVMValues works the other way: it loads
 * the definition into the fields and rebuilds the answer list. The scoring mode decides how
 * percent values are split. Plain mode gives each correct answer 100. Partial credit and advanced
 * mode share 100 equally among the enabled correct answers, and editing a percent in advanced mode
 * sets correctness.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garviNo.Cornerstone.DomainLibrary;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.Services;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;

namespace garviNo.Flow.ViewModels
{
	public class TagMAQuestionViewModel : TagQuestionViewModel
	{
        /// <summary>
        /// Fills the label texts as the view model is built, passing true for the silent flag that
        /// ChangeStringsLocalization hands to the base class.
        /// </summary>
        public TagMAQuestionViewModel(TagEditorViewModel parent)
            : base(parent)
        {
            ChangeStringsLocalization(true);            
        }
       
        #region QuestionPenalties.
        
        /// <summary>
        /// Holds the bare number text. The getter adds a "%" suffix, while _updateQdefPenalty
        /// parses this field as a number in the current culture, so "25" becomes 25.
        /// </summary>
        private string _penalty = "0";

        public string Penalty
        {
            get { return _penalty + "%"; }
            set
            {
                SetProperty<string>("Penalty", ref _penalty, value);
                _updateQdefPenalty();
            }
        }

        /// <summary>
        /// Text and number pairs from EnumerationUtils that offer the penalty choices; the getter
        /// yields them lazily as the caller enumerates.
        /// </summary>
        private IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;

        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    foreach (KeyValuePair<string, int> penalty in _questionPenalties)
                    {
                        yield return penalty;
                    }
                }
            }
        }

        #endregion QuestionPenalties.

        #region QuestionPossibleOptions

        /// <summary>
        /// Text and number pairs offered as choice counts; a selected entry reaches
        /// setAnswersNumber as a string.
        /// </summary>
        private IEnumerable<KeyValuePair<string, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;

        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleOptions
        {
            get
            {
                lock (QuestionPossibleOptions)
                {
                    foreach (KeyValuePair<string, int> possibleOption in _questionPossibleOptions)
                    {
                        yield return possibleOption;
                    }
                }
            }
        }

        #endregion QuestionPossibleOptions

        #region QuestionValue

        /// <summary>
        /// False after the last QuestionValue assignment failed to parse or was negative; it is one
        /// of the terms of IsValid.
        /// </summary>
        private bool _validValue = true;

        /// <summary>
        /// Result of the last answer-list validation run by validateMCMAAnswers.
        /// </summary>
        private bool _validQuestionProps = true;

        private string _questionValue = "1";

        /// <summary>
        /// Parses the text in the current culture and stores it back in normalized form, so "2.50"
        /// under en-US is stored as "2.5". A negative number, null text, badly formatted text or an
        /// overflow each clear _validValue, raise the IsValid change and throw ArgumentException
        /// with a localized message, and the stored value stays as it was. The ArgumentException
        /// thrown for a negative value is not caught by the catch blocks below, because it is the
        /// base type of ArgumentNullException and not a subtype.
        /// </summary>
        public string QuestionValue
        {
            get { return _questionValue; }
            set
            {
                try
                {
                    double qValue = double.Parse(value, System.Globalization.CultureInfo.CurrentCulture);
                    if (qValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    else
                    {
                        _validValue = true;
                        _raiseIsValidChange();
                        string qValueStr = qValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                        // Only a value that parsed and is zero or more gets here, so
                        // _updateQdefQuestionValue can parse the stored text again without
                        // failing.
                        SetProperty<string>("QuestionValue", ref _questionValue, qValueStr);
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

        #endregion QuestionValue

        #region UseLetters

        private bool _useLetters = true;

        /// <summary>
        /// Changing this relabels every answer in the definition and then reloads the whole view
        /// model from it, through _updateQdefUseLetters.
        /// </summary>
        public bool UseLetters
        {
            get { return _useLetters; }
            set 
            {
                SetProperty<bool>("UseLetters", ref _useLetters, value);
                _updateQdefUseLetters();
            }
        }
        #endregion UseLetters

        #region NumberOfChoices

        private int _numberOfChoices = 4;

        /// <summary>
        /// The setter only stores the count. The definition's answer list is resized by
        /// setAnswersNumber, which also rebuilds the view list.
        /// </summary>
        public int NumberOfChoices
        {
            get { return _numberOfChoices; }
            set 
            {
                SetProperty<int>("NumberOfChoices", ref _numberOfChoices, value);               
            }
        }

        #endregion NumberOfChoices

        #region AdvancedMode

        private bool _advancedMode;

        public bool AdvancedMode
        {
            get
            {
                return _advancedMode;
            }
            // The guard compares against the definition's flag, not against _advancedMode.
            // setAdvancedMode then finds the two different and reweights the answers before the
            // router is told which way the mode went.
            set
            {
                if (_questionDefinition.AdvancedMode == value)
                {
                    return;
                }
                
                this.SetProperty<bool>("AdvancedMode", ref _advancedMode, value);
                this.setAdvancedMode();

                if (AdvancedMode)
                {
                    messageRouter.HandleMessage(new EventWindowsTagEditorMessage() { Event = EventWindows.AdvancedModeOn });
                }
                else
                {
                    messageRouter.HandleMessage(new EventWindowsTagEditorMessage() { Event = EventWindows.AdvancedModeOff });
                }
            }
        }

        #endregion AdvancedMode

        #region PartialCredit

        private bool _partialCredit;

        public bool PartialCredit
        { 
            get
            {
                return _partialCredit;
            }
            // Like AdvancedMode, the guard compares against the definition, and setPartialCredit
            // does the reweighting once the field differs from it.
            set 
            {
                if (_questionDefinition.AllowPartialCredit == value)
                {
                    return;
                }
                SetProperty<bool>("PartialCredit", ref _partialCredit, value);
                setPartialCredit();
            }
        }
     
	    #endregion PartialCredit

        #region IsValid

        /// <summary>
        /// _validTime and _validTitle are read here but never set in this class.
        /// </summary>
        public bool IsValid { get { return _validValue && _validTime && _validQuestionProps && _validTitle; } }

        #endregion IsValid

        #region MCMAAnswers

        /// <summary>
        /// Created once per instance and never replaced, so MCMAAnswers always exposes this list's
        /// Answers.
        /// </summary>
        private TagMAMCAnswerListViewModel _mcMaAnswersViewModel = new TagMAMCAnswerListViewModel();
        public TagMAMCAnswerListViewModel MCMAAnswersVM
        {
            get { return _mcMaAnswersViewModel; }
        }

        public IEnumerable<TagMAMCAnswerViewModel> MCMAAnswers
        {
            get { return _mcMaAnswersViewModel.Answers; }
        }
        
        #endregion MCMAAnswers

        #region ViewModel Construction, Update and Reset

        /// <summary>
        /// Does nothing for a null definition. The lines after the base call read
        /// _questionDefinition, not the parameter. Fields are written directly with their own
        /// change notices, so none of the setters' write-back logic runs. If resetAnswers is true,
        /// or the definition has no answers, the answers are replaced by four defaults. The three
        /// flags are copied from the definition only when it already had answers or was just reset
        /// because of resetAnswers.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            if (questionDefinition == null)
            {
                return;
            }
            base.UpdateVMValues(questionDefinition);

            this._questionValue = _questionDefinition.Value.ToString(System.Globalization.CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");

            if (resetAnswers)
            {
                ResetQDefAnswers();
            }
            _numberOfChoices = _questionDefinition.Answers.Count;

            // An empty answer list leaves a count of zero. ResetQDefAnswers fills four defaults,
            // so the count read again becomes 4.
            if (_numberOfChoices <= 0)
            {
                ResetQDefAnswers();
                _numberOfChoices = _questionDefinition.Answers.Count;
            }
            else
            {
                _advancedMode = _questionDefinition.AdvancedMode;
                RaisePropertyChanged("AdvancedMode");
                _partialCredit = _questionDefinition.AllowPartialCredit;
                RaisePropertyChanged("PartialCredit");
                _useLetters = _questionDefinition.UseLetters;
                RaisePropertyChanged("UseLetters");
            }
            RaisePropertyChanged("NumberOfChoices");


            // The answer list must be rebuilt from the just-loaded count and flags before the loop
            // below copies percent values into it by position.
            updateAnswerListVM(true);

            // In advanced mode the penalty field keeps its current text instead of being reloaded
            // from the definition.
            if (!_advancedMode)
            {
                _penalty = _questionDefinition.Penalty.ToString(System.Globalization.CultureInfo.CurrentCulture);
                RaisePropertyChanged("Penalty");
            }


            // Copies the definition answers into the view entries by position. Entries whose Key
            // is "-1" are skipped without using an index, and copying stops after _numberOfChoices
            // entries. For example, a list of "-1", A, B, C, D with four choices maps definition
            // answers 0 to 3 onto A to D.
            int i = 0;           

            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if (vm.Key.CompareTo("-1") == 0)
                    continue;

                if (i >= _numberOfChoices)
                    break;

                vm.AMPercentValue = _questionDefinition.Answers[i].PercentValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                vm.IsCorrect = _questionDefinition.Answers[i].IsCorrect;
                i++;
            }
        }

        public void updateAnswerListVM(bool resetAnswers)
        {
            _mcMaAnswersViewModel.setAnswers(_useLetters, _numberOfChoices, AdvancedMode, true, resetAnswers);           
            RaisePropertyChanged("MCMAAnswers");
        }

        #endregion ViewModel Construction, Update and Reset

        #region Comands

        /// <summary>
        /// The order matters. The count is set and the list rebuilt first, because
        /// _updateQdefNumberOfChoices reads the new entries to create definition answers.
        /// Validation runs last, on the final list. int.Parse throws on text that is not an
        /// integer.
        /// </summary>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            NumberOfChoices = int.Parse(selectedAnswerNumber);
            updateAnswerListVM(false);
            RaisePropertyChanged("NumberOfChoices");
            _updateQdefNumberOfChoices();
            this.validateMCMAAnswers();
        }

        /// <summary>
        /// Writes the edited percent of the entry with this key into the definition, which may also
        /// flip its correctness, and then revalidates the list.
        /// </summary>
        public void updateMAMC_AMPercentValue(string answerKey)
        {
            _updateQdefAMPercentValue(answerKey);
            validateMCMAAnswers();
            RaisePropertyChanged("_mcMaAnswersViewModel");
        }

        /// <summary>
        /// Returns when there is no definition or when the field already matches the definition, so
        /// a repeated call does no work. The answer list is rebuilt in the new mode before the
        /// percent values are redistributed. The definition flag is written only after the
        /// reweighting.
        /// </summary>
        public void setAdvancedMode()
        {
            if (_questionDefinition == null)
                return;

            if (AdvancedMode == _questionDefinition.AdvancedMode)
                return;

            updateAnswerListVM(false);

            if (AdvancedMode)
            {
                _updateMACorrectAnswerAM();
            }
            else
            {
                _updateMACorrectAnswerNotAM();
            }

            validateMCMAAnswers();
            _updateQdefAdvancedMode();

            // Advanced mode and partial credit are kept exclusive, so turning advanced mode on
            // clears partial credit in the field and in the definition.
            if (AdvancedMode && PartialCredit)
            {
                _partialCredit = false;
                _updateQdefPartialCredit();
                RaisePropertyChanged("PartialCredit");
            }
        }

        /// <summary>
        /// The flag is written to the definition before reweighting. The empty key means no single
        /// answer is being toggled: in partial credit every enabled correct answer gets an equal
        /// share, and otherwise each enabled answer gets 100 or 0.
        /// </summary>
        public void setPartialCredit()
        {
            if (_questionDefinition == null)
                return;

            if (PartialCredit == _questionDefinition.AllowPartialCredit)
                return;

            _updateQdefPartialCredit();
            
            if (PartialCredit)
            {
                _updateMACorrectAnswerPC(string.Empty);
            }
            else
            {
                _updateMACorrectAnswerNotPC(string.Empty);
            }

            // This mirrors setAdvancedMode. Turning partial credit on switches advanced mode off,
            // rebuilds the answer list keeping its answers and writes the change to the definition.
            if (_advancedMode && _partialCredit)
            {
                _advancedMode = false;
                updateAnswerListVM(false);
                _updateQdefAdvancedMode();
                RaisePropertyChanged("RenderPenalties");
                RaisePropertyChanged("AdvancedMode");
            }
        }

        /// <summary>
        /// The Penalty setter has already written the definition, so the second write stores the
        /// same number.
        /// </summary>
        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty;
            _updateQdefPenalty();
        }

        /// <summary>
        /// Dispatches a correctness change for the answer with this key to the partial-credit or
        /// the plain weighting path.
        /// </summary>
        public void updateMACorrectAnswer(string answerKey)
        {
            if (PartialCredit)
            {
                _updateMACorrectAnswerPC(answerKey);
            }
            else
            {
                _updateMACorrectAnswerNotPC(answerKey);
            }
        }

        /// <summary>
        /// With an empty key, every enabled entry is set to 100 if correct or 0 otherwise, and the
        /// definition pass then does the same for all of its answers. With a key, only the matching
        /// entry is recomputed, and the definition answer with the same InternalId is synced.
        /// </summary>
        private void _updateMACorrectAnswerNotPC(string answerKey)
        {
            TagMAMCAnswerViewModel _answerVM = null;

            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if (string.IsNullOrEmpty(answerKey))
                {
                    if(!vm.Enabled){continue;}
                    vm.doublePercentValue = vm.IsCorrect ? 100 : 0;
                    vm.AMPercentValue = vm.doublePercentValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                    continue;
                }

                if (vm.Key.CompareTo(answerKey) != 0){continue;}

                vm.doublePercentValue = vm.IsCorrect ? 100 : 0;
                vm.AMPercentValue = vm.doublePercentValue.ToString(System.Globalization.CultureInfo.CurrentCulture);
                _answerVM = vm;
                break;
            }

            _updateQdefRightAnswerNoPC(_answerVM);
        }

        /// <summary>
        /// Counts the enabled correct entries first, then gives each enabled correct entry 100
        /// divided by that count. With three correct entries each stores 33.333… and shows "33.33".
        /// The entry matching the key is passed on so its correctness reaches the definition.
        /// </summary>
        private void _updateMACorrectAnswerPC(string answerKey)
        {
            int count = _countCorrectAnswers();
            TagMAMCAnswerViewModel _answerVM = null;

            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if(!vm.Enabled){continue;}                                
                vm.doublePercentValue = vm.IsCorrect ? 100.0 / count : 0;
                vm.AMPercentValue = Math.Round(vm.doublePercentValue, 2).ToString(System.Globalization.CultureInfo.CurrentCulture);

                if (vm.Key.CompareTo(answerKey) == 0)
                {
                    _answerVM = vm;
                }
            }
            _updateQdefRightAnswerPC(_answerVM, count);
        }

        /// <summary>
        /// Same equal share as partial credit, but no single entry's correctness changes, so only
        /// the percent values in the definition are updated.
        /// </summary>
        private void _updateMACorrectAnswerAM()
        {
            int count = _countCorrectAnswers();
            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if(!vm.Enabled){continue;}
                vm.doublePercentValue = vm.IsCorrect ? 100.0 / count : 0;
                vm.AMPercentValue = Math.Round(vm.doublePercentValue, 2).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            _updateQdefRightAnswerAM(count);
        }

        /// <summary>
        /// Each enabled correct entry gets 100 and the others 0. In the definition only correct
        /// answers are changed to 100.
        /// </summary>
        private void _updateMACorrectAnswerNotAM()
        {
            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if(!vm.Enabled){continue;}
                vm.doublePercentValue = vm.IsCorrect ? 100.0 : 0.0;
                vm.AMPercentValue = Math.Round(vm.doublePercentValue, 2).ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
            _updateQdefRightAnswerNotAM();
        }

        /// <summary>
        /// Disabled entries are ignored, so this counts only the visible correct answers.
        /// </summary>
        private int _countCorrectAnswers()
        {
            int count = 0;
            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if (!vm.Enabled)
                {
                    continue;
                }
                else
                {
                    if (vm.IsCorrect)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Joins the Value of each enabled correct entry with no separator, so A and C correct
        /// gives "AC". It returns an empty string when none is correct.
        /// </summary>
        public string getMCMARightAnswersString()
        {
            string rightAnswers = string.Empty;
            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if (!vm.Enabled)
                {
                    continue;
                }
                else
                {
                    rightAnswers += vm.IsCorrect ? vm.Value : string.Empty;
                }
            }
            return rightAnswers;
        }        
        
        private void validateMCMAAnswers()
        {
            _validQuestionProps = _mcMaAnswersViewModel.validateAnswers();
            _raiseIsValidChange();
        }  

        /// <summary>
        /// Replaces the definition's answers with four incorrect, zero-percent answers. Their
        /// labels come from InverseQuestionPossibleAnswers[1..4] and their InternalIds are "0" to
        /// "3". Letters are switched on and both modes off in the definition only, with no change
        /// notices raised.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            this._questionDefinition.Answers = new List<FlowAnswer>();
            this._numberOfChoices = 4;
            this._questionDefinition.AdvancedMode = false;
            this._questionDefinition.AllowPartialCredit = false;
            this._questionDefinition.UseLetters = true;
            for (int i = 0; i < _numberOfChoices; i++)
            {
                string key = EnumerationUtils.InverseQuestionPossibleAnswers[i + 1];
                FlowAnswer answer = new FlowAnswer();
                answer.DisplayValue = key;
                answer.Answer = key;
                answer.InternalId = i.ToString();
                answer.IsCorrect = false;
                answer.PercentValue = 0;
                this._questionDefinition.Answers.Add(answer);
            }
        }

        #endregion Comands

        #region _updateQDef
      
        /// <summary>
        /// Does nothing if the definition already matches. To switch to letters, each Answer must
        /// currently hold a number that is looked up in the inverse map; to switch to numbers, the
        /// letter is looked up in the forward map. UpdateVMValues then reloads everything. It
        /// writes _useLetters directly, so this method is not entered again.
        /// </summary>
        private void _updateQdefUseLetters()
        {
            if (this._questionDefinition.UseLetters == UseLetters)
            {
                return;
            }
            this._questionDefinition.UseLetters = UseLetters;
            foreach (FlowAnswer answer in this._questionDefinition.Answers)
            {
                string value = UseLetters ? EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(answer.Answer)] : EnumerationUtils.QuestionPossibleAnswers[answer.Answer].ToString();
                answer.Answer = answer.DisplayValue = value;
            }
            this.UpdateVMValues(this._questionDefinition, false);
        }

        private void _updateQdefPenalty()
        {
            _questionDefinition.Penalty = double.Parse(_penalty, System.Globalization.CultureInfo.CurrentCulture);
        }

        private void _updateQdefAdvancedMode()
        {
            _questionDefinition.AdvancedMode = AdvancedMode;
        }
        
        /// <summary>
        /// When growing, walks the view entries, skips "-1" keys and the first actualCount real
        /// entries, and appends a definition answer for each enabled entry after those. Going from
        /// 4 to 6 over six real entries adds InternalIds "4" and "5". When shrinking, removes
        /// answers from the end, so 6 to 4 removes index 5 and then index 4.
        /// </summary>
        private void _updateQdefNumberOfChoices()
        {
            FlowAnswer answer;
            int actualCount = _questionDefinition.Answers.Count;
            int newChoices = NumberOfChoices - actualCount;
            if (newChoices > 0)
            {
                int count = 0;
                foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
                {
                    if (vm.Key.CompareTo("-1") == 0)
                        continue;

                    if (count < actualCount)
                    {
                        count++;
                        continue;
                    }

                    if (vm.Enabled)
                    {
                        answer = new FlowAnswer();
                        answer.DisplayValue = vm.Value;
                        // The stored Answer is the letter in letter mode and the key otherwise,
                        // matching the form _updateQdefUseLetters expects to convert later.
                        answer.Answer = _questionDefinition.UseLetters ? vm.Value : vm.Key;
                        answer.InternalId = count.ToString();
                        answer.IsCorrect = vm.IsCorrect;
                        answer.PercentValue = double.Parse(vm.AMPercentValue, System.Globalization.CultureInfo.CurrentCulture);
                        answer.CreatedTime = DateTime.Now;
                        _questionDefinition.Answers.Add(answer);
                    }

                    if (count >= NumberOfChoices)
                        break;
                    count++;
                }
            }
            else if (newChoices < 0)
            {
                for (int i = actualCount; i > NumberOfChoices; i--)
                {
                    _questionDefinition.Answers.Remove(_questionDefinition.Answers[i - 1]);
                }
            }
        }
        
        private void _updateQdefPartialCredit()
        {
            _questionDefinition.AllowPartialCredit = PartialCredit;
        }
        
        private void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, System.Globalization.CultureInfo.CurrentCulture);
        }
        
        /// <summary>
        /// With an entry, finds the definition answer with its InternalId and, only if the
        /// correctness differs, flips it and sets 100 or 0. Without an entry, every definition
        /// answer, enabled or not, gets 100 if correct and 0 otherwise.
        /// </summary>
        private void _updateQdefRightAnswerNoPC(TagMAMCAnswerViewModel answerVM)
        {
            if (answerVM != null)
            {
                foreach (FlowAnswer answer in _questionDefinition.Answers)
                {
                    if(answer.InternalId.CompareTo(answerVM.InternalId) != 0){continue;}
                    if(answerVM.IsCorrect == answer.IsCorrect){break;}                     
                    answer.IsCorrect = !answer.IsCorrect;
                    answer.PercentValue = answer.IsCorrect ? 100 : 0;
                    break;
                }
            }
            else
            {
                foreach (FlowAnswer answer in _questionDefinition.Answers)
                {
                    answer.PercentValue = answer.IsCorrect ? 100 : 0;
                }
            }            
        }
        
        /// <summary>
        /// The matching answer takes the entry's correctness and its share or 0. Every correct
        /// answer is then set to 100 divided by correctCount, and incorrect answers that do not
        /// match keep their old percent.
        /// </summary>
        private void _updateQdefRightAnswerPC(TagMAMCAnswerViewModel answerVM, int correctCount)
        {
            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
                if (answerVM != null && answer.InternalId.CompareTo(answerVM.InternalId) == 0)
                {
                    if (answer.IsCorrect != answerVM.IsCorrect)
                    {
                        answer.IsCorrect = !answer.IsCorrect;
                    }
                    answer.PercentValue = answer.IsCorrect ? 100.0 / correctCount : 0;
                }

                if (answer.IsCorrect) 
                {
                    answer.PercentValue = 100.0 / correctCount;
                }
            }            
        }
        
        /// <summary>
        /// Only correct answers are reweighted; incorrect ones keep whatever percent they had.
        /// </summary>
        private void _updateQdefRightAnswerAM(int correctCount)
        {
            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
                if (answer.IsCorrect)
                {
                    answer.PercentValue = 100.0 / correctCount;
                }
            }
        }
        
        private void _updateQdefRightAnswerNotAM()
        {
            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
                if (answer.IsCorrect)
                {
                    answer.PercentValue = 100.0;
                }
            }
        }
        
        /// <summary>
        /// Finds the entry by Key and then the definition answer by InternalId. If the parsed
        /// percent is different, it is stored and correctness becomes percent above zero, copied
        /// back to the entry: "50" makes the answer correct and "0" makes it incorrect. An
        /// unchanged percent leaves correctness as it was.
        /// </summary>
        private void _updateQdefAMPercentValue(string answerKey)
        {
            TagMAMCAnswerViewModel answerVM = null;
            foreach (TagMAMCAnswerViewModel vm in _mcMaAnswersViewModel.Answers)
            {
                if(vm.Key.CompareTo(answerKey) != 0){continue;}
                answerVM = vm;
                break;
            }

            if (answerVM != null)
            {
                foreach (FlowAnswer answer in _questionDefinition.Answers)
                {
                    if (answer.InternalId.CompareTo(answerVM.InternalId) != 0){continue;}
                    if (answer.PercentValue == double.Parse(answerVM.AMPercentValue, System.Globalization.CultureInfo.CurrentCulture)){break;}
                    answer.PercentValue = double.Parse(answerVM.AMPercentValue, System.Globalization.CultureInfo.CurrentCulture);
                    answer.IsCorrect = answer.PercentValue > 0;
                    answerVM.IsCorrect = answer.IsCorrect;
                    break;
                }
            }
        }

        #endregion _updateQDef
    
        #region Language

        /// <summary>
        /// Label texts for the view, refilled from the resource manager whenever the language
        /// changes.
        /// </summary>
        private string textValue;
        public string TextValue
        {
            get { return textValue; }
            set
            {
                SetProperty<string>("TextValue", ref textValue, value);
            }
        }

        private string textPenalty;
        public string TextPenalty
        {
            get { return textPenalty; }
            set
            {
                SetProperty<string>("TextPenalty", ref textPenalty, value);
            }
        }

        private string textUseLetters;
        public string TextUseLetters
        {
            get { return textUseLetters; }
            set
            {
                SetProperty<string>("TextUseLetters", ref textUseLetters, value);
            }
        }

        private string textAnswer;
        public string TextAnswer
        {
            get { return textAnswer; }
            set
            {
                SetProperty<string>("TextAnswer", ref textAnswer, value);
            }
        }

        private string textNumberOfChoices;
        public string TextNumberOfChoices
        {
            get { return textNumberOfChoices; }
            set
            {
                SetProperty<string>("TextNumberOfChoices", ref textNumberOfChoices, value);
            }
        }

        private string textAdvancedMode;
        public string TextAdvancedMode
        {
            get { return textAdvancedMode; }
            set
            {
                SetProperty<string>("TextAdvancedMode", ref textAdvancedMode, value);
            }
        }

        private string textPartialCredit;
        public string TextPartialCredit
        {
            get { return textPartialCredit; }
            set
            {
                SetProperty<string>("TextPartialCredit", ref textPartialCredit, value);
            }
        }

        /// <summary>
        /// Passes no silent flag, so the base class gets false for a language change made at run
        /// time.
        /// </summary>
        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// The base labels are refreshed first, then this class's seven labels are read from rm by
        /// key.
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
        }

        #endregion
	}
}
