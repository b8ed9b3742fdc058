/*
 * Exposes yes/no responses through the generic NHibernate repository without adding any members.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionYesNoResponseHibernateRepository : HibernateRepository<ITeachingSessionYesNoResponse>, ITeachingSessionYesNoResponseRepository
    {
    }
}
