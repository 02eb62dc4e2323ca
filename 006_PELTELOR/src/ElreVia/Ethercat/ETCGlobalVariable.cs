/*
 * Computes EtherCAT sizing figures for the primary project and hands them to the compiler as a
 * global constant list, and also makes sure each EtherCAT master has a cyclic task in its
 * application's task configuration. On the language model path, GetLanguageModel calls
 * CalcAllData. CalcAllData uses getMasters to find the masters, then adds up getNumberSDOFromSlave
 * and getBytesFromSlave over every slave and module below them. The results go into the
 * calculation fields, which GetLanguageModel then writes into XML. On the task path,
 * CheckTaskconfig hands each master device to CheckTaskForMaster, which uses GetTaskConfig,
 * GetTask and GetTaskToModify to find, create or update the task and its POU. The cycle time
 * stored by the two-argument CheckTaskconfig stays in place for all later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Objects;
using System.Collections;
using System.IO;
using System.Xml;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Messages;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.TaskConfig;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Provides the ETC_CONSTANTS language model for the application whose guid the constructor
    /// received, and holds the task configuration checks for EtherCAT masters.
    /// </summary>
    [TypeGuid("{6B9D2F8A-A216-4764-8CCC-BC648A3EC9BB}")]
    public class ETCGlobalVariable : ILanguageModelProvider
    {
        /// <summary>
        /// Holds only static members: the two object type guids for task and task configuration
        /// objects, and a factory that returns whatever ComponentManager creates for a guid;
        /// callers cast the result to ITaskObject or ITaskConfigObject.
        /// </summary>
        public abstract class TypeGuids
        {
            public static object CreateObject(Guid typeguid)
            {
                ComponentManager instanceMan = ComponentManager.Singleton;
                return instanceMan.CreateInstance(typeguid);
            }

            public static readonly Guid TASKOBJECT = new Guid("{98A2708A-9B18-4f31-82ED-A1465B24FA2D}");
            public static readonly Guid TASKCONFIGOBJECT = new Guid("{AE1DE277-A207-4a28-9EFB-456C06BD52F3}");
        }

        /// <summary>
        /// Set only by the one-argument constructor; the parameterless one leaves it Guid.Empty,
        /// and GetLanguageModel uses it both for the library lookup and for the compile context.
        /// </summary>
        private Guid _applicationguid;
        #region Calculation Variables

        /// <summary>
        /// CalcAllData resets these five values and then fills them, and GetLanguageModel reads
        /// them right after that call; _iMasters is a count of masters, the other four are the
        /// largest running totals seen after any master.
        /// </summary>
        private int _iMasters;
        private int _iDevCounter;
        private int _iSDOCounter;
        private int _iInputBytes;
        private int _iOutputBytes;
        /// <summary>
        /// Empty means CheckTaskForMaster reads the cycle time from each master's own parameters; a
        /// non-empty value overrides it for every master and is never cleared.
        /// </summary>
        private string _stCycleTime = String.Empty;
        /// <summary>
        /// Written as the id attribute of the global-interface element in the generated XML.
        /// </summary>
        private static Guid ETCConstantsguid = new Guid("{1D193657-FB10-4b01-99B9-7709D11D06F7}");
        #endregion

        #region LanguageModel

        public ETCGlobalVariable(Guid applicationguid)
        {
            _applicationguid = applicationguid;
        }

        /// <summary>
        /// Leaves the application guid at Guid.Empty, so GetLanguageModel then asks for the
        /// libraries and compile context of an empty guid.
        /// </summary>
        public ETCGlobalVariable()
        {

        }
        #endregion
        #region Init Calculate All

        /// <summary>
        /// Collects master objects from one of two sources and returns null, not an empty array,
        /// when none is found or the project handle is negative; CalcAllData checks for null.
        /// </summary>
        private IMetaObject[] getMasters()
        {
            ArrayList lMasterList = new ArrayList();
            // With a negative handle both searches are skipped and the method returns null.
            int iHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;

            if (iHandle >= 0)
            {
                // Directly connecting to a target
                if (ETCNotification.MasterBuffer != null)
                {
                    // Each buffered guid is read and added without any check of its type.
                    ICollection<Guid> lGuids = ETCNotification.MasterBuffer.DeviceGuids;
                    foreach (Guid guid in lGuids)
                    {
                        IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, guid);
                        lMasterList.Add(mo);
                    }
                }
                else
                {
                    // No downloaded project, it's computed out of tree
                    Guid[] aobjs = SystemInstances.ObjectMgr.GetAllObjects(iHandle);
                    // For each visible application in the project, climbs to its nearest visible
                    // device ancestor, then collects the direct children of that device whose
                    // device type equals the master type.
                    foreach (Guid objguid in aobjs)
                    {
                        IMetaObjectStub mos = SystemInstances.ObjectMgr.GetMetaObjectStub(iHandle, objguid);
                        if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType) && !typeof(IHiddenObject).IsAssignableFrom(mos.ObjectType))
                        {
                            // this is an application
                            // find parent object guid
                            IMetaObjectStub pmos = null;
                            // search first device object
                            while (mos.ParentObjectGuid != Guid.Empty)
                            {
                                // Climbing stops at the root, where the parent guid is empty; if
                                // no visible device is passed on the way, pmos stays null and the
                                // application is skipped.
                                mos = SystemInstances.ObjectMgr.GetMetaObjectStub(iHandle, mos.ParentObjectGuid);
                                if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType) && !typeof(IHiddenObject).IsAssignableFrom(mos.ObjectType))
                                {
                                    pmos = mos;
                                    break;
                                }
                            }
                            if (pmos != null)
                            {
                                // check if an ethercat device - take first device
                                IMetaObject mop = null;
                                // Only direct sub-objects of the found device are checked; masters
                                // nested deeper are not found here.
                                foreach (Guid subguid in pmos.SubObjectGuids)
                                {
                                    mop = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, subguid);
                                    if (typeof(IDeviceObject).IsAssignableFrom(mop.Object.GetType()))
                                    {
                                        IDeviceObject devicetotest = (IDeviceObject)mop.Object;
                                        if (devicetotest.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
                                        {
                                            lMasterList.Add(mop);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Copies the untyped list into a typed array for the callers.
            if (lMasterList.Count > 0)
            {
                IMetaObject[] mom = new IMetaObject[lMasterList.Count];
                for (int i = 0; i < lMasterList.Count; i++)
                    mom[i] = (IMetaObject)lMasterList[i];

                return mom;
            }
            return null;
        }


        /// <summary>
        /// Counts the SDO writes a slave or module needs. Example: with PDO assign and PDO config
        /// both true and one RxPDO whose sync manager is not -1 and which has 3 entry parameters,
        /// the count is 1 + (3 + 2) = 6, then 2 more for the Rx list make 8; no TxPDOs leaves 8,
        /// and the number from ETC_NUMBER_OF_SDO_ADDRESS is added last.
        /// </summary>
        private int getNumberSDOFromSlave(IConnector con)
        {
            int iResult = 0;
            bool isSM = false, isPDOlist = false;
            bool isSDOlistConfigMask = false;

            // A value that does not parse leaves the flag false, so that PDO mode counts as off.
            if (con.HostParameterSet.Contains((long)ETCConstants.ETC_PDOASSIGN))
            {
                String st = con.HostParameterSet.GetParameter((long)ETCConstants.ETC_PDOASSIGN).Value;
                Boolean.TryParse(st, out isSM);
            }

            if (con.HostParameterSet.Contains((long)ETCConstants.ETC_PDOCONFIG))
            {
                String st = con.HostParameterSet.GetParameter((long)ETCConstants.ETC_PDOCONFIG).Value;
                Boolean.TryParse(st, out isPDOlist);
            }
            //DevDesc includes PDO List
            if (isSM || isPDOlist)
            {
                int iRxPDOCount = 0;
                int iRxPDOEntriesCount_Async = 0;
                isSDOlistConfigMask = false;
                IParameter param;
                string st;
                int iPDOAssign = 0;
                // RxPDO parameters sit at ETC_RXPDO_ENTRIES plus multiples of ETX_RXPDO_INCREMENT;
                // the scan stops at the first missing id, so PDOs after a gap are not counted.
                while (con.HostParameterSet.Contains(ETCConstants.ETC_RXPDO_ENTRIES + iRxPDOEntriesCount_Async))
                {
                    param = con.HostParameterSet.GetParameter(ETCConstants.ETC_RXPDO_ENTRIES + iRxPDOEntriesCount_Async);
                    if (param != null)
                    {                        
                        st = param.SubElements[ETCConstants.ETC_PARAMETER_PDO_SM].Value;
                        // A value that does not parse yields 0, which is not -1, so such a PDO
                        // still counts as assigned; only an explicit -1 excludes it.
                        int.TryParse(st, out iPDOAssign);
                        if (iPDOAssign != -1)
                        {
                            isSDOlistConfigMask = true;
                            iResult = iResult + 1; // PDO Assign => 1 SDO
                            if (isPDOlist)
                            {
                                int iEntriesofRxPDO = 0;
                                // The entries of this PDO are the consecutive parameter ids
                                // starting two above the PDO's own id; the first missing id ends
                                // the count.
                                while (con.HostParameterSet.Contains(ETCConstants.ETC_RXPDO_ENTRIES + iRxPDOEntriesCount_Async + 2 + iEntriesofRxPDO))
                                    iEntriesofRxPDO++;
                                iResult = iResult + iEntriesofRxPDO + 2; // PDO List, Entries in PDO List => (n+2) SDO
                            }
                        }                        
                    }
                    iRxPDOEntriesCount_Async = iRxPDOEntriesCount_Async + (int)ETCConstants.ETX_RXPDO_INCREMENT;
                    iRxPDOCount++;
                }
                // The 2 extra SDOs are added once per direction, and only if at least one RxPDO
                // was assigned.
                if (isSDOlistConfigMask)
                {
                    iResult = iResult + 2; // write 2 more SDOs for the number of RxPDO Entries
                }

                // The TxPDO pass works like the Rx pass, starting from ETC_TXPDO_ENTRIES and
                // stepping by the same increment constant.
                iPDOAssign = 0;
                int iTxPDOCount = 0;
                int iTxPDOEntriesCount_Async = 0;
                isSDOlistConfigMask = false;
                while (con.HostParameterSet.Contains(ETCConstants.ETC_TXPDO_ENTRIES + iTxPDOEntriesCount_Async))
                {
                    IParameter param2 = con.HostParameterSet.GetParameter(ETCConstants.ETC_TXPDO_ENTRIES + iTxPDOEntriesCount_Async);
                    if (param2 != null)
                    {                        
                        st = param2.SubElements[ETCConstants.ETC_PARAMETER_PDO_SM].Value;
                        int.TryParse(st, out iPDOAssign);

                        if (iPDOAssign != -1)
                        {
                            isSDOlistConfigMask = true;
                            iResult = iResult + 1; // PDO Assign => 1 SDO

                            if (isPDOlist)
                            {
                                int iEntriesofTxPDO = 0;
                                while (con.HostParameterSet.Contains(ETCConstants.ETC_TXPDO_ENTRIES + iTxPDOEntriesCount_Async + 2 + iEntriesofTxPDO))
                                    iEntriesofTxPDO++;
                                iResult = iResult + iEntriesofTxPDO + 2; // PDO List, Entries in PDO List => (n+2) SDO
                            }
                        }
                    }
                    iTxPDOEntriesCount_Async = iTxPDOEntriesCount_Async + (int)ETCConstants.ETX_RXPDO_INCREMENT;
                    iTxPDOCount++;
                }
                if (isSDOlistConfigMask)
                {
                    iResult = iResult + 2; // write 2 more SDOs for the number of TxPDO Entries
                }
            }

            // Adds a fixed number of extra SDOs from a parameter; an empty or unparsable value
            // adds 0, and any exception while reading it is swallowed.
            if (con.HostParameterSet.Contains((long)ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS))
            {
                int iAmount = 0;
                try
                {
                    String stAmount = con.HostParameterSet.GetParameter((long)ETCConstants.ETC_NUMBER_OF_SDO_ADDRESS).Value;
                    if (stAmount != null && stAmount != "")
                        Int32.TryParse(stAmount, out iAmount);
                }
                catch { }
                iResult = iResult + iAmount;
            }
            return iResult;
        }

        /// <summary>
        /// Reads the FMMU count from the value of the base FMMU parameter; a null connector, a
        /// missing parameter, an empty string or an unparsable number all give 0.
        /// </summary>
        private int GetNumberofFMMUs(IConnector con)
        {
            if (con == null)
                return 0;

            if (con.HostParameterSet.Contains((long)ETCConstants.ETC_FMMUPARAADR))
            {
                string stFMMUNumber =
                    con.HostParameterSet.GetParameter((long)ETCConstants.ETC_FMMUPARAADR).Value;
                if (stFMMUNumber.Length != 0)
                {
                    int iFMMUNumber;
                    Int32.TryParse(stFMMUNumber, out iFMMUNumber);
                    return iFMMUNumber;
                }
            }
            return 0;
        }

        /// <summary>
        /// Sums FMMU lengths for one direction: bit 0 of an FMMU's access byte marks it as input,
        /// bit 1 as output. Example: an FMMU with access 3 and length 8 adds 8 to inputs and 8 to
        /// outputs, while access 1 adds 8 to inputs only.
        /// </summary>
        private int getBytesFromSlave(IConnector con, bool bInputs)
        {
            IConverterFromIEC convert = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            int iResult = 0;
            byte b;

            int iFMMUNumber = GetNumberofFMMUs(con);
            // The FMMU entries sit at ids base+1 through base+count, right after the parameter
            // that holds the count.
            for (uint iMULIndex = 1; iMULIndex <= iFMMUNumber; iMULIndex++)
            {
                IParameter param = con.HostParameterSet.GetParameter((long)(ETCConstants.ETC_FMMUPARAADR + iMULIndex));
                // A missing FMMU entry is skipped rather than ending the loop.
                if (param == null)
                    continue;

                // Both access and length are stored as strings and are converted with the language
                // model's IEC converter.
                ConvertHelper.ConvertToByte(convert, param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ACCESS].Value, out b);

                if (bInputs) // Inputs
                {
                    if ((byte)(b & 1) != 0)
                    {
                        string stLength = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value;
                        UInt16 iLength;
                        ConvertHelper.ConvertToUInt16(convert, stLength, out iLength);
                        iResult += iLength;
                    }

                }
                else // Outputs
                {
                    if ((byte)(b & 2) != 0)
                    {
                        string stLength = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value;
                        UInt16 iLength;
                        ConvertHelper.ConvertToUInt16(convert, stLength, out iLength);
                        iResult += iLength;
                    }
                }
            }

            return iResult;
        }

        /// <summary>
        /// Walks every master, its slaves and the modules below each slave, adding up devices, SDOs
        /// and process data bytes. The local totals are declared once before the master loop, so
        /// they keep running across masters; after each master, every field keeps the larger of its
        /// own value and the running total.
        /// </summary>
        private void CalcAllData()
        {
            int iDevCounter = 0;
            int iSDOCounter = 0;
            int iInputBytes = 0;
            int iOutputBytes = 0;
            _iMasters = 0;
            _iDevCounter = 0;
            _iSDOCounter = 0;
            _iInputBytes = 0;
            _iOutputBytes = 0;

            IMetaObject[] ams = getMasters();
            if (ams != null) // There is a Master
            {
                _iMasters = ams.Length;
                int iHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;


                for (int iMasterNr = 0; iMasterNr < ams.Length; iMasterNr++)
                {
                    IDeviceObject device = (IDeviceObject)ams[iMasterNr].Object;
                    if (device != null)
                    {
                        // Taken from whichever connector carries the LRW parameter; if several do,
                        // the last one read decides.
                        bool bLRW = false;
                        foreach (IConnector connector in device.Connectors)
                        {
                            if (connector.HostParameterSet.Contains((long)ETCConstants.ETC_MASTER_USELRW))
                                Boolean.TryParse(
                                    connector.HostParameterSet.GetParameter((long)ETCConstants.ETC_MASTER_USELRW).Value,
                                    out bLRW);
                        }

                        foreach (IConnector connector in device.Connectors)
                        {
                            // Only connectors in the parent role are walked, since their adapters
                            // list the slaves of this master.
                            if (connector.ConnectorRole != ConnectorRole.Parent)
                            {
                                continue;
                            }
                            foreach (IAdapter parameterSet1 in connector.Adapters)
                            {
                                // Slaves
                                for (int cnt = 0; cnt < parameterSet1.Modules.Length; cnt++)
                                {
                                    IMetaObject slave = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, parameterSet1.Modules[cnt]);

                                    IDeviceObject sldevice = (IDeviceObject)slave.Object;
                                    if (sldevice != null)
                                    {
                                        iDevCounter++; // the slave itself; the modules below it are counted next
                                        // Only the slave's first connector supplies its SDO count
                                        // and byte sizes.
                                        IConnector slavecon = sldevice.Connectors[0];
                                        if (slavecon != null)
                                        {
                                            iSDOCounter += getNumberSDOFromSlave(slavecon);
                                            iInputBytes += getBytesFromSlave(slavecon, true);
                                            iOutputBytes += getBytesFromSlave(slavecon, false);
                                            if (bLRW)
                                            {
                                                // With LRW on, both running totals are raised to the
                                                // larger one, e.g. inputs 10 and outputs 4 become 10
                                                // and 10; because the totals are cumulative, they
                                                // stay equal from then on.
                                                if (iInputBytes > iOutputBytes) iOutputBytes = iInputBytes;
                                                else iInputBytes = iOutputBytes;
                                            }
                                        }
                                    }

                                    // IOM and Module
                                    foreach (IConnector con in sldevice.Connectors)
                                    {
                                        foreach (IAdapter parameterSet2 in con.Adapters)
                                        {
                                            // Every module under any of the slave's connectors
                                            // first counts as a device; modules whose product code
                                            // is "0" are then subtracted again and add no SDOs or
                                            // bytes.
                                            iDevCounter += parameterSet2.Modules.Length;
                                            for (int cnt2 = 0; cnt2 < parameterSet2.Modules.Length; cnt2++)
                                            {
                                                IMetaObject module =
                                                    SystemInstances.ObjectMgr.GetObjectToRead(iHandle, parameterSet2.Modules[cnt2]);
                                                IDeviceObject moddevice = (IDeviceObject)module.Object;
                                                if (moddevice != null)
                                                {
                                                    bool bIgnore = false;                                                    
                                                    // Only the module's first connector is checked for
                                                    // the product code and used for sizing.
                                                    if (moddevice.Connectors[0].HostParameterSet.Contains((long)ETCConstants.ETC_PRODUCTCODESLAVE))
                                                    {
                                                        string st = moddevice.Connectors[0].HostParameterSet.GetParameter((long)ETCConstants.ETC_PRODUCTCODESLAVE).Value;
                                                        if (st == "0")
                                                        {
                                                            iDevCounter--;
                                                            bIgnore = true;
                                                        }
                                                    }
                                                    if (!(bIgnore))
                                                    {
                                                        IConnector modcon = moddevice.Connectors[0];
                                                        if (modcon != null)
                                                        {
                                                            iSDOCounter += getNumberSDOFromSlave(modcon);
                                                            iInputBytes += getBytesFromSlave(modcon, true);
                                                            iOutputBytes += getBytesFromSlave(modcon, false);
                                                            // Applies the same LRW evening as for slaves, this
                                                            // time after each module.
                                                            if (bLRW)
                                                            {
                                                                if (iInputBytes > iOutputBytes)
                                                                    iOutputBytes = iInputBytes;
                                                                else iInputBytes = iOutputBytes;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Keeps the largest running total seen after any master.
                    if (iDevCounter > _iDevCounter) _iDevCounter = iDevCounter;
                    if (iSDOCounter > _iSDOCounter) _iSDOCounter = iSDOCounter;
                    if (iInputBytes > _iInputBytes) _iInputBytes = iInputBytes;
                    if (iOutputBytes > _iOutputBytes) _iOutputBytes = iOutputBytes;
                }




            }
        }
        #endregion

        #region TaskConfiguration

        /// <summary>
        /// Starts from the master's parent device and searches its children's children for an
        /// application. If the parent's driver info names an IO application, only that one matches;
        /// otherwise any application matches. The out guid is set to each matching application even
        /// when it holds no task configuration, so the caller can create one there; the first task
        /// configuration child found is returned, else null.
        /// </summary>
        private IMetaObject GetTaskConfig(IDeviceObject masterdevice, out Guid ApplicationGuid)
        {
            ApplicationGuid = Guid.Empty;
            int iHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (masterdevice != null && masterdevice.MetaObject.ParentObjectGuid != Guid.Empty)
            {
                IMetaObject devmo = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, masterdevice.MetaObject.ParentObjectGuid);
                if (devmo != null)
                {
                    Guid ioapp = Guid.Empty;

                    // The IO application is read only when the parent is an IDeviceObject2 whose
                    // driver info is an IDriverInfo5; otherwise ioapp stays empty and any
                    // application is accepted.
                    if (devmo.Object is IDeviceObject2)
                    {
                        IDriverInfo5 driversettings = (devmo.Object as IDeviceObject2).DriverInfo as IDriverInfo5;
                        if (driversettings != null)
                            ioapp = driversettings.IoApplication;
                    }

                    foreach (Guid oguidl1 in devmo.SubObjectGuids)
                    {
                        IMetaObject modlibL1 = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, oguidl1);
                        if (modlibL1 != null)
                        {
                            foreach (Guid oguidl2 in modlibL1.SubObjectGuids)
                            {
                                IMetaObject appl = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, oguidl2);
                                if (appl != null && typeof(IApplicationObject).IsAssignableFrom(appl.Object.GetType()))
                                {
                                    // With an empty ioapp, the guid is overwritten by each
                                    // application passed, so the last one scanned is reported when
                                    // none of them has a task configuration.
                                    if (oguidl2 == ioapp || ioapp == Guid.Empty)
                                    {
                                        ApplicationGuid = oguidl2;
                                        foreach (Guid oguidl3 in appl.SubObjectGuids)
                                        {
                                            IMetaObject taskconfig = SystemInstances.ObjectMgr.GetObjectToRead(iHandle, oguidl3);
                                            if (taskconfig != null && typeof(ITaskConfigObject).IsAssignableFrom(taskconfig.Object.GetType()))
                                                return taskconfig;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Returns a read-only copy of the first direct child of the task configuration that is a
        /// task and whose name matches, ignoring case; null if none.
        /// </summary>
        public static IMetaObject GetTask(string stName, IMetaObject moTaskConfig)
        {
            int iHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            foreach (Guid oguid in moTaskConfig.SubObjectGuids)
            {
                IMetaObjectStub subtask = SystemInstances.ObjectMgr.GetMetaObjectStub(iHandle, oguid);
                if (typeof(ITaskObject).IsAssignableFrom(subtask.ObjectType) && subtask.Name.ToUpperInvariant() == stName.ToUpperInvariant())
                    return SystemInstances.ObjectMgr.GetObjectToRead(iHandle, subtask.ObjectGuid);
            }
            return null;
        }


        /// <summary>
        /// Same lookup as GetTask, but returns the object opened for modification, which the caller
        /// must commit with SetObject.
        /// </summary>
        public static IMetaObject GetTaskToModify(string stName, IMetaObject moTaskConfig)
        {
            int iHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            foreach (Guid oguid in moTaskConfig.SubObjectGuids)
            {
                IMetaObjectStub subtask = SystemInstances.ObjectMgr.GetMetaObjectStub(iHandle, oguid);
                if (typeof(ITaskObject).IsAssignableFrom(subtask.ObjectType) && subtask.Name.ToUpperInvariant() == stName.ToUpperInvariant())
                    return SystemInstances.ObjectMgr.GetObjectToModify(iHandle, subtask.ObjectGuid);
            }
            return null;
        }

        /// <summary>
        /// Stores the cycle time in a field before checking; it stays set for later calls of the
        /// one-argument overload.
        /// </summary>
        public void CheckTaskconfig(bool bCompleteCheck, String stCycleTime)
        {
            _stCycleTime = stCycleTime;
            CheckTaskconfig(bCompleteCheck);
        }

        /// <summary>
        /// Hands every device of master type in the primary project to CheckTaskForMaster under its
        /// object name. With bCompleteCheck false, no task configuration, task or POU is created,
        /// and only the timing of an existing task is corrected.
        /// </summary>
        public void CheckTaskconfig(bool bCompleteCheck)
        {

            int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            // Directly connecting to a target or project opened
            if (handle >= 0)
            {
                Guid[] aobjs = SystemInstances.ObjectMgr.GetAllObjects(handle);
                foreach (Guid objguid in aobjs)
                {
                    IMetaObjectStub mos = SystemInstances.ObjectMgr.GetMetaObjectStub(handle, objguid);
                    if (typeof(IDeviceObject).IsAssignableFrom(mos.ObjectType))
                    {
                        // this is a device
                        IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(handle, objguid);
                        if (typeof(IDeviceObject).IsAssignableFrom(mo.Object.GetType()))
                        {
                            IDeviceObject device = (IDeviceObject)mo.Object;
                            if (device.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
                            {
                                CheckTaskForMaster(device, mo.Name, bCompleteCheck);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The task is named after the master object, and its POU call is that name plus
        /// ".EtherCAT_Task", e.g. master "EtherCAT_Master" gives POU
        /// "EtherCAT_Master.EtherCAT_Task".
        /// </summary>
        private void CheckTaskForMaster(IDeviceObject device, string strObjectName, bool bCompleteCheck)
        {
            string strTaskName = strObjectName;
            string strTaskPou = strObjectName + ".EtherCAT_Task";
            string strCycleTime = string.Empty;

            if (_stCycleTime == String.Empty)
            {
                IConnector conn = null;
                // If several connectors of master type have parameters, the last one in the list
                // provides the cycle time; if none does, the cycle time stays empty.
                for (int i = 0; i < device.Connectors.Count; i++)
                {
                    if (device.Connectors[i].ModuleType == ETCConstants.MASTER_TYPE &&
                        device.Connectors[i].HostParameterSet.Count > 0)
                    {
                        conn = device.Connectors[i];
                    }
                }

                // Cycle time has been defined and found
                if (conn != null && conn.HostParameterSet.Contains((long)ETCConstants.ETC_MASTER_CYCLETIME))
                    strCycleTime = conn.HostParameterSet.GetParameter((long)ETCConstants.ETC_MASTER_CYCLETIME).Value;
            }
            else
            {
                strCycleTime = _stCycleTime;
            }

            // The check is skipped for this master when any connector's disable-task-generation
            // parameter parses as true.
            foreach (IConnector conn in device.Connectors)
            {
                if (conn.HostParameterSet.Contains((long)ETCConstants.ETC_MASTER_DISABLETASKGENERATION))
                {
                    string st = conn.HostParameterSet.GetParameter((long)ETCConstants.ETC_MASTER_DISABLETASKGENERATION).Value;
                    if (!String.IsNullOrEmpty(st))
                    {
                        bool b;
                        Boolean.TryParse(st, out b);
                        if (b)
                            return;
                    }
                }
            }

            int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            IMetaObject moTask = null;
            Guid All;
            IMetaObject moTaskConfig = null;

            try
            {
                // All receives the guid of the application that was found, which is where a
                // missing task configuration gets created.
                moTaskConfig = GetTaskConfig(device, out All);

                if (moTaskConfig == null)
                {
                    // A task configuration is created only in a complete check and only when an
                    // application was found; the lookup is then repeated, and if it still fails an
                    // error naming the application is logged.
                    if (bCompleteCheck && All != Guid.Empty)
                    {
                        ITaskConfigObject d = (ITaskConfigObject)TypeGuids.CreateObject(TypeGuids.TASKCONFIGOBJECT);
                        SystemInstances.ObjectMgr.AddObject(handle, All, Guid.NewGuid(), d, Strings.TaskConfigEditorFactoryName);

                        moTaskConfig = GetTaskConfig(device, out All);
                        if (moTaskConfig == null)
                        {
                            IMetaObject mo =
                                SystemInstances.ObjectMgr.GetObjectToRead(handle, All);
                            string stTest = Strings.ErrorNoTaskconfig;
                            stTest = String.Format(stTest, mo == null ? "" : mo.Name);
                            EtherCATMessage error = new EtherCATMessage(stTest, Severity.Error);
                            SystemInstances.MessageStorage.AddMessage(EtherCATMessageCategory.Instance, error);
                        }
                    }
                }
                if (moTaskConfig != null)
                {
                    moTask = GetTask(strTaskName, moTaskConfig);
                    if (moTask == null)
                    {
                        // if no task exists, create a new one
                        if (bCompleteCheck)
                        {
                            // A new task is cyclic with priority "0", no watchdog, and the
                            // master's cycle time as its interval in microseconds; it is looked up
                            // again after adding to confirm it exists.
                            ITaskObject objectTask = (ITaskObject)TypeGuids.CreateObject(TypeGuids.TASKOBJECT);
                            objectTask.Interval = strCycleTime;
                            objectTask.KindOf = KindOfTask.Cyclic;
                            objectTask.Priority = "0";
                            objectTask.IntervalUnit = "µs";
                            objectTask.Watchdog.Enabled = false;

                            SystemInstances.ObjectMgr.AddObject(handle, moTaskConfig.ObjectGuid, Guid.NewGuid(), objectTask, strTaskName);

                            moTask = GetTask(strTaskName, moTaskConfig);
                            if (moTask == null)
                            {
                                String stTest = Strings.ErrorCreateTaskFailure;
                                EtherCATMessage error = new EtherCATMessage(string.Format(stTest, strTaskName, ""),
                                                                 Severity.Information);
                                SystemInstances.MessageStorage.AddMessage(EtherCATMessageCategory.Instance, error);
                            }
                        }


                    }
                }
            }
            catch (Exception e)
            {
                // Any exception during lookup or creation is logged only as information; the
                // method then goes on to the POU step with whatever was found before the failure.
                String stTest = Strings.ErrorCreateTaskFailure;
                EtherCATMessage error = new EtherCATMessage(String.Format(stTest, strTaskName, e.Message), Severity.Information);
                SystemInstances.MessageStorage.AddMessage(EtherCATMessageCategory.Instance, error);
            }
            if (moTaskConfig != null && moTask != null)
            {
                ITaskObject task = (ITaskObject)moTask.Object;
                // The name is checked again on the loaded task object, ignoring case, before
                // anything is changed.
                if (task != null && task.Name.ToUpperInvariant() == strTaskName.ToUpperInvariant())
                {


                    bool bCreatePou = true;
                    bool bModify = false;
                    // Check if pou already exists
                    foreach (IPouObject pou in task.POUs)
                    {
                        if (pou.Name.ToUpperInvariant() == strTaskPou.ToUpperInvariant())
                            bCreatePou = false;
                    }

                    // Without a complete check the POU is never added; only timing corrections can
                    // apply.
                    if (!bCompleteCheck) bCreatePou = false;

                    // Check time
                    if (task.Priority != "0" || task.IntervalUnit != "µs" || task.Interval != strCycleTime)
                        bModify = true;


                    // Timing counts as wrong whenever priority, unit or interval differ from "0",
                    // µs and the cycle time, so an empty cycle time is written as well.
                    if (bCreatePou || bModify)
                    {

                        // Need to check if task config is opened in an editor
                        bool bEdOpened = false;
                        // If an editor is open on the task, the change goes through that editor's
                        // object and is saved by the editor; if several editors match, the last
                        // one is used.
                        IEditor[] alleditors = SystemInstances.Engine.EditorManager.GetEditors();
                        IEditor ed = null;
                        foreach (IEditor editor in alleditors)
                        {
                            if (editor.ObjectGuid == moTask.ObjectGuid)
                            {
                                bEdOpened = true;
                                ed = editor;
                            }
                                
                        }

                        IMetaObject mo = null;
                        if (bEdOpened)
                            mo = ed.GetObjectToModify();
                        else
                            mo = GetTaskToModify(strTaskName, moTaskConfig);

                        if (mo != null)
                        {
                            ITaskObject modTask = (ITaskObject)mo.Object;
                            if (modTask != null)
                            {
                                if (bCreatePou)
                                {
                                    IPouObject pou = modTask.CreatePOU(strTaskPou);
                                    pou.Comment = strTaskPou;
                                    // The POU is inserted at position 0, so it comes first in the
                                    // task's POU list.
                                    modTask.POUs.Insert(0, pou);
                                }

                                if (bModify)
                                {
                                    modTask.Interval = strCycleTime;
                                    modTask.Priority = "0";
                                    modTask.IntervalUnit = "µs";
                                }

                                if (bEdOpened)
                                {
                                    // Saving through the editor stores the change, so the
                                    // SetObject call below is skipped.
                                    ed.Save(true);
                                    return;
                                }
                                // Commits the object taken for modification back to the project.
                                SystemInstances.ObjectMgr.SetObject(mo, true);
                            }
                        }
                    }
                }
            }
        }



        #endregion

        #region ILanguageModelProvider
        
        public string GetLanguageModel()
        {
            int iHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            ILibraryLoader3 ll = (ILibraryLoader3)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ILibraryLoader).FullName);
            string[] alibs = ll.GetReferencedLibraries(iHandle, _applicationguid, null, null);
            string st = String.Empty;
            foreach (string stl in alibs)
            {
                if (stl.ToUpperInvariant().Contains("IODRVETHERCAT,"))
                {
                    st = stl;
                }
            }
            if (st != String.Empty)
            {
                StringWriter swriter = new StringWriter();
                XmlTextWriter xwriter = new XmlTextWriter(swriter);
                xwriter.WriteStartElement("language-model");
                xwriter.WriteAttributeString("library-id", st);

                xwriter.WriteStartElement("global-interface");
                xwriter.WriteAttributeString("id", XmlConvert.ToString(ETCConstantsguid));
                xwriter.WriteAttributeString("name", "ETC_CONSTANTS");
                StringBuilder sb = new StringBuilder();
                CalcAllData();
                string tmpl = "attribute '{0}' := '{1}'";
                string sattr = "{" + String.Format(tmpl, CompileAttributes.ATTRIBUTE_SIGNATURE_FLAG, 256) + "}\r\n";
                sb.Append(sattr);

                sb.Append("VAR_GLOBAL CONSTANT\r\n");
                sb.Append(String.Format("_ETC_NUMBER_OF_MASTERS : INT := {0};\r\n", _iMasters));
                // The slave count is never written as 0; with no slaves it is reported as 1.
                sb.Append(String.Format("_ETC_NUMBER_OF_SLAVES : INT := {0};\r\n", _iDevCounter == 0 ? 1 : _iDevCounter));
                sb.Append(String.Format("_ETC_NUMBER_OF_SDO : INT := {0};\r\n", _iSDOCounter));
                sb.Append(String.Format("_ETC_NUMBER_OF_INPUT_BYTES : INT := {0};\r\n", _iInputBytes));
                sb.Append(String.Format("_ETC_NUMBER_OF_OUTPUT_BYTES : INT := {0};\r\n", _iOutputBytes));
                ICompileContext cc = SystemInstances.LanguageModelMgr.GetCompileContext(_applicationguid);
                Boolean bIntelByteOrder = true;
                // Intel byte order is the default and is turned off only when a compile context
                // with a code generator reports Motorola byte order.
                if (cc != null && cc.Codegenerator != null && cc.Codegenerator.MotorolaByteOrder)
                {
                    bIntelByteOrder = false;
                }
                // Boolean.ToString writes True or False as the constant's initial value.
                sb.Append(String.Format("_ETC_SYSTEM_HAS_INTEL_BYTEORDER : BOOL := {0};\r\n", bIntelByteOrder.ToString()));

                sb.Append("END_VAR");
                xwriter.WriteElementString("interface", sb.ToString());
                xwriter.WriteEndElement();
                xwriter.WriteEndElement();
                // Closing the XML writer flushes it, so the StringWriter holds the complete
                // document when it is read.
                xwriter.Close();

                string stconst = swriter.ToString();
                return stconst;
            }

            return String.Empty;

        }

        #endregion
    }
}
