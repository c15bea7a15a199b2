using System.IO;
using System.Collections.Generic;

namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// The movie box <c>moov</c> contains the description of a movie.
	/// </summary>
	public class Movie : Box
	{
		private MovieHeader header;
		private List<Track> tracks;
		private MovieExtends extends;
		private UserData userdata;
		private Metadata metadata;

		/// <summary>
		/// Create the Movie box for a fragmented mp4 file with the given time scale
		/// </summary>
		/// <param name="scale">time scale for the movie</param>
		public Movie (uint scale) : base (BoxType.moov)
		{
			// A movie built this way has a header but no tracks; track identifiers come from that
			// header in NewTrack.
			header = new MovieHeader (scale);
			tracks = new List<Track> ();
			extends = null;
			userdata = null;
			metadata = null;
		}

		/// <summary>
		/// Create a box with the position and size of an existing box
		/// </summary>
		/// <param name="position">Position</param>
		/// <param name="size">Size</param>
		public Movie (long position, uint size) : base (position, size, BoxType.moov)
		{
			// Header stays null until an mvhd child is read, so TimeScale and Duration throw if
			// the box has none.
			header = null;
			tracks = new List<Track> ();
			extends = null;
			userdata = null;
			metadata = null;
		}

		/// <summary>
		/// Movie time scale
		/// </summary>
		public uint TimeScale {
			get {
				return header.TimeScale;
			}
		}

		/// <summary>
		/// Movie duration (scale by <c>TimeScale</c>)
		/// </summary>
		public long Duration {
			get {
				return header.Duration;
			}
		}

		/// <summary>
		/// Number of tracks
		/// </summary>
		public int TrackCount {
			get {
				return tracks.Count;
			}
		}

		/// <summary>
		/// Get a track by index
		/// </summary>
		/// <param name="index">Track index</param>
		/// <returns>Track</returns>
		public Track GetTrack (int index)
		{
			return tracks[index];
		}

		/// <summary>
		/// Create a new track
		/// </summary>
		public Track NewTrack ()
		{
			// The identifier is taken from the header before the track is added, so tracks created
			// in sequence get distinct identifiers from it.
			uint identifier = header.GetNextTrackIdentifier ();
			Track track = new Track (this, identifier);
			tracks.Add (track);

			return track;
		}

		/// <summary>
		/// user data
		/// </summary>
		public UserData UserData {
			get {
				return userdata;
			}
			set {
				userdata = value;
			}
		}

		/// <summary>
		/// metadata
		/// </summary>
		public Metadata Metadata {
			get {
				return metadata;
			}
			set {
				metadata = value;
			}
		}

		/// <summary>
		/// Get the size of this box and all children
		/// </summary>
		/// <returns>Size</returns>
		internal protected override uint GetSize ()
		{
			uint size = base.GetSize ();
			
			if (header != null) {
				size += header.GetSize ();
			}
			
			foreach (Track track in tracks) {
				size += track.GetSize ();
			}
			
			if (extends != null) {
				size += extends.GetSize ();
			}
			
			if (userdata != null) {
				size += userdata.GetSize ();
			}
			
			if (metadata != null) {
				size += metadata.GetSize ();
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
			// Children are read only up to the end declared by this box's size.
			long end = GetNextPosition ();
			
			while (position < end) {
				uint size = reader.ReadUInt32 ();
				BoxType type = (BoxType)FourCharacterCode.ReadUInt32 (reader);
				switch (type) {
				case BoxType.mvhd:
					// A repeated mvhd, mvex, udta or meta replaces the earlier one; only trak
					// boxes accumulate.
					header = new MovieHeader (position, size);
					header.Read (reader);
					break;
				case BoxType.trak:
					{
						Track track = new Track (this, position, size);
						track.Read (reader);
						tracks.Add (track);
						break;
					}
				case BoxType.mvex:
					extends = new MovieExtends (position, size);
					extends.Read (reader);
					break;
				case BoxType.udta:
					userdata = new UserData (position, size);
					userdata.Read (reader);
					break;
				case BoxType.meta:
					metadata = new Metadata (position, size);
					metadata.Read (reader);
					break;
				default:
					// Unknown children are skipped by their declared size so the remaining
					// children stay aligned.
					SkipBox.Skip (position, size, type, reader);
					break;
				}
				
				// The next child begins wherever the previous child left the stream.
				position = reader.BaseStream.Position;
			}
		}

		/// <summary>
		/// Write a box to an output stream
		/// </summary>
		/// <param name="writer">Output stream</param>
		public override void Write (BinaryWriter writer)
		{
			// header duration is from longest track
			long duration = 0;
			// The header duration is recomputed from the longest track on each write; with no
			// tracks it becomes 0.
			foreach (Track track in tracks) {
				if (track.Duration >= duration) {
					duration = track.Duration;
				}
			}
			// This runs before the null check below, so writing a movie read without an mvhd
			// throws here.
			header.Duration = duration;
			
			// Children follow in the order header, tracks, mvex, udta, meta, matching GetSize.
			base.Write (writer);
			if (header != null) {
				header.Write (writer);
			}
			foreach (Track track in tracks) {
				track.Write (writer);
			}
			if (extends != null) {
				extends.Write (writer);
			}
			if (userdata != null) {
				userdata.Write (writer);
			}
			if (metadata != null) {
				metadata.Write (writer);
			}
		}
	}
}
