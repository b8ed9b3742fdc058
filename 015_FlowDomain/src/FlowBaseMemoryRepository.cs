namespace FlowDomain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using garviNo.Cornerstone.DomainLibrary;

    /// <summary>
    /// Memory-only IFlowBaseRepository: saving an entity with an Id already stored replaces it.
    /// Safe to use from several threads.
    /// </summary>
    public class FlowBaseMemoryRepository<T> : IFlowBaseRepository<T> where T : IEntity
    {
        private readonly Dictionary<Guid, T> entities = new Dictionary<Guid, T>();
        private readonly object lockObject = new object();

        public void Save(T entity)
        {
            lock (lockObject)
            {
                entities[entity.Id] = entity;
            }
        }

        public void Delete(T entity)
        {
            lock (lockObject)
            {
                entities.Remove(entity.Id);
            }
        }

        /// <summary>
        /// Returns the default of T when no entity has the Id.
        /// </summary>
        public T GetById(Guid id)
        {
            lock (lockObject)
            {
                T entity;
                entities.TryGetValue(id, out entity);
                return entity;
            }
        }

        public IEnumerable<T> GetAll()
        {
            lock (lockObject)
            {
                return entities.Values.ToList();
            }
        }
    }
}
