namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// How a picture is scanned: whole frames, or fields with the first or second field first.
    /// </summary>
    public enum InterlaceType
    {
        FRAME,
        FIELD_1,
        FIELD_2,
    }
}
