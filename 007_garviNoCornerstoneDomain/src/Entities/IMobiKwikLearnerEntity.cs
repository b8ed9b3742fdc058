/*
 * A device entity that adds a power level kept as text, not a number.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IMobiKwikLearnerEntity : DomainLibrary.IEntity, INotifyPropertyChanged, IDeviceEntity
    {
        string PowerLevel { get; set; }
    }
}
