namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeEtherCATController {
        
        private int dpramSizeField;
        
        private int smCountField;
        
        private bool smCountFieldSpecified;
        
        private int fmmuCountField;
        
        private bool fmmuCountFieldSpecified;
        
        /// <remarks/>
		public InfoTypeEtherCATController() {
			this.dpramSizeField = 4096;
		}

		/// <remarks/>
        [System.ComponentModel.DefaultValueAttribute(4096)]
        public int DpramSize {
            get {
                return this.dpramSizeField;
            }
            set {
                this.dpramSizeField = value;
            }
        }
        
        /// <remarks/>
        public int SmCount {
            get {
                return this.smCountField;
            }
            set {
                this.smCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmCountSpecified {
            get {
                return this.smCountFieldSpecified;
            }
            set {
                this.smCountFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public int FmmuCount {
            get {
                return this.fmmuCountField;
            }
            set {
                this.fmmuCountField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FmmuCountSpecified {
            get {
                return this.fmmuCountFieldSpecified;
            }
            set {
                this.fmmuCountFieldSpecified = value;
            }
        }
    }
}
