using System;

namespace Obratia.Soa.Media
{
	/// <summary>
	/// Writes interleaved PCM samples one at a time from left-justified 32-bit values (see
	/// AudioReader); only the top 16 or 24 bits are kept.
	/// </summary>
	public class AudioWriter
	{
		private byte[] buffer;
		private int length;
		private int channels;
		private int bytes;
		private bool bigEndian;
		private int position;

		private AudioWriter(int channels, byte[] buffer, int length, int bytes, bool bigEndian)
		{
			this.channels = channels;
			this.buffer = buffer ?? new byte[length];
			this.length = length;
			this.bytes = bytes;
			this.bigEndian = bigEndian;
		}

		/// <summary>
		/// A writer on a new buffer of the given number of samples per channel.
		/// </summary>
		public static AudioWriter GetWriter(AudioFormat format, int channels, int samples)
		{
			int bytes = GetSampleSize(format);
			return bytes == 0 ? null : new AudioWriter(channels, null, samples * channels * bytes, bytes, IsBigEndian(format));
		}

		/// <summary>
		/// A writer on an existing buffer; null for a format that is not 16 or 24-bit PCM.
		/// </summary>
		public static AudioWriter GetWriter(AudioFormat format, int channels, byte[] buffer, int length)
		{
			int bytes = GetSampleSize(format);
			return bytes == 0 ? null : new AudioWriter(channels, buffer, length, bytes, IsBigEndian(format));
		}

		internal static int GetSampleSize(AudioFormat format)
		{
			switch (format)
			{
				case AudioFormat.Int16Big:
				case AudioFormat.Int16Little:
					return 2;
				case AudioFormat.Int24Big:
				case AudioFormat.Int24Little:
					return 3;
				default:
					return 0;
			}
		}

		internal static bool IsBigEndian(AudioFormat format)
		{
			return format == AudioFormat.Int16Big || format == AudioFormat.Int24Big;
		}

		public byte[] Buffer
		{
			get { return this.buffer; }
		}

		/// <summary>
		/// The length of the buffer in bytes.
		/// </summary>
		public int Length
		{
			get { return this.length; }
		}

		public int Channels
		{
			get { return this.channels; }
		}

		public void Write(int sample)
		{
			for (int i = 0; i < this.bytes; i++)
			{
				this.buffer[this.position + (this.bigEndian ? i : this.bytes - 1 - i)] = (byte)(sample >> (24 - 8 * i));
			}
			this.position += this.bytes;
		}

		/// <summary>
		/// Writes a sample scaled from -1 .. 1; values beyond full scale are clipped.
		/// </summary>
		public void Write(float sample)
		{
			Write((int)Math.Max(int.MinValue, Math.Min(int.MaxValue, sample * 2147483648.0)));
		}

		public void Skip(int samples)
		{
			this.position += samples * this.bytes;
		}

		public void Reset()
		{
			this.position = 0;
		}
	}
}
