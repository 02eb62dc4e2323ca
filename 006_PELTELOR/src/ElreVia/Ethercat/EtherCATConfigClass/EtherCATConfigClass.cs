namespace PELTELOR.ElreVia.Ethercat.EtherCATConfigClass {
    using System.Xml.Serialization;

    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public partial class EtherCATConfig {
        
        private EtherCATConfigConfig configField;
        
        /// <remarks/>
        public EtherCATConfigConfig Config {
            get {
                return this.configField;
            }
            set {
                this.configField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfig {
        
        private EtherCATConfigConfigMaster masterField;
        
        private EtherCATConfigConfigSlave[] slaveField;
        
        private EtherCATConfigConfigCyclic[] cyclicField;
        
        private EtherCATConfigConfigProcessImage processImageField;
        
        /// <remarks/>
        public EtherCATConfigConfigMaster Master {
            get {
                return this.masterField;
            }
            set {
                this.masterField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Slave")]
        public EtherCATConfigConfigSlave[] Slave {
            get {
                return this.slaveField;
            }
            set {
                this.slaveField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Cyclic")]
        public EtherCATConfigConfigCyclic[] Cyclic {
            get {
                return this.cyclicField;
            }
            set {
                this.cyclicField = value;
            }
        }
        
        /// <remarks/>
        public EtherCATConfigConfigProcessImage ProcessImage {
            get {
                return this.processImageField;
            }
            set {
                this.processImageField = value;
            }
        }
    }
}
