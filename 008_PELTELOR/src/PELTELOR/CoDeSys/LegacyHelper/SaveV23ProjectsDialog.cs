/*
 * Provides a dialog that lists V2.3 project objects with a check image, so the user can choose
 * which ones to save. Initialize fills a V23ProjectsModel with one flat V23ProjectNode per object
 * GUID, reading each object's name once, and binds the model to the tree view. Clicking a row's
 * image area flips its check state, and the new state is applied to all selected rows when the
 * clicked row is selected. V23ProjectsToSave then returns the GUIDs of the checked nodes in list
 * order. The shared checked and unchecked images come from the static Common class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using PELTELOR.ElreVia.GarnoRen;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.PlcLogicObject;
using ErrorLogging;

namespace PELTELOR.ElreVia.LegacyHelper
{
	#region Dialog

	public class SaveV23ProjectsDialog : Form
	{
		#region Variables and properties

		/// <summary>
		/// Created with the dialog but holds no columns or rows until Initialize runs.
		/// </summary>
		V23ProjectsModel _projectsModel = new V23ProjectsModel();
		List<Guid> _objGuids = new List<Guid>();

		#endregion

		public SaveV23ProjectsDialog()
		{
			InitializeComponent();
		}

		#region Methods

		/// <summary>
		/// Must be called before the dialog is shown. Calling it twice adds a second column and
		/// duplicate rows. A view 300 pixels wide gets a 280-pixel column.
		/// </summary>
		internal void Initialize(int nProjectHandle, Guid[] objGuids)
		{
			_projectsModel.InitializeSave(nProjectHandle, objGuids);
			_v23ProjectsView.Model = _projectsModel;
			_v23ProjectsView.Columns[0].Width = _v23ProjectsView.Width - 20;
		}

		/// <summary>
		/// Reads the check states at the moment of the call and returns an empty array when nothing
		/// is checked.
		/// </summary>
		public Guid[] V23ProjectsToSave
		{
			get
			{
				return _projectsModel.GetCheckedItems();
			}
		}

		# region Tree model interactions

		/// <summary>
		/// Only left clicks on a row count, and only inside the first 20 pixels of column 0 where
		/// the check image is drawn.
		/// </summary>
		private void OnV23ProjectsMouseDown(object sender, MouseEventArgs e)
		{
			TreeTableViewNode node = _v23ProjectsView.GetNodeAt(e.X, e.Y);
			if (node != null && e.Button == MouseButtons.Left)
			{
				Rectangle cellBounds = node.GetBounds(0, CellBoundsPortion.Whole);
				Rectangle imageBounds = new Rectangle(cellBounds.X, cellBounds.Y, 20, cellBounds.Height);
				// For a cell starting at X=40, clicks at X=40 to X=59 toggle the row, while a
				// click at X=60 or beyond does nothing.
				if (imageBounds.Contains(e.X, e.Y))
				{
					try
					{
						_v23ProjectsView.BeginUpdate();
						ITreeTableNode modelNode = _v23ProjectsView.GetModelNode(node);
						bool bNewCheck = !_projectsModel.IsChecked(modelNode);

						_projectsModel.SetCheck(modelNode, bNewCheck);
						// When the clicked row is part of the selection, every selected row takes
						// the clicked row's new state, so mixed rows become uniform.
						if (node.Selected)
						{
							foreach (TreeTableViewNode selectedNode in _v23ProjectsView.SelectedNodes)
							{
								ITreeTableNode selectedModelNode = _v23ProjectsView.GetModelNode(selectedNode);
								_projectsModel.SetCheck(selectedModelNode, bNewCheck);
							}
						}
					}
					finally
					{
						_v23ProjectsView.EndUpdate();
					}
				}
			}
		}

		/// <summary>
		/// The focused node's current state decides the new state, which is then applied to each
		/// selected node. The focused node changes only if it is selected.
		/// </summary>
		private void ToggleSelection()
		{
			TreeTableViewNode focusedNode = _v23ProjectsView.FocusedNode;
			ITreeTableNode modelNode = _v23ProjectsView.GetModelNode(focusedNode);

			bool bNewCheck = !_projectsModel.IsChecked(modelNode);

			foreach (TreeTableViewNode selectedNode in _v23ProjectsView.SelectedNodes)
			{
				ITreeTableNode selectedModelNode = _v23ProjectsView.GetModelNode(selectedNode);
				_projectsModel.SetCheck(selectedModelNode, bNewCheck);
			}
		}

		#endregion

		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveV23ProjectsDialog));
			this._v23ProjectsView = new _3S.CoDeSys.Controls.Controls.TreeTableView();
			this._saveButton = new System.Windows.Forms.Button();
			this._v23ProjectsLabel = new System.Windows.Forms.Label();
			this._v23ProjectsGroupBox = new System.Windows.Forms.GroupBox();
			this._v23ProjectsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// _v23ProjectsView
			// 
			resources.ApplyResources(this._v23ProjectsView, "_v23ProjectsView");
			this._v23ProjectsView.BackColor = System.Drawing.SystemColors.Window;
			this._v23ProjectsView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this._v23ProjectsView.DoNotShrinkColumnsAutomatically = false;
			this._v23ProjectsView.GridLines = false;
			this._v23ProjectsView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this._v23ProjectsView.HideSelection = true;
			this._v23ProjectsView.ImmediateEdit = false;
			this._v23ProjectsView.Indent = 20;
			this._v23ProjectsView.KeepColumnWidthsAdjusted = false;
			this._v23ProjectsView.Model = null;
			this._v23ProjectsView.MultiSelect = true;
			this._v23ProjectsView.Name = "_v23ProjectsView";
			this._v23ProjectsView.OpenEditOnDblClk = false;
			this._v23ProjectsView.ReadOnly = false;
			this._v23ProjectsView.Scrollable = true;
			this._v23ProjectsView.ShowLines = true;
			this._v23ProjectsView.ShowPlusMinus = true;
			this._v23ProjectsView.ShowRootLines = true;
			this._v23ProjectsView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnV23ProjectsMouseDown);
			// 
			// _saveButton
			// 
			resources.ApplyResources(this._saveButton, "_saveButton");
			this._saveButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._saveButton.Name = "_saveButton";
			this._saveButton.UseVisualStyleBackColor = true;
			// 
			// _v23ProjectsLabel
			// 
			resources.ApplyResources(this._v23ProjectsLabel, "_v23ProjectsLabel");
			this._v23ProjectsLabel.Name = "_v23ProjectsLabel";
			// 
			// _v23ProjectsGroupBox
			// 
			resources.ApplyResources(this._v23ProjectsGroupBox, "_v23ProjectsGroupBox");
			this._v23ProjectsGroupBox.Controls.Add(this._v23ProjectsLabel);
			this._v23ProjectsGroupBox.Controls.Add(this._saveButton);
			this._v23ProjectsGroupBox.Controls.Add(this._v23ProjectsView);
			this._v23ProjectsGroupBox.Name = "_v23ProjectsGroupBox";
			this._v23ProjectsGroupBox.TabStop = false;
			// 
			// SaveV23ProjectsDialog
			// 
			this.AcceptButton = this._saveButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this._v23ProjectsGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SaveV23ProjectsDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this._v23ProjectsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Controls

		private _3S.CoDeSys.Controls.Controls.TreeTableView _v23ProjectsView;
		private System.Windows.Forms.Button _saveButton;
		private System.Windows.Forms.Label _v23ProjectsLabel;
		private System.Windows.Forms.GroupBox _v23ProjectsGroupBox;

		#endregion	

		#region Member Variables

		private System.ComponentModel.IContainer components = null;

		#endregion
	}

	#endregion

	#region Helper Classes

	/// <summary>
	/// Represents one V2.3 project object as a flat, read-only leaf with no children.
	/// </summary>
	class V23ProjectNode : ITreeTableNode
	{
		#region Variables and properties

		V23ProjectNode _parentNode = null;
		Guid _objGuid = Guid.Empty;
		string _stObjName = string.Empty;
		/// <summary>
		/// Starts as true, so every listed project is checked until the user clears it.
		/// </summary>
		bool _bChecked = true;

		#endregion

		internal V23ProjectNode(Guid objGuid, string stObjName) 
		{
			_objGuid = objGuid;
			_stObjName = stObjName;
		}

		public bool Checked
		{
			get
			{
				return _bChecked;
			}
			set
			{
				_bChecked = value;
			}
		}

		public Guid ObjGuid
		{
			get
			{
				return _objGuid;
			}
		}

		public string ObjName
		{
			get
			{
				return _stObjName;
			}
		}

		#region ITreeTableNode Members

		public int ChildCount
		{
			get
			{
				return 0;
			}
		}

		public ITreeTableNode GetChild(int nIndex)
		{
			return null;
		}

		public int GetIndex(ITreeTableNode node)
		{
			return -1;
		}

		/// <summary>
		/// Column 0 combines the check image with the object name captured at construction. Any
		/// other column index throws.
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			// Column 0: Image
			if (nColumnIndex == 0)
			{
				Image image;
				if (this._bChecked)
					image = Common.IMAGE_CHECKED;
				else
					image = Common.IMAGE_UNCHECKED;

				return new IconLabelTreeTableViewCellData(
					image, 
					_stObjName);
			}
			throw new ArgumentOutOfRangeException("nColumnIndex");
		}

		public bool HasChildren
		{
			get
			{
				return false;
			}
		}

		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		public ITreeTableNode Parent
		{
			get
			{
				return this._parentNode;
			}
		}

		public void SetValue(int nColumnIndex, object value)
		{
			throw new InvalidOperationException("This node is read-only.");
		}

		public void SwapChildren(int nIndex1, int nIndex2)
		{
		}

		#endregion

		#region Methods

		private void FillChildNodes()
		{
		}

		#endregion
	}

	class V23ProjectsModel : DefaultTreeTableModel
	{
		/// <summary>
		/// Adds the model's single column, then adds one root node per GUID in the given order,
		/// with each object opened for reading only to get its name.
		/// </summary>
		internal void InitializeSave(int nProjectHandle, Guid[] objGuids)
		{
			AddColumn(string.Empty, 
				System.Windows.Forms.HorizontalAlignment.Left, 
				IconLabelTreeTableViewRenderer.NormalString, 
				TextBoxTreeTableViewEditor.TextBox
				, false);

			IMetaObject metaObj = null;
			foreach (Guid objGuid in objGuids)
			{
				metaObj = SystemInstances.ObjectMgr.GetObjectToRead(nProjectHandle, objGuid);
				V23ProjectNode node = new V23ProjectNode(objGuid, metaObj.Name);
				AddRootNode(node);
			}
		}

		internal void SetCheck(ITreeTableNode node, bool bCheck)
		{
			if (node == null)
				return;

			if (node is V23ProjectNode)
			{
				V23ProjectNode objNode = (V23ProjectNode)node;
				objNode.Checked = bCheck;
				// The change event carries the node's index under the sentinel so the view can
				// redraw that row's check image.
				this.RaiseChanged(new TreeTableModelEventArgs(null, this.Sentinel.GetIndex(objNode), objNode));
			}
		}

		internal bool IsChecked(ITreeTableNode node)
		{
			if (node == null)
				return false;

			if (node is V23ProjectNode)
			{
				V23ProjectNode objNode = (V23ProjectNode)node;
				return objNode.Checked;
			}

			return false;
		}

		/// <summary>
		/// Walks the sentinel's root nodes in order. The cast relies on InitializeSave having added
		/// only V23ProjectNode instances.
		/// </summary>
		internal Guid[] GetCheckedItems()
		{
			List<Guid> objList = new List<Guid>();
			for (int i = 0; i < this.Sentinel.ChildCount; i++)
			{
				V23ProjectNode node = (V23ProjectNode)this.Sentinel.GetChild(i);
				if (node.Checked)
					objList.Add(node.ObjGuid);
			}

			Guid[] objGuids = new Guid[objList.Count];
			objList.CopyTo(objGuids);
			return objGuids;
		}
	}

	/// <summary>
	/// Both images are built from icon resources once, when the class is first used, and are shared
	/// by every node.
	/// </summary>
	static class Common
	{
		#region Images

		internal static Image IMAGE_CHECKED = Bitmap.FromHicon(global::DRAVEVIO.LegacyHelper.Properties.Resources.Checked.Handle);
		internal static Image IMAGE_UNCHECKED = Bitmap.FromHicon(global::DRAVEVIO.LegacyHelper.Properties.Resources.Unchecked.Handle);

		#endregion

	}

	#endregion
}
