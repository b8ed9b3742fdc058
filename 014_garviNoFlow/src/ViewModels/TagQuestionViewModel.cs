/*
 * Edits the properties of one tagged question in a tag editor: external ID, title, maximum time,
 * question type and content type. UpdateVMValues loads a FlowQuestionDefinition into the backing
 * fields. After that, the ExternalId, Title and Maxtime setters write straight back into that same
 * definition, so those setters need a definition loaded first. Title and time checks set the flags
 * behind IsValid and, on every check, ask the static parent editor to revalidate. A chosen
 * question type is handed up to the parent rather than applied here, and localized labels are read
 * from the resource manager on construction and on each language change.
 */
using System;
using System.Timers;
using Spinnaker.Core;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils;
using FlowDomain;
using garviNo.FlowUtils.Services;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Flow.ViewModels
{
    public class TagQuestionViewModel : FlowViewModel
    {
        /// <summary>
        /// Static, so all instances share the parent most recently passed to a constructor, and
        /// validation callbacks from any question go to that editor.
        /// </summary>
        public static TagEditorViewModel _parent;

        /// <summary>
        /// The loaded definition, which the ExternalId, Title and Maxtime setters write into
        /// directly.
        /// </summary>
        public FlowQuestionDefinition _questionDefinition;
        /// <summary>
        /// Set from the definition's Id on load and exposed as text through QuestionGuid.
        /// </summary>
        public Guid _questionGuid;

        /// <summary>
        /// Set only by UpdateVMValues and exposed read-only; no change notification is raised for
        /// it.
        /// </summary>
        private string _internalId = string.Empty;
        public string QuestionGuid
        {
            get { return _questionGuid.ToString(); }
        }

        public string InternalId
        {
            get { return _internalId; }
        }

        private string _externalId = string.Empty;
        public string ExternalId
        {
            get { return _externalId; }
            set
            {
                SetProperty(ref _externalId, value);
                _updateQdefExternalId();
            }
        }

        private string _title = string.Empty;
        public string Title
        {
            get { return _title; }
            set
            {
                // An empty or null title marks the view model invalid, notifies the parent and
                // throws a localized message, leaving the stored title and the definition
                // unchanged.
                if (string.IsNullOrEmpty(value))
                {
                    _validTitle = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("export_question_title"));
                }
                // A valid title clears the flag before storing, so IsValid recovers as soon as a
                // non-empty title is accepted.
                _validTitle = true;
                _raiseIsValidChange();
                SetProperty(ref _title, value);
                _updateQdefTitle();
            }
        }

        /// <summary>
        /// Shown until a definition is loaded; after any set it holds TimeSpan.ToString() output,
        /// e.g. "00:30" is stored back as "00:30:00".
        /// </summary>
        private string _maxtime = "00:30";
        public string Maxtime
        {
            get { return _maxtime; }
            set
            {
                // Example: "1:5" parses as 1 hour 5 minutes and is stored as "01:05:00", and "90"
                // parses as 90 days.
                TimeSpan newValueTS = _validateTimespan(value); //throws an exception if not valid hh:mm:ss
                SetProperty(ref _maxtime, newValueTS.ToString());
                _updateQdefMaxTime(newValueTS);
            }
        }

        /// <summary>
        /// Records the outcome in _validTime and notifies the parent either way. Any parse failure,
        /// format or overflow alike, is rethrown as an ArgumentException with a fixed English
        /// message.
        /// </summary>
        private TimeSpan _validateTimespan(string value)
        {
            TimeSpan retTime = new TimeSpan();
            try
            {
                retTime = TimeSpan.Parse(value);
                _validTime = true;
                _raiseIsValidChange();
            }
            catch (Exception)
            {
                _validTime = false;
                _raiseIsValidChange();
                throw new ArgumentException("Valid format: hh:mm:ss");
            }
            return retTime;
        }

        /// <summary>
        /// Pairs the localized type label (key) with the numeric type code (value), starting empty
        /// with code 0.
        /// </summary>
        public KeyValuePair<string, int> _questionType = new KeyValuePair<string, int>(string.Empty, 0);

        public string QuestionType { get { return _questionType.Key; } }
        public int QuestionTypeValue { get { return _questionType.Value; } }

        private Dictionary<string, int> _questionTypes = new Dictionary<string, int>();
        /// <summary>
        /// Yields the localized label-to-code pairs built by _updateQuestionTypesStrings, which are
        /// rebuilt on each language change.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionTypes { get { lock (QuestionTypes) { foreach (var keyval in _questionTypes) yield return keyval; } } }

        private string _contentType = string.Empty;
        public string ContentType
        {
            get { return _contentType; }
            set
            {
                SetProperty(ContentType, ref _contentType, value);
            }
        }

        public TagQuestionViewModel(TagEditorViewModel parent)
        {
            // Localizes silently: the type choices are built, but the current type's label is not
            // retranslated, since no definition is loaded yet.
            _parent = parent;
            ChangeStringsLocalization(true);
        }

        public bool _validTime = true;
        public bool _validTitle = true;
        public bool IsValid
        {
            // Both flags start true, so a new view model is valid until a title or time is
            // rejected.
            get { return _validTime && _validTitle; }
        }

        /// <summary>
        /// Fills the backing fields directly instead of through the setters. Loading therefore does
        /// not validate, does not throw and does not write values back into the definition, and
        /// each field is announced by name. A null definition leaves the current state as it was.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition)
        {
            if (questionDefinition == null) return;

            _questionDefinition = questionDefinition;
            // Must follow the assignment above, because the content type is read from
            // _questionDefinition.
            _updateQuestionContentType();
            _questionGuid = questionDefinition.Id;

            _internalId = questionDefinition.InternalId;

            _externalId = questionDefinition.ExternalId;
            RaisePropertyChanged("ExternalId");

            _title = questionDefinition.Stem;
            RaisePropertyChanged("Title");

            // Stored in TimeSpan text form, e.g. a 45-second limit becomes "00:00:45".
            _maxtime = questionDefinition.MaxTime.ToString();
            if (string.IsNullOrWhiteSpace(_maxtime))
            {
               _maxtime = "00:00:10";
            }
            RaisePropertyChanged("Maxtime");

            // A domain type with no mapping shows up as "TF" (see getQuestionTypeKVPFromFlowQT).
            _questionType = getQuestionTypeKVPFromFlowQT(questionDefinition.QuestionType);
            RaisePropertyChanged("QuestionType");
        }

        /// <summary>
        /// Runs on every title or time check, whether it passed or failed: the parent revalidates
        /// the question, then IsValid is announced.
        /// </summary>
        public void _raiseIsValidChange()
        {
            _parent.ValidateQuestion();
            RaisePropertyChanged("IsValid");
        }

        public virtual void ResetQDefAnswers()
        {
        }

        /* Question Type */
        public KeyValuePair<string, int> getQuestionTypeKVPFromFlowQT(QuestionType flowQuestionType)
        {
            // Maps the domain enum name to a short type key, defaults to "TF" when there is no
            // mapping, and then pairs the label tag_qprops_qtype_<key> with its numeric code. The
            // key must exist in EnumerationUtils.QuestionTypes, because the indexer throws
            // otherwise.
            string tagChartQuestionType = string.Empty;
            EnumerationUtils.domainToQuestionTypes.TryGetValue(flowQuestionType.ToString(), out tagChartQuestionType);
            if (string.IsNullOrEmpty(tagChartQuestionType)) tagChartQuestionType = "TF";

            var xlatedQuestionType = rm.GetString("tag_qprops_qtype_" + tagChartQuestionType);

            return new KeyValuePair<string, int>(xlatedQuestionType,EnumerationUtils.QuestionTypes[tagChartQuestionType]);
        }


        /// <summary>
        /// Takes the first known content type: the question's own, else its external content type,
        /// else Screenshot. It then shows that type's localized label.
        /// </summary>
        private void _updateQuestionContentType()
        {
            FlowContentType fct = _questionDefinition.QuestionContentType;

            if (fct == FlowContentType.Unknown)
            {
                fct = _questionDefinition.QuestionExtContentType;
            }
            if (fct == FlowContentType.Unknown)
            {
                fct = FlowContentType.Screenshot;
            }

            ContentType = _getContentTypeStr(fct);

            RaisePropertyChanged("ContentType");
        }

        /// <summary>
        /// Skips Maxtime's parsing and validation and updates only the display text and the
        /// definition; _validTime is left as it was.
        /// </summary>
        public void setQuestionMaxTimeStr(TimeSpan timeSpanToSet)
        {
            _maxtime = timeSpanToSet.ToString();
            RaisePropertyChanged("Maxtime");

            _updateQdefMaxTime(timeSpanToSet);
        }

        public void setQuestionType(string selectedQuestionType)
        {
            // Choosing the label already shown does nothing. Otherwise the code is looked up among
            // the localized choices (0 if the label is unknown) and the parent applies the change;
            // _questionType is not updated here.
            if (selectedQuestionType.CompareTo(_questionType.Key) == 0) return;

            int _type = 0;
            _questionTypes.TryGetValue(selectedQuestionType, out _type);

            _parent.UpdateQdefQuestionType(new KeyValuePair<string, int>(selectedQuestionType, _type));
        }

        /// <summary>
        /// Reads the current time, with an unparsable value logged and treated as zero, then asks
        /// EnumerationUtils.addTime for the new total in seconds, cut to whole seconds by the int
        /// cast.
        /// </summary>
        public void addTime()
        {
            var curTime = new TimeSpan();
            try
            {
                curTime = TimeSpan.Parse(Maxtime);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            var newTotalSecs = EnumerationUtils.addTime(curTime.TotalSeconds);

            // The seconds constructor normalises the value, e.g. 90 seconds is stored as
            // "00:01:30".
            setQuestionMaxTimeStr(new TimeSpan(0,0, (int)newTotalSecs));

            RaisePropertyChanged("Maxtime");
        }


        /// <summary>
        /// Same steps as addTime, but the new total comes from EnumerationUtils.takeTime.
        /// </summary>
        public void takeTime()
        {
            var curTime = new TimeSpan();
            try
            {
                curTime = TimeSpan.Parse(Maxtime);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            var newTotalSecs = EnumerationUtils.takeTime(curTime.TotalSeconds);
            setQuestionMaxTimeStr(new TimeSpan(0, 0, (int)newTotalSecs));
            RaisePropertyChanged("Maxtime");
        }

        private void _updateQdefExternalId()
        {
            _questionDefinition.ExternalId = ExternalId;
        }

        private void _updateQdefTitle()
        {
            _questionDefinition.Stem = Title;
        }


        /// <summary>
        /// Reparses the Maxtime text rather than using the argument, so _maxtime must be updated
        /// before this is called.
        /// </summary>
        private void _updateQdefMaxTime(TimeSpan timeSpanToSet)
        {
            _questionDefinition.MaxTime = TimeSpan.Parse(Maxtime);
        }

        /// <summary>
        /// Subscribes for the save reply before sending the edit request. The handler removes
        /// itself after one reply, so each click registers a single-use subscription.
        /// </summary>
        public void OpenSetUpContentClick()
        {
            TagQuestionViewModel.messageRouter.AddHandler<SaveQuestionTagContentMessage>(HandleSaveQuestionTagContent);
            messageRouter.HandleMessage(new EventWindowsTagContentEditorMessage { Event = EventWindows.Edit, QuestionDefinition = _questionDefinition});
        }

        private void HandleSaveQuestionTagContent(SaveQuestionTagContentMessage msg)
        {
            // Unsubscribes first, then refreshes the content-type label from the definition that
            // was passed to the editor.
            messageRouter.RemoveHandler<SaveQuestionTagContentMessage>(HandleSaveQuestionTagContent);
            _updateQuestionContentType();
        }

        /* TEXT VARIABLES BINDING */
        private string _textId;
        private string _textTitle;
        private string _textMaxTime;
        private string _textQuestionType;
        private string _textSetUpContent;
        private string _textContentType;

        public string TextId
        {
            get { return _textId; }
            set
            {
                SetProperty(ref _textId, value);
            }
        }

        public string TextTitle
        {
            get { return _textTitle; }
            set
            {
                SetProperty(ref _textTitle, value);
            }
        }

        public string TextMaxTime
        {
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

        /// <summary>
        /// Rebuilds the label-to-code map in the current language, skipping the "in" key. Two types
        /// with the same translated label would make Add throw.
        /// </summary>
        private void _updateQuestionTypesStrings(bool silentChange = false)
        {
            //create question types translated dictionary
            _questionTypes = new Dictionary<string, int>();
            foreach (var qt in EnumerationUtils.QuestionTypes)
            {
                if (qt.Key.CompareTo("in") == 0) continue;

                var textTrans = rm.GetString("tag_qprops_qtype_" + qt.Key);
                var value = qt.Value;
                _questionTypes.Add(textTrans, value);
            }
            RaisePropertyChanged("QuestionTypes");
        }

        /// <summary>
        /// Retranslates the label for the stored numeric code. If the code has no mapping, the
        /// label becomes empty while the code is kept.
        /// </summary>
        private void _updateQuestionQuestionType()
        {
            string questionTypeStr = string.Empty;
            EnumerationUtils.InverseQuestionTypes.TryGetValue(_questionType.Value, out questionTypeStr);
            if (!string.IsNullOrEmpty(questionTypeStr))
            {
                questionTypeStr = rm.GetString("tag_qprops_qtype_" + questionTypeStr);
            }
            _questionType = new KeyValuePair<string, int>(questionTypeStr, _questionType.Value);
            RaisePropertyChanged("QuestionType");
        }

        /// <summary>
        /// Unknown and any unlisted content types get the screenshot label, matching the Screenshot
        /// fallback in _updateQuestionContentType.
        /// </summary>
        private string _getContentTypeStr(FlowContentType contentType)
        {
            string retString = string.Empty;
            switch(contentType)
            {
                case FlowContentType.HTMLContent:
                    retString = rm.GetString("tag_qcontent_ct_html");
                    break;
                case FlowContentType.ImageURL:
                    retString = rm.GetString("tag_qcontent_ct_imageurl");
                    break;
                case FlowContentType.YOUTUBEURL:
                    retString = rm.GetString("tag_qcontent_ct_yt");
                    break;
                case FlowContentType.Text:
                    retString = rm.GetString("tag_qcontent_ct_text");
                    break;
                default:
                    retString = rm.GetString("tag_qcontent_ct_screenshot");
                    break;
            }
            return retString;
        }

        #region FVM_VIRTUAL
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization(false);
        }

        /// <summary>
        /// Refreshes the captions, rebuilds the type choices and, unless silent, retranslates the
        /// current type label.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextId = rm.GetString("tag_qprops_id");
            TextTitle = rm.GetString("tag_qprops_title");
            TextMaxTime = rm.GetString("tag_qprops_maxtime");
            TextQuestionType = rm.GetString("tag_qprops_question_type");
            TextSetUpContent = rm.GetString("tag_qprops_setup_content");
            TextContentType = rm.GetString("tag_qprops_contenttype");

            _updateQuestionTypesStrings(silentChange);
            if (!silentChange)
            {
                _updateQuestionQuestionType();
            }
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            // Space-separated header style names; touch mode adds touchMode.
            IsTouchModeHeader = msg.TouchMode ? "headerAll touchMode" : "headerAll";
        }

        public override void Close()
        {
        }
        #endregion
        

    }
}
