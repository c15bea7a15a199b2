namespace Obratia.Soa.Media.SV3
{
	/// <summary>
	/// Codec of the cached video, a four-character code
	/// </summary>
	public enum VideoCodec : uint
	{
		MotionJPEG = 0x4D4A5047,	// 'MJPG'
	}
}
