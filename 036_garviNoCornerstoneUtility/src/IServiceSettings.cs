/*
 * Holds the service endpoint addresses as Uri values, together with a user name and serial key,
 * all settable by callers.
 */
using System;

namespace garviNo.Cornerstone.Utility
{
    public interface IServiceSettings
    {
        Uri ServiceUri { get; set; }
        Uri MasterServiceUri { get; set; }
        Uri HostUri { get; set; }
        Uri GarviNoServiceUri { get; set; }
        Uri WebClickerUri { get; set; }
        Uri PaymentProcessorUri { get; set; }
        string UserName { get; set; }
        string SerialKey { get; set; }
    }
}
