namespace Obratia.Soa.Media.Mp4.Apple
{
	/// <summary>
	/// Alias data reference <c>alis</c>: a Mac alias of the file holding the samples, or none
	/// when the samples are in the movie file itself (self contained); the alias is read and
	/// written as HandleDataReference does
	/// </summary>
	public class AliasDataReference : HandleDataReference
	{
		public AliasDataReference (byte[] alias) : base (alias)
		{
		}

		public AliasDataReference (long position, uint size) : base (position, size)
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
	}
}
