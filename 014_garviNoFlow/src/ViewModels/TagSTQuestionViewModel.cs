/*
 * Binds a short-text question's editor fields to a FlowQuestionDefinition, where any of several
 * typed answers counts as correct. The penalty and value setters validate, normalize and write
 * straight into the definition, as in the numeric question's view model. Answers are held twice:
 * as KeyValueViewModel items in _sTAnswers for display, and as FlowAnswer entries in the
 * definition. Adding an answer appends to both, while removing one edits the display list and
 * rebuilds the definition's answers from it. UpdateVMValues loads a definition into the backing
 * fields and the answer list, raising change notifications directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FlowDomain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;

namespace garviNo.Flow.ViewModels {
    /// <summary>
    /// The TagSTQuestionViewModel provides the data members used by the TagEditorControl binding for STQuestions
    /// </summary>
    public class TagSTQuestionViewModel : TagQuestionViewModel {

        #region Constants
        

        #endregion Constants

        #region Private Data Members
        /// <summary>
        /// Penalty text without the percent sign; the getter adds it.
        /// </summary>
        private string _penalty = "0";
        /// <summary>
        /// Penalty choices yielded by QuestionPenalties.
        /// </summary>
        public IEnumerable<KeyValuePair<String, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        /// <summary>
        /// Cleared when QuestionValue gets bad input; read by IsValid.
        /// </summary>
        private bool _validValue = true;
        private string _questionValue = "1";
        /// <summary>
        /// Display list of accepted answers, with key and value both set to the answer text; kept
        /// in step with the definition's Answers.
        /// </summary>
        List<KeyValueViewModel> _sTAnswers = new List<KeyValueViewModel>();
        /// <summary>
        /// Text being typed for a new answer; AddTextAnswer consumes it and then clears it.
        /// </summary>
        String _sTCorrectAnswer = String.Empty;
        #endregion Private Data Members

        #region Public Data Members
        /// <summary>
        /// Localized labels set by ChangeStringsLocalization.
        /// </summary>
        private string textValue, textPenalty, textAnswer;

        #endregion Public Data Members

        #region Public Properties
        public String Penalty {
            // The setter expects bare numeric text such as "10", which then reads back as "10%"
            // and is stored as 10 in the definition.
            get { return _penalty + "%"; }
            set {
                SetProperty("Penalty", ref _penalty, value);
                _updateQdefPenalty();
            }
        }
        
        public IEnumerable<KeyValuePair<String, int>> QuestionPenalties {
            get {
                lock (QuestionPenalties) {
                    foreach (KeyValuePair<String, int> penalty in _questionPenalties) 
                        yield return penalty;
                }
            }
        }
                /// <summary>
        /// Handles the Value data member
        /// </summary>
        public String QuestionValue {
            get { return _questionValue; }
            set {
                try {
                    // Negative values throw with the numbers message, which the catches below do
                    // not intercept. Null, unparsable or overflowing text clears _validValue and
                    // throws the validation message. Valid input is normalized, so "03" becomes
                    // "3".
                    Double newQValue = Double.Parse(value, CultureInfo.CurrentCulture);
                    if (newQValue < 0) {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    else {
                        _validValue = true;
                        _raiseIsValidChange();
                    }
                    String newQStr = newQValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty("QuestionValue", ref _questionValue, newQStr);
                    _updateQdefQuestionValue();
                }
                catch (ArgumentNullException) {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (FormatException) {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (OverflowException) {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
            }
        }

        public bool IsValid {
            get {
                // Answers add no flag, so an empty answer list still counts as valid.
                bool retVal = (_validValue && _validTime && _validTitle);
                return retVal;
            }
        }

        /// <summary>
        /// No validation here; AddTextAnswer normalizes the text when it is added.
        /// </summary>
        public String STCorrectAnswer {
            get { return _sTCorrectAnswer; }
            set {
                SetProperty("STCorrectAnswer", ref _sTCorrectAnswer, value);
            }
        }

        /// <summary>
        /// Handles the Answers data member
        /// </summary>
        public IEnumerable<KeyValueViewModel> STAnswers {
            // Yields from the current list; on reload the list is replaced rather than cleared, so
            // the property change is raised to make bindings enumerate again.
            get {
                lock (STAnswers) {
                    foreach (KeyValueViewModel sTAnswer in _sTAnswers)
                        yield return sTAnswer;
                }
            }
        }

        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TagSTQuestionViewModel(TagEditorViewModel parent)
            : base(parent) {
            // Sets the labels silently.
            ChangeStringsLocalization(true);
        }
        #endregion Constructors

        #region Start / Finish / Init / Close / Dispose

        #endregion Start / Finish / Init / Close / Dispose

        #region Public Interface     

        /// <summary>
        /// Update the question values of this view model.  Calls the base (TagQuestionViewModel) to handle
        /// the updating of its data.
        /// </summary>
        /// <param name="questionDefinition">The saved question definition to update the vm from.</param>
        /// <param name="resetAnswers">Controls whether we should reset the Answers of the FlowQuestionDefinition this model is tracking.</param>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false) {
            // A null definition changes nothing.
            if (questionDefinition == null)
                return;

            base.UpdateVMValues(questionDefinition);

            // With resetAnswers, the definition's answers are emptied first, so the list rebuilt
            // below is empty too.
            if (resetAnswers)
                ResetQDefAnswers();

            // Handle the STQuestion specific data:
            _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
            base.RaisePropertyChanged("Penalty");
            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            base.RaisePropertyChanged("QuestionValue");
            // The answers!
            _sTAnswers = new List<KeyValueViewModel>();
            foreach (FlowAnswer answer in _questionDefinition.Answers) {
                _sTAnswers.Add(new KeyValueViewModel(answer.Answer, answer.Answer));
            }
            base.RaisePropertyChanged("STAnswers");
        }

        public void setQuestionPenalty(String selectedPenalty) {
            Penalty = selectedPenalty;
        }

        /// <summary>
        /// Called when adding a text answer.
        /// </summary>
        public void AddTextAnswer() {
            // Blank input adds nothing.
            if (String.IsNullOrWhiteSpace(STCorrectAnswer))
                return;

            // Upper-casing happens before trimming, so "  paris " becomes "PARIS".
            STCorrectAnswer = STCorrectAnswer.ToUpper().Trim();
            KeyValueViewModel newKeyValue = new KeyValueViewModel(STCorrectAnswer, STCorrectAnswer);
            // Duplicates are checked on the normalized key, so typing "Paris" after "PARIS" adds
            // nothing.
            bool exists = _sTAnswers.Any(keyValueViewModel => keyValueViewModel.Key.CompareTo(STCorrectAnswer) == 0);

            if (!exists) {
                _sTAnswers.Add(newKeyValue);
                base.RaisePropertyChanged("STAnswers");
                _updateQdefAddAnswer();
            }

            // The input is cleared whether or not an answer was added.
            STCorrectAnswer = String.Empty;
        }

        /// <summary>
        /// Called when removing an answer.  Run through our list of answers and remove the answer that matches
        /// the answer specified.
        /// </summary>
        /// <param name="answerToRemove"></param>
        public void RemoveTextAnswer(String answerToRemove) {
            // Only the first answer whose Value matches is removed; the break ends the loop right
            // away, since the list cannot change under an active foreach.
            foreach (KeyValueViewModel keyValueVM in _sTAnswers) {
                if (keyValueVM.Value.CompareTo(answerToRemove) != 0)
                    continue;
                _sTAnswers.Remove(keyValueVM);
                break;
            }

            // Raised and rebuilt even when nothing matched.
            base.RaisePropertyChanged("STAnswers");
            _updateQdefRemoveAnswer();
        }

        /// <summary>
        /// Clears only the display list; the definition's answers are untouched.
        /// </summary>
        public void resetSTAnswers() {
            _sTAnswers = new List<KeyValueViewModel>();
            base.RaisePropertyChanged("STAnswers");
        }

        public override void ResetQDefAnswers() {
            // Clears only the definition's answers; the display list is untouched.
            _questionDefinition.Answers = new List<FlowAnswer>();
        }

        #endregion Public Interface

        #region Private Interface

        /// <summary>
        /// Update the QuestionDefinition property (after the Penalty was changed)
        /// </summary>
        private void _updateQdefPenalty() {
            _questionDefinition.Penalty = Double.Parse(_penalty, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Update the QuestionDefinition property (after the QuestionValue was changed)
        /// </summary>
        private void _updateQdefQuestionValue() {
            _questionDefinition.Value = Double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Update the QuestionDefinition property (after a answer was added)
        /// </summary>
        private void _updateQdefAddAnswer() {

            FlowAnswer newAnswer = new FlowAnswer();
            // Takes the last display item, so it must run right after that item is appended; with
            // two stored answers, the new one gets InternalId "3".
            newAnswer.DisplayValue = _sTAnswers[_sTAnswers.Count-1].Value;
            newAnswer.Answer = _sTAnswers[_sTAnswers.Count-1].Value;
            newAnswer.InternalId = (_questionDefinition.Answers.Count + 1).ToString();
            newAnswer.IsCorrect = true;
            // Every answer is marked correct at full credit.
            newAnswer.PercentValue = 100;
            _questionDefinition.Answers.Add(newAnswer);
        }

        /// <summary>
        /// Update the QuestionDefinition property (after a answer was remove)
        /// </summary>
        private void _updateQdefRemoveAnswer() {
            // Rebuilds from scratch so ids stay consecutive: removing B from A, B, C with ids 1,
            // 2, 3 leaves A as 1 and C as 2.
            _questionDefinition.Answers = new List<FlowAnswer>();
            foreach (KeyValueViewModel answer in _sTAnswers) {
                FlowAnswer newAnswer = new FlowAnswer();
                newAnswer.DisplayValue = answer.Value;
                newAnswer.Answer = answer.Value;
                newAnswer.InternalId = (_questionDefinition.Answers.Count + 1).ToString();
                newAnswer.IsCorrect = true;
                newAnswer.PercentValue = 100;
                _questionDefinition.Answers.Add(newAnswer);
            }
        }
        #endregion Private Interface

        public string TextValue {
            get { return textValue; }
            set {
                SetProperty("TextValue", ref textValue, value);
            }
        }

        public string TextPenalty {
            get { return textPenalty; }
            set {
                SetProperty("TextPenalty", ref textPenalty, value);
            }
        }
        public string TextAnswer {
            get { return textAnswer; }
            set {
                SetProperty("TextAnswer", ref textAnswer, value);
            }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg) {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Only the labels are refreshed; the numeric fields are not reformatted for the new
        /// culture.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false) {
            base.ChangeStringsLocalization(silentChange);
            this.TextValue = rm.GetString("tag_qprops_value");
            this.TextPenalty = rm.GetString("tag_qprops_penalty");
            this.TextAnswer = rm.GetString("tag_qprops_answer");
        }


    }
}
