namespace PELTELOR.ElreVia.Ethercat.EtherCATInfoClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DeviceType {

		private DeviceTypeType typeField;

		private DeviceTypeHideType[] hideTypeField;
        
        private DeviceTypeAlternativeType[] alternativeTypeField;
        
        private DeviceTypeSubDevice[] subDeviceField;
        
        private NameType[] nameField;
        
        private NameType[] commentField;
        
        private NameType[] uRLField;
        
        private InfoType infoField;
        
        private string groupTypeField;
        
        private DeviceTypeProfile[] profileField;
        
        private DeviceTypeFmmu[] fmmuField;
        
        private DeviceTypeSM[] smField;
        
        private DeviceTypeSU[] suField;
        
        private PdoType[] rxPdoField;
        
        private PdoType[] txPdoField;
        
        private DeviceTypeMailbox mailboxField;
        
        private DeviceTypeDC dcField;
        
        private DeviceTypeSlots slotsField;
        
        private DeviceTypeOpMode[] opModeField;
        
        private DeviceTypeESC eSCField;
        
        private DeviceTypeEeprom eepromField;
        
        private object itemField;
		
		private ItemChoiceType6 itemElementNameField;
		
		private VendorSpecificType vendorSpecificField;
        
        /// <remarks/>
		public DeviceTypeType Type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
	    
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("HideType")]
		public DeviceTypeHideType[] HideType {
			get {
				return this.hideTypeField;
			}
			set {
				this.hideTypeField = value;
			}
		}
		
		/// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AlternativeType")]
        public DeviceTypeAlternativeType[] AlternativeType {
            get {
                return this.alternativeTypeField;
            }
            set {
                this.alternativeTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("SubDevice")]
        public DeviceTypeSubDevice[] SubDevice {
            get {
                return this.subDeviceField;
            }
            set {
                this.subDeviceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Name")]
        public NameType[] Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Comment")]
        public NameType[] Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("URL")]
        public NameType[] URL {
            get {
                return this.uRLField;
            }
            set {
                this.uRLField = value;
            }
        }
        
        /// <remarks/>
        public InfoType Info {
            get {
                return this.infoField;
            }
            set {
                this.infoField = value;
            }
        }
        
        /// <remarks/>
        public string GroupType {
            get {
                return this.groupTypeField;
            }
            set {
                this.groupTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Profile")]
        public DeviceTypeProfile[] Profile {
            get {
                return this.profileField;
            }
            set {
                this.profileField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Fmmu")]
        public DeviceTypeFmmu[] Fmmu {
            get {
                return this.fmmuField;
            }
            set {
                this.fmmuField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Sm")]
        public DeviceTypeSM[] Sm {
            get {
                return this.smField;
            }
            set {
                this.smField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Su")]
        public DeviceTypeSU[] Su {
            get {
                return this.suField;
            }
            set {
                this.suField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("RxPdo")]
        public PdoType[] RxPdo {
            get {
                return this.rxPdoField;
            }
            set {
                this.rxPdoField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("TxPdo")]
        public PdoType[] TxPdo {
            get {
                return this.txPdoField;
            }
            set {
                this.txPdoField = value;
            }
        }
        
        /// <remarks/>
        public DeviceTypeMailbox Mailbox {
            get {
                return this.mailboxField;
            }
            set {
                this.mailboxField = value;
            }
        }
        
        /// <remarks/>
        public DeviceTypeDC Dc {
            get {
                return this.dcField;
            }
            set {
                this.dcField = value;
            }
        }
        
        /// <remarks/>
        public DeviceTypeSlots Slots {
            get {
                return this.slotsField;
            }
            set {
                this.slotsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("OpMode")]
        public DeviceTypeOpMode[] OpMode {
            get {
                return this.opModeField;
            }
            set {
                this.opModeField = value;
            }
        }
        
        /// <remarks/>
        public DeviceTypeESC ESC {
            get {
                return this.eSCField;
            }
            set {
                this.eSCField = value;
            }
        }
        
        /// <remarks/>
        public DeviceTypeEeprom Eeprom {
            get {
                return this.eepromField;
            }
            set {
                this.eepromField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemElementName")]
        [System.Xml.Serialization.XmlElementAttribute("ImageFile16x14", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Image16x14", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("ImageData16x14", typeof(byte[]), DataType="hexBinary")]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
		
		/// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemChoiceType6 ItemElementName {
            get {
                return this.itemElementNameField;
            }
            set {
                this.itemElementNameField = value;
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
    }
}
