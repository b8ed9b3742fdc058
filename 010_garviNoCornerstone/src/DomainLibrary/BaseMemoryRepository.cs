/*
 * Keeps entities in memory twice: an Id-keyed dictionary for direct lookup and a sorted list for
 * ordered scans. Every add or remove is mirrored into linked repositories.
 * RegisterDerivedRepository links two repositories in both directions, so a change made through
 * either side reaches the other. Mirrored calls pass includeHierarchy as false, so mirroring goes
 * only one step and never bounces back.
 */
using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
    public class BaseMemoryRepository
    {
        /// <summary>
        /// Kept sorted with the entities' default comparison so BinarySearch can find insertion and
        /// removal points; entities must be comparable for either call to work.
        /// </summary>
        protected List<IEntity> allEntities = new List<IEntity>();
        protected Dictionary<Guid, IEntity> entities = new Dictionary<Guid, IEntity>();
        protected List<BaseMemoryRepository> derivedRepositories = new List<BaseMemoryRepository>(); 
        protected List<BaseMemoryRepository> baseRepositories = new List<BaseMemoryRepository>();

        protected BaseMemoryRepository()
        {
        }

        public void RegisterDerivedRepository(BaseMemoryRepository derived)
        {
            derivedRepositories.Add(derived);
            derived.baseRepositories.Add(this);
        }

        protected void AddEntity(IEntity entity)
        {
            AddEntity(entity, true);
        }

        protected void AddEntity(IEntity entity, bool includeHierarchy)
        {
            entities[entity.Id] = entity;
            // A negative result is the bitwise complement of the insertion point, so ~idx keeps
            // the list sorted. An entity already present is not inserted twice, while the
            // dictionary entry is simply overwritten.
            int idx = allEntities.BinarySearch(entity);
            if( idx < 0 )
            {
                allEntities.Insert(~idx, entity);
            }
            if( includeHierarchy )
            {
                foreach( BaseMemoryRepository rep in derivedRepositories )
                {
                    rep.AddEntity(entity, false);
                }
                foreach( BaseMemoryRepository rep in baseRepositories )
                {
                    rep.AddEntity(entity, false);
                }
            }
        }

        protected void RemoveEntity(IEntity entity)
        {
            RemoveEntity(entity, true);
        }

        protected void RemoveEntity(IEntity entity, bool includeHierarchy)
        {
            entities.Remove(entity.Id);
            // An entity the comparison cannot find leaves the list unchanged, while its Id is
            // still dropped from the dictionary.
            int idx = allEntities.BinarySearch(entity);
            if( idx >= 0 )
            {
                allEntities.RemoveAt(idx);
            }
            if( includeHierarchy )
            {
                foreach( BaseMemoryRepository rep in derivedRepositories )
                {
                    rep.RemoveEntity(entity, false);
                }
                foreach( BaseMemoryRepository rep in baseRepositories )
                {
                    rep.RemoveEntity(entity, false);
                }
            }
        }
    }
}
