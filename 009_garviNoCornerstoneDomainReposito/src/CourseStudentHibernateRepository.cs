/*
 * Queries CourseStudent link records through the NHibernate session held by the
 * HibernateDatabaseSession that the base repository supplies, filtering by course, by student or
 * both. The two list methods are iterators, so their criteria run only when the caller starts
 * enumerating, and again on each new enumeration. The single-result lookups match the student
 * either by its Guid key or by its string StudentId.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;
using NHibernate;
using NHibernate.Criterion;

namespace garviNo.Cornerstone.Domain.Repositories
{
    #region Using Directives

    using garviNo.Cornerstone.Utility;

    #endregion

    public class CourseStudentHibernateRepository : HibernateRepository<ICourseStudent>, ICourseStudentRepository
    {
        /// <summary>
        /// Logger shared by every instance and resolved from the application container when the
        /// type is first initialised; only the StudentId lookup writes to it.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof (CourseStudentHibernateRepository));

        public IEnumerable<ICourseStudent> GetByStudent(Guid studentId)
        {
            var session = GetSession<HibernateDatabaseSession>().HibernateSession;

            // Restricting on "Student.Id" compares the association's key, so no alias is needed.
            var courseStudents = session.CreateCriteria<CourseStudent>()
                .Add(Restrictions.Eq("Student.Id", studentId))
                .List<CourseStudent>();

            foreach (var cs in courseStudents)
            {
                yield return cs;
            }
        }

        public IEnumerable<ICourseStudent> GetByCourse(Guid courseId)
        {
            var session = GetSession<HibernateDatabaseSession>().HibernateSession;

            var courseStudents = session.CreateCriteria<CourseStudent>()
                .Add(Restrictions.Eq("Course.Id", courseId))
                .List<CourseStudent>();

            foreach (var cs in courseStudents)
            {
                yield return cs;
            }
        }

        public ICourseStudent GetByCourseAndStudent(Guid courseId, Guid studentId)
        {
            ICourseStudent courseStudent = null;

            var session = GetSession<HibernateDatabaseSession>().HibernateSession;

            var courseStudents = session.CreateCriteria<CourseStudent>()
                .Add(Restrictions.Eq("Course.Id", courseId))
                .Add(Restrictions.Eq("Student.Id", studentId))
                .List<CourseStudent>();

            // There is no break, so the last row returned wins; if there are no rows, the method
            // returns null.
            foreach (var ga in courseStudents)
            {
                courseStudent = ga;
            }

            return courseStudent;
        }

        public ICourseStudent GetByCourseAndStudentId(Guid courseId, string studentId)
        {
            ICourseStudent courseStudent = null;
            try
            {
                var session = GetSession<HibernateDatabaseSession>().HibernateSession;

                // The alias joins Student so that its StudentId property, not just its key, can be
                // restricted; the loop below keeps only the first row.
                var courseStudents = session.CreateCriteria<CourseStudent>()
                    .Add(Restrictions.Eq("Course.Id", courseId))
                    .CreateAlias("Student", "Student")
                    .Add(Restrictions.Eq("Student.StudentId", studentId))
                    .List<CourseStudent>();

                foreach (var ga in courseStudents)
                {
                    courseStudent = ga;
                    break;
                }

            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so callers get null, the same as when
                // nothing matches.
                log.Error("Error in GetByCourseAndStudentId", ex);
            }
            return courseStudent;

        }
    }
}
