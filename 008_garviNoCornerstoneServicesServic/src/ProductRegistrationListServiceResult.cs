/*
 * Service reply carrying a list of product registrations on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class ProductRegistrationListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is present even when no registrations are
        /// returned.
        /// </summary>
        public ProductRegistrationListServiceResult()
        {
            this.ProductRegistrations = new List<ProductRegistrationDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<ProductRegistrationDTO> ProductRegistrations { get; set; }
        #endregion
    }
}
