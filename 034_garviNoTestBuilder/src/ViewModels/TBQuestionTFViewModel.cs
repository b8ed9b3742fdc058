/*
 * Edits a true/false question. It mirrors a FlowQuestionDefinition's value, penalty, answer
 * labelling and correct answer as bindable properties, and writes each user change straight back
 * into that definition. UpdateVMValues must run first, because it sets the shared
 * _questionDefinition that every setter and _updateQdef helper writes into. After each write, the
 * parent's preview list is refreshed and the test is marked unsaved through the static controller.
 * The correct answer is kept both as a localized label and as _tFCorrectAnswerId, which is matched
 * against the answers' InternalIds "1" and "2".
 */
using garviNo.FlowUtils.Services;
using FlowDomain;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBQuestionTFViewModel : TBQuestionViewModel
    {
        #region Private Variables

        /// <summary>
        /// 0 means no correct answer, 1 means True and 2 means False. It is compared as text with
        /// each answer's InternalId when the answers are written back.
        /// </summary>
        private int                 _tFCorrectAnswerId;
        /// <summary>
        /// Maps localized answer labels to their ids. It is rebuilt on each localization, so the
        /// keys follow the current language.
        /// </summary>
        private Dictionary<string, int> _questionPossibleAnswersTF;
        
        #endregion
        #region Specific Fields

        /// <summary>
        /// Replaced during construction: localization runs _updateTFAnswer with id 0, so this text
        /// gives way to the localized none label.
        /// </summary>
        private string                          _tFCorrectAnswer        = "True";
        /// <summary>
        /// Stored without the percent sign; the Penalty getter appends it, and the setter strips a
        /// trailing percent sign from a written-back display value.
        /// </summary>
        private string                          _penalty                = "0";
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        /// <summary>
        /// Cleared when QuestionValue text fails to parse or is negative. IsValid combines it with
        /// the base time flag.
        /// </summary>
        private bool                            _validValue             = true;
        /// <summary>
        /// Holds the current-culture text of the last accepted number, so the bound field shows the
        /// normalized form.
        /// </summary>
        private string                          _questionValue          = "1";
        /// <summary>
        /// True labels the answers A/B and false labels them 1/2; see _updateQdefUseLetters.
        /// </summary>
        private bool                            _useLetters             = true;

        #endregion
        #region Language-accesible Strings

        private string textValue       = string.Empty;
        private string textPenalty     = string.Empty;
        private string textUseLetters  = string.Empty;
        private string textAnswer = string.Empty;

        #endregion
        #region Constructor

        public TBQuestionTFViewModel(TBMainContainerViewModel parent) : base(parent)
        {
            // The base constructors already reach this override through virtual dispatch. Silent
            // mode keeps all these calls away from the domain answers, because no definition has
            // been loaded yet.
            ChangeStringsLocalization(true);
        }
        #endregion

        #region Specific VMGetters and VMSetters

        public string TFCorrectAnswer
        {
            get { return _tFCorrectAnswer; }
            // Only changes the label. The domain answers change through setTFCorrectAnswer, which
            // also sets the id.
            set { SetProperty(ref _tFCorrectAnswer, value); }
        }
        public string Penalty
        {
            // Example: a stored "25" is shown as "25%".
            get { return _penalty + "%"; }
            set
            {
                SetProperty(ref _penalty, value != null ? value.TrimEnd('%') : value);
                _updateQdefPenalty();
            }
        }
        /// <summary>
        /// Questions Penalties are all the score penalties that a question can have. Values are % between 0 and 100. 
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    // Yields the shared penalty entries one at a time, as the consumer enumerates.
                    foreach (KeyValuePair<string, int> penalty in _questionPenalties)
                    {
                        yield return penalty;
                    }
                }
            }
        }
        public string QuestionValue
        {
            get { return _questionValue; }
            set
            {
                      
                try
                {
                    // Parsing uses the current culture, so "2,5" is 2.5 under a comma-decimal
                    // culture. Null, non-numeric and out-of-range text land in the catch blocks
                    // below.
                    Double dValue = Double.Parse(value, CultureInfo.CurrentCulture);

                    // The flag is cleared and the parent revalidated before the throw, so the form
                    // shows the error state even though the binding receives an exception.
                    if (dValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));

                    }
                    _validValue = true;
                    _raiseIsValidChange();


                    // Round-tripping through double normalizes the text before it is stored and
                    // pushed to the definition. For example, "01.50" becomes "1.5" under an en-US
                    // culture.
                    string newvalue = dValue.ToString(CultureInfo.CurrentCulture);
                    
                    SetProperty(ref _questionValue, newvalue);
                    _updateQdefQuestionValue();

                }
                catch (ArgumentNullException)
                {
                    // Each parse failure clears the flag and rethrows as an ArgumentException with
                    // a localized message, leaving _questionValue unchanged.
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(TBViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(TBViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(TBViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
            }
        }
        public bool UseLetters
        {
            get { return _useLetters; }
            set
            {
                SetProperty(ref _useLetters, value);
                // Writing back relabels both answers and then reloads every view value from the
                // definition.
                _updateQdefUseLetters();
            }
        }
        /// <summary>
        /// PossibleAnswers are all the possible answers in this question that the user can choose.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleAnswersTF
        {
            get
            {
                lock (QuestionPossibleAnswersTF)
                {
                    foreach (KeyValuePair<string, int> pair in _questionPossibleAnswersTF)
                    {
                        yield return pair;
                    }
                }
            }
        }
        public new bool IsValid
        {
            get
            {
                // Hides the base IsValid, so both the time check and the value check must pass.
                return (_validTime && _validValue);
            }
            
        }
        #endregion

        #region Specific Methods: Getters, Setters & Updaters
        public new void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            // A null definition leaves every field as it was.
            if (questionDefinition == null) return;
			
            // The base call stores the definition in _questionDefinition, which every following
            // line reads.
            base.UpdateVMValues(questionDefinition);

            double penalty = _questionDefinition.Penalty;
            // Fields are assigned directly instead of through the setters, so loading a question
            // neither writes back nor marks the test unsaved. Change notifications are raised by
            // hand.
            _penalty = penalty.ToString(CultureInfo.CurrentCulture);
            
            RaisePropertyChanged("Penalty");

            Double modelvalue = _questionDefinition.Value;
            _questionValue = modelvalue.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");
            // A value loaded from the model counts as valid, even if an earlier typed value
            // failed.
            _validValue = true;

            if (resetAnswers)
            {
                // The reset happens before the correct answer is read, so a reset question always
                // ends with id 0 and the none label.
                ResetQDefAnswers();
            }

            _useLetters = _questionDefinition.UseLetters;
            RaisePropertyChanged("UseLetters");

            string strCorrectAnswer = string.Empty;

            // If several answers are marked correct, the last one wins.
            foreach (var answer in _questionDefinition.Answers)
            {
                if (answer.IsCorrect == false)
                {
                    continue;
                }

                strCorrectAnswer = answer.Answer;
            }

            // Matching is on the Answer text. "1" or "A" is True under either labelling. Any other
            // non-blank text, such as "B" or "2", is taken as False.
            if (strCorrectAnswer == null || string.IsNullOrWhiteSpace(strCorrectAnswer))
            {
                TFCorrectAnswer   = TBViewModel.rm.GetString("main_qprops_answer_none");
                _tFCorrectAnswerId = 0;
            }
            else if(strCorrectAnswer.CompareTo("1") == 0 || strCorrectAnswer.CompareTo("A") == 0) {
                TFCorrectAnswer = TBViewModel.rm.GetString("main_qprops_answer_true");
                _tFCorrectAnswerId = 1;
            }
            else
            {
                TFCorrectAnswer = TBViewModel.rm.GetString("main_qprops_answer_false");
                _tFCorrectAnswerId = 2;
            }
        }

        public void setQuestionPenalty(string selectedPenalty)
        {
            // Goes through the Penalty setter, so a trailing percent sign is stripped and the
            // definition is updated.
            Penalty = selectedPenalty;
        }
        public void setTFCorrectAnswer(string selectedCorrectAnswerStr)
        {
            TFCorrectAnswer = selectedCorrectAnswerStr;
            int selectedCorrectAnswerValue = -1;
            // TryGetValue sets the out value to 0 when the label is missing. An unknown label
            // therefore yields id 0, and _updateQdefCorrectAnswer then marks no answer correct.
            _questionPossibleAnswersTF.TryGetValue(selectedCorrectAnswerStr, out selectedCorrectAnswerValue);
            _setTFCorrectAnswer(selectedCorrectAnswerStr, selectedCorrectAnswerValue);
        }

        private void _setTFCorrectAnswer(string selectedCorrectAnswerKey, int answerValue)
        {
            TFCorrectAnswer = selectedCorrectAnswerKey;
            _tFCorrectAnswerId = answerValue;
            _updateQdefCorrectAnswer();
        }

        public override void ResetQDefAnswers()
        {
            // Rebuilds exactly two answers in a fixed order, True first. _updateQdefUseLetters
            // relies on this order by index. Both answers start incorrect at 0 percent.
            _questionDefinition.Answers = new List<FlowAnswer>();
            _questionDefinition.UseLetters = true;
            FlowAnswer answer = new FlowAnswer();
            
            answer.DisplayValue = TBViewModel.rm.GetString("main_qprops_answer_true");
            answer.Answer = "A";
            answer.InternalId = "1";
            answer.IsCorrect = false;
            answer.PercentValue = 0;
            _questionDefinition.Answers.Add(answer);

            answer = new FlowAnswer();
            
            answer.DisplayValue = TBViewModel.rm.GetString("main_qprops_answer_false");
            answer.Answer = "B";
            answer.InternalId = "2";
            answer.IsCorrect = false;
            answer.PercentValue = 0;
            _questionDefinition.Answers.Add(answer);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        private void _updateQdefUseLetters()
        {
            _questionDefinition.UseLetters = UseLetters;
            // Assumes Answers holds True at index 0 and False at index 1, as ResetQDefAnswers
            // builds them.
            _questionDefinition.Answers[0].Answer = _questionDefinition.UseLetters ? "A" : "1";
            _questionDefinition.Answers[1].Answer = _questionDefinition.UseLetters ? "B" : "2";
            // Calls this class's UpdateVMValues without a reset, so the properties are reloaded
            // from the relabeled definition.
            UpdateVMValues(_questionDefinition);
            _mainController.SetNotSaved();
        }
        private void _updateQdefPenalty()
        {
            // Parses the percent-free text with the current culture, matching how UpdateVMValues
            // formatted it.
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
            _mainController.SetNotSaved();
        }
        private void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }
        private void _updateQdefCorrectAnswer()
        {
            foreach (var answer in _questionDefinition.Answers)
            {
                // With id 1 or 2, exactly one answer gets full credit. With id 0 nothing matches,
                // so every answer gets 0 percent.
                if (answer.InternalId.CompareTo(_tFCorrectAnswerId.ToString()) == 0)
                {
                    answer.IsCorrect = true;
                    answer.PercentValue = 100;
                }
                else
                {
                    answer.IsCorrect = false;
                    answer.PercentValue = 0;
                }
            }
            _parent.RefreshPreviewedQuestionOnList();
			_mainController.SetNotSaved();
		}
        #endregion

        #region Language-accesible strings getters and setters
        public string TextValue
        {
            get { return textValue; }

            set
            {
                SetProperty(ref textValue, value);
            }
        }

        public string TextPenalty
        {
            get { return textPenalty; }

            set
            {
                SetProperty(ref textPenalty, value);
            }
        }

        public string TextUseLetters
        {
            get { return textUseLetters; }

            set
            {
                SetProperty(ref textUseLetters, value);
            }
        }

        public string TextAnswer
        {
            get { return textAnswer; }

            set
            {
                SetProperty(ref textAnswer, value);
            }
        }
        #endregion

        #region Language-refreshing methods
        private void _updatePossibleAnswersTFStrings()
        {
            // Builds a new dictionary on each call. Add would throw if two entries localized to
            // the same text.
            _questionPossibleAnswersTF = new Dictionary<string, int>();
            foreach (var questionType in EnumerationUtils.QuestionPossibleAnswersTF)
            {
                // Each enumeration key is looked up as a main_qprops_answer_ resource, so the
                // combo box shows translated labels while keeping the numeric ids.
                string questionTypeName = TBViewModel.rm.GetString("main_qprops_answer_" + questionType.Key);
                int questionTypeValue = questionType.Value;
                _questionPossibleAnswersTF.Add(questionTypeName, questionTypeValue);
            }

            RaisePropertyChanged("QuestionPossibleAnswersTF");
        }

        private void _updateTFAnswer()
        {

            // Re-derives the label from the id so the selected answer follows a language change.
            // Any id other than 0 or 1 shows False.
            string stringCorrAnswer = _tFCorrectAnswerId == 0 ? "main_qprops_answer_none" :
                                      _tFCorrectAnswerId == 1 ? "main_qprops_answer_true" :
                                                                "main_qprops_answer_false" ;

            TFCorrectAnswer = TBViewModel.rm.GetString(stringCorrAnswer);
        }

        private void _updateQdefAnswerStrings()
        {

            foreach (var answer in _questionDefinition.Answers)
            {
                // Any InternalId other than "1" gets the False label.
                string newValue = answer.InternalId == "1" ? "main_qprops_answer_true" : "main_qprops_answer_false";
                answer.DisplayValue = TBViewModel.rm.GetString(newValue);
            }
        }

        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            // Runs non-silent, so the domain answers' display values are relabeled too.
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // The base refreshes the shared labels and the question type list first.
            base.ChangeStringsLocalization(silentChange);

            // Region: Labels
            TextValue         = TBViewModel.rm.GetString("main_qprops_value");
            TextPenalty       = TBViewModel.rm.GetString("main_qprops_penalty");
            TextUseLetters    = TBViewModel.rm.GetString("main_qprops_use_letters");
            TextAnswer        = TBViewModel.rm.GetString("main_qprops_answer");

            // Region: Combo Box strings
            _updatePossibleAnswersTFStrings();

            // Region: Values of some fields with their own values and therefore string.

            _updateTFAnswer();

            // Region: Edge case: The only String from the domain model to update is the Label for each answer (Only True/False)
            if (silentChange)
            {
                // Don't update answers on first string localization iteration
                return;
            }
            // Changes the stored answers' DisplayValue, so a language switch alters the definition
            // itself, not only the view.
            _updateQdefAnswerStrings();
        }
        #endregion
    }
}
