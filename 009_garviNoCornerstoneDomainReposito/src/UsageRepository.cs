/*
 * Builds usage records from the base Create() and fills four key/value strings. Any null argument
 * becomes an empty string, so a returned usage never has a null key or value. Nothing is saved
 * here.
 */
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;


namespace garviNo.Cornerstone.Domain.Repositories
{
    public class UsageRepository : HibernateRepository<IUsage>, IUsageRepository
    {
        public UsageRepository()
        {

        }

        public IUsage Create(string contextKey, string contextValue, string detailKey, string detailValue)
        {
            IUsage usage = Create();
            usage.ContextKey = contextKey;
            usage.ContextValue = contextValue;
            usage.DetailKey = detailKey;
            usage.DetailValue = detailValue;

            // The null checks read the properties back after assignment, so they act on whatever
            // value each setter stored.
            if (usage.ContextKey == null)
                usage.ContextKey = string.Empty;
            if (usage.ContextValue == null)
                usage.ContextValue = string.Empty;
            if (usage.DetailKey == null)
                usage.DetailKey = string.Empty;
            if (usage.DetailValue == null)
                usage.DetailValue = string.Empty;
            return usage;
        }

    }
}
