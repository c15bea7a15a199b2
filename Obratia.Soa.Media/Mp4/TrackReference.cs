/*
 * Reads and writes 'tref', a container of reference boxes. Each child box lists 32-bit track
 * identifiers that fill its whole payload. TrackReference turns every child into a
 * TrackReferenceType, whatever its four-character code, and keeps that code as the child's type.
 * GetSize and Write add up and emit the children in list order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Obratia.Soa.Media.Mp4
{
	public class TrackReferenceType : Box
	{
		public TrackReferenceType (long position, uint size, BoxType type) : base (position, size, type)
		{
			identifiers = new List<uint> ();
		}
		
		public TrackReferenceType (BoxType type, List<uint> identifiers) : base (type)
		{
			// The caller's list is stored as it is, so later changes to it show up in GetSize and
			// Write.
			this.identifiers = identifiers;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			long size = GetNextPosition () - reader.BaseStream.Position;
			// The payload must be a whole number of identifiers. For example, 12 bytes give 3, and
			// 10 bytes throw.
			if (size % sizeof(uint) != 0) {
				Trace.WriteLineIf (Namespace.TraceError, "size % sizeof (UInt32) != 0",
				                   "TrackReferenceType.Read");
				throw new ApplicationException ("Error reading track reference type box");
			}
			int number = (int) (size / sizeof(uint));
			for (int i = 0; i < number; i++)
				identifiers.Add (reader.ReadUInt32 ());
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			size += (uint) (sizeof(uint) * identifiers.Count);
			return size;
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			foreach (uint identifier in identifiers)
				writer.Write (identifier);
		}
		
		private List<uint> identifiers;
	}
	
	public class TrackReference : Box
	{
		public TrackReference (long position, uint size) : base (position, size, BoxType.tref)
		{
			types = new List<TrackReferenceType> ();
		}
		
		public TrackReference (List<TrackReferenceType> types) : base (BoxType.tref)
		{
			this.types = types;
		}
		
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			// Each child starts at p. The loop goes on from where the child's Read left the
			// stream, until the container ends.
			for (long p = reader.BaseStream.Position, n = GetNextPosition (); p < n; p = reader.BaseStream.Position) {
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType) FourCharacterCode.ReadUInt32 (reader);
				TrackReferenceType entry = new TrackReferenceType (p, size, type);
				entry.Read (reader);
				types.Add (entry);
			}
		}
		
		protected internal override uint GetSize ()
		{
			uint size = base.GetSize ();
			foreach (TrackReferenceType entry in types)
				size += entry.GetSize ();
			return size;
		}
		
		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			foreach (TrackReferenceType entry in types)
				entry.Write (writer);
		}
		
		private List<TrackReferenceType> types;
	}
}
