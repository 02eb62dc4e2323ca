/*
 * Declares a dual COM interface through which managed code calls an external COM object. No method
 * has a managed body: with ComImport and InternalCall, the runtime routes each call to that
 * object. Strings cross the boundary as BSTRs, and results with several values come back through
 * out parameters. Declaration order and the consecutive DispIds must stay as they are, because a
 * dual interface is also called by vtable slot order. Reordering or inserting members would send
 * calls to the wrong native method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.GarnoRen
{
	[ComImport, TypeLibType((TypeLibTypeFlags)((short)(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FOleAutomation))), Guid("81ED5D1F-4269-45A4-9D43-D61A9474C941")]
	public interface IResource
	{
		/// <summary>
		/// Without PreserveSig, the returned BSTR becomes the managed return value, and a failing
		/// HRESULT is thrown as an exception instead of returning.
		/// </summary>
		[DispId(1610743808)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetName();

		[DispId(1610743809)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool GetSimulationMode();

		[DispId(1610743810)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetSimulationMode([In] bool bSimulationMode);

		[DispId(1610743811)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetTargetId();

		[DispId(1610743812)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetTargetId([In] int nTargetId);

		/// <summary>
		/// Hands back three values in one call through out parameters; the marshaller copies the
		/// BSTR into a managed string.
		/// </summary>
		[DispId(1610743813)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetGateway(out bool pbLocal, [MarshalAs(UnmanagedType.BStr)] out string pstTcpIp, out int pnPort);

		[DispId(1610743814)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetLocalGateway();

		[DispId(1610743815)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetTcpIpGateway([In, MarshalAs(UnmanagedType.BStr)] string stTcpIp, [In] int nPort);

		/// <summary>
		/// Uses the same out-parameter pattern as GetGateway, with all three results returned as
		/// BSTR strings.
		/// </summary>
		[DispId(1610743816)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetDevice([MarshalAs(UnmanagedType.BStr)] out string pstGuid, [MarshalAs(UnmanagedType.BStr)] out string pstName, [MarshalAs(UnmanagedType.BStr)] out string pstInstance);

		[DispId(1610743817)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDeviceByGuid([In, MarshalAs(UnmanagedType.BStr)] string stGuid);

		[DispId(1610743818)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDeviceByName([In, MarshalAs(UnmanagedType.BStr)] string stName);

		[DispId(1610743819)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDeviceInstance([In, MarshalAs(UnmanagedType.BStr)] string stInstance);

		/// <summary>
		/// Parameters are addressed by integer id or by name, and values travel as strings in both
		/// directions.
		/// </summary>
		[DispId(1610743820)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetDeviceParamById([In] int nParamId);

		[DispId(1610743821)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetDeviceParamByName([In, MarshalAs(UnmanagedType.BStr)] string stParamName);

		[DispId(1610743822)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDeviceParamById([In] int nParamId, [In, MarshalAs(UnmanagedType.BStr)] string stValue);

		[DispId(1610743823)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetDeviceParamByName([In, MarshalAs(UnmanagedType.BStr)] string stParamName, [In, MarshalAs(UnmanagedType.BStr)] string stValue);

		/// <summary>
		/// These calls take and return nothing, so the caller learns of a failure only through an
		/// exception.
		/// </summary>
		[DispId(1610743824)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Login();

		[DispId(1610743825)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Logout();

		[DispId(1610743826)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Run();

		/// <summary>
		/// Paths and names pass in as BSTR strings.
		/// </summary>
		[DispId(1610743827)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void LoadWatchList([In, MarshalAs(UnmanagedType.BStr)] string stPath);

		[DispId(1610743828)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SaveWatchList([In, MarshalAs(UnmanagedType.BStr)] string stPath);

		[DispId(1610743829)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetWatchList([In, MarshalAs(UnmanagedType.BStr)] string stName);

		[DispId(1610743830)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ReadWatchList();

		[DispId(1610743831)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void WriteWatchList();
	}
}
