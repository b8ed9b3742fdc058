/*
 * Keeps the answer rows of a multiple-answer or multiple-choice question and checks their
 * percentage scores in advanced mode. The constructor builds one row per entry of
 * EnumerationUtils.QuestionPossibleAnswers. setAnswers then picks which rows show, their labels
 * and the mode flags that validateAnswers reads, so it must run before validation means anything.
 * setCorrectAnswer marks rows by value. The validators publish their outcome through ValidAnswers,
 * AMValidationMessage and AMValidationMessageCount.
 */
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.FlowUtils.messages;
using System;
using System.Collections.Generic;

namespace garviNo.TestBuilder.ViewModels
{
    public class MAMCAnswersViewModel : TBViewModel

    {
        public List <MAMCAnswerViewModel> _answers;
        private bool _isMC;
        private bool _advancedMode;
        private bool _validAnswers;
        private double _amTotalScore;
        /// <summary>
        /// The constructor replaces this at once, because ChangeStringsLocalization sets the
        /// localized max-one-correct advice.
        /// </summary>
        private string _amValidationMessage = "**";
        /// <summary>
        /// Localized label that AMValidationMessageCount puts in front of the total score.
        /// </summary>
        private string _amValidationMessageCount = string.Empty;

        public MAMCAnswersViewModel()
        {
            ChangeStringsLocalization();
            _answers = new List<MAMCAnswerViewModel>();
            foreach (var item in EnumerationUtils.QuestionPossibleAnswers)
            {
                _answers.Add(new MAMCAnswerViewModel(item.Value.ToString(), item.Key));
            }

            _validAnswers = true;


        }
        /// <summary>
        /// The lock on _answers is held from the first row until the caller's foreach ends or is
        /// disposed, so a loop body over Answers runs inside it; the validators read _answers
        /// directly.
        /// </summary>
        public IEnumerable<MAMCAnswerViewModel> Answers
        {
            get {
                lock (_answers)
                {
                    foreach (MAMCAnswerViewModel answer in _answers)
                    {
                        yield return answer;
                    }
                }
            }
        }

        public bool ValidAnswers { get { return _validAnswers; } }

        public double AmTotalScore { get { return _amTotalScore; } }
        public string AMValidationMessage { get { return _amValidationMessage; } }
        /// <summary>
        /// Example: a total of 99.99 gives the label followed by ": 99.99".
        /// </summary>
        public string AMValidationMessageCount { get { return _amValidationMessageCount+": "+_amTotalScore; } }
        /// <summary>
        /// Only advanced mode validates; otherwise valid stays true whatever the rows hold.
        /// </summary>
        public bool validateAnswers()
        {
            bool valid = true;
            if (_isMC)
            {
                if (_advancedMode) 
                { 
                    valid = validateMCAnswersAM();
                }
            }
            else
            {
                if (_advancedMode)
                {
                    valid = validateMAAnswersAM();
                }
            }
            _validAnswers = valid;
            RaisePropertyChanged("ValidAnswers");
            return valid;
        }

        /// <summary>
        /// Multiple-choice rule over enabled rows: each must pass IsValidated, one must score
        /// exactly 100, and the rest may carry partial scores. Example: 100, 50, 100 trips the
        /// max-one-correct advice on the third row; 50, 30 ends with the min-one-correct advice. A
        /// row failing IsValidated sets an error but leaves the message alone.
        /// </summary>
        public bool validateMCAnswersAM()
        {
            bool valid=true;
            bool hasOneMarkedCorrect = false;
            bool hasError = false;
            foreach (MAMCAnswerViewModel a in _answers)
            {
                if (a.Enabled)
                {
                    if (a.IsValidated)
                    {
                        if (a.doublePercentValue > 0)
                        {
                            // After the first full-score row, any later row at 100 or more is an
                            // error; before it only an exact 100 counts.
                            if (hasOneMarkedCorrect)
                            {
                                if (a.doublePercentValue >= 100)
                                {
                                    hasError = true;
                                    _amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_max1correct");
                                    RaisePropertyChanged("AMValidationMessage");
                                    break;
                                }
                            }
                            else
                            {
                                if (a.doublePercentValue == 100)
                                {
                                    hasOneMarkedCorrect = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        hasError = true;
                    }
                }
            }
            if (!hasOneMarkedCorrect)
            {
                hasError = true;
                _amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_min1correct");
                RaisePropertyChanged("AMValidationMessage");
            }

            valid = !hasError;
            return valid;
        }

        /// <summary>
        /// Multiple-answer rule: positive scores of enabled rows must sum to between 99.5 and 100,
        /// so 33.33 three times (99.99) passes and 33 three times (99) fails. IsValidated is
        /// checked on every row, enabled or not.
        /// </summary>
        public bool validateMAAnswersAM()
        {
            bool valid = true;
            double totalScore=0;
            bool hasError = false;
            foreach (MAMCAnswerViewModel a in _answers)
            {
                if (a.Enabled)
                {
                    totalScore += a.doublePercentValue > 0 ? a.doublePercentValue : 0;
                }
                if(!a.IsValidated)
                {
                    hasError = true;
                }
            }
            _amTotalScore = totalScore;
            RaisePropertyChanged("AMValidationMessageCount");
            if (totalScore >= 99.5 && totalScore <= 100)
            {
                valid = true;
            }
            else
            {
                valid = false;
                // Only a total below 100 replaces the advice; above 100 the current message is
                // raised unchanged.
                if (totalScore < 100)
                {
                    _amValidationMessage = rm.GetString("main_qprops_maam_validation_advice");
                }
                RaisePropertyChanged("AMValidationMessage");
            }
            valid = !hasError && valid;
            return valid;
        }

        /// <summary>
        /// Rows with index below numAnswers + 1 are shown, so numAnswers 4 shows indexes 0 to 4,
        /// with index 0 hidden in advanced mode or for multiple answers. Hidden rows, and all rows
        /// when resetAnswers is set, lose their mark and score.
        /// </summary>
        public void setAnswers(bool useLetters, int numAnswers, bool advancedMode, bool isMa, bool resetAnswers)
        {
            int i = 0;
            _isMC = !isMa;
            _advancedMode = advancedMode;
            bool forceDontShowFirstAnswer = advancedMode || isMa;
            foreach (MAMCAnswerViewModel a in Answers)
            {
                bool makeVisible = true;
                makeVisible = i < numAnswers + 1;
                makeVisible = ((i == 0 && forceDontShowFirstAnswer) ? false : makeVisible);
                // With letters, the key is parsed with int.Parse, which throws on a non-numeric
                // key.
                string answerTextValue = useLetters ? EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(a.Key)] : a.Key;
                // Either marker gets the localized none label instead of its raw text.
                if(answerTextValue.CompareTo("none") == 0 || answerTextValue.CompareTo("-1") == 0)
                {
                    answerTextValue = rm.GetString("main_qprops_answer_none");
                }
                a.updateValues(makeVisible, answerTextValue);
                if (resetAnswers || !makeVisible)
                {
                    a.IsCorrect = false;
                    a.AMPercentValue = "0";
                }
                // Ids run one behind the index: index 0 gets "-1", index 1 gets "0".
                a.InternalId = (i - 1).ToString();


                i++;
            }
        }

        /// <summary>
        /// Rows match on Value. A matching row whose Key is "0" is cleared instead of marked
        /// correct. Non-matching rows are cleared only when markOthersAsIncorrect is true.
        /// </summary>
        public void setCorrectAnswer(string correctValue, bool markOthersAsIncorrect)
        {
            foreach (MAMCAnswerViewModel a in Answers)
            {
                if (a.Value.CompareTo(correctValue) == 0)
                {
                    if (a.Key.CompareTo("0") == 0)
                    {
                        a.IsCorrect = false;
                        a.AMPercentValue = "0";
                    }
                    else
                    {
                        a.IsCorrect = true;
                        a.AMPercentValue = "100";
                    }
                }
                else if (markOthersAsIncorrect)
                {
                    a.IsCorrect = false;
                    a.AMPercentValue = "0";
                }
            }
        }
        
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        

        /// <summary>
        /// Also resets AMValidationMessage to the max-one-correct advice, replacing whichever
        /// advice a validator last set.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            _amValidationMessageCount = rm.GetString("main_qprops_ma_message_count");
            RaisePropertyChanged("AMValidationMessageCount");
            _amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_max1correct");
            RaisePropertyChanged("AMValidationMessage");
        }

    }
}
