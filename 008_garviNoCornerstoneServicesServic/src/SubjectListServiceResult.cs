/*
 * Service result wrapping a list of SubjectDTO. The list starts empty when built in code, but
 * deserialization skips the constructor, so the list comes from its required element.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class SubjectListServiceResult : ServiceResult
    {
        public SubjectListServiceResult() : base()
        {
			Subjects = new List<SubjectDTO>();
        }

		[DataMember(IsRequired = true)]
		public List<SubjectDTO> Subjects { get; set; }
    }
}
