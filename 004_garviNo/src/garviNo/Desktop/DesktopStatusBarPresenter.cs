/*
 * Keeps a desktop device's status bar in step with the class session. One StatusBarViewState holds
 * the joined clicker count, connected tablet count, join-code channel, countdown timer, colour and
 * tag badge. Handlers registered in the constructor stay for the presenter's life, while the
 * button, tagged-question and update-request handlers exist only between Activate and Deactivate.
 * Handlers change the state and call UpdateView, which sends it to the view only when HasChanged
 * is set. End Class, shutdown and the start of a self-paced test clear doStatusUpdate; Activate
 * and the end of a self-paced test set it again. Timer syncs are also forwarded as
 * TimerUpdateMessage to the main destination and to local presenters.
 */
using Lightwave.Core;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Cornerstone.Configuration;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Desktop.Messages;
using garviNo.Desktop.SRS;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Messaging;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    public class DesktopStatusBarPresenter : StatusBarPresenterBase
    {
        #region Constructors

        /// <summary>
        /// The tablet count is seeded from the multi-user session, so the first update already
        /// shows connected tablets.
        /// </summary>
        public DesktopStatusBarPresenter(IStatusBarView statusBarView, Device.IDeviceTransceiver deviceMessenger) :
            base(statusBarView, deviceMessenger)
        {
            statusViewState = new StatusBarViewState
            {
                TabletCount = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>().NumberOfConnectedStudentDevices
            };
            multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<ShuttingdownMessage>(HandleShuttingDownMessage);
            messageRouter.AddHandler<StudentDeviceConnectionMessage>(HandleStudentDeviceConnectionMessage);
            messageRouter.AddHandler<ShowTagBadgeMessage>(HandleShowTagBadgeMessage);
            messageRouter.AddHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            messageRouter.AddHandler<EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
            messageRouter.AddHandler<Device.DeviceConnectionMessage>(HandleDeviceConnectionMessage);
            messageRouter.AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            // The timer-sync event is added here and removed in Dispose. It is also removed and
            // added again around a self-paced test.
            sessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            sessionController.OnTimerSync += HandleTimerSync;
        }



        #endregion

        #region Constants/Fields

        private static ILog log =
            ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopStatusBarPresenter));

        /// <summary>
        /// The whole state sent to the view. ResetStatusBarViewState replaces it with a new
        /// instance instead of clearing its fields.
        /// </summary>
        private StatusBarViewState statusViewState;
        /// <summary>
        /// When false, the view-update, timer-sync, tag-badge and device-connection handlers do
        /// nothing. The other handlers still update the view.
        /// </summary>
        private bool doStatusUpdate;
        private IMultiUserSession multiUserSession;
        private ISrsSessionController sessionController;

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Activation forces a full send: setting HasChanged makes UpdateView push the state even
        /// if nothing changed since the last send.
        /// </summary>
        public override void Activate()
        {
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickMessage);
            messageRouter.AddHandler<TaggedQuestionStartedMessage>(HandleTaggedQuestionStartedMessage);
            messageRouter.AddHandler<RequestStatusBarUpdateDeviceMessage>(HandleRequestStatusBarUpdateMessage);
            doStatusUpdate = true;
            statusViewState.HasChanged = true;
            // Joins while no device was connected were not counted.
            statusViewState.ClickerCount = sessionController.NumberOfJoinedStudents;
            int joinCode;

            // Only the first join code is used, and only when it parses as an integer; otherwise
            // the previous channel value is kept.
            if (sessionController.JoinCodes.Count > 0 &&
                int.TryParse(sessionController.JoinCodes[0], out joinCode))
            {
                statusViewState.Channel = joinCode;
            }

            UpdateView();
        }

        /// <summary>
        /// Removes the constructor's handlers and timer event, then calls Deactivate so the
        /// handlers added at activation are removed too.
        /// </summary>
        public override void Dispose()
        {
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.RemoveHandler<ShuttingdownMessage>(HandleShuttingDownMessage);
            messageRouter.RemoveHandler<StudentDeviceConnectionMessage>(HandleStudentDeviceConnectionMessage);
            messageRouter.RemoveHandler<ShowTagBadgeMessage>(HandleShowTagBadgeMessage);
            messageRouter.RemoveHandler<SelfPacedTestStateChangeMessage>(HandleSelfPacedTestStateChangeMessage);
            messageRouter.RemoveHandler<EndSelfPacedTestCompleteMessage>(HandleEndSelfPacedTestCompleteMessage);
            messageRouter.RemoveHandler<Device.DeviceConnectionMessage>(HandleDeviceConnectionMessage);
            messageRouter.RemoveHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            sessionController.OnTimerSync -= HandleTimerSync;
            Deactivate();
            base.Dispose();
        }

        /// <summary>
        /// Undoes only what Activate registered; the constructor's handlers stay until Dispose.
        /// </summary>
        public override void Deactivate()
        {
            var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickMessage);
            messageRouter.RemoveHandler<TaggedQuestionStartedMessage>(HandleTaggedQuestionStartedMessage);
            messageRouter.RemoveHandler<RequestStatusBarUpdateDeviceMessage>(HandleRequestStatusBarUpdateMessage);
        }

        #endregion

        #region EventHandlers

        private void HandleStudentDeviceConnectionMessage(StudentDeviceConnectionMessage msg)
        {
            // The tablet count is read from the session, not from the message.
            statusViewState.TabletCount = multiUserSession.NumberOfConnectedStudentDevices;
            //regenerate current time because this may be sent after other that generated them
            statusViewState.Timer = GetCountDownTimer();
            UpdateView();
        }

        private void HandleSelfPacedTestStateChangeMessage(SelfPacedTestStateChangeMessage testStateChangeMessage)
        {
            // Only the Started state acts. The handler and event it removes come back when
            // EndSelfPacedTestCompleteMessage arrives. The timer update it sends splits
            // TimerSetting into minutes and seconds (for example, 90 gives 1 and 30) and marks the
            // timer as not running.
            if (testStateChangeMessage.State == SelfPacedTestStateChangeMessage.SessionState.Started)
            {
                log.Debug("Handle Self Paced Test Started");
                //stop status bar from updating
                doStatusUpdate = false;
                //stop listening for theese events because not choice but to wait for EndSelfPaced Event to start again
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().RemoveHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
                //Disable SRS element
                sessionController.OnTimerSync -= HandleTimerSync;
                statusViewState.Color = StatusColor.GrayIdle;
                EnableChannel();
                UpdateView();
                //propagate message to classroom status bars
                SendTimerUpdateMessage(false, sessionController.TimerSetting / 60, sessionController.TimerSetting % 60);
            }
        }

        /// <summary>
        /// Sends to the main destination through the message receiver and returns the message, so
        /// HandleTimerSync can route the same object locally. IsTimerOn comes from the controller's
        /// TimerEnabled, not from the arguments.
        /// </summary>
        private TimerUpdateMessage SendTimerUpdateMessage(bool enable, int minutes, int seconds)
        {
            var msg = new TimerUpdateMessage
                          {
                              MinutesRemaining = minutes,
                              SecondsRemaining = seconds,
                              IsTimerRunning = enable,
                              IsTimerOn = sessionController.TimerEnabled
                          };
            ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Messaging.IMessageReceiver>().SendMessage(MessageTransceiver.MainDestination, msg);
            log.Debug("sent TimerUpdateMessage, mins: " + msg.MinutesRemaining + " secs:" + msg.SecondsRemaining + " running:" + msg.IsTimerRunning + " on:" + sessionController.TimerEnabled);
            return msg;
        }

        /// <summary>
        /// Restores what the Started handler switched off: updates, the view-update handler and the
        /// timer-sync event. The view is not refreshed here; it changes with the next update
        /// message.
        /// </summary>
        private void HandleEndSelfPacedTestCompleteMessage(EndSelfPacedTestCompleteMessage endSelfPacedMessage)
        {
            log.Debug("Handle EndSelfPacedTestCompleteMessage");
            doStatusUpdate = true;
            //Now that the next test has started start listening again.
            ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Messaging.IMessageRouter>().AddHandler<ViewUpdateMessage>(HandleViewUpdateMessage);
            sessionController.OnTimerSync += HandleTimerSync;
        }

        /// <summary>
        /// Packs the countdown as minutes in the upper bits and seconds in the low eight bits. For
        /// example, 125 seconds give 2 and 5, so (2 &lt;&lt; 8) | 5 = 517.
        /// </summary>
        int GetCountDownTimer()
        {
            int countDownTimer = sessionController.CountDownTimer;
            return (countDownTimer / 60) << 8 | (countDownTimer % 60);
        }

        /// <summary>
        /// End Class from this device's classroom page blanks the bar and stops updates. Updates
        /// stay off until Activate or the end of a self-paced test sets doStatusUpdate again.
        /// </summary>
        private void HandleButtonClickMessage(ButtonClickDeviceMessage buttonMsg)
        {
            if (buttonMsg.DeviceId == DeviceMessenger.DeviceId)
            {
                if (buttonMsg.PageId == PageId.Classroom && buttonMsg.ButtonId == ControlId.Classroom.EndClass)
                {
                    log.Debug("Handling End Class, attempting to update the status bar.");
                    doStatusUpdate = false;
                    // Reset comes before UpdateView because the fresh state has HasChanged set,
                    // which makes the blank bar go out.
                    ResetStatusBarViewState();
                    UpdateView();
                    var timerUpdateMessage = new TimerUpdateMessage {IsTimerRunning = false};
                    // all required updates will be generated as response to the timer update message
                    ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Messaging.IMessageReceiver>().SendMessage(MessageTransceiver.MainDestination, timerUpdateMessage);
                }
            }
        }

        /// <summary>
        /// Same blanking as End Class but with no timer message, and updates stay off afterwards.
        /// </summary>
        private void HandleShuttingDownMessage(ShuttingdownMessage shuttingdown)
        {
            log.Debug("Handling software shutdown, attempting to update the status bar.");
            doStatusUpdate = false;
            ResetStatusBarViewState();
            UpdateView();
        }

        private void HandleViewUpdateMessage(ViewUpdateMessage msg)
        {
            // Acts only when the joined total actually differs, so a repeated count sends nothing
            // to the view.
            if (doStatusUpdate && statusViewState.ClickerCount != msg.TotalJoined)
            {
                statusViewState.ClickerCount = msg.TotalJoined;
                statusViewState.Timer = GetCountDownTimer();
                UpdateView();
            }
        }

        private void HandleTimerSync(ICountDownTimer countDownTimer)
        {
            // Syncs are skipped when updates are off, when the timer is null, or when ShouldSync
            // is false.
            if (doStatusUpdate && countDownTimer != null && countDownTimer.ShouldSync)
            {
                // Green while a question is started, gray otherwise.
                statusViewState.Color = sessionController.IsQuestionStarted ? StatusColor.GreenReady : StatusColor.GrayIdle;
                statusViewState.IsCountingDown = countDownTimer.Enabled;

                // A running countdown shows the timer without the channel. A stopped one shows the
                // channel only when a channel number is known; otherwise the show flags keep their
                // previous values.
                if (countDownTimer.Enabled)
                {
                    EnableTimer();
                }
                else if (statusViewState.Channel > 0)
                {
                    EnableChannel();
                }

                // Same packing as GetCountDownTimer, with minutes shifted up eight bits and
                // seconds in the low byte; 3 minutes 7 seconds give 775.
                statusViewState.Timer = (countDownTimer.MinutesRemaining << 8 | countDownTimer.SecondsRemaining);
                statusViewState.TabletCount = multiUserSession.NumberOfConnectedStudentDevices;

                UpdateView();

                // The returned message is sent out first and then handed to the local router.
                TimerUpdateMessage timerMsg = SendTimerUpdateMessage(countDownTimer.Enabled, countDownTimer.MinutesRemaining, countDownTimer.SecondsRemaining);
                // send this message to other registered presenter
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(timerMsg);
            }
        }
        #endregion

        /// <summary>
        /// The tag type is always ConfirmPostPotential; only the visible flag comes from the
        /// message.
        /// </summary>
        private void HandleShowTagBadgeMessage(ShowTagBadgeMessage message)
        {
            if (doStatusUpdate)
            {
                statusViewState.ShowTag = message.Show;
                statusViewState.TagType = TagType.ConfirmPostPotential;
                statusViewState.Timer = GetCountDownTimer();
                UpdateView();
            }
        }

        #region Methods

        /// <summary>
        /// With no view nothing is sent and HasChanged stays set, so the pending state goes out on
        /// a later call once a view is present.
        /// </summary>
        private void UpdateView()
        {
            if (View != null)
            {
                if (statusViewState.HasChanged)
                {
                    View.SendStatusBarUpdate(statusViewState);
                    statusViewState.HasChanged = false;
                }
            }
        }

        /// <summary>
        /// Timer visible and channel hidden, used while a countdown runs.
        /// </summary>
        private void EnableTimer()
        {
            statusViewState.ShowTimer = true;
            statusViewState.ShowChannel = false;
        }

        /// <summary>
        /// Shows both the timer and the channel.
        /// </summary>
        private void EnableChannel()
        {
            statusViewState.ShowTimer = true;
            statusViewState.ShowChannel = true;
        }

        /// <summary>
        /// Drops counts, channel and flags by replacing the object. HasChanged is set so the next
        /// UpdateView sends the blank state.
        /// </summary>
        private void ResetStatusBarViewState()
        {
            statusViewState = new StatusBarViewState {HasChanged = true};
        }

        /// <summary>
        /// Hides the tag badge whatever the value of doStatusUpdate.
        /// </summary>
        private void HandleTaggedQuestionStartedMessage(TaggedQuestionStartedMessage message)
        {
            log.Debug("Handling tagged question engaged.");
            statusViewState.ShowTag = false;
            //regenerate current time because this may be sent after other that generated them.
            statusViewState.Timer = GetCountDownTimer();
            UpdateView();
        }

        private void HandleDeviceConnectionMessage(Device.DeviceConnectionMessage message)
        {
            if (doStatusUpdate)
            {
                // Only synchronous and asynchronous device subtypes affect the bar; other subtypes
                // leave it untouched.
                if (message.DeviceSubType == Device.DeviceSubType.Synchronous ||
                    message.DeviceSubType == Device.DeviceSubType.Asynchronous)
                {
                    // A numeric first join code sets the channel and shows it, and a non-numeric
                    // first code leaves channel and flags as they were. With no join codes the
                    // channel is cleared and hidden, and the timer is hidden too unless a
                    // countdown is running.
                    if (sessionController.JoinCodes.Count > 0)
                    {
                        int joinCode;

                        if (int.TryParse(sessionController.JoinCodes[0], out joinCode))
                        {
                            statusViewState.Channel = joinCode;
                            if (!statusViewState.IsCountingDown)
                            {
                                statusViewState.ShowTimer = true;
                                statusViewState.ShowChannel = true;
                            }
                        }
                    }
                    else
                    {
                        statusViewState.Channel = 0;
                        if (!statusViewState.IsCountingDown)
                        {
                            statusViewState.ShowTimer = false;
                        }
                        statusViewState.ShowChannel = false;
                    }

                    statusViewState.Timer = GetCountDownTimer();
                    UpdateView();
                }
            }
        }

        /// <summary>
        /// Only acts on requests from this device. Setting HasChanged forces a resend of the
        /// current state even if nothing in it changed.
        /// </summary>
        private void HandleRequestStatusBarUpdateMessage(RequestStatusBarUpdateDeviceMessage message)
        {
            if (message.DeviceId == DeviceMessenger.DeviceId)
            {
                statusViewState.HasChanged = true;
                //regenerate current time because this may be sent after other that generated them.
                statusViewState.Timer = GetCountDownTimer();
                UpdateView();
            }
        }
        #endregion
    }
}
