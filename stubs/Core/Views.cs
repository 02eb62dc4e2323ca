// Stands in for the host platform: the views of the main window (part 002 parents the gateway
// dialog on the active view's control).
using System.Windows.Forms;

namespace _3S.CoDeSys.Core.Views
{
	public interface IView
	{
		Control Control { get; }
	}

	internal class EditorAreaView : IView
	{
		internal EditorAreaView(Control control) { Control = control; }
		public Control Control { get; }
	}
}
