/*
 * Builds the CANopen SDO lists for a device and writes them to, and reads them back from, the host
 * parameter set of the device's first connector. Loading fills three lists. The user SDOs come
 * from the numbered SDO addresses. The general items come from the sync, node guarding, emergency
 * and heartbeat settings, and the sync values are taken from the parent device. The mapping items
 * are PDO configuration steps. Saving writes the general items first, then the mapping items, then
 * the user SDOs, all to consecutive addresses from the SDO start address, and stores the count.
 * User jump lines are shifted on save by the number of entries in front of them and shifted back
 * on load.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Commands;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Helper for CANopen manager
    /// </summary>
    public class CANHelper
    {
        /// <summary>
        /// The device object
        /// </summary>
        private IDeviceObject _device;

        /// <summary>
        /// Initializes a new instance of the <see cref="CANHelper"/> class.
        /// </summary>
        /// <param name="device">current device</param>
        /// <param name="parent">parent instance.</param>
        /// <param name="bLoadSDOConfig"><c>true</c> if loading SDO otherwise <c>false</c></param>
        public CANHelper(IDeviceObject device, IDeviceObject parent, bool bLoadSDOConfig)
        {
            // Init is given the parent here, so every later read and write uses the parent's
            // connectors and parameter set.
            Init(parent, bLoadSDOConfig, false);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="CANHelper"/> class
        /// to parse all settings from the current device object
        /// </summary>
        /// <param name="device">The device.</param>
        public CANHelper(IDeviceObject device)
        {
            // Loads everything: user SDOs without read-only entries and without the consistency
            // scan, then the general items, then the mapping items.
            Init(device, true, false);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CANHelper"/> class.
        /// </summary>
        /// <param name="device">current device</param>
        /// <param name="canEdsFile">indicates that an alternative RX and TX PDO size number is given</param>
        /// <param name="bLoadSDOConfig">if set to <c>true</c> [b load SDO config].</param>
        public CANHelper(IDeviceObject device, CopPdoWrapper canEdsFile, bool bLoadSDOConfig)
        {
            // This is the only constructor that sets the wrapper, and it must be set before Init
            // because CreateMappingParams returns at once without it.
            _helper = canEdsFile;
            Init(device, bLoadSDOConfig, false);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CANHelper"/> class.
        /// </summary>
        /// <param name="device">current device</param>
        /// <param name="bLoadSDOConfig">if set to <c>true</c> [b load SDO config].</param>
        /// <param name="bReadall">read all SDO even if readonly</param>
        public CANHelper(IDeviceObject device, bool bLoadSDOConfig, bool bReadall)
        {
            // bReadall also decides whether the jump-line correction in LoadSDOFromConfig is
            // applied, because that correction is only tracked when read-only entries are skipped.
            Init(device, bLoadSDOConfig, bReadall);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CANHelper"/> class
        /// to parse all settings from the current device object.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="bLoadSDOConfig">if set to <c>true</c> [b load SDO config].</param>
        /// <param name="bReadall">read all SDO even if readonly</param>
        /// <param name="bCheckConsistence">check for existing SDO in config if NumberOfSdo is equal to zero</param>
        public CANHelper(IDeviceObject device, bool bLoadSDOConfig, bool bReadall, bool bCheckConsistence)
        {
            // bCheckConsistence lets LoadSDOFromConfig trust the parameters it actually finds when
            // they outnumber the stored count.
            Init(device, bLoadSDOConfig, bReadall, bCheckConsistence);
        }

        /// <summary>
        /// Same as the four-argument Init with the consistency scan turned off.
        /// </summary>
        public void Init(IDeviceObject device, bool bLoadSDOConfig, bool bReadall)
        {
            Init(device, bLoadSDOConfig, bReadall, false);
        }

        /// <summary>
        /// Can be called again on an existing instance to point it at another device and reload the
        /// lists.
        /// </summary>
        public void Init(IDeviceObject device, bool bLoadSDOConfig, bool bReadall, bool bCheckConsistence)
        {
            // The device has to be stored before any loading, because every helper method reads
            // its connectors and meta object through this field.
            _device = device;

            // When loading is off, only the device is stored and all three lists stay as they
            // were, which is empty on a new instance.
            if (bLoadSDOConfig)
            {
                // User SDOs are loaded before the general and mapping items are built, but the
                // three lists do not depend on each other at this point; they are only combined on
                // save.
                LoadSDOFromConfig(bReadall, bCheckConsistence);
                CreateGeneralParams();
                CreateMappingParams();
            }
        }

        /// <summary>
        /// Releases unmanaged and managed resources
        /// </summary>
        public void Dispose()
        {
            // Only empties the three lists; the device reference and the wrapper stay set.
            _sdoList.Clear();
            _pdoList.Clear();
            _generalList.Clear();
        }

        /// <summary>
        /// The _sdo list
        /// </summary>
        private ArrayList _sdoList = new ArrayList();

        /// <summary>
        /// Gets the SDO list.
        /// </summary>
        /// <value>The SDO list.</value>
        public ArrayList GetSDOList
        {
            // Returns the live list, not a copy, so entries a caller adds or changes here are what
            // SaveSDOToConfig later writes.
            get { return _sdoList; }
        }

        /// <summary>
        /// The _pdo list
        /// </summary>
        private ArrayList _pdoList = new ArrayList();
        /// <summary>
        /// The _general list
        /// </summary>
        private ArrayList _generalList = new ArrayList();

        /// <summary>
        /// The allow receive PDOs
        /// </summary>
        private bool _bReceivePDO = false;

        /// <summary>
        /// The automatic configuration flag
        /// </summary>
        private bool _bAutoconfig;

        /// <summary>
        /// The _typehashtable
        /// </summary>
        Hashtable _typehashtable;
        /// <summary>
        /// The _pdohashtable
        /// </summary>
        private Hashtable _pdohashtable;
        /// <summary>
        /// The helper
        /// </summary>
        private CopPdoWrapper _helper = null;

        /// <summary>
        /// Loads the SDO from config.
        /// </summary>
        public void LoadSDOFromConfig()
        {
            // Skips read-only SDOs and uses only the stored count, so parameters beyond that count
            // are ignored.
            LoadSDOFromConfig(false, false);
        }

        /// <summary>
        /// Loads the SDO from config.
        /// </summary>
        /// <param name="bReadAll">read all SDO even if readonly</param>
        /// <param name="bCheckConsistency">check for existing SDO in config if NumberOfSdo is equal to zero</param>
        public void LoadSDOFromConfig(bool bReadAll, bool bCheckConsistency)
        {
            // Only the first connector is read; its host parameter set holds the count and the
            // numbered SDO parameters.
            IConnector pCan = _device.Connectors[0];
            if (pCan == null)
                return;
            TypeClass type = default(TypeClass);
            object front = null;
            SDOITEM item;
            IParameterSet parameterset = pCan.HostParameterSet;

            IParameter param;
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            int iLine;


            int iNumberOfSdo = 0;

            // The list is rebuilt from scratch on each call, so earlier in-memory edits that were
            // not saved are lost.
            _sdoList.Clear();

            //read actual number of sdos
            if (parameterset.Contains(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS))
            {
                // A missing or unparsable count leaves the count at zero, and then nothing is read
                // unless the consistency scan finds parameters.
                param = parameterset.GetParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS);
                if (!string.IsNullOrEmpty(param.Value))
                {
                    int.TryParse(param.Value, out iNumberOfSdo);
                }
            }
            //check if an sdo is present after the address start
            if (bCheckConsistency)
            {
                // Counts the unbroken run of existing addresses from the start address. For
                // example, parameters at start+0 to start+6 give 7; with a stored count of 5 the
                // loop then reads 7 entries. A gap stops the run, so entries after the gap are not
                // counted.
                long parameter = CANConstants.CAN_SDO_START_ADDRESS;
                while (parameterset.Contains(parameter))
                {
                    parameter++;
                }
                parameter -= CANConstants.CAN_SDO_START_ADDRESS;
                if (parameter > iNumberOfSdo)
                {
                    iNumberOfSdo = (int)parameter;
                }
            }

            //focus on user-related sdos
            iLine = 1;
            // iByteLine holds the position of the first parameter in the "SDOs" section, which is
            // how many general and mapping entries come before the user SDOs.
            int iByteLine = 0;
            bool bFound = false;

            //read sdos addresses
            for (int i = 0; i < iNumberOfSdo; i++)
            {
                long lngAddress = CANConstants.CAN_SDO_START_ADDRESS + i;
                // Addresses are read strictly in order from the start, so the list keeps the order
                // in which the save methods wrote them.
                param = parameterset.GetParameter(lngAddress);
                if (!bReadAll)
                {
                    // Only the first match counts, so iByteLine stays fixed for the rest of the
                    // loop. It is also recorded when that parameter is read-only and skipped just
                    // below.
                    if (param != null && param.Section.Name == "SDOs" && !bFound)
                    {
                        bFound = true;
                        iByteLine = i;
                    }
                }
                try
                {
                    if (param != null)
                    {
                        item = new SDOITEM();

                        // A writable parameter is treated as a user SDO. General and mapping
                        // entries are written read-only by SaveSDOItem, so without bReadAll they
                        // are dropped here.
                        if (param.GetAccessRight(false) == AccessRight.ReadWrite)
                            item.bReadOnly = false;
                        else
                        {
                            //only sdos not belonging to "SDOs"-section are added if flag bReadAll is equal to false
                            if (!bReadAll)
                                continue;
                            item.bReadOnly = true;
                        }
                        // The converter writes its result into front and type. Both are reused for
                        // every field, and front is only read straight after a call that
                        // succeeded.
                        string sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_INDEX].Value;

                        if (sVal != null && sVal != "")
                        {
                            converter.GetInteger(sVal, ref front, ref type);
                            // A value too large for the target type makes Convert throw; the catch
                            // below then drops this entry completely and the loop goes on with the
                            // next address.
                            item.uiIndex = System.Convert.ToUInt32(front);
                        }

                        sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_SUBINDEX].Value;
                        if (sVal != null && sVal != "")
                        {
                            converter.GetInteger(sVal, ref front, ref type);
                            item.usSubIndex = System.Convert.ToUInt16(front);
                        }

                        sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_SIZE].Value;
                        if (sVal != null && sVal != "")
                        {
                            converter.GetInteger(sVal, ref front, ref type);
                            item.uiSize = System.Convert.ToUInt16(front);
                        }

                        sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_VALUE].Value;
                        // An empty value sub-element leaves sValue at its default instead of
                        // storing an empty string.
                        if (sVal != null && sVal != "")
                            item.sValue = sVal;


                        sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_ABORTIFERROR].Value;
                        if (sVal != null && sVal != "")
                            item.bAbortWhenError = converter.GetBoolean(sVal);

                        sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_JUMPTOLINE].Value;
                        if (sVal != null && sVal != "")
                            item.bJumpLineWhenError = converter.GetBoolean(sVal);

                        sVal = param.SubElements[CANConstants.CAN_PARAMETER_SDO_LINE].Value;
                        if (sVal != null && sVal != "")
                        {
                            converter.GetInteger(sVal, ref front, ref type);
                            item.uiJumpLine = System.Convert.ToUInt16(front);
                            //decrement line with an additional index if parameter set does not belong to "SDOs"-section 
                            if ((item.bJumpLineWhenError) && (bFound))
                            {
                                // Undoes the offset added when saving. For example, with 3 general
                                // and 4 mapping entries the first user SDO sits at address 7, so a
                                // stored jump line of 9 becomes 2 again.
                                item.uiJumpLine = (uint)(item.uiJumpLine - iByteLine);
                            }
                        }
                        // The line is assigned after all fields have been parsed, so an entry that
                        // throws earlier does not take a line number.
                        item.uiLine = (uint)iLine++;

                        item.sName = param.VisibleName;
                        item.sComment = param.Description;

                        // Parsing failures anywhere in the block above are swallowed by the empty
                        // catch, so a malformed parameter only disappears from the list.
                        _sdoList.Add(item);
                    }//if
                }
                catch
                {

                }
            }//for
        }//LoadSDOfromConfig

        /// <summary>
        /// Gets the EDS file helper.
        /// </summary>
        /// <value>The EDS helper.</value>
        internal CopPdoWrapper EdsHelper
        {
            // Null unless the instance was built with the CopPdoWrapper constructor.
            get { return _helper; }
        }
        /// <summary>
        /// Builds the PDO mapping.
        /// </summary>
        /// <param name="pdo">The pdo.</param>
        private void BuildPDOMapping(PDOEntry pdo)
        {
            // Values are rendered as IEC integer literals in hexadecimal, the same format
            // SaveSDOItem writes and LoadSDOFromConfig reads back.
            IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

            SDOITEM item = new SDOITEM();

            // Turns a PDO into the CANopen step sequence: disable the PDO, write its communication
            // values, rewrite the mapping, then enable it again. Nothing is produced when the PDO
            // is marked read-only.
            if (pdo.bReadOnly == false)              
            {
                item.bReadOnly = true;
                item.uiIndex = pdo.uiPDOIndex;
                item.usSubIndex = 1;
                item.uiSize = 32;
                item.sName = "Disable PDO";
                // Setting bit 31 of the COB-ID marks the PDO invalid, so the device accepts the
                // changes that follow. For example, COB-ID 0x201 is written as 0x80000201.
                item.sValue = converter.GetInteger(pdo.pdodata.uiCobID | 0x80000000, TypeClass.UDInt);
                item.uiLine = 0;
                _pdoList.Add(item);

                // If the configured COB-ID already has bit 31 set, the PDO stays disabled and only
                // the disable step is produced.
                if ((pdo.pdodata.uiCobID & 0x80000000) == 0)
                {
                    item = new SDOITEM();
                    item.bReadOnly = true;
                    item.uiIndex = pdo.uiPDOIndex;
                    item.usSubIndex = 2;
                    item.uiSize = 8;
                    item.sName = "Set transmission type";
                    item.sValue = converter.GetInteger(pdo.pdodata.usTransmissionType, TypeClass.USInt);
                    item.uiLine = 0;
                    _pdoList.Add(item);

                    // Sub-index 3 is only written when the EDS data reported an inhibit time, and
                    // sub-index 5 only when it reported an event timer (see FillPDOData).
                    if (pdo.pdodata.bPDOInhibitTimeAvailable)
                    {
                        item = new SDOITEM();
                        item.bReadOnly = true;
                        item.uiIndex = pdo.uiPDOIndex;
                        item.usSubIndex = 3;
                        item.uiSize = 16;
                        item.sName = "Set inhibit time";
                        item.sValue = converter.GetInteger(pdo.pdodata.uiInhibitTime, TypeClass.UInt);
                        item.uiLine = 0;
                        _pdoList.Add(item);
                    }
                    if (pdo.pdodata.bPDOEventTimerAvailable)
                    {
                        item = new SDOITEM();
                        item.bReadOnly = true;
                        item.uiIndex = pdo.uiPDOIndex;
                        item.usSubIndex = 5;
                        item.uiSize = 16;
                        item.sName = "Set event time";
                        item.sValue = converter.GetInteger(pdo.pdodata.uiEventTimer, TypeClass.UInt);
                        item.uiLine = 0;
                        _pdoList.Add(item);
                    }

                    if(pdo.bMappingReadOnly == false)
                    {
                        item = new SDOITEM();
                        item.bReadOnly = true;
                        // The mapping object sits 0x200 above the communication object, for
                        // example 0x1400 to 0x1600 and 0x1800 to 0x1A00.
                        item.uiIndex = pdo.uiPDOIndex + 0x200;
                        item.usSubIndex = 0;
                        item.uiSize = 8;       //CAN_SIZE_8BIT;
                        item.sName = "Clear pdo mapping";
                        // The entry count is set to zero before the entries are rewritten and
                        // restored to the real count only after them, which keeps the device from
                        // using a partly written mapping.
                        item.sValue = "16#0";
                        item.uiLine = 0;
                        _pdoList.Add(item);

                        for (int i = 0; i < pdo.uiNumberOfPdoMapping; i++)
                        {
                            PDOMapping pdomap = (PDOMapping)pdo.pdomapping[i];
                            item = new SDOITEM();
                            item.bReadOnly = true;
                            item.uiIndex = pdo.uiPDOIndex + 0x200;
                            item.usSubIndex = (ushort)(i + 1);
                            item.uiSize = 32;       //CAN_SIZE_32BIT;
                            item.uiLine = 0;
                            item.sName = "Set Mapping";
                            // Packs index, sub-index and bit length into one 32-bit value. For
                            // example, index 0x6000, sub-index 1 and length 8 give 0x60000108.
                            // Each part is masked, so out-of-range fields cannot spill into the
                            // next one.
                            UInt64 val = (pdomap.uiIndex & 0xFFFF) << 16;
                            val |= (UInt64)(pdomap.usSubIndex & 0xFF) << 8;
                            val |= (pdomap.uiLength & 0xFF);
                            item.sValue = converter.GetInteger(val, TypeClass.UDInt);

                            _pdoList.Add(item);
                        }

                        item = new SDOITEM();
                        item.bReadOnly = true;
                        item.uiIndex = pdo.uiPDOIndex + 0x200;
                        item.usSubIndex = 0;
                        item.uiSize = 8;       //CAN_SIZE_8BIT;
                        item.sName = "Set number of pdos";
                        item.sValue = converter.GetInteger(pdo.uiNumberOfPdoMapping, TypeClass.USInt);
                        item.uiLine = 0;
                        _pdoList.Add(item);
                    }

                    item = new SDOITEM();
                    item.bReadOnly = true;
                    item.uiIndex = pdo.uiPDOIndex;
                    item.usSubIndex = 1;
                    item.uiSize = 32;
                    item.sName = "Set and enable COB-ID";
                    // Last step: the same COB-ID with bit 31 cleared, which makes the PDO valid
                    // again after all its values are written.
                    item.sValue = converter.GetInteger(pdo.pdodata.uiCobID & ~0x80000000, TypeClass.UDInt);
                    item.uiLine = 0;
                    _pdoList.Add(item);
                }
            }
        }
        /// <summary>
        /// Gets the CAN manager sync parameters.
        /// </summary>
        /// <param name="bSyncEnable">if set to <c>true</c> [b sync enable].</param>
        /// <param name="uiSyncCobID">The UI sync cob ID.</param>
        /// <param name="uiSyncCycleTime">The UI sync cycle time.</param>
        /// <param name="bSuppress1006h">if set to <c>true</c> [b suppress1006h].</param>
        /// <param name="uiSyncWindowLength">Length of the UI sync window.</param>
        private void GetCANManagerSyncParameters(out bool bSyncEnable, out uint uiSyncCobID, out uint uiSyncCycleTime, out bool bSuppress1006h, out uint uiSyncWindowLength)
        {
            // All outputs start as defaults, so any early return or exception below leaves the
            // caller with sync disabled and zero values.
            bSyncEnable = false;
            uiSyncCobID = 0;
            uiSyncCycleTime = 0;
            bSuppress1006h = false;
            uiSyncWindowLength = 0;

            if (_device == null)
                return;
            if (_device.MetaObject == null)
                return;

            try
            {
                string sVal;

                // An open editor for the parent is preferred, so settings that are being edited
                // but not yet stored are used.
                IEditor[] editors = SystemInstances.Engine.EditorManager.GetEditors();
                bool edisOpened = false;
                IDeviceObject dev = null;
                IDeviceEditorFrame editor = null;
                foreach (IEditor e in editors)
                {
                    if (e.ObjectGuid == _device.MetaObject.ParentObjectGuid)
                    {
                        editor = e as IDeviceEditorFrame;
                        if (editor != null)
                            edisOpened = true;
                        break;
                    }
                }
                if (!edisOpened)
                {
                    // Without an open editor, the stored parent object is read from the object
                    // manager, and only a device object is used.
                    IMetaObject parentObject = SystemInstances.ObjectMgr.GetObjectToRead(_device.MetaObject.ProjectHandle, _device.MetaObject.ParentObjectGuid);
                    if (parentObject != null)
                    {
                        if (parentObject.Object is IDeviceObject)
                        {
                            dev = parentObject.Object as IDeviceObject;
                        }
                    }
                }
                else
                {
                    dev = editor.GetDeviceObject(false);
                }
                if (dev != null)
                {
                    // Every connector of the parent is scanned. A later connector that holds the
                    // same parameter overwrites the value taken from an earlier one, because
                    // TryParse also writes its output when parsing fails.
                    foreach (IConnector pCan in dev.Connectors)
                    {
                        if (pCan.HostParameterSet.Contains(CANConstants.CAN_SUPPRESS1006H))
                        {
                            sVal = pCan.HostParameterSet.GetParameter(CANConstants.CAN_SUPPRESS1006H).Value;
                            if ((sVal) != null && (sVal) != "")
                            {
                                bool.TryParse(sVal, out bSuppress1006h);
                            }
                        }

                        if (pCan.HostParameterSet.Contains(CANConstants.CAN_SYNCENABLE))
                        {
                            sVal = pCan.HostParameterSet.GetParameter(CANConstants.CAN_SYNCENABLE).Value;
                            if ((sVal) != null && (sVal) != "")
                            {
                                bool.TryParse(sVal, out bSyncEnable);
                            }
                        }

                        // The consumer flag is read only when the producer flag did not enable
                        // sync, so either flag is enough to turn sync on.
                        if (!bSyncEnable)
                        {
                            if (pCan.HostParameterSet.Contains(CANConstants.CAN_SYNCENABLECONSUMER))
                            {
                                sVal = pCan.HostParameterSet.GetParameter(CANConstants.CAN_SYNCENABLECONSUMER).Value;
                                if ((sVal) != null && (sVal) != "")
                                {
                                    bool.TryParse(sVal, out bSyncEnable);
                                }
                            }
                        }

                        if (pCan.HostParameterSet.Contains(CANConstants.CAN_SYNCCOBID))
                        {
                            sVal = pCan.HostParameterSet.GetParameter(CANConstants.CAN_SYNCCOBID).Value;
                            if ((sVal) != null && (sVal) != "")
                            {
                                uint.TryParse(sVal, out uiSyncCobID);
                            }
                        }

                        if (pCan.HostParameterSet.Contains(CANConstants.CAN_SYNCPERIOD))
                        {
                            IParameter param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_SYNCPERIOD);
                            // Cycle time and window length are only taken when the parameter is
                            // writable; a read-only one leaves the value at zero.
                            if (param.GetAccessRight(false) == AccessRight.ReadWrite)
                            {
                                if (!string.IsNullOrEmpty(param.Value))
                                    uint.TryParse(param.Value, out uiSyncCycleTime);
                            }
                        }

                        if (pCan.HostParameterSet.Contains(CANConstants.CAN_SYNCWINDOWLENGTH))
                        {
                            IParameter param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_SYNCWINDOWLENGTH);
                            if (param.GetAccessRight(false) == AccessRight.ReadWrite)
                            {
                                if (!string.IsNullOrEmpty(param.Value))
                                    uint.TryParse(param.Value, out uiSyncWindowLength);
                            }

                        }

                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates the general params.
        /// </summary>
        private void CreateGeneralParams()
        {
            // Rebuilds the general list from the device's supported-function flags and its sync,
            // node guarding, emergency and heartbeat parameters. Each item targets a fixed
            // object-dictionary index.
            IConnector pCan = _device.Connectors[0];
            if (pCan == null)
                return;

            IConverterFromIEC converterFrom = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            IConverterToIEC converterTo = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
            TypeClass tpHappy = default(TypeClass);
            object front = null;
            string sVal;

            bool bNodeguardingSupported = false;
            bool bEMCYSupported = false;
            bool bSYNCSupported = false;
            bool bHeartBeatProducerSupported = false;
            bool bHeartBeatConsumerSupported = false;

            // Cleared first so that repeated calls, as SaveSDOToConfig makes, do not add the same
            // items twice.
            _generalList.Clear();

            IParameter param;
            if (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_SUPPORTEDFUNCTIONS))
            {
                param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_SUPPORTEDFUNCTIONS);

                if (param != null)
                {
                    sVal = param.SubElements[CANConstants.CAN_SUPPORTED_NODEGUARDING_SUPPORTED].Value;
                    if ((sVal) != null && (sVal) != "")
                    {
                        // The flag check ignores case: "true", "True" and "TRUE" all match, and
                        // any other text counts as not supported.
                        if (sVal.ToUpperInvariant() == bool.TrueString.ToUpperInvariant())
                            bNodeguardingSupported = true;
                    }

                    sVal = param.SubElements[CANConstants.CAN_SUPPORTED_EMCY_SUPPORTED].Value;
                    if ((sVal) != null && (sVal) != "")
                    {
                        if (sVal.ToUpperInvariant() == bool.TrueString.ToUpperInvariant())
                            bEMCYSupported = true;
                    }

                    sVal = param.SubElements[CANConstants.CAN_SUPPORTED_SYNC_SUPPORTED].Value;
                    if ((sVal) != null && (sVal) != "")
                    {
                        if (sVal.ToUpperInvariant() == bool.TrueString.ToUpperInvariant())
                            bSYNCSupported = true;
                    }

                    sVal = param.SubElements[CANConstants.CAN_SUPPORTED_HEARTBEATPRODUCING_SUPPORTED].Value;
                    if ((sVal) != null && (sVal) != "")
                    {
                        if (sVal.ToUpperInvariant() == bool.TrueString.ToUpperInvariant())
                            bHeartBeatProducerSupported = true;
                    }

                    sVal = param.SubElements[CANConstants.CAN_SUPPORTED_HEARTBEATCONSUMING_SUPPORTED].Value;
                    if ((sVal) != null && (sVal) != "")
                    {
                        if (sVal.ToUpperInvariant() == bool.TrueString.ToUpperInvariant())
                            bHeartBeatConsumerSupported = true;
                    }
                }
            }


            bool bSyncEnable;
            bool bSuppress1006h;
            uint uiSyncCobID;
            uint uiSyncCycleTime;
            uint uiSyncWindowLength;

            if (bSYNCSupported)
            {
                // The sync values come from the parent device, not from this device's own
                // parameters.
                GetCANManagerSyncParameters(out bSyncEnable, out uiSyncCobID, out uiSyncCycleTime, out bSuppress1006h, out uiSyncWindowLength);

                if (bSyncEnable)
                {
                    try
                    {
                        if (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_SYNC))
                        {
                            param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_SYNC);

                            uint uiTemp = 0;
                            if (param != null)
                            {
                                try
                                {
                                    // If the stored COB-ID cannot be read, uiTemp stays 0 and the
                                    // manager's COB-ID alone is used below.
                                    converterFrom.GetInteger(param.SubElements[CANConstants.CAN_SYNC_SYNCCOBID].Value, ref front, ref tpHappy);
                                    uiTemp = System.Convert.ToUInt32(front);
                                }
                                catch { }
                            }

                            if (_device.MetaObject.IsToModify)
                            {
                                // Of the device's current COB-ID only bit 30 is kept, and the
                                // manager's COB-ID is then ORed in. For example, device 0x40000080
                                // with manager 0x81 gives 0x40000081. When the object cannot be
                                // modified, uiTemp keeps the value read from the device.
                                uiTemp &= 0x40000000;
                                uiTemp |= uiSyncCobID;
                                param.SubElements[CANConstants.CAN_SYNC_SYNCCOBID].Value = converterTo.GetInteger(uiTemp, TypeClass.UDInt);

                                param.SubElements[CANConstants.CAN_SYNC_COMMCYCLEPERIOD].Value = converterTo.GetInteger(uiSyncCycleTime, TypeClass.UDInt);
                            }


                            // A manager COB-ID of zero means no 0x1005 item is added.
                            if (uiSyncCobID != 0)
                            {
                                SDOITEM item = new SDOITEM();
                                item.bReadOnly = true;
                                item.uiIndex = 0x1005;  //4101;   //COB-ID SYNC 
                                item.usSubIndex = 0; //Set Sync-COB-Id, subindex = 0
                                item.uiSize = 32; //CAN_SIZE_32BIT;
                                item.sName = "Set COB-ID sync";
                                item.sValue = converterTo.GetInteger(uiTemp, TypeClass.UDInt);
                                item.uiLine = 0;
                                _generalList.Add(item);
                            }

                            if (uiSyncCycleTime > 0)
                            {
                                // The cycle period goes to 0x1006 unless the manager suppresses
                                // that object; a zero period never produces the item.
                                if (!bSuppress1006h)
                                {
                                    SDOITEM item = new SDOITEM();
                                    item.bReadOnly = true;
                                    item.uiIndex = 0x1006;   //4102; //Communication cycle period
                                    item.usSubIndex = 0; 
                                    item.uiSize = 32; //CAN_SIZE_32BIT;
                                    item.sName = "Set communication cycle period";
                                    item.sValue = converterTo.GetInteger(uiSyncCycleTime, TypeClass.UDInt);
                                    item.uiLine = 0;
                                    _generalList.Add(item);
                                }
                            }
                        }

                        // The window length is only used when the manager gives a non-zero value
                        // and the device has the parameter.
                        if ((uiSyncWindowLength > 0) && (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_SYNCWINDOWLENGTH)))
                        {
                            if (_device.MetaObject.IsToModify)
                                pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_SYNCWINDOWLENGTH).Value = converterTo.GetInteger(uiSyncWindowLength, TypeClass.UDInt);

                            SDOITEM item = new SDOITEM();
                            item.bReadOnly = true;
                            item.uiIndex = 0x1007;   //4103;   //Synchronous window length
                            item.usSubIndex = 0; 
                            item.uiSize = 32; //CAN_SIZE_32BIT;
                            item.sName = "Set synchronous window length";
                            item.sValue = converterTo.GetInteger(uiSyncWindowLength, TypeClass.UDInt);
                            item.uiLine = 0;
                            _generalList.Add(item);
                        }

                    }
                    catch
                    {
                        // Any failure in the sync block reports one error message and skips the
                        // remaining sync items. Node guarding and the following sections still
                        // run.
                        SystemInstances.Engine.MessageService.Error(Properties.Resources.ErrorReadingParams);
                    }
                }
            }

            if (bNodeguardingSupported)
            {
                if (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_NODEGUARDING))
                {
                    param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_NODEGUARDING);

                    if (param != null)
                    {
                        try
                        {

                            // Guard time and lifetime factor share one try block, so a failure on
                            // the guard time also skips the lifetime item.
                            sVal = param.SubElements[CANConstants.CAN_NODEGUARDING_GUARDTIME].Value;
                            if ((sVal) != null && (sVal) != "")
                            {
                                converterFrom.GetInteger(sVal, ref front, ref tpHappy);

                                SDOITEM item = new SDOITEM();
                                item.bReadOnly = true;
                                item.uiIndex = 0x100C;    //O=0x100C=4108
                                item.usSubIndex = 0; 
                                item.uiSize = 16; //CAN_SIZE_16BIT;
                                item.sName = "Set Guardtime";
                                item.sValue = converterTo.GetInteger(System.Convert.ToUInt32(front), TypeClass.UDInt);
                                item.uiLine = 0;
                                _generalList.Add(item);
                            }
                            sVal = param.SubElements[CANConstants.CAN_NODEGUARDING_LIFETIMEFACTOR].Value;
                            if ((sVal) != null && (sVal) != "")
                            {
                                converterFrom.GetInteger(sVal, ref front, ref tpHappy);

                                SDOITEM item = new SDOITEM();
                                item.bReadOnly = true;
                                item.uiIndex = 0x100D;
                                item.usSubIndex = 0;  
                                item.uiSize = 8;   //CAN_SIZE_8BIT;
                                item.sName = "Set Lifetime";
                                // Converting the lifetime factor to UInt16 before writing means a
                                // value above 65535 throws, and the catch drops the item.
                                item.sValue = converterTo.GetInteger(System.Convert.ToUInt16(front), TypeClass.UDInt);
                                item.uiLine = 0;
                                _generalList.Add(item);
                            }

                        }
                        catch
                        {

                        }
                    }
                }
            }
            if (bEMCYSupported)
            {
                if (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_EMERGENCY))
                {
                    param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_EMERGENCY);

                    if (param != null)
                    {
                        // The emergency items are only produced when the emergency parameter is
                        // writable.
                        if (param.GetAccessRight(false) == AccessRight.ReadWrite)
                        {
                            try
                            {

                                sVal = param.SubElements[CANConstants.CAN_EMERGENCY_ENABLE].Value;
                                // bCobIdDisabled starts as true, so an empty enable value is
                                // handled like "TRUE".
                                bool bCobIdDisabled = true;
                                uint uiTemp;
                                if ((sVal) != null && (sVal) != "")
                                {
                                    bCobIdDisabled = (sVal.ToUpperInvariant() == bool.TrueString.ToUpperInvariant());
                                }

                                sVal = param.SubElements[CANConstants.CAN_EMERGENCY_EMCYCOBID].Value;
                                if ((sVal) != null && (sVal) != "")
                                {
                                    converterFrom.GetInteger(sVal, ref front, ref tpHappy);
                                    uiTemp = System.Convert.ToUInt32(front);
                                    // With the flag TRUE, two writes to 0x1014 are produced: first
                                    // the COB-ID with bit 31 set, then with it cleared. For
                                    // example, 0x85 gives 0x80000085 and then 0x85. With FALSE,
                                    // only the set-bit value 0x80000085 is written.
                                    if (bCobIdDisabled)
                                    {
                                        SDOITEM item = new SDOITEM();

                                        item.bReadOnly = true;
                                        item.uiIndex = 0x1014;    //O=0x1014=4116
                                        item.usSubIndex = 0; 
                                        item.uiSize = 32; //CAN_SIZE_32BIT;
                                        item.sName = "Disable Emcy CobID";
                                        item.sValue = converterTo.GetInteger(uiTemp | 0x80000000, TypeClass.UDInt);
                                        item.uiLine = 0;
                                        _generalList.Add(item);
                                        uiTemp &= ~(uint)0x80000000;
                                    }
                                    else
                                    {
                                        uiTemp |= 0x80000000;
                                    }

                                    SDOITEM newItem = new SDOITEM();
                                    newItem.bReadOnly = true;
                                    newItem.uiIndex = 0x1014;    //O=0x1014=4116
                                    newItem.usSubIndex = 0;
                                    newItem.uiSize = 32;//CAN_SIZE_32BIT;
                                    newItem.sName = "Set Emcy CobID";
                                    newItem.sValue = converterTo.GetInteger(uiTemp, TypeClass.UDInt);
                                    newItem.uiLine = 0;
                                    _generalList.Add(newItem);
                                }
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }

            if (bHeartBeatConsumerSupported)
            {
                int iCount = 0;
                // Consumer parameters sit 16 addresses apart and are read until the first missing
                // one. Consumer n goes to sub-index n+1 of 0x1016.
                while (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_HEARTBEATCONSUMER1 + iCount * 16))
                {
                    param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_HEARTBEATCONSUMER1 + iCount * 16);
                    if (param != null)
                    {
                        try
                        {
                            sVal = param.SubElements[CANConstants.CAN_HEARTBEAT_CONSUMING_NODE_ID].Value;
                            uint uiNodeId = 0;
                            uint uiTimeout = 0;
                            if ((sVal) != null && (sVal) != "")
                            {
                                converterFrom.GetInteger(sVal, ref front, ref tpHappy);
                                uiNodeId = System.Convert.ToUInt32(front);
                            }
                            sVal = param.SubElements[CANConstants.CAN_HEARTBEAT_CONSUMING_HEARTBEATTIME].Value;
                            if ((sVal) != null && (sVal) != "")
                            {
                                converterFrom.GetInteger(sVal, ref front, ref tpHappy);
                                uiTimeout = System.Convert.ToUInt32(front);
                            }

                            SDOITEM item = new SDOITEM();
                            item.bReadOnly = true;
                            item.uiIndex = 0x1016;  //O=0x1016
                            item.usSubIndex = (ushort)(1 + iCount); //Consumer index
                            item.uiSize = 32;   //CAN_SIZE_32BIT;
                            item.sName = "Set Heartbeat Consumer";
                            // Node ID goes in the upper 16 bits and time in the lower. For
                            // example, node 5 with 1000 gives 0x000503E8. If either is zero, "0"
                            // is written, which leaves that consumer entry unused.
                            if (uiNodeId != 0 && uiTimeout != 0)
                            {
                                item.sValue = converterTo.GetInteger((((uiNodeId & 0xFFFF) << 16) | (uiTimeout & 0xFFFF)), TypeClass.UDInt);
                            }
                            else
                            {
                                item.sValue = "0";
                            }
                            item.uiLine = 0;
                            _generalList.Add(item);
                        }
                        catch
                        {

                        }
                    }
                    iCount++;
                }

            }
            if (bHeartBeatProducerSupported)
            {
                if (pCan.HostParameterSet.Contains(CANConstants.CAN_DEVICE_HEARTBEATPRODUCERTIME))
                {
                    param = pCan.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_HEARTBEATPRODUCERTIME);

                    sVal = param.Value;
                    if ((sVal) != null && (sVal) != "")
                    {
                        try
                        {

                            converterFrom.GetInteger(sVal, ref front, ref tpHappy);

                            SDOITEM item = new SDOITEM();
                            item.bReadOnly = true;
                            item.uiIndex = 0x1017;    //O=0x1017
                            item.usSubIndex = 0; 
                            item.uiSize = 16;  //CAN_SIZE_16BIT;
                            item.sName = "Set Heartbeat Producer";
                            // The producer time is checked to fit 16 bits before writing, so a
                            // larger value throws and is skipped.
                            item.sValue = converterTo.GetInteger(System.Convert.ToUInt16(front), TypeClass.UDInt);
                            item.uiLine = 0;
                            _generalList.Add(item);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the mapping params.
        /// </summary>
        private void CreateMappingParams()
        {
            // Nothing is built unless the CopPdoWrapper constructor supplied the wrapper.
            if (_helper == null)
                return;
            int iNumberOfRXPDO;
            ArrayList lstRxPdos;
            int iNumberOfTXPDO;
            ArrayList lstTxPdos;

            //read all rxpdos
            PDOHelper helper = new PDOHelper(true, _helper);
            // Receive and transmit PDOs are loaded by separate helpers. The first constructor
            // argument picks the direction, and each helper reads from this device.
            helper.Device = _device;
            helper.LoadPDOFromConfig();
            iNumberOfRXPDO = helper.GetActNumberOfPDO;
            lstRxPdos = helper.GetPDOParamter;

            //read all txpdos
            PDOHelper tHelper = new PDOHelper(false, _helper);
            tHelper.Device = _device;
            tHelper.LoadPDOFromConfig();
            iNumberOfTXPDO = tHelper.GetActNumberOfPDO;
            lstTxPdos = tHelper.GetPDOParamter;

            // The mapping list is emptied after loading, so only items added later, for example by
            // CreateModuleParams, are in it when saving.
            _pdoList.Clear();


            for (int i = 0; i < iNumberOfRXPDO; i++)
            {
                PDOEntry pdo;
                try
                {
                    // An entry that is missing or of another type throws on the cast and is
                    // skipped.
                    pdo = (PDOEntry)lstRxPdos[i];
                }
                catch
                {
                    continue;
                }
            }
            for (int i = 0; i < iNumberOfTXPDO; i++)
            {
                PDOEntry pdo;
                try
                {
                    pdo = (PDOEntry)lstTxPdos[i];
                }
                catch
                {
                    continue;
                }
            }
        }
        #region save SDO/PDO to parameter tree
        /// <summary>
        /// Saves the SDO item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="iAddress">The i address.</param>
        /// <param name="paramset">The paramset.</param>
        /// <param name="section">The section.</param>
        /// <param name="bReuseSections">if set to <c>true</c> [b reuse sections].</param>
        private void SaveSDOItem(SDOITEM item, int iAddress, IParameterSet2 paramset, IParameterSection2 section, bool bReuseSections)
        {
            //save in paramter list 
            IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

            // Writes one item at the address start+iAddress. A parameter already there is reused
            // only when it matches the item's name and description and is read-only; otherwise it
            // is removed and created again.
            IStringRef Comment;
            IStringRef Name;

            IStringTable stable = paramset.StringTable;

            string sName = item.sName;

            // An unnamed item is labelled with its hex index and sub-index joined by a colon, so
            // every parameter has a visible name.
            if (sName == "")
            {
                string sDummy = converter.GetInteger(item.uiIndex, TypeClass.UInt);
                string sDummy2 = converter.GetInteger(item.usSubIndex, TypeClass.USInt);
                sName = sDummy + ":" + sDummy2;
            }

            long lngAddress = CANConstants.CAN_SDO_START_ADDRESS + iAddress;
            Name = stable.CreateStringRef("", "", sName);
            Comment = stable.CreateStringRef("", "", item.sComment);
            try
            {
                AccessRight accessRight = AccessRight.ReadWrite;

                if (item.bReadOnly)
                    accessRight = AccessRight.Read;
                IParameter param = null;

                if (paramset.Contains(lngAddress))
                {
                    param = paramset.GetParameter(lngAddress);

                    if (param.VisibleName != sName || param.Description != item.sComment || param.GetAccessRight(true) != AccessRight.Read)
                    {
                        // With bReuseSections the recreated parameter stays in the section of the
                        // one it replaces, which keeps general and mapping items in their
                        // subsections when the bool overload rewrites all items into "SDOs".
                        if (bReuseSections)
                        {
                            //keep section. For special sections (PDO / General)
                            section = (IParameterSection2)param.Section;
                        }
                        //delete old, will be overwritten (recreated)
                        paramset.RemoveParameter(lngAddress);
                        param = null;
                    }
                }
                if (param == null)
                {
                    // The parameter uses the SDO struct type from the local types, whose
                    // sub-elements are filled right below.
                    param = paramset.AddParameter(lngAddress, Name, Comment, AccessRight.Read, accessRight, ChannelType.None, "localTypes:" + CANConstants.CAN_STRUCT_SDO, section);
                }
                //set values
                string sVal = converter.GetInteger(item.uiIndex, TypeClass.UInt);
                // Index and sub-index are written in hex and size and jump line in decimal,
                // matching what LoadSDOFromConfig parses back.
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_INDEX].Value = sVal;

                sVal = converter.GetInteger(item.usSubIndex, TypeClass.USInt);
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_SUBINDEX].Value = sVal;
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_SIZE].Value = item.uiSize.ToString();
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_VALUE].Value = item.sValue;
                // Booleans are stored as "TRUE" or "FALSE", the same form that the upper-case
                // comparisons in this class expect.
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_ABORTIFERROR].Value = item.bAbortWhenError.ToString().ToUpperInvariant();
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_JUMPTOLINE].Value = item.bJumpLineWhenError.ToString().ToUpperInvariant();
                param.SubElements[CANConstants.CAN_PARAMETER_SDO_LINE].Value = item.uiJumpLine.ToString();
            }
            catch
            {

            }

        }//SaveSDOItem
        /// <summary>
        /// Saves all SDO in config
        /// </summary>
        /// <param name="bWriteall">Write all SDO even if read only</param>
        public void SaveSDOToConfig(bool bWriteall)
        {
            // Without bWriteall, saving goes through the full path that rebuilds the general and
            // mapping items and writes only writable user SDOs.
            if (!bWriteall)
            {
                SaveSDOToConfig((List<SDOITEM>)null);
                return;
            }

            IConnector pCan = _device.Connectors[0];
            if (pCan == null)
                return;

            int iNumberOfSDO = 0;
            string sVal;
            if (pCan.HostParameterSet.Contains(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS))
            {

                sVal = pCan.HostParameterSet.GetParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS).Value;
                if ((sVal) != null && (sVal) != "")
                {
                    int.TryParse(sVal, out iNumberOfSDO);
                }
            }

            //clean all addresses not needed anymore
            for (int i = _sdoList.Count; i < iNumberOfSDO; i++)
            {
                long parameter = CANConstants.CAN_SDO_START_ADDRESS + i;
                if (pCan.HostParameterSet.Contains(parameter))
                {
                    pCan.HostParameterSet.RemoveParameter(parameter);
                }
            }

            //Save SDO-Infos
            IParameterSet2 paramset = null;
            IStringTable stable = null;
            try
            {
                paramset = (IParameterSet2)pCan.HostParameterSet;
                stable = paramset.StringTable;
            }
            catch
            {
            }

            if (paramset != null)
            {
                //Set up section 'SDOs'
                IParameterSection2 section = ParameterHelper.GetOrCreateSection(paramset, null, "SDOs");

                if (section != null)
                {
                    IStringRef Name = stable.CreateStringRef("", "", "");
                    IStringRef Comment = stable.CreateStringRef("", "", "Number of SDO");
                    IParameter param;
                    if (!paramset.Contains(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS))
                    {
                        param = paramset.AddParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS,
                            Comment, Name, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, "std:UINT", section);
                    }
                    else
                    {
                        param = paramset.GetParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS);
                    }

                    // The count is set before writing and equals the list length, because every
                    // item, read-only or not, gets an address.
                    param.Value = _sdoList.Count.ToString();

                    // uiJumpLine stays zero in this overload. A jumping item keeps its line, and a
                    // non-jumping one has its line reset to zero in the list itself.
                    uint uiJumpLine = 0;
                    int iCount = 0;
                    for (int i = 0; i < _sdoList.Count; i++)
                    {
                        SDOITEM item;

                        //calculate new jump line-number
                        item = (SDOITEM)_sdoList[i];
                        if (item.bJumpLineWhenError)
                        {
                            item.uiJumpLine = item.uiJumpLine + uiJumpLine;
                        }
                        else
                        {
                            item.uiJumpLine = 0;
                        }
                        SaveSDOItem(item, iCount, paramset, section, true);
                        ++iCount;
                    }
                }
            }
        }
        /// <summary>
        /// Saves the SDO to the nodes configuration (per node)
        /// </summary>
        /// <param name="additionalSdoList">additional sdos which shall be added to the node (generator-node)</param>
        public void SaveSDOToConfig(List<SDOITEM> additionalSdoList)
        {
            IConnector pCan = _device.Connectors[0];
            if (pCan == null)
                return;

            int iNumberOfSDO = 0;

            // The general and mapping lists are rebuilt from the current parameters on every save,
            // so they always come before the user SDOs at the low addresses.
            CreateGeneralParams();
            CreateMappingParams();

            // An empty user list is filled from the stored parameters first, so a save without a
            // prior load does not erase existing user SDOs.
            if (_sdoList.Count == 0)
            {
                LoadSDOFromConfig();
            }

            if(additionalSdoList != null)
                CreateModuleParams(additionalSdoList);
            
            //read actual number of sdos
            string sVal;
            if (pCan.HostParameterSet.Contains(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS))
            {

                sVal = pCan.HostParameterSet.GetParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS).Value;
                if ((sVal) != null && (sVal) != "")
                {
                    int.TryParse(sVal, out iNumberOfSDO);
                }
            }

            if (_pdoList == null)
                _pdoList = new ArrayList();

            //cleanup..
            for (int i = _generalList.Count + _pdoList.Count + _sdoList.Count; i < iNumberOfSDO; i++)
            {
                long parameter = CANConstants.CAN_SDO_START_ADDRESS + i;
                if (pCan.HostParameterSet.Contains(parameter))
                {
                    pCan.HostParameterSet.RemoveParameter(parameter);
                }
            }

            //Save SDO-Infos
            IParameterSet2 paramset = null;
            IStringTable stable = null;
            try
            {
                paramset = (IParameterSet2)pCan.HostParameterSet;
                stable = paramset.StringTable;
            }
            catch
            {
            }
            if (paramset != null)
            {
                //Set up section 'SDOs'
                IParameterSection2 section = ParameterHelper.GetOrCreateSection(paramset, null, "SDOs");
                if (section != null)
                {
                    IStringRef Name = stable.CreateStringRef("", "", "");
                    IStringRef Comment = stable.CreateStringRef("", "", "Number of SDO");
                    IParameter param;
                    if (!paramset.Contains(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS))
                    {
                        param = paramset.AddParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS,
                            Comment, Name, AccessRight.Read, AccessRight.ReadWrite, ChannelType.None, "std:UINT", section);
                    }
                    else
                    {
                        param = paramset.GetParameter(CANConstants.CAN_NUMBER_OF_SDO_ADDRESS);
                    }

                    // The stored count is set after writing and matches the addresses filled
                    // below, one per entry.
                    uint uiJumpLine = 0;
                    int iCount = 0;

                    // General and mapping items go into subsections under "SDOs" without reusing
                    // sections, and their counts add up to the offset for user jump lines.
                    IParameterSection2 generalSection = ParameterHelper.GetOrCreateSection(paramset, section, "General parameters");
                    if (generalSection != null)
                    {
                        uiJumpLine += (uint)_generalList.Count;
                        for (int i = 0; i < _generalList.Count; i++)
                        {
                            SDOITEM item = (SDOITEM)_generalList[i];
                            SaveSDOItem(item, iCount, paramset, generalSection, false);
                            ++iCount;
                        }
                    }

                    IParameterSection2 mappingSection = ParameterHelper.GetOrCreateSection(paramset, section, "Mapping parameters");
                    if (mappingSection != null)
                    {
                        uiJumpLine += (uint)_pdoList.Count;
                        for (int i = 0; i < _pdoList.Count; i++)
                        {
                            SDOITEM item = (SDOITEM)_pdoList[i];
                            SaveSDOItem(item, iCount, paramset, mappingSection, false);
                            ++iCount;
                        }
                    }

                    // Only writable user SDOs are written here, and the count at the number-of-SDO
                    // address covers only the entries written.
                    for (int i = 0; i < _sdoList.Count; i++)
                    {
                        SDOITEM item = (SDOITEM)_sdoList[i];
                        uint uiStoredJumpLine = item.uiJumpLine;
                        //calculate new jump line-number
                        if (item.bJumpLineWhenError)
                        {
                            // The jump line is shifted only while saving and restored right after
                            // the write, so the list keeps line numbers relative to the user SDOs.
                            // For example, an offset of 7 stores 2 as 9, and loading subtracts 7
                            // again.
                            item.uiJumpLine = item.uiJumpLine + uiJumpLine;
                        }
                        else
                        {
                            item.uiJumpLine = 0;
                        }
                        if (!item.bReadOnly)
                        {
                            SaveSDOItem(item, iCount, paramset, section, false);
                            ++iCount;
                        }
                        item.uiJumpLine = uiStoredJumpLine;
                    }
                    // The count is set from the number of parameters actually written, so general,
                    // mapping and writable user SDOs are counted, and read-only user entries are
                    // not.
                    param.Value = iCount.ToString();
                    // Clears the addresses that skipped read-only items would have used. For
                    // example, with 10 items in total and 2 read-only ones, start+8 and start+9
                    // are removed.
                    for (int i = iCount; i < _generalList.Count + _pdoList.Count + _sdoList.Count; i++)
                    {
                        long parameter = CANConstants.CAN_SDO_START_ADDRESS + i;
                        if (pCan.HostParameterSet.Contains(parameter))
                        {
                            pCan.HostParameterSet.RemoveParameter(parameter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the module parameter from a given sdo list.
        /// </summary>
        /// <param name="additionalSdoList"></param>        
        private void CreateModuleParams(List<SDOITEM> additionalSdoList)
        {
            // After this call the user list is empty and the mapping list holds the given items
            // behind any items already in it.
            _sdoList.Clear();

            foreach (SDOITEM item in additionalSdoList)
            {
                _pdoList.Add(item);
            }
        }

        /// <summary>
        /// Gets the SDO from list.
        /// </summary>
        /// <param name="uiIndex">Index of the ui.</param>
        /// <param name="usSubIndex">Index of the us sub.</param>
        /// <returns>sdoitem</returns>
        private SDOITEM GetSDOFromList(UInt32 uiIndex, UInt16 usSubIndex)
        {
            // Searches only the mapping list and returns the first item with matching index and
            // sub-index, or null.
            foreach (SDOITEM item in _pdoList)
            {
                if (item != null)
                {
                    if (item.uiIndex == uiIndex && item.usSubIndex == usSubIndex)
                        return item;
                }

            }
            return null;
        }
        #endregion save SDO/PDO to parameter tree

        internal bool ComparePDOConfig(ArrayList pdo1, ArrayList pdo2)
        {
            // Two PDO lists match when they have the same length and every entry agrees in index,
            // generic COB-ID string, COB-ID, mapping count and each mapping entry.
            if (pdo1.Count != pdo2.Count)
                return false;

            for (int j = 0; j < pdo1.Count; j++)
            {
                PDOEntry pOldEntries;
                PDOEntry pNewEntries;
                try
                {
                    pOldEntries = (PDOEntry)pdo1[j];
                    pNewEntries = (PDOEntry)pdo2[j];
                }
                catch
                {
                    return false;
                }

                if (pOldEntries.uiPDOIndex != pNewEntries.uiPDOIndex)
                    return false;

                if (pOldEntries.stGenericCobID != pNewEntries.stGenericCobID)
                    return false;

                // Bit 31 is masked out, so the same PDO counts as equal whether it is enabled or
                // disabled.
                if ((pOldEntries.pdodata.uiCobID & ~0x80000000) != (pNewEntries.pdodata.uiCobID & ~0x80000000))
                    return false;

                if (pOldEntries.uiNumberOfPdoMapping != pNewEntries.uiNumberOfPdoMapping)
                    return false;

                // The loop runs over the first entry's mapping list. Any exception while reading a
                // mapping entry from either side is reported as a mismatch.
                for (int i = 0; i < pOldEntries.pdomapping.Count; i++)
                {
                    PDOMapping pmapOld;
                    PDOMapping pmapNew;
                    try
                    {
                        pmapOld = (PDOMapping)pOldEntries.pdomapping[i];
                        pmapNew = (PDOMapping)pNewEntries.pdomapping[i];
                    }
                    catch
                    {
                        return false;
                    }


                    if (pmapOld.uiIndex != pmapNew.uiIndex)
                        return false;

                    if (pmapOld.usSubIndex != pmapNew.usSubIndex)
                        return false;

                    if (pmapOld.uiLength != pmapNew.uiLength)
                        return false;

                }
            }

            return true;
        }

        /// <summary>
        /// Creates the automatic configuration.
        /// </summary>
        /// <param name="device">The device.</param>
        /// <returns>A list of dynamic created PDOs</returns>
        internal ArrayList CreateAutoConfig(IDeviceObject device)
        {
            ArrayList lstAutoPdoList = null;

            return lstAutoPdoList;
        }

        /// <summary>
        /// Creates the new PDO.
        /// </summary>
        /// <param name="con">conncetor</param>
        /// <param name="edsFile">Eds File</param>
        /// <param name="pdoParameter">PDO Parameter</param>
        /// <returns>created PDO entry</returns>
        private PDOEntry CreateNewPdo(IConnector con, DravevioEdsTemplateReader edsFile, ArrayList pdoParameter)
        {
            if (con == null)
                return null;

            PDOEntry pdo = null;


            //max number of possible PDOs are read from the EDS-file
            if (pdoParameter.Count < _helper.GetNrOfRXPDO())
            {
                //build referenced PDO entry which point to the same PDO parameter
                pdo = new PDOEntry();
                pdo.pdodata = new PDOData();

                int iInstance;
                if (_bReceivePDO)
                {
                    // The new PDO takes the next index after the existing ones. For example, two
                    // existing receive PDOs give 0x1402, and for transmit the base is 0x1800.
                    iInstance = 0x1400 + pdoParameter.Count;
                }
                else
                {
                    iInstance = 0x1800 + pdoParameter.Count;
                }
                //set new index to next free one
                pdo.uiPDOIndex = (UInt32)iInstance;
                //fill PDO data like COB-ID and transmit type and inhibit time... etc.
                FillPDOData(con, edsFile, pdo);


                // PDO MAPPING
                pdo.uiNumberOfPdoMapping = 0;
            }
            return pdo;
        }

        /// <summary>
        /// Fills the PDO data.
        /// </summary>
        /// <param name="con">connection</param>
        /// <param name="edsTemplateReader">EDS reader</param>
        /// <param name="pdo">PDO Entry</param>
        /// <returns>true if successful otherwise false</returns>
        private bool FillPDOData(IConnector con, DravevioEdsTemplateReader edsTemplateReader, PDOEntry pdo)
        {
            if (con == null)
                return false;

            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            IConverterToIEC di = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
            string sPDOIndex;
            int iVal;
            uint nodeId;
            int iSubNumber;
            string sLimitValue;
            bool bRet;

            try
            {
                iSubNumber = (int)pdo.uiPDOIndex;
                // COB-ID used by PDO
                sPDOIndex = edsTemplateReader.GetDefaultValue(iSubNumber, 1).ToUpperInvariant();
                if (sPDOIndex != "")
                {
                    pdo.stGenericCobID = "$NODEID+";
                    nodeId = CobIDHelper.CalcCobID(sPDOIndex);
                    nodeId &= 0xFFFF;
                    sPDOIndex = di.GetInteger(nodeId, TypeClass.UInt);
                    pdo.stGenericCobID += sPDOIndex;
                }

                // PDO transmit methode
                sPDOIndex = edsTemplateReader.GetValue(iSubNumber, 0);
                // Sub-index 0 gives the number of entries in the communication parameter. Above 2
                // an inhibit time exists at sub-index 3, and exactly 5 also gives an event timer
                // at sub-index 5.
                int iEdsParameterArrayCount = System.Convert.ToInt32(sPDOIndex, edsTemplateReader.GetBase(ref sPDOIndex));
                if (iEdsParameterArrayCount > 2)
                {
                    pdo.pdodata.bPDOInhibitTimeAvailable = true;
                    iVal = edsTemplateReader.GetParameterIntValue(iSubNumber, 3);
                    // The reader returns -1 for a missing value, so the PDO field then keeps its
                    // previous value.
                    if (iVal != -1)
                    {
                        pdo.pdodata.uiInhibitTime = (uint)iVal;
                    }
                }
                if (iEdsParameterArrayCount == 5)
                {
                    pdo.pdodata.bPDOEventTimerAvailable = true;
                    iVal = edsTemplateReader.GetParameterIntValue(iSubNumber, 5);
                    if (iVal != -1)
                    {
                        pdo.pdodata.uiEventTimer = (uint)iVal;
                    }
                }

                sLimitValue = "255";//default value

                // The transmission type at sub-index 2 is read with 255 as the default value, and
                // its low and high limits are stored as the allowed range.
                iVal = edsTemplateReader.ReadIntValue(iSubNumber, 2, sLimitValue);
                if (iVal != -1)
                {
                    pdo.pdodata.usTransmissionType = (ushort)iVal;
                }



                iVal = edsTemplateReader.GetLowLimit(iSubNumber, 2);
                if (iVal != -1)
                {
                    pdo.pdodata.uiTransmissionMinValue = (uint)iVal;
                }
                iVal = edsTemplateReader.GetHighLimit(iSubNumber, 2);
                if (iVal != -1)
                {
                    pdo.pdodata.uiTransmissionMaxValue = (uint)iVal;
                }
                // The final COB-ID is computed from the connector and the filled PDO after all
                // other fields are set.
                CobIDHelper.CalcCobID(con, pdo);
                bRet = true;
            }
            catch
            {
                // Any exception in the reads above ends filling early and is reported only through
                // the false result.
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Creates the PDO hashtable.
        /// </summary>
        private void CreatePDOHashTable()
        {
            // The table is created only once, on the first call, and later calls keep the existing
            // one.
            if (_pdohashtable == null)
            {
                _pdohashtable = new Hashtable();
            }
        }
    }
}
