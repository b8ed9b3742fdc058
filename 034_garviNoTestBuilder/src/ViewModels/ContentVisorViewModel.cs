/*
 * Backs a content viewer that shows a question's main content and its external media, with a media
 * editor panel that ShowConfig opens and closes. UpdateViewModelValues first pushes a question
 * definition into the editor child. It then copies the content, stores both content types as
 * integers and rewrites YouTube links into embed form. Only after that does it call the
 * InitContentVisor script function, so the script runs against the new values. Labels for the
 * empty-content advice and the title are refreshed from localized strings on a language change.
 */
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;
using FlowDomain;
using System;
using System.Linq;
using System.Text;
using CefSharp.Wpf;
using CefSharp;
using System.Windows;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;

namespace garviNo.TestBuilder.ViewModels
{
    public class ContentVisorViewModel : TBViewModel
    {
        private string _content = string.Empty;
        private string _extContent = string.Empty;
        private int _contentType;
        /// <summary>
        /// Holds the integer value of a FlowContentType; the ExtContentType property has no setter,
        /// so SetExtContentType is the only way to change it.
        /// </summary>
        private int _extContentType;
        private bool _enableMediaEditor;
        /// <summary>
        /// Created once and reused; UpdateViewModelValues pushes each new question into it.
        /// </summary>
        private TBContentEditorViewModel _mediaEditor = new TBContentEditorViewModel();
        public ContentVisorViewModel()
        {
        }
        public string Content
        {
            get { return _content; }
            set
            {
                SetProperty(ref _content, value);
            }
        }
        public int ContentType
        {
            get { return _contentType; }
            set
            {
                SetProperty(ref _contentType, value);
            }
        }

        public string ExtContent
        {
            get { return _extContent; }
            set
            {
                SetProperty(ref _extContent, value);
            }
        }

        public int ExtContentType
        {
            get { return _extContentType; }
        }
        public bool EnableMediaEditor
        {
            get { return _enableMediaEditor; }
            set
            {
                SetProperty(ref _enableMediaEditor, value);
            }
        }
        public TBContentEditorViewModel MediaEditor
        {
            get { return _mediaEditor; }
        }
        /// <summary>
        /// Flips the editor panel open or closed; UpdateViewModelValues closes it again on every
        /// call.
        /// </summary>
        public void ShowConfig()
        {
            EnableMediaEditor = !EnableMediaEditor;
        }
        /// <summary>
        /// The editor panel closes even for a null definition. A null definition otherwise leaves
        /// the previous question's content, types and external content in place and skips the
        /// script call.
        /// </summary>
        public void UpdateViewModelValues(FlowQuestionDefinition questionDefinition)
        {
            EnableMediaEditor = false;
            if (questionDefinition != null)
            {
                // The editor child is loaded before this view model's own values are set and
                // before the script function runs.
                _mediaEditor.UpdateViewModel(questionDefinition);                
                Content = questionDefinition.QuestionContent;
                setContentType(questionDefinition.QuestionContentType);
                SetExtContentType(questionDefinition.QuestionExtContentType);
                SetExtContent(questionDefinition.QuestionExtContent, questionDefinition.QuestionExtContentType);
                // Runs last, after every property above has been assigned and announced.
                this.ExecuteScriptFunction("InitContentVisor");
            }

        }
        /// <summary>
        /// Writes the field directly and raises ExtContent unconditionally, so the view is notified
        /// even when the text didn't change. Only YOUTUBEURL content is rewritten; every other type
        /// is stored as given.
        /// </summary>
        public void SetExtContent(string extContent, FlowContentType extContentType)
        {
            if (extContentType == FlowContentType.YOUTUBEURL)
            {
                _extContent = getYoutubeUrlContent(extContent);
            }
            else
            {
                _extContent = extContent;
            }
            RaisePropertyChanged("ExtContent");
        }

        private string getYoutubeUrlContent(string extContent)
        {
            string embedYoutubeURL;
            string output = string.Empty;
            if (extContent.Contains("embed"))
            {
                if (extContent.Contains("?html5=1"))
                {
                    embedYoutubeURL = extContent;
                }
                else
                {
                    embedYoutubeURL = extContent + "?html5=1";
                }
            }
            else
            {

                string youTubeID = garviNo.FlowUtils.Services.URLUtils.GetYouTubeID(extContent);
                embedYoutubeURL = "http://www.youtube.com/embed/" + youTubeID + "?html5=1";

            }
            output += embedYoutubeURL;
            return output;
        }
        /// <summary>
        /// Private, unlike SetExtContentType; it stores the enum as its integer value and announces
        /// ContentType.
        /// </summary>
        private void setContentType(FlowContentType contentType)
        {

            _contentType = (int)contentType;
            RaisePropertyChanged("ContentType");

        }
        public void SetExtContentType(FlowContentType extContentType)
        {
            _extContentType = (int)extContentType;
            RaisePropertyChanged("ExtContentType");
        }

        #region Localization Strings

        private string _textNoContent1;
        private string _textNoContent2;
        private string _textNoContent3;
        private string _textCVTitle;

        public string TextNoContent1
        {
            get { return _textNoContent1; }
            set { SetProperty(ref _textNoContent1, value); }
        }
        public string TextNoContent2
        {
            get { return _textNoContent2; }
            set { SetProperty(ref _textNoContent2, value); }
        }

        public string TextNoContent3
        {
            get { return _textNoContent3; }
            set { SetProperty(ref _textNoContent3, value); }
        }
        public string TextCVTitle
        {
            get { return _textCVTitle; }
            set { SetProperty(ref _textCVTitle, value); }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Reloads the three advice lines and the title by resource key through rm.GetString;
        /// silentChange is not read.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextNoContent1 = rm.GetString("content_viewer_advice1");
            TextNoContent2 = rm.GetString("content_viewer_advice2");
            TextNoContent3 = rm.GetString("content_viewer_advice3");
            TextCVTitle = rm.GetString("contentviewer_title");
        }

        #endregion
    }
}
