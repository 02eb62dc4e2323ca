// Stand-in for the outside safety parameter tool: opening a view records the files it was given.
using System;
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
		}
	}
}
