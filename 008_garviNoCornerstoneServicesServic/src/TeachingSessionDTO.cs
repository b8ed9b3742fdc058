/*
 * Carries one teaching session across the service boundary as a data contract: its timing, name,
 * course, score summary, students, questions, answer key and partner-send status. Students and
 * questions are nested DTO lists, so one serialized session holds the whole tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Both times start at DefaultDate, so a session built without explicit times carries that
        /// value; SentToPartnerTime has no such setup and stays at default(DateTime).
        /// </summary>
        public TeachingSessionDTO()
        {
            StartTime = DefaultDate;
            EndTime = DefaultDate;
        }

        [DataMember(IsRequired = false)]
        public DateTime StartTime { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime EndTime { get; set; }

        [DataMember(IsRequired = false)]
        public string SessionName { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsSelfPaced { get; set; }

        [DataMember(IsRequired = false)]
        public CourseDTO Course { get; set; }

        [DataMember(IsRequired = false)]
        public bool IsEnded { get; set; }

        [DataMember(IsRequired = false)]
        public double Average { get; set; }

        [DataMember(IsRequired = false)]
        public double HighestScore { get; set; }

        [DataMember(IsRequired = false)]
        public double LowestScore { get; set; }

        [DataMember(IsRequired = false)]
        public List<TeachingSessionStudentDTO> Students { get; set; }

        [DataMember(IsRequired = false)]
        public List<TeachingSessionQuestionDTO> Questions { get; set; }

        [DataMember(IsRequired = false)]
        public AnswerKeyDTO AnswerKey { get; set; }

        [DataMember(IsRequired = false)]
        public bool SentToPartnerSuccess { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime SentToPartnerTime { get; set; }

        [DataMember(IsRequired = false)]
        public string PartnerName { get; set; }

        [DataMember(IsRequired = false)]
        public Guid PluginId { get; set; }

        /// <summary>
        /// This property has no DataMember attribute, so the data contract serializer leaves it out
        /// when it writes or reads the DTO.
        /// </summary>
        public string SessionCode { get; set; }
    }
}
