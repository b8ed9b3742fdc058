/*
 * Data contract for a lesson screenshot: its position, three image identifiers and a screenshot
 * type. It is copied to and from the entity by LessonScreenshotTranslator.
 */
using System;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.example/starfish/starfishservicecore")]
    public class LessonScreenshotDTO : CornerstoneDTO, IDTO
    {     
        public LessonScreenshotDTO()
            : base()
        {
        }

        #region DataMember Properties
        /// <summary>
        /// Every member here is required, so a message missing any of them fails to deserialize
        /// rather than falling back to a default.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int Order { get; set; }

        [DataMember(IsRequired = true)]
        public Guid BackgroundImageId { get; set; }

        [DataMember(IsRequired = true)]
        public Guid FullImageId { get; set; }

        [DataMember(IsRequired = true)]
        public Guid ThumbImageId { get; set; }

        [DataMember(IsRequired = true)]
        public LessonScreenshotType ScreenshotType { get; set; }
        #endregion
    }
}
