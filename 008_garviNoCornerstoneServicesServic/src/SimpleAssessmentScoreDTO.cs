/*
 * Holds a student's score on one assessment, along with the assessment's name, subject, topic and
 * area. Unlike the response DTO, it does not implement IDTO.
 */
using System;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class SimpleAssessmentScoreDTO : CornerstoneDTO
    {
        public SimpleAssessmentScoreDTO()
        {

        }

        [DataMember(IsRequired = true)]
        public Guid StudentId { get; set; }

        [DataMember(IsRequired = true)]
        public Guid AssessmentId { get; set; }

        [DataMember(IsRequired = true)]
        public string AssessmentName { get; set; }

        [DataMember(IsRequired = true)]
        public string AssessmentSubject { get; set; }

        [DataMember(IsRequired = true)]
        public string AssessmentTopic { get; set; }

        [DataMember(IsRequired = true)]
        public string AssessmentArea { get; set; }

        /// <summary>
        /// The score is kept as a required string, so its format is whatever the producing code
        /// writes.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string AssessmentScore { get; set; }
    }
}
