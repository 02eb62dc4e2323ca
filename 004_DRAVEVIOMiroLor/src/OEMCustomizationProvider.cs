/*
 * Answers the host's customization queries for the null section. HasValue reports the keys Icon,
 * ProductName, ProductPathComponent and AboutDialog, and GetValue serves them. Any other key, or a
 * non-null section, gives false or null.
 */
using System.IO;
using System.Reflection;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core;
using DRAVEVIO.MiroLor.Properties;

namespace DRAVEVIO.MiroLor
{
	[TypeGuid("{E20D20A6-9539-45ca-BFD8-3A68CD68AD45}")]
	public class OEMCustomizationProvider : IOEMCustomizationProvider
	{
		public bool HasValue(string stSection, string stKey)
		{
			if ((stSection == null) && (stKey == "Icon")) return true;
			if ((stSection == null) && (stKey == "ProductName")) return true;
			if ((stSection == null) && (stKey == "ProductPathComponent")) return true;
			if ((stSection == null) && (stKey == "AboutDialog")) return true;
			return false;
		}
		public object GetValue(string stSection, string stKey)
		{
			if ((stSection == null) && (stKey == "Icon")) return Resources.DRAVEVIO;
			if ((stSection == null) && (stKey == "ProductName")) return "Control Builder Plus";
			// The entry executable's file name without its extension, e.g. App.exe gives App.
			if ((stSection == null) && (stKey == "ProductPathComponent")) return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
			if ((stSection == null) && (stKey == "AboutDialog"))
			{
				// Builds a new dialog on each call. The image path is the executable's path with a
				// .gif extension, e.g. App.exe gives App.gif in the same folder.
				AboutDialog dialog = new AboutDialog();
				string stBitmapPath = Path.ChangeExtension(Assembly.GetEntryAssembly().Location, ".gif");
				dialog.InitializeLifetimeService(stBitmapPath);
				return dialog;
			}
			return null;
		}
	}
}
