// Stand-in for the host platform: the commands of the main window's project tree: its context menu (the
// commands visible there, Rename, Delete), F2 and Del, Project > Update device... and Project > Scan for devices.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceScan;

namespace _3S.CoDeSys.Core.Views
{
	/// <summary>A plain dialog listing lines; OK takes the line selected.</summary>
	public class ListDialog : Form
	{
		public readonly ListBox List = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };

		public ListDialog(string stTitle, IEnumerable<string> lines, bool bChoose)
		{
			Text = stTitle;
			Size = new Size(500, 350);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
			List.Items.AddRange(lines.Cast<object>().ToArray());
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.Add(ok);
			if (bChoose) buttons.Controls.Add(new Button { Text = "Cancel", DialogResult = DialogResult.Cancel });
			if (bChoose) List.DoubleClick += (s, e) => { if (List.SelectedIndex >= 0) DialogResult = DialogResult.OK; };
			Controls.Add(List);
			Controls.Add(buttons);
			AcceptButton = ok;
		}
	}

	public partial class MainFrame
	{
		private static IProject PrimaryProject => SystemInstances.Engine.Projects.PrimaryProject;

		/// <summary>The object selected in the project tree, else Guid.Empty.</summary>
		private static Guid Selected => PrimaryProject?.SelectedSVNodes.Select(n => n.ObjectGuid).FirstOrDefault() ?? Guid.Empty;

		private void InitTree()
		{
			_tree.ContextMenuStrip = new ContextMenuStrip();
			_tree.ContextMenuStrip.Opening += (s, e) => e.Cancel = !FillContextMenu(_tree.ContextMenuStrip);
			_tree.MouseDown += (s, e) => { if (e.Button == MouseButtons.Right && _tree.GetNodeAt(e.Location) != null) _tree.SelectedNode = _tree.GetNodeAt(e.Location); };
			_tree.AfterLabelEdit += (s, e) =>
			{
				_tree.LabelEdit = false;
				e.CancelEdit = e.Label != null && !Run(() => SystemInstances.ObjectMgr.RenameObject(PrimaryProject.Handle, (Guid)e.Node.Tag, e.Label));
				_tree.Focus(); // the tree keeps the focus after a refusal's message (under Mono it lost it, the message shown while the edit ended)
			};
			_tree.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.F2) Rename();
				else if (e.KeyCode == Keys.Delete) Delete(Selected);
			};
		}

		/// <summary>The label of the selected node is edited, where the object can be renamed (not on a click, which opens or selects).</summary>
		private void Rename()
		{
			if (_tree.SelectedNode == null || !CanRename(Selected)) return;
			_tree.LabelEdit = true;
			_tree.SelectedNode.BeginEdit();
		}

		/// <summary>The profile's commands visible in a context menu for the selection, then Rename and Delete; no menu without a selection.</summary>
		private bool FillContextMenu(ContextMenuStrip menu)
		{
			menu.Items.Clear();
			if (Selected == Guid.Empty) return false;
			ICommandManager2 commandMgr = (ICommandManager2)SystemInstances.Engine.CommandManager;
			foreach (Guid guid in ComponentManager.Singleton.GetActiveTypes(typeof(ICommand)))
			{
				ICommand command = commandMgr.GetCommand(guid);
				if (command.IsVisible(true)) menu.Items.Add(command.Name, null, (s, e) => commandMgr.ExecuteCommand(guid, null)).Enabled = command.Enabled;
			}
			if (menu.Items.Count > 0) menu.Items.Add(new ToolStripSeparator());
			menu.Items.Add("&Rename", null, (s, e) => Rename()).Enabled = CanRename(Selected);
			menu.Items.Add("&Delete", null, (s, e) => Delete(Selected));
			return true;
		}

		/// <summary>The object's CanRename where it has one (the objects' IObject member), else yes.</summary>
		private static bool CanRename(Guid objectGuid)
		{
			IObject obj = PrimaryProject == null ? null : SystemInstances.ObjectMgr.GetObjectToRead(PrimaryProject.Handle, objectGuid)?.Object;
			System.Reflection.PropertyInfo canRename = obj?.GetType().GetProperty("CanRename");
			return obj != null && (canRename == null || (bool)canRename.GetValue(obj));
		}

		/// <summary>Removes the object and its children.</summary>
		private static void Delete(Guid objectGuid)
		{
			if (objectGuid != Guid.Empty) Run(() => SystemInstances.ObjectMgr.RemoveObject(PrimaryProject.Handle, objectGuid));
		}

		/// <summary>Runs the action; a refusal or failure is shown as an error message.</summary>
		private static bool Run(Action action)
		{
			try
			{
				action();
				return true;
			}
			catch (Exception exc)
			{
				SystemInstances.Engine.MessageService.Error(exc.Message);
				return false;
			}
		}

		/// <summary>The device selected in the project tree; without one the user is told to select one.</summary>
		private static IDeviceObject SelectedDevice()
		{
			IDeviceObject device = Selected == Guid.Empty ? null : SystemInstances.ObjectMgr.GetObjectToRead(PrimaryProject.Handle, Selected).Object as IDeviceObject;
			if (device == null) SystemInstances.Engine.MessageService.Error("Select a device in the project tree.");
			return device;
		}

		/// <summary>Project > Update device...: the selected device takes the description the user picks from the repository; its editor,
		/// if open, saves its pages first and then shows the updated device.</summary>
		private void OnUpdateDevice(object sender, EventArgs e)
		{
			IDeviceObject device = SelectedDevice();
			if (device == null) return;
			KeyValuePair<string, string>[] devices = Host.DeviceRepository.Devices.ToArray();
			using (ListDialog dialog = new ListDialog("Update device", devices.Select(d => d.Value + " (" + d.Key + ")"), true))
			{
				dialog.List.SelectedIndex = Array.FindIndex(devices, d => d.Key == device.DeviceIdentification.Id);
				if (dialog.ShowDialog(this) != DialogResult.OK || dialog.List.SelectedIndex < 0) return;
				Guid selected = Selected;
				Host.DeviceEditorView editor = _editor.Controls.OfType<Host.DeviceEditorView>().FirstOrDefault(v => v.ObjectGuid == selected);
				_tree.Focus(); // the focus leaves the editor's pages first (under Mono a disposed focused page left the tree taking no keys)
				editor?.Dispose();
				Run(() => Host.DeviceRepository.UpdateDevice(PrimaryProject.Handle, selected, devices[dialog.List.SelectedIndex].Key));
				if (editor != null) OpenDevice(selected);
			}
		}

		/// <summary>Project > Scan for devices: the profile's scanner gateways scan from the selected device; the devices found are listed.</summary>
		private void OnScan(object sender, EventArgs e)
		{
			IDeviceObject device = SelectedDevice();
			if (device == null) return;
			List<string> found = new List<string>();
			ComponentManager componentMgr = ComponentManager.Singleton;
			foreach (Guid gateway in componentMgr.GetActiveTypes(typeof(IScannerGateway)))
				if (!Run(() => found.AddRange(((IScannerGateway)componentMgr.CreateInstance(gateway)).ScanForDevices(device).Select(Describe)))) return;
			using (ListDialog dialog = new ListDialog("Scan for devices", found, false)) dialog.ShowDialog(this);
		}

		/// <summary>A device found: its type, vendor and parameters.</summary>
		private static string Describe(ScannerDeviceItem item)
		{
			return string.Format("{0} (vendor {1}, type {2}){3}", item.DeviceType, item.iVendorId, item.iDeviceType, string.Concat(item.AdditionalParams.Select(p => string.Format(", {0} = {1}", p.lParameterID, p.stValue))));
		}
	}
}
