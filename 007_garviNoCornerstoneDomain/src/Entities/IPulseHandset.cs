/*
 * A device entity with an integer channel and a string power level.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IPulseHandset : DomainLibrary.IEntity, INotifyPropertyChanged, IDeviceEntity
    {
        int Channel { get; set; }
        string PowerLevel { get; set; }
    }
}
