/*
 * Coordinates a three-tab editor for a question's external media: tab 0 is the image editor, tab 1
 * the gallery and tab 2 the URL editor, each backed by its own child view model. UpdateViewModel
 * clears all three children, then chooses which child to load and which tab to show from the
 * question type and the external content type. The click handlers let the view switch tabs
 * afterwards. The URL and image children are each built around a separate new
 * TBContentEditorViewModel, so the URL child raises its validations on that editor rather than on
 * this object. Label text is reloaded from localized strings whenever a language change message
 * arrives.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Utility;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using System.Text;
namespace garviNo.TestBuilder.ViewModels
{
    public class ContentVisorMediaEditorViewModel : TBViewModel
    {
        /// <summary>
        /// Created once and kept for the life of this view model; UpdateViewModel only resets and
        /// reloads it.
        /// </summary>
        private TBContentGalleryViewModel _contentGalleryVM = new TBContentGalleryViewModel();
        private TBContentImageViewModel _contentImageVM;
        private TBContentURLViewModel _contentUrlVM;
        private QuestionType _questionType;
        private FlowContentType _extContentType;
        /// <summary>
        /// Tab index bound to the view, with 0 for image, 1 for gallery and 2 for URL, matching
        /// ImageClick, GalleryClick and URLClick.
        /// </summary>
        private int _selectedTab;
        /// <summary>
        /// True only while a PowerPoint question is loaded; UpdateViewModel turns it off first on
        /// every call.
        /// </summary>
        private bool _enableGallery;
        /// <summary>
        /// Each child gets a fresh TBContentEditorViewModel of its own, shared with neither the
        /// other child nor this object.
        /// </summary>
        public ContentVisorMediaEditorViewModel()
        {
            _contentUrlVM = new TBContentURLViewModel(new TBContentEditorViewModel());
            _contentImageVM = new TBContentImageViewModel(new TBContentEditorViewModel());
        }
        public TBContentGalleryViewModel ContentGalleryVM
        {
            get { return _contentGalleryVM; }
        }
        public TBContentImageViewModel ContentImageVM
        {
            get { return _contentImageVM; }
        }
        public TBContentURLViewModel ContentUrlVM
        {
            get { return _contentUrlVM; }
        }
        public int SelectedTab
        {
            get
            {
                return _selectedTab;
            }
            set
            {
                SetProperty(ref _selectedTab, value);
            }
        }
        public bool EnableGallery
        {
            get { return _enableGallery; }
            set { SetProperty(ref _enableGallery, value); }
        }
        /// <summary>
        /// Tab rules: a PowerPoint question enables the gallery. If its external content is blank,
        /// the gallery child is loaded and tab 1 opens; otherwise the image child is loaded and tab
        /// 0 stays. Any other question whose external type is YOUTUBEURL, HTMLURL or ImageURL loads
        /// the URL child and opens tab 2, and anything else loads the image child on tab 0. A null
        /// definition keeps the previous question type and just resets everything to tab 0 with the
        /// gallery off.
        /// </summary>
        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
            if (questionDefinition != null)
                _questionType = questionDefinition.QuestionType;
            // Defaults are restored before branching, so a tab or gallery flag from the previous
            // question never carries over to the next one.
            EnableGallery = false;
            SelectedTab = 0;
            // All three children are cleared, not just the one about to be loaded, so the tabs
            // left unused show nothing from an earlier question.
            _contentGalleryVM.resetVM();
            _contentImageVM.resetVM();
            _contentUrlVM.resetVM();
            if (questionDefinition != null)
            {
                if (questionDefinition.QuestionType == QuestionType.PowerPoint)
                {
                    EnableGallery = true;
                    if (string.IsNullOrWhiteSpace(questionDefinition.QuestionExtContent))
                    {
                        _contentGalleryVM.UpdateViewModel(questionDefinition);
                        SelectedTab = 1; 
                    }
                    else
                    {
                        _contentImageVM.UpdateViewModel(questionDefinition);
                    }
                }else
                if (questionDefinition.QuestionExtContentType == FlowContentType.YOUTUBEURL || questionDefinition.QuestionExtContentType == FlowContentType.HTMLURL || questionDefinition.QuestionExtContentType == FlowContentType.ImageURL)
                {
                    _contentUrlVM.UpdateViewModel(questionDefinition);
                    SelectedTab = 2;
                }
                else
                {
                    _contentImageVM.UpdateViewModel(questionDefinition);
                }
                // The child references themselves don't change, but these notifications make
                // bindings re-read them after their contents were reloaded; a null definition
                // skips them.
                RaisePropertyChanged("QuestionContent");
                RaisePropertyChanged("ContentUrlVM");
                RaisePropertyChanged("ContentGalleryVM");
                RaisePropertyChanged("ContentImageVM");
            }
        }
        /// <summary>
        /// Switches to the image tab and resets the stored external content type to Unknown.
        /// </summary>
        public void ImageClick()
        {
            SelectedTab = 0;            
            _extContentType = FlowContentType.Unknown;
            RaisePropertyChanged("ExtContentType");
        }
        /// <summary>
        /// Switches to the gallery tab and, like ImageClick, resets the stored external content
        /// type.
        /// </summary>
        public void GalleryClick()
        {
           SelectedTab = 1;
           _extContentType = FlowContentType.Unknown;
           RaisePropertyChanged("ExtContentType");
        }
        /// <summary>
        /// Only changes the tab; unlike the other two handlers, the stored external content type is
        /// left as it was.
        /// </summary>
        public void URLClick()
        {
            SelectedTab = 2;
        }
        public void SaveChanges()
        {
            if (_selectedTab == 0)
            {            
            }
            if (_selectedTab == 1)
            {
            }
            if (_selectedTab == 2)
            {
            }
        }
        public void DiscardandClose()
        {
        }
        #region Localization Strings

        private string textPreview;
        private string textContentSource;
        private string textImage;
        private string textGallery;
        private string textURL;
        private string textSave;
        private string textDiscardAndClose;
        private string textImportImage;


        public string TextPreview
        {
            get { return textPreview; }
            set { SetProperty(ref textPreview, value); }
        }

        public string TextContentSource
        {
            get { return textContentSource; }
            set { SetProperty(ref textContentSource, value); }
        }

        public string TextImage
        {
            get { return textImage; }
            set { SetProperty(ref textImage, value); }
        }

        public string TextGallery
        {
            get { return textGallery; }
            set { SetProperty(ref textGallery, value); }
        }

        public string TextURL
        {
            get { return textURL; }
            set { SetProperty(ref textURL, value); }
        }

        public string TextSave
        {
            get { return textSave; }
            set { SetProperty(ref textSave, value); }
        }

        


        public string TextDiscardAndClose
        {
            get { return textDiscardAndClose; }
            set { SetProperty(ref textDiscardAndClose, value); }
        }

        public string TextImportImage
        {
            get { return textImportImage; }
            set { SetProperty(ref textImportImage, value); }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Reloads each label by its resource key through rm.GetString and assigns it through the
        /// property, so each label raises its own change notification; silentChange is not read
        /// here.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextContentSource = rm.GetString("content_editor_url_content_source");
            TextGallery = rm.GetString("content_editor_tabs_gallery");
            TextImage = rm.GetString("content_editor_tabs_image");
            TextPreview = rm.GetString("content_editor_url_preview");
            TextURL = rm.GetString("content_editor_tabs_url");
            TextSave = rm.GetString("content_editor_button_save");
            TextDiscardAndClose = rm.GetString("content_editor_button_discard");
            TextImportImage = rm.GetString("content_editor_button_importImage");
        }

        #endregion
    }
}
