/*
 * Presents the desktop question zone with one QuestionTabViewState per mode (verbal, tagged, exam
 * reader, self-paced). currentTabViewState is the tab being shown, and engagedTabViewState is the
 * tab whose question was last started. Device button and page messages, router messages and
 * reader-manager events edit those tabs under stateLock. They then drive sessionController to
 * start, end or resume questions and broadcast results through the router. Answer edits set
 * shouldUpdateAnswer and reach an already built session question when the QuestionZone page is
 * next shown. Constructor handlers last until Dispose; Activate adds device and answer handlers
 * that Deactivate removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using Lightwave.Core;
using garviNo.Cornerstone.Configuration;
using garviNo.Device.DeviceMessages;
using static garviNo.Device.ControlMap;
using garviNo.Device;
using garviNo.Desktop.SRS;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Messaging;
using garviNo.Messaging;
using SteamPunkMessaging;
using Iesi.Collections.Generic;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Desktop.Messages;
using SteamPunkMessaging.ExamViewReaderMessages;
using garviNo.Starfish.UsageReporting;
using AnswerFormat = Lightwave.Core.AnswerFormat;

namespace garviNo.Desktop
{
    /// <summary>
    /// Extends QuestionZonePresenterBase and uses its View and DeviceMessenger properties. The
    /// verbal-editing overrides below are empty, so a tab's question type and answer come from
    /// device page buttons, correct-answer messages, tag scans and exam reader messages.
    /// </summary>
    public class DesktopQuestionZonePresenter : QuestionZonePresenterBase
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopQuestionZonePresenter));

        /// <summary>
        /// The single state object handed to View.SetQuestionZoneState. Its TabViewState is kept
        /// pointing at currentTabViewState, so each push shows the selected tab together with the
        /// zone-wide flags for timer, grid, chart and correct answer.
        /// </summary>
        private QuestionZoneViewState questionZoneViewState;
        /// <summary>
        /// Per-mode tab states persist across tab switches, so each tab keeps its own type, answer,
        /// title and vote totals. Verbal starts with defaults and is filled in by
        /// InitializeQuestionZone. Tagged and exam tabs start NotReady until a tag scan or reader
        /// message supplies a question.
        /// </summary>
        private QuestionTabViewState verbalTabViewState;
        private QuestionTabViewState taggedTabViewState;
        private QuestionTabViewState examViewTabViewState;
        private QuestionTabViewState selfPacedTabViewState;
        /// <summary>
        /// The tab whose state is shown and edited by device buttons. It is reassigned by
        /// SwitchToQuestionTab, InitializeQuestionZone, HandleExamViewStateMessage and the two
        /// self-paced handlers.
        /// </summary>
        private QuestionTabViewState currentTabViewState;
        /// <summary>
        /// The tab whose question was last started or resumed. HandleViewUpdateMessage writes vote
        /// totals here and EndQuestion pauses it, so totals land on the engaged tab even when a
        /// different tab is shown. It stays null until the first start or resume.
        /// </summary>
        private QuestionTabViewState engagedTabViewState;
        /// <summary>
        /// Guards the tab states and questionZoneViewState, which router handlers, reader-manager
        /// events and view calls all touch. Most methods copy the fields they need under the lock
        /// and call sessionController or the router after releasing it.
        /// </summary>
        private readonly object stateLock;
        /// <summary>
        /// False until the first InitializeQuestionZone, which sets up the verbal tab. Later
        /// activations only refresh the tally and verbal state when the session is in StartClass.
        /// </summary>
        private bool questionZonePageActiveHandled;
        private ISrsSessionController sessionController;
        private ISpectrumTagManager tagManager;
        /// <summary>
        /// Tracks the last tag scan: the extracted Question, ShowTag, its QuestionState, and
        /// EngagedTagQuestion. EngagedTagQuestion holds the id and an answer copy of the tag
        /// question last started, so a rescan of that tag can be recognised and its answer
        /// restored.
        /// </summary>
        private ScanTagEvent tagEvent;
        /// <summary>
        /// Set when a type or answer page opens while a non-tagged tab is shown.
        /// ShouldSwitchToTaggedQuestionTab reads and clears it, so coming back from those pages
        /// does not jump to the tagged tab.
        /// </summary>
        private bool fromQuestionTypeOrAnswerPageOfOtherQuestionTab = false;
        /// <summary>
        /// Once-only flags: each unsupported-question warning is sent at most once until
        /// HandleEndClassButtonMessage clears the flags for the next class.
        /// </summary>
        private bool unsupportedNumericWarningMessageSent = false;
        private bool unsupportedMCAllWarningMessageSent = false;
        private bool unsupportedShortAnswerWarningMessageSent = false;
        /// <summary>
        /// The mode that was shown when a self-paced test became Ready, restored by
        /// HandleEndSelfPacedTestCompleteMessage. InitializeQuestionZone sets it to Verbal when the
        /// first activation happens during a self-paced test.
        /// </summary>
        private QuestionMode modeBeforeSelfPaced;
        /// <summary>
        /// Set by answer edits made on the tab that matches sessionController.Mode.
        /// HandlePageChanged consumes it when the QuestionZone page next becomes active and pushes
        /// the answer to the session question.
        /// </summary>
        private bool shouldUpdateAnswer;
        /// <summary>
        /// CurrentId is the reader question most recently received, and EngagedId is the one last
        /// started. HandleExamViewStateMessage compares incoming ids with EngagedId to decide
        /// whether a question comes back Paused or arrives as new. End Class replaces the tracker.
        /// </summary>
        private ExamViewQuestionIdTracker examViewQuestionIdTracker;
        /// <summary>
        /// Created on the first short-answer key press or correct-answer message and then reused;
        /// it holds the text being typed on the device keyboard pages.
        /// </summary>
        private ShortAnswerBuilder shortAnswerBuilder;
        /// <summary>
        /// Resolved once when the type is first used and shared by every instance; the usage
        /// entries written below are keyed by the teaching session id.
        /// </summary>
        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        public DesktopQuestionZonePresenter(IQuestionZoneView questionZoneView, IDeviceTransceiver deviceMessenger)
            : base(questionZoneView, deviceMessenger)
        {
            // Timer holds the display step that HandleTimerButtonMessage moves by one within 0 to
            // 39. The value 6 is also what TimerStartStop restores when it enables the timer. The
            // timer starts disabled.
            questionZoneViewState = new QuestionZoneViewState();
            questionZoneViewState.Timer = 6;
            questionZoneViewState.QuestionTimerEnabled = false;
            verbalTabViewState = new QuestionTabViewState();
            taggedTabViewState = new QuestionTabViewState();
            taggedTabViewState.QuestionState = QuestionState.NotReady;
            // Tagged and exam tabs begin NotReady with a generic title until a tag scan or exam
            // reader message replaces their content; the self-paced tab starts untitled.
            taggedTabViewState.Title = DomainStrings.DesktopQuestion;
            examViewTabViewState = new QuestionTabViewState();
            examViewTabViewState.QuestionState = QuestionState.NotReady;
            examViewTabViewState.Title = DomainStrings.DesktopQuestion;
            selfPacedTabViewState = new QuestionTabViewState();
            selfPacedTabViewState.QuestionState = QuestionState.NotReady;
            selfPacedTabViewState.Title = "";
            stateLock = new object();
            questionZonePageActiveHandled = false;
            // These handlers live from construction until Dispose, not just while active. Timer
            // expiry, hub disconnects, tag scans, self-paced changes and vote updates are
            // therefore tracked even while the presenter is deactivated.
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<SteamPunkMessaging.DisplayOnScreenTimerMessage>(HandleDisplayOnScreenTimerMessage);
            router.AddHandler<SteamPunkMessaging.DisplayOnScreenResponseGridMessage>(HandleDisplayOnScreenResponseGridMessage);
            router.AddHandler<SteamPunkMessaging.TimerUpdateMessage>(HandleTimerUpdateMessage);
            router.AddHandler<SteamPunkMessaging.SrsHubConnectionMessage>(HandleSrsHubConnectionMessage);
            router.AddHandler<SteamPunkMessaging.TagScanCompleteMessage>(HandleTagScanCompleteMessage);
            router.AddHandler<SteamPunkMessaging.SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            router.AddHandler<SteamPunkMessaging.EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
            router.AddHandler<SteamPunkMessaging.ViewUpdateMessage>(HandleViewUpdateMessage);

            // The tag manager and session controller are resolved once and kept. The session
            // controller is consulted for question state, mode, question count and timer values
            // throughout.
            tagManager = ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>();
            sessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            tagEvent = new ScanTagEvent();
            examViewQuestionIdTracker = new ExamViewQuestionIdTracker();
        }

        public override void Activate()
        {
            base.Activate();
            // Handlers for device buttons, page changes, correct-answer messages, exam reader
            // state and distribution display exist only between Activate and Deactivate, so device
            // input is not handled while the zone is inactive.
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.AddHandler<PageActiveDeviceMessage>(HandlePageChanged);
            router.AddHandler<NumericCorrectAnswerMessage>(HandleNumericCorrectAnswerMessage);
            router.AddHandler<ShortAnswerCorrectAnswerMessage>(HandleShortAnswerCorrectAnswerMessage);
            router.AddHandler<ExamViewStateMessage>(HandleExamViewStateMessage);
            router.AddHandler<DisplayOnScreenResponseDistributionMessage>(HandleDisplayOnScreenResponseDistributionMessage);

            // Reader-manager events keep the browse button and annotation tool in step. They are
            // unhooked in Deactivate with the same method-group handlers, so each -= matches its
            // += delegate.
            ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseForFileAllowedChanged += HandleAllowBrowseForExamViewFileChanged;
            ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseDialogStatusChanged += HandleBrowseDialogStatusChanged;

            // Must run before the push below, because on the first activation it sets the mode,
            // currentTabViewState and TabViewState that the view is given.
            InitializeQuestionZone();
            lock (stateLock)
            {
                questionZoneViewState.HasChanged = true;
                if (View != null)
                {
                    View.SetQuestionZoneState(questionZoneViewState);
                    // Numeric and short-answer correct values are sent through their own view
                    // calls after the zone state, the same way SwitchToQuestionTab and
                    // HandleExamViewStateMessage do it.
                    if (questionZoneViewState.TabViewState.QuestionType == QuestionTypes.Numeric)
                    {
                        View.SetNumericCorrectAnswer(questionZoneViewState.TabViewState.NumericCorrect,
                           questionZoneViewState.TabViewState.MarginOfError, questionZoneViewState.TabViewState.GradeFormat);

                    }
                    else if (questionZoneViewState.TabViewState.QuestionType == QuestionTypes.ShortAnswer)
                    {
                        View.SetShortAnswerCorrectAnswer(questionZoneViewState.TabViewState.ShortAnswerCorrect);
                    }
                }
            }
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Removes only the handlers Activate added; the constructor's handlers stay until
            // Dispose.
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.RemoveHandler<PageActiveDeviceMessage>(HandlePageChanged);
            router.RemoveHandler<NumericCorrectAnswerMessage>(HandleNumericCorrectAnswerMessage);
            router.RemoveHandler<ShortAnswerCorrectAnswerMessage>(HandleShortAnswerCorrectAnswerMessage);
            router.RemoveHandler<ExamViewStateMessage>(HandleExamViewStateMessage);
            router.RemoveHandler<DisplayOnScreenResponseDistributionMessage>(HandleDisplayOnScreenResponseDistributionMessage);

            ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseForFileAllowedChanged -= HandleAllowBrowseForExamViewFileChanged;
            ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseDialogStatusChanged -= HandleBrowseDialogStatusChanged;
        }
        public override void Dispose()
        {
            // Deactivate runs first, so the per-activation handlers and reader events are dropped
            // before the lifetime handlers and the base cleanup.
            Deactivate();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.RemoveHandler<SteamPunkMessaging.DisplayOnScreenTimerMessage>(HandleDisplayOnScreenTimerMessage);
            router.RemoveHandler<SteamPunkMessaging.DisplayOnScreenResponseGridMessage>(HandleDisplayOnScreenResponseGridMessage);
            router.RemoveHandler<SteamPunkMessaging.TimerUpdateMessage>(HandleTimerUpdateMessage);
            router.RemoveHandler<SteamPunkMessaging.SrsHubConnectionMessage>(HandleSrsHubConnectionMessage);
            router.RemoveHandler<SteamPunkMessaging.TagScanCompleteMessage>(HandleTagScanCompleteMessage);
            router.RemoveHandler<SteamPunkMessaging.SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            router.RemoveHandler<SteamPunkMessaging.EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
            router.RemoveHandler<SteamPunkMessaging.ViewUpdateMessage>(HandleViewUpdateMessage);
            base.Dispose();
        }

        public override void SelectVerbalQuestionType(QuestionTypes questionType, AnswerFormat answerFormat)
        {
            //This functionality is only in the iPad.
        }
        public override void SetVerbalAnswerFormat(AnswerFormat answerFormat)
        {
            //This functionality is only in the iPad.
        }
        public override void SelectVerbalFixedAnswer(int index, bool isSelected)
        {
            //This functionality is only in the iPad.
        }
        public override void SetVerbalNumericAnswer(string answer, string marginOfError, bool gradeFormatting)
        {
            //This functionality is only in the iPad.
        }

        public override void SetVerbalShortAnswerAnswer(string answer)
        {
            //This functionality is only in the iPad.
        }

        public override void ClearVerbalAnswer()
        {
            //This functionality is only in the iPad, handles when the user hits the clear answer button.
        }


        public override void DisplayOnScreenTimer(bool isVisible)
        {
            // Updates local state and the view first, then sends DisplayOnScreenTimerMessage to
            // MainDestination through IMessageReceiver. HandleDisplayOnScreenTimerMessage also
            // calls this method when the router delivers such a message.
            lock (stateLock)
            {
                questionZoneViewState.ShowTimer = isVisible;
                if (View != null)
                {
                    View.SetQuestionZoneState(questionZoneViewState);
                }
            }
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(
                MessageTransceiver.MainDestination,
                new SteamPunkMessaging.DisplayOnScreenTimerMessage() { IsVisible = isVisible });
        }
        public override void DisplayOnScreenResponseGrid(bool isVisible)
        {
            // Follows the same pattern as DisplayOnScreenTimer, but for the on-screen response
            // grid flag and DisplayOnScreenResponseGridMessage.
            lock (stateLock)
            {
                if (questionZoneViewState != null)
                {
                    questionZoneViewState.ShowGrid = isVisible;
                    if (View != null)
                    {
                        View.SetQuestionZoneState(questionZoneViewState);
                    }
                }
            }
            ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>().SendMessage(
                MessageTransceiver.MainDestination,
                new SteamPunkMessaging.DisplayOnScreenResponseGridMessage() { IsVisible = isVisible });
        }

        public override void StartVerbalQuestion()
        {
            // The Start/Stop button lands here and acts as a three-way toggle chosen from session
            // state. It starts a fresh question when the session is in StartClass or the shown tab
            // is flagged NewQuestion. It ends the running question when one is started, or resumes
            // when the session is in EndQuestion. Any other state does nothing.
            base.StartVerbalQuestion();
            log.Debug("StartVerbalQuestion called");
            bool startingNewQuestion = false;
            lock (stateLock)
            {
                // Snapshot of the flag. The shown tab has it set when its content changed since
                // the last start, for example after Next, Recalculate or a new exam question.
                startingNewQuestion = currentTabViewState.NewQuestion;
            }
            if (sessionController.State == SrsSessionState.StartClass || startingNewQuestion)
            {
                // Rebuilds the session question from the shown tab before anything is marked
                // Started, so the session starts with the tab's current type, answer and metadata.
                UpdateSessionQuestion();
                log.Debug("Handling message to start verbal question");
                QuestionMode mode;
                lock (stateLock)
                {
                    mode = questionZoneViewState.Mode;
                    // A fresh start hides the correct answer and zeroes this tab's totals. The
                    // resume branch below does neither, so totals keep accumulating there.
                    questionZoneViewState.ShowCorrectAnswer = false;
                    currentTabViewState.QuestionState = QuestionState.Started;
                    ResetVoteCount(currentTabViewState);
                    if (View != null)
                    {
                        View.SetQuestionZoneState(questionZoneViewState);
                    }
                    // From here on, vote updates go to this tab. Clearing NewQuestion keeps the
                    // next press from rebuilding the question unless the session is still in
                    // StartClass.
                    engagedTabViewState = currentTabViewState;
                    currentTabViewState.NewQuestion = false;
                    if (engagedTabViewState == taggedTabViewState)
                    {
                        // Recording the tag id lets a later scan of the same tag be seen as the
                        // engaged question (Paused) instead of a new one.
                        tagEvent.EngagedTagQuestion.Id = tagEvent.Question.TagId;
                    }

                    // Other tabs that were Paused cannot resume once a different question starts,
                    // so they drop back to Ready with NewQuestion set and zeroed totals.
                    ResetTabViewQuestionState(mode);
                }

                // The tagged-start notice is routed before StartQuestion starts the session.
                if (mode == QuestionMode.Tagged)
                {
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new TaggedQuestionStartedMessage());
                }
                StartQuestion(mode);
            }
            else if (sessionController.IsQuestionStarted)
            {
                log.Debug("Handling message to stop/pause verbal question");
                // Ending marks the engaged tab Paused, except the tagged tab, whose state follows
                // the tag scan, and broadcasts EndVerbalQuestionMessage.
                EndQuestion();
            }
            else if (sessionController.State == SrsSessionState.EndQuestion)
            {
                log.Debug("Handling message to resume verbal question");
                // Resume reuses the existing session question without rebuilding it or resetting
                // votes, and marks the shown tab as engaged again.
                lock (stateLock)
                {
                    currentTabViewState.QuestionState = QuestionState.Started;
                    if (View != null)
                    {
                        View.SetQuestionZoneState(questionZoneViewState);
                    }
                    engagedTabViewState = currentTabViewState;
                    if (engagedTabViewState == taggedTabViewState)
                    {
                        tagEvent.EngagedTagQuestion.Id = tagEvent.Question.TagId;
                    }
                }
                sessionController.ResumeQuestion();
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                    new SteamPunkMessaging.ResumeVerbalQuestionMessage());
            }
        }

        private void StartQuestion(QuestionMode mode)
        {
            // Shared by the fresh-start path and by Next in tagged and exam modes. In ExamView
            // mode the session question keeps the tab's StandardId. In every other mode it is
            // overwritten with standardId: the tag's StandardId in Tagged mode when a payload
            // exists, and Guid.Empty otherwise.
            Guid standardId = Guid.Empty;
            if (mode == QuestionMode.Tagged && tagEvent != null && tagEvent.Question != null)
            {
                standardId = tagEvent.Question.StandardId;
            }
            if (mode == QuestionMode.ExamView)
            {
                // Ids are copied field by field, so when HandleExamViewStateMessage later rewrites
                // CurrentId's fields, EngagedId stays unchanged.
                examViewQuestionIdTracker.EngagedId.QuestionId = examViewQuestionIdTracker.CurrentId.QuestionId;
                examViewQuestionIdTracker.EngagedId.BankId = examViewQuestionIdTracker.CurrentId.BankId;
            }
            else
            {
                // Outside ExamView mode the engaged reader id is cleared, so the next Ready reader
                // message for the previously engaged question arrives as new.
                examViewQuestionIdTracker.EngagedId = new ExamViewQuestionId();
                sessionController.CurrentTeachingSessionQuestion.Question.StandardId = standardId;
            }
            // The screenshot and the broadcast both use CurrentTeachingSessionQuestion, so they
            // come after the StandardId update above and after the session has started.
            sessionController.StartQuestion();
            CaptureScreenShot(mode);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                new SteamPunkMessaging.StartVerbalQuestionMessage(sessionController.CurrentTeachingSessionQuestion, sessionController.Mode));

            // The usage entry pairs the teaching session id with the mode name, for example
            // QUESTION_MODE with Tagged.
            usageLog.Add(usageRepository.Create("SESSIONID", sessionController.CurrentTeachingSession.Id.ToString(), "QUESTION_MODE", mode.ToString()));
        }
        private void UpdateSessionQuestion()
        {
            // Copies the shown tab's fields under the lock. It then builds a new
            // TeachingSessionQuestion and Question from the repositories outside the lock and
            // installs them as the session's current question, replacing the previous one.
            QuestionTypes qType;
            bool letterEnabled;
            bool gradeFormat;
            string title;
            QuestionKinds qKind;
            string topic;
            string difficulty;
            string objective;
            string multimedia;
            Guid standardId;
            string correctAnswerString;

            // moe stays 0 unless the tab is numeric and MarginOfError parses; a failed
            // decimal.TryParse also yields 0, so a blank or malformed margin becomes 0.
            decimal moe = 0;
            lock (stateLock)
            {
                qType = currentTabViewState.QuestionType;
                letterEnabled = currentTabViewState.LetterEnabled;
                gradeFormat = currentTabViewState.GradeFormat;
                title = currentTabViewState.Title;
                qKind = currentTabViewState.QuestionKind;
                topic = currentTabViewState.Topic;
                difficulty = currentTabViewState.Difficulty;
                objective = currentTabViewState.LearningObjective;
                multimedia = currentTabViewState.MultiMediaLink;
                standardId = currentTabViewState.StandardId;
                if (qType == QuestionTypes.Numeric)
                {
                    correctAnswerString = currentTabViewState.NumericCorrect;
                    decimal.TryParse(currentTabViewState.MarginOfError, out moe);
                }
                else if (qType == QuestionTypes.ShortAnswer)
                {
                    correctAnswerString = currentTabViewState.ShortAnswerCorrect;
                }
                else
                {
                    // Choice types carry their answer as the AnswerSet bitmask in decimal, with A
                    // as 1, B as 2, C as 4 and so on; A and C selected gives "5".
                    correctAnswerString = currentTabViewState.AnswerSet.ToString();
                }
            }

            sessionController.CurrentTeachingSessionQuestion = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().Create();
            sessionController.CurrentTeachingSessionQuestion.Question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
            // Response choices are created by type. MC2 to MC6 get 2 to 6 choices, TF and YesNo
            // get their fixed pairs, and numeric and short answer get an answer format plus a
            // choice built from the correct answer.
            sessionController.CurrentTeachingSessionQuestion.Question.QuestionType = SrsSessionUtility.LightwaveCoreQuestionTypeToDomainQuestionType(qType);
            if (qType == QuestionTypes.MC2)
            {
                Question.CreateMultipleChoiceResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, 2, false);
            }
            else if (qType == QuestionTypes.MC3)
            {
                Question.CreateMultipleChoiceResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, 3, false);
            }
            else if (qType == QuestionTypes.MC4)
            {
                Question.CreateMultipleChoiceResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, 4, false);
            }
            else if (qType == QuestionTypes.MC5)
            {
                Question.CreateMultipleChoiceResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, 5, false);
            }
            else if (qType == QuestionTypes.MC6)
            {
                Question.CreateMultipleChoiceResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, 6, false);
            }
            else if (qType == QuestionTypes.Numeric)
            {
                sessionController.CurrentTeachingSessionQuestion.Question.AnswerFormat = garviNo.Cornerstone.Domain.Entities.AnswerFormat.NUMERIC;
                Question.CreateNumericResponseChoice(sessionController.CurrentTeachingSessionQuestion.Question, correctAnswerString, moe, gradeFormat, false);
            }
            else if (qType == QuestionTypes.ShortAnswer)
            {
                sessionController.CurrentTeachingSessionQuestion.Question.AnswerFormat = garviNo.Cornerstone.Domain.Entities.AnswerFormat.ShortAnswer;
                Question.CreateShortAnswerResponseChoice(sessionController.CurrentTeachingSessionQuestion.Question, correctAnswerString, false);
            }
            else if (qType == QuestionTypes.TF)
            {
                Question.CreateTrueFalseResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, false);
            }
            else if (qType == QuestionTypes.YesNo)
            {
                Question.CreateYesNoResponseChoices(sessionController.CurrentTeachingSessionQuestion.Question, false);
            }
            // There are instances, such as when the user uses the check box to hide the answer format option,
            //  where they do not get set to a MC lightwave question type but also display the letter option.
            //  When this happens, the session question should be correct.
            if (qType >= QuestionTypes.MC2 && qType <= QuestionTypes.MC6 && !letterEnabled)
            {
                sessionController.CurrentTeachingSessionQuestion.Question.AnswerFormat = garviNo.Cornerstone.Domain.Entities.AnswerFormat.NUMERIC;
            }
            sessionController.CurrentTeachingSessionQuestion.Question.Description = title;
            // QuestionKinds is cast straight to QuestionKind, so the two enums must keep matching
            // numeric values.
            sessionController.CurrentTeachingSessionQuestion.Question.QuestionKind = (QuestionKind)qKind;
            sessionController.CurrentTeachingSessionQuestion.Question.Topic = topic;
            sessionController.CurrentTeachingSessionQuestion.Question.Difficulty = difficulty;
            sessionController.CurrentTeachingSessionQuestion.Question.LearningObjective = objective;
            sessionController.CurrentTeachingSessionQuestion.Question.MultiMediaLink = multimedia;
            sessionController.CurrentTeachingSessionQuestion.Question.StandardId = standardId;
            if (qType != QuestionTypes.Numeric || qType != QuestionTypes.ShortAnswer)
            {
                Question.SetCorrectAnswer(sessionController.CurrentTeachingSessionQuestion.Question, correctAnswerString, moe, gradeFormat);
            }
        }

        private void ResetTabViewQuestionState(QuestionMode mode)
        {
            // Resets the two tabs that do not belong to the starting mode; SelfPaced, or any other
            // mode, resets nothing.
            if (mode == QuestionMode.Verbal)
            {
                ResetTabViewQuestionState(taggedTabViewState);
                ResetTabViewQuestionState(examViewTabViewState);
            }
            else if (mode == QuestionMode.Tagged)
            {
                ResetTabViewQuestionState(verbalTabViewState);
                ResetTabViewQuestionState(examViewTabViewState);
            }
            else if (mode == QuestionMode.ExamView)
            {
                ResetTabViewQuestionState(verbalTabViewState);
                ResetTabViewQuestionState(taggedTabViewState);
            }
        }

        private void ResetTabViewQuestionState(QuestionTabViewState tabView)
        {
            // Any reset of the tagged tab forgets the engaged tag, whatever the tab's state, so a
            // later rescan of that tag counts as a new question.
            if (tabView == taggedTabViewState)
            {
                tagEvent.EngagedTagQuestion.Id = Guid.Empty;
            }
            // Only a Paused tab is resumable, so only it is sent back to Ready with NewQuestion
            // set and zeroed totals; Ready, NotReady and Started tabs are left as they are.
            if (tabView.QuestionState == QuestionState.Paused)
            {
                tabView.QuestionState = QuestionState.Ready;
                tabView.NewQuestion = true;
                ResetVoteCount(tabView);
            }
        }

        private void CaptureScreenShot(QuestionMode mode)
        {
            // Verbal is the default screenshot type, so SelfPaced and any other unlisted mode are
            // captured as VerbalQuestion.
            garviNo.Cornerstone.Domain.Entities.LessonScreenshotType screenShotType = garviNo.Cornerstone.Domain.Entities.LessonScreenshotType.VerbalQuestion;
            if (mode == QuestionMode.Tagged)
            {
                screenShotType = garviNo.Cornerstone.Domain.Entities.LessonScreenshotType.TaggedQuestion;
            }
            else if (mode == QuestionMode.ExamView)
            {
                screenShotType = garviNo.Cornerstone.Domain.Entities.LessonScreenshotType.ExamViewQuestion;
            }
            ApplicationContainer.Instance.ResolveConcrete<IScreenshotManager>().CaptureScreenshot(screenShotType, sessionController.CurrentTeachingSessionQuestion);
        }

        private void EndQuestion()
        {
            // The session is ended first, and tab state follows. Non-tagged engaged tabs become
            // Paused, while the tagged tab takes its state from the tag scan further down. The
            // view is refreshed here only when the engaged tab is the one shown.
            sessionController.EndQuestion();
            QuestionMode mode;
            lock (stateLock)
            {
                mode = questionZoneViewState.Mode;
                if (engagedTabViewState != taggedTabViewState)
                {
                    engagedTabViewState.QuestionState = QuestionState.Paused;
                    if (currentTabViewState == engagedTabViewState && View != null)
                    {
                        View.SetQuestionZoneState(questionZoneViewState);
                    }
                }
            }
            // In Tagged mode the tab's answer is saved into EngagedTagQuestion. Rescanning this
            // tag later restores the answer used for voting, through
            // UpdateCorrectAnswerFromAPreviouslyEngagedTaggedQuestion.
            if (mode == QuestionMode.Tagged)
            {
                lock (stateLock)
                {
                    tagEvent.EngagedTagQuestion.AnswerSet = taggedTabViewState.AnswerSet;
                    tagEvent.EngagedTagQuestion.GradeFormat = taggedTabViewState.GradeFormat;
                    tagEvent.EngagedTagQuestion.MarginOfError = taggedTabViewState.MarginOfError;
                    tagEvent.EngagedTagQuestion.NumericCorrect = taggedTabViewState.NumericCorrect;
                    tagEvent.EngagedTagQuestion.Type = taggedTabViewState.QuestionType;
                    tagEvent.EngagedTagQuestion.ShortAnswerCorrect = taggedTabViewState.ShortAnswerCorrect;
                }

                // With no tag or several tags on the reader, the tagged tab falls back to its
                // empty defaults.
                if (tagEvent.QuestionState == QuestionState.NotReady || tagEvent.QuestionState == QuestionState.Invalid)
                {
                    UpdateTaggedTabViewState();
                }
                else
                {
                    // If the engaged tag is still on the reader, its badge is hidden and it
                    // becomes Paused so Start/Stop can resume it. A different tag keeps its Ready
                    // state and becomes the next new question.
                    if (tagEvent.Question.TagId == tagEvent.EngagedTagQuestion.Id)
                    {
                        tagEvent.ShowTag = false;
                        tagEvent.QuestionState = QuestionState.Paused;
                    }

                    bool hasNewQuestion = false;
                    lock (stateLock)
                    {
                        // NewQuestion is true when the tag on the reader differs from the one just
                        // voted on. HandleTaggedQuestionDetected is called inside the lock because
                        // it writes tagged tab fields without taking it.
                        taggedTabViewState.NewQuestion = !tagEvent.Question.TagId.Equals(tagEvent.EngagedTagQuestion.Id);
                        hasNewQuestion = taggedTabViewState.NewQuestion;
                        HandleTaggedQuestionDetected();
                    }
                    // Votes are reset everywhere only when a new tag question replaces the ended
                    // one.
                    if (hasNewQuestion)
                    {
                        ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new SteamPunkMessaging.ResetVotesMessage());
                    }
                }
            }
            // Sent for every mode, after the tag bookkeeping above.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new SteamPunkMessaging.EndVerbalQuestionMessage());
        }

        /// <summary>
        /// This method zeroes out the data in the total votes pie chart for a given tab
        /// </summary>
        /// <param name="tabViewState"></param>
        private void ResetVoteCount(QuestionTabViewState tabViewState)
        {
            // A null tab is ignored.
            if (tabViewState != null)
            {
                tabViewState.TotalCorrect = 0;
                tabViewState.TotalIncorrect = 0;
                tabViewState.TotalUniqueVotes = 0;
            }
        }

        private void HandleDisplayOnScreenResponseDistributionMessage(DisplayOnScreenResponseDistributionMessage displayMsg)
        {
            // Both chart visibility and correct-answer visibility come from the message, so
            // showing the distribution can also hide the correct answer.
            lock (stateLock)
            {
                if (questionZoneViewState != null)
                {
                    questionZoneViewState.ShowChart = displayMsg.IsVisible;
                    questionZoneViewState.ShowCorrectAnswer = displayMsg.ShowCorrectAnswer;
                    if (View != null)
                    {
                        View.SetQuestionZoneState(questionZoneViewState);
                    }
                }
            }
        }

        private void HandleSelfPacedTestStateChangeMessage(SteamPunkMessaging.SelfPacedTestStateChangeMessage testStateChangeMessage)
        {
            // Only the Ready state is handled. A running question is ended first, and vote updates
            // are unhooked so nothing writes into engagedTabViewState during the test. The
            // previous mode is then saved before the self-paced tab is shown.
            if (testStateChangeMessage.State == SteamPunkMessaging.SelfPacedTestStateChangeMessage.SessionState.Ready)
            {
                log.Debug("Handle SelfPacedTestReadyToConfigureMessage");
                AttemptToEndVoting();
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
                lock (stateLock)
                {
                    this.modeBeforeSelfPaced = questionZoneViewState.Mode;
                    questionZoneViewState.Mode = QuestionMode.SelfPaced;
                    currentTabViewState = selfPacedTabViewState;
                    questionZoneViewState.TabViewState = currentTabViewState;
                    if (View != null)
                    {
                        View.SetQuestionZoneState(questionZoneViewState);
                    }
                }
            }
        }

        private void HandleEndSelfPacedTestCompleteMessage(EndSelfPacedTestCompleteMessage endSelfPacedTestCompleteMessage)
        {
            log.Debug("Handle EndSelfPacedTestCompleteMessage");
            // Re-adds the ViewUpdateMessage handler removed when the test became Ready, then
            // restores the saved mode and its tab. If the saved mode matches none of the three,
            // TabViewState is left as it is and becomes the current tab.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            lock (stateLock)
            {
                questionZoneViewState.Mode = this.modeBeforeSelfPaced;
                if (this.modeBeforeSelfPaced == QuestionMode.Verbal)
                {
                    questionZoneViewState.TabViewState = verbalTabViewState;
                }
                else if (this.modeBeforeSelfPaced == QuestionMode.Tagged)
                {
                    questionZoneViewState.TabViewState = taggedTabViewState;
                }
                else if (this.modeBeforeSelfPaced == QuestionMode.ExamView)
                {
                    questionZoneViewState.TabViewState = examViewTabViewState;
                }
                currentTabViewState = questionZoneViewState.TabViewState;
                if (View != null)
                {
                    View.SetQuestionZoneState(questionZoneViewState);
                }
            }
        }

        private void HandleExamViewStateMessage(ExamViewStateMessage msg)
        {
            // Ready loads a reader question into the exam tab, and Paused ends voting and marks
            // the tab NotReady. The view is refreshed for any state when present.
            if (msg.State == ExamViewState.Ready)
            {
                // Switching first lets SwitchToQuestionTab set the session mode and show the exam
                // tab. It does nothing during a self-paced test and shows a message instead while
                // a question is running.
                SwitchToQuestionTab(QuestionMode.ExamView);

                // Matching bank and question ids mean the reader is back on the question last
                // started, so it becomes Paused and resumable with its totals kept. Any other id
                // is a new question, set to Ready with zeroed totals.
                if (examViewQuestionIdTracker.EngagedId.BankId == msg.BankId &&
                    examViewQuestionIdTracker.EngagedId.QuestionId == msg.QuestionId)
                {
                    examViewTabViewState.QuestionState = QuestionState.Paused;
                    examViewTabViewState.NewQuestion = false;
                }
                else
                {
                    examViewTabViewState.QuestionState = QuestionState.Ready;
                    examViewTabViewState.NewQuestion = true;
                    examViewTabViewState.TotalUniqueVotes = 0;
                    examViewTabViewState.TotalCorrect = 0;
                    examViewTabViewState.TotalIncorrect = 0;
                }
                // CurrentId is updated after the comparison so that StartQuestion can later copy
                // it into EngagedId.
                examViewQuestionIdTracker.CurrentId.BankId = msg.BankId;
                examViewQuestionIdTracker.CurrentId.QuestionId = msg.QuestionId;
                // A question the reader cannot start, shown by StartStopEnabled being false, gets
                // the unsupported-type message as its title.
                if (msg.QuestionTabViewState.StartStopEnabled)
                {
                    examViewTabViewState.Title = msg.QuestionTabViewState.Title;
                }
                else
                {
                    examViewTabViewState.Title = DomainStrings.UnsupportedQuestionTypeMessage;
                }
                examViewTabViewState.QuestionTypeEnabled = msg.QuestionTabViewState.QuestionTypeEnabled;
                examViewTabViewState.QuestionType = msg.QuestionTabViewState.QuestionType;
                examViewTabViewState.NextEnabled = msg.QuestionTabViewState.NextEnabled;
                examViewTabViewState.PreviousEnabled = msg.QuestionTabViewState.PreviousEnabled;
                examViewTabViewState.AnswerSet = msg.QuestionTabViewState.AnswerSet;
                examViewTabViewState.LetterEnabled = msg.QuestionTabViewState.LetterEnabled;
                examViewTabViewState.NumericCorrect = msg.QuestionTabViewState.NumericCorrect;
                examViewTabViewState.MarginOfError = msg.QuestionTabViewState.MarginOfError;
                examViewTabViewState.GradeFormat = msg.QuestionTabViewState.GradeFormat;
                examViewTabViewState.StartStopEnabled = msg.QuestionTabViewState.StartStopEnabled;
                examViewTabViewState.QuestionKind = msg.QuestionTabViewState.QuestionKind;
                examViewTabViewState.Topic = msg.QuestionTabViewState.Topic;
                examViewTabViewState.Difficulty = msg.QuestionTabViewState.Difficulty;
                examViewTabViewState.LearningObjective = msg.QuestionTabViewState.LearningObjective;
                examViewTabViewState.MultiMediaLink = msg.QuestionTabViewState.MultiMediaLink;
                examViewTabViewState.StandardId = msg.QuestionTabViewState.StandardId;
                examViewTabViewState.RecalculateEnabled = msg.QuestionTabViewState.RecalculateEnabled;

                examViewTabViewState.ShortAnswerCorrect = msg.QuestionTabViewState.ShortAnswerCorrect;
                // The exam tab becomes the shown tab here as well, and the fields copied above are
                // what the view receives below.
                questionZoneViewState.TabViewState = currentTabViewState = examViewTabViewState;
                string answer = null;
                // Only a positive bitmask is turned into a string, so numeric and short-answer
                // questions pass null and skip the multi-select check.
                if (examViewTabViewState.AnswerSet > 0)
                {
                    answer = examViewTabViewState.AnswerSet.ToString();
                }
                SendUnsupportedQuestionWarning(examViewTabViewState.QuestionType, answer);
            }
            else if (msg.State == ExamViewState.Paused)
            {
                // A paused reader ends voting for any running question before the tab goes
                // NotReady.
                AttemptToEndVoting();
                examViewTabViewState.QuestionState = QuestionState.NotReady;
            }

            // Numeric and short-answer correct values are pushed separately after the zone state.
            // NewQuestion then decides between ResetVotesMessage and
            // PreviousEngagedQuestionDetectedMessage; neither is sent when View is null.
            if (View != null)
            {
                View.SetQuestionZoneState(questionZoneViewState);
                if (examViewTabViewState.QuestionType == QuestionTypes.Numeric)
                {
                    View.SetNumericCorrectAnswer(examViewTabViewState.NumericCorrect,
                       examViewTabViewState.MarginOfError, examViewTabViewState.GradeFormat);
                }
                else if (examViewTabViewState.QuestionType == QuestionTypes.ShortAnswer)
                {
                    View.SetShortAnswerCorrectAnswer(examViewTabViewState.ShortAnswerCorrect);
                }
                if (examViewTabViewState.NewQuestion)
                {
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new SteamPunkMessaging.ResetVotesMessage());
                }
                else
                {
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                      new SteamPunkMessaging.PreviousEngagedQuestionDetectedMessage());
                }
            }
        }
        private void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            // Only buttons from this presenter's own device are handled, and none when
            // DeviceMessenger is null. The page id picks the handler, and on the admin page only
            // End Class is acted on.
            if (DeviceMessenger != null && buttonClickMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                if (buttonClickMsg.PageId == PageId.QuestionZone)
                {
                    HandleQuestionZonePageButtonMessage(buttonClickMsg);
                }
                else if (buttonClickMsg.PageId == PageId.QuestionTypeQZ)
                {
                    HandleQuestionTypePageButtonMessage(buttonClickMsg);
                }
                else if (buttonClickMsg.PageId == PageId.AnswerFormatQZ)
                {
                    HandleMultipleChoiceAnswerPageButtonMessage(buttonClickMsg);
                }
                else if (buttonClickMsg.PageId == PageId.TrueFalseYesNoAnswerFormatQZ)
                {
                    HandleTrueFalseYesNoAnswerPageButtonMessage(buttonClickMsg);
                }
                else if (buttonClickMsg.PageId == PageId.AdminPage && buttonClickMsg.ButtonId == (int)AdminButtonId.EndClass)
                {
                    HandleEndClassButtonMessage(buttonClickMsg);
                }
                else if (buttonClickMsg.PageId == PageId.ShortAnswerA ||
                         buttonClickMsg.PageId == PageId.ShortAnswerB ||
                         buttonClickMsg.PageId == PageId.ShortAnswerC)
                {
                    HandleShortAnswerKeyboardButtonClickMessages(buttonClickMsg);
                }
            }
        }

        private void HandleShortAnswerKeyboardButtonClickMessages(ButtonClickDeviceMessage buttonClickMsg)
        {
            // The builder is created on first use with the view's character limit, or 70 without a
            // view. It is seeded from the shown tab's short answer so typing continues the
            // existing text.
            if (shortAnswerBuilder == null)
            {
                int maxCharacters = 70;
                if (View != null)
                {
                    maxCharacters = View.ShortAnswerMaxCharacters;
                }
                shortAnswerBuilder = new ShortAnswerBuilder(maxCharacters);
                shortAnswerBuilder.ShortAnswer = currentTabViewState.ShortAnswerCorrect;
            }
            // Each key edits the builder's text, which is then written back into the shown tab.
            shortAnswerBuilder.HandleButton(buttonClickMsg);

            QuestionMode mode;
            lock (stateLock)
            {
                mode = questionZoneViewState.Mode;
                currentTabViewState.ShortAnswerCorrect = shortAnswerBuilder.ShortAnswer;
            }
            // The answer is marked for upload only when the shown tab matches the session's mode;
            // edits to another tab stay local until that tab's question is built.
            if (sessionController.Mode == mode)
            {
                shouldUpdateAnswer = true;
            }
        }

        private void HandleEndClassButtonMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            // End Class puts the zone back to its starting state. Warnings may be sent again, grid
            // and timer are hidden and broadcast, and the tag event and reader tracker are
            // cleared. The verbal tab is Ready as question 1, the tagged and exam tabs are
            // NotReady, and every question tab's totals are zero.
            unsupportedNumericWarningMessageSent = false;
            unsupportedMCAllWarningMessageSent = false;
            unsupportedShortAnswerWarningMessageSent = false;
            DisplayOnScreenResponseGrid(false);
            DisplayOnScreenTimer(false);
            tagEvent.Reset();
            examViewQuestionIdTracker = new ExamViewQuestionIdTracker();
            lock (stateLock)
            {
                verbalTabViewState.QuestionState = QuestionState.Ready;
                verbalTabViewState.Title = DomainStrings.DesktopQuestion + " 1";
                taggedTabViewState.QuestionState = QuestionState.NotReady;
                examViewTabViewState.QuestionState = QuestionState.NotReady;
                questionZoneViewState.ShowChart = false;
                questionZoneViewState.ShowCorrectAnswer = false;
                InitializeVoteTally();
                if (View != null)
                {
                    View.SetQuestionZoneState(questionZoneViewState);
                    View.Reset();
                }
            }
        }

        private void HandlePageChanged(garviNo.Device.DeviceMessages.PageActiveDeviceMessage pageActiveMsg)
        {
            // Only this device's page changes are handled. Opening the QuestionZone page applies
            // pending answer edits and refreshes the view; opening a type or answer page records
            // whether it came from a non-tagged tab.
            if (pageActiveMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                if (pageActiveMsg.PageId == PageId.QuestionZone)
                {
                    QuestionTypes type;
                    string answer = null;
                    QuestionMode mode;
                    QuestionState state;
                    string moe;
                    bool gradeFormat;
                    lock (stateLock)
                    {
                        mode = questionZoneViewState.Mode;
                        state = currentTabViewState.QuestionState;
                        type = currentTabViewState.QuestionType;
                        moe = currentTabViewState.MarginOfError;
                        gradeFormat = currentTabViewState.GradeFormat;
                        // The answer string is built by type: a positive bitmask as decimal, such
                        // as "5", else the short-answer text, else the numeric value. The
                        // builder's cursor moves to the end so the next keyboard visit appends.
                        if (currentTabViewState.AnswerSet > 0)
                        {
                            answer = currentTabViewState.AnswerSet.ToString();
                        }
                        else if (type == QuestionTypes.ShortAnswer)
                        {
                            answer = currentTabViewState.ShortAnswerCorrect;
                            if (shortAnswerBuilder != null)
                            {
                                shortAnswerBuilder.MoveCursorToEnd();
                            }
                        }
                        else if (type == QuestionTypes.Numeric)
                        {
                            answer = currentTabViewState.NumericCorrect;
                        }
                    }
                    if (shouldUpdateAnswer)
                    {
                        // A Ready tab has not started, so its answer reaches the session when
                        // UpdateSessionQuestion builds the question; in any other state the
                        // existing session question's correct answer is updated.
                        if (state != QuestionState.Ready)
                        {
                            sessionController.UpdateSessionQuestionCorrectAnswer(answer, moe, gradeFormat);
                        }
                        // For a paused tagged question, the edited answer is also stored in
                        // EngagedTagQuestion so a rescan restores it. Non-short answers are parsed
                        // as a bitmask; a numeric string such as "2.5", or null, fails
                        // int.TryParse and stores 0.
                        if (mode == QuestionMode.Tagged && state == QuestionState.Paused)
                        {
                            if (type == QuestionTypes.ShortAnswer)
                            {
                                tagEvent.EngagedTagQuestion.ShortAnswerCorrect = answer;
                            }
                            else
                            {
                                int engagedAnswerSet;
                                int.TryParse(answer, out engagedAnswerSet);
                                tagEvent.EngagedTagQuestion.AnswerSet = engagedAnswerSet;
                            }
                        }
                        lock (stateLock)
                        {
                            if (type == QuestionTypes.ShortAnswer)
                            {
                                View.SetShortAnswerCorrectAnswer(answer);
                            }
                        }
                        // Cleared after one use, so the next upload needs a new edit.
                        shouldUpdateAnswer = false;
                    }

                    if (View != null)
                    {
                        // Switches to the tagged tab when a tag is shown, no question is running,
                        // and the page was not reached from another tab's type or answer pages.
                        if (ShouldSwitchToTaggedQuestionTab())
                        {
                            SwitchToQuestionTab(QuestionMode.Tagged);
                        }
                        lock (stateLock)
                        {
                            // ShouldUpdateTextOnly applies to this one push and is reset straight
                            // after, so later pushes are full updates.
                            questionZoneViewState.ShouldUpdateTextOnly = true;
                            View.SetQuestionZoneState(questionZoneViewState);
                            questionZoneViewState.ShouldUpdateTextOnly = false;
                        }
                    }
                    // In ExamView mode the browse button, annotation tool and reader window are
                    // brought back in line with the reader manager.
                    if (questionZoneViewState.Mode == QuestionMode.ExamView)
                    {
                        if (View != null)
                        {
                            View.SetBrowseButtonEnabled(ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseForFileAllowed);
                        }
                        if (ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowsingForFile)
                        {
                            log.Debug("Setting TemporaryAnnotationTool to pointer");
                            ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.SetTemporaryAnnotationTool(AnnotationTool.Pointer);
                        }
                        if (ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().ExamViewFileLoaded)
                        {
                            ApplicationContainer.Instance.ResolveConcrete<RIAWindowManagerBase>().ShowWindow(RIAWindow.ExamViewReader);
                        }
                    }
                    // Support for the shown question is rechecked each time the zone page opens;
                    // the once-only flags stop repeated warnings.
                    SendUnsupportedQuestionWarning(type, answer);
                }
                else if (pageActiveMsg.PageId == Device.ControlMap.PageId.QuestionTypeQZ ||
                         pageActiveMsg.PageId == Device.ControlMap.PageId.TrueFalseYesNoAnswerFormatQZ ||
                         pageActiveMsg.PageId == Device.ControlMap.PageId.AnswerFormatQZ ||
                         pageActiveMsg.PageId == Device.ControlMap.PageId.ExamViewAnswerFormatQZ ||
                         pageActiveMsg.PageId == Device.ControlMap.PageId.ExamViewTFYNAnswerFormat)
                {
                    QuestionMode mode;
                    lock (stateLock)
                    {
                        mode = questionZoneViewState.Mode;
                    }
                    // Recorded only for non-tagged tabs, for use by
                    // ShouldSwitchToTaggedQuestionTab.
                    if (mode != QuestionMode.Tagged)
                    {
                        fromQuestionTypeOrAnswerPageOfOtherQuestionTab = true;
                    }
                }
            }
        }

        private void SendUnsupportedQuestionWarning(QuestionTypes type, string answer)
        {
            // The checks run in order and at most one applies. Numeric and short-answer questions
            // are checked first when SrsCapabilities lacks them; otherwise a multi-select answer
            // is checked when multi-select is unsupported. Each warning has its own once-only
            // flag.
            if (type == QuestionTypes.Numeric && !sessionController.SrsCapabilities.SupportsNumeric)
            {
                SendUnssuppotedQuestionErrorMessage(ref unsupportedNumericWarningMessageSent);
            }
            else if (type == QuestionTypes.ShortAnswer && !sessionController.SrsCapabilities.SupportsShortAnswer)
            {
                SendUnssuppotedQuestionErrorMessage(ref unsupportedShortAnswerWarningMessageSent);
            }
            else if (!unsupportedMCAllWarningMessageSent && !sessionController.SrsCapabilities.SupportsMultiSelect &&
                    IsMultiSelectAnswer(type, answer))
            {
                log.Debug("Sending warning message for unsupported question with multi-select responses");
                unsupportedMCAllWarningMessageSent = true;
                string errorMessage = DomainStrings.DesktopUnsupportedMultipleChoiceQuestionMessage;
                SendErrorMessage(errorMessage);
            }
        }

        private bool IsMultiSelectAnswer(QuestionTypes type, string answer)
        {
            bool isMultiselect = false;
            // Only MC2 to MC6 can be multi-select. Answer "5" (A and C) has two high bits and
            // counts; "4" (C alone) has one and does not. Null or non-numeric text fails the parse
            // and gives false.
            if (type >= QuestionTypes.MC2 && type <= QuestionTypes.MC6)
            {
                int answerSet = 0;
                if (int.TryParse(answer, out answerSet))
                {
                    isMultiselect = answerSet.CountNumberOfHighBits() > 1;
                }
            }
            return isMultiselect;
        }

        private void SendUnssuppotedQuestionErrorMessage(ref bool unsupportedQuestionWarningMessage)
        {
            // The flag is passed by ref so one helper can guard whichever once-only flag the
            // caller names; setting it here is what suppresses later warnings of that kind.
            if (!unsupportedQuestionWarningMessage)
            {
                log.Debug("sending warning message for unsupported question type");
                unsupportedQuestionWarningMessage = true;
                string errorMessage = DomainStrings.DesktopUnsupportedQuestionMessage;
                SendErrorMessage(errorMessage);
            }
        }

        private bool ShouldSwitchToTaggedQuestionTab()
        {
            // The flag set by HandlePageChanged is cleared on every call, whatever the result, so
            // it affects only the next return to the zone page.
            bool shouldSwitchToTaggedTab = false;
            lock (stateLock)
            {
                shouldSwitchToTaggedTab = questionZoneViewState.Mode != QuestionMode.Tagged &&
                                         fromQuestionTypeOrAnswerPageOfOtherQuestionTab == false;
            }
            fromQuestionTypeOrAnswerPageOfOtherQuestionTab = false;
            return tagEvent.ShowTag && !sessionController.IsQuestionStarted && shouldSwitchToTaggedTab;
        }

        private void InitializeQuestionZone()
        {
            // On the first call, if a self-paced test is already shown, the display is left alone
            // and Verbal is recorded as the mode to return to. Otherwise the verbal tab becomes
            // the shown one. In both cases the verbal tab is set to MC4 with letters, Ready and
            // new.
            if (!questionZonePageActiveHandled)
            {
                lock (stateLock)
                {
                    if (questionZoneViewState.Mode == QuestionMode.SelfPaced)
                    {
                        modeBeforeSelfPaced = QuestionMode.Verbal;
                    }
                    else
                    {
                        questionZoneViewState.Mode = QuestionMode.Verbal;
                        currentTabViewState = verbalTabViewState;
                        questionZoneViewState.TabViewState = currentTabViewState;
                    }
                    verbalTabViewState.LetterEnabled = true;
                    verbalTabViewState.QuestionType = QuestionTypes.MC4;
                    verbalTabViewState.QuestionState = QuestionState.Ready;
                    // Numbered one past the session's count, so QuestionCount 3 gives
                    // DesktopQuestion + " 4".
                    verbalTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                    verbalTabViewState.NewQuestion = true;

                }
                questionZonePageActiveHandled = true;
            }
            else
            {
                lock (stateLock)
                {
                    // Later activations in the StartClass state make a shown verbal tab Ready
                    // again and zero the question tabs' totals; other states leave everything as
                    // it was.
                    if (sessionController.State == SrsSessionState.StartClass)
                    {
                        if (questionZoneViewState.Mode == QuestionMode.Verbal)
                        {
                            verbalTabViewState.QuestionState = QuestionState.Ready;
                        }
                        InitializeVoteTally();
                    }
                }
            }
        }

        private void InitializeVoteTally()
        {
            // Zeroes the verbal, tagged and exam tabs; the self-paced tab is not included.
            ResetVoteCount(verbalTabViewState);
            ResetVoteCount(taggedTabViewState);
            ResetVoteCount(examViewTabViewState);
        }

        private void HandleTimerButtonMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            log.Debug("Handling timer update");
            // Two values move together: questionZoneViewState.Timer, a display step clamped to 0
            // to 39, and sessionController.TimerSetting, moved by 15. While a question runs, Sub
            // and Add change only CountDownTimer, by 15, and the view is not refreshed.
            int timerValue = 0;
            bool handleTimerMessage = false;
            lock (stateLock)
            {
                timerValue = questionZoneViewState.Timer;
            }
            switch ((QuestionButtonId)buttonClickMsg.ButtonId)
            {
                case QuestionButtonId.TimerSub:
                    if (sessionController.IsQuestionStarted)
                    {
                        sessionController.CountDownTimer -= 15;
                    }
                    else
                    {
                        handleTimerMessage = true;
                        // With Timer 1 and TimerSetting 15, Sub gives 0 and 0, and a TimerSetting
                        // at or below 0 disables the timer. A Timer already at 0 stays 0 while
                        // TimerSetting still drops.
                        timerValue -= 1;
                        if (timerValue < 0)
                        {
                            timerValue = 0;
                        }
                        sessionController.TimerSetting -= 15;
                        if (sessionController.TimerSetting <= 0)
                        {
                            sessionController.TimerEnabled = false;
                        }
                        lock (stateLock)
                        {
                            questionZoneViewState.QuestionTimerEnabled = sessionController.TimerEnabled;
                            questionZoneViewState.Timer = timerValue;
                        }
                    }
                    break;
                case Device.ControlMap.QuestionButtonId.TimerAdd:
                    if (sessionController.IsQuestionStarted)
                    {
                        sessionController.CountDownTimer += 15;
                    }
                    else
                    {
                        // Add raises both values but does not enable the timer; Timer stops at 39
                        // while TimerSetting keeps growing.
                        handleTimerMessage = true;
                        timerValue += 1;
                        if (timerValue > 39)
                        {
                            timerValue = 39;
                        }
                        sessionController.TimerSetting += 15;
                        lock (stateLock)
                        {
                            questionZoneViewState.Timer = timerValue;
                        } 
                    }
                    break;

                case Device.ControlMap.QuestionButtonId.TimerStartStop:
                    // Start/Stop flips TimerEnabled and resets the display step to 6 when turned
                    // on or 0 when turned off; TimerSetting is left unchanged.
                    handleTimerMessage = true;

                    sessionController.TimerEnabled = !sessionController.TimerEnabled;
                    if (sessionController.TimerEnabled)
                    {
                        timerValue = 6;
                    }
                    else
                    {
                        timerValue = 0;
                    }
                    lock (stateLock)
                    {
                        questionZoneViewState.QuestionTimerEnabled = sessionController.TimerEnabled;
                        questionZoneViewState.Timer = timerValue;
                    }
                    break;
            }
            // Refreshed only when the display state changed, which excludes Sub and Add during a
            // running question.
            if (View != null)
            {
                if (handleTimerMessage)
                {
                    View.SetQuestionZoneState(questionZoneViewState);
                }
            }
        }

        private void HandleTrueFalseYesNoAnswerPageButtonMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            log.Debug("Handling true/false, yes/no answer selection");
            int answerSet = 0;
            lock (stateLock)
            {
                answerSet = currentTabViewState.AnswerSet;
            }
            // True/false and yes/no are single choice. Choice1 sets 1 and Choice2 sets 2,
            // replacing any other choice, and pressing the selected one again clears it to 0. For
            // example, 1 then Choice2 gives 2, and 2 then Choice2 gives 0.
            switch ((TrueFalseYesNoAnswerButtonId)buttonClickMsg.ButtonId)
            {
                case TrueFalseYesNoAnswerButtonId.Choice1:
                    answerSet = (answerSet == 1) ? 0 : 1;
                    break;
                case Device.ControlMap.TrueFalseYesNoAnswerButtonId.Choice2:
                    answerSet = (answerSet == 2) ? 0 : 2;
                    break;
                case Device.ControlMap.TrueFalseYesNoAnswerButtonId.Clear:
                    answerSet = 0;
                    break;
            }
            QuestionMode mode;
            lock (stateLock)
            {
                mode = questionZoneViewState.Mode;
                currentTabViewState.AnswerSet = answerSet;
            }
            // Marked for upload only if the shown tab matches the session's mode.
            if (sessionController.Mode == mode)
            {
                shouldUpdateAnswer = true;
            }
        }

        private void HandleMultipleChoiceAnswerPageButtonMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            log.Debug("Handling multiple choice answer selection");
            int answerSet = 0;
            lock (stateLock)
            {
                answerSet = currentTabViewState.AnswerSet;
            }
            // Each letter XOR-toggles its own bit, from A=1 to F=32, so several letters can be
            // selected. Starting from 0, A gives 1, then C gives 5, then A again gives 4. Clear
            // returns to 0.
            switch ((MultipleChoiceAnswerButtonId)buttonClickMsg.ButtonId)
            {
                case MultipleChoiceAnswerButtonId.A:
                    answerSet ^= 1;
                    break;
                case MultipleChoiceAnswerButtonId.B:
                    answerSet ^= 2;
                    break;
                case MultipleChoiceAnswerButtonId.C:
                    answerSet ^= 4;
                    break;
                case MultipleChoiceAnswerButtonId.D:
                    answerSet ^= 8;
                    break;
                case MultipleChoiceAnswerButtonId.E:
                    answerSet ^= 16;
                    break;
                case MultipleChoiceAnswerButtonId.F:
                    answerSet ^= 32;
                    break;
                case MultipleChoiceAnswerButtonId.Clear:
                    answerSet = 0;
                    break;
            }
            string answer = null;
            QuestionMode mode;
            QuestionTypes type;
            lock (stateLock)
            {
                mode = questionZoneViewState.Mode;
                type = currentTabViewState.QuestionType;
                currentTabViewState.AnswerSet = answerSet;
                // Zero stays null so the warning check sees no answer; a non-zero bitmask is
                // rechecked for multi-select support on every press.
                if (answerSet != 0)
                {
                    answer = answerSet.ToString();
                }
            }
            if (sessionController.Mode == mode)
            {
                shouldUpdateAnswer = true;
            }
            SendUnsupportedQuestionWarning(type, answer);
        }

        private void SendErrorMessage(string errorMessage)
        {
            // Routes a warning dialog with a single Continue button whose handler only logs and
            // returns true.
            GeneralPurposeErrorMessage message = new GeneralPurposeErrorMessage()
            {
                Title = DomainStrings.DesktopWarning,
                ErrorMessage = errorMessage,
                FirstButtonText = DomainStrings.DesktopContinue,
                FirstButtonHandler = () =>
                {
                    log.Debug("Message read and continue button tapped.");
                    return true;
                },
            };
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(message);
        }

        private void HandleNumericCorrectAnswerMessage(NumericCorrectAnswerMessage msg)
        {
            if (msg != null)
            {
                // Null messages are ignored. Values go to the shown tab; for a paused tagged
                // question they are also copied into EngagedTagQuestion at once, so a rescan of
                // that tag restores them.
                QuestionMode mode;
                lock (stateLock)
                {
                    mode = questionZoneViewState.Mode;
                    QuestionState state = currentTabViewState.QuestionState;
                    currentTabViewState.NumericCorrect = msg.NumericCorrectAnswerValue;
                    currentTabViewState.MarginOfError = msg.MarginOfErrorValue;
                    currentTabViewState.GradeFormat = msg.GradeFormat;
                    if (mode == QuestionMode.Tagged && state == QuestionState.Paused)
                    {
                        tagEvent.EngagedTagQuestion.GradeFormat = msg.GradeFormat;
                        tagEvent.EngagedTagQuestion.MarginOfError = msg.MarginOfErrorValue;
                        tagEvent.EngagedTagQuestion.NumericCorrect = msg.NumericCorrectAnswerValue;
                    }
                }
                if (sessionController.Mode == mode)
                {
                    shouldUpdateAnswer = true;
                }
            }
        }

        private void HandleShortAnswerCorrectAnswerMessage(ShortAnswerCorrectAnswerMessage msg)
        {
            QuestionMode mode;
            lock (stateLock)
            {
                mode = questionZoneViewState.Mode;
                currentTabViewState.ShortAnswerCorrect = msg.ShortAnswerCorrectAnswerValue;
            }

            // Unlike the keyboard path, the new builder is not seeded from the tab; its text is
            // set below only when the shown tab matches the session's mode.
            if (shortAnswerBuilder == null)
            {
                int maxCharacters = 70;
                if (View != null)
                {
                    maxCharacters = View.ShortAnswerMaxCharacters;
                }
                shortAnswerBuilder = new ShortAnswerBuilder(maxCharacters);
            }

            if (shortAnswerBuilder != null && sessionController.Mode == mode)
            {
                shortAnswerBuilder.ShortAnswer = msg.ShortAnswerCorrectAnswerValue;
                shouldUpdateAnswer = true;
            }
        }

        private void HandleQuestionTypePageButtonMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            log.Debug("Handling question type selection");
            QuestionTypes type;
            bool letter;
            lock (stateLock)
            {
                type = currentTabViewState.QuestionType;
                letter = currentTabViewState.LetterEnabled;
            }
            // Type buttons and letter-option buttons set separate flags, so each button changes
            // only its own setting.
            bool updateType = false;
            bool updateLetter = false;
            switch ((QuestionTypeButtonId)buttonClickMsg.ButtonId)
            {
                case Device.ControlMap.QuestionTypeButtonId.MC2:
                    updateType = true;
                    type = QuestionTypes.MC2;
                    break;
                case Device.ControlMap.QuestionTypeButtonId.MC3:
                    updateType = true;
                    type = QuestionTypes.MC3;
                    break;
                case Device.ControlMap.QuestionTypeButtonId.MC4:
                    updateType = true;
                    type = QuestionTypes.MC4;
                    break;
                case Device.ControlMap.QuestionTypeButtonId.MC5:
                    updateType = true;
                    type = QuestionTypes.MC5;
                    break;
                case Device.ControlMap.QuestionTypeButtonId.MC6:
                    updateType = true;
                    type = QuestionTypes.MC6;
                    break;
                case Device.ControlMap.QuestionTypeButtonId.Numeric:
                    updateType = true;
                    type = QuestionTypes.Numeric;
                    break;
                case QuestionTypeButtonId.TrueFalse:
                    updateType = true;
                    type = QuestionTypes.TF;
                    break;
                case Device.ControlMap.QuestionTypeButtonId.YesNo:
                    updateType = true;
                    type = QuestionTypes.YesNo;
                    break;
                case QuestionTypeButtonId.ShortAnswer:
                    updateType = true;
                    type = QuestionTypes.ShortAnswer;
                    break;
                case QuestionTypeButtonId.LetterOptionSelected:
                    updateLetter = true;
                    letter = true;
                    break;
                case QuestionTypeButtonId.LetterOptionDeselected:
                    updateLetter = true;
                    letter = false;
                    break;
            }
            lock (stateLock)
            {
                if (updateLetter && letter != currentTabViewState.LetterEnabled)
                {
                    currentTabViewState.LetterEnabled = letter;
                }
                // Changing type clears the bitmask answer and the short-answer text, including the
                // builder's, because an answer for one type does not fit another; picking the same
                // type keeps the answer. There is no view push here; HandlePageChanged refreshes
                // on the return to the zone page.
                if (updateType && type != currentTabViewState.QuestionType)
                {
                    currentTabViewState.QuestionType = type;
                    currentTabViewState.AnswerSet = 0;
                    currentTabViewState.ShortAnswerCorrect = string.Empty;
                    if (shortAnswerBuilder != null)
                    {
                        shortAnswerBuilder.ShortAnswer = string.Empty;
                    }
                }
            }
        }

        private void HandleQuestionZonePageButtonMessage(ButtonClickDeviceMessage buttonClickMsg)
        {
            switch ((QuestionButtonId)buttonClickMsg.ButtonId)
            {
                // Start/Stop first broadcasts a vote reset when the shown tab is Ready, then takes
                // the three-way path in StartVerbalQuestion.
                case Device.ControlMap.QuestionButtonId.StartStop:
                    ResetVotesWhenQuestionStateIsReady();
                    StartVerbalQuestion();
                    break;
                case Device.ControlMap.QuestionButtonId.Next:
                    // Next acts only after a question has ended, and votes are reset in both
                    // cases. Verbal prepares the next question as Ready, new and numbered, without
                    // starting it. Tagged and exam modes mark the tab Started and rerun the same
                    // session question through StartQuestion.
                    if (sessionController.State == SrsSessionState.EndQuestion)
                    {
                        log.Debug("Handling message for a new/redo verbal question");
                        ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                            new SteamPunkMessaging.ResetVotesMessage());
                        QuestionMode mode;
                        lock (stateLock)
                        {
                            mode = questionZoneViewState.Mode;
                            ResetVoteCount(currentTabViewState);
                            if (questionZoneViewState.Mode == QuestionMode.Verbal)
                            {
                                verbalTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                                currentTabViewState.QuestionState = QuestionState.Ready;
                                currentTabViewState.NewQuestion = true;
                                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new ResetTimerMessage());

                            }
                            else if (questionZoneViewState.Mode == QuestionMode.Tagged ||
                                     questionZoneViewState.Mode == QuestionMode.ExamView)
                            {
                                questionZoneViewState.ShowCorrectAnswer = false;
                                if (questionZoneViewState.Mode == QuestionMode.Tagged &&
                                    tagEvent.Question != null && string.IsNullOrEmpty(tagEvent.Question.Description))
                                {
                                    taggedTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                                }
                                currentTabViewState.QuestionState = QuestionState.Started;

                            }

                            if (View != null)
                            {
                                View.SetQuestionZoneState(questionZoneViewState);
                            }
                        }
                        // StartQuestion runs outside the lock. It does not call
                        // UpdateSessionQuestion, so the existing session question is reused.
                        if (mode == QuestionMode.Tagged || mode == QuestionMode.ExamView)
                        {
                            StartQuestion(mode);
                        }
                    }
                    break;
                case Device.ControlMap.QuestionButtonId.ExamViewBrowse:
                    log.Debug("Handling message to browse for ExamView file");
                    ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseAndOpenFile();
                    break;
                case Device.ControlMap.QuestionButtonId.VerbalTab:
                    SwitchToQuestionTab(QuestionMode.Verbal);
                    break;
                case Device.ControlMap.QuestionButtonId.TaggedTab:
                    SwitchToQuestionTab(QuestionMode.Tagged);
                    break;
                case Device.ControlMap.QuestionButtonId.ExamViewTab:
                    SwitchToQuestionTab(QuestionMode.ExamView);
                    // Opening the exam tab reopens the reader window when a file is loaded.
                    // Outside a self-paced test it also syncs the browse button, using the pointer
                    // tool while the browse dialog is open and restoring the previous tool
                    // otherwise.
                    if (ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().ExamViewFileLoaded)
                    {
                        ApplicationContainer.Instance.ResolveConcrete<RIAWindowManagerBase>().ShowWindow(RIAWindow.ExamViewReader);
                    }
                    if (View != null && !IsSelfPacedTestRunning())
                    {
                        bool browseForFileAllowed = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseForFileAllowed;
                        View.SetBrowseButtonEnabled(browseForFileAllowed);

                        if (ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowsingForFile)
                        {
                            ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.SetTemporaryAnnotationTool(AnnotationTool.Pointer);
                            log.Debug("Setting TemporaryAnnotationTool to pointer.");
                        }
                        else
                        {
                            ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.ResetTemporaryAnnotationTool();
                            log.Debug("Reseting annotation tool back to previous state.");
                        }
                    }
                    break;
                case Device.ControlMap.QuestionButtonId.TimerDisplayOnOff:
                    log.Debug("Handling message to toggle on-screen timer");
                    bool showOnScreenTimer;
                    lock (stateLock)
                    {
                        // The toggle reads the current flag under the lock and applies the inverse
                        // through DisplayOnScreenTimer, which also broadcasts it; the usage entry
                        // records ON or OFF.
                        showOnScreenTimer = !questionZoneViewState.ShowTimer;
                    }
                    this.DisplayOnScreenTimer(showOnScreenTimer);
                    usageLog.Add(usageRepository.Create("SESSIONID", sessionController.CurrentTeachingSession.Id.ToString(), "QUESTION_TIMER", (showOnScreenTimer ? "ON" : "OFF")));
                    break;

                case Device.ControlMap.QuestionButtonId.ResponseGridDisplayOnOff:
                    log.Debug("Handling message to toggle on-screen response grid");
                    bool showResponseGrid;
                    lock (stateLock)
                    {
                        showResponseGrid = !questionZoneViewState.ShowGrid;
                    }
                    this.DisplayOnScreenResponseGrid(showResponseGrid);
                    usageLog.Add(usageRepository.Create("SESSIONID", sessionController.CurrentTeachingSession.Id.ToString(), "QUESTION_RESPONSEGRID", (showResponseGrid ? "ON" : "OFF")));
                    break;
                case Device.ControlMap.QuestionButtonId.TimerStartStop:
                case Device.ControlMap.QuestionButtonId.TimerSub:
                case Device.ControlMap.QuestionButtonId.TimerAdd:
                    HandleTimerButtonMessage(buttonClickMsg);
                    break;
                case Device.ControlMap.QuestionButtonId.ExamViewNext:
                    ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().GoToNextQuestion();
                    break;
                case Device.ControlMap.QuestionButtonId.ExamViewPrevious:
                    ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().GoToPreviousQuestion();
                    break;
                case Device.ControlMap.QuestionButtonId.ExamViewRecalculate:
                    // Recalculate asks the reader for new values, resets votes and makes the tab a
                    // new Ready question. The title is bumped only when it equals the number just
                    // asked: with QuestionCount 3, title DesktopQuestion + " 3" becomes " 4",
                    // while descriptive titles are kept.
                    ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().RecalcQuestion();
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new SteamPunkMessaging.ResetVotesMessage());
                    lock (stateLock)
                    {
                        ResetVoteCount(currentTabViewState);
                        questionZoneViewState.ShowCorrectAnswer = false;
                        currentTabViewState.NewQuestion = true;
                        currentTabViewState.QuestionState = QuestionState.Ready;
                        if (currentTabViewState.Title.Equals(DomainStrings.DesktopQuestion + " " + sessionController.QuestionCount))
                        {
                            currentTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                        }
                        if (View != null)
                        {
                            View.SetQuestionZoneState(questionZoneViewState);
                        }        
                    }       
                    break;
                case Device.ControlMap.QuestionButtonId.ChartDisplayOnOff:
                    lock (stateLock)
                    {
                        if (questionZoneViewState != null)
                        {
                            questionZoneViewState.ShowChart = !questionZoneViewState.ShowChart;
                            if (View != null)
                            {
                                View.SetQuestionZoneState(questionZoneViewState);
                            }
                        }
                    }
                    // Usage is logged from the flag after the lock is released, recording the
                    // state just set.
                    usageLog.Add(usageRepository.Create("SESSIONID", sessionController.CurrentTeachingSession.Id.ToString(), "QUESTION_ONSCREENDISTRIBUTION", (questionZoneViewState.ShowChart ? "ON" : "OFF")));
                    break;
                case Device.ControlMap.QuestionButtonId.CorrectAnswerDisplayOnOff:
                    lock (stateLock)
                    {
                        if (questionZoneViewState != null)
                        {
                            questionZoneViewState.ShowCorrectAnswer = !questionZoneViewState.ShowCorrectAnswer;
                            if (View != null)
                            {
                                View.SetQuestionZoneState(questionZoneViewState);
                            }
                        }
                    }
                    usageLog.Add(usageRepository.Create("SESSIONID", sessionController.CurrentTeachingSession.Id.ToString(), "QUESTION_CORRECTANSWER", (questionZoneViewState.ShowCorrectAnswer ? "ON" : "OFF")));
                    break;
                case Device.ControlMap.QuestionButtonId.Recalculate:
                    // This button works in with the Exam View mode, so nothing should be done for IRS.
                    break;
            }
        }
        private void ResetVotesWhenQuestionStateIsReady()
        {
            // Reads the shown tab's state. A Ready tab means the coming press starts a fresh
            // question, so everyone's votes are reset first; pausing or resuming keeps the votes.
            QuestionState currentState;
            lock (stateLock)
            {
                currentState = questionZoneViewState.TabViewState.QuestionState;
            }
            if (currentState == QuestionState.Ready)
            {
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new SteamPunkMessaging.ResetVotesMessage());
            }
        }

        public override void SwitchToQuestionTab(QuestionMode mode)
        {
            // During a self-paced test nothing changes. While a question runs, the switch is
            // refused with an OK message; the annotation tool is reset in either of those two
            // cases.
            if (!IsSelfPacedTestRunning())
            {
                if (sessionController.IsQuestionStarted)
                {
                    GeneralPurposeErrorMessage message = new GeneralPurposeErrorMessage()
                    {
                        Title = string.Empty,
                        ErrorMessage = DomainStrings.DesktopActiveQuestionMessage,
                        FirstButtonText = DomainStrings.DesktopOk,
                        FirstButtonHandler = () =>
                        {
                            log.Debug("Active question message shown and ok button tapped.");
                            return true;
                        },
                    };
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(message);
                }
                else
                {

                    log.Debug(String.Format("Handling message to switch to {0} question tab", mode));
                    // The session mode changes along with the tab, and later answer edits are
                    // uploaded only when the shown tab matches it.
                    sessionController.Mode = mode;
                    string answer = null;
                    QuestionTypes type;
                    lock (stateLock)
                    {
                        questionZoneViewState.Mode = mode;
                        QuestionTabViewState newTab = null;
                        // Verbal titles are renumbered only for a new question. Tagged titles are
                        // numbered only when the tag has no description: one past the count for a
                        // new question, or the count itself for the question already asked. With
                        // QuestionCount 3, that gives 4 or 3.
                        if (mode == QuestionMode.Verbal)
                        {
                            if (verbalTabViewState.NewQuestion)
                            {
                                verbalTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                            }
                            newTab = verbalTabViewState;
                        }
                        else if (mode == QuestionMode.Tagged)
                        {
                            if (tagEvent.Question != null && string.IsNullOrEmpty(tagEvent.Question.Description))
                            {
                                if (taggedTabViewState.NewQuestion)
                                {
                                    taggedTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                                }
                                else
                                {
                                    taggedTabViewState.Title = DomainStrings.DesktopQuestion + " " + sessionController.QuestionCount;
                                }
                            }
                            newTab = taggedTabViewState;
                        }
                        else
                        {
                            newTab = examViewTabViewState;
                        }
                        type = newTab.QuestionType;
                        if (newTab.AnswerSet > 0)
                        {
                            answer = newTab.AnswerSet.ToString();
                        }
                        // Numeric and short-answer values go through their own view calls before
                        // the zone state is pushed.
                        if (newTab.QuestionType == QuestionTypes.Numeric)
                        {
                            if (View != null)
                            {
                                View.SetNumericCorrectAnswer(newTab.NumericCorrect,
                                   newTab.MarginOfError, newTab.GradeFormat);

                            }
                        }
                        else if (newTab.QuestionType == QuestionTypes.ShortAnswer)
                        {
                            if (View != null)
                            {
                                View.SetShortAnswerCorrectAnswer(newTab.ShortAnswerCorrect);
                            }
                        }
                        currentTabViewState = newTab;
                        questionZoneViewState.TabViewState = currentTabViewState;
                        if (View != null)
                        {
                            View.SetQuestionZoneState(questionZoneViewState);
                        }
                    }
                    // Checks support for the newly shown question outside the lock.
                    SendUnsupportedQuestionWarning(type, answer);
                    
                }
                ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.ResetTemporaryAnnotationTool();
            }
        }

        private bool IsSelfPacedTestRunning()
        {
            bool selfPacedTestRunning = false;
            // Read under the lock because the self-paced handlers change Mode.
            lock (stateLock)
            {
                selfPacedTestRunning = questionZoneViewState.Mode == QuestionMode.SelfPaced;
            }
            return selfPacedTestRunning;
        }

        private void HandleViewUpdateMessage(ViewUpdateMessage msg)
        {
            if (msg != null)
            {
                lock (stateLock)
                {
                    // Totals go to the engaged tab, not the shown one. With a correct answer,
                    // incorrect is derived, so 25 responded and 18 correct gives 7 incorrect.
                    // Without one, correct and incorrect stay 0 while TotalUniqueVotes still
                    // counts responses. The view refreshes only when the engaged tab is shown.
                    if (engagedTabViewState != null)
                    {
                        engagedTabViewState.TotalUniqueVotes = msg.CurrentTeachingSessionQuestion.TotalResponded;
                        if (msg.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer)
                        {
                            engagedTabViewState.TotalCorrect = msg.CurrentTeachingSessionQuestion.TotalCorrect;
                            engagedTabViewState.TotalIncorrect = engagedTabViewState.TotalUniqueVotes - engagedTabViewState.TotalCorrect;
                        }
                        else
                        {
                            engagedTabViewState.TotalCorrect = 0;
                            engagedTabViewState.TotalIncorrect = 0;
                        }
                        if (engagedTabViewState == currentTabViewState && View != null)
                        {
                            View.SetQuestionZoneState(questionZoneViewState);
                        }
                    }
                }
            }
        }

        private void HandleAllowBrowseForExamViewFileChanged(object sender, EventArgs e)
        {
            // Acted on only while the exam tab is shown; the browse button follows
            // BrowseForFileAllowed.
            if (questionZoneViewState.Mode == QuestionMode.ExamView)
            {
                if (View != null)
                {
                    bool browseForFileAllowed = ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowseForFileAllowed;
                    View.SetBrowseButtonEnabled(browseForFileAllowed);
                    LessonZonePresenterBase lzp = ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter;

                    lzp.DummyAccess();
                }
            }
        }

        private void HandleBrowseDialogStatusChanged(object sender, EventArgs e)
        {
            // While the exam tab is shown, the pointer tool is forced during the browse dialog and
            // the previous tool is restored afterwards.
            if (questionZoneViewState.Mode == QuestionMode.ExamView)
            {
                if (ApplicationContainer.Instance.ResolveConcrete<IExamViewReaderManager>().BrowsingForFile)
                {
                    log.Debug("Setting TemporaryAnnotationTool to pointer.");
                    ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.SetTemporaryAnnotationTool(AnnotationTool.Pointer);
                }
                else
                {
                    log.Debug("Reseting annotation tool back to previous state.");
                    ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.ResetTemporaryAnnotationTool();
                }
            }
        }

        private void HandleDisplayOnScreenTimerMessage(SteamPunkMessaging.DisplayOnScreenTimerMessage message)
        {
            // Null messages are ignored; the call both updates the view and resends the message to
            // MainDestination.
            if (message != null)
            {
                DisplayOnScreenTimer(message.IsVisible);
            }
        }

        private void HandleTimerUpdateMessage(SteamPunkMessaging.TimerUpdateMessage message)
        {
            if (message != null)
            {
                // Only a running timer reaching 0:00 ends voting; the timer is then reset through
                // ResetTimerMessage.
                if (message.MinutesRemaining == 0 && message.SecondsRemaining == 0 && message.IsTimerRunning)
                {
                    log.Debug("Handling time remaining is zero, attemting to end voting.");
                    AttemptToEndVoting();
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new SteamPunkMessaging.ResetTimerMessage());
                }
            }
        }

        private void AttemptToEndVoting()
        {
            // A shared guard for timer expiry, hub disconnects, self-paced start and exam pause,
            // so EndQuestion runs only when a question is started.
            if (sessionController.IsQuestionStarted)
            {
                this.EndQuestion();
            }
        }

        private void HandleDisplayOnScreenResponseGridMessage(SteamPunkMessaging.DisplayOnScreenResponseGridMessage message)
        {
            if (message != null)
            {
                DisplayOnScreenResponseGrid(message.IsVisible);
            }
        }

        private void HandleSrsHubConnectionMessage(SteamPunkMessaging.SrsHubConnectionMessage message)
        {
            // Only a disconnect is acted on: voting ends so the question does not stay started.
            if (message != null && !message.IsConnected)
            {
                log.Debug("Sending Srs hub disconnection message to RIA");
                AttemptToEndVoting();
            }
        }

        private void HandleTagScanCompleteMessage(SteamPunkMessaging.TagScanCompleteMessage message)
        {
            bool displayQuestion = false;
            // Unchanged scans are ignored. The tag count sets tagEvent: none hides the tag as
            // NotReady, and several mark it Invalid. A single tag is extracted and compared with
            // the engaged tag id, giving Paused for the same tag and Ready for a different one.
            // The badge is shown for Invalid and new tags.
            if (message != null && message.HasChanged)
            {
                if (message.Tags.Length == 0)
                {
                    tagEvent.ShowTag = false;
                    tagEvent.QuestionState = QuestionState.NotReady;
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                        new Messages.ShowTagBadgeMessage()
                        {
                            Show = false
                        });
                }
                else
                {
                    tagEvent.ShowTag = true;
                    if (message.Tags.Length > 1)
                    {
                        tagEvent.QuestionState = QuestionState.Invalid;
                        ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                           new Messages.ShowTagBadgeMessage()
                           {
                               Show = true
                           });
                    }
                    else
                    {
                        // The payload is extracted by ref from the array element itself.
                        tagEvent.Question = tagManager.ExtractQuestionPayload(ref message.Tags[0]);

                        Guid engagedTagId = tagEvent.EngagedTagQuestion.Id;

                        if (engagedTagId.Equals(tagEvent.Question.TagId))
                        {
                            tagEvent.QuestionState = QuestionState.Paused;
                            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                                new Messages.ShowTagBadgeMessage()
                                {
                                    Show = false
                                }); 
                        }
                        else
                        {
                            tagEvent.QuestionState = QuestionState.Ready;
                            displayQuestion = true;
                            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                               new Messages.ShowTagBadgeMessage()
                               {
                                   Show = true
                               });
                        }
                    }
                }
                QuestionMode mode;
                bool taggedTabSet;
                lock (stateLock)
                {
                    mode = questionZoneViewState.Mode;
                    taggedTabSet = engagedTabViewState == taggedTabViewState;
                }
                // While a tagged question is running, the tab is left alone, and EndQuestion
                // rereads tagEvent when voting stops. Otherwise the tab is reset for no or several
                // tags, or loaded with the single tag's question.
                if (!sessionController.IsQuestionStarted || mode != QuestionMode.Tagged)
                {
                    if (tagEvent.QuestionState == QuestionState.NotReady ||
                        tagEvent.QuestionState == QuestionState.Invalid)
                    {
                        UpdateTaggedTabViewState();
                    }
                    else
                    {
                        lock (stateLock)
                        {
                            taggedTabViewState.NewQuestion = displayQuestion;
                            HandleTaggedQuestionDetected();
                        }

                        // Vote broadcasts are sent only when the tagged tab is the engaged one. A
                        // new tag resets votes, and the same tag announces the previously engaged
                        // question.
                        if (taggedTabSet)
                        {
                            if (displayQuestion)
                            {
                                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                                    new SteamPunkMessaging.ResetVotesMessage());
                            }
                            else
                            {
                                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(
                                      new SteamPunkMessaging.PreviousEngagedQuestionDetectedMessage());
                            }
                        }
                    }
                }
            }
        }

        private void UpdateTaggedTabViewState()
        {
            lock (stateLock)
            {
                // Returns the tagged tab to empty defaults, MC4 with no answer, carrying the tag's
                // show flag and state; the view is refreshed only in Tagged mode.
                taggedTabViewState.ShowTag = tagEvent.ShowTag;
                taggedTabViewState.QuestionState = tagEvent.QuestionState;
                taggedTabViewState.QuestionType = QuestionTypes.MC4;
                taggedTabViewState.AnswerSet = 0;
                if (questionZoneViewState.Mode == QuestionMode.Tagged && View != null)
                {
                    View.SetQuestionZoneState(questionZoneViewState);
                }
            }
        }

        private void HandleTaggedQuestionDetected()
        {
            // The caller must hold stateLock. This copies the tag flags and sets the title from
            // the tag's description, or a number: count+1 for a new tag, count for the tag already
            // asked. It converts the tag's type, then loads the correct answer from the tag's
            // choices when new, or from EngagedTagQuestion when the engaged tag returns.
            QuestionTypes tabType;
            bool tabLetterEnabled;
            string title = tagEvent.Question.Description;
            bool hasNewQuestion = false;
            taggedTabViewState.ShowTag = tagEvent.ShowTag;
            taggedTabViewState.QuestionState = tagEvent.QuestionState;
            if (string.IsNullOrEmpty(title))
            {
                if (taggedTabViewState.NewQuestion)
                {
                    taggedTabViewState.Title = DomainStrings.DesktopQuestion + " " + (sessionController.QuestionCount + 1);
                }
                else
                {
                    taggedTabViewState.Title = DomainStrings.DesktopQuestion + " " + sessionController.QuestionCount;
                }
            }
            else
            {
                taggedTabViewState.Title = title;
            }

            tabType = taggedTabViewState.QuestionType;
            tabLetterEnabled = taggedTabViewState.LetterEnabled;
            hasNewQuestion = taggedTabViewState.NewQuestion;
            bool typeChanged = false;
            bool letterChanged = false;
            QuestionTypes? convertedType = SrsSessionUtility.DomainQuestionTypeToLightwaveQuestionType(tagEvent.Question);
            // A None conversion keeps the tab's existing type. MC types take the letter option
            // from the tag's ALPHA answer format, and a changed type clears the bitmask answer.
            if (convertedType != QuestionTypes.None)
            {
                typeChanged = true;
                tabType = convertedType.Value;
                if (tabType >= QuestionTypes.MC2 && tabType <= QuestionTypes.MC6)
                {
                    tabLetterEnabled = tagEvent.Question.AnswerFormat == garviNo.Cornerstone.Domain.Entities.AnswerFormat.ALPHA;
                    letterChanged = true;
                }
            }

            if (letterChanged && tabLetterEnabled != taggedTabViewState.LetterEnabled)
            {
                taggedTabViewState.LetterEnabled = tabLetterEnabled;
            }
            if (typeChanged && tabType != taggedTabViewState.QuestionType)
            {
                taggedTabViewState.QuestionType = tabType;
                taggedTabViewState.AnswerSet = 0;
            }

            if (hasNewQuestion)
            {
                taggedTabViewState.TotalCorrect = 0;
                taggedTabViewState.TotalIncorrect = 0;
                taggedTabViewState.TotalUniqueVotes = 0;
                // For numeric and short answer, simply display the correct answer from the choice stem
                SetTagCorrectAnswer(tagEvent.Question, tabType);
            }
            else
            {
                UpdateCorrectAnswerFromAPreviouslyEngagedTaggedQuestion();
            }
        }

        private void SetTagCorrectAnswer(garviNo.Cornerstone.Domain.Entities.IQuestion question, QuestionTypes type)
        {
            // Numeric and short-answer answers come from the full-credit choice's stem, and a
            // short answer is applied only when one was extracted. Every other type becomes a
            // bitmask built from the full-credit choices.
            string answer = "";
            if (type == QuestionTypes.Numeric)
            {
                bool gradeFormat = false;
                string moe = "";
                ExtractNumericCorrectFromChoiceStem(question, ref answer, ref moe, ref gradeFormat);
                UpdateNumericCorrect(answer, moe, gradeFormat);
            }
            else if (type == QuestionTypes.ShortAnswer)
            {
                if (ExtractShortAnswerCorrectFromChoiceStem(question, ref answer))
                {
                    UpdateShortAnswerCorrectAnswer(answer);
                }
            }
            else
            {
                UpdateCorrectAnswer(ResponseChoiceToAnswerSet(type, question));
            }

            // The unsupported-question warning is checked only while the tagged tab is the one
            // shown.
            string answerString = null;
            QuestionMode mode = questionZoneViewState.Mode;
            if (taggedTabViewState.AnswerSet > 0)
            {
                answerString = taggedTabViewState.AnswerSet.ToString();
            }
            if (mode == QuestionMode.Tagged)
            {
                SendUnsupportedQuestionWarning(type, answerString);
            }
        }

        private void UpdateCorrectAnswerFromAPreviouslyEngagedTaggedQuestion()
        {
            // Restores what EndQuestion, or a later edit to the paused tagged question, saved in
            // EngagedTagQuestion, chosen by the saved type.
            if (tagEvent.EngagedTagQuestion.Type == QuestionTypes.Numeric)
            {
                UpdateNumericCorrect(tagEvent.EngagedTagQuestion.NumericCorrect,
                    tagEvent.EngagedTagQuestion.MarginOfError,
                    tagEvent.EngagedTagQuestion.GradeFormat);
            }
            else if (tagEvent.EngagedTagQuestion.Type == QuestionTypes.ShortAnswer)
            {
                UpdateShortAnswerCorrectAnswer(tagEvent.EngagedTagQuestion.ShortAnswerCorrect);
            }
            else
            {
                UpdateCorrectAnswer(tagEvent.EngagedTagQuestion.AnswerSet);
            }
        }

        private void UpdateCorrectAnswer(int answerSet)
        {
            // Writes only the tagged tab; the view is refreshed while Tagged mode is shown.
            taggedTabViewState.AnswerSet = answerSet;
            if (questionZoneViewState.Mode == QuestionMode.Tagged && View != null)
            {
                View.SetQuestionZoneState(questionZoneViewState);
            }
        }

        private void UpdateNumericCorrect(string correctValue, string moe, bool gradeFormat)
        {
            // AnswerSet is cleared so no stale bitmask remains beside the numeric value; in Tagged
            // mode the numeric fields also get their own view call after the zone state.
            taggedTabViewState.AnswerSet = 0;
            taggedTabViewState.GradeFormat = gradeFormat;
            taggedTabViewState.NumericCorrect = correctValue;
            taggedTabViewState.MarginOfError = moe;
            if (questionZoneViewState.Mode == QuestionMode.Tagged && View != null)
            {
                View.SetQuestionZoneState(questionZoneViewState);
            }
            if (questionZoneViewState.Mode == QuestionMode.Tagged && View != null)
            {
                View.SetNumericCorrectAnswer(correctValue, moe, gradeFormat);
            }
        }

        private void UpdateShortAnswerCorrectAnswer(string newValue)
        {
            // AnswerSet is cleared for the same reason as in UpdateNumericCorrect, and in Tagged
            // mode the text is also sent to the view separately.
            taggedTabViewState.AnswerSet = 0;
            taggedTabViewState.ShortAnswerCorrect = newValue;
            if (questionZoneViewState.Mode == QuestionMode.Tagged && View != null)
            {
                View.SetQuestionZoneState(questionZoneViewState);
                View.SetShortAnswerCorrectAnswer(newValue);
            }
        }

        // This is really not a good place for this functionality.  It is really either a SrsSessionUtility, or
        //  a part of the SpectrumReader.
        private int ResponseChoiceToAnswerSet(QuestionTypes type, garviNo.Cornerstone.Domain.Entities.IQuestion question)
        {
            // Stems of choices with credit 1.0 are concatenated in set order, so stems "A" and "C"
            // give "AC", which SrsSessionUtility then converts to a bitmask. With no full-credit
            // choice, correctChoice stays null and the result is 0. Appending to the null start
            // works because C# string concatenation treats null as empty.
            int answerSet = 0;
            string correctChoice = null;
            foreach(garviNo.Cornerstone.Domain.Entities.IResponseChoice choice in question.ResponseChoices)
            {
                if (choice.CreditValue == 1.0)
                {
                    correctChoice += choice.Stem;
                }
            }
            if (correctChoice != null)
            {
                answerSet = SrsSessionUtility.AnswerTextToBitMaskValueKey(question.QuestionType, correctChoice);
            }
            return answerSet;
        }
        private bool ExtractNumericCorrectFromChoiceStem(garviNo.Cornerstone.Domain.Entities.IQuestion question, ref string correctValue, ref string moe, ref bool gradeFormat)
        {
            // Only a numeric domain question is read. The first full-credit choice in set order
            // supplies the stem that TextToNumericCorrect splits into value, margin and grade
            // flag. With no such choice the method returns false and leaves the refs as passed.
            bool extracted = false;
            string stem = null;
            if (question.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Numeric)
            {
                ISet<garviNo.Cornerstone.Domain.Entities.IResponseChoice> choices = question.ResponseChoices;

                garviNo.Cornerstone.Domain.Entities.IResponseChoice result = choices.Where(c => c.CreditValue == 1.0).FirstOrDefault();
                if (result != null)
                {
                    stem = result.Stem;
                    extracted = SrsSessionUtility.TextToNumericCorrect(stem, ref correctValue, ref moe, ref gradeFormat);
                }

            }
            return extracted;
        }

        private bool ExtractShortAnswerCorrectFromChoiceStem(garviNo.Cornerstone.Domain.Entities.IQuestion question, ref string correctValue)
        {
            // Uses the same lookup for short answer; the stem becomes the correct value verbatim,
            // and a false result leaves correctValue as passed.
            bool extracted = false;
            if (question.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.ShortAnswer)
            {
                ISet<garviNo.Cornerstone.Domain.Entities.IResponseChoice> choices = question.ResponseChoices;

                garviNo.Cornerstone.Domain.Entities.IResponseChoice result = choices.Where(c => c.CreditValue == 1.0).FirstOrDefault();
                if (result != null)
                {
                    correctValue = result.Stem;
                    extracted = true;
                }
            }
            return extracted;
        }
    }
}
