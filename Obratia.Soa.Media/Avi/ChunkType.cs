namespace Obratia.Soa.Media.Avi
{
	/// <summary>
	/// RIFF chunk identifier, the big-endian value of its four-character code
	/// </summary>
	public enum ChunkType : uint
	{
		RIFF = 0x52494646,
		LIST = 0x4C495354,
	}

	/// <summary>
	/// Form or list type that follows a RIFF or LIST chunk header
	/// </summary>
	public enum ListFourCC : uint
	{
	}
}
