/*
 * Links a student to a session with the device and pad used, the id and name entered for the
 * session, and per-student score totals.
 */
using System.ComponentModel;
using garviNo.Cornerstone.DomainLibrary;
using System.Collections.Generic;

namespace garviNo.Cornerstone.Domain.Entities
{
    public interface ITeachingSessionStudent : IEntity, INotifyPropertyChanged
    {
        IStudent Student { get; set; }
        string DeviceId { get; set; }
        int PadId { get; set; }
        string StudentIdInputForSession { get; set; }
        string SortableStudentIdInputForSession { get; }

        /// <summary>
        /// The score totals are settable and sit beside CalcAggregates(), which takes no arguments
        /// and returns nothing.
        /// </summary>
        double PercentCorrect { get; set; }
        int NumberCorrect { get; set; }
        int NumberIncorrect { get; set; }
        int NumberUnresponded { get; set; }
        bool HasAnyResponses { get; set; }

        ITeachingSession TeachingSession { get; set; }
        bool IsStudentAnonymous { get; }
        void CalcAggregates();

        string StudentNameForSession { get; set; }
        string DisplayStudentNameForSession { get; }

    }
}
