/*
 * Service reply for a product registration: whether the license was judged valid, and an
 * activation code string. Both members are required.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class RegisterProductServiceResult : ServiceResult
    {
        #region Public Constructors
        public RegisterProductServiceResult()
        {
        }
        #endregion

        #region DataMember Properties
        /// <summary>
        /// Defaults to false, and ActivationCode defaults to null, until the service sets them.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsLicenseValid { get; set; }

        [DataMember(IsRequired = true)]
        public string ActivationCode { get; set; }
        #endregion
    }
}
