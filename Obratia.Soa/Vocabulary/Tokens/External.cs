/*
 * A token type that passes null to its base, so its formats come from the registry entry for
 * External.
 */
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Obratia.Soa.Vocabulary.Tokens
{
    public class External : Token
    {
        public External() : this(null) { }

        public External( ITokenFormatProvider formatProvider )
            : base( null )
        {
        }
    }
}
