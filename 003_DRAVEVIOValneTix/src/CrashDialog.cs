/*
 * Asks the user, after a crash, whether to send a bug report, and whether to restart. A caller can
 * pass in a report with SetBugReport before showing the dialog. Clicking Send copies the typed
 * description into that report, and the button's OK result then closes the form. Don't Send or
 * Escape closes it with Cancel and leaves the report untouched. Restart reports the checkbox
 * state, which starts checked, so the answer is true unless the user clears it.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace DRAVEVIO.ValneTix
{
	/// <summary>
	/// Use this dialog after an Unhandled Exception occurred or the application crashed to ask the user
	/// whether he wants to send a bug report.
	/// </summary>
	public class CrashDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stays null until SetBugReport is called, and while it is null the send handler drops the
		/// description.
		/// </summary>
		private BugReport _bugReport;

		private System.Windows.Forms.Label _captionLabel;
		private System.Windows.Forms.Panel _topPanel;
		private System.Windows.Forms.PictureBox _pictureBox;
		private System.Windows.Forms.Label _textLabel1;
		private System.Windows.Forms.Label _textLabel2;
		private System.Windows.Forms.Label _textLabel3;
		private System.Windows.Forms.Label _textLabel4;
		private System.Windows.Forms.TextBox _descriptionTextBox;
		private System.Windows.Forms.Button _sendButton;
		private System.Windows.Forms.Button _dontSendButton;
		private System.Windows.Forms.CheckBox _restartCheckBox;
		private System.Windows.Forms.GroupBox _divider1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label _textLabel5;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CrashDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// You can set an optional BugReport object using this method.
		/// This is a special version of a bug report that is created when the application crashes
		/// (such that there is no possibility to create a bug report the normal way) and it contains
		/// special information about the crash in the .Attributes array.
		/// </summary>
		/// <param name="bugReport">The BugReport to use.</param>
		public void SetBugReport(BugReport bugReport)
		{
			// Because null is rejected, once a report is set this method can only swap it for
			// another report, never clear it.
			if (bugReport == null)
                throw new ArgumentNullException("bugReport");

			_bugReport = bugReport;
		}

		/// <summary>
		/// Indicates whether the application should be restarted when closing this dialog.
		/// </summary>
		public bool Restart
		{
			get
			{
				// Reads the checkbox at the moment of the call, so query it after ShowDialog
				// returns to get the user's final choice.
				return _restartCheckBox.Checked;
			}
		}

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
        {
            // Nothing here assigns components, so it stays null and the controls are released by
            // base.Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (CrashDialog));
			this._captionLabel = new System.Windows.Forms.Label();
			this._topPanel = new System.Windows.Forms.Panel();
			this._pictureBox = new System.Windows.Forms.PictureBox();
			this._divider1 = new System.Windows.Forms.GroupBox();
			this._textLabel1 = new System.Windows.Forms.Label();
			this._textLabel2 = new System.Windows.Forms.Label();
			this._textLabel3 = new System.Windows.Forms.Label();
			this._textLabel4 = new System.Windows.Forms.Label();
			this._descriptionTextBox = new System.Windows.Forms.TextBox();
			this._sendButton = new System.Windows.Forms.Button();
			this._dontSendButton = new System.Windows.Forms.Button();
			this._restartCheckBox = new System.Windows.Forms.CheckBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this._textLabel5 = new System.Windows.Forms.Label();
			this._topPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// _captionLabel
			// 
			this._captionLabel.AccessibleDescription = null;
			this._captionLabel.AccessibleName = null;
			resources.ApplyResources(this._captionLabel, "_captionLabel");
			this._captionLabel.BackColor = System.Drawing.SystemColors.Window;
			this._captionLabel.Name = "_captionLabel";
			// 
			// _topPanel
			// 
			this._topPanel.AccessibleDescription = null;
			this._topPanel.AccessibleName = null;
			resources.ApplyResources(this._topPanel, "_topPanel");
			this._topPanel.BackColor = System.Drawing.SystemColors.Window;
			this._topPanel.BackgroundImage = null;
			this._topPanel.Controls.Add(this._pictureBox);
			this._topPanel.Controls.Add(this._captionLabel);
			this._topPanel.Controls.Add(this._divider1);
			this._topPanel.Font = null;
			this._topPanel.Name = "_topPanel";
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
			// _divider1
			// 
			this._divider1.AccessibleDescription = null;
			this._divider1.AccessibleName = null;
			resources.ApplyResources(this._divider1, "_divider1");
			this._divider1.BackgroundImage = null;
			this._divider1.Font = null;
			this._divider1.Name = "_divider1";
			this._divider1.TabStop = false;
			// 
			// _textLabel1
			// 
			this._textLabel1.AccessibleDescription = null;
			this._textLabel1.AccessibleName = null;
			resources.ApplyResources(this._textLabel1, "_textLabel1");
			this._textLabel1.Font = null;
			this._textLabel1.Name = "_textLabel1";
			// 
			// _textLabel2
			// 
			this._textLabel2.AccessibleDescription = null;
			this._textLabel2.AccessibleName = null;
			resources.ApplyResources(this._textLabel2, "_textLabel2");
			this._textLabel2.Name = "_textLabel2";
			// 
			// _textLabel3
			// 
			this._textLabel3.AccessibleDescription = null;
			this._textLabel3.AccessibleName = null;
			resources.ApplyResources(this._textLabel3, "_textLabel3");
			this._textLabel3.Font = null;
			this._textLabel3.Name = "_textLabel3";
			// 
			// _textLabel4
			// 
			this._textLabel4.AccessibleDescription = null;
			this._textLabel4.AccessibleName = null;
			resources.ApplyResources(this._textLabel4, "_textLabel4");
			this._textLabel4.Font = null;
			this._textLabel4.Name = "_textLabel4";
			// 
			// _descriptionTextBox
			// 
			this._descriptionTextBox.AcceptsReturn = true;
			this._descriptionTextBox.AcceptsTab = true;
			this._descriptionTextBox.AccessibleDescription = null;
			this._descriptionTextBox.AccessibleName = null;
			resources.ApplyResources(this._descriptionTextBox, "_descriptionTextBox");
			this._descriptionTextBox.BackgroundImage = null;
			this._descriptionTextBox.Font = null;
			this._descriptionTextBox.Name = "_descriptionTextBox";
			// 
			// _sendButton
			// 
			this._sendButton.AccessibleDescription = null;
			this._sendButton.AccessibleName = null;
			resources.ApplyResources(this._sendButton, "_sendButton");
			this._sendButton.BackgroundImage = null;
			this._sendButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._sendButton.Font = null;
			this._sendButton.Name = "_sendButton";
			this._sendButton.Click += new System.EventHandler(this._sendButton_Click);
			// 
			// _dontSendButton
			// 
			this._dontSendButton.AccessibleDescription = null;
			this._dontSendButton.AccessibleName = null;
			resources.ApplyResources(this._dontSendButton, "_dontSendButton");
			this._dontSendButton.BackgroundImage = null;
			this._dontSendButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._dontSendButton.Font = null;
			this._dontSendButton.Name = "_dontSendButton";
			// 
			// _restartCheckBox
			// 
			this._restartCheckBox.AccessibleDescription = null;
			this._restartCheckBox.AccessibleName = null;
			resources.ApplyResources(this._restartCheckBox, "_restartCheckBox");
			this._restartCheckBox.BackgroundImage = null;
			this._restartCheckBox.Checked = true;
			this._restartCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this._restartCheckBox.Font = null;
			this._restartCheckBox.Name = "_restartCheckBox";
			// 
			// groupBox1
			// 
			this.groupBox1.AccessibleDescription = null;
			this.groupBox1.AccessibleName = null;
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.BackgroundImage = null;
			this.groupBox1.Font = null;
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// _textLabel5
			// 
			this._textLabel5.AccessibleDescription = null;
			this._textLabel5.AccessibleName = null;
			resources.ApplyResources(this._textLabel5, "_textLabel5");
			this._textLabel5.Font = null;
			this._textLabel5.Name = "_textLabel5";
			// 
			// CrashDialog
			// 
			this.AcceptButton = this._sendButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.CancelButton = this._dontSendButton;
			this.Controls.Add(this._textLabel5);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this._restartCheckBox);
			this.Controls.Add(this._dontSendButton);
			this.Controls.Add(this._sendButton);
			this.Controls.Add(this._descriptionTextBox);
			this.Controls.Add(this._textLabel4);
			this.Controls.Add(this._textLabel3);
			this.Controls.Add(this._textLabel2);
			this.Controls.Add(this._textLabel1);
			this.Controls.Add(this._topPanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CrashDialog";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this._topPanel.ResumeLayout(false);
			this._topPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Button.OnClick sets the form's DialogResult before raising Click, and the form closes
		/// only afterwards. The description is therefore stored before ShowDialog returns, whether
		/// Send was clicked or triggered by Enter through AcceptButton.
		/// </summary>
		private void _sendButton_Click(object sender, System.EventArgs e)
		{
			// With no report set, the text the user typed is discarded.
			if (_bugReport != null)
				_bugReport.SetUserDescription(_descriptionTextBox.Text);
		}
	}
}
