/*
 * Defines the identifiers, enums, event delegates and fixed-layout parameter blocks shared by the
 * CoDeSys communication code. Five object types appear twice: once as brace-wrapped GUID strings
 * and once as a numeric enum. The parameter blocks place a request payload at byte offset 8.
 * GsCommunicationParam overlays five request structures at that offset, and the numbered variants
 * each put one other payload at the same offset so that all of them share one memory shape.
 */
using System;
using System.Runtime.InteropServices;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace PELTELOR.ElreVia.GarnoRen
{
	#region CoDeSysV23CommunicationObjectTypes

	/// <summary>
	/// Definition of CoDeSysV23Cummunication ObjectTypes.
	/// </summary>
	public static class CoDeSysConst
	{
		
		/// <summary>
		/// Listed in the same order as the members of CoDeSysObjectType, though nothing in this
		/// code maps one to the other.
		/// </summary>
		public const string POU = "{9A9A3E90-D363-11d5-823E-0050DA6124B7}";
		public const string DUT = "{9A9A3E91-D363-11d5-823E-0050DA6124B7}";
		public const string GVL = "{9A9A3E92-D363-11d5-823E-0050DA6124B7}"; 
		public const string TASKCONFIG = "{9A9A3E9C-D363-11d5-823E-0050DA6124B7}"; 
		public const string TARGETSETTINGS = "{9A9A3E96-D363-11d5-823E-0050DA6124B7}"; 

	}

	#endregion


	/// <summary>
	/// Closed Eventhandler for CoDeSysV23Communications events.
	/// </summary>
	public delegate void CoDeSysV23ClosedEventHandler(object sender, CoDeSysV23ClosedEventArgs e);

	/// <summary>
	/// Mapping opened Eventhandler for CoDeSysV23Communications events.
	/// </summary>
	public delegate void CoDeSysV23MappingOpenedEventHandler(object sender, CoDeSysV23MappingOpenedEventArgs e);

	/// <summary>
	/// Opened Eventhandler for CoDeSysV23Communications events.
	/// </summary>
	public delegate void CoDeSysV23OpenedEventHandler(object sender, CoDeSysV23OpenedEventArgs e);

	/// <summary>
	/// Saved Eventhandler for CoDeSysV23Communications events.
	/// </summary>
	public delegate void CoDeSysV23SavedEventHandler(object sender, CoDeSysV23SavedEventArgs e);

	/// <summary>
	/// Activated Eventhandler for CoDeSysV23Communications events (only for CoDeSys V3).
	/// </summary>
	public delegate void CoDeSysV3ActivatedEventHandler(object sender, CoDeSysV3ActivatedEventArgs e);


	#region ObjectType enum

	/// <summary>
	/// Definition of CoDeSysV23 objecttypes
	/// </summary>
	public enum CoDeSysObjectType : int
	{
		/// <summary>
		/// Values are implicit, from 0 for POU_OBJECT to 4 for TARGETSETTINGS, so inserting a
		/// member shifts every later value and any integer already derived from them.
		/// </summary>
		POU_OBJECT,
		DUT_OBJECT,
		GVL_OBJECT,
		TASKCONFIG,
		TARGETSETTINGS,
	};

	#endregion
	

	#region GsVersion enum

	/// <summary>
	/// Definition of CoDeSysV23 Version 
	/// </summary>
	public enum GsVersion : int
	{
		/// <summary>
		/// Implicit values run from 0 for Basic to 7 for Full, so comparing by value follows
		/// declaration order.
		/// </summary>
		Basic,
		Extension1,
		Extension2,
		Extension3,
		Extension4,
		Extension5,
		Extension6,
		Full,
	};

	#endregion


	#region GsCommunicationParam structs

	 /// <summary>
	 /// The int withdelete sits at byte 0 and nDirection at byte 4, then five payloads share byte
	 /// 8; writing one payload overwrites the bytes of the others, so only the last one written
	 /// holds meaningful data.
	 /// </summary>
	 [StructLayout(LayoutKind.Explicit)]
	 public struct GsCommunicationParam
	 {
		[FieldOffset(0)] public int      withdelete;
		[FieldOffset(4)] public int      nDirection;
		[FieldOffset(8)] public GsWriteObject writeObject;
		[FieldOffset(8)] public GsReadObject  readObject;
		[FieldOffset(8)] public GsDeleteObject deleteObject;
		[FieldOffset(8)] public GsReadObjectList readObjectList;
		[FieldOffset(8)] public GsFileData fileData;
	 } 

	  /// <summary>
	  /// Names only the payload at offset 8, leaving bytes 0 to 7 unnamed so the payload lines up
	  /// with the union in GsCommunicationParam.
	  /// </summary>
	  [StructLayout(LayoutKind.Explicit)]
	 public struct GsCommunicationParam2
	 {		
		[FieldOffset(8)] public GsGetProjectState getProjectState;
	 } 

	  /// <summary>
	  /// Same offset-8 placement as the other numbered variants.
	  /// </summary>
	  [StructLayout(LayoutKind.Explicit)]
	 public struct GsCommunicationParam3
	 {		
		[FieldOffset(8)] public GsExecuteCommand executeCommand;
	 } 

	  [StructLayout(LayoutKind.Explicit)]
	 public struct GsCommunicationParam4
	 {		
		[FieldOffset(8)] public GsHideMenu hideMenuData;
	 } 

	 [StructLayout(LayoutKind.Explicit)]
	 public struct GsCommunicationParam5
	 {		
		[FieldOffset(8)] public GsGetProjectState3 getProjectState3;
	 } 

	#endregion

	
	#region GS Structs

	/// <summary>
	/// Default sequential layout with Ansi marshaling: each ByValTStr is an inline 255-byte buffer,
	/// so a marshaled string keeps at most 254 characters before its terminator and longer values
	/// are cut.
	/// </summary>
	public struct GsWriteObject {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szPOUName;
		public int iObjectType;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szFile;
		public int iResult;
	  };

	  /// <summary>
	  /// Same field shape as GsWriteObject, so in the union the two line up field for field.
	  /// </summary>
	  public struct GsReadObject {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szPOUName;
		public int iObjectType;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szFile;
		public int iResult;
	  };

	  /// <summary>
	  /// szDummy fills the second string slot so iResult keeps the same offset as in the write and
	  /// read payloads.
	  /// </summary>
	  public struct GsDeleteObject {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szPOUName;
		public int iObjectType;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szDummy;
		public int iResult;
	  };

	  /// <summary>
	  /// Same four-slot shape, with the file string first and dummy fields in the remaining slots.
	  /// </summary>
	  public struct GsReadObjectList {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szFile;
		public int iObjectType;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szDummy;
		public int iDummy;
	  };

	  /// <summary>
	  /// UnmanagedType.Bool marshals bOnline as a 4-byte Win32 BOOL.
	  /// </summary>
	  public struct GsGetProjectState {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szProjectFile;
		[MarshalAs(UnmanagedType.Bool)] public bool bOnline;
	  };	 

	  public struct GsGetProjectState3 {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szProjectFile;
		[MarshalAs(UnmanagedType.Bool)] public bool bOnline;
		/// <summary>
		/// A single byte, followed by alignment padding before the next two 4-byte BOOLs.
		/// </summary>
		[MarshalAs(UnmanagedType.U1)] public byte byPLCState;
		[MarshalAs(UnmanagedType.Bool)] public bool bCanModify;
		[MarshalAs(UnmanagedType.Bool)] public bool bDirty;
	  };	 

	  public struct GsFileData {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szProjectName;
	  };	 

	  /// <summary>
	  /// Two inline 255-byte strings followed by an int result.
	  /// </summary>
	  public struct GsExecuteCommand {
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szCommand;
		[MarshalAs(UnmanagedType.ByValTStr,SizeConst=(int)255)] public string szLogFileName;
		public int iResult;
	  };		 

	  /// <summary>
	  /// Payload that holds only one int.
	  /// </summary>
	  public struct GsHideMenu {
		public int iMenuId;
	  };
	
	#endregion



 
}
