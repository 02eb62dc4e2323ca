using System;
using System.Xml.Serialization;
using System.Windows.Forms;

using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.LanguageModel;

namespace PELTELOR.ElreVia.Ethercat
{
	#region Converter Class

	/// <summary>
	/// Converter class for constant strings defined in our XML files
	/// to numeric types
	/// </summary>
	public static class ConvertHelper
	{
		/// <summary>
		/// Convert a string to a int value. 
		/// E.g. "0x100" is converted die 256.
		/// </summary>
		/// <param name="stValue">String that should be converted</param>
		/// <param name="iValue">Resulting int value (if possible)</param>
		/// <returns>true if conversion worked, false otherwise</returns>
		public static bool ConvertToInt32(IConverterFromIEC conv, string stValue, out Int32 iValue)
		{
			_3S.CoDeSys.Core.LanguageModel.TypeClass nTypeClass = _3S.CoDeSys.Core.LanguageModel.TypeClass.Any;
			object o = null;
			try
			{
				// GetInteger parses IEC-style literals, so hex text such as "0x100" gives 256; the
				// boxed result is then narrowed to the requested type.
				conv.GetInteger(stValue, ref o, ref nTypeClass);
				// Any parse failure or out-of-range value throws and is caught below, returning
				// false with a zero result instead of letting the exception through.
				iValue = System.Convert.ToInt32(o);
				return true;
			}
			catch
			{
				iValue = 0;
				return false;
			}
		}


		/// <summary>
		/// Convert a string to a uint value. 
		/// E.g. "0x100" is converted die 256.
		/// </summary>
		/// <param name="stValue">String that should be converted</param>
		/// <param name="uiValue">Resulting uint value (if possible)</param>
		/// <returns>true if conversion worked, false otherwise</returns>
		public static bool ConvertToUInt32(IConverterFromIEC conv, string stValue, out UInt32 uiValue)
		{
			_3S.CoDeSys.Core.LanguageModel.TypeClass nTypeClass = _3S.CoDeSys.Core.LanguageModel.TypeClass.Any;
			object o = null;
			try
			{
				conv.GetInteger(stValue, ref o, ref nTypeClass);
				// A negative literal makes ToUInt32 throw, so "-1" fails here rather than wrapping
				// to 4294967295.
				uiValue = System.Convert.ToUInt32(o);
				return true;
			}
			catch
			{
				uiValue = 0;
				return false;
			}
		}

		/// <summary>
		/// Convert a string to a short value. 
		/// E.g. "0x100" is converted die 256.
		/// </summary>
		/// <param name="stValue">String that should be converted</param>
		/// <param name="iValue">Resulting short value (if possible)</param>
		/// <returns>true if conversion worked, false otherwise</returns>
		public static bool ConvertToInt16(IConverterFromIEC conv, string stValue, out Int16 iValue)
		{
			_3S.CoDeSys.Core.LanguageModel.TypeClass nTypeClass = _3S.CoDeSys.Core.LanguageModel.TypeClass.Any;
			object o = null;
			try
			{
                conv.GetInteger(stValue, ref o, ref nTypeClass);
				// Values outside -32768..32767 overflow here and are reported as a failed
				// conversion.
				iValue = System.Convert.ToInt16(o);
				return true;
			}
			catch
			{
                iValue = 0;
				return false;
			}
		}


		/// <summary>
		/// Convert a string to a ushort value. 
		/// E.g. "0x100" is converted die 256.
		/// </summary>
		/// <param name="stValue">String that should be converted</param>
		/// <param name="uiValue">Resulting ushort value (if possible)</param>
		/// <returns>true if conversion worked, false otherwise</returns>
		public static bool ConvertToUInt16(IConverterFromIEC conv, string stValue, out UInt16 uiValue)
		{
			_3S.CoDeSys.Core.LanguageModel.TypeClass nTypeClass = _3S.CoDeSys.Core.LanguageModel.TypeClass.Any;
			object o = null;
			try
			{
				conv.GetInteger(stValue, ref o, ref nTypeClass);
				uiValue = System.Convert.ToUInt16(o);
				return true;
			}
			catch
			{
				uiValue = 0;
				return false;
			}
		}


		/// <summary>
		/// Convert a string to a byte value. 
		/// </summary>
		/// <param name="stValue">String that should be converted</param>
		/// <param name="byValue">Resulting byte value (if possible)</param>
		/// <returns>true if conversion worked, false otherwise</returns>
		public static bool ConvertToByte(IConverterFromIEC conv, string stValue, out Byte byValue)
		{
			_3S.CoDeSys.Core.LanguageModel.TypeClass nTypeClass;
			object o;
			try
			{
                // Unlike the integer helpers this uses GetLiteralValue, so any literal whose boxed
                // value converts to a byte (0..255) is accepted.
                conv.GetLiteralValue(stValue, out o, out nTypeClass);
				byValue = System.Convert.ToByte(o);
				return true;
			}
			catch
			{
				byValue = 0;
				return false;
			}
		}


        /// <summary>
        /// Convert a string to a double value.
        /// </summary>
        /// <param name="stValue">String that should be converted</param>
        /// <param name="dValue">Resulting double value (if possible)</param>
        /// <returns>true if conversion worked, false otherwise</returns>
        public static bool ConvertToDouble(IConverterFromIEC conv, string stValue, out Double dValue)
        {
            _3S.CoDeSys.Core.LanguageModel.TypeClass nTypeClass;
            object o;
            try
            {
                // GetLiteralValue is used so that real literals as well as integers can convert to
                // double.
                conv.GetLiteralValue(stValue, out o, out nTypeClass);
                dValue = System.Convert.ToDouble(o);
                return true;
            }
            catch
            {
                dValue = 0;
                return false;
            }
        }
	}

	#endregion

	#region Helper Class

	/// <summary>
	/// Helper class for Ethercat specific methods
	/// </summary>
	public static class ETCHelper
	{
        #region Methods for device addresses

        /// <summary>
        /// Calculate the automatic physical device address.
        /// The address is in relation to the master. 
        /// I.e. the first slave gets the address 1001, the second 1002, ...
        /// </summary>
        /// <param name="guidObject">Guid of the device to calculate the address of</param>
        /// <param name="nProjectHandle">Current project handle</param>
        /// <returns>The new calculated address relative to the master (e.g. 0, 1, 2, ...)</returns>
        internal static Int32 CalculateAutoAddress(Guid guidObject, Int32 nProjectHandle)
        {
            // Stays 0 when the device is not found, so an unknown guid gets the position of the
            // first slave.
            int r = 0;
            System.Guid guidHostContainer = System.Guid.Empty;
            IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guidObject);
            if (mo == null)
            {
                return r;
            }
            guidHostContainer = mo.ParentObjectGuid;
            if (guidHostContainer != Guid.Empty)
            {
                IMetaObject moCon = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guidHostContainer);
                IDeviceObject devHost = (IDeviceObject)moCon.Object;
                // A slave can sit one level below a non-master container; in that case the host is
                // taken as that container's parent.
                if (devHost.DeviceIdentification.Type != ETCConstants.MASTER_TYPE)
                {
                    moCon = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, moCon.ParentObjectGuid);
                    devHost = (IDeviceObject)moCon.Object;
                }
                if (devHost != null)
                {
                    int iSalveCount = 0;
                    foreach (IConnector con in devHost.Connectors)//process all connectors
                    {
                        if (con.ConnectorRole == ConnectorRole.Parent)//process all parent connectors
                        {
                            foreach (IAdapter adapter in con.Adapters)//process all parent adapers
                            {
                                // The counter restarts for every parent adapter, so positions are
                                // counted per adapter and not across all of them.
                                iSalveCount = 0;
                                for (int childIndex = 0; childIndex < adapter.Modules.Length; childIndex++)
                                {
                                    IMetaObject childM = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, adapter.Modules[childIndex]);
                                    IDeviceObject childDev = (IDeviceObject)childM.Object;
                                    // Disabled children take no position and their subtrees are
                                    // not counted either.
                                    if (childDev.Disable)
                                    {
                                        continue;
                                    }
                                    // The target slave itself does not advance the counter, so r
                                    // is the number of enabled slaves before it; e.g. the third
                                    // enabled slave gets 2.
                                    if (adapter.Modules[childIndex] == guidObject)
                                    {
                                        r = iSalveCount;
                                    }
                                    else
                                    {
                                        iSalveCount++;
                                    }

                                    //count the slaves below this child
                                    foreach (IConnector childcon in childDev.Connectors)
                                    {
                                        // Slaves nested under this child are counted right after
                                        // it, so a child's subtree comes before the next sibling
                                        // in the order.
                                        if (childcon.ConnectorRole != ConnectorRole.Child)
                                        {
                                            foreach (IAdapter childAdapter in childcon.Adapters)
                                            {
                                                for (int childmoduleindex = 0; childmoduleindex < childAdapter.Modules.Length; childmoduleindex++)
                                                {
                                                    IMetaObject moGrandchild = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, childAdapter.Modules[childmoduleindex]);
                                                    IDeviceObject devGrandchild = (IDeviceObject)moGrandchild.Object;
                                                    if (devGrandchild == null || devGrandchild.Disable)
                                                        continue;

                                                    if (devGrandchild.DeviceIdentification.Type == ETCConstants.SLAVE_TYPE)
                                                    {
                                                        if (devGrandchild.Connectors[0].HostParameterSet.Contains(ETCConstants.ETC_PRODUCTCODESLAVE))
                                                        {
                                                            string stProdCode = devGrandchild.Connectors[0].HostParameterSet.GetParameter(ETCConstants.ETC_PRODUCTCODESLAVE).Value;
                                                            // A product code of "0" marks a generic module,
                                                            // which takes no address position.
                                                            if (stProdCode == "0")//skip Generic Modules
                                                            {
                                                                continue;
                                                            }
                                                        }
                                                        if (moGrandchild.ObjectGuid == guidObject)
                                                        {
                                                            r = iSalveCount;
                                                        }
                                                        else
                                                        {
                                                            iSalveCount++;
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
            }
            // Returns a zero-based position; the caller adds 1001 to get the station address.
            return r;
        }

        #endregion Methods for device addresses

        /// <summary>
        /// Finds the master connector above a slave: walks up the parents of the slave until a
        /// master device is found and returns its master connector, or null.
        /// </summary>
        internal static IConnector GetConnectorMaster(Guid guidSlave, Int32 nProjectHandle)
        {
            IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, guidSlave);
            while (mo != null && mo.ParentObjectGuid != Guid.Empty)
            {
                mo = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, mo.ParentObjectGuid);
                IDeviceObject device = mo == null ? null : mo.Object as IDeviceObject;
                if (device != null && device.DeviceIdentification.Type == ETCConstants.MASTER_TYPE)
                {
                    foreach (IConnector con in device.Connectors)
                        if (con.ModuleType == ETCConstants.MASTER_TYPE)
                            return con;
                    return null;
                }
            }
            return null;
        }


        /// <summary>
		/// This method searches for the device properties in a device description and checks, if
		/// the correct information for the ethercat device is present.
		/// </summary>
		/// <param name="mos">The destination meta object</param>
		/// <param name="bIsType"></param>
		/// <param name="iType"></param>
		/// <returns>true/false Device could be copied</returns>
		/// <remarks></remarks>
		public static bool CheckDeviceProperties(IMetaObjectStub mos, ref bool bIsType, int iType)
		{
			// Only the first property carrying identification decides the result; later properties
			// are not inspected.
			foreach(IObjectProperty prop in mos.Properties)
			{
				if(prop is IDeviceProperty && (prop as IDeviceProperty).DeviceIdentification != null)
				{
					bIsType = (prop as IDeviceProperty).DeviceIdentification.Type == iType;
					return true;
				}
				else if(prop is IExplicitConProperty)
				{
					bIsType = (prop as IExplicitConProperty).ModuleType == iType;
					return true;
				}
			}

			// False means no usable identification was found, and bIsType is left unchanged.
			return false;
		}


		#region Methods for manual address assignment

		/// <summary>
		/// Method to calculate all addresses of children of the given master
		/// </summary>
		/// <param name="master">Master to calculate the children of</param>
		/// <param name="bForceRecalc">true if all addresses should be assigned,
		///		false if only addresses of devices are calculated that do not already have addresses.</param>
		internal static void CalcManualConfig(IMetaObject master, bool bForceRecalc)
		{
			// Defaults in bits: 0x84000 bits is byte 0x10800 for inputs and 0x80000 bits is byte
			// 0x10000 for outputs. They are used when the master gives no image address.
			UInt32 uiLastInAddress = 0x84000;
			UInt32 uiLastOutAddress = 0x80000;
			UInt32 uiMailboxBitAddress = 0x400000;

			bool bUseLRW = false;

			if (master != null
				&& master.Object is IDeviceObject
				&& master.SubObjectGuids.Length > 0)
			{
				foreach (IConnector con in (master.Object as IDeviceObject).Connectors)
				{
					if (con.HostParameterSet.Contains(ETCConstants.ETC_PIMAGEOUTADR))
					{
						string sAdress = con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEOUTADR).Value;
						// The master stores byte addresses, so each is multiplied by 8 to give
						// bits; e.g. 4096 becomes 32768. If parsing fails the address becomes 0.
						UInt32.TryParse(sAdress, out uiLastOutAddress);
						uiLastOutAddress *= 8;
					}
					if (con.HostParameterSet.Contains(ETCConstants.ETC_PIMAGEINADR))
					{
						string sAdress = con.HostParameterSet.GetParameter(ETCConstants.ETC_PIMAGEINADR).Value;
						UInt32.TryParse(sAdress, out uiLastInAddress);
						uiLastInAddress *= 8;
					}
					if (con.HostParameterSet.Contains(ETCConstants.ETC_MASTER_USELRW))
					{
						bool.TryParse(con.HostParameterSet.GetParameter(ETCConstants.ETC_MASTER_USELRW).Value, out bUseLRW);

					}
				}
			}
			// These two carry the start of the last cyclic area for LRW buffer switching, so they
			// begin at the image starts the master gives. The "last out" slot starts at the
			// output base.
			UInt32 uiLastInOutAddress = uiLastInAddress;
			UInt32 uiLastMailboxBitAddress = uiLastOutAddress;
			// The same counters are passed by ref through the whole recursion, so slaves are laid
			// out one after another in tree order.
			CalcManualConfig(master, bForceRecalc, ref uiLastInAddress, ref uiLastOutAddress, ref uiMailboxBitAddress, bUseLRW, ref uiLastInOutAddress, ref uiLastMailboxBitAddress);
		}

		/// <summary>
		/// Recursive method to calculate all addresses of children of the given master
		/// </summary>
		/// <param name="master">Master to calculate the children of (or recursion parent)</param>
		/// <param name="bForceRecalc">true if all addresses should be assigned,
		///		false if only addresses of devices are calculated that do not already have addresses.</param>
		/// <param name="uiInBitAddress">Current Address in bits for inputs (will be recalculated)</param>
		/// <param name="uiOutBitAddress">Current address in bits for outputs (will be recalculated)</param>
		/// <param name="uiMailboxBitAddress">Current address in bits for mailbox areas (will be recalculated)</param>
		/// <param name="bUseLRW">If true the FMMUs are splitted and every IN-FMMU stats after the last OUT-FMMU</param>
		/// <param name="uiLastInAddress">Current address in bits for inputs (last cyclic slave area)</param>
		/// <param name="uiLastOutAddress">Current address in bits for outputs (last cyclic slave area)</param>
		private static void CalcManualConfig(IMetaObject master, bool bForceRecalc,
			ref UInt32 uiInBitAddress, ref UInt32 uiOutBitAddress, ref UInt32 uiMailboxBitAddress, bool bUseLRW, 
			ref UInt32 uiLastInAddress, ref UInt32 uiLastOutAddress)
		{
			if (master != null
				&& master.Object is IDeviceObject
				&& master.SubObjectGuids.Length > 0)
			{
				foreach (IConnector con in (master.Object as IDeviceObject).Connectors)
				{
					if (con.ConnectorRole != ConnectorRole.Child)
					{
						foreach (IAdapter adapter in con.Adapters)
						{
							for (int childIndex = 0; childIndex < adapter.Modules.Length; childIndex++)
							{
								IMetaObject mo = SystemInstances.ObjectMgr.GetObjectToRead(master.ProjectHandle, adapter.Modules[childIndex]);
								IDeviceObject devChild = (IDeviceObject)mo.Object;
								// Only enabled slaves are assigned addresses, and only their
								// subtrees are descended into; anything else is skipped along with
								// its children.
								if (devChild.DeviceIdentification.Type == ETCConstants.SLAVE_TYPE
									&& !devChild.Disable)
								{
									CalcSlaveData(devChild, bForceRecalc,
										ref uiInBitAddress, ref uiOutBitAddress, ref uiMailboxBitAddress, bUseLRW, ref uiLastInAddress, ref uiLastOutAddress);
									if (mo.SubObjectGuids != null && mo.SubObjectGuids.Length > 0)
									{
										// Children are handled right after their parent slave,
										// which gives depth-first order, the same order
										// CalculateAutoAddress counts in.
										CalcManualConfig(mo, bForceRecalc,
											ref uiInBitAddress, ref uiOutBitAddress, ref uiMailboxBitAddress, bUseLRW, ref uiLastInAddress, ref uiLastOutAddress);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Helper method to calculate the FMMUs and Sync Manager of the given device
		/// </summary>
		/// <param name="device">Device to calculate (needs to be a  Ethercat Slave)</param>
		/// <param name="bForceRecalc">true if all addresses should be assigned,
		///		false if only addresses of devices are calculated that do not already have addresses.</param>
		/// <param name="uiInBitAddress">Current Address in bits for inputs (will be recalculated)</param>
		/// <param name="uiOutBitAddress">Current address in bits for outputs (will be recalculated)</param>
		/// <param name="uiMailboxBitAddress">Current address in bits for mailbox areas (will be recalculated)</param>
		/// <param name="bUseLRW">If true the FMMUs are splitted and every IN-FMMU stats after the last OUT-FMMU</param>
		/// <param name="uiLastInAddress">Current address in bits for inputs (last cyclic slave area)</param>
		/// <param name="uiLastOutAddress">Current address in bits for outputs (last cyclic slave area)</param>
		private static void CalcSlaveData(IDeviceObject device, bool bForceRecalc,
			ref UInt32 uiInBitAddress, ref UInt32 uiOutBitAddress, ref UInt32 uiMailboxBitAddress, bool bUseLRW,
			ref UInt32 uiLastInAddress, ref UInt32 uiLastOutAddress)
		{
			// for lrw
			UInt32 uiWriteInBitAddress = uiLastInAddress;
			// Captured before any change, so an LRW second output channel on this slave can point
			// back at the previous slave's input area.
			UInt32 uiWriteOutBitAddress = uiLastOutAddress;

			// Saved so that the caller's "last area" pair can be moved to this slave's start once
			// it is done.
			UInt32 uiOldInBitAddress = uiInBitAddress;
			UInt32 uiOldOutBitAddress = uiOutBitAddress;
			bool bSwitchBuffers = false;
			bool bForce = bForceRecalc;
			// Without a forced recalculation, a slave is still recalculated while its station
			// address is "0", meaning none has been assigned yet.
			if (!bForceRecalc)
			{
				foreach (IConnector declCon in device.Connectors)
					if (declCon.HostParameterSet.Contains(ETCConstants.ETC_PHYSADRPARAADR)
						&& declCon.HostParameterSet.GetParameter(ETCConstants.ETC_PHYSADRPARAADR).Value == "0")
						bForce = true;
			}
			if (bForce)
			{
				#region Edit Parameters
				IMetaObject metaDevice = null;
				try
				{
					// Opened for modification here; the finally block commits it even if an
					// exception cut the update short.
					metaDevice = SystemInstances.ObjectMgr.GetObjectToModify(device.MetaObject.ProjectHandle, device.MetaObject.ObjectGuid);
					if (metaDevice != null && metaDevice.Object is IDeviceObject)
					{
						int iAutoInc = ETCHelper.CalculateAutoAddress(metaDevice.ObjectGuid, metaDevice.ProjectHandle);
						foreach (IConnector hostCon in (metaDevice.Object as IDeviceObject).Connectors)
						{
							// autoincrement address
							if (hostCon.HostParameterSet.Contains(ETCConstants.ETC_AUTOINCPARAADR))
							{
								// The auto-increment address is the negative position stored as an
								// unsigned value; e.g. position 2 gives 4294967294.
								uint uiValue = (uint)(-1 * iAutoInc);
								hostCon.HostParameterSet.GetParameter(ETCConstants.ETC_AUTOINCPARAADR).Value = uiValue.ToString();
							}

							// configured station address
							if (hostCon.HostParameterSet.Contains(ETCConstants.ETC_PHYSADRPARAADR))
							{
								// Station addresses begin at 1001 for position 0.
								hostCon.HostParameterSet.GetParameter(ETCConstants.ETC_PHYSADRPARAADR).Value = (iAutoInc + 1001).ToString();
							}

							// cyclic data
							// first calculate, how many inputs and outputs the slave needs, for lrw
							if (FMMU.GetNumberofFMMUs(hostCon) > 0)
							{
								ETCStructMMUChannel[] arrFmmu = FMMU.GetFMMUsFromDevice(hostCon);
								ETCStructSyncChannel[] arrSync = SyncManager.GetSyncManagersFromDevice(hostCon);
								bool bHasIn = false, bHasOut = false;
								int iInCount = 0, iOutCount = 0;
								UInt32 uiLengthIn = 0, uiLengthOut = 0;
								// get number of input vars
								if (hostCon.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFINPUTS))
								{
									string sNumOfInputs = hostCon.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFINPUTS).Value;
									int.TryParse(sNumOfInputs, out iInCount);
								}
								// get number of output vars
								if (hostCon.HostParameterSet.Contains(ETCConstants.ETC_MAPNUMBEROFOUTPUTS))
								{
									string sNumOfOutputs = hostCon.HostParameterSet.GetParameter(ETCConstants.ETC_MAPNUMBEROFOUTPUTS).Value;
									int.TryParse(sNumOfOutputs, out iOutCount);
								}
								// This first pass only adds up bit lengths and aligns the running
								// address; the channels are written in the loop further down.
								for (int i = 0; i < iInCount; i++)
								{
									if (hostCon.HostParameterSet.Contains(ETCConstants.ETC_INP + i + 1))
									{
										IParameter par = hostCon.HostParameterSet.GetParameter(ETCConstants.ETC_INP + i + 1);
										int iBitSize = (int)par.GetBitSize();
										if (iBitSize % 8 == 0)
										{// byte align
											// Entries that are whole bytes start on a byte
											// boundary; e.g. bit 13 rounds up to bit 16.
											uiInBitAddress = (uiInBitAddress + 7) / 8 * 8;
											// With LRW, inputs and outputs share one range, so
											// both counters are moved to the larger of the two.
											if (bUseLRW &&
												uiInBitAddress > uiOutBitAddress)
											{
												uiOutBitAddress = uiInBitAddress;
											}
											else if (bUseLRW)
											{
												uiInBitAddress = uiOutBitAddress;
											}
										}

										uiLengthIn += (UInt32)iBitSize;
									}
								}
								for (int i = 0; i < iOutCount; i++)
								{
									if (hostCon.HostParameterSet.Contains(ETCConstants.ETC_OUT + i + 1))
									{
										IParameter par = hostCon.HostParameterSet.GetParameter(ETCConstants.ETC_OUT + i + 1);
										int iBitSize = (int)par.GetBitSize();
										if (iBitSize % 8 == 0)
										{// byte align
											uiOutBitAddress = (uiOutBitAddress + 7) / 8 * 8;
											if (bUseLRW &&
												uiInBitAddress > uiOutBitAddress)
											{
												uiOutBitAddress = uiInBitAddress;
											}
											else if (bUseLRW)
											{
												uiInBitAddress = uiOutBitAddress;
											}
										}
										uiLengthOut += (UInt32)iBitSize;
									}
								}
								// write mapping addresses
								for (int i = 0; i < arrFmmu.Length; i++)
								{
									ETCStructMMUChannel chan = arrFmmu[i];
									byte byType = 0xFF; //None
									if (arrSync != null)
									{
										foreach (ETCStructSyncChannel syncchan in arrSync)
										{
											if (syncchan.uiPhysStartAdr == chan.uiPhysStartAdr)
											{
												byType = syncchan.byType;
											}
										}
									}
                                    UInt32 dwRessourceSize = 0;
									// Bit length of the channel as it is now; e.g. 2 bytes from
									// bit 0 to bit 7 gives 8 + 8 = 16.
									dwRessourceSize = (UInt32)((UInt32)((chan.uiLength - 1) * 8) + (chan.byEndBit - chan.byStartBit + 1));
									UInt32 dwStart_Adr = chan.dwGlobStartAdr * 8 + chan.byStartBit;
									// process data
									if (chan.uiPhysStartAdr >= 0x0900 ||
										chan.uiPhysStartAdr < 0x800)
									{
										if (chan.byAccess == 2)// outputs
										{
											// Only the first output channel takes up new space,
											// sized by the summed output length. Later ones reuse
											// an earlier area and keep their own length.
											if (!bHasOut)
											{
												dwStart_Adr = uiOutBitAddress;
												dwRessourceSize = uiLengthOut;
												uiOutBitAddress += uiLengthOut;
												bHasOut = true;
											}
											else
											{
												// A sync manager of type 5 makes this channel point
												// at the previous input area, and it keeps the
												// last-area pair from being reset at the end.
												if (byType == 5)
												{// lrw
													bSwitchBuffers = true;
													dwStart_Adr = uiWriteInBitAddress;
												}
												else
												{
													dwStart_Adr = uiWriteOutBitAddress;
												}
											}
										}
										else if (chan.byAccess == 1) // inputs
										{
											if (!bHasIn)
											{
												// With LRW, inputs start at the shared output
												// counter, which by now lies past this slave's
												// outputs, and move it past themselves.
												if (bUseLRW)
												{
													dwStart_Adr = uiOutBitAddress;
													uiOutBitAddress += uiLengthIn;
												}
												else
												{
													dwStart_Adr = uiInBitAddress;
												}
												dwRessourceSize = uiLengthIn;
												uiInBitAddress += uiLengthIn;
												bHasIn = true;
											}
											else
											{
												if (bUseLRW)
												{
													dwStart_Adr = uiWriteOutBitAddress;
												}
												else
												{
													dwStart_Adr = uiWriteInBitAddress;
												}
											}
										}
									}
									else//Mailbox
									{
										dwStart_Adr = uiMailboxBitAddress;
										// Each mailbox channel takes one bit from the mailbox
										// range.
										uiMailboxBitAddress += 1;
									}

									chan.dwGlobStartAdr = dwStart_Adr / 8;
									chan.byStartBit = (byte)(dwStart_Adr % 8);
									// End bit is the last bit used within its byte; e.g. start 16
									// with size 12 gives (16 + 12 - 1) % 8 = 3.
									chan.byEndBit = (byte)((dwStart_Adr + dwRessourceSize - 1) % 8);
									FMMU.EditFMMUInDevice(chan, i, hostCon);
								}
							}// end if (FMMU.GetNumberofFMMUs(connector...
						}// end foreach connector
					}// if (metaDevice != null
				}
				catch
				{
				}
				finally
				{
					// Committed even after a failure, so changes made before the exception are
					// kept.
					if (metaDevice != null && metaDevice.IsToModify)
					{
						SystemInstances.ObjectMgr.SetObject(metaDevice, true, null);
					}
				}
				#endregion
			}
			// Unless buffers were switched, the last-area pair moves to this slave's start
			// addresses, ready for the next slave.
			if (!bSwitchBuffers)
			{
				uiLastInAddress = uiOldInBitAddress;
				uiLastOutAddress = uiOldOutBitAddress;
			}
		}
		#endregion

	}
	#endregion
}
