/*
 * Service reply carrying a list of assessment content file types on top of the ServiceResult
 * members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class AssessmentContentFileTypeListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is never null when serialized, even when
        /// no file types are returned.
        /// </summary>
        public AssessmentContentFileTypeListServiceResult()
        {
            this.AssessmentContentFileTypes = new List<AssessmentContentFileTypeDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<AssessmentContentFileTypeDTO> AssessmentContentFileTypes { get; set; }
        #endregion
    }
}
