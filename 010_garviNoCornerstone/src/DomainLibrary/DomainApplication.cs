/*
 * Builds a version report by resolving an IApplicationProperties from the application container,
 * then filling it from the running assembly's version and the native database support service.
 */
using System;
using System.Reflection;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary.NativeDatabaseSupport;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.DomainLibrary
{
	public class DomainApplication
	{
		public static IApplicationProperties GetCornerstoneVersionInformation()
		{
			var versionInformation = ApplicationContainer.Instance.ResolveConcrete<IApplicationProperties>();
			versionInformation.ApplicationVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			// Database support is resolved again for each query, and an exception from the version
			// lookup leaves the method before availability is checked.
			versionInformation.DatabaseVersion = ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().GetDatabaseVersion();
			versionInformation.IsDatabaseAvailable = ApplicationContainer.Instance.ResolveConcrete<INativeDatabaseSupport>().IsDatabaseAvailable();

			return versionInformation;
		}
	}
}
