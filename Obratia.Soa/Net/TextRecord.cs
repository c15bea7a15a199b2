using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Net
{
    /// <summary>
    /// Static wrappers over the dnssd TXT record helpers. Each call passes the whole array as the
    /// record, so a record must be at most 65535 bytes to fit the ushort length the native
    /// functions take.
    /// </summary>
    public class TextRecord
    {
        [DllImport("dnssd.dll")]
        static extern int TXTRecordContainsKey(ushort length, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] byte[] record, [MarshalAs(UnmanagedType.LPStr)] string key);

        [DllImport("dnssd.dll")]
        static extern IntPtr TXTRecordGetValuePtr(ushort recordLength, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] byte[] record, [MarshalAs(UnmanagedType.LPStr)] string key, out byte valueLength);

        [DllImport("dnssd.dll")]
        static extern ushort TXTRecordGetCount(ushort recordLength, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] byte[] record);

        [DllImport("dnssd.dll")]
        static extern DnsServiceError TXTRecordGetItemAtIndex(ushort recordLength, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] byte[] record, ushort index, ushort keyLength, IntPtr key, out byte valueLength, out IntPtr value);

        /// <summary>
        /// Test if the TXT record contains the specified key.
        /// </summary>
        /// <param name="record">The TXT record.</param>
        /// <param name="key">The key to test.</param>
        /// <returns>True if found, otherwise false.</returns>
        public static bool ContainsKey(byte[] record, string key)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            // The native length is a ushort, so a longer array would be truncated by the cast and
            // the native code would see only part of the record.
            if (record.Length > 65535)
            {
                throw new ArgumentOutOfRangeException("record");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            // The native call returns nonzero for a found key; only exactly 1 is taken as true.
            return TXTRecordContainsKey((ushort)record.Length, record, key) == 1;
        }

        /// <summary>
        /// Get the value for the specified key.
        /// </summary>
        /// <param name="record">The TXT record.</param>
        /// <param name="key">They key to search for.</param>
        /// <returns>The key's value, or null if the key is not found.</returns>
        public static byte[] GetValue(byte[] record, string key)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            if (record.Length > 65535)
            {
                throw new ArgumentOutOfRangeException("record");
            }

            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            byte valueLength = 0;
            // The returned pointer points into the record array itself, so the value is copied out
            // while the array is still pinned for this call.
            IntPtr value = TXTRecordGetValuePtr((ushort)record.Length, record, key, out valueLength);

            if (value == IntPtr.Zero)
            {
                return null;
            }

            // The value length is a byte, so a single value is at most 255 bytes.
            byte[] valueArray = new byte[valueLength];
            Marshal.Copy(value, valueArray, 0, valueArray.Length);

            return valueArray;
        }

        /// <summary>
        /// Get the number of items in the TXT record.
        /// </summary>
        /// <param name="record">The TXT record.</param>
        /// <returns>The number of items.</returns>
        public static int GetCount(byte[] record)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            if (record.Length > 65535)
            {
                throw new ArgumentOutOfRangeException("record");
            }

            return TXTRecordGetCount((ushort)record.Length, record);
        }

        /// <summary>
        /// Get the key and value for the specified item index.
        /// </summary>
        /// <param name="record">The TXT record.</param>
        /// <param name="index">The item index.</param>
        /// <param name="value">Returns the value for the item.</param>
        /// <returns>The key for the item.</returns>
        public static string GetItemAtIndex(byte[] record, int index, out byte[] value)
        {
            if (record == null)
            {
                throw new ArgumentNullException("record");
            }

            if (record.Length > 65535)
            {
                throw new ArgumentOutOfRangeException("record");
            }

            // A 256-byte buffer holds the longest key plus its terminating zero, since a TXT item
            // is at most 255 bytes.
            IntPtr keyPtr = Marshal.AllocHGlobal(256);
            IntPtr valuePtr;
            byte valueLength;

            // The index is cast to ushort, so a negative or oversized index wraps rather than
            // being rejected here; the native call then reports an error for an index past the
            // last item.
            DnsServiceError error = TXTRecordGetItemAtIndex((ushort)record.Length, record, (ushort)index, 256, keyPtr, out valueLength, out valuePtr);

            if (error != DnsServiceError.NoError)
            {
                // On this path the key buffer is not freed before the exception leaves the method.
                throw new DnsServiceException(error);
            }

            string key = Marshal.PtrToStringAnsi(keyPtr);
            value = null;

            if (valuePtr != IntPtr.Zero)
            {
                value = new byte[valueLength];
                Marshal.Copy(valuePtr, value, 0, value.Length);
            }

            Marshal.FreeHGlobal(keyPtr);

            return key;
        }
    }
}
