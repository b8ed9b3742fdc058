/*
 * Maps ICourseRecurrence entities to CourseRecurrenceDTO and back, first copying the shared fields
 * through EntityTranslator. The start and end times are TimeSpan values on the entity but strings
 * on the DTO, so they are turned into text going out and parsed coming in. The seven day flags are
 * copied one by one in both directions.
 */
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class CourseRecurrenceTranslator : EntityTranslator<garviNo.Cornerstone.Domain.Entities.ICourseRecurrence, garviNo.Cornerstone.Domain.Repositories.ICourseRecurrenceRepository, CourseRecurrenceDTO>, garviNo.Cornerstone.Services.ServiceModel.IEntityTranslator<garviNo.Cornerstone.Domain.Entities.ICourseRecurrence, CourseRecurrenceDTO>, garviNo.Cornerstone.Services.ServiceModel.ICourseRecurrenceTranslator
    {
        public CourseRecurrenceTranslator()
        {
            
        }

        protected override void AssignValuesFromEntity(ICourseRecurrence recurrence, CourseRecurrenceDTO dto)
        {
            base.AssignValuesFromEntity(recurrence, dto);
            // TimeSpan.ToString writes the constant format, so 8 hours 30 minutes becomes
            // "08:30:00", which TimeSpan.Parse reads back as the same value.
            dto.StartTime = recurrence.StartTime.ToString();
            dto.EndTime = recurrence.EndTime.ToString();
            dto.MeetsMonday = recurrence.MeetsMonday;
            dto.MeetsTuesday = recurrence.MeetsTuesday;
            dto.MeetsWednesday = recurrence.MeetsWednesday;
            dto.MeetsThursday = recurrence.MeetsThursday;
            dto.MeetsFriday = recurrence.MeetsFriday;
            dto.MeetsSaturday = recurrence.MeetsSaturday;
            dto.MeetsSunday = recurrence.MeetsSunday;
        }

        protected override void AssignValuesToEntity(CourseRecurrenceDTO dto, ICourseRecurrence recurrence)
        {
            base.AssignValuesToEntity(dto, recurrence);
            // Parsing throws if the string is null or not a valid time span, and then the entity
            // is only partly updated, because the base fields have already been assigned.
            recurrence.StartTime = TimeSpan.Parse(dto.StartTime);
            recurrence.EndTime = TimeSpan.Parse(dto.EndTime);
            // The day flags do not depend on each other, so any mix of days, including none, is
            // carried through unchanged.
            recurrence.MeetsMonday = dto.MeetsMonday;
            recurrence.MeetsTuesday = dto.MeetsTuesday;
            recurrence.MeetsWednesday = dto.MeetsWednesday;
            recurrence.MeetsThursday = dto.MeetsThursday;
            recurrence.MeetsFriday = dto.MeetsFriday;
            recurrence.MeetsSaturday = dto.MeetsSaturday;
            recurrence.MeetsSunday = dto.MeetsSunday;
        }
    }
}
