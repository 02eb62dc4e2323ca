using System; 
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PELTELOR.ElreVia.GarnoRen
{
	/// <summary>
	/// Zusätzliche Befehle zum Manipulieren von Dateien im Projekt und Auswahl einzelner Geräte.
	/// </summary> 
	/// <remarks><p>Hierüber lässt sich  
	/// 
	/// <list type="bullet"> 
	/// <item><description>alle Library-Datein eines Projektes setzen,</description></item>
	/// <item><description>alle XLL-Dateien setzen (IEC-Assembler-Dateien), bzw</description></item>
	/// <item><description>der Compiler-Pfad setzen (Directory für compilierte Dateien).</description></item>
	/// </list>
	/// 
	/// Nachdem der Gerätebaum mit <code>GetProject()</code> ermittelt wird, kann der gewüschte Baumelement mit <code>GetResource</code> hierüber ermittelt werden.
	/// Hierfür muss der Name des gewünschten Geräts angegeben werden, z.Bsp.
	/// <code>GetResource("\\DeviceObject \\ I/O-Configuration \\ AF3000 Rack[FEST] \\S67C-A_CPU_AF3030-CPF10")</code>
	/// 
	/// erstellt.</p>
	/// 
	/// <p>Hierzu können auch <code>GetObjFolder</code> und <code>GetObj</code> verwendet werden.
	///  
	/// <code>GetObjFolder</code> liefert einen Navigator für Ordner. Nach Umbenennung des Objekts kann das Objekt nicht mehr gelesen werden.
	/// 
	/// <code>GetObj</code> liefert ein Objekt analog zu IBatch.GetObjFolder.</p></remarks> 
	[ComImport, Guid("A692B59C-F698-4E80-A838-AB40112C00F6")]
	[TypeLibTypeAttribute(TypeLibTypeFlags.FDispatchable|TypeLibTypeFlags.FDual)]
	public interface IElreVia2 : PELTELOR.ElreVia.GarnoRen.ICoDeSys
	{
		/// <summary>
		/// Liefert die Anzahl der dem Projekt bekannten Objektypen der Anwendung.
		/// </summary> 
		/// <returns>Anzahl der bekannten Objekttypen (OT_*)</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020000)]
		int GetObjectTypeCount();

		/// <summary>
		/// Liefert den Typnamen eines Objektes.
		/// </summary> 
		/// <param name="nCount">Index des Objektes</param> 
		/// <returns>Typenname des Objektes. Die verfügbare Objekte sind durch die Aufrufe von <code>GetObjectTypeCount</code> und <code>GetObjectType</code> zu ermitteln.</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020001)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetObjectType([In] int nCount);
		
		/// <summary>
		/// Liefert die Beschreibung eines bestimmten Objekttyps
		/// </summary> 
		/// <param name="stType">Objekttyp</param> 
		/// <returns>Beschreibung des angeforderten Objekttyps</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020002)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetObjectTypeDescription([In, MarshalAs(UnmanagedType.BStr)] string stType);

		/// <summary>
		/// Liefert eine Auflistung der zusätzlichen Bibliotheken, die mit der Anwendung verbunden sind. Die aufgelisteteten Dateinamen werden mit ';' voneinander getrennt.
		/// </summary> 
		/// <returns>Auflistung der zur Anwendung verbundenen Bibliotheken</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020003)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetLibraryDirs();
		
		/// <summary>
		/// Übernimmt die Auflistung zusätzlichen Bibliotheken, die anstelle der aktuell verwendeten mit der Anwendung verbunden werden sollen.
		/// </summary> 
		/// <param name="stLibDirs">Neue Auflistung der zusätzlichen Bibliotheken (getrennt durch ";")</param> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020004)]
		void SetLibraryDirs([In, MarshalAs(UnmanagedType.BStr)] string stLibDirs);
		
		/// <summary>
		/// Liefert eine Auflistung der IEC-Assemblerbibliotheken, die mit der Anwendung verbunden sind. Die aufgelisteteten Dateinamen werden mit ';' voneinander getrennt.
		/// </summary> 
		/// <returns>Auflistung der zur Anwendung verbundenen IEC-Assemblerbibliotheken</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020005)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetIOConfigDirs();
		
		/// <summary>
		/// Übernimmt die Auflistung zusätzlichen IEC-Assemblerbibliotheken, die anstelle der aktuell verwendeten mit der Anwendung verbunden werden sollen.
		/// </summary> 
		/// <param name="stIOConfigDirs">Neue Auflistung der zusätzlichen IEC-Assemblerbibliotheken (getrennt durch ";")</param> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020006)]
		void SetIOConfigDirs([In, MarshalAs(UnmanagedType.BStr)] string stIOConfigDirs);
		
		/// <summary>
		/// Liefert den Pfad zum aktuell verwendeten Directory für compilierte Dateien.
		/// </summary> 
		/// <returns>Pfad zum Compilierungs-Verzeichnis</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020007)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetCompileDir();
		
		/// <summary>
		/// Übernimmt den Pfad, in dem kompilierte Dateien abgelegt werden können.
		/// </summary> 
		/// <param name="stCompDir">Pfad zum Compilierungs-Verzeichnis</param> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020008)]
		void SetCompileDir([In, MarshalAs(UnmanagedType.BStr)] string stCompDir);
	
		/// <summary>
		/// Erstellt ein neues ElreVia-Projekt. Existierende Projekte werden geschlossen.
		/// </summary> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60020009)]
		void NewProject();
		
		
		/// <summary>
		/// Öffnet ein ElreVia-Projekt und schließt gegebenenfalls das zuvor geöffnete.
		/// </summary> 
		/// <param name="stPath">Pfad zum Projekt</param> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x6002000A)]
		void OpenProject([In, MarshalAs(UnmanagedType.BStr)] string stPath);
		
		/// <summary>
		/// Schließt das aktuell offene Projekt.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x6002000B)]
		void CloseProject();
		
		/// <summary>
		/// Ermittelt das Batch-Objekt. Das Batch-Objekt ist die Hauptschnittstelle um ElreVia aufzurufen.
		/// </summary> 
		/// <returns>Batch-Objekt</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x6002000C)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IBatch GetBatch();
		
		/// <summary>
		/// Ermittelt den Wurzelknoten des Gerätebaums im aktuellen Projekt.
		/// </summary> 
		/// <returns> IProject - Gerätebaumobjekt die geöffnete Applikation</returns> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x6002000D)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IProject GetProject();

		/// <summary>
		/// Find resource or device on current application.
		/// </summary>
		/// <param name="stResource">Path to the resource</param>
		/// <returns>The resource or device</returns>
		/// <example><code>GetResource("\\DeviceObject\\I/O-Configuration\\AF3000 Rack[FEST]\\S67C-ACPU AF3030-CPF10")</code></example> 
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x6002000E)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IResource GetResource([In, MarshalAs(UnmanagedType.BStr)] string stResource = "");

		/// <summary>
		/// Returns a late-bound object marshaled as IDispatch rather than a typed interface, so
		/// callers need a cast to a known COM interface or dynamic/reflection calls to use it. As
		/// with the rest of this ComImport dual interface, the declaration order here must match
		/// the COM vtable order that follows the inherited IElreVia members, and the DispId must
		/// stay unchanged. Inserting, moving or removing a member shifts every later vtable slot,
		/// so early-bound calls would land on the wrong method. The empty-string default applies
		/// only to managed callers compiled against this declaration. COM clients pass the argument
		/// themselves.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x6002000F)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object GetCustomObject([In, MarshalAs(UnmanagedType.BStr)] string stObject = "");
		
		/// <summary>
		/// Stellt nachträglich den Projektpfad ein, wenn dieser beispielsweise an einen ungültigen Platz verschoben wird.
		/// </summary>
		/// <param name="stPath">Pfad zum Projekt</param>
		[MethodImplAttribute(MethodImplOptions.InternalCall)]
		[DispId(0x60030000)]
		void SetProjectPath([In, MarshalAs(UnmanagedType.BStr)] string stPath);
	}
}
