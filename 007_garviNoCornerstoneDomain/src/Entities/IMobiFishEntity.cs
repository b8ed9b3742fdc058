/*
 * A device entity that adds a power level, held as a string.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IMobiFishEntity :  DomainLibrary.IEntity, INotifyPropertyChanged, IDeviceEntity
    {
        string PowerLevel { get; set; }
    }
}
