/*
 * Backs a content viewer window. SetContent hands a question definition to an inner
 * ContentViewModel, and the window commands publish EventWindowsContentViewerMessage events
 * through the message router. The constructor subscribes this same instance to that message, so
 * its own Close event reaches HandleEventWindowsContentViewerMessage. That handler blanks the
 * external content when the last definition's external type was YOUTUBEURL.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using System.Web;
namespace garviNo.Flow.ViewModels
{
    public class ContentViewerViewModel : FlowViewModel
    {
        public FlowContentType ContenType;
        public string Content;
        public string Content1;
        public string pru;

        /// <summary>
        /// External content type of the last definition passed to SetContent; the close handler
        /// reads it.
        /// </summary>
        private FlowContentType flowContentType; 
        private string bioLink;
        private bool iFrameVisible;
        private bool iMgVisible;
        private string textContent;
        private bool textContentVisible;
        private bool _Maximize;
        private bool _PinEnable;
        private ContentViewModel _contentViewModel;

        public ContentViewerViewModel()
        {
            // The router must be resolved before the handler is added below.
            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            this.ContentViewModel = new ContentViewModel();

            messageRouter.AddHandler<EventWindowsContentViewerMessage>(this.HandleEventWindowsContentViewerMessage);

        }

        public string BaseUrl
        {
            get
            {
                return bioLink;
            }
            set
            {
                SetProperty(nameof(BaseUrl), ref bioLink, value);
            }
        }

        public bool IframeVisible
        {
            get
            {
                return iFrameVisible;
            }
            set
            {
                SetProperty(nameof(IframeVisible), ref iFrameVisible, value);
            }
        }

        public bool ImgVisible
        {
            get
            {
                return iMgVisible;
            }
            set
            {
                SetProperty(nameof(ImgVisible), ref iMgVisible, value);
            }
        }

        public string TextContent
        {
            get
            {
                return textContent;
            }
            set
            {
                SetProperty(nameof(TextContent), ref textContent, value);
            }
        }

        public bool TextContentVisible
        {
            get
            {
                return textContentVisible;
            }
            set
            {
                SetProperty(nameof(TextContentVisible), ref textContentVisible, value);
            }
        }

        public bool Maximize
        {
            get
            {
                return _Maximize;
            }
            set
            {
                SetProperty(nameof(Maximize), ref _Maximize, value);
            }
        }

        public bool PinEnable
        {
            get
            {
                return _PinEnable;
            }
            set
            {
                SetProperty(nameof(PinEnable), ref _PinEnable, value);
            }
        }

        public ContentViewModel ContentViewModel
        {
            get
            {

                return _contentViewModel;
            }
            set
            {
                SetProperty(nameof(ContentViewModel), ref _contentViewModel, value);
            }
        }

        public void SetContent(FlowQuestionDefinition quest)
        {
            
            // The external type is recorded for the close handler, while the decoding test below
            // checks the main content type.
            flowContentType = quest.QuestionExtContentType;
            // For HTMLURL content the passed definition is changed in place: percent escapes and
            // plus signs are decoded, so "a%20b+c" becomes "a b c".
            if (quest.QuestionContentType == FlowContentType.HTMLURL)

                quest.QuestionContent = HttpUtility.UrlDecode(quest.QuestionContent);

            // The inner view model is filled first, then announced as a whole.
            ContentViewModel.SetValues(quest);
            RaisePropertyChanged(nameof(ContentViewModel));
        }

        public void CloseWindow()
        {
            messageRouter.HandleMessage(new EventWindowsContentViewerMessage { Event = EventWindows.Close });
        }

        public void Restore()
        {
            // The state is flipped first so the message carries the new value: going from false
            // sends Maximize true.
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsContentViewerMessage { Maximize = Maximize, Event = EventWindows.Redimension });
        }

        public void SetPin()
        {
            // Same pattern as Restore: toggle first, then publish the new pin state.
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsContentViewerMessage { Pin = PinEnable, Event = EventWindows.Pin });
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {

        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {

        }

        public void HandleEventWindowsContentViewerMessage(EventWindowsContentViewerMessage msg)
        {
            // Only Close events are acted on, and only for YOUTUBEURL content; other content is
            // left as it is.
            if(msg.Event == EventWindows.Close)
            {
                if (flowContentType != FlowContentType.YOUTUBEURL)
                    return;

                // Pointing the external content at about:blank loads an empty page in its place,
                // and the notification pushes the change to bindings.
                ContentViewModel.QuestionExtContent =   "about:blank";
                RaisePropertyChanged(nameof(ContentViewModel));

            }
        }
    }
}
