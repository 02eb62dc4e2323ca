namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeExecutionUnit {
        
        private InfoTypeExecutionUnitType typeField;
        
        private int rxDelayField;
        
        private bool rxDelayFieldSpecified;
        
        private int txDelayField;
        
        private bool txDelayFieldSpecified;
        
        /// <remarks/>
        public InfoTypeExecutionUnitType Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public int RxDelay {
            get {
                return this.rxDelayField;
            }
            set {
                this.rxDelayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RxDelaySpecified {
            get {
                return this.rxDelayFieldSpecified;
            }
            set {
                this.rxDelayFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int TxDelay {
            get {
                return this.txDelayField;
            }
            set {
                this.txDelayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TxDelaySpecified {
            get {
                return this.txDelayFieldSpecified;
            }
            set {
                this.txDelayFieldSpecified = value;
            }
        }
    }
}
