/*
 * Shows a small topmost window with no control box or taskbar entry, which animates eight embedded
 * icons, one every 250 ms, while startup work runs. The ticks arrive through the window's message
 * queue, so the animation only moves while the showing thread pumps messages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.IO;
using System.Reflection;

namespace DRAVEVIO.ValneTix
{
	public class PleaseWaitForm : Form
	{
		/// <summary>
		/// Icons for animation during "please wait" period.
		/// </summary>
		#region [Fields]

		private static readonly Image[] IMAGES;

		#endregion

		/// <summary>
		/// Runs once per process, so all instances share the same eight frames; each icon is
		/// converted to a bitmap for the picture box.
		/// </summary>
		static PleaseWaitForm()
		{

			ResourceManager resources = new ResourceManager(typeof(PleaseWaitForm));

            
			IMAGES = new Image[ 8 ];

			IMAGES[ 0 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait0.ico").Handle);

			IMAGES[ 1 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait1.ico").Handle);

			IMAGES[ 2 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait2.ico").Handle);

			IMAGES[ 3 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait3.ico").Handle);

			IMAGES[ 4 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait4.ico").Handle);

			IMAGES[ 5 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait5.ico").Handle);

			IMAGES[ 6 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait6.ico").Handle);

			IMAGES[ 7 ] = Bitmap.FromHicon(LoadIcon(typeof(PleaseWaitForm), 
				@"DRAVEVIO.ValneTix.Resources.PleaseWait7.ico").Handle);

		}

		/// <summary>
		/// The resource name must be the full, namespace-qualified manifest name of the embedded
		/// icon.
		/// </summary>
		private static Icon LoadIcon(Type assemblyType, string stIconName)
		{
			Assembly assembly = Assembly.GetAssembly(assemblyType);
			Stream stream = assembly.GetManifestResourceStream(stIconName);

			return new Icon(stream);
		}

		#region [Members]

		private System.Windows.Forms.Label _label1;
		private System.Windows.Forms.Label _label2;
		private System.Windows.Forms.PictureBox _pictureBox;
		private System.Windows.Forms.Timer _timer;
		private System.ComponentModel.IContainer components;

		private int _nImage = 0;

		#endregion

		public PleaseWaitForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// components owns the timer, so disposing it also stops the animation.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
			
			base.Dispose(disposing);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
		}

		#region [Methods]

		#region [Windows Forms Designer generated code]

		/// <summary>
		/// ApplyResources takes texts, sizes and positions from the form's resources. The timer is
		/// created enabled, so frames start changing as soon as messages are pumped.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = 
				new System.ComponentModel.ComponentResourceManager(typeof(PleaseWaitForm));
			this._label1 = new System.Windows.Forms.Label();
			this._label2 = new System.Windows.Forms.Label();
			this._pictureBox = new System.Windows.Forms.PictureBox();
			this._timer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _label1
			// 
			this._label1.AccessibleDescription = null;
			this._label1.AccessibleName = null;
			resources.ApplyResources(this._label1, "_label1");
			this._label1.Name = "_label1";
			// 
			// _label2
			// 
			this._label2.AccessibleDescription = null;
			this._label2.AccessibleName = null;
			resources.ApplyResources(this._label2, "_label2");
			this._label2.Font = null;
			this._label2.Name = "_label2";
			// 
			// _pictureBox
			// 
			this._pictureBox.AccessibleDescription = null;
			this._pictureBox.AccessibleName = null;
			resources.ApplyResources(this._pictureBox, "_pictureBox");
			this._pictureBox.BackgroundImage = null;
			this._pictureBox.Font = null;
			this._pictureBox.ImageLocation = null;
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.TabStop = false;
			// 
			// _timer
			// 
			this._timer.Enabled = true;
			this._timer.Interval = 250;
            this._timer.Tick += new System.EventHandler(OnTimerTick);
			// 
			// PleaseWaitForm
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.ControlBox = false;
			this.Controls.Add(this._pictureBox);
			this.Controls.Add(this._label2);
			this.Controls.Add(this._label1);
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PleaseWaitForm";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// The modulo wraps the index from 7 back to 0, so one full cycle of eight frames at 250 ms
		/// per tick takes two seconds.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			_pictureBox.Image = IMAGES[ _nImage ];
			_nImage = (_nImage + 1) % IMAGES.Length;
		}

		#endregion
	}
}
