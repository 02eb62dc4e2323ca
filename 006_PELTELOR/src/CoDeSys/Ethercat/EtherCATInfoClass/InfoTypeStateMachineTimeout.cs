namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeStateMachineTimeout {
        
        private int preopTimeoutField;
        
        private int safeopOpTimeoutField;
        
        private int backToInitTimeoutField;
        
        private int backToSafeopTimeoutField;

        /// <remarks/>
        public int PreopTimeout {
            get {
                return this.preopTimeoutField;
            }
            set {
                this.preopTimeoutField = value;
            }
        }
        
        /// <remarks/>
        public int SafeopOpTimeout {
            get {
                return this.safeopOpTimeoutField;
            }
            set {
                this.safeopOpTimeoutField = value;
            }
        }
        
        /// <remarks/>
        public int BackToInitTimeout {
            get {
                return this.backToInitTimeoutField;
            }
            set {
                this.backToInitTimeoutField = value;
            }
        }
        
        /// <remarks/>
        public int BackToSafeopTimeout {
            get {
                return this.backToSafeopTimeoutField;
            }
            set {
                this.backToSafeopTimeoutField = value;
            }
        }
    }
}
