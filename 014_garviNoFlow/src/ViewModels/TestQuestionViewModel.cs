/*
 * Bindable description of one question as shown in a list: title, number, id, type in text,
 * translated and enum forms, choice count, value, time, content fields and several state flags.
 * Every property is a field plus SetProperty, so each assignment goes through the base ViewModel's
 * change handling. The class does no parsing or derivation of its own. The type, value and time
 * are kept as separate fields that callers must fill consistently. After the empty constructor,
 * strings start null, numbers start at zero and flags start false, except _readOnly and
 * _questionDisabled.
 */
using System;
using Spinnaker.Core;
using garviNo.Cornerstone.Domain.Entities;
using FlowDomain;
using garviNo.Cornerstone.Utility;
using garviNo.FlowUtils.Services;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Flow.ViewModels
{
    public class TestQuestionViewModel : ViewModel
    {
        private String _questionTitle;
        private int _questionNumber;
        private String _internalId;
        private bool _questionAsked;
        private bool _questionSelected;
        private bool _questionPreview;
        /// <summary>
        /// Text form of the type. QuestionTypeEnum and QuestionTypeTraslator are stored separately
        /// and are not derived from it.
        /// </summary>
        private String _questionType;
        private String _QuestionTypeTraslator;
        private QuestionType _questionTypeEnum;
        /// <summary>
        /// Stored as text rather than a number. ShowNumChoices is a separate flag that decides
        /// whether it is shown.
        /// </summary>
        private String _questionNumChoices;
        private String _questionValue;
        private String _questionTime;
        /// <summary>
        /// Starts true, unlike the other flags.
        /// </summary>
        private bool _readOnly = true;
        /// <summary>
        /// Starts true, so a new row is disabled until a caller sets QuestionDisabled to false.
        /// </summary>
        private bool _questionDisabled = true;
        private String _questionContent;
        /// <summary>
        /// Content types are plain ints. The class does not map or check them.
        /// </summary>
        private int _questionContentType;
        private String _questionExtContent;
        private int _questionExtContentType;
        /// <summary>
        /// Kept apart from _questionExtContentType. Nothing here keeps the two in step, and the
        /// same holds for _contentType and _questionContentType.
        /// </summary>
        private int _extContentType;
        private int _contentType;
        private bool _showNumChoices;
        
        private String _QuestionTypeIcon;

        public TestQuestionViewModel()
        { 
        }
        
        public String QuestionTitle
        {
            get { return _questionTitle; }
            set { this.SetProperty(ref _questionTitle, value); }
        }
        
        public int QuestionNumber
        {
            get { return _questionNumber; }
            set { this.SetProperty(ref _questionNumber, value); }
        }
        
        public String InternalId
        {
            get { return _internalId; }
            set { this.SetProperty(ref _internalId, value); }
        }
        
        public bool QuestionAsked
        {
            get { return _questionAsked; }
            set { this.SetProperty(ref _questionAsked, value); }
        }

        public bool QuestionSelected
        {
            get { return _questionSelected; }
            set { this.SetProperty(ref _questionSelected, value); }
        }
        
        public bool QuestionPreview
        {
            get { return _questionPreview; }
            set { this.SetProperty(ref _questionPreview, value); }
        }
        
        public String QuestionType
        {
            get { return _questionType; }
            set { this.SetProperty(ref _questionType, value); }
        }
        
        public String QuestionTypeTraslator
        {
            get { return _QuestionTypeTraslator; }
            set { this.SetProperty(ref _QuestionTypeTraslator, value); }
        }
        
        public QuestionType QuestionTypeEnum
        {
            get { return _questionTypeEnum; }
            set { this.SetProperty(ref _questionTypeEnum, value); }
        }
        
        public String QuestionNumChoices
        {
            get { return _questionNumChoices; }
            set { this.SetProperty(ref _questionNumChoices, value); }
        }
        /// <summary>
        /// Held as display text. Callers that need a number must parse it themselves.
        /// </summary>
        public String QuestionValue
        {
            get { return _questionValue; }
            set { this.SetProperty(ref _questionValue, value); }
        }
        /// <summary>
        /// Held as display text, with no TimeSpan conversion here.
        /// </summary>
        public String QuestionTime
        {
            get { return _questionTime; }
            set { this.SetProperty(ref _questionTime, value); }
        }

        public bool ReadOnly
        {
            get { return _questionAsked; }
            set { this.SetProperty(ref _readOnly, value); }
        }
        
        public String QuestionContent
        {
            get { return _questionContent; }
            set { this.SetProperty(ref _questionContent, value); }
        }
        
        public int QuestionContentType
        {
            get { return _questionContentType; }
            set { this.SetProperty(ref _questionContentType, value); }
        }
        
        public String QuestionExtContent
        {
            get { return _questionExtContent; }
            set { this.SetProperty(ref _questionExtContent, value); }
        }
        
        public int QuestionExtContentType
        {
            get { return _questionExtContentType; }
            set { this.SetProperty(ref _questionExtContentType, value); }
        }
        
        public int ExtContentType
        {
            get { return _extContentType; }
            set { this.SetProperty(ref _extContentType, value); }
        }
        
        public int ContentType
        {
            get { return _contentType; }
            set { this.SetProperty(ref _contentType, value); }
        }
        
        public bool ShowNumChoices
        {
            get { return _showNumChoices; }
            set { this.SetProperty(ref _showNumChoices, value); }
        }
        
        public bool QuestionDisabled
        {
            get { return _questionDisabled; }
            set { this.SetProperty(ref _questionDisabled, value); }
        }

        /// <summary>
        /// Icon identifier kept as text and set independently of the question type fields.
        /// </summary>
        public String QuestionTypeIcon
        {
            get { return _QuestionTypeIcon; }
            set { this.SetProperty(ref _QuestionTypeIcon, value); }
        }
        
    }
}
