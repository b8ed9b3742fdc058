using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using FlowDomain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace garviNo.Flow.ViewModels
{
  /// <summary>
  /// Base editor view model for one question definition; setters write through to
  /// _questionDefinition, so UpdateVMValues must run first.
  /// </summary>
  public class EditQuestionViewModel : FlowViewModel
  {
    /// <summary>
    /// Static, so every instance shares the most recently constructed parent editor.
    /// </summary>
    public static EditEditorViewModel _parent;
    public bool _touch;
    private string _internalId = string.Empty;
    private string _externalId = string.Empty;
    private string _title = string.Empty;
    /// <summary>
    /// Overwritten by UpdateVMValues with the definition's MaxTime.
    /// </summary>
    private string _maxtime = "00:30";
    

    public KeyValuePair<string, int> _questionType = new KeyValuePair<string, int>(string.Empty, 0);

    private Dictionary<string, int> _questionTypes = new Dictionary<string, int>();
    private string _contentType = string.Empty;

    public FlowQuestionDefinition _questionDefinition;

    public Guid _questionGuid;

    #region Property Decralations
    private string _textId;
    private string _textTitle;
    private string _textMaxTime;
    private string _textQuestionType;
    private string _textSetUpContent;
    private string _textContentType;
    #endregion

    public bool _validTime = true;


    public EditQuestionViewModel(EditEditorViewModel parent)
    {
      _parent = parent;
      _touch = parent.IsIsTouchMode;
      // Runs with silentChange so the initial pass does not rewrite the question type before a
      // definition is loaded.
      ChangeStringsLocalization(true);
      IsTouchModeHeader = FlowBaseConfig.TouchMode ? "headerAll touchMode" : "headerAll";
    }

    #region Question Properies

    /// <summary>
    /// GUID of the QuestionDefinition, not the question
    /// </summary>
    public string QuestionGuid { get { return _questionGuid.ToString(); } }

    /// <summary>
    /// The internal ID of the question definition.  This should never change
    /// </summary>
    public string InternalId { get { return _internalId; } }

    /// <summary>
    /// External id of the question, e.g. from the publish file
    /// </summary>
    public string ExternalId
    {
      get
      {
        return _externalId;
      }

      set
      {
        SetProperty(ref _externalId, value);
        _updateQdefExternalId();
      }
    }

    /// <summary>
    /// (Stem) question title
    /// </summary>
    public string Title
    {
      get
      {
        return _title;
      }

      set
      {
        //cannot be empty
        if (string.IsNullOrEmpty(value))
        {
          // An empty title is rejected before storing, so the definition never receives an empty
          // stem from this setter.
          throw new ArgumentException("Should have value***");
        }
        SetProperty(ref _title, value);
        _updateQdefTitle();
      }
    }

    /// <summary>
    /// Max response time for the question (timespan)
    /// </summary>
    public string Maxtime
    {
      get
      {
        return _maxtime;
      }

      set
      {
        // Throws before any field changes when the text does not parse, leaving the previous time
        // in place.
        var tSpan = _validateTimespan(value);
        // Stored in TimeSpan's standard form, e.g. "0:45" becomes "00:45:00".
        SetProperty(ref _maxtime, tSpan.ToString());
        _updateQdefMaxTime(tSpan);
      }
    }

    /// <summary>
    /// Validate a given time span.
    /// </summary>
    /// <param name="value"></param>
    /// <returns>TimeSpan if valid; throws ArgumentException otherwise.</returns>
    private TimeSpan _validateTimespan(string value)
    {
      TimeSpan tSpan = new TimeSpan();
      try
      {
        // Parses with the current culture; a single integer such as "5" is read as days.
        tSpan = TimeSpan.Parse(value);
        _validTime = true;
        _raiseIsValidChange();
      }
      catch (Exception e)
      {
        //invalid timestring exceptions / clock-domain exceptions:
        _validTime = false;
        _raiseIsValidChange();
        throw new ArgumentException("Valid format: hh:mm:ss***");
      }
      return tSpan;
    }

    /// <summary>
    /// Get the string representation of the question type.  Right now this just uses the 
    /// same shorthands we use to pass questions down.
    /// </summary>
    public string QuestionType { get { return _questionType.Key; } }

    /// <summary>
    /// Get the numeric value of the question type.
    /// </summary>
    public int QuestionTypeValue { get { return _questionType.Value; } }

    /// <summary>
    /// Get the list of question types.  We'll match up the type for viewmodel to refer to.
    /// Note, we are using this cached dictionary to get the localized string associated with the question type.
    /// 
    /// Why?
    /// We just change the text, and keep the key the same, that way,
    /// _questionTypes.TryGetValue(selectedQuestionType, out intType);
    /// can find the right thing.
    /// </summary>
    public IEnumerable<KeyValuePair<string, int>> QuestionTypes
    {
      get
      {
        // Reading QuestionTypes again inside the lock creates a new iterator object, so the lock
        // is taken on a different instance each time.
        lock (QuestionTypes)
        {
          foreach (var _questionType in _questionTypes)
            yield return _questionType;
        }
      }
    }

    /// <summary>
    /// Get the type of setup content.  If we are unable to determine the type, default
    /// to screenshot.
    /// </summary>
    public string ContentType { get { return _contentType; } set { SetProperty("ContentType", ref _contentType , value); } }
        

    /// <summary>
    /// Check validity of alert reaction.  
    /// </summary>
    public bool IsValid { get { return _validTime; } }    

    #endregion

    #region Public Functions

    /// <summary>
    /// Update the viewmodel with the values that should be displayed from the publish file / question definition.
    /// </summary>
    /// <param name="questionDefinition"></param>
    public void UpdateVMValues(FlowQuestionDefinition questionDefinition)
    {
      if (questionDefinition == null)
        return;

      // Must come before _updateQuestionContentType, which reads the stored definition.
      _questionDefinition = questionDefinition;
      _updateQuestionContentType();

      _questionGuid = questionDefinition.Id;
      _internalId = questionDefinition.InternalId;

      _externalId = questionDefinition.ExternalId;
      RaisePropertyChanged("ExternalId");

      _title = questionDefinition.Stem;
      RaisePropertyChanged("Title");

      //Update Question Max Time- its in Time Span
      _maxtime = questionDefinition.MaxTime.ToString();
      // A TimeSpan always yields a non-empty string, so this default applies only if that changes.
      if (string.IsNullOrWhiteSpace(_maxtime))
      {
        _maxtime = "00:00:10";
      }
      RaisePropertyChanged("Maxtime");

      _questionType = getQuestionTypeKVPFromFlowQT(questionDefinition.QuestionType);
      RaisePropertyChanged("QuestionType");
    }

    /// <summary>
    /// Raise the isValidChange.
    ///
    /// Notify the editor that there has been a change in its validity.
    /// </summary>
    public void _raiseIsValidChange()
    {
      // The parent is told first so the editor's overall state updates before IsValid is re-read
      // by bindings.
      _parent.ValidateQuestion();
      RaisePropertyChanged("IsValid");
    }

    /// <summary>
    /// Convert a QuestionType defined on the server to a KVP for UI display.
    /// 
    /// FlowQuestionType    =>  Mobile With Publish Files
    /// KVP<Name,int>       =>  Desktop
    /// </summary>
    /// <param name="flowQuestionType"></param>
    /// <returns></returns>
    public KeyValuePair<string, int> getQuestionTypeKVPFromFlowQT(QuestionType flowQuestionType)
    {
      string convertedQuestionType = string.Empty;
      //get thr shorthand qtype (tf/mc/ma)
      EnumerationUtils.domainToQuestionTypes.TryGetValue(flowQuestionType.ToString(), out convertedQuestionType);

      //if null for any reason, default to True/False
      if (String.IsNullOrEmpty(convertedQuestionType))
        convertedQuestionType = "TF";

      //convert this into its full string.  e.g. for, mc, ma, br, tf, etc.
      string typeStr = rm.GetString("tag_qprops_qtype_" + convertedQuestionType);

      // Assumes every shorthand from domainToQuestionTypes, and "TF", is a key in QuestionTypes;
      // otherwise the indexer throws.
      return new KeyValuePair<string, int>(typeStr, EnumerationUtils.QuestionTypes[convertedQuestionType]);
    }

    private void _updateQuestionContentType()
    {
      //Server returns with a mixed bag of content types.
      //If not set for one, try getting the others.
      //If its still unknown, just assign it content type screenshot as a default
      FlowContentType _contentType = _questionDefinition.QuestionContentType;

      // Falls back to the external content type, then to Screenshot when both are Unknown.
      if (_contentType == FlowContentType.Unknown)
        _contentType = _questionDefinition.QuestionExtContentType;

      if (_contentType == FlowContentType.Unknown)
        _contentType = FlowContentType.Screenshot;

      //Update the text being displayed 
      ContentType = _getContentTypeStr(_contentType);
    }

    /// <summary>
    /// set the question max time using a timespan object.
    /// This sets the string on the VM level, and not on the question definition.
    /// </summary>
    /// <param name="timeSpanToSet"></param>
    public void setQuestionMaxTimeStr(TimeSpan timeSpanToSet)
    {
      _maxtime = timeSpanToSet.ToString();
      RaisePropertyChanged("Maxtime");
      _updateQdefMaxTime(timeSpanToSet);
    }

    /// <summary>
    /// Update the formatted question type (e.g. 'Multiple Choice', not 'mc')
    /// given a new question type.
    /// </summary>
    /// <param name="selectedQuestionType"></param>
    public void setQuestionType(string selectedQuestionType)
    {
      // Compares against the localized name, so a selection must use the same language as the
      // current key.
      if (selectedQuestionType.CompareTo(_questionType.Key) == 0)
      {
        return;
      }
      int intType = 0;
      // An unknown name leaves intType at 0.
      _questionTypes.TryGetValue(selectedQuestionType, out intType);
      // The parent applies the type change; this view model's _questionType is not changed here.
      _parent.UpdateQdefQuestionType(new KeyValuePair<string, int>(selectedQuestionType, intType));
    }
    #region Max Time

    /// <summary>
    /// Increments Max time
    /// </summary>
    public void addTime()
    {
      TimeSpan ts = new TimeSpan();
      try
      {
        // A parse failure is logged and leaves a zero TimeSpan, so the step starts from zero
        // seconds.
        ts = TimeSpan.Parse(Maxtime);
      }
      catch (Exception e)
      {
        log.Error(e.Message);
      }
      double value = EnumerationUtils.addTime(ts.TotalSeconds);
      // The seconds are truncated to int; whole-second steps lose nothing.
      setQuestionMaxTimeStr(new TimeSpan(0, 0, (int)value));
      RaisePropertyChanged("Maxtime");
    }

    /// <summary>
    /// Decrements Max time
    /// </summary>
    public void takeTime()
    {
      TimeSpan ts = new TimeSpan();
      try
      {
        ts = TimeSpan.Parse(Maxtime);
      }
      catch (Exception e)
      {
        log.Error(e.Message);
      }
      double value = EnumerationUtils.takeTime(ts.TotalSeconds);
      setQuestionMaxTimeStr(new TimeSpan(0, 0, (int)value));
      RaisePropertyChanged("Maxtime");
    }
    #endregion
    #endregion

    #region private members

    private void _updateQdefExternalId()
    {
      _questionDefinition.ExternalId = ExternalId;
    }

    private void _updateQdefTitle()
    {
      _questionDefinition.Stem = Title;
    }

    private void _updateQdefMaxTime(TimeSpan timeSpanToSet)
    {
      // Reads back the stored string rather than using the argument; both hold the same value when
      // called from the setters.
      _questionDefinition.MaxTime = TimeSpan.Parse(Maxtime);
    }

    #endregion

    #region Special Content Setup

        /// <summary>
        /// Doesn't do anything right now.
        /// </summary>
    public void OpenSetUpContentClick() { }

    private void HandleSaveQuestionTagContent(SaveQuestionTagContentMessage msg)
    {
      // The handler removes itself, so it runs once per registration.
      messageRouter.RemoveHandler<SaveQuestionTagContentMessage>(HandleSaveQuestionTagContent);
      _updateQuestionContentType();
    }
        #endregion

        #region Localized Strings
        public string TextId
        {
            get { return _textId; }
            set
            {
                SetProperty(ref _textId, value);
            }
        }
        public string TextTitle {
            get { return _textTitle; }
            set
            {
                SetProperty(ref _textTitle, value);
            }
        }
        public string TextMaxTime {
            get { return _textMaxTime; }
            set
            {
                SetProperty(ref _textMaxTime, value);
            }
        }
        public string TextQuestionType
        {
            get { return _textQuestionType; }
            set
            {
                SetProperty(ref _textQuestionType, value);
            }
        }
        public string TextSetUpContent
        {
            get { return _textSetUpContent; }
            set
            {
                SetProperty(ref _textSetUpContent, value);
            }
        }
        public string TextContentType
        {
            get { return _textContentType; }
            set
            {
                SetProperty(ref _textContentType, value);
            }
        }
        #endregion

        #region private functions

        /// <summary>
        /// Build the question type dictionary based on the string values.
        /// We need the question types as keys - for instance if the question type changes via the internal
        /// images, we need to know what key to search for in the dictionary.
        /// </summary>
        /// <param name="silentChange"></param>
        private void _updateQuestionTypesStrings(bool silentChange = false) {

            _questionTypes = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> questionType in EnumerationUtils.QuestionTypes)
            {
                //This is a reserved property for Simulation Server Only
                if (questionType.Key.CompareTo("in") == 0)
                    continue;

                string newStr = rm.GetString("tag_qprops_qtype_" + questionType.Key);
                int newVal = questionType.Value;
                // Keyed by localized name; two types sharing a translation would make Add throw.
                _questionTypes.Add(newStr, newVal);
            }

            RaisePropertyChanged("QuestionTypes"); 

        }

        private void _updateQuestionQuestionType() {
            string questionTypeStr = string.Empty;
            // The numeric value is kept and only the displayed name is recomputed, so a language
            // change keeps the selected type.
            EnumerationUtils.InverseQuestionTypes.TryGetValue(_questionType.Value, out questionTypeStr);
            if (!string.IsNullOrEmpty(questionTypeStr))
            {
                // An unmapped value leaves the name empty instead of looking up a missing
                // resource.
                questionTypeStr = rm.GetString("tag_qprops_qtype_" + questionTypeStr);
            }
            _questionType = new KeyValuePair<string, int>(questionTypeStr, _questionType.Value);
            RaisePropertyChanged("QuestionType"); //Present content in view model
        }

        private string _getContentTypeStr(FlowContentType _contentType)
        {
            string retval = string.Empty;
            switch (_contentType)
            {
                case FlowContentType.HTMLContent: retval = rm.GetString("tag_qcontent_ct_html"); break;
                case FlowContentType.ImageURL: retval = rm.GetString("tag_qcontent_ct_imageurl"); break;
                case FlowContentType.YOUTUBEURL: retval = rm.GetString("tag_qcontent_ct_yt"); break;
                case FlowContentType.Text: retval = rm.GetString("tag_qcontent_ct_text"); break;
                // Unknown and Screenshot both show the screenshot label.
                default: retval = rm.GetString("tag_qcontent_ct_screenshot"); break;
            }
            return retval;
        }
        #endregion

        #region Language Handlers

        /// <summary>
        /// We're changing languages from the settings page - set the internal string that contains
        /// all the strings we'll display on this page.
        /// </summary>
        /// <param name="msg"></param>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Handle changing the strings for localization if necessary.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false) {
            TextId = rm.GetString("tag_qprops_id");
            TextTitle = rm.GetString("tag_qprops_title");
            TextMaxTime = rm.GetString("tag_qprops_maxtime");
            TextQuestionType = rm.GetString("tag_qprops_question_type");
            TextSetUpContent = rm.GetString("tag_qprops_setup_content");
            TextContentType = rm.GetString("tag_qprops_contenttype");

            // Rebuilt before the current type is renamed so list and selection use the same
            // language.
            _updateQuestionTypesStrings(silentChange);

            if (!silentChange) //silent on the first pass so the question definition (Qdef) doesn't get reset.
            {
                _updateQuestionQuestionType();
            }
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = (msg.TouchMode) ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
        }

        public virtual void ResetQDefAnswers()
        {
        }
        #endregion
    }
}
