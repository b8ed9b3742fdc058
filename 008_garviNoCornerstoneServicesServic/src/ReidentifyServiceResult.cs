/*
 * Returns two lists of Guids, the original ids and the new ids. Both lists start empty and are
 * required on the wire.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ReidentifyServiceResult : ServiceResult
    {
        public ReidentifyServiceResult()
        {
            OrigIds = new List<System.Guid>();
            // The type neither pairs the two lists nor checks that their lengths match, so any
            // link between their entries is up to the code that fills them.
            NewIds = new List<System.Guid>();
        }

        [DataMember(IsRequired = true)]
        public List<System.Guid> OrigIds { get; set; }

        [DataMember(IsRequired = true)]
        public List<System.Guid> NewIds { get; set; }
    }
}
