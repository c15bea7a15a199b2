/*
 * A token type whose formats come from its registered provider unless one is passed.
 */
namespace Obratia.Soa.Vocabulary.Tokens
{
    public class MarkOut : Token
    {
        public MarkOut() : this(null) { }
        public MarkOut( ITokenFormatProvider formatProvider )
            : base( formatProvider )
        {
        }
    }
}
