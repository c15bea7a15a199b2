/*
 * Boxes that extend an image description, each reading its fields after the base box header and
 * writing them back in the same order. Each GetSize adds the byte count of those fields to the
 * base size, so a change to Read or Write needs a matching change there. Rational holds the signed
 * fractions that the clean aperture uses, and two enums hold the track load settings.
 */
using System.IO;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// A fraction as image description extensions store it
	/// </summary>
	public struct Rational
	{
		public int Numerator;
		public int Denominator;

		public Rational (int numerator, int denominator)
		{
			Numerator = numerator;
			Denominator = denominator;
		}
	}

	/// <summary>
	/// Pixel aspect ratio <c>pasp</c>
	/// </summary>
	public class PixelAspectRatio : Box
	{
		/// <summary>
		/// Both spacings start at 1, a 1:1 ratio, so a box built with the parameterless constructor
		/// and never read still writes a nonzero ratio.
		/// </summary>
		private uint horizontal = 1;
		private uint vertical = 1;

		public PixelAspectRatio () : base (BoxType.pasp)
		{
		}

		public PixelAspectRatio (long position, uint size) : base (position, size, BoxType.pasp)
		{
		}

		public uint HorizontalSpacing {
			get { return horizontal; }
			set { horizontal = value; }
		}

		public uint VerticalSpacing {
			get { return vertical; }
			set { vertical = value; }
		}

		internal protected override uint GetSize ()
		{
			// The payload is two 32-bit values, horizontal spacing then vertical, the same eight
			// bytes that Read consumes and Write emits.
			return base.GetSize () + 4 + 4;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			horizontal = reader.ReadUInt32 ();
			vertical = reader.ReadUInt32 ();
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (horizontal);
			writer.Write (vertical);
		}
	}

	/// <summary>
	/// Clean aperture <c>clap</c>: width, height and the offsets of their centre
	/// </summary>
	public class CleanAperture : Box
	{
		/// <summary>
		/// Four fractions: width, height and the two offsets of their centre. Each starts at 0/1,
		/// so no denominator is zero before Read runs. Only the first two are exposed as
		/// properties.
		/// </summary>
		private Rational[] values = { new Rational (0, 1), new Rational (0, 1), new Rational (0, 1), new Rational (0, 1) };

		public CleanAperture () : base (BoxType.clap)
		{
		}

		public CleanAperture (long position, uint size) : base (position, size, BoxType.clap)
		{
		}

		public Rational Width {
			get { return values[0]; }
			set { values[0] = value; }
		}

		public Rational Heigth {
			get { return values[1]; }
			set { values[1] = value; }
		}

		internal protected override uint GetSize ()
		{
			// Four rationals of two 32-bit integers each give 4 × 8 = 32 payload bytes.
			return base.GetSize () + 4 * 8;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			for (int i = 0; i < values.Length; i++) {
				// The numerator is read before the denominator, the order Write uses.
				values[i] = new Rational (reader.ReadInt32 (), reader.ReadInt32 ());
			}
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			foreach (Rational value in values) {
				writer.Write (value.Numerator);
				writer.Write (value.Denominator);
			}
		}
	}

	/// <summary>
	/// Field handling <c>fiel</c>: field count and order
	/// </summary>
	public class FieldInfo : Box
	{
		public enum QTFrameFields : byte
		{
			ProgressiveScan = 1,
			Interlaced = 2,
		}

		private QTFrameFields fields;
		/// <summary>
		/// The order byte is not interpreted here. It is kept only so that Write emits it
		/// unchanged.
		/// </summary>
		private byte order;

		public FieldInfo (long position, uint size) : base (position, size, BoxType.fiel)
		{
		}

		public QTFrameFields Fields {
			get { return fields; }
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + 2;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			fields = (QTFrameFields)reader.ReadByte ();
			order = reader.ReadByte ();
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write ((byte)fields);
			writer.Write (order);
		}
	}

	/// <summary>
	/// Color parameters <c>colr</c>, kept as read
	/// </summary>
	public class ColorParameters : Box
	{
		private byte[] data;

		public ColorParameters (long position, uint size) : base (position, size, BoxType.colr)
		{
		}

		internal protected override uint GetSize ()
		{
			// Only Read sets data, so this and Write follow a Read of the box.
			return base.GetSize () + (uint)data.Length;
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			// Takes every byte from the current position to the end of the box given by
			// GetNextPosition, so any parameter layout is written back byte for byte.
			data = reader.ReadBytes ((int)(GetNextPosition () - reader.BaseStream.Position));
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			writer.Write (data);
		}
	}

	/// <summary>
	/// Playback hints of the track load settings
	/// </summary>
	public enum DefaultHints : uint
	{
		HighQuality = 0x100,
	}

	/// <summary>
	/// Preload flags of the track load settings
	/// </summary>
	public enum PreloadFlags : uint
	{
	}
}
