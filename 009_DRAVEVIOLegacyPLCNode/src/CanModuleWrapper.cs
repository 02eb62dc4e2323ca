/*
 * Wraps one CODESYS device object for a CAN I/O module and extracts from it the module's input and
 * output channels plus a list of read-only SDO items for its fieldbus parameters. Initialize scans
 * each connector's custom items for a cust:CAN XML block and turns every Input or Output element
 * into a CanChannelWrapper. InitializeAdditionalSDOList takes the host parameters of the connector
 * whose interface matches FBPINTERFACE or CANINTERFACE, orders them, and numbers them as
 * subindices under an index supplied by CopPdoWrapper. Both steps fetch the device object from the
 * stored Guid when none was passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using _3S.CoDeSys.DeviceObject;
using System.IO;
using DRAVEVIO.LegacyPLCNode.Properties;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.EdsFiles;

namespace DRAVEVIO.LegacyPLCNode
{
    internal class CanModuleWrapper
    {
        /// <summary>
        /// A connector must have one of these interface identifiers for its host parameters to
        /// become SDO items.
        /// </summary>
        public static string FBPINTERFACE = "DRAVEVIO.FBP_Module";
        public static string CANINTERFACE = "DRAVEVIO.DC505_FBP";

        /// <summary>
        /// Only when MetaObject is present are the name and SDO list filled here. The SDO list
        /// reads _copWrapper, so it is assigned before that point.
        /// </summary>
        public CanModuleWrapper(IDeviceObject module, CopPdoWrapper copWrapper)
        {
            // This constructor never sets _deviceObjectGuid, so DeviceObjectGuid stays Guid.Empty
            // unless it is assigned later, and CanModuleWrapperList looks modules up by that
            // value.
            _devObject = module;
            _copWrapper = copWrapper;

            if (_devObject.MetaObject != null)
            {
                _stName = module.MetaObject.Name;
                InitializeAdditionalSDOList();
            }

            Initialize();
        }

        public CanModuleWrapper(Guid moduleObjectGuid, CopPdoWrapper copWrapper)
        {
            // Looks the module up in the primary project. A failed lookup leaves module null, and
            // the next read of MetaObject throws.
            int nCurrentHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            IDeviceObject module = CanEdsFileHelper.GetDeviceObject(nCurrentHandle, moduleObjectGuid);

            // The Guid must be stored before Initialize, which still finds _devObject null and
            // fetches the device through this Guid. After that call _devObject is set, and
            // InitializeAdditionalSDOList reuses it.
            _deviceObjectGuid = moduleObjectGuid;
            _stName = module.MetaObject.Name;
            _copWrapper = copWrapper;
            Initialize();

            InitializeAdditionalSDOList();

        }

        internal Guid DeviceObjectGuid
        {
            get { return _deviceObjectGuid; }
            set { _deviceObjectGuid = value; }
        }

        /// <summary>
        /// Builds one read-only SDO item per non-I/O parameter. All items share the index and bit
        /// size CopPdoWrapper returns for this module, and their subindices count up from 1. For
        /// example, parameters A (Input), B and C give two items: B at subindex 1 and C at subindex
        /// 2.
        /// </summary>
        private void InitializeAdditionalSDOList()
        {
            int nCurrentHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (_devObject == null)
                _devObject = CanEdsFileHelper.GetDeviceObject(nCurrentHandle, _deviceObjectGuid);

            if (_devObject == null)
                throw new ArgumentNullException("devObject");

            // additional SDO should also be sorted by device description
            ArrayList fbpParametersInDevDescOrder = GetFbpParametersInDevDescOrder(_devObject);

            // CopPdoWrapper is queried with the meta-object index plus one, so index 0 is looked
            // up as 1.
            int moduleId = _devObject.MetaObject.Index;
            int moduleSdoSettingsIndex = _copWrapper.GetModuleSdoSettingsIndex(moduleId + 1);
            int moduleSdoSettingsBitsize = _copWrapper.GetModuleSdoSettingsBitSize(moduleId + 1);
            ushort moduleSdoSettingsSubidx = 1;

            foreach (IParameter fbpParameter in fbpParametersInDevDescOrder)
            {
                // Input and output channel parameters are skipped and do not consume a subindex.
                if (fbpParameter.ChannelType == ChannelType.Input ||
                    fbpParameter.ChannelType == ChannelType.Output)
                {
                    continue;
                }

                SDOITEM sdoItem = new SDOITEM();
                sdoItem.bReadOnly = true;
                sdoItem.uiIndex = (uint)moduleSdoSettingsIndex;
                sdoItem.usSubIndex = moduleSdoSettingsSubidx;
                sdoItem.uiSize = (uint)moduleSdoSettingsBitsize;
                sdoItem.sName = fbpParameter.VisibleName;
                sdoItem.sValue = fbpParameter.Value;
                sdoItem.uiLine = 0;
                _additionalSDOModuleList.Add(sdoItem);
                ++moduleSdoSettingsSubidx;
            }
            return;
        }


        /// <summary>
        /// Collects the host parameters of the first connector that has a non-empty set and a
        /// matching interface, then sorts them. A device that is an IDeviceObject9 with
        /// ShowParamsInDevDescOrder set, or whose meta-object's object is one, gets
        /// device-description order. Otherwise, including when that check throws, the list is
        /// sorted by parameter id. When no connector matches, the list is empty.
        /// </summary>
        private ArrayList GetFbpParametersInDevDescOrder(IDeviceObject deviceObject)
        {
            if (deviceObject == null)
                throw new ArgumentNullException("deviceObject");

            IConnector8 fbpConnector = null;
            ArrayList fbpParameters = new ArrayList();
            foreach (IConnector8 conn in deviceObject.Connectors)
            {
                if (conn.HostParameterSet != null && conn.HostParameterSet.Count > 0 &&
                    (conn.Interface == FBPINTERFACE || conn.Interface == CANINTERFACE))
                {
                    fbpParameters.AddRange(conn.HostParameterSet);
                    // Only the first matching connector contributes parameters.
                    break;
                }
            }

            bool sortIt = false;

            try
            {
                if (typeof(IDeviceObject9).IsAssignableFrom(deviceObject.GetType()))
                {
                    sortIt = (deviceObject as IDeviceObject9).ShowParamsInDevDescOrder;
                }
                else
                {
                    IMetaObject devMetaObject = deviceObject.MetaObject;
                    if (devMetaObject != null && typeof(IDeviceObject9).IsAssignableFrom(devMetaObject.Object.GetType()))
                    {
                        sortIt = (devMetaObject.Object as IDeviceObject9).ShowParamsInDevDescOrder;
                    }
                }
            } catch { }

            if (sortIt)
            {
                fbpParameters.Sort(ParameterByDevDescComparer.Instance);
            }
            else
            {
                fbpParameters.Sort(ParameterByIdComparer.Instance);
            }
            return fbpParameters;
        }

        /// <summary>
        /// Returns the live field lists, not copies, so a caller that modifies them changes this
        /// wrapper's state.
        /// </summary>
        public List<CanChannelWrapper> GetChannels(bool bInputs)
        {
            if (bInputs)
                return _inputList;
            else
                return _outputList;
        }

        /// <summary>
        /// Fills the input and output lists and NdFlags from every connector's cust:CAN custom
        /// items. The lists are never cleared, so a second call would add the channels again.
        /// </summary>
        private void Initialize()
        {
            int nCurrentHandle = SystemInstances.Engine.Projects.PrimaryProject.Handle;
            if (_devObject == null)
                _devObject = CanEdsFileHelper.GetDeviceObject(nCurrentHandle, _deviceObjectGuid);

            if (_devObject == null)
                throw new ArgumentNullException("devObject");

            //loop through all connectors of the device
            foreach(IConnector connector in _devObject.Connectors)
            {
                ICustomItemList customItemList = connector.CustomItems;
                if (customItemList == null)
                    continue;

                //loop through all custom items of the connecotr
                foreach (ICustomItem item in customItemList)
                {
                    //look if the custom item is the CAN-stuff
                    if (item.Name.Equals("cust:CAN"))
                    {
                        string stOutput = item.Data.Substring(item.Data.IndexOf('>')+1,item.Data.LastIndexOf('<')-item.Data.IndexOf('>')-1);
                        XmlTextReader reader = new XmlTextReader(new StringReader(item.Data)); ;
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                string[] stSplit = null;
                                // Strips one namespace prefix, so "can:Input" becomes "Input". A
                                // name with no colon or with more than one is compared as it is.
                                stSplit = reader.Name.Split(new char[] { ':' });
                                string stRoot = string.Empty;
                                if(stSplit.Length == 2)
                                    stRoot = stSplit[1];
                                else
                                    stRoot = reader.Name;
                                if (stRoot == "Input" || stRoot == "Output")
                                {
                                    string stType = reader.GetAttribute("Type");
                                    int nID;
                                    // A missing or non-numeric ID attribute becomes -1.
                                    if (!Int32.TryParse(reader.GetAttribute("ID"),out nID))
                                        nID = -1;
                                    // Moves to the node right after the channel element and
                                    // expects a Description element there. If that node is
                                    // anything else, the description stays empty.
                                    reader.Read();//going on in the XML
                                    string stDescription = string.Empty;
                                    if (reader.LocalName == "Description")
                                    {
                                        // The name attribute holds the language key. It is passed
                                        // with the raw text to WrapperHelper to get a localized
                                        // string, and the raw text is kept when none is found.
                                        string stLanguage = reader.GetAttribute("name");
                                        reader.Read(); //going on in the XML
                                        stDescription = reader.Value;
                                        //see if the description is multi lingual
                                        string stBundleDescription;
                                        if (WrapperHelper.GetCorrespondingString((IDeviceObject6)_devObject, stLanguage, stDescription, out stBundleDescription))
                                            stDescription = stBundleDescription;
                                    }
                                    // Input elements become Transmit channels in the input list,
                                    // and Output elements become Receive channels in the output
                                    // list. CanChannelWrapper.PdoType uses that direction to
                                    // choose between input and output categories.
                                    if (stRoot == "Input")
                                    {
                                        InputOutputsTypes pdoType = InputOutputsTypes.Transmit;
                                        _inputList.Add(new CanChannelWrapper(stDescription, nID, stType, pdoType));
                                    }
                                    else
                                    {
                                        InputOutputsTypes pdoType = InputOutputsTypes.Receive;
                                        _outputList.Add(new CanChannelWrapper(stDescription, nID, stType, pdoType));
                                    }
                                }
                                else if (stRoot == "NdFlags")
                                {
                                    // Steps onto the element's text node and reads it as an
                                    // integer. A non-numeric value makes ReadContentAsInt throw
                                    // out of the constructor.
                                    reader.Read();//going on in the XML
                                    _nNdFlags = reader.ReadContentAsInt();
                                }
                            } 
                        }
                    }
                }
            }
        }

        public List<SDOITEM> AdditionalSdoItems
        {
            get { return _additionalSDOModuleList; }
        }

        private string _stName;
        private int _nNdFlags;
        /// <summary>
        /// Guid.Empty unless set by the Guid constructor or by the DeviceObjectGuid setter.
        /// </summary>
        private Guid _deviceObjectGuid;
        private IDeviceObject _devObject;
        private CopPdoWrapper _copWrapper;
        private List<CanChannelWrapper> _inputList = new List<CanChannelWrapper>();
        private List<CanChannelWrapper> _outputList = new List<CanChannelWrapper>();
        private List<SDOITEM> _additionalSDOModuleList = new List<SDOITEM>();
    }
}
