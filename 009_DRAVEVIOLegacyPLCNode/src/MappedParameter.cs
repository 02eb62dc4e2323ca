/*
 * Collects, from a device data element, the details needed to describe one mapped V2.3 variable:
 * the first mapped variable name, the value, the IEC address, the description as a comment and a
 * base type. When the base type cannot be read for a structured element, the types of its nested
 * members are gathered recursively and a structure type name is built from the device path that
 * was passed in. Unions skip base-type handling altogether.
 */
using System.Collections;
using _3S.CoDeSys.DeviceObject;
using System.Text.RegularExpressions;
using System.IO;

namespace DRAVEVIO.LegacyPLCNode
{
    /// <summary>
    /// represents a member of structures or arrays of V2.3 variables
    /// </summary>
    public class MappedParameter 
    {
		#region private fields

		private string _stVarName;//name of structure or arrau containing this member
        private string _stBaseType;//base type of array
        private string _stValue;//value of this parameter
        private string _stAdress;//offset in v2.3
        private string _stCurrentDeviceName;
		private bool _bIsUnion=false;
		private string _stComment=string.Empty;
		private ArrayList _structComponents = new ArrayList();
		#endregion

		/// <summary>
		/// BaseType stays null for unions, and also when the element reports a null or empty base
		/// type without throwing.
		/// </summary>
		public MappedParameter(IDataElement param, string stCurrentDeviceName) 
        {
			if (param is IDataElement5)
				_bIsUnion = ((IDataElement5)param).IsUnion;

			IIoMapping map = param.IoMapping;
            _stVarName = SetName(map);
            if (param.Description != string.Empty)
                _stComment = "(*" + param.Description + "*)";
			_stValue = param.Value;

            try
            {
                // If reading the address throws, the address is left null.
                _stAdress = map.IecAddress;
            }
            catch
            {}

			if (IsUnion)
			{
			}
			else
			{
				try
				{
					if (param.BaseType != null && param.BaseType != string.Empty)
						_stBaseType = param.BaseType;
				}
				catch
				{
					if (param.HasSubElements)
					{
						GetStructureComponents(param);
						// Only the last path segment is used. For example, Dev\/0_Mod A-1 becomes
						// 0_Mod A-1, then 0_ModA_1 after the replacements below, and finally
						// 0_ModA_1_Mapping_Structure.
						_stBaseType = Path.GetFileName(stCurrentDeviceName);
						// The double underscore is replaced before hyphens are, so a-_b turns into
						// a__b and keeps its double underscore.
						if (_stBaseType.Contains("__"))
							_stBaseType = _stBaseType.Replace("__", "_");
						if (_stBaseType.Contains("-"))
							_stBaseType = _stBaseType.Replace("-", "_");
						//filter out white spaces
						_stBaseType = Regex.Replace(_stBaseType, @"(\s+)", "");
						_stBaseType += "_Mapping_Structure";
					}
				}
			}
        }

        /// <summary>
        /// Only the first variable mapping is used; without any mappings the name is empty.
        /// </summary>
        private string SetName(IIoMapping mapping)
        {
            string stVarName;
            if (mapping != null && mapping.VariableMappings != null &&  mapping.VariableMappings.Count > 0)
            {
                stVarName = mapping.VariableMappings[0].Variable;
            }
            else
                stVarName = string.Empty;
			return stVarName;
        }

        #region public properties

        public string VarName
        {
            get { return _stVarName; }
        }

        public string BaseType
        {
            get { return _stBaseType; }
        }

        public string Value
        {
            get { return _stValue; }
        }

        public string Adress
        {
            get { return _stAdress; }
        }

		public string Comment
		{
			get { return _stComment; }
		}

		public ArrayList StructComponent
		{
			get { return _structComponents; }
		}

		#endregion

		#region helpers
		/// <summary>
		/// Records the base type of each sub-element; when reading a member's base type throws, it
		/// descends into that member instead, so nested structures become one flat list.
		/// </summary>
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
		#endregion

		public bool IsUnion
		{
			get { return _bIsUnion; }
		}
	}
}
