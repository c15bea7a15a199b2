/*
 * Builds and parses a metadata buffer of typed atoms that follows a signature and a total length.
 * Parser.Write picks a byte order from the signature argument, sizes the buffer and writes each
 * atom as type, size and payload in list order. Parser.Parse detects the order from the first four
 * bytes and checks the signature and sizes. It makes closed caption atoms into ClosedCaptionAtom
 * and every other type into DefaultAtom holding raw bytes. VancAtom builds its payload from
 * packets grouped by space type and line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Obratia.Soa.IO;
using BinaryReader = Obratia.Soa.IO.BinaryReader;
using BinaryWriter = Obratia.Soa.IO.BinaryWriter;

namespace Obratia.Soa.Media
{
	public abstract class Atom
	{
		/// <summary>
		/// The two constants are the same four bytes in opposite orders, so matching one or the
		/// other tells which byte order a buffer uses.
		/// </summary>
		public const uint Signature  = 0x61746f6d;
		public const uint ReversedSignature  = 0x6d6f7461;
		
		private AtomType type;
		protected ByteOrder order;

		public Atom(ByteOrder order, AtomType type) 
		{
			this.order = order;
			this.type = type;
		}
		
		public AtomType Type
		{
			get { return type; }
		}
		
		public abstract byte[] Data
		{
			get;
		}

		protected internal abstract void Parse(byte[] data);
	}
	
	public class DefaultAtom : Atom
	{
		private byte[] data;

		public DefaultAtom(ByteOrder order, AtomType type) : base(order, type)
		{
		}

		public override byte[] Data 
		{
			get { return this.data; }
		}
		
		protected internal override void Parse(byte[] data)
		{
			this.data = data;
		}
	}
	
	public class VancAtom : Atom
	{
		public enum SpaceType
		{
			VerticalChroma,
			VerticalLuma,
			HorizontalChroma,
			HorizontalLuma,
			// the names the pipeline's readers give the space (fields, 8 or 10-bit words)
			Both,
			Odd,
			Vanc_8Bit,
			Vanc_10Bit,
			Hanc_8Bit,
			Hanc_10Bit
		}
		
		private class Space
		{
			private SpaceType spaceType;
			private int line;
			private List<byte[]> packets = new List<byte[]>();

			public Space(SpaceType spaceType, int line) 
			{
				this.spaceType = spaceType;
				this.line = line;
			}
			
			public SpaceType SpaceType { get { return this.spaceType; } }
			public int Line { get { return this.line; } }
			public List<byte[]> Packets { get { return this.packets; } }
			
			public void Add(byte[] packet)
			{
				this.packets.Add(packet);
			}
		}
		
		private List<Space> spaces = new List<Space>();

		public VancAtom(ByteOrder order) : base(order, AtomType.Vanc)
		{
		}
		
		/// <summary>
		/// Packets with the same space type and line share one Space, and spaces stay in
		/// first-added order until Sort is called.
		/// </summary>
		public void Add(byte[] packet, SpaceType spaceType, int line)
		{
			Space space = null;
			foreach (Space s in this.spaces)
			{
				if (s.SpaceType == spaceType && s.Line == line)
				{
					space = s;
					break;
				}
			}

			if (space == null)
			{
				space = new Space(spaceType, line);
				this.spaces.Add(space);
			}

			space.Add(packet);
		}
		
		public void Sort()
		{
			// List.Sort is not stable, so spaces on the same line may change order relative to
			// each other.
			this.spaces.Sort(delegate(Space a, Space b)
			                 {
			                     return a.Line.CompareTo(b.Line);
			                 }
			                );
		}
		
		public override byte[] Data
		{
			get
			{
				// Length is a 12-byte header (version, total length, space count), plus 12 bytes
				// per space (line, type, packet count), plus a 4-byte length per packet and its
				// bytes. One space with packets of 5 and 7 bytes gives 12 + 12 + 9 + 11 = 44.
				int length = 12;
				foreach (Space space in this.spaces)
				{
					length += 12;
					foreach (byte[] packet in space.Packets)
					{
						length += 4 + packet.Length;
					}
				}
				byte[] buffer = new byte[length];
				
				using (MemoryStream stream = new MemoryStream(buffer, 0, length))
				using (BinaryWriter writer = new BinaryWriter(stream, this.order))
				{
					writer.Write(1u); // version
					writer.Write((uint)length);
					writer.Write(this.spaces.Count);
					foreach (Space space in this.spaces)
					{
						writer.Write((uint)space.Line);
						writer.Write((uint)space.SpaceType);
						writer.Write((uint)space.Packets.Count);
						foreach (byte[] packet in space.Packets)
						{
							writer.Write((uint)packet.Length);
							writer.Write(packet);
						}
					}

					return buffer;
				}
			}
		}
		
		protected internal override void Parse(byte[] data)
		{
		}
	}
	
	public class ClosedCaptionAtom : Atom
	{
		private byte character1 = 0x80;
		private byte character2 = 0x80;
		private byte character3 = 0x80;
		private byte character4 = 0x80;
		
		public ClosedCaptionAtom(ByteOrder order) : base(order, AtomType.CC)
		{
		}

		public ClosedCaptionAtom(ByteOrder order, byte character1, byte character2, byte character3, byte character4) : base(order, AtomType.CC)
		{
			this.character1 = character1;
			this.character2 = character2;
			this.character3 = character3;
			this.character4 = character4;
		}
		
		public override byte [] Data
		{
			get { return new byte [] { this.character1, this.character2, this.character3, this.character4 }; }
		}

		protected internal override void Parse(byte[] data)
		{
			// At least two bytes are required. The third and fourth are taken only when four bytes
			// are present, so a three-byte payload keeps their previous values.
			if (data.Length < 2)
			{
				throw new ArgumentException();
			}

			this.character1 = data[0];
			this.character2 = data[1];
			if (data.Length >= 4)
			{
				this.character3 = data[2];
				this.character4 = data[3];
			}
		}
	}
	
	public class Parser
	{
		private List<Atom> atoms;
		
		public Parser()
		{
			this.atoms = new List<Atom>();
		}
		
		public List<Atom> Atoms 
		{
			get { return this.atoms; }
		}
		
		public Atom this[int index]
		{
			get
			{
				if (index < 0 || index >= this.atoms.Count)
				{
					return null;
				}
				
				return this.atoms[index];
			}
		}
		
		public Atom this[AtomType type]
		{
			get
			{
				foreach (Atom atom in this.atoms)
				{
					if (atom.Type == type)
					{
						return atom;
					}
				}
				
				return null;
			}
		}
		
		/// <summary>
		/// Generates a metadata atom buffer
		/// </summary>
		public byte[] Write(uint signature)
		{
			// Atom.Signature selects little-endian and ReversedSignature big-endian; any other
			// value throws ArgumentException once writing begins.
			ByteOrder order = ByteOrder.NativeOrder;
			if (signature == Atom.Signature)
			{
				order = ByteOrder.LittleEndian;
			}
			if (signature == Atom.ReversedSignature)
			{
				order = ByteOrder.BigEndian;
			}

			// The total is 8 bytes for signature and length, plus each atom's payload and its
			// 8-byte type and size header. Data is computed again when the atoms are written.
			int length = 8;
			foreach (Atom atom in this.atoms)
			{
				length += atom.Data.Length + 4 + 4;
			}
			byte[] buffer = new byte[length];
			
			
			using (MemoryStream stream = new MemoryStream(buffer, 0, length))
			using (BinaryWriter writer = new BinaryWriter(stream, order))
			{
				// Atom.Signature itself is written with the chosen order, so a reversed signature
				// request yields the same constant in big-endian bytes.
				writer.Write(Atom.Signature);
				if (signature != Atom.Signature && signature != Atom.ReversedSignature)
				{
					throw new ArgumentException();
				}
				
				writer.Write(length);
				foreach (Atom atom in this.atoms)
				{
					writer.Write((uint)atom.Type);
					writer.Write(atom.Data.Length + 4 + 4);
					writer.Write(atom.Data);
				}
				
				return buffer;
			}
		}
		
		/// <summary>
		/// Parses a metadata atom buffer
		/// </summary>
		public void Parse(byte[] buffer, int length)
		{
			// The first four bytes are read raw and compared against both signature forms to pick
			// the order. They are then read again in that order and must equal Atom.Signature.
			uint signature = BitConverter.ToUInt32(buffer, 0);
			ByteOrder order = ByteOrder.NativeOrder;
			if (signature == Atom.Signature)
			{
				order = ByteOrder.LittleEndian;
			}
			if (signature == Atom.ReversedSignature)
			{
				order = ByteOrder.BigEndian;
			}

			MemoryStream stream = new MemoryStream(buffer, 0, length);
			BinaryReader reader = new BinaryReader(stream, order);
			signature = reader.ReadUInt32();
			if (signature != Atom.Signature)
			{
				throw new ArgumentException();
			}
			
			// The declared total size may not exceed length, but the loop runs to the end of the
			// first length bytes.
			int size = reader.ReadInt32();
			if (size > length)
			{
				throw new ArgumentOutOfRangeException();
			}
			
			while (stream.Position < stream.Length)
			{
				AtomType type = (AtomType)reader.ReadUInt32();
				if ((uint)type == 0)
				{
					break;
				}
				size = reader.ReadInt32();
				// Each atom's size counts its own 8-byte header, so it must be at least 8 and the
				// payload must fit in the bytes left; a size of 12 gives 4 payload bytes.
				if (size < 4 + 4 || size - 4 - 4 > stream.Length - stream.Position)
				{
					throw new ArgumentOutOfRangeException();
				}
				size = size - 4 - 4;
				byte[] data = reader.ReadBytes(size);
				
				Atom atom = null;
				// Only CC has its own class here; every other type, Vanc included, is kept as a
				// DefaultAtom with its raw payload.
				switch (type)
				{
					case AtomType.CC:
						atom = new ClosedCaptionAtom(order);
						break;
					
					default:
						atom = new DefaultAtom(order, type);
						break;
				}
				atom.Parse(data);
				this.atoms.Add(atom);
			}
		}
	}
}
