using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Utilities;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary>
	/// Editor page listing the startup SDOs or IDNs of a slave.
	/// </summary>
	public class EtherCATSDOPage : System.Windows.Forms.UserControl, IEditorPage, IEditorPageAppearance
	{
		/// <summary>
		/// TreeTableView
		/// </summary>
		private TreeTableView _parametersTree;
		/// <summary> 
		/// Parent editor frame
		/// </summary>
		private IConnectorEditorFrame _ParentFrame;
		private int _ConnectorId;
		private System.Windows.Forms.Button _btMoveUp;
		private System.Windows.Forms.Button _btMoveDown;
		private System.Windows.Forms.Button _btNew;
		private System.Windows.Forms.Button _btDelete;
		private System.Windows.Forms.Button _btEdit;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// set to true if the set of SDO objects changed in XML, the page's 
		/// key change or the page have to be redrawed
		/// next time the page is shown, the reload method called once
		/// </summary>
		private bool _bReload;
		/// <summary>
		/// use this flag while page gets reloaded, so _model.SetProjectChanged is not called by UI events
		/// </summary>
		private bool _bReloadActive;
		/// <summary>
		/// is complete access possible? Set form data with or without this flag
		/// </summary>
		private bool _bCompleteAccessAvailable;
		/// <summary>
		/// Private _model field
		/// </summary>
		private RemoteDeviceSDOConfigModel _model;

		private _3S.CoDeSys.DeviceObject.IDeviceObject _readdevice;
		/// <summary>
		/// Needed in Save 
		/// </summary>
		private bool _bChanged;

		private EthercatSlaveConnectorEditor _editor;

		private XMLFileHelper _helper;
		private bool _bIsSercos;
		private bool _bEditAccepted;
		

		/// <summary>
		/// Get or set the parent frame of the editor. Never set by the editor!
		/// </summary>
		public _3S.CoDeSys.DeviceEditor.IConnectorEditorFrame ConnectorEditorFrame
		{
			get
			{
				return _ParentFrame;
			}
			set
			{
				if (value == null && _ParentFrame != null)
				{
					// Unregister to changed events before connection to frame is reseted.
					_ParentFrame.ParameterChanged -= new _3S.CoDeSys.DeviceEditor.ParameterChangedEventHandler(_ehParameterChanged);
					return;
				}
				_ParentFrame = value;
					// Register to changed events when connection to frame is initialized.
				_ParentFrame.ParameterChanged += new _3S.CoDeSys.DeviceEditor.ParameterChangedEventHandler(_ehParameterChanged);
			}
		}

		/// <summary>
		/// Gets or sets the id of the connector this page is assigned to
		/// </summary>
		public int ConnectorId
		{
			get
			{
				return _ConnectorId;
			}
			set
			{
				_ConnectorId = value;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public EtherCATSDOPage()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EtherCATSDOPage));
			this._parametersTree = new _3S.CoDeSys.Controls.Controls.TreeTableView();
			this._btMoveUp = new System.Windows.Forms.Button();
			this._btMoveDown = new System.Windows.Forms.Button();
			this._btNew = new System.Windows.Forms.Button();
			this._btDelete = new System.Windows.Forms.Button();
			this._btEdit = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// _parametersTree
			// 
			resources.ApplyResources(this._parametersTree, "_parametersTree");
			this._parametersTree.BackColor = System.Drawing.SystemColors.Window;
			this._parametersTree.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._parametersTree.DoNotShrinkColumnsAutomatically = false;
			this._parametersTree.GridLines = true;
			this._parametersTree.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this._parametersTree.HideSelection = false;
			this._parametersTree.ImmediateEdit = true;
			this._parametersTree.Indent = 20;
			this._parametersTree.KeepColumnWidthsAdjusted = false;
			this._parametersTree.Model = null;
			this._parametersTree.MultiSelect = true;
			this._parametersTree.Name = "_parametersTree";
			this._parametersTree.OpenEditOnDblClk = true;
			this._parametersTree.ReadOnly = false;
			this._parametersTree.Scrollable = true;
			this._parametersTree.ShowLines = true;
			this._parametersTree.ShowPlusMinus = true;
			this._parametersTree.ShowRootLines = true;
			this._parametersTree.SelectionChanged += new System.EventHandler(this._parametersTree_SelectionChanged);
			this._parametersTree.DoubleClick += new System.EventHandler(this._parametersTree_DoubleClick);
			this._parametersTree.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._parametersTree_KeyPress);
			this._parametersTree.KeyUp += new System.Windows.Forms.KeyEventHandler(this._parametersTree_KeyUp);
			this._parametersTree.AfterEditAccepted += new _3S.CoDeSys.Controls.Controls.TreeTableViewEditEventHandler(this._parametersTree_AfterEditAccepted);
			// 
			// _btMoveUp
			// 
			resources.ApplyResources(this._btMoveUp, "_btMoveUp");
			this._btMoveUp.Name = "_btMoveUp";
			this._btMoveUp.Click += new System.EventHandler(this._btMoveUp_Click);
			// 
			// _btMoveDown
			// 
			resources.ApplyResources(this._btMoveDown, "_btMoveDown");
			this._btMoveDown.Name = "_btMoveDown";
			this._btMoveDown.Click += new System.EventHandler(this._btMoveDown_Click);
			// 
			// _btNew
			// 
			resources.ApplyResources(this._btNew, "_btNew");
			this._btNew.Name = "_btNew";
			this._btNew.Click += new System.EventHandler(this._btNew_Click);
			// 
			// _btDelete
			// 
			resources.ApplyResources(this._btDelete, "_btDelete");
			this._btDelete.Name = "_btDelete";
			this._btDelete.Click += new System.EventHandler(this._btDelete_Click);
			// 
			// _btEdit
			// 
			resources.ApplyResources(this._btEdit, "_btEdit");
			this._btEdit.Name = "_btEdit";
			this._btEdit.Click += new System.EventHandler(this._btEdit_Click);
			// 
			// EtherCATSDOPage
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this._btEdit);
			this.Controls.Add(this._btDelete);
			this.Controls.Add(this._btNew);
			this.Controls.Add(this._btMoveDown);
			this.Controls.Add(this._btMoveUp);
			this.Controls.Add(this._parametersTree);
			this.Name = "EtherCATSDOPage";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.EtherCATSDOPage_Paint);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Adjusts the widths of all columns of the tree.
		/// </summary>
		private void AdjustColumnWidths()
		{
			for (int columnIndex = 0; columnIndex < this._parametersTree.Columns.Count; columnIndex ++)
				this._parametersTree.AdjustColumnWidth(columnIndex, true);
		}

		/// <summary>
		/// called when the SDO object list changed and the page have to be reloaded
		/// </summary>
		private void _ehParameterChanged(object sender, _3S.CoDeSys.DeviceEditor.ParameterChangedEventArgs e)
		{
			_bReload = true;
		}

		#region "public methods"

		internal EthercatSlaveConnectorEditor Editor
		{
			get
			{
				return _editor;
			}
			set
			{
				_editor = value;
			}
		}

		/// <summary>
		/// Called by editor frame when it needs us to update our page, this is used when something
		/// major changes from the outside (like loading a new configuration file).
		/// </summary>
		public void Reload()
		{
			// While this flag is set, SetProjectChange ignores UI events, so rebuilding the tree
			// never marks the configuration as changed.
			_bReloadActive = true;
			try
			{
				if (_editor != null)
				{
					_bIsSercos = _editor.XmlHelper.HasSercos();
				}

				this._model = new RemoteDeviceSDOConfigModel(this._parametersTree, _bIsSercos);
				this._parametersTree.Model = _model;
				
				// Passing false is the read variant; Save passes true when it fetches the device
				// object for writing.
				_readdevice = ConnectorEditorFrame.GetAssociatedDeviceObject(false);
				_helper = new XMLFileHelper(_readdevice);
				
				// this is used for the SDO selection dialog... 
				_editor.XmlHelper.CreateObjectDirectoryFromXML();

				if (_helper != null)
				{
					if (_bIsSercos)
					{
						_helper.LoadIDNFromConfig();
					}
					else
					{
						_helper.LoadSDOFromConfig();
					}
				}
		
				// check complete access enabling
				IConnector conn = ConnectorEditorFrame.GetConnector(ConnectorId, false);

				// Complete access stays at its previous value when the parameter is absent, empty
				// or not a valid boolean, because TryParse writes false only on a parse attempt.
				if (conn.HostParameterSet.Contains((long)ETCConstants.ETC_COMPLETEACCESS))
				{
					IParameter param = conn.HostParameterSet.GetParameter((long)ETCConstants.ETC_COMPLETEACCESS);
					if (!String.IsNullOrEmpty(param.Value))
					{
						Boolean.TryParse(param.Value, out _bCompleteAccessAvailable);
					}
				}

				ShowSDOList();
				// select first node of the tree - when there are nodes available
				if (null != _parametersTree.TopNode)
				{
					try 
					{
						_parametersTree.TopNode.Selected = true;
					}
					catch 
					{
					}
				}
				else 
				{
					SwitchOnOffButtons(false);
				}
			}
			finally
			{
				// Reset in finally so a failing load never leaves the page ignoring later user
				// edits.
				_bReloadActive = false;
			}
		}

		private void ShowSDOList()
		{
			if (_helper != null)
			{
				ArrayList list;
				if (_helper.HasSercos())
				{
					list = _helper.GetIDNList;
				}
				else
				{
					list = _helper.GetSDOList;
				}
				ArrayList odListList = _helper.CreateObjectDirectoryFromXML();
				if (list != null  )
				{
					for(int i = 0; i < list.Count; i++)
					{
						SDOITEM item = (SDOITEM)list[i];
						// Enum texts are copied from the object directory to each listed item with
						// the same index and subindex; a later match overwrites an earlier one,
						// and an empty table never replaces existing texts.
						if (odListList != null)
						{
							foreach(ArrayList odList in odListList)
							{
								foreach(SDOITEM odItem in odList)
								{
									if(item.uiIndex == odItem.uiIndex && item.usSubIndex == odItem.usSubIndex)
									{
										if (odItem.htEnumTexts != null && odItem.htEnumTexts.Count > 0)
											item.htEnumTexts = odItem.htEnumTexts;
									}
								}
							}
						}
						_model.AddSDONode(item);
					}
				}
				AdjustColumnWidths();
			}
		}

		private void SaveSDOList(ArrayList sdoList)
		{
			// write current values to file
			sdoList.Clear();
			// The list is rebuilt from the visible root order, so the saved order is the order
			// shown in the tree.
			for(int i = 0; i < GetNodeCount(); i++)
			{
				SDONode node = GetNode(i);
				if (node == null)
				{
					// A node that is not an SDONode ends the copy early, leaving the list
					// truncated at that point.
					return;
				}
				SDOITEM item= node.ItemData;
				sdoList.Add(item);
			}
		}
		/// <summary>
		/// Write the file
		/// </summary>
		/// <param name="bCommit"> If false, the editors are shut down without saving the values. </param>
		public void Save(bool bCommit)
		{
			// The flag is cleared before writing, so a failing save will not be retried by a later
			// Save unless something changes again.
			if (bCommit && _bChanged)
			{
				_bChanged = false;
				IDeviceObject devEntry = ConnectorEditorFrame.GetAssociatedDeviceObject(true);
				XMLFileHelper helper = new XMLFileHelper(devEntry);
				if (_bIsSercos)
				{
					SaveSDOList(helper.GetIDNList);
					helper.SaveIDNToConfig();
				}	
				else
				{
					SaveSDOList(helper.GetSDOList);
					helper.SaveSDOToConfig();
				}

			}
		}

		#endregion

		#region "private methods"

		/// <summary>
		/// Called when things change, e.g. tree nodes are added, renamed, etc.
		/// </summary>
		private void SetProjectChange(object sender, EventArgs e)
		{
			// Only user actions outside a reload count as changes; asking for the connector with
			// true is done together with setting the flag.
			if (!this._bReloadActive)
			{
				_bChanged = true;
				ConnectorEditorFrame.GetConnector(ConnectorId, true);
			}
		}

		#endregion

		#region "IEditorPage Members"

		public System.Windows.Forms.Control Control
		{
			get
			{
				return this;
			}
		}

		public System.Drawing.Icon Icon
		{
			get
			{
				return null;
			}
		}

		public string PageName
		{
			get
			{
				return Strings.EtherCATSDOPageName;
			}
		}
		#endregion

		/// <summary>
		/// Get the selected node 
		/// </summary>
		/// <returns>The selected node, or null if none or read-only</returns>
		private SDONode GetSelectedNode()
		{
			SDONode node = null;
			if (_parametersTree.SelectedNodes.Count == 0)
			{
				return null;
			}

			try
			{
				TreeTableViewNode viewNode = _parametersTree.SelectedNodes[0];
				node = (SDONode)_parametersTree.GetModelNode(viewNode);
				// Read-only nodes count as no selection, which keeps edit and the buttons off for
				// them.
				if (node.ReadOnly)
				{
					// readonly node may not be edited
					return null;
				}
			}
			catch
			{
				return null;
			}

			return node;
		}

		/// <summary>
		/// Get all selected nodes 
		/// </summary>
		/// <returns>
		/// Array of the selected nodes, or null if none is selected</returns>
		private SDONode[] GetSelectedNodes()
		{
			// return values of all selected nodes in a DataElement array
			if (_parametersTree.SelectedNodes.Count == 0)
			{
				return null;
			}

			// Unlike GetSelectedNode, this includes read-only nodes, so move and delete act on
			// them too.
			SDONode[] node = new SDONode[_parametersTree.SelectedNodes.Count];
                        int i = 0;
			for(; i < _parametersTree.SelectedNodes.Count; i++)
			{
				node[i] = (SDONode)_parametersTree.GetModelNode(_parametersTree.SelectedNodes[i]);
			}

			return node;
		}
		private SDONode GetNode(int iIndex)
		{
			TreeTableViewNode treenode = _parametersTree.Nodes[iIndex];
			return (_parametersTree.GetModelNode(treenode) as SDONode);
		}
		private int GetNodeCount()
		{
			return _parametersTree.Nodes.Count;
		}

		private void SwitchOnOffButtons(bool bOn)
		{
			if (bOn)
			{
				_btMoveUp.Enabled = true;
				_btMoveDown.Enabled = true;
				_btDelete.Enabled = true;
				_btEdit.Enabled = true;
			}
			else
			{
				_btMoveUp.Enabled = false;
				_btMoveDown.Enabled = false;
				_btDelete.Enabled = false;
				_btEdit.Enabled = false;
			}
		}
		private void SelectNode(int iIndex)
		{
			try
			{
				// An index beyond the last node, as after deleting the tail, leaves nothing
				// selected and turns the buttons off.
				if (_parametersTree.Nodes.Count > iIndex)
				{
					this._parametersTree.Nodes[iIndex].Selected = true;
					this._parametersTree.Nodes[iIndex].EnsureVisible(0);
					
				}
				else
				{
					SwitchOnOffButtons(false);
				}
			}
			catch
			{
				SwitchOnOffButtons(false);
			}
		}

		private void ChangeLineNumbers()
		{
			for (int i = 0; i < GetNodeCount(); i++)
			{
				// Line numbers are 1-based and follow the visible order: node 0 gets line 1, node
				// 4 gets line 5.
				GetNode(i).ItemData.uiLine = (uint)(i + 1);
			}
			_model.Invalidate();
		}


		// event handlers

		#region "Edit SDO"
		private void _btNew_Click(object sender, System.EventArgs e)
		{
			SDOITEM item = new SDOITEM();
			item.uiIndex = 0;
			item.usSubIndex = 0;
			item.sName = "";
			item.sValue="";
			item.sDataType = "";
			item.sComment = "";
			item.bAbortWhenError = false;
			SDOITEM[] items = null;

			if (_bIsSercos)  // put up an idn selection dialog
			{
				EthercatIDNSelect dlg = new EthercatIDNSelect();
				if (_editor.XmlHelper != null)
				{
					dlg.LoadXMLFile(_editor.XmlHelper, false);
				}
				dlg.SetFormData(item);
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					// get the selected IDNs from e.g. "S-0-0019;S-0-0021;S-0-0023"
					int numberSelected = dlg.GetNumberSelected();
					if (numberSelected > 1)
					{
						items = new SDOITEM[numberSelected];
						dlg.GetFormData(items);
					}
					else
					{
						items = new SDOITEM[1];
						items[0] = new SDOITEM();
						dlg.GetFormData(items[0]);
					}
				}
			}
			else
			{
				EthercatSDOSelect dlg = new EthercatSDOSelect();
				if (_editor.XmlHelper != null)
				{
					dlg.LoadXMLFile(_editor.XmlHelper, false);
					// send the current item with initial data to the dialog
					// if the nodeset does not contain the object, the user can enter the data (subindex, datatype)
					dlg.SetFormData(item, _bCompleteAccessAvailable);
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						// get the selected SDOs -multiple selection might have delivered more than one
						// get the selected SDOs from e.g. "1000.0;1008.0;1005.0"
						int numberSelected = dlg.GetNumberSelected();
						if (numberSelected > 1)
						{
							items = new SDOITEM[numberSelected];
							dlg.GetFormData(items);
						}
						else
						{
							items = new SDOITEM[1];
							items[0] = new SDOITEM();
							dlg.GetFormData(items[0]);
						}
					}
				}
			}
			if(items != null)
			{
				// Items go in at the selected node's line, pushing it down; with lines 3 and a
				// selection of three items they get lines 3, 4, 5 and are inserted at indices 2,
				// 3, 4. With no selection they are appended.
				if (items.Length > 1)
				{
					// insert SDOs from the selected item uiLine number on, but then subtract 1 because the 
					// index IS the line minus 1
					SDONode selectedNode = GetSelectedNode();
					for (int index = 0; index < items.Length; index ++)
					{
						if(null != selectedNode)
						{
							items[index].uiLine = selectedNode.ItemData.uiLine + (uint)index;
							_model.InsertSDONode((int)items[index].uiLine-1,items[index]);
						}
						else
						{
							items[index].uiLine = (uint)(GetNodeCount()+1);
							_model.AddSDONode(items[index]);
						}
					}
					// Renumbering after insertion makes every uiLine match its new position again
					// before the last inserted item is selected by its line.
					ChangeLineNumbers();
					SelectNode((int)items[items.Length-1].uiLine-1);
				}
				else
				{
					SDONode selectedNode = GetSelectedNode();
					if(null != selectedNode)
					{
						items[0].uiLine = selectedNode.ItemData.uiLine ;
						_model.InsertSDONode((int)items[0].uiLine-1, items[0]);
					}
					else
					{
						items[0].uiLine = (uint)(GetNodeCount()+1);
						_model.AddSDONode(items[0]);
					}
					ChangeLineNumbers();
					SelectNode((int)items[0].uiLine-1);
				}

				// set project changed manually here because _model.AddSDONode does not fire a changed event
				SetProjectChange(sender, e);
			}
		}

		private void _btMoveUp_Click(object sender, System.EventArgs e)
		{
			SDONode[] nodes = GetSelectedNodes();
			if (nodes == null)
			{
				return;
			}
			SDOITEM item = null;
			for(int iCnt = 0; iCnt < nodes.Length; iCnt++)
			{
				item = nodes[iCnt].ItemData;
				// Line 1 cannot move up. The node above is at index uiLine - 2, since index is
				// line minus one.
				if (item.uiLine > 1)
				{
					SDONode nodeabove = GetNode((int)item.uiLine-2);
					if (nodeabove == null)
					{
						return;
					}

					SDOITEM itemabove = nodeabove.ItemData;
					itemabove.uiLine++;
					item.uiLine--;
				}
			
				// a sort is required to show the correct logical order
				_model.Sort(null, true, new ComparerNode());
			}
			SetProjectChange(sender, e);
			for(int iCnt = 0; iCnt < nodes.Length; iCnt++)
			{
				item = nodes[iCnt].ItemData;
				if(item != null)
				{
					SelectNode((int)item.uiLine-1);
				}
			}
		}
		
		/// <summary>
		/// Orders nodes by uiLine ascending; anything that is not an SDONode compares as equal.
		/// </summary>
		private class ComparerNode : IComparer
		{

			public int Compare(object x, object y)
			{
				try
				{
					SDONode str1 = (SDONode)x;
					SDONode str2 = (SDONode)y;

					if (str1.ItemData.uiLine == str2.ItemData.uiLine)
					{
						return 0;
					}
					else if (str1.ItemData.uiLine < str2.ItemData.uiLine)
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}
				catch
				{
					return 0;
				}
			}
		}

		private void _btMoveDown_Click(object sender, System.EventArgs e)
		{
			SDONode[] nodes = GetSelectedNodes();
			if (nodes == null)
			{
				return;
			}
			SDOITEM item = null;
			// Walking the selection from the end keeps a moved node from being swapped again with
			// a selected neighbour that already moved.
			for(int iCnt = nodes.Length-1; iCnt >=0; iCnt--)
			{
				item = nodes[iCnt].ItemData;
				// The last line cannot move down; the node below is at index uiLine, one past its
				// own index.
				if (item.uiLine < (uint)GetNodeCount())
				{
					SDONode nodebelow = GetNode((int)item.uiLine);
					if (nodebelow == null)
					{
						return;
					}

					SDOITEM itembelow = nodebelow.ItemData;
					itembelow.uiLine--;
					item.uiLine++;
					// a sort is required to show the correct logical order
					_model.Sort(null, true, new ComparerNode());
				}
			}
			SetProjectChange(sender, e);
			for(int iCnt = 0; iCnt < nodes.Length; iCnt++)
			{
				item = nodes[iCnt].ItemData;
				if(item != null)
				{
					SelectNode((int)item.uiLine-1);
				}
			}
		}
		private void _btDelete_Click(object sender, System.EventArgs e)
		{
			SDONode[] nodes = GetSelectedNodes();
			if (nodes != null)
			{
				PromptResult result = SystemInstances.Engine.MessageService.Prompt(Strings.DeleteSDO, PromptChoice.YesNo, PromptResult.Yes);
				if (result == PromptResult.Yes)
				{
					if (nodes != null)
					{
						for(int iCnt = 0; iCnt < nodes.Length; iCnt ++)
						{
							_model.RemoveNode(nodes[iCnt]);
						}
						ChangeLineNumbers();
						// Lines were renumbered after removal, so this selects the item that now
						// sits where the first deleted node was.
						SelectNode((int)nodes[0].ItemData.uiLine-1);
						SetProjectChange(sender, e);
					}
				}
			}
		}

		private void _btEdit_Click(object sender, System.EventArgs e)
		{
			SDONode node = GetSelectedNode();
			if (node != null)
			{
				SDOITEM item = node.ItemData;
				bool isChanged = false;
				if (_bIsSercos) // put up an idn selection dialog
				{
					EthercatIDNSelect dlg = new EthercatIDNSelect();
					if (_editor.XmlHelper != null)
					{
						dlg.LoadXMLFile(_editor.XmlHelper, false);
					}
					dlg.SetFormData(item);
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						SetProjectChange(sender, e);
						dlg.GetFormData(item);
						isChanged = true;
					}
				}
				else
				{
					EthercatSDOSelect dlg = new EthercatSDOSelect();
					if (_editor.XmlHelper != null)
					{
						dlg.LoadXMLFile(_editor.XmlHelper, false);
					}
					dlg.SetFormData(item, _bCompleteAccessAvailable);
					if (dlg.ShowDialog(this) == DialogResult.OK)
					{
						SetProjectChange(sender, e);
						dlg.GetFormData(item);
						isChanged = true;
					}
				}
				if (isChanged)
				{
					try
					{
						_parametersTree.BeginUpdate();
						// RaiseChanged is wrapped in BeginUpdate and EndUpdate so the view redraws
						// the edited row once.
						_model.RaiseChanged(node);
						SetProjectChange(sender, e);
					}
					finally
					{
						_parametersTree.EndUpdate();
					}
				}
			}
		}
		#endregion

		private void _parametersTree_SelectionChanged(object sender, System.EventArgs e)
		{
			SDONode node = GetSelectedNode();
			if (node != null) 
			{
				SwitchOnOffButtons(true);
			}
			else
			{
				SwitchOnOffButtons(false);
			}
			// Any selection change clears the flag, so a stale accepted edit cannot swallow a
			// later Delete key.
			_bEditAccepted = false;
		}

		private void EtherCATSDOPage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Reload runs on the next paint after a parameter change, not from the event itself,
			// so several changes cost one reload.
			if (_bReload)
			{
				Reload();
				_bReload = false;
			}
		}

		private void _parametersTree_DoubleClick(object sender, System.EventArgs e)
		{
			SDONode node = GetSelectedNode();
			if (node != null) 
			{
				_btEdit_Click(sender, e);
			}
		}

		private void _parametersTree_AfterEditAccepted(object sender, TreeTableViewEditEventArgs e)
		{
			SetProjectChange(sender, e);
			// Marks that the key that ended an in-place edit must not also be handled as a command
			// in KeyUp.
			_bEditAccepted = true;
		}

		private void _parametersTree_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// The key release that finished an edit is consumed once, so the Delete that was part
			// of the editing does not delete the row.
			if (_bEditAccepted)
			{
				_bEditAccepted = false;
				return;
			}
			if ( e.KeyCode == Keys.Delete )
			{
				_btDelete_Click(sender, new EventArgs());
			}
		}

		private void _parametersTree_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// edit item by pressing the enter key
			if ((e.KeyChar == '\r'))
			{
				_btEdit_Click(sender, new EventArgs());
				// Marked handled so the Enter key does not reach the tree as well after opening
				// the edit dialog.
				e.Handled = true;
			}
		}

		#region IEditorPageAppearance Members

		public string PageIdentifier
		{
			get
			{
				return "EthercatSDOEditorPage";
			}
		}

		#endregion
	}

	#region Renderers
	/// <summary>
	/// Erzeugt eine einfache Renderkomponente, um normale Strings zu zeichenen.
	/// </summary>
	internal class MyLabelTreeTableViewRenderer : LabelTreeTableViewRenderer
	{
		public MyLabelTreeTableViewRenderer(bool bPathEllipses) : base(bPathEllipses)
		{
		}

		/// <summary>
		/// return the brush for the currently rendered node, adjust color if Node is ReadOnly
		/// </summary>
		/// <param name="node"> The node currently rendered. </param>
		/// <param name="nColumnIndex"> The column currently rendered. </param>
		/// <returns> The <see cref="Brush"/> used to draw the label text. </returns>
		protected override Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex)
		{
			SDONode entry = node.View.GetModelNode(node) as SDONode;
			if (entry != null)
			{
				if (entry.ReadOnly)
				{
					// Read-only rows are drawn in a lightened version of the view's text colour;
					// this brush is created on every call and not disposed here.
					return new SolidBrush(ControlPaint.LightLight(node.View.ForeColor));
				}
			}
			return base.GetForeColorBrush(node, nColumnIndex);
		}

		/// <summary>
		/// RO wrapper
		/// </summary>
		static public ITreeTableViewRenderer NormalString
		{
			get{ return s_normalString; }
		}
		static private ITreeTableViewRenderer s_normalString = new MyLabelTreeTableViewRenderer(false);
	}

	/// <summary>
	/// This class implements ITreeTableViewRenderer, and renders checkbox string-values.
	/// </summary>
	internal class MyCheckBoxTreeTableViewRenderer : CheckBoxTreeTableViewRenderer
	{

		/// <summary>
		/// Draws a checkbox in the correct position
		/// </summary>
		public override void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

			// a checkbox!
			object sub = node.CellValues[nColumnIndex];
            var pos = node.GetBounds(nColumnIndex, CellBoundsPortion.Value);
			if (sub is bool)
			{
				// select the correct image
				Image img = (bool)sub ? s_checkedImage : s_uncheckedImage;
				// The image is centred in the cell; a non-bool cell value draws nothing.
				g.DrawImageUnscaled
					(img,
					pos.Left + (pos.Width - img.Width) / 2,
					pos.Top + (pos.Height - img.Height) / 2,
					img.Width,
					img.Height);
				SDONode entry = node.View.GetModelNode(node) as SDONode;
				if (entry != null)
				{
					if (entry.ReadOnly)
					{
						// A translucent layer in the background colour at alpha 160 greys out the
						// checkbox image of read-only rows.
						using (Brush brush = new SolidBrush(Color.FromArgb(160, node.View.BackColor)))
						{
							g.FillRectangle(brush,
								pos.Left + (pos.Width - img.Width) / 2,
								pos.Top + (pos.Height - img.Height) / 2,
								img.Width,
								img.Height);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// RO wrapper
		/// </summary>
		static public ITreeTableViewRenderer CheckBox
		{
			get { return s_checkBox; }
		}
		static Image s_checkedImage = ResourceHelper.LoadBitmap(typeof(TreeTableView), "_3S.CoDeSys.Controls.Controls.Checked.bmp", Point.Empty);
		static Image s_uncheckedImage = ResourceHelper.LoadBitmap(typeof(TreeTableView), "_3S.CoDeSys.Controls.Controls.Unchecked.bmp", Point.Empty);
		static ITreeTableViewRenderer s_checkBox = new MyCheckBoxTreeTableViewRenderer();
	}
	#endregion
}
