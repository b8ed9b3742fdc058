/*
 * Returns a single string Value inside the common ServiceResult envelope, and the value is
 * required.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class StringServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public string Value { get; set; }
    }
}
