/*
 * Returns a single Guid, named Id, inside the common ServiceResult envelope, and it is required.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class GuidServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public System.Guid Id { get; set; }
    }
}
