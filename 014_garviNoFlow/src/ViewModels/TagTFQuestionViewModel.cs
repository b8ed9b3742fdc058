/*
 * Edits a true/false question in the tag editor and writes each edit straight back into the shared
 * FlowQuestionDefinition that the base class holds. The bound properties for penalty, point value,
 * letter display and correct answer parse or map user input, store it in a backing field and then
 * push it into the definition. UpdateVMValues works the other way: it copies a newly selected
 * definition into the fields and works out which of the two answers is correct. The answer ids 1
 * and 2 link the combo box dictionary, the definition's answers (by InternalId) and
 * _tFCorrectAnswerId. Localized strings come from rm and are rebuilt when a language change
 * message arrives.
 */
using garviNo.FlowUtils.Services;
using FlowDomain;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace garviNo.Flow.ViewModels
{
    public class TagTFQuestionViewModel : TagQuestionViewModel
    {
        public TagTFQuestionViewModel(TagEditorViewModel parent)
            : base(parent)
        {
            // Passing true sets the labels and combo box texts but leaves the definition's answer
            // display texts alone.
            ChangeStringsLocalization(true);
        }

        #region Fields

        /// <summary>
        /// 0 means no correct answer, 1 True and 2 False; the value is compared as a string against
        /// each answer's InternalId.
        /// </summary>
        int _tFCorrectAnswerId;

        /// <summary>
        /// Maps localized answer text to answer id; it is rebuilt on every localization change, so
        /// its keys always match the current language.
        /// </summary>
        Dictionary<string, int> _questionPossibleAnswersTF;

        private string _tFCorrectAnswer = "True";

        private string _penalty = "0";

        /// <summary>
        /// Public field backing QuestionPenalties, filled from the shared penalty list.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;

        private bool _validValue = true;

        private string _questionValue = "1";

        private bool _useLetters = true;

        #endregion

        #region Properties

        /// <summary>
        /// The value that was chosen as the correct answer.
        /// </summary>
        public string TFCorrectAnswer
        {
            get
            {
                return _tFCorrectAnswer;
            }
            set
            {
                this.SetProperty("TFCorrectAnswer", ref _tFCorrectAnswer, value);
            }
        }

        /// <summary>
        /// The value that was chosen for the question penalty.
        /// </summary>
        public string Penalty
        {
            get
            {
                // The field holds the bare number that _updateQdefPenalty parses; the percent sign
                // is added only for display.
                return _penalty + "%";
            }
            set
            {
                this.SetProperty("Penalty", ref _penalty, value);
                // Runs after SetProperty, so the definition gets the new penalty even if
                // SetProperty raised no change.
                _updateQdefPenalty();
            }
        } //eof Penalty

        /// <summary>
        /// Penalties are dictionaries.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    foreach (KeyValuePair<string, int> penalty in _questionPenalties)
                        yield return penalty;
                }
            }
        } //eof QuestionPenalties

        /// <summary>
        /// The data value of the question. Represents points that will be awarded in case the question is answered correctly.
        /// </summary>
        public string QuestionValue
        {
            get
            {
                return _questionValue;
            }
            set
            {
                // Since a text field is used for question value, the input is parsed so only non-negative numbers are accepted.
                try
                    {                   
                    // Parsing follows the current culture, so "1,5" is 1.5 under a comma-decimal
                    // culture and a format error under an English one.
                    double qValue = Double.Parse(value, CultureInfo.CurrentCulture);

                    // Check if the value is valid
                    if (qValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        // This ArgumentException is not caught by the catch clauses below, so a
                        // negative value reaches the caller with the numbers-only message; the
                        // stored value stays as it was.
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    else
                    {
                        _validValue = true;
                        _raiseIsValidChange();
                    }

                    // guarantee no one messes with QuestionValue.
                    string TempQuestionValue = qValue.ToString(CultureInfo.CurrentCulture);
                    // Storing the re-formatted number normalizes the text, so "2.50" is kept as
                    // "2.5" in an English culture and later parses the same way again.
                    this.SetProperty("QuestionValue", ref _questionValue, TempQuestionValue);
                    _updateQdefQuestionValue();
                    }
                catch (ArgumentNullException)
                {
                    // In each failure case the flag is cleared and IsValid change is raised before
                    // the throw, so the view can show the field as invalid while _questionValue
                    // keeps its old text.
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
        } //eof QuestionValue

        public bool IsValid
        {
            get
            {
                // The time and title flags are not set in this class; all three must be true.
                return _validValue && _validTime && _validTitle;
            }
        }

        /// <summary>
        /// If this is to be shown to students using letters.
        /// </summary>
        public bool UseLetters
        {
            get
            {
                return _useLetters;
            }
            set
            {
                this.SetProperty("UseLetters", ref _useLetters, value);
                // Changes the letters shown on both stored answers and reloads the view model from
                // the definition.
                _updateQdefUseLetters();
            }
        }


        /// <summary>
        /// PossibleAnswers are dictionaries. The keys are the combobox contents, and the values are the option ids.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleAnswersTF
        {
            get
            {
                lock (QuestionPossibleAnswersTF)
                {
                    foreach (KeyValuePair<string, int> possibleAnswer in _questionPossibleAnswersTF)
                        yield return possibleAnswer;
                }
            }
        } //eof PossibleAnswersTF

        #endregion

        #region Methods

        /// <summary>
        /// Update the ViewModel after a new FlowQuestionDefinition model has been selected.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            // A null definition leaves every field unchanged.
            if (questionDefinition == null) return;

            base.UpdateVMValues(questionDefinition);

            // Reads _questionDefinition after the base call, which is expected to have taken the
            // new definition.
            _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("Penalty");

            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");

            // Resetting comes before the correct answer scan, so a reset definition is read as
            // having no correct answer.
            if (resetAnswers) ResetQDefAnswers();

            _useLetters = _questionDefinition.UseLetters;
            RaisePropertyChanged("UseLetters");

            string correctAnswerString = String.Empty;
            // If more than one answer is marked correct, the last one wins.
            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
                if (!answer.IsCorrect) continue;
                correctAnswerString = answer.Answer;
            }

            if (correctAnswerString == null || String.IsNullOrWhiteSpace(correctAnswerString))
            {
                TFCorrectAnswer = rm.GetString("tag_qprops_answer_none");
                _tFCorrectAnswerId = 0;
            }
            else if (correctAnswerString.CompareTo("1") == 0 || correctAnswerString.CompareTo("A") == 0)
            {
                TFCorrectAnswer = rm.GetString("tag_qprops_answer_true");
                _tFCorrectAnswerId = 1;
            }
            else
            {
                TFCorrectAnswer = rm.GetString("tag_qprops_answer_false");
                _tFCorrectAnswerId = 2;
            }
        } //eof UpdateVMValues()

        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty;
        }

        public void setTFCorrectAnswer(string selectedCorrectAnswerStr)
        {
            TFCorrectAnswer = selectedCorrectAnswerStr;

            // Get the dictionary value for this selected answer:
            int answerValue = -1;
            // When the text is not a key, TryGetValue sets answerValue to 0, so no answer's
            // InternalId matches and all answers are marked not correct.
            _questionPossibleAnswersTF.TryGetValue(selectedCorrectAnswerStr, out answerValue);
            _setTFCorrectAnswer(selectedCorrectAnswerStr, answerValue);
        }

        private void _setTFCorrectAnswer(string selectedCorrectAnswerKey, int answerValue)
        {
            TFCorrectAnswer = selectedCorrectAnswerKey;
            _tFCorrectAnswerId = answerValue;
            // Must follow the id assignment, since the definition update reads _tFCorrectAnswerId.
            _updateQdefCorrectAnswer();
        }

        /// <summary>
        /// Replaces the answer list with True (A, id 1) and False (B, id 2), both not correct and
        /// worth 0 percent.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            // Setup the FlowAnswers.
            _questionDefinition.Answers = new List<FlowAnswer>();
            FlowAnswer currentAnswer = new FlowAnswer();
            currentAnswer.DisplayValue = rm.GetString("tag_qprops_answer_true");
            currentAnswer.Answer = "A";
            currentAnswer.InternalId = "1";
            currentAnswer.IsCorrect = false;
            currentAnswer.PercentValue = 0;
            _questionDefinition.Answers.Add(currentAnswer);

            currentAnswer = new FlowAnswer();
            currentAnswer.DisplayValue = rm.GetString("tag_qprops_answer_false");
            currentAnswer.Answer = "B";
            currentAnswer.InternalId = "2";
            currentAnswer.IsCorrect = false;
            currentAnswer.PercentValue = 0;
            _questionDefinition.Answers.Add(currentAnswer);
        }

        private void _updateQdefUseLetters()
        {
            _questionDefinition.UseLetters = UseLetters;

            // Assumes the answer list holds at least two entries, in the True then False order
            // that ResetQDefAnswers sets up.
            _questionDefinition.Answers[0].Answer = _questionDefinition.UseLetters ? "A" : "1";
            _questionDefinition.Answers[1].Answer = _questionDefinition.UseLetters ? "B" : "2";

            // Reloading without reset refreshes the bound fields; UpdateVMValues writes
            // _useLetters directly rather than through UseLetters, so this does not loop.
            UpdateVMValues(_questionDefinition, false);
        } //eof _updateQDefUseLetters

        private void _updateQdefPenalty()
        {
            // Parses the bare number in _penalty with the current culture, the same culture
            // Penalty values are shown in.
            _questionDefinition.Penalty = Double.Parse(_penalty, CultureInfo.CurrentCulture);
        } //eof _updateQdefPenalty()

        private void _updateQdefQuestionValue()
        {
            // _questionValue has already been parsed and re-formatted by the setter, so this parse
            // sees a value it produced.
            _questionDefinition.Value = Double.Parse(_questionValue, CultureInfo.CurrentCulture);
        } //eof _updateQdefQuestionValue()

        /// <summary>
        /// The True/False question has two Answer options: 1 and 2.
        /// Only one can be correct (given in _TFCorrectAnswerId).
        /// Therefore, the IsCorrect bool must be set appropriately.
        /// </summary>
        private void _updateQdefCorrectAnswer()
        {
            foreach (FlowAnswer currentFlowAnswer in _questionDefinition.Answers)
            {
                // For example, id 1 matches InternalId "1", giving that answer 100 percent and the
                // other 0 percent.
                if (currentFlowAnswer.InternalId.CompareTo(_tFCorrectAnswerId.ToString()) == 0)
                {
                    currentFlowAnswer.IsCorrect = true;
                    currentFlowAnswer.PercentValue = 100;
                }
                else
                {
                    currentFlowAnswer.IsCorrect = false;
                    currentFlowAnswer.PercentValue = 0;
                }
            }
        }

        #endregion

        #region Localization Properties/Functions
        public string TextValue
        {
            get
            {
                return textValue;
            }
            set
            {
                this.SetProperty("TextValue", ref textValue, value);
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
                this.SetProperty("TextPenalty", ref textPenalty, value);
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
                this.SetProperty("TextUseLetters", ref textUseLetters, value);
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
                this.SetProperty("TextAnswer", ref textAnswer, value);
            }
        }


        private string textValue = String.Empty;
        private string textPenalty = string.Empty;
        private string textUseLetters = string.Empty;
        private string textAnswer = string.Empty;

        private void _updatePossibleAnswersTFStrings()
        {
            // A fresh dictionary is built, so text from the previous language does not remain as a
            // key.
            _questionPossibleAnswersTF = new Dictionary<string, int>();
            foreach (KeyValuePair<string, int> possibleAnswer in EnumerationUtils.QuestionPossibleAnswersTF)
            {
                // Each shared key is turned into a resource name with the "tag_qprops_answer_"
                // prefix, the same prefix used for the true, false and none texts elsewhere.
                string possibleAnswerKey = rm.GetString("tag_qprops_answer_" + possibleAnswer.Key);
                int possibleAnswerVal = possibleAnswer.Value;
                _questionPossibleAnswersTF.Add(possibleAnswerKey, possibleAnswerVal);
            }
            RaisePropertyChanged("QuestionPossibleAnswersTF");
        }

        private void _updateTFAnswer()
        {
            // Turns the stored id back into text in the current language; the id itself does not
            // change with language.
            string str = (_tFCorrectAnswerId == 0) ? "tag_qprops_answer_none" :
                (_tFCorrectAnswerId == 1) ? "tag_qprops_answer_true" : "tag_qprops_answer_false";
            TFCorrectAnswer = rm.GetString(str);
        }

        private void _updateQdefAnswerStrings()
        {
            if (_questionDefinition != null)
                foreach (FlowAnswer answer in _questionDefinition.Answers)
                {
                    // Any InternalId other than "1" gets the False text.
                    string defaultAnswerStr = (answer.InternalId == "1") ? "tag_qprops_answer_true" : "tag_qprops_answer_false";
                    answer.DisplayValue = rm.GetString(defaultAnswerStr);
                }
        }

        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            // A real language change also rewrites the definition's answer display texts.
            ChangeStringsLocalization(false);
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // The base strings are set first; the texts below and the combo box dictionary follow.
            base.ChangeStringsLocalization(silentChange);

            TextValue = rm.GetString("tag_qprops_value");
            TextPenalty = rm.GetString("tag_qprops_penalty");
            TextUseLetters = rm.GetString("tag_qprops_use_letters");
            TextAnswer = rm.GetString("tag_qprops_answer");

            // Update the ComboBox strings.
            _updatePossibleAnswersTFStrings();

            // Update the True/False answer.
            _updateTFAnswer();

            // The constructor passes true, so answer texts in the definition are rewritten only on
            // a language change message.
            if (!silentChange)
            {
                // Update the FlowAnswer strings.
                _updateQdefAnswerStrings();
            }
        }

        #endregion

        /// <summary>
        /// Overrides the base close hook and does no work here.
        /// </summary>
        public override void Close()
        {
        }
    }
}
