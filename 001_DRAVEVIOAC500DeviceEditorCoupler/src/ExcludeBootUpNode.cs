using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.AC500.DeviceEditor_Couplers
{
    /// <summary>
    /// The overlay over a boot-up step that is left out: a cross over the step's field.
    /// </summary>
    public class ExcludeBootUpNode : UserControl
    {
        public ExcludeBootUpNode()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(Color.Red, 3))
            {
                e.Graphics.DrawLine(pen, 0, 0, Width - 1, Height - 1);
                e.Graphics.DrawLine(pen, 0, Height - 1, Width - 1, 0);
            }
        }
    }
}
