/*
 * Wraps an NHibernate transaction that begins as soon as the object is constructed, and passes
 * commit, rollback and dispose on to it.
 */
using NHibernate;
using garviNo.Cornerstone.DomainLibrary;
using ITransaction = garviNo.Cornerstone.DomainLibrary.ITransaction;

namespace garviNo.Cornerstone.Hibernate
{
	public class HibernateTransaction : ITransaction
	{
		private NHibernate.ITransaction transaction;
		/// <summary>
		/// The constructor always overwrites this initial value, so the property reports the level
		/// the transaction began with.
		/// </summary>
		private System.Data.IsolationLevel isolationLevel = System.Data.IsolationLevel.ReadCommitted;

		public HibernateTransaction(NHibernate.ISession session, System.Data.IsolationLevel isolationLevel)
		{
			this.isolationLevel = isolationLevel;
			transaction = session.BeginTransaction(isolationLevel);
        }

		public System.Data.IsolationLevel IsolationLevel 
		{
			get { return isolationLevel; }
		}

        public void Commit()
        {
            transaction.Commit();
        }

        public void Rollback()
        {
            transaction.Rollback();
        }

		public void Dispose() 
		{
			transaction.Dispose();
		}
	}
}
