using System;
using System.Linq;
using System.Collections.Generic;


using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Represents a persisted Course entity.
    /// </summary>
    public class Course : CornerstoneEntity, ICourse
    {
        /// <summary>
        /// Offset, in minutes, from now to consider as an 'upcoming class'.
        /// </summary>
        private const int UpcomingClassThresholdMinutes = 10;

        public const int MAX_COURSE_NAME_LENGTH = 25;
        public const int MAX_TEACHER_NAME_LENGTH = 40;

        private bool isActive;
        private string name;
        private string courseId;
        private string abbreviation;

        private string period;
        private string section;
        private DateTime startDate;
        private DateTime endDate;
        private string partnerId;
        private string courseIconUri;
        private Guid pluginId;

        /// <summary>
        /// Instantiates a new instance of Course.
        /// </summary>
        public Course()
        {
            // Both collections start empty and non-null, so the membership and schedule members
            // can iterate them without null checks.
            this.Students = new HashSet<ICourseStudent>();
            this.Recurrences = new HashSet<ICourseRecurrence>();

            this.isActive = false;
            // A freshly built course counts its Students as loaded, since the set is complete
            // while empty.
            this.IsStudentsPopulated = true;
        }

        /// <summary>
        /// Initializes the new instance.
        /// </summary>
        public override void InitializeNewInstance()
        {
            base.InitializeNewInstance();

            // Every new course gets an eight-character CourseId; CourseIdUniqueRule checks it
            // against stored courses on validation.
            this.CourseId = GenerateCourseIdentifier();
        }

        /// <summary>
        /// Gets or sets the active status of the course.
        /// </summary>
        public virtual bool IsActive
        {
            get { return this.isActive; }
            set { SetProperty<bool>("IsActive", ref this.isActive, value); }
        }

        /// <summary>
        /// Gets or sets the plugin id that engages the course.
        /// </summary>
        public virtual Guid PluginId
        {
            get { return this.pluginId; }
            set { SetProperty<Guid>("PluginId", ref this.pluginId, value); }
        }

        /// <summary>
        /// Gets or sets the name of the course.
        /// </summary>
        /// <value>The name.</value>
        public virtual string Name
        {
            get { return name; }
            set { SetProperty<string>("Name", ref name, value); }
        }

        /// <summary>
        /// Gets or sets the abbreviation of the course.
        /// </summary>
        /// <value>The abbreviation.</value>
        public virtual string Abbreviation
        {
            get { return this.abbreviation; }
            set { SetProperty<string>("Abbreviation", ref this.abbreviation, value); }
        }
	     
        /// <summary>
        /// Gets or sets the unique, displayable, custom ID of the course.
        /// </summary>
        public virtual string CourseId
        {
            get { return this.courseId; }
            set { SetProperty<string>("CourseId", ref this.courseId, value); }
        }

        /// <summary>
        /// Gets or sets the period of the course.
        /// </summary>
        public virtual string Period
        {
            get { return this.period; }
            set { SetProperty<string>("Period", ref this.period, value); }
        }

        /// <summary>
        /// URI to this courses icon
        /// </summary>
        public virtual string CourseIconUri
        {
            get { return this.courseIconUri; }
            set { SetProperty<string>("CourseIconUri", ref this.courseIconUri, value); }
        }

        /// <summary>
        /// Gets or sets the section.
        /// </summary>
        /// <value>The section.</value>
        public virtual string Section
        {
            get { return this.section; }
            set { SetProperty<string>("Section", ref this.section, value); }
        }

        /// <summary>
        /// Gets or sets the start date of the Course.
        /// </summary>
        /// <value>The start date.</value>
        public virtual DateTime StartDate
        {
            get { return this.startDate; }
            set { SetProperty<DateTime>("StartDate", ref this.startDate, value); }
        }

        /// <summary>
        /// Gets or sets the end date of the Course.
        /// </summary>
        /// <value>The end date.</value>
        public virtual DateTime EndDate
        {
            get { return this.endDate; }
            set { SetProperty<DateTime>("EndDate", ref this.endDate, value); }
        }

        /// <summary>
        /// Gets or sets the students.
        /// </summary>
        /// <value>The students.</value>
        public virtual ICollection<ICourseStudent> Students { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Students collection has been loaded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [students loaded]; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsStudentsPopulated { get; set; }

        /// <summary>
        /// Adds a student to the course
        /// </summary>
        /// <param name="student">The student.</param>
        public virtual void AddStudent(IStudent student, int stickerId)
        {
            // Adding a student already enrolled, compared by Id, does nothing, so the sticker id
            // of the existing enrollment is kept.
            if (!this.IsStudentInCourse(student))
            {
                ICourseStudent courseStudent = ApplicationContainer.Instance.ResolveConcrete<ICourseStudentRepository>().Create();
                courseStudent.Course = this;
                courseStudent.Student = student;
                courseStudent.StickerId = stickerId;

                // The link record is saved through the repository before it joins the in-memory
                // set.
                ApplicationContainer.Instance.ResolveConcrete<ICourseStudentRepository>().Save(courseStudent);
                this.Students.Add(courseStudent);
            }
        }

        /// <summary>
        /// Removes the student.
        /// </summary>
        /// <param name="student">The student.</param>
        public virtual void RemoveStudent(IStudent student)
        {
            ICourseStudent studentToRemove = null;

            foreach (ICourseStudent courseStudent in this.Students)
            {
                // Matching here is by Id, like IsStudentInCourse, so a separately loaded copy of
                // the same student is removed too.
                if (student != null && courseStudent.Student.Id == student.Id)
                {
                    studentToRemove = courseStudent;
                    break;
                }
            }

            if (studentToRemove != null)
            {
                this.Students.Remove(studentToRemove);
            }
        }

        /// <summary>
        /// Removes the specified course student.
        /// </summary>
        /// <param name="courseStudent">The course student.</param>
        public virtual void RemoveStudent(ICourseStudent courseStudent)
        {
            if (this.Students.Contains(courseStudent))
            {
                this.Students.Remove(courseStudent);
            }
        }

        /// <summary>
        /// Determines whether [is student in course] [the specified student].
        /// </summary>
        /// <param name="student">The student.</param>
        /// <returns>
        /// 	<c>true</c> if [is student in course] [the specified student]; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsStudentInCourse(IStudent student)
        {
            bool result = false;

            if (student != null)
            {
                foreach (ICourseStudent courseStudent in this.Students)
                {
                    // Comparing Ids rather than references makes a separately loaded instance of
                    // the same student count as enrolled. A null student always yields false.
                    if (courseStudent.Student.Id == student.Id)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Generates a unique course identifier.
        /// </summary>
        /// <remarks>
        /// Unique course identifiers are created using the first section of GUIDs.
        /// </remarks>
        public virtual string GenerateCourseIdentifier()
        {
            // 0x08 is 8: the first hyphen-free group of the GUID's text form, e.g. "3f2a9c1b".
            // Keeping only 32 bits makes collisions possible, and the uniqueness rule is what
            // detects them.
            return Guid.NewGuid().ToString().Substring(0, 0x08);
        }

        public virtual string PartnerId
        {
            get { return this.partnerId; }
            set { SetProperty<string>("PartnerId", ref this.partnerId, value); }
        }

        #region reccurence properties

        /// <summary>
        /// Adds a course recurrence.
        /// </summary>
        /// <param name="reccurence">The recurrence.</param>
        public virtual void AddRecurrence(ICourseRecurrence reccurence)
        {
            // Both sides of the link are set so the recurrence points back at this course.
            this.Recurrences.Add(reccurence);
            reccurence.Course = this;
        }

        /// <summary>
        /// Removes the recurrence.
        /// </summary>
        /// <param name="recurrence">The recurrence.</param>
        public virtual void RemoveRecurrence(ICourseRecurrence recurrence)
        {
            // A recurrence not in this course is left alone, so its Course link is not cleared.
            if (this.Recurrences.Contains(recurrence))
            {
                this.Recurrences.Remove(recurrence);
                recurrence.Course = null;
            }
        }

        /// <summary>
        /// Gets or sets the list of recurrences.
        /// </summary>
        public virtual ICollection<ICourseRecurrence> Recurrences { get; set; }

        /// <summary>
        /// Gets the the current recurrence.
        /// </summary>
        public virtual ICourseRecurrence CurrentRecurrence
        {
            get
            {
                ICourseRecurrence result = null;

                // Local time is used for the date range, the time of day and the weekday alike;
                // the time of day drops milliseconds.
                DateTime now = DateTime.Now;
                TimeSpan nowAsTimeSpan = new TimeSpan(now.Hour, now.Minute, now.Second);
                // Bounds are inclusive. If EndDate carries a midnight time, the course stops
                // counting as in session at the start of its last day.
                if (startDate <= now && endDate >= now)
                {
                    foreach (ICourseRecurrence recurrence in this.Recurrences)
                    {
                        // Start and end times are inclusive, and the first matching recurrence
                        // wins if several overlap.
                        if (this.CourseMeetsToday(recurrence) && recurrence.StartTime <= nowAsTimeSpan && recurrence.EndTime >= nowAsTimeSpan)
                        {
                            result = recurrence;
                            break;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets if the course has an upcoming meeting.
        /// </summary>
        public virtual ICourseRecurrence UpcomingRecurrence
        {
            get
            {
                ICourseRecurrence result = null;

                DateTime now = DateTime.Now;
                TimeSpan nowAsTimeSpan = new TimeSpan(now.Hour, now.Minute, now.Second);
                
                // The same inclusive course date range as CurrentRecurrence applies.
                if (startDate <= now && endDate >= now)
                {
                    foreach (ICourseRecurrence recurrence in this.Recurrences)
                    {
                        // A recurrence is upcoming if it starts today between now and ten minutes
                        // ahead, inclusive; at 09:52 a 10:02 start qualifies and 10:03 does not.
                        // The window does not wrap past midnight.
                        if (this.CourseMeetsToday(recurrence) &&
                            recurrence.StartTime >= nowAsTimeSpan &&
                            recurrence.StartTime <= nowAsTimeSpan.Add(new TimeSpan(0, UpcomingClassThresholdMinutes, 0))
                            )
                        {
                            // Among several candidates the earliest start is kept.
                            if (result == null || recurrence.StartTime < result.StartTime)
                            {
                                result = recurrence;
                            }
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Gets the next time at which this course will meet, from now.  If there are no upcoming meetings, 
        /// 1 year of days is added to the current time and returned.
        /// </summary>
        public virtual DateTime NextStartTime
        {
            get
            {
                // With nothing within the next ten minutes, the result is a fixed placeholder 365
                // days ahead rather than the real next meeting.
                DateTime result = DateTime.Now.Add(new TimeSpan(365, 0, 0, 0));

                // UpcomingRecurrence is evaluated again here, so the clock may move between the
                // check and the read.
                if (UpcomingRecurrence != null)
                {
                    result = UpcomingRecurrence.NextStartTime;
                }

                return result;
            }
        }

        /// <summary>
        /// Gets any recurrence for this course, regardless of whether the course is in session or not.
        /// If the course has any meetings, the first will be returned.  If the course has no meetings, 
        /// the return is null.
        /// </summary>
        public virtual ICourseRecurrence AnyRecurrence
        {
            get
            {
                ICourseRecurrence result = null;

                // The order of the set decides which recurrence is first, so the choice is not
                // stable.
                foreach (ICourseRecurrence recurrence in this.Recurrences)
                {
                    result = recurrence;
                    break;
                }

                return result;
            }
        }
        #endregion

        #region utility methods

        /// <summary>
        /// Determines whether [the specified course recurrence] [meets today].
        /// </summary>
        /// <param name="courseRecurrence">The course recurrence.</param>
        /// <returns>
        /// 	<c>true</c> if the course meets today; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool CourseMeetsToday(ICourseRecurrence courseRecurrence)
        {
            // The switch covers all seven days; the default and the fall-through return are
            // reached only when the matching day flag is false.
            switch (DateTime.Now.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    if (courseRecurrence.MeetsSunday)
                    {
                        return true;
                    }
                    break;
                case DayOfWeek.Monday:
                    if (courseRecurrence.MeetsMonday)
                    {
                        return true;
                    }
                    break;
                case DayOfWeek.Tuesday:
                    if (courseRecurrence.MeetsTuesday)
                    {
                        return true;
                    }
                    break;
                case DayOfWeek.Wednesday:
                    if (courseRecurrence.MeetsWednesday)
                    {
                        return true;
                    }
                    break;
                case DayOfWeek.Thursday:
                    if (courseRecurrence.MeetsThursday)
                    {
                        return true;
                    }
                    break;
                case DayOfWeek.Friday:
                    if (courseRecurrence.MeetsFriday)
                    {
                        return true;
                    }
                    break;
                case DayOfWeek.Saturday:
                    if (courseRecurrence.MeetsSaturday)
                    {
                        return true;
                    }
                    break;
                default:
                    return false;
            }

            return false;
        }
        #endregion

        #region validation

        /// <summary>
        /// Gets an EntityValidator instance for the current entity.
        /// </summary>
        /// <returns>An EntityValidator instance.</returns>
        protected override IEntityValidator GetEntityValidator()
        {
            return Course.Rules.Instance;
        }

        /// <summary>
        /// Writes the course name as a string
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// Rules class that provides validation rules for the entity to which it is applied.
        /// </summary>
        protected class Rules : EntityValidator
        {
            /// <summary>
            /// One shared, stateless instance serves every course.
            /// </summary>
            private static readonly Rules instance = new Rules();

            private Rules() { }
            public static Rules Instance { get { return instance; } }


            public override Dictionary<string, IValidationRuleSet> GetPropertyRules()
            {
                return new Dictionary<string, IValidationRuleSet>
                           {
                               {
                                   "Name",
                                   base.CreateValidationRuleSet<ICourse>(
                                       GetStringRequiredRule<ICourse>("Name",
                                            DomainStrings.CourseEntityValidationRuleNameRequired),
                                       GetPropertyLengthRule<ICourse>("Name", 1, MAX_COURSE_NAME_LENGTH,
                                            DomainStrings.CourseEntityValidationRuleNameLength)

                                   )
                                   },

                                {
                                   "CourseId",
                                   base.CreateValidationRuleSet<ICourse>(
                                      GetStringRequiredRule<ICourse>("CourseId",
                                         DomainStrings.CourseEntityValidationRuleCourseIdRequired),
                                      CourseIdUniqueRule
                                      )
                               }
                           };
            }

            public override IValidationRuleSet GetSaveRules()
            {
                return base.CreateValidationRuleSet<ICourse>(
                   ValidateCourseDates);
            }

            public static IValidationRule<ICourse> CourseIdUniqueRule
            {
                get
                {
                    return new ValidationRule<ICourse>("CourseIdUniqueRule",
                                            DomainStrings.CourseEntityValidationRuleCourseIdUnique,
                                            delegate(ICourse course)
                                            {
                                                bool result = true;

                                                // On the client the uniqueness check is skipped and
                                                // always passes; only the server side queries
                                                // existing courses.
                                                if (!ApplicationContainer.Instance.IsClient)
                                                {
                                                    foreach (ICourse existingCourse in ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().GetByProperty("CourseId", course.CourseId))
                                                    {
                                                        // A match with the course's own Id is ignored so
                                                        // re-saving an existing course does not fail.
                                                        if (existingCourse.Id != course.Id)
                                                        {
                                                            // In Headless mode a duplicate throws immediately
                                                            // instead of returning false as a rule failure.
                                                            if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                                            {
                                                                throw new ValidationException(DomainStrings.CourseEntityValidationRuleCourseIdUnique);
                                                            }
                                                            else
                                                            {
                                                                result = false;
                                                            }
                                                        }
                                                    }
                                                }

                                                return result;
                                            });
                }
            }

            public static IValidationRule<ICourse> ValidateCourseDates
            {
                get
                {
                    return new ValidationRule<ICourse>("StartDate",
                                                DomainStrings.CourseEntityValidationRuleEndDateCannotBeBeforeStartDate,
                                                delegate(ICourse course)
                                                {
                                                    bool result = false;

                                                    // Equal start and end dates are allowed. Empty
                                                    // messages are added on success, apparently to clear
                                                    // earlier date errors on both fields.
                                                    if (course != null && course.StartDate <= course.EndDate)
                                                    {
                                                        course.AddError("StartDate", string.Empty);
                                                        course.AddError("EndDate", string.Empty);
                                                        result = true;
                                                    }
                                                    else
                                                    {
                                                        // The null check sits only in the success branch; a
                                                        // null course reaches this branch and would fail on
                                                        // AddError.
                                                        course.AddError("StartDate", DomainStrings.CourseEntityValidationRuleEndDateCannotBeBeforeStartDate);
                                                        course.AddError("EndDate", DomainStrings.CourseEntityValidationRuleEndDateCannotBeBeforeStartDate);

                                                        if (Entity.CurrentDataEntryMode == DataEntryMode.Headless)
                                                        {
                                                            // Batch mode throws ArgumentException here, unlike
                                                            // the ValidationException thrown by the CourseId
                                                            // rule.
                                                            throw new ArgumentException(DomainStrings.CourseEntityValidationRuleEndDateCannotBeBeforeStartDate);
                                                        }
                                                    }

                                                    return result;
                                                });
                }
            }
        }
        #endregion
    }
}
