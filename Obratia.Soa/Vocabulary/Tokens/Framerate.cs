/*
 * A token type whose formats come from its registered provider unless a provider is passed.
 */
namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Framerate : Token
    {
        public Framerate() : this(null) { }

        public Framerate( ITokenFormatProvider formatProvider )
            : base( formatProvider )
        {
        }
    }
}
