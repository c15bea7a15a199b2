/*
 * A plain Element carrying a Link and a Content string, written as XML elements; the one-argument
 * constructor sets Content only, leaving Link null.
 */
using System;
using System.Xml.Serialization;


namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    public class Manual : Element
    {
        private string link;
        private string content;

        public Manual()
        {

        }

        public Manual(string content)
        {
            Content = content;
        }

        [XmlElement("Link", Namespace = NamespaceUris.Core)]
        public string Link
        {
            get { return link; }
            set { link = value; }
        }


        [XmlElement("Content", Namespace = NamespaceUris.Core)]
        public string Content
        {
            get { return content; }
            set { content = value; }
        }
    }
}
