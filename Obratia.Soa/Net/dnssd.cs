/*
 * Wraps the native DNS-SD library for browsing, resolving and querying records. Each static
 * factory starts a native operation, wraps the returned handle and its callback in a DnsService,
 * and starts a background thread. That thread blocks in Winsock select on the handle's socket.
 * When the socket is readable, it calls DNSServiceProcessResult under the sync lock, which runs
 * the stored callback on that thread. Dispose closes the socket, frees the handle under the same
 * lock, clears the active flag and joins the thread. The delegate field keeps the marshalled
 * callback reachable for as long as native code may call it.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;

using Obratia.Soa;

namespace Obratia.Soa.Net
{
	/// <summary>
	/// Carries the native error code from a failed DNS-SD call in Error.
	/// </summary>
	public class DnsServiceException : Exception
	{
		private DnsServiceError error;

		public DnsServiceException(DnsServiceError error)
		{
			this.error = error;
		}
		public DnsServiceException(DnsServiceError error, String message): base(message)
		{
			this.error = error;
		}
		public DnsServiceError Error
		{
			get	{ return error; }
		}
	}

	[CLSCompliant(false)]
	public class DnsService:IDisposable
	{
		/// <summary>
		/// Only held here so the delegate passed to native code is not garbage-collected while the
		/// handle can still invoke it.
		/// </summary>
		private Delegate callback;

		/// <summary>
		/// instance is the native service reference and socket is the descriptor obtained from it.
		/// Dispose sets both to zero.
		/// </summary>
		private IntPtr instance, socket;
		/// <summary>
		/// Loop condition for Run. Start sets it true; Stop and Dispose set it false.
		/// </summary>
		private bool active;
		private Thread thread;
		/// <summary>
		/// Serializes DNSServiceProcessResult in Run with DNSServiceRefDeallocate in Dispose, so
		/// the handle is not freed while a result is being processed.
		/// </summary>
		private readonly object sync = new object();

		[DllImport("dnssd.dll")]
		private static extern int DNSServiceRefSockFD(IntPtr instance);
		[DllImport("dnssd.dll")]
		private static extern DnsServiceError DNSServiceProcessResult(IntPtr instance);
		[DllImport("dnssd.dll")]
		private static extern void DNSServiceRefDeallocate(IntPtr instance);

		[DllImport("dnssd.dll")]
		private static extern DnsServiceError DNSServiceRegister(
            out IntPtr											instance,
            DnsServiceFlags										flags,
            int													index,
            [MarshalAs(UnmanagedType.LPStr)]	string			name,
            [MarshalAs(UnmanagedType.LPStr)]	string			type,
            [MarshalAs(UnmanagedType.LPStr)]	string			domain,
            [MarshalAs(UnmanagedType.LPStr)]	string			host,
            UInt16												port,
            UInt16												length,
            Byte []												record,
            RegisterReply										callBack,
                                                                IntPtr context
            );
		[DllImport("dnssd.dll")]
		private static extern DnsServiceError DNSServiceBrowse(
			out IntPtr											instance,
			DnsServiceFlags										flags,
			int													index,
			[MarshalAs(UnmanagedType.LPStr)]	string			type,
			[MarshalAs(UnmanagedType.LPStr)]	string			domain,
			BrowseReply											callback,
			IntPtr context
			);
		[DllImport("dnssd.dll")]
		private static extern DnsServiceError DNSServiceResolve(
			out IntPtr											instance,
			DnsServiceFlags										flags,
			int													index,
			[MarshalAs(UnmanagedType.LPStr)]	string			name,
			[MarshalAs(UnmanagedType.LPStr)]	string			type,
			[MarshalAs(UnmanagedType.LPStr)]	string			domain,
			ResolveReply										callback,
			IntPtr context
			);
		[DllImport("dnssd.dll")]
		private static extern DnsServiceError DNSServiceQueryRecord(
			out IntPtr											instance,
			DnsServiceFlags										flags,
			int													index,
			[MarshalAs(UnmanagedType.LPStr)]	string			full,
			DnsServiceType										type,
			DnsServiceClass										category,
			QueryRecordReply									callback,
			IntPtr context
			);

		/// <summary>
		/// Sequential layout matching Winsock's timeval. Run passes null in its place, so select
		/// blocks until the socket is ready.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class timeval
		{
			public int seconds;
			public int microseconds;
			public timeval() {}
		}
		/// <summary>
		/// Mirrors the Winsock fd_set layout: a count followed by a fixed array of 64 socket
		/// handles, marshalled by value.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class FileDescriptorSet
		{
			public int count;
			[MarshalAs(UnmanagedType.ByValArray,SizeConst = 64)]
			public IntPtr [] descriptors;

			/// <summary>
			/// __WSAFDIsSet is the Winsock helper behind FD_ISSET; it returns nonzero when the
			/// descriptor is in the set.
			/// </summary>
			[DllImport("Ws2_32.dll", EntryPoint="__WSAFDIsSet")]
			private static extern int IsSet(IntPtr descriptor, FileDescriptorSet set);

			public FileDescriptorSet()
			{
				this.count = 0;
				this.descriptors = new IntPtr[64];
			}
			public void Clear()
			{
    			// Only the count is reset; stale entries past it are ignored by Add, Remove and
    			// select.
    			this.count = 0;
			}
			public void Add(IntPtr descriptor)
			{
				//	Don't add descriptor to the set if we have already added it
				for (int i = 0; i < this.count; i++)
				{
					if (this.descriptors[i] == descriptor)
						return;
				}
				// When all 64 slots are used, the descriptor is dropped without any error.
				if (this.count == this.descriptors.Length)
				{
					//	The dnssd spec says that descriptor sets wont have more that 64 descriptors
					return;
				}
				else
				{
					this.descriptors[this.count++] = descriptor;
				}
			}
			public void Remove(IntPtr descriptor)
			{
				// Removal shifts later entries down one slot to keep the set contiguous. For
				// example, removing b from [a, b, c] leaves [a, c] with a count of 2.
				for (int i = 0; i < this.count; i++)
				{
					//	Make sure descriptor is in the set
					if (this.descriptors[i] != descriptor)
						continue;
					//	Remove the descriptor by bubbling down the rest
					for (; (i < (this.count - 1));i++)
					{
						this.descriptors[i] = this.descriptors[i+1];
					}
					this.count--;
					break;
					
				}
			}
			public bool IsSet(IntPtr descriptor)
			{
				int result = IsSet(descriptor, this);
				return (result == 0)?false:true;

			}
		};
        [DllImport("Ws2_32.dll", EntryPoint="select", CharSet=CharSet.Auto)]
        private static extern int select(int nfds, FileDescriptorSet read, FileDescriptorSet write, FileDescriptorSet error, timeval timeout);
        [DllImport("Ws2_32.dll", EntryPoint="WSAGetLastError", CharSet=CharSet.Auto)]
        private static extern int WSAGetLastError();
		[DllImport("Ws2_32.dll", EntryPoint="closesocket", CharSet=CharSet.Auto)]
		private static extern int closesocket(IntPtr socket);

		/// <summary>
		/// On a non-NoError result this throws before any DnsService is built, so no handle is
		/// wrapped. On success it returns a service whose thread is already running. Resolve and
		/// QueryRecord below follow the same pattern; QueryRecord always uses the IN class.
		/// </summary>
		public static DnsService Browse(string type, string domain, BrowseReply callback)
		{
			IntPtr instance;
			DnsServiceError error = DNSServiceBrowse(out instance, (DnsServiceFlags)0, 0, type, domain, callback, IntPtr.Zero);
			if (error != DnsServiceError.NoError)
				throw new DnsServiceException(error);
			DnsService service = new DnsService(instance, callback);
			service.Start();
			return service;
		}
		public static DnsService Resolve(int index, string name, string type, string domain, ResolveReply callback)
		{
			IntPtr instance;
			DnsServiceError error = DNSServiceResolve(out instance, (DnsServiceFlags)0, index, name, type, domain, callback, IntPtr.Zero);
			if (error != DnsServiceError.NoError)
				throw new DnsServiceException(error);
			DnsService service = new DnsService(instance, callback);
			service.Start();
			return service;
		}
		public static DnsService QueryRecord(int index, string full, DnsServiceType type, QueryRecordReply callback)
		{
			IntPtr instance;
			DnsServiceError error = DNSServiceQueryRecord(out instance, (DnsServiceFlags)0, index, full, type, DnsServiceClass.IN, callback, IntPtr.Zero);
			if (error != DnsServiceError.NoError)
				throw new DnsServiceException(error);
			DnsService service = new DnsService(instance, callback);
			service.Start();
			return service;
		}

		/// <summary>
		/// Fetches the socket descriptor right away but leaves active false; the thread only runs
		/// after Start.
		/// </summary>
		protected DnsService(IntPtr instance, Delegate callback)
		{
			this.instance = instance;
			this.callback = callback;
			this.socket = new IntPtr(DNSServiceRefSockFD(instance));
			this.active = false;
		}
		/// <summary>
		/// Runs on the finalizer thread, so it closes the socket and frees the handle and thread
		/// there.
		/// </summary>
		~DnsService()
		{
			Dispose();
		}

        public void Dispose()
        {
            // The socket is closed before the lock is taken. The handle is then freed under sync,
            // so a Run iteration that acquires the lock afterwards sees zero and breaks out.
            if (this.socket != IntPtr.Zero)
                closesocket(this.socket);
            this.socket = IntPtr.Zero;

            lock (this.sync)
            {
                if (this.instance != IntPtr.Zero)
                    DNSServiceRefDeallocate(this.instance);
                this.instance = IntPtr.Zero;
            }

            // Clearing active before Join makes Run leave its loop, so Dispose returns only after
            // the thread has ended.
            if (this.thread != null)
            {
                this.active = false;
                if (this.thread.IsAlive)
                    this.thread.Join();
                this.thread = null;
            }

            // Prevents the finalizer from running Dispose a second time.
            GC.SuppressFinalize(this);
        }

		public void Start()
		{
			// A second call is ignored while a thread exists.
			if (this.thread != null)
				return;
			this.active = true;
			this.thread = new Thread(new ThreadStart(this.Run));
			this.thread.Start();
		}
		/// <summary>
		/// Only clears the flag. Run notices it after the current select returns, and the thread is
		/// not joined.
		/// </summary>
		public void Stop()
		{
			this.active = false;
		}
        private void Run()
		{
			while (this.active)
			{
				try
				{
					// The set is rebuilt on every pass because select overwrites it with only the
					// ready descriptors.
					FileDescriptorSet set = new FileDescriptorSet();

					set.Add(this.socket);
					// Winsock ignores nfds, and a null timeout makes select block until the socket
					// is readable.
					int result = select(1, set, null, null, null);
					if (result == 0)
						continue;
					// A -1 result becomes a SocketException, which the catch below turns into
					// leaving the loop.
					if (result == -1)
						throw new System.Net.Sockets.SocketException();
					if (!set.IsSet(this.socket))
						continue;
					lock (this.sync)
					{
						// A zero handle means Dispose has already freed it, so the thread exits.
						if (this.instance == IntPtr.Zero)
							break;
                    
						// Reads one reply and invokes the callback on this thread while sync is
						// still held.
						DnsServiceError error = DNSServiceProcessResult(this.instance);
						if (error != DnsServiceError.NoError)
							throw new DnsServiceException(error);
					}
				}
				catch (Exception e)
				{
					// Any exception ends the thread. It is traced only when Namespace.TraceVerbose
					// is set.
					Trace.WriteLineIf(Namespace.TraceVerbose, "exiting due to exception: " + e, "DnsService.Run");
					break;
				}
				
			}
		}
		//  These are the callback types
		public delegate void RegisterReply(IntPtr sdRef, DnsServiceFlags flags, DnsServiceError error,
			[MarshalAs(UnmanagedType.LPStr)] string name, [MarshalAs(UnmanagedType.LPStr)] string regtype,
			[MarshalAs(UnmanagedType.LPStr)] string domain, IntPtr context);
		public delegate void BrowseReply(IntPtr instance, DnsServiceFlags flags, int index, DnsServiceError error,
			[MarshalAs(UnmanagedType.LPStr)] String name, [MarshalAs(UnmanagedType.LPStr)] String type,
			[MarshalAs(UnmanagedType.LPStr)] String domain, IntPtr context);
		/// <summary>
		/// The record array's length comes from parameter 7, which is the length argument.
		/// ResolveReply below uses the same index, which also lands on its length.
		/// </summary>
		[CLSCompliant(false)]
		public delegate void QueryRecordReply(IntPtr instance, DnsServiceFlags flags, int index, DnsServiceError errorCode,
			[MarshalAs(UnmanagedType.LPStr)] string full, DnsServiceType type, DnsServiceClass category, UInt16 length,
			[MarshalAs(UnmanagedType.LPArray, SizeParamIndex=7)] Byte [] record, int ttl, IntPtr context);
		[CLSCompliant(false)]
		public delegate void ResolveReply(IntPtr instance, DnsServiceFlags flags, int index, DnsServiceError errorCode,
			[MarshalAs(UnmanagedType.LPStr)] string full, [MarshalAs(UnmanagedType.LPStr)] string host, UInt16 port,
			UInt16 length, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=7)] Byte [] record, IntPtr context);
	}
}
