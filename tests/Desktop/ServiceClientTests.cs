/*
 * Runs SoftwareUpdateManager and the service clients made by BasicHttpServiceFactory against a
 * StarfishServicesServer on port 8652. The server's Calls list records each operation with its
 * fields. The constructor runs before each test: it fills the shared container with in-memory
 * persistence, temporary paths, settings pointing at the server and a started LicenseManager, then
 * deletes leftover product registrations. Dispose stops the server, restores the earlier path
 * manager and removes the temp directory. The Container collection stops these tests from running
 * in parallel with other tests that change the same singleton container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Repositories;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Services.ServiceModel.Starfish;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using garviNo.Desktop.Messages;
using garviNo.Desktop.Support;
using garviNo.Starfish.UsageReporting;
using garviNo.SteamPunk.DesktopHost.Configuration;
using SteamPunk.HostSystemUtility;
using StarfishServicesStandIn;
using Tests.Persistence;
using Xunit;

namespace Tests.Desktop
{
    /// <summary>
    /// 004 SoftwareUpdateManager and the Starfish service clients made by BasicHttpServiceFactory,
    /// against the services' stand-in on 127.0.0.1 (the address given through the settings).
    /// </summary>
    [Collection("Container")]
    public class ServiceClientTests : IDisposable
    {
        /// <summary>
        /// Both path getters create their directory on every read and return its full path, so
        /// callers can write files there directly.
        /// </summary>
        private class TempPaths : PlatformPathManager
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "desktop-services-" + Guid.NewGuid().ToString("N"));

            public override string ResourcesPath { get { return Directory.CreateDirectory(Path.Combine(Root, "Resources")).FullName; } }

            public override string DefaultDataPath { get { return Directory.CreateDirectory(Path.Combine(Root, "Data")).FullName; } }

            public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction) { }

            public override void BrowseForFile(string title, BrowseForFileFilterType filterType, Action<string> fileSelectedAction, Action closeOrCancelAction) { }
        }

        private class Machine : IFingerprint
        {
            public string FingerprintValue { get { return "test-machine"; } }
        }

        private readonly TempPaths paths = new TempPaths();
        private readonly IPlatformPathManager previousPaths;
        /// <summary>
        /// The tests read its Calls list, and add files under the temp root's Server directory to
        /// change what it offers.
        /// </summary>
        private readonly StarfishServicesServer services;
        private readonly LicenseManager licence;

        public ServiceClientTests()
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
            // The current path manager is captured before the temporary one replaces it, so
            // Dispose can restore it.
            previousPaths = c.IsSingletonMapped<IPlatformPathManager>() ? c.ResolveConcrete<IPlatformPathManager>() : null;
            c.RegisterInstanceAsSingleton<IPlatformPathManager>(paths);

            // The server keeps its content under Root/Server, which is what lets the first test
            // add a release mid-test. The port is fixed at 8652.
            services = new StarfishServicesServer(Path.Combine(paths.Root, "Server"), 8652);
            services.Start();
            // As Application.Start copies the host settings' address into the service settings.
            c.RegisterInstanceAsSingleton<IHostSettings>(new DesktopHostSettings { GarviNoServiceUri = services.BaseUrl });
            // ServiceSettings takes a Uri, so the server's base URL string is parsed here.
            c.RegisterInstanceAsSingleton<IServiceSettings>(new ServiceSettings { GarviNoServiceUri = new Uri(services.BaseUrl) });
            c.RegisterTypeAsSingleton(typeof(IServiceFactory), typeof(BasicHttpServiceFactory));

            // The manager is started, then registered, so any code that resolves ILicenseManager
            // gets this instance, the one the second test inspects.
            licence = new LicenseManager();
            licence.Start();
            c.RegisterInstanceAsSingleton<ILicenseManager>(licence);
            // The repository singletons outlive a single test, so registrations left by earlier
            // tests are deleted to start clean.
            IProductRegistrationRepository registrations = c.ResolveConcrete<IProductRegistrationRepository>();
            foreach (IProductRegistration old in registrations.GetAll().ToList())
            {
                registrations.Delete(old);
            }
        }

        public void Dispose()
        {
            services.Dispose();
            if (previousPaths != null)
            {
                ApplicationContainer.Instance.RegisterInstanceAsSingleton(previousPaths);
            }
            Directory.Delete(paths.Root, true);
        }

        /// <summary>
        /// Polls every 100 ms, up to 300 times (about 30 seconds). On timeout it returns quietly,
        /// and the assertions that follow report the failure.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void AnUpdateCheckReachesTheUpdateServiceAndOffersOnlyWhatItServes()
        {
            List<SoftwareUpdateAvailabilityMessage> notices = new List<SoftwareUpdateAvailabilityMessage>();
            // The list is locked both in the handler and wherever the test reads it.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<SoftwareUpdateAvailabilityMessage>(m => { lock (notices) notices.Add(m); });
            string staging = Path.Combine(paths.DefaultDataPath, "UpdateStaging");

            // Nothing newer on the server: the check is made (software and standards) and nothing is offered.
            SoftwareUpdateManager none = new SoftwareUpdateManager();
            none.Start();
            // At least two GetVersionInformation calls must be recorded before the first manager
            // is stopped.
            WaitFor(() => services.Calls.Count(call => call.Operation == "GetVersionInformation") >= 2);
            none.Stop();
            // The half-second pause after Stop gives any late download or notice time to show up
            // before the test asserts there was none.
            Thread.Sleep(500);
            // The first recorded call sends the client OS as Linux.
            Assert.Equal("Linux", services.Calls.First().Fields["clientOS"]);
            // The staging directory must be missing or empty.
            Assert.False(Directory.Exists(staging) && Directory.GetFiles(staging).Length > 0);
            lock (notices) Assert.Empty(notices);

            // A newer release and a standards database: the staged update is announced.
            byte[] release = Enumerable.Range(0, 150000).Select(i => (byte)(i * 7)).ToArray();
            Directory.CreateDirectory(Path.Combine(paths.Root, "Server", "Software", "Linux"));
            File.WriteAllBytes(Path.Combine(paths.Root, "Server", "Software", "Linux", "99.1.0.0.zip"), release);
            Directory.CreateDirectory(Path.Combine(paths.Root, "Server", "StandardsDatabase"));
            File.WriteAllText(Path.Combine(paths.Root, "Server", "StandardsDatabase", "StandardsV7.s3db"), "standards");
            SoftwareUpdateManager offered = new SoftwareUpdateManager();
            offered.Start();
            // The test waits until some notice reports the update as downloaded, not just
            // available.
            WaitFor(() => { lock (notices) return notices.Any(n => n.IsUpdateDownloaded); });
            offered.Stop();

            lock (notices) Assert.Contains(notices, n => n.IsUpdateDownloaded && n.AvailableUpdateVersion == "99.1.0.0");
        }

        [Fact]
        public void ReportsReachTheirServicesWhileActivationAndRegistrationAreRefused()
        {
            // The factory builds its clients from the settings registered in the constructor.
            IServiceFactory factory = ApplicationContainer.Instance.ResolveConcrete<IServiceFactory>();
            using (var usage = factory.CreateStarfishUsageReportingServiceClient())
            {
                // Each client is disposed after one call, and each report must come back with
                // Success set.
                Assert.True(usage.ReportUsage(new UsageDTO { Fingerprint = "test-machine", SoftwareVersion = "1.0", ContextKey = "SESSIONID", ContextValue = "1", DetailKey = "SESSION_START", DetailValue = "now" }).Success);
            }
            // CreateStarfishErrorReportingServiceCleint is the factory's method name as it stands.
            using (var errors = factory.CreateStarfishErrorReportingServiceCleint())
            {
                Assert.True(errors.ReportError(new ErrorLogDTO { ErrorType = "IOException", ErrorMessage = "disk full", ExceptionStackTrace = "at Save()", UniqueSystemId = "test-machine", MD5Hash = "00" }).Success);
            }
            // The server recorded the fields it received, so these checks prove the DTO values
            // made it across the wire.
            Assert.Contains(services.Calls, call => call.Operation == "ReportUsage" && call.Fields["DetailKey"] == "SESSION_START" && call.Fields["DetailValue"] == "now");
            Assert.Contains(services.Calls, call => call.Operation == "ReportError" && call.Fields["ErrorMessage"] == "disk full");

            // The licence state is recorded first, so the test can show that a refused activation
            // and registration leave it unchanged.
            bool wasTrial = licence.IsTrialLicense;
            bool wasValid = licence.IsLicenseValid;
            using (var activation = factory.CreateStarfishActivationServiceClient())
            {
                // The server refuses this code, so both Success and IsActivationCodeValid come
                // back false.
                ActivationServiceResult result = activation.ActivateSoftware(new ActivationDTO { ActivationCode = "ABCD-EFGH", Fingerprint = "test-machine" });
                Assert.False(result.Success);
                Assert.False(result.IsActivationCodeValid);
            }
            using (var registration = factory.CreateStarfishRegistrationServiceClient())
            {
                // An empty registration DTO returns IsLicenseValid false.
                Assert.False(registration.RegisterProduct(new ProductRegistrationDTO()).IsLicenseValid);
            }
            Assert.Equal(wasTrial, licence.IsTrialLicense);
            Assert.Equal(wasValid, licence.IsLicenseValid);
            // The refusals must also leave no licence.xml in the data directory.
            Assert.False(File.Exists(Path.Combine(paths.DefaultDataPath, "license.xml")));
        }
    }
}
