/*
 * Serves stored IProductRegistration items one zero-based page at a time and reports how many are
 * stored in total.
 */
using System.Collections.Generic;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class ProductRegistrationMemoryRepository : MemoryRepository<IProductRegistration>, IProductRegistrationRepository
    {
        public IEnumerable<IProductRegistration> GetProductRegistrationPage(int pageSize, int pageNumber)
        {
            int index = 0;
            // Pages are zero-based: pageSize 10 and pageNumber 2 give startIndex 20 and endIndex
            // 30, so the items at positions 20 to 29 are yielded.
            int startIndex = pageNumber * pageSize;
            int endIndex = startIndex + pageSize;

            // The iterator runs lazily, only when enumerated, and keeps walking past endIndex to
            // the end of GetAll.
            foreach (IProductRegistration element in this.GetAll())
            {
                if ((index >= startIndex) && (index < endIndex))
                {
                    yield return element;
                }
                index++;
            }
        }

        public int GetTotalCount()
        {
            return this.Count;
        }
    }
}
