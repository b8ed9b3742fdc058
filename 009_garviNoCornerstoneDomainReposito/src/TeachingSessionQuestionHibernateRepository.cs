/*
 * Adjusts every criteria this repository builds through the DecorateCriteria hook, and resolves
 * the session manager from the container on each call.
 */
using NHibernate;
using NHibernate.Transform;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionQuestionHibernateRepository : HibernateRepository<ITeachingSessionQuestion>, ITeachingSessionQuestionRepository
    {
        protected override void DecorateCriteria(ICriteria criteria)
        {
            bool loadHeavy = ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().GetSession().LoadHeavyEntities;
            // When heavy entities are loaded, student responses are fetched in the same query, and
            // the transformer collapses the question rows that this fetch repeats. Otherwise the
            // criteria pass through unchanged.
            if (loadHeavy)
            {
                criteria.SetFetchMode("StudentResponses", FetchMode.Eager);
                criteria.SetResultTransformer(new DistinctRootEntityResultTransformer());
            }
        }
    }
}
