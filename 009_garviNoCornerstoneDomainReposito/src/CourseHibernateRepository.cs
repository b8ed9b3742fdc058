using System;
using System.Collections;
using System.Collections.Generic;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Configuration;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Repository for courses; the base criteria eagerly joins Recurrences, so every query built
    /// from CreateCriteria returns one row per course and recurrence unless a distinct transformer
    /// is applied.
    /// </summary>
    public class CourseHibernateRepository : CornerstoneHibernateRepository<ICourse>, ICourseRepository
    {
        private object lockObject = new object();

        public CourseHibernateRepository()
            : base()
        {

        }

        protected override ICriteria CreateCriteria()
        {
            ICriteria criteria = base.CreateCriteria();
            // Joined fetch loads a course's recurrences with the course, so checks like
            // CurrentRecurrence do not trigger a lazy load per course.
            criteria.SetFetchMode("Recurrences", FetchMode.Join);

            return criteria;
        }

        public override IEnumerable<ICourse> GetAll()
        {
            // Validation mode is held until the caller finishes enumerating, because the finally
            // only runs when the iterator ends or is disposed.
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                // The distinct transformer folds the duplicate root rows produced by the joined
                // Recurrences (and Students) fetches back into one Course each.
                ICriteria criteria = CreateCriteria().SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                DecorateCriteria(criteria);

                IList<Course> courses = criteria.List<Course>();
                foreach (Course course in courses)
                    yield return course;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public IEnumerable<ICourse> GetAllCoursesForStudent(IStudent student)
        {
            // The good news is that the query we have to use should ensure we
            // don't send back any unpublished courses.
            var courses = CreateCriteria().SetResultTransformer(new DistinctRootEntityResultTransformer()).List<Course>();
            // Membership is tested in memory after loading every course the criteria returns, so
            // cost grows with the total number of courses.
            foreach (Course course in courses)
            {
                if (course.IsStudentInCourse(student))
                    yield return course;
            }
        }

        public void GetAllCoursesForStudentAsync(IStudent student, RepositoryResultHandler<IEnumerable<ICourse>> resultHandler)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ICourse> GetAllCoursesForTeacher(ITeacher teacher)
        {
            // For teachers, we want to bypass the criteria for the
            // courseview table... so we have to do things directly here.
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            // A plain session criteria skips the overridden CreateCriteria and DecorateCriteria,
            // so no recurrence or student fetch joins are added here.
            ICriteria criteria = session.CreateCriteria(typeof(Course)).Add(
                Restrictions.Eq("Teacher", teacher));

            foreach (Course course in criteria.List<Course>())
                yield return course;
        }

        public ICourse GetCourseByCourseIdentifier(string courseIdentifier)
        {
            // Not GetByUniqueProperty: its one-row limit would cut the joined Recurrences to one.
            return GetByProperty("CourseId", courseIdentifier).FirstOrDefault();
        }

        public bool IsStudentInAnyCourses(IStudent student)
        {
            // The join through Students returns a row per matching course; only whether the list
            // is empty matters.
            var courses = CreateCriteria().CreateCriteria("Students").Add(Restrictions.Eq("Id", student.Id)).List<Course>();
            return courses.Count > 0;
        }

        public IEnumerable<ICourse> GetAllUnregisteredCoursesForStudent(IStudent student)
        {
            // Loads every course and yields those the student is not in; with no courses it yields
            // nothing.
            var courses = CreateCriteria().SetResultTransformer(new DistinctRootEntityResultTransformer()).List<Course>();
            foreach (Course course in courses)
            {
                if (!course.IsStudentInCourse(student))
                    yield return course;
            }
        }

        protected override void DecorateCriteria(ICriteria criteria)
        {
            // Students are only joined when the current persistence session asks for heavy
            // entities, and the distinct transformer is then needed because that join multiplies
            // rows per student.
            if (ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession().LoadHeavyEntities)
            {
                criteria.SetFetchMode("Students", FetchMode.Join);
                criteria.SetResultTransformer(new DistinctRootEntityResultTransformer());
            }
        }

        public IEnumerable<ICourse> GetFilteredCoursesForStudent(IStudent student, ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                ICriteria criteria = CreateCriteria().SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());
                
                // A null or empty sort list is replaced by newest CreatedTime first, so results
                // always have an order; the caller's list is not modified.
                if (sorts == null || sorts.Count == 0)
                {
                    // If there's no sort specified, default to created time.
                    sorts = new List<ISortOrder>();
                    SortOrder sort = new SortOrder();
                    sort.SortPropertyName = "CreatedTime";
                    sort.IsAscending = false;
                    sorts.Add(sort);
                }
                
                ApplyFilterAndSort(criteria, filters, sorts);

                // Decoration runs after filters and sorts so the fetch mode and distinct
                // transformer apply to the final criteria.
                DecorateCriteria(criteria);

                // Do not use Entity.BeginQueryMode above, because all we're
                // doing here is filtering. We will allow NHibernate to update
                // pending entities.

                var courses = criteria.List<Course>();
                foreach (Course course in courses)
                {
                    // We can't filter for student in the nhibernate statement,
                    // so we have to do it here.
                    if (course.IsStudentInCourse(student))
                        yield return course;
                }
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }
        
        /// <summary>
        /// Static, so the map is shared by every instance, yet the lock object is per instance; two
        /// instances can build it concurrently.
        /// </summary>
        private static Dictionary<string, List<string>> associations;

        public override Dictionary<string, List<string>> GetAssociations()
        {
            lock (lockObject)
            {
                if (associations == null)
                {
                    associations = new Dictionary<string, List<string>>();

                    // Maps an association table to the column that links it to a course.
                    associations["CourseStudents"] = new List<string>();
                    associations["CourseStudents"].Add("CourseId");

                    // This allows us to only delete those results that are associated
                    // with the student, instead of all the results for the class.
                    associations["CourseStudentDeviceAssignment"] = new List<string>();
                    associations["CourseStudentDeviceAssignment"].Add("Course");
                }
            }

            return associations;
        }

        public IEnumerable<ICourse> GetShallowFilteredCoursesWithStudentDeviceAssignments(ICollection<IDataFilter> filters, IList<ISortOrder> sorts, int maxNumberOfEntitiesToGet)
        {
            throw new NotImplementedException("GetShallowFilteredCoursesWithStudentDeviceAssignments is not implemented in CourseHibernateRepository.");
        }

        /// <summary>
        /// Returns the current and upcoming classes. The list is NOT sorted.
        /// </summary>
        public IEnumerable<ICourse> GetCurrentAndUpcomingClasses(int minutes)
        {
            // Assume that the current date/time is now.
            Entity.BeginValidationMode(DataEntryMode.Off);
            
            try
            {
                // Local time is compared with StartDate and EndDate, so these columns are assumed
                // to hold local times.
                DateTime currentDate = DateTime.Now;

                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
                // The minutes argument is not used; the window comes only from course dates and
                // the recurrence properties.
                ICriteria criteria = session.CreateCriteria(typeof(Course))
                    .Add(Restrictions.Le("StartDate", currentDate))
                    .Add(Restrictions.Ge("EndDate", currentDate));

                IList<Course> courses = criteria.List<Course>();

                foreach (Course course in courses)
                {
                    // Courses whose date range covers now are still dropped unless a recurrence is
                    // in progress or upcoming.
                    if (course.CurrentRecurrence != null || course.UpcomingRecurrence != null)
                        yield return course;
                }
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public IEnumerable<ICourse> GetCoursesInTimeOrder(int startIndex, int numberToFetch)
        {
            // Assume that the current date/time is now.
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                DateTime currentDate = DateTime.Now;

                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
                // The outer join to Recurrences gives one row per recurrence ordered by StartTime
                // (a course without recurrences gives one row, first); the distinct transformer keeps
                // each course once, at its earliest recurrence.
                ICriteria criteria = session.CreateCriteria(typeof(Course))
                    .Add(Restrictions.Le("StartDate", currentDate))
                    .Add(Restrictions.Ge("EndDate", currentDate))
                    .CreateCriteria("Recurrences",NHibernate.SqlCommand.JoinType.LeftOuterJoin)
                    .AddOrder(Order.Asc("StartTime"))
                    .SetResultTransformer(new DistinctRootEntityResultTransformer());

                 criteria.SetFetchMode("Recurrences", FetchMode.Join);

                 IEnumerable<Course> courses = criteria.List<Course>();
                // Zero or a negative count turns off paging and returns every course; startIndex is
                // then ignored.
                if (numberToFetch > 0)
                {
                    // Paging is applied to the distinct courses, not the joined rows.
                    courses = courses.Skip(startIndex).Take(numberToFetch);
                }

                 foreach (Course course in courses)
                    yield return course;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public int GetNumberOfCoursesInCurrentTerm()
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            int courseCount = 0;
            try
            {
                DateTime currentDate = DateTime.Now;

                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
                // RowCount counts courses whose term spans now; with none it yields 0.
                ICriteria criteria = session.CreateCriteria(typeof(Course))
                    .Add(Restrictions.Le("StartDate", currentDate))
                    .Add(Restrictions.Ge("EndDate", currentDate))
                    .SetProjection(Projections.RowCount());

                courseCount = criteria.UniqueResult<int>();
            }
            finally
            {
                Entity.EndValidationMode();
            }
            return courseCount;
        }

        public void DeleteCoursesAndDataAsync(IList<ICourse> courses, RepositoryResultHandler<ServiceResult> resultHandler)
        {
            throw new NotImplementedException();
        }
    }
}
