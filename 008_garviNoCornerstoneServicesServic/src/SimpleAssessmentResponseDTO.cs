/*
 * Holds one student's response to one question in an assessment delivery session, together with
 * the course, the student's first and last name, and an optional credit value and status. The four
 * ids and both names are required on the wire, while the response text, the credit and the status
 * may be missing.
 */
using System;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class SimpleAssessmentResponseDTO : CornerstoneDTO, IDTO
    {
        public SimpleAssessmentResponseDTO()
        {

        }

        [DataMember(IsRequired = true)]
        public Guid QuestionId { get; set; }

        [DataMember(IsRequired = true)]
        public Guid StudentId { get; set; }

        [DataMember(IsRequired = true)]
        public Guid CourseId { get; set; }

        [DataMember(IsRequired = true)]
        public Guid AssessmentDeliverySessionId { get; set; }

        /// <summary>
        /// Optional, so a student who has not answered can be sent with this left null.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Response { get; set; }

        /// <summary>
        /// Sent as a string, not a number, so any numeric use has to parse it first.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string CreditValue { get; set; }

        [DataMember(IsRequired = false)]
        public ResponseStatusDTO ResponseStatus { get; set; }

        [DataMember(IsRequired = true)]
        public string StudentFirstName { get; set; }

        [DataMember(IsRequired = true)]
        public string StudentLastName { get; set; }
    }
}
