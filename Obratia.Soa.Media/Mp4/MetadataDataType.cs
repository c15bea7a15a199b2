namespace Obratia.Soa.Media.Mp4
{
	/// <summary>
	/// Well-known type of a metadata value (the <c>data</c> box)
	/// </summary>
	public enum MetadataDataType : uint
	{
		MacEncodedText = 3,
	}
}
