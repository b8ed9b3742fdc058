/*
 * A student with name parts, an id, a grade level, an active flag, a partner id and an icon URI.
 */
using System.ComponentModel;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IStudent : IEntity, INotifyPropertyChanged
    {
        string FirstName { get; set; }
        string MiddleName { get; set; }
        string LastName { get; set; }
        string SecondLastName { get; set; }
        /// <summary>
        /// FullName and SortableStudentId have no setters, so they come from the implementation,
        /// unlike the name parts and StudentId beside them.
        /// </summary>
        string FullName { get; }
        string StudentId { get; set; }
        string GradeLevel { get; set; }
        bool Active { get; set; }
        string SortableStudentId { get; }
        string PartnerId { get; set; }
        string StudentIconUri { get; set; }
    }
}
