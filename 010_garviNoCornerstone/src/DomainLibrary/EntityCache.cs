using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// An implementation of IEntityCache that maintains an in-memory
	/// cache of all of the entities currently active in the system using
	/// a Dictionary container. This should be the *only*
	/// access point for objects whose type extends Entity that
	/// are currently active in the system.
	/// </summary>
	public class EntityCache : IEntityCache
	{
		/// <summary>
		/// The Dictionary of cached entities. This dictionary
		/// is uses the entity identifier property as the Dictionary key
		/// and holds the active entity in the Dictionary value
		/// </summary>
		private Dictionary<Guid, IEntity> entities = new Dictionary<Guid, IEntity>(10000);

		// When a complete graph of objects is restored from persistence the
		// entities in that object graph are added to the restore session 
		// lookup. These entities should be reloaded from that lookup collection as 
		// intra-graph references are restored, and only from persistence for 
		// inter-graph references.
		private Dictionary<Guid, IEntity> restoreSessionEntities = new Dictionary<Guid, IEntity>(10000);


		public EntityCache()
		{
		}

		/// <summary>
		/// Determines if there is an existing cache entry for an entity with
		/// the specified identifier
		/// </summary>
		public Boolean ContainsEntity(Guid id)
		{
			// Call this before GetEntity, which throws for an unknown id.
			return (entities.ContainsKey(id));
		}

		/// <summary>
		/// Returns the entity with the specified identifier
		/// </summary>
		public IEntity GetEntity(Guid id)
		{
			// The dictionary indexer throws KeyNotFoundException when no entry exists for the id.
			return entities[id];
		}

		/// <summary>
		/// Returns an entity with the corresponding id from the restore 
		/// session collection of entities
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public IEntity GetRestoredEntity(Guid id)
		{
			// A miss returns null instead of throwing, so callers can then load the entity from
			// persistence.
			if (restoreSessionEntities.ContainsKey(id))
			{
				IEntity restoreSessionEntity = restoreSessionEntities[id];
				return restoreSessionEntity;
			}

			return null;
		}

		/// <summary>
		/// Adds an entity to the cache
		/// </summary>
		public void PutEntity(IEntity entity)
		{
			// Entities whose Id is Guid.Empty are never cached, so unsaved entities are never
			// looked up here.
			if (entity.Id != Guid.Empty)
			{
				entities[entity.Id] = entity;
				// Every put also feeds the restore-session lookup, whether or not a restore is in
				// progress.
				restoreSessionEntities[entity.Id] = entity;
			}
		}

		/// <summary>
		/// Removes an entity from the cache
		/// </summary>
		/// <param name="entity"></param>
		public void RemoveEntity(IEntity entity)
		{
			// Removal affects only the main cache. A copy in the restore-session lookup stays
			// there until EndRestore runs.
			entities.Remove(entity.Id);
		}

		/// <summary>
		/// This does nothing, because the restore lookup is filled by PutEntity at all times.
		/// </summary>
		public void BeginRestore()
		{
		}

		/// <summary>
		/// Ends the restore session. The restore session lookup 
		/// collection is cleared.
		/// </summary>
		public void EndRestore()
		{
			// Only the session lookup is cleared; the main cache keeps every entity.
			restoreSessionEntities.Clear();
		}
	}
}
