/*
 * Drives the question-list screen of the test builder. It mirrors the controller's list of
 * question definitions as a list of element view models and tracks which element is previewed. The
 * previewed definition goes to a content viewer and to one of seven per-type editor view models.
 * Adding, removing, reordering and retyping questions go through the controller first, then patch
 * or rebuild the local list and raise property changes for the bound view. Switching the preview
 * runs ReviewPreviewedConfig on the outgoing question and then LoadQuestionProperties, which sets
 * the type index that validation and GetPreviewedQuestionVM read. A TestQuestionsChangedMessage
 * rebuilds the whole list, and a ContentEditorSaveMessage refreshes the viewer.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.messages;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using FlowDomain;
using System;
using System.Collections.Generic;

namespace garviNo.TestBuilder.ViewModels
{
    /// <summary>
    /// Uses messageRouter, log and the localization overrides inherited from TBViewModel; the
    /// parent TBMainViewModel is only called on to validate questions.
    /// </summary>
    public class TBMainContainerViewModel : TBViewModel
    {
        /// <summary>
        /// The header and button texts below start empty and are filled from localized resources by
        /// ChangeStringsLocalization, which the constructor calls first.
        /// </summary>
        private string _questionIdHeader = string.Empty;
        private string _titleHeader = string.Empty;
        private string _timeHeader = string.Empty;
        private string _typeHeader = string.Empty;
        private string _answerHeader = string.Empty;
        private string _valueHeader = string.Empty;
        private string _questionsTitle = string.Empty;
        private string _selectedHeader = string.Empty;
        private string _validHeader = string.Empty;
        private string _questionOrderHeader = string.Empty;

        //main controller
        private TBMainViewModel _parent;
        /// <summary>
        /// Resolved once from the application container. Its definition list is the one this view
        /// model's element list mirrors, position for position.
        /// </summary>
        private MainController _mainController;
        /// <summary>
        /// The element whose definition is shown and edited. The constructor gives it a placeholder
        /// element, so methods dereference it directly, but they check its _questionDefinition for
        /// null before reviewing it.
        /// </summary>
        public TBQuestionListElementViewModel _previewedQuestionViewModel = null;

        //Edition VM
        private int _questionTypeSelected;
        /// <summary>
        /// One editor per question type. Each is created once in the constructor and reused, and
        /// LoadQuestionProperties refills whichever one matches the previewed definition.
        /// </summary>
        private TBQuestionTFViewModel _questionTFVM = null;
        private TBQuestionMCViewModel _questionMCVM = null;
        private TBQuestionMAViewModel _questionMAVM = null;
        private TBQuestionSTViewModel _questionSTVM = null;
        private TBQuestionNUViewModel _questionNUVM = null;
        private TBQuestionCOViewModel _questionCOVM = null;
        private TBQuestionINViewModel _questionINVM = null;
        /// <summary>
        /// Kept in the same order as the controller's definition list, because RemoveQuestion and
        /// ChangeQuestionOrder pass list positions to the controller.
        /// </summary>
        public List<TBQuestionListElementViewModel> _questionVMList = null;

        //Content viewer
        public TBContentViewerViewModel _contentViewerViewModel = null;

        public TBMainContainerViewModel
            (
            TBMainViewModel parent
            )
        {
            // Passing true fills every header before any other setup, so bindings never read an
            // empty header.
            this.ChangeStringsLocalization(true);
            _parent = parent;

            this._mainController = ApplicationContainer.Instance.ResolveConcrete<MainController>();

            // The list does not exist yet when these handlers are registered. A
            // TestQuestionsChangedMessage later rebuilds it through UpdateQuestions, and a save
            // message refreshes the viewer.
            messageRouter.AddHandler<ContentEditorSaveMessage>(ContentEditorSaveMessageHandler);
            messageRouter.AddHandler<TestQuestionsChangedMessage>(HandlerTestQuestionsChangedMessage);

            // set up initial views
            this._contentViewerViewModel = new TBContentViewerViewModel(new FlowQuestionDefinition(), false);
            this._questionVMList = new List<TBQuestionListElementViewModel>();
            // Placeholder preview element, so AddQuestion and RemoveQuestion can dereference the
            // field before a real question exists.
            this._previewedQuestionViewModel = new TBQuestionListElementViewModel(this);
            RaisePropertyChanged("ContentViewerViewModel");
            RaisePropertyChanged("PreviewedQuestionViewModel");

            // Loads answer by default
            QuestionSTVM = new TBQuestionSTViewModel(this);
            // All seven editors exist up front, so changing a question's type only reloads values
            // into an existing editor.
            QuestionMCVM = new TBQuestionMCViewModel(this);
            QuestionMAVM = new TBQuestionMAViewModel(this);
            QuestionTFVM = new TBQuestionTFViewModel(this);
            QuestionNUVM = new TBQuestionNUViewModel(this);
            QuestionCOVM = new TBQuestionCOViewModel(this);
            QuestionINVM = new TBQuestionINViewModel(this);
        }

        public TBQuestionListElementViewModel PreviewedQuestionViewModel
        {
            get { return _previewedQuestionViewModel; }
            set { SetProperty("PreviewedQuestionViewModel", ref _previewedQuestionViewModel, value); }
        }

        /// <summary>
        /// Read-only for bindings. LoadQuestionProperties writes the field and raises this
        /// property's change.
        /// </summary>
        public int QuestionTypeSelected
        {
            get { return _questionTypeSelected; }
        }

        public TBQuestionTFViewModel QuestionTFVM
        {
            get { return _questionTFVM; }
            set { SetProperty("QuestionTFVM", ref _questionTFVM, value); }
        }
        public TBQuestionMCViewModel QuestionMCVM
        {
            get { return _questionMCVM; }
            set { SetProperty("QuestionMCVM", ref _questionMCVM, value); }
        }
        public TBQuestionMAViewModel QuestionMAVM
        {
            get { return _questionMAVM; }
            set { SetProperty("QuestionMAVM", ref _questionMAVM, value); }
        }
        public TBQuestionSTViewModel QuestionSTVM
        {
            get { return _questionSTVM; }
            set { SetProperty("QuestionSTVM", ref _questionSTVM, value); }
        }
        public TBQuestionNUViewModel QuestionNUVM
        {
            get { return _questionNUVM; }
            set { SetProperty("QuestionNUVM", ref _questionNUVM, value); }
        }
        public TBQuestionCOViewModel QuestionCOVM
        {
            get { return _questionCOVM; }
            set { SetProperty("QuestionCOVM", ref _questionCOVM, value); }
        }
        public TBQuestionINViewModel QuestionINVM
        {
            get { return _questionINVM; }
            set { SetProperty("QuestionINVM", ref _questionINVM, value); }
        }

        /// <summary>
        /// Hands out the list as a read-only sequence. The body runs lazily, so each enumeration
        /// reads whichever list instance _questionVMList holds when it starts.
        /// </summary>
        public IEnumerable<TBQuestionListElementViewModel> QuestionVMList
        {
            get
            {
                lock (QuestionVMList)
                {
                    foreach (var currentQuestionVM in _questionVMList)
                    {
                        yield return currentQuestionVM;
                    }
                }
            }
        }

        public TBContentViewerViewModel ContentViewerViewModel
        {
            get { return _contentViewerViewModel; }
            set { SetProperty("ContentViewerViewModel", ref _contentViewerViewModel, value); }
        }

        /// <summary>
        /// Appends a new question and previews it. For example, with three questions the
        /// controller's list grows to four and the definition at index 3 is wrapped in a new
        /// element.
        /// </summary>
        public void AddQuestion()
        {
            // review previsualized question
            if (_previewedQuestionViewModel != null && _previewedQuestionViewModel._questionDefinition != null)
            {
                ReviewPreviewedConfig();
            }
            // Cleared before the new element is previewed, so only one element is flagged as
            // previewed.
            this._previewedQuestionViewModel.IsPreviewed = false;

            this._mainController.AddQuestion();
            // Relies on the controller appending, so index Count - 1 is the definition just added.
            int newElementPosition = this._mainController.getQuestionDefinitionList().Count - 1;
            FlowQuestionDefinition newQuestion = this._mainController.getQuestionDefinitionList()[newElementPosition];

            var elemVM = new TBQuestionListElementViewModel(this);
            elemVM.UpdateVMValues(newQuestion);
            this._questionVMList.Add(elemVM);

            // Goes through _previewQuestion, which reviews the outgoing question and loads the
            // editor for the new question's type.
            PreviewLastQuestion();

            RaisePropertyChanged("QuestionVMList");
        }

        /// <summary>
        /// Removes every element with IsSelected set, from both the controller and the local list.
        /// Selected elements are collected first, because removing from a List while a foreach
        /// walks it would throw.
        /// </summary>
        public void RemoveQuestion()
        {
            var toBeRemoved = new List<TBQuestionListElementViewModel>();
            bool ifPreviewed = false;

            lock (QuestionVMList)
            {
                foreach (var currentQuestionVM in _questionVMList)
                {
                    if (!currentQuestionVM.IsSelected)
                    {
                        continue;
                    }

                    // Notes whether the preview is among the elements being removed, matching on
                    // QuestionGuid.
                    if (currentQuestionVM.QuestionGuid.CompareTo(_previewedQuestionViewModel.QuestionGuid) == 0)
                    {
                        ifPreviewed = true;
                    }

                    toBeRemoved.Add(currentQuestionVM);
                }
            }

            foreach (var currentQuestionVM in toBeRemoved)
            {
                // The index is read just before each removal, so it still matches the controller's
                // list after earlier removals. For example, elements selected at positions 1 and 3
                // are removed as position 1 and then position 2.
                int pos = _questionVMList.IndexOf(currentQuestionVM);

                // remove configuration item
                bool ret = this._mainController.RemoveQuestion(pos, currentQuestionVM._questionGuid);
                _questionVMList.Remove(currentQuestionVM);
            }

            // If the preview was removed, the first remaining question is previewed. On an empty
            // list nothing is previewed and the field keeps the removed element.
            if (ifPreviewed)
            {
                PreviewFirstQuestion();
            }

            RaisePropertyChanged("EnableQuestionEdition");
            RaisePropertyChanged("QuestionVMList");
        }

        /// <summary>
        /// Previews the element whose QuestionGuid equals selectedQuestionId. Choosing the current
        /// preview, compared against its definition Id, returns at once. Every other element is
        /// marked not previewed, and the match has its flag toggled before _previewQuestion sets it
        /// to true.
        /// </summary>
        public void PreviewQuestion(string selectedQuestionId)
        {
            if (_previewedQuestionViewModel != null && _previewedQuestionViewModel._questionDefinition != null && selectedQuestionId.CompareTo(_previewedQuestionViewModel._questionDefinition.Id.ToString()) == 0)
            {
                return;
            }
            //revert previewed to deselect
            if (_previewedQuestionViewModel != null && _previewedQuestionViewModel._questionDefinition != null)
            {
                ReviewPreviewedConfig();
            }

            TBQuestionListElementViewModel foundItem = null;

            // A blank id returns here, after the outgoing preview has been reviewed but before any
            // flag changes.
            if (string.IsNullOrWhiteSpace(selectedQuestionId))
            {
                return;
            }

            foreach (var item in _questionVMList)
            {
                if (item.QuestionGuid.CompareTo(selectedQuestionId) == 0)
                {
                    item.IsPreviewed = !item.IsPreviewed;
                    foundItem = item;
                }
                else
                {
                    item.IsPreviewed = false;
                }
            }

            log.Info("Question Selected");

            if (foundItem != null)
            {
                this._previewQuestion(foundItem);
            }
        }

        /// <summary>
        /// Expects QuestionInfo as a GUID, then '&amp;', then a target list index; an unknown GUID
        /// does nothing. Example: with [A,B,C,D], "B-guid&amp;3" removes B to give [A,C,D] and
        /// inserts it at 3 to give [A,C,D,B]. A missing part throws at items[1], and a non-numeric
        /// index throws from int.Parse.
        /// </summary>
        public void ChangeQuestionOrder(string QuestionInfo)
        {
            var items = QuestionInfo.Split('&');
            var questionGuid = items[0];
            var orderPosition = int.Parse(items[1]);

            TBQuestionListElementViewModel foundItem = null;

            foreach (var item in _questionVMList)
            {
                if (item.QuestionGuid.CompareTo(questionGuid) == 0)
                {
                    foundItem = item;
                    break;
                }
            }
            if (foundItem != null)
            {
                // If the definition already records that order, neither the list nor the
                // controller is touched.
                if (foundItem._questionDefinition.QuestionOrder == orderPosition)
                {
                    return;
                }

                _questionVMList.Remove(foundItem);
                // The index applies to the list after removal, so valid targets are 0 through the
                // original Count - 1.
                _questionVMList.Insert(orderPosition, foundItem);

                // The controller gets the same position, so its list keeps matching this one.
                _mainController.ChangeQuestionOrder(orderPosition, foundItem._questionDefinition);
            }
        }

        /// <summary>
        /// Retypes the previewed definition from a selection whose Value maps to a type: 0 is
        /// TrueFalse, 1 is MultipleChoice, 2 is MultipleSelect, 3 is ShortAnswer, 4 is Numeric, 5
        /// is ConstructedResponse and 6 is Informative. The three option flags are reset first,
        /// even for an unknown Value that leaves the type unchanged. The editor is then reloaded
        /// with restetAnswers set to true.
        /// </summary>
        public void UpdateQdefQuestionType(KeyValuePair<string, int> questionType)
        {
            FlowQuestionDefinition questionDefinitionSelected = _previewedQuestionViewModel._questionDefinition;

            // start default values by now
            questionDefinitionSelected.UseLetters = true;
            questionDefinitionSelected.AllowPartialCredit = false;
            questionDefinitionSelected.AdvancedMode = false;

            switch (questionType.Value)
            {
                case 0:
                    questionDefinitionSelected.QuestionType = QuestionType.TrueFalse;
                    break;
                case 1:
                    questionDefinitionSelected.QuestionType = QuestionType.MultipleChoice;
                    break;
                case 2:
                    questionDefinitionSelected.QuestionType = QuestionType.MultipleSelect;
                    break;
                case 3:
                    questionDefinitionSelected.QuestionType = QuestionType.ShortAnswer;
                    break;
                case 4:
                    questionDefinitionSelected.QuestionType = QuestionType.Numeric;
                    break;
                case 5:
                    questionDefinitionSelected.QuestionType = QuestionType.ConstructedResponse;
                    break;
                case 6:
                    questionDefinitionSelected.QuestionType = QuestionType.Informative;
                    break;
                default:
                    break;
            }

            LoadQuestionProperties(true);
        }

        /// <summary>
        /// Copies the previewed definition back into its list element, so the list columns show
        /// edits made through an editor.
        /// </summary>
        public void RefreshPreviewedQuestionOnList()
        {
            PreviewedQuestionViewModel.UpdateVMValues(PreviewedQuestionViewModel._questionDefinition);
        }

        /// <summary>
        /// Reloads the current type's editor while keeping its answers.
        /// </summary>
        public void RefreshPreviewedQuestionProperties()
        {
            LoadQuestionProperties(false);
        }

        /// <summary>
        /// Repairs only type values 1 and 2, which RevertPreviewedMisconfiguredChanges handles with
        /// the MC and MA editors, and only when the preview fails IsPreviewedQuestionValid. Other
        /// invalid questions are left as they are.
        /// </summary>
        public void ReviewPreviewedConfig()
        {
            if (!IsPreviewedQuestionValid())
            {
                if (_previewedQuestionViewModel.QuestionTypeValue == 1 || _previewedQuestionViewModel.QuestionTypeValue == 2)
                {
                    RevertPreviewedMisconfiguredChanges();
                }
            }
        }

        /// <summary>
        /// Makes selected the preview, unless it already is one by definition Id; in that case
        /// nothing happens, not even setting IsPreviewed. Otherwise it reviews the outgoing
        /// question, points the viewer at the new definition and loads the matching editor.
        /// </summary>
        private void _previewQuestion(TBQuestionListElementViewModel selected)
        {
            if (_previewedQuestionViewModel != null && _previewedQuestionViewModel._questionDefinition != null && selected._questionDefinition.Id == _previewedQuestionViewModel._questionDefinition.Id)
            {
                return; // no changes were made
            }

            if (_previewedQuestionViewModel != null && _previewedQuestionViewModel._questionDefinition != null)
            {
                ReviewPreviewedConfig();
            }

            _previewedQuestionViewModel = selected;

            _previewedQuestionViewModel.IsPreviewed = true;

            ContentViewerViewModel.UpdateContentViewer(selected._questionDefinition, false);

            LoadQuestionProperties();
        }

        /// <summary>
        /// Pushes the previewed definition into the editor for its QuestionType and copies that
        /// editor's QuestionTypeValue into _questionTypeSelected. An unlisted type leaves the
        /// previous index in place. restetAnswers is passed through unchanged and is true only when
        /// called from UpdateQdefQuestionType.
        /// </summary>
        public void LoadQuestionProperties(bool restetAnswers = false)
        {
            switch (this._previewedQuestionViewModel._questionDefinition.QuestionType)
            {
                case QuestionType.TrueFalse:
                    this.QuestionTFVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionTFVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionTFVM");
                    break;
                case QuestionType.MultipleChoice:
                    this.QuestionMCVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionMCVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionMCVM");
                    break;
                case QuestionType.MultipleSelect:
                    this.QuestionMAVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionMAVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionMAVM");
                    break;
                case QuestionType.ShortAnswer:
                    this.QuestionSTVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionSTVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionSTVM");
                    break;
                case QuestionType.Numeric:
                    this.QuestionNUVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionNUVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionNUVM");
                    break;
                case QuestionType.ConstructedResponse:
                    this.QuestionCOVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionCOVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionCOVM");
                    break;
                case QuestionType.Informative:
                    this.QuestionINVM.UpdateVMValues(this._previewedQuestionViewModel._questionDefinition, restetAnswers);
                    this._questionTypeSelected = this.QuestionINVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionINVM");
                    break;
                default:
                    break;
            }

            // Raised even when no case matched, so bindings always re-read the index.
            RaisePropertyChanged("QuestionTypeSelected");
        }

        /// <summary>
        /// Does nothing on an empty list, since the Count - 1 &lt; 0 test yields null.
        /// </summary>
        public void PreviewFirstQuestion()
        {
            var firstQuestion = _questionVMList.Count - 1 < 0 ? null : _questionVMList[0];

            if (firstQuestion != null)
            {
                _previewQuestion(firstQuestion);
            }
        }

        /// <summary>
        /// Used by AddQuestion right after an append, so the last element is the new question.
        /// </summary>
        private void PreviewLastQuestion()
        {
            var last = _questionVMList.Count - 1 < 0 ? null : _questionVMList[_questionVMList.Count - 1];

            if (last != null)
            {
                _previewQuestion(last);
            }
        }

        public void ValidatePreviewedQuestion()
        {
            _parent.ValidateQuestions();
        }

        /// <summary>
        /// True only when both the list element and the current editor report valid. The editor is
        /// chosen by QuestionTypeSelected, so the result depends on LoadQuestionProperties having
        /// run for this preview.
        /// </summary>
        public bool IsPreviewedQuestionValid()
        {
            bool ret = false;

            ret = this.PreviewedQuestionViewModel.IsValid && AreQuestionDetailsCorrect();

            return ret;
        }

        /// <summary>
        /// Uses the same 0 to 6 order as UpdateQdefQuestionType. An index outside that range gives
        /// false. Before the first load the index is 0, so the true/false editor is consulted.
        /// </summary>
        public bool AreQuestionDetailsCorrect()
        {
            bool ret = false;

            switch (this.QuestionTypeSelected)
            {
                case 0:// TFVM
                    ret = QuestionTFVM.IsValid;
                    break;
                case 1:// MCVM
                    ret = QuestionMCVM.IsValid;
                    break;
                case 2:// MAVM
                    ret = QuestionMAVM.IsValid;
                    break;
                case 3:// STVM
                    ret = QuestionSTVM.IsValid;
                    break;
                case 4:// NUVM
                    ret = QuestionNUVM.IsValid;
                    break;
                case 5:// COVM
                    ret = QuestionCOVM.IsValid;
                    break;
                case 6:// INVM
                    ret = QuestionINVM.IsValid;
                    break;
                default:
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Same mapping as AreQuestionDetailsCorrect. An index outside 0 to 6 returns null, which
        /// callers must handle.
        /// </summary>
        public TBQuestionViewModel GetPreviewedQuestionVM()
        {
            TBQuestionViewModel ret = null;

            switch (this.QuestionTypeSelected)
            {
                case 0:// TFVM
                    ret = QuestionTFVM;
                    break;
                case 1:// MCVM
                    ret = QuestionMCVM;
                    break;
                case 2:// MAVM
                    ret = QuestionMAVM;
                    break;
                case 3:// STVM
                    ret = QuestionSTVM;
                    break;
                case 4:// NUVM
                    ret = QuestionNUVM;
                    break;
                case 5:// COVM
                    ret = QuestionCOVM;
                    break;
                case 6:// INVM
                    ret = QuestionINVM;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Rebuilds the whole list from the controller. Elements are matched to the preview by
        /// InternalId, and the matching new element becomes the previewed element.
        /// </summary>
        public void UpdateQuestions()
        {
            // Assigns a new list instead of clearing the old one, so an enumeration of
            // QuestionVMList already under way keeps iterating the old instance.
            this._questionVMList = new List<TBQuestionListElementViewModel>();

            foreach (var item in _mainController.getQuestionDefinitionList())
            {
                var elemVM = new TBQuestionListElementViewModel(this);
                elemVM.UpdateVMValues(item);
                this._questionVMList.Add(elemVM);

                // With no preview the list is still rebuilt; only the matching step is skipped.
                if (_previewedQuestionViewModel == null)
                {
                    continue;
                }

                // If no definition matches, _previewedQuestionViewModel keeps the old element,
                // which is no longer in the list.
                if (item.InternalId.CompareTo(_previewedQuestionViewModel.InternalId) == 0)
                {
                    elemVM.IsPreviewed = true;
                    _previewedQuestionViewModel = elemVM;
                }
            }

            RaisePropertyChanged("QuestionVMList");
        }

        /// <summary>
        /// If the MC or MA editor has invalid question properties while in advanced mode, it turns
        /// advanced mode off and revalidates the answers under the simpler mode. Any other type
        /// value does nothing.
        /// </summary>
        public void RevertPreviewedMisconfiguredChanges()
        {
            if (_previewedQuestionViewModel.QuestionTypeValue == 1)
            {
                if (!QuestionMCVM._validQuestionProps && QuestionMCVM.AdvancedMode)
                {
                    QuestionMCVM.AdvancedMode = false;
                    QuestionMCVM.validateMCMAAnswers();
                }
            }
            else if (_previewedQuestionViewModel.QuestionTypeValue == 2)
            {
                if (!QuestionMAVM._validQuestionProps && QuestionMAVM.AdvancedMode)
                {
                    QuestionMAVM.AdvancedMode = false;
                    QuestionMAVM.validateMCMAAnswers();
                }
            }
        }

        /// <summary>
        /// After the content editor saves, the viewer re-renders the previewed definition, and is
        /// created first if it is missing. Both branches dereference the current preview element.
        /// </summary>
        public void ContentEditorSaveMessageHandler(ContentEditorSaveMessage msg)
        {
            if (ContentViewerViewModel != null)
            {
                ContentViewerViewModel.UpdateContentViewer(_previewedQuestionViewModel._questionDefinition, false);
            }
            else
            {
                ContentViewerViewModel = new TBContentViewerViewModel(_previewedQuestionViewModel._questionDefinition, false);
            }
        }

        /// <summary>
        /// Any change to the test's question set rebuilds the whole list from the controller.
        /// </summary>
        public void HandlerTestQuestionsChangedMessage(TestQuestionsChangedMessage message)
        {
            UpdateQuestions();
        }

        public string QuestionIdHeader
        {
            get { return _questionIdHeader; }
            set { SetProperty("QuestionIdHeader", ref _questionIdHeader, value); }
        }

        public string TitleHeader
        {
            get { return _titleHeader; }
            set { SetProperty("TitleHeader", ref _titleHeader, value); }
        }

        public string TimeHeader
        {
            get { return _timeHeader; }
            set { SetProperty("TimeHeader", ref _timeHeader, value); }
        }

        public string TypeHeader
        {
            get { return _typeHeader; }
            set { SetProperty("TypeHeader", ref _typeHeader, value); }
        }

        public string AnswerHeader
        {
            get { return _answerHeader; }
            set { SetProperty("AnswerHeader", ref _answerHeader, value); }
        }

        public string ValueHeader
        {
            get { return _valueHeader; }
            set { SetProperty("ValueHeader", ref _valueHeader, value); }
        }

        public string QuestionsTitle
        {
            get { return _questionsTitle; }
            set { SetProperty("QuestionsTitle", ref _questionsTitle, value); }
        }

        public string SelectedHeader
        {
            get { return _selectedHeader; }
            set { SetProperty("SelectedHeader", ref _selectedHeader, value); }
        }

        public string ValidHeader
        {
            get { return _validHeader; }
            set { SetProperty("ValidHeader", ref _validHeader, value); }
        }

        public string QuestionOrderHeader
        {
            get { return _questionOrderHeader; }
            set { SetProperty("QuestionOrderHeader", ref _questionOrderHeader, value); }
        }

        /// <summary>
        /// Texts for the add and remove buttons, localized together with the headers.
        /// </summary>
        private string textAddQ;
        public string TextAddQ
        {
            get { return textAddQ; }
            set { SetProperty("TextAddQ", ref textAddQ, value); }
        }
        private string textRemoveQ;
        public string TextRemoveQ
        {
            get { return textRemoveQ; }
            set { SetProperty("TextRemoveQ", ref textRemoveQ, value); }
        }

        /* Localization methods */
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            // Runs when a ChangeLanguageMessage arrives, such as the one
            // TBMainOptionsViewModel.saveProperties sends, and reloads every text.
            this.ChangeStringsLocalization();
        }
        /// <summary>
        /// Looks up each text by resource key. silentChange is not read here.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            QuestionIdHeader = rm.GetString("main_qtable_qid_header");
            TitleHeader = rm.GetString("main_qtable_qtitle_header");
            TimeHeader = rm.GetString("main_qtable_qtime_header");
            TypeHeader = rm.GetString("main_qtable_qtype_header");
            AnswerHeader = rm.GetString("main_qtable_qanswer_header");
            ValueHeader = rm.GetString("main_qtable_qvalue_header");
            QuestionsTitle = rm.GetString("main_qtable_title_header");
            ValidHeader = rm.GetString("main_qtable_valid_header");
            SelectedHeader = rm.GetString("main_qtable_selected_header");
            QuestionOrderHeader = rm.GetString("main_qtable_order_header");
            TextAddQ = rm.GetString("main_qtable_addq");
            TextRemoveQ = rm.GetString("main_qtable_removeq");
        }
    }
}
