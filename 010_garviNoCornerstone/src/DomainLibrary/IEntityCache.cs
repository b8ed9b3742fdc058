using System;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Keeps entity instances keyed by Guid Id, so a given Id resolves to a single object within
    /// the cache.
    /// </summary>
    public interface IEntityCache
    {
        /// <summary>
        /// True when the entity is in this cache; otherwise false.
        /// </summary>
        /// <param name="id">A unique identifier for the entity to check.</param>
        /// <returns>A boolean indicating whether the entity is in this cache.</returns>
        bool ContainsEntity(Guid id);

        /// <summary>
        /// Get an entity out of the cache.
        /// </summary>
        /// <param name="id">The entity's unique identifier.</param>
        /// <returns>An Entity</returns>
        IEntity GetEntity(Guid id);

        /// <summary>
        /// Put an entity to the cache
        /// </summary>
        /// <param name="entity"></param>
        void PutEntity(IEntity entity);

        /// <summary>
        /// Allows us to remove an entity from the current cache.
        /// </summary>
        /// <param name="entity"></param>
        void RemoveEntity(IEntity entity);

        /// <summary>
        /// Going to start restoring entities.  Basically turns off cache generation as we know the only entities we needed will be cached during the
        /// restore process (unless someone is doing something naughty outside the restore process, which hopefully is not posssible).
        /// </summary>
        void BeginRestore();

        /// <summary>
        /// No longer restoring entities.
        /// </summary>
        void EndRestore();

        /// <summary>
        /// Sort of hackish for Command implementations, but useful all the same.  If we are atomically restoring an entity that we will subsequently cache,
        /// make sure that if we need to access the ones we've restored, we can localize the lookup.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        IEntity GetRestoredEntity(Guid id);
    }
}
