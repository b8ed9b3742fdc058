/*
 * Backs the homework upload popup. It holds the teacher, class, prefix, password and deadline
 * typed into the form, checks them, copies them into a FlowHomework and passes that to
 * MainController.StartHomeworkUpload along with a server URL taken from the prefix. Progress and
 * results arrive later as router messages, whose handlers turn status codes into localized Status
 * text and clear the upload flags. StartHomeworkUpload only runs the UpdateDateFromPicker script
 * function. SetDatePicker stores and parses the picker text, and StartHomeworkUpload2 does the
 * checks and starts the upload. SetParent must run before ShowHomeworkPopup is set.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using FlowDomain;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBHomeworkViewModel: TBViewModel
    {
        /// <summary>
        /// Owner that is told when popup visibility changes. It stays null until SetParent runs,
        /// and the ShowHomeworkPopup setter dereferences it.
        /// </summary>
        private TBMainViewModel _parent;

        //Services
        private MainController _mainController;
        private HomeworkController _homeworkController;

        private bool _showHomeworkPopup;

        /// <summary>
        /// Server URL chosen from a '#' suffix in the HwIdPrefix setter. It is reset to empty on
        /// every prefix change and passed unchanged to MainController.StartHomeworkUpload.
        /// </summary>
        private string _urlToConnect = String.Empty;

        //Homework_definition, used to fill in the properties in the vmodel
        public FlowHomework Homework = new FlowHomework(); 

        //Properties accesors
        private string _teacherName = String.Empty;
        private string _teacherEmail = String.Empty;
        private bool _validTeacherEmail=false;
        private string _className = String.Empty;
        private string _description = String.Empty;
        private string _hwIdPrefix = String.Empty;
        private string _password = String.Empty;
        private bool _emptyPassword = false;
        private bool _validPassword = false;
        /// <summary>
        /// Deadline as picker text in yyyy-MM-dd HH:mm form, exposed through DateLimit for binding.
        /// </summary>
        private string _dateLimitStr = String.Empty;
        /// <summary>
        /// Parsed deadline from SetDatePicker. It keeps its earlier value when the picker text is
        /// empty, and it is sent to the server in UTC.
        /// </summary>
        private DateTime _dateLimit;
        private bool _validDateLimit = true;
        private bool _showProgress;
        private bool _uploadInProgress;
        private string _status = String.Empty;


        #region Texts

        private string textTeacherName;
        private string _textTeacherEmail;
        private string _textClassName;
        private string _textDescription;
        private string _textHwIdPrefix;
        private string _textPassword;
        private string _textDateLimit;
        private string _textStartUpload;
        private string _textOk;
        private string _textCancelUpload;
        private string _textHoweworkTitle;
        private string _textCancel;
        private string _invalidPasswordText;

        //Buttons text 
        public string TextTeacherName
        {
            get { return textTeacherName; }
            set { SetProperty("TextTeacherName", ref textTeacherName, value); }
        }

        public string TextTeacherEmail
        {
            get { return _textTeacherEmail; }
            set { SetProperty("TextTeacherEmail", ref _textTeacherEmail, value); }
        }

        public string TextClassName
        {
            get { return _textClassName; }
            set { SetProperty("TextClassName", ref _textClassName, value); }
        }

        public string TextDescription
        {
            get { return _textDescription; }
            set { SetProperty("TextDescription", ref _textDescription, value); }
        }

        public string TextHwIdPrefix
        {
            get { return _textHwIdPrefix; }
            set { SetProperty("TextHwIdPrefix", ref _textHwIdPrefix, value); }
        }

        public string TextPassword
        {
            get { return _textPassword; }
            set { SetProperty("TextPassword", ref _textPassword, value); }
        }

        public string TextDateLimit
        {
            get { return _textDateLimit; }
            set { SetProperty("TextDateLimit", ref _textDateLimit, value); }
        }

        public string TextStartUpload
        {
            get { return _textStartUpload; }
            set { SetProperty("TextStartUpload", ref _textStartUpload, value); }
        }

        public string TextOk
        {
            get { return _textOk; }
            set { SetProperty("TextOk", ref _textOk, value); }
        }

        public string TextCancelUpload
        {
            get { return _textCancelUpload; }
            set { SetProperty("TextCancelUpload", ref _textCancelUpload, value); }
        }

        public string TextHoweworkTitle
        {
            get { return _textHoweworkTitle; }
            set { SetProperty("TextHoweworkTitle", ref _textHoweworkTitle, value); }
        }

        public string TextCancel
        {
            get { return _textCancel; }
            set { SetProperty("TextCancel", ref _textCancel, value); }
        }

        public string InvalidPasswordText
        {
            get { return _invalidPasswordText; }
            set { SetProperty("InvalidPasswordText", ref _invalidPasswordText, value); }
        }

        #endregion Texts

        /// <summary>
        /// Resolves MainController from the container. HomeworkController comes from the container
        /// only when it is mapped as a singleton; otherwise a new instance is created. Both router
        /// handlers are registered here, so progress and result messages reach this instance for as
        /// long as it lives.
        /// </summary>
        public TBHomeworkViewModel()
        {
            //services
            _mainController = ApplicationContainer.Instance.ResolveConcrete<MainController>();
            _homeworkController = ApplicationContainer.Instance.IsSingletonMapped<HomeworkController>() ? ApplicationContainer.Instance.ResolveConcrete<HomeworkController>() : new HomeworkController();
            
            // Add message handlers
            messageRouter.AddHandler<UploadHomeworkStatusProgressMessage>(UploadHomeworkStatusProgressMessageHandler);
            messageRouter.AddHandler<UploadHomeworkProcessResponseMessage>(UploadHomeworkProcessResponseMessageHandler);

        }

        public void SetParent(TBMainViewModel parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Returns the form to its start state. Text fields are cleared through their backing
        /// fields rather than their setters, because the TeacherEmail setter throws on an empty
        /// value. The change notifications are then raised by hand so the bindings still refresh.
        /// </summary>
        public void ResetVMValues()
        {
            ValidDateLimit = true;

            ValidTeacherEmail = false;
            ValidPassword = true;
            EmptyPassword = true;

            _teacherEmail = string.Empty;
            _teacherName = string.Empty;
            _className = string.Empty;
            _description = string.Empty;
            _hwIdPrefix = string.Empty;
            _password = string.Empty;
            DateLimit = string.Empty;
            Status = string.Empty;

            // A new FlowHomework, so no values from an earlier upload carry over into the next
            // one.
            Homework = new FlowHomework();

            UploadInProgress = false;
            ShowProgress = false;

            RaisePropertyChanged("TeacherEmail");
            RaisePropertyChanged("TeacherName");
            RaisePropertyChanged("ClassName");
            RaisePropertyChanged("Description");
            RaisePropertyChanged("HwIdPrefix");
            RaisePropertyChanged("Password");
            RaisePropertyChanged("DateLimit");

            // GetDateLimit, GetMaxDate and GetCurrentLang depend on the clock and the current
            // culture. They are announced again before the date picker is re-initialised so it
            // reads fresh values.
            RaisePropertyChanged("GetDateLimit");
            RaisePropertyChanged("GetMaxDate");
            RaisePropertyChanged("GetCurrentLang");

            ExecuteScriptFunction("initDatePicker");

        }

        #region Properties

        //Properties accesors 
        public bool ShowHomeworkPopup
        {
            get { return _showHomeworkPopup; }
            set
            {
                SetProperty("ShowHomeworkPopup", ref _showHomeworkPopup, value);
                // Lets the parent recompute popup visibility after each change. SetParent must
                // have run first, or this dereferences null.
                _parent.UpdatePopupVisible();
            }
        }

        public string TeacherName
        {
            get { return _teacherName; }
            set
            {
                SetProperty("TeacherName", ref _teacherName, value); 
            }
        }

        public string TeacherEmail
        {
            get { return _teacherEmail; }
            set
            {
                // Validation runs before the value is stored. When it throws, SetProperty is never
                // reached, so the previous email stays in _teacherEmail while ValidTeacherEmail
                // turns false.
                validateEmail(value);
                SetProperty("TeacherEmail", ref _teacherEmail, value);
            }
        }

        public bool ValidTeacherEmail
        {
            get { return _validTeacherEmail; }
            set
            {
                SetProperty("ValidTeacherEmail", ref _validTeacherEmail, value);
            }
        }

        private void validateEmail(string value)
        {
            if(!string.IsNullOrWhiteSpace(value))
            {
               try
               {
                   // The instance is built only for its parse check and is then discarded.
                   var addr = new MailAddress(value);
                   ValidTeacherEmail = true;
               }
               catch (Exception)
               {
                   ValidTeacherEmail = false;
                   throw new ArgumentException(rm.GetString("main_hwupload_email_validation_error"));
               } 
            }else
            {
                ValidTeacherEmail = false;
                throw new ArgumentException(rm.GetString("main_hwupload_email_validation_error"));
            }
            
        }

        public string ClassName
        {
            get { return _className; }
            set { SetProperty("ClassName", ref _className, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty("Description", ref _description, value); }
        }

        public string HwIdPrefix
        {
            get { return _hwIdPrefix; }
            set
            {
                // Cleared first, so a prefix without a matching '#' suffix never keeps the URL
                // from an earlier value.
                _urlToConnect = String.Empty;
                SetProperty("HwIdPrefix", ref _hwIdPrefix, value);

                // Spaces are removed from the stored prefix, so 'MY HW' becomes 'MYHW'.
                if (HwIdPrefix.Contains(" "))
                {
                    _hwIdPrefix = _hwIdPrefix.Replace(" ", string.Empty).Trim();
                    SetProperty("HwIdPrefix", ref value, _hwIdPrefix);
                }


                 // Everything from the first '#' onward is the lookup key. For 'AB#X1' the key is
                 // '#X1', the URL is looked up under it, and the stored prefix becomes 'AB'.
                 if (HwIdPrefix.Contains("#"))
                {
                    String urlServerId = HwIdPrefix.Substring(HwIdPrefix.IndexOf("#"));

                    try
                    {
                        _urlToConnect = URLUtils.UrlHomeworkConnetions[urlServerId];
                        _hwIdPrefix = _hwIdPrefix.Replace(urlServerId, string.Empty).Trim();
                        SetProperty("HwIdPrefix", ref value, _hwIdPrefix.Replace(urlServerId, string.Empty).Trim());
                    }
                    catch (Exception)
                    {
                        // When the lookup throws, _urlToConnect stays empty, but the suffix is
                        // still removed from the prefix.
                        _hwIdPrefix = _hwIdPrefix.Replace(urlServerId, string.Empty).Trim();
                        SetProperty("HwIdPrefix", ref value, _hwIdPrefix.Replace(urlServerId, string.Empty).Trim());
                    }
                 }

                   
            }
        }

        public string Password
        {
            get { return _password; }
            set {
                // EmptyPassword is updated before the store, so it matches the new value even when
                // SetProperty sees no change.
                EmptyPassword = string.IsNullOrEmpty(value);
                SetProperty("Password", ref _password, value);
            }
        }
        
        public bool EmptyPassword
        {
            get { return _emptyPassword; }

            set
            {
                SetProperty("EmptyPassword", ref _emptyPassword, value);
            }
        }

        public bool ValidPassword
        {
            get { return _validPassword; }
            set { SetProperty("ValidPassword", ref _validPassword, value); }
        }

        /// <summary>
        /// A password is valid when it has at least six characters: 'abcde' fails and 'abcdef'
        /// passes. Null or empty is invalid. This is called only from StartHomeworkUpload2, so
        /// ValidPassword reflects the last upload attempt rather than each edit.
        /// </summary>
        private void validatePassword(String value)
        {
            if (!string.IsNullOrEmpty(value))
                ValidPassword= !(value.Length < 6);
            else
                ValidPassword = false;
        }

        public string DateLimit
        {
            get { return _dateLimitStr; }
            set { SetProperty("DateLimit", ref _dateLimitStr, value); }
        }

        public bool ValidDateLimit
        {
            get { return _validDateLimit; }
            set { SetProperty("ValidDateLimit", ref _validDateLimit, value); }
        }

        //Status text
        public string Status { get { return _status; } set { SetProperty("Status", ref _status, value); } }

        //show progress
        public bool ShowProgress
        {
            get { return _showProgress; }
            set { SetProperty("ShowProgress", ref _showProgress, value); }
        }

        public bool UploadInProgress
        {
            get { return _uploadInProgress; }
            set
            {
                SetProperty("UploadInProgress", ref _uploadInProgress, value);

            }
        }

        
        /// <summary>
        /// Maps the current thread culture name, such as 'fr-FR', to a date picker culture through
        /// LocalizationUtils. Any exception from the lookup, including a missing entry, gives 'en'.
        /// </summary>
        public string GetCurrentLang
        {
            get
            {
                CultureInfo ci = Thread.CurrentThread.CurrentCulture;
                String result = ci.ToString();
                try{                    
                    result = LocalizationUtils.FromCurrentCultureToDatePickerCulture[result];
                }catch(Exception)
                {
                    result = "en";
                }
                return result;
            }
        }
        /// <summary>
        /// Default deadline one month from now, formatted with the same yyyy-MM-dd HH:mm pattern
        /// that SetDatePicker parses.
        /// </summary>
        public string GetDateLimit
        {
            get
            {
                return DateTime.Now.AddMonths(1).ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Builds a relative limit string from the number of days in the coming month plus one.
        /// From 15 March, a month later is 15 April, so ts.Days is 31, days is 32 and the result is
        /// '+1970/01/32'.
        /// </summary>
        public string GetMaxDate
        {
            get {
                 DateTime now = DateTime.Now;
                 TimeSpan ts = now.AddMonths(1) - now;
                 int days = ts.Days + 1;
                 String maxDate = "+1970/01/" + days;                
                 return maxDate;
            }
        }

        #endregion


        /// <summary>
        /// Stores the picker text and, when it is not empty, parses it with the exact invariant
        /// yyyy-MM-dd HH:mm pattern. Text in any other shape makes ParseExact throw a
        /// FormatException out of this method, after DateLimit has already been updated.
        /// </summary>
        public void SetDatePicker(String value)
        {
            DateLimit = value;
            if (!string.IsNullOrEmpty(DateLimit))
            {
                _dateLimit = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            }
        }



        /// <summary>
        /// Only asks the UpdateDateFromPicker script function to run. The checks and the upload
        /// itself live in StartHomeworkUpload2.
        /// </summary>
        public void StartHomeworkUpload()
        {
            ExecuteScriptFunction("UpdateDateFromPicker");
        }

        /// <summary>
        /// Requires a password of six or more characters plus non-blank email, prefix and password.
        /// On success it copies the form into Homework and starts the upload. When the prefix is
        /// blank, it is set to 'HW' and nothing is sent, so a second call is needed. Any other
        /// missing field leaves the state unchanged.
        /// </summary>
        public void StartHomeworkUpload2()
        {
            validatePassword(_password);


            if (ValidPassword)
            {
                if (!String.IsNullOrWhiteSpace(_teacherEmail) && !string.IsNullOrWhiteSpace(_hwIdPrefix) && !string.IsNullOrWhiteSpace(_password))
                {
                    Homework.ClassName = _className;
                    Homework.InstructorName = _teacherName;
                    Homework.InstructorEmail = _teacherEmail;
                    Homework.HomeWorkIdPrefix = _hwIdPrefix;
                    Homework.Description = _description;
                    Homework.InstructorPassword = _password;
                    // The parsed local deadline is sent as UTC.
                    Homework.DateLimit = _dateLimit.ToUniversalTime();
                    _mainController.StartHomeworkUpload(Homework, _urlToConnect);
                    // Progress is shown only after the controller call has returned without
                    // throwing.
                    ShowProgress = true;
                    UploadInProgress = true;
                }
                else if (string.IsNullOrWhiteSpace(_hwIdPrefix))
                {
                    HwIdPrefix = "HW";
                }
            }

            
        }

        /// <summary>
        /// Clears the flags, hides the popup (which also notifies the parent) and then wipes the
        /// form, so the next open starts empty.
        /// </summary>
        public void Close()
        {
            UploadInProgress = false;
            ShowProgress = false;
            ShowHomeworkPopup = false;
            ResetVMValues();
        }

        /// <summary>
        /// Asks through the router for the upload to stop and hides the progress. UploadInProgress
        /// stays set until a response message arrives; the response handler clears it in every
        /// branch.
        /// </summary>
        public void CancelUpload()
        {
            messageRouter.HandleMessage(new StopUploadHomeworkMessage());
            ShowProgress = false;
        }


        #region Message handler methods

        /// <summary>
        /// Shows the numeric code first, then replaces it with localized text for codes 1 to 4. For
        /// any other code the number stays visible, so code 7 shows '7'.
        /// </summary>
        private void UploadHomeworkStatusProgressMessageHandler(UploadHomeworkStatusProgressMessage message)
        {
            Status = message.StatusCode.ToString();
            switch (message.StatusCode)
            {
                case 1:
                    Status = rm.GetString("homework_upload_st1_retrieve_hw_id");
                    break;
                case 2:
                    Status = rm.GetString("homework_upload_st2_uploading_tdef"); 
                    break;
                case 3:
                    Status = rm.GetString("homework_upload_st3_uploading_images");
                    break;
                case 4:
                    Status = rm.GetString("homework_upload_st4_process_completed");
                    break;
            }

        }


        private void UploadHomeworkProcessResponseMessageHandler(UploadHomeworkProcessResponseMessage message)
        {

            // 0 means the upload finished (the message carries the homework id), -1 shows the
            // MessageCode value and hides the progress, 1 means the server rejected the upload,
            // and any other value is treated as unexpected. Every branch clears UploadInProgress.
            if (message.StatusCode == 0)
            {
                // The completion text is followed by the message's CustomMessage, separated by a
                // space.
                Status = rm.GetString("homework_upload_st4_process_completed") + " " + message.CustomMessage;
                UploadInProgress = false;
            }
            else if (message.StatusCode == -1)
            {
                UploadInProgress = false;
                ShowProgress = false;
                Status=message.MessageCode.ToString();
            }
            else if (message.StatusCode == 1)
            {
                UploadInProgress = false;

                // Server texts not listed here leave Status at whatever the last progress message
                // set.
                switch (message.CustomMessage)
                {
                    case "ERROR":
                        Status = rm.GetString("hw_validation_error");
                        break;
                    case "MALFORMED XML":
                        Status = rm.GetString("hw_validation_error");
                        break;
                    case "INVALID PARAMS":
                        Status = rm.GetString("hw_validation_pass_user");
                        break;
                    case "INVALID HOMEWORK ID":
                        Status = rm.GetString("hw_validation_id");
                        break;
                    case "NO IMAGES":
                        Status = rm.GetString("homework_network_error");
                        break;
                    case "Unable to connect":
                        Status = rm.GetString("homework_server_error_message");
                        break;
                    case "Invalid parameters":
                        Status = rm.GetString("homework_network_error");
                        break;
                }

            }
            else
            {
                UploadInProgress = false;
                Status=rm.GetString("homework_unexpected_error");
            }

        }

       #endregion

        #region Translations methods

        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Reloads every label from the resource manager for the current language. silentChange is
        /// not used here.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            //global text
            TextStartUpload = rm.GetString("homework_start_upload");
            TextDateLimit = rm.GetString("homework_date_limit");
            TextPassword = rm.GetString("homework_password");
            TextHwIdPrefix = rm.GetString("homework_hw_id_prefix");
            TextDescription = rm.GetString("homework_description");
            TextClassName = rm.GetString("homework_class_name");
            TextTeacherEmail = rm.GetString("homework_teacher_email");
            TextTeacherName = rm.GetString("homework_teacher_name");
            TextOk = rm.GetString("homework_ok");
            TextCancel = rm.GetString("homework_cancel");
            TextCancelUpload = rm.GetString("homework_cancel_upload");
            TextHoweworkTitle = rm.GetString("homework_popup_title");
            InvalidPasswordText = rm.GetString("main_hwupload_password_validation_error");


        }



        #endregion

    }
}
