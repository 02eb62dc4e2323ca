namespace PELTELOR.ElreVia.Ethercat.EtherCATModuleClass {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleTypeMailboxCoE {
        
        private ModuleTypeMailboxCoEInitCmd[] initCmdField;
        
        private bool sdoInfoField;
        
        private bool sdoInfoFieldSpecified;
        
        private bool pdoAssignField;
        
        private bool pdoAssignFieldSpecified;
        
        private bool pdoConfigField;
        
        private bool pdoConfigFieldSpecified;
        
        private bool pdoUploadField;
        
        private bool pdoUploadFieldSpecified;
        
        private bool completeAccessField;
        
        private bool completeAccessFieldSpecified;
        
        private string edsFileField;
        
        private bool segmentedSdoField;
        
        private bool segmentedSdoFieldSpecified;
        
        private string moduleODField;
        
        [System.Xml.Serialization.XmlElementAttribute("InitCmd")]
        public ModuleTypeMailboxCoEInitCmd[] InitCmd {
            get {
                return this.initCmdField;
            }
            set {
                this.initCmdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SdoInfo {
            get {
                return this.sdoInfoField;
            }
            set {
                this.sdoInfoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SdoInfoSpecified {
            get {
                return this.sdoInfoFieldSpecified;
            }
            set {
                this.sdoInfoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoAssign {
            get {
                return this.pdoAssignField;
            }
            set {
                this.pdoAssignField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoAssignSpecified {
            get {
                return this.pdoAssignFieldSpecified;
            }
            set {
                this.pdoAssignFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoConfig {
            get {
                return this.pdoConfigField;
            }
            set {
                this.pdoConfigField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoConfigSpecified {
            get {
                return this.pdoConfigFieldSpecified;
            }
            set {
                this.pdoConfigFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool PdoUpload {
            get {
                return this.pdoUploadField;
            }
            set {
                this.pdoUploadField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PdoUploadSpecified {
            get {
                return this.pdoUploadFieldSpecified;
            }
            set {
                this.pdoUploadFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess {
            get {
                return this.completeAccessField;
            }
            set {
                this.completeAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteAccessSpecified {
            get {
                return this.completeAccessFieldSpecified;
            }
            set {
                this.completeAccessFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string EdsFile {
            get {
                return this.edsFileField;
            }
            set {
                this.edsFileField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool SegmentedSdo {
            get {
                return this.segmentedSdoField;
            }
            set {
                this.segmentedSdoField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SegmentedSdoSpecified {
            get {
                return this.segmentedSdoFieldSpecified;
            }
            set {
                this.segmentedSdoFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ModuleOD {
            get {
                return this.moduleODField;
            }
            set {
                this.moduleODField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleTypeMailboxCoEInitCmd {
        
        private ModuleTypeMailboxCoEInitCmdTransition[] transitionField;
        
        private ModuleTypeMailboxCoEInitCmdIndex indexField;
        
        private string subIndexField;
        
        private ModuleTypeMailboxCoEInitCmdData dataField;
        
        private string commentField;
        
        private bool fixedField;
        
        private bool fixedFieldSpecified;
        
        private bool completeAccessField;
        
        private bool completeAccessFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public ModuleTypeMailboxCoEInitCmdTransition[] Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }
        
        public ModuleTypeMailboxCoEInitCmdIndex Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }
        
        public string SubIndex {
            get {
                return this.subIndexField;
            }
            set {
                this.subIndexField = value;
            }
        }
        
        public ModuleTypeMailboxCoEInitCmdData Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
        
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool Fixed {
            get {
                return this.fixedField;
            }
            set {
                this.fixedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FixedSpecified {
            get {
                return this.fixedFieldSpecified;
            }
            set {
                this.fixedFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess {
            get {
                return this.completeAccessField;
            }
            set {
                this.completeAccessField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompleteAccessSpecified {
            get {
                return this.completeAccessFieldSpecified;
            }
            set {
                this.completeAccessFieldSpecified = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleTypeMailboxCoEInitCmdIndex {
        
        private bool dependOnSlotField;
        
        private bool dependOnSlotFieldSpecified;
        
        private bool dependOnSlotGroupField;
        
        private bool dependOnSlotGroupFieldSpecified;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlot {
            get {
                return this.dependOnSlotField;
            }
            set {
                this.dependOnSlotField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotSpecified {
            get {
                return this.dependOnSlotFieldSpecified;
            }
            set {
                this.dependOnSlotFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DependOnSlotGroup {
            get {
                return this.dependOnSlotGroupField;
            }
            set {
                this.dependOnSlotGroupField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DependOnSlotGroupSpecified {
            get {
                return this.dependOnSlotGroupFieldSpecified;
            }
            set {
                this.dependOnSlotGroupFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public class ModuleTypeMailboxCoEInitCmdData {
        
        private bool adaptAutomaticallyField;
        
        private bool adaptAutomaticallyFieldSpecified;
        
        private byte[] valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool AdaptAutomatically {
            get {
                return this.adaptAutomaticallyField;
            }
            set {
                this.adaptAutomaticallyField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdaptAutomaticallySpecified {
            get {
                return this.adaptAutomaticallyFieldSpecified;
            }
            set {
                this.adaptAutomaticallyFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute(DataType="hexBinary")]
        public byte[] Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
