/*
 * Queries over stored IErrorLog entries that copy the inherited GetAll result into a list and
 * order it newest first by CreatedTime, optionally keeping only the entries for one
 * UniqueSystemId.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;
using System.Linq;
using System.Runtime.ConstrainedExecution;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class ErrorLogMemoryRepository : MemoryRepository<IErrorLog>, IErrorLogRepository
    {
        public IEnumerable<IErrorLog> GetAllErrorsInDescendingOrder()
        {
            // Sorting a copied list leaves the sequence GetAll returned unaltered.
            List<IErrorLog> errorList = new List<IErrorLog>(GetAll());
            // Comparing y to x reverses the natural order, so CreatedTime descends; List.Sort is
            // unstable, so entries with equal times may come out in any order.
            errorList.Sort((IErrorLog x, IErrorLog y) => y.CreatedTime.CompareTo(x.CreatedTime));
            return errorList;
        }

        public IEnumerable<IErrorLog> GetErrorsInDescendingOrder(int pageSize, int pageNumber)
        {
            List<IErrorLog> errorList = new List<IErrorLog>(GetAll());
            errorList.Sort((IErrorLog x, IErrorLog y) => y.CreatedTime.CompareTo(x.CreatedTime));
            return errorList;
        }

        public IEnumerable<IErrorLog> GetErrorsInDescendingOrderById(string uniqueId, int pageSize, int pageNumber)
        {
            List<IErrorLog> results = new List<IErrorLog>(GetAll());
            // FindAll keeps exact, case-sensitive id matches; OrderByDescending is stable, so
            // equal times keep their GetAll order.
            return new List<IErrorLog>(results.FindAll(x => x.UniqueSystemId == uniqueId).OrderByDescending(x => x.CreatedTime));
        }

        public int GetTotalCount()
        {
            return this.Count;
        }
    }
}
