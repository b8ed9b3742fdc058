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
    public class TBContentURLImageViewModel : TBViewModel
    {
        private string _externalResource = string.Empty;
        private string _contentURL = string.Empty;
        private TBContentEditorViewModel _parent;
        private QuestionType _questionType;
        /// <summary>
        /// Public field, read as an integer through ExtContentType; UpdateViewModel overwrites it
        /// and resetVM leaves it untouched.
        /// </summary>
        public FlowContentType _extContentType = FlowContentType.Unknown;
        /// <summary>
        /// Exposed through the IsValidUrl method. It becomes false after a failed check or a reset
        /// and true after a successful ContentURL assignment.
        /// </summary>
        private bool _validUrl;
        public TBContentURLImageViewModel(TBContentEditorViewModel parent)
        {
            _parent = parent;
        }

        public string ExternalResource
        {
            get { return _externalResource; }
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
                // Throws before the field is set, so a rejected URL never replaces the previous
                // ContentURL text, though the parent's RaiseValidations has already been called.
                validateURL(tempString);
                SetProperty(ref _contentURL, tempString);
                _validUrl = true;
                // RaiseValidations on the parent is called after accepted values as well as
                // rejected ones.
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
        /// Copies ContentURL into ExternalResource without checking it again.
        /// </summary>
        public void LoadPreview()
        {
            _externalResource = ContentURL;
            RaisePropertyChanged("ExternalResource");
        }
        /// <summary>
        /// A null definition throws NullReferenceException on the first line. Any external type
        /// other than ImageURL leaves ExternalResource and ContentURL empty, and validity is
        /// whatever the regex check returns for the loaded text.
        /// </summary>
        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
            _questionType = questionDefinition.QuestionType;
            _extContentType = questionDefinition.QuestionExtContentType;
            _externalResource = string.Empty;
            if (questionDefinition.QuestionExtContentType == FlowContentType.ImageURL)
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
        /// Clears the URL text and validity but keeps the question type and external content type.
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
        private string _textUrlImageContentAdvice;
        private string _textUrlImageContentAdviceNote;


        public string TextPreview
        {
            get { return textPreview; }
            set { SetProperty(ref textPreview, value); }
        }

        public string TextUrlImageContentAdvice
        {
            get { return _textUrlImageContentAdvice; }
            set { SetProperty(ref _textUrlImageContentAdvice, value); }
        }

        public string TextUrlImageContentAdviceNote
        {
            get { return _textUrlImageContentAdviceNote; }
            set { SetProperty(ref _textUrlImageContentAdviceNote, value); }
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
            TextUrlImageContentAdvice = rm.GetString("content_editor_advice_url_image_content");
            TextUrlImageContentAdviceNote = rm.GetString("content_editor_advice_url_note");
        }

        #endregion
    }
}
