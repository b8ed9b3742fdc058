/*
 * Reads students through NHibernate criteria. GetAll and GetByStudentId run with entity validation
 * switched off. GetAll join-fetches both demographic collections through DecorateCriteria, drops
 * duplicate roots and marks each student read-only. GetAllUnregisteredStudentsForCourse filters
 * active students in memory, and GetAssociations lists the names that refer to a student.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class StudentHibernateRepository : CornerstoneHibernateRepository<IStudent>, IStudentRepository
    {
        public override void Delete(IStudent entity)
        {
            base.Delete(entity);
        }

        /// <summary>
        /// Returns the student whose StudentId equals the argument, or null when none matches. Any
        /// exception, including NHibernate's error when more than one row matches, is logged and
        /// also gives null.
        /// </summary>
        public IStudent GetByStudentId(String studentId)
        {
            Student retval = null;

            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                retval = (Student)CreateCriteria().
                    Add(Restrictions.Eq("StudentId", studentId)).UniqueResult();
            }
            catch (Exception ex)
            {
                log.Error("Error while getting student by identifier", ex);
            }
            finally
            {
                Entity.EndValidationMode();
            }

            return retval;
        }


#pragma warning disable 168 // ok - side effects are intended
        /// <summary>
        /// Because this is an iterator, BeginValidationMode runs only on the first MoveNext. The
        /// finally block, with EndValidationMode, runs when enumeration finishes or the enumerator
        /// is disposed.
        /// </summary>
        public override IEnumerable<IStudent> GetAll()
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                ICriteria criteria = CreateCriteria();

                DecorateCriteria(criteria);
                // The join fetches repeat a student once per joined demographic row, so the
                // transformer keeps each root entity only once. For example, a student with three
                // demographics comes back once, not three times.
                criteria.SetResultTransformer(new NHibernate.Transform.DistinctRootEntityResultTransformer());

                IList<Student> students = criteria.List<Student>();
                
                foreach (Student student in students)
                {
                    // hack to get around lazy loading issues
                    if (student.Demographics != null) { ICollection<Demographic> demos = student.Demographics; }
                    if (student.CustomDemographics != null) { ICollection<CustomDemographic> cDemos = student.CustomDemographics; }
                    student.IsReadOnly = true;
                    yield return student;
                }
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }
#pragma warning restore 168

        protected override string MungePropertyName(string propertyName)
        {
            switch (propertyName)
            {
                case "FirstName":
                    propertyName = "FirstName";
                    break;
                case "LastName":
                    propertyName = "LastName";
                    break;
                case "StudentId":
                    propertyName = "StudentId";
                    break;
            }

            return propertyName;
        }

        /// <summary>
        /// Join-fetches both demographic collections in the same query instead of loading them
        /// lazily later.
        /// </summary>
        protected override void DecorateCriteria(ICriteria criteria)
        {
            criteria.SetFetchMode("Demographics", FetchMode.Join);
            criteria.SetFetchMode("CustomDemographics", FetchMode.Join);

        }

        #region IStudentRepository Members

        /// <summary>
        /// Loads every student, then keeps those that are active and that the course reports as not
        /// enrolled. The filtering happens in memory, not in the query.
        /// </summary>
        public IEnumerable<IStudent> GetAllUnregisteredStudentsForCourse(ICourse course)
        {
            foreach (var student in CreateCriteria().List<Student>())
            {
                if (!course.IsStudentInCourse(student) && student.Active)
                {
                    yield return student;
                }
            }
        }

        #endregion


        #region Associations

        object lockObject = new object();
        private static Dictionary<string, List<string>> associations;
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(StudentHibernateRepository));

        /// <summary>
        /// Built on the first call and reused afterwards. Each key, such as CourseStudents, maps to
        /// the names, such as StudentId, that refer to a student.
        /// </summary>
        public override Dictionary<string, List<string>> GetAssociations()
        {
            lock (lockObject)
            {
                if (associations == null)
                {
                    associations = new Dictionary<string, List<string>>();
                    associations["CourseStudents"] = new List<string>();
                    associations["CourseStudents"].Add("StudentId");
                    associations["RemoteResponse"] = new List<string>();
                    associations["RemoteResponse"].Add("StudentId");
                    associations["RemoteResponseSessionStudents"] = new List<string>();
                    associations["RemoteResponseSessionStudents"].Add("StudentId");
                    associations["AssessmentResponse"] = new List<string>();
                    associations["AssessmentResponse"].Add("Student");
                    associations["AssessmentScore"] = new List<string>();
                    associations["AssessmentScore"].Add("Student");
                   
                    associations["CourseStudentDeviceAssignment"] = new List<string>();
                    associations["CourseStudentDeviceAssignment"].Add("Student");
                    associations["CustomDemographic"] = new List<string>();
                    associations["CustomDemographic"].Add("Student");

                }
                return associations;
            }
        }

        #endregion
    }
}
