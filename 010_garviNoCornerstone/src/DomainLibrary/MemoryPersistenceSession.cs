/*
 * A persistence session that holds nothing. Transaction, flush, clear, evict and reassociate calls
 * do nothing, no transaction is ever returned, and isolation is fixed at ReadCommitted.
 */
using System;
using System.Data;

namespace garviNo.Cornerstone.DomainLibrary
{
	public class MemoryPersistenceSession : IPersistenceSession
	{
		public MemoryPersistenceSession()
		{
		}


		public IsolationLevel IsolationLevel
		{
			get { return IsolationLevel.ReadCommitted; }
		}

		public ITransaction Transaction
		{
			get { return null; }
		}

		/// <summary>
		/// Returns null whatever level is requested, so a caller that dereferences the result gets
		/// a NullReferenceException.
		/// </summary>
		public ITransaction BeginTransaction(IsolationLevel isolationLevel)
		{
			return null;
		}

		public void CommitTransaction()
		{
		}

		public void RollbackTransaction()
		{
		}

		public void Flush()
		{
		}

		public void Clear()
		{
		}

		public bool AutoFlush
		{
			get;
			set;
		}

		public void EvictEntity(IEntity entity)
		{
		}

		public Boolean LoadHeavyEntities { get; set; }
		public Guid CurrentRequestAuthId { get; set; }

		public void Reassociate(IEntity entity)
		{
		}

		public void Dispose()
		{
		}
	}
}
