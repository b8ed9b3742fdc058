/*
 * Declares read-only license properties plus Start, BroadcastLicenseInfo and writing a signed
 * license from a string. Two dongle callbacks return a bool: connection takes a volume and serial
 * number, and disconnection takes only the volume.
 */
namespace garviNo.Desktop
{
    using System;

    public interface ILicenseManager
    {
        void Start();
        bool IsLicenseValid { get; }
        bool IsTrialLicense { get; }

        bool IsAutoUpdateValid { get; }

        void BroadcastLicenseInfo();

        void WriteLocalLicenseFile(string SignedLicenseFile);

        DateTime StartDate { get; }
        bool EnableStudentTablet { get; }
        bool EnableCloudDevice { get; }
        int MaxConnectedDevices { get; }
        int MaxConnectedSrsDevicesPerSession { get; }

        bool LicenseDongleConnected(string volume, string serialNumber);
        bool LicenseDongleDisconnected(string volume);
    }
}
