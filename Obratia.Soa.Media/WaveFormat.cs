using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media
{
	/// <summary>
	/// WAVEFORMATEX: the format a wave-out device is opened with
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct WaveFormatEx {
		public short FormatTag;
		public short Channels;
		public int SamplesPerSec;
		public int AvgBytesPerSec;
		public short BlockAlign;
		public short BitsPerSample;
		public short Size;
	}

	/// <summary>
	/// WAVEHDR: one block of samples queued on a device; a class so that it can be pinned and
	/// updated by the device
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public class WaveHdr {
		public IntPtr Data;
		public int Length;
		public int BytesRecorded;
		public IntPtr User;
		public WaveHdrFlags Flags;
		public int Loops;
		public IntPtr Next;
		public IntPtr Reserved;
	}

	[Flags]
	public enum WaveHdrFlags : int {
		WHDR_INQUEUE = 0x10,
	}
}
