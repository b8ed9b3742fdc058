/*
 * Service reply with no members of its own beyond ServiceResult; the constructor does nothing.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class BillingConfigurationListServiceResult : ServiceResult
    {
        #region Public Constructors
        public BillingConfigurationListServiceResult()
        {
        }
        #endregion
    }
}
