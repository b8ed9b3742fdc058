/*
 * Edits a multiple-answer question. It keeps the on-screen state (value, penalty, letter or number
 * labels, number of choices, advanced mode, partial credit and the answer rows held in
 * MAMCAnswersViewModel) and writes user changes through to the FlowQuestionDefinition held by the
 * base class. UpdateVMValues loads the screen state from the definition with _preparingQuestion
 * set, so handlers fired during loading do not write back into the definition. User actions enter
 * through the public set and update methods. These first recompute the answer rows and then call a
 * matching _updateQdef method, which changes the definition, refreshes the parent's question
 * preview and marks the work as not saved. Advanced mode and partial credit are kept mutually
 * exclusive, and IsValid combines the value check, the base class's time check and the answer-row
 * validation.
 */
#region using declarations

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using garviNo.TestBuilder.ViewModels;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;

#endregion

namespace garviNo.TestBuilder.ViewModels
{
    public class TBQuestionMAViewModel : TBQuestionViewModel
    {

        #region properties declaration

        /// <summary>
        /// Mirror of the definition's AdvancedMode flag. It is written directly, bypassing the
        /// setter, when loading and when partial credit forces advanced mode off.
        /// </summary>
        private bool _advancedMode;
        private bool _partialCredit;

        /// <summary>
        /// Guard set for the duration of UpdateVMValues. Every handler and _updateQdef method
        /// returns early while it is true, so loading the screen never writes back into the
        /// definition or marks it unsaved.
        /// </summary>
        private bool _preparingQuestion;

        /// <summary>
        /// Penalty is stored without its percent sign, in current-culture number format, so
        /// _updateQdefPenalty can parse it directly.
        /// </summary>
        private string _penalty = "0";
        
        private IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;

        private IEnumerable<KeyValuePair<string, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;

        /// <summary>
        /// Result of the last QuestionValue parse; one of the three flags combined by IsValid.
        /// </summary>
        public bool _validValue = true; 
        /// <summary>
        /// Result of the answer-row validation run by validateMCMAAnswers; also combined by
        /// IsValid.
        /// </summary>
        public bool _validQuestionProps = true;

        /// <summary>
        /// After a successful set or a load this holds text re-formatted from a parsed double.
        /// </summary>
        private string _questionValue = "1";

        private bool _useLetters = true;

        /// <summary>
        /// Count of answer rows in use; 4 matches the default answer list built by
        /// ResetQDefAnswers.
        /// </summary>
        private int _numberOfChoices = 4;

        /// <summary>
        /// Answer rows shown on screen. They are matched to definition answers by InternalId when
        /// editing, and by position when loading.
        /// </summary>
        private MAMCAnswersViewModel _mcMaAnswersViewModel = new MAMCAnswersViewModel();

        #endregion

        #region constructor

        public TBQuestionMAViewModel(TBMainContainerViewModel parent) : base(parent)
        {
            // Loads the label texts once at construction. silentChange is passed only to the base
            // class; the Text properties below still notify through SetProperty.
            ChangeStringsLocalization(true);
        }

        #endregion

        #region properties

        public string Penalty
        {
            // The getter appends the sign and the setter strips any trailing ones, so "25%" and
            // "25" both store "25" and read back as "25%".
            get { return _penalty + "%"; }
            set
            {
                // The definition is updated right after the field, so penalty text that is not a
                // number throws from _updateQdefPenalty after the field has already changed.
                SetProperty(ref _penalty, value != null ? value.TrimEnd('%') : value);
                _updateQdefPenalty();
            }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                // Items are yielded lazily from the sequence taken from EnumerationUtils when the
                // view model was built, so each enumeration walks that sequence again.
                lock (QuestionPenalties)
                {
                    foreach (var penalty in _questionPenalties)
                        yield return penalty;
                }
            }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleOptions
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
        /// Parses with the current culture and rejects anything that is not a non-negative number:
        /// it clears _validValue, raises the IsValid change and throws an ArgumentException with a
        /// localized message, leaving the stored text unchanged. Accepted input is re-formatted
        /// before being stored and copied into the definition; for example, "2.50" in a culture
        /// using a dot becomes "2.5".
        /// </summary>
        public string QuestionValue
        {
            get { return _questionValue; }
            set
            {
                try
                {
                    double doubleValue = double.Parse(value, CultureInfo.CurrentCulture);
                    if (doubleValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        // None of the handlers below catches ArgumentException itself, so this
                        // exception leaves the setter carrying the negative-number message.
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    } 
                    
                    _validValue = true;
                    _raiseIsValidChange();

                    string strValue = doubleValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, strValue);

                    _updateQdefQuestionValue();
                }
                catch (ArgumentNullException)
                {
                    // Null input reaches here from double.Parse. Null, non-numeric and
                    // out-of-range input all map to the same numeric-value message.
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (FormatException)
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
            get { return _useLetters; }
            set
            {
                SetProperty(ref _useLetters, value);
                _updateQdefUseLetters();
            }
        }

        public int NumberOfChoices
        {
            get { return _numberOfChoices; }
            // Changes only the view-model count. setAnswersNumber is the path that also rebuilds
            // the rows and resizes the definition's answer list.
            set { SetProperty(ref _numberOfChoices, value); }
        }

        public bool AdvancedMode
        {
            get { return _advancedMode; }
            set
            {
                // Compares with the definition, not the field, so setting the value the definition
                // already holds does nothing even if the field differs.
                if (_questionDefinition.AdvancedMode == value) return;
                SetProperty(ref _advancedMode, value);
                setAdvancedMode();
            }
        }

        public bool PartialCredit
        {
            get { return _partialCredit; }
            set
            {
                // Same check against the definition as AdvancedMode; setPartialCredit repeats it
                // and does the actual work.
                if (_questionDefinition.AllowPartialCredit == value) return;
                SetProperty(ref _partialCredit, value);
                setPartialCredit();
            }
        }

        public bool IsValid
        {
            get
            {
                // All three must hold: the parsed value, the base class's _validTime and the
                // answer-row validation.
                return _validValue && _validTime && _validQuestionProps;
            }
        }
        public MAMCAnswersViewModel MCMAAnswersVM
        {
            get { return _mcMaAnswersViewModel; } 
        }
        public IEnumerable<MAMCAnswerViewModel> MCMAAnswers
        {
            get { return _mcMaAnswersViewModel.Answers; }
        }

        #endregion

        #region methods and events

        /// <summary>
        /// Loads every on-screen value from the definition. Fields are assigned directly and
        /// notifications are raised by hand, bypassing the setters that would write back.
        /// _preparingQuestion additionally silences any handler fired by the row rebuild.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            if (questionDefinition == null) return;

            _preparingQuestion = true;
            base.UpdateVMValues(questionDefinition, false);

            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);

            RaisePropertyChanged(() => QuestionValue);

            // An explicit reset discards the stored answers and forces the four-answer default
            // before the count and flags are read.
            if (resetAnswers) ResetQDefAnswers();

            // A definition with no answers is replaced by the four-answer default, whose mode flags
            // ResetQDefAnswers forces to their defaults; the flags are then copied either way.
            _numberOfChoices = _questionDefinition.Answers.Count;
            if (_numberOfChoices <= 0)
            {
                ResetQDefAnswers();
                _numberOfChoices = _questionDefinition.Answers.Count;
            }
            _advancedMode = _questionDefinition.AdvancedMode;
            RaisePropertyChanged(() => AdvancedMode);

            _partialCredit = _questionDefinition.AllowPartialCredit;
            RaisePropertyChanged(() => PartialCredit);

            _useLetters = _questionDefinition.UseLetters;
            RaisePropertyChanged(() => UseLetters);
            RaisePropertyChanged(() => NumberOfChoices);
            // Rows are rebuilt with a reset from the freshly copied count, label style and mode;
            // no MCMAAnswers notification is raised here.
            updateAnswerListVM(true, false);

            // In advanced mode the displayed penalty keeps its previous value instead of being
            // read from the definition.
            if (!_advancedMode)
            {
                _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
                RaisePropertyChanged(() => Penalty);
            }

            // Copies percent and correctness into the rows by position: the n-th row that is not
            // the "-1" row gets the n-th definition answer, stopping after _numberOfChoices rows.
            // For example, with 4 choices the first four such rows are filled from Answers[0] to
            // Answers[3].
            int index = 0;
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (answerVM.Key.CompareTo("-1") == 0) continue;
                if (index >= _numberOfChoices) break;

                answerVM.AMPercentValue = _questionDefinition.Answers[index].PercentValue.ToString(CultureInfo.CurrentCulture);
                answerVM.IsCorrect = _questionDefinition.Answers[index].IsCorrect;


                index++;
            }
            // Cleared only at the end, so every notification raised above was still treated as
            // loading.
            _preparingQuestion = false;
        }

        /// <summary>
        /// Passes the current label style, count and AdvancedMode to the rows view model and
        /// forwards resetAnswers unchanged. raisePropertyChange is false during loading.
        /// </summary>
        public void updateAnswerListVM(bool resetAnswers, bool raisePropertyChange=true)
        {
            _mcMaAnswersViewModel.setAnswers(_useLetters, _numberOfChoices, AdvancedMode, true, resetAnswers);
            if (raisePropertyChange) RaisePropertyChanged(() => MCMAAnswers);
        }

        /// <summary>
        /// Throws FormatException from int.Parse when the selection is not an integer. The rows are
        /// rebuilt before the definition is resized, because _updateQdefNumberOfChoices copies new
        /// definition answers from the rows past the old count.
        /// </summary>
        public void setAnswersNumber(string selectedAnswerNumber)
        {
            if (_preparingQuestion) return;
            NumberOfChoices = int.Parse(selectedAnswerNumber);
            updateAnswerListVM(false);
            RaisePropertyChanged(() => NumberOfChoices);

            _updateQdefNumberOfChoices();
            validateMCMAAnswers();
        }

        /// <summary>
        /// Called after a row's percent text changes. The definition answer is updated first, which
        /// also sets correctness from the percent, and then the rows are revalidated.
        /// </summary>
        public void updateMAMC_AMPercentValue(string answerKey)
        {
            if (_preparingQuestion) return;
            _updateQdefAMPercentValue(answerKey);
            validateMCMAAnswers();
            RaisePropertyChanged(() => _mcMaAnswersViewModel);
        }

        /// <summary>
        /// Runs after the AdvancedMode field has changed but before the definition has. The guard
        /// at the top compares the two, so the definition flag is written only after the rows are
        /// rebuilt and rescored.
        /// </summary>
        public void setAdvancedMode()
        {
            if (_preparingQuestion) return;
            if (_questionDefinition == null) return;
            if (AdvancedMode == _questionDefinition.AdvancedMode) return;
            updateAnswerListVM(false);
 
            // In advanced mode the correct rows share 100 percent; otherwise each correct row is
            // worth 100 and each wrong row 0.
            if (AdvancedMode) _updateMACorrectAnswerAM();
            else _updateMACorrectAnswerNotAM();

            validateMCMAAnswers();

            _updateQdefAdvancedMode();
            // Turning advanced mode on clears partial credit in both the field and the definition,
            // bypassing the PartialCredit setter.
            if (AdvancedMode && PartialCredit)
            {
                _partialCredit = false;// AdvancedMode and partial credit cannot be set both at the same time;
                _updateQdefPartialCredit();
                RaisePropertyChanged(() => PartialCredit);
            }

        }

        /// <summary>
        /// Writes the flag to the definition first, then rescores all rows by passing an empty key.
        /// With partial credit on, three correct rows each get 100/3, shown as 33.33; with it off,
        /// correct rows get 100 and wrong rows 0.
        /// </summary>
        public void setPartialCredit()
        {
            if (_preparingQuestion) return;
            if (_questionDefinition == null) return;
            if (PartialCredit == _questionDefinition.AllowPartialCredit) return;

            _updateQdefPartialCredit();
            
            if (PartialCredit) _updateMACorrectAnswerPC(string.Empty);
            else _updateMACorrectAnswerNotPC(string.Empty);

            // If advanced mode was on, it is switched off: rows are rebuilt with a reset, the
            // definition flag is cleared, and the penalty list and AdvancedMode are re-announced.
            if (_advancedMode && _partialCredit)
            {
                _advancedMode = false;
                updateAnswerListVM(true); // PartialCredit and AdvancedMode cannot be set both at the same time;
                _updateQdefAdvancedMode();

                RaisePropertyChanged(() => QuestionPenalties);
                RaisePropertyChanged(() => AdvancedMode);
            }
        }
        
        /// <summary>
        /// Goes through the Penalty setter, which strips the percent sign and already copies the
        /// value into the definition.
        /// </summary>
        public void setQuestionPenalty(string selectedPenalty)
        {
            if (_preparingQuestion) return;
            Penalty = selectedPenalty;
            _updateQdefPenalty();
        }

        /// <summary>
        /// Entry point when a row's correct box changes; ignored while loading and dispatched by
        /// the partial-credit setting.
        /// </summary>
        public void updateMACorrectAnswer(string answerKey)
        {
            if (_preparingQuestion) return;
            if (PartialCredit) _updateMACorrectAnswerPC(answerKey);
            else _updateMACorrectAnswerNotPC(answerKey);
        }

        /// <summary>
        /// An empty key rescores every enabled row and leaves updatedAnswerVM null, which makes
        /// _updateQdefRightAnswerNoPC rescore every definition answer. A non-empty key rescores
        /// only the row with that key, enabled or not, and passes it on. If no row has the key, the
        /// null path is taken as well.
        /// </summary>
        private void _updateMACorrectAnswerNotPC(string answerKey)
        {
            MAMCAnswerViewModel updatedAnswerVM = null;
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (String.IsNullOrEmpty(answerKey))
                {
                    if (!answerVM.Enabled) continue;
                    answerVM.doublePercentValue = answerVM.IsCorrect ? 100 : 0;
                    answerVM.AMPercentValue = answerVM.doublePercentValue.ToString(CultureInfo.CurrentCulture);
                }
                else if (answerVM.Key.CompareTo(answerKey) == 0)
                {
                        answerVM.doublePercentValue = answerVM.IsCorrect ? 100 : 0;
                        answerVM.AMPercentValue = answerVM.doublePercentValue.ToString(CultureInfo.CurrentCulture);
                        updatedAnswerVM = answerVM;
                        break;
                }
            }

            _updateQdefRightAnswerNoPC(updatedAnswerVM);
        }

        /// <summary>
        /// Shares 100 percent equally among the correct enabled rows: for example, 4 correct rows
        /// get 25 each, and wrong rows get 0. Only correct rows divide, so a count of 0 never
        /// reaches the division. The row matching answerKey is passed on so its definition answer
        /// can be synced; an empty key matches only a row whose key is empty.
        /// </summary>
        private void _updateMACorrectAnswerPC(string answerKey)
        {

            int correctCount = _countCorrectAnswers();

            MAMCAnswerViewModel updatedAnswerVM = null;
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (!answerVM.Enabled) continue;
                answerVM.doublePercentValue = answerVM.IsCorrect ? 100 / (double)correctCount : 0;
                // The shown text is rounded to two places, while doublePercentValue keeps the full
                // share.
                answerVM.AMPercentValue = Math.Round(answerVM.doublePercentValue,2).ToString(CultureInfo.CurrentCulture);
                if (answerVM.Key.CompareTo(answerKey) == 0)
                {
                    updatedAnswerVM = answerVM;
                }
            }

            _updateQdefRightAnswerPC(updatedAnswerVM, correctCount);
        }

        /// <summary>
        /// Same equal split as the partial-credit path, but no single answer is synced. The count
        /// of correct enabled rows is passed on so the definition gets the same shares.
        /// </summary>
        private void _updateMACorrectAnswerAM()
        {
            int correctCount = _countCorrectAnswers();
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (!answerVM.Enabled)continue;
                answerVM.doublePercentValue = answerVM.IsCorrect ? 100/(double)correctCount : 0;
                answerVM.AMPercentValue = Math.Round(answerVM.doublePercentValue,2).ToString(CultureInfo.CurrentCulture);
            }

            _updateQdefRightAnswerAM(correctCount);
        }

        /// <summary>
        /// Restores whole marks on the rows, then sets the definition's correct answers to 100.
        /// </summary>
        private void _updateMACorrectAnswerNotAM()
        {

            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (!answerVM.Enabled)continue;
                answerVM.doublePercentValue = answerVM.IsCorrect ? 100 : 0;
                answerVM.AMPercentValue = Math.Round(answerVM.doublePercentValue,2).ToString(CultureInfo.CurrentCulture);
            }
            _updateQdefRightAnswerNotAM();
        }

        /// <summary>
        /// Disabled rows are not counted, so they never dilute the shares computed from this count.
        /// </summary>
        private int _countCorrectAnswers()
        {
            int correctAnswers = 0;
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (!answerVM.Enabled) continue;
                if(answerVM.IsCorrect)correctAnswers++;
            }

            return correctAnswers;

        }

        /// <summary>
        /// Concatenates the Value of every enabled correct row in row order; for example, correct
        /// rows with values A and C give "AC". Returns an empty string when no row is correct.
        /// </summary>
        public string getMCMARightAnswersString()
        {
            string rightAnswersStr = string.Empty;
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if (!answerVM.Enabled) continue;
                rightAnswersStr += answerVM.IsCorrect ? answerVM.Value : string.Empty;

            }
            return rightAnswersStr;
        }

        /// <summary>
        /// Stores the rows view model's verdict and re-announces IsValid.
        /// </summary>
        public void validateMCMAAnswers()
        {
            _validQuestionProps = _mcMaAnswersViewModel.validateAnswers();
            _raiseIsValidChange();
        }

        #endregion

        #region updating q_def events
        
        /// <summary>
        /// Replaces the definition's answers with four new ones labelled from
        /// InverseQuestionPossibleAnswers keys 1 to 4, with InternalIds "0" to "3", none correct
        /// and all at 0 percent. It also forces the mode flags and letter labels back to their
        /// defaults. Only the definition and _numberOfChoices change here; UpdateVMValues copies
        /// the flags into the other fields afterwards.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new List<FlowAnswer>();
            _numberOfChoices = 4;//Default value

            _questionDefinition.AdvancedMode = false; // forcing default mode
            _questionDefinition.AllowPartialCredit = false; // forcing default mode
            _questionDefinition.UseLetters = true;
            
            for (var i = 0; i < _numberOfChoices; i++)
            {
                string ans = EnumerationUtils.InverseQuestionPossibleAnswers[i + 1];
                var fAnswer = new FlowAnswer {DisplayValue = ans, Answer = ans, InternalId = i.ToString(), IsCorrect = false, PercentValue = 0};
                _questionDefinition.Answers.Add(fAnswer);
            }

            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Relabels every stored answer and then reloads the whole view model from the definition.
        /// Switching to letters parses the stored answer as an integer and looks it up in
        /// InverseQuestionPossibleAnswers; switching to numbers looks the stored text up in
        /// QuestionPossibleAnswers. Each stored answer must therefore be in the previous setting's
        /// form, or the parse or lookup throws.
        /// </summary>
        private void _updateQdefUseLetters()
        {
            if (_preparingQuestion) return;
            if (_questionDefinition.UseLetters == UseLetters) return;


            _questionDefinition.UseLetters = UseLetters;

            foreach (FlowAnswer fAnswer in _questionDefinition.Answers) 
            {
                var newAnswerValue = UseLetters ? 
                    EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(fAnswer.Answer)] 
                    : EnumerationUtils.QuestionPossibleAnswers[fAnswer.Answer].ToString();
                
                // Answer and DisplayValue are kept equal.
                fAnswer.Answer = fAnswer.DisplayValue = newAnswerValue;
            }


            // Reloading rebuilds the rows with the new labels; it runs with _preparingQuestion
            // set, so it writes nothing back.
            UpdateVMValues(_questionDefinition);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        private void _updateQdefPenalty()
        {
            if (_preparingQuestion) return;
            // Throws FormatException if the stored penalty text is not a number in the current
            // culture.
            _questionDefinition.Penalty = Double.Parse(_penalty, CultureInfo.CurrentCulture);
            _mainController.SetNotSaved();
        }

        private void _updateQdefAdvancedMode()
        {
            if (_preparingQuestion) return;
            _questionDefinition.AdvancedMode = AdvancedMode;
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Brings the definition's answer list to NumberOfChoices. When growing, it skips the "-1"
        /// row and the first oldNumChoices rows already present, then appends each later enabled
        /// row with an InternalId from its position, its correctness and its parsed percent; the
        /// stored answer is the row's Value with letters and its Key otherwise. When shrinking, it
        /// removes from the end: going from 6 to 4 removes Answers[5] and then Answers[4].
        /// </summary>
        private void _updateQdefNumberOfChoices()
        {
            if (_preparingQuestion) return;

            FlowAnswer fAnswer;

            int oldNumChoices = _questionDefinition.Answers.Count;
            int diffChoices = NumberOfChoices - oldNumChoices;

            if (diffChoices > 0)
            {
                int index = 0;
                foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
                {
                    if (answerVM.Key.CompareTo("-1") == 0) continue;
                    if (index < oldNumChoices)
                    {
                        index++;
                        continue;
                    }
                    else
                    {
                        if (answerVM.Enabled)
                        {
                            // Parsing the row's percent text throws FormatException if it is not a
                            // number.
                            fAnswer = new FlowAnswer
                                          {
                                              DisplayValue = answerVM.Value,
                                              Answer =  _questionDefinition.UseLetters ? answerVM.Value : answerVM.Key,
                                              InternalId = index.ToString(),
                                              IsCorrect = answerVM.IsCorrect,
                                              PercentValue = double.Parse(answerVM.AMPercentValue,CultureInfo.CurrentCulture),
                                              CreatedTime = DateTime.Now
                                          };

                            _questionDefinition.Answers.Add(fAnswer);
                        }

                        if (index >= NumberOfChoices) break;
                        index++;
                    }
                }

            }
            else if (diffChoices < 0)
            {
                for (int index = oldNumChoices; index > NumberOfChoices; index--)
                {
                    _questionDefinition.Answers.Remove(_questionDefinition.Answers[index - 1]);
                }
            }

            _mainController.SetNotSaved();
        }

        private void _updateQdefPartialCredit()
        {
            if (_preparingQuestion) return;
            _questionDefinition.AllowPartialCredit = PartialCredit;
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// Called only after QuestionValue has validated and re-formatted the text, so this parse
        /// reads back the same number.
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            if (_preparingQuestion) return;
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        /// <summary>
        /// With a row given, only the definition answer with the same InternalId is touched, and
        /// only if its correctness differs: it is flipped to match and set to 100 or 0. Without a
        /// row, every definition answer is rescored to 100 or 0 from its own stored correctness.
        /// </summary>
        private void _updateQdefRightAnswerNoPC(MAMCAnswerViewModel answerVM)
        {
            if (_preparingQuestion) return;



            if (answerVM != null)
            {
                foreach (FlowAnswer fAnswer in _questionDefinition.Answers)
                {
                    if(fAnswer.InternalId.CompareTo(answerVM.InternalId) != 0) continue;
                    if (answerVM.IsCorrect == fAnswer.IsCorrect) break;
                    fAnswer.IsCorrect = !fAnswer.IsCorrect;
                    fAnswer.PercentValue = fAnswer.IsCorrect ? 100 : 0;
                    
                    _parent.RefreshPreviewedQuestionOnList();
                    _mainController.SetNotSaved();

                    break;
                }
                
            }
            else
            {
                foreach (FlowAnswer fAnswer in _questionDefinition.Answers)
                {
                    fAnswer.PercentValue = fAnswer.IsCorrect ? 100 : 0;
                }
                _parent.RefreshPreviewedQuestionOnList();
                _mainController.SetNotSaved();
            }
        }

        /// <summary>
        /// The matching answer first takes the row's correctness and its share; then every correct
        /// answer, the matching one included, is set to 100 divided by correctCount. Other wrong
        /// answers keep their stored percent. The preview refresh and unsaved mark happen only if
        /// an answer was matched or any answer is correct.
        /// </summary>
        private void _updateQdefRightAnswerPC(MAMCAnswerViewModel answerVM,int correctCount)
        {
            if (_preparingQuestion) return;

            bool raiseChange = false;
            foreach (FlowAnswer fAnswer in _questionDefinition.Answers)
            {
                if (answerVM != null && fAnswer.InternalId.CompareTo(answerVM.InternalId) == 0)
                {

                    if (fAnswer.IsCorrect != answerVM.IsCorrect)
                    {
                        fAnswer.IsCorrect = !fAnswer.IsCorrect;
                    }
                    fAnswer.PercentValue = fAnswer.IsCorrect ? 100 / (double)correctCount : 0;
                    raiseChange = true;

                }
                if (fAnswer.IsCorrect)
                {
                    fAnswer.PercentValue = 100 / (double)correctCount;
                    raiseChange = true;
                }
            }
            if (raiseChange)
            {
                _parent.RefreshPreviewedQuestionOnList();
                _mainController.SetNotSaved();
            }
        }

        /// <summary>
        /// Sets each correct answer to the equal share. Wrong answers keep their stored percent,
        /// and nothing is refreshed when no answer is correct.
        /// </summary>
        private void _updateQdefRightAnswerAM(int correctCount)
        {
            if (_preparingQuestion) return;


            bool raiseChange = false;
            foreach (FlowAnswer fAnswer in _questionDefinition.Answers)
            {
                if (fAnswer.IsCorrect)
                {
                    fAnswer.PercentValue = 100/(double)correctCount;
                    raiseChange = true;
                }
            }
            if (raiseChange)
            {
                _parent.RefreshPreviewedQuestionOnList();
                _mainController.SetNotSaved();
            }
        }
        /// <summary>
        /// Sets each correct answer to 100; wrong answers keep their stored percent.
        /// </summary>
        private void _updateQdefRightAnswerNotAM()
        {
            if (_preparingQuestion) return;

            bool raiseChange = false;
            foreach (FlowAnswer fAnswer in _questionDefinition.Answers)
            {
                if (fAnswer.IsCorrect)
                {
                    fAnswer.PercentValue = 100;
                    raiseChange = true;
                }
            }
            if (raiseChange)
            {
                _parent.RefreshPreviewedQuestionOnList();
                _mainController.SetNotSaved();
            }
        }

        /// <summary>
        /// Finds the row by key, then the definition answer by that row's InternalId. An unchanged
        /// percent stops there; otherwise the new percent is stored and correctness follows it on
        /// both sides, so "25" marks the answer correct and "0" or a negative value marks it wrong.
        /// Percent text that does not parse throws FormatException.
        /// </summary>
        private void _updateQdefAMPercentValue(string answerKey)
        {
            if (_preparingQuestion) return;
            MAMCAnswerViewModel selectedAnswerVM = null;
            foreach (MAMCAnswerViewModel answerVM in _mcMaAnswersViewModel.Answers)
            {
                if(answerVM.Key.CompareTo(answerKey) != 0) continue;
                selectedAnswerVM = answerVM;
                break;
            }

            if (selectedAnswerVM != null)
            {
                foreach (FlowAnswer fAnswer in _questionDefinition.Answers)
                {
                    if (fAnswer.InternalId.CompareTo(selectedAnswerVM.InternalId) != 0) continue;
                    if (fAnswer.PercentValue == Double.Parse(selectedAnswerVM.AMPercentValue,CultureInfo.CurrentCulture)) break;
                    fAnswer.PercentValue = Double.Parse(selectedAnswerVM.AMPercentValue, CultureInfo.CurrentCulture);
                    fAnswer.IsCorrect = fAnswer.PercentValue > 0;
                    selectedAnswerVM.IsCorrect = fAnswer.PercentValue > 0;
                    _parent.RefreshPreviewedQuestionOnList();
                    _mainController.SetNotSaved();
                    break;
                }
            }
        }

        #endregion
        #region localization strings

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

        private string textValue;
        private string textPenalty;
        private string textUseLetters;
        private string textAnswer;
        private string textNumberOfChoices;
        private string textAdvancedMode;
        private string textPartialCredit;

        /// <summary>
        /// A language change reloads all label texts, with notifications.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Base texts are loaded first, then this class's labels from the resource manager rm.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange=false)
        {
            base.ChangeStringsLocalization(silentChange);

            TextValue = rm.GetString("main_qprops_value");
            TextPenalty = rm.GetString("main_qprops_penalty");
            TextUseLetters = rm.GetString("main_qprops_use_letters");
            TextAnswer = rm.GetString("main_qprops_answer");
            TextNumberOfChoices = rm.GetString("main_qprops_num_choices");
            TextAdvancedMode = rm.GetString("main_qprops_advanced_mode");
            TextPartialCredit = rm.GetString("main_qprops_partial_credit");

        }

        #endregion
    }
}
