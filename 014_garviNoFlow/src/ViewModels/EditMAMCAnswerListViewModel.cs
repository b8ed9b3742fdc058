/*
 * Keeps the editable answer rows for one multiple-choice (MC) or multiple-answer (MA) question and
 * checks their advanced-mode percentages. The constructor builds one EditMAMCAnswerViewModel per
 * entry of EnumerationUtils.QuestionPossibleAnswers. setAnswers then sets which rows are enabled,
 * their labels, and the MC/MA and advanced-mode flags that validateAnswers reads. validateAnswers
 * sends the rows to the MC or MA check and publishes the result through ValidAnswers and the
 * validation-message properties.
 */
namespace garviNo.Flow.ViewModels
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using garviNo.FlowUtils.Services;
	using Spinnaker.Core;
	using Flow.Messages;
	using FlowUtils.messages;
	using System.Resources;
	using garviNo.Cornerstone.Configuration;

	public class EditMAMCAnswerListViewModel : FlowViewModel
	{
		/// <summary>
		/// Holds rows in EnumerationUtils.QuestionPossibleAnswers order; setAnswers relies on that
		/// order, since the position of a row decides whether it is enabled and what InternalId it
		/// gets.
		/// </summary>
		public List<EditMAMCAnswerViewModel> _answers;
		private bool _isMC;
		private bool _advancedMode;
		private bool _validAnswers;
		private double _amTotalScore;
		private string _amValidationMessage = "**";
		private string _amValidationMessageCount = String.Empty;


		public EditMAMCAnswerListViewModel() : base(){
			ChangeStringsLocalization();
			_answers = new List<EditMAMCAnswerViewModel>();
			// Each pair's value becomes the row's Key and the pair's key becomes its Value.
			foreach(var pair in EnumerationUtils.QuestionPossibleAnswers)
			{
				_answers.Add(new EditMAMCAnswerViewModel(pair.Value.ToString(), pair.Key));
			}
			_validAnswers = true;
		}

		public IEnumerable<EditMAMCAnswerViewModel> Answers{
			get{
				// The lock is held for the whole enumeration, until the caller finishes or
				// disposes the iterator.
				lock (this) {
					foreach (var answer in _answers) {
						yield return answer;
					}
				}
			}
		}

		public bool ValidAnswers{
			get{ return _validAnswers; }
		}

		public double AmTotalScore
		{
			get{ return _amTotalScore; }
		}

		public String AMValidationMessage
		{
			get{ return _amValidationMessage; }
		}

		public String AMValidationMessageCount
		{
			// Shows the label followed by the last total computed by validateMAAnswersAM, e.g. the
			// label then ": 99.99".
			get{ return _amValidationMessageCount + ": " + _amTotalScore; }
		}


		/// <summary>
		/// Until setAnswers has run, both flags are false, so the result is true.
		/// </summary>
		public bool validateAnswers(){
			bool result = true;
			if(_isMC){
				if(_advancedMode)	//if _advancedMode is false, the default isValid is kept
					result = validateMCAnswersAM();
			}
			else {
				if(_advancedMode)	//if _advancedMode is false, the default isValid is kept
					result = validateMAAnswersAM();
			}
			_validAnswers = result;
			RaisePropertyChanged("ValidAnswers");
			return result;
		}


		/// <summary>
		/// Only enabled rows count, and any enabled row whose percentage failed to parse makes the
		/// answers invalid. A second positive row at 100 or above fails with the "max 1 correct"
		/// message and stops the scan. Example: 100, 50, 100 fails at the third row, while 50, 100
		/// passes.
		/// </summary>
		public bool validateMCAnswersAM(){
			bool validAnswer = true;
			bool hasCorrectAnswer = false;
			bool isNotValid = false;
			foreach (var answer in _answers)
			{
				if (answer.Enabled)
				{
					if(answer.IsValidated){
						if(answer.doublePercentValue > 0){
							if(hasCorrectAnswer)	//If it already has correct answer, there are more than one
							{
								if (answer.doublePercentValue >= 100)	//Marked as incorrect answer with percentage 100
								{
									isNotValid = true;
									_amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_max1correct");
									RaisePropertyChanged("AMValidationMessage");
									break;
								}
							}
							else if(answer.doublePercentValue == 100)
							{
								hasCorrectAnswer = true;
							}
						} //else it's wrong answer, with percentage = 0
					}
					else{
						isNotValid = true;
					}
				}
			}
			// After an early break hasCorrectAnswer is already true, so this message never
			// replaces the "max 1 correct" one.
			if(!hasCorrectAnswer){	//No answer was marked as correct
				isNotValid = true;
				_amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_min1correct");
				RaisePropertyChanged("AMValidationMessage");
			}
			validAnswer = !isNotValid;
			return validAnswer;
		}

		/// <summary>
		/// Sums the positive percentages of enabled rows; negative values add nothing to the total.
		/// </summary>
		public bool validateMAAnswersAM(){
			bool validAnswer = true;
			double value = 0;
			bool isNotValid = false;
			foreach (var answer in _answers)
			{
				if (answer.Enabled)
				{
					value = value + (answer.doublePercentValue > 0 ? answer.doublePercentValue : 0);
				}
				// Unlike the sum, this check runs over every row, including disabled ones.
				if(!answer.IsValidated){
					isNotValid = true;
				}
			}
			_amTotalScore = value;
			RaisePropertyChanged("AMValidationMessageCount");
			// Example: 33.33 + 33.33 + 33.34 = 100 passes, and 50 + 40 = 90 fails with the advice
			// message. A total above 100 fails but keeps the previous message text.
			if(value >= 99.5 && value <= 100){	//use 99.5~ due to differences from megatools (e.g. 99.999999999 could be generated)
				validAnswer = true;
			}
			else{
				validAnswer = false;
				if(value < 100)
				{
					_amValidationMessage = rm.GetString("main_qprops_maam_validation_advice");
				}
				RaisePropertyChanged("AMValidationMessage");
			}
			validAnswer = (!isNotValid) && validAnswer;	//AND, doesn't use || due to business logic
			return validAnswer;
		}

		public void setAnswers(bool useLetters, int numAnswers, bool advancedMode, bool isMa, bool resetAnswers)
		{
			int count = 0;
			_isMC = !isMa;
			_advancedMode = advancedMode;
			bool isMAMC = advancedMode || isMa;
			foreach (var answer in Answers)
			{
				// A row is enabled when its position is at most numAnswers. Example: with
				// numAnswers 4, rows 0 to 4 are enabled, and in MA or advanced mode row 0 is
				// disabled, leaving rows 1 to 4.
				bool isEnabled = count < numAnswers + 1;
				isEnabled = ((count == 0) && isMAMC) ? false : isEnabled;	//0 is "none of the above" that shall not be active for MC-AM AND MA-AM
				// With letters, the numeric Key is looked up in InverseQuestionPossibleAnswers;
				// int.Parse throws if the Key is not numeric.
				string value = useLetters ? EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(answer.Key)] : answer.Key;
				if (value.CompareTo("none") == 0 || value.CompareTo("-1") == 0)
					value = rm.GetString("tag_qprops_answer_none");	//-1 + none + Ninguno

				answer.updateValues(isEnabled, value);
				// Disabled rows are always cleared so that their old percentages cannot reach the
				// validation sums.
				if (resetAnswers || !isEnabled){
					answer.IsCorrect = false;
					answer.AMPercentValue = "0";
				}
				// The first row gets "-1", the next "0", and so on.
				answer.InternalId = (count - 1).ToString();
				count++;
			}
		}

		/// <summary>
		/// Matches on the displayed Value, not on Key. The row whose Key is "0" is never marked
		/// correct, even when it matches.
		/// </summary>
		public void setCorrectAnswer(string correctValue, bool markOthersAsIncorrect)
		{
			foreach (var answer in Answers)
			{
				if (answer.Value.CompareTo(correctValue) == 0)
				{
					if (answer.Key.CompareTo("0") == 0)
					{
						answer.IsCorrect = false;
						answer.AMPercentValue = "0";
					}
					else
					{
						answer.IsCorrect = true;
						answer.AMPercentValue = "100";
					}
				}
				else if (markOthersAsIncorrect)
				{
					answer.IsCorrect = false;
					answer.AMPercentValue = "0";
				}
			}
		}

		public override void HandleChangeLanguageMessage (ChangeLanguageMessage msg)
		{
			ChangeStringsLocalization ();
		}
		
		/// <summary>
		/// The validation message is reset to the "max 1 correct" text on every call, including the
		/// call from the constructor, which replaces the initial "**".
		/// </summary>
		public override void ChangeStringsLocalization (bool silentChange = false)
		{
			_amValidationMessageCount = rm.GetString("main_qprops_ma_message_count");
			RaisePropertyChanged("AMValidationMessageCount");

			_amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_max1correct");
			RaisePropertyChanged("AMValidationMessage");
		}
		
		public override void HandleChangeToTouchMode (TouchModeMessage msg)
		{}

		public override void Close ()
		{}
	}
}
