using System;
using System.Linq;

using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// Represents a persisted CornerstoneEntity
    /// </summary>
    public class CornerstoneEntity : Entity, ICornerstoneEntity
    {
        /// <summary>
        /// Instantiates a new instance of CornerstoneEntity.
        /// </summary>
        public CornerstoneEntity()
        {
        }

        /// <summary>
        /// Creates a shallow clone of the entity with the specified id; the base implementation returns null.
        /// </summary>
        /// <param name="newId">The id of the clone.</param>
        public virtual ICornerstoneEntity ShallowClone(Guid newId)
        {
            // Subclasses that support cloning must override this; callers of the base version
            // receive null.
            return null;
        }

        /// <summary>
        /// Updates the local entity from source.
        /// </summary>
        /// <param name="source">The source.</param>
        public virtual int Update(ICornerstoneEntity source)
        {
            // The base version copies nothing and reports 1; overriding types supply the actual
            // copy and return value.
            return 1;
        }

        /// <summary>
        /// Merges the modified values of source into local, leaving the deleted flag false.
        /// </summary>
        /// <param name="source">The source entity to be merged.</param>
        public virtual int Merge(ICornerstoneEntity source)
        {
            // Like Update, the base version merges nothing and always returns 1.
            return 1;
        }
    }
}
