using System;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceObject;
using System.Windows.Forms;


namespace PELTELOR.ElreVia.Ethercat
{
    /// <summary>
    /// Underlying model for the table 'Parameter Object Configuration' in remote device editor.
    /// (Edit Remote Device -> Double-click on Remote Device -> tab 'Parameter Object Configuration'
    /// </summary>
    internal class RemoteDeviceSDOConfigModel : AbstractTreeTableModel
    {
        private TreeTableView _view;                // view which visualizes this model

        private bool _bIsSercos;                    // tells whether this is the SERCOS subtable

        /// <summary>
        /// Return whether this is the SERCOS subtable
        /// </summary>
        public bool IsSercos
        {
            get { return _bIsSercos; }
        }

        /// <summary>
        /// Create new model.
        /// </summary>
        /// <param name="view">View.</param>
        /// <param name="bIsSercos">Tells whether this is the SERCOS subtable.</param>
        public RemoteDeviceSDOConfigModel(TreeTableView view, bool bIsSercos) : base()
        {
            _bIsSercos = bIsSercos;
            _view = view;

            // Columns are added in a fixed order, and SDONode relies on that order through its
            // COLUMN_* constants (0 = line through 8 = comment). Moving or inserting a column here
            // shifts every index in SDONode.
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnLine, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                TextBoxTreeTableViewEditor.TextBox, false);
            // Only the heading of column 1 depends on the subtable: IDN for SERCOS, index:subindex
            // otherwise. The column count stays at nine either way.
            if (bIsSercos)
                UnderlyingModel.AddColumn(
                    Strings.TreetableColumnIDN, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                    TextBoxTreeTableViewEditor.TextBox, false);
            else
                UnderlyingModel.AddColumn(
                    Strings.TreetableColumnIndexSubIndex, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                    TextBoxTreeTableViewEditor.TextBox, false);
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnName, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                TextBoxTreeTableViewEditor.TextBox, false);
            // The value column is the only one that uses the generic renderer and the silent
            // editor. Out-of-range numbers typed here are clamped to their limits rather than
            // rejected.
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnValue, HorizontalAlignment.Left, GenericCellTreeTableViewRenderer.Generic,
                MyGenericCellTreeTableViewEditor.Silent, true);
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnBitLength, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                TextBoxTreeTableViewEditor.TextBox, false);
            // The last argument marks the column as editable. Whether a given cell can really be
            // edited is still decided per row by SDONode.IsEditable.
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnAbort, HorizontalAlignment.Left, MyCheckBoxTreeTableViewRenderer.CheckBox, 
                CheckBoxTreeTableViewEditor.CheckBox, true);
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnJump, HorizontalAlignment.Left, MyCheckBoxTreeTableViewRenderer.CheckBox, 
                CheckBoxTreeTableViewEditor.CheckBox, true);
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnNextLine, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                TextBoxTreeTableViewEditor.TextBox, true);
            UnderlyingModel.AddColumn(
                Strings.TreetableColumnComment, HorizontalAlignment.Left, MyLabelTreeTableViewRenderer.NormalString,
                TextBoxTreeTableViewEditor.TextBox, true);
        }

        /// <summary>
        /// Refresh the contents of the model
        /// </summary>
        /// <param name="node">change event arguments</param>
        public void RaiseChanged(SDONode node)
        {
            if (node == null) throw new ArgumentNullException("node");
            // A row without a parent is a root row, so its position is looked up in the sentinel.
            // SDONode.GetIndex always returns -1, so asking a node for the index of a child would
            // give nothing useful.
            int index = node.Parent ==null ? this.UnderlyingModel.Sentinel.GetIndex(node) :  node.Parent.GetIndex(node);
            RaiseChanged(new TreeTableModelEventArgs(node, index, node));
        }

        /// <summary>
        /// Remove SDO/SERCOS item node from the model.
        /// </summary>
        /// <param name="node">SDO/SERCOS item to remove</param>
        public void RemoveNode(SDONode node)
        {
            if (node == null) throw new ArgumentNullException("node");
            // The index has to be read before the node is removed, because it can no longer be
            // found afterwards.
            int nodeIndex = node.Parent == null ? UnderlyingModel.Sentinel.GetIndex(node) : node.Parent.GetIndex(node);
            // SDONode.Parent always returns null, so for SDO rows only the root-removal branch
            // below is ever taken.
            if (node.Parent != null)
            {
                SDONode treeNode = (SDONode)node.Parent;
                treeNode.RemoveChild(node);
                this.RaiseRemoved(new TreeTableModelEventArgs(treeNode, nodeIndex, node)); 
            }
            else
            {
                UnderlyingModel.RemoveRootNode(nodeIndex);
            }        
        }

        /// <summary>
        /// Refresh the contents of the model.
        /// </summary>
        public void Invalidate()
        { // raising the change event causes the view for the first row to be repainted
            // On an empty table no event is raised and nothing is repainted.
            if (0 < UnderlyingModel.Sentinel.ChildCount)
            {
                ITreeTableNode child = UnderlyingModel.Sentinel.GetChild(0);
                if (child.Parent != null)
                    RaiseStructureChanged(new TreeTableModelEventArgs(null, child.Parent.GetIndex(child), child));
                else
                    RaiseStructureChanged(new TreeTableModelEventArgs(null, UnderlyingModel.Sentinel.GetIndex(child), child));
            }    
        }


        /// <summary>
        /// Add SDO/SERCOS item node at end of model.
        /// </summary>
        /// <param name="item">SDO/SERCOS item to add</param>
        public SDONode AddSDONode(SDOITEM item)
        {
            SDONode node = null;
            try
            {
                // BeginUpdate and EndUpdate must stay paired. The finally block makes sure the
                // view is unfrozen even if creating or adding the node throws.
                _view.BeginUpdate();
                node = new SDONode(item, this);
                UnderlyingModel.AddRootNode(node); 
            }
            finally
            {
                _view.EndUpdate();
            }
            return node;
        }
        /// <summary>
        /// Insert SDO/SERCOS item node in model before item iIndex.
        /// </summary>
        /// <param name="iIndex">Index</param>
        /// <param name="item">SDO/SERCOS item to insert</param>
        public void InsertSDONode(int iIndex, SDOITEM item)
        {
            try
            {
                _view.BeginUpdate();
                SDONode node = new SDONode(item, this);
                // iIndex is passed on unchecked, so its valid range is whatever InsertRootNode
                // accepts.
                UnderlyingModel.InsertRootNode(iIndex, node); 
            }
            finally
            {
                _view.EndUpdate();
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
}
