/*
 * Service result carrying the students of a teaching session as TeachingSessionStudentDTO entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class TeachingSessionStudentListServiceResult : ServiceResult
    {
        public TeachingSessionStudentListServiceResult() : base()
        {
			// Empty by default for results built in code, so callers can add entries without
			// checking for null.
			SessionStudents = new List<TeachingSessionStudentDTO>();
        }

		[DataMember(IsRequired = true)]
		public List<TeachingSessionStudentDTO> SessionStudents { get; set; }
    }
}
