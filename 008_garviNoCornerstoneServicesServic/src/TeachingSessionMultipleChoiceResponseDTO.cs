/*
 * Multiple-choice variant of a session response. It adds no members, and its type alone selects
 * the matching translator.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionMultipleChoiceResponseDTO : TeachingSessionResponseDTO { }
}
