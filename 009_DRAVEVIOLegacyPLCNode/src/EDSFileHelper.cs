using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using _3S.CoDeSys;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.EdsFiles;

using DRAVEVIO.LegacyPLCNode.Properties;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// helper to read the eds file of a device node 
    /// </summary>
    public class EDSFileHelper : SubModuleHelper
    {
        private IDeviceObject _device = null;
        private CanEdsFile _edsFile = null;
        /// <summary>
        /// After one failed open this helper instance does not try to read the EDS file again,
        /// and the error message is shown only once per helper.
        /// </summary>
        private bool _bFileMissing = false;

        /// <summary>
        /// Maps a key built as the object index shifted left by 16 bits to the number of module
        /// bits already placed in that object; the low 16 bits are always zero, so one counter
        /// exists per index.
        /// </summary>
        private Hashtable _SubIndexCounts = new Hashtable();

        /// <summary>
        /// Stays null until CreateObjectDirectory runs; each element is an ArrayList of SDOITEM
        /// sharing one index, with the first entry acting as the header of that index.
        /// </summary>
        private ArrayList _sdoarray = null;

        /// <summary>
        /// current device node 
        /// </summary>
        public IDeviceObject Device
        {
            get { return _device; }
        }

        /// <summary>
        /// constructor 
        /// </summary>
        /// <param name="device"></param>
        public EDSFileHelper(IDeviceObject device)
        {
            _device = device;
            OpenEdsFile();
        }

        /// <summary>
        /// open eds file 
        /// </summary>
        /// <returns></returns>
        public CanEdsFile OpenEdsFile()
        {
            // The file is read at most once per helper; later calls return the cached instance.
            if (_edsFile == null)
            {
                if (_device != null && _device.DeviceInfo != null && _device.DeviceInfo.AdditionalFiles != null)
                {
                    IRepositoryFileReference fref = _device.DeviceInfo.AdditionalFiles[CANConstants.FILEKEY_COMMON_EDS];
                    if (fref != null)
                    {
                        try
                        {
                            if (!_bFileMissing)
                            {
                                Stream fstr = fref.OpenFileStream();
                                // The stream is closed only after the parser has read it; if the
                                // constructor throws, the catch below runs and the stream is left
                                // to the garbage collector.
                                _edsFile = new CanEdsFile(fstr, fref.Name + ".eds");
                                fstr.Close();
                            }
                        }
                        catch
                        {
                            // Any failure while opening or parsing lands here and leaves _edsFile
                            // null, so callers must check the returned value.
                            SystemInstances.Engine.MessageService.Error(Resources.EDSFileNotFound);
                            _bFileMissing = true;
                        }
                    }
                }
            }
            return _edsFile;
        }

        /// <summary>
        /// check if there are modules 
        /// </summary>
        /// <returns></returns>
        public bool HasModules()
        {
            bool bRetVal = false;
            OpenEdsFile();
            if (_edsFile != null)
            {
                bRetVal = (_edsFile.bHasModules && _edsFile.Modules.Count > 0);
            }
            return bRetVal;
        }
        #region modules
         /// <summary>
        /// if the device has modules we need to open the eds file of this modules 
        /// </summary>
        public CanEdsFile EDSFile
        {
            get 
            { 
                return _edsFile; 
            }
        }

        /// <summary>
        /// get the act bit count from modules 
        /// </summary>
        /// <param name="iIndex"></param>
        /// <returns></returns>
        private int GetActBitCountFromModules(int iIndex)
        {
            // Must build the key exactly as AddActBitCountToModule does, or the counters would
            // never be found; for example index 0x2000 gives the key 0x20000000.
            ulong lKey = (ulong)(iIndex);
            lKey <<= 16;
            // An index without placed bits counts as zero, so the first slice of a module always
            // starts at bit 0.
            if (!_SubIndexCounts.Contains(lKey))
                return 0;
            return (int) _SubIndexCounts[lKey];
        }

        /// <summary>
        /// add act bit counts to module 
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="iNumberOfBits"></param>
        private void AddActBitCountToModule(int iIndex, int iNumberOfBits)
        {
            ulong lKey = (ulong)(iIndex);
            lKey <<= 16;
            if (_SubIndexCounts.Contains(lKey))
            {
                int iOld = (int)_SubIndexCounts[lKey];
                // Hashtable.Add throws on an existing key, so the old entry is removed before the
                // new sum is stored.
                _SubIndexCounts.Remove(lKey);
                _SubIndexCounts.Add(lKey, iOld + iNumberOfBits);
            }
            else
            {
                _SubIndexCounts.Add(lKey, iNumberOfBits);
            }

        }
        #endregion
        #region data

        /// <summary>
        /// get the data type 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="iIndex"></param>
        /// <param name="iSubIndex"></param>
        /// <returns></returns>
        public string GetDataType(SDOITEM item, int iIndex, int iSubIndex)
        {
            // Throws if the EDS file could not be opened; callers must only use this after a
            // successful open.
            int typeId = _edsFile.GetDataTypeIndex(iIndex, iSubIndex);
            // With a null item the sizes are written into a temporary object and only the type
            // name reaches the caller.
            if (item == null)
                item = new SDOITEM();

            switch (typeId)
            {
                case 0x1:   //BOOLEAN
                    item.uiSize = 1;
                    item.sDataType = "BIT";
                    break;
                case 0x2:   //INTEGER8
                    item.uiSize = 8;
                    item.sDataType = "SINT";
                    break;
                case 0x3:   //INTEGER16
                    item.uiSize = 16;
                    item.sDataType = "INT";
                    break;
                case 0x4:   //INTEGER32
                    item.uiSize = 32;
                    item.sDataType = "DINT";
                    break;
                case 0x5:   //UNSIGNED8
                    item.uiSize = 8;
                    item.sDataType = "USINT";
                    break;
                case 0x6:   //UNSIGNED16
                    item.uiSize = 16;
                    item.sDataType = "UINT";
                    break;
                case 0x7:   //UNSIGNED32
                    item.uiSize = 32;
                    item.sDataType = "UDINT";
                    break;
                case 0x8:   //REAL32
                    item.uiSize = 32;
                    item.sDataType = "REAL";
                    break;
                // The 24 to 56 bit integer types have no matching IEC type and become byte arrays,
                // for example 40 bits as 5 SINT elements.
                case 0x10: //INTEGER24
                    item.uiSize = 24;
                    item.sDataType = "ARRAY [1..3] OF SINT";
                    break;
                case 0x16: //UNSIGNED24
                    item.uiSize = 24;
                    item.sDataType = "ARRAY [1..3] OF USINT";
                    break;
                case 0x11: //REAL64
                    item.uiSize = 64;
                    item.sDataType = "LREAL";
                    break;
                case 0x15: //INTEGER64
                    item.uiSize = 64;
                    item.sDataType = "LINT";
                    break;
                case 0x1B: //UNSIGNED64
                    item.uiSize = 64;
                    item.sDataType = "LWORD";
                    break;
                case 0x12: //INTEGER40
                    item.uiSize = 40;
                    item.sDataType = "ARRAY [1..5] OF SINT";
                    break;
                case 0x18: //UNSIGNED40
                    item.uiSize = 40;
                    item.sDataType = "ARRAY [1..5] OF USINT";
                    break;
                case 0x13: //INTEGER48
                    item.uiSize = 48;
                    item.sDataType = "ARRAY [1..6] OF SINT";
                    break;
                case 0x19: //UNSIGNED48
                    item.uiSize = 48;
                    item.sDataType = "ARRAY [1..6] OF USINT";
                    break;
                case 0x14: //INTEGER56
                    item.uiSize = 56;
                    item.sDataType = "ARRAY [1..7] OF SINT";
                    break;
                case 0x1A: //UNSIGNED56
                    item.uiSize = 56;
                    item.sDataType = "ARRAY [1..7] OF USINT";
                    break;
                // Both time types are 48 bits wide but keep their EDS names instead of an IEC
                // type.
                case 0xC: //TIME_OF_DAY
                    item.uiSize = 48;
                    item.sDataType = "TIME_OF_DAY";
                    break;
                case 0xD: //TIME_DIFFERENCE
                    item.uiSize = 48;
                    item.sDataType = "TIME_DIFFERENCE";
                    break;
                // Unknown types get size 0 and an empty type name.
                default:
                    item.uiSize = 0;
                    item.sDataType = "";
                    break;
            }

            return item.sDataType;

        }

        /// <summary>
        /// get all related items for an sdo 
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="iSubIndex"></param>
        /// <param name="iMaxSub"></param>
        /// <returns></returns>
        private SDOITEM GetItemData(int iIndex, int iSubIndex, int iMaxSub)
        {
            SDOITEM item = new SDOITEM();
            item.uiIndex = (uint)iIndex;
            // A subindex of 0 on an object with subentries is read as the object header, which the
            // EDS reader addresses with -1.
            if (iMaxSub > 0 && iSubIndex == 0)
            {
                iSubIndex = -1;
            }
            item.bIsMappable = _edsFile.GetPDOMapping(iIndex, iSubIndex);
            item.bIsWritable = _edsFile.GetAccessTypeString(iIndex, iSubIndex).ToUpperInvariant().Contains("W");

            // Only single-value objects or real subentries carry a type and default; the header of
            // a structured object stays empty.
            if (iMaxSub == 0 || iSubIndex > 0)
            {
                GetDataType(item, iIndex, iSubIndex);
                string stDefault = _edsFile.GetDefaultValue(iIndex, iSubIndex);
                // C-style hex defaults such as 0x1F are rewritten into IEC form 16#1F so they can
                // be used as PLC literals.
                stDefault = stDefault.ToUpperInvariant().Replace("0X", "16#");
                item.sDefault = stDefault;
                item.sValue = stDefault;


            }
            else
            {
                item.sDataType = "";
                item.sDefault = "";
                item.sValue = "";
            }

            item.sFlags = _edsFile.GetAccessTypeString(iIndex, iSubIndex).ToUpperInvariant();
            // An access string of "0" is shown as no flags.
            if (item.sFlags == "0")
                item.sFlags = "";
            item.sName = _edsFile.GetParameterName(iIndex, iSubIndex);
            // The -1 header form is turned back into subindex 0 before the cast to ushort, which
            // would otherwise wrap to 65535.
            if (iSubIndex == -1)
            {
                iSubIndex = 0;
            }
            item.usSubIndex = (ushort)iSubIndex;

            return item;
        }

        /// <summary>
        /// find the subindex array for a given index 
        /// </summary>
        /// <param name="uiIndex"></param>
        /// <returns>returns a Sub-Objekte or null when not found</returns>
        private ArrayList FindItemsInArray(uint uiIndex)
        {
            // Linear search over all index groups; cost grows with the number of objects in the
            // directory.
            for (int i = 0; i < _sdoarray.Count; i++)
            {
                ArrayList sub = (ArrayList)_sdoarray[i];
                if (sub.Count > 0)
                {
                    // Only the first entry is checked, since every entry in a group shares the
                    // same index.
                    SDOITEM sdo = (SDOITEM)sub[0];
                    if (sdo.uiIndex == uiIndex)
                        return sub;
                }
            }
            return null;
        }

        /// <summary>
        /// add a sdo item 
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="iSubIndex"></param>
        /// <param name="iMaxSub"></param>
        private void AddSDOItem(int iIndex, int iSubIndex, int iMaxSub)
        {
            SDOITEM item = GetItemData(iIndex, iSubIndex, iMaxSub);
            // Items of one index are kept in a single group, in the order they are added.
            ArrayList sub = FindItemsInArray((uint)iIndex);

            if (sub == null)
            {
                sub = new ArrayList();
                _sdoarray.Add(sub);
            }
            sub.Add(item);
        }
        #endregion
        #region modules

        /// <summary>
        /// add a new module 
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        private SDOITEM AddModule(int iIndex, RemoteModules module)
        {
            SDOITEM modsdo = null;
            ArrayList sub = FindItemsInArray((uint)iIndex);

            // A module index that is not in the directory yet gets a header entry that cannot be
            // mapped or written, so only the bit slices added afterwards carry data.
            if (sub == null)
            {
                modsdo = GetItemData(iIndex, 0, 0);
                modsdo.bIsMappable = false;
                modsdo.bIsWritable = false;
                modsdo.module = module;
                modsdo.sDataType = "";
                modsdo.sDefault = "";
                modsdo.sValue = "";
                modsdo.sFlags = "";
                sub = new ArrayList();
                _sdoarray.Add(sub);
                sub.Add(modsdo);
            }
            else
            {
                // An existing but empty group returns null; the caller then builds names without
                // the header name.
                if (sub.Count > 0)
                {
                    modsdo = (SDOITEM)sub[0];
                }
            }

            return modsdo;
        }

        /// <summary>
        /// add a new module item 
        /// </summary>
        /// <param name="iIndex"></param>
        /// <param name="iSubIndex"></param>
        /// <param name="stName"></param>
        /// <param name="iStartBit">first bit of the slice within its element</param>
        /// <param name="iNumberOfBits"></param>
        /// <param name="module"></param>
        private void AddModuleItem(int iIndex, int iSubIndex, string stName, int iStartBit, int iNumberOfBits, RemoteModules module)
        {
            ArrayList sub = FindItemsInArray((uint)iIndex);
            // Without a header created by AddModule the slice is dropped silently.
            if (sub == null)
            {
                return;
            }
            SDOITEM item = GetItemData(iIndex, iSubIndex, 0);
            // The start bit is relative to the current element: with a 16 bit type and 20 bits
            // already used, the slice starts at bit 4.
            item.uiStartBit = (uint)iStartBit;
            // The counter is raised by the slice's width, so the next slice of the same
            // index starts where this one ends.
            AddActBitCountToModule(iIndex, iNumberOfBits);
            // The end bit is exclusive here, which is start plus width, unlike the inclusive end
            // shown in the item name.
            item.uiEndBit = item.uiStartBit + (uint)iNumberOfBits;
            item.sName = stName;
            item.module = module;
            sub.Add(item);
        }

        #endregion
        /// <summary>
        /// create the list of all sdo items configurable  
        /// </summary>
        /// <returns></returns>
        public ArrayList CreateObjectDirectory()
        {
            _edsFile = OpenEdsFile();
            if (_edsFile == null) return null;

            // The directory is built only once; later calls return the same list, including all
            // module items.
            if (_sdoarray != null)
            {
                return _sdoarray;
            }

            _sdoarray = new ArrayList();
            int iCurObject = 1;
            //read all SDO items 
            while (iCurObject <= _edsFile.nSupportedObjects)
            {
                int iCurIndex;

                // iCurObject is a 1-based position among the supported objects, not an object
                // index.
                iCurIndex = (int)_edsFile.GetObjectIndexInRange(0, 65535, iCurObject);
                // Object 0x1027 is skipped both here and in the module loop so it never shows up
                // as an editable parameter.
                if (iCurIndex == 0x1027) // do not allow to change this value because its the shown name for the CAN configurator 
                {
                    iCurObject++;
                    continue;
                }
                int iMaxSub = _edsFile.GetSubNumber(iCurIndex, true);
                int iCurSub;
                //there are subindexes available so create sdo items 
                for (iCurSub = 0; iCurSub < iMaxSub; iCurSub++)
                {
                    if (_edsFile.HasObject(iCurIndex, iCurSub))
                    {
                        AddSDOItem(iCurIndex, iCurSub, iMaxSub);
                    }
                }
                // A simple object without subentries is stored once under the header form -1,
                // which GetItemData turns back into subindex 0.
                if (iMaxSub == 0)
                {
                    if (_edsFile.HasObject(iCurIndex, -1))
                    {
                        AddSDOItem(iCurIndex, -1, iMaxSub);
                    }
                }
                iCurObject++;
            }
            // Module objects are added only for modules that are configured in the device tree and
            // whose name matches a module in the EDS file.
            if (_edsFile.bHasModules && _edsFile.Modules.Count > 0)
            {
                LoadSubModules(_device);
                for (int iMod = 0; iMod < GetSubModuleCount; iMod++)//all confugured modules from device tree
                {
                    for (int iCurMod = 1; iCurMod <= _edsFile.GetNrOfSupportedModules(); iCurMod++)//all all supported modules from eds-file
                    {
                        if (GetSubModule(iMod).stModuleName == _edsFile.GetProductNameOfModule(iCurMod)) //only load the modules than was configured in the devicetree
                        {
                            RemoteModules rm = GetSubModule(iMod);
                            int iNrModules = _edsFile.GetNrOfSupportedObjects(iCurMod);
                            for (iCurObject = 1; iCurObject <= iNrModules; iCurObject++)
                            { //add all modules (i.e. alle sdo's for this module 
                                int iCurIndex;

                                iCurIndex = (int)_edsFile.GetObjectIndexModule(iCurMod, iCurObject);

                                // Zero or negative positions mean no usable object for this
                                // module.
                                if (iCurIndex <= 0) continue;
                                if (iCurIndex == 0x1027) // do not allow to change this value because its the shown name for the CAN configurator 
                                {
                                    continue;
                                }
                                if (_edsFile.HasObject(iCurIndex, -1))
                                {
                                    // the number of bits combines the length of the parameter and the number of parameters
                                    // IEC 61131-3 do not support only one created parameter with a lengt of x*n bit


                                    bool bBitWise;
                                    // The returned count gives the parameter count, or the number
                                    // of bits directly when bBitWise is set.
                                    int iNumberOfBits = _edsFile.GetObjectModuleCount(iCurMod, iCurIndex, out bBitWise);
                                    int iSizeInBits = 8;
                                    // This table only sets the width of one slice; any type not
                                    // listed is treated as one byte.
                                    switch (_edsFile.GetDataTypeIndex(iCurIndex, -1))
                                    {
                                        case 0x1:			// Bit
                                            iSizeInBits = 1;
                                            bBitWise = true;
                                            break;
                                        case 0x2:			//unsigned8, usint
                                        case 0x5:
                                            iSizeInBits = 8;
                                            break;
                                        case 0x3:			//unsigned16, uint
                                        case 0x6:
                                            iSizeInBits = 16;
                                            break;
                                        case 0x4:			//unsigned32, udint, 
                                        case 0x7:
                                        case 0x8:			//ieee real, real
                                            iSizeInBits = 32;
                                            break;
                                        default:
                                            iSizeInBits = 8; //fallback to byte size
                                            break;
                                    }

                                    // For example three UINT parameters give 3 × 16 = 48 bits in
                                    // total.
                                    if (!bBitWise)
                                        iNumberOfBits *= iSizeInBits;

                                    SDOITEM sdomod = AddModule(iCurIndex, rm);

                                    string stModule = GetSubModule(iMod).stConfigName;
                                    // Bits are cut into slices that never cross an element
                                    // boundary. For example, with an 8 bit type, 3 bits already
                                    // used and 10 new bits, the slices are 5 bits (bits 3:7 of
                                    // element 1) and then 5 bits (bits 0:4 of element 2).
                                    while (iNumberOfBits > 0)
                                    {
                                        string stName;
                                        int iStartBits = GetActBitCountFromModules(iCurIndex);
                                        int iByteStartBits = iStartBits % iSizeInBits;
                                        // Zero-based element number; it is raised by one below to
                                        // become the subindex, since subindex 0 is the header.
                                        int iByteMod = iStartBits / iSizeInBits;
                                        int iFitBits = iNumberOfBits;
                                        if (iFitBits + iByteStartBits > iSizeInBits) //check if the size is bigger than a certain bit size
                                        {
                                            iFitBits = (iSizeInBits - iByteStartBits);
                                        }
                                        if (sdomod != null)
                                        {
                                            stName = sdomod.sName + " : " + stModule;
                                        }
                                        else
                                        {
                                            stName = stModule;
                                        }
                                        //rename name when paremeter startbit and endbit are not the sourounding bit values 
                                        int iTmpEndBit = (iByteStartBits + iFitBits - 1);
                                        // Slices that fill a whole element, and all BOOLEAN
                                        // slices, keep the plain name; only partial slices get a
                                        // bit range suffix.
                                        if (iSizeInBits != 1 && (iByteStartBits != 0 || iTmpEndBit != (iSizeInBits - 1)))
                                        {
                                            stName = stName + " Bits: " + iByteStartBits + ":" + iTmpEndBit;
                                        }
                                        // The ++ turns the zero-based element number into a
                                        // 1-based subindex.
                                        AddModuleItem(iCurIndex, ++iByteMod, stName, iByteStartBits, iFitBits, rm);
                                        iNumberOfBits -= iFitBits;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return _sdoarray;
        }
    }
}
