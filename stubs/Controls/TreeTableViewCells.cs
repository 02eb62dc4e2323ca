// Stand-in for the host platform: the tree table view's renderers, editors and cell data, and the
// abstract model the parts derive their models from. The view shows each cell's text; renderers
// and editors are handed to the columns as given.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace _3S.CoDeSys.Controls.Controls
{
	public interface ITreeTableViewRenderer
	{
		void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g);
	}

	public interface ITreeTableViewEditor
	{
		Control BeginEdit(TreeTableViewNode node, int nColumnIndex, char cImmediate, ref bool bEditComplete);
		object AcceptEdit(TreeTableViewNode node, Control control);
		bool OneClickEdit(TreeTableViewNode node, int nColumnIndex);
	}

	/// <summary>Draws a cell's text.</summary>
	public class LabelTreeTableViewRenderer : ITreeTableViewRenderer
	{
		private static readonly ITreeTableViewRenderer s_normalString = new LabelTreeTableViewRenderer(false);
		public LabelTreeTableViewRenderer(bool bPathEllipses) { }
		public static ITreeTableViewRenderer NormalString => s_normalString;
		protected virtual Brush GetForeColorBrush(TreeTableViewNode node, int nColumnIndex) { return new SolidBrush(node.View.ForeColor); }

		public virtual void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g)
		{
			using (Brush brush = GetForeColorBrush(node, nColumnIndex))
				g.DrawString(Convert.ToString(node.CellValues[nColumnIndex]), node.View.Font, brush, node.GetBounds(nColumnIndex, CellBoundsPortion.Contents));
		}
	}

	public class CheckBoxTreeTableViewRenderer : ITreeTableViewRenderer
	{
		public virtual void DrawCell(TreeTableViewNode node, int nColumnIndex, Graphics g) { }
	}

	public class GenericCellTreeTableViewRenderer : LabelTreeTableViewRenderer
	{
		public static readonly ITreeTableViewRenderer Generic = new GenericCellTreeTableViewRenderer();
		private GenericCellTreeTableViewRenderer() : base(false) { }
	}

	public class CheckBoxTreeTableViewEditor
	{
		public static readonly CheckBoxTreeTableViewEditor CheckBox = new CheckBoxTreeTableViewEditor();
	}

	public enum GenericCellDataType { Text, Range, Real, Choice }

	/// <summary>A cell value that knows how it is edited.</summary>
	public abstract class GenericCellTreeTableViewCellData : IComparable
	{
		public abstract GenericCellDataType Type { get; }
		public abstract int CompareTo(object obj);
	}

	/// <summary>An integer within [Min, Max], read from text by the converter.</summary>
	public class Range32CellTreeTableViewCellData : GenericCellTreeTableViewCellData
	{
		public delegate long RangeConverter(string stValue, bool bSigned);

		public Range32CellTreeTableViewCellData(string stValue, long lMin, long lMax, bool bSigned, RangeConverter converter)
		{
			Value = stValue; Min = lMin; Max = lMax; Signed = bSigned; Converter = converter;
		}

		public string Value { get; }
		public long Min { get; }
		public long Max { get; }
		public bool Signed { get; }
		public RangeConverter Converter { get; }
		public override GenericCellDataType Type => GenericCellDataType.Range;
		public override string ToString() { return Value; }
		public override int CompareTo(object obj) { return string.CompareOrdinal(Value, Convert.ToString(obj)); }
		public string Trim(string stValue) { return stValue.Trim(); }

		public bool Validate(string stValue)
		{
			try
			{
				long lValue = Converter(stValue, Signed);
				return lValue >= Min && lValue <= Max;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}

	/// <summary>One of fixed texts, by its index.</summary>
	public class FixedChoiceCellTreeTableViewCellData : GenericCellTreeTableViewCellData
	{
		public FixedChoiceCellTreeTableViewCellData(int nSelection, ICollection items)
		{
			Selection = nSelection;
			Items = new ArrayList(items);
		}

		public int Selection { get; }
		public IList Items { get; }
		public override GenericCellDataType Type => GenericCellDataType.Choice;
		public override string ToString() { return Selection >= 0 && Selection < Items.Count ? Convert.ToString(Items[Selection]) : string.Empty; }
		public override int CompareTo(object obj) { return string.CompareOrdinal(ToString(), Convert.ToString(obj)); }
	}

	public static class ResourceHelper
	{
		/// <summary>The bitmap of the embedded resource; a blank 16x16 one where the assembly has none.</summary>
		public static Bitmap LoadBitmap(Type type, string stName, Point transparentPixel)
		{
			System.IO.Stream stream = type.Assembly.GetManifestResourceStream(stName);
			return stream == null ? new Bitmap(16, 16) : new Bitmap(stream);
		}
	}

	public class TreeTableViewEditEventArgs : EventArgs
	{
		public TreeTableViewEditEventArgs(TreeTableViewNode node, int nColumnIndex) { Node = node; ColumnIndex = nColumnIndex; }
		public TreeTableViewNode Node { get; }
		public int ColumnIndex { get; }
	}

	public delegate void TreeTableViewEditEventHandler(object sender, TreeTableViewEditEventArgs e);

	/// <summary>Base of the parts' models: the root nodes and columns live in the underlying default model.</summary>
	public abstract class AbstractTreeTableModel : DefaultTreeTableModel
	{
		protected DefaultTreeTableModel UnderlyingModel => this;
		protected void RaiseInserted(TreeTableModelEventArgs e) { RaiseChanged(e); }
		protected void RaiseStructureChanged(TreeTableModelEventArgs e) { RaiseChanged(e); }
		protected void RaiseRemoved(TreeTableModelEventArgs e) { RaiseRebuilt(); }

		/// <summary>Sorts the root nodes (the stand-in's view shows no deeper levels).</summary>
		public void Sort(ITreeTableNode node, bool bRecursive, IComparer comparer)
		{
			ITreeTableNode[] roots = new ITreeTableNode[Sentinel.ChildCount];
			for (int i = 0; i < roots.Length; i++) roots[i] = Sentinel.GetChild(i);
			Array.Sort(roots, comparer);
			for (int i = roots.Length - 1; i >= 0; i--) RemoveRootNode(i);
			foreach (ITreeTableNode root in roots) AddRootNode(root);
			RaiseRebuilt();
		}
	}
}
