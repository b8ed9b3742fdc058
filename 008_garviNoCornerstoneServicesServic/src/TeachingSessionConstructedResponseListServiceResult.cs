/*
 * Service result wrapping a list of TeachingSessionConstructedResponseDTO entries on top of
 * whatever ServiceResult carries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class TeachingSessionConstructedResponseListServiceResult : ServiceResult
    {
        public TeachingSessionConstructedResponseListServiceResult() : base()
        {
			// Empty rather than null for results built in code. A deserialized result bypasses
			// this constructor and takes the list from its required element.
			TeachingSessionConstructedResponses = new List<TeachingSessionConstructedResponseDTO>();
        }

		[DataMember(IsRequired = true)]
		public List<TeachingSessionConstructedResponseDTO> TeachingSessionConstructedResponses { get; set; }
    }
}
