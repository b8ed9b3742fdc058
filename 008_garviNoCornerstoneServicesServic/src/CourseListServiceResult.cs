/*
 * Returns a list of course DTOs in the common ServiceResult envelope, and the list starts empty so
 * that callers can add to it directly.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class CourseListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public CourseListServiceResult()
        {
            // A result with no courses therefore sends an empty list rather than a missing one.
            Courses = new List<CourseDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<CourseDTO> Courses { get; set; }
    }
}
