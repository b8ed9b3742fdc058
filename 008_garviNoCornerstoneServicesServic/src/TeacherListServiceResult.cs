/*
 * Returns a list of teacher DTOs in the common ServiceResult envelope, and the list starts empty
 * so callers can fill it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class TeacherListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public TeacherListServiceResult()
        {
            // A result with no teachers sends an empty collection instead of null.
            Teachers = new List<TeacherDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<TeacherDTO> Teachers { get; set; }
    }
}
