using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using _3S.CoDeSys.DeviceObject;
using PELTELOR.ElreVia.LegacyHelper;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// One connector record of the configuration file with its parameter records. The base class
    /// serves plain connectors: its channels go to the V2.3 variable mapping, every other host
    /// parameter becomes a parameter record.
    /// </summary>
    public class IoConfigConnector : IIoConfigConnector
    {
        #region DATAMEMBERS
        protected IConnector5 _connector = null;
        protected List<IIoConfigParameter> _parameters = new List<IIoConfigParameter>();
        protected ConnectorType _connectorType;
        private int _nConnectorIndex;
        private IConnector _parentConnector = null;
        private IIoConfigConnector _parent = null;
        private int _nOffsetToParameterList;
        private V23ParameterCollection _mappedParameter;
        private ArrayList _libraries = new ArrayList();
        #endregion

        /// <summary>
        /// The parameters are read here, before a derived constructor reads the custom items, so
        /// that the channel offsets collected by UpdateParameters are known to it.
        /// </summary>
        public IoConfigConnector(IConnector5 connector, int nConnectorIndex, IConnector parent, string stV23FolderPath)
        {
            _connector = connector;
            _nConnectorIndex = nConnectorIndex;
            _parentConnector = parent;
            _connectorType = (ConnectorType)connector.ModuleType;
            _mappedParameter = new V23ParameterCollection(stV23FolderPath);
            ReadLibraries();
            UpdateParameters(connector, stV23FolderPath);
        }

        /// <summary>
        /// Record of the device itself, the first connector of a configuration.
        /// </summary>
        public IoConfigConnector(IDeviceObject device)
        {
            _connectorType = (ConnectorType)device.DeviceIdentification.Type;
            _mappedParameter = new V23ParameterCollection(string.Empty);
        }

        /// <summary>
        /// Collects the library names of the connector's custom items named Library, e.g.
        /// &lt;Library&gt;CanConfig.lib&lt;/Library&gt;.
        /// </summary>
        private void ReadLibraries()
        {
            if (_connector.CustomItems == null)
                return;
            foreach (ICustomItem item in _connector.CustomItems)
            {
                string[] stValues = item.Name.Split(':');
                string stValue = stValues.Length == 2 ? stValues[1] : item.Name;
                if (stValue == "Library")
                {
                    XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(item.Data));
                    xmlReader.XmlResolver = null;
                    _libraries.Add(xmlReader.ReadElementString(item.Name));
                }
            }
        }

        /// <summary>
        /// Channels with mapped variables go to the V2.3 variable mapping of this connector.
        /// </summary>
        public void AddV23Parameter(IParameter6 param, string stPath)
        {
            V23Parameter parameter = new V23Parameter(param, stPath + "_");
            if (parameter.HasMappedParaemeters)
                _mappedParameter.AddV23Parameter(parameter);
        }

        /// <summary>
        /// A parameter record in device description order.
        /// </summary>
        public void AddParameter(IParameter6 param, string stPath)
        {
            IoConfigParameterDevDesc parameter = new IoConfigParameterDevDesc(param, this);
            parameter.ParameterOrderIndex = param.IndexInDevDesc;
            _parameters.Add(parameter);
        }

        #region IIoConfigConnector Members

        public virtual void UpdateParameters(IConnector5 connector, string stPath)
        {
            foreach (IParameter6 param in connector.HostParameterSet)
            {
                if (param.ChannelType == ChannelType.Input || param.ChannelType == ChannelType.Output)
                    AddV23Parameter(param, stPath);
                else
                    AddParameter(param, stPath);
            }
        }

        public void SetParent(IIoConfigConnector parent)
        {
            _parent = parent;
        }

        public IConnector ParentConnector
        {
            get { return _parentConnector; }
        }

        public IConnector5 Connector
        {
            get { return _connector; }
        }

        public int ConnectorIndex
        {
            get { return _nConnectorIndex; }
        }

        public int ConnectorModuleType
        {
            get { return (int)_connectorType; }
            set { _connectorType = (ConnectorType)value; }
        }

        public int DiagnosticFlag
        {
            get { return (int)DiagnosticFlags.CF_DISABLE; }
        }

        public int OffsetToParameterList
        {
            get { return _nOffsetToParameterList; }
            set { _nOffsetToParameterList = value; }
        }

        public int NumberOfParameters
        {
            get { return _parameters.Count; }
        }

        /// <summary>
        /// File position of the parent's connector record, 0 without a parent.
        /// </summary>
        public int OffsetToFatherNode
        {
            get
            {
                if (_parent == null)
                    return 0;
                return FileSizeConst.HEADERSIZE + _parent.ConnectorIndex * FileSizeConst.CONNECTORSIZE;
            }
        }

        public List<IIoConfigParameter> Parameters
        {
            get { return _parameters; }
        }

        /// <summary>
        /// Sorts the connector's own list by ParameterOrderIndex and returns it.
        /// </summary>
        public virtual List<IIoConfigParameter> GetParameterSorted()
        {
            _parameters.Sort(new ParameterOrderSort());
            return _parameters;
        }

        public List<IIoConfigParameter> GetParametersInDescriptionFileOrder()
        {
            List<IIoConfigParameter> parameters = new List<IIoConfigParameter>(_parameters);
            parameters.Sort(new ParameterOrderSort());
            return parameters;
        }

        #endregion

        /// <summary>
        /// Channels of this connector that have mapped variables.
        /// </summary>
        public V23ParameterCollection MappedParameter
        {
            get { return _mappedParameter; }
        }

        /// <summary>
        /// Library names the V2.3 project needs for this connector.
        /// </summary>
        public ArrayList Libraries
        {
            get { return _libraries; }
        }

        private class ParameterOrderSort : IComparer<IIoConfigParameter>
        {
            public int Compare(IIoConfigParameter x, IIoConfigParameter y)
            {
                return x.ParameterOrderIndex.CompareTo(y.ParameterOrderIndex);
            }
        }
    }
}
