/*
 * Returns a single boolean Value inside the common ServiceResult envelope.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class BoolServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public bool Value { get; set; }
    }
}
