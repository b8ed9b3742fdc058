/*
 * Bindable model for a simple two-button popup. The constructor sets the message type to MESSAGE,
 * loads a default localized body and title, and starts hidden. The accept and cancel buttons
 * forward to callbacks supplied by the caller. Language and touch-mode changes are ignored, so the
 * texts keep the language that was active at construction unless the caller replaces them.
 */
using System;
using garviNo.Flow.Messages;
using Spinnaker.Core;
using garviNo.FlowUtils.messages;

namespace garviNo.Flow.ViewModels
{
    public class TestPopUpViewModel : FlowViewModel
    {
        public TestPopUpViewModel()
        {
            // Stored as the int value of the popup enum, so the view compares numbers.
            MessageType = (int)PopUpViewModel.PopupMessageTypes.MESSAGE;

            ContentMessage = rm.GetString("poppuptest_vm_default_body");
            HeaderText = rm.GetString("poppuptest_vm_default_title");
            Show = false;
        }

        private bool _show;
        public bool Show
        {
            get { return _show; }
            set
            {
                SetProperty("Show", ref _show, value);
            }
        }

        private int _messageType;
        public int MessageType
        {
            get { return _messageType; }
            set
            {
                SetProperty("MessageType", ref _messageType, value);
            }
        }

        private string _contentMessage;
        public string ContentMessage
        {
            get { return _contentMessage; }
            set
            {
                SetProperty("ContentMessage", ref _contentMessage, value);
            }
        }

        private string _headerText;
        public string HeaderText
        {
            get { return _headerText; }
            set
            {
                SetProperty("HeaderText", ref _headerText, value);
            }
        }

        public Action ClickAcceptButtonCallback { get; set; }
        
        /// <summary>
        /// ClickAcceptButtonCallback has to be assigned first, because the call goes straight to
        /// it.
        /// </summary>
        public void ClickAcceptButton()
        {
            ClickAcceptButtonCallback();                   
        }

        public Action ClickCancelButtonCallback { get; set; }

        /// <summary>
        /// ClickCancelButtonCallback has to be assigned first as well.
        /// </summary>
        public void ClickCancelButton()
        {
            ClickCancelButtonCallback();
        }

        // We need to override ChangeStringsLocalization() in each ViewModel
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }
        
        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {

        }
        
        public override void Close()
        {
        }
    }
}
