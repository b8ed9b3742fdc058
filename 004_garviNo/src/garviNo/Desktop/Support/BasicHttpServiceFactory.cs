/*
 * Builds WCF clients for six remote services over plain BasicHttp, each pointed at an endpoint
 * named by a fixed ".svc" file name. Every public factory method runs the same steps:
 * CheckForGarviNoServiceUri, then a fresh binding from GetBinding, then GetGarviNoServiceEndpoint
 * from the base class, then a new client from that binding and endpoint. The service settings are
 * resolved once in the constructor and read on every call. The warning about a missing service
 * address is shown at most once for each factory instance.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Utility;
using garviNo.SteamPunkDesktop.StarfishActivationService;
using garviNo.SteamPunkDesktop.StarfishErrorReportingService;
using garviNo.SteamPunkDesktop.StarfishFirmwareUpdateService;
using garviNo.SteamPunkDesktop.StarfishRegistrationService;
using garviNo.SteamPunkDesktop.StarfishSoftwareUpdateService;
using garviNo.SteamPunkDesktop.StarfishUsageReportingService;

namespace garviNo.Desktop.Support
{
    /// <summary>
    /// Implementation of <code>IServiceFactory</code> used for connecting to services hosted in a BasicHttp context.
    /// </summary>
    public class BasicHttpServiceFactory : ServiceFactoryBase, IServiceFactory
    {
        public BasicHttpServiceFactory()
        {
            // Resolved once per factory, so GarviNoServiceUri is read from this same settings
            // object on every client creation.
            Settings = ApplicationContainer.Instance.ResolveConcrete<IServiceSettings>();
        }

        /// <summary>
        /// Static, so one logger is shared by all factory instances and exists before any
        /// constructor runs.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(BasicHttpServiceFactory));
        /// <summary>
        /// Per instance: each new factory can show the missing-address warning once more.
        /// </summary>
        private bool hasWarnedUnreachable;

        public ActivationServiceClient CreateStarfishActivationServiceClient()
        {
            string serviceName = "ActivationService.svc";
            // The check only logs and warns; it never throws, so the client below is still built
            // when the address is missing.
            CheckForGarviNoServiceUri(serviceName);
            return new ActivationServiceClient(GetBinding(), GetGarviNoServiceEndpoint(serviceName));
        }

        public ErrorReportingServiceClient CreateStarfishErrorReportingServiceCleint()
        {
            string serviceName = "ErrorReportingService.svc";
            CheckForGarviNoServiceUri(serviceName);
            return new ErrorReportingServiceClient(GetBinding(), GetGarviNoServiceEndpoint(serviceName));
        }

        public RegistrationServiceClient CreateStarfishRegistrationServiceClient()
        {
            string serviceName = "RegistrationService.svc";
            CheckForGarviNoServiceUri(serviceName);
            return new RegistrationServiceClient(GetBinding(), GetGarviNoServiceEndpoint(serviceName));
        }

        public FirmwareUpdateServiceClient CreateStarfishFirmwareUpdateServiceClient()
        {
            string serviceName = "FirmwareUpdateService.svc";
            CheckForGarviNoServiceUri(serviceName);
            return new FirmwareUpdateServiceClient(GetBinding(), GetGarviNoServiceEndpoint(serviceName));
        }

        public SoftwareUpdateServiceClient CreateStarfishSoftwareUpdateServiceClient()
        {
            string serviceName = "SoftwareUpdateService.svc";
            CheckForGarviNoServiceUri(serviceName);
            return new SoftwareUpdateServiceClient(GetBinding(), GetGarviNoServiceEndpoint(serviceName));
        }

        public UsageReportingServiceClient CreateStarfishUsageReportingServiceClient()
        {
            var serviceName = "UsageReportingService.svc";
            CheckForGarviNoServiceUri(serviceName);
            return new UsageReportingServiceClient(GetBinding(), GetGarviNoServiceEndpoint(serviceName));
        }

        /// <summary>
        /// Does nothing when GarviNoServiceUri is set. When it is null, it writes a debug line on
        /// every call, but it queues the user message and the error log only on the first call for
        /// this instance.
        /// </summary>
        private void CheckForGarviNoServiceUri(string serviceName)
        {
            if (Settings.GarviNoServiceUri == null)
            {
                log.Debug("Unable to make call to " + serviceName);
                // We should only warn once to avoid annoying the user.
                if (!hasWarnedUnreachable)
                {
                    // Queued through the application as a deferred error message rather than shown
                    // here, with a title and body taken from DomainStrings.
                    ApplicationContainer.Instance.ResolveConcrete<IApplication>().EnqueueDeferredErrorMessage(DomainStrings.GarviNoServiceUriNotSetMessageTitle,
                        DomainStrings.GarviNoServiceUriNotSetMessageBody);
                    // the code above doesn't log the stack trace. Let's make sure we do at least once.
                    try
                    {
                        // Throwing and catching at once gives the exception a filled stack trace,
                        // which log.Error then records.
                        throw new Exception("GarviNoServiceUri not set");
                    }
                    catch (Exception e)
                    {
                        log.Error("GarviNoServiceUri not Set.", e);
                        // Set only after the user message and error log, so a later call with the
                        // address still null skips both.
                        hasWarnedUnreachable = true;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new binding on each call, so changes to one client's binding never reach
        /// another client.
        /// </summary>
        protected override Binding GetBinding()
        {
            var binding = new BasicHttpBinding(BasicHttpSecurityMode.None);

            // Allow larger XML
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            // Every reader quota is int.MaxValue (2,147,483,647), so large arrays, strings and
            // deeply nested XML are accepted.
            binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
            binding.ReaderQuotas.MaxDepth = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            // If a buffer pool size not set, the WCF client can't consume larger files.
            binding.MaxBufferPoolSize = int.MaxValue;

            binding.MaxBufferSize = int.MaxValue;
            // MaxBufferSize and MaxReceivedMessageSize are set to the same value, so a buffered
            // reply of up to about 2 GB can be received.
            binding.MaxReceivedMessageSize = int.MaxValue;
            // TimeSpan(0, 50, 0) is 0 hours, 50 minutes, 0 seconds; all four timeouts use it.
            binding.SendTimeout = new TimeSpan(0, 50, 0);
            binding.OpenTimeout = new TimeSpan(0, 50, 0);
            binding.CloseTimeout = new TimeSpan(0, 50, 0);
            binding.ReceiveTimeout = new TimeSpan(0, 50, 0);

            // Security settings
            binding.Security.Mode = BasicHttpSecurityMode.None;
            binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            binding.Security.Transport.ProxyCredentialType = HttpProxyCredentialType.None;
            binding.Security.Transport.Realm = "";
            binding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.UserName;
            binding.Security.Message.AlgorithmSuite = System.ServiceModel.Security.SecurityAlgorithmSuite.Default;
            return binding;
        }
    }
}
