/*
 * Returns a single 32-bit integer Value inside the common ServiceResult envelope.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class IntServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public int Value { get; set; }
    }
}
