/*
 * Declares the COM contract that managed code uses to drive a CoDeSys automation object. ICoDeSys
 * exposes project, directory, object-type and sub-object access. CCoDeSysClass is the creatable
 * class that implements it, and IBatch takes command strings and logging settings. Every method is
 * either interface-only or extern with InternalCall, so each call crosses into the COM server and
 * strings travel as BSTRs. IBatch is reached through GetBatch, while IProject and IResource come
 * back from GetProject and GetResource as interface pointers from the same server.
 */
namespace PELTELOR.ElreVia.GarnoRen
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using PELTELOR.ElreVia.GarnoRen; // PELTELOR.ElreVia.GarnoRen.IBatch
    using _3S.CoDeSys.DeviceObject; // _3S.CoDeSys.DeviceObject.IResource;

    /// <summary>
    /// Dual interface: late-bound callers dispatch by the DispId values, while early-bound callers
    /// use vtable slots taken from member order, so both the order of the members and their DispIds
    /// must stay as the server defines them.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("314D0590-B273-4777-8FD6-94610ABED15A")]
    public interface ICoDeSys
    {
        /// <summary>
        /// Returns an int from the server; GetObjectType takes an int and GetObjectTypeDescription
        /// takes a type string, and both return a BSTR that the marshaler turns into a managed
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)]
        int GetObjectTypeCount();
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetObjectType([In] int nCount);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetObjectTypeDescription([MarshalAs(UnmanagedType.BStr), In] string stType);
        /// <summary>
        /// Getter and setter pairs on consecutive DispIds follow for the library, I/O configuration
        /// and compile directories, each passing one BSTR in or out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020003)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetLibraryDirs();
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        void SetLibraryDirs([In, MarshalAs(UnmanagedType.BStr)] string stLibDirs);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetIOConfigDirs();
        [DispId(0x60020006), MethodImpl(MethodImplOptions.InternalCall)]
        void SetIOConfigDirs([MarshalAs(UnmanagedType.BStr), In] string stIOConfigDirs);
        [DispId(0x60020007), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCompileDir();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020008)]
        void SetCompileDir([MarshalAs(UnmanagedType.BStr), In] string stCompDir);
        /// <summary>
        /// Project lifecycle calls with no managed logic; a failing HRESULT from the server is
        /// raised as an exception by the interop layer.
        /// </summary>
        [DispId(0x60020009), MethodImpl(MethodImplOptions.InternalCall)]
        void NewProject();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000a)]
        void OpenProject([MarshalAs(UnmanagedType.BStr), In] string stPath);
        [DispId(0x6002000b), MethodImpl(MethodImplOptions.InternalCall)]
        void CloseProject();
        /// <summary>
        /// Marshaled as a plain interface pointer rather than IDispatch, so the caller receives an
        /// IBatch directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000c)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IBatch GetBatch();
        [DispId(0x6002000d), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IProject GetProject();
        /// <summary>
        /// The string parameter is optional in C#, and an omitted argument is sent to the server as
        /// an empty BSTR.
        /// </summary>
        [DispId(0x6002000e), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IResource GetResource([MarshalAs(UnmanagedType.BStr), In] string stResource = "");
        /// <summary>
        /// Returned as IDispatch, so the result is a plain object that callers use through late
        /// binding or cast to a COM interface they know.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000f)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object GetCustomObject([MarshalAs(UnmanagedType.BStr), In] string stObject = "");
    }

    /// <summary>
    /// ComImport class with FCanCreate and no generated class interface; creating it activates the
    /// COM server registered under this CLSID, and calls reach that object through ICoDeSys.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("A65BB4F6-2035-49d5-8EC4-1BFC01B5DF84"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CCoDeSysClass : CCoDeSys, ICoDeSys, ISupportErrorInfo
    {
        /// <summary>
        /// Members are listed alphabetically, and each repeats the DispId of its ICoDeSys
        /// counterpart; their order here does not set vtable slots, because calls are bound through
        /// the interfaces.
        /// </summary>
        [DispId(0x6002000b), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CloseProject();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000c)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IBatch GetBatch();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020007)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCompileDir();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000f)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        public virtual extern object GetCustomObject([In, MarshalAs(UnmanagedType.BStr)] string stObject = "");
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020005)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetIOConfigDirs();
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetLibraryDirs();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020001)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetObjectType([In] int nCount);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020000)]
        public virtual extern int GetObjectTypeCount();
        [DispId(0x60020002), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetObjectTypeDescription([In, MarshalAs(UnmanagedType.BStr)] string stType);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x6002000d)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IProject GetProject();
        [DispId(0x6002000e), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IResource GetResource([MarshalAs(UnmanagedType.BStr), In] string stResource = "");
        /// <summary>
        /// Comes from ISupportErrorInfo and has no DispId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void InterfaceSupportsErrorInfo([In] ref Guid riid);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020009)]
        public virtual extern void NewProject();
        [DispId(0x6002000a), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void OpenProject([MarshalAs(UnmanagedType.BStr), In] string stPath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020008)]
        public virtual extern void SetCompileDir([MarshalAs(UnmanagedType.BStr), In] string stCompDir);
        [DispId(0x60020006), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetIOConfigDirs([MarshalAs(UnmanagedType.BStr), In] string stIOConfigDirs);
        [DispId(0x60020004), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetLibraryDirs([MarshalAs(UnmanagedType.BStr), In] string stLibDirs);
    }

    /// <summary>
    /// Dual interface returned by GetBatch; as with ICoDeSys, member order and DispIds must match
    /// the server.
    /// </summary>
    [ComImport, Guid("87D5205B-C36F-4808-9CC3-7CB246827E2C"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IBatch
    {
        /// <summary>
        /// Hands a single command string to the server for execution.
        /// </summary>
        [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)]
        void Execute([In, MarshalAs(UnmanagedType.BStr)] string stCommands);
        [DispId(0x60020001), MethodImpl(MethodImplOptions.InternalCall)]
        bool GetLogging();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020002)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetLoggingFile();
        /// <summary>
        /// Takes a flag and a string in one call; GetLogging and GetLoggingFile return a bool and a
        /// string.
        /// </summary>
        [DispId(0x60020003), MethodImpl(MethodImplOptions.InternalCall)]
        void SetLogging([In] bool bEnableLogging, [MarshalAs(UnmanagedType.BStr), In] string stLogFilePath);
    }
}
