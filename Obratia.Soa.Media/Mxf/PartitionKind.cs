namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// Byte 14 of a partition pack key (SMPTE 377M).
    /// </summary>
    public enum PartitionKind : byte
    {
        Header = 2,
        Body = 3,
        Footer = 4
    }

    /// <summary>
    /// Byte 15 of a partition pack key (SMPTE 377M).
    /// </summary>
    public enum PartitionStatus : byte
    {
        OpenIncomplete = 1,
        ClosedIncomplete = 2,
        OpenComplete = 3,
        ClosedComplete = 4
    }
}
