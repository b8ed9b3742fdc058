/*
 * Wraps an ApplicationPropertiesDTO in the common ServiceResult envelope so a service can return
 * it with the base result data.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ApplicationPropertiesServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public ApplicationPropertiesDTO ApplicationProperties { get; set; }
    }
}
