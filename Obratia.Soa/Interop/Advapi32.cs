/*
 * Declares Win32 registry and access-token functions from advapi32.dll for platform invoke,
 * together with the root keys, access masks and privilege constants they take. RegOpenKeyEx opens
 * a subkey under a root handle and returns the handle that the RegQueryValueEx and RegSetValueEx
 * overloads then use. For privileges, OpenProcessToken yields a token, LookupPrivilegeValue fills
 * a LUID, and AdjustTokenPrivileges takes both in a TokenPriviledges record.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Interop
{
    /// <summary>
    /// Uses platform invoke to call sets of os interop methods
    /// </summary>
    public static class Advapi32
    {
        /// <summary>
        /// Predefined root key handles passed as hKey to RegOpenKeyEx.
        /// </summary>
        public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(2147483649u);        
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(2147483650u);
        /// <summary>
        /// Access rights combined with | for the sam argument; the WOW64 flags select the 64-bit or
        /// 32-bit registry view.
        /// </summary>
        public static int KEY_QUERY_VALUE = 1;
        public static int KEY_SET_VALUE = 2;
        public static int KEY_CREATE_SUB_KEY = 4;
        public static int KEY_ENUMERATE_SUB_KEYS = 8;
        public static int KEY_WOW64_64KEY = 256;
        public static int KEY_WOW64_32KEY = 512;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

        /// <summary>
        /// Passing a zero data pointer returns only the value's type and its byte size in dataSize,
        /// without reading the data.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", SetLastError = false, CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(UIntPtr keyBase, string valueName, int reserved, out Microsoft.Win32.RegistryValueKind type, IntPtr zero, ref int dataSize);

        /// <summary>
        /// Under Win32, dataSize counts bytes, while a StringBuilder's capacity counts characters.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(UIntPtr keyBase, string valueName, int reserved, out Microsoft.Win32.RegistryValueKind type, StringBuilder data, ref int dataSize);

        /// <summary>
        /// Reads a DWORD value into data; dataSize carries the 4-byte size.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegQueryValueEx(UIntPtr keyBase, string valueName, int reserved, out Microsoft.Win32.RegistryValueKind type, ref int data, ref int dataSize);       

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern int RegSetValueEx(UIntPtr hKey, [MarshalAs(UnmanagedType.LPStr)] string lpValueName, int Reserved, Microsoft.Win32.RegistryValueKind dwType, byte[] lpData, int cbData);  


        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)] 
        public static extern bool OpenProcessToken(IntPtr process, int access, ref IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LookupPrivilegeValue(string host, string name, ref long luid);
        
        [DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
        public static extern bool AdjustTokenPrivileges(IntPtr handle, bool disable, ref TokenPriviledges next, int length, IntPtr previous, int used);

        /// <summary>
        /// OpenProcessToken access rights for reading and changing a token's privileges.
        /// </summary>
        public const int TOKEN_QUERY = 0x0008;
        public const int TOKEN_ADJUST_PRIVILEGES = 0x0020;

        public const string SE_MANAGE_VOLUME_NAME = "SeManageVolumePrivilege";
        /// <summary>
        /// Flag placed in Attribute to turn the privilege on.
        /// </summary>
        public const int SE_PRIVILEGE_ENABLED = 0x00000002;

        /// <summary>
        /// Pack=1 keeps Luid at offset 4, right after Count, matching a single-entry
        /// TOKEN_PRIVILEGES of 16 bytes; default alignment would pad the long out to offset 8.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack=1)]
        public struct TokenPriviledges
        {
            public int Count;
            public long Luid;
            public int Attribute;
        };
    }
}
