/*
 * Finds the single response that a given session student gave to a given session question. It
 * queries the NHibernate session directly, with validation mode off for the duration and ended in
 * a finally.
 */
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionResponseHibernateRepository : HibernateRepository<ITeachingSessionResponse>, ITeachingSessionResponseRepository
    {
        #region ITeachingSessionResponseRepository Members

        public ITeachingSessionResponse GetStudentResponseForQuestion(ITeachingSessionStudent sessionStudent, ITeachingSessionQuestion sessionQuestion)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

                // Both restrictions must match. UniqueResult returns null when no row matches and
                // throws when more than one does, so the pair is expected to identify at most one
                // response.
                return session.CreateCriteria(typeof(TeachingSessionResponse))
                    .Add(Restrictions.Eq("TeachingSessionQuestion", sessionQuestion))
                    .Add(Restrictions.Eq("TeachingSessionStudent", sessionStudent))
                    .UniqueResult<TeachingSessionResponse>();
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        #endregion
    }
}
