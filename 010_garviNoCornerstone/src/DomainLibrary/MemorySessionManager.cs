/*
 * Hands out one in-memory session for the life of the manager.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
	public class MemorySessionManager : IPersistenceSessionManager
	{
		private IPersistenceSession session  = new MemoryPersistenceSession();

		public MemorySessionManager()
		{
		}

		/// <summary>
		/// Runs the work directly on the shared session; the session type is ignored and nothing is
		/// committed or rolled back around it.
		/// </summary>
		public void DoTransactedWork(SessionType sessionType, SessionWork.DoTransactedWork work)
		{
			work.Invoke(session);
		}

		public IPersistenceSession GetSession()
		{
			return session;
		}

		/// <summary>
		/// The newSession flag is ignored, and the same instance comes back.
		/// </summary>
		public IPersistenceSession GetSession(bool newSession)
		{
			return session;
		}

		public IPersistenceSession GetOpenSession()
		{
			return session;
		}

		public void OpenSession()
		{
		}

		public void KillCurrentSession()
		{
		}

		public void Configure(PersistenceScheme scheme)
		{
		}

		public void LockDatabase()
		{
		}
	}
}
