/*
 * Error-code enums are tested against their zero members to decide success, and QuickTimeException
 * turns a failing code into a message. The four-character enums pack their codes into one integer.
 * Pack = 2 structures are laid out in declaration order with 2-byte alignment at most, so
 * reordering or retyping a field moves every later offset that native code reads. Memory and
 * Quickdraw are bare extern declarations: arguments pass straight to the native entry points with
 * no checks.
 */
using System;
using System.Runtime.InteropServices;

namespace Obratia.Soa.Media.QuickTime
{
	// Declarations of the QuickTime for Windows API (QTMLClient.dll) that the P/Invoke classes of
	// this namespace and their callers use; values are those of the QuickTime headers. Structures
	// use the 2-byte packing of the QuickTime headers.

	public enum OSErr : short
	{
		/// <summary>
		/// Several names share 0, so a result can be tested against success whichever spelling a
		/// caller uses.
		/// </summary>
		noErr = 0,
		NoErr = noErr,
		NoError = noErr,
	}

	public enum OSStatus : int
	{
		noErr = 0,
		NoErr = noErr,
		// value not in the code; any failure of the next-attribute search other than noErr
		cmpNoMoreInterfaces = -2,
	}

	public enum ComponentResult : int
	{
		noErr = 0,
		NoError = noErr,
	}

	/// <summary>
	/// A four-character code of the toolbox (file, media, component types)
	/// </summary>
	public enum OSType : uint
	{
		Reserved = 0,
		/// <summary>
		/// Each code packs its four characters big-endian into one uint: 'h', 0x68, is the top byte
		/// of 0x686E646C.
		/// </summary>
		hndl = 0x686E646C,	// 'hndl'
		tmcd = 0x746D6364,	// 'tmcd'
		StandardCompressionType = 0x73636469,	// 'scdi'
		StandardCompressionSubType = 0x696D6167,	// 'imag'
		StandardCompressionSubTypeAudio = 0x61756469,	// 'audi'
		MovieImportType = 0x65617420,	// 'eat '
		TIF = 0x54494646,	// 'TIFF'
		Apple = 0x6170706C,	// 'appl'
		ImageCompressor = 0x696D636F,	// 'imco'
		MoviePlayer = 0x54564F44,	// 'TVOD'
		ProductionAperture = 0x70726F64,	// 'prod'
		VideoMediaType = 0x76696465,	// 'vide'
		SoundMediaType = 0x736F756E,	// 'soun'
		/// <summary>
		/// Shares its value with tmcd, so converting either back with ToString may print either
		/// name.
		/// </summary>
		TimeCodeMediaType = 0x746D6364,	// 'tmcd'
		CaptionMediaType = 0x636C6370,	// 'clcp'
		EIA608CaptionSampleType = 0x63363038,	// 'c608'
		AudioMediaType = SoundMediaType,
	}

	public enum QTPropertyClass : uint
	{
		SCAudio = 0x73636461,	// 'scda'
		MetaDataItem = 0x6D646974,	// 'mdit'
		Visual = 0x76697375,	// 'visu'
		ClassMetaDataItem = MetaDataItem,
	}

	public enum QTPropertyIdentifier : uint
	{
		SCAudioMagicCookieProperty = 0x6B756B69,	// 'kuki'
		SCAudioBasicStreamDescription = 0x63626473,	// 'cbds'
		ApertureMode = 0x61706D64,	// 'apmd'
		Locale = 0x6C6F6320,	// 'loc '
		MetaDataItemValue = 0x76616C75,	// 'valu'
	}

	/// <summary>
	/// This enum has no members; values reach it only by casting an integer, which keeps signatures
	/// typed.
	/// </summary>
	public enum QTPropertyValueType : uint
	{
	}

	public enum QTAudioMeter : uint
	{
		DeviceMix = 0x646D6978,	// 'dmix'
	}

	public enum QTPathStyle : int
	{
		Windows = 2,
	}

	public enum QTMetaDataStorageFormat : uint
	{
		QuickTime = 0x6D647461,	// 'mdta'
	}

	public enum QTMetaDataKeyFormat : uint
	{
		QuickTime = 0x6D647461,	// 'mdta'
	}

	public enum QTMetaDataType : uint
	{
		Utf8 = 1,
	}

	public enum CFStringEncoding : uint
	{
		ASCII = 0x0600,
	}

	/// <summary>
	/// Filter callbacks below receive this by ref.
	/// </summary>
	public enum MovieControllerAction : short
	{
		Idle = 1,
		ControllerSizeChanged = 26,
		SetFlags = 38,
		GetFlags = 39,
		MovieChanged = 77,
	}

	public enum MovieProgressMessage : short
	{
	}

	public enum MovieProgressOperation : short
	{
	}

	public enum GestaltSelector : uint
	{
	}

	public enum CodecQuality : uint
	{
	}

	public enum Volume : short
	{
		None = 0,
		Full = 0x100,
	}

	/// <summary>
	/// Flag members are single bits to be or-ed together; 1 &lt;&lt; 3 is 8.
	/// </summary>
	[Flags]
	public enum MovieControllerFlags : int
	{
		UseWindowPalette = 1 << 3,
	}

	[Flags]
	public enum NewMovieControllerFlags : int
	{
		ScaleMovieToFit = 1 << 1,
		NotVisible = 1 << 3,
	}

	[Flags]
	public enum NewMovieFlags : int
	{
		Active = 1 << 0,
		DontAskUnresolvedDataRefs = 1 << 2,
	}

	[Flags]
	public enum MovieImportFlags : int
	{
		CreateTrack = 1 << 0,
	}

	[Flags]
	public enum CreateMovieFileFlags : int
	{
		DontCreateResFile = 1 << 28,
	}

	[Flags]
	public enum MovieTrackFlags : int
	{
		MediaType = 1 << 0,
	}

	[Flags]
	public enum MediaSampleFlags : int
	{
		None = 0,
	}

	[Flags]
	public enum PreloadFlags : int
	{
		None = 0,
	}

	[Flags]
	public enum PlaybackHints : int
	{
		HighQuality = 1 << 8,
	}

	[Flags]
	public enum DataRefAttributes : int
	{
		None = 0,
	}

	[Flags]
	public enum ComponentPropertyFlags : int
	{
	}

	[Flags]
	public enum CodecFlags : short
	{
	}

	[Flags]
	public enum QTSampleTableAttribute : int
	{
		// values not in the code
		ByteOffset = 1 << 0,
		Channels = 1 << 1,
	}

	[Flags]
	public enum TimeCodeFlags : int
	{
		DropFrame = 1 << 0,
		_24HourMax = 1 << 1,
	}

	/// <summary>
	/// 16.16 fixed point number
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Fixed
	{
		/// <summary>
		/// Fixed(1) stores 1 &lt;&lt; 16 = 65536. The int constructor holds whole numbers up to
		/// 32767; past that the shift loses high bits.
		/// </summary>
		public static readonly Fixed Zero = new Fixed(0);
		public static readonly Fixed One = new Fixed(1);

		private int value;

		public Fixed(int value)
		{
			this.value = value << 16;
		}

		/// <summary>
		/// Scales by 65536 and truncates toward zero: 1.5 stores 98304, and anything below 1/65536
		/// stores 0.
		/// </summary>
		public Fixed(double value)
		{
			this.value = (int)(value * 65536.0);
		}

		/// <summary>
		/// Inverts the scaling, so 98304 reads back as 1.5.
		/// </summary>
		public double DoubleValue
		{
			get { return this.value / 65536.0; }
		}
	}

	/// <summary>
	/// Unsigned 16.16 fixed point number
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct UnsignedFixed
	{
		private uint value;

		/// <summary>
		/// 48000.0 stores 3145728000, which fits in a uint, so rates up to just under 65536 fit.
		/// </summary>
		public UnsignedFixed(double value)
		{
			this.value = (uint)(value * 65536.0);
		}
	}

	/// <summary>
	/// Fields are in native order, top, left, bottom, right, and the constructor takes them in that
	/// same order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct Rect
	{
		public short Top;
		public short Left;
		public short Bottom;
		public short Right;

		public Rect(short top, short left, short bottom, short right)
		{
			Top = top;
			Left = left;
			Bottom = bottom;
			Right = right;
		}
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct RgbColor
	{
		public ushort Red;
		public ushort Green;
		public ushort Blue;

		public RgbColor(ushort red, ushort green, ushort blue)
		{
			Red = red;
			Green = green;
			Blue = blue;
		}
	}

	/// <summary>
	/// With Pack = 2, Scale sits at offset 8 and Base at 12. The structure is 16 bytes in a 32-bit
	/// process and 20 in a 64-bit one.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct TimeRecord
	{
		public long Value;
		public int Scale;
		public IntPtr Base;
	}

	/// <summary>
	/// The fields add up to 4 + 4 + 4 + 1 + 1 = 14 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct TimeCodeDef
	{
		public TimeCodeFlags Flags;
		public int TimeScale;
		public int FrameDuration;
		public byte NumberOfFrames;
		public byte Padding;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct TimeCodeRecord
	{
		public byte Hours;
		public byte Minutes;
		public byte Seconds;
		public byte Frames;
	}

	/// <summary>
	/// Pack = 2 lets Message start at offset 2, right after What, giving 16 bytes with no gaps.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct EventRecord
	{
		public ushort What;
		public uint Message;
		public uint When;
		public short WhereV;
		public short WhereH;
		public ushort Modifiers;
	}

	/// <summary>
	/// The Windows MSG structure (natural packing) that NativeEventToMacEvent reads.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Msg
	{
		public IntPtr Window;
		public int Message;
		/// <summary>
		/// Under natural packing, a 64-bit process puts 4 padding bytes after Message, so WParam
		/// starts at offset 16.
		/// </summary>
		public IntPtr WParam;
		public IntPtr LParam;
		public int Time;
		public int X;
		public int Y;
	}

	/// <summary>
	/// 8 + 4 + 4 + 4 + 2 = 22 bytes, with no trailing padding under Pack = 2.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct SampleReference64Record
	{
		public long DataOffset;
		public int DataSize;
		public int Duration;
		public int NumberOfSamples;
		public short SampleFlags;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct QTNewMoviePropertyElement
	{
		public QTPropertyClass PropertyClass;
		public QTPropertyIdentifier PropertyIdentifier;
		public int ValueSize;
		public IntPtr Value;
		public OSStatus Status;
	}

	/// <summary>
	/// Volume levels of the two channels that the player asks for
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct QTAudioVolumeLevels
	{
		public int Channels;
		/// <summary>
		/// ByValArray with SizeConst 2 embeds exactly two floats inline, making the native
		/// structure 12 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public float[] Levels;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct QTAudioFrequencyLevels
	{
		public int Channels;
		public int Bands;
		/// <summary>
		/// Exactly one float is embedded inline, so the native structure is 12 bytes.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
		public float[] Levels;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct ComponentDescription
	{
		public OSType Type;
		public OSType SubType;
		public OSType Manufacturer;
		public uint Flags;
		public uint FlagsMask;
	}

	/// <summary>
	/// Totals 8 + 8 × 4 = 40 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct AudioStreamBasicDescription
	{
		public double SampleRate;
		public uint FormatID;
		public uint FormatFlags;
		public uint BytesPerPacket;
		public uint FramesPerPacket;
		public uint BytesPerFrame;
		public uint ChannelsPerFrame;
		public uint BitsPerChannel;
		public uint Reserved;
	}

	/// <summary>
	/// Header common to every sample description in a handle
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct SampleDescription
	{
		/// <summary>
		/// This shared header is 4 + 4 + 4 + 2 + 2 = 16 bytes. The descriptions below repeat these
		/// five fields first, so their own fields start at offset 16.
		/// </summary>
		public int Size;
		public OSType Format;
		public int Reserved1;
		public short Reserved2;
		public short DataRefIndex;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct TimeCodeDescription
	{
		public int Size;
		public OSType Format;
		public int Reserved1;
		public short Reserved2;
		public short DataRefIndex;
		/// <summary>
		/// Flags sits at 16, Definition at 20 and SourceReference at 34, giving 38 bytes in all.
		/// </summary>
		public int Flags;
		public TimeCodeDef Definition;
		public int SourceReference;
	}

	/// <summary>
	/// Sound description, version 1
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct SoundDescription
	{
		public int Size;
		public AudioFormat Format;
		public int Reserved1;
		public short Reserved2;
		public short DataRefIndex;
		public short Version;
		public short RevisionLevel;
		public OSType Vendor;
		public short Channels;
		public short SampleSize;
		public short CompressionID;
		public short PacketSize;
		public UnsignedFixed SampleRate;
		public int SamplePerPacket;
		public int BytesPerPacket;
		public int BytesPerFrame;
		public int BytesPerSample;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	public struct ImageDescription
	{
		public int Size;
		public OSType CodecType;
		public int Reserved1;
		public short Reserved2;
		public short DataRefIndex;
		public short Version;
		public short RevisionLevel;
		public OSType Vendor;
		public int TemporalQuality;
		public int SpatialQuality;
		public short Width;
		public short Height;
		public Fixed HorizontalResolution;
		public Fixed VerticalResolution;
		public int DataSize;
		public short FrameCount;
		/// <summary>
		/// Name is embedded as exactly 32 bytes inline.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public byte[] Name;
		public short Depth;
		public short ColorTable;
	}

	/// <summary>
	/// Delegates handed to native code must stay referenced from managed code for as long as native
	/// code may call them; otherwise the garbage collector can reclaim them.
	/// </summary>
	public delegate OSErr MovieProgressProcedure(IntPtr movie, MovieProgressMessage message, MovieProgressOperation operation, Fixed percent, int context);

	public delegate byte MovieControllerActionFilterCallback(IntPtr controller, ref MovieControllerAction action, IntPtr parameters);

	public delegate byte MovieControllerActionFilterWithRefConCallback(IntPtr controller, ref MovieControllerAction action, IntPtr parameters, int context);

	public class QuickTimeException : Exception
	{
		/// <summary>
		/// The message is the text followed by the numeric code in parentheses, e.g. "Error
		/// creating data reference (-1)".
		/// </summary>
		public QuickTimeException(string message, OSErr error) : base(string.Format("{0} ({1})", message, (int)error))
		{
		}

		public QuickTimeException(string message, OSStatus error) : base(string.Format("{0} ({1})", message, (int)error))
		{
		}

		public QuickTimeException(string message, ComponentResult error) : base(string.Format("{0} ({1})", message, (int)error))
		{
		}
	}

	/// <summary>
	/// Memory manager: relocatable blocks (handles)
	/// </summary>
	public static class Memory
	{
		/// <summary>
		/// Passing source by ref hands native code the address of the IntPtr variable, so size
		/// bytes of the pointer value itself are copied. The new handle comes back through the
		/// handle argument.
		/// </summary>
		[DllImport("QTMLClient.dll", EntryPoint = "PtrToHand")]
		public static extern OSErr PtrToHand(ref IntPtr source, ref IntPtr handle, int size);

		[DllImport("QTMLClient.dll", EntryPoint = "NewHandleClear")]
		public static extern IntPtr NewHandleClear(int size);

		[DllImport("QTMLClient.dll", EntryPoint = "DisposeHandle")]
		public static extern void DisposeHandle(IntPtr handle);

		[DllImport("QTMLClient.dll", EntryPoint = "GetHandleSize")]
		public static extern int GetHandleSize(IntPtr handle);
	}

	public static class Quickdraw
	{
		[DllImport("QTMLClient.dll", EntryPoint = "GetNativeWindowPort")]
		public static extern IntPtr GetNativeWindowPort(IntPtr window);

		/// <summary>
		/// The rectangle goes by ref, so any change the native call makes shows up in the caller's
		/// variable.
		/// </summary>
		[DllImport("QTMLClient.dll", EntryPoint = "MacOffsetRect")]
		public static extern void MacOffsetRect(ref Rect rect, short horizontal, short vertical);

		[DllImport("QTMLClient.dll", EntryPoint = "SetGWorld")]
		public static extern void SetGWorld(IntPtr port, IntPtr device);

		[DllImport("QTMLClient.dll", EntryPoint = "DisposeGWorld")]
		public static extern void DisposeGWorld(IntPtr world);
	}
}
