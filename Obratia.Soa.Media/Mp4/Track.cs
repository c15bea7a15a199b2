 /*
  * Represents one track box and its child boxes, either built in code for writing or filled from a
  * stream by Read. When built in code, the header comes from the identifier and the media from
  * NewMedia. AddMedia then converts media time to movie time using the owning movie's time scale,
  * and updates the header and the edit list. Read walks the child boxes, keeping the header,
  * reference, load settings, aperture, edit and media. GetSize sums the same children that Write
  * emits, and Write emits the header first, then each optional child that is set.
  */
 using System;
 using System.Collections.Generic;
 using System.IO;
 using Obratia.Soa.Media.Mp4.Apple;
 
 namespace Obratia.Soa.Media.Mp4
 {
     public class Track : Box
     {
         /// <summary>
         /// Supplies the movie time scale that Duration and both AddMedia overloads use to convert
         /// between movie and media units.
         /// </summary>
         Movie movie;
         TrackHeader header;
         TrackReference reference;   // optional
 
         // quicktime load + aperture, optional
         TrackLoadSettings load;
         TrackApertureMode aperture;
 
         Edit edit;      // optional
         Media media;
         UserData user;  // optional
 
         /// <summary>
         /// New track constructor.
         /// </summary>
         public Track(Movie movie, uint identifier)
             : base(BoxType.trak)
         {
             this.movie = movie;
 
             header = new TrackHeader(identifier);
 
             // A new track starts with only a header. The optional children and the media are
             // added later, and GetSize and Write leave out any that stay null.
             reference = null;
             load = null;
             aperture = null;
             edit = null;
             media = null;
             user = null;
         }
 
         /// <summary>
         /// Track box constructor.
         /// </summary>
         public Track(Movie movie, long position, uint size)
             : base(position, size, BoxType.trak)
         {
             this.movie = movie;
 
             // Every child, the header included, stays null until Read finds the matching box, so
             // the header-backed properties below work only after a tkhd box has been read.
             header = null;
             reference = null;
             load = null;
             aperture = null;
             edit = null;
             media = null;
             user = null;
         }
 
         /// <summary>
         /// Track header flags.
         /// </summary>
         public bool Enabled
         {
             get { return header.Enabled; }
             set { header.Enabled = value; }
         }
 
         /// <summary>
         /// Track header usage.
         /// </summary>
         public uint Usage
         {
             get { return header.Usage; }
             set { header.Usage = value; }
         }
 
         /// <summary>
         /// Track header width.
         /// </summary>
         public Int32 Width
         {
             get { return header.Width; }
             set { header.Width = value; }
         }
 
         /// <summary>
         /// Track header height.
         /// </summary>
         public Int32 Height
         {
             get { return header.Height; }
             set { header.Height = value; }
         }
 
         /// <summary>
         /// Track header identifier.
         /// </summary>
         public uint Identifier
         {
             get { return header.Identifier; }
         }
 
         /// <summary>
         /// Track header volume.
         /// </summary>
         public Int16 Volume
         {
             get { return header.Volume; }
             set { header.Volume = value; }
         }
 
         /// <summary>
         /// Track header duration.
         /// </summary>
         /// <remarks>
         /// Setting this property also updates the media duration and a single edit record.
         /// </remarks>
         public long Duration
         {
             get
             {
                 return header.Duration;
             }
             set
             {
                 header.Duration = value;
                 // Converts movie time units to media time units, e.g. 600 units at movie scale
                 // 600 and media scale 48000 give 48000. This requires media to be set.
                 media.Duration = value * media.TimeScale / movie.TimeScale;
 
                 // Only a lone edit record follows the new duration, and it takes the value in
                 // movie units; with no edit box, or with two or more records, no record is
                 // changed.
                 if (edit != null && edit.EditList.Count == 1)
                 {
                     EditList.Record record = edit.EditList[0];
                     record.Duration = value;
                 }
             }
         }
 
         /// <summary>
         /// QuickTime load settings.
         /// </summary>
         public TrackLoadSettings LoadSettings
         {
             get { return load; }
             set { load = value; }
         }
 
         /// <summary>
         /// QuickTime aperture mode.
         /// </summary>
         public TrackApertureMode ApertureMode
         {
             get { return aperture; }
             set { aperture = value; }
         }
 
         /// <summary>
         /// Media box accessor.
         /// </summary>
         public Media Media
         {
             get { return media; }
         }
 
         /// <summary>
         /// Edit box accessor.
         /// </summary>
         public Edit Edit
         {
             get { return edit; }
             set { edit = value; }
         }
 
         /// <summary>
         /// Media box constructor.
         /// </summary>
         public Media NewMedia(FourCharacterCode type, uint scale)
         {
             // Replaces any media set earlier; scale becomes the media time scale used by the
             // conversions in Duration and AddMedia.
             media = new Media(type, scale);
             return media;
         }
 
         /// <summary>
         /// Track reference box constructor.
         /// </summary>
         public TrackReference NewReference(BoxType type, uint trackIdentifier)
         {
             // Builds a reference of one type that points at one track identifier, replacing any
             // earlier reference on this track.
             List<TrackReferenceType> refs = new List<TrackReferenceType>(new TrackReferenceType[] { 
                 new TrackReferenceType(type, new List<uint> { trackIdentifier })
             });
 
             reference = new TrackReference(refs);
             return reference;
         }
 
         public void AddMedia()
         {
             if (media == null)
                 throw new InvalidOperationException();
 
             // Converts the full media duration to movie units: 250 video samples of 1000 units at
             // media scale 25000 give 250000, and 250000 * 600 / 25000 = 6000 at movie scale 600.
             // This overload adds no edit record.
             long duration = media.Duration * movie.TimeScale / media.TimeScale;
 
             header.AddMedia(duration);
         }
 
         public void AddMedia(long time, long duration)
         {
             if (media == null)
                 throw new InvalidOperationException();
 
             // The range from time to time + duration, in media units, must lie within the media's
             // duration.
             if (time + duration > media.Duration)
                 throw new ArgumentOutOfRangeException();
 
             long longDuration = duration * movie.TimeScale / media.TimeScale;
 
             header.AddMedia(longDuration);
 
             if (edit == null)
                 edit = new Edit();
 
             if (edit.EditList.Count == 0)
             {
                 // The first record starts at the given media time with the converted duration;
                 // the last argument, 1 << 16 = 65536, is 1.0 when read as 16.16 fixed point.
                 edit.AddEdit(time, longDuration, 1 << 16);
             }
             else
             {
                 // explicitly set duration of previous record
                 EditList.Record record = edit.EditList[edit.EditList.Count - 1];
                 // Only an open-ended previous record, one with a zero duration, gets its duration
                 // filled in here. The new record is then appended.
                 if (record.Duration == 0)
                     record.Duration = (time - record.Time) * movie.TimeScale / media.TimeScale;
                 // For example, an open record at media time 0 followed by a new one at 25000,
                 // with media scale 25000 and movie scale 600, is first given 25000 * 600 / 25000
                 // = 600.
                 edit.AddEdit(time, longDuration, 1 << 16);
             }
         }
 
         /// <summary>
         /// UserData box accessor.
         /// </summary>
         public UserData UserData
         {
             get { return user; }
             set { user = value; }
         }
 
         /// <summary>
         /// Gets size required for this box on disk.
         /// </summary>
         protected internal override uint GetSize()
         {
             // Adds each child that is set to the base size, covering the same children that Write
             // emits, so the total matches the bytes written.
             uint size = base.GetSize();
 
             if (header != null)
                 size += header.GetSize();
             if (reference != null)
                 size += reference.GetSize();
             if (load != null)
                 size += load.GetSize();
             if (aperture != null)
                 size += aperture.GetSize();
             if (edit != null)
                 size += edit.GetSize();
             if (media != null)
                 size += media.GetSize();
             if (user != null)
                 size += user.GetSize();
 
             return size;
         }
 
         /// <summary>
         /// Reads from the stream.
         /// </summary>
         public override void Read(BinaryReader reader)
         {
             base.Read(reader);
 
             // Each pass reads a child's size and type, which moves the stream 8 bytes past
             // position, then hands the child its start position and size so it can finish its own
             // read.
             for (long position = reader.BaseStream.Position;
                 position < GetNextPosition(); position = reader.BaseStream.Position)
             {
                 uint size = reader.ReadUInt32();
                 BoxType type = (BoxType)FourCharacterCode.ReadUInt32(reader);
 
                 switch (type)
                 {
                     case BoxType.tkhd:
                         header = new TrackHeader(position, size);
                         header.Read(reader);
                         break;
 
                     case BoxType.tref:
                         reference = new TrackReference(position, size);
                         reference.Read(reader);
                         break;
 
                     case BoxType.load:
                         load = new TrackLoadSettings(position, size);
                         load.Read(reader);
                         break;
 
                     case BoxType.tapt:
                         aperture = new TrackApertureMode(position, size);
                         aperture.Read(reader);
                         break;
 
                     case BoxType.edts:
                         edit = new Edit(position, size);
                         edit.Read(reader);
                         break;
 
                     case BoxType.mdia:
                         media = new Media(position, size);
                         media.Read(reader);
                         break;
 
                     default:
                         // Any other child type, user data included, is passed over by SkipBox and
                         // not kept on this track.
                         SkipBox.Skip(position, size, type, reader);
                         break;
                 }

                 // Throws InvalidDataException when handling a child leaves the stream at or
                 // before the child's start, so malformed data cannot keep the loop on the same
                 // bytes.
                 if (reader.BaseStream.Position <= position)
                     throw new InvalidDataException();
             }
         }
 
         /// <summary>
         /// Writes to the stream.
         /// </summary>
         public override void Write(BinaryWriter writer)
         {
             base.Write(writer);
 
             // The header is written first and unconditionally; the optional children follow in a
             // fixed order, each only when set.
             header.Write(writer);
             if (reference != null)
                 reference.Write(writer);
             if (load != null)
                 load.Write(writer);
             if (aperture != null)
                 aperture.Write(writer);
             if (edit != null)
                 edit.Write(writer);
             if (media != null)
                 media.Write(writer);
             if (user != null)
                 user.Write(writer);
         }
     }
 }
