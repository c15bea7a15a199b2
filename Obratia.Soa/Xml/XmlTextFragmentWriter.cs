/*
 * An XmlTextWriter whose WriteStartDocument overloads write nothing. Its output therefore has no
 * XML declaration and can be embedded as a fragment.
 */
using System.Text;
using System.Xml;
using System.IO;

namespace Obratia.Soa.Xml
{
    public class XmlTextFragmentWriter : XmlTextWriter
    {
        public XmlTextFragmentWriter( TextWriter writer )
            : base( writer )
        {
        }

        public XmlTextFragmentWriter( string file, Encoding encoding )
            : base( file, encoding )
        {
        }

        public override void WriteStartDocument()
        {
        }

        public override void WriteStartDocument( bool standalone )
        {
        }
    }
}
