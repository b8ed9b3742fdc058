/*
 * Holds the state of one popup that serves several roles chosen by MessageType: error, confirm,
 * message, loading with or without cancel, vpad sending options and test options. Setting a
 * loading type turns the global FlowBaseConfig.OperationInProcess flag on and any other type turns
 * it off. Hiding the popup during a loading type also clears the flag. Every assignment to Show
 * pauses 200 ms and then posts IsOperationInProcessMessage. The accept and cancel buttons call
 * delegates supplied by whoever configures the popup. The max-time spinner keeps its value both as
 * a TimeSpan and as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using garviNo.FlowUtils.messages;
using System.Resources;

namespace garviNo.Flow.ViewModels
{
    public class PopUpViewModel : FlowViewModel
    {
        /// <summary>
        /// Setting MessageType to ERROR first clears the global OperationInProcess flag as a side
        /// effect. Assigning Show then sleeps 200 ms and posts a message, so every construction
        /// pauses. The default max time is 90 seconds, which is stored as "00:01:30".
        /// </summary>
        public PopUpViewModel()
        {
            MessageType = (int)PopupMessageTypes.ERROR;
            ContentMessage = rm.GetString("poppupvm_default_body");
            HeaderText = rm.GetString("poppupvm_default_title");
            Show = false;
            Author = string.Empty;
            Title = string.Empty;
            TestId = string.Empty;
            Descripcio = string.Empty;
            setMaxTimeStr(new TimeSpan(0, 0, 90));
        }
        public IEnumerable<KeyValuePair<string, int>> QuestionMaxTimes
        {
            get { return EnumerationUtils.QuestionTimes; }
        }
        private bool _show;
        public bool Show
        {
            get { return _show; }
            set
            {
                SetProperty(ref _show, value);
                // Only a loading-type popup clears the flag when hidden. Other types leave it as
                // MessageType last set it.
                if (!Show)
                {
                    if ((MessageType == (int)PopupMessageTypes.LOADING) || (MessageType == (int)PopupMessageTypes.LOADINGWHITCANCEL))
                    {
                        FlowBaseConfig.OperationInProcess = false;
                    }
                }
                // Runs on every assignment, true or false, and on the caller's thread. The message
                // is posted after the flag has been updated.
                System.Threading.Thread.Sleep(200);
                FlowViewModel.messageRouter.HandleMessage(new IsOperationInProcessMessage());
            }
        }

        /// <summary>
        /// Values start at 1 and are stored as plain ints in MessageType, so comparisons cast the
        /// enum.
        /// </summary>
        public enum PopupMessageTypes
        {
            ERROR = 1,
            CONFIRM = 2,
            MESSAGE = 3,
            LOADING = 4,
            SENDTOVPADQUESTION = 5,
            SENDTOVPADSESSION = 6,
            TESTOPTIONS = 7,
            LOADINGWHITCANCEL = 8
        }

        private int _messageType;
        public int MessageType
        {
            get { return _messageType; }
            // Recomputes the global flag on every assignment. For example, 4 (LOADING) or 8
            // (LOADINGWHITCANCEL) sets it to true, and 1 (ERROR) sets it to false.
            set
            {
                SetProperty(ref _messageType, value);
                if (MessageType == (int)PopupMessageTypes.LOADINGWHITCANCEL || MessageType == (int)PopupMessageTypes.LOADING)
                {
                    FlowBaseConfig.OperationInProcess = true;
                }
                else
                {
                    FlowBaseConfig.OperationInProcess = false;
                }
            }
        }

        private string _contentMessage;
        public string ContentMessage
        {
            get { return _contentMessage; }
            set { SetProperty(ref _contentMessage, value); }
        }

        private string _extraContentMessage;
        public string ExtraContentMessage
        {
            get { return _extraContentMessage; }
            set { SetProperty(ref _extraContentMessage, value); }
        }

        private string _headerText;
        public string HeaderText
        {
            get { return _headerText; }
            set { SetProperty(ref _headerText, value); }
        }

        private bool _checkDet;
        public bool CheckDet
        {
            get { return _checkDet; }
            set { SetProperty(ref _checkDet, value); }
        }
        private bool _checkAvg;
        public bool CheckAvg
        {
            get { return _checkAvg; }
            set { SetProperty(ref _checkAvg, value); }
        }

        #region Vpad Session Options

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        private string _lTitle;
        public string lTitle
        {
            get { return _lTitle; }
            set { SetProperty(ref _lTitle, value); }
        }

        private string _Author;
        public string Author
        {
            get { return _Author; }
            set { SetProperty(ref _Author, value); }
        }

        private string _lAuthor;
        public string lAuthor
        {
            get { return _lAuthor; }
            set { SetProperty(ref _lAuthor, value); }
        }

        private string _TestId;
        public string TestId
        {
            get { return _TestId; }
            set { SetProperty(ref _TestId, value); }
        }

        private string _lTestId;
        public string lTestId
        {
            get { return _lTestId; }
            set { SetProperty(ref _lTestId, value); }
        }

        private string _Descripcio;
        public string Descripcio
        {
            get { return _Descripcio; }
            set { SetProperty(ref _Descripcio, value); }
        }

        private string _lDescripcio;
        public string lDescripcio
        {
            get { return _lDescripcio; }
            set { SetProperty(ref _lDescripcio, value); }
        }

        /// <summary>
        /// Label text for the time field, loaded from resources, not the time value itself.
        /// </summary>
        private string textMaxTime;
        public string TextMaxTime
        {
            get { return textMaxTime; }
            set { SetProperty(ref textMaxTime, value); }
        }

        private string _TextTitleSending;
        public string TextTitleSending
        {
            get { return _TextTitleSending; }
            set { SetProperty(ref _TextTitleSending, value); }
        }

        private string _TextCheckBoxDetails;
        public string TextCheckBoxDetails
        {
            get { return _TextCheckBoxDetails; }
            set { SetProperty(ref _TextCheckBoxDetails, value); }
        }

        private string _TextCheckBoxAvg;
        public string TextCheckBoxAvg
        {
            get { return _TextCheckBoxAvg; }
            set { SetProperty(ref _TextCheckBoxAvg, value); }
        }

        /// <summary>
        /// Updated together with MaxTimeSelectedSpinner only through setMaxTimeStr within this
        /// class. As a field it raises no change notification.
        /// </summary>
        public TimeSpan maxtimeTS = new TimeSpan();

        private string maxTimeSelectedSpinner;
        public string MaxTimeSelectedSpinner
        {
            get { return maxTimeSelectedSpinner; }
            set { SetProperty(ref maxTimeSelectedSpinner, value); }
        }

        private string _CancelPopupText;
        public string CancelPopupText
        {
            get { return _CancelPopupText; }
            set { SetProperty(ref _CancelPopupText, value); }
        }
        #endregion

        private bool _IsProgressBarVisible;
        public bool IsProgressBarVisible
        {
            get { return _IsProgressBarVisible; }
            set { SetProperty(ref _IsProgressBarVisible, value); }
        }
            
        private string _progressBar = "0%";
        public string ProgressBar
        {
            get { return _progressBar; }
            set { SetProperty(ref _progressBar, value); }
        }

        public Action ClickAcceptButtonCallback { get; set; }
        /// <summary>
        /// Does nothing when no callback has been assigned. ClickCancelButton follows the same
        /// rule.
        /// </summary>
        public void ClickAcceptButton()
        {
            if (ClickAcceptButtonCallback == null)
                return;
            ClickAcceptButtonCallback.Invoke();
        }
        
        public Action ClickCancelButtonCallback { get; set; }
        public void ClickCancelButton()
        {
            if (ClickCancelButtonCallback == null)
                return;
            ClickCancelButtonCallback.Invoke();
        }

        /// <summary>
        /// Hides the popup first, which clears the flag for loading types, and then broadcasts the
        /// cancellation.
        /// </summary>
        public void CancelPopup()
        {
            Show = false;
            FlowViewModel.messageRouter.HandleMessage(new CancelProcessMessage());
        }

        #region Message Handling
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Besides refreshing the labels, this resets both checkboxes to true, so a language change
        /// discards earlier choices.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextTitleSending = rm.GetString("qa_main_send_vpad_title");
            TextCheckBoxAvg = rm.GetString("qa_main_send_vpad_average");
            TextCheckBoxDetails = rm.GetString("qa_main_send_vpad_detailed");

            lAuthor = rm.GetString("qa_main_author");
            lTitle = rm.GetString("qa_main_title");
            lDescripcio = rm.GetString("qa_main_description");
            lTestId = rm.GetString("qa_main_test_id");

            TextMaxTime = rm.GetString("qa_main_time");
            CancelPopupText = rm.GetString("eq_cfrm_b_cancel");

            CheckAvg = true;
            CheckDet = true;
        }


        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        /// <summary>
        /// If the spinner text fails to parse, the error is logged and the step starts from zero.
        /// For example, "00:01:30" passes 90 seconds to addTime, and the result is truncated to
        /// whole seconds.
        /// </summary>
        public void UpTime()
        {
            TimeSpan ts = new TimeSpan();
            try
            {
                ts = TimeSpan.Parse(this.MaxTimeSelectedSpinner);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            double newtime = EnumerationUtils.addTime(ts.TotalSeconds);
            this.setMaxTimeStr(new TimeSpan(0, 0, (int)newtime));
            // Raised explicitly after setMaxTimeStr has already assigned the property.
            this.RaisePropertyChanged("MaxTimeSelectedSpinner");
        }
        
        /// <summary>
        /// Mirrors UpTime but steps down through takeTime, with the same fallback to zero on a
        /// parse failure.
        /// </summary>
        public void DownTime()
        {
            TimeSpan ts = new TimeSpan();
            try
            {
                ts = TimeSpan.Parse(this.MaxTimeSelectedSpinner);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }
            double newtime = EnumerationUtils.takeTime(ts.TotalSeconds);
            this.setMaxTimeStr(new TimeSpan(0, 0, (int)newtime));
            this.RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// TimeSpan.ToString writes the "hh:mm:ss" form, such as "00:01:30" for 90 seconds, which
        /// TimeSpan.Parse reads back in UpTime and DownTime.
        /// </summary>
        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            maxtimeTS = timeSpanToSet;
            MaxTimeSelectedSpinner = timeSpanToSet.ToString();
        }
            #endregion

            public override void Close()
        {
        }


    }
}
