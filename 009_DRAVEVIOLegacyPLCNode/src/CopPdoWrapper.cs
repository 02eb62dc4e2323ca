/*
 * Builds the CANopen PDO configuration of a CAN manager device and exposes it through the
 * ICanEdsFile interface. It draws on two sources: XML custom items on the device's connectors, and
 * the channels of its child modules. The constructor parses PDO slots, module SDO settings and the
 * manager's own channels into four lists sorted by PDO type. It then loads the receive and
 * transmit PDOs already configured on the device into two PDOHelper instances. CreateCanModuleList
 * wraps each child device, assigns module channels and then the manager's own channels to PDO
 * slots through AddChannel, and ends with UpdateDependencies. That method rewrites the helpers'
 * PDO entries with COB-IDs and bit mappings, and prepends the SDO writes that set them up to
 * AdditionalSDOList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Globalization;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.EdsFiles;
using _3S.CoDeSys.DeviceEditorCANbus;

namespace DRAVEVIO.LegacyPLCNode
{
    //Wrapper for the CANopen manager.
    public class CopPdoWrapper : ICanEdsFile
    {        
        #region private consts
        
        /// <summary>
        /// CANopen transmission type values checked in UpdateDependencies; DEVICEPROFILE is also
        /// the type written for new PDOs and the upper limit GetHighLimit reports.
        /// </summary>
        const int ASYNCHRONTRANSMISSION = 0xFE;
        const int DEVICEPROFILE = 0xFF;

        #endregion
        //The device object holding the @ Can manager
        IDeviceObject _copDeviceObject;

        //Has to be a list - for example the ma400 C1 has a dummy can module, which in fact are
        //Target specific settings.
        CopModuleSDOSettingsList _copModuleSDOSettingsList = new CopModuleSDOSettingsList();

        //All Pdos from the @ CAN manager itself
        List<CopPdoEntry> _digInputPdoList = new List<CopPdoEntry>(2);
        /// <summary>
        /// Each list is filled in Initialize in configuration order, which is also the order in
        /// which AddChannel offers slots to a channel.
        /// </summary>
        List<CopPdoEntry> _digOutputPdoList = new List<CopPdoEntry>(2);
        List<CopPdoEntry> _analogInputPdoList = new List<CopPdoEntry>(4);
        List<CopPdoEntry> _analogOutputPdoList = new List<CopPdoEntry>(4);

        //List to search for suitable Pdos. Initially all channels of this list will
        //be busy. They will be added according to there min and max index after the modules are added.
        List<CanChannelWrapper> _copChannels = new List<CanChannelWrapper>();

        //Wrapper for device object modules.
        CanModuleWrapperList _canModuleList = new CanModuleWrapperList();

        //Parameters of the modules.
        List<SDOITEM> _moduleSdoItems = new List<SDOITEM>();

        //A list of currently configured (pdos) in the Pdomapping of the @Can manager
        PDOHelper _pdoReceiveHelper = null;
        /// <summary>
        /// Hold the PDO entries currently configured on the device, receive and transmit
        /// respectively; created in InitializePdoHelper and then searched, replaced or pruned by
        /// UpdateDependencies and the lookup methods.
        /// </summary>
        PDOHelper _pdoTransmitHelper = null;

        public CopPdoWrapper(IDeviceObject copDeviceObject)
        {
            _copDeviceObject = copDeviceObject;
            // Initialize must run first so the slot lists and channels exist; the helpers then
            // load the PDOs already configured on the same device.
            Initialize(_copDeviceObject);
            InitializePdoHelper(_copDeviceObject);
        }

        /// <summary>
        /// Delegates to the module SDO settings that Initialize read from cust:Module items.
        /// </summary>
        public int GetModuleSdoSettingsIndex(int nIndex)
        {
            return _copModuleSDOSettingsList.SDOIindex(nIndex);
        }

        public int GetModuleSdoSettingsBitSize(int nIndex)
        {
            return _copModuleSDOSettingsList.BitSize(nIndex);
        }

        void InitializePdoHelper(IDeviceObject copDevice)
        {
            // Repeated calls keep the existing helpers and their loaded PDOs; both are recreated
            // and reloaded only when one is missing.
            if (_pdoReceiveHelper != null && _pdoTransmitHelper != null)
                return;
            _pdoReceiveHelper = new PDOHelper(true, this);
            _pdoTransmitHelper = new PDOHelper(false, this);

            _pdoReceiveHelper.Device = copDevice;
            _pdoTransmitHelper.Device = copDevice;

            _pdoReceiveHelper.LoadPDOFromConfig();
            _pdoTransmitHelper.LoadPDOFromConfig();
        }

        /// <summary>
        /// Wraps the device so its channels can be tried against the PDO slots.
        /// </summary>
        public bool CanAddModule(IDeviceObject moduleToAdd)
        {
            CanModuleWrapper moduleWrapper = new CanModuleWrapper(moduleToAdd, this);

            return CanAddModule(moduleWrapper);
        }

        /// <summary>
        /// Same check for a module known only by its GUID.
        /// </summary>
        public bool CanAddModule(Guid moduleToAddGuid)
        {
            CanModuleWrapper moduleWrapper = new CanModuleWrapper(moduleToAddGuid, this);

            return CanAddModule(moduleWrapper);
        }

        /// <summary>
        /// Tries the channels from both GetChannels calls in turn and returns false at the first
        /// one AddChannel rejects; a module without channels gives true.
        /// </summary>
        bool CanAddModule(CanModuleWrapper moduleWrapper)
        {
            List<CanChannelWrapper> channelsToAdd = moduleWrapper.GetChannels(true);
            channelsToAdd.AddRange(moduleWrapper.GetChannels(false));

            foreach (CanChannelWrapper channel in channelsToAdd)
            {
                if (!AddChannel(channel))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Concatenates the four slot lists in digital-in, digital-out, analog-in, analog-out
        /// order.
        /// </summary>
        List<CopPdoEntry> GetAllPdosFromCop()
        {
            List<CopPdoEntry> coll = new List<CopPdoEntry>();
            coll.AddRange(_digInputPdoList);
            coll.AddRange(_digOutputPdoList);
            coll.AddRange(_analogInputPdoList);
            coll.AddRange(_analogOutputPdoList);
            return coll;
        }
        public bool RemoveModule(Guid moduleGuid)
        {
            bool bRemovalSucced = _canModuleList.RemoveModule(moduleGuid);

            // Mappings and SDO items are rebuilt only when the module list actually changed.
            if (bRemovalSucced)
                UpdateDependencies();

            return bRemovalSucced;
        }

        /// <summary>
        /// Derives a slot's COB-ID from its communication index and the manager's node ID. The slot
        /// number is the offset from 0x1400 (receive) or 0x1800 (transmit), moved into the high
        /// byte and added to function code 0x200 or 0x180. Example: PdoIndex 0x1801 gives
        /// 1*0x100+0x180 = 0x280, and node ID 5 gives COB-ID 0x285. The offset without the node ID
        /// is returned through nCurrentGlobalCopId.
        /// </summary>
        uint CalculateCobId(CopPdoEntry copPdoEntry, out uint nCurrentGlobalCopId)
        {
            uint nCobId = 0;
            uint nIndex;
            uint nFunctionCodePtrn;

            if (copPdoEntry.PdoClass == InputOutputsTypes.Receive)
            {
                nIndex = copPdoEntry.PdoIndex - 0x1400;
                nFunctionCodePtrn = 0x200;
            }
            else //copPdoEntry.PdoClass == InputOutputsTypes.Transmit
            {
                nIndex = copPdoEntry.PdoIndex - 0x1800;
                nFunctionCodePtrn = 0x180;
            }

            uint nOffset = nIndex * 0x100 + nFunctionCodePtrn;
            // Slots past the fourth get bit 31 set, which BuildPDOMapping treats as a disabled
            // PDO; e.g. 0x1804 gives 4*0x100+0x180 = 0x580, so 0x80000580.
            if (nIndex > 3)
                nOffset |= 0x80000000;

            var canDevice = CopDeviceObjet;
            // The first connector whose node ID parameter parses as an unsigned number decides; if
            // none parses, the COB-ID stays 0 while the offset is still returned.
            foreach (IConnector con in canDevice.Connectors)
            {
                IParameter param = con.HostParameterSet.GetParameter((long)CANConstants.CAN_DEVICE_NODEID);

                uint nNodeId;
                if (uint.TryParse(param.Value,out nNodeId))
                {
                    nCobId = nNodeId + nOffset;
                    break;
                }
            }
            
            nCurrentGlobalCopId = nOffset;
            return nCobId;

        }

        /// <summary>
        /// Brings the helpers' PDO entries in line with the slot assignments. Unused slots are
        /// removed from the configuration. New used slots get a fresh entry with a computed COB-ID
        /// and default transmission settings, and every used slot has its mapping rebuilt from its
        /// channels. Entries already configured keep their communication data and only get a new
        /// mapping.
        /// </summary>
        void UpdateDependencies()
        {
            //Mapping of local Pdos to @Can pdos.            
            ArrayList pdos = new ArrayList();
            // This order matters: the subindex counter below carries over between consecutive PDOs
            // that share a mapping index, so it decides the numbering.
            pdos.AddRange(_analogInputPdoList);
            pdos.AddRange(_analogOutputPdoList);
            pdos.AddRange(_digInputPdoList);
            pdos.AddRange(_digOutputPdoList);

            // Here nCurrentGlobalCopId tracks the previous channel's mapping index, not a COB-ID;
            // starting at 0 makes a first channel with a nonzero mapping index begin at subindex
            // 1.
            uint nCurrentGlobalCopId = 0;
            ushort usCurrentSubIndex = 1;

            for (int i = 0; i < pdos.Count; i++)
            {                
                CopPdoEntry copPdoEntry = pdos[i] as CopPdoEntry;
                PDOEntry currentPdoEntry = PDOEntryFromConfig(copPdoEntry);

                // Slots without assigned channels are dropped from the configuration if present
                // and produce no mapping.
                if (!copPdoEntry.InUse)
                {
                    if (currentPdoEntry != null)
                    {
                        DeletePDOEntryFromConfig(currentPdoEntry);
                    }
                    continue;
                }

                if (currentPdoEntry == null)
                {
                    currentPdoEntry = new PDOEntry();

                    currentPdoEntry.pdoType = copPdoEntry.PdoType;
                    currentPdoEntry.uiPDOIndex = copPdoEntry.PdoIndex;
                    
                    PDOData currentData = new PDOData();
                    currentPdoEntry.pdodata = currentData;

                    uint nGlobalCopId;
                    uint nCalculatedCobId = CalculateCobId(copPdoEntry, out nGlobalCopId);
                    // The generic COB-ID keeps the node ID symbolic, e.g. offset 0x280 gives
                    // "$NODEID+16#280", while uiCobID holds the resolved number.
                    currentPdoEntry.stGenericCobID = "$NODEID+16#" + nGlobalCopId.ToString("x");
                    
                    currentData.uiCobID = nCalculatedCobId;
                    // With this type set, the check below always grants transmit PDOs an event
                    // timer; receive PDOs get neither inhibit time nor event timer, so
                    // BuildPDOMapping writes no subindex 3 or 5 for them.
                    currentData.usTransmissionType = DEVICEPROFILE;

                    if (copPdoEntry.PdoClass.Equals(InputOutputsTypes.Transmit))
                    {
                        currentData.bPDOInhibitTimeAvailable = true;
                        if (currentData.usTransmissionType == ASYNCHRONTRANSMISSION || currentData.usTransmissionType == DEVICEPROFILE)
                            currentData.bPDOEventTimerAvailable = true;
                    }
                    else //copPdoEntry.PdoClass.Equals(InputOutputsTypes.Receive)
                    {
                        currentData.bPDOInhibitTimeAvailable = false;
                        currentData.bPDOEventTimerAvailable = false;
                    }                    
                }

                ushort usBitCount = 0;
                // The mapping is rebuilt from scratch on every call, for new and existing entries
                // alike.
                currentPdoEntry.pdomapping = new ArrayList();

                for (ushort j = 0; j < copPdoEntry.ChannelCount; j += 1)
                {
                    // Consecutive channels with the same mapping index count up, and a change
                    // restarts at 1. Example: PDO A with mapping index 0x6000 and three channels
                    // gets subindexes 1, 2, 3; a following PDO B with the same index continues at
                    // 4, 5.
                    if (nCurrentGlobalCopId != copPdoEntry.MappingIndex)
                        usCurrentSubIndex = 1;                    
                    else
                        usCurrentSubIndex += 1;                    

                    nCurrentGlobalCopId = copPdoEntry.MappingIndex;

                    CanChannelWrapper channel = copPdoEntry.GetChannel(j);
                    PDOMapping currentMapping = new PDOMapping();
                    currentMapping.uiIndex = copPdoEntry.MappingIndex;
                    currentMapping.uiLength = channel.BitSize;
                    currentMapping.stName = channel.Description;
                    currentMapping.usSubIndex = usCurrentSubIndex;
                    // Start bits accumulate within this PDO only, and the end bit is exclusive;
                    // e.g. channel sizes 1, 1, 8 give start/end 0/1, 1/2, 2/10.
                    currentMapping.usStartbit = usBitCount;
                    currentMapping.usEndbit = (ushort)(usBitCount + channel.BitSize);
                    currentPdoEntry.pdomapping.Add(currentMapping);
                    usBitCount += channel.BitSize;                    
                }

                // Read-only mappings make BuildPDOMapping skip the mapping-object writes and emit
                // only communication parameters.
                currentPdoEntry.bMappingReadOnly = true;
                currentPdoEntry.uiNumberOfPdoMapping = (uint)currentPdoEntry.pdomapping.Count;
                bool bReceivePdo = copPdoEntry.PdoClass == InputOutputsTypes.Receive;
                AddOrReplacePdo(currentPdoEntry, bReceivePdo);
                
            }

            // SDOs come from every entry in both helpers, including configured entries whose index
            // no slot covers, since only slots' own entries are pruned above.
            ArrayList pdoEntries = new ArrayList();
            pdoEntries.AddRange(_pdoReceiveHelper.GetPDOParamter);
            pdoEntries.AddRange(_pdoTransmitHelper.GetPDOParamter);

            // Inserted at the front so the PDO setup comes before the module SDO items gathered in
            // CreateCanModuleList.
            _moduleSdoItems.InsertRange(0, CreateSDOMappingParameters(pdoEntries));

            CanEdsFileHelper.Instance.UpdatePdoList(CopDeviceObjet);
        }


        /// <summary>
        /// A new device here affects CalculateCobId and the update call at the end of
        /// UpdateDependencies, but not the helpers, which keep the device set in
        /// InitializePdoHelper.
        /// </summary>
        public IDeviceObject CopDeviceObjet
        {
            get { return _copDeviceObject; }
            set { _copDeviceObject = value; }
        }

        public bool ContainsModule(Guid deviceObjectGuid)
        {
            return _canModuleList.ContainsModule(deviceObjectGuid);
        }

        /// <summary>
        /// Returns the live list, so callers see later rebuilds.
        /// </summary>
        public List<SDOITEM> AdditionalSDOList
        {
            get
            {
                return _moduleSdoItems;
            }
        }

        /// <summary>
        /// Throws on null; entries are handled in list order, each appending its own SDO sequence.
        /// </summary>
        List<SDOITEM> CreateSDOMappingParameters(ArrayList pdoParameters)
        {
            if (pdoParameters == null)
                throw new ArgumentNullException("pdoParameters == null");

            List<SDOITEM> sdoMappingParameter = new List<SDOITEM>();
            foreach (PDOEntry pdo in pdoParameters)
            {
                BuildPDOMapping(sdoMappingParameter, pdo);            
            }
            return sdoMappingParameter;
        }

        /// <summary>
        /// Appends the SDO writes that configure one PDO. First it disables the PDO through bit 31
        /// of the COB-ID. It then sets transmission type (subindex 2), inhibit time (3) and event
        /// timer (5) where available, and rewrites the mapping object if it is writable. Finally it
        /// writes the COB-ID again with bit 31 cleared to enable it. Throws if the target list is
        /// null.
        /// </summary>
        void BuildPDOMapping(List<SDOITEM> sdoMappingParameter, PDOEntry pdo)
        {
            if (sdoMappingParameter == null)
                throw new ArgumentNullException("sdoMappingParameters");

            _3S.CoDeSys.Core.LanguageModel.IConverterToIEC converterToIec = _3S.CoDeSys.Core.SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, _3S.CoDeSys.Core.LanguageModel.DisplayMode.Hexadecimal);
        
            SDOITEM sdoItem = new SDOITEM();

            //Disable Pdo
            sdoItem.bReadOnly = true;
            sdoItem.uiIndex = pdo.uiPDOIndex;
            sdoItem.usSubIndex = 1;
            sdoItem.uiSize = 32;
            sdoItem.sName = "Disable PDO";
            // Example: COB-ID 0x285 is written as 0x80000285 to switch the PDO off before it is
            // changed.
            sdoItem.sValue = converterToIec.GetInteger(pdo.pdodata.uiCobID | 0x80000000, _3S.CoDeSys.Core.LanguageModel.TypeClass.UDInt);
            sdoItem.uiLine = 0;
            sdoMappingParameter.Add(sdoItem);

            // A PDO whose stored COB-ID already has bit 31 set gets only the disable write and
            // stays off.
            if ((pdo.pdodata.uiCobID & 0x80000000) == 0)
            {
                sdoItem = new SDOITEM();

                sdoItem.bReadOnly = true;
                sdoItem.uiIndex = pdo.uiPDOIndex;
                sdoItem.usSubIndex = 2;
                sdoItem.uiSize = 8;
                sdoItem.sName = "Set transmission type";
                sdoItem.sValue = converterToIec.GetInteger(pdo.pdodata.usTransmissionType, _3S.CoDeSys.Core.LanguageModel.TypeClass.USInt);
                sdoItem.uiLine = 0;
                sdoMappingParameter.Add(sdoItem);

                if (pdo.pdodata.bPDOInhibitTimeAvailable)
                {
                    sdoItem = new SDOITEM();
                    sdoItem.bReadOnly = true;
                    sdoItem.uiIndex = pdo.uiPDOIndex;
                    sdoItem.usSubIndex = 3;
                    sdoItem.uiSize = 16;
                    sdoItem.sName = "Set inhibit time";
                    sdoItem.sValue = converterToIec.GetInteger(pdo.pdodata.uiInhibitTime, _3S.CoDeSys.Core.LanguageModel.TypeClass.UInt);
                    sdoItem.uiLine = 0;
                    sdoMappingParameter.Add(sdoItem);
                }

                if (pdo.pdodata.bPDOEventTimerAvailable)
                {
                    sdoItem = new SDOITEM();
                    sdoItem.bReadOnly = true;
                    sdoItem.uiIndex = pdo.uiPDOIndex;
                    sdoItem.usSubIndex = 5;
                    sdoItem.uiSize = 16;
                    sdoItem.sName = "Set event time";
                    sdoItem.sValue = converterToIec.GetInteger(pdo.pdodata.uiEventTimer, _3S.CoDeSys.Core.LanguageModel.TypeClass.UInt);
                    sdoItem.uiLine = 0;
                    sdoMappingParameter.Add(sdoItem);
                }

                if (!pdo.bMappingReadOnly)
                {
                    sdoItem = new SDOITEM();
                    sdoItem.bReadOnly = true;
                    // The mapping object lies 0x200 above the communication object, e.g. 0x1400 to
                    // 0x1600 and 0x1801 to 0x1A01. Its count is zeroed first, then the entries are
                    // written, then the count is set.
                    sdoItem.uiIndex = pdo.uiPDOIndex + 0x200;
                    sdoItem.usSubIndex = 0;
                    sdoItem.uiSize = 8;
                    sdoItem.sName = "Clear pdo mapping";
                    sdoItem.sValue = "16#0";
                    sdoItem.uiLine = 0;
                    sdoMappingParameter.Add(sdoItem);                    
                    
                    for (int i = 0; i < pdo.uiNumberOfPdoMapping; i++)
                    {
                        PDOMapping mapping = (PDOMapping)pdo.pdomapping[i];
                        sdoItem = new SDOITEM();
                        sdoItem.bReadOnly = true;
                        sdoItem.uiIndex = pdo.uiPDOIndex + 0x200;
                        sdoItem.usSubIndex = (ushort)(i + 1);
                        sdoItem.uiSize = 32;
                        sdoItem.uiLine = 0;
                        sdoItem.sName = "Set Mapping";
                        // Entry layout: object index in the top 16 bits, subindex in bits 8 to 15,
                        // bit length in the low byte; e.g. index 0x6000, subindex 1, 8 bits gives
                        // 0x60000108.
                        ulong nTemp = (mapping.uiIndex & 0xFFFF) << 16;
                        nTemp |= (ulong)(mapping.usSubIndex & 0xFF) << 8;
                        nTemp |= (mapping.uiLength & 0xFF);
                        sdoItem.sValue = converterToIec.GetInteger(nTemp, _3S.CoDeSys.Core.LanguageModel.TypeClass.UDInt);
                        sdoMappingParameter.Add(sdoItem);
                    }

                    sdoItem = new SDOITEM();
                    sdoItem.bReadOnly = true;
                    sdoItem.uiIndex = pdo.uiPDOIndex + 0x200;
                    sdoItem.usSubIndex = 0;
                    sdoItem.uiSize = 8;
                    sdoItem.sName = "Set number of pdos";
                    sdoItem.sValue = converterToIec.GetInteger(pdo.uiNumberOfPdoMapping, _3S.CoDeSys.Core.LanguageModel.TypeClass.USInt);
                    sdoItem.uiLine = 0;
                    sdoMappingParameter.Add(sdoItem);
                }

                sdoItem = new SDOITEM();
                sdoItem.bReadOnly = true;
                sdoItem.uiIndex = pdo.uiPDOIndex;
                sdoItem.usSubIndex = 1;
                sdoItem.uiSize = 32;
                sdoItem.sName = "Set and enable COB-ID";
                // Clearing bit 31 enables the PDO under its COB-ID.
                sdoItem.sValue = converterToIec.GetInteger(pdo.pdodata.uiCobID & 0x7FFFFFFF, _3S.CoDeSys.Core.LanguageModel.TypeClass.UDInt);
                sdoItem.uiLine = 0;
                sdoMappingParameter.Add(sdoItem);
            }
        }

        /// <summary>
        /// Rebuilds modules and slot assignments for the manager with this GUID in the primary
        /// project, replacing _copDeviceObject. Throws if the GUID is not a device object or no
        /// device is found. Returns false when the meta object or IObjectManager2 is unavailable,
        /// or when a channel finds no slot; UpdateDependencies then does not run.
        /// </summary>
        public bool CreateCanModuleList(Guid copObjectGuid)
        {
            int nProject = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (!CanEdsFileHelper.IsDeviceObject(nProject, copObjectGuid))
                throw new ArgumentException("copDeviceObjectGuid");

            _copDeviceObject = CanEdsFileHelper.GetCopDevice(copObjectGuid, nProject);

            if (_copDeviceObject == null)
                throw new ArgumentNullException("device");

            if (_copDeviceObject.MetaObject == null)
                return false;

            Guid[] sa = _copDeviceObject.MetaObject.SubObjectGuids;

            IObjectManager2 objMgr2 = SystemInstances.ObjectMgr as IObjectManager2;
            if (objMgr2 == null)
                return false;

            // Cleared before refilling so repeated calls do not accumulate module SDOs or
            // wrappers.
            _moduleSdoItems.Clear();
            _canModuleList.Clear();
            foreach (Guid gModule in sa)
            {
                IMetaObjectStub stub = objMgr2.GetMetaObjectStub(nProject, gModule);
                // Only subobjects that are device objects become modules; others are skipped.
                if (typeof(IDeviceObject).IsAssignableFrom(stub.ObjectType))
                {
                    CanModuleWrapper moduleWrapper = new CanModuleWrapper(gModule, this);
                    _canModuleList.Add(moduleWrapper);
                }
            }

            // Empties every slot so assignment starts over for the current module set.
            ResetChannels();

            //Pass one: Fill the busy pdo channels.
            foreach (CanModuleWrapper module in _canModuleList)
            {                
                //Additional sdo items
                _moduleSdoItems.AddRange(module.AdditionalSdoItems);

                // Module channels are placed before the manager's own channels, so they get first
                // pick of the slots.
                List<CanChannelWrapper> busyChannels = module.GetChannels(true);
                busyChannels.AddRange(module.GetChannels(false));
                foreach( CanChannelWrapper busyChannel in busyChannels)
                {
                    CanChannelWrapper copyChannel = busyChannel;
                    if (!AddChannel(copyChannel))
                        return false;
                }
            }

            //Pass two: Fill the free pdo channels
            foreach (CanChannelWrapper channel in _copChannels)
            {
                // The manager's own channels from Initialize then fill whatever slots remain.
                CanChannelWrapper copyChannel = channel;
                if (!AddChannel(copyChannel))
                    return false;
            }


            // Reached only when every channel was placed.
            UpdateDependencies();
            return true;
        }

        /// <summary>
        /// Clears the channel assignments of every slot in all four lists.
        /// </summary>
        void ResetChannels()
        {
            List<CopPdoEntry> coll = new List<CopPdoEntry>();
            coll.AddRange(_analogInputPdoList);
            coll.AddRange(_analogOutputPdoList);
            coll.AddRange(_digInputPdoList);
            coll.AddRange(_digOutputPdoList);

            foreach (CopPdoEntry pdoEntry in coll)
                pdoEntry.ResetChannels();

        }
        public PDOHelper ReceiveHelper
        {
            get { return _pdoReceiveHelper; }
        }

        public PDOHelper TransmitHelper
        {
            get { return _pdoTransmitHelper; }
        }

        /// <summary>
        /// Removes the entry from the receive helper if it holds it, otherwise from the transmit
        /// helper; an entry in neither is ignored. Throws if either helper is missing.
        /// </summary>
        void DeletePDOEntryFromConfig(PDOEntry pdoEntry)
        {
            if (_pdoReceiveHelper == null || _pdoTransmitHelper == null)
                throw new ArgumentException("_pdoReceiveHelper == null");            
            
            if (_pdoReceiveHelper.GetPDOParamter.Contains(pdoEntry))
                _pdoReceiveHelper.GetPDOParamter.Remove(pdoEntry);
            else  if (_pdoTransmitHelper.GetPDOParamter.Contains(pdoEntry))
                _pdoTransmitHelper.GetPDOParamter.Remove(pdoEntry);
        }
        /// <summary>
        /// Finds the configured entry whose PDO index equals the slot's, searching only the helper
        /// for the slot's class; returns the first match or null.
        /// </summary>
        PDOEntry PDOEntryFromConfig(CopPdoEntry pdoEntry)
        {
            if (_pdoReceiveHelper == null || _pdoTransmitHelper == null)
                throw new ArgumentException("_pdoReceiveHelper == null");            
            
            if (_pdoTransmitHelper == null)
                throw new ArgumentException("_pdoTransmitHelper == null");

            PDOEntry currentPdo;

            if (pdoEntry.PdoClass.Equals(InputOutputsTypes.Receive))
            {
                foreach (object entry in _pdoReceiveHelper.GetPDOParamter)
                {
                    currentPdo = (PDOEntry)entry;
                    if (pdoEntry.PdoIndex == currentPdo.uiPDOIndex)
                    {
                        return currentPdo;
                    }
                }
            }
            else
            {
                foreach (object entry in _pdoTransmitHelper.GetPDOParamter)
                {
                    currentPdo = (PDOEntry)entry;
                    if (pdoEntry.PdoIndex == currentPdo.uiPDOIndex)
                    {
                        return currentPdo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sends the entry to the transmit or receive helper according to bReceivePdo; throws on
        /// null.
        /// </summary>
        internal void AddOrReplacePdo(PDOEntry pdo, bool bReceivePdo)
        {
            if (pdo == null)
                throw new ArgumentNullException("pdo == null");

            if (!bReceivePdo)
            {
                _pdoTransmitHelper.AddOrReplacePDO(pdo);
            }
            else
            {
                _pdoReceiveHelper.AddOrReplacePDO(pdo);
            }
        }

        /// <summary>
        /// Reads the manager's configuration from custom items on every connector. cust:TxPDO and
        /// cust:RxPDO define PDO slots, and cust:Module gives an SDO index and bit length.
        /// cust:Input and cust:Output define the manager's own channels. Connectors without custom
        /// items and items with other names are skipped.
        /// </summary>
        void Initialize(IDeviceObject deviceObject)
        {
            if (deviceObject == null)
                throw new ArgumentNullException("devObject");

            foreach (IConnector iCon in deviceObject.Connectors)
            {
                ICustomItemList icustItemList = iCon.CustomItems;
                if (icustItemList == null)
                    continue;

                //Fill the current pdo dependency list.
                foreach (ICustomItem icustItem in icustItemList)
                {
                    //Read given can objects
                    if (icustItem.Name.Equals("cust:TxPDO") || icustItem.Name.Equals("cust:RxPDO"))
                    {
                        string stDataString = icustItem.Data.Substring(icustItem.Data.IndexOf('>') + 1, icustItem.Data.LastIndexOf('<') - icustItem.Data.IndexOf('>') - 1);
                        // Attributes are read from the item's first XML node; external resource
                        // resolution is switched off.
                        XmlTextReader _Reader = new XmlTextReader(new StringReader(icustItem.Data));
                        _Reader.XmlResolver = null;
                                                
                        _Reader.Read();
                        int nID;
                        // A missing or non-numeric ID becomes -1; PDO_Index and Mapping_Index go
                        // through ParseIndex, which throws if either attribute is missing.
                        if (!int.TryParse(_Reader.GetAttribute("ID"), out nID))
                            nID = -1;
                            
                        string stType = _Reader.GetAttribute("Type");
                        UInt32 nPDOIndex = ParseIndex(_Reader.GetAttribute("PDO_Index"));
                        UInt32 nMappingIndex = ParseIndex(_Reader.GetAttribute("Mapping_Index"));                        

                        // The next node decides whether a Description follows; its text is the
                        // default comment, replaced by the string table entry named in its name
                        // attribute when that resolves.
                        _Reader.Read();
                        string stComment = string.Empty; 
                        
                        if (_Reader.LocalName == "Description")
                        {
                            string stIdentifier = _Reader.GetAttribute("name");
                            _Reader.Read();
                            //description can have a name, a value pair.
                            stComment = _Reader.Value;

                            string stReplacementstrComment;
                            // GetCorrespondingString throws if the name attribute is missing or
                            // empty, and the cast throws if the device does not implement
                            // IDeviceObject6.
                            if (WrapperHelper.GetCorrespondingString((IDeviceObject6)(object)deviceObject, stIdentifier, stComment, out stReplacementstrComment))
                                stComment = stReplacementstrComment;
                        }

                        // TxPDO items become transmit slots, RxPDO items receive slots.
                        InputOutputsTypes iType = icustItem.Name.Equals("cust:TxPDO") ? InputOutputsTypes.Transmit : InputOutputsTypes.Receive;

                        CopPdoEntry pdoEntry = new CopPdoEntry(nID, stType, nPDOIndex, nMappingIndex, iType, stComment);

                        // Slots whose type is none of the four kinds are not stored.
                        if (pdoEntry.PdoType == PdoTypes.AnaInputs)
                            _analogInputPdoList.Add(pdoEntry);
                        else if (pdoEntry.PdoType == PdoTypes.AnaOutputs)
                            _analogOutputPdoList.Add(pdoEntry);
                        else if (pdoEntry.PdoType == PdoTypes.DigInputs)
                            _digInputPdoList.Add(pdoEntry);
                        else if (pdoEntry.PdoType == PdoTypes.DigOutputs)
                            _digOutputPdoList.Add(pdoEntry);
                    }
                    //Read given modules
                    else if (icustItem.Name.Equals("cust:Module"))
                    {
                        XmlTextReader _Reader = new XmlTextReader(new StringReader(icustItem.Data));
                        _Reader.XmlResolver = null;
                        _Reader.Read();

                        string stModuleId = _Reader.GetAttribute("ID");
                        string stIndex = _Reader.GetAttribute("SDO_Index");
                        string stBitLength = _Reader.GetAttribute("BitLength");
                        
                        int nModuleId;
                        if (!int.TryParse(stModuleId, out nModuleId))
                            nModuleId = -1;

                        // An unparsable ID or BitLength becomes -1 and an unparsable SDO_Index 0;
                        // a missing SDO_Index throws in ParseIndex.
                        int nIndex = (int)ParseIndex(stIndex);

                        int nBitLength;
                        if (!int.TryParse(stBitLength, out nBitLength))
                            nBitLength = -1;

                        _copModuleSDOSettingsList.Add(nModuleId, nIndex, nBitLength);
                    }
                    //Read given can channels
                    else if (icustItem.Name.Equals("cust:Input") || icustItem.Name.Equals("cust:Output"))
                    {
                        // The part after the colon, Input or Output, picks the channel's class.
                        string stIdentifier = icustItem.Name.Split(':')[1];

                        XmlTextReader _Reader = new XmlTextReader(new StringReader(icustItem.Data));
                        _Reader.XmlResolver = null;
                                                
                        _Reader.Read();
                        
                        string stType = _Reader.GetAttribute("Type");

                        int nID;
                        if (!int.TryParse(_Reader.GetAttribute("ID"), out nID))
                            nID = -1;
                        
                        _Reader.Read();
                        string stComment = string.Empty;

                        if (_Reader.LocalName == "Description")
                        {
                            string stResStrIdentifier = _Reader.GetAttribute("name");
                            _Reader.Read();
                            stComment = _Reader.Value;

                            string stReplacementstrComment;
                            if (WrapperHelper.GetCorrespondingString((IDeviceObject6)(object)deviceObject, stResStrIdentifier, stComment, out stReplacementstrComment))
                                stComment = stReplacementstrComment;
                        }

                        InputOutputsTypes iType;
                        // Input items become Transmit channels and Output items Receive channels,
                        // matching the PDO classes AddChannel looks them up by type in.
                        if (stIdentifier == "Input")
                        {
                            iType = InputOutputsTypes.Transmit;
                            _copChannels.Add(new CanChannelWrapper(stComment, nID, stType, iType));
                        }
                        else
                        {
                            iType = InputOutputsTypes.Receive;
                            _copChannels.Add(new CanChannelWrapper(stComment, nID, stType, iType));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses text with a 16# or 0x prefix, in any case, as hexadecimal and anything else as
        /// decimal. For example, "16#1800" and "0x1800" give 6144 and so does "6144". Unparsable
        /// text gives 0 and null throws.
        /// </summary>
        UInt32 ParseIndex(string stIndex)
        {
            if (stIndex == null)
                throw new ArgumentNullException("stIndex");

            stIndex = stIndex.ToLower();
            bool IsHex;
            if (stIndex.StartsWith("16#"))
            {
                stIndex = stIndex.Replace("16#", "");
                IsHex = true;
            }
            else if (stIndex.StartsWith("0x"))
            {
                stIndex = stIndex.Replace("0x", "");
                IsHex = true;
            }
            else
            {
                IsHex = false;

            }

            UInt32 result;
            if (IsHex)
            {
                if (!UInt32.TryParse(stIndex, NumberStyles.HexNumber, null, out result))
                    result = 0;
            }
            else
            {
                if (!UInt32.TryParse(stIndex, out result))
                    result = 0;
            }

            return result;
        }
        
        /// <summary>
        /// Returns the live list for the type, or null for any other type.
        /// </summary>
        List<CopPdoEntry> GetSuitablePdoList( PdoTypes type)
        {
            if (type == PdoTypes.AnaInputs)
                return _analogInputPdoList;
            else if (type == PdoTypes.AnaOutputs)
                return _analogOutputPdoList;
            else if (type == PdoTypes.DigInputs)
                return _digInputPdoList;
            else if (type == PdoTypes.DigOutputs)
                return _digOutputPdoList;
            else
                return null;
        }

        /// <summary>
        /// Puts the channel into the first slot of the matching list that accepts it, in list
        /// order, and reports whether any did.
        /// </summary>
        internal bool AddChannel(CanChannelWrapper channel)
        {
            bool bSucced = false;
            foreach (CopPdoEntry currentPdoEntry in GetSuitablePdoList(channel.PdoType))
            {
                //Channels with an id of 100 or above may only go to the pdos 16#1806 and 16#1807.
                if (channel.Id >= 100)
                {
                    if (currentPdoEntry.PdoIndex != 0x1806 && currentPdoEntry.PdoIndex != 0x1807)
                        continue;                    
                }

                if (!currentPdoEntry.PdoType.Equals(channel.PdoType))
                    continue;
                                
                if (currentPdoEntry.AddChannels(channel))
                {
                    bSucced = true;
                    break;
                }
            }
            return bSucced;
        }


        /// <summary>
        /// Finds a slot by communication index across all four lists; first match or null.
        /// </summary>
        CopPdoEntry GetPdoEntry(int nPdoIndex)
        {
            ArrayList coll = new ArrayList(_digInputPdoList);
            coll.AddRange(_digOutputPdoList);
            coll.AddRange(_analogInputPdoList);
            coll.AddRange(_analogOutputPdoList);
            foreach ( CopPdoEntry entry in coll)
            {
                if (entry.PdoIndex == nPdoIndex)
                {
                    return entry;
                }
            }
            return null;
        }

        /// <summary>
        /// True when a configured entry exists for the slot's index in the helper of its class;
        /// throws on null.
        /// </summary>
        internal bool ConfigContainsPdo(CopPdoEntry copPdoEntry)
        {
            if (copPdoEntry == null)
                throw new ArgumentNullException("copPdoEntry");

            return (PDOEntryFromConfig(copPdoEntry) != null);
        }
        internal bool CanInsertModule(IDeviceObject moduleToInsert, string stModuleName)
        {
            return true;
        }

        #region ICanEdsFile Members

        public void CanEdsFile(Stream stream, string stFilePath)
        {
            return;
        }

        public bool HasModules
        {
            get { return true; }
        }

        public System.Collections.Hashtable Modules
        {
            get { return new System.Collections.Hashtable(); }
        }

        public int NbrSupportedObjects
        {
            get { return 0; }
        }

        /// <summary>
        /// Reports subindex 0 of mapping objects 0x1600–0x1605 and 0x1A00–0x1A07 as read-write and
        /// every other entry as read-only.
        /// </summary>
        public int GetAccessType(int nIndex, int nSubIndex)
        {
            AccessType accType;
            if (nSubIndex == 0)
            {
                if (nIndex <= 0x1605 && nIndex >= 0x1600)
                    accType = AccessType.ReadWrite;
                else if ((nIndex <= 0x1A07 && nIndex >= 0x1A00))
                    accType = AccessType.ReadWrite;
                else
                    accType = AccessType.ReadOnly;
            }
            else
                accType = AccessType.ReadOnly;

            return (int)accType;
        }

        public string GetAccessTypeString(int nIndex, int nSubIndex)
        {
            return string.Empty;
        }

        public int GetBase(ref string str)
        {
            return 0;
        }

        /// <summary>
        /// Uses the CAN type of the slot with this index; the subindex is ignored.
        /// </summary>
        public int GetDataType(int nIndex, int nSubIndex)
        {
            CopPdoEntry pdo = GetPdoEntry(nIndex);

            return pdo != null ? (int)pdo.GetCanType() : 21;
        }

        public int GetDataTypeIndex(int nIndex, int nSubIndex)
        {
            return 0;
        }

        public string GetDefaultValue(int nIndex, int nSubIndex)
        {
            return string.Empty;
        }

        /// <summary>
        /// Subindex 2 of any 0x14xx or 0x18xx object is limited to DEVICEPROFILE; for 0x1803,
        /// 0x1803 &amp; 0xFF00 is 0x1800. Every other entry reports 0.
        /// </summary>
        public int GetHighLimit(int nIndex, int nSubIndex)
        {
            if (nSubIndex == 2 && ((nIndex & 0xFF00) == 0x1400 || (nIndex & 0xFF00) == 0x1800))
                return DEVICEPROFILE;
            else
                return 0;
        }

        public int GetLowLimit(int nIndex, int nSubIndex)
        {
            return 0;
        }

        /// <summary>
        /// Counts all receive entries the helper holds, including ones loaded from the
        /// configuration.
        /// </summary>
        public UInt32 GetNrOfRXPDO()
        {
            uint nCount = (uint)_pdoReceiveHelper.GetPDOParamter.Count;

            return nCount;
        }

        public int GetNrOfSupportedModules()
        {
            return 0;
        }

        public int GetNrOfSupportedObjects(int iSubModule)
        {
            return 0;
        }

        public UInt32 GetNrOfTXPDO()
        {
            uint nCount = (uint)_pdoTransmitHelper.GetPDOParamter.Count;
            return nCount;
        }

        public UInt32 GetObjectIndexInRange(int nLowerBound, int nUpperBound, int iNum)
        {
            return 0;
        }

        public int GetObjectIndexModule(int iSubModule, int iEntry)
        {
            return 0;
        }

        public int GetObjectModuleCount(int iSubModule, int iIndex, out bool bDataInBit)
        {
            bDataInBit = false;
            return 0;
        }

        public int GetParameterIntValue(int nIndex, int nSubIndex)
        {
            return 0;
        }

        /// <summary>
        /// Looks up the slot by index and returns its description; the subindex is ignored.
        /// </summary>
        public string GetParameterName(int nIndex, int nSubIndex)
        {            
            CopPdoEntry pdo = GetPdoEntry(nIndex);

            return pdo != null ? pdo.Description : "Invalid Pdo";
        }

        public bool GetPDOMapping(int nIndex, int nSubIndex)
        {
            return true;
        }

        public string GetProductName()
        {
            return string.Empty;
        }

        public string GetProductNameOfModule(int modulnr)
        {
            return string.Empty;
        }

        public int GetSubNumber(int nIndex, bool bAllowGaps)
        {
            return 0;
        }

        public string GetValue(int nIndex, int nSubIndex)
        {
            return string.Empty;
        }

        public bool HasObject(int nIndex, int nSubIndex)
        {
            return true;
        }

        public int ReadIntValue(int nIndex, int nSubIndex, string pszDefault)
        {
            return 0;
        }
        #endregion
    }
}
