/*
 * Returns a single double-precision Value inside the common ServiceResult envelope, and the value
 * is required.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class DoubleServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public double Value { get; set; }
    }
}
