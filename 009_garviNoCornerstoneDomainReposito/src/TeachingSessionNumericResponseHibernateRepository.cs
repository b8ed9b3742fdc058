/*
 * Exposes numeric responses through the generic NHibernate repository and adds no members of its
 * own.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionNumericResponseHibernateRepository : HibernateRepository<ITeachingSessionNumericResponse>, ITeachingSessionNumericResponseRepository
    {
    }
}
