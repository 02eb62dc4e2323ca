// Stand-in for the host platform: the tree table view and its model, built on a WinForms ListView
// (one row per root node of the model, one column per model column).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace _3S.CoDeSys.Controls.Controls
{
	public interface ITreeTableNode
	{
		int ChildCount { get; }
		ITreeTableNode GetChild(int nIndex);
		int GetIndex(ITreeTableNode node);
		object GetValue(int nColumnIndex);
		bool HasChildren { get; }
		bool IsEditable(int nColumnIndex);
		ITreeTableNode Parent { get; }
		void SetValue(int nColumnIndex, object value);
		void SwapChildren(int nIndex1, int nIndex2);
	}

	public enum CellBoundsPortion { Whole, Contents, Value }

	/// <summary>A cell showing an icon and a label.</summary>
	public class IconLabelTreeTableViewCellData
	{
		public IconLabelTreeTableViewCellData(Image image, string stLabel) { Image = image; Label = stLabel; }
		public Image Image { get; }
		public string Label { get; }
		public override string ToString() { return Label; }
	}

	public class IconLabelTreeTableViewRenderer
	{
		public static readonly IconLabelTreeTableViewRenderer NormalString = new IconLabelTreeTableViewRenderer();
	}

	public class TextBoxTreeTableViewEditor
	{
		public static readonly TextBoxTreeTableViewEditor TextBox = new TextBoxTreeTableViewEditor();
	}

	public class TreeTableModelEventArgs : EventArgs
	{
		public TreeTableModelEventArgs(ITreeTableNode parent, int nIndex, ITreeTableNode node) { Parent = parent; Index = nIndex; Node = node; }
		public ITreeTableNode Parent { get; }
		public int Index { get; }
		public ITreeTableNode Node { get; }
	}

	public class DefaultTreeTableModel
	{
		/// <summary>The invisible parent of the root nodes.</summary>
		private class SentinelNode : ITreeTableNode
		{
			internal readonly List<ITreeTableNode> Children = new List<ITreeTableNode>();
			public int ChildCount => Children.Count;
			public ITreeTableNode GetChild(int nIndex) { return Children[nIndex]; }
			public int GetIndex(ITreeTableNode node) { return Children.IndexOf(node); }
			public object GetValue(int nColumnIndex) { return null; }
			public bool HasChildren => Children.Count > 0;
			public bool IsEditable(int nColumnIndex) { return false; }
			public ITreeTableNode Parent => null;
			public void SetValue(int nColumnIndex, object value) { }
			public void SwapChildren(int nIndex1, int nIndex2) { }
		}

		private readonly SentinelNode _sentinel = new SentinelNode();
		internal readonly List<string> Columns = new List<string>();

		public event EventHandler<TreeTableModelEventArgs> Changed;

		public ITreeTableNode Sentinel => _sentinel;

		/// <summary>
		/// Only the column name is kept in this stub. The alignment, renderer, editor and resize
		/// flag are ignored, so every cell shows as the text of its value.
		/// </summary>
		public void AddColumn(string stName, HorizontalAlignment alignment, object renderer, object editor, bool bResizable) { Columns.Add(stName); }
		public void AddRootNode(ITreeTableNode node) { _sentinel.Children.Add(node); RaiseRebuilt(); }
		public void InsertRootNode(int nIndex, ITreeTableNode node) { _sentinel.Children.Insert(nIndex, node); RaiseRebuilt(); }
		public void RemoveRootNode(int nIndex) { _sentinel.Children.RemoveAt(nIndex); RaiseRebuilt(); }
		/// <summary>Raised when the root nodes changed: the view shows them anew.</summary>
		internal event EventHandler Rebuilt;
		protected void RaiseRebuilt() { Rebuilt?.Invoke(this, EventArgs.Empty); }
		public void RaiseChanged(TreeTableModelEventArgs e) { Changed?.Invoke(this, e); }
	}

	/// <summary>A row of the view.</summary>
	public class TreeTableViewNode
	{
		internal TreeTableViewNode(ListViewItem item) { Item = item; }
		internal ListViewItem Item { get; }
		public bool Selected { get { return Item.Selected; } set { Item.Selected = value; } }
		public TreeTableView View => (TreeTableView)Item.ListView;
		public void EnsureVisible(int nColumnIndex) { Item.EnsureVisible(); }
		/// <summary>The values of the row's cells, from the model node.</summary>
		public object[] CellValues => Enumerable.Range(0, View.Model.Columns.Count).Select(c => View.GetModelNode(this).GetValue(c)).ToArray();
		/// <summary>
		/// The portion is ignored in this stub, which always gives the bounds of the whole cell,
		/// whereas CellBoundsPortion also names the contents and value parts of a cell.
		/// </summary>
		public Rectangle GetBounds(int nColumnIndex, CellBoundsPortion portion) { return Item.SubItems[nColumnIndex].Bounds; }
	}

	public class TreeTableView : ListView
	{
		private DefaultTreeTableModel _model;

		public TreeTableView() { View = View.Details; FullRowSelect = true; SelectedIndexChanged += (s, e) => SelectionChanged?.Invoke(this, e); }

		public event EventHandler SelectionChanged;
		public event TreeTableViewEditEventHandler AfterEditAccepted;
		/// <summary>
		/// Only the root nodes of the model get rows in this stub, so Nodes lists no child rows,
		/// whereas a tree table view also shows the children of expanded nodes.
		/// </summary>
		public List<TreeTableViewNode> Nodes => Items.Cast<ListViewItem>().Select(i => new TreeTableViewNode(i)).ToList();
		public TreeTableViewNode TopNode => Items.Count == 0 ? null : new TreeTableViewNode(TopItem ?? Items[0]);
		public void AdjustColumnWidth(int nColumnIndex, bool bIncludeHeader) { Columns[nColumnIndex].AutoResize(bIncludeHeader ? ColumnHeaderAutoResizeStyle.HeaderSize : ColumnHeaderAutoResizeStyle.ColumnContent); }

		public bool DoNotShrinkColumnsAutomatically { get; set; }
		public bool ImmediateEdit { get; set; }
		public int Indent { get; set; }
		public bool KeepColumnWidthsAdjusted { get; set; }
		public bool OpenEditOnDblClk { get; set; }
		public bool ReadOnly { get; set; }
		public bool ShowLines { get; set; }
		public bool ShowPlusMinus { get; set; }
		public bool ShowRootLines { get; set; }

		public DefaultTreeTableModel Model
		{
			get { return _model; }
			set
			{
				_model = value;
				Columns.Clear();
				if (_model == null) return;
				foreach (string stColumn in _model.Columns) Columns.Add(stColumn);
				_model.Changed += (s, e) => Show(Items.Cast<ListViewItem>().FirstOrDefault(i => i.Tag == e.Node), e.Node);
				_model.Rebuilt += (s, e) => { Items.Clear(); for (int i = 0; i < _model.Sentinel.ChildCount; i++) Show(null, _model.Sentinel.GetChild(i)); };
				Items.Clear();
				SmallImageList = new ImageList();
				for (int i = 0; i < _model.Sentinel.ChildCount; i++)
					Show(null, _model.Sentinel.GetChild(i));
			}
		}

		/// <summary>Shows the node in its row (a new row for null), its icon in the row's image list.</summary>
		private void Show(ListViewItem item, ITreeTableNode node)
		{
			if (item == null) item = Items.Add(new ListViewItem { Tag = node });
			item.SubItems.Clear();
			item.Text = Convert.ToString(node.GetValue(0));
			for (int c = 1; c < _model.Columns.Count; c++) item.SubItems.Add(Convert.ToString(node.GetValue(c)));
			IconLabelTreeTableViewCellData data = node.GetValue(0) as IconLabelTreeTableViewCellData;
			if (data?.Image == null) return;
			SmallImageList.Images.Add(data.Image);
			item.ImageIndex = SmallImageList.Images.Count - 1;
		}

		public TreeTableViewNode GetNodeAt(int x, int y)
		{
			ListViewItem item = GetItemAt(x, y);
			return item == null ? null : new TreeTableViewNode(item);
		}

		public ITreeTableNode GetModelNode(TreeTableViewNode node) { return (ITreeTableNode)node.Item.Tag; }
		public List<TreeTableViewNode> SelectedNodes => SelectedItems.Cast<ListViewItem>().Select(i => new TreeTableViewNode(i)).ToList();
		public TreeTableViewNode FocusedNode => FocusedItem == null ? null : new TreeTableViewNode(FocusedItem);
	}
}
