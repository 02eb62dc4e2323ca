/*
 * Wraps one device parameter for V2.3 output under a channel name formed from a prefix and the
 * parameter's visible name. For input and output channels it creates one MappedParameter for every
 * variable mapping, both on the parameter and on any nested sub-element at any depth; other
 * channel types produce none. For a structured parameter that has a mapped variable but no base
 * type, it also records the base types of its members.
 */
using System.Collections;
using _3S.CoDeSys.DeviceObject;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// represents a V23 parameter with its channel value and current channel
    /// </summary>
    public class V23Parameter
    {
        private string _stName;
        private string _stChannelName;
        private string _stCurrenDeviceName = string.Empty;
        private ArrayList _mappedParameterList = new ArrayList();
        private ArrayList _structComponents = new ArrayList();
        private int _nOffset = -1;

        public V23Parameter(IParameter6 param, string stChannelName)
        {
            _stName = param.VisibleName;
            // The two parts are joined without a separator, for example Channel plus Speed gives
            // ChannelSpeed.
            _stChannelName = stChannelName + _stName;//channelname for writing 
            // Must run after _stChannelName is set, because each MappedParameter receives the
            // channel name as its device path.
            AddMappedParameter(param);
			if(param.HasSubElements)
			{
				string stVarName = string.Empty, stType = string.Empty;
				try
				{
					IDataElement2 u = param as IDataElement2;
					if(u !=null && u.HasBaseType)
						stType = param.BaseType;
					else
						stType = string.Empty;
				}
				catch
				{ }
                // Only the last mapping's variable is kept; an empty name skips collecting the
                // structure components.
                foreach (IVariableMapping variable in param.IoMapping.VariableMappings)
				{
					stVarName = variable.Variable;
				}

				// Component types are collected only when a variable is mapped and no base type
				// could be read.
				if ( stVarName != string.Empty && stType == string.Empty)
					GetStructureComponents(param);
			}
        }

        #region public properties

        public int ParametersCount
        {
            get { return _mappedParameterList.Count; }
        }
        #endregion

        public string Name
        {
            get { return _stName; }
        }


        public string ChannelName
        {
            get { return _stChannelName; }
        }

        private void GetStructureComponents(IDataElement parameter)
        {
            foreach (IDataElement param in parameter.SubElements)
            {
                try
                {
                    if (param.BaseType != null && param.BaseType != string.Empty)
                   
                        _structComponents.Add(param.BaseType.ToString());
                    
                }
                catch
                {
                    GetStructureComponents(param);
                }
            }
        }

        /// <summary>
        /// Each variable mapping adds its own entry built from the whole parameter, so a parameter
        /// with two mappings adds two entries.
        /// </summary>
        private void AddMappedParameter(IParameter6 parameter)
        {
            if (parameter.ChannelType == ChannelType.Input || parameter.ChannelType == ChannelType.Output)
            {
                IVariableMappingCollection vmc = parameter.IoMapping.VariableMappings;

                string stVarName;
                foreach (IVariableMapping vm in vmc)
                {
                    stVarName = vm.Variable;
                    _mappedParameterList.Add(new MappedParameter(parameter, _stChannelName));
                }

                if(parameter.HasSubElements)
                    GetSubelements(parameter, parameter.ChannelType);
            }
        }

        /// <summary>
        /// Recurses through every sub-element whether or not it is mapped, and passes the top-level
        /// channel type down unchanged.
        /// </summary>
        private void GetSubelements(IDataElement parameter, ChannelType channelType)
        {
            if (parameter.HasSubElements)
            {
				IVariableMappingCollection vmc;
				string stVarName;
                //get all subelements
                foreach (IDataElement param in parameter.SubElements)
                {

                    if (channelType == ChannelType.Input || channelType == ChannelType.Output)
                    {
                        if (param.IoMapping != null)
                        {
                          vmc = param.IoMapping.VariableMappings;
                          foreach (IVariableMapping vm in vmc)
                          {
                            stVarName = vm.Variable;
                            // One entry is added per mapping of the sub-element, again built from
                            // the whole sub-element.
                            _mappedParameterList.Add(new MappedParameter(param, _stChannelName));
                          }
                        }
                    }
                    GetSubelements(param, channelType);
                }
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so changes made by callers affect this
        /// parameter.
        /// </summary>
        public ArrayList GetMappedParameters()
        {
            return _mappedParameterList;
        }

        public ArrayList StructComponent
        {
            get { return _structComponents; }
        }

        public bool HasMappedParaemeters
        {
            // True once at least one mapped entry has been collected.
            get { return _mappedParameterList.Count > 0 ? true : false; }
        }
    }
}
