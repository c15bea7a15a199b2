/*
 * A token for the current time when a filename is built. TokensDocument counts names as unique
 * only when a Date token is present alongside it.
 */
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Time : Token
    {
        public Time() : this(null) { }
        public Time( ITokenFormatProvider formatProvider ) : base( formatProvider) { }

        [XmlIgnore]
        public override string ToolTipString
        {
            get
            {
                return "This token represents the current time at the time the filename is constructed";
            }
        }
    }
}
