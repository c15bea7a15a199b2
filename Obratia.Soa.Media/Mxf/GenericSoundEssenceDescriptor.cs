/*
 * Defines a chain of sound descriptor sets: a generic sound descriptor, a wave descriptor built on
 * it, and an AES3 descriptor built on that. On write, each Initialize calls its base first and
 * then adds its own default items, so an AES3 descriptor holds the items of all three levels. On
 * read, each CreateItem maps a local tag to a typed item and passes unknown tags to its base. A
 * tag therefore falls through the chain until some level recognises it. The getters and setters
 * read or replace the value stored under each tag.
 */
using System;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mxf
{
	#region GenericSoundEssenceDescriptor

	public class GenericSoundEssenceDescriptor : FileDescriptor
	{
		#region Constructors

		public GenericSoundEssenceDescriptor(UL key)
			: base(key)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Stored as a rational; AesSoundItem passes 48000/1.
		/// </summary>
		public void SetAudioSamplingRate(int numerator, int denominator)
		{
			Rational value = new Rational();
			value.Numerator = numerator;
			value.Denominator = denominator;

			SetItemValue(0x3D03, value);
		}

		public Rational GetAudioSamplingRate()
		{
			return GetItemValue<Rational>(0x3D03);
		}

		public void SetLocked(bool value)
		{
			SetItemValue(0x3D02, value);
		}

		public bool GetLocked()
		{
			return GetItemValue<bool>(0x3D02);
		}

		/// <summary>
		/// Goes through SetItem rather than SetItemValue, since Initialize adds no item for this
		/// tag.
		/// </summary>
		public void SetAudioReferenceLevel(sbyte value)
		{
			SetItem(0x3D04, value);
		}

		public sbyte GetAudioReferenceLevel()
		{
			return GetItemValue<sbyte>(0x3D04);
		}

		public void SetChannelCount(uint value)
		{
			SetItemValue(0x3D07, value);
		}

		public uint GetChannelCount()
		{
			return GetItemValue<uint>(0x3D07);
		}

		public void SetQuantizationBits(uint value)
		{
			SetItemValue(0x3D01, value);
		}

		public uint GetQuantizationBits()
		{
			return GetItemValue<uint>(0x3D01);
		}

		/// <summary>
		/// Like the reference level, this tag gets no default item in Initialize and is stored with
		/// SetItem.
		/// </summary>
		public void SetSoundEssenceCompression(UL value)
		{
			SetItem(0x3D06, value);
		}

		public UL GetSoundEssenceCompression()
		{
			return GetItemValue<UL>(0x3D06);
		}

		#endregion

		#region FileDescriptor members

		public override void Initialize(TimeStamp timestamp)
		{
			base.Initialize(timestamp);

			// Defaults are an empty sampling rate, locked true, two channels and 16 quantization
			// bits; AesSoundItem later sets the channel count to 1.
			AddItem(new RationalItem(0x3D03));
			AddItem(new BooleanItem(0x3D02, true));
			AddItem(new UInt32Item(0x3D07, 2));
			AddItem(new UInt32Item(0x3D01, 16));
		}

		public override MetadataItem CreateItem(ushort tag, ushort length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x3D03:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Audio Sampling Rate", "GenericSoundEssenceDescriptor.Read");
					item = new RationalItem(0x3D03);
					break;
				case 0x3D02:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Locked", "GenericSoundEssenceDescriptor.Read");
					item = new BooleanItem(0x3D02);
					break;
				case 0x3D04:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Audio Reference Level", "GenericSoundEssenceDescriptor.Read");
					item = new SByteItem(0x3D04);
					break;
				// Electro-spatial formulation and dial norm are recognised only on read; nothing
				// here sets them or gives them defaults.
				case 0x3D05:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Electro-Spatial Formulation", "GenericSoundEssenceDescriptor.Read");
					item = new ByteItem(0x3D05);
					break;
				case 0x3D07:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Channel Count", "GenericSoundEssenceDescriptor.Read");
					item = new UInt32Item(0x3D07);
					break;
				case 0x3D01:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Quantization Bits", "GenericSoundEssenceDescriptor.Read");
					item = new UInt32Item(0x3D01);
					break;
				case 0x3D0C:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Dial Norm", "GenericSoundEssenceDescriptor.Read");
					item = new SByteItem(0x3D0C);
					break;
				case 0x3D06:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Sound Essence Compression", "GenericSoundEssenceDescriptor.Read");
					item = new ULItem(0x3D06);
					break;
				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}

		#endregion
	}
	#endregion

	#region WaveAudioEssenceDescriptor
	public class WaveAudioEssenceDescriptor : GenericSoundEssenceDescriptor
	{
		#region Constructors

		public WaveAudioEssenceDescriptor(UL key)
			: base(key)
		{
		}

		#endregion

		#region Public Methods

		public void SetBlockAlign(ushort value)
		{
			SetItemValue(0x3D0A, value);
		}

		public void SetAverageBytesPerSecond(uint value)
		{
			SetItemValue(0x3D09, value);
		}

		#endregion

		#region FileDescriptor members

		public override void Initialize(TimeStamp timestamp)
		{
			base.Initialize(timestamp);

			// Defaults are block align 2 and 0x17700, which is 96000 bytes per second, the same
			// values AesSoundItem sets for 16-bit audio.
			AddItem(new UInt16Item(0x3D0A, 0x0002));
			AddItem(new UInt32Item(0x3D09, 0x00017700));
		}

		public override MetadataItem CreateItem(ushort tag, ushort length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x3D0A:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Block Align", "WaveAudioEssenceDescriptor.Read");
					item = new UInt16Item(0x3D0A);
					break;
				case 0x3D09:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Average Bytes Per Second", "WaveAudioEssenceDescriptor.Read");
					item = new UInt32Item(0x3D09);
					break;
				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}

		#endregion
	}
	#endregion

	#region Aes3AudioEssenceDescriptor

	public class Aes3AudioEssenceDescriptor : WaveAudioEssenceDescriptor
	{
		#region Constructors

		public Aes3AudioEssenceDescriptor(UL key) :
			base(key)
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Appends one entry to the channel status mode array. Throws InvalidOperationException
		/// when no array item is stored under the tag, as is the case before Initialize.
		/// </summary>
		public void AddChannelStatusMode(byte value)
		{
			ByteArrayItem batch = GetItem(0x3d10) as ByteArrayItem;
			if (batch == null)
			{
				throw new InvalidOperationException();
			}

			batch.AddElement(value);
		}

		#endregion

		#region FileDescriptor members

		public override void Initialize(TimeStamp timestamp)
		{
			base.Initialize(timestamp);

			// Added after the generic and wave items; the channel status array starts empty.
			AddItem(new ByteArrayItem(0x3d10));
		}

		public override MetadataItem CreateItem(ushort tag, ushort length)
		{
			MetadataItem item = null;

			switch (tag)
			{
				case 0x3d10:
					Trace.WriteLineIf(Namespace.TraceVerbose, "Channel Status Mode", "Aes3AudioEssenceDescriptor.Read");
					item = new ByteArrayItem(0x3d10);
					break;
				default:
					item = base.CreateItem(tag, length);
					break;
			}

			return item;
		}

		#endregion
	}
	#endregion
}
