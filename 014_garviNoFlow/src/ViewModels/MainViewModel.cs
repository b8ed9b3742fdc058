/*
 * Drives the main page: it holds the text, flags and popup state that the page binds to, and
 * reacts to messages on the shared messageRouter. The constructor registers every handler, seeds
 * the channel list and starts on the home page, and the Set…Page methods then keep exactly one of
 * nine page flags true. Most handlers either show a popup by filling PopUpViewModel and setting
 * ShowAlert, or hide it by clearing both. Session data such as participants, status and
 * capabilities is read from the SessionController resolved through ApplicationContainer, and some
 * state lives in static FlowBaseConfig fields shared with other code. Opening the touch mode or
 * test window detaches a group of handlers, and closing it attaches them again and returns to the
 * home page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Resources;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Properties;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using FlowDomainDTO;
using System.Diagnostics;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    ///   The viewmodel that the user will see when the application first loads. Binds directly to the MainPage.html
    /// </summary>
    public class MainViewModel : FlowViewModel
    {
        /// <summary>
        ///   Needs to be marked static readonly. Necessary for use in the viewmodel.
        /// </summary>
        private static readonly ILog Log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (MainViewModel));

        #region Fields Propierties
        public QuestionLaunchTouchViewModel questionLaunchTouchViewModel;

        public OptionsViewModel OptionsViewModel { get; set; }
        /// <summary>
        /// Created in the constructor. HandleQuestionSendAllDevicesMessage enables its handlers and
        /// HandleQuestionEndMessage disables them, so from this class it listens only between a
        /// question being sent and that question ending.
        /// </summary>
        public QuestionLaunchViewModel questionLaunchViewModel;
        /// <summary>
        /// There is one question view model per question type, created with this object and reused
        /// for every launch. The Set…Question methods pick one of them and record it in
        /// currentImpromptuQuestionViewModel.
        /// </summary>
        public MCQuestionViewModel mcQuestionViewModel = new MCQuestionViewModel();
        public TfQuestionViewModel tfQuestionViewModel = new TfQuestionViewModel();
        public MaQuestionViewModel maQuestionViewModel = new MaQuestionViewModel();
        public StQuestionViewModel stQuestionViewModel = new StQuestionViewModel();
        public NQuestionViewModel nQuestionViewModel = new NQuestionViewModel();
        /// <summary>
        /// Null until a Set…Question method has run. ImpromptuStartQuestionFullScreen and
        /// ImpromptuStartQuestionPartialScreen call StartQuestion on it without checking, so one of
        /// those setters must run first.
        /// </summary>
        public QuestionViewModel currentImpromptuQuestionViewModel;
        public CRQuestionViewModel crQuestionViewModel = new CRQuestionViewModel();
        public bool show = false;
        public Dictionary<string, int> questionTimes = new Dictionary<string, int>();

        string mainWaitPlease;
        /// <summary>
        /// Backing field for IsMainBlock. It follows FlowBaseConfig.OperationInProcess and, while
        /// no operation is in process, the visibility of modal windows.
        /// </summary>
        private bool _IsMainBlock = false;
        /// <summary>
        /// Participant count copied from SessionController. OpenQuestionLaunch and
        /// refreshNumParticipants treat any value above zero as enough to launch a question.
        /// </summary>
        private int _numParticipants = 0;
        /// <summary>
        /// Mirror of FlowBaseConfig.TeacherAtention. BlockTeacherAttention flips it and writes it
        /// back, and setAtentionTeacher copies the shared value in here.
        /// </summary>
        private bool blockSession = false;
        /// <summary>
        /// Written by both ApplyLicenseRestrictions and ApplyCapabilitiesRestrictions.
        /// SetCOQuestion returns early while it is true.
        /// </summary>
        private bool _constructedQuestionDisabled = false;

        /// <summary>
        /// Each of the three Disable flags is the negation of a SessionController capability.
        /// ApplyCapabilitiesRestrictions writes them, and the matching Set…Question method checks
        /// its flag before it switches page.
        /// </summary>
        private bool _DisableMa = false;

        private bool _DisableShortext = false;

        private bool _DisableNumeric = false;
        private string _OpenUsersManagementLabel;
        private string _OpenSessionManagementLabel;

        public bool IsMainBlock
        {
            get { return this._IsMainBlock; }
            set { SetProperty(ref this._IsMainBlock, value); }
        }

        /// <summary>
        /// Holds the id from the last VpadSessionInfoMessage, or "---" when that id was null or
        /// empty.
        /// </summary>
        public string SessionId { get; set; }

        public string Channel { get; set; }

        public int NumParticipants
        {
            get { return this._numParticipants; }
            set { SetProperty(ref this._numParticipants, value); }
        }

        public bool BlockSession
        {
            get { return this.blockSession; }
            set { SetProperty(ref this.blockSession, value); }
        }

        public bool ConstructedQuestionDisabled
        {
            get { return this._constructedQuestionDisabled; }
            set { SetProperty(ref this._constructedQuestionDisabled, value); }
        }

        public bool DisableMa
        {
            get { return this._DisableMa; }
            set { SetProperty(ref this._DisableMa, value); }
        }

        public bool DisableShortext
        {
            get { return this._DisableShortext; }
            set { SetProperty(ref this._DisableShortext, value); }
        }

        public bool DisableNumeric
        {
            get { return this._DisableNumeric; }
            set { SetProperty(ref this._DisableNumeric, value); }
        }

        /// <summary>
        /// The string properties from here on are display text. Most of them are filled by
        /// ChangeStringsLocalization through rm.GetString lookups.
        /// </summary>
        public string OpenUsersManagementLabel
        {
            get { return this._OpenUsersManagementLabel; }
            set { SetProperty(ref this._OpenUsersManagementLabel, value); }
        }

        public string OpenSessionManagementLabel
        {
            get { return this._OpenSessionManagementLabel; }
            set { SetProperty(ref this._OpenSessionManagementLabel, value); }
        }

        public string MainWaitPlease
        {
            get { return mainWaitPlease; }
            set { SetProperty(ref mainWaitPlease, value); }
        }

        string mainTrueFalse;
        public string MainTrueFalse
        {
            get { return mainTrueFalse; }
            set { SetProperty(ref mainTrueFalse, value); }
        }

        string mainMC;
        public string MainMC
        {
            get { return mainMC; }
            set { SetProperty(ref mainMC, value); }
        }

        string mainMA;
        public string MainMA
        {
            get { return mainMA; }
            set { SetProperty(ref mainMA, value); }
        }

        string mainNu;
        public string MainNU
        {
            get { return mainNu; }
            set { SetProperty(ref mainNu, value); }
        }

        string mainST;
        public string MainST
        {
            get { return mainST; }
            set { SetProperty(ref mainST, value); }
        }

        string mainCO;
        public string MainCO
        {
            get { return mainCO; }
            set { SetProperty(ref mainCO, value); }
        }

        private string _VpadSessionLabel;

        public string VpadSessionLabel
        {
            get { return _VpadSessionLabel; }
            set { SetProperty(ref _VpadSessionLabel, value); }
        }

        string textMainQuestionType;

        public string TextMainQuestionType
        {
            get { return textMainQuestionType; }
            set { SetProperty(ref textMainQuestionType, value); }
        }

        string textNewQuestion;

        public string TextNewQuestion
        {
            get { return textNewQuestion; }
            set { SetProperty(ref textNewQuestion, value); }
        }

        string textManageParticipants;

        public string TextManageParticipants
        {
            get { return textManageParticipants; }
            set { SetProperty(ref textManageParticipants, value); }
        }

        string textMainParticipants;

        public string TextMainParticipants
        {
            get { return textMainParticipants; }
            set { SetProperty(ref textMainParticipants, value); }
        }

        private string _DmChannelLabel;

        public string DmChannelLabel
        {
            get { return _DmChannelLabel; }
            set { SetProperty(ref _DmChannelLabel, value); }
        }

        /// <summary>
        /// Class list for the new-question button. refreshNumParticipants chooses "mainButton
        /// questionB" when there are participants and "mainButton questionBdisabled" otherwise.
        /// </summary>
        string areParticipants = "mainButton questionBdisabled";
        public string AreParticipants
        {
            get { return areParticipants; }
            set { SetProperty(ref areParticipants, value); }
        }

        private string _ScreenShotSelected = "screenCapture";

        public string ScreenShotSelected
        {
            get { return _ScreenShotSelected; }
            set { SetProperty(ref _ScreenShotSelected, value); }
        }

        private string _ListenTeacherTooltip;

        public string ListenTeacherTooltip
        {
            get { return _ListenTeacherTooltip; }
            set { SetProperty(ref _ListenTeacherTooltip, value); }
        }

        private string _TouchModeTooltip;

        public string TouchModeTooltip
        {
            get { return _TouchModeTooltip; }
            set { SetProperty(ref _TouchModeTooltip, value); }
        }

        private string _NotificationsTooltip;

        public string NotificationsTooltip
        {
            get { return _NotificationsTooltip; }
            set { SetProperty(ref _NotificationsTooltip, value); }
        }

        /// <summary>
        /// True when HandleRiseHandMessage counts at least one raise-hand notification in the
        /// session history.
        /// </summary>
        private bool _AreRiseHandNotifications;

        public bool AreRiseHandNotifications
        {
            get { return _AreRiseHandNotifications; }
            set { SetProperty(ref _AreRiseHandNotifications, value); }
        }

        /// <summary>
        /// The same raise-hand count as text, for example "2" for two notifications.
        /// </summary>
        private string _numOfRiseHand;

        public string numOfRiseHand
        {
            get { return _numOfRiseHand; }
            set { SetProperty(ref _numOfRiseHand, value); }
        }

        private string _fullScreenShotText;

        public string FullScreenShotText
        {
            get { return _fullScreenShotText; }
            set { SetProperty(ref _fullScreenShotText, value); }
        }

        private string _partialScreenShotText;

        public string PartialScreenShotText
        {
            get { return _partialScreenShotText; }
            set { SetProperty(ref _partialScreenShotText, value); }
        }

        /// <summary>
        /// First of nine page flags. Each Set…Page method below writes all nine, so exactly one is
        /// true after any of them runs.
        /// </summary>
        private bool _showHomePage;

        public bool ShowHomePage
        {
            get { return _showHomePage; }
            set { SetProperty(ref _showHomePage, value); }
        }

        private bool _questionLaunchPage;

        public bool QuestionLaunchPage
        {
            get { return _questionLaunchPage; }
            set { SetProperty(ref _questionLaunchPage, value); }
        }

        private bool _questionLaunchingPage;

        public bool QuestionLaunchingPage
        {
            get { return _questionLaunchingPage; }
            set { SetProperty(ref _questionLaunchingPage, value); }
        }

        private bool _tfPage;

        public bool TfPage
        {
            get { return _tfPage; }
            set { SetProperty(ref _tfPage, value); }
        }

        private bool _mcPage;

        public bool McPage
        {
            get { return _mcPage; }
            set { SetProperty(ref _mcPage, value); }
        }

        private bool _maPage;

        public bool MaPage
        {
            get { return _maPage; }
            set { SetProperty(ref _maPage, value); }
        }

        private bool _stPage;

        public bool StPage
        {
            get { return _stPage; }
            set { SetProperty(ref _stPage, value); }
        }

        private bool _nuPage;

        public bool NuPage
        {
            get { return _nuPage; }
            set { SetProperty(ref _nuPage, value); }
        }

        private bool _coPage;

        public bool CoPage
        {
            get { return _coPage; }
            set { SetProperty(ref _coPage, value); }
        }

        private string _optionsTootlTipText;

        public string OptionsTootlTipText
        {
            get { return _optionsTootlTipText; }
            set { SetProperty(ref _optionsTootlTipText, value); }
        }

        /// <summary>
        /// Channel and device pairs shown on the page. An entry whose Value is empty is a
        /// placeholder, either the no-channel text or the searching text, and
        /// ChangeStringsLocalization relies on that to retranslate it. The constructor assigns the
        /// list before anything reads it, because locking a null reference throws.
        /// </summary>
        private List<KeyValuePair<String, String>> _ChannelsDevices;

        /// <summary>
        /// This getter is an iterator. The lock is taken on the first MoveNext rather than when the
        /// getter is called, and it is held until enumeration finishes or the enumerator is
        /// disposed, so a consumer that stops early should dispose the enumerator.
        /// </summary>
        public IEnumerable<KeyValuePair<String, String>> ChannelsDevices
        {
            get
            {
                lock (_ChannelsDevices)
                {
                    foreach (KeyValuePair<String, String> elem in _ChannelsDevices)
                    {
                        yield return elem;
                    }
                }
            }
        }
        #endregion


        #region Ctor and messageHandlers
        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        public MainViewModel()
        {
            // Attach Events
            messageRouter.AddHandler<VpadSessionInfoMessage>(HandleVpadSessionInfoMessage);
            // All handlers are registered here, including the thirteen that EnableHandlers and
            // DisableHandlers later toggle. This class never removes the others, such as those for
            // participants, channels, raise hands and touch mode window events.
            messageRouter.AddHandler<DmSessionInfoMessage>(HandleDmSessionInfoMessage);
            messageRouter.AddHandler<QuestionEndMessage>(HandleQuestionEndMessage);
            messageRouter.AddHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
            messageRouter.AddHandler<SetHomeWorkDefinitionInfoMessage>(HandleSetHomeWorkDefinitionInfoMessage);
            messageRouter.AddHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.AddHandler<GotoPageWindowsSendingMessage>(HandleGotoPageWindowsSendingMessage);
            messageRouter.AddHandler<OpenClosePopPupSpinnerLoadingTestMessage>(HandleOpenClosePopPupSpinnerLoadingTestMessage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.AddHandler<LoadSessionQuestionMessage>(HandleLoadSessionQuestionMessage);
            messageRouter.AddHandler<AdviceSessionSavedOKMessage>(HandleAdviceSessionSavedOKMessage);
            messageRouter.AddHandler<LoadsessionAndRefreshParticipantsListMessage>(HandleLoadsessionAndRefreshParticipantsListMessage);
            messageRouter.AddHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.AddHandler<EventWindowsTagEditorMessage>(HandleEventWindowsTagEditorMessage);
            messageRouter.AddHandler<ShowHomeworkLimitAdviceMessage>(HandleShowHomeworkLimitAdviceMessageHandler);
            messageRouter.AddHandler<SetCapabilitiesRestrictionsByDeviceMessage>(HandleSetCapabilitiesRestrictionsByDeviceMessage);
            messageRouter.AddHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.AddHandler<TryCloseApplicationMessage>(HandleTryCloseApplicationMessage);
            messageRouter.AddHandler<EventWindowOpenTouchModeMessage>(HandleEventWindowOpenTouchModeMessage);
            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.AddHandler<ImpromptuQuestionStartCanceled>(HandleImpromptuQuestionStartCanceled);
            messageRouter.AddHandler<IsOperationInProcessMessage>(HandleOperationIsProcessMessage);
            messageRouter.AddHandler<ModalWindowsIsShowingMessage>(HandleModalWindowsIsShowing);
            messageRouter.AddHandler<RiseHandMessage>(HandleRiseHandMessage);
            messageRouter.AddHandler<EventWindowsTestMessage>(HandleEventWindowsTestMessage);
            // The session is read once here to get the starting participant count. Later changes
            // arrive through ParticipantsUpdatedMessage and
            // LoadsessionAndRefreshParticipantsListMessage.
            var ses = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            SetHomePage();
            // The count is seeded from GetNumberOfParticipants, but the next line still sets
            // AreParticipants to the disabled class whatever the count is. The button class
            // follows the count only once refreshNumParticipants runs.
            NumParticipants = ses.GetNumberOfParticipants();
            AreParticipants = "mainButton questionBdisabled";
            // The seed entry has an empty Value, which marks it as a placeholder for
            // ChangeStringsLocalization and HandleDmSessionInfoMessage to replace.
            _ChannelsDevices = new List<KeyValuePair<String, String>>();
            _ChannelsDevices.Add(new KeyValuePair<String, String>(rm.GetString("mainvm_dm_no_channel"), string.Empty));
            // PopUpViewModel is created here, after handler registration. Handlers that write to
            // it without a null check rely on this assignment having happened.
            questionLaunchViewModel = new QuestionLaunchViewModel();
            PopUpViewModel = new PopUpViewModel();
            OptionsViewModel = new OptionsViewModel();
        }

        /// <summary>
        /// Re-adds the thirteen handlers that DisableHandlers removes, in the same order.
        /// HandleEventWindowOpenTouchModeMessage uses the pair in alternation: Disable when the
        /// touch mode window opens, Enable when it closes.
        /// </summary>
        private void EnableHandlers()
        {
            messageRouter.AddHandler<QuestionEndMessage>(HandleQuestionEndMessage);
            messageRouter.AddHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
            messageRouter.AddHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
            messageRouter.AddHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.AddHandler<GotoPageWindowsSendingMessage>(HandleGotoPageWindowsSendingMessage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.AddHandler<AdviceSessionSavedOKMessage>(HandleAdviceSessionSavedOKMessage);
            messageRouter.AddHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.AddHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.AddHandler<TryCloseApplicationMessage>(HandleTryCloseApplicationMessage);
            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.AddHandler<ImpromptuQuestionStartCanceled>(HandleImpromptuQuestionStartCanceled);
        }
        /// <summary>
        /// Detaches the question flow, popup, license, error and close-request handlers from this
        /// view. Participant, channel, raise-hand and window-event handlers stay attached.
        /// </summary>
        private void DisableHandlers()
        {
            messageRouter.RemoveHandler<QuestionEndMessage>(HandleQuestionEndMessage);
            messageRouter.RemoveHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
            messageRouter.RemoveHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
            messageRouter.RemoveHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.RemoveHandler<GotoPageWindowsSendingMessage>(HandleGotoPageWindowsSendingMessage);
            messageRouter.RemoveHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.RemoveHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.RemoveHandler<AdviceSessionSavedOKMessage>(HandleAdviceSessionSavedOKMessage);
            messageRouter.RemoveHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.RemoveHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.RemoveHandler<TryCloseApplicationMessage>(HandleTryCloseApplicationMessage);
            messageRouter.RemoveHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.RemoveHandler<ImpromptuQuestionStartCanceled>(HandleImpromptuQuestionStartCanceled);
        }

        /// <summary>
        /// Every Set…Page method writes all nine flags, turning one on and the rest off, so the
        /// bound page shows a single section. A new page flag has to be added to all nine methods.
        /// For example, SetMcPage after SetHomePage leaves McPage true and ShowHomePage false.
        /// </summary>
        public void SetHomePage()
        {
            ShowHomePage = true;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = false;
            McPage = false;
            StPage = false;
            NuPage = false;
            CoPage = false;
        }

        /// <summary>
        /// Reached from OpenQuestionLaunch, but only when NumParticipants is above zero.
        /// </summary>
        public void SetLaunchQuestionPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = true;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = false;
            McPage = false;
            StPage = false;
            NuPage = false;
            CoPage = false;
        }

        /// <summary>
        /// Used by HandleQuestionSendAllDevicesMessage once a question from one of its accepted
        /// sources is going out.
        /// </summary>
        public void SetQuestionLaunchingPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = true;
            TfPage = false;
            MaPage = false;
            McPage = false;
            StPage = false;
            NuPage = false;
            CoPage = false;
        }

        public void SetTfPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = true;
            MaPage = false;
            McPage = false;
            StPage = false;
            NuPage = false;
            CoPage = false;
        }

        public void SetMaPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = true;
            McPage = false;
            StPage = false;
            NuPage = false;
            CoPage = false;
        }

        public void SetMcPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = false;
            McPage = true;
            StPage = false;
            NuPage = false;
            CoPage = false;
        }

        public void SetStPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = false;
            McPage = false;
            StPage = true;
            NuPage = false;
            CoPage = false;
        }

        public void SetNuPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = false;
            McPage = false;
            StPage = false;
            NuPage = true;
            CoPage = false;
        }

        public void SetCoPage()
        {
            ShowHomePage = false;
            QuestionLaunchPage = false;
            QuestionLaunchingPage = false;
            TfPage = false;
            MaPage = false;
            McPage = false;
            StPage = false;
            NuPage = false;
            CoPage = true;
        }

        /// <summary>
        /// With zero participants this does nothing and the current page stays as it was. For
        /// example, NumParticipants 0 keeps the home page, while 3 switches to the launch page.
        /// </summary>
        public void OpenQuestionLaunch()
        {
            if (NumParticipants > 0) SetLaunchQuestionPage();
        }

        /// <summary>
        /// License restrictions run first and capabilities second, so the capability sets the final
        /// value of ConstructedQuestionDisabled. A license that enables constructed questions is
        /// still overridden when Capability.CoQuestions is false, and a true capability clears a
        /// restriction the license set.
        /// </summary>
        private void HandleCurrentLicenseChangedMessage(CurrentLicenseChangedMessage msg)
        {
            ApplyLicenseRestrictions();
            ApplyCapabilitiesRestrictions();
        }

        private void HandleSetCapabilitiesRestrictionsByDeviceMessage(SetCapabilitiesRestrictionsByDeviceMessage msg)
        {
            ApplyCapabilitiesRestrictions();
        }

        /// <summary>
        /// Each flag is the negation of a capability bit. For example, NuQuestions false gives
        /// DisableNumeric true, which makes SetNUQuestion return without changing page. The
        /// controller is resolved again for each assignment.
        /// </summary>
        private void ApplyCapabilitiesRestrictions()
        {
            ConstructedQuestionDisabled = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.CoQuestions;
            DisableNumeric = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.NuQuestions;
            DisableShortext = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.StQuestions;
            DisableMa = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.MaQuestions;            
        }

        /// <summary>
        /// Writes only ConstructedQuestionDisabled, taken from EnableConstructedQuestionType of the
        /// current license.
        /// </summary>
        private void ApplyLicenseRestrictions()
        {
            ConstructedQuestionDisabled = !ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().EnableConstructedQuestionType;
        }

        /// <summary>
        /// Called from JavaScript when the MainPage is loaded into the WebView.
        /// Necessary so the viewmodel doesn't automatically hide the only window. The only window cannot be hidden as it will cause the application to close
        /// </summary>
        public void OnSpinnakerReady()
        {
            // Announces the main view through the router, then records on the SessionController
            // that no modal window is visible.
            messageRouter.HandleMessage(new EventWindowsMainViewMessage());
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = false;
        }

        /// <summary>
        /// Does not close the application directly: Close asks for confirmation first.
        /// </summary>
        public void HandleTryCloseApplicationMessage(TryCloseApplicationMessage msg)
        {
            Close();
        }

        /// <summary>
        /// A TouchModeMessage leaves this view model unchanged. Its reaction to touch mode goes
        /// through HandleEventWindowOpenTouchModeMessage instead.
        /// </summary>
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        /// <summary>
        /// Picks the warning text by FlowBaseConfig.SessionSaved and shows a popup. Its accept
        /// button sends MainWindowCloseMessage through CloseAplication, and its cancel button only
        /// hides the popup.
        /// </summary>
        public override void Close()
        {
            if (FlowBaseConfig.SessionSaved)
            {
                PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_exit_warining_saved");
                PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_exit_warining_title");
            }
            else
            {
                PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_exit_warining_not_saved");
                PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_exit_warining_title");
            }

            PopUpViewModel.MessageType = 3;
            PopUpViewModel.ClickAcceptButtonCallback = CloseAplication;
            PopUpViewModel.ClickCancelButtonCallback = HidePopupAlert;
            PopUpViewModel.Show = true;
            ShowAlert = true;

            // The selected report is saved to Settings as soon as the popup opens, before the user
            // answers, so it is stored even when the close is cancelled.
            Settings.Default.ReportSelected = (int) FlowBaseConfig.SelectedReport;
            Settings.Default.Save();
        }

        /// <summary>
        /// Accept callback of the exit popup. The actual closing is left to whichever handler takes
        /// MainWindowCloseMessage.
        /// </summary>
        private void CloseAplication()
        {
            FlowViewModel.messageRouter.HandleMessage(new MainWindowCloseMessage());
        }
        /// <summary>
        /// Accept callback for the homework popups: it hides the popup and opens the session
        /// management window.
        /// </summary>
        private void BackToMenuHw()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
            messageRouter.HandleMessage(new EventWindowsSessionManagement() { Event = FlowUtils.EventWindows.Open });
        }
        /// <summary>
        /// Show and ShowAlert are changed as a pair in most of this class. This is the shared way
        /// for popup buttons to clear both.
        /// </summary>
        private void HidePopupAlert()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Pulls the shared FlowBaseConfig.TeacherAtention value into BlockSession.
        /// BlockTeacherAttention goes in the opposite direction.
        /// </summary>
        public void setAtentionTeacher()
        {
            BlockSession = FlowBaseConfig.TeacherAtention;
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        #endregion


        /// <summary>
        /// Refreshes every text property through rm.GetString, then retranslates the placeholder
        /// channel entries and tells the page to re-read ChannelsDevices. The silentChange
        /// parameter is not read here.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            //Tooltip
            ListenTeacherTooltip = FlowViewModel.rm.GetString("footer_listen_tooltip");
            TouchModeTooltip = FlowViewModel.rm.GetString("footer_touch_tooltip");
            NotificationsTooltip = FlowViewModel.rm.GetString("footer_notifications_tooltip");

            OpenUsersManagementLabel = FlowViewModel.rm.GetString("mainvm_manage_party");
            OpenSessionManagementLabel = FlowViewModel.rm.GetString("mainvm_session_results");

            // DmChannelLabel is reset only when it is null or has no comma. A label that already
            // contains a comma is kept unchanged across a language change.
            if (this.DmChannelLabel == null || !this.DmChannelLabel.Contains(","))
            {
                this.DmChannelLabel = FlowViewModel.rm.GetString("mainvm_dm_channel");
            }
            VpadSessionLabel = FlowViewModel.rm.GetString("mainvm_vpad_session");
            MainWaitPlease = FlowViewModel.rm.GetString("mainvm_wait_please");

            MainTrueFalse = FlowViewModel.rm.GetString("mainvm_true_false");
            MainMC = FlowViewModel.rm.GetString("mainvm_multiple_choice");
            MainMA = FlowViewModel.rm.GetString("mainvm_multiple_answer");
            MainNU = FlowViewModel.rm.GetString("mainvm_numeric");
            MainST = FlowViewModel.rm.GetString("mainvm_short_text");
            MainCO = FlowViewModel.rm.GetString("mainvm_cons");
            this.PartialScreenShotText = FlowViewModel.rm.GetString("start_question_partial_screenshot");
            FullScreenShotText = FlowViewModel.rm.GetString("start_question_screenshot"); 
            TextMainQuestionType = FlowViewModel.rm.GetString("mainvm_question_type_title");
            TextMainParticipants = FlowViewModel.rm.GetString("mainvm_participants");
            TextManageParticipants = FlowViewModel.rm.GetString("mainvm_manage_party");
            TextNewQuestion = FlowViewModel.rm.GetString("mainvm_new_question");
            OptionsTootlTipText = FlowViewModel.rm.GetString("name_form_settings");

            // A null list means there is nothing to retranslate. The ChannelsDevices getter would
            // also throw when locking it, so no change notice is raised.
            if (_ChannelsDevices == null)
            {
                return;
            }

            // Where is lazy over the list the field held when the loop began, so reassigning the
            // field inside the loop does not disturb the walk. Any entry with an empty Value
            // causes a rebuild into a single no-channel entry in the current language. For
            // example, a list holding only the searching placeholder becomes one no-channel entry,
            // while a list of real channel and device pairs is left as it is.
            foreach (var val in _ChannelsDevices.Where(elem => elem.Value == string.Empty))
            {
                _ChannelsDevices = new List<KeyValuePair<String, String>>();
                _ChannelsDevices.Add(new KeyValuePair<String, String>(FlowViewModel.rm.GetString("mainvm_dm_no_channel"), string.Empty));
            }
            base.RaisePropertyChanged("ChannelsDevices");
        }

        /// <summary>
        /// Asks for confirmation before loading. Only the accept button sends SessionLoadMessage,
        /// through LoadSes; cancel just hides the popup.
        /// </summary>
        public void HandleLoadSessionQuestionMessage(LoadSessionQuestionMessage msg)
        {
            PopUpViewModel.MessageType = 3;
            PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_dm_all_data_warning");
            PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_dm_all_data_warning_title");
            PopUpViewModel.ClickAcceptButtonCallback = LoadSes;
            PopUpViewModel.ClickCancelButtonCallback = HidePopupAlert;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Shows a popup with MessageType 2 whose accept button hides it again.
        /// </summary>
        public void HandleAdviceSessionSavedOKMessage(AdviceSessionSavedOKMessage msg)
        {
            PopUpViewModel.MessageType = 2;
            PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_save_session_html_ok");
            PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_save_session_title");
            PopUpViewModel.ClickAcceptButtonCallback = HidePopupAlert;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Reacts only to the tag editor closing: any other event returns early, and Close puts the
        /// current session back to ready.
        /// </summary>
        public void HandleEventWindowsTagEditorMessage(EventWindowsTagEditorMessage msg)
        {
            if (msg.Event != FlowUtils.EventWindows.Close) return;

            var sc = ApplicationContainer.Instance.ResolveConcrete<SessionController>();
            sc.currentSession.ChangeStatusToReady();
        }
        /// <summary>
        /// string.Format receives msg.HwTotal as argument 0 and msg.HwLimit as argument 1.
        /// Accepting goes to BackToMenuHw, which opens session management.
        /// </summary>
        public void HandleShowHomeworkLimitAdviceMessageHandler(ShowHomeworkLimitAdviceMessage msg)
        {
            PopUpViewModel.MessageType = 2;
            PopUpViewModel.ContentMessage = string.Format(rm.GetString("mainvm_load_session_hw_limit_advice"), msg.HwTotal, msg.HwLimit);
            PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_load_hwsession_title");
            PopUpViewModel.ClickAcceptButtonCallback = BackToMenuHw;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        private void LoadSes()
        {
            FlowViewModel.messageRouter.HandleMessage(new SessionLoadMessage());
        }

        public void HandleVpadSessionInfoMessage(VpadSessionInfoMessage msg)
        {
            // A null or empty vPadId shows as "---". SessionId is a plain auto-property, so the
            // change is announced here with RaisePropertyChanged for the page to update.
            SessionId = String.IsNullOrEmpty(msg.vPadId) ? "---" : msg.vPadId;
            base.RaisePropertyChanged("SessionId");
        }

        /// <summary>
        /// Copies the channel onto the current session, then replaces the whole channel list. A
        /// null or empty ChannelsAndDevices gives the single no-channel placeholder; otherwise each
        /// pair is copied across. For example, a message with two pairs gives a list of two entries
        /// and no placeholder.
        /// </summary>
        public void HandleDmSessionInfoMessage(DmSessionInfoMessage msg)
        {
            _ChannelsDevices = new List<KeyValuePair<String, String>>();

            var currentSes = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            
            currentSes.Channel = msg.Channel;

            _ChannelsDevices = new List<KeyValuePair<String, String>>();

            if (msg.ChannelsAndDevices == null || msg.ChannelsAndDevices.Count == 0)
            {
                _ChannelsDevices.Add(new KeyValuePair<String, String>(rm.GetString("mainvm_dm_no_channel"), string.Empty));
            }
            else
            {
                foreach (KeyValuePair<string, string> val in msg.ChannelsAndDevices)
                {
                    // Each Add locks the new list, which is the same object the ChannelsDevices
                    // getter locks when the page enumerates it after this assignment.
                    lock (_ChannelsDevices)
                    {
                        _ChannelsDevices.Add(new KeyValuePair<string, string>(val.Key, val.Value));
                    }
                }
            }
            // Raised once, after the list is complete, so the page re-reads ChannelsDevices.
            base.RaisePropertyChanged("ChannelsDevices");
        }

        /// <summary>
        /// Both participant messages end in the same refresh.
        /// </summary>
        public void HandleParticipantsUpdatedMessage(ParticipantsUpdatedMessage msg)
        {
            refreshNumParticipants();
        }

        public void HandleLoadsessionAndRefreshParticipantsListMessage(LoadsessionAndRefreshParticipantsListMessage msg)
        {
            refreshNumParticipants();
        }

        /// <summary>
        /// Reads the count from SessionController.NumberOfParticipants and derives the button class
        /// from it. A count of 0 gives "mainButton questionBdisabled", and a count of 1 or more
        /// gives "mainButton questionB".
        /// </summary>
        private void refreshNumParticipants()
        {
            NumParticipants = ApplicationContainer.Instance.ResolveConcrete<SessionController>().NumberOfParticipants;
            AreParticipants = (NumParticipants > 0) ? "mainButton questionB" : "mainButton questionBdisabled";
        }

        /// <summary>
        /// Runs the page script CloseOptions every time, but moves the session back to ready only
        /// when its status is not End.
        /// </summary>
        public void HandleDesMinimiceMainMessage(DesMinimiceMainMessage msg)
        {
            var currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>()
                                                             .currentSession;

            ExecuteScriptFunction("CloseOptions");

            if (currentSession.Status == FlowSessionStatus.End)
            {
                return;
            }
            currentSession.ChangeStatusToReady();
        }

        /// <summary>
        /// Ending the session is left to whichever handler takes SessionEndMessage.
        /// </summary>
        public void EndSession()
        {
            FlowViewModel.messageRouter.HandleMessage(new SessionEndMessage());
        }

        public void EndTest()
        {
            FlowViewModel.messageRouter.HandleMessage(new TestEndMessage());
        }

        public void OpenUsersManagement()
        {
            FlowViewModel.messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Event = FlowUtils.EventWindows.Open });
        }

        //this method handle the red belt to move forward all commands to the device
        public void BlockTeacherAttention()
        {
            // Flips the block, stores it in FlowBaseConfig so setAtentionTeacher and other readers
            // see it, then broadcasts it. For example, false becomes true, and
            // TeacherAttentionMessage carries blockVpads true.
            BlockSession = !BlockSession;
            FlowBaseConfig.TeacherAtention = BlockSession;
            FlowViewModel.messageRouter.HandleMessage(new TeacherAttentionMessage() { blockVpads = BlockSession });
        }

        /// <summary>
        /// Toggling is refused while the session status is Voting, Results or End. In any other
        /// status the method flips FlowBaseConfig.TouchMode.
        /// </summary>
        public void OpenTouchMode()
        {
            var status = ApplicationContainer.Instance.ResolveConcrete<SessionController>()
                                            .currentSession.Status;

            if (status == FlowSessionStatus.Voting ||
                status == FlowSessionStatus.Results ||
                status == FlowSessionStatus.End ||
                status == FlowSessionStatus.Results ||
                status == FlowSessionStatus.Results ||
                status == FlowSessionStatus.End ||
                status == FlowSessionStatus.End)
            {
                return;
            }
            // Each branch sends the window event first, then updates FlowBaseConfig.TouchMode,
            // then announces the new value with TouchModeMessage. Any handler that reacts to the
            // window event during that call still sees the old TouchMode value.
            if (FlowBaseConfig.TouchMode)
            {
                FlowViewModel.messageRouter.HandleMessage(new EventWindowOpenTouchModeMessage() { Event = FlowUtils.EventWindows.Close });
                FlowBaseConfig.TouchMode = false;
                FlowViewModel.messageRouter.HandleMessage(new TouchModeMessage() { TouchMode = FlowBaseConfig.TouchMode });
            }
            else
            {
                FlowViewModel.messageRouter.HandleMessage(new EventWindowOpenTouchModeMessage() { Event = FlowUtils.EventWindows.Open });
                FlowBaseConfig.TouchMode = true;
                FlowViewModel.messageRouter.HandleMessage(new TouchModeMessage() { TouchMode = FlowBaseConfig.TouchMode });
            }
        }

        /// <summary>
        /// Opening the touch mode window detaches the thirteen toggled handlers. Closing it returns
        /// this view to the home page and attaches them again. Any other event value changes
        /// nothing.
        /// </summary>
        private void HandleEventWindowOpenTouchModeMessage(EventWindowOpenTouchModeMessage msg)
        {
            if (msg.Event == FlowUtils.EventWindows.Open)
            {
                DisableHandlers();
            }
            if (msg.Event == FlowUtils.EventWindows.Close)
            {
                SetHomePage();
                EnableHandlers();
            }
        }

        /// <summary>
        /// While the test window is open, the generic error, question end and countdown handlers
        /// are detached from this view. On Close they are attached again and the home page is
        /// shown. Events that are neither Open nor Close change nothing.
        /// </summary>
        public void HandleEventWindowsTestMessage(EventWindowsTestMessage msg)
        {
            if (msg.Event == FlowUtils.EventWindows.Open)
            {
                messageRouter.RemoveHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
                messageRouter.RemoveHandler<QuestionEndMessage>(HandleQuestionEndMessage);
                messageRouter.RemoveHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
                messageRouter.RemoveHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
                messageRouter.RemoveHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            }
            if (msg.Event != FlowUtils.EventWindows.Close) return;

            messageRouter.AddHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.AddHandler<QuestionEndMessage>(HandleQuestionEndMessage);
            messageRouter.AddHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
            messageRouter.AddHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
            messageRouter.AddHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            SetHomePage();
        }
        public void OpenShowNotificationsWindow()
        {
            messageRouter.HandleMessage(new EventWindowsNotificationsHistoryMessage() { Event = FlowUtils.EventWindows.Open });
        }

        public void OpenSessionManagement()
        {
            messageRouter.HandleMessage(new EventWindowsSessionManagement() { Event = FlowUtils.EventWindows.Open });
        }
        #region Setters y Getters
        /// <summary>
        /// Read-only accessors over the per-type view models created with this object. The page
        /// reaches those instances through these properties.
        /// </summary>
        public TfQuestionViewModel TfQuestionViewModel
        {
            get { return tfQuestionViewModel; }
        }

        public MCQuestionViewModel McQuestionViewModel
        {
            get { return mcQuestionViewModel; }
        }

        public MaQuestionViewModel MaQuestionViewModel
        {
            get { return maQuestionViewModel; }
        }

        public StQuestionViewModel StQuestionViewModel
        {
            get { return stQuestionViewModel; }
        }

        public NQuestionViewModel NuQuestionViewModel
        {
            get { return nQuestionViewModel; }
        }

        public CRQuestionViewModel CrQuestionViewModel
        {
            get { return crQuestionViewModel; }
        }

        public QuestionLaunchViewModel QuestionLaunchViewModel
        {
            get { return questionLaunchViewModel; }
        }
        
        public QuestionLaunchTouchViewModel QuestionLaunchTouchViewModel
        {
            get { return questionLaunchTouchViewModel; }
        }

        /// <summary>
        /// The steps run in a fixed order: the page is switched, SetOldInfoQuestion is called on
        /// the matching view model, and that view model becomes the target of the Impromptu start
        /// methods. SetTrueFalseQuestion and SetMCQuestion have no disable check.
        /// </summary>
        public void SetTrueFalseQuestion()
        {
            SetTfPage(); 
            tfQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = tfQuestionViewModel;

        }

        public void SetMCQuestion()
        {
            SetMcPage();
            mcQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = mcQuestionViewModel;
        }

        /// <summary>
        /// Returns without any change while DisableMa is true, so the current page and
        /// currentImpromptuQuestionViewModel stay as they were. The ST, NU and CO setters follow
        /// the same rule with their own flags.
        /// </summary>
        public void SetMAQuestion()
        {
            if (DisableMa)
                return;
            SetMaPage();
            maQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = maQuestionViewModel;
        }

        public void SetSTQuestion()
        {
            if (DisableShortext)
                return;
            SetStPage();
            stQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = stQuestionViewModel;           
        }

        public void SetNUQuestion()
        {
            if (DisableNumeric)
                return;
            SetNuPage();
            // NuQuestionViewModel returns nQuestionViewModel, so this is the same instance the
            // field holds.
            NuQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = NuQuestionViewModel;
        }

        public void SetCOQuestion()
        {
            if (ConstructedQuestionDisabled)
                return;

            SetCoPage();
            crQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = crQuestionViewModel;
        }

        /// <summary>
        /// In touch mode, minimizing is skipped while the session is in End or Results; outside
        /// touch mode the message is always sent. The status is passed as text: String.Format of
        /// the enum gives its name, so Voting becomes "Voting".
        /// </summary>
        public void Minimize()
        {
            var status = ApplicationContainer.Instance.ResolveConcrete<SessionController>()
                                            .currentSession.Status;

            if (FlowBaseConfig.TouchMode)
            {
                if (status == FlowSessionStatus.End ||
                    status == FlowSessionStatus.Results)
                    return;
            }

            messageRouter.HandleMessage(new MinimiceMainMessage
            {
                aplicationStatus = String.Format("{0}", ApplicationContainer.Instance.ResolveConcrete<SessionController>()
                                            .currentSession.Status)
            });
        }
        public void HandleGotoPageWindowsSendingMessage(GotoPageWindowsSendingMessage msg)
        {
            // Every case first hides the popup and runs CloseOptions. A message from the Session
            // source stops there and leaves the popup hidden.
            PopUpViewModel.Show = false;
            ShowAlert = false;
            ExecuteScriptFunction("CloseOptions");
            if (msg.source == FlowDomain.FlowQuestionSource.Session)
                return;
            // Otherwise the popup is reopened according to the case. LoadHomework gives
            // MessageType 8 with loading text, a session load gives MessageType 4 with loading
            // text, and any other send gives MessageType 4 with the sending-to-devices text.
            if (msg.LoadHomework)
            {
                PopUpViewModel.MessageType = 8;
                PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_loading");
                PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_loading");
            }
            else
            {
                PopUpViewModel.MessageType = 4;
                if (msg.loadSession)
                {
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_loading");
                    PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_loading");
                    // When devices are being detected, the channel list is reset to a single
                    // searching placeholder with an empty Value. HandleDmSessionInfoMessage later
                    // replaces it, and a language change in between turns it into the no-channel
                    // entry.
                    if (msg.detectDevices)
                    {
                        _ChannelsDevices = new List<KeyValuePair<String, String>>();
                        _ChannelsDevices.Add(new KeyValuePair<String, String>(FlowViewModel.rm.GetString("mainvm_dm_find_channel"), string.Empty));

                        base.RaisePropertyChanged("ChannelsDevices");
                    }
                }
                else
                {
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_sending_to_devices");
                    PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_sending_to_devices_Title");
                }
            }
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }
        public void HandleSetHomeWorkDefinitionInfoMessage(SetHomeWorkDefinitionInfoMessage msg)
        {
            // Only a message with Correct false closes the popup. A correct definition leaves it
            // as it is.
            if (msg.Correct) return;
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void HandleStopQuestionCountDownMessage(StopQuestionCountDownMessage msg)
        {
            // The sender supplies a complete popup view model, which replaces this object's own
            // instance, so every later handler here works on that object. A message without one is
            // ignored.
            if (msg.popUpViewModel == null) return;
            this.PopUpViewModel = msg.popUpViewModel;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        public void HandleRestartCountDownQuestionMessage(RestartCountDownQuestionMessage msg)
        {
            // Hides whichever popup view model is current, including one handed over by
            // StopQuestionCountDownMessage.
            if (PopUpViewModel == null) return;
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void HandleQuestionEndMessage(QuestionEndMessage msg)
        {

            // Returns to the home page and shows the ending popup. The QuestionLaunchViewModel
            // handlers enabled in HandleQuestionSendAllDevicesMessage are switched off at the end.
            if (PopUpViewModel == null) return;
            SetHomePage();
            // Setting Show and ShowAlert to false before true makes each go from false to true,
            // even when the popup was already visible.
            PopUpViewModel.Show = false;
            ShowAlert = false;
                        
            //Force the show on all handlers
            PopUpViewModel.MessageType = 4;
            PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_ending");
            PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_ending");
            PopUpViewModel.Show = true;
            ShowAlert = true;
            this.QuestionLaunchViewModel.DisableHandlers();
        }

        public void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // This is the last step of a question. It hides the popup and the page loading
            // indicator through main_hide_loading, then clears the shared OperationInProcess flag
            // so HandleModalWindowsIsShowing follows modal windows again.
            Log.Debug("HandleQuestionEndProcessMessage");
            if (PopUpViewModel == null) return;
            PopUpViewModel.Show = false;
            ShowAlert = false;
            base.ExecuteScriptFunction("main_hide_loading");
            FlowBaseConfig.OperationInProcess = false;
            Log.Debug("HandleQuestionEndProcessMessage finished!");
        }
        /// <summary>
        /// close modal dialog if there is any.
        /// </summary>
        /// <param name="msg"></param>
        public void HandleImpromptuQuestionStartCanceled(ImpromptuQuestionStartCanceled msg){
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        public void HandleOperationIsProcessMessage(IsOperationInProcessMessage msg)
        {
            // IsMainBlock copies the shared flag. ShowAlert is cleared without touching
            // PopUpViewModel.Show.
            IsMainBlock = FlowBaseConfig.OperationInProcess;
            ShowAlert = false;
        }

        public void HandleModalWindowsIsShowing(ModalWindowsIsShowingMessage msg)
        {
            // While an operation is in process, the block stays as it is. For example, with
            // OperationInProcess true, a modal closing with Show false does not unblock the page.
            if (!FlowBaseConfig.OperationInProcess)
                IsMainBlock = msg.Show;
        }

        public void HandleRiseHandMessage(RiseHandMessage msg)
        {
            // The count is recomputed from the whole notification history each time rather than
            // incremented, so repeated messages don't inflate it. For example, two RaiseHand
            // entries among five notifications give "2" and AreRiseHandNotifications true, and
            // none gives "0" and false.
            var numOfRiseHands = ApplicationContainer.Instance.ResolveConcrete<SessionController>().HistoryNotificationsOfSession.Count(notification => notification.notification.NotifyType == NotificationType.RaiseHand);
            numOfRiseHand = numOfRiseHands.ToString();
            FlowBaseConfig.numOfRisHands = numOfRiseHands;
            AreRiseHandNotifications = (FlowBaseConfig.numOfRisHands > 0)? true : false;
        }

        public void HandleSessionLoadHomeWorkMessage(SessionLoadHomeWorkMessage msg)
        {
            // Hides the popup and closes the users management, session management and question
            // statistics windows through the router. It then shows a loading popup with
            // MessageType 4.
            PopUpViewModel.Show = false;
            ShowAlert = false;
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage() { Event = FlowUtils.EventWindows.Close });
            messageRouter.HandleMessage(new EventWindowsSessionManagement() { Event = FlowUtils.EventWindows.Close });
            messageRouter.HandleMessage(new EventWindowsQuestionStatisticsMessage() { Event = FlowUtils.EventWindows.Close });
            PopUpViewModel.MessageType = 4;
            PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_loading");
            PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_loading");
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        private void HandleOpenClosePopPupSpinnerLoadingTestMessage(OpenClosePopPupSpinnerLoadingTestMessage msg)
        {
            // msg.Open shows a loading popup with MessageType 4. Otherwise both visibility flags
            // are cleared.
            if (msg.Open)
            {
                PopUpViewModel.MessageType = 4;
                PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("mainvm_loading");
                PopUpViewModel.HeaderText = FlowViewModel.rm.GetString("mainvm_loading");
                PopUpViewModel.Show = true;
                ShowAlert = true;
            }
            else
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
            }
        }

        public void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            // Only these six sources switch to the launching page and enable the
            // QuestionLaunchViewModel handlers. A message from any other source just hides the
            // popup, and in both cases the popup ends hidden.
            if (msg.source != FlowQuestionSource.Tag && msg.source != FlowQuestionSource.Survey &&
                msg.source != FlowQuestionSource.WORKSPACE && msg.source != FlowQuestionSource.impromptu &&
                msg.source != FlowQuestionSource.QuestionBank && msg.source != FlowQuestionSource.Test)
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
                return;
            }
            SetQuestionLaunchingPage();
            PopUpViewModel.Show = false;
            ShowAlert = false;
            this.QuestionLaunchViewModel.EnableHandlers();
        }
        public void HandleBacktoQuestionLaunchPage(BacktoQuestionLaunchPage msg)
        {
            // This does not change the page flags. It hides the popup and, only for a homework
            // load, shows a message with an empty header whose accept button opens session
            // management through BackToMenuHw.
            PopUpViewModel.Show = false;
            ShowAlert = false;
            if (!msg.IsHomeworkLoad)
                return;
            PopUpViewModel.MessageType = 2;
            PopUpViewModel.ContentMessage = rm.GetString("main_homework_loaded");
            PopUpViewModel.HeaderText = string.Empty;
            PopUpViewModel.ClickAcceptButtonCallback = BackToMenuHw;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        private PopUpViewModel _popUpViewModel;
        /// <summary>
        /// HandleStopQuestionCountDownMessage can swap this instance out. Callbacks set earlier
        /// stay with the instance they were set on.
        /// </summary>
        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty(ref this._popUpViewModel, value); }
        }
        private bool _showAlert;

        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty(ref this._showAlert, value); }
        }
        #endregion
        #region javascriptMethods
        public FlowTestDefinitionDTO TDdto
        {
            set;
            get;
        }

        /// <summary>
        /// Lets page script write a line to the process console.
        /// </summary>
        public void ConsoleLog(String text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// Returns the keys of EnumerationUtils.QuestionTimes as an array for the page.
        /// </summary>
        public Array getQuestionTimes()
        {
            return EnumerationUtils.QuestionTimes.Keys.ToArray();
        }

        public void GetPropertyFromViewModel(String paramName, String viewModelName)
        {

            // Only the tfQuestionViewModel case with one of the three known names writes a line to
            // the console. Every other combination, including unknown view model names, does
            // nothing.
            switch (viewModelName)
            {
                case "tfQuestionViewModel":
                    {
                        if (paramName == "SelectedTime")
                            Console.WriteLine("selectedtime");

                        if (paramName == "SelectedPenalty")
                            Console.WriteLine("selectedPenalty");

                        if (paramName == "SelectedAnswerNumber")
                            Console.WriteLine("selectedanswernumber");
                        break;
                    }
                case "mcQuestionViewModel":
                    break;
                case "maQuestionViewModel":
                    break;
                case "stQuestionViewModel":
                    break;
                case "nQuestionViewModel":
                    break;
                case "crQuestionViewModel":
                    break;
            }
        }

        public void ImpromptuStartQuestionFullScreen()
        {
            // Full screen passes false and partial screen passes true. Both methods need a prior
            // Set…Question call, because currentImpromptuQuestionViewModel starts unassigned.
            currentImpromptuQuestionViewModel.StartQuestion(false);
        }

        public void ImpromptuStartQuestionPartialScreen()
        {
            currentImpromptuQuestionViewModel.StartQuestion(true);
        }

        public void ShowGenericErrorMessageHandler(MainShowGenericErrorMessage message)
        {
            // Shows an error popup with MessageType 1 and an accept button that hides it. Each
            // known error code picks its own text, and FlowErrorCodes.Exception shares the
            // unknown-error text with the default case.
            PopUpViewModel.Show = true;
            PopUpViewModel.MessageType = 1;
            ShowAlert = true;
            PopUpViewModel.ClickAcceptButtonCallback = HidePopupAlert;
            switch (message.ErrorCode)
            {
                case FlowErrorCodes.UnauthorizedAccessException:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_load_test_warn_blocked_file");
                    break;
                case FlowErrorCodes.Exception:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_error_unknown");
                    break;
                case FlowErrorCodes.FileError:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_error_corrupted_file");
                    break;
                case FlowErrorCodes.PowerPointBusy:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_error_ppt_busy");
                    break;
                case FlowErrorCodes.PowerPointException:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_error_ppt_exception");
                    break;
                case FlowErrorCodes.UnsuportedQuestionContent:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_unsoported_question_content");
                    break;
                case FlowErrorCodes.TooMuchOptions:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_warning_too_much_options");
                    break;
                case FlowErrorCodes.HWConnectionError:
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("homework_server_error_message");
                    break;
                default :
                    PopUpViewModel.ContentMessage = FlowViewModel.rm.GetString("main_error_unknown");
                    break;

            }
        }

        #endregion
    }
}
