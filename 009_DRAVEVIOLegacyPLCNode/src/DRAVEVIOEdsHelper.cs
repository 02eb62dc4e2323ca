/*
 * Builds an in-memory object directory for a device from its EDS template reader. The result is an
 * ArrayList of groups, one ArrayList of SDOITEM per object index. CreateObjectDirectory first adds
 * every object the reader lists, then carves module objects into bit slices for each loaded
 * submodule whose name matches an EDS module product name. _SubIndexCounts holds a running bit
 * total per index, so each slice starts where the previous one for that index ended, including
 * slices from an earlier module. The directory is cached in _sdoarray after the first build, and
 * most public members pass calls straight to the reader.
 */
using System;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using System.Collections;
using System.Collections.Generic;
using _3S.CoDeSys.EdsFiles;
using System.Windows.Forms;

namespace DRAVEVIO.LegacyPLCNode
{
    public class DRAVEVIOEdsHelper : SubModuleHelper
    {
        IDeviceObject _device = null;
        DravevioEdsTemplateReader _edsSettingsReader = null;
        /// <summary>
        /// Keys are the object index as a ulong shifted left by 16 bits, and values are the bits
        /// assigned so far to that index. For example, index 0x2000 is stored under key 0x20000000.
        /// </summary>
        Hashtable _SubIndexCounts = new Hashtable();
        /// <summary>
        /// Stays null until CreateObjectDirectory first runs. After that it holds the groups, and
        /// later calls return it unchanged.
        /// </summary>
        ArrayList _sdoarray = null;
        /// <summary>
        /// Static, so once set it is shared by every helper instance in the process.
        /// </summary>
        private static bool _bFileMissing = false;
        /// <summary>
        /// The reader is created here from the device, so every reader accessor returns it from
        /// construction on.
        /// </summary>
        public DRAVEVIOEdsHelper(IDeviceObject device)
        {
            _device = device;
            _edsSettingsReader = new DravevioEdsTemplateReader(_device);
        }
        /// <summary>
        /// returns the EDS Reader class
        /// </summary>
        public DravevioEdsTemplateReader EdsTemplateReader
        {
            get { return _edsSettingsReader; }
        }
        public IDeviceObject Device
        {
            get { return _device; }
        }
        /// <summary>
        /// gets the current eds reader
        /// </summary>
        /// <returns></returns>
        public DravevioEdsTemplateReader OpenEdsFile()
        {
            // Only when no reader exists does this look up the device's file registered under the
            // common EDS key.
            if (_edsSettingsReader == null)
            {
                if (_device != null && _device.DeviceInfo != null && _device.DeviceInfo.AdditionalFiles != null)
                {
                    IRepositoryFileReference edsFile = _device.DeviceInfo.AdditionalFiles[CANConstants.FILEKEY_COMMON_EDS];
                    if (edsFile != null)
                    {
                        try
                        {
                            if (!_bFileMissing)
                            {
                            }
                        }
                        catch
                        {
                            // Reports the resource message through the engine's message service
                            // and sets the static flag shared across instances.
                            SystemInstances.Engine.MessageService.Error(Properties.Resources.EDSFileNotFound);
                            _bFileMissing = true;
                        }
                    }
                }
            }

            // Returns the same reader object that EdsTemplateReader and EDSTemplate expose, or
            // null if none exists.
            return _edsSettingsReader;

        }

        public DravevioEdsTemplateReader EDSTemplate
        {
            get
            {
                return _edsSettingsReader;
            }
        }

        /// <summary>
        /// Reads the running bit total for an index and returns 0 when nothing has been recorded
        /// yet. CreateObjectDirectory uses this to find where the next slice starts.
        /// </summary>
        private int GetActBitCountFromModules(int iIndex)
        {
            // Builds the same ulong key as AddActBitCountToModule. Both sides must use ulong so
            // the boxed Hashtable keys compare equal.
            ulong name = Convert.ToUInt64(iIndex);
            name = name << 16;
            if (!_SubIndexCounts.Contains(name))
                return 0;
            return Convert.ToInt32(_SubIndexCounts[name]);
        }

        /// <summary>
        /// calculates the actual bit count for the index in a module
        /// </summary>
        /// <param name="iIndex">the index in the eds file</param>
        /// <param name="iNumberOfBits">the mount of bits of this value</param>
        private void AddActBitCountToModule(int iIndex, int iNumberOfBits)
        {
            ulong name = Convert.ToUInt64(iIndex);
            name = name << 16;
            // An existing total is replaced by the old value plus the new bits. For example,
            // recording 8 bits and then 4 bits leaves 12.
            if (_SubIndexCounts.Contains(name) == true)
            {
                int oldvalue = Convert.ToInt32(_SubIndexCounts[name]);
                _SubIndexCounts.Remove(name);
                _SubIndexCounts.Add(name, oldvalue + iNumberOfBits);
            }
            else
            {
                _SubIndexCounts.Add(name, iNumberOfBits);
            }
        }
        /// <summary>
        /// gets the Data Type Name
        /// </summary>
        /// <param name="item">SDOITEM to set the Size automatile</param>
        /// <param name="nIndex">Entry Index</param>
        /// <param name="nSubIndex">SubIndex</param>
        /// <returns></returns>
        public string GetDataType(SDOITEM item, int iIndex, int iSubIndex)
        {
            // The reader's numeric type index drives the switch below. uiSize is set in bits.
            int iDataIndex = _edsSettingsReader.GetDataTypeIndex(iIndex, iSubIndex);
            // A null item is replaced by a local one, so in that case the caller only gets the
            // returned type name.
            if (item == null)
            {
                item = new SDOITEM();
            }
            // Cases map one index to one name and bit size. For example, 6 gives "UINT" with 16
            // bits, and 22 gives a three-element USINT array of 24 bits.
            switch (iDataIndex)
            {
                case 1:
                    item.uiSize = 1;
                    item.sDataType = "BIT";
                    break;
                case 2:
                    item.uiSize = 8;
                    item.sDataType = "SINT";
                    break;
                case 3:
                    item.uiSize = 16;
                    item.sDataType = "INT";
                    break;
                case 4:
                    item.uiSize = 32;
                    item.sDataType = "DINT";
                    break;
                case 5:
                    item.uiSize = 8;
                    item.sDataType = "USINT";
                    break;
                case 6:
                    item.uiSize = 16;
                    item.sDataType = "UINT";
                    break;
                case 7:
                    item.uiSize = 32;
                    item.sDataType = "UDINT";
                    break;
                case 8:
                    item.uiSize = 32;
                    item.sDataType = "REAL";
                    break;
                case 16:
                    item.uiSize = 24;
                    item.sDataType = "ARRAY [1..3] OF SINT";
                    break;
                case 22:
                    item.uiSize = 24;
                    item.sDataType = "ARRAY [1..3] OF USINT";
                    break;
                case 17:
                    item.uiSize = 64;
                    item.sDataType = "LREAL";
                    break;
                case 21:
                    item.uiSize = 64;
                    item.sDataType = "LINT";
                    break;
                case 27:
                    item.uiSize = 64;
                    item.sDataType = "LWORD";
                    break;
                case 18:
                    item.uiSize = 40;
                    item.sDataType = "ARRAY [1..5] OF SINT";
                    break;
                case 24:
                    item.uiSize = 40;
                    item.sDataType = "ARRAY [1..5] OF USINT";
                    break;
                case 19:
                    item.uiSize = 48;
                    item.sDataType = "ARRAY [1..6] OF SINT";
                    break;
                case 25:
                    item.uiSize = 48;
                    item.sDataType = "ARRAY [1..6] OF USINT";
                    break;
                case 20:
                    item.uiSize = 56;
                    item.sDataType = "ARRAY [1..7] OF SINT";
                    break;
                case 26:
                    item.uiSize = 56;
                    item.sDataType = "ARRAY [1..7] OF USINT";
                    break;
                case 12:
                    item.uiSize = 48;
                    item.sDataType = "TIME_OF_DAY";
                    break;
                case 13:
                    item.uiSize = 48;
                    item.sDataType = "TIME_DIFFERENCE";
                    break;
                // Any index not listed leaves size 0 and an empty type name. Callers therefore get
                // no data type for unknown entries.
                default:
                    item.uiSize = 0;
                    item.sDataType = "";
                    break;
            }
            return item.sDataType;
        }
        /// <summary>
        /// Fills the SDOITEM information from the EDS file and returns it
        /// </summary>
        /// <param name="iIndex">Entry Index</param>
        /// <param name="iSubIndex">SubIndex</param>
        /// <returns></returns>
        SDOITEM GetItemData(int iIndex, int iSubIndex, int iMaxSub)
        {
            SDOITEM item = new SDOITEM();
            item.uiIndex = (uint)iIndex;
            // For an object with subentries, subindex 0 is turned into -1 so the reader is asked
            // about the object's own entry. Only real subindexes above 0 later receive a type and
            // default.
            if (iMaxSub > 0)
            {
                if (iSubIndex == 0)
                {
                    iSubIndex = -1;
                }
            }
            item.bIsMappable = _edsSettingsReader.GetPDOMapping(iIndex, iSubIndex);
            item.bIsWritable = _edsSettingsReader.GetAccessTypeString(iIndex, iSubIndex).ToUpperInvariant().Contains("W");
            // Plain objects (iMaxSub 0) and subentries get a type, size and default. The object
            // header of an array gets empty strings instead.
            if ((iMaxSub == 0) || (iSubIndex > 0))
            {
                GetDataType(item, iIndex, iSubIndex);
                string def = _edsSettingsReader.GetDefaultValue(iIndex, iSubIndex);
                // The whole default is uppercased and the hex prefix is rewritten as an IEC
                // literal. For example, "0x1f" becomes "16#1F".
                def = def.ToUpperInvariant().Replace("0X","16#");
                item.sDefault = def;
                item.sValue = def;
            }
            else //Array
            {
                item.sDataType = "";
                item.sDefault = "";
                item.sValue = "";
            }
            item.sFlags = _edsSettingsReader.GetAccessTypeString(iIndex, iSubIndex).ToUpperInvariant();
            // An access string of "0" is stored as an empty flag string.
            if (item.sFlags == "0")
                item.sFlags = "";
            item.sName = _edsSettingsReader.GetParameterName(iIndex, iSubIndex);
            // -1 was only used to address the reader. The stored subindex becomes 0 because
            // usSubIndex is unsigned.
            if (iSubIndex == -1)
            {
                iSubIndex = 0;
            }
            item.usSubIndex = (ushort)iSubIndex;
            return item;
        }
        /// <summary>
        /// Searches all Entries in the array by Index
        /// </summary>
        /// <param name="uiIndex">filter for Index</param>
        /// <returns></returns>
        ArrayList FindItemsInArray(uint uiIndex)
        {
            // A linear scan where each group is identified by the index of its first item. It
            // returns null when no group has that index yet.
            for (Int32 i = 0; i < _sdoarray.Count; i++)
            {
                ArrayList fields = (ArrayList)_sdoarray[i];
                if (fields.Count > 0)
                {
                    SDOITEM element = (SDOITEM)fields[0];
                    if (element.uiIndex == uiIndex)//Wir sind noch im gleichen Eintrag
                        return fields;
                }
            }
            return null;
        }
        /// <summary>
        /// Adds the SDO Items to the array with all entries
        /// </summary>
        /// <param name="iIndex">index in the eds file</param>
        /// <param name="iSubIndex">Sub Index in the eds file</param>
        void AddSDOItem(int iIndex, int iSubIndex, int iMaxSub)
        {
            // Items are appended to the group for their index. A new group is created at the end
            // of _sdoarray, so groups keep the order in which indexes were first added.
            SDOITEM item = GetItemData(iIndex, iSubIndex, iMaxSub);
            ArrayList fields = FindItemsInArray((uint)iIndex);
            if (fields == null)
            {
                fields = new ArrayList();
                _sdoarray.Add(fields);
            }
            fields.Add(item);
        }
        /// <summary>
        /// Search the object directory for all valid entries with the given index
        /// </summary>
        /// <param name="iIndex">index in the object directory</param>
        /// <param name="module">the module object</param>
        SDOITEM AddModule(int iIndex, RemoteModules module)
        {
            // Returns the header item of the group for iIndex, creating the group if needed.
            // CreateObjectDirectory uses the header's name as the prefix for slice names.
            SDOITEM element=null;
            ArrayList fields = FindItemsInArray((uint)iIndex);
            // A new header takes its name and index from the reader. Its type, default, flags and
            // value are cleared, it is marked neither mappable nor writable, and it is tied to the
            // module.
            if (fields == null)
            {
                element = GetItemData(iIndex, 0, 0);
                element.bIsMappable = false;
                element.bIsWritable = false;
                element.module = module;
                element.sDataType = "";
                element.sDefault = "";
                element.sFlags = "";
                element.sValue = "";
                fields = new ArrayList();
                _sdoarray.Add(fields);
                fields.Add(element);
            }
            else
            {
                // An existing but empty group returns null, and the caller then names slices after
                // the module alone.
                if (fields.Count > 0)
                {
                    element = (SDOITEM)fields[0];
                }
            }
            return element;
        }
        /// <summary>
        /// Search the object directory for all valid entries with the given index
        /// </summary>
        /// <param name="iIndex">index in the object directory</param>
        /// <param name="iSubIndex">subindex to the index in the object directory</param>
        /// <param name="stName">name of the element</param>
        /// <param name="iStartBit">first bit of the element within its subindex</param>
        /// <param name="iNumberOfBits">number of bits of the element</param>
        /// <param name="module">the module object</param>
        void AddModuleItem(int iIndex,int iSubIndex,string stName, int iStartBit, int iNumberOfBits, RemoteModules module)
        {
            // Nothing is added when no group exists for the index. CreateObjectDirectory calls
            // AddModule first so the group is there.
            ArrayList fields = FindItemsInArray((uint)iIndex);
            if (fields == null)
            {
                return;
            }
            else
            {
                // Reader data for the subindex is taken first. The name and module are then
                // overwritten with the slice's own values.
                SDOITEM item = GetItemData(iIndex, iSubIndex, 0);
                item.uiStartBit = (uint)iStartBit;
                AddActBitCountToModule(iIndex, iNumberOfBits);
                // The end bit is exclusive here. For example, start 4 with 3 bits gives uiEndBit
                // 7, while the slice name built by the caller shows the inclusive end, 6.
                item.uiEndBit = item.uiStartBit + (uint)iNumberOfBits;
                item.sName = stName;
                item.module = module;
                fields.Add(item);
            }
        }

        /// <summary>
        /// Read all modules from the modulelist
        /// </summary>
        public ArrayList CreateObjectDirectory()
        {
            // Reassigns the field from OpenEdsFile and returns null when no reader is available.
            _edsSettingsReader = OpenEdsFile();
            if (_edsSettingsReader == null)
                return null;

            // A directory that was already built is returned as is, so module slices are never
            // added twice to the bit totals.
            if (_sdoarray != null)
                return _sdoarray;

            _sdoarray = new ArrayList();
            // Reader object numbers are 1-based. GetObjectIndexInRange turns the i-th supported
            // object into its index within 0 to 65535.
            int i = 1;
            while (i <= _edsSettingsReader.SupportedObjects)
            {
                int iIndex = (int)_edsSettingsReader.GetObjectIndexInRange(0, 65535, i);
                // Index 0x1027 is left out of both the plain object pass and the module pass.
                if (iIndex != 0x1027)
                {
                    // Subindexes 0 to iMaxSub-1 are tried, and only those the reader reports with
                    // HasObject are added.
                    int iMaxSub = _edsSettingsReader.GetSubNumber(iIndex, true);
                    int j = 0;
                    while (j < iMaxSub)
                    {
                        if (_edsSettingsReader.HasObject(iIndex, j))
                        {
                            AddSDOItem(iIndex, j, iMaxSub);
                        }
                        j++;
                    }
                    // Objects without subindexes are added once through subindex -1, which
                    // GetItemData stores as subindex 0.
                    if (iMaxSub == 0)
                    {
                        if (_edsSettingsReader.HasObject(iIndex, -1))
                        {
                            AddSDOItem(iIndex, -1, iMaxSub);
                        }
                    }
                }
                i++;
            }
            // Module slices are only built when the reader reports modules. LoadSubModules from
            // the base class must run before GetSubModuleCount and GetSubModule are used.
            if (_edsSettingsReader.bHasModules)
            {
                LoadSubModules(_device);
                for (var m = 0; m < GetSubModuleCount; m++)
                {
                    // EDS module numbers are 1-based. Each submodule is compared with every EDS
                    // module, so a name that appears twice in the EDS produces slices for each
                    // match.
                    for (var j = 1; j <= _edsSettingsReader.GetNrOfSupportedModules(); j++)
                    {
                        {
                            if (GetSubModule(m).stModuleName == _edsSettingsReader.GetProductNameOfModule(j))
                            {
                                RemoteModules module = GetSubModule(m);
                                int iModCount = _edsSettingsReader.GetNrOfSupportedObjects(j);
                                // i is reused here. The object loop above has already finished, so
                                // nothing else depends on its value.
                                i = 1;
                                while (i <= iModCount)
                                {
                                    int iIndex = _edsSettingsReader.GetObjectIndexModule(j, i);
                                    // Entries of 0 or 0x1027 are skipped, and only indexes with an
                                    // object entry (subindex -1) are sliced.
                                    if (iIndex > 0 && iIndex != 0x1027)
                                    {
                                        if (_edsSettingsReader.HasObject(iIndex, -1))
                                        {
                                            //Im example wird auch von einer vollen Bytelänge ausgegangen
                                            bool bDataInBit;
                                            // The reader returns a count together with bDataInBit.
                                            // When bDataInBit is false the count is in units of
                                            // the data type and is converted to bits below.
                                            int iBitCount = _edsSettingsReader.GetObjectModuleCount(j, iIndex, out bDataInBit);
                                            int iBytePart = 8;
                                            // iBytePart is the bit width of one subindex. The BIT
                                            // type forces a width of 1 and a count already in
                                            // bits, and unlisted types keep a width of 8.
                                            switch (_edsSettingsReader.GetDataTypeIndex(iIndex, -1))
                                            {
                                                case 1:
                                                    iBytePart = 1;
                                                    bDataInBit = true;
                                                    break;
                                                case 2:
                                                case 5:
                                                    iBytePart = 8;
                                                    break;
                                                case 3:
                                                case 6:
                                                    iBytePart = 16;
                                                    break;
                                                case 4:
                                                case 7:
                                                case 8:
                                                    iBytePart = 32;
                                                    break;
                                                default:
                                                    break;
                                            }
                                            // For example, a count of 2 for a 16-bit type becomes
                                            // 32 bits.
                                            if (!bDataInBit)
                                            {
                                                iBitCount *= iBytePart;
                                            }
                                            SDOITEM parent = AddModule(iIndex, module);
                                            string stModuleName = GetSubModule(m).stConfigName;
                                            // Slices never cross a subindex boundary. Since
                                            // startBit is always less than iBytePart, each pass
                                            // takes at least one bit, so the loop ends.
                                            while (iBitCount > 0)
                                            {
                                                string stConfigName;
                                                // The next slice is placed from the running total.
                                                // For example, with width 8 and 12 bits used,
                                                // startBit is 4 and the subindex is 2. Ten new bits
                                                // then become 4:7 in subindex 2 and 0:5 in subindex
                                                // 3.
                                                int iMaxValue = GetActBitCountFromModules(iIndex);
                                                int startBit = iMaxValue % iBytePart;
                                                int subindex = (iMaxValue / iBytePart) + 1;
                                                int iReadBits = iBitCount;
                                                // Trims the slice so it ends at the last bit of the
                                                // current subindex.
                                                if (iReadBits + startBit > iBytePart)
                                                {
                                                    iReadBits = iBytePart - startBit;
                                                }
                                                if (parent != null)
                                                {
                                                    stConfigName = parent.sName + " : " + stModuleName;
                                                }
                                                else
                                                {
                                                    stConfigName = stModuleName;
                                                }
                                                // endbit is inclusive and is only used for the
                                                // display name.
                                                int endbit = startBit + iReadBits - 1;
                                                // A "Bits: start:end" suffix is added only when the
                                                // slice does not fill the whole subindex. BIT
                                                // objects never get it because each of their slices
                                                // is one whole subindex.
                                                if (iBytePart != 1)
                                                {
                                                    if (!(startBit == 0 && endbit == iBytePart - 1))
                                                    {
                                                        stConfigName += " Bits: " + startBit.ToString() + ":" + endbit.ToString();
                                                    }
                                                }
                                                // AddModuleItem also adds iReadBits to the running
                                                // total, which moves the next pass to its new start.
                                                AddModuleItem(iIndex, subindex, stConfigName, startBit, iReadBits, module);
                                                iBitCount -= iReadBits;
                                            }
                                        }
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                }
            }

            return _sdoarray;
        }
        public void CanEdsFile(System.IO.Stream stream, string stFilePath)
        {

         }
        /// <summary>
        /// gets a boolean value if the device has modules
        /// </summary>
        public bool HasModules
        {
            // Reads the reader's flag directly, with no check for a missing reader.
            get { return _edsSettingsReader.bHasModules; }
        }
        /// <summary>
        /// returns the list of modules
        /// </summary>
        public Hashtable Modules
        {
            get { return _edsSettingsReader.Modules; }
        }
        /// <summary>
        /// returns the number of supported objects
        /// </summary>
        public int NbrSupportedObjects => _edsSettingsReader.SupportedObjects;

        /// <summary>
        /// The members from here on pass calls to the reader with the same arguments and return its
        /// result unchanged.
        /// </summary>
        public AccessType GetAccessType(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetAccessType(nIndex, nSubIndex);
        }

        public string GetAccessTypeString(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetAccessTypeString(nIndex, nSubIndex);
        }

        /// <summary>
        /// str is passed by reference to the reader, so any change the reader makes is seen by the
        /// caller.
        /// </summary>
        public int GetBase(ref string str)
        {
            return _edsSettingsReader.GetBase(ref str);
        }

        /// <summary>
        /// This overload returns the reader's type class, while the SDOITEM overload above returns
        /// a type name string.
        /// </summary>
        public CanTypeclass GetDataType(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetDataType(nIndex, nSubIndex);
        }

        public int GetDataTypeIndex(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetDataTypeIndex(nIndex, nSubIndex);
        }

        public string GetDefaultValue(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetDefaultValue(nIndex, nSubIndex);
        }

        public int GetHighLimit(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetHighLimit(nIndex, nSubIndex);
        }

        public int GetLowLimit(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetLowLimit(nIndex, nSubIndex);
        }

        public uint GetNrOfRXPDO()
        {
            return _edsSettingsReader.GetNrOfRXPDO();
        }

        public int GetNrOfSupportedModules()
        {
            return _edsSettingsReader.GetNrOfSupportedModules();
        }

        public int GetNrOfSupportedObjects(int iSubModule)
        {
            return _edsSettingsReader.GetNrOfSupportedObjects(iSubModule);
        }

        public uint GetNrOfTXPDO()
        {
            return _edsSettingsReader.GetNrOfTXPDO();
        }

        public uint GetObjectIndexInRange(int nLowerBound, int nUpperBound, int iNum)
        {
            return _edsSettingsReader.GetObjectIndexInRange(nLowerBound, nUpperBound, iNum);
        }

        public int GetObjectIndexModule(int iSubModule, int iEntry)
        {
            return _edsSettingsReader.GetObjectIndexModule(iSubModule, iEntry);
        }

        public int GetObjectModuleCount(int iSubModule, int iIndex, out bool bDataInBit)
        {
            return _edsSettingsReader.GetObjectModuleCount(iSubModule, iIndex, out bDataInBit);
        }

        public int GetParameterIntValue(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetParameterIntValue(nIndex, nSubIndex);
        }

        public string GetParameterName(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetParameterName(nIndex, nSubIndex);
        }

        public bool GetPDOMapping(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetPDOMapping(nIndex, nSubIndex);
        }

        /// <summary>
        /// Returns String.Empty without asking the reader, unlike GetProductNameOfModule below.
        /// </summary>
        public string GetProductName()
        {
            return String.Empty;
        }

        public string GetProductNameOfModule(int modulnr)
        {
            return _edsSettingsReader.GetProductNameOfModule(modulnr);
        }

        public int GetSubNumber(int nIndex, bool bAllowGaps)
        {
            return _edsSettingsReader.GetSubNumber(nIndex, bAllowGaps);
        }

        public string GetValue(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.GetValue(nIndex, nSubIndex);
        }

        public bool HasObject(int nIndex, int nSubIndex)
        {
            return _edsSettingsReader.HasObject(nIndex, nSubIndex);
        }

        public int ReadIntValue(int nIndex, int nSubIndex, string pszDefault)
        {
            return _edsSettingsReader.ReadIntValue(nIndex, nSubIndex, pszDefault);
        }
    }
}
