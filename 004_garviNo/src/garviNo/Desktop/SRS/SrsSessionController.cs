/*
 * Runs one classroom response session on the desktop side. It reacts to router messages to start
 * and end a teaching session or a self-paced test, records student joins and votes, and drives a
 * per-second question countdown. Join, vote and answer changes update shared state under
 * resultLock, set hasChanged and pulse the monitor. A background view-update thread then wakes,
 * sends one ViewUpdateMessage with the batched joins and responses, clears them and sleeps for
 * UpdateInterval. Timer values live under countDownTimerLock: a one-second System.Timers.Timer
 * decrements the countdown, and OnTimerSync subscribers receive a shared CountDownTimer object.
 * Init must run before joins or votes arrive, and StartTeachingSession before questions start,
 * because question storage goes through the teaching session data strategy it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using System.Timers;
using System.Collections.Concurrent;
using System.Threading;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using DeviceMessages = garviNo.Device.DeviceMessages;
using garviNo.Cornerstone.Services.ServiceModel;
using Lightwave.Core;
using garviNo.Cornerstone.Messaging;
using SteamPunkMessaging;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.ExamViewContent;
using QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType;
using ConnectionStatus = garviNo.Device.ConnectionStatus;
using garviNo.Cornerstone.Utility;
using System.IO;
using Srs.Core;
using garviNo.Starfish.UsageReporting;

namespace garviNo.Desktop.SRS
{
    /// <summary>
    /// The session state machine lives in State. It starts at EndClass and moves through
    /// StartClass, the question states and the test states as the start, end, pause and resume
    /// calls and messages arrive. IsQuestionStarted and IsTestStarted read State to decide whether
    /// the timer ticks and whether outgoing messages are marked self-paced.
    /// </summary>
    public class SrsSessionController : ISrsSessionController
    {
        #region Static Fields

        /// <summary>
        /// Seconds used for a new timer setting and whenever TimerEnabled is switched on; 90 shows
        /// as 1 minute 30 seconds after ExtractTimeRemaining.
        /// </summary>
        private static readonly int DEFAULT_TIMER_IN_SECONDS = 90;
        /// <summary>
        /// Upper clamp that UpdateTimer applies to both the setting and the running countdown. 585
        /// splits into 9 minutes and 45 seconds, so a request for 600 seconds is stored as 585.
        /// </summary>
        private static readonly int MAX_COUNTDOWN_TIMER_IN_SECONDS = 585;
        /// <summary>
        /// Sizes the anonymous pad ID list. ClearAvailablePadIds fills it with 1 up to 99, so 99
        /// IDs are offered and pad ID 0 is not among them.
        /// </summary>
        private const int MAX_PAD_IDS = 100;

        /// <summary>
        /// Logger and usage services are resolved once from the container in static initializers
        /// and shared by every instance of the controller.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SrsSessionController));
        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        #endregion //Private Variables

        #region Private Fields

        /// <summary>
        /// Course that the next StartTeachingSession reads; its Id and Name must be set before that
        /// call.
        /// </summary>
        private CourseDTO teachingSessionCourseDTO;
        /// <summary>
        /// Copied from the start message and echoed in the End state message when the test
        /// finishes.
        /// </summary>
        private bool sendScoresAtTestEnd;
        /// <summary>
        /// Holds the stored session, students, questions and responses. It is constructed with a
        /// reference to this controller.
        /// </summary>
        private SrsSessionDataManager sessionDataManager;
        /// <summary>
        /// Non-null only between StartTeachingSession and EndTeachingSession. The self-paced test
        /// handlers check it to tell whether a class session runs underneath the test.
        /// </summary>
        private TeachingSessionDataStrategy teachingSessionDataStrategy;

        /// <summary>
        /// Joined students keyed by pad ID; a later join on the same pad replaces the earlier
        /// student. Written under resultLock and cleared by ResetSession.
        /// </summary>
        private IDictionary<int, ITeachingSessionStudent> padIdStudentJoinMap;

        private Thread viewUpdateThread;
        /// <summary>
        /// Loop flag of the view-update thread. It is volatile so that a false written by
        /// StopViewUpdateThreadAndRemoveVoteHandler is seen by the thread without taking the lock.
        /// </summary>
        private volatile bool continueUpdate;

        /// <summary>
        /// Set by every producer before it pulses resultLock. The view-update thread waits only
        /// while this is false, so a pulse sent while the thread was busy or sleeping is not lost.
        /// </summary>
        private volatile bool hasChanged;
        /// <summary>
        /// Monitor for the producer/consumer handshake with the view-update thread. It is also the
        /// lock for the join map and for the latest join and response lists.
        /// </summary>
        private readonly Object resultLock;
        
        /// <summary>
        /// One-second System.Timers.Timer whose Elapsed handler decrements the countdown;
        /// PushTimerUpdates turns it on and off through Enabled.
        /// </summary>
        private System.Timers.Timer countDownTimerThread;
        /// <summary>
        /// Guards timerSetting, countDownTimer, timerEnabled, currentTimer and the sync handler
        /// list.
        /// </summary>
        private readonly Object countDownTimerLock;
        /// <summary>
        /// A single instance reused for every sync. Subscribers receive this same object, and its
        /// fields are overwritten on later ticks.
        /// </summary>
        private CountDownTimer currentTimer;
        // This is the value entered by the user as the countdown seconds.
        private int timerSetting;
        // This is the current countdown value after the user has started the timer.
        // This value should decrement as the timer goes on.
        private int countDownTimer;
        /// <summary>
        /// Whether the countdown is turned on. PushTimerUpdates is asked to tick only when this and
        /// IsQuestionStarted are both true.
        /// </summary>
        private bool timerEnabled;
        /// <summary>
        /// Channel numbers, as text, of connected receivers, kept without duplicates. The first one
        /// is reported as the join code when a self-paced test starts.
        /// </summary>
        private IList<string> joinCodes;
        /// <summary>
        /// Pad IDs still free for anonymous students, in the ascending order built by
        /// ClearAvailablePadIds.
        /// </summary>
        protected List<int> availablePadIds;

        /// <summary>
        /// Set when StartTeachingSession is called while the state is not EndClass, such as during
        /// a self-paced test. HandleEndSelfPacedTestMessage then starts the teaching session once
        /// the test ends and clears the flag.
        /// </summary>
        private bool teachingSessionStartedWhileSMARunning;

        /// <summary>
        /// Read every 30 seconds by the screen saver thread; switching it only pauses or resumes
        /// the mouse jiggle.
        /// </summary>
        private bool suppressScreenSaver;
        private Thread suppressScreenSaverThread;

        /// <summary>
        /// Number of questions started in this session. StartQuestion increments it before
        /// AddSessionQuestion uses it as the question order, and ResetSession sets it back to 0.
        /// </summary>
        private int questionCount = 0;

        #endregion

        /// <summary>
        /// Message handlers are registered with the router first; the rest sets defaults. State is
        /// left at EndClass so that the first StartTeachingSession is accepted.
        /// </summary>
        public SrsSessionController()
        {
            ShouldSuppressScreenSaver = true;
            UseSpectrumTags = true;

            sessionDataManager = new SrsSessionDataManager(this);

            //Listen for some messages
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<DeviceMessages.ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            router.AddHandler<DeviceConnectionMessage>(HandleDeviceConnectionMessage);
            router.AddHandler<PreferencesChangeMessage>(HandlePreferencesChangeMessage);
            router.AddHandler<ShuttingdownMessage>(HandleShuttingdownMessage);
            router.AddHandler<StartSelfPacedTestMessage>(HandleStartSelfPacedTestMessage);
            router.AddHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            router.AddHandler<EndSelfPacedTestMessage>(HandleEndSelfPacedTestMessage);
            router.AddHandler<SrsCapabilitiesChangedMessage>(HandleSrsCapabilitiesChangedMessage);
            router.AddHandler<PreviousEngagedQuestionDetectedMessage>(HandlePreviousEngagedQuestionDetectedMessage);
            router.AddHandler<StudentDisconnectMessage>(HandleStudentDisconnectMessage);
            router.AddHandler<ResetTimerMessage>(HandleResetTimerMessage);
            router.AddHandler<StartVerbalQuestionMessage>(HandleStartVerbalQuestionMessage);
            router.AddHandler<EndVerbalQuestionMessage>(HandleEndVerbalQuestionMessage);
            // Builds the 99 free pad IDs before any join can ask for one.
            ClearAvailablePadIds();
            padIdStudentJoinMap = new Dictionary<int, ITeachingSessionStudent>();
            resultLock = new object();
            countDownTimerLock = new object();
            State = SrsSessionState.EndClass;
            currentTimer = new CountDownTimer();
            UpdateInterval = 1 * 1000;
            // Goes through the TimerSetting setter: 0 changes to 90, so a timer update is pushed
            // with ticking off because no question is started. countDownTimerThread is still null
            // at this point, and PushTimerUpdates checks for that.
            TimerSetting = DEFAULT_TIMER_IN_SECONDS;
            timerEnabled = false;
            joinCodes = new List<string>();
            countDownTimer = 0;
            // Created disabled; nothing ticks until PushTimerUpdates(true) sets Enabled.
            countDownTimerThread = new System.Timers.Timer(1 * 1000);
            countDownTimerThread.Elapsed += new ElapsedEventHandler(HandleCountdownTimerElapsed);
        }

        /// <summary>
        /// Subscribers are called synchronously while countDownTimerLock is held: on a thread pool
        /// thread for ticks, or on the caller's thread for pushes. Add and remove take the same
        /// lock, so the handler list cannot change during a call.
        /// </summary>
        public event Action<ICountDownTimer> OnTimerSync
        {
            add
            {
                lock (countDownTimerLock)
                {
                    timerSyncEventHandler += value;
                }
            }

            remove
            {
                lock (countDownTimerLock)
                {
                    timerSyncEventHandler -= value;
                }
            }
        }

        /// <summary>
        /// Yields the joined students lazily from the pad map, in the dictionary's enumeration
        /// order, without taking resultLock.
        /// </summary>
        public IEnumerable<ITeachingSessionStudent> JoinedStudents
        {
            get
            {
                foreach(ITeachingSessionStudent student in padIdStudentJoinMap.Values)
                {
                    yield return student;
                }
            }
        }

        public int NumberOfJoinedStudents
        {
            get { return padIdStudentJoinMap.Count; }
        }

        /// <summary>
        /// Must run before joins or votes arrive. FindSessionStudent reads Preferences, and
        /// AddStudentJoin and HandleVotes append to the latest lists created here. Also builds the
        /// default question used before any question is started.
        /// </summary>
        public virtual void Init()
        {
            CurrentTeachingSessionQuestion = CreateDefaultSessionQuestion();
            Preferences = SrsSessionUtility.GetUserPreference();
            LatestStudentJoins = new List<ITeachingSessionStudent>();
            LatestStudentResponses = new List<ITeachingSessionResponse>();

            // Set default capabilities
            SrsCapabilities = new SrsCapabilities
            {
                SupportsMultiSelect = true,
                SupportsNumeric = true,
                SupportsShortAnswer = true
            };
        }

        #region ISrsSessionController Members

        #region Teaching Session

        #region Questions

        public ITeachingSession CurrentTeachingSession
        {
            get
            {
                return sessionDataManager.TeachingSession;
            }
        }

        public ITeachingSessionQuestion CurrentTeachingSessionQuestion
        {
            get;
            set;
        }

        /// <summary>
        /// Builds an unsaved multiple-choice question with 4 response choices. Its order is one
        /// past the current count, so with QuestionCount 0 the order is 1 and the description is
        /// DomainStrings.DesktopQuestion followed by a space and 1.
        /// </summary>
        private ITeachingSessionQuestion CreateDefaultSessionQuestion()
        {
            // Teaching Session Question
            ITeachingSessionQuestionRepository teachingSessionQuestionRepository 
                = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>();
            ITeachingSessionQuestion teachingSessionQuestion = teachingSessionQuestionRepository.Create();

            // Question
            IQuestionRepository questionRepository
                = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>();
            IQuestion question = questionRepository.Create();
            question.QuestionType = QuestionType.MultipleChoice;
            question.Order = QuestionCount + 1;
            question.Description = DomainStrings.DesktopQuestion + " " + question.Order;

            Question.CreateMultipleChoiceResponseChoices(question, 4, false);

            teachingSessionQuestion.Question = question;

            return teachingSessionQuestion;
        }

        #endregion // Questions

        #region API

        public IPreferences Preferences
        {
            get;
            set;
        }

        public QuestionMode Mode
        {
            get;
            set;
        }

        private List<ITeachingSessionStudent> LatestStudentJoins
        {
            get;
            set;
        }

        private List<ITeachingSessionResponse> LatestStudentResponses 
        { 
            get; 
            set; 
        }

        public List<ITeachingSessionStudent> TeachingSessionStudents
        {
            get
            {
                return sessionDataManager.SessionStudents;
            }
        }

        public List<ITeachingSessionQuestion> TeachingSessionQuestions
        {
            get
            {
                return sessionDataManager.SessionQuestions;
            }
        }

        public ISrsCapabilities SrsCapabilities
        {
            get;
            set;
        }

        /// <summary>
        /// Publishes one VoteValidatedMessage per accepted vote. The question's HasCorrectAnswer
        /// travels alongside the vote's own IsCorrect.
        /// </summary>
        private void BuildAndSendVoteValidatedMessage(Vote validatedVote, bool hasCorrectAnswer)
        {
            VoteValidatedMessage voteValidatedMessage = new VoteValidatedMessage
                                                            {
                                                                StickerID = validatedVote.PadId,
                                                                QuestionNumber = validatedVote.QuestionNumber,
                                                                Answer = validatedVote.Answer,
                                                                IsCorrect = validatedVote.IsCorrect,
                                                                HasCorrectAnswer = hasCorrectAnswer
                                                            };
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(voteValidatedMessage);
        }
        #region SelfPaced

        /// <summary>
        /// Starts a self-paced test from a start message.
        /// SrsSessionUtility.CheckSelfPacedTestFailure validates the request and may load an
        /// ExamView container. Only when the check passes are the request fields copied onto the
        /// result message and a data strategy chosen by test type. A successful start announces the
        /// Start state, moves State to StartTest, sends the roster, and reports the question answer
        /// strings, the gradable count and the first join code.
        /// </summary>
        public void HandleStartSelfPacedTestMessage(StartSelfPacedTestMessage startTestMsg)
        {
            if (startTestMsg != null)
            {
                garviNo.ExamViewContent.ExamViewContentContainer examViewContainer;
                StartSelfPacedTestResultMessage message = SrsSessionUtility.CheckSelfPacedTestFailure(startTestMsg, CurrentTeachingSession, out examViewContainer);

                // If we did not fail then its time to do the actual startup code
                if (message.Success)
                {
                    message.UseTimer = startTestMsg.UseTimer;
                    message.TestTime = startTestMsg.TestTime;
                    message.SessionName = startTestMsg.SessionName;
                    message.SendScoresAtTestEnd = startTestMsg.SendScoresAtTestEnd;
                    message.TestType = startTestMsg.TestType;
                    message.ExamViewFilePath = startTestMsg.ExamViewFilePath;
                    message.CourseId = startTestMsg.SelectedCourseId;

                    log.Debug("Handling StartSelfPacedTestMessage");

                    sendScoresAtTestEnd = startTestMsg.SendScoresAtTestEnd;

                    AnswerKeySelfPacedSessionDataStrategy answerKeySelfPacedSession;
                    switch (startTestMsg.TestType)
                    {
                        // ExamPlugin and AnswerKey both run on an answer key strategy; the plugin
                        // case also passes its PluginId back on the result.
                        case SelfPacedTestType.ExamPlugin:
                            answerKeySelfPacedSession = sessionDataManager.CreateAnswerKeySelfPacedSession();
                            message.Success = answerKeySelfPacedSession.StartSession(startTestMsg.SessionName, startTestMsg.SelectedCourseId, startTestMsg.SelectedAnswerKeyId);
                            message.PluginId = startTestMsg.PluginId;
                            break;
                        case SelfPacedTestType.AnswerKey:
                            answerKeySelfPacedSession = sessionDataManager.CreateAnswerKeySelfPacedSession();
                            message.Success = answerKeySelfPacedSession.StartSession(startTestMsg.SessionName, startTestMsg.SelectedCourseId, startTestMsg.SelectedAnswerKeyId);
                            break;
                        case SelfPacedTestType.ExamView:
                            ExamViewSelfPacedSessionDataStrategy examViewSelfPacedSession = sessionDataManager.CreateExamViewSelfPacedSession();
                            message.Success = examViewSelfPacedSession.StartSession(startTestMsg.SessionName, startTestMsg.SelectedCourseId, examViewContainer);
                            break;
                        default:
                            log.Debug("No test type was specified in StartSelfPacedTestMessage.");
                            break;
                    }

                    if (message.Success)
                    {
                        IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

                        SelfPacedTestStateChangeMessage msg = new SelfPacedTestStateChangeMessage()
                        {
                            State = SelfPacedTestStateChangeMessage.SessionState.Start
                        };
                        router.HandleMessage(msg);

                        // When a teaching session is already running, its view thread and vote
                        // handler already exist, so only a standalone test starts new ones.
                        if (teachingSessionDataStrategy == null)
                        {
                            StartViewUpdateThreadAndAddVoteHandler();
                        }

                        // State is set before the roster is sent, so SendSrsRosterMessage marks
                        // the roster as self-paced through IsTestStarted.
                        State = SrsSessionState.StartTest;
                        SendSrsRosterMessage();

                        message.QuestionAnswerStrings = new List<string>();

                        foreach (ITeachingSessionQuestion teachingSessionQuestion in sessionDataManager.SessionQuestions)
                        {
                            message.QuestionAnswerStrings.Add(teachingSessionQuestion.Question.AnswerString);
                        }

                        message.TotalGradableQuestions = TotalGradableQuestions;

                        // Only the first connected receiver channel is reported; with none
                        // connected, JoinCode stays unset.
                        if(joinCodes.Count > 0)
                        {
                            message.JoinCode = joinCodes[0];
                        }
                    }

                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(message, this);

                    IMessageRouter routerStart = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                    TeachingSessionMessage activeTeachingSession = new TeachingSessionMessage
                    {
                        SessionId = sessionDataManager.CurrentTeachingSession.Id,
                        IsStarted = true,
                        IsSelfPaced = true
                    };
                    routerStart.HandleMessage(activeTeachingSession);
                }
            }
        }

        /// <summary>
        /// Maps only Pause and Resume onto State. Start and End states arriving on the same message
        /// type leave State unchanged here, because the start and end handlers set State
        /// themselves.
        /// </summary>
        private void HandleSelfPacedTestStateChangeMessage(SelfPacedTestStateChangeMessage msg)
        {
            if (msg != null)
            {
                if (msg.State == SelfPacedTestStateChangeMessage.SessionState.Pause)
                {
                    State = SrsSessionState.PauseTest;
                }
                else if (msg.State == SelfPacedTestStateChangeMessage.SessionState.Resume)
                {
                    State = SrsSessionState.ResumeTest;
                }
            }
        }

        /// <summary>
        /// Ends a self-paced test and returns to whatever ran before it. The End state is announced
        /// first, then State becomes StartClass if a teaching session strategy exists, or EndClass
        /// if not. Without a teaching session, the view thread is stopped, the data manager ends
        /// the session and a PowerDownMessage is sent. With one, its strategy is restored so class
        /// questions continue. EndSelfPacedTestCompleteMessage is sent last.
        /// </summary>
        public void HandleEndSelfPacedTestMessage(EndSelfPacedTestMessage endTestMsg)
        {
            if (endTestMsg != null) 
            {
                log.Debug("Handling EndSelfPacedTestMessage");
                // Writes the ending session's id back onto the received message object.
                endTestMsg.SessionId = sessionDataManager.TeachingSession.Id;

                // EndTest is set before the End state message goes out, so handlers of that
                // message already see IsTestStarted as false.
                State = SrsSessionState.EndTest;

                IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

                SelfPacedTestStateChangeMessage msg = new SelfPacedTestStateChangeMessage()
                {
                    State = SelfPacedTestStateChangeMessage.SessionState.End,
                    SendScoreAtTestEnd = sendScoresAtTestEnd
                };

                router.HandleMessage(msg);


                State = teachingSessionDataStrategy == null ? SrsSessionState.EndClass : SrsSessionState.StartClass;

                if (teachingSessionDataStrategy == null)
                {
                    StopViewUpdateThreadAndRemoveVoteHandler();
                }

                // Passes true only when no teaching session strategy exists to fall back to.
                sessionDataManager.EndSession(teachingSessionDataStrategy == null);

                if (teachingSessionDataStrategy == null)
                {
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PowerDownMessage());
                }
                else
                {
                    sessionDataManager.RestoreSessionDataStrategy(teachingSessionDataStrategy);
                }

                // A teaching session requested during the test is started only now, after State
                // has returned to EndClass, because StartTeachingSession proceeds only from
                // EndClass.
                if (teachingSessionStartedWhileSMARunning && teachingSessionDataStrategy == null)
                {
                    StartTeachingSession();
                }
                teachingSessionStartedWhileSMARunning = false;

                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new EndSelfPacedTestCompleteMessage());
            }
        }

        #endregion // SelfPaced

        public CourseDTO TeachingSessionCourseDTO
        {
            get
            {
                return teachingSessionCourseDTO;
            }
            set
            {
                teachingSessionCourseDTO = value;
            }
        }

        /// <summary>
        /// Requires an active teaching session strategy. Sets the current question's order to the
        /// already incremented QuestionCount and stores the question. It then logs the question's
        /// properties to the usage log keyed by session id, taking margin of error and grade format
        /// from the first response choice.
        /// </summary>
        private void AddSessionQuestion()
        {
            CurrentTeachingSessionQuestion.Question.Order = QuestionCount;

            teachingSessionDataStrategy.AddSessionQuestion(CurrentTeachingSessionQuestion);

            IResponseChoice correctResponseChoice = CurrentTeachingSessionQuestion.Question.ResponseChoices.FirstOrDefault();

            usageLog.Add(usageRepository.Create("SESSIONID", CurrentTeachingSession.Id.ToString(), "QUESTION_PROPERTIES",
                                                string.Format("DESC:{0}, CA:{1}, MOE:{2}, GF: {3}, QT:{4}, IF:{5}, TE:{6}, STD:{7}, KIND:{8}, TOPIC:{9}, DY:{10}, LO:{11}, MML:{12}", 
                                                              CurrentTeachingSessionQuestion.Question.Description,
                                                              CurrentTeachingSessionQuestion.Question.AnswerString,
                                                              correctResponseChoice.MarginOfError,
                                                              correctResponseChoice.GradeFormat,
                                                              CurrentTeachingSessionQuestion.Question.QuestionType,
                                                              CurrentTeachingSessionQuestion.Question.AnswerFormat,
                                                              TimerEnabled,
                                                              CurrentTeachingSessionQuestion.Question.StandardId,
                                                              Mode.ToString(), 
                                                              CurrentTeachingSessionQuestion.Question.Topic,
                                                              CurrentTeachingSessionQuestion.Question.Difficulty,
                                                              CurrentTeachingSessionQuestion.Question.LearningObjective,
                                                              CurrentTeachingSessionQuestion.Question.MultiMediaLink)));
        }

        /// <summary>
        /// Tells the next ViewUpdateMessage that a refresh is wanted; the view thread clears it
        /// after it sends.
        /// </summary>
        private bool ShouldRefresh
        {
            get;
            set;
        }

        /// <summary>
        /// Replaces the current question with the strategy's updated copy and flags a refresh, all
        /// under resultLock so the view thread cannot send a half-updated state. The pulse wakes
        /// the thread if it is waiting.
        /// </summary>
        public void UpdateSessionQuestionCorrectAnswer(string answer, string marginOfError, bool gradeFormat)
        {
            lock (resultLock)
            {
                // Update question
                CurrentTeachingSessionQuestion = teachingSessionDataStrategy.UpdateSessionQuestionCorrectAnswer(CurrentTeachingSessionQuestion, answer, marginOfError, gradeFormat);

                ShouldRefresh = true;
                hasChanged = true;
                Monitor.Pulse(resultLock);
            }
        }

        /// <summary>
        /// When true, StartTeachingSession starts a scan for all Spectrum tags and
        /// EndTeachingSession stops scanning; the constructor sets it to true.
        /// </summary>
        public bool UseSpectrumTags
        {
            get;
            set;
        }

        public bool ShouldSuppressScreenSaver
        {
            get;
            set;
        }

        /// <summary>
        /// Proceeds only from EndClass; in any other state it just records the request in
        /// teachingSessionStartedWhileSMARunning. It resets capabilities to the defaults, creates
        /// and starts the teaching session strategy, and optionally starts tag scanning and screen
        /// saver suppression. It then moves to StartClass, starts the view thread, sends the
        /// roster, and announces the active session followed by a ResetVotesMessage.
        /// </summary>
        public virtual void StartTeachingSession()
        {
            if (State == SrsSessionState.EndClass)
            {
                teachingSessionStartedWhileSMARunning = false;

                // Set default capabilities
                SrsCapabilities = new SrsCapabilities
                {
                    SupportsMultiSelect = true,
                    SupportsNumeric = true,
                    SupportsShortAnswer = true
                };

                teachingSessionDataStrategy = sessionDataManager.CreateTeachingSession();
                // Requires TeachingSessionCourseDTO to be set before the call, because its Id is
                // read directly here. The anonymous class (no Id) names its session after itself and
                // the time, as a course session is named after its course.
                teachingSessionDataStrategy.StartSession(teachingSessionCourseDTO.Id == Guid.Empty ? teachingSessionCourseDTO.Name + " - " + DateTime.Now : null, teachingSessionCourseDTO.Id);

                if (UseSpectrumTags)
                {
                    ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>().StartScanForAllTags();
                }

                if (ShouldSuppressScreenSaver)
                {
                    SuppressScreenSaver(true);
                }

                State = SrsSessionState.StartClass;

                // State is StartClass before the roster goes out, so SendSrsRosterMessage marks it
                // as not self-paced.
                StartViewUpdateThreadAndAddVoteHandler();
                SendSrsRosterMessage();

                IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                TeachingSessionMessage activeTeachingSession = new TeachingSessionMessage
                {
                    SessionId = sessionDataManager.CurrentTeachingSession.Id,
                    IsStarted = true
                };
                router.HandleMessage(activeTeachingSession);
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new ResetVotesMessage());
            }
            else
            {
                teachingSessionStartedWhileSMARunning = true;
            }
        }

        /// <summary>
        /// Sends every student of the current teaching session as one roster. Anonymous students
        /// carry only their session name as first name; the others carry their stored first and
        /// last names.
        /// </summary>
        private void SendSrsRosterMessage()
        {
            SrsRosterMessage srsRosterMessage = new SrsRosterMessage();
            srsRosterMessage.IsSelfPaced = IsTestStarted;
            srsRosterMessage.SessionStudents = new List<SessionStudent>();

            // Send students who will actually take the test
            foreach (ITeachingSessionStudent student in CurrentTeachingSession.Students)
            {
                SessionStudent studentAdd = new SessionStudent();
                studentAdd.PadId = student.PadId;
                studentAdd.StudentId = student.StudentIdInputForSession;
                studentAdd.DeviceId = student.DeviceId;

                if(student.IsStudentAnonymous)
                {
                    studentAdd.FirstName = student.StudentNameForSession;
                }
                else
                {
                    studentAdd.FirstName = student.Student.FirstName;
                    studentAdd.LastName = student.Student.LastName;
                }

                srsRosterMessage.SessionStudents.Add(studentAdd);
            }

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(srsRosterMessage);
        }
        
        /// <summary>
        /// Has no effect unless a teaching session strategy exists, so a repeated call or a
        /// shutdown with no session changes nothing. It first stops the view thread, which also
        /// resets joins, pad IDs and the timer. It then stops scanning and screen saver
        /// suppression, ends the session data, sends a PowerDownMessage and clears the strategy
        /// last.
        /// </summary>
        public void EndTeachingSession()
        {
            if (teachingSessionDataStrategy != null)
            {
                StopViewUpdateThreadAndRemoveVoteHandler();

                if (UseSpectrumTags)
                {
                    ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>().StopScanning();
                }

                if (ShouldSuppressScreenSaver)
                {
                    SuppressScreenSaver(false);
                }

                State = SrsSessionState.EndClass;


                sessionDataManager.EndSession();

                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new PowerDownMessage());
                teachingSessionDataStrategy = null;
            }
        }

        public bool IsTrialMode
        {
            get
            {
                return ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().IsTrialLicense;
            }
        }

        public bool IsValidLicense
        {
            get
            {
                return ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().IsLicenseValid;
            }
        }

        #region Screen Saver Methods

        /// <summary>
        /// After the first call, this only flips the flag. The first call also starts one
        /// background thread that wakes every 30 seconds and jiggles the mouse through
        /// IInputAutomationManager while the flag is true. Because it is a background thread, it
        /// does not keep the process alive.
        /// </summary>
        public void SuppressScreenSaver(bool suppress)
        {
            suppressScreenSaver = suppress;

            if(suppressScreenSaverThread == null)
            {
                suppressScreenSaverThread = new Thread(() =>
                {
                    while(true)
                    {
                        if(suppressScreenSaver)
                        {
                            ApplicationContainer.Instance.ResolveConcrete<IInputAutomationManager>().JiggleMouse();
                        }

                        Thread.Sleep(30 * 1000);
                    }
                });

                suppressScreenSaverThread.IsBackground = true;
                suppressScreenSaverThread.Name = "Suppress Screen Saver";

                suppressScreenSaverThread.Start();
            }
        }

        #endregion //Methods

        public bool IsApiSessionRunning
        {
            get;
            set;
        }

        /// <summary>
        /// Starts a new view-update thread on every call, then subscribes to ValidVotesMessage.
        /// Pair each call with StopViewUpdateThreadAndRemoveVoteHandler.
        /// </summary>
        public void StartViewUpdateThreadAndAddVoteHandler()
        {
            viewUpdateThread = new Thread(() =>
                {
                    HandleViewUpdate();
                });

            viewUpdateThread.IsBackground = true;
            viewUpdateThread.Name = "View Update Thread";

            viewUpdateThread.Start();

            // Listen for votes once our thread is ready
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<ValidVotesMessage>(HandleValidVotesMessage);
        }

        /// <summary>
        /// Clearing continueUpdate and then pulsing under resultLock wakes a thread blocked in
        /// Monitor.Wait; it sees the flag and leaves its loop. A thread asleep in Thread.Sleep
        /// leaves after that sleep ends. ResetSession then clears joins, question count, timer and
        /// pad IDs before the vote handler is removed.
        /// </summary>
        public void StopViewUpdateThreadAndRemoveVoteHandler()
        {
            continueUpdate = false;

            lock (resultLock)
            {
                Monitor.Pulse(resultLock);
            }

            ResetSession();

            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.RemoveHandler<ValidVotesMessage>(HandleValidVotesMessage);
        }

        /// <summary>
        /// Consumer loop: it waits on resultLock until a producer sets hasChanged, then sends one
        /// ViewUpdateMessage with everything batched since the last send and clears the batch and
        /// flags. It sleeps for UpdateInterval outside the lock, so with the default 1000 ms at
        /// most about one update per second goes out, and producers are not blocked during the
        /// sleep.
        /// </summary>
        private void HandleViewUpdate()
        {
            continueUpdate = true;

            while (continueUpdate)
            {
                try
                {
                    lock(resultLock)
                    {
                        // Waiting only when nothing is pending means a pulse that arrived while
                        // the thread slept is still acted on through hasChanged.
                        if(!hasChanged)
                        {
                            Monitor.Wait(resultLock);
                        }

                        // Checked again after waking, because
                        // StopViewUpdateThreadAndRemoveVoteHandler pulses to end the thread, not
                        // to report a change.
                        if (continueUpdate)
                        {
                            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

                            // The most recently added session question becomes the current one;
                            // with no stored questions, the current one is kept.
                            if (TeachingSessionQuestions.Count > 0)
                            {
                                CurrentTeachingSessionQuestion = TeachingSessionQuestions[TeachingSessionQuestions.Count - 1];
                            }

                            ViewUpdateMessage viewUpdate = new ViewUpdateMessage
                            {
                                CurrentTeachingSessionQuestion = CurrentTeachingSessionQuestion,
                                LatestStudentJoins = LatestStudentJoins,
                                LatestStudentResponses = LatestStudentResponses,
                                ShouldRefresh = ShouldRefresh,
                                TotalJoined = TotalJoined
                            };

                            router.HandleMessage(viewUpdate);

                            hasChanged = false;
                            ShouldRefresh = false;
                            
                            // Cleared inside the lock, so the next batch starts empty and no
                            // producer can add to it mid-clear.
                            if (LatestStudentJoins != null)
                            {
                                LatestStudentJoins.Clear(); 
                            }
                            if (LatestStudentResponses != null)
                            {
                                LatestStudentResponses.Clear(); 
                            }
                        }
                    }
                    Thread.Sleep(UpdateInterval);
                }
                catch (Exception ex)
                {
                    log.Error("Error updating Views", ex);
                }
            }
        }

        public SrsSessionState State
        {
            get;
            internal set;
        }

        public bool IsQuestionStarted
        {
            get
            {
                return State == SrsSessionState.StartQuestion || State == SrsSessionState.ResumeQuestion;
            }
        }

        /// <summary>
        /// Order matters here. State must be StartQuestion before StartCountDownTimerThread, or the
        /// countdown will not tick when the timer is enabled. QuestionCount must be incremented
        /// before AddSessionQuestion reads it as the order: with a count of 2, the new question
        /// gets order 3.
        /// </summary>
        public virtual void StartQuestion()
        {
            log.Debug("Handling Start Question");

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new ResetVotesMessage());
            IncrementQuestionCount();
            State = SrsSessionState.StartQuestion;

            StartCountDownTimerThread();
            AddSessionQuestion();
        }

        /// <summary>
        /// Continues from the countdown left when the question ended. If it had reached 0, it
        /// restarts from the setting: with countDownTimer 0 and timerSetting 90, the question
        /// resumes at 1:30. State is set before SetCountDownTimer so ticking resumes when the timer
        /// is enabled.
        /// </summary>
        public void ResumeQuestion()
        {
            log.Debug("Handling Resume Question");
            int secondsLeftOnTimer = 0;
            lock (countDownTimerLock)
            {
                secondsLeftOnTimer = countDownTimer;

                if(secondsLeftOnTimer <= 0)
                {
                    secondsLeftOnTimer = timerSetting;
                }
            }

            State = SrsSessionState.ResumeQuestion;

            SetCountDownTimer(secondsLeftOnTimer);
        }

        /// <summary>
        /// Stops ticking and pushes the remaining time, leaving countDownTimer as it was so
        /// ResumeQuestion can continue from it.
        /// </summary>
        public virtual void EndQuestion()
        {
            log.Debug("Handling End Question");
            State = SrsSessionState.EndQuestion;
            PushTimerUpdates(false);
        }

        public int QuestionCount
        {
            get
            {
                return questionCount;
            }
        }

        /// <summary>
        /// Pre-increment, so the returned value is the new count.
        /// </summary>
        public int IncrementQuestionCount()
        {
            return ++questionCount;
        }
                
        public int TotalGradableQuestions
        {
            get
            {
                return sessionDataManager.TotalGradableQuestions;
            }
        }

        public int TotalStudentWithResponses
        {
            get
            {
                return sessionDataManager.TotalStudentWithResponses;
            }
        }

        public bool IsTestStarted
        {
            get
            {
                return State == SrsSessionState.StartTest ||
                    State == SrsSessionState.ResumeTest ||
                    State == SrsSessionState.PauseTest;
            }
        }

        public IList<string> JoinCodes
        {
            get
            {
                return joinCodes;
            }
        }

        public bool IsUpdatingHandsets { get; set; }

        #endregion

        #endregion

        #endregion

        #region Message Handlers

        private void HandleButtonClickDeviceMessage(DeviceMessages.ButtonClickDeviceMessage buttonClickMsg)
        {
            // Handsets only send timer updates if they've been to the handset's Timer Screen so we may not get an update originally
            if (buttonClickMsg.PageId == PageId.TimerSetHH && buttonClickMsg.ButtonId == 14)
            {
                log.Debug("Display Timer button pressed, send timer update message.");
                // Reuses currentTimer.Enabled from the last push, so handsets get the current
                // remaining time without the countdown being started or stopped.
                PushTimerUpdates();
            }
        }

        private void HandlePreferencesChangeMessage(PreferencesChangeMessage prefChangeMsg)
        {
            // Rereads all user preferences, which changes the join lookup that FindSessionStudent
            // uses for later joins.
            Preferences = SrsSessionUtility.GetUserPreference();
        }

        private void HandleValidVotesMessage(ValidVotesMessage validVotesMessage)
        {
            HandleVotes(validVotesMessage.ValidVotes);
        }

        /// <summary>
        /// Ends any running teaching session on shutdown; with none running, EndTeachingSession has
        /// no effect.
        /// </summary>
        private void HandleShuttingdownMessage(ShuttingdownMessage shuttingdown)
        {
            EndTeachingSession();
        }

        private void HandleSrsCapabilitiesChangedMessage(SrsCapabilitiesChangedMessage capabilitiesChangedMsg)
        {
            SrsCapabilities = capabilitiesChangedMsg.Capabilities;
        }

        /// <summary>
        /// Only a full disconnect removes the join; other DisconnectionState values leave the
        /// student joined.
        /// </summary>
        private void HandleStudentDisconnectMessage(StudentDisconnectMessage disconnectMsg)
        {
            if (disconnectMsg.State == DisconnectionState.Disconnect)
            {
                RemoveStudentJoin(disconnectMsg.TeachingSessionStudentId);
            }
        }

        /// <summary>
        /// A different question replaces the current one and is started. The same question is
        /// started only if no question is currently running.
        /// </summary>
        private void HandleStartVerbalQuestionMessage(StartVerbalQuestionMessage msg)
        {
            if (CurrentTeachingSessionQuestion != msg.CurrentVerbalQuestion)
            {
                CurrentTeachingSessionQuestion = msg.CurrentVerbalQuestion;
            }
            else if (IsQuestionStarted)
            {
                // The question zone presenter starts its question before it announces it with this message.
                return;
            }

            StartQuestion();
        }

        private void HandleEndVerbalQuestionMessage(EndVerbalQuestionMessage msg)
        {
            EndQuestion();
        }

        private void HandleResetTimerMessage(ResetTimerMessage timerMsg)
        {
            ResetCountDownTimer();
        }

        /// <summary>
        /// Replays the stored responses of the current question. A refresh is flagged for the view
        /// thread, then each stored response becomes a Vote, and all are announced in one
        /// LatestJoinsVotesMessage without student aggregates. With no stored responses, nothing is
        /// announced.
        /// </summary>
        private void HandlePreviousEngagedQuestionDetectedMessage(PreviousEngagedQuestionDetectedMessage message)
        {
            if (message != null)
            {
                lock (resultLock) 
                {
                    ShouldRefresh = true;
                    hasChanged = true;
                    Monitor.Pulse(resultLock); 
                }

                List<Vote> latestVotes = new List<Vote>();

                foreach (ITeachingSessionResponse response in CurrentTeachingSessionQuestion.StudentResponses)
                {
                    Vote dummyValidVote = new Vote();

                    dummyValidVote.PadId = response.TeachingSessionStudent.PadId;
                    dummyValidVote.QuestionNumber = response.TeachingSessionQuestion.Question.Order;
                    dummyValidVote.Answer = response.DisplayValue;
                    dummyValidVote.IsCorrect = response.IsCorrect;

                    latestVotes.Add(dummyValidVote);
                }

                AnnounceLatestVotes(latestVotes, null);
            }
        }

        /// <summary>
        /// Store a collection of votes and let listeners know about the updates
        /// </summary>
        /// <param name="votes"></param>
        private void HandleVotes(List<IVote> votes)
        {
            List<ITeachingSessionResponse> teachingSessionResponses = null;
            
            lock (resultLock)
            {
                // Responses are saved and batched for the view thread under resultLock, and the
                // outgoing messages are built after the lock is released. An empty vote list saves
                // nothing and leaves teachingSessionResponses null, so no message is sent.
                if (votes.Count > 0)
                {
                    teachingSessionResponses = sessionDataManager.SaveSessionResponses(votes);
                    LatestStudentResponses.AddRange(teachingSessionResponses);
                    hasChanged = true;
                    Monitor.Pulse(resultLock);
                }
            }

            List<Vote> latestVotes = new List<Vote>();
            List<StudentAggregate> latestStudentAggregates = new List<StudentAggregate>();

            if (teachingSessionResponses != null)
            {
                foreach (ITeachingSessionResponse teachingSessionResponse in teachingSessionResponses)
                {
                    // A response lacking a student, a session question or a question is skipped
                    // for both the vote and the aggregate, but it stays in the batch already
                    // handed to the view thread.
                    if (teachingSessionResponse.TeachingSessionStudent != null && teachingSessionResponse.TeachingSessionQuestion != null && 
                        teachingSessionResponse.TeachingSessionQuestion.Question != null)
                    {
                        Vote vote = new Vote();

                        //Necessary to determine if the vote is from a Student Device or Padlet
                        vote.DeviceId = teachingSessionResponse.TeachingSessionStudent.DeviceId;
                        vote.PadId = teachingSessionResponse.TeachingSessionStudent.PadId;
                        vote.QuestionNumber = teachingSessionResponse.TeachingSessionQuestion.Question.Order;
                        vote.Answer = teachingSessionResponse.DisplayValue;
                        vote.IsCorrect = teachingSessionResponse.IsCorrect;

                        StudentAggregate aggregate = new StudentAggregate();
                        aggregate.DeviceId = teachingSessionResponse.TeachingSessionStudent.DeviceId;
                        aggregate.PadId = teachingSessionResponse.TeachingSessionStudent.PadId;
                        // The aggregate carries the student's running correct count alongside the
                        // vote.
                        aggregate.TotalCorrect = teachingSessionResponse.TeachingSessionStudent.NumberCorrect;

                        latestVotes.Add(vote);
                        latestStudentAggregates.Add(aggregate);

                        //send vote validated messages.
                        BuildAndSendVoteValidatedMessage(vote, teachingSessionResponse.TeachingSessionQuestion.Question.HasCorrectAnswer);
                    }
                }
            }

            // Sent once for the whole batch, after the per-vote VoteValidatedMessages.
            AnnounceLatestVotes(latestVotes, latestStudentAggregates);
        }

        /// <summary>
        /// Sends nothing when both lists are null or empty. Virtual, so subclasses can change how
        /// the batch is sent.
        /// </summary>
        protected virtual void AnnounceLatestVotes(List<Vote> latestVotes, List<StudentAggregate> latestStudentAggregates)
        {
            if ((latestVotes != null && latestVotes.Count > 0) || (latestStudentAggregates != null && latestStudentAggregates.Count > 0))
            {
                LatestJoinsVotesMessage latestVotesUpdate = new LatestJoinsVotesMessage();
                latestVotesUpdate.IsSelfPaced = IsTestStarted;
                latestVotesUpdate.Votes = latestVotes;
                latestVotesUpdate.StudentAggregates = latestStudentAggregates;
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(latestVotesUpdate);
            }
        }

        #region Join Code Handlers

        /// <summary>
        /// Only HandsetLink and WarnerXP devices count. A Connected status adds the channel number
        /// as text once, and a Disconnected status removes it; other statuses change nothing. For
        /// example, two receivers on channel 7 connecting leave a single "7" entry, and the first
        /// disconnect removes it.
        /// </summary>
        private void HandleDeviceConnectionMessage(DeviceConnectionMessage msg)
        {
            if (msg != null)
            {
                if (msg.DeviceSubType == DeviceSubType.HandsetLink || msg.DeviceSubType == DeviceSubType.WarnerXP)
                {
                    string channel = msg.Channel.ToString();

                    if(msg.ConnectionStatus == ConnectionStatus.Connected)
                    {
                        if(!joinCodes.Contains(channel))
                        {
                            joinCodes.Add(channel);
                        }
                    }
                    else if(msg.ConnectionStatus == ConnectionStatus.Disconnected)
                    {
                        joinCodes.Remove(channel);
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Countdown Timer

        private Action<ICountDownTimer> timerSyncEventHandler;

        /// <summary>
        /// Reads and writes timerSetting under countDownTimerLock. The setter clamps through
        /// UpdateTimer and pushes only when a write happened, after the lock is released. The push
        /// reports the running countdown, not the new setting: changing the setting to 120 while
        /// countDownTimer is 45 reports 0:45. Ticking is on only when the timer is enabled and a
        /// question is running.
        /// </summary>
        public int TimerSetting
        {
            get
            {
                int timerSettingTmp;
                lock (countDownTimerLock)
                {
                    timerSettingTmp = timerSetting;
                }
                return timerSettingTmp;
            }

            set
            {
                bool pushUpdates = false;
                bool enabled = false;
                lock (countDownTimerLock)
                {
                    pushUpdates = UpdateTimer(ref timerSetting, value);
                    enabled = timerEnabled;
                }
                if (pushUpdates)
                {
                    PushTimerUpdates(enabled && IsQuestionStarted);
                }
            }
        }

        /// <summary>
        /// Clamps the value into 0 to MAX_COUNTDOWN_TIMER_IN_SECONDS and returns whether a write
        /// happened. The comparison uses the unclamped value, so with timer 585 a value of 600
        /// still counts as a change and writes 585 again; with timer 90 and value 90 it returns
        /// false and writes nothing. The local hasChanged is unrelated to the field of the same
        /// name, and callers hold countDownTimerLock.
        /// </summary>
        private bool UpdateTimer(ref int timer, int value)
        {
            bool hasChanged = false;

            if (timer != value)
            {
                if (value > MAX_COUNTDOWN_TIMER_IN_SECONDS)
                {
                    timer = MAX_COUNTDOWN_TIMER_IN_SECONDS;
                }
                else if (value < 0)
                {
                    timer = 0;
                }
                else
                {
                    timer = value;
                }
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Same clamping and push rules as TimerSetting, applied to the running countdown. Writing
        /// 30 while an enabled question is running reports 0:30 and keeps ticking.
        /// </summary>
        public int CountDownTimer
        {
            get
            {
                int timerValue;
                lock (countDownTimerLock)
                {
                    timerValue = countDownTimer;
                }
                return timerValue;
            }

            set
            {
                bool pushUpdates = false;
                bool enabled = false;
                lock (countDownTimerLock)
                {
                    pushUpdates = UpdateTimer(ref countDownTimer, value);
                    enabled = timerEnabled;
                }
                if (pushUpdates)
                {
                    PushTimerUpdates(enabled && IsQuestionStarted);
                }
            }
        }

        /// <summary>
        /// Switching on resets both the setting and the countdown to 90 seconds; switching off
        /// zeroes both. Assigning the current value again does nothing and pushes nothing. The push
        /// ticks only when enabling during a running question.
        /// </summary>
        public bool TimerEnabled
        {
            get
            {
                bool enabledTmp;
                lock (countDownTimerLock)
                {
                    enabledTmp = timerEnabled;
                }
                return enabledTmp;
            }

            set
            {
                bool pushUpdates = false;
                lock (countDownTimerLock)
                {
                    //Only do work if the values are different
                    if (timerEnabled != value)
                    {
                        timerEnabled = value;
                        if (timerEnabled)
                        {
                            timerSetting = DEFAULT_TIMER_IN_SECONDS;
                            countDownTimer = DEFAULT_TIMER_IN_SECONDS;
                        }
                        else
                        {
                            timerSetting = 0;
                            countDownTimer = 0;
                        }

                        pushUpdates = true;
                    }
                }
                if (pushUpdates)
                {
                    PushTimerUpdates(value && IsQuestionStarted);
                }
            }
        }

        /// <summary>
        /// Milliseconds the view-update thread sleeps after each pass; the constructor sets 1000.
        /// </summary>
        public int UpdateInterval
        {
            get;
            set;
        }

        #region Timer Thread Methods

        /// <summary>
        /// Runs on each one-second tick. It decrements the countdown while above 0, or marks it
        /// elapsed at 0, then splits the value into minutes and seconds and notifies subscribers
        /// when a sync is due. A sync is due on a tick that lands on a multiple of 10 seconds: 70
        /// to 69 gives 1:09 and no sync, while 61 to 60 gives 1:00 and a sync. This handler does
        /// not disable the timer, so ticks at 0 continue but send no syncs.
        /// </summary>
        private void HandleCountdownTimerElapsed(object sender, ElapsedEventArgs e)
        {
            bool countDownTimerElapsed = false;
            lock (countDownTimerLock)
            {
                if (countDownTimer > 0)
                {
                    --countDownTimer;
                }
                else
                {
                    countDownTimerElapsed = true;
                }
            }

            int min, sec;
            ExtractTimeRemaining(out min, out sec);
            try
            {
                //To keep the locks as quick as possible, lock it separately for each update
                lock (countDownTimerLock)
                {
                    if (!currentTimer.ShouldSync && !countDownTimerElapsed)
                    {
                        //Only sync every 10 seconds.
                        currentTimer.ShouldSync = ((sec % 10) == 0);
                    }

                    currentTimer.MinutesRemaining = min;
                    currentTimer.SecondsRemaining = sec;

                    if (currentTimer.ShouldSync && timerSyncEventHandler != null)
                    {
                        timerSyncEventHandler(currentTimer);
                    }

                    currentTimer.ShouldSync = false;
                }
            }
            catch (Exception ex)
            {
                log.Error("Error updating Views", ex);
            }
        }

        /// <summary>
        /// Restores the countdown to the setting and pushes with ticking off; with setting 90 and
        /// countdown 12, the result is 1:30, stopped.
        /// </summary>
        private void ResetCountDownTimer()
        {
            lock (countDownTimerLock)
            {
                countDownTimer = timerSetting;
            }
            PushTimerUpdates(false);
        }

        /// <summary>
        /// Integer split of the countdown: 125 seconds gives 2 minutes and 5 seconds.
        /// </summary>
        private void ExtractTimeRemaining(out int min, out int sec)
        {
            lock (countDownTimerLock)
            {
                min = countDownTimer / 60;
                sec = countDownTimer % 60;
            }
        }

        /// <summary>
        /// Starts no thread of its own. It copies the setting into the countdown through
        /// SetCountDownTimer, which enables ticking only when the timer is enabled and a question
        /// is running.
        /// </summary>
        private void StartCountDownTimerThread()
        {
            int countdownSecondsLeft = 0;
            lock (countDownTimerLock)
            {
                countdownSecondsLeft = timerSetting;
            }
            SetCountDownTimer(countdownSecondsLeft);
        }

        /// <summary>
        /// Writes timerValue directly, without the clamping of the CountDownTimer setter, and
        /// pushes on every call, even when the value is unchanged.
        /// </summary>
        private void SetCountDownTimer(int timerValue)
        {
            bool enabled = false;
            lock (countDownTimerLock)
            {
                countDownTimer = timerValue;
                enabled = timerEnabled;
            }
            PushTimerUpdates(enabled && IsQuestionStarted);
        }

        /// <summary>
        /// Re-sends the current time with the enabled flag from the previous push, so it neither
        /// starts nor stops ticking.
        /// </summary>
        private void PushTimerUpdates()
        {
            bool enabled = false;
            lock (resultLock)
            {
                enabled = currentTimer.Enabled;
            }
            PushTimerUpdates(enabled);
        }

        /// <summary>
        /// Central push. It sets the tick timer's Enabled, then forces a sync so every subscriber
        /// gets the current minutes, seconds and enabled flag at once. Subscribers are invoked
        /// while countDownTimerLock is held, and ShouldSync is cleared afterwards so the next tick
        /// decides by its own 10-second rule.
        /// </summary>
        private void PushTimerUpdates(bool enabled)
        {
            log.Debug("Enable Countdown Timer Thread: " + enabled);
            if (countDownTimerThread != null)
            {
                countDownTimerThread.Enabled = enabled;
            }
            int min, sec;
            ExtractTimeRemaining(out min, out sec);
            lock (countDownTimerLock)
            {
                currentTimer.Enabled = enabled;
                currentTimer.ShouldSync = true;
                currentTimer.MinutesRemaining = min;
                currentTimer.SecondsRemaining = sec;
                if (timerSyncEventHandler != null)
                {
                    //Should be a quick operation
                    timerSyncEventHandler(currentTimer);
                }
                currentTimer.ShouldSync = false;
            }
        }

        private void HandlePresenterChanged(object presenter)
        {
            PushTimerUpdates();
        }
        #endregion

        #endregion

        #region Roster

        /// <summary>
        /// Clears joins, the question count and pad IDs, and restores the countdown to the setting
        /// with ticking off. It does not clear the latest join and response lists. Virtual, so
        /// subclasses can reset more.
        /// </summary>
        protected virtual void ResetSession()
        {
            padIdStudentJoinMap.Clear();
            questionCount = 0;
            ResetCountDownTimer();
            ClearAvailablePadIds();
        }

        /// <summary>
        /// Records the student both in the batch for the next view update and in the pad map,
        /// replacing any student already on that pad, then wakes the view thread.
        /// </summary>
        private void AddStudentJoin(ITeachingSessionStudent student)
        {
            lock(resultLock)
            {
                LatestStudentJoins.Add(student);

                if (padIdStudentJoinMap.ContainsKey(student.PadId))
                {
                    padIdStudentJoinMap[student.PadId] = student;
                }
                else
                {
                    padIdStudentJoinMap.Add(student.PadId, student);
                }
                
                hasChanged = true;
                Monitor.Pulse(resultLock);
            }
        }

        /// <summary>
        /// Hook called while resultLock is held, after a student is removed from the pad map; it
        /// does nothing here.
        /// </summary>
        protected virtual void HandleStudentUnjoined(Guid teachingSessionStudentId)
        {
        }

        /// <summary>
        /// Linear search by session student id. The dictionary is modified and the loop is left at
        /// once, so the enumerator is not used after the change. An unknown id changes nothing and
        /// sends no pulse.
        /// </summary>
        private void RemoveStudentJoin(Guid teachingSessionStudentId)
        {
            lock (resultLock)
            {
                foreach (KeyValuePair<int, ITeachingSessionStudent> kvp in padIdStudentJoinMap)
                {
                    if (kvp.Value.Id == teachingSessionStudentId)
                    {
                        padIdStudentJoinMap.Remove(kvp.Key);
                        hasChanged = true;
                        HandleStudentUnjoined(kvp.Value.Id);
                        Monitor.Pulse(resultLock);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Removes by pad ID. The student's id is read before removal so the hook still receives
        /// it.
        /// </summary>
        private void RemoveStudentJoin(int padId)
        {
            lock (resultLock)
            {
                if (padIdStudentJoinMap.ContainsKey(padId))
                {
                    Guid teachingSessionStudentId = padIdStudentJoinMap[padId].Id;
                    padIdStudentJoinMap.Remove(padId);
                    hasChanged = true;
                    HandleStudentUnjoined(teachingSessionStudentId);
                    Monitor.Pulse(resultLock);
                }
            }
        }

        /// <summary>
        /// Counts under resultLock. The view thread reads this while already holding that lock,
        /// which Monitor allows because its locks are reentrant.
        /// </summary>
        private int TotalJoined
        {
            get
            {
                int count;
                lock (resultLock)
                {
                    count = padIdStudentJoinMap.Count;
                }
                return count;
            }
        }

        #region Join

        /// <summary>
        /// Looks up an existing session student by join id. If none is found, it creates an
        /// anonymous one when a pad ID is free, or fails with SessionFull. Success is set only when
        /// a student results; the join is then recorded for the view thread and sent to listeners
        /// at once.
        /// </summary>
        public virtual JoinResult JoinSession(IJoin j)
        {
            JoinResult joinResult = new JoinResult();

            joinResult.SessionStudent = FindSessionStudent(j.JoinId);

            // If the student doesn't exist...
            if (joinResult.SessionStudent == null)
            {
                // Create an unknown session student
                if (AreAnyPadIDsAvailable())
                {
                    joinResult = AddAnonymousSessionStudent(j);
                }
                else
                {
                    joinResult.Failure = JoinFailure.SessionFull;
                }
            }

            // Add the student if we have been successful
            if (joinResult.SessionStudent != null)
            {
                AddStudentJoin(joinResult.SessionStudent);
                SendLatestJoinsToMainRIA(joinResult.SessionStudent);
                joinResult.Success = true;
            }

            return joinResult;
        }

        /// <summary>
        /// Sends just this one student as a LatestJoinsVotesMessage, marked self-paced while a test
        /// runs. Unlike the roster, it leaves StudentId unset.
        /// </summary>
        private void SendLatestJoinsToMainRIA(ITeachingSessionStudent sessionStudent)
        {
            LatestJoinsVotesMessage msg = new LatestJoinsVotesMessage();
            msg.IsSelfPaced = IsTestStarted;
            msg.SessionStudents = new List<SessionStudent>();

            SessionStudent tempStudent = new SessionStudent();
            tempStudent.PadId = sessionStudent.PadId;
            tempStudent.DeviceId = sessionStudent.DeviceId;

            if (sessionStudent.IsStudentAnonymous)
            {
                tempStudent.FirstName = sessionStudent.StudentNameForSession;
            }
            else
            {
                tempStudent.FirstName = sessionStudent.Student.FirstName;
                tempStudent.LastName = sessionStudent.Student.LastName;
            }

            msg.SessionStudents.Add(tempStudent);

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(msg);
        }

        /// <summary>
        /// Needs Init to have set Preferences before the first join.
        /// </summary>
        public virtual ITeachingSessionStudent FindSessionStudent(string joinId)
        {
            ITeachingSessionStudent existingTeachingSessionStudent = null;

            // Lookup depends on the join style. StickerId (the pad id) accepts only numeric text; DeviceStudentId
            // tries the device id first and then the student id; any other style uses the student
            // id.
            if(Preferences.JoinStyle == JoinStyle.StickerId)
            {
                existingTeachingSessionStudent = FindByPadId(joinId);
            }
            else if(Preferences.JoinStyle == JoinStyle.DeviceStudentId)
            {
                existingTeachingSessionStudent = FindByDeviceId(joinId);
            }
            else
            {
                existingTeachingSessionStudent = FindByStudentId(joinId);
            }

            return existingTeachingSessionStudent;
        }

        public JoinResult AddAnonymousSessionStudent(IJoin j)
        {
            return sessionDataManager.AddAnonymousSessionStudent(j);
        }

        /// <summary>
        /// Non-numeric text such as "A1" returns null without a lookup.
        /// </summary>
        private ITeachingSessionStudent FindByPadId(string joinId)
        {
            ITeachingSessionStudent student = null;

            int padID;

            if (int.TryParse(joinId, out padID))
            {
                student = sessionDataManager.FindSessionStudent(padID);
            }

            return student;
        }

        private ITeachingSessionStudent FindByDeviceId(string studentId)
        {
            ITeachingSessionStudent foundStudent = sessionDataManager.FindSessionStudentByDeviceId(studentId);

            // If we didn't find a student as a device ID, try by student ID
            if(foundStudent == null)
            {
                foundStudent = sessionDataManager.FindSessionStudent(studentId);
            }

            return foundStudent;
        }

        private ITeachingSessionStudent FindByStudentId(string studentId)
        {
            return  sessionDataManager.FindSessionStudent(studentId);
        }

        /// <summary>
        /// True once the joined count reaches the license's per-session device limit, for example
        /// 30 joined with a limit of 30.
        /// </summary>
        public bool IsMaxConnectedDevicesReached()
        {
            bool result = false;
            lock(resultLock)
            {
                result = padIdStudentJoinMap.Count >= ApplicationContainer.Instance.ResolveConcrete<ILicenseManager>().MaxConnectedSrsDevicesPerSession;
            }
            return result;
        }

        /// <summary>
        /// Returns the first free ID without removing it; callers remove it with
        /// RemoveAvailablePadID once it is used. -1 means none are free, and right after a reset
        /// the first call returns 1.
        /// </summary>
        public int GetNextAvailableAnonymousPadID()
        {
            int padID = -1;
            if (availablePadIds.Count > 0)
            {
                padID = availablePadIds.ElementAt(0);
            }

            return padID;
        }

        public bool AreAnyPadIDsAvailable()
        {
            return availablePadIds.Count > 0;
        }

        /// <summary>
        /// Removing an ID that is not in the list changes nothing.
        /// </summary>
        public void RemoveAvailablePadID(int padID)
        {
            availablePadIds.Remove(padID);
        }

        /// <summary>
        /// Replaces the list rather than clearing it, filling 1 to 99 in ascending order.
        /// </summary>
        private void ClearAvailablePadIds()
        {
            availablePadIds = new List<int>(MAX_PAD_IDS);
            for (int id = 1; id < MAX_PAD_IDS; ++id)
            {
                availablePadIds.Add(id);
            }
        }

        #endregion // Join

        #endregion // Roster
    }
}
