/*
 * Holds the fields that question editors share: id, title, maximum time and question type. They
 * are bound as strings and written back into a FlowQuestionDefinition. UpdateVMValues must load a
 * definition before any setter runs, since the _updateQdef helpers write into it. Each write-back
 * refreshes the parent's preview list and marks the test unsaved; time edits also ask the
 * controller to review the test time. Validation failures update a validity flag, ask the parent
 * to revalidate, then throw a localized ArgumentException.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Services;
using FlowDomain;
using System;
using System.Collections.Generic;

namespace garviNo.TestBuilder.ViewModels
{
    /// <summary>
    /// Base class
    /// </summary>
    public class  TBQuestionViewModel : TBViewModel
    {
        #region Private Variables
        /// <summary>
        /// Static, so each newly constructed question view model replaces the parent seen by all
        /// instances.
        /// </summary>
        public static TBMainContainerViewModel      _parent;
        public FlowQuestionDefinition               _questionDefinition;
        public Guid                                 _questionGuid;
        /// <summary>
        /// Resolved once, when the type is first used, and shared by all instances.
        /// </summary>
        public static MainController                _mainController = ApplicationContainer.Instance.ResolveConcrete<MainController>();
        #endregion

        #region VM Abstraction Variables

        private string                                          _internalId             = string.Empty;
        private string                                          _externalId             = string.Empty;
        private string                                          _title                  = string.Empty;
        /// <summary>
        /// TimeSpan.Parse reads this as 30 minutes. After a write it is stored in TimeSpan text
        /// form, such as 00:30:00.
        /// </summary>
        private string                                          _maxtime                = "00:30";
        /// <summary>
        /// Pairs the localized type label with its numeric value.
        /// </summary>
        public KeyValuePair<string, int>                        _questionType           = new KeyValuePair<string, int>(string.Empty, 0);
        private Dictionary<string, int>                         _questionTypes          = new Dictionary<string, int>();
        /// <summary>
        /// Cleared by _validateTimespan on unparsable time text. The true/false IsValid also reads
        /// it.
        /// </summary>
        public bool                                             _validTime              = true;
        private bool                                            _isSelected;
        private bool                                            _isPreviewed;
        #endregion
        #region Language-accesible Strings

        private string textId;
        private string textTitle;
        private string textMaxTime;
        private string textQuestionType;
        private string textSetUpContent;
        private string textQuestionPropsTitle;
        #endregion
        #region Constructor

        public TBQuestionViewModel(TBMainContainerViewModel parent)
        {
            _parent = parent;
            // Through virtual dispatch this runs the most derived override, in silent mode because
            // no definition is loaded yet.
            ChangeStringsLocalization(true);
        }
        #endregion

        #region VMGetters and VMSetters

        public string QuestionGuid
        {
            get { return _questionGuid.ToString();  }
        }
        public string InternalId
        {
            get { return _internalId; }
        }
        public string ExternalId
        {
            get { return _externalId; }
            set
            {
                SetProperty(ref _externalId, value);
                // Writes the id into the definition, refreshes the preview list and marks the test
                // unsaved.
                _updateQdefExternalId();
            }
        }
        
        public string Title
        {
            get { return _title; }
          
            set
            {

                // Blank or whitespace-only titles are refused before anything is stored, so this
                // setter never writes an empty stem.
                if (string.IsNullOrWhiteSpace(value))
                {
                    throw new ArgumentException(TBViewModel.rm.GetString("main_qprops_title_validation_error"));
                }
                
                SetProperty(ref _title, value);
                _updateQdefTitle();
            }
        }

        public string Maxtime
        {
            get { return _maxtime; }
            set
            {
                // Throws on bad text before anything is stored, leaving the old time in place.
                TimeSpan ts = _validateTimespan(value);
                // Stores the normalized form. For example, "1:5" parses as 1 hour 5 minutes and is
                // stored as "01:05:00".
                SetProperty(ref _maxtime, ts.ToString());
                _updateQdefMaxTime(ts);
               
            }
        }

        private TimeSpan _validateTimespan(string value)
        {
            TimeSpan ts = new TimeSpan();
            try
            {
                // Any parse failure, including null text, is caught below.
                ts = TimeSpan.Parse(value);
                _validTime = true;
                _raiseIsValidChange();
            }
            catch (Exception)
            {
                // The flag and the revalidation happen before the throw, so the form shows the
                // error even though the binding gets an exception.
                _validTime = false;
                _raiseIsValidChange();
                throw new ArgumentException(TBViewModel.rm.GetString("main_qprops_time_validation_error"));
            }
            return ts;
        }
        /// <summary>
        /// Question Types are: T/F, Multiple Selection and Multiple Choice. 
        /// </summary>
        public string QuestionType
        {
            get { return _questionType.Key; }
        }
        public int QuestionTypeValue
        {
            get { return _questionType.Value;  }
        }
        public IEnumerable<KeyValuePair<string, int>> QuestionTypes
        {
            get
            {
                lock (QuestionTypes)
                {
                    foreach (KeyValuePair<string, int> _questionType in _questionTypes)
                    {
                        yield return _questionType;
                    }
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // Only the time check lives here. The true/false subclass hides this property with
                // a version that also checks the value.
                return _validTime;
            }

        }
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
        public bool IsPreviewed
        {
            get { return _isPreviewed; }
            set { SetProperty(ref _isPreviewed, value); }
        }
        #endregion

        #region VM - Domain, Getters & Setters

        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
        {
           
            // Fields are assigned directly, not through the setters, so loading neither writes
            // back nor marks the test unsaved.
            if (questionDefinition == null) return;
            
            // Update internal fields
            _questionDefinition = questionDefinition;
            _questionGuid      = questionDefinition.Id;

            // InternalId raises no change notification here.
            _internalId = questionDefinition.InternalId;
            _externalId = questionDefinition.ExternalId;
            RaisePropertyChanged("ExternalId");

            _title = questionDefinition.Stem;
            RaisePropertyChanged("Title");

            _maxtime = questionDefinition.MaxTime.ToString();
            RaisePropertyChanged("Maxtime");

            // Maps the domain type to a localized label and value, falling back to true/false.
            _questionType = getQuestionTypeKVPFromFlowQT(questionDefinition.QuestionType);
            RaisePropertyChanged("QuestionType");
        }

        public void _raiseIsValidChange()
        {
            // The parent revalidates before listeners of IsValid are notified.
            _parent.ValidatePreviewedQuestion();
            RaisePropertyChanged("IsValid");
        }
        public KeyValuePair<string, int> getQuestionTypeKVPFromFlowQT(garviNo.Cornerstone.Domain.Entities.QuestionType flowQuestionType)
        {
            string questionTypeKey = string.Empty;
            // TryGetValue leaves the key null when the domain type name has no mapping, and the
            // check below turns that into TF.
            EnumerationUtils.domainToQuestionTypes.TryGetValue(flowQuestionType.ToString(), out questionTypeKey);

            if (string.IsNullOrEmpty(questionTypeKey))
            {
                // If this method gets called and a correct value is not found, we default to True/False
                questionTypeKey = "TF";
            }

            // The key selects both the localized resource and the numeric value from
            // EnumerationUtils.QuestionTypes.
            string questionTypeStr = TBViewModel.rm.GetString("main_qprops_qtype_" + questionTypeKey);
            return new KeyValuePair<string, int>(questionTypeStr, EnumerationUtils.QuestionTypes[questionTypeKey]);
        }

        // Everytime we update the maxtime, we make sure to update the UI fields with the letter-formatted TimeSpans.
        // Because remember that we abstract all TimeSpans as strings.
        public void setQuestionMaxTimeStr(TimeSpan timeSpanToSet)
        {
            // Unlike the Maxtime setter, this skips parsing and the validity flag, because the
            // TimeSpan is already valid.
            _maxtime = timeSpanToSet.ToString();
            RaisePropertyChanged("Maxtime");
            _updateQdefMaxTime(timeSpanToSet);
        }

        public void setQuestionType(string selectedQuestionType)
        {
            // Reselecting the current label does nothing.
            if (selectedQuestionType.CompareTo(_questionType.Key) == 0)
            {
                return;
            }
            
            int selectedQuestionTypeValue = 0;
            // A label missing from the localized list yields value 0, because TryGetValue resets
            // the out value.
            _questionTypes.TryGetValue(selectedQuestionType, out selectedQuestionTypeValue);

            // The change is handed to the parent rather than stored here.
            _parent.UpdateQdefQuestionType(new KeyValuePair<string, int>(selectedQuestionType, selectedQuestionTypeValue));
        }


        public void addTime()
        {
            TimeSpan timespan = new TimeSpan();
            try
            {
                // If Maxtime cannot be parsed, the error is logged and the step starts from zero.
                timespan = TimeSpan.Parse(Maxtime);
            }
            catch (Exception eTime)
            {
                log.Error(eTime.Message);
            }
            // EnumerationUtils.addTime works on total seconds; for example, 00:30:00 passes 1800.
            // The result is truncated to whole seconds, and TimeSpan carries extra seconds into
            // minutes and hours.
            double totalsecs = EnumerationUtils.addTime(timespan.TotalSeconds);
            setQuestionMaxTimeStr(new TimeSpan(0, 0, (int)totalsecs));
            RaisePropertyChanged("Maxtime");
        }
        public void takeTime()
        {
            TimeSpan timespan = new TimeSpan();
            try
            {
                timespan = TimeSpan.Parse(Maxtime);
            }
            catch (Exception eTime)
            {
                log.Error(eTime.Message);
            }

            // Same as addTime, but steps down through EnumerationUtils.takeTime.
            double totalsecs = EnumerationUtils.takeTime(timespan.TotalSeconds);
            setQuestionMaxTimeStr(new TimeSpan(0, 0, (int)totalsecs));
            RaisePropertyChanged("Maxtime");   
        }

        private void _updateQdefExternalId()
        {
            _questionDefinition.ExternalId = ExternalId;
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        private void _updateQdefTitle()
        {
            _questionDefinition.Stem = Title;
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        private void _updateQdefMaxTime(TimeSpan timeSpanToSet)
        {
            // Re-parses the stored Maxtime text, which the callers have already normalized.
            _questionDefinition.MaxTime = TimeSpan.Parse(Maxtime);
            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
            // Time changes also ask the controller to review the test's total time.
            _mainController.DoReviewTestTime();
        }

        /// <summary>
        /// There are no answers to reset at this level; subclasses rebuild their own answer sets.
        /// </summary>
        public virtual void ResetQDefAnswers()
        {
        }
        #endregion

        #region Language-accesible strings getters and setters
        public string TextId
        {
            get { return textId; }

            set
            {
                SetProperty(ref textId, value);
            }
        }

        public string TextTitle
        {
            get { return textTitle; }

            set
            {
                SetProperty(ref textTitle, value);
            }
        }

        public string TextMaxTime
        {
            get { return textMaxTime; }

            set
            {
                SetProperty(ref textMaxTime, value);
            }
        }

        public string TextQuestionType
        {
            get { return textQuestionType; }

            set
            {
                SetProperty(ref textQuestionType, value);
            }
        }

        public string TextSetUpContent
        {
            get { return textSetUpContent; }

            set
            {
                SetProperty(ref textSetUpContent, value);
            }
        }

        public string TextQuestionPropsTitle
        {
            get { return textQuestionPropsTitle; }

            set
            {
                SetProperty(ref textQuestionPropsTitle, value);
            }
        }
        #endregion

        #region Language-refreshing methods
        private void _updateQuestionTypesStrings(bool silentChange = false)
        {
            // Keyed by localized label so that setQuestionType can find a value from the combo box
            // text. Add would throw if two labels translated the same.
            _questionTypes = new Dictionary<string, int>();
            foreach (var questionType in EnumerationUtils.QuestionTypes)
            {
                string questionTypeName = TBViewModel.rm.GetString("main_qprops_qtype_" + questionType.Key);
                int questionTypeValue = questionType.Value;
                _questionTypes.Add(questionTypeName, questionTypeValue);
            }

            RaisePropertyChanged("QuestionTypes");
        }

        private void _updateQuestionQuestionType()
        {
            string questionTypeKey = string.Empty;
            // Reverse lookup from the numeric value. On a miss the key is null, and the label
            // stays null.
            EnumerationUtils.InverseQuestionTypes.TryGetValue(_questionType.Value, out questionTypeKey);

            if (!string.IsNullOrEmpty(questionTypeKey))
            {
                questionTypeKey = TBViewModel.rm.GetString("main_qprops_qtype_" + questionTypeKey);
            }

            _questionType = new KeyValuePair<string, int>(questionTypeKey, _questionType.Value);
            RaisePropertyChanged("QuestionType");
        }

        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            // Runs non-silent, so the current type's label is relabeled too.
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Region: Labels
            TextId              = TBViewModel.rm.GetString("main_qprops_id");
            TextTitle           = TBViewModel.rm.GetString("main_qprops_title");
            TextMaxTime         = TBViewModel.rm.GetString("main_qprops_maxtime");
            TextQuestionType    = TBViewModel.rm.GetString("main_qprops_question_type");
            TextSetUpContent    = TBViewModel.rm.GetString("main_qprops_setup_content");
            TextQuestionPropsTitle = TBViewModel.rm.GetString("main_qprops_section_title");
            
            // Region: Combo Box strings
            _updateQuestionTypesStrings(silentChange);

            // Region: Values of some fields with their own values and therefore string.
            // That string depends on a language change and therefore need to be updated.
            if (silentChange)
            {
                // Don't update _questionType on first string localization iteration
                return;
            }
            // Keeps the numeric type and only swaps its label for the current language.
            _updateQuestionQuestionType();

        }
        #endregion

        #region public event functions
        public void OpenSetUpContentClick() // Opens the content editor
        {
            // Does nothing when no controller was resolved.
            if (_mainController != null)
            {
                _mainController.OpenContentEditor(_questionDefinition);
            }

        }
        #endregion

    }
}
