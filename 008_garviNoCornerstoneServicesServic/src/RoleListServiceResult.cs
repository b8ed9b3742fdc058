/*
 * Returns a list of role DTOs in the common ServiceResult envelope, and a result built in code
 * starts with an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class RoleListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public RoleListServiceResult()
        {
            // Callers can add roles directly, and an empty result still sends a collection.
            Roles = new List<RoleDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<RoleDTO> Roles { get; set; }
    }
}
