// Stand-in for the host platform: the device editor. For each connector of a device it shows the
// pages of the connector editor that the IConnectorEditorFactory plug-in with the best GetMatch makes.
// It is one of the editor manager's open editors: File > Save saves its connector editors first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.Host
{
	public class DeviceEditorView : TabControl, IConnectorEditorFrame, IParameterSetEditorFrame2, IEditor
	{
		private readonly int _nProjectHandle;
		private readonly Guid _objectGuid;
		private bool _bRaising, _bShowing, _bModifying;

		public DeviceEditorView(int nProjectHandle, Guid objectGuid)
		{
			_nProjectHandle = nProjectHandle;
			_objectGuid = objectGuid;
			Dock = DockStyle.Fill;
			IDeviceObject device = GetAssociatedDeviceObject(false);
			List<IConnectorEditor> editors = new List<IConnectorEditor>();
			foreach (IConnector connector in device.Connectors)
			{
				IConnectorEditor editor = CreateConnectorEditor(device, connector);
				if (editor == null) continue;
				editor.ConnectorId = connector.ConnectorId;
				editor.ConnectorEditorFrame = this;
				editors.Add(editor);
				editor.Reload();
			}
			Editors = editors.ToArray();
			ShowPages();
			DataElement.ValueChanged += OnValueChanged;
			SystemInstances.ObjectMgr.ProjectClosing += OnProjectClosing;
			EditorManager editorMgr = (EditorManager)SystemInstances.Engine.EditorManager;
			editorMgr.Editors.Add(this);
			Disposed += (s, e) =>
			{
				DataElement.ValueChanged -= OnValueChanged;
				SystemInstances.ObjectMgr.ProjectClosing -= OnProjectClosing;
				editorMgr.Editors.Remove(this);
				foreach (IConnectorEditor editor in Editors) editor.ConnectorEditorFrame = null; // a closed editor hears no more events
			};
		}

		public int ProjectHandle => _nProjectHandle;
		public Guid ObjectGuid => _objectGuid;
		public IMetaObject GetObjectToRead() { return SystemInstances.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid); }
		public IMetaObject GetObjectToModify() { return SystemInstances.ObjectMgr.GetObjectToModify(_nProjectHandle, _objectGuid); }
		void IEditor.Reload() { UpdatePages(null); }

		/// <summary>Saves the connector editors, the numbers typed into their pages included; a commit commits the device
		/// they took for modification (the object-modified event).</summary>
		public void Save(bool bCommit)
		{
			ValidateNumbers(this);
			foreach (IConnectorEditor editor in Editors) editor.Save(bCommit);
			IMetaObject mo = bCommit && _bModifying ? GetObjectToModify() : null;
			if (mo == null) return;
			_bModifying = false;
			SystemInstances.ObjectMgr.SetObject(mo, true, this);
		}

		private static readonly MethodInfo s_validateEditText = typeof(UpDownBase).GetMethod("ValidateEditText", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Each number box takes the number typed into it, as leaving it does (under Mono a box keeps its old
		/// value until it is validated, and a box need not be left before a save).</summary>
		private static void ValidateNumbers(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				if (control is NumericUpDown) s_validateEditText.Invoke(control, null);
				else ValidateNumbers(control);
			}
		}

		/// <summary>The editors of the device's connectors, in the connectors' order.</summary>
		public IConnectorEditor[] Editors { get; }

		/// <summary>The editor of the active profile's factory with the best match; null when every factory declines (-1).</summary>
		public static IConnectorEditor CreateConnectorEditor(IDeviceObject device, IConnector connector)
		{
			ComponentManager componentMgr = ComponentManager.Singleton;
			IConnectorEditorFactory best = null;
			int nBest = -1;
			foreach (KeyValuePair<Guid, PlugInInformation> type in componentMgr.PlugInCache.Types)
			{
				if (!typeof(IConnectorEditorFactory).IsAssignableFrom(type.Value.Type) || componentMgr.ActiveProfile.GetVersionConstraint(type.Key) == null) continue;
				IConnectorEditorFactory factory = (IConnectorEditorFactory)componentMgr.CreateInstance(type.Key);
				int nMatch = factory.GetMatch(device, connector);
				if (nMatch > nBest) { best = factory; nBest = nMatch; }
			}
			return best?.Create(device, connector, null);
		}

		public event ParameterChangedEventHandler ParameterChanged;

		/// <summary>Closing the project closes its editor.</summary>
		private void OnProjectClosing(object sender, ProjectClosingEventArgs e) { if (e.ProjectHandle == _nProjectHandle) Dispose(); }

		/// <summary>A changed value of the device reloads the pages; a change made while they reload raises nothing more.</summary>
		private void OnValueChanged(object sender, EventArgs e)
		{
			IDeviceObject device = GetAssociatedDeviceObject(false);
			if (_bRaising || device == null || !device.Connectors.Cast<IConnector>().SelectMany(c => c.HostParameterSet.Cast<IDataElement>()).Any(p => Holds(p, sender))) return;
			_bRaising = true;
			try { ParameterChanged?.Invoke(this, new ParameterChangedEventArgs()); }
			finally { _bRaising = false; }
		}

		private static bool Holds(IDataElement element, object changed)
		{
			return element == changed || element.SubElements.Cast<IDataElement>().Any(e => Holds(e, changed));
		}

		public IConnector GetConnector(int nConnectorId, bool bToModify)
		{
			return GetAssociatedDeviceObject(bToModify)?.Connectors.Cast<IConnector>().FirstOrDefault(c => c.ConnectorId == nConnectorId);
		}

		public Control Control => this;
		public void UpdatePages(IConnectorEditor changed) { ShowPages(); }

		/// <summary>A tab for each page the editors show now; the page that was selected stays selected.</summary>
		private void ShowPages()
		{
			Control selected = SelectedTab?.Controls.Cast<Control>().FirstOrDefault();
			if (ContainsFocus) Focus(); // the focus leaves the pages first: a page taken away with the focused control selects another control, which (under Mono) asks for a tab already gone
			_bShowing = true;
			TabPages.Clear();
			foreach (IEditorPage page in Editors.SelectMany(e => e.Pages))
			{
				TabPage tab = new TabPage(page.PageName) { AutoScroll = true };
				tab.Controls.Add(page.Control);
				TabPages.Add(tab);
				if (page.Control == selected) SelectedTab = tab;
			}
			_bShowing = false;
		}

		/// <summary>Leaving a page or closing the editor commits the editors' changes; closing disposes them.</summary>
		protected override void OnDeselecting(TabControlCancelEventArgs e)
		{
			if (!_bShowing) Save(true);
			base.OnDeselecting(e);
		}

		protected override void Dispose(bool bDisposing)
		{
			if (bDisposing && Editors != null)
			{
				Save(true);
				foreach (IConnectorEditor editor in Editors) (editor as IDisposable)?.Dispose();
			}
			base.Dispose(bDisposing);
		}

		public IDeviceObject GetAssociatedDeviceObject(bool bToModify)
		{
			_bModifying |= bToModify;
			IMetaObject mo = bToModify ? SystemInstances.ObjectMgr.GetObjectToModify(_nProjectHandle, _objectGuid) : SystemInstances.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
			return mo?.Object as IDeviceObject;
		}
	}
}
