using Obratia.Soa.CodeBook;

namespace Obratia.Soa.CodeBook
{
	/// <summary>
	/// The buffer content types which CodeBook supports.
	/// </summary>
	public enum BufferType
	{
		/// <summary>
		/// Each member's number is its stored value, so changing a number changes which value maps
		/// to which member. Reordering the members is harmless.
		/// </summary>
		Coefficient411PlanarYpCbCr = 875639096,
		Coefficient420PlanarYpCbCr = 875704376,
		Coefficient422PlanarYpCbCr = 875704888,
		UncompressedData = 1969450352,
		CompressedData = 1668116594,
		FlipFactoryAncillaryData = 1717985646,
		CodeBookAncillaryData = 1667391854,
		Raw420PlanarYpCbCr8 = 1498820914,
		Raw411PlanarYpCbCr8 = 2037788978,
		Raw422PlanarYpCbCr16 = 1498821426,
		Raw422PlanarYpCbCr8 = 1498820918,
		Raw422YpCbCr10 = 1983000880,
		Raw422CbYpCr8 = 846624121,
		Raw422YpCbCr8 = 2037741106,
		Raw420YpCrCb8 = 2033463856,
		cbRaw444Normalized = 1852797549,
		Raw444BGRA = 1111970369,
		Raw444BGR = 1650946592,
		Raw444RGBA = 1919378017,
		Raw444RGB = 1918990112
	}

	/// <summary>
	/// Flags to control buffer format attribute values.
	/// </summary>
	public enum BufferFlags
	{
		/// <summary>
		/// These are single bits meant to be OR-ed together. The enum has no Flags attribute, so a
		/// combined value prints as a number rather than as member names.
		/// </summary>
		TenBit = 0x4,
		BottomUp = 0x2,
		ColorSpace709 = 0x1,
		DefaultBufferFlags = 0x0
	}

	/// <summary>
	/// Compression formats the compressor can produce.
	/// </summary>
	public enum CompressorType
	{
		H264 = 8,
		WMV = 7,
		Mpeg2LongGop = 6,
		Jpeg2000 = 5,
		DvcSD = 4,
		Jpeg = 3,
		ProRes = 2,
		DvcProHD = 1,
		DnxHD = 0
	}

	/// <summary>
	/// Flags that control the compression process
	/// </summary>
	public enum CompressorOptions
	{
		/// <summary>
		/// This is a bit value, and DefaultOptions (zero) means that no bits are set.
		/// </summary>
		SecondFrameInPair = 0x1,
		DefaultOptions = 0x0
	}

	public enum DataBufferOptions
	{
		MemoryMapped = 0x1,
		DefaultDataBufferOptions = 0x0
	}

	/// <summary>
	/// Compression formats supported by CodeBook.
	/// </summary>
	public enum DecompressorType
	{
		Null = 7,
		Jpeg = 6,
		DvcSD = 5,
		Mpeg2LongGop = 4,
		Mpeg2IFrame = 3,
		ProRes = 2,
		DvcProHD = 1,
		DnxHD = 0
	}

	/// <summary>
	/// Flags that control the decompression process
	/// </summary>
	public enum DecompressorOptions
	{
		/// <summary>
		/// Each option is a distinct bit. HalfSize and QuarterSize are separate bits, so both can
		/// be set at once.
		/// </summary>
		DisplayNonFatalDecodingOperations = 0x20,
		TimeOperation = 0x10,
		QuarterSize = 0x4,
		HalfSize = 0x2,
		SingleField = 0x1,
		DefaultOptions = 0x0
	}

	/// <summary>
	/// Filter types supported by CodeBook.
	/// </summary>
	public enum FilterType
	{
		DeinterlaceFilter = 0
	}

	/// <summary>
	/// Flags that control the filtering process
	/// </summary>
	public enum FilterOptions
	{
		LuminanceOnly = 0x1,
		DefaultOptions = 0x0
	}

	public enum FrameFieldMode
	{
		/// <summary>
		/// These are plain values, not bits. Zero means progressive.
		/// </summary>
		LowerFieldFirstFrame = 0x2,
		UpperFieldFirstFrame = 0x1,
		ProgressiveFrame = 0x0
	}

	public enum AnalyzerType
	{
		AnalyzerFilter = 0x0
	}

	public enum AnalyzerOptions
	{
		DefaultOptions = 0x0
	}

	/// <summary>
	/// Delegate that defines a renew buffer request.
	/// </summary>
	/// <returns>The renewed buffer.</returns>
	public delegate BaseDataBuffer RequestBufferDelegate();

}
