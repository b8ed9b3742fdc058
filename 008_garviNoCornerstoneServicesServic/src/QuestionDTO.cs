/*
 * Carries a question over the service contract: its text, enum classifications, metadata strings,
 * ordering, inclusion flag, the linked standard by id and by value, and its response choices as
 * nested DTOs. QuestionTranslator fills it from an IQuestion entity and copies it back into one.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class QuestionDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Text fields start empty rather than null, and ResponseChoices starts as an empty list,
        /// so the translator can append choices without creating the list first. IsIncluded
        /// defaults to true.
        /// </summary>
        public QuestionDTO()
        {
            Description = string.Empty;
            Stem = string.Empty;
            ResponseChoices = new List<ResponseChoiceDTO>();
            IsIncluded = true;
        }
        [DataMember(IsRequired = false)]
        public string Description { get; set; }
        [DataMember(IsRequired = false)]
        public string Stem { get; set; }
        [DataMember(IsRequired = false)]
        public List<ResponseChoiceDTO> ResponseChoices { get; set; }
        [DataMember(IsRequired = false)]
        public QuestionType QuestionType { get; set; }
        [DataMember(IsRequired = false)]
        public QuestionKind QuestionKind { get; set; }
        [DataMember(IsRequired = false)]
        public AnswerFormat AnswerFormat { get; set; }
        [DataMember(IsRequired = false)]
        public string SnapshotImageFilename { get; set; }
        [DataMember(IsRequired = false)]
        public System.Guid TagId { get; set; }
        [DataMember(IsRequired = false)]
        public string Topic { get; set; }
        [DataMember(IsRequired = false)]
        public string Difficulty { get; set; }
        [DataMember(IsRequired = false)]
        public string LearningObjective { get; set; }
        [DataMember(IsRequired = false)]
        public string MultiMediaLink { get; set; }
        /// <summary>
        /// These last four members are required, so the data contract serializer rejects an
        /// incoming message that omits any of them.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsIncluded { get; set; }
        [DataMember(IsRequired = true)]
        public int Order { get; set; }
        [DataMember(IsRequired = true)]
        public System.Guid StandardId { get; set; }
        [DataMember(IsRequired = true)]
        public StandardDTO Standard { get; set; }
    }
}
