/*
 * Returns a single 64-bit integer Value inside the common ServiceResult envelope, and it is
 * required.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class LongServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public long Value { get; set; }
    }
}
