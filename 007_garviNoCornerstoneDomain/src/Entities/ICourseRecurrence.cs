using System;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// One weekly meeting pattern of a course, with a start and end time of day and a flag for each
    /// weekday.
    /// </summary>
    public interface ICourseRecurrence : IEntity, ICornerstoneEntity
    {
        /// <summary>
        /// Gets/sets a reference to the course to which the recurrence belongs
        /// </summary>
        ICourse Course { get; set; }
        /// <summary>
        /// Gets/sets the start time of the course recurrence
        /// </summary>
        TimeSpan StartTime { get; set; }
        /// <summary>
        /// Gets/sets the end time of the course recurrence
        /// </summary>
        TimeSpan EndTime { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Sunday
        /// </summary>
        bool MeetsSunday { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Monday
        /// </summary>
        bool MeetsMonday { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Tuesday
        /// </summary>
        bool MeetsTuesday { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Wednesday
        /// </summary>
        bool MeetsWednesday { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Thursday
        /// </summary>
        bool MeetsThursday { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Friday
        /// </summary>
        bool MeetsFriday { get; set; }
        /// <summary>
        /// Gets/sets if the course recurrence meets on Saturday
        /// </summary>
        bool MeetsSaturday { get; set; }
        /// <summary>
        /// Gets whether the recurrence meets on the given day of week
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        bool MeetsOnDayOfWeek(DayOfWeek d);
        /// <summary>
        /// Gets the next start time.
        /// 
        /// NextStartTime is calculating to the nearest minute, e.g. 2:00:33pm would show up as 2:00pm not 2:01pm.
        /// </summary>
        DateTime NextStartTime { get; }

    }
}
