using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://lorbetix.com/agility/api")]
    public class JobList : object, INotifyPropertyChanged {
        
        private JobSummary[] jobSummaryListField;

        private double timestampField;

        private string typeField;

        [System.Xml.Serialization.XmlArrayAttribute(Order=0)]
        public JobSummary[] JobSummaryList {
            get {
                return this.jobSummaryListField;
            }
            set {
                this.jobSummaryListField = value;
                this.RaisePropertyChanged("JobSummaryList");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public double Timestamp {
            get {
                return this.timestampField;
            }
            set {
                this.timestampField = value;
                this.RaisePropertyChanged("Timestamp");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("Type");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
