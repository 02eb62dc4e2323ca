namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass
{
    using System.Xml.Serialization;
 	
	/// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ObjectTypeFlags {
        
        private string accessField;
        
        private ObjectTypeFlagsCategory categoryField;
        
        private bool categoryFieldSpecified;
        
        private ObjectTypeFlagsPdoMapping pdoMappingField;
        
        private bool pdoMappingFieldSpecified;
        
        private ObjectTypeFlagsSafetyMapping safetyMappingField;
        
        private bool safetyMappingFieldSpecified;
        
        private string attributeField;
        
        private ObjectTypeFlagsTransition transitionField;
        
        private bool transitionFieldSpecified;
        
        private ObjectTypeFlagsSdoAccess sdoAccessField;
        
        private bool sdoAccessFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="NMTOKEN")]
        public string Access {
            get {
                return this.accessField;
            }
            set {
                this.accessField = value;
            }
        }
        
        /// <remarks/>
        public ObjectTypeFlagsCategory Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CategorySpecified {
            get {
                return this.categoryFieldSpecified;
            }
            set {
                this.categoryFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public ObjectTypeFlagsPdoMapping PdoMapping {
            get {
                return this.pdoMappingField;
            }
            set {
                this.pdoMappingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoMappingSpecified {
            get {
                return this.pdoMappingFieldSpecified;
            }
            set {
                this.pdoMappingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public ObjectTypeFlagsSafetyMapping SafetyMapping {
            get {
                return this.safetyMappingField;
            }
            set {
                this.safetyMappingField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SafetyMappingSpecified {
            get {
                return this.safetyMappingFieldSpecified;
            }
            set {
                this.safetyMappingFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public string Attribute {
            get {
                return this.attributeField;
            }
            set {
                this.attributeField = value;
            }
        }
        
        /// <remarks/>
        public ObjectTypeFlagsTransition Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransitionSpecified {
            get {
                return this.transitionFieldSpecified;
            }
            set {
                this.transitionFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public ObjectTypeFlagsSdoAccess SdoAccess {
            get {
                return this.sdoAccessField;
            }
            set {
                this.sdoAccessField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SdoAccessSpecified {
            get {
                return this.sdoAccessFieldSpecified;
            }
            set {
                this.sdoAccessFieldSpecified = value;
            }
        }
    }
}
