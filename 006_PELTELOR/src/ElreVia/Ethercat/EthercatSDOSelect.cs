using System;
using _3S.CoDeSys;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using System.Windows.Forms;
using System.Collections;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Controls;

namespace PELTELOR.ElreVia.Ethercat
{
	#region Dialog Model

	#region EthercatSDOSelectModel
	/// <summary>
	/// Model for <see cref="TreeTableView"/>
	/// </summary>
	internal class EthercatSDOSelectModel : AbstractTreeTableModel
	{
		TreeTableView _view;

		public EthercatSDOSelectModel (TreeTableView view)
		{
			_view = view;
			base.UnderlyingModel.AddColumn (Strings.TreetableColumnIndexSubIndex,
													  HorizontalAlignment.Left,
													  LabelTreeTableViewRenderer.NormalString,
													  TextBoxTreeTableViewEditor.TextBox,false );
			base.UnderlyingModel.AddColumn (Strings.TreetableColumnName,
													  HorizontalAlignment.Left,
													  LabelTreeTableViewRenderer.NormalString,
													  TextBoxTreeTableViewEditor.TextBox,false );
			base.UnderlyingModel.AddColumn (Strings.TreetableColumnFlags,
													 HorizontalAlignment.Left,
													 LabelTreeTableViewRenderer.NormalString,
													 TextBoxTreeTableViewEditor.TextBox,false );
			base.UnderlyingModel.AddColumn (Strings.TreetableColumnType,
													 HorizontalAlignment.Left,
													 LabelTreeTableViewRenderer.NormalString,
													 TextBoxTreeTableViewEditor.TextBox,false );
			base.UnderlyingModel.AddColumn (Strings.TreetableColumnDefault,
													 HorizontalAlignment.Left,
													 LabelTreeTableViewRenderer.NormalString,
													 TextBoxTreeTableViewEditor.TextBox,false );
		}
			
		public SDOSelectNode AddSDORootNode (SDOITEM item)
		{
			SDOSelectNode newRoot = null;
			try
			{
				// EndUpdate in the finally block runs even if the node constructor or AddRootNode
				// throws, so the view is never left frozen.
				_view.BeginUpdate ();//Don't let the GUI update while we construct the root node and its children
				newRoot = new SDOSelectNode (item, this, null);
				base.UnderlyingModel.AddRootNode (newRoot);
			}
			finally
			{
				_view.EndUpdate (); //Let the GUI update
			}
			return newRoot;
		}

		public void AddSDOChild(SDOITEM item, SDOSelectNode parent)
		{
			try
			{
				_view.BeginUpdate ();//Don't let the GUI update while we construct the root node and its children
				SDOSelectNode child = new SDOSelectNode (item, this, parent);
				// The child must already be in parent._children, which the constructor does, or
				// GetIndex returns -1 and the view gets a bad position.
				RaiseInserted ( new TreeTableModelEventArgs (
					parent, parent.GetIndex (child), child ));				
			}
			finally
			{
				_view.EndUpdate (); //Let the GUI update
			}
		}

		public TreeTableView View
		{
			get
			{
				return _view;
			}
		}
	}
	#endregion

	#region SDOSelectNode

	internal class SDOSelectNode : ITreeTableNode
	{
		private const int COLUMN_INDEX		= 0;
		private const int COLUMN_NAME		= 1;
		private const int COLUMN_FLAGS		= 2;
		private const int COLUMN_TYPE		= 3;
		private const int COLUMN_DEFAULT	= 4;

		private SDOITEM			_node;
		private EthercatSDOSelectModel	_model;
		private SDOSelectNode	_root;
		private SDOSelectNode	_parent;
		public SDOITEM ItemData
		{
			get
			{
				return _node;
			}
		}
		private System.Collections.ArrayList _children = new System.Collections.ArrayList();

		/// <summary>
		/// Initializes a new instance of the <see cref="SDOSelectNode"/> class.
		/// </summary>
		/// <param name="item">The object entry to be represented by this node.</param>
		/// <param name="model">The model this node belongs to.</param>
		/// <param name="parent">The parent node, or null for a root node.</param>
		public SDOSelectNode(SDOITEM item, EthercatSDOSelectModel model, SDOSelectNode parent)
		{
			// A root node is its own _root. A child adds itself to the parent's list here, so the
			// parent's GetIndex can find it before the insert event is raised.
			if ( parent == null )
				_root = this;
			else
				parent._children.Add (this);
			_node = item;
			_model = model;
			_parent = parent;
		}
		/// <summary>
		/// Gets the value for the column at <paramref name="nColumnIndex"/>.
		/// </summary>		
		public object GetValue (int nColumnIndex)
		{
			// The converter is asked for hexadecimal output, which matches the literal "16#00"
			// suffix appended to root indices below.
			IConverterToIEC lib = SystemInstances.LanguageModelMgr.GetConverterToIEC (true, true ,DisplayMode.Hexadecimal);

			string str;

			// Column numbers follow the AddColumn order in the model constructor. Reordering
			// either side without the other shows values under the wrong headers.
			switch (nColumnIndex)
			{
				case COLUMN_INDEX:
					// Index 0 marks the topmost instance, which shows its name instead of a
					// number.
					if (_node.uiIndex == 0 ){ //Topmost Instance
						return _node.sName;
					}else if ( _node.usSubIndex == 0 && _parent == null )
						str = lib.GetInteger (_node.uiIndex, TypeClass.Int) + ":16#00";
					else
						str = ":" + lib.GetInteger (_node.usSubIndex, TypeClass.SInt);										
					return str;

				case COLUMN_NAME:
					{
						return _node.sName;
					}

				case COLUMN_FLAGS:
					return _node.sFlags;

				case COLUMN_TYPE:
					return _node.sDataType;
				
				case COLUMN_DEFAULT:
					return _node.sDefault;
					
				default:
					// Only columns 0 to 4 exist.
					throw new ArgumentOutOfRangeException ("nColumnIndex");
			}
		}
			
		#region Public Methods
		/// <summary>
		/// Gets a value indicating whether this node has children.
		/// </summary>
		public bool HasChildren
		{
			get { return (this.ChildCount > 0); }
		}
		public int ChildCount
		{
			get { return _children.Count; }
		}

		/// <summary>
		/// Sets a new value for the column at <paramref name="nColumnIndex"/>.
		/// </summary>
		public void	SetValue (int nColumnIndex, object value)
		{
			throw new InvalidOperationException("This cell is read-only.");
		}

		/// <summary>
		/// Gets the index of <paramref name="node"/> in this node's children list.
		/// </summary>
		public int GetIndex (ITreeTableNode node)
		{
			return _children.IndexOf (node);
		}
		/// <summary>
		/// Swaps two children nodes.
		/// </summary>
		/// <param name="nIndex1">Index of the first child.</param>
		/// <param name="nIndex2">Index of the second child.</param>
		public void	SwapChildren (int nIndex1, int nIndex2)
		{
		}
		/// <summary>
		/// Gets the child node at <paramref name="nIndex"/>.
		/// </summary>
		public ITreeTableNode GetChild (int nIndex)
		{
			// An index past the end yields null instead of throwing. A negative index is not
			// checked and still throws.
			return (nIndex < _children.Count) ? ((ITreeTableNode) _children [nIndex]) : null;
		}

		#endregion

		#region ITreeTableItem Members

		/// <summary>
		/// Every column is read-only, consistent with SetValue throwing.
		/// </summary>
		public bool IsEditable(int nColumnIndex)
		{
			return false;
		}


		/// <summary>
		/// Returns the parent node, or null for a root node.
		/// </summary>
		public ITreeTableNode Parent
		{
			get { return _parent; }
		}

		#endregion
	}

	#endregion
	#endregion

	/// <summary>
	/// The backing field is static, so every Expertmode instance reads and writes one shared flag;
	/// setting it through any instance changes it for all.
	/// </summary>
	public class Expertmode
	{
		private static bool bstate;

		public bool bExpertstate
		{
			get
			{     return bstate;
			}
			set
			{     bstate=value;
			}
		}

		public Expertmode()
		{
		}
	}
}
