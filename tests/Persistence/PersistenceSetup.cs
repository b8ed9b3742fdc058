/*
 * Builds the service registrations that a persistence test needs in the shared
 * ApplicationContainer. It covers a fresh SQLite file path, the Hibernate session, database and
 * configuration services bound to that file, the entity classes, and repository implementations
 * found by reflection. RegisterHibernate calls RegisterCommon first and RegisterRepositories last.
 * A test therefore calls NewDatabaseFile and passes the result to RegisterHibernate before it
 * resolves anything. Every registration goes into the one ApplicationContainer.Instance.
 */
using System;
using System.IO;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Domain.Repositories.Mappings;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Hibernate.NativeDatabaseSupport;
using garviNo.Cornerstone.InfrastructureUtility;
using garviNo.Cornerstone.Utility;

namespace Tests.Persistence
{
    /// <summary>
    /// Registers the persistence services, the entities and one family of repositories the way a
    /// program's configuration does, with the database in a temporary file.
    /// </summary>
    public static class PersistenceSetup
    {
        public static string NewDatabaseFile()
        {
            // A new Guid on each call gives every caller a distinct file name, so no two tests
            // share a database. Only the path is built here; nothing is created on disk.
            return Path.Combine(Path.GetTempPath(), "cornerstone-" + Guid.NewGuid() + ".s3db");
        }

        public static void RegisterHibernate(string databaseFile)
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            RegisterCommon();
            // New=true and BinaryGUID=false are System.Data.SQLite connection options. They make a
            // new database file and store GUIDs as text rather than as binary.
            c.RegisterInstanceAsSingleton<IInfrastructureSettings>(new InfrastructureSettings { DatabaseConnectionString = "Data Source=" + databaseFile + ";Version=3;New=true;BinaryGUID=false" });
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(HibernateSessionFactory));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            c.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(HibernateDatabaseManager));
            c.RegisterTypeAsSingleton(typeof(INativeDatabaseSupport), typeof(SQLiteHibernateSupport));
            c.RegisterTypeAsSingleton(typeof(IPersistenceConfiguration), typeof(CornerstonePersistenceConfiguration));
            // Passing the open generic type selects the Hibernate family: only repository classes
            // that have HibernateRepository<T> somewhere in their base chain get registered.
            RegisterRepositories(typeof(HibernateRepository<>));
        }

        public static void RegisterCommon()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            c.RegisterTypeAsSingleton(typeof(ILogManager), typeof(garviNo.Cornerstone.Log4NetWrapper.LogManagerWrapper));
            c.RegisterTypeAsSingleton(typeof(Cryptography.IHasher), typeof(Cryptography.Hasher));
            c.RegisterTypeAsSingleton(typeof(IApplicationProperties), typeof(ApplicationProperties));
            // Unlike the singletons above, this is registered as a normal instance rather than a
            // singleton.
            c.RegisterTypeAsNormalInstance(typeof(ISchemaGenerationAttributes), typeof(SchemaGenerationAttributes));
            // An entity is any concrete class in the entities namespace that has a parameterless
            // constructor. Abstract classes and classes that need constructor arguments are
            // skipped.
            var entities = typeof(garviNo.Cornerstone.Domain.Entities.Role).Assembly.GetTypes()
                .Where(t => t.Namespace == "garviNo.Cornerstone.Domain.Entities" && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (Type entity in entities)
            {
                // The contract is found by naming convention. For example, a class Role maps to an
                // interface IRole only if Role implements it. A class without such an interface is
                // left unregistered.
                Type contract = entity.GetInterface("I" + entity.Name);
                if (contract != null)
                    c.RegisterTypeAsNormalInstance(contract, entity);
            }
        }

        /// <summary>
        /// Each repository interface gets the implementation built on the given generic base.
        /// </summary>
        public static void RegisterRepositories(Type genericBase)
        {
            // A class qualifies when it is concrete, sits in the same namespace as IRoleRepository
            // and derives from genericBase, so one assembly can hold several repository families
            // side by side.
            var repositories = typeof(IRoleRepository).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(IRoleRepository).Namespace && t.IsClass && !t.IsAbstract && DerivesFrom(t, genericBase));
            foreach (Type repository in repositories)
            {
                // Every interface of that namespace whose name ends in "Repository" is mapped to
                // the class, so one class can serve a specific contract and a shared one at once.
                foreach (Type contract in repository.GetInterfaces().Where(i => i.Namespace == typeof(IRoleRepository).Namespace && i.Name.EndsWith("Repository")))
                    ApplicationContainer.Instance.RegisterTypeAsSingleton(contract, repository);
            }
        }

        private static bool DerivesFrom(Type type, Type genericBase)
        {
            // Only base types are walked, not the type itself. Each is compared by its open
            // definition, so a class deriving from HibernateRepository<Role> matches
            // HibernateRepository<>.
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == genericBase)
                    return true;
            }
            return false;
        }
    }
}
