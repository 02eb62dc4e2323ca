/*
 * Lists the active profile's plug-ins with the version each one resolves to, along with the OS and
 * runtime versions, and can export the same data to a text file. OnLoad and OnExportClick walk the
 * plug-in cache the same way. For each plug-in id, the profile's version constraint picks one of
 * the cached versions, and ids with no versions, no constraint or no match are skipped. Profile
 * extensions get " (ext)" appended to their title.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using DRAVEVIO.MiroLor.Properties;

namespace DRAVEVIO.MiroLor
{
	public class DetailedAboutDialog : Form
	{
		private ComponentManager _componentMgr = ComponentManager.Singleton;
		private Label _profileLabel;
		private GroupBox _programmingSystemGroupBox;
		private ListView _listView;
		private ColumnHeader _componentHeader;
		private ColumnHeader _versionHeader;
		private GroupBox _operatingSystemGroupBox;
		private PictureBox _pictureBox1;
		private PictureBox _pictureBox2;
		private Label _osVersionLabel1;
		private Label _netVersionLabel1;
		private Label _osVersionLabel2;
		private Label _netVersionLabel2;
		private Button _exportButton;
		private Button _closeButton;
		private SaveFileDialog _exportFileDialog;
		private System.ComponentModel.Container components = null;

		public DetailedAboutDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);

			try
			{
				// The finally undoes the wait cursor and BeginUpdate even when a plug-in lookup
				// throws; unlike the export, one failing plug-in here ends the whole loop.
				Cursor = Cursors.WaitCursor;

				_listView.BeginUpdate();

				_profileLabel.Text = _componentMgr.ActiveProfileName;
				_osVersionLabel2.Text = Environment.OSVersion.ToString();
				_netVersionLabel2.Text = Environment.Version.ToString();

				foreach (Guid id in _componentMgr.PlugInCache.GetPlugInsFast())
				{
					IEnumerable<Version> versions = _componentMgr.PlugInCache.GetPlugInVersionsFast(id);
					VersionConstraint constraint = _componentMgr.ActiveProfile.GetVersionConstraint(id);
					if (versions == null || constraint == null) continue;

					// get matching version from the cache
					Version version = constraint.FindVersionFast(versions);
					if (version == null) continue;

					PlugInName name = new PlugInName(id, version);
					PlugInInformation profileInformation = _componentMgr.PlugInCache.GetPlugInInformation(name);

					string stTitle = profileInformation.Title;
					Color color = Color.Black;

					// Extensions are drawn in blue. The list is set to sort ascending by title, so
					// rows do not keep cache order.
					if (_componentMgr.ActiveProfile.IsExtension(id))
					{
						stTitle += " (ext)";
						color = Color.Blue;
					}

					ListViewItem item = new ListViewItem(new string[] {stTitle, version.ToString()});
					item.ForeColor = color;
					_listView.Items.Add(item);
				}
			}
			finally
			{
				_listView.EndUpdate();
				Cursor = Cursors.Default;
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailedAboutDialog));
			this._programmingSystemGroupBox = new System.Windows.Forms.GroupBox();
			this._listView = new System.Windows.Forms.ListView();
			this._componentHeader = new System.Windows.Forms.ColumnHeader();
			this._versionHeader = new System.Windows.Forms.ColumnHeader();
			this._profileLabel = new System.Windows.Forms.Label();
			this._pictureBox1 = new System.Windows.Forms.PictureBox();
			this._operatingSystemGroupBox = new System.Windows.Forms.GroupBox();
			this._netVersionLabel2 = new System.Windows.Forms.Label();
			this._osVersionLabel2 = new System.Windows.Forms.Label();
			this._netVersionLabel1 = new System.Windows.Forms.Label();
			this._osVersionLabel1 = new System.Windows.Forms.Label();
			this._pictureBox2 = new System.Windows.Forms.PictureBox();
			this._exportButton = new System.Windows.Forms.Button();
			this._closeButton = new System.Windows.Forms.Button();
			this._exportFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._programmingSystemGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).BeginInit();
			this._operatingSystemGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// _programmingSystemGroupBox
			// 
			this._programmingSystemGroupBox.Controls.Add(this._listView);
			this._programmingSystemGroupBox.Controls.Add(this._profileLabel);
			this._programmingSystemGroupBox.Controls.Add(this._pictureBox1);
			resources.ApplyResources(this._programmingSystemGroupBox, "_programmingSystemGroupBox");
			this._programmingSystemGroupBox.Name = "_programmingSystemGroupBox";
			this._programmingSystemGroupBox.TabStop = false;
			// 
			// _listView
			// 
			this._listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this._componentHeader,
            this._versionHeader});
			this._listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			resources.ApplyResources(this._listView, "_listView");
			this._listView.Name = "_listView";
			this._listView.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this._listView.UseCompatibleStateImageBehavior = false;
			this._listView.View = System.Windows.Forms.View.Details;
			// 
			// _componentHeader
			// 
			resources.ApplyResources(this._componentHeader, "_componentHeader");
			// 
			// _versionHeader
			// 
			resources.ApplyResources(this._versionHeader, "_versionHeader");
			// 
			// _profileLabel
			// 
			resources.ApplyResources(this._profileLabel, "_profileLabel");
			this._profileLabel.Name = "_profileLabel";
			// 
			// _pictureBox1
			// 
			this._pictureBox1.Image = global::DRAVEVIO.MiroLor.Properties.Resources.Logo3rot_50;
			resources.ApplyResources(this._pictureBox1, "_pictureBox1");
			this._pictureBox1.Name = "_pictureBox1";
			this._pictureBox1.TabStop = false;
			// 
			// _operatingSystemGroupBox
			// 
			this._operatingSystemGroupBox.Controls.Add(this._netVersionLabel2);
			this._operatingSystemGroupBox.Controls.Add(this._osVersionLabel2);
			this._operatingSystemGroupBox.Controls.Add(this._netVersionLabel1);
			this._operatingSystemGroupBox.Controls.Add(this._osVersionLabel1);
			this._operatingSystemGroupBox.Controls.Add(this._pictureBox2);
			resources.ApplyResources(this._operatingSystemGroupBox, "_operatingSystemGroupBox");
			this._operatingSystemGroupBox.Name = "_operatingSystemGroupBox";
			this._operatingSystemGroupBox.TabStop = false;
			// 
			// _netVersionLabel2
			// 
			resources.ApplyResources(this._netVersionLabel2, "_netVersionLabel2");
			this._netVersionLabel2.Name = "_netVersionLabel2";
			// 
			// _osVersionLabel2
			// 
			resources.ApplyResources(this._osVersionLabel2, "_osVersionLabel2");
			this._osVersionLabel2.Name = "_osVersionLabel2";
			// 
			// _netVersionLabel1
			// 
			resources.ApplyResources(this._netVersionLabel1, "_netVersionLabel1");
			this._netVersionLabel1.Name = "_netVersionLabel1";
			// 
			// _osVersionLabel1
			// 
			resources.ApplyResources(this._osVersionLabel1, "_osVersionLabel1");
			this._osVersionLabel1.Name = "_osVersionLabel1";
			// 
			// _pictureBox2
			// 
			resources.ApplyResources(this._pictureBox2, "_pictureBox2");
			this._pictureBox2.Name = "_pictureBox2";
			this._pictureBox2.TabStop = false;
			// 
			// _exportButton
			// 
			resources.ApplyResources(this._exportButton, "_exportButton");
			this._exportButton.Name = "_exportButton";
			this._exportButton.Click += new System.EventHandler(this.OnExportClick);
			// 
			// _closeButton
			// 
			this._closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._closeButton, "_closeButton");
			this._closeButton.Name = "_closeButton";
			this._closeButton.Click += new System.EventHandler(this.OnCloseClick);
			// 
			// _exportFileDialog
			// 
			this._exportFileDialog.DefaultExt = "txt";
			this._exportFileDialog.FileName = "VersionInfo";
			resources.ApplyResources(this._exportFileDialog, "_exportFileDialog");
			// 
			// DetailedAboutDialog
			// 
			this.AcceptButton = this._closeButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this._closeButton;
			this.Controls.Add(this._closeButton);
			this.Controls.Add(this._exportButton);
			this.Controls.Add(this._operatingSystemGroupBox);
			this.Controls.Add(this._programmingSystemGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DetailedAboutDialog";
			this.ShowInTaskbar = false;
			this._programmingSystemGroupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._pictureBox1)).EndInit();
			this._operatingSystemGroupBox.ResumeLayout(false);
			this._operatingSystemGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox2)).EndInit();
			this.ResumeLayout(false);
		}

		private void OnCloseClick(object sender, EventArgs e)
		{
			Close();
		}

		private void OnExportClick(object sender, EventArgs e)
		{
			// Nothing is written unless the user confirms a file. The writer wraps the stream from
			// OpenFile, and the finally closes it.
			if (_exportFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				TextWriter writer = null;

				try
				{
					Cursor = Cursors.WaitCursor;

					writer = new StreamWriter(_exportFileDialog.OpenFile());
					writer.WriteLine("==============================");
					writer.WriteLine(" DETAILED VERSION INFORMATION ");
					// Date only, in the current culture's short date format.
					writer.WriteLine(" Created at {0}", DateTime.Now.ToShortDateString());
					writer.WriteLine("==============================");
					writer.WriteLine();

					writer.WriteLine(TabbedOutput("Startup profile:", _componentMgr.ActiveProfileName));
					writer.WriteLine(TabbedOutput("OS version:", Environment.OSVersion.ToString()));
					writer.WriteLine(TabbedOutput(".NET version:", Environment.Version.ToString()));
					writer.WriteLine();
					writer.WriteLine();

					writer.WriteLine("Components:");
					writer.WriteLine("-----------");
					writer.WriteLine();
					foreach (Guid id in _componentMgr.PlugInCache.GetPlugInsFast())
					{
						// This catch is per plug-in, so a failing lookup drops only that line and
						// the export continues with the next id.
						try
						{
							IEnumerable<Version> versions = _componentMgr.PlugInCache.GetPlugInVersionsFast(id);
							VersionConstraint constraint = _componentMgr.ActiveProfile.GetVersionConstraint(id);
							if (versions == null || constraint == null) continue;

							// get matching version from the cache
							Version version = constraint.FindVersionFast(versions);
							if (version == null) continue;

							PlugInName name = new PlugInName(id, version);
							PlugInInformation profileInformation = _componentMgr.PlugInCache.GetPlugInInformation(name);

							string stTitle = profileInformation.Title;
							if (_componentMgr.ActiveProfile.IsExtension(id)) stTitle += " (ext)";

							writer.WriteLine(TabbedOutput (stTitle, version.ToString()));
						}
						catch
						{
						}
					}
				}
				finally
				{
					if (writer != null) writer.Close();
					Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Builds st1, a space, dots up to 80 characters, a space, then st2, so st2 lines up for
		/// short labels. E.g. "OS version:" is 11 characters, plus a space makes 12, so 68 dots
		/// follow. A label of 79 or more characters gets no dots.
		/// </summary>
		private static string TabbedOutput(string st1, string st2)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(st1);
			builder.Append(' ');
			while (builder.Length < 80) builder.Append('.');
			builder.Append(' ');
			builder.Append(st2);
			return builder.ToString();
		}

	}
}
