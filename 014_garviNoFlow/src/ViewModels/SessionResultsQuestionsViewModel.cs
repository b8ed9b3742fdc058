/*
 * Drives the per-question results screen for the current session or test. UpdateQuestions builds a
 * sorted list of row view models from the SessionController's current session, taking all its
 * questions or only those of the current test depending on ResultsMode. Selecting a row loads that
 * question into the QuestionStatisticsViewModel and fills the title, type, value and content
 * fields. Deletion waits for a popup confirmation, reordering renumbers rows before the numbers
 * are copied back into the session, and labels are reloaded from localised resources on language
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Text;
using Spinnaker.Core;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Configuration;
using FlowDomain;
using System.Reflection;

namespace garviNo.Flow.ViewModels
{
    public class SessionResultsQuestionsViewModel : FlowViewModel
    {
        /// <summary>
        /// Resolved once when the type is initialised and shared by all instances; the constructor
        /// registers with it, and editing adds and removes a handler on it.
        /// </summary>
        private static readonly IMessageRouter MessageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
        /// <summary>
        /// Strings are looked up by key in the lstrings resources of the FlowBase assembly, for the
        /// current UI culture at each GetString call.
        /// </summary>
        private static readonly ResourceManager Rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));

        private bool _selectedShowRightAnswer;
        private QuestionStatisticsViewModel _questionStatisticsViewModel;
        /// <summary>
        /// Public field set by the selection and removal methods; unlike the properties it raises
        /// no change notification. Null means no question is loaded.
        /// </summary>
        public FlowQuestion SelectedQuestion;
        private string _titleDescriptionText;
        private string _typeDescriptionText;
        private string _valueDescriptionText;
        private string _titleDescription;
        private string _typeDescription;
        private string _valueDescription;
        private string _selectedQuestionExtContent;
        private string _questionSelectedInformationText;
        private bool _questionNotSelectedInformation;
        private bool _questionSelectedInformation;
        private string _previewText;
        private string _questionsInSession;
        private bool _IsNotPreviewChartSelected;



        /// <summary>
        /// Id waiting for confirmation in the delete popup; empty means no deletion is pending,
        /// which AcceptRemoveQuestion checks before acting.
        /// </summary>
        private string IdQuestionSelected = string.Empty;


        public QuestionStatisticsViewModel QuestionStatisticsViewModel
        {
            get { return _questionStatisticsViewModel; }
            set { SetProperty(ref _questionStatisticsViewModel, value); }
        }


        public string TitleDescriptionText
        {
            get { return _titleDescriptionText; }
            set { SetProperty(ref _titleDescriptionText, value); }
        }

        public string TypeDescriptionText
        {
            get { return _typeDescriptionText; }
            set { SetProperty(ref _typeDescriptionText, value); }
        }

        public string ValueDescriptionText
        {
            get { return _valueDescriptionText; }
            set { SetProperty(ref _valueDescriptionText, value); }
        }

        public string TitleDescription
        {
            get { return _titleDescription; }
            set { SetProperty(ref _titleDescription, value); }
        }

        public string TypeDescription
        {
            get { return _typeDescription; }
            set { SetProperty(ref _typeDescription, value); }
        }

        public string ValueDescription
        {
            get { return _valueDescription; }
            set { SetProperty(ref _valueDescription, value); }
        }

        public string SelectedQuestionExtContent
        {
            get { return _selectedQuestionExtContent; }
            set { SetProperty(ref _selectedQuestionExtContent, value); }
        }

        public string QuestionSelectedInformationText
        {
            get { return _questionSelectedInformationText; }
            set { SetProperty(ref _questionSelectedInformationText, value); }
        }

        public bool QuestionNotSelectedInformation
        {
            get { return _questionNotSelectedInformation; }
            set { SetProperty(ref _questionNotSelectedInformation, value); }
        }

        public bool QuestionSelectedInformation
        {
            get { return _questionSelectedInformation; }
            set { SetProperty(ref _questionSelectedInformation, value); }
        }

        public string PreviewText
        {
            get { return _previewText; }
            set { SetProperty(ref _previewText, value); }
        }

        public string QuestionsInSession
        {
            get { return _questionsInSession; }
            set { SetProperty(ref _questionsInSession, value); }
        }

        public bool IsNotPreviewChartSelected
        {
            get { return _IsNotPreviewChartSelected; }
            set { SetProperty(ref _IsNotPreviewChartSelected, value); }
        }


        /// <summary>
        /// Fixed at construction; it picks which questions UpdateQuestions gathers when callers
        /// pass _mode, and whether the teacher's correct option is shown on selection.
        /// </summary>
        private readonly ResultsMode _mode;
        /// <summary>
        /// Replaced rather than changed by UpdateQuestions; ChangeQuestionOrder reorders it in
        /// place.
        /// </summary>
        private List<SessionResultsQuestionViewModel> _questions;

        public string Mode => _mode.ToString();

        /// <summary>
        /// The statistics view model and the popup are created before anything can use them, and
        /// ChangeStringsLocalization runs last so the labels are filled from the start.
        /// </summary>
        public SessionResultsQuestionsViewModel(ResultsMode mode)
        {
            _mode = mode;
            RaisePropertyChanged("Mode");
            QuestionStatisticsViewModel = new QuestionStatisticsViewModel(_mode);
            _questions = new List<SessionResultsQuestionViewModel>();
            MessageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);

            PopUpViewModel = new PopUpViewModel();
            ChangeStringsLocalization();
        }

        public void InitViewModel(ResultsMode mode)
        {
            // SelectFirstQuestion runs on the list as it stands before UpdateQuestions rebuilds
            // it; right after construction that list is empty and nothing gets selected.
            // Percentages are computed after the rebuild so every new row gets one.
            SelectFirstQuestion();
            QuestionStatisticsViewModel.EnableHandlers();
            UpdateQuestions(mode);
            UpdateQuestionList();
        }

        public void ShowResultsByQuestion(ResultsMode mode)
        {
            // Shows the no-selection panel first; SelectFirstQuestion then flips both flags back
            // if the rebuilt list has any question.
            QuestionSelectedInformation = false;
            QuestionNotSelectedInformation = true;
            UpdateQuestions(mode);
            UpdateQuestionList();
            SelectFirstQuestion();
        }

        public void SelectFirstQuestion()
        {
            // With an empty list nothing changes, so the flags set by the caller stay in place.
            if (!Questions.Any()) return;
            var id = Questions.FirstOrDefault().InternalId;
            
            GetSelectedQuestionById(id);

            IsNotPreviewChartSelectedEvaluantion();
        }

        public void GetSelectedQuestionById(string InternalId)
        {
            // The flags switch to the selected panel before any check, so they stay switched even
            // when the session has no questions and the method returns early.
            QuestionNotSelectedInformation = false;
            QuestionSelectedInformation = true;

            var session =ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            if (session.Questions.Count <= 0) return;

            SelectedQuestion = session.GetQuestionById(InternalId);
            foreach (var question in Questions)
            {
                // Only rows whose InternalId matches are highlighted and the rest are cleared, so
                // an unknown id clears every highlight.
                question.QuestionSelected = question.InternalId == InternalId;
            }
            if (_mode == ResultsMode.Session)
            {
                QuestionStatisticsViewModel.QuestionStatisticsParticipantsViewModel.ShowCorrectTeacherOption = true;
            }

            // An id not found in the session falls back to the question with id "1"; if that is
            // missing too, nothing is loaded.
            if (SelectedQuestion == null)
            {
                SelectedQuestion = session.GetQuestionById("1");
                if (SelectedQuestion == null)
                {
                    return;
                }
            }

            // The statistics get the question before the Numeric check, so numeric questions still
            // show statistics but skip the detail fields filled below.
            QuestionStatisticsViewModel.SetQuestion(SelectedQuestion);
            //Se ignora si se trata de una pregunta tipo equation
            if (SelectedQuestion.getQuestionDefinition().QuestionType == QuestionType.Numeric)
                return;

            ContinueWithSelectedQuestion();
        }

        /// <summary>
        /// Expects SetQuestion to have been called; it clears the constructed-answer selection,
        /// then sets the statistics mode from the live session status rather than from _mode.
        /// </summary>
        public void ContinueWithSelectedQuestion()
        {
            QuestionStatisticsViewModel.QuestionStatisticsConstructedViewModel.UnselectAll();
            var sessionStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;
            // TestVoting maps to Test, End maps to TestEnded, and any other status maps to
            // Session.
            switch (sessionStatus)
            {
                case FlowSessionStatus.TestVoting:
                    QuestionStatisticsViewModel.SetResultsMode(ResultsMode.Test);
                    break;
                case FlowSessionStatus.End:
                    QuestionStatisticsViewModel.SetResultsMode(ResultsMode.TestEnded);
                    break;
                default:
                    QuestionStatisticsViewModel.SetResultsMode(ResultsMode.Session);
                    break;
            }

            QuestionStatisticsViewModel.UpdateRighAnswerPanel();

            // Checked after the statistics update, so a null selection still resets the mode and
            // the right-answer panel.
            if (SelectedQuestion == null)
            {
                return;
            }
            
            var question = SelectedQuestion.getQuestionDefinition();
            SelectedQuestionExtContent = question.QuestionExtContent;
            if (SelectedQuestionExtContent != null)
            {
                SelectedQuestionExtContent = "file://" + SelectedQuestionExtContent.Replace("\\", "/");
            }

            TitleDescription = question.Stem;
            TypeDescription = SelectedQuestion.QuestionTypeDescription();
            ValueDescription = question.Value.ToString();

            IsNotPreviewChartSelectedEvaluantion();

            // When the preview section is active it is reopened so it shows the new question;
            // otherwise the srmv_hideCorrectBox script function is run.
            if (QuestionStatisticsViewModel.CurrentSection == "Preview")
            {
                QuestionStatisticsViewModel.ClickShowQuesionPreview();
            }
            else
            {
                ExecuteScriptFunction("srmv_hideCorrectBox");
            }
        }

        

        /// <summary>
        /// Integer arithmetic truncates: 2 responses from 3 participants gives 200 / 3 = 66, shown
        /// as "66". With no responses or no participants the text is "0", so there is no division
        /// by zero.
        /// </summary>
        public void UpdateQuestionList()
        {
            var numberOfParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Participants.Count;
            foreach (var question in Questions)
            {
                var numberOfResponses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.getNumberOfResponsesByInternalId(question.InternalId);
                question.PercentCompleted = numberOfResponses > 0 && numberOfParticipants > 0 ? (numberOfResponses * 100 / numberOfParticipants).ToString() : "0";
            }
        }
        /// <summary>
        /// The getter is an iterator, so _questions is read only when enumeration starts;
        /// enumerating after UpdateQuestions sees the new list.
        /// </summary>
        public IEnumerable<SessionResultsQuestionViewModel> Questions
        {
            get
            {
                lock (Questions)
                {
                    foreach (var question in _questions)
                    {
                        yield return question;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the statistics and detail fields for the current question but keeps the row list,
        /// then recomputes the preview flag from that list.
        /// </summary>
        public void RemoveQuestionInformation()
        {
            QuestionStatisticsViewModel.RemoveQuestionInformation();
            SelectedQuestion = null;
            SelectedQuestionExtContent = string.Empty;

            TitleDescription = string.Empty;
            TypeDescription = string.Empty;
            ValueDescription = string.Empty;

            IsNotPreviewChartSelectedEvaluantion();
        }

        /// <summary>
        /// Replaces the statistics view model with a new one in Session mode whatever _mode is; the
        /// setter notifies bindings of the new instance.
        /// </summary>
        public void RemoveAllQuestionInformationInSession()
        {
            QuestionStatisticsViewModel = new QuestionStatisticsViewModel(ResultsMode.Session);
            SelectedQuestion = null;
            SelectedQuestionExtContent = string.Empty;

            TitleDescription = string.Empty;
            TypeDescription = string.Empty;
            ValueDescription = string.Empty;
        }


        /// <summary>
        /// Any mode other than the three below keeps the empty set created here, so the list ends
        /// up empty.
        /// </summary>
        public void UpdateQuestions( ResultsMode mode)
        {
            _questions = new List<SessionResultsQuestionViewModel>();
            System.Collections.Generic.ISet<ITeachingSessionQuestion> sessionQuestions = new EISet<ITeachingSessionQuestion>();
            switch (mode)
            {
                case ResultsMode.Session:
                    // In Session mode the session's own set is used directly and only read from.
                    sessionQuestions = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions;
                    break;
                case ResultsMode.Test:
                case ResultsMode.TestEnded:
                    var testId = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentTest.TestId;
                    var questions = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Questions;
                    // Test modes keep only the questions whose TestId equals the current test's
                    // id.
                    foreach (var question in questions.Cast<FlowQuestion>().Where(q => q.TestId == testId))
                    {
                        sessionQuestions.Add(question);
                    }
                    break;
            }

            foreach (FlowQuestion q in sessionQuestions)
            {
                var question = new SessionResultsQuestionViewModel
                {
                    QuestionNumber = q.QuestionNumber,
                    QuestionTitle = q.getQuestionDefinition().Stem,
                    QuestionContentType = (int)q.getQuestionDefinition().QuestionExtContentType,
                    InternalId = q.getQuestionDefinition().InternalId,
                    ExternalId = q.getQuestionDefinition().ExternalId,
                    QuestionType = q.getQuestionDefinition().QuestionType.ToString(),
                    ReadOnly = true
                };
                var defs = q.getQuestionDefinition();
                question.QuestionContent = defs.QuestionExtContent;
                _questions.Add(question);
            }

            // Rows are sorted by QuestionNumber, e.g. numbers 3, 1, 2 become 1, 2, 3.
            _questions = _questions.OrderBy(question => question.QuestionNumber).ToList();
            // If a question was already selected, the selection moves to the first row of the new
            // list; with no prior selection nothing is selected.
            if(SelectedQuestion != null)
            {
                SelectFirstQuestion();
            }

            // Raised after sorting and reselection so bindings read the final list.
            RaisePropertyChanged("Questions");
        }

        /// <summary>
        /// Only stores the id and opens a confirmation popup; removal happens in
        /// AcceptRemoveQuestion, and cancel goes to BackTo, which just hides it.
        /// </summary>
        public void RemoveQuestionSelected(string id)
        {
            IdQuestionSelected = id;

            PopUpViewModel.MessageType = 3;
            PopUpViewModel.ContentMessage = Rm.GetString("sr_quest_delete_question");
            PopUpViewModel.HeaderText = Rm.GetString("sr_quest_delete_question_title");
            PopUpViewModel.ClickAcceptButtonCallback = AcceptRemoveQuestion;
            PopUpViewModel.ClickCancelButtonCallback = BackTo;
            PopUpViewModel.Show = true;
            ShowAlert = true;

        }
        /// <summary>
        /// Statistics and selection are cleared before the session removal. SelectedQuestion is
        /// null when UpdateQuestions runs, so no row is reselected afterwards.
        /// </summary>
        private void AcceptRemoveQuestion()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
            // Si se elimino la pregunta anterior sale el metodo
            if (string.IsNullOrEmpty(IdQuestionSelected))
                return;

            QuestionStatisticsViewModel.UnSetQuestion();
            RaisePropertyChanged(nameof(QuestionStatisticsViewModel));
            QuestionSelectedInformation = false;
            QuestionNotSelectedInformation = true;
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().RemoveQuestion(IdQuestionSelected);
            IdQuestionSelected = string.Empty;
            SelectedQuestion = null;
            RemoveQuestionInformation();
            UpdateQuestions(_mode);
        }

        public void RemoveAllQuestions()
        {
            QuestionNotSelectedInformation = true;
            RemoveQuestionInfo();
        }

        /// <summary>
        /// Clears the display state and rebuilds the list from the session without removing
        /// anything from the session itself.
        /// </summary>
        public void RemoveQuestionInfo()
        {
            QuestionStatisticsViewModel.UnSetQuestion();
            RaisePropertyChanged(nameof(QuestionStatisticsViewModel));
            QuestionSelectedInformation = false;
            QuestionNotSelectedInformation = true;
            IdQuestionSelected = string.Empty;
            SelectedQuestion = null;
            RemoveQuestionInformation();
            UpdateQuestions(_mode);
            IsNotPreviewChartSelectedEvaluantion();
        }

        /// <summary>
        /// QuestionInfo is an internal id and a 1-based position joined by '&amp;', e.g. "q7&amp;2"
        /// moves row q7 to second place. Only the view-model list changes;
        /// ChangeQuestionOrderQuestionsInSession writes the numbers to the session.
        /// </summary>
        public void ChangeQuestionOrder(string QuestionInfo)
        {
            var strings = QuestionInfo.Split('&');
            var internalId = strings[0];
            var newQuestionNumber = int.Parse(strings[1]);

            SessionResultsQuestionViewModel questionToChangeOrder = null;
            foreach (var sessionResultsQuestionViewModel in _questions)
            {
                if (sessionResultsQuestionViewModel.InternalId.CompareTo(internalId) == 0)
                {
                    questionToChangeOrder = sessionResultsQuestionViewModel;
                    break;
                }
            }

            if (questionToChangeOrder != null)
            {
                // Moving a row to its current number changes nothing, so the renumbering is
                // skipped.
                if (questionToChangeOrder.QuestionNumber == newQuestionNumber)
                {
                    return;
                }
                _questions.Remove(questionToChangeOrder);
                // newQuestionNumber is 1-based, so it must lie between 1 and the count after
                // removal plus one.
                _questions.Insert(newQuestionNumber - 1, questionToChangeOrder);
            }

            // Renumbers every row 1..n from list order: moving q7 from 4 to 2 makes the rows that
            // were 2 and 3 become 3 and 4. This also runs when the id was not found.
            var count = 1;
            foreach (var sessionResultsQuestionViewModel in _questions)
            {
                sessionResultsQuestionViewModel.QuestionNumber = count;
                
                count++;
            }
        }

        /// <summary>
        /// Meant to follow ChangeQuestionOrder: copies each row's number onto the matching session
        /// question, then has the session sort its questions by those numbers.
        /// </summary>
        public void ChangeQuestionOrderQuestionsInSession()
        {
            foreach (var question in _questions)
            {
                var questionDs = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.GetQuestionById(question.InternalId);
                questionDs.QuestionNumber = question.QuestionNumber;
            }
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.OrderQuestionsOfSessionByQuestionNumber();
        }

        private void BackTo()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Sends a NewQuestion request for this question to open the editor, then registers a
        /// handler for the editor's reply.
        /// </summary>
        public void EditQuestionSelected(string id)
        {
            var session =ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            var question = session.GetQuestionById(id);

            MessageRouter.HandleMessage(new EventWindowsEditQuestionMessage
            {
                InternalId = question.getQuestionDefinition().InternalId,
                QuestionId = question.getQuestionDefinition().InternalId,
                Event = EventWindows.NewQuestion,
                IsSessionManagement = true
            });
            MessageRouter.AddHandler<EventWindowsEditQuestionMessage>(HandleEventWindowsEditQuestionMessage);
        }

        public void HandleEventWindowsEditQuestionMessage(EventWindowsEditQuestionMessage msg)
        {
            // Only EditQuestion replies act: the list is rebuilt from the session and the handler
            // unregisters itself, so one edit request leads to one refresh.
            switch (msg.Event)
            {
                case EventWindows.EditQuestion:
                    UpdateQuestions(_mode);
                    MessageRouter.RemoveHandler<EventWindowsEditQuestionMessage>(HandleEventWindowsEditQuestionMessage);
                    break;
            }
        }

        /// <summary>
        /// Sets both no-data texts in the statistics view model to the localised "no data" string
        /// when a question's processing ends.
        /// </summary>
        public void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            QuestionStatisticsViewModel.NoDatosText = Rm.GetString("sr_quest_no_data");
            QuestionStatisticsViewModel.NoDatosTextTf = Rm.GetString("sr_quest_no_data");
        }

        /// <summary>
        /// True whenever the list has at least one question, whether or not one is selected.
        /// </summary>
        public void IsNotPreviewChartSelectedEvaluantion()
        {
            IsNotPreviewChartSelected = Questions.Any();
        }
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        /// <summary>
        /// silentChange is not read here; every label is reloaded from Rm for the current UI
        /// culture.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {

            QuestionsInSession = Rm.GetString("sr_quest_quesitons");

            QuestionSelectedInformationText = Rm.GetString("sr_quest_no_question_selected");
            TitleDescriptionText = Rm.GetString("sr_quest_t_Title");
            TypeDescriptionText = Rm.GetString("sr_quest_t_question_type");
            ValueDescriptionText = Rm.GetString("sr_quest_quesiton_value");
            PreviewText = Rm.GetString("sr_quest_prew");
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }


        #region Show Popup

        private PopUpViewModel _popUpViewModel;
        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty(ref _popUpViewModel, value); }
        }


        private bool _showAlert;
        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty(ref _showAlert, value); }
        }
        #endregion

    }
}
