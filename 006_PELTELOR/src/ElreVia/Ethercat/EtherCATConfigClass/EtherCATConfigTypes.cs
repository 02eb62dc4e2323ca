namespace PELTELOR.ElreVia.Ethercat.EtherCATConfigClass {
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigCyclic {

        private EtherCATConfigConfigCyclicFrame[] frameField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Frame")]
        public EtherCATConfigConfigCyclicFrame[] Frame {
            get {
                return this.frameField;
            }
            set {
                this.frameField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigCyclicFrame {

        private EtherCATConfigConfigCyclicFrameCmd[] cmdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Cmd")]
        public EtherCATConfigConfigCyclicFrameCmd[] Cmd {
            get {
                return this.cmdField;
            }
            set {
                this.cmdField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigCyclicFrameCmd {

        private EtherCATConfigConfigCyclicFrameCmdState[] stateField;

        private string commentField;

        private int cmdField;

        private int[] itemsField;

        private ItemsChoiceType2[] itemsElementNameField;

        private object itemField;

        private int cntField;

        private bool cntFieldSpecified;

        private int inputOffsField;

        private int outputOffsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("State")]
        public EtherCATConfigConfigCyclicFrameCmdState[] State {
            get {
                return this.stateField;
            }
            set {
                this.stateField = value;
            }
        }

        /// <remarks/>
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        /// <remarks/>
        public int Cmd {
            get {
                return this.cmdField;
            }
            set {
                this.cmdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Adp", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("Ado", typeof(int))]
        [System.Xml.Serialization.XmlElementAttribute("Addr", typeof(int))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public int[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType2[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("DataLength", typeof(int))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }

        /// <remarks/>
        public int Cnt {
            get {
                return this.cntField;
            }
            set {
                this.cntField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CntSpecified {
            get {
                return this.cntFieldSpecified;
            }
            set {
                this.cntFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int InputOffs {
            get {
                return this.inputOffsField;
            }
            set {
                this.inputOffsField = value;
            }
        }

        /// <remarks/>
        public int OutputOffs {
            get {
                return this.outputOffsField;
            }
            set {
                this.outputOffsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigProcessImage {

        private EtherCATConfigConfigProcessImageInputs inputsField;

        private EtherCATConfigConfigProcessImageOutputs outputsField;

        /// <remarks/>
        public EtherCATConfigConfigProcessImageInputs Inputs {
            get {
                return this.inputsField;
            }
            set {
                this.inputsField = value;
            }
        }

        /// <remarks/>
        public EtherCATConfigConfigProcessImageOutputs Outputs {
            get {
                return this.outputsField;
            }
            set {
                this.outputsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigProcessImageInputs {

        private int byteSizeField;

        private VariableType[] variableField;

        /// <remarks/>
        public int ByteSize {
            get {
                return this.byteSizeField;
            }
            set {
                this.byteSizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Variable")]
        public VariableType[] Variable {
            get {
                return this.variableField;
            }
            set {
                this.variableField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigProcessImageOutputs {

        private int byteSizeField;

        private VariableType[] variableField;

        /// <remarks/>
        public int ByteSize {
            get {
                return this.byteSizeField;
            }
            set {
                this.byteSizeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Variable")]
        public VariableType[] Variable {
            get {
                return this.variableField;
            }
            set {
                this.variableField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveDC {

        private bool referenceClockField;

        private int cycleTime0Field;

        private int cycleTime1Field;

        private int shiftTimeField;

        /// <remarks/>
        public bool ReferenceClock {
            get {
                return this.referenceClockField;
            }
            set {
                this.referenceClockField = value;
            }
        }

        /// <remarks/>
        public int CycleTime0 {
            get {
                return this.cycleTime0Field;
            }
            set {
                this.cycleTime0Field = value;
            }
        }

        /// <remarks/>
        public int CycleTime1 {
            get {
                return this.cycleTime1Field;
            }
            set {
                this.cycleTime1Field = value;
            }
        }

        /// <remarks/>
        public int ShiftTime {
            get {
                return this.shiftTimeField;
            }
            set {
                this.shiftTimeField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailbox {

        private EtherCATConfigConfigSlaveMailboxSend sendField;

        private EtherCATConfigConfigSlaveMailboxRecv recvField;

        private EtherCATConfigConfigSlaveMailboxProtocol[] protocolField;

        private EtherCATConfigConfigSlaveMailboxCoE coEField;

        private EtherCATConfigConfigSlaveMailboxSoE soEField;

        /// <remarks/>
        public EtherCATConfigConfigSlaveMailboxSend Send {
            get {
                return this.sendField;
            }
            set {
                this.sendField = value;
            }
        }

        /// <remarks/>
        public EtherCATConfigConfigSlaveMailboxRecv Recv {
            get {
                return this.recvField;
            }
            set {
                this.recvField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Protocol")]
        public EtherCATConfigConfigSlaveMailboxProtocol[] Protocol {
            get {
                return this.protocolField;
            }
            set {
                this.protocolField = value;
            }
        }

        /// <remarks/>
        public EtherCATConfigConfigSlaveMailboxCoE CoE {
            get {
                return this.coEField;
            }
            set {
                this.coEField = value;
            }
        }

        /// <remarks/>
        public EtherCATConfigConfigSlaveMailboxSoE SoE {
            get {
                return this.soEField;
            }
            set {
                this.soEField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailboxSend {

        private int startField;

        private int lengthField;

        /// <remarks/>
        public int Start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
            }
        }

        /// <remarks/>
        public int Length {
            get {
                return this.lengthField;
            }
            set {
                this.lengthField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailboxRecv {

        private int startField;

        private int lengthField;

        private int pollTimeField;

        private bool pollTimeFieldSpecified;

        private int statusBitAddrField;

        private bool statusBitAddrFieldSpecified;

        /// <remarks/>
        public int Start {
            get {
                return this.startField;
            }
            set {
                this.startField = value;
            }
        }

        /// <remarks/>
        public int Length {
            get {
                return this.lengthField;
            }
            set {
                this.lengthField = value;
            }
        }

        /// <remarks/>
        public int PollTime {
            get {
                return this.pollTimeField;
            }
            set {
                this.pollTimeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PollTimeSpecified {
            get {
                return this.pollTimeFieldSpecified;
            }
            set {
                this.pollTimeFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int StatusBitAddr {
            get {
                return this.statusBitAddrField;
            }
            set {
                this.statusBitAddrField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusBitAddrSpecified {
            get {
                return this.statusBitAddrFieldSpecified;
            }
            set {
                this.statusBitAddrFieldSpecified = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailboxCoE {

        private EtherCATConfigConfigSlaveMailboxCoEInitCmd[] initCmdsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable=false)]
        public EtherCATConfigConfigSlaveMailboxCoEInitCmd[] InitCmds {
            get {
                return this.initCmdsField;
            }
            set {
                this.initCmdsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailboxCoEInitCmd {

        private TransitionType[] transitionField;

        private string commentField;

        private int timeoutField;

        private int ccsField;

        private int indexField;

        private int subIndexField;

        private byte[] dataField;

        private bool completeAccessField;

        private bool completeAccessFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public TransitionType[] Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }

        /// <remarks/>
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        /// <remarks/>
        public int Timeout {
            get {
                return this.timeoutField;
            }
            set {
                this.timeoutField = value;
            }
        }

        /// <remarks/>
        public int Ccs {
            get {
                return this.ccsField;
            }
            set {
                this.ccsField = value;
            }
        }

        /// <remarks/>
        public int Index {
            get {
                return this.indexField;
            }
            set {
                this.indexField = value;
            }
        }

        /// <remarks/>
        public int SubIndex {
            get {
                return this.subIndexField;
            }
            set {
                this.subIndexField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool CompleteAccess {
            get {
                return this.completeAccessField;
            }
            set {
                this.completeAccessField = value;
            }
        }

        /// <remarks/>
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

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailboxSoE {

        private EtherCATConfigConfigSlaveMailboxSoEInitCmd[] initCmdsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("InitCmd", IsNullable=false)]
        public EtherCATConfigConfigSlaveMailboxSoEInitCmd[] InitCmds {
            get {
                return this.initCmdsField;
            }
            set {
                this.initCmdsField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlaveMailboxSoEInitCmd {

        private EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition[] transitionField;

        private string commentField;

        private int timeoutField;

        private int opCodeField;

        private int driveNoField;

        private int iDNField;

        private int elementsField;

        private int attributeField;

        private byte[] dataField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Transition")]
        public EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition[] Transition {
            get {
                return this.transitionField;
            }
            set {
                this.transitionField = value;
            }
        }

        /// <remarks/>
        public string Comment {
            get {
                return this.commentField;
            }
            set {
                this.commentField = value;
            }
        }

        /// <remarks/>
        public int Timeout {
            get {
                return this.timeoutField;
            }
            set {
                this.timeoutField = value;
            }
        }

        /// <remarks/>
        public int OpCode {
            get {
                return this.opCodeField;
            }
            set {
                this.opCodeField = value;
            }
        }

        /// <remarks/>
        public int DriveNo {
            get {
                return this.driveNoField;
            }
            set {
                this.driveNoField = value;
            }
        }

        /// <remarks/>
        public int IDN {
            get {
                return this.iDNField;
            }
            set {
                this.iDNField = value;
            }
        }

        /// <remarks/>
        public int Elements {
            get {
                return this.elementsField;
            }
            set {
                this.elementsField = value;
            }
        }

        /// <remarks/>
        public int Attribute {
            get {
                return this.attributeField;
            }
            set {
                this.attributeField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="hexBinary")]
        public byte[] Data {
            get {
                return this.dataField;
            }
            set {
                this.dataField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public partial class EtherCATConfigConfigSlavePreviousPort {

        private EtherCATConfigConfigSlavePreviousPortPort portField;

        private int physAddrField;

        private bool physAddrFieldSpecified;

        private string selectedField;

        /// <remarks/>
        public EtherCATConfigConfigSlavePreviousPortPort Port {
            get {
                return this.portField;
            }
            set {
                this.portField = value;
            }
        }

        /// <remarks/>
        public int PhysAddr {
            get {
                return this.physAddrField;
            }
            set {
                this.physAddrField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PhysAddrSpecified {
            get {
                return this.physAddrFieldSpecified;
            }
            set {
                this.physAddrFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Selected {
            get {
                return this.selectedField;
            }
            set {
                this.selectedField = value;
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum EtherCATConfigConfigCyclicFrameCmdState {

        /// <remarks/>
        INIT,

        /// <remarks/>
        PREOP,

        /// <remarks/>
        SAFEOP,

        /// <remarks/>
        OP,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum EtherCATConfigConfigSlaveMailboxProtocol {

        /// <remarks/>
        CoE,

        /// <remarks/>
        SoE,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition {

        /// <remarks/>
        PS,

        /// <remarks/>
        SO,

        /// <remarks/>
        SP,

        /// <remarks/>
        OP,

        /// <remarks/>
        OS,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum EtherCATConfigConfigSlavePreviousPortPort {

        /// <remarks/>
        A,

        /// <remarks/>
        B,

        /// <remarks/>
        C,

        /// <remarks/>
        D,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum TransitionType {

        /// <remarks/>
        IP,

        /// <remarks/>
        PS,

        /// <remarks/>
        PI,

        /// <remarks/>
        SP,

        /// <remarks/>
        SO,

        /// <remarks/>
        SI,

        /// <remarks/>
        OS,

        /// <remarks/>
        OP,

        /// <remarks/>
        OI,

        /// <remarks/>
        IB,

        /// <remarks/>
        BI,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum ECatCmdTypeRequires {

        /// <remarks/>
        frame,

        /// <remarks/>
        cycle,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    public enum EntryTypeDataTypeDScale {

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("+/-10")]
        Item1010,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0-10")]
        Item010,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("0-20")]
        Item020,

        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4-20")]
        Item420,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum PhysicsType {

        /// <remarks/>
        YY,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    public enum SyncManagerSettingsType {

        /// <remarks/>
        Inputs,

        /// <remarks/>
        Outputs,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemsChoiceType {

        /// <remarks/>
        Addr,

        /// <remarks/>
        Ado,

        /// <remarks/>
        Adp,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemsChoiceType1 {

        /// <remarks/>
        RxPdo,

        /// <remarks/>
        TxPdo,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.42")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(IncludeInSchema=false)]
    public enum ItemsChoiceType2 {

        /// <remarks/>
        Addr,

        /// <remarks/>
        Ado,

        /// <remarks/>
        Adp,
    }

}
