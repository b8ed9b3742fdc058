/*
 * Edits a multiple-answer question by keeping an answer-list view model
 * (EditMAMCAnswerListViewModel) and the base class's _questionDefinition in step. Property setters
 * and the public set/update methods write each change through to the definition using the
 * _updateQdef helpers. UpdateVMValues goes the other way: it reloads every field from a definition
 * and rebuilds the answer list. Scores follow one of three modes: plain (a correct answer is worth
 * 100, others 0), partial credit (100 split evenly among the correct answers) or advanced mode (a
 * percent typed for each answer), and partial credit and advanced mode are never left on together.
 * Answer view models are found by Key from UI calls and matched to definition answers by
 * InternalId.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FlowDomain;
using garviNo.FlowUtils.Services;
using System.Collections;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Flow.ViewModels
{
    public class EditMAQuestionViewModel : EditQuestionViewModel
    {
        #region Properties

        /// <summary>
        /// Copied from the base class's _touch flag in the constructor.
        /// </summary>
        private bool _IsTouchMode;
        /// <summary>
        /// Held without the percent sign, which the Penalty getter adds, and parsed with the
        /// current culture whenever it is written to the definition.
        /// </summary>
        private string _penalty = "0";
        private bool _advancedMode;
        private bool _partialCredit;
        private IEnumerable<KeyValuePair<String, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private IEnumerable<KeyValuePair<String, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;
        /// <summary>
        /// These three flags are ANDed by IsValid; each starts true so a fresh instance reads as
        /// valid.
        /// </summary>
        private bool _validValue = true;
        private bool _validTime = true;
        private bool _validQuestionProps = true;
        /// <summary>
        /// Kept as a current-culture string so it can be shown directly and parsed back into the
        /// definition's numeric Value.
        /// </summary>
        private string _questionValue = "1";
        /// <summary>
        /// Declared with new, so it hides the base member of the same name; every read and write in
        /// this class uses this copy.
        /// </summary>
        private new bool _useLetters = true;
        /// <summary>
        /// Defaults to 4, the same count that ResetQDefAnswers builds.
        /// </summary>
        private int _numberOfChoices = 4;
        /// <summary>
        /// Created once and kept for the object's lifetime; setAnswers rebuilds its contents rather
        /// than replacing the instance.
        /// </summary>
        private EditMAMCAnswerListViewModel _mcMaAnswersViewModel = new EditMAMCAnswerListViewModel();

        /// <summary>
        /// After the base constructor runs, copies the touch flag and loads the localized labels,
        /// passing true for a silent change.
        /// </summary>
        public EditMAQuestionViewModel(EditEditorViewModel parent) : base(parent)
        {
            IsTouchMode = _touch;
            ChangeStringsLocalization(true);
        }

        /// <summary>
        /// The getter appends a percent sign, so a stored "25" reads as "25%"; the setter stores
        /// the value as given and parses it into the definition's Penalty at once.
        /// </summary>
        public string Penalty
        {
            get
            {
                return _penalty + "%";
            }
            set
            {
                SetProperty(ref _penalty, value);
                _updateQdefPenalty();
            }
        }

        public bool IsTouchMode
        {
            get
            {
                return _IsTouchMode;
            }
            set
            {
                SetProperty(ref _IsTouchMode, value);
            }
        }

        /// <summary>
        /// Yields the pairs from _questionPenalties lazily, so each enumeration walks the list
        /// again.
        /// </summary>
        public IEnumerable<KeyValuePair<String, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    foreach (var penalty in _questionPenalties)
                        yield return penalty;
                }
            }
        }

        public IEnumerable<KeyValuePair<String, int>> QuestionPossibleOptions
        {
            get
            {
                lock (QuestionPossibleOptions)
                {
                    foreach (var possibleOption in _questionPossibleOptions)
                        yield return possibleOption;
                }
            }
        }

        /// <summary>
        /// Parses with the current culture and stores the normalized text, so in en-US "2.50"
        /// becomes "2.5" before it reaches the definition; on any rejected input the stored value
        /// is left as it was, and the validity flag is cleared and announced before an
        /// ArgumentException is thrown.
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
                    double doubleValue = double.Parse(value, CultureInfo.CurrentCulture);
                    // The ArgumentException thrown for a negative number is not caught by the
                    // handlers below, because only the derived ArgumentNullException is caught, so
                    // it reaches the caller with its own message.
                    if (doubleValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(FlowViewModel.rm.GetString("qvm_error_numbers"));
                    }
                    _validValue = true;
                    _raiseIsValidChange();
                    string sValue = doubleValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, sValue);
                    _updateQdefQuestionValue();
                }
                catch (ArgumentNullException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(FlowViewModel.rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(FlowViewModel.rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(FlowViewModel.rm.GetString("tag_qprops_nu_validation_answer"));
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

        /// <summary>
        /// Only stores the count; setAnswersNumber is what resizes the answer list and the
        /// definition to match.
        /// </summary>
        public int NumberOfChoices
        {
            get
            {
                return _numberOfChoices;
            }
            set
            {
                SetProperty(ref _numberOfChoices, value);
            }
        }

        /// <summary>
        /// The guard compares against the definition rather than the field, so assigning the mode
        /// the definition already holds does nothing, not even a change notification.
        /// </summary>
        public bool AdvancedMode
        {
            get
            {
                return _advancedMode;
            }
            set
            {
                if (_questionDefinition.AdvancedMode == value)
                    return;

                SetProperty(ref _advancedMode, value);
                setAdvancedMode();
            }
        }

        /// <summary>
        /// Same guard as AdvancedMode: a value that matches the definition's AllowPartialCredit is
        /// ignored.
        /// </summary>
        public bool PartialCredit
        {
            get
            {
                return _partialCredit;
            }
            set
            {
                if (_questionDefinition.AllowPartialCredit == value)
                    return;

                SetProperty(ref _partialCredit, value);
                setPartialCredit();
            }
        }

        /// <summary>
        /// Because it is declared with new, code holding this object as an EditQuestionViewModel
        /// reads the base property instead of this combined check.
        /// </summary>
        public new bool IsValid { get { return _validValue && _validTime && _validQuestionProps; } }

        public EditMAMCAnswerListViewModel MCMAAnswersVM {
			get {
                return _mcMaAnswersViewModel;
            }
        }

        public IEnumerable<EditMAMCAnswerViewModel> MCMAAnswers
        {
            get
            {
                return _mcMaAnswersViewModel.Answers;
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// A null definition returns with nothing changed; everything after the base call reads
        /// _questionDefinition, not the argument.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            if (questionDefinition == null)
                return;
            
            base.UpdateVMValues(questionDefinition);

            // Fields are assigned directly and announced by name, so reloading does not trigger
            // the setters' write-back to the definition.
            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");
            
            // ResetQDefAnswers also resets AdvancedMode, AllowPartialCredit and UseLetters in the
            // definition, which is why those are read only after this point.
            if (resetAnswers)
                ResetQDefAnswers();

            _numberOfChoices = _questionDefinition.Answers.Count;

            // A definition with no answers gets the four defaults, so the answer list is never
            // built with zero choices.
            if (_numberOfChoices <= 0)
            {
                ResetQDefAnswers();
                _numberOfChoices = _questionDefinition.Answers.Count;
            }

            _advancedMode = _questionDefinition.AdvancedMode;
            RaisePropertyChanged("AdvancedMode");

            _partialCredit = _questionDefinition.AllowPartialCredit;
            RaisePropertyChanged("PartialCredit");

            _useLetters = _questionDefinition.UseLetters;
            RaisePropertyChanged("UseLetters");
            
            RaisePropertyChanged("NumberOfChoices");

            updateAnswerListVM(true);

            // In advanced mode the penalty text is not reloaded and keeps its previous value.
            if (!_advancedMode)
            {
                _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
                RaisePropertyChanged("Penalty");
            }

            // Definition answers are indexed by position, so the order of the VM entries, not
            // counting those keyed "-1", must match the definition's order; copying stops after
            // _numberOfChoices entries.
            int answerIndex = 0;
            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (ansVM.Key.CompareTo("-1") == 0)
                    continue;
                if (answerIndex >= _numberOfChoices)
                    break;
                ansVM.AMPercentValue = _questionDefinition.Answers[answerIndex].PercentValue.ToString(CultureInfo.CurrentCulture);
                ansVM.IsCorrect = _questionDefinition.Answers[answerIndex].IsCorrect;
                answerIndex++;
            }
        }

        /// <summary>
        /// Rebuilds the answer list from the current letters flag, choice count and mode, then
        /// announces MCMAAnswers so bound views refresh.
        /// </summary>
        public void updateAnswerListVM(bool resetAnswers)
        {
            _mcMaAnswersViewModel.setAnswers(_useLetters, _numberOfChoices, AdvancedMode, true, resetAnswers);
            RaisePropertyChanged("MCMAAnswers");
        }

        /// <summary>
        /// int.Parse throws on text that is not a whole number. The definition is resized only
        /// after the list is rebuilt, because new definition answers are built from the rebuilt VM
        /// entries.
        /// </summary>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            NumberOfChoices = int.Parse(selectedAnswerNumber);
            updateAnswerListVM(false);
            RaisePropertyChanged("NumberOfChoices");
            _updateQdefNumberOfChoices();
            validateMCMAAnswers();
        }

        /// <summary>
        /// Called after the UI edits one answer's percent: the definition is updated first, so
        /// validation then sees the new value.
        /// </summary>
        public void updateMAMC_AMPercentValue(string answerKey)
        {
            _updateQdefAMPercentValue(answerKey);
            validateMCMAAnswers();
            RaisePropertyChanged("_mcMaAnswersViewModel");
        }

        /// <summary>
        /// Returns early when there is no definition or it already holds the current mode, so the
        /// recompute runs once per real change. Entering advanced mode splits 100 among the correct
        /// answers, and leaving it restores 100/0 values.
        /// </summary>
        public void setAdvancedMode()
        {
            if (_questionDefinition == null)
                return;
            if (AdvancedMode == _questionDefinition.AdvancedMode)
                return;
            updateAnswerListVM(false);
            
            if (AdvancedMode)
                _updateMACorrectAnswerAM();
            else
                _updateMACorrectAnswerNotAM();

            validateMCMAAnswers();

            // The definition's flag is written after the recompute, because the guard above
            // compares against it.
            _updateQdefAdvancedMode();

            // Turning advanced mode on clears partial credit through the field, so the
            // PartialCredit setter and its recompute are not run.
            if (AdvancedMode && PartialCredit)
            {
                _partialCredit = false;
                _updateQdefPartialCredit();
                RaisePropertyChanged("PartialCredit");
            }
        }

        /// <summary>
        /// The definition flag is written first; the recompute is passed an empty key, so every
        /// enabled answer is recalculated rather than a single one.
        /// </summary>
        public void setPartialCredit()
        {
            if (_questionDefinition == null)
                return;
            if (PartialCredit == _questionDefinition.AllowPartialCredit)
                return;
			
            _updateQdefPartialCredit();

            if (PartialCredit)
                _updateMACorrectAnswerPC(String.Empty);
            else
                _updateMACorrectAnswerNotPC(String.Empty);

            // Enabling partial credit turns advanced mode off directly; percentages were already
            // recalculated above, so only the list, the definition flag and the notifications are
            // updated.
            if (_advancedMode && _partialCredit)
            {
                _advancedMode = false;
                updateAnswerListVM(false);
                _updateQdefAdvancedMode();
                RaisePropertyChanged("RenderPenalties");
                RaisePropertyChanged("AdvancedMode");
            }
        }

        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty;
            _updateQdefPenalty();
        }

        /// <summary>
        /// Called when one answer's correct flag is toggled; the current scoring mode decides how
        /// percentages are recalculated.
        /// </summary>
        public void updateMACorrectAnswer(string answerKey)
        {
            if (PartialCredit)
                _updateMACorrectAnswerPC(answerKey);
            else
                _updateMACorrectAnswerNotPC(answerKey);
        }

        /// <summary>
        /// With an empty key every enabled answer is set to 100 or 0 and the whole definition is
        /// recomputed, because changedAnswerVM stays null; with a key, only the first matching
        /// entry changes. A key with no match also ends in the whole-definition branch.
        /// </summary>
        private void _updateMACorrectAnswerNotPC(string answerKey)
        {
            EditMAMCAnswerViewModel changedAnswerVM = null;
            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (String.IsNullOrEmpty(answerKey))
                {
                    if (!ansVM.Enabled)
                        continue;
                    ansVM.doublePercentValue = ansVM.IsCorrect ? 100 : 0;
                    ansVM.AMPercentValue = ansVM.doublePercentValue.ToString(CultureInfo.CurrentCulture);
                    continue;
                }
                if (ansVM.Key.CompareTo(answerKey) != 0)
                    continue;
                ansVM.doublePercentValue = ansVM.IsCorrect ? 100 : 0;
                ansVM.AMPercentValue = ansVM.doublePercentValue.ToString(CultureInfo.CurrentCulture);
                changedAnswerVM = ansVM;
                break;
            }
            _updateQdefRightAnswerNoPC(changedAnswerVM);
        }

        /// <summary>
        /// Each enabled correct answer gets 100 divided by the number of correct answers: with 3
        /// correct each holds 33.333... and shows "33.33", while incorrect ones show 0. The
        /// definition receives the unrounded value.
        /// </summary>
        private void _updateMACorrectAnswerPC(string answerKey)
        {
            int correctCount = _countCorrectAnswers();

            EditMAMCAnswerViewModel changedAnswerVM = null;
            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (!ansVM.Enabled)
                    continue;
                ansVM.doublePercentValue = ansVM.IsCorrect ? 100 / (double) correctCount : 0;
                ansVM.AMPercentValue = Math.Round(ansVM.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);
                if (ansVM.Key.CompareTo(answerKey) == 0)
                    changedAnswerVM = ansVM;
            }
            _updateQdefRightAnswerPC(changedAnswerVM, correctCount);
        }

        /// <summary>
        /// Applies the same even split as partial credit when advanced mode is switched on, with no
        /// single changed answer.
        /// </summary>
        private void _updateMACorrectAnswerAM()
        {
            int correctCount = _countCorrectAnswers();

            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (!ansVM.Enabled)
                    continue;
                ansVM.doublePercentValue = ansVM.IsCorrect ? 100 / (double) correctCount : 0;
                ansVM.AMPercentValue = Math.Round(ansVM.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);
            }
            _updateQdefRightAnswerAM(correctCount);
        }

        /// <summary>
        /// Restores plain scoring, with 100 for each enabled correct answer and 0 for the rest.
        /// </summary>
        private void _updateMACorrectAnswerNotAM()
        {
            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (!ansVM.Enabled)
                continue;
                ansVM.doublePercentValue = ansVM.IsCorrect ? 100 : 0;
                ansVM.AMPercentValue = Math.Round(ansVM.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);
            }
            _updateQdefRightAnswerNotAM();
        }

        /// <summary>
        /// Disabled entries are skipped, so only the choices in use are counted.
        /// </summary>
        private int _countCorrectAnswers()
        {
            int ret = 0;
            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (!ansVM.Enabled)
                    continue;
                if (ansVM.IsCorrect)
                    ret++;
            }
            return ret;
        }

        /// <summary>
        /// Joins the Value of each enabled correct answer in list order, so correct answers "A" and
        /// "C" give "AC"; with none it returns an empty string.
        /// </summary>
        public string getMCMARightAnswersString()
        {
            string ret = String.Empty;
            foreach (var ansVM in _mcMaAnswersViewModel.Answers)
            {
                if (!ansVM.Enabled)
                    continue;
                ret += ansVM.IsCorrect ? ansVM.Value : String.Empty;
            }
            return ret;
        }

        /// <summary>
        /// Re-runs the answer list's own check and announces the result through the validity
        /// change.
        /// </summary>
        private void validateMCMAAnswers()
        {
            _validQuestionProps = _mcMaAnswersViewModel.validateAnswers();
            _raiseIsValidChange();
        }

        /// <summary>
        /// Replaces the answer list with four incorrect answers worth 0, labelled from
        /// InverseQuestionPossibleAnswers at keys 1 to 4 and given InternalIds "0" to "3". The
        /// question value and the view model's mode fields are left unchanged.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new List<FlowAnswer>();

            _numberOfChoices = 4;
			
            _questionDefinition.AdvancedMode = false;
            _questionDefinition.AllowPartialCredit = false;
            _questionDefinition.UseLetters = true;

            for (int i = 0; i < _numberOfChoices; i++)
            {
                String sAnswer = EnumerationUtils.InverseQuestionPossibleAnswers[i + 1];
                FlowAnswer answer = new FlowAnswer
                {
                    DisplayValue = sAnswer,
                    Answer = sAnswer,
                    InternalId = i.ToString(),
                    IsCorrect = false,
                    PercentValue = 0
                };
                _questionDefinition.Answers.Add(answer);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Does nothing if the definition already matches. When switching to letters each Answer is
        /// parsed as a number and mapped to its label; when switching back, the label is looked up
        /// to get its number. Each answer must therefore still be in the other form, or the lookup
        /// or int.Parse fails.
        /// </summary>
        private void _updateQdefUseLetters()
        {
            if (_questionDefinition.UseLetters == UseLetters)
                return;
			
            _questionDefinition.UseLetters = UseLetters;

            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
                String sAnswer = UseLetters ?
                            EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(answer.Answer)] :
                            EnumerationUtils.QuestionPossibleAnswers[answer.Answer].ToString();
                answer.Answer = answer.DisplayValue = sAnswer;
            }
            // Reloads the whole view model from the relabelled definition, which also rebuilds the
            // answer list with reset.
            UpdateVMValues(_questionDefinition, false);
        }

        /// <summary>
        /// Parses the stored penalty text with the current culture, so text that is not a number
        /// throws FormatException.
        /// </summary>
        private void _updateQdefPenalty()
        {
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
        }

        private void _updateQdefAdvancedMode()
        {
            _questionDefinition.AdvancedMode = AdvancedMode;
        }

        /// <summary>
        /// Growing walks the VM entries, skips "-1" keys and the entries already in the definition,
        /// then appends each enabled one; going from 4 to 6 appends the entries at positions 4 and
        /// 5 with InternalIds "4" and "5". Shrinking removes from the end, so going from 6 to 4
        /// removes indexes 5 and then 4.
        /// </summary>
        private void _updateQdefNumberOfChoices()
        {
            int definitionAnswerListCount = _questionDefinition.Answers.Count;
            int delta = NumberOfChoices - definitionAnswerListCount;
            if (delta > 0)
            {
                int i = 0;
                foreach (var ansVM in _mcMaAnswersViewModel.Answers)
                {
                    if (ansVM.Key.CompareTo("-1") == 0)
                        continue;
                    if (i < definitionAnswerListCount)
                    {
                        i++;
                        continue;
                    }

                    if (ansVM.Enabled)
                    {
                        FlowAnswer newA = new FlowAnswer
                        {
                            DisplayValue = ansVM.Value,
                            Answer = _questionDefinition.UseLetters ? ansVM.Value : ansVM.Key,
                            InternalId = i.ToString(),
                            IsCorrect = ansVM.IsCorrect,
                            PercentValue = Double.Parse(ansVM.AMPercentValue, CultureInfo.CurrentCulture),
                            CreatedTime = DateTime.Now
                        };
                        _questionDefinition.Answers.Add(newA);
                    }
                    if (i >= NumberOfChoices)
                        break;
                    i++;
                }
            }
            else if (delta < 0)
            {
                for (int i = definitionAnswerListCount; i > NumberOfChoices; i--)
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
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// With a matched answer, nothing changes if the definition already agrees with the VM;
        /// otherwise its flag is flipped and its percent set to 100 or 0. With null, every
        /// definition answer's percent is recomputed from its own IsCorrect.
        /// </summary>
        private void _updateQdefRightAnswerNoPC(EditMAMCAnswerViewModel answerVM)
        {
            if (answerVM != null)
            {
                foreach (var answer in _questionDefinition.Answers)
                {
                    if (answer.InternalId.CompareTo(answerVM.InternalId) != 0)
                        continue;

                    if (answerVM.IsCorrect == answer.IsCorrect)
                        break;
                    
                    answer.IsCorrect = !answer.IsCorrect;
                    answer.PercentValue = answer.IsCorrect ? 100 : 0;
                    break;
                }
            }
            else
            {
                foreach (var answer in _questionDefinition.Answers)
                {
                    answer.PercentValue = answer.IsCorrect ? 100 : 0;
                }
            }
        }

        /// <summary>
        /// The answer matching answerVM by InternalId has its flag synced first, so the loop's
        /// second check sets every correct answer, that one included, to 100/correctCount.
        /// </summary>
        private void _updateQdefRightAnswerPC(EditMAMCAnswerViewModel answerVM, int correctCount)
        {
            foreach (var answer in _questionDefinition.Answers)
            {
                if (answerVM != null && answer.InternalId.CompareTo(answerVM.InternalId) == 0)
                {
                    if (answer.IsCorrect != answerVM.IsCorrect)
                        answer.IsCorrect = !answer.IsCorrect;
                    answer.PercentValue = answer.IsCorrect ? 100 / (double) correctCount : 0;
                }
                if (answer.IsCorrect)
                    answer.PercentValue = 100/ (double)correctCount;
            }
        }

        /// <summary>
        /// Only correct answers are touched; each one gets the even share of 100.
        /// </summary>
        private void _updateQdefRightAnswerAM(int correctCount)
        {
            foreach (var answer in _questionDefinition.Answers)
            {
                if (answer.IsCorrect)
                    answer.PercentValue = 100/ (double)correctCount;
            }
        }

        /// <summary>
        /// Each correct answer is set back to the full 100.
        /// </summary>
        private void _updateQdefRightAnswerNotAM()
        {
            foreach (var answer in _questionDefinition.Answers)
            {
                if (answer.IsCorrect)
                    answer.PercentValue = 100;
            }
        }

        /// <summary>
        /// Finds the VM by Key, then its definition answer by InternalId, and returns if either is
        /// missing. An unchanged percent stops there; otherwise the new percent also sets
        /// correctness on both sides, so "0" marks the answer incorrect and "12.5" marks it
        /// correct.
        /// </summary>
        private void _updateQdefAMPercentValue(string answerKey)
        {
            EditMAMCAnswerViewModel answerVM = null;
            string sValue = String.Empty;
            foreach (var vm in _mcMaAnswersViewModel.Answers)
            {
                if (vm.Key.CompareTo(answerKey) != 0)
                    continue;
                answerVM = vm;
                break;
            }
            if (answerVM == null)
                return;
            foreach (var answer in _questionDefinition.Answers)
            {
                if (answer.InternalId.CompareTo(answerVM.InternalId) != 0)
                    continue;

                if (answer.PercentValue == Double.Parse(answerVM.AMPercentValue, CultureInfo.CurrentCulture))
                    break;

                answer.PercentValue = Double.Parse(answerVM.AMPercentValue, CultureInfo.CurrentCulture);
                answer.IsCorrect = answer.PercentValue > 0;
                answerVM.IsCorrect = answer.PercentValue > 0;
                break;
            }
        }

        #endregion Private Methods

        #region Private Fields

        #region Localization

        /// <summary>
        /// Localized label texts for the view, filled in by ChangeStringsLocalization.
        /// </summary>
        private string textValue;
        private string textPenalty;
        private string textUseLetters;
        private string textAnswer;
        private string textNumberOfChoices;
        private string textAdvancedMode;
        private string textPartialCredit;

        public string TextValue
        {
            get { return textValue; }
            set { SetProperty(ref textValue, value); }
        }

        public string TextPenalty
        {
            get { return textPenalty; }
            set { SetProperty(ref textPenalty, value); }
        }

        public string TextUseLetters
        {
            get { return textUseLetters; }
            set { SetProperty(ref textUseLetters, value); }
        }

        public string TextAnswer
        {
            get { return textAnswer; }
            set { SetProperty(ref textAnswer, value); }
        }

        public string TextNumberOfChoices
        {
            get { return textNumberOfChoices; }
            set { SetProperty(ref textNumberOfChoices, value); }
        }

        public string TextAdvancedMode
        {
            get { return textAdvancedMode; }
            set { SetProperty(ref textAdvancedMode, value); }
        }

        public string TextPartialCredit
        {
            get { return textPartialCredit; }
            set { SetProperty(ref textPartialCredit, value); }
        }

        #endregion

        #endregion Private Fields

        #region Overrides

        /// <summary>
        /// A language change reloads the labels without the silent flag.
        /// </summary>
        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// The silentChange flag is passed only to the base method; the labels below are always set
        /// through their properties.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
            
			TextValue = FlowViewModel.rm.GetString("tag_qprops_value");
            TextPenalty = FlowViewModel.rm.GetString("tag_qprops_penalty");
            TextUseLetters = FlowViewModel.rm.GetString("tag_qprops_use_letters");
            TextAnswer = FlowViewModel.rm.GetString("tag_qprops_answer");
            TextNumberOfChoices = FlowViewModel.rm.GetString("tag_qprops_num_choices");
            TextAdvancedMode = FlowViewModel.rm.GetString("tag_qprops_advancedmode");
            TextPartialCredit = FlowViewModel.rm.GetString("tag_qprops_partialcredit");

        }

        #endregion Overrides
    }
}
