/*
 * Shared base for session response DTOs, holding the responding student and the response text. The
 * concrete subclasses add only their type.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public abstract class TeachingSessionResponseDTO : CornerstoneDTO
    {
        [DataMember(IsRequired = false)]
        public TeachingSessionStudentDTO TeachingSessionStudent { get; set; }

        [DataMember(IsRequired = false)]
        public string Response { get; set; }
    }
}
