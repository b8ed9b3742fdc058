using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using System;
using System.Linq;
using System.Text;
namespace garviNo.TestBuilder.ViewModels
{
    public class TBContentURLYTViewModel : TBViewModel
    {         
        private string _externalResource = string.Empty;
        private string _contentURL = string.Empty;
        private TBContentEditorViewModel _parent;
        private QuestionType _questionType;
        /// <summary>
        /// Starts as YOUTUBEURL, but UpdateViewModel overwrites it with the question's type, and
        /// that value decides whether LoadPreview converts anything.
        /// </summary>
        public FlowContentType _extContentType = FlowContentType.YOUTUBEURL;
        private bool _validUrl;
        public TBContentURLYTViewModel(TBContentEditorViewModel parent)
        {
            _parent = parent;
        }
        public string ExternalResource
        {
            get { return _externalResource; }
            set
            {
                SetProperty(ref _externalResource, value);
            }
        }
        public string ContentURL
        {
            get { return _contentURL; }
            set
            {
                string tempString = value.ToUpper();
                if(tempString.Contains("://"))
                {
                    tempString = value;
                }
                else
                {
                    tempString = "http://" + value;
                }
                // Throws on either failure, so the previous ContentURL stays and the valid flag
                // below is never set.
                validateURL(tempString);
                SetProperty(ref _contentURL, tempString);                
                _validUrl = true;
                _parent.RaiseValidations();
            }
        }         
        public int ExtContentType
        {
            get { return (int)_extContentType; }
        }
        public bool IsValidUrl()
        {
            return _validUrl;
        }
        /// <summary>
        /// A URL can pass the regex check yet fail the second stage when the conversion returns
        /// blank text; that case gives the YouTube-specific message instead of the general one.
        /// </summary>
        private void validateURL(string value)
        {
            string output = string.Empty;
             
            if (URLUtils.IsValidURLUsingRegEx(value))
            {
                output = URLUtils.GetYoutubeUrlContent(value);
                if (string.IsNullOrWhiteSpace(output))
                {
                    _validUrl = false;
                    _parent.RaiseValidations();
                    throw new ArgumentException(rm.GetString("content_editor_url_validation_invalid_youtube_url"));
                }
                else
                {
                    // The preview holds the converted address, not the text that was typed.
                    _externalResource = output;
                    RaisePropertyChanged("ExternalResource");
                }
            }
            else
            {
                _validUrl = false;
                _parent.RaiseValidations();
                throw new ArgumentException(rm.GetString("content_editor_url_validation_invalid_url"));
            }
        }
        
        /// <summary>
        /// Converts ContentURL only when the stored type is YOUTUBEURL; otherwise it just announces
        /// the current ExternalResource unchanged.
        /// </summary>
        public void LoadPreview()
        { 
            if(_extContentType == FlowContentType.YOUTUBEURL)
                _externalResource = URLUtils.GetYoutubeUrlContent(ContentURL); 
            RaisePropertyChanged("ExternalResource"); 
        }
        /// <summary>
        /// Update the content url with the extcontent
        /// </summary>
        /// <param name="questionDefinition"></param>
        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
            // A null definition throws NullReferenceException here. Both URL fields are emptied
            // first, so a non-YouTube question never keeps a previous link.
            _questionType = questionDefinition.QuestionType;
            _extContentType = questionDefinition.QuestionExtContentType;
            _contentURL = string.Empty;
            _externalResource = string.Empty;
            // ContentURL and ExternalResource start as the same rebuilt link here, whereas a later
            // ContentURL assignment stores the converted address in ExternalResource.
            if (questionDefinition.QuestionExtContentType == FlowContentType.YOUTUBEURL)
            {
                _externalResource = URLUtils.GetYoutubeUrl(questionDefinition.QuestionExtContent);
                _contentURL = _externalResource;
            }
            _validUrl = URLUtils.IsValidURLUsingRegEx(_externalResource);
            string output = string.Empty;
            if (_validUrl)
            {
                output = URLUtils.GetYoutubeUrlContent(_externalResource);
            }
            // True only when the regex check passed and the conversion returned non-blank text; a
            // failed regex check skips the conversion, leaves output empty and gives false.
            _validUrl = !string.IsNullOrWhiteSpace(output);            
            RaisePropertyChanged("IsValidUrl");
            RaisePropertyChanged("ExternalResource");
            RaisePropertyChanged("ContentURL");
            RaisePropertyChanged("ExtContentType");
        }
        /// <summary>
        /// Unlike the other two URL editors, this clears only the preview and validity and keeps
        /// the ContentURL text.
        /// </summary>
        public void resetVM()
        {
            _validUrl = false;
            _externalResource = string.Empty;
            RaisePropertyChanged("ExternalResource");
        }

        #region Localization Strings

        private string textPreview;
        private string _textUrlYTContentAdvice;
        private string _textUrlYTContentAdviceNote;


        public string TextPreview
        {
            get { return textPreview; }
            set { SetProperty(ref textPreview, value); }
        }

        public string TextUrlYTContentAdvice
        {
            get { return _textUrlYTContentAdvice; }
            set { SetProperty(ref _textUrlYTContentAdvice, value); }
        }

        public string TextUrlYTContentAdviceNote
        {
            get { return _textUrlYTContentAdviceNote; }
            set { SetProperty(ref _textUrlYTContentAdviceNote, value); }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Reloads the preview label and both YouTube advice lines by resource key; silentChange is
        /// not read.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextPreview = rm.GetString("content_editor_url_preview");
            TextUrlYTContentAdvice = rm.GetString("content_editor_advice_url_yt_content");
            TextUrlYTContentAdviceNote = rm.GetString("content_editor_advice_url_note");
        }

        #endregion
    }
}
