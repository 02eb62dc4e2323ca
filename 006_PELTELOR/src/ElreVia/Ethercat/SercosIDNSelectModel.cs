using System;
using System.Windows.Forms;
using System.Collections;

// TreeTableView
using _3S.CoDeSys.Controls.Controls;

namespace PELTELOR.ElreVia.Ethercat
{
	/// <summary> 
	/// Implementation class derived from _3S.CoDeSys.Controls.TreeTableView.ITreeTableModel for managing control data. 
	/// </summary>
	internal class SercosIDNSelectModel : AbstractTreeTableModel
	{
		/// <summary>
		/// Initialize data 
		/// </summary>
		public SercosIDNSelectModel(TreeTableView view) 
		{
			_view = view;

			// Create columns ------------------------------------------------
			UnderlyingModel.AddColumn(Strings.TreetableColumnIDN, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
			UnderlyingModel.AddColumn(Strings.TreetableColumnName, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
			UnderlyingModel.AddColumn(Strings.TreetableColumnType, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
			UnderlyingModel.AddColumn(Strings.TreetableColumnDefault, HorizontalAlignment.Right, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
		}

		/// <summary>
		/// Add root node 
		/// </summary>
		/// <returns> The created root node. </returns>
		public IDNSelectNode AddIDNRootNode(SDOITEM item)
		{
			IDNSelectNode node = null;
			try 
			{
				_view.BeginUpdate();

				// The node constructor links itself into the parent's child list; a null parent
				// makes it a root, so only the model's root list holds it.
				node = new IDNSelectNode(item, this, null);
				// AddRootNode is what makes the view see a root; children instead announce
				// themselves through RaiseInserted.
				UnderlyingModel.AddRootNode(node);
			}
			finally 
			{
				// EndUpdate runs in finally so a throwing constructor or model call never leaves
				// the view stuck in update mode.
				_view.EndUpdate();
			}
			
			return node;
		}

		/// <summary> 
		/// Add child node of parent 
		/// </summary>
		/// <param name="item"> The object to add. </param>
		/// <param name="parent"> The parent node to due add the child node to. </param>
		public void AddIDNChild(SDOITEM item, IDNSelectNode parent)
		{
			try 
			{
				_view.BeginUpdate();

				// Create list node
				IDNSelectNode node = new IDNSelectNode(item, this, parent);
				// The node is already in parent's child list by the constructor, so GetIndex
				// returns its real position; the inserted event must follow that add, or the index
				// would be -1.
				RaiseInserted(new TreeTableModelEventArgs(parent, parent.GetIndex(node),node));
			}
			finally 
			{
				_view.EndUpdate();
			}
		}
		
		/// <summary>
		/// TreeTableView
		/// </summary>
		public TreeTableView View 
		{
			get
			{
				return _view;
			}
		}

		TreeTableView			_view;
	}

	/// <summary> 
	/// Implementation class derived from _3S.CoDeSys.Controls.TreeTableView.TreeTableNode for managing node data. 
	/// In addition to the tree item, I also use an object list. 
	/// </summary>
	internal class IDNSelectNode : ITreeTableNode
	{
		/// <summary> Index of the IDN column. </summary>
		private const int COLUMN_INDEX = 0;
		/// <summary> Index of the  name column. </summary>
		private const int COLUMN_NAME = 1;
		/// <summary> Index of the type column. </summary>
		private const int COLUMN_TYPE = 2;
		/// <summary> Index of the default value column. </summary>
		private const int COLUMN_DEFAULT = 3;
		/// <summary> Index of the column for minimum value. </summary>
		private const int COLUMN_MINIMUM = 4;
		/// <summary> Index of the column for maximum value. </summary>
		private const int COLUMN_MAXIMUM = 5;
		/// <summary> Index of the unit column. </summary>
		private const int COLUMN_UNIT = 6;
		
		/// <summary> parameter node </summary>
		private SDOITEM _node;
		/// <summary>My model</summary>
		private SercosIDNSelectModel _model;
		/// <summary> child-list </summary>
		private ArrayList _children = new ArrayList();
		/// <summary> root node </summary>
		private IDNSelectNode _root;
		/// <summary> parent node </summary>
		private IDNSelectNode _parent;

		public SDOITEM ItemData
		{
			get
			{
				return _node;
			}
		}

		/// <summary> 
		/// Construction 
		/// </summary>
		public IDNSelectNode(SDOITEM item, SercosIDNSelectModel model, IDNSelectNode parent)
		{
			if (parent == null)
			{
				_root = this;
			}
			else 
			{
				// Adding to the parent's list here means every node built with a parent is counted
				// by the parent's ChildCount and GetChild at once, with no separate add step.
				parent._children.Add(this);
			}
			_node = item;
			_model = model;
			_parent = parent;
		}

		/// <summary> 
		/// Is called by the TreeTableView to get the cell data. 
		/// </summary>
		public object GetValue(int nColumnIndex)
		{
			switch(nColumnIndex)
			{
				// Only the first four columns match columns created by the model; the minimum,
				// maximum and unit indices fall to the default branch and throw.
				case COLUMN_INDEX: 
					// return the IDN in its display format
					IDN idn = new IDN();
					// The cast keeps only the low 16 bits of uiIndex, so an index above 65535
					// would be displayed as a different IDN.
					idn.Bin = (ushort)_node.uiIndex;
					return idn.ToString();
				case COLUMN_NAME:
					// return object name 
					return _node.sName;
				case COLUMN_TYPE:
					// return object type 
					return _node.sDataType;
				case COLUMN_DEFAULT:
					return _node.sDefault;
				default: 
					throw new ArgumentOutOfRangeException("nColumnIndex");
			}
		}
		/// <summary>
		/// Is there a children
		/// </summary>
		public bool HasChildren 
		{
			get 
			{
				return (this.ChildCount > 0);
			}
		}
		/// <summary>
		/// The count of children
		/// </summary>
		public int ChildCount 
		{
			get 
			{
				return _children.Count;
			}
		}
		/// <summary> 
		/// Called by the tree when a cell is changed. Not used here since I don't edit values here. 
		/// </summary>
		public void SetValue(int nColumnIndex, object value)
		{
			throw new System.InvalidOperationException("This cell is read-only.");
		}

		/// <summary>
		/// Get the index of a child object
		/// </summary>
		public int GetIndex(ITreeTableNode node)
		{
			return _children.IndexOf(node);
		}
		
		/// <summary>
		/// swap two children
		/// </summary>
		public void SwapChildren(int nIndex1, int nIndex2)
		{
		}

		/// <summary>
		/// Get the child object
		/// </summary>
		public ITreeTableNode GetChild(int nIndex)
		{
			// A negative index is not caught here and makes the ArrayList throw; only indices past
			// the end return null.
			if (nIndex < _children.Count)
			{
				return (ITreeTableNode)this._children[nIndex];
			}
			return null;
		}

		/// <summary>
		/// Is the column editable
		/// </summary>
		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}

		#region ITreeTableNode Members
		/// <summary>
		/// My parent
		/// </summary>
		public ITreeTableNode Parent
		{
			get
			{
				return _parent;
			}
		}
		
		#endregion
	}
}
