/*
 * Extends the generic IStandard repository with child-node queries by tree level and parent id,
 * and an of-interest flag that can be set per standard or cleared for all. It also adds lookups by
 * simple id, or by state and number.
 */
using System.Collections.Generic;
using System;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
namespace garviNo.Cornerstone.Domain.Repositories
{
    public interface IStandardRepository : IRepository<IStandard>, IEntityRepository
    {
        IEnumerable<IStandard> GetChildNodes(Int32 treeLevel, System.Guid standardId, string selectedState, bool useProductRegistration);
        IEnumerable<IStandard> GetChildNodes(Int32 treeLevel, System.Guid standardId);
        IEnumerable<IStandard> GetStandardsOfInterest();
        IStandard GetBySimpleId(UInt32 simpleId);
        /// <summary>
        /// Takes the same inputs as the two-argument GetChildNodes, but the results reach handler
        /// instead of a return value.
        /// </summary>
        void GetChildNodesAsync(Int32 treeLevel, System.Guid standardId, Action<IEnumerable<IStandard>> handler);
        void GetStandardsOfInterestAsync(Action<IEnumerable<IStandard>> handler);
        void SetIsOfInterest(IStandard standard, bool isOfInterest);
        void SetIsOfInterest(Guid standardId, bool isOfInterest);

        void GetStandardsForCourseAsync(Guid courseId, Action<IEnumerable<IStandard>> handler);

        void RemoveAllStandardsOfInterest();
        bool IsParent(string ABId);

        IStandard GetStateStandard(string state, string number);

    }
}
