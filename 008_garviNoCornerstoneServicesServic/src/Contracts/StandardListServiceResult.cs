/*
 * Returns a list of standard DTOs in the common ServiceResult envelope, and a newly built result
 * holds an empty list rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Contracts
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class StandardListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public StandardListServiceResult()
        {
            // Gives code-built results an empty list, so an empty result serializes as an empty
            // collection.
            Standards = new List<StandardDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<StandardDTO> Standards { get; set; }
    }
}
