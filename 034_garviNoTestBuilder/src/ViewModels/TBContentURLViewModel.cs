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
    public class TBContentURLViewModel : TBViewModel
    {         
        private string _externalResource = string.Empty;
        private string _contentURL = string.Empty;
        private TBContentEditorViewModel _parent;
        private QuestionType _questionType;
        /// <summary>
        /// Public field, read as an integer through ExtContentType and overwritten by
        /// UpdateViewModel.
        /// </summary>
        public FlowContentType _extContentType = FlowContentType.Unknown;
        private bool _validUrl;
        public TBContentURLViewModel(TBContentEditorViewModel parent)
        {
            _parent = parent;
        }
        /// <summary>
        /// The setter goes through SetProperty with no URL check; checked values reach this field
        /// through ContentURL instead.
        /// </summary>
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
                // On failure this throws, so SetProperty and the valid flag below are skipped and
                // the old ContentURL remains.
                validateURL(tempString);
                SetProperty(ref _contentURL, tempString);                
                // Reached only after validation succeeded.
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
        /// On success the checked URL becomes the preview address before ContentURL itself is
        /// stored by the caller.
        /// </summary>
        private void validateURL(string value)
        {
            if (URLUtils.IsValidURLUsingRegEx(value))
            {
                _externalResource = value;
                RaisePropertyChanged("ExternalResource");
            }
            else
            {
                _validUrl = false;
                _parent.RaiseValidations();
                throw new ArgumentException(rm.GetString("content_editor_url_validation_invalid_url"));
            }
        }
        /// <summary>
        /// Copies the current ContentURL into the preview address and notifies the view, with no
        /// validation.
        /// </summary>
        public void LoadPreview()
        {
            _externalResource = ContentURL;
            RaisePropertyChanged("ExternalResource");
        }
        /// <summary>
        /// Throws NullReferenceException for a null definition. Only an HTMLURL definition supplies
        /// text; every other type leaves both URL fields empty, and the valid flag comes from the
        /// regex check on whatever was loaded.
        /// </summary>
        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
            _questionType = questionDefinition.QuestionType;
            _extContentType = questionDefinition.QuestionExtContentType;
            _externalResource = string.Empty;
            if (questionDefinition.QuestionExtContentType == FlowContentType.HTMLURL)
            {
                _externalResource = questionDefinition.QuestionExtContent;                  
            }
            _contentURL = _externalResource;
            _validUrl = URLUtils.IsValidURLUsingRegEx(_externalResource);
            RaisePropertyChanged("IsValidUrl");
            RaisePropertyChanged("ExternalResource");
            RaisePropertyChanged("ContentURL");
            RaisePropertyChanged("ExtContentType");
        }
        /// <summary>
        /// Clears the URL text and validity; the stored types stay as they were.
        /// </summary>
        public void resetVM()
        {
            _validUrl = false;
            _externalResource = string.Empty;
            _contentURL = string.Empty;
            RaisePropertyChanged("ExternalResource");
            RaisePropertyChanged("ContentURL");
        }       
        #region Localization Strings

        private string textPreview;
        private string _textUrlContentAdvice;
        private string _textUrlContentAdviceNote;


        public string TextPreview
        {
            get { return textPreview; }
            set { SetProperty(ref textPreview, value); }
        }

        public string TextUrlContentAdvice
        {
            get { return _textUrlContentAdvice; }
            set { SetProperty(ref _textUrlContentAdvice, value); }
        }

        public string TextUrlContentAdviceNote
        {
            get { return _textUrlContentAdviceNote; }
            set { SetProperty(ref _textUrlContentAdviceNote, value); }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Reloads the preview label and both advice lines by resource key; silentChange is not
        /// read.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextPreview = rm.GetString("content_editor_url_preview");
            TextUrlContentAdvice = rm.GetString("content_editor_advice_url_content");
            TextUrlContentAdviceNote = rm.GetString("content_editor_advice_url_note");
        }

        #endregion
    }
}
