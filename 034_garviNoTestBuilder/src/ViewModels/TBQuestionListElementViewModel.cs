/*
 * Shows one question as a row in the question list and edits its external id, title, maximum time
 * and value directly. Valid edits are written straight into the FlowQuestionDefinition, the parent
 * container refreshes the previewed question's properties, and the MainController from the
 * application container marks the test not saved. UpdateVMValues loads the row from a definition
 * without writing back, so it must run before any setter or helper that touches
 * _questionDefinition. Time and value validation keep separate flags that are combined into
 * IsValid and reported to the parent whenever they change.
 */
using Spinnaker.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using FlowDomain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Services;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBQuestionListElementViewModel : TBViewModel
    {
        #region VARS

        public FlowQuestionDefinition _questionDefinition;

        public Guid _questionGuid;

        /// <summary>
        /// Static, so all rows share one parent; each constructor call replaces it for every
        /// existing row.
        /// </summary>
        private static TBMainContainerViewModel _parent;

        private bool _isSelected = false;

        private bool _isPreviewed = false;

        private bool _isInformative = false;

        private string _internalId = string.Empty;

        private string _externalId = string.Empty;

        private string _title = string.Empty;

        private string _maxtime = "00:30";

        /// <summary>
        /// Key is the localized type label and Value is the numeric type code from
        /// EnumerationUtils.QuestionTypes.
        /// </summary>
        public KeyValuePair<string, int> _questionType = new KeyValuePair<string, int>(String.Empty, 0);

        private string _rightAnswers = string.Empty;

        private string _questionValue = "1";

        private bool _validTime = true;

        private bool _validValue = true;

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Only stores the parent; the row stays empty until UpdateVMValues supplies a definition.
        /// </summary>
        public TBQuestionListElementViewModel(TBMainContainerViewModel parent)
        {
            _parent = parent;
        }

        #endregion

        #region GETTERS & SETTERS
        public string QuestionGuid
        {
            get
            {
                return _questionGuid.ToString();
            }
        }

        public string InternalId
        {
            get
            {
                return _internalId;
            }
        }

        public string ExternalId
        {
            get { return _externalId; }
            set {
                SetProperty(ref _externalId, value);
                _updateQdefExternalId();
            }
        }

        /// <summary>
        /// Null or empty titles throw the localized error and are neither stored nor written to the
        /// definition.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set {

                if (String.IsNullOrEmpty(value))
                {
                    throw new System.ArgumentException(rm.GetString("main_qprops_title_validation_error"));
                }

                SetProperty(ref _title, value);
                _updateQdefTitle();

            }
        }

        /// <summary>
        /// Stores the normalized form from TimeSpan.ToString. For example, "00:30" parses as 30
        /// minutes and is stored as "00:30:00". The field must be set before _updateQdefMaxTime
        /// runs, because that method re-parses this string.
        /// </summary>
        public string Maxtime
        {
            get { return _maxtime; }
            set
            {
                TimeSpan ts = _validateTimespan(value);
                SetProperty(ref _maxtime, ts.ToString());
                _updateQdefMaxTime(ts);
            }
        }

        /// <summary>
        /// Any parse failure becomes an ArgumentException with a localized message, after the time
        /// flag is cleared and reported.
        /// </summary>
        private TimeSpan _validateTimespan(string value)
        {
            TimeSpan timeSpan = new TimeSpan();
            try
            {
                timeSpan = TimeSpan.Parse(value);
                _validTime = true;
                _raiseIsValidChange();
            }
            catch (Exception)
            {
                _validTime = false;
                _raiseIsValidChange();
                throw new System.ArgumentException(rm.GetString("test_props_time_validation_error"));
            }

            return timeSpan;
        }

        public string QuestionType
        {
            get
            {
                return _questionType.Key;
            }
        }

        /// <summary>
        /// An unknown type code, or any other failure in the lookup, yields an empty path instead
        /// of throwing.
        /// </summary>
        public string QuestionTypeIcon
        {
            get
            {
                string iconPath = string.Empty;
                try
                {
                    iconPath = EnumerationUtils.QuestionTypeIcons[QuestionTypeValue];
                }
                catch { }
                return iconPath;
            }
        }

        public int QuestionTypeValue
        {
            get
            {
                return _questionType.Value;
            }
        }


        public string RightAnswers
        {
            get { return _rightAnswers; }
            set { SetProperty(ref _rightAnswers, value); }
        }

        public string QuestionValue
        {
            get { return _questionValue; }
            // Informative questions ignore every write, so their value stays as loaded. Otherwise
            // the rules match the numeric editor: negative or non-numeric input clears the value
            // flag and throws, and a valid number is stored in current-culture form.
            set
            {
                if (_questionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Informative)
                    return;

                // Validate as double;
                try
                {
                    double doubleValue = double.Parse(value, CultureInfo.CurrentCulture);
                    if (doubleValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new System.ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    _validValue = true;
                    _raiseIsValidChange();

                    string parsedValueStr = doubleValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, parsedValueStr);
                    _updateQdefQuestionValue(doubleValue);
                }
                catch (ArgumentNullException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new System.ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new System.ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new System.ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return _validTime && _validValue;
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
            set
            {
                SetProperty(ref _isPreviewed, value);
            }
        }

        public bool IsInformative
        {
            get { return _isInformative; }
            set
            {
                SetProperty(ref _isInformative, value);
            }
        }
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so loading does not
        /// validate, write back to the definition or mark the test not saved. A null definition
        /// leaves the row unchanged, and only IsValid is re-raised.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition)
        {
            if (questionDefinition != null)
            {
                _questionDefinition = questionDefinition;
                _questionGuid = _questionDefinition.Id;

                _internalId = _questionDefinition.InternalId;

                _externalId = _questionDefinition.ExternalId;
                RaisePropertyChanged("ExternalId");

                _title = _questionDefinition.Stem;
                RaisePropertyChanged("Title");

                _maxtime = _questionDefinition.MaxTime.ToString();
                RaisePropertyChanged("Maxtime");

                _questionType = getQuestionTypeKVPFromFlowQT(_questionDefinition.QuestionType);
                RaisePropertyChanged("QuestionType");
                RaisePropertyChanged("QuestionTypeIcon");

                _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
                RaisePropertyChanged("QuestionValue");

                _rightAnswers = _questionDefinition.GetCorrectAnserwsLabel();
                RaisePropertyChanged("RightAnswers");

                IsInformative = (_questionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.Informative);
            }
            RaisePropertyChanged("IsValid");
        }

        /// <summary>
        /// The parent re-validates the previewed question before IsValid is raised for this row.
        /// </summary>
        public void _raiseIsValidChange()
        {
            _parent.ValidatePreviewedQuestion();
            RaisePropertyChanged("IsValid");
        }

        public string getQuestionTypeStr(QuestionType flowQuestionType) 
        {
            string qTypeShort = String.Empty;
            EnumerationUtils.domainToQuestionTypes.TryGetValue(flowQuestionType.ToString(), out qTypeShort);

            if (String.IsNullOrEmpty(qTypeShort))
            {
                qTypeShort = "TF"; //Boolean
            }

            return rm.GetString("main_qprops_qtype_" + qTypeShort); 
        }

        /// <summary>
        /// The enum name is mapped to a short code. A missing or empty mapping falls back to "TF".
        /// That code then picks both the resource key for the label and the numeric value, so the
        /// code must also be a key in EnumerationUtils.QuestionTypes.
        /// </summary>
        public KeyValuePair<string, int> getQuestionTypeKVPFromFlowQT(QuestionType flowQuestionType)
        {
            string qTypeShort = String.Empty;
            EnumerationUtils.domainToQuestionTypes.TryGetValue(flowQuestionType.ToString(), out qTypeShort);

            if (String.IsNullOrEmpty(qTypeShort))
            {
                qTypeShort = "TF"; //Boolean
            }

            string qTypeLocalized = rm.GetString("main_qprops_qtype_" + qTypeShort);

            return new KeyValuePair<string, int>(qTypeLocalized, EnumerationUtils.QuestionTypes[qTypeShort]);
        }

        /// <summary>
        /// Sets the time without validation, for callers that already hold a TimeSpan. It still
        /// updates the definition and triggers the test-time review.
        /// </summary>
        public void setQuestionMaxTimeStr(TimeSpan timeSpanToSet)
        {
            _maxtime = timeSpanToSet.ToString();
            RaisePropertyChanged("Maxtime");

            _updateQdefMaxTime(timeSpanToSet);
        }

        /// <summary>
        /// If the current text does not parse, the error is logged and the step starts from zero.
        /// The resulting seconds are split into minutes and seconds; for example, 95 becomes 1
        /// minute 35 seconds, giving "00:01:35". The fraction of a second is dropped, and minutes
        /// above 59 roll into hours through the TimeSpan constructor.
        /// </summary>
        public void addTime()
        {
            TimeSpan timeSpan = new TimeSpan();
            try
            {
                timeSpan = TimeSpan.Parse(Maxtime);
                
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            
            double seconds = EnumerationUtils.addTime(timeSpan.TotalSeconds);
            int minutes = (int)seconds / 60;
            seconds = seconds % 60;
            setQuestionMaxTimeStr(new TimeSpan(0, minutes, (int)seconds));
            RaisePropertyChanged("Maxtime");
        }

        /// <summary>
        /// Mirror of addTime, using EnumerationUtils.takeTime for the step, with the same fallback
        /// to zero and the same minute and second split.
        /// </summary>
        public void takeTime()
        {
            TimeSpan timeSpan = new TimeSpan();
            try
            {
                timeSpan = TimeSpan.Parse(Maxtime);
                
            }
            catch (Exception ex){
                log.Error(ex.Message);
            }         

            double seconds = EnumerationUtils.takeTime(timeSpan.TotalSeconds);
            int minutes = (int)seconds / 60;
            seconds = seconds % 60;
            setQuestionMaxTimeStr(new TimeSpan(0, minutes, (int)seconds));
            RaisePropertyChanged("Maxtime");
        }

        #endregion

        #region PRIVATE METHODS

        private void _updateQdefExternalId()
        {
            _questionDefinition.ExternalId = ExternalId;
            _parent.RefreshPreviewedQuestionProperties();
            ApplicationContainer.Instance.ResolveConcrete<MainController>().SetNotSaved();
        }

        private void _updateQdefTitle()
        {
            _questionDefinition.Stem = Title;
            _parent.RefreshPreviewedQuestionProperties();
            ApplicationContainer.Instance.ResolveConcrete<MainController>().SetNotSaved();
        }

        /// <summary>
        /// Besides storing the time, it asks MainController to review the test's total time, which
        /// the other write-back methods do not do.
        /// </summary>
        private void _updateQdefMaxTime(TimeSpan timeSpanToSet)
        {
            _questionDefinition.MaxTime = TimeSpan.Parse(Maxtime);
            _parent.RefreshPreviewedQuestionProperties();
            ApplicationContainer.Instance.ResolveConcrete<MainController>().SetNotSaved();
            ApplicationContainer.Instance.ResolveConcrete<MainController>().DoReviewTestTime();
        }

        private void _updateQdefQuestionValue(double doubleValue)
        {
            _questionDefinition.Value = doubleValue;
            _parent.RefreshPreviewedQuestionProperties();
            ApplicationContainer.Instance.ResolveConcrete<MainController>().SetNotSaved();
        }

        private void _updateQuestionQuestionType()
        {
            if(_questionDefinition != null)
            {
                _questionType = getQuestionTypeKVPFromFlowQT(_questionDefinition.QuestionType);
                RaisePropertyChanged("QuestionType");
                RaisePropertyChanged("QuestionTypeIcon");
            }
        }

        /// <summary>
        /// Only multiple-choice questions have their correct-answer label refreshed here; other
        /// types keep the label computed at load.
        /// </summary>
        public void updateCorrectAnswerStr()
        {
            if (_questionDefinition != null)
            {

                if (_questionDefinition.QuestionType == garviNo.Cornerstone.Domain.Entities.QuestionType.MultipleChoice)
                {
                    _rightAnswers = _questionDefinition.GetCorrectAnserwsLabel();
                    RaisePropertyChanged("RightAnswers");
                }
            }
        }

        #endregion

        #region ChangeLanguageMessages



        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }


        /// <summary>
        /// A silent change skips re-localizing the type label and answer text, because both need a
        /// loaded definition.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            if (!silentChange)
            {
                _updateQuestionQuestionType();
                updateCorrectAnswerStr();
            }
        }
        #endregion
    }
}
