/*
 * Service reply carrying message center messages, typed from the Starfish namespace, on top of the
 * ServiceResult members.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/cornerstone/servicemodel")]
    public class MessageCenterMessageListServiceResult : ServiceResult
    {
        #region Public Constructors
        /// <summary>
        /// The list starts empty, so the required member is present even when there are no messages
        /// to return.
        /// </summary>
        public MessageCenterMessageListServiceResult()
        {
            this.MessageCenterMessages = new List<MessageCenterMessageDTO>();
        }
        #endregion

        #region DataMember Properties
        [DataMember(IsRequired = true)]
        public List<MessageCenterMessageDTO> MessageCenterMessages { get; set; }
        #endregion
     }
}
