/*
 * Error log storage read in descending order, whole or in pages, optionally by unique id, with a
 * total count.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IErrorLogRepository : IEntityRepository, IRepository<IErrorLog>
    {
        IEnumerable<IErrorLog> GetAllErrorsInDescendingOrder();
        /// <summary>
        /// pageSize sets the number of entries per page, and pageNumber picks which block of that
        /// size is returned.
        /// </summary>
        IEnumerable<IErrorLog> GetErrorsInDescendingOrder(int pageSize, int pageNumber);
        IEnumerable<IErrorLog> GetErrorsInDescendingOrderById(string uniqueId, int pageSize, int pageNumber);
        int GetTotalCount();
    }
}
