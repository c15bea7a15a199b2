/*
 * P/Invoke declarations for the Windows IP Helper routing calls, which add, delete, change and
 * list IPv4 forwarding routes. The first three calls pass a MIB_IPFORWARDROW by reference. Each
 * int result is a Win32 status code, with zero meaning success. GetIpForwardTable writes the route
 * table into a byte array supplied by the caller, and bOrder asks for the table to be sorted.
 */
namespace Obratia.Soa.Interop
{
    using System;
    using System.Security;
    using System.Runtime.InteropServices;

    public static class Iphlpapi
    {
        [DllImport("Iphlpapi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        public static extern int CreateIpForwardEntry(ref MIB_IPFORWARDROW pRoute);

        [DllImport("Iphlpapi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        public static extern int DeleteIpForwardEntry(ref MIB_IPFORWARDROW pRoute);

        [DllImport("Iphlpapi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        public static extern int SetIpForwardEntry(ref MIB_IPFORWARDROW pRoute);

        [DllImport("Iphlpapi.dll")]
        [return: MarshalAs(UnmanagedType.U4)]
        public static extern int GetIpForwardTable(byte[] pIpForwardTable, out int pdwSize, bool bOrder);

        /// <summary>
        /// Sequential layout with 4-byte packing matches the native row: fourteen 32-bit fields, 56
        /// bytes in all. The address and mask fields hold IPv4 values in network byte order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct MIB_IPFORWARDROW
        {
            public uint dwForwardDest;
            public uint dwForwardMask;
            public uint dwForwardPolicy;
            public uint dwForwardNextHop;
            public Int32 dwForwardIfIndex;
            public uint dwForwardType;
            public uint dwForwardProto;
            public uint dwForwardAge;
            public uint dwForwardNextHopAS;
            public Int32 dwForwardMetric1;
            public Int32 dwForwardMetric2;
            public Int32 dwForwardMetric3;
            public Int32 dwForwardMetric4;
            public Int32 dwForwardMetric5;
        }
    }
}
