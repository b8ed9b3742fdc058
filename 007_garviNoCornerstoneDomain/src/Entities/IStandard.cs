/*
 * Describes one standards node: numeric and string ids, flags, its source state, document,
 * subject, year and grade, and its level and text.
 */
using System.ComponentModel;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface IStandard : IEntity, INotifyPropertyChanged
    {
        uint SimpleId { get; set; }

        bool IsStandard { get; set; }
        bool IsOfInterest { get; set; }
        bool IsActive { get; set; }
        string NodeLabel { get; set; }

        string State { get; set; }
        string Document { get; set; }
        string Subject { get; set; }
        string Year { get; set; }
        string Grade { get; set; }

        int Level { get; set; }
        string Label { get; set; }
        string Number { get; set; }
        string Title { get; set; }
        string Description { get; set; }
        /// <summary>
        /// A string, while Level is an int; the parent is referenced by id here, not by an
        /// IStandard object.
        /// </summary>
        string LevelParentId { get; set; }

        string ABId { get; set; }
    }
}
