/*
 * A token type that passes null to its base, so its formats come from the registry entry for
 * Pipeline.
 */
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Pipeline : Token
    {
        public Pipeline() : this(null) { }

        public Pipeline( ITokenFormatProvider formatProvider )
            : base( null )
        {
        }
    }
}
