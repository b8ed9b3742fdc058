/*
 * Returns a single DateTime Value inside the common ServiceResult envelope, and the value is
 * required on the wire.
 */
using System;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class DateTimeServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public DateTime Value { get; set; }
    }
}
