namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeMailboxTimeout {
        
        private int requestTimeoutField;
        
        private int responseTimeoutField;

        /// <remarks/>
        public int RequestTimeout {
            get {
                return this.requestTimeoutField;
            }
            set {
                this.requestTimeoutField = value;
            }
        }
        
        /// <remarks/>
        public int ResponseTimeout {
            get {
                return this.responseTimeoutField;
            }
            set {
                this.responseTimeoutField = value;
            }
        }
    }
}
