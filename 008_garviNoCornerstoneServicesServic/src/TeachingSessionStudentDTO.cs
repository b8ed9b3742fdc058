/*
 * Data contract for one student's place in a session: the pad number, the ID and name typed in for
 * the session, the linked student record and the student's score tallies.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionStudentDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// PadId and StudentIdInputForSession are marked required, so the data contract serializer
        /// rejects incoming data that lacks either one.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int PadId { get; set; }

        [DataMember(IsRequired = true)]
        public string StudentIdInputForSession { get; set; }

        [DataMember(IsRequired = false)]
        public StudentDTO Student { get; set; }

        [DataMember(IsRequired = false)]
        public double PercentCorrect { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberCorrect { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberIncorrect { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberUnresponded { get; set; }

        [DataMember(IsRequired = false)]
        public string StudentNameForSession { get; set; }
    }
}
