/*
 * A token type serialized under the XML type name Essence, with its formats supplied by its
 * provider.
 */
using System.Xml.Serialization;
using System.Xml.Schema;


namespace Obratia.Soa.Vocabulary.Tokens
{
    [XmlType( "Essence" )]
    public class Codec : Token
    {
        public Codec() : this(null) { }

        public Codec( ITokenFormatProvider formatProvider ) : base( formatProvider )
        {
        }
    }
}
