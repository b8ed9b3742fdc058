/*
 * Carries one question definition as plain properties for XML serialization.
 * FlowTestDefinitionTranslator fills it from a FlowQuestionDefinition and builds one back from it,
 * field by field.
 */
namespace FlowDomainDTO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using FlowDomain;
    using garviNo.Cornerstone.Domain.Entities;

    /// <summary>
    /// One question of a test file. Times are in seconds; an image shown with the question travels
    /// in QuestionEmbedded as the Base64 of its file.
    /// </summary>
    public class FlowQuestionDefinitionDTO : FlowBaseDTO
    {
        public FlowQuestionDefinitionDTO()
        {
            // Starts as an empty list, so the translator can add answers at once and a question
            // stored without answers still has a list.
            Answers = new List<FlowAnswerDTO>();
        }

        public Guid Id { get; set; }

        public string InternalId { get; set; }

        public string ExternalId { get; set; }

        public int QuestionOrder { get; set; }

        public QuestionType QuestionType { get; set; }

        public string Stem { get; set; }

        public string Description { get; set; }

        public FlowContentType QuestionContentType { get; set; }

        public string QuestionContent { get; set; }

        public FlowContentType QuestionExtContentType { get; set; }

        public string QuestionExtContent { get; set; }

        public string QuestionEmbedded { get; set; }

        public FlowScreenShotType FlowScreenShotType { get; set; }

        /// <summary>
        /// Seconds as a double, so a fractional time survives the round trip.
        /// </summary>
        public double MaxTime { get; set; }

        public double Value { get; set; }

        public double Penalty { get; set; }

        public double ErrorMargin { get; set; }

        public bool AllowChangeAnswer { get; set; }

        public bool AllowPartialCredit { get; set; }

        public bool AdvancedMode { get; set; }

        public bool UseLetters { get; set; }

        public bool AutoStart { get; set; }

        public bool AutoAdvance { get; set; }

        public bool AutoFinish { get; set; }

        public bool IsConfigured { get; set; }

        /// <summary>
        /// Each answer is written as an Answer element inside the Answers element.
        /// </summary>
        [XmlArrayItem("Answer")]
        public List<FlowAnswerDTO> Answers { get; set; }
    }
}
