namespace garviNo.Cornerstone.Utility
{
    public static class NetworkHelper
    {
        public static int GetDefaultMulticastInterfaceIndex()
        {
            // Stays -1 off Windows, or when no default-route row qualifies.
            int multicastInterfaceIndex = -1;

            if (Platform.isWindows)
            {
                Win32IpHelper.MIB_IPFORWARDROW[] ipForwardTable = Win32IpHelper.GetIpForwardTable(true);
                uint maxOption = uint.MaxValue;
                // We want to find the next valid hop. 
                foreach (Win32IpHelper.MIB_IPFORWARDROW ipForwardEntry in ipForwardTable)
                {
                    // If we reach an entry where dest isn't null, then we're past the static routes.
                    if (ipForwardEntry.dwForwardDest > 0)
                    {
                        break;
                    }

                    // metric 1 is equivalent to distance between this host and the hop.
                    if (ipForwardEntry.dwForwardMetric1 < maxOption)
                    {
                        maxOption = ipForwardEntry.dwForwardMetric1;
                        multicastInterfaceIndex = (int)ipForwardEntry.dwForwardIfIndex;
                    }
                }
            }

            return multicastInterfaceIndex;
        }
    }
}
