/*
 * A token whose Value FlattenTokens writes as-is. It passes null to its base, so the registry
 * supplies its formats.
 */
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Literal : Token
    {
        public Literal() : this(null) { }

        public Literal( ITokenFormatProvider formatProvider ) : base( null ) { }
    }
}
