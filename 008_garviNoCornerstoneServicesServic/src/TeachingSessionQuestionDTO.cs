/*
 * Data contract for one question as used in a session: the question itself, scoring flags, an
 * optional screenshot, the student responses and the answer options.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionQuestionDTO : CornerstoneDTO
    {
        [DataMember(IsRequired = false)]
        public QuestionDTO Question { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsOmitted { get; set; }

        [DataMember(IsRequired = false)]
        public bool AllCorrect { get; set; }

        [DataMember(IsRequired = false)]
        public bool AllIncorrect { get; set; }

        [DataMember(IsRequired = false)]
        public bool UseSpecifiedAnswer { get; set; }

        [DataMember(IsRequired = false)]
        public LessonScreenshotDTO Screenshot { get; set; }

        /// <summary>
        /// The list is typed as the abstract response DTO, so each element is a concrete response
        /// subclass, and the translator picks its per-type translator from that runtime type.
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<TeachingSessionResponseDTO> StudentResponses { get; set; }

        [DataMember(IsRequired = false)]
        public List<TeachingSessionQuestionAnswerDTO> Answers { get; set; }
    }
}
