/*
 * Exposes true/false responses through the generic NHibernate repository without adding any
 * members.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionTrueFalseResponseHibernateRepository : HibernateRepository<ITeachingSessionTrueFalseResponse>, ITeachingSessionTrueFalseResponseRepository
    {
    }
}
