/*
 * Coordinates the question editor: it owns one sub-view-model per question type, loads a question,
 * and hands its definition to the sub-view-model that matches the definition's QuestionType. On
 * saving or leaving, it talks to the rest of the program through the message router and the
 * session controller. The id constructor fetches the question from the current session and
 * snapshots its definition into _OldflowQuestionDefinition before loading; the question
 * constructor takes the given question and takes no snapshot. Whether that snapshot exists decides
 * which path each of Save, CloseView and Cancel takes: with it, an edited question is saved or
 * restored; without it, the impromptu message is sent. The type indices 0 to 6 used by
 * ValidateQuestion and UpdateQdefQuestionType must match the QuestionTypeValue each sub-view-model
 * reports.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using FlowDomain;
using System.Collections.Generic;

using System;
using System.Linq;
using System.Text;

using System.Globalization;
using System.Runtime.Serialization.Formatters;

namespace garviNo.Flow.ViewModels
{
    public class EditEditorViewModel : FlowViewModel
    {
        /// <summary>
        /// The question being edited; SaveEditQuestion recomputes its AnswerStats and hands it back
        /// to the session.
        /// </summary>
        private FlowDomain.FlowQuestion _flowQuestion;
        /// <summary>
        /// Definition obtained from _flowQuestion.getQuestionDefinition() and passed to the
        /// sub-view-models, which edit it directly.
        /// </summary>
        private FlowDomain.FlowQuestionDefinition _flowQuestionDefinition;
        /// <summary>
        /// Snapshot taken by SaveOldQuestionInfo; null means no snapshot, which sends Save,
        /// CloseView and Cancel down the impromptu path.
        /// </summary>
        private FlowDomain.FlowQuestionDefinition _OldflowQuestionDefinition;
        /// <summary>
        /// Null or empty makes _resetVM fetch the session's last question instead of looking one up
        /// by id; both constructors replace the "-1" default.
        /// </summary>
        private string _InternalId = "-1";
        private string _QuestionId;
        private string _OldTitle;
        

        /// <summary>
        /// Written only by ValidateQuestion and read only by Save; an index outside 0 to 6 leaves
        /// its previous value, which starts as false.
        /// </summary>
        private bool IsValidQuestionForLauch;
        /// <summary>
        /// Backs IsIsTouchMode: false when the editor is built from an id, true when it is built
        /// from a question.
        /// </summary>
        private bool _touch;

        private string _TextGuardar;

        /// <summary>
        /// The seven sub-view-models are created before _resetVM because LoadQuestionProperties
        /// dispatches to them; creating them afterwards would leave the matching property null when
        /// it is called.
        /// </summary>
        public EditEditorViewModel(string InternalId)
        {
            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            IsIsTouchMode = false;

            QuestionTFVM = new EditTFQuestionViewModel(this);
            QuestionMCVM = new EditMCQuestionViewModel(this);
            QuestionMAVM = new EditMAQuestionViewModel(this);
            QuestionSTVM = new EditSTQuestionViewModel(this);
            QuestionNUVM = new EditNUQuestionViewModel(this);
            QuestionCOVM = new EditCOQuestionViewModel(this);
            QuestionINVM = new EditINQuestionViewModel(this);

            _InternalId = InternalId;

            _resetVM();

            // The header's style-class string starts from the global touch setting and is later
            // switched by HandleChangeToTouchMode.
            IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";
        }
        /// <summary>
        /// Builds the editor around a question already in hand: there is no session lookup and no
        /// SaveOldQuestionInfo call, so the snapshot stays null unless that public method is called
        /// later.
        /// </summary>
        public EditEditorViewModel(FlowDomain.FlowQuestion quest)
        {

            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            IsIsTouchMode = true;

            QuestionTFVM = new EditTFQuestionViewModel(this);
            QuestionMCVM = new EditMCQuestionViewModel(this);
            QuestionMAVM = new EditMAQuestionViewModel(this);
            QuestionSTVM = new EditSTQuestionViewModel(this); 
            QuestionNUVM = new EditNUQuestionViewModel(this);
            QuestionCOVM = new EditCOQuestionViewModel(this);
            QuestionINVM = new EditINQuestionViewModel(this);

            _InternalId = quest.getQuestionDefinition().InternalId;
            _flowQuestion = quest;
            _flowQuestionDefinition = _flowQuestion.getQuestionDefinition();

            IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";

            LoadQuestionProperties(false);
        }

        public bool IsIsTouchMode
        {
            get { return _touch; }
            set { SetProperty(ref _touch, value); }
        }
        /// <summary>
        /// Sets the session controller's modal-window flag.
        /// </summary>
        public void SetModalMode(bool IsModelMode)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = IsModelMode;
        }
        public string TextGuardar
        {
            get { return _TextGuardar; }
            set { SetProperty<string>(ref _TextGuardar, value); }
        }
        private string _TextCancelar;
        public string TextCancelar
        {
            get { return _TextCancelar; }
            set { SetProperty<string>(ref _TextCancelar, value); }
        }
        private string _lTitleQuestionEdit;
        public string lTitleQuestionEdit
        {
            get { return _lTitleQuestionEdit; }
            set { SetProperty<string>(ref _lTitleQuestionEdit, value); }
        }
        /// <summary>
        /// Index of the active type, taken from the matching sub-view-model's QuestionTypeValue; it
        /// is exposed read-only, so LoadQuestionProperties raises its change notification by hand.
        /// </summary>
        private int _questionTypeSelected = 0;
        public int QuestionTypeSelected { get { return _questionTypeSelected; } }
        private EditTFQuestionViewModel _questionTFVM;

        public EditTFQuestionViewModel QuestionTFVM
        {
            get { return _questionTFVM; }
            set { SetProperty(ref _questionTFVM, value); }
        }
        private EditMCQuestionViewModel _questionMCVM;

        public EditMCQuestionViewModel QuestionMCVM
        {
            get { return _questionMCVM; }
            set { SetProperty(ref _questionMCVM, value); }
        }
        private EditMAQuestionViewModel _questionMAVM;

        public EditMAQuestionViewModel QuestionMAVM
        {
            get { return _questionMAVM; }
            set { SetProperty(ref _questionMAVM, value); }
        }
        private EditSTQuestionViewModel _questionSTVM;

        public EditSTQuestionViewModel QuestionSTVM
        {
            get { return _questionSTVM; }
            set { SetProperty(ref _questionSTVM, value); }
        }
        private EditNUQuestionViewModel _questionNUVM;

        public EditNUQuestionViewModel QuestionNUVM
        {
            get { return _questionNUVM; }
            set { SetProperty(ref _questionNUVM, value); }
        }
        private EditCOQuestionViewModel _questionCOVM;

        public EditCOQuestionViewModel QuestionCOVM
        {
            get { return _questionCOVM; }
            set { SetProperty(ref _questionCOVM, value); }
        }
        private EditINQuestionViewModel _questionINVM;

        public EditINQuestionViewModel QuestionINVM
        {
            get { return _questionINVM; }
            set { SetProperty(ref _questionINVM, value); }
        }



        /// <summary>
        /// The snapshot is taken before LoadQuestionProperties because a sub-view-model may write
        /// back to the definition while loading (the constructed-response one reassigns Value
        /// through its setter), and the snapshot should hold the values as they were found.
        /// </summary>
        private void _resetVM()
        {
            if (string.IsNullOrEmpty(_InternalId))
                _flowQuestion = (FlowDomain.FlowQuestion)ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetLastQuestion();
            else
                _flowQuestion = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetQuestionById(_InternalId);

            _flowQuestionDefinition = _flowQuestion.getQuestionDefinition();

            SaveOldQuestionInfo();

            LoadQuestionProperties(false);
        }
        /// <summary>
        /// Only the sub-view-model that matches the definition's type is updated; passing
        /// restetAnswers true lets it replace the answers, as UpdateQdefQuestionType does after a
        /// type change. A type outside the seven cases updates nothing but still raises
        /// QuestionTypeSelected with the old index. Example: a ConstructedResponse definition goes
        /// to QuestionCOVM, and _questionTypeSelected becomes whatever that view model reports.
        /// </summary>
        public void LoadQuestionProperties(bool restetAnswers = false)
        {
            switch (_flowQuestionDefinition.QuestionType)
            {
                case QuestionType.TrueFalse:
                    {
                        QuestionTFVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionTFVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionTFVM");
                        break;
                    }
                case QuestionType.MultipleChoice:
                    {
                        QuestionMCVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionMCVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionMCVM");
                        break;
                    }
                case QuestionType.MultipleSelect:
                    {
                        QuestionMAVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionMAVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionMAVM");
                        break;
                    }
                case QuestionType.ShortAnswer:
                    {
                        QuestionSTVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionSTVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionSTVM");
                        break;
                    }
                case QuestionType.Numeric:
                    {
                        QuestionNUVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionNUVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionNUVM");
                        break;
                    }
                case QuestionType.ConstructedResponse:
                    {
                        QuestionCOVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionCOVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionCOVM");
                        break;
                    }
                case QuestionType.Informative:
                    {
                        QuestionINVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                        _questionTypeSelected = QuestionINVM.QuestionTypeValue;
                        RaisePropertyChanged("QuestionINVM");
                        break;
                    }
            }

            RaisePropertyChanged("QuestionTypeSelected");
        }
        /// <summary>
        /// Reads IsValid from the sub-view-model picked by the current index, so the result
        /// reflects the type last loaded by LoadQuestionProperties.
        /// </summary>
        public void ValidateQuestion()
        {
            switch (_questionTypeSelected)
            {
                case 0:
                    IsValidQuestionForLauch = QuestionTFVM.IsValid;
                    break;
                case 1:
                    IsValidQuestionForLauch = QuestionMCVM.IsValid;
                    break;
                case 2:
                    IsValidQuestionForLauch = QuestionMAVM.IsValid;
                    break;
                case 3:
                    IsValidQuestionForLauch = QuestionSTVM.IsValid;
                    break;
                case 4:
                    IsValidQuestionForLauch = QuestionNUVM.IsValid;
                    break;
                case 5:
                    IsValidQuestionForLauch = QuestionCOVM.IsValid;
                    break;
                case 6:
                    IsValidQuestionForLauch = QuestionINVM.IsValid;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only newQtype.Value is used; the key is ignored. UseLetters, AllowPartialCredit and
        /// AdvancedMode are reset before the switch, so they change even when the value matches no
        /// case, and LoadQuestionProperties(true) then asks the active sub-view-model to reset its
        /// answers. Example: value 5 sets ConstructedResponse, so QuestionCOVM replaces the answers
        /// with its single placeholder answer.
        /// </summary>
        public void UpdateQdefQuestionType(KeyValuePair<String,int> newQtype)
        {
            _flowQuestionDefinition.UseLetters = true;
            _flowQuestionDefinition.AllowPartialCredit = false;
            _flowQuestionDefinition.AdvancedMode = false;

            switch (newQtype.Value)
            {
                case 0:
                    _flowQuestionDefinition.QuestionType = QuestionType.TrueFalse;
                    break;
                case 1:
                    _flowQuestionDefinition.QuestionType = QuestionType.MultipleChoice;
                    break;
                case 2:
                    _flowQuestionDefinition.QuestionType = QuestionType.MultipleSelect;
                    break;
                case 3:
                    _flowQuestionDefinition.QuestionType = QuestionType.ShortAnswer;
                    break;
                case 4:
                    _flowQuestionDefinition.QuestionType = QuestionType.Numeric;
                    break;
                case 5:
                    _flowQuestionDefinition.QuestionType = QuestionType.ConstructedResponse;
                    break;
                case 6:
                    _flowQuestionDefinition.QuestionType = QuestionType.Informative;
                    break;
                default:
                    break;
            }
            LoadQuestionProperties(true);
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        /// <summary>
        /// silentChange is accepted but not used here; the three labels are always set.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextGuardar = rm.GetString("eq_cfrm_b_save");
            TextCancelar = rm.GetString("eq_cfrm_b_cancel");
            lTitleQuestionEdit = rm.GetString("eq_cfrm_l_title_edit");
        }
        
        /// <summary>
        /// Follows the message's flag rather than the global setting that the constructors read.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        #region "Save Question Change"
        /// <summary>
        /// Each answer is copied into a new FlowAnswer, so later edits to the live answers do not
        /// alter the snapshot. Only the listed fields are captured, and CloseView and Cancel
        /// restore the same set.
        /// </summary>
        public void SaveOldQuestionInfo()
        {
            _OldflowQuestionDefinition = new FlowDomain.FlowQuestionDefinition();
            foreach (FlowDomain.FlowAnswer fa in _flowQuestionDefinition.Answers)
                _OldflowQuestionDefinition.Answers.Add(
                    new FlowDomain.FlowAnswer
                    {
                        InternalId = fa.InternalId,
                        Answer = fa.Answer,
                        ChoosenCount = fa.ChoosenCount,
                        DisplayValue = fa.DisplayValue,
                        IsCorrect = fa.IsCorrect,
                        PercentValue = fa.PercentValue
                    });

            _OldflowQuestionDefinition.Stem = _flowQuestionDefinition.Stem;
            _OldflowQuestionDefinition.Penalty = _flowQuestionDefinition.Penalty;
            _OldflowQuestionDefinition.UseLetters = _flowQuestionDefinition.UseLetters;
            _OldflowQuestionDefinition.AdvancedMode = _flowQuestionDefinition.AdvancedMode;
            _OldflowQuestionDefinition.AllowPartialCredit = _flowQuestionDefinition.AllowPartialCredit;
            _OldflowQuestionDefinition.Value = _flowQuestionDefinition.Value;
            _OldflowQuestionDefinition.ErrorMargin = _flowQuestionDefinition.ErrorMargin;
            _OldflowQuestionDefinition.QuestionType = _flowQuestionDefinition.QuestionType;
        }
        /// <summary>
        /// Checks run in order: the active sub-view-model's validity, then the advanced-mode
        /// percentages when AdvancedMode is on. Either failure returns without sending any message.
        /// The snapshot then picks the path: none means an impromptu question, while a snapshot
        /// means an edited question whose statistics must be recomputed.
        /// </summary>
        public void Save()
        {
            ValidateQuestion();
            if (!IsValidQuestionForLauch) return;
            if (_flowQuestionDefinition.AdvancedMode)
                if (!ReviewAMValues()) return;

            if (_OldflowQuestionDefinition == null)
                SaveConfigurationImprontuEditableQuestion();
            else
                SaveEditQuestion();
        }
        /// <summary>
        /// Sends the impromptu window message with Save set to true; CloseView and Cancel send the
        /// same message with false.
        /// </summary>
        private void SaveConfigurationImprontuEditableQuestion()
        {
            messageRouter.HandleMessage(new EventWindowsEditQuestionImpromtuMessage() { Event = EventWindows.Question, Save = true });
        }
        /// <summary>
        /// Clears the live answers, restores the type, refills the answers with fresh copies so the
        /// snapshot stays intact for a later restore, puts back the stem and the other fields, and
        /// signals the window event. Without a snapshot it only sends the impromptu message with
        /// Save false.
        /// </summary>
        public void CloseView()
        {
            if (_OldflowQuestionDefinition != null)
            {
                _flowQuestionDefinition.Answers = new List<FlowDomain.FlowAnswer>();
                _flowQuestionDefinition.QuestionType = _OldflowQuestionDefinition.QuestionType;
                foreach (FlowDomain.FlowAnswer fa in _OldflowQuestionDefinition.Answers)
                    _flowQuestionDefinition.Answers.Add(
                        new FlowDomain.FlowAnswer
                        {
                            InternalId = fa.InternalId,
                            Answer = fa.Answer,
                            ChoosenCount = fa.ChoosenCount,
                            DisplayValue = fa.DisplayValue,
                            IsCorrect = fa.IsCorrect,
                            PercentValue = fa.PercentValue
                        });

                _flowQuestionDefinition.Stem = _OldflowQuestionDefinition.Stem;
                _flowQuestionDefinition.Penalty = _OldflowQuestionDefinition.Penalty;
                _flowQuestionDefinition.UseLetters = _OldflowQuestionDefinition.UseLetters;
                _flowQuestionDefinition.AdvancedMode = _OldflowQuestionDefinition.AdvancedMode;
                _flowQuestionDefinition.AllowPartialCredit = _OldflowQuestionDefinition.AllowPartialCredit;
                _flowQuestionDefinition.Value = _OldflowQuestionDefinition.Value;
                _flowQuestionDefinition.ErrorMargin = _OldflowQuestionDefinition.ErrorMargin;

                messageRouter.HandleMessage(new EventWindowsEditQuestionMessage() { Event = EventWindows.Question });
            }
            else
                messageRouter.HandleMessage(new EventWindowsEditQuestionImpromtuMessage() { Event = EventWindows.Question, Save = false });
        }
        /// <summary>
        /// Same restore as CloseView, except that the copied answers go into the list of the
        /// definition returned by _flowQuestion.getQuestionDefinition(), after that definition and
        /// _flowQuestionDefinition have both been given new empty lists.
        /// </summary>
        public void Cancel()
        {
            
            if (_OldflowQuestionDefinition != null)
            {
                _flowQuestionDefinition.Answers = new List<FlowDomain.FlowAnswer>();
                _flowQuestion.getQuestionDefinition().Answers = new List<FlowDomain.FlowAnswer>();
                _flowQuestionDefinition.QuestionType = _OldflowQuestionDefinition.QuestionType;
                foreach (FlowDomain.FlowAnswer fa in _OldflowQuestionDefinition.Answers)
                    _flowQuestion.getQuestionDefinition().Answers.Add(
                        new FlowDomain.FlowAnswer
                        {
                            InternalId = fa.InternalId,
                            Answer = fa.Answer,
                            ChoosenCount = fa.ChoosenCount,
                            DisplayValue = fa.DisplayValue,
                            IsCorrect = fa.IsCorrect,
                            PercentValue = fa.PercentValue
                        });

                _flowQuestionDefinition.Stem = _OldflowQuestionDefinition.Stem;
                _flowQuestionDefinition.Penalty = _OldflowQuestionDefinition.Penalty;
                _flowQuestionDefinition.UseLetters = _OldflowQuestionDefinition.UseLetters;
                _flowQuestionDefinition.AdvancedMode = _OldflowQuestionDefinition.AdvancedMode;
                _flowQuestionDefinition.AllowPartialCredit = _OldflowQuestionDefinition.AllowPartialCredit;
                _flowQuestionDefinition.Value = _OldflowQuestionDefinition.Value;
                _flowQuestionDefinition.ErrorMargin = _OldflowQuestionDefinition.ErrorMargin;

                messageRouter.HandleMessage(new EventWindowsEditQuestionMessage() { Event = EventWindows.Question });
            }
            else
                messageRouter.HandleMessage(new EventWindowsEditQuestionImpromtuMessage() { Event = EventWindows.Question, Save = false });
        }
        #endregion
        #region IDisposable
        public override void Close() { }
        #endregion

        #region "Save Edit Question"

        /// <summary>
        /// Recomputes choiceIsRight on every answer statistic from the edited definition, then
        /// stores the question in the session and sends the statistics update and the window event,
        /// in that order. The type, answers and correct-answer label are all read through
        /// _flowQuestion.getQuestionDefinition().
        /// </summary>
        private void SaveEditQuestion()
        {
            switch (_flowQuestion.getQuestionDefinition().QuestionType)
            {
                case QuestionType.Numeric:
                    ResetAnswersStatsNumericQuestions();
                    break;
                case QuestionType.MultipleSelect:
                    // With partial credit, a choice counts as right when the correct-answers label
                    // contains it; without partial credit, only when it compares equal to the
                    // whole label. For a label "AC", choice "A" is right in the first case but not
                    // in the second.
                    if (_flowQuestion.getQuestionDefinition().AllowPartialCredit)
                    {
                        foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                            if (_flowQuestion.getQuestionDefinition().GetCorrectAnserwsLabel().Contains(tA.choice))
                                tA.choiceIsRight = true;
                            else
                                tA.choiceIsRight = false;
                    }
                    else
                    {
                        foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                            if (_flowQuestion.getQuestionDefinition().GetCorrectAnserwsLabel().CompareTo(tA.choice) == 0)
                                tA.choiceIsRight = true;
                            else
                                tA.choiceIsRight = false;
                    }
                    break;
                case QuestionType.ShortAnswer:
                    // Each choice takes IsCorrect from the first answer whose text compares equal;
                    // a choice with no matching answer, or any choice when there are no answers,
                    // is wrong.
                    if (_flowQuestion.getQuestionDefinition().Answers.Count > 0)
                    {
                        foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                        {
                            bool found = false;
                            foreach (FlowAnswer fA in _flowQuestion.getQuestionDefinition().Answers)
                                if (tA.choice.CompareTo(fA.Answer) == 0)
                                {
                                    tA.choiceIsRight = fA.IsCorrect;
                                    found = true;
                                    break;
                                }
                            if (!found)
                                tA.choiceIsRight = false;
                        }
                    }
                    else
                    {
                        foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                            tA.choiceIsRight = false;
                    }
                    break;
                default:
                    // True/false, multiple choice, constructed response and informative questions
                    // use the same first-match rule as short answers, after each choice is first
                    // set to false.
                    foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                    {
                        tA.choiceIsRight = false;
                        foreach (FlowAnswer fA in _flowQuestion.getQuestionDefinition().Answers)
                        {
                            if (fA.Answer.CompareTo(tA.choice) == 0)
                            {
                                tA.choiceIsRight = fA.IsCorrect;
                                break;
                            }
                        }
                    }
                    break;
            }

            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.SetEditedQuestion(_flowQuestion);
            messageRouter.HandleMessage(new QuestionStatisticsUpdateEditQuestionMessage(_flowQuestion));
            messageRouter.HandleMessage(new EventWindowsEditQuestionMessage() { Event = EventWindows.Question });
        }
        /// <summary>
        /// Clears every statistic, then for each defined answer marks as right any choice inside
        /// the inclusive range answer ± |ErrorMargin|. Both texts are parsed with the invariant
        /// culture, and a text that fails to parse is read as 0. Example: answer "10" with margin
        /// 0.5 marks "9.5" and "10.5" right and "10.6" wrong; a margin of -0.5 gives the same
        /// result.
        /// </summary>
        public void ResetAnswersStatsNumericQuestions()
        {
            double answer = 0;
            double currentAns = 0;
            double error = _flowQuestion.getQuestionDefinition().ErrorMargin;

            foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                tA.choiceIsRight = false;

            foreach (FlowAnswer fA in _flowQuestion.getQuestionDefinition().Answers)
            {
                double.TryParse(fA.Answer, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out answer);

                // A choice that an earlier answer's range already accepted stays right.
                foreach (FlowAnswerStat tA in _flowQuestion.AnswerStats)
                {
                    if (tA.choiceIsRight) continue;
                    double.TryParse(tA.choice, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out currentAns);
                    // The four branches reduce to two: for a non-negative margin the range runs
                    // from answer-error to answer+error, for a negative one from answer+error to
                    // answer-error, and the answer's sign plays no part.
                    if (answer >= 0 && error >= 0)
                    {
                        if ((answer + error >= currentAns) && (answer - error <= currentAns))
                            tA.choiceIsRight = true;
                        else
                            tA.choiceIsRight = false;
                    }
                    else if (answer < 0 && error >= 0)
                    {
                        if ((answer + error >= currentAns) && (answer - error <= currentAns))
                            tA.choiceIsRight = true;
                        else
                            tA.choiceIsRight = false;
                    }
                    else if (answer >= 0 && error < 0)
                    {
                        if ((answer + error <= currentAns) && (answer - error >= currentAns))
                            tA.choiceIsRight = true;
                        else
                            tA.choiceIsRight = false;
                    }
                    else if (answer < 0 && error < 0)
                    {
                        if ((answer + error <= currentAns) && (answer - error >= currentAns))
                            tA.choiceIsRight = true;
                        else
                            tA.choiceIsRight = false;
                    }
                }
            }
        }
        #endregion

        #region Advanced Mode
        /// <summary>
        /// In MC, at most one answer may carry 100 percent. In MA, the correct answers' percentages
        /// must total exactly 100. The sum is taken in decimal, so fractions such as 33.3 +
        /// 33.3 + 33.4 reach the total. Other types always pass.
        /// </summary>
        public bool ReviewAMValues()
        {
            double PercentSum = 0.0;
            
            // The count covers every answer, correct or not, and a question with no answer at 100
            // also passes.
            if (_flowQuestionDefinition.QuestionType == QuestionType.MultipleChoice)
                return _flowQuestionDefinition.Answers.Count(ans => ans.PercentValue == 100) <= 1;
            else if (_flowQuestionDefinition.QuestionType == QuestionType.MultipleSelect)
            {
                // Only answers marked IsCorrect are summed, so a question with none sums to 0 and
                // fails. Converting a double to decimal throws OverflowException for NaN, infinity
                // or values beyond decimal's range.
                PercentSum = (double)_flowQuestionDefinition.Answers.Where(ans => ans.IsCorrect).Aggregate((decimal)PercentSum, (current, ans) => current + (decimal)ans.PercentValue);

                return PercentSum == 100;
            }
            return true;
        }
        #endregion
    }
}
