/*
 * Carries teacher details: phone number and extension, a teacher type string, a FERPA compliance
 * flag, the teacher's courses as CourseDTOs, an active flag, an LMS identifier and a TeacherId
 * string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;


namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class TeacherDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Every member except TeacherId gets a default: empty strings, false flags and an empty
        /// course list. TeacherId stays null until assigned.
        /// </summary>
        public TeacherDTO()
        {
            PhoneNumber = string.Empty;
            PhoneExtension = string.Empty;
            TeacherType = string.Empty;
            FERPACompliant = false;
            Courses = new List<CourseDTO>();
            IsActive = false;
            LMSIdentifier = string.Empty;
        }
        [DataMember(IsRequired = false)]
        public string PhoneNumber { get; set; }
        [DataMember(IsRequired = false)]
        public string PhoneExtension { get; set; }
        [DataMember(IsRequired = false)]
        public string TeacherType { get; set; }
        [DataMember(IsRequired = false)]
        public bool FERPACompliant { get; set; }
        [DataMember(IsRequired = false)]
        public List<CourseDTO> Courses { get; set; }
        [DataMember(IsRequired = false)]
        public bool IsActive { get; set; }
        [DataMember(IsRequired = false)]
        public string LMSIdentifier { get; set; }
        [DataMember(IsRequired = false)]
        public string TeacherId { get; set; }
    }
}
