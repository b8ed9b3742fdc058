/*
 * Represents one question row in the import list. It wraps a FlowQuestionDefinition and copies its
 * external id, stem, correct-answer label, configured flag and list position into bindable
 * properties, and each row starts selected. The question type is held as a pair: a localized
 * description and a numeric code from the EnumerationUtils tables. The code selects the icon, and
 * the description is rebuilt when the language changes.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.Services;
using FlowDomain;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBImportQuestionViewModel : TBViewModel
    {
        private FlowQuestionDefinition _questionDefinition;

        private string _externalId = string.Empty;
        private string _title = string.Empty;

        /// <summary>
        /// Key is the localized type description shown as QuestionType; Value is the numeric type
        /// code used for the icon. It is set only from getQuestionTypeKVPFromFlowQT.
        /// </summary>
        public KeyValuePair<string, int> _questionType = new KeyValuePair<string, int>(String.Empty, 0);

        private string _rightAnswers = string.Empty;
        private bool _isSelected;
        private bool _isPreviewed;
        private int _qNumber = -1;
        private bool _isConfigured;

        /// <summary>
        /// Loads all values from qDef at once. qCount becomes QNumber, which
        /// TBImportViewModel.PreviewQuestion matches against.
        /// </summary>
        public TBImportQuestionViewModel(FlowQuestionDefinition qDef, int qCount)
        {
            setVMValues(qDef, qCount);
        }

        public FlowQuestionDefinition getQDef()
        {
            return _questionDefinition;
        }

        #region Properties

        public string ExternalId
        {
            get { return _externalId; }

            set
            {
                SetProperty("ExternalId", ref _externalId, value);
            }
        }

        public string Title
        {
            get { return _title; }

            set
            {
                SetProperty("Title", ref _title, value);
            }
        }

        public string QuestionType
        {
            get { return _questionType.Key; }
        }

        public string RightAnswers
        {
            get { return _rightAnswers; }

            set
            {
                SetProperty("RightAnswers", ref _rightAnswers, value);
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                SetProperty("IsSelected", ref _isSelected, value);
            }
        }

        public bool IsPreviewed
        {
            get { return _isPreviewed; }

            set
            {
                SetProperty("IsPreviewed", ref _isPreviewed, value);
            }
        }

        public int QNumber
        {
            get { return _qNumber; }
            set { SetProperty("QNumber", ref _qNumber, value); }
        }

        public bool IsConfigured
        {
            get { return _isConfigured; }
            set
            {
                SetProperty("IsConfigured", ref _isConfigured, value);
            }
        }

        /// <summary>
        /// Read the question type icon path
        /// </summary>
        public string QuestionTypeIcon
        {
            // Any exception from the lookup, such as one for an unknown code, is swallowed and
            // gives an empty path.
            get
            { 
            string result = string.Empty;

                try{
                    result = EnumerationUtils.QuestionTypeIcons[QuestionTypeValue];
                }catch{}

                return result;
           }
        }

        /// <summary>
        /// Read the question type value
        /// </summary>
        public int QuestionTypeValue
        {
            get
            {
                return _questionType.Value;
            }
        }
        #endregion Properties


        #region Set values

        /// <summary>
        /// Each load marks the row selected again. QuestionType and QuestionTypeIcon have no
        /// setters, so their changes are raised by hand after _questionType is replaced.
        /// </summary>
        public void setVMValues(FlowQuestionDefinition qDef, int qCount)
        {
            _questionDefinition = qDef;
            ExternalId = qDef.ExternalId;
            Title = qDef.Stem;
            _questionType = getQuestionTypeKVPFromFlowQT(_questionDefinition.QuestionType);
            RaisePropertyChanged("QuestionType");
            RaisePropertyChanged("QuestionTypeIcon");
            IsSelected = true;
            RightAnswers = qDef.GetCorrectAnserwsLabel() ;
            QNumber = qCount;
            IsConfigured = qDef.isConfigured;
        }

        #endregion Set values

        /// <summary>
        /// Maps the enum name to a short type code through domainToQuestionTypes, falling back to
        /// 'TF' when there is no entry. The description comes from a resource key built from the
        /// code ('TF' gives 'main_qprops_qtype_TF'), and the numeric value comes from QuestionTypes
        /// under the same code.
        /// </summary>
        public KeyValuePair<string, int> getQuestionTypeKVPFromFlowQT(QuestionType flowQuestionType)
        {
            string qTypeString=string.Empty;
            EnumerationUtils.domainToQuestionTypes.TryGetValue(flowQuestionType.ToString(), out qTypeString);
            
            //Default value
            if(string.IsNullOrEmpty(qTypeString)){
                qTypeString="TF";
            }

            var qtDescription = rm.GetString("main_qprops_qtype_" + qTypeString);

            return new KeyValuePair<string, int>(qtDescription, EnumerationUtils.QuestionTypes[qTypeString]);
        }

        /// <summary>
        /// Only the description depends on the language, so only QuestionType is announced again.
        /// Does nothing before a definition is loaded.
        /// </summary>
        private void _updateQuestionQuestionType()
        {
            if (_questionDefinition != null)
            {
                _questionType = getQuestionTypeKVPFromFlowQT(_questionDefinition.QuestionType);
                RaisePropertyChanged("QuestionType");
            }
        }


        #region Translations

        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Update string localization for the import question viewmodel
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // A silent change skips the refresh and leaves the old description in place.
            if (!silentChange)
            {
                _updateQuestionQuestionType();
            }
        }
        #endregion Translations
    }
}
