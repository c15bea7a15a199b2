/*
 * Byte order choices; NetworkOrder is an alias with the same value as BigEndian.
 */
namespace Obratia.Soa.IO {
    public enum ByteOrder {
        NativeOrder,
        LittleEndian,
        BigEndian,
        NetworkOrder = BigEndian,
    }
}
