/*
 * A device entity that adds only an integer channel.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IPulseReceiver : DomainLibrary.IEntity, INotifyPropertyChanged, IDeviceEntity
    {
        int Channel { get; set; }
    }
}
