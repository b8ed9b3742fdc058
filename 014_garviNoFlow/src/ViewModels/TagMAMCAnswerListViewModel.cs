/*
 * Holds the answer rows of a multiple-choice or multiple-answer question in the tag editor and
 * checks their percent credits in advanced mode. The constructor creates one row per entry in
 * EnumerationUtils.QuestionPossibleAnswers. setAnswers then enables the rows, labels them and
 * numbers them, and setCorrectAnswer marks the matching row with full credit. validateAnswers
 * chooses the MC or MA rule from the flags that setAnswers stores, and publishes ValidAnswers, the
 * validation message and the running total.
 */
using System;
using garviNo.FlowUtils.Services;
using garviNo.Flow.Services;
using System.Collections.Generic;

namespace garviNo.Flow.ViewModels
{
    public class TagMAMCAnswerListViewModel : FlowViewModel
    {
        /// <summary>
        /// One row per possible-answer entry, in dictionary order. Position 0 is the special first
        /// entry that setAnswers enables only in basic multiple choice.
        /// </summary>
        public List<TagMAMCAnswerViewModel> _answers;
        private bool _isMC;
        private bool _advancedMode;
        private bool _validAnswers;
        private double _amTotalScore;
        /// <summary>
        /// Placeholder text, replaced by the localized message when the constructor calls
        /// ChangeStringsLocalization.
        /// </summary>
        private string _amValidationMessage = "**";
        private string _amValidationMessageCount = String.Empty;

        /// <summary>
        /// Each row receives the entry's numeric value as text first and its name second.
        /// setAnswers later parses that numeric text to look up the letter form.
        /// </summary>
        public TagMAMCAnswerListViewModel()
        {
            ChangeStringsLocalization();
            _answers = new List<TagMAMCAnswerViewModel>();
            foreach (KeyValuePair<string, int> entry in EnumerationUtils.QuestionPossibleAnswers)
            {
                _answers.Add(new TagMAMCAnswerViewModel(entry.Value.ToString(), entry.Key));
            }
            _validAnswers = true;
        }

        public IEnumerable<TagMAMCAnswerViewModel> Answers
        {
            get
            {
                lock (Answers)
                {
                    foreach (var answer in _answers)
                    {
                        yield return answer;
                    }
                }
            }
        }

        public bool ValidAnswers
        {
            get
            {
                return _validAnswers;
            }
        }

        public double AmTotalScore
        {
            get
            {
                return _amTotalScore;
            }
        }

        public string AMValidationMessage
        {
            get
            {
                return _amValidationMessage;
            }
        }

        /// <summary>
        /// Combines the localized prefix with the MA total, such as "prefix: 99.9". The total
        /// updates only when validateMAAnswersAM runs.
        /// </summary>
        public string AMValidationMessageCount
        {
            get
            {
                return _amValidationMessageCount + ": " + _amTotalScore;
            }
        }

        /// <summary>
        /// Outside advanced mode there are no checks, and the answers count as valid. The result is
        /// stored and announced so the view can react.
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
            else // MultipleAnswers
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
        /// Among enabled rows, the first one with exactly 100 counts as the correct answer. Any
        /// later row at 100 or more fails the check and stops the scan. For example, the percents
        /// 50, 100, 100 fail on the third row, while 50, 100, 30 pass. A row that fails its own
        /// validation also fails the check but leaves the message unchanged.
        /// </summary>
        public bool validateMCAnswersAM()
        {
            bool retVal = true;
            bool foundCorrectAnswer = false;
            bool invalidCorrectAnswer = false;
            foreach (TagMAMCAnswerViewModel answer in _answers)
            {
                if (answer.Enabled)
                {
                    //check valid format
                    if (answer.IsValidated)
                    {
                        if (answer.doublePercentValue > 0)
                        {
                            if (!foundCorrectAnswer)
                            {
                                if (answer.doublePercentValue == 100)
                                {
                                    foundCorrectAnswer = true;
                                }
                            }
                            else
                            {
                                if (answer.doublePercentValue >= 100)
                                {
                                    invalidCorrectAnswer = true;
                                    _amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_max1correct");
                                    RaisePropertyChanged("AMValidationMessage");
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        //one of the answer is not valid by itself
                        invalidCorrectAnswer = true;
                    }
                }
            }
            // Fails when no enabled row reached exactly 100, including the case where no rows are
            // enabled.
            if (!foundCorrectAnswer)
            {
                invalidCorrectAnswer = true;
                _amValidationMessage = rm.GetString("tag_qprops_mcam_validation_advice_min1correct");
                RaisePropertyChanged("AMValidationMessage");
            }
            retVal = !invalidCorrectAnswer;
            
            return retVal;
        }

        /// <summary>
        /// Adds up the positive percents of the enabled rows and accepts a total from 99.5 to 100,
        /// leaving room for rounded thirds: 33.3 × 3 = 99.9 passes. The advice message is replaced
        /// only when the total is below 100.
        /// </summary>
        public bool validateMAAnswersAM()
        {
            bool retVal = true;
            double accumPercent = 0;
            bool invalidInputs = false;
            foreach (TagMAMCAnswerViewModel answer in _answers)
            {
                if (answer.Enabled)
                {
                    accumPercent += (answer.doublePercentValue > 0 ? answer.doublePercentValue : 0);
                }
                // This validity check covers every row, including disabled ones, unlike the sum
                // above.
                if(!answer.IsValidated)
                {
                    //there is at least one invalid value in the editable fields (value outside range [0,100] or blank)
                    invalidInputs = true;
                }
            }
            _amTotalScore = accumPercent;
            RaisePropertyChanged("AMValidationMessageCount"); //for now, this is the only df on MAAM
            //change to comply with partial credit
            if (accumPercent >= 99.5 && accumPercent <= 100)
            {
                retVal = true;
            }
            else
            {
                retVal = false;
                if (accumPercent < 100)
                {
                    _amValidationMessage = rm.GetString("tag_qprops_maam_validation_advice");
                }
                RaisePropertyChanged("AMValidationMessage");
            }
            retVal = (!invalidInputs) && retVal;
            
            return retVal;
        }

        /// <summary>
        /// Stores the MC/MA and advanced flags for validateAnswers, then configures each row by
        /// position. It sets whether the row is active, its label and its internal id, and it
        /// clears the credit of rows that are inactive or being reset.
        /// </summary>
        public void setAnswers(bool useLetters, int numAnswers, bool advancedMode, bool isMa, bool resetAnswers)
        {
            int index = 0;
            _isMC = !isMa;
            _advancedMode = advancedMode;
            bool otherValues = advancedMode || isMa;
            foreach (TagMAMCAnswerViewModel answer in Answers)
            {
                //active
                bool active = index < (numAnswers + 1);
                // Rows 0 to numAnswers are candidates, and row 0 is dropped in advanced or MA
                // mode. With numAnswers 4, basic MC enables rows 0 to 4, and the other modes
                // enable rows 1 to 4.
                active = (index != 0 || !otherValues) && active;
                //value
                string value = useLetters ? EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(answer.Key)] : answer.Key;
                // Both the literal "none" and "-1" show the localized none label.
                if (value.CompareTo("none") == 0 || value.CompareTo("-1") == 0)
                {
                    value = rm.GetString("tag_qprops_answer_none");
                }
                answer.updateValues(active, value);
                //reset if need to be resetted or not active
                if (resetAnswers || !active)
                {
                    answer.IsCorrect = false;
                    answer.AMPercentValue = "0";
                }
                //internal id
                answer.InternalId = (index-1).ToString();
                index++;
            }
        }

        /// <summary>
        /// Matches rows by their shown Value. A matching row gets full credit unless its Key is
        /// "0", in which case it is cleared. Non-matching rows are cleared only when
        /// markOthersAsIncorrect is set.
        /// </summary>
        public void setCorrectAnswer(string correctValue, bool markOthersAsIncorrect)
        {
            foreach (TagMAMCAnswerViewModel answer in Answers)
            {
                if (answer.Value.CompareTo(correctValue)==0)
                {
                    //mark as correct answer and validate the percent value
                    if (answer.Key.CompareTo("0")==0)
                    {
                        //responses by key
                        answer.IsCorrect = false;
                        answer.AMPercentValue = "0";
                    }
                    else
                    {
                        //responses by number/letter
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

        #region IRoutedViewModel 
        override public void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Besides setting the count prefix, this resets the validation message to the
        /// at-most-one-correct advice, whatever the last validation produced.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            _amValidationMessageCount = rm.GetString("main_qprops_ma_message_count");
            RaisePropertyChanged("AMValidationMessageCount");
            _amValidationMessage = rm.GetString("main_qprops_mcam_validation_advice_max1correct");
            RaisePropertyChanged("AMValidationMessage");
        }

        public override void HandleChangeToTouchMode(garviNo.Flow.Messages.TouchModeMessage msg)
        {
        }

        public override void Close()
        {
            //not in use
        }
        #endregion
    }
}
