// The main window's project tree (stand-in): its context menu, F2 and Del keys and the Project menu's device
// items, driven as a user drives them, in-process with the plug-ins as the program loads them.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.Host;
using DRAVEVIO.LegacyPLCNode;
using Xunit;

namespace Tests
{
	public class MainWindowTests : IDisposable
	{
		static IObjectManager ObjectMgr => SystemInstances.ObjectMgr;
		static MainFrame Frame => (MainFrame)SystemInstances.Engine.Frame;
		static TreeView Tree => Host.Find<TreeView>(Frame);

		public void Dispose() { Frame.Hide(); }

		/// <summary>Lets the program idle once, as between a user's actions (the tree shows the project then): a modal loop that ends at its first idle.</summary>
		static void Idle()
		{
			using (Form idle = new Form { ShowInTaskbar = false })
			{
				EventHandler close = (s, e) => idle.Close();
				Application.Idle += close;
				idle.ShowDialog();
				Application.Idle -= close;
			}
		}

		/// <summary>The object's node in the shown main window, selected as a click selects it.</summary>
		internal static TreeNode Select(Guid objectGuid)
		{
			Frame.Show();
			Idle();
			TreeNode node = Tree.Nodes.Find(objectGuid.ToString(), true).Single();
			Tree.SelectedNode = node;
			return node;
		}

		internal static void Menu(string stMenu, string stItem)
		{
			ToolStripMenuItem menu = Frame.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(i => i.Text == stMenu);
			menu.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == stItem).PerformClick();
		}

		/// <summary>The tree's context menu, opened; its item texts and enabled states.</summary>
		internal static ToolStripItem[] ContextMenu()
		{
			Tree.ContextMenuStrip.Show(Tree, Point.Empty);
			ToolStripItem[] items = Tree.ContextMenuStrip.Items.Cast<ToolStripItem>().ToArray();
			Tree.ContextMenuStrip.Close();
			return items;
		}

		internal static void Key(Keys key) { typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Tree, new object[] { new KeyEventArgs(key) }); }

		[Fact]
		public void ContextMenu_ListsCommandsVisibleForSelection_CreateConfigurationDataRunsOnLegacyNode()
		{
			Guid plc;
			IMetaObject node = LegacyPlcNodeTests.NewPlc(out plc);
			Select(plc);
			Assert.Equal(new[] { "&Rename", "&Delete" }, ContextMenu().Select(i => i.Text));
			Select(node.ObjectGuid);
			ToolStripItem[] items = ContextMenu();
			Assert.Equal(new[] { SystemInstances.Engine.CommandManager.GetCommand(new Guid("{A765CF96-ABC1-45b7-BEAC-0C18DFD224AB}")).Name, "", "&Rename", "&Delete" }, items.Select(i => i.Text));
			Assert.False(items[2].Enabled); // a legacy PLC logic node can't be renamed
			items[0].PerformClick();
			Assert.True(File.Exists(((LegacyPLCLogic)node.Object).ProjectInfo.ConfigFilePath));
		}

		[Fact]
		public void Rename_F2_EmptyNameRefusedWithMessage_NewNameOfPlcMovesItsLegacyFolder()
		{
			Guid plc;
			string stFolder = Path.GetDirectoryName(((LegacyPLCLogic)LegacyPlcNodeTests.NewPlc(out plc).Object).ProjectInfo.V23ProjectPath);
			TreeNode tree = Select(plc);
			Directory.CreateDirectory(stFolder.Replace("AC500 PLC", "Line1")); // an empty folder left at the new name
			StringWriter messages = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(messages);
			Host.OnDialog<Form>(box => box.Close());
			try
			{
				foreach (string stName in new[] { "", "Line1" })
				{
					Key(Keys.F2);
					Assert.True(tree.IsEditing);
					Host.Find<TextBox>(Tree).Text = stName;
					tree.EndEdit(false);
				}
			}
			finally { Console.SetError(error); }
			Assert.Contains("Name is empty.", messages.ToString());
			Assert.Equal("Line1", ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, plc).Name);
			Assert.False(Directory.Exists(stFolder));
			Assert.True(Directory.Exists(stFolder.Replace("AC500 PLC", "Line1")));
		}

		[Fact]
		public void Delete_DelKey_RemovesDeviceWithItsChildren_LegacyFolderDeleted()
		{
			Guid plc;
			string stFolder = Path.GetDirectoryName(((LegacyPLCLogic)LegacyPlcNodeTests.NewPlc(out plc).Object).ProjectInfo.V23ProjectPath);
			Assert.True(Directory.Exists(stFolder));
			Select(plc);
			Key(Keys.Delete);
			Assert.Empty(ObjectMgr.GetAllObjects(SystemInstances.Engine.Projects.PrimaryProject.Handle));
			Assert.False(Directory.Exists(stFolder));
		}

		[Fact]
		public void AddDevice_AfterCloseAndNew_GoesToTopOfNewProject()
		{
			Guid plc;
			Select(LegacyPlcNodeTests.NewPlc(out plc).ObjectGuid);
			Menu("&File", "&Close");
			int nProject = Host.NewProject().Handle;
			ToolStripMenuItem project = Frame.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(i => i.Text == "&Project");
			ToolStripMenuItem addDevice = project.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == "&Add device");
			project.ShowDropDown();
			addDevice.ShowDropDown();
			addDevice.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "AC500 PROFIBUS master").PerformClick();
			project.HideDropDown();
			Assert.Equal(Guid.Empty, ObjectMgr.GetMetaObjectStub(nProject, ObjectMgr.GetAllObjects(nProject).Single()).ParentObjectGuid);
		}
	}
}
