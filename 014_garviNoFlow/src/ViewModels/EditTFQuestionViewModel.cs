/*
 * Edits a true/false question whose definition holds exactly two answers: InternalId "1" for true
 * and "2" for false. _tFCorrectAnswerId records the choice (0 none, 1 true, 2 false), and
 * _updateQdefCorrectAnswer flags the matching answer as correct. The UI offers choices through a
 * dictionary from localized label to that id, rebuilt on each language change. Penalty, value and
 * use-letters setters write straight into the definition. UpdateVMValues reloads the view model
 * from the definition, and changing UseLetters calls it again to refresh.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    public class EditTFQuestionViewModel : EditQuestionViewModel
    {
        /// <summary>
        /// Matches answer InternalIds: 0 means no correct answer, 1 is true, 2 is false.
        /// </summary>
        private int _tFCorrectAnswerId = 0;
        private string _tFCorrectAnswer = "True";
        private string _penalty = "0";
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private bool _validValue = true;
        private string _questionValue = "1";
        private bool _useLetters = true;
        private bool _IsTouchMode;
        /// <summary>
        /// Maps a localized answer label to its id. It is filled by
        /// _updatePossibleAnswersTFStrings, which the constructor reaches through
        /// ChangeStringsLocalization.
        /// </summary>
        private Dictionary<string, int> _questionPossibleAnswersTF;

		private string textValue = string.Empty;
		private string textPenalty = string.Empty;
		private string textUseLetters = string.Empty;
		private string textAnswer = string.Empty;

		public EditTFQuestionViewModel(EditEditorViewModel parent) : base(parent)
        {
            IsTouchMode = _touch;
			ChangeStringsLocalization (true);
        }

		public string TFCorrectAnswer
		{
			get { return _tFCorrectAnswer; }
			set { SetProperty(ref _tFCorrectAnswer, value); }
		}

        public string Penalty
        {
            // Shows the stored number with a percent sign, for example "25" as "25%".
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
            // Same rule as elsewhere: the text must parse as a non-negative number in the current
            // culture, or IsValid turns false and an ArgumentException is thrown. A negative value
            // keeps its qvm_error_numbers message, because the catch clauses below do not catch a
            // plain ArgumentException.
            set
            {
                try
                {
                    string valueToSet;
                    double value_aux;

                    value_aux = double.Parse(value, CultureInfo.CurrentCulture);

                    if (value_aux < 0)
                    {

                        _validValue = false;
                        _raiseIsValidChange();

                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }

                    _validValue = true;
                    _raiseIsValidChange();

                    // Stores the parsed number re-formatted in the current culture, not the typed
                    // text.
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

		
        public bool IsTouchMode
        {
            get { return _IsTouchMode; }
            set { SetProperty(ref _IsTouchMode, value); }
        }

        public bool UseLetters
        {
            get { return _useLetters; }

            // Changing the setting also relabels both answers and reloads the view model through
            // _updateQdefUseLetters.
            set
            {
                SetProperty(ref _useLetters, value);
                _updateQdefUseLetters();
            }
        }
        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleAnswersTF
        {
            get
            {
                lock (QuestionPossibleAnswersTF)
                {
                    foreach (var possibleAnswer in _questionPossibleAnswersTF)
                    {
                        yield return possibleAnswer;
                    }
                }
            }
        }

		public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
		{
			if (questionDefinition == null)
			{
				return;
			}

			// Later steps read _questionDefinition, not the parameter. Backing fields are written
			// directly so that the setters' write-back does not fire.
			base.UpdateVMValues(questionDefinition);

			// set question penalty
			_penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
			RaisePropertyChanged("Penalty");

			// set question value
			_questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
			RaisePropertyChanged("QuestionValue");

			// reset question answers if required
			if (resetAnswers == true)
			{
				// Replaces the answers with fresh true/false entries, neither of them correct, so
				// the step below then finds no correct answer.
				ResetQDefAnswers();
			}

			// set use letters
			_useLetters = _questionDefinition.UseLetters;
			RaisePropertyChanged("UseLetters");

			// set correct answer
			string correctAns = string.Empty;
			// If several answers are flagged correct, the last one wins.
			foreach (var item in _questionDefinition.Answers)
			{
				if (item.IsCorrect)
				{
					correctAns = item.Answer;
				}
			}
			if (correctAns == null || string.IsNullOrWhiteSpace(correctAns))
			{
				TFCorrectAnswer = rm.GetString("eq_none");
				_tFCorrectAnswerId = 0;
			}
			else if (correctAns.CompareTo("1") == 0 || correctAns.CompareTo("A") == 0)
			{
				TFCorrectAnswer = rm.GetString("eq_true");
				_tFCorrectAnswerId = 1;
			}
			else
			{
				TFCorrectAnswer = rm.GetString("eq_false");
				_tFCorrectAnswerId = 2;
			}


		}

		public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty;
        }

        public void setTFCorrectAnswer(string selectedCorrectAnswerStr)
        {
            TFCorrectAnswer = selectedCorrectAnswerStr;



            int value = -1;

            // TryGetValue sets value to 0 when the label is not a key. With id 0,
            // _updateQdefCorrectAnswer then marks both answers as not correct.
            _questionPossibleAnswersTF.TryGetValue(selectedCorrectAnswerStr, out value);

            this._setTFCorrectAnswer(selectedCorrectAnswerStr, value);


        }

        private void _setTFCorrectAnswer(string selectedCorrectAnswerKey, int answerValue)
        {
            TFCorrectAnswer = selectedCorrectAnswerKey;
            _tFCorrectAnswerId = answerValue;
            _updateQdefCorrectAnswer();
        }
		
        /// <summary>
        /// Builds the two fixed answers. "A" with InternalId "1" is true, "B" with InternalId "2"
        /// is false, and both start out not correct at 0 percent.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new List<FlowAnswer>();


			FlowAnswer newAnswer = new FlowAnswer();
			newAnswer.DisplayValue = rm.GetString("newq_true");
			newAnswer.Answer = "A";
			newAnswer.InternalId = "1";
			newAnswer.IsCorrect = false;
			newAnswer.PercentValue = 0;
			_questionDefinition.Answers.Add(newAnswer);

			newAnswer = new FlowAnswer();
			newAnswer.DisplayValue = rm.GetString("newq_false");
			newAnswer.Answer = "B";
			newAnswer.InternalId = "2";
			newAnswer.IsCorrect = false;
			newAnswer.PercentValue = 0;
			_questionDefinition.Answers.Add(newAnswer);

            
        }

        /// <summary>
        /// Assumes the definition has at least two answers, with true at index 0 and false at index
        /// 1. Example: turning letters off relabels them "1" and "2". The closing UpdateVMValues
        /// call uses the default resetAnswers false, so the answers are kept.
        /// </summary>
        void _updateQdefUseLetters()
        {
            _questionDefinition.UseLetters = this.UseLetters;
            _questionDefinition.Answers[0].Answer = _questionDefinition.UseLetters ? "A" : "1";
            _questionDefinition.Answers[1].Answer = _questionDefinition.UseLetters ? "B" : "2";
            UpdateVMValues(_questionDefinition);
        }

        void _updateQdefPenalty()
        {
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
        }

        void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Exactly the answer whose InternalId equals the chosen id becomes correct at 100 percent.
        /// Every other answer is reset to 0.
        /// </summary>
        void _updateQdefCorrectAnswer()
        {
            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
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

		public string TextUseLetters 
		{
			get
			{
				return textUseLetters;
			}

			set
			{
				SetProperty (ref textUseLetters, value);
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


		/// <summary>
		/// Keys are localized labels, so the dictionary is rebuilt on each language change.
		/// Dictionary.Add throws if two entries localize to the same text.
		/// </summary>
		void _updatePossibleAnswersTFStrings()
		{
			this._questionPossibleAnswersTF = new Dictionary<string, int>();

			foreach (KeyValuePair<string,int> item in EnumerationUtils.QuestionPossibleAnswersTF)
			{
				string rmKey = rm.GetString("tag_qprops_answer_" + item.Key);
				int rmValue = item.Value;
				this._questionPossibleAnswersTF.Add (rmKey, rmValue);
			}
			RaisePropertyChanged("QuestionPossibleAnswersTF");
		}


		void _updateTFAnswer()
		{
			// Uses the same tag_qprops_answer_* keys as the dictionary, so the shown label matches
			// one of its keys. UpdateVMValues uses eq_* keys instead.
			string aux_str = _tFCorrectAnswerId == 0 ? "tag_qprops_answer_none" :
				_tFCorrectAnswerId == 1 ? "tag_qprops_answer_true" : "tag_qprops_answer_false";
			TFCorrectAnswer = rm.GetString(aux_str);   
		}
		void _updateQdefAnswerStrings()
		{
			if (_questionDefinition != null) {
				foreach (FlowAnswer answer in _questionDefinition.Answers)
				{
					// Any InternalId other than "1" gets the false label.
					string aux = answer.InternalId == "1" ? "tag_qprops_answer_true" : "tag_qprops_answer_false";
					answer.DisplayValue = rm.GetString(aux);
				}
			}
		}

		public override void HandleChangeLanguageMessage (ChangeLanguageMessage msg)
		{
			ChangeStringsLocalization (silentChange: false);
		}

		/// <summary>
		/// Order matters: the dictionary is rebuilt before the current answer label is re-read. A
		/// silent change, as in the constructor, leaves the definition's answer display values
		/// untouched.
		/// </summary>
		public override void ChangeStringsLocalization (bool silentChange = false)
		{
			base.ChangeStringsLocalization (silentChange);
			TextValue = rm.GetString ("tag_qprops_value");	
			TextPenalty = rm.GetString ("tag_qprops_penalty");	
			TextUseLetters = rm.GetString ("tag_qprops_use_letters");	
			TextAnswer = rm.GetString ("tag_qprops_answer");	

			_updatePossibleAnswersTFStrings ();
			_updateTFAnswer ();
			if (!silentChange) {
				_updateQdefAnswerStrings ();
			}
		}
    }
}
