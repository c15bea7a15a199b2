/*
 * Passes the AudioFormat enum type to the shared enum converter base.
 */
namespace Obratia.Soa.Media
{
	public class AudioFormatConverter : Obratia.Soa.ComponentModel.BaseEnumConverter
	{
		public AudioFormatConverter() : base (typeof(AudioFormat))
		{
		}
	}
}
