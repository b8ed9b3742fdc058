/*
 * Adds a string power level to the shared device entity contract.
 */
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IMobiViewEntity :  DomainLibrary.IEntity, INotifyPropertyChanged, IDeviceEntity
    {
        string PowerLevel { get; set; }
    }
}
