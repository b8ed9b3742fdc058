/*
 * Holds the popup's state: visibility, message type, header, body text and the actions behind its
 * accept and cancel buttons. Senders fill the fields and set Show. The button methods run
 * whichever callback is set and do nothing when it is null, and a callback stays until it is
 * replaced.
 */
using System;
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBPopupViewModel : ViewModel
    {
        #region properties

        // Defaults
        public TBPopupViewModel()
        {
            // -1 matches no PopupMessageTypes value, so no type is selected until a sender sets
            // one.
            MessageType = -1;
            ContentMessage = "Default content message";
            HeaderText = "Default header text";
            Show = false;
        }

        bool _show;
        public bool Show { get { return _show; } set { SetProperty("Show", ref _show, value); } }

        int _messageType = -1;
        public int MessageType { get { return _messageType; } set { SetProperty("MessageType", ref _messageType, value); } }

        string _contentMessage = string.Empty;
        public string ContentMessage { get { return _contentMessage; } set { SetProperty("ContentMessage", ref _contentMessage, value); } }

        string _headerText = string.Empty;
        public string HeaderText { get { return _headerText; } set { SetProperty("HeaderText", ref _headerText, value); } }

        public Action ClickAcceptButtonCallback { get; set; }
        public void ClickAcceptButton()
        {
            if(ClickAcceptButtonCallback!= null)
                ClickAcceptButtonCallback.Invoke();
        }
        public Action ClickCancelButtonCallback { get; set; }
        public void ClickCancelButton()
        {
            if (ClickCancelButtonCallback != null)
                ClickCancelButtonCallback.Invoke();
        }
        #endregion
        /// <summary>
        /// Stored in MessageType as its int value.
        /// </summary>
        public enum PopupMessageTypes { ERROR = 1, CONFIRM = 2, MESSAGE = 3, LOADING = 4 };
    }
}
