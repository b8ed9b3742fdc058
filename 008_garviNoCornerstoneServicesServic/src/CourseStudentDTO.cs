/*
 * Links a student to a course together with a sticker id. Its XML namespace differs from the one
 * used by the other contracts here, and every member is optional.
 */
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class CourseStudentDTO : CornerstoneDTO, IDTO
    {
        public CourseStudentDTO()
        {
        }

        /// <summary>
        /// Being an int, it defaults to 0 when the element is missing from a message.
        /// </summary>
        [DataMember(IsRequired = false)]
        public int StickerId { get; set; }

        [DataMember(IsRequired = false)]
        public CourseDTO Course { get; set; }

        [DataMember(IsRequired = false)]
        public StudentDTO Student { get; set; }
    }
}
