using System;
using System.Data;

namespace garviNo.Cornerstone.DomainLibrary
{
    /// <summary>
    /// Manages the work of accessing a persistent storage source, generally by an API which it encapsulates, which is key concept behind it.  This interface
    /// is a critical construct of the Domain Model (implemented) Pattern.  The concept here is that the session provides a means to make transactional
    /// reads and writes from a data storage source (persistent), but it also caches entities it reads and writes so that references between our entities exist on
    /// a singleton basis, at least as singletons for this session.  The cache is long-lived, so that entities we work with do not need to be reattached
    /// during their use, although sessions can be combined or split in a relatively straightforward manner for moving objects from one session to
    /// another where this is a useful behaviour.
    /// </summary>
    public interface IPersistenceSession : IDisposable
    {
        /// <summary>
        /// Tells us what level of transactional integrity is appropriate for our current persistence semantics.
        /// </summary>
        IsolationLevel IsolationLevel { get; }

        /// <summary>
        /// The packaged transaction, if there is one open.
        ///
        /// Note: C# has a global class to manage transactions, and session memory of a transaction does not replace using this.
        /// </summary>
        ITransaction Transaction { get; }

        /// <summary>
        /// The isolation level passed in is the one the returned transaction reports back.
        /// </summary>
        ITransaction BeginTransaction(IsolationLevel isolationLevel);
        void CommitTransaction();
        void RollbackTransaction();

        /// <summary>
        /// Write all the pending writes to the data persistence source in one go, although not (always) committing them.
        /// </summary>
        void Flush();

        /// <summary>
        /// Clear the persistence cache.  When we have no need for our current set of objects and want them to garbage collect, we need to clear their
        /// cached singleton references.
        /// </summary>
        void Clear();

        /// <summary>
        /// Should Save do flush, or just mark for commit?
        /// </summary>
        bool AutoFlush { get; set; }

		/// <summary>
		/// Removes the entity from the session - Callers must deal with reassociating themselves
		/// </summary>
		/// <param name="entity"></param>
		void EvictEntity(IEntity entity);


		/// <summary>
		/// Used for building the assets of a class -- when true, restoring a classroom, for example, will populate the Students and Teachers collections of the
		/// classroom.
		/// </summary>
		bool LoadHeavyEntities { get; set; }

		/// <summary>
		/// Used to track which creds we are as (Person.AuthenticationId)
		/// </summary>
		Guid CurrentRequestAuthId { get; set; }

		/// <summary>
		/// For loading a detatched entity e.g. EvictEntity(entity) - after edits made, reload the session with detached entity via this method
		/// </summary>
		/// <param name="entity">Evicted entity</param>
		void Reassociate(IEntity entity);
    }
}
