/*
 * A device entity that adds an integer channel number.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IMobiHub : DomainLibrary.IEntity, INotifyPropertyChanged, IDeviceEntity
    {
        int Channel { get; set; }
    }
}
