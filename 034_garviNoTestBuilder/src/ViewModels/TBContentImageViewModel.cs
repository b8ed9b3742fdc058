/*
 * Manages the image attached to a question in the content editor, set either by importing a file
 * or by picking from the built-in gallery. A file import calls back into LoadImageFileHandler,
 * which stores the path and opens the configuration panel with a preview resized at
 * ImageResolution; SelectImage then assigns that preview, resizing again first if the resolution
 * changed. A gallery pick assigns the chosen entry's path directly. Every assignment goes through
 * setExternalResource, which notifies the view and asks the parent editor to re-run its
 * validations. Label texts are reloaded from resource strings on language change.
 */
using System;
using garviNo.FlowUtils.Services;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.TestBuilder.Services;
using FlowDomain;
using System.Resources;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBContentImageViewModel : TBViewModel
    {
        /// <summary>
        /// Gallery entries built once in the constructor; only their selection flags change
        /// afterwards.
        /// </summary>
        List<ImageViewModel> _galleryImagePaths = new List<ImageViewModel>();

        /// <summary>
        /// Owning editor; receives the loading-mask, hide-popup and validation calls.
        /// </summary>
        private TBContentEditorViewModel _parent;

        /// <summary>
        /// Full path of the gallery entry last picked, applied to ExternalResource only on
        /// AcceptGalleryImage.
        /// </summary>
        private string _selectedGalleryImage;
        /// <summary>
        /// The image actually assigned to the question; blank means none.
        /// </summary>
        private string _externalResource;
        private string _previewResource;
        /// <summary>
        /// Source file picked through the import; while blank, resizeImage does nothing.
        /// </summary>
        private string _filePath;
        private string _tempFilePath;
        /// <summary>
        /// Value passed to GetResizedImage; UpdateViewModel and resetVM restore it to 5.
        /// </summary>
        private int _imageResolution = 5;
        /// <summary>
        /// Resolution of the last completed resize; SelectImage compares it with ImageResolution to
        /// tell whether the preview is stale. It starts at 0 and resetVM sets it to -1, both
        /// different from 5, so the first selection after construction or reset resizes again.
        /// </summary>
        private int _lastResolutionApplyed;
        private bool _showImageConfig = false;
        private bool _showGallery = false;
        private bool _enabledGallery = false;

        public TBContentImageViewModel(TBContentEditorViewModel parent)
            : base()
        {
            _parent = parent;
            InitilaizeGallery();
        }

        public string ExternalResource
        {
            get
            {
                return _externalResource;
            }
        }

        /// <summary>
        /// Single path for changing the assigned image: besides ExternalResource it refreshes
        /// SettedImage and makes the parent re-check validity, so change _externalResource only
        /// through here.
        /// </summary>
        private void setExternalResource(string newValue)
        {
            _externalResource = newValue;
            this.RaisePropertyChanged(() => this.ExternalResource);
            this.RaisePropertyChanged(() => this.SettedImage);
            _parent.RaiseValidations();
        }

        /// <summary>
        /// True once a non-blank image path is assigned.
        /// </summary>
        public bool SettedImage
        {
            get
            {
                return !string.IsNullOrWhiteSpace(_externalResource);
            }
        }

        public string PreviewResource
        {
            get
            {
                return _previewResource;
            }
        }

        public int ImageResolution
        {
            get
            {
                return _imageResolution;
            }
            set
            {
                this.SetProperty(() => this.ImageResolution, ref _imageResolution, value);
            }
        }

        public bool ShowImageConfig
        {
            get
            {
                return _showImageConfig;
            }
        }

        public bool ShowGallery
        {
            get
            {
                return _showGallery;
            }
            set
            {
                this.SetProperty(() => this.ShowGallery, ref _showGallery, value);
            }
        }

        public bool EnabledGallery
        {
            get
            {
                return _enabledGallery;
            }
            set
            {
                this.SetProperty(() => this.EnabledGallery, ref _enabledGallery, value);
            }
        }

        public IEnumerable<ImageViewModel> GalleryImagePaths
        {
            get
            {
                // Yields the entries built at construction each time it is enumerated.
                lock (GalleryImagePaths)
                {
                    foreach (ImageViewModel imagePath in this._galleryImagePaths)
                        yield return imagePath;
                }
            }
        }

        /// <summary>
        /// Does nothing while no file is loaded. Otherwise it writes a resized copy of the file,
        /// shows it as the preview, records the resolution used and hides the parent's popup; with
        /// doSelectImageAfterResize it then assigns that preview as the question image. It runs on
        /// the caller's thread, which is a background task when called from LoadPreview or
        /// SelectImage.
        /// </summary>
        private void resizeImage(bool doSelectImageAfterResize = false)
        {
            log.Debug("Call ResizeImage tid:" + System.Threading.Thread.CurrentThread.ManagedThreadId);
            if (!string.IsNullOrWhiteSpace(_filePath))
            {
                log.Debug("Call GetResizedImage");
                _tempFilePath = BaseImageUtils.GetResizedImage(_filePath, _imageResolution, false);
                log.Debug("GetResizedImage DONE");

                _previewResource = _tempFilePath;
                this.RaisePropertyChanged(() => this.PreviewResource);

                _lastResolutionApplyed = _imageResolution;
                _parent.HidePopupHandler();

                if (doSelectImageAfterResize)
                {
                    doSelectImage();
                }
            }
        }

        private void InitilaizeGallery()
        {
            string[] images = BaseImageUtils.GetGalleryImagePaths();
            foreach (string imagePath in images)
            {
                if (!string.IsNullOrWhiteSpace(imagePath))
                {
                    string fullImagePath = imagePath;
                    // Names are the path part after the first Gallery folder marker, so
                    // C:\img\Gallery\cats\a.png becomes cats\a.png on Windows; if the marker is
                    // missing, IndexOf returns -1 and the name starts at character 7.
                    string toCompare = "Gallery" + Path.DirectorySeparatorChar;
                    var lastFolderIndex = fullImagePath.IndexOf(toCompare);
                    string fileName = fullImagePath.Substring(lastFolderIndex + toCompare.Length);

                    ImageViewModel image = new ImageViewModel(fileName, fullImagePath);
                    _galleryImagePaths.Add(image);
                }
            }
            this.RaisePropertyChanged(() => this.GalleryImagePaths);
        }

        #region Commands

        public void ImportImageClick()
        {
            log.Debug("Call BFF tid:" + System.Threading.Thread.CurrentThread.ManagedThreadId);
            // Hands LoadImageFileHandler to the controller as the callback that receives the
            // imported file path.
            ApplicationContainer.Instance.ResolveConcrete<MainController>().ImportImage(LoadImageFileHandler);
        }

        public void ImportImageFromGalleryClick()
        {
            this.ShowGallery = true;
        }

        /// <summary>
        /// Used right after a file is imported: the resize runs synchronously on the calling thread
        /// before the configuration panel is shown.
        /// </summary>
        private void loadPreviewPanel()
        {
            log.Debug("Call showMask tid:" + System.Threading.Thread.CurrentThread.ManagedThreadId);
            _parent.ShowLoadingMaskHandler();
            log.Debug("loadPreviewPanel before resize tid:" + System.Threading.Thread.CurrentThread.ManagedThreadId);
            resizeImage();
            log.Debug("loadPreviewPanel After resize tid:" + System.Threading.Thread.CurrentThread.ManagedThreadId);

            _showImageConfig = true;
            this.RaisePropertyChanged(() => this.ShowImageConfig);
        }

        /// <summary>
        /// Re-renders the preview at the current ImageResolution on a background task; a failed
        /// resize is logged and the parent's popup is hidden.
        /// </summary>
        public void LoadPreview()
        {
            _parent.ShowLoadingMaskHandler();
            Task.Factory.StartNew(() => 
            {
                try
                {
                    resizeImage();
                }
                catch (Exception ex)
                {
                    log.Error("LoadPreview resize failed: " + ex);
                    _parent.HidePopupHandler();
                }
            });
        }

        public void SelectImage()
        {
            // A changed resolution means the preview on screen is stale, so the image is resized
            // first and then selected from inside resizeImage; otherwise the current preview is
            // taken at once. For example, with a preview made at 5 and the slider moved to 8, a
            // resize at 8 runs before selection.
            if (_lastResolutionApplyed != _imageResolution)
            {
                _parent.ShowLoadingMaskHandler();
                Task.Factory.StartNew(() => 
                {
                    try
                    {
                        resizeImage(true);
                    }
                    catch (Exception ex)
                    {
                        log.Error("SelectImage resize failed: " + ex);
                        _parent.HidePopupHandler();
                    }
                });
                
            }
            else
            {
                doSelectImage();
            }
        }

        /// <summary>
        /// Closes the configuration panel and assigns the preview file, not the original, as the
        /// question image.
        /// </summary>
        private void doSelectImage()
        {
            _showImageConfig = false;
            this.RaisePropertyChanged(() => this.ShowImageConfig);

            this.setExternalResource(_previewResource);
        }

        /// <summary>
        /// Discards the imported file and its preview without touching the assigned image.
        /// </summary>
        public void RejectImage()
        {
            _showImageConfig = false;
            this.RaisePropertyChanged(() => this.ShowImageConfig);

            _filePath = string.Empty;
            _previewResource = _filePath;
            this.RaisePropertyChanged(() => this.PreviewResource);
        }

        public void selectGalleryImage(string selectedImage)
        {
            foreach (ImageViewModel image in _galleryImagePaths)
            {
                // Entries whose name equals selectedImage are marked and the rest cleared; with
                // duplicate names the last match's path is kept, and with no match the previous
                // pick stays in _selectedGalleryImage.
                if (image.Name.CompareTo(selectedImage) == 0)
                {
                    _selectedGalleryImage = image.Path;
                    image.Selected = true;
                }
                else
                {
                    image.Selected = false;
                }
            }
        }

        /// <summary>
        /// Assigns the picked gallery path; if nothing was picked since construction,
        /// _selectedGalleryImage is null, so ExternalResource becomes null and SettedImage reports
        /// no image.
        /// </summary>
        public void AcceptGalleryImage()
        {
            this.ShowGallery = false;

            this.setExternalResource(_selectedGalleryImage);

        }

        /// <summary>
        /// Closes the gallery without changing the assigned image; the entry selection flags are
        /// kept.
        /// </summary>
        public void RejectGalleryImage()
        {
            this.ShowGallery = false;
        }

        /// <summary>
        /// A blank response leaves all state untouched. Otherwise the path is copied into a new
        /// string and the preview panel is opened with a synchronous resize.
        /// </summary>
        private void LoadImageFileHandler(string responseFile)
        {
            log.Debug("BFF After tid:" + System.Threading.Thread.CurrentThread.ManagedThreadId);
            log.Debug("LOAD_IMAGE BrowseFile Callback INIT");

            if (!string.IsNullOrWhiteSpace(responseFile))
            {
                log.Debug("LOAD_IMAGE BrowseFile Callback loading image");
                this._filePath = new string(responseFile.ToCharArray());
                log.Debug("LOAD_IMAGE BrowseFile Callback saved image Path");
                this.loadPreviewPanel();
            }

            log.Debug("LOAD_IMAGE BrowseFile Callback END");
        }

        #endregion

        /// <summary>
        /// For a non-null question, the import and preview state is cleared, and ExternalResource
        /// is replaced only when the stored content is an image; otherwise it keeps its previous
        /// value. The gallery button is enabled only for visual questions. A null question triggers
        /// a full reset.
        /// </summary>
        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
           if (questionDefinition != null)
            {
                _filePath = string.Empty;
                ImageResolution = 5;
                _previewResource = string.Empty;
                this.RaisePropertyChanged(() => this.PreviewResource);
                _showImageConfig = false;
                this.RaisePropertyChanged(() => this.ShowImageConfig);

                if (questionDefinition.QuestionExtContentType == FlowContentType.Image)
                {
                    setExternalResource(questionDefinition.QuestionExtContent ?? string.Empty);
                }
                
                EnabledGallery = questionDefinition.QuestionType == Cornerstone.Domain.Entities.QuestionType.Visual;
            }
            else
            {
                resetVM();
            }
        }

        public void resetVM()
        {
            // Clearing through setExternalResource also makes the parent re-run its validations.
            setExternalResource(string.Empty);

            _filePath = string.Empty;
            ImageResolution = 5;
            // -1 never equals the restored resolution of 5, so the next SelectImage resizes before
            // selecting.
            _lastResolutionApplyed = -1;
            _previewResource = string.Empty;
            _showImageConfig = false;
            this.RaisePropertyChanged(() => this.ShowImageConfig);
            this.RaisePropertyChanged(() => this.PreviewResource);

            foreach (ImageViewModel image in _galleryImagePaths)
                image.Selected = false;
            this.RaisePropertyChanged(() => this.GalleryImagePaths);
        }

        #region ResourceStrings

        string textImportImage;
        public string TextImportImage
        {
            get
            {
                return textImportImage;
            }
            set
            {
                this.SetProperty(() => this.TextImportImage, ref textImportImage, value);
            }
        }

        string textPreview;
        public string TextPreview
        {
            get
            {
                return textPreview;
            }
            set
            {
                this.SetProperty(() => this.TextPreview, ref textPreview, value);
            }
        }

        string textQuality;
        public string TextQuality
        {
            get
            {
                return textQuality;
            }
            set
            {
                this.SetProperty(() => this.TextQuality, ref textQuality, value);
            }
        }

        private string _textSelect;
        public string TextSelect
        {
            get
            {
                return _textSelect;
            }
            set
            {
                this.SetProperty(() => this.TextSelect, ref _textSelect, value);
            }
        }

        private string _textCancel;
        public string TextCancel
        {
            get
            {
                return _textCancel;
            }
            set
            {
                this.SetProperty(() => this.TextCancel, ref _textCancel, value);
            }
        }

        private string _textMin;
        public string TextMin
        {
            get
            {
                return _textMin;
            }
            set
            {
                this.SetProperty(() => this.TextMin, ref _textMin, value);
            }
        }

        private string _textMax;
        public string TextMax
        {
            get
            {
                return _textMax;
            }
            set
            {
                this.SetProperty(() => this.TextMax, ref _textMax, value);
            }
        }


        private string _textConfigureImage;
        public string TextConfigureImage
        {
            get
            {
                return _textConfigureImage;
            }
            set
            {
                this.SetProperty(() => this.TextConfigureImage, ref _textConfigureImage, value);
            }
        }

        private string _textImportGallery;
        public string TextImportGallery
        {
            get
            {
                return _textImportGallery;
            }
            set
            {
                this.SetProperty(() => this.TextImportGallery, ref _textImportGallery, value);
            }
        }

        private string _textGalleryPopupTitle;
        public string TextGalleryPopupTitle
        {
            get
            {
                return _textGalleryPopupTitle;
            }
            set
            {
                this.SetProperty(() => this.TextGalleryPopupTitle, ref _textGalleryPopupTitle, value);
            }
        }

        private string _textImageContentAdvice;
        public string TextImageContentAdvice
        {
            get
            {
                return _textImageContentAdvice;
            }
            set
            {
                this.SetProperty(() => this.TextImageContentAdvice, ref _textImageContentAdvice, value);
            }
        }

        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }

        /// <summary>
        /// Fills every label from the resource strings; called on each language change message.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextImportImage = rm.GetString("content_editor_image_button_import_image");
            TextQuality = rm.GetString("content_editor_image_image_quality");
            TextPreview = rm.GetString("content_editor_image_preview");
            TextCancel = rm.GetString("content_editor_image_Cancel");
            TextSelect = rm.GetString("content_editor_image_select");
            TextMax = rm.GetString("content_editor_max");
            TextMin = rm.GetString("content_editor_min");
            TextConfigureImage = rm.GetString("content_editor_popup_title");
            TextImportGallery = rm.GetString("content_editor_button_import_from_gallery");
            TextGalleryPopupTitle = rm.GetString("content_editor_popup_gallery_title");
            TextImageContentAdvice = rm.GetString("content_editor_advice_image_content");
        }

        #endregion
    }
}
