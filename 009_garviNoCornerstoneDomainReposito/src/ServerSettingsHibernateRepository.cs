using System.Reflection;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Utility;
using NHibernate;
using NHibernate.Criterion;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// This provides the methods that allow CRUD operations on the 
    /// ServerSettings entity.
    /// </summary>
    public class ServerSettingsHibernateRepository : HibernateRepository<IServerSettings>, IServerSettingsRepository
    {
        /// <summary>
        /// Get the Version Information of both the Application and the Database
        /// for which the application is executing against
        /// </summary>
        /// <returns>version information</returns>
        public IApplicationProperties GetCornerstoneVersionInformation()
        {

            // The container-resolved properties object is filled in place, so every holder of the
            // same instance sees these values.
            IApplicationProperties applicationProperties = ApplicationContainer.Instance.ResolveConcrete<IApplicationProperties>();
            // The version comes from the assembly that contains this repository, not necessarily
            // from the entry application.
            applicationProperties.ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            applicationProperties.DatabaseVersion = GetDatabaseVersion();
            applicationProperties.IsDatabaseAvailable = ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().IsDatabaseAvailable();

            return applicationProperties;
        }

        /// <summary>
        /// Get the Version of the application from the database
        /// </summary>
        /// <returns>version information</returns>
        public string GetDatabaseVersion()
        {
            return ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().GetDatabaseVersion();
        }



    }
}
