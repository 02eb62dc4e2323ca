/*
 * Turns COB-ID expression texts from CAN device parameters, such as 16#180+NODEID, into numbers,
 * adds a node ID to them, compares or rewrites the COB-ID sub-elements of emergency and PDO
 * parameters, collects the PDOs of devices below a master, and suggests free COB-IDs. The string
 * parser CalcCobID(string, out bool) feeds the node-ID, check-and-write and suggestion paths, and
 * it also reports whether the node ID still has to be added. PDO parameters are found by stepping
 * from a base parameter id in equal increments until an id whose index sub-parameter exists turns
 * up; the search stops advancing at step 512. Bit 31 of a COB-ID is handled apart from the ID: it
 * is either kept from the stored value or forced by a Tristate. FindSuggestedCobId compares
 * against the uiCobID and uiSuggestedCobID values in the list it is given, such as one built by
 * GetAllCobID. Most failures end in empty catch blocks, so results fall back to 0, to defaults or
 * to the values already held instead of throwing.
 */
using System;
using System.Collections.Generic;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
    #region CobID Helper classes

    /// <summary>
    /// All members are static and the class keeps no state; the methods that parse or format values
    /// fetch IEC converters from SystemInstances.LanguageModelMgr on each call.
    /// </summary>
    public class CobIDHelper
    {
        #region CobId calculation and test function

        /// <summary>
        /// Calculates the decimal CobId from the CobId String value
        /// </summary>
        /// <param name="stValue"></param>
        /// <returns></returns>
        public static UInt32 CalcCobID(string stValue)
        {
            bool bCalcNeeded;
            // For callers that need only the number; whether NODEID appeared is dropped.
            return CalcCobID(stValue, out bCalcNeeded);
        }
        /// <summary>
        /// Calculates the decimal CobId from the CobId String value
        /// </summary>
        /// <param name="stValue"></param>
        /// <param name="bCalcNeeded"> returns false if the CobID is fix and true if it is depending on the NodeId</param>
        /// <returns></returns>
        public static UInt32 CalcCobID(string stValue, out bool bCalcNeeded)
        {
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            TypeClass tc = default(TypeClass);
            object myValue = null;
            // The result is built up term by term, so any failure returns the sum reached so far,
            // starting from 0.
            UInt32 uiCobId = 0;
            bCalcNeeded = false;
            string stOrg;

            stOrg = stValue;
            //   the + separation is to calculate additions e.g.   $TPDO1+NODEID   or 16#180+NODEID
            try
            {
                // Uppercasing first lets the NODEID and 0X checks below match any spelling, such
                // as nodeid or 0x.
                stValue = stValue.ToUpperInvariant();
                if (stValue.Contains(" "))
                {
                    // Spaces are removed so that 16#180 + NODEID is read like 16#180+NODEID.
                    stValue = stValue.Replace(" ", "");
                }
                // A bracketed list keeps only the part before its first comma, so
                // [16#180+NODEID,16#200] is read as 16#180+NODEID; commas without brackets are
                // left in place.
                if (stValue.Contains("["))
                {
                    stValue = stValue.Replace("[", "");
                    stValue = stValue.Replace("]", "");
                    if (stValue.Contains(","))
                    {
                        stValue = stValue.Substring(0, stValue.IndexOf(','));
                    }
                }

                // NODEID is removed rather than evaluated, leaving a trailing operator such as
                // 16#180+; the empty term after that operator adds nothing, so the result is 0x180
                // and the caller must add the node ID.
                if (stValue.Contains("NODEID"))
                {
                    stValue = stValue.Replace("NODEID", "");
                    bCalcNeeded = true;
                }
                // A $ is only removed; the rest of that term is handed to the converter as it is,
                // and is skipped if it does not convert.
                if (stValue.Contains("$"))
                {
                    stValue = stValue.Replace("$", "");
                }
                // C-style hex such as 0X180 is rewritten into the IEC form 16#180 that the
                // converter reads.
                if (stValue.Contains("0X"))
                {
                    stValue = stValue.Replace("0X", "16#");
                }

                if (stValue.StartsWith("+"))
                {
                    //sonst wird ein leerer Ausdruck auf 0 gesetzt, anstatt zu gehen
                    stValue = stValue.Substring(1);
                }

                // A '|' ends a term like '+' and adds, which matches a bitwise OR only while the
                // operands share no set bits, e.g. 16#40000000|16#180 gives 0x40000180.
                char[] chSeps = new char[] { '+', '-', '|' };
                uiCobId = 0;
                int iPos;
                // bNeg holds the operator in front of the current term: 16#200-16#80 adds 0x200,
                // then sets bNeg at '-', and the last term subtracts 0x80, giving 0x180.
                bool bNeg = false;
                while ((iPos = stValue.IndexOfAny(chSeps)) >= 0)		//sequentiell immer nur zwei Ausdrücke dekodieren
                {
                    // iPos 0 means an empty term, e.g. two operators in a row; nothing is added,
                    // but that operator still sets the sign of the next term.
                    if (iPos != 0)
                    {
                        string stAusdruck = stValue.Substring(0, iPos);
                        // A term the converter rejects, or one that does not fit a UInt32, is
                        // skipped and evaluation goes on with the next term.
                        try
                        {
                            converter.GetInteger(stAusdruck, ref myValue, ref tc);
                            if (bNeg)
                            {
                                uiCobId = uiCobId - Convert.ToUInt32(myValue);
                            }
                            else
                            {
                                uiCobId = uiCobId + Convert.ToUInt32(myValue);
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (stValue[iPos] == '-')
                        bNeg = true;
                    else
                        bNeg = false;
                    stValue = stValue.Substring(iPos + 1);  // Operator einfach abschneiden und naechste Stelle holen
                }
                // The last term has no operator after it and is handled here; after a trailing
                // operator such as 16#180+ the text is already empty.
                if (stValue.Length > 0)
                {
                    try
                    {
                        converter.GetInteger(stValue, ref myValue, ref tc);
                        if (bNeg)
                        {
                            uiCobId = uiCobId - Convert.ToUInt32(myValue);
                        }
                        else
                        {
                            uiCobId = uiCobId + Convert.ToUInt32(myValue);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // A null stValue throws on the first step and gives 0 through the outer catch.
            return uiCobId;
        }


        ///*****************************************************************************************/
        /// <summary>
        //  The CobID which is stored in a device must contain the nodeID to be correct. This function
        //  performs the calc on a special PDOEntry item.
        ///*****************************************************************************************/
        public static void CalcCobID(IConnector con, PDOEntry pdo)
        {
            // Recomputes pdo.pdodata.uiCobID from pdo.stGenericCobID and the node ID of con;
            // without a connector the PDO is left unchanged.
            if (con == null)
                return;
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
            IConverterToIEC converterTo = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);

            try
            {
                TypeClass tc = default(TypeClass);
                object myValue = null;
                string stValue;

                uint uiCobId = 0;
                bool bCalcNeeded = false;

                // Apostrophes are stripped here because the string parser leaves them in place.
                string stTest1 = pdo.stGenericCobID;
                stTest1 = stTest1.Replace("'", "");
                uiCobId = CobIDHelper.CalcCobID(stTest1, out bCalcNeeded);
                // Node ID 1 is used when the connector has no node ID parameter, when its value is
                // empty, or when it does not convert.
                int iNodeId = 1;
                if (con.HostParameterSet.Contains(CANConstants.CAN_DEVICE_NODEID))
                {
                    stValue = con.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_NODEID).Value;
                    if (stValue != null && stValue != "")
                    {
                        try
                        {
                            converter.GetInteger(stValue, ref myValue, ref tc);
                            iNodeId = Convert.ToInt32(myValue);
                        }
                        catch
                        {
                        }
                    }
                }
                // Only texts containing NODEID get the node ID added; other COB-IDs are stored as
                // parsed, together with any bit 31 their text carries.
                if (bCalcNeeded)
                {
                    uiCobId = uiCobId + (uint)iNodeId;
                    // These two steps make bit 31 follow the stored value: 16#180+NODEID with node
                    // 5 gives 0x185, a stored 0x80000185 sets bit 31 again, and a stored 0x185
                    // clears a bit 31 that came from the text.
                    if ((uiCobId & 0x80000000) != 0 && (pdo.pdodata.uiCobID & 0x80000000) == 00)
                    {
                        uiCobId &= (0x7FFFFFFF);
                    }
                    if ((pdo.pdodata.uiCobID & 0x80000000) != 0)
                    {
                        uiCobId = uiCobId | (0x80000000);
                    }
                }
                // Any exception, e.g. from a null stGenericCobID, skips this assignment and leaves
                // the stored COB-ID as it was.
                pdo.pdodata.uiCobID = uiCobId;
            }
            catch
            {
            }
        }

        ///*****************************************************************************************/
        /// <summary>
        /// Collects the PDOs of all devices below the given master
        /// </summary>
        /// <param name="master"></param>
        /// <returns></returns>
        ///*****************************************************************************************/
        public static List<PDOEntry> GetAllCobID(IDeviceObject master)
        {
            // Walks the children of master depth first: REMOTE_DEVICE children give their PDOs,
            // every other device child is searched again for devices below it, and non-device
            // children are skipped together with anything under them.
            List<PDOEntry> myPDOs = new List<PDOEntry>();   // ret val

                Guid[] guidSubObjects = master.MetaObject.SubObjectGuids;
                for (int i = 0; i < guidSubObjects.Length; ++i)
                {
                    Guid guidSub = guidSubObjects[i];
                    IMetaObject metaDev = SystemInstances.ObjectMgr.GetObjectToRead(master.MetaObject.ProjectHandle, guidSub);
                    if (metaDev != null && metaDev.Object is IDeviceObject)
                    {
                        IDeviceObject device = metaDev.Object as IDeviceObject;
                        if (device != null)
                        {
                            List<PDOEntry> devicePDOs;
                            if (device != null && device.DeviceIdentification.Type == CANConstants.REMOTE_DEVICE)
                            {
                                devicePDOs = GetAllCobIDFromDevice(device);
                            }
                            else
                            {
                                devicePDOs = GetAllCobID(device);
                            }

                            myPDOs.AddRange(devicePDOs);
                        }
                    }
                }
            return myPDOs;
        }

        /// <summary>
        /// Collects the receive and transmit PDOs of a device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static List<PDOEntry> GetAllCobIDFromDevice(IDeviceObject device)
        {
            // Builds one PDOEntry per PDO parameter that holds a convertible COB-ID, with pass 0
            // for the receive PDOs and pass 1 for the transmit PDOs of every connector; the node
            // ID comes from Connectors[0] only.
            List<PDOEntry> devicePDOs = new List<PDOEntry> ();
            IConverterFromIEC converter = SystemInstances.LanguageModelMgr.GetConverterFromIEC();

            {
                TypeClass tc = default(TypeClass);
                object myValue = null;
                long lstart;
                long lEnd;
                string newCobID;
                // nodeID stays 0 when the first connector has no node ID parameter or an empty
                // one.
                ushort nodeID = 0;
                for (int i = 0; i < 2;i++ )
                {
                    if (i == 0)
                    {
                        // In each pass lstart holds the id of the parameter with the PDO count and
                        // lEnd the base id of the PDO parameters.
                        lstart = CANConstants.CAN_PDORECEIVE_NUMBER_SUPPORTED;
                        lEnd = CANConstants.CAN_PDORECEIVE_START_ADDRESS;
                        if (device.Connectors[0].HostParameterSet.Contains(CANConstants.CAN_DEVICE_NODEID))
                        {
                            newCobID = (String)device.Connectors[0].HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_NODEID).Value;
                            if(newCobID != null && newCobID != "")
                            {
                                // UInt16.TryParse reads plain decimal text only; an IEC literal
                                // such as 16#5 fails and sets nodeID to 0.
                                UInt16.TryParse(newCobID, out nodeID);

                            }
                        }
                    }
                    else
                    {
                        lstart = CANConstants.CAN_PDOTRANSMIT_NUMBER_SUPPORTED;
                        lEnd = CANConstants.CAN_PDOTRANSMIT_START_ADDRESS;
                    }
                    
                    // iMaxPDORec is reset per pass but not per connector, so a connector without
                    // the count parameter uses the count read for the previous connector of the
                    // same pass; text that does not parse gives 0.
                    int iMaxPDORec = 0;

                    foreach (IConnector con in device.Connectors)
                    {
                        if (con.HostParameterSet.Contains(lstart))
                        {
                            String stNumPDORec = (String)con.HostParameterSet.GetParameter(lstart).Value;
                            Int32.TryParse(stNumPDORec, out iMaxPDORec);
                        }

                        // Slots are probed per connector, starting again at slot 0.
                        int counterW = 0;
                        for (int j = 0; j < iMaxPDORec; j++)
                        {
                            PDOEntry newPDO = new PDOEntry();
                            newPDO.pdodata = new PDOData();

                            // Slot n is at lEnd + n * CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO,
                            // the same step in both passes; empty slots are passed over until the
                            // index sub-parameter at addr + OFFSET_PDOINDEX exists or counterW
                            // reaches 512.
                            long addr = lEnd + counterW * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                            while (!con.HostParameterSet.Contains(addr + PDOEntry.OFFSET_PDOINDEX) && counterW < 512)
                            {
                                counterW++;
                                addr = lEnd + counterW * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                            }

                            // When the search ran out, stGenericCobID is not assigned for this
                            // entry.
                            if (con.HostParameterSet.Contains(addr + PDOEntry.OFFSET_PDOINDEX))
                            {
                                // The generic COB-ID text is uppercased, freed of apostrophes and
                                // given 16# for 0X, so it can later be passed to CalcCobID as it
                                // is.
                                newPDO.stGenericCobID = (String)con.HostParameterSet.GetParameter(addr + PDOEntry.OFFSET_PDOINDEX).Value;
                                newPDO.stGenericCobID = newPDO.stGenericCobID.ToUpperInvariant();
                                newPDO.stGenericCobID = newPDO.stGenericCobID.Replace("'", "");
                                if (newPDO.stGenericCobID.Contains("0X"))
                                {
                                    newPDO.stGenericCobID = newPDO.stGenericCobID.Replace("0X", "16#");
                                }
                            }

                            newPDO.usNodeId = nodeID;
                            newPDO.stDeviceName = device.MetaObject.Name;
                            // uiPDOIndex is the slot's parameter id divided by the step, with the
                            // remainder dropped.
                            newPDO.uiPDOIndex = (uint)(addr / CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO);

                            if (con.HostParameterSet.Contains(addr))
                            {
                                IParameter param = con.HostParameterSet.GetParameter(addr);
                                if (param != null)
                                {
                                    try
                                    {
                                        // The entry is added only when the COB-ID sub-element is
                                        // non-empty and converts; an empty value or any exception
                                        // leaves the PDO out of the result.
                                        string stTest = ((IParameter)param).SubElements[CANConstants.CAN_PARAMETER_PDO_COBID].Value;
                                        if (stTest != null && stTest != "")
                                        {

                                            converter.GetInteger(stTest, ref myValue, ref tc);
                                            uint uiCobId = Convert.ToUInt32(myValue);
                                            newPDO.pdodata.uiCobID = uiCobId;
                                            devicePDOs.Add(newPDO);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                // counterW moves past the slot only when the parameter at addr
                                // itself exists.
                                counterW++;
                            }
                        }
                    }
                }
            }

            return devicePDOs;
        }

        /// <summary>
        /// Checks if the COB-ID of a PDO lies within an allowed range
        /// </summary>
        /// <param name="uiCobID"></param>
        /// <returns></returns>
        public static bool CheckPDOCobID(UInt32 uiCobID)
        {
            // Returns false only when both tests fail: bits 7 to 10 in 3..10 (e.g. 0x180 to 0x57F)
            // or the low 15 bits in 0x681..0x6DF. For example 0x185 gives 3 and passes, 0x6A0
            // gives 13 but lies in the second range and passes, 0x0FF gives 1 and fails; bits
            // above 14, bit 31 among them, affect neither test.
            UInt32 nodeid = (uiCobID >> 7) & 0xF;
            UInt32 functioncode = (uiCobID & 0x7FFF);
            
            if (((nodeid < 3) || (nodeid > 10)) &&
                (functioncode<0x681 || functioncode>0x6DF))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// caculate a cobid from a user string and tests if it differs
        /// </summary>
        /// <param name="bCheckOnly"></param>
        /// <param name="stText"></param>
        /// <param name="param"></param>
        /// <param name="stSubElement"></param>
        /// <param name="state"></param>
        /// <param name="uiNodeId"></param>
        /// <param name="uiCobId"></param>
        /// <returns></returns>
        static bool CalcCobID(bool bCheckOnly, string stText, IParameter param, string stSubElement, Tristate state
             , uint uiNodeId, out uint uiCobId)
        {
            // Computes the COB-ID for stText and compares it with, or writes it into, the
            // sub-element stSubElement of param; uiCobId always receives the computed value, or 0
            // after an exception, so callers can test it even after a false return.
            IConverterToIEC converter = SystemInstances.LanguageModelMgr.GetConverterToIEC(true, true, DisplayMode.Hexadecimal);
            try
            {
                bool bCalcNeeded = false;
                stText = stText.Replace("'", "");
                uiCobId = CobIDHelper.CalcCobID(stText, out bCalcNeeded);
                // off sets bit 31 and on clears it before the node ID is added; tristate leaves
                // bit 31 to the comparison with the stored value below.
                if (state == Tristate.off)
                {
                    uiCobId |= 0x80000000;
                }
                if (state == Tristate.on)
                {
                    uiCobId &= (0x7FFFFFFF);
                }
                // For example 16#180+NODEID with node 5 gives 0x185.
                if (bCalcNeeded)
                {
                    uiCobId = uiCobId + uiNodeId;
                }
                // The stored value is read as an IEC integer; when it is empty or does not
                // convert, uiCobIdActual stays 0.
                string stTestActual2 = ((IParameter)param).SubElements[stSubElement].Value;
                UInt32 uiCobIdActual = 0;
                {
                    IConverterFromIEC converter2;
                    converter2 = SystemInstances.LanguageModelMgr.GetConverterFromIEC();
                    TypeClass tc = default(TypeClass);
                    object myValue = null;
                    try
                    {
                        converter2.GetInteger(stTestActual2, ref myValue, ref tc);
                        uiCobIdActual = Convert.ToUInt32(myValue);

                    }
                    catch
                    {
                    }
                    // With Tristate.tristate, these two steps make bit 31 equal the bit in the current value.
                    // An explicit on or off setting applied above is kept, and only the
                    // ID part is compared.
                    if (state == Tristate.tristate && (uiCobIdActual & 0x80000000) != 0)
                    {
                        // For example, a computed 0x185 with a stored 16#80000185 becomes
                        // 0x80000185, and a computed 0x80000185 with a stored 0x185 becomes 0x185.
                        uiCobId |= 0x80000000;
                    }
                    if (state == Tristate.tristate && (uiCobId & 0x80000000) != 0 &&
                        (uiCobIdActual & 0x80000000) == 0)
                    {
                        uiCobId &= (0x7FFFFFFF);
                    }

                }
                string stValue;
                // The value is formatted as a hex IEC literal in the smallest of USINT, UINT and
                // UDINT that holds it: 0x85 as USINT, 0x185 as UINT, 0x80000185 as UDINT.
                if (uiCobId < 256)
                {
                    stValue = converter.GetInteger(uiCobId, TypeClass.USInt);
                }
                else
                {
                    if (uiCobId < 65536)
                    {
                        stValue = converter.GetInteger(uiCobId, TypeClass.UInt);
                    }
                    else
                    {
                        stValue = converter.GetInteger(uiCobId, TypeClass.UDInt);
                    }
                }
                // A parameter without sub-elements is neither compared nor written, and the call
                // returns true.
                if (((IParameter)param).HasSubElements)
                {
                    if (bCheckOnly)
                    {
                        // Check-only mode compares the low 31 bits alone, so a difference in bit
                        // 31 alone never reports a mismatch.
                        if ((uiCobIdActual & 0x7FFFFFFF) != (uiCobId & 0x7FFFFFFF))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // A PDO COB-ID is written only when CheckPDOCobID accepts it; otherwise
                        // the stored value stays and the call still returns true. Any other
                        // sub-element is always written.
                        if (CANConstants.CAN_PARAMETER_PDO_COBID == stSubElement)
                        {
                            if (CheckPDOCobID(uiCobId))
                            {
                                ((IParameter)param).SubElements[stSubElement].Value = stValue;
                            }
                        }
                        else
                        {
                            ((IParameter)param).SubElements[stSubElement].Value = stValue;
                        }
                    }
                }
                return true;
            }
            catch
            {
                // Reached on any exception, e.g. a null stText.
                uiCobId = 0;
                return false;
            }
        }


        /// <summary>
        //  calculate the new cob ID for an entire device and all Pdos and EMCY
        /// </summary>
        /// <param name="uiNodeId"></param>
        /// <param name="bCheckOnly"></param>
        /// <param name="con"></param>
        public static bool CheckAndChangeCobIds(uint uiNodeId, bool bCheckOnly, bool bEmergencyEnabled,
            IConnector con)
        {
            // Runs the private CalcCobID over the emergency COB-ID and over every receive and
            // transmit PDO of con, all in the same bCheckOnly mode; con must not be null. The
            // return value is true only in check-only mode when some value differs, and write mode
            // always returns false.
            bool bRet = true;
            uint uiCobId = 0;
            if (con.HostParameterSet.Contains(CANConstants.CAN_DEVICE_EMERGENCY))
            {
                IParameter param = con.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_EMERGENCY);
                if (param != null)
                {
                    // The emergency COB-ID gets bit 31 cleared when bEmergencyEnabled is set and
                    // set otherwise; it is recomputed only when the generic EMCY COB-ID text is
                    // non-empty.
                    Tristate state = Tristate.off;
                    if (bEmergencyEnabled) state = Tristate.on;
                    if (con.HostParameterSet.Contains(CANConstants.CAN_DEVICE_GENERICEMCYCOBID))
                    {
                        string stText = (String)con.HostParameterSet.GetParameter(CANConstants.CAN_DEVICE_GENERICEMCYCOBID).Value;
                        if (stText != null && stText != "")
                        {
                            if (!CalcCobID(bCheckOnly, stText
                                  , param
                                  , CANConstants.CAN_EMERGENCY_EMCYCOBID, state
                                  , uiNodeId, out uiCobId))
                            {
                                bRet = false;
                            }
                        }
                    }
                }
            }

            // PDO Receive
            if (con.HostParameterSet.Contains(CANConstants.CAN_PDORECEIVE_NUMBER_SUPPORTED))
            {
                String stNumPDORec = (String)con.HostParameterSet.GetParameter(CANConstants.CAN_PDORECEIVE_NUMBER_SUPPORTED).Value;
                int numPDOrec;
                // A missing or unparsable count gives 0, and no PDO is visited.
                Int32.TryParse(stNumPDORec, out numPDOrec);
                int counterW = 0;
                for (int j = 0; j < numPDOrec; j++)
                {
                    // Same slot search as in GetAllCobIDFromDevice, except that counterW moves on
                    // whenever the slot was found, even when the parameter at addr is missing.
                    long addr = CANConstants.CAN_PDORECEIVE_START_ADDRESS + counterW * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                    while (!con.HostParameterSet.Contains(addr + PDOEntry.OFFSET_PDOINDEX) && counterW < 512)
                    {
                        counterW++;
                        addr = CANConstants.CAN_PDORECEIVE_START_ADDRESS + counterW * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                    }

                    if (con.HostParameterSet.Contains(addr + PDOEntry.OFFSET_PDOINDEX))
                    {
                        // This text is not checked for null; a null text makes CalcCobID return
                        // false with uiCobId 0.
                        String stText = (String)con.HostParameterSet.GetParameter(addr + PDOEntry.OFFSET_PDOINDEX).Value;
                        
                        if (con.HostParameterSet.Contains(addr))
                        {
                            IParameter param = con.HostParameterSet.GetParameter(addr);
                            if (param != null)
                            {
                                // Tristate.tristate lets bit 31 of each PDO COB-ID follow the
                                // stored value.
                                if (!CalcCobID(bCheckOnly, stText
                                        , param
                                        , CANConstants.CAN_PARAMETER_PDO_COBID, Tristate.tristate
                                        , uiNodeId, out uiCobId))
                                {
                                    // A failed PDO counts only when its computed COB-ID passes
                                    // CheckPDOCobID; after an exception uiCobId is 0, which fails
                                    // that check, so it never changes the result.
                                    if (CheckPDOCobID(uiCobId))
                                        bRet = false;
                                }
                            }
                        }
                        counterW++;
                    }
                }
            }

            // PDO Transmit
            if (con.HostParameterSet.Contains(CANConstants.CAN_PDOTRANSMIT_NUMBER_SUPPORTED))
            {
                String stNumPDORec = (String)con.HostParameterSet.GetParameter(CANConstants.CAN_PDOTRANSMIT_NUMBER_SUPPORTED).Value;
                int numPDOrec;
                Int32.TryParse(stNumPDORec, out numPDOrec);
                int counterW = 0;
                for (int j = 0; j < numPDOrec; j++)
                {
                    // The transmit pass repeats the receive pass with
                    // CAN_PDOTRANSMIT_START_ADDRESS and the receive step size.
                    long addr = CANConstants.CAN_PDOTRANSMIT_START_ADDRESS + counterW * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                    while (!con.HostParameterSet.Contains(addr + PDOEntry.OFFSET_PDOINDEX) && counterW < 512)
                    {
                        counterW++;
                        addr = CANConstants.CAN_PDOTRANSMIT_START_ADDRESS + counterW * CANConstants.CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO;
                    }

                    if (con.HostParameterSet.Contains(addr + PDOEntry.OFFSET_PDOINDEX))
                    {
                        String stText = (String)con.HostParameterSet.GetParameter(addr + PDOEntry.OFFSET_PDOINDEX).Value;
                        if (con.HostParameterSet.Contains(addr))
                        {
                            IParameter param = con.HostParameterSet.GetParameter(addr);
                            if (param != null)
                            {
                                if (!CalcCobID(bCheckOnly, stText
                                        , param
                                        , CANConstants.CAN_PARAMETER_PDO_COBID, Tristate.tristate
                                        , uiNodeId, out uiCobId))
                                {
                                    if (CheckPDOCobID(uiCobId))
                                        bRet = false;
                                }
                            }
                        }
                        counterW++;
                    }
                }
            }

            // bRet false means at least one counted value differed or failed; the result is
            // inverted so that true reports a needed change, and only in check-only mode.
            if (!bRet && bCheckOnly)
            {
                return true;
            }

            return false;
        }

        //Alt Belege Cob-IDs
        private static bool SearchSuggestedCobId(PDOEntry pdo, List<PDOEntry> allpdos, uint
            uiStartCobID, uint uiLastCobId)
        {
            // Tries each COB-ID from uiStartCobID to uiLastCobId inclusive and takes the first one
            // that no entry in allpdos has as uiCobID or uiSuggestedCobID, comparing full 32-bit
            // values; the start value is tried once even when uiLastCobId is smaller.
            do
            {
                bool bExisting = false;
                foreach (PDOEntry entry in allpdos)
                {
                    if (entry.pdodata.uiCobID == uiStartCobID ||
                        entry.uiSuggestedCobID == uiStartCobID)
                    {
                        bExisting = true;
                        break;
                    }
                }

                if (!bExisting)
                {
                    pdo.uiSuggestedCobID = uiStartCobID;
                    // For a uiPDOIndex above 5631, bit 30 of the parsed generic COB-ID is copied
                    // into the suggestion: generic 16#40000180+NODEID with 0x681 free gives
                    // 0x40000681.
                    if (pdo.uiPDOIndex > 5631)
                    {
                        //PDO 4 and 8 need the NODEID | at the end
                        pdo.uiSuggestedCobID |= CalcCobID(pdo.stGenericCobID) & 0x40000000;
                    }

                    return true;
                }
                uiStartCobID++;
            } while (uiStartCobID <= uiLastCobId);

            // false means every value in the range was taken, and pdo is left unchanged.
            return false;
        }
        /// <summary>
        /// Searches all existing COB-Ids starting from the lowest recommendation
        /// </summary>
        /// <param name="pdo"></param>
        /// <param name="allpdos"></param>
        public static void FindSuggestedCobId(PDOEntry pdo, List<PDOEntry> allpdos)
        {
            //Favorite recommendation COB-ID 0x681..0x6DF
            if(SearchSuggestedCobId(pdo, allpdos, 0x681, 0x6DF))
                return;

            //If no COB-ID could be recommended, choose the first available ones after those
            UInt32 uiStartCobID;
            // The fallback tries single values in a set order, with offsets from 0x7F down to 0x40
            // over four bases: for a higher index the order starts 0x1FF, 0x2FF, 0x3FF, 0x4FF,
            // 0x1FE; otherwise it starts 0x27F, 0x37F, 0x47F, 0x57F, 0x27E.
            if (pdo.uiPDOIndex > 5631)
            {
                for (uiStartCobID = 0x7F; uiStartCobID > 0x3f; uiStartCobID--)
                {
                    uint uiLastCobId = uiStartCobID + 0x180;
                    // Start and end are equal, so each call tests exactly one value.
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;
                    uiLastCobId = uiStartCobID + 0x280;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;
                    uiLastCobId = uiStartCobID + 0x380;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;
                    uiLastCobId = uiStartCobID + 0x480;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;

                }
            }
            else
            {
                // If every candidate is taken, this method does not assign uiSuggestedCobID at
                // all.
                for (uiStartCobID = 0x7F; uiStartCobID > 0x3f; uiStartCobID--)
                {
                    uint uiLastCobId = uiStartCobID + 0x200;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;
                    uiLastCobId = uiStartCobID + 0x300;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;
                    uiLastCobId = uiStartCobID + 0x400;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;
                    uiLastCobId = uiStartCobID + 0x500;
                    if (SearchSuggestedCobId(pdo, allpdos, uiLastCobId, uiLastCobId))
                        return;

                }
            }
        }

        #endregion


    }

    #endregion
}
