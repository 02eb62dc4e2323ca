namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoType {
        
        private InfoTypeElectrical electricalField;
        
        private InfoTypeStateMachine stateMachineField;
        
        private InfoTypeMailbox mailboxField;
        
        private InfoTypeEtherCATController etherCATControllerField;
        
        private InfoTypePort[] portField;
        
        private InfoTypeExecutionUnit[] executionUnitField;
        
        private VendorSpecificType vendorSpecificField;
        
        private InfoTypeBackupParameterSupport backupParameterSupportField;
        
        private bool backupParameterSupportFieldSpecified;
        
        private InfoTypeErrorHandlingSupport[] errorHandlingSupportField;
        
        private InfoTypeStationAliasSupported stationAliasSupportedField;
        
        private bool stationAliasSupportedFieldSpecified;
        
        private InfoTypeDeviceFeature[] deviceFeatureField;
        
        /// <remarks/>
        public InfoTypeElectrical Electrical {
            get {
                return this.electricalField;
            }
            set {
                this.electricalField = value;
            }
        }
        
        /// <remarks/>
        public InfoTypeStateMachine StateMachine {
            get {
                return this.stateMachineField;
            }
            set {
                this.stateMachineField = value;
            }
        }
        
        /// <remarks/>
        public InfoTypeMailbox Mailbox {
            get {
                return this.mailboxField;
            }
            set {
                this.mailboxField = value;
            }
        }
        
        /// <remarks/>
        public InfoTypeEtherCATController EtherCATController {
            get {
                return this.etherCATControllerField;
            }
            set {
                this.etherCATControllerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Port")]
        public InfoTypePort[] Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ExecutionUnit")]
        public InfoTypeExecutionUnit[] ExecutionUnit {
            get {
                return this.executionUnitField;
            }
            set {
                this.executionUnitField = value;
            }
        }
        
        /// <remarks/>
        public VendorSpecificType VendorSpecific {
            get {
                return this.vendorSpecificField;
            }
            set {
                this.vendorSpecificField = value;
            }
        }
        
        /// <remarks/>
        public InfoTypeBackupParameterSupport BackupParameterSupport {
            get {
                return this.backupParameterSupportField;
            }
            set {
                this.backupParameterSupportField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BackupParameterSupportSpecified {
            get {
                return this.backupParameterSupportFieldSpecified;
            }
            set {
                this.backupParameterSupportFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ErrorHandlingSupport")]
        public InfoTypeErrorHandlingSupport[] ErrorHandlingSupport {
            get {
                return this.errorHandlingSupportField;
            }
            set {
                this.errorHandlingSupportField = value;
            }
        }
        
        /// <remarks/>
        public InfoTypeStationAliasSupported StationAliasSupported {
            get {
                return this.stationAliasSupportedField;
            }
            set {
                this.stationAliasSupportedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StationAliasSupportedSpecified {
            get {
                return this.stationAliasSupportedFieldSpecified;
            }
            set {
                this.stationAliasSupportedFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DeviceFeature")]
        public InfoTypeDeviceFeature[] DeviceFeature {
            get {
                return this.deviceFeatureField;
            }
            set {
                this.deviceFeatureField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InfoTypeElectrical {
        
        private int eBusCurrentField;

        /// <remarks/>
        public int EBusCurrent {
            get {
                return this.eBusCurrentField;
            }
            set {
                this.eBusCurrentField = value;
            }
        }
    }
}
