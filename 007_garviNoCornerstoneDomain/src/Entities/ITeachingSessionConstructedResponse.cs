using System;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A free-form response given as an image with annotation data.
    /// </summary>
    public interface ITeachingSessionConstructedResponse : DomainLibrary.IEntity, INotifyPropertyChanged, ITeachingSessionResponse
    {
        Guid AnnotationMetaDataGuid { get; set; }
        Guid FullImageId { get; set; }
    }
}
