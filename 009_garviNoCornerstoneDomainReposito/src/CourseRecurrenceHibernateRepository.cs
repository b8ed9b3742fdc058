/*
 * Gives NHibernate-backed persistence for ICourseRecurrence entirely through the generic
 * HibernateRepository base, adding no queries of its own.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Utility;
using NHibernate.Criterion;

namespace garviNo.Cornerstone.Domain.Repositories
{
    #region Using Directives

    #endregion

    public class CourseRecurrenceHibernateRepository : HibernateRepository<ICourseRecurrence>,
        ICourseRecurrenceRepository
    {
    }
}
