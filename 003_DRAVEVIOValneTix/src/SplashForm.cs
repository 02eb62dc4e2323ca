/*
 * Shows a borderless, topmost splash screen with a bitmap, version texts, the current profile and
 * a progress bar. Call Initialize before the form loads: it stores the bitmap path that OnLoad
 * reads, and it fills the version labels from a text file through GetVersions. SetStatusInfo may
 * be called from any thread. It stores the four values in fields, and PropertiesChanged copies
 * them to the controls on the UI thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace DRAVEVIO.ValneTix
{
	/// <summary>
	/// Summary description for Splash.
	/// </summary>
	internal class SplashForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label _currentDravevioVersion;
		private System.Windows.Forms.Label _currentCoDeSysVersion;
		private System.Windows.Forms.Label _profileLabelExt;

		private string	_stBitmapPath;
		private string	_stProfile;
		private string	_stCurrentJob;
		private int		_nCompletedJobs;
		private int		_nTotalJobs;
		private System.Windows.Forms.Label _profileLabel;
		private System.Windows.Forms.Label _currentJobLabel;
		private System.Windows.Forms.ProgressBar _progressBar;
		private System.Windows.Forms.Panel _panel;
		private System.Windows.Forms.PictureBox _pictureBox;

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            // Nothing here assigns components, so in practice only base.Dispose runs.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._profileLabel = new System.Windows.Forms.Label();
			this._currentJobLabel = new System.Windows.Forms.Label();
			this._progressBar = new System.Windows.Forms.ProgressBar();
			this._panel = new System.Windows.Forms.Panel();
			this._profileLabelExt = new System.Windows.Forms.Label();
			this._currentCoDeSysVersion = new System.Windows.Forms.Label();
			this._currentDravevioVersion = new System.Windows.Forms.Label();
			this._pictureBox = new System.Windows.Forms.PictureBox();
			this._panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _profileLabel
			// 
			this._profileLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._profileLabel.BackColor = System.Drawing.Color.Transparent;
			this._profileLabel.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._profileLabel.ForeColor = System.Drawing.SystemColors.ControlText;
			this._profileLabel.Location = new System.Drawing.Point(16, 211);
			this._profileLabel.Name = "_profileLabel";
			this._profileLabel.Size = new System.Drawing.Size(406, 26);
			this._profileLabel.TabIndex = 0;
			this._profileLabel.Text = "Profile Name";
			this._profileLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _currentJobLabel
			// 
			this._currentJobLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._currentJobLabel.BackColor = System.Drawing.Color.Transparent;
			this._currentJobLabel.ForeColor = System.Drawing.Color.DarkGray;
			this._currentJobLabel.Location = new System.Drawing.Point(16, 400);
			this._currentJobLabel.Name = "_currentJobLabel";
			this._currentJobLabel.Size = new System.Drawing.Size(406, 14);
			this._currentJobLabel.TabIndex = 1;
			// 
			// _progressBar
			// 
			this._progressBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._progressBar.Location = new System.Drawing.Point(16, 416);
			this._progressBar.Name = "_progressBar";
			this._progressBar.Size = new System.Drawing.Size(406, 16);
			this._progressBar.TabIndex = 2;
			// 
			// _panel
			// 
			this._panel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._panel.BackColor = System.Drawing.Color.White;
			this._panel.Controls.Add(this._profileLabelExt);
			this._panel.Controls.Add(this._currentCoDeSysVersion);
			this._panel.Controls.Add(this._currentDravevioVersion);
			this._panel.Controls.Add(this._pictureBox);
			this._panel.Controls.Add(this._profileLabel);
			this._panel.Controls.Add(this._currentJobLabel);
			this._panel.Controls.Add(this._progressBar);
			this._panel.Location = new System.Drawing.Point(2, 2);
			this._panel.Name = "_panel";
			this._panel.Size = new System.Drawing.Size(438, 440);
			this._panel.TabIndex = 3;
			// 
			// _profileLabelExt
			// 
			this._profileLabelExt.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._profileLabelExt.BackColor = System.Drawing.Color.Transparent;
			this._profileLabelExt.Font = new System.Drawing.Font("Arial", 15.75F);
			this._profileLabelExt.ForeColor = System.Drawing.SystemColors.ControlText;
			this._profileLabelExt.Location = new System.Drawing.Point(16, 248);
			this._profileLabelExt.Name = "_profileLabelExt";
			this._profileLabelExt.Size = new System.Drawing.Size(406, 26);
			this._profileLabelExt.TabIndex = 6;
			this._profileLabelExt.Text = "Profile extended";
			this._profileLabelExt.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _currentCoDeSysVersion
			// 
			this._currentCoDeSysVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._currentCoDeSysVersion.BackColor = System.Drawing.Color.Transparent;
			this._currentCoDeSysVersion.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._currentCoDeSysVersion.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this._currentCoDeSysVersion.Location = new System.Drawing.Point(16, 327);
			this._currentCoDeSysVersion.Name = "_currentCoDeSysVersion";
			this._currentCoDeSysVersion.Size = new System.Drawing.Size(406, 21);
			this._currentCoDeSysVersion.TabIndex = 5;
			this._currentCoDeSysVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _currentDravevioVersion
			// 
			this._currentDravevioVersion.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._currentDravevioVersion.BackColor = System.Drawing.Color.Transparent;
			this._currentDravevioVersion.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._currentDravevioVersion.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this._currentDravevioVersion.Location = new System.Drawing.Point(16, 288);
			this._currentDravevioVersion.Name = "_currentDravevioVersion";
			this._currentDravevioVersion.Size = new System.Drawing.Size(406, 26);
			this._currentDravevioVersion.TabIndex = 4;
			this._currentDravevioVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// _pictureBox
			// 
			this._pictureBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this._pictureBox.Location = new System.Drawing.Point(99, 91);
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.Size = new System.Drawing.Size(245, 96);
			this._pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this._pictureBox.TabIndex = 3;
			this._pictureBox.TabStop = false;
			// 
			// SplashForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(443, 443);
			this.Controls.Add(this._panel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "SplashForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.TopMost = true;
			this._panel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		private System.ComponentModel.IContainer components = null;

		public SplashForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// If this is skipped, the path stays null, and OnLoad's image load throws into its catch,
		/// so no bitmap is shown.
		/// </summary>
		public void Initialize(string stBitmapPath)
		{
			if (stBitmapPath == null)
				throw new ArgumentNullException("stBitmapPath");

			_stBitmapPath			= stBitmapPath;
			string strDRAVEVIOVersion;
			string strDRAVEVIOProfileExt;
			string strCoDeSysVersion;
			GetVersions(out strDRAVEVIOVersion, out strDRAVEVIOProfileExt, out strCoDeSysVersion);
			_currentDravevioVersion.Text = strDRAVEVIOVersion;
			_currentCoDeSysVersion.Text = strCoDeSysVersion;
			_profileLabelExt.Text	= strDRAVEVIOProfileExt;
		}

		/// <summary>
		/// Reads the first three lines of DravevioVersion.txt beside the entry assembly, in the
		/// order product version, profile extension, runtime version. Any failure sets all three to
		/// empty strings. A shorter file leaves the missing lines null.
		/// </summary>
		private void GetVersions(out string strDRAVEVIOVersion, out string strDRAVEVIOProfileExt,out string strCoDeSysVersion)
		{
			try
			{
				string full_filename = System.IO.Path.Combine(
					System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location),
					"DravevioVersion.txt");
				StreamReader sr = File.OpenText(full_filename);		
				strDRAVEVIOVersion = sr.ReadLine();
				strDRAVEVIOProfileExt = sr.ReadLine();
				strCoDeSysVersion = sr.ReadLine();
				sr.Close();
			}
			catch
			{
				strDRAVEVIOVersion = "";
				strDRAVEVIOProfileExt = "";
				strCoDeSysVersion = "";
			}
		}

		/// <summary>
		/// All four fields are written before the refresh, so the controls always show values from
		/// a single call.
		/// </summary>
		public void SetStatusInfo(string stProfile,string stCurrentJob, int nCompletedJobs, int nTotalJobs)
		{
			_stProfile			= stProfile;
			_stCurrentJob		= stCurrentJob;
			_nCompletedJobs		= nCompletedJobs;
			_nTotalJobs			= nTotalJobs;
			PropertiesChanged();
		}

		private void PropertiesChanged()
		{
			// Invoke is synchronous: the caller blocks until the UI thread has run this method
			// again, and that second run applies the values.
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(PropertiesChanged));
				return;
			}

			_profileLabel.Text	= _stProfile;
			_currentJobLabel.Text = _stCurrentJob;
			// Maximum is set before Value because Value must lie between Minimum and Maximum. For
			// example, 3 of 10 fills 30%, while 6 of a total of 5 makes the Value setter throw
			// ArgumentOutOfRangeException.
			_progressBar.Minimum = 0;
			_progressBar.Maximum = _nTotalJobs;
			_progressBar.Value	 = _nCompletedJobs;
		}

		#region Event Handling
		protected override void OnLoad(EventArgs e)
		{
			// Calling the base first raises the Load event before the image is loaded.
			base.OnLoad (e);

			// load bitmap from file
			try
			{
				// If the file is missing or is not an image, FromFile throws, and the catch leaves
				// the box empty with the labels at their designer positions of 211, 248 and 288.
				Image img		= Image.FromFile(_stBitmapPath);
				int	imgBotton;
				
				_pictureBox.Image = img;
				// With the designer values, Top 91 plus height 96 gives 187. The three labels then
				// move to 217, 247 and 287, while the runtime-version label, the job label and the
				// progress bar stay where the designer put them.
				imgBotton = _pictureBox.Top + _pictureBox.Size.Height;

				// adapt labels position
				_profileLabel.Top		= imgBotton + 30;
				_profileLabelExt.Top	= imgBotton + 60;
				_currentDravevioVersion.Top  = imgBotton + 100;
			}
			catch
			{
				// continue silently without any bitmap
			}
		}
		#endregion
	}
}
