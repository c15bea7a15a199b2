/*
 * Holds the 'sdtp' table, which has one byte per sample packing three 2-bit values: depends-on in
 * bits 5–4, is-depended-on in bits 3–2 and redundancy in bits 1–0. For example, 0x26 gives 2, 1
 * and 2. The table is only filled by Read, which takes every remaining byte of the box. Every
 * accessor returns 0 while no table is loaded.
 */
using System.IO;

namespace Obratia.Soa.Media.Mp4
{
	public class SampleDependencyType : FullBox
	{
		public SampleDependencyType (long position, uint size) : base (position, size, BoxType.sdtp)
		{
			table = null;
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			if (table != null)
				size += (uint) table.Length;
			return size;
		}
		
		public uint SampleDependsOn (int index)
		{
			if (table == null)
				return 0;
			return (uint) ((table[index] & 0x30) >> 4);
		}
		
		public uint SampleIsDependedOn (int index)
		{
			if (table == null)
				return 0;
			return (uint) ((table[index] & 0x0c) >> 2);
		}
		
		public uint SampleHasRedundancy (int index)
		{
			if (table == null)
				return 0;
			return (uint) ((table[index] & 0x03));
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			// The table's length is taken from the box size, not from a sample count.
			int size = (int) (GetNextPosition () - reader.BaseStream.Position);
			table = reader.ReadBytes (size);
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			if (table != null)
				writer.Write (table);
		}
		
		private byte[] table;
	}
}
