using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.LegacyHelper;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.DeviceObject;
using System.Collections;

namespace DRAVEVIO.LegacyPLCNode
{
	/// <summary>
	/// represents a module paramter in the connector (a virtual submodule)
	/// </summary>
    internal class ModuleParameter : IProfiNetParameter
    {
		#region interface implementation IProfiNetParameter

    	#region property ModuleIdentNumber
    	private int _udiModuleIdentNumber = 0;
		/// <summary>
		/// gets or sets the module ident number
		/// </summary>
		public int ModuleIdentNumber
		{
			get
			{
				return _udiModuleIdentNumber;
			}
			set
			{
				_udiModuleIdentNumber = value;
			}
		}
		#endregion

		#region property SlotNumber
		private short _uiSlotNumber = 0;
		/// <summary>
		/// gets or sets the slot number
		/// </summary>
		public short SlotNumber
		{
			get
			{
				return _uiSlotNumber;
			}
			set
			{
				_uiSlotNumber = value;
			}
		}
		#endregion

		#region property NumberOfVirtualSubModule
		private short _uiNumberOfVirtualSubModule = 0;
		public short NumberOfVirtualSubModule
		{
			get
			{
				return _uiNumberOfVirtualSubModule;
			}
			set
			{
				_uiNumberOfVirtualSubModule = value;
			}
		}
		#endregion

		#region property VirtualSubmodules
		private VirtualSubmodule[] _virtualSubmodules = null;
		public VirtualSubmodule[] VirtualSubmodules
		{
			get
			{
				return _virtualSubmodules;
			}
			set
			{
				_virtualSubmodules = value;
			}
		}
		#endregion

		/// <summary>
		/// gets a byte array that contains all members of an instance of this class
		/// in big-endian format. the bytes are ordered like these members are defined in c++
		/// </summary>
		/// <returns>bytes od memebers byte wise</returns> 
		public byte[] GetMemberByteWise()
		{
			ArrayList arrBytes = new System.Collections.ArrayList();
							
			// ModuleIdentNubmer
			byte[] arrModuleIdentNumber =  BitConverter.GetBytes(this.ModuleIdentNumber);
			System.Array.Reverse(arrModuleIdentNumber);
			arrBytes.AddRange(arrModuleIdentNumber);
			// SlotNumber
			byte[] arrSlotNumber =  BitConverter.GetBytes(this.SlotNumber);
			System.Array.Reverse(arrSlotNumber);
			arrBytes.AddRange(arrSlotNumber);
			// NumberOfVirtualSubModule
			byte[] arrNumberOfVirtualSubModule =  BitConverter.GetBytes(this.NumberOfVirtualSubModule);
			System.Array.Reverse(arrNumberOfVirtualSubModule);
			arrBytes.AddRange(arrNumberOfVirtualSubModule);
			// VirtualSubmodule (none read from the custom item: none written)
			foreach(VirtualSubmodule module in this.VirtualSubmodules ?? new VirtualSubmodule[0])
			{
				if (module != null)
					arrBytes.AddRange(module.GetMembersByteWise());
			}
			// The ArrayList holds boxed bytes, and CopyTo unboxes them into a typed byte array for
			// the caller.
			byte[] arrByte = new byte[arrBytes.Count];

			arrBytes.CopyTo(arrByte);

			return arrByte;
		}

		#endregion



	}
}
