namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeDeviceFeature {
        
        private string nameField;
        
        private string valueField;
        
        private string descriptionField;
        
        private InfoTypeDeviceFeatureRegister[] registerField;
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Register")]
        public InfoTypeDeviceFeatureRegister[] Register {
            get {
                return this.registerField;
            }
            set {
                this.registerField = value;
            }
        }
    }
}
