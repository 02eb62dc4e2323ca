/*
 * Chooses and creates the connector editors for EtherCAT master connectors and child slave
 * connectors, and asks an online device for the network adapters its master can use. The host
 * framework calls GetMatch to find out whether this factory claims a connector, then calls Create
 * to build the editor. Create passes the slave editor its device guid so that editor can register
 * itself. GetAdapters is a separate static helper: it connects, runs one tagged service, turns
 * each nested tag group of the reply into a NetworkAdapter and disconnects before returning.
 */
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Online;
using _3S.CoDeSys.Core.Messages;
using System.Resources;
using System.Diagnostics;
using System.Collections;
using System.Text;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// IEditorFactory implementation for all Ethercat connectors.
	/// </summary>
	[TypeGuid("{A1ADFFA9-28CB-44d1-9528-C0F208F82EF3}")]
    public class EthercatEditorFactory : IConnectorEditorFactory
    {
        #region Constants and Structures
        /// <summary>Tagged List</summary>
        public static readonly uint TAG_ETC_MASTERLIST = 0x81; 

        /// <summary>Master Name</summary>
        public static readonly uint TAG_ETC_MASTERNAME = 0x02;

        /// <summary>Master Description</summary>
        public static readonly uint TAG_ETC_MASTERDESC = 0x03;

        /// <summary>Master MAC address</summary>
        public static readonly uint TAG_ETC_MASTERMAC = 0x04;

        // Ethercat Command Groups
        internal enum CommandGroup : ushort
        {
            // Ethercat Commands
            EtherCAT = 7
        };

        // Ethercat Commands
        internal enum EtcCommands : ushort
        {
            // Master Commands
            GetMasterDeviceAddr = 119
        };
        #endregion Constants and Structures

 
        #region IEditorFactory Members

        /// <summary>
        /// Claims master connectors in any role, but slave connectors only when their role is
        /// Child; a slave in any other role gets -1. The claim value is always 1000 and does not
        /// depend on the device object.
        /// </summary>
        public int GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            if (connector.ModuleType == ETCConstants.MASTER_TYPE || 
                (connector.ModuleType == ETCConstants.SLAVE_TYPE && connector.ConnectorRole == ConnectorRole.Child))
            {
                return 1000;
            }
            return -1;
        }

        /// <summary>
        /// Picks the editor from the module type alone, without the role test GetMatch applies; any
        /// other module type yields null.
        /// </summary>
        public IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter)
        {
            if (connector.ModuleType == ETCConstants.MASTER_TYPE)
            {
                return new EthercatMasterConnectorEditor();
            }
            if (connector.ModuleType == ETCConstants.SLAVE_TYPE)
            {
                // The slave editor registers itself with ModularDeviceManager under this guid in
                // its constructor and removes that entry in Dispose.
                return new EthercatSlaveConnectorEditor(deviceObject.MetaObject.ObjectGuid);
            }
            else
            {
                return null;
            }        
        }
       
        #endregion

      
        public static NetworkAdapter[] GetAdapters(IOnlineDevice dev)
        {
            // Establish connection to device
            dev.Connect();
            if (dev.IsConnected)
            {
                // No tags are added to the request, so the command group and command id alone
                // select the master address query.
                ITaggedServiceWriter cptrServicereqwList = dev.CreateService( (long) CommandGroup.EtherCAT, (ushort) EtcCommands.GetMasterDeviceAddr );

                // execute service
                IServiceReader serviceRsp = dev.ExecuteService(cptrServicereqwList);
                Debug.Assert(serviceRsp != null);

                ArrayList networkAdapters = new ArrayList();
                // Each non-data top-level tag becomes one adapter record, filled from its nested
                // data tags. Tags with other ids are ignored, so a record with no name,
                // description or MAC tag leaves that field at its default.
                foreach (IServiceTagReader ptrThis in serviceRsp)
                {
                    // we can get data tags if there's something wrong with the state of the device
                    if (!ptrThis.IsDataTag)
                    {
                        MacAddress macAddress = new MacAddress();
                        NetworkAdapter nwAdapt = new NetworkAdapter();

                        foreach (IServiceTagReader ptrNest in ptrThis)
                        {
                            if (ptrNest.IsDataTag)
                            {
                                if (ptrNest.TagId == TAG_ETC_MASTERMAC)
                                {
                                    // Six bytes are requested. When six arrive, GetMacAddress
                                    // returns twelve upper-case hex digits, for example bytes 00
                                    // 00 E3 FF 0F D6 give "0000E3FF0FD6".
                                    byte[] val = ptrNest.ReadBytes(6);
                                    macAddress.SetMacAddress(val);
                                    nwAdapt.stMacAddress = macAddress.GetMacAddress();
                                }
                                else if (ptrNest.TagId == TAG_ETC_MASTERNAME)
                                {
                                    // Name
                                    nwAdapt.stName = ptrNest.ReadString(Encoding.ASCII);
                                }
                                else if (ptrNest.TagId == TAG_ETC_MASTERDESC)
                                {
                                    // Description
                                    nwAdapt.stDescription = ptrNest.ReadString(Encoding.ASCII);
                                }
                            }
                        }
                        networkAdapters.Add(nwAdapt);
                    }
                }
                // Copies the untyped list into a typed array in reply order; a reply with no
                // adapter records gives an empty array, not null.
                NetworkAdapter[] t = new NetworkAdapter[networkAdapters.Count];
                for (int i = 0; i < networkAdapters.Count; i++)
                    t[i] = (NetworkAdapter) networkAdapters[i];
                // Closes the connection opened above before returning the adapters.
                dev.Disconnect();
                return t;
            }
            // If Connect did not leave the device connected, no service is run and the caller gets
            // an exception, not an empty array.
            throw new DeviceNotConnectedException("Not logged in to device");
        }

 

    }

}
