using garviNo.SteamPunkDesktop;

namespace garviNo.Desktop.Support
{
    /// <summary>
    /// One factory method per web service client: activation, error reporting, registration,
    /// firmware and software update, and usage reporting.
    /// </summary>
    public interface IServiceFactory
    {
        StarfishActivationService.ActivationServiceClient CreateStarfishActivationServiceClient();
        StarfishErrorReportingService.ErrorReportingServiceClient CreateStarfishErrorReportingServiceCleint();
        StarfishRegistrationService.RegistrationServiceClient CreateStarfishRegistrationServiceClient();
        StarfishFirmwareUpdateService.FirmwareUpdateServiceClient CreateStarfishFirmwareUpdateServiceClient();
        StarfishSoftwareUpdateService.SoftwareUpdateServiceClient CreateStarfishSoftwareUpdateServiceClient();
        StarfishUsageReportingService.UsageReportingServiceClient CreateStarfishUsageReportingServiceClient();
    }
}
