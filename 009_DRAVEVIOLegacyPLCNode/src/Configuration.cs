/*
 * Builds the in-memory list of IO configuration connectors from device module references and picks
 * a connector class for each from its own module type or, for children, from its parent's module
 * type. Both AddConnector overloads insert at the front, so the list runs newest first. _pbParent
 * carries the last Profibus or Profinet external master into later calls, so it stands in as the
 * parent of children added after it. SetConnectorOffsets links parents and lays out parameter-list
 * offsets from the final connector count, so it has to run after the last connector is added.
 * WriteConfigurationToFile then hands the whole object to WriteConfiguration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// Represents an IOConfiguration, a list of IOConfigConnectors and a list of all contained paramters
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// Holds the connectors newest first, because every add inserts at index 0.
        /// </summary>
        private List<IIoConfigConnector> _connectorList = new List<IIoConfigConnector>();
        /// <summary>
        /// Exposed as-is by AllMappedParameters, so callers get this same list instance.
        /// </summary>
        private ArrayList _allParameterContainer = new ArrayList();
        /// <summary>
        /// The last PROFIBUS_EXT_MASTER or PROFINET_EXT_MASTER connector added. It stays null until
        /// one is added, and any child that uses it before then gets a null parent.
        /// </summary>
        IConnector5 _pbParent = null;

        public Configuration()
        {
        }
        /// <summary>
        /// Adds a connector to the configuration
        /// </summary>
        /// <param name="connector">Connector which should be added</param>
        /// <param name="parent">Connectors parent Connector (optional, can be null)</param>
        /// <param name="stPath">Iec Address</param>
        /// <param name="moduleType">Type of the connectors device</param>
        /// <returns>The created IOConfigConnector</returns>
        private IoConfigConnector AddConnector(IConnector5 connector, IConnector5 parent, string stPath, ConnectorType moduleType)
        {
            // Stays null for PROFIBUS_EXT, PROFINET_EXT and CAN_VI children, in which case nothing
            // is stored and null is returned.
            IoConfigConnector conn = null;

            // The connector's own type is checked first. Only the default branch looks at the
            // parent's type.
            switch ((int)moduleType)
            {
                case (int)ConnectorType.ETHERCAT:
                    // The index passed is the number of connectors added so far. Because of the
                    // front insertion it is not the list position: the third connector gets 2 but
                    // sits at index 0.
                    conn = new IoEtherCatConnector(connector, _connectorList.Count, parent);
                    break;
                case (int)ConnectorType.PROFIBUS_EXT:
                case (int)ConnectorType.PROFINET_EXT:
                    break;
                case (int)ConnectorType.PROFIBUS_EXT_MASTER:
                    conn = new IoProfibusModuleConnector(connector, _connectorList.Count, parent, stPath);
                    conn.ConnectorModuleType = 35;
                    // The master becomes _pbParent for later PROFIBUS_EXT children and bus-safety
                    // modules.
                    _pbParent = connector;
                    break;
                case (int)ConnectorType.PROFINET_EXT_MASTER:
                    conn = new IoProfiNetModuleConnector(connector, _connectorList.Count, parent, stPath);
                    // The Profinet master is written with the plain PROFINET type and also becomes
                    // _pbParent.
                    conn.ConnectorModuleType = (int)ConnectorType.PROFINET;
                    _pbParent = connector;
                    break;
                case (int)ConnectorType.PROFINET_SLAVE:
                    conn = new IoProfiNetModuleConnector(connector, _connectorList.Count, parent, stPath);
                    break;
                default:
                    // A connector with no parent connector falls through to a plain
                    // IoConfigConnector.
                    if (parent != null)
                    {
                        // Both ends of the bus-safety range are inclusive.
                        if (((int)moduleType >= (int)ConnectorType.BUSSAFETY_FIRST && (int)moduleType <= (int)ConnectorType.BUSSAFETY_LAST))
                        {
                            // A bus-safety module under a PROFINET_EXT parent is attached to
                            // _pbParent instead of its real parent.
                            if (((IConnector)parent).ModuleType == (int)ConnectorType.PROFINET_EXT)
                                conn = new IoProfiNetModuleConnector(connector, _connectorList.Count, _pbParent, stPath);
                            else
                                conn = new IoBusSafetyModuleConnector(connector, _connectorList.Count, parent, stPath);
                        }
                        else
                        {
                            // Children are typed by their parent's module type.
                            switch ((ConnectorType)((IConnector)parent).ModuleType)
                            {
                                case ConnectorType.DP2BASE:
                                    conn = new IoCanModuleConnector(connector, _connectorList.Count, parent, stPath);
                                    break;
                                case ConnectorType.PROFIBUS:
                                    IDeviceObject devObject = connector.GetDeviceObject();
                                    string stID = devObject.DeviceIdentification.Id;
                                    // For example, an id of "1020 0001" splits into "1020" and
                                    // "0001", which passes the check below because it has exactly
                                    // two parts and the first is the vendor id.
                                    string[] splitID = stID.Split(new char[] { ' ' });
                                    if (splitID.Length == 2 && splitID[0] == Vendor.DRAVEVIO)
                                    {
                                        conn = new IoProfibusModuleConnector(connector, _connectorList.Count, parent, stPath);
                                        // A matching vendor device gets the ABBDRIVEPROFIBUS
                                        // module type. Any other id gets a plain connector.
                                        conn.ConnectorModuleType = (int)ConnectorType.ABBDRIVEPROFIBUS;
                                    }
                                    else
                                        conn = new IoConfigConnector(connector, _connectorList.Count, parent, stPath);
                                    break;
                                case ConnectorType.PROFIBUS_EXT:
                                case ConnectorType.PROFIBUS_EXT_MASTER:
                                    // Children of external Profibus nodes hang off the remembered
                                    // master rather than their direct parent.
                                    conn = new IoProfibusModuleConnector(connector, _connectorList.Count, _pbParent, stPath);
                                    break;
                                case ConnectorType.PROFINET_EXT_MASTER:
                                case ConnectorType.PROFINET_EXT:
                                    conn = new IoProfiNetModuleConnector(connector, _connectorList.Count, _pbParent, stPath);
                                    conn.ConnectorModuleType = (int)ConnectorType.PROFINET;
                                    break;
                                case ConnectorType.CAN_VI:
                                case ConnectorType.CAN_VI_MASTER:
                                case ConnectorType.CAN_VI_SLAVE:
                                    // CAN_VI children produce no connector.
                                    break;
                                default:
                                    conn = new IoConfigConnector(connector, _connectorList.Count, parent, stPath);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        conn = new IoConfigConnector(connector, _connectorList.Count, parent, stPath);
                    }
                    break;
            }

            // A null result is never stored, so ConnectorCount counts only created connectors.
            if (conn != null) _connectorList.Insert(0, conn);
            return conn;
        }
        /// <summary>
        /// List with all parameter (parameter of all connectors
        /// </summary>
        public ArrayList AllMappedParameters
        {
            get { return _allParameterContainer; }
        }
        /// <summary>
        /// Creates a Connector for the configuration
        /// </summary>
        /// <param name="moduleReference">Devices module reference</param>
        /// <param name="refParent">Parent modules reference</param>
        /// <param name="stPath">IEC-Address</param>
        /// <returns>The created connector</returns>
        public IoConfigConnector AddConfigurationOfConnector(IIoModuleReference moduleReference, IIoModuleReference refParent, string stPath)
        {
            IConnector5 conn = null;
            IoConfigConnector connector = null;

            // If the reference is not a connector, nothing is added and null is returned.
            if (moduleReference.IsConnector)
            {
                IIoModuleEditorHelper helper = moduleReference.CreateEditorHelper();
                conn = helper.GetConnector(false) as IConnector5;
            }
            if (conn != null)
            {
                IIoModuleEditorHelper helper = null;
                IConnector5 conn2 = null;
                // conn2 stays null when the parent reference is not a connector, so AddConnector
                // treats the module as a root.
                if (refParent.IsConnector)
                {
                    helper = refParent.CreateEditorHelper();
                    conn2 = helper.GetConnector(false) as IConnector5;
                }
                ConnectorType moduleType = (ConnectorType)conn.ModuleType;
                connector = AddConnector(conn, conn2, stPath, moduleType);
            }

            return connector;
        }
        /// <summary>
        /// Sets the calculated parameter offset and calculated and sets the connectors parent.
        /// </summary>
        public void SetConnectorOffsets()
        {
            /*Defines the current offset about the header*/
            int nParameterOffset = 24 + this.ConnectorCount * 20;
            /*Reverse for-loop to set the parent of the connector and set the offset to module list*/
            for (int i = this.Connectors.Count - 1; i >= 0; i--)
            {
                // Walks from the oldest connector to the newest, so parameter lists are laid out
                // in the order the connectors were added.
                IIoConfigConnector connector = this.Connectors[i];
                SetConnectorParents(connector);
                // Connectors without parameters keep their current OffsetToParameterList and take
                // no space.
                if (connector.Parameters.Count > 0)
                {
                    // Parameter lists start after a 24-byte header and 20 bytes per connector.
                    // With 3 connectors the first offset is 24 + 60 = 84, and a connector with 2
                    // parameters moves the next offset to 84 + 32 = 116.
                    connector.OffsetToParameterList = nParameterOffset;
                    nParameterOffset += (connector.Parameters.Count * 16);
                }
            }
        }
        /// <summary>
        /// Sets the parents of a connector
        /// </summary>
        /// <param name="connector">Connector of the parent should be searchd</param>
        private void SetConnectorParents(IIoConfigConnector connector)
        {
            // Every other connector whose Connector equals this one's ParentConnector gets a
            // SetParent call, in list order.
            foreach (IIoConfigConnector conn in Connectors)
            {
                // Skips the connector itself so it cannot be its own parent.
                if (conn == connector) continue;
                if (connector.ParentConnector == conn.Connector)
                {
                    connector.SetParent(conn);
                }
            }
        }
        /// <summary>
        /// Defines the parameters offset
        /// </summary>
        /// <param name="connector">Connetor that should be edited</param>
        /// <param name="nParameterOffset">Current parameter offset</param>
        /// <returns>New parameter offset</returns>
        private int SetParameterOffset(IoConfigConnector connector, int nParameterOffset)
        {
            /*Set the current parameter offset to the connector*/
            connector.OffsetToParameterList = nParameterOffset;
            // Same 16-bytes-per-parameter step as SetConnectorOffsets: an offset of 84 with 3
            // parameters returns 132.
            return nParameterOffset + (connector.Parameters.Count * 16);
        }

        public void AddConnector(IDeviceObject device)
        {
            // Wraps a device object directly, with no index, parent or path, and still inserts it
            // at the front.
            IoConfigConnector newConnector = new IoConfigConnector(device);
            _connectorList.Insert(0, newConnector);
        }
        /// <summary>
        /// All Connectors of the configuration
        /// </summary>
        public List<IIoConfigConnector> Connectors
        {
            // Returns the live list, so outside changes also alter ConnectorCount and the offsets
            // computed from it.
            get { return _connectorList; }
        }
        /// <summary>
        /// Connector count 
        /// </summary>
        public int ConnectorCount
        {
            get { return _connectorList.Count; }
        }

        /// <summary>
        /// Writes configuration to the file
        /// </summary>
        /// <param name="stFileName"></param>
        public void WriteConfigurationToFile(string stFileName)
        {
            /*Write the current configuration to the defined file*/
            WriteConfiguration writer = new WriteConfiguration(this);
            // The writer receives this whole configuration, including the connectors and offsets
            // as they stand now.
            writer.Write(stFileName);
        }
    }
}
