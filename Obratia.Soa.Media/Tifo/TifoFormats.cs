namespace Obratia.Soa.Media.Tifo
{
	/// <summary>
	/// Kind of a track and of its frames, stored as a four-character code
	/// </summary>
	public enum TifoMediaType : uint
	{
		Video = 0x76696465,		// 'vide'
		Audio = 0x736F756E,		// 'soun'
	}

	/// <summary>
	/// Format of an audio track: the PCM formats take the four-character codes of AudioFormat;
	/// PCM carrying Dolby E has no code of its own and is numbered
	/// </summary>
	public enum TifoAudioFormat : uint
	{
		Pcm16BigEndian = AudioFormat.Int16Big,
		Pcm16LittleEndian = AudioFormat.Int16Little,
		Pcm24BigEndian = AudioFormat.Int24Big,
		Pcm24LittleEndian = AudioFormat.Int24Little,
		Pcm16BigEndianDolbyE = 1,
		Pcm16LittleEndianDolbyE = 2,
		Pcm24BigEndianDolbyE = 3,
		Pcm24LittleEndianDolbyE = 4,
	}
}
