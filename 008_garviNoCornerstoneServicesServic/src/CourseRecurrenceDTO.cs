using System;
using System.Runtime.Serialization;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// Describes when a course meets: a start and end time of day plus one flag per weekday.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class CourseRecurrenceDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CourseRecurrenceDTO"/> class.
        /// </summary>
        public CourseRecurrenceDTO()
        {
            // Times travel as strings; midnight formats as "00:00:00", which TimeSpan.Parse in the
            // translator reads back.
            StartTime = new TimeSpan(0, 0, 0).ToString();
            EndTime = new TimeSpan(0, 0, 0).ToString();
            // All days start false, so a new recurrence meets on no day until flags are set.
            MeetsSunday = false;
            MeetsMonday = false;
            MeetsTuesday = false;
            MeetsWednesday = false;
            MeetsThursday = false;
            MeetsFriday = false;
            MeetsSaturday = false;
        }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>The start time.</value>
        [DataMember(IsRequired = false)]
        public string StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        /// <value>The end time.</value>
        [DataMember(IsRequired = false)]
        public string EndTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on sunday].
        /// </summary>
        /// <value><c>true</c> if [occurs on sunday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsSunday { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on monday].
        /// </summary>
        /// <value><c>true</c> if [occurs on monday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsMonday { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on tuesday].
        /// </summary>
        /// <value><c>true</c> if [occurs on tuesday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsTuesday { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on wednesday].
        /// </summary>
        /// <value><c>true</c> if [occurs on wednesday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsWednesday { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on thursday].
        /// </summary>
        /// <value><c>true</c> if [occurs on thursday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsThursday { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on friday].
        /// </summary>
        /// <value><c>true</c> if [occurs on friday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsFriday { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [occurs on saturday].
        /// </summary>
        /// <value><c>true</c> if [occurs on saturday]; otherwise, <c>false</c>.</value>
        [DataMember(IsRequired = false)]
        public bool MeetsSaturday { get; set; }
    }
}
