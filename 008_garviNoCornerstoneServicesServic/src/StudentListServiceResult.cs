/*
 * Returns a list of student DTOs in the common ServiceResult envelope, and the list starts empty
 * so callers can fill it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class StudentListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public StudentListServiceResult()
        {
            // A result built with no students sends an empty collection rather than a null one.
            Students = new List<StudentDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<StudentDTO> Students { get; set; }
    }
}
