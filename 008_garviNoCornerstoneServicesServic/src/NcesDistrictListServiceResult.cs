/*
 * Service reply carrying a list of NcesDistrictDTO items on top of the ServiceResult members.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class NcesDistrictListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is never null even when no districts
        /// match.
        /// </summary>
        public NcesDistrictListServiceResult()
        {
            this.NcesDistricts = new List<NcesDistrictDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<NcesDistrictDTO> NcesDistricts { get; set; }
        #endregion
    }
}
