/*
 * Carries everything a popup needs: its text, its title, a TBPopupViewModel message type and two
 * callbacks. The constructor copies each argument into a public field without checks, so null text
 * or null callbacks pass through unchanged.
 */
namespace garviNo.TestBuilder.Messages
{
    using garviNo.Cornerstone.Messaging;
    using garviNo.TestBuilder.ViewModels;

    /// <summary>
    /// Message sent from one view model to request the displaying of the popup.
    /// </summary>
    public class ShowPopupMessage : Message
    {
        public string Message;
        public string Title;
        public System.Action OkCallback;
        public System.Action KoCallback;
        public TBPopupViewModel.PopupMessageTypes MessageType;

        public ShowPopupMessage(string message, string title, System.Action okCallback, System.Action koCallbak, TBPopupViewModel.PopupMessageTypes messageType)
        {
            Message = message;
            Title = title;
            OkCallback = okCallback;
            KoCallback = koCallbak;
            MessageType = messageType;
        }
    }
}
