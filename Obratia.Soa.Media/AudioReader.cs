using System;

namespace Obratia.Soa.Media
{
	/// <summary>
	/// Reads interleaved PCM samples one at a time, each as a left-justified 32-bit value
	/// (a 16-bit sample 0x1234 reads as 0x12340000).
	/// </summary>
	public class AudioReader
	{
		private byte[] buffer;
		private int length;
		private int channels;
		private int bytes;
		private bool bigEndian;
		private int position;

		private AudioReader(int channels, byte[] buffer, int length, int bytes, bool bigEndian)
		{
			this.channels = channels;
			this.buffer = buffer;
			this.length = length;
			this.bytes = bytes;
			this.bigEndian = bigEndian;
		}

		/// <summary>
		/// Returns null for a format that is not 16 or 24-bit PCM.
		/// </summary>
		public static AudioReader GetReader(AudioFormat format, int channels, byte[] buffer, int length)
		{
			int bytes = AudioWriter.GetSampleSize(format);
			return bytes == 0 ? null : new AudioReader(channels, buffer, length, bytes, AudioWriter.IsBigEndian(format));
		}

		public int Channels
		{
			get { return this.channels; }
		}

		/// <summary>
		/// The number of samples per channel.
		/// </summary>
		public int Samples
		{
			get { return this.length / (this.bytes * this.channels); }
		}

		public int ReadInt32()
		{
			int value = 0;
			for (int i = 0; i < this.bytes; i++)
			{
				value |= this.buffer[this.position + (this.bigEndian ? i : this.bytes - 1 - i)] << (24 - 8 * i);
			}
			this.position += this.bytes;
			return value;
		}

		/// <summary>
		/// The sample scaled to -1 .. 1.
		/// </summary>
		public float ReadFloat()
		{
			return ReadInt32() / 2147483648f;
		}

		/// <summary>
		/// Steps over single samples, e.g. the other channels of an interleaved frame.
		/// </summary>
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
