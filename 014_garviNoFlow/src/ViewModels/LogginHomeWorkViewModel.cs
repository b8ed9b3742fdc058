/*
 * Drives the homework download dialog in two steps. Login sends the entered id and password to
 * HomeWorkService to fetch a definition. SetHomeWorkDefinitionInfo then either shows the returned
 * text as an error or parses it as XML into a summary, setting PrepareHomeWork to show the confirm
 * step. GetHomeWorkClick closes the dialog, asks the service for the homework session and clears
 * the credentials. HomeWorkLoaded then routes the resulting stream to session loading or reports
 * an error. The popup model shows a wait message during the definition request and is hidden when
 * its callback arrives.
 */
using System;
using System.Text;
using garviNo.FlowUtils.messages;
using garviNo.Flow.ViewModels;
using System.Management.Instrumentation;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Cornerstone.Configuration;
using System.Xml;
using System.IO;
using FlowDomain;
using garviNo.FlowUtils;

namespace garviNo.Flow.ViewModels
{
    public class LogginHomeWorkViewModel : FlowViewModel
    {
        /// <summary>
        /// One instance, created in the constructor, serves both the definition request and the
        /// session download.
        /// </summary>
        HomeWorkService service;
        private String _homeworkId;
        private String _hwPassword;
        private String _textArea;
        private String _valueArea;
        private String _tuser;
        private String _tpassword;
        private String _tlogin;
        private String _tGetHomeWork;
        private Boolean _prepareHomeWork;
        private Boolean _visibleErrorMessage;
        private string _terror;
        private string _textTitleAlert;
        private string _textTitleAlert2;
        private string _textAdvice;
        private string _homeworkTitleText;
        private string _homeworkLimitAdviceText;
        private PopUpViewModel _popUpViewModel;
        private bool _showAlert;

        /// <summary>
        /// ChangeStringsLocalization runs before PopUpViewModel exists, which works because it only
        /// sets label strings.
        /// </summary>
        public LogginHomeWorkViewModel()
        {
            ChangeStringsLocalization();
            PopUpViewModel = new PopUpViewModel();
            service = new HomeWorkService();
            IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";
        }


        /// <summary>
        /// Bound to the id input; Login requires it to be non-empty, and GetHomework and
        /// CloseWindow clear it.
        /// </summary>
        public String HomeworkId
        {
            get
            {
                return _homeworkId;
            }
            set
            {
                this.SetProperty(ref _homeworkId, value, () => this.HomeworkId);
            }
        }

        public String HWPassword
        {
            get
            {
                return _hwPassword;
            }
            set
            {
                this.SetProperty(ref _hwPassword, value, () => this.HWPassword);
            }
        }

        public String TextArea
        {
            get
            {
                return _textArea;
            }
            set
            {
                this.SetProperty(ref _textArea, value, () => this.TextArea);
            }
        }

        public String ValueArea
        {
            get
            {
                return _valueArea;
            }
            set
            {
                this.SetProperty(ref _valueArea, value, () => this.ValueArea);
            }
        }

        public String tUser
        {
            get
            {
                return _tuser;
            }
            set
            {
                this.SetProperty(ref _tuser, value, () => this.tUser);
            }
        }

        public String tPassword
        {
            get
            {
                return _tpassword;
            }
            set
            {
                this.SetProperty(ref _tpassword, value, () => this.tPassword);
            }
        }

        public String tLogin
        {
            get
            {
                return _tlogin;
            }
            set
            {
                this.SetProperty(ref _tlogin, value, () => this.tLogin);
            }
        }

        public String tGetHomeWork
        {
            get
            {
                return _tGetHomeWork;
            }
            set
            {
                this.SetProperty(ref _tGetHomeWork, value, () => this.tGetHomeWork);
            }
        }

        /// <summary>
        /// True only after a correct definition arrives; it switches the dialog to the confirm step
        /// and is cleared on a new login, cancel, close or download.
        /// </summary>
        public Boolean PrepareHomeWork
        {
            get
            {
                return _prepareHomeWork;
            }
            set
            {

                this.SetProperty(ref _prepareHomeWork, value, () => this.PrepareHomeWork);
            }
        }

        /// <summary>
        /// Shown together with tError when the definition request reports failure; Login and a
        /// correct definition hide it again.
        /// </summary>
        public Boolean VisibleErrorMessage
        {
            get
            {
                return _visibleErrorMessage;
            }

            set
            {
                this.SetProperty(ref _visibleErrorMessage, value, () => this.VisibleErrorMessage);
            }
        }

        public String tError
        {
            get
            {
                return _terror;
            }

            set
            {
                this.SetProperty(ref _terror, value, () => this.tError);
            }
        }

        public String TextTitleAlert
        {
            get
            {
                return _textTitleAlert;
            }

            set
            {
                this.SetProperty(ref _textTitleAlert, value, () => this.TextTitleAlert);
            }
        }

        public String TextTitleAlert2
        {
            get
            {
                return _textTitleAlert2;
            }

            set
            {
                this.SetProperty(ref _textTitleAlert2, value, () => this.TextTitleAlert2);
            }
        }


        public String TextAdvice
        {
            get
            {
                return _textAdvice;
            }

            set
            {
                this.SetProperty(ref _textAdvice, value, () => this.TextAdvice);
            }
        }

        public String HomeworkTitleText
        {
            get
            {
                return _homeworkTitleText;
            }

            set
            {
                this.SetProperty(ref _homeworkTitleText, value, () => this.HomeworkTitleText);
            }
        }

        /// <summary>
        /// Set only when a definition arrives, not in ChangeStringsLocalization, so after a
        /// language change it keeps the previous language until the next fetch.
        /// </summary>
        public String HomeworkLimitAdviceText
        {
            get
            {
                return _homeworkLimitAdviceText;
            }

            set
            {
                this.SetProperty(ref _homeworkLimitAdviceText, value, () => this.HomeworkLimitAdviceText);
            }
        }

        public void SetModalMode(bool IsModelMode)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible = IsModelMode;
        }

        /// <summary>
        /// Does nothing when either field is empty, so neither the popup nor the error state
        /// changes.
        /// </summary>
        public void Login()
        {
            if (String.IsNullOrEmpty(HomeworkId) || String.IsNullOrEmpty(HWPassword))
            {
                return;
            }

            VisibleErrorMessage = false;
            PrepareHomeWork = false;

            LoadingTestDefnition();
            // The result arrives through SetHomeWorkDefinitionInfo, which hides the popup opened
            // just above.
            service.GetHomeworkDefinitionMessage(HomeworkId, HWPassword, SetHomeWorkDefinitionInfo);
        }

        private void LoadingTestDefnition()
        {
            PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;
            PopUpViewModel.ContentMessage = rm.GetString("hw_log_get_homework_definition");
            PopUpViewModel.HeaderText = rm.GetString("hw_log_get_homework_definition");
            PopUpViewModel.Show = true;
            ShowAlert = true;
        }

        /// <summary>
        /// On failure the string is shown as the error text. On success it must be XML, and if it
        /// is not, LoadXml throws XmlException with the popup already hidden and PrepareHomeWork
        /// already true.
        /// </summary>
        public void SetHomeWorkDefinitionInfo(String ValueAreaSended, Boolean Correct)
        {
            // Input error or server error
            if (!Correct)
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
                PrepareHomeWork = false;
                VisibleErrorMessage = true;
                tError = ValueAreaSended;
            }
            else
            {
                // The license's download limit is shown only when it is below
                // FlowBaseConfig.ShowHwAdviceOnLimitLowerThan. With a threshold of 10, a limit of
                // 5 fills the advice and a limit of 20 leaves it empty.
                int hwCountAllowed =  ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense().MaxHomeworkDownloads; ;
                HomeworkLimitAdviceText = String.Format(rm.GetString("HW_log_advice_load_homework_limitation"), hwCountAllowed);
                HomeworkLimitAdviceText = hwCountAllowed < FlowBaseConfig.ShowHwAdviceOnLimitLowerThan ? HomeworkLimitAdviceText : String.Empty;

                // Input correct
                PopUpViewModel.Show = false;
                ShowAlert = false;
                PrepareHomeWork = true;
                VisibleErrorMessage = false;

                String teacherName = String.Empty;
                String teacherEmail = String.Empty;
                String className = String.Empty;
                String hwDescription = String.Empty;

                XmlDocument doc = new XmlDocument();
                // With no resolver, external resources referenced by the text are not fetched
                // while the XML is loaded.
                doc.XmlResolver = null;
                doc.LoadXml(ValueAreaSended.Trim());

                // GetElementsByTagName searches the whole document, so the first element with each
                // name is used wherever it sits; a missing element leaves that field empty.
                XmlNode teacherNameNode = doc.GetElementsByTagName("teacherName").Item(0);
                if (teacherNameNode != null)
                {
                    teacherName = teacherNameNode.InnerText;
                }

                XmlNode teacherEmailNode = doc.GetElementsByTagName("teacherEmail").Item(0);
                if (teacherEmailNode != null)
                {
                    teacherEmail = teacherEmailNode.InnerText;
                }

                XmlNode classNameNode = doc.GetElementsByTagName("className").Item(0);
                if (classNameNode != null)
                {
                    className = classNameNode.InnerText;
                }

                XmlNode hwDescriptionNode = doc.GetElementsByTagName("hwDescription").Item(0);
                if (hwDescriptionNode != null)
                {
                    hwDescription = hwDescriptionNode.InnerText;
                }


                
                // Summary for the confirm step; its labels are fixed English text, not resource
                // strings, and a missing element shows as an empty value.
                this.ValueArea = "Teacher name: " + teacherName + " \n" + "Teacher Email: " + teacherEmail + " \n" + "Class name: " + className + " \n" + "Test description: " + hwDescription;
            }
        }

        public void GetHomeWorkClick()
        {
            GetHomework();
        }

        public void CancelGetHomeWork()
        {
            PrepareHomeWork = false;
        }

        /// <summary>
        /// Resets the confirm step and the credentials before closing, so the dialog is empty when
        /// reopened.
        /// </summary>
        public void CloseWindow() {
            PrepareHomeWork = false;
            HomeworkId = String.Empty;
            HWPassword = String.Empty;

            messageRouter.HandleMessage(new EventWindowsHomeworkMessage() { Event = EventWindows.Close });
        }

        /// <summary>
        /// Closes the dialog before the download starts. The current id and password are passed to
        /// the service before both fields are cleared, so the request still uses them.
        /// </summary>
        private void GetHomework()
        {
            messageRouter.HandleMessage(new EventWindowsHomeworkMessage() { Event = EventWindows.Close});

            service.GetHomeworkSession(HomeworkId, HWPassword, HomeWorkLoaded);

            PrepareHomeWork = false;
            HomeworkId = String.Empty;
            HWPassword = String.Empty;
        }

        /// <summary>
        /// A failure with a stream reports a generic exception error, and a failure without one
        /// sends SetHomeWorkDefinitionInfoMessage with Correct false. On success it switches to the
        /// sending page and hands the stream to session loading.
        /// </summary>
        private void HomeWorkLoaded(Boolean fail, MemoryStream stream)
        {
            if (fail)
            {
                if (stream != null)
                {
                    messageRouter.HandleMessage(new MainShowGenericErrorMessage(FlowErrorCodes.Exception));
                }
                else
                {
                    messageRouter.HandleMessage(new SetHomeWorkDefinitionInfoMessage() { Correct = false });
                }
            }
            else
            {
                // The page switch is queued asynchronously, and then the load message is handled
                // synchronously.
                messageRouter.HandleAsyncMessage(new GotoPageWindowsSendingMessage() { loadSession = true });
                messageRouter.HandleMessage(new SessionLoadHomeWorkMessage() { HomeWorkSession = stream, loadSession = true });
            }
        }

        private void HidePopup() {
            ShowAlert = false;
            PopUpViewModel.Show = false;
        }

        public PopUpViewModel PopUpViewModel {
            get { return _popUpViewModel; }
            set {
                this.SetProperty(ref _popUpViewModel, value, () => PopUpViewModel);
            }
        }
        public bool ShowAlert {
            get { return _showAlert; }
            set {
                this.SetProperty(ref _showAlert, value, () => ShowAlert);
            }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// silentChange is ignored, and ValueArea and tError keep their current text.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            tUser = rm.GetString("hw_log_Homework_id");
            tLogin = rm.GetString("hw_log_Donwload_b_connect");
            tPassword = rm.GetString("hw_log_password");
            tGetHomeWork = rm.GetString("hw_log_b_get_homework");
            TextAdvice = rm.GetString("hw_log_warning");
            TextTitleAlert = rm.GetString("hw_advise_title");
            HomeworkTitleText = rm.GetString("hw_homework_title");
            TextTitleAlert2 = rm.GetString("hw_advise_download_title");
        }


        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
        }

    }
}
