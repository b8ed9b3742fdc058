/*
 * Adds nothing to TeachingSessionResponseDTO; it gives yes/no responses their own data contract
 * type.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class TeachingSessionYesNoResponseDTO: TeachingSessionResponseDTO
    {
    }
}
