namespace Obratia.Soa.Media
{
	/// <summary>
	/// An audio sample format. The value is the codec's four-character code (as a QuickTime sound
	/// description holds it); names that mean the same format share its value.
	/// </summary>
	public enum AudioFormat : uint
	{
		twos = 0x74776F73, // 'twos' 16 bit big-endian
		Twos = twos,
		Int16Big = twos,
		AudioFormatTwos = twos,
		IntegerSixteenBit = twos,
		Lpcm16S = twos,
		PCMBig = twos,
		PCM_Integer_BigEndian = twos,
		Pcm16BigEndian = twos,
		PcmSigned16 = twos,
		sowt = 0x736F7774, // 'sowt' 16 bit little-endian
		Sowt = sowt,
		Int16Little = sowt,
		AudioFormatSowt = sowt,
		IntelInteger = sowt,
		Lpcm16L = sowt,
		PCMLittle = sowt,
		PCM_Integer_LittleEndian = sowt,
		Pcm16LittleEndian = sowt,
		Pcm16 = sowt,
		Wav16 = sowt,
		pcm = sowt,
		_16bitLSBStereo_48kHz = sowt,
		in24 = 0x696E3234, // 'in24' 24 bit big-endian
		In24 = in24,
		Int24Big = in24,
		Audio24 = in24,
		AudioFormat24BitPCM = in24,
		IntegerTwentyFourBit = in24,
		Lpcm32S = in24,
		PCM_Integer24_BigEndian = in24,
		Pcm24BigEndian = in24,
		_42in = 0x34326E69, // '42ni' 24 bit little-endian ('in24' read in the other byte order)
		Int24Little = _42in,
		In24LittleEndian = _42in,
		Audio24LittleEndian = _42in,
		IntelTwentyFourBit = _42in,
		Lpcm32L = _42in,
		PCM_Integer24_LittleEndian = _42in,
		Pcm24LittleEndian = _42in,
		Pcm24 = _42in,
		Aes24 = _42in,
		pcm24 = _42in,
		_24bitPackedLSBStereo_48kHz = _42in,

		// Formats with no four-character code of their own are numbered.
		DolbyE = 1,
		AudioFormat20BitPCM = 2,
		_16bitLSBMono_48kHz = 3,
		_16bitLSBMono_48kHz_Other = 4,
		_16bitMSBMono_48kHz = 5,
		_24bitPackedLSBMono_48kHz = 6,
		Dolby_E = DolbyE,
	}
}
