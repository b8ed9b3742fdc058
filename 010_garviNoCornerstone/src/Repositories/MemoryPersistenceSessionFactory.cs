using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Repositories
{
  public class MemoryPersistenceSessionFactory : IPersistenceSessionFactory
  {
    /// <summary>
    /// Default constructor
    /// </summary>
    public MemoryPersistenceSessionFactory()
    {
    }

    /// <summary>
    /// Returns a new session
    /// </summary>
    public IPersistenceSession CreateSession()
    {
      // Each call returns a new session. The sessions share no transaction and no state.
      return new MemoryPersistenceSession();
    }

    /// <summary>
    /// Configure the session factory
    /// </summary>
    /// <param name="scheme">The persistence scheme</param>
    public void Configure(PersistenceScheme scheme)
    {
    }
  }
}
