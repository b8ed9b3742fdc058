/*
 * Service result wrapping a list of TeachingSessionDTO. The list starts empty when built in code,
 * while deserialization skips constructors and needs the element to be present.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class TeachingSessionListServiceResult : ServiceResult
    {
        public TeachingSessionListServiceResult() : base()
        {
			TeachingSessions = new List<TeachingSessionDTO>();
        }

		[DataMember(IsRequired = true)]
		public List<TeachingSessionDTO> TeachingSessions { get; set; }
    }
}
