/*
 * Returns the software version and the standards version as two required strings in the common
 * ServiceResult envelope.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class SoftwareVersionServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public string SoftwareVersion { get; set; }

        [DataMember(IsRequired = true)]
        public string StandardsVersion { get; set; }
    }
}
