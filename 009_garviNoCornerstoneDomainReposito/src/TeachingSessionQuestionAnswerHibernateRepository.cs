/*
 * Gives question answers the generic NHibernate repository behaviour unchanged, with no extra
 * queries.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionQuestionAnswerHibernateRepository : HibernateRepository<ITeachingSessionQuestionAnswer>, ITeachingSessionQuestionAnswerRepository
    {
    }
}
