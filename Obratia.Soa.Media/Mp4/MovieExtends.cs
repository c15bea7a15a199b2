using System.IO;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// The movie extends box <c>mvex</c> contains defaults for movie fragments
	/// </summary>
	public class MovieExtends : Box
	{
		private MovieExtendsHeader header;
		private List<TrackExtends> tracks;

		/// <summary>
		/// Create a box with an undefined size
		/// </summary>
		public MovieExtends () : base (BoxType.mvex)
		{
			header = null;
			tracks = new List<TrackExtends> ();
		}

		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		public MovieExtends (long position, uint size) : base (position, size, BoxType.mvex)
		{
			header = null;
			tracks = new List<TrackExtends> ();
		}

		/// <summary>
		/// Get the size of this box and all children
		/// </summary>
		/// <returns>Size</returns>
		internal protected override uint GetSize ()
		{
			// The base size covers only this box's own header; each child adds its own full size,
			// and an absent mehd adds nothing.
			uint size = base.GetSize ();
			
			if (header != null) {
				size += header.GetSize ();
			}
			
			foreach (TrackExtends track in tracks) {
				size += track.GetSize ();
			}
			
			return size;
		}

		/// <summary>
		/// Read a box from an input stream
		/// </summary>
		/// <param name="reader">Input stream</param>
		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			
			long position = reader.BaseStream.Position;
			// GetNextPosition marks the end of this box, so children are read only within its
			// declared size.
			long end = GetNextPosition ();
			
			while (position < end) {
				// Each child starts with a 32-bit size and a four-character type; the position
				// saved above is the offset of that size field.
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);

				switch (type) {
				case BoxType.mehd:
					// A second mehd replaces the first.
					header = new MovieExtendsHeader (position, size);
					header.Read (reader);
					break;
				case BoxType.trex:
					{
						TrackExtends child = new TrackExtends (position, size);
						child.Read (reader);
						// Several trex boxes may occur, one per track, and all are kept in file
						// order.
						tracks.Add (child);
						break;
					}
				default:
					// Unknown children are skipped by seeking past their declared size, so later
					// trex boxes are still found.
					SkipBox.Skip (position, size, type, reader);
					break;
				}
				
				// Each child leaves the stream at its own end, so the next child is read from
				// wherever the previous one stopped.
				position = reader.BaseStream.Position;
			}
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			// Children are written in the order mehd then trex, matching GetSize.
			base.Write (writer);
			if (header != null) {
				header.Write (writer);
			}
			foreach (TrackExtends track in tracks) {
				track.Write (writer);
			}
		}
	}
}
