/*
 * Runs LicenseManager with no licence file, in a container holding in-memory persistence, a fixed
 * machine fingerprint and a temporary path manager. It checks that the manager falls back to a
 * trial: it writes a marker file, reports the licence valid, and broadcasts a LicenseInfoMessage
 * with an expiry thirty days out and a device limit of 100. Because the registrations go into the
 * shared singleton container, the previous path manager is put back and the temporary directory
 * deleted afterwards.
 */
using System;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Repositories;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Starfish.UsageReporting;
using SteamPunkMessaging;
using Tests.Persistence;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>004 LicenseManager without a licence file: the trial, counted from its marker file.</summary>
    [Collection("Container")]
    public class LicenceTests
    {
        /// <summary>
        /// Points the data and resource paths at a new directory under the temp folder. A GUID
        /// makes it unique per instance, so no marker from an earlier run can shorten the trial.
        /// DefaultDataPath creates its directory on every read, but ResourcesPath does not. The
        /// browse overrides do nothing.
        /// </summary>
        private class TempPaths : PlatformPathManager
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "desktop-licence-" + Guid.NewGuid().ToString("N"));

            public override string ResourcesPath { get { return Path.Combine(Root, "Resources"); } }

            public override string DefaultDataPath
            {
                get
                {
                    string data = Path.Combine(Root, "Data");
                    Directory.CreateDirectory(data);
                    return data;
                }
            }

            public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction) { }

            public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction, Action closeOrCancelAction) { }
        }

        /// <summary>
        /// Gives the licence code the same machine fingerprint on every call.
        /// </summary>
        private class Machine : IFingerprint
        {
            public string FingerprintValue { get { return "test-machine"; } }
        }

        [Fact]
        public void WithoutALicenceFileTheTrialRunsThirtyDaysFromItsMarker()
        {
            ApplicationContainer c = ApplicationContainer.Instance;
            PersistenceSetup.RegisterCommon();
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionFactory), typeof(MemoryPersistenceSessionFactory));
            c.RegisterTypeAsSingleton(typeof(IPersistenceSessionManager), typeof(DesktopSessionManager));
            c.RegisterTypeAsSingleton(typeof(IDatabaseManager), typeof(garviNo.Cornerstone.Repositories.MemoryDatabaseManager));
            PersistenceSetup.RegisterRepositories(typeof(MemoryRepository<>));
            c.RegisterTypeAsSingleton(typeof(IUsageLog), typeof(UsageLog));
            c.RegisterTypeAsSingleton(typeof(IMessageRouter), typeof(MessageRouter));
            c.RegisterInstanceAsSingleton<IFingerprint>(new Machine());
            // The current path manager is captured before the temporary one replaces it, so the
            // finally block can restore it.
            IPlatformPathManager previousPaths = c.IsSingletonMapped<IPlatformPathManager>() ? c.ResolveConcrete<IPlatformPathManager>() : null;
            TempPaths paths = new TempPaths();
            c.RegisterInstanceAsSingleton<IPlatformPathManager>(paths);
            try
            {
                LicenseInfoMessage broadcast = null;
                // The handler is added before Start. The assertions read the broadcast right after
                // Start without waiting, so the message is expected to be sent during Start.
                c.ResolveConcrete<IMessageRouter>().AddHandler<LicenseInfoMessage>(m => broadcast = m);

                LicenseManager licence = new LicenseManager();
                licence.Start();

                Assert.True(licence.IsTrialLicense);
                Assert.True(licence.IsLicenseValid);
                // The trial marker is expected in the data directory under this name.
                Assert.True(File.Exists(Path.Combine(paths.DefaultDataPath, "Filters.dat")));
                // The marker was created just now, so the expiry is today plus 30 days.
                Assert.Equal(DateTime.Today.AddDays(30), broadcast.TrialExpirationDate);
                Assert.Equal(100, broadcast.MaxConnectedDevices);
            }
            finally
            {
                // If no path manager was mapped before, the temporary one stays registered after
                // its directory is deleted.
                if (previousPaths != null)
                {
                    c.RegisterInstanceAsSingleton(previousPaths);
                }
                Directory.Delete(paths.Root, true);
            }
        }
    }
}
