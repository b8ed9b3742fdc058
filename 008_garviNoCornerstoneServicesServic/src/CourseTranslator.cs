/*
 * Maps courses both ways between ICourse entities and CourseDTOs, on top of EntityTranslator's
 * identity and timestamp handling. On the way out, flags on the instance control whether the
 * upcoming and current recurrences and the students are included, and whether students go out as
 * full DTOs or as ids. On the way in, the scalar fields are copied, ids are expanded back into
 * reference-only student DTOs, and then the course's student and recurrence collections are
 * reconciled against the DTO's lists. Students and recurrences are delegated to their own
 * translators, which are resolved from ApplicationContainer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    public class CourseTranslator : EntityTranslator<ICourse, ICourseRepository, CourseDTO>, ICourseTranslator
    {
        /// <summary>
        /// Static, so it is shared by every CourseTranslator in the process. Only when it is true
        /// is IsStudentsPopulated copied from the DTO onto the entity.
        /// </summary>
        public static bool IsGuiLayer { get; set; }

        /// <summary>
        /// Each instance resolves its recurrence and course-student translators once, when its
        /// fields are initialized. The restore paths below resolve fresh ones on every call
        /// instead.
        /// </summary>
        private ICourseRecurrenceTranslator recurrenceTranslator = ApplicationContainer.Instance.ResolveConcrete<ICourseRecurrenceTranslator>();
        private ICourseStudentTranslator courseStudentTranslator = ApplicationContainer.Instance.ResolveConcrete<ICourseStudentTranslator>();
        
        /// <summary>
        /// Students are included by default. ReferenceOnly and IncludeUpcomingAndCurrentRecurrences
        /// start false.
        /// </summary>
        public CourseTranslator() : base()
        {
            IncludeCourseStudents = true;
        }

        public bool ReferenceOnly { get; set; }
        public bool IncludeUpcomingAndCurrentRecurrences { get; set; }
        public bool IncludeCourseStudents { get; set; }

        protected override void AssignValuesFromEntity(ICourse course, CourseDTO dto)
        {
            // The current session's LoadHeavyEntities decides whether students may be read at all.
            // If it is false, no student data is sent and the DTO's IsStudentsPopulated stays
            // false.
            var irps = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>();
            bool shouldUseHeavyEntities = irps.GetSession().LoadHeavyEntities;

            base.AssignValuesFromEntity(course, dto);
            dto.Id = course.Id;
            dto.Name = course.Name;
            dto.Abbreviation = course.Abbreviation;
            dto.Section = course.Section;
            dto.StartDate = course.StartDate;
            dto.EndDate = course.EndDate;
            dto.IsActive = course.IsActive;
            dto.Period = course.Period;
            dto.CourseId = course.CourseId;
            dto.PartnerId = course.PartnerId;
            dto.CourseIconUri = course.CourseIconUri;
            dto.PluginId = course.PluginId;

            // Opt-in. Each recurrence is copied only when it is non-null, so a missing one stays
            // null in the DTO.
            if (IncludeUpcomingAndCurrentRecurrences)
            {
                var upcomingRecurrence = course.UpcomingRecurrence;
                if (upcomingRecurrence != null)
                {
                    dto.UpcomingRecurrence = recurrenceTranslator.StoreEntity(upcomingRecurrence);
                }
                var currentRecurrence = course.CurrentRecurrence;
                if (currentRecurrence != null)
                {
                    dto.CurrentRecurrence = recurrenceTranslator.StoreEntity(currentRecurrence);
                }
            }

            if (IncludeCourseStudents)
            {
                // Both the heavy-entity session flag and the course's own IsStudentsPopulated must
                // be true. A course that passes this check with zero students still gets
                // IsStudentsPopulated = true, but its student lists stay null.
                if (shouldUseHeavyEntities && course.IsStudentsPopulated)
                {
                    foreach (ICourseStudent courseStudent in course.Students)
                    {
                        // ReferenceOnly sends only the ids, in CourseStudentIds. Otherwise each
                        // student is fully translated into Students. The two lists are never both
                        // filled in one call.
                        if (ReferenceOnly)
                        {
                            if (dto.CourseStudentIds == null)
                            {
                                dto.CourseStudentIds = new List<Guid>();
                            }
                            dto.CourseStudentIds.Add(courseStudent.Id);
                        }
                        else
                        {
                            if (dto.Students == null)
                            {
                                dto.Students = new List<CourseStudentDTO>();
                            }
                            CourseStudentDTO csdto = courseStudentTranslator.StoreEntity(courseStudent);
                            dto.Students.Add(csdto);
                        }
                    }
                    dto.IsStudentsPopulated = true;
                }
            }

            // Recurrences are always copied when the entity has them, whatever the flags say. A
            // fresh list is built, so the DTO ends up with one entry per recurrence.
            if (course.Recurrences != null)
            {
                dto.Recurrences = new List<CourseRecurrenceDTO>();
                foreach (ICourseRecurrence courseRecurrence in course.Recurrences)
                {
                    dto.Recurrences.Add(recurrenceTranslator.StoreEntity(courseRecurrence));
                }
            }
        }

        /// <summary>
        /// Copies the scalars first and then reconciles the students and the recurrences. Note that
        /// this method can rewrite dto.Students on the caller's own DTO object.
        /// </summary>
        protected override void AssignValuesToEntity(CourseDTO dto, ICourse course)
        {
            base.AssignValuesToEntity(dto, course);
            course.Name = dto.Name;
            course.Abbreviation = dto.Abbreviation;
            course.Section = dto.Section;
            course.StartDate = dto.StartDate;
            course.EndDate = dto.EndDate;
            course.IsActive = dto.IsActive;
            course.Period = dto.Period;
            course.CourseId = dto.CourseId;
            course.PartnerId = dto.PartnerId;
            course.CourseIconUri = dto.CourseIconUri;
            course.PluginId = dto.PluginId;

            if (IsGuiLayer)
            {
                course.IsStudentsPopulated = dto.IsStudentsPopulated;
            }

            // Rebuilds Students from the ids only when the DTO says its students are populated and
            // at least one id came in. Any existing entries in Students are discarded. Each new
            // entry is reference-only, so the student translator looks it up by Id without
            // overwriting its data.
            if (IncludeCourseStudents && dto.CourseStudentIds != null && dto.CourseStudentIds.Count > 0 && dto.IsStudentsPopulated)
            {
                if (dto.Students == null)
                {
                    dto.Students = new List<CourseStudentDTO>();
                }
                else
                    dto.Students.Clear();
                // build reference-only DTOs from the ids
                foreach (Guid id in dto.CourseStudentIds)
                {
                    CourseStudentDTO restoredDTO = new CourseStudentDTO();
                    restoredDTO.Id = id;
                    restoredDTO.IsReferenceOnly = true;
                    dto.Students.Add(restoredDTO);
                }
            }
            // Students are reconciled without forced removal, while recurrence reconciliation is
            // called with true.
            AssignStudentsToEntity(dto, course);
            AssignRecurrencesToEntity(dto, course, true);
        }

        /// <summary>
        /// Forwards with removeStudents false, so students missing from the DTO are kept during an
        /// external-system update.
        /// </summary>
        public void AssignStudentsToEntity(CourseDTO dto, ICourse course)

        {

            AssignStudentsToEntity(dto, course, false);

        }

        /// <summary>
        /// Reconciles course.Students with dto.Students by Id. Example: the course has A and B, and
        /// the DTO lists B plus a new entry with an empty Id. B is left alone, the new entry is
        /// added through AddStudent, and A is removed, unless an external update is in progress and
        /// removeStudents is false, in which case A stays.
        /// </summary>
        public void AssignStudentsToEntity(CourseDTO dto, ICourse course, bool removeStudents)

        {


            #region Students

            // With IsStudentsPopulated false the course's students are left untouched. With it
            // true and Students null, the empty list that replaces it means every existing student
            // is a removal candidate.
            if (dto.IsStudentsPopulated)
            {
                if (dto.Students == null)
                {
                    dto.Students = new List<CourseStudentDTO>();
                }
                // Snapshot of the current students keyed by Id. It is taken before any adds, so
                // students added in this pass are never considered for removal.
                Dictionary<Guid, ICourseStudent> csDict = new Dictionary<Guid, ICourseStudent>();
                List<Guid> foundIds = new List<Guid>();

                foreach (ICourseStudent courseStudent in course.Students)
                {
                    csDict[courseStudent.Id] = courseStudent;
                }

                foreach (CourseStudentDTO dtoCourseStudent in dto.Students)
                {
                    ICourseStudent translatedCourseStudent = ApplicationContainer.Instance.ResolveConcrete<ICourseStudentTranslator>().RestoreEntity(dtoCourseStudent);
                    // A new student (empty Id) goes through AddStudent, using only the restored
                    // Student and StickerId. A known Id that is not yet on the course has its
                    // restored entity added to the collection directly.
                    if (dtoCourseStudent.Id == Guid.Empty)
                    {
                        course.AddStudent(translatedCourseStudent.Student, translatedCourseStudent.StickerId);
                    }
                    else
                    {
                        if (!csDict.ContainsKey(dtoCourseStudent.Id))
                        {
                            course.Students.Add(translatedCourseStudent);
                        }
                    }
                    foundIds.Add(dtoCourseStudent.Id);
                }
                // Removal runs on normal edits. During an external-system update it runs only when
                // removeStudents is true, so that kind of update only adds students.
                if (!IsUpdatingFromExternalSystem || removeStudents)
                {
                    foreach (Guid csId in csDict.Keys)
                    {
                        if (!foundIds.Contains(csId))
                        {
                            course.RemoveStudent(csDict[csId]);
                        }
                    }
                }
            }
            #endregion
        }

        public void AssignRecurrencesToEntity(CourseDTO dto, ICourse course, bool removeCourses)
        {
            #region Recurrences
            // Null Recurrences means no change. Recurrences missing from the DTO are collected
            // first and removed afterwards, so the course's collection is not changed while it is
            // being enumerated.
            if (dto.Recurrences != null)
            {
                List<ICourseRecurrence> destroyers = new List<ICourseRecurrence>();
                foreach (ICourseRecurrence cr in course.Recurrences)
                {
                    bool found = false;
                    foreach (CourseRecurrenceDTO crdto in dto.Recurrences)
                    {
                        if (crdto.Id == cr.Id)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        destroyers.Add(cr);
                }

                foreach (ICourseRecurrence destroy in destroyers)
                {
                    course.RemoveRecurrence(destroy);
                }

                // Each DTO is restored, which creates, updates or loads the recurrence, and is
                // added only if that instance is not already in the course's collection. The check
                // relies on the collection's own Contains.
                foreach (CourseRecurrenceDTO recurrenceDTO in dto.Recurrences)
                {
                    ICourseRecurrence recurrence = ApplicationContainer.Instance.ResolveConcrete<ICourseRecurrenceTranslator>().RestoreEntity(recurrenceDTO);

                    if (!course.Recurrences.Contains(recurrence))
                        course.AddRecurrence(recurrence);
                }
            }
            #endregion
        }

        /// <summary>
        /// Linear scans by Id. Both helpers return false for an empty collection.
        /// </summary>
        private Boolean ContainsEntity(IEnumerable collection, Guid id)
        {
            Boolean contains = false;

            foreach (IEntity entity in collection)
            {
                if (id == entity.Id)
                {
                    contains = true;
                    break;
                }
            }

            return contains;
        }

        private Boolean ContainsDTO(IEnumerable collection, Guid id)
        {
            Boolean contains = false;

            foreach (IDTO dto in collection)
            {
                if (id == dto.Id)
                {
                    contains = true;
                    break;
                }
            }

            return contains;
        }

    }
}
