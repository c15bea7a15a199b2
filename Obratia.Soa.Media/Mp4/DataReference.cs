using System;
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// An entry of the data reference list <c>dref</c>: where a track's samples are kept
	/// </summary>
	public class DataReference : FullBox
	{
		public DataReference (BoxType type, byte version, uint flags) : base (type, version, flags)
		{
		}

		public DataReference (long position, uint size, BoxType type) : base (position, size, type)
		{
		}

		/// <summary>
		/// Read sample bytes from the referenced data; only references that open their data do so
		/// </summary>
		public virtual byte[] ReadBytes (long position, int length)
		{
			throw new NotSupportedException ();
		}
	}
}
