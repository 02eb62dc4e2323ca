namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeStateMachineBehavior {
        
        private bool startToInitField;
        
        private bool startToInitFieldSpecified;
        
        private bool startToPreopField;
        
        private bool startToPreopFieldSpecified;
        
        private bool startToSafeopField;
        
        private bool startToSafeopFieldSpecified;
        
        private bool startToSafeopNoSyncField;
        
        private bool startToSafeopNoSyncFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool StartToInit {
            get {
                return this.startToInitField;
            }
            set {
                this.startToInitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartToInitSpecified {
            get {
                return this.startToInitFieldSpecified;
            }
            set {
                this.startToInitFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool StartToPreop {
            get {
                return this.startToPreopField;
            }
            set {
                this.startToPreopField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartToPreopSpecified {
            get {
                return this.startToPreopFieldSpecified;
            }
            set {
                this.startToPreopFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool StartToSafeop {
            get {
                return this.startToSafeopField;
            }
            set {
                this.startToSafeopField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartToSafeopSpecified {
            get {
                return this.startToSafeopFieldSpecified;
            }
            set {
                this.startToSafeopFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool StartToSafeopNoSync {
            get {
                return this.startToSafeopNoSyncField;
            }
            set {
                this.startToSafeopNoSyncField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartToSafeopNoSyncSpecified {
            get {
                return this.startToSafeopNoSyncFieldSpecified;
            }
            set {
                this.startToSafeopNoSyncFieldSpecified = value;
            }
        }
    }
}
