/*
 * Extends the teaching session response DTO with two Guids, an annotation metadata id and a full
 * image id, which stay Guid.Empty when not sent.
 */
using System;
using System.Runtime.Serialization;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/starfish/starfishservicecore")]
    public class TeachingSessionConstructedResponseDTO : TeachingSessionResponseDTO
    {
        public TeachingSessionConstructedResponseDTO()
            : base()
        { }
        [DataMember(IsRequired = false)]
        public Guid AnnotationMetaDataGuid { get; set; }

        [DataMember(IsRequired = false)]
        public Guid FullImageId { get; set; }

    }
}
