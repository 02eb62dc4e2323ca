/*
 * Models IEC direct addresses (%I, %Q, %M) as a location, a size and an integer component array,
 * and formats them as text. It also supplies two parameter orderings, by Id and by
 * device-description index. The two concrete address classes only fix the component count. The
 * assignment strategy tells them apart by type: a HierarchicFixedIecAddress passed to
 * ResolveAddress is returned unchanged. Each comparer is a single instance, created on first
 * access and reused.
 */
using System;
using System.Collections;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceScan;

namespace DRAVEVIO.LegacyPLCNode
{
	/// <summary>
	/// Abstract unmanaged variable (incomplete iec address)
	/// </summary>
	public abstract class HierarchicIecAddressBase
        : IDirectVariable
	{
		/// <summary>
		/// Count of components ToString walks, fixed at construction and independent of
		/// _components.Length, so the assigned array must hold at least this many entries.
		/// </summary>
		private int _nSize;
		protected DirectVariableSize _varSize;
		protected DirectVariableLocation _location;
		protected int[] _components;

		public HierarchicIecAddressBase(int nSize)
		{
			_nSize = nSize;
		}

		/// <summary>
		/// Location and size are checked first, then arrays of unequal length count as different
		/// before any element is compared.
		/// </summary>
		public bool IsEqual(IDirectVariable rhs)
		{
			int[] components = rhs.Components;

			if(rhs.Location != this.Location) return false;
			if(rhs.Size != this.Size) return false;
			if(components.Length != _components.Length) return false;

			for(int i=0; i < _components.Length; i++)
			{
				if(components[i] != _components[i]) return false;
			}

			return true;
		}

		public override string ToString()
		{
			System.Text.StringBuilder strAddress = new System.Text.StringBuilder("%");
			switch(_location)
			{
				case DirectVariableLocation.DVLOC_INPUT:
					strAddress.Append("I");
					break;
				case DirectVariableLocation.DVLOC_OUTPUT:
					strAddress.Append("Q");
					break;
				case DirectVariableLocation.DVLOC_MARKER:
					strAddress.Append("M");
					break;
				default:
					// An unknown location yields an empty string rather than a partial prefix.
					return "";
			}
			strAddress.Append(GetSizeString());

			// Example: input byte address, components {2,5,0}, size 3 gives "%IB2.5", because the
			// trailing bit is dropped; as a bit address it would print "%IX2.5.0".
			int nComponentCount = _nSize;
			if(_varSize != DirectVariableSize.DVSIZE_BIT)
			{
				nComponentCount--;// für die letzten Komponentennummer wird kein trennzeichen benötigt.
			}
			for (int i=0;i<nComponentCount;i++)
			{
				if (i > 0)
					strAddress.Append('.');
				strAddress.Append(_components[i]);
			}
			
			return strAddress.ToString();
		}

		#region IDirectVariable Members

		public DirectVariableSize Size
		{
			get{return _varSize;}
			set{_varSize = value;}
		}

		public DirectVariableLocation Location
		{
			get{return _location;}
			set{_location = value;}
		}

		public int[] Components
		{
			get{return _components;}
			set{_components = value;}
		}

		/// <summary>
		/// Every instance reports itself complete, whatever its components hold.
		/// </summary>
		public bool Incomplete
		{
			get{return false;}
		}

		#endregion

		protected string GetSizeString()
		{
			switch(_varSize)
			{
				case DirectVariableSize.DVSIZE_BIT:
					return "X";
				case DirectVariableSize.DVSIZE_BYTE:
					return "B";
				case DirectVariableSize.DVSIZE_WORD:
					return "W";
				case DirectVariableSize.DVSIZE_DWORD:
					return "D";
				case DirectVariableSize.DVSIZE_LWORD:
					return "L";
				default:
					// Unknown sizes still produce a printable marker instead of failing.
					return "?";
			}
		}
	}

	public class ParameterByIdComparer : IComparer
	{
		private static ParameterByIdComparer _instance;
		
		/// <summary>
		/// Private internal! No access from other assemblies allowed
		/// </summary>
		internal static ParameterByIdComparer Instance
		{
			get
			{
				if(_instance == null)
					_instance = new ParameterByIdComparer();
				return _instance;
			}
		}

		private ParameterByIdComparer()
		{
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			// Both arguments must be IParameter, otherwise the cast throws; the result sorts
			// ascending by Id.
			IParameter lhs = (IParameter)x;
			IParameter rhs = (IParameter)y;
			return lhs.Id.CompareTo(rhs.Id);
		}

		#endregion
	}

	public class HierarchicFixedIecAddress
        : HierarchicIecAddressBase
	{
		public HierarchicFixedIecAddress(int nSize) : base(nSize) {}
	}

	public class HierarchicRelativeIecAddress
        : HierarchicIecAddressBase
	{
		public HierarchicRelativeIecAddress(int nSize) : base(nSize){}
    }

    public class ParameterByDevDescComparer : IComparer
    {
        private static ParameterByDevDescComparer _instance;

        /// <summary>
        /// Private internal! No access from other assemblies allowed
        /// </summary>
        internal static ParameterByDevDescComparer Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ParameterByDevDescComparer();
                return _instance;
            }
        }

        private ParameterByDevDescComparer()
        {
        }

        #region IComparer Members

        public int Compare(object x, object y)
        {
            // Needs IParameter6 elements; a list holding plain IParameter entries makes Sort throw
            // on the cast.
            IParameter6 lhs = (IParameter6)x;
            IParameter6 rhs = (IParameter6)y;
            return lhs.IndexInDevDesc.CompareTo(rhs.IndexInDevDesc);
        }

        #endregion
    }

}
