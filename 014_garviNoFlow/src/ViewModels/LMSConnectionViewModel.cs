/*
 * Runs the login form for a learning management system. ConnectToLMS trims the URL, shows a
 * loading popup and starts a worker thread on a nested LmsConect that copies the form values,
 * creates a client from the selected server index, logs in, and calls UpdateUILMSLogginMessage on
 * the parent form. On success that callback saves the settings, sets FlowBaseConfig.Conect, hands
 * the client to SessionController and requests any follow-up window recorded earlier; on failure
 * it shows a URL or login error. The flags Activo, ReadOnly, Desconectado and Conectado are
 * recomputed from FlowBaseConfig.Conect at construction, on open, after a successful login and on
 * disconnect.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading;
using System.Text;

using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using System.Collections;
using garviNo.FlowUtils;
using garviNo.Flow.Properties;
using garviNo.Flow.Services;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;

using Spin = Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class LMSConnectionViewModel : FlowViewModel
    {
        public LMSConnectionViewModel()
        {
            // Labels are loaded first. The popup and server list come next, and building the
            // server list also preselects the server stored in Settings.Default.serverType.
            ChangeStringsLocalization();


            this.PopUpViewModel = new PopUpViewModel();
            this.updateContentSourcesStrings();
            // Activo holds style class names for the server selector, and while connected it adds
            // disabledSelector. ReadOnly and the two connection flags follow the same
            // FlowBaseConfig.Conect value.
            this.Activo = (FlowBaseConfig.Conect) ? "selectBox Lms disabledSelector" : "selectBox Lms";
            this.RaisePropertyChanged("Activo");
            this.ReadOnly = FlowBaseConfig.Conect;
            this.Desconectado = !FlowBaseConfig.Conect;
            this.Conectado = FlowBaseConfig.Conect;
            UserName = Settings.Default.userName;
            // A missing stored URL becomes an empty string, which ConnectToLMS treats as nothing
            // to connect to.
            ServerURL = Settings.Default.serverURL ?? string.Empty;

            ConnectionMessage = string.Empty;
            

            // Listens for window events, so an open request can refresh the flags and record which
            // follow-up window to request after login.
            messageRouter.AddHandler<EventWindowsLmsConnectMessage>(HandleOpenLmsConect);

            IsTouchModeHeader = (FlowBaseConfig.TouchMode) ? "headerAll touchMode" : "headerAll";
        }
        
        #region ViewBinding properties
        private string _connectTitle;
        public string ConnectTitle
        {
            get { return _connectTitle; }
            set { this.SetProperty(ref _connectTitle, value, "ConnectTitle"); }
        }

        private string serverurl;

        public string ServerURL
        {
            get
            {
                return this.serverurl;
            }
            set
            {
                this.SetProperty(ref this.serverurl, value, "ServerURL");
            }
        }
        private bool desconectado;

        public bool Desconectado
        {
            get
            {
                return this.desconectado;
            }
            set
            {
                this.SetProperty(ref this.desconectado, value, "Desconectado");
            }
        }
        /// <summary>
        /// Set by SetThatWindowOpenBefore or by an open message, and read after a successful login
        /// to decide whether to request the grade-upload or groups window.
        /// </summary>
        private bool OpenStudentGrades;
        private bool OpenGroups;
        private bool conectado;
        public bool Conectado
        {
            get
            {
                return this.conectado;
            }
            set
            {
                this.SetProperty(ref this.conectado, value, "Conectado");
            }
        }

        private bool readOnly;

        public bool ReadOnly
        {
            get
            {
                return this.readOnly;
            }
            set
            {
                this.SetProperty(ref this.readOnly, value, "ReadOnly");
            }
        }
        private string activo;

        public string Activo
        {
            get
            {
                return this.activo;
            }
            set
            {
                this.SetProperty(ref this.activo, value, "Activo");
            }
        }

        private int servertype;
        
        /// <summary>
        /// Worker thread created anew by ConnectToLMS for each connection attempt.
        /// </summary>
        private Thread conect;

        /// <summary>
        /// Cleared by DisconnectFromLMS. Inside LmsConect the client is created in that object's
        /// own copy of this field, not in the parent's.
        /// </summary>
        private ILMSClient LmsClient;       

        private string _ServerSelected;
        public string ServerSelected
        {
            get { return this._ServerSelected; }
            set { this.SetProperty(ref this._ServerSelected, value, "ServerSelected"); }
        }

        /// <summary>
        /// Server names mapped to their index, built by updateContentSourcesStrings from
        /// EnumerationUtils.PossibleLMS.
        /// </summary>
        private Dictionary<string, int> _LmsServers;
        public IEnumerable<KeyValuePair<string, int>> LmsServers
        {
            // Yields the pairs of _LmsServers lazily, so each enumeration reads the dictionary as
            // it is at that moment.
            get
            {
                lock (LmsServers)
                    foreach (var contentSource in _LmsServers)
                        yield return contentSource;
            }
        }
        
        private string serverSelectedIndex;

        /// <summary>
        /// Index of the chosen server, kept as text. ConnectToLMS passes it on as the value
        /// LmsConect switches on, and a successful login stores it, parsed, as
        /// Settings.Default.serverType.
        /// </summary>
        public string ServerSelectedIndex
        {
            get
            {
                return this.serverSelectedIndex;
            }
            set
            {
                this.SetProperty(ref this.serverSelectedIndex, value, "ServerSelectedIndex");
            }
        }

        private string tuser;
        public string tUser
        {
            get
            {
                return this.tuser;
            }
            set
            {
                this.SetProperty(ref this.tuser, value, "tUser");
            }
        }

        private string tserverType;
        public string tServerType
        {
            get
            {
                return this.tserverType;
            }
            set
            {
                this.SetProperty(ref this.tserverType, value, "ServerType");
            }
        }

        private string user;
        public string UserName
        {
            get
            {
                return this.user;
            }
            set
            {
                this.SetProperty(ref this.user, value, "UserName");
            }
        }

        private string tpassword;
        public string tPassword
        {
            get
            {
                return this.tpassword;
            }
            set
            {
                this.SetProperty(ref this.tpassword, value, "tPassword");
            }
        }

        private string password;
        public string Password
        {
            get
            {
                return this.password;
            }
            set
            {
                this.SetProperty(ref this.password, value, "Password");
            }
        }

        private string tlogin;
        public string lConectar
        {
            get
            {
                return this.tlogin;
            }
            set
            {
                this.SetProperty(ref this.tlogin, value, "lConectar");
            }
        }

        private string ldesconectar;

        public string lDesconectar 
        {
            get
            {
                return this.ldesconectar;
            }
            set
            {
                this.SetProperty(ref this.ldesconectar, value, "lDesconectar");
            }
        }

        private string turl;

        public string tUrl
        {
            get
            {
                return this.turl;
            }
            set
            {
                this.SetProperty(ref this.turl, value, "tUrl");
            }
        }


        private string errorMessage;
        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.SetProperty(ref this.errorMessage, value, "ErrorMessage");
            }
        }

        private string connectionMessage;
        public string ConnectionMessage
        {
            get
            {
                return this.connectionMessage;
            }
            set
            {
                this.SetProperty(ref this.connectionMessage, value, "ConnectionMessage");
            }
        }

        private bool showError;
        public bool ShowError
        {
            get
            {
                return this.showError;
            }
            set
            {
                this.SetProperty(ref this.showError, value, "ShowError");
            }
        }

        private bool showConnection;
        public bool ShowConnection
        {
            get
            {
                return this.showConnection;
            }
            set
            {
                this.SetProperty(ref this.showConnection, value, "ShowConnection");
            }
        }

        private bool loginError;
        public bool LoginError
        {
            get
            {
                return this.loginError;
            }
            set
            {
                this.SetProperty(ref this.loginError, value, "LoginError");
            }
        }

        private bool connectionError;
        public bool ConnectionError
        {
            get
            {
                return this.connectionError;
            }
            set
            {
                this.SetProperty(ref this.connectionError, value, "ConnectionError");
            }
        }

        /// <summary>
        /// Worker object run on the connect thread. It copies the form values, so the thread uses
        /// the values present when ConnectToLMS started, and its public fields hide the inherited
        /// properties of the same names. Because it derives from LMSConnectionViewModel,
        /// constructing it also runs that class's parameterless constructor, including the handler
        /// registration.
        /// </summary>
        public class LmsConect : LMSConnectionViewModel
        {
            public string ServerSelected;
            public string Password;
            public string UserName;
            public string ServerURL;
            public bool OpenGroups;
            public bool OpenGrades;
            public LMSConnectionViewModel Parent;

            public LmsConect(string ServerSelected, string Password, string UserName, string ServerURL, LMSConnectionViewModel Parent, bool OpenGroups, bool OpenGrades)
            {
                this.ServerSelected = ServerSelected;
                this.Password = Password;
                this.UserName = UserName;
                this.ServerURL = ServerURL;
                this.Parent = Parent;
                this.OpenGroups = OpenGroups;
                this.OpenGrades = OpenGrades;
            }
            static Dictionary<string, int> jg;
            public void LmsConnectLogin()
            {
                // ServerSelected holds the index text from ServerSelectedIndex, not a server name.
                // Only "0", "1" and "5" create a client; "2" to "4" and any other value leave
                // LmsClient null.
                switch (ServerSelected)
                {
                    case "0":
                        LmsClient = new LMSClientMoodle(1);
                        break;
                    case "1":
                        LmsClient = new LMSClientBlackBoard(2);
                        break;
                    case "2":
                        break;
                    case "3":
                        break;
                    case "4":
                        break;
                    case "5":
                        LmsClient = new LMSClientAPI(5);
                        break;
                }
                // URL validity is computed up front and passed with every outcome, including when
                // no client was created, so the callback can choose the URL error text.
                bool urlError = !URLUtils.IsValidUrl(ServerURL);
                // With no client for the selected index, the parent is told the login failed and
                // no login call is made.
                if (LmsClient == null)
                {
                    Parent.UpdateUILMSLogginMessage(false, LmsClient, urlError);
                    return;
                }
                LmsClient.setLMSBaseUrl(ServerURL);
                // The login call runs on this worker thread, and the usage event is tracked with
                // the client's server type whatever the login result.
                bool conectionStatus = LmsClient.login(UserName, Password);
                StatsManager.trackEvent("LMS", "Connect", LmsClient.getServerType().ToString());
                // Hands the outcome back to the form that started the attempt, so that method runs
                // on the worker thread.
                Parent.UpdateUILMSLogginMessage(conectionStatus, LmsClient, urlError);

            }
        }
        #endregion


        /// <summary>
        /// Tells the shared SessionController whether a modal window is currently visible.
        /// </summary>
        public void SetModalMode(bool IsModelMode)
        {
            ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible =
                IsModelMode;
            
        }

        /// <summary>
        /// Enables Grade-Gorup uploading when connecting to LMS.
        /// </summary>
        public void SetThatWindowOpenBefore(bool OpenGroups, bool OpenStudentGrades)
        {
            // Both flags are checked by UpdateUILMSLogginMessage after a successful login.
            this.OpenGroups = OpenGroups;
            this.OpenStudentGrades = OpenStudentGrades;
        }

        public void ConnectToLMS()
        {
            // A null or empty URL makes the call do nothing: no popup, no thread and no error
            // text.
            if (string.IsNullOrEmpty(ServerURL))
                return;
            IsTouchModeHeader = (FlowBaseConfig.TouchMode) ? "headerAll touchMode" : "headerAll";
            ShowProgressPopup();
            // Strips every trailing slash, so a URL ending in "lms//" ends in "lms" before it is
            // validated and used as the client's base URL.
            while (ServerURL[ServerURL.Length - 1] == '/')
            {
                ServerURL = ServerURL.Substring(0, ServerURL.Length - 1);
            }
            // Desconectado drops while the attempt runs, and a failed attempt sets it back.
            Desconectado = false;
            // A new LmsConect receives a copy of the current form values and this form as its
            // parent. The worker thread takes the caller's CurrentCulture for both its culture and
            // its UI culture.
            conect = new Thread(new LmsConect(ServerSelectedIndex, Password, UserName, ServerURL, this,OpenGroups,OpenStudentGrades).LmsConnectLogin)
            {
                CurrentCulture = Thread.CurrentThread.CurrentCulture,
                CurrentUICulture = Thread.CurrentThread.CurrentCulture
            };
            conect.Start();
        }
        
        public void DisconnectFromLMS()
        {
            
            // Acts only when SessionController holds a client: that client is disconnected and
            // removed from the session, and FlowBaseConfig.Conect is cleared. The flags and
            // messages below are reset either way.
            if (ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient != null)
            {
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient.disconnect();
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient = null;
                FlowBaseConfig.Conect = false;
                LmsClient = null;
            }
            this.Activo = (FlowBaseConfig.Conect) ? "selectBox Lms disabledSelector" : "selectBox Lms";
            this.RaisePropertyChanged("Activo");
            this.ReadOnly = FlowBaseConfig.Conect;
            this.Desconectado = !FlowBaseConfig.Conect;
            this.Conectado = FlowBaseConfig.Conect;

            Desconectado = true;
            ErrorMessage = string.Empty;
            ShowError = false;
            LoginError = false;
            ConnectionMessage = string.Empty;
            ShowConnection = false;

            this.RaisePropertyChanged("Activo");
            this.RaisePropertyChanged("ReadOnly");
            this.RaisePropertyChanged("Desconectado");
            this.RaisePropertyChanged("Conectado");
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        
        /// <summary>
        /// Each label text is read from the resource manager rm by key.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            this.tUser = rm.GetString("lms_con_username");
                
            this.tPassword = rm.GetString("lms_con_password");
                
            this.lConectar = rm.GetString("lms_con_b_connect");
                
            this.lDesconectar = rm.GetString("lms_con_b_disconnect");
                
            this.tUrl = rm.GetString("lms_con_url");
            
            this.tServerType = rm.GetString("lms_con_type_server");
            
            this.ConnectTitle = rm.GetString("name_form_connection");
        }
        
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // Only the header style follows touch mode; the message's TouchMode flag decides
            // whether touchMode is added.
            IsTouchModeHeader = (msg.TouchMode) ? "headerAll touchMode" : "headerAll";

                
        }

        public void setLmsServer(string SelectedLmsServer)
        {
            // Takes the index as text and finds the display name at that index in
            // EnumerationUtils.InversePossibleLMS. Non-numeric text makes Int32.Parse throw.
            ServerSelectedIndex = SelectedLmsServer;
            ServerSelected = EnumerationUtils.InversePossibleLMS[Int32.Parse(SelectedLmsServer)];
        }

        public override void Close()
        {
            // Announces the close as an EventWindowsLmsConnectMessage with the LMSConnection
            // event. HandleOpenLmsConect ignores it, because it only handles Open events.
            EventWindowsLmsConnectMessage msg = new EventWindowsLmsConnectMessage();
            msg.Event = EventWindows.LMSConnection;
            messageRouter.HandleMessage(msg);
        }
        
        public void HandleOpenLmsConect(EventWindowsLmsConnectMessage msg)
        {
            // Only Open events matter here. They store the follow-up window flags and refresh the
            // connection-dependent flags, and when already connected the success text is shown
            // again.
            if (msg.Event == EventWindows.Open)
            {
                OpenStudentGrades = msg.OpenStudentGrades;
                OpenGroups = msg.OpenGroups;
                this.Activo = (FlowBaseConfig.Conect) ? "selectBox Lms disabledSelector" : "selectBox Lms";
                this.RaisePropertyChanged("Activo");
                this.ReadOnly = FlowBaseConfig.Conect;
                this.Desconectado = !FlowBaseConfig.Conect;
                this.Conectado = FlowBaseConfig.Conect;
                ConnectionMessage = (FlowBaseConfig.Conect) ? rm.GetString("lms_con_login_correct") : string.Empty;
            }
        }

        public void UpdateUILMSLogginMessage(bool ConectionStatus,ILMSClient LmsClient,bool UrlError)
        {
            // The loading popup and the alert are hidden first, whatever the outcome.
            PopUpViewModel.Show = false;
            ShowAlert = false;
            if (ConectionStatus)
            {
                // Only a successful login writes the user name, URL and server index to the
                // settings and saves them; the password is not among them.
                Settings.Default.userName = this.UserName;
                Settings.Default.serverURL = this.ServerURL;
                Settings.Default.serverType = Int32.Parse(ServerSelectedIndex);
                Settings.Default.Save();

                FlowBaseConfig.Conect = true;
                this.Activo = (FlowBaseConfig.Conect) ? "selectBox Lms disabledSelector" : "selectBox Lms";
                this.RaisePropertyChanged("Activo");
                this.ReadOnly = FlowBaseConfig.Conect;
                this.Desconectado = !FlowBaseConfig.Conect;
                this.Conectado = FlowBaseConfig.Conect;
                // The client that logged in becomes the session's LmsClient, which
                // DisconnectFromLMS later disconnects.
                ApplicationContainer.Instance.ResolveConcrete<SessionController>().LmsClient = LmsClient;
                showError = false;
                LoginError = false;
                ShowError = false;
                ErrorMessage = string.Empty;
                ConnectionError = false;
                ShowConnection = true;
                ConnectionMessage = rm.GetString("lms_con_login_correct");

                // Each requested follow-up sends an LMSConnection event for this window, then an
                // Open event for the target window. If both flags are set, both pairs are sent,
                // groups first.
                if(OpenGroups)
                {
                    messageRouter.HandleMessage(new EventWindowsLmsConnectMessage() { Event = EventWindows.LMSConnection });
                    messageRouter.HandleMessage(new EventWindowsLMSConnectionGroupMessage() { Event = EventWindows.Open });
                }

                if(OpenStudentGrades)
                {
                    messageRouter.HandleMessage(new EventWindowsLmsConnectMessage() { Event = EventWindows.LMSConnection });
                    messageRouter.HandleMessage(new EventWindowsLmsUploadStudentGradesMessage() { Event = EventWindows.Open });
                }
                
            }
            else
            {
                // A failed attempt changes nothing while Conectado is still true. Otherwise it
                // shows the URL error text when the URL was invalid and the login error text in
                // all other cases.
                if(!this.Conectado)
                {
                    this.Desconectado = true;
                    ShowError = true;
                    LoginError = true;
                    ConnectionError = false;
                    ShowConnection = false;
                    ConnectionMessage = string.Empty;
                    ErrorMessage = (UrlError)
                        ? rm.GetString("lms_con_url_Error")
                        : rm.GetString("lms_con_login_error");
                }
                
            }

            // stop the thread.
            try
            {
                conect.Abort(conect.ThreadState);
            }
            catch (ThreadAbortException)
            {

            }

        }

        #region Init Combos

        private void updateContentSourcesStrings(bool silentChange = false)
        {
            // Rebuilds the server list from EnumerationUtils.PossibleLMS and preselects the entry
            // whose index equals Settings.Default.serverType; with no match, the previous
            // selection stays. Dictionary.Add throws if a name repeats.
            _LmsServers = new Dictionary<string, int>();
            foreach (var ct in EnumerationUtils.PossibleLMS)
            {
                if(ct.Value == Settings.Default.serverType)
                {
                    this.ServerSelected = ct.Key;
                    this.ServerSelectedIndex = ct.Value.ToString();
                }
                _LmsServers.Add(ct.Key, ct.Value);
            }
            // The view is notified because the list is exposed through a computed property.
            this.RaisePropertyChanged("LmsServers");
        }
        #endregion



        private PopUpViewModel _popUpViewModel;
        public PopUpViewModel PopUpViewModel
        {
            get
            {
                return this._popUpViewModel; 
            }
            set
            {
                SetProperty(ref this._popUpViewModel, value, "PopUpViewModel");
            }
        }
        private bool _showAlert;
        public bool ShowAlert
        {
            get { return this._showAlert; }
            set { this.SetProperty(ref this._showAlert, value, "ShowAlert"); }
        }

        public void ShowProgressPopup()
        {
            // Shows a loading-type popup with localized text; UpdateUILMSLogginMessage hides it
            // again when the attempt ends.
            this.PopUpViewModel.ContentMessage = rm.GetString("lms_con_popup_connecting");
            this.PopUpViewModel.HeaderText = rm.GetString("lms_con_popup_connecting_title");
            this.PopUpViewModel.MessageType = (int)PopUpViewModel.PopupMessageTypes.LOADING;
            this.PopUpViewModel.Show = true;

            ShowAlert = true;
        }
    }
}
