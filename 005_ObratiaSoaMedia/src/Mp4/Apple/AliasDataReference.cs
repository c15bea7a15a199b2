using System.IO;

namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// Alias data reference <c>alis</c>: a Mac alias of the file holding the samples, or none
	/// when the samples are in the movie file itself (self contained)
	/// </summary>
	public class AliasDataReference : DataReference
	{
		private byte[] alias;

		public AliasDataReference (byte[] alias) : base (BoxType.alis, 0, 0)
		{
			this.alias = alias;
		}

		public AliasDataReference (long position, uint size) : base (position, size, BoxType.alis)
		{
		}

		/// <summary>
		/// Flag 1: the samples are in the same file as the movie
		/// </summary>
		public bool SelfContained {
			get {
				return GetFlag (0x1);
			}
			set {
				SetFlag (0x1, value);
			}
		}

		internal protected override uint GetSize ()
		{
			return base.GetSize () + (alias == null ? 0 : (uint)alias.Length);
		}

		public override void Read (BinaryReader reader)
		{
			base.Read (reader);
			int length = (int)(GetNextPosition () - reader.BaseStream.Position);
			if (length > 0) {
				alias = reader.ReadBytes (length);
			}
		}

		public override void Write (BinaryWriter writer)
		{
			base.Write (writer);
			if (alias != null) {
				writer.Write (alias);
			}
		}
	}
}
