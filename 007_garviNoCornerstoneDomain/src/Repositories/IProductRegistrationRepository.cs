/*
 * Registration storage read in pages by size and number, plus a total count for working out how
 * many pages exist.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IProductRegistrationRepository : IEntityRepository, IRepository<IProductRegistration>
    {
        IEnumerable<IProductRegistration> GetProductRegistrationPage(int pageSize, int pageNumber);
        int GetTotalCount();

    }
}
