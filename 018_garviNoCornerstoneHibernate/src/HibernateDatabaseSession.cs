/*
 * Adapts an NHibernate session to the Cornerstone persistence session, passing flush, clear,
 * eviction and reattachment on to the wrapped session. BeginTransaction starts a transaction and
 * keeps it in one field. CommitTransaction or RollbackTransaction ends it, disposes it and clears
 * the field. Eviction and reattachment act only on types registered with HibernateUtilities, and
 * schema generation uses the configuration that HibernateUtilities built.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;
using NHibernate;
using ITransaction = garviNo.Cornerstone.DomainLibrary.ITransaction;

namespace garviNo.Cornerstone.Hibernate
{
	/// <summary>
	/// Custom implementation of genericly defined IPersistenceSession
	/// </summary>
	public class HibernateDatabaseSession : BasePersistenceSession
	{
		private ISession hibernateSession;
		private HibernateTransaction transaction;
        private System.Data.IsolationLevel isolationLevel;
		/// <summary>
		/// Set while a flush runs, so a Flush call that arrives during it is skipped instead of
		/// starting a nested flush.
		/// </summary>
		private bool isFlushing;

		public HibernateDatabaseSession (ISession hibernateSession)
		{
			this.hibernateSession = hibernateSession;
		}

        public override void EvictEntity(IEntity entity)
        {
            // Unregistered types are ignored, and so is a null session.
            if (hibernateSession != null && HibernateUtilities.Instance.IsEntityMapped(entity.GetType()))
                hibernateSession.Evict(entity);
        }

        public override System.Data.IsolationLevel IsolationLevel
        {
			get
			{
				return isolationLevel;
			}
		}
		
		public override ITransaction Transaction 
		{
			get 
			{
				return transaction;
			}
		}

        public override bool AutoFlush
        {
            // Reports true for every flush mode except Commit, so any mode set directly on the
            // session other than Commit also reads as true.
            get { return (hibernateSession.FlushMode != FlushMode.Commit); }
            set
            {
                if (value == true)
                    hibernateSession.FlushMode = FlushMode.Auto;
                else
                    hibernateSession.FlushMode = FlushMode.Commit;
            }
        }

        public override ITransaction BeginTransaction(System.Data.IsolationLevel isolationLevel)
        {
            this.isolationLevel = isolationLevel;
            this.transaction = new HibernateTransaction(hibernateSession, isolationLevel);
            return transaction;
		}

		public override void CommitTransaction() 
		{
			if(transaction != null) {
				transaction.Commit();
				// Disposing and clearing the field makes Transaction return null afterwards, and a
				// second commit or rollback does nothing.
				transaction.Dispose();
				transaction = null;
            }
		}

		public override void RollbackTransaction() 
		{
            if (transaction != null) {
				transaction.Rollback();
				transaction.Dispose();
				transaction = null;
			}
		}
		
		public ISession HibernateSession 
		{
			get 
			{
				return hibernateSession;
			}
		}

		public override void Flush()
		{
			if ( !isFlushing )
			{
				isFlushing = true;
				try
				{
					hibernateSession.Flush();
				}
				finally
				{
					isFlushing = false;
				}
			}
		}

		public override void Clear()
		{
			hibernateSession.Clear();
		}

		public override void Dispose()
		{
			hibernateSession.Dispose();
		}

        internal void GenerateSchema()
        {
            // The first export only drops the schema and the second drops and creates it, both
            // over this session's connection and without writing a script.
            new NHibernate.Tool.hbm2ddl.SchemaExport(HibernateUtilities.Instance.Configuration).Execute(false, true, true, hibernateSession.Connection, null);
            new NHibernate.Tool.hbm2ddl.SchemaExport(HibernateUtilities.Instance.Configuration).Execute(false, true, false, hibernateSession.Connection, null);
        }

        internal void UpdateSchema()
        {
            // Applies schema changes without printing the script, using connections from the
            // configuration rather than this session.
            new NHibernate.Tool.hbm2ddl.SchemaUpdate(HibernateUtilities.Instance.Configuration).Execute(false, true);
        }

        public override void Reassociate(IEntity entity)
        {
            // Update attaches a detached instance to this session so that later flushes persist
            // it.
            if (HibernateUtilities.Instance.IsEntityMapped(entity.GetType()))
                hibernateSession.Update(entity);
        }
    }
}
