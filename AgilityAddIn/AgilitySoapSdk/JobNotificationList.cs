using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Obratia.Soa.Application.Pipeline.Plugins.AgilitySoapSdk {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://lorbetix.com/agility/api")]
    public class JobNotificationList : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int jobIdField;

        private JobNotification[] jobNotificationsField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int JobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
                this.RaisePropertyChanged("JobId");
            }
        }

        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public JobNotification[] JobNotifications {
            get {
                return this.jobNotificationsField;
            }
            set {
                this.jobNotificationsField = value;
                this.RaisePropertyChanged("JobNotifications");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
