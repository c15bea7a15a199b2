
/*
 * Declares a ClipBase subclass with no members; its constructor does nothing.
 */
namespace Obratia.Soa.Application.Pipeline.Vocabulary
{
    public class LogClip :ClipBase
    {
        public LogClip()
        {
        }
    }
}
