namespace garviNo.Cornerstone.DomainLibrary
{
	/// <summary>
	/// A manger for the persistence management session.
	/// </summary>
	public interface IPersistenceSessionManager
	{
		/// <summary>
		/// As a best practice, use this method should always be used when trying to get repository level data.  This method will create a session in the storage.
		/// source dependent on the storage source.  You would call this when doing ServiceMethods or commands.
		/// </summary>
		/// <param name="sessionType"></param>
		/// <param name="work"></param>
		void DoTransactedWork(SessionType sessionType, SessionWork.DoTransactedWork work);

		/// <summary>
		/// Get the open session and if no open session exists, create a new one.
		/// </summary>
		/// <returns></returns>
		IPersistenceSession GetSession();

		/// <summary>
		/// If there is an open session when requesting a session: 
		///		when newSession is true, it closes the open session (calls Dispose on the session) and opens a new one; and
		/// 	when newSession is false, it returns the current open session
		/// </summary>
		/// <param name="newSession"></param>
		/// <returns></returns>
		IPersistenceSession GetSession(bool newSession);


		/// <summary>
		/// Get the current open session; if it doesn't exist, log an exception
		/// </summary>
		/// <returns></returns>
		IPersistenceSession GetOpenSession();

		/// <summary>
		/// Open another session, whether or not the old one is open
		/// </summary>
		void OpenSession();
        
		/// <summary>
		/// Density beyond common sense for testing demands.
		/// </summary>
		void KillCurrentSession();

		/// <summary>
		/// Configure the session with a preset scheme.
		/// </summary>
		/// <param name="scheme"></param>
		void Configure(PersistenceScheme scheme);

	    /// <summary>
	    /// Stop all database access that doesn't use the current open session.
	    /// </summary>
	    void LockDatabase();

	}
}
