/*
 * Service reply carrying a list of answer keys on top of the ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class AnswerKeyListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// Starts with an empty list, so a reply with no keys still serializes the required member.
        /// </summary>
        public AnswerKeyListServiceResult()
        {
            this.AnswerKeys = new List<AnswerKeyDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<AnswerKeyDTO> AnswerKeys { get; set; }
        #endregion
    }
}
