/*
 * Carries a course across the service boundary: its scalar fields, its students (as full DTOs or
 * as bare ids), its recurrences and the upcoming and current recurrence. CourseTranslator fills it
 * from an ICourse and writes it back to one. Identity and timestamps come from CornerstoneDTO.
 * Which student and recurrence members are set depends on that translator's flags, so a receiver
 * has to check for null lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class CourseDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// Strings start empty and both dates start at DefaultDate (1 Jan 1900), so a default
        /// course never carries a null string or a DateTime.MinValue date. Students, Recurrences
        /// and CourseStudentIds are left null, and PartnerId and CourseIconUri stay null too.
        /// </summary>
        public CourseDTO()
        {
            Name = string.Empty;
            Abbreviation = string.Empty;
            Section = string.Empty;
            StartDate = DefaultDate;
            EndDate = DefaultDate;
            IsActive = false;
            Period = string.Empty;
            CourseId = string.Empty;
        }

        [DataMember(IsRequired = false)]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        public string Abbreviation { get; set; }

        /// <summary>
        /// Null unless CourseTranslator copied full student DTOs. When it sends ids only, they go
        /// to CourseStudentIds instead.
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<CourseStudentDTO> Students { get; set; }

        [DataMember(IsRequired = false)]
        public string Section { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime StartDate { get; set; }

        [DataMember(IsRequired = false)]
        public DateTime EndDate { get; set; }

        /// <summary>
        /// When this is null, writing back to an entity leaves the course's recurrences alone. An
        /// empty list removes every recurrence.
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<CourseRecurrenceDTO> Recurrences { get; set; }

        [DataMember(IsRequired = false)]
        public CourseRecurrenceDTO UpcomingRecurrence { get; set; }

        [DataMember(IsRequired = false)]
        public CourseRecurrenceDTO CurrentRecurrence { get; set; }

        [DataMember(IsRequired = false)]
        public String CourseId { get; set; }

        [DataMember(IsRequired = false)]
        public Boolean IsActive { get; set; }

        [DataMember(IsRequired = false)]
        public string Period { get; set; }

        /// <summary>
        /// Filled only when the translator runs with ReferenceOnly set. On the way back, these ids
        /// are turned into reference-only entries in Students, but only if IsStudentsPopulated is
        /// also true.
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<Guid> CourseStudentIds { get; set; }

        /// <summary>
        /// Indicates that this Master Course originated from a partner system.  In this case, this Id corresponds
        ///     to the Id that the partner system assigned to the Course
        /// </summary>
        [DataMember(IsRequired = false)]
        public String PartnerId { get; set; }

        /// <summary>
        /// Indicates whether the DTO courses has the students translated or not.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsStudentsPopulated { get; set; }

        [DataMember(IsRequired = false)]
        public string CourseIconUri { get; set; }

        [DataMember(IsRequired = false)]
        public Guid PluginId { get; set; }
    }
}
