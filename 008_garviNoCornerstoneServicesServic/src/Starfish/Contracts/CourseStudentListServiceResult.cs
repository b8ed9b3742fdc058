/*
 * Service reply carrying the students of a course on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish.Contracts
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class CourseStudentListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is never null even when the course has no
        /// students.
        /// </summary>
        public CourseStudentListServiceResult()
        {
            this.CourseStudents = new List<CourseStudentDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<CourseStudentDTO> CourseStudents { get; set; }
        #endregion
    }
}
