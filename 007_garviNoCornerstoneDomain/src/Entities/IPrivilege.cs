/*
 * A named privilege entity; IRole holds a set of these.
 */
using System.ComponentModel;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IPrivilege : IEntity, INotifyPropertyChanged
    {
        string Name { get; set; }
    }
}
