// Stand-in for the host platform: the device editor's plug-in interfaces for connector editors.
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.DeviceEditor
{
	/// <summary>True hides the parameter from the generic parameter editor.</summary>
	public delegate bool HideParameterDelegate(int nParameterId, string[] componentPath);

	public class ParameterChangedEventArgs : EventArgs
	{
	}

	public delegate void ParameterChangedEventHandler(object sender, ParameterChangedEventArgs e);

	public interface IParameterSetEditorFrame
	{
		event ParameterChangedEventHandler ParameterChanged;
	}

	/// <summary>What an editor page reaches of the opened device.</summary>
	public interface IConnectorEditorFrame : IParameterSetEditorFrame
	{
		IConnector GetConnector(int nConnectorId, bool bToModify);
		IDeviceObject GetAssociatedDeviceObject(bool bToModify);
		Control Control { get; }
	}

	public interface IParameterSetEditorFrame2 : IParameterSetEditorFrame
	{
		/// <summary>Shows the pages again (after a connector editor changed what it shows).</summary>
		void UpdatePages(IConnectorEditor editor);
	}

	/// <summary>A connector editor that decides whether its pages are shown.</summary>
	public interface IVisibleEditor
	{
		bool IsHidden { get; }
	}

	public interface IEditorPage
	{
		void Reload();
		Control Control { get; }
		Icon Icon { get; }
		string PageName { get; }
	}

	public interface IEditorPageAppearance
	{
		string PageIdentifier { get; }
	}

	public interface IBaseDeviceEditor
	{
	}

	public interface IConnectorEditor
	{
		bool HideGenericEditor { get; }
		IEditorPage[] Pages { get; }
		IConnectorEditorFrame ConnectorEditorFrame { get; set; }
		int ConnectorId { get; set; }
		HideParameterDelegate GetParameterFilter();
		/// <summary>Called once the editor has its frame and connector id: it (re)builds its pages.</summary>
		void Reload();
		void Save(bool bCommit);
	}

	/// <summary>A plug-in making the editor of a connector; the one with the best GetMatch (-1: none) is used.</summary>
	public interface IConnectorEditorFactory
	{
		IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter);
		int GetMatch(IDeviceObject deviceObject, IConnector connector);
	}
}
