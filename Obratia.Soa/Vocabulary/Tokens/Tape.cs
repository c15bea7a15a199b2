/*
 * A token type whose format list comes from its registered provider unless one is passed.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Tape : Token
    {
        public Tape() : this(null) { }

        public Tape( ITokenFormatProvider formatProvider )
            : base( formatProvider)
        {
        }
    }
}
