/*
 * Builds an NHibernate session factory through HibernateUtilities and opens Cornerstone sessions
 * from it. Configure must run first, because CreateSession returns null until it succeeds. Each
 * session is opened with its own EntityInterceptor and wrapped in a HibernateDatabaseSession.
 */
using System;
using System.Diagnostics;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Tool.hbm2ddl;
using NHibernate.Bytecode;
using NHibernate.Connection;
using Environment = System.Environment;

using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Hibernate
{
	/// <summary>
	/// An SessionFactory that implements the Cornerstone IPersistenceSessionFactory 
	/// interface and wraps an instance of Hibernate ISessionFactory
	/// </summary>
	public class HibernateSessionFactory : IPersistenceSessionFactory
	{
		#region variables

		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(HibernateSessionFactory));

		private ISessionFactory sessionFactory;

		#endregion
		
		#region constructor

		public HibernateSessionFactory()
		{
		}

		#endregion
		
		#region IPersistenceSessionFactory implementation

        /// <summary>
        /// Calls HibernateUtilities.Configure
        /// </summary>
        public void Configure(PersistenceScheme scheme)
        {
            log.Debug("Reconfiguring...");
            // Any other scheme skips configuration and leaves a previously built factory in place.
            if (scheme == PersistenceScheme.SqlServer || scheme == PersistenceScheme.Sqlite)
            {
                try
                {
                    HibernateUtilities.Instance.Configure(scheme);
                    // If HibernateUtilities returned early on an empty connection string, this
                    // copies whatever factory it held before, which is null on first use.
                    sessionFactory = HibernateUtilities.Instance.SessionFactory;
                    log.Debug("Built session factory");
                }
                catch (Exception e)
                {
                    log.Fatal("Failed to initialize Hibernate Session Factory", e);
                    // Breaks into an attached debugger, except on MacOSX, then clears the factory
                    // so CreateSession returns null, and rethrows to the caller.
                    if (Environment.OSVersion.Platform != PlatformID.MacOSX && Debugger.IsAttached)
                        Debugger.Break();
                    sessionFactory = null;
                    throw;
                }
            }
            log.Debug("Reconfigured");
        }

		/// <summary>
		/// Opens a new session, unless this factory has not been configured yet, in 
		/// which case it returns null.
		/// </summary>
        public IPersistenceSession CreateSession()
		{
			HibernateDatabaseSession result = null;
			// A new interceptor instance is created for each session, so interceptor state is not
			// shared between sessions from this method.
			if(sessionFactory != null) 
				result = new HibernateDatabaseSession(sessionFactory.OpenSession(new EntityInterceptor()));
			return result;
		}

		#endregion

	}
}
