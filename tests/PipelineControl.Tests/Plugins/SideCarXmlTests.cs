/*
 * Checks the SideCarXml add-in's label document and its settings view. Labels must serialize as
 * elements in the core namespace, in list order, and a view over a fresh Publish starts with an
 * empty destination path that another view's edit does not change.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obratia.Soa.Application.Pipeline.Plugins;
using Obratia.Soa.Application.Pipeline.Plugins.ViewModel;
using Obratia.Soa.Application.Pipeline.Vocabulary;
using Xunit;
using Label = Obratia.Soa.Vocabulary.Label;

namespace PipelineControl.Tests.Plugins
{
    /// <summary>
    /// The side-car file the SideCarXml add-in writes beside a clip.
    /// </summary>
    public class SideCarXmlTests
    {
        [Fact]
        public void LabelsAreWrittenInTheCoreNamespace()
        {
            var doc = new LabelDocument { Labels = new List<Label> { new Label { Name = "Slate" }, new Label { Name = "Rights" } } };
            var text = new StringWriter();
            // Disposing the writer at the end of the using block flushes it into text; parsing
            // before that could see an incomplete document.
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                doc.Serialize(writer);
            }

            XNamespace core = "urn:obratia.net:soa:core";
            XDocument xml = XDocument.Parse(text.ToString());
            Assert.Equal(core + "Labels", xml.Root.Name);
            // Order matters: the names must come back as Slate, then Rights, each read from a name
            // attribute.
            Assert.Equal(new[] { "Slate", "Rights" }, xml.Root.Elements(core + "Label").Select(label => (string)label.Attribute("name")));
        }

        [Fact]
        public void EditingASettingTheNodeLackedLeavesTheDefaults()
        {
            new SideCarXmlAddInViewModel(new Publish()).DestinationFilePath = "out";

            // A second view over another fresh Publish must still read the empty default.
            Assert.Equal("", new SideCarXmlAddInViewModel(new Publish()).DestinationFilePath);
        }
    }
}
