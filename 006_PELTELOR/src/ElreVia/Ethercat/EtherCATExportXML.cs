/*
 * Builds an EtherCAT network configuration from the selected master device and its slave devices
 * in the project tree, then serializes it to an XML file. Export resets the running offsets and
 * reads the master settings. It then walks the device tree so that GetSlaveSettings turns each
 * slave's parameters, sync managers, FMMUs and PDOs into an EthercatSlaveData with its init
 * commands. After that it writes the master init commands and builds the cyclic frames, process
 * image and slave entries. The instance fields carry the addressing mode, LRW use, running bit
 * offsets, mailbox-state bits and the slave list from step to step, so the call order in Export is
 * required; the FillEcatCmd and FillCycleFrameCmd overloads layer optional fields onto a base
 * command, and AddCyclicCmd packs cyclic commands into frames below a byte limit.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.Ethercat.EtherCATConfigClass;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// class to export the EtherCAT configuration as XML-file.
    /// </summary>
    public class EtherCATExportXML
    {
        #region private fields
        /// <summary>
        /// Byte offset added in front of every cyclic frame offset and to the per-command overhead
        /// when the process image size is computed; at 0 the first cyclic data starts at frame
        /// offset 0.
        /// </summary>
        private static int CYC_FRM_OFFSET = 0;      
        /// <summary>
        /// Byte limit used in two places: AddCyclicCmd keeps a frame's data plus 12 bytes per
        /// command strictly below it, and ExportAllSlaves splits one logical read, write or
        /// read-write into several commands once the span to cover exceeds it.
        /// </summary>
        private static int ECAT_MAX_PACKET_SIZE = 1486;
        /// <summary>
        /// Added to every process-image bit offset that is written out (Send and Recv BitStart,
        /// variable BitOffs); with 0 the offsets go out unchanged.
        /// </summary>
        private static int PROCESS_IMAGE_FIRST_BIT_OFFSET = 0;
        #endregion

        #region private variables
	    /// <summary>
	    /// Number of slaves accepted into _arrSlaveData. ExportAllSlaves sizes config.Slave from it
	    /// and reads _arrSlaveData by index up to it, so the two must stay in step. It also feeds
	    /// the automatic physical and auto-increment addresses.
	    /// </summary>
	    private int _iNumerOfSlaves = 0;

        /// <summary>
        /// One EthercatSlaveData per accepted slave, in depth-first device-tree order; that order
        /// becomes the slave order, the automatic address numbering and the PreviousPort chain in
        /// the XML.
        /// </summary>
        private ArrayList _arrSlaveData = new ArrayList();

        /// <summary>
        /// True unless the master's auto-config parameter parses to 0 or fails to parse. When true,
        /// logical addresses and bit offsets are computed here; when false, they come from the
        /// devices' FMMU settings and the master's image start addresses.
        /// </summary>
        private bool _bAutoConfig = true;

        /// <summary>
        /// Set when the first DC-enabled slave is marked as reference clock, so at most one slave
        /// per instance gets the flag.
        /// </summary>
        private bool _bReferenceClockSet = false;

        /// <summary>
        /// When true, inputs and outputs share the output image and LRW commands cover both; when
        /// false, separate LRD and LWR commands are built for the input and output images.
        /// </summary>
        private bool _bMasterUseLRW = false;

        /// <summary>
        /// Set once any slave has DC enabled; it adds the DC commands to the cyclic frames and 8
        /// bytes to the process image size.
        /// </summary>
        private bool _bDCEnable = false;

        /// <summary>
        /// Running input bit offset in the process image. While a slave is processed it points at
        /// that slave's first input; at the end of GetSlaveSettings it moves to the end of that
        /// slave's inputs. Export resets it to 0.
        /// </summary>
        private int _iInputOffset = 0;

        /// <summary>
        /// Output counterpart of _iInputOffset, with the same life cycle.
        /// </summary>
        private int _iOutputOffset = 0;

        /// <summary>
        /// Guards the recording of the very first input offset over all slaves; once set it stays
        /// set.
        /// </summary>
        private bool _bFirstInputSet = false;

        /// <summary>
        /// Guards the recording of the very first output offset over all slaves; once set it stays
        /// set.
        /// </summary>
        private bool _bFirstOutputSet = false;

        /// <summary>
        /// Bit offset of the first input channel seen; the cyclic input reads start at its byte and
        /// automatic FMMU offsets are measured from it.
        /// </summary>
        private int _iInputStartOffset = 0;

        /// <summary>
        /// Output counterpart of _iInputStartOffset.
        /// </summary>
        private int _iOutputStartOffset = 0;

        /// <summary>
        /// Number of mailbox-state bits handed out so far; each mailbox-state FMMU takes the next
        /// bits. A value above 0 turns on the master's MailboxStates element and the cyclic mailbox
        /// read.
        /// </summary>
        private int _iMailboxOffset = 0;

        /// <summary>
        /// Count of mailbox-state FMMUs handed out, written as the MailboxStates count and as Cnt
        /// of the cyclic mailbox read.
        /// </summary>
        private int _iNumberMailboxFMMUSlaves = 0;

        /// <summary>
        /// When true, the output image is placed after the byte-aligned end of the inputs instead
        /// of sharing offsets with them.
        /// </summary>
        private bool _bSeparateMemoryRegions = false;

        /// <summary>
        /// Logical start address of the input image. It is overwritten from the master's parameter
        /// only in manual mode, where a value that fails to parse leaves 0.
        /// </summary>
        private uint _uiImageInStartAddress = 0x00010800;

        /// <summary>
        /// Logical start address of the output image, also used for the inputs when LRW is on;
        /// overwritten from the master only in manual mode.
        /// </summary>
        private uint _uiImageOutStartAddress = 0x10000;

        /// <summary>
        /// Logical start address of the mailbox-state bits; in manual mode it is taken from the
        /// first mailbox-state FMMU found.
        /// </summary>
        private uint _uiImageMailboxStartAddress = 0x80000;
        #endregion

        #region private typedefs
        /// <summary>
        /// Cast to int for the Cmd field of every command. The values run consecutively from
        /// CMD_APRD = 1, so inserting a member in the middle shifts the codes of all later members.
        /// </summary>
        private enum ECatCommands
        {
            CMD_NOP = 0x00,
            CMD_APRD = 0x01,   // auto-increment physical read
            CMD_APWR,          // auto-increment physical write
            CMD_APRW,          // auto-increment physical read write
            CMD_NPRD,          // node-addressed physical read
            CMD_NPWR,          // node-addressed physical write
            CMD_NPRW,          // node-addressed physical read write
            CMD_BRD,           // broadcast read
            CMD_BWR,           // broadcast write
            CMD_BRW,           // broadcast read write
            CMD_LRD,           // logical memory read
            CMD_LWR,           // logical memory Write
            CMD_LRW,           // logical memory read write
            CMD_ARMW // Autoincrement Physical Read Multiple Write
        }
        
        #endregion

        #region private functions

        /// <summary>
        /// Get the master device.
        /// </summary>
        /// <returns>null or master device</returns>
        #region IDeviceObject GetMasterDevice()
        public IDeviceObject GetMasterDevice()
        {
            // The master is taken from the tree selection of the primary project, so the export
            // only finds it when the master node itself is selected.
            IProject headProject = SystemInstances.Engine.Projects.PrimaryProject;
            if (headProject == null) return null;

            ISVNode[] selection = headProject.SelectedSVNodes;

            // No selection and a multiple selection both give null; exactly one selected node is
            // required.
            if (selection == null || selection.Length == 0) return null;

            if (selection.Length > 1) return null;

            // The stub is checked first so that only device objects are read in full with
            // GetObjectToRead.
            IMetaObjectStub oi = SystemInstances.ObjectMgr.GetMetaObjectStub(selection[0].ProjectHandle, selection[0].ObjectGuid);
            Debug.Assert(oi != null);

            if (typeof(IDeviceObject).IsAssignableFrom(oi.ObjectType))
            {
                IMetaObject oiMaster = SystemInstances.ObjectMgr.GetObjectToRead(selection[0].ProjectHandle, selection[0].ObjectGuid);
                if (oiMaster != null)
                {
                    IDeviceObject master = (IDeviceObject)oiMaster.Object;
                    // A device whose type is not the EtherCAT master type also yields null.
                    if (master.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
                    {
                        return master;
                    }
                }
            }
            return null;
        }
        #endregion

        #region private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, byte[] byValidateData, byte[] byValidateMask, int iTimeout, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iCnt, int iRetries)
        /// <summary>
        /// Adds Cnt to the validated command built by the next overload; chain of calls is this
        /// one, the validate overload, the Requires overload, then the base builder.
        /// </summary>
        private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, byte[] byValidateData, byte[] byValidateMask, int iTimeout, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iCnt, int iRetries)
        {
            ECatCmdType ecatcmd;
            ecatcmd = FillEcatCmd(transitions, Cmd, iAdp, iAdo, Data, byValidateData, byValidateMask, iTimeout, stComment, requires, bBeforeSlave, iRetries);

            ecatcmd.Cnt = iCnt;
            // Setting CntSpecified makes the serializer write Cnt; without it the Cnt element is
            // left out.
            ecatcmd.CntSpecified = true;

            return ecatcmd;
        }
	    #endregion

        #region private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, byte[] byValidateData, byte[] byValidateMask, int iTimeout, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iRetries)
        /// <summary>
        /// Adds a Validate block with expected data, mask and timeout to a command that already
        /// carries Requires. A null data or mask array leaves that member unset, while Timeout is
        /// always written.
        /// </summary>
        private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, byte[] byValidateData, byte[] byValidateMask, int iTimeout, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iRetries)
        {
            ECatCmdType ecatcmd;
            ecatcmd = FillEcatCmd(transitions, Cmd, iAdp, iAdo, Data, stComment, requires, bBeforeSlave, iRetries);
            ecatcmd.Validate = new ECatCmdTypeValidate();
            if (byValidateData != null) ecatcmd.Validate.Data = byValidateData;
            if (byValidateMask != null) ecatcmd.Validate.DataMask = byValidateMask;
            ecatcmd.Validate.Timeout = iTimeout;

            return ecatcmd;
        }
	    #endregion

        #region private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iCnt, int iRetries)
        /// <summary>
        /// Adds Cnt to a command that carries a Requires value but no Validate block.
        /// </summary>
        private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iCnt, int iRetries)
        {
            ECatCmdType ecatcmd;
            ecatcmd = FillEcatCmd(transitions, Cmd, iAdp, iAdo, Data, stComment, requires, bBeforeSlave, iRetries);

            ecatcmd.Cnt = iCnt;
            ecatcmd.CntSpecified = true;

            return ecatcmd;
        }
	    #endregion

        #region private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, bool bBeforeSlave, int iCnt, int iRetries)
        /// <summary>
        /// Adds Cnt to a plain command that has neither Requires nor Validate.
        /// </summary>
        private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, bool bBeforeSlave, int iCnt, int iRetries)
        {
            ECatCmdType ecatcmd;
            ecatcmd = FillEcatCmd(transitions, Cmd, iAdp, iAdo, Data, stComment, bBeforeSlave, iRetries);

            ecatcmd.Cnt = iCnt;
            ecatcmd.CntSpecified = true;

            return ecatcmd;
        }
	    #endregion

        #region private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iRetries)
        /// <summary>
        /// Adds the Requires value and sets its Specified flag so it is written to the XML.
        /// </summary>
        private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, ECatCmdTypeRequires requires, bool bBeforeSlave, int iRetries)
        {
            ECatCmdType ecatcmd;
            ecatcmd = FillEcatCmd(transitions, Cmd, iAdp, iAdo, Data, stComment, bBeforeSlave, iRetries);
            ecatcmd.Requires = requires;
            ecatcmd.RequiresSpecified = true;

            return ecatcmd;
        }
	    #endregion

        #region private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, bool bBeforeSlave, int iRetries)
        /// <summary>
        /// Base builder used by every overload: sets the command code, copies the transitions, sets
        /// comment and retries, fills the two address items and stores Data as Item.
        /// </summary>
        private ECatCmdType FillEcatCmd(List<TransitionType> transitions, ECatCommands Cmd, int iAdp, int iAdo, object Data, string stComment, bool bBeforeSlave, int iRetries)
        {
            ECatCmdType ecatcmd = new ECatCmdType();

            ecatcmd.Cmd = (int) Cmd;

            // The transition list is copied element by element, so the same List instance can be
            // reused for many commands.
            ecatcmd.Transition = new TransitionType[transitions.Count];
            for (int i = 0; i < transitions.Count; i++)
            {
                ecatcmd.Transition[i] = TransitionType.IP;
                ecatcmd.Transition[i] = transitions[i];
            }

            // BeforeSlaveSpecified follows the flag, so false is never written; Export
            // additionally hides BeforeSlave from the XML through an attribute override.
            ecatcmd.BeforeSlave = bBeforeSlave;
            ecatcmd.BeforeSlaveSpecified = bBeforeSlave;			
            ecatcmd.Comment = stComment;            
            // A value of -1 means no retries: RetriesSpecified stays false and Retries is left
            // out. Callers pass 0, 3 (iSlaveAdp) or 300 here.
            ecatcmd.Retries = iRetries;
            if (iRetries == -1) ecatcmd.RetriesSpecified = false;
            else ecatcmd.RetriesSpecified = true;

            // Items holds the Adp value first and the Ado value second, and ItemsElementName names
            // them accordingly so the serializer writes the right element for each value.
            ecatcmd.Items = new int[2];
            ecatcmd.Items[0] = iAdp;
            ecatcmd.Items[1] = iAdo;

            ecatcmd.ItemsElementName = new ItemsChoiceType[2];
            ecatcmd.ItemsElementName[0] = ItemsChoiceType.Addr;
            ecatcmd.ItemsElementName[0] = ItemsChoiceType.Adp;
            ecatcmd.ItemsElementName[1] = ItemsChoiceType.Addr;
            ecatcmd.ItemsElementName[1] = ItemsChoiceType.Ado;

            // Data is a byte array or, for some master commands, an int; it is stored unchanged,
            // and the serializer writes it according to its runtime type.
            ecatcmd.Item = Data;

            return ecatcmd;
        }
	    #endregion

        #region private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, int iAdp, int iAdo, int iDataLength, string stComment, int iInputsOffs, int iOutputOffs)
        /// <summary>
        /// Builds a cyclic command addressed by an Adp/Ado pair, used for the broadcast and DC
        /// commands. iDataLength becomes Item, which AddCyclicCmd sums as the data length, and both
        /// frame offsets are in bytes.
        /// </summary>
        private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, int iAdp, int iAdo, int iDataLength, string stComment, int iInputOffs, int iOutputOffs)
        {
            EtherCATConfigConfigCyclicFrameCmd ethercmdtype = new EtherCATConfigConfigCyclicFrameCmd();
            ethercmdtype.Cmd = (int) Cmd;            

            // States are copied from the list, which callers reuse for several commands.
            ethercmdtype.State = new EtherCATConfigConfigCyclicFrameCmdState[states.Count];
            for (int i = 0; i < states.Count; i++)
            {
                ethercmdtype.State[i] = EtherCATConfigConfigCyclicFrameCmdState.PREOP;
                ethercmdtype.State[i] = states[i];
            }

            ethercmdtype.Comment = stComment;
            ethercmdtype.InputOffs = iInputOffs;
            ethercmdtype.OutputOffs = iOutputOffs;
            ethercmdtype.Item = iDataLength;

            ethercmdtype.Items = new int[2];
            ethercmdtype.Items[0] = iAdp;
            ethercmdtype.Items[1] = iAdo;
            ethercmdtype.ItemsElementName = new ItemsChoiceType2[2];
            ethercmdtype.ItemsElementName[0] = ItemsChoiceType2.Addr;
            ethercmdtype.ItemsElementName[0] = ItemsChoiceType2.Adp;
            ethercmdtype.ItemsElementName[1] = ItemsChoiceType2.Addr;
            ethercmdtype.ItemsElementName[1] = ItemsChoiceType2.Ado;

            return ethercmdtype;
        }
	    #endregion

        #region private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, int iAdp, int iAdo, int iDataLength, string stComment, int iCnt, int iInputsOffs, int iOutputOffs)
        /// <summary>
        /// Adds Cnt to the Adp/Ado form of the cyclic command.
        /// </summary>
        private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, int iAdp, int iAdo, int iDataLength, string stComment, int iCnt, int iInputsOffs, int iOutputOffs)
        {
            EtherCATConfigConfigCyclicFrameCmd ethercmdtype;
            ethercmdtype = FillCycleFrameCmd(states, Cmd, iAdp, iAdo, iDataLength, stComment, iInputsOffs, iOutputOffs);

            ethercmdtype.Cnt = iCnt;
            ethercmdtype.CntSpecified = true;

            return ethercmdtype;
        }
        #endregion

        #region private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, uint uiAddr, int iDataLength, string stComment, int iInputsOffs, int iOutputOffs)

        /// <summary>
        /// Logical-address form, used for the LRD, LWR and LRW process data commands and the
        /// mailbox read: a single Addr item replaces the Adp/Ado pair.
        /// </summary>
        private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, uint uiAddr, int iDataLength, string stComment, int iInputsOffs, int iOutputOffs)
        {
            EtherCATConfigConfigCyclicFrameCmd ethercmdtype = new EtherCATConfigConfigCyclicFrameCmd();
            ethercmdtype.Cmd = (int)Cmd;

            ethercmdtype.State = new EtherCATConfigConfigCyclicFrameCmdState[states.Count];
            for (int i = 0; i < states.Count; i++)
            {
                ethercmdtype.State[i] = EtherCATConfigConfigCyclicFrameCmdState.PREOP;
                ethercmdtype.State[i] = states[i];
            }

            ethercmdtype.Comment = stComment;
            ethercmdtype.Item = iDataLength;
            ethercmdtype.InputOffs = iInputsOffs;
            ethercmdtype.OutputOffs = iOutputOffs;

            ethercmdtype.Items = new int[1];
            ethercmdtype.Items[0] = (int)uiAddr;
            ethercmdtype.ItemsElementName = new ItemsChoiceType2[1];
            ethercmdtype.ItemsElementName[0] = ItemsChoiceType2.Addr;
            ethercmdtype.ItemsElementName[0] = ItemsChoiceType2.Addr;

            return ethercmdtype;
        }
        #endregion

        #region private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, uint uiAddr, int iDataLength, string stComment, int iCnt, int iInputsOffs, int iOutputOffs)

        /// <summary>
        /// Adds Cnt to the logical-address form of the cyclic command.
        /// </summary>
        private EtherCATConfigConfigCyclicFrameCmd FillCycleFrameCmd(List<EtherCATConfigConfigCyclicFrameCmdState> states, ECatCommands Cmd, uint uiAddr, int iDataLength, string stComment, int iCnt, int iInputsOffs, int iOutputOffs)
        {
            EtherCATConfigConfigCyclicFrameCmd ethercmdtype;
            ethercmdtype = FillCycleFrameCmd(states, Cmd, uiAddr, iDataLength, stComment, iInputsOffs, iOutputOffs);

            ethercmdtype.Cnt = iCnt;
            ethercmdtype.CntSpecified = true;

            return ethercmdtype;
        }
	    #endregion

        #region private void AddCyclicCmd(EtherCATConfigConfigCyclicFrameCmd command, List<EtherCATConfigConfigCyclicFrame> frames)

        /// <summary>
        /// Appends a cyclic command to the first frame that still has room, or to a new frame added
        /// at the end of the list. Room means the data lengths of the frame's commands plus 12
        /// bytes each, plus the new command's length and 12, stays below ECAT_MAX_PACKET_SIZE.
        /// Example: commands of 100 and 200 bytes use 324; a new 50-byte command makes 386, so it
        /// joins that frame.
        /// </summary>
        private void AddCyclicCmd(EtherCATConfigConfigCyclicFrameCmd command, List<EtherCATConfigConfigCyclicFrame> frames)
        {
            // Set when an existing frame with room is found; when it stays false a new frame is
            // created.
            bool bFrameNew = false;
            EtherCATConfigConfigCyclicFrame frameToUse = null;

            foreach (EtherCATConfigConfigCyclicFrame frame in frames)
            {
                int iCurByteSize = 0;
                // Every frame in the list already has Cmd set, because frames are only created
                // here and receive a command at once.
                foreach (EtherCATConfigConfigCyclicFrameCmd acommand in frame.Cmd)
                {
                    // Item holds the command's data length as set by FillCycleFrameCmd.
                    iCurByteSize += (int)acommand.Item;
                    iCurByteSize += 12; //1 Ethercat Header Byte + 2 Datagram header + 2 address + 2 bit offset + 1 command + 2 idx + 2 counter+ 2 working counter          
                }
                // The comparison is strict, so a frame whose total would reach exactly the limit
                // is not used.
                if ((iCurByteSize + (int)command.Item + 12) < ECAT_MAX_PACKET_SIZE)
                {
                    bFrameNew = true;
                    frameToUse = frame;
                    break;
                }
            }
            if (!bFrameNew)
            { 
                frameToUse = new EtherCATConfigConfigCyclicFrame();                
                frames.Add(frameToUse);                
            }
            if (frameToUse != null)
            {
                // Cmd is an array, so it is rebuilt one element longer with the new command last,
                // which keeps the order in which commands were added.
                List<EtherCATConfigConfigCyclicFrameCmd> arrayList = new List<EtherCATConfigConfigCyclicFrameCmd>() ;
                if (frameToUse.Cmd != null)
                {
                    foreach(EtherCATConfigConfigCyclicFrameCmd framecmd in frameToUse.Cmd)
                    {
                        arrayList.Add(framecmd) ;
                    }
                }
                arrayList.Add(command);
                frameToUse.Cmd = new EtherCATConfigConfigCyclicFrameCmd[arrayList.Count];
                int i = 0 ;
                foreach(EtherCATConfigConfigCyclicFrameCmd framecmd in arrayList)
                {
                    frameToUse.Cmd[i++] = framecmd ;                    
                }                
            }
        }
	    #endregion

        #region private void GetMasterSettings(IDeviceObject master)
        /// <summary>
        /// Reads the master settings that slave processing depends on: auto-config, LRW use and, in
        /// manual mode, the two image start addresses. All connectors are read in order, so a later
        /// connector holding the same parameter wins. A null master leaves every default in place.
        /// </summary>
        private void GetMasterSettings(IDeviceObject master)
        {
            if (master != null)
            {
                foreach (IConnector con in master.Connectors)
                {
                    String stValue;

                    if (con.HostParameterSet.Contains(ETCConstants.ETC_AUTOCONFIG))
                    {
                        stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG)).Value;
                        int iTemp;
                        // A value that does not parse as an int yields 0 and therefore turns
                        // auto-config off.
                        int.TryParse(stValue, out iTemp);
                        _bAutoConfig = (iTemp == 0) ? false : true;
                    }

                    if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_USELRW))
                    {
                        stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_USELRW)).Value;
                        // bool.TryParse accepts only true/false text; anything else sets the field
                        // to false, because an out parameter is always assigned.
                        bool.TryParse(stValue, out _bMasterUseLRW);
                    }

                    // The current auto-config value decides whether the image addresses are read;
                    // in automatic mode the field defaults are kept.
                    if (!_bAutoConfig)
                    {
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_PIMAGEOUTADR))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEOUTADR)).Value;
                            // A value that fails to parse sets the address to 0 rather than
                            // keeping the default.
                            uint.TryParse(stValue, out _uiImageOutStartAddress);
                        }

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_PIMAGEINADR))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEINADR)).Value;
                            uint.TryParse(stValue, out _uiImageInStartAddress);
                        }

                    }
                }
            }
        }
        #endregion

        #region private void ExportMasterParameters(IDeviceObject master, EtherCATConfigConfig config)
        /// <summary>
        /// Fills the Master element: name, EtherType, source and destination MAC from the
        /// master-type connector, mailbox states when slaves use mailbox-state FMMUs, and a fixed
        /// list of broadcast init commands. It must run after the slaves are read, since
        /// _iMailboxOffset and _iNumberMailboxFMMUSlaves are set by GetSlaveSettings.
        /// </summary>
        private void ExportMasterParameters(IDeviceObject master, EtherCATConfigConfig config)
        {
            if (master != null)
            {
                config.Master = new EtherCATConfigConfigMaster();
                config.Master.Info = new EtherCATConfigConfigMasterInfo();
                config.Master.Info.Name = master.MetaObject.Name;
                config.Master.Info.EtherType = new byte[2]{0xA4, 0x88};

                // Each MAC is assembled from two parameters, FirstDWord and SecondDWord; an empty
                // value leaves that part untouched and a value that fails to parse stores 0.
                MacAddress masterMac = new MacAddress();
                MacAddress masterDest = new MacAddress();
                foreach (IConnector con in master.Connectors)
                {
                    // Only the connector of the master type supplies MAC and auto-config values
                    // here.
                    if (con.ModuleType == ETCConstants.MASTER_TYPE)
                    {
                        String stValue;
                        uint uiTemp;

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MACADR1))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR1)).Value;
                            if (stValue.Length > 0)
                            {
                                uint.TryParse(stValue, out uiTemp);
                                masterMac.FirstDWord = uiTemp;
                            }
                        }

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MACADR2))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADR2)).Value;
                            if (stValue.Length > 0)
                            {
                                uint.TryParse(stValue, out uiTemp);
                                masterMac.SecondDWord = uiTemp;
                            }
                        }

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MACADRDEST1))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST1)).Value;
                            if (stValue.Length > 0)
                            {
                                uint.TryParse(stValue, out uiTemp);
                                masterDest.FirstDWord = uiTemp;
                            }
                        }

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MACADRDEST2))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_MACADRDEST2)).Value;
                            if (stValue.Length > 0)
                            {
                                uint.TryParse(stValue, out uiTemp);
                                masterDest.SecondDWord = uiTemp;
                            }
                        }

                        // Auto-config is read again here. The slaves are already processed by now,
                        // so in ExportAllSlaves a changed value affects only ConfigCC.
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_AUTOCONFIG))
                        {
                            stValue = ((IDataElement)con.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOCONFIG)).Value;
                            int iTemp;
                            int.TryParse(stValue, out iTemp);
                            _bAutoConfig = (iTemp == 0) ? false : true;
                        }
                    }
                }

                // A MAC that MacAddress does not report as valid is replaced by six 0xFF bytes,
                // the broadcast address.
                if (masterMac.IsValid)
                {
                    config.Master.Info.Source = masterMac.GetMacAddressArray;
                }
                else
                {
                    config.Master.Info.Source = new byte[6] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                }

                if (masterDest.IsValid)
                {
                    config.Master.Info.Destination = masterDest.GetMacAddressArray;
                }
                else
                {
                    config.Master.Info.Destination = new byte[6] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF  };
                }

                // Written only when at least one slave got a mailbox-state FMMU; StartAddr is the
                // mailbox image address, which manual mode may have taken from a device FMMU.
                if (_iMailboxOffset > 0)
                {
                    config.Master.MailboxStates = new EtherCATConfigConfigMasterMailboxStates();
                    config.Master.MailboxStates.StartAddr = (int)_uiImageMailboxStartAddress;                    
                    config.Master.MailboxStates.Count = _iNumberMailboxFMMUSlaves;                    
                }

                List<ECatCmdType> arrayList = new List<ECatCmdType>();
                List<TransitionType> arrayTransitions;
                ECatCmdType ecatcmd;

                // Most master init commands run on the IP transition only; the FMMU clear below
                // also runs on the transitions back to INIT.
                arrayTransitions = new List<TransitionType>();
                arrayTransitions.Add(TransitionType.IP);
                                
                byte[] abyData;
                // Broadcast commands marked BeforeSlave; the reads get retries 0 and the writes
                // retries 3.
                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BRD, 0, 0x0130, new byte[2]{0,0}, "read slave count", ECatCmdTypeRequires.cycle, true, 0);
                arrayList.Add(ecatcmd);

                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BRD, 0, 0x0130, new byte[2]{0,0}, "read slave count", ECatCmdTypeRequires.cycle, true, 0);
                arrayList.Add(ecatcmd);

                abyData = new byte[2] { 0x04, 0 };
	            ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0200, abyData, "enable ECAT IRQ", ECatCmdTypeRequires.cycle, true, 3);
	            arrayList.Add(ecatcmd);

                abyData = new byte[2] { 0, 0 };
	            ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0010, abyData, "clear configured addresses", ECatCmdTypeRequires.cycle, true, 3);
	            arrayList.Add(ecatcmd);

                abyData = new byte[8];
	            ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0300, abyData, "clear crc register", ECatCmdTypeRequires.cycle, true, 3);
	            arrayList.Add(ecatcmd);

                List<TransitionType> arrayClearTransitions = new List<TransitionType>();
                arrayClearTransitions.Add(TransitionType.IP);
                arrayClearTransitions.Add(TransitionType.PI);
                arrayClearTransitions.Add(TransitionType.BI);
                arrayClearTransitions.Add(TransitionType.SI);
                arrayClearTransitions.Add(TransitionType.OI);

                // Here Data is an int rather than a byte array, so the serializer writes the int
                // form of Item.
                ecatcmd = FillEcatCmd(arrayClearTransitions, ECatCommands.CMD_BWR, 0, 0x0600, 256, "clear fmmu", ECatCmdTypeRequires.cycle, true, 3);
                arrayList.Add(ecatcmd);

                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x800, 256, "clear sm", ECatCmdTypeRequires.cycle, true, 3);
                arrayList.Add(ecatcmd);

                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0910, 32, "clear dc system time", ECatCmdTypeRequires.cycle, true, 3);
                arrayList.Add(ecatcmd);

                abyData = new byte[1];
                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0981, abyData, "clear dc cycle cfg", ECatCmdTypeRequires.cycle, true, 3);
                arrayList.Add(ecatcmd);

                abyData = new byte[2] { 0, 0x10 };
                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0930, abyData, "reset dc speed", ECatCmdTypeRequires.cycle, true, 3);
                arrayList.Add(ecatcmd);

                abyData = new byte[2] { 0, 0x0C };
                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x0934, abyData, "configure dc filter", ECatCmdTypeRequires.cycle, true, 3);
                arrayList.Add(ecatcmd);

                abyData = new byte[1];
                ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_BWR, 0, 0x103, abyData, "disable second physical address", ECatCmdTypeRequires.cycle,  true, 3);
                arrayList.Add(ecatcmd);                                

                // The list order is kept as the order of the master's InitCmds in the XML.
                config.Master.InitCmds = new ECatCmdType[arrayList.Count];
                for (int i = 0; i < arrayList.Count; i++ )
                {
                    config.Master.InitCmds[i] = arrayList[i];
                }
            }
        }
        #endregion

        #region private int GetIecBitAdress(string stIecAddress)
        /// <summary>
        /// Calculates the offset from an IecAddress.
        /// </summary>
        private int GetIecBitAdress(string stIecAddress)
        {
            // Returns 0 when the text is not a direct variable or is flagged illegal. For sized
            // addresses the last address component is multiplied by the size in bits, e.g. a word
            // address ending in 5 gives 80; for a bit address the byte component times 8 plus the
            // bit number is used, e.g. 3 and 2 give 26. Earlier components are ignored.
            int iRet = 0;
            IScanner hexScanner = SystemInstances.LanguageModelMgr.CreateScanner(stIecAddress, false, false, false, false);
            IToken token;
            // A positive result means the scanner recognised a direct variable at the start of the
            // text and put it in token.
            int matchVar = hexScanner.Match(LanguageModelAdapter.DirectVariable, true, out token);

            if (matchVar > 0)
            {
                DirectVariableLocation location;
                DirectVariableSize size;
                int[] arrAddress;
                bool bIllegal;

                hexScanner.GetDirectVariable(token, out location, out size, out arrAddress, out bIllegal);
                if (!bIllegal)
                {
                    switch (size)
                    {
                        case DirectVariableSize.DVSIZE_BYTE:
                            iRet = arrAddress[arrAddress.Length - 1] * 8;
                            break;
                        case DirectVariableSize.DVSIZE_WORD:
                            iRet = arrAddress[arrAddress.Length - 1] * 16;
                            break;
                        case DirectVariableSize.DVSIZE_DWORD:
                            iRet = arrAddress[arrAddress.Length - 1] * 32;
                            break;
                        case DirectVariableSize.DVSIZE_LWORD:
                            iRet = arrAddress[arrAddress.Length - 1] * 64;
                            break;
                        case DirectVariableSize.DVSIZE_BIT:
                            iRet = arrAddress[arrAddress.Length - 2] * 8 + arrAddress[arrAddress.Length - 1];
                            break;
                    }
                }
            }


            return iRet;
        }
        #endregion

        #region private void GetSlaveSettings(IDeviceObject slave) 
        /// <summary>
        /// Get Slave Settings.
        /// </summary>
        /// <param name="slave">Slave</param>
        private void GetSlaveSettings(IDeviceObject slave)
        {
            // Disabled or excluded slaves, and slaves whose build property excludes them from the
            // build, are skipped before the slave count is raised, so they get no address and no
            // entry.
            if (slave.Exclude || slave.Disable)
            {
                return;
            }

            foreach (IObjectProperty prop in slave.MetaObject.Properties)
            {
                if (prop is IBuildProperty && ((IBuildProperty)prop).ExcludeFromBuild)
                {
                    return;
                }
            }

            if (slave != null)
            {
                // The count is raised first because the automatic addresses below are derived from
                // it; a slave dropped later lowers it again.
                _iNumerOfSlaves++;
                
                EthercatSlaveData slaveData = new EthercatSlaveData();
                slaveData.stName = slave.MetaObject.Name;
            
                // Defaults for values the connector may not define. Each is replaced only when its
                // parameter exists, and a present value that fails to parse becomes 0 or false.
                int iSdoTimeout = 0;
                int iSafeOpToOpTimeout = 10000;
                int iSafeopTimeout = 3000;
                int iBackToInitTimeout = 5000;
                int iBackToSafeOpTimeout = 200;
                bool bWatchdog0400 = false; 
                int iWatchdog0400 = 0;
                bool bWatchdog0410 = false;
                int iWatchdog0410 = 0;
                bool bWatchdog0420 = false;
                int iWatchdog0420 = 0;

                bool bPDOAssign = false;
                bool bPDOConfig = false;
                bool bCheckVendorId = false;
                bool bCheckProductId = false;

                // pdoItems is filled from the connector by LoadDataFromConfig and then feeds the
                // process data, the sync manager PDO lists and the CoE and SoE init commands.
                LoadSavePDOData pdoData = new LoadSavePDOData();
                ArrayList pdoItems = new ArrayList();

                ETCStructSyncChannel[] aSyncChannels = null;
                ETCStructMMUChannel[] aFMMUs = null;

                // iInputBitOffs and iOutputBitOffs count bits inside this slave. iInputOffset and
                // iOutputOffset first save the shared offsets and later receive this slave's end
                // positions, which are written back to the shared fields at the very end.
                int iInputBitOffs = 0;
                int iOutputBitOffs = 0;
                int iInputOffset = _iInputOffset;
                int iOutputOffset = _iOutputOffset;

                IConverterFromIEC converterFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

                foreach (IConnector conn in slave.Connectors)
                {
                    // Only slave-type connectors contribute; if a device had several, each would
                    // add its own channels to the same slave data.
                    if (conn.ModuleType == ETCConstants.SLAVE_TYPE)
                    {
                        String stValue;

                        #region read slave parameters
                        uint uiTemp;
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_VENDORIDSLAVE))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_VENDORIDSLAVE)).Value;
                            // The vendor ID is converted from an IEC literal into a uint and
                            // stored as int, so values above int.MaxValue become negative but keep
                            // their 32 bits for the byte split in the vendor check.
                            ConvertHelper.ConvertToUInt32(converterFromIEC, stValue, out uiTemp);
                            slaveData.iVendorID = (int)uiTemp;
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_CHECKVENDORID))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_CHECKVENDORID)).Value;
                            bool.TryParse(stValue, out bCheckVendorId);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_PRODUCTCODESLAVE))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_PRODUCTCODESLAVE)).Value;
                            ConvertHelper.ConvertToInt32(converterFromIEC, stValue, out slaveData.iProductCode);
                        }

                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_CHECKPRODUCTID))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_CHECKPRODUCTID)).Value;
                            bool.TryParse(stValue, out bCheckProductId);
                        }

                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_SERIALOFSLAVE))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_SERIALOFSLAVE)).Value;
                            ConvertHelper.ConvertToInt32(converterFromIEC, stValue, out slaveData.iSerialNo);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_REVNUMBEROFSLAVE))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_REVNUMBEROFSLAVE)).Value;
                            ConvertHelper.ConvertToInt32(converterFromIEC, stValue, out slaveData.iRevisionNo);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_AUTOINCPARAADR))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOINCPARAADR)).Value;
                            uint.TryParse(stValue, out uiTemp);
                            slaveData.iAutoIncAddr = (int)uiTemp;
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_PHYSADRPARAADR))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_PHYSADRPARAADR)).Value;
                            int.TryParse(stValue, out slaveData.iPhysAddr);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_SDOTIMEOUT))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_SDOTIMEOUT)).Value;
                            int.TryParse(stValue, out iSdoTimeout);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_PDOASSIGN))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_PDOASSIGN)).Value;
                            bool.TryParse(stValue, out bPDOAssign);                            
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_PDOCONFIG))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_PDOCONFIG)).Value;
                            bool.TryParse(stValue, out bPDOConfig);
                        }
                        // ETC_INITPREOPTIMEOUT feeds iSafeOpToOpTimeout and ETC_PREOPOPTIMEOUT
                        // feeds iSafeopTimeout; the init commands below use these variables under
                        // those names.
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_INITPREOPTIMEOUT))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_INITPREOPTIMEOUT)).Value;
                            int.TryParse(stValue, out iSafeOpToOpTimeout);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_PREOPOPTIMEOUT))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_PREOPOPTIMEOUT)).Value;
                            int.TryParse(stValue, out iSafeopTimeout);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_BACKTOINITTIMEOUT))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_BACKTOINITTIMEOUT)).Value;
                            int.TryParse(stValue, out iBackToInitTimeout);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_BACKTOSAFEOPTIMEOUT))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_BACKTOSAFEOPTIMEOUT)).Value;
                            int.TryParse(stValue, out iBackToSafeOpTimeout);
                        }
                        // A watchdog register is written in the init commands only when its
                        // parameter exists, even when the value is 0.
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_WATCHDOG_REG0400))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_WATCHDOG_REG0400)).Value;
                            ConvertHelper.ConvertToInt32(converterFromIEC, stValue, out iWatchdog0400);
                            bWatchdog0400 = true;
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_WATCHDOG_REG0410))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_WATCHDOG_REG0410)).Value;
                            ConvertHelper.ConvertToInt32(converterFromIEC, stValue, out iWatchdog0410);
                            bWatchdog0410 = true;
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_WATCHDOG_REG0420))
                        {
                            stValue = ((IDataElement) conn.HostParameterSet.GetParameter(ETCConstants.ETC_WATCHDOG_REG0420)).Value;
                            ConvertHelper.ConvertToInt32(converterFromIEC, stValue, out iWatchdog0420);
                            bWatchdog0420 = true;
                        }
                        
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_DC_ENABLE))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_DC_ENABLE)).Value;
                            // Accepts true/false text and falls back to treating "1" as true; any
                            // other text gives false. One DC-enabled slave is enough to set the
                            // class-wide DC flag.
                            if (!bool.TryParse(stValue, out slaveData.bDCEnable))
                            {
                                slaveData.bDCEnable = (stValue == "1" ? true : false);
                            }
                            if (slaveData.bDCEnable)
                            {
                                _bDCEnable = true;
                            }
                        }

                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_ENABLE_SYNC0))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_ENABLE_SYNC0)).Value;
                            if (!bool.TryParse(stValue, out slaveData.bSync0Enable))
                            {
                                slaveData.bSync0Enable = (stValue == "1" ? true : false);
                            }
                        }

                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_ENABLE_SYNC1))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_ENABLE_SYNC1)).Value;
                            if (!bool.TryParse(stValue, out slaveData.bSync1Enable))
                            {
                                slaveData.bSync1Enable = (stValue == "1" ? true : false);
                            }
                        }
                        
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC0CYCLETIME))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC0CYCLETIME)).Value;
                            int.TryParse(stValue, out slaveData.iSync0CycleTime);
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC0SHIFTTIME))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC0SHIFTTIME)).Value;
                            uint.TryParse(stValue, out uiTemp);
                            slaveData.iSync0ShiftTime = (int)uiTemp;
                        }
                        // The Sync1 cycle time is read only when Sync1 is enabled; otherwise it
                        // copies Sync0, so the DC calculation later adds only the Sync1 shift.
                        // This depends on the Sync0 cycle time and Sync1 enable being read first,
                        // as they are above.
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC1CYCLETIME) && slaveData.bSync1Enable)
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC1CYCLETIME)).Value;
                            int.TryParse(stValue, out slaveData.iSync1CycleTime);
                        }
                        else
                        {
                            slaveData.iSync1CycleTime = slaveData.iSync0CycleTime;
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_DC_SYNC1SHIFTTIME))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_DC_SYNC1SHIFTTIME)).Value;
                            uint.TryParse(stValue, out uiTemp);
                            slaveData.iSync1ShiftTime = (int)uiTemp;
                        }
                        if (conn.HostParameterSet.Contains(ETCConstants.ETC_DC_CYCLICUNITCONTROL))
                        {
                            stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_DC_CYCLICUNITCONTROL)).Value;
                            byte.TryParse(stValue, out slaveData.byCyclicUnitControl);
                        }
                        #endregion

                        if (!slave.Disable)
                        {
                            // LoadDataFromConfig fills pdoItems from this connector. Sync managers
                            // and FMMUs are read only when the device defines any; otherwise the
                            // arrays stay null and the later sections skip them.
                            pdoData.LoadDataFromConfig(pdoItems, conn);

                            if (SyncManager.GetNumberofSyncManagers(conn) > 0)
                            {
                                aSyncChannels = SyncManager.GetSyncManagersFromDevice(conn);
                            }

                            if (FMMU.GetNumberofFMMUs(conn) > 0)
                            {
                                aFMMUs = FMMU.GetFMMUsFromDevice(conn) ;

                                // Every FMMU is also kept in slaveData.liFMMUS, which ConfigCC
                                // compares across slaves.
                                foreach (ETCStructMMUChannel mmuChannel in aFMMUs)
                                {
                                    slaveData.liFMMUS.Add(mmuChannel);
                                }
                            }

                            int iMapNumberOfInputs = 0;
                            int iMapNumberOfOutputs = 0;
                            if (conn.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFINPUTS))
                            {
                                stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFINPUTS)).Value;
                                int.TryParse(stValue, out iMapNumberOfInputs);
                            }
                            if (conn.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFOUTPUTS))
                            {
                                stValue = ((IDataElement)conn.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTS)).Value;
                                int.TryParse(stValue, out iMapNumberOfOutputs);
                            }
                            
                            // Manual mode: the slave's start offsets come from its FMMUs. The
                            // first active channel of byType 0 is kept in syncOut and the first of
                            // byType 1 in syncIn; a later channel replaces the kept one only while
                            // the kept address is still 0.
                            if (!_bAutoConfig && aFMMUs != null)
                            {
                                ETCStructSyncChannel syncOut = new ETCStructSyncChannel();
                                ETCStructSyncChannel syncIn = new ETCStructSyncChannel();

                                foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                                {
                                    if (syncChannel.byFlagCtrl > 0)
                                    {
                                        if (syncChannel.byType == 0)
                                        {
                                            if (syncOut.uiPhysStartAdr == 0)
                                            {
                                                syncOut = syncChannel;
                                            }
                                        }
                                        if (syncChannel.byType == 1)
                                        {
                                            if (syncIn.uiPhysStartAdr == 0)
                                            {
                                                syncIn = syncChannel;
                                            }
                                        }
                                    }
                                }
                               
                                foreach (ETCStructMMUChannel mmuChannel in aFMMUs)
                                {
                                    // FMMUs that map the 0x0800–0x08FF range are left out here;
                                    // only the process-data FMMUs outside it set offsets.
                                    if (mmuChannel.uiPhysStartAdr >= 0x0900 || mmuChannel.uiPhysStartAdr < 0x0800)
                                    {
                                        if (mmuChannel.byAccess == 2 && syncIn.uiPhysStartAdr == mmuChannel.uiPhysStartAdr)
                                        {
                                            // Bit offset from the FMMU's global address: e.g. a
                                            // dwGlobStartAdr 4 bytes past _uiImageOutStartAddress
                                            // with start bit 3 gives 4 * 8 + 3 = 35.
                                            _iOutputOffset = ((int)mmuChannel.dwGlobStartAdr - (int)_uiImageOutStartAddress) * 8 + (int)mmuChannel.byStartBit;
                                        }
                                        // The input FMMU is matched against syncOut, the kept
                                        // byType 0 channel, which the sync manager settings below
                                        // label as Inputs.
                                        if (mmuChannel.byAccess == 1 && syncOut.uiPhysStartAdr == mmuChannel.uiPhysStartAdr)
                                        {
                                            // With LRW the inputs are laid out in the output image.
                                            _iInputOffset = ((int)mmuChannel.dwGlobStartAdr - (int)(_bMasterUseLRW ? _uiImageOutStartAddress : _uiImageInStartAddress)) * 8 + (int)mmuChannel.byStartBit;
                                        }
                                    }
                                }
                            }

                            // Walks the input channels. In automatic mode without LRW, a manually
                            // set IEC address on the first channel moves the shared input offset
                            // to that bit address.
                            for (int j = 0; j < iMapNumberOfInputs; j++)
                            {
                                if (conn.HostParameterSet.Contains(ETCConstants.ETC_INP + j + 1))
                                {
                                    IParameter parameter = conn.HostParameterSet.GetParameter(ETCConstants.ETC_INP + j + 1);                                    
                                    int iBitSize = (int)((IDataElement)parameter).GetBitSize();
                                    if (!_bMasterUseLRW && _bAutoConfig)
                                    {
                                        if (j == 0 && !((IDataElement)parameter).IoMapping.AutomaticIecAddress)
                                        {
                                            _iInputOffset = GetIecBitAdress(((IDataElement)parameter).IoMapping.IecAddress);
                                        }
                                    }
                                    // The first input of the whole export fixes
                                    // _iInputStartOffset, after any IEC override but before byte
                                    // alignment.
                                    if (!_bFirstInputSet)
                                    {
                                        _bFirstInputSet = true;
                                        _iInputStartOffset = _iInputOffset;
                                    }

                                    // Channels whose size is a whole number of bytes start on a
                                    // byte boundary: both the slave-local and the shared offset
                                    // round up, e.g. 3 becomes 8 and 13 becomes 16. Bit-sized
                                    // channels are packed without rounding.
                                    if (iBitSize % 8 == 0)
                                    {
                                        iInputBitOffs = (iInputBitOffs + 7) / 8 * 8;
                                        _iInputOffset = (_iInputOffset + 7) / 8 * 8;

                                        // With LRW under automatic configuration, inputs and
                                        // outputs share one address range. At every byte-aligned
                                        // channel both running offsets are therefore moved up to
                                        // whichever is further, which keeps a slave's inputs and
                                        // outputs at the same logical position. Manual addresses
                                        // keep the offsets their FMMUs gave.
                                        if (_bAutoConfig && _bMasterUseLRW)
                                        {
                                            // The larger offset is copied into the smaller one,
                                            // e.g. inputs at 24 and outputs at 16 leave both at
                                            // 24.
                                            if (_iInputOffset > _iOutputOffset)
                                            {
                                                _iOutputOffset = _iInputOffset;
                                            }
                                            else
                                            {
                                                _iInputOffset = _iOutputOffset;
                                            }
                                        }
                                    }

                                    // Channels named "---" or with an empty name get no variable
                                    // but still take their bits, so later channels keep their
                                    // positions.
                                    if (((IDataElement)parameter).VisibleName != "---" && ((IDataElement)parameter).VisibleName != "")
                                    {
                                        EthercatInOutput inputItem = new EthercatInOutput();
                                        inputItem.stName = slaveData.stName + "." + ((IDataElement)parameter).VisibleName;
                                        inputItem.stDataType = ((IDataElement)parameter).BaseType;
                                        inputItem.iBitSize = iBitSize;
                                        // The variable's absolute bit offset is the slave's start
                                        // (the shared offset) plus the bits already used inside
                                        // this slave.
                                        inputItem.iBitOffs = _iInputOffset + iInputBitOffs;
                                        iInputBitOffs += iBitSize;
                                        slaveData.Inputs.Add(inputItem);
                                    }
                                    else
                                    {
                                        iInputBitOffs += iBitSize;
                                    }
                                }
                            }

                            // End of this slave's inputs, kept aside so the shared offset can keep
                            // pointing at the slave's start until the end of the method.
                            slaveData.iInputBitSize = iInputBitOffs;
                            iInputOffset = _iInputOffset + iInputBitOffs;
                            iOutputBitOffs = 0;
                            // Output channels follow the same rules as the inputs: IEC override on
                            // the first channel, first-output recording, byte alignment and
                            // skipped names.
                            for (int j = 0; j < iMapNumberOfOutputs; j++)
                            {
                                if (conn.HostParameterSet.Contains(ETCConstants.ETC_OUT + j + 1))
                                {
                                    IParameter parameter = conn.HostParameterSet.GetParameter(ETCConstants.ETC_OUT + j + 1);                                    
                                    int iBitSize = (int)((IDataElement)parameter).GetBitSize();
                                    if (!_bMasterUseLRW && _bAutoConfig)
                                    {
                                        if (j == 0 && !((IDataElement)parameter).IoMapping.AutomaticIecAddress)
                                        {
                                            _iOutputOffset = GetIecBitAdress(((IDataElement)parameter).IoMapping.IecAddress);
                                        }
                                    }
                                    if (!_bFirstOutputSet)
                                    {
                                        _bFirstOutputSet = true;
                                        _iOutputStartOffset = _iOutputOffset;
                                    }
                                    if (iBitSize % 8 == 0)
                                    {
                                        iOutputBitOffs = (iOutputBitOffs + 7) / 8 * 8;
                                        _iOutputOffset = (_iOutputOffset + 7) / 8 * 8;

                                        // With LRW in automatic mode the same equalising as for
                                        // inputs applies, so an output channel can also push the
                                        // input offset forward.
                                        if (_bAutoConfig && _bMasterUseLRW)
                                        {
                                            if (_iInputOffset > _iOutputOffset)
                                            {
                                                _iOutputOffset = _iInputOffset;
                                            }
                                            else
                                            {
                                                _iInputOffset = _iOutputOffset;
                                            }
                                        }
                                    }
                                    if (((IDataElement)parameter).VisibleName != "---" && ((IDataElement)parameter).VisibleName != "")
                                    {
                                        EthercatInOutput outputItem = new EthercatInOutput();
                                        outputItem.stName = slaveData.stName + "." + ((IDataElement)parameter).VisibleName;
                                        outputItem.stDataType = ((IDataElement)parameter).BaseType;
                                        outputItem.iBitSize = iBitSize;
                                        outputItem.iBitOffs = _iOutputOffset + iOutputBitOffs;
                                        iOutputBitOffs += iBitSize;
                                        slaveData.Outputs.Add(outputItem);
                                    }
                                    else
                                    {
                                        iOutputBitOffs += iBitSize;
                                    }
                                }
                            }

                            // End of this slave's outputs, written back to the shared offset at
                            // the end of the method.
                            iOutputOffset = _iOutputOffset + iOutputBitOffs;
                            slaveData.iOutputBitSize = iOutputBitOffs;
                        }
                    }
                }

                // Automatic mode: a slave without product code is dropped and the count lowered
                // again. The others get physical address 1000 plus their position (1001 for the
                // first) and auto-increment address 0, -1, -2 and so on.
                if (_bAutoConfig)
                {
                    if (slaveData.iProductCode == 0)
                    {
                        _iNumerOfSlaves--;
                        return;
                    }
                    slaveData.iPhysAddr = 1000 + _iNumerOfSlaves;

                    slaveData.iAutoIncAddr = -(_iNumerOfSlaves - 1);
                }

                if (slave.Disable)
                {
                    _arrSlaveData.Add(slaveData);
                    return;
                }

                // PDO directions decide which halves of ProcessData exist: RX PDOs create Send
                // with the output size, TX PDOs create Recv with the input size.
                bool bPDORX = false;
                bool bPDOTX = false;

                //process data
                foreach (PDOITEM pdoItem in pdoItems)
                {
                    if (pdoItem.Type == PDOTYPE.RX)
                    {
                        bPDORX = true;
                    }
                    if (pdoItem.Type == PDOTYPE.TX)
                    {
                        bPDOTX = true;
                    }
                }

                if (bPDORX || bPDOTX)
                {
                    slaveData.processdata = new EtherCATConfigConfigSlaveProcessData();
                }

                if (bPDORX)
                {
                    slaveData.processdata.Send = new EtherCATConfigConfigSlaveProcessDataSend();

                    slaveData.processdata.Send.BitLength = slaveData.iOutputBitSize;

                    // _iOutputOffset still points at this slave's first output here, because the
                    // shared offsets are only advanced at the end of the method.
                    slaveData.processdata.Send.BitStart = _iOutputOffset + PROCESS_IMAGE_FIRST_BIT_OFFSET;

                }
                if (bPDOTX)
                {
                    slaveData.processdata.Recv = new EtherCATConfigConfigSlaveProcessDataRecv();

                    slaveData.processdata.Recv.BitLength = slaveData.iInputBitSize;

                    // Likewise _iInputOffset is still this slave's first input bit.
                    slaveData.processdata.Recv.BitStart = _iInputOffset + PROCESS_IMAGE_FIRST_BIT_OFFSET;
                }

                //sync manager
                int iPdoIndex = 0;
                // iPdoIndex is the channel's position in aSyncChannels and counts inactive
                // channels too, so Sm0 to Sm3 and a PDO's iSm refer to positions; channels past
                // the fourth get no Sm entry.
                if (aSyncChannels != null)
                {
                    foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                    {
                        bool bSyncChannelSet = false;
                        SyncManagerSettings settings = new SyncManagerSettings();

                        // Only channels with a nonzero control flag and byType 0 (Inputs) or 1
                        // (Outputs) produce settings.
                        if (syncChannel.byFlagCtrl > 0)
                        {
                            if (syncChannel.byType == 0)
                            {
                                bSyncChannelSet = true;

                                settings.Type = SyncManagerSettingsType.Inputs;
                            }
                            if (syncChannel.byType == 1)
                            {
                                bSyncChannelSet = true;

                                settings.Type = SyncManagerSettingsType.Outputs;
                            }
                        }

                        if (bSyncChannelSet)
                        {
                            settings.Enable = true;

                            ArrayList tempPdo = new ArrayList();

                            foreach (PDOITEM pdoItem in pdoItems)
                            {
                                // A PDO belongs to this channel when its iSm equals the channel's
                                // position; its index goes into the Pdo list.
                                if (pdoItem.iSm == iPdoIndex)
                                {
                                    tempPdo.Add((int)pdoItem.uiIndex);
                                }
                            }

                            int[] pdo = new int[tempPdo.Count];
                            for (int i = 0; i < tempPdo.Count; i++)
                            {
                                pdo[i] = (int)tempPdo[i];
                            }

                            settings.Pdo = pdo;

                            settings.StartAddress = (int)syncChannel.uiPhysStartAdr;

                            settings.ControlByte = syncChannel.byFlagTypeDir;

                            // DefaultSize is written only for a nonzero length.
                            if (syncChannel.uiLength > 0)
                            {
                                settings.DefaultSize = (int)syncChannel.uiLength;
                                settings.DefaultSizeSpecified = true;
                            }

                            // Settings are stored only when the slave has process data; otherwise
                            // they are built and dropped.
                            if (slaveData.processdata != null)
                            {
                                switch (iPdoIndex)
                                {
                                    case 0:
                                        slaveData.processdata.Sm0 = settings;
                                        break;
                                    case 1:
                                        slaveData.processdata.Sm1 = settings;
                                        break;
                                    case 2:
                                        slaveData.processdata.Sm2 = settings;
                                        break;
                                    case 3:
                                        slaveData.processdata.Sm3 = settings;
                                        break;
                                }
                            }
                        }

                        iPdoIndex++;
                    }                    
                }

                //xml pdo data
                NameType[] nameTypeProcessData;
                // Slots are sized for every PDO but filled from the front only for PDOs whose iSm
                // is not -1, so skipped PDOs leave null slots at the end.
                if (slaveData.processdata != null)
                {
                    slaveData.processdata.Items = new PdoType[pdoItems.Count];
                    slaveData.processdata.ItemsElementName = new ItemsChoiceType1[pdoItems.Count];
                    nameTypeProcessData = new NameType[pdoItems.Count];

                    int i = 0;
                    foreach (PDOITEM pdoItem in pdoItems)
                    {
                        if (pdoItem.iSm != -1)
                        {
                        PdoType pdoType = new PdoType();
                        slaveData.processdata.Items[i] = pdoType;
                        // RxPdo is the default element name and TxPdo replaces it for TX PDOs.
                        slaveData.processdata.ItemsElementName[i] = ItemsChoiceType1.RxPdo;
                        if (pdoItem.Type == PDOTYPE.RX)
                        {
                            slaveData.processdata.ItemsElementName[i] = ItemsChoiceType1.RxPdo;
                        }
                        if (pdoItem.Type == PDOTYPE.TX)
                        {
                            slaveData.processdata.ItemsElementName[i] = ItemsChoiceType1.TxPdo;
                        }

                        nameTypeProcessData[i] = new NameType();
                        nameTypeProcessData[i].Value = pdoItem.sName;
                        pdoType.Name = new NameType[] { nameTypeProcessData[i] };

                        PdoTypeIndex pdoindex = new PdoTypeIndex();
                        // The index is written in "#x" hex form, e.g. 0x1A00 becomes "#x1a00". The
                        // Specified flags follow the values, and Export hides Fixed, Mandatory and
                        // Virtual through overrides.
                        pdoindex.Value = "#x" + pdoItem.uiIndex.ToString("x");
                        pdoType.Index = pdoindex;

                        pdoType.Fixed = pdoItem.bFixed;
                        pdoType.FixedSpecified = pdoItem.bFixed;
                        pdoType.Mandatory = pdoItem.bMandatory;
                        pdoType.MandatorySpecified = pdoItem.bMandatory;
                        pdoType.Virtual = pdoItem.bVirtual;
                        pdoType.VirtualSpecified = pdoItem.bVirtual;

                        // Sm is always written, taken from the PDO's iSm.
                        pdoType.Sm = pdoItem.iSm;
                        pdoType.SmSpecified = true;

                        // Excluded PDO indexes are written as decimal strings.
                        string[] strPdoExclude = new string[pdoItem.Exclude.Count];
                        int j = 0;
                        foreach (uint uiPdoExclude in pdoItem.Exclude)
                        {
                            strPdoExclude[j] = uiPdoExclude.ToString();
                            ++j;
                        }
                        pdoType.Exclude = strPdoExclude;

                        EntryType[] eType = new EntryType[pdoItem.Entry.Count];
                        NameType[] ntType = new NameType[pdoItem.Entry.Count];
                        int iEntry = 0;

                        pdoType.Entry = eType;
                        foreach (PDOITEMENTRY pdoEntry in pdoItem.Entry)
                        {
                            ntType[iEntry] = new NameType();
                            ntType[iEntry].Value = pdoEntry.sName;

                            eType[iEntry] = new EntryType();
                            eType[iEntry].Name = new NameType[] { ntType[iEntry] };
                            eType[iEntry].BitLen = (int)pdoEntry.uiSize;
                            // Entry index in "#x" hex form and subindex in decimal, next to the
                            // bit length and data type name.
                            eType[iEntry].Index = "#x" + pdoEntry.uiIndex.ToString("x");
                            eType[iEntry].SubIndex = pdoEntry.usSubIndex.ToString();

                            EntryTypeDataType enDataType = new EntryTypeDataType();
                            enDataType.Value = pdoEntry.sDataType;
                            eType[iEntry].DataType = enDataType;

                            ++iEntry;
                        }
                        i++ ;
                        }
                    }
                }

                //mailbox
                bool bIs10xxSupported = false;
                // bIs10xxSupported is set when any FMMU maps into 0x0800–0x08FF; the mailbox Recv
                // side then gets a status bit address instead of a poll time of 50.
                if (aFMMUs != null)
                {
                    foreach (ETCStructMMUChannel mmuChannel in aFMMUs)
                    {
                        if (mmuChannel.uiPhysStartAdr >= 0x0800 && mmuChannel.uiPhysStartAdr < 0x0900)
                        {
                            bIs10xxSupported = true;
                        }
                    }
                }

                iPdoIndex = 0;
                if (aSyncChannels != null)
                {
                    foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                    {
                        if (syncChannel.byType == 2)
                        {
                            // byType 2 fills the mailbox Recv side and byType 3 the Send side. The
                            // mailbox element exists only if one of them is present, and the CoE
                            // and SoE blocks run only when it does.
                            if (slaveData.mailbox == null)
                            {
                                slaveData.mailbox = new EtherCATConfigConfigSlaveMailbox();
                            }
                            slaveData.mailbox.Recv = new EtherCATConfigConfigSlaveMailboxRecv();
                            slaveData.mailbox.Recv.Length = (int)syncChannel.uiLength;
                            slaveData.mailbox.Recv.Start = (int)syncChannel.uiPhysStartAdr;

                            if (!bIs10xxSupported)
                            {
                                slaveData.mailbox.Recv.PollTime = 50;
                                slaveData.mailbox.Recv.PollTimeSpecified = true;
                            }
                            else
                            {
                                // The status bit is the current _iMailboxOffset, read before the
                                // FMMU section below advances it for this slave's mailbox-state
                                // FMMU, so it is this slave's own bit.
                                slaveData.mailbox.Recv.StatusBitAddr = _iMailboxOffset;
                                slaveData.mailbox.Recv.StatusBitAddrSpecified = true;
                            }
                        }

                        if (syncChannel.byType == 3)
                        {
                            if (slaveData.mailbox == null)
                            {
                                slaveData.mailbox = new EtherCATConfigConfigSlaveMailbox();
                            }
                            slaveData.mailbox.Send = new EtherCATConfigConfigSlaveMailboxSend();
                            slaveData.mailbox.Send.Length = (int)syncChannel.uiLength;
                            slaveData.mailbox.Send.Start = (int)syncChannel.uiPhysStartAdr;                            
                        }
                    }
                }
                // XMLFileHelper supplies the CoE and SoE support checks, the configured SDO and
                // IDN lists and the EEPROM-to-PDI choice used further down.
                XMLFileHelper xmlHelper = new XMLFileHelper(slave);
                #region CoE
                // CoE init commands: generated PDO assignment and mapping come first, then the
                // configured SDOs; nothing is produced for a slave without a mailbox.
                if (xmlHelper.HasCanOpen() && slaveData.mailbox != null)
                {                    
                    EtherCATConfigConfigSlaveMailboxCoEInitCmd tempSDO;

                    xmlHelper.LoadSDOFromConfig();
	                ArrayList arraySDO = xmlHelper.GetSDOList;
		                
                    ArrayList arrayList = new ArrayList();

                    iPdoIndex = 0;
                    
                    if (bPDOAssign || bPDOConfig)
                    {
                        if (aSyncChannels != null)
                        {
                            foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                            {
                                bool bIsSuppportedSync = false;
                                PDOTYPE pdoType = PDOTYPE.RX;
                                // Process-data channels with nonzero length only: byType 0 takes
                                // TX PDOs and byType 1 RX PDOs. PDOs are chosen by direction and
                                // an iSm above -1, not by their iSm value.
                                if (syncChannel.byType == 0 && syncChannel.uiLength > 0)
                                {
                                    bIsSuppportedSync = true;
                                    pdoType = PDOTYPE.TX;
                                }
                                if (syncChannel.byType == 1 && syncChannel.uiLength > 0)
                                {
                                    bIsSuppportedSync = true;
                                    pdoType = PDOTYPE.RX;
                                }
                                if (bIsSuppportedSync)
                                {
                                    string stName = string.Empty;

                                    // Object index for this channel's PDO assignment:
                                    // ETC_SM0_PDO_ASSIGN plus the channel position, e.g. position
                                    // 3 gives the base index plus 3.
                                    int iSmPdoAssignAddr = ETCConstants.ETC_SM0_PDO_ASSIGN + iPdoIndex;
                                    if (bPDOAssign)
                                    {
                                        // The assignment is cleared first (subindex 0 set to 0),
                                        // then filled entry by entry, then its count is written,
                                        // so the complete list only takes effect at the end.
                                        stName = string.Format("clear sm pdos (0x{0})", iSmPdoAssignAddr.ToString("x"));
                                        tempSDO = AddSDOCmd(iSmPdoAssignAddr, 0, 8, stName, "0", "USINT", iSdoTimeout, string.Empty, false);
                                        arrayList.Add(tempSDO);
                                    }

                                    int iPdoNumber = 0;
                                    foreach (PDOITEM pdoItem in pdoItems)
                                    {
                                        if (pdoType == pdoItem.Type && pdoItem.iSm > -1)
                                        {
                                            ++iPdoNumber;

                                            // Fixed PDOs keep their mapping; only configurable
                                            // ones are cleared and rewritten, and only when PDO
                                            // configuration is on.
                                            if (!pdoItem.bFixed)
                                            {
                                                if (bPDOConfig)
                                                {
                                                    stName = string.Format("clear pdo mapping (0x{0})", pdoItem.uiIndex.ToString("x"));
                                                    tempSDO = AddSDOCmd((int)pdoItem.uiIndex, 0, 8, stName, "0", "USINT", iSdoTimeout, string.Empty, false);
                                                    arrayList.Add(tempSDO);

                                                    int iIndex = 0;
                                                    foreach (PDOITEMENTRY pdoEntry in pdoItem.Entry)
                                                    {
                                                        ++iIndex;
                                                        
                                                        stName = string.Format("download pdo mapping 0x{0}:{1}", pdoItem.uiIndex.ToString("x"), iIndex);
                                                        // Each mapping entry is one 32-bit value: index in
                                                        // the top 16 bits, subindex in the next 8 and bit
                                                        // size in the lowest 8. Example: index 0x6000,
                                                        // subindex 1, 16 bits gives 0x60000110.
                                                        uint uiValue = (pdoEntry.uiIndex << 16) | ((uint)pdoEntry.usSubIndex << 8) | pdoEntry.uiSize;
                                                        tempSDO = AddSDOCmd((int)pdoItem.uiIndex, iIndex, 32, stName, uiValue.ToString(), "UDINT", iSdoTimeout, string.Empty, false);
                                                        arrayList.Add(tempSDO);
                                                    }
                                                    stName = string.Format("download pdo mapping 0x{0} count", pdoItem.uiIndex.ToString("x"));
                                                    // iIndex now equals the number of entries written,
                                                    // which becomes the value of subindex 0.
                                                    tempSDO = AddSDOCmd((int)pdoItem.uiIndex, 0, 8, stName, iIndex.ToString(), "USINT", iSdoTimeout, string.Empty, false);
                                                    arrayList.Add(tempSDO);
                                                }

                                            }

                                            if (bPDOAssign)
                                            {
                                                stName = string.Format("download pdo 0x{0}:{1} index", iSmPdoAssignAddr.ToString("x"), iPdoNumber);
                                                // The PDO index is written as a 16-bit value at
                                                // subindex iPdoNumber, counting from 1 within this
                                                // channel.
                                                tempSDO = AddSDOCmd(iSmPdoAssignAddr, iPdoNumber, 16, stName, pdoItem.uiIndex.ToString(), "UINT", iSdoTimeout, string.Empty, false);
                                                arrayList.Add(tempSDO);
                                            }

                                        }
                                    }

                                    if (bPDOAssign)
                                    {
                                        stName = string.Format("download pdo 0x{0} count", iSmPdoAssignAddr.ToString("x"));
                                        // The assignment count is the number of PDOs matched for
                                        // this channel, 0 when none matched.
                                        tempSDO = AddSDOCmd(iSmPdoAssignAddr, 0, 8, stName, iPdoNumber.ToString(), "USINT", iSdoTimeout, string.Empty, false);
                                        arrayList.Add(tempSDO);
                                    }

                                } // if (bIsSupportedSync)

                                iPdoIndex++;
                            } // foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                        }
                    }

                    // Configured SDOs follow the generated ones and keep their own size, data
                    // type, transition and complete-access flag.
                    for (int i = 0; i < arraySDO.Count; i++)
                    {
                        SDOITEM sdoItem = (SDOITEM) arraySDO[i];
                        tempSDO = AddSDOCmd((int)sdoItem.uiIndex, sdoItem.usSubIndex, (int)sdoItem.uiSize, sdoItem.sName, sdoItem.sValue, sdoItem.sDataType, iSdoTimeout, sdoItem.sTransition, sdoItem.bCompleteAccess);
                        arrayList.Add(tempSDO);
                    }

                    // Protocol is set to CoE even when no init command is produced; the SoE block
                    // below replaces this list if the slave also supports SoE.
                    slaveData.mailbox.Protocol = new EtherCATConfigConfigSlaveMailboxProtocol[1];
                    slaveData.mailbox.Protocol[0] = EtherCATConfigConfigSlaveMailboxProtocol.CoE;

                    if (arrayList.Count > 0)
                    {
                        EtherCATConfigConfigSlaveMailboxCoE coe = new EtherCATConfigConfigSlaveMailboxCoE();
                        slaveData.mailbox.CoE = coe;
                        coe.InitCmds = new EtherCATConfigConfigSlaveMailboxCoEInitCmd[arrayList.Count];

                        for (int i = 0; i < arrayList.Count; i++)
                        {
                            coe.InitCmds[i] = (EtherCATConfigConfigSlaveMailboxCoEInitCmd) arrayList[i];
                        }
                    }
                }
                #endregion

                #region SoE
                // SoE init commands: with PDO configuration on, one MDT or AT list per PDO,
                // preceded once per drive by a telegram-type write, followed by the configured
                // IDNs.
                if (xmlHelper.HasSercos() && slaveData.mailbox != null)
                {
                    EtherCATConfigConfigSlaveMailboxSoEInitCmd tempSDO;

                    xmlHelper.LoadIDNFromConfig();
                    ArrayList arraySDO = xmlHelper.GetIDNList;

                    ArrayList arrayList = new ArrayList();

                    const int MAX_DRIVE_NUMBER = 8;
                    bool[] aDrives;
                    // Marks drives that already got their telegram-type write; it is indexed by
                    // the drive number taken from the PDO index and holds 8 entries.
                    aDrives = new bool[MAX_DRIVE_NUMBER];

                    iPdoIndex = 0;

                    if (bPDOConfig)
                    {
                        if (aSyncChannels != null)
                        {
                            foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                            {
                                bool bIsSuppportedSync = false;
                                PDOTYPE pdoType = PDOTYPE.RX;
                                if (syncChannel.byType == 0 && syncChannel.uiLength > 0)
                                {
                                    bIsSuppportedSync = true;
                                    pdoType = PDOTYPE.TX;
                                }
                                if (syncChannel.byType == 1 && syncChannel.uiLength > 0)
                                {
                                    bIsSuppportedSync = true;
                                    pdoType = PDOTYPE.RX;
                                }
                                if (bIsSuppportedSync)
                                {
                                    string stName = string.Empty;

                                    foreach (PDOITEM pdoItem in pdoItems)
                                    {
                                        // The list and its counter are rebuilt for every PDO, so
                                        // each PDO yields its own list command.
                                        System.Text.StringBuilder stIDNList = new System.Text.StringBuilder();
                                        int iTotalIdnCounter = 0;

                                        if (pdoType == pdoItem.Type && pdoItem.iSm > -1)
                                        {
                                            foreach (PDOITEMENTRY pdoEntry in pdoItem.Entry)
                                            {
                                                // Entries with index 134 or 135 are left out of the
                                                // list.
                                                if (pdoEntry.uiIndex != 135 && 
                                                    pdoEntry.uiIndex != 134)
                                                {
                                                    ++iTotalIdnCounter;
                                                    if (stIDNList.Length > 0)
                                                    {
                                                        stIDNList.Append(",");
                                                    }
                                                    // Each IDN goes in as two decimal byte values, low
                                                    // first, e.g. 0x1234 gives "52,18".
                                                    stIDNList.Append(Convert.ToString(pdoEntry.uiIndex & 0xFF));
                                                    stIDNList.Append(",");
                                                    stIDNList.Append(Convert.ToString((pdoEntry.uiIndex >> 8) & 0xFF));
                                                }
                                            }
                                        }

                                        if (stIDNList.Length > 0)
                                        {
                                            // The value starts with the list length in bytes
                                            // twice, each as low and high byte, followed by the
                                            // IDN bytes: three IDNs give "6,0,6,0," plus six
                                            // bytes, and iWithLength below is (4 + 6) * 8 = 80
                                            // bits, matching those ten bytes.
                                            byte byListLengthLo = (byte)((iTotalIdnCounter * 2) & 0xFF);
                                            byte byListLengthHi = (byte)((iTotalIdnCounter * 2) >> 8);
                                            string stValue = string.Format("{0},{1},{2},{3},{4}",
                                                    byListLengthLo, byListLengthHi, byListLengthLo, byListLengthHi, stIDNList.ToString());

                                            IDN idn = new IDN();
                                            // The PDO index is loaded into IDN through Bin and
                                            // read back as usParamSet, used as drive number, and
                                            // uiIDN, used as the list's IDN.
                                            idn.Bin = (ushort)pdoItem.uiIndex;
                                            
                                            if (!aDrives[idn.usParamSet])
                                            {
                                                aDrives[idn.usParamSet] = true;
                                                
                                                // The telegram type is written once per drive, as
                                                // IDN 15 with value 7 and 16 bits, before that
                                                // drive's first list.
                                                tempSDO = AddIdnCmd(15, idn.usParamSet, 16, "Telegram type",
                                                "7", iSdoTimeout, 
                                                string.Empty, false);
                                                arrayList.Add(tempSDO);
                                            }

                                            // RX PDOs produce an "MDT list" and TX PDOs an "AT
                                            // list" command.
                                            if (pdoType == PDOTYPE.RX)
                                            {
                                                stName = "MDT list";
                                            }
                                            if (pdoType == PDOTYPE.TX)
                                            {
                                                stName = "AT list";
                                            }


                                            int iWithLength = (4 + iTotalIdnCounter * 2) * 8;

                                            tempSDO = AddIdnCmd(idn.uiIDN, idn.usParamSet, iWithLength, stName,
                                                stValue, iSdoTimeout, string.Empty, true);
                                            arrayList.Add(tempSDO);
                                        }
                                    }
                                } // if (bIsSupportedSync)

                                iPdoIndex++;
                            } // foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                        }
                    } // if (bPDOConfig)

                    // Configured IDNs follow, each using its item's Sercos channel as drive
                    // number.
                    for (int i = 0; i < arraySDO.Count; i++)
                    {
                        SDOITEM sdoItem = (SDOITEM)arraySDO[i];
                        tempSDO = AddIdnCmd((int)sdoItem.uiIndex, sdoItem.iSercosChannel, (int)sdoItem.uiSize, sdoItem.sName, sdoItem.sValue, iSdoTimeout, sdoItem.sTransition, false);
                        arrayList.Add(tempSDO);
                    }

                    // SoE replaces the protocol list, so a slave supporting both ends up listed
                    // with SoE only.
                    slaveData.mailbox.Protocol = new EtherCATConfigConfigSlaveMailboxProtocol[1];
	                slaveData.mailbox.Protocol[0] = EtherCATConfigConfigSlaveMailboxProtocol.SoE;

                    if (arrayList.Count > 0)
                    {
                        EtherCATConfigConfigSlaveMailboxSoE soe = new EtherCATConfigConfigSlaveMailboxSoE();
                        slaveData.mailbox.SoE = soe;
                        soe.InitCmds = new EtherCATConfigConfigSlaveMailboxSoEInitCmd[arrayList.Count];

                        for (int i = 0; i < arrayList.Count; i++)
                        {
                            soe.InitCmds[i] = (EtherCATConfigConfigSlaveMailboxSoEInitCmd)arrayList[i];
                        }
                    }
                }
                #endregion

                //slave init commands
                List<TransitionType> arrayTransitionsPiSiOi;
                // Transition sets shared by the init commands below; each list is copied into
                // every command built from it.
                List<TransitionType> arrayTransitionsPiSi;
                List<TransitionType> arrayTransitionsIbPiSiOi;
                List<TransitionType> arrayTransitionsBi;
                List<TransitionType> arrayTransitionsIpIb;
                List<TransitionType> arrayTransitionsIp;

                arrayTransitionsPiSiOi = new List<TransitionType>();
                arrayTransitionsPiSiOi.Add(TransitionType.PI);
                arrayTransitionsPiSiOi.Add(TransitionType.BI);
                arrayTransitionsPiSiOi.Add(TransitionType.SI);
                arrayTransitionsPiSiOi.Add(TransitionType.OI);
                
                arrayTransitionsPiSi = new List<TransitionType>();
                arrayTransitionsPiSi.Add(TransitionType.PI);
                arrayTransitionsPiSi.Add(TransitionType.SI);
                arrayTransitionsPiSi.Add(TransitionType.OI);

                arrayTransitionsIbPiSiOi = new List<TransitionType>();
                arrayTransitionsIbPiSiOi.Add(TransitionType.IP);
                arrayTransitionsIbPiSiOi.Add(TransitionType.IB);
                arrayTransitionsIbPiSiOi.Add(TransitionType.PI);
                arrayTransitionsIbPiSiOi.Add(TransitionType.SI);
                arrayTransitionsIbPiSiOi.Add(TransitionType.OI);

                arrayTransitionsBi = new List<TransitionType>();
                arrayTransitionsBi.Add(TransitionType.BI);

                arrayTransitionsIpIb = new List<TransitionType>();
                arrayTransitionsIpIb.Add(TransitionType.IP);
                arrayTransitionsIpIb.Add(TransitionType.IB);

                arrayTransitionsIp = new List<TransitionType>();
                arrayTransitionsIp.Add(TransitionType.IP);

                slaveData.initcommands.Clear();

                // Passed as the last argument of FillEcatCmd, which is the retries parameter, so
                // these commands get 3 retries.
                int iSlaveAdp = 3;

                byte[] abyData;
                byte[] abyValMask;
                byte[] abyValData;
                ECatCmdType ecatcmd;

                // Auto-increment addresses are 0 or negative; the 16-bit form is 0x10000 plus the
                // value, e.g. -1 becomes 0xFFFF and 0 stays 0.
                int iAdp = slaveData.iAutoIncAddr;
                if (iAdp < 0)
                {
                    iAdp = 0x00010000 + iAdp;
                }

	            // The init commands are written in this order: INIT request and checks, EEPROM to
	            // EtherCAT, optional identity checks, physical address, DC setup, PREOP request,
	            // sync managers, FMMUs, watchdogs, then PREOP, BOOT, SAFEOP and OP requests with
	            // their checks.
	            abyData = new byte[2] { 0x11, 0 };
                ecatcmd = FillEcatCmd(arrayTransitionsPiSiOi, ECatCommands.CMD_APWR, iAdp, 0x120, abyData, "set device state to INIT", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyValData = new byte[2] { 0x01, 00 };
                abyValMask = new byte[2] { 0x0F, 00 };

                abyData = new byte[2] { 0x0, 0 };
                // The INIT check waits iBackToInitTimeout on PI, SI and OI, and twice that on BI.
                ecatcmd = FillEcatCmd(arrayTransitionsPiSi, ECatCommands.CMD_APRD, iAdp, 0x130, abyData, abyValData, abyValMask, iBackToInitTimeout, "check device state for INIT", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                ecatcmd = FillEcatCmd(arrayTransitionsBi, ECatCommands.CMD_APRD, iAdp, 0x130, abyData, abyValData, abyValMask, iBackToInitTimeout * 2, "check device state for INIT", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

	            abyData = new byte[2] { 0x11, 0 };
                // On IP and IB the INIT request carries Cnt 1, and its check uses
                // iSafeOpToOpTimeout.
                ecatcmd = FillEcatCmd(arrayTransitionsIpIb, ECatCommands.CMD_APWR, iAdp, 0x120, abyData, "set device state to INIT", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyValData = new byte[2] { 0x01, 00 };
                abyValMask = new byte[2] { 0x0F, 00 };

                abyData = new byte[2] { 0x0, 0 };
                ecatcmd = FillEcatCmd(arrayTransitionsIpIb, ECatCommands.CMD_APRD, iAdp, 0x130, abyData, abyValData, abyValMask, iSafeOpToOpTimeout, "check device state for INIT", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyData = new byte[] { 0x0 };
                // Commands before the physical address is set use the auto-increment address in
                // APWR and APRD form.
                ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_APWR, iAdp, 0x500, abyData, "assign EEPROM to ECAT", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                //check vendor info
                if (bCheckVendorId)
                {
                    // Identity checks write a 6-byte request at 0x0502 and read back 4 bytes at
                    // 0x0508, expecting the configured ID low byte first, e.g. 2 is expected as 02
                    // 00 00 00; no mask is set and the read waits up to 100.
                    abyData = new byte[6] { 0x0, 0x1, 8, 0x00, 0x00, 0x00 };

                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_APWR, iAdp, 0x0502, abyData, "check vendor id", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    abyData = new byte[4] { 0x00, 00, 00, 00 };
                    abyValMask = null;
                    abyValData = new byte[] { (byte)(slaveData.iVendorID & 0xFF), (byte)((slaveData.iVendorID >> 8) & 0xFF), (byte)((slaveData.iVendorID >> 16) & 0xFF), (byte)((slaveData.iVendorID >> 24) & 0xFF) };
                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_APRD, iAdp, 0x0508, abyData, abyValData, abyValMask, 100, "check vendor id", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }
                //check product info
                if (bCheckProductId)
                {
                    // Same sequence for the product code, compared against slaveData.iProductCode.
                    abyData = new byte[6] { 0x0, 0x1, 10, 0x00, 0x00, 0x00 };

                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_APWR, iAdp, 0x0502, abyData, "check product code", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    abyData = new byte[4] { 0x00, 00, 00, 00 };
                    abyValMask = null;
                    abyValData = new byte[] { (byte)(slaveData.iProductCode & 0xFF), (byte)((slaveData.iProductCode >> 8) & 0xFF), (byte)((slaveData.iProductCode >> 16) & 0xFF), (byte)((slaveData.iProductCode >> 24) & 0xFF) };
                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_APRD, iAdp, 0x0508, abyData, abyValData, abyValMask, 100, "check product id", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }

                //set physical address
                abyData = new byte[2] { (byte)(slaveData.iPhysAddr & 0xFF), (byte)((slaveData.iPhysAddr >> 8) & 0xFF) };
                // The physical address goes in as two bytes, low first, e.g. 1001 is written as E9
                // 03; from here on the commands address the slave by it.
                ecatcmd = FillEcatCmd(arrayTransitionsIpIb, ECatCommands.CMD_APWR, iAdp, 0x0010, abyData, "set physical address", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                List<TransitionType> arrayTransitionsPs;
                arrayTransitionsPs = new List<TransitionType>();
                arrayTransitionsPs.Add(TransitionType.PS);

                List<TransitionType> arrayTransitionsSp;
                arrayTransitionsSp = new List<TransitionType>();
                arrayTransitionsSp.Add(TransitionType.SP);
                arrayTransitionsSp.Add(TransitionType.OP);

                // DC setup only for slaves with DC enabled: clear activation, then on PS set cycle
                // time, start time, activation and latch configuration.
                if (slaveData.bDCEnable)
                {
                    List<TransitionType> arrayTransitionsSiOi;
                    arrayTransitionsSiOi = new List<TransitionType>();
                    arrayTransitionsSiOi.Add(TransitionType.SI);
                    arrayTransitionsSiOi.Add(TransitionType.OI);

                    abyData = new byte[2] { 0, 0 };
                    // DC activation is cleared by auto-increment address on SI and OI and by
                    // physical address on SP and OP.
                    ecatcmd = FillEcatCmd(arrayTransitionsSiOi, ECatCommands.CMD_APWR, iAdp, 0x0980, abyData, "clear DC activation", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    ecatcmd = FillEcatCmd(arrayTransitionsSp, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0980, abyData, "clear DC activation", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    uint uiCycleTime0 = 0;
                    uint uiCycleTime1 = 0;

                    // Cycle times in ns are the parameters times 1000. Cycle time 1 is (Sync1 /
                    // Sync0 - 1) whole Sync0 cycles plus the Sync1 shift modulo cycle time 0, e.g.
                    // Sync0 1000, Sync1 2000 and shift 100 give 1,000,000 and 1,100,000. A Sync0
                    // cycle time of 0 throws on the division, and the catch leaves both times at
                    // 0.
                    try
                    {
                        uiCycleTime0 = (uint)(slaveData.iSync0CycleTime * 1000);
                        uiCycleTime1 = (uint)((slaveData.iSync1CycleTime / slaveData.iSync0CycleTime - 1) * uiCycleTime0);
                        uiCycleTime1 = (uint)(uiCycleTime1 + (slaveData.iSync1ShiftTime * 1000) % uiCycleTime0);
                    }
                    catch
                    {

                    }

                    abyValData = new byte[8] { 
                            /* CycleTime0: [ns] */ (byte)((uiCycleTime0 >> 0) & 0xFF), 
                                                   (byte)((uiCycleTime0 >> 8) & 0xFF),
                                                   (byte)((uiCycleTime0 >> 16) & 0xFF),
                                                   (byte)((uiCycleTime0 >> 24) & 0xFF),

                            /* CycleTime1: [ns] */ (byte)((uiCycleTime1 >> 0) & 0xFF), 
                                                   (byte)((uiCycleTime1 >> 8) & 0xFF),
                                                   (byte)((uiCycleTime1 >> 16) & 0xFF),
                                                   (byte)((uiCycleTime1 >> 24) & 0xFF)
                    };
                    ecatcmd = FillEcatCmd(arrayTransitionsPs, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x09A0, abyValData, "set DC cycle time", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    // Only the Sync0 shift is written as start time, in ns and low byte first; the
                    // upper four bytes stay 0.
                    abyData = new byte[8] { /* ShiftTime: [ns] */ 
                            (byte)((slaveData.iSync0ShiftTime * 1000) & 0xFF), 
                            (byte)(((slaveData.iSync0ShiftTime * 1000) >> 8) & 0xFF),
                            (byte)(((slaveData.iSync0ShiftTime * 1000) >> 16) & 0xFF),
                            (byte)(((slaveData.iSync0ShiftTime * 1000) >> 24) & 0xFF),

                             0, 0, 0, 0
                    };
                    ecatcmd = FillEcatCmd(arrayTransitionsPs, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0990, abyData, "set DC start time", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    // Low byte is the cyclic unit control value; the high byte starts at 0x01 and
                    // gets 0x02 for Sync0 and 0x04 for Sync1, e.g. both enabled give 0x07.
                    abyData = new byte[2] { 0, 0x01 };
                    abyData[0] = slaveData.byCyclicUnitControl;
                    if (slaveData.bSync0Enable)
                    {
                        abyData[1] |= 0x02;
                    }
                    if (slaveData.bSync1Enable)
                    {
                        abyData[1] |= 0x04;
                    }

                    ecatcmd = FillEcatCmd(arrayTransitionsPs, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0980, abyData, "set DC activation", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);

                    abyData = new byte[] { 0x00, 0x00 };
                    ecatcmd = FillEcatCmd(arrayTransitionsPs, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x09A8, abyData, "set DC latch cfg", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }

                abyData = new byte[2] { 0x02, 0 };
                // This PREOP request for SP and OP has retries 300 and no Cnt.
                ecatcmd = FillEcatCmd(arrayTransitionsSp, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0120, abyData, "set device state to preop", ECatCmdTypeRequires.cycle, false, 300);
                slaveData.initcommands.Add(ecatcmd);

                //sync manager channels
                if (aSyncChannels != null)
                {
                    // One clear and one set command per sync manager, at 0x0800 plus 8 bytes per
                    // channel position, e.g. position 2 at 0x0810.
                    int iIndex = 0;
                    List<TransitionType> arrayTransitions = null;
                    foreach (ETCStructSyncChannel syncChannel in aSyncChannels)
                    {
                        bool bClear = false;
                        bool bSetSm = false;
                        string syncChannelName = string.Empty;

                        // Mailbox channels (byType 2 and 3) are cleared on IP, IB, PI, SI and OI,
                        // on BI by auto-increment address, and set on IP; all other channels are
                        // cleared on IP, SP, SI, OP and OI and set on PS.
                        switch (syncChannel.byType)
                        {
                            case 0x02:
                                bClear = true;
                                bSetSm = true;
                                syncChannelName = "mailbox in";
                                arrayTransitions = arrayTransitionsIp;
                                break;
                            case 0x03:
                                bClear = true;
                                bSetSm = true;
                                syncChannelName = "mailbox out";
                                arrayTransitions = arrayTransitionsIp;
                                break;
                            case 0x00:
                                bClear = true;
                                syncChannelName = "inputs";
                                arrayTransitions = arrayTransitionsPs;
                                break;
                            case 0x01:
                                bClear = true;
                                syncChannelName = "outputs";
                                arrayTransitions = arrayTransitionsPs;
                                break;
                            default:
                                bClear = true;
                                syncChannelName = "unknown";
                                arrayTransitions = arrayTransitionsPs;
                                break;

                        }
                        if (bSetSm)
                        {
                            abyData = new byte[8];
                            string stClearSm = string.Format("clear sm {0} ({1})", iIndex, syncChannelName);
                            ecatcmd = FillEcatCmd(arrayTransitionsIbPiSiOi, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0800 + iIndex * 8, abyData, stClearSm, ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                            slaveData.initcommands.Add(ecatcmd);                            

                            ecatcmd = FillEcatCmd(arrayTransitionsBi, ECatCommands.CMD_APWR, iAdp, 0x0800 + iIndex * 8, abyData, stClearSm, ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                            slaveData.initcommands.Add(ecatcmd);
                        }
                        else
                        {
                            List<TransitionType> arrayClearTransitions = new List<TransitionType>();
                            arrayClearTransitions.Add(TransitionType.IP);
                            arrayClearTransitions.Add(TransitionType.SP);
                            arrayClearTransitions.Add(TransitionType.SI);
                            arrayClearTransitions.Add(TransitionType.OP);
                            arrayClearTransitions.Add(TransitionType.OI);

                            abyData = new byte[8];
                            string stClearSm = string.Format("clear sm {0} ({1})", iIndex, syncChannelName);
                            ecatcmd = FillEcatCmd(arrayClearTransitions, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0800 + iIndex * 8, abyData, stClearSm, ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                            slaveData.initcommands.Add(ecatcmd);
                        }

                        if (bClear)
                        {
                            // Set command data: start address and length, two bytes each and low
                            // first, then the type/direction flag, the event flag and the control
                            // flag, which is forced to 0 for a zero-length channel.
                            abyData = new byte[8] { 
                                (byte)(syncChannel.uiPhysStartAdr & 0xFF), (byte)((syncChannel.uiPhysStartAdr >> 8) & 0xFF),
                                (byte)(syncChannel.uiLength & 0xFF), (byte)((syncChannel.uiLength >> 8) & 0xFF),
                                syncChannel.byFlagTypeDir, syncChannel.byFlagEvent,
                                0, 0};
                            if (syncChannel.uiLength > 0)
                            {
                                abyData[6] = syncChannel.byFlagCtrl;
                            }
                            else
	                        {
                                abyData[6] = 0;
	                        }
                            string stSetSm = string.Format("set sm {0} ({1})", iIndex, syncChannelName);

                            // The set command uses the Cnt-only overload, so it carries no
                            // Requires value.
                            ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0800 + iIndex * 8, abyData, stSetSm, false, 1, iSlaveAdp);
                            slaveData.initcommands.Add(ecatcmd);
                        }
                        ++iIndex;
                    }
                }

                // FMMUs
                if (aFMMUs != null)
                {
                    // FMMU commands at 0x0600 plus 16 bytes per FMMU position. Process-data FMMUs
                    // get a logical address offset from the image start in automatic mode;
                    // mailbox-state FMMUs take the next mailbox bits.
                    int iIndex = 0;
                    foreach (ETCStructMMUChannel mmuChannel in aFMMUs)
                    {
                        string stSetFMMU = string.Empty;
                        bool bSetFMMU = false;
                        uint uiOffsFMMU = 0;
                        // uiBitLength holds the logical start address despite its name: the FMMU's
                        // own global address in manual mode, or the image address plus byte offset
                        // in automatic mode.
                        uint uiBitLength = mmuChannel.dwGlobStartAdr;
                        byte byStartBit = mmuChannel.byStartBit;
                        byte byEndBit = mmuChannel.byEndBit;

                        List<TransitionType> arrayTransitions = null;
                        if (mmuChannel.uiPhysStartAdr >= 0x0900 || mmuChannel.uiPhysStartAdr < 0x0800)
                        {
                            if (mmuChannel.byAccess == 2)
                            {
                                stSetFMMU = string.Format("set fmmu {0 }(outputs)", iIndex);
                                // Byte offset of this slave's outputs from the first output, e.g.
                                // shared offset 80 with start 16 gives 8.
                                uiOffsFMMU = (uint)(_iOutputOffset - _iOutputStartOffset) / 8;
                                bSetFMMU = true;

                                if (_bAutoConfig)
                                {
                                    uiBitLength = _uiImageOutStartAddress;
                                    // Start and end bits inside the first and last byte, e.g.
                                    // offset 13 and 6 output bits give start bit 5 and end bit (13
                                    // + 6 - 1) % 8 = 2.
                                    byStartBit = (byte)((_iOutputOffset - _iOutputStartOffset) % 8);
                                    byEndBit = (byte)((_iOutputOffset - _iOutputStartOffset + iOutputBitOffs - 1) % 8);
                                }

                                arrayTransitions = arrayTransitionsPs;
                            }
                            if (mmuChannel.byAccess == 1)
                            {
                                stSetFMMU = string.Format("set fmmu {0 }(inputs)", iIndex);
                                uiOffsFMMU = (uint)(_iInputOffset - _iInputStartOffset) / 8;
                                bSetFMMU = true;

                                if (_bAutoConfig)
                                {
                                    // With LRW the inputs live in the output image, so the output
                                    // image address is the base for input FMMUs too.
                                    if (_bMasterUseLRW)
                                    {
                                        uiBitLength = _uiImageOutStartAddress;
                                    }
                                    else
                                    {
                                        uiBitLength = _uiImageInStartAddress;
                                    }
                                    byStartBit = (byte)((_iInputOffset - _iInputStartOffset) % 8);
                                    byEndBit = (byte)((_iInputOffset - _iInputStartOffset + iInputBitOffs - 1) % 8);
                                }
                                arrayTransitions = arrayTransitionsPs;
                            }
                        }
                        else
                        {
                            // An input-access FMMU in the 0x0800–0x08FF range is a mailbox-state
                            // FMMU and gets the next free bit of the mailbox image, e.g. offset 10
                            // gives byte 1, bit 2.
                            if (mmuChannel.byAccess == 1)
                            {
                                stSetFMMU = string.Format("set fmmu {0 }(mailbox state)", iIndex);

                                uiOffsFMMU = (uint)_iMailboxOffset;
                                uiOffsFMMU /= 8;
                                bSetFMMU = true;

                                if (_bAutoConfig)
                                {
                                    uiBitLength = _uiImageMailboxStartAddress;
                                }
                                else if (_iNumberMailboxFMMUSlaves == 0)
                                {
                                    // Manual mode takes the mailbox image address from the first
                                    // such FMMU of the export.
                                    _uiImageMailboxStartAddress = mmuChannel.dwGlobStartAdr;
                                }
                                
                                byStartBit = (byte)(_iMailboxOffset % 8);
                                byEndBit = (byte)(_iMailboxOffset % 8);
                                
                                // The mailbox bit count grows by this FMMU's own bit span, e.g.
                                // start and end bit 0 add 1; the start and end bit written for it
                                // are both the bit where it begins.
                                _iMailboxOffset += mmuChannel.byEndBit - mmuChannel.byStartBit + 1;
                                _iNumberMailboxFMMUSlaves++;

                                arrayTransitions = arrayTransitionsIpIb;
                            }
                        }

                        // The 16-byte FMMU data holds the logical address (4 bytes), length (2),
                        // start and end bit, physical address (2), physical start bit, access and
                        // four flag bytes, every multi-byte field low byte first.
                        if (bSetFMMU && arrayTransitions != null)
                        {
                            abyData = new byte[16];
                            if (_bAutoConfig)
                            {
                                // Only automatic mode adds the byte offset; manual mode keeps the
                                // FMMU's own global address.
                                uiBitLength += uiOffsFMMU;
                            }
                            abyData[0] = (byte)(uiBitLength & 0xFF);
                            abyData[1] = (byte)((uiBitLength >> 8) & 0xFF);
                            abyData[2] = (byte)((uiBitLength >> 16) & 0xFF);
                            abyData[3] = (byte)((uiBitLength >> 24) & 0xFF);

                            abyData[4] = (byte)(mmuChannel.uiLength & 0xFF);
                            abyData[5] = (byte)((mmuChannel.uiLength >> 8) & 0xFF);

                            abyData[6] = byStartBit;
                            abyData[7] = (byte)(byEndBit);

                            abyData[8] = (byte)((mmuChannel.uiPhysStartAdr) & 0xFF);
                            abyData[9] = (byte)((mmuChannel.uiPhysStartAdr >> 8) & 0xFF);

                            abyData[10] = mmuChannel.byLogicalStartBit;
                            abyData[11] = mmuChannel.byAccess;
                            abyData[12] = (byte)((mmuChannel.dwFlags) & 0xFF);
                            abyData[13] = (byte)((mmuChannel.dwFlags >> 8) & 0xFF);
                            abyData[14] = (byte)((mmuChannel.dwFlags >> 16) & 0xFF);
                            abyData[15] = (byte)((mmuChannel.dwFlags >> 24) & 0xFF);

                            ecatcmd = FillEcatCmd(arrayTransitions, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0600 + iIndex * 16, abyData, stSetFMMU, false, 1, iSlaveAdp);
                            slaveData.initcommands.Add(ecatcmd);
                        }

                        ++iIndex;
                    }
                }

                // Watchdog registers are written on IP only, each value cut to its low 16 bits.
                if (bWatchdog0400)
                {
                    abyData = new byte[] { (byte)(iWatchdog0400 & 0xFF), (byte)((iWatchdog0400 >> 8) & 0xFF) };

                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0400, abyData, "set PDI divider", false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }

                if (bWatchdog0410)
                {
                    abyData = new byte[] { (byte)(iWatchdog0410 & 0xFF), (byte)((iWatchdog0410 >> 8) & 0xFF) };

                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0410, abyData, "set PDI watchdog", false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }

                if (bWatchdog0420)
                {
                    abyData = new byte[] { (byte)(iWatchdog0420 & 0xFF), (byte)((iWatchdog0420 >> 8) & 0xFF) };
                    ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0420, abyData, "set SM watchdog", false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }

                // When XMLFileHelper asks for it, the EEPROM goes to PDI on IP and IB and is
                // handed back after the PREOP checks.
                if (xmlHelper.AssignToPdi())
                {
                    abyData = new byte[] { 0x01 };
                    ecatcmd = FillEcatCmd(arrayTransitionsIpIb, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0500, abyData, "assign EEProm to PDI", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                    slaveData.initcommands.Add(ecatcmd);
                }

	            abyData = new byte[2] { 0x02, 0 };
                // PREOP request on IP with Cnt 1 and retries 300.
                ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0120, abyData, "set device state to preop", ECatCmdTypeRequires.cycle, false, 1, 300);
                slaveData.initcommands.Add(ecatcmd);


                // check device state for preop                
                abyData = new byte[6];
                // The PREOP check compares the low four bits on SP and OP, but the low five bits
                // on IP; both wait iSafeOpToOpTimeout.
                abyValData = new byte[6] { 2, 0, 0, 0, 0, 0 };
                abyValMask = new byte[6] { 0x0F, 0, 0, 0, 0, 0 };

                ecatcmd = FillEcatCmd(arrayTransitionsSp, ECatCommands.CMD_NPRD, slaveData.iPhysAddr, 0x130, abyData, abyValData, abyValMask, iSafeOpToOpTimeout, "check device state for preop", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyValMask = new byte[6] { 0x1F, 0, 0, 0, 0, 0 };

                ecatcmd = FillEcatCmd(arrayTransitionsIp, ECatCommands.CMD_NPRD, slaveData.iPhysAddr, 0x130, abyData, abyValData, abyValMask, iSafeOpToOpTimeout, "check device state for preop", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyData = new byte[] { 0 };
                // The EEPROM is handed back twice, once for IP and IB and once for IP and BI.
                ecatcmd = FillEcatCmd(arrayTransitionsIpIb, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0500, abyData, "assign EEPROM back to ECAT", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                List<TransitionType> arrayTransitionsIpBi;
                arrayTransitionsIpBi = new List<TransitionType>();
                arrayTransitionsIpBi.Add(TransitionType.IP);
                arrayTransitionsIpBi.Add(TransitionType.BI);

                ecatcmd = FillEcatCmd(arrayTransitionsIpBi, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0500, abyData, "assign EEPROM back to ECAT", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                //init boot
                List<TransitionType> arrayTransitionsBoot;
                arrayTransitionsBoot = new List<TransitionType>();
                arrayTransitionsBoot.Add(TransitionType.IB);

	            // BOOT request and check run only on the IB transition.
	            abyData = new byte[] { 0x13, 0 };
                ecatcmd = FillEcatCmd(arrayTransitionsBoot, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0120, abyData, "set device state to BOOT", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyData = new byte[6];
                abyValData = new byte[6] { 3, 0, 0, 0, 0, 0 };
                abyValMask = new byte[6] { 0x1F, 0, 0, 0, 0, 0 };

                ecatcmd = FillEcatCmd(arrayTransitionsBoot, ECatCommands.CMD_NPRD, slaveData.iPhysAddr, 0x0130, abyData, abyValData, abyValMask, iSafeOpToOpTimeout, "check device state to BOOT", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                List<TransitionType> arrayTransitionsOs;
                arrayTransitionsOs = new List<TransitionType>();
                arrayTransitionsOs.Add(TransitionType.OS);

                //init safeop
	            abyData = new byte[] { 0x04, 0 };
                // SAFEOP request on OS without Cnt and on PS with Cnt 1; the checks wait
                // iSafeopTimeout on PS and iBackToSafeOpTimeout on OS.
                ecatcmd = FillEcatCmd(arrayTransitionsOs, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0120, abyData, "set device state to SAFEOP", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                ecatcmd = FillEcatCmd(arrayTransitionsPs, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0120, abyData, "set device state to SAFEOP", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyData = new byte[6];
                abyValData = new byte[] { 4, 0, 0, 0, 0, 0 };
                abyValMask = new byte[6] { 0x1F, 0, 0, 0, 0, 0 };

                ecatcmd = FillEcatCmd(arrayTransitionsPs, ECatCommands.CMD_NPRD, slaveData.iPhysAddr, 0x0130, abyData, abyValData, abyValMask, iSafeopTimeout, "check device state for SAFEOP", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                ecatcmd = FillEcatCmd(arrayTransitionsOs, ECatCommands.CMD_NPRD, slaveData.iPhysAddr, 0x0130, abyData, abyValData, abyValMask, iBackToSafeOpTimeout, "check device state for SAFEOP", ECatCmdTypeRequires.cycle, false, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                //go operational
                List<TransitionType> arrayTransitionsSo;
                arrayTransitionsSo = new List<TransitionType>();
                arrayTransitionsSo.Add(TransitionType.SO);

                // OP request and check on SO, the check waiting iSafeopTimeout.
                abyData = new byte[] { 8, 0 };
                ecatcmd = FillEcatCmd(arrayTransitionsSo, ECatCommands.CMD_NPWR, slaveData.iPhysAddr, 0x0120, abyData, "set device state to OP", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);

                abyData = new byte[6];
                abyValData = new byte[6] { 8, 0, 0, 0, 0, 0 };
                abyValMask = new byte[6] { 0x1F, 0, 0, 0, 0, 0 };

                ecatcmd = FillEcatCmd(arrayTransitionsSo, ECatCommands.CMD_NPRD, slaveData.iPhysAddr, 0x0130, abyData, abyValData, abyValMask, iSafeopTimeout, "check device state to OP", ECatCmdTypeRequires.cycle, false, 1, iSlaveAdp);
                slaveData.initcommands.Add(ecatcmd);


                //to ensure correct order because of masters switching from inputs to outputs and vice versa
                _iInputOffset = iInputOffset;
                // With the input end written back just above, the shared offsets now sit at this
                // slave's ends and the next slave starts there, e.g. a slave starting at bit 16
                // with 24 input bits leaves the next at 40.
                _iOutputOffset = iOutputOffset;
                // With LRW in automatic mode both offsets then move to the larger one, so the next
                // slave starts its inputs and outputs at the same position.
                if (_bAutoConfig && _bMasterUseLRW)
                {
                    if (_iInputOffset > _iOutputOffset)
                    {
                        _iOutputOffset = _iInputOffset;
                    }
                    else
                    {
                        _iInputOffset = _iOutputOffset;
                    }
                }
                // The slave is stored only after all its commands are built; its index in the list
                // is its position in the XML.
                _arrSlaveData.Add(slaveData);
            }
        }
	    #endregion

        #region private EtherCATConfigConfigSlaveMailboxCoEInitCmd AddSDOCmd(int iIndex, int iSubIndex, int iSize, string stName, string stValue, string stDataType, int iTimeout,string stTransition, bool bCompleteAccess)
        /// <summary>
        /// Builds one CoE init command for an object index and subindex. Data is iSize/8 bytes:
        /// from a comma list of bytes for complete access, from the typed converter when a data
        /// type name is given, otherwise as an unsigned value low byte first. The transition text
        /// picks a single transition.
        /// </summary>
        private EtherCATConfigConfigSlaveMailboxCoEInitCmd AddSDOCmd(int iIndex, int iSubIndex, int iSize, string stName, string stValue, string stDataType, int iTimeout, string stTransition, bool bCompleteAccess)
        {
            EtherCATConfigConfigSlaveMailboxCoEInitCmd tempSDO = new EtherCATConfigConfigSlaveMailboxCoEInitCmd();
            tempSDO.Index = iIndex;
            tempSDO.SubIndex = iSubIndex;
            tempSDO.Comment = stName;
            tempSDO.Timeout = iTimeout;
            tempSDO.Ccs = 1;

            // E.g. iSize 8 gives 1 byte and 32 gives 4; a size below 8 gives an empty array.
            int iByteLength = iSize / 8;
            byte[] abyData = new byte[iByteLength];

            IConverterFromIEC converterFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            if (bCompleteAccess)
            {
                tempSDO.CompleteAccess = true;
                tempSDO.CompleteAccessSpecified = true;

                char[] arrSeperator = { ',' };

                // Complete access: each comma-separated item becomes one byte, e.g. "1,2,3" fills
                // the first three bytes while the array keeps its iSize/8 length.
                string[] arrDataStrings = stValue.Split(arrSeperator);

                for (int i = 0; i < arrDataStrings.Length; i++)
                {
                    ConvertHelper.ConvertToByte(converterFromIEC, arrDataStrings[i], out abyData[i]);
                }
            }
            else
            {
                if (stDataType != string.Empty)
                {
                    object objValue;
                    TypeClass typeClass;
                    // The value text is parsed as an IEC literal and the type name as a type
                    // declaration; the raw bytes then replace abyData, so their length follows the
                    // type rather than iSize.
                    converterFromIEC.GetLiteralValue(stValue, out objValue, out typeClass);

                    IScanner objScanner = SystemInstances.LanguageModelMgr.CreateScanner(stDataType);
                    IParser2 objParser = SystemInstances.LanguageModelMgr.CreateParser(objScanner) as IParser2;
                    ICompiledType typeCoded = objParser.ParseTypeDeclaration();

                    // A typed value is converted with the ByteOrder.Intel setting from the
                    // language model. Untyped values are written low byte first.
                    abyData = SystemInstances.LanguageModelMgr.ConvertToRaw(objValue, typeCoded, Guid.Empty, ByteOrder.Intel);
                }
                else 
                {
                    UInt32 uiTemp;
                    // Untyped values: e.g. 0x12345678 with size 32 gives 78 56 34 12; any bytes
                    // past the fourth are 0.
                    ConvertHelper.ConvertToUInt32(converterFromIEC, stValue, out uiTemp);
                    for (int i = 0; i < iByteLength; i++)
                    {
                        abyData[i] = (byte)(uiTemp & 0xFF);
                        uiTemp = uiTemp >> 8;
                    }
                }
            }

            tempSDO.Data = abyData;         
            
            TransitionType[] aTransitions = new TransitionType[1];
            // Only PS, SO, SP, OP and OS are recognised; any other text falls to PS.
            switch (stTransition)
            {
                case "PS":
                    aTransitions[0] = TransitionType.PS;
                    break;
                case "SO":
                    aTransitions[0] = TransitionType.SO;
                    break;
                case "SP":
                    aTransitions[0] = TransitionType.SP;
                    break;
                case "OP":
                    aTransitions[0] = TransitionType.OP;
                    break;
                case "OS":
                    aTransitions[0] = TransitionType.OS;
                    break;
                default:
                    aTransitions[0] = TransitionType.PS;
                    break;
            }

            tempSDO.Transition = aTransitions;

            return tempSDO;
        }
        #endregion

        #region private EtherCATConfigConfigSlaveMailboxSoEInitCmd AddIdnCmd(int iIdn, int iDrvNo, int iSize, string stName, string stValue, int iTimeout, string stTransition, bool bIsList)
        /// <summary>
        /// Builds one SoE init command for an IDN and drive number with fixed OpCode, Elements and
        /// Attribute. Data is iSize/8 bytes: a comma list of bytes for lists, otherwise a decimal
        /// value split low byte first.
        /// </summary>
        private EtherCATConfigConfigSlaveMailboxSoEInitCmd AddIdnCmd(int iIdn, int iDrvNo, int iSize, string stName, string stValue, int iTimeout, string stTransition, bool bIsList)
        {
            EtherCATConfigConfigSlaveMailboxSoEInitCmd tempSDO = new EtherCATConfigConfigSlaveMailboxSoEInitCmd();
            tempSDO.IDN = iIdn;
            tempSDO.Comment = stName;
            tempSDO.Timeout = iTimeout;
            tempSDO.OpCode = 3;
            tempSDO.DriveNo = iDrvNo;
            tempSDO.Elements = 0x40;
            tempSDO.Attribute = 0x00;

            int iByteLength = iSize / 8;
            byte[] abyData = new byte[iByteLength];

            if (bIsList)
            {
                IConverterFromIEC converterFromIEC = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
                char[] arrSeperator = { ',' };

                string[] arrDataStrings = stValue.Split(arrSeperator);

                for (int i = 0; i < arrDataStrings.Length; i++)
                {
                    ConvertHelper.ConvertToByte(converterFromIEC, arrDataStrings[i], out abyData[i]);
                }
            }
            else 
            {
                UInt64 uiTemp = 0;
                // A value that fails to parse gives 0; e.g. "258" with size 16 gives 02 01.
                UInt64.TryParse(stValue, out uiTemp);
                for (int i = 0; i < iByteLength; i++)
                {
                    abyData[i] = (byte)(uiTemp & 0xFF);
                    uiTemp = uiTemp >> 8;
                }
            }

            tempSDO.Data = abyData;

            EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition[] aTransitions = new EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition[1];
            // Same transition mapping as AddSDOCmd; unlisted text falls to PS.
            switch (stTransition)
            {
                case "PS":
                    aTransitions[0] = EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition.PS;
                    break;
                case "SO":
                    aTransitions[0] = EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition.SO;
                    break;
                case "SP":
                    aTransitions[0] = EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition.SP;
                    break;
                case "OP":
                    aTransitions[0] = EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition.OP;
                    break;
                case "OS":
                    aTransitions[0] = EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition.OS;
                    break;
                default:
                    aTransitions[0] = EtherCATConfigConfigSlaveMailboxSoEInitCmdTransition.PS;
                    break;
            }

            tempSDO.Transition = aTransitions;

            return tempSDO;
        }
        #endregion

        #region private void GetAllSlaveSettings(IDeviceObject master)
        /// <summary>
        /// Walks the device tree below the master depth-first and hands each slave-type module to
        /// GetSlaveSettings before descending into it, so the slave list follows tree order. Only
        /// connectors that are not of Child role are followed, and modules of another type are
        /// skipped together with everything below them. A null master throws here.
        /// </summary>
        private void GetAllSlaveSettings(IDeviceObject master)
        {
            // Nothing happens when the device has no sub objects.
            if (master.MetaObject != null && master.MetaObject.SubObjectGuids.Length > 0)
            {
                foreach (IConnector con in master.Connectors)
                {
                    if (con.ConnectorRole != ConnectorRole.Child)
                    {
                        foreach (IAdapter ad in con.Adapters)
                        {
                            for (int i = 0; i < ad.Modules.Length; i++)
                            {
                                IMetaObject oi;
                                IObjectManager mgr = SystemInstances.ObjectMgr;

                                oi = mgr.GetObjectToRead(master.MetaObject.ProjectHandle, ad.Modules[i]);
                                // Each module is read from the project by its guid and cast to a
                                // device object.
                                IDeviceObject dev = (IDeviceObject)oi.Object;

                                if (dev.DeviceIdentification.Type == ETCConstants.SLAVE_TYPE)
                                {
                                    // The slave is handled before its children, so a parent gets
                                    // the lower position and addresses.
                                    GetSlaveSettings(dev);
                                    if (oi.SubObjectGuids != null && oi.SubObjectGuids.Length > 0)
                                    {
                                        GetAllSlaveSettings(dev);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region private void ExportAllSlaves(EtherCATConfigConfig config)
        /// <summary>
        /// Builds the cyclic frames, the process image and one Slave element per collected slave
        /// from the state left by GetSlaveSettings. Cyclic data goes through LRD and LWR or through
        /// LRW in frame-sized spans, followed by a state read, optional DC commands and the
        /// mailbox-state read; AddCyclicCmd packs them all into frames.
        /// </summary>
        private void ExportAllSlaves(EtherCATConfigConfig config)
        {
            // Sized from the slave count; every entry is filled in the loop at the end.
            config.Slave = new EtherCATConfigConfigSlave[_iNumerOfSlaves];

            int iInputVars = 0;
            int iOutputVars = 0;
            int iInputBitOffs = 0;
            int iOutputBitOffs = 0;
            int iInputOffs = 0;
            int iOutputOffs = 0;

            int iSlavesWithInputVars = 0;
            int iSlavesWithOutputVars = 0;

            // With separate regions the output bit position starts at the end of the inputs.
            if (_bSeparateMemoryRegions)
            {
                iOutputBitOffs = _iInputOffset;
            }

            // Counts variables and slaves with variables; the counts size the variable arrays and
            // give Cnt of an unsplit data command.
            for( int i = 0; i < _iNumerOfSlaves; i++ )
            {
                EthercatSlaveData slaveData = (EthercatSlaveData)_arrSlaveData[i];

                iInputVars += slaveData.Inputs.Count ;
                iOutputVars += slaveData.Outputs.Count ;

                if (slaveData.Inputs.Count > 0)
                {
                    iSlavesWithInputVars++ ;
                }
                if (slaveData.Outputs.Count > 0)
                {
                    iSlavesWithOutputVars++ ;
                }            
            }
            
            iInputOffs = _iInputOffset ;
            iOutputOffs = _iOutputOffset ;

            int iNumberByteSize;
            // Process image size in bytes is the larger of the input and output end rounded up to
            // bytes, plus 20 bytes of command overhead (28 with DC); e.g. inputs ending at bit 100
            // give 13 + 20 = 33.
            int iCmdByteSize = CYC_FRM_OFFSET + 20;

            if (_bDCEnable)
            {                
                iCmdByteSize += 8;
            }

            iNumberByteSize = 0;
            if (iNumberByteSize < ((iInputOffs + iInputBitOffs + 7) / 8 + iCmdByteSize))
            {
                iNumberByteSize = (iInputOffs + iInputBitOffs + 7) / 8 + iCmdByteSize;
            }
            if (iNumberByteSize < ((iOutputOffs + iOutputBitOffs + 7) / 8 + iCmdByteSize))
            {
                iNumberByteSize = (iOutputOffs + iOutputBitOffs + 7) / 8 + iCmdByteSize;
            }            

            // First ConfigCC pass: in manual mode it only grows iNumberByteSize by the length of
            // each matching area.
            ConfigCC(false, null, ref iOutputOffs, ref iNumberByteSize);

            if (_iNumerOfSlaves > 0)
            {
                EtherCATConfigConfigCyclicFrameCmd cmd;

                int iCycFrmOffset = CYC_FRM_OFFSET;

                List<EtherCATConfigConfigCyclicFrame> frames = new List<EtherCATConfigConfigCyclicFrame>();
                
                config.Cyclic = new EtherCATConfigConfigCyclic[1];
                config.Cyclic[0] = new EtherCATConfigConfigCyclic();

                // Both Inputs and Outputs exist as soon as there is any variable; the side without
                // variables gets ByteSize 0 and no Variable array.
                if (iInputVars > 0 || iOutputVars > 0)
                {
                    config.ProcessImage = new EtherCATConfigConfigProcessImage();
                    if (iInputVars > 0)
                    {
                        config.ProcessImage.Inputs = new EtherCATConfigConfigProcessImageInputs();
                        config.ProcessImage.Inputs.Variable = new VariableType[iInputVars];
                        config.ProcessImage.Inputs.ByteSize = iNumberByteSize;
                    }
                    else
                    {
                        config.ProcessImage.Inputs = new EtherCATConfigConfigProcessImageInputs();
                        config.ProcessImage.Inputs.ByteSize = 0 ;
                    }

                    if (iOutputVars > 0)
                    {
                        config.ProcessImage.Outputs = new EtherCATConfigConfigProcessImageOutputs();
                        config.ProcessImage.Outputs.Variable = new VariableType[iOutputVars];
                        config.ProcessImage.Outputs.ByteSize = iNumberByteSize;
                    }
                    else
                    {
                        config.ProcessImage.Outputs = new EtherCATConfigConfigProcessImageOutputs();
                        config.ProcessImage.Outputs.ByteSize = 0 ;
                    }

                    // Process data commands run in OP and SAFEOP.
                    List<EtherCATConfigConfigCyclicFrameCmdState> states = new List<EtherCATConfigConfigCyclicFrameCmdState>();
                    states.Add(EtherCATConfigConfigCyclicFrameCmdState.OP);
                    states.Add(EtherCATConfigConfigCyclicFrameCmdState.SAFEOP);

                    int iAllInputsSize;
                    int iAllOutputsSize;
                    bool bFrameSplit;
                    int iCurByteSize;
                    int iSlavesCurrent;

                    if (!_bMasterUseLRW)
                    {
                        //
                        // read all input variables
                        //
                        iAllInputsSize = (_iInputOffset + 7) / 8;
                        // Inputs are read from the byte of the first input to the end of the input
                        // image, e.g. bits 16 to 200 give bytes 2 to 25. iCurByteSize counts from
                        // the image start for the logical address, while iCurStartAddress gives
                        // the frame offsets.
                        iCurByteSize = 0;
                        int iCurStartAddress = (_iInputStartOffset + 7) / 8;
                        iSlavesCurrent = iSlavesWithInputVars;
                        bFrameSplit = false;
                        // A span above ECAT_MAX_PACKET_SIZE switches to splitting for the rest of
                        // the loop. Each command then covers the slaves whose inputs lie wholly
                        // inside the next window and ends at the last of them, and a gap before a
                        // slave that reaches past the window moves the start to that slave first.
                        while (iAllInputsSize > iCurStartAddress)
                        {
                            int iAddressToRead = iAllInputsSize - iCurStartAddress;
                            if (iAddressToRead > ECAT_MAX_PACKET_SIZE)
                            {
                                bFrameSplit = true;
                            }
                            if (bFrameSplit)
                            {
                                iAddressToRead = 0;
                                iSlavesCurrent = 0;
                                for (int s = 0; s < _iNumerOfSlaves; ++s)
                                {
                                    EthercatSlaveData slaveData = (EthercatSlaveData)_arrSlaveData[s];
                                    if (slaveData.Inputs.Count > 0)
                                    {
                                        int iMinFrameBitOffs = int.MaxValue;
                                        int iMaxFrameBitOffs = 0;
                                        foreach (EthercatInOutput input in slaveData.Inputs)
                                        {
                                            if (input.iBitOffs < iMinFrameBitOffs)
                                            {
                                                iMinFrameBitOffs = input.iBitOffs;
                                            }
                                            if ((input.iBitOffs + input.iBitSize) > iMaxFrameBitOffs)
                                            {
                                                iMaxFrameBitOffs = input.iBitOffs + input.iBitSize;
                                            }
                                        }
                                        if (iAddressToRead == 0 && iMinFrameBitOffs >= (iCurStartAddress * 8) && iMaxFrameBitOffs >= ((iCurStartAddress + ECAT_MAX_PACKET_SIZE) * 8))
                                        {
                                            iCurByteSize += ((iMinFrameBitOffs + 7) / 8) - iCurStartAddress;
                                            iCurStartAddress = (iMinFrameBitOffs + 7) / 8;
                                        }
                                        if (iMinFrameBitOffs >= (iCurStartAddress * 8) && iMaxFrameBitOffs < ((iCurStartAddress + ECAT_MAX_PACKET_SIZE) * 8))
                                        {
                                            iAddressToRead = ((iMaxFrameBitOffs + 7) / 8) - iCurStartAddress;
                                            ++iSlavesCurrent;
                                        }
                                    }
                                }
                            }
                            // Cnt is the number of slaves covered, and both frame offsets are the
                            // start byte plus iCycFrmOffset.
                            cmd = FillCycleFrameCmd(states, ECatCommands.CMD_LRD, _uiImageInStartAddress + (uint)iCurByteSize, iAddressToRead, "cyclic cmd", iSlavesCurrent, iCurStartAddress + iCycFrmOffset, iCurStartAddress + iCycFrmOffset);
                            AddCyclicCmd(cmd, frames);
                            iCurStartAddress += iAddressToRead;
                            iCurByteSize += iAddressToRead;
                        }
                        // With separate regions the outputs' frame offsets begin after the input
                        // bytes; otherwise inputs and outputs share frame offsets.
                        if (_bSeparateMemoryRegions)
                            iCycFrmOffset = iCycFrmOffset + (_iInputOffset + 7) / 8;

                        //
                        // write all output variables
                        //
                        iAllOutputsSize = (_iOutputOffset + 7) / 8;
                        // Outputs use the same scheme against the output image, again starting at
                        // the byte of the first output.
                        iCurByteSize = 0;
                        iCurStartAddress = (_iOutputStartOffset + 7) / 8;
                        iSlavesCurrent = iSlavesWithOutputVars;
                        bFrameSplit = false;
                        while (iAllOutputsSize > iCurStartAddress)
                        {
                            int iAddressToWrite = iAllOutputsSize - iCurStartAddress;
                            if (iAddressToWrite > ECAT_MAX_PACKET_SIZE)
                            {
                                bFrameSplit = true;
                            }
                            if (bFrameSplit)
                            {
                                iAddressToWrite = 0;
                                iSlavesCurrent = 0;
                                for (int s = 0; s < _iNumerOfSlaves; ++s)
                                {
                                    EthercatSlaveData slaveData = (EthercatSlaveData)_arrSlaveData[s];
                                    if (slaveData.Outputs.Count > 0)
                                    {
                                        int iMinFrameBitOffs = int.MaxValue;
                                        int iMaxFrameBitOffs = 0;
                                        foreach (EthercatInOutput output in slaveData.Outputs)
                                        {
                                            if (output.iBitOffs < iMinFrameBitOffs)
                                            {
                                                iMinFrameBitOffs = output.iBitOffs;
                                            }
                                            if ((output.iBitOffs + output.iBitSize) > iMaxFrameBitOffs)
                                            {
                                                iMaxFrameBitOffs = output.iBitOffs + output.iBitSize;
                                            }
                                        }
                                        if (iAddressToWrite == 0 && iMinFrameBitOffs >= (iCurStartAddress * 8) && iMaxFrameBitOffs >= ((iCurStartAddress + ECAT_MAX_PACKET_SIZE) * 8))
                                        {
                                            iCurByteSize += ((iMinFrameBitOffs + 7) / 8) - iCurStartAddress;
                                            iCurStartAddress = (iMinFrameBitOffs + 7) / 8;
                                        }
                                        if (iMinFrameBitOffs >= (iCurStartAddress * 8) && iMaxFrameBitOffs < ((iCurStartAddress + ECAT_MAX_PACKET_SIZE) * 8))
                                        {
                                            iAddressToWrite = ((iMaxFrameBitOffs + 7) / 8) - iCurStartAddress;
                                            ++iSlavesCurrent;
                                        }
                                    }
                                }
                            }
                            cmd = FillCycleFrameCmd(states, ECatCommands.CMD_LWR, _uiImageOutStartAddress + (uint)iCurByteSize, iAddressToWrite, "cyclic cmd", iSlavesCurrent, iCurStartAddress + iCycFrmOffset, iCurStartAddress + iCycFrmOffset);
                            AddCyclicCmd(cmd, frames);
                            iCurStartAddress += iAddressToWrite;
                            iCurByteSize += iAddressToWrite;
                        }
                        // After both directions the frame offset moves past the larger image, e.g.
                        // 25 input bytes and 12 output bytes advance it by 25, unless the regions
                        // are separate.
                        if (_bSeparateMemoryRegions)
                        {
                            iCycFrmOffset = iCycFrmOffset + (_iOutputOffset + 7) / 8;
                        }
                        else
                        {
                            if (_iInputOffset > _iOutputOffset)
                                iCycFrmOffset = iCycFrmOffset + (_iInputOffset + 7) / 8;
                            else
                                iCycFrmOffset = iCycFrmOffset + (_iOutputOffset + 7) / 8;
                        }
                    }
                    else
                    {
                        //
                        // read/write all variables
                        //

                        iSlavesCurrent = iSlavesWithInputVars + iSlavesWithOutputVars * 2;

                        // LRW: one span from the lower of the two start bytes to the higher of the
                        // two ends, with Cnt counting one per slave with inputs and two per slave
                        // with outputs, e.g. 3 input and 2 output slaves give 7.
                        int iMaxOffset = _iOutputOffset > _iInputOffset ? _iOutputOffset : _iInputOffset;
                        int iAllBitsSize = (iMaxOffset + 7) / 8;
                        int iCurStartAddress = _iOutputStartOffset < _iInputStartOffset ? (_iOutputStartOffset + 7) / 8 : (_iInputStartOffset + 7) / 8;
                        // Manual addresses start at the larger image address, which may lie past the output image.
                        iCurByteSize = iCurStartAddress;
                        bFrameSplit = false;
                        int iCurrentInputs = iSlavesWithInputVars;
                        int iCurrentOutputs = iSlavesWithOutputVars;
                        // When splitting, each command covers every slave whose inputs or outputs
                        // fit wholly in the next window and ends at the furthest of them.
                        while (iAllBitsSize > iCurStartAddress)
                        {
                            int iAddress = iAllBitsSize - iCurStartAddress;
                            if (iAddress > ECAT_MAX_PACKET_SIZE)
                            {
                                bFrameSplit = true;
                            }
                            if (bFrameSplit)
                            {
                                iAddress = 0;
                                iCurrentInputs = 0;
                                iCurrentOutputs = 0;
                                for (int s = 0; s < _iNumerOfSlaves; ++s)
                                {
                                    EthercatSlaveData slaveData = (EthercatSlaveData)_arrSlaveData[s];
                                    if (slaveData.Inputs.Count > 0)
                                    {
                                        int iMinFrameBitOffs = int.MaxValue;
                                        int iMaxFrameBitOffs = 0;
                                        foreach (EthercatInOutput input in slaveData.Inputs)
                                        {
                                            if (input.iBitOffs < iMinFrameBitOffs)
                                            {
                                                iMinFrameBitOffs = input.iBitOffs;
                                            }
                                            if ((input.iBitOffs + input.iBitSize) > iMaxFrameBitOffs)
                                            {
                                                iMaxFrameBitOffs = input.iBitOffs + input.iBitSize;
                                            }
                                        }
                                        if (iMinFrameBitOffs >= (iCurStartAddress * 8) && iMaxFrameBitOffs < ((iCurStartAddress + ECAT_MAX_PACKET_SIZE) * 8))
                                        {
                                            int iTemp = ((iMaxFrameBitOffs + 7) / 8) - iCurStartAddress;
                                            if (iTemp > iAddress)
                                            {
                                                iAddress = iTemp;
                                            }
                                            iCurrentInputs++;
                                        }
                                    }
                                    if (slaveData.Outputs.Count > 0)
                                    {
                                        int iMinFrameBitOffs = int.MaxValue;
                                        int iMaxFrameBitOffs = 0;
                                        foreach (EthercatInOutput output in slaveData.Outputs)
                                        {
                                            if (output.iBitOffs < iMinFrameBitOffs)
                                            {
                                                iMinFrameBitOffs = output.iBitOffs;
                                            }
                                            if ((output.iBitOffs + output.iBitSize) > iMaxFrameBitOffs)
                                            {
                                                iMaxFrameBitOffs = output.iBitOffs + output.iBitSize;
                                            }
                                        }
                                        if (iMinFrameBitOffs >= (iCurStartAddress * 8) && iMaxFrameBitOffs < ((iCurStartAddress + ECAT_MAX_PACKET_SIZE) * 8))
                                        {
                                            int iTemp = ((iMaxFrameBitOffs + 7) / 8) - iCurStartAddress;
                                            if (iTemp > iAddress)
                                            {
                                                iAddress = iTemp;
                                            }
                                            iCurrentOutputs++;
                                        }
                                    }
                                }
                                iSlavesCurrent = iCurrentInputs + iCurrentOutputs * 2;
                            }

                            // The logical address is the output image plus the start byte, and the
                            // same start byte is the input and output frame offset.
                            cmd = FillCycleFrameCmd(states, ECatCommands.CMD_LRW, _uiImageOutStartAddress + (uint)iCurByteSize, iAddress, "cyclic cmd", iSlavesCurrent, iCurStartAddress + iCycFrmOffset, iCurStartAddress + iCycFrmOffset);
                            AddCyclicCmd(cmd, frames);

                            iCurStartAddress += iAddress;
                            iCurByteSize += iAddress;
                        }

                        // The frame offset moves past the combined image before the following
                        // commands.
                        iCycFrmOffset = iCycFrmOffset + (iMaxOffset + 7) / 8;
                    }
                }
                // Second ConfigCC pass: in manual mode it adds an LRW per matching area and
                // advances iCycFrmOffset by its length.
                ConfigCC(true, frames, ref iCycFrmOffset, ref iOutputOffs);

                //read all slave working counters...
                
                List<EtherCATConfigConfigCyclicFrameCmdState> arrayStates = new List<EtherCATConfigConfigCyclicFrameCmdState>();
                arrayStates.Add(EtherCATConfigConfigCyclicFrameCmdState.OP);
                arrayStates.Add(EtherCATConfigConfigCyclicFrameCmdState.SAFEOP);
                arrayStates.Add(EtherCATConfigConfigCyclicFrameCmdState.PREOP);

                // Broadcast read of the two bytes at 0x0130 in OP, SAFEOP and PREOP, with Cnt set
                // to the number of slaves.
                cmd = FillCycleFrameCmd(arrayStates, ECatCommands.CMD_BRD, 0, 0x0130, 2, "cyclic cmd", _iNumerOfSlaves, iCycFrmOffset, iCycFrmOffset);
                AddCyclicCmd(cmd, frames);
                iCycFrmOffset += 2;
                
                // With DC: a 4-byte NOP at 0x0900 and an 8-byte ARMW at 0x910, addressed to the
                // first DC-enabled slave in list order or to 0 if none is found.
                if (_bDCEnable)
                {
                    cmd = FillCycleFrameCmd(arrayStates, ECatCommands.CMD_NOP, 0, 0x0900, 4, "cyclic cmd", iCycFrmOffset, iCycFrmOffset);
                    AddCyclicCmd(cmd, frames);
                    iCycFrmOffset += 4;

                    int iAutoIncAddr = 0;
                    for (int i = 0; i < _iNumerOfSlaves; ++i)
                    {
                        EthercatSlaveData slaveData = (EthercatSlaveData)_arrSlaveData[i];
                        if (slaveData.bDCEnable)
                        {
                            iAutoIncAddr = slaveData.iAutoIncAddr;

                            // A non-negative address is used as is; a negative one is turned into
                            // its 16-bit form, e.g. -2 becomes 0xFFFE.
                            if (iAutoIncAddr >= 0)
                            {
                                break;
                            }
                            else
                            {
                                iAutoIncAddr = 0x00010000 + iAutoIncAddr;
                            }
                            break;
                        }
                    }

                    cmd = FillCycleFrameCmd(arrayStates, ECatCommands.CMD_ARMW, iAutoIncAddr, 0x910, 8, "cyclic cmd", iCycFrmOffset, iCycFrmOffset);
                    AddCyclicCmd(cmd, frames);
                    iCycFrmOffset += 8;
                }

                #region mailbox synchronisation
                // Mailbox-state bits are read as one LRD of their byte count, e.g. 10 bits give 2
                // bytes, with Cnt set to the number of mailbox-state FMMUs; being the last command
                // it does not advance iCycFrmOffset.
                if (_iMailboxOffset > 0)
                {
                    cmd = FillCycleFrameCmd(arrayStates, ECatCommands.CMD_LRD, _uiImageMailboxStartAddress, (this._iMailboxOffset + 7) / 8, "cyclic cmd", _iNumberMailboxFMMUSlaves, iCycFrmOffset, iCycFrmOffset);
                    AddCyclicCmd(cmd, frames);
                }
                #endregion

                config.Cyclic[0].Frame = new EtherCATConfigConfigCyclicFrame[frames.Count];
                for (int i = 0; i < frames.Count; i++)
                {
                    config.Cyclic[0].Frame[i] = frames[i];
                }
            }

            //slaves
            int iIndex = 0;
            // Running indexes into the input and output variable arrays across all slaves.
            int iIndex2 = 0;

            // With separate regions, output variables and Send BitStart are shifted past the
            // inputs rounded up to a whole byte, e.g. 100 input bits give 104.
            int iAlignedInputBits = 0;
            if (_bSeparateMemoryRegions)
            {
                iAlignedInputBits = (_iInputOffset + 7) / 8 * 8;
            }
            
            for (int i = 0; i < this._iNumerOfSlaves; i++)
            {
                EthercatSlaveData slaveData = (EthercatSlaveData)_arrSlaveData[i];
                config.Slave[i] = new EtherCATConfigConfigSlave();

                EtherCATConfigConfigSlave slave = config.Slave[i];
                slave.Info = new EtherCATConfigConfigSlaveInfo();
                slave.Info.Name = slaveData.stName;
                slave.Info.VendorId = slaveData.iVendorID;
                slave.Info.ProductCode = slaveData.iProductCode;
                slave.Info.RevisionNo = slaveData.iRevisionNo;
                slave.Info.SerialNo = slaveData.iSerialNo;
                slave.Info.PhysAddr = slaveData.iPhysAddr;
                // Auto-increment address in its 16-bit form, as in the init commands.
                int iAutoIncAddr = slaveData.iAutoIncAddr;
                if (iAutoIncAddr < 0)
                {
                    iAutoIncAddr = 0x00010000 + iAutoIncAddr;
                }
                slave.Info.AutoIncAddr = iAutoIncAddr;
                slave.Info.Physics = PhysicsType.YY;

                if (slaveData.processdata != null)
                {
                    slave.ProcessData = slaveData.processdata;
                    // ProcessData is the same object held by slaveData, so the shift is applied to
                    // it once per export.
                    if (slaveData.processdata.Send != null)
                    {
                        slaveData.processdata.Send.BitStart += iAlignedInputBits;
                    }
                }
                if (slaveData.mailbox != null)
                {
                    slave.Mailbox = slaveData.mailbox;
                }
                // Variables go out in slave order, inputs and outputs each in their own array.
                if (slaveData.Inputs.Count > 0)
                {
                    for (int j = 0; j < slaveData.Inputs.Count; j++)
                    {
                        config.ProcessImage.Inputs.Variable[iIndex] = new VariableType();
                        config.ProcessImage.Inputs.Variable[iIndex].Name = slaveData.Inputs[j].stName;
                        config.ProcessImage.Inputs.Variable[iIndex].DataType = slaveData.Inputs[j].stDataType;
                        config.ProcessImage.Inputs.Variable[iIndex].BitOffs = slaveData.Inputs[j].iBitOffs + PROCESS_IMAGE_FIRST_BIT_OFFSET;
                        config.ProcessImage.Inputs.Variable[iIndex].BitSize = slaveData.Inputs[j].iBitSize;
                        iIndex++;
                    }
                }
                if (slaveData.Outputs.Count > 0)
                {
                    for (int j = 0; j < slaveData.Outputs.Count; j++)
                    {
                        config.ProcessImage.Outputs.Variable[iIndex2] = new VariableType();
                        config.ProcessImage.Outputs.Variable[iIndex2].Name = slaveData.Outputs[j].stName;
                        config.ProcessImage.Outputs.Variable[iIndex2].DataType = slaveData.Outputs[j].stDataType;
                        config.ProcessImage.Outputs.Variable[iIndex2].BitOffs = slaveData.Outputs[j].iBitOffs + iAlignedInputBits + PROCESS_IMAGE_FIRST_BIT_OFFSET;
                        config.ProcessImage.Outputs.Variable[iIndex2].BitSize = slaveData.Outputs[j].iBitSize;
                        iIndex2++;
                    }
                }
                if (slaveData.initcommands.Count > 0)
                {
                    slave.InitCmds = new ECatCmdType[slaveData.initcommands.Count];
                    for (int j = 0; j < slaveData.initcommands.Count; j++)
                    {
                        slave.InitCmds[j] = slaveData.initcommands[j];
                    }
                }

                // DC times in ns (parameters times 1000); only the first DC slave of the instance
                // gets ReferenceClock, a property Export hides in the XML.
                if (slaveData.bDCEnable)
                {
                    slave.DC = new EtherCATConfigConfigSlaveDC();

                    slave.DC.CycleTime0 = slaveData.iSync0CycleTime * 1000;
                    slave.DC.CycleTime1 = slaveData.iSync1CycleTime * 1000;
                    slave.DC.ShiftTime = slaveData.iSync0ShiftTime * 1000;
                    if (!_bReferenceClockSet)
                    {                     
                        _bReferenceClockSet = true;
                        slave.DC.ReferenceClock = true;
                    }                    
                }

                // Each slave after the first is linked through port B to the physical address of
                // the previous slave in list order.
                if (i > 0)
                {
                    EthercatSlaveData prevslaveData = (EthercatSlaveData)_arrSlaveData[i - 1];
                    slave.PreviousPort = new EtherCATConfigConfigSlavePreviousPort();
                    slave.PreviousPort.Port = EtherCATConfigConfigSlavePreviousPortPort.B;
                    slave.PreviousPort.Selected = "1";
                    slave.PreviousPort.PhysAddr = prevslaveData.iPhysAddr;
                    slave.PreviousPort.PhysAddrSpecified = true;
                }
            }
        }
        #endregion

        #region private void ConfigCC(bool bFillCyclicCmd, List<EtherCATConfigConfigCyclicFrame> frames, ref int iOffset, ref int iByteSize)
        
        /// <summary>
        /// Manual mode only: looks for an input FMMU (byAccess 1) of one slave whose global address
        /// and length equal an output FMMU (byAccess 2) of a later slave. With bFillCyclicCmd false
        /// each match only adds its length to iByteSize; with true it adds an LRW over that area at
        /// iOffset and advances iOffset by the length.
        /// </summary>
        private void ConfigCC(bool bFillCyclicCmd, List<EtherCATConfigConfigCyclicFrame> frames, ref int iOffset, ref int iByteSize)
        {
            if (!_bAutoConfig)
            {
                // configure continuity checker
                UInt32 uiLastReadAreaAdr = 0;

                for (int i = 0; i < _iNumerOfSlaves; i++)
                {
                    EthercatSlaveData pSlave = (EthercatSlaveData)_arrSlaveData[i];

                    // loop over all following slaves and check for same read address
                    for (int ii = i + 1; ii < _iNumerOfSlaves; ii++)
                    {
                        EthercatSlaveData pTempSlave = (EthercatSlaveData)_arrSlaveData[ii];

                        foreach (ETCStructMMUChannel pReadChannel in pSlave.liFMMUS)
                        {
                            foreach (ETCStructMMUChannel pTempReadChannel in pTempSlave.liFMMUS)
                            {
                                // uiLastReadAreaAdr keeps an area from being emitted again right
                                // after itself in the filling pass; it starts at 0, so an area at
                                // global address 0 does not match.
                                if ((pReadChannel.dwGlobStartAdr == pTempReadChannel.dwGlobStartAdr) &&
                                    (pReadChannel.uiLength == pTempReadChannel.uiLength) &&
                                    (pReadChannel.dwGlobStartAdr != uiLastReadAreaAdr) &&
                                    pReadChannel.byAccess == 1 &&
                                    pTempReadChannel.byAccess == 2)
                                {
                                    if (bFillCyclicCmd)
                                    {
                                        List<EtherCATConfigConfigCyclicFrameCmdState> aStates = new List<EtherCATConfigConfigCyclicFrameCmdState>();
                                        aStates.Add(EtherCATConfigConfigCyclicFrameCmdState.OP);
                                        aStates.Add(EtherCATConfigConfigCyclicFrameCmdState.SAFEOP);

                                        EtherCATConfigConfigCyclicFrameCmd pCmd;
                                        // The LRW reads and writes at the shared global address,
                                        // with the same byte offset used for input and output
                                        // data.
                                        pCmd = FillCycleFrameCmd(aStates, ECatCommands.CMD_LRW, pReadChannel.dwGlobStartAdr, (int)pReadChannel.uiLength, "cyclic cmd", iOffset, iOffset);
                                        AddCyclicCmd(pCmd, frames);

                                        // adjust read and process data offsets 
                                        iOffset += (int)pReadChannel.uiLength;
                                        uiLastReadAreaAdr = pReadChannel.dwGlobStartAdr;
                                    }
                                    else
                                    {
                                        // modify ByteSize for configuration
                                        iByteSize += (int)pReadChannel.uiLength;
                                    }
                                }
                            }
                        }
                    }
                }  
            }
        }
        #endregion
        #endregion

        #region public bool Export(string stFilePath, bool bCompressedFormat)
        /// <summary>
        /// Export EtherCAT configuration to xml file
        /// </summary>
        public bool Export(string stFilePath, bool bCompressedFormat)
        {
            // Writes the whole configuration to stFilePath, replacing an existing file. Returns
            // false after showing an error message when building or serializing throws.
            Stream streamToWrite = null;

            streamToWrite = new FileStream(stFilePath, FileMode.Create);
            if (streamToWrite != null)
            {
                // ISO-8859-1 encoding; bCompressedFormat false adds indentation.
                Encoding enc = Encoding.GetEncoding("ISO8859-1");

                XmlTextWriter xmlWriter = new XmlTextWriter(streamToWrite, enc);
                if (!bCompressedFormat) xmlWriter.Formatting = Formatting.Indented;
                // These members are kept out of the XML: the sync manager Enable flag,
                // BeforeSlave, the PDO Fixed, Mandatory and Virtual flags, ReferenceClock and the
                // Send and Recv BitLength.
                XmlAttributes xmlIgnoreAttributes = new XmlAttributes();
                xmlIgnoreAttributes.XmlIgnore = true;

                XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
                xmlOverrides.Add(typeof(SyncManagerSettings), "Enable", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(ECatCmdType), "BeforeSlave", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(PdoType), "Fixed", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(PdoType), "Mandatory", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(PdoType), "Virtual", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(EtherCATConfigConfigSlaveDC), "ReferenceClock", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(EtherCATConfigConfigSlaveProcessDataSend), "BitLength", xmlIgnoreAttributes);
                xmlOverrides.Add(typeof(EtherCATConfigConfigSlaveProcessDataRecv), "BitLength", xmlIgnoreAttributes);

                try
                {
                    XmlSerializer sr = new XmlSerializer(typeof(EtherCATConfig), xmlOverrides);

                    EtherCATConfig config = new EtherCATConfig();
                    config.Config = new EtherCATConfigConfig();

                    // Only the two running offsets are reset here; the slave list, slave count,
                    // mailbox counters and first-channel flags carry over between calls on one
                    // instance.
                    _iInputOffset = 0;
                    _iOutputOffset = 0;
                    // Order matters: master settings before the slaves, because slave processing
                    // reads the addressing mode, LRW flag and image addresses; slaves before the
                    // master export, because the master's mailbox states depend on them;
                    // ExportAllSlaves last. A null master makes GetAllSlaveSettings throw, which
                    // lands in the catch.
                    IDeviceObject master = GetMasterDevice();
                    GetMasterSettings(master);
                    GetAllSlaveSettings(master);
                    ExportMasterParameters(master, config.Config);
                    ExportAllSlaves(config.Config);

                    sr.Serialize(xmlWriter, config);
                }
                catch
                {
                    SystemInstances.Engine.MessageService.Error(Strings.ErrorExportingXML);
                    streamToWrite.Close();
                    return false;
                }

                streamToWrite.Close();
                return true;
            }
            return false;
        }
        #endregion
    }
}
