/*
 * Binds a numeric-answer question's editor fields to a FlowQuestionDefinition. Text typed for the
 * correct answer, error margin, value and penalty is parsed, normalized and written straight back
 * into the definition. Each validated setter sets or clears a validity flag and raises the IsValid
 * change. Parse failures are rethrown as ArgumentException with a localized message so the binding
 * can report them. UpdateVMValues works the other way: it fills the backing fields from a
 * definition and raises change notifications without running the setters. Numbers are held as
 * current-culture text here, while the stored answer uses invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using FlowDomain;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels {

    /// <summary>
    /// The TagNUQuestionViewModel provides the data members used by the TagEditorControl binding for NUQuestions
    /// </summary>
    public class TagNUQuestionViewModel : TagQuestionViewModel {
        
        #region Constants
        

        #endregion Constants

        #region Private Data Members        
        
        /// <summary>
        /// Backing text for the numeric fields, kept formatted in the current culture; the defaults
        /// show zero until a definition is loaded.
        /// </summary>
        private string _nuCorrectAnswer = "0";
        private string _nuErrorMargin = "0";
        private string _penalty = "0";
        /// <summary>
        /// Localized label strings for the editor, filled by ChangeStringsLocalization.
        /// </summary>
        private string textValue, textPenalty, textAnswer;

        /// <summary>
        /// Penalty choices that QuestionPenalties hands to the editor.
        /// </summary>
        public IEnumerable<KeyValuePair<String, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;

        /// <summary>
        /// One validity flag per validated field; a setter clears its flag on bad input and IsValid
        /// combines them.
        /// </summary>
        private bool _validValue = true;
        private bool _validNUAnswer = true;
        private bool _validNUMargin = true;

        #endregion Private Data Members

        #region Public Data Members

        #endregion Public Data Members

        #region Public Properties
        /// <summary>
        /// Question value text, defaulting to one.
        /// </summary>
        private string _questionValue = "1";

        public String NuCorrectAnswer {
            get {return _nuCorrectAnswer;}
            set {
                try {
                    // Parsing then formatting normalizes the text: in a culture with a comma
                    // decimal separator, "2,50" parses to 2.5 and is kept as "2,5".
                    Double newValue = Double.Parse(value, CultureInfo.CurrentCulture);
                    _validNUAnswer = true;
                    _raiseIsValidChange();
                    String newAnswer = newValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty("NuCorrectAnswer", ref _nuCorrectAnswer, newAnswer);
                    // Any exception inside the try, including one from this write-back, lands in
                    // the catch below.
                    _updateQdefCorrectAnswer();
                }
                catch (Exception) {
                    // Marks the answer invalid and rethrows with a localized message; the stored
                    // text is left as it was.
                    _validNUAnswer = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
            }
           
        }

        public String NuErrorMargin {
            get {return _nuErrorMargin;}
            set {
                try {
                    Double newQValue = Double.Parse(value, CultureInfo.CurrentCulture);
                    // A negative margin is rejected; this ArgumentException is not one of the
                    // caught types below, so it leaves the setter with its own message.
                    if (newQValue < 0) {
                        _validNUMargin = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    else {
                        _validNUMargin = true;
                        _raiseIsValidChange();
                    }
                    String newQStr = newQValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty("NuErrorMargin", ref _nuErrorMargin, newQStr);
                    _updateQdefErrorMargin();
                }
                catch (ArgumentNullException) {
                    _validNUMargin = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (FormatException) {
                    _validNUMargin = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (OverflowException) {
                    _validNUMargin = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
            }
        }

        public String Penalty {
            // The getter adds a percent sign while the backing field holds only the number, so the
            // setter takes plain text such as "25", which reads back as "25%".
            get { return _penalty + "%"; }
            set {
                SetProperty("Penalty", ref _penalty, value);
                // Parses _penalty in the current culture and stores the number in the definition.
                _updateQdefPenalty();
            }
        }
        
        /// <summary>
        /// Yields the penalty choices one at a time from _questionPenalties.
        /// </summary>
        public IEnumerable<KeyValuePair<String, int>> QuestionPenalties {
            get {
                lock (QuestionPenalties) {
                    foreach (KeyValuePair<String, int> penalty in _questionPenalties) 
                        yield return penalty;
                }
            }
        }

        /// <summary>
        /// True only when every local flag and the base's _validTime and _validTitle flags are all
        /// set.
        /// </summary>
        public bool IsValid {
            get {
                bool retVal = (_validValue && _validTime && _validNUAnswer && _validNUMargin && _validTitle);
                return retVal;
            }
        }

                public String QuestionValue {
            get { return _questionValue; }
            set {
                try {
                    // Same checks as NuErrorMargin: negatives throw with the numbers message,
                    // parse failures throw with the validation message, and each failure clears
                    // _validValue.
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
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public TagNUQuestionViewModel(TagEditorViewModel parent) : base(parent) {
            // Sets the labels silently; with no definition loaded yet, the answer and margin keep
            // their defaults.
            ChangeStringsLocalization(true);
        }
        #endregion Constructors

        #region Start / Finish / Init / Close / Dispose

        #endregion Start / Finish / Init / Close / Dispose

        #region Public Interface     

        /// <summary>
        /// Update the question values of this view model.  Calls the base (TagQuestionViewModel) to handle
        /// the updating of its data.
        /// Handle the NUQuestion specific data.
        /// </summary>
        /// <param name="questionDefinition">The saved question definition to update the vm from.</param>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false) {
            // A null definition leaves the view model untouched.
            if (questionDefinition == null)
                return;

            // After the base update, the rest of the method reads from _questionDefinition rather
            // than from the parameter.
            base.UpdateVMValues(questionDefinition);

            // Resetting leaves a single correct answer of "0", so the answer read below becomes
            // "0".
            if (resetAnswers)
                ResetQDefAnswers();

            // Handle the NuQuestion specific data:
            _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
            // Backing fields are assigned directly, so no validation or write-back runs; each
            // change is announced by hand.
            base.RaisePropertyChanged("Penalty");
            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            base.RaisePropertyChanged("QuestionValue");
            // Only a single answer is read; with none or several, the previous answer text is
            // kept.
            if(_questionDefinition.Answers != null && _questionDefinition.Answers.Count == 1) {
                _nuCorrectAnswer = _questionDefinition.Answers[0].Answer;
                if(!String.IsNullOrWhiteSpace(_nuCorrectAnswer)) {
                    // The definition stores invariant text, so "2.5" becomes "2,5" in a
                    // comma-decimal culture.
                    _nuCorrectAnswer = Double.Parse(_nuCorrectAnswer, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                }

            }
            base.RaisePropertyChanged("NuCorrectAnswer");

            _nuErrorMargin = _questionDefinition.ErrorMargin.ToString(CultureInfo.CurrentCulture);
            base.RaisePropertyChanged("NuErrorMargin");

        }

        /// <summary>
        /// Goes through Penalty so the definition is updated as well.
        /// </summary>
        public void setQuestionPenalty(String selectedPenalty){
            Penalty = selectedPenalty;
        }

        public override void ResetQDefAnswers() {
            // Replaces any answers with one correct answer of zero, the single slot that
            // _updateQdefCorrectAnswer writes into.
            _questionDefinition.Answers = new List<FlowAnswer>();            
            FlowAnswer newAnswer = new FlowAnswer();
            newAnswer.DisplayValue = "0";
            newAnswer.Answer = "0";
            newAnswer.InternalId = "1";
            newAnswer.IsCorrect = true;
            newAnswer.PercentValue = 0;
            _questionDefinition.Answers.Add(newAnswer);
        }
        #endregion Public Interface

        #region Private Interface

        /// <summary>
        /// Update the QuestionDefinition property (after the penalty was changed)
        /// </summary>
        private void _updateQdefPenalty() {
            _questionDefinition.Penalty = Double.Parse(_penalty, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Update the QuestionDefinition property (after the nuQuestionValue was changed)
        /// </summary>
        private void _updateQdefQuestionValue(){
            _questionDefinition.Value = Double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Update the QuestionDefinition property (after the correct answer was changed)
        /// </summary>
        private void _updateQdefCorrectAnswer(){
            // Converts current-culture text back to invariant culture, so the stored answer reads
            // the same in every culture; Answers must hold at least one item.
            _questionDefinition.Answers[0].Answer = Double.Parse(_nuCorrectAnswer, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
        }

        private void _updateQdefErrorMargin() {
            _questionDefinition.ErrorMargin = Double.Parse(_nuErrorMargin, CultureInfo.CurrentCulture);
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

        /// <summary>
        /// Reformats the first stored answer for the current culture, and an empty or missing list
        /// gives empty text; the change is raised even when no definition is loaded.
        /// </summary>
        public void updateCorrectAnswerStr() {
            if(_questionDefinition != null) {
                _nuCorrectAnswer = _questionDefinition.Answers != null && _questionDefinition.Answers.Count > 0 ? _questionDefinition.Answers[0].Answer : String.Empty;
                if(!String.IsNullOrWhiteSpace(_nuCorrectAnswer)) {
                    _nuCorrectAnswer = Double.Parse(_nuCorrectAnswer, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
                }
            }
            base.RaisePropertyChanged("NuCorrectAnswer");
        }

        public void updateErrorMarginStr() {
            if(_questionDefinition != null) {
                // Reformats the margin for the current culture; nothing is raised when no
                // definition is loaded.
                _nuErrorMargin = _questionDefinition.ErrorMargin.ToString(CultureInfo.CurrentCulture);
                base.RaisePropertyChanged("NuErrorMargin");
            }
        }

        /// <summary>
        /// Reloads the labels non-silently on a language change.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg) {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Refreshes the labels, then reformats the answer and margin so their decimal separators
        /// match the new culture.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false) {
            base.ChangeStringsLocalization(silentChange);
            this.TextValue = rm.GetString("tag_qprops_value");
            this.TextPenalty = rm.GetString("tag_qprops_penalty");
            this.TextAnswer = rm.GetString("tag_qprops_answer");
            updateCorrectAnswerStr();
            updateErrorMarginStr();
        }
    }

}
