/*
 * Prepares a read-only view of a question's content from a FlowQuestionDefinition and exposes the
 * text, its content type, the external resource and that resource's type as bindable properties.
 * The constructor runs UpdateContentViewer, which can be called again to show another definition.
 * The external resource is made displayable according to its type: a YouTube ID becomes a URL, an
 * image URL is replaced by a local temp image file, and anything else passes through unchanged.
 * Labels are reloaded from the resource manager when the language changes.
 */
using System;
using System.Linq;
using System.Text;
using FlowDomain;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.TestBuilder.Messages;
using garviNo.FlowUtils;
using garviNo.TestBuilder.Services;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBContentViewerViewModel : TBViewModel
    {
        private string _content = String.Empty;
        private string _extContent = String.Empty;
        /// <summary>
        /// Hold FlowContentType values as ints for binding; they are written through setContentType
        /// and setExtContentType.
        /// </summary>
        private int _contentType;
        private int _extContentType;

        private bool _isImportMode;

        #region Locale Properties

        private string _textNoContent1;
        public string TextNoContent1
        {
            get { return _textNoContent1; }
            set { SetProperty(ref _textNoContent1, value); }
        }

        private string _textNoContent2;
        public string TextNoContent2
        {
            get { return _textNoContent2; }
            set { SetProperty(ref _textNoContent2, value); }
        }

        private string _textNoContent3;
        public string TextNoContent3
        {
            get { return _textNoContent3; }
            set { SetProperty(ref _textNoContent3, value); }
        }

        private string _textCVTitle;
        public string TextCVTitle
        {
            get { return _textCVTitle; }
            set { SetProperty(ref _textCVTitle, value); }
        }
        #endregion        

        public TBContentViewerViewModel(FlowQuestionDefinition questionDefinition, bool isImportMode = false) : base()
        {
            UpdateContentViewer(questionDefinition, isImportMode);
        }

        //Content Frame Properties
        public string Content
        {
            get { return _content;}
            set { SetProperty(ref _content, value); }
        }

        public int ContentType
        {
            get { return _contentType;}
            set { SetProperty(ref _contentType, value); }
        }

        public string ExtContent
        {
            get { return _extContent;}
            set { SetProperty(ref _extContent, value); }
        }

        /// <summary>
        /// Read-only; only setExtContentType changes it, and that method raises the notification
        /// itself.
        /// </summary>
        public int ExtContentType
        {
            get { return _extContentType;}
        }

        public bool IsImportMode
        {
            get { return _isImportMode; }
            set { SetProperty(ref _isImportMode, value); }
        }

        private void setContentType(FlowContentType contentType)
        {
            _contentType = (int)contentType;
            RaisePropertyChanged("ContentType");
        }

        public void setExtContentType(FlowContentType extContentType)
        {
            _extContentType = (int)extContentType;
            RaisePropertyChanged("ExtContentType");
        }

        public void UpdateContentViewer(FlowQuestionDefinition questionDefinition, bool isImportMode = false)
        {
            // A null definition leaves the previously shown content in place and only updates
            // IsImportMode.
            if (questionDefinition != null)
            {
                Content = questionDefinition.QuestionContent;
                setContentType(questionDefinition.QuestionContentType);
                
                setExtContentType(questionDefinition.QuestionExtContentType);

                if (questionDefinition.QuestionExtContentType == FlowContentType.YOUTUBEURL)
                {
                    // Each branch writes the field directly, and a single ExtContent notification
                    // after the branches covers all three cases.
                    _extContent = URLUtils.GetYoutubeUrl(questionDefinition.QuestionExtContent);
                }
                else if (questionDefinition.QuestionExtContentType == FlowContentType.ImageURL)
                {
                    // When no temp image file is recorded, the path of the not-available image is
                    // stored back into the definition, so later calls reuse it.
                    if (String.IsNullOrEmpty(questionDefinition.tempImageFile))
                    {
                        questionDefinition.tempImageFile = TBGlobalConfig.GetImageNotAvailableFullPath();
                    }
                    _extContent = questionDefinition.tempImageFile; //Use local image from temp
                }
                else
                {
                    _extContent = questionDefinition.QuestionExtContent; 
                }

                RaisePropertyChanged("ExtContent");
            }

            IsImportMode = isImportMode;
        }

        #region Change Language Methods

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }     

        /// <summary>
        /// Sets the three no-content advice labels and the title from resources.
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
