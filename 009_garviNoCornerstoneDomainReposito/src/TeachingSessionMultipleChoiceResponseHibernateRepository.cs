/*
 * Binds the multiple-choice response repository interface to the generic NHibernate repository and
 * adds no members.
 */
using NHibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionMultipleChoiceResponseHibernateRepository : HibernateRepository<ITeachingSessionMultipleChoiceResponse>, ITeachingSessionMultipleChoiceResponseRepository
    {
    }
}
