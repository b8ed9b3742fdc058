/*
 * Edits a short-text question, whose correct answers are a list of free-text strings. The view
 * model keeps its own copies of penalty, value and the answer list, and each setter or add/remove
 * call pushes the change into the shared _questionDefinition held by the base class.
 * UpdateVMValues runs the other way: it reloads every copy from the definition and raises change
 * notifications. Labels come from rm and are refreshed whenever the language changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;
namespace garviNo.Flow.ViewModels
{
    public class EditSTQuestionViewModel : EditQuestionViewModel
    {
        private bool _IsTouchMode;
		private string textValue;
		private string textPenalty;
		private string textAnswer;


        /// <summary>
        /// Holds the bare number as text. The Penalty getter appends "%", and _updateQdefPenalty
        /// parses this raw text with the current culture.
        /// </summary>
        private string _penalty = "0";
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private bool _validValue = true;

		private string _questionValue = "1";

        private string _sTCorrectAnswer = string.Empty;
        /// <summary>
        /// Mirrors _questionDefinition.Answers, one entry per answer with the answer text as both
        /// Key and Value. Add and remove calls keep the two lists in step.
        /// </summary>
        private List<KeyValueViewModel> _sTAnswers = new List<KeyValueViewModel>();

        public EditSTQuestionViewModel(EditEditorViewModel parent) : base(parent)
        {
            IsTouchMode = _touch;
			// Loads the Text* labels at construction. Passing true makes this a silent change.
			ChangeStringsLocalization (true);
        }

        public string Penalty
        {
            // Example: a stored "10" is shown as "10%".
            get { return _penalty + "%"; }
            set
            {
                SetProperty(ref _penalty, value);
                _updateQdefPenalty();
            }
        }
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


        public string QuestionValue
        {
            get { return _questionValue; }
            // Parses with the current culture. A negative number, null, or text that is not a
            // number marks the view model invalid and raises the IsValid change before throwing. A
            // valid value is stored and written to the definition.
            set
            {
                try
                {
                    string valueToSet;
                    double value_aux;

                    value_aux  = double.Parse(value, CultureInfo.CurrentCulture);

                    if (value_aux < 0)
                    {

                        _validValue = false;
                        _raiseIsValidChange();

                        // This ArgumentException is not caught by the catch clauses below, so it
                        // leaves the setter with the qvm_error_numbers message.
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }

                    _validValue = true;
                    _raiseIsValidChange();
					// Re-formatting stores the parsed number, not the typed text. For example,
					// "2.50" in an en-US culture becomes "2.5".
					valueToSet = value_aux.ToString(CultureInfo.CurrentCulture);
					SetProperty(ref _questionValue, valueToSet);
                    _updateQdefQuestionValue();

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

        public string STCorrectAnswer
        {
            get { return _sTCorrectAnswer; }
            set
            {
                SetProperty(ref _sTCorrectAnswer, value);
            }
        }



        public bool IsTouchMode
        {
            get { return _IsTouchMode; }
            set { SetProperty(ref _IsTouchMode, value); }
        }

		public IEnumerable<KeyValueViewModel> STAnswers
		{
			get
			{
				lock (STAnswers)
				{
					foreach (var answer in _sTAnswers)
					{
						yield return answer;
					}
				}
			}
		}



		public void UpdateVMValues(FlowDomain.FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
		{
			if (questionDefinition == null)
			{
				return;
			}

			// Everything below reads from _questionDefinition, not from the parameter.
			base.UpdateVMValues(questionDefinition);

			// reset question answers if required
			if (resetAnswers == true)
			{
				// Runs before the answer list is rebuilt, so a reset leaves STAnswers empty.
				ResetQDefAnswers();
			}

			// set penalty
			_penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
			RaisePropertyChanged("Penalty");

			// set question value
			_questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
			RaisePropertyChanged("QuestionValue");

			// set st answers
			_sTAnswers = new List<KeyValueViewModel>();
			foreach (var item in _questionDefinition.Answers)
			{
				_sTAnswers.Add(new KeyValueViewModel(item.Answer, item.Answer));
			}
			RaisePropertyChanged("STAnswers");
		}

		public bool IsValid
		{
			// Combines this class's value check with the base class's _validTime flag. Both must
			// hold for the question to be valid.
			get { return _validValue && _validTime; }
		}

		public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty;
        }


	

        /// <summary>
        /// Normalises the typed answer before storing it. Example: " paris " becomes "PARIS", and a
        /// second "Paris" is then rejected as a duplicate.
        /// </summary>
        public void AddTextAnswer()
        {
            if (string.IsNullOrWhiteSpace(STCorrectAnswer))
                return;
            STCorrectAnswer = STCorrectAnswer.ToUpper().Trim();
            KeyValueViewModel newSTCorrectAnswer = new KeyValueViewModel(STCorrectAnswer, STCorrectAnswer);
            // String.CompareTo is a culture-sensitive comparison against the already uppercased
            // Key.
            bool containsItem = _sTAnswers.Any(keyValueViewModel => keyValueViewModel.Key.CompareTo(STCorrectAnswer) == 0);
            if (!containsItem)
            {
                _sTAnswers.Add(newSTCorrectAnswer);
                RaisePropertyChanged("STAnswers");
                // Must run after the Add, because it builds the new definition answer from the
                // last entry of _sTAnswers.
                _updateQdefAddAnswer();
            }
            // The input box is cleared whether or not the answer was added.
            STCorrectAnswer = string.Empty;
        }

		/// <summary>
		/// Removes only the first entry whose Value matches. Notifications and the definition
		/// rebuild run even when nothing matched.
		/// </summary>
		public void RemoveTextAnswer(string answerToRemove)
		{
			foreach (KeyValueViewModel answer in _sTAnswers)
			{
				if (answer.Value.CompareTo(answerToRemove) == 0)
				{
					_sTAnswers.Remove(answer);
					// Leaving the loop right after Remove avoids continuing an enumeration over a
					// list that has just changed.
					break;
				}
			}
			RaisePropertyChanged("STAnswers");
            // Rebuilds the whole definition list, so InternalIds are renumbered 1..n after each
            // removal.
            _updateQdefRemoveAnswer();
        }

        /// <summary>
        /// Clears only the view-model list. The definition's answers are left alone.
        /// </summary>
        public void resetSTAnswers()
        {
            _sTAnswers = new List<KeyValueViewModel>();
            RaisePropertyChanged("STAnswers");
        }

        public override void ResetQDefAnswers()
        {
            // Clears only the definition's answers. The view-model list is left alone.
            _questionDefinition.Answers = new List<FlowAnswer>();
        }

        void _updateQdefPenalty()
        {
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
        }

        void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        void _updateQdefAddAnswer()
        {
            FlowAnswer newAnswer = new FlowAnswer();
            newAnswer.DisplayValue = _sTAnswers[_sTAnswers.Count - 1].Value.ToUpper();
            newAnswer.Answer = _sTAnswers[_sTAnswers.Count - 1].Value.ToUpper();
            // Example: with two answers already in the definition, the new one gets InternalId
            // "3".
            newAnswer.InternalId = (_questionDefinition.Answers.Count + 1).ToString();
            // Every short-text answer is stored as correct and worth 100 percent.
            newAnswer.IsCorrect = true;
            newAnswer.PercentValue = 100;
            _questionDefinition.Answers.Add(newAnswer);
        }

        void _updateQdefRemoveAnswer()
        {
            this._questionDefinition.Answers = new List<FlowAnswer>();
            foreach (var sTAnswer in _sTAnswers)
            {
                FlowAnswer newAnswer = new FlowAnswer();
                newAnswer.DisplayValue = sTAnswer.Value.ToUpper();
                newAnswer.Answer = sTAnswer.Value.ToUpper();
                newAnswer.InternalId = (_questionDefinition.Answers.Count + 1).ToString();
                newAnswer.IsCorrect = true;
                newAnswer.PercentValue = 100;
                _questionDefinition.Answers.Add(newAnswer);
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
				SetProperty (ref textValue, value);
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
				SetProperty (ref textPenalty, value);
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
				SetProperty (ref textAnswer, value);
			}
		}



		public override void HandleChangeLanguageMessage (ChangeLanguageMessage msg)
		{
			ChangeStringsLocalization (silentChange: false);
		}

		public override void ChangeStringsLocalization (bool silentChange = false)
		{
			base.ChangeStringsLocalization (silentChange);
			// Updates the three label properties after the base class's own strings have been
			// refreshed.
			TextValue = rm.GetString ("tag_qprops_value");	
			TextPenalty = rm.GetString ("tag_qprops_penalty");	
			TextAnswer = rm.GetString ("tag_qprops_answer");	

		}
    }
}
