/*
 * Keeps coupler parameters in step with the project tree and tracks problems with PROFINET station
 * names. Object-manager events drive it once the object manager exists. Adding a type-18 bus
 * coupler seeds two startup parameters on it. Adding or removing a device below a type-32 coupler
 * recomputes that coupler's TTR and slot time through SetTTR, GetValueTTR, GetTTRChilds,
 * GetCountSlaves and GetCountBytes. The static station-name helpers share a message dictionary and
 * a station list, and both are cleared when the project closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Components;

using _3S.CoDeSys.Utilities;

using DRAVEVIO.AC500.DeviceEditor_Couplers;
using _3S.CoDeSys.DeviceObject;
using System.Runtime.InteropServices;

using System.Resources;

using _3S.CoDeSys.Core;
using System.IO;
using System.Xml;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
	[ SystemInterface("DRAVEVIO.AC500.DeviceEditor_Couplers.IDeviceEditorCouplers"), TypeGuid("{7291C9FB-C382-45c3-A9AA-19A676957353}") ]
	class DeviceEditorCouplers : IDeviceEditorCouplers
	{
		#region IDeviceEditorCouplers Members

		bool IDeviceEditorCouplers.DeviceEditorCouplers()
		{
			return true;
		}
		#endregion

		/// <summary>
		/// If the object manager instance already exists, its events are hooked now. Otherwise the
		/// hookup waits for a later SystemInstanceCreated.
		/// </summary>
		public DeviceEditorCouplers()
		{
			if (ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IObjectManager).FullName))
				AttachToObjectMgr();
			else
				ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated += new EventHandler(OnSystemInstanceCreated);

		}

		/// <summary>
		/// Slaves still to be visited, shared by every GetTTRChilds call. GetCountSlaves refills it
		/// only when it is zero, and each slave visited counts it down.
		/// </summary>
		static int iCountSlaves = 0;
		void OnSystemInstanceCreated(object sender, EventArgs e)
		{
			if (ComponentManager.Singleton.InstanceFactory.IsSystemInstanceAvailable(typeof(IObjectManager).FullName))
			{
				AttachToObjectMgr();
				// Unsubscribing after the first successful attach stops the handlers from being
				// added again on later instance creations. Removing with a new delegate works
				// because delegates compare by target and method.
				ComponentManager.Singleton.InstanceFactory.SystemInstanceCreated -= new EventHandler(OnSystemInstanceCreated);
			}
		}

		

		// event handlers of object manager
		private void AttachToObjectMgr()
		{
			IObjectManager om = SystemInstances.ObjectMgr;
			om.ObjectAdded += new ObjectEventHandler(objMngr_ObjectAdded);
			om.ObjectRemoved += new ObjectRemovedEventHandler(objMngr_ObjectRemoved);
			om.ObjectModified += new ObjectModifiedEventHandler(objMngr_ObjectModified);
			om.ObjectLoaded += new ObjectEventHandler(objMngr_ObjectLoaded);
			om.ObjectRemoving += new ObjectCancelEventHandler(objMngr_ObjectRemoving);
			om.ProjectClosed += new ProjectClosedEventHandler(objMngr_ProjectClosed);

		}

		/// <summary>
		/// Drops station-name state so that names from the closed project raise no messages in the
		/// next one.
		/// </summary>
		private void objMngr_ProjectClosed(object sender, ProjectClosedEventArgs e)
		{
			list_Msg_PNIO_Slaves.Clear();
			list_Stations.Clear();
		}

		private void objMngr_ObjectRemoving(object sender, ObjectCancelEventArgs e)
		{
		}

		private void objMngr_ObjectLoaded(object sender, ObjectEventArgs e)
		{
		}
		static bool bIsRemoving = false;
		/// <summary>
		/// Pending station-name messages, keyed by their full text. The same name and device guid
		/// is stored once.
		/// </summary>
		static Dictionary<string, CouplerMessage> list_Msg_PNIO_Slaves = new Dictionary<string, CouplerMessage>();
		/// <summary>
		/// Holds one entry per add. A name can appear several times, which is how duplicates are
		/// found.
		/// </summary>
		static List<string> list_Stations = new List<string>();

		/// <summary>
		/// Adds an invalid-character message when the new name contains an underscore, withdraws
		/// the message for the old name, then republishes. Example: renaming "io_1" to "io1"
		/// removes the "io_1" message and adds none.
		/// </summary>
		public static void CheckProfinetSlaveStationName(string strStationName, string strOldName, Guid objGuid)
		{
			// Returning on an unchanged name also keeps the removal step below from deleting a
			// message that was just added for the same text.
			if (strStationName == strOldName) return;
			if (!bIsRemoving)
			{
				DRAVEVIO.AC500.DeviceEditor_Couplers.CouplerMessage msg1 = new CouplerMessage("Stationname contains invalid characters: " + strStationName + " for Device Guid: " + objGuid.ToString(), objGuid);
				if (strStationName.Contains("_"))
				{
					if (!list_Msg_PNIO_Slaves.ContainsKey(msg1.Text))
						list_Msg_PNIO_Slaves.Add(msg1.Text, msg1);
				}
			}
			// remove old message
			CouplerMessage msg = new CouplerMessage("Stationname contains invalid characters: " + strOldName + " for Device Guid: " + objGuid.ToString(), objGuid);
			if (list_Msg_PNIO_Slaves.ContainsKey(msg.Text))
				list_Msg_PNIO_Slaves.Remove(msg.Text);

			// Clearing the category and re-adding every stored message keeps the message storage
			// equal to the dictionary. This includes duplicate-name messages that
			// UpdateStationList only stores.
			SystemInstances.MessageStorage.ClearMessages(CouplerMessageCategory.Message);
			foreach (CouplerMessage message in list_Msg_PNIO_Slaves.Values)
			{
				SystemInstances.MessageStorage.AddMessage(CouplerMessageCategory.Message, message);
			}
			
			bIsRemoving = false;
		}

		/// <summary>
		/// Records a duplicate-name message but does not publish it. Example: with the list
		/// ["a","b"], renaming b to a stores "already exists: a", drops any "already exists: b"
		/// message, and leaves ["a","a"].
		/// </summary>
		public static void UpdateStationList(string strStation, string strOldName, Guid objGuid)
		{
			foreach (string name in list_Stations)
			{
				if (strStation == name)
				{
					CouplerMessage msg = new CouplerMessage("Stationname already exists: " + strStation + " for Device Guid: " + objGuid.ToString(), objGuid);
					if (!list_Msg_PNIO_Slaves.ContainsKey(msg.Text))
						list_Msg_PNIO_Slaves.Add(msg.Text, msg);
				}
			}
			// remove old message
			CouplerMessage message = new CouplerMessage("Stationname already exists: " + strOldName + " for Device Guid: " + objGuid.ToString(), objGuid);
			if (list_Msg_PNIO_Slaves.ContainsKey(message.Text))
				list_Msg_PNIO_Slaves.Remove(message.Text);

			if (strOldName == string.Empty) // Add new name to list
				list_Stations.Add(strStation);
			else
			{ // change name in list
				// Only the first occurrence of the old name is removed.
				list_Stations.Remove(strOldName);
				list_Stations.Add(strStation);
			}
		}

		private void objMngr_ObjectModified(object sender, ObjectModifiedEventArgs e)
		{


		}

		/// <summary>
		/// Checks the removed object's former parent and grandparent independently, not with
		/// else-if as ObjectAdded does. Each of them that is type 32 and has a matching parent
		/// connector gets its TTR recomputed.
		/// </summary>
		private void objMngr_ObjectRemoved(object sender, ObjectRemovedEventArgs e)
		{
			// this object was just removed 
			// get parent
			Guid ParentGuid = e.MetaObject.ParentObjectGuid;
			// fill new values to TTR and Slot time
			if (ParentGuid == Guid.Empty) return;
			int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			IDeviceObject parentDevice = SystemInstances.ObjectMgr.GetObjectToRead(handle, ParentGuid).Object as IDeviceObject;
			if (parentDevice == null) return;
			if (parentDevice.MetaObject.ParentObjectGuid == Guid.Empty) return;  // Parent is root
			IDeviceObject parentParentDevice = SystemInstances.ObjectMgr.GetObjectToRead(handle, parentDevice.MetaObject.ParentObjectGuid).Object as IDeviceObject;
			if (parentParentDevice == null) return;
			// SetTTR runs once for each matching connector, and each run itself handles every
			// matching connector.
			if (parentDevice.DeviceIdentification.Type == 32)  // which module connected to a coupler
			{  // Get connector of device
				foreach (IConnector8 conn in parentDevice.Connectors)
				{
					if (conn.ConnectorRole == ConnectorRole.Parent && conn.ModuleType == 32)
					{  
						SetTTR(parentDevice);
					}
				}
			}
			if (parentParentDevice.DeviceIdentification.Type == 32)  // which module connected to a coupler
			{  // Get connector of device
				foreach (IConnector8 conn in parentParentDevice.Connectors)
				{
					if (conn.ConnectorRole == ConnectorRole.Parent && conn.ModuleType == 32)
					{
						SetTTR(parentParentDevice);

					}
				}
			}
		}



		/// <summary>
		/// A type-18 device gets its startup parameters. For any other device, the nearest of
		/// parent or grandparent that is type 32 gets its TTR recomputed.
		/// </summary>
		private void objMngr_ObjectAdded(object sender, ObjectEventArgs e)
		{
			// is the new device a bus coupler
			// search device
			Guid ChildGuid = e.ObjectGuid;
			if (ChildGuid == Guid.Empty) return;
			int handle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
			IDeviceObject childDevice = SystemInstances.ObjectMgr.GetObjectToRead(handle, ChildGuid).Object as IDeviceObject;
			if (childDevice == null) return;
			if (childDevice.MetaObject.ParentObjectGuid == Guid.Empty) return;  // Parent is root

			if (childDevice.DeviceIdentification.Type == 18)  // bus coupler
			{
				// Get connector of device
				IConnector8 connectorChild = null;
				foreach (IConnector8 conn in childDevice.Connectors)
				{
					if (conn.ConnectorRole == ConnectorRole.Child && conn.ModuleType == 18)
					{
						connectorChild = conn;
					}
				}
				// Nothing is seeded without a child connector of module type 18. When several
				// match, the last one is used.
				if (connectorChild == null) return;
				IParameterSet parSet = connectorChild.HostParameterSet;
				if (parSet == null) return;
				// Any exception while adding or setting these parameters is swallowed, so the add
				// continues without them.
				try
				{
					IParameter newPar = null;
					newPar = parSet.AddParameter(11610, "StartupSequence", AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:BYTE");
					newPar.Value = "2";
					newPar = parSet.AddParameter(11611, "NodeActive", AccessRight.ReadWrite, AccessRight.ReadWrite, ChannelType.None, "std:BYTE");
					newPar.Value = "1";


				}
				catch{}
			}
			else
			{
				// is a parent a bus coupler
				IDeviceObject parentDevice = SystemInstances.ObjectMgr.GetObjectToRead(handle, childDevice.MetaObject.ParentObjectGuid).Object as IDeviceObject;
				if (parentDevice == null) return;
				if (parentDevice.MetaObject.ParentObjectGuid == Guid.Empty) return;  // Parent is root
				IDeviceObject parentParentDevice = SystemInstances.ObjectMgr.GetObjectToRead(handle, parentDevice.MetaObject.ParentObjectGuid).Object as IDeviceObject;
				if (parentParentDevice == null) return;
				// only one of both can be a busadapter, the other is a normal slave
				if (parentDevice.DeviceIdentification.Type == 32)  // which module connected to a coupler
				{
					// Get connector of device
					foreach (IConnector8 conn in parentDevice.Connectors)
					{
						if (conn.ConnectorRole == ConnectorRole.Parent && conn.ModuleType == 32)
						{
							SetTTR(parentDevice);
						}
					}
				}
				else if (parentParentDevice.DeviceIdentification.Type == 32)  // which module connected to a coupler
				{
					// Get connector of device
					foreach (IConnector8 conn in parentParentDevice.Connectors)
					{
						if (conn.ConnectorRole == ConnectorRole.Parent && conn.ModuleType == 32)
						{
							SetTTR(parentParentDevice);
						}
					}
				}
			}
		}

		/// <summary>
		/// Opens the device for modification, rewrites the TTR and slot-time subelements of
		/// parameter 327680 on each type-32 parent connector, and commits the object once at the
		/// end.
		/// </summary>
		void SetTTR(IDeviceObject devObject)
		{
			if (devObject == null) return;
			IMetaObject m_MetaObject = SystemInstances.ObjectMgr.GetObjectToModify(devObject.MetaObject);
			foreach (IConnector8 conn in ((IDeviceObject)m_MetaObject.Object).Connectors)
			{
				if (conn.ConnectorRole == ConnectorRole.Parent && conn.ModuleType == 32)
				{
					// get TTR parameter, get Values, write new TTR, calculate new Slottime and write it
					IParameter parTTR = conn.HostParameterSet.GetParameter(327680);
					if (parTTR != null)
					{
						// Subelement 2 holds the baud rate, 8 receives the TTR and 15 receives the
						// slot-time value.
						int iBaudrate = Convert.ToInt32(parTTR.SubElements[2].Value);
						int iBaudrateIndex = Constants.GetBaudrateIndex(iBaudrate);
						int iTTR_New = 0;
						iTTR_New = GetValueTTR(conn, parTTR, iBaudrateIndex);

						// write TTR in parameterlist
						parTTR.SubElements[8].Value = iTTR_New.ToString();
						// calculate Slottime
						double dBaudrate = Convert.ToDouble(Constants.BaudrateValues[iBaudrateIndex] / 1000d);
						double dSlottime = Convert.ToDouble(iTTR_New) / dBaudrate;
						// Rounds up to a multiple of 10. Example: a TTR of 6000 with a table entry
						// of 1500000 gives 6000 / 1500 = 4, which rounds to 10.
						int iSlottime = Convert.ToInt32(Math.Ceiling(dSlottime / 10) * 10);
						// Below 20 the value is raised to 20, so the example above writes 20 * 6 =
						// 120.
						if (iSlottime < 20) iSlottime = 20;
						parTTR.SubElements[15].Value = (iSlottime * 6).ToString();
					}
				}
			}
            // Without this call the changes made on the modifiable copy are not stored.
            SystemInstances.ObjectMgr.SetObject(m_MetaObject, true, m_MetaObject);

            
		}

		/// <summary>
		/// TTR is (5682 + (MinSlaveInterval - 37) + PollTimeout + gap factor + 2 *
		/// ConfigurationLock) * (1 + RepeaterControl), plus the child contribution. With all
		/// defaults this gives 5682 * 2 = 11364 before the children are added.
		/// </summary>
		public static int GetValueTTR(IConnector8 conn, IParameter param, int iIndex)
		{
			// get parameter values
			int iMinSlaveInterval = 37;
			int iPollTimeout = 0;
			int iDataControlTime = 1;
			int iConfigurationLock = 0;
			int iRepeaterControlValue = 1;
			// If a read fails, values already read are kept and the rest stay at their defaults.
			try
			{
				iMinSlaveInterval = Convert.ToInt32(param.SubElements[3].Value);
				iPollTimeout = Convert.ToInt32(param.SubElements[6].Value);
				iDataControlTime = Convert.ToInt32(param.SubElements[4].Value);
				iConfigurationLock = Convert.ToInt32(param.SubElements[7].Value);
				iRepeaterControlValue = Convert.ToInt32(param.SubElements[11].Value);
			}
			catch { }

			// calculate T GAP Wait factor
			int iT_GAPW_FACTOR = 0;
			// Example: a DataControlTime of 40 gives 3. The default of 1 would be negative and is
			// clamped to 0.
			iT_GAPW_FACTOR = iDataControlTime - 37;
			if (iT_GAPW_FACTOR < 0) iT_GAPW_FACTOR = 0;
			//  calculate TTR
			int iTTR = 
				(
				5682 
				+ (iMinSlaveInterval - 37)
				+ iPollTimeout
				+ iT_GAPW_FACTOR
				+ (2 * iConfigurationLock)
				) * (1 + iRepeaterControlValue);
			// get all slaves under this coupler
			int iSlottimeChild = GetTTRChilds(conn, null, iMinSlaveInterval);

			// The children are walked from conn with a fresh iterator, and the minimum slave
			// interval is passed as the slot-time argument.
			iTTR += iSlottimeChild;
			return iTTR;
		}

		/// <summary>
		/// Sums the I/O byte length of one device. Word counts from custom items are doubled and
		/// byte counts are added as they are. For category-36 devices, the bit size of each module
		/// input and output parameter is divided by eight and added.
		/// </summary>
		public static int GetCountBytes(IDeviceObject devObject)
		{
			int iLength = 0;

			// step 1 read length of bytes
			ICustomItemList custom_list = devObject.CustomItems;
			// Item names are matched with Contains, and each value is read as an element named
			// like the item.
			for (int i = 0; i < custom_list.Count; i++)
			{
				StringReader sReader = new StringReader(custom_list[i].Data);
				XmlTextReader xReader = new XmlTextReader(sReader);
				xReader.XmlResolver = null;
				// input of 
				if (custom_list[i].Name.Contains("AI_Length_Words"))
					iLength += 2 * int.Parse(xReader.ReadElementString(custom_list[i].Name));
				// output of
				if (custom_list[i].Name.Contains("AO_Length_Words"))
					iLength += 2 * int.Parse(xReader.ReadElementString(custom_list[i].Name));
				// input on
				if (custom_list[i].Name.Contains("DI_Length_Bytes"))
					iLength += int.Parse(xReader.ReadElementString(custom_list[i].Name));
				// output on
				if (custom_list[i].Name.Contains("DO_Length_Bytes"))
					iLength += int.Parse(xReader.ReadElementString(custom_list[i].Name));

			}
			// read length of modules, if exists
			if (devObject.DeviceInfo.Categories == null) return iLength;
			if (devObject.DeviceInfo.Categories.Length == 0) return iLength;
			if (devObject.DeviceInfo.Categories[0] == 36)
			{
				if (devObject.Connectors.Count > 0)
				{
					IParameterSet parSet = devObject.Connectors[0].HostParameterSet;
					// Parameter 0 holds the input count and 65536 the output count. The entries
					// follow at 1..n and 65537..65536+m.
					IParameter parInLen = parSet.GetParameter(0);
					IParameter parOutLen = parSet.GetParameter(65536);
					int iInLen = Convert.ToInt32(parInLen.Value);
					int iOutLen = Convert.ToInt32(parOutLen.Value);
					for (int i = 0; i < iInLen; i++)
					{
						IParameter parInPart = parSet.GetParameter(i + 1);
						iLength += Convert.ToInt32(parInPart.GetBitSize() / 8);
					}
					for (int i = 0; i < iOutLen; i++)
					{
						IParameter parOutPart = parSet.GetParameter(i + 65537);
						iLength += Convert.ToInt32(parOutPart.GetBitSize() / 8);
					}
				}
			}
			return iLength;

		}

		/// <summary>
		/// Counts the module-type-33 connectors at and below the iterator's position, depth first.
		/// When no iterator is given, one is created from conn.
		/// </summary>
		public static int GetCountSlaves(IConnector8 conn, IIoModuleIterator iterator)
		{
			int iCount = 0;
			if (iterator == null)
				iterator = conn.CreateModuleIterator();
			IIoModuleReference conRef = null;
			conRef = iterator.Current;
			IConnector8 connBus = null;

			if (conRef.IsConnector)
			{
				using (IIoModuleEditorHelper helper = conRef.CreateEditorHelper())
				{
					connBus = helper.GetConnector(false) as IConnector8;

					if (connBus.ModuleType == 33)
					{
						// there is a slave
						iCount++;

					}
				}
			}
			bool firstChild = false;
			try
			{
				// An invalid object guid is treated as having no children.
				firstChild = iterator.MoveToFirstChild();
			}
			catch (InvalidObjectGuidException)
			{

				firstChild = false;
			}
			try
			{
				if (firstChild)
				{
					// The recursion shares the iterator, so conn matters only when the iterator is
					// null. MoveToParent restores the position for the caller.
					iCount += GetCountSlaves(connBus, iterator);

					while (iterator.MoveToNextSibling())
					{
						iCount += GetCountSlaves(connBus, iterator);
					}
					iterator.MoveToParent();
				}
			}
			catch (InvalidObjectGuidException)
			{

				firstChild = false;
			}
			return iCount;
		}
        /// <summary>
        /// For each node below conn, adds a per-slave value for type-33 slaves and a byte cost for
        /// every connector node, recursing depth first like GetCountSlaves.
        /// </summary>
        public static int GetTTRChilds(IConnector8 conn, IIoModuleIterator iterator, int iSlotTime)
		{
			int iTTR = 0;
            
			// The counter is refilled only when it has reached zero and conn is a type-32 coupler.
			if (iCountSlaves == 0 && conn != null && conn.ModuleType == 32)
				iCountSlaves = GetCountSlaves(conn, iterator);
			if (iterator == null)
			{

				iterator = conn.CreateModuleIterator();
			}
			IIoModuleReference conRef = null;
			conRef = iterator.Current;
			IConnector8 connSlave = null;
			
			if (conRef.IsConnector)
			{
				using (IIoModuleEditorHelper helper = conRef.CreateEditorHelper())
				{
					connSlave = helper.GetConnector(false) as IConnector8;
                    if (connSlave.ModuleType == 33)
					{
                        iTTR += Constants.GetSlaveValue(iSlotTime);
                        
						iCountSlaves--;
					}
                    // Bytes are weighted by the slaves not yet visited plus one. Example: with 3
                    // slaves, the first is weighted 3 * 11, the second 2 * 11 and the third 1 *
                    // 11.
                    iTTR += GetCountBytes(connSlave.GetDeviceObject()) * (iCountSlaves + 1) * 11;
				}
			}
			bool firstChild = false;
			try
			{
				firstChild = iterator.MoveToFirstChild();
			}
			catch (InvalidObjectGuidException)
			{
				firstChild = false;
			}
			try
			{
				if (firstChild)
				{
					iTTR += GetTTRChilds(connSlave, iterator, iSlotTime);

					while (iterator.MoveToNextSibling())
					{
						iTTR += GetTTRChilds(connSlave, iterator, iSlotTime);
					}
					iterator.MoveToParent();
				}
			}
			catch (InvalidObjectGuidException)
			{
				firstChild = false;
			}
			return iTTR;
		}
	}

	/// <summary>
	/// A TextBox that runs its Leave handling when Enter is pressed.
	/// </summary>
	class StringTextBox : System.Windows.Forms.TextBox
	{
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.KeyChar == '\r')
			{
				// Raises Leave without moving focus, so handlers bound to Leave commit the text on
				// Enter.
				base.OnLeave(e);
			}
		}
	}	
}
