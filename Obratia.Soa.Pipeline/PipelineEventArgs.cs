/*
 * Event-argument types for writer open and close and for the four clip stages; each only passes
 * its constructor arguments to the WriterEventArgs or ClipEventArgs base and adds no members, so
 * the class alone tells the events apart.
 */
using Obratia.Soa.Media;

namespace Obratia.Soa.Pipeline
{
    public class WriterOpenedEventArgs : WriterEventArgs
    {
        public WriterOpenedEventArgs(Writer writer) : base(writer) {}
    }

    public class WriterClosedEventArgs : WriterEventArgs
    {
        public WriterClosedEventArgs(Writer writer) : base(writer) { }
    }

    /// <summary>
    /// Clip stages pass a TimeCode to the base along with the clip, while writer events pass only
    /// the writer.
    /// </summary>
    public class ClipOpeningEventArgs : ClipEventArgs
    {
        public ClipOpeningEventArgs(Clip clip, TimeCode time) : base(clip, time) { }
    }

    public class ClipOpenedEventArgs : ClipEventArgs
    {
        public ClipOpenedEventArgs(Clip clip, TimeCode time) : base(clip, time) { }
    }
    
    public class ClipClosingEventArgs : ClipEventArgs
    {
        public ClipClosingEventArgs(Clip clip, TimeCode time) : base(clip, time) { }
    }
    
    public class ClipClosedEventArgs : ClipEventArgs
    {
        public ClipClosedEventArgs(Clip clip, TimeCode time) : base(clip, time) { }
    }
}
