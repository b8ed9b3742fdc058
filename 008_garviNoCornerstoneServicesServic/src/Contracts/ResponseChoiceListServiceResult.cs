/*
 * Returns a list of response-choice DTOs in the common ServiceResult envelope, and the list starts
 * out empty so it is never null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Contracts
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ResponseChoiceListServiceResult : ServiceResult
    {
        public ResponseChoiceListServiceResult()
        {
            // Callers building a result can add choices straight away without creating the list
            // first.
            ResponseChoices = new List<ResponseChoiceDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<ResponseChoiceDTO> ResponseChoices { get; set; }
    }
}
