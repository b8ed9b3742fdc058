/*
 * Licensing service that lists USB devices and returns a hardware identifier.
 */
using System.Collections.Generic;
using FlowDomain;

namespace garviNo.FlowUtils.Services
{
    public interface ILicenseUtils
    {
        List<UsbVolumeInfo> GetUsbDevices();
        string GetHostHardwareId();
    }
}
