/*
 * Represents an essence container KLV by its key and a length only. It never holds or writes the
 * value bytes.
 */
using System.IO;

namespace Obratia.Soa.Media.Mxf
{
	/// <summary>
	/// Essence container meta data.
	/// </summary>
	public class EssenceContainer : KLV
	{
		private long length;

		public EssenceContainer(UL key)
			: base(key)
		{
		}

		public EssenceContainer(UL key, long length)
			: base(key)
		{
			this.length = length;
		}

		public override long Length
		{
			get
			{
				return length;
			}
		}

		public void SetLength(long length)
		{
			this.length = length;
		}

		public override void Read(Stream stream)
		{
			// Only the length field is read, at the current position, so the caller must already
			// have consumed the key. The value stays in the stream.
			length = KLV.ReadLength(stream);
		}

		public override void Write(Stream stream)
		{
			Key.Write(stream);
			WriteLongLength(stream, length);
		}
	}
}
