/*
 * Service reply carrying a list of mobile settings on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class MobileSettingsListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member serializes as an empty collection when
        /// nothing is returned.
        /// </summary>
        public MobileSettingsListServiceResult()
        {
            this.MobileSettings = new List<MobileSettingsDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<MobileSettingsDTO> MobileSettings { get; set; }
        #endregion
     }
}
