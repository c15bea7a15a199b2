using System;
using System.IO;
using System.Runtime.InteropServices;
using Obratia.Soa.Interop;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;

namespace Obratia.Soa.Pipeline
{
  public partial class DirectAttachedStorage
  {
    /** <summary>The DAS Writer Stream implementation</summary>
     * 
     * <remarks>
     * The DAS Writer Stream is designed for DAS disk storage for which known
     * buffers are directly moved into the disk buffers.
     * </remarks>
     * 
     * <see cref="WriterStream">Writer Stream Class</see>
     * 
     * */
    public class DasWriterStream : WriterStream, IDisposable
    {
        /// <summary>
        /// The Win32 GENERIC_WRITE access right, passed to CreateFile in place of the .NET
        /// FileAccess.Write value.
        /// </summary>
        const FileAccess GenericWrite = (FileAccess)0x40000000;

        /// <summary>
        /// Raw handle kept for SetFileValidData. The SafeFileHandle below owns it, so it is no
        /// longer usable once the FileStream is closed.
        /// </summary>
        IntPtr handle;

        FileStream stream;

        /// <summary>
        /// Enable the volume maintenance priviledge. 
        /// 
        /// <remarks>
        /// <para>This must be declared for DAS storage and the current user must have 
        /// this priviledge assigned to them. This platform priviledge must be enabled
        /// once on application start to function.</para>
        /// The current user can be granted this priviledge by selecting Administrative Tools > 
        /// Local Security Policy > Local Policies > User Rights Assignment > Perform 
        /// volume maintenance tasks
        /// </remarks>
        /// <see cref="SetLength">SetLength</see>
        /// </summary>
        public static void Start()
        {
            // Enables SeManageVolumePrivilege on the process token. SetFileValidData in SetLength
            // fails without it, so call this once at startup, before any stream sets a length. Any
            // failure is logged with instructions for granting the right, then rethrown.
            try
            {
                Advapi32.TokenPriviledges privilege = default(Advapi32.TokenPriviledges);
                Process process = Process.GetCurrentProcess();
                IntPtr tokenHandle = IntPtr.Zero;
                if (!Advapi32.OpenProcessToken(process.Handle, Advapi32.TOKEN_ADJUST_PRIVILEGES | Advapi32.TOKEN_QUERY, ref tokenHandle))
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                // A single privilege entry; its LUID is filled in by the lookup below.
                privilege.Count = 1;
                privilege.Luid = 0;
                privilege.Attribute = Advapi32.SE_PRIVILEGE_ENABLED;
                if (!Advapi32.LookupPrivilegeValue(null, Advapi32.SE_MANAGE_VOLUME_NAME, ref privilege.Luid))
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                if (!Advapi32.AdjustTokenPrivileges(tokenHandle, false, ref privilege, 0, IntPtr.Zero, 0))
                {
                    Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
                }
                Trace.WriteLineIf(Namespace.TraceVerbose, "Volume maintenance priviledge successfully enabled", "DasWriterStream.Start");
            }
            catch (Exception err)
            {
                Trace.WriteLineIf(Namespace.TraceError,  
                    "An error occured while enabling the volume maintenance priviledge." +
                        " The current user can be granted this priviledge by selecting Administrative Tools >" +
                        " Local Security Policy > Local Policies > User Rights Assignment >" +
                        " Perform volume maintenance tasks",
                    "DasWriterStream.Start");
                throw err;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="writer">
        /// The corresponding container writer instance
        /// </param>
        /// <remarks>
        /// Establishes a writer stream using the specified underlying container writer instance
        /// </remarks>
        public DasWriterStream(Writer writer)
            : base(writer)
        {
            // FileMode.Create creates the file or truncates an existing one. FileShare.Read admits
            // readers that open with FileShare.ReadWrite, as DasReaderStream does, while this
            // stream holds write access.
            handle = Kernel32.CreateFile(writer.Clip.Path, GenericWrite, FileShare.Read, IntPtr.Zero, FileMode.Create, 0, IntPtr.Zero);
            
            // ownsHandle is true, so closing the FileStream also closes the handle; it must not be
            // closed separately.
            SafeFileHandle safeFileHandle = new SafeFileHandle(handle, true);

            stream = new FileStream(safeFileHandle, FileAccess.Write);

            // The writer is notified only once the stream exists; a failed open sends no
            // notification.
            OnWriterOpened();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="writer">
        /// The corresponding container writer instance
        /// </param>
        /// <param name="path">
        /// The path to the destination file
        /// </param>
        /// <remarks>
        /// Establishes a writer stream using the specified underlying container writer instance
        /// using the specified destination file
        /// </remarks>
        public DasWriterStream(Writer writer, string path)
            : base(writer, path)
        {
            // Same as the other constructor, but writes to the given path instead of the clip's
            // path.
            handle = Kernel32.CreateFile(path, GenericWrite, FileShare.Read, IntPtr.Zero, FileMode.Create, 0, IntPtr.Zero);

            SafeFileHandle safeFileHandle = new SafeFileHandle(handle, true);

            stream = new FileStream(safeFileHandle, FileAccess.Write);

            OnWriterOpened();
        }

        /// <summary>
        /// Destructor. 
        /// </summary>
        /// <remarks>
        /// Releases platform resources for the stream if they have not already been released using
        /// the IDispose method.
        /// </remarks>
        /// <see cref="Dispose">Dispose</see>
        ~DasWriterStream()
        {
            Dispose();
        }

        /// <summary>
        /// Dispose of platform resources
        /// </summary>
        /// <remarks>
        /// Releases platform resources for the stream if they have not already been released using
        /// the Finalize method.
        /// </remarks>
        /// <see cref="WriterStream">WriterStream class</see>
        public void Dispose()
        {
            // Closes the file without calling OnWriterClosed; only Close notifies the writer.
            if (stream != null)
            {
                stream.Close();
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Whether the stream supports read operations
        /// </summary>
        /// <remarks>
        /// Determines whether the stream supports read operations by testing this on
        /// the underlying stream.
        /// </remarks>
        public override bool CanRead
        {
            get { return stream.CanRead; }
        }

        /// <summary>
        /// Whether the stream supports write operations
        /// </summary>
        /// <remarks>
        /// Determines whether the stream supports write operations by testing this on
        /// the underlying stream.
        /// </remarks>
        public override bool CanWrite
        {
            get { return stream.CanWrite; }
        }

        /// <summary>
        /// Whether the stream supports seek operations
        /// </summary>
        /// <remarks>
        /// Determines whether the stream supports seek operations by testing this on
        /// the underlying stream.
        /// </remarks>
        public override bool CanSeek
        {
            get { return stream.CanSeek; }
        }

        /// <summary>
        /// Whether the stream supports timeout operations
        /// </summary>
        /// <remarks>
        /// Determines whether the stream supports timeout operations by testing this on
        /// the underlying stream.
        /// </remarks>
        public override bool CanTimeout
        {
            get { return stream.CanTimeout; }
        }

        /// <summary>
        /// The underlying position of the stream.
        /// </summary>
        /// <remarks>
        /// The position is taken from the underlying stream.
        /// </remarks> 
        public override long Position
        {
            get
            {
                return stream.Position;
            }
            set
            {
                stream.Position = value;
            }
        }

        /// <summary>
        /// The underlying length of the stream
        /// </summary>
        /// <remarks>
        /// The length is taken from the underlying stream.
        /// </remarks>
        public override long Length
        {
            get { return stream.Length; }
        }


        /// <summary>
        /// Set the length of the stream. 
        /// </summary>
        /// <remarks>
        /// Requests the underlying stream to set its length. If the underlying stream is invalid
        /// this operation does nothing further, otherwise the new length is marked as valid data.
        /// </remarks>
        /// <see cref="Kernel32">Kernel32 Instance</see>
        public override void SetLength(long length)
        {
            // The file is extended first and Length is read back afterwards, so SetFileValidData
            // marks exactly the new size as valid. Marking it valid lets Windows skip zero-filling
            // the extended region. That is the step that needs the volume maintenance privilege
            // enabled by Start.
            stream.SetLength(length);

            if (stream.SafeFileHandle.IsInvalid)
            {
                return;
            }

            if (!Kernel32.SetFileValidData(handle, Length))
            {
                // The log repeats the instructions from Start, then the last Win32 error is thrown
                // as an exception.
                Trace.WriteLineIf(Namespace.TraceError, 
                    "An error occured while enabling the volume maintenance priviledge."+
                        " The current user can be granted this priviledge by selecting Administrative Tools >"+
                        " Local Security Policy > Local Policies > User Rights Assignment >"+
                        " Perform volume maintenance tasks", 
                    "DasWriterStream.Start");
                
                Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
            }
        }

        /// <summary>
        /// Relocate the position of the stream
        /// </summary>
        /// <remarks>
        /// Performs the seek operation using the underlying stream.
        /// </remarks>
        public override long Seek(long offset, SeekOrigin origin)
        {
            return stream.Seek(offset, origin);
        }

        /// <summary>
        /// Perform read operation
        /// </summary>
        /// <remarks>
        /// Perfoms the read operation using the underlying stream, which is opened
        /// for writing only.
        /// </remarks>
        /// <see cref="DasReaderStream.Read">DasReaderStream.Read</see>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // The FileStream was created with FileAccess.Write, so this read throws
            // NotSupportedException, and CanRead reports false.
            return stream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Perform write operation
        /// </summary>
        /// <remarks>
        /// Performs the write operation using the underlying stream. It also triggers
        /// the progress handler for the underlying writer instance.
        /// </remarks>
        public override void Write(byte[] array, int offset, int count)
        {
            stream.Write(array, offset, count);
            // Progress carries the absolute file position after the write, so writing after a
            // backward seek reports a smaller value.
            OnWriterProgress(stream.Position);
        }

        /// <summary>
        /// Commit the position of the stream
        /// </summary>
        /// <remarks>
        /// This is not required by the DAS storage method and is therefore ignored.
        /// </remarks>
        public override void Commit(long length)
        {
        }

        /// <summary>
        /// Flush the output to disk
        /// </summary>
        /// <remarks>
        /// Performs a flush of the underlying stream.
        /// </remarks>
        public override void Flush()
        {
            stream.Flush();
        }
        /// <summary>
        /// Close the stream. 
        /// </summary>
        /// <remarks>
        /// Closes the underlying stream and triggers the OnWriterClosed method for 
        /// the underlying writer.
        /// </remarks>
        public override void Close()
        {
            // The finally block notifies the writer even if closing the file throws; the exception
            // still reaches the caller.
            try
            {
                stream.Close();
            }
            finally
            {
                OnWriterClosed();
            }
        }
    }
  }
}
