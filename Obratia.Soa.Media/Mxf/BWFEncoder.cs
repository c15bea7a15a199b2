/*
 * Splits one channel out of an interleaved PCM buffer and wraps it as a keyed essence element. The
 * samples are rewritten little-endian at the input's 16- or 24-bit width. Format accepts only the
 * four 16/24-bit layouts, and Channels rejects more than 8.
 */
using System;

namespace Obratia.Soa.Media.Mxf
{
	public class BWFEncoder
	{
		AudioFormat			format;
		int					channels;

		public BWFEncoder()
		{
			format		= AudioFormat.Int16Big;
			channels	= 2;
		}
		
		public AudioFormat Format
		{
			get { return format; }
			set
			{
				switch (value)
				{
					case AudioFormat.Int16Little:
					case AudioFormat.Int16Big:
					case AudioFormat.Int24Little:
					case AudioFormat.Int24Big:
						break;
					default:
						throw new NotSupportedException();
				}
				
				format = value;
			}
		}
		
		public int Channels
		{
			get { return channels; }
			set
			{
				if (value > 8)
				{
					throw new NotSupportedException();
				}
				
				channels = value;
			}
		}
		
		public EssenceElement GetSoundElement(byte[] buffer, int channel)
		{
			AudioReader reader = AudioReader.GetReader(format, buffer);
			
			if (reader == null)
			{
				throw new NotSupportedException();
			}
			
			// Samples is divided by the channel count, so a trailing partial frame is dropped.
			int count = reader.Samples / channels;
			
			// Little-endian, with the same sample width as the input format.
			AudioWriter writer = AudioWriter.GetWriter((format == AudioFormat.Int24Little || format == AudioFormat.Int24Big) ? AudioFormat.Int24Little : AudioFormat.Int16Little, count);

			if (writer == null)
			{
				throw new NotSupportedException();
			}

			// Starts at the wanted channel and skips the other channels after each read, so
			// channel 1 of 2 reads interleaved samples 1, 3, 5 and so on.
			reader.Skip(channel);
			
			for (int i=0; i<count; i++)
			{
				int sample = reader.ReadInt32();

				writer.Write(sample);

				reader.Skip(channels - 1);
			}
			
			UL key = new UL(UL.MXF_GC_BWF_FRAME_SOUND_ELEMENT);

			// Stamps the channel count and index into the key, the same values AddPackageTracks
			// packs into each sound track number.
			key[14] = (byte)channels;
			key[16] = (byte)channel;

			return new EssenceElement(key, writer.Buffer);
		}
	}
}
