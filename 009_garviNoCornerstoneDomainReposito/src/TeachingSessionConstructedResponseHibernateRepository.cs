using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Uses the base repository behaviour unchanged for constructed responses.
    /// </summary>
    public class TeachingSessionConstructedResponseHibernateRepository : HibernateRepository<ITeachingSessionConstructedResponse>, ITeachingSessionConstructedResponseRepository
    {
        public TeachingSessionConstructedResponseHibernateRepository()
        {

        }
    }
}
