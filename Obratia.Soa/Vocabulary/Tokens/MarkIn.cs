/*
 * A token type whose format list comes from its registered provider unless one is passed.
 */
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary.Tokens
{
    public class MarkIn : Token
    {
        public MarkIn() : this(null) { }
        public MarkIn( ITokenFormatProvider formatProvider )
            : base( formatProvider )
        {
        }
    }
}
