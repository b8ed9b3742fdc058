/*
 * Adds to the generic IUsage repository a Create that takes a context key and value and a detail
 * key and value.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IUsageRepository : IEntityRepository, IRepository<IUsage>
    {
        IUsage Create(string contextKey, string contextValue, string detailKey, string detailValue);
    }
}
