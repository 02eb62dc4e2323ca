/*
 * Lets the user pick one entry from the component manager's profile list. The constructor fills a
 * drop-down list and selects the first entry. The Profile setter can preselect a named entry.
 * Continue copies the selection into Profile and closes with OK. Exit closes with Cancel and
 * leaves Profile as it was last set.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;

namespace DRAVEVIO.ValneTix
{
	/// <summary>
	/// Summary description for SelectProfileDialog.
	/// </summary>
	internal class SelectProfileDialog : System.Windows.Forms.Form
	{
		private string	_stProfile;

		private System.Windows.Forms.Label _label;
		private System.Windows.Forms.ComboBox _comboBox;
		private System.Windows.Forms.Button _exitButton;
		private System.Windows.Forms.Button _continueButton;
		private System.Windows.Forms.PictureBox _pictureBox;
		private System.ComponentModel.Container components = null;

		public SelectProfileDialog()
		{
			InitializeComponent();

			ComponentManager	uManager	= ComponentManager.Singleton;
			string[]			aProfiles	= uManager.ProfileList.GetProfiles();

			foreach(string stProfile in aProfiles)
				_comboBox.Items.Add(stProfile);

			// With an empty list nothing is selected, so Continue sets Profile to null.
			if (aProfiles.Length > 0)
				_comboBox.SelectedIndex = 0;
		}
	
		public string Profile
		{
			get {return _stProfile;}
			set {_stProfile = value;
				// Assigning null keeps whatever the constructor preselected.
				if (_stProfile != null)
					_comboBox.SelectedItem = _stProfile;}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectProfileDialog));
			this._label = new System.Windows.Forms.Label();
			this._comboBox = new System.Windows.Forms.ComboBox();
			this._exitButton = new System.Windows.Forms.Button();
			this._continueButton = new System.Windows.Forms.Button();
			this._pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _label
			// 
			resources.ApplyResources(this._label, "_label");
			this._label.Name = "_label";
			// 
			// _comboBox
			// 
			this._comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this._comboBox, "_comboBox");
			this._comboBox.Name = "_comboBox";
			// 
			// _exitButton
			// 
			this._exitButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this._exitButton, "_exitButton");
			this._exitButton.Name = "_exitButton";
			// 
			// _continueButton
			// 
			this._continueButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this._continueButton, "_continueButton");
			this._continueButton.Name = "_continueButton";
			this._continueButton.Click += new System.EventHandler(this.OnContinueButtonClick);
			// 
			// _pictureBox
			// 
			resources.ApplyResources(this._pictureBox, "_pictureBox");
			this._pictureBox.Name = "_pictureBox";
			this._pictureBox.TabStop = false;
			// 
			// SelectProfileDialog
			// 
			this.AcceptButton = this._continueButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this._exitButton;
			this.Controls.Add(this._continueButton);
			this.Controls.Add(this._exitButton);
			this.Controls.Add(this._pictureBox);
			this.Controls.Add(this._comboBox);
			this.Controls.Add(this._label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectProfileDialog";
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#region Event Handling
		private void OnContinueButtonClick(object sender, System.EventArgs e)
		{
			// The cast yields null when nothing is selected.
			_stProfile = (string) _comboBox.SelectedItem;
		}
		#endregion
	}
}
