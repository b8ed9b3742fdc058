/*
 * Returns a list of privilege DTOs in the common ServiceResult envelope, and a result built in
 * code starts with an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class PrivilegeListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public PrivilegeListServiceResult()
        {
            // Starting empty means a result with no privileges sends an empty collection instead
            // of null.
            Privileges = new List<PrivilegeDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<PrivilegeDTO> Privileges { get; set; }
    }
}
