/*
 * Service reply carrying a list of NcesSchoolDTO items on top of the ServiceResult members.
 */
using System.Collections.Generic;

using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class NcesSchoolListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is present in the reply even with no
        /// schools.
        /// </summary>
        public NcesSchoolListServiceResult()
        {
            this.NcesSchools = new List<NcesSchoolDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<NcesSchoolDTO> NcesSchools { get; set; }
        #endregion
    }
}
