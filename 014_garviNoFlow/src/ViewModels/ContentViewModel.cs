/*
 * Copies a question definition's main and external content into four bindable properties for
 * display. SetValues is the only method that fills them; the constructor starts both pairs as
 * empty text with type 0. Each content string is chosen by its type, so the type property is
 * always written before the matching content. The language, touch-mode and close handlers are
 * empty because nothing here is localized.
 */
using System;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    public class ContentViewModel : FlowViewModel
    {
        public ContentViewModel()
        {
            QuestionContent = String.Empty;
            QuestionContentType = 0;

            QuestionExtContent = String.Empty;
            QuestionExtContentType = 0;
        }

        private string _questionContent;
        public string QuestionContent
        {
            get { return _questionContent; }
            set
            {
                SetProperty("QuestionContent", ref _questionContent, value);
            }
        }

        private int _questionContentType;
        public int QuestionContentType
        {
            get { return _questionContentType; }
            set
            {
                SetProperty("QuestionContentType", ref _questionContentType, value);
            }
        }

        private string _questionExtContent;
        public string QuestionExtContent
        {
            get { return _questionExtContent; }
            set
            {
                SetProperty("QuestionExtContent", ref _questionExtContent, value);
            }
        }

        private int _questionExtContentType;
        public int QuestionExtContentType
        {
            get { return _questionExtContentType; }
            set
            {
                SetProperty("QuestionExtContentType", ref _questionExtContentType, value);
            }
        }

        /// <summary>
        /// Changes its argument as well: an image question with no temp file gets the not-available
        /// image path written back into question.tempImageFile.
        /// </summary>
        public void SetValues(FlowQuestionDefinition question)
        {

            // Set value of Question Content

            QuestionContentType = (int)question.QuestionContentType;

            // Text content has each newline replaced with a break tag, e.g. "a\nb" becomes "a<br
            // />b"; null or empty text becomes empty.
            if( QuestionContentType == (int)FlowContentType.Text )
            {
                QuestionContent = !String.IsNullOrEmpty(question.QuestionContent) ? question.QuestionContent.Replace("\n", "<br />") : String.Empty;
            }
            else
            {
                // Every other type keeps the content as given, with null mapped to empty.
                QuestionContent = question.QuestionContent ?? String.Empty;
            }

            // Set value of Question External Content
            QuestionExtContentType = (int)question.QuestionExtContentType;

            // This is the value for every external type; the YouTube and image branches below then
            // overwrite it.
            QuestionExtContent = question.QuestionExtContent ?? String.Empty;

            if (QuestionExtContentType == (int)FlowContentType.YOUTUBEURL)
            {
                // Passes the raw external content, not the null-coalesced value, to
                // URLUtils.GetYoutubeUrl.
                QuestionExtContent = URLUtils.GetYoutubeUrl(question.QuestionExtContent);
            }
            
           // Added Image
            if(QuestionExtContentType == (int)FlowContentType.Image)
            {
                if(string.IsNullOrEmpty(question.tempImageFile))
                {
                    question.tempImageFile = FlowBaseConfig.GetImageNotAvailableFullPath();
                }

                QuestionExtContent = question.tempImageFile;
            }

        }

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
