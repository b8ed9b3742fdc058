/*
 * Service result for a student registration: the student data, whether it is valid, and error
 * messages per field in a string-keyed dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class StudentRegistrationServiceResult : ServiceResult
    {
        public StudentRegistrationServiceResult() : base()
        {
			// Non-null starting values for results built in code. Deserialized results skip the
			// constructor and rely on the required elements.
			Student = new StudentDTO();
			FieldValidationErrors = new Dictionary<string, string>();
        }

		[DataMember(IsRequired = true)]
		public StudentDTO Student { get; set; }

		[DataMember(IsRequired = true)]
		public bool IsValidStudent { get; set; }

		[DataMember(IsRequired = true)]
		public Dictionary<string, string> FieldValidationErrors { get; set; }
    }
}
