using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;



namespace Obratia.Soa.Application.Pipeline.AvidInterplayAssets {
    [SerializableAttribute()]
    [XmlRootAttribute(IsNullable=false)]
    [DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [XmlSchemaProviderAttribute("ExportSchema")]
    public class AssetsFaultType : object, IXmlSerializable, INotifyPropertyChanged {
        
        private XmlNode[] nodesField;
        
        public XmlNode[] Nodes {
            get {
                return this.nodesField;
            }
            set {
                if ((object.ReferenceEquals(this.nodesField, value) != true)) {
                    this.nodesField = value;
                    this.RaisePropertyChanged("Nodes");
                }
            }
        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        
        public void ReadXml(System.Xml.XmlReader reader) {
            this.nodesField = XmlSerializableServices.ReadNodes(reader);
        }
        
        public void WriteXml(System.Xml.XmlWriter writer) {
            XmlSerializableServices.WriteNodes(writer, this.Nodes);
        }
        
        public System.Xml.Schema.XmlSchema GetSchema() {
            return null;
        }
        
        public static XmlQualifiedName ExportSchema(System.Xml.Schema.XmlSchemaSet schemas) {
            XmlSerializableServices.AddDefaultSchema(
                        schemas,
                        AssetsFaultType.typeName);
            return AssetsFaultType.typeName;
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static System.Xml.XmlQualifiedName typeName = new System.Xml.XmlQualifiedName("AssetsFaultType", "http://avid.com/interplay/ws/assets/types");
    }
}
