/*
 * Service reply carrying a list of organizations on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class OrganizationListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member serializes as an empty collection when
        /// there are no organizations.
        /// </summary>
        public OrganizationListServiceResult()
        {
            this.Organizations = new List<OrganizationDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<OrganizationDTO> Organizations { get; set; }
        #endregion
    }
}
