/*
 * Origin of a license: Unknown (-1), Host (0), Usb (1) or Server (2).
 */
namespace FlowDomain
{
    public enum LicenseSource
    {
        Unknown = -1,
        Host,
        Usb,
        Server
    }
}
