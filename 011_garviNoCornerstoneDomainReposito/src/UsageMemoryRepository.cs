/*
 * Keeps Usage records in memory through the shared repository base and adds a factory that fills a
 * new record from a context key/value pair and a detail key/value pair, turning any null argument
 * into an empty string.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of Usage objects.
    /// </summary>
    public class UsageMemoryRepository : MemoryRepository<IUsage>, IUsageRepository
    {
        /// <summary>
        /// The null checks read the values back from the new object after all four are set, so the
        /// four fields end up non-null.
        /// </summary>
        public IUsage Create(string contextKey, string contextValue, string detailKey, string detailValue)
        {
            var usage = Create();
            usage.ContextKey = contextKey;
            usage.ContextValue = contextValue;
            usage.DetailKey = detailKey;
            usage.DetailValue = detailValue;

            // if a value is null, use the empty string
            if (usage.ContextKey == null)
            {
                usage.ContextKey = string.Empty;
            }
            if (usage.ContextValue == null)
            {
                usage.ContextValue = string.Empty;
            }
            if (usage.DetailKey == null)
            {
                usage.DetailKey = string.Empty;
            }
            if (usage.DetailValue == null)
            {
                usage.DetailValue = string.Empty;
            }

            // For example, Create("menu", null, "click", null) gives empty ContextValue and
            // DetailValue, and the other two fields keep their arguments.
            return usage;
        }
    }
}
