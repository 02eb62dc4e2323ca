using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

using _3S.CoDeSys.Core.Components;

namespace DRAVEVIO.MiroLor
{
	public class AboutDialog : Form
	{
		private Label _profileLabel_DRAVEVIO;
		private Label _copyrightLabel;
		private LinkLabel _detailLinkLabel;
		private Button _dummyButton;
		private Panel _panel;
		private Label _labelDRAVEVIOVersion;
		private PictureBox _pictureBox_DRAVEVIO;
		private Label _labelCoDeSysVersion;
		private Label _labelProfileExt;

		private string _stBitmapPath;

		public AboutDialog()
		{
			components = null;
			// Must run first, since it creates the labels that are set below.
			InitializeComponent();

			ComponentManager manager = ComponentManager.Singleton;

			_profileLabel_DRAVEVIO.Text = manager.ActiveProfileName;

			PlugInName name = default(PlugInName);
			manager.InstanceFactory.GetSystemInstance(typeof(_3S.CoDeSys.Core.IEngine).FullName, ref name);
			PlugInInformation information = manager.PlugInCache.GetPlugInInformation(name);
			_copyrightLabel.Text = information.Copyright;
		}

		private System.ComponentModel.Container components;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutDialog));
			this._detailLinkLabel = new System.Windows.Forms.LinkLabel();
			this._profileLabel_DRAVEVIO = new System.Windows.Forms.Label();
			this._copyrightLabel = new System.Windows.Forms.Label();
			this._dummyButton = new System.Windows.Forms.Button();
			this._panel = new System.Windows.Forms.Panel();
			this._labelCoDeSysVersion = new System.Windows.Forms.Label();
			this._labelDRAVEVIOVersion = new System.Windows.Forms.Label();
			this._pictureBox_DRAVEVIO = new System.Windows.Forms.PictureBox();
			this._labelProfileExt = new System.Windows.Forms.Label();
			this._panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox_DRAVEVIO)).BeginInit();
			this.SuspendLayout();
			// 
			// _detailLinkLabel
			// 
			this._detailLinkLabel.ActiveLinkColor = System.Drawing.Color.Blue;
			resources.ApplyResources(this._detailLinkLabel, "_detailLinkLabel");
			this._detailLinkLabel.BackColor = System.Drawing.Color.Transparent;
			this._detailLinkLabel.LinkColor = System.Drawing.Color.Blue;
			this._detailLinkLabel.Name = "_detailLinkLabel";
			this._detailLinkLabel.TabStop = true;
			this._detailLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnDetailLinkClicked);
			// 
			// _profileLabel_DRAVEVIO
			// 
			resources.ApplyResources(this._profileLabel_DRAVEVIO, "_profileLabel_DRAVEVIO");
			this._profileLabel_DRAVEVIO.BackColor = System.Drawing.Color.Transparent;
			this._profileLabel_DRAVEVIO.Name = "_profileLabel_DRAVEVIO";
			// 
			// _copyrightLabel
			// 
			resources.ApplyResources(this._copyrightLabel, "_copyrightLabel");
			this._copyrightLabel.BackColor = System.Drawing.Color.Transparent;
			this._copyrightLabel.Name = "_copyrightLabel";
			// 
			// _dummyButton
			// 
			this._dummyButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._dummyButton, "_dummyButton");
			this._dummyButton.Name = "_dummyButton";
			// 
			// _panel
			// 
			resources.ApplyResources(this._panel, "_panel");
			this._panel.BackColor = System.Drawing.Color.White;
			this._panel.Controls.Add(this._labelProfileExt);
			this._panel.Controls.Add(this._labelCoDeSysVersion);
			this._panel.Controls.Add(this._labelDRAVEVIOVersion);
			this._panel.Controls.Add(this._pictureBox_DRAVEVIO);
			this._panel.Controls.Add(this._copyrightLabel);
			this._panel.Controls.Add(this._profileLabel_DRAVEVIO);
			this._panel.Controls.Add(this._detailLinkLabel);
			this._panel.Name = "_panel";
			this._panel.Click += new System.EventHandler(this.OnClick);
			// 
			// _labelCoDeSysVersion
			// 
			resources.ApplyResources(this._labelCoDeSysVersion, "_labelCoDeSysVersion");
			this._labelCoDeSysVersion.BackColor = System.Drawing.Color.Transparent;
			this._labelCoDeSysVersion.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this._labelCoDeSysVersion.Name = "_labelCoDeSysVersion";
			// 
			// _labelDRAVEVIOVersion
			// 
			resources.ApplyResources(this._labelDRAVEVIOVersion, "_labelDRAVEVIOVersion");
			this._labelDRAVEVIOVersion.BackColor = System.Drawing.Color.Transparent;
			this._labelDRAVEVIOVersion.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this._labelDRAVEVIOVersion.Name = "_labelDRAVEVIOVersion";
			// 
			// _pictureBox_DRAVEVIO
			// 
			resources.ApplyResources(this._pictureBox_DRAVEVIO, "_pictureBox_DRAVEVIO");
			this._pictureBox_DRAVEVIO.Name = "_pictureBox_DRAVEVIO";
			this._pictureBox_DRAVEVIO.TabStop = false;
			this._pictureBox_DRAVEVIO.Click += new System.EventHandler(this.OnClick);
			// 
			// _labelProfileExt
			// 
			resources.ApplyResources(this._labelProfileExt, "_labelProfileExt");
			this._labelProfileExt.BackColor = System.Drawing.Color.Transparent;
			this._labelProfileExt.Name = "_labelProfileExt";
			// 
			// AboutDialog
			// 
			this.AcceptButton = this._dummyButton;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.Black;
			this.CancelButton = this._dummyButton;
			this.Controls.Add(this._panel);
			this.Controls.Add(this._dummyButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this._panel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox_DRAVEVIO)).EndInit();
			this.ResumeLayout(false);
		}

		private void OnDetailLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DetailedAboutDialog dialog = new DetailedAboutDialog();
			dialog.ShowDialog(this);
		}

		/// <summary>
		/// Wired to both the panel and the picture, so clicking anywhere on the image area closes
		/// the dialog.
		/// </summary>
		private void OnClick(object sender, EventArgs e)
		{
			Close();
		}

		internal void InitializeLifetimeService(string stBitmapPath)
		{
			if (stBitmapPath == null) throw new ArgumentNullException("stBitmapPath");
			_stBitmapPath = stBitmapPath;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			try
			{
				// An exception here, such as a failed image load, is swallowed and skips every
				// later step, so the labels keep their resource text and positions.
				Image bitmap = Image.FromFile(_stBitmapPath);
				_pictureBox_DRAVEVIO.Image = bitmap;

				string stDRAVEVIOVersion = "", stCoDeSysVersion = "", stProfileExt = "";

				GetVersions(out stDRAVEVIOVersion, out stProfileExt, out stCoDeSysVersion);

				_labelDRAVEVIOVersion.Text = stDRAVEVIOVersion;
				_labelCoDeSysVersion.Text = stCoDeSysVersion;
				_labelProfileExt.Text = stProfileExt;

				// E.g. Top 10 and Height 120 give 130, placing the profile label at 160, the
				// extension label at 190 and the product version at 230; _labelCoDeSysVersion is
				// not moved.
				int iOffset = _pictureBox_DRAVEVIO.Top + _pictureBox_DRAVEVIO.Size.Height;

				_profileLabel_DRAVEVIO.Top = iOffset+30;
				_labelProfileExt.Top = iOffset+60;
				_labelDRAVEVIOVersion.Top = iOffset+100;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Reads DravevioVersion.txt beside the host executable: line 1 product version, line 2
		/// profile extension, line 3 CODESYS version. Missing lines come back null; a missing file
		/// gives empty strings for all three.
		/// </summary>
		private void GetVersions(out string strDRAVEVIOVersion, out string strDRAVEVIOProfileExt, out string strCoDeSysVersion)
		{
			try
			{
				string strVersionfilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "DravevioVersion.txt");
				StreamReader sr = File.OpenText(strVersionfilePath);
				strDRAVEVIOVersion = sr.ReadLine();
				strDRAVEVIOProfileExt = sr.ReadLine();
				strCoDeSysVersion = sr.ReadLine();
				sr.Close();
			}
			catch
			{
				strDRAVEVIOVersion = "";
				strCoDeSysVersion = "";
				strDRAVEVIOProfileExt = "";
			}
		}

	}
}
