/*
 * Maps the short-answer response repository interface onto the inherited generic NHibernate
 * repository and adds nothing.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionShortAnswerResponseHibernateRepository : HibernateRepository<ITeachingSessionShortAnswerResponse>, ITeachingSessionShortAnswerResponseRepository
    {
    }
}
