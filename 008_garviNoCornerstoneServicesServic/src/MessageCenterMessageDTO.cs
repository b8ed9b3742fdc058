/*
 * Serializable message-center entry carrying its type, an optional update version, an optional
 * expiry date and a flag marking it as new.
 */
using System;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
	[DataContract(Namespace = CornerstoneServices.StarfishServiceModelNamespace)]
    public class MessageCenterMessageDTO : CornerstoneDTO, IDTO
    {
        public MessageCenterMessageDTO() : base()
        {
        }

		[DataMember(IsRequired = true)]
		public MessageCenterMessageType MessageType { get; set; }

		[DataMember(IsRequired = false)]
		public string UpdateVersion { get; set; }

		/// <summary>
		/// DateTime is not nullable, so an absent element leaves DateTime.MinValue, and a missing
		/// expiry cannot be told apart from that value.
		/// </summary>
		[DataMember(IsRequired = false)]
		public DateTime ExpiryDate { get; set; }

		[DataMember(IsRequired = true)]
		public bool IsNew { get; set; }
    }
}
