/*
 * Imports ISupportErrorInfo as IUnknown-based, so its one method is reached by vtable slot only,
 * never through IDispatch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.GarnoRen
{
	[ComImport, Guid("DF0B3D60-548F-101B-8E65-08002B2BD119"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ISupportErrorInfo
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		void InterfaceSupportsErrorInfo([In] ref Guid riid);
	}
}
