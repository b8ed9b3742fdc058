using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using System.Reflection;
using System.IO;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.Services;
using garviNo.Flow.Services;
using System.Text.RegularExpressions;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;
using System.Globalization;
using FlowDomainDTO;
using System.Diagnostics;

namespace garviNo.Flow.ViewModels
{
    public class TagEditorViewModel : FlowViewModel
    {

        /// <summary>
        /// _flowQuestion is the question being tagged, and _flowQuestionDefinition comes from its
        /// getQuestionDefinition. The URL, the tooltip and the child view models read the
        /// definition, so both fields are replaced together, as _resetVM and
        /// HandleSetInfoInQuestionTagEditor do.
        /// </summary>
        private FlowQuestion _flowQuestion;
        private FlowQuestionDefinition _flowQuestionDefinition;
        private PopUpViewModel _popUpViewModel;
        private bool _showAlert;
        private bool _isMainBlock;
        /// <summary>
        /// _selectedIconId is the numeric key written to the URL and used in the online image name.
        /// _selectedIcon is the icon name used for the offline image file. SetTagImage, _resetVM
        /// and _updateVMValues set both, keeping them paired through FlowTagUtils.
        /// </summary>
        private int _selectedIconId;
        private string _selectedIcon;
        private bool _includeText;
        private string _includedText;
        private bool _includeRightAnswer;
        private bool _showCustomTooltip;
        private string _customizedTooltip;

        private bool _Maximize;
        private bool _PinEnable;

        private string _IsAdvancedModeClass;

        /// <summary>
        /// Type code taken from the loaded child's QuestionTypeValue. ValidateQuestion reads it as
        /// 0 to 5 to choose which child to ask. It keeps its old value when the type has no child,
        /// such as Informative.
        /// </summary>
        private int _questionTypeSelected;

        private TagTFQuestionViewModel _questionTFVM;
        private TagMCQuestionViewModel _questionMCVM;
        private TagMAQuestionViewModel _questionMAVM;
        private TagSTQuestionViewModel _questionSTVM;
        private TagNUQuestionViewModel _questionNUVM;
        private TagCOQuestionViewModel _questionCOVM;

        private string _questionPropsTitleText;
        private string _tagPropsTitleText;
        private string _textShowQuestion;
        private string _textIncludeAnswer;
        private string _textIncludeCustomText;
        private string _textGenerate;
        private string _selectIconText;
              
        /// <summary>
        /// Starts true and changes only in ValidateQuestion. Generate and StartDragOperation
        /// therefore act on the result of the last validation, not on the current edits.
        /// </summary>
        private bool IsValidQuestionForLauch = true;

        private IEnumerable<KeyValuePair<string, int>> _tagImages = FlowTagUtils.TagImages;

        public TagEditorViewModel()
        {
            // Subscribes to question loading, window events and operation-state messages. The
            // window events include those this class sends itself from Close, Restore, SetPin and
            // the QuestionTypeSelected getter.
            messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<SetInfoInQuestionTagEditor>(HandleSetInfoInQuestionTagEditor);
            messageRouter.AddHandler<EventWindowsTagEditorMessage>(HandleOpenEditTagQuestionMessage);
            messageRouter.AddHandler<IsOperationInProcessMessage>(IsOperationInProcessMessageHandler);

            // The children must exist before _resetVM, because its LoadQuestionProperties call
            // forwards the default definition to one of them. The popup is created first so the
            // reset can hide it.
            QuestionTFVM = new TagTFQuestionViewModel(this);
            QuestionMCVM = new TagMCQuestionViewModel(this);
            QuestionMAVM = new TagMAQuestionViewModel(this);
            QuestionSTVM = new TagSTQuestionViewModel(this);
            QuestionNUVM = new TagNUQuestionViewModel(this);
            QuestionCOVM = new TagCOQuestionViewModel(this);

            PopUpViewModel = new PopUpViewModel();

            _resetVM();

            IsAdvancedModeClass = string.Empty;
            RaisePropertyChanged("IsAdvancedModeClass");

        }

        private static string vbLf = "\n";  // Newline
        private static string vbLr = "\r";  // Line Return
        private static string LrLf = "\r\n"; // Line Return plus Newline


        #region Public properties to databinding


        public PopUpViewModel PopUpViewModel
        {
            
            get
            {
                return _popUpViewModel; 
            }
            set
            {
                SetProperty("PopUpViewModel", ref _popUpViewModel, value);
            }

        }

        /// <summary>
        /// Mirrors PopUpViewModel.Show: each place in this class that shows or hides the popup sets
        /// this flag to the same value.
        /// </summary>
        public bool ShowAlert {
            get
            {
                return _showAlert;
            }
            set
            {
                SetProperty("ShowAlert", ref _showAlert, value);
            }
        }
        /// <summary>
        /// Set only by IsOperationInProcessMessageHandler.
        /// </summary>
        public bool IsMainBlock
        {
            
            get
            {
                return _isMainBlock; 
            }
            set
            {
                SetProperty("IsMainBlock", ref _isMainBlock, value);
            }
        }



        public string SelectedIcon
        {
            get
            {
                return _selectedIcon;
            }
            set
            {
                SetProperty("SelectedIcon", ref _selectedIcon, value);
            }
        }

        public bool IncludeText
        {
            get
            {
                return _includeText;
            }
            set
            {
                SetProperty("IncludeText", ref _includeText, value);
            }
        }

        public string IncludedText
        {
            get
            {
                return _includedText;
            }
            set
            {
                SetProperty("IncludedText", ref _includedText, value);
            }
        }

        public bool IncludeRightAnswer
        {
            get
            {
                return _includeRightAnswer;
            }
            set
            {
                SetProperty("IncludeRightAnswer", ref _includeRightAnswer, value);
            }
        }
        public bool ShowCustomTooltip
        {
            get
            {
                return _showCustomTooltip;
            }
            set
            {
                SetProperty("ShowCustomTooltip", ref _showCustomTooltip, value);
            }
        }

        public string CustomizedTooltip
        {
            get
            {
                return _customizedTooltip;
            }
            set
            {
                SetProperty("CustomizedTooltip", ref _customizedTooltip, value);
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
                SetProperty("Maximize", ref _Maximize, value);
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
                SetProperty("PinEnable", ref _PinEnable, value);
            }
        }

        public IEnumerable<KeyValuePair<string, int>> TagImages
        {
            get
            {
                // Yields each icon name and id pair from _tagImages, which holds
                // FlowTagUtils.TagImages as read when the instance was created.
                lock (TagImages)
                {
                    foreach (KeyValuePair<string, int> value in _tagImages)
                        yield return value;
                }
            }
        }

        /// <summary>
        /// CSS class bound by the view. Window events set it to advancedLayoutTag or clear it, and
        /// it is also cleared whenever QuestionTypeSelected is read.
        /// </summary>
        public string IsAdvancedModeClass {

            get
            {

                return _IsAdvancedModeClass;
            }
            set
            {
                SetProperty("IsAdvancedModeClass", ref _IsAdvancedModeClass, value);
            }
        }

        public int QuestionTypeSelected
        {

            get
            {
                // Reading this property has a side effect: it sends AdvancedModeOff, which this
                // class's own handler turns into an empty IsAdvancedModeClass. So each time a
                // binding rereads the type after LoadQuestionProperties raises the change, the
                // advanced layout class is cleared.
                messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Event = EventWindows.AdvancedModeOff });
                return _questionTypeSelected;
            }
        }

        public TagTFQuestionViewModel QuestionTFVM
        {
            get
            {
                return _questionTFVM;
            }
            set
            {
                SetProperty("QuestionTFVM", ref _questionTFVM, value);
            }
        }

        public TagMCQuestionViewModel QuestionMCVM
        {
            get
            {
                return _questionMCVM;
            }
            set
            {
                SetProperty("QuestionMCVM", ref _questionMCVM, value);
            }
        }

        public TagMAQuestionViewModel QuestionMAVM
        {
            get
            {
                return _questionMAVM;
            }
            set
            {
                SetProperty("QuestionMAVM", ref _questionMAVM, value);
            }
        }

        public TagSTQuestionViewModel QuestionSTVM
        {
            get
            {
                return _questionSTVM;
            }
            set
            {
                SetProperty("QuestionSTVM", ref _questionSTVM, value);
            }
        }

        public TagNUQuestionViewModel QuestionNUVM
        {
            get
            {
                return _questionNUVM;
            }
            set
            {
                SetProperty("QuestionNUVM", ref _questionNUVM, value);
            }
        }

        public TagCOQuestionViewModel QuestionCOVM
        {
            get
            {
                return _questionCOVM;
            }
            set
            {
                SetProperty("QuestionCOVM", ref _questionCOVM, value);
            }
        }
        #endregion

        /// <summary>
        /// Inicia una operación de arrastre con el tag de la pregunta
        /// para que el profesor pueda soltarlo en donde sea
        /// </summary>
        public void StartDragOperation()
        {

            // The drag is skipped without notice when the last validation failed.
            if (!IsValidQuestionForLauch) return;

            ClipboardDataObject clipboardData=getClipboardDataObjectFromQuestion();
            
            if (clipboardData != null) {
                ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().BeginDrag(clipboardData);
            }
            
        }

        public void SetTagImage(string value)
        {
            SelectedIcon = value;
            // The name is looked up in FlowTagUtils.TagImages to get the id that the URL and the
            // online image use. SelectedIcon is assigned first, so it stays changed even if that
            // lookup throws.
            _selectedIconId = FlowTagUtils.TagImages[value];
        }

        private ClipboardDataObject getClipboardDataObjectFromQuestion()
        {

            // The URL is built before the name is chosen. Building it can turn a null IncludedText
            // into an empty string, which then fails the IsNullOrEmpty test below.
            string encodedUrl = _getEncodedURLForQuestion();

            // Name priority: the link text when IncludeText is on and the text is non-empty, then
            // the stem, then a localized label plus the tag's internal id. For example, a blank
            // stem with id 7 gives the label followed by " 7". The name becomes the temporary file
            // name.
            string name = _flowQuestionDefinition.Stem;

            if (IncludeText && !string.IsNullOrEmpty(IncludedText))
            {
                name = IncludedText;
            }

            if (string.IsNullOrEmpty(name))
            {
                name = rm.GetString("vtag_new_question") + " " + _flowQuestion.TagInfo.InternalId;
            }

            return _getDataObjectForQuestion(name, "vote://" + encodedUrl);
        }


        /// <summary>
        /// Genera el acceso por copiado al portapapeles
        /// con todos los datos de la pregunta generados
        /// según los parámetros de la misma.
        /// </summary>
        public void Generate()
        {
            // Without a valid question nothing is copied. The confirmation popup opens only when
            // the platform host reports that the clipboard write succeeded.
            if (!IsValidQuestionForLauch) return;

            ClipboardDataObject clipboardData=getClipboardDataObjectFromQuestion();
            
            bool isCopyText = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().setClipboardData(clipboardData);
            if (isCopyText)
            {
                ShowAdvice();
            }
        }


        /// <summary>
        /// Dispatches the request to update the viewmodel with
        /// data corresponding to a new question
        /// </summary>
        private void _updateVMValues()
        {
            // A null question is replaced by the defaults from _resetVM. Those then go through the
            // copy below and a second LoadQuestionProperties call.
            if (_flowQuestion == null)
            {
                _resetVM();
            }

            // A blank icon or "0" falls back to icon id 1. Any other value must parse as an
            // integer, or int.Parse throws FormatException.
            if(string.IsNullOrWhiteSpace(_flowQuestion.TagInfo.Icon) || _flowQuestion.TagInfo.Icon.CompareTo("0") == 0){
                _selectedIconId = 1;
                SelectedIcon = FlowTagUtils.InverseTagImages[_selectedIconId];
            }else{
                _selectedIconId = int.Parse(_flowQuestion.TagInfo.Icon);
                SelectedIcon = FlowTagUtils.InverseTagImages[_selectedIconId];
            }
            
            IncludedText = _flowQuestion.TagInfo.TextIncluded;

            // An empty stored link text is replaced by a localized default so the text box is
            // never blank. The text is used in the URL and the link only when IncludeText is on.
            if (string.IsNullOrEmpty(IncludedText))
            {
                IncludedText = rm.GetString("tag_qprops_tooltip");
            }
            IncludeText = _flowQuestion.TagInfo.IncludeText;
            IncludeRightAnswer = _flowQuestion.TagInfo.IncludeRightAnswerTooltip;
            ShowCustomTooltip = _flowQuestion.TagInfo.ShowCustomTooltip;
            CustomizedTooltip = _flowQuestion.TagInfo.CustomTooltipText;

            // Null becomes empty because _getURLForQuestion passes CustomizedTooltip to
            // Uri.EscapeDataString, which throws on null.
            if (string.IsNullOrEmpty(CustomizedTooltip))
            {
                CustomizedTooltip = string.Empty;
            }
            // Loads the stored answers without the reset flag, unlike _resetVM and
            // UpdateQdefQuestionType.
            LoadQuestionProperties();
        }

        /// <summary>
        /// Initializes W/ editor viewmodel with defaults new values
        /// </summary>
        private void _resetVM()
        {
            // Defaults: text content, a value of 1 point, a 90 second limit (a TimeSpan of 0 h, 0
            // min, 90 s), icon and internal id "1", and no link text or custom tooltip in use. The
            // question type is whatever a new definition starts with.
            _flowQuestion = new FlowQuestion();
            _flowQuestionDefinition = _flowQuestion.getQuestionDefinition();
            _flowQuestionDefinition.QuestionExtContentType = FlowContentType.Question;
            _flowQuestionDefinition.QuestionExtContent = string.Empty;
            _flowQuestionDefinition.QuestionContent = string.Empty;
            _flowQuestionDefinition.QuestionContentType = FlowContentType.Text;
            _flowQuestionDefinition.FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            _flowQuestionDefinition.Stem = rm.GetString("tag_qprops_defaulttitle");
            _flowQuestionDefinition.Value = 1d;
            _flowQuestionDefinition.MaxTime = new TimeSpan(0, 0, 90);
            _flowQuestion.TagInfo.Icon = "1";
            _flowQuestionDefinition.InternalId = "1";
            _selectedIconId = int.Parse(_flowQuestion.TagInfo.Icon);
            SelectedIcon = FlowTagUtils.InverseTagImages[_selectedIconId];
            IncludeText = false;
            IncludedText = rm.GetString("vtag_t_default_link_name");
            IncludeRightAnswer = false;
            ShowCustomTooltip = false;
            CustomizedTooltip = string.Empty;
            // Hides any open popup so a reset editor starts without an alert.
            if (PopUpViewModel != null)
            {
                PopUpViewModel.Show = false;
                ShowAlert = false;
            }
            // Passes true as restetAnswers so the child gets the reset flag for a fresh question.
            LoadQuestionProperties(true);
        }

        public void LoadQuestionProperties(bool restetAnswers = false)
        {
            // Only the child for the current type is refreshed and raised; the other five keep
            // what they last showed. Informative and any unlisted type refresh no child and leave
            // _questionTypeSelected unchanged, but QuestionTypeSelected is still raised.
            switch (_flowQuestionDefinition.QuestionType)
            {
                case QuestionType.TrueFalse:
                    QuestionTFVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                    _questionTypeSelected = QuestionTFVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionTFVM");
                    break;

                case QuestionType.MultipleChoice:
                    QuestionMCVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                    _questionTypeSelected = QuestionMCVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionMCVM");
                    break;
                case QuestionType.MultipleSelect:
                    QuestionMAVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                    _questionTypeSelected = QuestionMAVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionMAVM");
                    break;
                case QuestionType.ShortAnswer:
                    QuestionSTVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                    _questionTypeSelected = QuestionSTVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionSTVM");
                    break;
                case QuestionType.Numeric:
                    QuestionNUVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                    _questionTypeSelected = QuestionNUVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionNUVM");
                    break;
                case QuestionType.Survey:
                    QuestionCOVM.UpdateVMValues(_flowQuestionDefinition, restetAnswers);
                    _questionTypeSelected = QuestionCOVM.QuestionTypeValue;
                    RaisePropertyChanged("QuestionCOVM");
                    break;
                default:
                    break;
            }

            RaisePropertyChanged("QuestionTypeSelected");

        }



        /// <summary>
        /// Returns the encoded URL of a given question
        /// </summary>
        /// <returns></returns>
        private string _getEncodedURLForQuestion()
        {
            // The full query, prefixed with localhost/launch?, is compressed as UTF-8 text by
            // StringCompressor.
            StringCompressor sc = new StringCompressor(Encoding.UTF8)
            {
                UnCompressed = "localhost/launch?" + _getURLForQuestion()
            };

            string compressedString = sc.Compressed;
            compressedString = compressedString.Replace("/", "-");
            compressedString = compressedString + "z/";

            return compressedString;
        }

        /// <summary>
        /// Returns the URL of a given question
        /// </summary>
        /// <returns></returns>
        private string _getURLForQuestion()
        {

            // Parameter order: type, the constant qs=3, the answer count and four values per
            // answer, then scoring, ids, flags, stem, time, tag options and the two content
            // blocks. Answer indexes start at 1, so three answers give an1 to an3 with ac=3.
            string qdefURL = string.Empty;
            qdefURL += "qt=" + ((int)_flowQuestionDefinition.QuestionType).ToString();
            
            qdefURL += "&qs=" + 3;
            
            qdefURL += "&ac=" + _flowQuestionDefinition.Answers.Count.ToString();
            int counter = 1;
            bool shortAnswer = _flowQuestionDefinition.QuestionType == QuestionType.ShortAnswer;
            foreach (FlowAnswer anw in _flowQuestionDefinition.Answers)
            {
                // Short answer texts and display values are escaped like the other text values, as
                // the launch side unescapes them; the other types' answers are option keys. Booleans
                // go through bool.ToString, which gives "True" or "False".
                qdefURL += "&an" + counter.ToString() + "=" + (shortAnswer ? Uri.EscapeDataString(string.Empty + anw.Answer) : anw.Answer)
                    + "&pv" + counter.ToString() + "=" + anw.PercentValue
                    + "&ic" + counter.ToString() + "=" + anw.IsCorrect
                    + "&dv" + counter.ToString() + "=" + (shortAnswer ? Uri.EscapeDataString(string.Empty + anw.DisplayValue) : anw.DisplayValue);
                counter++;
            }
            // Invariant culture keeps "." as the decimal separator, so a value of 1.5 is sent as
            // 1.5 even under a locale that writes 1,5.
            qdefURL += "&qg=" + _flowQuestionDefinition.Value.ToString(CultureInfo.InvariantCulture);
                      
            qdefURL += "&qp=" + _flowQuestionDefinition.Penalty.ToString(CultureInfo.InvariantCulture);

            qdefURL += "&qid=" + _flowQuestion.TagInfo.InternalId;
            qdefURL += "&qrat=" + Uri.EscapeDataString(_flowQuestionDefinition.QuestionValue.ToString(CultureInfo.InvariantCulture));
            // UseLetters, AdvancedMode and AllowPartialCredit are written as True or False, as are
            // the tag flags below.
            qdefURL += "&ul=" + _flowQuestionDefinition.UseLetters;
            qdefURL += "&am=" + _flowQuestionDefinition.AdvancedMode;
            qdefURL += "&apc=" + _flowQuestionDefinition.AllowPartialCredit;


            qdefURL += "&qn=" + Uri.EscapeDataString(_flowQuestionDefinition.Stem);
            // TotalSeconds is a double written with the current culture; the 90 second default is
            // written as 90.
            qdefURL += "&maxt=" + _flowQuestionDefinition.MaxTime.TotalSeconds;

            // With IncludeText on, the icon id comes before the escaped link text. Otherwise vtlt
            // is sent empty and vtii comes last, so icon 3 gives &vtlt=&vtii=3.
            if (IncludeText)
            {
                if (IncludedText == null)
                {
                    // Null is stored back as empty because Uri.EscapeDataString throws on null.
                    IncludedText = string.Empty;
                }
                qdefURL += "&vtii=" + _selectedIconId + "&vtlt=" + Uri.EscapeDataString(IncludedText);
            }
            else
            {
                qdefURL += "&vtlt=&vtii=" + _selectedIconId; 
            }

            qdefURL += "&vtira=" + IncludeRightAnswer
            + "&vtuct=" + ShowCustomTooltip
            + "&vtcl=" + Uri.EscapeDataString(CustomizedTooltip);


            qdefURL += "&qctex=" + (int)_flowQuestionDefinition.QuestionExtContentType
                + "&qccex=" + Uri.EscapeDataString(_flowQuestionDefinition.QuestionExtContent);

            qdefURL += "&qct=" + (int)_flowQuestionDefinition.QuestionContentType
                + "&qcc=" + Uri.EscapeDataString(_flowQuestionDefinition.QuestionContent);

            // The uncompressed query, with all its text values, goes to the debug log.
            FlowViewModel.log.Debug("URL CREADA: " + qdefURL);

            return qdefURL;
        }


        private ClipboardDataObject _getDataObjectForQuestion(string name, string encURL)
        {
            // Double quotes become &quot; because the description is placed inside the
            // double-quoted title attribute. It is also the image alt text.
            string description = getQuestionDescription().Replace("\"", "&quot;");
            string img_src;

            // Online, the image points to a remote PNG named from the numeric icon id. Offline, it
            // points to the icon file named by SelectedIcon in the Views folder beside the
            // executing assembly.
            if (FlowBaseConfig.InternetConnectionAvailable)
            {
                img_src = "<img src='http://cloud.example/images/flow2/tag" + _selectedIconId + ".png' alt='" + description + "' ALIGN=ABSMIDDLE></img>";
            }
            else
            {
                img_src = "<img src='file:///" + _getAppDirectory() + "/Views/" + SelectedIcon + "' alt='" + description + "' ALIGN=ABSMIDDLE></img>";

            }

            if (IncludeText)
            {
                img_src = "<A title=\"" + description + "\" HREF=\"" + encURL + "\">" + IncludedText +img_src+ "</A>";
            }
            else
            {
                img_src = "<A title=\"" + description + "\" HREF=\"" + encURL + "\">" + img_src + "</A>";
            }

            string htmlCode = "<div style='vertical-align:middle'>" + img_src + "</div>";

        

            Encoding enc = Encoding.UTF8;

            // CF_HTML header. Each {n:0000000000} is always 10 digits, so the header has the same
            // byte length with zeros as with the real offsets. That length is 12 + 21 + 19 + 25 +
            // 23 = 100 bytes, so StartHTML is always 100.
            string htmlFormat =
                "Version:1.0" + vbLf +
                "StartHTML:{0:0000000000}" + vbLf +
                "EndHTML:{1:0000000000}" + vbLf +
                "StartFragment:{2:0000000000}" + vbLf +
                "EndFragment:{3:0000000000}" + vbLf;

            string html =
                "<html>" + vbLf + "<head>" + vbLf +
                "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + enc.WebName + "\">" + vbLf +
                "<title>HTML clipboard</title>" + vbLf +
                "</head>" + vbLf + "<body>" + vbLf;

            ClipboardDataObject cbDO = new ClipboardDataObject();

            string htmlBlock =
                "</body>" + vbLf +
                "</html>" + vbLf;

            // Byte counts, not character counts, because the offsets index the UTF-8 bytes; a
            // non-ASCII character in the stem or link text counts as two or more.
            string tmpHtmlFormat = string.Format(htmlFormat,0,0,0,0);
            int startHtmlBlock = enc.GetByteCount(tmpHtmlFormat);
            int startHtml = enc.GetByteCount(html);
            int startHtmlCode = enc.GetByteCount(htmlCode);
            int startHtmlBlock2 = enc.GetByteCount(htmlBlock);



            // StartHTML is the header length, StartFragment follows the html head, EndFragment
            // follows htmlCode, and EndHTML is the total. With a 100-byte header, a 150-byte head,
            // a 300-byte fragment and the 16 bytes of closing tags, the arguments are 100, 566,
            // 250 and 550.
            string bothHtmlFormat = string.Format(htmlFormat,
                                 startHtmlBlock, startHtmlBlock + startHtml + startHtmlCode + startHtmlBlock2,
                                 startHtmlBlock + startHtml, startHtmlBlock + startHtml + startHtmlCode) +
                           html + htmlCode + htmlBlock;



            // The HTML format gets the header plus the document; HTML_EXT gets the same document
            // without the header.
            cbDO.addData(ClipboardDataObject.Formats.HTML, new MemoryStream(enc.GetBytes(bothHtmlFormat)));
            cbDO.addData(ClipboardDataObject.Formats.HTML_EXT, new MemoryStream(enc.GetBytes(html + htmlCode + htmlBlock)));


            FlowViewModel.log.Debug("_getDataObjectForQuestion" + html + htmlCode + htmlBlock);

            cbDO.addData(ClipboardDataObject.Formats.FILE_ARRAY, new string[] { _getTempQuestionFile(name, encURL) });
            cbDO.addData(ClipboardDataObject.Formats.STRING, encURL);
            cbDO.addData(ClipboardDataObject.Formats.URL, encURL);
            return cbDO;
        }

        private string getQuestionDescription()
        {

            // A custom tooltip replaces the whole description, even when it is empty.
            if (ShowCustomTooltip)
            {
                return CustomizedTooltip;
            }

            // Built as stem, type label, choice count for multiple choice and multiple select,
            // right answer, then points, penalty percent and seconds. For example, a multiple
            // choice stem Capital? with 4 answers, value 1, penalty 0, 90 s and no right answer
            // gives "Capital?, type, 4 choices, 1 points, 0% penalty, 90 seconds" in the localized
            // words.
            string questionDescriptionStr = _questionTypeDescription();
            string tooltip = _flowQuestionDefinition.Stem + ", " + questionDescriptionStr + ", ";
            if (_flowQuestionDefinition.QuestionType == QuestionType.MultipleSelect ||
                _flowQuestionDefinition.QuestionType == QuestionType.MultipleChoice)
            {

                tooltip += _flowQuestion.getQuestionDefinition().Answers.Count + " " + rm.GetString("vtag_tooltip_choices") + ", ";
            }

            if (IncludeRightAnswer)
            {
                string label ;

                if (_flowQuestionDefinition.QuestionType == QuestionType.MultipleSelect)
                {
                    label = _flowQuestion.getQuestionDefinition().GetCorrectAnserwsLabel();
                }
                else
                {   
                    label = _flowQuestion.getQuestionDefinition().GetCorrectAnserwsLabel();
                }
                // The label comes from the definition's correct-answer label. This fragment starts
                // with a space, so two spaces follow the preceding comma.
                tooltip += " " + rm.GetString("vtag_tooltip_right_answer") + ": '" + label + "', ";
            }

            tooltip += _flowQuestionDefinition.Value + " " + rm.GetString("vtag_tooltip_points") + ", " +
                       _flowQuestionDefinition.Penalty + "% " + rm.GetString("vtag_tooltip_penalty") + ", " +
                       _flowQuestionDefinition.MaxTime.TotalSeconds + " " + rm.GetString("vtag_tooltip_seconds")  ;
                
            return tooltip;

        }

        private void ShowAdvice()        
        {
            // MessageType is 2 here and 1 in the resource survey branch of
            // HandleSetInfoInQuestionTagEditor. Both use the same header and text and close
            // through BackTo.
            PopUpViewModel.MessageType = 2;
            PopUpViewModel.HeaderText = rm.GetString("tag_tag_generated");

            PopUpViewModel.ContentMessage = rm.GetString("tag_tag_generated_info"); 
            PopUpViewModel.ClickAcceptButtonCallback = new Action(BackTo);
            PopUpViewModel.Show = true;
            ShowAlert = true;
   
        }

        private void BackTo()
        {
            // Hides the popup and clears ShowAlert together, as each path that closes the popup in
            // this class does.
            PopUpViewModel.Show = false;
            ShowAlert = false;
            
        }

        #region Validations

        public void ValidateQuestion()
        {

            // Maps the stored type code 0 to 5 to that child's IsValid; any other code leaves the
            // previous result in place.
            switch (this._questionTypeSelected)
            {

                case 0:
                    IsValidQuestionForLauch = QuestionTFVM.IsValid;
                    break;

                case 1:
                     IsValidQuestionForLauch = QuestionMCVM.IsValid;
                    break;

                case 2:
                    IsValidQuestionForLauch = QuestionMAVM.IsValid;
                    break;
                case 3:
                     IsValidQuestionForLauch = QuestionSTVM.IsValid;
                    break;
                case 4:
                     IsValidQuestionForLauch = QuestionNUVM.IsValid;
                    break;
                case 5:
                    IsValidQuestionForLauch = QuestionCOVM.IsValid;
                    break;

            }
        }


        #endregion

        #region QTypesChangeHandlers

        public void UpdateQdefQuestionType(KeyValuePair<string, int> newQtype)
        {
            // Each type change turns letters on, partial credit off and advanced mode off before
            // switching.
            _flowQuestionDefinition.UseLetters = true;
            _flowQuestionDefinition.AllowPartialCredit = false;
            _flowQuestionDefinition.AdvancedMode = false;

            // Codes 0 to 6 map to a type; 6 is Informative, which LoadQuestionProperties has no
            // child for. Other codes keep the current type but still reset the flags and reload
            // with the reset flag.
            switch (newQtype.Value)
            {
                case 0:
                    _flowQuestionDefinition.QuestionType = QuestionType.TrueFalse;
                    
                    break;
                case 1:
                    _flowQuestionDefinition.QuestionType = QuestionType.MultipleChoice;
                   
                    break;
                case 2:
                    _flowQuestionDefinition.QuestionType = QuestionType.MultipleSelect;
                   
                    break;
                case 3:
                    _flowQuestionDefinition.QuestionType = QuestionType.ShortAnswer;
                    
                    break;
                case 4:
                    _flowQuestionDefinition.QuestionType = QuestionType.Numeric;
                   
                    break;
                case 5:
                    _flowQuestionDefinition.QuestionType = QuestionType.Survey;
                    break;
                case 6:
                    _flowQuestionDefinition.QuestionType = QuestionType.Informative;
                    break;
            }

            LoadQuestionProperties(true);
        }
        #endregion

        private string _getAppDirectory()
        {
            
            string strFullyQualifiedName = Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
            return Path.GetDirectoryName(strFullyQualifiedName).Replace("\\", "/");
        }

        private string _getTempQuestionFile(string name, string content)
        {
            // Files go under a flow folder in the system temp path, which is created on first use.
            string folderPath = Path.GetTempPath() + "flow";

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            // Removes backslash, slash, colon, asterisk, question mark, both quote marks, angle
            // brackets, pipe and control characters 0x00 to 0x1F, so the name can serve as a file
            // name.
            string patron = @"[\\\/:\*\?""'<>|\x00-\x1F]";
            Regex rgx = new Regex(patron);
            name = rgx.Replace(name, string.Empty);

            // The name is shortened so the full path stays within the Windows path limit of 260
            // characters and the file name within 255 bytes, the Linux limit.
            int maxNameLength = Math.Min(255, 259 - (folderPath.Length + "\\1000\\".Length)) - ".flow".Length;
            // Example: a 40-character folder path gives min(255, 259 - 46) - 5 = 208 bytes. The
            // first pass cuts to at most 208 characters, then one character at a time, so 150
            // two-byte characters (300 bytes) shrink to 104. A limit of zero or less skips the
            // loop.
            while (maxNameLength > 0 && Encoding.UTF8.GetByteCount(name) > maxNameLength)
            {
                name = name.Substring(0, Math.Min(name.Length - 1, maxNameLength));
            }

            // .flow is added after shortening; the 5 subtracted above makes room for it.
            string filePath = _getUniqueQustionFileName(0, folderPath, name + ".flow");
            StreamWriter sw = new StreamWriter(filePath, false, Encoding.Default);
            sw.Write(content);
            sw.Close();

            return Path.GetFullPath(filePath);
        }

        private string _getUniqueQustionFileName(int count, string basePath, string fileName)
        {
            // Tries numbered subfolders 0, 1, 2 and so on recursively. A missing folder is created
            // and used; an existing folder is used unless it already holds the file. With flow/0
            // and flow/1 holding Capital.flow and flow/2 absent, flow/2 is created and
            // flow/2/Capital.flow is returned. At count 1000 the path is returned even if the file
            // exists, hence the \1000\ reserved in the length limit.
            string pathTest = basePath + Path.DirectorySeparatorChar + count;
            if (Directory.Exists(pathTest))
            {
                if (File.Exists(pathTest + Path.DirectorySeparatorChar + fileName) && count < 1000)
                {
                    return _getUniqueQustionFileName(count + 1, basePath, fileName);
                }
            }
            else
            {
                Directory.CreateDirectory(pathTest);
            }

            return pathTest + Path.DirectorySeparatorChar + fileName;
        }

        #region Message Handlers

        private void IsOperationInProcessMessageHandler(IsOperationInProcessMessage msg)
        {
            // Blocks the editor while a global operation runs or the session shows a modal window.
            IsMainBlock = FlowBaseConfig.OperationInProcess 
                || ApplicationContainer.Instance.ResolveConcrete<SessionController>().IsModalWindowVisible;
        }

        private void HandleSetInfoInQuestionTagEditor(SetInfoInQuestionTagEditor msg)
        {
            // Both fields take the new question in either branch.
            this._flowQuestion = msg.question;
            this._flowQuestionDefinition = _flowQuestion.getQuestionDefinition();

            // A question whose external content is a resource survey is not loaded into the
            // editor; the popup is shown instead.
            if (_flowQuestion.getQuestionDefinition().QuestionExtContentType != FlowContentType.ResourceSurvey)
            {
                _updateVMValues();
            }
            else
            {
                PopUpViewModel.MessageType = 1;
                PopUpViewModel.HeaderText = rm.GetString("tag_tag_generated");
                PopUpViewModel.ContentMessage = rm.GetString("tag_tag_generated_info");
                PopUpViewModel.ClickAcceptButtonCallback = new Action(BackTo);
                PopUpViewModel.Show = true;
                ShowAlert = true;
            }
        }



        private void HandleOpenEditTagQuestionMessage(EventWindowsTagEditorMessage msg)
        {
            switch (msg.Event)
            {

                // Init reloads the defaults, the advanced events set or clear the layout class,
                // and Close hides the popup. Other events, including the Maximice and Pin events
                // that Restore and SetPin send, are ignored by this handler.
                case EventWindows.Init:

                    _resetVM();

                    break;
                case EventWindows.AdvancedModeTagOn:

                    IsAdvancedModeClass = "advancedLayoutTag";
                    RaisePropertyChanged("IsAdvancedModeClass");
                    break;
                case EventWindows.AdvancedModeOff:

                    IsAdvancedModeClass = string.Empty;
                    RaisePropertyChanged("IsAdvancedModeClass");
                    break;
                case EventWindows.Close:
                    if (PopUpViewModel != null)
                    {
                        PopUpViewModel.Show = false;
                        ShowAlert = false;
                    }
                    break;
            }


           
            return ;
            
        }

        #endregion


        /// <summary>
        /// Maps the type to the localized label used in the tooltip; an unlisted type gets the
        /// not-applicable label.
        /// </summary>
        private String _questionTypeDescription()
        {

            switch (_flowQuestionDefinition.QuestionType)
            {
                case(QuestionType.MultipleSelect):
                    return rm.GetString("qdef_multiple_answer");
                case (QuestionType.MultipleChoice):
                     return rm.GetString("qdef_multiple_choice");
                case (QuestionType.Numeric):
                     return rm.GetString("qdef_numeric");
                case (QuestionType.ShortAnswer):
                    return rm.GetString("qdef_short_text");
                case (QuestionType.TrueFalse):
                    return rm.GetString("qdef_true_false");
                case (QuestionType.Survey):
                    return rm.GetString("ques_type_Cons");
                case (QuestionType.Informative):
                    return rm.GetString("newq_qtype_Inf");
                default:
                     return rm.GetString("qdef_n_a");

            }
        }






        #region localization

        public string QuestionPropsTitleText
        {
            get
            {
                return  _questionPropsTitleText; 
            }
            set
            {
                SetProperty("QuestionPropsTitleText", ref _questionPropsTitleText, value);
            }
        }

        public string TagPropsTitleText
        {
            get
            {
                return _tagPropsTitleText;
            }
            set
            {
                SetProperty("TagPropsTitleText", ref _tagPropsTitleText, value);
            }
        }

        public string TextIncludeText
        {
            get
            {
                return _textShowQuestion;
            }
            set
            {
                SetProperty("TextIncludeText", ref _textShowQuestion, value);
            }
        }

        public string TextIncludeAnswer
        {
            get
            {
                return _textIncludeAnswer;
            }
            set
            {
                SetProperty("TextIncludeAnswer", ref _textIncludeAnswer, value);
            }
        }

        public string TextIncludeCustomText
        {
            get
            {
                return _textIncludeCustomText;
            }
            set
            {
                SetProperty("TextIncludeCustomText", ref _textIncludeCustomText, value);
            }
        }

        public string TextGenerate
        {
            get
            {
                return _textGenerate;
            }
            set
            {
                SetProperty("TextGenerate", ref _textGenerate, value);
            }
        }

        public string SelectIconText
        {
            get
            {
                return _selectIconText;
            }
            set
            {
                SetProperty("SelectIconText", ref _selectIconText, value);
            }
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Refreshes the seven label strings from the resource manager and is called on each
            // language change.
            TagPropsTitleText = rm.GetString("vtag_l_step2");
            QuestionPropsTitleText = rm.GetString("vtag_l_step1");

            SelectIconText = rm.GetString("vtag_l_appaerance");
            TextIncludeText = rm.GetString("vtag_c_include_text");
            TextIncludeAnswer = rm.GetString("vtag_show_ra_tooltip");
            TextIncludeCustomText = rm.GetString("vtag_show_custom_tooltip");
            TextGenerate = rm.GetString("vtag_b_ok");
        }


        #endregion

        public override void HandleChangeToTouchMode(TouchModeMessage msg) {
            
            // The header CSS class gains touchMode while touch mode is on.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }




        public override void Close()
        {

            // Closing only broadcasts the Close event. This class's own handler then hides the
            // popup, and any other subscriber receives the event too.
            messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Event = EventWindows.Close });
        }

        public void Restore()
        {
            // The flag is toggled first so the message carries the new state.
            Maximize = !Maximize;
            messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Maximize = Maximize, Event = EventWindows.Maximice });
        }

        public void SetPin()
         {
             // The flag is toggled first so the message carries the new pin state.
             PinEnable = !PinEnable;
             messageRouter.HandleMessage(new EventWindowsTagEditorMessage { Pin = PinEnable, Event = EventWindows.Pin });
         }

    }
} 
