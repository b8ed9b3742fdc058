/*
 * Short-answer variant of a session response with no extra members; its type picks the translator.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionShortAnswerResponseDTO : TeachingSessionResponseDTO { }
}
