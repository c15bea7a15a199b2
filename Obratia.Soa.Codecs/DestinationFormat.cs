/*
 * Names the output layouts a decode can target; Uninitialized is the zero default.
 */
namespace Obratia.Soa.Codecs
{
    public enum DestinationFormat
    {
        Uninitialized,
        Pixel422,
        Planar422,
        BGR,
    }
}
