/*
 * Writes the PDO assignment edited in the PDO control back into a connector's host parameters, for
 * one direction at a time (RX outputs or TX inputs). After SaveSMToConfig, and only when no child
 * device of type 2051 is found below the connector, it rebuilds the numbered I/O channel
 * parameters and their two counters from the assigned PDO entries. GetDataTypeString and
 * GetMaxBitCount pick each channel's type and how many channels an entry yields. It then sets the
 * flag and length of the matching sync managers from the summed PDO sizes, and of the FMMU whose
 * physical start address matches. The FMMU pass depends on the offset and sync-manager index left
 * by the sync-manager pass, so the two must run in this order.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.EthercatModularDevice;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.TaskConfig;
using _3S.CoDeSys.Utilities;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.LibManObject;

namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// class to realize mapping between the pdoctrl and the config
    /// </summary>
    public partial class LoadSavePDOData
    {
        /// <summary>
        /// Save the mapping into the config
        /// </summary>
        /// <param name="PDOItems">ArrayList: list of all PDOs</param>
        /// <param name="item">PDOITEM:direction of PDOs</param>
        /// <param name="con">IConnector</param>
        public void SaveMappingToConfig(ArrayList PDOItems, PDOITEM item, IConnector con)
        {
            // A null connector leaves everything unchanged, and SaveSMToConfig is not reached
            // either.
            if (con == null)
                return;

            // The converter parses the IEC-formatted strings of the sync manager and FMMU
            // sub-elements into numbers below.
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            SaveSMToConfig(item, con);

            // Counters and channels are only rewritten when no sub-device of the always-mapping type is present.
            if (!CheckAlwaysMapping(con))
            {
                int iMax = 0;
                // RX PDOs become output channels under ETC_OUT, and TX PDOs below become input
                // channels under ETC_INP.
                if (item.Type == PDOTYPE.RX)
                {
                    iMax = 0;

                    // The old output count is read first; if the parameter is missing or its value
                    // doesn't parse, iMax stays 0.
                    if (con.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFOUTPUTS))
                        Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTS).Value, out iMax);

                    int j = 0;
                    // Removes ETC_OUT + 1 through ETC_OUT + iMax + 1 left by the previous save, so
                    // that when fewer channels are built now, none of the old ones remain above
                    // the new count; e.g. a stored count of 5 removes ids +1 to +6.
                    for (; j <= iMax; j++)
                    {
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_OUT + j + 1))
                            con.HostParameterSet.RemoveParameter(ETCConstants.ETC_OUT + j + 1);
                    }
                    // Then an output channel is added for each entry of the assigned PDOs (a bit
                    // channel for each bit of a wider BIT entry), after ETC_OUT.
                    int iBitcount = 0;
                    // Only PDOs of this direction that are assigned to a sync manager (iSm >= 0)
                    // contribute channels, in list order.
                    foreach (PDOITEM pdoitem in PDOItems)
                        if (pdoitem.iSm >= 0 && pdoitem.Type == item.Type)
                        {
                            foreach (PDOITEMENTRY entry in pdoitem.Entry)
                            {
                                string sDataType = GetDataTypeString(entry);
                                // GetMaxBitCount may replace the empty type of an untyped entry,
                                // so sDataType is passed by reference before it is used in the
                                // "std:" channel type.
                                int iMaxBitCount = GetMaxBitCount(entry, ref sDataType);
                                // Example: a BIT entry of size 3 followed by an INT entry adds
                                // ETC_OUT + 1 to + 3 as BIT and ETC_OUT + 4 as INT, leaving
                                // iBitcount at 4; ids stay consecutive across PDOs because
                                // iBitcount is not reset per PDO.
                                for (int i = 0; i < iMaxBitCount; i++)
                                    con.HostParameterSet.AddParameter(ETCConstants.ETC_OUT + ++iBitcount, entry.sName, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.Output, "std:" + sDataType);
                            }
                        }
                    // Both output counters are set to the number of channels, and each counter is
                    // created as a DWORD if it does not exist yet.
                    iMax = iBitcount;
                    {
                        // The counters hold the channel count as a decimal string, which is 0 when
                        // no PDO of this direction is assigned.
                        string sTemp = iMax.ToString();
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFOUTPUTS))
                            con.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTS).Value = sTemp;
                        else
                            con.HostParameterSet.AddParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTS, ETCConstants.ETC_NAME_MAPNUMBEROFOUTPUTS, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD").Value = sTemp;

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFOUTPUTINFOS))
                            con.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTINFOS).Value = sTemp;
                        else
                            con.HostParameterSet.AddParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTINFOS, ETCConstants.ETC_NAME_NUMBEROFOUTPUTINFO, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD").Value = sTemp;
                    }
                }

                if (item.Type == PDOTYPE.TX)
                {
                    iMax = 0;
                    if (con.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFINPUTS))
                        Int32.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFINPUTS).Value, out iMax);
                    int j = 0;
                    // Same cleanup as for outputs: ETC_INP + 1 through ETC_INP + iMax + 1 are
                    // removed before rebuilding.
                    for (; j <= iMax; j++)
                    {
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_INP + j + 1))
                            con.HostParameterSet.RemoveParameter(ETCConstants.ETC_INP + j + 1);
                    }
                    int iBitcount = 0;
                    foreach (PDOITEM pdoitem in PDOItems)
                        if (pdoitem.iSm >= 0 && pdoitem.Type == item.Type)
                        {
                            foreach (PDOITEMENTRY entry in pdoitem.Entry)
                            {
                                // Unlike the RX branch, TX entries without a data type get no
                                // channel.
                                if (entry.sDataType != null)
                                {
                                    string sDataType = GetDataTypeString(entry);
                                    int iMaxBitCount = GetMaxBitCount(entry, ref sDataType);
                                    for (int i = 0; i < iMaxBitCount; i++)
                                        con.HostParameterSet.AddParameter(ETCConstants.ETC_INP + ++iBitcount, entry.sName, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.Input, "std:" + sDataType);
                                }
                            }
                        }
                    // Both input counters are set to the number of channels, in the same way as
                    // for outputs.
                    iMax = iBitcount;
                    {
                        string sTemp = iMax.ToString();
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFINPUTS))
                            con.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFINPUTS).Value = sTemp;
                        else
                            con.HostParameterSet.AddParameter(ETCConstants.ETC_MAPNUMBEROFINPUTS, ETCConstants.ETC_NAME_MAPNUMBEROFINPUTS, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD").Value = sTemp;

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFINPUTSINFOS))
                            con.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFINPUTSINFOS).Value = sTemp;
                        else
                            con.HostParameterSet.AddParameter(ETCConstants.ETC_MAPNUMBEROFINPUTSINFOS, ETCConstants.ETC_NAME_NUMBEROFINPUTINFO, AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:DWORD").Value = sTemp;
                    }

                }

                {
                    // uiOffset and iSm carry the result of the sync-manager pass into the FMMU
                    // pass: the physical start address of a matching sync manager, and the index
                    // of the last matching one that has PDOs assigned (iSm stays -1 if none has).
                    uint uiOffset = 0;

                    int iSm = -1;
                    {
                        if (con.HostParameterSet.Contains(ETCConstants.ETC_SYNCMANPARAADR))
                        {
                            // The value of the base parameter is the number of sync managers; each
                            // one is the parameter at ETC_SYNCMANPARAADR + i, counting from 1.
                            string smSize = con.HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR).Value;
                            int iSmSize = 0;
                            int.TryParse(smSize, out iSmSize);
                            for (uint i = 1; i <= iSmSize; i++)
                            {
                                IParameter param = con.HostParameterSet.GetParameter(ETCConstants.ETC_SYNCMANPARAADR + i);
                                ETCStructSyncChannel CurrentChannel = new ETCStructSyncChannel();

                                string temp;
                                temp = param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_PHYSADDR].Value;
                                UInt16 sXX;
                                ConvertHelper.ConvertToUInt16(converter, temp, out sXX);
                                CurrentChannel.uiPhysStartAdr = sXX;

                                temp = param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_LENGTH].Value;
                                ConvertHelper.ConvertToUInt16(converter, temp, out sXX);
                                CurrentChannel.uiLength = sXX;

                                temp = param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_TYPE].Value;
                                ConvertHelper.ConvertToByte(converter, temp, out CurrentChannel.byType);
                                // Only sync managers of this direction are changed: type 1 goes
                                // with RX, type 0 with TX; the others are read but left as they
                                // are.
                                if ((CurrentChannel.byType == 1 && item.Type == PDOTYPE.RX) || (CurrentChannel.byType == 0 && item.Type == PDOTYPE.TX))
                                {
                                    // This is set on every matching sync manager, so with several
                                    // matches the FMMU pass uses the start address of the last
                                    // one.
                                    uiOffset = CurrentChannel.uiPhysStartAdr;
                                    uint uiAmountPodSize = 0;
                                    for (int j = 0; j < PDOItems.Count; j++)
                                    {
                                        PDOITEM pi = (PDOITEM)PDOItems[j];
                                        // Sync manager parameters are numbered from 1 while a
                                        // PDO's iSm is zero-based, hence i - 1.
                                        if (pi.iSm == i - 1)
                                        {
                                            uiAmountPodSize += PDOSize(PDOItems, j);
                                            iSm = pi.iSm;
                                        }
                                    }
                                    // A sync manager with no PDO size is disabled, with both its
                                    // control flag and its length set to 0.
                                    if (uiAmountPodSize == 0)
                                    {
                                        uint a = 0;
                                        param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL].Value = a.ToString();
                                        param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_LENGTH].Value = a.ToString();
                                        continue;
                                    }
                                    uint b = 1;
                                    param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_FLAGCTRL].Value = b.ToString();
                                    // The summed size is rounded up to whole bytes, e.g. 20 gives
                                    // (20 + 7) / 8 = 3 and 16 gives 2.
                                    param.SubElements[ETCConstants.ETC_PARAMETER_SYNC_LENGTH].Value = ((uiAmountPodSize + 7) / 8).ToString();
                                }
                            }
                        }

                        if (con.HostParameterSet.Contains(ETCConstants.ETC_FMMUPARAADR))
                        {
                            string fmmuSize = con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR).Value;
                            int iFmmuSize = 0;
                            int.TryParse(fmmuSize, out iFmmuSize);
                            // Each FMMU is the parameter at ETC_FMMUPARAADR + i; a missing one is
                            // skipped.
                            for (int i = 1; i <= iFmmuSize; i++)
                            {
                                IParameter param = con.HostParameterSet.GetParameter(ETCConstants.ETC_FMMUPARAADR + i);
                                ETCStructMMUChannel CurrentChannel = new ETCStructMMUChannel();

                                if (param != null)
                                {
                                    string temp;
                                    temp = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value;
                                    UInt16 sXX;
                                    ConvertHelper.ConvertToUInt16(converter, temp, out sXX);
                                    CurrentChannel.uiLength = sXX;

                                    temp = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_PHYSSTARTADR].Value;
                                    ConvertHelper.ConvertToUInt16(converter, temp, out sXX);
                                    CurrentChannel.uiPhysStartAdr = sXX;

                                    temp = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ACCESS].Value;
                                    ConvertHelper.ConvertToByte(converter, temp, out CurrentChannel.byAccess);

                                    temp = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_STARTBIT].Value;
                                    ConvertHelper.ConvertToByte(converter, temp, out CurrentChannel.byStartBit);

                                    temp = param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ENDBIT].Value;
                                    ConvertHelper.ConvertToByte(converter, temp, out CurrentChannel.byEndBit);
                                    // Only the FMMU whose physical start equals the sync manager
                                    // address found above is changed, and its size comes from the
                                    // PDOs of that sync manager's index.
                                    if (uiOffset == CurrentChannel.uiPhysStartAdr)
                                    {
                                        uint uiAmountPodSize = 0;
                                        for (int j = 0; j < PDOItems.Count; j++)
                                        {
                                            PDOITEM pi = (PDOITEM)PDOItems[j];
                                            // The iSm != -1 test keeps the sum at 0 when no
                                            // matching sync manager had PDOs, so the FMMU is then
                                            // disabled.
                                            if (pi.iSm == iSm && iSm != -1)
                                            {
                                                uiAmountPodSize += PDOSize(PDOItems, j);
                                            }
                                        }

                                        // With no PDO size, the FMMU is disabled and its length
                                        // and end bit are zeroed.
                                        if (uiAmountPodSize == 0)
                                        {
                                            uint a = 0;
                                            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_FLAGS].Value = a.ToString();
                                            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value = a.ToString();
                                            param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ENDBIT].Value = a.ToString();
                                            continue;
                                        }
                                        uint b = 1;
                                        param.SubElements[ETCConstants.ETC_PARAMETER_MMU_FLAGS].Value = b.ToString();
                                        // Length counts bytes from the start bit, e.g. start bit 4
                                        // with 5 bits gives (4 + 5 + 7) / 8 = 2; the end bit is
                                        // the last used bit within its byte, here (4 + 5 - 1) % 8
                                        // = 0, and for start bit 0 with 20 bits it is 19 % 8 = 3.
                                        param.SubElements[ETCConstants.ETC_PARAMETER_MMU_LENGTH].Value = (((CurrentChannel.byStartBit + uiAmountPodSize) + 7) / 8).ToString();
                                        param.SubElements[ETCConstants.ETC_PARAMETER_MMU_ENDBIT].Value = ((CurrentChannel.byStartBit + uiAmountPodSize - 1) % 8).ToString();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// search for a sub device with the device type 2051
        /// </summary>
        /// <param name="con">IConnector</param>
        /// <returns>bool: true if such a device below <c>con</c> is found,else false;</returns>
        private static bool CheckAlwaysMapping(IConnector con)
        {
            // The result stays false when the device, its meta object or its child list is null.
            bool bFound = false;
            IDeviceObject device = con.GetDeviceObject();
            if (device != null && device.MetaObject != null && device.MetaObject.SubObjectGuids != null)
            {
                // Every direct child is loaded for reading and checked, and the loop does not stop
                // at the first match.
                foreach (Guid guid in device.MetaObject.SubObjectGuids)
                {
                    IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(device.MetaObject.ProjectHandle, guid);
                    // Children that are not device objects are skipped.
                    if (metaObj != null && typeof(_3S.CoDeSys.DeviceObject.IDeviceObject).IsAssignableFrom(metaObj.Object.GetType()))
                    {
                        _3S.CoDeSys.DeviceObject.IDeviceObject iddev = (_3S.CoDeSys.DeviceObject.IDeviceObject)metaObj.Object;
                        if (iddev.DeviceIdentification.Type == 2051)
                        {
                            bFound = true;
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Get the largest count of to mapping bit
        /// </summary>
        /// <param name="entry">PDOITEMENTRY: entry information</param>
        /// <param name="sDataType">string: datatype</param>
        /// <returns>int: count of the bit</returns>
        private static int GetMaxBitCount(PDOITEMENTRY entry, ref string sDataType)
        {
            // An entry yields one channel by default, while a BIT entry wider than one bit yields
            // one BIT channel per bit, e.g. size 8 gives 8.
            int iBitCount = 1;
            if (sDataType == "BIT" && entry.uiSize > 1)
            {
                iBitCount = (int)entry.uiSize;
            }
            // An entry with no type gets the channel type of its size.
            if (sDataType == "")
            {
                switch (entry.uiSize)
                {
                    case 1:
                        sDataType = "BIT";
                        break;
                    case 8:
                        sDataType = "USINT";
                        break;
                    case 16:
                        sDataType = "INT";
                        break;
                    case 32:
                        sDataType = "DWORD";
                        break;
                    default:
                        // Any other size becomes one BIT channel per bit, e.g. an untyped 12-bit
                        // entry gives 12 BIT channels and size 0 gives none.
                        sDataType = "BIT";
                        iBitCount = (int)entry.uiSize;
                        break;
                }
            }
            return iBitCount;
        }

        /// <summary>
        /// Get the data type as a string
        /// </summary>
        /// <param name="entry">PDOITEMENTRY: entry information</param>
        /// <returns>string: datatype</returns>
        private static string GetDataTypeString(PDOITEMENTRY entry)
        {
            // A null type yields the empty string, which GetMaxBitCount then resolves from the
            // entry size.
            string sDataType = String.Empty;
            if (entry.sDataType != null)
            {
                // Upper-casing makes the mapping below case-insensitive, e.g. "bool" becomes
                // "BIT"; types not listed there pass through in upper case, e.g. "uint" becomes
                // "UINT".
                sDataType = entry.sDataType.ToUpperInvariant();
            }
            switch (sDataType)
            {
                case "BOOL":
                    sDataType = "BIT";
                    break;
                case "FLOAT":
                case "REAL32":
                    sDataType = "REAL";
                    break;
                case "REAL64":
                    sDataType = "LREAL";
                    break;
            }
            return sDataType;
        }
    }
}
