namespace Obratia.Soa.Media
{
	/// <summary>
	/// The type of an atom in a device atom stream (see Parser): a four-character code, like the
	/// stream's own 'atom' signature. 0 ends the stream.
	/// </summary>
	public enum AtomType : uint
	{
		Vanc = 0x76616E63,      // 'vanc'
		CC = 0x63363038,        // 'c608' CEA-608 closed caption bytes
		Vite_Vanc = 0x76697465, // 'vite'
		Cdsi_Vanc = 0x63647369, // 'cdsi'
	}
}
