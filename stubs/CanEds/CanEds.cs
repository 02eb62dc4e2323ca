// Stand-in for the host platform: the CAN EDS files (a plain reader of the EDS text: objects,
// sub-indexes, data types, access, PDO mapping, defaults, modules), the CANbus device
// editor's interfaces for EDS factories and its call of them for the devices added or loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.EdsFiles
{
	public enum AccessType { ReadOnly, WriteOnly, ReadWrite, Const, ReadOnlyCyclic }

	/// <summary>An EDS file: its sections ([1000], [1000sub0], [SupportedModules], [M1ModuleInfo], ...) and their entries.</summary>
	public class CanEdsFile
	{
		private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<int> _objects = new List<int>();

		public CanEdsFile(Stream stream, string stFilePath)
		{
			Dictionary<string, string> section = null;
			using (StreamReader reader = new StreamReader(stream))
				for (string stLine = reader.ReadLine(); stLine != null; stLine = reader.ReadLine())
				{
					stLine = stLine.Split(';')[0].Trim();
					if (stLine.StartsWith("[") && stLine.EndsWith("]")) _sections[stLine.Trim('[', ']')] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					else if (section != null && stLine.Contains("=")) section[stLine.Substring(0, stLine.IndexOf('=')).Trim()] = stLine.Substring(stLine.IndexOf('=') + 1).Trim();
				}
			foreach (string stList in new[] { "MandatoryObjects", "OptionalObjects", "ManufacturerObjects" })
				for (int i = 1; i <= Number(Entry(stList, "SupportedObjects")); i++) _objects.Add(Number(Entry(stList, i.ToString())));
			for (int m = 1; m <= GetNrOfSupportedModules(); m++) Modules[m] = GetProductNameOfModule(m);
		}

		private string Entry(string stSection, string stKey)
		{
			Dictionary<string, string> section;
			string stValue;
			return _sections.TryGetValue(stSection, out section) && section.TryGetValue(stKey, out stValue) ? stValue : null;
		}

		private static int Number(string stValue)
		{
			if (string.IsNullOrEmpty(stValue)) return 0;
			return stValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? int.Parse(stValue.Substring(2), NumberStyles.HexNumber) : int.Parse(stValue);
		}

		private static string Object(int nIndex, int nSubIndex) { return nSubIndex < 0 ? nIndex.ToString("X4") : nIndex.ToString("X4") + "sub" + nSubIndex.ToString("X"); }
		private string Entry(int nIndex, int nSubIndex, string stKey) { return Entry(Object(nIndex, nSubIndex), stKey) ?? string.Empty; }

		public bool bHasModules => GetNrOfSupportedModules() > 0;
		public Hashtable Modules { get; } = new Hashtable();
		public int nSupportedObjects => _objects.Count;
		/// <summary>The object at the 1-based position among the supported objects within the range.</summary>
		public long GetObjectIndexInRange(int nMin, int nMax, int nObject) { return _objects.Where(i => i >= nMin && i <= nMax).ElementAtOrDefault(nObject - 1); }
		public int GetSubNumber(int nIndex, bool bAll) { return Number(Entry(nIndex, -1, "SubNumber")); }
		public bool HasObject(int nIndex, int nSubIndex) { return _sections.ContainsKey(Object(nIndex, nSubIndex)); }
		public int GetDataTypeIndex(int nIndex, int nSubIndex) { return Number(Entry(nIndex, nSubIndex, "DataType")); }
		public bool GetPDOMapping(int nIndex, int nSubIndex) { return Entry(nIndex, nSubIndex, "PDOMapping") == "1"; }
		public string GetAccessTypeString(int nIndex, int nSubIndex) { return Entry(nIndex, nSubIndex, "AccessType"); }
		public string GetDefaultValue(int nIndex, int nSubIndex) { return Entry(nIndex, nSubIndex, "DefaultValue"); }
		public string GetParameterName(int nIndex, int nSubIndex) { return Entry(nIndex, nSubIndex, "ParameterName"); }
		public int GetNrOfSupportedModules() { return Number(Entry("SupportedModules", "NrOfEntries")); }
		public string GetProductNameOfModule(int nModule) { return Entry("M" + nModule + "ModuleInfo", "ProductName"); }
		public int GetNrOfSupportedObjects(int nModule) { return Number(Entry("M" + nModule + "FixedObjects", "NrOfEntries")); }
		public long GetObjectIndexModule(int nModule, int nObject) { return Number(Entry("M" + nModule + "FixedObjects", nObject.ToString())); }
		/// <summary>How often the module holds the object; one, counted as parameters rather than bits.</summary>
		public int GetObjectModuleCount(int nModule, int nIndex, out bool bBitWise) { bBitWise = false; return 1; }
	}
}

namespace _3S.CoDeSys.DeviceEditorCANbus
{
	/// <summary>The object dictionary of a CAN device, as the CANbus editor reads it.</summary>
	public interface ICanEdsFile
	{
		bool HasObject(int nIndex, int nSubIndex);
	}

	/// <summary>A plug-in that gives the object dictionary of the CAN devices it matches.</summary>
	public interface ICANEdsFactory
	{
		bool GetMatch(IDeviceObject device);
		ICanEdsFile GetEdsFile(IDeviceObject device);
	}

	/// <summary>The CANbus part of the host: a device added to a project or loaded with it gets its object dictionary from
	/// the first of the active profile's EDS factories that matches it.</summary>
	internal static class CanEdsFactories
	{
		internal static void Ask(int nProjectHandle, Guid objectGuid)
		{
			IDeviceObject device = Core.SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid)?.Object as IDeviceObject;
			Core.Components.ComponentManager componentMgr = Core.Components.ComponentManager.Singleton;
			ICANEdsFactory factory = device == null ? null : componentMgr.GetActiveTypes(typeof(ICANEdsFactory))
				.Select(g => (ICANEdsFactory)componentMgr.CreateInstance(g)).FirstOrDefault(f => f.GetMatch(device));
			factory?.GetEdsFile(device);
		}
	}
}
