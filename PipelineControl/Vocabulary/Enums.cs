namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    /// <summary>
    /// The playback modes available to the playback state
    /// </summary>
    public enum PlayOutMode
    {
        Loop,
        StopAfterLoop,
        Normal
    }

    /// <summary>
    /// Gives the wall its predefined color
    /// </summary>
    public enum ClipColors
    { 
        /// <summary>
        /// Members carry no explicit values, so None is 0 and an unset field reads None.
        /// </summary>
        None,
        Black,
        Blue,
        Brown,
        Green,
        Magenta,
        Orange,
        Purple,
        Red
    }
}
