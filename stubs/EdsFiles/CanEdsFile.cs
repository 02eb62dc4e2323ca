// Stand-in for the host platform: the reader of CANopen EDS files (INI sections per object:
// [1018] for an object, [1018sub1] for its sub-entries, the lists of supported objects).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace _3S.CoDeSys.EdsFiles
{
	public class CanEdsFile
	{
		private readonly Dictionary<string, Dictionary<string, string>> _sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private readonly List<int> _objects = new List<int>();

		public CanEdsFile(Stream stream, string stName)
		{
			Dictionary<string, string> section = null;
			foreach (string stRawLine in new StreamReader(stream).ReadToEnd().Split('\n'))
			{
				string stLine = stRawLine.Trim();
				if (stLine.StartsWith("[") && stLine.EndsWith("]")) _sections[stLine.Trim('[', ']')] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				else if (section != null && stLine.Contains("=") && !stLine.StartsWith(";")) section[stLine.Substring(0, stLine.IndexOf('=')).Trim()] = stLine.Substring(stLine.IndexOf('=') + 1).Trim();
			}
			foreach (string stList in new[] { "MandatoryObjects", "OptionalObjects", "ManufacturerObjects" })
			{
				Dictionary<string, string> list;
				if (!_sections.TryGetValue(stList, out list)) continue;
				_objects.AddRange(list.Where(e => !e.Key.Equals("SupportedObjects", StringComparison.OrdinalIgnoreCase)).Select(e => (int)ToNumber(e.Value)));
			}
		}

		private static long ToNumber(string stValue)
		{
			stValue = stValue.Trim();
			return stValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? long.Parse(stValue.Substring(2), NumberStyles.HexNumber) : long.Parse(stValue, CultureInfo.InvariantCulture);
		}

		/// <summary>The entry of the object (nSubIndex -1) or of its sub-entry; null when missing.</summary>
		private string Get(int nIndex, int nSubIndex, string stKey)
		{
			Dictionary<string, string> section;
			string stValue;
			string stSection = nSubIndex < 0 ? nIndex.ToString("X4") : nIndex.ToString("X4") + "sub" + nSubIndex.ToString("X");
			return _sections.TryGetValue(stSection, out section) && section.TryGetValue(stKey, out stValue) ? stValue : null;
		}

		public int nSupportedObjects => _objects.Count;

		/// <summary>The index of the n-th (from 1) supported object within [nMin, nMax].</summary>
		public long GetObjectIndexInRange(int nMin, int nMax, int nObject)
		{
			return _objects.Where(i => i >= nMin && i <= nMax).ElementAt(nObject - 1);
		}

		public int GetSubNumber(int nIndex, bool bHex) { string st = Get(nIndex, -1, "SubNumber"); return st == null ? 0 : (int)ToNumber(st); }
		public bool HasObject(int nIndex, int nSubIndex) { return _sections.ContainsKey(nSubIndex < 0 ? nIndex.ToString("X4") : nIndex.ToString("X4") + "sub" + nSubIndex.ToString("X")); }
		public bool GetPDOMapping(int nIndex, int nSubIndex) { return Get(nIndex, nSubIndex, "PDOMapping") == "1"; }
		public string GetAccessTypeString(int nIndex, int nSubIndex) { return Get(nIndex, nSubIndex, "AccessType") ?? string.Empty; }
		public int GetDataTypeIndex(int nIndex, int nSubIndex) { string st = Get(nIndex, nSubIndex, "DataType"); return st == null ? 0 : (int)ToNumber(st); }
		public string GetDefaultValue(int nIndex, int nSubIndex) { return Get(nIndex, nSubIndex, "DefaultValue") ?? string.Empty; }
		public string GetParameterName(int nIndex, int nSubIndex) { return Get(nIndex, nSubIndex, "ParameterName") ?? string.Empty; }
	}
}
