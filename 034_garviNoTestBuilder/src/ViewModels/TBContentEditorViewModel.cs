/*
 * Drives the question content editor window. It loads a FlowQuestionDefinition, lets the user
 * choose plain text or one kind of external content, and writes the result back to the definition
 * on save. UpdateViewModel must run before any save, because it stores the definition that
 * _updateQDef writes into. Four child view models, each built with this object as parent, hold the
 * resource for one external kind. SetQuesitonContentType and UpdateViewModel pick the active kind
 * through _externalContentType, and DisabledSaveButton asks that kind's child whether its input is
 * usable. Saving and discarding both close the window and unlock the main window through
 * messageRouter.
 */
using System;
using System.Text;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.messages;
using garviNo.TestBuilder;


namespace garviNo.TestBuilder.ViewModels{
	public class TBContentEditorViewModel : TBViewModel {
			
		//Content Type Contants
        public const int CTTEXT                   =0;
        public const int CTIMAGE                  =1;
        public const int CTIMAGEURL               =2;
        public const int CTURL                    =3;
        public const int CTYT                     =4;

        #region Locale Properties
        private string textPreview;
        public string TextPreview { 
            get { return textPreview; } 
            set { SetProperty(ref textPreview, value); }
        }

        private string textContentSource;
        public string TextContentSource { 
            get { return textContentSource; } 
            set { SetProperty(ref textContentSource, value); }
        }

        private string textImage;
        public string TextImage { 
            get { return textImage; } 
            set { SetProperty(ref textImage, value); }
        }

        private string textGallery;
        public string TextGallery { 
            get { return textGallery; } 
            set { SetProperty(ref textGallery, value); }
        }

        private string textURL;
        public string TextURL { 
            get { return textURL; } 
            set { SetProperty(ref textURL, value); }
        }

        private string textSave;
        public string TextSave { 
            get { return textSave; } 
            set { SetProperty(ref textSave, value); }
        }

        private string textDiscardAndClose;
        public string TextDiscardAndClose { 
            get { return textDiscardAndClose; } 
            set { SetProperty(ref textDiscardAndClose, value); }
        }

        private string textImportImage;
        public string TextImportImage { 
            get { return textImportImage; } 
            set { SetProperty(ref textImportImage, value); }
        }

        private string _textContentEditorTitle;
        public string TextContentEditorTitle {
            get { return _textContentEditorTitle; }
            set { SetProperty(ref _textContentEditorTitle, value); }
        }

        private string _textYtUrlType;
        public string TextYtUrlType{
            get { return _textYtUrlType; }
            set { SetProperty(ref _textYtUrlType, value); }
        }

        private string _textUrlType;
        public string TextUrlType{
            get { return _textUrlType; }
            set { SetProperty(ref _textUrlType, value); }
        }

        private string _textUrlImageType;
        public string TextUrlImageType{
            get { return _textUrlImageType; }
            set { SetProperty(ref _textUrlImageType, value); }
        }

        private string _textTextType;
        public string TextTextType{
            get { return _textTextType; }
            set { SetProperty(ref _textTextType, value); }
        }

        private string _textSelectTypeAdvice;
        public string TextSelectTypeAdvice{
            get { return _textSelectTypeAdvice; }
            set { SetProperty(ref _textSelectTypeAdvice, value); }
        }

        private string _textImageType;
        public string TextImageType{
            get { return _textImageType; }
            set { SetProperty(ref _textImageType, value); }
        }

        private string _textHtmlContentAdvice;
        public string TextHtmlContentAdvice{
            get { return _textHtmlContentAdvice; }
            set { SetProperty(ref _textHtmlContentAdvice, value); }
        }

        #endregion        

        //Services
        private MainController _mainController;
		/// <summary>
		/// Popup state the view binds to for the loading mask; it is created in the constructor and
		/// replaced only through PopupViewModel.
		/// </summary>
		private TBPopupViewModel _popupViewModel;
        /// <summary>
        /// Backs ShowAlert, which ShowLoadingMaskHandler and HidePopup set together with
        /// PopupViewModel.Show.
        /// </summary>
        private bool _showAlert;

        //Properties
        private FlowQuestionDefinition _questionDefinition;

        //Sub-ViewModels
        private TBContentImageViewModel _contentImageVM;
        private TBContentURLViewModel _contentUrlVM;
        private TBContentURLYTViewModel _contentUrlYTVM;
        private TBContentURLImageViewModel _contentUrlImageVM;

        //ContentType
        private garviNo.Cornerstone.Domain.Entities.QuestionType _questionType;
        /// <summary>
        /// Editor text held here until _updateQDef copies it into the definition; a blank value
        /// saves the text content type as Unknown.
        /// </summary>
        private string _questionContent;
        private bool _enableGallery;
        /// <summary>
        /// Selected external content kind; it drives DisabledSaveButton, the ExtContentType binding
        /// and which child's value _updateQDef saves.
        /// </summary>
        private FlowContentType _externalContentType;

        /**********************
        **  Compound Binding Properties
        */
        public TBPopupViewModel PopupViewModel { 
        	get{return _popupViewModel;} 
        	set{ SetProperty(ref _popupViewModel, value);} 
        }
        
        
        /// <summary>
        /// Every read writes the current value to the console before returning it.
        /// </summary>
        public bool ShowAlert { 
            get{ 
                System.Console.WriteLine("ShowAlertValue: " + _showAlert); 
                return _showAlert;
            } 
            set{ SetProperty(ref _showAlert, value);} 
        }

        public TBContentImageViewModel ContentImageVM
        {
            get { return _contentImageVM; }
        }

        public TBContentURLViewModel ContentUrlVM
        {
            get { return _contentUrlVM; }
        }

        public TBContentURLYTViewModel ContentUrlYTVM
        {
            get { return _contentUrlYTVM; }
        }

        public TBContentURLImageViewModel ContentUrlImageVM
        {
            get { return _contentUrlImageVM; }
        }

        /// <summary>
        /// Exposes the question type as an int for binding; it has no setter, so UpdateViewModel
        /// raises its change.
        /// </summary>
        public int QuestionTypeInt {
            get { return (int) _questionType; }
        }

        public string QuestionContent
        {
            get { 
                System.Console.WriteLine("get question content -> "+_questionContent);
                return _questionContent; 
            }
            set 
            { 
                // After storing the value, runs the updateHTMLEditorContent script function so the
                // page's HTML editor shows it; loading a definition through this setter therefore
                // also refreshes the editor.
                SetProperty(ref _questionContent, value);
                ExecuteScriptFunction("updateHTMLEditorContent");

            }
        }

        public bool EnableGallery
        {
            get { return _enableGallery; }
            set { SetProperty(ref _enableGallery, value); }
        }

        public int ExtContentType
        {
            get { return (int) _externalContentType; }
        }

        /// <summary>
        /// True when the selected external kind has no usable input: Image needs a non-blank
        /// ExternalResource, and each URL kind needs its child's IsValidUrl to pass. Unknown (text
        /// only) and any unlisted kind, such as HTMLContent, never block saving. For example, with
        /// ImageURL selected and an invalid URL, IsValidUrl returns false, this returns true and
        /// saving is blocked.
        /// </summary>
        public bool DisabledSaveButton
        {
           get {
               switch (_externalContentType)
               {
                   case FlowContentType.Unknown:
                       return false;
                   case FlowContentType.Image:
                       return String.IsNullOrWhiteSpace(ContentImageVM.ExternalResource);
                   case FlowContentType.ImageURL:
                       return !ContentUrlImageVM.IsValidUrl();
                   case FlowContentType.HTMLURL:
                       return !ContentUrlVM.IsValidUrl();
                   case FlowContentType.YOUTUBEURL:
                       return !ContentUrlYTVM.IsValidUrl();
              }

              return false;
           }
        }

        /// <summary>
        /// DisabledSaveButton is computed and has no setter, so its change has to be raised by hand
        /// whenever a child's input changes.
        /// </summary>
        public void RaiseValidations()
        {
            RaisePropertyChanged("DisabledSaveButton");
        }

        /// <summary>
        /// Clears only the HTML URL and YouTube children's ExternalResource; the image children
        /// keep theirs until resetVM runs in the next UpdateViewModel.
        /// </summary>
        private void _resetUrlFrames()
        {
            _contentUrlVM.ExternalResource = String.Empty;
            _contentUrlYTVM.ExternalResource = String.Empty;
        }


		/// <summary>
		/// Resolves MainController from the application container, then builds the four children
		/// with this object as their parent, plus the popup model.
		/// </summary>
		public TBContentEditorViewModel() : base()
		{
			//Services
            _mainController = ApplicationContainer.Instance.ResolveConcrete<MainController>();

			//Sub-ViewModels
            _contentUrlImageVM = new TBContentURLImageViewModel(this);
            _contentUrlVM = new TBContentURLViewModel(this);
            _contentUrlYTVM = new TBContentURLYTViewModel(this);
            _contentImageVM = new TBContentImageViewModel(this);
            _popupViewModel = new TBPopupViewModel();
		}

		/// <summary>
		/// Closing the window takes the discard route, so nothing is written to the definition.
		/// </summary>
		public void CloseApp()
		{
            DiscardandClose();
		}

        public void MinimizeApp()
        {
            messageRouter.HandleMessage(new EventWindowsContentEditorMessage(EventWindows.Minimice));
        }

        public void MaximizeApp()
        {
            messageRouter.HandleMessage(new EventWindowsContentEditorMessage(EventWindows.Maximice));
        }

                
        /// <summary>
        /// Parses value with Int32.Parse, so non-numeric text throws FormatException. The CT
        /// constants map to FlowContentType: "2" loads ContentUrlImageVM from the current
        /// definition and selects ImageURL, while CTTEXT selects Unknown without touching any
        /// child. A number outside 0 to 4 leaves the selected kind unchanged, but both change
        /// notifications still fire.
        /// </summary>
        public void SetQuesitonContentType(string value)
        {
            int contentType = Int32.Parse(value);

            switch (contentType)
            {
                case CTTEXT: 
                    _externalContentType = FlowContentType.Unknown;
                    break;
                case CTIMAGE:
                    ContentImageVM.UpdateViewModel(_questionDefinition);
                    _externalContentType = FlowContentType.Image;
                    break;
                case CTIMAGEURL:
                    ContentUrlImageVM.UpdateViewModel(_questionDefinition);
                    _externalContentType =  FlowContentType.ImageURL;
                    break;
                case CTURL:
                    ContentUrlVM.UpdateViewModel(_questionDefinition);
                    _externalContentType = FlowContentType.HTMLURL;
                    break;
                case CTYT:
                    ContentUrlYTVM.UpdateViewModel(_questionDefinition);
                    _externalContentType = FlowContentType.YOUTUBEURL;
                    break;
            }

            RaisePropertyChanged("ExtContentType");
            RaisePropertyChanged("DisabledSaveButton");
        }

        public void SaveChanges()
        {
            // Checks DisabledSaveButton again, so a call made while the current input is invalid
            // leaves the definition and the window untouched.
            if(!DisabledSaveButton){

                _updateQDef();
                _resetUrlFrames();
                messageRouter.HandleMessage(new EventWindowsContentEditorMessage(EventWindows.Close)); // Close event must be after save message is handled         
                messageRouter.HandleMessage(new LockUnlockMainWindowMessage(false));
                RemoveLoadingMaskHandlers();
                
            }
        }

        /// <summary>
        /// Copies the editor state into _questionDefinition, which must already have been set by
        /// UpdateViewModel. The text content type becomes Text for any non-blank text and Unknown
        /// otherwise; "  ", for example, saves as Unknown.
        /// </summary>
        private void _updateQDef(){
            _questionDefinition.QuestionContent = _questionContent;
            _questionDefinition.QuestionContentType = String.IsNullOrWhiteSpace(_questionContent) ? FlowContentType.Unknown : FlowContentType.Text;
            _questionDefinition.QuestionExtContentType = _externalContentType;

            // Only the active child's value is saved. ImageURL also stores a temp image file made
            // from the URL, which the content viewer shows instead of the URL. YouTube stores only
            // the ID from GetYouTubeID, which the viewer turns back into a URL. Any unlisted kind,
            // such as HTMLContent, is saved as Unknown with empty external content.
            switch (_externalContentType)
            {
                case FlowContentType.Unknown:
                    break;
                case FlowContentType.Image:
                    _questionDefinition.QuestionExtContent = _contentImageVM.ExternalResource;
                    break;
                case FlowContentType.ImageURL:
                    _questionDefinition.QuestionExtContent = _contentUrlImageVM.ContentURL;
                    _questionDefinition.tempImageFile = BaseImageUtils.UrlRemoteImageToTempImageFile(_questionDefinition.QuestionExtContent, null);
                    break;
                case FlowContentType.HTMLURL:
                    _questionDefinition.QuestionExtContent = _contentUrlVM.ContentURL;
                    break;
                case FlowContentType.YOUTUBEURL:
                    _questionDefinition.QuestionExtContent = URLUtils.GetYouTubeID(_contentUrlYTVM.ContentURL);
                    break;
                default:
                    _questionDefinition.QuestionExtContentType = FlowContentType.Unknown;
                    _questionDefinition.QuestionExtContent = String.Empty;
                    break;
            }

            // Announces the save to listeners, then calls SetNotSaved on the MainController,
            // resolved again from the container.
            messageRouter.HandleMessage(new ContentEditorSaveMessage());
            ApplicationContainer.Instance.ResolveConcrete<MainController>().SetNotSaved();
        }

        /// <summary>
        /// Sends the same close and unlock messages as SaveChanges but skips _updateQDef, so edits
        /// remain only in this view model.
        /// </summary>
        public void DiscardandClose()
        {
            messageRouter.HandleMessage(new EventWindowsContentEditorMessage(EventWindows.Close));

            messageRouter.HandleMessage(new LockUnlockMainWindowMessage(false));
            RemoveLoadingMaskHandlers();
        }

        /// <summary>
        /// Writes the field directly instead of going through the QuestionContent setter, so
        /// content coming from the HTML editor is not sent back to it through
        /// updateHTMLEditorContent.
        /// </summary>
        public void saveHTMLContent(string newContent)
        {
            _questionContent = newContent;
            RaisePropertyChanged("QuestionContent");
        }

        //Update Content Frame Content
        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
            // Resets the page scroll and every child before loading, so no resource from the
            // previously edited question remains. HTMLContent stays selected only when
            // questionDefinition is null.
            ExecuteScriptFunction("resetScroll");

            _questionDefinition = questionDefinition;
            EnableGallery = false;            
        	_externalContentType = FlowContentType.HTMLContent;

            _contentImageVM.resetVM();
            _contentUrlVM.resetVM();
            _contentUrlImageVM.resetVM();
            _contentUrlYTVM.resetVM();

            // With a null definition only the resets above happen, and no binding other than
            // EnableGallery is refreshed.
            if(questionDefinition != null){
                
                _questionType = questionDefinition.QuestionType;
                QuestionContent = questionDefinition.QuestionContent;

                
                //Picture Choice Question
                if (questionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Visual)
    	        {
        	        // Visual questions always edit an image with the gallery enabled, whatever
        	        // external kind the definition stored.
        	        _externalContentType = FlowContentType.Image;
        	        EnableGallery = true;        	        
                    ContentImageVM.UpdateViewModel(questionDefinition);
    	        }
                else
                {
                    //Update Other Contents
                    _externalContentType = questionDefinition.QuestionExtContentType;

                    // Loads only the child that matches the stored kind; Unknown, Text and
                    // HTMLContent load none.
                    switch (_externalContentType)
                    {
                        case FlowContentType.Image:
                            ContentImageVM.UpdateViewModel(questionDefinition);
                            break;
                        case FlowContentType.ImageURL:
                            ContentUrlImageVM.UpdateViewModel(questionDefinition);
                            break;
                        case FlowContentType.HTMLURL:
                            ContentUrlVM.UpdateViewModel(questionDefinition);
                            break;
                        case FlowContentType.YOUTUBEURL:
                            ContentUrlYTVM.UpdateViewModel(questionDefinition);
                            break;
                        default:
                            break;
                    }
                }
                

                // The child properties and the computed int properties have no setters, so their
                // changes are raised here for the view to read again.
                RaisePropertyChanged("ContentUrlVM");
                RaisePropertyChanged("ContentUrlImageVM");
                RaisePropertyChanged("ContentUrlYTVM");
                RaisePropertyChanged("ContentImageVM");
                RaisePropertyChanged("ExtContentType");
                RaisePropertyChanged("DisabledSaveButton");
                RaisePropertyChanged("QuestionTypeInt");
	       }
        }

        //Add Loading Mask Handlers;
        public void AddLoadingMaskHandlers(){
        }

        //Remove Loading Mask Handlers;
        public void RemoveLoadingMaskHandlers(){
        }

        /// <summary>
        /// Shows the popup with message type 4 and the localized loading header, then raises
        /// ShowAlert.
        /// </summary>
        public void ShowLoadingMaskHandler()
        {
            log.Debug("ShowLoadingMaskHandler IN");
            PopupViewModel.Show = true;
            PopupViewModel.MessageType = 4;
            PopupViewModel.HeaderText = rm.GetString("main_popup_loading_test");
            ShowAlert = true;
            log.Debug("ShowLoadingMaskHandler OUT");
        }

        public void HidePopupHandler()
        {
            log.Debug("HidePopupHandler IN");
            HidePopup();
            log.Debug("HidePopupHandler OUT");
        }

        /// <summary>
        /// Clears the Show and ShowAlert flags set by ShowLoadingMaskHandler; the header and
        /// message type are left as they were.
        /// </summary>
        public void HidePopup()
        {
            PopupViewModel.Show = false;
            ShowAlert = false;
        }
   
        #region Change Language Methods

        /// <summary>
        /// A language change reloads every label of this editor.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }     

        /// <summary>
        /// Sets each label from the resource manager rm; each assignment raises its own change
        /// notification through SetProperty.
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
            TextTextType = rm.GetString("content_editor_button_text_type");
            TextUrlImageType = rm.GetString("content_editor_button_image_url");
            TextUrlType = rm.GetString("content_editor_button_html_url");
            TextYtUrlType = rm.GetString("content_editor_button_youtube_url"); 
            TextContentEditorTitle = rm.GetString("content_editor_title"); 
            TextSelectTypeAdvice = rm.GetString("content_editor_select_advice"); 
            TextImageType = rm.GetString("content_editor_button_image");
            TextHtmlContentAdvice = rm.GetString("content_editor_advice_html_content");
        }

        #endregion

	}
}
