/*
 * Service reply carrying a list of failed student import records, typed from the Starfish
 * namespace, on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class BadStudentImportListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is present in the message even when no bad
        /// imports are reported.
        /// </summary>
        public BadStudentImportListServiceResult()
        {
            this.BadStudentImports = new List<BadStudentImportDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<BadStudentImportDTO> BadStudentImports { get; set; }
        #endregion
    }
}
