using System;
using System.Linq.Expressions;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace PELTELOR.ElreVia.Ethercat.EtherCATConfigClass
{
	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigMaster
	{
		private EtherCATConfigConfigMasterInfo infoField;
		private EtherCATConfigConfigMasterMailboxStates mailboxStatesField;
		private EtherCATConfigConfigMasterEoE eoEField;
		private ECatCmdType[] initCmdsField;

		public EtherCATConfigConfigMasterInfo Info
		{
			get
			{
				return this.infoField;
			}
			set
			{
				this.infoField = value;
			}
		}
		public EtherCATConfigConfigMasterMailboxStates MailboxStates
		{
			get
			{
				return this.mailboxStatesField;
			}
			set
			{
				this.mailboxStatesField = value;
			}
		}
		public EtherCATConfigConfigMasterEoE EoE
		{
			get
			{
				return this.eoEField;
			}
			set
			{
				this.eoEField = value;
			}
		}
		[XmlArrayItem("InitCmd", IsNullable = false)]
		public ECatCmdType[] InitCmds
		{
			get
			{
				return this.initCmdsField;
			}
			set
			{
				this.initCmdsField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigMasterInfo
	{
		private string nameField;
		private byte[] destinationField;
		private byte[] sourceField;
		private byte[] etherTypeField;

		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
		[XmlElementAttribute(DataType = "hexBinary")]
		public byte[] Destination
		{
			get
			{
				return this.destinationField;
			}
			set
			{
				this.destinationField = value;
			}
		}
		[XmlElementAttribute(DataType = "hexBinary")]
		public byte[] Source
		{
			get
			{
				return this.sourceField;
			}
			set
			{
				this.sourceField = value;
			}
		}
		[XmlElementAttribute(DataType = "hexBinary")]
		public byte[] EtherType
		{
			get
			{
				return this.etherTypeField;
			}
			set
			{
				this.etherTypeField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	public class VariableType
	{
		private string nameField;
		private string commentField;
		private string dataTypeField;
		private int bitSizeField;
		private int bitOffsField;

		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
		public string Comment
		{
			get
			{
				return this.commentField;
			}
			set
			{
				this.commentField = value;
			}
		}
		public string DataType
		{
			get
			{
				return this.dataTypeField;
			}
			set
			{
				this.dataTypeField = value;
			}
		}
		public int BitSize
		{
			get
			{
				return this.bitSizeField;
			}
			set
			{
				this.bitSizeField = value;
			}
		}
		public int BitOffs
		{
			get
			{
				return this.bitOffsField;
			}
			set
			{
				this.bitOffsField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	public class EntryType
	{
		private string indexField;
		private string subIndexField;
		private int bitLenField;
		private NameType[] nameField;
		private string commentField;
		private EntryTypeDataType dataTypeField;

		public string Index
		{
			get
			{
				return this.indexField;
			}
			set
			{
				this.indexField = value;
			}
		}
		public string SubIndex
		{
			get
			{
				return this.subIndexField;
			}
			set
			{
				this.subIndexField = value;
			}
		}
		public int BitLen
		{
			get
			{
				return this.bitLenField;
			}
			set
			{
				this.bitLenField = value;
			}
		}
		[XmlElementAttribute("Name")]
		public NameType[] Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
		public string Comment
		{
			get
			{
				return this.commentField;
			}
			set
			{
				this.commentField = value;
			}
		}
		public EntryTypeDataType DataType
		{
			get
			{
				return this.dataTypeField;
			}
			set
			{
				this.dataTypeField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	public class NameType
	{
		private string lcIdField;
		private string valueField;

		public NameType()
		{
			this.lcIdField = "1033";
		}

		[XmlAttributeAttribute(DataType = "integer")]
		[DefaultValue("1033")]
		public string LcId
		{
			get
			{
				return this.lcIdField;
			}
			set
			{
				this.lcIdField = value;
			}
		}

		[XmlTextAttribute()]
		public string Value
		{
			get
			{
				return this.valueField;
			}
			set
			{
				this.valueField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EntryTypeDataType
	{
		private EntryTypeDataTypeDScale dScaleField;
		private bool dScaleFieldSpecified;
		private string valueField;

		[XmlAttributeAttribute()]
		public EntryTypeDataTypeDScale DScale
		{
			get
			{
				return this.dScaleField;
			}
			set
			{
				this.dScaleField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool DScaleSpecified
		{
			get
			{
				return this.dScaleFieldSpecified;
			}
			set
			{
				this.dScaleFieldSpecified = value;
			}
		}

		[XmlTextAttribute()]
		public string Value
		{
			get
			{
				return this.valueField;
			}
			set
			{
				this.valueField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	public class PdoType
	{
		private NameType[] nameField;
		private string[] excludeField;
		private EntryType[] entryField;
		private PdoTypeIndex indexField;
		private bool fixedField;
		private bool fixedFieldSpecified;
		private bool mandatoryField;
		private bool mandatoryFieldSpecified;
		private bool virtualField;
		private bool virtualFieldSpecified;
		private int smField;
		private bool smFieldSpecified;
		private int suField;
		private bool suFieldSpecified;
		private int pdoOrderField;
		private bool pdoOrderFieldSpecified;
		private int oSFacField;
		private bool oSFacFieldSpecified;
		private int oSMinField;
		private bool oSMinFieldSpecified;
		private int oSMaxField;
		private bool oSMaxFieldSpecified;
		private int oSIndexIncField;
		private bool oSIndexIncFieldSpecified;


		public PdoTypeIndex Index
		{
			get
			{
				return this.indexField;
			}
			set
			{
				this.indexField = value;
			}
		}
		[XmlElementAttribute("Name")]
		public NameType[] Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}
		[XmlElementAttribute("Exclude")]
		public string[] Exclude
		{
			get
			{
				return this.excludeField;
			}
			set
			{
				this.excludeField = value;
			}
		}
		[XmlElementAttribute("Entry")]
		public EntryType[] Entry
		{
			get
			{
				return this.entryField;
			}
			set
			{
				this.entryField = value;
			}
		}

		[XmlAttributeAttribute()]
		public bool Fixed
		{
			get
			{
				return this.fixedField;
			}
			set
			{
				this.fixedField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool FixedSpecified
		{
			get
			{
				return this.fixedFieldSpecified;
			}
			set
			{
				this.fixedFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public bool Mandatory
		{
			get
			{
				return this.mandatoryField;
			}
			set
			{
				this.mandatoryField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool MandatorySpecified
		{
			get
			{
				return this.mandatoryFieldSpecified;
			}
			set
			{
				this.mandatoryFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public bool Virtual
		{
			get
			{
				return this.virtualField;
			}
			set
			{
				this.virtualField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool VirtualSpecified
		{
			get
			{
				return this.virtualFieldSpecified;
			}
			set
			{
				this.virtualFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int Sm
		{
			get
			{
				return this.smField;
			}
			set
			{
				this.smField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool SmSpecified
		{
			get
			{
				return this.smFieldSpecified;
			}
			set
			{
				this.smFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int Su
		{
			get
			{
				return this.suField;
			}
			set
			{
				this.suField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool SuSpecified
		{
			get
			{
				return this.suFieldSpecified;
			}
			set
			{
				this.suFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int PdoOrder
		{
			get
			{
				return this.pdoOrderField;
			}
			set
			{
				this.pdoOrderField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool PdoOrderSpecified
		{
			get
			{
				return this.pdoOrderFieldSpecified;
			}
			set
			{
				this.pdoOrderFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int OSFac
		{
			get
			{
				return this.oSFacField;
			}
			set
			{
				this.oSFacField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool OSFacSpecified
		{
			get
			{
				return this.oSFacFieldSpecified;
			}
			set
			{
				this.oSFacFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int OSMin
		{
			get
			{
				return this.oSMinField;
			}
			set
			{
				this.oSMinField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool OSMinSpecified
		{
			get
			{
				return this.oSMinFieldSpecified;
			}
			set
			{
				this.oSMinFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int OSMax
		{
			get
			{
				return this.oSMaxField;
			}
			set
			{
				this.oSMaxField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool OSMaxSpecified
		{
			get
			{
				return this.oSMaxFieldSpecified;
			}
			set
			{
				this.oSMaxFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute()]
		public int OSIndexInc
		{
			get
			{
				return this.oSIndexIncField;
			}
			set
			{
				this.oSIndexIncField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool OSIndexIncSpecified
		{
			get
			{
				return this.oSIndexIncFieldSpecified;
			}
			set
			{
				this.oSIndexIncFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute("Fixed")]
		public int FixedInt
		{
			get
			{
				return (this.fixedField ? 1 : 0);
			}
			set
			{
				this.fixedField = value != 0;
			}
		}

		[XmlIgnoreAttribute()]
		public bool FixedIntSpecified
		{
			get
			{
				return this.fixedFieldSpecified;
			}
			set
			{
				this.fixedFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute("Mandatory")]
		public int MandatoryInt
		{
			get
			{
				return (this.mandatoryField ? 1 : 0);
			}
			set
			{
				this.mandatoryField = value != 0;
			}
		}

		[XmlIgnoreAttribute()]
		public bool MandatoryIntSpecified
		{
			get
			{
				return this.mandatoryFieldSpecified;
			}
			set
			{
				this.mandatoryFieldSpecified = value;
			}
		}

		[XmlAttributeAttribute("Virtual")]
		public int VirtualInt
		{
			get
			{
				return (this.virtualField ? 1 : 0);
			}
			set
			{
				this.virtualField = value != 0;
			}
		}

		[XmlIgnoreAttribute()]
		public bool VirtualIntSpecified
		{
			get
			{
				return this.virtualFieldSpecified;
			}
			set
			{
				this.virtualFieldSpecified = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class PdoTypeIndex
	{
		private bool dependOnChannelField;
		private bool dependOnChannelFieldSpecified;
		private string valueField;

		[XmlAttributeAttribute()]
		public bool DependOnChannel
		{
			get
			{
				return this.dependOnChannelField;
			}
			set
			{
				this.dependOnChannelField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool DependOnChannelSpecified
		{
			get
			{
				return this.dependOnChannelFieldSpecified;
			}
			set
			{
				this.dependOnChannelFieldSpecified = value;
			}
		}

		[XmlTextAttribute()]
		public string Value
		{
			get
			{
				return this.valueField;
			}
			set
			{
				this.valueField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	public class SyncManagerSettings
	{
		private SyncManagerSettingsType typeField;
		private int minSizeField;
		private bool minSizeFieldSpecified;
		private int maxSizeField;
		private bool maxSizeFieldSpecified;
		private int defaultSizeField;
		private bool defaultSizeFieldSpecified;
		private int startAddressField;
		private int controlByteField;
		private bool enableField;
		private bool virtualField;
		private bool virtualFieldSpecified;
		private int watchdogField;
		private bool watchdogFieldSpecified;
		private int[] pdoField;

		public SyncManagerSettingsType Type
		{
			get
			{
				return this.typeField;
			}
			set
			{
				this.typeField = value;
			}
		}

		public int MinSize
		{
			get
			{
				return this.minSizeField;
			}
			set
			{
				this.minSizeField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool MinSizeSpecified
		{
			get
			{
				return this.minSizeFieldSpecified;
			}
			set
			{
				this.minSizeFieldSpecified = value;
			}
		}

		public int MaxSize
		{
			get
			{
				return this.maxSizeField;
			}
			set
			{
				this.maxSizeField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool MaxSizeSpecified
		{
			get
			{
				return this.maxSizeFieldSpecified;
			}
			set
			{
				this.maxSizeFieldSpecified = value;
			}
		}

		public int DefaultSize
		{
			get
			{
				return this.defaultSizeField;
			}
			set
			{
				this.defaultSizeField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool DefaultSizeSpecified
		{
			get
			{
				return this.defaultSizeFieldSpecified;
			}
			set
			{
				this.defaultSizeFieldSpecified = value;
			}
		}

		public int StartAddress
		{
			get
			{
				return this.startAddressField;
			}
			set
			{
				this.startAddressField = value;
			}
		}

		public int ControlByte
		{
			get
			{
				return this.controlByteField;
			}
			set
			{
				this.controlByteField = value;
			}
		}

		public bool Enable
		{
			get
			{
				return this.enableField;
			}
			set
			{
				this.enableField = value;
			}
		}

		public bool Virtual
		{
			get
			{
				return this.virtualField;
			}
			set
			{
				this.virtualField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool VirtualSpecified
		{
			get
			{
				return this.virtualFieldSpecified;
			}
			set
			{
				this.virtualFieldSpecified = value;
			}
		}

		public int Watchdog
		{
			get
			{
				return this.watchdogField;
			}
			set
			{
				this.watchdogField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool WatchdogSpecified
		{
			get
			{
				return this.watchdogFieldSpecified;
			}
			set
			{
				this.watchdogFieldSpecified = value;
			}
		}

		[XmlElementAttribute("Pdo")]
		public int[] Pdo
		{
			get
			{
				return this.pdoField;
			}
			set
			{
				this.pdoField = value;
			}
		}

		[XmlElementAttribute("Enable")]
		public int EnableInt
		{
			get
			{
				return (this.enableField ? 1 : 0);
			}
			set
			{
				this.enableField = value != 0;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	public class ECatCmdType
	{
		private TransitionType[] transitionField;
		private bool beforeSlaveField;
		private bool beforeSlaveFieldSpecified;
		private string commentField;
		private ECatCmdTypeRequires requiresField;
		private bool requiresFieldSpecified;
		private int cmdField;
		private int[] itemsField;
		private ItemsChoiceType[] itemsElementNameField;
		private object itemField;
		private int cntField;
		private bool cntFieldSpecified;
		private int retriesField;
		private bool retriesFieldSpecified;
		private ECatCmdTypeValidate validateField;

		[XmlElementAttribute("Transition")]
		public TransitionType[] Transition
		{
			get
			{
				return this.transitionField;
			}
			set
			{
				this.transitionField = value;
			}
		}

		public bool BeforeSlave
		{
			get
			{
				return this.beforeSlaveField;
			}
			set
			{
				this.beforeSlaveField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool BeforeSlaveSpecified
		{
			get
			{
				return this.beforeSlaveFieldSpecified;
			}
			set
			{
				this.beforeSlaveFieldSpecified = value;
			}
		}

		public string Comment
		{
			get
			{
				return this.commentField;
			}
			set
			{
				this.commentField = value;
			}
		}

		public ECatCmdTypeRequires Requires
		{
			get
			{
				return this.requiresField;
			}
			set
			{
				this.requiresField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool RequiresSpecified
		{
			get
			{
				return this.requiresFieldSpecified;
			}
			set
			{
				this.requiresFieldSpecified = value;
			}
		}

		public int Cmd
		{
			get
			{
				return this.cmdField;
			}
			set
			{
				this.cmdField = value;
			}
		}

		[XmlElementAttribute("Ado", typeof(int))]
		[XmlChoiceIdentifierAttribute("ItemsElementName")]
		[XmlElementAttribute("Addr", typeof(int))]
		[XmlElementAttribute("Adp", typeof(int))]
		public int[] Items
		{
			get
			{
				return this.itemsField;
			}
			set
			{
				this.itemsField = value;
			}
		}

		[XmlIgnoreAttribute()]
		[XmlElementAttribute("ItemsElementName")]
		public ItemsChoiceType[] ItemsElementName
		{
			get
			{
				return this.itemsElementNameField;
			}
			set
			{
				this.itemsElementNameField = value;
			}
		}

		[XmlElementAttribute("DataLength", typeof(int))]
		[XmlElementAttribute("Data", typeof(byte[]), DataType = "hexBinary")]
		public object Item
		{
			get
			{
				return this.itemField;
			}
			set
			{
				this.itemField = value;
			}
		}

		public int Cnt
		{
			get
			{
				return this.cntField;
			}
			set
			{
				this.cntField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool CntSpecified
		{
			get
			{
				return this.cntFieldSpecified;
			}
			set
			{
				this.cntFieldSpecified = value;
			}
		}

		public int Retries
		{
			get
			{
				return this.retriesField;
			}
			set
			{
				this.retriesField = value;
			}
		}

		[XmlIgnoreAttribute()]
		public bool RetriesSpecified
		{
			get
			{
				return this.retriesFieldSpecified;
			}
			set
			{
				this.retriesFieldSpecified = value;
			}
		}

		public ECatCmdTypeValidate Validate
		{
			get
			{
				return this.validateField;
			}
			set
			{
				this.validateField = value;
			}
		}

		[XmlElementAttribute("BeforeSlave")]
		public int BeforeSlaveInt
		{
			get
			{
				return (this.beforeSlaveField ? 1 : 0);
			}
			set
			{
				this.beforeSlaveField = value != 0;
			}
		}

		[XmlIgnoreAttribute()]
		public bool BeforeSlaveIntSpecified
		{
			get
			{
				return this.beforeSlaveFieldSpecified;
			}
			set
			{
				this.beforeSlaveFieldSpecified = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class ECatCmdTypeValidate
	{
		private byte[] dataField;
		private byte[] dataMaskField;
		private int timeoutField;

		[XmlElementAttribute(DataType = "hexBinary")]
		public byte[] Data
		{
			get
			{
				return this.dataField;
			}
			set
			{
				this.dataField = value;
			}
		}

		[XmlElementAttribute(DataType = "hexBinary")]
		public byte[] DataMask
		{
			get
			{
				return this.dataMaskField;
			}
			set
			{
				this.dataMaskField = value;
			}
		}

		public int Timeout
		{
			get
			{
				return this.timeoutField;
			}
			set
			{
				this.timeoutField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigMasterMailboxStates
	{
		private int startAddrField;
		private int countField;

		public int StartAddr
		{
			get
			{
				return this.startAddrField;
			}
			set
			{
				this.startAddrField = value;
			}
		}

		public int Count
		{
			get
			{
				return this.countField;
			}
			set
			{
				this.countField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigMasterEoE
	{
		private int maxPortsField;
		private int maxFramesField;
		private int maxMACsField;

		public int MaxPorts
		{
			get
			{
				return this.maxPortsField;
			}
			set
			{
				this.maxPortsField = value;
			}
		}

		public int MaxFrames
		{
			get
			{
				return this.maxFramesField;
			}
			set
			{
				this.maxFramesField = value;
			}
		}

		public int MaxMACs
		{
			get
			{
				return this.maxMACsField;
			}
			set
			{
				this.maxMACsField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigSlave
	{

		private EtherCATConfigConfigSlaveInfo infoField;

		private EtherCATConfigConfigSlaveProcessData processDataField;

		private EtherCATConfigConfigSlaveMailbox mailboxField;

		private ECatCmdType[] initCmdsField;

		private EtherCATConfigConfigSlavePreviousPort previousPortField;

		private EtherCATConfigConfigSlaveDC dcField;

		public EtherCATConfigConfigSlaveInfo Info
		{
			get
			{
				return this.infoField;
			}
			set
			{
				this.infoField = value;
			}
		}

		public EtherCATConfigConfigSlaveProcessData ProcessData
		{
			get
			{
				return this.processDataField;
			}
			set
			{
				this.processDataField = value;
			}
		}

		public EtherCATConfigConfigSlaveMailbox Mailbox
		{
			get
			{
				return this.mailboxField;
			}
			set
			{
				this.mailboxField = value;
			}
		}

		[XmlArrayItem("InitCmd", IsNullable = false)]
		public ECatCmdType[] InitCmds
		{
			get
			{
				return this.initCmdsField;
			}
			set
			{
				this.initCmdsField = value;
			}
		}

		public EtherCATConfigConfigSlavePreviousPort PreviousPort
		{
			get
			{
				return this.previousPortField;
			}
			set
			{
				this.previousPortField = value;
			}
		}

		public EtherCATConfigConfigSlaveDC DC
		{
			get
			{
				return this.dcField;
			}
			set
			{
				this.dcField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigSlaveInfo
	{

		private string nameField;

		private int physAddrField;

		private int autoIncAddrField;

		private PhysicsType physicsField;

		private int vendorIdField;

		private int productCodeField;

		private int revisionNoField;

		private int serialNoField;

		private string productRevisionField;

		public string Name
		{
			get
			{
				return this.nameField;
			}
			set
			{
				this.nameField = value;
			}
		}

		public int PhysAddr
		{
			get
			{
				return this.physAddrField;
			}
			set
			{
				this.physAddrField = value;
			}
		}

		public int AutoIncAddr
		{
			get
			{
				return this.autoIncAddrField;
			}
			set
			{
				this.autoIncAddrField = value;
			}
		}

		public PhysicsType Physics
		{
			get
			{
				return this.physicsField;
			}
			set
			{
				this.physicsField = value;
			}
		}

		public int VendorId
		{
			get
			{
				return this.vendorIdField;
			}
			set
			{
				this.vendorIdField = value;
			}
		}

		public int ProductCode
		{
			get
			{
				return this.productCodeField;
			}
			set
			{
				this.productCodeField = value;
			}
		}

		public int RevisionNo
		{
			get
			{
				return this.revisionNoField;
			}
			set
			{
				this.revisionNoField = value;
			}
		}

		public int SerialNo
		{
			get
			{
				return this.serialNoField;
			}
			set
			{
				this.serialNoField = value;
			}
		}

		public string ProductRevision
		{
			get
			{
				return this.productRevisionField;
			}
			set
			{
				this.productRevisionField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigSlaveProcessData
	{

		private EtherCATConfigConfigSlaveProcessDataSend sendField;

		private EtherCATConfigConfigSlaveProcessDataRecv recvField;

		private SyncManagerSettings sm0Field;

		private SyncManagerSettings sm1Field;

		private SyncManagerSettings sm2Field;

		private SyncManagerSettings sm3Field;

		private PdoType[] itemsField;

		private ItemsChoiceType1[] itemsElementNameField;

		public EtherCATConfigConfigSlaveProcessDataSend Send
		{
			get
			{
				return this.sendField;
			}
			set
			{
				this.sendField = value;
			}
		}

		public EtherCATConfigConfigSlaveProcessDataRecv Recv
		{
			get
			{
				return this.recvField;
			}
			set
			{
				this.recvField = value;
			}
		}

		public SyncManagerSettings Sm0
		{
			get
			{
				return this.sm0Field;
			}
			set
			{
				this.sm0Field = value;
			}
		}

		public SyncManagerSettings Sm1
		{
			get
			{
				return this.sm1Field;
			}
			set
			{
				this.sm1Field = value;
			}
		}

		public SyncManagerSettings Sm2
		{
			get
			{
				return this.sm2Field;
			}
			set
			{
				this.sm2Field = value;
			}
		}

		public SyncManagerSettings Sm3
		{
			get
			{
				return this.sm3Field;
			}
			set
			{
				this.sm3Field = value;
			}
		}

		[XmlElementAttribute("RxPdo", typeof(PdoType))]
		[XmlElementAttribute("TxPdo", typeof(PdoType))]
		[XmlChoiceIdentifierAttribute("ItemsElementName")]
		public PdoType[] Items
		{
			get
			{
				return this.itemsField;
			}
			set
			{
				this.itemsField = value;
			}
		}

		[XmlIgnoreAttribute()]
		[XmlElementAttribute("ItemsElementName")]
		public ItemsChoiceType1[] ItemsElementName
		{
			get
			{
				return this.itemsElementNameField;
			}
			set
			{
				this.itemsElementNameField = value;
			}
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigSlaveProcessDataSend
	{

		private int bitStartField;

		private object bitLengthField;

		public int BitStart
		{
			get
			{
				return this.bitStartField;
			}
			set
			{
				this.bitStartField = value;
			}
		}

		public object BitLength
		{
			get
			{
				return this.bitLengthField;
			}
			set
			{
				this.bitLengthField = value;
			}
		}

		[XmlElementAttribute("BitLength")]
		public int BitLengthInt
		{
			get { return (int)bitLengthField; }
			set { bitLengthField = value; }
		}
	}

	[GeneratedCode("xsd", "2.0.50727.42")]
	[Serializable()]
	[DebuggerStepThrough()]
	[DesignerCategory("code")]
	[XmlTypeAttribute(AnonymousType = true)]
	public class EtherCATConfigConfigSlaveProcessDataRecv
	{

		private int bitStartField;

		private object bitLengthField;

		public int BitStart
		{
			get
			{
				return this.bitStartField;
			}
			set
			{
				this.bitStartField = value;
			}
		}

		public object BitLength
		{
			get
			{
				return this.bitLengthField;
			}
			set
			{
				this.bitLengthField = value;
			}
		}

		[XmlElementAttribute("BitLength")]
		public int BitLengthInt
		{
			get { return (int)bitLengthField; }
			set { bitLengthField = value; }
		}
	}

}
