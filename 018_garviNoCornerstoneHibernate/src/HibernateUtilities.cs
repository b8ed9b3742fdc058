using System;

using NHibernate;
using NHibernate.Cfg;

using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone;
using garviNo.Cornerstone.InfrastructureUtility;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Hibernate
{
    /// <summary>
    /// Managed Hibernate Config and SessionFactory at a global level.
    /// </summary>
    public class HibernateUtilities
    {
        /// <summary>
        /// Keyed by type; registering the same type twice just overwrites the entry.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Type, string> mappedTypes = new System.Collections.Generic.Dictionary<System.Type, string>();

        /// <summary>
        /// Our Session Factory for creating Hibernate Sessions.
        /// </summary>
        private NHibernate.ISessionFactory sessionFactory;

        private FluentConfiguration fluentConfiguration;

        /// <summary>
        /// Our single instance of this class
        /// </summary>
        private static HibernateUtilities instance;

        /// <summary>
        /// A logger for this class.
        /// </summary>
        private static garviNo.Cornerstone.Utility.ILog log;

        /// <summary>
        /// The logger is resolved before the instance is built, and both happen on first access to
        /// the class.
        /// </summary>
        static HibernateUtilities()
        {
            log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(HibernateUtilities));
            instance = new HibernateUtilities();
        }

        private HibernateUtilities()
        {
        }

        /// <summary>
        /// Returns the single instance of this class.
        /// </summary>
        public static HibernateUtilities Instance
        {
            get
            {
                return instance;
            }
        }

        public void RegisterMappedEntity(Type entityType)
        {
            // Only the key matters: IsEntityMapped checks nothing else.
            mappedTypes[entityType] = entityType.ToString();
        }

        public bool IsEntityMapped(Type entityType)
        {
            return mappedTypes.ContainsKey(entityType);
        }

        public void TearDownHibernate()
        {
            // Only forgets the mapped types; the session factory and configuration are kept.
            mappedTypes.Clear();
        }

        #region Hibernate config/session methods

        /// <summary>
        /// Returns our Hibernate SessionFactory.
        /// This value may be null depending on server startup state.
        /// </summary>
        public NHibernate.ISessionFactory SessionFactory
        {
            get { return sessionFactory; }
        }

        public FluentConfiguration FluentConfiguration
        {
            get { return fluentConfiguration; }
        }

        /// <summary>
        /// The NHibernate configuration the session factory was built from.
        /// </summary>
        public NHibernate.Cfg.Configuration Configuration { get; private set; }

        /// <summary>
        /// Permits runtime configuration changes to be made to Hibernate.
        /// Pass in a lambda expression to invoke special Hibernate configuration
        /// </summary>
        public void ExposeConfig(Action<NHibernate.Cfg.Configuration> handler)
        {
            // Fails with a null reference until Configure has built fluentConfiguration.
            fluentConfiguration.ExposeConfiguration(handler);
        }

        /// <summary>
        /// Builds our SessionFactory using the database connection string from the infrastructure settings.
        /// </summary>
        public void Configure(PersistenceScheme scheme)
        {
            // Other schemes leave the factory and configuration unchanged.
            if (scheme == PersistenceScheme.SqlServer || scheme == PersistenceScheme.Sqlite)
            {
                string connectionString = null;

                    // Only a non-empty setting is taken, so null and empty both end in the error
                    // below.
                    IInfrastructureSettings infrastructure = ApplicationContainer.Instance.ResolveConcrete<IInfrastructureSettings>();
                    if (string.IsNullOrEmpty(infrastructure.DatabaseConnectionString) == false)
                        connectionString = infrastructure.DatabaseConnectionString;

                if (string.IsNullOrEmpty(connectionString))
                {
                    log.Error("Empty database connection string");
                    // Returning early keeps any factory built by an earlier call.
                    return;
                }

                log.Debug("Using configured database connection string");
                fluentConfiguration = Fluently.Configure().ProxyFactoryFactory("NHibernate.Bytecode.DefaultProxyFactoryFactory, NHibernate");
                // Mobile uses the embedded SQLite setup; Server uses SQL Server 2008.
                if (scheme == PersistenceScheme.Sqlite)
                    fluentConfiguration.Database(CornerstoneSQLiteConfiguration.Standard.ConnectionString(connectionString));
                else
                    fluentConfiguration.Database(MsSqlConfiguration.MsSql2008.ConnectionString(connectionString));
                IPersistenceConfiguration config = ApplicationContainer.Instance.ResolveConcrete<IPersistenceConfiguration>();
                // The configuration must be handed over before MapEntities, since Map adds
                // mappings to it.
                config.Configuration = fluentConfiguration;
                config.MapEntities();
                // Building must come last: mappings added after this are not in the factory.
                Configuration = fluentConfiguration.BuildConfiguration();
                sessionFactory = Configuration.BuildSessionFactory();
            }
        }
        #endregion
    }
}
