using System.Data;
using garviNo.Cornerstone.DomainLibrary;


namespace garviNo.Cornerstone.Repositories
{
  /// <summary>
  /// Session for testing that keeps no data. Only the transaction state is tracked.
  /// </summary>
  public class MemoryPersistenceSession : BasePersistenceSession
  {
    private IsolationLevel isolationLevel;
    private ITransaction transaction;

    /// <summary>
    /// constructor
    /// </summary>
    public MemoryPersistenceSession()
    {
    }

    /// <summary>
    /// The isolation level
    /// </summary>
    public override IsolationLevel IsolationLevel 
    {
      get { return isolationLevel; }
    }

    /// <summary>
    /// The transaction
    /// </summary>
    public override ITransaction Transaction
    {
      get { return transaction; }
    }

    /// <summary>
    /// Begins a new transaction
    /// </summary>
    /// <param name="isolationLevel">The isolation level</param>
    /// <returns>The new transaction</returns>
    public override ITransaction BeginTransaction(IsolationLevel isolationLevel)
    {
      // The level is stored on the session so IsolationLevel reports the last level requested.
      this.isolationLevel = isolationLevel;
      // A new transaction replaces any transaction still open, without committing it or disposing
      // it.
      transaction = new MemoryTransaction(isolationLevel);
      return transaction;
    }

    /// <summary>
    /// Commit the transaction
    /// 
    /// </summary>
    public override void CommitTransaction()
    {
      if (transaction != null)
      {
        // The transaction is disposed and the field cleared, so a second commit or a rollback
        // after this does nothing.
        transaction.Commit();
        transaction.Dispose();
        transaction = null;
      }
    }

    /// <summary>
    /// Rollback
    /// </summary>
    public override void RollbackTransaction()
    {
      if (transaction != null)
      {
        // When no transaction is open, a rollback does nothing and does not throw.
        transaction.Rollback();
        transaction.Dispose();
        transaction = null;
      }
    }

    /// <summary>
    /// Flush the transaction
    /// </summary>
    public override void Flush()
    {
    }

    /// <summary>
    /// Clear current transaction
    /// </summary>
    public override void Clear()
    {
    }

    /// <summary>
    /// Dispose of the transaction
    /// </summary>
    public override void Dispose()
    {
    }

    /// <summary>
    /// Refresh an entity
    /// </summary>
    /// <param name="entity">The entity to reassociate</param>
    public override void Reassociate(IEntity entity)
    {
    }
  }
}
