/*
 * Queries standards through NHibernate criteria on the base repository, looking them up by
 * SimpleId, by state and number, or by tree level under a parent. Each query switches entity
 * validation off and restores it in a finally block, so the loaded standards are not validated
 * while they are materialised. GetChildNodes is an iterator, so its query and validation window
 * run only while the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Standard Hibernate Repository. A node's children carry the node's ABId as their
    /// LevelParentId, one Level further down the tree.
    /// </summary>
    public class StandardHibernateRepository : CornerstoneHibernateRepository<IStandard>, IStandardRepository
    {
        public StandardHibernateRepository()
            : base()
        {

        }

        #region IStandardRepository Members

        public IStandard GetBySimpleId(UInt32 simpleId)
        {
            // Delegates to the base lookup on the SimpleId property.
            return GetByUniqueProperty("SimpleId", simpleId);
        }

        public IStandard GetStateStandard(string state, string number)
        {
            // Validation stays off only for the query; the finally block restores it even if the
            // query throws.
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                // SetMaxResults(1) with no ordering returns one row; if several standards share
                // state and number, the database chooses which.
                IList<IStandard> matches = CreateCriteria()
                    .Add(Restrictions.Eq("State", state))
                    .Add(Restrictions.Eq("Number", number))
                    .SetMaxResults(1)
                    .List<IStandard>();
                // No match gives null rather than an exception.
                return matches.Count > 0 ? matches[0] : null;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// The nodes at treeLevel under the standard with standardId; with no such standard, all
        /// nodes at treeLevel.
        /// </summary>
        public IEnumerable<IStandard> GetChildNodes(Int32 treeLevel, Guid standardId)
        {
            // Because this method yields, nothing here runs until enumeration starts, and
            // EndValidationMode runs only when enumeration ends or the enumerator is disposed.
            // Validation therefore stays off for the whole time a caller walks the results.
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                IStandard parent = GetById(standardId);
                ICriteria criteria = CreateCriteria().Add(Restrictions.Eq("Level", treeLevel));
                if (parent != null)
                {
                    // Children carry the parent's ABId, not its Guid. For example, treeLevel 2
                    // under a parent with ABId A selects Level = 2 and LevelParentId = A.
                    criteria.Add(Restrictions.Eq("LevelParentId", parent.ABId));
                }

                // Results come ascending by SimpleId.
                foreach (IStandard standard in criteria.AddOrder(Order.Asc("SimpleId")).List<IStandard>())
                    yield return standard;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public IEnumerable<IStandard> GetChildNodes(Int32 treeLevel, Guid standardId, string selectedState, bool useProductRegistration)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IStandard> GetStandardsOfInterest()
        {
            throw new NotImplementedException();
        }

        public void GetChildNodesAsync(Int32 treeLevel, Guid standardId, Action<IEnumerable<IStandard>> handler)
        {
            throw new NotImplementedException();
        }

        public void GetStandardsOfInterestAsync(Action<IEnumerable<IStandard>> handler)
        {
            throw new NotImplementedException();
        }

        public void SetIsOfInterest(IStandard standard, bool isOfInterest)
        {
            throw new NotImplementedException();
        }

        public void SetIsOfInterest(Guid standardId, bool isOfInterest)
        {
            throw new NotImplementedException();
        }

        public void GetStandardsForCourseAsync(Guid courseId, Action<IEnumerable<IStandard>> handler)
        {
            throw new NotImplementedException();
        }

        public void RemoveAllStandardsOfInterest()
        {
            throw new NotImplementedException();
        }

        public bool IsParent(string ABId)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
