// Stand-in for the outside safety parameter tool: opening a view records the files it was given; a module the
// tool has no parameters of yet gets the defaults of the SDD file's facet, saved as the tool saves them: the blob
// and the values beside the given blob file and, under the same names, in the project.
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.Safety
{
	public static class Guids
	{
		public static readonly Guid GUID_SAFETYPARAMETERTOOL = new Guid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E007}");
	}

	public interface ISafetyParameterTool
	{
		/// <summary>Shows the parameters of the facet of the SDD file, kept in the blob file.</summary>
		void InitializeSafetyView(string stSddFile, string stBlobFile, string stFacet, bool bReadOnly);
	}

	[TypeGuid("{6C1F0F5E-2D39-4C4B-9E55-3A51C1B0E007}")]
	public class SafetyParameterTool : ISafetyParameterTool
	{
		/// <summary>The SDD file, blob file and facet of the view opened last.</summary>
		public static string[] LastView { get; private set; }

		public void InitializeSafetyView(string stSddFile, string stBlobFile, string stFacet, bool bReadOnly)
		{
			LastView = new[] { stSddFile, stBlobFile, stFacet };
			if (File.Exists(stBlobFile))
				return;
			// each parameter's default at its bit offset in the blob, in the facet's byte order
			XElement facet = XElement.Load(stSddFile).Descendants("params_facet").First(f => (string)f.Attribute("name") == stFacet);
			bool bMotorola = (bool?)facet.Attribute("motorola") ?? false;
			XElement[] parameters = facet.Elements("param").ToArray();
			byte[] blob = new byte[parameters.Max(p => (int)p.Attribute("bit_offset") + (int)p.Attribute("bit_length")) / 8];
			foreach (XElement param in parameters)
			{
				int nOffset = (int)param.Attribute("bit_offset") / 8, nLength = (int)param.Attribute("bit_length") / 8;
				ulong ulValue = (ulong)param.Attribute("default");
				for (int i = 0; i < nLength; i++)
					blob[nOffset + (bMotorola ? nLength - 1 - i : i)] = (byte)(ulValue >> (8 * i));
			}
			Save(stBlobFile, blob);
			Save(Path.ChangeExtension(stBlobFile, ".val"), Encoding.UTF8.GetBytes(string.Join("\n", parameters.Select(p => (string)p.Attribute("name") + "=" + (string)p.Attribute("default")))));
		}

		private static void Save(string stFile, byte[] content)
		{
			File.WriteAllBytes(stFile, content);
			SystemInstances.ObjectMgr.SetAuxiliaryFileEntry(SystemInstances.Engine.Projects.PrimaryProject.Handle, Path.GetFileName(stFile), new MemoryStream(content));
		}
	}
}
