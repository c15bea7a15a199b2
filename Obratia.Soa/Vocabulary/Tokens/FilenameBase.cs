/*
 * A token for the source filename's base name. It reports the display name "Base Name" in place of
 * its class name, so FlattenTokens writes BASE NAME, and it supplies its own tooltip.
 */
namespace Obratia.Soa.Vocabulary.Tokens
{
    public class FilenameBase : Token
    {
        public FilenameBase() : this(null) { }

        public FilenameBase( ITokenFormatProvider formatProvider ) : base( formatProvider ) { }

        [System.Xml.Serialization.XmlIgnore]
        public override string Name
        {
            get
            {
                return "Base Name";
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public override string ToolTipString
        {
            get
            {
                return "This token represents the source filename base name component";
            }
        }
    }
}
