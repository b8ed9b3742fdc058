/*
 * Edits a multiple-choice question held in the inherited _questionDefinition, through a bindable
 * answer-list view model. Property setters and the public set* methods validate input, update
 * local fields and write each change back to the definition through the private _updateQdef*
 * helpers. UpdateVMValues runs the other way: it assigns fields directly and raises notifications,
 * so loading a definition does not write it back. In simple mode there is a single correct answer
 * held in MCCorrectAnswer, while advanced mode keeps a percentage per answer. IsValid combines
 * flags that are set by the QuestionValue setter, by answer validation and by the base class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garviNo.FlowUtils.Services;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;
using System.Globalization;
using garviNo.Flow.ViewModels;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;
using garviNo.Cornerstone.Messaging;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Multiple-choice editor; _questionDefinition, rm, SetProperty and the _validTime and
    /// _validTitle flags come from TagQuestionViewModel.
    /// </summary>
    public class TagMCQuestionViewModel : TagQuestionViewModel
    {
        private bool _advancedMode;
        /// <summary>
        /// Stored without the percent sign, because it is parsed directly as a double when written
        /// to the definition.
        /// </summary>
        private string _penalty = "0";
        private IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private IEnumerable<KeyValuePair<string, int>> _questionPossibleOptions = EnumerationUtils.QuestionPossibleOptions;
        private bool _validValue = true;
        private bool _validQuestionProps = true;

        /// <summary>
        /// Default of 1, kept as text re-formatted in the current culture.
        /// </summary>
        private string _questionValue = "1";
        private bool _useLetters = true;

        /// <summary>
        /// The same default of four choices that ResetQDefAnswers creates.
        /// </summary>
        private int _numberOfChoices = 4;

        /// <summary>
        /// Answer list bound to the view; _answers[0] is the leading "none" entry that
        /// _updateAnswerStrings relabels.
        /// </summary>
        TagMAMCAnswerListViewModel _mcMaAnswersViewModel = new TagMAMCAnswerListViewModel();

        /// <summary>
        /// Replaced in the constructor by the localized "none" text.
        /// </summary>
        private string _mcCorrectAnswer = "None"; //For AdvancedMode false
        
        public TagMCQuestionViewModel(TagEditorViewModel parent)
            : base(parent)
        {
            // Run silently so the labels exist before any binding reads them; _updateAnswerStrings
            // reads _answers[0], which the field initializer has already created.
            this.ChangeStringsLocalization(true);
            this._mcCorrectAnswer = rm.GetString("tag_qprops_answer_none"); 
        }

        public string Penalty
        {
            // Adds a percent sign for display, so values read from this getter cannot be passed
            // back to Double.Parse as they are.
            get { return this._penalty + "%"; }
            set
            {
                this.SetProperty(ref this._penalty, value);
                // Parses the raw string into the definition; a value that is not a number in the
                // current culture throws FormatException here.
                this._updateQdefPenalty();
            }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                // The pairs are yielded lazily, so the lock body runs only while a caller
                // enumerates.
                lock (QuestionPenalties)
                {
                    foreach (var penalty in this._questionPenalties)
                    {
                        yield return penalty;
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionPossibleOptions
        {
            get
            {
                lock (QuestionPossibleOptions)
                {
                    foreach (var possibleOption in this._questionPossibleOptions)
                    {
                        yield return possibleOption;
                    }
                }
            }
        }

        public string QuestionValue
        {
            get { return this._questionValue; }
            set 
            {
                //Validacion
                try
                {
                    // Current culture is used, so "2.5" and "2,5" are each accepted only under the
                    // culture that uses that decimal separator.
                    double aux = Double.Parse(value, CultureInfo.CurrentCulture); //Make sure the string is just numbers

                    // The ArgumentException thrown here is not caught by the catch clauses below,
                    // so it reaches the caller after the invalid flag has been raised.
                    if (aux < 0) 
                    { //Avoid negative numbers 
                        this._validValue = false;
                        this._raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }

                    // Validity is set and announced before storing, so IsValid turns true again as
                    // soon as a parsable, non-negative value arrives.
                    this._validValue = true;
                    this._raiseIsValidChange();

                    //Formating
                    string numericValue = aux.ToString(CultureInfo.CurrentCulture);
                    // Stores the re-formatted number, so in an English culture "2.50" is stored
                    // and shown as "2.5".
                    this.SetProperty(ref this._questionValue, numericValue);
                    this._updateQdefQuestionValue();
                }
                catch (ArgumentNullException)
                {
                    //Forcing Validation messages
                    this._validValue = false;
                    // Raised before throwing, so IsValid reports false even though the setter
                    // fails.
                    this._raiseIsValidChange();

                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch(FormatException)
                {
                    this._validValue = false;
                    this._raiseIsValidChange();

                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch(OverflowException)
                {
                    this._validValue = false;
                    this._raiseIsValidChange();

                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
            }
        }


        public bool UseLetters
        {
            get { return this._useLetters; }
            set
            {
                this.SetProperty(ref this._useLetters, value);
                // Only the flag is stored before this call; the helper then converts every answer
                // and reloads the view model.
                this._updateQdefUseLetters();
            }
        }

        public int NumberOfChoices
        {
            get { return this._numberOfChoices; }
            set
            {
                // Only stores the count; setAnswersNumber rebuilds the answer list and the
                // definition.
                this.SetProperty(ref this._numberOfChoices, value);
            }
        }

        public bool AdvancedMode
        {
            get { return this._advancedMode; }
            set
            {
                // Compares with the definition rather than the field, because the definition only
                // takes the new mode at the end of setAdvancedMode.
                if (this._questionDefinition.AdvancedMode == value) return;

                this.SetProperty(ref this._advancedMode, value);
                // Must follow SetProperty, because setAdvancedMode reads AdvancedMode to decide
                // the direction of conversion.
                setAdvancedMode();
                if(AdvancedMode)
                    FlowViewModel.messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Event = EventWindows.AdvancedModeOn });                
                else
                    FlowViewModel.messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Event = EventWindows.AdvancedModeOff });            
            }
        }

        /// <summary>
        /// Me dice si en general todas las propiedades de la pregunta multiple choice son Validas.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // All four flags must hold; _validTime and _validTitle belong to the base class.
                return this._validValue && this._validTime && this._validQuestionProps && this._validTitle; 
            }
        }

        public TagMAMCAnswerListViewModel MCMAAnswersVM
        {
            get { return this._mcMaAnswersViewModel; }
        }

        public IEnumerable<TagMAMCAnswerViewModel> MCMAAnswers
        {
            get { return this._mcMaAnswersViewModel.Answers; }
        }

        public string MCCorrectAnswer {
            get { return this._mcCorrectAnswer; }
            set { this.SetProperty(ref this._mcCorrectAnswer, value); }
        }

         public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
            // A null definition leaves every field unchanged.
            if (questionDefinition == null) return;

            base.UpdateVMValues(questionDefinition);
            // Fields are assigned directly rather than through their setters, so loading neither
            // writes back to the definition nor throws the setters' validation exceptions.
            this._questionValue = this._questionDefinition.Value.ToString(CultureInfo.CurrentCulture);

            base.RaisePropertyChanged("QuestionValue");

            // With resetAnswers, the definition is replaced by four blank letter answers in simple
            // mode before the reads below.
            if (resetAnswers) //Reset Answers
                this.ResetQDefAnswers();

            this._advancedMode = this._questionDefinition.AdvancedMode;
            base.RaisePropertyChanged("AdvancedMode");

            this._useLetters = this._questionDefinition.UseLetters;
            base.RaisePropertyChanged("UseLetters");

            // The count follows the definition, so a definition with six answers sets six choices.
            this._numberOfChoices = this._questionDefinition.Answers.Count;
            base.RaisePropertyChanged("NumberOfChoices");

            //Update List
            updateAnswerListVM(true); 

            // Penalty and the single correct answer only apply outside advanced mode.
            if (!_advancedMode)
            {
                var correct = this._questionDefinition.GetCorrectAnswers();
                // Zero correct answers or more than one both fall back to the localized "none"
                // text.
                if (correct != null && correct.Count == 1)
                {
                    _mcCorrectAnswer = correct[0].Answer;
                }
                else // no single correct answer
                {
                    _mcCorrectAnswer = rm.GetString("tag_qprops_answer_none");
                }
                base.RaisePropertyChanged("MCCorrectAnswer");

                this._penalty = (this._questionDefinition.Penalty).ToString(CultureInfo.CurrentCulture);
                base.RaisePropertyChanged("Penalty");
            }

            // Maps definition answers to list entries by position: with three definition answers,
            // the first three entries that are not blank take Answers[0], [1] and [2].
            int qDefAnswersCount = 0; //To avoid going through all the list
            foreach (TagMAMCAnswerViewModel answer in this._mcMaAnswersViewModel.Answers)
            {
                // The blank entry with key "-1" has no counterpart in the definition, so it does
                // not advance the index.
                if (answer.Key.CompareTo("-1") == 0) continue; //Avoid the blank option
                if (qDefAnswersCount >= _numberOfChoices) break; //Only active answers

                //Update with the right values
                answer.AMPercentValue = this._questionDefinition.Answers[qDefAnswersCount].PercentValue.ToString(CultureInfo.CurrentCulture);
                answer.IsCorrect = this._questionDefinition.Answers[qDefAnswersCount].IsCorrect;
                answer.Enabled = true;
                qDefAnswersCount++;
            }

        }

        public void updateAnswerListVM(bool resetAnswers) 
        {
            // Rebuilds the list for the current letters setting, count and mode; resetAnswers is
            // passed through to the list.
            this._mcMaAnswersViewModel.setAnswers(this._useLetters, this._numberOfChoices, this.AdvancedMode, false, resetAnswers);
            this.RaisePropertyChanged("MCMAAnswers");
        }

        public void setAnswersNumber(string selectedAnswerNumber)
        {
            // int.Parse throws on text that is not a whole number, before any state changes.
            this.NumberOfChoices = int.Parse(selectedAnswerNumber);
            // The list must be rebuilt first, because _updateQdefNumberOfChoices copies the new
            // enabled entries from it.
            this.updateAnswerListVM(false);
            this.RaisePropertyChanged("NumberOfChoices");
            this._updateQdefNumberOfChoices();
            this.validateMCMAAnswers();
        }

        public void setMCCorrectAnswer(string correctValue) {
            // Sets the list first, then the stored text, then the definition; the definition
            // answer whose DisplayValue equals correctValue becomes the 100% answer.
            this._mcMaAnswersViewModel.setCorrectAnswer(correctValue, true);
            this.MCCorrectAnswer = correctValue;
            this._updateQdefRightAnswer();
        }

        public void updateMAMC_AMPercentValue(string answerKey) 
        {
            this._updateQdefAMPercentValue(answerKey);
            this.validateMCMAAnswers();
            // Raises a notification under the field's name so that the Enabled state of the
            // entries is refreshed.
            this.RaisePropertyChanged("_mcMaAnswersViewModel"); //To Update Enabled/Disabled 
        }

        public void setAdvancedMode()
        {
            // Returns early when no definition is loaded yet.
            if (this._questionDefinition == null) return; //If you load the advanced mode before loading Qdef

            if (this.AdvancedMode == this._questionDefinition.AdvancedMode) return; //If it is set to be the same behavior as before. Dont update.

            // Rebuilds the list for the new mode without resetting it, before its percentages are
            // converted.
            this.updateAnswerListVM(false);

            if (this.AdvancedMode)
            {
                this._updateMCCorrectAnswerAM();
            }
            else
            {
                this._updateMCCorrectAnswerNotAM();
            }
            this.validateMCMAAnswers();
            // The definition takes the mode last; the guards above and the setter's check compare
            // against it.
            this._updateQdefAdvancedMode();
        }

        public void setQuestionPenalty(string selectedPenalty)
        {
            // The Penalty setter already writes to the definition, so the next call writes the
            // same value again.
            this.Penalty = selectedPenalty;
            this._updateQdefPenalty();
        }

        /// <summary>
        /// Concatenates the Value of each enabled correct entry; with entries "a", "b" and "c"
        /// where "a" and "c" are correct, the result is "ac".
        /// </summary>
        public string getMCMARightAnswersString() {
            string rightAnswers = string.Empty;

            foreach (TagMAMCAnswerViewModel answer in this._mcMaAnswersViewModel.Answers)
            {
                if (answer.Enabled)
                {
                    rightAnswers += answer.IsCorrect ? answer.Value : string.Empty;
                }
            }
            return rightAnswers;
        }

        /// <summary>
        /// Guarda si todas las respuestas representan todos los 100% de pregunta o si existe alguna que sea mas del 100%.
        /// </summary>
        private void validateMCMAAnswers() {
            // The list decides validity; the private result feeds IsValid.
            this._validQuestionProps = this._mcMaAnswersViewModel.validateAnswers();
            this._raiseIsValidChange();
        }

        /// <summary>
        /// Prepara las respuestas para mc/ma
        /// </summary>
        private void _updateMCCorrectAnswerAM() {
            var correctCount = 0;
            foreach (TagMAMCAnswerViewModel answer in this._mcMaAnswersViewModel.Answers)
            {
                if (!answer.Enabled)
                {
                    continue;
                }

                // Entering advanced mode turns each check mark into a percentage, 100 when correct
                // and 0 otherwise.
                answer.doublePercentValue = answer.IsCorrect ? 100 : 0;
                answer.AMPercentValue = Math.Round(answer.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);

                if(answer.IsCorrect) 
                    correctCount++;
            }

            // With more than one correct answer, selects the leading "none" entry; in the
            // definition, any answer whose DisplayValue does not match that text loses its correct
            // flag and drops to 0%.
            if(correctCount > 1)
                this.setMCCorrectAnswer(this._mcMaAnswersViewModel._answers[0].Value);

            this._updateQdefRightAnswer();
        }

        /// <summary>
        /// Set MC-MA answer values (Non Advanced)
        /// </summary>
        private void _updateMCCorrectAnswerNotAM() {
            var correctCount = 0;
            foreach (TagMAMCAnswerViewModel answer in this._mcMaAnswersViewModel.Answers)
            {
                if (!answer.Enabled) continue;  //If it is not active, do nothing

                // Leaving advanced mode keeps an answer correct only at exactly 100, so a 50/50
                // split leaves both answers incorrect at 0.
                answer.IsCorrect = answer.doublePercentValue == 100; //is the selected
                answer.doublePercentValue = answer.IsCorrect ? 100 : 0;
                answer.AMPercentValue = Math.Round(answer.doublePercentValue, 2).ToString(CultureInfo.CurrentCulture);

                if (answer.IsCorrect)
                {
                    correctCount++;
                    // The last entry at 100 becomes the single correct answer; if none is at 100,
                    // _mcCorrectAnswer keeps its previous text.
                    this._mcCorrectAnswer = answer.Value;
                }
            }

            // Two or more entries at 100 fall back to the leading "none" entry.
            if (correctCount > 1)
                this.setMCCorrectAnswer(this._mcMaAnswersViewModel._answers[0].Value);

            this._updateQdefRightAnswer(); //Single answer is automatically 100 because you cannot change the percent
            this.RaisePropertyChanged("MCCorrectAnswer");
        }

        public override void ResetQDefAnswers()
        {
            // Always four, whatever the count was before.
            var answerCount = 4;  //The view model has 4 answers by default
            var newAnswers = new List<FlowAnswer>();

            // The new empty list is assigned first, so the loop fills the definition's own list.
            _questionDefinition.Answers = newAnswers;
            // Assigned without a notification; UpdateVMValues later overwrites it from
            // Answers.Count and raises the change.
            _numberOfChoices = answerCount;
            _questionDefinition.AdvancedMode = false;
            _questionDefinition.UseLetters = true;

            for (int cont = 0; cont < answerCount; cont++)
            {
                // The lookup is 1-based, so choices 0 to 3 take the entries for 1 to 4, with
                // InternalId "0" to "3".
                string answerValue = EnumerationUtils.InverseQuestionPossibleAnswers[cont + 1];
                FlowAnswer questionChoices = new FlowAnswer
                {
                    DisplayValue = answerValue,
                    Answer = answerValue,
                    InternalId = cont.ToString(),
                    IsCorrect = false,
                    PercentValue = 0
                };

                _questionDefinition.Answers.Add(questionChoices);
            }
        }

        private void _updateQdefUseLetters()
        {
            // Returns early when the definition already uses this setting, which also stops the
            // reload below from looping.
            if (this._questionDefinition.UseLetters == this.UseLetters) return;

            this._questionDefinition.UseLetters = this.UseLetters;
            foreach (FlowAnswer answer in this._questionDefinition.Answers)
            { 
                // Letters are produced by looking up the stored number, and numbers by looking up
                // the stored letter, so each Answer must hold a form the other map knows.
                var display = this.UseLetters //How Displayed
                    ? EnumerationUtils.InverseQuestionPossibleAnswers[int.Parse(answer.Answer)]
                    : EnumerationUtils.QuestionPossibleAnswers[answer.Answer].ToString();

                answer.Answer = answer.DisplayValue = display;
            }
            // Reloads without resetting, so the list and correct-answer text show the new labels.
            this.UpdateVMValues(this._questionDefinition, false);
        }

        private void _updateQdefPenalty()
        {
            this._questionDefinition.Penalty = Double.Parse(this._penalty, CultureInfo.CurrentCulture);
        }

        private void _updateQdefAdvancedMode()
        {
            this._questionDefinition.AdvancedMode = this.AdvancedMode;
        }

        private void _updateQdefNumberOfChoices()
        {
            var oldAnswerCount = this._questionDefinition.Answers.Count;
            // Positive when growing and negative when shrinking; zero changes nothing.
            var answerDiff = this.NumberOfChoices - oldAnswerCount;
            
            if (answerDiff > 0) 
            {
                var answerCount = 0;
                FlowAnswer questionChoices;

                foreach (TagMAMCAnswerViewModel answer in this._mcMaAnswersViewModel.Answers)
                {
                    // Skips the leading entry plus the entries already in the definition; growing
                    // from 4 to 6 skips entries 0 to 4 and adds entries 5 and 6 with InternalId
                    // "5" and "6".
                    if (answerCount < oldAnswerCount + 1) 
                    {
                        answerCount++; 
                        continue; //avoid the answers I alredy have
                    }

                    if (answer.Enabled)
                    {
                        
                        questionChoices = new FlowAnswer
                        {
                            DisplayValue = answer.Value, 
                            Answer = this._questionDefinition.UseLetters ? answer.Value : answer.Key,
                            InternalId = answerCount.ToString(),
                            IsCorrect = answer.IsCorrect,
                            PercentValue = Double.Parse(answer.AMPercentValue, CultureInfo.CurrentCulture),
                            CreatedTime = DateTime.Now //Needed to assure the list is created in the right order.
                        };
                        this._questionDefinition.Answers.Add(questionChoices);
                    }

                    // Stops once the counter reaches the new count, so no more entries than
                    // requested are added.
                    if (answerCount >= this.NumberOfChoices) break; //All possible answers are in there
                    answerCount++;
                }
            }
            else if(answerDiff < 0) 
            {
                // Removes from the end: shrinking from 6 to 4 removes Answers[5] and then
                // Answers[4].
                for (int cont = oldAnswerCount; cont > NumberOfChoices; cont--) {
                    this._questionDefinition.Answers.Remove(this._questionDefinition.Answers[cont-1]);
                }
            }
        }

        private void _updateQdefQuestionValue()
        {
            this._questionDefinition.Value = Double.Parse(this._questionValue, CultureInfo.CurrentCulture);
        }

        private void _updateQdefRightAnswer()
        {
            foreach (FlowAnswer answer in this._questionDefinition.Answers)
            {
                // Matches on DisplayValue, so every answer whose label equals the stored text
                // becomes correct at 100 and all others become 0; if none match, no answer is
                // correct.
                if (answer.DisplayValue.CompareTo(this._mcCorrectAnswer) != 0)
                {
                    answer.IsCorrect = false;
                    answer.PercentValue = 0;
                }
                else
                {
                    answer.IsCorrect = true;
                    answer.PercentValue = 100;
                }
            }
        }

        private void _updateQdefAMPercentValue(string answerKey)
        {
            TagMAMCAnswerViewModel correctAnswerVM = null;
            string correctAnswerKey = string.Empty;
            foreach (TagMAMCAnswerViewModel answer in this._mcMaAnswersViewModel.Answers) //Search its name
            {
                // Finds the list entry by Key; an unknown key leaves the definition unchanged.
                if (answer.Key.CompareTo(answerKey) != 0) continue;
                correctAnswerVM = answer;
                break;
            }

            if (correctAnswerVM != null)
            {
                foreach (FlowAnswer qDefAnswer in this._questionDefinition.Answers) //Search it in qDef
                {
                    // Definition and list entries are linked through InternalId.
                    if (qDefAnswer.InternalId.CompareTo(correctAnswerVM.InternalId) != 0) continue;
                    // Stops without changes when the percentage is unchanged.
                    if (qDefAnswer.PercentValue == Double.Parse(correctAnswerVM.AMPercentValue, CultureInfo.CurrentCulture)) break;
                    qDefAnswer.PercentValue = Double.Parse(correctAnswerVM.AMPercentValue, CultureInfo.CurrentCulture);
                    // Any positive percentage counts as correct: 25 marks the answer correct and 0
                    // clears it.
                    qDefAnswer.IsCorrect = qDefAnswer.PercentValue > 0;
                    correctAnswerVM.IsCorrect = qDefAnswer.PercentValue > 0; //This saves the check box UI
                    break;
                }
            }
        }

        #region Localization Methods

        public string TextValue
        {
            get { return this.textValue; } 
            set { this.SetProperty(ref this.textValue, value); }
        }
        public string TextPenalty
        {
            get { return this.textPenalty; }
            set { this.SetProperty(ref this.textPenalty, value); }
        }
        public string TextUseLetters
        {
            get { return this.textUseLetters; }
            set { this.SetProperty(ref this.textUseLetters, value); }
        }
        public string TextAnswer
        {
            get { return this.textAnswer; }
            set { this.SetProperty(ref this.textAnswer, value); }
        }

        public string TextNumberOfChoices
        {
            get { return this.textNumberOfChoices; }
            set { this.SetProperty(ref this.textNumberOfChoices, value); }
        }

        public string TextAdvancedMode
        {
            get { return this.textAdvancedMode; }
            set { this.SetProperty(ref this.textAdvancedMode, value); }
        }

        public string TextPartialCredit
        {
            get { return this.textPartialCredit; }
            set { this.SetProperty(ref this.textPartialCredit, value); }
        }

        private string textValue;
        private string textPenalty;
        private string textUseLetters;
        private string textAnswer;
        private string textNumberOfChoices;
        private string textAdvancedMode;
        private string textPartialCredit;

        private void _updateAnswerStrings() {
            if (_mcCorrectAnswer != null)
            {
                // Compares before relabelling the leading entry, so a correct answer that still
                // holds the old language's "none" text is switched to the new language.
                if (_mcCorrectAnswer.CompareTo(_mcMaAnswersViewModel._answers[0].Value) == 0 || string.IsNullOrWhiteSpace(_mcCorrectAnswer)) {
                    MCCorrectAnswer = rm.GetString("tag_qprops_answer_none");
                }
            }
            _mcMaAnswersViewModel._answers[0].Value = rm.GetString("tag_qprops_answer_none"); //description in combo box change
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Only the base call receives silentChange; the setters below always notify.
            base.ChangeStringsLocalization(silentChange);
            TextValue = rm.GetString("tag_qprops_value");
            TextPenalty = rm.GetString("tag_qprops_penalty");
            TextUseLetters = rm.GetString("tag_qprops_use_letters");
            TextAnswer = rm.GetString("tag_qprops_answer");
            TextNumberOfChoices = rm.GetString("tag_qprops_num_choices");
            TextAdvancedMode = rm.GetString("tag_qprops_advancedmode");
            TextPartialCredit = rm.GetString("tag_qprops_partialcredit");
            // Runs last so the leading entry and the correct-answer text use the language that was
            // just loaded.
            _updateAnswerStrings();
        }
        #endregion

    }
}
