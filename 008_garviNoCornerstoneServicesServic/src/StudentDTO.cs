/*
 * Carries a student's names, including a second last name, plus the StudentId string, grade level,
 * active flag, partner id and icon URI. The constructor sets nothing, so strings are null until
 * assigned. StudentId is the key StudentTranslator uses to find the local student.
 */
using System.Runtime.Serialization;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class StudentDTO : CornerstoneDTO, IDTO
    {
        public StudentDTO()
        {
        }
        [DataMember(IsRequired = false)]
        public string FirstName { get; set; }
        [DataMember(IsRequired = false)]
        public string MiddleName { get; set; }
        [DataMember(IsRequired = false)]
        public string LastName { get; set; }
        [DataMember(IsRequired = false)]
        public string SecondLastName { get; set; }
        [DataMember(IsRequired = false)]
        public string StudentId { get; set; }
        [DataMember(IsRequired = false)]
        public string GradeLevel { get; set; }
        [DataMember(IsRequired = false)]
        public bool Active { get; set; }
        [DataMember(IsRequired = false)]
        public string PartnerId { get; set; }
        [DataMember(IsRequired = false)]
        public string StudentIconUri { get; set; }
    }
}
