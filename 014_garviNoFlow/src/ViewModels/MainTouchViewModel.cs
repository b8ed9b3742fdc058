/*
 * Drives the touch-mode main screen: it keeps the bindable state the view reads (which page is
 * shown, popup and blocking flags, localized labels, participant count, channel list) and changes
 * that state in answer to messages from the shared messageRouter. The constructor registers a
 * fixed set of handlers for the whole life of the object. A second set is added by AddHandlers
 * when an EventWindowOpenTouchModeMessage announces FlowTouchMain, and removed again by
 * RemoveHandlers when it announces FlowMain. Much of the state is read from or written to the
 * static FlowBaseConfig and to the SessionController's currentSession, so other parts of the
 * program see the same values. Before ImpromptuStartQuestionFullScreen or
 * ImpromptuStartQuestionPartialScreen is called, one of the Set*Question methods must run, because
 * they pick the question view model that is started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using FlowDomain;


using garviNo.FlowUtils;
using FlowDomainDTO;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.Flow.Properties;

namespace garviNo.Flow.ViewModels
{
    /// <summary>
    /// Derives from FlowViewModel. The messageRouter, the resource manager rm, SetProperty,
    /// RaisePropertyChanged and ExecuteScriptFunction used below are not declared in this class, so
    /// they come from that base.
    /// </summary>
    public class MainTouchViewModel : FlowViewModel
    {
        #region Attributes

        /// <summary>
        /// Created in the constructor and also exposed read-only through the
        /// QuestionLaunchTouchViewModel property, so both names refer to the same instance.
        /// </summary>
        public QuestionLaunchTouchViewModel questionLaunchTouchViewModel;
        /// <summary>
        /// Stays null until SetTrueFalseQuestion, SetMCQuestion, SetMAQuestion, SetSTQuestion,
        /// SetNUQuestion or SetCOQuestion assigns it. The two ImpromptuStart methods call
        /// StartQuestion on it without a null check.
        /// </summary>
        public QuestionViewModel currentImpromptuQuestionViewModel;
        /// <summary>
        /// Static, so the logger is resolved from the application container once for the type
        /// rather than once per instance.
        /// </summary>
        private static readonly ILog Log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(MainViewModel));

        /// <summary>
        /// These six question view models are built with this instance and are never replaced in
        /// the shown code. Each Set*Question method shows its page, calls SetOldInfoQuestion on it
        /// and makes it the current impromptu question. The read-only properties further down
        /// return these same objects.
        /// </summary>
        public MCQuestionViewModel mcQuestionViewModel = new MCQuestionViewModel();
        public TfQuestionViewModel tfQuestionViewModel = new TfQuestionViewModel();
        public MaQuestionViewModel maQuestionViewModel = new MaQuestionViewModel();
        public StQuestionViewModel stQuestionViewModel = new StQuestionViewModel();
        public NQuestionViewModel nQuestionViewModel = new NQuestionViewModel();
        public CRQuestionViewModel crQuestionViewModel = new CRQuestionViewModel();
        public bool show;

        public OptionsViewModel OptionsViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Backed by mainWaitPlease, which is declared further down. ChangeStringsLocalization
        /// fills it from the resources.
        /// </summary>
        public string MainWaitPlease
        {
            get { return mainWaitPlease; }
            set { SetProperty(ref mainWaitPlease, value); }
        }
        /// <summary>
        /// A plain auto-property, so it raises no change notification itself.
        /// HandleVpadSessionInfoMessage raises "SessionId" by hand after writing it.
        /// </summary>
        public string SessionId { get; set; }
        public string Channel { get; set; }

        private int _numParticipants = 0;
        /// <summary>
        /// Read from the current session in the constructor and in refreshNumParticipants.
        /// OpenQuestionLaunchTouch refuses to leave the home page while this is zero or below.
        /// </summary>
        public int NumParticipants
        {
            get { return _numParticipants; }
            set { SetProperty(ref _numParticipants, value); }
        }

        private bool blockSession = false;
        /// <summary>
        /// Flipped by BlockTeacherAttention, which also writes it back to
        /// FlowBaseConfig.TeacherAtention. setAtentionTeacher copies that static value in again.
        /// </summary>
        public bool BlockSession
        {
            get { return blockSession; }
            set { SetProperty(ref blockSession, value); }
        }

        private bool _constructedQuestionDisabled;
        /// <summary>
        /// Written by two paths: ApplyLicenseRestrictions from the license, and
        /// ApplyCapabilitiesRestrictions from the session capability. When the license changes,
        /// both run in that order, so the capability result is the one that stays. SetCOQuestion
        /// does nothing while this is true.
        /// </summary>
        public bool ConstructedQuestionDisabled
        {
            get { return _constructedQuestionDisabled; }
            set { SetProperty(ref _constructedQuestionDisabled, value); }
        }

        private bool _DisableMa;

        /// <summary>
        /// True when the session capability lacks MaQuestions. SetMAQuestion returns early while it
        /// is set.
        /// </summary>
        public bool DisableMa
        {
            get { return _DisableMa; }
            set { SetProperty(ref _DisableMa, value); }
        }
        private bool _DisableShortext;

        /// <summary>
        /// True when the session capability lacks StQuestions. SetSTQuestion returns early while it
        /// is set.
        /// </summary>
        public bool DisableShortext
        {
            get { return _DisableShortext; }
            set { SetProperty(ref _DisableShortext, value); }
        }

        private bool _DisableNumeric;

        /// <summary>
        /// True when the session capability lacks NuQuestions. SetNUQuestion returns early while it
        /// is set.
        /// </summary>
        public bool DisableNumeric
        {
            get { return _DisableNumeric; }
            set { SetProperty(ref _DisableNumeric, value); }
        }


        private string _OpenUsersManagementLabel;
        /// <summary>
        /// Localized label, filled by ChangeStringsLocalization from the "mainvm_manage_party"
        /// resource.
        /// </summary>
        public string OpenUsersManagementLabel
        {
            get { return _OpenUsersManagementLabel; }
            set { SetProperty(ref _OpenUsersManagementLabel, value); }
        }

        private string _OpenSessionManagementLabel;
        public string OpenSessionManagementLabel
        {
            get { return _OpenSessionManagementLabel; }
            set { SetProperty(ref _OpenSessionManagementLabel, value); }
        }

        private string mainWaitPlease;
        private string mainTrueFalse;

        /// <summary>
        /// This and the five labels after it hold localized names for the question-type buttons.
        /// ChangeStringsLocalization sets all of them on every language change.
        /// </summary>
        public string MainTrueFalse
        {
            get { return mainTrueFalse; }
            set { SetProperty(ref mainTrueFalse, value); }
        }

        private string mainMC;

        public string MainMC
        {
            get { return mainMC; }
            set { SetProperty(ref mainMC, value); }
        }

        private string mainMA;

        public string MainMA
        {
            get { return mainMA; }
            set { SetProperty(ref mainMA, value); }
        }

        private string mainNu;

        public string MainNU
        {
            get { return mainNu; }
            set { SetProperty(ref mainNu, value); }
        }

        private string mainST;

        public string MainST
        {
            get { return mainST; }
            set { SetProperty(ref mainST, value); }
        }

        private string mainCO;

        public string MainCO
        {
            get { return mainCO; }
            set { SetProperty(ref mainCO, value); }
        }

        private string _VpadSessionLabel;
        /// <summary>
        /// Unlike the other setters, this one passes an explicit name, "SessionVpadText", to
        /// SetProperty. Anything that listens for this change must use that name.
        /// </summary>
        public string VpadSessionLabel
        {
            get { return _VpadSessionLabel; }
            set { SetProperty(ref _VpadSessionLabel, value, "SessionVpadText"); }
        }

        private string textMainQuestionType;
        public string TextMainQuestionType
        {
            get { return textMainQuestionType; }
            set { SetProperty(ref textMainQuestionType, value); }
        }

        private string textNewQuestion;
        public string TextNewQuestion
        {
            get { return textNewQuestion; }
            set { SetProperty(ref textNewQuestion, value); }
        }

        private string textManageParticipants;
        public string TextManageParticipants
        {
            get { return textManageParticipants; }
            set { SetProperty(ref textManageParticipants, value); }
        }

        private string textMainParticipants;
        public string TextMainParticipants
        {
            get { return textMainParticipants; }
            set { SetProperty(ref textMainParticipants, value); }
        }

        /// <summary>
        /// The value is a pair of style class names for the question button. It starts in the
        /// disabled form. refreshNumParticipants switches it to "mainButton questionB" when there
        /// is at least one participant and back to "mainButton questionBdisabled" otherwise.
        /// </summary>
        private string areParticipants = "mainButton questionBdisabled";
        public string AreParticipants
        {
            get { return areParticipants; }
            set { SetProperty(ref areParticipants, value); }
        }

        public Dictionary<String, int> questionTimes = new Dictionary<String, int>();

        private string _DmChannelLabel;
        /// <summary>
        /// ChangeStringsLocalization overwrites this with the default localized text only when it
        /// is null or has no comma. A label that contains a comma therefore survives a language
        /// change.
        /// </summary>
        public string DmChannelLabel
        {
            get { return _DmChannelLabel; }
            set { SetProperty(ref _DmChannelLabel, value); }
        }

        private bool _IsMainBlock;

        /// <summary>
        /// Blocks the main view. HandleOperationIsProcessMessage copies
        /// FlowBaseConfig.OperationInProcess into it, and HandleModalWindowsIsShowing sets it only
        /// while no operation is in progress.
        /// </summary>
        public bool IsMainBlock
        {
            get { return _IsMainBlock; }
            set { SetProperty(ref _IsMainBlock, value); }
        }

        private bool _AreRiseHandNotifications;

        /// <summary>
        /// True when FlowBaseConfig.numOfRisHands is above zero, kept in step with numOfRiseHand by
        /// RiseHand and HandleRiseHandMessage.
        /// </summary>
        public bool AreRiseHandNotifications
        {
            get { return _AreRiseHandNotifications; }
            set { SetProperty(ref _AreRiseHandNotifications, value); }
        }

        private string _numOfRiseHand;

        /// <summary>
        /// The count from FlowBaseConfig.numOfRisHands, formatted as a string for display.
        /// </summary>
        public string numOfRiseHand
        {
            get { return _numOfRiseHand; }
            set { SetProperty(ref _numOfRiseHand, value); }
        }

        private string _fullScreenShotTouchText;

        public string FullScreenShotTouchText
        {
            get { return _fullScreenShotTouchText; }
            set { SetProperty(ref _fullScreenShotTouchText, value); }
        }

        private string _partialScreenShotTouchText;

        public string PartialScreenShotTouchText
        {
            get { return _partialScreenShotTouchText; }
            set { SetProperty(ref _partialScreenShotTouchText, value); }
        }

        private bool _showHomePageTouch = false;

        /// <summary>
        /// This flag and the eight page flags after it describe which touch page is visible. Each
        /// Set*Page method writes all nine of them, with exactly one set to true. The constructor
        /// and the FlowMain event both start from the home page.
        /// </summary>
        public bool ShowHomePageTouch
        {
            get { return _showHomePageTouch; }
            set { SetProperty(ref _showHomePageTouch, value); }
        }

        private bool _questionLaunchPageTouch = false;

        public bool QuestionLaunchPageTouch
        {
            get { return _questionLaunchPageTouch; }
            set { SetProperty(ref _questionLaunchPageTouch, value); }
        }

        private bool _questionLaunchingPageTouch = false;

        public bool QuestionLaunchingPageTouch
        {
            get { return _questionLaunchingPageTouch; }
            set { SetProperty(ref _questionLaunchingPageTouch, value); }
        }

        private bool _tfPageTouch = false;

        public bool TfPageTouch
        {
            get { return _tfPageTouch; }
            set { SetProperty(ref _tfPageTouch, value); }
        }


        private bool _mcPageTouch = false;

        public bool McPageTouch
        {
            get { return _mcPageTouch; }
            set { SetProperty(ref _mcPageTouch, value); }
        }

        private bool _maPageTouch = false;

        public bool MaPageTouch
        {
            get { return _maPageTouch; }
            set { SetProperty(ref _maPageTouch, value); }
        }

        private bool _stPageTouch = false;

        public bool StPageTouch
        {
            get { return _stPageTouch; }
            set { SetProperty(ref _stPageTouch, value); }
        }

        private bool _nuPageTouch = false;

        public bool NuPageTouch
        {
            get { return _nuPageTouch; }
            set { SetProperty(ref _nuPageTouch, value); }
        }

        private bool _coPageTouch = false;

        public bool CoPageTouch
        {
            get { return _coPageTouch; }
            set { SetProperty(ref _coPageTouch, value); }
        }

        /// <summary>
        /// Pairs of display label and value for the channel selector. Placeholder entries such as
        /// "no channel" or "find channel" carry an empty value; ChangeStringsLocalization uses that
        /// to tell them apart. Several handlers replace the whole list instead of editing it, then
        /// raise "ChannelsDevices".
        /// </summary>
        private List<KeyValuePair<string, string>> _ChannelsDevices;

        /// <summary>
        /// An iterator: the lock on the current list object is taken when enumeration starts and
        /// held across every yield until the enumeration ends or is disposed. A consumer that stops
        /// midway without disposing would keep it held.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> ChannelsDevices
        {
            get
            {
                lock (_ChannelsDevices)
                {
                    foreach (var deviceDesc in _ChannelsDevices)
                    {
                        yield return deviceDesc;
                    }
                }
            }
        }

        /// <summary>
        /// The one popup shared by every handler in this class. HandleStopQuestionCountDownMessage
        /// can swap it for the popup a message carries.
        /// </summary>
        private PopUpViewModel _popUpViewModel;

        /// <summary>
        /// Shown together with PopUpViewModel.Show; almost every handler sets the two as a pair.
        /// </summary>
        private bool _showAlert = false;

        #endregion

        #region Constructor and methods

        /// <summary>
        /// Needs the SessionController to be resolvable, with a non-null currentSession, at
        /// construction time. The eight handlers registered here stay for the object's whole life,
        /// including the touch-mode switch handler that later turns the other fourteen on and off.
        /// </summary>
        public MainTouchViewModel()
        {
            messageRouter.AddHandler<EventWindowOpenTouchModeMessage>(HandleEventWindowOpenTouchModeMessage);
            messageRouter.AddHandler<VpadSessionInfoMessage>(HandleVpadSessionInfoMessage);
            messageRouter.AddHandler<DmSessionInfoMessage>(HandleDmSessionInfoMessage);
            messageRouter.AddHandler<LoadsessionAndRefreshParticipantsListMessage>(HandleLoadsessionAndRefreshParticipantsListMessage);
            messageRouter.AddHandler<SetCapabilitiesRestrictionsByDeviceMessage>(HandleSetCapabilitiesRestrictionsByDeviceMessage);
            messageRouter.AddHandler<GotoPageWindowsSendingMessage>(HandleGotoPageWindowsSendingMessage);
            messageRouter.AddHandler<IsOperationInProcessMessage>(HandleOperationIsProcessMessage);
            messageRouter.AddHandler<ModalWindowsIsShowingMessage>(HandleModalWindowsIsShowing);

            FlowSession sessionInDb = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            NumParticipants = sessionInDb.GetNumberOfParticipants();
            // The button style starts disabled whatever the count just read. It is recomputed only
            // once refreshNumParticipants runs, for example on entering touch mode through
            // EnableQuestionButton.
            AreParticipants = "mainButton questionBdisabled";

            _ChannelsDevices = new List<KeyValuePair<string, string>>();
            // The empty value marks this entry as a placeholder. ChangeStringsLocalization relies
            // on that marker to re-localize it.
            _ChannelsDevices.Add(new KeyValuePair<String, string>(rm.GetString("mainvm_dm_no_channel"), string.Empty));

            questionLaunchTouchViewModel = new QuestionLaunchTouchViewModel();

            this.PopUpViewModel = new PopUpViewModel();
            this.OptionsViewModel = new OptionsViewModel();

            // Starts on the home page, with every other page flag false.
            SetHomePageTouch();
        }

        /// <summary>
        /// Registers the handlers that only matter while the touch main window is active.
        /// RemoveHandlers lists the same fourteen message types, so a handler added here must also
        /// be removed there, or it will keep firing after leaving touch mode.
        /// </summary>
        private void AddHandlers()
        {
            messageRouter.AddHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.AddHandler<QuestionEndMessage>(HandleQuestionEndMessage);
            messageRouter.AddHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
            messageRouter.AddHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
            messageRouter.AddHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.AddHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.AddHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.AddHandler<AdviceSessionSavedOKMessage>(HandleAdviceSessionSavedOKMessage);
            messageRouter.AddHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.AddHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.AddHandler<TryCloseApplicationMessage>(HandleTryCloseApplicationMessage);
            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.AddHandler<ImpromptuQuestionStartCanceled>(HandleImpromptuQuestionStartCanceled);
            messageRouter.AddHandler<RiseHandMessage>(HandleRiseHandMessage);
        }

        /// <summary>
        /// Undoes AddHandlers; it runs when the FlowMain event is received.
        /// </summary>
        private void RemoveHandlers()
        {
            messageRouter.RemoveHandler<ParticipantsUpdatedMessage>(HandleParticipantsUpdatedMessage);
            messageRouter.RemoveHandler<QuestionEndMessage>(HandleQuestionEndMessage);
            messageRouter.RemoveHandler<StopQuestionCountDownMessage>(HandleStopQuestionCountDownMessage);
            messageRouter.RemoveHandler<RestartCountDownQuestionMessage>(HandleRestartCountDownQuestionMessage);
            messageRouter.RemoveHandler<DesMinimiceMainMessage>(HandleDesMinimiceMainMessage);
            messageRouter.RemoveHandler<QuestionSendAllDevicesMessage>(HandleQuestionSendAllDevicesMessage);
            messageRouter.RemoveHandler<BacktoQuestionLaunchPage>(HandleBacktoQuestionLaunchPage);
            messageRouter.RemoveHandler<AdviceSessionSavedOKMessage>(HandleAdviceSessionSavedOKMessage);
            messageRouter.RemoveHandler<CurrentLicenseChangedMessage>(HandleCurrentLicenseChangedMessage);
            messageRouter.RemoveHandler<MainShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
            messageRouter.RemoveHandler<TryCloseApplicationMessage>(HandleTryCloseApplicationMessage);
            messageRouter.RemoveHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);
            messageRouter.RemoveHandler<ImpromptuQuestionStartCanceled>(HandleImpromptuQuestionStartCanceled);
            messageRouter.RemoveHandler<RiseHandMessage>(HandleRiseHandMessage);
        }

        /// <summary>
        /// Blocks the question launch page while there are no participants. Example:
        /// NumParticipants 0 leaves the home page showing; 1 or more switches to the launch page.
        /// </summary>
        public void OpenQuestionLaunchTouch()
        {
            if (NumParticipants <= 0)
                return;

            SetLaunchQuestionPageTouch();
        }        

        #region PageChanges

        /// <summary>
        /// All nine page methods follow the same pattern: every flag is written, so the view never
        /// sees two pages marked visible once a method finishes.
        /// </summary>
        public void SetHomePageTouch()
        {
            ShowHomePageTouch = true;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetLaunchQuestionPageTouch()
        {
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = true;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetQuestionLaunchingPageTouch()
        {
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = true;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetTfPageTouch()
        {            
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = true;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetMaPageTouch()
        {
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = true;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetMcPageTouch()
        {          
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = true;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetStPage()
        {
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = true;
            NuPageTouch = false;
            CoPageTouch = false;
        }

        public void SetNuPageTouch()
        {
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = true;
            CoPageTouch = false;
        }

        public void SetCoPage()
        {
            ShowHomePageTouch = false;
            QuestionLaunchPageTouch = false;
            QuestionLaunchingPageTouch = false;
            TfPageTouch = false;
            MaPageTouch = false;
            McPageTouch = false;
            StPageTouch = false;
            NuPageTouch = false;
            CoPageTouch = true;
        }
        #endregion PageChanges

        /// <summary>
        /// Applies the license first and the capabilities second. ConstructedQuestionDisabled
        /// therefore ends up following the capability's CoQuestions value, not the license flag.
        /// </summary>
        private void HandleCurrentLicenseChangedMessage(CurrentLicenseChangedMessage msg)
        {
            ApplyLicenseRestrictions();
            ApplyCapabilitiesRestrictions();
        }

        /// <summary>
        /// Runs when device capabilities change. It only updates the four question-type disable
        /// flags.
        /// </summary>
        private void HandleSetCapabilitiesRestrictionsByDeviceMessage(SetCapabilitiesRestrictionsByDeviceMessage msg)
        {
            ApplyCapabilitiesRestrictions();
        }

        /// <summary>
        /// Each flag is the negation of the matching capability. Example: Capability.NuQuestions
        /// false makes DisableNumeric true, so SetNUQuestion returns early. The controller is
        /// resolved anew for each line.
        /// </summary>
        private void ApplyCapabilitiesRestrictions()
        {
            ConstructedQuestionDisabled = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.CoQuestions;
            DisableNumeric = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.NuQuestions;
            DisableShortext = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.StQuestions;
            DisableMa = !ApplicationContainer.Instance.ResolveConcrete<SessionController>().Capability.MaQuestions;
        }

        /// <summary>
        /// Sets only the constructed-question flag, from EnableConstructedQuestionType on the
        /// license currently returned by FlowLicenseManager.
        /// </summary>
        private void ApplyLicenseRestrictions()
        {
            ConstructedQuestionDisabled = !ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().EnableConstructedQuestionType;
        }

        public void OnSpinnakerReady()
        {
           
        }

        public void HandleTryCloseApplicationMessage(TryCloseApplicationMessage msg)
        {
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        /// <summary>
        /// Does not close anything directly. It shows an error-style confirmation popup whose text
        /// depends on FlowBaseConfig.SessionSaved; Accept calls CloseAplication and Cancel calls
        /// HidePopupAlert.
        /// </summary>
        public override void Close()
        {
            if (FlowBaseConfig.SessionSaved)
            {
                PopUpViewModel.ContentMessage = rm.GetString("mainvm_exit_warining_saved");
                PopUpViewModel.HeaderText = rm.GetString("mainvm_exit_warining_title");
            }
            else
            {
                PopUpViewModel.ContentMessage = rm.GetString("MAINVM_Exit_Warining_NotSaved");
                PopUpViewModel.HeaderText = rm.GetString("mainvm_exit_warining_title");
            }

            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            PopUpViewModel.ClickAcceptButtonCallback = CloseAplication;
            PopUpViewModel.ClickCancelButtonCallback = HidePopupAlert;
            PopUpViewModel.Show = true;
            ShowAlert = true;

            // The selected report is saved to the user settings as soon as the popup is shown,
            // before and regardless of which button the user presses.
            Settings.Default.ReportSelected = (int)FlowBaseConfig.SelectedReport;
            Settings.Default.Save();
        }

        private void CloseAplication()
        {
           
        }

        /// <summary>
        /// Used as the accept or cancel callback of several popups. It hides the popup and clears
        /// ShowAlert together.
        /// </summary>
        private void HidePopupAlert()
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Pulls the static teacher-attention flag into the bound property, without sending the
        /// TeacherAttentionMessage that BlockTeacherAttention sends.
        /// </summary>
        public void setAtentionTeacher()
        {
            BlockSession = FlowBaseConfig.TeacherAtention;

        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Reloads every label from the resource manager for the current language. It then
        /// re-localizes placeholder channel entries and raises "ChannelsDevices" so the selector
        /// refreshes.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            OpenUsersManagementLabel = rm.GetString("mainvm_manage_party");            
            OpenSessionManagementLabel = rm.GetString("mainvm_session_results");
           
            // A label holding a comma is left alone, so a channel-specific label is not replaced
            // by the generic text.
            if (DmChannelLabel == null || !DmChannelLabel.Contains(","))
            {
                DmChannelLabel = rm.GetString("mainvm_dm_channel");
            }
            
            VpadSessionLabel = rm.GetString("mainvm_vpad_session");
            MainWaitPlease = rm.GetString("mainvm_wait_please");
            
            MainTrueFalse = rm.GetString("mainvm_true_false");
            MainMC = rm.GetString("mainvm_multiple_choice");
            MainMA = rm.GetString("mainvm_multiple_answer");
            MainNU = rm.GetString("mainvm_numeric");
            MainST = rm.GetString("mainvm_short_text");
            MainCO = rm.GetString("mainvm_cons");

            PartialScreenShotTouchText = rm.GetString("start_question_partial_screenshot");
            FullScreenShotTouchText = rm.GetString("start_question_screenshot");
            
            TextMainQuestionType = rm.GetString("mainvm_question_type_title");
            TextMainParticipants = rm.GetString("mainvm_participants");
            TextManageParticipants = rm.GetString("mainvm_manage_party");            
            TextNewQuestion = rm.GetString("mainvm_new_question");

            // Returns before the channel list is touched when the list has not been created yet.
            if (_ChannelsDevices == null)
            {
                return;
            }
            // If the list holds at least one entry with an empty value, the whole list is replaced
            // by a single localized "no channel" placeholder. Example: a list of only the
            // old-language placeholder becomes the new-language placeholder. A list whose entries
            // all have non-empty values is left as it is.
            foreach (var desc in _ChannelsDevices.Where(elem => elem.Value == string.Empty).ToList())
            {
                _ChannelsDevices = new List<KeyValuePair<String, string>>();
                _ChannelsDevices.Add(new KeyValuePair<String, string>(rm.GetString("mainvm_dm_no_channel"), string.Empty));
            }
            RaisePropertyChanged("ChannelsDevices");
        }

        public void HandleAdviceSessionSavedOKMessage(AdviceSessionSavedOKMessage msg)
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.ContentMessage = rm.GetString("mainvm_save_session_html_ok");
            PopUpViewModel.HeaderText = rm.GetString("mainvm_save_session_title");
            PopUpViewModel.ClickAcceptButtonCallback = HidePopupAlert;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Shows "---" when the message carries no id. The notification is raised by hand because
        /// SessionId does not raise one.
        /// </summary>
        public void HandleVpadSessionInfoMessage(VpadSessionInfoMessage msg)
        {
            SessionId = string.IsNullOrEmpty(msg.vPadId) ? "---" : msg.vPadId;
            RaisePropertyChanged("SessionId");
        }

        /// <summary>
        /// Stores the message's channel on the current session, then rebuilds the selector list
        /// from the message. A null or empty dictionary yields the single "no channel" placeholder;
        /// otherwise every pair is copied in the message's enumeration order.
        /// </summary>
        public void HandleDmSessionInfoMessage(DmSessionInfoMessage msg)
        {

            _ChannelsDevices = new List<KeyValuePair<string, string>>();

            FlowSession sessionInDb = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            sessionInDb.Channel = msg.Channel;

            _ChannelsDevices = new List<KeyValuePair<string, string>>();
            if (msg.ChannelsAndDevices == null || msg.ChannelsAndDevices.Count == 0)
            {
                _ChannelsDevices.Add(new KeyValuePair<String, string>(rm.GetString("mainvm_dm_no_channel"), string.Empty));
            }
            else
            {
                foreach (KeyValuePair<string, string> keyValuePair in msg.ChannelsAndDevices)
                {
                    lock (_ChannelsDevices)
                    {
                        _ChannelsDevices.Add(new KeyValuePair<string, string>(keyValuePair.Key, keyValuePair.Value));
                    }
                }
            }

            RaisePropertyChanged("ChannelsDevices");
        }

        /// <summary>
        /// Both this handler and the load-session handler below just recount participants.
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
        /// Does nothing while the session status is Voting, so the count and the button state stay
        /// fixed during a vote. Example: 3 participants gives "mainButton questionB"; 0 gives
        /// "mainButton questionBdisabled".
        /// </summary>
        private void refreshNumParticipants()
        {
            FlowSession sessionInDb = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            if (sessionInDb.Status == FlowSessionStatus.Voting)
            {
                return;
            }

            NumParticipants = sessionInDb.GetNumberOfParticipants();
            AreParticipants = NumParticipants > 0 ? "mainButton questionB" : "mainButton questionBdisabled";
        }

        /// <summary>
        /// On restore, the current session is put back to Ready unless it has already reached End.
        /// </summary>
        public void HandleDesMinimiceMainMessage(DesMinimiceMainMessage msg)
        {
            FlowSession sessionInDb = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            if (sessionInDb.Status == FlowSessionStatus.End)
            {
                return;
            }
            sessionInDb.ChangeStatusToReady();
        }

        public void EndSession()
        {
        }

        public void StartTest()
        {
           
        }

        public void EndTest()
        {
        }



        /// <summary>
        /// Asks for the users management window, naming FlowTouchMain as the window the request
        /// comes from.
        /// </summary>
        public void OpenUsersManagement()
        {
            messageRouter.HandleMessage(new EventWindowsUsersManagementMessage { Event = EventWindows.FlowTouchMain });
        }

        /// <summary>
        /// Toggles the block, writes the new value to FlowBaseConfig.TeacherAtention, and
        /// broadcasts it. The message's blockVpads is the value after the toggle.
        /// </summary>
        public void BlockTeacherAttention()
        {
            BlockSession = !BlockSession;
            FlowBaseConfig.TeacherAtention = BlockSession;
            messageRouter.HandleMessage(new TeacherAttentionMessage
            {
                blockVpads = BlockSession
            });
        }
        /// <summary>
        /// Switches between the normal and touch main windows. Nothing happens while the session is
        /// in Voting, Results, NoLicense or End.
        /// </summary>
        public void OpenTouchMode()
        {
            FlowSessionStatus sessionStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;

            if (FlowSessionStatus.Voting == sessionStatus ||
                FlowSessionStatus.Voting == sessionStatus ||
                FlowSessionStatus.Results == sessionStatus ||
                FlowSessionStatus.Voting == sessionStatus ||
                FlowSessionStatus.Results == sessionStatus ||
                FlowSessionStatus.NoLicense == sessionStatus ||
                FlowSessionStatus.End == sessionStatus)
            {
                return;
            }

            // The event is chosen from the mode before the flip: in touch mode it announces
            // FlowMain (leaving), otherwise FlowTouchMain (entering). This instance registered for
            // that message in its constructor, which is what drives AddHandlers and
            // RemoveHandlers.
            messageRouter.HandleMessage(new EventWindowOpenTouchModeMessage
            {
                Event = FlowBaseConfig.TouchMode ? EventWindows.FlowMain : EventWindows.FlowTouchMain
            });

            // The flip comes after the window event, so the handlers of that event still see the
            // old value of FlowBaseConfig.TouchMode. The TouchModeMessage then carries the new
            // value.
            FlowBaseConfig.TouchMode = !FlowBaseConfig.TouchMode;

            messageRouter.HandleMessage(new TouchModeMessage { TouchMode = FlowBaseConfig.TouchMode });
        }

        /// <summary>
        /// On entering touch mode it refreshes the raise-hand display, adds the touch-only handlers
        /// and recomputes the question button state. On leaving, it returns to the home page and
        /// removes those handlers. Other Event values are ignored.
        /// </summary>
        private void HandleEventWindowOpenTouchModeMessage(EventWindowOpenTouchModeMessage msg)
        {
            if (msg.Event == EventWindows.FlowTouchMain)
            {
                RiseHand();
                AddHandlers();
                EnableQuestionButton();
            }
            
            else if (msg.Event == EventWindows.FlowMain)
            {
                SetHomePageTouch();
                RemoveHandlers();
            }
        }

        /// <summary>
        /// Recomputing the participant count also recomputes AreParticipants, which is what enables
        /// or disables the question button.
        /// </summary>
        public void EnableQuestionButton()
        {
            refreshNumParticipants();
        }

        public void OpenShowNotificationsWindow()
        {
            messageRouter.HandleMessage(new EventWindowsNotificationsHistoryMessage { Event = EventWindows.FlowTouchMain });
        }

        public void OpenSessionManagement()
        {
            messageRouter.HandleMessage(new EventWindowsSessionManagement { Event = EventWindows.FlowTouchMain });
        }

        /// <summary>
        /// These read-only properties return the instances created with this view model, letting
        /// the view bind to them by name.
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
        public CRQuestionViewModel CRQuestionViewModel
        {
            get { return crQuestionViewModel; }
        }

        public QuestionLaunchTouchViewModel QuestionLaunchTouchViewModel
        {
            get { return questionLaunchTouchViewModel; }
        }

        /// <summary>
        /// Each Set*Question method follows the same order: switch to the page, load the question's
        /// previous settings through SetOldInfoQuestion, then make it the question the
        /// ImpromptuStart methods will launch.
        /// </summary>
        public void SetTrueFalseQuestion()
        {
            SetTfPageTouch();
            tfQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = tfQuestionViewModel;
        }

        public void SetMCQuestion()
        {
            SetMcPageTouch();
            mcQuestionViewModel.SetOldInfoQuestion();
            currentImpromptuQuestionViewModel = mcQuestionViewModel;
        }

        /// <summary>
        /// The last four Set*Question methods first check the matching disable flag, so a
        /// restricted type leaves both the page and the current question unchanged.
        /// </summary>
        public void SetMAQuestion()
        {
            if (DisableMa)
                return;

            SetMaPageTouch();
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

            SetNuPageTouch();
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
        /// The boolean passed to StartQuestion is false for the full-screen start and true for the
        /// partial-screen start.
        /// </summary>
        public void ImpromptuStartQuestionFullScreen()
        {
            currentImpromptuQuestionViewModel.StartQuestion(false);
        }

        public void ImpromptuStartQuestionPartialScreen()
        {
            currentImpromptuQuestionViewModel.StartQuestion(true);
        }

        /// <summary>
        /// In touch mode, minimizing is refused while the session is in End or Voting. Otherwise a
        /// MinimiceMainMessage is sent with the session status as text.
        /// </summary>
        public void Minimize()
        {
            FlowSessionStatus sessionStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status;

            if (FlowBaseConfig.TouchMode &&
                (sessionStatus == FlowSessionStatus.End || sessionStatus == FlowSessionStatus.Voting))
            {
                return;
            }

            messageRouter.HandleMessage(new MinimiceMainMessage
                {
                    aplicationStatus = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession.Status.ToString()
                });
        }

        /// <summary>
        /// Mirrors FlowBaseConfig.OperationInProcess into IsMainBlock and hides any alert, whatever
        /// the message holds.
        /// </summary>
        public void HandleOperationIsProcessMessage(IsOperationInProcessMessage msg)
        {
            IsMainBlock = FlowBaseConfig.OperationInProcess;

            // Hide alert message
            ShowAlert = false;
        }

        /// <summary>
        /// While an operation is in progress, modal windows do not change IsMainBlock, so closing a
        /// modal cannot lift the block an operation set.
        /// </summary>
        public void HandleModalWindowsIsShowing(ModalWindowsIsShowingMessage msg)
        {
            if (!FlowBaseConfig.OperationInProcess)
            {
                IsMainBlock = msg.Show;
            }
        }

        /// <summary>
        /// Outside touch mode, only a message with both loadSession and detectDevices set resets
        /// the channel list to a "find channel" placeholder. In touch mode, any source other than
        /// Session shows a loading popup: the loading text when loadSession is set, otherwise the
        /// sending-to-devices text.
        /// </summary>
        public void HandleGotoPageWindowsSendingMessage(GotoPageWindowsSendingMessage msg)
        {
            if (!FlowBaseConfig.TouchMode)
            {
                if (msg.loadSession && msg.detectDevices)
                {
                    _ChannelsDevices = new List<KeyValuePair<string, string>>();
                    _ChannelsDevices.Add(new KeyValuePair<String, string>(rm.GetString("mainvm_dm_find_channel"), string.Empty));
                    RaisePropertyChanged("ChannelsDevices");
                }
            }
            else
            {
                if (msg.source != FlowQuestionSource.Session)
                {
                    PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
                    if (msg.loadSession)
                    {
                        PopUpViewModel.ContentMessage = rm.GetString("mainvm_loading");
                        PopUpViewModel.HeaderText = rm.GetString("mainvm_loading");
                    }
                    else
                    {
                        PopUpViewModel.ContentMessage = rm.GetString("mainvm_sending_to_devices");
                        PopUpViewModel.HeaderText = rm.GetString("mainvm_sending_to_devices_Title");
                    }
                    
                    PopUpViewModel.Show = true;
                    ShowAlert = true;
                }
            }
        }

        /// <summary>
        /// A null popup in the message leaves everything as it is. Otherwise the message's popup
        /// replaces this view model's own, so later handlers show and hide that replacement, with
        /// whatever callbacks it carries.
        /// </summary>
        public void HandleStopQuestionCountDownMessage(StopQuestionCountDownMessage msg)
        {
            if (msg.popUpViewModel == null)
            {
                return;
            }

            PopUpViewModel = msg.popUpViewModel;
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Hides the popup that the stop-countdown handler showed.
        /// </summary>
        public void HandleRestartCountDownQuestionMessage(RestartCountDownQuestionMessage msg)
        {
            if (PopUpViewModel == null)
            {
                return;
            }

            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Sends the script view to the home page, then turns the popup into a loading popup with
        /// the "ending" text and shows it. HandleQuestionEndProcessMessage is what hides it again.
        /// </summary>
        public void HandleQuestionEndMessage(QuestionEndMessage msg)
        {
            if (PopUpViewModel == null)
            {
                return;
            }

            ExecuteScriptFunction("gotoHomePageTouch");
            PopUpViewModel.Show = false;
            ShowAlert = false;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            PopUpViewModel.ContentMessage = rm.GetString("mainvm_ending");
            PopUpViewModel.HeaderText = rm.GetString("mainvm_ending");
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// Ends the question-ending phase: hides the popup, hides the script-side loading indicator
        /// and clears FlowBaseConfig.OperationInProcess. Clearing that flag is what lets
        /// HandleModalWindowsIsShowing control IsMainBlock again.
        /// </summary>
        public void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            Log.Debug("HandleQuestionEndProcessMessage");
            if (PopUpViewModel == null)
            {
                return;
            }

            PopUpViewModel.Show = false;
            ShowAlert = false;
            ExecuteScriptFunction("main_hide_loadingTouch");
            FlowBaseConfig.OperationInProcess = false;
            Log.Debug("HandleQuestionEndProcessMessage finished!");
        }

        public void HandleImpromptuQuestionStartCanceled(ImpromptuQuestionStartCanceled msg)
        {
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Called on entering touch mode. It does the same update as HandleRiseHandMessage.
        /// Example: numOfRisHands 2 gives "2" and shows notifications; 0 gives "0" and hides them.
        /// </summary>
        public void RiseHand()
        {
            numOfRiseHand = FlowBaseConfig.numOfRisHands.ToString();
            AreRiseHandNotifications = FlowBaseConfig.numOfRisHands > 0;
        }

        public void HandleRiseHandMessage(RiseHandMessage msg)
        {
            numOfRiseHand = FlowBaseConfig.numOfRisHands.ToString();
            AreRiseHandNotifications = FlowBaseConfig.numOfRisHands > 0;
        }

        /// <summary>
        /// The repeated tests all compare against impromptu, so the condition is simply that the
        /// source is not impromptu. Any other source only hides the popup. An impromptu question
        /// also moves the script view and the page flags to the launching page.
        /// </summary>
        public void HandleQuestionSendAllDevicesMessage(QuestionSendAllDevicesMessage msg)
        {
            if (msg.source != FlowQuestionSource.impromptu &&
                msg.source != FlowQuestionSource.impromptu &&
                msg.source != FlowQuestionSource.impromptu &&
                msg.source != FlowQuestionSource.impromptu &&
                msg.source != FlowQuestionSource.impromptu &&
                msg.source != FlowQuestionSource.impromptu)
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
                return;
            }

            ExecuteScriptFunction("gotoQuestionLauchingPageTouch", string.Empty);
            SetQuestionLaunchingPageTouch();
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Moves the page flags to the home page and hides the popup.
        /// </summary>
        public void HandleBacktoQuestionLaunchPage(BacktoQuestionLaunchPage msg)
        {
            SetHomePageTouch();
            PopUpViewModel.Show = false;
            ShowAlert = false;
        }

        /// <summary>
        /// Set in the constructor and replaced only by HandleStopQuestionCountDownMessage, which
        /// passes on non-null values only.
        /// </summary>
        public PopUpViewModel PopUpViewModel
        {
            get { return _popUpViewModel; }
            set { SetProperty(ref _popUpViewModel, value); }
        }

        public bool ShowAlert
        {
            get { return _showAlert; }
            set { SetProperty(ref _showAlert, value); }
        }

        public FlowTestDefinitionDTO TDdto { get; set; }

        #endregion

        public void endImage()
        {
            
        }

        /// <summary>
        /// Writes the given text to standard output.
        /// </summary>
        public void ConsoleLog(string text)
        {

            Console.WriteLine(text);
        }

        /// <summary>
        /// Returns the keys of EnumerationUtils.QuestionTimes as a string array.
        /// </summary>
        public Array getQuestionTimes()
        {
            return EnumerationUtils.QuestionTimes.Keys.ToArray<string>();
        }

        /// <summary>
        /// Only the "tfQuestionViewModel" case acts, and only by writing a fixed word to the
        /// console for each of three parameter names. Every other view model name does nothing.
        /// </summary>
        public void GetPropertyFromViewModel(string paramName, string viewModelName)
        {
            switch (viewModelName)
            {
                case "tfQuestionViewModel":
                    if(paramName == "SelectedTime")
                    {
                        Console.WriteLine("selectedtime");
                    }
                    if (paramName == "SelectedPenalty")
                    {
                        Console.WriteLine("selectedPenalty");
                    }
                    if (paramName == "SelectedAnswerNumber")
                    {
                        Console.WriteLine("selectedanswernumber");
                    }
                    break;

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

        /// <summary>
        /// Shows an error popup whose accept button hides it, then picks the text from the error
        /// code. FlowErrorCodes.Exception and any code without its own case both get the
        /// "main_error_unknown" text.
        /// </summary>
        public void ShowGenericErrorMessageHandler(MainShowGenericErrorMessage message)
        {
            PopUpViewModel.Show = true;
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.ERROR;
            ShowAlert = true;
            PopUpViewModel.ClickAcceptButtonCallback = HidePopupAlert;

            switch (message.ErrorCode)
            {
                case FlowErrorCodes.UnauthorizedAccessException:
                    PopUpViewModel.ContentMessage = rm.GetString("main_loadTest_warn_blockedfile");
                    break;
                case FlowErrorCodes.Exception:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_unknown");
                    break;
                case FlowErrorCodes.FileError:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_corruptedFile");
                    break;
                case FlowErrorCodes.PowerPointBusy:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_pptbusy");
                    break;
                case FlowErrorCodes.PowerPointException:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_pptexception");
                    break;
                case FlowErrorCodes.UnsuportedQuestionContent:
                    PopUpViewModel.ContentMessage = rm.GetString("main_unsoported_question_content");
                    break;
                case FlowErrorCodes.TooMuchOptions:
                    PopUpViewModel.ContentMessage = rm.GetString("main_warning_too_much_options");
                    break;
                default:
                    PopUpViewModel.ContentMessage = rm.GetString("main_error_unknown");
                    break;
            }
        }
    }
}
