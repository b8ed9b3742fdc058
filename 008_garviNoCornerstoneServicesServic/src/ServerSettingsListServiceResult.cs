/*
 * Returns a list of server-settings DTOs in the common ServiceResult envelope, and the list starts
 * empty rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ServerSettingsListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public ServerSettingsListServiceResult()
        {
            // A result built in code always has a list, even before any settings are added to it.
            ServerSettings = new List<ServerSettingsDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<ServerSettingsDTO> ServerSettings { get; set; }
    }
}
