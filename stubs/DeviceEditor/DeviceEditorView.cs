// Stand-in for the host platform: the device editor. For each connector of a device it shows the
// pages of the connector editor that the IConnectorEditorFactory plug-in with the best GetMatch makes,
// and for a connector with channels its I/O Mapping page.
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
			_mappingPages = device.Connectors.Cast<IConnector>().Where(c => IoAddresses.Channels(c).Any()).Select(c => new IoMappingPage(this, c.ConnectorId)).ToArray();
			ShowPages();
			DataElement.ValueChanged += OnValueChanged;
			SystemInstances.ObjectMgr.ProjectClosing += OnProjectClosing;
			((IObjectManager5)SystemInstances.ObjectMgr).ObjectRemoving2 += OnObjectRemoving;
			EditorManager editorMgr = (EditorManager)SystemInstances.Engine.EditorManager;
			editorMgr.Editors.Add(this);
			Disposed += (s, e) =>
			{
				DataElement.ValueChanged -= OnValueChanged;
				SystemInstances.ObjectMgr.ProjectClosing -= OnProjectClosing;
				((IObjectManager5)SystemInstances.ObjectMgr).ObjectRemoving2 -= OnObjectRemoving;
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
			foreach (IoMappingPage page in _mappingPages) page.EndEdit();
			foreach (IConnectorEditor editor in Editors) editor.Save(bCommit);
			IMetaObject mo = bCommit && _bModifying ? GetObjectToModify() : null;
			if (mo == null) return;
			_bModifying = false;
			SystemInstances.ObjectMgr.SetObject(mo, true, this);
		}

		private static readonly MethodInfo s_validateEditText = typeof(UpDownBase).GetMethod("ValidateEditText", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>Each enabled number box takes the number typed into it, as leaving it does (under Mono a box keeps its old
		/// value until it is validated, and a box need not be left before a save). A disabled box, which takes no typing, is
		/// left as its page set it (under Mono validating it puts 0 into its empty text, which the page's next reload keeps).</summary>
		private static void ValidateNumbers(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				if (!(control is NumericUpDown)) ValidateNumbers(control);
				else if (control.Enabled) s_validateEditText.Invoke(control, null);
			}
		}

		/// <summary>The editors of the device's connectors, in the connectors' order.</summary>
		public IConnectorEditor[] Editors { get; }

		private readonly IoMappingPage[] _mappingPages;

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

		/// <summary>Removing its device (or a device above it) closes the editor.</summary>
		private void OnObjectRemoving(object sender, ObjectRemovingEventArgs e) { if (e.ProjectHandle == _nProjectHandle && e.ObjectGuid == _objectGuid) Dispose(); }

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

		/// <summary>Shows the pages the editors show now; a page not shown before is reloaded first, as opening the editor
		/// reloads its pages (the online page shown after a login then reads the login).</summary>
		public void UpdatePages(IConnectorEditor changed)
		{
			Control[] shown = TabPages.Cast<TabPage>().SelectMany(t => t.Controls.Cast<Control>()).ToArray();
			foreach (IEditorPage page in Editors.SelectMany(e => e.Pages).Where(p => !shown.Contains(p.Control))) page.Reload();
			ShowPages();
		}

		/// <summary>A tab for each page the editors show now, then the I/O Mapping pages: the pages that stay keep their tabs, in their
		/// order, a page that comes gets a tab and a page that goes loses its own; the page that was selected stays selected.</summary>
		private void ShowPages()
		{
			Control selected = SelectedTab?.Controls.Cast<Control>().FirstOrDefault();
			if (ContainsFocus || Contains(FindForm()?.ActiveControl)) Focus(); // the focus leaves the pages first, also where the window's active control is on a page without the focus (after a dialog): a page taken away with the active control selects another control, which (under Mono) asks for a tab already gone
			_bShowing = true;
			foreach (IoMappingPage page in _mappingPages) page.Fill();
			KeyValuePair<string, Control>[] pages = Editors.SelectMany(e => e.Pages).Select(p => new KeyValuePair<string, Control>(p.PageName, p.Control))
				.Concat(_mappingPages.Select(p => new KeyValuePair<string, Control>("I/O Mapping", p))).ToArray();
			TabPage[] gone = TabPages.Cast<TabPage>().Where(t => !pages.Any(p => t.Controls.Contains(p.Value))).ToArray();
			TabPage first = TabPages.Cast<TabPage>().Except(gone).FirstOrDefault();
			if (gone.Contains(SelectedTab) && first != null) SelectedTab = first; // in place of a selected page that goes, the first one that stays
			foreach (TabPage tab in gone) TabPages.Remove(tab);
			for (int i = 0; i < pages.Length; i++)
			{
				TabPage tab = TabPages.Cast<TabPage>().FirstOrDefault(t => t.Controls.Contains(pages[i].Value));
				if (tab == null)
				{
					tab = new TabPage(pages[i].Key) { AutoScroll = true };
					tab.Controls.Add(pages[i].Value);
					TabPages.Insert(i, tab);
				}
				if (pages[i].Value == selected && SelectedTab != tab) SelectedTab = tab;
			}
			_bShowing = false;
		}

		/// <summary>An I/O Mapping page shows the addresses as they are now.</summary>
		protected override void OnSelected(TabControlEventArgs e)
		{
			(e.TabPage?.Controls.Cast<Control>().FirstOrDefault() as IoMappingPage)?.Fill();
			base.OnSelected(e);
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

	/// <summary>
	/// The I/O Mapping page of a connector with channels: each channel's name, type and IEC address as assigned, and the
	/// variable the user types there, which becomes the channel's variable mapping.
	/// </summary>
	public class IoMappingPage : DataGridView
	{
		private readonly DeviceEditorView _view;
		private readonly int _nConnectorId;
		private bool _bFilling;

		internal IoMappingPage(DeviceEditorView view, int nConnectorId)
		{
			_view = view;
			_nConnectorId = nConnectorId;
			Dock = DockStyle.Fill;
			AllowUserToAddRows = AllowUserToDeleteRows = RowHeadersVisible = false;
			AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			foreach (string stColumn in new[] { "Channel", "Type", "Address", "Variable" })
				Columns[Columns.Add(stColumn, stColumn)].ReadOnly = stColumn != "Variable";
			CellValueChanged += (s, e) =>
			{
				if (!_bFilling && e.RowIndex >= 0) ((IoMapping)IoAddresses.Channels(_view.GetConnector(_nConnectorId, true)).ElementAt(e.RowIndex).IoMapping).Variable = ((string)Rows[e.RowIndex].Cells[3].Value ?? string.Empty).Trim();
			};
		}

		/// <summary>A row for each channel as the device holds it now (a variable being typed is taken first).</summary>
		internal void Fill()
		{
			EndEdit();
			_bFilling = true;
			Rows.Clear();
			foreach (IParameter channel in IoAddresses.Channels(_view.GetConnector(_nConnectorId, false)))
				Rows.Add(channel.VisibleName, ((IDataElement2)channel).HasBaseType ? channel.BaseType : "STRUCT", channel.IoMapping.IecAddress, ((IoMapping)channel.IoMapping).Variable);
			_bFilling = false;
		}
	}
}
