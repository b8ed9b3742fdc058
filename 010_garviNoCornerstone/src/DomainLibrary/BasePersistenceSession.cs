using System;
using System.Collections.Generic;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Pass-Through implementation of IPersistenceSession
    /// </summary>
    public abstract partial class BasePersistenceSession : IDisposable, IPersistenceSession
    {
        public Guid CurrentRequestAuthId { get; set; }

        public virtual void EvictEntity (IEntity entity)
        {
        }
        
        /// <summary>
        /// Controls whether Heavy Entity Lists (Sessions, Curriculum, and Questions) are eagerly loaded
        /// </summary>
        public bool LoadHeavyEntities { get; set; }

        public abstract void Reassociate (IEntity entity);


        /// <summary>
        /// Default constructor is only for use by provider engines
        /// </summary>
        public BasePersistenceSession ()
        {
            // Heavy entity lists load eagerly unless a caller switches this off.
            LoadHeavyEntities = true;
        }

        /// <summary>
        /// Indicates whether the session wrapper should cause manual flushes to be automatically executed after every transaction
        /// </summary>
        public virtual bool AutoFlush { get; set; }



        class IdComparer : IComparer<IEntity>
        {
            public int Compare (IEntity x, IEntity y)
            {
                // Orders entities by Id. Both arguments must be non-null.
                return x.Id.CompareTo(y.Id);
            }
        }
    }
}
