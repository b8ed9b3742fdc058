/*
 * Edits where a question's content comes from: a screenshot, custom text, or an external URL whose
 * source is HTML, an image or YouTube. UpdateViewModel loads this state from a
 * FlowQuestionDefinition. It takes the content type from QuestionContentType, falls back to
 * QuestionExtContentType and then to Screenshot, and maps the type to a radio index and a URL
 * source. Several pieces of state must change together: the radio index, the CSS class string in
 * SetUrl, the three Selected flags, and the source index with its localized label from the
 * resource manager. SaveOptions validates, writes the chosen mode back to the definition, and
 * sends save and close messages through messageRouter. Visual questions cannot use the text mode
 * or the HTML and YouTube sources.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using FlowDomain;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils;
using garviNo.Flow.Messages;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Services;
using garviNo.FlowUtils.messages;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Flow.ViewModels
{
    public class TagQuestionContentEditorViewModel : FlowViewModel
    {
        #region Constants

        /// <summary>
        /// Indexes for ContentType radio group.
        /// </summary>
        private const int CONTENTYPE_RADIO_SCREENSHOT = 0;
        private const int CONTENTYPE_RADIO_TEXT = 1;
        private const int CONTENTYPE_RADIO_URL = 2;
        /// <summary>
        /// Source indexes are compared against the values of EnumerationUtils.ContentSources and
        /// used as keys into InverseContentSources, so they must match those tables.
        /// </summary>
        private const int CONTENSOURCE_IMAGE = 2;
        private const int CONTENSOURCE_HTML = 1;
        private const int CONTENSOURCE_YOUTUBE = 0;

        #endregion

        #region Properties

        /// <summary>
        /// Loaded by UpdateViewModel and changed by setUrlContentSource. SaveOptions does not read
        /// it; it derives the stored type from the radio index and _contentSourceInt.
        /// </summary>
        private FlowContentType _contentType;
        private FlowQuestionDefinition _flowQuestionDefinition;
        private String _customizedText = String.Empty;
        private String _urlAddress = String.Empty;
        private  garviNo.Cornerstone.Domain.Entities.QuestionType _questionType;
        /// <summary>
        /// Radio index: 0 is screenshot, 1 is text, 2 is URL.
        /// </summary>
        private int _contentTypeRadioSelector;
        /// <summary>
        /// Index of the selected URL source. It must agree with _contentSource, which holds the
        /// localized label for the same source.
        /// </summary>
        private int _contentSourceInt;
        private String _contentSource = String.Empty;

        private bool _Maximize;
        private bool _PinEnable;
        private bool _IsSelected;

        /// <summary>
        /// CSS class string for the source selector; it is "selectBox disabledSelector" unless the
        /// URL mode is active.
        /// </summary>
        private string _SetUrl;

        /// <summary>
        /// Selected, Selected2 and Selected3 mirror the screenshot, text and URL radio choices; the
        /// sync code sets one of them true and the others false.
        /// </summary>
        private bool selected;

        private bool selected2;

        private bool selected3;

        /// <summary>
        /// Maps localized source labels to source indexes. updateContentSourcesStrings rebuilds it,
        /// so its keys change with the language.
        /// </summary>
        private Dictionary<String, int> _contentSources;

        /// <summary>
        /// Result of the last URL check; SaveOptions writes nothing while it is false.
        /// </summary>
        private bool _validUrl;

        private string _textSave;

        private string _textAdvice;

        private string _textScreenshot;

        private string _textCustomText;

        private string _textInternetContent;

        private string _textImageFile;

        private string _textHtmlContent;

        private string _textYoutubeString;

        private string _textContentSource;

        private string _QuestionContentLabel;

        private string _UrlLabel;

        #endregion
        #region Methods
        /// <summary>
        /// Default onstructor.
        /// </summary>
        /// <param name="quest">Requires the FlowQuestionDefinition to be able to retrieve the Labels stored in our DB and present them in the UI.</param>
        public TagQuestionContentEditorViewModel(FlowQuestionDefinition quest)
        {
            // Labels and the source list are built before any definition is loaded, while
            // _questionType still holds its default. UpdateViewModel rebuilds the list once the
            // real type is known.
            ChangeStringsLocalization(true);
            this.SetUrl = "selectBox disabledSelector";
            this.Selected = true;
            this.Selected2 = false;
            this.Selected3 = false;
            // CSS class for the header, extended when touch mode is on and updated later by
            // HandleChangeToTouchMode.
            this.IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";

            UpdateViewModel(quest);
        }

        public int QuestionTypeInt
        {
            get
            {
                return (int)_questionType;
            }
            set
            {
                int questionTypeInt = (int)_questionType; //since is on get, the value can not be changed
                SetProperty(ref questionTypeInt, value);
            }
        }


        public int ContentTypeRadioSelector
        {
            get
            {
                return _contentTypeRadioSelector;
            }

            set
            {
                // Stores the index, then re-validates the URL for the new mode and syncs the CSS
                // class and the three selected flags. The text index on an image question, or
                // with no definition loaded, is refused and the current index is kept.
                if (value == CONTENTYPE_RADIO_TEXT && ((_flowQuestionDefinition == null) || (_flowQuestionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Visual)))
                {
                    // Raising the change without storing anything makes a bound control that
                    // already moved read the kept index again.
                    this.RaisePropertyChanged("ContentTypeRadioSelector");
                    return;
                }
                // The index is stored first because _validateUrl and enableCorrectDiv both read it
                // to decide the URL rule and which flags to set.
                SetProperty(ref _contentTypeRadioSelector, value);
                _validateUrl();
                enableCorrectDiv();
            }
        }
        public string CustomizedText
        {
            get
            {
                return _customizedText;
            }
            set
            {
                SetProperty(ref _customizedText, value);
            }
        }
       public string UrlAddress
        {
            get
            {
                return _urlAddress;
            }

            set
            {
                string newValue = value.ToUpper();

                if (newValue.Contains("://"))
                {
                    newValue = value;
                }
                else
                {
                    newValue = "http://" + value;
                }

                // validateURL stores the normalized address in _urlAddress and raises its change.
                // On a bad address it throws an ArgumentException, so the lines below do not run
                // and ValidUrl stays false.
                validateURL(newValue);

                SetProperty(ref newValue, value);
                _validUrl = true;
            }
        }

        public string ContentSource
        {
            get { return _contentSource; }
            set 
            {
                // A label missing from _contentSources sets _contentSourceInt to 0, the YouTube
                // index, because TryGetValue writes the default value on failure.
                _contentSources.TryGetValue(value, out _contentSourceInt);
                SetProperty(ref _contentSource, value); 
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
                SetProperty(ref _Maximize, value);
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
                SetProperty(ref _PinEnable, value);
            }
        }

        public bool IsSelected
        {
            get
            {
                return this._IsSelected;
            }
            set
            {
                this.SetProperty(ref this._IsSelected, value);
            }
        }

        public string SetUrl
        {
            get
            {
                return this._SetUrl;
            }
            set
            {
                this.SetProperty(ref this._SetUrl, value);
            }
        }

        public bool Selected
        {
            get
            {
                return this.selected;
            }
            set
            {
                base.SetProperty(ref this.selected, value);
            }
        }

        public bool Selected2
        {
            get
            {
                return this.selected2;
            }
            set
            {
                base.SetProperty(ref this.selected2, value);
            }
        }

        public bool Selected3
        {
            get
            {
                return this.selected3;
            }
            set
            {
                base.SetProperty(ref this.selected3, value);
            }
        }
        public IEnumerable<KeyValuePair<String, int>> ContentSources
        {
            get
            {
                lock (ContentSources)
                {
                    // Enumerates whichever dictionary _contentSources holds when iteration starts;
                    // a rebuild replaces the dictionary rather than editing it.
                    foreach (KeyValuePair<String, int> contentSource in _contentSources)
                    {
                        yield return contentSource;
                    }
                }
            }
        }

        public bool ValidUrl
        {
            get
            {
                return _validUrl;
            }
            set
            {
                SetProperty(ref _validUrl, value);
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// This function creates the initial values to be presented and edited at the QuestionTagContentEditorDiv window.
        /// </summary>
        /// <param name="flowQuestionDefinition">This parameter is a FlowQuestionDefinition necesary to create getters and setters that read and modify the values in our configuration DB.</param>
       public void UpdateViewModel(FlowQuestionDefinition flowQuestionDefinition)
        {
            _flowQuestionDefinition = flowQuestionDefinition;
            // Resets the source to HTML and clears the text and URL, so content types that do not
            // set them keep nothing from a previously loaded question.
            _contentSource = rm.GetString("tag_qcontent_url_selector_url");
            _contentSourceInt = CONTENSOURCE_HTML;

            _customizedText = String.Empty;
            _urlAddress = String.Empty;

            
            // _flowQuestionDefinition is already set because the ContentTypeRadioSelector setter
            // in the switch reads it; _questionType is read later by updateContentSourcesStrings.
            _questionType = _flowQuestionDefinition.QuestionType;
            QuestionTypeInt = (int)_questionType;

            _contentType = _flowQuestionDefinition.QuestionContentType;

            //If the content is 0 looks in the ExternalContent.
            if (_contentType == FlowContentType.Unknown)
            {
                _contentType = _flowQuestionDefinition.QuestionExtContentType;
            }

            //If the type is None of the above equals the content is a screenshot type.
            if (_contentType == FlowContentType.Unknown)
            {
                _contentType = FlowContentType.Screenshot;
            }

            // Each URL case assigns the radio index before _urlAddress, so the setter's URL check
            // sees the old address; the check is repeated after the switch. Text content on a
            // Visual question is refused by the setter, so the index keeps its previous value even
            // though _customizedText is filled.
            switch (_contentType)
            {
                case FlowContentType.HTMLContent:
                    SetUrl = "selectBox";
                    ContentTypeRadioSelector = CONTENTYPE_RADIO_URL;

                    _urlAddress = _flowQuestionDefinition.QuestionExtContent;
                    _contentSource = rm.GetString("tag_qcontent_url_selector_url");
                    _contentSourceInt = CONTENSOURCE_HTML;
                    break;
                case FlowContentType.Image:
                    SetUrl = "selectBox";
                    ContentTypeRadioSelector = CONTENTYPE_RADIO_URL;

                    _urlAddress = _flowQuestionDefinition.QuestionExtContent;
                    _contentSource = rm.GetString("tag_qcontent_url_selector_image");
                    _contentSourceInt = CONTENSOURCE_IMAGE;

                    break;
                case FlowContentType.YOUTUBEURL:
                    SetUrl = "selectBox";
                    ContentTypeRadioSelector = CONTENTYPE_RADIO_URL;

                    // SaveOptions stores only the YouTube ID, so a full URL is rebuilt from it
                    // here for display and editing.
                    _urlAddress = URLUtils.GetYoutubeUrl(_flowQuestionDefinition.QuestionExtContent);
                    _contentSource = rm.GetString("tag_qcontent_url_selector_youtube");
                    _contentSourceInt = CONTENSOURCE_YOUTUBE;
                   
                    break;
                case FlowContentType.Text:
                    SetUrl = "selectBox disabledSelector";
                    ContentTypeRadioSelector = CONTENTYPE_RADIO_TEXT;
                    _customizedText = _flowQuestionDefinition.QuestionContent;
                    break;
                case FlowContentType.Screenshot:
                    SetUrl = "selectBox disabledSelector";
                    ContentTypeRadioSelector = CONTENTYPE_RADIO_SCREENSHOT;
                    break;
                default:
                    SetUrl = "selectBox disabledSelector";
                    ContentTypeRadioSelector = CONTENTYPE_RADIO_SCREENSHOT;
                    break;
            }

            // Rebuilds the source list now that _questionType is known, dropping HTML and YouTube
            // for Visual questions and resetting the label from _contentSourceInt.
            updateContentSourcesStrings();

            // Re-checks the URL now that _urlAddress and _contentSourceInt hold the loaded values.
            _validateUrl();

            //if it is an image we change the default (URL) to (Image)
            //if the URL is not a valid image this may cause problems
            if (flowQuestionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Visual)
            {
                // Written directly; the ContentSource notification raised at the end publishes the
                // change.
                _contentSource = rm.GetString("tag_qcontent_url_selector_image");
                _contentSourceInt = CONTENSOURCE_IMAGE;
            }

           
            // Syncs the flags with the final index, which also covers the case where the setter
            // refused the text index.
            switch (ContentTypeRadioSelector)
            {
                case CONTENTYPE_RADIO_SCREENSHOT:
                    this.Selected = true;
                    this.Selected2 = false;
                    this.Selected3 = false;
                    break;

                case CONTENTYPE_RADIO_TEXT:
                    this.Selected = false;
                    this.Selected2 = true;
                    this.Selected3 = false;
                    break;

                case CONTENTYPE_RADIO_URL:
                    this.Selected = false;
                    this.Selected2 = false;
                    this.Selected3 = true;
                    break;
            }

            //Update view with the new values.

            this.RaisePropertyChanged("UrlAddress");
            // These notifications are needed because the fields above were written directly,
            // bypassing SetProperty.
            this.RaisePropertyChanged("CustomizedText");
            this.RaisePropertyChanged("SetUrl");
            this.RaisePropertyChanged("ContentSource");
            this.RaisePropertyChanged("ContentType");
            this.RaisePropertyChanged("QuestionTypeInt");
        }

        /// <summary>
        /// Check if is a valid URL.
        /// </summary>
        /// <param name="value">String with the link OR Youtube Video Link other OR ID.</param>
        private void validateURL(String value)
        {
            String url = String.Empty;
            if (URLUtils.IsValidURLUsingRegEx(value))
            {
                // Sources are compared through the EnumerationUtils table, not the local constant.
                // For YouTube, a URL that passes the regex but yields no video content throws the
                // YouTube-specific message.
                if (_contentSourceInt == EnumerationUtils.ContentSources["youtube"])
                {
                    url = URLUtils.GetYoutubeUrlContent(value);
                }
                else
                {
                    url = value;
                }

                if (String.IsNullOrWhiteSpace(url))
                {
                    ValidUrl = false;
                    throw new ArgumentException(rm.GetString("tag_qcontent_url_validation_invalid_youtube_url"));
                }
                // Stores the value after normalization: the extracted YouTube form, or the
                // prefixed address unchanged.
                _urlAddress = url;
                this.RaisePropertyChanged("UrlAddress");
                ValidUrl = true;

            }
            else
            {
                // Any value failing the regular expression is rejected here, whatever the selected
                // source.
                ValidUrl = false;
                throw new ArgumentException(rm.GetString("tag_qcontent_url_validation_invalid_url"));
            }
        }

        public void SetModalMode(bool IsModelMode)
        {
            // Resolves the session controller from the container on every call and sets its
            // modal-window flag.
            ApplicationContainer appContainer = ApplicationContainer.Instance;
            SessionController sessionController = appContainer.ResolveConcrete<SessionController>();
            sessionController.IsModalWindowVisible = IsModelMode;
        }
        /// <summary>
        /// Calls URLUtils.IsValidURLUsingRegEx which validates with regular expresions weather an URL is valid or invalid.
        /// </summary>
        private void _validateUrl()
        {
            // Screenshot and text modes ignore the URL, so they always count as valid.
            if(_contentTypeRadioSelector == CONTENTYPE_RADIO_SCREENSHOT  || _contentTypeRadioSelector == CONTENTYPE_RADIO_TEXT)
            {
                ValidUrl = true;
            }
            else
            {
                if (_contentSourceInt == CONTENSOURCE_YOUTUBE)
                {
                    // For YouTube, a blank address is rejected even if the regular expression
                    // accepts it.
                    ValidUrl = URLUtils.IsValidURLUsingRegEx(UrlAddress) && !String.IsNullOrWhiteSpace(UrlAddress);
                }
                else
                {
                    ValidUrl = URLUtils.IsValidURLUsingRegEx(UrlAddress);
                }
            }
        }

        /// <summary>
        /// Method used to update external content type: Internet content, html, screenshot...
        /// Desicions are made based on ContentSources Enumeration.
        /// </summary>
        /// <param name="value"></param>
        public void setUrlContentSource(String value)
        {
            // The value is the numeric combo index as text; non-numeric input makes int.Parse
            // throw a FormatException. For example, "1" maps through InverseContentSources to the
            // HTML label and sets _contentType to HTMLContent.
            int combovalue = int.Parse(value);
            // Going through the ContentSource setter recovers _contentSourceInt by looking the
            // label up in _contentSources. A label filtered out for a Visual question falls back
            // to index 0.
            ContentSource = rm.GetString("tag_qcontent_url_selector_" + EnumerationUtils.InverseContentSources[combovalue]);

            // Validation runs after the source change, so the YouTube rule follows the new
            // selection.
            _validateUrl();

            // Only _contentType changes here; the definition is not touched until SaveOptions.
            switch (combovalue)
            {
                case CONTENSOURCE_YOUTUBE:
                    _contentType = FlowContentType.YOUTUBEURL;
                    break;
                case CONTENSOURCE_HTML:
                    _contentType = FlowContentType.HTMLContent;
                    break;
                case CONTENSOURCE_IMAGE:
                    _contentType = FlowContentType.Image;
                    break;
                default:
                    break;
            }

            this.RaisePropertyChanged("ContentType");
        }

        /// <summary>
        /// Method used to save the edited question content onto the question definition.
        /// </summary>
        public void SaveOptions()
        {

            // Re-validates first, so an invalid URL blocks both the write-back and the save and
            // close messages.
            _validateUrl();

            if (ValidUrl)
            {
                switch (ContentTypeRadioSelector)
                {
                    case CONTENTYPE_RADIO_SCREENSHOT:
                        // Each mode clears the fields of the other modes, so the definition holds
                        // a single content choice.
                        _flowQuestionDefinition.QuestionContentType = FlowContentType.Unknown;
                        _flowQuestionDefinition.QuestionContent = string.Empty;
                        _flowQuestionDefinition.FlowScreenShotType = FlowScreenShotType.FullScreenShot;
                        _flowQuestionDefinition.QuestionExtContentType = FlowContentType.Screenshot;

                        break;
                    case CONTENTYPE_RADIO_TEXT:
                        // The text mode empties the external content so that UpdateViewModel,
                        // which reads QuestionContentType first, loads the text on the next open.
                        _flowQuestionDefinition.QuestionExtContentType = FlowContentType.Unknown;
                        _flowQuestionDefinition.QuestionExtContent = string.Empty;
                        _flowQuestionDefinition.QuestionContentType = FlowContentType.Text;
                        _flowQuestionDefinition.QuestionContent = CustomizedText;
                        break;
                    case CONTENTYPE_RADIO_URL:
                        // The URL mode leaves QuestionContentType as Unknown, which makes
                        // UpdateViewModel fall back to QuestionExtContentType.
                        _flowQuestionDefinition.QuestionContentType = FlowContentType.Unknown;
                        _flowQuestionDefinition.QuestionContent = string.Empty;
                        _flowQuestionDefinition.QuestionExtContent = UrlAddress;

                        // The stored type follows _contentSourceInt, not _contentType. An index
                        // outside the three cases leaves QuestionExtContentType unchanged.
                        switch (_contentSourceInt)
                        {
                            case CONTENSOURCE_IMAGE:
                                _flowQuestionDefinition.QuestionExtContentType = FlowContentType.Image;
                                break;
                            case CONTENSOURCE_HTML:
                                _flowQuestionDefinition.QuestionExtContentType = FlowContentType.HTMLContent;
                                break;
                            case CONTENSOURCE_YOUTUBE:
                                _flowQuestionDefinition.QuestionExtContentType = FlowContentType.YOUTUBEURL;
                                //Overwritten to get only the ID.
                                _flowQuestionDefinition.QuestionExtContent = URLUtils.GetYouTubeID(UrlAddress);
                                break;
                        }

                        break;
                    default:
                        //Do nothing
                        break;
                }

                // The save message is sent before the close message, after the definition has been
                // updated.
                messageRouter.HandleMessage(new SaveQuestionTagContentMessage());
                messageRouter.HandleMessage(new EventWindowsTagContentEditorMessage(){ Event = EventWindows.Close});
            }
        }

        private void enableCorrectDiv()
        {
            // An index outside 0 to 2 leaves the flags and CSS class unchanged.
            switch(ContentTypeRadioSelector)
            {
                case CONTENTYPE_RADIO_SCREENSHOT:
                    clickScreenShot();
                    break;
                case CONTENTYPE_RADIO_TEXT:
                    clickText();
                    break;
                case CONTENTYPE_RADIO_URL:
                    clickHtml();
                    break;
            }
            
        }

        public void clickScreenShot()
        {
     
            SetUrl = "selectBox disabledSelector";
            // Writes the field rather than the property: the property setter calls
            // enableCorrectDiv, which calls back here.
            _contentTypeRadioSelector = CONTENTYPE_RADIO_SCREENSHOT;
            this.RaisePropertyChanged("ContentTypeRadioSelector");
            this.Selected = true;
            this.Selected2 = false;
            this.Selected3 = false;
        }

        public void clickText()
        {

            // Uses the same refusal as the ContentTypeRadioSelector setter, so text mode cannot be
            // selected for Visual questions this way either.
            if ((_flowQuestionDefinition == null)||(_flowQuestionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Visual))
            {
                return;
            }

     
            SetUrl = "selectBox disabledSelector";
            _contentTypeRadioSelector = CONTENTYPE_RADIO_TEXT;
            this.RaisePropertyChanged("ContentTypeRadioSelector");
            this.Selected = false;
            this.Selected2 = true;
            this.Selected3 = false;
        }

        public void clickHtml()
        {
            SetUrl = "selectBox";
            _contentTypeRadioSelector = CONTENTYPE_RADIO_URL;
            this.RaisePropertyChanged("ContentTypeRadioSelector");
            this.Selected = false;
            this.Selected2 = false;
            this.Selected3 = true;
        }
        #region StringLocalization

        public string TextSave
        {
            get
            {
                return _textSave;
            }
            set
            {
                SetProperty(ref _textSave, value);
            }
        }

        public string TextAdvice
        {
            get
            {
                return _textAdvice;
            }
            set
            {
                SetProperty(ref _textAdvice, value);
            }
        }

        public string TextScreenShot
        {
            get
            {
                return _textScreenshot;
            }
            set
            {
                SetProperty(ref _textScreenshot, value);
            }
        }

        public string TextCustomText
        {
            get
            {
                return _textCustomText;
            }
            set
            {
                SetProperty(ref _textCustomText, value);
            }
        }

        public string TextInternetContent
        {
            get
            {
                return _textInternetContent;
            }
            set
            {
                SetProperty(ref _textInternetContent, value);
            }
        }

        public string TextImageFile
        {
            get
            {
                return _textImageFile;
            }
            set
            {
                SetProperty(ref _textImageFile, value);
            }
        }

        public string TextHtlmContent
        {
            get
            {
                return _textHtmlContent;
            }
            set
            {
                SetProperty(ref _textHtmlContent, value);
            }
        }

        public string TextYoutube
        {
            get
            {
                return _textYoutubeString;
            }
            set
            {
                SetProperty(ref _textYoutubeString, value);
            }
        }

        public string TextContentSource
        {
            get
            {
                return _textContentSource;
            }
            set
            {
                SetProperty(ref _textContentSource, value);
            }
        }


        public string QuestionContentLabel
        {
            get
            {
                return _QuestionContentLabel;
            }

            set
            {
                SetProperty(ref _QuestionContentLabel, value);
            }
        }

        public string UrlLabel
        {
            get
            {
                return _UrlLabel;
            }
            set
            {
                SetProperty(ref _UrlLabel, value);
            }
        }

        private void updateContentSourcesStrings(bool silentChange = false)
        {
            // Builds a new dictionary instead of clearing the old one, so a running enumeration of
            // ContentSources keeps its own instance.
            _contentSources = new Dictionary<String, int>();
            Boolean isImageQuestionType = _questionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Visual;
            foreach (KeyValuePair<String, int> src in EnumerationUtils.ContentSources)
            {
                // Visual questions keep every source except YouTube and HTML.
                if (src.Value == CONTENSOURCE_YOUTUBE && isImageQuestionType)
                {
                    continue;
                }

                if(src.Value == CONTENSOURCE_HTML && isImageQuestionType)
                {
                    continue;
                }

                // Keys are localized labels, so two sources with the same translated label would
                // make Add throw an ArgumentException.
                String key = rm.GetString("tag_qcontent_url_selector_" + src.Key);
                int value = src.Value;
                _contentSources.Add(key, value);

                // Reselects the label that matches the current index, so a language change keeps
                // the same source selected under its new name.
                if(_contentSourceInt == src.Value)
                {
                    _contentSource = key;
                    RaisePropertyChanged("ContentSource");
                }

            }
            RaisePropertyChanged("ContentSources");
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            // Rebuilds the source labels and all UI strings in the new language.
            ChangeStringsLocalization(false);
        }
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            updateContentSourcesStrings(silentChange);
            TextScreenShot = rm.GetString("vpadqc_l_screenshot");
            TextCustomText = rm.GetString("vpadqc_l_custom_text");
            TextInternetContent = rm.GetString("vpadqc_l_internet_content");

            QuestionContentLabel = rm.GetString("vpadqc_l_edit_question_content");
            UrlLabel = rm.GetString("vpadqc_l_url");

            TextSave = rm.GetString("vpadqc_b_save");
            TextAdvice = rm.GetString("vpadqc_m_advice");

            TextImageFile = rm.GetString("vpadqc_c_image_file");
            TextHtlmContent = rm.GetString("vpadqc_c_html_content");
            TextYoutube = rm.GetString("vpadqc_c_youtube_video");

            TextContentSource = rm.GetString("tag_qcontent_url_contentsource");
        }
        #endregion
        #endregion

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            this.IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
            // Only sends the close message; unsaved edits are not written to the definition.
            messageRouter.HandleMessage(new EventWindowsTagContentEditorMessage() { Event = EventWindows.Close });
        }

        public void Restore()
        {
            // Toggles first, then sends the new state with the restore event.
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsTagContentEditorMessage() { Maximize = Maximize,Event = EventWindows.Restore});

        }

        public void SetPin()
        {
            // Toggles first, then sends the new pin state with the pin event.
            PinEnable = !PinEnable;
            messageRouter.HandleMessage(new EventWindowsTagContentEditorMessage() { Pin = PinEnable, Event = EventWindows.Pin});

        }
    }
}
