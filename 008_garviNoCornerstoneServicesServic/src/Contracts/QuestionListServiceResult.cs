/*
 * Returns a list of question DTOs in the common ServiceResult envelope, and the list starts empty
 * rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel.Contracts
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class QuestionListServiceResult : ServiceResult
    {
        public QuestionListServiceResult()
        {
            // The constructor only runs for objects built in code, so a deserialized result gets
            // its list from the message.
            Questions = new List<QuestionDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<QuestionDTO> Questions { get; set; }
    }
}
