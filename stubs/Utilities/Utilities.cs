// Stand-in for the host platform: command line, messages and zip packing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace _3S.CoDeSys.Utilities
{
	/// <summary>The process's command line: options --name="value", switches --name, and subjects.</summary>
	public class CommandLine
	{
		private readonly Dictionary<string, string> _options = new Dictionary<string, string>();
		private readonly List<string> _switches = new List<string>();
		private readonly List<string> _subjects = new List<string>();

		public CommandLine()
		{
			string[] args = Environment.GetCommandLineArgs();
			for (int i = 1; i < args.Length; i++)
			{
				string arg = args[i];
				if (!arg.StartsWith("--")) { _subjects.Add(arg); continue; }
				int nEquals = arg.IndexOf('=');
				if (nEquals < 0) _switches.Add(arg.Substring(2));
				else _options[arg.Substring(2, nEquals - 2)] = arg.Substring(nEquals + 1).Trim('"');
			}
		}

		public string[] Options => new List<string>(_options.Keys).ToArray();
		public string[] Switches => _switches.ToArray();
		public string[] Subjects => _subjects.ToArray();

		public object GetOptionValue(string stOption)
		{
			string stValue;
			return _options.TryGetValue(stOption, out stValue) ? stValue : null;
		}
	}
}

namespace _3S.CoDeSys.Controls.MessageBoxes
{
	public static class DisplayMessage
	{
		public static void Error(string stMessage)
		{
			Console.Error.WriteLine("Error: " + stMessage);
			MessageBox.Show(stMessage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}
}

namespace _3S.CoDeSys.Compression
{
	public static class ZipHelper
	{
		/// <summary>Packs the files into a new zip, each under the entry name at the same position.</summary>
		public static void Pack(string stZipFile, string[] fileNames, string[] entryNames, int nLevel)
		{
			CompressionLevel level = nLevel == 0 ? CompressionLevel.NoCompression : nLevel < 5 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
			if (File.Exists(stZipFile)) File.Delete(stZipFile);
			using (ZipArchive zip = ZipFile.Open(stZipFile, ZipArchiveMode.Create))
			{
				for (int i = 0; i < fileNames.Length; i++)
					zip.CreateEntryFromFile(fileNames[i], entryNames[i], level);
			}
		}
	}
}
