/*
 * A teacher with name, email and TeacherId; FullName is read-only here, unlike the name parts.
 */
using garviNo.Cornerstone.DomainLibrary;
using System.ComponentModel;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ITeacher : IEntity, ICornerstoneEntity, INotifyPropertyChanged
    {
        string FullName { get; }

        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string TeacherId { get; set; }
    }
}
