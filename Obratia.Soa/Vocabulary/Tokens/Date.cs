/*
 * A token for the current date when a filename is built. TokensDocument treats a Date and a Time
 * token together as making names unique.
 */
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Date : Token
    {
        public Date() : this(null) { }

        public Date( ITokenFormatProvider formatProvider ) : base( formatProvider) { }

        [XmlIgnore]
        public override string ToolTipString
        {
            get
            {
                return "This token represents the current date at the time the filename is constructed";
            }
        }
    }


}
