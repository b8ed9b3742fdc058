/*
 * Declares a factory that returns one client for each of six remote services: activation, error
 * reporting, registration, firmware update, software update and usage reporting. No method takes
 * arguments, so any choice of endpoint or settings rests with the implementation.
 */
using garviNo.SteamPunkDesktop;

namespace garviNo.Desktop.Support
{
    public interface IServiceFactory
    {
        SteamPunkDesktop.StarfishActivationService.ActivationServiceClient CreateStarfishActivationServiceClient();
        SteamPunkDesktop.StarfishErrorReportingService.ErrorReportingServiceClient CreateStarfishErrorReportingServiceCleint();
        SteamPunkDesktop.StarfishRegistrationService.RegistrationServiceClient CreateStarfishRegistrationServiceClient();
        SteamPunkDesktop.StarfishFirmwareUpdateService.FirmwareUpdateServiceClient CreateStarfishFirmwareUpdateServiceClient();
        SteamPunkDesktop.StarfishSoftwareUpdateService.SoftwareUpdateServiceClient CreateStarfishSoftwareUpdateServiceClient();
        SteamPunkDesktop.StarfishUsageReportingService.UsageReportingServiceClient CreateStarfishUsageReportingServiceClient();
    }
}
