/*
 * Reads the IPv4 routing table through the Windows IP Helper API and returns it as managed
 * structs. GetIpForwardTable calls the native function twice. The first call has no buffer and
 * learns the size needed. The second fills an unmanaged buffer of that size, which the code walks
 * row by row and frees before returning. The enums and the struct mirror the native constants and
 * row layout.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;


namespace garviNo.Cornerstone.Utility
{
    public static class Win32IpHelper
    {
        [DllImport("Iphlpapi.dll", EntryPoint = "GetIpForwardTable")]
        private static extern uint RawGetIpForwardTable(IntPtr pIpForwardTable,
                                                      ref uint dwSize,
                                                      [MarshalAs(UnmanagedType.Bool)]bool bOrder);

        public static MIB_IPFORWARDROW[] GetIpForwardTable(bool bOrder)
        {
            IntPtr table = IntPtr.Zero;
            uint size = 0;
            MIB_IPFORWARDROW[] mib = null;

            try
            {
                uint rv = RawGetIpForwardTable(table, ref size, bOrder);

                // With a null buffer the native call is expected to report INSUFFICIENT_BUFFER and
                // write the size it needs. Any other code, NO_ERROR included, is thrown as a
                // Win32Exception.
                if (rv != (uint)ERROR.INSUFFICIENT_BUFFER)
                    throw new Win32Exception((int)rv, "unable to obtain IPv4 routing table buffer size");

                table = Marshal.AllocHGlobal((int)size);


                rv = RawGetIpForwardTable(table, ref size, bOrder);

                if (rv != 0)
                    throw new Win32Exception((int)rv, "unable to copy IPv4 routing table to output buffer");

                // The buffer starts with a four-byte row count, followed by the rows packed back
                // to back, each SizeOf bytes long. A count of 0 gives an empty array.
                uint rows = (uint)Marshal.ReadInt32(table);
                IntPtr rowPtr = new IntPtr((long)table + 4/*sizeof(uint)*/);

                mib = new MIB_IPFORWARDROW[rows];

                for (uint i = 0; i < rows; i++)
                {
                    mib[i] = (MIB_IPFORWARDROW)Marshal.PtrToStructure(rowPtr, typeof(MIB_IPFORWARDROW));
                    rowPtr = IntPtr.Add(rowPtr, MIB_IPFORWARDROW.SizeOf);
                }
            }
            catch (Exception) { throw; }
            finally
            {
                // This runs on success and on a throw. FreeHGlobal does nothing for IntPtr.Zero,
                // which covers a failure before allocation.
                Marshal.FreeHGlobal(table);
                table = IntPtr.Zero;
            }

            return mib;
        }
        #region P/Invoke Wrapper Methods + Structures

        public enum ERROR : uint
        {
            NO_ERROR = 0,
            INSUFFICIENT_BUFFER = 122,
            INVALID_PARAMETER = 87,
            NO_DATA = 232,
            NOT_SUPPORTED = 50,
        }

        public enum MIB_IPROUTE_TYPE : uint
        {
            OTHER = 1,
            INVALID = 2,
            DIRECT = 3,
            INDIRECT = 4
        }

        public enum MIB_IPPROTO : uint
        {
            OTHER = 1,
            LOCAL = 2,
            NETMGMT = 3,
            ICMP = 4,
            EGP = 5,
            GGP = 6,
            HELLO = 7,
            RIP = 8,
            IS_IS = 9,
            ES_IS = 10,
            CISCO = 11,
            BBN = 12,
            OSPF = 13,
            BGP = 14,
            NT_AUTOSTATIC = 10002,
            NT_STATIC = 10006,
            NT_STATIC_NON_DOD = 10007
        }

        /// <summary>
        /// The struct has fourteen four-byte fields in declared order, since the uint-backed enums
        /// also take four bytes. That gives 14 x 4 = 56, the stride SizeOf returns. Adding,
        /// removing or resizing a field breaks the row walk in GetIpForwardTable.
        /// </summary>
        public struct MIB_IPFORWARDROW
        {
            public uint dwForwardDest;
            public uint dwForwardMask;
            public uint dwForwardPolicy;
            public uint dwForwardNextHop;
            public uint dwForwardIfIndex;
            public MIB_IPROUTE_TYPE ForwardType;
            public MIB_IPPROTO ForwardProto;
            public uint dwForwardAge;
            public uint dwForwardNextHopAS;
            public uint dwForwardMetric1;
            public uint dwForwardMetric2;
            public uint dwForwardMetric3;
            public uint dwForwardMetric4;
            public uint dwForwardMetric5;

            public static int SizeOf
            {
                get { return 56; }
            }
        }
        #endregion
    }
}
