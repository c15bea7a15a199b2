namespace Obratia.Soa.Media.Mxf
{
    /// <summary>
    /// Edit rate and duration of the other essence of a clip (OP-Atom writers).
    /// </summary>
    public class Timeline
    {
        public Rational EditRate { get; set; }

        public long Duration { get; set; }
    }
}
