/*
 * Carries the reply of an activation call: whether the submitted activation code was accepted, and
 * the signed license file text. Both must appear in the serialized message.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class ActivationServiceResult : ServiceResult
    {
        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public bool IsActivationCodeValid { get; set; }

        [DataMember(IsRequired = true)]
        public string SignedLicenseFile { get; set; }
        #endregion        
    }
}
