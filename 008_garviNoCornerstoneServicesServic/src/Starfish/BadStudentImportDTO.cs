/*
 * Serializable record of one student row from an import: name parts, student id and grade level as
 * text, an error message, and a flag saying whether the student was imported.
 */
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel.Starfish
{
	[DataContract(Namespace = CornerstoneServices.StarfishServiceModelNamespace)]
    public class BadStudentImportDTO : CornerstoneDTO, IDTO
    {
        public BadStudentImportDTO() : base()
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

		/// <summary>
		/// Free text only. Nothing in this type ties it to IsStudentImported, so a row can carry
		/// both an error and a true flag.
		/// </summary>
		[DataMember(IsRequired = false)]
		public string ImportError { get; set; }

		[DataMember(IsRequired = false)]
		public bool IsStudentImported { get; set; }
    }
}
