/*
 * Plays raw audio through a Windows output device by wrapping the waveOut functions of winmm.dll.
 * Open opens the device with Procedure as its callback and then builds 16 WaveOutBuffer slots of
 * 8008 bytes each. Each slot holds unmanaged sample memory and a pinned header that is prepared
 * with the device. Play copies bytes into the first slot the driver has not queued and writes it.
 * Each completion message raises WaveOutDone. Open must come before Play, and Close or Dispose
 * resets the device, releases the slots and closes the handle.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
	
namespace Obratia.Soa.Media {
	public class WaveOut : IDisposable {
		/// <summary>
		/// Status codes from the winmm calls; the private wrappers turn any value other than
		/// MMSYSERR_NOERROR into an ApplicationException whose message is the enum name.
		/// </summary>
		private enum Result : uint {
			MMSYSERR_NOERROR = 0,
			MMSYSERR_BADDEVICEID = 2,
			MMSYSERR_INVALHANDLE = 5,
			MMSYSERR_NODRIVER = 6,
			MMSYSERR_NOMEM = 7,
			WAVERR_BADFORMAT = 	32,
			WAVERR_STILLPLAYING = 33,
			WAVERR_UNPREPARED = 34,
			WAVERR_SYNC = 35
		}

		/// <summary>
		/// Messages the driver passes to Procedure through the registered callback.
		/// </summary>
		private enum Message : uint  {
			MM_WOM_OPEN = 0x3BB,
			MM_WOM_CLOSE = 0x3BC,
			MM_WOM_DONE = 0x3BD
		}

		/// <summary>
		/// One playback slot: the address of its pinned header is what the device gets for prepare,
		/// write and unprepare.
		/// </summary>
		internal class WaveOutBuffer : IDisposable {
			private WaveOut device;
			private int capacity;
			private WaveHdr header;
			private GCHandle handle;

			public WaveOutBuffer(WaveOut device, int capacity) {
				this.device = device;
				this.capacity = capacity;
				this.header = new WaveHdr();
				this.header.Length = capacity;
				this.header.Data = Marshal.AllocHGlobal(capacity);
				// The driver keeps this address from prepare until unprepare, so the header is
				// pinned to stop it from moving.
				this.handle = GCHandle.Alloc(this.header, GCHandleType.Pinned);
				this.device.PrepareHeader(this.handle.AddrOfPinnedObject());
			}

			~WaveOutBuffer() {
				this.Dispose();
			}

			public WaveHdr Header {
				get {
					return this.header;
				}
			}

			/// <summary>
			/// The unprepare error is swallowed so the handle and memory are still freed; the
			/// IsAllocated check and zeroing Data make a second call, such as from the finalizer,
			/// do nothing.
			/// </summary>
			public void Dispose() {
				if(this.handle.IsAllocated) {
					try {
						this.device.UnprepareHeader(this.handle.AddrOfPinnedObject());
					}
					catch(Exception) {
					}
					this.handle.Free();
				}
				if(this.header.Data != IntPtr.Zero) {
					Marshal.FreeHGlobal(this.header.Data);
					this.header.Data = IntPtr.Zero;
				}
				GC.SuppressFinalize(this);
			}

			public WaveOut Device {
				get {
					return this.device;
				}
			}

			/// <summary>
			/// True while WHDR_INQUEUE is set, meaning the driver still holds the slot;
			/// WaveOut.Play uses this to pick a free slot.
			/// </summary>
			public bool IsBusy {
				get {
					return !((this.header.Flags & WaveHdrFlags.WHDR_INQUEUE) == 0);
				}
			}

			/// <summary>
			/// Throws when the audio exceeds capacity; for example, 4000 bytes in an 8008-byte slot
			/// sets Length to 4000, so the other 4008 bytes are not played.
			/// </summary>
			public void Play(byte[] audio) {
				if(audio.Length > this.capacity) {
					throw new ArgumentOutOfRangeException();
				}
				Marshal.Copy(audio, 0, this.header.Data, audio.Length);
				this.header.Length = audio.Length;
				this.device.Write(this.handle.AddrOfPinnedObject());
			}

		}

		private WaveFormatEx format;
		private WaveOutBuffer[] buffers;
		/// <summary>
		/// Held in a field so the delegate stays reachable while the driver keeps its function
		/// pointer.
		/// </summary>
		private Callback callback;
		private IntPtr device = IntPtr.Zero;
		
		[DllImport("winmm.dll", EntryPoint = "waveOutGetNumDevs")]
		private static extern int GetNumDevs();

		[DllImport("winmm.dll", EntryPoint = "waveOutPrepareHeader")]
		private static extern Result PrepareHeader(IntPtr device, IntPtr header, int size);

		[DllImport("winmm.dll", EntryPoint = "waveOutUnprepareHeader")]
		private static extern Result UnprepareHeader(IntPtr device, IntPtr header, int size);

		[DllImport("winmm.dll", EntryPoint = "waveOutWrite")]
		private static extern Result Write(IntPtr device, IntPtr header, int uSize); 

		[DllImport("winmm.dll", EntryPoint = "waveOutOpen")]
		private static extern Result Open(out IntPtr device, IntPtr identifier, ref WaveFormatEx format, IntPtr callback, IntPtr instance, int flags);

		[DllImport("winmm.dll", EntryPoint = "waveOutReset")]
		private static extern Result Reset(IntPtr device);

		[DllImport("winmm.dll", EntryPoint = "waveOutClose")]
		private static extern Result Close(IntPtr device);

		[DllImport("winmm.dll", EntryPoint = "waveOutPause")]
		private static extern Result Pause(IntPtr device);
	
		[DllImport("winmm.dll", EntryPoint = "waveOutRestart")]
		private static extern Result Restart(IntPtr device);
	
		[DllImport("winmm.dll", EntryPoint = "waveOutGetPosition")]
		private static extern Result GetPosition(IntPtr device, out int info, int size);
	
		[DllImport("winmm.dll", EntryPoint = "waveOutSetVolume")]
		private static extern Result SetVolume(IntPtr device, uint volume);
		
		[DllImport("winmm.dll", EntryPoint = "waveOutGetVolume")]
		private static extern Result GetVolume(IntPtr device, out uint volume);

		private const int CALLBACK_FUNCTION = 0x00030000; /* dwCallback is a FARPROC */

		private delegate void Callback(ref IntPtr device, Message message, IntPtr instance, IntPtr header, IntPtr parameter);

		/// <summary>
		/// Every exception is caught and traced so none flows back into the native caller.
		/// </summary>
		private void Procedure(ref IntPtr device, Message message, IntPtr instance, IntPtr header, IntPtr parameter) {
			try {
				switch(message) {
					case Message.MM_WOM_OPEN:
						Trace.WriteLineIf(Namespace.TraceVerbose, "device opened", "WaveOut.Procedure");
						break;
					case Message.MM_WOM_CLOSE:
						Trace.WriteLineIf(Namespace.TraceVerbose, "device closed", "WaveOut.Procedure");
						break;
					case Message.MM_WOM_DONE:
						EventHandler handler = this.WaveOutDone;
						// The sender is the instance value, which Open passes as IntPtr.Zero.
						if(handler != null) handler(instance, EventArgs.Empty);
						break;
				}
			}
			catch(Exception exception) {
				Trace.WriteLineIf(Namespace.TraceVerbose, exception, "WaveOut.Procedure");
			}
		}

		public event EventHandler WaveOutDone;

		public WaveOut(WaveFormatEx format) {
			this.format = format;
		}

		~WaveOut() {
			this.Dispose();
		}

		/// <summary>
		/// Reset comes before Close so queued buffers are returned first; the slots are disposed
		/// after the handle is zeroed, so their UnprepareHeader calls return early.
		/// </summary>
		public void Dispose() {
			if(this.device != IntPtr.Zero) {
				Reset(this.device);
				Close(this.device);
				this.device = IntPtr.Zero;
			}
			try {
				if(this.buffers != null) {
					for(int i = 0; i < this.buffers.Length; i++) {
						this.buffers[i].Dispose();
					}
					this.buffers = null;
				}
			}
			catch(Exception) {
			}
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The argument is the device identifier given to waveOutOpen; on failure this throws
		/// before any slots exist.
		/// </summary>
		public void Open(IntPtr device) {
			this.callback = this.Procedure;
			Result result = Open(out this.device, device, ref this.format, Marshal.GetFunctionPointerForDelegate(this.callback), IntPtr.Zero, CALLBACK_FUNCTION);
			if(result != Result.MMSYSERR_NOERROR) {
				throw new ApplicationException(result.ToString());
			}
			// Slots must be built after the handle is open, because each constructor prepares its
			// header on this device.
			this.buffers = new WaveOutBuffer[16];
			for(int i = 0; i < this.buffers.Length; i++) {
				this.buffers[i] = new WaveOutBuffer(this, 8008);
			}
		}

		private void PrepareHeader(IntPtr header) {
			Result result = PrepareHeader(this.device, header, Marshal.SizeOf(typeof(WaveHdr)));
			if(result != Result.MMSYSERR_NOERROR) {
				throw new ApplicationException(result.ToString());
			}
		}
	
		private void UnprepareHeader(IntPtr header) {
			// Does nothing once the device is closed.
			if(this.device == IntPtr.Zero) return;
			Result result = UnprepareHeader(this.device, header, Marshal.SizeOf(typeof(WaveHdr)));
			if(result != Result.MMSYSERR_NOERROR) {
				throw new ApplicationException(result.ToString());
			}
		}

		private void Write(IntPtr header) {
			Result result = Write(this.device, header, Marshal.SizeOf(typeof(WaveHdr)));
			if(result != Result.MMSYSERR_NOERROR) {
				throw new ApplicationException(result.ToString());
			}
		}
		
		/// <summary>
		/// Throws before Open; when all 16 slots are queued, the data is dropped and only a trace
		/// line is written.
		/// </summary>
		public void Play(byte[] buffer) {
			if(this.buffers == null) {
				throw new InvalidOperationException();
			}
			for(int i = 0; i < this.buffers.Length; i++) {
				if(this.buffers[i].IsBusy == false) {
					this.buffers[i].Play(buffer);
					return;
				}
			}
			Trace.WriteLineIf(Namespace.TraceVerbose, "All buffers are busy", "WaveOut.Play");
		}

		/// <summary>
		/// Counts the slots whose header is not queued.
		/// </summary>
		public int GetAvailableBuffers() {
			WaveOutBuffer[] buffs = Array.FindAll(buffers, delegate(WaveOutBuffer p) {
				return (p.IsBusy == false); });

			return buffs.Length;
		}

		public void Reset() {
			if(this.device == IntPtr.Zero) return;
			Reset(this.device);
		}

		/// <summary>
		/// Unlike Dispose, this frees the slots while the handle is still open, after Reset has
		/// returned the queued ones.
		/// </summary>
		public void Close() {
			if(this.device == IntPtr.Zero) return;
			Reset(this.device);
			foreach(WaveOutBuffer buffer in this.buffers) {			
				buffer.Dispose();
			}
			Close(this.device);
			this.device = IntPtr.Zero;
		}

		public void SetVolume(uint volume) {
			if(this.device == IntPtr.Zero) {
				return;
			}
			// The result of the native call is not checked.
			SetVolume(this.device, volume);
		}

		/// <summary>
		/// Returns 0 when no device is open.
		/// </summary>
		public uint GetVolume() {
			if(this.device == IntPtr.Zero) {
				return 0;
			}
			uint ret = 0;
			GetVolume(this.device, out ret);
			return ret;
      }
	}
}
