/*
 * Declares QuickTime data handler calls that get and set the storage size, schedule reads, write,
 * and flush, all with 64-bit offsets. Write calls act on a handler opened through
 * DataHOpenForWrite, and DataHFlushData pushes out buffered data.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
    public class DataHandler
    {
        #region Variables
        /// <summary>
        /// CanRead and CanWrite are separate single bits, so they can be OR-ed together and each
        /// tested with a bitwise AND.
        /// </summary>
        public const int CanRead = 0x00000001;
        public const int CanWrite = 0x00000008;
        #endregion

        #region Public Method(s)
        [DllImport("QTMLClient.dll", EntryPoint = "DataHSetFileSize64")]
        public static extern ComponentResult DataHSetFileSize64(IntPtr handler, ref long size);
        
        [DllImport("QTMLClient.dll", EntryPoint = "DataHGetFileSize64")]
        public static extern ComponentResult DataHGetFileSize64(IntPtr handler, out long size);
        
        /// <summary>
        /// The offset goes by reference because the native call takes a pointer to a 64-bit value,
        /// while size stays a 32-bit int, so one call moves at most int.MaxValue bytes.
        /// </summary>
        [DllImport("QTMLClient.dll", EntryPoint = "DataHScheduleData64")]
        public static extern ComponentResult DataHScheduleData64(IntPtr handler, IntPtr data, ref long offset, int size, IntPtr context, IntPtr schedule, IntPtr completion);
        
        [DllImport("QTMLClient.dll", EntryPoint = "DataHOpenForWrite")]
        public static extern ComponentResult DataHOpenForWrite(IntPtr handler);
        
        [DllImport("QTMLClient.dll", EntryPoint = "DataHWrite64")]
        public static extern ComponentResult DataHWrite64(IntPtr handler, IntPtr data, ref long offset, int size, IntPtr completion, IntPtr context);
        
        [DllImport("QTMLClient.dll", EntryPoint = "DataHFlushData")]
        public static extern ComponentResult DataHFlushData(IntPtr handler);
        #endregion
    }
}
