/*
 * Drives the main window. It owns the question container and four popup view models, turns toolbar
 * clicks into MainController or ImportController calls, and answers messages from messageRouter
 * with popup and window-state changes. The constructor registers the lasting handlers. The
 * loading-mask and hide-popup handlers are added just before an operation that may send them, and
 * each removes itself after one message. Each popup change made here ends in UpdatePopupVisible,
 * which folds all five popup flags into one and enables or disables the main tab elements through
 * script calls. Save, save-as and homework publishing are gated on question validity.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.FlowUtils.messages;
using System;

namespace garviNo.TestBuilder.ViewModels
{
	public class TBMainViewModel : TBViewModel
	{

		/// <summary>
		/// Resolved in the constructor before _updateTBTitle runs, which reads its FilePath.
		/// </summary>
		MainController _mainController;
		// Aliases
		TBPrintAssistantViewModel _printAssistantVM = new TBPrintAssistantViewModel();
		/// <summary>
		/// These popup models exist from construction; the constructor links each one back to this
		/// view model with SetParent.
		/// </summary>
		TestDefinitionPropertiesViewModel _testPropsVM = new TestDefinitionPropertiesViewModel();
		TBMainOptionsViewModel _mainOptionsVM = new TBMainOptionsViewModel();
		TBHomeworkViewModel _homeworkVM = new TBHomeworkViewModel();

		// Main container
		TBMainContainerViewModel _mainContainterViewModel;
		public TBMainContainerViewModel MainContainterViewModel { get { return _mainContainterViewModel; } }

		// Popup Alias
		public TBPrintAssistantViewModel PrintAssistantVM { get { return _printAssistantVM; } }
		public TestDefinitionPropertiesViewModel TestPropsVM { get { return _testPropsVM; } }
		public TBMainOptionsViewModel MainOptionsVM { get { return _mainOptionsVM; } }
		public TBHomeworkViewModel HomeworkVM { get { return _homeworkVM; } }

		// Question Edition Enabled
		public bool EnableQuestionEdition { get { return (_mainContainterViewModel._questionVMList.Count > 0); } }

		// InvalidQuestions
		public bool InvalidQuestions {
			// True when any question in the container reports IsValid false; an empty list gives
			// false. The value is recomputed on each read.
			get {
				bool invalid = false;
				foreach (TBQuestionListElementViewModel qVM in _mainContainterViewModel._questionVMList)
				{
					if (qVM.IsValid)
					{

					}
					else
					{
						invalid = true;
					}
				}
				return invalid; 
			} 
		}

		/// <summary>
		/// The container is created first because it receives this view model, and the question
		/// properties read its list.
		/// </summary>
		public TBMainViewModel()
		{
			// Add Main container

			_mainContainterViewModel = new TBMainContainerViewModel(this);
			_mainController = ApplicationContainer.Instance.ResolveConcrete<MainController>();

			// Init Messaging
			messageRouter.AddHandler<ChangeLanguageMessage>(HandleChangeLanguageMessage);
			messageRouter.AddHandler<TestDefLoadedMessage>(TestLoadedHandler);
			messageRouter.AddHandler<ShowGenericErrorMessage>(ShowGenericErrorMessageHandler);
			messageRouter.AddHandler<ShowPopupMessage>(ShowPopupMessageHandler);
			messageRouter.AddHandler<RefreshTBTitleMessage>(RefreshTBTitleMessageHandler);
			messageRouter.AddHandler<LockUnlockMainWindowMessage>(LockUnlockMainWindowMessageHandler);
			


			// Sets the plain window title; _updateTBTitle at the end of the constructor adds the
			// file path prefix.
			ChangeStringsLocalization(false);

			
			_popupViewModel = new TBPopupViewModel();
			// Raised explicitly because the field is assigned directly, bypassing the
			// PopupViewModel setter.
			RaisePropertyChanged("PopupViewModel");

			// Feature switches are read from TBGlobalConfig once, here.
			ImportFormPPTAvailable = TBGlobalConfig.ImportFromPPTAvailable;
			PreviewAvailable = TBGlobalConfig.PreviewAvailable;
			PrintAvailable = TBGlobalConfig.PrintAvailable;
			_printAssistantVM.SetParent(this);
			_testPropsVM.SetParent(this);
			_homeworkVM.SetParent(this);
			_mainOptionsVM.SetParent(this);

			_updateTBTitle();
		}

		bool _printAvailable;
		public bool PrintAvailable
		{
			get { return _printAvailable; }
			set
			{
				SetProperty("PrintAvailable", ref _printAvailable, value);
			}
		}

		bool _previewAvailable;
		public bool PreviewAvailable
		{
			get { return _previewAvailable; }
			set
			{
				SetProperty("PreviewAvailable", ref _previewAvailable, value);
			}
		}

		bool _importFormPPTAvailable;
		public bool ImportFormPPTAvailable
		{
			get { return _importFormPPTAvailable; }
			set
			{
				SetProperty("ImportFormPPTAvailable", ref _importFormPPTAvailable, value);
			}
		}

		TBPopupViewModel _popupViewModel;
		public TBPopupViewModel PopupViewModel { get { return _popupViewModel; } set { SetProperty("PopupViewModel", ref _popupViewModel, value); } }

		bool _showAlert;
		/// <summary>
		/// Each read also writes the current value to the console.
		/// </summary>
		public bool ShowAlert { get {
				Console.WriteLine("ShowAlertValue: " + _showAlert);
				return _showAlert;
			} set {
				SetProperty("ShowAlert", ref _showAlert, value); } }

		/// <summary>
		/// "tabAllowed" while no popup is open and empty while one is; UpdatePopupVisible keeps it
		/// in step.
		/// </summary>
		string _tabClass = "tabAllowed";
		public string TabClass {
			get { return _tabClass; }
			set {SetProperty("TabClass", ref _tabClass, value); }
		}

		bool _popupVisible;
		/// <summary>
		/// Recomputes from all five popup flags, so closing one popup while another is open keeps
		/// the main tabs disabled.
		/// </summary>
		public void UpdatePopupVisible()
		{
			_popupVisible = _popupViewModel.Show || _testPropsVM.ShowTestPropertiesPopUp || _printAssistantVM.ShowAssistant || _homeworkVM.ShowHomeworkPopup || _mainOptionsVM.ShowOptionsPopup;
			TabClass = _popupVisible ? string.Empty : "tabAllowed";
			if (_popupVisible) { ExecuteScriptFunction("DisableMainTabElements"); } else { ExecuteScriptFunction("EnableMainTabElements"); }
			
		}

		bool _isMainBlocked;
		public bool IsMainBlocked { get { return _isMainBlocked; } set { SetProperty("IsMainBlocked", ref _isMainBlocked, value); } }

		/// <summary>
		/// Sends the Open window event through messageRouter.
		/// </summary>
		public void OnSpinnakerReady()
		{
			messageRouter.HandleMessage(new EventWindowsMainWindowMessage(FlowUtils.EventWindows.Open));
		}

        public void CloseApp()
        {
			// Registered so that a HidePopupMessage sent while closing hides the popup.
			messageRouter.AddHandler<HidePopupMessage>(HidePopupHandler);
			_mainController.Close();
        }

		public void MinimizeApp()
		{
			messageRouter.HandleMessage(new EventWindowsMainWindowMessage(FlowUtils.EventWindows.Minimice));
		}

		public void MaximizeApp()
		{
			messageRouter.HandleMessage(new EventWindowsMainWindowMessage(FlowUtils.EventWindows.Maximice));
		}

        public void NewTestClick()
        {
			_mainController.NewTest();
        }
        public void LoadClick()
		{
			// Both handlers are added before the load starts so the loading mask and its removal
			// are caught; each removes itself after one message.
			messageRouter.AddHandler<ShowLoadingMaskMessage>(ShowLoadingMaskHandler);
			messageRouter.AddHandler<HidePopupMessage>(HidePopupHandler);
			_mainController.LoadTest();
			// Reads FilePath as it stands when LoadTest returns.
			_updateTBTitle();
		}
		public void SaveTestClick()
		{
			// Saving needs the previewed question to be valid and no invalid question in the list;
			// otherwise the misconfigured-question error popup is shown.
			if(MainContainterViewModel.IsPreviewedQuestionValid() && !InvalidQuestions)
            {
				// Set before branching, so it is already in place if the properties popup opens
				// instead of an immediate save.
				_mainController.IsSaveAs = false;
				// Saves at once only when test properties were edited and no time review is
				// pending; otherwise the properties popup opens filled with current values.
				if (_mainController.TestPropsEdited && !_mainController.ReviewTestTime)
				{
					_mainController.SaveTest();
				}
				else
				{
					TestPropsVM.UpdateVMValues(_mainController.GetTestDefinition(),true);
					TestPropsVM.ShowTestPropertiesPopUp = true;
				}
			}
            else
            {
				// Shows the error directly, not through messageRouter.
				ShowGenericErrorMessageHandler(new ShowGenericErrorMessage(FlowDomain.FlowErrorCodes.MisconfiguredQuestion));
            }
		}

		/// <summary>
		/// Same gate and branching as SaveTestClick, with IsSaveAs true and SaveTestAs as the
		/// direct path.
		/// </summary>
		public void SaveAsClick()
		{
			if (MainContainterViewModel.IsPreviewedQuestionValid() && !InvalidQuestions)
			{
				_mainController.IsSaveAs = true;
				if (_mainController.TestPropsEdited && !_mainController.ReviewTestTime)
				{
					_mainController.SaveTestAs();
				}
				else
				{
					TestPropsVM.UpdateVMValues(_mainController.GetTestDefinition(), true);
					TestPropsVM.ShowTestPropertiesPopUp = true;
				}
			}
			else
			{
				ShowGenericErrorMessageHandler(new ShowGenericErrorMessage(FlowDomain.FlowErrorCodes.MisconfiguredQuestion));
			}
		}

		public void TestPropertiesClick() 
		{
			// Passes false here, while both save paths pass true.
			TestPropsVM.UpdateVMValues(_mainController.GetTestDefinition(), false);
			TestPropsVM.ShowTestPropertiesPopUp = true;
		}

		public void PrintOptionsClick() 
		{
			PrintAssistantVM.updateViewModel(_mainController.GetTestDefinition());
			PrintAssistantVM.ShowAssistant = true;
		}

		public void ImportFromFlowClick() {
			// Blocks the main window before the import; in this class only
			// ShowGenericErrorMessageHandler and LockUnlockMainWindowMessageHandler set it back to
			// false.
			IsMainBlocked = true;
			messageRouter.AddHandler<ShowLoadingMaskMessage>(ShowLoadingMaskHandler);
			messageRouter.AddHandler<HidePopupMessage>(HidePopupHandler);
			// A new controller is resolved from the container on each click.
			ApplicationContainer.Instance.ResolveConcrete<ImportController>().ImportFromFlowAction();
		}
		public void ImportFromPptClick() {
			IsMainBlocked = true;
			messageRouter.AddHandler<ShowLoadingMaskMessage>(ShowLoadingMaskHandler);
			messageRouter.AddHandler<HidePopupMessage>(HidePopupHandler);
			ApplicationContainer.Instance.ResolveConcrete<ImportController>().ImportFromPPTAction();
		}

        public void PublishHomeworkClick()
		{
			if (MainContainterViewModel.IsPreviewedQuestionValid() && !InvalidQuestions)
			{
				HomeworkVM.ResetVMValues();
				HomeworkVM.ShowHomeworkPopup = true;
				// Tracked only when the popup actually opens.
				FlowUtils.Services.StatsManager.trackEvent("Homework", "Publish", "Clicked");
			}
			else
			{
				ShowGenericErrorMessageHandler(new ShowGenericErrorMessage(FlowDomain.FlowErrorCodes.MisconfiguredQuestion));
			}
		}
		public void OptionsClick()
		{
			MainOptionsVM.ShowOptionsPopup = true;
		}
		public void HelpClick() { _mainController.Help(); }

		// MESSAGES
		//Message handlers
		public void AddLoadingMaskHandlers()
		{
			// Same handler pair the click methods register, for callers that start a loading
			// operation themselves.
			messageRouter.AddHandler<ShowLoadingMaskMessage>(ShowLoadingMaskHandler);
			messageRouter.AddHandler<HidePopupMessage>(HidePopupHandler);
		}
        /// <summary>
        /// Shows a LOADING popup with the loading header, then unregisters itself, so only the
        /// first mask message after each registration is handled.
        /// </summary>
        public void ShowLoadingMaskHandler(ShowLoadingMaskMessage message)
        {
            PopupViewModel.Show = true;
            PopupViewModel.MessageType = (int)TBPopupViewModel.PopupMessageTypes.LOADING;
            PopupViewModel.HeaderText = rm.GetString("main_popup_loading_test");
            ShowAlert = true;
            messageRouter.RemoveHandler<ShowLoadingMaskMessage>(ShowLoadingMaskHandler);
            UpdatePopupVisible();
        }
        /// <summary>
        /// Hides the popup and unregisters itself; the next popup or loading operation registers it
        /// again.
        /// </summary>
        public void HidePopupHandler(HidePopupMessage message)
        {
            HidePopup();
			messageRouter.RemoveHandler<HidePopupMessage>(HidePopupHandler);
			UpdatePopupVisible();
        }
        public void ShowPopupMessageHandler(ShowPopupMessage message) 
		{
			// Each shown popup arms the hide handler so that a later HidePopupMessage closes it.
			messageRouter.AddHandler<HidePopupMessage>(HidePopupHandler);
			PopupViewModel.MessageType = (int)message.MessageType;
			switch (message.MessageType)
			{
				// MESSAGE and CONFIRM set a cancel callback; other types keep any callback left from an
				// earlier popup.
				case (TBPopupViewModel.PopupMessageTypes.MESSAGE):
					// Set data
					PopupViewModel.ClickAcceptButtonCallback = message.OkCallback;
					PopupViewModel.ClickCancelButtonCallback = message.KoCallback;
					PopupViewModel.HeaderText = message.Title;
					PopupViewModel.ContentMessage = message.Message;

					break;
				case (TBPopupViewModel.PopupMessageTypes.ERROR):
					// Set data
					PopupViewModel.ClickAcceptButtonCallback = message.OkCallback;
					PopupViewModel.HeaderText = message.Title;
					PopupViewModel.ContentMessage = message.Message;
					break;
				case (TBPopupViewModel.PopupMessageTypes.CONFIRM):
					// Set data
					PopupViewModel.ClickAcceptButtonCallback = message.OkCallback;
					PopupViewModel.ClickCancelButtonCallback = message.KoCallback;
					PopupViewModel.HeaderText = message.Title;
					PopupViewModel.ContentMessage = message.Message;

					break;
				// LOADING and unknown types only set MessageType, keeping the previous header,
				// text and callbacks.
				default:
					break;
			}
			// Show popup
			PopupViewModel.Show = true;
			ShowAlert = true;
			UpdatePopupVisible();
		}

		/// <summary>
		/// Shows an ERROR popup whose accept button just hides it, and clears IsMainBlocked so a
		/// window blocked by an import is released. HeaderText is not set here, so the last header
		/// stays.
		/// </summary>
		public void ShowGenericErrorMessageHandler(ShowGenericErrorMessage message)
        {
			
			PopupViewModel.Show = true;
			PopupViewModel.MessageType = (int)TBPopupViewModel.PopupMessageTypes.ERROR;
			ShowAlert = true;
			PopupViewModel.ClickAcceptButtonCallback = HidePopup;
			IsMainBlocked = false;
			switch (message.errorCode)
            {
				case FlowDomain.FlowErrorCodes.UnauthorizedAccessException:
					PopupViewModel.ContentMessage = rm.GetString("main_error_blocked_file");
					break;
				// Exception and any unlisted code share the unknown-error text.
				case FlowDomain.FlowErrorCodes.Exception:
					PopupViewModel.ContentMessage = rm.GetString("main_error_unknown");
					break;
				case FlowDomain.FlowErrorCodes.FileError:
					PopupViewModel.ContentMessage = rm.GetString("main_error_corrupted_file");
					break;
				case FlowDomain.FlowErrorCodes.PowerPointBusy:
					PopupViewModel.ContentMessage = rm.GetString("main_error_ppt_busy");
					break;
				case FlowDomain.FlowErrorCodes.PowerPointException:
					PopupViewModel.ContentMessage = rm.GetString("main_error_ppt_exception");
					break;
				case FlowDomain.FlowErrorCodes.MisconfiguredQuestion:
                    PopupViewModel.ContentMessage = rm.GetString("main_error_review_misconfigured_question");
                    break;
                default:
					PopupViewModel.ContentMessage = rm.GetString("main_error_unknown");
					break;
			}
			UpdatePopupVisible();
		}

        private void RefreshTBTitleMessageHandler(RefreshTBTitleMessage obj)
        {
			_updateTBTitle();
        }

        /// <summary>
        /// Clears the previewed question before rebuilding the list, then previews the first
        /// question of the loaded test.
        /// </summary>
        public void TestLoadedHandler(TestDefLoadedMessage testLoaded)
        {
            MainContainterViewModel.PreviewedQuestionViewModel = null;
            MainContainterViewModel.UpdateQuestions();
            MainContainterViewModel.PreviewFirstQuestion();
        }
        public void LockUnlockMainWindowMessageHandler(LockUnlockMainWindowMessage msg)
        {
            // Lets other code lock or unlock the window through messageRouter.
            IsMainBlocked = msg.DoLock;
        }
        // Methods
        public void HidePopup()
        {
            PopupViewModel.Show = false;
			ShowAlert = false;
            UpdatePopupVisible();
        }

        /// <summary>
        /// Only raises a change, so bindings read the computed InvalidQuestions again.
        /// </summary>
        public void ValidateQuestions()
        {
			RaisePropertyChanged("InvalidQuestions");
		}

		private void _updateTBTitle()
        {
			// A null or whitespace FilePath gives the bare title; otherwise the title is prefixed
			// with the path and " - ".
			string filepath = String.IsNullOrWhiteSpace(_mainController.FilePath) ? string.Empty : _mainController.FilePath + " - ";
			TextTestBuilderTitle = filepath + rm.GetString("main_lb_window_title");
		}

		#region i18n

		string textNewTest;
		string textLoadTest;
		string textSaveTest;
		string textSaveAs;
		string textTestProperties;
		string textPrintOptions;
		string textPrintPreview;
		string textPrint;
		string textImportFFlow;
		string textImportFPpt;
		string textPublishHW;
		string textOptions;
		string textHelp;
		string _textImport;
		string _textTestBuilderTitle;
		

		public string TextNewTest { get { return textNewTest; } set { SetProperty("TextNewTest", ref textNewTest, value); } }
		public string TextLoadTest { get { return textLoadTest; } set { SetProperty("TextLoadTest", ref textLoadTest, value); } }
		public string TextSaveTest { get { return textSaveTest; } set { SetProperty("TextSaveTest", ref textSaveTest, value); } }
		public string TextSaveAs { get { return textSaveAs; } set { SetProperty("TextSaveAs", ref textSaveAs, value); } }
		public string TextTestProperties { get { return textTestProperties; } set { SetProperty("TextTestProperties", ref textTestProperties, value); } }
		public string TextPrintOptions { get { return textPrintOptions; } set { SetProperty("TextPrintOptions", ref textPrintOptions, value); } }
		public string TextPrintPreview { get { return textPrintPreview; } set { SetProperty("TextPrintPreview", ref textPrintPreview, value); } }
		public string TextPrint { get { return textPrint; } set { SetProperty("TextPrint", ref textPrint, value); } }
		public string TextImportFFlow { get { return textImportFFlow; } set { SetProperty("TextImportFFlow", ref textImportFFlow, value); } }
		public string TextImportFPpt { get { return textImportFPpt; } set { SetProperty("TextImportFPpt", ref textImportFPpt, value); } }
		public string TextPublishHW { get { return textPublishHW; } set { SetProperty("TextPublishHW", ref textPublishHW, value); } }
		public string TextOptions { get { return textOptions; } set { SetProperty("TextOptions", ref textOptions, value); } }
		public string TextHelp { get { return textHelp; } set { SetProperty("TextHelp", ref textHelp, value); } }
		public string TextImport { get { return _textImport; } set { SetProperty("TextImport", ref _textImport, value); } }
		public string TextTestBuilderTitle { get { return _textTestBuilderTitle; } set { SetProperty("TextTestBuilderTitle", ref _textTestBuilderTitle, value); } }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
			ChangeStringsLocalization();
		}

        /// <summary>
        /// Sets the title without the file path; the constructor and the RefreshTBTitleMessage
        /// handler call _updateTBTitle to add it back.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
			TextNewTest = rm.GetString("main_bb_new_Lesson");
			TextLoadTest = rm.GetString("main_bb_load"); 
			TextSaveTest = rm.GetString("main_bb_save_test");
			TextSaveAs = rm.GetString("main_bb_save_as");
			TextTestProperties = rm.GetString("main_bb_test_properties");
			TextPrintOptions = rm.GetString("main_bb_print_options");
			TextPrintPreview = rm.GetString("main_bb_print_preview");
			TextPrint = rm.GetString("main_bb_print");
			TextImport = rm.GetString("main_bb_import");
			TextImportFFlow = rm.GetString("main_bb_import_f_flow");
			TextImportFPpt = rm.GetString("main_bb_import_f_ppt");
			TextPublishHW = rm.GetString("main_bb_publishHomework");
			TextOptions = rm.GetString("main_bb_options");
			TextHelp = rm.GetString("main_bb_help");
			TextTestBuilderTitle = rm.GetString("main_lb_window_title");

		}
		#endregion
	}
}
